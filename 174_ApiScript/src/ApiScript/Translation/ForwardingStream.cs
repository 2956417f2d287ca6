/*
 * Passes each stream call on to the wrapped object x; only Attach and Shutdown do work of their
 * own.
 */
namespace ApiScript.Translation
{
	internal sealed partial class ForwardingStream : StreamBase, IForwardingTarget
	{
		public void SetBufferingEnabled(bool enabled)
		{
			this.x.SetBufferingEnabled(enabled);
		}

		public void SetAsyncMode(bool enabled)
		{
			this.x.SetAsyncMode(enabled);
		}

		public override void Shutdown()
		{
			// Base shutdown runs before the inner one.
			base.Shutdown();
			this.x.Shutdown();
		}

		public void Attach(Payload payload)
		{
			// A nonzero B is first passed to ResourceTracker, HandleRegistry and a seek on x, then
			// x.E runs and B is zeroed, so the next Attach skips this block before the payload is
			// handed on.
			bool noHandle = this.B == 0L;
			if (!noHandle)
			{
				ResourceTracker.n(this.B);
				HandleRegistry.t(this.B);
				this.x.SeekTo(this.B);
				this.x.E();
				this.B = 0L;
			}
			this.x.Attach(payload);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			this.x.Write(buffer, offset, count);
		}

		public void SetBufferSize(int size)
		{
			this.x.SetBufferSize(size);
		}

		public void SetCapacity(int capacity)
		{
			this.x.SetCapacity(capacity);
		}

		public void Flush()
		{
			this.x.Flush();
		}

		public void Close()
		{
			this.x.Close();
		}

		public void SetName(string name)
		{
			this.x.SetName(name);
		}

		public void SeekTo(long position)
		{
			this.x.SeekTo(position);
		}
	}
}
