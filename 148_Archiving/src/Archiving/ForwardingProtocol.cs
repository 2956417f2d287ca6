/*
 * Adapts ProtocolEngine callbacks to a PacketDispatcher: each overridden event is passed straight
 * to a dispatcher method. The base engine is built with the dispatcher's eeo object, and Configure
 * sets it up from the constructor. ProcessSuppressed runs the base px operation with packet-data
 * forwarding switched off for the length of that call.
 */
namespace Archiving
{
	internal sealed class ForwardingProtocol : ProtocolEngine
	{
		public ForwardingProtocol(PacketDispatcher drv) : base(null, drv.eeo)
		{
			this.dispatcher = drv;
			this.Configure();
		}

		public void ProcessSuppressed()
		{
			// While this flag is set, OnPacketData forwards nothing. The finally block clears it
			// again even if px throws.
			this.suppressed = true;
			try
			{
				base.px();
			}
			finally
			{
				this.suppressed = false;
			}
		}

		public override void OnNotice(int pb, string tpc)
		{
			this.dispatcher.BB(pb, tpc);
		}

		public override void OnStatusChanged(int pb, string tpc)
		{
			// Runs the base handling first and only then informs the dispatcher.
			base.OnStatusChanged(pb, tpc);
			this.dispatcher.BE(pb, tpc);
		}

		public override void OnResponse(int pb, string tpc)
		{
			this.dispatcher.l(pb, tpc);
		}

		public override void OnClosed()
		{
			this.dispatcher.vi();
		}

		public override void OnTopicReceived(string cmd)
		{
			this.dispatcher.R(cmd);
		}

		protected internal override void OnPacketData(int pb, byte[] pld, bool gnP, bool hml)
		{
			bool disabled = this.suppressed;
			if (!disabled)
			{
				this.dispatcher.BN(pld, gnP);
			}
		}

		public override void OnPublishReceived(string cllId, int erc, string exs, string fxt)
		{
			this.dispatcher.ix(cllId, erc, exs, fxt);
		}

		public override void OnMessageDelivered(byte[] pc, string fxs, string ijo, string jym, bool[] jwl)
		{
			this.dispatcher.m(pc, fxs, ijo, jym, jwl);
		}

		private void Configure()
		{
			base.dRC("mqtt");
			base.dRu(2);
			base.n(false);
		}

		private PacketDispatcher dispatcher = null;

		/// <summary>
		/// Set only for the duration of ProcessSuppressed.
		/// </summary>
		private bool suppressed = false;
	}
}
