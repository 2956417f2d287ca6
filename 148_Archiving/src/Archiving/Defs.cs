using System.Collections;
using System.Data.Common;
namespace Archiving
{
	// Provides the AMQP 1.0 Open performative.
	// This class is used to negotiate the capabilities and limits of a connection to a service.
	internal sealed class OpenFrame : AmqpValue
	{
		// Returns the max-frame-size field.
		public long MaxFrameSize()
		{
			// When the field is absent the max-frame-size defaults to 4294967295, the largest
			// unsigned 32-bit value.
			long max_frame_size = r(dNF(2), 4294967295L);

			return max_frame_size;
		}

		// Returns the channel-max field.
		public int ChannelMax()
		{
			// When the field is absent the channel-max defaults to 65535, the largest unsigned
			// 16-bit value.
			int channel_max = G(dNF(3), 65535);

			return channel_max;
		}

		// Returns the idle-time-out field.
		public long HandshakeTimeout()
		{
			// An absent idle-time-out reads as 0.
			long idle_time_out = r(dNF(4), 0L);

			return idle_time_out;
		}

		// Returns the properties field.
		public Hashtable Properties()
		{
			Hashtable properties = dQo(dNF(9));

			return properties;
		}

		// Sets the container-id field.
		public void SetContainerId(string container_id)
		{
			// The container-id sits at list index 0, and the hostname below sits at index 1.
			V(dQC(container_id), 0);
		}

		// Sets the hostname field.
		public void SetHostname(string hostname)
		{
			V(dQC(hostname), 1);
		}

		// Sets the max-frame-size field.
		public void SetMaxFrameSizeLimit(long max_frame_size)
		{
			// The max-frame-size is written through the same encoder as the idle-time-out, at
			// index 2.
			V(dQi(max_frame_size), 2);
		}

		// Sets the channel-max field.
		public void SetOutgoingLocales(int channel_max)
		{
			V(dQW(channel_max), 3);
		}

		// Sets the idle-time-out field.
		public void SetIdleTimeout(long idle_time_out)
		{
			V(dQi(idle_time_out), 4);
		}

