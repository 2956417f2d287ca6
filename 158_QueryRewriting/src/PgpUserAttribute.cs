/*
 * Holds a user attribute packet and a list of packets attached to it. AddSubPacket stores the
 * caller's object, while Clone fills each new packet from the source's r and u values.
 */
using System;

namespace QueryRewriting
{
	internal sealed class PgpUserAttribute : AsnCodecBase, ICloneable
	{
		private UserAttributePacket attribute = new UserAttributePacket();
		private AssertionList subPackets = new AssertionList();

		public PgpUserAttribute()
		{
			attribute.x();
		}

		internal void SetAttribute(UserAttributePacket packet)
		{
			attribute.B(packet.r(), packet.u());
		}

		public UserAttributePacket GetAttribute()
		{
			UserAttributePacket result = attribute;
			return result;
		}

		public void AddSubPacket(PacketData packet)
		{
			subPackets.Add(packet);
		}

		/// <summary>
		/// Appends to the caller's list in insertion order without clearing it.
		/// </summary>
		public void CollectSubPackets(AssertionList packets)
		{
			for (int i = 0; i < subPackets.Count; i++)
			{
				Failure packet = (Failure)subPackets[i];
				packets.Add(packet);
			}
		}

		public override object Clone()
		{
			PgpUserAttribute copy = new PgpUserAttribute();
			copy.SetAttribute(attribute);
			for (int i = 0; i < subPackets.Count; i++)
			{
				PacketData packet = new PacketData();
				PacketData source = (PacketData)subPackets[i];
				packet.B(((Failure)source).r(), source.u());
				copy.subPackets.Add(packet);
			}
			object result = copy;
			return result;
		}
	}
}
