using System;
using System.Collections.Generic;

namespace QueryRewriting {
  /// <summary>
  /// A name and value with an associated property list.
  /// </summary>
  public sealed class SessionInfo : ITextResolver {
    /// <summary>
    /// Name and Value are fixed; Extras is shared with copies made by WithNameValue.
    /// </summary>
    public readonly String Name;

    public readonly String Value;

    /// Additional properties as name/value pairs.
    public readonly System.Collections.Generic.IList<String> Extras;

    public SessionInfo(String name, String value, System.Collections.Generic.IList<String> property_list) {
      Name = name;
      Value = value;
      Extras = property_list;
    }

    /// <summary>
    /// Returns a new SessionInfo with the given name and value (does not modify the original)
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static SessionInfo WithNameValue(SessionInfo orig, String name, String value) {
      // Only the name and value change; the extras list is shared with the original.
      SessionInfo ret = new SessionInfo(name, value, orig.Extras);
      return ret;
    }

    public String GetName() {
      return Name;
    }

    public String GetValue() {
      return Value;
    }

    /// <summary>
    /// A null Extras list returns null for every name.
    /// </summary>
    public String ResolveText(String propertyName) {
      return PropertyListHelper.FindValue(Extras, propertyName);
    }

    public String[] ResolveNames() {
      return PropertyListHelper.GetKeys(Extras);
    }
  }
}
