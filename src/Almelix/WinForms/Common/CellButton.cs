using System;
using System.ComponentModel;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common
{
	/// <summary>
	/// This UI button is a special type of button that is 
	/// used for button cells.
	/// </summary>
	public class CellButton:UIButton,ICloneable
	{
		/// <summary>
		/// Copy constructor used only by Clone. The base constructor copies whatever UIButton
		/// holds, and this body copies the three strings, so a field added to this class must also
		/// be copied here or clones will lose it.
		/// </summary>
		private CellButton(
			CellButton copyFrom):base(copyFrom)
		{
			this.accessibleName = copyFrom.accessibleName;
			this.accessibleDescription = copyFrom.accessibleDescription;
			this.tooltipText = copyFrom.tooltipText;
		}

		/// <summary>
		/// Initializes a new instance of the CellButton class.
		/// </summary>
		public CellButton(
			):base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the CellButton class
		/// with the specified parameters.
		/// </summary>
		public CellButton(
			string tooltipText):base()
		{
			// A null tooltip is accepted and matches the property's default of null.
			this.tooltipText=tooltipText;
		}

		/// <summary>
		/// Gets or sets the 
		/// System.Windows.Forms.AccessibleObject.Name property value.
		/// </summary>
		[AccessibilityCategory]
		[ResourceDescription(ResourceKeys.AccessibleName)]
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
		[DefaultValue(null)]
		[ResourceDescription(ResourceKeys.AccessibleDescription)]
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
		/// Gets or sets the string of text to display 
		/// as a tooltip for this CellButton.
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
		/// The explicit interface member forwards to the typed Clone so both paths yield the same
		/// copy.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object ICloneable.Clone(
			)
		{
			return Clone();
		}

		/// <summary>
		/// Returns a duplicate of this instance of the CellButton class.
		/// </summary>
		public CellButton Clone(
			)
		{
			// The strings are shared rather than duplicated, which is harmless because strings are
			// immutable.
			CellButton newButton=new CellButton(this);
			return newButton;
		}

		#endregion ICloneable methods

		#region Object methods

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override string ToString(
			)
		{
			// Returns a fixed name, so the text never reflects the tooltip or accessible name.
			return "CellButton";
		}

		#endregion Object methods
	}
}
