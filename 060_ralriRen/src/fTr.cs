using System;
using System.Text;
using System.IO;

namespace ralriRen
{
	/// <summary>
	/// Represents an object that can encode and decode ASN1 values.
	/// </summary>
	internal sealed class fTr
	{
		// decode variables
		protected internal byte[] H = BJx.K;
		/// <summary>
		/// These fields hold the read position, the data limit, the last tag, the last length, the
		/// indefinite-length flag, the flag inherited from the parent, and the end-of-contents
		/// marker.
		/// </summary>
		protected internal int dcd = 0;
		private int markOffset = 0;
		private int markLimit = 0;
		protected internal int dcf = 0;
		protected internal int dcg = 0;
		protected internal int h = 0;
		protected internal bool j = false;
		protected internal bool W = false;
		protected internal bool dch = false;
		private int outerTag = 0;
		private BEP output = null;
		protected internal fTr O = null;

		protected internal Buu dck = null;
		protected internal Buu dcl = null;
		/// <summary>
		/// Once it becomes false through k(), it stays false for the rest of that encoder's life.
		/// </summary>
		internal bool dcm = true; // whether to use definite-length encoding, or indefinite
		internal bool dcn = false;
		internal int dco = 0;

		/// <summary>
		/// Creates an ASN1 decoder over an array of bytes, nested within a parent decoder.
		/// </summary>
		/// <param name="data">The input data.</param>
		/// <param name="tag">The tag of the enclosing object.</param>
		/// <param name="parent">The parent decoder.</param>
		internal fTr(byte[] data, int tag, fTr parent)
		{
			H = data;
			outerTag = tag;
			// Passes on whether the parent is indefinite-length, so the child knows its end comes
			// from a 00 00 marker and not from a length.
			W = parent.j;
			dcf = data.Length;
			O = parent;
		}

		/// <summary>
		/// Creates an ASN1 decoder over an array of bytes.
		/// </summary>
		/// <param name="data">The input data.</param>
		/// <param name="tag">The tag of the enclosing object.</param>
		internal fTr(byte[] data, int tag)
		{
			H = data;
			outerTag = tag;
			dcf = data.Length;
		}

		/// <summary>
		/// Constructs an fTr from an array of bytes.
		/// </summary>
		/// <param name="data">The ASN1 object in bytes.</param>
		internal fTr(byte[] data)
		{
			H = data;
			dcf = data.Length;
		}

		/// <summary>
		/// Creates an ASN1 decoder over streams, nested within a parent decoder.
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		/// <param name="outputStream">The output stream.</param>
		/// <param name="tag">The tag of the enclosing object.</param>
		/// <param name="parent">The parent decoder.</param>
		internal fTr(Buu inputStream, Buu outputStream, int tag, fTr parent)
		{
			dck = inputStream;
			outerTag = tag;
			W = parent.j;
			O = parent;
			dcl = outputStream;
			dcf = parent.dcf;
		}

		/// <summary>
		/// Returns the tag of the enclosing object.
		/// </summary>
		internal int x()
		{
			int result = outerTag;
			return result;
		}

		/// <summary>
		/// Returns the last ASN1 tag or id read from the input data.
		/// </summary>
		internal int k()
		{
			int result = dcg;
			return result;
		}

		/// <summary>
		/// Returns a value indicating whether this decoder reads from a stream.
		/// </summary>
		internal bool B()
		{
			bool result = dck != null;
			return result;
		}

		/// <summary>
		/// Returns a value indicating whether or not this fTrs contents are complete.
		/// </summary>
		internal bool c()
		{
			bool result = !n();
			return result;
		}

