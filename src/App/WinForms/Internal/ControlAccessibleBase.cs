/*
 * Answers accessibility queries for a control along two routes: the explicit IAccessible members
 * serve COM clients, and the AccessibleObject overrides serve the framework. Both routes resolve a
 * child id into an element with GetElement and then call the same hooks. Subclasses must supply
 * HitTestObject, GetElement, GetBounds, GetName, GetRole and GetState. The other hooks by default
 * throw 0x80070057 for ids above ChildCount and 0x80020003 otherwise. The COM members let those
 * exceptions through and report null or empty results as COMException code 1, while the public
 * overrides catch 0x80020003 and code 1 and return null or do nothing.
 */
namespace App.WinForms.Internal
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Accessibility;

    using Almelix.WinForms.Common;

    internal abstract partial class ControlAccessibleBase : Control.ControlAccessibleObject, IAccessible, NativeMethods.IEnumVariantCloner
    {
        #region IAccessible implementation.

        /// <summary>
        /// Both this COM count and GetChildCount read the virtual ChildCount, which is 0 unless a
        /// subclass overrides it.
        /// </summary>
        int IAccessible.accChildCount
        {
            get { return this.ChildCount(); }
        }

        /// <summary>
        /// Every child-addressed member follows this sequence: ToChildId turns the variant into an
        /// int id, elementId starts at -1 and GetElement may fill it through ref, and then the id,
        /// element and elementId go together to a hook. With the default hook, an id above
        /// ChildCount throws 0x80070057 and any other id throws 0x80020003, and both reach the COM
        /// caller unchanged.
        /// </summary>
        void IAccessible.accDoDefaultAction(object varChild)  {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            this.DoDefaultAction(v, element, val);
        }	
	
        object IAccessible.accFocus
        {
            get {
                // ToAccessibleResult yields an int id, an IAccessible or null, and null is
                // reported as COMException code 1. The default FocusedChild throws 0x80020003,
                // which is not caught here.
                object obj2 = this.ToAccessibleResult(this.FocusedChild);
                if (obj2 == null) {
                    throw new COMException(null, 1);
                }
                return obj2;
            }
        }

        object IAccessible.accHitTest(int xLeft, int yTop) {
            // A hit on this object comes back as child id 0, a hit on an element as its int id,
            // and no hit as COMException code 1.
            object obj2 = this.ToAccessibleResult(this.HitTestObject(new Point(xLeft, yTop)));
            if (obj2 == null) {
                throw new COMException(null, 1);
            }
            return obj2;
        }
	
        void IAccessible.accLocation(out int pxLeft, out int pyTop, out int pcxWidth, out int pcyHeight, object varChild) {
            pxLeft = 0;
            pyTop = 0;
            pcxWidth = 0;
            pcyHeight = 0;
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            // The bounds come from the abstract GetBounds, so a Rectangle.Empty result for a
            // hidden element reaches the caller as four zeros.
            Rectangle rectangle = this.GetBounds(v, element, val);
            pxLeft = rectangle.X;
            pyTop = rectangle.Y;
            pcxWidth = rectangle.Width;
            pcyHeight = rectangle.Height;
        }
	
        object IAccessible.accNavigate(int navDir, object varStart)	{
            AccessibleNavigation navigation = (AccessibleNavigation) navDir;
            // The direction is validated before the start id is resolved, so a bad direction fails
            // without GetElement being called.
            AccessibleObjectBase.ValidateNavigation(navigation);
            int v = AccessibleObjectBase.ToChildId(varStart);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            // NavigateElement may return this object (reported as id 0), a child id or an
            // IAccessible. Anything else becomes null and then COMException code 1.
            object obj2 = this.ToAccessibleResult(this.NavigateElement(v, element, val, navigation));
            if (obj2 == null) {
                throw new COMException(null, 1);
            }
            return obj2;
        }
	
        object IAccessible.accParent
        {
            get {
                // The permission demand runs on every read, so a failed demand stops the property
                // before ParentAccessible is touched.
                ArgumentGuard.UnmanagedCodePermission().Demand();
                Accessibility.IAccessible iAccessible = this.ParentAccessible;
                // A parent that is null or is this object itself is reported as code 1, so a COM
                // client never receives the object as its own parent.
                if ((iAccessible != null) && !ReferenceEquals(iAccessible, this)) {
                    return iAccessible;
                }
                throw new COMException(null, 1);
            }
        }

        void IAccessible.accSelect(int flagsSelect, object varChild) {
            AccessibleSelection selectionFlags = (AccessibleSelection) flagsSelect;
            // As in accNavigate, the flags are validated before the child id is resolved.
            AccessibleObjectBase.ValidateSelection(selectionFlags);
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            this.SelectElement(v, element, val, selectionFlags);
        }

        object IAccessible.accSelection
        {
            // Unlike accFocus, a null result is returned as is rather than thrown. The default
            // Selection still throws 0x80020003.
            get { return this.ToAccessibleResult(this.Selection); }
        }
	
        object IAccessible.get_accChild(object varChild)	{
            int v = AccessibleObjectBase.ToChildId(varChild);
            // Child id 0 names the object itself, which is not a child, so it is rejected with the
            // same code used for ids above ChildCount.
            if (v == 0)	{
                throw new COMException(null, unchecked((int) 0x80070057));
            }
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            Accessibility.IAccessible child = this.GetChild(v, element, val);
            // The default GetChild returns null for every id in range, so without an override
            // every in-range request ends in code 1.
            if ((child != null) && !ReferenceEquals(child, this)) {
                return child;
            }
            throw new COMException(null, 1);
        }

        string IAccessible.get_accDefaultAction(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            string str = this.ReadDefaultAction(v, element, val);
            // Text that ArgumentGuard.HasText rejects is reported as code 1 instead of being
            // returned. The description, keyboard shortcut, name and value getters follow the same
            // rule.
            if (!ArgumentGuard.HasText(str)) {
                throw new COMException(null, 1);
            }
            return str;
        }

        string IAccessible.get_accDescription(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            string str = this.ReadDescription(v, element, val);
            if (!ArgumentGuard.HasText(str)) {
                throw new COMException(null, 1);
            }
            return str;
        }

        string IAccessible.get_accHelp(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            // Help is never provided here: ids above ChildCount get 0x80070057 and every other id
            // gets 0x80020003, the same split the default hooks use. get_accHelpTopic, set_accName
            // and set_accValue behave the same way.
            if (v > this.ChildCount())
                throw new COMException(null, unchecked((int) 0x80070057));
            throw new COMException(null, unchecked((int) 0x80020003));
        }

        int IAccessible.get_accHelpTopic(out string pszHelpFile, object varChild) {
            pszHelpFile = null;
            int v = AccessibleObjectBase.ToChildId(varChild);
            if (v > this.ChildCount())
                throw new COMException(null, unchecked((int) 0x80070057));
            throw new COMException(null, unchecked((int) 0x80020003));
        }

        string IAccessible.get_accKeyboardShortcut(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            string str = this.ReadKeyboardShortcut(v, element, val);
            if (!ArgumentGuard.HasText(str)) {
                throw new COMException(null, 1);
            }
            return str;
        }

        string IAccessible.get_accName(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            string str = this.GetName(v, element, val);
            if (!ArgumentGuard.HasText(str)) {
                throw new COMException(null, 1);
            }
            return str;
        }
	
        object IAccessible.get_accRole(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            // Role and state are returned as plain ints cast from the enums and, unlike the text
            // getters, are never turned into code 1.
            return (int) this.GetRole(v, element, val);
        }
	
        object IAccessible.get_accState(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            return (int) this.GetState(v, element, val);
        }
	
        string IAccessible.get_accValue(object varChild) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            int val = -1;
            AccessibleElement element = this.GetElement(v, ref val);
            string str = this.ReadValue(v, element, val);
            if (!ArgumentGuard.HasText(str)) {
                throw new COMException(null, 1);
            }
            return str;
        }
	
        void IAccessible.set_accName(object varChild, string pszName) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            if (v > this.ChildCount()) {
                throw new COMException(null, unchecked((int) 0x80070057));
            }
            throw new COMException(null, unchecked((int) 0x80020003));
        }

        void IAccessible.set_accValue(object varChild, string pszValue) {
            int v = AccessibleObjectBase.ToChildId(varChild);
            if (v > this.ChildCount()) {
                throw new COMException(null, unchecked((int) 0x80070057));
            }
            throw new COMException(null, unchecked((int) 0x80020003));
        }

        /// <summary>
        /// Converts a hook result to what COM expects: null stays null, an int child id passes
        /// through, this object becomes id 0, and an IAccessible is returned as is. Any other
        /// object becomes null, which accFocus, accHitTest and accNavigate then report as code 1.
        /// </summary>
        private object ToAccessibleResult(object value) {
            if (value == null) {
                return null;
            }
            if (value is int) {
                return value;
            }
            // Casting to object makes this a reference comparison, so an Equals override cannot
            // make another object count as this one.
            if (value == (object) this) {
                return 0;
            }
            return value as IAccessible;
        }
        #endregion

        internal ControlAccessibleBase(Control owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The result goes through ToAccessibleResult and ToAccessibleObject. Null, this object and
        /// an int child id are the forms both of them handle.
        /// </summary>
        internal abstract object HitTestObject(Point point);

        /// <summary>
        /// Every caller seeds elementId with -1 before this runs, and the public overrides pass
        /// child id 0 for the object itself.
        /// </summary>
        internal abstract AccessibleElement GetElement(int childId, ref int elementId);

        /// <summary>
        /// The public overrides swallow only 0x80020003 and code 1, so any other COMException
        /// thrown by an override of this or a sibling hook reaches the framework caller.
        /// </summary>
        internal virtual void DoDefaultAction(int childId, AccessibleElement element, int elementId)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        /// <summary>
        /// This throws rather than returning null, so accFocus passes the exception on to COM while
        /// GetFocused catches it and returns null.
        /// </summary>
        internal virtual object FocusedChild
        {
            get { throw new COMException(null, unchecked((int)0x80020003)); }
        }

        internal virtual Accessibility.IAccessible GetChild(int childId, AccessibleElement element, int elementId)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            return null;
        }

        /// <summary>
        /// With the default of 0, every positive child id fails the range checks in the hooks. For
        /// example, GetChild(0) asks for id 1, gets 0x80070057 and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal virtual int ChildCount()
        {
            return 0;
        }

        internal virtual string ReadDefaultAction(int childId, AccessibleElement element, int elementId)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        internal virtual string ReadDescription(int childId, AccessibleElement element, int elementId)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        internal virtual string ReadKeyboardShortcut(int childId, AccessibleElement element, int elementId)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        internal virtual string ReadValue(int childId, AccessibleElement element, int elementId)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        internal virtual object NavigateElement(int childId, AccessibleElement element, int elementId, AccessibleNavigation navigation)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        internal virtual void SelectElement(int childId, AccessibleElement element, int elementId, AccessibleSelection selection)
        {
            if (childId > this.ChildCount())
            {
                throw new COMException(null, unchecked((int)0x80070057));
            }
            throw new COMException(null, unchecked((int)0x80020003));
        }

        internal virtual object Selection
        {
            get { throw new COMException(null, unchecked((int)0x80020003)); }
        }

        /// <summary>
        /// Screen bounds of the element; Rectangle.Empty when it is not shown.
        /// </summary>
        internal abstract Rectangle GetBounds(int childId, AccessibleElement element, int elementId);

        internal abstract string GetName(int childId, AccessibleElement element, int elementId);

        internal abstract AccessibleRole GetRole(int childId, AccessibleElement element, int elementId);

        internal abstract AccessibleStates GetState(int childId, AccessibleElement element, int elementId);

        /// <summary>
        /// The accessible parent used by accParent and Parent; by default the framework's parent,
        /// read through ParentObject.
        /// </summary>
        internal virtual Accessibility.IAccessible ParentAccessible
        {
            get { return this.ParentObject(); }
        }

        /// <summary>
        /// Forwards to the framework parent when it also implements this interface. Otherwise it
        /// returns 0x80004005 as a result value instead of throwing.
        /// </summary>
        int NativeMethods.IEnumVariantCloner.ContextSensitiveHelp(int enterMode)
        {
            ArgumentGuard.UnmanagedCodePermission().Demand();
            var parent = this.ParentObject() as NativeMethods.IEnumVariantCloner;
            if (parent != null)
                return parent.ContextSensitiveHelp(enterMode);
            return unchecked((int)0x80004005);
        }

        int NativeMethods.IEnumVariantCloner.GetWindow(out IntPtr window)
        {
            ArgumentGuard.UnmanagedCodePermission().Demand();
            // Reports the handle from the base ControlAccessibleObject together with a 0 result.
            window = Handle;
            return 0;
        }

        /// <summary>
        /// The public overrides address the object itself with child id 0 and share one rule:
        /// 0x80020003 and code 1 mean there is nothing to report and become a silent return or
        /// null. Any other COMException, including 0x80070057, is rethrown.
        /// </summary>
        public override void DoDefaultAction()
        {
            try
            {
                int val = -1;
                AccessibleElement element = this.GetElement(0, ref val);
                this.DoDefaultAction(0, element, val);
            }
            catch (COMException exception)
            {
                if ((exception.ErrorCode == ((unchecked((int)0x80020003)))) || (exception.ErrorCode == 1))
                {
                    return;
                }
                throw;
            }
        }

        public override Rectangle Bounds
        {
            get
            {
                // Bounds, Role and State have no catch because GetBounds, GetRole and GetState are
                // abstract and have no default that throws.
                int val = -1;
                AccessibleElement element = this.GetElement(0, ref val);
                return this.GetBounds(0, element, val);
            }
        }

        public override string DefaultAction
        {
            get
            {
                try
                {
                    int val = -1;
                    AccessibleElement element = this.GetElement(0, ref val);
                    return this.ReadDefaultAction(0, element, val);
                }
                catch (COMException exception)
                {
                    if ((exception.ErrorCode == ((unchecked((int)0x80020003)))) || (exception.ErrorCode == 1))
                    {
                        return null;
                    }
                    throw;
                }
            }
        }

        public override string Description
        {
            get
            {
                try
                {
                    int val = -1;
                    AccessibleElement element = this.GetElement(0, ref val);
                    return this.ReadDescription(0, element, val);
                }
                catch (COMException exception)
                {
                    if ((exception.ErrorCode == ((unchecked((int)0x80020003)))) || (exception.ErrorCode == 1))
                    {
                        return null;
                    }
                    throw;
                }
            }
        }

        public override AccessibleObject GetChild(int index)
        {
            // Public indexes are zero-based and child ids start at 1, so index 0 becomes id 1.
            // Checked arithmetic makes int.MaxValue throw OverflowException, and any negative
            // index gives an id of 0 or less, which is rejected here.
            int checkIndex = checked(index + 1);
            if (checkIndex <= 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            Accessibility.IAccessible iAccessible;
            try
            {
                int val = -1;
                AccessibleElement element = this.GetElement(checkIndex, ref val);
                iAccessible = this.GetChild(checkIndex, element, val);
            }
            catch (COMException exception)
            {
                int num2 = exception.ErrorCode;
                // The range code from the hook becomes ArgumentOutOfRangeException for the
                // framework caller. Code 1 means there is no child object, so null is returned.
                if (num2 == unchecked((int)0x80070057))
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                if (num2 == 1)
                {
                    return null;
                }
                throw;
            }
            if (iAccessible != null)
            {
                // The child is mapped through ToAccessibleObject, and a child that maps back to
                // this object is dropped so that the object is never its own child.
                iAccessible = ToAccessibleObject(iAccessible);
                if (object.ReferenceEquals(iAccessible, this))
                {
                    return null;
                }
                return iAccessible as AccessibleObject;
            }
            return null;
        }

        public override int GetChildCount()
        {
            return this.ChildCount();
        }

        public override AccessibleObject GetFocused()
        {
            try
            {
                // ToAccessibleObject resolves an int id through GetChild, so a focused child id
                // goes through the same range checks as a direct GetChild call.
                return ToAccessibleObject(this.FocusedChild);
            }
            catch (COMException exception)
            {
                int errorCode = exception.ErrorCode;
                if (errorCode == unchecked((int)0x80020003) || errorCode == 1)
                    return null;
                throw;
            }
        }

        public override AccessibleObject GetSelected()
        {
            try
            {
                return ToAccessibleObject(this.Selection);
            }
            catch (COMException exception)
            {
                int errorCode = exception.ErrorCode;
                if (errorCode == unchecked((int)0x80020003) || errorCode == 1)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Help is not provided on this side either: there is no file, and the topic is -1.
        /// </summary>
        public override int GetHelpTopic(out string fileName)
        {
            fileName = null;
            return -1;
        }

        public override string Help
        {
            get { return null; }
        }

        public override AccessibleObject HitTest(int x, int y)
        {
            try
            {
                return ToAccessibleObject(this.HitTestObject(new Point(x, y)));
            }
            catch (COMException exception)
            {
                int errorCode = exception.ErrorCode;
                if (errorCode == unchecked((int)0x80020003) || errorCode == 1)
                    return null;
                throw;
            }
        }

        public override string KeyboardShortcut
        {
            get
            {
                try
                {
                    int val = -1;
                    AccessibleElement element = this.GetElement(0, ref val);
                    return this.ReadKeyboardShortcut(0, element, val);
                }
                catch (COMException exception)
                {
                    if ((exception.ErrorCode == ((unchecked((int)0x80020003)))) || (exception.ErrorCode == 1))
                    {
                        return null;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// A name hook that returns null or empty text is returned as is here, whereas get_accName
        /// turns it into code 1.
        /// </summary>
        public override string Name
        {
            get
            {
                try
                {
                    int val = -1;
                    AccessibleElement element = this.GetElement(0, ref val);
                    return this.GetName(0, element, val);
                }
                catch (COMException exception)
                {
                    if ((exception.ErrorCode == ((unchecked((int)0x80020003)))) || (exception.ErrorCode == 1))
                    {
                        return null;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike accNavigate, this does not pass the direction through ValidateNavigation.
        /// </summary>
        public override AccessibleObject Navigate(AccessibleNavigation navDir)
        {
            try
            {
                int val = -1;
                AccessibleElement element = this.GetElement(0, ref val);
                return ToAccessibleObject(this.NavigateElement(0, element, val, navDir));
            }
            catch (COMException exception)
            {
                int errorCode = exception.ErrorCode;
                if (errorCode == unchecked((int)0x80020003) || errorCode == 1)
                    return null;
                throw;
            }
        }
        
        internal AccessibleObject ParentObject()
        {
            // Reading base.Parent avoids the Parent override below, which goes through
            // ParentAccessible and would otherwise come back here.
            return base.Parent;
        }

        /// <summary>
        /// Only code 1 is swallowed here, because the default ParentAccessible has no hook that
        /// throws 0x80020003.
        /// </summary>
        public override AccessibleObject Parent
        {
            get
            {
                Accessibility.IAccessible iAccessible;
                try
                {
                    iAccessible = this.ParentAccessible;
                }
                catch (COMException exception)
                {
                    if (exception.ErrorCode == 1)
                        return null;
                    throw;
                }
                if (iAccessible != null)
                    return ToAccessibleObject(iAccessible);
                return null;
            }
        }

        /// <summary>
        /// Selection addresses the object itself (id 0), and the options are passed on without the
        /// ValidateSelection check that accSelect applies.
        /// </summary>
        public override void Select(AccessibleSelection options)
        {
            try
            {
                int val = -1;
                AccessibleElement element = this.GetElement(0, ref val);
                this.SelectElement(0, element, val, options);
            }
            catch (COMException exception)
            {
                int errorCode = exception.ErrorCode;
                if (errorCode == unchecked((int)0x80020003) || errorCode == 1)
                    return;
                throw;
            }
        }
        public override AccessibleRole Role
        {
            get
            {
                int val = -1;
                AccessibleElement element = this.GetElement(0, ref val);
                return this.GetRole(0, element, val);
            }
        }

        public override AccessibleStates State
        {
            get
            {
                int val = -1;
                AccessibleElement element = this.GetElement(0, ref val);
                return this.GetState(0, element, val);
            }
        }

        public override string Value
        {
            get
            {
                try
                {
                    int val = -1;
                    AccessibleElement element = this.GetElement(0, ref val);
                    return this.ReadValue(0, element, val);
                }
                catch (COMException exception)
                {
                    if ((exception.ErrorCode == ((unchecked((int)0x80020003)))) || (exception.ErrorCode == 1))
                    {
                        return null;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Throws a COMException indicating that the object is unavailable,
        /// or otherwise not accessible to interact with by the user,
        /// if its state is <see cref="AccessibleStates.Unavailable"/>,
        /// <see cref="AccessibleStates.Busy"/>, or <see cref="AccessibleStates.Invisible"/>.
        /// </summary>
        internal void EnsureAvailable() {
            int val = -1;
            AccessibleElement element = this.GetElement(0, ref val);
            // The state is read for the object itself (id 0), and any one of the three flags is
            // enough to throw code 1.
            if ((((AccessibleStates) (this.GetState(0, element, val))) & (AccessibleStates.Unavailable | AccessibleStates.Busy | AccessibleStates.Invisible)) != AccessibleStates.None) {
                throw new COMException(null, 1);
            }
        }

        /// <summary>
        /// Throws a COMException indicating that the cell is unavailable or read-only,
        /// or otherwise not accessible to be edited by the user,
        /// if its state is <see cref="AccessibleStates.Unavailable"/>,
        /// <see cref="AccessibleStates.ReadOnly"/>, or <see cref="AccessibleStates.Invisible"/>.
        /// </summary>
        protected void EnsureInteractable(int childId, AccessibleElement element, int elementId) {
            // Unlike EnsureAvailable, this checks the given element and tests ReadOnly instead of
            // Busy. For example, a Busy but editable element passes here.
            if ((((AccessibleStates) (this.GetState(childId, element, elementId))) & (AccessibleStates.Unavailable | AccessibleStates.ReadOnly | AccessibleStates.Invisible)) != AccessibleStates.None) {
                throw new COMException(null, 1);
            }
        }

        /// <summary>
        /// Maps a hook result to an AccessibleObject. This object maps to itself, and an
        /// AccessibleObjectBase maps to its InnerAccessibleObject. An int child id maps to this for
        /// 0 and to GetChild(id - 1) otherwise, because GetChild adds the 1 back: id 3 calls
        /// GetChild(2), which looks up id 3. Anything that is not an AccessibleObject after that
        /// becomes null.
        /// </summary>
        private AccessibleObject ToAccessibleObject(object value) {
            if (value == null)
            {
                return null;
            }
            if (value == (object)this)
            {
                return this;
            }

            AccessibleObjectBase item = value as AccessibleObjectBase;
            if (item != null)
            {
                return item.InnerAccessibleObject;
            }
            if (value is int)
            {
                int childID = (int)value;
                if (childID == 0)
                {
                    return this;
                }
                value = this.GetChild(checked(childID - 1));
            }
            return value as AccessibleObject;
        }
    }
}
