/*
 * Declares delegate signatures and two plain data structs nested in emC; none of these members
 * holds state or runs logic.
 */
using System;

namespace rcp240Y
{
	internal partial class emC
	{
		/// <summary>
		/// The array is passed by ref, so a handler may swap in a different array for the caller,
		/// not only edit bytes.
		/// </summary>
		public delegate void BufferHandler(ref byte[] p0);

		public delegate emC.OfT ValueTransform(emC.OfT p0);

		public delegate void NotificationHandler(object p0, int p1, string p2, string p3, string p4, string p5);

		public struct NamedEntry
		{
			public emC.OMQ Kind;

			public string Text;
		}

		public delegate int StatusCallback(object p0, int p1);

		public struct RecordHeader
		{
			public int Number;

			public byte[] Buffer;

			public long Position;

			public uint FirstSize;

			public uint SecondSize;

			public ushort FirstTag;

			public ushort SecondTag;

			public ushort ThirdTag;

			public ushort FourthTag;
		}
	}
}
