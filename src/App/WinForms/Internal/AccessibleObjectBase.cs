using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Accessibility;

using Almelix.WinForms.Common;

namespace App.WinForms.Internal
{
	/*
	 * This is a helper class providing base implementation for any class that wants
	 * to implement IAccessible interface.
	 */
	internal abstract partial class AccessibleObjectBase : StandardOleMarshalObject, IAccessible, NativeMethods.IEnumVariant, NativeMethods.IEnumVariantCloner, IReflect
	{
		internal const int S_FALSE = 1;
		internal const int E_INVALIDARG = unchecked((int)0x80070057);
		internal const int DISP_E_MEMBERNOTFOUND = unchecked((int)0x80020003);
		internal const int E_FAIL = unchecked((int)0x80004005);

		private static Type reflectType;
		private NativeMethods.IEnumVariant enumerator;
		private AccessibleObject accessibleObject;

		/// <summary>
		/// IReflect is answered from the IAccessible interface type, so late-bound (IDispatch)
		/// callers see only IAccessible members.
		/// </summary>
		static AccessibleObjectBase()
		{
			reflectType = typeof(IAccessible);
		}

		protected AccessibleObjectBase()
		{
		}

		int IAccessible.accChildCount
		{
			get
			{
				return this.ChildCount();
			}
		}

		void IAccessible.accDoDefaultAction(object A_0)
		{
			int ht;
			AccessibleElement id;
			int ia;

			// Every IAccessible entry point follows this order: parse the child id, resolve its
			// element, then dispatch to the overridable method. The -1 passed by ref is a slot
			// that GetAccessibleElement may fill with a sub-index.
			ht	= AccessibleObjectBase.ToChildId(A_0);
			ia	= -1;
			id	= this.GetAccessibleElement(ht, ref ia);
			this.DoDefaultAction(ht, id, ia);
		}

		object IAccessible.accFocus
		{
			get
			{
				object ht = this.ToVariant(this.FocusedChild);
				if (ht == null)
					throw new COMException(null, S_FALSE);
				return ht;
			}
		}

		object IAccessible.accHitTest(int A_0, int A_1)
		{
			object ht = this.ToVariant(this.HitTest(new Point(A_0, A_1)));
			if (ht == null)
				throw new COMException(null, S_FALSE);
			return ht;
		}

		void IAccessible.accLocation(out int A_0, out int A_1, out int A_2, out int A_3, object A_4)
		{
			A_0 = 0;
			A_1 = 0;
			A_2 = 0;
			A_3 = 0;

			int ht;
			AccessibleElement id;
			int ia;

			ht	= AccessibleObjectBase.ToChildId(A_4);
			ia	= -1;
			id	= this.GetAccessibleElement(ht, ref ia);
			Rectangle ib = this.GetLocation(ht, id, ia);

			A_0 = ib.X;
			A_1 = ib.Y;
			A_2 = ib.Width;
			A_3 = ib.Height;
		}

		object IAccessible.accNavigate(int A_0, object A_1)
		{
			AccessibleNavigation ht = (AccessibleNavigation)A_0;
			AccessibleObjectBase.ValidateNavigation(ht);

			int ia = AccessibleObjectBase.ToChildId(A_1);
			int id = -1;
			AccessibleElement ib = this.GetAccessibleElement(ia, ref id);
			object ic = this.ToVariant(this.Navigate(ia, ib, id, ht));
			if (ic == null)
				throw new COMException(null, S_FALSE);
			return ic;
		}

		object IAccessible.accParent
		{
			get
			{
				// Returning itself as parent would give a client an endless loop when walking up
				// the tree, so that case is reported as S_FALSE (no parent).
				IAccessible ht = this.ParentAccessible;
				if (ht != null && !object.ReferenceEquals(ht, this))
					return ht;
				throw new COMException(null, S_FALSE);
			}
		}

		void IAccessible.accSelect(int A_0, object A_1)
		{
			AccessibleSelection ht = (AccessibleSelection)A_0;
			AccessibleObjectBase.ValidateSelection(ht);

			int ia = AccessibleObjectBase.ToChildId(A_1);
			int id = -1;
			AccessibleElement ib = this.GetAccessibleElement(ia, ref id);
			this.Select(ia, ib, id, ht);
		}

		object IAccessible.accSelection
		{
			get
			{
				return this.ToVariant(this.Selection);
			}
		}

