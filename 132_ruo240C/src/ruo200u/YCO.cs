/*
 * Declares delegate types nested in the partial class YCO, giving named signatures for callbacks;
 * nothing here invokes them or holds state. Most take one of YCO's nested types as the first
 * argument and return an int, and several hand data back through ref parameters as well as, or
 * instead of, a return value.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security.Principal;
using System.Transactions;

namespace ruo200u
{
	internal partial class YCO
	{
		public delegate int mI(YCO.KX p0, int p1);

		public delegate void mJ(YCO.Kd p0);

		public delegate int[] mK(int p0);

		public delegate void mL(YCO.fx p0);

		/// <summary>
		/// Because p0 is passed by ref, a target can assign a new value to the caller's variable
		/// rather than only read it.
		/// </summary>
		public delegate void mN(ref YCO.Sd p0);

		public delegate int mO(YCO.KX p0, ref double p1);

		public delegate void mP(YCO.Sd p0, int p1, short p2);

		public delegate int mR(YCO.KX p0, IntPtr p1);

		public delegate int mS(YCO.CU p0, ref string p1, YCO.ck p2);

		public delegate byte[] mT(YCO.Sd p0, byte[] p1, uint p2, int p3);

		public delegate int mU(YCO.KX p0, string p1, long p2);

		public delegate int mW(YCO.KX p0, int p1, ref byte[] p2);

		public delegate void mX();

		public delegate void mZ(ref int[] p0);

		public delegate void ma(object p0);

		public delegate int mb(YCO.fp p0, int p1, YCO.ZJ[] p2, long p3);

		public delegate int md(YCO.KX p0, string p1, long p2);

		public delegate int mh(YCO.KX p0, int p1, ref string p2);

		public delegate int mm(object p0);

		public delegate int mq(YCO.KX p0, string p1, long p2);

		public delegate int mv(object p0);

		public delegate int my(object p0, YCO.Kd p1);
	}
}
