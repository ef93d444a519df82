using System;
using System.Drawing;

using Almelix.WinForms.Data;
using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents a class of statistical drawing by the value of 
    /// column <b>DateTime</b> type by a period.
    /// </summary>
    public class DateTimePositionPainter : PositionPainter
    {
        /// <summary>
        /// Chooses which part of each DateTime value is turned into the integer that is compared
        /// with Min and Max.
        /// </summary>
        internal DateTimePart part;

        #region DateTimePositionPainter(int, int, int, int, Color, DateTimePart)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.DateTimePositionPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of the item of column.
        /// </param>
        /// <param name="itemWidth">
        /// A width of the item of column.
        /// </param>
        /// <param name="min">
        /// Minimal of the item value of column.
        /// </param>
        /// <param name="max">
        /// Maximal of the item value of column.
        /// </param>
        /// <param name="color">
        /// A color of the item of column.
        /// </param>
        /// <param name="part">
        /// A part of date and time to compare the item values.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>itemWidth</i> parameter value is negative, 
        /// but not is equal to -1, or it is zero.
        /// <para>-or-</para>
        /// <para>
        /// The <i>max</i> parameter value is greater than <i>min</i> parameter value.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// The <i>part</i> parameter value is not defined in 
        /// <see cref="T:Almelix.WinForms.Data.DateTimePart"/> enumerator and not is equal to <see cref="F:Almelix.WinForms.Data.DateTimePart.DateTime"/> value.
        /// </para>
        /// </exception>
        public DateTimePositionPainter(int lineHeight, int itemWidth, 
            int min, int max, Color color, DateTimePart part)
            : this(lineHeight, itemWidth, min, max, color, part, true)
        {
        }

        #endregion

        #region DateTimePositionPainter(int, int, int, int, Color, DateTimePart, bool)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.DateTimePositionPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of analysis rectangle for the '<b>List Column</b>', 
        /// or one of the special values.
        /// </param>
        /// <param name="itemWidth">
        /// A width of the item of column.
        /// </param>
        /// <param name="min">
        /// Minimal of the item value of column.
        /// </param>
        /// <param name="max">
        /// Maximal of the item value of column.
        /// </param>
        /// <param name="color">
        /// A color of the item of column.
        /// </param>
        /// <param name="part">
        /// A part of date and time to compare the item values.
        /// </param>
        /// <param name="enabled">
        /// A value indicating whether this instance draws the statistical analysis.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>itemWidth</i> parameter value is negative, 
        /// but not is equal to -1, or it is zero.
        /// <para>-or-</para>
        /// <para>
        /// The <i>max</i> parameter value is greater than <i>min</i> parameter value.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// The <i>part</i> parameter value is not defined in 
        /// <see cref="T:Almelix.WinForms.Data.DateTimePart"/> enumerator and not is equal to <see cref="F:Almelix.WinForms.Data.DateTimePart.DateTime"/> value.
        /// </para>
        /// </exception>
        public DateTimePositionPainter(int lineHeight, int itemWidth, 
            int min, int max, Color color, DateTimePart part, bool enabled)
            : base(lineHeight, itemWidth, min, max, color, enabled)
        {
            // Undefined enum values throw here. This runs after the base constructor, so the width
            // and range checks fail first.
            ArgumentGuard.ThrowIfUndefined(part, "part");

            this.part = part;
        }

        #endregion

        #region Part

        /// <summary>
        /// Gets the part of date and time to compare the item values.
        /// </summary>
        /// <value>
        /// A part of date and time. 
        /// </value>
        [ResourceDescription(ResourceKeys.Part)]
        [DataCategory]
        public DateTimePart Part
        {
            get
            {
                return part;
            }
        }

        #endregion

        #region AnalysisPainter Members

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.Drawing.AnalysisPainter.GetItemInt32(Almelix.WinForms.ListControls.DrawListItemEventArgs)"/> for more information.
        /// </summary>
        public override int GetItemInt32(DrawListItemEventArgs e)
        {
            ArgumentGuard.ThrowIfNull(e, "e");

            IConvertible metric = e.UnderlyingItem as IConvertible;

            // Items that are null or not IConvertible give 0. That is drawn only if 0 lies within
            // min..max.
            if (metric == null) return 0;

            // A convertible item that is not a date, such as a number, makes ToDateTime throw.
            DateTime value = metric.ToDateTime(ArgumentGuard.InvariantCulture);

            return DataSupport.DateTimeToInt32(value, part);
        }

        #endregion
    }
}
