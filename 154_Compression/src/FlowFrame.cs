/*
 * Wraps a flow-control value with number 19 that holds window and credit counters. Each counter
 * getter reads one index and returns 0 when the entry is absent, and IsDrain returns false when
 * absent. Each setter writes a long or a bool at its index. The Has* methods pass their own index
 * to D and return its answer.
 */
namespace Compression
{
	internal sealed class FlowFrame : AmqpValue
	{
		public long GetNextIncoming()
		{
			// Every counter getter falls back to 0, so an absent counter and a counter of zero
			// read the same.
			long num = this.s(base.e(0), 0L);
			return num;
		}

		public long GetIncomingWindow()
		{
			long num = this.s(base.e(1), 0L);
			return num;
		}

		public long GetNextOutgoing()
		{
			long num = this.s(base.e(2), 0L);
			return num;
		}

		public long GetOutgoingWindow()
		{
			long num = this.s(base.e(3), 0L);
			return num;
		}

		public long GetHandle()
		{
			long num = this.s(base.e(4), 0L);
			return num;
		}

		public long GetDeliveryCount()
		{
			long num = this.s(base.e(5), 0L);
			return num;
		}

		public long GetLinkCredit()
		{
			long num = this.s(base.e(6), 0L);
			return num;
		}

		public long GetAvailable()
		{
			long num = this.s(base.e(7), 0L);
			return num;
		}

		public bool IsDrain()
		{
			// Index 8 is read by IsDrain and written by SetEcho.
			bool flag = this.o(base.e(8), false);
			return flag;
		}

		public bool HasNextIncoming()
		{
			bool flag = this.D(0);
			return flag;
		}

		public bool HasIncomingWindow()
		{
			bool flag = this.D(2);
			return flag;
		}

		public bool HasNextOutgoing()
		{
			bool flag = this.D(3);
			return flag;
		}

		public bool HasOutgoingWindow()
		{
			bool flag = this.D(4);
			return flag;
		}

		public bool HasHandle()
		{
			bool flag = this.D(5);
			return flag;
		}

		public bool HasDeliveryCount()
		{
			bool flag = this.D(6);
			return flag;
		}

		public bool HasLinkCredit()
		{
			bool flag = this.D(7);
			return flag;
		}

		public void SetNextIncoming(long value)
		{
			this.w(AmqpValue.r(value), 0);
		}

		public void SetIncomingWindow(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}

		public void SetNextOutgoing(long value)
		{
			this.w(AmqpValue.r(value), 2);
		}

		public void SetOutgoingWindow(long value)
		{
			this.w(AmqpValue.r(value), 3);
		}

		public void SetHandle(long value)
		{
			this.w(AmqpValue.r(value), 4);
		}

		public void SetDeliveryCount(long value)
		{
			this.w(AmqpValue.r(value), 5);
		}

		public void SetLinkCredit(long value)
		{
			this.w(AmqpValue.r(value), 6);
		}

		public void SetEcho(bool value)
		{
			this.w(AmqpValue.h(value), 8);
		}

		public FlowFrame()
		{
			// The constructor fixes the number and the format 192. The counters stay absent until
			// their setters run.
			this.m(AmqpValue.l(19L));
			this.T(192);
		}
	}
}
