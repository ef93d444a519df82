using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common
{
	/// <summary>
	/// This UI button is a special type of button that is 
	/// used for the header cells.
	/// </summary>
	public class HeaderButton:UIButton,ICloneable
	{
		/// <summary>
		/// Copy constructor used only by Clone. The image reference is shared with the source, so
		/// disposing it through one button affects the other. The changed handler is not copied, so
		/// a clone starts with no listeners.
		/// </summary>
		private HeaderButton(
			HeaderButton copyFrom):base(copyFrom)
		{
			this.accessibleName=copyFrom.accessibleName;
			this.accessibleDescription=copyFrom.accessibleDescription;
			this.image=copyFrom.image;
			this.state=copyFrom.state;
			this.tooltipText=copyFrom.tooltipText;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class.
		/// </summary>
		public HeaderButton(
			):base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class
		/// with the specified image.
		/// </summary>
		public HeaderButton(
			Image image):base()
		{
			this.image=image;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class
		/// with the specified parameters.
		/// </summary>
		public HeaderButton(
			Image image,
			string tooltipText):base()
		{
			this.image=image;
			this.tooltipText=tooltipText;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class 
		/// with the specified state.
		/// </summary>
		public HeaderButton(
			Image image,
			HeaderButtonState state):base()
		{
			// Checks the state before any field is assigned, so a rejected value leaves the fields
			// at their defaults.
			ArgumentGuard.CheckEnum(state,"state");
			this.image=image;
			this.state=state;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class
		/// with the specified parameters.
		/// </summary>
		public HeaderButton(
			Image image,
			HeaderButtonState state,
			string tooltipText):base()
		{
			ArgumentGuard.CheckEnum(state,"state");
			this.image=image;
			this.state=state;
			this.tooltipText=tooltipText;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class
		/// with the specified state.
		/// </summary>
		public HeaderButton(
			HeaderButtonState state):base()
		{
			ArgumentGuard.CheckEnum(state,"state");
			this.state=state;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class
		/// with the specified parameters.
		/// </summary>
		public HeaderButton(
			HeaderButtonState state,
			string tooltipText):base()
		{
			ArgumentGuard.CheckEnum(state,"state");
			this.state=state;
			this.tooltipText=tooltipText;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderButton class
		/// with the specified parameters.
		/// </summary>
		public HeaderButton(
			string tooltipText):base()
		{
			this.tooltipText=tooltipText;
		}

		/// <summary>
		/// Maps the state to accessibility flags: Enabled gives Focusable, and Stuck gives Checked
		/// plus Focusable. Every other state, including values outside the named ones, reports
		/// Unavailable.
		/// </summary>
		internal AccessibleStates GetAccessibleStates(
			)
		{
			if(this.state==HeaderButtonState.Enabled)
			{
				return AccessibleStates.Focusable;
			}
			if(this.state==HeaderButtonState.Stuck)
			{
				return AccessibleStates.Checked|AccessibleStates.Focusable;
			}
			else
			{
				return AccessibleStates.Unavailable;
			}
		}

		/// <summary>
		/// Gets or sets the 
		/// System.Windows.Forms.AccessibleObject.Name property value.
		/// </summary>
		[ResourceDescription(ResourceKeys.AccessibleName)]
		[AccessibilityCategory]
		[DefaultValue(null)]
		public virtual string AccessibleName
		{
			get
			{
				return this.accessibleName;
			}
			set
			{
				this.accessibleName=value;
			}
		}
		string accessibleName=null;

		/// <summary>
		/// Gets or sets the 
		/// System.Windows.Forms.AccessibleObject.Description property value.
		/// </summary>
		[ResourceDescription(ResourceKeys.AccessibleDescription)]
		[DefaultValue(null)]
		[AccessibilityCategory]
		public virtual string AccessibleDescription
		{
			get
			{
				return this.accessibleDescription;
			}
			set
			{
				this.accessibleDescription=value;
			}
		}
		string accessibleDescription=null;

		/// <summary>
		/// Gets or sets the image to display on the HeaderButton.
		/// </summary>
		[ResourceDescription(ResourceKeys.HeaderButtonImage)]
		[AppearanceCategory]
		public Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				// Compares references only, so assigning the same image again raises no
				// notification.
				if(this.image!=value)
				{
					this.image=value;
					if(this.changed!=null)
					{
						// An image change is reported as Leading and a state change as Trailing,
						// which lets a listener on one handler tell the two apart.
						this.changed(
							ResizeEdge.Leading);
					}
				}
			}
		}
		internal Image image;
		/// <summary>
		/// Designer Reset and ShouldSerialize pair for Image. These replace a DefaultValue
		/// attribute, which cannot hold an Image, and reset goes through the setter so listeners
		/// are notified.
		/// </summary>
		private void ResetImage(
			)
		{
			this.Image=null;
		}
		private bool ShouldSerializeImage(
			)
		{
			return(this.Image!=null);
		}

		/// <summary>
		/// Gets or sets the state of the HeaderButton.
		/// </summary>
		[ResourceDescription(ResourceKeys.HeaderButtonState)]
		[AppearanceCategory]
		[DefaultValue(HeaderButtonState.Enabled)]
		public HeaderButtonState State
		{
			get
			{
				return this.state;
			}
			set
			{
				// The equality test runs before validation, so assigning the current value is a
				// no-op even when it would fail the guard.
				if(this.state!=value)
				{
					ArgumentGuard.CheckEnum(value,"value");
					this.state=value;
					if(this.changed!=null)
					{
						this.changed(
							ResizeEdge.Trailing);
					}
				}
			}
		}
		/// <summary>
		/// Enabled must match the DefaultValue attribute on State, or the designer will serialize
		/// the default.
		/// </summary>
		internal HeaderButtonState state=HeaderButtonState.Enabled;

		/// <summary>
		/// Gets or sets the string of text to display 
		/// as a tooltip for this HeaderButton.
		/// </summary>
		[BehaviorCategory]
		[DefaultValue(null)]
		[ResourceDescription(ResourceKeys.TooltipText)]
		public virtual string TooltipText
		{
			get
			{
				return this.tooltipText;
			}
			set
			{
				this.tooltipText=value;
			}
		}
		string tooltipText=null; 

		#region ICloneable methods

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object ICloneable.Clone(
			)
		{
			return Clone();
		}

		/// <summary>
		/// Returns a duplicate of this instance of the HeaderButton class.
		/// </summary>
		public HeaderButton Clone(
			)
		{
			HeaderButton newButton=new HeaderButton(this);
			return newButton;
		}

		#endregion ICloneable methods

		#region Object methods

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override string ToString(
			)
		{
			return "HeaderButton";
		}

		#endregion Object methods

		#region Private vars and methods

		/// <summary>
		/// Keeps the handler out of serialization so listeners are not persisted with the button.
		/// </summary>
		[NonSerialized]
		private ResizeEdgeHandler changed;
		/// <summary>
		/// Moves one listener from a replaced button to its replacement. Either button may be null,
		/// for example on first assignment or on clearing. Removing a handler that was never added
		/// leaves the delegate unchanged, and combining with a null delegate yields just the
		/// handler.
		/// </summary>
		internal static void TransferChangedHandler(
			HeaderButton oldButton,
			HeaderButton newButton,
			ResizeEdgeHandler handler)
		{
			if((oldButton!=null))
			{
				oldButton.changed=(ResizeEdgeHandler)System.Delegate.Remove(
					oldButton.changed,(System.Delegate)handler);
			}
			if((newButton!=null))
			{
				newButton.changed=(ResizeEdgeHandler)System.Delegate.Combine(
					newButton.changed,(System.Delegate)handler);
			}
		}

		#endregion Private vars and methods
	}
}
