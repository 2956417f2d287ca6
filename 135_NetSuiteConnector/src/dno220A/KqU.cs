/*
 * Declares delegate types nested in KqU, each taking a zs or to value as its first parameter; most
 * return int, tX and tt return nint, and tW returns nothing.
 */
using System;
using System.Text;
using Microsoft.VisualBasic.CompilerServices;

namespace dno220A
{
	internal partial class KqU
	{
		public delegate void tW(to p0);
		public delegate nint tX(zs p0, nint p1, string p2);
		public delegate int tY(to p0, int p1, ref long p2);
		public delegate int tZ(zs p0, int p1);
		public delegate int tc(to p0, int p1, int p2, int p3);
		public delegate int td(to p0, int p1);
		public delegate int tf(to p0);
		public delegate int th(to p0);
		/// <summary>
		/// Because p2 is ref, the target may replace the caller's array itself, not just fill the
		/// one passed in.
		/// </summary>
		public delegate int ti(zs p0, int p1, ref byte[] p2);
		public delegate int tj(zs p0, string p1, int p2, ref int p3);
		public delegate int tk(to p0, int p1, int p2, int p3, ref object p4);
		public delegate int tn(to p0, int p1);
		public delegate int tp(to p0, int p1);
		public delegate int tq(to p0, ref long p1);
		public delegate int tr(zs p0, string p1, int p2, StringBuilder p3);
		public delegate nint tt(zs p0, string p1);
		public delegate int tv(to p0, byte[] p1, int p2, long p3);
	}
}
