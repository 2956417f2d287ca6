/*
 * Holds the state of one link: credit and delivery counters, settle modes, names, handles, the
 * owning session and a bitmask of the conditions that block sending. Consume and ConsumeCredit
 * advance the delivery id and spend credit. UpdateFlowState sets or clears single bits of that
 * mask and reports when the link turns ready. GetBlockedMessage turns the mask into text. Several
 * members read the session, so SetSessionHandle has to be called before any of them.
 */
using System;
using System.Data.Common;
namespace Archiving
{
	// Holds the credit, delivery and window state of a link.
	internal sealed class LinkState : ClaimBase
	{
		// Constructs a link state with its default values.
		public LinkState()
		{
			// ResetState overrides the field initializers, so its values are the real starting
			// state, for example a delivery count of 1024 and a window size of 256.
			ResetState();
		}

		// Member variables.
		private long creditValue = -1L;
		private long deliveryCountValue = -1L;
		private long nextDeliveryId = -1L;
		private long remoteCredit = -1L;
		private long lastDeliveryId = -1L;
		private int mode = -1;
		private int senderSettleMode = -1;
		private int state = -1;
		private int receiverSettleMode = -1;
		private string linkName = "";
		private long linkHandle = -1L;
		private string linkSource = "";
		private string linkTarget = "";
		private int linkRole = -1;
		private long linkMaxSize = -1L;
		private bool linkOpen = false;
		private int flags = 0;
		private ValueField linkHandleValue = null;

		// The session this link belongs to
		private Session session = null;

		// Flags for the conditions that block sending
		private int blockedFlags = 0;
		private int linkIndex = 0;

		private long bufferSize = 1024L;
		private long windowSize = 0L;

		public long GetCreditValue()
		{
			return this.creditValue;
		}
		
		public long GetDeliveryCountValue()
		{
			return this.deliveryCountValue;
		}
		
		public long GetNextDeliveryId()
		{
			return this.nextDeliveryId;
		}

		public long GetRemoteCredit()
		{
			return this.remoteCredit;
		}
		
		public long GetLastDeliveryId()
		{
			return this.lastDeliveryId;
		}
		
		public int GetSenderSettleMode()
		{
			return this.senderSettleMode;
		}
		
		public int GetReceiverSettleMode()
		{
			return this.receiverSettleMode;
		}
		
		public int GetState()
		{
			return this.state;
		}
		
		public string GetLinkNameValue()
		{
			return this.linkName;
		}
		
		public long GetLinkHandle()
		{
			return this.linkHandle;
		}
		
		public string GetLinkSource()
		{
			return this.linkSource;
		}

		public string GetLinkTarget()
		{
			return this.linkTarget;
		}
		
		public int GetLinkRole()
		{
			return this.linkRole;
		}
		
		public long GetLinkMaxSize()
		{
			return this.linkMaxSize;
		}

		public bool IsLinkOpen()
		{
			return this.linkOpen;
		}
        
		public bool IsReady()
		{
			return this.blockedFlags == 0;
		}

		public string GetSessionName()
		{
			// Needs a session set through SetSessionHandle, because ResetState leaves the
			// reference null.
			string name = this.session.GetLabel();
			return name;
		}
        
		public long GetBufferSize()
		{
			return this.bufferSize;
		}
        
		public long GetWindowSize()
		{
			return this.windowSize;
		}

		public int GetFlags()
		{
			return this.flags;
		}
        
		public ValueField GetLinkHandleValue()
		{
			return this.linkHandleValue;
		}
        
		public Session GetSessionHandle()
		{
			return this.session;
		}
        
		public int GetLinkIndex()
		{
			return this.linkIndex;
		}

		public void SetCreditValue(long value)
		{
			this.creditValue = value;
		}
		
		public void SetDeliveryCountValue(long value)
		{
			this.deliveryCountValue = value;
		}

		public void SetNextDeliveryId(long value)
		{
			this.nextDeliveryId = value;
		}

		public void SetRemoteCredit(long value)
		{
			this.remoteCredit = value;
		}
		
		public void SetLastDeliveryId(long value)
		{
			this.lastDeliveryId = value;
		}
		
		public void SetMode(int value)
		{
			this.mode = value;
		}
		
		public void SetSenderSettleMode(int value)
		{
			this.senderSettleMode = value;
		}
		
		public void SetReceiverSettleMode(int value)
		{
			this.receiverSettleMode = value;
		}
		
		public void SetState(int value)
		{
			this.state = value;
		}
		
		public void SetLinkNameValue(string name)
		{
			this.linkName = name;
		}
		
		public void SetLinkHandle(long value)
		{
			this.linkHandle = value;
		}
		
		public void SetLinkSource(string value)
		{
			this.linkSource = value;
		}

		public void SetLinkTarget(string value)
		{
			this.linkTarget = value;
		}
		
		public void SetLinkRole(int value)
		{
			this.linkRole = value;
		}
		
		public void SetLinkOpen(bool value)
		{
			this.linkOpen = value;
		}
		
		public void SetWindowSize(long value)
		{
			this.windowSize = value;
		}
        
		public void SetFlags(int value)
		{
			this.flags = value;
		}
 
		public void SetLinkHandleValue(ValueField value)
		{
			this.linkHandleValue = value;
		}
        
		public void SetSessionHandle(Session value)
		{
			this.session = value;
		}

		public void SetLinkIndex(int value)
		{
			this.linkIndex = value;
		}

