/*
 * Forwards QUIC connection and MQTT client callbacks to sink objects, tracks receive and send
 * flow-control windows per connection and per stream, routes incoming datagrams to per-endpoint
 * connections, and encodes and decodes MQTT subscribe packets with checks on topic filters and QoS
 * values. Most classes are thin adapters that pass each callback on unchanged, some only when a
 * sink is present. A stream flow controller passes its read and sent byte counts on to the
 * connection's controller and can grow that controller's receive window. The dispatcher holds one
 * connection per "host:port" key.
 */
using System;
using System.Data;
namespace DataProvider
{
	/// <summary>
	/// Passes each connection callback on to the owner when the owner is a PacketSink; otherwise
	/// every callback does nothing.
	/// </summary>
	internal sealed class ChannelForwarder : QuicConnection2
	{
		private PacketSink target;
		public ChannelForwarder(object owner, object context) : base(owner, context, null)
		{
			target = null;
			// A null owner also fails this test, so target stays null and all callbacks are
			// ignored.
			bool notSink = !(owner is PacketSink);
			if (!notSink)
			{
				target = (PacketSink)owner;
			}
		}
		public override void OnHandshakeCompleted(int code, string description)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.Ga(code, description);
			}
		}
		public override void OnMessage(string source, int code, string description)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.wP(source, code, description);
			}
		}
		public override void OnClosing(int code, string description)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.Gy(code, description);
			}
		}
		public override void ReportError(int code, string description)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.GG(code, description);
			}
		}
		public override void OnLogEntry(int level, string source, string description)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.wc(level, source, description);
			}
		}
		public override void OnStreamCreated(long streamId)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.buM(streamId);
			}
		}
		public override void OnStreamOpened(long streamId)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.buk(streamId);
			}
		}
		public override void OnStreamData(long streamId, byte[] data, int offset, int length)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.Ru(streamId, data, offset, length);
			}
		}
		public override void OnStreamClosed(long streamId)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.buL(streamId);
			}
		}
		public override void OnNotice(string text)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.Q(text);
			}
		}
		/// <summary>
		/// The accept array is passed by reference, so anything the sink writes into it is visible
		/// to the caller.
		/// </summary>
		public override void OnHandshakeData(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
			bool noTarget = target == null;
			if (!noTarget)
			{
				target.u(data, subject, issuer, status, accept);
			}
		}
	}
}
namespace DataProvider
{
	internal sealed class ConnectionFlowController : FlowController
	{
		public ConnectionFlowController(QuicConnection2 connection, long receiveWindow, long maxReceiveWindow) : base(connection)
		{
			// The window and its size start out equal; only UpdateReceiveWindow and the base class
			// change the size afterwards.
			ReceiveWindow2 = receiveWindow;
			ReceiveWindowSize2 = receiveWindow;
			MaxReceiveWindowSize = maxReceiveWindow;
		}
		/// <summary>
		/// The update is connection-wide: the false flag and -1 id set it apart from the per-stream
		/// call in StreamFlowController, which passes true and the stream id.
		/// </summary>
		public override void OnBytesRead(long count)
		{
			base.OnBytesRead(count);
			bool noUpdate = !ShouldSendWindowUpdate();
			if (!noUpdate)
			{
				Log("On should update receive window");
				v.SendWindowUpdate(false, -1L);
			}
		}
		public override long GetNextWindowUpdate()
		{
			long next = base.GetNextWindowUpdate();
			return next;
		}
		/// <summary>
		/// The window only grows and never passes MaxReceiveWindowSize. With a size of 1000 and a
		/// maximum of 4000, a request for 6000 sets 4000, while a request for 800 is ignored and no
		/// update time is marked.
		/// </summary>
		public void UpdateReceiveWindow(long size)
		{
			bool notLarger = size <= ReceiveWindowSize2;
			if (!notLarger)
			{
				ReceiveWindowSize2 = System.Math.Min(size, MaxReceiveWindowSize);
				MarkWindowUpdate(IoUtil.UtcNowMillis());
			}
		}
		public override string ToString()
		{
			string text = "Connection " + base.ToString();
			return text;
		}
	}
}
namespace DataProvider
{
	internal sealed class StreamFlowController : FlowController
	{
		private ConnectionFlowController parentFlow;
		private long streamId;
		private bool isBlocked;
		private long initialWindow;
		public StreamFlowController(QuicConnection2 connection, long id, long receiveWindow, long maxReceiveWindow, long sendWindow) : base(connection)
		{
			parentFlow = null;
			streamId = 0L;
			isBlocked = false;
			// The parent is the connection's shared controller, so byte counts from every stream
			// also reach the connection-level window.
			parentFlow = connection.GetFlowController();
			streamId = id;
			isBlocked = false;
			ReceiveWindow2 = receiveWindow;
			ReceiveWindowSize2 = receiveWindow;
			MaxReceiveWindowSize = maxReceiveWindow;
			initialWindow = sendWindow;
		}
		/// <summary>
		/// The stream's own update is checked and sent first, and only then is the count passed to
		/// the parent, which may send its own connection-level update.
		/// </summary>
		public override void OnBytesRead(long count)
		{
			base.OnBytesRead(count);
			bool noUpdate = !CanSend();
			if (!noUpdate)
			{
				Log("On should update receive window");
				v.SendWindowUpdate(true, streamId);
			}
			parentFlow.OnBytesRead(count);
		}
		public override void OnBytesSent(long count)
		{
			base.OnBytesSent(count);
			parentFlow.OnBytesSent(count);
		}
		public override long GetSendWindowAvailable()
		{
			// The usable send window is the smaller of the stream and connection windows. A stream
			// with 5000 left on a connection with 2000 left can send 2000.
			long available = System.Math.Min(base.GetSendWindowAvailable(), parentFlow.GetSendWindowAvailable());
			return available;
		}
		public bool CanSend()
		{
			bool result = !isBlocked && base.ShouldSendWindowUpdate();
			return result;
		}
		/// <summary>
		/// When blocked, this returns 0 without consulting the base class.
		/// </summary>
		public override long GetNextWindowUpdate()
		{
			bool notBlocked = !isBlocked;
			if (!notBlocked)
			{
				return 0L;
			}
			long previous = ReceiveWindowSize2;
			long next = base.GetNextWindowUpdate();
			// Only growth of the stream window reaches the parent. If the size grows from 1000 to
			// 2000, the parent is asked for 3000 (1.5 times the new size), and that request is
			// still capped and ignored if it is not larger.
			bool unchanged = ReceiveWindowSize2 <= previous;
			if (!unchanged)
			{
				parentFlow.UpdateReceiveWindow((long)((double)ReceiveWindowSize2 * 1.5));
			}
			return next;
		}
		public override string ToString()
		{
			string text = "StreamID(" + streamId + "), " + base.ToString();
			return text;
		}
	}
}
namespace DataProvider
{
	internal sealed class QuicConnectionDispatcher : RequestResolver
	{
		/// <summary>
		/// Datagrams are keyed by "host:port". The whole lookup-or-create step runs under the lock
		/// on P, so two datagrams for the same new key cannot create two connections inside this
		/// method.
		/// </summary>
		public override void ForwardData(byte[] data, string host, int port)
		{
			string connectionKey = host + ":" + port;
			lock (P)
			{
				bool exists = k.ContainsKey((object)connectionKey);
				if (!exists)
				{
					// A datagram from an unknown endpoint needs at least 1200 bytes to open a
					// connection; shorter ones are reported as error 1009 and dropped.
					bool longEnough = data.Length >= 1200;
					if (!longEnough)
					{
						ReportError(1009, "Ignore the QUIC initial packets that length < " + 1200);
						return;
					}
					QuicConnection connection = CreateConnection(connectionKey);
					// The flag defaults to true, so the connection is accepted unless
					// ValidateInitialPacket clears it.
					bool[] accept = new bool[1];
					accept[0] = true;
					ValidateInitialPacket(host, port, accept);
					// A rejected connection is dropped before it is stored, so the next datagram
					// from that endpoint goes through the same checks again.
					if (!accept[0])
					{
						return;
					}
					// The connection is stored before the first datagram is forwarded, so later
					// datagrams from the endpoint take the GetConnection path.
					SystemUtils.SyncSet((System.Collections.IDictionary)k, (object)connectionKey, (object)connection);
					connection.ForwardData(data, host, port);
				}
				else
				{
					GetConnection(connectionKey).ForwardData(data, host, port);
				}
			}
		}
		protected internal override string HandleRequest(ConfigEntry entry)
		{
			string result = base.HandleRequest(entry);
			return result;
		}
		/// <summary>
		/// Throws error 1008 when no connection is registered under the key.
		/// </summary>
		protected internal QuicConnection GetConnection(string connectionKey)
		{
			object found = SystemUtils.SyncGet((System.Collections.IDictionary)k, connectionKey);
			bool missing = found == null;
			if (missing)
			{
				throw new ArchiveException(1008, "Invalid connectionID.");
			}
			return (QuicConnection)found;
		}
		private QuicConnection CreateConnection(string connectionKey)
		{
			QuicConnection connection = new QuicConnection(null, new object(), this, connectionKey);
			return connection;
		}
		public void ProcessPacket(byte[] data, string host, int port)
		{
			// All three calls run under one lock, so concurrent ProcessPacket calls cannot
			// interleave them.
			lock (sendLock)
			{
				mN(host);
				mQ(port);
				I(data);
			}
		}
		/// <summary>
		/// This lock is separate from P, so ProcessPacket does not wait on the dispatch lock held
		/// in ForwardData.
		/// </summary>
		private readonly object sendLock = new object();
		public void ValidateInitialPacket(string host, int port, bool[] accept)
		{
		}
	}
}
namespace DataProvider
{
	internal sealed class QuicConnection : QuicConnection2
	{
		/// <summary>
		/// Holds the "host:port" key under which the dispatcher registered this connection.
		/// </summary>
		private string ConnectionId;
		public QuicConnection(object owner, object context, QuicConnectionDispatcher dispatcher, string connectionId) : base(owner, context, dispatcher)
		{
			ConnectionId = "";
			ConnectionId = connectionId;
		}
	}
}
namespace DataProvider
{
	/// <summary>
	/// Supplies new header, payload and variable-header objects for each packet and exposes three
	/// buffers to the base factory.
	/// </summary>
	internal sealed class AuthenticatedPacketHandler : PacketFactoryBase<ContentHeaders, ObjectOptions, FileEntry3>
	{
		protected internal override ContentHeaders CreateHeader()
		{
			ContentHeaders header = new ContentHeaders();
			return header;
		}
		protected internal override ObjectOptions CreatePayload()
		{
			ObjectOptions options = new ObjectOptions();
			return options;
		}
		protected internal override FileEntry3 CreateVariableHeader()
		{
			FileEntry3 entry = new FileEntry3();
			return entry;
		}
		protected internal override ItemList GetPrimaryBuffer()
		{
			return Q;
		}
		protected internal override ItemList GetSecondaryBuffer()
		{
			return r;
		}
		protected internal override ItemList GetTertiaryBuffer()
		{
			return a;
		}
		/// <summary>
		/// For the two keys handled here, a bare entry returns the result of nu or SN, while an
		/// entry with a value passes that value on and returns an empty string. Every other key
		/// goes to the base class.
		/// </summary>
		protected internal override string ResolveAuthMethod(ConfigEntry entry)
		{
			if (entry.KeyIs("GoogleProjectId"))
			{
				if (entry.IsBareKey())
				{
					return nu();
				}
				Kf(entry.GetValue());
				return "";
			}
			if (entry.KeyIs("OAuthAuthorization"))
			{
				if (entry.IsBareKey())
				{
					return SN();
				}
				Se(entry.GetValue());
				return "";
			}
			return base.ResolveAuthMethod(entry);
		}
		public override void ForwardEnhancedAuth(string method, string data, string reason, string status)
		{
			bool noSink = N == null;
			if (!noSink)
			{
				N.eL(method, data, reason, status);
			}
		}
		public override void ForwardSubscribeAck(int packetId, int result, bool[] accept)
		{
			bool noSink = N == null;
			if (!noSink)
			{
				N.Vh(packetId, result, accept);
			}
		}
		public override void ForwardUserProperty(string name, string value)
		{
			bool noSink = N == null;
			if (!noSink)
			{
				N.aQ(name, value);
			}
		}
		public override void ForwardPublish(string id, string topic, string message, long size, string format, string responseTopic, string correlation, string properties, string reasonString, bool retain, bool duplicate)
		{
			bool noSink = N == null;
			if (!noSink)
			{
				// The cast throws InvalidCastException if N is set but is not an
				// ExtendedEventSink.
				ExtendedEventSink extendedSink = (ExtendedEventSink)N;
				extendedSink.b(id, topic, message, size, format, responseTopic, correlation, properties, reasonString, retain, duplicate);
			}
		}
		public override void ForwardConnectAck(int code, string description, string name, long size, string format, string responseTopic, string reasonString)
		{
			bool noSink = N == null;
			if (!noSink)
			{
				N.R(code, description, name, size, format, responseTopic, reasonString);
			}
		}
		public override void ForwardDisconnect(string description, string reasonString)
		{
			bool noSink = N == null;
			if (!noSink)
			{
				N.ah(description, reasonString);
			}
		}
	}
}
namespace DataProvider
{
	internal sealed class CallbackForwarder : ServerHost
	{
		/// <summary>
		/// Each override calls D directly, with no null check.
		/// </summary>
		protected internal override void OnDisconnecting(string connectionId, int code, string description)
		{
			D.C(connectionId, code, description);
		}
		protected internal override void OnAccepting(string address, int port, bool[] accept)
		{
			D.T(address, port, accept);
		}
		protected internal override void OnSendData(string connectionId, byte[] data, bool endOfMessage)
		{
			D.r(connectionId, data, endOfMessage);
		}
		protected internal override void OnDisconnected(string connectionId, int code, string description)
		{
			D.W(connectionId, code, description);
		}
		protected internal override void OnLog(string connectionId, int level, string message)
		{
			D.q(connectionId, level, message);
		}
		public override void OnClosed(string reason)
		{
			D.A(reason);
		}
		public override void NotifyData(object sender, byte[] data, string name, string code, string status, bool[] accept)
		{
			D.Y(sender, data, name, code, status, accept);
		}
		public override void NotifyStatus(object sender, string status)
		{
			D.F(sender, status);
		}
		public override void NotifyEvent(object sender, string code, string text, int[] values, string[] names, string[] kinds, string[] descriptions)
		{
			D.q(sender, code, text, values, names, kinds, descriptions);
		}
	}
}
namespace DataProvider
{
	internal sealed class EventSinkForwarder : ChannelInfo
	{
		public override void OnConnectReason(int code, string description)
		{
			ClientEvents.T(code, description);
		}
		public override void OnPublishReceived(string topic, int code, string description, string reason)
		{
			ClientEvents.I(topic, code, description);
		}
		public override void OnRetainedData(byte[] data, bool retained)
		{
			ClientEvents.n(data, retained);
		}
		public override void OnSubscribeReason(int code, string description)
		{
			ClientEvents.H(code, description);
		}
		public override void OnCode(int code, string description)
		{
			ClientEvents.C(code, description);
		}
		public override void OnFlush()
		{
			ClientEvents.T();
		}
		public override void OnMessage(string text)
		{
			ClientEvents.K(text);
		}
		public override void OnAuthData(byte[] data, string code, string reason, string status, bool[] accept)
		{
			ClientEvents.l(data, code, reason, status, accept);
		}
	}
}
namespace DataProvider
{
	internal sealed class SubscribePacket : MqttPacket
	{
		public string GetTopicFilter()
		{
			return jez;
		}
		public string[] IsEnabled()
		{
			return jfb;
		}
		public int[] IsRetained()
		{
			return jfc;
		}
		public byte[] GetEncodedBytes()
		{
			return Q;
		}
		/// <summary>
		/// The two bytes read by ReadUInt16 are taken out of the remaining length. The rest of the
		/// packet, after any properties, goes into Q.
		/// </summary>
		public void Decode(MqttPacket packet)
		{
			int remaining = packet.GetRemainingLength();
			packet.ReadUInt16();
			remaining -= 2;
			if (b)
			{
				int start = packet.GetPath();
				int propertyLength = packet.ReadVarInt();
				if (propertyLength > 0)
				{
					packet.ReadBytes(propertyLength);
				}
				// The amount consumed is measured by the change in position, so it includes the
				// variable-length prefix. A one-byte length with 5 property bytes removes 6.
				remaining -= packet.GetPath() - start;
			}
			Q = packet.ReadBytes(remaining);
		}
		public void ReadFrom(MqttPacket packet)
		{
			Decode(packet);
		}
		/// <summary>
		/// Null or empty input throws error 503. Each split filter is checked and the first invalid
		/// one throws.
		/// </summary>
		private string[] ParseTopicFilters(string topics, string delimiter)
		{
			bool empty = topics == null || topics.Length == 0;
			if (empty)
			{
				throw new ArchiveException(503, "Must supply at least one topic filter.");
			}
			string[] array = SplitTopics(topics, delimiter);
			for (int i = 0; i < array.Length; i++)
			{
				ValidateTopicFilter(array[i]);
			}
			return array;
		}
		/// <summary>
		/// Values are comma-separated, and each must be 0, 1 or 2. For example, "1,3" throws error
		/// 505 on the 3.
		/// </summary>
		private int[] ParseQosValues(string qosList)
		{
			string[] array = StringHelper.U(qosList, ",", true, false);
			int[] array2 = new int[array.Length];
			for (int i = 0; i < array2.Length; i++)
			{
				array2[i] = StringHelper.re(array[i]);
				if (array2[i] > 2 || array2[i] < 0)
				{
					throw new ArchiveException(505, "Invalid QoS '" + array2[i] + "' in '" + qosList + "'; must be 0, 1, or 2.");
				}
			}
			return array2;
		}
		/// <summary>
		/// An item is added only when the delimiter is found past index 0, and the tail only when
		/// it is non-empty, so the result can be empty or shorter than the number of delimiters
		/// plus one.
		/// </summary>
		private string[] SplitTopics(string topics, string delimiter)
		{
			ItemList items = new ItemList();
			int index;
			while ((index = topics.IndexOf(delimiter, System.StringComparison.Ordinal)) >= 0)
			{
				if (index > 0)
				{
					items.Add((object)StringHelper.yN(topics, 0, index));
					topics = StringHelper.ss(topics, index);
				}
				topics = StringHelper.ss(topics, delimiter.Length);
			}
			if (topics.Length > 0)
			{
				items.Add((object)topics);
			}
			return (string[])items.ToArray(typeof(string));
		}
		private void ValidateTopicFilter(string topic)
		{
			// The length checked is that of the string wC returns, not of topic itself.
			int length = StringHelper.wC(topic).Length;
			bool outOfRange = length < 1 || length > 65535;
			if (outOfRange)
			{
				throw new ArchiveException(503, "Topic filter must be between '1' and '65535' characters long.");
			}
			// '#' may stand alone or be the last character right after '/'. "a/#" passes, while
			// "a#" and "a/#/b" throw. Only the first '#' is located.
			if (topic.Contains("#"))
			{
				if (topic.Length == 1)
				{
					return;
				}
				int hashIndex = topic.IndexOf("#", System.StringComparison.Ordinal);
				if (topic.Length - 1 != hashIndex || topic[hashIndex - 1] != '/')
				{
					throw new ArchiveException(503, "Invalid usage of '#' wildcard in topic filter.");
				}
			}
			char[] array = topic.ToCharArray();
			int count = array.Length;
			for (int i = 0; i < count; i++)
			{
				// 47 is the code of '/', and 0 marks the start or end of the string. '+' must have
				// '/' or a string edge on both sides, so "a/+/b" and "+" pass but "a+/b" throws.
				int previous = ((i - 1 >= 0) ? array[i - 1] : 0);
				int next = ((i + 1 < count) ? array[i + 1] : 0);
				if (array[i] == '+' && ((previous != 47 && previous != 0) || (next != 47 && next != 0)))
				{
					throw new ArchiveException(503, "Invalid usage of '+' wildcard in topic filter.");
				}
			}
		}
		public override byte[] Encode()
		{
			// The body is written only while GetRemainingLength is negative; otherwise the base
			// encoding runs straight away.
			if (GetRemainingLength() < 0)
			{
				bool flag = !D;
				if (b)
				{
					PacketBuffer buffer = new PacketBuffer();
					StringList names = new StringList();
					StringList values = new StringList();
					// The SubscriptionIdentifier property is written only when p is positive. When
					// b is set, the property block is still written even if it is empty.
					if (p > 0)
					{
						names.Add("SubscriptionIdentifier");
						values.AddInt(p);
					}
					MqttClient.WriteProperties(buffer, names, values);
					WriteBytes(buffer.ToArray());
				}
				jfb = ParseTopicFilters(jez, jfa);
				jfc = ParseQosValues(c);
				// A single QoS value is copied to every filter, so topics "a,b,c" with QoS "1"
				// become [1,1,1]. Two QoS values for three topics throw error 202.
				if (flag && jfb.Length != jfc.Length)
				{
					if (jfc.Length != 1)
					{
						throw new ArchiveException(202, "Topic filter count must match requested topic QoS value count.");
					}
					int qos = jfc[0];
					jfc = new int[jfb.Length];
					for (int i = 0; i < jfb.Length; i++)
					{
						jfc[i] = qos;
					}
				}
				// Options are optional; when any are given, there must be exactly one per filter.
				if (b && flag && r.Length > 0 && r.Length != jfb.Length)
				{
					throw new ArchiveException(202, "Subscription options count must match topic filters count.");
				}
				for (int j = 0; j < jfb.Length; j++)
				{
					WriteString(jfb[j]);
					// When flag is false, only the filter strings are written. Otherwise each
					// filter is followed by one byte: the low two QoS bits ORed with that filter's
					// option, so QoS 1 with option 4 gives 5.
					if (flag)
					{
						if (r.Length > j)
						{
							WriteByte(jfc[j] & 3 | r[j]);
						}
						else
						{
							WriteByte(jfc[j] & 3);
						}
					}
				}
			}
			return base.Encode();
		}
	}
}
