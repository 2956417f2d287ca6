/*
 * Declares two methods, each accepting a whole byte array.
 */
namespace App.CertificateSelection {
  interface IByteReceiver {
    void L(byte[] data);
    void g(byte[] bytes);
  }
}
