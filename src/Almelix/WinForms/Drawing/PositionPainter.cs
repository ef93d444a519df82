using System;
using System.ComponentModel;
using System.Drawing;

using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents a class of statistical drawing by the column value.
    /// </summary>
    public class PositionPainter : AnalysisPainter
    {
        /// <summary>
        /// Either -1, meaning the width is worked out from the value range, or a positive pixel
        /// width.
        /// </summary>
        internal int cellWidth;
        /// <summary>
        /// Min and Max are fixed at construction. Only the color and the widths can be changed
        /// later.
        /// </summary>
        internal readonly int minValue;
        internal readonly int maxValue;
        internal Color paintColor;

        #region PositionPainter(int, int, Color)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.PositionPainter"/> type.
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
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>itemWidth</i> parameter value is negative, but not is equal to -1,
        /// or it is zero.
        /// <para>-or-</para>
        /// <para>
        /// The <i>max</i> parameter value is greater than <i>min</i> parameter value.
        /// </para>
        /// </exception>
        public PositionPainter(int lineHeight, int itemWidth, int min, int max, Color color)
            : this(lineHeight, itemWidth, min, max, color, true)
        {
        }

        #endregion

        #region PositionPainter(int, int, int, int, Color)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.PositionPainter"/> type.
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
        /// <param name="enabled">
        /// A value indicating whether this instance draws the statistical analysis.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>itemWidth</i> parameter value is negative, but not is equal to -1,
        /// or it is zero.
        /// <para>-or-</para>
        /// <para>
        /// The <i>max</i> parameter value is greater than <i>min</i> parameter value.
        /// </para>
        /// </exception>
        public PositionPainter(int lineHeight, int itemWidth, 
            int min, int max, Color color, bool enabled)
            : base(lineHeight, enabled)
        {
            if (itemWidth < -1 || itemWidth == 0)
            {
                throw new ArgumentOutOfRangeException(
                    "itemWidth", itemWidth,
                    ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));
            }

            // max may equal min. In that case the position delta would divide by zero, but it is
            // never reached because value > minValue can then never hold inside the range.
            if (max < min)
            {
                throw new ArgumentOutOfRangeException(
                    "max", max,
                    ImageResources.GetString(ResourceKeys.MinMaxMsg));
            }

            cellWidth = itemWidth;
            paintColor = color;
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
                return paintColor;
            }

            set
            {
                if (paintColor != value)
                {
                    paintColor = value;

                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region ItemWidth

        /// <summary>
        /// Gets or sets the width of the item of column.
        /// </summary>
        /// <value>
        /// The width, in logical units, of item block,
        /// or one of the special values. 
        /// The default value is -1.
        /// <para>
        /// <b>-1</b> means that the width should be calculated
        /// automatically by the parameter values and <see cref="T:Almelix.WinForms.ListControls.ListColumn"/> bounds.
        /// </para>
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value specified is negative, but not is equal to -1,
        /// or it is zero.
        /// </exception>
        [DefaultValue(-1)]
        [AppearanceCategory]
        [ResourceDescription(ResourceKeys.ItemWidth)]
        public int ItemWidth
        {
            get
            {
                return cellWidth;
            }

            set
            {
                if (cellWidth != value)
                {
                    if (value < -1 || value == 0)
                    {
                        throw new ArgumentOutOfRangeException(
                            "value", value,
                            ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));
                    }
                    cellWidth = value;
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
        [ResourceDescription(ResourceKeys.Max)]
        [DataCategory]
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
            // Values outside min..max get no marker. DrawItem filters them out too, but this
            // method is virtual and may be called directly.
            if (bounds.Width <= 0 || bounds.Height <= 0 ||
                value < minValue || value > maxValue)
            {
                return Rectangle.Empty;
            }

            int difference = 0;

            // The bevel depth is taken out of the width first so that the bevel drawn on the right
            // stays inside the bounds. It is added back at the end.
            if (Style != Drawing3DStyle.Flat)
            {
                difference = bounds.Height / 3;

                if (difference >= bounds.Width)
                {
                    return Rectangle.Empty;
                }

                bounds.Width -= difference;
            }

            int itemWidth = cellWidth;

            if (itemWidth == -1)
            {
                // The auto width is one slot per integer in the range. For example, width 100 with
                // min 1 and max 10 gives 100/10, so items are 10 wide.
                double width = bounds.Width / (double)(maxValue - minValue + 1);

                itemWidth = (int)Math.Round(width);

                itemWidth = Math.Max(1, itemWidth);
            }

            // If the item fills the bounds or is wider, the whole bounds are returned without
            // moving or mirroring.
            if (bounds.Width > itemWidth)
            {
                int left = bounds.X, right = bounds.Right;

                if (value > minValue)
                {
                    // The left edge steps evenly so that max lands exactly at the right edge. For
                    // example, with width 100, item width 10, min 1 and max 10, the step is 90/9 =
                    // 10 and value 4 gives x = 30.
                    double delta = (bounds.Width - itemWidth) / (double)(maxValue - minValue);

                    int x = (int)Math.Round((value - minValue) * delta);

                    // The clamp keeps a rounded offset from pushing the marker past the right
                    // edge.
                    x = Math.Min(x, bounds.Width - itemWidth);

                    bounds.X += x;
                }

                bounds.Width = itemWidth;

                if (rightToLeft)
                {
                    // The mirroring uses the left and right edges recorded before the shift. For
                    // example, in a column from 0 to 100 the marker at 30..40 moves to 60..70.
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
                // When the content is drawn after the analysis, this call draws the row with its
                // content skipped. The analysis is then painted over it and the content area
                // filled last, as below.
                e.Draw(true, ListItemElements.All, false);
            }
            else
            {
                e.Draw();
            }

            byte alpha = Alpha;
            Color color = Color;

            // Nothing is painted if either the painter alpha or the color alpha is zero.
            if (alpha != 0 && color.A != 0)
            {
                Rectangle analysisRectangle = itemLayout.AnalysisBounds;

                if (analysisRectangle.Width > 0 && analysisRectangle.Height > 0)
                {
                    if (alpha < 0xFF)
                    {
                        // The color alpha is scaled by the painter alpha. For example, color A of
                        // 200 with Alpha 128 gives (int)(200 × 0.502) = 100.
                        color = Color.FromArgb((int)(color.A * (alpha / 255.0f)),
                            color.R, color.G, color.B);
                    }

                    // Checked again because the scaling can truncate a small alpha down to 0.
                    if (color.A != 0)
                    {
                        int value = GetItemInt32(e);

                        if (value >= minValue && value <= maxValue)
                        {
                            bool rightToLeft = itemLayout.RightToLeft;

                            analysisRectangle = GetItemRectangle(
                                analysisRectangle, value, rightToLeft);

                            // The rightToLeft flag is passed as drawFrame, so the bevel frame is
                            // drawn only for right-to-left rows.
                            AnalysisPainter.PaintStyledRectangle(
                                e.PaintManager, e.Graphics, analysisRectangle, color,
                                Style, rightToLeft);
                        }
                    }
                }
            }

            if (drawAfterAnalysis)
            {
                // Only the content rectangle is filled. The analysis band painted above it is left
                // as drawn.
                Rectangle area = itemLayout.contentRectangle;

                if (area.Width > 0)
                {
                    e.FillBackground(area);
                }
            }

            // Handled is set even when nothing was painted, so the list does not draw the row a
            // second time.
            e.Handled = true;
        }

        #endregion
    }
}
