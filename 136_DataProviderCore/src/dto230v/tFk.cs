/*
 * Declares plain data structs and delegate signatures nested in a partial class, plus a static
 * helper whose one method always returns false.
 */
namespace dto230v {
	internal partial class tFk {
		public struct oNf {
			public owT R;

			public owT W;
		}

		public struct oNs {
			public int K;

			public owb Y;
		}

		public struct ooq {
			public ooE f;

			public int g;

			public string P;
		}

		public delegate oNm zE(oND source, uint index, int count);

		public delegate void zI(object value);

		public delegate oND zJ(int size, bool flag);

		public delegate int zL(object value);

		public delegate bool zN(oNh item);

		public delegate void zV(oND source, uint index);

		public delegate int zf(oND source);

		/// <summary>
		/// Takes its argument by reference, so an implementation can replace the caller's variable.
		/// </summary>
		public delegate void zg(ref oND source);

		public delegate int zh(ohp handle, ohJ data);

		public delegate bool zo(oNh item);

		public delegate void zq(oND source, oNm entry, uint first, uint second);

		public delegate void zr(oND source, int value);

		public delegate void zs(oND source, oNm entry, bool flag);

		public delegate int zw(ohp handle, ref owT value);
	}

	internal static class tFF
	{
		/// <summary>
		/// Reads no input or state and returns a fixed false from a local, so every call gives the
		/// same result.
		/// </summary>
		public static bool L()
		{
			bool flag = false;
			return flag;
		}
	}
}
