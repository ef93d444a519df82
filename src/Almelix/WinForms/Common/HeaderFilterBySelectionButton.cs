using System;
using System.ComponentModel;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common
{
	/// <summary>
	/// This UI button is a special type of button that is 
	/// used for filtering by selection.
	/// </summary>
	public class HeaderFilterBySelectionButton:UIButton,ICloneable
	{
		/// <summary>
		/// Copy constructor used only by Clone. The base constructor copies UIButton state, and the
		/// strings are copied here, so any new field must be added here as well.
		/// </summary>
		private HeaderFilterBySelectionButton(
			HeaderFilterBySelectionButton copyFrom):base(copyFrom)
		{
			this.accessibleName=copyFrom.accessibleName;
			this.accessibleDescription=copyFrom.accessibleDescription;
			this.tooltipText=copyFrom.tooltipText;
		}

		/// <summary>
		/// Initializes a new instance of the HeaderFilterBySelectionButton class.
		/// </summary>
		public HeaderFilterBySelectionButton(
			):base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the HeaderFilterBySelectionButton class
		/// with the specified parameters.
		/// </summary>
		public HeaderFilterBySelectionButton(
			string tooltipText):base()
		{
			// A null tooltip is allowed and is the same as the default.
			this.tooltipText=tooltipText;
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
		[AccessibilityCategory]
		[DefaultValue(null)]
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
		/// Gets or sets the string of text to display 
		/// as a tooltip for this HeaderFilterBySelectionButton.
		/// </summary>
		[ResourceDescription(ResourceKeys.TooltipText)]
		[BehaviorCategory]
		[DefaultValue(null)]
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

		/// <summary>
		/// Explicit ICloneable implementation that forwards to the strongly typed Clone, so callers
		/// holding the concrete type get the right return type without a cast.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object ICloneable.Clone(
			)
		{
			return Clone();
		}

		/// <summary>
		/// Returns a duplicate of this instance of 
		/// the HeaderFilterBySelectionButton class.
		/// </summary>
		public HeaderFilterBySelectionButton Clone(
			)
		{
			// The copied strings are immutable, so sharing them between the original and the clone
			// is harmless.
			HeaderFilterBySelectionButton newButton=new HeaderFilterBySelectionButton(this);
			return newButton;
		}

		#endregion ICloneable methods

		#region Object methods

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override string ToString(
			)
		{
			// Returns the type name only, with no instance data.
			return "HeaderFilterBySelectionButton";
		}

		#endregion Object methods
	}
}
