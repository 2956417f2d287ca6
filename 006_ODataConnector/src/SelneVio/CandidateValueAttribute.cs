using System;

namespace SelneVio {
  /// <summary>
  /// The comma-separated choices of a setting, which each builder's ConnectionStringBuilderConverter
  /// splits into the drop-down entries of the property grid. Serves every SelneVio.* builder that
  /// has no copy of its own.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class CandidateValueAttribute : Attribute {
    private String _value;
    public String Value {
      get { return _value; }
    }

    public CandidateValueAttribute(String value) {
      _value = value;
    }
  }
}
