using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common
{
    /// <summary>Provides the base class for the cached layout rectangles of a themed control.</summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public abstract class LayoutBase
    {
        internal Rectangle bounds;
        internal Rectangle contentRectangle;
        internal ThemeManager themeManager;
        internal Rectangle customRectangle1;
        internal Rectangle customRectangle2;
        internal Rectangle customRectangle3;
        internal Rectangle customRectangle4;
        internal int layoutFlags;
        #region CTOR

        internal LayoutBase(ThemeManager tm, Rectangle bounds, bool rightToLeft)
        {
            this.bounds = bounds;
            if (rightToLeft) layoutFlags |= 0x10;
            themeManager = tm;
        }

        #endregion

        /// <summary>Sets the default layout of the themed control.</summary>
        public abstract void SetDefaultLayout();

        /// <summary>Gets the Bounds of the themed control.</summary>
        /// <value>A <see cref="Rectangle">Rectangle</see> that specifies the size and location of the owner control.</value>
        public Rectangle Bounds
        {
            get { return bounds; }
        } 

        /// <summary>Gets or sets the content rectangle defining the area containing the Text and/or Image of the themed control in client coordinates.</summary>
        /// <value>A <see cref="Rectangle">Rectangle</see> that specifies the content area for the owner control. The default is <see cref="Rectangle.Empty">Rectangle.Empty</see>.</value>
        public Rectangle ContentRectangle
        {
            get { return contentRectangle; }
            set { contentRectangle = value; }
        }

        /// <summary>Gets or sets the custom rectangle defining a user-drawn area of the themed control in client coordinates.</summary>
        /// <value>A <see cref="Rectangle">Rectangle</see> that specifies the CustomRectangle1 area for the owner control. The default is <see cref="Rectangle.Empty">Rectangle.Empty</see>.</value>
        public Rectangle CustomRectangle1
        {
            get { return customRectangle1; }
            set
            {
                customRectangle1 = value;
                UseCustomRectangles();
            }
        }

        /// <summary>Gets or sets the custom rectangle defining a user-drawn area of the themed control in client coordinates.</summary>
        /// <value>A <see cref="Rectangle">Rectangle</see> that specifies the CustomRectangle2 area for the owner control. The default is <see cref="Rectangle.Empty">Rectangle.Empty</see>.</value>
        public Rectangle CustomRectangle2
        {
            get { return customRectangle2; }
            set
            {
                customRectangle2 = value;
                UseCustomRectangles();
            }
        }

        /// <summary>Gets or sets the custom rectangle defining a user-drawn area of the themed control in client coordinates.</summary>
        /// <value>A <see cref="Rectangle">Rectangle</see> that specifies the CustomRectangle3 area for the owner control. The default is <see cref="Rectangle.Empty">Rectangle.Empty</see>.</value>
        public Rectangle CustomRectangle3
        {
            get { return customRectangle3; }
            set
            {
                customRectangle3 = value;
                UseCustomRectangles();
            }
        }

        /// <summary>Gets or sets the custom rectangle defining a user-drawn area of the themed control in client coordinates.</summary>
        /// <value>A <see cref="Rectangle">Rectangle</see> that specifies the CustomRectangle4 area for the owner control. The default is <see cref="Rectangle.Empty">Rectangle.Empty</see>.</value>
        public Rectangle CustomRectangle4
        {
            get { return customRectangle4; }
            set
            {
                customRectangle4 = value;
                UseCustomRectangles();
            }
        }

        /// <summary>Gets whether layout must be adjusted right-to-left.</summary>
        /// <value><b>true</b> if the layout is right-to-left; otherwise, <b>false</b>.</value>
        public bool RightToLeft
        {
            get { return (layoutFlags & 0x10) != 0; }
        }

        /// <summary>Gets the themes and resources manager.</summary>
        /// <value>A <see cref="ThemeManager">ThemeManager</see> class instance.</value>
        public ThemeManager ThemeManager
        {
            get { return themeManager; }
        }

        /// <summary>When overridden in a derived class, clears the content rectangle and the custom rectangles.</summary>
        public virtual void Clear()
        {
            contentRectangle = Rectangle.Empty;
            // Bit 0x2 marks that at least one custom rectangle is in use. The custom rectangles
            // are cleared only when it is set.
            if ((layoutFlags & 0x2) != 0)
            {
                customRectangle1 = Rectangle.Empty;
                customRectangle2 = Rectangle.Empty;
                customRectangle3 = Rectangle.Empty;
                customRectangle4 = Rectangle.Empty;
                layoutFlags &= ~0x2;
            }
        }

        internal void ResolveRectangle(ref Rectangle anchor, ref Rectangle subrect)
        {
            // An anchor with no positive area leaves subrect unchanged.
            if (anchor.Width > 0 && anchor.Height > 0)
            {
                subrect = anchor;
                // In right-to-left layout the rectangle is mirrored inside bounds. With bounds
                // X=0, Right=100 and an anchor X=10, Right=30, the new X is 10+(0+100-10-30)=70,
                // so it spans 70 to 90.
                if ((layoutFlags & 0x10) != 0) subrect.X += (bounds.X + bounds.Right - anchor.X - anchor.Right);
            }
        }


        internal virtual void ApplyLayout()
        {
            NormalizeEmpty(ref contentRectangle);
            // Degenerate rectangles become Empty first, and then the flag is recomputed. A custom
            // area that collapses this way turns the flag off.
            if ((layoutFlags & 0x2) != 0)
            {
                NormalizeEmpty(ref customRectangle1);
                NormalizeEmpty(ref customRectangle2);
                NormalizeEmpty(ref customRectangle3);
                NormalizeEmpty(ref customRectangle4);
                UseCustomRectangles();
            }
        }

        private void UseCustomRectangles()
        {
            // The flag is recomputed from all four rectangles, so it is cleared only when every
            // one of them is empty.
            if (!customRectangle1.IsEmpty || !customRectangle2.IsEmpty || !customRectangle3.IsEmpty || !customRectangle4.IsEmpty)
            {
                layoutFlags |= 0x2;
                return;
            }
            layoutFlags &= ~0x2;
        }

        internal static void NormalizeEmpty(ref Rectangle r)
        {
            // Any rectangle with zero or negative width or height becomes Empty, including its
            // location.
            if ((r.Width <= 0 || r.Height <= 0)) r = Rectangle.Empty;
        }

        internal static void AlignRectangle(ref Rectangle anchor, Size sz, ContentAlignment align, int spacing, ref Rectangle layout)
        {
            // A size with no area, or one taller than the anchor, leaves both rectangles
            // unchanged.
            if (sz.Width <= 0 || sz.Height <= 0) return;
            if (anchor.Height < sz.Height) return;
            // When the anchor is too narrow, its width is set to 0 and layout stays unplaced, so
            // later items aligned to the same anchor are also skipped.
            if (anchor.Width >= sz.Width)
            {
                layout.Size = sz;
                int taken;
                switch (align)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        // The layout X and Y are added to, not assigned, so layout should start at
                        // offset 0 or hold a relative offset.
                        layout.X += anchor.X;
                        // Each placed item consumes its width plus the spacing, capped at what
                        // remains. For example, anchor X=0, W=50 with sz W=16 and spacing 4 leaves
                        // the anchor at X=20, W=30.
                        taken = Math.Min(anchor.Width, sz.Width + spacing);
                        anchor.X += taken;
                        anchor.Width -= taken;
                        break;
                    default:
                        // Center and right alignments both place the item at the right edge and
                        // shrink the anchor from that side. Center is not centered horizontally.
                        layout.X += (anchor.Right - sz.Width);
                        taken = Math.Min(anchor.Width, sz.Width + spacing);
                        anchor.Width -= taken;
                        break;
                }

                switch (align)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        layout.Y += anchor.Y;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        // Vertical centering uses integer division, so an odd leftover puts the
                        // extra pixel below the item.
                        layout.Y += (anchor.Y + (anchor.Height - sz.Height)/2);
                        break;
                    default:
                        layout.Y += (anchor.Bottom - sz.Height);
                        break;
                }
                return;
            }
            anchor.Width = 0;
        }

        internal static void OffsetTop(ref Rectangle r, int offset)
        {
            // Only rectangles with positive area are moved, so Empty rectangles stay at their
            // origin.
            if (r.Width > 0 && r.Height > 0) r.Y += offset;
        }
    }
}
