using System;
using System.ComponentModel;
using System.Drawing;

using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents a base class to 3-dimensional style drawers.
    /// </summary>
    public abstract class AnalysisPainter : ListColumnLayoutProviderBase,
        IListColumnPaintProvider
    {
        /// <summary>
        /// Bit layout of flags: bits 0-7 hold Alpha; 0x100 set means disabled; 0x200 set means
        /// content is drawn before the analysis; 0x400 means Solid style; 0x800 means Translucent
        /// style; neither style bit means Flat.
        /// </summary>
        internal int flags;
        /// <summary>
        /// Either -1, meaning the analysis uses the whole content area, or a positive height. The
        /// constructor and LineHeight both enforce this.
        /// </summary>
        internal int rowHeight;

        #region PropertyChanged

        private EventHandler m_propertyChanged;

        [PropertyChangedCategory]
        public event EventHandler PropertyChanged
        {
            add
            {
                // Delegate.Combine and Delegate.Remove build a new delegate each time, so a
                // handler list captured in OnPropertyChanged is not changed while it is being
                // invoked.
                m_propertyChanged = Delegate.Combine(
                    m_propertyChanged, value) as EventHandler;
            }

            remove
            {
                m_propertyChanged = Delegate.Remove(
                    m_propertyChanged, value) as EventHandler;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="T:System.EventArgs"/> that contains the event data.
        /// </param>
        protected void OnPropertyChanged(EventArgs e)
        {
            // Does nothing when no handler is attached.
            if (m_propertyChanged != null)
            {
                m_propertyChanged(this, e);
            }
        }

        #endregion

        #region AnalysisPainter(int)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.AnalysisPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of analysis rectangle for the '<b>List Column</b>', 
        /// or one of the special values.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>lineHeight</i> parameter value is negative, but not is equal to -1,
        /// or it is zero.
        /// </exception>
        protected AnalysisPainter(int lineHeight)
            : this(lineHeight, true)
        {
        }

        #endregion

        #region AnalysisPainter(int, bool)

        /// <summary>
        /// Initializes an instance of the <see cref="T:Almelix.WinForms.Drawing.AnalysisPainter"/> type.
        /// </summary>
        /// <param name="lineHeight">
        /// The height of analysis rectangle for the '<b>List Column</b>', 
        /// or one of the special values.
        /// </param>
        /// <param name="enabled">
        /// A value indicating whether this instance draws the statistical analysis.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// The <i>lineHeight</i> parameter value is negative, but not is equal to -1,
        /// or it is zero.
        /// </exception>
        protected AnalysisPainter(int lineHeight, bool enabled)
        {
            // Zero and any value below -1 are rejected. Only -1 and positive heights are accepted.
            if (lineHeight < -1 || lineHeight == 0)
            {
                throw new ArgumentOutOfRangeException(
                    "lineHeight", lineHeight,
                    ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));
            }

            // The initial value 0xFF sets Alpha to 255 (fully opaque), Enabled to true (bit 0x100
            // clear), content-after-analysis to true (bit 0x200 clear) and Style to Flat.
            int flags = 0xFF;

            if (!enabled)
            {
                // Bit 0x100 set means disabled. Its inverse is read by Enabled.
                flags |= 0x100;
            }

            this.flags = flags;
            rowHeight = lineHeight;
        }

        #endregion

        #region Alpha

        /// <summary>
        /// Gets or sets the level of transparency 
        /// for the drawing objects of analysis.
        /// </summary>
        /// <value>
        /// The level between 0 (transparent) and 255 (opaque)
        /// of transparency level for all analysis objects drawing,
        /// The default value is 255.
        /// </value>
        [DefaultValue((byte)0xFF)]
        [AppearanceCategory]
        [ResourceDescription(ResourceKeys.Alpha)]
        public byte Alpha
        {
            get
            {
                return (byte)(flags & 0xFF);
            }

            set
            {
                if (Alpha != value)
                {
                    // Only the low byte is replaced, so the enable, order and style bits are kept.
                    // For example, flags 0x4FF with value 0x80 gives 0x480.
                    flags = (flags & ~0xFF) | value;

                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region DrawContentAfterAnalysis

        /// <summary>
        /// Gets or sets a value indicating whether the containing a drawer
        /// of the list column content, draws it after and over
        /// the statistical analysis, or before.
        /// </summary>
        /// <value>
        /// <b>true</b> if the items should be drawn after and over the analysis;
        /// Otherwise, <b>false</b>.
        /// The default value is <b>true</b>.
        /// </value>
        [Browsable(false)]
        public bool DrawContentAfterAnalysis
        {
            get
            {
                // A clear bit means true, so the default flags of 0xFF draw the content after the
                // analysis.
                return (flags & 0x200) == 0;
            }

            set
            {
                if (value)
                {
                    // These two setters do not raise PropertyChanged, unlike Alpha, LineHeight and
                    // Style.
                    flags &= ~0x200;
                }
                else
                {
                    flags |= 0x200;
                }
            }
        }

        #endregion

        #region Enabled

        /// <summary>
        /// Gets or sets a value indicating whether the items are displayed
        /// with statistical analysis.
        /// </summary>
        /// <value>
        /// <b>true</b> if the statistical analysis is enabled; 
        /// Otherwise, <b>false</b>.
        /// The default value is <b>true</b>.
        /// </value>
        [Browsable(false)]
        public bool Enabled
        {
            get
            {
                return (flags & 0x100) == 0;
            }

            set
            {
                if (value)
                {
                    flags &= ~0x100;
                }
                else
                {
                    flags |= 0x100;
                }
            }
        }

        #endregion

        #region LineHeight

        /// <summary>
        /// Gets or sets the height of analysis block for a column item.
        /// </summary>
        /// <value>
        /// The height, in logical units, of analysis block, 
        /// or -1, which means that the statistical analysis should
        /// be displayed on the entire content area of the item.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value specified is negative, but not is equal to -1,
        /// or it is zero.
        /// </exception>
        [Browsable(false)]
        public int LineHeight
        {
            get
            {
                return rowHeight;
            }

            set
            {
                // The range is checked only when the value actually changes, so setting the
                // current value again never throws.
                if (rowHeight != value)
                {
                    if (value < -1 || value == 0)
                    {
                        throw new ArgumentOutOfRangeException(
                            "value", value,
                            ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));
                    }

                    rowHeight = value;

                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Style

        /// <summary>
        /// Gets or sets the style of the analysis block,
        /// its simulates a size of figure.
        /// </summary>
        /// <value>
        /// A value of <see cref="T:Almelix.WinForms.Drawing.Drawing3DStyle"/> enumerator.
        /// The default value is <see cref="F:Almelix.WinForms.Drawing.Drawing3DStyle.Flat"/>.
        /// </value>
        /// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">
        /// The <i>value</i> is not defined in the <see cref="T:Almelix.WinForms.Drawing.Drawing3DStyle"/> enumerator.
        /// </exception>
        [DefaultValue(Drawing3DStyle.Flat)]
        [ResourceDescription(ResourceKeys.Drawing3DStyle)]
        [AppearanceCategory]
        public Drawing3DStyle Style
        {
            get
            {
                // Solid is tested first. The setter never leaves both style bits set, so the order
                // only matters if flags is written directly.
                if ((flags & 0x400) != 0) return Drawing3DStyle.Solid;
                if ((flags & 0x800) != 0) return Drawing3DStyle.Translucent;
                return Drawing3DStyle.Flat;
            }

            set
            {
                if (Style != value)
                {
                    switch (value)
                    {
                        case Drawing3DStyle.Solid:
                            flags = (flags & ~0x800) | 0x400;
                            break;

                        case Drawing3DStyle.Translucent:
                            flags = (flags & ~0x400) | 0x800;
                            break;

                        case Drawing3DStyle.Flat:
                            flags &= ~(0x400 | 0x800);
                            break;

                        default:
                            // An undefined enum value is rejected here, before PropertyChanged is
                            // raised, so flags stays unchanged.
                            throw new InvalidEnumArgumentException(
                                "value", (int)value, typeof(Drawing3DStyle));
                    }
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region GetItemInt32(DrawListItemEventArgs)

        /// <summary>
        /// Returns the value of the item of column.
        /// </summary>
        public virtual int GetItemInt32(DrawListItemEventArgs e)
        {
            // Items that do not implement IConvertible, including null, count as 0. A non-numeric
            // string makes ToInt32 throw.
            ArgumentGuard.ThrowIfNull(e, "e");

            IConvertible metric = e.UnderlyingItem as IConvertible;

            if (metric == null) return 0;

            return metric.ToInt32(ArgumentGuard.InvariantCulture);
        }

        #endregion

        #region IListColumnLayoutProvider Members

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.ListControls.IListColumnLayoutProvider.SetItemLayout(Almelix.WinForms.ListControls.ListItemLayout)"/> for more information.
        /// </summary>
        public override void SetItemLayout(ListItemLayout itemLayout)
        {
            if (itemLayout == null)
            {
                throw new ArgumentNullException("itemLayout");
            }

            // A disabled painter, and row index -1, both get the normal layout with no analysis
            // area.
            if (!Enabled || itemLayout.RowIndex == -1)
            {
                itemLayout.SetDefaultLayout();
                return;
            }

            Rectangle contentRectangle = itemLayout.bounds;

            int height = rowHeight;

            // When the requested height fills the whole row, the analysis covers the full bounds
            // minus 4 pixels on each side. If nothing is left, AnalysisRectangle is not set.
            if (height >= contentRectangle.Height)
            {
                // For example, bounds 100 wide become 92 wide, starting 4 pixels further right.
                contentRectangle.Inflate(-4, 0);

                if (contentRectangle.Width > 0)
                {
                    itemLayout.AnalysisRectangle = contentRectangle;
                }
            }
            else
            {
                // The default layout is applied first so that contentRectangle holds the normal
                // content area before it is split.
                itemLayout.SetDefaultLayout();

                contentRectangle = itemLayout.contentRectangle;

                // rowHeight -1 is negative and so never takes the first branch. It always reaches
                // this point and uses the whole content area, leaving no content rectangle.
                if (height == -1 || height >= contentRectangle.Height)
                {
                    itemLayout.AnalysisRectangle = contentRectangle;
                    itemLayout.contentRectangle = Rectangle.Empty;
                }
                else
                {
                    // The analysis band takes the top rows of the content area. For example,
                    // content height 20 and height 6 gives a band 6 high at the top and content 14
                    // high below it.
                    contentRectangle.Height = height;

                    itemLayout.AnalysisRectangle = contentRectangle;

                    itemLayout.contentRectangle.Y += contentRectangle.Height;
                    itemLayout.contentRectangle.Height -= contentRectangle.Height;
                }
            }
        }

        #endregion

        #region IListColumnPaintProvider Members

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.ListControls.IListColumnPaintProvider.DrawItem(Almelix.WinForms.ListControls.DrawListItemEventArgs)"/> for more information.
        /// </summary>
        public abstract void DrawItem(DrawListItemEventArgs e);

        #endregion

        #region IListColumnHeaderPaintProvider Members

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.ListControls.IListColumnHeaderPaintProvider.DrawGroupHeader(Almelix.WinForms.ListControls.DrawListGroupHeaderEventArgs)"/> for more information.
        /// </summary>
        public virtual void DrawGroupHeader(DrawListGroupHeaderEventArgs e) { }

        /// <summary>
        /// See <see cref="M:Almelix.WinForms.ListControls.IListColumnHeaderPaintProvider.DrawHeader(Almelix.WinForms.ListControls.DrawListHeaderEventArgs)"/> for more information.
        /// </summary>
        public virtual void DrawHeader(DrawListHeaderEventArgs e) { }

        #endregion

        #region PaintStyledRectangle(PaintManager, Graphics, Rectangle, Color, Drawing3DStyle, bool)

        internal static void PaintStyledRectangle(PaintManager paintManager,
                                               Graphics graphics, Rectangle rectangle,
                                               Color color, Drawing3DStyle style,
                                               bool drawFrame)
        {
            if (style == Drawing3DStyle.Flat)
            {
                if (rectangle.Width > 0 && rectangle.Height > 0)
                {
                    Brush brush = paintManager.SolidBrushFromCache(color);

                    graphics.FillRectangle(brush, rectangle);
                }
                return;
            }

            // The 3D bevel depth is one third of the height. For example, a height of 12 gives a
            // depth of 4.
            int difference = rectangle.Height / 3;

            // Rectangles that are too small for a bevel draw nothing at all in 3D styles, rather
            // than falling back to Flat. A height below 6 gives a depth of 1 or less.
            if (difference <= 1 || rectangle.Width <= difference)
                return;

            // Only non-Flat styles reach this point. The rectangle is passed by reference and
            // DrawBeveledFrame may change it.
            PaintHelpers.DrawBeveledFrame(
                paintManager, graphics, ref rectangle, difference, color,
                drawFrame, style == Drawing3DStyle.Translucent);
        }

        #endregion
    }
}
