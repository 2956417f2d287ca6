/*
 * Open frame, descriptor 16: setters write container id, hostname, frame size, channel limit and
 * idle timeout at fields 0 to 4, and getters read these values back along with a properties map.
 */
namespace ConnectionProperties
{
	internal sealed class Open2 : DescribedValue
	{
		/// <summary>
		/// An absent field 2 gives 4294967295 and an absent field 3 gives 65535, the largest values
		/// of their unsigned types, while idle timeout falls back to 0.
		/// </summary>
		public long MaxFrameSize()
		{
			long g = base.ReadUInt(base.GetField(2), 4294967295L);
			long result = g;
			return result;
		}
		public int ChannelMax()
		{
			int g = ReadUShort(base.GetField(3), 65535);
			int result = g;
			return result;
		}
		public long IdleTimeout()
		{
			long g = base.ReadUInt(base.GetField(4), 0L);
			long result = g;
			return result;
		}
		/// <summary>
		/// Field 9 is read as a map through DescribedValue.ReadMap.
		/// </summary>
		public System.Collections.Hashtable Properties()
		{
			System.Collections.Hashtable g = DescribedValue.ReadMap(base.GetField(9));
			System.Collections.Hashtable result = g;
			return result;
		}
		public void SetContainerId(string containerId)
		{
			base.SetField(DescribedValue.FromString(containerId), 0);
		}
		public void SetHostname(string hostname)
		{
			base.SetField(DescribedValue.FromString(hostname), 1);
		}
		public void SetMaxFrameSize(long maxFrameSize)
		{
			base.SetField(DescribedValue.FromUInt(maxFrameSize), 2);
		}
		public void SetChannelMax(int channelMax)
		{
			base.SetField(DescribedValue.FromUShort(channelMax), 3);
		}
		public void SetIdleTimeout(long idleTimeout)
		{
			base.SetField(DescribedValue.FromUInt(idleTimeout), 4);
		}
		public Open2()
		{
			this.SetDescriptor(DescribedValue.FromULong(16L));
			this.SetFormatCode(192);
		}
	}
}
