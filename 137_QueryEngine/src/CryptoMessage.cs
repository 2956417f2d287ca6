/*
 * Serializes a message as Version, Data with a count prefix, Flags, then Extra and Tail, each with
 * a count prefix.
 */
using System;

namespace QueryEngine
{
	internal sealed class CryptoMessage
	{
		public byte[] Encode() {
			ByteWriter writer = new ByteWriter();
			writer.WriteUInt32(this.Version);
			// A null array is written as count 0 with no bytes, so null and empty encode the same
			// way.
			int num = ((this.Data == null) ? 0 : this.Data.Length);
			writer.WriteUInt32(num);
			if (num > 0)
			{
				writer.WriteBytes(this.Data);
			}
			writer.WriteUInt32(this.Flags);
			num = ((this.Extra == null) ? 0 : this.Extra.Length);
			writer.WriteUInt32(num);
			if (num > 0)
			{
				writer.WriteBytes(this.Extra);
			}
			num = ((this.Tail == null) ? 0 : this.Tail.Length);
			writer.WriteUInt32(num);
			if (num > 0)
			{
				writer.WriteBytes(this.Tail);
			}
			return writer.ToArray();
		}
		public byte[] Data;
		public byte[] Extra;
		public byte[] Tail;
		public int Version;
		public int Flags;
	}
}
