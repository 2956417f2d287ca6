using System;

namespace CertificateSelector {
  /// <summary>
  /// Marks the connection setting that names the folder of the PowerShell scripts.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  internal sealed class ScriptLocationAttribute : Attribute {
  }
}
