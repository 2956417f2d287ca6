using System;

namespace dto150P {
  /// <summary>
  /// The comma-separated choices a connection setting offers in a property grid (read by StringListConverter).
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class AllowedValuesAttribute : Attribute {
    private string value;

    public AllowedValuesAttribute(string value) {
      this.value = value;
    }

    public string Value {
      get { return value; }
    }
  }
}
