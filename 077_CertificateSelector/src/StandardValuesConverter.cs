namespace CertificateSelector {
  /// <summary>
  /// The drop-down of a setting's AllowedValues choices, as the value-list converter gives it.
  /// </summary>
  internal class StandardValuesConverter : ValueListConverter {
  }
}
