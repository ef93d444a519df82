using System.Drawing;

using App.WinForms.Internal;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Holds the theme of a <see cref="Almelix.WinForms.Common.ThemedControlBase"/>: an optional
	/// custom <see cref="ThemeProvider"/> and the built-in renderer, classic or themed, that draws
	/// whatever the custom provider leaves out.
	/// </summary>
	public class ThemeManager
	{
		#region Constructors
		/// <summary>
		/// Starts without a custom provider, drawing in the classic look until the control reports
		/// that visual styles are in use.
		/// </summary>
		internal ThemeManager()
		{
			this.innerThemeManager = ClassicRenderer.Instance;
		}

		/// <summary>
		/// Copies the providers of another manager. Later changes to that manager are not seen by
		/// this one.
		/// </summary>
		internal ThemeManager(ThemeManager themeManager)
		{
			this.referenceManager = themeManager.referenceManager;
			this.innerThemeManager = themeManager.innerThemeManager;
		}
		#endregion
		#region Metrics
		/// <summary>
		/// Gets the width of a single cell button part.
		/// </summary>
		public int CellButtonWidth
		{
			get { return Pick(this.Provider.CellButtonWidth, this.innerThemeManager.CellButtonWidth); }
		}

		/// <summary>
		/// Gets the size of a check box.
		/// </summary>
		public Size CheckBoxSize
		{
			get { return Pick(this.Provider.CheckBoxSize, this.innerThemeManager.CheckBoxSize); }
		}

		/// <summary>
		/// Gets the placement of the drop-down button of a combo box.
		/// </summary>
		public DropDownButtonLocation DropDownButtonLocation
		{
			get { return (DropDownButtonLocation)Pick((int)this.Provider.DropDownButtonLocation, (int)this.innerThemeManager.DropDownButtonLocation); }
		}

		/// <summary>
		/// Gets the size of a header button.
		/// </summary>
		public Size HeaderButtonSize
		{
			get { return Pick(this.Provider.HeaderButtonSize, this.innerThemeManager.HeaderButtonSize); }
		}

		/// <summary>
		/// Gets the width of a header drop-down button.
		/// </summary>
		public int HeaderDropDownButtonWidth
		{
			get { return Pick(this.Provider.HeaderDropDownButtonWidth, this.innerThemeManager.HeaderDropDownButtonWidth); }
		}

		/// <summary>
		/// Gets the width of a header tool bar separator.
		/// </summary>
		public int HeaderSeparatorWidth
		{
			get { return Pick(this.Provider.HeaderSeparatorWidth, this.innerThemeManager.HeaderSeparatorWidth); }
		}

		/// <summary>
		/// Gets the height of a horizontal scroll bar.
		/// </summary>
		public int HorizontalScrollBarHeight
		{
			get { return Pick(this.Provider.HorizontalScrollBarHeight, this.innerThemeManager.HorizontalScrollBarHeight); }
		}

		/// <summary>
		/// Gets the size of a show/hide button.
		/// </summary>
		public Size ShowHideButtonSize
		{
			get { return Pick(this.Provider.ShowHideButtonSize, this.innerThemeManager.ShowHideButtonSize); }
		}

		/// <summary>
		/// Gets the size of a column sort indicator.
		/// </summary>
		public Size SortIndicatorSize
		{
			get { return Pick(this.Provider.SortIndicatorSize, this.innerThemeManager.SortIndicatorSize); }
		}

		/// <summary>
		/// Gets the width of a vertical scroll bar.
		/// </summary>
		public int VerticalScrollBarWidth
		{
			get { return Pick(this.Provider.VerticalScrollBarWidth, this.innerThemeManager.VerticalScrollBarWidth); }
		}
		#endregion
		#region NonPublic Methods
		/// <summary>
		/// The custom provider when there is one, otherwise the built-in renderer.
		/// </summary>
		private ThemeProvider Provider
		{
			get { return this.referenceManager ?? this.innerThemeManager; }
		}

		/// <summary>
		/// A negative value is how a provider says it gives none, so the built-in value is used.
		/// </summary>
		private static int Pick(int value, int builtIn)
		{
			return value < 0 ? builtIn : value;
		}

		private static Size Pick(Size value, Size builtIn)
		{
			return value.Width < 0 || value.Height < 0 ? builtIn : value;
		}

		/// <summary>
		/// The built-in renderer, which draws what the custom provider does not handle.
		/// </summary>
		internal ThemeProviderBase GetActivePainter()
		{
			return this.innerThemeManager;
		}

		internal ThemeProvider GetThemeProvider()
		{
			return this.referenceManager;
		}

		internal void SetThemeProvider(ThemeProvider themeProvider)
		{
			this.referenceManager = themeProvider;
		}

		/// <summary>
		/// Reports whether the built-in renderer is the one that draws with visual styles.
		/// </summary>
		internal bool IsAppDomainThemed()
		{
			return this.innerThemeManager.IsActive;
		}

		/// <summary>
		/// Chooses the themed renderer when visual styles are in use and the classic one otherwise.
		/// </summary>
		internal void SetAppDomainThemed(bool themed)
		{
			if (themed)
				this.innerThemeManager = ThemedRenderer.Instance;
			else
				this.innerThemeManager = ClassicRenderer.Instance;
		}

		/// <summary>
		/// Lets both providers drop what they cached for the previous system theme.
		/// </summary>
		internal void AppDomainChanged()
		{
			this.innerThemeManager.SystemThemeChanged();
			if (this.referenceManager != null)
				this.referenceManager.SystemThemeChanged();
		}

		/// <summary>
		/// Lets both providers drop what they cached for the previous system colours.
		/// </summary>
		internal void OnSystemColorsChanged()
		{
			this.innerThemeManager.SystemColorsChanged();
			if (this.referenceManager != null)
				this.referenceManager.SystemColorsChanged();
		}
		#endregion
		#region Private variables
		/// <summary>
		/// The custom provider set through CustomThemeProvider; null when there is none.
		/// </summary>
		internal ThemeProvider referenceManager;
		internal ThemeProviderBase innerThemeManager;
		#endregion
	}
}
