/*
 * Loads embedded bitmaps and localized strings on demand, caches them, and frees them when the
 * application exits. GetBitmap fills a shared 20-slot array indexed by the ImageKeys value, so
 * each image is loaded and post-processed once. GetString holds its ResourceManager only through a
 * weak reference and rebuilds it after collection. The static constructor hooks ApplicationExit,
 * whose handler disposes the cached bitmaps and releases the resource manager if it is still
 * alive, while GetFormsString reads the Windows Forms string table without sharing any of that
 * state.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
  internal static class ImageResources
  {
    #region Fields

    /// <summary>
    /// One cache slot per ImageKeys value, allocated on the first GetBitmap call, so every key's
    /// int value must be below 20.
    /// </summary>
    private static Bitmap[] bitmaps;
    /// <summary>
    /// Weak, so the garbage collector may reclaim the resource manager between GetString calls;
    /// GetString builds a new one when Target comes back null.
    /// </summary>
    private static WeakReference resourceManagerReference;

    #endregion

    #region Constructors

    static ImageResources()
    {
      // A static constructor runs once before the class is first used, so the exit handler is
      // attached a single time.
      Application.ApplicationExit += OnApplicationExit;
    }

    #endregion

    #region Private Methods

    private static void OnApplicationExit(object sender, EventArgs e)
    {
      // Detaching first stops the static event from keeping this handler referenced once the
      // cleanup has run.
      Application.ApplicationExit -= OnApplicationExit;

      if (bitmaps != null)
      {
        // The bound matches the array size allocated in GetBitmap.
        for (int index = 0; index < 20; index = checked(index + 1))
        {
          if (bitmaps[index] != null)
            bitmaps[index].Dispose();
        }

        // With the array nulled, a later GetBitmap call starts a new cache instead of handing out
        // disposed bitmaps.
        bitmaps = null;
      }

      if (resourceManagerReference != null)
      {
        ResourceManager resourceManager = resourceManagerReference.Target as ResourceManager;

        if (resourceManager != null)
          resourceManager.ReleaseAllResources();

        resourceManagerReference = null;
      }
    }

    #endregion

    #region Internal Methods

    internal static Bitmap GetBitmap(ImageKeys key)
    {
      Bitmap bitmap;

      if (bitmaps == null)
        bitmaps = new Bitmap[20];
      else
      {
        bitmap = bitmaps[(int)key];

        if (bitmap != null)
          return bitmap;
      }

      // The second lookup under the lock means two threads racing on the same key both return the
      // one bitmap that was stored first.
      lock (bitmaps)
      {
        bitmap = bitmaps[(int)key];

        if (bitmap != null)
          return bitmap;

        string resourceName;

        // Keys not listed here, including p and q, fall to the default resource.
        switch (key)
        {
          case ImageKeys.a: resourceName = "AutoAlignColumns.png"; break;
          case ImageKeys.b: resourceName = "AutoSizeColumns.png"; break;
          case ImageKeys.c: resourceName = "Check.bmp"; break;
          case ImageKeys.d: resourceName = "ColorStrip.png"; break;          
          case ImageKeys.e: resourceName = "DataField.png"; break;
          case ImageKeys.f: resourceName = "DataFieldPlaceholder.png"; break;
          case ImageKeys.g: resourceName = "DataFieldPrimaryKey.png"; break;
          case ImageKeys.h: resourceName = "DataType.png"; break;
          case ImageKeys.i: resourceName = "DownArrow.bmp"; break;
          case ImageKeys.j: resourceName = "FilterBySelection.png"; break;
          case ImageKeys.k: resourceName = "FilterBySelectionXP.png"; break;
          case ImageKeys.l: resourceName = "itCombo.png"; break;
          case ImageKeys.m: resourceName = "itList.png"; break;
          case ImageKeys.n: resourceName = "Keys.png"; break;
          case ImageKeys.o: resourceName = "Logo.png"; break;
          case ImageKeys.r: resourceName = "ToggleFilter.png"; break;
          case ImageKeys.s: resourceName = "ToggleFilterXP.png"; break;
          case ImageKeys.t: resourceName = "UpArrow.bmp"; break;
          default: resourceName = "ShowHide.bmp"; break;
        }

        // The resource name is resolved relative to the namespace of the given type, inside that
        // type's assembly.
        bitmap = new Bitmap(typeof(Almelix.WinForms.Common.ThemedControlBase), resourceName);

        switch (key)
        {
          case ImageKeys.c:
          case ImageKeys.i:
          case ImageKeys.p:
          case ImageKeys.q:
          case ImageKeys.t:
            bitmap.MakeTransparent(Color.White);
            break;
        }

        // q shares the default image but is also made transparent and turned 90 degrees clockwise,
        // so it is cached as a separate bitmap.
        if (key == ImageKeys.q)
          bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);

        bitmaps[(int)key] = bitmap;
      }

      return bitmap;
    }

    internal static string GetString(ResourceKeys key)
    {
      ResourceManager resourceManager;

      // A collected target is turned into a null reference so the step below creates and wraps a
      // new manager.
      if (resourceManagerReference != null)
      {
        resourceManager = resourceManagerReference.Target as ResourceManager;

        if (resourceManager == null)
          resourceManagerReference = null;
      }
      else
        resourceManager = null;

      if (resourceManager == null)
        resourceManagerReference = new WeakReference(resourceManager = new ResourceManager("Almelix.WinForms.Common.Strings", typeof(Almelix.WinForms.Common.ThemedControlBase).Assembly), false);

      string name = key.ToString(), text = null;

      try
      {
        // Lookup failures that ArgumentGuard.IsCritical does not report are swallowed, leaving
        // text null for the caller.
        text = resourceManager.GetString(name, System.Globalization.CultureInfo.CurrentCulture);
      }
      catch (Exception exception)
      {
        if (ArgumentGuard.IsCritical(exception))
          throw;
      }

      // Escape sequences stored in the resource, such as \n, become the characters they stand for.
      if (ArgumentGuard.HasText(text))
        text = Regex.Unescape(text);

      return text;
    }

    internal static string GetFormsString(string name, string defaultText)
    {
      // A new manager is created per call and released in finally, so nothing from this lookup is
      // cached; a missing name yields defaultText.
      ResourceManager resourceManager = new ResourceManager("System.Windows.Forms", typeof(Button).Assembly);

      try
      {
        string text = resourceManager.GetString(name, ArgumentGuard.InvariantCulture);

        if (text == null)
          return defaultText;

        return text;
      }
      finally
      {
        resourceManager.ReleaseAllResources();
      }
    }
    #endregion
  }
}