		// Constructs an instance of type Open.
		public OpenFrame()
		{
			// Each performative is a described list: the constructor sets the numeric descriptor
			// (16 here) and then the list encoding 0xc0.
			this.dNp(dQg(16));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 Begin performative.
	// This class is used to begin a session on a connection.
	internal sealed class BeginFrame : AmqpValue
	{
		// Returns the remote-channel field.
		public int ChannelNumber()
		{
			// A missing field reads as 0 here and in the other Begin getters, so a caller cannot
			// tell an absent value from a real zero.
			int remote_channel = G(dNF(0), 0);

			return remote_channel;
		}

		// Returns the next-outgoing-id field.
		public long NextOutgoingId()
		{
			long next_outgoing_id = r(dNF(1), 0L);

			return next_outgoing_id;
		}

		// Returns the outgoing-window field.
		public long IncomingWindow()
		{
			long outgoing_window = r(dNF(2), 0L);

			return outgoing_window;
		}

		// Returns the incoming-window field.
		public long OutgoingWindow()
		{
			long incoming_window = r(dNF(3), 0L);

			return incoming_window;
		}

		// Returns the handle-max field.
		public long HandleMax()
		{
			// When the field is absent the handle-max defaults to 4294967295.
			long handle_max = r(dNF(4), 4294967295L);

			return handle_max;
		}

		// Sets the next-outgoing-id field.
		public void SetRemoteChannel(long next_outgoing_id)
		{
			// This setter writes index 1, the next-outgoing-id, and never sets index 0.
			V(dQi(next_outgoing_id), 1);
		}

		// Sets the outgoing-window field.
		public void SetNextOutgoingId(long outgoing_window)
		{
			V(dQi(outgoing_window), 2);
		}

		// Sets the incoming-window field.
		public void SetIncomingWindow(long incoming_window)
		{
			V(dQi(incoming_window), 3);
		}

		// Sets the handle-max field.
		public void SetOutgoingWindow(long handle_max)
		{
			// The value given here is written to index 4.
			V(dQi(handle_max), 4);
		}

		// Constructs an instance of type Begin.
		public BeginFrame()
		{
			this.dNp(dQg(17));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 Attach performative.
	// This class is used to attach a link to a session.
	internal sealed class AttachFrame : AmqpValue
	{
		// Returns the name field.
		public string LinkName()
		{
			// A missing link name reads as null, not as an empty string.
			string name = this.U(dNF(0), null);

			return name;
		}

		// Returns the handle field.
		public long Handle()
		{
			long handle = r(dNF(1), 0L);

			return handle;
		}

		// Returns the role field.
		public bool IsSender()
		{
			// The role field is read as a boolean, and an absent field counts as false.
			bool role = this.b(dNF(2), false);

			return role;
		}

		// Returns the snd-settle-mode field.
		public int Role()
		{
			int snd_settle_mode = dQa(dNF(3));

			return snd_settle_mode;
		}

		// Returns the rcv-settle-mode field.
		public int SndSettleMode()
		{
			int rcv_settle_mode = dQa(dNF(4));

			return rcv_settle_mode;
		}

		// Returns the initial-delivery-count field.
		public long InitialDeliveryCount()
		{
			long initial_delivery_count = r(dNF(9), 0L);

			return initial_delivery_count;
		}

		// Returns the max-message-size field.
		public long MaxMessageSize()
		{			
			// Index 10 is read through y rather than r, unlike the other numeric fields.
			long max_message_size = y(dNF(10), 0L);

			return max_message_size;
		}

		// Returns a boolean value indicating whether or not the snd-settle-mode field is present.
		public bool IsIncompleteUnsettled()
		{
			// The presence checks below take the raw field index (3, 4, 5, 9, 10) as written.
			bool is_present = dNo(3);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the rcv-settle-mode field is present.
		public bool IsSettled()
		{
			bool is_present = dNo(4);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the source field is present.
		public bool HasSource()
		{
			bool is_present = dNo(5);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the initial-delivery-count field is present.
		public bool HasTarget()
		{
			bool is_present = dNo(9);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the max-message-size field is present.
		public bool IsDurable()
		{
			bool is_present = dNo(10);

			return is_present;
		}

		// Sets the name field.
		public void SetLinkName(string name)
		{
			V(dQC(name), 0);
		}
		
		// Sets the handle field.
		public void SetHandle(long handle)
		{
			V(dQi(handle), 1);
		}

		// Sets the role field.
		public void SetRole(bool role)
		{
			V(dQm(role), 2);
		}

		// Sets the snd-settle-mode field.
		public void SetSndSettleMode(int snd_settle_mode)
		{
			V(dQd(snd_settle_mode), 3);
		}

		// Sets the rcv-settle-mode field.
		public void SetRcvSettleMode(int rcv_settle_mode)
		{
			V(dQd(rcv_settle_mode), 4);
		}

		// Sets the source field.
		public void SetFilterSet(FilterSetBuilder source)
		{
			// The source terminus goes into index 5 and the target into index 6. The indexes in
			// between are left unset.
			V(source, 5);
		}

		// Sets the target field.
		public void SetProperties(ApplicationProperties target)
		{
			V(target, 6);
		}

		// Sets the initial-delivery-count field.
		public void SetMaxMessageSize(long initial_delivery_count)
		{
			V(dQi(initial_delivery_count), 9);
		}

		// Sets the max-message-size field.
		public void SetOffered(long max_message_size)
		{
			// Index 10 is encoded through dQg, not dQi, unlike the other numeric fields of this
			// frame.
			V(dQg(max_message_size), 10);
		}

		// Constructs an instance of type Attach.
		public AttachFrame()
		{
			this.dNp(dQg(18));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 Flow performative.
	// This class is used to update the flow state of a session or link.
	internal sealed class FlowFrame : AmqpValue
	{
		// Returns the next-incoming-id field.
		public long NextIncomingId()
		{
			// Flow fields 0 through 7 are numeric and default to 0 when absent. Field 8 is a
			// boolean.
			long next_incoming_id = r(dNF(0), 0L);

			return next_incoming_id;
		}

		// Returns the incoming-window field.
		public long IncomingWindowSize()
		{
			long incoming_window = r(dNF(1), 0L);

			return incoming_window;
		}

		// Returns the next-outgoing-id field.
		public long OutgoingWindowSize()
		{
			long next_outgoing_id = r(dNF(2), 0L);

			return next_outgoing_id;
		}

		// Returns the outgoing-window field.
		public long NextOutgoingWindow()
		{
			long outgoing_window = r(dNF(3), 0L);

			return outgoing_window;
		}

		// Returns the handle field.
		public long LinkCredit()
		{
			// This getter returns field 4, whatever its name says.
			long handle = r(dNF(4), 0L);

			return handle;
		}

		// Returns the delivery-count field.
		public long DeliveryCount()
		{
			long delivery_count = r(dNF(5), 0L);

			return delivery_count;
		}

		// Returns the link-credit field.
		public long Available()
		{
			long link_credit = r(dNF(6), 0L);

			return link_credit;
		}

		// Returns the available field.
		public long Drain()
		{
			long available = r(dNF(7), 0L);

			return available;
		}

		// Returns a boolean value indicating whether or not the drain field is true.
		public bool HasEcho()
		{
			// Field 8 is read as a boolean, and an absent field counts as false.
			bool is_drain = this.b(dNF(8), false);

			return is_drain;
		}

		// Returns a boolean value indicating whether or not the next-incoming-id field is present.
		public bool HasIncomingId()
		{
			// The presence checks below take the field indexes as shown, so each name must be
			// matched to its index.
			bool is_present = dNo(0);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the next-outgoing-id field is present.
		public bool HasNextOutgoingId()
		{
			bool is_present = dNo(2);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the outgoing-window field is present.
		public bool HasLinkCredit()
		{
			bool is_present = dNo(3);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the handle field is present.
		public bool HasDeliveryCount()
		{
			bool is_present = dNo(4);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the delivery-count field is present.
		public bool HasAvailable()
		{
			bool is_present = dNo(5);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the link-credit field is present.
		public bool HasDrain()
		{
			bool is_present = dNo(6);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the available field is present.
		public bool HasProperties()
		{
			bool is_present = dNo(7);

			return is_present;
		}

		// Sets the next-incoming-id field.
		public void SetNextIncomingId(long next_incoming_id)
		{
			V(dQi(next_incoming_id), 0);
		}

		// Sets the incoming-window field.
		public void SetIncomingWindowSize(long incoming_window)
		{
			V(dQi(incoming_window), 1);
		}

		// Sets the next-outgoing-id field.
		public void SetOutgoingWindowSize(long next_outgoing_id)
		{
			V(dQi(next_outgoing_id), 2);
		}

		// Sets the outgoing-window field.
		public void SetNextOutgoingWindow(long outgoing_window)
		{
			V(dQi(outgoing_window), 3);
		}

		// Sets the handle field.
		public void SetLinkCredit(long handle)
		{
			V(dQi(handle), 4);
		}

		// Sets the delivery-count field.
		public void SetDeliveryCount(long delivery_count)
		{
			V(dQi(delivery_count), 5);
		}

		// Sets the link-credit field.
		public void SetAvailable(long link_credit)
		{
			V(dQi(link_credit), 6);
		}

		// Sets the drain field.
		public void SetDrain(bool drain)
		{
			// Index 7 is never written by these setters.
			V(dQm(drain), 8);
		}

		// Constructs an instance of type Flow.
		public FlowFrame()
		{
			this.dNp(dQg(19));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 Transfer performative.
	// This class is used to transfer messages over a link.
	internal sealed class TransferFrame : AmqpValue
	{
		// Returns the handle field.
		public long DeliveryId()
		{
			// Field 0 is returned, and it defaults to 0.
			long handle = r(dNF(0), 0L);

			return handle;
		}

		// Returns the delivery-id field.
		public long DeliveryTag()
		{
			long delivery_id = r(dNF(1), 0L);

			return delivery_id;
		}

		// Returns a boolean value indicating whether or not the settled field is true.
		public bool IsSettledFlag()
		{
			// Field 4 is read as a boolean, and an absent field counts as false.
			bool is_settled = this.b(dNF(4), false);

			return is_settled;
		}

		// Returns a boolean value indicating whether or not the more field is true.
		public bool IsResume()
		{
			bool is_more = this.b(dNF(5), false);

			return is_more;
		}

		// Returns the rcv-settle-mode field.
		public int TransferState()
		{
			// Field 6 is decoded through dQa, the same decoder used for the settle modes.
			int rcv_settle_mode = dQa(dNF(6));

			return rcv_settle_mode;
		}

		// Returns a boolean value indicating whether or not the delivery-id field is present.
		public bool HasPayload()
		{
			// This checks only whether field 1 is present.
			bool is_present = dNo(1);

			return is_present;
		}

		// Sets the handle field.
		public void SetTransferHandle(long handle)
		{
			V(dQi(handle), 0);
		}

		// Sets the delivery-id field.
		public void SetDeliveryIdValue(long delivery_id)
		{
			V(dQi(delivery_id), 1);
		}

		// Sets the delivery-tag field.
		public void SetPayload(byte[] delivery_tag)
		{
			// The tag at index 2 is encoded as binary through dQu.
			V(dQu(delivery_tag), 2);
		}

		// Sets the message-format field.
		public void SetMessageFormat(long message_format)
		{
			V(dQi(message_format), 3);
		}

		// Sets the settled field.
		public void SetAborted(bool settled)
		{
			V(dQm(settled), 4);
		}

		// Sets the more field.
		public void SetBatchable(bool more)
		{
			V(dQm(more), 5);
		}

		// Sets the rcv-settle-mode field.
		public void SetRcvSettleModeValue(int rcv_settle_mode)
		{
			V(dQd(rcv_settle_mode), 6);
		}

		// Sets the aborted field.
		public void SetMoreFlag(bool aborted)
		{
			// Indexes 7 and 8 are skipped, and index 9 is the first one written after 6.
			V(dQm(aborted), 9);
		}

		// Sets the batchable field.
		public void SetResumeFlag(bool batchable)
		{
			V(dQm(batchable), 10);
		}

		// Constructs an instance of type Transfer.
		public TransferFrame()
		{
			// The Transfer descriptor is 20.
			this.dNp(dQg(20));
			this.dNv(0xc0);

			// Every new Transfer sets index 10 to true and message-format to 0 before any caller
			// setter runs.
			this.SetResumeFlag(true);
			this.SetMessageFormat(0L);
		}
	}

	// Provides the AMQP 1.0 Disposition performative.
	// This class is used to inform the peer of changes to the state of deliveries.
	internal sealed class DispositionFrame : AmqpValue
	{
		// Returns the first field.
		public long FirstId()
		{
			// Index 0 is never read here, and fields 1 and 2 default to 0.
			long first = r(dNF(1), 0L);

			return first;
		}

		// Returns the last field.
		public long LastId()
		{
			long last = r(dNF(2), 0L);

			return last;
		}

		// Returns the settled field.
		public bool IsRoleSender()
		{
			bool settled = this.b(dNF(3), false);

			return settled;
		}

		// Returns the state field.
		public DeliveryState State()
		{	
			// The state is always a new object, even when field 4 is absent.
			DeliveryState state = new DeliveryState();
			state.dQp(dNF(4));
   
			return state;
		}

		// Returns a boolean value indicating whether or not the last field is present.
		public bool IsSettledState()
		{
			// Only index 2 is checked for presence.
			bool is_present = dNo(2);

			return is_present;
		}
		
		// Sets the role field.
		public void SetRoleFlag(bool role)
		{
			V(dQm(role), 0);
		}

		// Sets the first field.
		public void SetFirstIdValue(long first)
		{
			V(dQi(first), 1);
		}

		// Sets the settled field.
		public void SetSettledFlag(bool settled)
		{
			V(dQm(settled), 3);
		}

		// Sets the state field.
		public void SetState(DeliveryState state)
		{
			V(state, 4);
		}

		// Sets the batchable field.
		public void SetBatchableFlag(bool batchable)
		{
			V(dQm(batchable), 5);
		}

		// Constructs an instance of type Disposition.
		public DispositionFrame()
		{
			this.dNp(dQg(21));
			this.dNv(0xc0);
			// Every new Disposition starts with index 5 set to true.
			this.SetBatchableFlag(true);
		}
	}

	// Provides the AMQP 1.0 Detach performative.
	// This class is used to detach a link from a session.
	internal sealed class DetachFrame : AmqpValue
	{
		// Returns the handle field.
		public long DetachHandle()
		{
			long handle = r(dNF(0), 0L);

			return handle;
		}

		// Returns the error field.
		public Endpoint DetachError()
		{
			// An absent or null error field gives null, not an empty error.
			Endpoint error = Endpoint.FromValue(dNF(2));

			return error;
		}

		// Sets the handle field.
		public void SetDetachHandle(long handle)
		{
			V(dQi(handle), 0);
		}

		// Sets the closed field.
		public void SetDetachClosed(bool closed)
		{
			V(dQm(closed), 1);
		}

		// Constructs an instance of type Detach.
		public DetachFrame()
		{
			// The Detach descriptor is 22.
			this.dNp(dQg(22));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 End performative.
	// This class is used to end a session on a connection.
	internal sealed class EndFrame : AmqpValue
	{
		// Returns the error field.
		public Endpoint GetError()
		{
			// FromValue returns null when no error was sent.
			Endpoint error = Endpoint.FromValue(dNF(0));

			return error;
		}

		// Constructs an instance of type End.
		public EndFrame()
		{
			this.dNp(dQg(23));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 Close performative.
	// This class is used to close a connection.
	internal sealed class CloseFrame : AmqpValue
	{
		// Sets the error field.
		public void SetCloseError(Endpoint error)
		{
			V(error, 0);
		}

		// Returns the error field.
		public Endpoint GetCloseError()
		{
			Endpoint error = Endpoint.FromValue(dNF(0));

			return error;
		}

		// Constructs an instance of type Close.
		public CloseFrame()
		{
			this.dNp(dQg(24));
			this.dNv(0xc0);
		}
	}

	// Provides the AMQP 1.0 error type.
	internal sealed class Endpoint : AmqpValue
	{
		// Constructs an empty error.
		public Endpoint()
		{
			// The error descriptor is 29, shared by both constructors.
			this.dNp(dQg(29));
			this.dNv(0xc0);
		}

		// Constructs an error with the given condition and description.
		public Endpoint(string condition, string description)
		{
			this.dNp(dQg(29));
			this.dNv(0xc0);
			// The condition is written with dQJ and the description with dQC, so the two are
			// encoded differently.
			SetAddress(condition);
			SetDurabilityName(description);
		}

		// Returns the condition field.
		public string GetAddress()
		{
			// The condition is read with O and defaults to null. The description is read with U
			// and defaults to "".
			string condition = this.O(dNF(0), null);

			return condition;
		}

		// Returns the description field.
		public string GetDurability()
		{
			string description = this.U(dNF(1), "");

			return description;
		}

		// Returns the info field.
		public Hashtable GetCapabilities()
		{
			// The info map is decoded through dQY, not dQo.
			Hashtable info = dQY(dNF(2));

			return info;
		}

		// Returns a boolean value indicating whether or not the description field is present.
		public bool IsDynamic()
		{
			bool is_present = dNo(1);

			return is_present;
		}

		// Returns a boolean value indicating whether or not the info field is present.
		public bool IsDefaultOutcome()
		{
			bool is_present = dNo(2);

			return is_present;
		}

		// Sets the condition field.
		public void SetAddress(string condition)
		{
			V(dQJ(condition), 0);
		}

		// Sets the description field.
		public void SetDurabilityName(string description)
		{
			V(dQC(description), 1);
		}

		// Creates an error from a decoded value, or returns null if there is none.
		public static Endpoint FromValue(AmqpValue value)
		{
			// Both a null reference and a value for which j() is true give null, so callers must
			// check the result.
			if(value == null || value.j())
				return null;

			// The decoded value is copied into a fresh error object through dQp.
			Endpoint error = new Endpoint();
			error.dQp(value);

			return error;
		}
	}

	// Provides the AMQP 1.0 source terminus.
	internal sealed class FilterSetBuilder : AmqpValue
	{
		// Constructs an instance of type Source.
		public FilterSetBuilder()
		{
			// The source terminus descriptor is 40.
			this.dNp(dQg(40));
			this.dNv(0xc0);
		}

		// Sets the address field.
		public void SetFilterName(string address)
		{
			V(dQC(address), 0);
		}

		// Sets the durable field.
		public void SetFilterCode(long durable)
		{
			V(dQi(durable), 1);
		}

		// Sets the filter field to a selector filter.
		public void SetSelector(string selector)
		{
			// The filter map goes into index 7, and indexes 2 to 6 stay unset.
			V(BuildSelectorFilter(selector), 7);
		}

		// Builds a filter map holding a single selector entry.
		private AmqpValue BuildSelectorFilter(string selector)
		{
			AmqpValue filter = new AmqpValue();
			// 0xc1 is the map encoding, so the key and value below form a single pair at positions
			// 0 and 1.
			filter.dNv(0xc1);
			filter.V(dQJ("selector"), 0);

			AmqpValue value = dQC(selector);
			// The selector string is wrapped in the large descriptor shown, which the broker
			// matches the filter by.
			value.dNp(dQg(77567109365764L));
			filter.V(value, 1);

			return filter;
		}
	}

	// Provides the AMQP 1.0 target terminus.
	internal sealed class ApplicationProperties : AmqpValue
	{
		// Constructs an instance of type Target.
		public ApplicationProperties()
		{
			// The target terminus descriptor is 41.
			this.dNp(dQg(41));
			this.dNv(0xc0);
		}

		// Sets the address field.
		public void SetPropertyKey(string address)
		{
			V(dQC(address), 0);
		}

		// Sets the durable field.
		public void SetPropertyValue(long durable)
		{
			V(dQi(durable), 1);
		}
	}
}
