/*
 * Wraps a transfer value with number 20: handle and delivery id at indices 0 and 1, payload bytes
 * at 2 and a delivery tag at 3. The constructor sets batchable to true and the delivery tag to 0,
 * so both are present after construction. Getters return 0 or false when an entry is absent.
 * IsResumed passes index 1 to D.
 */
namespace Compression
{
	internal sealed class TransferFrame : AmqpValue
	{
		public long GetHandle()
		{
			long num = this.s(base.e(0), 0L);
			return num;
		}

		public long GetDeliveryId()
		{
			long num = this.s(base.e(1), 0L);
			return num;
		}

		public bool IsMore()
		{
			bool flag = this.o(base.e(4), false);
			return flag;
		}

		public bool IsAborted()
		{
			bool flag = this.o(base.e(5), false);
			return flag;
		}

		public int GetRcvSettleMode()
		{
			// Unlike the other getters, this reads with nm and gives no default.
			int num = this.nm(base.e(6));
			return num;
		}

		public bool IsResumed()
		{
			bool flag = this.D(1);
			return flag;
		}

		public void SetHandle(long value)
		{
			this.w(AmqpValue.r(value), 0);
		}

		public void SetDeliveryId(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}

		public void SetPayload(byte[] value)
		{
			this.w(AmqpValue.j(value), 2);
		}

		public void SetDeliveryTag(long value)
		{
			this.w(AmqpValue.r(value), 3);
		}

		public void SetMore(bool value)
		{
			this.w(AmqpValue.h(value), 4);
		}

		public void SetSettled(bool value)
		{
			this.w(AmqpValue.h(value), 5);
		}

		public void SetRcvSettleMode(int value)
		{
			this.w(AmqpValue.X(value), 6);
		}

		public void SetAborted(bool value)
		{
			this.w(AmqpValue.h(value), 9);
		}

		public void SetBatchable(bool value)
		{
			this.w(AmqpValue.h(value), 10);
		}

		public TransferFrame()
		{
			this.m(AmqpValue.l(20L));
			this.T(192);
			// Every new frame starts batchable; SetBatchable(false) clears it.
			this.SetBatchable(true);
			this.SetDeliveryTag(0L);
		}
	}
}
