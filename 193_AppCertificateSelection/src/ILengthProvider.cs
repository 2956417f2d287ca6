namespace App.CertificateSelection {
  /// <summary>
  /// Declares one parameterless method, z, returning a long.
  /// </summary>
  interface ILengthProvider {
    long z();
  }
}
