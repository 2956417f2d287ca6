/*
 * Holds one user identity of a certificate: a user id packet and an ordered list of attribute
 * packets. GetUserId and CollectAttributes hand out the stored objects themselves. Clone instead
 * builds a new bundle whose user id and each attribute are separate packet objects, filled from
 * the originals' l() and e().
 */
using System;

namespace ConnectionProperties
{

	internal sealed class IdentityBundle : CertificateItemBase, System.ICloneable
	{
		private UserIdPacket userId;

		private NodeList attributes;

		public IdentityBundle()
		{
			userId = new UserIdPacket();
			attributes = new NodeList();
			userId.X();
		}

		internal void SetUserId(UserIdPacket packet)
		{
			userId.r(packet.l(), packet.e());
		}

		public UserIdPacket GetUserId()
		{
			UserIdPacket result = userId;
			return result;
		}

		public void AddAttribute(KeyPacket packet)
		{
			attributes.Add(packet);
		}

		public void CollectAttributes(NodeList list)
		{
			// Appends in insertion order to the caller's list without clearing it first.
			int index = 0;
			while (index < attributes.Count)
			{
				OpenPgpPacket value = (OpenPgpPacket)attributes[index];
				list.Add(value);
				index++;
			}
		}

		public override object Clone()
		{
			IdentityBundle copy = new IdentityBundle();
			copy.SetUserId(userId);
			int index = 0;
			object result;
			while (true)
			{
				if (index >= attributes.Count)
				{
					result = copy;
					break;
				}
				KeyPacket attributeCopy = new KeyPacket();
				KeyPacket original = (KeyPacket)attributes[index];
				attributeCopy.r(((OpenPgpPacket)original).l(), ((OpenPgpPacket)original).e());
				copy.attributes.Add(attributeCopy);
				index++;
			}
			return result;
		}
	}
}
