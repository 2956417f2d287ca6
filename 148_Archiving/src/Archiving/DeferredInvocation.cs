/*
 * Holds at most one deferred call to the shared PacketDispatcher and runs it later under the
 * dispatcher's lock object. Each Queue method stores its arguments in fields and sets an action
 * code from 1 to 5. Dispatch then takes the lock, reads and clears that code, and calls the
 * matching dispatcher method. There is a single slot, so queuing again before Dispatch replaces
 * the earlier action. Some fields are shared between kinds: packetId is used by actions 1, 2 and
 * 5, and extraValue by actions 1, 3 and 4.
 */
namespace Archiving
{
	internal sealed class DeferredInvocation
	{
		internal DeferredInvocation(PacketDispatcher drv)
		{
			this.dispatcher = drv;
			// Uses the dispatcher's eeo object, so Dispatch is serialized with any other code that
			// locks the same object.
			this.syncRoot = drv.eeo;
		}

		internal void QueueAck(int pb, int pySrc, int pyOff, int pyLen)
		{
			// Action code 1. Each Queue method overwrites only the fields its own action reads, so
			// values left over from earlier actions stay in the others.
			this.pendingAction = 1;
			this.packetId = pb;
			this.ackSource = pySrc;
			this.ackOffset = pyOff;
			this.extraValue = pyLen;
		}

		internal void QueuePublish(int pb, string tpc, int rc, byte[] pld, bool gnP, bool hml)
		{
			this.pendingAction = 2;
			this.packetId = pb;
			this.topicName = tpc;
			this.qualityOfService = rc;
			this.payloadBytes = pld;
			this.retainFlag = gnP;
			this.duplicateFlag = hml;
		}

		internal void QueueSubscribe(string tpc, int rc, int pyLen)
		{
			this.pendingAction = 3;
			this.topicFilter = tpc;
			this.option = rc;
			this.extraValue = pyLen;
		}

		internal void QueueUnsubscribe(string tpc, int pyLen)
		{
			this.pendingAction = 4;
			this.unsubscribeTopic = tpc;
			this.extraValue = pyLen;
		}

		internal void QueueRetry(int pb, string tpc, int rc, byte[] pld, bool gnP, bool hml)
		{
			this.pendingAction = 5;
			this.packetId = pb;
			this.topicName = tpc;
			this.qualityOfService = rc;
			this.payloadBytes = pld;
			this.retainFlag = gnP;
			this.duplicateFlag = hml;
		}

		internal void Dispatch()
		{
			bool lockTaken = false;
			object eeo = null;
			try
			{
				System.Threading.Monitor.Enter(eeo = this.syncRoot, ref lockTaken);
				int jfM = this.pendingAction;
				// The code is cleared before the call is made, so a queued action runs at most
				// once even if the dispatcher call throws. With code 0 no dispatcher method is
				// called.
				this.pendingAction = 0;
				int num = jfM;
				switch (num)
				{
				case 1:
					this.dispatcher.K(this.packetId, this.ackSource, this.ackOffset, this.extraValue);
					break;
				case 2:
					this.dispatcher.V(this.packetId, this.topicName, this.qualityOfService, this.payloadBytes, this.retainFlag, this.duplicateFlag);
					break;
				case 3:
					this.dispatcher.G(this.topicFilter, this.option, this.extraValue);
					break;
				case 4:
					this.dispatcher.q(this.unsubscribeTopic, this.extraValue);
					break;
				case 5:
					this.dispatcher.U(this.packetId, this.topicName, this.qualityOfService, this.payloadBytes, this.retainFlag, this.duplicateFlag);
					break;
				}
				// Runs after whichever branch was taken, including the no-op case, while the lock
				// is still held.
				DictionaryHelper.A(this.syncRoot);
			}
			finally
			{
				// Monitor.Exit is called only if Enter actually acquired the lock, so an exception
				// thrown during Enter does not lead to an unbalanced Exit.
				bool flag2 = lockTaken;
				if (flag2)
				{
					System.Threading.Monitor.Exit(eeo);
				}
			}
		}

		internal bool IsIdle()
		{
			// Reports idle when no action is pending, for example after Dispatch has cleared the
			// code.
			bool flag = this.pendingAction == 0;
			return flag;
		}

		private PacketDispatcher dispatcher;

		private object syncRoot;

		private int pendingAction;

		private int packetId;

		private int ackSource;

		private int ackOffset;

		internal string topicName;

		internal int qualityOfService;

		internal byte[] payloadBytes;

		internal bool retainFlag;

		internal bool duplicateFlag;

		internal string topicFilter;

		internal int option;

		internal int extraValue;

		internal string unsubscribeTopic;
	}
}
