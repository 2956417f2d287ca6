/*
 * Data buffer of a record batch. At construction it reads an offset and a length from the
 * descriptor at A, whose layout depends on the version in D, and adds that offset to the body
 * start to get dataStart. The indexed getters then read bytes, 16-, 32- and 64-bit values, floats,
 * doubles, chars and byte ranges relative to dataStart.
 */
using System;

namespace dbo230h
{
  internal class Ktx : KtE
  {
    private int dataStart;
    private long dataLength;

    public Ktx(int headerOffset, int dataOffset, byte[] buffer, int minorVersion) : base(headerOffset, buffer, minorVersion)
    {
      dataLength = v();
      // Example: a body start of 1000 and a descriptor offset of 64 give a dataStart of 1064.
      dataStart = dataOffset + (int)c();
    }

    public int X()
    {
      int rp = dataStart;
      return rp;
    }

    public long c()
    {
      long rp;

      // Versions 1 and 2 keep the offset at +8 and the length at +16, matching the 24-byte stride
      // Ktf uses for them. Later versions keep them at +0 and +8 with a 16-byte stride.
      if (D == 1 || D == 2)
      {
        rp = KCR.c(q, A + 8);
      }
      else
      {
        rp = KCR.c(q, A);
      }
      return rp;
    }

    public long v()
    {
      long rp;
      if (D == 1 || D == 2)
      {
        rp = KCR.c(q, A + 16);
      }
      else
      {
        rp = KCR.c(q, A + 8);
      }
      return rp;
    }

    public byte X(int index)
    {
      byte rp;
      if (index >= dataLength)
      {
        throw new Exception();
      }
      rp = q[dataStart + index];
      return rp;
    }

    public short c(int index)
    {
      short rp;
      // The check compares the byte position with dataLength, so index 3 of a 6-byte buffer throws
      // (3 * 2 = 6).
      if (index * 2 >= dataLength)
      {
        throw new Exception();
      }
      rp = (short)KCR.l(q, dataStart + index * 2);
      return rp;
    }

    public int v(int index)
    {
      int rp;
      if (index * 4 >= dataLength)
      {
        throw new Exception();
      }
      rp = KCR.T(q, dataStart + index * 4);
      return rp;
    }

    public long E(int index)
    {
      long rp;
      if (index * 8 >= dataLength)
      {
        throw new Exception();
      }
      rp = KCR.c(q, dataStart + index * 8);
      return rp;
    }

    public float O(int index)
    {
      float rp = BitConverter.ToSingle(q, dataStart + index * 4);
      return rp;
    }

    public double I(int index)
    {
      double rp = BitConverter.ToDouble(q, dataStart + index * 8);
      return rp;
    }

    public char k(int index)
    {
      // Reads the 16-bit value through c(index), so it has the same bounds check.
      char rp = (char)c(index);
      return rp;
    }

    public byte[] X(int index, int number)
    {
      byte[] temporary = new byte[number];
      // Here index is a byte offset from dataStart, not an element index.
      KhY.E(q, dataStart + index, temporary, 0, number);
      byte[] rp = temporary;
      return rp;
    }
  }

}
