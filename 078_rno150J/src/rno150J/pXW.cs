/*
 * Plain holder of many public fields. Numbers start at zero, strings and the pXp array start null,
 * two byte arrays are preset to lengths 4 and 6, and e starts null.
 */
using System;

namespace rno150J
{
	internal class pXW
	{
		public int a = 0;
		public byte j = 0;
		public byte[] l = new byte[4];
		public byte A = 0;
		public byte Y = 0;
		public long r = 0;
		public long C = 0;
		public long q = 0;
		public long U = 0;
		public long o = 0;
		public long h = 0;

		public String x = null;
		public String E = null;
		public String D = null;
		public byte i = 0;
		public String J = null;
		public String R = null;
		public pXp[] cni = null;
		public String S = null;
		public String cnj = null;
		public String c = null;
		public byte[] cnk = new byte[6];
		public byte[] e = null;
		public String K = null;
		public String cnl = null;
		public long V = 0;

		public pXW()
		{
		}
	}
}
