using System;

namespace reo150R {
  /// <summary>
  /// Marks the connection settings that name the mail account and server to connect to.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class ConnectionSettingAttribute : Attribute {
  }
}
