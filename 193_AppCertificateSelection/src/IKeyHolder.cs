namespace App.CertificateSelection {
  /// <summary>
  /// Declares one parameterless method, mA, returning a byte array.
  /// </summary>
  interface IKeyHolder {
    
    byte[] mA();
  }
}
