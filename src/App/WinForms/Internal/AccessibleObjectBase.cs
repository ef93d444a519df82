/*
 * Serves the COM IAccessible contract for one accessible element and its numbered children. Each
 * IAccessible member turns the VARIANT child argument into an int id with ToChildId, seeds index
 * with -1, and asks GetAccessibleElement for the element kind. It then calls an internal hook with
 * (childId, element, index). Null or rejected answers become COMExceptions carrying S_FALSE, so a
 * derived class only overrides the hooks it supports. Child enumeration goes to a lazily created
 * EnumVariant that yields ids 1 to ChildCount, and IReflect answers with the IAccessible type so
 * late-bound callers see IAccessible's members.
 */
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
		/// <summary>
		/// These are the HRESULT codes carried by the COMExceptions thrown below. S_FALSE means "no
		/// value", E_INVALIDARG means a bad argument, DISP_E_MEMBERNOTFOUND means an unsupported
		/// member, and E_FAIL is returned directly by the window-related calls.
		/// </summary>
		internal const int S_FALSE = 1;
		internal const int E_INVALIDARG = unchecked((int)0x80070057);
		internal const int DISP_E_MEMBERNOTFOUND = unchecked((int)0x80020003);
		internal const int E_FAIL = unchecked((int)0x80004005);

		/// <summary>
		/// This is set once to typeof(IAccessible) and shared by every IReflect member, so
		/// reflection on any instance describes the interface and not the concrete class.
		/// </summary>
		private static Type reflectType;
		/// <summary>
		/// This is created on first use by the Enumerator property and then reused, so the
		/// enumeration position persists across Next, Skip and Reset calls made on this object.
		/// </summary>
		private NativeMethods.IEnumVariant enumerator;
		/// <summary>
		/// This is created on first use by InnerAccessibleObject and kept for the life of this
		/// object.
		/// </summary>
		private AccessibleObject accessibleObject;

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
				// ChildCount is 0 unless a derived class overrides it.
				return this.ChildCount();
			}
		}

		void IAccessible.accDoDefaultAction(object varChild)
		{
			int childId;
			AccessibleElement element;
			int index;

			// A null varChild becomes id 0, the element itself. Index starts at -1 because
			// GetAccessibleElement only writes it for elements that have an element-level index.
			childId	= AccessibleObjectBase.ToChildId(varChild);
			index	= -1;
			element	= this.GetAccessibleElement(childId, ref index);
			this.DoDefaultAction(childId, element, index);
		}

		object IAccessible.accFocus
		{
			get
			{
				// ToVariant maps this object to 0 and keeps int ids and IAccessible objects, while
				// null becomes S_FALSE. The base FocusedChild throws DISP_E_MEMBERNOTFOUND before
				// this point is reached.
				object result = this.ToVariant(this.FocusedChild);
				if (result == null)
					throw new COMException(null, S_FALSE);
				return result;
			}
		}

		object IAccessible.accHitTest(int xLeft, int yTop)
		{
			// HitTest may return null, this, an id or an accessible object. Only null turns into
			// S_FALSE, and this becomes id 0.
			object result = this.ToVariant(this.HitTest(new Point(xLeft, yTop)));
			if (result == null)
				throw new COMException(null, S_FALSE);
			return result;
		}

		void IAccessible.accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, object varChild)
		{
			// C# requires every out parameter to be assigned before the method returns normally,
			// and the bounds below overwrite these zeros.
			pxLeft = 0;
			pyTop = 0;
			pcxWidth = 0;
			pcyHeight = 0;

			int childId;
			AccessibleElement element;
			int index;

			childId	= AccessibleObjectBase.ToChildId(varChild);
			index	= -1;
			element	= this.GetAccessibleElement(childId, ref index);
			// An element that is not shown has Rectangle.Empty as its location, which yields zero
			// position and size.
			Rectangle bounds = this.GetLocation(childId, element, index);

			pxLeft = bounds.X;
			pyTop = bounds.Y;
			pcxWidth = bounds.Width;
			pcyHeight = bounds.Height;
		}

		object IAccessible.accNavigate(int navDir, object varStart)
		{
			// The raw int is cast unchecked, so ValidateNavigation must reject values outside
			// Up..LastChild before any child lookup runs.
			AccessibleNavigation navigation = (AccessibleNavigation)navDir;
			AccessibleObjectBase.ValidateNavigation(navigation);

			int childId = AccessibleObjectBase.ToChildId(varStart);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			// Navigate returns what ToVariant accepts. An answer with no target becomes S_FALSE,
			// and the base Navigate throws instead.
			object result = this.ToVariant(this.Navigate(childId, element, index, navigation));
			if (result == null)
				throw new COMException(null, S_FALSE);
			return result;
		}

		object IAccessible.accParent
		{
			get
			{
				IAccessible parent = this.ParentAccessible;
				// A parent that is this same object is treated as no parent, so a client walking
				// upward cannot loop on itself.
				if (parent != null && !object.ReferenceEquals(parent, this))
					return parent;
				throw new COMException(null, S_FALSE);
			}
		}

		void IAccessible.accSelect(int flagsSelect, object varChild)
		{
			// ValidateSelection runs before the child id is resolved, so unknown flag bits are
			// reported as E_INVALIDARG even for a valid child.
			AccessibleSelection selection = (AccessibleSelection)flagsSelect;
			AccessibleObjectBase.ValidateSelection(selection);

			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			this.Select(childId, element, index, selection);
		}

		object IAccessible.accSelection
		{
			get
			{
				// Unlike accFocus, a null Selection is returned as null rather than raised as
				// S_FALSE. The base Selection throws DISP_E_MEMBERNOTFOUND.
				return this.ToVariant(this.Selection);
			}
		}

		object IAccessible.get_accChild(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			// Id 0 (or a null varChild) names the element itself, which is not its own child, so
			// it is rejected before any lookup.
			if (childId == 0)
				throw new COMException(null, E_INVALIDARG);

			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			IAccessible child = this.GetChild(childId, element, index);
			// When GetChild returns null or this, the child is a simple element with no object of
			// its own, and the caller gets S_FALSE and must query it through this object by id.
			if (child != null && !object.ReferenceEquals(child, this))
				return child;
			throw new COMException(null, S_FALSE);
		}

		string IAccessible.get_accDefaultAction(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			string defaultAction = this.GetDefaultAction(childId, element, index);
			// A string that fails ArgumentGuard.IsNotEmpty is reported as S_FALSE instead of being
			// returned. The same rule holds for the description, shortcut, name and value below.
			if (!ArgumentGuard.IsNotEmpty(defaultAction))
				throw new COMException(null, S_FALSE);
			return defaultAction;
		}

		string IAccessible.get_accDescription(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			string description = this.GetDescription(childId, element, index);
			if (!ArgumentGuard.IsNotEmpty(description))
				throw new COMException(null, S_FALSE);
			return description;
		}

		string IAccessible.get_accHelp(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			// Help is never supported, but the id is still range-checked. With ChildCount 3, id 4
			// gives E_INVALIDARG and id 2 gives DISP_E_MEMBERNOTFOUND.
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		int IAccessible.get_accHelpTopic(out string pszHelpFile, object varChild)
		{
			// This is assigned because C# requires it even though every path then throws.
			pszHelpFile = null;

			int childId = AccessibleObjectBase.ToChildId(varChild);
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		string IAccessible.get_accKeyboardShortcut(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			string shortcut = this.GetKeyboardShortcut(childId, element, index);
			if (!ArgumentGuard.IsNotEmpty(shortcut))
				throw new COMException(null, S_FALSE);
			return shortcut;
		}

		string IAccessible.get_accName(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			string name = this.GetName(childId, element, index);
			if (!ArgumentGuard.IsNotEmpty(name))
				throw new COMException(null, S_FALSE);
			return name;
		}

		object IAccessible.get_accRole(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			// The role is returned as a boxed int of the enum value, because the COM signature
			// returns a VARIANT.
			return (int)this.GetRole(childId, element, index);
		}

		object IAccessible.get_accState(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			return (int)this.GetState(childId, element, index);
		}

		string IAccessible.get_accValue(object varChild)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			int index = -1;
			AccessibleElement element = this.GetAccessibleElement(childId, ref index);
			string value = this.GetValue(childId, element, index);
			if (!ArgumentGuard.IsNotEmpty(value))
				throw new COMException(null, S_FALSE);
			return value;
		}

		void IAccessible.set_accName(object varChild, string pszName)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			// Names and values are read-only through this interface: an in-range id always ends in
			// DISP_E_MEMBERNOTFOUND.
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		void IAccessible.set_accValue(object varChild, string pszValue)
		{
			int childId = AccessibleObjectBase.ToChildId(varChild);
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		/// <summary>
		/// This converts hook results for COM. Null stays null, a boxed int passes through, and
		/// this becomes 0 (the element itself). Any other object is kept only if it is an
		/// IAccessible, so for example a string becomes null. For example, HitTest returning 3
		/// gives 3, and returning this gives 0.
		/// </summary>
		private object ToVariant(object result)
		{
			if (result == null)
				return null;
			if (result is int)
				return (int)result;
			if (object.ReferenceEquals(result, this))
				return (int)0;
			return result as IAccessible;
		}

		/// <summary>
		/// The `is int` test matches only a boxed int, so a boxed short or long is rejected like a
		/// negative value. For example, null gives 0, 2 gives 2, and -1 throws E_INVALIDARG. The
		/// upper bound is not checked here; the hooks compare against ChildCount.
		/// </summary>
		internal static int ToChildId(object varChild)
		{
			if (varChild == null)
				return (int)0;

			int childId;
			if (!(varChild is int) || (childId = (int)varChild) < 0)
				throw new COMException(null, E_INVALIDARG);
			return childId;
		}

		/// <summary>
		/// This is the default for every hook below: an id past ChildCount is E_INVALIDARG, and any
		/// in-range id, including 0, is reported as unsupported.
		/// </summary>
		internal virtual void DoDefaultAction(int childId, AccessibleElement element, int index)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		/// <summary>
		/// Maps a child id to its element kind and writes the element-level index to index, which
		/// callers seed with -1. Ids past the last child throw E_INVALIDARG.
		/// </summary>
		internal abstract AccessibleElement GetAccessibleElement(int childId, ref int index);

		/// <summary>
		/// Screen bounds of the element; Rectangle.Empty when it is not shown.
		/// </summary>
		internal abstract Rectangle GetLocation(int childId, AccessibleElement element, int index);

		internal abstract string GetName(int childId, AccessibleElement element, int index);

		internal abstract AccessibleRole GetRole(int childId, AccessibleElement element, int index);

		internal abstract AccessibleStates GetState(int childId, AccessibleElement element, int index);

		/// <summary>
		/// Returns null, this, an int child id or another accessible object; ToVariant accepts
		/// all four.
		/// </summary>
		internal abstract object HitTest(Point point);

		/// <summary>
		/// The accessible parent (IAccessible.accParent).
		/// </summary>
		internal abstract IAccessible ParentAccessible { get; }

		/// <summary>
		/// An override may return null, this, an int id or an IAccessible, matching what ToVariant
		/// converts.
		/// </summary>
		internal virtual object FocusedChild
		{
			get
			{
				throw new COMException(null, DISP_E_MEMBERNOTFOUND);
			}
		}

		/// <summary>
		/// A null result makes accChild answer S_FALSE, which means children are simple elements
		/// unless this is overridden.
		/// </summary>
		internal virtual IAccessible GetChild(int childId, AccessibleElement element, int index)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			return null;
		}

		/// <summary>
		/// With the default of 0, every id above 0 fails the range checks, and enumeration yields
		/// nothing.
		/// </summary>
		internal virtual int ChildCount()
		{
			return (int)0;
		}

		internal virtual string GetDefaultAction(int childId, AccessibleElement element, int index)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual string GetDescription(int childId, AccessibleElement element, int index)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual string GetKeyboardShortcut(int childId, AccessibleElement element, int index)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual string GetValue(int childId, AccessibleElement element, int index)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual object Navigate(int childId, AccessibleElement element, int index, AccessibleNavigation navigation)
		{
			if (childId > this.ChildCount())
				throw new COMException(null, E_INVALIDARG);
			throw new COMException(null, DISP_E_MEMBERNOTFOUND);
		}

		internal virtual void Select(int childId, AccessibleElement element, int index, AccessibleSelection selection)
		{
			if (childId > this.ChildCount())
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

		/// <summary>
		/// A single enumerator is shared by all IEnumVariant calls on this object. A client that
		/// needs an independent position must use Clone.
		/// </summary>
		private NativeMethods.IEnumVariant Enumerator
		{
			get
			{
				if (this.enumerator == null)
					this.enumerator = new AccessibleObjectBase.EnumVariant(this);
				return this.enumerator;
			}
		}

		/// <summary>
		/// These members forward to the shared enumerator, so they all move or read the same
		/// cursor.
		/// </summary>
		void NativeMethods.IEnumVariant.Clone(NativeMethods.IEnumVariant[] ppenum)
		{
			this.Enumerator.Clone(ppenum);
		}

		int NativeMethods.IEnumVariant.Next(int celt, IntPtr rgvar, int[] pceltFetched)
		{
			return this.Enumerator.Next(celt, rgvar, pceltFetched);
		}

		void NativeMethods.IEnumVariant.Reset()
		{
			this.Enumerator.Reset();
		}

		void NativeMethods.IEnumVariant.Skip(int celt)
		{
			this.Enumerator.Skip(celt);
		}

		int NativeMethods.IEnumVariantCloner.ContextSensitiveHelp(int fEnterMode)
		{
			// The unmanaged-code permission is demanded before anything is forwarded, so a caller
			// without it gets a security exception and the inner object is never created.
			ArgumentGuard.GetUnmanagedCodePermission().Demand();

			// The call is forwarded only if the lazily created inner object implements the
			// interface; otherwise E_FAIL is returned.
			NativeMethods.IEnumVariantCloner inner = this.InnerAccessibleObject as NativeMethods.IEnumVariantCloner;
			if (inner != null)
				return inner.ContextSensitiveHelp(fEnterMode);
			return E_FAIL;
		}

		int NativeMethods.IEnumVariantCloner.GetWindow(out IntPtr hwnd)
		{
			ArgumentGuard.GetUnmanagedCodePermission().Demand();

			NativeMethods.IEnumVariantCloner inner = this.InnerAccessibleObject as NativeMethods.IEnumVariantCloner;
			if (inner != null)
				return inner.GetWindow(out hwnd);
			// The out handle must still be set on the failure path, so zero is returned with
			// E_FAIL.
			hwnd = IntPtr.Zero;
			return E_FAIL;
		}

		FieldInfo IReflect.GetField(string name, BindingFlags bindingAttr)
		{
			// All IReflect members answer from the IAccessible type, so a late-bound caller sees
			// the interface's members, properties and methods rather than this class's.
			return reflectType.GetField(name, bindingAttr);
		}

		FieldInfo[] IReflect.GetFields(BindingFlags bindingAttr)
		{
			return reflectType.GetFields(bindingAttr);
		}

		MemberInfo[] IReflect.GetMember(string name, BindingFlags bindingAttr)
		{
			return reflectType.GetMember(name, bindingAttr);
		}

		MemberInfo[] IReflect.GetMembers(BindingFlags bindingAttr)
		{
			return reflectType.GetMembers(bindingAttr);
		}

		MethodInfo IReflect.GetMethod(string name, BindingFlags bindingAttr)
		{
			return reflectType.GetMethod(name, bindingAttr);
		}

		MethodInfo IReflect.GetMethod(string name, BindingFlags bindingAttr, Binder binder, Type[] types, ParameterModifier[] modifiers)
		{
			return reflectType.GetMethod(name, bindingAttr, binder, types, modifiers);
		}

		MethodInfo[] IReflect.GetMethods(BindingFlags bindingAttr)
		{
			return reflectType.GetMethods(bindingAttr);
		}

		PropertyInfo[] IReflect.GetProperties(BindingFlags bindingAttr)
		{
			return reflectType.GetProperties(bindingAttr);
		}

		PropertyInfo IReflect.GetProperty(string name, BindingFlags bindingAttr)
		{
			return reflectType.GetProperty(name, bindingAttr);
		}

		PropertyInfo IReflect.GetProperty(string name, BindingFlags bindingAttr, Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
		{
			return reflectType.GetProperty(name, bindingAttr, binder, returnType, types, modifiers);
		}

		object IReflect.InvokeMember(string name, BindingFlags invokeAttr, Binder binder, object target, object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] namedParameters)
		{
			// A late-bound property read that passes no arguments is padded with zeros when the
			// first member found is a property whose getter takes parameters. For example, a
			// getter with one parameter turns an empty args into {0}, which is id 0, the element
			// itself. A null args is left as is.
			if (args != null && args.Length == 0)
			{
				MemberInfo[] members = reflectType.GetMember(name);
				if (members != null && members.Length > 0)
				{
					PropertyInfo property = members[0] as PropertyInfo;
					if (property != null)
					{
						MethodInfo getter = property.GetGetMethod();
						if (getter != null)
						{
							ParameterInfo[] parameters = getter.GetParameters();
							if (parameters != null)
							{
								int parameterCount = parameters.Length;
								if (parameterCount > 0)
								{
									args = new object[parameterCount];
									// Every added argument is a boxed int 0, so each parameter
									// receives the self id.
									for (int i = 0; i < parameterCount; i = checked(i + 1))
										args[i] = (int)0;
								}
							}
						}
					}
				}
			}
			return reflectType.InvokeMember(name, invokeAttr, binder, target, args, modifiers, culture, namedParameters);
		}

		Type IReflect.UnderlyingSystemType
		{
			get
			{
				return reflectType;
			}
		}

		internal void ThrowIfUnavailable(int childId, AccessibleElement element, int index)
		{
			// Any one of the unavailable, read-only or invisible bits is enough. For example,
			// ReadOnly|Focusable throws S_FALSE. This calls GetState, so it costs as much as a
			// state query.
			if ((this.GetState(childId, element, index) & (AccessibleStates.Unavailable | AccessibleStates.ReadOnly | AccessibleStates.Invisible)) != 0)
				throw new COMException(null, S_FALSE);
		}

		/// <summary>
		/// Steps from childId in the given direction and skips children with an empty location.
		/// It returns the first visible id, or null at either end. Backward steps stop at 1, so 0
		/// (self) is never a target.
		/// </summary>
		internal object FindNavigationTarget(AccessibleNavigation navigation, int childId)
		{
			switch (navigation)
			{
				case AccessibleNavigation.Up:
				case AccessibleNavigation.Left:
				case AccessibleNavigation.Previous:
				{
					// The walk backward starts one before childId and stops at 1. For example,
					// from 4 with child 3 empty and child 2 visible, it returns 2. From 1 the loop
					// never runs and the result is null.
					childId = checked(childId - 1);
					while (childId >= 1)
					{
						int index					= -1;
						AccessibleElement element	= this.GetAccessibleElement(childId, ref index);
						Rectangle bounds			= this.GetLocation(childId, element, index);
						if (!bounds.IsEmpty)
							return childId;
						childId = checked(childId - 1);
					}
					return null;
				}
				case AccessibleNavigation.Down:
				case AccessibleNavigation.Right:
				case AccessibleNavigation.Next:
				{
					// The walk forward includes ChildCount itself, and starting from 0 it begins
					// at child 1. For example, with 5 children, starting from 5 gives null at
					// once.
					childId = checked(childId + 1);
					int childCount = this.ChildCount();
					while (childId <= childCount)
					{
						int index = -1;
						AccessibleElement element = this.GetAccessibleElement(childId, ref index);
						Rectangle bounds = this.GetLocation(childId, element, index);
						if (!bounds.IsEmpty)
							return childId;
						childId = checked(childId + 1);
					}
					return null;
				}
				default:
					// FirstChild, LastChild and any other value are not handled here; such
					// directions must be resolved by the caller.
					throw new COMException(null, E_INVALIDARG);
			}
		}

		internal AccessibleObject InnerAccessibleObject
		{
			get
			{
				// The inner object is built around this instance on first use and then reused.
				if (this.accessibleObject == null)
					this.accessibleObject = new ElementAccessibleObject(this);
				return this.accessibleObject;
			}
		}

		/*
		 * Utility method for checking whether a navigation direction value is one of the
		 * value valid in this context.
		 */
		internal static void ValidateNavigation(AccessibleNavigation navigation)
		{
			int value = (int)navigation;
			// The check works because AccessibleNavigation numbers Up through LastChild as one
			// contiguous range (1 to 8). For example, 0 or 9 throws E_INVALIDARG.
			if (value < (int)AccessibleNavigation.Up || value > (int)AccessibleNavigation.LastChild)
				throw new COMException(null, E_INVALIDARG);
		}

		/*
		 * Utility method for checking whether a selection flag is one of the value valid
		 * in this context.
		 */
		internal static void ValidateSelection(AccessibleSelection selection)
		{
			// Any bit outside the five selection flags throws E_INVALIDARG. None, or any
			// combination of the five, passes, because this only rejects unknown bits.
			if ((selection & ~(AccessibleSelection.TakeFocus | AccessibleSelection.TakeSelection | AccessibleSelection.ExtendSelection | AccessibleSelection.AddSelection | AccessibleSelection.RemoveSelection)) != AccessibleSelection.None)
				throw new COMException(null, E_INVALIDARG);
		}

		/*
		 * Clears the focusable flag from states that are unavailable, busy or invisible.
		 */
		internal static AccessibleStates NormalizeStates(AccessibleStates states)
		{
			// For example, Invisible|Focusable becomes Invisible, so a hidden or busy element is
			// never reported as focusable.
			if ((states & (AccessibleStates.Unavailable | AccessibleStates.Busy | AccessibleStates.Invisible)) != AccessibleStates.None)
				states &= ~AccessibleStates.Focusable;
			return states;
		}

		/// <summary>
		/// The cursor starts at 0, before the first child. Each fetch first advances it, so the ids
		/// handed out run from 1 to ChildCount.
		/// </summary>
		private sealed class EnumVariant : NativeMethods.IEnumVariant
		{
			private AccessibleObjectBase owner;
			private int currentIndex;

			public EnumVariant(AccessibleObjectBase owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Clone uses this constructor so the copy starts at the same position but then
			/// advances independently.
			/// </summary>
			public EnumVariant(AccessibleObjectBase owner, int currentIndex)
			{
				this.owner = owner;
				this.currentIndex = currentIndex;
			}

			void NativeMethods.IEnumVariant.Clone(NativeMethods.IEnumVariant[] ppenum)
			{
				// The clone is written into the first slot of the caller's array; no other slot is
				// touched.
				ppenum[0] = new AccessibleObjectBase.EnumVariant(this.owner, this.currentIndex);
			}

			private static IntPtr GetVariantAddress(IntPtr baseAddress, int slot)
			{
				// Each slot is one native VARIANT: 8 bytes of header plus two pointer-sized words,
				// so 16 bytes in a 32-bit process and 24 in a 64-bit one. With 24-byte slots, slot
				// 3 starts at baseAddress + 72.
				int slotSize = checked(8 + IntPtr.Size * 2);
				return (IntPtr)checked((long)baseAddress + slot * slotSize);
			}

			int NativeMethods.IEnumVariant.Next(int celt, IntPtr rgvar, int[] pceltFetched)
			{
				int childCount;
				// The result is 1 (S_FALSE) when fewer than celt ids were written, or 0 (S_OK)
				// when all were. For example, with 5 children, currentIndex 3 and celt 4, ids 4
				// and 5 are written, the fetched count is 2, and the result is 1.
				if ((childCount = this.owner.ChildCount()) >= 0)
					this.FetchChildren(celt, rgvar, pceltFetched, childCount);
				if (pceltFetched[0] != celt)
					return 1;
				return 0;
			}

			/*
			 * Enumerates at most the requested number of child ids following the current
			 * position and stores the number actually fetched.
			 */
			private void FetchChildren(int celt, IntPtr rgvar, int[] pceltFetched, int childCount)
			{
				int fetched;
				for	(
						fetched = 0;
						fetched < celt && this.currentIndex < childCount;
						fetched = checked(fetched + 1)
					)
				{
					// The cursor is advanced before writing, so it always equals the last id
					// handed out.
					this.currentIndex = checked(this.currentIndex + 1);
					Marshal.GetNativeVariantForObject(this.currentIndex, AccessibleObjectBase.EnumVariant.GetVariantAddress(rgvar, fetched));
				}
				pceltFetched[0] = fetched;
			}

			void NativeMethods.IEnumVariant.Reset()
			{
				// Resetting to 0 makes the next fetch start again at child 1.
				this.currentIndex = 0;
			}

			void NativeMethods.IEnumVariant.Skip(int celt)
			{
				// Skip adds celt without clamping to the child count. If the cursor passes
				// ChildCount, later Next calls fetch nothing until Reset is called.
				this.currentIndex = checked(this.currentIndex + celt);
			}
		}
	}
}
