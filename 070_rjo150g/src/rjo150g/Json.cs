using System;
using System.Collections;

using rjo150g;

namespace rjo150g {
  internal sealed class XaH {
    private Xmn attributes = new Xmn();
    /// <summary>
    /// Stays null until v() or P supplies a list, and while it is null l does no prefix fallback.
    /// </summary>
    private Xms prefixes = null;
    /// <summary>
    /// Passed to XXZ.b whenever f or K parse a name; q refuses to switch it off once attributes.d()
    /// is positive.
    /// </summary>
    private bool caseSensitive = false;

    public XaH(bool caseSensitive) {
      this.caseSensitive = caseSensitive;
    }

    /// <summary>
    /// Returns null for a null source. Otherwise it builds a new XaH with the same case setting and
    /// stores each source list, wrapped in a new Xms, under the same key through Wp.
    /// </summary>
    public static XaH O(XaH source) {
      XaH copy;
      Xmr keys;
      string name;
      Xms values;
      XaH result;
      if(source == null)  {
        result = null;
      } else {
        copy = new XaH(source.f());
        keys = XXZ.Mh(source.attributes);
        while(keys.QB())  {
          name = (string)keys.Qh();
          values = new Xms((Xms)source.attributes.g(name));
          copy.Wp(name, values);
        }
        result = copy;
      }
      return result;
    }

    /// <summary>
    /// When both items share the same case setting, each source list replaces the entry of the same
    /// name through Wp. Otherwise every value is fed through f as name#1, name#2, … in quiet mode,
    /// so names that XXZ.b rejects are skipped and do not throw.
    /// </summary>
    public void y(XaH source) {
      Xmr keys;
      string name;
      Xms values;
      int index;
      if(source == null)  {
        return;
      }
      keys = XXZ.Mh(source.attributes);
      while(keys.QB())  {
        name = (string)keys.Qh();
        values = new Xms((Xms)source.attributes.g(name));
        if(source.f() == f())  {
          Wp(name, values);
        } else  {
          for(index = 0; index < values.f(); index++)  {
            f(name + "#" + (index + 1), (string)values.O(index), true);
          }
        }
      }
      return;
    }

    public bool f() {
      var result = caseSensitive;
      return result;
    }

