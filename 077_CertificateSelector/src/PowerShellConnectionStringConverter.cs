namespace CertificateSelector {
  /// <summary>
  /// Orders the builder's settings in the property grid by its keyword list, as the settings
  /// converter of this namespace does.
  /// </summary>
  internal class PowerShellConnectionStringConverter : SettingsTypeConverter {
  }
}
