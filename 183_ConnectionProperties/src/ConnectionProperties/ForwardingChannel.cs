/*
 * Passes calls straight through to Sink, except Flush and Commit. Before handing a frame on,
 * Commit first settles any nonzero PendingOffset: it records it in Journal and Tally, then sets
 * and applies it on Sink.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties
{
	internal sealed class ForwardingChannel :ChannelBase, IChannel
	{
		public void SetFirstFlag(bool e)
		{
			Sink.SetFirstFlag(e);
		}
		public void SetSecondFlag(bool e)
		{
			Sink.SetSecondFlag(e);
		}
		public override void Flush()
		{
			base.Flush();
			Sink.Flush();
		}
		public void Commit(Frame e)
		{
			// Zero means no offset is pending, so nothing is recorded. A PendingOffset of 5 is
			// written, tallied, applied, then cleared.
			bool g = this .PendingOffset == 0L ;
			if (!g)
			{
				Journal.Write(this .PendingOffset);
				Tally.Add(this .PendingOffset);
				Sink.SetOffset(this .PendingOffset);
				Sink.Apply();
				// Clearing it stops the next Commit from recording the same offset again.
				this .PendingOffset = 0L;
			}
			Sink.Commit(e);
		}
		public void WriteBytes(byte[] e, int g, int p)
		{
			Sink.WriteBytes(e, g, p);
		}
		public void SetMode(int e)
		{
			Sink.SetMode(e);
		}
		public void SetIndex(int e)
		{
			Sink.SetIndex(e);
		}
		public void Reset()
		{
			Sink.Reset();
		}
		public void Release()
		{
			Sink.Release();
		}
		public void SetLabel(string e)
		{
			Sink.SetLabel(e);
		}
		public void SetOffset(long e)
		{
			Sink.SetOffset(e);
		}
	}
}
