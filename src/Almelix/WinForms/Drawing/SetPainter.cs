using System;
using System.Drawing;
using System.ComponentModel;

using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents a class of statistical drawing by the colors
    /// of values.
    /// </summary>
    public class SetPainter : AnalysisPainter
    {
        /// <summary>
        /// The painter subscribes to the current set's PropertyChanged, so a change in the set
        /// repaints through this painter's event.
        /// </summary>
        internal ColorSet colorSet;
        internal int cellWidth;
        /// <summary>
        /// Equals values.Length. The array reference is kept, not copied, so the caller must not
        /// change its length expectations by replacing elements with a different meaning.
        /// </summary>
        internal readonly int valueCount;
        internal readonly object[] values;

        #region SetPainter(int, object[], int, ColorSet)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.SetPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of the item of column.
        /// </param>
        /// <param name="itemWidth">
        /// A width of the item of column.
        /// </param>
        /// <param name="values">
        /// An array of values to compare the column values.
        /// </param>
        /// <param name="colorSet">
        /// An instance of <see cref="T:Almelix.WinForms.Drawing.ColorSet"/> type 
        /// that defines the color set for the values.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>itemWidth</i> parameter value is negative, but not is equal to -1,
        /// or it is zero.
        /// <para>-or-</para>
        /// <para>
        /// The <i>values</i> array contains no elements.
        /// </para>
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// <i>values</i> or <i>colorSet</i> is <b>null</b>. 
        /// </exception>
        public SetPainter(int lineHeight, 
            int itemWidth, object[] values, ColorSet colorSet)
            : this(lineHeight, itemWidth, values, colorSet, true)
        {
        }

        #endregion

        #region SetPainter(int, object[], int, ColorSet, bool)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.SetPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of analysis rectangle for the '<b>List Column</b>', 
        /// or one of the special values.
        /// </param>
        /// <param name="itemWidth">
        /// A width of the item of column.
        /// </param>
        /// <param name="values">
        /// An array of values to compare the column values.
        /// </param>
        /// <param name="colorSet">
        /// An instance of <see cref="T:Almelix.WinForms.Drawing.ColorSet"/> type 
        /// that defines the color set for the values.
        /// </param>
        /// <param name="enabled">
        /// A value indicating whether this instance draws the statistical analysis.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>itemWidth</i> parameter value is negative, but not is equal to -1,
        /// or it is zero.
        /// <para>-or-</para>
        /// <para>
        /// The <i>values</i> array contains no elements.
        /// </para>
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// <i>values</i> or <i>colorSet</i> is <b>null</b>. 
        /// </exception>
        public SetPainter(int lineHeight, 
            int itemWidth, object[] values, ColorSet colorSet, 
            bool enabled)
            : base(lineHeight, enabled)
        {
            if (itemWidth < -1 || itemWidth == 0)
            {
                throw new ArgumentOutOfRangeException(
                    "itemWidth", itemWidth,
                    ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));
            }

            ArgumentGuard.ThrowIfNull(values, "values");

            valueCount = values.Length;

            if (valueCount == 0)
            {
                throw new ArgumentOutOfRangeException(
                    "values",
                    ImageResources.GetString(ResourceKeys.ArrayContainsNoMembersMsg));
            }

            ArgumentGuard.ThrowIfNull(colorSet, "colorSet");

            // The handler is attached before the fields are assigned. Nothing else in this
            // constructor can throw after this point.
            colorSet.PropertyChanged += new EventHandler(OnPropertyChangedInternal);

            this.colorSet = colorSet;
            cellWidth = itemWidth;
            this.values = values;
        }

        #endregion

        #region ColorSet

        /// <summary>
        /// Gets or sets the color set for values to analysis.
        /// </summary>
        /// <value>
        /// An instance of <see cref="T:Almelix.WinForms.Drawing.ColorSet"/> type.
        /// </value>
        [ResourceDescription(ResourceKeys.ColorSet)]
        [AppearanceCategory]
        public ColorSet ColorSet
        {
            get
            {
                return colorSet;
            }

            set
            {
                if (colorSet != value)
                {
                    ArgumentGuard.ThrowIfNull(value, "value");

                    // A new delegate for the same instance method compares equal to the one added
                    // earlier, so the -= removes the original subscription.
                    EventHandler eh = new EventHandler(OnPropertyChangedInternal);

                    // The old set is unsubscribed so it stops raising events on this painter, and
                    // so it does not keep this painter reachable.
                    colorSet.PropertyChanged -= eh;

                    colorSet = value;

                    colorSet.PropertyChanged += eh;

                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private void OnPropertyChangedInternal(object sender, EventArgs e)
        {
            OnPropertyChanged(EventArgs.Empty);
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

        #region Values

        /// <summary>
        /// Returns the array of values to comparison of the column item values.
        /// </summary>
        /// <value>
        /// An array of values.
        /// </value>
        [Browsable(false)]
        public object[] Values
        {
            get
            {
                return values;
            }
        }

        #endregion

        #region AnalysisPainter members

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.Drawing.AnalysisPainter.GetItemInt32(Almelix.WinForms.ListControls.DrawListItemEventArgs)"/> for more information.
        /// </summary>
        public override int GetItemInt32(DrawListItemEventArgs e)
        {
            ArgumentGuard.ThrowIfNull(e, "e");

            object metric = e.UnderlyingItem;

            // The item's index in values is used as its value, with matching by Equals. An item
            // that is not found gives -1 and is skipped by DrawItem. With duplicate entries the
            // first one wins.
            return Array.IndexOf(values, metric, 0, values.Length);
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
            if (bounds.Width <= 0 || bounds.Height <= 0 ||
                value < 0 || value >= valueCount)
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

            int itemWidth = cellWidth;

            if (itemWidth == -1)
            {
                // The auto width is one slot per value. For example, width 90 with 3 values gives
                // items 30 wide.
                double width = bounds.Width / (double)(valueCount);
                
                itemWidth = (int)Math.Round(width);

                itemWidth = Math.Max(1, itemWidth);
            }

            if (bounds.Width > itemWidth)
            {
                int left = bounds.X, right = bounds.Right;

                if (value > 0)
                {
                    // A single value gives count - 1 = 0, but index 0 never enters this branch, so
                    // there is no division by zero.
                    double delta = (bounds.Width - itemWidth) / (double)(valueCount - 1);

                    // For example, with width 90, item width 30 and 3 values, the step is 60/2 =
                    // 30, so index 2 starts at x = 60.
                    int x = (int)Math.Round(value * delta);

                    x = Math.Min(x, bounds.Width - itemWidth);

                    bounds.X += x;
                }

                bounds.Width = itemWidth;

                if (rightToLeft)
                {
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

            if (alpha != 0)
            {
                Rectangle analysisRectangle = itemLayout.AnalysisBounds;

                if (analysisRectangle.Width > 0 && analysisRectangle.Height > 0)
                {
                    int value = GetItemInt32(e);

                    if (value >= 0 && value < valueCount)
                    {
                        // The color comes from the set at the value's index. Values without a
                        // usable color are skipped because of the alpha tests below.
                        Color color = colorSet.GetColor(value);

                        if (color.A != 0)
                        {
                            // The painter alpha scales the color's own alpha here, in the same way
                            // as PositionPainter.
                            if (alpha < 0xFF)
                            {
                                color = Color.FromArgb(
                                    (int)(color.A * (alpha / 255.0f)),
                                    color.R, color.G, color.B);
                            }

                            if (color.A != 0)
                            {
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
