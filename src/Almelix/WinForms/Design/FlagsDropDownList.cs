namespace Almelix.WinForms.Design
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;

    /// <summary>
    /// Check list dropped down by <see cref="FlagsUITypeEditor"/>: one item per flag name, checked
    /// when all of its bits are set in the edited value.
    /// </summary>
    internal sealed class FlagsDropDownList : CheckedListBox
    {
        private readonly int[] values;
        private bool canceled;

        internal FlagsDropDownList(Type enumType, String[] names, int value)
        {
            BorderStyle = BorderStyle.None;
            CheckOnClick = true;
            values = new int[names.Length];

            for (int i = 0; i < names.Length; i = checked(i + 1))
            {
                values[i] = Convert.ToInt32(Enum.Parse(enumType, names[i]), CultureInfo.InvariantCulture);
                // A zero flag has no bits of its own, so it is checked only for the zero value.
                bool isChecked = values[i] == 0 ? value == 0 : (value & values[i]) == values[i];
                Items.Add(names[i], isChecked);
            }

            Height = checked(ItemHeight * Items.Count + 4);
        }

        /// <summary>
        /// The combined bits of the checked items.
        /// </summary>
        internal int GetValue()
        {
            int value = 0;

            foreach (int index in CheckedIndices)
            {
                value |= values[index];
            }

            return value;
        }

        /// <summary>
        /// True once the user has closed the drop-down with Escape.
        /// </summary>
        internal bool IsCanceled()
        {
            return canceled;
        }

        /// <summary>
        /// Escape is noted before the host sees it and closes the drop-down.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                canceled = true;
            }

            return base.ProcessDialogKey(keyData);
        }
    }
}
