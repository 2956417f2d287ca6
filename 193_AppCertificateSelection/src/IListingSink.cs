namespace App.CertificateSelection {
  /// <summary>
  /// Extends IFileListingSink with B, which takes an int code and a string array.
  /// </summary>
  interface IListingSink : IFileListingSink {
    void B(int code, string[] names);
  }
}
