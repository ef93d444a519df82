/*
 * Keeps one flag per index from 0 to length minus one, packed 32 to an int word in an array rented
 * from ArrayHelper and swapped for another rented array when resized. The array stays null until a
 * bit is first set. The count field tracks how many bits are set, so most methods take a shortcut
 * when it is zero instead of touching the array. Search, count and listing methods take an
 * ISpanLayout and, depending on its GetMappedCount, either read bits directly by position or
 * translate each position through IOffsetProvider.GetOffset, which needs the layout to implement
 * that interface. Insert, remove and move methods shift bits with GetBit and WriteBit, which leave
 * count alone.
 */
using System;
using Almelix.WinForms.Controls;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Callers must pass indices in 0 to length minus one; none is range-checked here.
	/// </summary>
	internal sealed class BitSet : BitSetBase
	{
		/// <summary>
		/// Word i holds bits 32*i through 32*i+31, so a length of 40 needs two words; null until a
		/// bit is first set, and null again after Release or Truncate(0).
		/// </summary>
		private int[] words;
		/// <summary>
		/// Number of set bits, kept in step by every method that flips a bit; zero lets readers
		/// skip the array, which may then be null.
		/// </summary>
		private int count;
		/// <summary>
		/// Logical number of bits, which can be less than the array's capacity.
		/// </summary>
		private int length;

		internal BitSet(int length)
		{
			this.length = length;
		}
		/// <summary>
		/// Gives the copy its own rented array of (length + 31) / 32 words, 2 for a length of 40,
		/// only when bits are set; an empty set is cloned with a null array.
		/// </summary>
		internal BitSet Clone()
		{
			BitSet copy = new BitSet(this.length);
			if (this.count > 0)
			{
				copy.count = this.count;
				int wordCount = checked(this.length + 31) / 32;
				copy.words = ArrayHelper.RentArray(wordCount, false);
				Array.Copy(this.words, 0, copy.words, 0, wordCount);
			}
			return copy;
		}
		/// <summary>
		/// Compares counts first, then word by word; the index steps by 32, so a length of 40
		/// compares words 0 and 1, and other must have at least that many words.
		/// </summary>
		internal bool IsDifferent(BitSet other)
		{
			if (this.count != other.count)
			{
				return true;
			}
			// Equal counts of zero mean both sets are empty and their arrays may be null, so
			// nothing is read.
			if (this.count == 0)
			{
				return false;
			}
			int[] bits = this.words;
			int[] otherBits = other.words;
			for (int index = 0; index < this.length; index = checked(index + 32))
			{
				if (bits[index / 32] != otherBits[index / 32])
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Exposes the live array without copying; it can be null and can hold more words than the
		/// length needs.
		/// </summary>
		internal int[] Bits
		{
			get
			{
				return this.words;
			}
		}
		/// <summary>
		/// The field is cleared before the array goes back to ArrayHelper, so this set no longer
		/// refers to it; count and length keep their values.
		/// </summary>
		public void Release()
		{
			Array released = this.words;
			this.words = null;
			ArrayHelper.ReturnArray(released);
		}
		/// <summary>
		/// Returns true only when there were set bits to clear, which callers use as a change flag.
		/// </summary>
		internal bool TryClear()
		{
			if (this.count > 0)
			{
				this.SetAll(false);
				return true;
			}
			return false;
		}
		internal int Count()
		{
			return this.count;
		}
		/// <summary>
		/// Clears every bit.
		/// </summary>
		internal void Clear()
		{
			// SetAll(false) leaves the array alone when count is already zero.
			this.SetAll(false);
		}
		/// <summary>
		/// Sets the bit of each index the test reports as not visible and clears nothing unless
		/// ClearExistingFilter is given; on an empty set of length 5 with indices 1 and 3 hidden,
		/// bits 1 and 3 end up set and count becomes 2.
		/// </summary>
		internal void ApplyFilter(IVisibilityTest test, FilterOptions options)
		{
			if ((options & FilterOptions.ClearExistingFilter) != 0)
			{
				this.TryClear();
			}
			int[] bits = this.words;
			int index = 0;
			// With no set bits the old bit need not be read, and the array is rented only at the
			// first hidden index, so it stays null when every index is visible.
			if (bits == null || this.count == 0)
			{
				index = 0;
				while (index < this.length)
				{
					if (!test.IsVisible(index))
					{
						if (bits == null)
						{
							bits = ArrayHelper.RentArray(checked(this.length + 31) / 32);
							this.words = bits;
						}
						// C# uses only the low five bits of an int shift count, so 1 << 37 equals
						// 1 << 5 and, with 37 / 32 = 1, selects bit 5 of word 1; every bit access
						// in this class relies on this.
						bits[index / 32] |= 1 << index;
						this.count++;
					}
					index++;
				}
			}
			else
			{
				index = 0;
				while (index < this.length)
				{
					// Indices already set are skipped before the test is called, so count grows
					// only for newly hidden indices.
					if ((bits[index / 32] & (1 << index)) == 0 && !test.IsVisible(index))
					{
						bits[index / 32] |= 1 << index;
						this.count++;
					}
					index++;
				}
			}
		}
		/// <summary>
		/// Returns the first position whose bit is set, or -1; the scans below stop only on a set
		/// bit, so they depend on count being above zero.
		/// </summary>
		internal int FindFirst(ISpanLayout layout)
		{
			if (this.count == 0)
			{
				return -1;
			}
			int[] bits = this.words;
			int index = 0;
			if (layout.GetMappedCount() == 0)
			{
				// Zero words are skipped 32 bits at a time; with only bit 37 set, index goes 0,
				// 32, then 33 to 37.
				while (bits[index / 32] == 0)
				{
					index = checked(index + 32);
				}
				while ((bits[index / 32] & (1 << index)) == 0)
				{
					index++;
				}
			}
			else
			{
				// Each position is translated through GetOffset, and the position, not the offset,
				// is returned.
				int offset = ((IOffsetProvider)layout).GetOffset(index);
				while ((bits[offset / 32] & (1 << offset)) == 0)
				{
					index++;
					offset = ((IOffsetProvider)layout).GetOffset(index);
				}
			}
			return index;
		}
		internal int FindFirstInRange(int first, int last, ISpanLayout layout)
		{
			if (this.count == 0)
			{
				return -1;
			}
			int[] bits = this.words;
			// At or past the layout's mapped count positions are bit indices and zero words can be
			// skipped; first + (32 - first % 32) jumps to the next word, so 37 becomes 64.
			if (first >= layout.GetMappedCount())
			{
				while (first <= last)
				{
					if (bits[first / 32] != 0)
					{
						break;
					}
					first = checked(first + (32 - first % 32));
				}
				while (first <= last)
				{
					if ((bits[first / 32] & (1 << first)) != 0)
					{
						return first;
					}
					first++;
				}
			}
			else
			{
				// Each position is translated, and the offset, not the position, is returned.
				while (first <= last)
				{
					int offset = ((IOffsetProvider)layout).GetOffset(first);
					if ((bits[offset / 32] & (1 << offset)) != 0)
					{
						return offset;
					}
					first++;
				}
			}
			return -1;
		}
		/// <summary>
		/// Downward mirror of FindFirstInRange; last - (last % 32 + 1) jumps to the top bit of the
		/// previous word, so 70 becomes 63.
		/// </summary>
		internal int FindLastInRange(int first, int last, ISpanLayout layout)
		{
			if (this.count == 0)
			{
				return -1;
			}
			int[] bits = this.words;
			if (first >= layout.GetMappedCount())
			{
				while (last >= first)
				{
					if (bits[last / 32] != 0)
					{
						break;
					}
					last = checked(last - (last % 32 + 1));
				}
				while (last >= first)
				{
					if ((bits[last / 32] & (1 << last)) != 0)
					{
						return last;
					}
					last--;
				}
			}
			else
			{
				while (last >= first)
				{
					int offset = ((IOffsetProvider)layout).GetOffset(last);
					if ((bits[offset / 32] & (1 << offset)) != 0)
					{
						return offset;
					}
					last--;
				}
			}
			return -1;
		}
		internal int CountInRange(int first, int last, ISpanLayout layout)
		{
			if (this.count == 0)
			{
				return 0;
			}
			// A range as long as the whole set holds every set bit, so count is returned without
			// scanning.
			if (checked(last - first + 1) == this.length)
			{
				return this.count;
			}
			int[] bits = this.words;
			int found = 0;
			if (first >= layout.GetMappedCount())
			{
				while (first <= last)
				{
					// Zero words are skipped; the inner loop breaks at each word boundary so the
					// next word gets this check too.
					if (bits[first / 32] == 0)
					{
						first = checked(first + (32 - first % 32));
						continue;
					}
					while (first <= last)
					{
						if ((bits[first / 32] & (1 << first)) != 0)
						{
							found++;
							// Once every set bit is counted no more can follow, so the scan ends
							// early.
							if (found == this.count)
							{
								return found;
							}
						}
						first++;
						if (first % 32 == 0)
						{
							break;
						}
					}
				}
			}
			else
			{
				while (first <= last)
				{
					int offset = ((IOffsetProvider)layout).GetOffset(first);
					if ((bits[offset / 32] & (1 << offset)) != 0)
					{
						found++;
						if (found == this.count)
						{
							return found;
						}
					}
					first++;
				}
			}
			return found;
		}
		/// <summary>
		/// Opens gapLength clear bits at index; with length 8, index 3 and a gap of 2, bits 3 to 7
		/// move to 5 to 9 and bits 3 and 4 become clear, while count stays the same.
		/// </summary>
		internal void InsertGap(int index, int gapLength)
		{
			// With no array there is nothing to move, so only the length grows.
			if (this.words == null)
			{
				this.length += gapLength;
				return;
			}
			int oldLength = this.length;
			this.SetLength(this.length + gapLength);
			if (this.count > 0)
			{
				// Copying from the top down means no source bit is overwritten before it is read.
				for (int position = oldLength - 1; position >= index; position--)
				{
					this.WriteBit(position + gapLength, this.GetBit(position));
				}
				while (gapLength > 0)
				{
					// Aligned stretches of at least 32 gap bits are cleared a word at a time, the
					// rest bit by bit.
					if (index % 32 == 0 && gapLength >= 32)
					{
						this.words[index / 32] = 0;
						gapLength -= 32;
						index += 32;
					}
					else
					{
						this.words[index / 32] = this.words[index / 32] & ~(1 << index);
						gapLength--;
						index++;
					}
				}
			}
		}
		internal bool IsSet(int index)
		{
			// The count test comes first so a set without an array is never read.
			return this.count > 0 && (this.words[index / 32] & (1 << index)) != 0;
		}
		/// <summary>
		/// Moves the bit at source to target and shifts the bits between one place toward source;
		/// for source 2 and target 5, bits 3 to 5 move to 2 to 4 and the old bit 2 lands at 5.
		/// </summary>
		internal void MoveBit(int target, int source)
		{
			if (this.count == 0)
			{
				return;
			}
			int[] bits = this.words;
			// Saved first because the shift loop overwrites the source bit.
			bool wasSet = (bits[source / 32] & (1 << source)) != 0;
			int position;
			int word;
			if (source < target)
			{
				for (position = source; position < target; position++)
				{
					word = position / 32;
					if ((bits[(position + 1) / 32] & (1 << (position + 1))) != 0)
					{
						bits[word] |= 1 << position;
					}
					else
					{
						bits[word] = bits[word] & ~(1 << position);
					}
				}
			}
			else
			{
				for (position = source; position >= target + 1; position--)
				{
					word = position / 32;
					if ((bits[(position - 1) / 32] & (1 << (position - 1))) != 0)
					{
						bits[word] |= 1 << position;
					}
					else
					{
						bits[word] = bits[word] & ~(1 << position);
					}
				}
			}
			word = target / 32;
			if (wasSet)
			{
				bits[word] |= 1 << target;
				return;
			}
			bits[word] = bits[word] & ~(1 << target);
		}
		/// <summary>
		/// Returns the position of the nth clear bit from start forward, the last clear bit found
		/// when fewer than n remain, or -1 when there is none.
		/// </summary>
		internal int FindNthClear(int start, int n, ISpanLayout layout)
		{
			if (this.count == 0)
			{
				// With no set bits every position is clear, so start + n - 1 is capped at the last
				// index; start 10, n 3 and length 11 give 10.
				return checked(Math.Min(this.length - 1, start + (n - 1)));
			}
			int[] bits = this.words;
			int lastFound = -1;
			if (start >= layout.GetMappedCount())
			{
				while (start < this.length)
				{
					// A word equal to -1 has all 32 bits set and no clear bit, so it is skipped.
					if (bits[start / 32] == -1)
					{
						start = checked(start + (32 - start % 32));
					}
					else
					{
						while (start < this.length)
						{
							if ((bits[start / 32] & (1 << start)) == 0)
							{
								n--;
								if (n == 0)
								{
									return start;
								}
								lastFound = start;
							}
							start++;
							if (start % 32 == 0)
							{
								break;
							}
						}
					}
				}
				return lastFound;
			}
			while (start < this.length)
			{
				int offset = ((IOffsetProvider)layout).GetOffset(start);
				if ((bits[offset / 32] & (1 << offset)) == 0)
				{
					n--;
					if (n == 0)
					{
						return start;
					}
					lastFound = start;
				}
				start++;
			}
			return lastFound;
		}
		/// <summary>
		/// With no set bits start - (n - 1) is floored at 0, so start 4 and n 10 give 0.
		/// </summary>
		internal int FindNthClearBackward(int start, int n, ISpanLayout layout)
		{
			if (this.count == 0)
			{
				return Math.Max(0, checked(start - (n - 1)));
			}
			int[] bits = this.words;
			int lastFound = -1;
			if (layout.GetMappedCount() == 0)
			{
				while (start >= 0)
				{
					if (bits[start / 32] == -1)
					{
						// Jumps to the top bit of the previous word, so 70 becomes 63.
						start -= start % 32 + 1;
					}
					else
					{
						while (start >= 0)
						{
							if ((bits[start / 32] & (1 << start)) == 0)
							{
								n--;
								if (n == 0)
								{
									return start;
								}
								lastFound = start;
							}
							start--;
							if (start % 32 == 0)
							{
								break;
							}
						}
					}
				}
				return lastFound;
			}
			while (start >= 0)
			{
				int offset = ((IOffsetProvider)layout).GetOffset(start);
				if ((bits[offset / 32] & (1 << offset)) == 0)
				{
					n--;
					if (n == 0)
					{
						return start;
					}
					lastFound = start;
				}
				start--;
			}
			return lastFound;
		}
		/// <summary>
		/// Drops removeCount bits at start and slides the later bits, up to totalLength, into the
		/// hole; for totalLength 10, start 2 and removeCount 3, bits 5 to 9 move to 2 to 6. Length
		/// is unchanged, and true means a removed bit was set.
		/// </summary>
		internal bool RemoveRange(int totalLength, int start, int removeCount)
		{
			bool changed = false;
			if (this.count > 0)
			{
				int[] bits = this.words;
				int first = start;
				int last = start + removeCount - 1;
				for (int i = first; i <= last; i++)
				{
					if ((bits[i / 32] & (1 << i)) != 0)
					{
						this.count--;
						// When the last set bit falls in the range all bits are clear, so the
						// array is zeroed and the shift skipped; for one removed bit only its own
						// word can hold it.
						if (this.count == 0)
						{
							if (removeCount == 1)
							{
								bits[i / 32] = 0;
							}
							else
							{
								Array.Clear(bits, 0, checked(totalLength + 31) / 32);
							}
							return true;
						}
						changed = true;
					}
				}
				first = start;
				last = totalLength - removeCount - 1;
				for (int j = first; j <= last; j++)
				{
					this.WriteBit(j, this.GetBit(j + removeCount));
				}
			}
			return changed;
		}
		/// <summary>
		/// Indices must be ascending and at least one, since indices[0] is read; each kept bit
		/// moves down by the number removed before it, so for indices 1 and 3 in length 6, bit 2
		/// goes to 1 and bits 4 and 5 to 2 and 3.
		/// </summary>
		internal bool RemoveIndices(int totalLength, int[] indices, int indexCount)
		{
			bool changed = false;
			if (this.count > 0)
			{
				int[] bits = this.words;
				int removed = 0;
				int nextIndex = indices[0];
				for (int i = 0; i < this.length; i++)
				{
					if (i == nextIndex)
					{
						if ((bits[i / 32] & (1 << i)) != 0)
						{
							this.count--;
							if (this.count == 0)
							{
								if (indexCount == 1)
								{
									bits[i / 32] = 0;
								}
								else
								{
									Array.Clear(bits, 0, checked(totalLength + 31) / 32);
								}
								return true;
							}
							changed = true;
						}
						removed++;
						if (removed < indexCount)
						{
							nextIndex = indices[removed];
						}
					}
					else if (removed > 0)
					{
						this.WriteBit(i - removed, this.GetBit(i));
					}
				}
			}
			return changed;
		}
		/// <summary>
		/// Resizes to (newLength + 31) / 32 words without touching count, so callers that drop set
		/// bits adjust count first, as Truncate does.
		/// </summary>
		internal void SetLength(int newLength)
		{
			int newWordCount = checked(newLength + 31) / 32;
			int[] oldBits = this.words;
			if (oldBits == null)
			{
				if (newLength > this.length)
				{
					this.words = ArrayHelper.RentArray(newWordCount);
				}
				this.length = newLength;
				return;
			}
			int oldWordCount = checked(this.length + 31) / 32;
			if (newWordCount > oldWordCount)
			{
				int[] resized = ArrayHelper.RentArray(newWordCount);
				// Old words are copied only when some bit is set.
				if (this.count > 0)
				{
					ArrayHelper.CopyArray(oldBits, 0, resized, 0, oldWordCount);
				}
				this.words = resized;
				ArrayHelper.ReturnArray(oldBits);
			}
			else if (oldWordCount > checked(newWordCount + 8))
			{
				// The array is replaced when shrinking would leave more than 8 spare words; from
				// 20 words, 15 keeps the array and 10 replaces it.
				int[] resized = ArrayHelper.RentArray(newWordCount);
				if (this.count > 0)
				{
					ArrayHelper.CopyArray(oldBits, 0, resized, 0, newWordCount);
				}
				this.words = resized;
				ArrayHelper.ReturnArray(oldBits);
			}
			else
			{
				Array.Clear(oldBits, newWordCount, checked(oldWordCount - newWordCount));
			}
			if (newLength < this.length)
			{
				// Bits past the new length in its last word are masked off; a length of 40 keeps
				// bits 0 to 7 of word 1.
				int tailBits = newLength % 32;
				if (tailBits != 0)
				{
					this.words[newWordCount - 1] = this.words[newWordCount - 1] & ((1 << tailBits) - 1);
				}
			}
			this.length = newLength;
		}
		/// <summary>
		/// Returns true only when set bits past the new length were dropped.
		/// </summary>
		internal bool Truncate(int newLength)
		{
			int[] bits = this.words;
			bool changed;
			if (newLength == 0)
			{
				changed = (this.count > 0);
				this.words = null;
				this.count = 0;
				this.length = 0;
				ArrayHelper.ReturnArray(bits);
			}
			else if (bits == null)
			{
				changed = false;
				this.length = newLength;
			}
			else
			{
				changed = false;
				if (newLength < this.length && this.count > 0)
				{
					// Set bits past the new length are counted off before SetLength masks them,
					// stopping once count reaches zero.
					for (int index = newLength; index < this.length; index++)
					{
						if ((bits[index / 32] & (1 << index)) != 0)
						{
							this.count--;
							changed = true;
							if (this.count == 0)
							{
								break;
							}
						}
					}
				}
				this.SetLength(newLength);
			}
			return changed;
		}
		internal bool SetBit(int index, bool value)
		{
			if (value)
			{
				// The first set bit rents the array; clearing in a set with no set bits does
				// nothing.
				if (this.words == null)
				{
					this.words = ArrayHelper.RentArray(checked(this.length + 31) / 32);
					this.words[index / 32] |= 1 << index;
					this.count++;
					return true;
				}
				if (this.ChangeBit(index, true))
				{
					return true;
				}
			}
			else if (this.count > 0 && this.ChangeBit(index, false))
			{
				return true;
			}
			return false;
		}
		internal bool SetRange(int first, int last, ISpanLayout layout, bool value)
		{
			// A range as long as the whole set goes to SetAll, returning false when it is already
			// full or empty.
			if (checked(last - first + 1) == this.length)
			{
				if (value)
				{
					if (this.count == this.length)
					{
						return false;
					}
					this.SetAll(true);
					return true;
				}
				else
				{
					if (this.count == 0)
					{
						return false;
					}
					this.SetAll(false);
					return true;
				}
			}
			else
			{
				int[] bits = this.words;
				bool result = false;
				if (value)
				{
					if (this.count == 0)
					{
						if (bits == null)
						{
							bits = (this.words = ArrayHelper.RentArray(checked(this.length + 31) / 32));
						}
						if (first >= layout.GetMappedCount())
						{
							for (int i = first; i <= last; i++)
							{
								// At a word boundary with 32 or more bits left a whole word is
								// filled; adding 31 plus the loop's increment advances by 32.
								if (i % 32 == 0 && last - i >= 31)
								{
									bits[i / 32] = -1;
									i += 31;
								}
								else
								{
									bits[i / 32] |= 1 << i;
								}
							}
						}
						else
						{
							for (int i = first; i <= last; i++)
							{
								this.WriteBit(((IOffsetProvider)layout).GetOffset(i), true);
							}
						}
						// The set was empty, so every position in the range is newly set.
						this.count = last - first + 1;
						return true;
					}
					if (first >= layout.GetMappedCount())
					{
						for (int i = first; i <= last; i++)
						{
							if (this.ChangeBit(i, true))
							{
								result = true;
							}
						}
					}
					else
					{
						for (int i = first; i <= last; i++)
						{
							if (this.ChangeBit(((IOffsetProvider)layout).GetOffset(i), true))
							{
								result = true;
							}
						}
					}
				}
				else if (this.count > 0)
				{
					if (first >= layout.GetMappedCount())
					{
						for (int i = first; i <= last; i++)
						{
							if (this.ChangeBit(i, false))
							{
								result = true;
							}
						}
					}
					else
					{
						for (int i = first; i <= last; i++)
						{
							if (this.ChangeBit(((IOffsetProvider)layout).GetOffset(i), false))
							{
								result = true;
							}
						}
					}
				}
				return result;
			}
		}
		/// <summary>
		/// With include, sets the bit of each visible index; without it, clears the set bits of
		/// visible indices. With clearFirst and no include, clearing ends the call.
		/// </summary>
		internal bool UpdateByFilter(IVisibilityTest test, bool include, bool clearFirst)
		{
			bool changed;
			if (clearFirst)
			{
				changed = this.TryClear();
				if (!include)
				{
					return changed;
				}
			}
			int[] bits = this.words;
			if (include)
			{
				if (this.count == this.length)
				{
					return false;
				}
				changed = false;
				for (int i = 0; i < this.length; i++)
				{
					if ((bits == null || (bits[i / 32] & (1 << i)) == 0) && test.IsVisible(i))
					{
						if (bits == null)
						{
							bits = (this.words = ArrayHelper.RentArray(checked(this.length + 31) / 32));
						}
						bits[i / 32] |= 1 << i;
						this.count++;
						changed = true;
						// After the first new bit the array exists, so this inner loop finishes
						// the scan without the null check and the outer loop ends with it.
						i++;
						while (i < this.length)
						{
							if ((bits[i / 32] & (1 << i)) == 0 && test.IsVisible(i))
							{
								bits[i / 32] |= 1 << i;
								this.count++;
							}
							i++;
						}
					}
				}
			}
			else
			{
				if (this.count == 0)
				{
					return false;
				}
				changed = false;
				for (int i = 0; i < this.length; i++)
				{
					if ((bits[i / 32] & (1 << i)) != 0 && test.IsVisible(i))
					{
						this.words[i / 32] = this.words[i / 32] & ~(1 << i);
						this.count--;
						changed = true;
					}
				}
			}
			return changed;
		}
		/// <summary>
		/// Returns clear positions in ascending order in an array rented for length minus count
		/// entries; no array means they are simply 0 to clearCount - 1.
		/// </summary>
		internal int[] GetClearIndices(ISpanLayout layout)
		{
			int clearCount = checked(this.length - this.count);
			if (clearCount == 0)
			{
				return new int[0];
			}
			int[] bits = this.words;
			int position = 0;
			int found = 0;
			int[] result = ArrayHelper.RentArray(clearCount);
			if (bits == null)
			{
				while (found < clearCount)
				{
					result[found] = found;
					found++;
				}
				return result;
			}
			if (layout.GetMappedCount() == 0)
			{
				while (found < clearCount)
				{
					if (bits[position / 32] == -1)
					{
						position += 32 - position % 32;
					}
					else
					{
						while (found < clearCount)
						{
							if ((bits[position / 32] & (1 << position)) == 0)
							{
								result[found] = position;
								found++;
							}
							position++;
							if (position % 32 == 0)
							{
								break;
							}
						}
					}
				}
				return result;
			}
			while (found < clearCount)
			{
				int offset = ((IOffsetProvider)layout).GetOffset(position);
				if ((bits[offset / 32] & (1 << offset)) == 0)
				{
					result[found] = position;
					found++;
				}
				position++;
			}
			return result;
		}
		/// <summary>
		/// Same scan as GetClearIndices for set bits, skipping zero words instead of full ones.
		/// </summary>
		internal int[] GetSetIndices(ISpanLayout layout)
		{
			int setCount = this.count;
			if (setCount == 0)
			{
				return new int[0];
			}
			int[] bits = this.words;
			int position = 0;
			int found = 0;
			int[] result = ArrayHelper.RentArray(setCount);
			if (layout.GetMappedCount() == 0)
			{
				while (found < setCount)
				{
					if (bits[position / 32] == 0)
					{
						position += 32 - position % 32;
					}
					else
					{
						while (found < setCount)
						{
							if ((bits[position / 32] & (1 << position)) != 0)
							{
								result[found] = position;
								found++;
							}
							position++;
							if (position % 32 == 0)
							{
								break;
							}
						}
					}
				}
				return result;
			}
			while (found < setCount)
			{
				int offset = ((IOffsetProvider)layout).GetOffset(position);
				if ((bits[offset / 32] & (1 << offset)) != 0)
				{
					result[found] = position;
					found++;
				}
				position++;
			}
			return result;
		}
		/// <summary>
		/// GetBit and WriteBit leave count alone, which suits moving bits without changing how many
		/// are set.
		/// </summary>
		private bool GetBit(int index)
		{
			return (this.words[index / 32] & (1 << index)) != 0;
		}
		private void WriteBit(int index, bool value)
		{
			if (value)
			{
				this.words[index / 32] |= 1 << index;
				return;
			}
			this.words[index / 32] = this.words[index / 32] & ~(1 << index);
		}
		/// <summary>
		/// Fills whole words with -1, then clears bits past length in the last word.
		/// </summary>
		private void SetAll(bool value)
		{
			// For length 40 both words are filled and word 1 masked with (1 << 8) - 1, giving
			// exactly 40 set bits; a set already full is left as is.
			int wordCount = checked(this.length + 31) / 32;
			if (value)
			{
				if (this.count < this.length)
				{
					int[] bits = this.words;
					if (bits == null)
					{
						bits = ArrayHelper.RentArray(wordCount);
						this.words = bits;
					}
					for (int i = 0; i < wordCount; i++)
					{
						bits[i] = -1;
					}
					int tailBits = this.length % 32;
					if (tailBits != 0)
					{
						bits[wordCount - 1] = bits[wordCount - 1] & ((1 << tailBits) - 1);
					}
					this.count = this.length;
					return;
				}
			}
			else if (this.count > 0)
			{
				Array.Clear(this.words, 0, wordCount);
				this.count = 0;
			}
		}
		/// <summary>
		/// Flips the bit only when it differs from value, keeping count in step, and reports
		/// whether it flipped; the array must exist.
		/// </summary>
		private bool ChangeBit(int index, bool value)
		{
			int[] bits = this.words;
			if (value)
			{
				if ((bits[index / 32] & (1 << index)) == 0)
				{
					bits[index / 32] |= 1 << index;
					this.count++;
					return true;
				}
			}
			else if ((bits[index / 32] & (1 << index)) != 0)
			{
				bits[index / 32] = bits[index / 32] & ~(1 << index);
				this.count--;
				return true;
			}
			return false;
		}
	}
}
