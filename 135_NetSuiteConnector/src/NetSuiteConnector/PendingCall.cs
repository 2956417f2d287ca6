/*
 * Holds one deferred call to the owning WVY. A Set method records the arguments and a kind from 1
 * to 5, and Invoke later dispatches to the matching parent method. Invoke runs under the owner's q
 * lock object, so dispatch is serialised with other code that locks on it.
 */
namespace NetSuiteConnector {
	internal sealed class PendingCall {
		private WVY parent;
		private object lck;

		/// <summary>
		/// 0 means empty; 1 to 5 are set by the status, publish, subscribe, reason and received Set
		/// methods in that order, and each selects one case in Invoke.
		/// </summary>
		private int kind;

		private int handle;
		private int value;
		private int extra;

		internal string topic;
		internal int qos;
		internal byte[] payload;
		internal bool retain;
		internal bool duplicate;

		internal string filter;
		internal int subscribeQos;

		internal string reason;

		internal int packetId;

		internal PendingCall (WVY owner) {
			this.parent = owner;
			lck = ((Buffers)owner).q;
		}

		/// <summary>
		/// The Set methods take no lock and assign only the fields their kind uses, so other fields
		/// keep values from earlier calls.
		/// </summary>
		internal void SetStatusCall (int handle, int value, int extra, int packetId)
		{
			this.kind = 1;
			this.handle = handle;
			this.value = value;
			this.extra = extra;
			this.packetId = packetId;
		}

		internal void SetPublishCall (int handle, string topic, int qos, byte[] payload, bool retain, bool duplicate)
		{
			this.kind = 2;
			this.handle = handle;
			this.topic = topic;
			this.qos = qos;
			this.payload = payload;
			this.retain = retain;
			this.duplicate = duplicate;
		}

		internal void SetSubscribeCall (string filter, int subscribeQos, int packetId)
		{
			this.kind = 3;
			this.filter = filter;
			this.subscribeQos = subscribeQos;
			this.packetId = packetId;
		}

		internal void SetReasonCall (string reason, int packetId)
		{
			this.kind = 4;
			this.reason = reason;
			this.packetId = packetId;
		}

		internal void SetReceivedCall (int handle, string topic, int qos, byte[] payload, bool retain, bool duplicate)
		{
			this.kind = 5;
			this.handle = handle;
			this.topic = topic;
			this.qos = qos;
			this.payload = payload;
			this.retain = retain;
			this.duplicate = duplicate;
		}

		internal void Invoke ()
		{
			int currentKind = 0;
			bool lockTaken = false;
			object lockObject = null;
			try {
				System.Threading.Monitor.Enter (lockObject = lck, ref lockTaken);
				currentKind = kind;
				// Kind is cleared before dispatch, so IsEmpty reports true afterwards and a second
				// Invoke does not repeat the call. The parent method runs while the lock is held.
				kind = 0;
				int selected = currentKind;
				switch (selected) {
					case 1:
						this.parent.d (handle, value, extra, packetId);
						break;
					case 2:
						this.parent.kc (handle, topic, qos, payload, retain, duplicate);
						break;
					case 3:
						this.parent.G (filter, subscribeQos, packetId);
						break;
					case 4:
						this.parent.C (reason, packetId);
						break;
					case 5:
						this.parent.kg (handle, topic, qos, payload, retain, duplicate);
						break;
				}
				// This runs even when kind was 0 and nothing was dispatched, and it runs while the
				// lock is still held.
				DictionaryHelper.d (lck);
			} finally {
				bool notTaken = !lockTaken;
				if (!notTaken) {
					System.Threading.Monitor.Exit (lockObject);
				}
			}
		}

		internal bool IsEmpty()
		{
			bool empty = this.kind == 0;
			return empty;
		}
	}
}
