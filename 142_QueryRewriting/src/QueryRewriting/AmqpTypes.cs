/*
 * Defines a family of DescribedValue subclasses with typed getters and setters, each passing a
 * numbered index to inherited helpers; a getter and setter for the same property use the same
 * index. Most constructors pass a fixed descriptor number through DescribedValue.j to b and then a
 * format number to h. DeliveryOutcome keeps a handler's choices in private fields and writes them
 * as indexed values only inside Encode. LinkState tracks per-link counters and a bit set of
 * blocking reasons, and ApplyFlowAction reports when that set becomes empty. Message rebuilds its
 * typed sections from raw Section data, encodes them once into a cached byte array, and hands that
 * array out in chunks.
 */
using System.Collections;

namespace QueryRewriting
{
	/// <summary>
	/// Getters fall back to 4294967295 (2^32−1) for index 2, 65535 (2^16−1) for index 3 and 0 for
	/// index 4. Container id and host name at indices 0 and 1 can only be written here. Properties
	/// reads index 9, which this class never writes.
	/// </summary>
	sealed class Open2 : DescribedValue
	{
		public long MaxFrameSize()
		{
			long result = (long)this.O(this.g(2), 4294967295L);
			return result;
		}

		public int ChannelMax()
		{
			int result = (int)this.e(this.g(3), 65535U);
			return result;
		}

		public long IdleTimeout()
		{
			long result = (long)this.O(this.g(4), 0L);
			return result;
		}

		public Hashtable Properties()
		{
			Hashtable result = DescribedValue.gb(this.g(9));
			return result;
		}

		public void SetContainerId(string containerId)
		{
			this.j(DescribedValue.gs(containerId), 0);
		}

		public void SetHostName(string hostName)
		{
			this.j(DescribedValue.gs(hostName), 1);
		}

		public void SetMaxFrameSize(long maxFrameSize)
		{
			this.j(DescribedValue.F(maxFrameSize), 2);
		}

		public void SetChannelMax(int channelMax)
		{
			this.j(DescribedValue.m(channelMax), 3);
		}

		public void SetIdleTimeout(long idleTimeout)
		{
			this.j(DescribedValue.F(idleTimeout), 4);
		}

