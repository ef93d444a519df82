using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Win32 declarations of user32, gdi32, uxtheme and kernel32, with their structures and the
	/// COM interfaces the accessible objects implement.
	/// </summary>
	internal static class NativeMethods
	{
		#region Structures

		/// <summary>
		/// RECT.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct TextBounds
		{
			/// <summary>
			/// Sequential layout copies the native field order, so fields must not be reordered or
			/// retyped. Right and Bottom follow the Win32 RECT rule of lying just outside the area.
			/// </summary>
			internal int Left;
			internal int Top;
			internal int Right;
			internal int Bottom;
		}

		/// <summary>
		/// SIZE.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct ThemeSize
		{
			internal int Width;
			internal int Height;
		}

		/// <summary>
		/// MARGINS.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct Margins
		{
			internal int LeftWidth;
			internal int RightWidth;
			internal int TopHeight;
			internal int BottomHeight;
		}

		/// <summary>
		/// BITMAPINFOHEADER.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct BitmapInfoHeader
		{
			/// <summary>
			/// Win32 reads the structure's size from Size, so it has to be set before any call. A
			/// positive Height means bottom-up rows and a negative one means top-down.
			/// </summary>
			internal int Size;
			internal int Width;
			internal int Height;
			internal short Planes;
			internal short BitCount;
			internal int Compression;
			internal int SizeImage;
			internal int XPelsPerMeter;
			internal int YPelsPerMeter;
			internal int ClrUsed;
			internal int ClrImportant;
		}

		/// <summary>
		/// MOUSEHOOKSTRUCT; X and Y are its point in screen coordinates.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct MouseHookInfo
		{
			/// <summary>
			/// The native POINT is laid out here as two ints, which leaves the layout unchanged.
			/// </summary>
			internal int X;
			internal int Y;
			internal IntPtr Hwnd;
			internal int HitTestCode;
			internal IntPtr ExtraInfo;
		}

		/// <summary>
		/// LOGBRUSH.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct LogicalBrush
		{
			internal int Style;
			internal int Color;
			/// <summary>
			/// Hatch is pointer-sized in the native structure, so it stays IntPtr to keep the
			/// layout right on 64-bit.
			/// </summary>
			internal IntPtr Hatch;
		}

		#endregion

		#region COM interfaces

		/// <summary>
		/// IEnumVARIANT.
		/// </summary>
		[ComImport, Guid("00020404-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IEnumVariant
		{
			/// <summary>
			/// PreserveSig returns the HRESULT as it is, so a short fetch at the end comes back as
			/// a value and not as an exception. pceltFetched is an array of one element that
			/// receives the count.
			/// </summary>
			[PreserveSig]
			int Next([In, MarshalAs(UnmanagedType.U4)] int celt, [In, Out] IntPtr rgvar, [Out, MarshalAs(UnmanagedType.LPArray)] int[] pceltFetched);

			void Skip([In, MarshalAs(UnmanagedType.U4)] int celt);

			void Reset();

			void Clone([Out, MarshalAs(UnmanagedType.LPArray)] IEnumVariant[] ppenum);
		}

		/// <summary>
		/// IOleWindow.
		/// </summary>
		[ComImport, Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IEnumVariantCloner
		{
			/// <summary>
			/// A ComImport interface of this kind maps its methods onto the native vtable in
			/// declaration order, so methods must not be reordered, added or removed.
			/// </summary>
			[PreserveSig]
			int GetWindow(out IntPtr hwnd);

			[PreserveSig]
			int ContextSensitiveHelp(int fEnterMode);
		}

		#endregion

		#region user32

		[DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
		internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
		internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto)]
		internal static extern bool SystemParametersInfo(int uiAction, int uiParam, out bool pvParam, int fWinIni);

		[DllImport("user32.dll", EntryPoint = "AnimateWindow")]
		internal static extern bool AnimateWindow(IntPtr hWnd, int dwTime, int dwFlags);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		internal static extern int DrawText(IntPtr hDC, string lpString, int nCount, ref TextBounds lpRect, int uFormat);

		/// <summary>
		/// A DC from GetDCEx is given back with ReleaseDC. A DC from CreateCompatibleDC is freed
		/// with DeleteDC instead.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

		[DllImport("user32.dll")]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// The hook keeps a pointer to the delegate, so the caller must keep lpfn referenced until
		/// UnhookWindowsHookEx, or the collector may free it.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern IntPtr SetWindowsHookEx(int idHook, NativeWindowProc lpfn, IntPtr hMod, int dwThreadId);

		[DllImport("user32.dll")]
		internal static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int MapVirtualKey(int uCode, int uMapType);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern int GetKeyNameText(int lParam, StringBuilder lpString, int cchSize);

		/// <summary>
		/// The name the keyboard layout gives the key, such as "Alt" for Keys.Menu.
		/// </summary>
		internal static string GetKeyName(Keys key)
		{
			StringBuilder name = new StringBuilder(64);
			// Map type 0 turns the virtual key into a scan code. Shifting it 16 bits puts it where
			// GetKeyNameText reads it in a keystroke lParam.
			int length = GetKeyNameText(MapVirtualKey((int)key, 0) << 16, name, name.Capacity);
			// The returned length leaves out the terminator, and it is 0 when the lookup fails.
			return name.ToString(0, length);
		}

		#endregion

		#region gdi32

		/// <summary>
		/// Returns the object it replaces. That object should be selected back before the DC or the
		/// new object is deleted.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);

		[DllImport("gdi32.dll")]
		internal static extern bool DeleteObject(IntPtr ho);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateBitmap(int nWidth, int nHeight, int nPlanes, int nBitCount, short[] lpBits);

		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateBrushIndirect(ref LogicalBrush plbrush);

		[DllImport("gdi32.dll")]
		internal static extern bool PatBlt(IntPtr hdc, int x, int y, int w, int h, int rop);

		/// <summary>
		/// ppvBits receives the bitmap's own pixel memory, which stays valid only until
		/// DeleteObject frees the section.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern IntPtr CreateDIBSection(IntPtr hdc, ref BitmapInfoHeader pbmi, int usage, ref IntPtr ppvBits, IntPtr hSection, int offset);

		[DllImport("gdi32.dll")]
		internal static extern int SetDIBits(IntPtr hdc, IntPtr hbm, int start, int cLines, int[] lpBits, ref BitmapInfoHeader lpbmi, int colorUse);

		[DllImport("gdi32.dll")]
		internal static extern int GetDIBits(IntPtr hdc, IntPtr hbm, int start, int cLines, [Out] int[] lpvBits, ref BitmapInfoHeader lpbmi, int usage);

		#endregion

		#region uxtheme

		/// <summary>
		/// Returns IntPtr.Zero when no theme data exists. A non-zero handle is paired with
		/// CloseThemeData.
		/// </summary>
		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);

		[DllImport("uxtheme.dll")]
		internal static extern int CloseThemeData(IntPtr hTheme);

		[DllImport("uxtheme.dll")]
		internal static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref TextBounds pRect, IntPtr pClipRect);

		[DllImport("uxtheme.dll")]
		internal static extern bool IsThemeBackgroundPartiallyTransparent(IntPtr hTheme, int iPartId, int iStateId);

		[DllImport("uxtheme.dll")]
		internal static extern int GetThemePartSize(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, IntPtr prc, int eSize, out ThemeSize psz);

		[DllImport("uxtheme.dll")]
		internal static extern int GetThemeMargins(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, int iPropId, IntPtr prc, out Margins pMargins);

		[DllImport("uxtheme.dll")]
		internal static extern int GetThemeEnumValue(IntPtr hTheme, int iPartId, int iStateId, int iPropId, out int piVal);

		[DllImport("uxtheme.dll")]
		internal static extern int GetThemeColor(IntPtr hTheme, int iPartId, int iStateId, int iPropId, out int pColor);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		private static extern int GetCurrentThemeName(StringBuilder pszThemeFileName, int cchMaxNameChars, StringBuilder pszColorBuff, int cchMaxColorChars, StringBuilder pszSizeBuff, int cchMaxSizeChars);

		/// <summary>
		/// The colour scheme of the active visual style whose headers and menus the renderers draw
		/// in their own colours: First for the blue Luna scheme, Second for olive, Third for
		/// silver and Fourth for Royale. Default when visual styles are off or the style is
		/// another one.
		/// </summary>
		internal static ThemeColorScheme QueryHeaderRegion()
		{
			// 260 characters is MAX_PATH, enough for the full path of the style file.
			StringBuilder fileName = new StringBuilder(260);
			StringBuilder colorName = new StringBuilder(260);
			// GetCurrentThemeName returns an HRESULT, and anything but 0 means no theme name is
			// available. The size name is not asked for.
			if (!Application.RenderWithVisualStyles || GetCurrentThemeName(fileName, fileName.Capacity, colorName, colorName.Capacity, null, 0) != 0)
				return ThemeColorScheme.Default;
			// Only the file name is compared, since the call gives the full path.
			string file = Path.GetFileName(fileName.ToString());
			// Royale is matched on its file alone, before the luna check, so its colour name plays
			// no part.
			if (string.Equals(file, "royale.msstyles", StringComparison.OrdinalIgnoreCase))
				return ThemeColorScheme.Fourth;
			if (!string.Equals(file, "luna.msstyles", StringComparison.OrdinalIgnoreCase))
				return ThemeColorScheme.Default;
			// The switch compares colour names case-sensitively, and any other name falls through
			// to Default.
			switch (colorName.ToString())
			{
				case "NormalColor": return ThemeColorScheme.First;
				case "HomeStead": return ThemeColorScheme.Second;
				case "Metallic": return ThemeColorScheme.Third;
			}
			return ThemeColorScheme.Default;
		}

		#endregion

		#region kernel32

		[DllImport("kernel32.dll")]
		internal static extern int GetCurrentThreadId();

		#endregion
	}
}
