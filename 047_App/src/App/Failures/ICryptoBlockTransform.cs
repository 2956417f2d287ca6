/*
 * Extends ICryptoTransform and IDisposable with get and set access to the initialization vector
 * bytes.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal interface ICryptoBlockTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
    byte[] GetIV();




    void SetIV(byte[] iv);
  }
}
