/*
 * Declares delegate signatures and small value types nested in SvR. Every delegate except au takes
 * an SvR.tX as its first argument. The structs only group public fields and carry no behaviour of
 * their own.
 */
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace reo220Q
{
	internal partial class SvR
	{
		public delegate int au(object p0, int p1, string p2, int p3, string p4);

		/// <summary>
		/// The ref parameter lets a target replace the caller's SvR.tX in place.
		/// </summary>
		public delegate void hp(ref SvR.tX p0);

		public delegate void gs(SvR.tX p0, SvR.tn p1, uint p2, uint p3);

		public delegate SvR.tn jQ(SvR.tX p0, uint p1, int p2);

		public delegate void gy(SvR.tX p0, uint p1);

		public delegate void ji(SvR.tX p0, SvR.tn p1, bool p2);

		public delegate void gn(SvR.tX p0, int p1);

		public delegate int gp(SvR.tX p0);

		public struct tQ
		{
			public SvR.ZE j;

			public bool M;
		}

		public struct oa
		{
			public int e;

			public SvR.ZG fai;
		}

		public struct np
		{
			public SvR.ZP m;

			public SvR.ZP H;
		}

		public struct uR
		{
			public SvR.ui X;

			public int C;

			public string K;
		}
	}
}
