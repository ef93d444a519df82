/*
 * Stand-in for the Windows functions (user32, uxtheme, gdi32) that Almelix.WinForms calls through
 * NativeMethods and that Mono cannot serve on this system. It is not Windows: each entry point
 * does the least that lets the library's code go on. Almelix.WinForms.dll.config maps the calls
 * here; .ci/run and the README build it with gcc into libalmelixwin32.so.
 */

#include <stdint.h>

/* gdi32: no GDI objects here; nothing was selected before, so there is nothing to hand back. */
void *SelectObject(void *hdc, void *h)
{
	return 0;
}

/* gdi32: the font handles the library frees are the GDI+ handles of its Font objects under Mono,
 * which the Font frees itself: nothing to do. */
int DeleteObject(void *ho)
{
	return 1;
}

/* user32: no text is drawn or measured; the rectangle stays as given. */
int DrawText(void *hdc, const uint16_t *text, int count, void *rect, unsigned int format)
{
	return 0;
}
