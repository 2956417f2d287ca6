namespace Compression
{
   /// <summary>
   /// Decodes quoted-printable data. Incomplete escape sequences at the end
   /// of the input are kept until more data arrives.
   /// </summary>
   internal sealed class QuotedPrintableDecoder
   {
      /// <summary>
      /// Holds the undecoded tail from the previous call, which may be an escape cut off by a chunk
      /// boundary.
      /// </summary>
      internal byte[] Pending = new byte[0];

      public QuotedPrintableDecoder() { }

      /// <summary>
      /// Decodes a number of bytes from a given offset of the input
      /// byte array, together with any bytes pending from the last call.
      /// </summary>
      /// <param name="input">The input byte array.</param>
      /// <param name="offset">The offset to start at in the input byte array.</param>
      /// <param name="count">The number of bytes to decode.</param>
      /// <returns>The decoded bytes.</returns>
      public byte[] Decode(byte[] input, int offset, int count)
      {
	 byte[] single = new byte[1];
	 byte[] data = new byte[Pending.Length + count];

	 ArrayCopier.m(Pending, 0, data, 0, Pending.Length);
	 ArrayCopier.m(input, offset, data, Pending.Length, count);

	 ResultBuffer output = new ResultBuffer();
	 int ch, pos = 0;
	 byte[] hex = new byte[2];

	 while ( pos < data.Length )
	 {
	    int next = pos;
	    ch = data[next++];

	    if ( ch == 0x3d )
	    {
	       // A lone '=' at the end is left pending rather than rejected.
	       if ( next >= data.Length ) 
		  break;    // incomplete sequence, wait for more data

	       int first = data[next++];
	       if ( first == 0x3d )
	       {
		  // A soft break inside an escape needs three more bytes (CR, LF, one hex digit). When
		  // they have not arrived, the sequence waits for more data.
		  if ( next + 2 >= data.Length )
		     break;
		  if ( data[next++] == 0x0d && data[next++] == 0x0a )  // line break 
		     first = data[next++];
		  else
		     throw new PgpException(1, "Protocol error.");
	       }

	       hex[0] = (byte) first;
	       if ( next >= data.Length )
		  break;
	       hex[1] = data[next++];

	       // "=" followed by CRLF is a soft line break and produces no output.
	       if ( hex[0] == 0x0D && hex[1] == 0x0A )
	       {
		  pos = next;
		  continue;
	       }
	       else if ( (   (hex[0] >= 0x30   &&  hex[0] <= 0x39)   ||
		     (hex[0] >= 0x41   &&  hex[0] <= 0x46)   ||
		     (hex[0] >= 0x61   &&  hex[0] <= 0x66)  )
		     &&
		     (   (hex[1] >= 0x30   &&  hex[1] <= 0x39)   ||
		     (hex[1] >= 0x41   &&  hex[1] <= 0x46)   ||
		     (hex[1] >= 0x61   &&  hex[1] <= 0x66)  ) )
	       {
		  // Maps '0'-'9', 'A'-'F' and 'a'-'f' to nibbles, so "3D" becomes 0x3D.
		  int value = (byte) ((((hex[0]-(hex[0] > 0x60 ? 0x57 : hex[0] > 0x40 ? 0x37 : 0x30))<<4) & 0xf0));

		  value |= (byte)
		     (hex[1]-(hex[1]>0x60?0x57:hex[1]>0x40?0x37:0x30) & 0x0f);

		  single[0] = (byte) (value & 0xff);
		  output.G(single, 0, 1);
	       }
	       else 
		  throw new PgpException(1, "Protocol error.");
	    }
	    else
	       output.r(ch);

	    pos = next;
	 }

	 // Because pos stopped at the start of the unfinished sequence, it is kept whole for the next
	 // call.
	 Pending = ArrayUtilities.Q(data, pos, data.Length - pos);

	 byte[] result = output.G();
	 return result;
      }
   }
}
