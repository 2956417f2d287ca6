/*
 * Declares three delegate signatures and one struct of plain fields nested in XXH; none of it
 * holds logic.
 */
using oto200d;

namespace oto200d
{
	internal partial class XXH
	{
		public delegate int da(object p0, long p1, object p2, object p3);

		public struct bx
		{
			public int R;

			/// <summary>
			/// A copied bx still refers to the same array as the original.
			/// </summary>
			public byte[] W;

			public long h;

			public uint A;

			public uint P;

			public ushort B;

			public ushort j;

			public ushort U;

			public ushort K;
		}

		public delegate void qt(object p0, string p1, long p2);

		public delegate int fh(object p0);
	}
}
