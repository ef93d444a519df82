/*
 * Lets a handler supply tooltip text for the item under a hit test. The list passes the hit test
 * in, the handler writes TooltipText, and the internal field lets list code read the result back
 * directly.
 */
using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class SetListTooltipEventArgs : EventArgs
    {
        // Member data are internal to support direct access.
        internal readonly ListHitTest hitTest;
        /// <summary>
        /// Starts as null and stays null if no handler sets TooltipText.
        /// </summary>
        internal string tooltipText;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal SetListTooltipEventArgs(ListHitTest ht)
        {
            this.hitTest = ht;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public ListHitTest HitTest
        {
            get { return hitTest; }
        }

        /// <summary>
        /// Specify tooltip text for the hot item here.
        /// </summary>
        public string TooltipText
        {
            get { return tooltipText; }
            set { tooltipText = value; }
        }
    }
}
