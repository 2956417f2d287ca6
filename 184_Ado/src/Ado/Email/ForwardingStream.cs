/*
 * Wraps an inner stream and passes its buffering, write, read, label and handle calls straight
 * through; only Close and SetSource do extra work.
 */
namespace Ado.Email
{
	internal sealed class ForwardingStream : StreamBase, IBufferedStream
	{
		public void SetBuffered(bool buffered)
		{
			inner.SetBuffered(buffered);
		}

		public void SetAsync(bool async)
		{
			inner.SetAsync(async);
		}

		public override void Close()
		{
			base.Close();
			// One Close call shuts both this stream and the inner stream, with the inner one
			// closed after the base.
			inner.Close();
		}

		public void SetSource(DataSource source)
		{
			// A nonzero handle is unregistered, released and then set to zero, so a repeat call
			// skips this block.
			bool flag = sourceHandle != 0;
			if (flag)
			{
				HandleRegistry.Unregister(sourceHandle);
				handles.Remove(sourceHandle);
				inner.ReleaseHandle(sourceHandle);
				inner.Reset();
				sourceHandle = 0L;
			}
			inner.SetSource(source);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			inner.Write(buffer, offset, count);
		}

		public void WriteByte(int value)
		{
			inner.WriteByte(value);
		}

		public void SetCapacity(int capacity)
		{
			inner.SetCapacity(capacity);
		}

		public void BeginRead()
		{
			inner.BeginRead();
		}

		public void EndRead()
		{
			inner.EndRead();
		}

		public void SetLabel(string label)
		{
			inner.SetLabel(label);
		}

		public void ReleaseHandle(long handle)
		{
			inner.ReleaseHandle(handle);
		}
	}
}
