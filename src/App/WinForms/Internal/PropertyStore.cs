/*
 * Stores sparse values in one array of key/value pairs. The keys are handler, property, component
 * and known-color keys, all cast to int, and the array is kept sorted by key so binary search can
 * find them. A 64-bit mask with one bit per key modulo 64 lets most lookups of absent keys return
 * before any search. The typed public methods forward to private Core methods, which locate keys
 * with FindIndex and change the array through InsertKey, or through ClearKeyBit followed by
 * RemoveEntry. Setters return true only when they add, replace or remove an entry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace App.WinForms.Internal
{
  internal sealed class PropertyStore
  {
    #region Fields

    /// <summary>
    /// Number of live entries; the array can be longer, and slots from Count on hold no live entry.
    /// </summary>
    internal int Count;
    /// <summary>
    /// Sorted ascending by Key with no duplicate keys, because every insert follows a failed
    /// FindIndex; null whenever Count is 0.
    /// </summary>
    private PropertyEntry[] entries;
    /// <summary>
    /// Bit (key &amp; 63) is set for each stored key, because C# masks a ulong shift count to its
    /// low six bits. A clear bit proves a key is absent; a set bit does not prove it is present.
    /// </summary>
    private ulong keyMask;

    #endregion

    #region Constructors

    internal PropertyStore() { }

    #endregion

    #region Internal Methods

    /// <summary>
    /// keyMask keeps its bits here. FindIndex tests Count before the mask, and a stale bit only
    /// costs a binary search later.
    /// </summary>
    internal void Clear()
    {
      Count = 0;
      entries = null;
    }

    internal void AddHandler(HandlerKey key, Delegate value)
    {
      if (value == null)
        return;

      int index = FindIndex((int)key);

      // The first handler is stored as is; later ones are joined into one multicast delegate with
      // Delegate.Combine.
      if (index == -1)
        index = InsertKey((int)key);
      else
        value = Delegate.Combine((Delegate)entries[index].Value, value);

      entries[index].Value = value;
    }

    internal Delegate GetHandler(HandlerKey key)
    {
      int index = FindIndex((int)key);

      if (index != -1)
        return entries[index].Value as Delegate;

      return null;
    }

    /// <summary>
    /// When the last handler is removed, the entry and its unshared mask bit are dropped, so
    /// GetHandler returns null again.
    /// </summary>
    internal void RemoveHandler(HandlerKey key, Delegate value)
    {
      int keyValue = (int)key,
          index = FindIndex(keyValue);

      if (index != -1)
      {
        // Delegate.Remove yields null once the last handler is gone; a value not in the invocation
        // list leaves the stored delegate unchanged.
        value = Delegate.Remove((Delegate)entries[index].Value, value);

        if (value == null)
        {
          ClearKeyBit(keyValue);
          RemoveEntry(index);
        }
        else
          entries[index].Value = value;
      }
    }

    internal Brush GetBrush(KnownColor color)
    {
      // The lock is held across lookup, reflection and insert, so the check and the cache write
      // happen as one step for callers that also lock this store.
      lock (this)
      {
        int index = FindIndex((int)color);

        if (index != -1)
          return entries[index].Value as Brush;

        // A color with no same-named property on Brushes returns null and caches nothing, so later
        // calls repeat the reflection.
        PropertyInfo property = typeof(Brushes).GetProperty(color.ToString());

        if (property == null)
          return null;

        Brush brush = property.GetValue(null, null) as Brush;

        if (brush == null)
          return null;

        // The brush is cached under the color's int value, in the same key space as every other
        // key in this store.
        index = InsertKey((int)color);
        entries[index].Value = brush;

        return brush;
      }
    }

    internal Pen GetPen(KnownColor color)
    {
      lock (this)
      {
        int index = FindIndex((int)color);

        if (index != -1)
          return entries[index].Value as Pen;

        PropertyInfo property = typeof(Pens).GetProperty(color.ToString());

        if (property == null)
          return null;

        Pen pen = property.GetValue(null, null) as Pen;

        if (pen == null)
          return null;

        index = InsertKey((int)color);
        entries[index].Value = pen;

        return pen;
      }
    }

    internal Color GetColor(PropertyKey key, Color defaultValue)
    {
      return GetColorCore((int)key, defaultValue);
    }

    internal Color GetColor(ComponentKey key, Color defaultValue)
    {
      return GetColorCore((int)key, defaultValue);
    }

    /// <summary>
    /// Absent keys read as 0.
    /// </summary>
    internal int GetInt(PropertyKey key)
    {
      return GetIntCore((int)key, 0);
    }

    internal int GetInt(ComponentKey key)
    {
      return GetIntCore((int)key, 0);
    }

    internal int GetInt(PropertyKey key, int defaultValue)
    {
      return GetIntCore((int)key, defaultValue);
    }

    internal int GetInt(ComponentKey key, int defaultValue)
    {
      return GetIntCore((int)key, defaultValue);
    }

    internal object GetObject(PropertyKey key)
    {
      return GetObjectCore((int)key);
    }

    internal object GetObject(ComponentKey key)
    {
      return GetObjectCore((int)key);
    }

    internal string GetString(PropertyKey key)
    {
      return GetStringCore((int)key);
    }

    internal string GetString(ComponentKey key)
    {
      return GetStringCore((int)key);
    }

    internal void Remove(PropertyKey key)
    {
      RemoveCore((int)key);
    }

    internal void Remove(ComponentKey key)
    {
      RemoveCore((int)key);
    }

    internal bool TryRemove(ComponentKey key)
    {
      return TryRemoveCore((int)key);
    }

    internal bool SetColor(PropertyKey key, Color value, Color defaultValue)
    {
      return SetObjectCore((int)key, value, defaultValue);
    }

    internal bool SetColor(ComponentKey key, Color value, Color defaultValue)
    {
      return SetObjectCore((int)key, value, defaultValue);
    }

    internal bool SetEnum(PropertyKey key, Enum value)
    {
      return SetEnumCore((int)key, value, 0);
    }

    internal bool SetEnum(ComponentKey key, Enum value)
    {
      return SetEnumCore((int)key, value, 0);
    }

    internal bool SetEnum(ComponentKey key, Enum value, int defaultValue)
    {
      return SetEnumCore((int)key, value, defaultValue);
    }

    internal bool SetInt(ComponentKey key, int value)
    {
      return SetObjectCore((int)key, value, 0);
    }

    internal bool SetInt(PropertyKey key, int value, int defaultValue)
    {
      return SetObjectCore((int)key, value, defaultValue);
    }

    internal bool SetInt(ComponentKey key, int value, int defaultValue)
    {
      return SetObjectCore((int)key, value, defaultValue);
    }

    internal bool SetObject(PropertyKey key, object value)
    {
      return SetObjectCore((int)key, value, null);
    }

    internal bool SetObject(ComponentKey key, object value)
    {
      return SetObjectCore((int)key, value, null);
    }

    #endregion

    #region Private Methods

    private int FindIndex(int key)
    {
      // Count is tested first so that entries is never read while it is null.
      if (Count == 0 || (keyMask & ((ulong)1 << key)) == 0)
        return -1;
      else if (Count == 1)
        return key == entries[0].Key ? 0 : -1;
      else
      {
        // For keys [2, 5, 9] and key 9: middle = 1, 9 > 5 so low = 2; middle = 2, and the key is
        // found.
        int low = 0, high = checked(Count - 1), middle;

        do
        {
          middle = low + (high - low) / 2;

          if (key == entries[middle].Key)
            return middle;
          else if (key < entries[middle].Key)
            high = middle - 1;
          else
            low = middle + 1;
        }
        while (low <= high);

        return -1;
      }
    }

    private int InsertKey(int key)
    {
      // The bit is set before either branch, so the first key is covered too.
      keyMask |= (ulong)1 << key;

      if (Count == 0)
      {
        entries = new PropertyEntry[2];
        entries[0].Key = key;
        Count = 1;

        return 0;
      }

      PropertyEntry[] grown;

      // Capacity grows by two slots at a time: 2, 4, 6 and so on.
      if (Count == entries.Length)
      {
        grown = new PropertyEntry[checked(Count + 2)];

        Array.Copy(entries, 0, grown, 0, Count);

        entries = grown;
      }

      // position ends as the first index whose key is greater than the new key, or Count to
      // append. For [3, 7, 9] and key 5: middle = 1, 5 < 7 so position = 1; middle = 0, 5 > 3 so
      // low = 1; the result is 1.
      int low = 0, high = Count - 1, position = Count, middle;

      do
      {
        middle = low + (high - low) / 2;

        if (key < entries[middle].Key)
        {
          position = middle;
          high = middle - 1;
        }
        else
          low = middle + 1;
      }
      while (low <= high);

      if (position < Count)
        Array.Copy(entries, position, entries, position + 1, Count - position);

      Count++;

      // Only Key is written. The slot still holds the shifted entry's Value, so callers must
      // assign Value right away.
      entries[position].Key = key;

      return position;
    }

    /// <summary>
    /// Clears the mask bit of a key that is being removed, unless another stored key, one that
    /// differs from it by a multiple of 64, shares the bit.
    /// </summary>
    private void ClearKeyBit(int key)
    {
      // The entry for the key being removed is skipped, so only other keys can keep the bit set.
      for (int i = 0; i < Count; i++)
      {
        if (entries[i].Key != key && ((entries[i].Key - key) & 63) == 0)
          return;
      }

      keyMask &= ~((ulong)1 << key);
    }

    private void RemoveEntry(int index)
    {
      if (Count == 1)
      {
        Count = 0;
        entries = null;

        return;
      }

      if (index < checked(Count - 1))
        Array.Copy(entries, index + 1, entries, index, Count - index - 1);

      Count--;

      // Shrinks to exactly Count when more than four slots would be spare; for example, length 8
      // with Count now 3 gives 8 > 7, so the new length is 3.
      if (entries.Length > checked(Count + 4))
      {
        PropertyEntry[] shrunk = new PropertyEntry[Count];

        Array.Copy(entries, 0, shrunk, 0, Count);

        entries = shrunk;
      }
      else
      {
        // After the shift this slot duplicates the last live entry; clearing it drops the array's
        // extra reference.
        entries[Count].Value = null;
        entries[Count].Key = 0;
      }
    }

    private Color GetColorCore(int key, Color defaultValue)
    {
      int index = FindIndex(key);

      if (index == -1)
        return defaultValue;

      // The unboxing cast throws if the stored value is not a Color.
      return (Color)entries[index].Value;
    }

    private int GetIntCore(int key, int defaultValue)
    {
      int index = FindIndex(key);

      if (index == -1)
        return defaultValue;

      // SetEnumCore stores a boxed int, so enum values read back through GetInt.
      return (int)entries[index].Value;
    }

    private object GetObjectCore(int key)
    {
      int index = FindIndex(key);

      if (index == -1)
        return null;

      return entries[index].Value;
    }

    private string GetStringCore(int key)
    {
      int index = FindIndex(key);

      if (index == -1)
        return null;

      // The as cast returns null for a stored value that is not a string.
      return entries[index].Value as string;
    }
    
    private void RemoveCore(int key)
    {
      int index = FindIndex(key);

      if (index != -1)
      {
        ClearKeyBit(key);
        RemoveEntry(index);
      }
    }

    private bool TryRemoveCore(int key)
    {
      int index = FindIndex(key);

      if (index != -1)
      {
        ClearKeyBit(key);
        RemoveEntry(index);

        return true;
      }

      return false;
    }

    private bool SetEnumCore(int key, Enum value, int defaultValue)
    {
      int intValue = ((IConvertible)value).ToInt32(ArgumentGuard.InvariantCulture), index = FindIndex(key);

      // A value matching the default removes any stored entry and reports whether one existed.
      if (intValue == defaultValue)
      {
        if (index == -1)
          return false;

        ClearKeyBit(key);
        RemoveEntry(index);
      }
      else
      {
        // int.Equals(object) is true only for a boxed int of the same value.
        if (index != -1 && intValue.Equals(entries[index].Value))
          return false;

        Type enumType = value.GetType();

        // Enums with the attribute referenced by FlagsAttributeType are validated through their string form.
        // Other enums must be a defined member, or the method throws.
        if (enumType.IsDefined(ArgumentGuard.FlagsAttributeType, true))
        {
          if (ArgumentGuard.IsNumericText(value.ToString()))
            throw new InvalidEnumArgumentException("value", intValue, enumType);
        }
        else if (!Enum.IsDefined(enumType, value))
          throw new InvalidEnumArgumentException("value", intValue, enumType);

        // The entry is inserted only after validation passes, so a thrown exception leaves the
        // store unchanged.
        if (index == -1)
          index = InsertKey(key);

        entries[index].Value = intValue;
      }

      return true;
    }

    private bool SetObjectCore(int key, object value, object defaultValue)
    {
      int index = FindIndex(key);

      // Both operands are object, so == compares references. With the null default used by
      // SetObject, a null value removes the entry.
      if (value == defaultValue)
      {
        if (index == -1)
          return false;

        ClearKeyBit(key);
        RemoveEntry(index);
      }
      else
      {
        if (index == -1)
          index = InsertKey(key);
        else if (value.Equals(entries[index].Value))
          return false;

        entries[index].Value = value;
      }

      return true;
    }
    
    #endregion

    #region Structures

    /// <summary>
    /// Entries are structs held in the array, so writes through entries[index] change the stored
    /// element in place.
    /// </summary>
    private struct PropertyEntry
    {
      #region Fields

      internal object Value;
      internal int Key;
    
      #endregion
    }
    #endregion
  }
}
