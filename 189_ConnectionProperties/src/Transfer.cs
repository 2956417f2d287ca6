/*
 * Transfer frame, descriptor 20, covering handle, delivery id, tag, message format, settled, more
 * and receiver settle mode at fields 0 to 6, plus aborted at 9 and batchable at 10.
 */
namespace ConnectionProperties
{
	internal sealed class Transfer : DescribedValue
	{
		public long Handle()
		{
			long g = base.ReadUInt(base.GetField(0), 0L);
			long result = g;
			return result;
		}
		public long DeliveryId()
		{
			long g = base.ReadUInt(base.GetField(1), 0L);
			long result = g;
			return result;
		}
		/// <summary>
		/// Settled and More fall back to false when absent; HasDeliveryId tells whether field 1 was
		/// sent, since DeliveryId otherwise returns 0.
		/// </summary>
		public bool Settled()
		{
			bool g = ReadBool(base.GetField(4), false);
			bool result = g;
			return result;
		}
		public bool More()
		{
			bool g = ReadBool(base.GetField(5), false);
			bool result = g;
			return result;
		}
		public int RcvSettleMode()
		{
			int g = ReadUByte(base.GetField(6));
			int result = g;
			return result;
		}
		public bool HasDeliveryId()
		{
			bool g = HasField(1);
			bool result = g;
			return result;
		}
		public void SetHandle(long handle)
		{
			base.SetField(DescribedValue.FromUInt(handle), 0);
		}
		public void SetDeliveryId(long deliveryId)
		{
			base.SetField(DescribedValue.FromUInt(deliveryId), 1);
		}
		/// <summary>
		/// The delivery tag is stored as a binary value.
		/// </summary>
		public void SetDeliveryTag(byte[] deliveryTag)
		{
			base.SetField(DescribedValue.FromBinary(deliveryTag), 2);
		}
		public void SetMessageFormat(long messageFormat)
		{
			base.SetField(DescribedValue.FromUInt(messageFormat), 3);
		}
		public void SetSettled(bool settled)
		{
			base.SetField(DescribedValue.FromBool(settled), 4);
		}
		public void SetMore(bool more)
		{
			base.SetField(DescribedValue.FromBool(more), 5);
		}
		public void SetRcvSettleMode(int rcvSettleMode)
		{
			base.SetField(DescribedValue.FromUByte(rcvSettleMode), 6);
		}
		public void SetAborted(bool aborted)
		{
			base.SetField(DescribedValue.FromBool(aborted), 9);
		}
		public void SetBatchable(bool batchable)
		{
			base.SetField(DescribedValue.FromBool(batchable), 10);
		}
		/// <summary>
		/// Every new transfer starts with batchable true and message format 0, so fields 3 and 10
		/// are present even before any other setter runs.
		/// </summary>
		public Transfer()
		{
			this.SetDescriptor(DescribedValue.FromULong(20L));
			this.SetFormatCode(192);
			this.SetBatchable(true);
			this.SetMessageFormat(0L);
		}
	}
}
