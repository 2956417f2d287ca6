/*
 * In-memory state for one link, kept as plain fields rather than an encoded value. A delivery
 * count and available credit move together as deliveries are reserved, and a blockFlags bit mask,
 * maintained by UpdateStateFlags, is read by IsIdle and DescribeBlockReason. Bit 1 means no credit
 * is left, bit 2 means the parent session's GetSpan() is at or below 0, bit 4 is set and cleared
 * by states 2 and 3, and bit 8 marks a delivery in progress or unsettled. Several methods call
 * parentSession, so SetParentSession must run after each Reset.
 */
namespace QueryRewriting
{
    internal sealed class LinkState : Asn1Base
    {
        private long linkCredit;
        private long availableCredit;
        private long deliveryCount;
        private long lastDeliveryId;
        private long unsettledLimit;
        private int localPriority;
        private int settleMode;
        private int senderSettleMode;
        private int receiverSettleMode;
        private string linkName;
        private long maxMessageSize;
        private string targetAddress;
        private string sourceAddress;
        private int filterMode;
        private long remoteHandle;
        private bool resumable;
        private int deliveryState;
        private MimePart pendingDelivery;
        private MessageStore parentSession;
        /// <summary>
        /// Bit mask of reasons the link would block, where 0 means idle; only UpdateStateFlags and
        /// Reset change it, and CopyFrom leaves it unchanged.
        /// </summary>
        private int blockFlags;
        private int linkIndex;
        /// <summary>
        /// Starts at 0x400 and is changed only by Reset and by CopyFrom, which copies the source's
        /// availableCredit into it.
        /// </summary>
        private long frameBudget;
        private long bufferLimit;

        /// <summary>
        /// Each field first gets a sentinel, mostly -1 or "", but the final Reset call overwrites
        /// all of them, so a new instance holds the values from Reset, for example availableCredit
        /// 0x400 rather than -1.
        /// </summary>
        public LinkState()
        {
            this.linkCredit = -1L;
            this.availableCredit = -1L;
            this.deliveryCount = -1L;
            this.lastDeliveryId = -1L;
            this.unsettledLimit = -1L;
            this.localPriority = -1;
            this.settleMode = -1;
            this.senderSettleMode = -1;
            this.receiverSettleMode = -1;
            this.linkName = "";
            this.maxMessageSize = -1L;
            this.targetAddress = "";
            this.sourceAddress = "";
            this.filterMode = -1;
            this.remoteHandle = -1L;
            this.resumable = false;
            this.pendingDelivery = null;
            this.parentSession = null;
            this.blockFlags = 0;
            this.linkIndex = 0;
            this.frameBudget = 0x400L;
            this.bufferLimit = 0L;
            this.Reset();
        }

        public long LinkCredit()
        {
            return this.linkCredit;
        }

        public long AvailableCredit()
        {
            return this.availableCredit;
        }

        public long DeliveryCount()
        {
            return this.deliveryCount;
        }

        public long LastDeliveryId()
        {
            return this.lastDeliveryId;
        }

        public long UnsettledLimit()
        {
            return this.unsettledLimit;
        }

        public int SettleMode()
        {
            return this.settleMode;
        }

        public int ReceiverSettleMode()
        {
            return this.receiverSettleMode;
        }

        public int SenderSettleMode()
        {
            return this.senderSettleMode;
        }

        public string LinkName()
        {
            return this.linkName;
        }

        public long MaxMessageSize()
        {
            return this.maxMessageSize;
        }

        public string TargetAddress()
        {
            return this.targetAddress;
        }

        public string SourceAddress()
        {
            return this.sourceAddress;
        }

        public int FilterMode()
        {
            return this.filterMode;
        }

        /// <summary>
        /// remoteHandle has no setter; only Reset (to 0) and CopyFrom change it.
        /// </summary>
        public long RemoteHandle()
        {
            return this.remoteHandle;
        }

        public bool IsResumable()
        {
            return this.resumable;
        }

        /// <summary>
        /// Idle means no bit is set at all, including bit 4, which DescribeBlockReason does not
        /// describe.
        /// </summary>
        public bool IsIdle()
        {
            return (this.blockFlags == 0);
        }

