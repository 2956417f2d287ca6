/*
 * Forwards each channel call to a target unchanged, except Send: before sending a packet it
 * applies any nonzero pending offset by recording it, passing it to the tracker and the target,
 * flushing the target, then clearing it.
 */
namespace App.Counters
{
	internal sealed class ForwardingChannel : ChannelBase, IChannelTarget
	{
		public void SetActive(bool active)
		{
			this.target.SetActive(active);
		}

		public void SetMuted(bool muted)
		{
			this.target.SetMuted(muted);
		}

		public override void Close()
		{
			base.Close();
			this.target.Close();
		}

		public void Send(Packet packet)
		{
			// Zero means no offset is waiting, so sending with zero skips straight to the target.
			bool flag = this.pendingOffset != 0L;
			if (flag)
			{
				this.offsetLog.Record(this.pendingOffset);
				this.tracker.Apply(this.pendingOffset);
				this.target.SetOffset(this.pendingOffset);
				this.target.Flush();
				// Resetting to zero makes each pending offset apply once, before the next packet
				// only.
				this.pendingOffset = 0L;
			}
			this.target.Send(packet);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			this.target.Write(buffer, offset, count);
		}

		public void SetLevel(int level)
		{
			this.target.SetLevel(level);
		}

		public void SetPriority(int priority)
		{
			this.target.SetPriority(priority);
		}

		public void Start()
		{
			this.target.Start();
		}

		public void Stop()
		{
			this.target.Stop();
		}

		public void SetLabel(string label)
		{
			this.target.SetLabel(label);
		}

		public void SetOffset(long offset)
		{
			this.target.SetOffset(offset);
		}
	}
}
