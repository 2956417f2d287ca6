/*
 * Exception that carries an integer error code alongside the message and an optional inner
 * exception. The shorter constructors chain down, passing a null inner exception and code 0 when
 * these are not given.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web;
namespace rxo220u {
     class CodedException : System.Exception {
    /// <summary>
    /// Static helper that returns only ex.Message; it does not read any error code.
    /// </summary>
    public static string GetMessage(System.Exception ex) {
      return ex.Message;
    }
    private int errorCode = 0;
    public CodedException(System.Exception inner, int code, string message) : base(message, inner) {
      errorCode = code;
    }
    public CodedException(int code, string message) : this(null, code, message) {
    }
    public CodedException(string message) : this(0, message) {
    }
    public virtual int GetErrorCode() {
      return errorCode;
    }
    public virtual string GetMessageText() {
      return Message;
    }
}
}
