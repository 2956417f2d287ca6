/*
 * Declares one method that accepts a byte array slice given by offset and count.
 */
namespace App.CertificateSelection {
  interface IByteSink {
    void m(byte[] buffer, int offset, int count);
  }
}
