/*
 * Callback taking a code and two pointer-sized parameters, returning a pointer-sized result.
 */
using System;

namespace App.WinForms.Internal
{
	internal delegate IntPtr NativeWindowProc(Int32 code, IntPtr wParam, IntPtr lParam);
}
