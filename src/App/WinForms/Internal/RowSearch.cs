/*
 * Searches and sorts grid rows through IRowBuffer comparers. A search either scans display indices
 * linearly through an IVisibilityTest chain built from the find options, or binary-searches a
 * sorted order in an IOffsetProvider and then widens around the hit. A comparer answer of -2 sends
 * the sorted search back to a linear scan. Sorting is a merge sort over an array of row indices
 * that moves a row only when the comparer returns the sort direction, so equal rows keep their
 * order. ISpanLayout.GetOffset maps display indices to row offsets, and IndexOf maps them back.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Almelix.WinForms.Data;

namespace App.WinForms.Internal
	{
	internal static class RowSearch
		{
		#region Static Methods
		
		/// <summary>
		/// Folds the row-restriction flags into one IVisibilityTest in test. It returns true when
		/// one restriction can match no row, so the caller can stop at once. Each flag is first
		/// checked against its counts: the case where no row could pass returns true, and the case
		/// where every row passes clears the flag. Example: with 50 rows all selected, selectedOnly
		/// is cleared, and with none selected the method returns true. test is left unchanged when
		/// no filter remains.
		/// </summary>
		internal static bool BuildFilterChain (int rowCount, bool useValueFilter, bool ignoreFiltered, bool selectedOnly, bool checkedOnly, bool indeterminateOnly, bool uncheckedOnly, IRowSource source, BitSet filtered, BitSet selected, CheckStateStore checkStates, ref IVisibilityTest test)
			{
			if (ignoreFiltered)
				{
				if (filtered.Count() == rowCount)
					{
					return true;
					}
				
				if (filtered.Count() == 0)
					{
					ignoreFiltered = false;
					}
				}

			if (selectedOnly)
				{
				if (selected == null || selected.Count() == 0)
					{
					return true;
					}
				
				if (selected.Count() == rowCount)
					{
					selectedOnly = false;
					}
				}

			if (checkedOnly)
				{
				if (checkStates == null || checkStates.Count() == 0)
					{
					return true;
					}
				
				if (checkStates.Count() == rowCount)
					{
					checkedOnly = false;
					}
				}

			if (indeterminateOnly)
				{
				if (checkStates == null || checkStates.CountIndeterminate() == 0)
					{
					return true;
					}
				
				if (checkStates.CountIndeterminate() == rowCount)
					{
					indeterminateOnly = false;
					}
				}

			if (uncheckedOnly)
				{
				if (checkStates == null || checkStates.CountUnchecked() == 0)
					{
					return true;
					}
				
				if (checkStates.CountUnchecked() == rowCount)
					{
					uncheckedOnly = false;
					}
				}


			IVisibilityTest[]	filters = new IVisibilityTest [4];
			int		filterCount = 0;

			if (ignoreFiltered)
				{
				filters[0] = new RowIndexFilter (filtered);
				++filterCount;
				}
			
			if (selectedOnly)
				{
				filters[filterCount] = new ParentRowFilter (selected);
				++filterCount;
				}

			if (checkedOnly)
				{
				filters[filterCount] = new ParentRowFilter (checkStates.CheckedRows);
				++filterCount;
				}

			if (indeterminateOnly)
				{
				filters[filterCount] = new ParentRowFilter (checkStates.IndeterminateRows);
				++filterCount;
				}

			// When the checked set or the indeterminate set is empty, a filter on the other set
			// alone is enough.
			if (uncheckedOnly)
				{
				if (checkStates.IndeterminateRows == null || checkStates.IndeterminateRows.Count() == 0)
					{
					filters[filterCount] = new RowIndexFilter (checkStates.CheckedRows);
					++filterCount;
					}
				else if (checkStates.CheckedRows == null || checkStates.CheckedRows.Count() == 0)
					{
					filters[filterCount] = new RowIndexFilter (checkStates.IndeterminateRows);
					++filterCount;
					}
				else
					{
					// A row is unchecked only when it is neither checked nor indeterminate, so both
					// tests must pass.
					IVisibilityTest[] alternatives = {new RowIndexFilter (checkStates.CheckedRows), new RowIndexFilter (checkStates.IndeterminateRows)};
				
					filters[filterCount] = new CompositeRowMatcher (2, alternatives);
					++filterCount;
					}
				}

			if (useValueFilter)
				{
				filters[filterCount] = new ValueFilter (source);
				++filterCount;
				}


			// A single filter is used directly, without a composite wrapper.
			if (filterCount == 1)
				{
				test = filters[0];
				}
			else if (filterCount > 1)
				{
				test = new CompositeRowMatcher (filterCount, filters);
				}

			return false;
			}


		/// <summary>
		/// Returns the first display index from first to last whose row offset passes test, or -1
		/// if none does. With FindLast it returns the last such index, scanning downward.
		/// Row-restriction options become a filter chain that is combined with the caller's test,
		/// so a row must pass both. If the chain shows that no row can pass, -1 is returned without
		/// scanning.
		/// </summary>
		internal static int FindRowIndex (int rowCount, int first, int last, FindOptions options, IVisibilityTest test, BitSet filtered, BitSet selected, CheckStateStore checkStates, ISpanLayout layout)
			{
			IVisibilityTest	rowFilter = null;
		
			if ((options & (FindOptions.CheckedRowsOnly | FindOptions.IgnoreFilteredRows | FindOptions.IndeterminateRowsOnly | FindOptions.SelectedRowsOnly | FindOptions.UncheckedRowsOnly)) != 0)
				{
				if (RowSearch.BuildFilterChain (
					rowCount
					, false
					, (options & FindOptions.IgnoreFilteredRows) != 0
					, (options & FindOptions.SelectedRowsOnly) != 0
					, (options & FindOptions.CheckedRowsOnly) != 0
					, (options & FindOptions.IndeterminateRowsOnly) != 0
					, (options & FindOptions.UncheckedRowsOnly) != 0
					, null
					, filtered
					, selected
					, checkStates
					, ref rowFilter))
					{
					return -1;
					}
				
				if (rowFilter != null)
					{
					IVisibilityTest[] tests = {rowFilter, test};
				
					test = new CompositeRowMatcher (2, tests);
					}
				}

			if ((options & FindOptions.FindLast) == 0)
				{
				for (int index = first; index <= last; ++index)
					{
					if (test.IsVisible (layout.GetOffset (index)))
						{
						return index;
						}
					}
				}
			else
				{
				for (int index = last; index >= first; --index)
					{
					if (test.IsVisible (layout.GetOffset (index)))
						{
						return index;
						}
					}
				}

			return -1;
			}


		/// <summary>
		/// Binary-searches the order in offsets, where position p holds row offsets.GetOffset(p),
		/// for a row equal to the search value. It returns the matching display index nearest start
		/// inside the window of length rows. The result is -1 if there is none, and -2 as soon as
		/// the comparer reports values without an order. A comparison of -1 means the search value
		/// sorts before the row at middle, so the upper half is dropped; 1 drops the lower half.
		/// </summary>
		internal static int FindSortedRow (int count, int start, int length, ISpanLayout layout, IOffsetProvider offsets, IRowBuffer comparer, bool backward)
			{
			int	low = 0;
			int high = count - 1;
			int found = -1;

			do
				{
				// The midpoint avoids computing low + high, which could overflow. For low 0 and
				// high 7 it gives 3.
				int	middle = low + (high - low)/2;

				int comparison = comparer.CompareToSearchValue (offsets.GetOffset (middle));

				switch (comparison)
					{
					case -1:
						{
						high = middle - 1;
						break;
						}
				
					case 0:
						{
						found = middle;
						break;
						}
		
					case 1:
						{
						low = middle + 1;
						break;
						}
					
					case -2:
						{
						return -2;
						}
					}
				}
			while (found == -1 && low <= high);

			if (found == -1)
				{
				return -1;
				}

			int	rangeStart;
			int rangeEnd;

			// Example: start 10 with length 4 gives the window 7..10 going backward and 10..13
			// going forward.
			if (backward)
				{
				rangeStart = start - length + 1;
				rangeEnd = start;
				}
			else
				{
				rangeStart = start;
				rangeEnd = start - 1 + length;
				}

			// The hit can lie anywhere in a run of equal rows, so it counts only if its display
			// index falls inside the window.
			int	best = layout.IndexOf (offsets.GetOffset (found));

			if (best < rangeStart || best > rangeEnd)
				{
				best = -1;
				}

			// The run of equal rows is scanned first on the side away from the search direction,
			// then on the other side. Each scan keeps the candidate nearest start: the largest
			// index going backward, the smallest going forward. When the layout reports no mapped
			// rows, a candidate from the first scan is returned without running the second.
			if (backward)
				{
				best = RowSearch.ScanForward (count, rangeStart, rangeEnd, best, layout, offsets, found, comparer, backward);

				if (best != -1 && layout.GetMappedCount() <= 0)
					{
					return best;
					}
			
				return RowSearch.ScanBackward (rangeStart, rangeEnd, best, layout, offsets, found, comparer, backward);
				}
			else
				{
				best = RowSearch.ScanBackward (rangeStart, rangeEnd, best, layout, offsets, found, comparer, backward);

				if (best != -1 && layout.GetMappedCount() <= 0)
					{
					return best;
					}
			
				return RowSearch.ScanForward (count, rangeStart, rangeEnd, best, layout, offsets, found, comparer, backward);
				}
			}

		
		/// <summary>
		/// Walks the sorted order downward while the preceding entry equals the search value,
		/// keeping the best display index inside the window. It returns when that entry compares as
		/// 1 or -2, when position reaches 0, or when a candidate lies below rangeStart at or above
		/// the layout's mapped count. Candidates above rangeEnd are skipped.
		/// </summary>
		private static int ScanBackward (int rangeStart, int rangeEnd, int best, ISpanLayout layout, IOffsetProvider offsets, int position, IRowBuffer comparer, bool backward)
			{
			while (position > 0)
				{
				int	comparison = comparer.CompareToSearchValue (offsets.GetOffset (position - 1));

				switch (comparison)
					{
					case 0:
						{
						break;
						}

					case 1:
						{
						return best;
						}

					case -2:
						{
						return best;
						}
					}


				--position;

				int	candidate = layout.IndexOf (offsets.GetOffset (position));

				if (candidate < rangeStart)
					{
					if (candidate >= layout.GetMappedCount())
						{
						return best;
						}
					}
				else if (candidate <= rangeEnd)
					{
					if (best == -1)
						{
						best = candidate;
						}
					else
						{
						if (backward)
							{
							if (candidate > best)
								{
								best = candidate;
								}
							}
						else
							{
							if (candidate < best)
								{
								best = candidate;
								}
							}
						}
					}
				}

			return best;
			}


		/// <summary>
		/// Mirror of ScanBackward moving upward through the sorted order. It stops on -1 or -2, at
		/// the last position, or at a candidate above rangeEnd that is at or above the layout's
		/// mapped count. Candidates below rangeStart are skipped.
		/// </summary>
		private static int ScanForward (int count, int rangeStart, int rangeEnd, int best, ISpanLayout layout, IOffsetProvider offsets, int position, IRowBuffer comparer, bool backward)
			{
			int	lastPosition = checked (count - 1);


			while (position < lastPosition)
				{
				int	comparison = comparer.CompareToSearchValue (offsets.GetOffset (position + 1));

				switch (comparison)
					{
					case 0:
						{
						break;
						}

					case -1:
						{
						return best;
						}

					case -2:
						{
						return best;
						}
					}


				++position;

				int	candidate = layout.IndexOf (offsets.GetOffset (position));

				if (candidate > rangeEnd)
					{
					if (candidate >= layout.GetMappedCount())
						{
						return best;
						}
					}
				else if (candidate >= rangeStart)
					{
					if (best == -1)
						{
						best = candidate;
						}
					else
						{
						if (backward)
							{
							if (candidate > best)
								{
								best = candidate;
								}
							}
						else
							{
							if (candidate < best)
								{
								best = candidate;
								}
							}
						}
					}
				}

			return best;
			}
			

		/// <summary>
		/// Searches cell text column by column for the regex, starting at column and row, and
		/// returns the hit through both ref arguments; on failure both become -1. Going forward,
		/// the first column is scanned from row and every later column from row 0. With FindLast
		/// the scan runs downward, and later columns start at rowCount - 1. Example: with 10 rows,
		/// starting at column 2, row 5 tests rows 5..9 of column 2, then rows 0..9 of column 3.
		/// </summary>
		internal static bool FindMatchingCell (Regex regex, string pattern, int columnCount, int rowCount, ref int column, ref int row, FindOptions options, IDumpWriter[] columns, BitSet filtered, BitSet selected, CheckStateStore checkStates, ISpanLayout layout)
			{
			IVisibilityTest		rowFilter = null;

			if ((options & (FindOptions.CheckedRowsOnly | FindOptions.IgnoreFilteredRows | FindOptions.IndeterminateRowsOnly | FindOptions.SelectedRowsOnly | FindOptions.UncheckedRowsOnly)) != 0
				&& RowSearch.BuildFilterChain (
					rowCount
					, false
					, (options & FindOptions.IgnoreFilteredRows) != 0
					, (options & FindOptions.SelectedRowsOnly) != 0
					, (options & FindOptions.CheckedRowsOnly) != 0
					, (options & FindOptions.IndeterminateRowsOnly) != 0
					, (options & FindOptions.UncheckedRowsOnly) != 0
					, null
					, filtered
					, selected
					, checkStates
					, ref rowFilter))
				{
				column = -1;
				row = -1;
				return false;
				}


			if ((options & FindOptions.FindLast) == 0)
				{
				for (int columnIndex = column; columnIndex < columnCount; ++columnIndex)
					{
					for (int rowIndex = row; rowIndex < rowCount; ++rowIndex)
						{
						int offset = layout.GetOffset (rowIndex);

						if (rowFilter == null || rowFilter.IsVisible (offset))
							{
							string	text = columns[columnIndex].GetText (offset);

							if (text != null)
								{
								// The regex is built from pattern only once some cell text needs
								// testing, then reused for the rest of the scan.
								if (regex == null)
									{
									regex = new Regex (pattern);
									}

								if (regex.IsMatch (text))
									{
									column = columnIndex;
									row = rowIndex;
									return true;
									}
								}
							}
						}

					row = 0;
					}
				}
			else
				{
				for (int columnIndex = column; columnIndex >= 0; --columnIndex)
					{
					for (int rowIndex = row; rowIndex >= 0; --rowIndex)
						{
						int offset = layout.GetOffset (rowIndex);

						if (rowFilter == null || rowFilter.IsVisible (offset))
							{
							string	text = columns[columnIndex].GetText (offset);

							if (text != null)
								{
								if (regex == null)
									{
									regex = new Regex (pattern);
									}

								if (regex.IsMatch (text))
									{
									column = columnIndex;
									row = rowIndex;
									return true;
									}
								}
							}
						}
					
					row = rowCount - 1;
					}
				}

			column = -1;
			row = -1;
			return false;
			}


		/// <summary>
		/// Returns the display index of a row equal to the search value within length rows from
		/// start, going down when backward, or -1 if there is none. A sorted search through offsets
		/// is tried first. The linear scan runs only when that search returns -2 or when no offsets
		/// are given. Example: backward from 10 with length 4 tests 10, 9, 8 and 7.
		/// </summary>
		internal static int FindSortedBoundary (int count, int start, int length, ISpanLayout layout, IOffsetProvider offsets, IRowBuffer comparer, bool backward)
			{
			int	result;

			if (offsets != null)
				{
				result = RowSearch.FindSortedRow (count, start, length, layout, offsets, comparer, backward);

				if (result != -2)
					{
					return result;
					}
				}

			if (backward)
				{
				int limit = start - length;

				// When the whole range lies at or above the layout's mapped count, indices go to
				// the comparer unchanged. Otherwise each index is mapped with GetOffset first.
				if (limit >= layout.GetMappedCount())
					{
					for (; start > limit; --start)
						{
						if (comparer.CompareToSearchValue (start) == 0)
							{
							return start;
							}
						}
					}
				else
					{
					while (start > limit)
						{
						if (comparer.CompareToSearchValue (layout.GetOffset (start)) == 0)
							{
							return start;
							}

						--start;
						}
					}
				}
			else
				{
				int limit = start + length;

				if (start >= layout.GetMappedCount())
					{
					for (; start < limit; ++start)
						{
						if (comparer.CompareToSearchValue (start) == 0)
							{
							return start;
							}
						}
					}
				else
					{
					while (start < limit)
						{
						if (comparer.CompareToSearchValue (layout.GetOffset (start)) == 0)
							{
							return start;
							}

						++start;
						}
					}
				}

			return -1;
			}


		/// <summary>
		/// Returns an ascending row order: the shared identity layout when the rows are already in
		/// order, otherwise a RowPermutation over a merge-sorted index array. The rented order
		/// array passes to the permutation, and only the scratch buffer is returned to the pool.
		/// </summary>
		internal static IOffsetProvider CreateSortedMap (int count, IRowBuffer comparer)
			{
			if (RowSearch.IsSorted (count, comparer))
				{
				return Defaults.IdentityLayout;
				}


			int[]		order = ArgumentGuard.RentIntArray (count, false);
			int[]		buffer = ArgumentGuard.RentIntArray (count, false);

			for (int index = 0; index < count; ++index)
				{
				order[index] = index;
				}


			RowSearch.MergeSortRange (
				0
				, count
				, 1
				, comparer
				, order
				, buffer);


			ArgumentGuard.ReturnArray (buffer);


			return new RowPermutation (count, order);
			}


		/// <summary>
		/// Always returns the rented index array, which is left as 0..count-1 when the rows are
		/// already in order. The array is not returned to the pool here.
		/// </summary>
		internal static int[] GetSortedOrder (int count, IRowBuffer comparer)
			{
			bool	sorted = RowSearch.IsSorted (count, comparer);


			int[] order = ArgumentGuard.RentIntArray (count, false);

			for (int index = 0; index < count; ++index)
				{
				order[index] = index;
				}


			if (sorted)
				{
				//do not sort; return straight index array
				return order;
				}


			int[]		buffer = ArgumentGuard.RentIntArray (count, false);

			RowSearch.MergeSortRange (
				0
				, count
				, 1
				, comparer
				, order
				, buffer);


			ArgumentGuard.ReturnArray (buffer);


			return order;
			}


		/// <summary>
		/// Checks for non-descending order: equal neighbours pass, and any pair comparing above 0
		/// fails. From 16 rows, two spot checks can reject unsorted data early. Example: with 20
		/// rows, quarter is 5, so rows 5 and 10 and then rows 15 and 19 are compared.
		/// </summary>
		private static bool IsSorted (int count, IRowBuffer comparer)
			{
			RangeIndex	range = comparer as RangeIndex;

			if (range != null)
				{
				return range.IsSorted (count);
				}

			if (count >= 16)
				{
				int quarter = count/4;

				if (comparer.CompareRows (quarter, quarter * 2) > 0)
					{
					return false;
					}

				if (comparer.CompareRows (quarter * 3, count - 1) > 0)
					{
					return false;
					}
				}

			for (int index = 1; index < count; ++index)
				{
				if (comparer.CompareRows (index - 1, index) > 0)
					{
					return false;
					}
				}

			return true;
			}


		/// <summary>
		/// Picks a ButtonStyle from the existing row order. A state matching the requested
		/// direction (Normal with ascending, Hot with descending) gives Disabled, and the opposite
		/// gives Stuck. Otherwise, if the layout maps rows, the test is repeated in layout order: a
		/// match gives Hot and the opposite gives Normal. Every other case gives Pressed.
		/// </summary>
		internal static ButtonStyle GetSortDirection (int count, bool ascending, IRowBuffer comparer, ISpanLayout layout)
			{
			IStyleProvider	provider = comparer as IStyleProvider;

			ImageState	state;

			if (provider != null)
				{
				state = provider.GetStyle (count);
				}
			else
				{
				state = RowSearch.GetSortState (count, comparer);
				}

			if (state == ImageState.Normal)
				{
				if (ascending)
					{
					return ButtonStyle.Disabled;
					}

				return ButtonStyle.Stuck;
				}
			else if (state == ImageState.Hot)
				{
				if (ascending)
					{
					return ButtonStyle.Stuck;
					}

				return ButtonStyle.Disabled;
				}

			if (layout.GetMappedCount() > 0)
				{
				if (provider != null)
					{
					state = provider.GetStyleWithOffset (count, layout);
					}
				else
					{
					state = RowSearch.GetSortStateWithOffsets (count, comparer, layout);
					}

				if (state == ImageState.Normal)
					{
					if (ascending)
						{
						return ButtonStyle.Hot;
						}
				
					return ButtonStyle.Normal;
					}
				else if (state == ImageState.Hot)
					{
					if (ascending)
						{
						return ButtonStyle.Normal;
						}
				
					return ButtonStyle.Hot;
					}
				}

			return ButtonStyle.Pressed;
			}


		/// <summary>
		/// Returns Normal when every adjacent pair compares as exactly -1 and Hot when every pair
		/// compares as 1. Anything else, including any pair of equal neighbours, gives Disabled.
		/// </summary>
		private static ImageState GetSortState (int count, IRowBuffer comparer)
			{
			int	direction = comparer.CompareRows (0, 1);

			if (direction != -1 && direction != 1)
				{
				return ImageState.Disabled;
				}


			if (count >= 16)
				{
				int quarter = count/4;

				if (comparer.CompareRows (quarter, quarter * 2) != direction)
					{
					return ImageState.Disabled;
					}

				if (comparer.CompareRows (quarter * 3, count - 1) != direction)
					{
					return ImageState.Disabled;
					}
				}

			for (int index = 2; index < count; ++index)
				{
				if (comparer.CompareRows (index - 1, index) != direction)
					{
					return ImageState.Disabled;
					}
				}


			if (direction == -1)
				{
				return ImageState.Normal;
				}

			return ImageState.Hot;
			}


		/// <summary>
		/// Same test as GetSortState, but position i stands for row offsets.GetOffset(i), so the
		/// order is judged as the layout presents it.
		/// </summary>
		private static ImageState GetSortStateWithOffsets (int count, IRowBuffer comparer, IOffsetProvider offsets)
			{
			int	direction = comparer.CompareRows (offsets.GetOffset (0), offsets.GetOffset (1));

			if (direction != -1 && direction != 1)
				{
				return ImageState.Disabled;
				}


			if (count >= 16)
				{
				int quarter = count/4;

				if (comparer.CompareRows (offsets.GetOffset (quarter), offsets.GetOffset (quarter * 2)) != direction)
					{
					return ImageState.Disabled;
					}

				if (comparer.CompareRows (offsets.GetOffset (quarter * 3), offsets.GetOffset (count - 1)) != direction)
					{
					return ImageState.Disabled;
					}
				}

			for (int index = 2; index < count; ++index)
				{
				if (comparer.CompareRows (offsets.GetOffset (index - 1), offsets.GetOffset (index)) != direction)
					{
					return ImageState.Disabled;
					}
				}


			if (direction == -1)
				{
				return ImageState.Normal;
				}

			return ImageState.Hot;
			}


		/// <summary>
		/// Sorts indices[first..last] inclusive, or hands the work to the comparer when it is an
		/// IPaintDataSink. direction is the CompareRows result meaning the left row belongs after
		/// the right one. checked makes last = int.MaxValue throw rather than yield a negative end.
		/// </summary>
		internal static void MergeSort (int first, int last, bool ascending, IRowBuffer comparer, int[] indices, int[] buffer)
			{
			int	direction = ascending ? 1 : -1;

			IPaintDataSink	sink = comparer as IPaintDataSink;

			if (sink != null)
				{
				sink.ReceivePaintData (
					first
					, checked (last + 1)
					, direction
					, indices
					, buffer);
				}
			else
				{
				RowSearch.MergeSortRange (
					first
					, checked (last + 1)
					, direction
					, comparer
					, indices
					, buffer);
				}
			}


		/// <summary>
		/// Sorts indices[start..end). Ranges of 2 or 3 are sorted inline. Splitting a range of 4 or
		/// more never leaves a piece shorter than 2; for example, 7 splits into 4 and 3.
		/// </summary>
		private static void MergeSortRange (int start, int end, int direction, IRowBuffer comparer, int[] indices, int[] buffer)
			{
			int	length = end - start;

			if (length <= 3)
				{
				if (length == 2)
					{
					SortTwo (
						start
						, direction
						, comparer
						, indices);
					}
				else
					{
					SortThree (
						start
						, direction
						, comparer
						, indices);
					}

				return;
				}


			length /= 2;

			int middle = end - length;

			MergeSortRange (
				start
				, middle
				, direction
				, comparer
				, indices
				, buffer);

			MergeSortRange (
				middle
				, end
				, direction
				, comparer
				, indices
				, buffer);


			// If the left half's last row does not sort after the right half's first, the halves
			// are already in order and no merge is needed. The galloping stride is 3 for a right
			// half of up to 18 entries and 5 otherwise.
			if (comparer.CompareRows (indices[middle - 1], indices[middle]) == direction)
				{
				if (length <= 18)
					{
					Merge (
						3
						, start
						, middle
						, end
						, direction
						, comparer
						, indices
						, buffer);
					}
				else
					{
					Merge (
						5
						, start
						, middle
						, end
						, direction
						, comparer
						, indices
						, buffer);
					}
				}
			}


		/// <summary>
		/// Merges the sorted runs indices[left..middle) and [middle..end) in place, staging moved
		/// entries in buffer at the same positions. Left entries before the first moved right entry
		/// stay put, so staging starts at firstMoved. Each phase takes a run from one side, probing
		/// ahead by step, and leftMark and rightMark stop a region from being probed twice. Once
		/// the left side runs out, the remaining right entries are already in place. Once the right
		/// side runs out, the rest of the left side shifts to the tail.
		/// </summary>
		private static void Merge (int step, int left, int middle, int end, int direction, IRowBuffer comparer, int[] indices, int[] buffer)
			{
			int		firstMoved = -1;
			int		right = middle;

			int		leftValue = indices[left];
			int		rightValue = indices[right];

			int		output = left;

			// Example, ascending, with rows valued 1, 4, 5 | 2, 3 at positions 0..4: 1 stays, then
			// 2 and 3 are staged at buffer 1..2 with firstMoved 1. The right side ends, 4 and 5
			// shift to 3..4, and buffer 1..2 is copied back, giving 1, 2, 3, 4, 5.
			int		comparison = comparer.CompareRows (leftValue, rightValue);

			int		run = 0;

			int		leftMark = 0;
			int		rightMark = 0;
			int		probe;

			while (true)
				{
				// On a tie, comparison differs from direction, so the left entry goes first.
				while (comparison != direction)
					{
					++run;
					++left;
				
					if (left == middle)
						{
						break;
						}

					leftValue = indices[left];

					comparison = comparer.CompareRows (leftValue, rightValue);

					if (comparison != direction && left > leftMark)
						{
						probe = left + step;

						while (probe < middle)
							{
							if (comparer.CompareRows (indices[probe], rightValue) == direction)
								{
								break;
								}

							probe += step;
							run += step;
							left += step;
							}

						leftMark = probe;
						}
					}

				if (run > 0)
					{
					if (firstMoved != -1)
						{
						ArgumentGuard.CopyArray (
							indices
							, left - run
							, buffer
							, output
							, run);
						}

					output += run;

					if (left == middle)
						{
						break;
						}

					run = 0;
					}

				while (comparison == direction)
					{
					++run;
					++right;
					
					if (firstMoved == -1)
						{
						firstMoved = output;
						}

					if (right == end)
						{
						break;
						}

					rightValue = indices[right];

					comparison = comparer.CompareRows (leftValue, rightValue);

					if (comparison == direction && right > rightMark)
						{
						probe = right + step;

						while (probe < end)
							{
							if (comparer.CompareRows (leftValue, indices[probe]) != direction)
								{
								break;
								}

							probe += step;
							run += step;
							right += step;
							}

						rightMark = probe;
						}
					}

				if (run > 0)
					{
					ArgumentGuard.CopyArray (
						indices
						, right - run
						, buffer
						, output
						, run);

					output += run;

					if (right == end)
						{
						ArgumentGuard.CopyArray (
							indices
							, left
							, indices
							, output
							, middle - left);

						break;
						}

					run = 0;
					}
				}
			
			ArgumentGuard.CopyArray (
				buffer
				, firstMoved
				, indices
				, firstMoved
				, output - firstMoved);
			}


		/// <summary>
		/// Swaps the pair only when the first entry sorts after the second.
		/// </summary>
		private static void SortTwo (int start, int direction, IRowBuffer comparer, int[] indices)
			{
			int first = indices[start];
			int second = indices[start + 1];

			if (comparer.CompareRows (first, second) == direction)
				{
				indices[start] = second;
				indices[start + 1] = first;
				}
			}


		/// <summary>
		/// Orders the last two entries, then moves the first past the second and, if needed, past
		/// the third, using at most three comparisons.
		/// </summary>
		private static void SortThree (int start, int direction, IRowBuffer comparer, int[] indices)
			{
			int	secondIndex = start + 1;
			int	thirdIndex = start + 2;

			int	second = indices[secondIndex];
			int	third = indices[thirdIndex];

			if (comparer.CompareRows (second, third) == direction)
				{
				indices[secondIndex] = third;
				indices[thirdIndex] = second;

				int	swap = second;
				second = third;
				third = swap;
				}

			int	first = indices[start];

			if (comparer.CompareRows (first, second) == direction)
				{
				indices[start] = second;
				indices[secondIndex] = first;


				if (comparer.CompareRows (first, third) == direction)
					{
					indices[secondIndex] = third;
					indices[thirdIndex] = first;
					}
				}
			}
		#endregion
		}
	}
