using System;
using System.Text.RegularExpressions;
using Almelix.WinForms;
using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  Argument type to select items with certain text strings in the UI. Contains base information to perform this
	///  type of find operation.
	/// </summary>
	public class FindInfo : ColInfo {
		private readonly CompareMethod _compareMethod;
		private readonly bool _compareUIText;
		/// <summary>
		/// Holds the pattern for every kind. The typed properties return it only when filterType
		/// matches.
		/// </summary>
		internal readonly object compareValue;
		internal readonly FindMatchInfoType filterType;

		/// <summary>
		///  Initializes a new instance of the <see cref='FindInfo'/> class to find data items in this column whose values
		///  match <b>compareTo</b> using the specified comparison operation, .
		/// </summary>
		public FindInfo(int col, object compareTo, CompareMethod compareMethod) : base(col) {
			// The column is already validated by ColInfo. Here only the method is checked, and
			// compareTo may be null.
			ArgumentGuard.CheckArg(compareMethod, "compareMethod");

			_compareMethod = compareMethod;
			compareValue = compareTo;
			filterType = FindMatchInfoType.Compare;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='FindInfo'/> class to find data items in this column whose
		///  non-displayed text matches <b>compareTo</b> using the specified comparison operation.
		/// </summary>
		public FindInfo(int col, string compareTo, CompareMethod compareMethod, bool compareUIText) : base(col) {
			// Passing a string argument selects this overload over the object one, giving the
			// CompareString kind.
			ArgumentGuard.CheckArg(compareMethod, "compareMethod");

			_compareMethod = compareMethod;
			compareValue = compareTo;
			_compareUIText = compareUIText;
			filterType = FindMatchInfoType.CompareString;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='FindInfo'/> class to find data items in this column whose
		///  non-displayed text matches <b>regex</b>.
		/// </summary>
		public FindInfo(int col, Regex regex, bool compareUIText) : base(col) {
			ArgumentGuard.CheckArg(regex, "regex");

			_compareUIText = compareUIText;
			compareValue = regex;
			filterType = FindMatchInfoType.Regex;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='FindInfo'/> class to find data items in this column whose
		///  non-displayed text matches <b>regularExpression</b>.
		/// </summary>
		public FindInfo(int col, string regularExpression, bool compareUIText) : base(col) {
			// The expression is stored uncompiled, so an invalid pattern is not detected here.
			ArgumentGuard.CheckArg(regularExpression, "regularExpression");

			_compareUIText = compareUIText;
			compareValue = regularExpression;
			filterType = FindMatchInfoType.RegularExpression;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='FindInfo'/> class to use the specified callback to find data items
		///  in this column.
		/// </summary>
		internal FindInfo(int col, MatchItemCallback callback) : base(col) {
			ArgumentGuard.CheckArg(callback, "callback");

			compareValue = callback;
			filterType = FindMatchInfoType.MatchItemCallback;
		}

		/// <summary>
		///  Gets a comparison operation by which to find data item matches.
		/// </summary>
		public CompareMethod CompareMethod {
			get { return _compareMethod; }
		}

		/// <summary>
		///  Gets the match pattern. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.Compare</b>
		///  matching.
		/// </summary>
		public object CompareTo {
			// Returns null for other kinds, which looks the same as a Compare built with a null
			// value.
			get { return ((filterType == FindMatchInfoType.Compare) ? compareValue : null); }
		}

		/// <summary>
		///  Gets the match pattern. This is not valid unless <see cref='Type'/> value is
		///  <b>FindMatchInfoType.CompareString</b> matching.
		/// </summary>
		public string CompareToString {
			get { return ((filterType == FindMatchInfoType.CompareString) ? compareValue as string : null); }
		}

		/// <summary>
		///  Gets a value that indicates whether a text string should be used for matching. This is not valid for
		///  <see cref='Type'/> values <b>FindMatchInfoType.Compare</b> and <b>FindMatchInfoType.MatchItemCallback</b>.
		/// </summary>
		/// <seealso cref="IXtraListBoxCell.GetUIText"/>
		public bool CompareUIText {
			// This is false for the Compare and callback kinds, whose constructors never set it.
			get { return _compareUIText; }
		}

		/// <summary>
		///  Gets the match pattern. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.Regex</b>
		///  matching.
		/// </summary>
		public Regex Regex {
			get { return (filterType == FindMatchInfoType.Regex) ? compareValue as Regex : null; }
		}

		/// <summary>
		///  Gets the match pattern. This is not valid unless <see cref='Type'/> value is
		///  <b>FindMatchInfoType.RegularExpression</b> matching.
		/// </summary>
		public string RegularExpression {
			get { return ((filterType == FindMatchInfoType.RegularExpression) ? compareValue as string : null); }
		}

		/// <summary>
		///  Gets the kind of matching this find operation performs.
		/// </summary>
		public FindMatchInfoType Type {
			get { return filterType; }
		}
	}
}
