/*
 * Wraps a value that the constructor fixes to number 21 and format 192, and the constructor also
 * turns the batchable flag on. Readers return delivery ids and the batchable flag, with 0 or false
 * when the entry is absent. GetState turns index 4 into a DeliveryOutcome. Each setter writes its
 * own index.
 */
namespace Compression
{
	internal sealed class DispositionFrame : AmqpValue
	{
		public long GetFirstDeliveryId()
		{
			long num = this.s(this.e(1), 0L);
			return num;
		}

		public long GetLastDeliveryId()
		{
			long num = this.s(this.e(2), 0L);
			return num;
		}

		public bool IsBatchable()
		{
			bool flag = this.o(this.e(3), false);
			return flag;
		}

		public DeliveryOutcome GetState()
		{
			// Each call returns a new DeliveryOutcome filled from index 4 through ns. To store an
			// outcome in the frame, pass it to SetDeliveryState.
			DeliveryOutcome outcome = new DeliveryOutcome();
			outcome.ns(this.e(4));
			return outcome;
		}

		public bool IsSettledFlag()
		{
			bool flag = this.D(2);
			return flag;
		}

		public void SetRole(bool value)
		{
			this.w(AmqpValue.h(value), 0);
		}

		public void SetFirstDeliveryId(long value)
		{
			this.w(AmqpValue.r(value), 1);
		}

		public void SetSettledFlag(bool value)
		{
			this.w(AmqpValue.h(value), 3);
		}

		public void SetDeliveryState(DeliveryOutcome value)
		{
			this.w(value, 4);
		}

		public void SetBatchableFlag(bool value)
		{
			this.w(AmqpValue.h(value), 5);
		}

		public DispositionFrame()
		{
			this.m(AmqpValue.l(21L));
			this.T(192);
			// Every new frame starts with batchable set to true; SetBatchableFlag(false) clears
			// it.
			this.SetBatchableFlag(true);
		}
	}
}
