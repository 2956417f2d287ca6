/*
 * Declares a static class whose one method always returns false, and a partial class holding
 * delegate signatures and three small structs. Nothing here runs logic beyond that constant: the
 * delegates only fix the parameter and return types that code assigned to them must match. Several
 * delegates take ref parameters, so a method bound to them can replace the caller's variable, not
 * just read it.
 */
using System;
using System.Data.Common;
using System.Text;
using cjo240E;

namespace cjo240E
{
	internal static class RNS
	{
		/// <summary>
		/// Takes no input and reads no state, so every call yields false.
		/// </summary>
		public static bool l()
		{
			return false;
		}
	}

	internal partial class RNo
	{
		/// <summary>
		/// These delegates take loosely typed object parameters, so any argument type compiles and
		/// type mismatches surface only inside the bound method.
		/// </summary>
		public delegate void FUk(object p0, long p1, int p2);
		public delegate int FUl(object p0, long p1, object p2, object p3);
		public delegate void FUm(object p0, int p1, string p2, string p3, string p4, string p5);
		public delegate int FUq(object p0, int p1, string p2, int p3, string p4);
		/// <summary>
		/// Because the string is passed by ref, the bound method can assign a new string that the
		/// caller then sees.
		/// </summary>
		public delegate void FUz(ref string p0);

		/// <summary>
		/// As a struct it is copied on assignment, so setting J or A on a copy leaves the original
		/// unchanged.
		/// </summary>
		public struct FoF
		{
			public FvX J;
			public FvX A;
		}

		public struct Fos
		{
			public int i;
			public FvD L;
		}

		/// <summary>
		/// A default instance has E false.
		/// </summary>
		public struct Foy
		{
			public Fvs y;
			public bool E;
		}

		public delegate int FsA(FHg p0);
		public delegate int FsB();
		public delegate int FsC(byte[] p0);
		public delegate FHg FsD(int p0);
		public delegate int FsF(object p0);
		public delegate int[] FsH(int p0);
		/// <summary>
		/// The byte array is passed by ref, so the bound method may swap in a different array, not
		/// only edit its elements.
		/// </summary>
		public delegate void FsI(ref byte[] p0);
		public delegate void FsP(FHg p0);
		public delegate void FsR(ref FRm p0);
		public delegate int FsT(object p0);
		public delegate void FsU();
		public delegate bool FsW(FHg p0);
		public delegate byte[] FsX(byte[] p0, int p1);
		public delegate int Fse();
		public delegate int Fsg(FRe p0, Fvz p1);
		public delegate int Fsj(int p0);
		public delegate int Fsk(FRe p0, ref FvX p1);
		public delegate bool Fsl(FHg p0);
		public delegate void Fsm(FHg p0);
		public delegate void Fsn(FHg p0);
		/// <summary>
		/// Takes and returns an FRm by value, so the result is a separate struct copy that callers
		/// must store to keep.
		/// </summary>
		public delegate FRm Fso(FRm p0);
		public delegate void Fsq(object p0);
		public delegate byte[] Fss(int p0);
		public delegate void Fsv(ref int[] p0);
		public delegate void Fsy(object p0);
		public delegate Foj Fsz(int p0, bool p1);

		public delegate int FyA(object p0);
		public delegate int FyB(FIU p0, int p1, ref string p2);
		public delegate int FyC(FIU p0, int p1);
		public delegate int FyD(FIU p0, string p1, long p2);
		public delegate int FyF(FIU p0, string p1, FHk p2, int p3, ref int p4);
		public delegate int FyH(FIU p0, string p1, int p2, StringBuilder p3);
		public delegate int FyI(FIU p0, int p1, string p2);
		public delegate int FyP(FIU p0, string p1, long p2);
		public delegate int FyR(FIU p0, IntPtr p1);
		public delegate int FyT(object p0, FoP p1);
		public delegate int FyU(FHk p0, int p1);
		public delegate void FyW(FIX p0);
		/// <summary>
		/// The ref byte array lets the bound method hand back a newly created buffer through the
		/// argument while also returning an int.
		/// </summary>
		public delegate int FyX(FIU p0, int p1, ref byte[] p2);
		public delegate int Fye(FIU p0, ref long p1);
		public delegate void Fyg(ref FUP p0);
		public delegate int Fyj(FIU p0, ref double p1);
		public delegate void Fyk(FUP p0, int p1, short p2);
		public delegate byte[] Fyl(FUP p0, byte[] p1, uint p2, int p3);
		public delegate void Fym(FoP p0);
		public delegate int Fyn(FIU p0, string p1, long p2);
		public delegate IntPtr Fyo(FIU p0, string p1);
		public delegate int Fyq(FIH p0, int p1, FRm[] p2, long p3);
		public delegate int Fys(FIU p0, string p1, int p2, ref int p3);
		public delegate IntPtr Fyv(FIU p0, IntPtr p1, string p2);
		public delegate int Fyy(FIU p0, string p1, int p2);
		/// <summary>
		/// Mixes a ref string with two other arguments, so the bound method can both return an int
		/// and replace the caller's string.
		/// </summary>
		public delegate int Fyz(FID p0, ref string p1, FHD p2);
	}
}
