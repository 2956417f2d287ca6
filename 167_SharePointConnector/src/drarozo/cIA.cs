/*
 * Declares, inside the partial class cIA, a set of delegate signatures and two plain data structs
 * that have no behaviour of their own. Nothing here runs. Callers pick a delegate type to hold any
 * method with a matching shape. Several shapes repeat under different names, so one method can fit
 * more than one of them. Delegates with ref parameters let the target replace the caller's
 * variable instead of only reading it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
namespace drarozo {
	internal partial class cIA {
		public delegate int Ly(cIA.AFt target, int first, int second, int third, ref object state);
		public delegate int[] ZA(int count);
		public delegate int ZE(byte[] buffer);
		public delegate byte[] ZF(int length);
		public delegate int ZG(cIA.Adu context, cIA.Amk node);
		public delegate int ZH();
		public delegate int ZI(cIA.AAN source);
		public delegate int ZJ();
		public delegate void ZL(cIA.AAN source, int value);
		public delegate int ZN(int value);
		public delegate void ZO(cIA.AFG item);
		public delegate bool ZS(cIA.AFG item);
		public delegate int ZX(cIA.AFG item);
		public delegate cIA.AAc ZZ(cIA.AAN source, uint hash, int mode);
		public delegate bool Zb(cIA.AFG item);
		public delegate void Zc(cIA.AFG item);
		/// <summary>
		/// Because the array is passed by ref, the target can swap in a whole new array, not just
		/// change elements of the one passed.
		/// </summary>
		public delegate void Zd(ref int[] values);
		public delegate cIA.AAN Zk(int count, bool flag);
		public delegate void Zm(ref byte[] buffer);
		public delegate byte[] Zp(byte[] buffer, int length);
		public delegate void Zq(object value);
		public delegate void Zr(ref cIA.Adb entry);
		public delegate int Zt(cIA.Adu context, ref cIA.Amp result);
		public delegate cIA.AFG Zu(int count);
		public delegate void Zv(cIA.AFG item);
		public delegate cIA.Adb Zw(cIA.Adb entry);
		public delegate int Zy(object value);

		public struct he {
			public cIA.Awu p;
			public string i;
		}

		public delegate void kG(object sender, cIA.Awu entry, int index, string text);
		/// <summary>
		/// Copying a kH struct copies its numeric fields, but both copies still share the single O
		/// array.
		/// </summary>
		public struct kH {
			public int r;
			public byte[] O;
			public long W;
			public uint mjg;
			public uint K;
			public ushort g;
			public ushort F;
			public ushort mjh;
			public ushort t;
		}

		public delegate void kI(object sender, int index, string text);
		public delegate void kL(ref object value);
		public delegate int kS(object sender, long position, object first, object second);
		public delegate void kZ(object sender, string text, long position);
		public delegate int kb(object sender, int value);
		public delegate void kk(ref string text);
		public delegate int kq(object sender, int index, string text, int code, string detail);
		public delegate void kt(object sender, long position, int count);
		public delegate void kv(object sender, int index, string first, string second, string third, string fourth);
		public delegate int ky(object sender);
	}
}
