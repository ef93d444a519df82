using System;
using System.Text.RegularExpressions;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
	{
	/// <summary>
	/// Passes a row when the cursor's search value compares with it as the given result. The
	/// cursor compares the value with the cell, so "cell below value" is GreaterThan.
	/// </summary>
	internal sealed class ResultComparePredicate : IVisibilityTest
		{
		private readonly IRowBuffer		Cursor;
		private readonly CompareResult	Result;

		internal ResultComparePredicate (IRowBuffer cursor, CompareResult result)
			{
			this.Cursor = cursor;
			this.Result = result;
			}

		public bool IsVisible (int row)
			{
			return this.Cursor.CompareToSearchValue (row) == (int) this.Result;
			}
		}


	/// <summary>
	/// Like ResultComparePredicate, and equal rows pass as well.
	/// </summary>
	internal sealed class ResultComparePredicateOrEqual : IVisibilityTest
		{
		private readonly IRowBuffer		Cursor;
		private readonly CompareResult	Result;

		internal ResultComparePredicateOrEqual (IRowBuffer cursor, CompareResult result)
			{
			this.Cursor = cursor;
			this.Result = result;
			}

		public bool IsVisible (int row)
			{
			int	comparison = this.Cursor.CompareToSearchValue (row);

			return comparison == 0 || comparison == (int) this.Result;
			}
		}


	/// <summary>
	/// Passes every row that is not equal to the search value, including rows that cannot be
	/// compared with it (-2).
	/// </summary>
	internal sealed class NegatedPredicate : IVisibilityTest
		{
		private readonly IRowBuffer		Cursor;

		internal NegatedPredicate (IRowBuffer cursor)
			{
			this.Cursor = cursor;
			}

		public bool IsVisible (int row)
			{
			return this.Cursor.CompareToSearchValue (row) != 0;
			}
		}


	/// <summary>
	/// Passes no row.
	/// </summary>
	internal sealed class EmptyPredicate : IVisibilityTest
		{
		internal EmptyPredicate()
			{
			}

		public bool IsVisible (int row)
			{
			return false;
			}
		}


	/// <summary>
	/// Passes rows whose text is exactly the given text, compared ordinally.
	/// </summary>
	internal sealed class EqualsPredicate : IVisibilityTest
		{
		private readonly IDumpWriter	Source;
		private readonly string			Text;

		internal EqualsPredicate (IDumpWriter source, string text)
			{
			this.Source = source;
			this.Text = text;
			}

		public bool IsVisible (int row)
			{
			return string.CompareOrdinal (this.Source.GetText (row), this.Text) == 0;
			}
		}


	/// <summary>
	/// Passes rows whose text is not exactly the given text.
	/// </summary>
	internal sealed class NotEqualsPredicate : IVisibilityTest
		{
		private readonly IDumpWriter	Source;
		private readonly string			Text;

		internal NotEqualsPredicate (IDumpWriter source, string text)
			{
			this.Source = source;
			this.Text = text;
			}

		public bool IsVisible (int row)
			{
			return string.CompareOrdinal (this.Source.GetText (row), this.Text) != 0;
			}
		}


	/// <summary>
	/// Passes rows whose text the regular expression matches; a row without text is matched as
	/// empty text. A pattern string is parsed here, so an invalid one throws when the predicate is
	/// built.
	/// </summary>
	internal sealed class NegatablePredicate : IVisibilityTest
		{
		private readonly IDumpWriter	Source;
		private readonly Regex			Expression;

		internal NegatablePredicate (IDumpWriter source, Regex expression)
			{
			this.Source = source;
			this.Expression = expression;
			}

		internal NegatablePredicate (IDumpWriter source, string pattern) : this (source, new Regex (pattern))
			{
			}

		public bool IsVisible (int row)
			{
			string	text = this.Source.GetText (row);

			return this.Expression.IsMatch (text ?? string.Empty);
			}
		}


	/// <summary>
	/// Passes rows whose value the callback accepts.
	/// </summary>
	internal sealed class MatchItemPredicate : IVisibilityTest
		{
		private readonly ColumnBase			Column;
		private readonly MatchItemCallback	Callback;

		internal MatchItemPredicate (ColumnBase column, MatchItemCallback callback)
			{
			this.Column = column;
			this.Callback = callback;
			}

		public bool IsVisible (int row)
			{
			return this.Callback (this.Column.GetValue (row));
			}
		}


	/// <summary>
	/// Passes rows the callback accepts; it is given the data row and its display position.
	/// </summary>
	internal sealed class MatchRowCallbackAdapter : IVisibilityTest
		{
		private readonly MatchRowCallback	Callback;
		private readonly ISpanLayout		Layout;

		internal MatchRowCallbackAdapter (MatchRowCallback callback, ISpanLayout layout)
			{
			this.Callback = callback;
			this.Layout = layout;
			}

		public bool IsVisible (int row)
			{
			return this.Callback (row, this.Layout.IndexOf (row));
			}
		}


	/// <summary>
	/// Passes a row only when each of the first count tests passes it; the tests run in order and
	/// stop at the first that fails.
	/// </summary>
	internal sealed class CompositeRowMatcher : IVisibilityTest
		{
		private readonly int				Count;
		private readonly IVisibilityTest[]	Tests;

		internal CompositeRowMatcher (int count, IVisibilityTest[] tests)
			{
			this.Count = count;
			this.Tests = tests;
			}

		public bool IsVisible (int row)
			{
			for (int index = 0; index < this.Count; ++index)
				{
				if (!this.Tests[index].IsVisible (row))
					{
					return false;
					}
				}

			return true;
			}
		}


	/// <summary>
	/// Passes rows whose value is not DBNull.
	/// </summary>
	internal sealed class ValueFilter : IVisibilityTest
		{
		private readonly IRowSource		Source;

		internal ValueFilter (IRowSource source)
			{
			this.Source = source;
			}

		public bool IsVisible (int row)
			{
			return !Convert.IsDBNull (this.Source.GetRowValue (row));
			}
		}


	/// <summary>
	/// Passes rows whose bit is clear, e.g. rows that are not filtered out.
	/// </summary>
	internal sealed class RowIndexFilter : IVisibilityTest
		{
		private readonly BitSet		Bits;

		internal RowIndexFilter (BitSet bits)
			{
			this.Bits = bits;
			}

		public bool IsVisible (int row)
			{
			return !this.Bits.IsSet (row);
			}
		}


	/// <summary>
	/// Passes rows whose bit is set, e.g. selected or checked rows.
	/// </summary>
	internal sealed class ParentRowFilter : IVisibilityTest
		{
		private readonly BitSet		Bits;

		internal ParentRowFilter (BitSet bits)
			{
			this.Bits = bits;
			}

		public bool IsVisible (int row)
			{
			return this.Bits.IsSet (row);
			}
		}
	}
