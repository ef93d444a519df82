#region Namespaces

using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Resources;

using Almelix.WinForms.Common;
using Almelix.WinForms.Design;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;
#endregion

#pragma warning disable 1591

namespace Almelix.WinForms.ListControls
{
  /// <summary>
  /// Contains information about a group header.
  /// </summary>
  [
  Editor(typeof(CloneableValueEditor), typeof(UITypeEditor)),
  TypeConverter(typeof(OptionalExpandableConverter)),
  ]
  public sealed class ListGroupHeaderSettings : ICloneable
  {
    #region Fields

    private HeaderButton m_button1;
    private HeaderButton m_button2;
    private HeaderButton m_button3;
    private HeaderButton m_button4;
    private bool m_isFormattedText;
    private bool m_haveButtons;
    private ShowHideButton m_showHideButton;
    private bool m_isSimple;
    private TextFormatSpec m_sf;
    private string m_text;

    [NonSerialized]
    private ResizeEdgeHandler m_changedEvent;
    #endregion
    
    #region Protected Methods

    /// <summary>
    /// This is the handler passed to the buttons, so a change inside a button is forwarded with the
    /// edge that the button reports.
    /// </summary>
    private void OnChangedEvent(ResizeEdge edge)
    {
      if (m_changedEvent == null)
        return;

      m_changedEvent(edge);
    }
    /// <summary>
    /// Text and format changes are reported as a Leading edge change. Button changes use Both.
    /// </summary>
    private void OnDecorationChanged()
    {
      if (m_changedEvent == null)
        return;

      m_changedEvent(ResizeEdge.Leading);
    }
    private void OnButtonsChanged()
    {
      if (m_changedEvent == null)
        return;

      m_changedEvent(ResizeEdge.Both);
    }

    #endregion
    
    /// <summary>
    /// Moves one handler from the old settings to the new ones. Either side may be null. Because
    /// Delegate.Remove removes only the last matching entry, adding the same handler twice requires
    /// two removals.
    /// </summary>
    internal static void RelinkChangedHandler(ListGroupHeaderSettings oldSettings, ListGroupHeaderSettings newSettings, ResizeEdgeHandler _changedEvent)
    {
      if (oldSettings != null)
        oldSettings.m_changedEvent = Delegate.Remove(oldSettings.m_changedEvent, _changedEvent) as ResizeEdgeHandler;

      if (newSettings != null)
        newSettings.m_changedEvent = Delegate.Combine(newSettings.m_changedEvent, _changedEvent) as ResizeEdgeHandler;
    }

    #region Private Methods
    /// <summary>
    /// The copy does not take over m_changedEvent, so handlers subscribed to the source are not
    /// notified of changes made to the clone.
    /// </summary>
    private ListGroupHeaderSettings(ListGroupHeaderSettings copyFrom)
    {
      // Each button is cloned, so the copy never shares a button instance with the source. The
      // text format spec and the text are assigned directly.
      m_button1 = copyFrom.m_button1 == null ? null : copyFrom.m_button1.Clone();
      m_button2 = copyFrom.m_button2 == null ? null : copyFrom.m_button2.Clone();
      m_button3 = copyFrom.m_button3 == null ? null : copyFrom.m_button3.Clone();
      m_button4 = copyFrom.m_button4 == null ? null : copyFrom.m_button4.Clone();
      m_isFormattedText = copyFrom.m_isFormattedText;
      m_haveButtons = copyFrom.m_haveButtons;
      m_showHideButton = copyFrom.m_showHideButton == null ? null : copyFrom.m_showHideButton.Clone();
      m_isSimple = copyFrom.m_isSimple;
      m_sf = copyFrom.m_sf;
      m_text = copyFrom.m_text;

      // The cloned buttons report their changes to this copy.
      HeaderButton.TransferChangedHandler(null, m_button1, new ResizeEdgeHandler(this.OnChangedEvent));
      HeaderButton.TransferChangedHandler(null, m_button2, new ResizeEdgeHandler(this.OnChangedEvent));
      HeaderButton.TransferChangedHandler(null, m_button3, new ResizeEdgeHandler(this.OnChangedEvent));
      HeaderButton.TransferChangedHandler(null, m_button4, new ResizeEdgeHandler(this.OnChangedEvent));
      ShowHideButton.MoveChangeHandler(null, m_showHideButton, new ResizeEdgeHandler(this.OnChangedEvent));
    }
    /// <summary>
    /// Keeps m_haveButtons in step with the five button fields. It is true while at least one of
    /// Button1 to Button4 or ShowHideButton is set, and false once all five are null.
    /// </summary>
    private void AssureButtons()
    {
      if (m_button1 == null && m_button2 == null && m_button3 == null && m_button4 == null && m_showHideButton == null)
        m_haveButtons = false;
      else
        m_haveButtons = true;
    }
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Initializes a new instance of the ListGroupHeaderSettings class.
    /// </summary>
    public ListGroupHeaderSettings()
    {
      m_sf = TextFormatSpec.WordBreakTextFormat;
    }

