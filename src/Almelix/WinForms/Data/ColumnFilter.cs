using System;
using System.Text.RegularExpressions;
using Almelix.WinForms;
using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  A candidate match for <see cref='XtraListBoxExtensions.FindHiddenRow'/>, <see cref='XtraListBox.FindVisibleRow'/>,
	///  or <see cref='FindSelectedRow'/>.
	/// </summary>
	public sealed class ColumnFilter {
		/// <summary>
		/// This field is only meaningful for the Compare and CompareString kinds; it is left at its
		/// default otherwise.
		/// </summary>
		private readonly CompareMethod _compareMethod;
		private readonly bool _compareUIText;
		/// <summary>
		/// Holds the candidate for every kind. The typed properties return it only when filterType
		/// matches, and null otherwise.
		/// </summary>
		private readonly object _match;
		/// <summary>
		/// Set once by whichever constructor ran, and it decides which typed accessor returns
		/// _match.
		/// </summary>
		internal readonly FindMatchInfoType filterType;

		/// <summary>
		///  Initializes a new instance of the <see cref='ColumnFilter'/> class to use a comparison between the data item
		///  in the column and an arbitrary value, using a comparison operation.
		/// </summary>
		public ColumnFilter(object compareTo, CompareMethod compareMethod) {
			// Only the method is validated. compareTo may be null.
			ArgumentGuard.CheckArg(compareMethod, "compareMethod");

			_compareMethod = compareMethod;
			_match = compareTo;
			filterType = FindMatchInfoType.Compare;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='ColumnFilter'/> class to use a comparison between the non-displayed
		///  text of the data item in the column and the non-displayed text of an arbitrary item, using a comparison
		///  operation.
		/// </summary>
		public ColumnFilter(string compareTo, CompareMethod compareMethod, bool compareUIText) {
			// The string overload wins over the object overload for string arguments, so passing a
			// string selects CompareString, not Compare.
			ArgumentGuard.CheckArg(compareMethod, "compareMethod");

			_compareMethod = compareMethod;
			_match = compareTo;
			_compareUIText = compareUIText;
			filterType = FindMatchInfoType.CompareString;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='ColumnFilter'/> class to use a callback function to determine a
		///  match.
		/// </summary>
		public ColumnFilter(MatchItemCallback callback) {
			// A null callback is rejected here, so MatchItemCallback is non-null whenever Type is
			// MatchItemCallback.
			ArgumentGuard.CheckArg(callback, "callback");
			_match = callback;
			filterType = FindMatchInfoType.MatchItemCallback;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='ColumnFilter'/> class to use a regular expression match between
		///  the data item in the column and an arbitrary value, using a comparison operation.
		/// </summary>
		public ColumnFilter(Regex regex, bool compareUIText) {
			ArgumentGuard.CheckArg(regex, "regex");
			_compareUIText = compareUIText;
			_match = regex;
			filterType = FindMatchInfoType.Regex;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='ColumnFilter'/> class to use a regular expression match between
		///  the non-displayed text of the data item in the column and the non-displayed text of an arbitrary item, using a
		///  comparison operation.
		/// </summary>
		public ColumnFilter(string regularExpression, bool compareUIText) {
			// The pattern is stored as text only. It is not compiled here, so an invalid
			// expression is not detected at construction.
			ArgumentGuard.CheckArg(regularExpression, "regularExpression");
			_compareUIText = compareUIText;
			_match = regularExpression;
			filterType = FindMatchInfoType.RegularExpression;
		}

		/// <summary>
		///  Gets the comparison operation.
		/// </summary>
		/// <value>
		///  The comparison operation.
		/// </value>
		public CompareMethod CompareMethod {
			get { return _compareMethod; }
		}

		/// <summary>
		///  Gets candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.Compare</b>
		///  matching.
		/// </summary>
		/// <value>
		///  The candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.Compare</b> matching.
		/// </value>
		public object CompareTo {
			// Returns null for other kinds, which cannot be told apart from a Compare filter built
			// with a null candidate.
			get { return ((filterType == FindMatchInfoType.Compare) ? _match : null); }
		}

		/// <summary>
		///  Gets candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.CompareString</b>
		///  matching.
		/// </summary>
		/// <value>
		///  The candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.CompareString</b>
		///  matching.
		/// </value>
		public string CompareToString {
			get { return ((filterType == FindMatchInfoType.CompareString) ? _match as string : null); }
		}

		/// <summary>
		///  Gets a value that indicates whether a text string should be used for matching. This is not valid for
		///  <see cref='Type'/> values <b>FindMatchInfoType.Compare</b> and <b>FindMatchInfoType.MatchItemCallback</b>.
		/// </summary>
		/// <seealso cref="IXtraListBoxCell.GetUIText"/>
		/// <value>
		///  A text string, or, in case <see cref='Type'/> is <b>FindMatchInfoType.Compare</b> or
		///  <b>FindMatchInfoType.MatchItemCallback</b>, <b>false</b>.
		/// </value>
		public bool CompareUIText {
			// This is false for kinds whose constructor never sets it.
			get { return _compareUIText; }
		}

		/// <summary>
		///  Gets candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.MatchItemCallback</b>
		///  matching.
		/// </summary>
		/// <value>
		///  The candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.MatchItemCallback</b>
		///  matching.
		/// </value>
		public MatchItemCallback MatchItemCallback {
			get { return ((filterType == FindMatchInfoType.MatchItemCallback) ? _match as MatchItemCallback : null); }
		}

		/// <summary>
		///  Gets candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.Regex</b> matching.
		/// </summary>
		/// <value>
		///  The candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.Regex</b> matching.
		/// </value>
		public Regex Regex {
			get { return (filterType == FindMatchInfoType.Regex) ? _match as Regex : null; }
		}

		/// <summary>
		///  Gets candidate. This is not valid unless <see cref='Type'/> value is <b>FindMatchInfoType.RegularExpression</b>
		///  matching.
		/// </summary>
		/// <value>
		///  The candidate. This is not valid unless <see cref='Type'/> value is
		///  <b>FindMatchInfoType.RegularExpression</b> matching.
		/// </value>
		public string RegularExpression {
			get { return ((filterType == FindMatchInfoType.RegularExpression) ? _match as string : null); }
		}

		/// <summary>
		///  Gets the kind of matching this filter performs.
		/// </summary>
		/// <value>
		///  The kind of matching this filter performs.
		/// </value>
		public FindMatchInfoType Type {
			get { return filterType; }
		}
	}
}
