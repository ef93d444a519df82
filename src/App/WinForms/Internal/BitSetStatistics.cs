/*
 * Computes aggregate figures over rows picked by a position range or a group range, with an
 * optional visibility test and values read through IAggregateSource; a null test lets every row
 * through. Position-range methods walk first to last and translate each position through the
 * layout cast to IOffsetProvider. Group-range methods walk an offset map in order, keeping rows
 * whose layout.IndexOf group lies in low to high. With no map supplied they build one with
 * RowSearch.CreateSortedMap from a column cursor and release it before returning; ModeValue and
 * CountUniqueRuns keep that cursor to compare neighbouring rows and reset it afterward.
 */
using Almelix.WinForms.Controls;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
	internal static class BitSetStatistics
	{
		/// <summary>
		/// Without a test the count is the range length, so 3 to 7 gives 5.
		/// </summary>
		internal static int CountMatching(int first, int last, ISpanLayout layout, IVisibilityTest test)
		{
			if (test == null)
			{
				return checked(last - first + 1);
			}
			int matches = 0;
			while (first <= last)
			{
				if (test.IsVisible(((IOffsetProvider)layout).GetOffset(first)))
				{
					matches++;
				}
				first++;
			}
			return matches;
		}
		/// <summary>
		/// Steps front and back toward each other, one position from each end in turn; each
		/// qualifying row fills the low or high candidate so their counts stay balanced, and a
		/// candidate passed by the other pointer is shifted across. Rows at positions 0 to 2 go
		/// low, high, then low, and the odd total 3 returns position 1's value; with four,
		/// positions 1 and 2 are averaged.
		/// </summary>
		internal static double WeightedMedian(int rowCount, int low, int high, ISpanLayout layout, IOffsetProvider offsets, ColumnBase column, IAggregateSource values, IVisibilityTest test)
		{
			int row;
			int group;
			int front = 0;
			int back = checked(rowCount - 1);
			IOffsetProvider map;
			int lowRow = -1;
			int highRow = -1;
			int lowPosition = -1;
			int highPosition = -1;
			int lowCount = 0;
			int highCount = 0;
			if (offsets == null)
			{
				// The cursor is needed only to build the map and is reset straight after.
				IRowBuffer buffer = column.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
				map = RowSearch.CreateSortedMap(rowCount, buffer);
				buffer.Reset();
			}
			else
			{
				map = offsets;
			}
			while (front <= back)
			{
				row = map.GetOffset(front);
				group = layout.IndexOf(row);
				if (group >= low && group <= high)
				{
					if (test == null || test.IsVisible(row))
					{
						if (highPosition < front && highPosition != -1)
						{
							lowRow = highRow;
							lowPosition = highPosition;
							highRow = row;
							highPosition = front;
							lowCount++;
						}
						else if (lowCount <= highCount)
						{
							lowRow = row;
							lowPosition = front;
							lowCount++;
						}
						else
						{
							highRow = row;
							highPosition = front;
							highCount++;
						}
					}
				}
				front++;
				if (front > back)
				{
					break;
				}
				row = map.GetOffset(back);
				group = layout.IndexOf(row);
				if (group >= low && group <= high)
				{
					if (test == null || test.IsVisible(row))
					{
						if (lowPosition > back && lowPosition != -1)
						{
							highRow = lowRow;
							highPosition = lowPosition;
							lowRow = row;
							lowPosition = back;
							highCount++;
						}
						else if (highCount < lowCount)
						{
							highRow = row;
							highPosition = back;
							highCount++;
						}
						else
						{
							lowRow = row;
							lowPosition = back;
							lowCount++;
						}
					}
				}
				back--;
			}
			if (offsets == null)
			{
				map.Release();
			}
			double result = 0.0;
			// With no qualifying row lowRow stays -1 and the result is 0.
			if (lowRow != -1)
			{
				// The side with more rows holds the middle row, so the candidates swap when the
				// high side has more.
				if (highCount > lowCount)
				{
					row = lowRow;
					lowRow = highRow;
					highRow = row;
				}
				result = values.GetValue(lowRow);
				if (checked(lowCount + highCount) % 2 == 0)
				{
					result += values.GetValue(highRow);
					result /= 2.0;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the value of the longest run of equal neighbours in sort order, found when
		/// CompareRows between two rows is zero. Returns null when no value repeats.
		/// </summary>
		internal static object ModeValue(int rowCount, int low, int high, ISpanLayout layout, IOffsetProvider offsets, ColumnBase column, IRowSource rows, IVisibilityTest test)
		{
			if (low == high)
			{
				return null;
			}
			IRowBuffer buffer = column.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
			IOffsetProvider map;
			int position;
			int row;
			int group;
			int runRow = -1;
			int runLength = 0;
			int bestRow = -1;
			int bestLength = 0;
			if (offsets == null)
			{
				map = RowSearch.CreateSortedMap(rowCount, buffer);
			}
			else
			{
				map = offsets;
			}
			// Only qualifying rows are compared, so rows outside the groups or failing the test do
			// not break a run.
			for (position = 0; position < rowCount; position++)
			{
				row = map.GetOffset(position);
				group = layout.IndexOf(row);
				if (group >= low && group <= high)
				{
					if (test == null || test.IsVisible(row))
					{
						if (runRow == -1)
						{
							runRow = row;
							runLength = 1;
						}
						else if (buffer.CompareRows(runRow, row) == 0)
						{
							runLength++;
						}
						else
						{
							// A run replaces the best only when strictly longer, so the earliest
							// of equal runs wins.
							if (runLength > bestLength)
							{
								bestRow = runRow;
								bestLength = runLength;
							}
							runRow = row;
							runLength = 1;
						}
					}
				}
			}
			buffer.Reset();
			if (offsets == null)
			{
				map.Release();
			}
			// The final run is scored here because the loop scores a run only when the next one
			// starts.
			if (runLength > bestLength)
			{
				bestRow = runRow;
				bestLength = runLength;
			}
			if (bestLength <= 1)
			{
				return null;
			}
			return rows.GetRowValue(bestRow);
		}
		/// <summary>
		/// Returns the share of the full sum carried by positions first to last; a part of 25 with
		/// 75 outside gives 25.
		/// </summary>
		internal static double PercentOfTotal(int rowCount, int first, int last, ISpanLayout layout, IAggregateSource values, IVisibilityTest test)
		{
			int matched = 0;
			double part = BitSetStatistics.SumWeights(first, last, layout, values, test, ref matched);
			if (part == 0.0)
			{
				return 0.0;
			}
			if (first == 0 && last == checked(rowCount - 1))
			{
				return 100.0;
			}
			double total = part;
			if (first > 0)
			{
				total += BitSetStatistics.SumWeights(0, checked(first - 1), layout, values, test, ref matched);
			}
			if (last < checked(rowCount - 1))
			{
				total += BitSetStatistics.SumWeights(checked(last + 1), checked(rowCount - 1), layout, values, test, ref matched);
			}
			if (total == 0.0)
			{
				return 0.0;
			}
			return part / total * 100.0;
		}
		/// <summary>
		/// Returns the first qualifying row in map order, or the last when fromEnd is true, or -1
		/// when none qualifies.
		/// </summary>
		internal static int FindEdgeMatch(int rowCount, int low, int high, ISpanLayout layout, IOffsetProvider offsets, ColumnBase column, IVisibilityTest test, bool fromEnd)
		{
			int position;
			int row;
			int group;
			int match = -1;
			IOffsetProvider map;
			if (offsets == null)
			{
				IRowBuffer buffer = column.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
				map = RowSearch.CreateSortedMap(rowCount, buffer);
				buffer.Reset();
			}
			else
			{
				map = offsets;
			}
			if (fromEnd)
			{
				for (position = rowCount - 1; position >= 0; position--)
				{
					row = map.GetOffset(position);
					group = layout.IndexOf(row);
					if (group >= low && group <= high)
					{
						if (test == null || test.IsVisible(row))
						{
							match = row;
							break;
						}
					}
				}
			}
			else
			{
				for (position = 0; position < rowCount; position++)
				{
					row = map.GetOffset(position);
					group = layout.IndexOf(row);
					if (group >= low && group <= high)
					{
						if (test == null || test.IsVisible(row))
						{
							match = row;
							break;
						}
					}
				}
			}
			if (offsets == null)
			{
				map.Release();
			}
			return match;
		}
		/// <summary>
		/// Returns the last qualifying row's value minus the first's in map order; 10 and 3 give 7.
		/// </summary>
		internal static double WeightSpread(int rowCount, int low, int high, ISpanLayout layout, IOffsetProvider offsets, ColumnBase column, IAggregateSource values, IVisibilityTest test)
		{
			if (low == high)
			{
				return 0.0;
			}
			int position;
			int row;
			int group;
			IOffsetProvider map;
			int firstRow = -1;
			int lastRow = -1;
			int firstPosition = 0;
			if (offsets == null)
			{
				IRowBuffer buffer = column.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
				map = RowSearch.CreateSortedMap(rowCount, buffer);
				buffer.Reset();
			}
			else
			{
				map = offsets;
			}
			for (position = 0; position < rowCount; position++)
			{
				row = map.GetOffset(position);
				group = layout.IndexOf(row);
				if (group >= low && group <= high)
				{
					if (test == null || test.IsVisible(row))
					{
						firstPosition = position;
						firstRow = row;
						break;
					}
				}
			}
			// No qualifying row, or only one, gives 0; the map is released on each return path.
			if (firstRow == -1)
			{
				if (offsets == null)
				{
					map.Release();
				}
				return 0.0;
			}
			// Stopping above firstPosition keeps one row from being both ends.
			for (position = rowCount - 1; position > firstPosition; position--)
			{
				row = map.GetOffset(position);
				group = layout.IndexOf(row);
				if (group >= low && group <= high)
				{
					if (test == null || test.IsVisible(row))
					{
						lastRow = row;
						break;
					}
				}
			}
			if (lastRow == -1)
			{
				if (offsets == null)
				{
					map.Release();
				}
				return 0.0;
			}
			double spread = values.GetValue(lastRow);
			spread -= values.GetValue(firstRow);
			if (offsets == null)
			{
				map.Release();
			}
			return spread;
		}
		/// <summary>
		/// Adds matched rows to matched instead of resetting it, so callers can keep a running
		/// count across calls.
		/// </summary>
		internal static double SumWeights(int first, int last, ISpanLayout layout, IAggregateSource values, IVisibilityTest test, ref int matched)
		{
			double sum = 0.0;
			while (first <= last)
			{
				int row = ((IOffsetProvider)layout).GetOffset(first);
				if (test == null || test.IsVisible(row))
				{
					sum += values.GetValue(row);
					matched++;
				}
				first++;
			}
			return sum;
		}
		/// <summary>
		/// Counts runs of equal values among qualifying rows in map order; A, A, B, A gives 3, and
		/// no qualifying row gives 0.
		/// </summary>
		internal static int CountUniqueRuns(int rowCount, int low, int high, ISpanLayout layout, IOffsetProvider offsets, ColumnBase column, IVisibilityTest test)
		{
			if (test == null && low == high)
			{
				return 1;
			}
			IRowBuffer buffer = column.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
			IOffsetProvider map;
			int position;
			int row;
			int group;
			int previousRow = -1;
			int runs = 0;
			if (offsets == null)
			{
				map = RowSearch.CreateSortedMap(rowCount, buffer);
			}
			else
			{
				map = offsets;
			}
			for (position = 0; position < rowCount; position++)
			{
				row = map.GetOffset(position);
				group = layout.IndexOf(row);
				if (group >= low && group <= high)
				{
					if (test == null || test.IsVisible(row))
					{
						if (previousRow == -1)
						{
							runs = 1;
						}
						else if (buffer.CompareRows(previousRow, row) != 0)
						{
							runs++;
						}
						previousRow = row;
					}
				}
			}
			buffer.Reset();
			if (offsets == null)
			{
				map.Release();
			}
			return runs;
		}
		/// <summary>
		/// Computes (n·Σx² − (Σx)²) / (n(n − 1)); values 1, 2 and 3 give (42 − 36) / 6 = 1.
		/// </summary>
		internal static double SampleVariance(int first, int last, ISpanLayout layout, IAggregateSource values, IVisibilityTest test)
		{
			if (first == last)
			{
				return 0.0;
			}
			int matched = 0;
			double sum = 0.0;
			double sumOfSquares = 0.0;
			for (int i = first; i <= last; i++)
			{
				int row = ((IOffsetProvider)layout).GetOffset(i);
				if (test == null || test.IsVisible(row))
				{
					double value = values.GetValue(row);
					sum += value;
					sumOfSquares += value * value;
					matched++;
				}
			}
			// Fewer than two qualifying values give 0.
			if (matched < 2)
			{
				return 0.0;
			}
			double scaledSquares = matched * sumOfSquares;
			double squaredSum = sum * sum;
			return (scaledSquares - squaredSum) / ((double)matched * (double)checked(matched - 1));
		}
		/// <summary>
		/// Same sums divided by n²; values 1, 2 and 3 give 6 / 9, about 0.667.
		/// </summary>
		internal static double PopulationVariance(int first, int last, ISpanLayout layout, IAggregateSource values, IVisibilityTest test)
		{
			if (first == last)
			{
				return 0.0;
			}
			int matched = 0;
			double sum = 0.0;
			double sumOfSquares = 0.0;
			for (int i = first; i <= last; i++)
			{
				int row = ((IOffsetProvider)layout).GetOffset(i);
				if (test == null || test.IsVisible(row))
				{
					double value = values.GetValue(row);
					sum += value;
					sumOfSquares += value * value;
					matched++;
				}
			}
			if (matched < 2)
			{
				return 0.0;
			}
			double scaledSquares = matched * sumOfSquares;
			double squaredSum = sum * sum;
			return (scaledSquares - squaredSum) / ((double)matched * (double)matched);
		}
	}
}