    /// <summary>
    /// Initializes a new instance of the ListGroupHeaderSettings class
    /// with the specified text.
    /// </summary>
    /// <param name="text">The display text for the group header.</param>
    public ListGroupHeaderSettings(string text)
      : this()
    {
      m_text = text;
    }

    /// <summary>
    /// Initializes a new instance of the ListGroupHeaderSettings class,
    /// with the specified text and text alignment.
    /// </summary>
    /// <param name="text">The display text for the group header.</param>
    /// <param name="alignment">The text alignment.</param>
    /// <param name="lineAlignment">The vertical text alignment.</param>
    public ListGroupHeaderSettings(string text, StringAlignment alignment, StringAlignment lineAlignment)
    {
      m_sf = TextFormatSpec.CreateAligned(alignment, lineAlignment);
      m_text = text;
    }

    /// <summary>Returns a clone of a ListGroupHeaderSettings object.</summary>
    /// <returns>A newly constructed  clone of this object.</returns>
    public ListGroupHeaderSettings Clone()
    {
      return new ListGroupHeaderSettings(this);
    }

    /// <summary>
    /// Returns a string representation of the current ListGroupHeaderSettings object.
    /// </summary>
    /// <seealso cref="Object.ToString"/>
    /// <returns>The name of the ListGroupHeaderSettings type.</returns>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public override string ToString()
    {
      // Returns a fixed name, so the property grid shows the type rather than the contents.
      return "ListGroupHeaderSettings";
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// This reports whether any button is set, as kept by AssureButtons. Changes to text, alignment
    /// or behaviour do not affect the result.
    /// </summary>
    internal bool IsDirty()
    {
      return m_haveButtons;
    }


    internal TextFormatSpec GetFormat()
    {
      return m_sf;
    }

    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets the alignment of a group header relative to the
    /// bounding rectangle of the header.
    /// </summary>
    [
    DefaultValue(StringAlignment.Near),
    ResourceDescription(ResourceKeys.Alignment),
    AppearanceCategory
    ]
    public StringAlignment Alignment
    {
      get
      {
        return m_sf.Alignment;
      }
      set
      {
        // Listeners are notified only when TrySetAlignment reports that the value changed.
        if (TextFormatSpec.TrySetAlignment(ref m_sf, value))
          OnDecorationChanged();
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="ListGroupHeaderBehavior"/> value which
    /// controls the group header behavior on mouse click.
    /// </summary>
    [
    BehaviorCategory,
    DefaultValue(ListGroupHeaderBehavior.None), 
    ResourceDescription(ResourceKeys.Behavior),
    ]
    public ListGroupHeaderBehavior Behavior
    {
      get
      {
        if (m_isSimple)
          return ListGroupHeaderBehavior.Simple;
        else
          return ListGroupHeaderBehavior.None;
      }
      // Changing the behaviour does not raise a change notification.
      set
      {
        // Assigning the current value skips the switch, so no exception is thrown for it.
        if (Behavior != value)
        {
          switch (value)
          {
            case ListGroupHeaderBehavior.Simple:
              m_isSimple = true;
              break;
            case ListGroupHeaderBehavior.None:
              m_isSimple = false;
              break;
            // Only Simple and None map onto the stored flag. Any other value is rejected even
            // though it would otherwise leave the state unchanged.
            default:
              throw new InvalidEnumArgumentException("value", (int)value, typeof(ListGroupHeaderBehavior));
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the first button in the group header.
    /// </summary>
    [
    ResourceDescription(ResourceKeys.HeaderButton),
    DefaultValue(typeof(HeaderButton), null),
    BehaviorCategory
    ]
    public HeaderButton Button1
    {
      get{return m_button1;}
      set
      {
        if (m_button1 != value)
        {
          // The forwarding handler must move from the old button to the new one before the field
          // is replaced, so the outgoing button stops reporting to this header.
          HeaderButton.TransferChangedHandler(m_button1, value, new ResizeEdgeHandler(this.OnChangedEvent));
          m_button1 = value;
          // The flag is recomputed after the field changes, so it reflects the new value before
          // listeners are notified.
          AssureButtons();

          // Listeners are notified only when a different instance is assigned. Assigning the same
          // button again does nothing.
          OnButtonsChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the second button in the group header.
    /// </summary>
    [
    DefaultValue(typeof(HeaderButton), null),
    ResourceDescription(ResourceKeys.HeaderButton),
    BehaviorCategory
    ]
    public HeaderButton Button2
    {
      get{return m_button2;}
      set
      {
        if (m_button2 != value)
        {
          HeaderButton.TransferChangedHandler(m_button2, value, new ResizeEdgeHandler(this.OnChangedEvent));
          m_button2 = value;
          AssureButtons();

          OnButtonsChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the third button in the group header.
    /// </summary>
    [
    BehaviorCategory,
    DefaultValue(typeof(HeaderButton), null),
    ResourceDescription(ResourceKeys.HeaderButton)
    ]
    public HeaderButton Button3
    {
      get{return m_button3;}
      set
      {
        if (m_button3 != value)
        {
          HeaderButton.TransferChangedHandler(m_button3, value, new ResizeEdgeHandler(this.OnChangedEvent));
          m_button3 = value;
          AssureButtons();

          OnButtonsChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the fourth button in the group header.
    /// </summary>
    [
    ResourceDescription(ResourceKeys.HeaderButton),
    DefaultValue(typeof(HeaderButton), null),
    BehaviorCategory
    ]
    public HeaderButton Button4
    {
      get{return m_button4;}
      set
      {
        if (m_button4 != value)
        {
          HeaderButton.TransferChangedHandler(m_button4, value, new ResizeEdgeHandler(this.OnChangedEvent));
          m_button4 = value;
          AssureButtons();

          OnButtonsChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the string format attributes for a group header.
    /// </summary>
    [
    DefaultValue((StringFormatFlags)0),
    TypeConverter(typeof(StringFormatFlagsConverter)),
    ResourceDescription(ResourceKeys.FormatFlags),
    Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor)),
    AppearanceCategory
    ]
    public StringFormatFlags FormatFlags
    {
      get
      {
        return m_sf.FormatFlags;
      }
      set
      {
        if (TextFormatSpec.TrySetFormatFlags(ref m_sf, value))
          OnDecorationChanged();
      }
    }
    
    /// <summary>
    /// Gets or sets the vertical alignment for a group header.
    /// </summary>
    [
    ResourceDescription(ResourceKeys.LineAlignment),
    DefaultValue(StringAlignment.Center),
    AppearanceCategory
    ]
    public StringAlignment LineAlignment
    {
      get
      {
        return m_sf.LineAlignment;
      }
      set
      {
        if (TextFormatSpec.TrySetLineAlignment(ref m_sf, value))
          OnDecorationChanged();
      }
    }

    /// <summary>
    /// Gets or sets the Show button.
    /// </summary>
    [
    DefaultValue(typeof(ShowHideButton), null),
    BehaviorCategory,
    ResourceDescription(ResourceKeys.ShowHideButton),
    ]
    public ShowHideButton ShowHideButton
    {
      get{return m_showHideButton;}
      set
      {
        if (m_showHideButton != value)
        {
          // Works like the Button1 to Button4 setters, but the handler is moved with
          // ShowHideButton.MoveChangeHandler.
          ShowHideButton.MoveChangeHandler(m_showHideButton, value, new ResizeEdgeHandler(this.OnChangedEvent));
          m_showHideButton = value;
          AssureButtons();

          OnButtonsChanged();
        }
      }
    }
    
    /// <summary>
    /// Gets or sets the tab stops for a group header.
    /// </summary>
    [
    ResourceDescription(ResourceKeys.TabStops),
    DefaultValue((string)null),
    AppearanceCategory
    ]
    public string TabStops
    {
      get
      {
        return m_sf.TabStops;
      }
      set
      {
        if (TextFormatSpec.TrySetTabStops(ref m_sf, value))
          OnDecorationChanged();
      }
    }
    
    /// <summary>
    /// Gets or sets the display text for a group header.
    /// </summary>
    [
    DefaultValue((string)null),
    ResourceDescription(ResourceKeys.Text),
    AppearanceCategory
    ]
    public string Text
    {
      get{return m_text;}
      set
      {
        // Listeners are notified only when the text actually changes, using string equality, so
        // null and empty are treated as different values.
        if (!(m_text == value))
        {
          m_text = value;
          OnDecorationChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the text rendering method used to show the text in the
    /// group header.
    /// </summary>
    [
    ResourceDescription(ResourceKeys.TextRenderMethod),
    AppearanceCategory,
    DefaultValue(TextRenderMethod.Default),
    ]
    public TextRenderMethod TextRenderMethod
    {
      get
      {
        if (m_isFormattedText)
          return  TextRenderMethod.FormattedText;
        else
          return  TextRenderMethod.Default;

      }
      // Only two states are stored in m_isFormattedText. This setter raises no change
      // notification, and other values throw.
      set
      {
        if (TextRenderMethod != value)
        {
          switch (value)
          {
            case TextRenderMethod.FormattedText:
              m_isFormattedText = true;
              break;
            case TextRenderMethod.Default:
              m_isFormattedText = false;
              break;
            default:
              throw new InvalidEnumArgumentException("value", (int)value, typeof(TextRenderMethod));
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the StringTrimming value for a group header.
    /// </summary>
    [
    AppearanceCategory,
    DefaultValue(StringTrimming.Character),
    ResourceDescription(ResourceKeys.Trimming),
    ]
    public StringTrimming Trimming
    {
      get
      {
        return m_sf.Trimming;
      }
      set
      {
        if (TextFormatSpec.TrySetTrimming(ref m_sf, value))
          OnDecorationChanged();
      }
    }
    #endregion
  }
}
