using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Accessibility;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Base accessible object class for a list.
	/// </summary>
	internal abstract partial class ListAccessibleBase : AccessibleObjectBase
	{
		/// <summary>
		/// The list accessible object this object belongs to.
		/// </summary>
		private readonly ListAccessible parent;

		#region Construction/Destruction

		/// <summary>
		/// Initializes a new instance of a list base accessible object.
		/// </summary>
		/// <param name="owner">The parent of this object.</param>
        internal ListAccessibleBase( ListAccessible owner )
		{
			// Every shared accessor below forwards to this owner, so it must not be null.
			parent = owner;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the base accessible object.
		/// </summary>
		/// <value>The base accessible object.</value>
		/// <implements>
		/// IAccessible.accParent
		/// </implements>
		internal sealed override IAccessible ParentAccessible
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Gets the list column collection.
		/// </summary>
		internal ListColumnCollection Columns
		{
			get
			{
				return parent.Columns;
			}
		}

		/// <summary>
		/// Gets the owning <see cref="ListControlBase"/>.
		/// </summary>
		internal ListControlBase ListControl
		{
			get
			{
				return parent.ListControl;
			}
		}

		/// <summary>
		/// Gets the parent object.
		/// </summary>
		/// <value>The parent list accessible object.</value>
		internal ListAccessible ParentList
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Gets the list.
		/// </summary>
		internal ListRowManager RowManager
		{
			get
			{
				return parent.Rows;
			}
		}
		#endregion
	}
}