        /// <summary>
        /// Returns the parent session's name, not a field of this class; parentSession is null
        /// after Reset, so without SetParentSession this throws a NullReferenceException.
        /// </summary>
        public string CurrentDeliveryTag()
        {
            return this.parentSession.GetName();
        }

        public long FrameBudget()
        {
            return this.frameBudget;
        }

        public long BufferLimit()
        {
            return this.bufferLimit;
        }

        public int DeliveryState()
        {
            return this.deliveryState;
        }

        public MimePart PendingDelivery()
        {
            return this.pendingDelivery;
        }

        public MessageStore ParentSession()
        {
            return this.parentSession;
        }

        public int LinkIndex()
        {
            return this.linkIndex;
        }

        public void SetLinkCredit(long v)
        {
            this.linkCredit = v;
        }

        public void SetAvailableCredit(long v)
        {
            this.availableCredit = v;
        }

        public void SetDeliveryCount(long v)
        {
            this.deliveryCount = v;
        }

        public void SetLastDeliveryId(long v)
        {
            this.lastDeliveryId = v;
        }

        public void SetUnsettledLimit(long v)
        {
            this.unsettledLimit = v;
        }

        public void SetLocalPriority(int v)
        {
            this.localPriority = v;
        }

        public void SetSettleMode(int v)
        {
            this.settleMode = v;
        }

        public void SetReceiverSettleMode(int v)
        {
            this.receiverSettleMode = v;
        }

        public void SetSenderSettleMode(int v)
        {
            this.senderSettleMode = v;
        }

        public void SetLinkName(string v)
        {
            this.linkName = v;
        }

        public void SetMaxMessageSize(long v)
        {
            this.maxMessageSize = v;
        }

        public void SetTargetAddress(string v)
        {
            this.targetAddress = v;
        }

        public void SetSourceAddress(string v)
        {
            this.sourceAddress = v;
        }

        public void SetFilterMode(int v)
        {
            this.filterMode = v;
        }

        public void SetResumable(bool v)
        {
            this.resumable = v;
        }

        public void SetBufferLimit(long v)
        {
            this.bufferLimit = v;
        }

        public void SetDeliveryState(int v)
        {
            this.deliveryState = v;
        }

        public void SetPendingDelivery(MimePart part)
        {
            this.pendingDelivery = part;
        }

        public void SetParentSession(MessageStore store)
        {
            this.parentSession = store;
        }

        public void SetLinkIndex(int v)
        {
            this.linkIndex = v;
        }

        /// <summary>
        /// True while bit 8 is on; UpdateStateFlags(4) sets it and state 5 clears it.
        /// </summary>
        public bool IsSettlementPending()
        {
            return ((this.blockFlags & 8) == 8);
        }

        /// <summary>
        /// Counts one delivery and spends one credit, then re-evaluates bit 1: with availableCredit
        /// at 1 the call leaves 0 and sets bit 1, so IsIdle becomes false. The result of
        /// UpdateStateFlags is discarded here.
        /// </summary>
        public void ReserveDelivery()
        {
            this.deliveryCount += 1L;
            this.availableCredit -= 1L;
            this.UpdateStateFlags(0);
        }

        /// <summary>
        /// Same counter update without touching blockFlags, so bit 1 stays stale until
        /// UpdateStateFlags(0) is called.
        /// </summary>
        public void ReserveCredit()
        {
            this.deliveryCount += 1L;
            this.availableCredit -= 1L;
        }

