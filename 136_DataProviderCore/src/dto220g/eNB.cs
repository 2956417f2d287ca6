/*
 * Declares a callback delegate that takes an eNB.qf, plus small value structs that pair items of
 * other nested eNB types with an index, a flag, text, or a second item.
 */
using System;

namespace dto220g
{
	internal partial class eNB
	{
		public delegate void xs(eNB.qf value);

		public struct aam
		{
			public eNB.jB Kind;

			public int Index;

			public string Text;
		}

		public struct qB
		{
			public eNB.zN Item;

			public bool Flag;
		}

		public struct qN
		{
			public int Index;

			public eNB.zj Item;
		}

		public struct qc
		{
			public eNB.za First;

			public eNB.za Second;
		}

		/// <summary>
		/// A fixed-layout record: an id, a byte buffer, a 64-bit position, two 32-bit words and
		/// four 16-bit fields.
		/// </summary>
		public struct ms
		{
			public int Id;

			public byte[] Data;

			public long Position;

			public uint Low;

			public uint High;

			public ushort Flags;

			public ushort Kind;

			public ushort Version;

			public ushort Reserved;
		}

		public struct uy
		{
			public eNB.aas Item;

			public string Text;
		}
	}
}
