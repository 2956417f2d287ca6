using System;

namespace QueryRewriting
{
	/// <summary>
	/// A frame with a version, flags and three length-prefixed blocks.
	/// </summary>
	internal sealed class PayloadFrame
	{
		public int Version = 0;

		public int Flags = 0;

		public byte[] FirstBlock;

		public byte[] SecondBlock;

		public byte[] ThirdBlock;

		/// <summary>
		/// Serializes the frame.
		/// </summary>
		/// <returns>The encoded value.</returns>
		public byte[] Serialize()
		{
			ByteWriter writer = new ByteWriter();
			// Field order is fixed: version, first block, flags, second block, third block. A
			// reader must follow this order exactly.
			writer.CI(this.Version);
			// Each block is length-prefixed; a null block writes length 0 and no bytes.
			int num = ((this.FirstBlock != null) ? this.FirstBlock.Length : 0);
			writer.CI(num);
			if (num > 0)
			{
				writer.b(this.FirstBlock);
			}
			writer.CI(this.Flags);
			int num2 = ((this.SecondBlock != null) ? this.SecondBlock.Length : 0);
			writer.CI(num2);
			if (num2 > 0)
			{
				writer.b(this.SecondBlock);
			}
			int num3 = ((this.ThirdBlock != null) ? this.ThirdBlock.Length : 0);
			writer.CI(num3);
			if (num3 > 0)
			{
				writer.b(this.ThirdBlock);
			}
			var result = writer.J();
			return result;
		}
	}
}
