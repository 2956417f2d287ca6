/*
 * Message decoders: each JbI subclass names its message kind in UX and decodes its payload in Oy,
 * which returns the payload unchanged. String fields are located with n and read with b.
 * Fixed-width numbers are read through JJG. Jox builds column descriptors, reusing cached ones
 * where it can. Joc reads parameter type ids. JoT decodes a row's fields later, using column
 * descriptors and formats that the caller passes in.
 */
using System;

namespace frp200W
{
	internal sealed class JoU : JbI
	{
		private string key;
		private string value;
		public override JbP UX()
		{
			JbP c = Jbx.K;
			return c;
		}
		/// <summary>
		/// The key ends at the first string boundary; a value is read only when more than one byte
		/// follows it, and otherwise it is empty.
		/// </summary>
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			int h = this.n(c, 0);
			this.key = b(c, 0, h - 1);
			int i;
			byte[] j;
			bool l = h >= c.Length - 1;
			if (!l)
			{
				i = h;
				h = this.n(c, i);
				this.value = b(c, i, h - i - 1);
			}
			else
			{
				this.value = "";
			}
			j = c;
			return j;
		}
		public string RS()
		{
			string c = this.key;
			return c;
		}
		public string RG()
		{
			string c = this.value;
			return c;
		}
	}
	internal sealed class JoP : JbI
	{
		private string status;
		public override JbP UX()
		{
			JbP c = Jbx.j;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			// Only the first byte is kept; b() maps "T" to Wv, "E" to lP and anything else to zp.
			this.status = b(c, 0, 1);
			byte[] i = c;
			return i;
		}
		public JxM b()
		{
			string c = this.status;
			JxM e;
			bool i = !PHE.c(c, "T");
			if (!i)
			{
				e = JxM.Wv;
			}
			else
			{
				i = !PHE.c(c, "E");
				if (!i)
				{
					e = JxM.lP;
				}
				else
				{
					e = JxM.zp;
				}
			}
			return e;
		}
		public override string ToString()
		{
			string c = base.ToString() + "(trans. status: " + this.status + ")";
			return c;
		}
	}
	internal sealed class JoJ : JbI
	{
		private string text;
		public override JbP UX()
		{
			JbP c = Jbx.I;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			int h = 0;
			int i = this.n(c, h);
			this.text = b(c, h, i - h - 1);
			byte[] j = c;
			return j;
		}
		public string I()
		{
			string c = this.text;
			return c;
		}
	}
	internal sealed class Jox : JbI
	{
		private UdJ[] columns;
		private short[] formats;
		public override JbP UX()
		{
			JbP c = Jbx.l;
			return c;
		}
		/// <summary>
		/// Each column holds a name string, a 4-byte table id, 2 skipped bytes, a 4-byte type id, a
		/// 2-byte size, a 4-byte modifier and 2 skipped bytes: 14 bytes after the table id.
		/// </summary>
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			int h = 0;
			int i = JJG.Y(c, h);
			h += 2;
			UdJ[] j = new UdJ[i];
			this.formats = new short[i];
			// Cached descriptors are used only when e.b().Ub() is false and e is a JcT but not a
			// JcS.
			bool l = !e.b().Ub() && (e is JcT && !(e is JcS));
			PUT<string, UdJ> m = l ? new PUT<string, UdJ>() : null;
			int q;
			int r;
			string u;
			long v;
			string z;
			string ar;
			string @as;
			string be;
			UdJ bg;
			string bh;
			long bj;
			short bm;
			int bp;
			string bq;
			int br;
			int bs;
			int bt;
			int bu;
			int bv;
			int bw;
			int bz;
			Uxx<string> ce;
			byte[] cg;
			try
			{
				for (q = 0; q < i; q++)
				{
					r = this.n(c, h);
					u = b(c, h, r - h - 1);
					h = r;
					v = JJG.t(c, h);
					h += 4;
					z = System.Convert.ToString(v);
					ar = "";
					@as = "";
					be = "";
					bg = null;
					// A blank or "0" table id means the column is built from the wire rather than
					// from the cache.
					bool ch = m == null || bV.yb(z) || z.Equals("0");
					if (!ch)
					{
						string cq = "[{0}][{1}]";
						string[] ci = new string[2];
						ci[0] = z;
						ci[1] = u;
						// The cache key combines table id and column name: table 16384 and column
						// id give "[16384][id]".
						bh = bV.vx(cq, ci);
						// When the key is missing, e.b().Y may fill the cache; if that also fails,
						// the descriptor is built from the wire.
						ch = !m.ContainsKey(bh) && !e.b().Y(z, u, m);
						if (!ch)
						{
							bg = m.p(bh);
						}
					}
					ch = !(bg == null);
					if (!ch)
					{
						h += 2;
						bj = JJG.t(c, h);
						h += 4;
						bm = JJG.Y(c, h);
						h += 2;
						bp = JJG.s(c, h);
						h += 4;
						h += 2;
						// The type name comes from Io for the type id, and JlI derives the
						// descriptor values from that name, the size and the modifier.
						bq = e.b().Io(System.Convert.ToString(bj));
						br = JlI.s(bq, bm, bp);
						bs = JlI.m(bq, bp);
						bt = JlI.n(bq, bp);
						bu = JlI.w(bq, br);
						bv = JlI.u(br, bu);
						bw = JlI.r(bs, bu, bv);
						bz = JlI.D(bt, bu);
						ce = new Uxx<string>();
						ce.Add("native type");
						ce.Add(bq);
						ce.Add("table OID");
						ce.Add(z);
						bg = new UdJ(q, ar, @as, be, be, u, u, bu, 0, bv, bw, bz, false, false, false, false, false, false, false, null, null, ce);
					}
					else
					{
						// The cached path skips the 14 unread type bytes and copies the cached
						// descriptor under this position and name.
						h += 14;
						bg = UdJ.l(q, bg.D(), bg.kR(), bg.u(), u, bg);
					}
					j[q] = bg;
				}
			}
			finally
			{
				// bP() runs even when decoding throws partway through.
				e.b().bP();
			}
			this.columns = j;
			cg = c;
			return cg;
		}
		public UdJ[] w()
		{
			UdJ[] c = this.columns;
			return c;
		}
		public short[] b()
		{
			short[] c = this.formats;
			return c;
		}
	}
	internal sealed class Jol : JbI
	{
		public override JbP UX()
		{
			JbP c = Jbx.s;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h = c;
			return h;
		}
	}
	internal sealed class Job : JbI
	{
		private string[] values = new string[]
		{
			"",
			""
		};
		public override JbP UX()
		{
			JbP c = Jbx.H;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			int h;
			byte[] i;
			// A leading zero byte means there is nothing to read, and values keeps its empty
			// strings.
			bool j = c[0] != 0;
			if (!j)
			{
				i = c;
			}
			else
			{
				this.values[0] = b(c, 0, 1);
				h = this.n(c, 0);
				// values[0] is the first byte as text, and values[1] runs from offset 1 with
				// length h-2, which leaves out that first byte and the byte before h; both are
				// handed to e.t().H.
				this.values[1] = b(c, 1, h - 2);
				e.t().H(this.values);
				i = c;
			}
			return i;
		}
		public string[] F()
		{
			string[] c = this.values;
			return c;
		}
	}
	internal sealed class Joo : JbI
	{
		private bool G;
		public Joo(bool c)
		{
			this.G = c;
		}
		public override JbP UX()
		{
			JbP c = Jbx.Q;
			return c;
		}
		/// <summary>
		/// Constructed with true, it rejects the message as an empty query.
		/// </summary>
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h;
			bool i = !this.G;
			if (!i)
			{
				throw new System.Exception("Query sentence is empty");
			}
			h = c;
			return h;
		}
	}
	internal sealed class Joc : JbI
	{
		private long[] parameterTypes;
		public override JbP UX()
		{
			JbP c = Jbx.V;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			int h = 0;
			// A 2-byte count is followed by one 4-byte type id each: a count of 2 covers 10 bytes.
			int i = JJG.Y(c, h);
			this.parameterTypes = new long[i];
			h += 2;
			for (int l = 0; l < i; l++)
			{
				long m = JJG.t(c, h);
				this.parameterTypes[l] = m;
				h += 4;
			}
			byte[] q = c;
			return q;
		}
		public long[] j()
		{
			long[] c = this.parameterTypes;
			return c;
		}
	}
	internal sealed class JoT : JbI
	{
		public override JbP UX()
		{
			JbP c = Jbx.c;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h = c;
			return h;
		}
		/// <summary>
		/// The stored payload holds a 2-byte field count, then a 4-byte length and the field bytes
		/// for each field. A length of -1 leaves the field null and skips nothing. A field beyond
		/// the lengths of e or h stays null, but its bytes are still skipped.
		/// </summary>
		public object[] b(System.Text.Encoding c, UHS[] e, short[] h)
		{
			byte[] i = this.t();
			int j = 0;
			int l = JJG.Y(i, j);
			object[] m = new object[l];
			j += 2;
			for (int q = 0; q < l; q++)
			{
				int num = JJG.s(i, j);
				j += 4;
				bool v = num == -1;
				if (!v)
				{
					v = (q < h.Length && q < e.Length);
					if (v)
					{
						m[q] = this.n(i, j, num, e[q].F(), h[q] != 0, c);
					}
					j += num;
				}
			}
			return m;
		}
		/// <summary>
		/// Binary fields are decoded by type code: 11 via JJG.s, 10 via JJG.Y, 12 via JJG.w, 15 and
		/// 8 as float and double after JJG.D on 4 or 8 bytes for little-endian hosts, 3 as a
		/// nonzero byte. Any other code gives null. Text fields are decoded with the given
		/// encoding.
		/// </summary>
		private object n(byte[] data, int offset, int length, int typeCode, bool isBinary, System.Text.Encoding encoding)
		{
			object result;
			if (isBinary)
			{
				switch (typeCode)
				{
					case 11:
						result = JJG.s(data, offset);
						break;
					case 10:
						result = JJG.Y(data, offset);
						break;
					case 12:
						result = JJG.w(data, offset);
						break;
					case 15:
						if (System.BitConverter.IsLittleEndian)
						{
							JJG.D(data, offset, 4);
						}
						result = System.BitConverter.ToSingle(data, offset);
						break;
					case 8:
						if (System.BitConverter.IsLittleEndian)
						{
							JJG.D(data, offset, 8);
						}
						result = System.BitConverter.ToDouble(data, offset);
						break;
					case 3:
						result = data[offset] != 0;
						break;
					default:
						result = null;
						break;
				}
			}
			else
			{
				result = encoding.GetString(data, offset, length);
			}
			return result;
		}
	}
	internal sealed class JoW : JbI
	{
		public override JbP UX()
		{
			JbP c = Jbx.r;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h = c;
			return h;
		}
	}
	internal sealed class JoQ : JbI
	{
		public override JbP UX()
		{
			JbP c = Jbx.U;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h = c;
			return h;
		}
	}
	internal sealed class Joa : JbI
	{
		public override JbP UX()
		{
			JbP c = Jbx.p;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h = c;
			return h;
		}
	}
	internal sealed class JoS : JbI
	{
		public override JbP UX()
		{
			JbP c = Jbx.W;
			return c;
		}
		protected internal override byte[] Oy(byte[] c, Jcx e)
		{
			byte[] h = c;
			return h;
		}
	}
	internal sealed class JoH : JbI
	{
		private int overallFormat;
		private int[] columnFormats;
		private int columnCount;
		public override JbP UX()
		{
			JbP c = Jbx.E;
			return c;
		}
		/// <summary>
		/// The first byte is the overall format and the next 2 bytes the column count; each column
		/// format is then read 2 bytes further on, so the first is at offset 3.
		/// </summary>
		protected internal override byte[] Oy(byte[] c, Jcx h)
		{
			int i = 0;
			this.overallFormat = (int)c[i];
			i++;
			this.columnCount = JJG.Y(c, i);
			this.columnFormats = new int[this.columnCount];
			for (int j = 0; j < this.columnCount; j++)
			{
				i += 2;
				this.columnFormats[j] = JJG.Y(c, i);
			}
			byte[] l = c;
			return l;
		}
	}
}
