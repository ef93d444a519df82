using System;
using System.ComponentModel;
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
   /// Represents a single or multiple column list box control that displays tabular data.
   /// </summary>
   /// <seealso cref="T:itCombo" />
   [ResourceDescription(ResourceKeys.itListDescription)]
   [Docking(DockingBehavior.Ask)]
   [LicenseProvider(typeof(ThemedControlLicenseProvider))]
   [ToolboxItem(true), ToolboxBitmap(typeof(ThemedControlBase), "itList.bmp")]
   [LookupBindingProperties("DataSource", "AutoFindMember", "BoundMember", "BoundItem")]
   public class itList : ListControlBase
   {
      private ListAccessible _aiAccessor;
      private ListRowManager _impl;

      /// <summary>
      /// Initializes a new instance of the <see cref="T:itList" /> class.
      /// </summary>
      public itList()
      {
         // The license is checked against itList itself. Bit 1024 is set only when the instance is
         // a derived class.
         Type eType = typeof(itList);
         LicenseManager.Validate(eType);
         if (GetType() != eType)
         {
            stateFlags |= 1024;
         }
      }

      internal override ListRowManager CreateListHelper()
      {
         // Assigns the field as it returns. The properties and SetSelected overloads below depend
         // on this having run.
         return _impl = new ListRowManager(this);
      }

      /// <summary>
      /// Releases the resources used by the control.
      /// </summary>
      /// <param name="disposing">True to release both managed and unmanaged resources.</param>
      protected override void Dispose(bool disposing)
      {
         // Both references are dropped before base disposal. Properties that read _impl throw
         // afterwards, and a new accessible object would be built on the next request.
         _impl = null;
         _aiAccessor = null;
         base.Dispose(disposing);
      }
      #region Appearance - Not Documented

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Never)]
      protected sealed override AccessibleObject CreateAccessibilityInstance()
      {
         // Created lazily and cached until Dispose. The method is sealed, so derived lists always
         // use ListAccessible.
         if (_aiAccessor == null)
         {
            _aiAccessor = new ListAccessible(this);
         }
         return _aiAccessor;
      }
      #endregion
      #region Events

      #region AutoFindMemberChanged

      /// <summary>
      /// Raised after the <see cref="P:itList.AutoFindMember" /> property has changed.
      /// </summary>
      /// <seealso cref="M:itList.OnAutoFindMemberChanged(System.EventArgs)" />
      [PropertyChangedCategory]
      public event EventHandler AutoFindMemberChanged
      {
         add
         {
            // Shares HandlerKey.MemberChanged with itCombo.EditMemberChanged. Only the event name
            // differs between the two controls.
            AddHandler(HandlerKey.MemberChanged, value);
         }
         remove
         {
            RemoveHandler(HandlerKey.MemberChanged, value);
         }
      }

      /// <summary>
      /// Raises the <see cref="E:itList.AutoFindMemberChanged" /> event.
      /// </summary>
      /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      protected virtual internal void OnAutoFindMemberChanged(EventArgs e)
      {
         if (e == null)
         {
            return;
         }
         // A null argument or a missing handler means nothing is raised.
         EventHandler hHandler = GetHandler(HandlerKey.MemberChanged) as EventHandler;
         if (hHandler != null)
         {
            hHandler(this, e);
         }
      }
      #endregion
      #endregion
      #region Properties

      #region Appearance

      /// <exclude/><hidden/>
      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public override string Text
      {
         get
         {
            // The list has no text of its own. Reading Text always returns null, and setting it
            // always throws NotSupportedException.
            return null;
         }
         set
         {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.PropertyReadOnlyMsg));
         }
      }

      /// <exclude/>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public override void ResetText()
      {
      }

      /// <exclude/><hidden/>
      bool ShouldSerializeText()
      {
         // Never serialized; together with the empty ResetText, the designer never writes or
         // resets Text.
         return false;
      }
      #endregion
      #region Behavior

      /// <summary>
      /// Gets or sets the index of the column containing the row text used to search the list.
      /// </summary>
      /// <value>
      /// The zero-based index of the column containing the row text used to search the list.
      /// The default value is 0.
      /// </value>
      [BehaviorCategory]
      [DefaultValue(0)]
      [ResourceDescription(ResourceKeys.AutoFindCol)]
      public int AutoFindCol
      {
         get
         {
            return _impl.CurrentIndex;
         }
         set
         {
            // While AutoFindMember is set, -1 is ignored and any other column index throws
            // InvalidOperationException. The column is stored only when AutoFindMember is null.
            if (_impl.BindingMember != null)
            {
               if (value == -1)
               {
                  return;
               }

               throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NotWhenAutoFindMemberMsg));
            }
            _impl.CurrentIndex = value;
         }
      }

      /// <summary>
      /// Gets or sets the property or setting to get the auto find text from.
      /// </summary>
      /// <value>
      /// A field, property, or setting to get the auto find text from. The default value is null.
      /// </value>
      /// <seealso cref="P:itList.AutoFindCol" />
      [BehaviorCategory]
      [DefaultValue(null)]
      [ResourceDescription(ResourceKeys.AutoFindMember)]
      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
      [TypeConverter(typeof(OptionalTypeConverter))]
      public string AutoFindMember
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
      /// Gets or sets a value indicating whether one or multiple list items can be selected.
      /// </summary>
      /// <value>
      /// One of the <see cref="T:SelectionMode" /> values.
      /// The default value is <see cref="F:SelectionMode.One" />.
      /// </value>
      [ResourceDescription(ResourceKeys.SelectionMode)]
      [DefaultValue(SelectionMode.One)]
      [BehaviorCategory]
      public SelectionMode SelectionMode
      {
         get
         {
            return _impl.SelectionMode;
         }
         set
         {
            _impl.SelectionMode = value;
         }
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
      public ListLayoutInfo LayoutInfo
      {
         get
         {
            return _impl.LayoutInfo;
         }
      }
      #endregion
      #region Methods

      #region Access to Selection

      /// <summary>
      /// Gets an array of the selected rows.
      /// </summary>
      /// <returns>
      /// An array of the selected rows.
      /// </returns>
      public int[] GetSelectedRows()
      {
         return _impl.GetSelectedIndices();
      }

      /// <summary>
      /// Gets the total number of selected list items.
      /// </summary>
      /// <value>
      /// The total number of selected list items.
      /// </value>
      [Browsable(false)]
      public int SelectedCount
      {
         get
         {
            return _impl.GetSelectedCount();
         }
      }
      #endregion
      #region Modify Selection

      /// <summary>
      /// Selects or deselects a range of rows.
      /// </summary>
      /// <param name="row1">The first row in the range of rows to select or deselect. This can be the same value as <i>row2</i>.</param>
      /// <param name="row2">The last row in the range of rows to select or deselect. This can be the same value as <i>row1</i>.</param>
      /// <param name="selected">True if the range of rows should be selected, false if it should be deselected.</param>
      public void SetSelected(int row1, int row2, bool selected)
      {
         // Each SetSelected overload hands the helper's result to ReportChange with a null first
         // argument and both flags false, so all selection changes take the same path.
         ReportChange(null, _impl.SetRangeSelected(row1, row2, selected), false, false);
      }

      /// <summary>
      /// Selects or deselects a range of rows according to an array of values.
      /// </summary>
      /// <param name="startIndex">The zero-based index of the first row to select or deselect.</param>
      /// <param name="count">The number of rows in the range.</param>
      /// <param name="selected">An array containing the new selection status of the corresponding rows.</param>
      public void SetSelected(int startIndex, int count, bool[] selected)
      {
         ReportChange(null, _impl.SetSelectedFlags(startIndex, count, selected), false, false);
      }

      /// <summary>
      /// Selects or deselects the specified rows.
      /// </summary>
      /// <param name="rows">An array of rows to select or deselect.</param>
      /// <param name="selected">True if the rows should be selected, false if they should be deselected.</param>
      public void SetSelected(int[] rows, bool selected)
      {
         ReportChange(null, _impl.SetRowsSelected(rows, selected), false, false);
      }

      /// <summary>
      /// Selects or deselects rows using a single <see cref="T:MatchInfo" /> object.
      /// </summary>
      /// <param name="col">The index of the column containing the data that is being compared.</param>
      /// <param name="compareTo">The data value to compare.</param>
      /// <param name="compareMethod">A value specifying the method used to compare the data value.</param>
      /// <param name="selected">False if the matching rows should be deselected, true if they should be selected.</param>
      /// <param name="clearExisting">True if the new selection status replaces any existing selection status.</param>
      public void SetSelected(int col, object compareTo, CompareMethod compareMethod, bool selected, bool clearExisting)
      {
         // The single MatchInfo reaches SelectMatches through params and arrives as a one-element
         // array.
         SelectMatches(selected, clearExisting, new MatchInfo(col, compareTo, compareMethod));
      }

      /// <summary>
      /// Selects or deselects rows using a single <see cref="T:MatchInfo" /> object.
      /// </summary>
      /// <param name="col">The index of the column containing the data that is being compared.</param>
      /// <param name="compareTo">The data value to compare.</param>
      /// <param name="compareMethod">A value specifying the method used to compare the data value.</param>
      /// <param name="compareUIText">True to compare the string representation; false to compare the value.</param>
      /// <param name="selected">False if the matching rows should be deselected, true if they should be selected.</param>
      /// <param name="clearExisting">True if the new selection status replaces any existing selection status.</param>
      public void SetSelected(int col, string compareTo, CompareMethod compareMethod, bool compareUIText, bool selected, bool clearExisting)
      {
         SelectMatches(selected, clearExisting, new MatchInfo(col, compareTo, compareMethod, compareUIText));
      }

      /// <summary>
      /// Selects or deselects rows using a single <see cref="T:MatchInfo" /> object.
      /// </summary>
      /// <param name="col">The index of the column containing the data that is being compared.</param>
      /// <param name="regularExpression">The regular expression to match.</param>
      /// <param name="compareUIText">True to compare the string representation; false to compare the value.</param>
      /// <param name="selected">False if the matching rows should be deselected, true if they should be selected.</param>
      /// <param name="clearExisting">True if the new selection status replaces any existing selection status.</param>
      public void SetSelected(int col, string regularExpression, bool compareUIText, bool selected, bool clearExisting)
      {
         SelectMatches(selected, clearExisting, new MatchInfo(col, regularExpression, compareUIText));
      }

      /// <summary>
      /// Selects or deselects rows using an array of <see cref="T:MatchInfo" /> objects.
      /// </summary>
      /// <param name="info">An array of <see cref="T:MatchInfo" /> objects.</param>
      /// <param name="selected">False if the matching rows should be deselected, true if they should be selected.</param>
      /// <param name="clearExisting">True if the new selection status replaces any existing selection status.</param>
      public void SetSelected(MatchInfo[] info, bool selected, bool clearExisting)
      {
         // The caller's array is passed on as it is, so a null or empty array reaches
         // SelectByMatch unchanged.
         SelectMatches(selected, clearExisting, info);
      }

      /// <summary>
      /// Selects or deselects rows using a <see cref="T:MatchRowCallback" /> callback.
      /// </summary>
      /// <param name="callback">The callback that indicates whether a row matches.</param>
      /// <param name="selected">False if the matching rows should be deselected, true if they should be selected.</param>
      /// <param name="clearExisting">True if the new selection status replaces any existing selection status.</param>
      public void SetSelected(MatchRowCallback callback, bool selected, bool clearExisting)
      {
         ReportChange(null, _impl.SelectByCallback(callback, selected, clearExisting), false, false);
      }

      /// <summary>
      /// params lets single-criterion overloads and array callers share this one path into
      /// SelectByMatch.
      /// </summary>
      private void SelectMatches(bool selected, bool clearExisting, params MatchInfo[] info)
      {
         ReportChange(null, _impl.SelectByMatch(info, selected, clearExisting), false, false);
      }
      #endregion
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
            // The default size is a fixed 148 by 148 pixels; it does not depend on the font.
            return new Size(148, 148);
         }
      }
      #endregion
      #region Reset

      /// <exclude/>
      public override void Reset()
      {
         // Bit 4 is held during base.Reset and cleared in finally, as in itCombo. Unlike the
         // combo, Selectable is not changed here.
         stateFlags |= 4;
         try
         {
            base.Reset();
         }
         finally
         {
            stateFlags &= ~4;
            ReleaseGraphics();
         }
         // Repaint and ControlReset happen only when base.Reset did not throw.
         Invalidate();
         OnControlReset(EventArgs.Empty);
      }
      #endregion
      #endregion
      #endregion
   }
}
