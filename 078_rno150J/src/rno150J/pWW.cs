using System;
using System.IO;


namespace rno150J
{
	internal sealed class pWW
	{
		
		private XOp cll;
		
		public pWW(byte[] byteArray)
		{
			cll = new XOp(byteArray);
		}
		
		public bool j()
		{
			return cll.hZ() > 0;
		}
		
		/// <summary>
		/// Length-encoded integer: a first byte below 251 is the value itself, 251 (NULL) gives -1,
		/// 252 adds 2 bytes, 253 adds 3 and 254 adds 8; any other first byte throws. For example
		/// FC 10 27 gives 10000.
		/// </summary>
		public long S()
		{
			int i = T();
			if (i < 251) {
				return i;
			}
			if (i == 251) {
				return -1;
			}
			if (i == 252) {
				return this.K();
			}
			if (i == 253) {
				return D();
			}
			if (i == 254) {
				return this.i();
			} else {
				this.N();
				return 0;
			}
		}
		
		public string p(int encoding)
		{
			long len = S();
			// A length longer than the remaining bytes throws before anything is read.
			if (len > cll.hZ()) {
				this.N();
			}
			if (len >= 0) {
				byte[] buffer = r((int) len);
				try {
					return XSe.K(buffer, encoding);
				} catch (Exception ex) {
					w(ex);
				}
			}
			return null;
		}

		/// <summary>
		/// Reads a null terminated string from the stream.
		/// </summary>
		/// <remarks>
		/// Per the MySQL Internals documentation (http://forge.mysql.com/wiki/MySQL_Internals_ClientServer_Protocol)
		/// strings are either:
		///		1. NULL terminated strings
		///		2. Fixed length strings padded with NUL bytes to make up their length.
		/// 
		/// Also, MySQL Doc's (http://dev.mysql.com/doc/refman/5.0/en/identifiers.html) say that
		/// utf8 characters only take up at most 3 bytes.  In UTF8MB4 (which isn't supported until later this year)
		/// is 4 bytes.  Newer MySQL server's can send back NUL terminating bytes in 2 situations:
		///		1. As part of the handshake when the server sends its version.  This should
		///			be ASCII so we won't use this method.
		///		2. After an error in message where this method is used.
		/// 
		/// </remarks>
		/// <returns></returns>

		public string S(int encoding)
		{
			XOX ms = new XOX();
			// The terminator is as wide as the encoding's byte count, so a multi-byte encoding
			// needs that many zeros in a row to end the string.
			int size = XSe.y(encoding).Length;
			while (true) {
				int c = T();
				if (c == 0) {
					bool terminator = true;
					for (int i = 1; i < size; i++) {
						int c2 = T();
						if (c2 != 0) {
							terminator = false;
							for (int z = 0; z < i; z++) {
								ms.BF(c);
							}
							c = c2;
							break;
						}
					}
					if (terminator) {
						break;
					}
				}
				ms.BF(c);
			}
			try {
				return XSe.K(ms.m(), encoding);
			} catch (Exception ex) {
				w(ex);
				return "";
			}
		}

		/// <summary>
		/// Reads the rest of the stream as a string.
		/// </summary>
		/// <returns></returns>
		
		public string y(int encoding)
		{
			XOX ms = new XOX();
			while (true) {
				int c = cll.BI();
				if (c == -1) {
					break;
				}
				ms.BF((byte) c);
			}
			try {
				return XSe.K(ms.m(), encoding);
			} catch (Exception ex) {
				w(ex);
				return "";
			}
		}
		
		public float A()
		{
			return BitConverter.ToSingle(r(4), 0);
		}
		
		public double G()
		{
			return BitConverter.ToDouble(r(8), 0);
		}
		
		/// <summary>
		/// End of stream throws an IOException instead of returning -1.
		/// </summary>
		public int T()
		{
			int i = cll.BI();
			if (i == -1) {
				this.N();
			}
			return i;
		}
		
		public int K()
		{
			int i = T();
			int i2 = T();
			// Values are little-endian: bytes 34 12 give 0x1234.
			int j = (i2 << 8 | i);
			return j;
		}
		
		public int D()
		{
			int i = T();
			int i2 = T();
			int i3 = T();
			int j = (i3 << 16 | i2 << 8 | i);
			return j;
		}
		
		public int m()
		{
			int i = T();
			int i2 = T();
			int i3 = T();
			int i4 = T();
			int j = (i4 << 24 | i3 << 16 | i2 << 8 | i);
			return j;
		}
		
		public long Q()
		{
			long i = T();
			long i2 = T();
			long i3 = T();
			long i4 = T();
			// The 4-byte read is done in long arithmetic, so the value stays unsigned in the range
			// 0 to 4294967295.
			long l = (i4 << 24 | i3 << 16 | i2 << 8 | i);
			return l;
		}
		
		public int j(int len)
		{
			int val = 0;
			int multiplier = 0;
			while (len-- > 0) {
				// Reads len bytes little-endian into an int; more than 4 bytes shift past its
				// width.
				val |= T() << (8 * multiplier++);
			}
			return val;
		}
		
		public long i()
		{
			long i = T();
			long i2 = T();
			long i3 = T();
			long i4 = T();
			long i5 = T();
			long i6 = T();
			long i7 = T();
			long i8 = T();
			long l = (i8 << 56 | i7 << 48 | i6 << 40 | i5 << 32 | i4 << 24 | i3 << 16 | i2 << 8 | i);
			return l;
		}
		
		public byte[] r(int len)
		{
			byte[] readBytes = new byte[len];
			cll.ax(readBytes, 0, len);
			return readBytes;
		}
		
		public byte[] H()
		{
			return r(cll.hZ());
		}

		/// <summary>
		/// 
		/// </summary>
		/// <exception cref="IOException"></exception>
		
		private void N()
		{
			w(null);
		}
		
		/// <summary>
		/// A null exception produces the generic message.
		/// </summary>
		private void w(Exception e)
		{
			if (e != null) {
				throw new IOException(e.Message);
			} else {
				throw new IOException(XSY.p("Cannot read bytes from the stream."));
			}
		}
	}
}
