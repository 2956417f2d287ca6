/*
 * Implements two interfaces with empty members and computes HMAC over a given hash algorithm with
 * a 64-byte block. The two-argument IgH.n builds a 64-byte key block, which the three-argument
 * IgH.n needs because it reads key[0..63] directly.
 */
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ue240u
{
  internal sealed class Igg : oo, oI
  {
    public void xQ(int a, string b)
    {
    }

    public void E(string a, int b, string c)
    {
    }

    public void xx(int a, string b)
    {
    }

    public void F(int a)
    {
    }

    public void xp(int a, string b)
    {
    }

    public void xu(string a, string b)
    {
    }

    public void l(int a, string b, string c)
    {
    }

    public void xd(string a, bool[] b)
    {
    }

    public void p(string a, string b, string c, string e, string f, bool g)
    {
    }

    /// <summary>
    /// Sets only f[0], so f needs at least one element; every other member here has an empty body.
    /// </summary>
    public void d(byte[] a, string b, string c, string e, bool[] f)
    {
      f[0] = true;
    }

    public void Z(string a)
    {
    }

    public void xQ(int a)
    {
    }

    public void N(string a, int b, string c)
    {
    }

    public void d(int a, long b, int c, byte[] e)
    {
    }
  }

  #region HMAC
  internal sealed class IgH
  {
    /// <summary>
    /// Computes H((K xor 0x5C) || H((K xor 0x36) || text)); a key shorter than 64 bytes makes the
    /// loops throw IndexOutOfRangeException.
    /// </summary>
    internal static byte[] n(System.Security.Cryptography.HashAlgorithm hashAlgorithm, byte[] key, byte[] text)
    {
      byte[] xor = new byte[64];

      for (int i = 0; i < 64; i++)
      {
        xor[i] = (byte)(key[i] ^ 0x36);
      }

      byte[] opad = new byte[64];

      for (int i = 0; i < 64; i++)
      {
        opad[i] = (byte)(key[i] ^ 0x5C);
      }

      byte[] first = new byte[64 + text.Length];
      IFD.q(xor, 0, first, 0, 64);
      IFD.q(text, 0, first, 64, text.Length);
      byte[] mid = hashAlgorithm.ComputeHash(first);
      byte[] last = new byte[64 + mid.Length];
      IFD.q(opad, 0, last, 0, 64);
      IFD.q(mid, 0, last, 64, mid.Length);
      byte[] resp = hashAlgorithm.ComputeHash(last);

      return resp;
    }

    internal static byte[] n(System.Security.Cryptography.HashAlgorithm hashAlgorithm, byte[] key)
    {
      // Keys over 64 bytes are hashed first.
      if (key.Length > 64)
      {
        key = hashAlgorithm.ComputeHash(key);
      }

      // Bytes past Math.Min(64, key.Length) keep their zero default, so a 20-byte key leaves bytes
      // 20 to 63 zero.
      byte[] resp = new byte[64];

      IFD.q(key, 0, resp, 0, Math.Min(64, key.Length));

      return resp;
    }
  }
  #endregion
}
