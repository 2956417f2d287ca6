/*
 * Declares a byte-slice method m, B returning a byte array, and g returning a long.
 */
namespace App.CertificateSelection {
  interface IStreamSource {
    
    void m(byte[] buffer, int offset, int count);
    
    byte[] B();

    long g();
  }
}
