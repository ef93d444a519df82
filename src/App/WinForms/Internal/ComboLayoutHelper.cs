/*
 * Runs a combo box on top of the ListRowManager row logic. It lays out, paints and hit-tests the
 * combo strip (edit area, optional image, drop-down or up/down buttons), and opens and closes a
 * ComboDropDown pop-up that shows the rows in the drop styles; Simple shows them below the strip.
 * Keys, mouse, wheel and clipboard input from the owner and from the nested ComboEditBox end up
 * here, and edits are matched to rows through RowFromEditText and AutoFindRow. The edit state
 * lives in a ComboEditBox, or in an EditStateSnapshot under DropDownList and design mode, and
 * PerformLayout swaps between the two. pendingIndex holds the hovered pop-up row until Return
 * commits it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal {
    /// <summary>
    /// owner is the same combo that the base constructor receives, kept here as itCombo for the
    /// combo-specific calls. Dispose sets it to null, so members that dereference owner cannot run
    /// after Dispose.
    /// </summary>
    internal sealed class ComboLayoutHelper : ListRowManager {
        private itCombo owner;
        private ComboBoxStyle dropDownStyle;
        /// <summary>
        /// Holds the edit state while no edit box exists. Between construction and Dispose exactly
        /// one of editStateSnapshot and editBox is non-null, and EditState returns whichever one is
        /// set.
        /// </summary>
        private EditStateSnapshot editStateSnapshot;
        /// <summary>
        /// PerformLayout creates this box for DropDown and Simple outside design mode. It removes
        /// and disposes the box when the style becomes DropDownList or design mode, so many members
        /// check it for null.
        /// </summary>
        private ComboEditBox editBox;
        /// <summary>
        /// Read from the theme manager in PerformLayout only when the border is nonzero.
        /// ResetLayout returns it to Default.
        /// </summary>
        private DropDownButtonLocation dropDownButtonLocation;
        /// <summary>
        /// Width of the pop-up list. The DropDownWidth setter changes it while auto-resize is None;
        /// otherwise PerformLayout recomputes it. It starts at the combo's width.
        /// </summary>
        private int dropDownWidth;
        /// <summary>
        /// Display-order row that the mouse hovers in the open drop-down, or -1. UpdateHotTracking
        /// sets it, and GetFocusedRow and GetDefaultIndex report it. HandleKeyUp commits it on
        /// Return. The row-change overrides near the end shift or clear it so that it keeps naming
        /// the same row.
        /// </summary>
        private int pendingIndex = -1;
        /// <summary>
        /// These rectangles are in owner client coordinates from the last PerformLayout, already
        /// mirrored for right-to-left. An empty rectangle means the element is absent, and
        /// ResetLayout clears all of them. With UpDown on, dropDownButtonBounds holds the up half.
        /// </summary>
        private Rectangle dropDownButtonBounds;
        private Rectangle downButtonBounds;
        private Rectangle comboBounds;
        private Rectangle clientBounds;
        private Rectangle editContentBounds;
        private Rectangle editImageBounds;
        private Rectangle editTextBounds;

        /// <summary>
        /// The snapshot starts with SystemColors.GrayText as the cue colour and the combo's fore
        /// colour, because no edit box exists until the first PerformLayout.
        /// </summary>
        internal ComboLayoutHelper(itCombo combo) : base(combo) {
            owner = combo;
            dropDownStyle = ComboBoxStyle.DropDown;
            dropDownWidth = combo.Width;
            editStateSnapshot = new EditStateSnapshot(SystemColors.GrayText, combo.ForeColor);
        }

        /// <summary>
        /// The nested finally blocks let each stage run even if the stage before it throws. First
        /// the drop-down is closed without events or relayout. Then the edit box is detached and
        /// disposed. Last the references are dropped and the base is disposed.
        /// </summary>
        internal override void Dispose() {
            try {
                try {
                    this.CloseDropDown(false, false);
                }
                finally {
                    if (editBox != null) {
                        owner.SuspendLayout();
                        owner.Controls.Remove(editBox);
                        editBox.Dispose();
                    }
                }
            }
            finally {
                owner = null;
                editStateSnapshot = null;
                editBox = null;
                base.Dispose();
            }
        }

        /// <summary>
        /// The placeholder text, read from and written to whichever IEditState is current.
        /// </summary>
        internal string CueText {
            get {
                return this.EditState.CueText;
            }
            set {
                IEditState state = this.EditState;
                if (!string.Equals(state.CueText, value)) {
                    state.CueText = value;
                    // Only DropDownList paints the placeholder here, and only while
                    // IsCueTextVisible is true. In the other styles the edit box redraws it in its
                    // own CueText setter.
                    if (dropDownStyle == ComboBoxStyle.DropDownList && editContentBounds.Width > 0 && this.IsCueTextVisible()) {
                        owner.InvalidateRegionDirect(editContentBounds);
                    }
                }
            }
        }

        internal Color CueTextForeColor {
            get {
                return this.EditState.CueTextColor;
            }
            set {
                IEditState state = this.EditState;
                if (state.CueTextColor != value) {
                    state.CueTextColor = value;
                    // Same rule as the CueText setter: the strip is repainted only while the
                    // painted placeholder is on screen.
                    if (dropDownStyle == ComboBoxStyle.DropDownList && editContentBounds.Width > 0 && this.IsCueTextVisible()) {
                        owner.InvalidateRegionDirect(editContentBounds);
                    }
                }
            }
        }

        /// <summary>
        /// Setting any value, even the current one, ends in owner.UpdateMetrics.
        /// </summary>
        internal ComboBoxStyle DropDownStyle {
            get {
                return dropDownStyle;
            }
            set {
                ArgumentGuard.CheckEnum(value, "value");
                dropDownStyle = value;
                // Simple has no pop-up, so any open drop-down is closed with ListHidden and a
                // relayout, and the hovered row is dropped.
                if (value == ComboBoxStyle.Simple) {
                    pendingIndex = -1;
                    this.CloseDropDown(true, true);
                }
                // Each style has its own layout (edit box, list, height).
                owner.UpdateMetrics();
            }
        }

        /// <summary>
        /// Stored in Properties with SystemColors.Highlight as the default. The edit area is
        /// repainted only when IsSelectionHighlighted says the DropDownList highlight is showing.
        /// </summary>
        internal Color EditHighlightBackColor {
            get {
                return Properties.GetColor(ComponentKey.EditHighlightBackColor, SystemColors.Highlight);
            }
            set {
                if (this.EditHighlightBackColor != value) {
                    Properties.SetColor(ComponentKey.EditHighlightBackColor, value, SystemColors.Highlight);
                    if (dropDownStyle == ComboBoxStyle.DropDownList && editContentBounds.Width > 0 && this.IsSelectionHighlighted()) {
                        owner.InvalidateRegionDirect(editContentBounds);
                    }
                }
            }
        }

        /// <summary>
        /// Same storage and repaint rule as EditHighlightBackColor, with SystemColors.HighlightText
        /// as the default.
        /// </summary>
        internal Color EditHighlightForeColor {
            get {
                return Properties.GetColor(ComponentKey.EditHighlightForeColor, SystemColors.HighlightText);
            }
            set {
                if (this.EditHighlightForeColor != value) {
                    Properties.SetColor(ComponentKey.EditHighlightForeColor, value, SystemColors.HighlightText);
                    if (dropDownStyle == ComboBoxStyle.DropDownList && editContentBounds.Width > 0 && this.IsSelectionHighlighted()) {
                        owner.InvalidateRegionDirect(editContentBounds);
                    }
                }
            }
        }

        /// <summary>
        /// When Properties.SetObject reports a change, the strip is laid out again, because
        /// PerformLayout reserves the image width plus 4 pixels of spacing in front of the text.
        /// </summary>
        internal Image EditImage {
            get {
                return Properties.GetObject(ComponentKey.EditImage) as Image;
            }
            set {
                if (Properties.SetObject(ComponentKey.EditImage, value)) {
                    owner.UpdateMetrics();
                }
            }
        }

        /// <summary>
        /// The value text of the edit area, not the placeholder.
        /// </summary>
        internal string Text {
            get {
                return this.EditState.ValueText;
            }
            set {
                IEditState state = this.EditState;
                // Only an actual change runs the chain. TextChanged is raised on the owner, then
                // SyncSelectionFromText selects the row that matches the new text, then the text
                // area is repainted.
                if (!string.Equals(state.ValueText, value)) {
                    state.ValueText = value;
                    owner.HandleTextChanged(EventArgs.Empty);
                    this.SyncSelectionFromText(ListUserAction.None, '\0', Keys.None);
                    owner.InvalidateRegionDirect(editTextBounds);
                }
            }
        }

        /// <summary>
        /// False whenever no edit box exists, as in DropDownList.
        /// </summary>
        internal bool HasFocus {
            get {
                return editBox != null && editBox.Focused;
            }
        }

        internal void FocusEditBox() {
            if (editBox != null && !editBox.Focused && editBox.CanFocus) {
                editBox.Focus();
            }
        }

        /// <summary>
        /// Backed by bit 131072 of Flags. When it is on, PerformLayout splits the button into up
        /// and down halves and HitTestCore reports UpButton and DownButton.
        /// </summary>
        internal bool UpDown {
            get {
                return (Flags & 131072) != 0;
            }
            // Turning this on closes the drop-down. DroppedDown cannot be set while it is on.
            set {
                // Only a real change closes the drop-down and lays the strip out again.
                if (this.UpDown != value) {
                    if (value) {
                        Flags |= 131072;
                        this.CloseDropDown(true, true);
                    }
                    else {
                        Flags &= -131073;
                    }
                    owner.UpdateMetrics();
                }
            }
        }

        /// <summary>
        /// Menus for the edit area go to the IEditState. With an edit box they become the box's own
        /// ContextMenu and ContextMenuStrip. With a snapshot they are kept until CopyFrom hands
        /// them to the next edit box.
        /// </summary>
        internal ContextMenu EditMenu {
            get {
                return this.EditState.ContextMenu;
            }
            set {
                this.EditState.ContextMenu = value;
            }
        }

        internal ContextMenuStrip EditMenuStrip {
            get {
                return this.EditState.ContextMenuStrip;
            }
            set {
                this.EditState.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Bit 512 of Flags. This is a different field from stateFlags, whose bit 512 skips
        /// painting. When the flag is set, typed keys, deletes, cuts, pastes and user edits are
        /// checked against the rows through RowFromEditText and can be refused with NotInList
        /// raised.
        /// </summary>
        internal bool LimitToList {
            get {
                return (Flags & 512) != 0;
            }
            set {
                if (value) {
                    Flags |= 512;
                    return;
                }
                Flags &= -513;
            }
        }

        /// <summary>
        /// Resets type-ahead and rebuilds the edit text from the selected row through
        /// GetItemEditor, then repaints the items and the edit text.
        /// </summary>
        protected override void ListIndexChanged() {
            this.ClearTypeAhead();
            this.SyncTextFromSelection();
            this.InvalidateItems();
        }

        /// <summary>
        /// A string with column placeholders such as {1}. GetItemEditor parses it lazily through
        /// ParseFormatString.
        /// </summary>
        internal string EditFormat {
            get {
                return Properties.GetObject(ComponentKey.EditFormat) as string;
            }
            set {
                if (Properties.SetObject(ComponentKey.EditFormat, value)) {
                    // Clearing bit 16 and the cached pattern and column list makes the next
                    // GetItemEditor parse the new format instead of reusing the old result.
                    stateFlags &= -17;
                    Properties.Remove(ComponentKey.EditFormatColumns);
                    Properties.Remove(ComponentKey.EditFormatPattern);
                    this.ClearTypeAhead();
                    this.SyncTextFromSelection();
                    this.InvalidateItems();
                }
            }
        }

        internal ListDropDownAutoResizeMethod DropDownAutoResizeMethod {
            get {
                return (ListDropDownAutoResizeMethod)Properties.GetInt(ComponentKey.DropDownAutoResizeMethod, 0);
            }
            set {
                // Switching to None keeps the current width, so no relayout is needed. Any other
                // new value makes PerformLayout compute the width.
                if (Properties.SetEnum(ComponentKey.DropDownAutoResizeMethod, value, 0) && value != ListDropDownAutoResizeMethod.None) {
                    owner.UpdateMetrics();
                }
            }
        }

        internal DropDownPosition DropDownPosition {
            get {
                return (DropDownPosition)Properties.GetInt(ComponentKey.DropDownPosition);
            }
            set {
                // An open drop-down moves at once. A closed one reads the value when ShowDropDown
                // creates it.
                if (Properties.SetEnum(ComponentKey.DropDownPosition, value)) {
                    ComboDropDown dropDown = this.DropDown;
                    if (dropDown != null) {
                        dropDown.PositionDropDown(owner, value, ListBounds.Size);
                    }
                }
            }
        }

        internal int DropDownWidth {
            get {
                return dropDownWidth;
            }
            set {
                // Only None leaves the width to the caller. With any auto-resize method
                // PerformLayout overwrites this field, so setting it throws.
                if (this.DropDownAutoResizeMethod != ListDropDownAutoResizeMethod.None) {
                    throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.DropDownAutoResizeMethodMustBeNoneMsg));
                }
                // The negative check runs only for a value that differs from the current width.
                if (dropDownWidth != value) {
                    ArgumentGuard.CheckNotNegative(value, "value");
                    dropDownWidth = value;
                    owner.UpdateMetrics();
                    owner.OnDropDownWidthChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// True exactly while a ComboDropDown is stored in Properties.
        /// </summary>
        internal bool DroppedDown {
            get {
                return this.DropDown != null;
            }
            // Opening requires a style other than Simple, UpDown off, and an enabled, focused
            // owner. Closing has no preconditions.
            set {
                if (value) {
                    if (dropDownStyle == ComboBoxStyle.Simple) {
                        throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.DropDownStyleNotSimpleMsg));
                    }
                    if (this.UpDown) {
                        throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.UpDownNotTrueMsg));
                    }
                    this.EnsureReady();
                    if (!owner.Enabled) {
                        throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ControlNotEnabledFocusedMsg));
                    }
                    if (!owner.Focused) {
                        throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ControlNotFocusedMsg));
                    }
                }
                // ToggleDropDown checks again through CanDropDown, which also requires IsLaidOut,
                // and opens nothing if that fails. Closing goes through CloseDropDown with
                // ListHidden and a relayout.
                if (this.DroppedDown != value) {
                    this.ToggleDropDown();
                }
            }
        }

        /// <summary>
        /// Callback of the MessageHook installed while the drop-down is open. Clicks in the
        /// drop-down window pass untouched. Clicks on the drop-down button, or anywhere on the
        /// strip in DropDownList, also pass, because HandleMouseDown toggles the drop-down for
        /// those. Any other click closes the drop-down with events and returns true.
        /// </summary>
        private bool OnHookMouseDown(IntPtr hwnd, int x, int y) {
            if (hwnd == this.DropDown.Handle) {
                return false;
            }
            if (hwnd == owner.Handle) {
                // x and y arrive in screen coordinates, and the bounds fields are in owner client
                // coordinates.
                Point point = new Point(x, y);
                point = owner.PointToClient(point);
                if (dropDownButtonBounds.Contains(point)) {
                    return false;
                }
                if (dropDownStyle == ComboBoxStyle.DropDownList && comboBounds.Contains(point)) {
                    return false;
                }
            }
            this.CloseDropDown(true, true);
            return true;
        }

        /// <summary>
        /// Same conditions as the DroppedDown setter plus IsLaidOut, but it returns false instead
        /// of throwing. ToggleDropDown uses it for keys and clicks.
        /// </summary>
        private bool CanDropDown() {
            if (dropDownStyle == ComboBoxStyle.Simple || this.UpDown || !this.IsLaidOut() || !owner.Enabled || !owner.Focused) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null while closed. ShowDropDown stores it in Properties under ComponentKey.DropDown, and
        /// CloseDropDown removes it before hiding it.
        /// </summary>
        internal ComboDropDown DropDown {
            get {
                return Properties.GetObject(ComponentKey.DropDown) as ComboDropDown;
            }
        }

        /// <summary>
        /// A press on an interactive element of the drop-down sets bit 2 of stateFlags, and
        /// OnDropDownMouseUp closes only when that bit is set. A release alone therefore does not
        /// close the list; the press must have begun on such an element.
        /// </summary>
        private void OnDropDownMouseDown(object sender, MouseEventArgs e) {
            if (this.IsInteractiveHit(ref CurrentHitTest)) {
                stateFlags |= 2;
            }
        }

        private void OnDropDownMouseUp(object sender, MouseEventArgs e) {
            if ((stateFlags & 2) != 0) {
                this.CloseDropDown(true, true);
            }
        }

        /// <summary>
        /// raiseEvent controls ListHidden and refresh controls owner.UpdateLayout. ResetScrollState
        /// passes false for refresh, and Dispose passes false for both. pendingIndex is cleared
        /// even when no drop-down is open.
        /// </summary>
        private void CloseDropDown(bool raiseEvent, bool refresh) {
            pendingIndex = -1;
            ComboDropDown dropDown = this.DropDown;
            if (dropDown != null) {
                MessageHook hook = Properties.GetObject(ComponentKey.DropDownHook) as MessageHook;
                // The hook callback is detached before DropDown is removed from Properties,
                // because OnHookMouseDown reads DropDown.Handle without a null check.
                hook.RemoveCallback(new MessageHook.MessageCallback(this.OnHookMouseDown));
                hook.Dispose();
                // The drop-down is removed from Properties before Hide, Close and Dispose.
                // DroppedDown is therefore already false in any handler those raise.
                Properties.Remove(ComponentKey.DropDownHook);
                Properties.Remove(ComponentKey.DropDown);
                dropDown.MouseDown -= new MouseEventHandler(this.OnDropDownMouseDown);
                dropDown.MouseUp -= new MouseEventHandler(this.OnDropDownMouseUp);
                dropDown.Hide();
                dropDown.Close();
                dropDown.Dispose();
                // Bit 2 is the press flag that OnDropDownMouseDown sets. Bit 1 is cleared as well,
                // as HandleMouseDown and UpdateHotTracking also do.
                stateFlags &= -3;
                stateFlags &= -2;
                // A running repeat or scroll timer is stopped, so its ticks do not act on a closed
                // list.
                if (RefreshTimer != null && RefreshTimer.Enabled) {
                    RefreshTimer.Enabled = false;
                }
                this.ClearResizeState();
                if (refresh) {
                    owner.UpdateLayout();
                }
                if (raiseEvent) {
                    owner.OnListHidden(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// These two forward the owner's repaint requests to the open drop-down. Nothing happens
        /// while it is closed.
        /// </summary>
        internal void OnPaintBackAdd() {
            ComboDropDown dropDown = this.DropDown;
            if (dropDown != null) {
                dropDown.InvalidateIfNeeded();
            }
        }

        internal void OnPaintWorkArea(Rectangle bounds) {
            ComboDropDown dropDown = this.DropDown;
            if (dropDown != null) {
                dropDown.InvalidateRegion(bounds);
            }
        }

        /// <summary>
        /// Does nothing if a drop-down already exists.
        /// </summary>
        private void ShowDropDown() {
            pendingIndex = -1;
            ComboDropDown dropDown = this.DropDown;
            bool failed = false;
            if (dropDown == null) {
                int row;
                bool changed;
                // Before showing, the current row is set to the selection, or to the first row
                // from FindNthVisibleRow when nothing is selected, and scrolled into view. The
                // change event fires only if the current row changed.
                if (this.GetShownRowCount() > 0) {
                    row = selectedIndex;
                    if (row == -1) {
                        row = this.FindNthVisibleRow(0, 1);
                    }
                    changed = this.SetCurrentRowCore(row);
                    this.ApplyTopRow(this.GetScrollTargetRow(row));
                    if (changed) {
                        owner.ReportChange((ListContentChangedEventArgs)null, ListRowStateChangedFlags.CurrentRow, false, false);
                    }
                }
                // The pop-up is sized from ListBounds.Size, which PerformLayout computed, and
                // placed according to DropDownPosition.
                dropDown = new ComboDropDown(owner, this.DropDownPosition, ListBounds.Size);
                Properties.SetObject(ComponentKey.DropDown, dropDown);
                // The hook watches mouse presses outside the drop-down; OnHookMouseDown decides
                // what each one does.
                MessageHook hook = new MessageHook();
                Properties.SetObject(ComponentKey.DropDownHook, hook);
                dropDown.MouseDown += new MouseEventHandler(this.OnDropDownMouseDown);
                dropDown.MouseUp += new MouseEventHandler(this.OnDropDownMouseUp);
                hook.AddCallback(new MessageHook.MessageCallback(this.OnHookMouseDown));
                // If showing throws, the catch marks the failure and rethrows. The finally then
                // undoes every registration in the same order as CloseDropDown, so DroppedDown
                // reads false again. The exception propagates and ListDropped is not raised.
                try {
                    try {
                        dropDown.ShowWithoutActivation();
                    }
                    catch {
                        failed = true;
                        throw;
                    }
                }
                finally {
                    if (failed) {
                        hook.RemoveCallback(new MessageHook.MessageCallback(this.OnHookMouseDown));
                        hook.Dispose();
                        Properties.Remove(ComponentKey.DropDownHook);
                        Properties.Remove(ComponentKey.DropDown);
                        dropDown.MouseDown -= new MouseEventHandler(this.OnDropDownMouseDown);
                        dropDown.MouseUp -= new MouseEventHandler(this.OnDropDownMouseUp);
                        dropDown.Hide();
                        dropDown.Close();
                        dropDown.Dispose();
                    }
                }
                owner.OnListDropped(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shared by the drop-down button, F4 and Alt+Up/Down. Closing has no conditions; opening
        /// needs CanDropDown.
        /// </summary>
        private void ToggleDropDown() {
            if (this.DroppedDown) {
                this.CloseDropDown(true, true);
                return;
            }
            if (this.CanDropDown()) {
                // Bit 64 of stateFlags makes IsSelectionHighlighted return false. The strip is
                // invalidated and painted synchronously with Update while the bit is set, so the
                // edit area is redrawn without its highlight before the pop-up appears. The
                // finally clears the bit even if painting throws.
                if (owner.IsReadyToPaint()) {
                    stateFlags |= 64;
                    try {
                        owner.Invalidate(comboBounds);
                        owner.Update();
                    }
                    finally {
                        stateFlags &= -65;
                    }
                }
                this.ShowDropDown();
            }
        }

        /// <summary>
        /// Picks the keys this helper takes: Return and Escape without Ctrl while a drop-down is
        /// open, and Ctrl+A without Alt when the style is not DropDownList. HandleKeyUp acts on the
        /// same keys.
        /// </summary>
        internal override bool IsSelectAllKey(Keys keyData) {
            Keys keyCode = keyData & Keys.KeyCode;
            switch (keyCode) {
                case Keys.Return:
                case Keys.Escape:
                    if ((keyData & Keys.Control) == 0 && dropDownStyle != ComboBoxStyle.Simple && this.DroppedDown) {
                        return true;
                    }
                    return false;
                case Keys.A:
                    if ((keyData & (Keys.Control | Keys.Alt)) == Keys.Control && dropDownStyle != ComboBoxStyle.DropDownList) {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// With Alt held, only Alt+Up and Alt+Down count, and only outside Simple. Without Alt,
        /// paging, Home, End and the arrows always count. Delete counts only in DropDownList with
        /// TypeAhead auto-find, and F4 only outside Simple.
        /// </summary>
        internal override bool IsNavigationKey(Keys keyData) {
            Keys keyCode = keyData & Keys.KeyCode;
            if ((keyData & Keys.Alt) != 0) {
                switch (keyCode) {
                    case Keys.Up:
                    case Keys.Down:
                        if (dropDownStyle != ComboBoxStyle.Simple) {
                            return true;
                        }
                        return false;
                    default:
                        return false;
                }
            }
            switch (keyCode) {
                case Keys.Prior:
                case Keys.Next:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                case Keys.Delete:
                    return dropDownStyle == ComboBoxStyle.DropDownList && this.AutoFindMethod == ListAutoFindMethod.TypeAhead;
                case Keys.F4:
                    if (dropDownStyle != ComboBoxStyle.Simple) {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        internal override bool HandleKeyUp(Keys keyData) {
            Keys keyCode = keyData & Keys.KeyCode;
            int index;
            bool changed;
            switch (keyCode) {
                case Keys.Return:
                case Keys.Escape:
                    // Return commits the hovered row, pendingIndex, if there is one and it is not
                    // hidden. Escape skips the commit. Either key closes the drop-down and is
                    // consumed.
                    index = pendingIndex;
                    if (keyCode == Keys.Return && index != -1 && !this.IsRowHidden(index)) {
                        changed = this.SetCurrentRowCore(index);
                        // When ReadOnly, the row becomes current but the selection stays, and only
                        // the current-row change is reported.
                        if (!this.ReadOnly) {
                            this.ChangeRowSelection(index, false, false, ListUserAction.DialogKey, '\0', keyData, false, changed);
                        }
                        else if (changed) {
                            owner.ReportChange((ListContentChangedEventArgs)null, ListRowStateChangedFlags.CurrentRow, false, false);
                        }
                    }
                    this.CloseDropDown(true, true);
                    return true;
                case Keys.A:
                    editBox.SelectAll();
                    return true;
                default:
                    return false;
            }
        }

        internal override bool HandleNavigationKey(Keys keyData) {
            Keys keyCode = keyData & Keys.KeyCode;
            switch (keyCode) {
                case Keys.Up:
                case Keys.Down:
                    // Plain Up and Down move the selection through the base. With Alt they open or
                    // close the drop-down.
                    if ((keyData & Keys.Alt) == 0) {
                        return base.HandleNavigationKey(keyData);
                    }
                    this.ToggleDropDown();
                    return true;
                case Keys.F4:
                    this.ToggleDropDown();
                    return true;
                // Home, End, Left and Right move rows only in DropDownList. In the other styles
                // false is returned and the key stays unhandled here.
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Right:
                    return dropDownStyle == ComboBoxStyle.DropDownList && base.HandleNavigationKey(keyData);
                case Keys.Prior:
                case Keys.Next:
                    return base.HandleNavigationKey(keyData);
                // In DropDownList, Delete goes to the base; IsNavigationKey admits it there only
                // with TypeAhead. ReadOnly swallows it. Otherwise it is left unhandled unless
                // LimitToList takes it.
                case Keys.Delete:
                    if (dropDownStyle == ComboBoxStyle.DropDownList) {
                        return base.HandleNavigationKey(keyData);
                    }
                    if (this.ReadOnly) {
                        return true;
                    }
                    // Under LimitToList, Delete goes through DeleteText so the result must
                    // still match a row.
                    if (this.LimitToList && this.DeleteText(false, ListUserAction.KeyDown, '\0', keyData)) {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        internal override void HandleKeyPress(KeyPressEventArgs e) {
            Keys modifiers = Control.ModifierKeys;
            // Characters typed with Ctrl or Alt held, and Return and Escape, are left unhandled
            // here.
            if ((modifiers & (Keys.Control | Keys.Alt)) != 0) {
                return;
            }
            char keyChar = e.KeyChar;
            Keys key = (Keys)keyChar;
            if (key == Keys.Return || key == Keys.Escape) {
                return;
            }
            // DropDownList has no edit box, so every other character is consumed and passed to the
            // base SearchByKey for row search.
            if (dropDownStyle == ComboBoxStyle.DropDownList) {
                e.Handled = true;
                base.SearchByKey(keyChar, modifiers);
                return;
            }
            // ReadOnly swallows the character, so the edit box text cannot change.
            if (this.ReadOnly) {
                e.Handled = true;
                return;
            }
            // Backspace is handled here only under LimitToList. Otherwise it edits the
            // text normally.
            if (key == Keys.Back) {
                if (this.LimitToList && this.DeleteText(true, ListUserAction.EditText, keyChar, modifiers)) {
                    e.Handled = true;
                    return;
                }
            }
            else if (this.AutoFindMethod == ListAutoFindMethod.TypeAhead) {
                // Other characters go to completion only in TypeAhead mode. Otherwise the edit box
                // inserts them, and ComboEditBox.OnTextChanged checks the result.
                this.AutoCompleteKeyPress(e, keyChar, modifiers);
            }
        }

        /// <summary>
        /// These OnXxxUIParent methods copy owner property changes onto the edit box or the open
        /// drop-down, and each does nothing when its target is absent.
        /// </summary>
        internal void OnBackColorChangedUIParent() {
            if (editBox != null) {
                editBox.BackColor = owner.BackColor;
            }
        }

        internal void OnContextMenuChangedUIParent() {
            ComboDropDown dropDown = this.DropDown;
            if (dropDown != null) {
                dropDown.SyncContextMenu();
            }
        }

        internal void OnContextMenuStripChangedUIParent() {
            ComboDropDown dropDown = this.DropDown;
            if (dropDown != null) {
                dropDown.SyncContextMenuStrip();
            }
        }

        internal void OnEnabledChangedUIParent() {
            if (!owner.Enabled) {
                this.CloseDropDown(true, true);
            }
        }

        /// <summary>
        /// This goes through EditState, so a snapshot also keeps the new colour for the next edit
        /// box.
        /// </summary>
        internal void OnForeColorChangedUIParent() {
            this.EditState.ForeColor = owner.ForeColor;
        }

        /// <summary>
        /// Closes the drop-down, with ListHidden and a relayout, after the base has released its
        /// own state.
        /// </summary>
        internal override void ReleaseTransientState() {
            base.ReleaseTransientState();
            this.CloseDropDown(true, true);
        }

        internal override void HandleMouseDown(MouseEventArgs e) {
            // Bit 1 of stateFlags is cleared at every press. CloseDropDown, ResetScrollState and
            // UpdateHotTracking clear it too.
            stateFlags &= -2;
            if (e.Button != MouseButtons.Left) {
                return;
            }
            // A left press focuses the edit box when one exists, otherwise the owner, so keyboard
            // input follows the click.
            if (editBox != null) {
                if (!editBox.Focused) {
                    editBox.Focus();
                }
            }
            else if (!owner.Focused) {
                owner.Focus();
            }
            // SortOrder.Second makes UpdateHotTracking record the hit under the mouse as
            // CurrentHitTest, the pressed element that is used below and in painting.
            this.UpdateHotTracking(SortOrder.Second);
            if (CurrentHitTest.Region == ListRegion.Combo) {
                bool repeat = false;
                int interval = 0;
                switch (CurrentHitTest.Element) {
                    case ListElement.DropDownButton:
                        this.ToggleDropDown();
                        break;
                    case ListElement.DownButton:
                        this.PressDownButton(ref repeat, ref interval);
                        break;
                    // In DropDownList the whole edit area acts like the drop-down button. In the
                    // other styles a press there is left to the edit box.
                    case ListElement.EditContent:
                    case ListElement.EditText:
                        if (dropDownStyle == ComboBoxStyle.DropDownList) {
                            this.ToggleDropDown();
                        }
                        break;
                    case ListElement.UpButton:
                        this.PressUpButton(ref repeat, ref interval);
                        break;
                    case ListElement.EditImage:
                        break;
                }
                // The repeat timer is created once and reused, and is stopped in CloseDropDown,
                // UpdateHotTracking and ResetScrollState.
                if (repeat) {
                    if (RefreshTimer == null) {
                        RefreshTimer = new Timer();
                        RefreshTimer.Tick += new EventHandler(this.OnScrollTimerTick);
                    }
                    // A fresh press gets 500 from PressDownButton or PressUpButton, so the first
                    // repeat comes after 500 ms. Each tick after that sets 50 ms until the end of
                    // the list is reached.
                    RefreshTimer.Interval = interval;
                    RefreshTimer.Enabled = true;
                    return;
                }
            }
            else if (CurrentHitTest.IsValid()) {
                // Presses off the strip, such as on list rows in Simple, go to
                // HandleMousePressRegion when the hit is valid.
                this.HandleMousePressRegion(e);
            }
        }

        /// <summary>
        /// Moves the selection one unfiltered row down in display order and drives the auto-repeat.
        /// interval is 0 for a mouse press and -1 for a timer tick. A press arms a 500 ms repeat
        /// while rows remain below. A tick shortens the timer to 50 ms, or stops it once the new
        /// row is the last unfiltered one.
        /// </summary>
        private void PressDownButton(ref bool repeat, ref int interval) {
            if (rowCount == 0 || this.ReadOnly) {
                return;
            }
            int row = selectedIndex;
            if (row == -1) {
                // With no selection the search starts at row 0 and takes the first unfiltered row.
                // Otherwise it asks for the second unfiltered row from the selected one, which
                // steps past the selection.
                row = ActiveFilters.FindNthClear(0, 1, displayOrder);
            }
            else {
                row = ActiveFilters.FindNthClear(row, 2, displayOrder);
            }
            if (row != -1) {
                // last is the final unfiltered row, found by searching backward from rowCount - 1.
                // Example: 5 rows, none filtered, selection 2. row becomes 3 and last is 4; since
                // 3 < 4 a press arms the timer. The next tick selects 4, and because 4 is not
                // below 4 it stops the timer.
                int last = ActiveFilters.FindNthClearBackward(checked(rowCount - 1), 1, displayOrder);
                if (interval == -1) {
                    if (row < last) {
                        RefreshTimer.Interval = 50;
                    }
                    else {
                        RefreshTimer.Enabled = false;
                    }
                }
                else if (row < last) {
                    repeat = true;
                    interval = 500;
                }
                base.SelectRowFromUser(row, ListUserAction.Mouse);
            }
        }

        /// <summary>
        /// Mirror of PressDownButton toward the top. It steps backward from the selection and stops
        /// repeating at the first unfiltered row; with no selection it still picks the first
        /// unfiltered row.
        /// </summary>
        private void PressUpButton(ref bool repeat, ref int interval) {
            if (rowCount == 0 || this.ReadOnly) {
                return;
            }
            int row = selectedIndex;
            if (row == -1) {
                row = ActiveFilters.FindNthClear(0, 1, displayOrder);
            }
            else {
                row = ActiveFilters.FindNthClearBackward(row, 2, displayOrder);
            }
            if (row != -1) {
                int first = ActiveFilters.FindNthClear(0, 1, displayOrder);
                if (interval == -1) {
                    if (row > first) {
                        RefreshTimer.Interval = 50;
                    }
                    else {
                        RefreshTimer.Enabled = false;
                    }
                }
                else if (row > first) {
                    repeat = true;
                    interval = 500;
                }
                base.SelectRowFromUser(row, ListUserAction.Mouse);
            }
        }

        internal override void OnMouseWheelScroll(MouseEventArgs e) {
            // In Simple, or while the drop-down is open, the wheel scrolls the list through the
            // base.
            if (dropDownStyle == ComboBoxStyle.Simple || this.DroppedDown) {
                base.OnMouseWheelScroll(e);
                return;
            }
            // With the drop-down closed, the wheel moves the selection one unfiltered row at a
            // time, unless ReadOnly or empty. A negative Delta, the wheel turned toward the user,
            // moves down. With no selection any turn picks the first unfiltered row. Example:
            // selection 4 of 10 and Delta -120 select the first unfiltered row from 5 on.
            if (rowCount > 0 && !this.ReadOnly) {
                if (selectedIndex == -1 || selectedIndex < checked(rowCount - 1) && e.Delta < 0) {
                    int next = ActiveFilters.FindNthClear(checked(selectedIndex + 1), 1, displayOrder);
                    if (next != -1 && next != selectedIndex) {
                        // Each step first raises the cancellable SelectedIndexChanging, and the
                        // selection stays when a handler cancels.
                        ListSelectedIndexChangingEventArgs args = new ListSelectedIndexChangingEventArgs(next, selectedIndex, ListUserAction.MouseWheel, '\0', Keys.None);
                        owner.OnSelectedIndexChanging(args);
                        if (!args.Cancel) {
                            base.SelectRowFromUser(next, ListUserAction.MouseWheel);
                            return;
                        }
                    }
                }
                else if (selectedIndex > 0 && e.Delta > 0) {
                    int previous = ActiveFilters.FindNthClearBackward(checked(selectedIndex - 1), 1, displayOrder);
                    if (previous != -1 && previous != selectedIndex) {
                        ListSelectedIndexChangingEventArgs args = new ListSelectedIndexChangingEventArgs(previous, selectedIndex, ListUserAction.MouseWheel, '\0', Keys.None);
                        owner.OnSelectedIndexChanging(args);
                        if (!args.Cancel) {
                            base.SelectRowFromUser(previous, ListUserAction.MouseWheel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only Simple paints the background image on the owner.
        /// </summary>
        internal override void PaintBackground(PaintEventArgs e) {
            if (dropDownStyle == ComboBoxStyle.Simple) {
                this.PaintBackgroundImage(e);
            }
        }

        /// <summary>
        /// The combo strip is painted in every style. List rows are painted on the owner only in
        /// Simple, where they sit below the strip.
        /// </summary>
        internal override void PaintListRows(PaintEventArgs e) {
            this.PaintComboArea(e);
            if (dropDownStyle == ComboBoxStyle.Simple) {
                this.PaintRowsArea(e);
            }
        }

        internal void OnReadOnlyChangedUIParent() {
            if (editBox != null) {
                editBox.ReadOnly = this.ReadOnly;
            }
        }

        /// <summary>
        /// The edit box is hidden, shown again only when the last layout gave it a text area, and
        /// refocused if the owner has focus.
        /// </summary>
        internal void OnRightToLeftChangedUIParent() {
            if (editBox != null) {
                editBox.Visible = false;
                if (editTextBounds.Width > 0) {
                    editBox.Visible = true;
                    if (owner.Focused) {
                        editBox.Focus();
                    }
                }
            }
        }

        internal void OnVisibleChangedUIParent() {
            if (!owner.Visible) {
                this.CloseDropDown(true, true);
            }
        }

        internal override void HandleContextMenu(ref Message m) {
            int lParam = (int)m.LParam;
            bool fromKeyboard;
            ListHitTest hitTest;
            Point point;
            ShowListContextMenuEventArgs args;
            // An lParam of -1 marks a keyboard-invoked menu. It opens at the centre of the owner
            // with no hit-test information.
            if (lParam == -1) {
                fromKeyboard = true;
                point = new Point(owner.Width / 2, owner.Height / 2);
                hitTest = new ListHitTest(ListRegion.None);
                args = new ShowListContextMenuEventArgs(owner, hitTest, fromKeyboard, owner.ContextMenu, owner.ContextMenuStrip);
            }
            else {
                // Otherwise lParam holds screen coordinates as two signed 16-bit halves, so points
                // left of or above the primary monitor come out negative. Example: y -10 arrives
                // as high half 0xFFF6, and the short cast turns it back into -10.
                point = new Point(unchecked((short)(lParam & 65535)), unchecked((short)(lParam >> 16 & 65535)));
                hitTest = this.HitTestAtPoint(point);
                fromKeyboard = false;
                switch (hitTest.Region) {
                    case ListRegion.GroupHeaderRow:
                    case ListRegion.HeaderRow:
                    case ListRegion.HScroll:
                    case ListRegion.ListRows:
                    case ListRegion.VScroll:
                        args = new ShowListContextMenuEventArgs(owner, hitTest, fromKeyboard, owner.ContextMenu, owner.ContextMenuStrip);
                        break;
                    // On the strip only the text area has a menu, the edit menus from EditState.
                    // Presses on the buttons, the image or the border show none.
                    case ListRegion.Combo:
                        if (hitTest.Element != ListElement.EditText) {
                            return;
                        }
                        IEditState editState = this.EditState;
                        args = new ShowListContextMenuEventArgs(owner, hitTest, fromKeyboard, editState.ContextMenu, editState.ContextMenuStrip);
                        break;
                    default:
                        return;
                }
                // The point becomes client-relative only after the hit test, which takes screen
                // coordinates.
                point = owner.PointToClient(point);
            }
            // OnShowContextMenu runs first and may cancel the menu.
            owner.OnShowContextMenu(args);
            if (!args.Cancel) {
                args.ShowMenu(point);
            }
        }

        /// <summary>
        /// Same step as PressDownButton without the repeat timer, with the caller's action passed
        /// to SelectRowFromUser. ClickUpButton is its upward mirror.
        /// </summary>
        internal void ClickDownButton(ListUserAction action) {
            if (rowCount == 0 || this.ReadOnly) {
                return;
            }
            int row = selectedIndex;
            if (row == -1) {
                row = ActiveFilters.FindNthClear(0, 1, displayOrder);
            }
            else {
                row = ActiveFilters.FindNthClear(row, 2, displayOrder);
            }
            if (row != -1) {
                base.SelectRowFromUser(row, action);
            }
        }

        internal void ClickUpButton(ListUserAction action) {
            if (rowCount == 0 || this.ReadOnly) {
                return;
            }
            int row = selectedIndex;
            if (row == -1) {
                row = ActiveFilters.FindNthClear(0, 1, displayOrder);
            }
            else {
                row = ActiveFilters.FindNthClearBackward(row, 2, displayOrder);
            }
            if (row != -1) {
                base.SelectRowFromUser(row, action);
            }
        }

        /// <summary>
        /// Skipped while bit 512 of stateFlags is set, when the strip is empty, or when the clip
        /// misses it. The paint manager's cached resources are released even if painting throws.
        /// </summary>
        private void PaintComboArea(PaintEventArgs e) {
            if ((stateFlags & 512) == 0) {
                Rectangle clip;
                Rectangle bounds = comboBounds;
                if (bounds.Width > 0 && bounds.Height > 0) {
                    clip = e.ClipRectangle;
                    if (clip.IntersectsWith(bounds)) {
                        Graphics graphics = e.Graphics;
                        PaintManager paintManager = this.CreatePaintManager();
                        try {
                            this.PaintCombo(graphics, paintManager, ref clip, ref bounds);
                        }
                        finally {
                            paintManager.ReleaseCachedResources();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints the strip in layers: background and border over the whole strip, then the edit
        /// image, then the edit content in DropDownList or design mode, then the drop-down or
        /// up/down buttons. bounds is reused for each element. state is Disabled exactly when the
        /// paint manager reports Disabled. Otherwise an element is Pressed when it is both the hot
        /// element and the pressed CurrentHitTest, Hot when it is only hot, and Normal otherwise.
        /// </summary>
        private void PaintCombo(Graphics graphics, PaintManager paintManager, ref Rectangle clip, ref Rectangle bounds) {
            paintManager.FillBackground(graphics, ref bounds, paintManager.controlBackColor, false);
            BorderStyle borderStyle = owner.BorderStyle;
            if (borderStyle != BorderStyle.None) {
                paintManager.DispatchDrawBorder(new DrawBorderArgs(paintManager, graphics, bounds, borderStyle), false);
            }
            ListHitTest hot = HitTest;
            ElementState state = ElementState.Normal;
            bool designMode = owner.IsDesignMode();
            if (paintManager.elementStateValue == ElementState.Disabled) {
                state = ElementState.Disabled;
            }
            bounds = editImageBounds;
            if (bounds.Width > 0 && clip.IntersectsWith(bounds)) {
                if (!designMode && state != ElementState.Disabled) {
                    if (hot.Element == ListElement.EditImage && hot == CurrentHitTest) {
                        state = ElementState.Pressed;
                    }
                    else if (hot.Element == ListElement.EditImage) {
                        state = ElementState.Hot;
                    }
                    else {
                        state = ElementState.Normal;
                    }
                }
                paintManager.DispatchDrawComboEditImage(new DrawImageArgs(paintManager, graphics, bounds, state, this.EditImage, ImageRenderMethod.MiddleCenterBestFit));
            }
            // In DropDown and Simple outside design mode the live edit box shows the text over the
            // text area, so only DropDownList and design mode draw it here.
            if (dropDownStyle == ComboBoxStyle.DropDownList || owner.IsDesignMode()) {
                bounds = editContentBounds;
                if (bounds.Width > 0 && clip.IntersectsWith(bounds)) {
                    IEditState editState = this.EditState;
                    bool cueVisible = false;
                    bool highlighted = false;
                    Color textColor;
                    Color backColor = Color.Empty;
                    string text;
                    // Design mode shows the control's Name in the normal colour instead of a
                    // value.
                    if (designMode) {
                        textColor = editState.ForeColor;
                        text = owner.Name;
                    }
                    else {
                        cueVisible = this.IsCueTextVisible();
                        highlighted = this.IsSelectionHighlighted();
                        if (paintManager.elementStateValue == ElementState.Disabled) {
                            state = ElementState.Disabled;
                        }
                        else if ((hot.Element == ListElement.EditContent || hot.Element == ListElement.EditText) && hot == CurrentHitTest) {
                            state = ElementState.Pressed;
                        }
                        else if (hot.Element == ListElement.EditContent || hot.Element == ListElement.EditText) {
                            state = ElementState.Hot;
                        }
                        else {
                            state = ElementState.Normal;
                        }
                        // While the placeholder shows, the placeholder (IEditState.CueText) is drawn
                        // in the cue colour. Otherwise the value text (IEditState.ValueText) is
                        // drawn.
                        if (cueVisible) {
                            textColor = editState.CueTextColor;
                            text = editState.CueText;
                        }
                        else {
                            if (highlighted) {
                                textColor = this.EditHighlightForeColor;
                                backColor = this.EditHighlightBackColor;
                            }
                            else {
                                textColor = editState.ForeColor;
                            }
                            text = editState.ValueText;
                        }
                    }
                    // Disabled text is always drawn in SystemColors.GrayText, overriding the cue,
                    // highlight and normal colours.
                    TextStyle textStyle = new TextStyle(paintManager.Font, textColor, TextFormatSpec.WordBreakTextFormat, TextRenderMethod.Default);
                    if (state == ElementState.Disabled) {
                        textStyle.TextColor = SystemColors.GrayText;
                    }
                    int matchLength = -1;
                    AutoFindIndicator indicator = AutoFindIndicator.None;
                    int findRow, prefixLength;
                    // The indicator shows only while the row recorded under TypeAheadRow is still
                    // the selected row, so a selection changed in any other way drops it.
                    if (!designMode && paintManager.focusedValue && text != null && this.AutoFindMethod == ListAutoFindMethod.TypeAhead) {
                        findRow = Properties.GetInt(ComponentKey.TypeAheadRow, -1);
                        if (findRow >= 0 && findRow < rowCount && findRow == selectedIndex) {
                            prefixLength = 0;
                            if (this.MatchPrefix(text, ref prefixLength)) {
                                indicator = this.AutoFindIndicator;
                                matchLength = checked(prefixLength - 1);
                            }
                        }
                    }
                    Rectangle textBounds = editTextBounds;
                    // Unless compatible text rendering is on, the text rectangle loses 2 pixels on
                    // each side horizontally.
                    if (!paintManager.useCompatibleTextRenderingValue) {
                        textBounds.Inflate(-2, 0);
                    }
                    DrawComboEditEventArgs drawArgs = new DrawComboEditEventArgs(paintManager, graphics, textStyle, bounds, textBounds, cueVisible, this.GetGroupHeaderHeight(), highlighted, backColor, state, text, indicator, matchLength);
                    // With OwnerDraw set, the owner's DrawComboEdit handler runs first, and the
                    // default drawing runs only if it leaves Handled false.
                    if (this.OwnerDraw) {
                        owner.OnDrawComboEdit(drawArgs);
                        if (!drawArgs.Handled) {
                            drawArgs.Draw();
                        }
                    }
                    else {
                        drawArgs.Draw();
                    }
                }
            }
            bounds = dropDownButtonBounds;
            if (bounds.Width > 0) {
                ElementState upState = ElementState.Normal;
                // With UpDown on, one call paints both halves when the clip touches either half,
                // and the method returns. Otherwise only the drop-down button is painted, and
                // upState serves as its state.
                if (this.UpDown) {
                    if (clip.IntersectsWith(bounds) || clip.IntersectsWith(downButtonBounds)) {
                        ElementState downState = ElementState.Normal;
                        if (!designMode && state != ElementState.Disabled) {
                            if (hot.Element == ListElement.UpButton && hot == CurrentHitTest) {
                                upState = ElementState.Pressed;
                            }
                            else if (hot.Element == ListElement.UpButton) {
                                upState = ElementState.Hot;
                            }
                            else {
                                upState = ElementState.Normal;
                            }
                            if (hot.Element == ListElement.DownButton && hot == CurrentHitTest) {
                                downState = ElementState.Pressed;
                            }
                            else if (hot.Element == ListElement.DownButton) {
                                downState = ElementState.Hot;
                            }
                            else {
                                downState = ElementState.Normal;
                            }
                        }
                        paintManager.DispatchDrawUpDownButton(new DrawUpDownButtonArgs(paintManager, graphics, bounds, downButtonBounds, upState, downState), false);
                        return;
                    }
                }
                else if (clip.IntersectsWith(bounds)) {
                    if (!designMode && state != ElementState.Disabled) {
                        if (hot.Element == ListElement.DropDownButton && hot == CurrentHitTest) {
                            upState = ElementState.Pressed;
                        }
                        else if (hot.Element == ListElement.DropDownButton) {
                            upState = ElementState.Hot;
                        }
                        else {
                            upState = ElementState.Normal;
                        }
                    }
                    paintManager.DispatchDrawDropDownButton(new DrawElementArgs(paintManager, graphics, bounds, upState), false);
                }
            }
        }

        /// <summary>
        /// The placeholder shows only in DropDownList outside design mode, while the owner is
        /// unfocused and ArgumentGuard.HasText(value text) is false.
        /// </summary>
        private bool IsCueTextVisible() {
            if (dropDownStyle != ComboBoxStyle.DropDownList || owner.IsDesignMode() || ArgumentGuard.HasText(this.EditState.ValueText) || owner.Focused) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The DropDownList value is drawn highlighted only while the owner has focus and the
        /// drop-down is closed, outside design mode, and while ToggleDropDown has not set bit 64.
        /// </summary>
        private bool IsSelectionHighlighted() {
            if ((stateFlags & 64) != 0 || dropDownStyle != ComboBoxStyle.DropDownList || owner.IsDesignMode() || !owner.Focused || this.DroppedDown) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears press and timer state and closes the drop-down with ListHidden but without a
        /// relayout. It then empties the value text and calls ClearNativeState on the edit box
        /// before the base reset.
        /// </summary>
        protected override void ResetScrollState() {
            stateFlags &= -2;
            if (RefreshTimer != null && RefreshTimer.Enabled) {
                RefreshTimer.Enabled = false;
            }
            this.CloseDropDown(true, false);
            this.EditState.ValueText = null;
            if (editBox != null) {
                editBox.ClearNativeState();
            }
            base.ResetScrollState();
        }

        /// <summary>
        /// Bits 128 and 256 of stateFlags are cleared on every call.
        /// </summary>
        internal override void ResetLayout() {
            stateFlags &= -385;
            // Bounds are cleared only after a layout has completed. Bit 32 is set at the end of
            // PerformLayout.
            if ((stateFlags & 32) != 0) {
                base.ResetLayout();
                dropDownButtonBounds = Rectangle.Empty;
                downButtonBounds = Rectangle.Empty;
                editContentBounds = Rectangle.Empty;
                clientBounds = Rectangle.Empty;
                dropDownButtonLocation = DropDownButtonLocation.Default;
                comboBounds = Rectangle.Empty;
                editImageBounds = Rectangle.Empty;
                editTextBounds = Rectangle.Empty;
            }
        }

        internal Rectangle DownButtonBounds {
            get {
                return downButtonBounds;
            }
        }

        internal Rectangle DropDownButtonBounds {
            get {
                return dropDownButtonBounds;
            }
        }

        internal Rectangle EditTextBounds {
            get {
                return editTextBounds;
            }
        }

        /// <summary>
        /// The same rectangle as DropDownButtonBounds, because with UpDown on PerformLayout stores
        /// the up half there.
        /// </summary>
        internal Rectangle UpButtonBounds {
            get {
                return dropDownButtonBounds;
            }
        }

        internal Rectangle UpDownBounds {
            get {
                return Rectangle.Union(dropDownButtonBounds, downButtonBounds);
            }
        }

        /// <summary>
        /// Computes the list size, the control height and every strip rectangle. It then creates,
        /// moves or removes the edit box and repositions an open drop-down.
        /// </summary>
        internal override void PerformLayout() {
            // Nothing is laid out while IsHeaderVisible is true or while a layout is already
            // running; bit 4096 marks a running layout, because setting owner.Height and adding or
            // removing the edit box may start layout again.
            if (this.IsHeaderVisible() || (stateFlags & 4096) != 0) {
                return;
            }
            stateFlags |= 4096;
            try {
                this.MeasureLayout();
                // oldWidth lets DropDownWidthChanged be raised at the end only when the width
                // really changed.
                int oldWidth = dropDownWidth;
                // The BorderStyle value is used as the border thickness in pixels: 0 for None, 1
                // for FixedSingle, 2 for Fixed3D.
                int border = (int)owner.BorderStyle;
                bool autoSize;
                bool fixedWidth = false;
                Size listSize;
                ListDropDownAutoResizeMethod resizeMethod = this.DropDownAutoResizeMethod;
                ComboBoxStyle style = dropDownStyle;
                int listRows;
                int minWidth = -1;
                int listTop;
                // editHeight is the height of the strip. In the drop styles it is also the height
                // of the whole control.
                int editHeight = owner.GetDefaultHeight();
                clientBounds = owner.ClientRectangle;
                int index;
                // None keeps the width set through DropDownWidth, and Control uses the client width.
                // Otherwise the width is the sum of the column widths that are not -1, plus 2.
                // With no such column it falls back to the client width.
                if (resizeMethod == ListDropDownAutoResizeMethod.None) {
                    autoSize = false;
                }
                else if (resizeMethod == ListDropDownAutoResizeMethod.Control) {
                    autoSize = false;
                    dropDownWidth = clientBounds.Width;
                }
                else {
                    // autoSize is passed to ApplyBounds and is on only outside Simple; afterwards
                    // the drop-down width is read back from ListBounds. Example: column widths 80,
                    // -1 and 60 give 80 + 60 + 2 = 142.
                    autoSize = style != ComboBoxStyle.Simple;
                    dropDownWidth = 0;
                    for (index = 0; index < columnCollection.count; index++) {
                        if (ColumnWidths[index] != -1) {
                            dropDownWidth += ColumnWidths[index];
                        }
                    }
                    if (dropDownWidth == 0) {
                        dropDownWidth = clientBounds.Width;
                    }
                    else {
                        dropDownWidth = checked(dropDownWidth + 2);
                        if ((int)resizeMethod == 0) {
                            minWidth = clientBounds.Width;
                        }
                    }
                }
                // Simple fixes the list width only when a filter is enabled and the owner is not
                // docked Left, Right or Fill. Its list fills the client area under the edit row,
                // never less than 0 high; a client height of 150 with editHeight 21 gives a list
                // 129 high at top 21.
                if (style == ComboBoxStyle.Simple) {
                    if (this.GetFilterEnabled()) {
                        switch (owner.Dock) {
                            case DockStyle.Left:
                            case DockStyle.Right:
                            case DockStyle.Fill:
                                break;
                            default:
                                fixedWidth = true;
                                break;
                        }
                    }
                    listSize = new Size(clientBounds.Width, Math.Max(checked(clientBounds.Height - editHeight), 0));
                    listTop = editHeight;
                    listRows = this.GetListRows();
                }
                else {
                    fixedWidth = true;
                    listSize = new Size(dropDownWidth, 0);
                    listTop = 0;
                    listRows = ArgumentGuard.Clamp(1, this.GetListRows(), this.GetShownRowCount());
                }
                this.ApplyBounds(listSize, autoSize, fixedWidth, listRows, minWidth, listTop);
                if (autoSize) {
                    dropDownWidth = ListBounds.Width;
                }
                // The owner is resized to fit the layout: list plus edit row in Simple, the edit
                // row alone otherwise. clientBounds is read again because ClientRectangle changes
                // with Height.
                if (style == ComboBoxStyle.Simple) {
                    if (clientBounds.Height != checked(ListBounds.Height + editHeight)) {
                        owner.Height = checked(ListBounds.Height + editHeight);
                        clientBounds = owner.ClientRectangle;
                    }
                }
                else if (clientBounds.Height != editHeight) {
                    owner.Height = editHeight;
                    clientBounds = owner.ClientRectangle;
                }
                Rectangle buttonBounds = Rectangle.Empty;
                Rectangle downBounds = Rectangle.Empty;
                Rectangle contentBounds = Rectangle.Empty;
                Rectangle combo = new Rectangle(0, 0, clientBounds.Width, editHeight);
                Rectangle imageBounds = Rectangle.Empty;
                Rectangle textBounds = Rectangle.Empty;
                int available = combo.Width;
                ThemeManager themeManager;
                int scrollBarWidth;
                Rectangle button;
                int half;
                // A zero-width strip lays out nothing, and every rectangle stays empty.
                if (available != 0) {
                    if (style == ComboBoxStyle.Simple) {
                        // Simple has no button, so only the two border widths are taken from the
                        // available width, capped at the width itself.
                        available = checked(available - Math.Min(available, border * 2));
                    }
                    else {
                        // The button is as wide as a vertical scroll bar, narrower if the strip
                        // leaves less room, and sits inside the right border. Example: width 100,
                        // border 1, height 21, scroll bar 17 place the button at x 82, y 1, 17 by
                        // 19, and available becomes 100 - 1 - 18 = 81.
                        themeManager = owner.GetThemeManager();
                        scrollBarWidth = themeManager.VerticalScrollBarWidth;
                        button = Rectangle.Empty;
                        button.Width = Math.Min(Math.Max(0, checked(available - border * 2)), scrollBarWidth);
                        button.X = checked(combo.Right - border - button.Width);
                        button.Height = checked(combo.Height - border * 2);
                        button.Y = checked(button.Y + border);
                        if (border > 0) {
                            // AlignEdge moves the button onto the right border and grows it by the
                            // border above and below. InflateFixed3D, used only with a Fixed3D
                            // border, does the same by 1 pixel. Example: width 100, border 2,
                            // height 21, scroll bar 17 under AlignEdge move x from 81 to 83 and
                            // make the button 17 by 21 at y 0.
                            dropDownButtonLocation = themeManager.DropDownButtonLocation;
                            if (dropDownButtonLocation == DropDownButtonLocation.AlignEdge) {
                                // A button squeezed below the scroll bar width is widened to at
                                // most the available width and aligned with the outer edge
                                // instead.
                                if (button.Width < scrollBarWidth) {
                                    button.Width = Math.Min(available, scrollBarWidth);
                                    button.X = checked(combo.Right - button.Width);
                                }
                                else {
                                    button.X = checked(button.X + border);
                                }
                                button.Inflate(0, border);
                            }
                            else if (dropDownButtonLocation == DropDownButtonLocation.InflateFixed3D && owner.BorderStyle == BorderStyle.Fixed3D) {
                                if (button.Width < scrollBarWidth) {
                                    button.Width = Math.Min(Math.Max(0, checked(available - 2)), scrollBarWidth);
                                    button.X = checked(combo.Right - 1 - button.Width);
                                }
                                else {
                                    button.X = checked(button.X + 1);
                                }
                                button.Inflate(0, 1);
                            }
                        }
                        // A button squeezed to zero width leaves no room for the edit area either.
                        if (button.Width <= 0) {
                            available = 0;
                        }
                        else {
                            if (this.UpDown) {
                                half = button.Height / 2;
                                // When UpDown is true the button splits into an up half and a down
                                // half. With an odd height such as 19, half is 9 and the middle
                                // pixel row belongs to neither half.
                                buttonBounds = Rectangle.FromLTRB(button.X, button.Y, button.Right, checked(button.Y + half));
                                downBounds = Rectangle.FromLTRB(button.X, checked(button.Bottom - half), button.Right, button.Bottom);
                            }
                            else {
                                buttonBounds = button;
                            }
                            // Everything from the button's left edge rightward, plus the left
                            // border, is taken from the available width.
                            available = Math.Max(0, checked(available - border - (combo.Width - button.X)));
                        }
                    }
                }
                // The image sits 2 pixels inside the left border and is centred vertically. It is
                // no larger than its own size, than the strip height inside the borders, or than
                // the available width minus 2, and 4 pixels are reserved around it. Example:
                // available 81, border 1, height 21 and a 16 by 16 image put it at 3, 2 and leave
                // 61.
                Image image = this.EditImage;
                if (image != null) {
                    // With 2 or fewer pixels left, neither image nor text is laid out.
                    if (available <= 2) {
                        available = 0;
                    }
                    else {
                        imageBounds.Width = Math.Min(image.Width, checked(available - 2));
                        imageBounds.Height = Math.Min(image.Height, checked(combo.Height - border * 2));
                        imageBounds.Offset(checked(border + 2), checked((combo.Height - imageBounds.Height) / 2));
                        available = Math.Max(0, checked(available - imageBounds.Width - 4));
                    }
                }
                if (available > 0) {
                    // The content area starts inside the border. With an image it starts 1 pixel
                    // before the image's spacing ends and is 1 pixel wider. Continuing the
                    // examples, without an image content is (1, 1, 81, 19) and text (2, 2, 79,
                    // 17). With the 16-pixel image content is (20, 1, 62, 19) and ends at the
                    // button's x of 82.
                    contentBounds = Rectangle.Inflate(combo, checked(-border), checked(-border));
                    if (imageBounds.Width == 0) {
                        contentBounds.Width = available;
                    }
                    else {
                        contentBounds.X = checked(contentBounds.X + (imageBounds.Width + 4 - 1));
                        contentBounds.Width = checked(available + 1);
                    }
                    // The text area is the content area shrunk by 1 on every side, and widths that
                    // go negative become empty rectangles.
                    textBounds = Rectangle.Inflate(contentBounds, -1, -1);
                    if (contentBounds.Width < 0) {
                        contentBounds = Rectangle.Empty;
                    }
                    if (textBounds.Width < 0) {
                        textBounds = Rectangle.Empty;
                    }
                }
                int left, right;
                // For right-to-left, each non-empty rectangle is mirrored across the client area,
                // which puts the button on the left. comboBounds spans the full width and is left
                // as it is.
                if (this.IsRightToLeft()) {
                    left = clientBounds.X;
                    right = clientBounds.Right;
                    if (buttonBounds.Width > 0) {
                        PaintHelpers.MirrorRectangleInPlace(ref buttonBounds, left, right);
                    }
                    if (downBounds.Width > 0) {
                        PaintHelpers.MirrorRectangleInPlace(ref downBounds, left, right);
                    }
                    if (contentBounds.Width > 0) {
                        PaintHelpers.MirrorRectangleInPlace(ref contentBounds, left, right);
                    }
                    if (imageBounds.Width > 0) {
                        PaintHelpers.MirrorRectangleInPlace(ref imageBounds, left, right);
                    }
                    if (textBounds.Width > 0) {
                        PaintHelpers.MirrorRectangleInPlace(ref textBounds, left, right);
                    }
                }
                dropDownButtonBounds = buttonBounds;
                downButtonBounds = downBounds;
                comboBounds = combo;
                editContentBounds = contentBounds;
                editImageBounds = imageBounds;
                editTextBounds = textBounds;
                // DropDownList and design mode draw the text in PaintCombo, so an existing edit
                // box is replaced by a snapshot of its state. Focus moves to the owner first when
                // the box has it, so focus stays on the combo when the box is removed.
                if (style == ComboBoxStyle.DropDownList || owner.IsDesignMode()) {
                    if (editBox != null) {
                        editStateSnapshot = new EditStateSnapshot(editBox);
                        if (editBox.Focused) {
                            owner.Focus();
                        }
                        owner.SuspendLayoutBase();
                        try {
                            owner.Controls.Remove(editBox);
                        }
                        finally {
                            owner.ResumeLayoutBase();
                        }
                        editBox.Dispose();
                        editBox = null;
                    }
                }
                else {
                    // The other styles need a live edit box. It is created from the snapshot,
                    // which then becomes null, and is added as a child of the owner.
                    if (editBox == null) {
                        editBox = new ComboEditBox(owner, editStateSnapshot);
                        editStateSnapshot = null;
                        owner.SuspendLayoutBase();
                        try {
                            owner.Controls.Add(editBox);
                        }
                        finally {
                            owner.ResumeLayoutBase();
                        }
                    }
                    // The box is placed over the text area and takes focus when the owner has it.
                    // With no text area it is hidden and shrunk to nothing, and focus goes back to
                    // the owner.
                    if (textBounds.Width > 0) {
                        editBox.SetBounds(textBounds.X, textBounds.Y, textBounds.Width, textBounds.Height, BoundsSpecified.All);
                        editBox.Visible = true;
                        if (owner.Focused) {
                            editBox.Focus();
                        }
                    }
                    else {
                        if (editBox.Focused) {
                            owner.Focus();
                        }
                        editBox.Visible = false;
                        editBox.SetBounds(0, 0, 0, 0, BoundsSpecified.All);
                    }
                }
                // An open drop-down is moved to match the new list size and position.
                ComboDropDown dropDown = this.DropDown;
                if (dropDown != null) {
                    dropDown.PositionDropDown(owner, this.DropDownPosition, ListBounds.Size);
                }
                if (dropDownWidth != oldWidth) {
                    owner.OnDropDownWidthChanged(EventArgs.Empty);
                }
                // Bit 4096 is released in the finally even when layout throws, so a failed layout
                // does not block the next one.
                stateFlags |= 32;
            }
            finally {
                stateFlags &= -4097;
            }
        }

        /// <summary>
        /// Both hit tests take screen coordinates. This one needs a completed layout;
        /// HitTestAtPoint needs an owner that can repaint.
        /// </summary>
        internal override ListHitTest HitTestScreenPoint(Point screenPoint) {
            if (!this.IsLaidOut()) {
                return new ListHitTest(ListRegion.None);
            }
            return this.HitTestCore(screenPoint);
        }

        internal override ListHitTest HitTestAtPoint(Point screenPoint) {
            if (!owner.CanRepaint()) {
                return new ListHitTest(ListRegion.None);
            }
            return this.HitTestCore(screenPoint);
        }

        /// <summary>
        /// Hit-tests the current mouse position for UpdateHotTracking.
        /// </summary>
        protected override ListHitTest GetCurrentHitTestInfo() {
            if (!owner.CanRepaint()) {
                return new ListHitTest(ListRegion.None);
            }
            return this.HitTestCore(Control.MousePosition);
        }

        /// <summary>
        /// The list is tested first: on the owner in Simple, and inside the open pop-up in the drop
        /// styles, each in that control's client coordinates. Strip elements follow in a fixed
        /// order, with text before content because the text area lies inside the content area. A
        /// point on the strip but on no element is ComboBorder within the border width from the
        /// edge and ComboUnused elsewhere, or always ComboUnused with no border.
        /// </summary>
        private ListHitTest HitTestCore(Point screenPoint) {
            Point point;
            if (dropDownStyle == ComboBoxStyle.Simple) {
                point = owner.PointToClient(screenPoint);
                if (ListBounds.Contains(point)) {
                    return this.HitTestInternal(point);
                }
            }
            else {
                ComboDropDown dropDown = this.DropDown;
                if (dropDown != null) {
                    point = dropDown.PointToClient(screenPoint);
                    if (ListBounds.Contains(point)) {
                        return this.HitTestInternal(point);
                    }
                }
                point = owner.PointToClient(screenPoint);
            }
            if (dropDownButtonBounds.Contains(point)) {
                // With UpDown on, the rectangle stored as dropDownButtonBounds is the up half.
                if (this.UpDown) {
                    return new ListHitTest(ListRegion.Combo, ListElement.UpButton, dropDownButtonBounds, dropDownButtonBounds);
                }
                return new ListHitTest(ListRegion.Combo, ListElement.DropDownButton, dropDownButtonBounds, dropDownButtonBounds);
            }
            if (downButtonBounds.Contains(point)) {
                return new ListHitTest(ListRegion.Combo, ListElement.DownButton, downButtonBounds, downButtonBounds);
            }
            if (editImageBounds.Contains(point)) {
                return new ListHitTest(ListRegion.Combo, ListElement.EditImage, editImageBounds, editImageBounds);
            }
            if (editTextBounds.Contains(point)) {
                return new ListHitTest(ListRegion.Combo, ListElement.EditText, editTextBounds, editTextBounds);
            }
            if (editContentBounds.Contains(point)) {
                return new ListHitTest(ListRegion.Combo, ListElement.EditContent, editContentBounds, editContentBounds);
            }
            if (comboBounds.Contains(point)) {
                if (owner.BorderStyle == BorderStyle.None) {
                    return new ListHitTest(ListRegion.ComboUnused);
                }
                if (Rectangle.Inflate(comboBounds, checked(-(int)owner.BorderStyle), checked(-(int)owner.BorderStyle)).Contains(point)) {
                    return new ListHitTest(ListRegion.ComboUnused);
                }
                return new ListHitTest(ListRegion.ComboBorder);
            }
            return new ListHitTest(ListRegion.None);
        }

        /// <summary>
        /// While the mouse hovers a row of the open drop-down, that row is reported as focused
        /// instead of the base's focused row.
        /// </summary>
        protected override int GetFocusedRow() {
            if (pendingIndex != -1) {
                return pendingIndex;
            }
            return base.GetFocusedRow();
        }

        /// <summary>
        /// Picks the text source for a row, in this order: the composite source built from
        /// EditFormat when it names only existing columns, then the bound column when a
        /// BindingMember is set, then the column at CurrentIndex. With no rows or no columns it
        /// returns null.
        /// </summary>
        protected override IDumpWriter GetItemEditor(bool uiText) {
            ListColumnCollection columns = columnCollection;
            if (rowCount == 0 || columns.count == 0) {
                return null;
            }
            string format = this.EditFormat;
            int index;
            if (ArgumentGuard.HasText(format)) {
                string pattern = null;
                int[] columnIndexes = null;
                // Bit 16 means ParseFormatString has already run for the current EditFormat, so
                // its results are read back from Properties.
                if ((stateFlags & 16) == 0) {
                    this.ParseFormatString(format, ref pattern, ref columnIndexes);
                }
                else {
                    pattern = Properties.GetObject(ComponentKey.EditFormatPattern) as string;
                    columnIndexes = Properties.GetObject(ComponentKey.EditFormatColumns) as int[];
                }
                // A format without placeholders leaves pattern and columnIndexes null, so the
                // format is ignored and the next source is tried.
                if (pattern != null && columnIndexes != null) {
                    int count = columnIndexes.Length;
                    IDumpWriter[] writers = new IDumpWriter[count];
                    bool valid = true;
                    for (index = 0; index < count; index++) {
                        // Any placeholder that names a column outside 0 to count - 1 discards the
                        // whole format. Example: '{0} ({3})' with three columns fails on 3 and
                        // falls back.
                        if (columnIndexes[index] < 0 || columnIndexes[index] >= columns.count) {
                            valid = false;
                            break;
                        }
                        writers[index] = columns.items[columnIndexes[index]].GetStringSource(uiText);
                    }
                    if (valid) {
                        return new CompositeTextSource(writers, count, pattern, TextRenderMethod.Default);
                    }
                }
            }
            // With a BindingMember set, CurrentIndex is not consulted, even when BoundColumn is
            // null.
            if (ArgumentGuard.HasText(BindingInfo.BindingMember)) {
                if (BoundColumn != null) {
                    return BoundColumn.GetStringSource(uiText);
                }
                return null;
            }
            index = this.CurrentIndex;
            if (index == -1 || index >= columns.count) {
                return null;
            }
            return columns.items[index].GetStringSource(uiText);
        }

        /// <summary>
        /// In DropDownList, content can be edited only while the drop-down is open. The other
        /// styles always allow it.
        /// </summary>
        protected override bool CanEditContent() {
            return dropDownStyle != ComboBoxStyle.DropDownList || this.DroppedDown;
        }

        protected override BorderStyle GetBorderStyle() {
            if (dropDownStyle == ComboBoxStyle.Simple) {
                return owner.BorderStyle;
            }
            return BorderStyle.FixedSingle;
        }

        internal override ScrollMode GetFocusMode() {
            if (owner.Focused) {
                if (dropDownStyle == ComboBoxStyle.DropDownList && this.DroppedDown) {
                    return ScrollMode.Auto;
                }
                return ScrollMode.Always;
            }
            return ScrollMode.Off;
        }

        protected override int GetDefaultIndex() {
            return pendingIndex;
        }

        /// <summary>
        /// The control that shows the rows: the owner in Simple, and the pop-up in the drop styles,
        /// which is null while it is closed.
        /// </summary>
        internal override Control GetHostControl() {
            if (dropDownStyle == ComboBoxStyle.Simple) {
                return owner;
            }
            return this.DropDown;
        }

        /// <summary>
        /// While a stepper half stays pressed, ticks call the same stepping methods with interval
        /// -1, which marks a repeat. Any other pressed element is left to the base timer handling.
        /// </summary>
        protected override void OnScrollTimerTick(object sender, EventArgs e) {
            bool repeat = false;
            int interval = -1;
            switch (CurrentHitTest.Element) {
                case ListElement.DownButton:
                    this.PressDownButton(ref repeat, ref interval);
                    return;
                case ListElement.UpButton:
                    this.PressUpButton(ref repeat, ref interval);
                    return;
                default:
                    base.OnScrollTimerTick(sender, e);
                    return;
            }
        }

        /// <summary>
        /// A new binding member changes which column GetItemEditor reads, so the edit text is
        /// rebuilt before EditMemberChanged is raised.
        /// </summary>
        protected override void OnBindingMemberChanged() {
            this.SyncTextFromSelection();
            owner.OnEditMemberChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The edit text area is repainted along with the items, because its text comes from the
        /// selected item.
        /// </summary>
        internal override void InvalidateItems() {
            if (editTextBounds.Width > 0) {
                owner.InvalidateRegionDirect(editTextBounds);
            }
            base.InvalidateItems();
        }

        /// <summary>
        /// pendingIndex is cleared so that GetFocusedRow, and with it the base focus rectangle,
        /// falls back to the real focused row.
        /// </summary>
        internal override void FocusRectVisible() {
            pendingIndex = -1;
            base.FocusRectVisible();
        }

        /// <summary>
        /// pendingIndex is a display index. It is turned into a data offset through the old layout
        /// and back into a display index through the new one. Example: display row 2 holding data
        /// row 7, which the new order puts at display row 5, moves pendingIndex from 2 to 5.
        /// </summary>
        protected override void OnSelectionChanged(ISpanLayout newLayout, ISpanLayout oldLayout) {
            if (pendingIndex != -1) {
                pendingIndex = ((IOffsetProvider)oldLayout).GetOffset(pendingIndex);
                pendingIndex = newLayout.IndexOf(pendingIndex);
            }
            base.OnSelectionChanged(newLayout, oldLayout);
        }

        /// <summary>
        /// Reversing the order maps index i to rowCount - 1 - i. With 10 rows, 2 becomes 7.
        /// </summary>
        protected override void OnRowsReversed() {
            if (pendingIndex != -1) {
                pendingIndex = checked(rowCount - 1 - pendingIndex);
            }
            base.OnRowsReversed();
        }

        /// <summary>
        /// A pendingIndex at or after index moves up by count. Example: index 3 and count 2 turn 3
        /// into 5 and leave 2 alone.
        /// </summary>
        protected override void OnColumnResized(int index, int count) {
            if (pendingIndex >= index) {
                pendingIndex = checked(pendingIndex + count);
            }
            base.OnColumnResized(index, count);
        }

        /// <summary>
        /// Keeps pendingIndex on the same row when one row moves from oldIndex to newIndex. The
        /// moved row follows the move, and rows between the two positions shift by one the other
        /// way. Example: oldIndex 5 and newIndex 2 turn pending 5 into 2 and pending 3 into 4, and
        /// leave 6 alone.
        /// </summary>
        protected override void OnIndexChanged(int newIndex, int oldIndex) {
            int index = pendingIndex;
            if (index != -1) {
                if (index == oldIndex) {
                    index = newIndex;
                }
                else if (newIndex < oldIndex) {
                    if (index >= newIndex && index < oldIndex) {
                        index = checked(index + 1);
                    }
                }
                else if (index > oldIndex && index <= newIndex) {
                    index = checked(index - 1);
                }
                pendingIndex = index;
            }
            base.OnIndexChanged(newIndex, oldIndex);
        }

        /// <summary>
        /// For a range of count rows starting at start, a pendingIndex inside the range moves to
        /// start and one past it moves down by count. Example: start 4 and count 3 turn 5 into 4
        /// and 9 into 6, and leave 2 alone.
        /// </summary>
        protected override void OnRangeChanged(int start, int count) {
            int index = pendingIndex;
            if (index != -1) {
                if (index >= start && index < checked(start + count)) {
                    index = start;
                }
                else if (index >= checked(start + count)) {
                    index = checked(index - count);
                }
                pendingIndex = index;
            }
            base.OnRangeChanged(start, count);
        }

        /// <summary>
        /// Any user action drops the hovered row, and type-ahead survives only the auto-find key
        /// press that builds it. Bit 8 of stateFlags is held while this helper selects a row to
        /// match typed text. In that case the edit text is not rebuilt from the row, so what the
        /// user typed stays in the box.
        /// </summary>
        internal override void HandleUserAction(ListUserAction action) {
            pendingIndex = -1;
            if (action != ListUserAction.AutoFindKeyPress) {
                this.ClearTypeAhead();
            }
            if ((stateFlags & 8) == 0) {
                this.SyncTextFromSelection();
            }
            base.HandleUserAction(action);
        }

        /// <summary>
        /// A change at or before pendingIndex discards it rather than shifting it.
        /// </summary>
        protected override void OnColumnChanged(int index) {
            if (pendingIndex >= index) {
                pendingIndex = -1;
            }
            base.OnColumnChanged(index);
        }

        protected override bool IsListStyle() {
            return dropDownStyle == ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Routes the tooltip so that only one surface shows it. The edit box shows it when the
        /// mouse is over the text area and a box exists, the owner shows it for the rest of the
        /// strip, and the pop-up shows it for hits in the list. While the pop-up is open the
        /// surface not in use is cleared.
        /// </summary>
        protected override void SetTooltip(string text) {
            ComboDropDown dropDown = this.DropDown;
            if (dropDown == null) {
                if (HitTest.Element == ListElement.EditText && editBox != null) {
                    owner.SetToolTipText(editBox, text);
                    return;
                }
                owner.SetToolTipText(owner, text);
                return;
            }
            switch (HitTest.Region) {
                case ListRegion.None:
                case ListRegion.ComboBorder:
                    dropDown.SetTooltipText(dropDown, null);
                    owner.SetToolTipText(owner, text);
                    return;
                case ListRegion.Combo:
                    dropDown.SetTooltipText(dropDown, null);
                    if (HitTest.Element == ListElement.EditText && editBox != null) {
                        owner.SetToolTipText(editBox, text);
                        return;
                    }
                    owner.SetToolTipText(owner, text);
                    return;
                default:
                    owner.SetToolTipText(owner, null);
                    dropDown.SetTooltipText(dropDown, text);
                    return;
            }
        }

        /// <summary>
        /// True only when there is no EditFormat and the column that supplies the text exists with
        /// ItemIndexes entry 0, or ItemIndexes is null. That column is the bound column when a
        /// BindingMember is set, and the column at CurrentIndex otherwise.
        /// </summary>
        protected override bool IsEditable {
            get {
                if (this.EditFormat == null) {
                    if (ArgumentGuard.HasText(BindingInfo.BindingMember)) {
                        if (BoundColumn != null) {
                            if (ItemIndexes == null || ItemIndexes[BoundColumn.Index] == 0) {
                                return true;
                            }
                        }
                        return false;
                    }
                    int column = this.CurrentIndex;
                    if (column != -1 && column < columnCollection.count) {
                        if (ItemIndexes == null || ItemIndexes[column] == 0) {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Updates the hover state HitTest and the pressed state CurrentHitTest and repaints what
        /// changed. order picks the mode: Fifth and First go straight to the base, None updates
        /// hover, Second records a press, Third repaints the whole control, and Fourth repaints
        /// only the old and new hot rectangles.
        /// </summary>
        internal override void UpdateHotTracking(SortOrder order) {
            if (order == SortOrder.Fifth || order == SortOrder.First) {
                base.UpdateHotTracking(order);
                return;
            }
            ListHitTest previous = HitTest;
            ListHitTest current = this.GetCurrentHitTestInfo();
            bool changed = false;
            bool focusEnabled = this.FocusRectEnabled();
            bool oldNone = false;
            bool newNone = false;
            bool oldItem = false;
            bool newItem = false;
            bool oldRow = false;
            bool newRow = false;
            // While the drop-down is open and nothing is pressed, hovering a list row moves
            // pendingIndex to it. If the old hover was the previous pending row, both are marked
            // as rows so Fourth repaints them whole. Otherwise everything is repainted.
            if (order == SortOrder.None && dropDownStyle != ComboBoxStyle.Simple && CurrentHitTest.Element == ListElement.None && current.Region == ListRegion.ListRows && pendingIndex != current.MouseRow) {
                if (previous.Region == ListRegion.ListRows && previous.MouseRow == pendingIndex) {
                    oldRow = true;
                    newRow = true;
                }
                else {
                    order = SortOrder.Third;
                }
                pendingIndex = current.MouseRow;
            }
            if (previous != current) {
                HitTest = current;
                changed = true;
                // ComputeHotStates fills the old and new flags. When both hits are none, nothing
                // needs repainting, and only the hit test and tooltip are updated.
                if (focusEnabled && order == SortOrder.None && !oldRow) {
                    this.ComputeHotStates(ref previous, ref current, ref oldNone, ref oldItem, ref oldRow, ref newNone, ref newItem, ref newRow);
                    if (oldNone && newNone) {
                        this.UpdateHitTestAndTooltip();
                        return;
                    }
                }
            }
            // Second stores the hit as the pressed element. Otherwise a stored press ends once the
            // left button is no longer down: the timer stops, resize state is cleared and
            // everything is repainted.
            if (order == SortOrder.Second) {
                changed = true;
                CurrentHitTest = current;
                order = SortOrder.Third;
            }
            else if (CurrentHitTest.Region != ListRegion.None && Control.MouseButtons != MouseButtons.Left) {
                stateFlags &= -2;
                if (RefreshTimer != null && RefreshTimer.Enabled) {
                    RefreshTimer.Enabled = false;
                }
                this.ClearResizeState();
                changed = true;
                CurrentHitTest = new ListHitTest(ListRegion.None);
                order = SortOrder.Third;
            }
            // Size grips show the resize cursor while pressed, or while hovered with nothing
            // pressed.
            if (CurrentHitTest.Element == ListElement.HSizeGrip || current.Element == ListElement.HSizeGrip && CurrentHitTest.Region == ListRegion.None) {
                Cursor.Current = Cursors.SizeWE;
            }
            else if (CurrentHitTest.Element == ListElement.VSizeGrip || current.Element == ListElement.VSizeGrip && CurrentHitTest.Region == ListRegion.None) {
                Cursor.Current = Cursors.SizeNS;
            }
            // With bit 512 of stateFlags set nothing is repainted, just as PaintComboArea skips
            // the strip then.
            if ((stateFlags & 512) != 0) {
                if (changed) {
                    this.UpdateHitTestAndTooltip();
                }
                return;
            }
            // A hover change with no other request becomes a partial repaint, and no change at all
            // ends here.
            if (order == SortOrder.None) {
                if (!changed) {
                    return;
                }
                order = SortOrder.Fourth;
            }
            // When FocusRectEnabled is false, the whole control is repainted instead of single
            // rectangles.
            if (!focusEnabled) {
                order = SortOrder.Third;
            }
            // A full repaint in the drop styles refreshes the owner through RefreshBaseState and
            // also calls owner.Repaint when the pop-up is open.
            if (order == SortOrder.Third) {
                if (dropDownStyle == ComboBoxStyle.Simple) {
                    owner.Repaint();
                }
                else {
                    owner.RefreshBaseState();
                    if (this.DroppedDown) {
                        owner.Repaint();
                    }
                }
            }
            else if (order == SortOrder.Fourth) {
                // The rectangle for the old hit is its row, nothing, its item, or its element
                // bounds; the new hit is handled likewise below and reuses the old rectangle when
                // both name the same row or item.
                Rectangle oldBounds;
                if (oldRow) {
                    oldBounds = this.GetRowBounds(previous.MouseRow);
                }
                else if (oldNone) {
                    oldBounds = Rectangle.Empty;
                }
                else if (oldItem) {
                    oldBounds = this.GetItemLayout(previous.MouseCol, previous.MouseRow).Bounds;
                }
                else {
                    oldBounds = previous.ElementBounds;
                }
                Rectangle newBounds;
                if (newRow) {
                    if (oldRow && current.MouseRow == previous.MouseRow) {
                        newBounds = oldBounds;
                    }
                    else {
                        newBounds = this.GetRowBounds(current.MouseRow);
                    }
                }
                else if (newNone) {
                    newBounds = Rectangle.Empty;
                }
                else if (newItem) {
                    if (oldItem && current.MouseCol == previous.MouseCol && current.MouseRow == previous.MouseRow) {
                        newBounds = oldBounds;
                    }
                    else {
                        newBounds = this.GetItemLayout(current.MouseCol, current.MouseRow).Bounds;
                    }
                }
                else {
                    newBounds = current.ElementBounds;
                }
                // In the drop styles, strip regions are on the owner and list regions are in the
                // pop-up. Simple treats every rectangle as list area.
                bool oldInList = true;
                bool newInList = true;
                if (dropDownStyle != ComboBoxStyle.Simple) {
                    switch (previous.Region) {
                        case ListRegion.Combo:
                        case ListRegion.ComboBorder:
                        case ListRegion.ComboUnused:
                            oldInList = false;
                            break;
                    }
                    switch (current.Region) {
                        case ListRegion.Combo:
                        case ListRegion.ComboBorder:
                        case ListRegion.ComboUnused:
                            newInList = false;
                            break;
                    }
                }
                // List areas and combo areas are repainted through different calls
                // (InvalidateRegion and InvalidateRegionDirect). The union is used only when both
                // rectangles lie on the same surface.
                if (oldInList == newInList) {
                    if (oldBounds.IsEmpty) {
                        oldBounds = newBounds;
                    }
                    else if (!newBounds.IsEmpty) {
                        oldBounds = Rectangle.Union(oldBounds, newBounds);
                    }
                    if (!oldBounds.IsEmpty) {
                        if (oldInList) {
                            owner.InvalidateRegion(oldBounds);
                        }
                        else {
                            owner.InvalidateRegionDirect(oldBounds);
                        }
                    }
                }
                else {
                    if (!oldBounds.IsEmpty) {
                        if (oldInList) {
                            owner.InvalidateRegion(oldBounds);
                        }
                        else {
                            owner.InvalidateRegionDirect(oldBounds);
                        }
                    }
                    if (!newBounds.IsEmpty) {
                        if (newInList) {
                            owner.InvalidateRegion(newBounds);
                        }
                        else {
                            owner.InvalidateRegionDirect(newBounds);
                        }
                    }
                }
            }
            if (changed) {
                this.UpdateHitTestAndTooltip();
            }
        }

        /// <summary>
        /// Finds the row whose text continues prefix with keyChar, ignoring case under the current
        /// input language's culture. The search starts at the selection, or 0, runs to the end and
        /// wraps to the rows before it. On success prefix grows to the row's text up to and
        /// including the new character, foundText gets the full text, and the display row is
        /// returned. On failure prefix becomes null and -1 is returned.
        /// </summary>
        internal int AutoFindRow(ref string prefix, char keyChar, AutoFindRowOptions options, ref string foundText) {
            foundText = null;
            if (rowCount == 0 || columnCollection.count == 0) {
                return -1;
            }
            bool skipFiltered = false;
            // With IgnoreFilteredRows, nothing is found when every row is filtered, and filtered
            // rows are skipped only when some are filtered.
            if ((options & AutoFindRowOptions.IgnoreFilteredRows) != 0) {
                if (ActiveFilters.Count() == rowCount) {
                    return -1;
                }
                if (ActiveFilters.Count() > 0) {
                    skipFiltered = true;
                }
            }
            bool uiText = (options & AutoFindRowOptions.UIText) != 0;
            IDumpWriter writer = this.GetItemEditor(uiText);
            if (writer == null) {
                return -1;
            }
            // Above 10000 rows, the elapsed time is checked after every 10000 rows tried. Once 250
            // ms have passed the wait cursor is shown, and the finally puts the old cursor back.
            bool trackTime = rowCount > 10000;
            int startTime = 0;
            Cursor savedCursor = null;
            int checkedCount = 0;
            if (trackTime) {
                startTime = Environment.TickCount;
            }
            CompareInfo compareInfo = InputLanguage.CurrentInputLanguage.Culture.CompareInfo;
            string keyText = keyChar.ToString();
            string text = null;
            AutoFindOptions findOptions = AutoFindOptions.None;
            bool skipSeparators = false;
            bool retrySkipping = false;
            // In TypeAhead mode the auto-find flags may allow a second pass that skips delimiter
            // characters after the prefix. It runs only when flags are set and the typed key is
            // not itself a delimiter. Other methods search with no prefix and match only the first
            // character.
            if (this.AutoFindMethod == ListAutoFindMethod.TypeAhead) {
                findOptions = this.AutoFindFlags;
                retrySkipping = (int)findOptions != 0 && !ArgumentGuard.IsDelimiter(keyChar, findOptions);
            }
            else {
                prefix = null;
            }
            int prefixLength = prefix == null ? 0 : prefix.Length;
            int first, last;
            ISearchMatcher matcher = writer as ISearchMatcher;
            ISpanLayout layout = displayOrder;
            try {
                while (true) {
                    first = Math.Max(0, selectedIndex);
                    last = checked(rowCount - 1);
                    while (true) {
                        for (int row = first; row <= last; row++) {
                            if (skipFiltered) {
                                row = ActiveFilters.FindNthClear(row, 1, layout);
                                if (row == -1) {
                                    break;
                                }
                            }
                            int dataRow = ((IOffsetProvider)layout).GetOffset(row);
                            int length, position;
                            // Without an ISearchMatcher the text is compared here. With one, the
                            // matcher compares and updates prefix itself.
                            if (matcher == null) {
                                text = writer.GetText(dataRow);
                                if (text == null) {
                                    continue;
                                }
                                length = text.Length;
                                // Rows whose text is not longer than the prefix, or that do not
                                // start with it, are skipped.
                                if (prefixLength >= length || prefixLength > 0 && compareInfo.Compare(text, 0, prefixLength, prefix, 0, prefixLength, CompareOptions.IgnoreCase) != 0) {
                                    continue;
                                }
                                position = prefixLength;
                                // On the second pass, delimiters right after the prefix are jumped
                                // over, and a row with nothing but delimiters there is skipped.
                                if (skipSeparators) {
                                    for (; position < length && ArgumentGuard.IsDelimiter(text[position], findOptions); position++) {
                                    }
                                    if (position == length) {
                                        continue;
                                    }
                                }
                                // Example: prefix 'ca', key 't' and row text 'Category' match on
                                // the first two characters and on 't', so prefix becomes 'Cat' and
                                // the row is returned.
                                if (compareInfo.Compare(text, position, 1, keyText, 0, 1, CompareOptions.IgnoreCase) == 0) {
                                    prefix = text.Substring(0, position + 1);
                                    foundText = writer.GetText(dataRow);
                                    return row;
                                }
                            }
                            else if (matcher.MatchTextWithOptions(ref prefix, prefixLength, keyChar, keyText, dataRow, compareInfo, skipSeparators, findOptions)) {
                                foundText = writer.GetText(dataRow);
                                return row;
                            }
                            if (trackTime) {
                                checkedCount++;
                                if (checkedCount % 10000 == 0) {
                                    int now = Environment.TickCount;
                                    if (now - startTime > 250) {
                                        trackTime = false;
                                        savedCursor = Cursor.Current;
                                        Cursor.Current = Cursors.WaitCursor;
                                    }
                                }
                            }
                        }
                        // After the pass from the selection to the end, a second pass covers rows
                        // 0 up to the one before the selection. A search that started at 0 has
                        // nothing left to wrap.
                        if (first <= 0) {
                            break;
                        }
                        last = checked(first - 1);
                        first = 0;
                    }
                    if (!retrySkipping || skipSeparators) {
                        break;
                    }
                    skipSeparators = true;
                }
            }
            finally {
                if (savedCursor != null) {
                    Cursor.Current = savedCursor;
                }
            }
            prefix = null;
            return -1;
        }

        /// <summary>
        /// Applies Backspace (backspace true) or Delete under LimitToList and selects the row that
        /// matches the result. Every path returns true, so the key counts as handled here whether
        /// the edit was applied or refused. Text for which ValueText is null or empty leaves
        /// nothing to delete.
        /// </summary>
        private bool DeleteText(bool backspace, ListUserAction action, char keyChar, Keys keys) {
            string text = editBox.ValueText;
            if (text == null) {
                return true;
            }
            int length = text.Length;
            if (length == 0) {
                return true;
            }
            int selectionLength = editBox.SelectionLength;
            int selectionStart;
            int row = -1;
            // Deleting the whole text, or backspacing its only character, clears the text; that is
            // never refused for lack of a match, and the row selection becomes -1.
            if (selectionLength == length || backspace && length == 1 && selectionLength == 1) {
                text = null;
                selectionStart = 0;
            }
            else {
                selectionStart = editBox.SelectionStart;
                if (backspace) {
                    if (length == 1 && selectionStart == 1) {
                        text = null;
                        selectionStart = 0;
                    }
                    else {
                        // Backspace at the very start with nothing selected does nothing. With
                        // nothing selected, Backspace removes the character before the caret.
                        if (selectionStart == 0 && selectionLength == 0) {
                            return true;
                        }
                        if (selectionLength == 0) {
                            selectionStart = checked(selectionStart - 1);
                            selectionLength = 1;
                        }
                    }
                }
                else {
                    // Delete at the end does nothing. With nothing selected, Delete removes the
                    // character after the caret.
                    if (selectionStart == length) {
                        return true;
                    }
                    if (selectionLength == 0) {
                        selectionLength = 1;
                    }
                }
            }
            // With no rows, no columns or no text source there is nothing to match, so the edit is
            // refused with NotInList.
            if (rowCount == 0 || columnCollection.count == 0 || this.CurrentIndex == -1 && BoundColumn == null && !ArgumentGuard.HasText(this.EditFormat)) {
                owner.OnNotInList(EventArgs.Empty);
                return true;
            }
            if (text != null) {
                // Example: 'abcd' with the caret after 'b' gives 'acd' and caret 1 on Backspace,
                // and 'abd' and caret 2 on Delete.
                text = string.Concat(text.Substring(0, selectionStart), text.Substring(checked(selectionStart + selectionLength), checked(length - (selectionStart + selectionLength))));
                row = owner.RowFromEditText(text, AutoFindRowOptions.Default);
                if (row == -1) {
                    // A result that matches no row is refused, except a Backspace that leaves the
                    // caret at the end, so text can be shortened from its end. The row selection
                    // then becomes -1. Example: Backspace at the end of 'abcd' gives 'abc' even
                    // when no row is 'abc'.
                    if (!backspace || text != null && selectionStart != text.Length) {
                        owner.OnNotInList(EventArgs.Empty);
                        return true;
                    }
                }
            }
            // The box gets the new text with the caret at the deletion point and nothing selected.
            editBox.SetTextAndSelection(text, selectionStart, 0);
            owner.HandleTextChanged(EventArgs.Empty);
            if (selectedIndex != row) {
                try {
                    // Bit 8 keeps HandleUserAction from writing the selected row's text back over
                    // the edit.
                    stateFlags |= 8;
                    this.SelectRowWithKeys(row, action, keyChar, keys, true);
                }
                finally {
                    stateFlags &= -9;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the insert was handled here, whether it was applied or refused. An
        /// insert for which ArgumentGuard.HasText is false is handled with no change.
        /// </summary>
        private bool InsertText(string insert, ListUserAction action, char keyChar, Keys keys) {
            if (!ArgumentGuard.HasText(insert)) {
                return true;
            }
            if (rowCount == 0 || columnCollection.count == 0 || this.CurrentIndex == -1 && BoundColumn == null && !ArgumentGuard.HasText(this.EditFormat)) {
                owner.OnNotInList(EventArgs.Empty);
                return true;
            }
            int length = 0;
            string text = editBox.ValueText;
            string newText;
            int selectionStart = editBox.SelectionStart;
            if (text != null) {
                length = text.Length;
            }
            int selectionLength;
            // The result is the insert alone when the box is empty or fully selected, the text
            // plus the insert when the caret is at the end, and otherwise the insert replacing the
            // selection. Example: 'abcd' with 'bc' selected and 'X' pasted gives 'aXd' with the
            // caret at 2.
            if (length == 0) {
                newText = insert;
            }
            else if (selectionStart == length) {
                newText = string.Concat(text, insert);
            }
            else {
                selectionLength = editBox.SelectionLength;
                if (selectionLength == length) {
                    newText = insert;
                }
                else {
                    newText = string.Concat(text.Substring(0, selectionStart), insert, text.Substring(checked(selectionStart + selectionLength), checked(length - (selectionStart + selectionLength))));
                }
            }
            if (string.Equals(text, newText)) {
                return true;
            }
            // Unlike DeleteText, any result that matches no row is refused.
            int row = owner.RowFromEditText(newText, AutoFindRowOptions.Default);
            if (row == -1) {
                owner.OnNotInList(EventArgs.Empty);
                return true;
            }
            selectionStart = checked(selectionStart + insert.Length);
            editBox.SetTextAndSelection(newText, selectionStart, 0);
            owner.HandleTextChanged(EventArgs.Empty);
            if (selectedIndex != row) {
                try {
                    stateFlags |= 8;
                    this.SelectRowWithKeys(row, action, keyChar, keys, true);
                }
                finally {
                    stateFlags &= -9;
                }
            }
            return true;
        }

        /// <summary>
        /// Called by the edit box after the user changed its text under LimitToList. true means
        /// refuse, and the box then restores its previous text and raises NotInList. It refuses
        /// when there is nothing to match against or the text matches no row. Null text, an emptied
        /// box, is accepted and clears the selection.
        /// </summary>
        private bool RejectEditText(string text) {
            if (rowCount == 0 || columnCollection.count == 0 || this.CurrentIndex == -1 && BoundColumn == null && !ArgumentGuard.HasText(this.EditFormat)) {
                return true;
            }
            int row = owner.RowFromEditText(text, AutoFindRowOptions.Default);
            if (row == -1 && text != null) {
                return true;
            }
            // StoreText records the accepted value without touching the window text, which already
            // shows it.
            editBox.StoreText(text);
            owner.HandleTextChanged(EventArgs.Empty);
            if (selectedIndex != row) {
                try {
                    stateFlags |= 8;
                    this.SelectRowWithKeys(row, ListUserAction.EditText, '\0', Keys.None, true);
                }
                finally {
                    stateFlags &= -9;
                }
            }
            return false;
        }

        /// <summary>
        /// true means the clear or cut was handled here and the default handling must not run. That
        /// is always the case when ReadOnly, and under LimitToList through DeleteText, which always
        /// returns true.
        /// </summary>
        private bool TryDeleteSelection(ListUserAction action, char keyChar, Keys keys) {
            if (this.ReadOnly) {
                return true;
            }
            if (this.LimitToList && this.DeleteText(false, action, keyChar, keys)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ReadOnly swallows the paste. Under LimitToList, no clipboard data pastes nothing, and
        /// the clipboard text otherwise goes through InsertText, which always reports it handled.
        /// Without LimitToList, false lets the edit box paste normally.
        /// </summary>
        private bool TryPaste(ListUserAction action, char keyChar, Keys keys) {
            if (this.ReadOnly) {
                return true;
            }
            if (this.LimitToList) {
                IDataObject data = Clipboard.GetDataObject();
                if (data == null) {
                    return true;
                }
                string text = data.GetData(ArgumentGuard.StringType) as string;
                if (this.InsertText(text, action, keyChar, keys)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Completes the edit text as the user types in TypeAhead mode. The prefix is the text
        /// before the caret, and AutoFindRow looks for a row that continues it with keyChar. On a
        /// match the box shows the row's full text with the completed part selected, so the next
        /// key replaces it. Example: 'ca', caret at 2, key 't' and row 'Category' show 'Category'
        /// with 'egory' selected.
        /// </summary>
        private void AutoCompleteKeyPress(KeyPressEventArgs e, char keyChar, Keys keys) {
            // With no rows, no columns or no text source, the key is refused with NotInList under
            // LimitToList, and otherwise left for the edit box to type.
            if (rowCount == 0 || columnCollection.count == 0 || this.CurrentIndex == -1 && BoundColumn == null && !ArgumentGuard.HasText(this.EditFormat)) {
                if (this.LimitToList) {
                    e.Handled = true;
                    owner.OnNotInList(EventArgs.Empty);
                }
                return;
            }
            ListUserAction action = ListUserAction.AutoFindKeyPress;
            string prefix = editBox.ValueText;
            string foundText = null;
            int selectionStart;
            if (prefix != null) {
                selectionStart = editBox.SelectionStart;
                if (selectionStart > 0) {
                    prefix = prefix.Substring(0, selectionStart);
                }
                else {
                    prefix = null;
                }
            }
            int row = owner.AutoFindRow(ref prefix, keyChar, AutoFindRowOptions.Default, ref foundText);
            if (row >= 0 && row < rowCount && foundText != null) {
                int prefixLength = prefix == null ? 0 : prefix.Length;
                // The completion is applied only if foundText starts with the updated prefix,
                // compared without case.
                if (prefixLength > 0 && foundText.Length >= prefixLength) {
                    CompareInfo compareInfo = InputLanguage.CurrentInputLanguage.Culture.CompareInfo;
                    if (compareInfo.Compare(foundText, 0, prefixLength, prefix, 0, prefixLength, CompareOptions.IgnoreCase) == 0) {
                        editBox.SetTextAndSelection(foundText, prefixLength, checked(foundText.Length - prefixLength));
                        owner.HandleTextChanged(EventArgs.Empty);
                        if (selectedIndex != row) {
                            try {
                                stateFlags |= 8;
                                this.SelectRowWithKeys(row, action, keyChar, keys, true);
                            }
                            finally {
                                stateFlags &= -9;
                            }
                        }
                        e.Handled = true;
                        return;
                    }
                }
            }
            // Under LimitToList a key that completes nothing is swallowed and NotInList is
            // raised.
            if (this.LimitToList) {
                e.Handled = true;
                owner.OnNotInList(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selects the row whose text equals the current value text, or -1 when none does. Nothing
        /// happens when there is no text source.
        /// </summary>
        private void SyncSelectionFromText(ListUserAction action, char keyChar, Keys keys) {
            if (this.CurrentIndex == -1 && BoundColumn == null && !ArgumentGuard.HasText(this.EditFormat)) {
                return;
            }
            int row = -1;
            if (rowCount > 0 && columnCollection.count > 0) {
                string text = this.Text;
                row = owner.RowFromEditText(text, AutoFindRowOptions.Default);
            }
            if (row != selectedIndex) {
                try {
                    stateFlags |= 8;
                    this.SelectRowWithKeys(row, action, keyChar, keys, true);
                }
                finally {
                    stateFlags &= -9;
                }
            }
        }

        /// <summary>
        /// Rebuilds the value text from the selected row, giving null when nothing is selected or
        /// the list is empty. Only a real change clears the edit box's native state, repaints the
        /// DropDownList edit area and raises TextChanged.
        /// </summary>
        private void SyncTextFromSelection() {
            if (this.CurrentIndex == -1 && BoundColumn == null && !ArgumentGuard.HasText(this.EditFormat)) {
                return;
            }
            string text = null;
            if (rowCount > 0 && columnCollection.count > 0) {
                text = owner.EditTextFromRow(selectedIndex, AutoFindRowOptions.Default);
            }
            IEditState editState = this.EditState;
            if (!string.Equals(text, editState.ValueText)) {
                editState.ValueText = text;
                if (editBox != null) {
                    editBox.ClearNativeState();
                }
                if (dropDownStyle == ComboBoxStyle.DropDownList && editContentBounds.Width > 0) {
                    owner.InvalidateRegionDirect(editContentBounds);
                }
                owner.HandleTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// row is a display index, mapped through displayOrder to the data offset the text source
        /// expects. Rows out of range give null.
        /// </summary>
        internal string EditTextFromRow(int row, AutoFindRowOptions options) {
            if (columnCollection.count == 0 || row < 0 || row >= rowCount) {
                return null;
            }
            bool uiText = (options & AutoFindRowOptions.UIText) != 0;
            IDumpWriter writer = this.GetItemEditor(uiText);
            if (writer == null) {
                return null;
            }
            return writer.GetText(((IOffsetProvider)displayOrder).GetOffset(row));
        }

        /// <summary>
        /// Returns the first display row whose text equals text. Without an ISearchMatcher the
        /// comparison is ordinal, so case matters. Text for which ArgumentGuard.HasText is false
        /// matches nothing.
        /// </summary>
        internal int RowFromEditText(string text, AutoFindRowOptions options) {
            if (rowCount == 0 || columnCollection.count == 0 || !ArgumentGuard.HasText(text)) {
                return -1;
            }
            bool skipFiltered = false;
            if ((options & AutoFindRowOptions.IgnoreFilteredRows) != 0) {
                if (ActiveFilters.Count() == rowCount) {
                    return -1;
                }
                if (ActiveFilters.Count() > 0) {
                    skipFiltered = true;
                }
            }
            bool uiText = (options & AutoFindRowOptions.UIText) != 0;
            IDumpWriter writer = this.GetItemEditor(uiText);
            if (writer == null) {
                return -1;
            }
            ISearchMatcher matcher = writer as ISearchMatcher;
            int length = 0;
            if (matcher != null) {
                length = text.Length;
            }
            ISpanLayout layout = displayOrder;
            for (int row = 0; row < rowCount; row++) {
                // With filtered rows, row jumps to the next unfiltered one, and the search ends
                // when none is left.
                if (skipFiltered) {
                    row = ActiveFilters.FindNthClear(row, 1, layout);
                    if (row == -1) {
                        return -1;
                    }
                }
                int dataRow = ((IOffsetProvider)layout).GetOffset(row);
                if (matcher == null) {
                    string rowText = writer.GetText(dataRow);
                    if (string.CompareOrdinal(text, rowText) == 0) {
                        return row;
                    }
                }
                else if (matcher.MatchText(text, length, dataRow)) {
                    return row;
                }
            }
            return -1;
        }

        /// <summary>
        /// Rewrites EditFormat into a composite pattern with placeholders renumbered 0, 1, 2 in
        /// order of appearance, and records which column each one reads. Text between placeholders
        /// is kept. Example: '{1} - {0}' becomes pattern '{0} - {1}' with columns [1, 0]. The
        /// results are stored in Properties only when at least one placeholder was found.
        /// </summary>
        private void ParseFormatString(string format, ref string pattern, ref int[] columnIndexes) {
            // The expression matches a brace pair around one or more digits, and the digits
            // between the braces are parsed as the column index.
            Regex regex = new Regex("(\\{\\d{1,}\\})");
            Match match;
            int count = 0;
            int column;
            int position = 0;
            pattern = null;
            columnIndexes = null;
            StringBuilder builder = null;
            for (match = regex.Match(format); match.Success; match = match.NextMatch()) {
                column = ArgumentGuard.ParseInt32(format, checked(match.Index + 1), checked(match.Length - 2));
                if (builder == null) {
                    builder = new StringBuilder(128);
                }
                if (position < match.Index) {
                    builder.Append(format, position, checked(match.Index - position));
                }
                builder.Append('{');
                builder.Append(ArgumentGuard.FormatInt32(count));
                builder.Append('}');
                position = checked(match.Index + match.Length);
                // The column array grows by one element per match, copying the earlier entries.
                if (count == 0) {
                    columnIndexes = new int[1];
                }
                else {
                    int[] grown = new int[checked(count + 1)];
                    ArgumentGuard.CopyArray(columnIndexes, 0, grown, 0, count);
                    columnIndexes = grown;
                }
                columnIndexes[count] = column;
                count = checked(count + 1);
            }
            if (count > 0) {
                if (format.Length > position) {
                    builder.Append(format, position, checked(format.Length - position));
                }
                pattern = builder.ToString();
                Properties.SetObject(ComponentKey.EditFormatColumns, columnIndexes);
                Properties.SetObject(ComponentKey.EditFormatPattern, pattern);
            }
            // Set even when nothing matched, so the format is not parsed again until EditFormat
            // changes.
            stateFlags |= 16;
        }

        /// <summary>
        /// The live edit box when one exists, otherwise the snapshot, so the property code works
        /// the same with or without an edit box.
        /// </summary>
        private IEditState EditState {
            get {
                if (editStateSnapshot == null) {
                    return editBox;
                }
                return editStateSnapshot;
            }
        }

        /// <summary>
        /// Plain holder of edit state while no edit box exists. PerformLayout fills one from the
        /// box before disposing the box, and passes it to the next box's constructor.
        /// </summary>
        private sealed class EditStateSnapshot : IEditState {
            private string cueText;
            private Color cueTextColor;
            private ContextMenu contextMenu;
            private ContextMenuStrip contextMenuStrip;
            private string valueText;
            private Color foreColor;

            /// <summary>
            /// Starting values before any edit box has existed: no text and no menus.
            /// </summary>
            internal EditStateSnapshot(Color cueTextColor, Color foreColor) {
                this.cueTextColor = cueTextColor;
                this.foreColor = foreColor;
            }

            internal EditStateSnapshot(IEditState source) {
                this.CopyFrom(source);
            }

            public string CueText {
                get {
                    return cueText;
                }
                set {
                    cueText = value;
                }
            }

            public Color CueTextColor {
                get {
                    return cueTextColor;
                }
                set {
                    cueTextColor = value;
                }
            }

            public ContextMenu ContextMenu {
                get {
                    return contextMenu;
                }
                set {
                    contextMenu = value;
                }
            }

            public ContextMenuStrip ContextMenuStrip {
                get {
                    return contextMenuStrip;
                }
                set {
                    contextMenuStrip = value;
                }
            }

            public string ValueText {
                get {
                    return valueText;
                }
                set {
                    // An empty value is stored as null, as in ComboEditBox.ValueText, so both
                    // stores agree on what no text looks like.
                    if (value != null && value.Length == 0) {
                        value = null;
                    }
                    valueText = value;
                }
            }

            public Color ForeColor {
                get {
                    return foreColor;
                }
                set {
                    foreColor = value;
                }
            }

            public void CopyFrom(IEditState source) {
                cueText = source.CueText;
                cueTextColor = source.CueTextColor;
                contextMenu = source.ContextMenu;
                contextMenuStrip = source.ContextMenuStrip;
                valueText = source.ValueText;
                foreColor = source.ForeColor;
            }
        }

        /// <summary>
        /// The TextBox hosted on the strip in DropDown and Simple. It keeps the value in text while
        /// the window shows either that value or the placeholder. It forwards keyboard, focus and
        /// mouse events to the combo, and sends clear, cut, paste, left-click and context-menu
        /// messages through the helper so that LimitToList and ReadOnly apply. updating is true
        /// while this class writes Text itself, so OnTextChanged ignores those writes.
        /// </summary>
        private class ComboEditBox : TextBox, IEditState {
            private itCombo combo;
            private string cueText;
            private Color cueTextColor;
            private string text;
            private Color foreColor;
            private bool updating;

            /// <summary>
            /// With no state given, the colours come from the combo. Otherwise CopyFrom takes over
            /// the snapshot's text, cue, colours and menus.
            /// </summary>
            internal ComboEditBox(itCombo combo, IEditState state) {
                this.combo = combo;
                this.BackColor = combo.BackColor;
                this.BorderStyle = BorderStyle.None;
                // The window is made without WS_VISIBLE (CreateParams), so the flag starts false too:
                // PerformLayout's Visible = true then shows it.
                this.Visible = false;
                this.ReadOnly = combo.ReadOnly;
                if (state == null) {
                    cueTextColor = combo.CueTextForeColor;
                    foreColor = combo.ForeColor;
                    return;
                }
                this.CopyFrom(state);
            }

            /// <summary>
            /// The menu references are cleared first when disposing. The finally drops the combo
            /// and text references and runs the base dispose even if that fails.
            /// </summary>
            protected override void Dispose(bool disposing) {
                try {
                    if (disposing) {
                        this.ContextMenu = null;
                        this.ContextMenuStrip = null;
                    }
                }
                finally {
                    combo = null;
                    cueText = null;
                    text = null;
                    base.Dispose(disposing);
                }
            }

            public string CueText {
                get {
                    return cueText;
                }
                set {
                    if (!string.Equals(cueText, value)) {
                        cueText = value;
                        // The placeholder is redrawn only while it is what the box shows.
                        if (!this.IsShowingText()) {
                            this.RefreshDisplay();
                        }
                    }
                }
            }

            /// <summary>
            /// IEditState.CueText is the placeholder, stored in the field cueText.
            /// IEditState.ValueText is the value text, stored in the field text behind ValueText.
            /// PaintCombo and CopyFrom use the same names.
            /// </summary>
            string IEditState.CueText {
                get {
                    return this.CueText;
                }
                set {
                    this.CueText = value;
                }
            }

            public Color CueTextColor {
                get {
                    return cueTextColor;
                }
                set {
                    if (cueTextColor != value) {
                        cueTextColor = value;
                        if (!this.IsShowingText()) {
                            this.ApplyForeColor();
                        }
                    }
                }
            }

            ContextMenu IEditState.ContextMenu {
                get {
                    return this.ContextMenu;
                }
                set {
                    this.ContextMenu = value;
                }
            }

            ContextMenuStrip IEditState.ContextMenuStrip {
                get {
                    return this.ContextMenuStrip;
                }
                set {
                    this.ContextMenuStrip = value;
                }
            }

            public string ValueText {
                get {
                    return text;
                }
                set {
                    if (value != null && value.Length == 0) {
                        value = null;
                    }
                    // A different value redraws the box, which also selects all text when the
                    // value is shown.
                    if (!string.Equals(text, value)) {
                        text = value;
                        this.RefreshDisplay();
                    }
                }
            }

            string IEditState.ValueText {
                get {
                    return this.ValueText;
                }
                set {
                    this.ValueText = value;
                }
            }

            public Color TextForeColor {
                get {
                    return foreColor;
                }
                set {
                    if (foreColor != value) {
                        foreColor = value;
                        // The value colour is applied at once only while the value is shown;
                        // otherwise RefreshDisplay applies it when the value next appears.
                        if (this.IsShowingText()) {
                            this.ApplyForeColor();
                        }
                    }
                }
            }

            Color IEditState.ForeColor {
                get {
                    return this.TextForeColor;
                }
                set {
                    this.TextForeColor = value;
                }
            }

            /// <summary>
            /// Character, key, key-event and dialog-key decisions are all made by the combo, so the
            /// edit box acts as part of it.
            /// </summary>
            protected override bool IsInputChar(char charCode) {
                return combo.CheckInputChar(charCode);
            }

            protected override bool IsInputKey(Keys keyData) {
                return combo.CheckInputKey(keyData);
            }

            protected override void OnKeyDown(KeyEventArgs e) {
                combo.HandleKeyDown(e);
                // The native handling runs only when the combo left the key unhandled.
                if (e != null && !e.Handled) {
                    base.OnKeyDown(e);
                }
            }

            protected override void OnKeyPress(KeyPressEventArgs e) {
                combo.HandleKeyPress(e);
                if (e != null && !e.Handled) {
                    base.OnKeyPress(e);
                }
            }

            protected override void OnKeyUp(KeyEventArgs e) {
                combo.HandleKeyUp(e);
                if (e != null && !e.Handled) {
                    base.OnKeyUp(e);
                }
            }

            protected override bool ProcessDialogKey(Keys keyData) {
                return combo.ProcessDialogKeyInput(keyData);
            }

            protected override AccessibleObject CreateAccessibilityInstance() {
                return combo.GetAccessibleInstance().EditChild;
            }

            /// <summary>
            /// Clears the WS_VISIBLE style bit that the constructor's comment describes.
            /// </summary>
            protected override CreateParams CreateParams {
                get {
                    CreateParams createParams = base.CreateParams;
                    createParams.Style &= -268435457;
                    return createParams;
                }
            }

            protected override Size DefaultSize {
                get {
                    return new Size(10000, 1);
                }
            }

            /// <summary>
            /// A focus change switches between placeholder and value before the combo is told.
            /// </summary>
            protected override void OnGotFocus(EventArgs e) {
                this.RefreshDisplay();
                combo.HandleGotFocus(e);
            }

            protected override void OnLostFocus(EventArgs e) {
                this.RefreshDisplay();
                combo.HandleLostFocus(e);
            }

            protected override void OnMouseEnter(EventArgs e) {
                combo.HandleMouseEnter(e);
            }

            protected override void OnMouseLeave(EventArgs e) {
                combo.HandleMouseLeave(e);
            }

            protected override void OnMouseMove(MouseEventArgs e) {
                combo.HandleMouseMove(e);
            }

            /// <summary>
            /// Reacts only to user edits, because updating covers this class's own writes, and
            /// empty text counts as null. Under LimitToList the helper may refuse the edit. Text is
            /// then put back to the last accepted value under updating, so the restore does not
            /// come back here, and NotInList is raised. Otherwise the value is stored, TextChanged
            /// is raised and the matching row is selected.
            /// </summary>
            protected override void OnTextChanged(EventArgs e) {
                if (!updating) {
                    string value = this.Text;
                    if (value != null && value.Length == 0) {
                        value = null;
                    }
                    if (combo.LimitToList) {
                        if (combo.GetOrCreateComboHelper().RejectEditText(value)) {
                            updating = true;
                            try {
                                this.Text = text;
                            }
                            finally {
                                updating = false;
                            }
                            combo.OnNotInList(EventArgs.Empty);
                            return;
                        }
                    }
                    else {
                        text = value;
                        combo.HandleTextChanged(EventArgs.Empty);
                        combo.GetOrCreateComboHelper().SyncSelectionFromText(ListUserAction.EditText, '\0', Keys.None);
                    }
                }
            }

            /// <summary>
            /// Each of the five listed messages goes to its handler (ShowContextMenu, HandleClear,
            /// HandleCut, HandleLeftButtonDown or HandlePaste) and reaches the TextBox only if that
            /// handler passes it on. All other messages go straight to the TextBox.
            /// </summary>
            protected override void WndProc(ref Message m) {
                switch (m.Msg) {
                    case 123:
                        this.ShowContextMenu(ref m);
                        return;
                    case 771:
                        this.HandleClear(ref m);
                        return;
                    case 768:
                        this.HandleCut(ref m);
                        return;
                    case 513:
                        this.HandleLeftButtonDown(ref m);
                        return;
                    case 770:
                        this.HandlePaste(ref m);
                        return;
                    default:
                        base.WndProc(ref m);
                        return;
                }
            }

            /// <summary>
            /// Takes all state from a source and redraws once. The fields are written directly, so
            /// the per-property refresh in the setters does not run.
            /// </summary>
            public void CopyFrom(IEditState source) {
                cueText = source.CueText;
                cueTextColor = source.CueTextColor;
                this.ContextMenu = source.ContextMenu;
                this.ContextMenuStrip = source.ContextMenuStrip;
                text = source.ValueText;
                foreColor = source.ForeColor;
                this.RefreshDisplay();
            }

            internal void ClearNativeState() {
                NativeMethods.SendMessage(this.Handle, 205, IntPtr.Zero, IntPtr.Zero);
            }

            private bool IsShowingText() {
                if (ArgumentGuard.HasText(text) || combo.IsDesignMode() || this.Focused) {
                    return true;
                }
                return false;
            }

            private void ApplyForeColor() {
                if (this.IsShowingText()) {
                    this.ForeColor = foreColor;
                    return;
                }
                this.ForeColor = cueTextColor;
            }

            /// <summary>
            /// The value text is shown (normal colour, all selected) when focused, in design mode,
            /// or when ArgumentGuard.HasText(text) is true. Otherwise the placeholder is shown in the
            /// cue colour.
            /// </summary>
            private void RefreshDisplay() {
                updating = true;
                try {
                    if (this.IsShowingText()) {
                        this.ForeColor = foreColor;
                        this.Text = text;
                        this.SelectAll();
                    }
                    else {
                        this.ForeColor = cueTextColor;
                        this.Text = cueText;
                    }
                }
                finally {
                    updating = false;
                }
            }

            /// <summary>
            /// Changes only the stored value, not the window text or the display. It is used when
            /// the window already shows the new text.
            /// </summary>
            internal void StoreText(string value) {
                text = value;
            }

            /// <summary>
            /// Writes the value and the window text together under updating, so OnTextChanged does
            /// not treat the write as a user edit. Selection start and length are applied only when
            /// positive; zero leaves whatever position setting Text left.
            /// </summary>
            internal void SetTextAndSelection(string value, int selectionStart, int selectionLength) {
                updating = true;
                try {
                    text = value;
                    this.Text = value;
                    if (selectionStart > 0) {
                        this.SelectionStart = selectionStart;
                    }
                    if (selectionLength > 0) {
                        this.SelectionLength = selectionLength;
                    }
                }
                finally {
                    updating = false;
                }
            }

            /// <summary>
            /// The native clear runs only when TryDeleteSelection did not handle it.
            /// </summary>
            private void HandleClear(ref Message m) {
                if (!combo.GetOrCreateComboHelper().TryDeleteSelection(ListUserAction.EditText, '\0', Keys.None)) {
                    base.WndProc(ref m);
                }
            }

            /// <summary>
            /// A keyboard request opens the menu at the box's centre. A mouse request is honoured
            /// only over the strip's text area. OnShowContextMenu may cancel, and if no menu is set
            /// afterwards, DefWndProc gives the message its default handling.
            /// </summary>
            private void ShowContextMenu(ref Message m) {
                int lParam = (int)m.LParam;
                bool fromKeyboard;
                ListHitTest hitTest;
                Point point;
                if (lParam == -1) {
                    fromKeyboard = true;
                    point = new Point(this.Width / 2, this.Height / 2);
                    hitTest = new ListHitTest(ListRegion.None);
                }
                else {
                    point = new Point(unchecked((short)(lParam & 65535)), unchecked((short)(lParam >> 16 & 65535)));
                    hitTest = combo.GetOrCreateComboHelper().HitTestAtPoint(point);
                    if (hitTest.Region != ListRegion.Combo || hitTest.Element != ListElement.EditText) {
                        return;
                    }
                    fromKeyboard = false;
                    point = this.PointToClient(point);
                }
                ShowListContextMenuEventArgs args = new ShowListContextMenuEventArgs(this, hitTest, fromKeyboard, this.ContextMenu, this.ContextMenuStrip);
                combo.OnShowContextMenu(args);
                if (!args.Cancel) {
                    if (args.ContextMenu != null || args.ContextMenuStrip != null) {
                        args.ShowMenu(point);
                        return;
                    }
                    base.DefWndProc(ref m);
                }
            }

            /// <summary>
            /// Under LimitToList, and when not ReadOnly, the cut is done by DeleteText through
            /// TryDeleteSelection, and DeleteText does not copy, so the selected text is copied to
            /// the clipboard first. Without LimitToList the TextBox cuts normally.
            /// </summary>
            private void HandleCut(ref Message m) {
                ComboLayoutHelper helper = combo.GetOrCreateComboHelper();
                if (helper.LimitToList && !helper.ReadOnly && this.SelectionLength > 0) {
                    this.Copy();
                }
                if (!helper.TryDeleteSelection(ListUserAction.EditText, '\0', Keys.None)) {
                    base.WndProc(ref m);
                }
            }

            /// <summary>
            /// A click on an unfocused box only focuses it and is not passed on. The select-all
            /// that RefreshDisplay does on focus is therefore not replaced by a caret at the click.
            /// </summary>
            private void HandleLeftButtonDown(ref Message m) {
                if (!this.Focused && this.CanFocus) {
                    this.Focus();
                    return;
                }
                base.WndProc(ref m);
            }

            /// <summary>
            /// Under LimitToList, pasted text must produce a matching row, otherwise it is
            /// refused.
            /// </summary>
            private void HandlePaste(ref Message m) {
                if (!combo.GetOrCreateComboHelper().TryPaste(ListUserAction.Paste, '\0', Keys.None)) {
                    base.WndProc(ref m);
                }
            }
        }

        /// <summary>
        /// Shared view of the edit state for ComboEditBox and EditStateSnapshot, so the helper and
        /// the two CopyFrom methods can move state between them.
        /// </summary>
        internal interface IEditState {
            string CueText { get; set; }

            Color CueTextColor { get; set; }

            ContextMenu ContextMenu { get; set; }

            ContextMenuStrip ContextMenuStrip { get; set; }

            string ValueText { get; set; }

            Color ForeColor { get; set; }
        }
    }
}
