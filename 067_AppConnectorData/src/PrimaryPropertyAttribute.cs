using System;

namespace App.Connector.Data
{
  /// <summary>
  /// Marks the main setting of a connection.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class PrimaryPropertyAttribute : Attribute
  {
  }
}
