/*
 * Implements a packet channel by passing each call straight to s, except Send, which first settles
 * a nonzero value held in mij before sending.
 */
namespace App.Hcm
{
	internal sealed class DelegatingChannel : ChannelBase, IPacketChannel
	{
		public void SetEnabled(bool enabled)
		{
			s.SetEnabled(enabled);
		}

		public void SetVerbose(bool verbose)
		{
			s.SetVerbose(verbose);
		}

		public override void Reset()
		{
			base.Reset();
			s.Reset();
		}

		public void Send(Packet packet)
		{
			// A nonzero mij goes to mii.O, F.f and s.Advance, then s.U runs and mij is reset to
			// zero, so later sends skip this step until mij is set again.
			bool noPending = mij == 0L;
			if (!noPending)
			{
				mii.O(mij);
				F.f(mij);
				s.Advance(mij);
				s.U();
				mij = 0L;
			}
			s.Send(packet);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			s.Write(buffer, offset, count);
		}

		public void SetTimeout(int timeout)
		{
			s.SetTimeout(timeout);
		}

		public void SetBufferSize(int size)
		{
			s.SetBufferSize(size);
		}

		public void Close()
		{
			s.Close();
		}

		public void Flush()
		{
			s.Flush();
		}

		public void SetName(string name)
		{
			s.SetName(name);
		}

		public void Advance(long position)
		{
			s.Advance(position);
		}
	}
}
