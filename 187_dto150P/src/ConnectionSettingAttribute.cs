using System;

namespace dto150P {
  /// <summary>
  /// Marks the connection settings that name the workbook, site and account to connect to.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class ConnectionSettingAttribute : Attribute {
  }
}
