/*
 * Wraps a ByteSink as a writable stream: each write calls sink.k with false, and Close makes one
 * final zero-length call with true.
 */
namespace App.Interop
{
	internal sealed class SinkStream : StreamBase
	{
		private ByteSink sink;

		private bool closeSink = false;

		public SinkStream(ByteSink target, bool closeTarget)
		{
			sink = target;
			closeSink = closeTarget;
		}

		public override void WriteByte(int value)
		{
			Write(new byte[1]
			{
				(byte)value
			}, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			sink.k(buffer, offset, count, false);
		}

		public override void Close()
		{
			try
			{
				sink.k(SinkConstants.dtb, 0, 0, true);
			}
			catch (global::System.Exception cause)
			{
				throw new SinkException(cause);
			}
			finally
			{
				// Runs even if that final call throws, so sink.PN is still called whenever
				// closeSink is set.
				if (closeSink)
				{
					sink.PN();
				}
			}
		}
	}
}