		/// <summary>
		/// The constructor only fixes descriptor 16 and format 192. Every property value is left
		/// for the setters.
		/// </summary>
		public Open2()
		{
			this.b(DescribedValue.j(16L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// RemoteChannel at index 0 can be read but this class offers no way to write it. HandleMax
	/// falls back to 2^32−1, while the other numeric getters fall back to 0.
	/// </summary>
	sealed class Begin2 : DescribedValue
	{
		public int RemoteChannel()
		{
			return (int)this.e(this.g(0), 0U);
		}

		public long NextOutgoingId()
		{
			return (long)this.O(this.g(1), 0L);
		}

		public long IncomingWindow()
		{
			return (long)this.O(this.g(2), 0L);
		}

		public long OutgoingWindow()
		{
			return (long)this.O(this.g(3), 0L);
		}

		public long HandleMax()
		{
			long result = (long)this.O(this.g(4), 4294967295L);
			return result;
		}

		public void SetNextOutgoingId(long nextOutgoingId)
		{
			this.j(DescribedValue.F(nextOutgoingId), 1);
		}

		public void SetIncomingWindow(long incomingWindow)
		{
			this.j(DescribedValue.F(incomingWindow), 2);
		}

		public void SetOutgoingWindow(long outgoingWindow)
		{
			this.j(DescribedValue.F(outgoingWindow), 3);
		}

		public void SetHandleMax(long handleMax)
		{
			this.j(DescribedValue.F(handleMax), 4);
		}

		public Begin2()
		{
			this.b(DescribedValue.j(17L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	sealed class Attach : DescribedValue
	{
		public string Name()
		{
			return this.T(this.g(0), (string)null);
		}

		public long Handle()
		{
			return (long)this.O(this.g(1), 0L);
		}

		public bool Role()
		{
			return this.F(this.g(2), false);
		}

		/// <summary>
		/// Both settle-mode getters call gl with no default argument, unlike the other getters
		/// here.
		/// </summary>
		public int SendSettleMode()
		{
			return this.gl(this.g(3));
		}

		public int ReceiveSettleMode()
		{
			return this.gl(this.g(4));
		}

		public long InitialDeliveryCount()
		{
			long result = (long)this.O(this.g(9), 0L);
			return result;
		}

		public long MaxMessageSize()
		{
			long result = (long)this.h(this.g(10), 0L);
			return result;
		}

		public bool HasSendSettleMode()
		{
			bool result = this.c(3U);
			return result;
		}

		public bool HasReceiveSettleMode()
		{
			bool result = this.c(4U);
			return result;
		}

		public bool HasSource()
		{
			bool result = this.c(5U);
			return result;
		}

		public bool HasInitialDeliveryCount()
		{
			bool result = this.c(9U);
			return result;
		}

		public bool HasMaxMessageSize()
		{
			bool result = this.c(10U);
			return result;
		}

		public void SetName(string name)
		{
			this.j(DescribedValue.gs(name), 0);
		}

		public void SetHandle(long handle)
		{
			this.j(DescribedValue.F(handle), 1);
		}

		public void SetRole(bool role)
		{
			this.j(DescribedValue.D(role), 2);
		}

		public void SetSendSettleMode(int sendSettleMode)
		{
			this.j(DescribedValue.e(sendSettleMode), 3);
		}

		public void SetReceiveSettleMode(int receiveSettleMode)
		{
			this.j(DescribedValue.e(receiveSettleMode), 4);
		}

		/// <summary>
		/// Source and Target go to j as they are, with no conversion helper, and carry the
		/// descriptor their own constructors set (40 and 41).
		/// </summary>
		public void SetSource(Source source)
		{
			this.j(source, 5);
		}

		public void SetTarget(Target target)
		{
			this.j(target, 6);
		}

		public void SetInitialDeliveryCount(long initialDeliveryCount)
		{
			this.j(DescribedValue.F(initialDeliveryCount), 9);
		}

		/// <summary>
		/// MaxMessageSize is the only numeric field written through DescribedValue.j and read
		/// through h, while handles and counts use F and O. Change the read and the write together.
		/// </summary>
		public void SetMaxMessageSize(long maxMessageSize)
		{
			this.j(DescribedValue.j(maxMessageSize), 10);
		}

		public Attach()
		{
			this.b(DescribedValue.j(18L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Available at index 7 can be read and tested but has no setter. IncomingWindow at index 1 has
	/// a setter but no Has check. All numeric getters fall back to 0.
	/// </summary>
	sealed class Flow : DescribedValue
	{
		public long NextIncomingId()
		{
			return (long)this.O(this.g(0), 0L);
		}

		public long IncomingWindow()
		{
			return (long)this.O(this.g(1), 0L);
		}

		public long NextOutgoingId()
		{
			long result = (long)this.O(this.g(2), 0L);
			return result;
		}

		public long OutgoingWindow()
		{
			long result = (long)this.O(this.g(3), 0L);
			return result;
		}

		public long Handle()
		{
			long result = (long)this.O(this.g(4), 0L);
			return result;
		}

		public long DeliveryCount()
		{
			long result = (long)this.O(this.g(5), 0L);
			return result;
		}

		public long LinkCredit()
		{
			long result = (long)this.O(this.g(6), 0L);
			return result;
		}

		public long Available()
		{
			long result = (long)this.O(this.g(7), 0L);
			return result;
		}

		public bool Drain()
		{
			bool result = this.F(this.g(8), false);
			return result;
		}

		public bool HasNextIncomingId()
		{
			bool result = this.c(0U);
			return result;
		}

		public bool HasNextOutgoingId()
		{
			bool result = this.c(2U);
			return result;
		}

		public bool HasOutgoingWindow()
		{
			bool result = this.c(3U);
			return result;
		}

		public bool HasHandle()
		{
			bool result = this.c(4U);
			return result;
		}

		public bool HasDeliveryCount()
		{
			bool result = this.c(5U);
			return result;
		}

		public bool HasLinkCredit()
		{
			bool result = this.c(6U);
			return result;
		}

		public bool HasAvailable()
		{
			bool result = this.c(7U);
			return result;
		}

		public void SetNextIncomingId(long nextIncomingId)
		{
			this.j(DescribedValue.F(nextIncomingId), 0);
		}

		public void SetIncomingWindow(long incomingWindow)
		{
			this.j(DescribedValue.F(incomingWindow), 1);
		}

		public void SetNextOutgoingId(long nextOutgoingId)
		{
			this.j(DescribedValue.F(nextOutgoingId), 2);
		}

		public void SetOutgoingWindow(long outgoingWindow)
		{
			this.j(DescribedValue.F(outgoingWindow), 3);
		}

		public void SetHandle(long handle)
		{
			this.j(DescribedValue.F(handle), 4);
		}

		public void SetDeliveryCount(long deliveryCount)
		{
			this.j(DescribedValue.F(deliveryCount), 5);
		}

		public void SetLinkCredit(long linkCredit)
		{
			this.j(DescribedValue.F(linkCredit), 6);
		}

		public void SetDrain(bool drain)
		{
			this.j(DescribedValue.D(drain), 8);
		}

		public Flow()
		{
			this.b(DescribedValue.j(19L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	sealed class Transfer : DescribedValue
	{
		public long Handle()
		{
			long result = (long)this.O(this.g(0), 0L);
			return result;
		}

		public long DeliveryId()
		{
			long result = (long)this.O(this.g(1), 0L);
			return result;
		}

		public bool Settled()
		{
			bool result = this.F(this.g(4), false);
			return result;
		}

		public bool More()
		{
			bool result = this.F(this.g(5), false);
			return result;
		}

		public int ReceiveSettleMode()
		{
			return this.gl(this.g(6));
		}

		/// <summary>
		/// base.c is the same call the other classes make as this.c, since Transfer declares no c
		/// of its own.
		/// </summary>
		public bool HasDeliveryId()
		{
			bool result = base.c(1U);
			return result;
		}

		public void SetHandle(long handle)
		{
			this.j(DescribedValue.F(handle), 0);
		}

		public void SetDeliveryId(long deliveryId)
		{
			this.j(DescribedValue.F(deliveryId), 1);
		}

		public void SetDeliveryTag(byte[] deliveryTag)
		{
			this.j(DescribedValue.Z(deliveryTag), 2);
		}

		public void SetMessageFormat(long messageFormat)
		{
			this.j(DescribedValue.F(messageFormat), 3);
		}

		public void SetSettled(bool settled)
		{
			this.j(DescribedValue.D(settled), 4);
		}

		public void SetMore(bool more)
		{
			this.j(DescribedValue.D(more), 5);
		}

		public void SetReceiveSettleMode(int receiveSettleMode)
		{
			this.j(DescribedValue.e(receiveSettleMode), 6);
		}

		public void SetAborted(bool aborted)
		{
			this.j(DescribedValue.D(aborted), 9);
		}

		public void SetBatchable(bool batchable)
		{
			this.j(DescribedValue.D(batchable), 10);
		}

		/// <summary>
		/// Every new Transfer gets batchable true at index 10 and message format 0 at index 3,
		/// after descriptor 20 and format 192 are in place. Callers change them only by calling the
		/// setters again.
		/// </summary>
		public Transfer()
		{
			this.b(DescribedValue.j(20L));
			this.h(192);
			this.SetBatchable(true);
			this.SetMessageFormat(0L);
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// LastDeliveryId at index 2 can be read and tested but is never written here. Role at index 0
	/// can only be written.
	/// </summary>
	sealed class Disposition : DescribedValue
	{
		public long FirstDeliveryId()
		{
			long result = (long)this.O(this.g(1), 0L);
			return result;
		}

		public long LastDeliveryId()
		{
			long result = (long)this.O(this.g(2), 0L);
			return result;
		}

		public bool Settled()
		{
			bool result = this.F(this.g(3), false);
			return result;
		}

		/// <summary>
		/// Builds a new DeliveryOutcome on every call and fills it from index 4 through gI with no
		/// null check. Unlike the Error getters, it therefore never returns null.
		/// </summary>
		public DeliveryOutcome State()
		{
			DeliveryOutcome outcome = new DeliveryOutcome();
			outcome.gI(this.g(4));
			DeliveryOutcome result = outcome;
			return result;
		}

		public bool HasLastDeliveryId()
		{
			bool result = this.c(2U);
			return result;
		}

		public void SetRole(bool role)
		{
			this.j(DescribedValue.D(role), 0);
		}

		public void SetFirstDeliveryId(long firstDeliveryId)
		{
			this.j(DescribedValue.F(firstDeliveryId), 1);
		}

		public void SetSettled(bool settled)
		{
			this.j(DescribedValue.D(settled), 3);
		}

		public void SetState(DeliveryOutcome state)
		{
			this.j(state, 4);
		}

		public void SetBatchable(bool batchable)
		{
			this.j(DescribedValue.D(batchable), 5);
		}

		/// <summary>
		/// Batchable defaults to true at index 5 for every new Disposition.
		/// </summary>
		public Disposition()
		{
			this.b(DescribedValue.j(21L));
			this.h(192);
			this.SetBatchable(true);
		}
	}
}

namespace QueryRewriting
{
	sealed class Detach : DescribedValue
	{
		public long Handle()
		{
			return (long)this.O(this.g(0), 0L);
		}

		/// <summary>
		/// Delegates to ErrorCondition.FromDescribed, so this returns null when index 2 yields null
		/// or that value's D() is true.
		/// </summary>
		public ErrorCondition Error()
		{
			ErrorCondition result = ErrorCondition.FromDescribed(this.g(2));
			return result;
		}

		public void SetHandle(long handle)
		{
			this.j(DescribedValue.F(handle), 0);
		}

		public void SetClosed(bool closed)
		{
			this.j(DescribedValue.D(closed), 1);
		}

		public Detach()
		{
			this.b(DescribedValue.j(22L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Only reads the error at index 0. Unlike Close2, it has no SetError.
	/// </summary>
	sealed class End2 : DescribedValue
	{
		public ErrorCondition Error()
		{
			ErrorCondition result = ErrorCondition.FromDescribed(this.g(0));
			return result;
		}

		public End2()
		{
			this.b(DescribedValue.j(23L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	sealed class Close2 : DescribedValue
	{
		public void SetError(ErrorCondition error)
		{
			this.j(error, 0);
		}

		public ErrorCondition Error()
		{
			ErrorCondition result = ErrorCondition.FromDescribed(this.g(0));
			return result;
		}

		public Close2()
		{
			this.b(DescribedValue.j(24L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	sealed class ErrorCondition : DescribedValue
	{
		public ErrorCondition()
		{
			this.b(DescribedValue.j(29L));
			this.h(192);
		}

		/// <summary>
		/// Repeats the descriptor 29 and format 192 setup of the parameterless constructor, then
		/// places the condition at index 0 and the description at index 1.
		/// </summary>
		public ErrorCondition(string condition, string description)
		{
			this.b(DescribedValue.j(29L));
			this.h(192);
			this.SetCondition(condition);
			this.SetDescription(description);
		}

		/// <summary>
		/// Condition falls back to null while Description falls back to an empty string, so a
		/// missing condition and a missing description read back differently.
		/// </summary>
		public string Condition()
		{
			return this.v(this.g(0), (string)null);
		}

		public string Description()
		{
			return this.T(this.g(1), "");
		}

		/// <summary>
		/// Info converts index 2 with gc, whereas Open2.Properties uses gb; both hand back a
		/// Hashtable.
		/// </summary>
		public Hashtable Info()
		{
			return DescribedValue.gc(this.g(2));
		}

		public bool HasDescription()
		{
			bool result = this.c(1U);
			return result;
		}

		public bool HasInfo()
		{
			bool result = this.c(2U);
			return result;
		}

		/// <summary>
		/// The condition is converted with gg and the description with gs, and they are read back
		/// through v and T. Change each write/read pair together.
		/// </summary>
		public void SetCondition(string condition)
		{
			this.j(DescribedValue.gg(condition), 0);
		}

		public void SetDescription(string description)
		{
			this.j(DescribedValue.gs(description), 1);
		}

		/// <summary>
		/// Returns null when value is null or value.D() is true; otherwise it returns a new
		/// ErrorCondition filled from value by gI. For example, a Detach whose index-2 value
		/// reports D() true gets null back, and Detach.Error returns that null unchanged.
		/// </summary>
		public static ErrorCondition FromDescribed(DescribedValue value)
		{
			ErrorCondition result = (value != null) && !value.D() ? new ErrorCondition() : null;
			if (result != null)
			{
				result.gI(value);
			}
			return result;
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Writes address and durable at indices 0 and 1, and the filter at index 7. Indices 2 to 6 are
	/// not touched here.
	/// </summary>
	sealed class Source : DescribedValue
	{
		public Source()
		{
			this.b(DescribedValue.j(40L));
			this.h(192);
		}

		public void SetAddress(string address)
		{
			this.j(DescribedValue.gs(address), 0);
		}

		public void SetDurable(long durable)
		{
			this.j(DescribedValue.F(durable), 1);
		}

		/// <summary>
		/// The filter text is not written directly; BuildFilter wraps it in a separate value, and
		/// that wrapper goes to index 7.
		/// </summary>
		public void SetFilter(string filter)
		{
			this.j(this.BuildFilter(filter), 7);
		}

		/// <summary>
		/// Builds a value with format 193 that holds the text "selector" at index 0 and the filter
		/// at index 1, and the filter carries its own descriptor number. No check on filter happens
		/// here, so an empty filter still produces both entries.
		/// </summary>
		private DescribedValue BuildFilter(string filter)
		{
			DescribedValue map = new DescribedValue();
			map.h(193);
			map.j(DescribedValue.gg("selector"), 0);
			DescribedValue selector = DescribedValue.gs(filter);
			selector.b(DescribedValue.j(77567109365764L));
			map.j(selector, 1);
			DescribedValue result = map;
			return result;
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Follows the same pattern as Source with descriptor 41, but offers only address and durable.
	/// </summary>
	sealed class Target : DescribedValue
	{
		public Target()
		{
			this.b(DescribedValue.j(41L));
			this.h(192);
		}

		public void SetAddress(string address)
		{
			this.j(DescribedValue.gs(address), 0);
		}

		public void SetDurable(long durable)
		{
			this.j(DescribedValue.F(durable), 1);
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Two numbering schemes meet here. outcomeKind 0–3 selects what Encode writes, and
	/// OutcomeKind() maps the number reported by RM() back onto the same values, plus 4 for 35.
	/// </summary>
	sealed class DeliveryOutcome : DescribedValue
	{
		/// <summary>
		/// These fields hold a handler's choices and reach the indexed values only in Encode. The
		/// public getters such as RejectCondition read the indexed values, not these fields.
		/// </summary>
		private string rejectCondition = "";

		private string rejectDescription = "";

		private bool deliveryFailed = false;

		private bool undeliverableHere = false;

		private string messageAnnotations = "";

		private int outcomeKind = 0;

		private bool inEventHandler = false;

		/// <summary>
		/// Maps 35→4, 36→0, 37→1, 38→2 and 39→3, and any other value to −1. For example, kind 1 is
		/// encoded under 37, so when RM() later reports 37 this returns 1 again.
		/// </summary>
		public int OutcomeKind()
		{
			int result;
			switch ((int)this.RM())
			{
				case 35:
					result = 4;
					break;
				case 36:
					result = 0;
					break;
				case 37:
					result = 1;
					break;
				case 38:
					result = 2;
					break;
				case 39:
					result = 3;
					break;
				default:
					result = -1;
					break;
			}
			return result;
		}

		/// <summary>
		/// Kinds 0 and 2 write only a descriptor, with format 69. Kind 1 adds an ErrorCondition
		/// built from the stored reject strings at index 0. Kind 3 writes the two flags at indices
		/// 0 and 1; when StringHelper2.LL returns false for the annotation text, that text is
		/// parsed with gD, and InteropException 202 is thrown if i() is false. Any other kind,
		/// including 4, matches no case, and base.Encode runs with whatever descriptor and format
		/// were already set.
		/// </summary>
		public override byte[] Encode()
		{
			switch (this.outcomeKind)
			{
				case 0:
					this.b(DescribedValue.j(36L));
					this.h(69);
					break;
				case 1:
					this.b(DescribedValue.j(37L));
					this.h(192);
					this.j(new ErrorCondition(this.rejectCondition, this.rejectDescription), 0);
					break;
				case 2:
					this.b(DescribedValue.j(38L));
					this.h(69);
					break;
				case 3:
					this.b(DescribedValue.j(39L));
					this.h(192);
					this.j(DescribedValue.D(this.deliveryFailed), 0);
					this.j(DescribedValue.D(this.undeliverableHere), 1);
					if (!StringHelper2.LL(this.messageAnnotations))
					{
						DescribedValue annotations = new DescribedValue();
						annotations.gD(this.messageAnnotations);
						if (annotations.i())
						{
							this.j(annotations, 2);
						}
						else
						{
							throw new InteropException(202, "Invalid JSON supplied for modified message annotations.");
						}
					}
					break;
			}
			return base.Encode();
		}

		/// <summary>
		/// Also clears inEventHandler, so after a reset the guarded setters throw 606 until
		/// SetInEventHandler(true) is called again. outcomeKind returns to 0.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.rejectCondition = "";
			this.rejectDescription = "";
			this.deliveryFailed = false;
			this.undeliverableHere = false;
			this.messageAnnotations = "";
			this.outcomeKind = 0;
			this.inEventHandler = false;
		}

		public void SetRejectErrorCondition(string condition)
		{
			// The field is assigned only after the guard passes, so a rejected call leaves the
			// previous value in place. The other guarded setters follow the same order.
			this.EnsureInEventHandler("RejectErrorCondition");
			this.rejectCondition = condition;
		}

		public void SetRejectErrorDescription(string description)
		{
			this.EnsureInEventHandler("RejectErrorDescription");
			this.rejectDescription = description;
		}

		public void SetModifiedDeliveryFailed(bool failed)
		{
			this.EnsureInEventHandler("ModifiedDeliveryFailed");
			this.deliveryFailed = failed;
		}

		public void SetModifiedUndeliverableHere(bool undeliverable)
		{
			this.EnsureInEventHandler("ModifiedUndeliverableHere");
			this.undeliverableHere = undeliverable;
		}

		public void SetModifiedMessageAnnotations(string annotations)
		{
			this.EnsureInEventHandler("ModifiedMessageAnnotations");
			this.messageAnnotations = annotations;
		}

		/// <summary>
		/// Has no handler guard, unlike the five property setters, and accepts any int. Values
		/// outside 0–3 make Encode add nothing of its own.
		/// </summary>
		public void SetOutcomeKind(int kind)
		{
			this.outcomeKind = kind;
		}

		/// <summary>
		/// Returns an empty string unless OutcomeKind() is 1, and also when index 0 gives no
		/// ErrorCondition. Otherwise it returns Condition(), which can itself be null.
		/// </summary>
		public string RejectCondition()
		{
			string result;
			if (this.OutcomeKind() != 1)
			{
				result = "";
			}
			else
			{
				ErrorCondition error = ErrorCondition.FromDescribed(this.g(0));
				result = ((error == null) ? "" : error.Condition());
			}
			return result;
		}

		/// <summary>
		/// Gated the same way as RejectCondition, but Description() falls back to an empty string
		/// rather than null.
		/// </summary>
		public string RejectDescription()
		{
			string result;
			if (this.OutcomeKind() != 1)
			{
				result = "";
			}
			else
			{
				ErrorCondition error = ErrorCondition.FromDescribed(this.g(0));
				result = ((error == null) ? "" : error.Description());
			}
			return result;
		}

		/// <summary>
		/// Reads index 0 only when OutcomeKind() is 3. For every other kind the answer is false,
		/// whatever the private deliveryFailed field holds.
		/// </summary>
		public bool ModifiedDeliveryFailed()
		{
			bool result;
			if (this.OutcomeKind() == 3)
			{
				result = this.F(this.g(0), false);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool ModifiedUndeliverableHere()
		{
			bool result;
			if (this.OutcomeKind() == 3)
			{
				result = this.F(this.g(1), false);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Needs kind 3 and a non-null index 2; pretty is passed to gO unchanged.
		/// </summary>
		public string ModifiedMessageAnnotations(bool pretty)
		{
			string result;
			if (this.OutcomeKind() == 3 && this.g(2) != null)
			{
				result = this.g(2).gO(pretty);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public void SetInEventHandler(bool value)
		{
			this.inEventHandler = value;
		}

		/// <summary>
		/// Throws InteropException 606 naming the property when inEventHandler is false. Only
		/// SetInEventHandler and Reset change that flag.
		/// </summary>
		private void EnsureInEventHandler(string propertyName)
		{
			if (!this.inEventHandler)
			{
				throw new InteropException(606, propertyName + " cannot be set outside of the MessageIn event handler.");
			}
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Declares no constructor, so no descriptor or format is set for it here. It only reads index
	/// 0 through gN.
	/// </summary>
	sealed class SaslMechanisms : DescribedValue
	{
		public string[] Mechanisms()
		{
			string[] result = this.gN(this.g(0));
			return result;
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// The mechanism is converted with gg, the response bytes with Z and the host name with gs, at
	/// indices 0, 1 and 2.
	/// </summary>
	sealed class SaslInit : DescribedValue
	{
		public SaslInit()
		{
			this.b(DescribedValue.j(65L));
			this.h(192);
		}

		public void SetMechanism(string mechanism)
		{
			this.j(DescribedValue.gg(mechanism), 0);
		}

		public void SetInitialResponse(byte[] response)
		{
			this.j(DescribedValue.Z(response), 1);
		}

		public void SetHostname(string hostname)
		{
			this.j(DescribedValue.gs(hostname), 2);
		}
	}
}

namespace QueryRewriting
{
	sealed class SaslOutcome : DescribedValue
	{
		/// <summary>
		/// Accepts codes 0 through 4 inclusive and throws InteropException 600 for any other. For
		/// example, 3 is returned as is, while 5 or −1 throws.
		/// </summary>
		public int GetSaslCode()
		{
			int code = this.gl(this.g(0));
			int result;
			if (code >= 0 && code <= 4)
			{
				result = code;
			}
			else
			{
				throw new InteropException(600, "Invalid SASL Code.");
			}
			return result;
		}
	}
}

namespace QueryRewriting
{
	/// <summary>
	/// Sets only descriptor 112 and format 192. Message.DecodeSections uses the same 112 to pick
	/// the values it turns into a header.
	/// </summary>
	sealed class MessageHeader : DescribedValue
	{
		public MessageHeader()
		{
			this.b(DescribedValue.j(112L));
			this.h(192);
		}
	}
}

namespace QueryRewriting
{
	sealed class MessageProperties : DescribedValue
	{
		public MessageProperties()
		{
			this.b(DescribedValue.j(115L));
			this.h(192);
		}

		/// <summary>
		/// Returns an empty string when index 0 is null or its n() is 64. For n() of 161 or 177 it
		/// returns RS() directly; any other value is rendered by gO(pretty).
		/// </summary>
		public string GetMessageId(bool pretty)
		{
			DescribedValue id = this.g(0);
			string result;
			if (id == null || id.n() == 64)
			{
				result = "";
			}
			else
			{
				if (id.n() == 161 || id.n() == 177)
				{
					result = id.RS();
				}
				else
				{
					result = id.gO(pretty);
				}
			}
			return result;
		}

		public string ReplyTo()
		{
			return this.v(this.g(6), "");
		}

		public string CorrelationId()
		{
			return this.v(this.g(7), "");
		}

		/// <summary>
		/// When StringHelper2.LL is true for the input, null goes to the index instead of a
		/// converted value. Message id is converted with gs, while reply-to and correlation id use
		/// gg and are read back through v with an empty-string default.
		/// </summary>
		public void SetMessageId(string messageId)
		{
			this.j(StringHelper2.LL(messageId) ? null : DescribedValue.gs(messageId), 0);
		}

		public void SetReplyTo(string replyTo)
		{
			this.j(StringHelper2.LL(replyTo) ? null : DescribedValue.gg(replyTo), 6);
		}

		public void SetCorrelationId(string correlationId)
		{
			this.j(StringHelper2.LL(correlationId) ? null : DescribedValue.gg(correlationId), 7);
		}
	}
}

namespace QueryRewriting
{
	sealed class ApplicationProperties : DescribedValue
	{
		public ApplicationProperties()
		{
			this.b(DescribedValue.j(116L));
			this.h(193);
		}

		/// <summary>
		/// Uses format 193 when Ra() returns at most 255 bytes and 209 otherwise, then calls
		/// base.Encode. For example, 200 bytes keep 193 while 300 bytes switch to 209; the
		/// constructor's 193 is only the starting value.
		/// </summary>
		public override byte[] Encode()
		{
			byte[] array = this.Ra();
			this.h((array.Length <= 255) ? 193 : 209);
			return base.Encode();
		}
	}
}

namespace QueryRewriting
{
	sealed class LinkState : KeyBase
	{
		/// <summary>
		/// The constructor calls Reset at once, so these initializers are replaced. Several fields
		/// get different starting values there: credit 1024, delivery count 0, role 0, settle modes
		/// 0 and 2, buffer size 256.
		/// </summary>
		private long localHandle = -1L;

		private long linkCredit = -1L;

		private long deliveryCount = -1L;

		private long remoteHandle = -1L;

		private long lastDeliveryId = -1L;

		private int pendingState = -1;

		private int linkRole = -1;

		private int settleMode = -1;

		private int sendSettleMode = -1;

		private string linkName = "";

		private long maxMessageSize = -1L;

		private string sourceAddress = "";

		private string targetAddress = "";

		private int errorCode = -1;

		private long availableCount = -1L;

		private bool isDrain = false;

		private int flowMode = 0;

		private Message pendingMessage = null;

		private SessionState session = null;

		/// <summary>
		/// A bit set of blocking reasons. Bit 1 is set when credit is at or below zero and bit 2
		/// when the session's U() is at or below zero. Bits 4 and 8 are set and cleared by actions
		/// 2 to 5, and IsSending also reads bit 8. Zero means idle.
		/// </summary>
		private int blockFlags = 0;

		private int creditMode = 0;

		private long bufferLimit = 1024L;

		private long bufferSize = 0L;

		public LinkState()
		{
			this.Reset();
		}

		public long LinkCredit()
		{
			long result = this.linkCredit;
			return result;
		}

		public long DeliveryCount()
		{
			long result = this.deliveryCount;
			return result;
		}

		public long RemoteHandle()
		{
			long result = this.remoteHandle;
			return result;
		}

		public long LastDeliveryId()
		{
			long result = this.lastDeliveryId;
			return result;
		}

		public int LinkRole()
		{
			int result = this.linkRole;
			return result;
		}

		public int SendSettleMode()
		{
			int result = this.sendSettleMode;
			return result;
		}

		public int SettleMode()
		{
			int result = this.settleMode;
			return result;
		}

		public string LinkName()
		{
			string result = this.linkName;
			return result;
		}

		public long MaxMessageSize()
		{
			long result = this.maxMessageSize;
			return result;
		}

		public string SourceAddress()
		{
			string result = this.sourceAddress;
			return result;
		}

		public string TargetAddress()
		{
			string result = this.targetAddress;
			return result;
		}

		public int ErrorCode()
		{
			int result = this.errorCode;
			return result;
		}

		public long AvailableCount()
		{
			long result = this.availableCount;
			return result;
		}

		public bool IsDrain()
		{
			bool result = this.isDrain;
			return result;
		}

		public bool IsIdle()
		{
			bool result = this.blockFlags == 0;
			return result;
		}

		public long BufferLimit()
		{
			long result = this.bufferLimit;
			return result;
		}

		public long BufferSize()
		{
			long result = this.bufferSize;
			return result;
		}

		public int FlowMode()
		{
			int result = this.flowMode;
			return result;
		}

		public Message PendingMessage()
		{
			Message result = this.pendingMessage;
			return result;
		}

		public SessionState Session()
		{
			SessionState result = this.session;
			return result;
		}

		public int CreditMode()
		{
			int result = this.creditMode;
			return result;
		}

		public void SetLocalHandle(long handle)
		{
			this.localHandle = handle;
		}

		public void SetLinkCredit(long credit)
		{
			this.linkCredit = credit;
		}

		public void SetDeliveryCount(long count)
		{
			this.deliveryCount = count;
		}

		public void SetRemoteHandle(long handle)
		{
			this.remoteHandle = handle;
		}

		public void SetLastDeliveryId(long deliveryId)
		{
			this.lastDeliveryId = deliveryId;
		}

		public void SetPendingState(int state)
		{
			this.pendingState = state;
		}

		public void SetLinkRole(int role)
		{
			this.linkRole = role;
		}

		public void SetSendSettleMode(int mode)
		{
			this.sendSettleMode = mode;
		}

		public void SetSettleMode(int mode)
		{
			this.settleMode = mode;
		}

		public void SetLinkName(string name)
		{
			this.linkName = name;
		}

		public void SetMaxMessageSize(long size)
		{
			this.maxMessageSize = size;
		}

		public void SetSourceAddress(string address)
		{
			this.sourceAddress = address;
		}

		public void SetTargetAddress(string address)
		{
			this.targetAddress = address;
		}

		public void SetErrorCode(int code)
		{
			this.errorCode = code;
		}

		public void SetIsDrain(bool drain)
		{
			this.isDrain = drain;
		}

		public void SetBufferSize(long size)
		{
			this.bufferSize = size;
		}

		public void SetFlowMode(int mode)
		{
			this.flowMode = mode;
		}

		public void SetPendingMessage(Message message)
		{
			this.pendingMessage = message;
		}

		public void SetSession(SessionState value)
		{
			this.session = value;
		}

		public void SetCreditMode(int mode)
		{
			this.creditMode = mode;
		}

		/// <summary>
		/// Tests bit 8 only, which actions 4 and 5 of ApplyFlowAction set and clear.
		/// </summary>
		public bool IsSending()
		{
			bool result = (this.blockFlags & 8) == 8;
			return result;
		}

		/// <summary>
		/// Advances the delivery count, spends one credit, then re-checks only the credit bit. For
		/// example, credit 1 and count 5 become credit 0 and count 6 with bit 1 set, so IsIdle
		/// turns false. The transition result is thrown away.
		/// </summary>
		public void ConsumeCredit()
		{
			this.deliveryCount += 1L;
			this.linkCredit -= 1L;
			this.ApplyFlowAction(0);
		}

		/// <summary>
		/// Makes the same counter change as ConsumeCredit but leaves blockFlags alone. IsIdle and
		/// DescribeBlock keep the old credit state until action 0 is applied.
		/// </summary>
		public void DecrementCredit()
		{
			this.deliveryCount += 1L;
			this.linkCredit -= 1L;
		}

		/// <summary>
		/// Returns true only when this call moves the link from blocked to idle. It returns false
		/// when linkRole is 1, without touching flags, and for unknown actions, which change
		/// nothing. For example, flags 1 with credit now 5 and action 0 clears bit 1, flags become
		/// 0, and the result is true.
		/// </summary>
		public bool ApplyFlowAction(int action)
		{
			bool result;
			if (this.linkRole == 1)
			{
				result = false;
			}
			else
			{
				bool wasIdle = this.IsIdle();
				switch (action)
				{
					case 0:
					{
						if (this.linkCredit <= 0L)
						{
							this.blockFlags |= 1;
						}
						else
						{
							this.blockFlags &= -2;
						}
						break;
					}
					case 1:
					{
						// Action 1 reads session, which Reset sets to null, so SetSession must
						// come first.
						if (this.session.U() <= 0L)
						{
							this.blockFlags |= 2;
						}
						else
						{
							this.blockFlags &= -3;
						}
						break;
					}
					case 2:
					{
						this.blockFlags |= 4;
						break;
					}
					case 3:
					{
						this.blockFlags &= -5;
						break;
					}
					case 4:
					{
						this.blockFlags |= 8;
						break;
					}
					case 5:
					{
						this.blockFlags &= -9;
						break;
					}
				}
				result = (this.IsIdle() && !wasIdle);
			}
			return result;
		}

		/// <summary>
		/// Copies counters, modes, names and buffer settings, but not session, pendingMessage,
		/// blockFlags or creditMode; the copy keeps its own values for those.
		/// </summary>
		public void CopyFrom(LinkState other)
		{
			this.localHandle = other.localHandle;
			this.linkCredit = other.linkCredit;
			this.deliveryCount = other.deliveryCount;
			this.remoteHandle = other.remoteHandle;
			this.lastDeliveryId = other.lastDeliveryId;
			this.pendingState = other.pendingState;
			this.linkRole = other.linkRole;
			this.settleMode = other.settleMode;
			this.sendSettleMode = other.sendSettleMode;
			this.linkName = other.linkName;
			this.maxMessageSize = other.maxMessageSize;
			this.sourceAddress = other.sourceAddress;
			this.targetAddress = other.targetAddress;
			this.errorCode = other.errorCode;
			this.availableCount = other.availableCount;
			this.isDrain = other.isDrain;
			this.bufferLimit = other.bufferLimit;
			this.bufferSize = other.bufferSize;
			this.flowMode = other.flowMode;
		}

		/// <summary>
		/// maxMessageSize starts at 1073741824 (2^30), linkCredit and bufferLimit at 1024, and
		/// bufferSize at 256. Clearing blockFlags makes a reset link report idle.
		/// </summary>
		public void Reset()
		{
			this.localHandle = -1L;
			this.linkCredit = 1024L;
			this.deliveryCount = 0L;
			this.remoteHandle = -1L;
			this.lastDeliveryId = -1L;
			this.pendingState = -1;
			this.linkRole = 0;
			this.settleMode = 0;
			this.sendSettleMode = 2;
			this.linkName = "";
			this.maxMessageSize = 1073741824L;
			this.sourceAddress = "";
			this.targetAddress = "";
			this.errorCode = -1;
			this.availableCount = 0L;
			this.isDrain = false;
			this.session = null;
			this.pendingMessage = null;
			this.blockFlags = 0;
			this.creditMode = 0;
			this.bufferLimit = 1024L;
			this.bufferSize = 256L;
			this.flowMode = 0;
		}

		/// <summary>
		/// Appends one sentence per set bit, in the order 2, 1, 8; bit 4 adds nothing. Bit 2 reads
		/// session.m(), so session must be set whenever that bit is. For example, flags 3 give the
		/// base sentence, then the session sentence, then the credit sentence.
		/// </summary>
		public string DescribeBlock()
		{
			string text = "Operation would block.";
			if ((this.blockFlags & 2) == 2)
			{
				text = text + " The outgoing window for session '" + this.session.m() + "' has been consumed.";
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

namespace QueryRewriting
{
	sealed class Message : KeyBase
	{
		/// <summary>
		/// The constructor calls Reset, which turns this null into an empty string.
		/// </summary>
		private string rawText = null;

		/// <summary>
		/// Caches the output of EncodeSections. Once filled, every reader reuses it until Reset
		/// clears it, so section edits made after the first encode do not show up.
		/// </summary>
		private byte[] encoded = null;

		private int readOffset = 0;

		private LinkEndpoint link = null;

		private SessionState session = null;

		private LinkState linkState = null;

		private int channel = 0;

		private ObjectList sections = new ObjectList();

		private MessageHeader header = null;

		private DescribedValue deliveryAnnotations = null;

		private DescribedValue messageAnnotations = null;

		private MessageProperties properties = null;

		private ApplicationProperties applicationProperties = null;

		private DescribedValue body = null;

		private DescribedValue footer = null;

		private bool delivered = false;

		private long deliveryId = 0L;

		private int bodyType = 0;

		private bool modifiable = true;

		/// <summary>
		/// Direction 1 or 2 makes EnsureEditable throw; 0 permits edits.
		/// </summary>
		private int direction = 0;

		public Message()
		{
			this.Reset();
		}

		public string CorrelationId()
		{
			string result = (this.properties != null) ? this.properties.CorrelationId() : "";
			return result;
		}

		public string ReplyTo()
		{
			string result = (this.properties != null) ? this.properties.ReplyTo() : "";
			return result;
		}

		/// <summary>
		/// The pretty flag comes from IsLinkAvailable, which is true whenever no link is attached.
		/// </summary>
		public string GetMessageId()
		{
			string result = (this.properties != null) ? this.properties.GetMessageId(this.IsLinkAvailable()) : "";
			return result;
		}

		public bool IsModifiable()
		{
			bool result = this.modifiable;
			return result;
		}

		/// <summary>
		/// Checks direction before creating properties, so a rejected edit leaves no empty
		/// MessageProperties behind.
		/// </summary>
		public void SetMessageId(string messageId)
		{
			this.EnsureEditable();
			if (this.properties == null)
			{
				this.properties = new MessageProperties();
			}
			this.properties.SetMessageId(messageId);
		}

		public void SetModifiable(bool value)
		{
			this.modifiable = value;
		}

		public void SetDirection(int value)
		{
			this.direction = value;
		}

		public int BodyType()
		{
			int result = this.bodyType;
			return result;
		}

		public SessionState Session()
		{
			SessionState result = this.session;
			return result;
		}

		public LinkState GetLinkState()
		{
			LinkState result = this.linkState;
			return result;
		}

		public void SetLink(LinkEndpoint value)
		{
			this.link = value;
		}

		public void SetSession(SessionState value)
		{
			this.session = value;
		}

		public void SetLinkState(LinkState value)
		{
			this.linkState = value;
		}

		public void SetChannel(int value)
		{
			this.channel = value;
		}

		public Section GetSection(int index)
		{
			Section section = (Section)this.sections[index];
			return section;
		}

		public void AddSection(Section section)
		{
			this.sections.Add(section);
		}

		public int SectionCount()
		{
			int result = this.sections.Count;
			return result;
		}

		public void SetDelivered(bool value)
		{
			this.delivered = value;
		}

		public bool IsDelivered()
		{
			bool result = this.delivered;
			return result;
		}

		public long DeliveryId()
		{
			long result = this.deliveryId;
			return result;
		}

		public void SetDeliveryId(long value)
		{
			this.deliveryId = value;
		}

		/// <summary>
		/// True when no link is attached or link.y() is true.
		/// </summary>
		public bool IsLinkAvailable()
		{
			bool result = this.link == null || this.link.y();
			return result;
		}

		/// <summary>
		/// Header, properties and application properties are rebuilt as new objects filled through
		/// gI, and body comes from XR. sections is the same list object as other's, so AddSection
		/// on either message shows in both. Where other holds null for one of those four, this
		/// message keeps its existing value. encoded, readOffset, direction, annotations and footer
		/// are not copied.
		/// </summary>
		public void CopyFrom(Message other)
		{
			this.rawText = other.rawText;
			if (other.header != null)
			{
				this.header = new MessageHeader();
				this.header.gI(other.header);
			}
			if (other.properties != null)
			{
				this.properties = new MessageProperties();
				this.properties.gI(other.properties);
			}
			if (other.applicationProperties != null)
			{
				this.applicationProperties = new ApplicationProperties();
				this.applicationProperties.gI(other.applicationProperties);
			}
			if (other.body != null)
			{
				this.body = other.body.XR();
			}
			this.modifiable = other.modifiable;
			this.link = other.link;
			this.session = other.session;
			this.linkState = other.linkState;
			this.channel = other.channel;
			this.sections = other.sections;
			this.delivered = other.delivered;
			this.deliveryId = other.deliveryId;
			this.bodyType = other.bodyType;
			this.modifiable = other.modifiable;
		}

		/// <summary>
		/// Assigns a new list instead of clearing the old one, so a message that shares the list
		/// through CopyFrom keeps its sections.
		/// </summary>
		public void Reset()
		{
			this.header = null;
			this.deliveryAnnotations = null;
			this.messageAnnotations = null;
			this.properties = null;
			this.applicationProperties = null;
			this.body = null;
			this.footer = null;
			this.rawText = "";
			this.encoded = null;
			this.readOffset = 0;
			this.session = null;
			this.linkState = null;
			this.channel = 0;
			this.sections = new ObjectList();
			this.delivered = false;
			this.deliveryId = 0L;
			this.bodyType = 0;
			this.modifiable = true;
			this.direction = 0;
			this.link = null;
		}

		/// <summary>
		/// Writes header, properties, application properties and body in that order, leaving out
		/// both annotation sections and the footer even if DecodeSections filled them. When
		/// bodyType is not 16, SetReplyTo(null) and SetCorrelationId(null) run on the properties
		/// object itself, so the change lasts beyond this encode.
		/// </summary>
		private byte[] EncodeSections()
		{
			EncodeBuffer buffer = new EncodeBuffer();
			if (this.header != null)
			{
				buffer.U(this.header.Encode());
			}
			if (this.properties != null)
			{
				if (this.bodyType != 16)
				{
					this.properties.SetReplyTo(null);
					this.properties.SetCorrelationId(null);
				}
				buffer.U(this.properties.Encode());
			}
			if (this.applicationProperties != null)
			{
				buffer.U(this.applicationProperties.Encode());
			}
			if (this.body != null)
			{
				buffer.U(this.body.Encode());
			}
			byte[] result = buffer.K();
			return result;
		}

		public int ReadOffset()
		{
			int result = this.readOffset;
			return result;
		}

		/// <summary>
		/// Encodes on first use only. EncodedLength, RemainingBytes and ReadBytes all go through
		/// here.
		/// </summary>
		public byte[] EncodedBytes()
		{
			if (this.encoded == null)
			{
				this.encoded = this.EncodeSections();
			}
			byte[] bytes = this.encoded;
			return bytes;
		}

		public long EncodedLength()
		{
			long result = (long)this.EncodedBytes().Length;
			return result;
		}

		public long RemainingBytes()
		{
			long result = this.EncodedLength() - (long)this.readOffset;
			return result;
		}

		/// <summary>
		/// Copies at most count bytes from readOffset into buffer starting at position 0, then
		/// advances readOffset. It returns −1 once nothing remains. For example, 10 encoded bytes
		/// read with count 4 give 4, 4, 2 and then −1. RemainingBytes runs first, which fills
		/// encoded before it is used directly.
		/// </summary>
		public int ReadBytes(byte[] buffer, int count)
		{
			int result;
			if (this.RemainingBytes() <= 0L)
			{
				result = -1;
			}
			else
			{
				int num = (int)((this.RemainingBytes() > (long)count) ? ((long)count) : this.RemainingBytes());
				ArrayHelper.b(this.encoded, this.readOffset, buffer, 0, num);
				this.readOffset += num;
				result = num;
			}
			return result;
		}

		/// <summary>
		/// Joins every section's T() output into one buffer, calls A(), then reads DescribedValues
		/// until L() reaches 0, dispatching on value.v().oD(). The branches are: 112 header, 113
		/// and 114 annotations, 115 properties, 116 application properties, 117–119 body plus
		/// bodyType, 120 footer; any other number throws 601. A repeated number overwrites the
		/// earlier section, and an absent one leaves its field unchanged.
		/// </summary>
		public void DecodeSections()
		{
			EncodeBuffer buffer = new EncodeBuffer();
			for (int i = 0; i < this.SectionCount(); i++)
			{
				buffer.U(this.GetSection(i).T());
			}
			buffer.A();
			while (buffer.L() > 0)
			{
				DescribedValue value = new DescribedValue();
				value.gx(buffer);
				long num = value.v().oD();
				if (num == 112L)
				{
					this.header = new MessageHeader();
					this.header.gI(value);
				}
				else if (num == 113L)
				{
					this.deliveryAnnotations = value;
				}
				else if (num == 114L)
				{
					this.messageAnnotations = value;
				}
				else if (num == 115L)
				{
					this.properties = new MessageProperties();
					this.properties.gI(value);
				}
				else if (num == 116L)
				{
					this.applicationProperties = new ApplicationProperties();
					this.applicationProperties.gI(value);
				}
				else if (num == 119L || num == 117L || num == 118L)
				{
					this.body = value;
					this.bodyType = this.GetBodyType(value);
				}
				else
				{
					if (num != 120L)
					{
						throw new InteropException(601, "Malformed data.");
					}
					this.footer = value;
				}
			}
		}

		/// <summary>
		/// Builds an array of length U() and fills it two slots at a time. Even slots get the key's
		/// RS(); odd slots get the value rendered by the first matching type test, or "(null)" when
		/// D() is true. This reads only applicationProperties and expects U() to be even, since
		/// index i + 1 is read for each even i.
		/// </summary>
		public string[] GetAnnotationPairs()
		{
			string[] result;
			if (this.applicationProperties == null)
			{
				result = new string[0];
			}
			else
			{
				string[] array = new string[this.applicationProperties.U()];
				for (int i = 0; i < this.applicationProperties.U(); i += 2)
				{
					array[i] = this.applicationProperties.g(i).RS();
					DescribedValue value = this.applicationProperties.g(i + 1);
					if (value.D())
					{
						array[i + 1] = "(null)";
					}
					else if (value.oR())
					{
						array[i + 1] = value.oX().ToString();
					}
					else if (value.og())
					{
						array[i + 1] = value.oi().ToString();
					}
					else if (value.oU())
					{
						array[i + 1] = value.on().ToString();
					}
					else if (value.oS())
					{
						array[i + 1] = value.ov().ToString();
					}
					else if (value.oK())
					{
						array[i + 1] = value.oD().ToString();
					}
					else if (value.Rl())
					{
						array[i + 1] = value.Ro().ToString();
					}
					else if (value.RR())
					{
						array[i + 1] = value.RX().ToString();
					}
					else if (value.RH())
					{
						array[i + 1] = value.RE().ToString();
					}
					else if (value.Rq())
					{
						array[i + 1] = value.RJ().ToString();
					}
					else if (value.Rt())
					{
						array[i + 1] = value.RK().ToString();
					}
					else
					{
						// The last fallback renders the value with RS(), and if that throws
						// InteropException, the exception's message text is stored in the slot
						// instead.
						try
						{
							array[i + 1] = this.applicationProperties.g(i + 1).RS();
						}
						catch (InteropException ex)
						{
							array[i + 1] = ex.GetMessageText();
						}
					}
				}
				result = array;
			}
			return result;
		}

		private void EnsureEditable()
		{
			if (this.direction == 1)
			{
				throw new InteropException(605, "Outgoing messages cannot be edited.");
			}
			if (this.direction == 2)
			{
				throw new InteropException(605, "Incoming messages cannot be edited.");
			}
		}

		/// <summary>
		/// Maps the value's n() onto 0–19, grouping several codes under one kind and sending every
		/// unlisted code to 19. For example, 161 and 177, which GetMessageId reads directly, both
		/// give 17. 160 and 176 give 16, the only bodyType for which EncodeSections keeps reply-to
		/// and correlation id, and 64 gives 0.
		/// </summary>
		private int GetBodyType(DescribedValue value)
		{
			int result;
			switch (value.n())
			{
				case 64:
					result = 0;
					break;
				case 65:
				case 66:
				case 86:
					result = 1;
					break;
				case 80:
					result = 2;
					break;
				case 96:
					result = 3;
					break;
				case 67:
				case 82:
				case 112:
					result = 4;
					break;
				case 68:
				case 83:
				case 128:
					result = 5;
					break;
				case 81:
					result = 6;
					break;
				case 97:
					result = 7;
					break;
				case 84:
				case 113:
					result = 8;
					break;
				case 85:
				case 129:
					result = 9;
					break;
				case 114:
					result = 10;
					break;
				case 130:
					result = 11;
					break;
				case 116:
				case 132:
				case 148:
					result = 12;
					break;
				case 115:
					result = 13;
					break;
				case 131:
					result = 14;
					break;
				case 152:
					result = 15;
					break;
				case 160:
				case 176:
					result = 16;
					break;
				case 161:
				case 177:
					result = 17;
					break;
				case 163:
				case 179:
					result = 18;
					break;
				default:
					result = 19;
					break;
			}
			return result;
		}
	}
}
