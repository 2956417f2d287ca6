/*
 * Forwards bool, flag, int, long, code, text, byte and frame writes, plus reset, seal and flush,
 * to the inner writer h. Before a frame is written, a pending nonzero kwo value is first emitted
 * ahead of it.
 */
using NetSuiteConnector;

namespace NetSuiteConnector
{
	internal sealed partial class BufferedStreamWrapper : StreamBase, IBufferedStream
	{
		public void WriteBool(bool value)
		{
			this.h.WriteBool(value);
		}

		public void WriteFlag(bool value)
		{
			this.h.WriteFlag(value);
		}

		public override void Flush()
		{
			base.Flush();
			this.h.Flush();
		}

		public void WriteFrame(IWriteFrame frame)
		{
			// A nonzero kwo goes to base.h and kww, is written as a long and followed by h.d(). It
			// is then reset to zero, so the next frame does not repeat it. For example, kwo = 5 is
			// emitted once before this frame.
			bool flag = this.kwo != 0L;
			if (flag)
			{
				base.h.C(this.kwo);
				this.kww.J(this.kwo);
				this.h.WriteLong(this.kwo);
				this.h.d();
				this.kwo = 0L;
			}
			this.h.WriteFrame(frame);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			this.h.Write(buffer, offset, count);
		}

		public void WriteInt(int value)
		{
			this.h.WriteInt(value);
		}

		public void WriteCode(int code)
		{
			this.h.WriteCode(code);
		}

		public void Reset()
		{
			this.h.Reset();
		}

		public void Seal()
		{
			this.h.Seal();
		}

		public void WriteText(string text)
		{
			this.h.WriteText(text);
		}

		public void WriteLong(long value)
		{
			this.h.WriteLong(value);
		}
	}
}