    public void q(bool value) {
      if(!value && attributes.d() > 0)  {
        throw new XHa("RSBItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
      }
      caseSensitive = value;
      return;
    }

    public Xmn y() {
      var result = attributes;
      return result;
    }

    public void a(Xmn value) {
      attributes = value;
      return;
    }

    /// <summary>
    /// Creates the prefix list on first use, so calling this also turns on the prefix fallback in
    /// l.
    /// </summary>
    public Xms v() {
      Xms result;
      if(this.prefixes == null)  {
        this.prefixes = new Xms();
      }
      result = this.prefixes;
      return result;
    }

    public void P(Xms value) {
      this.prefixes = value;
    }

    /// <summary>
    /// Adds to matches each stored key whose prefix and local name fit pattern, always with "" as
    /// the value.
    /// </summary>
    public void C(XyX pattern, Xmn matches, bool flag) {
      Xmr keys;
      int colon;
      bool prefixMatch;
      bool nameMatch;
      string key;
      string prefix;
      string localName;
      int at;
      Xms values;
      int index;
      keys = XXZ.Mh(attributes);
      while(keys.QB())  {
        colon = 0;
        prefixMatch = false;
        nameMatch = false;
        key = (string)keys.Qh();
        prefix = "";
        localName = "";
        // The key splits at its first colon unless an '@' comes before it. For example, "a@b:c"
        // has its colon at 3 and its '@' at 1, so the whole key is the local name, while "ns:c@d"
        // splits into prefix "ns" and local name "c@d".
        colon = key.IndexOf(':');
        if((colon != -1))  {
          at = key.IndexOf('@');
          if((at >= 0 && colon > at))  {
            colon = -1;
          }
        }
        if((colon != -1))  {
          prefix = Xry.P(key, 0, colon);
          localName = Xry.a(key, colon + 1);
        } else  {
          localName = key;
        }
        // When pattern.i is set, the prefix is tested with yHC.b. Without it only unprefixed keys
        // match, unless Xss.a(5) holds and pattern.F is "*".
        if((pattern.i != null))  {
          if((yHC.b(prefix, pattern.i)))  {
            prefixMatch = true;
          }
        } else  {
          if(prefix.Equals(""))  {
            prefixMatch = true;
          }
          if((Xss.a(5) && pattern.F.Equals("*")))  {
            prefixMatch = true;
          }
        }
        // pattern.Y picks the yHC.b test for the local name; otherwise string.Equals needs an
        // exact, case-sensitive match.
        if((pattern.F != null))  {
          if((pattern.Y))  {
            if((yHC.b(localName, pattern.F)))  {
              nameMatch = true;
            }
          } else  {
            if(pattern.F.Equals(localName))  {
              nameMatch = true;
            }
          }
        }
        if((prefixMatch && nameMatch))  {
          values = (Xms)attributes.g(key);
          // When pattern.N holds and pattern.X is -1, the key is added as key#1, key#2, … with one
          // entry per loop step over its values; otherwise the bare key is added once.
          if((pattern.N && pattern.X == -1))  {
            for(index = 0; index < values.f(); index++)  {
              matches.g(key + "#" + (index + 1), "");
            }
          } else  {
            matches.g(key, "");
          }
        }
      }
    }

    /// <summary>
    /// Tries the exact name first. Only when that misses, prefixes is set and the name has no colon
    /// does it try each prefix + ":" + name in list order and keep the first hit. With prefixes
    /// ["a","b"] and only "b:t" stored, a lookup of "t" tries "t", then "a:t", and returns the list
    /// under "b:t". It returns null when nothing matches.
    /// </summary>
    public Xms l(string name) {
      Xms values = (Xms)attributes.g((object)name);
      int index;
      if((values == null && this.prefixes != null))  {
        if((name.IndexOf(':') == -1))  {
          for(index = 0; index < this.prefixes.f(); index++)  {
            values = (Xms)attributes.g(this.prefixes.O(index) + ":" + name);
            if((values != null))  {
              break;
            }
          }
        }
      }
      return values;
    }

    /// <summary>
    /// Sets a value for a parsed name. In quiet mode it returns false for a rejected name;
    /// otherwise it throws XHa. It returns true once the value is applied.
    /// </summary>
    public bool f(string name, string value, bool quiet) {
      XyX attribute;
      Xms values;
      int index;
      bool result;
      attribute = XXZ.b(name, caseSensitive);
      if((attribute == null))  {
        if(quiet)  {
          result = false;
        } else  {
          throw new XHa("rsb:item", "Invalid attribute name: '" + name + "'.");
        }
      } else if((attribute.Y))  {
        if(quiet)  {
          result = false;
        } else  {
          throw new XHa("rsb:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
        }
      } else  {
        // The storage key is rebuilt from attribute.i and attribute.F, not taken from the caller's
        // text.
        if((attribute.i == null))  {
          name = attribute.F;
        } else  {
          name = attribute.i + ":" + attribute.F;
        }
        if((attribute.N))  {
          values = (Xms)attributes.g(name);
          if((values == null))  {
            // A null value for a name with no stored list returns false at once, even when quiet
            // is false.
            if((value == null))  {
              return false;
            } else  {
              values = new Xms();
            }
          }
          if((value != null))  {
            // An X of -1 appends. Any other X is a 1-based slot: values.l pads with "" from
            // values.f() up to X, then values.U writes the value at X-1. When values.f() is 1 and
            // X is 3, the padding runs for index 1 and 2, and the value lands at 2.
            if((attribute.X == -1))  {
              values.Add(value);
            } else  {
              // The 16384 cap is tested before the padding loop starts.
              if((attribute.X > 16384))  {
                if(quiet)  {
                  return false;
                }
                throw new XHa("rsb:item", "An attribute cannot hold more than 16384 values.");
              }
              for(index = values.f(); index < attribute.X; index++)  {
                values.l("", values.f());
              }
              values.U(value, attribute.X - 1);
            }
            attributes.g(name, values);
          } else  {
            // A null value only acts when X is positive and values.f() is at least X. It calls
            // values.m(X-1) and drops the key through attributes.f if values.f() then gives 0; in
            // every other case it still returns true.
            if((values.f() >= attribute.X && attribute.X > 0))  {
              values.m(attribute.X - 1);
              if((values.f() == 0))  {
                attributes.f(name);
              }
            }
          }
        } else  {
          Wp(name, value);
        }
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Stores under the name exactly as given, with no parsing or checks. A non-null value replaces
    /// any earlier list with a new one-entry list, and null calls attributes.f(name) instead.
    /// </summary>
    public void Wp(string name, string value) {
      Xms values;
      if((value != null))  {
        values = new Xms();
        values.l(value, 0);
        attributes.g(name, values);
      } else  {
        attributes.f(name);
      }
    }

    /// <summary>
    /// Stores the given list object itself, not a new one.
    /// </summary>
    public void Wp(string name, Xms values) {
      if((values != null))  {
        attributes.g(name, values);
      } else  {
        attributes.f(name);
      }
      return;
    }

    /// <summary>
    /// Appends a value after parsing. Null values return before parsing, so a bad name with a null
    /// value does not throw. Names flagged Y or N are refused, so indexed forms cannot be appended
    /// through here.
    /// </summary>
    public void K(string name, string value) {
      XyX attribute;
      Xms values;
      if((value == null))  {
        return;
      }
      attribute = XXZ.b(name, caseSensitive);
      if((attribute == null))  {
        throw new XHa("rsb:item", "Invalid attribute name: '" + name + "'.");
      }
      if((attribute.Y || attribute.N))  {
        throw new XHa("rsb:item", "Attribute '" + name + "' is a meta attribute used to find the number of values available. It cannot be set.");
      }
      if((attribute.i == null))  {
        name = attribute.F;
      } else  {
        name = attribute.i + ":" + attribute.F;
      }
      values = (Xms)attributes.g(name);
      if((values == null))  {
        values = new Xms();
      }
      values.Add(value);
      attributes.g(name, values);
    }

    /// <summary>
    /// Appends like K but uses the name verbatim and does no parsing or checks.
    /// </summary>
    public void m(string name, string value) {
      Xms values;
      if((value != null))  {
        values = (Xms)attributes.g(name);
        if((values == null))  {
          values = new Xms();
        }
        values.Add(value);
        attributes.g(name, values);
      }
    }

    /// <summary>
    /// A null argument replaces the whole map with a new Xmn; otherwise attributes.f is called for
    /// each listed name.
    /// </summary>
    public void s(Xms names) {
      int index;
      if((names == null))  {
        attributes = new Xmn();
      } else  {
        for(index = 0; index < names.f(); index++)  {
          attributes.f(names.O(index));
        }
      }
    }

    /// <summary>
    /// Writes one "name=v1, v2" line per key, each ending in " \r\n".
    /// </summary>
    public override string ToString() {
      Xra builder = new Xra();
      Xmr keys = XXZ.Mh(attributes);
      while(keys.QB())  {
        string name = (string)keys.Qh();
        builder.pW(name).pW("=");
        Xms values = l(name);
        for(int index = 0; index < values.f(); index++)  {
          string value = (string)values.K(index);
          builder.pW(value);
          if((index != values.f() - 1))  {
            builder.pW(", ");
          }
        }
        builder.pW(" \r\n");
      }
      string result = builder.ToString();
      return result;
    }
  }

  /// <summary>
  /// Maps names to slot numbers in indexes. Each slot of values holds either a single value or an
  /// Xms of values, and bks records slots whose first stored value was null.
  /// </summary>
  internal sealed class Xas {

    /// <summary>
    /// Returns null for a null source. Only indexes and values come from the source; the copy
    /// starts with its own prefixes and bks.
    /// </summary>
    public static Xas d(Xas source) {
      Xas copy;
      Xmn copyIndexes;
      Xmr keys;
      string name;
      int index;
      Xms copyValues;
      int position;
      Xas result;
      if(source == null)  {
        result = null;
      } else {
        copy = new Xas(source.H());
        copyIndexes = copy.U();
        keys = XXZ.Mh(source.indexes);
        while(keys.QB())  {
          name = (string)keys.Qh();
          index = (int)source.indexes.g(name);
          copyIndexes.g(name, index);
        }
        copyValues = copy.a();
        copyValues.U(source.values.f());
        for(position = 0; position < source.values.f(); position++)  {
          copyValues.U(source.values.O(position), position);
        }
        result = copy;
      }
      return result;
    }

    /// <summary>
    /// Merges slot by slot through a, so each source value, whether a string or a list, overwrites
    /// the value under that name here. A name new to this item gets a new slot.
    /// </summary>
    public void b(Xas source) {
      Xmr keys;
      string name;
      int index;
      object value;
      if(source == null)  {
        return;
      }
      keys = XXZ.Mh(source.indexes);
      while(keys.QB())  {
        name = (string)keys.Qh();
        index = (int)source.indexes.g(name);
        value = source.values.O(index);
        a(name, value);
      }
      return;
    }
    private Xmn indexes = new Xmn();
    private Xms values = new Xms();
    private Xms prefixes = new Xms();
    private bool caseSensitive = false;
    internal Xma<int> bks = new Xma<int>();

    public Xas(bool caseSensitive) {
      this.caseSensitive = caseSensitive;
    }

    public bool H() {
      var result = this.caseSensitive;
      return result;
    }

    public void E(bool value) {
      if(!value && indexes.d() > 0)  {
        throw new XHa("RSBItem", "An item that already has attributes cannot be changed from case-sensitive to case-insensitive.");
      }
      this.caseSensitive = value;
      return;
    }

    public Xmn U() {
      var result = indexes;
      return result;
    }

    public void m(Xmn value) {
      indexes = value;
      return;
    }

    /// <summary>
    /// Exact lookup only, with no prefix fallback, unlike l; it returns -1 when the name is absent.
    /// </summary>
    public int O(string name) {
      int index;
      if(indexes.ContainsKey(name))  {
        index = (int)indexes.g(name);
      } else {
        index = -1;
      }
      return index;
    }

    public Xms a() {
      var result = values;
      return result;
    }

    /// <summary>
    /// Slots below 0 or above 4096 are dropped silently. values.U(index + 1) runs first whenever
    /// values.f() is below index + 1.
    /// </summary>
    public void y(object value, int index) {
      if((index < 0 || index > 4096))  {
        return;
      }
      if((values.f() < index + 1))  {
        values.U(index + 1);
      }
      values.U(value, index);
    }

    public object n(string name) {
      int index = l(name);
      object value = K(index);
      return value;
    }

    /// <summary>
    /// Returns null for any slot outside the list, including the -1 that l gives for unknown names,
    /// so n returns null for those.
    /// </summary>
    public object K(int index) {
      object value;
      if((index < 0 || index + 1 > values.f()))  {
        value = null;
      } else {
        value = values.K(index);
      }
      return value;
    }

    /// <summary>
    /// If a slot holds "x", position 0 gives "x" and position 1 gives null. If it holds the list
    /// [a,b], position 1 gives "b" and position 2 gives null.
    /// </summary>
    public string T(int index, int position) {
      string value = null;
      object entry;
      string result;
      if((index < 0 || index + 1 > values.f()))  {
        result = null;
      } else {
        entry = values.K(index);
        if((entry is string && position == 0))  {
          value = (string)entry;
        } else if((entry is Xms))  {
          if(((Xms)entry).f() > position)  {
            value = (string)((Xms)entry).K(position);
          }
        }
        result = value;
      }
      return result;
    }

    /// <summary>
    /// A string is wrapped in a new one-entry list. A stored list is returned as the same object,
    /// so changes to it reach this item. Anything else, or a missing name, gives null.
    /// </summary>
    public Xms v(string name) {
      Xms list = null;
      object value = n(name);
      Xms result;
      if((value is string))  {
        list = new Xms();
        list.Add(value);
      } else if((value is Xms))  {
        list = (Xms)value;
      }
      result = list;
      return result;
    }

    public void w(Xms value) {
      values = value;
    }

    public Xms E() {
      var result = prefixes;
      return result;
    }

    public void j(Xms value) {
      prefixes = value;
      return;
    }

    /// <summary>
    /// Splits keys with the same '@' and colon rule as XaH.C. Here patterns with N set never match,
    /// and keys are never expanded with #n.
    /// </summary>
    public void O(XyX pattern, Xmn matches, bool flag) {
      Xmr keys;
      int colon;
      bool prefixMatch;
      bool nameMatch;
      string key;
      string prefix;
      string localName;
      int at;
      keys = XXZ.Mh(indexes);
      while(keys.QB())  {
        colon = 0;
        prefixMatch = false;
        nameMatch = false;
        key = (string)keys.Qh();
        prefix = "";
        localName = "";
        colon = key.IndexOf(':');
        if((colon != -1))  {
          at = key.IndexOf('@');
          if((at >= 0 && colon > at))  {
            colon = -1;
          }
        }
        if((colon != -1))  {
          prefix = Xry.P(key, 0, colon);
          localName = Xry.a(key, colon + 1);
        } else  {
          localName = key;
        }
        if((pattern.i != null))  {
          if((yHC.b(prefix, pattern.i)))  {
            prefixMatch = true;
          }
        } else  {
          if(prefix.Equals(""))  {
            prefixMatch = true;
          }
          if((Xss.a(5) && pattern.F.Equals("*")))  {
            prefixMatch = true;
          }
        }
        if((pattern.F != null))  {
          if((pattern.Y))  {
            if((yHC.b(localName, pattern.F)))  {
              nameMatch = true;
            }
          } else  {
            if(pattern.F.Equals(localName))  {
              nameMatch = true;
            }
          }
        }
        if((prefixMatch && nameMatch && (!(pattern.N))))  {
          matches.g(key, "");
        }
      }
      return;
    }

    /// <summary>
    /// Resolves names like XaH.l but returns the slot number, or -1 when nothing matches.
    /// </summary>
    public int l(string name) {
      object entry = indexes.g(name);
      int position;
      string prefix;
      int result;
      if((entry == null))  {
        if((name.IndexOf(':') == -1))  {
          for(position = 0; position < prefixes.f(); position++)  {
            prefix = (string)prefixes.O(position);
            entry = indexes.g(prefix + ":" + name);
            if((entry != null))  {
              break;
            }
          }
        }
      }
      if((entry == null))  {
        result = -1;
      } else {
        result = (int)entry;
      }
      return result;
    }

    /// <summary>
    /// Does not consult quiet, does no name parsing and always returns true.
    /// </summary>
    public bool s(string name, string value, bool quiet) {
      R(name, value);
      bool result = true;
      return result;
    }

    /// <summary>
    /// Appends a value under a name. Tracing the calls: ("a","x") stores "x" in a new slot,
    /// ("a","y") turns it into [x, y], and ("a","z") adds z to that same list.
    /// </summary>
    public void U(string name, string value) {
      int index = l(name);
      object current;
      int nullPosition;
      Xms list;
      if((index == -1))  {
        // A new name takes slot number indexes.d(). A null first value has its slot recorded in
        // bks.
        index = indexes.d();
        indexes.g(name, index);
        y(value, index);
        if(value == null)  {
          bks.Add(index);
        }
        return;
      }
      current = null;
      if((values.f() > index))  {
        current = values.K(index);
      }
      if((current == null))  {
        // A null slot listed in bks becomes [null, value], so the first null keeps its place, and
        // bks.s is called with its position. Any other null slot just takes the value.
        nullPosition = bks.IndexOf(index);
        if((nullPosition >= 0))  {
          list = new Xms();
          list.Add(null);
          list.Add(value);
          y(list, index);
          bks.s(nullPosition);
        } else  {
          y(value, index);
          if(value == null)  {
            bks.Add(index);
          }
        }
      } else {
        if((current is string))  {
          list = new Xms();
          list.Add(current);
          list.Add(value);
          y(list, index);
        } else if((current is Xms))  {
          ((Xms)current).Add(value);
        }
      }
    }

    public void R(string name, string value) {
      a(name, value);
      return;
    }

    /// <summary>
    /// Overwrites the whole slot with value; it never appends.
    /// </summary>
    public void a(string name, object value) {
      int index = l(name);
      if((index == -1))  {
        index = indexes.d();
        indexes.g(name, index);
      }
      y(value, index);
    }

    /// <summary>
    /// A null argument replaces values but leaves indexes, so known names still resolve to slots
    /// that now read as null. For listed names it calls indexes.f and writes null into the old slot
    /// if that slot exists.
    /// </summary>
    public void Z(Xms names) {
      int position;
      string name;
      int index;
      if((names == null))  {
        values = new Xms();
      } else  {
        for(position = 0; position < names.f(); position++)  {
          name = (string)names.O(position);
          index = l(name);
          if((index != -1))  {
            indexes.f(name);
            if((values.f() > index))  {
              values.U(null, index);
            }
          }
        }
      }
      return;
    }

    /// <summary>
    /// Writes one "[slot]=value" line per slot of values.
    /// </summary>
    public override string ToString() {
      Xra builder = new Xra();
      int index;
      string value;
      for(index = 0; index < values.f(); index++)  {
        value = (string)values.O(index);
        builder.pW("[").pW(index).pW("]").pW("=");
        builder.pW(value);
        builder.pW("\r\n");
      }
      string result = builder.ToString();
      return result;
    }
  }

  internal sealed class Xae:Xaa {
    private XHC item;
    private string prefix = null;
    /// <summary>
    /// Stays false with the one-argument constructor, so every setter that checks it throws XHD
    /// until U(true) is called.
    /// </summary>
    private bool writable = false;
    /// <summary>
    /// Passed to the item's lookups in Qh, WJ, QB and QN.
    /// </summary>
    private bool prefixLookup = true;

    public Xae(XHC item) {
      this.item = item;
    }

    public Xae(XHC item, bool writable) {
      this.item = item;
      this.writable = writable;
    }

    public void y(bool value) {
      prefixLookup = value;
    }

    /// <summary>
    /// The prefix is added only when the name has no colon and a prefix is set. With prefix "rss",
    /// "title" becomes "rss:title".
    /// </summary>
    public void WS(string name, string value) {
      if((!(writable)))  {
        throw new XHD();
      }
      if((!(name.IndexOf(':') != -1 || prefix == null)))  {
        name = prefix + ":" + name;
      }
      item.DA(name, value);
    }

    public void y(string name, Xms values) {
      if((!(writable)))  {
        throw new XHD();
      }
      if((!(name.IndexOf(":") != -1 || prefix == null)))  {
        name = prefix + ":" + name;
      }
      item.a(name, values);
    }

    /// <summary>
    /// A null list returns before any writable check; the check happens later in y. A plain
    /// ArrayList is wrapped in a new Xms first.
    /// </summary>
    public void Wo(string name, System.Collections.ArrayList values) {
      Xms list;
      if(values == null)  {
        return;
      }
      list = null;
      if((values is Xms))  {
        list = (Xms)(object)values;
      } else {
        list = new Xms(values);
      }
      y(name, list);
    }

    /// <summary>
    /// No prefix is applied here, unlike the other setters.
    /// </summary>
    public void QF(string name) {
      if((!(writable)))  {
        throw new XHD();
      }
      item.ic(name);
    }

    /// <summary>
    /// Needs a writable target and an Xae source, and both items must agree on R(). When R() holds,
    /// w() and v() are passed on through uc and uu; otherwise m() goes through v. Then the source's
    /// children from ii() are appended, unless both items return the same list object, which would
    /// otherwise be walked while it grows.
    /// </summary>
    public void QV(Xaa source) {
      Xae other = null;
      XHC otherItem;
      Xms targetItems;
      Xms sourceItems;
      int index;
      XHC child;
      Xms targetList;
      Xms sourceList;
      if((!(writable)))  {
        throw new XHD();
      }
      if((source is Xae))  {
        other = (Xae)(object)source;
      } else {
        throw new XHa("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
      }
      otherItem = other.b();
      if((item.R() ^ otherItem.R()))  {
        throw new XHa("rsb:item", "You can only copy from similar items.");
      }
      if((otherItem.R()))  {
        item.uc(otherItem.w());
        item.uu(otherItem.v());
        targetItems = item.ii();
        sourceItems = otherItem.ii();
        if((!(targetItems == sourceItems)))  {
          for(index = 0; index < sourceItems.f(); index++)  {
            child = (XHC)sourceItems.O(index);
            targetItems.Add(child);
          }
        }
      } else {
        item.v(otherItem.m());
        targetList = item.ii();
        sourceList = otherItem.ii();
        if((!(targetList == sourceList)))  {
          for(index = 0; index < sourceList.f(); index++)  {
            child = (XHC)sourceList.O(index);
            targetList.Add(child);
          }
        }
      }
    }

    public int pe(string name) {
      int result = item.f(name);
      return result;
    }

    public string Qh(string name) {
      string result = item.DB(name, prefixLookup);
      return result;
    }

    /// <summary>
    /// index is 0-based here and goes to Yk as index + 1.
    /// </summary>
    public string WJ(string name, int index) {
      string result = item.Yk(name, prefixLookup, index + 1);
      return result;
    }

    public string Qh(int index) {
      string result = item.y(index);
      return result;
    }

    public string WJ(int index, int position) {
      string result = item.DB(index, position);
      return result;
    }

    public int QB(string name) {
      int result = item.DN(name, prefixLookup);
      return result;
    }

    public int QB(int index) {
      int result = item.m(index);
      return result;
    }

    public XHC b() {
      var result = item;
      return result;
    }

    public string QA(string name) {
      string result = item.Qe(name);
      return result;
    }

    public bool E() {
      var result = writable;
      return result;
    }

    public string[] Qo() {
      string[] result = QN(null);
      return result;
    }

    public string[] QN(string pattern) {
      Xms names = item.Dc(pattern, prefixLookup);
      string[] array = new string[names.f()];
      for(int index = 0; index < names.f(); index++)  {
        array[index] = (string)names.O(index);
      }
      string[] result = array;
      return result;
    }

    public void Wk(string name, string value) {
      if((!(writable)))  {
        throw new XHD();
      }
      if((!(name.IndexOf(':') != -1 || prefix == null)))  {
        name = prefix + ":" + name;
      }
      item.We(name, value);
    }

    /// <summary>
    /// When item.R() is false, the value is written to name#(index + 1) through We; otherwise DA is
    /// called and index is not used.
    /// </summary>
    public void YS(string name, string value, int index) {
      if((!(writable)))  {
        throw new XHD();
      }
      if((!(name.IndexOf(':') != -1 || prefix == null)))  {
        name = prefix + ":" + name;
      }
      if((!(item.R())))  {
        item.We(name + "#" + (index + 1), value);
      } else {
        item.DA(name, value);
      }
    }

    /// <summary>
    /// Null is ignored, so once a prefix is set it cannot be cleared through here.
    /// </summary>
    public void T(string value) {
      if((value != null))  {
        prefix = value;
      }
    }

    public void Wt(string name, string value) {
      if((!(writable)))  {
        throw new XHD();
      }
      item.WL(name, value);
    }

    public void U(bool value) {
      writable = value;
    }

    /// <summary>
    /// Builds an HTML table with one row per value. The label gets a #n suffix only when QB reports
    /// more than one value. Any exception for a name is caught, so rows already added for it stay
    /// and the loop goes on with the next name.
    /// </summary>
    public override string ToString() {
      string html = "<table>";
      string[] names = Qo();
      string value;
      for(int index = 0; index < names.Length; index++)  {
        try {
          int count = QB(names[index]);
          string label;
          for(int position = 0; position < count; position++)  {
            label = names[index];
            if((count > 1))  {
              label = label + "#" + (position + 1);
            }
            value = WJ(names[index], position);
            html += "<tr>";
            html = html + "<td>" + label + "</td>";
            html = html + "<td>" + value + "</td>";
            html += "</tr>";
          }
        } catch(System.Exception)  {
        }
      }
      html += "</table>";
      string result = html;
      return result;
    }

    public void Qc(bool value) {
      item.a(value);
      return;
    }

    public bool QM() {
      var result = item.R();
      return result;
    }

    public System.Collections.Hashtable Qu() {
      var result = item.w();
      return result;
    }

    /// <summary>
    /// A Hashtable that is not an Xmn is wrapped in a new Xmn before it reaches uc.
    /// </summary>
    public void Qz(System.Collections.Hashtable value) {
      Xmn table = null;
      if((value is Xmn))  {
        table = (Xmn)(object)value;
      } else {
        table = new Xmn(value);
      }
      item.uc(table);
      return;
    }

    public System.Collections.ArrayList QG() {
      var result = item.v();
      return result;
    }

    /// <summary>
    /// An ArrayList that is not an Xms is wrapped in a new Xms before it reaches uu.
    /// </summary>
    public void pY(System.Collections.ArrayList value) {
      Xms list = null;
      if((value is Xms))  {
        list = (Xms)(object)value;
      } else {
        list = new Xms(value);
      }
      item.uu(list);
      return;
    }
  }

  internal class Xam:XGy, XGX {
    /// <summary>
    /// Set by iQ when XXZ.T finds "ex_non_rss" in response.bke, and never reset afterwards.
    /// </summary>
    private bool skipRss = false;
    /// <summary>
    /// Empty for the first object, then ",\n" once Dx has run, so objects come out comma-separated.
    /// </summary>
    private string separator = "";
    protected internal Xra d = new Xra();

    /// <summary>
    /// Writes the item's attributes as JSON members. Names from Dc are sorted with names.Sort()
    /// first, so members follow that order and not the order in which they were stored.
    /// </summary>
    private void WriteAttributes(XHC item) {
      Xms names = item.Dc(null, false);
      if((names.f() > 0))  {
        names.Sort();
      }
      int index;
      string name;
      XyX attribute;
      Xms values;
      bool first = true;
      for(index = 0; index < names.f(); index++)  {
        name = (string)names.O(index);
        attribute = XXZ.Mf(name);
        // Names that XXZ.Mf rejects are skipped. Names with the "rss" prefix are skipped only when
        // skipRss is set.
        if((attribute != null && (attribute.i == null || !attribute.i.Equals("rss") || !skipRss)))  {
          if((!first))  {
            d.pW(",");
          }
          first = false;
          d.pW("\"" + E(name) + "\":");
          values = item.DF(name, true);
          // When values.f() is 1, a plain string is written; any other count gives an array, so
          // ["a","b"] becomes "k":["a","b"] and no values give [].
          if((values.f() == 1))  {
            d.pW("\"" + E((string)values.O(0)) + "\"");
          } else {
            d.pW("[");
            for(int position = 0; position < values.f(); position++)  {
              if((position != 0))  {
                d.pW(",");
              }
              d.pW("\"" + E((string)values.O(position)) + "\"");
            }
            d.pW("]");
          }
        }
      }
    }

    public virtual void Dx(Xay response, XHC item) {
      d.pW(separator + "{");
      WriteAttributes(item);
      d.pW("}");
      separator = ",\n";
      I(response);
    }

    /// <summary>
    /// When "addparen" is on, ")" closes the "(" that iQ wrote.
    /// </summary>
    public virtual void ii(Xay response) {
      if((XXZ.T("addparen", response.bke)))  {
        d.pW("]})");
      } else {
        d.pW("]}");
      }
      I(response);
    }

    /// <summary>
    /// Passes the text of d to XDi.rg and, when response.c is present, calls iu with the result and
    /// then xz. d.E(0) runs even when c is null. Any failure is rethrown as XHa with the text from
    /// XDj.l added.
    /// </summary>
    protected internal void I(Xay response) {
      try {
        byte[] bytes = XDi.rg(d.ToString());
        if((response.c != null))  {
          response.c.iu(bytes);
          response.c.xz();
        }
        d.E(0);
      } catch(System.Exception ex)  {
        throw new XHa("rsb:json_repsonse", "Unable to write JSON to the response.The write failed because of the following error." + XDj.l(ex));
      }
    }

    /// <summary>
    /// Writes an object with rsb:ecode from error.n() and rsb:emessage from error.a(). It uses
    /// separator but, unlike Dx, does not set it.
    /// </summary>
    public virtual void Di(Xay response, XHa error) {
      d.pW(separator + "{");
      d.pW("\"" + E("rsb:ecode") + "\":\"" + E(error.n()) + "\",");
      d.pW("\"" + E("rsb:emessage") + "\":\"" + E(error.a()) + "\"");
      d.pW("}");
      I(response);
    }

    /// <summary>
    /// Escapes quote, backslash, '/' and the \n \r \t \b \f characters. Null or empty input gives
    /// "". For example, a"b/c becomes a\"b\/c.
    /// </summary>
    protected internal string E(string text) {
      Xra builder = new Xra();
      int index;
      char ch;
      string result;
      if((text == null || text.Length == 0))  {
        result = builder.ToString();
      } else {
        for(index = 0; index < text.Length; index++)  {
          ch = text[index];
          if(ch == '\"')  {
            builder.pW("\\\"");
          } else if(ch == '\n')  {
            builder.pW("\\n");
          } else if(ch == '\r')  {
            builder.pW("\\r");
          } else if(ch == '\t')  {
            builder.pW("\\t");
          } else if(ch == 8)  {
            builder.pW("\\b");
          } else if(ch == 12)  {
            builder.pW("\\f");
          } else if(ch == '/')  {
            builder.pW("\\/");
          } else if(ch == '\\')  {
            builder.pW("\\\\");
          } else {
            builder.pW(ch);
          }
        }
        result = builder.ToString();
      }
      return result;
    }

    /// <summary>
    /// Writes only the opening of the document and does not call I, so this text waits in d until
    /// the first Dx, Di or ii. When rss:title is present, the Content-Disposition file name becomes
    /// that title plus ".json", and the header is set only when response.X("") is not null.
    /// </summary>
    public virtual void iQ(Xay response) {
      if((XXZ.T("ex_non_rss", response.bke)))  {
        skipRss = true;
      }
      string fileName = "melmetro.json";
      XHC item = response.g();
      string title = item.j("rss:title");
      if((title != null))  {
        fileName = title + ".json";
      }
      if((response.X("") != null))  {
        response.X("").We("Content-Disposition", "attachment; filename=" + fileName);
      }
      if((XXZ.T("addparen", response.bke)))  {
        d.pW("({\"items\":[");
      } else {
        d.pW("{\"items\":[");
      }
    }
  }
}