		/// <summary>
		/// Returns a value indicating whether more contents are available.
		/// </summary>
		protected internal bool n()
		{
			// This is a look-ahead: the position, length and tag are saved here and restored
			// below, whatever the result.
			int posStart = dcd;
			int lengthStart = h;
			int tagStart = dcg;
			bool result;

			try
			{
				if (dck != null || dcd < dcf)
				{
					QT(); // check it for validity...
					// An end-of-contents marker means there is no more content at this nesting
					// level.
					if (dch)
						result = false;
					else if (W)
						result = true;
					else if (dck == null)
						result = dcd + h - 1 < H.Length;
					else
						result = dcd + h - 1 < dcf;
					if (dck != null)
					{
						try
						{
							dck.bl(posStart - dcd);
						}
						catch (Exception ex)
						{
							throw new Boo(ex);
						}
					}
				}
				else
				{
					result = false;
				}
			}
			// catch EndOfStreamException...
			catch (Boo ex)
			{
				// Error 447, meaning no more data, is treated as "nothing more". Every other
				// decode error is thrown again.
				if (ex.q() == 447)
					result = false;
				else
					throw ex;
			}
			dcd = posStart;
			h = lengthStart;
			dcg = tagStart;
			return result;
		}


		/// <summary>
		/// Reads the next value and makes its contents the data of this decoder.
		/// </summary>
		internal void P()
		{
			QT(); // check it...
			// After this, the decoder holds only the contents of the value, starting at offset 0.
			if (dcd + h > H.Length)
				throw new Boo(447, "No more data.");
			byte[] result = new byte[h];
			BVM.h(H, dcd, result, 0, h);
			H = result;
			dcf = h;
			dcd = markOffset = markLimit = 0;
		}

		/// <summary>
		/// Encodes an object ID represnted as an int array into its string representation.
		/// </summary>
		/// <param name="c">The numeric object ID representation.</param>
		/// <returns>The object ID as a string.</returns>
		internal static string g(int[] c)
		{
			StringBuilder sb = new StringBuilder();
			int l = c.Length;
			for (int i = 0; i < l; i++)
			{
				// Masking with 0xffffffffL prints each part as unsigned. For example, -1 is
				// printed as 4294967295.
				sb.Append(0xffffffffL & c[i]);
				if (i < l - 1)
					sb.Append('.');
			}
			string result = sb.ToString();
			return result;
		}

		internal fTr A()
		{
			fTr result = new fTr(Qk(), dcg);
			return result;
		}

		internal int T()
		{
			QT();
			// Only lengths up to 4 bytes fit in an int.
			if (h > 4)
			{
				throw new Boo(446, "Error decoding.");
			}
			// Sign extension: a leading byte with the top bit set starts from -1. For example, FF
			// 7F decodes to -129.
			int value = (Qg() & 0x80) != 0 ? -1 : 0;
			for (int i = 0; i < h; ++i)
			{
				value = value << 8 | lx();
			}
			return value;
		}

		protected internal fTr d()
		{
			QT(); // fills out .dcg and .h...
			fTr t;
			if (dck == null)
			{
				t = new fTr(this.H, dcg, this);
			}
			else
			{
				t = new fTr(dck, dcl, dcg, this);
			}
			// The child starts at the current position. With a definite length, it is limited to
			// the end of this value.
			t.dcd = dcd;
			if (!j)
				t.dcf = dcd + h;
			return t;
		}

		protected internal void g()
		{
			if (!c())
				throw new Boo(446, "Error decoding.");

			// An indefinite-length parent has a 00 00 marker that has to be skipped past.
			if (W)
			{
				dcd = dcd + 2; // move past it...
				if (dck != null)
				{
					try
					{
						Qx();
						Qx();
					}
					catch (Exception ex)
					{
						throw new Boo(ex);
					}
				}
			}
			if (O != null)
			{
				//my parent's pos is gonna change because of this...
				O.dcd = dcd;
			}
		}

		protected internal int Qx()
		{
			try
			{
				return dck.Yt();
			}
			catch (Exception ex)
			{
				throw new Boo(ex);
			}
		}

		internal byte[] Qk()
		{
			QT();
			byte[] data;
			if (!j)
			{
				// When reading from a stream, the limit comes from dcf and not from the array
				// length.
				if (dcd + h > (dck == null ? H.Length : dcf))
					throw new Boo(447, "No more data.");
				data = new byte[h];
				if (dck != null)
				{
					for (int i = 0; i < h; ++i)
					{
						try
						{
							data[i] = (byte)Qx();
						}
						catch (Exception ex)
						{
							throw new Boo(ex);
						}
					}
				}
				else
				{
					BVM.h(H, dcd, data, 0, h);
				}
				dcd = dcd + h;
			}
			else
			{
				if ((dcg | 0x20) == 0)
				{
					throw new Boo(446, "Error decoding.");
				}
				// The position is moved back over the tag and length bytes so that d() can read
				// them again for the nested decoder.
				dcd = dcd - 2;
				if (dck != null)
				{
					try
					{
						dck.bl(-2);
					}
					catch (Exception ex)
					{
						throw new Boo(ex);
					}
				}
				fTr t = d();
				BoH a = new BoH();
				// Each piece is read until the end marker, and all pieces are appended to one
				// buffer.
				while (!t.c())
				{
					a.P(t.Qk());
				}
				t.g();
				data = a.k();
			}
			return data;
		}


