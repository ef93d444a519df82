/*
 * Stand-in for the Windows functions (user32, uxtheme, gdi32) that Almelix.WinForms calls through
 * NativeMethods and that Mono cannot serve on this system. It is not Windows: each entry point
 * does the least that lets the library's code go on. Almelix.WinForms.dll.config maps the calls
 * here; .ci/run and the README build it with gcc into libalmelixwin32.so.
 */

#include <stdint.h>

/* gdi32: no GDI objects exist here, so nothing is selected or deleted. */
void *SelectObject(void *hdc, void *h) { return 0; }
int DeleteObject(void *ho) { return 1; }

/* user32: no text is drawn; measuring (DT_CALCRECT) gives an empty rectangle, and 0 tells of failure. */
int DrawText(void *hdc, const uint16_t *text, int count, int32_t *rect, unsigned int format)
{
	if ((format & 0x400) && rect) { rect[2] = rect[0]; rect[3] = rect[1]; }
	return 0;
}
