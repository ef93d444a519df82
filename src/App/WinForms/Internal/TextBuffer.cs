using System.IO;
using System.Text;

namespace App.WinForms.Internal
{
	/// <summary>
	/// A writer into a reusable buffer: ToString returns what was written since the last call and
	/// empties the buffer.
	/// </summary>
	internal sealed class TextBuffer : TextWriter
	{
		private readonly StringBuilder builder;

		internal TextBuffer(int capacity)
		{
			this.builder = new StringBuilder(capacity);
		}

		public override Encoding Encoding
		{
			get { return Encoding.Unicode; }
		}

		public override void Write(char value)
		{
			this.builder.Append(value);
		}

		/// <summary>
		/// Appends the whole string at once; TextWriter would copy it into a new array and write
		/// it character by character.
		/// </summary>
		public override void Write(string value)
		{
			this.builder.Append(value);
		}

		public override string ToString()
		{
			string text = this.builder.ToString();
			this.builder.Length = 0;
			return text;
		}
	}
}
