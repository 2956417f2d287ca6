/*
 * Tracks per-link counters, settings and a blocking state for sending. ConsumeCredit moves one
 * unit of credit into the delivery count and re-checks the credit block. UpdateStateFlags sets or
 * clears one bit of blockFlags per change code; IsIdle is true when no bit is set, and
 * BuildBlockedMessage turns the set bits into text. The window bit and its message read the linked
 * SessionState, so SetSession must come before UpdateStateFlags(1) and before BuildBlockedMessage
 * with bit 2 set. The constructor runs Reset, which sets the working starting values.
 */
namespace DataProvider
{
	internal sealed class LinkState : BaseComponent {
    /// <summary>
    /// The values written here are replaced at once by Reset in the constructor. For example,
    /// credit starts at 1024 and creditLimit at 256, not -1 and 0.
    /// </summary>
    long handle = -1;
    long credit = -1;
    long deliveryCount = -1;
    long deliveryId = -1;
    long lastDeliveryId = -1;
    int remoteHandle = -1;
    /// <summary>
    /// This is 0 after Reset and is returned by GetText. A value of 1 makes UpdateStateFlags leave
    /// the flags alone and return false.
    /// </summary>
    int state = -1;
    /// <summary>
    /// Returned by IsEnabled.
    /// </summary>
    int settleMode = -1;
    int rcvSettleMode = -1;
    string name = "";
    long maxMessageSize = -1;
    string targetAddress = "";
    string sourceAddress = "";
    int unsettledCount = -1;
    long settledCount = -1;
    bool drain = false;
    int messageFormat = 0;
    Message currentMessage = null;
    SessionState session = null;
    /// <summary>
    /// The bits are: 1 means credit is at or below 0, 2 means the session deadline is at or below
    /// 0, 4 is set and cleared by change codes 2 and 3, and 8 is reported by IsSending.
    /// </summary>
    int blockFlags = 0;
    int pendingCount = 0;
    long prefetch = 1024L;
    long creditLimit = 0L;

    public LinkState() : base() {
      Reset();
    }

    public long Credit() {
      long result = credit;
      return(result);
    }

    public long DeliveryCount() {
      long result = deliveryCount;
      return(result);
    }

    public long DeliveryId() {
      long result = deliveryId;
      return(result);
    }

    public long LastDeliveryId() {
      long result = lastDeliveryId;
      return(result);
    }

    public int GetText() {
      int result = state;
      return(result);
    }

    public int RcvSettleMode() {
      int result = rcvSettleMode;
      return(result);
    }

    public int IsEnabled() {
      int result = settleMode;
      return(result);
    }

    public string Name() {
      string result = name;
      return(result);
    }

    public long MaxMessageSize() {
      long result = this.maxMessageSize;
      return(result);
    }

    public string TargetAddress() {
      string result = targetAddress;
      return(result);
    }

    public string SourceAddress() {
      string result = this.sourceAddress;
      return(result);
    }

    public int UnsettledCount() {
      int result = this.unsettledCount;
      return(result);
    }

    public long SettledCount() {
      long result = this.settledCount;
      return(result);
    }

    public bool Drain() {
      bool result = this.drain;
      return(result);
    }

    public bool IsIdle() {
      // Any set bit counts as blocked, including bit 4, for which BuildBlockedMessage adds no
      // text.
      bool result = (blockFlags == 0);
      return(result);
    }

    public long Prefetch() {
      long result = prefetch;
      return(result);
    }

    public long CreditLimit() {
      long result = this.creditLimit;
      return(result);
    }

    public int MessageFormat() {
      int result = messageFormat;
      return(result);
    }

    public Message CurrentMessage() {
      Message result = currentMessage;
      return(result);
    }

    public SessionState Session() {
      SessionState result = session;
      return(result);
    }

    public int PendingCount() {
      int result = this.pendingCount;
      return(result);
    }

    public void SetHandle(long value) {
      handle = value;
    }

    public void SetCredit(long value) {
      credit = value;
    }

    public void SetDeliveryCount(long value) {
      deliveryCount = value;
    }

    public void SetDeliveryId(long value) {
      deliveryId = value;
    }

    public void SetLastDeliveryId(long value) {
      lastDeliveryId = value;
    }

    public void SetRemoteHandle(int value) {
      remoteHandle = value;
    }

    public void SetState(int value) {
      state = value;
    }

    public void SetRcvSettleMode(int value) {
      rcvSettleMode = value;
    }

    public void SetSettleMode(int value) {
      settleMode = value;
    }

    public void SetName(string value) {
      name = value;
    }

    public void SetMaxMessageSize(long value) {
      maxMessageSize = value;
    }

    public void SetTargetAddress(string value) {
      targetAddress = value;
    }

    public void SetSourceAddress(string value) {
      sourceAddress = value;
    }

    public void SetUnsettledCount(int value) {
      unsettledCount = value;
    }

    public void SetDrain(bool value) {
      drain = value;
    }

    public void SetCreditLimit(long value) {
      creditLimit = value;
    }

    public void SetMessageFormat(int value) {
      messageFormat = value;
    }

    public void SetCurrentMessage(Message value) {
      currentMessage = value;
    }

    public void SetSession(SessionState value) {
      session = value;
    }

