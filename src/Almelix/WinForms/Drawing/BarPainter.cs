using System;
using System.Drawing;

using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents a class of statistical drawing by the column values.
    /// </summary>
    public class BarPainter : AnalysisPainter
    {
        internal readonly int minValue;
        internal readonly int maxValue;
        internal Color barColor;

        #region BarPainter(int, int, int, Color)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.BarPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of the item of column.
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
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>max</i> parameter value is greater than <i>min</i> parameter value.
        /// </exception>
        public BarPainter(int lineHeight, int min, int max, Color color)
            : this(lineHeight, min, max, color, true)
        {
        }

        #endregion

        #region BarPainter(int, int, int, Color, bool)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.BarPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of analysis rectangle for the '<b>List Column</b>', 
        /// or one of the special values.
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
        /// <param name="enabled">
        /// A value indicating whether this instance draws the statistical analysis.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>max</i> parameter value is greater than <i>min</i> parameter value.
        /// </exception>
        public BarPainter(int lineHeight, int min, int max, Color color, bool enabled)
            : base(lineHeight, enabled)
        {
            if (max < min)
            {
                throw new ArgumentOutOfRangeException(
                    "max", max,
                    ImageResources.GetString(ResourceKeys.MinMaxMsg));
            }

            barColor = color;
            maxValue = max;
            minValue = min;
        }

        #endregion

        #region Color

        /// <summary>
        /// Gets or sets a color of item of the column.
        /// </summary>
        /// <value>
        /// A color of the column item.
        /// </value>
        [ResourceDescription(ResourceKeys.Color)]
        [AppearanceCategory]
        public virtual Color Color
        {
            get
            {
                return barColor;
            }

            set
            {
                if (barColor != value)
                {
                    barColor = value;

                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Max

        /// <summary>
        /// Gets the maximal value value of the column items.
        /// </summary>
        /// <value>
        /// Any integer value in the Int32 type range.
        /// </value>
        [DataCategory]
        [ResourceDescription(ResourceKeys.Max)]
        public int Max
        {
            get
            {
                return maxValue;
            }
        }

        #endregion

        #region Min

        /// <summary>
        /// Gets the minimal value value of the column items.
        /// </summary>
        /// <value>
        /// Any integer value in the Int32 type range.
        /// </value>
        [DataCategory]
        [ResourceDescription(ResourceKeys.Min)]
        public int Min
        {
            get
            {
                return minValue;
            }
        }

        #endregion

        #region GetItemRectangle(Rectangle, bool, int)

        /// <summary>
        /// Returns the rectangle that indicates a position on the column.
        /// </summary>
        /// <param name="bounds">
        /// The rectangle of column, that parameters should be drawn within.
        /// </param>
        /// <param name="rightToLeft">
        /// A value indicating whether the items are displayed
        /// from right to left.
        /// </param>
        /// <param name="value">
        /// A value of the column item.
        /// </param>
        /// <returns>
        /// The analysis block, inside the bounds rectangle.
        /// </returns>
        protected virtual Rectangle GetItemRectangle(Rectangle bounds, int value, bool rightToLeft)
        {
            // A value at or below min gives no bar. Values above max are clamped by DrawItem
            // before this call.
            if (bounds.Width <= 0 || bounds.Height <= 0 || value <= minValue)
            {
                return Rectangle.Empty;
            }

            int difference = 0;

            if (Style != Drawing3DStyle.Flat)
            {
                difference = bounds.Height / 3;

                if (difference >= bounds.Width)
                {
                    return Rectangle.Empty;
                }

                bounds.Width -= difference;
            }

            // A value of max or more keeps the full width. This branch also avoids dividing by
            // zero when min equals max.
            if (value < maxValue)
            {
                int left = bounds.X, right = bounds.Right;

                double rx = (value - minValue) / (double)(maxValue - minValue);

                // The bar width is proportional to the value. For example, with min 0, max 200 and
                // width 100, value 50 gives a bar 25 wide.
                bounds.Width = (int)Math.Round(bounds.Width * rx);

                // A ratio that rounds to zero pixels draws nothing.
                if (bounds.Width == 0)
                {
                    return Rectangle.Empty;
                }

                if (rightToLeft)
                {
                    // In right-to-left rows the bar grows from the right edge. A full-width bar
                    // needs no mirroring.
                    PaintHelpers.MirrorRectangleInPlace(ref bounds, left, right);
                }
            }

            if (difference > 0)
            {
                bounds.Width += difference;
            }

            return bounds;
        }

        #endregion

        #region IListColumnPaintProvider Members

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.ListControls.IListColumnPaintProvider.DrawItem(Almelix.WinForms.ListControls.DrawListItemEventArgs)"/> for more information.
        /// </summary>
        public override void DrawItem(DrawListItemEventArgs e)
        {
            ArgumentGuard.ThrowIfNull(e, "e");

            if (!Enabled) return;

            ListItemLayout itemLayout = e.Layout;

            bool drawAfterAnalysis = DrawContentAfterAnalysis;

            if (drawAfterAnalysis)
            {
                e.Draw(true, ListItemElements.All, false);
            }
            else
            {
                e.Draw();
            }

            byte alpha = Alpha;
            Color color = barColor;

            if (alpha != 0 && color.A != 0)
            {
                Rectangle analysisRectangle = itemLayout.AnalysisBounds;

                if (analysisRectangle.Width > 0 && analysisRectangle.Height > 0)
                {
                    if (alpha < 0xFF)
                    {
                        color = Color.FromArgb((int)(color.A * (alpha / 255.0f)),
                            color.R, color.G, color.B);
                    }

                    if (color.A != 0)
                    {
                        int value = GetItemInt32(e);

                        if (value > minValue)
                        {
                            // Values above max are drawn as a full bar, not hidden, unlike
                            // PositionPainter which skips out-of-range values.
                            if (value > maxValue)
                            {
                                value = maxValue;
                            }

                            bool rightToLeft = itemLayout.RightToLeft;

                            analysisRectangle = GetItemRectangle(
                                analysisRectangle, value, rightToLeft);

                            AnalysisPainter.PaintStyledRectangle(
                                e.PaintManager, e.Graphics, analysisRectangle, color,
                                Style, rightToLeft);
                        }
                    }
                }
            }

            if (drawAfterAnalysis)
            {
                Rectangle area = itemLayout.contentRectangle;

                if (area.Width > 0)
                {
                    e.FillBackground(area);
                }
            }

            e.Handled = true;
        }

        #endregion
    }
}
