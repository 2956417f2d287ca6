/*
 * Groups immutable option holders with helpers for flat property lists and column descriptors.
 * ConnectionOptions2 and ExtendedConnectionOptions store their values once and answer property
 * queries through PropertyListHelper. PropertyListHelper works on lists where a name at an even
 * index is followed by its value. It merges such lists with a Hashtable, looks names up without
 * regard to case, and can fall back to an "OTHER:"-prefixed name. It also builds pair lists from
 * any ITextResolver. ColumnInfo3 adds a type name and a display name to ColumnInfo2, and
 * ConvertColumns turns ColumnInfo2 arrays into ColumnInfo3 arrays through FromDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QueryRewriting {

  /// <summary>
  /// Connection options with an associated property list.
  /// </summary>
  internal sealed class ConnectionOptions2 : ITextResolver {
    /// <summary>
    /// Every field is readonly and set only by the constructor; the property list is stored as
    /// passed, not copied.
    /// </summary>
    private readonly short _port;

    private readonly String _host;
    private readonly String _database;
    private readonly String _userName;
    private readonly String _password;
    private readonly String _role;
    private readonly String _schema;
    private readonly String _charset;
    private readonly String _applicationName;
    private readonly String _locale;
    private readonly String _timeZone;

    /// Bit-set of option flags
    private readonly int _flags;

    /// Additional properties as name/value pairs.
    private readonly System.Collections.Generic.IList<String> _properties;

    /// <summary>
    /// Constructs ConnectionOptions2
    /// </summary>
    public ConnectionOptions2(short port, String host, String database, String userName, String password, String role,
      String schema, String charset, String applicationName, String locale, String timeZone, int flags,
      System.Collections.Generic.IList<String> properties) {

      _port = port;

      _host = host;
      _database = database;
      _userName = userName;
      _password = password;
      _role = role;
      _schema = schema;
      _charset = charset;
      _applicationName = applicationName;
      _locale = locale;
      _timeZone = timeZone;

      _flags = flags;

      _properties = properties;
    }

    public short GetPort() {
      return _port;
    }

    public String GetHost() {
      return _host;
    }

    public String GetDatabase() {
      return _database;
    }

    public String GetUserName() {
      return _userName;
    }

    public String GetPassword() {
      return _password;
    }

    public String GetRole() {
      return _role;
    }

    public String GetSchema() {
      return _schema;
    }

    public String GetCharset() {
      return _charset;
    }

    public String GetApplicationName() {
      return _applicationName;
    }

    public String GetLocale() {
      return _locale;
    }

    public String GetTimeZone() {
      return _timeZone;
    }

    /// <summary>
    /// Uses the case-insensitive lookup with the "OTHER:" fallback; a null list gives null.
    /// </summary>
    public String ResolveText(String propertyName) {
      return PropertyListHelper.FindValue(_properties, propertyName);
    }

    public String[] ResolveNames() {
      return PropertyListHelper.GetKeys(_properties);
    }
  }

  internal class ProtocolMarker { }

  /// <summary>
  /// Extended connection options with an associated property list.
  /// </summary>
  internal sealed class ExtendedConnectionOptions : ITextResolver {
    /// <summary>
    /// Each value is exposed both as a public readonly field and through a getter that returns the
    /// same field.
    /// </summary>
    public readonly String Alias;

    public readonly String Host;

    public readonly String Path;

    public readonly String Scheme;

    public readonly String Fragment;

    public readonly String Encoding;

    public readonly Boolean Secure;

    public readonly Boolean Compressed;

    public readonly int Retries;

    public readonly int PoolSize;

    /// Additional properties as name/value pairs.
    public readonly System.Collections.Generic.IList<String> Extras;

    /// <summary>
    /// Note that the parameter order differs from the field order: encoding comes after retries,
    /// and poolSize comes last before the extras.
    /// </summary>
    public ExtendedConnectionOptions(String alias, String host, String path, String scheme, String fragment,
      Boolean secure, Boolean compressed, int retries, String encoding, int poolSize,
      System.Collections.Generic.IList<String> extras) {

      Alias = alias;

      Host = host;

      Path = path;

      Scheme = scheme;

      Fragment = fragment;

      Secure = secure;

      Compressed = compressed;

      Retries = retries;

      Encoding = encoding;

      PoolSize = poolSize;

      Extras = extras;
    }

    /// <summary>
    /// Returns a copy with new values that keeps the original's extras.
    /// </summary>
    public static ExtendedConnectionOptions CloneWith(ExtendedConnectionOptions orig, String alias, String host, String path,
    String scheme, String fragment, Boolean secure, Boolean compressed, int retries, String encoding, int poolSize) {

      // The new instance gets the same Extras list object as orig, so a change to that list is
      // seen through both instances.
      ExtendedConnectionOptions ret = new ExtendedConnectionOptions(alias, host, path, scheme, fragment, secure,
        compressed, retries, encoding, poolSize,
        orig.Extras);

      return ret;
    }

    public String GetAlias() {
      return Alias;
    }

    public String GetHost() {
      return Host;
    }

    public String GetPath() {
      return Path;
    }

    public String GetScheme() {
      return Scheme;
    }

    public String GetFragment() {
      return Fragment;
    }

    public int GetRetries() {
      return Retries;
    }

    public String GetEncoding() {
      return Encoding;
    }

    public Boolean IsSecure() {
      return Secure;
    }

    public Boolean IsCompressed() {
      return Compressed;
    }

    public int GetPoolSize() {
      return PoolSize;
    }

    public String ResolveText(String propertyName) {
      return PropertyListHelper.FindValue(Extras, propertyName);
    }

    public String[] ResolveNames() {
      return PropertyListHelper.GetKeys(Extras);
    }
  }

  /// <summary>
  /// Property lists here are flat: index 0 is a name, index 1 its value, and so on. A list of n
  /// pairs holds 2n strings.
  /// </summary>
  internal class PropertyListHelper {
    private static String[] NoKeys = new String[] { };

    /// <summary>
    /// Concatenates p1's pairs with p2's pairs; p2 values replace existing p1 values.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <returns></returns>
    public static System.Collections.Generic.IList<String> MergeProperties(
        System.Collections.Generic.IList<String> p1,
        System.Collections.Hashtable p2) {

      // Existing names are matched only when p1 had entries; when p1 is null or empty, every pair
      // in p2 is appended.
      Boolean have_p1 = (p1 != null && p1.Count > 0);

      ResultList<String> retv = null;

      // p1 is copied into a new list, so the caller's list is never changed by the merge.
      if (p1 != null) {
        int len = p1.Count;
        retv = new ResultList<String>(len);
        for (int i = 0; i < len; i++) {
          retv.Add(p1[i]);
        }
      }

      // If both inputs are null the result is null. If only p2 is empty or null, the result is a
      // plain copy of p1.
      if (p2 != null && p2.Count > 0) {
        if (p1 == null) {
          retv = new ResultList<String>(p2.Count * 2);
        }

        System.Collections.ArrayList keys =
              new System.Collections.ArrayList(p2.Keys);

        int i;
        for (i = 0; i < keys.Count; i++) {
          String key = (String)keys[i];
          String val = (String)p2[key];

          if (have_p1) {
            // Matching ignores case and does not use the "OTHER:" fallback. Example: p1
            // ["Host","a"] merged with p2 {host: "b", port: "5"} gives ["Host","b","port","5"].
            // The order of appended pairs follows the Hashtable's key enumeration.
            int foundAt = IndexOf(retv, key, false);
            if (foundAt > -1) {
              retv[foundAt + 1] = val;
              continue;
            }
          }

          retv.Add(key);
          retv.Add(val);
        }
      }

      return retv;
    }

    /// <summary>
    /// Example: in ["OTHER:charset","utf8"], looking up "CHARSET" fails directly, then
    /// "OTHER:CHARSET" matches at index 0, and "utf8" is returned.
    /// </summary>
    public static String FindValue(System.Collections.Generic.IList<String> p1, String pn1) {
      if (p1 == null) {
        return null;
      }

      int foundAt = IndexOf(p1, pn1, true);
      if (foundAt > -1) {
        return p1[foundAt + 1];
      } else {
        return null;
      }
    }

    /// <summary>
    /// A null descriptor gives null; otherwise the result is whatever Sa() returns.
    /// </summary>
    public static System.Collections.Generic.IList<String> ToPropertyList(ColumnInfo2 info) {
      return info == null ? null : info.Sa();
    }

    /// <summary>
    /// Only even positions are checked, so values are never mistaken for names, and the first match
    /// wins. The result is -1 when the list or name is null, or when nothing matches.
    /// </summary>
    private static int IndexOf(System.Collections.Generic.IList<String> plist, String pname,
      Boolean lookForOtherProperty) {
      if (plist != null && pname != null) {
        int q = plist.Count;
        for (int i = 0; i < q; i += 2) {
          String curName = plist[i];
          if (pname.Equals(curName, StringComparison.OrdinalIgnoreCase)) {
            return i;
          }
        }

        // a name without the "OTHER:" prefix may also be stored with it
        if (lookForOtherProperty && !StartsWithPrefix(pname, "OTHER:")) {
          // Passing false means at most one prefixed retry, which prevents repeated prefixing.
          return IndexOf(plist, "OTHER:" + pname, false);
        }
      }

      return -1;
    }

    /// <summary>
    /// Never returns null: a null list gives the shared empty NoKeys array. Otherwise every
    /// even-index entry is taken as a name.
    /// </summary>
    public static String[] GetKeys(System.Collections.Generic.IList<String> plist) {
      String[] ret = null;

      if (plist != null) {
        ret = new String[plist.Count / 2];

        for (int i = 0; i < plist.Count; i += 2) {
          ret[i / 2] = plist[i];
        }
      }

      return ret == null ? NoKeys : ret;
    }

    ///
    /// Takes an ITextResolver object, and returns its properties as a list of
    /// name/value pairs.
    ///
    public static System.Collections.Generic.IList<String> ToPairList(ITextResolver props) {
      // A new list is built by calling ResolveText for each name. Names ["a","b"] give ["a", value
      // of a, "b", value of b], and a missing value is stored as null.
      String[] names = props.ResolveNames();
      System.Collections.Generic.List<String> ret =
          new System.Collections.Generic.List<String>(names.Length * 2);

      foreach (String propName in names) {
        ret.Add(propName);
        ret.Add(props.ResolveText(propName));
      }

      return ret;
    }


    /// <summary>
    /// Packs statement flags into a byte:
    ///  optjoin (1), optgroup (2), optorder (4), optlimit (8), optoffset (16), optcolstar (32), optqual (64).
    /// </summary>
    /// <returns></returns>
    public static
      Byte PackFlags(Boolean optcolstar, Boolean optqual, Boolean optjoin, Boolean optgroup, Boolean optorder, Boolean optlimit, Boolean optoffset) {

      // The bit order does not follow the parameter order: optcolstar, the first parameter, sets
      // 32. Example: only optjoin and optlimit give 1 | 8 = 9.
      Byte ret = 0;
      if (optjoin) {
        ret |= 1;
      }

      if (optgroup) {
        ret |= 2;
      }

      if (optorder) {
        ret |= 4;
      }

      if (optlimit) {
        ret |= 8;
      }

      if (optoffset) {
        ret |= 16;
      }

      if (optcolstar) {
        ret |= 32;
      }

      if (optqual) {
        ret |= 64;
      }

      return ret;
    }

    /// <summary>
    /// A null input gives an empty array, so callers never receive null.
    /// </summary>
    public static ColumnInfo3[] ConvertColumns(ColumnInfo2[] data) {
      return data == null ? new ColumnInfo3[] { } : Convert(data);
    }

    ///
    /// Converts each entry to a ColumnInfo3, keeping entries that already are one.
    ///
    private static ColumnInfo3[] Convert(ColumnInfo2[] data) {

      // Entries that already are ColumnInfo3 are kept as the same object, and the output has the
      // same length and order as the input.
      ColumnInfo3[] ret = new ColumnInfo3[data.Length];
      for (int i = 0; i < data.Length; i++) {
        if (data[i] is ColumnInfo3) {
          ret[i] = (ColumnInfo3)data[i];
        } else {
          // Y() fills both the third and the type name slots, and J() fills both the fourth and
          // the display name slots.
          ret[i] = ColumnInfo3.FromDescriptor(
          data[i].S(),
          data[i].Y(),
          data[i].Y(),
          data[i].J(),
          data[i].J(),
          data[i]);
        }
      }

      return ret;
    }

    /// <summary>
    /// Returns true only when str is longer than the prefix, contains a colon and starts with the
    /// prefix without regard to case. So "other:x" matches, but "OTHER:" on its own does not.
    /// </summary>
    private static Boolean StartsWithPrefix(String str, String prefix) {
      if (str == null || prefix == null) {
        return false;
      } else if (str.Length <= prefix.Length) {
        return false;
      } else if (str.IndexOf(":") == -1) {
        return false;
      }

      return str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// A concrete ColumnInfo2 that also holds a type name and a display name.
  /// </summary>
  internal class ColumnInfo3 : ColumnInfo2 {
    /// <summary>
    /// Adds a type name and a display name to the base values; the overrides below return them.
    /// </summary>
    private String _typeName;

    private String _displayName;

    /// <summary>
    /// Every argument except typeName and displayName is passed to the base constructor in the same
    /// order.
    /// </summary>
    public ColumnInfo3(
      int level,
      String first,
      String second,
      String third,
      String typeName,
      String fourth,
      String displayName,
      int n1, int n2, int n3, int n4, int n5,
      Boolean b1, Boolean b2, Boolean b3, Boolean b4, Boolean b5, Boolean b6, Boolean b7,
      String extra1,
      String extra2,
      System.Collections.Generic.IList<String> detail

    ) : base(level, first, second, third, fourth,
        n1, n2, n3, n4, n5, b1, b2, b3, b4, b5, b6, b7, extra1, extra2, detail) {

      _typeName = typeName;
      _displayName = displayName;
    }

    /// <summary>
    /// Copies a ColumnInfo2 instance, and sets the level and the names
    /// </summary>
    /// <returns></returns>
    public static ColumnInfo3 FromDescriptor(int level, String third,
      String typeName, String fourth, String displayName, ColumnInfo2 data_obj) {
      // The new level and the four names come from the arguments; the remaining values are read
      // from data_obj. The properties are copied into a new list through ToPairList.
      ColumnInfo3 ret =
      new ColumnInfo3(
        level,
        data_obj.c(),
        data_obj.k(),
        third,
        typeName,
        fourth,
        displayName,

        data_obj.m(),
        data_obj.X(),
        data_obj.l(),
        data_obj.H(),
        data_obj.U(),
        data_obj.R(),
        data_obj.G(),
        data_obj.O(),
        data_obj.Z(),
        data_obj.Si(),
        data_obj.SS(),
        data_obj.Sc(),
        data_obj.Sk(),
        data_obj.SY(),
        PropertyListHelper.ToPairList(data_obj)
        );

      return ret;
    }

    /// <summary>
    /// Makes a copy of wf that keeps all its values, names and properties and differs only in the
    /// level given.
    /// </summary>
    public static ColumnInfo3 WithOrdinal(int level, ColumnInfo3 wf) {
      ColumnInfo3 ret =
      new ColumnInfo3(
        level,
        wf.c(),
        wf.k(),
        wf.Y(),
        wf.GetTypeName(),
        wf.J(),
        wf.GetDisplayName(),

        wf.m(),
        wf.X(),
        wf.l(),
        wf.H(),
        wf.U(),
        wf.R(),
        wf.G(),
        wf.O(),
        wf.Z(),
        wf.Si(),
        wf.SS(),
        wf.Sc(),
        wf.Sk(),
        wf.SY(),
        PropertyListHelper.ToPairList(wf)
        );

      return ret;
    }

    /// <summary>
    /// Returns the stored type name in place of whatever the base class provides.
    /// </summary>
    public override String GetTypeName() {
      return _typeName;
    }

    public override String GetDisplayName() {
      return _displayName;
    }
  }
}
