/*
 * Stores lists of strings under lower-cased names, so lookups and writes ignore the case of the
 * name. Writes go through wP, which creates a list on first use and then either overwrites a slot
 * or appends. Reads go through Vh, which returns an empty string when nothing is stored. The
 * members addressed by numeric index, and the Hashtable and ArrayList views, throw tE instead of
 * acting.
 */
using System;
using System.Collections;

namespace ruo240C;

internal class KqK : Klm
{
    /// <summary>
    /// Keys written through wP are lower-case, and Vh lowers the name before looking it up; iX
    /// copies the source's keys as they are.
    /// </summary>
    private GYl<string, KtE<string>> entries = new GYl<string, KtE<string>>();

    public string Jh(string name)
    {
        string value = null;
        return value;
    }

    public void VQ(string name, string value)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public string JZ(string name)
    {
        string text = Vh(name, 0);
        return text;
    }

    /// <summary>
    /// Returns "" for an unknown name or an empty list; otherwise the index is passed straight to
    /// the list's b method.
    /// </summary>
    public string Vh(string name, int index)
    {
        name = name.ToLower();
        if (entries.ContainsKey(name))
        {
            KtE<string> values = entries.E(name);
            if (values != null && values.E() > 0)
            {
                return values.b(index);
            }
        }
        return "";
    }

    public int id(string name)
    {
        int count = entries.m();
        return count;
    }

    public string[] uM()
    {
        string[] result = this.@is("");
        return result;
    }

    public string[] @is(string filter)
    {
        KtE<string> names = new KtE<string>();
        KtY keys = entries.G();
        while (keys.Td())
        {
            names.Add((string)keys.uZ());
        }
        string[] result = (string[])names.ToArray(typeof(string));
        return result;
    }

    /// <summary>
    /// Writes slot 0: for a new or empty name this appends, and otherwise it replaces the first
    /// value.
    /// </summary>
    public void VZ(string name, string value)
    {
        wP(name, value, 0);
    }

    /// <summary>
    /// Appends, by passing -1 as the index, which wP always treats as an add.
    /// </summary>
    public void Rd(string name, string value)
    {
        wP(name, value, -1);
    }

    public void wP(string name, string value, int index)
    {
        name = name.ToLower();
        KtE<string> values = null;
        if (entries.ContainsKey(name))
        {
            values = entries.E(name);
        }
        if (values == null)
        {
            values = new KtE<string>();
            entries.f(name, values);
        }
        // Any index outside 0..count-1 appends. With two values stored, index 1 replaces the
        // second value, while index 5 or -1 adds a third.
        if (index > -1 && index < values.E())
        {
            values[index] = value;
        }
        else
        {
            values.Add(value);
        }
    }

    public void VZ(int index, string value)
    {
        throw new tE("MySqlDataItem", "Not supported.");
    }

    public void wP(int index, string value, int position)
    {
        throw new tE("MySqlDataItem", "Not supported.");
    }

    public void iP(string name)
    {
        entries.Clear();
    }

    /// <summary>
    /// Clears this item first, then gives each source name a new list built from the source's list
    /// rather than the same list object. The source must be a KqK, since it is cast directly.
    /// </summary>
    public void iX(Klm source)
    {
        iP("");
        if (source != null)
        {
            KqK other = (KqK)source;
            KtY keys = other.entries.G();
            while (keys.Td())
            {
                string key = (string)keys.uZ();
                KtE<string> values = other.entries.E(key);
                entries.f(key, new KtE<string>(values));
            }
        }
    }

    public void iK(bool value)
    {
    }

    public bool uN()
    {
        bool result = false;
        return result;
    }

    public Hashtable uF()
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public void iw(Hashtable table)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public ArrayList uc()
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public void il(ArrayList list)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public void Rs(string name, ArrayList list)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public int iY(string name)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public string JZ(int index)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public string Vh(int index, int position)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }

    public int id(int index)
    {
        throw new tE("TDSDataItem", "Not supported.");
    }
}
