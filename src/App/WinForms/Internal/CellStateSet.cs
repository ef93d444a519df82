/*
 * Keeps one int state per row in a pooled array and answers queries over it: whether any row is
 * free or used, how many rows in a span are free, and where the nth used row lies searching
 * forward or backward. A state of 0 is free, and new slots get -11, which the ignoreUnset flag
 * groups with 0; any other value counts as used. Queries take display rows and, when the
 * ISpanLayout maps rows, turn them into storage indices through GetOffset. BitSet exclusions are
 * always tested by storage index. Release hands the array back to ArgumentGuard and leaves values
 * null.
 */
namespace App.WinForms.Internal
{
	using System;

	internal sealed class CellStateSet : BaseStateSet
	{
		/// <summary>
		/// Backing storage rented through ArgumentGuard; the queries stop at count rather than at
		/// values.Length.
		/// </summary>
		private int[] values;
		/// <summary>
		/// Number of live rows, set by the constructor, Extend and Resize.
		/// </summary>
		private int count;

		internal CellStateSet( int capacity)
		{
			// Only the first capacity slots are filled with -11, and count records capacity as the
			// live length.
			int[] states = ArgumentGuard.RentIntArray( capacity, false);
			for (int i = 0; i < capacity; i ++)
			{
				states[ i] = -11;
			}
			this.values = states;
			count = capacity;
		}

		public void Release()
		{
			Array states = this.values;
			// The field is cleared before the array is returned, so this set keeps no reference to
			// the returned array.
			this.values = null;
			ArgumentGuard.ReturnArray( states);
		}

		internal int GetState( int index)
		{
			var states = values;
			// index is a storage index and is not mapped through any layout.
			return states[index];
		}

		internal bool AnyFree( bool ignoreUnset)
		{
			// With ignoreUnset both 0 and -11 count as free, and otherwise only 0 does, so -11
			// rows read as used. With count 0 the result is false.
			int[] states = values;
			int i = 0;
			if (ignoreUnset)
			{
				for (; i < count; i ++)
				{
					if (states[ i] == 0 || states[ i] == -11)
					{
						return true;
					}
				}
			}
			else
			{
				while( i < count)
				{
					if (states[ i] == 0)
					{
						return true;
					}
					i ++;
				}
			}
			return false;
		}

		internal bool AnyUsed( bool ignoreUnset)
		{
			// Mirror of AnyFree: a row is used when it is nonzero and, with ignoreUnset, also not
			// -11. Example: states {0, -11} give false with ignoreUnset and true without.
			var states = values;
			int i = 0;
			if (ignoreUnset)
			{
				for (;i < count; i ++)
				{
					if (states[ i] != 0 && states[ i] != -11)
					{
						return true;
					}
				}
			}
			else
			{
				while( i < count)
				{
					if (states[ i] != 0)
					{
						return true;
					}
					i ++;
				}
			}
			return false;
		}

		internal bool AnyUsedExcluding( bool ignoreUnset, BitSet excluded)
		{
			// Used rows whose storage index is set in excluded are skipped.
			int[] states = values;
			int i = 0;
			if (ignoreUnset)
			{
				for (; i < count; i ++)
				{
					if (states[ i] != 0 && states[ i] != -11 && !excluded.IsSet( i))
					{
						return true;
					}
				}
			}
			else
			{
				while( i < count)
				{
					if (states[ i] != 0 && !excluded.IsSet( i))
					{
						return true;
					}
					i ++;
				}
			}
			return false;
		}

		internal int CountFree( int start, int end, bool ignoreUnset, ISpanLayout layout)
		{
			var states = values;
			// Counts rows in the inclusive span start..end. Example: states {0, 3, -11}, span
			// 0..2, unmapped: the result is 2 with ignoreUnset (rows 0 and 2) and 1 without.
			int i = 0;
			// Rows at or past layout.GetMappedCount() need no mapping, and a span covering all count rows is
			// counted in raw order, since order does not change a count. Otherwise each row goes
			// through GetOffset first.
			bool direct = start >= layout.GetMappedCount() || checked(end - start + 1) == count;
			if (ignoreUnset)
			{
				if (direct)
				{
					for (; start <= end; start ++)
					{
						if (states[start] == 0 || states[start] == -11)
						{
							i ++;
						}
					}
				}
				else
				{
					while( start <= end)
					{
						// The layout must also implement IOffsetProvider, or this cast throws
						// InvalidCastException. The offset it returns is the storage index that is
						// read.
						int index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[index] == 0 || states[index] == -11)
						{
							i ++;
						}
						start ++;
					}
				}
			}
			else
			{
				if (direct)
				{
					for (; start <= end; start ++)
					{
						if (states[start] == 0)
						{
							i ++;
						}
					}
				}
				else
				{
					while( start <= end)
					{
						if (states[((IOffsetProvider) layout).GetOffset( start)] == 0)
						{
							i ++;
						}
						start ++;
					}
				}
			}
			return i;
		}

