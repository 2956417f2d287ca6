/*
 * Keeps a byte total, a part count, a status, two offsets and nine text builders for a transfer,
 * with Reset run from the constructor and only GetTotalBytes readable. Clone uses MemberwiseClone,
 * so the numbers are copied but both objects share the same nine TextBuilder instances.
 */
namespace ConnectionProperties
{
	internal sealed class TransferState3 : System.ICloneable
	{
		private long totalBytes;

		private int partCount;

		private int status;

		private long startOffset;

		private long endOffset;

		private TextBuilder text1 = new TextBuilder();

		private TextBuilder text2 = new TextBuilder();

		private TextBuilder text3 = new TextBuilder();

		private TextBuilder text4 = new TextBuilder();

		private TextBuilder text5 = new TextBuilder();

		private TextBuilder text6 = new TextBuilder();

		private TextBuilder text7 = new TextBuilder();

		private TextBuilder text8 = new TextBuilder();

		private TextBuilder text9 = new TextBuilder();

		public TransferState3()
		{
			Reset();
		}

		/// <summary>
		/// Puts every number back to 0 and calls a() on all nine builders. Because clones share
		/// builders, calling this on a clone also affects the builders of the original.
		/// </summary>
		public void Reset()
		{
			totalBytes = 0L;
			partCount = 0;
			status = 0;
			startOffset = 0L;
			endOffset = 0L;
			text1.a();
			text2.a();
			text3.a();
			text4.a();
			text5.a();
			text6.a();
			text7.a();
			text8.a();
			text9.a();
		}

		public long GetTotalBytes()
		{
			long result = totalBytes;
			return result;
		}

		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}
	}
}
