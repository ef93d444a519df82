using System;

using Almelix.WinForms.Common;

namespace Almelix.WinForms.Common
{
    /// <summary>
    ///  Provides data for the <see cref='XtraListBox.SetAccessibleText'/> event.
    /// </summary>
    public sealed class SetAccessibleTextEventArgs : EventArgs
    {
        /// <summary>
        /// Element, property, column and row are all fixed at construction. Only the text a handler
        /// supplies can change.
        /// </summary>
        private readonly AccessibleElement _accessibleElement;
        private readonly AccessibleTextProperty _accessibleProperty;
        private readonly int _objectCol;
        private readonly int _objectRow;

        /// <summary>
        /// A null value means no handler supplied text, and per the docs the control then falls
        /// back to its own default text.
        /// </summary>
        internal string newText;

        /// <summary>
        /// The parameter order (property, element, col, row) differs from the field order, so
        /// callers must pass arguments in this signature's order.
        /// </summary>
        internal SetAccessibleTextEventArgs(AccessibleTextProperty property, AccessibleElement element, int col, int row)
        {
            _accessibleElement = element;
            // The docs give -1 here when the element is not a column header. This class passes the
            // value through and does not enforce it.
            _objectCol = col;
            _accessibleProperty = property;
            // Likewise -1 is documented when the element is not a row. The value is stored
            // unchecked.
            _objectRow = row;
        }

        /// <summary>
        ///  Gets the column header ID.
        /// </summary>
        /// <remarks>
        ///  If <see cref='Element'/> does not equal <see cref='AccessibleElement.ColumnHeader'/>, this property is -1.
        /// </remarks>
        /// <value>
        ///  Identifies a column header being selected. 0 for a left-most column, 1 for the second column from the left, and
        ///  so on.
        /// </value>
		public int Col 
		{
            get { return _objectCol; }
		}

        /// <summary>
        ///  Gets the accessible element that you should get text from. An accessible element is a portion of the header
        ///  control for which accessible information is provided.         
        /// </summary>
        /// <value>
        ///  The accessible element that you should get text from.
        /// </value>
        public AccessibleElement Element
        {
			get { return _accessibleElement; }
		}

        /// <summary>
        ///  Gets the information that you should return. Accessibility Properties indicate information that screen readers
        ///  and other accessibility devices read.
        /// </summary>
        /// <seealso cref="AccessibleTextProperty"/>
        /// <value>
        ///  The information that you should return.
        /// </value>
        public AccessibleTextProperty Property 
		{
			get { return _accessibleProperty; }
		}

        /// <summary>
        ///  Gets the row. When <see cref='Element'/> does not equal <see cref='AccessibleElement.Row'/>, this property is -1.
        /// </summary>
        /// <value>
        ///  Identifies a row being selected. 0 for a top most row, 1 for the second row from the top, and so on.
        /// </value>
        public int Row {
            get { return _objectRow; }
        }

        /// <summary>
        ///  Gets or sets the text to use. If no value is set, the header control will provide a default value.
        /// </summary>
        /// <value>
        ///  The text to use. If no value is set, the header control will provide a default value.
        /// </value>
		public string Text {
			get { return newText; }
			// Assigning null restores the default-text behaviour, and no validation takes place.
			set { newText = value; }
		}
	}
}
