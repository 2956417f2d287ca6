/*
 * Passes each channel operation straight through to the inner object k. Send alone adds a step: it
 * first handles any pending nonzero U, then forwards the entry.
 */
namespace ConnectionProperties
{
	internal sealed class ForwardingStream : ForwardingBase, IChannel
	{
		public void SetLeaveOpen(bool b)
		{
			k.SetLeaveOpen(b);
		}

		public void SetAutoFlush(bool b)
		{
			k.SetAutoFlush(b);
		}

		public override void Close()
		{
			base.Close();
			k.Close();
		}

		public void Send(ZipEntry b)
		{
			// Zero in U means nothing is pending. A nonzero U goes to the releaser and tracker and
			// becomes k's position, then is cleared so later sends skip this block.
			bool f = U == 0L;
			if (!f)
			{
				ResourceReleaser.D(U);
				HandleTracker.y(U);
				k.SetPosition(U);
				k.o();
				U = 0L;
			}
			k.Send(b);
		}

		public void Write(byte[] b, int f, int g)
		{
			k.Write(b, f, g);
		}

		public void WriteByte(int b)
		{
			k.WriteByte(b);
		}

		public void SetTimeout(int b)
		{
			k.SetTimeout(b);
		}

		public void Flush()
		{
			k.Flush();
		}

		public void Reset()
		{
			k.Reset();
		}

		public void WriteText(string b)
		{
			k.WriteText(b);
		}

		public void SetPosition(long b)
		{
			k.SetPosition(b);
		}
	}
}
