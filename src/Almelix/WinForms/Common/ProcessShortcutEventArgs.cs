using System;
using System.Windows.Forms;

using App.WinForms.Internal;

namespace Almelix.WinForms.Common
{
    /// <summary>
    ///  Provides data for the <see cref="XtraListBox.ProcessShortcut"/> event.
    /// </summary>
	public sealed class ProcessShortcutEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction, since the shortcut is what the event reports.
        /// </summary>
        private readonly Shortcut _shortcut;

        /// <summary>
        /// Left internal and writable so the raising code can read it after each handler runs and
        /// stop calling the rest once it is true.
        /// </summary>
        internal bool handled;

        /// <summary>
        /// Handled starts false for each new instance, so every raised event begins unhandled.
        /// </summary>
        internal ProcessShortcutEventArgs(Shortcut shortcut)
        {
			_shortcut = shortcut;
        }

        /// <summary>
        ///  Gets or sets a value that indicates whether this shortcut has been handled by this delegate.
        /// </summary>
        /// <remarks>
        ///  This property is used to control whether or not iterating over the event handlers should continue. If this
        ///  value is true, now more event handlers will be called. Otherwise, the iteration of the event handlers will
        ///  continue as normal. <b>Handled</b> is a read/write property. The default value is <b>false</b>. The default
        ///  value of the <see cref='Handled'/> property is set each time that a <see cref='XtraListBox.ProcessShortcut'/>
        ///  event occurs.
        /// </remarks>
        /// <value>
        ///  <b>true</b> if the shortcut has been handled, <b>false</b> if it has not been handled. The default value is
        ///  <b>false</b>.
        /// </value>
		public bool Handled {
			get { return handled; }
			// The setter does no checking. Setting it back to false lets the remaining handlers
			// run.
			set { handled = value; }
		}

        /// <summary>
        ///  Gets the shortcut that the header control received.
        /// </summary>
        /// <value>
        ///  The shortcut that the header control received.
        /// </value>
		public Shortcut Shortcut {
			get { return _shortcut; }
		}

        /// <summary>
        ///  Returns a string representation for this object.
        /// </summary>
        public override string ToString()
        {
            object[] args = new object[]
				{
					_shortcut
				};

            // The Shortcut enum value is formatted by its name, for example "Shortcut=CtrlC".
            return string.Format(ArgumentGuard.Culture, "Shortcut={0}", args);
        }
    }
}
