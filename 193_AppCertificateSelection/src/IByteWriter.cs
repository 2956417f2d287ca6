/*
 * Declares one method, O, which receives a byte array slice given by offset and count.
 */
namespace App.CertificateSelection {
  interface IByteWriter {
    void O(byte[] buffer, int offset, int count);
  }
}
