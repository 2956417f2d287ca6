/*
 * Wraps the writable stream in g, passing most writes and settings straight through to it.
 */
namespace App.Connector.Metadata
{
	sealed class StreamForwarder : WrappingStreamBase, IWritableStream
	{
		public void SetPrimaryOption(bool enabled)
		{
			this.g.SetPrimaryOption(enabled);
		}

		public void SetSecondaryOption(bool enabled)
		{
			this.g.SetSecondaryOption(enabled);
		}

		public override void FinishStream()
		{
			// The base finishes before the wrapped stream g does.
			base.FinishStream();
			this.g.FinishStream();
		}

		public void SwitchTarget(StreamTarget target)
		{
			// A pending nonzero fpe is handed to h and fpn, written to g and followed by g.L()
			// before switching. It is then cleared so it is emitted only once.
			if (this.fpe != 0L)
			{
				this.h.c(this.fpe);
				this.fpn.k(this.fpe);
				this.g.WriteLongValue(this.fpe);
				this.g.L();
				this.fpe = 0L;
			}
			this.g.SwitchTarget(target);
		}

		public void WriteBytes(byte[] buffer, int offset, int count)
		{
			this.g.WriteBytes(buffer, offset, count);
		}

		public void WriteInt(int value)
		{
			this.g.WriteInt(value);
		}

		public void WriteLength(int length)
		{
			this.g.WriteLength(length);
		}

		public void FlushPending()
		{
			this.g.FlushPending();
		}

		public void CloseOutput()
		{
			this.g.CloseOutput();
		}

		public void WriteText(string text)
		{
			this.g.WriteText(text);
		}

		public void WriteLongValue(long value)
		{
			this.g.WriteLongValue(value);
		}
	}
}
