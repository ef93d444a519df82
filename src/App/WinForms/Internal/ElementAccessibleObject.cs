/*
 * Represents one element of an AccessibleObjectBase owner as a framework AccessibleObject,
 * forwarding queries to the owner with the stored id; id 0 stands for the owner itself. Each
 * element-addressed member resolves the id through the owner's GetAccessibleElement and passes the
 * id, element and element id to the matching owner method. COMExceptions with 0x80020003 or code 1
 * become null or a silent return, the range code in GetChild becomes ArgumentOutOfRangeException,
 * and other codes are rethrown. ToAccessibleObject turns results into AccessibleObject instances
 * and creates new element objects for ids the owner has no object for.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Windows.Forms;

	using Almelix.WinForms.Common;
	
	
	/// <summary> 
	/// Implements accessibility support for a single element of an <see cref="AccessibleObjectBase"/>.
	/// </summary>
	internal sealed partial class ElementAccessibleObject : AccessibleObject {
		/// <summary>
		/// The owner whose IAccessible members every property and method here forwards to.
		/// </summary>
		private readonly AccessibleObjectBase owner;

		/// <summary>
		/// Child id of the represented element. The one-argument constructor leaves it at 0,
		/// meaning the owner itself.
		/// </summary>
		private readonly int id;

		/// <summary>
		/// Instantiate an <see cref="ElementAccessibleObject"/>, representing the specified <see cref="AccessibleObjectBase"/> itself.
		/// </summary>
		internal ElementAccessibleObject(AccessibleObjectBase owner) {
			this.owner = owner;
		}

		/// <summary>
		/// Instantiate an <see cref="ElementAccessibleObject"/>, representing the element of the
		/// specified <see cref="AccessibleObjectBase"/> with the given child id.
		/// </summary>
		internal ElementAccessibleObject(AccessibleObjectBase owner, int id) {
			this.owner = owner;
            this.id = id;
		}

		/// <summary>
		/// GetAccessibleElement fills childID with the element-level id (seeded as -1), and each
		/// call passes the child id, the element kind and that element id together.
		/// </summary>
		public override void DoDefaultAction() {
			try {
				int childID = -1;
				AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
				owner.DoDefaultAction(this.id, element, childID);
			}
			catch (COMException ex) {
				if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
					return;
				throw;
			}
		}

		/// <summary>
		/// Bounds, Role and State have no catch, so any COMException from the owner reaches the
		/// caller.
		/// </summary>
		public override Rectangle Bounds {
			get {
				int childID = -1;
				AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
				return owner.GetLocation(this.id, element, childID);
			}
		}

		public override string DefaultAction {
			get {
				try {
					int childID = -1;
					AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
					return owner.GetDefaultAction(this.id, element, childID);
				}
				catch (COMException ex) {
					if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
						return null;
					throw;
				}
			}
		}

		public override string Description {
			get {
				try {
					int childID = -1;
					AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
					return owner.GetDescription(this.id, element, childID);
				}
				catch (COMException ex) {
					if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
						return null;
					throw;
				}
			}
		}

		public override AccessibleObject GetChild(int index) {
			// Index 0 is child id 1. Checked arithmetic makes int.MaxValue overflow, and negative
			// indexes give ids of 0 or less, which are rejected here.
			int childIndex = checked(index + 1);
			if (childIndex <= 0)
				throw new ArgumentOutOfRangeException("index");

			Accessibility.IAccessible child;
			try {
				int childID = -1;
				AccessibleElement element = owner.GetAccessibleElement(childIndex, ref childID);
				child = owner.GetChild(childIndex, element, childID);
			}
			catch (COMException ex) {
				// -2147024809 is the signed form of 0x80070057, the range code the hooks throw for
				// ids above ChildCount.
				if(ex.ErrorCode == -2147024809)
					throw new ArgumentOutOfRangeException("index");	
				
				// Code 1 means the owner has no separate object for this child, so a new element
				// object for the same id is returned in its place.
				if(ex.ErrorCode == 1)
					return new ElementAccessibleObject(owner, childIndex);

				// Otherwise, we re-throw
				throw;
			}

			// A real child from the owner is mapped through ToAccessibleObject, and a null child
			// also yields a new element object. This method therefore returns null only when that
			// mapping does.
			if (child != null)
				return this.ToAccessibleObject(child);
			return new ElementAccessibleObject(owner, childIndex);
		}

		public override int GetChildCount() {
			// An object that stands for a single element has no children of its own.
			return this.id != 0 ? 0 : owner.ChildCount();
		}

		public override AccessibleObject GetFocused() {
			try {
				return ToAccessibleObject(owner.FocusedChild);
			}
			catch (COMException ex) {
				if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
					return null;
				throw;
			}
		}

		public override AccessibleObject GetSelected() {
			try {
				return ToAccessibleObject(owner.Selection);
			}
			catch (COMException ex) {
				if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
					return null;
				throw;
			}
		}

		public override int GetHelpTopic(out string fileName) {
			fileName = null;
			return -1;
		}

		public override string Help {
			get { return null; }
		}

		public override AccessibleObject HitTest(int x, int y) {
			try {
				return ToAccessibleObject(owner.HitTest(new Point(x, y)));
			}
			catch (COMException ex) {
				if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
					return null;
				throw;
			}
		}

		public override string KeyboardShortcut {
			get {
				try {
					int childID = -1;
					AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
					return owner.GetKeyboardShortcut(this.id, element, childID);
				}
				catch (COMException ex) {
					if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
						return null;
					throw;
				}
			}
		}

		public override string Name {
			get {
				try {
					int childID = -1;
					AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
					return owner.GetName(this.id, element, childID);
				}
				catch (COMException ex) {
					if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
						return null;
					throw;
				}
			}
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir) {
			try {
				int childID = -1;
				AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
				// Navigation starts from this element's id. The result is mapped like any other
				// owner result, so an int id may come back as a new element object.
				return ToAccessibleObject(owner.Navigate(this.id, element, childID, navdir));
			}
			catch (COMException ex) {
				if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
					return null;
				throw;
			}
		}

		public override AccessibleObject Parent {
			get {			
				Accessibility.IAccessible parent;
				try {
					// Every element reports the owner's parent, not the owner itself, as its
					// parent, and only code 1 is treated as having no parent.
					parent = owner.ParentAccessible;
				}
				catch (COMException ex) {
					// No parent is available.
					if (ex.ErrorCode == 1)
						return null;
				
					throw;
				}
				
				if (parent != null)
					return ToAccessibleObject(parent);

				return null;
			}
		}

		public override void Select(AccessibleSelection flags) {
			try {
				int childID =  -1;
				AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
				owner.Select(this.id, element, childID, flags);
			}
			catch (COMException ex) {
				if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
					return;
				throw;
			}
		}

		public override AccessibleRole Role {
			get {
				int childID = -1;
				AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
				return owner.GetRole(this.id, element, childID);
			}
		}
	
		public override AccessibleStates State {
			get {
				int childID = -1;
				AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
				return (AccessibleStates) owner.GetState(this.id, element, childID);
			}
		}
	
		public override string Value {
			get {
				try {
					int childID = -1;
					AccessibleElement element = owner.GetAccessibleElement(this.id, ref childID);
					return owner.GetValue(this.id, element, childID);
				}
				catch (COMException ex) {
					if (ex.ErrorCode == unchecked((int) 0x80020003) || ex.ErrorCode == 1)
						return null;
					throw;
				}
			}
		}

        /// <summary>
        /// Attempts to take an <see cref="object"/> from the <see cref="Accessibility.IAccessible"/>
        /// interface, and turn it into an <see cref="AccessibleObject"/>.
        /// </summary>
        private AccessibleObject ToAccessibleObject(object value) {
            if (value == null) {
                return null;
            }
            // The owner maps to this object, whatever id this object holds.
            if (value == (object) this.owner) {
                return this;
            }

            // Another AccessibleObjectBase is represented by its InnerAccessibleObject.
            AccessibleObjectBase item = value as AccessibleObjectBase;
            if (item != null) {
                return item.InnerAccessibleObject;
            }
            // An int child id is resolved through GetChild(id - 1), which adds the 1 back; for
            // example, id 2 calls GetChild(1) and looks up id 2. A null result there yields a new
            // element object for the id.
            if (value is int) {
                int childID = (int) value;
                if (childID == 0) {
                    return this;
                }
                value = this.GetChild(checked(childID - 1));
                if (value == null) {
                    return new ElementAccessibleObject(this.owner, childID);
                }
            }

            return value as AccessibleObject;
        }
	}
}
