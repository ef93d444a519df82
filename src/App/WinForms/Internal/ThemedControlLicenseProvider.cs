/*
 * Decides, once per process, whether ThemedControlBase-derived controls may be used, and hands out
 * licenses or fails accordingly. The first GetLicense call resolves a shared licenseState under a
 * lock. At design time the state comes from a registry value under HKEY_CLASSES_ROOT, and a trial
 * start date is written there if none exists. At runtime it comes from the context's saved key,
 * the application's .licenses table or the same registry value. Stored values are
 * Rijndael-encrypted Base64; once decrypted they are either a 20-character trial start date or a
 * 48-character product key checked by IsValidProductKey. RegisterSerial, called from
 * TrialExpiredForm, rewrites the same static fields that GetLicense reads afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Security;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Microsoft.Win32;
using Almelix.WinForms.Common;
using System.Runtime.Serialization.Formatters.Binary;

namespace App.WinForms.Internal
{
  /// <summary>
  /// Sealed LicenseProvider whose state lives only in static fields, so every provider instance in
  /// the process shares one license decision.
  /// </summary>
  internal sealed class ThemedControlLicenseProvider : LicenseProvider
  {
    #region Fields

    /// <summary>
    /// Length of a registered product key; the evaluation and redistribution serials are only
    /// compared when a value has this length.
    /// </summary>
    private const Int32 PROD_LICENSE_KEY_LEN = 48;
    /// <summary>
    /// Length that the decrypted payload of a product key must have to pass IsValidProductKey.
    /// </summary>
    private const Int32 EVAL_PID_LEN = 26;

    /// <summary>
    /// Encrypted Base64 value handed to LicenseContext.SetSavedLicenseKey at design time; it is set
    /// only for a valid trial or a registered key.
    /// </summary>
    static private String savedLicenseKey;
    /// <summary>
    /// Plain, decrypted license value, which is a trial start date, a product key or the
    /// redistribution serial; it is wrapped in EmbeddedLicense and parsed by GetRemainingTrialDays.
    /// </summary>
    static private String licenseKey;
    /// <summary>
    /// Stays RenderPart.None until the first GetLicense call resolves it; Border marks a rejected
    /// license, Glyph an expired trial, and Text a registered product key.
    /// </summary>
    static private RenderPart licenseState;

    #endregion Fields

    #region Constructor

    public ThemedControlLicenseProvider()
    {
    }

    #endregion

    #region Members

    /// <devdoc>
    ///  Gets a new license, and adds it to the list of current licenses.
    /// </devdoc>
    public override License GetLicense(LicenseContext context, Type type, Object instance, Boolean allowExceptions)
    {
      ArgumentGuard.NotNull(context, "context");
      ArgumentGuard.NotNull(type, "type");

      //-------------------------------------------------------------------
      // Are we a control?
      //-------------------------------------------------------------------
      if (!typeof(ThemedControlBase).IsAssignableFrom(type))
      {
        // A null return means this provider grants nothing, so non-themed types are left to other
        // licensing.
        return null;
      }

      //-------------------------------------------------------------------
      // Only need to determine License Status once
      //-------------------------------------------------------------------
      if (licenseState == RenderPart.None)
      {
        // Double-checked locking: the outer test avoids the lock once resolved, and the inner test
        // stops a second thread from loading again after waiting.
        lock (typeof(ThemedControlLicenseProvider))
        {
          if (licenseState == RenderPart.None)
          {
            //-------------------------------------------------------------
            // What mode are we running in?
            //-------------------------------------------------------------
            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
              LoadRuntimeLicense(context, type);
            }
            else
            {
              LoadDesignTimeLicense();
            }

            //-------------------------------------------------------------
            // Flag evaluation use, or show the trial expired dialog
            //-------------------------------------------------------------
            switch (licenseState)
            {
              // Trial and redistribution states still get a license below, but the shared runtime
              // flags are switched into evaluation mode.
              case RenderPart.Background:
              case RenderPart.Focus:
              case RenderPart.Overlay:
                RuntimeFlags.SetEvaluationMode(true);
                break;

              // The dialog may call RegisterSerial, which overwrites licenseState, so the switch
              // below sees the new state and a serial accepted in the dialog lets this same
              // request succeed.
              case RenderPart.Glyph:
                if (context.UsageMode == LicenseUsageMode.Designtime)
                {
                  TrialExpiredForm.ShowTrialExpired();
                }
                break;
            }
          }
        }
      }

      // Only Border and Glyph refuse; every other state, Background included, falls to the default
      // branch and returns a license.
      switch (licenseState)
      {
        case RenderPart.Border:
          if (allowExceptions)
          {
            throw new LicenseException(type, instance, ImageResources.GetString(ResourceKeys.LicenseTamperedMsg));
          }
          else
          {
            return null;
          }

        case RenderPart.Glyph:
          if (allowExceptions)
          {
            throw new LicenseException(type, instance, ImageResources.GetString(ResourceKeys.TrialExpMsg));
          }
          else
          {
            return null;
          }

        default:
          if (context.UsageMode == LicenseUsageMode.Designtime)
          {
            // Stores the encrypted key with the design-time context; in Focus or Text state after
            // a design-time load, savedLicenseKey holds the registry value or the newly written
            // one.
            context.SetSavedLicenseKey(type, savedLicenseKey);
          }
          // In Background state licenseKey can still be null, so the returned license may carry no
          // key.
          return new EmbeddedLicense(licenseKey);
      }
    }

    /// <devdoc>
    ///  Find an existing license for this user on this
    ///  machine, or create one otherwise.
    /// </devdoc>
    static private void LoadDesignTimeLicense()
    {
      // stored is the encrypted registry value and decrypted its plain text; now is only used when
      // a new trial has to be written.
      String path, stored, now, decrypted;

      //---------------------------------------------------------------
      // Get the HKCR path that we use to store licensing
      // information.
      // ---------------------------------------------------------------
      path = GetRegistryPath();

      //---------------------------------------------------------------
      // Load our license
      //---------------------------------------------------------------
      stored = ReadRegistryValue(path, String.Empty);

      //---------------------------------------------------------------
      // If we found the key, determine if it contains a valid license
      // or if the license has expired
      //---------------------------------------------------------------
      if (stored != null)
      {
        //-------------------------------------------------------------
        // Decrypt the license and get its value
        //-------------------------------------------------------------
        decrypted = DecryptStoredKey(stored);

        //-------------------------------------------------------------
        // Validate the license
        //-------------------------------------------------------------
        if (decrypted.Length == PROD_LICENSE_KEY_LEN)
        {
          // A decrypted value equal to the evaluation serial must never sit in the registry, since
          // RegisterSerial replaces it with a trial date.
          if (String.CompareOrdinal(decrypted, GetEvaluationSerial()) == 0)
          {
            // invalid evaluation key
            licenseState = RenderPart.Border;
            return;
          }

          // The redistribution serial is accepted only from a running application's saved key or
          // license file, never from this machine's registry.
          if (String.CompareOrdinal(decrypted, GetRedistributionSerial()) == 0)
          {
            licenseState = RenderPart.Border;
            return;
          }
        }

        // Any other value, or a 48-character value that matches neither serial, is judged by
        // ValidateLicense as a trial date or a product key.
        ValidateLicense(decrypted);

        // An expired or rejected value is not kept, so savedLicenseKey stays as it was.
        if (licenseState == RenderPart.Text || licenseState == RenderPart.Focus)
        {
          savedLicenseKey = stored;
        }
      }
      else
      {
        // no previous license found, start the trial period
        //---------------------------------------------------------------
        // Get the current time.
        //---------------------------------------------------------------
        now = DateTime.Now.ToUniversalTime().ToString("u", ArgumentGuard.InvariantCulture);
        // The "u" format gives the 20-character pattern yyyy-MM-dd HH:mm:ssZ, which is the length
        // ValidateLicense treats as a trial date.
        licenseKey = now;
        // A fresh trial counts as time left, the same state ValidateLicense gives a date with
        // remaining days.
        licenseState = RenderPart.Focus;

        //---------------------------------------------------------------
        // Encrypt it into a string.
        //---------------------------------------------------------------
        savedLicenseKey = EncryptStoredKey(now);

        //---------------------------------------------------------------
        // Save it.
        //---------------------------------------------------------------
        WriteRegistryValue(path, String.Empty, savedLicenseKey);
      }
    }

    /// <devdoc>
    ///  Find the license of a running application, from the saved key,
    ///  an embedded license file or the registry.
    /// </devdoc>
    static private void LoadRuntimeLicense(LicenseContext context, Type type)
    {
      String stored;
      String decrypted;

      //-------------------------------------------------------------
      // Get the license from the saved key
      //-------------------------------------------------------------
      stored = context.GetSavedLicenseKey(type, null);
      // Sources are tried in order: the context's saved key, then the application's license file,
      // then this machine's registry; fromRegistry records whether the last one supplied the
      // value.
      Boolean fromRegistry = false;

      // GetRuntimeLicenseKey returns a value only if the license table has an entry for the combo
      // or list control types.
      if (stored == null)
      {
        // look for the license file of the application
        stored = GetRuntimeLicenseKey();
      }
      // The empty value name reads the registry key's default value, the same one the design-time
      // path writes.
      if (stored == null)
      {
        // not a redistributed executable, so use the license
        // stored on this machine
        stored = ReadRegistryValue(GetRegistryPath(), String.Empty);
        fromRegistry = true;
      }

      //-------------------------------------------------------------
      // If we didn't get a license, the trial starts
      //-------------------------------------------------------------
      if (stored == null)
      {
        // With no license anywhere, the control still runs, and GetLicense treats Background as
        // evaluation use.
        licenseState = RenderPart.Background;
        return;
      }

      //---------------------------------------------------------------
      // Decrypt the license and get its value
      //---------------------------------------------------------------
      decrypted = DecryptStoredKey(stored);

      //---------------------------------------------------------------
      // Validate the license
      //---------------------------------------------------------------
      if (decrypted.Length == PROD_LICENSE_KEY_LEN)
      {
        // The evaluation serial is never a valid stored value in any of the three sources.
        if (String.CompareOrdinal(decrypted, GetEvaluationSerial()) == 0)
        {
          // invalid evaluation key
          licenseState = RenderPart.Border;
          return;
        }

        if (String.CompareOrdinal(decrypted, GetRedistributionSerial()) == 0)
        {
          // The same redistribution serial read from the registry instead of from the application
          // is treated as tampering.
          if (fromRegistry)
          {
            // tampered, don't use it
            licenseState = RenderPart.Border;
            return;
          }

          licenseKey = decrypted;
          // Overlay makes GetLicense set evaluation mode while still returning a license carrying
          // this serial.
          licenseState = RenderPart.Overlay;
          return;
        }
      }

      // Dates and product keys get the same checks as at design time; the runtime path sets no
      // savedLicenseKey.
      ValidateLicense(decrypted);
    }

    /// <devdoc>
    ///  Called when a user has entered a new license.
    /// </devdoc>
    static internal Boolean RegisterSerial(String serial)
    {
      // Registry key path, fetched only once a serial is accepted.
      String path;

      //Validate the serial and if ok save it to the registry
      if (serial.Length == PROD_LICENSE_KEY_LEN)
      {
        // Entering the evaluation serial starts a new trial from now, even after an expired one,
        // and marks the registered PID as unlicensed.
        if (String.CompareOrdinal(serial, GetEvaluationSerial()) == 0)
        {
          // restart the trial period
          DateTime now = DateTime.Now;
          serial = now.ToUniversalTime().ToString("u", ArgumentGuard.InvariantCulture);
          licenseKey = serial;
          licenseState = RenderPart.Focus;
          savedLicenseKey = EncryptStoredKey(serial);

          //---------------------------------------------------------------
          // Save it.
          //---------------------------------------------------------------
          path = GetRegistryPath();
          WriteRegistryValue(path, String.Empty, savedLicenseKey);
          WriteRegistryValue(path, "RegisteredPID", "Unlicensed");
          return true;
        }

        // The redistribution serial cannot be registered by a user; it only works when shipped
        // with an application.
        if (String.CompareOrdinal(serial, GetRedistributionSerial()) == 0)
        {
          return false;
        }
      }

      // IsValidProductKey checks the length itself, so serials of any other length end up
      // returning false.
      if (IsValidProductKey(serial))
      {
        licenseKey = serial;
        licenseState = RenderPart.Text;
        savedLicenseKey = EncryptStoredKey(serial);
        
        //---------------------------------------------------------------
        // Save it.
        //---------------------------------------------------------------
        path = GetRegistryPath();

        WriteRegistryValue(path, String.Empty, savedLicenseKey);
        // Only the first 24 characters are stored as RegisteredPID; valid keys are always 48 long,
        // so Substring cannot fail here.
        WriteRegistryValue(path, "RegisteredPID", serial.Substring(0, 24));
        return true;
      }

      // A rejected serial leaves the static state and the registry as they were.
      return false;
    }

    /// <summary>
    /// Exposes the decrypted key chosen by the last load or registration.
    /// </summary>
    static internal String GetLicenseKey()
    {
      return licenseKey;
    }

    static internal RenderPart GetLicenseState()
    {
      return licenseState;
    }

    /// <summary>
    /// Reads a named value beside the license value; null when absent or blank.
    /// </summary>
    static internal String GetRegisteredName()
    {
      String path;
      path = GetRegistryPath();
      return ReadRegistryValue(path, "RegisteredName");
    }

    static internal String GetRegisteredOrganization()
    {
      String path;
      path = GetRegistryPath();
      return ReadRegistryValue(path, "RegisteredOrganization");
    }

    static internal Int32 GetRemainingTrialDays()
    {
      // Expects licenseKey to hold a trial date; a product key makes ParseExact throw
      // FormatException.
      DateTime issued = DateTime.ParseExact(licenseKey, "u", ArgumentGuard.InvariantCulture);
      // Days counts whole days only: a trial started 5 days and 23 hours ago gives 21 - 5 = 16.
      return 21 - DateTime.Now.Subtract(issued).Days;
    }

    ///<devdoc>
    /// Sets the license state from a decrypted trial date or product key.
    ///</devdoc>
    static private void ValidateLicense(String key)
    {
      if (key != null)
      {
        // Length 20 matches the output of the "u" format, so such values are read as trial start
        // dates.
        if (key.Length == 20) //Trial start date
        {
          try
          {
            DateTime date = DateTime.ParseExact(key, "u", ArgumentGuard.InvariantCulture);

            // A trial started 22 days ago gives 21 - 22 = -1, which means expired; on day 21 the
            // result is 0 and the trial still runs.
            Int32 numdays = 21 - DateTime.Now.Subtract(date).Days;
            if (numdays < 0)
            {
              licenseState = RenderPart.Glyph;
            }
            else
            {
              // A start date two or more days in the future gives a negative Days value, such as
              // -2, and 21 - (-2) = 23 fails this check.
              if (numdays > 21)
              {
                licenseState = RenderPart.Border;
              }
              else
              {
                //Time is left
                licenseKey = key;
                licenseState = RenderPart.Focus;
              }
            }
          }
          catch (FormatException)
          {
            // A 20-character value that is not a valid "u" date is rejected rather than treated as
            // a trial.
            licenseState = RenderPart.Border;
          }
        }
        else if (key.Length == PROD_LICENSE_KEY_LEN && IsValidProductKey(key))
        {
          //Registered product key
          licenseKey = key;
          // Registered keys take precedence over nothing else here; any other length or a failed
          // check falls to Border.
          licenseState = RenderPart.Text;
        }
        else
        {
          //Didn't validate
          licenseState = RenderPart.Border;
        }
      }
      else //setup the trial period
      {
        licenseState = RenderPart.Background;
      }
    }

    /// <summary>
    /// Turns the byte tables below into strings by UTF-8 decoding.
    /// </summary>
    static private String BytesToString(Byte[] bytes)
    {
      return Encoding.UTF8.GetString(bytes);
    }

    /// <devdoc>
    /// Decryption and validation of a product key.
    /// </devdoc>
    static private Boolean IsValidProductKey(String key)
    {
      // The key is laid out as a 4-character prefix, then four groups of one password character
      // followed by fillerCount encrypted characters, then the remaining encrypted tail.
      if (key.Length == PROD_LICENSE_KEY_LEN)
      {
        // Get the security prefix
        String prefix = key.Substring(0, 4);
        StringBuilder password = new StringBuilder(4);
        StringBuilder encrypted = new StringBuilder(44);

        encrypted.Append(prefix);

        // The four prefix bytes form a little-endian integer with the sign bit masked off, so the
        // modulo result is 0..9 and fillerCount is 1..10.
        Byte[] bytes = Encoding.UTF8.GetBytes(prefix);

        // Get the number (between 1 and 10) of characters
        // between the filler characters
        Int32 fillerCount = (((bytes[3] & 0x7f) << 24) | (bytes[2] << 16) | (bytes[1] << 8) | bytes[0]) % 10 + 1;
        // The prefix bytes are wiped once fillerCount is known.
        Array.Clear(bytes, 0, 4);

        // Piece together the encrypted string and the password
        for (Int32 i = 0; i <= 3; i ++)
        {
          // With fillerCount 3, password characters come from offsets 4, 8, 12 and 16, and
          // encrypted runs of 3 come from offsets 5, 9, 13 and 17.
          password.Append(key.Substring((4 + (fillerCount + 1) * i), 1));
          encrypted.Append(key.Substring((5 + (fillerCount + 1) * i), fillerCount));
        }

        // The final password is the four characters gathered from the key plus a fixed suffix.
        password.Append(GetProductKeySuffix());

        if (fillerCount < 10)
        {
          // The tail starts after the fourth group; with fillerCount 3 it runs from 20 for 28
          // characters, so the encrypted text is always 4 + 4 × fillerCount + (40 − 4 ×
          // fillerCount) = 44 characters and ends at offset 48.
          encrypted.Append(key.Substring((8 + (fillerCount * 4)), (40 - (fillerCount * 4))));
        }

        // decrypt the generated encrypted string
        try
        {
          // Non-Base64 text throws FormatException, and a wrong password normally fails the
          // padding with CryptographicException; either way the key is refused.
          key = DecryptProductKey(encrypted.ToString(), password.ToString());
        }
        catch (FormatException)
        {
          return false;
        }
        catch (CryptographicException)
        {
          return false;
        }

        // Make sure we have a valid key of length 26 that starts with "1003"
        if (key.Length == EVAL_PID_LEN)
        {
          // The first four bytes of the decrypted payload must equal fixed character codes.
          bytes = Encoding.UTF8.GetBytes(key);
          if (bytes[0] != 49) { return false; }
          if (bytes[1] != 48) { return false; }
          if (bytes[2] != 48) { return false; }
          if (bytes[3] != 51) { return false; }

          // fillerCount is reused as the checksum accumulator.
          fillerCount = 0;

          for (Int32 i = 0; i <= EVAL_PID_LEN - 1; i ++)
          {
            fillerCount += bytes[i];
          }

          Array.Clear(bytes, 0, EVAL_PID_LEN);

          // The byte values of all 26 characters must add up to a multiple of 357.
          if (fillerCount % 357 == 0)
          {
            return true;
          }
        }
      }

      return false;
    }

    static private String ReadRegistryValue(String path, String name)
    {
      RegistryKey registryKey = null;
      // Read access to the Licenses subtree is asserted for code-access security; if the assert
      // itself is refused, the read is still attempted.
      RegistryPermission permission =
        new RegistryPermission(RegistryPermissionAccess.Read,
                               "HKEY_CLASSES_ROOT\\Licenses");
      Boolean asserted = true;

      try
      {
        permission.Assert();
      }
      catch (SecurityException)
      {
        asserted = false;
      }

      try
      {
        // Opened read-only; a missing key yields null and the method returns null.
        registryKey = Registry.ClassesRoot.OpenSubKey(path, false);
        if (registryKey != null)
        {
          Object value = registryKey.GetValue(name);
          if (value != null)
          {
            String text = value.ToString();
            // Blank values count as missing, so callers only ever see null or text.
            if (ArgumentGuard.HasText(text))
            {
              return text;
            }
          }
        }
      }
      catch (SecurityException)
      {
        return null;
      }
      finally
      {
        if (registryKey != null)
        {
          registryKey.Close();
        }

        // Only an assert that succeeded is reverted.
        if (asserted)
        {
          CodeAccessPermission.RevertAssert();
        }
      }

      return null;
    }

    static private String GetRegistryPath()
    {
      // Appends the version suffix to the base path, so the license lives in a per-version subkey.
      return GetRegistryBasePath() + "v1";
    }

    static private String GetRegistryBasePath()
    {
      Byte[] path = { 76, 
                      105, 
                      99, 
                      101, 
                      110, 
                      115, 
                      101, 
                      115, 
                      92, 
                      57, 
                      53, 
                      54, 
                      99, 
                      53, 
                      50, 
                      48, 
                      48, 
                      45, 
                      101, 
                      57, 
                      51, 
                      48, 
                      45, 
                      52, 
                      49, 
                      56, 
                      97, 
                      45, 
                      57, 
                      48, 
                      55, 
                      52, 
                      45, 
                      49, 
                      49, 
                      51, 
                      52, 
                      102, 
                      99, 
                      102, 
                      97, 
                      51, 
                      100, 
                      56, 
                      51, 
                      92
                    };

      // The base path comes from UTF-8 decoding the byte table.
      return BytesToString(path);
    }

    static private void WriteRegistryValue(String path, String name, String value)
    {
      RegistryKey registryKey = null;
      RegistryPermission permission =
        new RegistryPermission(RegistryPermissionAccess.Create,
                               "HKEY_CLASSES_ROOT\\Licenses");
      Boolean asserted = true;

      try
      {
        permission.Assert();
      }
      catch (SecurityException)
      {
        asserted = false;
      }

      try
      {
        // CreateSubKey opens the key or creates it; a SecurityException is swallowed, so a failed
        // write leaves the registry unchanged while the caller's in-memory state still stands for
        // this process.
        registryKey = Registry.ClassesRoot.CreateSubKey(path);
        registryKey.SetValue(name, value);
      }
      catch (SecurityException)
      {
      }
      finally
      {
        if (registryKey != null)
        {
          registryKey.Close();
        }
        if (asserted)
        {
          CodeAccessPermission.RevertAssert();
        }
      }
    }

    /// <summary>
    /// Inverse of EncryptStoredKey: both derive the same key from a fixed password, salt and hash
    /// name with one iteration and use the same IV.
    /// </summary>
    static private String DecryptStoredKey(String text)
    {
      Byte[] data = Convert.FromBase64String(text);

      PasswordDeriveBytes derived
        = new PasswordDeriveBytes(GetStoredKeyPassword(), GetStoredKeySalt(), GetHashName(), 1);

      RijndaelManaged rijndael = new RijndaelManaged();

      // 32 derived bytes make a 256-bit Rijndael key.
      rijndael.Key = derived.GetBytes(32);
      // The IV must be 16 bytes to match Rijndael's default 128-bit block size.
      rijndael.IV = GetStoredKeyIV();

      MemoryStream output = new MemoryStream();
      using(ICryptoTransform transform = rijndael.CreateDecryptor())
      {
        // Writing through a decrypting CryptoStream into the memory stream; Close flushes the last
        // block and strips the padding, and ToArray still works after the MemoryStream is closed.
        CryptoStream cs = new CryptoStream(output, transform, CryptoStreamMode.Write);
        cs.Write(data, 0, data.Length);
        cs.Close();
      }

      return Encoding.UTF8.GetString(output.ToArray());
    }

    /// <summary>
    /// Uses the same scheme as the stored key, but with the caller's password and the product key's
    /// own salt and IV.
    /// </summary>
    static private String DecryptProductKey(String text, String password)
    {
      Byte[] data = Convert.FromBase64String(text);

      PasswordDeriveBytes derived
        = new PasswordDeriveBytes(password, GetProductKeySalt(), GetHashName(), 1);

      RijndaelManaged rijndael = new RijndaelManaged();

      rijndael.Key = derived.GetBytes(32);
      rijndael.IV = GetProductKeyIV();

      MemoryStream output = new MemoryStream();
      using(ICryptoTransform transform = rijndael.CreateDecryptor())
      {
        CryptoStream cs = new CryptoStream(output, transform, CryptoStreamMode.Write);
        cs.Write(data, 0, data.Length);
        cs.Close();
      }

      Byte[] @out = output.ToArray();

      // strip the fill characters in front of the key
      Int32 packetSize = @out.Length;
      // The low bits of the first four bytes together give the count of leading fill bytes; for
      // example, bytes 0x01 and 0x04 followed by two bytes with those bits clear give 1 | 4 = 5,
      // so the first 5 bytes are dropped.
      Int32 orgSize = (((Int32)@out[0]) & 0x3) | (((Int32)@out[1]) & 0xc) | (((Int32)@out[2]) & 0x30)
                      | (((Int32)@out[3]) & 0xc0);
      Byte[] newArray = new Byte[(packetSize - orgSize)];
      Array.Copy(@out, orgSize, newArray, 0, packetSize - orgSize);
      return Encoding.UTF8.GetString(newArray);
    }

    /// <summary>
    /// Produces the Base64 text written to the registry and saved with the design-time context;
    /// DecryptStoredKey reverses it.
    /// </summary>
    static private String EncryptStoredKey(String text)
    {
      Byte[] data = Encoding.UTF8.GetBytes(text);

      PasswordDeriveBytes derived
        = new PasswordDeriveBytes(GetStoredKeyPassword(), GetStoredKeySalt(), GetHashName(), 1);

      RijndaelManaged rijndael = new RijndaelManaged();

      rijndael.Key = derived.GetBytes(32);
      rijndael.IV = GetStoredKeyIV();

      MemoryStream output = new MemoryStream();
      using(ICryptoTransform transform = rijndael.CreateEncryptor())
      {
        CryptoStream cs = new CryptoStream(output, transform, CryptoStreamMode.Write);
        cs.Write(data, 0, data.Length);
        cs.Close();
      }

      return Convert.ToBase64String(output.ToArray());
    }

    /// <summary>
    /// Hash algorithm name for PasswordDeriveBytes, decoded from the byte table.
    /// </summary>
    static private String GetHashName()
    {
      Byte[] name = { 83, 
                      72, 
                      65, 
                      49
                    };

      return BytesToString(name);
    }

    static private Byte[] GetStoredKeyIV()
    {
      return Encoding.UTF8.GetBytes("IV-PLACEHOLDER-1");
    }

    static private Byte[] GetProductKeyIV()
    {
      return Encoding.UTF8.GetBytes("IV-PLACEHOLDER-2");
    }

    static private String GetStoredKeyPassword()
    {
      return "PASSWORD-PLACEHOLDER";
    }

    static private String GetProductKeySuffix()
    {
      return "SUFFIX-PLACEHOLDER";
    }

    /// <summary>
    /// Fixed serials that RegisterSerial and both loaders treat specially instead of as product
    /// keys.
    /// </summary>
    static private String GetEvaluationSerial()
    {
      return "EVALUATION-SERIAL-PLACEHOLDER";
    }

    static private Byte[] GetStoredKeySalt()
    {
      return Encoding.UTF8.GetBytes("SALT-PLACEHOLDER-1");
    }

    static private Byte[] GetProductKeySalt()
    {
      return Encoding.UTF8.GetBytes("SALT-PLACEHOLDER-2");
    }

    static private String GetRedistributionSerial()
    {
      return "REDISTRIBUTION-SERIAL-PLACEHOLDER";
    }

    /// <devdoc>
    ///    <para>Gets the specified resource stream from an assembly ignoring case.</para>
    ///    <para>This is the case insensitive version of Assembly.GetManifestResourceStream.</para>
    /// </devdoc>
    static private Stream GetManifestResourceStreamIgnoreCase(Assembly assembly, String name)
    {
      // Linear scan with invariant-culture, case-insensitive matching; the first matching name
      // wins.
      String[] names = assembly.GetManifestResourceNames();
      CompareInfo compareInfo = ArgumentGuard.InvariantCulture.CompareInfo;
      for (Int32 index = 0; index < names.Length; index ++)
      {
        String resourceName = names[index];
        if (compareInfo.Compare(resourceName, name, CompareOptions.IgnoreCase) == 0)
        {
          return assembly.GetManifestResourceStream(resourceName);
        }
      }
      return null;
    }

    /// <devdoc>
    ///    Reads a .licenses file returning the table of saved keys.
    /// </devdoc>
    static private Hashtable ReadLicenseTable(Stream stream, String cryptoKey)
    {
      object data = null;

      // Asserts the serialization formatter permission that BinaryFormatter needs, continuing
      // without it if the assert is refused.
      SecurityPermission permission =
        new SecurityPermission(SecurityPermissionFlag.SerializationFormatter);
      bool asserted = true;

      try
      {
        permission.Assert();
      }
      catch (SecurityException)
      {
        asserted = false;
      }
      BinaryFormatter formatter;
      try
      {
        formatter = new BinaryFormatter();
        // The binder limits the stream to object arrays, strings and hashtables; any other type
        // throws SerializationException, which is caught and leaves data null.
        formatter.Binder = new LicenseTableBinder();
        data = formatter.Deserialize(stream);
      }
      catch (SecurityException)
      {
      }
      catch (SerializationException)
      {
      }
      finally
      {
        if (asserted)
        {
          CodeAccessPermission.RevertAssert();
        }
      }

      // The expected content is an object array whose first element is the uppercased file name
      // and whose second element is the table of saved keys.
      object[] content = data as object[];
      if (content != null && content.Length > 0)
      {
        String name = content[0] as String;
        // A table stored under another name is ignored, so a license file copied to another
        // application does not apply.
        if (name != null && name == cryptoKey)
        {
          return content[1] as Hashtable;
        }
      }

      return null;
    }

    /// <devdoc>
    ///    Returns the saved key of the list controls from the application's license file.
    /// </devdoc>
    static private String GetRuntimeLicenseKey()
    {
      String licenseFile = null;
      String applicationBase = null;

      // Unrestricted file access is asserted only while reading the AppDomain setup.
      FileIOPermission permission =
        new FileIOPermission(PermissionState.Unrestricted);
      Boolean asserted = true;

      try
      {
        permission.Assert();
      }
      catch (SecurityException)
      {
        asserted = false;
      }

      AppDomainSetup setup;
      try
      {
        setup = AppDomain.CurrentDomain.SetupInformation;
        licenseFile = setup.LicenseFile;
        applicationBase = setup.ApplicationBase;
      }
      catch (SecurityException)
      {
        // If we can't read the AppDomain's setup info, then we 
        // tried to execute in a domain with some sort of
        // security policy installed.  Thus, we should treat 
        // this as if no license file was present
      }
      finally
      {
        if (asserted)
        {
          CodeAccessPermission.RevertAssert();
        }
      }

      Hashtable table;
      // An explicit license file is resolved relative to the application base; otherwise the table
      // is looked for as an embedded resource.
      if (licenseFile != null && applicationBase != null)
      {
        Uri uri = new Uri(new Uri(applicationBase), licenseFile);
        table = GetLicenseTable(uri);
      }
      else
      {
        Assembly entryAssembly = Assembly.GetEntryAssembly();

        // With no entry assembly, every loaded assembly is searched and the first table found is
        // used.
        if (entryAssembly == null)
        {
          table = FindLicenseTableInLoadedAssemblies();
        }
        else
        {
          table = GetLicenseTable(entryAssembly);
        }
      }

      if (table == null)
      {
        return null;
      }

      // Returns the first string value whose type name contains the combo or list control name;
      // Hashtable key order is unspecified, so with both present either may be returned.
      foreach (String typeName in table.Keys)
      {
        if (typeName.IndexOf("Almelix.WinForms.ListControls.itCombo, Almelix.WinForms.ListControls") != -1
            || typeName.IndexOf("Almelix.WinForms.ListControls.itList, Almelix.WinForms.ListControls") != -1)
        {
          String value = table[typeName] as String;
          if (value != null)
          {
            return value;
          }
        }
      }

      return null;
    }

    static private Hashtable FindLicenseTableInLoadedAssemblies()
    {
      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      for (Int32 index = 0; index < assemblies.Length; index ++)
      {
        Assembly assembly = assemblies[index];

        // Dynamic assemblies are skipped because they have no code base for GetLicenseTable to
        // read.
        if (!(assembly is System.Reflection.Emit.AssemblyBuilder))
        {
          Hashtable table = GetLicenseTable(assembly);
          if (table != null)
          {
            return table;
          }
        }
      }

      return null;
    }

    static private Hashtable GetLicenseTable(Assembly assembly)
    {
      // See if there is a manifest resource with the same name as the assembly, but with a ".licenses" extension.
      Uri codeBase = new Uri(assembly.EscapedCodeBase);
      // Adding the Fragment keeps a '#' inside a file name that Uri would otherwise split off.
      String path = codeBase.LocalPath + codeBase.Fragment;
      String fileName = new FileInfo(path).Name;
      // For an assembly file MyApp.exe, the resource is MyApp.exe.licenses and the name it must
      // carry is MYAPP.EXE.
      String resourceName = fileName + ".licenses";
      Stream stream = assembly.GetManifestResourceStream(resourceName);

      if (stream == null)
      {
        // see if there is a non case sensitive match
        stream = GetManifestResourceStreamIgnoreCase(assembly, resourceName);
        if (stream == null)
        {
          return null;
        }
      }

      fileName = fileName.ToUpper(ArgumentGuard.InvariantCulture);
      return ReadLicenseTable(stream, fileName);
    }

    static private Hashtable GetLicenseTable(Uri uri)
    {
      Stream stream = null;

      // Assert the right to read the license file of the application.
      PermissionSet permissions = new PermissionSet(PermissionState.Unrestricted);
      Boolean asserted = true;

      try
      {
        permissions.Assert();
      }
      catch (SecurityException)
      {
        // If we didn't get the permission to assert, let's try the stream
        // open anyway.  We may be running with an AppDomain that has all
        // permissions.
        asserted = false;
      }
      WebClient client;
      try
      {
        // WebClient opens both file and network URIs, sending the current user's default
        // credentials.
        client = new WebClient();
        client.Credentials = CredentialCache.DefaultCredentials;
        stream = client.OpenRead(uri.ToString());
      }
      catch (SecurityException)
      {
        // If we have a security exception, then treat this the same
        // as if the file doesn't exist.
      }
      finally
      {
        if (asserted)
        {
          CodeAccessPermission.RevertAssert();
        }
      }

      if (stream == null)
      {
        // error opening, bail out
        return null;
      }

      // The last path segment minus its final extension, uppercased, gives the same name as the
      // assembly case: MyApp.exe.licenses becomes MYAPP.EXE.
      String[] segments = uri.Segments;
      String name = segments[segments.Length - 1];

      // strip the extension...
      name = name.Substring(0, name.LastIndexOf('.'));

      // uppercase it
      name = name.ToUpper(ArgumentGuard.InvariantCulture);

      return ReadLicenseTable(stream, name);
    }

    #endregion

    #region Class LicenseTableBinder
    ///<devdoc>
    /// Restricts the types read from a .licenses file.
    ///</devdoc>
    sealed private class LicenseTableBinder : SerializationBinder
    {
      /// <summary>
      /// Matches on type name only and ignores the assembly name.
      /// </summary>
      public override Type BindToType(String assemblyName, String typeName)
      {
        if (typeName == typeof(Object[]).FullName)
        {
          return typeof(Object[]);
        }
        if (typeName == typeof(String).FullName)
        {
          return typeof(String);
        }
        if (typeName == typeof(Hashtable).FullName)
        {
          return typeof(Hashtable);
        }
        throw new SerializationException(typeName);
      }
    }

    #endregion

    #region Class EmbeddedLicense
    ///<devdoc>
    /// Utility class that implements a valid license.
    ///</devdoc>
    sealed private class EmbeddedLicense : License
    {
      #region Constructor
      /// <summary>
      /// Wraps whichever decrypted value GetLicense had; it may be null in the Background state.
      /// </summary>
      internal EmbeddedLicense(String key)
      {
        licenseKey = key;
      }

      #endregion

      #region Member Functions

      /// <summary>
      /// Holds no resources, so there is nothing to release.
      /// </summary>
      public override void Dispose()
      {
      }

      #endregion

      #region Properties

      public override String LicenseKey
      {
        get
        {
          return licenseKey;
        }
      }

      #endregion

      #region Members
      /// <summary>
      /// Inside this nested class the name refers to this instance field, which hides the outer
      /// static licenseKey.
      /// </summary>
      private String licenseKey;

      #endregion Members
    }

    #endregion
  }
}
