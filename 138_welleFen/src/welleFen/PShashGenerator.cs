using System;
using System.Security.Cryptography;

namespace welleFen
{
  /// <summary>
  /// Compute a pseudo-random stream of bytes from a key, a label and a nonce.
  /// </summary>
  internal sealed class PShashGenerator
  {

    //*************************************************************************
    //*  PShashGenerator
    /// <summary>
    /// Creates the generator.
    /// </summary>
    /// <param name="key_src">The key.</param>
    /// <param name="label_src">The label.</param>
    /// <param name="nonce_src">The nonce.</param>
    //*************************************************************************
    internal PShashGenerator(byte[] key_src, byte[] label_src, byte[] nonce_src)
    {
      m__key = key_src;
      m__a = new byte[label_src.Length + nonce_src.Length];
      Cil.C(label_src, 0, m__a, 0, label_src.Length);
      Cil.C(nonce_src, 0, m__a, label_src.Length, nonce_src.Length);
      m__A = m__a;
      m__p = new byte[0];
      m__nIndex_P = 0;
      m__nByte = 0;
      m__scratch = new byte[20 + m__a.Length];
    }

    //*************************************************************************
    //*  compute_byte
    /// <summary>
    /// Returns the next byte of the stream.
    /// </summary>
    /// <returns>The next byte.</returns>
    //*************************************************************************
    private byte compute_byte()
    {
      byte b__read_byte = 0;

      if (m__nIndex_P >= m__p.Length)
      {

        // Compute A(i) = HMAC(key, A(i-1))

        try
        {
          m__A = Com.M(m__A, m__key);
          Cil.C(m__A, 0, m__scratch, 0, m__A.Length);
          Cil.C(m__a, 0, m__scratch, m__A.Length, m__a.Length);

          // Now, determine the next block P(i) = HMAC(key, A(i) + seed)
          m__p = Com.M(m__scratch, m__key);

          // Restart the indexing into P(i)
          m__nIndex_P = 0;
        }
        catch (System.Exception)
        {
          throw CGG.g("CRM2011ServiceHandlerException", "The keyed hash could not be computed.", new System.Object[] { });
        }

      }
      m__nByte++;

      b__read_byte = m__p[m__nIndex_P++];

      return b__read_byte;
    }

    //*************************************************************************
    //*  computePShash
    /// <summary>
    /// Returns a part of the stream.
    /// </summary>
    /// <param name="key_len">The length in bits.</param>
    /// <param name="start">The byte offset to start at.</param>
    /// <returns>The bytes of the stream.</returns>
    //*************************************************************************
    public byte[] computePShash(System.Int32 key_len, System.Int32 start)
    {
      while (m__nByte < start)
        compute_byte();
      System.Int32 len = key_len / 8; // bit to number of bytes
      byte[] retbuf = new byte[len];
      for (System.Int32 i = 0; i < len; i++)
      {
        retbuf[i] = compute_byte();
      }
      return retbuf;
    }


    private byte[] m__A;
    private byte[] m__key;
    private byte[] m__a;
    private byte[] m__p;
    private System.Int32 m__nIndex_P;
    private byte[] m__scratch;
    private System.Int32 m__nByte = 0;
  }

}