        /// <summary>
        /// With settleMode 1 nothing changes and the method returns false. Otherwise each state
        /// number adjusts one bit: 0 and 1 set or clear bits 1 and 2 from the current credit or
        /// session span, 2 and 3 set and clear bit 4, and 4 and 5 set and clear bit 8; any other
        /// number changes nothing. The result is true only when this call moved the link from
        /// blocked to idle: flags 8 with state 5 leave 0 and return true, while a link that was
        /// already idle returns false.
        /// </summary>
        public bool UpdateStateFlags(int state)
        {
            if (this.settleMode == 1)
            {
                return false;
            }
            bool flag = this.IsIdle();
            switch (state)
            {
                case 0:
                    if (this.availableCredit <= 0L)
                    {
                        this.blockFlags |= 1;
                    }
                    else
                    {
                        // -2 is ~1, so only bit 1 is cleared; -3, -5 and -9 below clear bits 2, 4
                        // and 8 in the same way.
                        this.blockFlags &= -2;
                    }
                    break;

                case 1:
                    // Needs parentSession; state 1 on a link without one throws a
                    // NullReferenceException.
                    if (this.parentSession.GetSpan() <= 0L)
                    {
                        this.blockFlags |= 2;
                    }
                    else
                    {
                        this.blockFlags &= -3;
                    }
                    break;

                case 2:
                    this.blockFlags |= 4;
                    break;

                case 3:
                    this.blockFlags &= -5;
                    break;

                case 4:
                    this.blockFlags |= 8;
                    break;

                case 5:
                    this.blockFlags &= -9;
                    break;
            }
            return (this.IsIdle() && !flag);
        }

        /// <summary>
        /// Copies counters and settings from g, but not parentSession, pendingDelivery, blockFlags
        /// or linkIndex; frameBudget takes g's availableCredit, not g's frameBudget.
        /// </summary>
        public void CopyFrom(LinkState g)
        {
            this.linkCredit = g.linkCredit;
            this.availableCredit = g.availableCredit;
            this.deliveryCount = g.deliveryCount;
            this.lastDeliveryId = g.lastDeliveryId;
            this.unsettledLimit = g.unsettledLimit;
            this.localPriority = g.localPriority;
            this.settleMode = g.settleMode;
            this.senderSettleMode = g.senderSettleMode;
            this.receiverSettleMode = g.receiverSettleMode;
            this.linkName = g.linkName;
            this.maxMessageSize = g.maxMessageSize;
            this.targetAddress = g.targetAddress;
            this.sourceAddress = g.sourceAddress;
            this.filterMode = g.filterMode;
            this.remoteHandle = g.remoteHandle;
            this.resumable = g.resumable;
            this.frameBudget = g.availableCredit;
            this.bufferLimit = g.bufferLimit;
            this.deliveryState = g.deliveryState;
        }

        /// <summary>
        /// Starting values: credit 0x400 (1024), delivery count 0, receiver settle mode 2, max
        /// message size 0x40000000 (1073741824), buffer limit 0x100 (256), remote handle 0, no
        /// session or pending delivery, and every block bit cleared.
        /// </summary>
        public void Reset()
        {
            this.linkCredit = -1L;
            this.availableCredit = 0x400L;
            this.deliveryCount = 0L;
            this.lastDeliveryId = -1L;
            this.unsettledLimit = -1L;
            this.localPriority = -1;
            this.settleMode = 0;
            this.senderSettleMode = 0;
            this.receiverSettleMode = 2;
            this.linkName = "";
            this.maxMessageSize = 0x40000000L;
            this.targetAddress = "";
            this.sourceAddress = "";
            this.filterMode = -1;
            this.remoteHandle = 0L;
            this.resumable = false;
            this.parentSession = null;
            this.pendingDelivery = null;
            this.blockFlags = 0;
            this.linkIndex = 0;
            this.frameBudget = 0x400L;
            this.bufferLimit = 0x100L;
            this.deliveryState = 0;
        }

        /// <summary>
        /// Appends sentences in a fixed order: session window (bit 2), then credit (bit 1), then
        /// pending delivery (bit 8); bit 4 adds nothing. With flags 3 the result is the base
        /// sentence followed by the window and credit sentences, and with flags 0 it is only
        /// "Operation would block.". Bit 2 calls parentSession.GetName(), so it needs a session.
        /// </summary>
        public string DescribeBlockReason()
        {
            string text = "Operation would block.";
            if ((this.blockFlags & 2) == 2)
            {
                text = text + " The outgoing window for session '" + this.parentSession.GetName() + "' has been consumed.";
            }
            if ((this.blockFlags & 1) == 1)
            {
                text = text + " All credit for link '" + this.linkName + "' has been consumed.";
            }
            if ((this.blockFlags & 8) == 8)
            {
                text = text + " A message is already being sent (or has not yet been settled) on link '" + this.linkName + "'.";
            }
            return text;
        }
    }
}
