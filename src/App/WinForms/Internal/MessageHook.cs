/*
 * Installs a thread hook of type 7 through WindowHookBase and forwards a fixed set of message
 * numbers to the registered callbacks, passing the window handle and coordinates read from the
 * hook's MouseHookInfo structure.
 */
using System;
using System.Runtime.InteropServices;

namespace App.WinForms.Internal
{
	internal sealed class MessageHook : WindowHookBase
	{
		/// <summary>
		/// A true result makes the hook return 1 without calling the next hook.
		/// </summary>
		internal delegate bool MessageCallback(IntPtr hwnd, int x, int y);

		private MessageHook.MessageCallback callbacks;

		internal MessageHook() : base(7)
		{
		}

		internal void AddCallback(MessageHook.MessageCallback callback)
		{
			// Merges into one multicast delegate, so a callback added twice runs twice.
			this.callbacks = System.Delegate.Combine(this.callbacks, callback) as MessageHook.MessageCallback;
		}

		internal void RemoveCallback(MessageHook.MessageCallback callback)
		{
			this.callbacks = System.Delegate.Remove(this.callbacks, callback) as MessageHook.MessageCallback;
		}

		protected override bool ProcessCallback(IntPtr hook, IntPtr wParam, IntPtr lParam)
		{
			if (this.callbacks != null)
			{
				int message = wParam.ToInt32();
				NativeMethods.MouseHookInfo info;
				switch (message)
				{
					case 33:
					case 161:
					case 164:
					case 167:
					case 513:
					case 516:
					case 519:
					{
						info = (NativeMethods.MouseHookInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(NativeMethods.MouseHookInfo));
						// Every combined callback runs, but only the last one's return value is
						// used.
						return this.callbacks(info.Hwnd, info.X, info.Y);
					}
				}
			}
			return false;
		}
	}
}
