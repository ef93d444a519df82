/*
 * Owns one Windows hook on the calling thread. The constructor installs it with SetWindowsHookEx,
 * HookProc hands qualifying calls to the subclass's ProcessCallback, and Release removes it, from
 * Dispose or from the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace App.WinForms.Internal
{
	internal abstract class WindowHookBase : IDisposable
	{
		private IntPtr hookHandle;

		/// <summary>
		/// Keeps the callback delegate reachable while native code holds a pointer to it; a
		/// collected delegate would leave the hook calling freed code.
		/// </summary>
		private GCHandle callbackHandle;

		protected abstract bool ProcessCallback(IntPtr hook, IntPtr wParam, IntPtr lParam);

		protected WindowHookBase(int hookType)
		{
			NativeWindowProc callback = new NativeWindowProc(this.HookProc);
			ArrayHelper.GetUnmanagedCodePermission().Assert();
			try
			{
				callbackHandle = GCHandle.Alloc(callback);
			}
			finally
			{
				System.Security.CodeAccessPermission.RevertAssert();
			}
			// Hooks the current thread only, so no module handle is passed.
			hookHandle = NativeMethods.SetWindowsHookEx(hookType, callback, IntPtr.Zero, NativeMethods.GetCurrentThreadId());
		}

		public void Dispose()
		{
			this.Release();
			System.GC.SuppressFinalize(this);
		}

		private void Release()
		{
			// Both fields are reset as they are released, so a second Release finds nothing to do.
			if (hookHandle != IntPtr.Zero)
			{
				NativeMethods.UnhookWindowsHookEx(hookHandle);
				hookHandle = IntPtr.Zero;
			}
			GCHandle handle = this.callbackHandle;
			if (handle.IsAllocated)
			{
				ArrayHelper.GetUnmanagedCodePermission().Assert();
				try
				{
					this.callbackHandle.Free();
				}
				finally
				{
					System.Security.CodeAccessPermission.RevertAssert();
				}
			}
			System.GC.KeepAlive(this);
		}

		~WindowHookBase()
		{
			this.Release();
		}

		private IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			IntPtr result;
			int action = code;
			// Only hook codes 0 and 3 reach ProcessCallback; every other code goes straight to the
			// next hook.
			if (action == 0 || action == 3)
			{
				if (this.ProcessCallback(this.hookHandle, wParam, lParam))
				{
					// A handled call returns 1 and skips CallNextHookEx.
					return (IntPtr)1;
				}
			}
			result = NativeMethods.CallNextHookEx(this.hookHandle, code, wParam, lParam);
			// Keeps this object alive until the native call has returned.
			System.GC.KeepAlive(this);
			return result;
		}
	}
}
