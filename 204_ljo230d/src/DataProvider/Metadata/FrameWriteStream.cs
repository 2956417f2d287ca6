/*
 * Adapts a FrameWriter to a stream: writes pass their bytes on with a false flag, and Close makes
 * one last call with a true flag.
 */
namespace DataProvider.Metadata
{
	internal sealed class FrameWriteStream :
		WriteStreamBase
	{
		private readonly FrameWriter writer;
		private readonly bool closeWriter = false;

		public FrameWriteStream(FrameWriter writer, bool closeWriter)
		{
			this.writer = writer;
			this.closeWriter = closeWriter;
		}

		public override void WriteByte(int value)
		{
			// The cast keeps only the low eight bits, so 300 is sent as 44.
			Write(new byte[]{ (byte)value}, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			writer.y(buffer, offset, count, false);
		}

		public override void Close()
		{
			try
			{
				// The last call carries no bytes; any exception it throws is rethrown wrapped in
				// EdiContext.
				writer.y(ClientBase.eff, 0, 0, true);
			}
			catch (System.Exception e)
			{
				throw new EdiContext(e);
			}
			finally
			{
				// This runs even when the last call fails.
				if (closeWriter)
				{
					writer.bS();
				}
			}
		}
	}
}
