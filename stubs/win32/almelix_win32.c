/*
 * Stand-in for the Windows functions (user32, uxtheme, gdi32) that Almelix.WinForms calls through
 * NativeMethods and that Mono cannot serve on this system. It is not Windows: each entry point
 * does the least that lets the library's code go on. Almelix.WinForms.dll.config maps the calls
 * here; .ci/run and the README build it with gcc into libalmelixwin32.so.
 */
