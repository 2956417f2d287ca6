/*
 * Typed view over an attach frame, descriptor 18 with format code 192, whose fields live in a
 * positional list. Getters read one index through a typed reader with a fallback, setters wrap the
 * value with a From helper and store it at the same index, and the Has methods let callers tell an
 * absent field from one that merely holds the fallback.
 */
namespace ConnectionProperties
{
	internal sealed class Attach : DescribedValue
	{
		public string Name()
		{
			string g = ReadString(base.GetField(0), null);
			string result = g;
			return result;
		}
		public long Handle()
		{
			long g = base.ReadUInt(base.GetField(1), 0L);
			long result = g;
			return result;
		}
		public bool Role()
		{
			bool g = ReadBool(base.GetField(2), false);
			bool result = g;
			return result;
		}
		public int SndSettleMode()
		{
			// ReadUByte takes no fallback argument here, so pair this with HasSndSettleMode when
			// field 3 may be absent.
			int g = ReadUByte(base.GetField(3));
			int result = g;
			return result;
		}
		public int RcvSettleMode()
		{
			int g = ReadUByte(base.GetField(4));
			int result = g;
			return result;
		}
		/// <summary>
		/// Indices 7 and 8 have no accessors; the initial delivery count sits at index 9 and the
		/// maximum message size at 10.
		/// </summary>
		public long InitialDeliveryCount()
		{
			long g = base.ReadUInt(base.GetField(9), 0L);
			long result = g;
			return result;
		}
		public long MaxMessageSize()
		{
			long g = base.ReadULong(base.GetField(10), 0L);
			long result = g;
			return result;
		}
		public bool HasSndSettleMode()
		{
			bool g = HasField(3);
			bool result = g;
			return result;
		}
		public bool HasRcvSettleMode()
		{
			bool g = HasField(4);
			bool result = g;
			return result;
		}
		public bool HasSource()
		{
			bool g = HasField(5);
			bool result = g;
			return result;
		}
		public bool HasInitialDeliveryCount()
		{
			bool g = HasField(9);
			bool result = g;
			return result;
		}
		public bool HasMaxMessageSize()
		{
			bool g = HasField(10);
			bool result = g;
			return result;
		}
		public void SetName(string name)
		{
			base.SetField(DescribedValue.FromString(name), 0);
		}
		public void SetHandle(long handle)
		{
			base.SetField(DescribedValue.FromUInt(handle), 1);
		}
		public void SetRole(bool role)
		{
			base.SetField(DescribedValue.FromBool(role), 2);
		}
		public void SetSndSettleMode(int sndSettleMode)
		{
			base.SetField(DescribedValue.FromUByte(sndSettleMode), 3);
		}
		public void SetRcvSettleMode(int rcvSettleMode)
		{
			base.SetField(DescribedValue.FromUByte(rcvSettleMode), 4);
		}
		/// <summary>
		/// Source and Target are already described values, so they are stored directly at indices 5
		/// and 6 without a From helper.
		/// </summary>
		public void SetSource(Source source)
		{
			base.SetField(source, 5);
		}
		public void SetTarget(Target target)
		{
			base.SetField(target, 6);
		}
		public void SetInitialDeliveryCount(long initialDeliveryCount)
		{
			base.SetField(DescribedValue.FromUInt(initialDeliveryCount), 9);
		}
		public void SetMaxMessageSize(long maxMessageSize)
		{
			base.SetField(DescribedValue.FromULong(maxMessageSize), 10);
		}
		public Attach()
		{
			this.SetDescriptor(DescribedValue.FromULong(18L));
			this.SetFormatCode(192);
		}
	}
}
