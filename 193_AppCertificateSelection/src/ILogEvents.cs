namespace App.CertificateSelection {
  /// <summary>
  /// Declares two methods. One takes a string; the other takes a byte array, three strings and a
  /// bool array.
  /// </summary>
  interface ILogEvents {

    void xs(string request);
    
    void Q(byte[] data, string xml, string name, string driver, bool[] flags);
  }
}
