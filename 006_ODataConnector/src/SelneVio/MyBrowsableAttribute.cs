using System;

namespace SelneVio {
  /// <summary>
  /// Marks the settings of a SelneVio.* builder that a property grid filtered by this attribute
  /// shows (GetMyBrowsableAttribute hands it to the grid). It holds no value, so every instance
  /// matches every other.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute {
    public MyBrowsableAttribute() {}
  }
}
