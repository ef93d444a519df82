#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

#endregion

namespace Almelix.WinForms.Common
{
    /// <summary>Provides a base class from which to build themed controls.</summary>
    [ToolboxItem(false)]
    public abstract class ThemedControlBase : Control, ISupportInitialize
    {
        private Color backColor;
        internal int stateFlags;
        private Color foreColor;
        private int paintSuspendCount;
        private int layoutSuspendCount;
        private Graphics localGraphics;
        private ThemeManager themeManager;
        private ToolTip toolTip;
        private PropertyStore listeners;

        internal ThemedControlBase()
        {
            backColor = SystemColors.Window;
            foreColor = SystemColors.WindowText;
            themeManager = new ThemeManager();
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>Raises the <see cref="Control.CreateControl" /> method.</summary>
        /// <remarks>For consistent behavior, when override this method in a derived class, be sure to call the OnCreateControl method of the base class.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnCreateControl()
        {
            stateFlags |= 0x8;
            UpdateTheme();
            base.OnCreateControl();
        }


        internal bool IsDisposing()
        {
            return (stateFlags & 0x40) != 0;
        }

        /// <summary>Releases the unmanaged resources used by the control and its child controls and optionally releases the managed resources.</summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The disposing bit is set before anything else, so IsReadyToPaint, CanRepaint and
            // CanLayout all report false during teardown.
            stateFlags |= 0x40;
            try
            {
                if (disposing)
                    if (toolTip != null)
                    {
                        toolTip.RemoveAll();
                        toolTip.Dispose();
                    }
            }
            finally
            {
                // The references are cleared even if tooltip disposal throws. After disposal,
                // members that read themeManager, such as CustomThemeProvider, fail with a null
                // reference.
                themeManager = null;
                toolTip = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// A null listener is ignored. The store is created only when the first handler is added.
        /// </summary>
        internal void AddHandler(HandlerKey id, Delegate listener)
        {
            if (listener != null)
            {
                if (listeners == null) listeners = new PropertyStore();
                listeners.AddHandler(id, listener);
            }
        }

        internal Delegate GetHandler(HandlerKey id)
        {
            if (listeners != null) return listeners.GetHandler(id);
            return null;
        }

        internal void RemoveHandler(HandlerKey id, Delegate listener)
        {
            if (listeners != null && listener != null) listeners.RemoveHandler(id, listener);
        }

        /// <summary>Occurs when the <see cref="BorderStyle" /> property changes.</summary>
        /// <remarks>The handler receives an argument of type <see cref="EventArgs" /> containing data related to this event.</remarks>
        [PropertyChangedCategory]
        public event EventHandler BorderStyleChanged
        {
            add { AddHandler(HandlerKey.BorderStyleChanged, value); }
            remove { RemoveHandler(HandlerKey.BorderStyleChanged, value); }
        }

        /// <summary>Occurs when the control is reset to its default values.</summary>
        /// <remarks>The handler receives an argument of type <see cref="EventArgs" /> containing data related to this event.</remarks>
        [DataCategory]
        public event EventHandler ControlReset
        {
            add { AddHandler(HandlerKey.ControlReset, value); }
            remove { RemoveHandler(HandlerKey.ControlReset, value); }
        }

        /// <summary>Occurs when the layout of the control is ready.</summary>
        /// <remarks>The handler receives an argument of type <see cref="EventArgs" /> containing data related to this event.</remarks>
        [LayoutCategory]
        public event EventHandler LayoutReady
        {
            add { AddHandler(HandlerKey.LayoutReady, value); }
            remove { RemoveHandler(HandlerKey.LayoutReady, value); }
        }

        /// <summary>Raises the <see cref="BorderStyleChanged" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        /// <remarks>Notes to Inheritors: When overriding OnBorderStyleChanged in a derived class, be sure to call the base class's OnBorderStyleChanged method so that registered delegates receive the event.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal virtual void OnBorderStyleChanged(EventArgs e)
        {
            // A null argument raises nothing.
            if (e != null)
            {
                EventHandler h = GetHandler(HandlerKey.BorderStyleChanged) as EventHandler;
                if (h != null) h(this, e);
            }
        }

        /// <summary>Raises the <see cref="ControlReset" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        /// <remarks>Notes to Inheritors: When overriding OnControlReset in a derived class, be sure to call the base class's OnControlReset method so that registered delegates receive the event.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal virtual void OnControlReset(EventArgs e)
        {
            if (e != null)
            {
                EventHandler h = GetHandler(HandlerKey.ControlReset) as EventHandler;
                if (h != null) h(this, e);
            }
        }

        /// <summary>Raises the <see cref="LayoutReady" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        /// <remarks>Notes to Inheritors: When overriding OnLayoutReady in a derived class, be sure to call the base class's OnLayoutReady method so that registered delegates receive the event.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal virtual void OnLayoutReady(EventArgs e)
        {
            if (e != null)
            {
                EventHandler h = GetHandler(HandlerKey.LayoutReady) as EventHandler;
                if (h != null) h(this, e);
            }
        }

        /// <summary>Gets or sets the background color of the control.</summary>
        /// <value>One of the <see cref="Color" /> values. The default value is <b>Color.Window</b>.</value>
        [DefaultValue(typeof (Color), "Window")]
        [AppearanceCategory]
        [ResourceDescription(ResourceKeys.BackColor)]
        public override Color BackColor
        {
            get { return backColor; }
            set
            {
                // The value is assigned before Repaint so the repaint uses the new color. Setting
                // the same color raises no event.
                if (backColor != value)
                {
                    backColor = value;
                    Repaint();
                    OnBackColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets or sets the border style for the control.</summary>
        /// <value>One of the <see cref="BorderStyle" /> values. The default is <see cref="BorderStyle.Fixed3D" />.</value>
        [ResourceDescription(ResourceKeys.BorderStyle)]
        [DefaultValue(BorderStyle.Fixed3D)]
        [AppearanceCategory]
        public BorderStyle BorderStyle
        {
            get
            {
                // Bits 0x1 and 0x2 encode the border. FixedSingle is checked first, and neither
                // bit set means Fixed3D.
                if ((stateFlags & 0x1) != 0) return BorderStyle.FixedSingle;
                if ((stateFlags & 0x2) != 0) return BorderStyle.None;
                return BorderStyle.Fixed3D;
            }
            set
            {
                if (BorderStyle != value)
                {
                    switch (value)
                    {
                        case BorderStyle.FixedSingle:
                            // Each case clears the other border bit so that at most one of the two
                            // is ever set.
                            stateFlags = (stateFlags & ~0x2) | 0x1;
                            break;
                        case BorderStyle.None:
                            stateFlags = (stateFlags & ~0x1) | 0x2;
                            break;
                        case BorderStyle.Fixed3D:
                            stateFlags &= ~0x3;
                            break;
                        default:
                            throw new InvalidEnumArgumentException("value", (int) value, typeof (BorderStyle));
                    }
                    UpdateMetrics();
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets or sets a <see cref="ThemeProvider" /> that defines the appearance of the control. This object can be used in order to change the look of single controls or groups of controls.</summary>
        /// <value>A <see cref="ThemeProvider" />. The default is <b>null</b>.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ThemeProvider CustomThemeProvider
        {
            get { return themeManager.GetThemeProvider(); }
            set
            {
                // A reference comparison is used, so only assigning a different provider instance
                // triggers a metrics update.
                if ((object) themeManager.GetThemeProvider() != (object) value)
                {
                    themeManager.SetThemeProvider(value);
                    UpdateMetrics();
                }
            }
        }

        /// <summary>Gets or sets whether the images of the control are drawn disabled.</summary>
        /// <value><b>true</b> to draw the images disabled; otherwise, <b>false</b>. The default is <c>false</c>.</value>
        [AppearanceCategory]
        [DefaultValue(false)]
        [ResourceDescription(ResourceKeys.DrawImagesDisabled)]
        public bool DrawImagesDisabled
        {
            get { return (stateFlags & 0x80) != 0; }
            set
            {
                if (DrawImagesDisabled != value)
                {
                    if (value)
                        stateFlags |= 0x80;
                    else stateFlags &= ~0x80;
                    Repaint();
                }
            }
        }

        /// <summary>Gets or sets the foreground color of the control.</summary>
        /// <value>One of the <see cref="Color" /> values. The default value is <b>Color.WindowText</b>.</value>
        [DefaultValue(typeof (Color), "WindowText")]
        [ResourceDescription(ResourceKeys.ForeColor)]
        [AppearanceCategory]
        public override Color ForeColor
        {
            get { return foreColor; }
            set
            {
                if (foreColor != value)
                {
                    foreColor = value;
                    Repaint();
                    OnForeColorChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Gets or sets which <see cref="IconSet" /> set type is used when drawing the control.</summary>
        /// <value>One of the <see cref="IconSet" /> values. The default is <see cref="IconSet.XP" />.</value>
        [DefaultValue(IconSet.XP)]
        [ResourceDescription(ResourceKeys.IconSet)]
        [AppearanceCategory]
        public IconSet IconSet
        {
            get
            {
                if ((stateFlags & 0x200) != 0) return IconSet.Classic;
                return IconSet.XP;
            }
            set
            {
                if (IconSet != value)
                {
                    switch (value)
                    {
                        case IconSet.Classic:
                            stateFlags |= 0x200;
                            break;
                        case IconSet.XP:
                            stateFlags &= ~0x200;
                            break;
                        default:
                            throw new InvalidEnumArgumentException("value", (int) value, typeof (IconSet));
                    }
                    Repaint();
                }
            }
        }

        /// <summary>Gets or sets the control theme style defining the level of Theme integration for a control.</summary>
        /// <value>One of the <see cref="ThemeStyle" /> values. The default is <see cref="ThemeStyle.UseVisualStyles" />.</value>
        [AppearanceCategory]
        [ResourceDescription(ResourceKeys.ThemeStyle)]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(ThemeStyle.UseVisualStyles)]
        public ThemeStyle ThemeStyle
        {
            get
            {
                // Bits 0x2000 and 0x4000 together encode the theme style. Neither set means
                // UseVisualStyles, and if both were set Auto would win.
                if ((stateFlags & 0x6000) != 0)
                {
                    if ((stateFlags & 0x2000) != 0) return ThemeStyle.Auto;
                    if ((stateFlags & 0x4000) != 0) return ThemeStyle.Classic;
                }
                return ThemeStyle.UseVisualStyles;
            }
            [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
            set
            {
                if (ThemeStyle != value)
                {
                    switch (value)
                    {
                        case ThemeStyle.Auto:
                            stateFlags = (stateFlags & ~0x6000) | 0x2000;
                            break;
                        case ThemeStyle.Classic:
                            stateFlags = (stateFlags & ~0x6000) | 0x4000;
                            break;
                        case ThemeStyle.UseVisualStyles:
                            stateFlags &= ~0x6000;
                            break;
                        default:
                            throw new InvalidEnumArgumentException("value", (int) value, typeof (ThemeStyle));
                    }
                    UpdateTheme();
                }
            }
        }

        /// <summary>Gets or sets whether the control applies GDI or GDI+ rendering when drawing text.</summary>
        /// <value><b>true</b> if the control applies GDI rendering; otherwise, <b>false</b>. The default is <b>false</b>.</value>
        [AppearanceCategory]
        [DefaultValue(false)]
        [ResourceDescription(ResourceKeys.UseCompatibleTextRendering)]
        public bool UseCompatibleTextRendering
        {
            get { return (stateFlags & 0x20000) != 0; }
            set
            {
                if (UseCompatibleTextRendering != value)
                {
                    if (value)
                        stateFlags |= 0x20000;
                    else stateFlags &= ~0x20000;
                    Repaint();
                }
            }
        }

        /// <summary>Gets a value indicating whether a control and the controls contained within it are displaying using visual styles.</summary>
        /// <value><b>true</b> if the control and all controls contained in it are drawn using visual styles; otherwise, <b>false</b>.</value>
        [Browsable(false)]
        public bool UsingVisualStyles
        {
            get { return themeManager.IsAppDomainThemed(); }
        }

        /// <summary>Gets whether the layout of the control is ready.</summary>
        /// <value><b>true</b> when the layout of the control is ready; otherwise, <b>false</b>.</value>
        [Browsable(false)]
        public bool LayoutIsReady
        {
            get { return IsLayoutReadyCore(); }
        }

        /// <summary>Raises the <see cref="Control.EnabledChanged" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnEnabledChanged(EventArgs e)
        {
            UpdateLayout();
            base.OnEnabledChanged(e);
        }

        /// <summary>Raises the <see cref="Control.FontChanged" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnFontChanged(EventArgs e)
        {
            UpdateMetrics();
            base.OnFontChanged(e);
        }

        /// <summary>Raises the <see cref="Control.GotFocus" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnGotFocus(EventArgs e)
        {
            UpdateLayout();
            base.OnGotFocus(e);
        }

        /// <summary>Raises the <see cref="Control.Invalidated" /> event.</summary>
        /// <param name="e">A <see cref="InvalidateEventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            stateFlags |= 0x1000;
            base.OnInvalidated(e);
        }

        /// <summary>Raises the <see cref="Control.LostFocus" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnLostFocus(EventArgs e)
        {
            UpdateLayout();
            base.OnLostFocus(e);
        }

        /// <summary>Raises the <see cref="Control.Resize" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnResize(EventArgs e)
        {
            UpdateMetrics();
            base.OnResize(e);
        }

        /// <summary>Raises the <see cref="Control.RightToLeftChanged" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            UpdateMetrics();
            base.OnRightToLeftChanged(e);
        }

        /// <summary>Raises the <see cref="Control.SystemColorsChanged" /> event.</summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            themeManager.OnSystemColorsChanged();
            base.OnSystemColorsChanged(e);
        }

        /// <summary>Raises the <see cref="Control.VisibleChanged" /> event.</summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void OnVisibleChanged(EventArgs e)
        {
            UpdateLayout();
            // Double buffering is turned off while the control is hidden at run time and stays on
            // in the designer.
            SetStyle(ControlStyles.DoubleBuffer, (DesignMode || Visible));
            base.OnVisibleChanged(e);
        }

        /// <summary>Overrides <see cref="Control.WndProc(ref Message)" />.</summary>
        /// <param name="m">A <see cref="Message" /> that contains the Windows Message to process.</param>
        /// <remarks>When inheriting from this control, call the base class' method so that registered delegates receive the event.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // When the system theme changes, the theme manager is refreshed first and then the
                // theme and metrics are recomputed, before default processing.
                case 0x31A: // WM_THEMECHANGED
                    this.OnThemeChanged();
                    break;
            }
            base.WndProc(ref m);
        }

        private void OnThemeChanged()
        {
            themeManager.AppDomainChanged();
            UpdateTheme();
        }

        /// <summary>Signals the control to begin initialization.</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual void BeginInit()
        {
            // While 0x800 is set, painting and layout are blocked and the graphics surface stays
            // cached. EndInit releases it and recomputes metrics.
            stateFlags |= 0x800;
        }

        /// <summary>Signals the control to end initialization.</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual void EndInit()
        {
            stateFlags &= ~0x800;
            ReleaseGraphics();
            UpdateMetrics();
        }

        private bool ShouldCacheGraphics()
        {
            // Caching is needed whenever layout is suspended or the created flag 0x8 is not the
            // only one set among created, 0x4, paint-suspended 0x10 and initializing 0x800. A
            // created control with none of the others set gets no cached surface.
            return layoutSuspendCount > 0 || ((stateFlags & (0x4 | 0x8 | 0x10 | 0x800)) != 0x8);
        }

        internal Graphics GetGraphics()
        {
            if (localGraphics != null) return localGraphics;
            if (ShouldCacheGraphics())
            {
                // The cached surface lives until ReleaseGraphics finds caching no longer needed,
                // so every path that clears a suspending flag calls ReleaseGraphics afterwards.
                localGraphics = this.CreateGraphics();
                return localGraphics;
            }
            // A null result means the caller must create and dispose its own surface, as
            // GetFontHeight does.
            return null;
        }

        internal void SetPaintSuspended(bool enable)
        {
            if (enable)
                stateFlags |= 0x10;
            else
            {
                stateFlags &= ~0x10;
                ReleaseGraphics();
            }
        }

        internal void ReleaseGraphics()
        {
            Graphics g = localGraphics;
            // The surface is kept while any suspending condition still holds, so nested
            // suspensions share one surface until the last one ends.
            if (g != null && !ShouldCacheGraphics())
            {
                localGraphics = null;
                g.Dispose();
            }
        }

        internal virtual bool IsReadyToPaint()
        {
            // Painting needs a created control that is not in state 0x4, not disposing and not
            // initializing, has no suspended layout, has a ready layout and is visible.
            if ((stateFlags & 0x8) == 0) return false;
            if ((stateFlags & (0x4 | 0x40 | 0x800)) != 0) return false;
            if (layoutSuspendCount > 0) return false;
            if (!IsLayoutReadyCore()) return false;
            return Visible;
        }

        internal virtual bool CanRepaint()
        {
            if ((stateFlags & 0x8) == 0) return false;
            if ((stateFlags & (0x4 | 0x40 | 0x800)) != 0) return false;
            if (layoutSuspendCount > 0) return false;
            if (!IsLayoutReadyCore()) return false;
            // CanRepaint differs from IsReadyToPaint only by also requiring the control to be
            // enabled.
            if (!Enabled) return false;
            return Visible;
        }

        internal virtual bool CanLayout()
        {
            if ((stateFlags & 0x8) == 0) return false;
            if ((stateFlags & (0x4 | 0x40 | 0x800)) != 0) return false;
            if (layoutSuspendCount > 0) return false;
            return true;
        }

        internal virtual bool IsLayoutReadyCore()
        {
            // By default the layout is never ready, so the base class never paints until a derived
            // class overrides this.
            return false;
        }

        internal void HandleInvalidate(object sender, EventArgs e)
        {
            Repaint();
        }

        internal virtual void Repaint()
        {
            // Bit 0x1000 is set by OnInvalidated and cleared by InvalidateRegion or
            // ClearDeferredInvalidate. While it is set, a full repaint is skipped because an
            // invalidation is already pending.
            if ((stateFlags & 0x1000) == 0 && IsReadyToPaint()) Invalidate(false);
        }

        /// <summary>
        /// Invalidates the whole control, as Repaint does.
        /// </summary>
        internal void InvalidateInternal()
        {
            Repaint();
        }

        internal virtual void InvalidateRegion(Rectangle bounds)
        {
            if (IsReadyToPaint())
            {
                Invalidate(bounds, false);
                // Clearing 0x1000 after a partial invalidate lets the next Repaint invalidate the
                // whole control again.
                stateFlags &= ~0x1000;
            }
        }

        /// <summary>Restores the default properties values.</summary>
        public virtual void Reset()
        {
            backColor = SystemColors.Window;
            foreColor = SystemColors.WindowText;
            // The mask 0x47C keeps bits 0x4, 0x8, 0x10, 0x20, 0x40 and 0x400 and clears the
            // border, image, tooltip, icon, theme style and text rendering bits. The created,
            // disposing and design-time state survives a reset.
            stateFlags &= 0x47C;
            // Both suspend counters are forced to zero, so a SuspendLayout or SuspendPaint still
            // pending at this point is dropped. A later matching Resume takes the counter
            // negative.
            paintSuspendCount = 0;
            layoutSuspendCount = 0;
            if (toolTip != null)
            {
                toolTip.RemoveAll();
                toolTip.Dispose();
                toolTip = null;
            }
            // UpdateTheme runs before ReleaseGraphics so that the metrics update inside it can
            // still use any cached surface.
            UpdateTheme();
            ReleaseGraphics();
        }

        /// <summary>Resumes usual layout logic.</summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        public new void ResumeLayout()
        {
            ResumeLayout(false);
        }

        /// <summary>Resumes layout logic.</summary>
        /// <param name="performControlLayout"><b>true</b> to execute pending layout requests; otherwise, <b>false</b>.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new void ResumeLayout(bool performControlLayout)
        {
            // The base resume runs before the count drops. The metrics refresh therefore runs only
            // when the outermost resume brings the count to exactly zero.
            base.ResumeLayout(performControlLayout);
            // Unbalanced calls make the count negative, and while it is negative the ResumeLayout
            // path never runs ReleaseGraphics or UpdateMetrics.
            layoutSuspendCount--;
            if (layoutSuspendCount == 0)
            {
                ReleaseGraphics();
                UpdateMetrics();
            }
        }

        internal void ResumeLayoutBase()
        {
            base.ResumeLayout(false);
        }

        /// <summary>Resumes all pending redraw requests.</summary>
        public void ResumePaint()
        {
            paintSuspendCount--;
            // Repaint runs only when the count reaches exactly zero, once for the outermost
            // SuspendPaint. The count is never checked inside Repaint.
            if (paintSuspendCount == 0) Repaint();
        }

        /// <summary>Suspends layout logic.</summary>
        public new void SuspendLayout()
        {
            layoutSuspendCount++;
            base.SuspendLayout();
        }

        /// <summary>Suspends all redraw requests from this point to the call to <see cref="ResumePaint" />.</summary>
        public void SuspendPaint()
        {
            paintSuspendCount++;
        }

        internal void SuspendLayoutBase()
        {
            base.SuspendLayout();
        }

        internal virtual void UpdateLayout()
        {
        }

        internal virtual void UpdateMetrics()
        {
        }

        internal PaintManager CreatePaintManager(ElementState state)
        {
            return new PaintManager(themeManager, this, state);
        }

        internal void ClearDeferredInvalidate()
        {
            stateFlags &= ~0x1000;
        }

        internal bool IsDesignMode()
        {
            // Once design mode has been seen, the 0x20 bit remembers it for later calls.
            if ((stateFlags & 0x20) != 0) return true;
            if (DesignMode)
            {
                stateFlags |= 0x20;
                return true;
            }
            return false;
        }

        internal string GetProductTitle()
        {
            string name = ProductName;
            string controlName = Name;
            // The control name is added in parentheses only when it has text, for example "Product
            // (list1)".
            if (ArgumentGuard.HasText(controlName)) name += " (" + controlName + ")";
            return name;
        }

        internal int GetFontHeight()
        {
            // A created control measures with a real surface, the cached one if present and
            // otherwise a temporary one. Before creation, measurement uses the font alone.
            if ((stateFlags & 0x8) != 0)
            {
                Graphics g = GetGraphics();
                if (g != null) return FontMeasure.Height(Font, g);
                using (Graphics ag = CreateGraphics()) return FontMeasure.Height(Font, ag);
            }
            return FontMeasure.Height(Font);
        }

        internal int GetFontLineSpacing()
        {
            if ((stateFlags & 0x8) != 0)
            {
                Graphics g = GetGraphics();
                if (g != null) return FontMeasure.LineSpacing(Font, g);
                using (Graphics ag = CreateGraphics()) return FontMeasure.LineSpacing(Font, ag);
            }
            return FontMeasure.LineSpacing(Font);
        }

        internal bool IsLayoutDeferred()
        {
            return (stateFlags & 0x400) != 0;
        }

        internal void SetToolTipText(Control control, string text)
        {
            // Bit 0x100 records that this control placed a tooltip. Any earlier text is removed
            // first, so null or empty text just clears it.
            if ((stateFlags & 0x100) != 0)
            {
                toolTip.RemoveAll();
                stateFlags &= ~0x100;
            }
            if (ArgumentGuard.HasText(text))
            {
                // The ToolTip is created lazily on first use and is disposed in Dispose or Reset.
                if (toolTip == null) toolTip = new ToolTip();
                toolTip.SetToolTip(control, text);
                stateFlags |= 0x100;
            }
        }

        internal ThemeManager GetThemeManager()
        {
            return themeManager;
        }

        private void UpdateTheme()
        {
            // Before OnCreateControl sets 0x8, theme changes are only recorded. They are applied
            // when the control is created.
            if ((stateFlags & 0x8) == 0) return;
            ThemeStyle style = ThemeStyle;
            bool enable = false;
            switch (style)
            {
                case ThemeStyle.Auto:
                    enable = Application.RenderWithVisualStyles;
                    break;
                case ThemeStyle.UseVisualStyles:
                    // UseVisualStyles also needs the user to have visual styles on and the client
                    // area enabled for the application. Classic leaves enable false.
                    enable = VisualStyleInformation.IsEnabledByUser && (Application.VisualStyleState & VisualStyleState.ClientAreaEnabled) != VisualStyleState.NoneEnabled;
                    break;
            }
            themeManager.SetAppDomainThemed(enable);
            UpdateMetrics();
        }
    }
}