		internal int CountFreeOrExcluded( int start, int end, bool ignoreUnset, ISpanLayout layout, BitSet excluded)
		{
			// A row counts if it is free by the CountFree rule or its storage index is set in
			// excluded, so an excluded used row still adds one.
			var states = values;
			int i = 0;
			// Same direct test as CountFree. checked makes an overflowing span length throw
			// OverflowException instead of wrapping.
			bool direct = start >= layout.GetMappedCount() || checked(end - start + 1) == count;
			if (ignoreUnset)
			{
				if (direct)
				{
					for (; start <= end; start ++)
					{
						if (states[start] == 0 || states[start] == -11 || excluded.IsSet( start))
						{
							i ++;
						}
					}
				}
				else
				{
					while( start <= end)
					{
						var index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[index] == 0 || states[index] == -11 || excluded.IsSet( index))
						{
							i ++;
						}
						start ++;
					}
				}
			}
			else
			{
				if (direct)
				{
					for (; start <= end; start ++)
					{
						if (states[start] == 0 || excluded.IsSet( start))
						{
							i ++;
						}
					}
				}
				else
				{
					while( start <= end)
					{
						var index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[index] == 0 || excluded.IsSet( index))
						{
							i ++;
						}
						start ++;
					}
				}
			}
			return i;
		}

		internal void Extend( int position, int length)
		{
			// Insert is given the current count and opens length slots at position. The new slots
			// are then filled with -11. Example: count 4 and Extend(1, 2) give count 6, with rows
			// 1 and 2 set to -11.
			this.values = ArgumentGuard.Insert(  this.values,  this.count, position, length) as int[];
			this.count = this.count + length;
			for (int end = position+ length; position < end; position ++)
			{
				values[ position] = -11;
			}
		}

		internal void MoveItem( int target, int source)
		{
			// target and source are storage indices, with no layout mapping.
			ArgumentGuard.MoveItem( this.values, target, source);
		}

		internal int FindUsed( int start, int nth, bool ignoreUnset, ISpanLayout layout)
		{
			// Counts used rows from start upward and returns the display row of the nth one. If
			// fewer exist, it returns the last used row found, or -1 when there is none. An nth of
			// 0 or less never reaches zero, so it also yields the last match. Example: states {0,
			// 5, -11, 7}, start 0, nth 2: with ignoreUnset the answer is 3, and without it -11
			// counts as used and the answer is 2.
			var states = values;
			int last = -1;
			if (ignoreUnset)
			{
				// The forward search reads storage directly only when start is at or beyond
				// layout.GetMappedCount(). The mapped loop still stops at count.
				if (start >= layout.GetMappedCount())
				{
					for (; start < count; start ++)
					{
						if (states[ start] != 0 && states[ start] != -11)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start < count)
					{
						int index = ((IOffsetProvider)layout).GetOffset( start);
						if (states[ index] != 0 && states[ index] != -11)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start ++;
					}
				}
			}
			else
			{
				if (start >= layout.GetMappedCount())
				{
					for (; start < count; start ++)
					{
						if (states[ start] != 0)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start < count)
					{
						if (states[((IOffsetProvider) layout).GetOffset( start)] != 0)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start ++;
					}
				}
			}
			return last;
		}

		internal int FindUsedExcluding( int start, int nth, bool ignoreUnset, ISpanLayout layout, BitSet excluded)
		{
			// Same search as FindUsed, but rows whose storage index is in excluded are neither
			// counted nor recorded as last.
			var states = values;
			int last = -1;
			if (ignoreUnset)
			{
				if (start >= layout.GetMappedCount())
				{
					for (; start < count; start ++)
					{
						if (states[ start] != 0 && states[ start] != -11 && !excluded.IsSet( start))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start < count)
					{
						var index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[ index] != 0 && states[ index] != -11 && !excluded.IsSet( index))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start ++;
					}
				}
			}
			else
			{
				if (start >= layout.GetMappedCount())
				{
					for (; start < count; start ++)
					{
						if (states[ start] != 0 && !excluded.IsSet( start))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start < count)
					{
						var index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[ index] != 0 && !excluded.IsSet( index))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start ++;
					}
				}
			}
			return last;
		}

		internal int FindUsedBackward( int start, int nth, bool ignoreUnset, ISpanLayout layout)
		{
			var states = values;
			// Walks from start down to 0 counting used rows. It returns the nth one found, or else
			// the lowest used row seen, or -1 when there is none.
			int last = -1;
			if (ignoreUnset)
			{
				// Backward searches skip the mapping only when layout.GetMappedCount() is 0. Any other value
				// maps every row, even those above it.
				if (layout.GetMappedCount() == 0)
				{
					for (; start >= 0; start --)
					{
						if (states[ start] != 0 && states[ start] != -11)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start >= 0)
					{
						int index = ((IOffsetProvider)layout).GetOffset( start);
						if (states[ index] != 0 && states[ index] != -11)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start --;
					}
				}
			}
			else
			{
				if (layout.GetMappedCount() == 0)
				{
					for (; start >= 0; start --)
					{
						if (states[ start] != 0)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start >= 0)
					{
						if (states[((IOffsetProvider) layout).GetOffset( start)] != 0)
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start --;
					}
				}
			}
			return last;
		}

		internal int FindUsedBackwardExcluding( int start, int nth, bool ignoreUnset, ISpanLayout layout, BitSet excluded)
		{
			// Backward counterpart of FindUsedExcluding, skipping rows whose storage index is set
			// in excluded.
			var states = values;
			int last = -1;
			if (ignoreUnset)
			{
				if (layout.GetMappedCount() == 0)
				{
					for (; start >= 0; start --)
					{
						if (states[ start] != 0 && states[ start] != -11 && !excluded.IsSet( start))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start >= 0)
					{
						var index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[ index] != 0 && states[ index] != -11 && !excluded.IsSet( index))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start --;
					}
				}
			}
			else
			{
				if (layout.GetMappedCount() == 0)
				{
					for (; start >= 0; start --)
					{
						if (states[ start] != 0 && !excluded.IsSet( start))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
					}
				}
				else
				{
					while( start >= 0)
					{
						var index = ((IOffsetProvider) layout).GetOffset( start);
						if (states[ index] != 0 && !excluded.IsSet( index))
						{
							nth --;
							if (nth == 0)
							{
								return start;
							}
							last = start;
						}
						start --;
					}
				}
			}
			return last;
		}

		internal void RemoveRange( int totalLength, int start, int count)
		{
			// The count parameter shadows the field here. totalLength comes from the caller and is
			// passed to ArgumentGuard unchanged.
			ArgumentGuard.RemoveRange( this.values, totalLength, start, count);
		}

		internal void RemoveIndices( int totalLength, int[] indices, int count)
		{
			ArgumentGuard.RemoveIndices( this.values, totalLength, indices, count);
		}

		internal void Resize( int newCount)
		{
			this.values = ArgumentGuard.ResizeArray(  this.values, newCount) as int[];
			// Fills from the smaller of the old and new count up to the array's full length, so
			// grown slots and any slots past a shrunken count hold -11. Example: from count 5,
			// Resize(3) fills from 3 and Resize(8) fills from 5.
			for (int i = Math.Min( newCount, count); i < this.values.Length; i ++)
			{
				this.values[i] = -11;
			}
			this.count = newCount;
		}

		internal void SetRange( int start, int end, ISpanLayout layout, int value)
		{
			int[] states = values;
			// end is inclusive. As in the forward searches, storage is written directly only when
			// start is at or past the mapped count; otherwise each row goes through GetOffset.
			if (start >= layout.GetMappedCount())
			{
				for (; start <= end; start ++)
				{
					states[ start] = value;
				}
			}
			else
			{
				while( start <= end)
				{
					states[((IOffsetProvider) layout).GetOffset( start)] = value;
					start ++;
				}
			}
		}

		internal void SetValues( int start, int length, ISpanLayout layout, int[] source)
		{
			// Unlike SetRange, mapping is skipped only when the mapped count is 0. source is read
			// from index 0 for length items, and display row start+i receives source[i].
			if (layout.GetMappedCount() == 0)
			{
				ArgumentGuard.CopyArray( source, 0, this.values, start, length);
			}
			else
			{
				var states = values;
				for (int i = 0; i < length; i ++)
				{
					states[((IOffsetProvider) layout).GetOffset( start + i)] = source[ i];
				}
			}
		}

		/// <summary>
		/// indices are display rows, and each one is mapped only when layout.GetMappedCount() is nonzero.
		/// Duplicate indices simply write the same value again.
		/// </summary>
		internal void SetAt( int[] indices, ISpanLayout layout, int value)
		{
			var states = values;
			int i;

			if (layout.GetMappedCount() == 0)
			{
				for (i = 0; i < indices.Length; i ++)
				{
					states[ indices[ i]] = value;
				}
				// The early return keeps the mapped loop below from writing a second time.
				return;
			}
			for (i = 0; i < indices.Length; i ++)
			{
				states[((IOffsetProvider) layout).GetOffset( indices[ i])] = value;
			}
		}
	}
}
