using System;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Holds the comma-separated choices that StandardValuesConverter offers for a setting.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class StandardValuesAttribute : Attribute {
    private string values;

    public StandardValuesAttribute(string values) {
      this.values = values;
    }

    public string Values {
      get { return values; }
    }
  }
}
