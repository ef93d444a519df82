using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
    /// <summary>
    /// A custom <see cref="ThemeProvider"/> that overrides nothing, so the lists of the editor
    /// dialogs are drawn entirely by the built-in renderer.
    /// </summary>
    internal sealed class DefaultThemeProvider : ThemeProvider
    {
    }
}
