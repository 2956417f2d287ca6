/*
 * Attributes for single, non-inherited use on properties.
 */
using System;

namespace SelneVio.Bing {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    /// <summary>
    /// Comma-separated list that BingConnectionStringBuilderConverter splits into drop-down
    /// choices.
    /// </summary>
    private String _value;
    public String Value {
      get { return _value; }
    }

    public CandidateValueAttribute(String value) {
      _value = value;
    }
  }

  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    /// <summary>
    /// Set through the NamedInt named argument in the attribute declaration.
    /// </summary>
    private int namedInt;
    public MyBrowsableAttribute() {}

    public int NamedInt {
      get { return namedInt; }
      set { namedInt = value; }
    }
  }
}