    public void SetPendingCount(int value) {
      pendingCount = value;
    }

    public bool IsSending() {
      // Tests only bit 8, which UpdateStateFlags(4) sets and UpdateStateFlags(5) clears.
      bool result = ((blockFlags & 8) == 8);
      return(result);
    }
    
    /// <summary>
    /// For example, credit 1 and delivery count 5 become 0 and 6. UpdateStateFlags(0) then sets bit
    /// 1, because credit is no longer above 0.
    /// </summary>
    public void ConsumeCredit() {
    	deliveryCount++;
    	credit--;
    	UpdateStateFlags(0);
    }
    
    /// <summary>
    /// Counts the same way but leaves blockFlags alone. The credit bit is stale until a caller runs
    /// UpdateStateFlags(0).
    /// </summary>
    public void ConsumeCreditOnly() {
    	deliveryCount++;
    	credit--;
    }

    /// <summary>
    /// Returns true only when this one change takes the link from blocked to idle. A link in state
    /// 1 is not changed and always gives false.
    /// </summary>
    public bool UpdateStateFlags(int change) {
    	bool result;
    	bool closed = (state == 1);
    	if (!closed) {
    		// Captured before the change, so the result marks only a transition into idle.
    		bool wasIdle = IsIdle();

    		if (change == 0) {
    			// Credit of 0 or less sets bit 1, and any positive credit clears it.
    			if (credit <= 0) {
    				blockFlags |= 1;
    			} else {
    				blockFlags &= ~1;
    			}
  			} else if (change == 1) {
    			// Reads the session, so SetSession must have run. A deadline at or below 0 sets
    			// bit 2.
    			if (session.GetDeadline() <= 0) {
    				blockFlags |= 2;
    			} else {
    				blockFlags &= ~2;
    			}
    		} else if (change == 2) {
    			blockFlags |= 4;
    		} else if (change == 3) {
    			blockFlags &= ~4;
    		} else if (change == 4) {
    			blockFlags |= 8;
    		} else if (change == 5) {
    			blockFlags &= ~8;
    		}
    		
    		// Change codes outside 0 to 5 alter no bit, so IsIdle equals wasIdle and the result is
    		// false.
    		result = (IsIdle() && !wasIdle);
  		} else {
    		result = false;
  		}
  		return(result);
	}

  	/// <summary>
  	/// Copies counters and settings, but leaves blockFlags, session, currentMessage and
  	/// pendingCount of this instance as they were.
  	/// </summary>
  	public void CopyFrom(LinkState other) {
    	this.handle = other.handle;
    	this.credit = other.credit;
    	this.deliveryCount = other.deliveryCount;
    	this.deliveryId = other.deliveryId;
    	this.lastDeliveryId = other.lastDeliveryId;
    	this.remoteHandle = other.remoteHandle;
    	this.state = other.state;
    	this.settleMode = other.settleMode;
    	this.rcvSettleMode = other.rcvSettleMode;
    	this.name = other.name;
    	this.maxMessageSize = other.maxMessageSize;
    	this.targetAddress = other.targetAddress;
    	this.sourceAddress = other.sourceAddress;
    	this.unsettledCount = other.unsettledCount;
    	this.settledCount = other.settledCount;
    	this.drain = other.drain;
    	this.prefetch = other.credit;
    	this.creditLimit = other.creditLimit;
    	this.messageFormat = other.messageFormat;
  	}

  	/// <summary>
  	/// Sets credit and prefetch to 1024, creditLimit to 256, maxMessageSize to 1073741824 and
  	/// rcvSettleMode to 2. It also clears session, so the session must be set again before the
  	/// window check.
  	/// </summary>
  	public void Reset() {
    	handle = -1L;
    	credit = 1024L;
    	deliveryCount = 0L;
    	deliveryId = -1L;
    	lastDeliveryId = -1L;
    	remoteHandle = -1;
    	state = 0;
    	settleMode = 0;
    	rcvSettleMode = 2;
    	name = "";
    	maxMessageSize = 1073741824L;
    	targetAddress = "";
    	sourceAddress = "";
    	unsettledCount = -1;
    	settledCount = 0L;
    	drain = false;
    	session = null;
    	currentMessage = null;
    	blockFlags = 0;
    	pendingCount = 0;
    	prefetch = 1024L;
    	creditLimit = 256L;
    	messageFormat = 0;
  	}

  	/// <summary>
  	/// Sentences are appended in the order window, credit, sending. For example, bits 1 and 8 give
  	/// the base text plus the credit and sending sentences. Bit 2 reads the session label, so the
  	/// session must be set.
  	/// </summary>
  	public string BuildBlockedMessage() {
    	string message = "Operation would block.";
    	if ((blockFlags & 2) == 2) {
      		message = (message + (" The outgoing window for session '"
					  	+ (session.GetLabel() + "' has been consumed.")));
    	}
    	if ((blockFlags & 1) == 1) {
      		message = (message + (" All credit for link '"
					  	+ (name + "' has been consumed.")));
    	}
    	if ((blockFlags & 8) == 8) {
      		message = (message + (" A message is already being sent (or has not yet been settled) on link '"
					  	+ (name + "'.")));
    	}
    	return(message);
  	}
	}
}
