/*
 * Computes a 128-bit non-cryptographic hash over data fed in pieces and returns it as two decimal
 * numbers joined together. Strings passed to E go to an nM encoder built with this object, and raw
 * bytes arrive through q or N. Each N call mixes whole 16-byte blocks into two 64-bit halves and
 * then mixes its own tail. p() flushes the encoder, folds in the total length and mixes the halves
 * into the final text.
 */
using System;

namespace dxo220r
{
  class DBX : rC
  {
    public DBX()
    {
	    this.encoder = new nM("utf-8", this);
	    this.h1 = DBX.Seed & 0xffffffffUL;
	    this.h2 = DBX.Seed & 0xffffffffUL;
    }

    public void E(string str)
    {
	    this.encoder.K(str);
    	
    }

    public void N(byte[] bufdata, int offset, int length)
    {
	  // Each 16-byte block is read as two 64-bit words through BitConverter, so byte order follows
	  // the platform.
	  ulong k1 = 0x87c37b91114253d5L;
	  ulong k2 = 0x4cf5ad432745937fL;

	  ulong x, y;
	  x = y = 0L;
	  // Masking the length rounds it down to a multiple of 16. With offset 0 and length 37, the
	  // loop covers bytes 0-31 and the switch handles the 5-byte tail.
	  int modlength = offset + (int)(length & 0xfffffff0L);
	  for(int i = offset; i < modlength; i += 16)
	  {
		  x = DBX.v(bufdata, i);
		  y = DBX.v(bufdata, i + 8);
		  x *= k1;
		  x = (x << 31) | (x >> 33);
		  x *= k2;
		  this.h1 ^= x;
		  this.h1 = ((this.h1 << 27) | (this.h1 >> 37));
		  this.h1 += this.h2;
		  this.h1 = this.h1 * 5 + 0x52dce729;
		  y *= k2;
		  y = (y << 33) | (y >> 31);
		  y *= k1;
		  this.h2 ^= y;
		  this.h2 = (this.h2 << 31) | (this.h2 >> 33);
		  this.h2 += this.h1;
		  this.h2 = this.h2 * 5 + 0x38495ab5;
	  }
	
	  y = x = 0L;
	  // The cases fall through from the tail size downward. Tail bytes 8-14 build y and feed h2,
	  // and bytes 0-7 build x and feed h1; with a 5-byte tail only cases 5 to 1 run.
	  switch (length & 15) {
	  case 15:
		  y = ((ulong)(bufdata[modlength + 14] & 0xff)) << 48;
		  goto case 14;
	  case 14:
		  y |= ((ulong)(bufdata[modlength + 13] & 0xff)) << 40;
		  goto case 13;
	  case 13:
		  y |= ((ulong)(bufdata[modlength + 12] & 0xff)) << 32;
		  goto case 12;
	  case 12:
		  y |= ((ulong)(bufdata[modlength + 11] & 0xff)) << 24;
		  goto case 11;
	  case 11:
		  y |= ((ulong)(bufdata[modlength + 10] & 0xff)) << 16;
		  goto case 10;
	  case 10:
		  y |= ((ulong)(bufdata[modlength + 9] & 0xff)) << 8;
		  goto case 9;
	  case 9:
		  y |= (ulong)(bufdata[modlength + 8] & 0xff);
		  y *= k2;
		  y = (y << 33) | (y >> 31);
		  y *= k1;
		  this.h2 ^= y;
		  goto case 8;
	  case 8:
		  x = ((ulong)bufdata[modlength + 7]) << 56;
		  goto case 7;
	  case 7:
		  x |= ((ulong)(bufdata[modlength + 6] & 0xff)) << 48;
		  goto case 6;
	  case 6:
		  x |= ((ulong)(bufdata[modlength + 5] & 0xff)) << 40;
		  goto case 5;
	  case 5:
		  x |= ((ulong)(bufdata[modlength + 4] & 0xff)) << 32;
		  goto case 4;
	  case 4:
		  x |= ((ulong)(bufdata[modlength + 3] & 0xff)) << 24;
		  goto case 3;
	  case 3:
		  x |= ((ulong)(bufdata[modlength + 2] & 0xff)) << 16;
		  goto case 2;
	  case 2:
		  x |= ((ulong)(bufdata[modlength + 1] & 0xff)) << 8;
		  goto case 1;
	  case 1:
		  x |= (ulong)(bufdata[modlength] & 0xff);
		  x *= k1;
		  x = (x << 31) | (x >> 33);
		  x *= k2;
		  this.h1 ^= x;
		  break;
	  }
      // Only totalLength carries across calls, and each call mixes its own tail, so the same bytes
      // fed in different chunk sizes can give different results.
      this.totalLength += length;      

    }

    public string p()
    {
        this.encoder.M();
        
	    // The length is folded in before the final mixing, so inputs of different lengths diverge
	    // even when their mixed blocks match.
	    this.h1 ^= (ulong)this.totalLength;
        this.h2 ^= (ulong)this.totalLength;
        this.h1 += this.h2;
        this.h2 += this.h1;

	    this.h1 = DBX.Mix(this.h1);
        this.h2 = DBX.Mix(this.h2);

	    this.h1 += this.h2;
	    this.h2 += this.h1;

        // Both halves are printed as unsigned decimals with no separator, so the length of the
        // string varies with the values.
        string s = this.h1.ToString() + this.h2.ToString();
        
        return s;
    
    }

    private static ulong Mix(ulong value)
    {
        value ^= value >> 33;
        value *= 0xff51afd7ed558ccdL;
        value ^= value >> 33;
        value *= 0xc4ceb9fe1a85ec53L;
        value ^= value >> 33;
        ulong result = value;
        return result;
    }

    private ulong h1;

    private ulong h2;

    private int totalLength;

    private static ulong Seed = 3782874213L;

    private nM encoder;

    public static ulong v(byte[] data, int offset)
    {

        ulong result = BitConverter.ToUInt64(data, offset);

        return result;
    }

    private byte[] buffer = new byte[8];

    public void q(byte[] data, int offset, int length)
    {
        this.N(data, offset, length);
    }

  }
}
