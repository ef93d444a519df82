using System;

namespace App.WinForms.Internal
	{
	/// <summary>
	/// Row order of a list. Display position i shows data row Order[i] for i below Count, and
	/// every later position shows the row of the same index, so the first Count entries are a
	/// permutation of the rows 0..Count-1.
	/// </summary>
	internal class ExplicitRowIndex : ISpanLayout
		{
		private int[]	Order;
		private int		Count;

		/// <summary>
		/// Display position of each of the first Count rows; built when first asked for and
		/// dropped by every change.
		/// </summary>
		private int[]	Positions;


		/// <summary>
		/// An order over count rows that shows each row at its own index.
		/// </summary>
		internal ExplicitRowIndex (int count)
			{
			this.Order = new int [count];

			for (int index = 0; index < count; ++index)
				{
				this.Order[index] = index;
				}

			this.Count = count;
			}


		internal ExplicitRowIndex (ExplicitRowIndex source)
			{
			this.Order = (int[]) source.Order.Clone();
			this.Count = source.Count;
			}


		private ExplicitRowIndex (int[] order, int count)
			{
			this.Order = order;
			this.Count = count;
			}


		/// <summary>
		/// Builds the order that sorts rowCount rows by the cursor, starting from the rows in the
		/// order of previous so that equal rows keep it. An order that is already right is
		/// returned as it is; one that is exactly the wrong way round is reversed in place and
		/// reversed is set.
		/// </summary>
		internal static ISpanLayout BuildSortedOrder (ISpanLayout previous, int rowCount, bool ascending, IRowBuffer cursor, ref bool reversed)
			{
			switch (RowSearch.GetSortDirection (rowCount, ascending, cursor, previous))
				{
				// The rows in data order are sorted as asked.
				case ButtonStyle.Disabled:
					{
					return new IdentityRowIndex (rowCount);
					}

				// The rows in data order are sorted the other way.
				case ButtonStyle.Stuck:
					{
					ExplicitRowIndex	order = new ExplicitRowIndex (rowCount);

					Array.Reverse (order.Order, 0, rowCount);

					return order;
					}

				// The rows in the previous order are sorted as asked.
				case ButtonStyle.Hot:
					{
					return previous;
					}

				// The rows in the previous order are sorted the other way.
				case ButtonStyle.Normal:
					{
					ExplicitRowIndex	order = (ExplicitRowIndex) previous;

					order.Extend (rowCount);
					Array.Reverse (order.Order, 0, rowCount);
					order.Positions = null;
					reversed = true;

					return order;
					}
				}

			int[]	rows = new int [rowCount];

			for (int index = 0; index < rowCount; ++index)
				{
				rows[index] = ((IOffsetProvider) previous).GetOffset (index);
				}

			RowSearch.MergeSort (0, rowCount - 1, ascending, cursor, rows, new int [rowCount]);

			return new ExplicitRowIndex (rows, rowCount);
			}


		#region IOffsetProvider

		public int GetOffset (int index)
			{
			if (index < this.Count)
				{
				return this.Order[index];
				}

			return index;
			}


		public void Release()
			{
			this.Order = null;
			this.Positions = null;
			this.Count = 0;
			}

		#endregion


		#region ISpanLayout

		public int GetMappedCount()
			{
			return this.Count;
			}


		public int GetCount()
			{
			return this.Count;
			}


		public int IndexOf (int row)
			{
			if (row >= this.Count)
				{
				return row;
				}

			if (this.Positions == null)
				{
				int[]	positions = new int [this.Count];

				for (int index = 0; index < this.Count; ++index)
					{
					positions[this.Order[index]] = index;
					}

				this.Positions = positions;
				}

			return this.Positions[row];
			}


		/// <summary>
		/// count rows were inserted at data index row; they are shown from display position row
		/// on, and the rows after them move down by count.
		/// </summary>
		public void InsertRows (int row, int count)
			{
			this.EnsureCapacity (this.Count + count);

			for (int index = 0; index < this.Count; ++index)
				{
				if (this.Order[index] >= row)
					{
					this.Order[index] += count;
					}
				}

			Array.Copy (this.Order, row, this.Order, row + count, this.Count - row);

			for (int index = 0; index < count; ++index)
				{
				this.Order[row + index] = row + index;
				}

			this.Count += count;
			this.Positions = null;
			}


		/// <summary>
		/// The row shown at display position source was moved in the data to the index of the row
		/// shown at target, the rows between sliding by one, and is now shown at target.
		/// </summary>
		public void MoveRow (int rowCount, int target, int source)
			{
			this.Extend (rowCount);

			int		moved = this.Order[source];
			int		movedTo = this.Order[target];

			for (int index = 0; index < this.Count; ++index)
				{
				int	row = this.Order[index];

				if (row == moved)
					{
					row = movedTo;
					}
				else if (moved < movedTo && row > moved && row <= movedTo)
					{
					--row;
					}
				else if (moved > movedTo && row >= movedTo && row < moved)
					{
					++row;
					}

				this.Order[index] = row;
				}

			this.Move (source, target);
			}


		/// <summary>
		/// Shows the row at display position source at target instead; the data is unchanged.
		/// </summary>
		public void MoveDisplayPosition (int rowCount, int target, int source)
			{
			this.Extend (rowCount);
			this.Move (source, target);
			}


		/// <summary>
		/// The rows shown at count display positions from position were removed from the data;
		/// the rows after each of them move up.
		/// </summary>
		public void RemoveRows (int position, int count)
			{
			bool[]	removed = new bool [this.Count];

			for (int index = 0; index < count; ++index)
				{
				removed[this.Order[position + index]] = true;
				}

			// shift[row] is the number of removed rows below row.
			int[]	shift = new int [this.Count];
			int		removedBelow = 0;

			for (int row = 0; row < this.Count; ++row)
				{
				shift[row] = removedBelow;

				if (removed[row])
					{
					++removedBelow;
					}
				}

			Array.Copy (this.Order, position + count, this.Order, position, this.Count - position - count);
			this.Count -= count;

			for (int index = 0; index < this.Count; ++index)
				{
				this.Order[index] -= shift[this.Order[index]];
				}

			this.Positions = null;
			}


		public void Truncate (int count)
			{
			int	kept = 0;

			for (int index = 0; index < this.Count; ++index)
				{
				if (this.Order[index] < count)
					{
					this.Order[kept] = this.Order[index];
					++kept;
					}
				}

			this.Count = kept;
			this.Positions = null;
			}

		#endregion


		/// <summary>
		/// Maps every display position below rowCount, each new one showing its own row.
		/// </summary>
		private void Extend (int rowCount)
			{
			if (rowCount > this.Count)
				{
				this.EnsureCapacity (rowCount);

				for (int index = this.Count; index < rowCount; ++index)
					{
					this.Order[index] = index;
					}

				this.Count = rowCount;
				this.Positions = null;
				}
			}


		private void EnsureCapacity (int count)
			{
			if (this.Order.Length < count)
				{
				Array.Resize (ref this.Order, Math.Max (count, this.Order.Length * 2));
				}
			}


		private void Move (int source, int target)
			{
			ArrayHelper.MoveItem (this.Order, target, source);
			this.Positions = null;
			}
		}


	/// <summary>
	/// An order that shows each row at its own index, as a sort leaves rows that are already in
	/// order. The list replaces it rather than changing it.
	/// </summary>
	internal sealed class IdentityRowIndex : ExplicitRowIndex
		{
		internal IdentityRowIndex (int count) : base (count)
			{
			}
		}


	/// <summary>
	/// Sorted order of count rows: position i holds row Order[i]. Release hands the pooled array
	/// back.
	/// </summary>
	internal sealed class RowPermutation : IOffsetProvider
		{
		private int[]	Order;


		internal RowPermutation (int count, int[] order)
			{
			this.Order = order;
			}


		public int GetOffset (int index)
			{
			return this.Order[index];
			}


		public void Release()
			{
			ArgumentGuard.ReturnArray (this.Order);
			this.Order = null;
			}
		}


	/// <summary>
	/// Shared row orders.
	/// </summary>
	internal static class Defaults
		{
		/// <summary>
		/// The order that maps no position, so every row is shown at its own index. Identity and
		/// EmptyRowOrder are the same order. Releasing it changes nothing.
		/// </summary>
		internal static readonly ISpanLayout IdentityLayout = new IdentityRowIndex (0);


		internal static ISpanLayout Identity
			{
			get
				{
				return IdentityLayout;
				}
			}


		internal static ISpanLayout EmptyRowOrder
			{
			get
				{
				return IdentityLayout;
				}
			}
		}
	}
