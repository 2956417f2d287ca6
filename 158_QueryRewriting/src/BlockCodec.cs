/*
 * Defines a block codec whose concrete subclasses supply the block logic. Extract and Finish wrap
 * a ByteSource or byte array in an index reader delegate, then hand it to Produce, or to
 * ProduceFinal for the last, possibly partial, chunk.
 */
using System;
namespace QueryRewriting
{
	internal abstract class BlockCodec
	{
		protected internal static byte[][] PaddingTable;
		public abstract int PaddedLength(int length);
		protected internal abstract byte[] Produce(Func<int, byte> reader, int length);
		protected internal abstract byte[] ProduceFinal(Func<int, byte> reader, int length);
		public abstract int BlockSize();
		public byte[] ExtractFromSource(ByteSource source, int length)
		{
			byte[] result = Produce((int index) => source.B(index), length);
			return result;
		}
		public byte[] ExtractFromArray(byte[] data, int length)
		{
			byte[] result = Produce(index => data[index], length);
			return result;
		}
		public virtual byte[] Finish(ByteSource source, int length)
		{
			byte[] result = ProduceFinal((int index) => source.B(index), length);
			return result;
		}
		public virtual byte[] Finish(byte[] data, int length)
		{
			byte[] result = ProduceFinal((int index) => data[index], length);
			return result;
		}
		protected BlockCodec()
		{
		}
		static BlockCodec()
		{
			// Entry n holds n copies of one byte value, from empty at index 0 up to three bytes at
			// index 3.
			PaddingTable = new byte[][] { new byte[0], new byte[] { 61 }, new byte[] { 61, 61 }, new byte[] { 61, 61, 61 } };
		}
	}
}
