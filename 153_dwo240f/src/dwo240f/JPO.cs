/*
 * Holds static helpers shared by the file operations: reading an exception's message, throwing an
 * RSBException with a null code, and passing a string through an encoding and back.
 */
using System;
namespace dwo240f {
  #region JPO
  /// <summary>
  /// Contains general use methods.
  /// </summary>
  internal sealed class JPO {
    static public String j(Exception e) {
      String m = e.Message;
      return m;
    }

    static public String i() {
      String n = Af.gf().DI("s");
      return n;
    }

    static public void n(String m) {
      throw new MelmeTro.RSBException(null, m);
    }

    /// <summary>
    /// An RSBException is rethrown unchanged, so a message already raised through n is not replaced
    /// by m.
    /// </summary>
    static public void i(Exception e, String m) {
      if (e is MelmeTro.RSBException)
        throw (MelmeTro.RSBException)e;
      throw new MelmeTro.RSBException(null, m);
    }

    /// <summary>
    /// Encodes s and decodes the bytes with the same encoding; characters the encoding cannot
    /// represent may come back replaced.
    /// </summary>
    static public String j(String s, String encoding) {
      System.Text.Encoding e = System.Text.Encoding.GetEncoding(encoding);
      byte[] bytes = e.GetBytes(s);
      String r = G(bytes, encoding);
      return r;
    }

    static public String G(byte[] bytes, String encoding) {
      System.Text.Encoding e = System.Text.Encoding.GetEncoding(encoding);
      String s = e.GetString(bytes);
      return s;
    }
  }
  #endregion
}
