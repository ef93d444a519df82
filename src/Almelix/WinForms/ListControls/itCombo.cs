using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
   /// <summary>
   /// Represents the user interface portion of a ComboBox.
   /// </summary>
   /// <seealso cref="T:itList" />
   [ToolboxItem(true)]
   [ToolboxBitmap(typeof(ThemedControlBase), "itCombo.bmp")]
   [LookupBindingProperties("DataSource", "EditMember", "BoundMember", "BoundItem")]
   [ResourceDescription(ResourceKeys.itComboDescription)]
   [LicenseProvider(typeof(ThemedControlLicenseProvider))]
   [Docking(DockingBehavior.Never)]
   public class itCombo : ListControlBase
   {
      private ComboBoxAccessible _aiAccessor;
      private ComboLayoutHelper _impl;

      /// <summary>
      /// Initializes a new instance of the <see cref="T:itCombo" /> class.
      /// </summary>
      public itCombo()
      {
         // The license is checked against itCombo itself, not the runtime type. Bit 1024 of
         // stateFlags is then set only when the instance is a derived class; plain itCombo
         // instances leave it clear.
         Type eType = typeof(itCombo);
         LicenseManager.Validate(eType);
         if (GetType() != eType)
         {
            stateFlags |= 1024;
         }

         // Disable Tab Stop
         SetStyle(ControlStyles.Selectable, false);
      }

      /// <summary>
      /// Like itList, the combo creates its helper here; the override assigns the field as a side
      /// effect of returning.
      /// </summary>
      internal override ListRowManager CreateListHelper()
      {
         // The field and the returned helper are one object. Every property below reads _impl, so
         // this must run before any of them is used.
         return _impl = new ComboLayoutHelper(this);
      }

      /// <summary>
      /// Releases the resources used by the control.
      /// </summary>
      /// <param name="disposing">True to release both managed and unmanaged resources.</param>
      protected override void Dispose(bool disposing)
      {
         // After this line, properties that read _impl without a null check throw
         // NullReferenceException. The overrides that do check for null, such as Focused and the
         // On...Changed passthroughs, stay usable while base disposal runs.
         _impl = null;
         base.Dispose(disposing);
      }
      #region Base Class Overrides

      #region Accessibility

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Never)]
      protected sealed override AccessibleObject CreateAccessibilityInstance()
      {
         // This method is sealed, so derived classes cannot supply another accessible object. It
         // returns the same cached instance as GetAccessibleInstance.
         return GetAccessibleInstance();
      }

      internal ComboBoxAccessible GetAccessibleInstance()
      {
         // Created lazily, and only once per control. Every later call returns the same object.
         if (_aiAccessor == null)
         {
            _aiAccessor = new ComboBoxAccessible(this);
         }

         return _aiAccessor;
      }
      #endregion
      #endregion
      #region Events

      #region EditMemberChanged

      /// <summary>
      /// Raised after the <see cref="P:itCombo.EditMember" /> property has been set.
      /// </summary>
      /// <seealso cref="M:itCombo.OnEditMemberChanged(System.EventArgs)" />
      [PropertyChangedCategory]
      public event EventHandler EditMemberChanged
      {
         add
         {
            // EditMemberChanged is stored under HandlerKey.MemberChanged, the same key that itList
            // uses for AutoFindMemberChanged.
            AddHandler(HandlerKey.MemberChanged, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.MemberChanged, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itCombo.EditMemberChanged" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnEditMemberChanged(EventArgs e)
      {
         // A null argument is ignored and no handler runs. The same rule holds for every On...
         // raiser in this class.
         if (e == null)
         {
            return;
         }
         // The cast yields null when no handler is registered or the stored delegate is of another
         // type. In either case nothing is raised.
         EventHandler hHandler = GetHandler(HandlerKey.MemberChanged) as EventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #region DrawComboEdit

      /// <summary>
      /// Raised when the combo needs to paint the edit area.
      /// </summary>
      /// <seealso cref="T:DrawComboEditEventHandler" />
      [AppearanceCategory]
      public event DrawComboEditEventHandler DrawComboEdit
      {
         add
         {
            AddHandler(HandlerKey.DrawComboEdit, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.DrawComboEdit, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itCombo.DrawComboEdit" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:DrawComboEditEventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnDrawComboEdit(DrawComboEditEventArgs e)
      {
         if (e == null)
         {
            return;
         }
         // Handlers for this key must be DrawComboEditEventHandler. A plain EventHandler stored
         // under it would never be invoked.
         DrawComboEditEventHandler hHandler = GetHandler(HandlerKey.DrawComboEdit) as DrawComboEditEventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #region DropDownWidthChanged

      /// <summary>
      /// Raised after the <see cref="P:itCombo.DropDownWidth" /> property has been set.
      /// </summary>
      /// <seealso cref="M:itCombo.OnDropDownWidthChanged(System.EventArgs)" />
      [PropertyChangedCategory]
      public event EventHandler DropDownWidthChanged
      {
         add
         {
            AddHandler(HandlerKey.DropDownWidthChanged, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.DropDownWidthChanged, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itCombo.DropDownWidthChanged" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnDropDownWidthChanged(EventArgs e)
      {
         if (e == null)
         {
            return;
         }
         EventHandler hHandler = GetHandler(HandlerKey.DropDownWidthChanged) as EventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #region ListDropped

      /// <summary>
      /// Raised when a combo list has been dropped.
      /// </summary>
      /// <seealso cref="M:itCombo.OnListDropped(System.EventArgs)" />
      [BehaviorCategory]
      public event EventHandler ListDropped
      {
         add
         {
            AddHandler(HandlerKey.ListDropped, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.ListDropped, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itCombo.ListDropped" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnListDropped(EventArgs e)
      {
         if (e == null)
         {
            return;
         }
         EventHandler hHandler = GetHandler(HandlerKey.ListDropped) as EventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #region ListHidden

      /// <summary>
      /// Raised when a combo list has been hidden.
      /// </summary>
      /// <seealso cref="M:itCombo.OnListHidden(System.EventArgs)" />
      [BehaviorCategory]
      public event EventHandler ListHidden
      {
         add
         {
            AddHandler(HandlerKey.ListHidden, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.ListHidden, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itCombo.ListHidden" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnListHidden(EventArgs e)
      {
         if (e == null)
         {
            return;
         }
         EventHandler hHandler = GetHandler(HandlerKey.ListHidden) as EventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #region NotInList

      /// <summary>
      /// Raised when no match is found while typing in the edit area.
      /// </summary>
      /// <seealso cref="M:itCombo.OnNotInList(System.EventArgs)" />
      [BehaviorCategory]
      public event EventHandler NotInList
      {
         add
         {
            AddHandler(HandlerKey.NotInList, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.NotInList, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itCombo.NotInList" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnNotInList(EventArgs e)
      {
         if (e == null)
         {
            return;
         }
         EventHandler hHandler = GetHandler(HandlerKey.NotInList) as EventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #endregion
      #region Properties

      #region Appearance

      /// <summary>
      /// Gets or sets the text to display when the combo is empty.
      /// </summary>
      /// <value>
      /// The text to display when the combo is empty.
      /// The default value is null.
      /// </value>
      /// <seealso cref="P:itCombo.CueTextForeColor" />
      [ResourceDescription(ResourceKeys.CueText)]
      [AppearanceCategory]
      [Localizable(true)]
      [DefaultValue(null)]
      public string CueText
      {
         get
         {
            return _impl.CueText;
         }
         set
         {
            _impl.CueText = value;
         }
      }

      /// <summary>
      /// Gets or sets the text color to display when the combo is empty.
      /// </summary>
      /// <value>
      /// The text color to display when the combo is empty.
      /// The default value is <see cref="P:System.Drawing.SystemColors.GrayText" />.
      /// </value>
      /// <seealso cref="P:itCombo.CueText" />
      [ResourceDescription(ResourceKeys.CueTextColor)]
      [DefaultValue(typeof(Color), "GrayText")]
      [AppearanceCategory]
      public Color CueTextForeColor
      {
         get
         {
            return _impl.CueTextForeColor;
         }
         set
         {
            _impl.CueTextForeColor = value;
         }
      }

      /// <summary>
      /// Gets or sets a value specifying the style of the combo.
      /// </summary>
      /// <value>
      /// One of the <see cref="T:ComboBoxStyle" /> values.
      /// The default value is <see cref="F:ComboBoxStyle.DropDown" />.
      /// </value>
      [AppearanceCategory]
      [ResourceDescription(ResourceKeys.DropDownStyle)]
      [DefaultValue(ComboBoxStyle.DropDown)]
      public ComboBoxStyle DropDownStyle
      {
         get
         {
            return _impl.DropDownStyle;
         }
         [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)]
         set
         {
            // Assigning the current style does nothing: it does not change the Selectable flag and
            // does not repaint.
            if (_impl.DropDownStyle != value)
            {
               _impl.DropDownStyle = value;
               // Only DropDownList lets the control itself be selected. Every other style leaves
               // Selectable off, as the constructor does.
               SetStyle(ControlStyles.Selectable, value == ComboBoxStyle.DropDownList);
               Invalidate();
            }
         }
      }

      /// <summary>
      /// Gets or sets the edit area background color for highlighted text.
      /// </summary>
      /// <value>
      /// The edit area background color for highlighted text.
      /// The default value is <see cref="P:System.Drawing.SystemColors.Highlight">Highlight</see>.
      /// </value>
      [ResourceDescription(ResourceKeys.EditHighlightBackColor)]
      [AppearanceCategory]
      [DefaultValue(typeof(Color), "Highlight")]
      public Color EditHighlightBackColor
      {
         get
         {
            return _impl.EditHighlightBackColor;
         }
         set
         {
            _impl.EditHighlightBackColor = value;
         }
      }

      /// <summary>
      /// Gets or sets the edit area foreground color for highlighted text.
      /// </summary>
      /// <value>
      /// The edit area foreground color for highlighted text.
      /// The default value is <see cref="P:System.Drawing.SystemColors.HighlightText">HighlightText</see>.
      /// </value>
      [DefaultValue(typeof(Color), "HighlightText")]
      [AppearanceCategory]
      [ResourceDescription(ResourceKeys.EditHighlightForeColor)]
      public Color EditHighlightForeColor
      {
         get
         {
            return _impl.EditHighlightForeColor;
         }
         set
         {
            _impl.EditHighlightForeColor = value;
         }
      }

      /// <summary>
      /// Gets or sets the image displayed in the edit area.
      /// </summary>
      /// <value>
      /// The image displayed in the edit area.
      /// The default value is null.
      /// </value>
      [AppearanceCategory]
      [ResourceDescription(ResourceKeys.EditImage)]
      public Image EditImage
      {
         get
         {
            return _impl.EditImage;
         }
         set
         {
            _impl.EditImage = value;
         }
      }

      /// <exclude/><hidden/>
      void ResetEditImage()
      {
         EditImage = null;
      }

      /// <exclude/><hidden/>
      bool ShouldSerializeEditImage()
      {
         return EditImage != null;
      }

      /// <summary>
      /// Gets or sets the current text in the edit area.
      /// </summary>
      /// <value>
      /// The edit area text.
      /// The default value is null.
      /// </value>
      [Bindable(BindableSupport.Yes)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
      public override string Text
      {
         get
         {
            return _impl.Text;
         }
         set
         {
            // Setting Text throws whenever IsDesignMode returns true. ResetText and
            // ShouldSerializeText both check the same condition so that they never reach this
            // throw.
            if (IsDesignMode())
            {
               throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ReadOnlyAtDesignTimeMsg));
            }

            // Normalize
            if (value != null && value.Length == 0)
            {
               value = null;
            }
            _impl.Text = value;
         }
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override void ResetText()
      {
         // Does nothing at design time; the setter would throw there.
         if (!IsDesignMode())
         {
            Text = (string)null;
         }
      }

      /// <exclude/><hidden/>
      bool ShouldSerializeText()
      {
         // Never serialized at design time. Otherwise only text that ArgumentGuard.IsNotBlank
         // accepts is written out.
         if (IsDesignMode())
         {
            return false;
         }

         return ArgumentGuard.IsNotBlank(Text);
      }
      #endregion
      #region Behavior

      /// <summary>When true, an Up and Down button are painted on the combo.</summary>
      /// <value>
      /// When true, an Up and Down button are painted on the combo.
      /// The default value is false.
      /// </value>
      [AppearanceCategory]
      [DefaultValue(false)]
      [ResourceDescription(ResourceKeys.UpDown)]
      public bool UpDown
      {
         get
         {
            return _impl.UpDown;
         }
         [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)]
         set
         {
            _impl.UpDown = value;
         }
      }

      /// <summary>
      /// Gets or sets the index of the column containing the row text to display in the edit area.
      /// </summary>
      /// <value>
      /// The zero-based index of the column containing the row text to display in the edit area.
      /// The default value is 0.
      /// </value>
      [DefaultValue(0)]
      [BehaviorCategory]
      [ResourceDescription(ResourceKeys.EditCol)]
      public int EditCol
      {
         get
         {
            return _impl.CurrentIndex;
         }
         set
         {
            // While EditMember is set, the only value EditCol accepts is -1. That value is ignored
            // and not stored; any other value throws InvalidOperationException.
            if (_impl.BindingMember != null)
            {
               if (value == -1)
               {
                  return;
               }

               throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NotWhenEditMemberMsg));
            }
            // EditCol is stored only when EditMember is null.
            _impl.CurrentIndex = value;
         }
      }

      /// <summary>
      /// Gets or sets the edit area context menu.
      /// </summary>
      /// <value>
      /// The edit area context menu.
      /// The default value is null.
      /// </value>
      [BehaviorCategory]
      [ResourceDescription(ResourceKeys.EditContextMenu)]
      [DefaultValue(null)]
      public ContextMenu EditContextMenu
      {
         get
         {
            return _impl.EditMenu;
         }
         set
         {
            _impl.EditMenu = value;
         }
      }

      /// <summary>
      /// Gets or sets the edit area context menu strip.
      /// </summary>
      /// <value>
      /// The edit area context menu strip.
      /// The default value is null.
      /// </value>
      [ResourceDescription(ResourceKeys.EditContextMenuStrip)]
      [DefaultValue(null)]
      [BehaviorCategory]
      public ContextMenuStrip EditContextMenuStrip
      {
         get
         {
            return _impl.EditMenuStrip;
         }
         set
         {
            _impl.EditMenuStrip = value;
         }
      }

      /// <summary>
      /// Gets or sets the edit area format string.
      /// </summary>
      /// <value>
      /// The format string used for the edit area text.
      /// The default value is null.
      /// </value>
      [ResourceDescription(ResourceKeys.EditFormat)]
      [DefaultValue(null)]
      [BehaviorCategory]
      public string EditFormat
      {
         get
         {
            return _impl.EditFormat;
         }
         set
         {
            _impl.EditFormat = value;
         }
      }

      /// <summary>
      /// Gets or sets the property or setting to get the edit area text from.
      /// </summary>
      /// <value>
      /// A field, property, or setting to get the edit area text from. The default value is null.
      /// </value>
      /// <seealso cref="P:itCombo.EditCol" />
      [TypeConverter(typeof(OptionalTypeConverter))]
      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
      [DefaultValue(null)]
      [ResourceDescription(ResourceKeys.EditMember)]
      [BehaviorCategory]
      public string EditMember
      {
         get
         {
            return _impl.BindingMember;
         }
         set
         {
            _impl.BindingMember = value;
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether the edit area text is limited to the list.
      /// </summary>
      /// <value>
      /// True if the edit area text is limited to the list.
      /// The default value is false.
      /// </value>
      [ResourceDescription(ResourceKeys.LimitToList)]
      [BehaviorCategory]
      [DefaultValue(false)]
      public bool LimitToList
      {
         get
         {
            return _impl.LimitToList;
         }
         set
         {
            _impl.LimitToList = value;
         }
      }

      /// <summary>
      /// Finds the range of rows starting with the specified characters.
      /// </summary>
      /// <param name="startsWith">The row text of the first row in the range. If a match is found, this parameter is updated with the row text of the row.</param>
      /// <param name="key">The final character in <i>startsWith</i> used to search for the first row in the range.</param>
      /// <param name="options">A combination of <see cref="T:AutoFindRowOptions" /> values.</param>
      /// <param name="newEditText">The new edit area text; otherwise null.</param>
      /// <returns>The matching row, or -1 if no match is found.</returns>
      /// <seealso cref="M:itCombo.EditTextFromRow(System.Int32,Almelix.WinForms.Common.AutoFindRowOptions)" />
      /// <seealso cref="M:itCombo.RowFromEditText(System.String,Almelix.WinForms.Common.AutoFindRowOptions)" />
      public virtual int AutoFindRow(ref string startsWith, char key, AutoFindRowOptions options, ref string newEditText)
      {
         return _impl.AutoFindRow(ref startsWith, key, options, ref newEditText);
      }

      /// <summary>
      /// Converts a row value into a string.
      /// </summary>
      /// <param name="row">A row value.</param>
      /// <param name="options">An <see cref="T:AutoFindRowOptions" /> enumeration value specifying the conversion options.</param>
      /// <returns>The string representation for the row value or null if the string representation for the row value could not be determined.</returns>
      public virtual string EditTextFromRow(int row, AutoFindRowOptions options)
      {
         return _impl.EditTextFromRow(row, options);
      }

      /// <summary>
      /// Converts a string into a row value.
      /// </summary>
      /// <param name="editText">The string to convert.</param>
      /// <param name="options">An <see cref="T:AutoFindRowOptions" /> enumeration value specifying the conversion options.</param>
      /// <returns>The row that matches the string or -1 if no row matches.</returns>
      public virtual int RowFromEditText(string editText, AutoFindRowOptions options)
      {
         return _impl.RowFromEditText(editText, options);
      }
      #endregion
      #region DropDown

      /// <summary>
      /// Gets or sets how the combo list will resize itself.
      /// </summary>
      /// <value>
      /// One of the <see cref="T:ListDropDownAutoResizeMethod" /> values.
      /// The default value is <see cref="F:ListDropDownAutoResizeMethod.BestFit" />.
      /// </value>
      [RefreshProperties(RefreshProperties.All)]
      [DefaultValue(ListDropDownAutoResizeMethod.BestFit)]
      [ResourceDescription(ResourceKeys.DropDownAutoResizeMethod)]
      [LayoutCategory]
      public ListDropDownAutoResizeMethod DropDownAutoResizeMethod
      {
         get
         {
            return _impl.DropDownAutoResizeMethod;
         }
         set
         {
            _impl.DropDownAutoResizeMethod = value;
         }
      }

      /// <summary>
      /// Gets or sets a value specifying where the drop down list is positioned.
      /// </summary>
      /// <value>
      /// One of the <see cref="T:DropDownPosition" /> values.
      /// The default value is <see cref="F:DropDownPosition.Auto" />.
      /// </value>
      [DefaultValue(DropDownPosition.Auto)]
      [ResourceDescription(ResourceKeys.DropDownPosition)]
      [LayoutCategory]
      public DropDownPosition DropDownPosition
      {
         get
         {
            return _impl.DropDownPosition;
         }
         set
         {
            _impl.DropDownPosition = value;
         }
      }

      /// <summary>
      /// Gets or sets the width of the drop down list. 
      /// </summary>
      /// <value>
      /// The width, in pixels, of the drop down list.
      /// The default value is the width of the control.
      /// </value>
      [LayoutCategory]
      [ResourceDescription(ResourceKeys.DropDownWidth)]
      public int DropDownWidth
      {
         get
         {
            return _impl.DropDownWidth;
         }
         set
         {
            _impl.DropDownWidth = value;
         }
      }

      /// <exclude/><hidden/>
      void ResetDropDownWidth()
      {
         // Reset makes the drop-down as wide as the control is now. If the control is later
         // resized, DropDownWidth does not follow.
         DropDownWidth = Width;
      }

      /// <exclude/><hidden/>
      bool ShouldSerializeDropDownWidth()
      {
         // Written out only when auto-resizing is off and the width differs from the control's.
         // For example, with None, Width 144 and DropDownWidth 200 the width is serialized; with
         // BestFit it never is, whatever the width.
         return _impl.DropDownAutoResizeMethod == ListDropDownAutoResizeMethod.None && DropDownWidth != Width;
      }
      #endregion
      #region Other

      /// <summary>
      /// Summary layout style information for the control.
      /// </summary>
      /// <value>
      /// The layout information for the control.
      /// </value>
      [Browsable(false)]
      public ListLayoutInfo ListLayoutInfo
      {
         get
         {
            return _impl.LayoutInfo;
         }
      }

      /// <summary>
      /// Gets or sets a value specifying whether the combo list is dropped.
      /// </summary>
      /// <value>
      /// True if the combo list is dropped; otherwise false.
      /// The default value is false.
      /// </value>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public bool DroppedDown
      {
         get
         {
            return _impl.DroppedDown;
         }
         [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)]
         set
         {
            _impl.DroppedDown = value;
         }
      }
      #endregion
      #region Base Class Overrides

      #region Size

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      [Browsable(false)]
      protected override Size DefaultSize
      {
         get
         {
            // The default width is a fixed 144 pixels. The height follows BorderStyle and the font
            // through GetDefaultHeight.
            return new Size(144, GetDefaultHeight());
         }
      }
      #endregion
      #region Misc

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public override bool Focused
      {
         get
         {
            // The control also reports focus when the helper holds it, not only when the control
            // itself does.
            if (base.Focused)
            {
               return true;
            }

            // _impl can be null before the helper is created and after Dispose, so the helper is
            // consulted only when present.
            return _impl != null && _impl.HasFocus;
         }
      }
      #endregion
      #region Event Passthroughts

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected override void OnBackColorChanged(EventArgs e)
      {
         // The helper is told before base raises BackColorChanged, so handlers of that event see a
         // helper already updated. The other passthroughs keep the same order except RightToLeft.
         if (_impl != null)
         {
            _impl.OnBackColorChangedUIParent();
         }
         base.OnBackColorChanged(e);
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected override void OnContextMenuChanged(EventArgs e)
      {
         if (_impl != null)
         {
            _impl.OnContextMenuChangedUIParent();
         }
         base.OnContextMenuChanged(e);
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected override void OnContextMenuStripChanged(EventArgs e)
      {
         if (_impl != null)
         {
            _impl.OnContextMenuStripChangedUIParent();
         }
         base.OnContextMenuStripChanged(e);
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode=true)]
      protected override void OnEnabledChanged(EventArgs e)
      {
         if (_impl != null)
         {
            _impl.OnEnabledChangedUIParent();
         }
         base.OnEnabledChanged(e);
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected override void OnForeColorChanged(EventArgs e)
      {
         if (_impl != null)
         {
            _impl.OnForeColorChangedUIParent();
         }
         base.OnForeColorChanged(e);
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected internal override void OnReadOnlyChanged(EventArgs e)
      {
         if (_impl != null)
         {
            _impl.OnReadOnlyChangedUIParent();
         }
         base.OnReadOnlyChanged(e);
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected override void OnRightToLeftChanged(EventArgs e)
      {
         // Unlike the other passthroughs, base runs first here and the helper is notified
         // afterwards.
         base.OnRightToLeftChanged(e);
         if (_impl != null)
         {
            _impl.OnRightToLeftChangedUIParent();
         }
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode=true)]
      protected override void OnVisibleChanged(EventArgs e)
      {
         if (_impl != null)
         {
            _impl.OnVisibleChangedUIParent();
         }
         base.OnVisibleChanged(e);
      }
      #endregion
      #region Painting

      internal void RefreshBaseState()
      {
         // Calls base directly and skips the override below. This gives the helper a way to reach
         // the plain repaint without being sent back to itself.
         base.Repaint();
      }

      internal void InvalidateRegionDirect(Rectangle clipRect)
      {
         // Likewise calls base directly, bypassing the InvalidateRegion override.
         base.InvalidateRegion(clipRect);
      }

      internal override void Repaint()
      {
         // For DropDown and DropDownList, painting goes to the helper, and only when
         // IsReadyToPaint returns true. Otherwise nothing is painted. Only Simple keeps the base
         // behavior.
         if (_impl.DropDownStyle != ComboBoxStyle.Simple)
         {
            if (IsReadyToPaint())
            {
               _impl.OnPaintBackAdd();
            }
         }
         else
         {
            base.Repaint();
         }
      }

      internal override void InvalidateRegion(Rectangle clipRect)
      {
         // Same routing as Repaint: styles other than Simple hand the clip rectangle to the
         // helper, and only while the control is ready to paint.
         if (_impl.DropDownStyle != ComboBoxStyle.Simple)
         {
            if (IsReadyToPaint())
            {
               _impl.OnPaintWorkArea(clipRect);
            }
         }
         else
         {
            base.InvalidateRegion(clipRect);
         }
      }
      #endregion
      #region Reset

      /// <exclude/>
      public override void Reset()
      {
         // Bit 4 of stateFlags is set while base.Reset runs. The finally block clears it and
         // releases graphics even if the reset throws.
         stateFlags |= 4;
         try
         {
            base.Reset();

            // Disable Tab Stop
            SetStyle(ControlStyles.Selectable, false);
         }
         finally
         {
            stateFlags &= ~4;
            ReleaseGraphics();
         }
         // Invalidate and ControlReset are reached only when base.Reset completed without
         // throwing.
         Invalidate();
         OnControlReset(EventArgs.Empty);
      }
      #endregion
      #endregion
      #endregion
      #region Obscure Methods and Members

      #region Base Class Overrides

      #region Base Class and Event Overrides

      /// <summary>
      /// The methods in this region expose protected Control members to the helper. Each one simply
      /// forwards the call.
      /// </summary>
      internal bool CheckInputChar(char charCode)
      {
         return IsInputChar(charCode);
      }

      internal bool CheckInputKey(Keys keyData)
      {
         return IsInputKey(keyData);
      }

      internal void HandleKeyDown(KeyEventArgs e)
      {
         OnKeyDown(e);
      }

      internal void HandleKeyPress(KeyPressEventArgs e)
      {
         OnKeyPress(e);
      }

      internal void HandleKeyUp(KeyEventArgs e)
      {
         OnKeyUp(e);
      }

      internal bool ProcessDialogKeyInput(Keys keyData)
      {
         return ProcessDialogKey(keyData);
      }
      #endregion
      #region Misc - Not Documented

      internal int GetDefaultHeight()
      {
         // The border counts twice and 4 pixels are added. For example, a BorderStyle value of 1
         // and a font height of 13 give 1*2+13+4 = 19. checked turns an overflow into
         // OverflowException.
         return checked((int)BorderStyle * 2 + GetFontHeight() + 4);
      }

      internal int MeasureTextHeight()
      {
         // The Graphics object is created for this measurement only and disposed when it returns.
         using (Graphics graphics = CreateGraphics())
         {
            int defHeight = FontMeasure.GetHeight(Font, graphics);
            // The border counts once and 2 pixels are added. For example, a BorderStyle value of 1
            // and a measured height of 13 give 1+13+2 = 16.
            return checked((int)BorderStyle + defHeight + 2);
         }
      }

      internal ComboLayoutHelper GetComboHelper()
      {
         // The drop-down paints the list through the helper.
         return _impl;
      }

      internal void FocusEditor()
      {
         _impl.FocusEditBox();
      }

      internal ComboLayoutHelper GetOrCreateComboHelper()
      {
         // This creates the helper on demand, for example when it is needed before creation has
         // happened, so callers always get a helper.
         if (_impl == null)
         {
            _CreateImpl();
         }
         return _impl;
      }

      internal void HandleGotFocus(EventArgs e)
      {
         OnGotFocus(e);
      }

      internal void HandleLostFocus(EventArgs e)
      {
         OnLostFocus(e);
      }

      internal void HandleMouseDown(MouseEventArgs e)
      {
         OnMouseDown(e);
      }

      internal void HandleMouseEnter(EventArgs e)
      {
         OnMouseEnter(e);
      }

      internal void HandleMouseLeave(EventArgs e)
      {
         OnMouseLeave(e);
      }

      internal void HandleMouseMove(MouseEventArgs e)
      {
         OnMouseMove(e);
      }

      internal void HandleMouseUp(MouseEventArgs e)
      {
         OnMouseUp(e);
      }

      internal void HandleTextChanged(EventArgs e)
      {
         OnTextChanged(e);
      }
      #endregion
      #endregion
      #endregion
   }
}
