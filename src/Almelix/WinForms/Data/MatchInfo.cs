namespace Almelix.WinForms.Data {
	/// <summary>
	///  Argument type to select, check or filter rows whose items in a column match. It takes every kind of
	///  <see cref='FindInfo'/>, and a <see cref='MatchItemCallback'/> as well.
	/// </summary>
	public class MatchInfo : FindInfo {
		/// <summary>
		///  Initializes a new instance of the <see cref='MatchInfo'/> class to match data items in this column whose
		///  values compare with <b>compareTo</b> by the specified comparison operation.
		/// </summary>
		public MatchInfo(int col, object compareTo, CompareMethod compareMethod) : base(col, compareTo, compareMethod) {
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='MatchInfo'/> class to match data items in this column whose
		///  text compares with <b>compareTo</b> by the specified comparison operation.
		/// </summary>
		public MatchInfo(int col, string compareTo, CompareMethod compareMethod, bool compareUIText) : base(col, compareTo, compareMethod, compareUIText) {
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='MatchInfo'/> class to match data items in this column whose
		///  text matches <b>regularExpression</b>.
		/// </summary>
		public MatchInfo(int col, string regularExpression, bool compareUIText) : base(col, regularExpression, compareUIText) {
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='MatchInfo'/> class to match data items in this column whose
		///  text <b>regex</b> matches; the column filters are matched with it.
		/// </summary>
		internal MatchInfo(int col, System.Text.RegularExpressions.Regex regex, bool compareUIText) : base(col, regex, compareUIText) {
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='MatchInfo'/> class to use the specified callback to match data
		///  items in this column.
		/// </summary>
		public MatchInfo(int col, MatchItemCallback callback) : base(col, callback) {
		}

		/// <summary>
		///  Gets the callback that decides the match. This is not valid unless <see cref='FindInfo.Type'/> value is
		///  <b>FindMatchInfoType.MatchItemCallback</b>.
		/// </summary>
		public MatchItemCallback MatchItemCallback {
			get { return (filterType == FindMatchInfoType.MatchItemCallback) ? compareValue as MatchItemCallback : null; }
		}
	}
}
