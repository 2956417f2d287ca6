/*
 * Extends ICryptoTransform with E, which returns a byte array, and F, which takes one.
 */
namespace App.CertificateSelection
{
  interface ITransformWrapper : System.Security.Cryptography.ICryptoTransform
  {
     byte[] E();
     void F(byte[] data);
  }
}
