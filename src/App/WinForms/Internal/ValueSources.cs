using System;
using System.IO;

namespace App.WinForms.Internal
	{
	/// <summary>
	/// Base of the sources that keep per-row state. The cursors built over such a source call
	/// ReleaseCache() when they are reset, so the state can go.
	/// </summary>
	internal abstract class BaseStateSet
		{
		internal virtual void ReleaseCache()
			{
			}
		}


	/// <summary>
	/// Base of the formatters that turn a column's values into text.
	/// </summary>
	internal abstract class FormatterBase : ColumnFilterView
		{
		public abstract string GetValue (int row, string nullText);

		public abstract void GetValue (int row, string nullText, TextWriter writer);
		}


	/// <summary>
	/// Text of each row as the column view gives it; DBNull reads as the null text, null unless a
	/// NullTextReplacer sets one.
	/// </summary>
	internal class NullTextValueSource : IDumpWriter
		{
		private readonly ColumnFilterView	Source;

		protected string	NullText;


		internal NullTextValueSource (ColumnFilterView source)
			{
			this.Source = source;
			}


		public string GetText (int row)
			{
			return this.Source.GetValue (row, this.NullText);
			}


		public void WriteDump (int row, TextWriter writer)
			{
			this.Source.GetValue (row, this.NullText, writer);
			}
		}


	/// <summary>
	/// NullTextValueSource that gives the null text for DBNull.
	/// </summary>
	internal sealed class NullTextReplacer : NullTextValueSource
		{
		internal NullTextReplacer (ColumnFilterView source, string nullText) : base (source)
			{
			this.NullText = nullText;
			}
		}


	/// <summary>
	/// Texts of all count rows, read once when the source is built, so that a sort reads each
	/// text only once. ReleaseCache() lets the texts go.
	/// </summary>
	internal sealed class FormattedValueSource : BaseStateSet, IDumpWriter
		{
		private string[]	Texts;


		internal FormattedValueSource (ColumnFilterView source, int count, string nullText)
			{
			this.Texts = new string [count];

			for (int row = 0; row < count; ++row)
				{
				this.Texts[row] = source.GetValue (row, nullText);
				}
			}


		public string GetText (int row)
			{
			return this.Texts[row];
			}


		public void WriteDump (int row, TextWriter writer)
			{
			writer.Write (this.Texts[row]);
			}


		internal override void ReleaseCache()
			{
			this.Texts = null;
			}
		}


	/// <summary>
	/// Keeps the text of each of count rows once it has been read. A row whose text is null is
	/// read again. ReleaseCache() forgets the texts read so far.
	/// </summary>
	internal sealed class FormattedNullTextSource : BaseStateSet, IDumpWriter
		{
		private readonly ColumnFilterView	Source;
		private readonly string				NullText;
		private readonly string[]			Texts;


		internal FormattedNullTextSource (ColumnFilterView source, int count, string nullText)
			{
			this.Source = source;
			this.NullText = nullText;
			this.Texts = new string [count];
			}


		public string GetText (int row)
			{
			string	text = this.Texts[row];

			if (text == null)
				{
				text = this.Source.GetValue (row, this.NullText);
				this.Texts[row] = text;
				}

			return text;
			}


		public void WriteDump (int row, TextWriter writer)
			{
			writer.Write (this.GetText (row));
			}


		internal override void ReleaseCache()
			{
			Array.Clear (this.Texts, 0, this.Texts.Length);
			}
		}


	/// <summary>
	/// Keeps the value of each of count rows once it has been read from the column. A null value
	/// is read again. ReleaseCache() forgets the values read so far.
	/// </summary>
	internal sealed class IndexedRowSource : BaseStateSet, IRowSource
		{
		private readonly ColumnBase		Column;
		private readonly object[]		Values;


		internal IndexedRowSource (ColumnBase column, int count)
			{
			this.Column = column;
			this.Values = new object [count];
			}


		public object GetRowValue (int row)
			{
			object	value = this.Values[row];

			if (value == null)
				{
				value = this.Column.GetValue (row);
				this.Values[row] = value;
				}

			return value;
			}


		internal override void ReleaseCache()
			{
			Array.Clear (this.Values, 0, this.Values.Length);
			}
		}


	/// <summary>
	/// Values of all count rows, read once when the source is built, so that a sort reads each
	/// value only once. ReleaseCache() lets the values go.
	/// </summary>
	internal sealed class OffsetRowSource : BaseStateSet, IRowSource
		{
		private object[]	Values;


		internal OffsetRowSource (ColumnBase column, int count)
			{
			this.Values = new object [count];

			for (int row = 0; row < count; ++row)
				{
				this.Values[row] = column.GetValue (row);
				}
			}


		public object GetRowValue (int row)
			{
			return this.Values[row];
			}


		internal override void ReleaseCache()
			{
			this.Values = null;
			}
		}
	}
