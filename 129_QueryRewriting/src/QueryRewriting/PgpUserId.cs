/*
 * Holds a user id packet and the certification signatures added for it. AddCertification stores
 * the passed signature objects, and CollectCertifications appends them in order to a caller's list
 * without clearing it. Clone rebuilds every packet from its bytes, so the clone shares no packet
 * objects with the source.
 */
namespace QueryRewriting
{
	internal sealed class PgpUserId : ArmorStreamBase, System.ICloneable
	{
		private PgpUserIdPacket userIdPacket = new PgpUserIdPacket();

		private EntryList certifications = new EntryList();

		public PgpUserId()
		{
			userIdPacket.Clear();
		}

		internal void SetUserId(PgpUserIdPacket userId)
		{
			userIdPacket.Load(userId.GetBytes(), userId.GetLength());
		}

		public PgpUserIdPacket GetUserId()
		{
			PgpUserIdPacket result = userIdPacket;
			return result;
		}

		public void AddCertification(SignaturePacket certification)
		{
			certifications.Add(certification);
		}

		public void CollectCertifications(EntryList packets)
		{
			for (int i = 0; i < certifications.Count; i++)
			{
				PacketBase value = (PacketBase)certifications[i];
				packets.Add(value);
			}
		}

		public override object Clone()
		{
			PgpUserId userId = new PgpUserId();
			userId.SetUserId(userIdPacket);
			// Each certification is reloaded into a new SignaturePacket; copying only the list
			// would leave both objects holding the same packets.
			for (int i = 0; i < certifications.Count; i++)
			{
				SignaturePacket copy = new SignaturePacket();
				SignaturePacket original = (SignaturePacket)certifications[i];
				copy.Load(original.GetBytes(), ((PacketBase)original).GetLength());
				userId.certifications.Add(copy);
			}
			object result = userId;
			return result;
		}
	}
}
