/*
 * Flow frame, descriptor 19, whose nine fields cover window state at positions 0 to 3 and link
 * state at 4 to 8. Every unsigned getter falls back to 0 when its field is absent, so the Has
 * methods are how a caller separates a sent zero from a missing field; HasHandle, for instance,
 * reports whether field 4 is present at all.
 */
namespace ConnectionProperties
{
	internal sealed class Flow : DescribedValue
	{
		/// <summary>
		/// Index order matters: the getter, Has method and setter for one quantity must use the
		/// same position, e.g. link credit is 6 in LinkCredit, HasLinkCredit and SetLinkCredit.
		/// </summary>
		public long NextIncomingId()
		{
			long g = base.ReadUInt(base.GetField(0), 0L);
			long result = g;
			return result;
		}
		public long IncomingWindow()
		{
			long g = base.ReadUInt(base.GetField(1), 0L);
			long result = g;
			return result;
		}
		public long NextOutgoingId()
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
		public long Handle()
		{
			long g = base.ReadUInt(base.GetField(4), 0L);
			long result = g;
			return result;
		}
		public long DeliveryCount()
		{
			long g = base.ReadUInt(base.GetField(5), 0L);
			long result = g;
			return result;
		}
		public long LinkCredit()
		{
			long g = base.ReadUInt(base.GetField(6), 0L);
			long result = g;
			return result;
		}
		public long Available()
		{
			long g = base.ReadUInt(base.GetField(7), 0L);
			long result = g;
			return result;
		}
		/// <summary>
		/// Drain falls back to false when field 8 is absent.
		/// </summary>
		public bool Drain()
		{
			bool g = ReadBool(base.GetField(8), false);
			bool result = g;
			return result;
		}
		public bool HasNextIncomingId()
		{
			bool g = HasField(0);
			bool result = g;
			return result;
		}
		public bool HasNextOutgoingId()
		{
			bool g = HasField(2);
			bool result = g;
			return result;
		}
		public bool HasOutgoingWindow()
		{
			bool g = HasField(3);
			bool result = g;
			return result;
		}
		public bool HasHandle()
		{
			bool g = HasField(4);
			bool result = g;
			return result;
		}
		public bool HasDeliveryCount()
		{
			bool g = HasField(5);
			bool result = g;
			return result;
		}
		public bool HasLinkCredit()
		{
			bool g = HasField(6);
			bool result = g;
			return result;
		}
		public bool HasAvailable()
		{
			bool g = HasField(7);
			bool result = g;
			return result;
		}
		/// <summary>
		/// Ids and windows are carried as long and written through FromUInt, the same encoding the
		/// getters read back with ReadUInt.
		/// </summary>
		public void SetNextIncomingId(long nextIncomingId)
		{
			base.SetField(DescribedValue.FromUInt(nextIncomingId), 0);
		}
		public void SetIncomingWindow(long incomingWindow)
		{
			base.SetField(DescribedValue.FromUInt(incomingWindow), 1);
		}
		public void SetNextOutgoingId(long nextOutgoingId)
		{
			base.SetField(DescribedValue.FromUInt(nextOutgoingId), 2);
		}
		public void SetOutgoingWindow(long outgoingWindow)
		{
			base.SetField(DescribedValue.FromUInt(outgoingWindow), 3);
		}
		public void SetHandle(long handle)
		{
			base.SetField(DescribedValue.FromUInt(handle), 4);
		}
		public void SetDeliveryCount(long deliveryCount)
		{
			base.SetField(DescribedValue.FromUInt(deliveryCount), 5);
		}
		public void SetLinkCredit(long linkCredit)
		{
			base.SetField(DescribedValue.FromUInt(linkCredit), 6);
		}
		public void SetDrain(bool drain)
		{
			base.SetField(DescribedValue.FromBool(drain), 8);
		}
		public Flow()
		{
			base.SetDescriptor(DescribedValue.FromULong(19L));
			base.SetFormatCode(192);
		}
	}
}
