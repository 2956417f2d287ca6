using System;
using System.Collections.Generic;

namespace alviNor;


/// <summary>
/// A simple metadata cache for the driver.
/// </summary>
internal partial class RF
{
    private static Dictionary<string, Dictionary<string, string>> catalogTypes;

    private static Dictionary<string, List<string[]>> catalogTableTypes;

    private Dictionary<string, string> types;

    private List<string[]> tableTypes;

    /// <summary>
    /// Get the type registered under the given name, or null if there is none.
    /// </summary>
    /// <param name="a">The name to look up; the lookup ignores case.</param>
    public string R(string a)
    {
        string result = null;
        if (!string.IsNullOrEmpty(a))
        {
            // Only keys stored in upper case can match, so "name" and "Name" both find "NAME".
            string key = a.ToUpper();
            if (types.ContainsKey(key))
            {
                result = types[key];
            }
        }
        return result;
    }

    /// <summary>
    /// Get the list of table types of the catalog.
    /// </summary>
    public List<string[]> t()
    {
        return tableTypes;
    }

    /// <summary>
    /// Returns true if a type is registered under the given name.
    /// </summary>
    /// <param name="a">The name to look up.</param>
    public bool q(string a)
    {
        return R(a) != null;
    }

    public string[] V()
    {
        var enumerator = (IEnumerator<string>)types.Keys.GetEnumerator();
        // Names come in dictionary order, not sorted.
        string[] array = new string[types.Count];
        int num = 0;
        while (enumerator.MoveNext())
        {
            array[num++] = enumerator.Current;
        }
        return array;
    }

    public static RF U()
    {
        return M("Workday");
    }

    public static bool X(string a)
    {
        string key = a.ToUpper();
        return catalogTypes.ContainsKey(key);
    }

    /// <summary>
    /// Get the metadata of the given catalog.
    /// </summary>
    /// <param name="a">Name of the catalog</param>
    public static RF M(string a)
    {
        // An unknown catalog yields an RF whose type map and table list stay null, so R then
        // throws on any non-empty name and t returns null.
        string key = a.ToUpper();
        RF result = new RF();
        if (catalogTypes.ContainsKey(key))
        {
            result.types = catalogTypes[key];
            // Every catalog in catalogTypes must also have a table-type entry, or this throws
            // KeyNotFoundException.
            result.tableTypes = catalogTableTypes[key];
        }
        return result;
    }

    private static void LoadTableTypes()
    {
        List<string[]> list = new List<string[]>();
        // A second call throws, since the key is already present.
        catalogTableTypes.Add("Workday".ToUpper(), list);
        c(list);
        t(list);
        o(list);
    }
}
