using System;
using System.ComponentModel;
using Almelix.WinForms.Data;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class DataSourceChangeTests
	{
		private static SimpleTabularDataSourceChangedEventArgs Make(SimpleTabularDataSourceChangedType type, int newIndex, int oldIndex, int count)
		{
			return new SimpleTabularDataSourceChangedEventArgs(type, newIndex, oldIndex, count);
		}

		[Fact]
		public void EachChangeKindAcceptsItsOwnShape()
		{
			var moved = Make(SimpleTabularDataSourceChangedType.RowMoved, 3, 1, 1);
			Assert.Equal(SimpleTabularDataSourceChangedType.RowMoved, moved.ChangedType);
			Assert.Equal(3, moved.NewIndex);
			Assert.Equal(1, moved.OldIndex);
			Assert.Equal(1, moved.Count);
			Assert.Equal(5, Make(SimpleTabularDataSourceChangedType.RowsInserted, 0, -1, 5).Count);
			Assert.Equal(2, Make(SimpleTabularDataSourceChangedType.RowsRemoved, 4, -1, 2).Count);
			Assert.Equal(7, Make(SimpleTabularDataSourceChangedType.ItemChanged, 7, -1, 1).NewIndex);
			// Reset is a single shared instance.
			Assert.Same(SimpleTabularDataSourceChangedEventArgs.Reset, SimpleTabularDataSourceChangedEventArgs.Reset);
			Assert.Equal(SimpleTabularDataSourceChangedType.Reset, SimpleTabularDataSourceChangedEventArgs.Reset.ChangedType);
		}

		/// <summary>
		/// Rules shown here: ItemChanged needs newIndex &gt;= 0, oldIndex -1 and count 1. Reset
		/// needs all three at -1. RowMoved needs an oldIndex &gt;= 0 that differs from newIndex,
		/// with count 1. RowsInserted needs count &gt; 0. RowsRemoved needs newIndex &gt;= 0 with
		/// oldIndex -1.
		/// </summary>
		[Theory]
		[InlineData(SimpleTabularDataSourceChangedType.ItemChanged, -1, -1, 1, "newIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.ItemChanged, 0, 0, 1, "oldIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.ItemChanged, 0, -1, 2, "count")]
		[InlineData(SimpleTabularDataSourceChangedType.Reset, 0, -1, -1, "newIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.Reset, -1, 0, -1, "oldIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.Reset, -1, -1, 0, "count")]
		[InlineData(SimpleTabularDataSourceChangedType.RowMoved, 2, 2, 1, "oldIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.RowMoved, 2, -1, 1, "oldIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.RowMoved, 2, 1, 2, "count")]
		[InlineData(SimpleTabularDataSourceChangedType.RowsInserted, 0, -1, 0, "count")]
		[InlineData(SimpleTabularDataSourceChangedType.RowsRemoved, -1, -1, 1, "newIndex")]
		[InlineData(SimpleTabularDataSourceChangedType.RowsRemoved, 0, 1, 1, "oldIndex")]
		public void EachChangeKindRefusesOtherShapes(SimpleTabularDataSourceChangedType type, int newIndex, int oldIndex, int count, string param)
		{
			var e = Assert.Throws<ArgumentOutOfRangeException>(() => Make(type, newIndex, oldIndex, count));
			// ParamName names the first argument that breaks the rule.
			Assert.Equal(param, e.ParamName);
		}

		[Fact]
		public void AnUnknownChangeKindIsRefused()
		{
			// 9 is outside the enum's defined values.
			Assert.Throws<InvalidEnumArgumentException>(() => Make((SimpleTabularDataSourceChangedType)9, 0, -1, 1));
		}
	}
}