		// in some implementations, the octet string includes the unused bits number as the first
		// byte...
		internal byte[] QB()
		{
			byte[] result, i;
			result = Qk();
			i = result;
			// An empty value, or an unused-bit count above 7, is rejected.
			if (h == 0 || i[0] > 7)
				throw new Boo(446, "Error decoding.");
			return result;
		}

		// decode an OID from the reader...
		internal string Qc()
		{
			string result = g(Qn());
			return result;
		}

		internal int[] Qn()
		{
			int t;
			// Slot 0 is left for the split of the first subidentifier into two parts.
			int l = 1; // set 1st id to 40*(1st id) + 2nd id
			int[] u = new int[255];
			QT();
			if (h == 0)
				throw new Boo(446, "Error decoding.");

			for (int r = h; r > 0; )
			{
				t = 0;
				int v;
				do
				{
					v = lx();
					// Stops before another 7-bit shift would overflow 32 bits.
					if ((t & 0xfe000000) != 0)
					{
						throw new Boo(446, "Error decoding: subidentifier too loong.");
					}
					// Base-128 digits, most significant first. For example, 86 48 decodes to 6*128
					// + 72 = 840.
					t = (t << 7) + (v & 0x7f);
					r--;
				}
				// a subidentifier ends with the first byte whose top bit is 0...
				while ((v & 0x80) != 0);
				if (l == 255)
				{
					throw new Boo(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
				}
				u[l++] = t;
			}
			int[] result;
			int[] o;
			o = new int[l];
			BVM.h(u, 0, o, 0, l);
			// The first subidentifier is split into two parts. For example, 42 gives the parts 1
			// and 2.
			t = o[1];
			o[0] = t / 40;
			o[1] = t % 40;
			result = o;
			return result;
		}

		internal void QP()
		{
			QT();
			if (h != 0)
			{
				throw new Boo(446, "Error decoding: malformed NULL.");
			}
		}

		internal int QA()
		{
			try
			{
				return Qg();
			}
			catch (Boo)
			{
				return -1;
			}
		}


		internal void QT()
		{
			dcg = lx();
			// High-tag-number form is not supported, so any tag with its low five bits set is
			// rejected.
			if ((dcg & 0x1f) == 0x1f)
			{
				throw new Boo(305, "Unsupported version.");
			}
			Qd();
		}

		internal void Qd()
		{
			int l = lx(); // read the length...
			// Tag 0 with length 0 is the end-of-contents marker, so no length is kept.
			dch = (dcg & ~0x20) == 0 && (l & ~0x20) == 0;
			if (dch)
				return;
			if ((l & 0x80) > 0)
			{
				l = (byte)(l & ~0x80);
				// A length byte of 0x80 means indefinite length, and h keeps its previous value.
				j = (l == 0); // this is a length indefinite BER-style encoding if true...
				if (j)
					return;
				// Long-form lengths are limited to 4 bytes. For example, 82 01 F4 gives a length
				// of 500.
				if (l > 4)
				{
					throw new Boo(446, "Error decoding.");
				}
				h = 0;
				for (int i = 0; i < l; ++i)
				{
					h = (h << 8) + lx();
				}
			}
			else
			{
				j = false;
				h = l;

			}

		}

		protected internal int Qg()
		{
			int t;

			if (dck != null)
			{
				// mark it...
				try
				{
					t = Qx() & 0xff;
					// Peeks by stepping the stream back one byte after the read.
					dck.bl(-1);
				}
				// the underlying stream doesnt support marking...
				catch (Exception)
				{
					// this wont always work...
					try
					{
						t = Qx() & 0xff;
					}
					catch (Exception)
					{
						throw new Boo(447, "No more data.");
					}
				}
				return t;
			}
			else
			{
				if (dcd < dcf)
				{
					return H[dcd] & 0xff;
				}
				else
				{
					throw new Boo(447, "No more data.");
				}
			}
		}

		internal int lx()
		{
			int t;
			if (dck != null)
			{
				// increment the position...
				try
				{
					// The position is counted even when reading a stream, so the offsets used by g
					// and Qk stay in step.
					dcd++;
					t = Qx() & 0xff;
				}
				// the underlying stream doesnt support marking, try a naive approach...
				catch (Exception)
				{
					// this wont always work...
					try
					{
						t = Qx() & 0xff;
					}
					catch (Exception)
					{
						throw new Boo(447, "No more data.");
					}
				}
				return t;
			}
			else
			{
				if (dcd < dcf)
				{
					return H[dcd++] & 0xff;
				}
				else
				{
					throw new Boo(447, "No more data.");
				}
			}
		}

		internal fTr()
		{
			output = new BEP();
		}

		/// <summary>
		/// Parses a dotted OID string into its numeric parts.
		/// </summary>
		/// <param name="rStr">The OID in dotted form.</param>
		/// <returns>The numeric parts.</returns>
		static internal int[] q(string rStr)
		{
			int[] metaString = new int[255];
			int mI = 0;
			int spos = 0;
			int argCt = 0;

			// Every run of digits becomes one part and any other characters are skipped. For
			// example, "1.2.840" gives {1, 2, 840}.
			while (argCt < rStr.Length) 
			{

				for (spos = argCt; spos < rStr.Length && !Char.IsDigit(rStr[spos]); spos++);   // skip to the next digit...

				for (argCt = spos; argCt < rStr.Length && Char.IsDigit(rStr[argCt]); argCt++);  // find the end of the number...

				if (spos != argCt) 
				{
					// Parsed as a long and then narrowed, so parts above int.MaxValue wrap to
					// negative numbers.
					metaString[mI++] = (int)long.Parse(BEM.M(rStr, spos, argCt));
				}
			}

			int[] result = new int[mI];
			Array.Copy(metaString, 0, result, 0, mI);

			return result;
		}

		internal void i(int klass)
		{
			outerTag = klass;
		}
		
		internal void k(byte[] octs, bool def, int lenLen, bool indef) 
		{
			try 
			{
				if (dcm) 
				{
					// Only the first call can clear the definite flag; once it is false, later
					// calls change nothing.
					dcm = def;
					dcn = indef;
				}
				output.bI(octs);
				dco += lenLen;
			} 
			catch (IOException ex) 
			{
				throw new Boo(ex);
			}
		}


		internal void s(int l) 
		{
			e(l, 2);
		}

		internal void lQ() 
		{
			f(5);
		}

		// for asn ObjectIDs... 
		// rStr should be in dotted form.
		internal void d(string rStr, int l)
		{
			g(q(rStr), l);
		}

		// this enables shorthand forms of OID assignment...
		internal void k(string rStr)
		{
			g(q(rStr), 6);
		}

		// sequence-set encoding only...
		internal void ll()
		{
			outerTag = 48;
		}

		// these methods make INTEGERs from input int vals...
		internal void e(int t, int l)
		{
			// Drops leading bytes that only repeat the sign bit. For example, 127 becomes 1 byte
			// 7F, and 128 becomes 2 bytes 00 80.
			uint mask = 0xff800000;
			int bytes = 4;
			// just done to compress the output...
			while (((t & mask) == 0 || (t & mask) == mask) && bytes > 1)
			{
				--bytes;
				t <<= 8;
			}
			try 
			{
				q(output, l, bytes);
			} 
			catch (IOException ex) 
			{
				throw new Boo(ex);
			}
			mask = 0xff000000;
			for (; bytes > 0; --bytes) 
			{
				output.bI((int)(((uint)t & mask) >> 24));
				t <<= 8;
			}
		}

		internal void n(byte[] octs, int l)
		{
			if (octs == null)
			{
				throw new Boo(445, "Error encoding.");
			}
			try 
			{
				q(output, l, octs.Length);
				output.bI(octs);
			} 
			catch (IOException ex) 
			{
				throw new Boo(ex);
			}
		}

		internal void f(byte[] bits, int l)
		{
			if (bits == null || bits.Length == 0 || bits[0] > 7)
			{
				throw new Boo(445, "Error encoding.");
			}
			n(bits, l);
		}


		internal void f(int l)
		{
			try 
			{
				q(output, l, 0);
			} 
			catch (IOException ex) 
			{
				throw new Boo(ex);
			}
		}

		private void g(int[] oid, int l)
		{
			int i = oid.Length;
			int j = 0;
			BEP bs = new BEP();

			if (i < 2) 
			{
				bs.bI(0);
				++j;
			}
			else 
			{
				// The first two parts share one byte. For example, 1.2 becomes 40*1 + 2 = 42.
				bs.bI(40 * (oid[0]) + oid[1]);
				j += 2;
			}

			for (;j < i; ++j) 
			{
				uint o2 = (uint)oid[j];
				int sen;
				if (o2 < 127) 
				{
					bs.bI((long)o2);
					continue;
				}
				uint obyt = 127;  
				sen = 0;
				// Finds the highest 7-bit group that has a bit set, and its bit position.
				for (uint o1 = 127, bitPos = 0; o1 != 0; o1 <<= 7, bitPos += 7) 
				{
					if ((o2 & o1) != 0) 
					{
						obyt = o1;
						sen = (int)bitPos;
					}
				}
				while (obyt != 127) 
				{
					// The topmost 32-bit group holds only 4 bits, so its mask is adjusted to the 4
					// bits that exist.
					if (obyt == 31457280) 
					{
						obyt = 266338304; 
					}

					// Every group except the last has bit 0x80 set to show that more follow. For
					// example, 840 becomes 86 48.
					bs.bI((long)(((o2 & obyt) >> sen) | 128));
					obyt >>= 7; 
					sen -= 7;
				}
				bs.bI((long)(o2 & obyt));
			}

			byte[] boid = bs.U();

			try 
			{
				q(output, l, boid.Length);
				output.bI(boid);
			} 
			catch (IOException ex) 
			{
				throw new Boo(ex);
			}
		}

		private static void q(Buu os, int l, int len)
		{
			os.bI(l);
			v(os, len);
		}		

		// the same as q(os, l, 0), with different indef encoding...
		private static void U(Buu os, int l)
		{
			os.bI(l);
			os.bI(128);
		}

		private static void v(Buu os, int len) 
		{
			// Short form goes up to 127. Above that comes 0x80 plus the byte count, then the
			// big-endian length. For example, 300 becomes 82 01 2C.
			if (len < 128)
			{
				os.bI(len);
			} 
			else 
			{
				int size = 0;
				for (int i = 0; i < 4; ++i) 
				{
					if ((len >> (8 * i)) != 0) 
					{
						size = i + 1;
					}
				}
				os.bI(size | 128);
				for (int i = size - 1; i >= 0; --i) 
				{
					os.bI((long)(((uint)len >> (8 * i)) & 0xFF));
				}
			}
		}

		internal bool lk()
		{
			bool result = dcm;
			return result;
		}

		internal int lW()
		{
			int result = dco;
			return result;
		}

		internal void n(bool status)
		{
			dcm = status;
		}

		internal bool lI()
		{
			bool result = dcn;
			return result;
		}

		internal byte[] lB()
		{
			byte[] result;

			// An outer tag of 0 gives the bare contents with no header around them.
			if (outerTag != 0)
			{
				BEP bs = new BEP();
				try 
				{
					// With a definite length, the header carries the exact length. Otherwise it is
					// tag 0x80, and there is a trailing 00 00 only when dcn is set.
					if (dcm) 
					{
						q(bs, outerTag, (int)output.B());
					} 
					else 
					{
						U(bs, outerTag);
						if (!dcn)
						{
							dco += 2;
						}
					}
					bs.bI(output.U());
					if (!dcm && dcn) 
					{
						bs.bI(new byte[2]);
					}

					result = bs.U();
				} 
				catch (IOException ex) 
				{
					throw new Boo(ex);
				}
			} 
			else 
			{
				result = output.U();
			}
			return result;
		}
	}
}