		object IAccessible.get_accChild(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			// Child id 0 means the object itself, which is not a child, so asking for child 0 is
			// an invalid argument, not an empty result.
			if (ht == 0)
				throw new COMException(null, E_INVALIDARG);

			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			IAccessible ib = this.GetChild(ht, id, ia);
			// Returning null or this tells the client the child is a simple element addressed by
			// its id, not a separate object. That is done with S_FALSE.
			if (ib != null && !object.ReferenceEquals(ib, this))
				return ib;
			throw new COMException(null, S_FALSE);
		}

		string IAccessible.get_accDefaultAction(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			string ib = this.GetDefaultAction(ht, id, ia);
			// A null or empty string is reported as S_FALSE, "no value", and never returned as an
			// empty string.
			if (!ArgumentGuard.IsNotEmpty(ib))
				throw new COMException(null, S_FALSE);
			return ib;
		}

		string IAccessible.get_accDescription(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			string ib = this.GetDescription(ht, id, ia);
			if (!ArgumentGuard.IsNotEmpty(ib))
				throw new COMException(null, S_FALSE);
			return ib;
		}

		string IAccessible.get_accHelp(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			// Ids above ChildCount give E_INVALIDARG. Valid ids give DISP_E_MEMBERNOTFOUND because
			// help is not supported.
			if (ht > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		int IAccessible.get_accHelpTopic(out string A_0, object A_1)
		{
			A_0 = null;

			int ht = AccessibleObjectBase.ToChildId(A_1);
			if (ht > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		string IAccessible.get_accKeyboardShortcut(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			string ib = this.GetKeyboardShortcut(ht, id, ia);
			if (!ArgumentGuard.IsNotEmpty(ib))
				throw new COMException(null, S_FALSE);
			return ib;
		}

		string IAccessible.get_accName(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			string ib = this.GetName(ht, id, ia);
			if (!ArgumentGuard.IsNotEmpty(ib))
				throw new COMException(null, S_FALSE);
			return ib;
		}

		object IAccessible.get_accRole(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			return (int)this.GetRole(ht, id, ia);
		}

		object IAccessible.get_accState(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			return (int)this.GetState(ht, id, ia);
		}

		string IAccessible.get_accValue(object A_0)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			int ia = -1;
			AccessibleElement id = this.GetAccessibleElement(ht, ref ia);
			string ib = this.GetValue(ht, id, ia);
			if (!ArgumentGuard.IsNotEmpty(ib))
				throw new COMException(null, S_FALSE);
			return ib;
		}

		void IAccessible.set_accName(object A_0, string A_1)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			if (ht > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		void IAccessible.set_accValue(object A_0, string A_1)
		{
			int ht = AccessibleObjectBase.ToChildId(A_0);
			if (ht > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		/// <summary>
		/// Maps a managed result onto what IAccessible expects. A boxed int is returned as a child
		/// id, this object becomes child id 0 (self), and any other IAccessible is returned as is.
		/// Anything else yields null, which callers turn into S_FALSE.
		/// </summary>
		private object ToVariant(object A_0)
		{
			if (A_0 == null)
				return null;
			if (A_0 is int)
				return (int)A_0;
			if (object.ReferenceEquals(A_0, this))
				return (int)0;
			return A_0 as IAccessible;
		}

		/// <summary>
		/// A missing child id counts as 0, meaning the object itself. A non-int or negative value
		/// is rejected with E_INVALIDARG; an upper bound is left to each member.
		/// </summary>
		internal static int ToChildId(object A_0)
		{
			if (A_0 == null)
				return (int)0;

			int ht;
			if (!(A_0 is int) || (ht = (int)A_0) < 0)
				throw new COMException(null, E_INVALIDARG);
			return ht;
		}

		/// <summary>
		/// Base members that report ids above ChildCount as invalid, otherwise
		/// DISP_E_MEMBERNOTFOUND; subclasses override the ones they support.
		/// </summary>
		internal virtual void DoDefaultAction(int A_0, AccessibleElement A_1, int A_2)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		/// <summary>
		/// Maps a child id to its element kind and writes the element-level index to A_1, which
		/// callers seed with -1. Ids past the last child throw E_INVALIDARG.
		/// </summary>
		internal abstract AccessibleElement GetAccessibleElement(int A_0, ref int A_1);

		/// <summary>
		/// Screen bounds of the element; Rectangle.Empty when it is not shown.
		/// </summary>
		internal abstract Rectangle GetLocation(int A_0, AccessibleElement A_1, int A_2);

		internal abstract string GetName(int A_0, AccessibleElement A_1, int A_2);

		internal abstract AccessibleRole GetRole(int A_0, AccessibleElement A_1, int A_2);

		internal abstract AccessibleStates GetState(int A_0, AccessibleElement A_1, int A_2);

		/// <summary>
		/// Returns null, this, an int child id or another accessible object; ToVariant accepts
		/// all four.
		/// </summary>
		internal abstract object HitTest(Point A_0);

		/// <summary>
		/// The accessible parent (IAccessible.accParent).
		/// </summary>
		internal abstract IAccessible ParentAccessible { get; }

		internal virtual object FocusedChild
		{
			get
			{
				throw new COMException(null, DISP_E_MEMBERNOTFOUND);
			}
		}

		internal virtual IAccessible GetChild(int A_0, AccessibleElement A_1, int A_2)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			return null;
		}

		internal virtual int ChildCount()
		{
			return (int)0;
		}

		internal virtual string GetDefaultAction(int A_0, AccessibleElement A_1, int A_2)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual string GetDescription(int A_0, AccessibleElement A_1, int A_2)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual string GetKeyboardShortcut(int A_0, AccessibleElement A_1, int A_2)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual string GetValue(int A_0, AccessibleElement A_1, int A_2)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual object Navigate(int A_0, AccessibleElement A_1, int A_2, AccessibleNavigation A_3)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual void Select(int A_0, AccessibleElement A_1, int A_2, AccessibleSelection A_3)
		{
			if (A_0 > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual object Selection
		{
			get
			{
				throw new COMException(null, DISP_E_MEMBERNOTFOUND);
			}
		}

		private NativeMethods.IEnumVariant Enumerator
		{
			get
			{
				// Created on first use and kept, so calls through this object's own IEnumVariant
				// share one position.
				if (this.enumerator == null)
					this.enumerator = new AccessibleObjectBase.EnumVariant(this);
				return this.enumerator;
			}
		}

		void NativeMethods.IEnumVariant.Clone(NativeMethods.IEnumVariant[] A_0)
		{
			this.Enumerator.Clone(A_0);
		}

		int NativeMethods.IEnumVariant.Next(int A_0, IntPtr A_1, int[] A_2)
		{
			return this.Enumerator.Next(A_0, A_1, A_2);
		}

		void NativeMethods.IEnumVariant.Reset()
		{
			this.Enumerator.Reset();
		}

		void NativeMethods.IEnumVariant.Skip(int A_0)
		{
			this.Enumerator.Skip(A_0);
		}

		int NativeMethods.IEnumVariantCloner.ContextSensitiveHelp(int A_0)
		{
			// These calls forward to an inner object reached through native interfaces, so
			// unmanaged-code permission is demanded before passing through.
			ArgumentGuard.GetUnmanagedCodePermission().Demand();

			NativeMethods.IEnumVariantCloner ht = this.InnerAccessibleObject as NativeMethods.IEnumVariantCloner;
			if (ht != null)
				return ht.ContextSensitiveHelp(A_0);
			return E_FAIL;
		}

		int NativeMethods.IEnumVariantCloner.GetWindow(out IntPtr A_0)
		{
			ArgumentGuard.GetUnmanagedCodePermission().Demand();

			NativeMethods.IEnumVariantCloner ht = this.InnerAccessibleObject as NativeMethods.IEnumVariantCloner;
			if (ht != null)
				return ht.GetWindow(out A_0);
			A_0 = IntPtr.Zero;
			return E_FAIL;
		}

		FieldInfo IReflect.GetField(string A_0, BindingFlags A_1)
		{
			return reflectType.GetField(A_0, A_1);
		}

		FieldInfo[] IReflect.GetFields(BindingFlags A_0)
		{
			return reflectType.GetFields(A_0);
		}

		MemberInfo[] IReflect.GetMember(string A_0, BindingFlags A_1)
		{
			return reflectType.GetMember(A_0, A_1);
		}

		MemberInfo[] IReflect.GetMembers(BindingFlags A_0)
		{
			return reflectType.GetMembers(A_0);
		}

		MethodInfo IReflect.GetMethod(string A_0, BindingFlags A_1)
		{
			return reflectType.GetMethod(A_0, A_1);
		}

		MethodInfo IReflect.GetMethod(string A_0, BindingFlags A_1, Binder A_2, Type[] A_3, ParameterModifier[] A_4)
		{
			return reflectType.GetMethod(A_0, A_1, A_2, A_3, A_4);
		}

		MethodInfo[] IReflect.GetMethods(BindingFlags A_0)
		{
			return reflectType.GetMethods(A_0);
		}

		PropertyInfo[] IReflect.GetProperties(BindingFlags A_0)
		{
			return reflectType.GetProperties(A_0);
		}

		PropertyInfo IReflect.GetProperty(string A_0, BindingFlags A_1)
		{
			return reflectType.GetProperty(A_0, A_1);
		}

		PropertyInfo IReflect.GetProperty(string A_0, BindingFlags A_1, Binder A_2, Type A_3, Type[] A_4, ParameterModifier[] A_5)
		{
			return reflectType.GetProperty(A_0, A_1, A_2, A_3, A_4, A_5);
		}

		object IReflect.InvokeMember(string A_0, BindingFlags A_1, Binder A_2, object A_3, object[] A_4, ParameterModifier[] A_5, CultureInfo A_6, string[] A_7)
		{
			// An empty argument array for a property whose getter takes parameters (accName,
			// accRole, and so on, which take a child id) is filled with one 0 per parameter. The
			// call then resolves against the object itself instead of failing on an argument-count
			// mismatch.
			if (A_4 != null && A_4.Length == 0)
			{
				MemberInfo[] ht = reflectType.GetMember(A_0);
				if (ht != null && ht.Length > 0)
				{
					PropertyInfo ia = ht[0] as PropertyInfo;
					if (ia != null)
					{
						MethodInfo id = ia.GetGetMethod();
						if (id != null)
						{
							ParameterInfo[] ib = id.GetParameters();
							if (ib != null)
							{
								int ic = ib.Length;
								if (ic > 0)
								{
									A_4 = new object[ic];
									for (int ie = 0; ie < ic; ie = checked(ie + 1))
										A_4[ie] = (int)0;
								}
							}
						}
					}
				}
			}
			return reflectType.InvokeMember(A_0, A_1, A_2, A_3, A_4, A_5, A_6, A_7);
		}

		Type IReflect.UnderlyingSystemType
		{
			get
			{
				return reflectType;
			}
		}

		internal void ThrowIfUnavailable(int A_0, AccessibleElement A_1, int A_2)
		{
			// Elements that are unavailable, read-only or invisible cannot be acted on, so the
			// caller gets S_FALSE.
			if ((this.GetState(A_0, A_1, A_2) & (AccessibleStates.Unavailable | AccessibleStates.ReadOnly | AccessibleStates.Invisible)) != 0)
				throw new COMException(null, S_FALSE);
		}

		/// <summary>
		/// Steps from child A_1 in the given direction and skips children with an empty location.
		/// It returns the first visible id, or null at either end. Backward steps stop at 1, so 0
		/// (self) is never a target.
		/// </summary>
		internal object FindNavigationTarget(AccessibleNavigation A_0, int A_1)
		{
			switch (A_0)
			{
				case AccessibleNavigation.Up:
				case AccessibleNavigation.Left:
				case AccessibleNavigation.Previous:
				{
					A_1 = checked(A_1 - 1);
					while (A_1 >= 1)
					{
						int ht					= -1;
						AccessibleElement id	= this.GetAccessibleElement(A_1, ref ht);
						Rectangle ia			= this.GetLocation(A_1, id, ht);
						if (!ia.IsEmpty)
							return A_1;
						A_1 = checked(A_1 - 1);
					}
					return null;
				}
				case AccessibleNavigation.Down:
				case AccessibleNavigation.Right:
				case AccessibleNavigation.Next:
				{
					A_1 = checked(A_1 + 1);
					int ht = this.ChildCount();
					while (A_1 <= ht)
					{
						int ia = -1;
						AccessibleElement id = this.GetAccessibleElement(A_1, ref ia);
						Rectangle ib = this.GetLocation(A_1, id, ia);
						if (!ib.IsEmpty)
							return A_1;
						A_1 = checked(A_1 + 1);
					}
					return null;
				}
				default:
					throw new COMException(null, E_INVALIDARG);
			}
		}

		internal AccessibleObject InnerAccessibleObject
		{
			get
			{
				if (this.accessibleObject == null)
					this.accessibleObject = new ElementAccessibleObject(this);
				return this.accessibleObject;
			}
		}

		/*
		 * Utility method for checking whether a navigation direction value is one of the
		 * value valid in this context.
		 */
		internal static void ValidateNavigation(AccessibleNavigation A_0)
		{
			int ht = (int)A_0;
			if (ht < (int)AccessibleNavigation.Up || ht > (int)AccessibleNavigation.LastChild)
				throw new COMException(null, E_INVALIDARG);
		}

		/*
		 * Utility method for checking whether a selection flag is one of the value valid
		 * in this context.
		 */
		internal static void ValidateSelection(AccessibleSelection A_0)
		{
			// Any bit outside the five known selection flags makes the whole request invalid. Zero
			// (None) passes.
			if ((A_0 & ~(AccessibleSelection.TakeFocus | AccessibleSelection.TakeSelection | AccessibleSelection.ExtendSelection | AccessibleSelection.AddSelection | AccessibleSelection.RemoveSelection)) != AccessibleSelection.None)
				throw new COMException(null, E_INVALIDARG);
		}

		/*
		 * Clears the focusable flag from states that are unavailable, busy or invisible.
		 */
		internal static AccessibleStates NormalizeStates(AccessibleStates A_0)
		{
			// An element that cannot receive input must not be reported as focusable.
			if ((A_0 & (AccessibleStates.Unavailable | AccessibleStates.Busy | AccessibleStates.Invisible)) != AccessibleStates.None)
				A_0 &= ~AccessibleStates.Focusable;
			return A_0;
		}

		private sealed class EnumVariant : NativeMethods.IEnumVariant
		{
			private AccessibleObjectBase owner;
			private int currentIndex;

			public EnumVariant(AccessibleObjectBase A_0)
			{
				this.owner = A_0;
			}

			public EnumVariant(AccessibleObjectBase A_0, int A_1)
			{
				this.owner = A_0;
				this.currentIndex = A_1;
			}

			void NativeMethods.IEnumVariant.Clone(NativeMethods.IEnumVariant[] A_0)
			{
				A_0[0] = new AccessibleObjectBase.EnumVariant(this.owner, this.currentIndex);
			}

			private static IntPtr GetVariantAddress(IntPtr A_0, int A_1)
			{
				// Each slot is one native VARIANT: 8 bytes of header plus two pointer-sized words,
				// so 16 bytes in a 32-bit process and 24 in a 64-bit one. With 24-byte slots, slot
				// 3 starts at A_0 + 72.
				int ht = checked(8 + IntPtr.Size * 2);
				return (IntPtr)checked((long)A_0 + A_1 * ht);
			}

			int NativeMethods.IEnumVariant.Next(int A_0, IntPtr A_1, int[] A_2)
			{
				int ht;
				if ((ht = this.owner.ChildCount()) >= 0)
					this.FetchChildren(A_0, A_1, A_2, ht);
				// This returns S_FALSE (1) when fewer items were fetched than asked for, as
				// IEnumVARIANT requires; asking for 5 with 3 children left gives 3 fetched and 1.
				if (A_2[0] != A_0)
					return 1;
				return 0;
			}

			/*
			 * Enumerates at most the requested number of child ids following the current
			 * position and stores the number actually fetched.
			 */
			private void FetchChildren(int A_0, IntPtr A_1, int[] A_2, int A_3)
			{
				// Stops at the requested count or at the last child. It pre-increments
				// currentIndex, so the ids handed out run from 1 to ChildCount and never include
				// 0, the object itself.
				int ht;
				for	(
						ht = 0;
						ht < A_0 && this.currentIndex < A_3;
						ht = checked(ht + 1)
					)
				{
					this.currentIndex = checked(this.currentIndex + 1);
					Marshal.GetNativeVariantForObject(this.currentIndex, AccessibleObjectBase.EnumVariant.GetVariantAddress(A_1, ht));
				}
				A_2[0] = ht;
			}

			void NativeMethods.IEnumVariant.Reset()
			{
				this.currentIndex = 0;
			}

			void NativeMethods.IEnumVariant.Skip(int A_0)
			{
				this.currentIndex = checked(this.currentIndex + A_0);
			}
		}
	}
}
