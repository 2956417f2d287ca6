/*
 * Holds per-link sending and receiving state: credit and delivery counters, handles, addresses,
 * the current message and the owning session. Senders call SendDelivery or CountDelivery to
 * consume credit, and UpdateBlockedFlags keeps a bit set of reasons the link cannot send, which
 * IsIdle, IsSending and GetBlockedReason read. The constructor runs Reset, so Reset's values, not
 * the field initializers, are the real starting state.
 */
namespace ConnectionProperties
{
	internal sealed class Link : CertificateItemBase
	{
		/// <summary>
		/// These initializers are overwritten by Reset in the constructor; e.g. credit starts at
		/// 1024 and chunkSize at 256, not -1 and 0.
		/// </summary>
		private long pendingCredit = -1L;
		private long credit = -1L;
		private long deliveryCount = -1L;
		private long lastDeliveryId = -1L;
		private long nextDeliveryId = -1L;
		private int localHandle = -1;
		private int linkState = -1;
		private int remoteHandle = -1;
		private int senderSettleMode = -1;
		private string linkName = "";
		private long maxMessageSize = -1L;
		private string targetAddress = "";
		private string sourceAddress = "";
		private int pendingCount = -1;
		private long totalSent = -1L;
		private bool isClosing = false;
		private int flowCount = 0;
		private Message currentMessage = null;
		private StreamCursor session;
		/// <summary>
		/// Value 1: no credit left; 2: session lookahead used up; 4: set and cleared by reasons 2
		/// and 3; 8: a message is in progress. Zero means idle.
		/// </summary>
		private int blockedFlags = 0;
		private int pendingTransfers = 0;
		private long windowSize = 1024L;
		private long chunkSize = 0L;
		public long Credit()
		{
			long k = this.credit;
			return k;
		}
		public long DeliveryCount()
		{
			long k = this.deliveryCount;
			return k;
		}
		public long LastDeliveryId()
		{
			long k = this.lastDeliveryId;
			return k;
		}
		public long NextDeliveryId()
		{
			long k = this.nextDeliveryId;
			return k;
		}
		public int LinkState()
		{
			int k = this.linkState;
			return k;
		}
		public int SenderSettleMode()
		{
			int k = this.senderSettleMode;
			return k;
		}
		public int RemoteHandle()
		{
			int k = this.remoteHandle;
			return k;
		}
		public string LinkName()
		{
			string k = this.linkName;
			return k;
		}
		public long MaxMessageSize()
		{
			long k = this.maxMessageSize;
			return k;
		}
		public string TargetAddress()
		{
			string k = this.targetAddress;
			return k;
		}
		public string SourceAddress()
		{
			string k = this.sourceAddress;
			return k;
		}
		public int PendingCount()
		{
			int k = this.pendingCount;
			return k;
		}
		public long TotalSent()
		{
			long k = this.totalSent;
			return k;
		}
		public bool IsClosing()
		{
			bool k = this.isClosing;
			return k;
		}
		public bool IsIdle()
		{
			bool flag = this.blockedFlags == 0;
			return flag;
		}
		public long WindowSize()
		{
			long k = this.windowSize;
			return k;
		}
		public long ChunkSize()
		{
			long k = this.chunkSize;
			return k;
		}
		public int FlowCount()
		{
			int k = this.flowCount;
			return k;
		}
		public Message CurrentMessage()
		{
			Message k = this.currentMessage;
			return k;
		}
		public StreamCursor Session()
		{
			StreamCursor k = this.session;
			return k;
		}
		public int PendingTransfers()
		{
			int k = this.pendingTransfers;
			return k;
		}
		public void SetPendingCredit(long pendingCredit)
		{
			this.pendingCredit = pendingCredit;
		}
		public void SetCredit(long newLinkCredit)
		{
			this.credit = newLinkCredit;
		}
		public void SetDeliveryCount(long deliveryCount)
		{
			this.deliveryCount = deliveryCount;
		}
		public void SetLastDeliveryId(long lastDeliveryId)
		{
			this.lastDeliveryId = lastDeliveryId;
		}
		public void SetNextDeliveryId(long nextDeliveryId)
		{
			this.nextDeliveryId = nextDeliveryId;
		}
		public void SetLocalHandle(int localHandle)
		{
			this.localHandle = localHandle;
		}
		public void SetLinkState(int linkState)
		{
			this.linkState = linkState;
		}
		public void SetSenderSettleMode(int senderSettleMode)
		{
			this.senderSettleMode = senderSettleMode;
		}
		public void SetRemoteHandle(int remoteHandle)
		{
			this.remoteHandle = remoteHandle;
		}
		public void SetLinkName(string linkName)
		{
			this.linkName = linkName;
		}
		public void SetMaxMessageSize(long maxMessageSize)
		{
			this.maxMessageSize = maxMessageSize;
		}
		public void SetTargetAddress(string targetAddress)
		{
			this.targetAddress = targetAddress;
		}
		public void SetSourceAddress(string sourceAddress)
		{
			this.sourceAddress = sourceAddress;
		}
		public void SetPendingCount(int pendingCount)
		{
			this.pendingCount = pendingCount;
		}
		public void SetIsClosing(bool closing)
		{
			this.isClosing = closing;
		}
		public void SetChunkSize(long chunkSize)
		{
			this.chunkSize = chunkSize;
		}
		public void SetFlowCount(int flowCount)
		{
			this.flowCount = flowCount;
		}
		public void SetCurrentMessage(Message outgoingMessage)
		{
			this.currentMessage = outgoingMessage;
		}
		public void SetSession(StreamCursor session)
		{
			this.session = session;
		}
		public void SetPendingTransfers(int pendingTransfers)
		{
			this.pendingTransfers = pendingTransfers;
		}
		/// <summary>
		/// True while bit 8 is set, that is between UpdateBlockedFlags(4) and
		/// UpdateBlockedFlags(5).
		/// </summary>
		public bool IsSending()
		{
			bool flag = (this.blockedFlags & 8) == 8;
			return flag;
		}
		/// <summary>
		/// Consumes one credit and re-evaluates the credit bit; e.g. credit 1 becomes 0 and bit 1
		/// is set, unless linkState is 1, where flags are left alone.
		/// </summary>
		public void SendDelivery()
		{
			this.deliveryCount += 1L;
			this.credit -= 1L;
			this.UpdateBlockedFlags(0);
		}
		/// <summary>
		/// Same counter changes as SendDelivery but without touching blockedFlags, so a later
		/// UpdateBlockedFlags(0) is needed to reflect exhausted credit.
		/// </summary>
		public void CountDelivery()
		{
			this.deliveryCount += 1L;
			this.credit -= 1L;
		}
		/// <summary>
		/// Updates one blocked bit chosen by reason and returns true only when the link went from
		/// blocked to idle in this call. Reasons 0 and 1 recompute bits 1 and 2 from credit and
		/// session lookahead, 2 and 4 set bits 4 and 8, 3 and 5 clear them, and other values change
		/// nothing.
		/// </summary>
		public bool UpdateBlockedFlags(int reason)
		{
			// When linkState is 1 the flags are frozen and the call always reports no transition.
			bool flag = this.linkState == 1;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = this.IsIdle();
				bool flag3 = reason == 0;
				if (flag3)
				{
					flag3 = (this.credit <= 0L);
					if (flag3)
					{
						this.blockedFlags |= 1;
					}
					else
					{
						// -2 is ~1, so this clears only bit 1; -3, -5 and -9 below clear bits 2, 4
						// and 8 the same way.
						this.blockedFlags &= -2;
					}
				}
				else
				{
					bool flag4 = reason == 1;
					if (flag4)
					{
						// Reason 1 reads the session, so SetSession must have been called since
						// Reset, which clears it.
						flag4 = (this.session.GetLookahead() <= 0L);
						if (flag4)
						{
							this.blockedFlags |= 2;
						}
						else
						{
							this.blockedFlags &= -3;
						}
					}
					else
					{
						bool flag5 = reason == 2;
						if (flag5)
						{
							this.blockedFlags |= 4;
						}
						else
						{
							bool flag6 = reason == 3;
							if (flag6)
							{
								this.blockedFlags &= -5;
							}
							else
							{
								bool flag7 = reason == 4;
								if (flag7)
								{
									this.blockedFlags |= 8;
								}
								else
								{
									bool flag8 = reason == 5;
									if (flag8)
									{
										this.blockedFlags &= -9;
									}
								}
							}
						}
					}
				}
				// e.g. flags 1, credit raised to 10, reason 0: flags drop to 0 and the result is
				// true; calling again returns false since the link was already idle.
				result = (flag2 == false && this.IsIdle());
			}
			return result;
		}
		/// <summary>
		/// Copies counters, identity and addresses but not session, current message, blocked flags
		/// or pending transfers, which keep this link's values.
		/// </summary>
		public void CopyFrom(Link source)
		{
			this.pendingCredit = source.pendingCredit;
			this.credit = source.credit;
			this.deliveryCount = source.deliveryCount;
			this.lastDeliveryId = source.lastDeliveryId;
			this.nextDeliveryId = source.nextDeliveryId;
			this.localHandle = source.localHandle;
			this.linkState = source.linkState;
			this.remoteHandle = source.remoteHandle;
			this.senderSettleMode = source.senderSettleMode;
			this.linkName = source.linkName;
			this.maxMessageSize = source.maxMessageSize;
			this.targetAddress = source.targetAddress;
			this.sourceAddress = source.sourceAddress;
			this.pendingCount = source.pendingCount;
			this.totalSent = source.totalSent;
			this.isClosing = source.isClosing;
			this.windowSize = source.credit;
			this.chunkSize = source.chunkSize;
			this.flowCount = source.flowCount;
		}
		/// <summary>
		/// Starting values: credit and window 1024, no delivery ids, linkState 0, sender settle
		/// mode 2, chunk size 256, no session or message and no blocked bits.
		/// </summary>
		public void Reset()
		{
			this.pendingCredit = -1L;
			this.credit = 1024L;
			this.deliveryCount = 0L;
			this.lastDeliveryId = -1L;
			this.nextDeliveryId = -1L;
			this.localHandle = -1;
			this.linkState = 0;
			this.remoteHandle = 0;
			this.senderSettleMode = 2;
			this.linkName = "";
			this.maxMessageSize = 1073741824L;
			this.targetAddress = "";
			this.sourceAddress = "";
			this.pendingCount = -1;
			this.totalSent = 0L;
			this.isClosing = false;
			this.session = null;
			this.currentMessage = null;
			this.blockedFlags = 0;
			this.pendingTransfers = 0;
			this.windowSize = 1024L;
			this.chunkSize = 256L;
			this.flowCount = 0;
		}
		/// <summary>
		/// Appends one sentence per set bit, in the order session window, credit, sending; bit 4
		/// adds nothing. Bit 2 needs a session for its label.
		/// </summary>
		public string GetBlockedReason()
		{
			string text = "Operation would block.";
			bool flag = (this.blockedFlags & 2) == 2;
			if (flag)
			{
				text = text + " The outgoing window for session '" + this.session.GetLabel() + "' has been consumed.";
			}
			flag = ((this.blockedFlags & 1) == 1);
			if (flag)
			{
				text = text + " All credit for link '" + this.linkName + "' has been consumed.";
			}
			flag = ((this.blockedFlags & 8) == 8);
			if (flag)
			{
				text = text + " A message is already being sent (or has not yet been settled) on link '" + this.linkName + "'.";
			}
			string result = text;
			return result;
		}
		public Link()
		{
			this.Reset();
		}
	}
}
