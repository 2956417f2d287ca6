namespace System.Data.CData.MongoDB {
  using System;

  /// <summary>
  /// Marks the MongoDBConnectionStringBuilder settings that a property grid filtered by this
  /// attribute shows. It holds no value, so every instance matches every other.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class MyBrowsableAttribute : Attribute {
  }
}
