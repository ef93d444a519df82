using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  The exception that is thrown when a text parameter value fails to parse. Common data formats include XML, CSV,
	///  INI, or anything else that can be read either from a file, a setting, or user input.
	/// </summary>
	[Serializable ]
	public sealed class UnableToParseArgumentException : ArgumentException {
		/// <summary>
		///  Initializes a new instance of the <b>UnableToParseArgumentException</b> class
		///  with serialized data.
		/// </summary>
		private UnableToParseArgumentException(SerializationInfo info, StreamingContext context)
			: base(info, context) {}

		/// <summary>
		///  Initializes a new instance of the <b>UnableToParseArgumentException</b> class
		///  with a specified error message and the name of the parameter that causes this exception.
		/// </summary>
		public UnableToParseArgumentException(string message, string argumentName) : base(message, argumentName) {}


		/// <summary>
		///  Initializes a new instance of the <b>UnableToParseArgumentException</b> class
		///  with a specified error message and the name of the parameter that causes this exception.
		/// </summary>
		public UnableToParseArgumentException(string message, string argumentName, Exception innerException)
			: base(message, argumentName, innerException) {}

		/// <summary>
		/// Builds the exception message. Null text selects the XML-specific message; any other
		/// text, including empty, is formatted into the generic message.
		/// </summary>
		internal static string BuildMessage(string text, Exception innerException) {
			string message;

			if (text == null) {
				message = ImageResources.GetString(ResourceKeys.UnableToParseXmlMsg);
			} else {
				object[] args = new object[] { text };
				// The message resource must contain a {0} placeholder for the text.
				message = string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.UnableToParseTextMsg), args);
			}

			// The inner message is appended after a blank line so it stays visible even where
			// InnerException itself is not shown.
			if (innerException != null) {
				message = message + "\n\nInnerException: " + innerException.Message;
			}

			return message;
		}
	}
}
