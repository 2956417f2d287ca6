/*
 * Typed view over a begin frame, descriptor 17 with format code 192: unsigned fields are read from
 * positions 0 to 4, and setters cover positions 1 to 4.
 */
namespace ConnectionProperties
{
	internal sealed class Begin2 : DescribedValue
	{
		/// <summary>
		/// The remote channel is read as an unsigned short from field 0, falling back to 0.
		/// </summary>
		public int RemoteChannel()
		{
			int g = ReadUShort(base.GetField(0), 0);
			int result = g;
			return result;
		}
		public long NextOutgoingId()
		{
			long g = base.ReadUInt(base.GetField(1), 0L);
			long result = g;
			return result;
		}
		public long IncomingWindow()
		{
			long g = base.ReadUInt(base.GetField(2), 0L);
			long result = g;
			return result;
		}
		public long OutgoingWindow()
		{
			long g = base.ReadUInt(base.GetField(3), 0L);
			long result = g;
			return result;
		}
		/// <summary>
		/// An absent field 4 yields 4294967295, the largest unsigned 32-bit value, instead of 0.
		/// </summary>
		public long HandleMax()
		{
			long g = base.ReadUInt(base.GetField(4), 4294967295L);
			long result = g;
			return result;
		}
		public void SetNextOutgoingId(long nextOutgoingId)
		{
			base.SetField(DescribedValue.FromUInt(nextOutgoingId), 1);
		}
		public void SetIncomingWindow(long incomingWindow)
		{
			base.SetField(DescribedValue.FromUInt(incomingWindow), 2);
		}
		public void SetOutgoingWindow(long outgoingWindow)
		{
			base.SetField(DescribedValue.FromUInt(outgoingWindow), 3);
		}
		public void SetHandleMax(long handleMax)
		{
			base.SetField(DescribedValue.FromUInt(handleMax), 4);
		}
		public Begin2()
		{
			this.SetDescriptor(DescribedValue.FromULong(17L));
			this.SetFormatCode(192);
		}
	}
}
