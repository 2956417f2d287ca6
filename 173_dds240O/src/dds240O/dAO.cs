/*
 * Holds the connection IDs, starting with one local and one remote ID, each built from ddq.xc(8).
 * B replaces the current remote ID and remembers the one it replaced, and F records further remote
 * IDs ordered by sequence number.
 */
namespace dds240O {
	using dds230O;
	internal sealed class dAO {
		private dRs localIds = new dRs();
		private dRs remoteIds = new dRs();
		private ConnectionId localId = null;
		private ConnectionId remoteId = null;
		private long sequence = 0L;
		private byte[] previousRemoteId = Ozk.I;
		public dAO()
		{
			localId = NewConnectionId();
			remoteId = NewConnectionId();
			localIds.Add(localId);
			remoteIds.Add(remoteId);
		}
		public byte[] T()
		{
			return localId.B;
		}
		public byte[] C()
		{
			return remoteId.B;
		}
		public byte[] U()
		{
			return previousRemoteId;
		}
		public void B(byte[] id)
		{
			// The previous ID changes only when a different ID arrives, so repeating the same ID
			// keeps U's value.
			if (!IId.P(id, remoteId.B))
			{
				previousRemoteId = remoteId.B;
				remoteId.B = id;
			}
		}
		public void F(byte[] id, long sequenceNumber)
		{
			for (int index = 0; index < remoteIds.Count; index++)
			{
				ConnectionId entry = (ConnectionId)remoteIds[index];
				// Inserting before the first entry with a larger sequence keeps remoteIds
				// ascending, and an equal sequence goes after its existing entries.
				if (entry.v > sequenceNumber)
				{
					remoteIds.uM(new ConnectionId(id, sequenceNumber), index);
					return;
				}
			}
			remoteIds.Add(new ConnectionId(id, sequenceNumber));
		}
		private ConnectionId NewConnectionId()
		{
			return new ConnectionId(ddq.xc(8));
		}
	}
}
