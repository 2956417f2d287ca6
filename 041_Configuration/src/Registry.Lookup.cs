/*
 * Reads string values from named registries. A static table maps an upper-cased registry name to
 * its own table of values. GetByName always returns a new Registry and attaches that registry's
 * values only when the name is present.
 */
namespace Configuration
{
  using System;

	internal partial class Registry
	{
    #region Static APIs

    private static LookupTable<string, LookupTable<string, string>> registries;

    #endregion

    public string GetValue(string name)
    {
      string value = null;
      if(!string.IsNullOrEmpty(name))
      {
        // Value names are compared upper-cased, so GetValue("path") finds an entry stored under
        // "PATH".
        string key = name.ToUpperInvariant();
        // A Registry made for an unknown name has no values table, so every lookup on it returns
        // null.
        if(values != null && values.ContainsKey(key))
        {
          value = values.w(key);
        }
      }
      return value;
    }

    public bool HasValue(string name)
    {
      // A stored null value counts the same as a missing name here.
      bool found = !(this.GetValue(name) == null);
      return found;
    }

    #region Static APIs

    public static Registry GetYouTubeProvider()
    {
      Registry registry = GetByName("YouTube");
      return registry;
    }

    public static Registry GetByName(string name)
    {
      // The registry name is upper-cased before lookup, so GetByName("YouTube") reads the entry
      // stored under "YOUTUBE".
      string key = name.ToUpper();
      Registry registry = new Registry();
      if(registries.ContainsKey(key))
      {
        registry.values = registries.w(key);
      }
      return registry;
    }

    #endregion

    private LookupTable<string, string> values;
    #region Basics

    public string[] GetAllValues()
    {
      Cursor cursor = values.S();
      string[] result = new string[values.D()];
      int index = 0;
      while(cursor.Yk())
      {
        result[index++] = (string) cursor.YL();
      }
      return result;
    }

    #endregion
    }
}
