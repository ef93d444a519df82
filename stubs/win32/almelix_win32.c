/*
 * Stand-in for the Windows functions (user32, uxtheme, gdi32) that Almelix.WinForms calls through
 * NativeMethods and that Mono cannot serve on this system. It is not Windows: each entry point
 * does the least that lets the library's code go on. Almelix.WinForms.dll.config maps the calls
 * here; .ci/run and the README build it with gcc into libalmelixwin32.so.
 *
 * Under Mono a device context (Graphics.GetHdc) is libgdiplus' GpGraphics and a font handle
 * (Font.ToHfont) its GpFont, so DrawText measures with libgdiplus.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <sys/syscall.h>
#include <unistd.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { float x, y, width, height; } RECTF;

/* gdi32: the object last selected into a device context (one context at a time). */
static void *selected_dc, *selected_object;

void *SelectObject(void *hdc, void *object)
{
	void *old = hdc == selected_dc ? selected_object : 0;
	selected_dc = hdc;
	selected_object = object;
	return old;
}

int DeleteObject(void *object)
{
	if (object == selected_object)
		selected_object = 0;
	return object != 0;
}

/* gdi32 and user32: the resize marker (PaintHelpers.DrawDitheredRegions) is not drawn; these
 * give no handle and draw nothing. */
void *CreateBitmap(int width, int height, unsigned planes, unsigned bits, const void *data)
{
	return 0;
}

void *CreateBrushIndirect(const void *logbrush)
{
	return 0;
}

int PatBlt(void *hdc, int x, int y, int width, int height, unsigned rop)
{
	return 0;
}

void *GetDCEx(void *hwnd, void *clip, unsigned flags)
{
	return 0;
}

int ReleaseDC(void *hwnd, void *hdc)
{
	return 0;
}

/* user32: only measuring (DT_CALCRECT) is stood in for; rect gets the size of the text in the
 * font selected into hdc. Without DT_WORDBREAK the text is one line. */
int DrawText(void *hdc, const uint16_t *text, int count, RECT *rect, unsigned format)
{
	static void *graphics;
	static int (*measure)(void *, const uint16_t *, int, void *, const RECTF *, void *, RECTF *, int *, int *);
	static int (*create_format)(int, int, void **);
	static int (*delete_format)(void *);
	void *gdiplus, *bitmap, *string_format = 0;
	RECTF layout, box;
	int status;

	if (!(format & 0x400) || hdc != selected_dc || !selected_object)
		return 0;
	if (!graphics) {
		int (*create_bitmap)(int, int, int, int, void *, void **);
		int (*get_graphics)(void *, void **);
		if (!(gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY)))
			return 0;
		create_bitmap = dlsym(gdiplus, "GdipCreateBitmapFromScan0");
		get_graphics = dlsym(gdiplus, "GdipGetImageGraphicsContext");
		measure = dlsym(gdiplus, "GdipMeasureString");
		create_format = dlsym(gdiplus, "GdipCreateStringFormat");
		delete_format = dlsym(gdiplus, "GdipDeleteStringFormat");
		/* A 1x1 32bpp ARGB bitmap gives a Graphics to measure on: hdc's own is busy. */
		if (!create_bitmap || !get_graphics || !measure || !create_format || !delete_format
			|| create_bitmap(1, 1, 0, 0x26200A, 0, &bitmap) || get_graphics(bitmap, &graphics))
			return 0;
	}
	if (count < 0)
		for (count = 0; text[count]; count++)
			;
	layout.x = rect->left;
	layout.y = rect->top;
	layout.width = rect->right - rect->left;
	layout.height = 0;
	/* StringFormatFlagsNoWrap unless DT_WORDBREAK */
	if (create_format(format & 0x10 ? 0 : 0x1000, 0, &string_format))
		return 0;
	status = measure(graphics, text, count, selected_object, &layout, string_format, &box, 0, 0);
	delete_format(string_format);
	if (status)
		return 0;
	rect->right = rect->left + (int)(box.width + 0.999f);
	rect->bottom = rect->top + (int)(box.height + 0.999f);
	return rect->bottom - rect->top;
}

/* user32: there is no Windows keyboard layout here; no key maps to a scan code or has a name
 * (the accessible keyboard shortcut of a list then reads "+" and the mnemonic). */
unsigned MapVirtualKey(unsigned code, unsigned map_type)
{
	return 0;
}

int GetKeyNameText(int lparam, uint16_t *name, int size)
{
	return 0;
}

/* user32: messages to a window are Mono's own business; the ones the library sends
 * (EM_EMPTYUNDOBUFFER to the combo's edit box) are not delivered and give 0. */
intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	return 0;
}

/* user32: window styles belong to Mono; the drop-down's style changes are not applied. */
int GetWindowLong(void *hwnd, int index)
{
	return 0;
}

int SetWindowLong(void *hwnd, int index, int value)
{
	return 0;
}

/* user32 and kernel32: Mono has no Windows hooks, so no hook is installed (the null handle
 * of a failed SetWindowsHookEx) and the drop-down's mouse hook is never called. */
void *SetWindowsHookEx(int type, void *proc, void *module, int thread)
{
	return 0;
}

int GetCurrentThreadId(void)
{
	return (int)syscall(SYS_gettid);
}
