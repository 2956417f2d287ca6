/*
 * Holds the changing state of one sending link: credit, delivery count, settle modes, names,
 * limits, the owning session and the transfer in flight. Most members are plain get/set pairs. The
 * logic lives in blockedFlags, a bit set that ConsumeCreditAndMark and UpdateBlockedFlags maintain
 * and that IsIdle, HasBlockedFlag and GetBlockedReason read. The constructor calls ResetState, so
 * the field initializers are overwritten straight away.
 */
namespace Compression
{
	internal sealed class LinkEndpointState : AmqpEndpoint
	{
		public LinkEndpointState()
		{
			this.ResetState();
		}

		public long GetCredit()
		{
			long result = this.credit;
			return result;
		}

		public long GetDeliveryCount()
		{
			long result = this.deliveryCount;
			return result;
		}

		public long GetUnsettledCount()
		{
			long result = this.unsettledCount;
			return result;
		}

		public long GetMaxMessageSize()
		{
			long result = this.maxMessageSize;
			return result;
		}

		public int GetSenderSettleMode()
		{
			int result = this.senderSettleMode;
			return result;
		}

		public int GetDefaultSettleMode()
		{
			int result = this.defaultSettleMode;
			return result;
		}

		public int GetReceiverSettleMode()
		{
			int result = this.receiverSettleMode;
			return result;
		}

		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public long GetHandleLimit()
		{
			long result = this.handleLimit;
			return result;
		}

		public string GetTarget()
		{
			string result = this.target;
			return result;
		}

		public string GetSource()
		{
			string result = this.source;
			return result;
		}

		public int GetHandle()
		{
			int result = this.handle;
			return result;
		}

		public long GetLastDeliveryId()
		{
			long result = this.lastDeliveryId;
			return result;
		}

		public bool IsFlowing()
		{
			bool result = this.flowing;
			return result;
		}

		public bool IsIdle()
		{
			// Idle means no blocked bit is set; any one of bits 1, 2, 4 or 8 makes the link busy.
			bool result = this.blockedFlags == 0;
			return result;
		}

		public long GetBufferSize()
		{
			long result = this.bufferSize;
			return result;
		}

		public long GetMaxFrameSize()
		{
			long result = this.maxFrameSize;
			return result;
		}

		public int GetState()
		{
			int result = this.state;
			return result;
		}

		public MessageTransfer GetOutgoingTransfer()
		{
			MessageTransfer result = this.outgoingTransfer;
			return result;
		}

		public AmqpSession GetSession()
		{
			AmqpSession result = this.session;
			return result;
		}

		public int GetAttemptCount()
		{
			int result = this.attemptCount;
			return result;
		}

		public void SetLinkIdentifier(long value)
		{
			this.linkIdentifier = value;
		}

		public void SetCredit(long value)
		{
			this.credit = value;
		}

		public void SetDeliveryCount(long value)
		{
			this.deliveryCount = value;
		}

		public void SetUnsettledCount(long value)
		{
			this.unsettledCount = value;
		}

		public void SetMaxMessageSize(long value)
		{
			this.maxMessageSize = value;
		}

		public void SetWindowMode(int value)
		{
			this.windowMode = value;
		}

		public void SetSenderSettleMode(int value)
		{
			this.senderSettleMode = value;
		}

		public void SetDefaultSettleMode(int value)
		{
			this.defaultSettleMode = value;
		}

