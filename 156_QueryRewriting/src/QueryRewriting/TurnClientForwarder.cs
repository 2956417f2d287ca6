/*
 * Routes the allocation client's error and completion callbacks to the owning RudpConnection3,
 * passing ReportError's arguments to owner.s and NotifyDone to owner.OnTick.
 */
namespace QueryRewriting
{
	sealed internal class TurnClientForwarder: TurnAllocationClient
	{
		private RudpConnection3 owner = null;

		public TurnClientForwarder(RudpConnection3 owner, AllocationListener raw, object cli):base(raw, cli)
		{
			this.owner = owner;
		}

		public override void ReportError(int sent, string dest)
		{
			owner.s(sent, dest);
		}
		
		public override void NotifyDone()
		{
			owner.OnTick();
		}

		public override void NotifyPacket(int channel, byte[] data, bool rmr, bool[] wmr)
		{
			NotifyPacket(channel, data, rmr, wmr);
		}
	}
}
