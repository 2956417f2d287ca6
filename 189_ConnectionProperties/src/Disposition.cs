/*
 * Disposition frame, descriptor 21, with role, first, last, settled, state and batchable at fields
 * 0 to 5; the constructor sets batchable to true.
 */
namespace ConnectionProperties
{
	internal sealed class Disposition : DescribedValue
	{
		public long First()
		{
			long g = base.ReadUInt(base.GetField(1), 0L);
			long result = g;
			return result;
		}
		public long Last()
		{
			long g = base.ReadUInt(base.GetField(2), 0L);
			long result = g;
			return result;
		}
		public bool Settled()
		{
			bool g = ReadBool(base.GetField(3), false);
			bool result = g;
			return result;
		}
		/// <summary>
		/// Builds a new DeliveryState filled through CopyFrom from field 4, so its GetStateKind and
		/// getters describe the outcome carried here.
		/// </summary>
		public DeliveryState State()
		{
			DeliveryState g = new DeliveryState();
			g.CopyFrom(base.GetField(4));
			DeliveryState result = g;
			return result;
		}
		/// <summary>
		/// Lets callers tell whether field 2 was sent, since Last otherwise falls back to 0.
		/// </summary>
		public bool HasLast()
		{
			bool g = HasField(2);
			bool result = g;
			return result;
		}
		public void SetRole(bool role)
		{
			base.SetField(DescribedValue.FromBool(role), 0);
		}
		public void SetFirst(long first)
		{
			base.SetField(DescribedValue.FromUInt(first), 1);
		}
		public void SetSettled(bool settled)
		{
			base.SetField(DescribedValue.FromBool(settled), 3);
		}
		public void SetState(DeliveryState state)
		{
			base.SetField(state, 4);
		}
		public void SetBatchable(bool batchable)
		{
			base.SetField(DescribedValue.FromBool(batchable), 5);
		}
		public Disposition()
		{
			this.SetDescriptor(DescribedValue.FromULong(21L));
			this.SetFormatCode(192);
			this.SetBatchable(true);
		}
	}
}