		public void SetReceiverSettleMode(int value)
		{
			this.receiverSettleMode = value;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public void SetHandleLimit(long value)
		{
			this.handleLimit = value;
		}

		public void SetTarget(string value)
		{
			this.target = value;
		}

		public void SetSource(string value)
		{
			this.source = value;
		}

		public void SetHandle(int value)
		{
			this.handle = value;
		}

		public void SetFlowing(bool value)
		{
			this.flowing = value;
		}

		public void SetMaxFrameSize(long value)
		{
			this.maxFrameSize = value;
		}

		public void SetState(int value)
		{
			this.state = value;
		}

		public void SetOutgoingTransfer(MessageTransfer value)
		{
			this.outgoingTransfer = value;
		}

		public void SetSession(AmqpSession value)
		{
			this.session = value;
		}

		public void SetAttemptCount(int value)
		{
			this.attemptCount = value;
		}

		public bool HasBlockedFlag()
		{
			// Bit 8 is the in-flight bit, set by condition 4 and cleared by condition 5 in
			// UpdateBlockedFlags.
			bool result = (this.blockedFlags & 8) == 8;
			return result;
		}

		/// <summary>
		/// Spends one credit on one delivery, then rechecks the credit bit, so dropping to 0 credit
		/// sets bit 1. Example: credit 1 and deliveryCount 5 become credit 0 and deliveryCount 6,
		/// and bit 1 is set unless senderSettleMode is 1.
		/// </summary>
		public void ConsumeCreditAndMark()
		{
			this.deliveryCount += 1L;
			this.credit -= 1L;
			this.UpdateBlockedFlags(0);
		}

		/// <summary>
		/// Makes the same counter update but leaves blockedFlags alone, so IsIdle does not change
		/// even when credit reaches 0.
		/// </summary>
		public void ConsumeCredit()
		{
			this.deliveryCount += 1L;
			this.credit -= 1L;
		}

		/// <summary>
		/// Changes one bit chosen by condition and returns true only when this call takes the link
		/// from blocked to idle. Condition 0 sets or clears bit 1 based on credit, 1 sets or clears
		/// bit 2 based on session.m(), 2 and 3 set and clear bit 4, and 4 and 5 set and clear bit
		/// 8; any other value changes nothing. Example: flags 1, credit raised to 3, condition 0
		/// clears bit 1, flags become 0 and the call returns true.
		/// </summary>
		public bool UpdateBlockedFlags(int condition)
		{
			bool result;
			// When senderSettleMode is 1, the flags are never touched and the call reports false.
			bool flag = this.senderSettleMode == 1;
			if (flag)
			{
				result = false;
				return result;
			}
			// The idle state is captured before the change so the return value can report only a
			// transition.
			bool flag2 = this.IsIdle();
			flag = (condition == 0);
			if (flag)
			{
				flag = (this.credit > 0L);
				if (flag)
				{
					// -2 has every bit set except bit 1, so the AND clears just that bit; -3, -5
					// and -9 do the same for bits 2, 4 and 8.
					this.blockedFlags &= -2;
				}
				else
				{
					this.blockedFlags |= 1;
				}
			}
			else
			{
				flag = (condition == 1);
				if (flag)
				{
					// Condition 1 needs session to be set. It is null after ResetState until
					// SetSession is called.
					flag = (this.session.m() > 0L);
					if (flag)
					{
						this.blockedFlags &= -3;
					}
					else
					{
						this.blockedFlags |= 2;
					}
				}
				else
				{
					flag = (condition == 2);
					if (flag)
					{
						this.blockedFlags |= 4;
					}
					else
					{
						flag = (condition == 3);
						if (flag)
						{
							this.blockedFlags &= -5;
						}
						else
						{
							flag = (condition == 4);
							if (flag)
							{
								this.blockedFlags |= 8;
							}
							else
							{
								flag = (condition == 5);
								if (flag)
								{
									this.blockedFlags &= -9;
								}
							}
						}
					}
				}
			}
			// Example: flags already 0 before the call gives false even though the link is idle,
			// because flag2 was already true.
			result = (this.IsIdle() && !flag2);
			return result;
		}

		/// <summary>
		/// Copies the link's settings and counters from other. session, outgoingTransfer,
		/// blockedFlags and attemptCount keep their current values.
		/// </summary>
		public void CopyFrom(LinkEndpointState other)
		{
			this.linkIdentifier = other.linkIdentifier;
			this.credit = other.credit;
			this.deliveryCount = other.deliveryCount;
			this.unsettledCount = other.unsettledCount;
			this.maxMessageSize = other.maxMessageSize;
			this.windowMode = other.windowMode;
			this.senderSettleMode = other.senderSettleMode;
			this.receiverSettleMode = other.receiverSettleMode;
			this.defaultSettleMode = other.defaultSettleMode;
			this.name = other.name;
			this.handleLimit = other.handleLimit;
			this.target = other.target;
			this.source = other.source;
			this.handle = other.handle;
			this.lastDeliveryId = other.lastDeliveryId;
			this.flowing = other.flowing;
			this.bufferSize = other.credit;
			this.maxFrameSize = other.maxFrameSize;
			this.state = other.state;
		}

		/// <summary>
		/// Puts the link back to its starting values: credit 1024, handle -1, default settle mode
		/// 2, max frame size 256, no session or transfer and no blocked bits.
		/// </summary>
		public void ResetState()
		{
			this.linkIdentifier = -1L;
			this.credit = 1024L;
			this.deliveryCount = 0L;
			this.unsettledCount = -1L;
			this.maxMessageSize = -1L;
			this.windowMode = -1;
			this.senderSettleMode = 0;
			this.receiverSettleMode = 0;
			this.defaultSettleMode = 2;
			this.name = "";
			this.handleLimit = 1073741824L;
			this.target = "";
			this.source = "";
			this.handle = -1;
			this.lastDeliveryId = 0L;
			this.flowing = false;
			this.session = null;
			this.outgoingTransfer = null;
			this.blockedFlags = 0;
			this.attemptCount = 0;
			this.bufferSize = 1024L;
			this.maxFrameSize = 256L;
			this.state = 0;
		}

		/// <summary>
		/// Appends one sentence for each set bit, in this order: session window (bit 2), link
		/// credit (bit 1), then message in flight (bit 8). Bit 4 adds nothing. Example: flags 9
		/// yields the base sentence plus the credit and in-flight sentences.
		/// </summary>
		public string GetBlockedReason()
		{
			string text = "Operation would block.";
			bool flag = (this.blockedFlags & 2) == 2;
			if (flag)
			{
				// This line calls session.f(), so session must be set whenever bit 2 can be on.
				// Bit 2 is only ever set by condition 1, which itself reads session.
				text = text + " The outgoing window for session '" + this.session.f() + "' has been consumed.";
			}
			flag = ((this.blockedFlags & 1) == 1);
			if (flag)
			{
				text = string.Concat(new string[]
				{
					text,
					" All credit for link '",
					this.name,
					"' has been consumed."
				});
			}
			flag = ((this.blockedFlags & 8) == 8);
			if (flag)
			{
				text = string.Concat(new string[]
				{
					text,
					" A message is already being sent (or has not yet been settled) on link '",
					this.name,
					"'."
				});
			}
			return text;
		}

		/// <summary>
		/// ResetState in the constructor replaces these initial values.
		/// </summary>
		private long linkIdentifier = -1L;

		private long credit = -1L;

		private long deliveryCount = -1L;

		private long unsettledCount = -1L;

		private long maxMessageSize = -1L;

		private int windowMode = -1;

		private int senderSettleMode = -1;

		private int receiverSettleMode = -1;

		private int defaultSettleMode = -1;

		private string name = "";

		private long handleLimit = -1L;

		private string target = "";

		private string source = "";

		private int handle = -1;

		private long lastDeliveryId = -1L;

		private bool flowing = false;

		private int state = 0;

		private MessageTransfer outgoingTransfer = null;

		private AmqpSession session = null;

		/// <summary>
		/// Bits: 1 means no credit, 2 means the session window is used up, 4 is set and cleared by
		/// conditions 2 and 3, and 8 means a message is in flight.
		/// </summary>
		private int blockedFlags = 0;

		private int attemptCount = 0;

		private long bufferSize = 1024L;

		private long maxFrameSize = 0L;
	}
}