		// Returns true if a message is already being sent on this link.
		public bool IsBlocked()
		{
			// Tests bit 8 only, so this can return false while credit or the window still blocks
			// the link.
			return (this.blockedFlags & 8) == 8;
		}

		// Advances the delivery id, consumes one credit and updates the credit condition.
		public void Consume()
		{
			// deliveryCountValue serves as the remaining credit; from the reset values 0 and 1024,
			// one call leaves 1 and 1023, and the next step sets bit 1 once the count reaches 0.
			++this.nextDeliveryId;
			--this.deliveryCountValue;

			UpdateFlowState(0);
		}
        
		// Advances the delivery id and consumes one credit.
		public void ConsumeCredit()
		{
			// Makes the same counter changes as Consume but leaves the blocking bits alone, so the
			// caller must run UpdateFlowState(0) if bit 1 should follow the count.
			++this.nextDeliveryId;
			--this.deliveryCountValue;
		}
		
		// Updates the blocking conditions for the given kind of check.
		// Returns true if the link has just become ready.
		public bool UpdateFlowState(int fkey)
		{
			// With sender settle mode 1 the mask is never changed and the call returns false.
			if(this.senderSettleMode == 1)
				return false;
			
			// Ready state before the change, so the result can report only a move from blocked to
			// ready.
			bool old = IsReady();

			if(fkey == 0)
			{
				// A count of zero or below sets bit 1, and a positive count clears it.
				if(this.deliveryCountValue <= 0)
				{
					this.blockedFlags = this.blockedFlags | 1;
				}
				else
				{
					this.blockedFlags = this.blockedFlags & ~1;
				}
			}
			else if(fkey == 1)
			{
				// Reads the session's window, so this branch needs a session.
				if(this.session.GetWindowSize() <= 0)
				{
					this.blockedFlags = this.blockedFlags | 2;		
				}
				else
				{
					this.blockedFlags = this.blockedFlags & ~2;				
				}
			}
			else if(fkey == 2)
			{
				// fkeys 2 and 3 set and clear bit 4, and 4 and 5 set and clear bit 8; any other
				// fkey changes nothing but still returns false.
				this.blockedFlags = this.blockedFlags | 4;		
			}
			else if(fkey == 3)
			{
				this.blockedFlags = this.blockedFlags & ~4;		
			}
			else if(fkey == 4)
			{
				this.blockedFlags = this.blockedFlags | 8;
			}
			else if(fkey == 5)
			{
				this.blockedFlags = this.blockedFlags & ~8;
			}

			// For example, with the mask at 1 and credit restored, fkey 0 clears it to 0, old is
			// false and true is returned; an identical second call returns false.
			bool became_ready = IsReady() && !old;
					
			return became_ready;
		}

		// Copies the values of another link state into this one.
		public void CopyFrom(LinkState x)
		{
			// session, linkHandleValue, linkIndex and blockedFlags are not copied and keep this
			// object's values.
			this.creditValue = x.creditValue;
			this.deliveryCountValue = x.deliveryCountValue;
			this.nextDeliveryId = x.nextDeliveryId;
			this.remoteCredit = x.remoteCredit;
			this.lastDeliveryId = x.lastDeliveryId;
			this.mode = x.mode;
			this.senderSettleMode = x.senderSettleMode;
			this.state = x.state;
			this.receiverSettleMode = x.receiverSettleMode;
			this.linkName = x.linkName;
			this.linkHandle = x.linkHandle;
			this.linkSource = x.linkSource;
			this.linkTarget = x.linkTarget;
			this.linkRole = x.linkRole;
			this.linkMaxSize = x.linkMaxSize;
			this.linkOpen = x.linkOpen;

			this.bufferSize = x.deliveryCountValue;
			this.windowSize = x.windowSize;
			this.flags = x.flags;
		}

		// Resets this link state.
		public void ResetState()
		{
			this.creditValue = -1L;
			this.deliveryCountValue = 1024L;

			this.nextDeliveryId = 0L;
			this.remoteCredit = -1L;
			this.lastDeliveryId = -1L;
			this.mode = -1;
			this.senderSettleMode = 0;
			this.state = 0;
			this.receiverSettleMode = 2;
			this.linkName = "";
			this.linkHandle = 1073741824L;
			this.linkSource = "";
			this.linkTarget = "";
			this.linkRole = -1;

			this.linkMaxSize = 0L;
			this.linkOpen = false;
			this.session = null;
			this.linkHandleValue = null;

			this.blockedFlags = 0;
			this.linkIndex = 0;

			this.bufferSize = 1024L;
			this.windowSize = 256L;
			
			this.flags = 0;
		}

		// Describes the conditions that currently block sending.
		public string GetBlockedMessage()
		{
			// Only bits 2, 1 and 8 add text, in that order, so a mask holding only bit 4 yields
			// the bare first sentence; bit 2 also reads the session label.
			string msgs = "Operation would block.";
			
			if((this.blockedFlags & 2) == 2)
            {
				msgs = msgs + " The outgoing window for session '" + this.session.GetLabel() + "' has been consumed.";
            }

            if((this.blockedFlags & 1) == 1)
            {
				msgs = msgs + " All credit for link '" + this.linkName + "' has been consumed.";
            }

			if((this.blockedFlags & 8) == 8)
			{
				msgs = msgs + " A message is already being sent (or has not yet been settled) on link '" + this.linkName + "'.";
			}

			return msgs;
		}
	}
}
