namespace DataProvider
{
	using System;
	using System.Globalization;

	/// <summary>
	/// The inherited ChannelInfo methods, called through base, are the plain-socket transport
	/// whenever useWebSocket is false; the overrides below feed that channel's callbacks into the
	/// MQTT layer.
	/// </summary>
	internal sealed class MqttClient : ChannelInfo
	{
		/// <summary>
		/// Received bytes are appended here and handed to MqttPacket.ParsePacket until it returns
		/// null, so a packet split across reads waits here for its remaining bytes.
		/// </summary>
		private ByteBuffer receiveBuffer = new ByteBuffer();
		/// <summary>
		/// Holds the unsent tail of an encoded packet after the transport reported error 135
		/// mid-write; Send and FlushPendingBytes drain it before any new packet so bytes reach the
		/// server in order.
		/// </summary>
		private ByteBuffer pendingBytes = new ByteBuffer();
		/// <summary>
		/// Publishes this client sent with QoS 1 or 2 that still await PUBACK, or PUBREC and
		/// PUBCOMP; HandlePacket finds them by packet id, ResendOutgoing and RunMaintenance resend
		/// them, and CheckServerLimits counts them against the server's ReceiveMaximum.
		/// </summary>
		private ItemList outgoingMessages = new ItemList();
		/// <summary>
		/// Incoming QoS 2 publishes held between sending PUBREC and receiving PUBREL; QoS 1
		/// publishes are added and removed within one HandlePacket call, and CheckClientLimits
		/// counts this list.
		/// </summary>
		private ItemList incomingMessages = new ItemList();
		/// <summary>
		/// Sent subscribe and unsubscribe packets awaiting their acknowledgement; HandlePacket
		/// finds them by packet id and casts them to SubscribePacket to decode the reply.
		/// </summary>
		private ItemList subUnsubPackets = new ItemList();
		/// <summary>
		/// Replaced by each received PUBLISH; the IncomingUserProp settings read their values from
		/// it.
		/// </summary>
		private MqttPacketWithProperties lastIncomingMessage = new MqttPacketWithProperties(false, 0, false, "", 0, ByteConstants.DefaultKey);
		/// <summary>
		/// Carries the user properties edited through the OutgoingUserProp settings.
		/// </summary>
		private MqttPacketWithProperties outgoingMessageTemplate = new MqttPacketWithProperties(false, 0, false, "", 0, ByteConstants.DefaultKey);
		/// <summary>
		/// 0 means no session, 1 means the transport is open and CONNECT has been sent, 2 means a
		/// successful CONNACK arrived; the CONNACK handler accepts a reply only in state 1.
		/// </summary>
		private int connectionState = 0;
		/// <summary>
		/// 0 means nothing is blocked, 1 means bytes are parked in pendingBytes, 2 means
		/// OnWriteReady arrived while parked, which tells RunMaintenance to flush.
		/// </summary>
		private int writeState = 0;
		private bool retain = false;
		private bool duplicate = false;
		private bool sessionPresent = false;
		private string topicDelimiter = ",";
		private string topicQosArray = "";
		/// <summary>
		/// The three timestamps are milliseconds from IoUtil.UtcNowMillis and are written only when
		/// the keep-alive interval is above zero; pingSentTime of 0 means no ping is outstanding.
		/// </summary>
		private long lastReceiveTime = 0L;
		private long lastSendTime = 0L;
		private long pingSentTime = 0L;
		/// <summary>
		/// RunMaintenance reconnects on an error only when autoReconnect and wasConnected are both
		/// true; wasConnected is set after a finished handshake and cleared by connect, disconnect
		/// and Reconnect.
		/// </summary>
		private bool autoReconnect = false;
		private bool wasConnected = false;
		private string sessionStateFile = "";
		/// <summary>
		/// Seconds an unacknowledged publish may wait before RunMaintenance resends it; 0 turns
		/// republishing off.
		/// </summary>
		private int republishInterval = 60;
		/// <summary>
		/// Packet id of the last QoS 1 or 2 publish sent through SendAndWait, or -1 after a QoS 0
		/// publish.
		/// </summary>
		private int outgoingPacketId = -1;
		private string clientId = "";
		private string user = "";
		private string password = "";
		private string willTopic = "";
		private string willMessage = "";
		/// <summary>
		/// MQTT CONNECT flags byte: value 2 is clean session (on by default), bits 3 and 4 hold the
		/// will QoS, value 32 is will retain.
		/// </summary>
		private int connectFlags = 2;
		private int keepAliveInterval = 0;
		/// <summary>
		/// Written as the protocol level in CONNECT; the value 5 turns on property encoding, reason
		/// codes and the limit checks.
		/// </summary>
		private int protocolVersion = 4;
		private MqttClientAdapter webSocket = null;
		private bool useWebSocket = false;
		private string hostName = "";
		private string serverUri = "";
		/// <summary>
		/// Each names list pairs with the values list beside it by index, so both lists must be
		/// added to, cleared and truncated together.
		/// </summary>
		private StringList connectPropNames = new StringList();
		private StringList connectPropValues = new StringList();
		private StringList willPropNames = new StringList();
		private StringList willPropValues = new StringList();
		private StringList connAckPropNames = new StringList();
		private StringList connAckPropValues = new StringList();
		private StringList disconnectPropNames = new StringList();
		private StringList disconnectPropValues = new StringList();
		private StringList outgoingPropNames = new StringList();
		private StringList outgoingPropValues = new StringList();
		/// <summary>
		/// Sent in a version 5 DISCONNECT and overwritten by the reason code of a DISCONNECT
		/// received from the server.
		/// </summary>
		private int disconnectReasonCode = 0;
		private int subscriptionIdentifier = 0;
		private string topicRapArray = "";
		private string topicNlArray = "";
		private string topicRhArray = "";
		/// <summary>
		/// Set only when the owner is a UWW; when it is null, each listener notification below is
		/// dropped.
		/// </summary>
		private UWW listener = null;
		private DeferredCall2 deferredCalls = null;

		/// <summary>
		/// n("UTF-8") and vf(1883) run both here and in ResetState, so a fresh object and a reset
		/// one start from the same values.
		/// </summary>
		public MqttClient(object owner, object context) : base(owner, context)
		{
			listener = owner as UWW;
			deferredCalls = new DeferredCall2(this);
			webSocket = new MqttClientAdapter(this);
			n("UTF-8");
			vf(1883);
		}

		public override bool IsConnected()
		{
			// Needs both the MQTT handshake state and a live transport, so a dropped socket reads
			// as not connected even before connectionState is reset.
			return connectionState == 2 && TransportConnected();
		}

		public void ToggleConnection(bool connect)
		{
			// Connecting reuses the stored URI and Nz(); disconnecting when not connected does
			// nothing.
			if (connect)
			{
				ConnectToServer(GetServerUri(), Nz());
			}
			else if (IsConnected())
			{
				Disconnect();
			}
		}

		public string GetHostName()
		{
			return hostName;
		}

		public void SetServerUri(string uri)
		{
			useWebSocket = uri.ToLower(CultureInfo.InvariantCulture).StartsWith("ws://", StringComparison.Ordinal) || uri.ToLower(CultureInfo.InvariantCulture).StartsWith("wss://", StringComparison.Ordinal);
			serverUri = uri;
		}

		public string GetServerUri()
		{
			return serverUri;
		}

		public override int GetKeepAliveInterval()
		{
			return keepAliveInterval;
		}

		public override void SetKeepAliveInterval(int interval)
		{
			// The interval is written into CONNECT and drives the pings, so it is fixed once
			// connectionState leaves 0.
			if (connectionState != 0)
			{
				throw new ArchiveException(212, "Cannot change KeepAliveInterval when already connected.");
			}
			keepAliveInterval = interval;
		}

		public bool HasCleanSession()
		{
			return (connectFlags & 2) != 0;
		}

		public bool GetWillRetain()
		{
			return (connectFlags & 32) != 0;
		}

		public void SetWillRetain(bool value)
		{
			if (connectionState != 0)
			{
				throw new ArchiveException(212, "You cannot change WillRetain when already connected.");
			}
			if (value)
			{
				connectFlags |= 32;
			}
			else
			{
				connectFlags &= ~32;
			}
		}

		public int GetWillQoS()
		{
			// Example: with flags 2|16 = 18, (18 & 24) >> 3 gives a will QoS of 2.
			return (connectFlags & 24) >> 3;
		}

		public void SetWillQoS(int qos)
		{
			if (connectionState != 0)
			{
				throw new ArchiveException(212, "You cannot change WillQoS when already connected.");
			}
			// The range check runs before the bits change, so an invalid value leaves the previous
			// will QoS in place; for qos 2, the bits are cleared and 2 << 3 = 16 is set.
			ValidateQos(qos);
			connectFlags &= ~24;
			if (qos > 0)
			{
				connectFlags |= qos << 3;
			}
		}

		public override bool HasPendingWrites()
		{
			// True only when the transport reports ready and nothing is parked in pendingBytes.
			return IsTransportReady() && pendingBytes.Length() == 0;
		}

		public bool IsProtocolV5()
		{
			return protocolVersion == 5;
		}

		/// <summary>
		/// Handles one configuration entry: a bare key returns the current value as text, while an
		/// entry carrying a value stores it and the method then returns "" from the end. Some
		/// branches only match a bare key, so an entry with a value fails their test and falls
		/// through to the later branches, ending at the adapter when useWebSocket is true or at the
		/// base class otherwise.
		/// </summary>
		protected internal override string GetPropertyValue(ConfigEntry entry)
		{
			StringList names, values;
			int index;
			if (entry.KeyIs("ProtocolVersion"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(protocolVersion, CultureInfo.InvariantCulture);
				}
			}
			else if (entry.KeyIs("WillQoS"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(GetWillQoS(), CultureInfo.InvariantCulture);
				}
				SetWillQoS(entry.GetInt());
			}
			else if (entry.KeyIs("WillRetain"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(GetWillRetain(), CultureInfo.InvariantCulture);
				}
				SetWillRetain(entry.GetBoolean());
			}
			else if (entry.KeyIs("Retain"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(retain, CultureInfo.InvariantCulture);
				}
				retain = entry.GetBoolean();
			}
			else if (entry.KeyIs("Duplicate"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(duplicate, CultureInfo.InvariantCulture);
				}
				duplicate = entry.GetBoolean();
			}
			else if (entry.KeyIs("SessionPresent"))
			{
				// Outside a connection this falls through to the final return of "".
				if (entry.IsBareKey() && IsConnected())
				{
					return Convert.ToString(sessionPresent, CultureInfo.InvariantCulture);
				}
			}
			else if (entry.KeyIs("TopicDelimiter"))
			{
				if (entry.IsBareKey())
				{
					return topicDelimiter ?? "";
				}
				// Stored as the raw text with no parsing; the same applies to the other array
				// settings below.
				topicDelimiter = entry.GetRawValue();
			}
			else if (entry.KeyIs("TopicQoSArray"))
			{
				if (entry.IsBareKey())
				{
					return topicQosArray ?? "";
				}
				topicQosArray = entry.GetRawValue();
			}
			else if (entry.KeyIs("LogLevel"))
			{
				if (entry.IsBareKey())
				{
					// LogLevel reads fR() and writes through ck(); Log compares message levels
					// against this same fR() value.
					return Convert.ToString(fR(), CultureInfo.InvariantCulture);
				}
				ck(entry.GetInt());
			}
			else if (entry.KeyIs("AutoReconnect"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(autoReconnect, CultureInfo.InvariantCulture);
				}
				autoReconnect = entry.GetBoolean();
			}
			else if (entry.KeyIs("SessionStateFile"))
			{
				if (entry.IsBareKey())
				{
					return sessionStateFile ?? "";
				}
				sessionStateFile = entry.GetRawValue();
			}
			else if (entry.KeyIs("RepublishInterval"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(republishInterval, CultureInfo.InvariantCulture);
				}
				republishInterval = entry.GetInt();
				// A negative value is clamped to 0, which makes RunMaintenance skip republishing.
				if (republishInterval < 0)
				{
					republishInterval = 0;
				}
			}
			else if (entry.KeyIs("SendCustomPacket"))
			{
				if (!entry.IsBareKey())
				{
					// The value is turned into bytes by StringHelper.rS and written straight
					// through Send, so none of SendAndWait's connection checks or queue tracking
					// apply.
					byte[] data = StringHelper.rS(entry.GetValue());
					Send(new MqttPacket(data));
				}
			}
			else if (entry.KeyIs("OutgoingPacketId") && entry.IsBareKey())
			{
				return Convert.ToString(outgoingPacketId, CultureInfo.InvariantCulture);
			}
			else if (entry.KeyIs("ConnectProperties"))
			{
				if (entry.IsBareKey())
				{
					return FormatProperties(connectPropNames, connectPropValues);
				}
				// ParseProperties clears both lists first, so the new text replaces the whole
				// property set instead of merging into it.
				ParseProperties(entry.GetRawValue(), connectPropNames, connectPropValues);
			}
			else if (entry.KeyIs("ConnAckProperties") && entry.IsBareKey())
			{
				return FormatProperties(connAckPropNames, connAckPropValues);
			}
			else if (entry.KeyIs("DisconnectProperties"))
			{
				if (entry.IsBareKey())
				{
					return FormatProperties(disconnectPropNames, disconnectPropValues);
				}
				ParseProperties(entry.GetRawValue(), disconnectPropNames, disconnectPropValues);
			}
			else if (entry.KeyIs("DisconnectReasonCode"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(disconnectReasonCode, CultureInfo.InvariantCulture);
				}
				disconnectReasonCode = entry.GetInt();
			}
			else if (entry.KeyIs("WillProperties"))
			{
				if (entry.IsBareKey())
				{
					return FormatProperties(willPropNames, willPropValues);
				}
				ParseProperties(entry.GetRawValue(), willPropNames, willPropValues);
			}
			else if (entry.KeyIs("SubscriptionIdentifier"))
			{
				if (entry.IsBareKey())
				{
					return Convert.ToString(subscriptionIdentifier, CultureInfo.InvariantCulture);
				}
				subscriptionIdentifier = entry.GetInt();
			}
			else if (entry.KeyIs("TopicNLArray"))
			{
				if (entry.IsBareKey())
				{
					return topicNlArray;
				}
				topicNlArray = entry.GetRawValue();
			}
			else if (entry.KeyIs("TopicRAPArray"))
			{
				if (entry.IsBareKey())
				{
					return topicRapArray;
				}
				topicRapArray = entry.GetRawValue();
			}
			else if (entry.KeyIs("TopicRHArray"))
			{
				if (entry.IsBareKey())
				{
					return topicRhArray;
				}
				topicRhArray = entry.GetRawValue();
			}
			else if (entry.KeyIs("OutgoingMessageProperties"))
			{
				if (entry.IsBareKey())
				{
					return FormatProperties(outgoingPropNames, outgoingPropValues);
				}
				ParseProperties(entry.GetRawValue(), outgoingPropNames, outgoingPropValues);
			}
			else if (entry.KeyIs("ClientTopicAliasMax"))
			{
				if (entry.IsBareKey())
				{
					// When the property was never set this reads "0", while SessionExpInterval and
					// ResponseTopic read "".
					index = FindProperty(connectPropNames, "ClientTopicAliasMax");
					return index >= 0 ? connectPropValues.GetItem(index) : "0";
				}
				// SetProperty updates the entry if the name is present and appends a new pair
				// otherwise.
				SetProperty(connectPropNames, connectPropValues, "ClientTopicAliasMax", Convert.ToString(entry.GetInt(), CultureInfo.InvariantCulture));
			}
			else if (entry.KeyIs("ServerTopicAliasMax"))
			{
				if (entry.IsBareKey())
				{
					index = FindProperty(connAckPropNames, "ServerTopicAliasMax");
					return index >= 0 ? connAckPropValues.GetItem(index) : "0";
				}
				// This writes into the CONNACK lists, which the next successful CONNACK replaces.
				SetProperty(connAckPropNames, connAckPropValues, "ServerTopicAliasMax", Convert.ToString(entry.GetInt(), CultureInfo.InvariantCulture));
			}
			else if (entry.KeyIs("ResponseTopic"))
			{
				if (entry.IsBareKey())
				{
					index = FindProperty(outgoingPropNames, "ResponseTopic");
					return index >= 0 ? outgoingPropValues.GetItem(index) : "";
				}
				SetProperty(outgoingPropNames, outgoingPropValues, "ResponseTopic", entry.GetRawValue());
			}
			else if (entry.KeyIs("SessionExpInterval"))
			{
				if (entry.IsBareKey())
				{
					index = FindProperty(connectPropNames, "SessionExpInterval");
					return index >= 0 ? connectPropValues.GetItem(index) : "";
				}
				SetProperty(connectPropNames, connectPropValues, "SessionExpInterval", Convert.ToString(entry.GetInt(), CultureInfo.InvariantCulture));
			}
			else if (entry.KeyIs("TopicAlias"))
			{
				if (entry.IsBareKey())
				{
					index = FindProperty(outgoingPropNames, "TopicAlias");
					return index >= 0 ? outgoingPropValues.GetItem(index) : "0";
				}
				SetProperty(outgoingPropNames, outgoingPropValues, "TopicAlias", Convert.ToString(entry.GetInt(), CultureInfo.InvariantCulture));
			}
			else if (entry.KeyIs("OutgoingUserPropCount"))
			{
				// The user properties are split into fresh lists on each access, edited, and
				// written back with ReplaceUserProperties; for example, three pairs set to a count
				// of 1 keep only the first pair.
				names = new StringList();
				values = new StringList();
				outgoingMessageTemplate.SplitUserProperties(names, values);
				if (entry.IsBareKey())
				{
					return Convert.ToString(names.Count(), CultureInfo.InvariantCulture);
				}
				names.Truncate(entry.GetInt());
				values.Truncate(entry.GetInt());
				outgoingMessageTemplate.ReplaceUserProperties(names, values);
			}
			else if (entry.KeyIs("OutgoingUserPropName"))
			{
				names = new StringList();
				values = new StringList();
				outgoingMessageTemplate.SplitUserProperties(names, values);
				if (entry.IsBareKey())
				{
					// The position comes from entry.ParseIndex(), and the same index addresses
					// names and values.
					return names.GetItem(entry.ParseIndex());
				}
				names.InsertAt(entry.ParseIndex(), entry.GetRawValue());
				outgoingMessageTemplate.ReplaceUserProperties(names, values);
			}
			else if (entry.KeyIs("OutgoingUserPropValue"))
			{
				names = new StringList();
				values = new StringList();
				outgoingMessageTemplate.SplitUserProperties(names, values);
				if (entry.IsBareKey())
				{
					return values.GetItem(entry.ParseIndex());
				}
				values.InsertAt(entry.ParseIndex(), entry.GetRawValue());
				outgoingMessageTemplate.ReplaceUserProperties(names, values);
			}
			else if (entry.KeyIs("IncomingUserPropCount") && entry.IsBareKey())
			{
				names = new StringList();
				values = new StringList();
				// Reads from the last received PUBLISH, so the result changes with each new
				// incoming message.
				lastIncomingMessage.SplitUserProperties(names, values);
				return Convert.ToString(names.Count(), CultureInfo.InvariantCulture);
			}
			else if (entry.KeyIs("IncomingUserPropName") && entry.IsBareKey())
			{
				names = new StringList();
				values = new StringList();
				lastIncomingMessage.SplitUserProperties(names, values);
				return names.GetItem(entry.ParseIndex());
			}
			else if (entry.KeyIs("IncomingUserPropValue") && entry.IsBareKey())
			{
				names = new StringList();
				values = new StringList();
				lastIncomingMessage.SplitUserProperties(names, values);
				return values.GetItem(entry.ParseIndex());
			}
			else if (entry.KeyIs("FirewallTunnelDigestAuthURI"))
			{
				// Always goes to the base class, even when useWebSocket would otherwise route
				// unknown keys to the adapter.
				return base.GetPropertyValue(entry);
			}
			else if (useWebSocket)
			{
				return webSocket.ProcessSetting(entry);
			}
			else
			{
				return base.GetPropertyValue(entry);
			}
			// Reached after each setter and after bare-key branches whose inner test failed, such
			// as SessionPresent while disconnected.
			return "";
		}

		public override void ResetState()
		{
			// Settings go back to the same defaults as the field initializers, the queues are
			// emptied, and ResetSession then clears the connection state.
			base.ResetState();
			connectFlags = 2;
			keepAliveInterval = 0;
			protocolVersion = 4;
			clientId = "";
			user = "";
			password = "";
			willTopic = "";
			willMessage = "";
			retain = false;
			duplicate = false;
			topicDelimiter = ",";
			topicQosArray = "";
			outgoingMessages.Clear();
			incomingMessages.Clear();
			subUnsubPackets.Clear();
			autoReconnect = false;
			sessionStateFile = "";
			useWebSocket = false;
			// A new adapter replaces the old one, so settings given to the old adapter are lost.
			webSocket = new MqttClientAdapter(this);
			republishInterval = 60;
			hostName = "";
			serverUri = "";
			n("UTF-8");
			outgoingPacketId = -1;
			vf(1883);
			connectPropNames.Clear();
			connectPropValues.Clear();
			willPropNames.Clear();
			willPropValues.Clear();
			connAckPropNames.Clear();
			connAckPropValues.Clear();
			disconnectPropNames.Clear();
			disconnectPropValues.Clear();
			outgoingPropNames.Clear();
			outgoingPropValues.Clear();
			disconnectReasonCode = 0;
			subscriptionIdentifier = 0;
			topicRapArray = "";
			topicNlArray = "";
			topicRhArray = "";
			ResetSession();
		}

		/// <summary>
		/// Clears only per-connection state; the message queues and configuration stay, which lets
		/// unacknowledged publishes be resent after a reconnect. OnConnectionLost and ResetState
		/// both call it.
		/// </summary>
		private void ResetSession()
		{
			sessionPresent = false;
			connectionState = 0;
			receiveBuffer.ResetCapacity();
			lastReceiveTime = 0L;
			lastSendTime = 0L;
			pingSentTime = 0L;
			wasConnected = false;
			pendingBytes.ResetCapacity();
			writeState = 0;
		}

		public override void DisconnectSafely()
		{
			// An ArchiveException from disconnecting is swallowed so that fX() still runs under
			// the same lock.
			lock (P)
			{
				try
				{
					ToggleConnection(false);
				}
				catch (ArchiveException)
				{
				}
				fX();
			}
		}

		public override void RestartConnection()
		{
			ConnectToServer(GetServerUri(), Nz());
		}

		public override void ConnectToServer(string uri, int port)
		{
			// Cleared before the handshake so a failure during it cannot start an automatic
			// reconnect from RunMaintenance.
			wasConnected = false;
			SetServerUri(uri);
			vf(port);
			SendAndWait(0, CreateConnectPacket());
		}

		public override void Disconnect()
		{
			wasConnected = false;
			SendAndWait(4, CreateDisconnectPacket());
		}

		public override void SwitchTlsPort()
		{
			// When mK() is true and Nz() is 1883, vf(8883) is called; when mK() is false and Nz()
			// is 8883, vf(1883) is called; any other port is left alone.
			if (mK() && Nz() == 1883)
			{
				vf(8883);
			}
			if (!mK() && Nz() == 8883)
			{
				vf(1883);
			}
		}

		public override void OnDataReceived(byte[] data, bool last)
		{
			receiveBuffer.Append(data);
			MqttPacket packet;
			// One chunk can hold several packets, so parsing repeats until ParsePacket returns
			// null, and any incomplete tail stays in receiveBuffer.
			while ((packet = MqttPacket.ParsePacket(receiveBuffer)) != null)
			{
				HandlePacket(packet);
			}
		}

		public override void OnConnected(int code, string text)
		{
			if (listener == null)
			{
				return;
			}
			// A success report that arrives before the CONNACK handshake finishes is not passed
			// on; SendAndWait reports success itself once IsConnected is true.
			if (code == 0 && text.Equals("OK") && !IsConnected())
			{
				return;
			}
			listener.LZ(code, text);
		}

		public override void LogConnectionEvent(string message, int code, string text, string detail)
		{
			if (listener != null)
			{
				listener.XZ(message, code, text);
			}
		}

		public override void OnConnectionLost(int code, string text)
		{
			// The session is reset before the listener hears of the loss, so the listener sees the
			// disconnected state.
			ResetSession();
			if (listener != null)
			{
				listener.Nu(code, text);
			}
		}

		public override void OnError(int code, string message)
		{
			if (listener != null)
			{
				listener.Nb(code, message);
			}
		}

		public override void OnWriteReady()
		{
			if (pendingBytes.Length() > 0)
			{
				// With bytes parked, write-ready only moves writeState from 1 to 2 so
				// RunMaintenance can flush; with nothing parked, the listener is told it may
				// write.
				if (writeState == 1)
				{
					writeState = 2;
				}
			}
			else if (listener != null)
			{
				listener.bQw();
			}
		}

		public override void OnLog(int level, string message, string type)
		{
			if (listener != null)
			{
				listener.au(level, message, type);
			}
		}

		public void NotifyMessage(int packetId, string topic, int qos, byte[] payload, bool retained, bool duplicated)
		{
			// When S is set and this is another thread, the call is staged in deferredCalls and
			// this thread waits until the deferred queue is idle or ekk is set; RunMaintenance
			// later delivers it on S. The four Notify methods below follow the same pattern.
			if (S != null && SystemUtils.CurrentThread() != S)
			{
				deferredCalls.StagePublish(packetId, topic, qos, payload, retained, duplicated);
				WaitForSendCompletion();
			}
			else if (listener != null)
			{
				listener.bL(packetId, topic, qos, payload, retained, duplicated);
			}
		}

		public void NotifyTopicStatus(string topic, int qos, int result)
		{
			if (S != null && SystemUtils.CurrentThread() != S)
			{
				deferredCalls.StageSubscribe(topic, qos, result);
				WaitForSendCompletion();
			}
			else if (listener != null)
			{
				listener.ab(topic, qos, result);
			}
		}

		public void NotifyRetainedStatus(string topic, int result)
		{
			if (S != null && SystemUtils.CurrentThread() != S)
			{
				deferredCalls.StageUnsubscribe(topic, result);
				WaitForSendCompletion();
			}
			else if (listener != null)
			{
				listener.Ne(topic, result);
			}
		}

		public void NotifyAcknowledged(int packetId, int direction, int index, int reasonCode)
		{
			if (S != null && SystemUtils.CurrentThread() != S)
			{
				deferredCalls.StageAck(packetId, direction, index, reasonCode);
				WaitForSendCompletion();
			}
			else if (listener != null)
			{
				listener.wa(packetId, direction, index, reasonCode);
			}
		}

		public void NotifyPublishMessage(int packetId, string topic, int qos, byte[] payload, bool retained, bool duplicated)
		{
			if (S != null && SystemUtils.CurrentThread() != S)
			{
				deferredCalls.StageRelease(packetId, topic, qos, payload, retained, duplicated);
				WaitForSendCompletion();
			}
			else if (listener != null)
			{
				listener.bN(packetId, topic, qos, payload, retained, duplicated);
			}
		}

		protected internal override void WaitForSendCompletion()
		{
			// Waiters on P are pulsed first, then this thread checks again in 20 ms waits on P
			// until ekk is set or deferredCalls reports idle.
			SystemUtils.PulseAll(P);
			while (ekk == null && !deferredCalls.IsIdle())
			{
				SystemUtils.WaitMonitor(P, 20);
			}
		}

		/// <summary>
		/// Periodic step: pumps the transport, delivers staged listener calls, and then, only while
		/// connected, flushes blocked writes, manages keep-alive pings and republishes stale
		/// version 4 messages.
		/// </summary>
		internal override void RunMaintenance(int timeout)
		{
			try
			{
				try
				{
					DoEvents(timeout);
				}
				catch (ArchiveException ex)
				{
					// Errors are absorbed only after a completed connection with AutoReconnect on:
					// the listener gets the error and Reconnect keeps trying until connected.
					// Errors otherwise reach the caller.
					if (wasConnected && autoReconnect)
					{
						OnError(ex.U(), ex.A());
						Reconnect();
					}
					else
					{
						throw;
					}
				}
			}
			finally
			{
				// Runs in the finally block so calls staged by other threads are delivered on S
				// even when pumping the transport throws.
				if (SystemUtils.CurrentThread() == S)
				{
					deferredCalls.Dispatch();
				}
			}

			lock (P)
			{
				if (!IsConnected())
				{
					return;
				}
				bool sendFailed = false;
				// A failed flush sets sendFailed, which skips the ping and republish steps for
				// this pass; after a full flush, OnWriteReady finds pendingBytes empty and
				// notifies the listener.
				if (writeState == 2)
				{
					try
					{
						FlushPendingBytes();
					}
					catch (Exception)
					{
						sendFailed = true;
					}
					if (!sendFailed)
					{
						OnWriteReady();
						writeState = 0;
					}
				}

				if (GetKeepAliveInterval() > 0 && !sendFailed)
				{
					long now = IoUtil.UtcNowMillis();
					// With a 30 second interval, a ping goes out when none is outstanding and
					// nothing has arrived for more than 30000 ms, or when nothing has been sent
					// for more than 30000 ms. Because Send updates lastSendTime, later pings are
					// spaced by the interval.
					if ((pingSentTime == 0L && now - lastReceiveTime > GetKeepAliveInterval() * 1000) || now - lastSendTime > GetKeepAliveInterval() * 1000)
					{
						Send(new MqttPacket(12));
						// Only the first unanswered ping is timed, so repeated pings do not push
						// the deadline back.
						if (pingSentTime == 0L)
						{
							pingSentTime = now;
						}
					}
					// A ping left unanswered for longer than the interval ends the session and
					// raises error 201.
					if (pingSentTime > 0L && now - pingSentTime > GetKeepAliveInterval() * 1000)
					{
						Disconnect();
						throw new ArchiveException(201, "MQTT server failed to send PINGRESP within " + GetKeepAliveInterval() + " seconds.");
					}
				}

				if (republishInterval > 0 && !sendFailed && !IsProtocolV5())
				{
					// With the default 60 seconds, the threshold is the current time minus 60000
					// ms, and each queued message whose GetRemainingLength() value is below it
					// goes through Resend.
					long threshold = IoUtil.UtcNowMillis() - republishInterval * 1000;
					for (int i = 0; i < outgoingMessages.Count; i++)
					{
						MqttPacketWithProperties message = (MqttPacketWithProperties)outgoingMessages[i];
						if (threshold > message.GetRemainingLength())
						{
							Resend(message, "RepublishInterval expired: ");
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs one operation under the lock on P after PrepareTransport. Action 0 performs the
		/// connect handshake, action 4 disconnects, action 1 sends a packet and tracks it in
		/// outgoingMessages when its QoS is above 0, and actions 2 and 3 track the packet in
		/// subUnsubPackets.
		/// </summary>
		private void SendAndWait(int action, MqttPacket packet)
		{
			lock (P)
			{
				PrepareTransport();
				switch (action)
				{
					case 0:
					{
						if (connectionState == 2)
						{
							throw new ArchiveException(104, "Already connected. To reconnect, close the current connection first.");
						}
						// The value of fw() is saved and restored both after success and in
						// finally; during the handshake cL is given fM() when that is positive, or
						// 60 when fw() is 0.
						int oldTimeout = fw();
						if (fM() > 0)
						{
							cL(fM());
						}
						else if (fw() == 0)
						{
							cL(60);
						}

						try
						{
							try
							{
								// The state becomes 1 before CONNECT is sent, because the CONNACK
								// handler rejects a reply in any other state.
								OpenTransport(true);
								connectionState = 1;
								Send(packet);
								// fy() is called repeatedly until CONNACK moves the state to 2; a
								// transport that drops meanwhile ends the wait with error 1120.
								while (!IsConnected())
								{
									fy();
									if (!TransportConnected())
									{
										throw new ArchiveException(1120, "Connection dropped by remote host.");
									}
								}
								LogConnectionEvent("Connected to MQTT server.", 0, "OK", "");
								OnConnected(0, "OK");
								wasConnected = true;
								cL(oldTimeout);
								// Stored unacknowledged publishes are resent only after
								// wasConnected is set and the value from fw() is restored.
								ResendOutgoing();
							}
							catch (ArchiveException ex)
							{
								// The state returns to 0 so a later connect attempt is not refused
								// as already connected.
								connectionState = 0;
								LogConnectionEvent("Disconnected from MQTT server.", ex.U(), ex.A(), "");
								throw;
							}
						}
						finally
						{
							cL(oldTimeout);
						}
						break;
					}
					case 4:
						// When not connected this does nothing and raises no error.
						if (IsConnected())
						{
							Send(packet);
							OpenTransport(false);
							connectionState = 0;
							LogConnectionEvent("Disconnected from MQTT server.", 0, "OK", "");
						}
						break;
					case 1:
						if (!IsConnected())
						{
							throw new ArchiveException(1117, "Action impossible while not connected.");
						}
						Send(packet);
						if (packet.GetQos() > 0)
						{
							((MqttPacketWithProperties)packet).StampState(packet.GetQos() == 2 ? 1 : 0);
							outgoingMessages.Add(packet);
							outgoingPacketId = packet.GetPacketId();
							// When fw() is positive, fy() is called until the queue is empty, so
							// this waits for every outstanding publish to be acknowledged, not
							// only this one.
							if (fw() > 0)
							{
								while (outgoingMessages.Count > 0)
								{
									fy();
								}
							}
						}
						else
						{
							// A QoS 0 publish gets no acknowledgement, so the listener hears of it
							// at once with packet id -1.
							MqttPacketWithProperties message = (MqttPacketWithProperties)packet;
							outgoingPacketId = -1;
							NotifyPublishMessage(-1, message.GetIsDirectory(), message.GetQos(), message.ReadPayloadBytes(), message.ReadVarInt(), message.GetPath());
						}
						break;
					case 2:
					case 3:
						if (!IsConnected())
						{
							throw new ArchiveException(1117, "Action impossible while not connected.");
						}
						Send(packet);
						// Queued after sending so the SUBACK or UNSUBACK handler can find it by
						// packet id; as with publishes, fy() is called until the whole list is
						// empty when fw() is positive.
						subUnsubPackets.Add(packet);
						if (fw() > 0)
						{
							while (subUnsubPackets.Count > 0)
							{
								fy();
							}
						}
						break;
				}
			}
		}

		private void Send(MqttPacket packet)
		{
			lock (P)
			{
				// Parked bytes go out first so a new packet cannot overtake the tail of an earlier
				// one.
				if (pendingBytes.Length() > 0)
				{
					FlushPendingBytes();
				}
				if (IsProtocolV5())
				{
					CheckServerLimits(packet);
				}

				try
				{
					TransportSend(packet.Encode());
				}
				catch (ArchiveException ex)
				{
					// Error 135 after a partial write parks the rest and returns as if sent; for
					// example, if 120 of 200 bytes went out, 80 are parked and writeState becomes
					// 1. Any other failure, including 135 with nothing written, is logged and
					// rethrown.
					if (ex.U() == 135 && BytesSent() > 0)
					{
						pendingBytes.AppendRange(packet.Encode(), BytesSent(), packet.Encode().Length - BytesSent());
						LogInfo("TCP would block. " + BytesSent() + " out of " + packet.Encode().Length + " bytes sent successfully.");
						writeState = 1;
					}
					else
					{
						LogVerbose("Failed to send packet.", "Packet");
						throw;
					}
				}

				if (GetKeepAliveInterval() > 0)
				{
					// Updated even when part of the packet was only parked, which counts as
					// sending for the keep-alive check.
					lastSendTime = IoUtil.UtcNowMillis();
				}
				LogPacket(packet, true);
			}
		}

		/// <summary>
		/// Applies one received packet under the lock on P. ArchiveExceptions go to HandleError
		/// instead of propagating into OnDataReceived, and PulseAll wakes threads waiting on P,
		/// such as the connect and publish loops in SendAndWait.
		/// </summary>
		private void HandlePacket(MqttPacket packet)
		{
			if (GetKeepAliveInterval() > 0)
			{
				// Updated before the packet is examined, so any received packet counts as traffic
				// for the keep-alive check.
				lastReceiveTime = IoUtil.UtcNowMillis();
			}
			LogPacket(packet, false);

			lock (P)
			{
				try
				{
					if (IsProtocolV5())
					{
						CheckClientLimits(packet);
					}

					int index;
					int reasonCode;
					MqttPacketWithProperties message;
					string[] topics;
					byte[] results;
					switch (packet.GetPacketType())
					{
						case 2:
						{
							if (connectionState != 1)
							{
								throw new ArchiveException(500, "Already connected, but received a CONNACK packet.");
							}
							// Bit 0 of the first byte is the session-present flag; the second byte
							// is the return code, where 0 means accepted.
							sessionPresent = (packet.ReadByte() & 1) == 1;
							int returnCode = packet.ReadByte() & 0xFF;
							if (returnCode != 0)
							{
								connectionState = 0;
								// A refusal resets the state and raises the version 5 reason text
								// or the version 4 return-code text.
								throw new ArchiveException(500, IsProtocolV5() ? GetConnectReasonText(returnCode) : GetLegacyReturnCodeText(returnCode));
							}
							if (IsProtocolV5())
							{
								int length = packet.ReadVarInt();
								ReadProperties(packet.ReadBytes(length), connAckPropNames, connAckPropValues);
								int aliasIndex = FindProperty(connAckPropNames, "TopicAliasMaximum");
								if (aliasIndex >= 0)
								{
									// ReadProperties stores property 34 as TopicAliasMaximum, and
									// this stores ServerTopicAliasMax at that same position so the
									// ServerTopicAliasMax setting can find it.
									connAckPropNames.InsertAt(aliasIndex, "ServerTopicAliasMax");
								}
								// A server-assigned identifier is kept only when no client id was
								// set.
								if (clientId.Length == 0 && connAckPropNames.IndexOf("AssignedClientIdentifier") >= 0)
								{
									clientId = connAckPropValues.GetItem(connAckPropNames.IndexOf("AssignedClientIdentifier"));
								}
							}
							connectionState = 2;
							break;
						}
						case 4:
							// An unknown id is reported through OnError and the packet is ignored,
							// while a QoS mismatch is raised as an error.
							index = FindPacket(outgoingMessages, packet.GetPacketId());
							if (index < 0)
							{
								OnError(500, "No unacknowledged packet found in OutgoingMessages queue with Id '" + packet.GetPacketId() + "'.");
								return;
							}
							message = (MqttPacketWithProperties)outgoingMessages[index];
							if (message.GetQos() != 1)
							{
								throw new ArchiveException(500, "Sent a PUBLISH packet with QoS=2, but received a PUBACK packet.");
							}
							reasonCode = 0;
							// In version 5, a remaining length above 2 means a reason code follows
							// the 2-byte packet id. Code 16 is reported but still treated as
							// success; codes of 128 and above raise an error only when fw() is
							// positive.
							if (IsProtocolV5() && packet.GetRemainingLength() > 2)
							{
								packet.ReadUInt16();
								reasonCode = packet.ReadByte() & 0xFF;
								if (reasonCode == 16)
								{
									OnError(reasonCode, GetAckReasonText(reasonCode));
								}
								if (reasonCode >= 128 && fw() > 0)
								{
									throw new ArchiveException(500, GetAckReasonText(reasonCode));
								}
							}
							// The acknowledgement is reported with the message's queue position,
							// the message is then removed, and the listener finally hears about
							// the completed publish.
							NotifyAcknowledged(message.GetPacketId(), 0, index, reasonCode);
							outgoingMessages.RemoveAt(index);
							NotifyPublishMessage(message.GetPacketId(), message.GetIsDirectory(), message.GetQos(), message.ReadPayloadBytes(), message.ReadVarInt(), message.GetPath());
							break;
						case 5:
							index = FindPacket(outgoingMessages, packet.GetPacketId());
							if (index < 0)
							{
								OnError(500, "No unacknowledged packet found in OutgoingMessages queue with Id '" + packet.GetPacketId() + "'.");
								return;
							}
							message = (MqttPacketWithProperties)outgoingMessages[index];
							if (message.GetQos() != 2)
							{
								throw new ArchiveException(500, "Sent a PUBLISH packet with QoS=1, but received a PUBREC packet.");
							}
							if (IsProtocolV5() && packet.GetRemainingLength() > 2)
							{
								packet.ReadUInt16();
								reasonCode = packet.ReadByte() & 0xFF;
								if (reasonCode == 16)
								{
									OnError(reasonCode, GetAckReasonText(reasonCode));
								}
								// When fw() is 0, a failing reason code is reported as an
								// acknowledgement and the message stays queued.
								if (reasonCode >= 128)
								{
									if (fw() > 0)
									{
										throw new ArchiveException(500, GetAckReasonText(reasonCode));
									}
									NotifyAcknowledged(message.GetPacketId(), 0, index, reasonCode);
									return;
								}
							}
							// After PUBREL is sent the stamp becomes 3, which makes Resend send
							// PUBREL again instead of the original PUBLISH after a reconnect.
							message.StampState(2);
							Send(CreateAckPacket(6, message.GetPacketId()));
							message.StampState(3);
							break;
						case 7:
							// PUBCOMP completes a QoS 2 publish: the message is reported, removed
							// and passed to the listener as with PUBACK.
							index = FindPacket(outgoingMessages, packet.GetPacketId());
							if (index < 0)
							{
								OnError(500, "No unacknowledged packet found in OutgoingMessages queue with Id '" + packet.GetPacketId() + "'.");
								return;
							}
							message = (MqttPacketWithProperties)outgoingMessages[index];
							if (message.GetQos() != 2)
							{
								throw new ArchiveException(500, "Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
							}
							reasonCode = 0;
							if (IsProtocolV5() && packet.GetRemainingLength() > 2)
							{
								packet.ReadUInt16();
								reasonCode = packet.ReadByte() & 0xFF;
								if (reasonCode >= 128 && fw() > 0)
								{
									throw new ArchiveException(500, GetAckReasonText(reasonCode));
								}
							}
							NotifyAcknowledged(message.GetPacketId(), 0, index, reasonCode);
							outgoingMessages.RemoveAt(index);
							NotifyPublishMessage(message.GetPacketId(), message.GetIsDirectory(), message.GetQos(), message.ReadPayloadBytes(), message.ReadVarInt(), message.GetPath());
							break;
						case 9:
						{
							// Unlike the publish acknowledgements, an unknown id here raises an
							// error instead of being skipped.
							index = FindPacket(subUnsubPackets, packet.GetPacketId());
							if (index < 0)
							{
								throw new ArchiveException(500, "No unacknowledged packet found in SubUnsubPackets queue with Id '" + packet.GetPacketId() + "'.");
							}
							SubscribePacket subscribe = (SubscribePacket)subUnsubPackets[index];
							subscribe.Decode(packet);
							topics = subscribe.IsEnabled();
							int[] qosList = subscribe.IsRetained();
							results = subscribe.GetEncodedBytes();
							// The topics, granted QoS values and result codes are parallel arrays,
							// and each topic is reported with its own result; a version 5 failure
							// code raises an error only when fw() is positive.
							for (int i = 0; i < results.Length; i++)
							{
								if (IsProtocolV5() && (results[i] & 0xFF) >= 128 && fw() > 0)
								{
									throw new ArchiveException(500, "Error occurs for topic " + topics[i] + ": " + GetSubscribeReasonText(results[i]));
								}
								NotifyTopicStatus(topics[i], qosList[i], results[i]);
							}
							subUnsubPackets.RemoveAt(index);
							break;
						}
						case 11:
							index = FindPacket(subUnsubPackets, packet.GetPacketId());
							if (index < 0)
							{
								throw new ArchiveException(500, "No unacknowledged packet found in SubUnsubPackets queue with Id '" + packet.GetPacketId() + "'.");
							}
							// Version 5 replies carry a reason code for each topic; a version 4
							// reply carries none, so the topic filter is reported with result 0.
							if (IsProtocolV5())
							{
								SubscribePacket unsubscribe = (SubscribePacket)subUnsubPackets[index];
								unsubscribe.ReadFrom(packet);
								topics = unsubscribe.IsEnabled();
								results = unsubscribe.GetEncodedBytes();
								for (int i = 0; i < results.Length; i++)
								{
									if ((results[i] & 0xFF) >= 128 && fw() > 0)
									{
										throw new ArchiveException(500, "Error occurs for topic " + topics[i] + ": " + GetSubscribeReasonText(results[i]));
									}
									NotifyRetainedStatus(topics[i], results[i]);
								}
							}
							else
							{
								NotifyRetainedStatus(((SubscribePacket)subUnsubPackets[index]).GetTopicFilter(), 0);
							}
							subUnsubPackets.RemoveAt(index);
							break;
						case 3:
							message = (MqttPacketWithProperties)packet;
							if (IsProtocolV5())
							{
								// Version 5 properties are read and attached so the
								// IncomingUserProp settings can read them from
								// lastIncomingMessage.
								message.SetIncludeProperties(true);
								int length = ((MqttPacket)message).ReadVarInt();
								StringList names = new StringList();
								StringList values = new StringList();
								ReadProperties(message.ReadBytes(length), names, values);
								message.SetUserProperties(names, values);
							}
							lastIncomingMessage = message;
							// When GetPath() is true, an earlier entry with the same packet id is
							// removed before this copy is handled, so a repeat does not leave two
							// entries in the list.
							if (message.GetPath())
							{
								index = FindPacket(incomingMessages, message.GetPacketId());
								if (index >= 0)
								{
									incomingMessages.RemoveAt(index);
								}
							}
							switch (message.GetQos())
							{
								case 0:
									NotifyMessage(-1, message.GetIsDirectory(), message.GetQos(), message.ReadPayloadBytes(), message.ReadVarInt(), message.GetPath());
									break;
								case 1:
									// The QoS 1 message is queued only long enough for
									// NotifyAcknowledged to receive its index, then removed and
									// delivered after PUBACK is sent.
									message.StampState(5);
									incomingMessages.Add(message);
									Send(CreateAckPacket(4, message.GetPacketId()));
									NotifyAcknowledged(message.GetPacketId(), 1, incomingMessages.Count - 1, 0);
									incomingMessages.RemoveAt(incomingMessages.Count - 1);
									NotifyMessage(message.GetPacketId(), message.GetIsDirectory(), message.GetQos(), message.ReadPayloadBytes(), message.ReadVarInt(), message.GetPath());
									break;
								case 2:
									// A QoS 2 message is held after PUBREC is sent and reaches the
									// listener only when PUBREL arrives.
									message.StampState(6);
									incomingMessages.Add(message);
									Send(CreateAckPacket(5, message.GetPacketId()));
									message.StampState(7);
									break;
							}
							break;
						case 6:
							// PUBREL releases a held QoS 2 message: PUBCOMP is sent, the
							// acknowledgement is reported, and the message is removed and
							// delivered.
							index = FindPacket(incomingMessages, packet.GetPacketId());
							if (index < 0)
							{
								OnError(500, "No unacknowledged packet found in IncomingMessages queue with Id '" + packet.GetPacketId() + "'.");
								return;
							}
							message = (MqttPacketWithProperties)incomingMessages[index];
							if (message.GetQos() != 2)
							{
								throw new ArchiveException(500, "Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
							}
							if (IsProtocolV5() && packet.GetRemainingLength() > 2)
							{
								packet.ReadUInt16();
								reasonCode = packet.ReadByte() & 0xFF;
								if (reasonCode >= 128)
								{
									if (fw() > 0)
									{
										throw new ArchiveException(500, GetAckReasonText(reasonCode));
									}
									NotifyAcknowledged(message.GetPacketId(), 0, index, reasonCode);
									return;
								}
							}
							message.StampState(8);
							Send(CreateAckPacket(7, message.GetPacketId()));
							NotifyAcknowledged(packet.GetPacketId(), 1, index, 0);
							incomingMessages.RemoveAt(index);
							NotifyMessage(message.GetPacketId(), message.GetIsDirectory(), message.GetQos(), message.ReadPayloadBytes(), message.ReadVarInt(), message.GetPath());
							break;
						case 13:
							// A PINGRESP clears the outstanding ping, which stops the timeout
							// check in RunMaintenance.
							pingSentTime = 0L;
							break;
						case 14:
							// A version 5 server DISCONNECT has its reason code and properties
							// recorded and is raised as an error carrying its reason text and
							// reason string; in version 4 nothing is done.
							if (IsProtocolV5())
							{
								disconnectReasonCode = packet.ReadByte();
								int length = packet.ReadVarInt();
								ReadProperties(packet.ReadBytes(length), disconnectPropNames, disconnectPropValues);
								string text = "reason code: " + disconnectReasonCode + ", description: " + GetDisconnectReasonText(disconnectReasonCode);
								if (disconnectPropNames.IndexOf("ReasonString") >= 0)
								{
									text = text + ", reason string: " + disconnectPropValues.GetItem(disconnectPropNames.IndexOf("ReasonString"));
								}
								throw new ArchiveException(500, text);
							}
							break;
					}

					SystemUtils.PulseAll(P);
				}
				catch (ArchiveException ex)
				{
					HandleError(ex);
				}
			}
		}

		private void FlushPendingBytes()
		{
			if (pendingBytes.Length() == 0)
			{
				return;
			}
			// When fw() is 0 and the transport is not ready, error 135 is raised at once without
			// touching the parked bytes.
			if (fw() == 0 && !IsTransportReady())
			{
				throw new ArchiveException(135, "Operation would block.");
			}

			byte[] data = pendingBytes.ToArray();
			// The buffer is emptied before sending and only what went unsent is put back: with 100
			// bytes parked and 40 sent, 60 return; with error 135 and nothing sent, all 100
			// return. The error is rethrown in every case.
			pendingBytes.ResetCapacity();
			try
			{
				TransportSend(data);
				LogInfo("Successfully sent all " + data.Length + " leftover bytes.");
			}
			catch (ArchiveException ex)
			{
				if (ex.U() == 135 && BytesSent() > 0)
				{
					pendingBytes.AppendRange(data, BytesSent(), data.Length - BytesSent());
					LogInfo("Successfully sent " + BytesSent() + " leftover bytes; " + pendingBytes.Length() + " bytes still remain.");
					writeState = 1;
				}
				else if (ex.U() == 135)
				{
					pendingBytes.AppendRange(data, 0, data.Length);
					writeState = 1;
				}
				throw;
			}
		}

		private void ResendOutgoing()
		{
			LogInfo("Connected. Resending outgoing messages...");
			// Each queued message is resent with no log prefix, then fy() is called until the
			// queue is empty.
			for (int i = 0; i < outgoingMessages.Count; i++)
			{
				Resend((MqttPacketWithProperties)outgoingMessages[i], "");
			}
			while (outgoingMessages.Count > 0)
			{
				fy();
			}
			LogInfo("Successfully resent outgoing messages.");
		}

		private void Resend(MqttPacketWithProperties message, string prefix)
		{
			// Stamps 0 and 1 mean the PUBLISH was never acknowledged, so it is resent with the
			// duplicate flag; stamp 3 means PUBREC arrived, so only PUBREL is resent. Other stamps
			// are left alone.
			int state = message.GetPacketType();
			if (state == 0 || state == 1)
			{
				LogInfo(prefix + "Resending message with Id " + message.GetPacketId() + ".");
				((MqttPacket)message).SetDuplicate(true);
				Send(message);
				// The stamp returns to the value given at first send: 0 for QoS 1 and 1 for QoS 2.
				message.StampState(message.GetQos() == 1 ? 0 : 1);
			}
			else if (state == 3)
			{
				LogInfo(prefix + "Resending PUBREL for message with Id " + message.GetPacketId() + ".");
				Send(CreateAckPacket(6, message.GetPacketId()));
				message.StampState(3);
			}
		}

		private void Reconnect()
		{
			wasConnected = false;
			// The transport is shut before retrying; each attempt then clears the handshake state,
			// ping timer and parked bytes so nothing carries over from the failed connection.
			ShutdownTransport(false, false);
			while (!IsConnected())
			{
				try
				{
					connectionState = 0;
					pingSentTime = 0L;
					pendingBytes.ResetCapacity();
					LogDetail("Starting reconnection...", "Reconnect");
					SendAndWait(0, CreateConnectPacket());
					LogDetail("Successfully reconnected.", "Reconnect");
				}
				catch (Exception ex)
				{
					OnError(0, "Error while reconnecting: " + ArchiveException.A(ex));
					LogDetail("Failed to reconnect: " + ArchiveException.A(ex), "Reconnect");
					// After a failed attempt, the loop waits 5000 ms, pumping events every 50 ms
					// and ignoring their errors, then tries again; it keeps trying until
					// connected.
					long retryAt = IoUtil.UtcNowMillis() + 5000L;
					while (IoUtil.UtcNowMillis() < retryAt)
					{
						try
						{
							DoEvents(50);
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		private MqttPacket CreateAckPacket(int type, int packetId)
		{
			MqttPacket ack = new MqttPacket(type);
			// MQTT requires flag bits 0010 on PUBREL, which SetQos(1) supplies.
			if (type == 6)
			{
				ack.SetQos(1);
			}
			ack.WriteUInt16(packetId);
			if (IsProtocolV5())
			{
				// Version 5 acknowledgements add reason code 0, meaning success.
				ack.WriteByte(0);
			}
			return ack;
		}

		private MqttPacket CreateConnectPacket()
		{
			MqttPacket connect = new MqttPacket(1);
			connect.WriteString("MQTT");
			connect.WriteByte(protocolVersion);
			int flags = connectFlags;
			// With no will topic the will QoS and will retain bits are cleared, whatever
			// SetWillQoS and SetWillRetain stored.
			if (willTopic.Length == 0)
			{
				flags &= ~32;
				flags &= ~24;
			}
			connect.WriteByte(flags);
			connect.WriteUInt16(keepAliveInterval);
			if (IsProtocolV5())
			{
				PacketBuffer properties = new PacketBuffer();
				WriteProperties(properties, connectPropNames, connectPropValues);
				connect.WriteBytes(properties.ToArray());
			}
			else if (clientId.Length == 0)
			{
				if (!HasCleanSession())
				{
					throw new ArchiveException(202, "Must specify a ClientId when not using a clean session.");
				}
				clientId = GenerateClientId();
			}

			connect.WriteString(clientId);
			if (willTopic.Length > 0)
			{
				if (IsProtocolV5())
				{
					PacketBuffer properties = new PacketBuffer();
					// In version 5 the will properties come before the will topic and message.
					WriteProperties(properties, willPropNames, willPropValues);
					connect.WriteBytes(properties.ToArray());
				}
				connect.WriteString(willTopic);
				connect.WriteString(willMessage);
			}
			// User name and password are added only when non-empty, after the will fields.
			if (user.Length > 0)
			{
				connect.WriteString(user);
			}
			if (password.Length > 0)
			{
				connect.WriteString(password);
			}
			return connect;
		}

		private MqttPacket CreateDisconnectPacket()
		{
			MqttPacket disconnect = new MqttPacket(14);
			// Version 5 adds the reason code and properties; a version 4 DISCONNECT has no body.
			if (IsProtocolV5())
			{
				disconnect.WriteByte(disconnectReasonCode);
				PacketBuffer properties = new PacketBuffer();
				WriteProperties(properties, disconnectPropNames, disconnectPropValues);
				disconnect.WriteBytes(properties.ToArray());
			}
			return disconnect;
		}

		/// <summary>
		/// Produces the MQTT variable-length integer, 7 bits per byte with the high bit marking
		/// that more bytes follow. For 321: 321 % 128 = 65 with 2 left, giving 0xC1, then 0x02. At
		/// most four bytes are produced.
		/// </summary>
		public static byte[] EncodeRemainingLength(int value)
		{
			int count = 0;
			byte[] buffer = new byte[4];
			do
			{
				byte digit = (byte)(value % 128);
				value /= 128;
				if (value > 0)
				{
					digit |= 0x80;
				}
				buffer[count++] = digit;
			}
			while (value > 0 && count < 4);
			return StringHelper.yV(buffer, 0, count);
		}

		/// <summary>
		/// Writes a 2-byte length prefix followed by the bytes; ReadBinary reads the same layout
		/// back.
		/// </summary>
		private static void WriteBinary(PacketBuffer output, byte[] data)
		{
			output.WriteUInt16(data.Length);
			output.Append(data);
		}

		private static byte[] ReadBinary(PacketBuffer input)
		{
			int length = input.ReadInt16();
			return input.ReadBytes(length);
		}

		/// <summary>
		/// Clears output, builds the property body in a separate buffer, then writes the body's
		/// length as a variable-length integer followed by the body. Integer properties set to -1
		/// are omitted, as are text properties for which yC(value) is true. A single
		/// SessionExpInterval gives a 5-byte body, identifier 17 plus 4 bytes, so output is 0x05
		/// followed by those bytes.
		/// </summary>
		public static void WriteProperties(PacketBuffer output, StringList names, StringList values)
		{
			output.Reset();
			PacketBuffer properties = new PacketBuffer();
			for (int i = 0; i < names.Count(); i++)
			{
				string name = names.GetItem(i);
				string value = values.GetItem(i);
				if (StringHelper.sj(name, "PayloadFormatIndicator"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(1);
					properties.WriteByte((byte)(values.GetInt(i) & 0xFF));
				}
				else if (StringHelper.sj(name, "MessageExpInterval"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(2);
					properties.WriteInt32(values.GetInt(i));
				}
				else if (StringHelper.sj(name, "ContentType"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(3);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "ResponseTopic"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(8);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "CorrelationData"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(9);
					WriteBinary(properties, StringHelper.rS(value));
				}
				else if (StringHelper.sj(name, "SubscriptionIdentifier"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(11);
					properties.Append(EncodeRemainingLength(values.GetInt(i)));
				}
				else if (StringHelper.sj(name, "SessionExpInterval"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(17);
					properties.WriteInt32(values.GetInt(i));
				}
				else if (StringHelper.sj(name, "AssignedClientIdentifier"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(18);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "ServerKeepAlive"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(19);
					properties.WriteInt16((short)(values.GetInt(i) & 0xFFFF));
				}
				else if (StringHelper.sj(name, "AuthenticationMethod"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(21);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "AuthenticationData"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(22);
					WriteBinary(properties, StringHelper.rS(value));
				}
				else if (StringHelper.sj(name, "RequestProblemInformation"))
				{
					properties.WriteByteValue(23);
					// Each flag property is written as 1 only when the value matches "TRUE"
					// through sj; anything else writes 0.
					properties.WriteByteValue(StringHelper.sj(value, "TRUE") ? 1 : 0);
				}
				else if (StringHelper.sj(name, "WillDelayInterval"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(24);
					properties.WriteInt32(values.GetInt(i));
				}
				else if (StringHelper.sj(name, "RequestResponseInformation"))
				{
					properties.WriteByteValue(25);
					properties.WriteByteValue(StringHelper.sj(value, "TRUE") ? 1 : 0);
				}
				else if (StringHelper.sj(name, "ResponseInformation"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(26);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "ServerReference"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(28);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "ReasonString"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(31);
					WriteBinary(properties, StringHelper.wC(value));
				}
				else if (StringHelper.sj(name, "ReceiveMaximum"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(33);
					properties.WriteInt16((short)(values.GetInt(i) & 0xFFFF));
				}
				else if (StringHelper.sj(name, "ClientTopicAliasMax"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(34);
					properties.WriteInt16((short)(values.GetInt(i) & 0xFFFF));
				}
				else if (StringHelper.sj(name, "TopicAlias"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(35);
					properties.WriteInt16((short)(values.GetInt(i) & 0xFFFF));
				}
				else if (StringHelper.sj(name, "MaximumQoS"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(36);
					properties.WriteByte((byte)(values.GetInt(i) & 0xFF));
				}
				else if (StringHelper.sj(name, "RetainAvailable"))
				{
					properties.WriteByteValue(37);
					properties.WriteByteValue(StringHelper.sj(value, "TRUE") ? 1 : 0);
				}
				else if (StringHelper.sj(name, "UserProperty"))
				{
					if (StringHelper.yC(value)) continue;
					properties.WriteByteValue(38);
					// A user property must be written as "name:value"; text that does not split
					// into exactly two parts raises error 202.
					string[] pair = StringHelper.OF(value, ":");
					if (pair.Length != 2)
					{
						throw new ArchiveException(202, "Invalid User Property value(" + value + ").");
					}
					WriteBinary(properties, StringHelper.wC(pair[0]));
					WriteBinary(properties, StringHelper.wC(pair[1]));
				}
				else if (StringHelper.sj(name, "MaximumPacketSize"))
				{
					if (values.GetInt(i) == -1) continue;
					properties.WriteByteValue(39);
					properties.WriteInt32(values.GetInt(i));
				}
				else if (StringHelper.sj(name, "WildcardSubscriptionAvailable"))
				{
					properties.WriteByteValue(40);
					properties.WriteByteValue(StringHelper.sj(value, "TRUE") ? 1 : 0);
				}
				else if (StringHelper.sj(name, "SubscriptionIdentifierAvailable"))
				{
					properties.WriteByteValue(41);
					properties.WriteByteValue(StringHelper.sj(value, "TRUE") ? 1 : 0);
				}
				else if (StringHelper.sj(name, "SharedSubscriptionAvailable"))
				{
					properties.WriteByteValue(42);
					properties.WriteByteValue(StringHelper.sj(value, "TRUE") ? 1 : 0);
				}
				else
				{
					// Unknown names raise error 202, so a misspelled property stops the whole
					// packet from being built.
					throw new ArchiveException(202, "Unsupported property name(" + name + ").");
				}
			}

			output.Append(EncodeRemainingLength(properties.GetLength()));
			output.Append(properties.ToArray());
		}

		/// <summary>
		/// Turns a property block back into name and value pairs, appending to whatever the lists
		/// already hold. User properties come back as "key:value", the same form WriteProperties
		/// accepts.
		/// </summary>
		public static void ReadProperties(byte[] data, StringList names, StringList values)
		{
			PacketBuffer input = new PacketBuffer(data);
			while (input.RemainingCount() > 0)
			{
				switch (input.ReadByte())
				{
					case 1:
						names.Add("PayloadFormatIndicator");
						values.AddInt(input.ReadByte());
						break;
					case 2:
						names.Add("MessageExpInterval");
						values.AddInt(input.ReadInt32());
						break;
					case 3:
						names.Add("ContentType");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 8:
						names.Add("ResponseTopic");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 9:
						names.Add("CorrelationData");
						values.Add(StringHelper.rP(ReadBinary(input)));
						break;
					case 11:
						names.Add("SubscriptionIdentifier");
						values.AddInt(MqttPacket.DecodeVarInt(input, null));
						break;
					case 17:
						names.Add("SessionExpInterval");
						values.AddInt(input.ReadInt32());
						break;
					case 18:
						names.Add("AssignedClientIdentifier");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 19:
						names.Add("ServerKeepAlive");
						values.AddInt(input.ReadInt16());
						break;
					case 21:
						names.Add("AuthenticationMethod");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 22:
						names.Add("AuthenticationData");
						values.Add(StringHelper.rP(ReadBinary(input)));
						break;
					case 23:
						names.Add("RequestProblemInformation");
						values.Add(input.ReadByte() == 1 ? "True" : "False");
						break;
					case 24:
						names.Add("WillDelayInterval");
						values.AddInt(input.ReadInt32());
						break;
					case 25:
						names.Add("RequestResponseInformation");
						values.Add(input.ReadByte() == 1 ? "True" : "False");
						break;
					case 26:
						names.Add("ResponseInformation");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 28:
						names.Add("ServerReference");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 31:
						names.Add("ReasonString");
						values.Add(StringHelper.rO(ReadBinary(input)));
						break;
					case 33:
						names.Add("ReceiveMaximum");
						// Receive Maximum is masked to read as an unsigned 16-bit value.
						values.AddInt(input.ReadInt16() & 0xFFFF);
						break;
					case 34:
						// Property 34 is named TopicAliasMaximum here but ClientTopicAliasMax when
						// written, which is why the CONNACK handler adds the second name.
						names.Add("TopicAliasMaximum");
						values.AddInt(input.ReadInt16());
						break;
					case 35:
						names.Add("TopicAlias");
						values.AddInt(input.ReadInt16());
						break;
					case 36:
						names.Add("MaximumQoS");
						values.AddInt(input.ReadByte());
						break;
					case 37:
						names.Add("RetainAvailable");
						values.Add(input.ReadByte() == 1 ? "True" : "False");
						break;
					case 38:
					{
						names.Add("UserProperty");
						string key = StringHelper.rO(ReadBinary(input));
						string value = StringHelper.rO(ReadBinary(input));
						values.Add(key + ":" + value);
						break;
					}
					case 39:
						names.Add("MaximumPacketSize");
						values.AddInt(input.ReadInt32());
						break;
					case 40:
						names.Add("WildcardSubscriptionAvailable");
						values.Add(input.ReadByte() == 1 ? "True" : "False");
						break;
					case 41:
						names.Add("SubscriptionIdentifierAvailable");
						values.Add(input.ReadByte() == 1 ? "True" : "False");
						break;
					case 42:
						names.Add("SharedSubscriptionAvailable");
						values.Add(input.ReadByte() == 1 ? "True" : "False");
						break;
				}
			}
		}

		/// <summary>
		/// Writes each name and value pair with IEdiWriter and returns the text; FindProperty-style
		/// lookups are not involved.
		/// </summary>
		private static string FormatProperties(StringList names, StringList values)
		{
			IEdiWriter writer = new IEdiWriter(null, new object());
			writer.Wb();
			for (int i = 0; i < names.Count(); i++)
			{
				writer.T(names.GetItem(i), values.GetItem(i), 2);
			}
			writer.WS();
			return writer.q();
		}

		private static void ParseProperties(string json, StringList names, StringList values)
		{
			// Both lists are cleared first, so empty input leaves no properties at all.
			names.Clear();
			values.Clear();
			if (StringHelper.yC(json))
			{
				return;
			}

			IEdiWriter reader = new IEdiWriter(null, new object());
			reader.p(1);
			reader.U(true);
			reader.A(json);
			reader.WM();
			reader.H("/json");
			ItemList nodes = reader.x();
			for (int i = 0; i < nodes.Count; i++)
			{
				JsonNode2 node = (JsonNode2)nodes[i];
				names.Add(node.T());
				values.Add(node.le());
			}
		}

		/// <summary>
		/// Joins the current UtcNowMillis value with this object's hash code to form the id.
		/// </summary>
		private string GenerateClientId()
		{
			return Convert.ToString(IoUtil.UtcNowMillis(), CultureInfo.InvariantCulture) + GetHashCode();
		}

		/// <summary>
		/// Linear search for the first packet with the given id; returns -1 when there is none.
		/// </summary>
		private int FindPacket(ItemList packets, int packetId)
		{
			for (int i = 0; i < packets.Count; i++)
			{
				MqttPacket packet = (MqttPacket)packets[i];
				if (packet.GetPacketId() == packetId)
				{
					return i;
				}
			}
			return -1;
		}

		private void ValidateQos(int qos)
		{
			if (qos > 2 || qos < 0)
			{
				throw new ArchiveException(505, "Invalid QoS; must be 0, 1, or 2.");
			}
		}

		private void CheckServerLimits(MqttPacket packet)
		{
			int index = connAckPropNames.IndexOf("ReceiveMaximum");
			// Raises an error when the number of unacknowledged publishes is above the Receive
			// Maximum the server sent in CONNACK.
			if (index >= 0 && connAckPropValues.GetInt(index) < outgoingMessages.Count)
			{
				throw new ArchiveException(500, "The number of QoS 1 and QoS 2 unacked publications exceeds Server's Receive Maximum limitation");
			}

			index = connAckPropNames.IndexOf("MaximumQoS");
			// A PUBLISH whose QoS is above the server's MaximumQoS, or any packet whose encoded
			// size is above MaximumPacketSize, is refused before it is written.
			if (packet.GetPacketType() == 3 && index > 0 && packet.GetQos() > connAckPropValues.GetInt(index))
			{
				throw new ArchiveException(500, "The QoS level of the current publications exceeds Server's Maximin QoS limitation");
			}

			index = connAckPropNames.IndexOf("MaximumPacketSize");
			if (index > 0 && connAckPropValues.GetInt(index) < packet.Encode().Length)
			{
				throw new ArchiveException(500, "The size of the current packet Server's Maximin Packet Size limitation");
			}
		}

		/// <summary>
		/// Checks an incoming packet against the limits this client sent in its own CONNECT
		/// properties, counting incomingMessages and the packet's encoded size.
		/// </summary>
		private void CheckClientLimits(MqttPacket packet)
		{
			int index = connectPropNames.IndexOf("ReceiveMaximum");
			if (index >= 0 && connectPropValues.GetInt(index) < incomingMessages.Count)
			{
				throw new ArchiveException(500, "The number of QoS 1 and QoS 2 unacked publications exceeds Client's Receive Maximum limitation");
			}

			index = connectPropNames.IndexOf("MaximumPacketSize");
			if (index >= 0 && connectPropValues.GetInt(index) < packet.Encode().Length)
			{
				throw new ArchiveException(500, "The size of the current packet Client's Maximin Packet Size limitation");
			}
		}

		/// <summary>
		/// Text for the version 4 CONNACK return codes 1 to 5; any other value gives a generic
		/// message.
		/// </summary>
		private string GetLegacyReturnCodeText(int code)
		{
			switch (code)
			{
				case 2: return "The Client identifier is correct UTF-8 but not allowed by the Server";
				case 1: return "The Server does not support the level of the MQTT protocol requested by the Client";
				case 3: return "The Network Connection has been made but the MQTT service is unavailable";
				case 4: return "The data in the user name or password is malformed";
				case 5: return "The Client is not authorized to connect";
				default: return "Unknown connection return code";
			}
		}

		/// <summary>
		/// Version 5 CONNACK reason codes; an unlisted code is shown in decimal inside the
		/// parentheses.
		/// </summary>
		public static string GetConnectReasonText(int code)
		{
			switch (code)
			{
				case 128: return "(0x80)The Server does not wish to reveal the reason for the failure, or none of the other Reason Codes apply.";
				case 129: return "(0x81)Data within the CONNECT packet could not be correctly parsed.";
				case 130: return "(0x82)Data in the CONNECT packet does not conform to this specification.";
				case 131: return "(0x83)The CONNECT is valid but is not accepted by this Server.";
				case 132: return "(0x84)The Server does not support the version of the MQTT protocol requested by the Client.";
				case 133: return "(0x85)The Client Identifier is a valid string but is not allowed by the Server.";
				case 134: return "(0x86)The Server does not accept the User Name or Password specified by the Client.";
				case 135: return "(0x87)The Client is not authorized to connect.";
				case 136: return "(0x88)The MQTT Server is not available.";
				case 137: return "(0x89)The Server is busy. Try again later.";
				case 138: return "(0x8A)This Client has been banned by administrative action. Contact the server administrator.";
				case 140: return "(0x8C)The authentication method is not supported or does not match the authentication method currently in use.";
				case 144: return "(0x90)The Will Topic Name is not malformed, but is not accepted by this Server.";
				case 149: return "(0x95)The CONNECT packet exceeded the maximum permissible size.";
				case 151: return "(0x97)An implementation or administrative imposed limit has been exceeded.";
				case 153: return "(0x99)The Will Payload does not match the specified Payload Format Indicator.";
				case 154: return "(0x9A)The Server does not support retained messages, and Will Retain was set to 1.";
				case 155: return "(0x9B)The Server does not support the QoS set in Will QoS.";
				case 156: return "(0x9C)The Client should temporarily use another server.";
				case 157: return "(0x9D)The Client should permanently use another server.";
				case 159: return "(0x9F)The connection rate limit has been exceeded.";
				default: return "(" + code + ")Unknown reason code.";
			}
		}

		public static string GetDisconnectReasonText(int code)
		{
			switch (code)
			{
				case 128: return "(0x80)The Connection is closed but the sender either does not wish to reveal the reason, or none of the other Reason Codes apply.";
				case 129: return "(0x81)The received packet does not conform to this specification.";
				case 130: return "(0x82)An unexpected or out of order packet was received.";
				case 131: return "(0x83)The packet received is valid but cannot be processed by this implementation.";
				case 135: return "(0x87)The request is not authorized.";
				case 137: return "(0x89)The Server is busy and cannot continue processing requests from this Client.";
				case 139: return "(0x8B)The Server is shutting down.";
				case 141: return "(0x8D)The Connection is closed because no packet has been received for 1.5 times the Keepalive time.";
				case 142: return "(0x8E)Another Connection using the same ClientID has connected causing this Connection to be closed.";
				case 143: return "(0x8F)The Topic Filter is correctly formed, but is not accepted by this Sever.";
				case 144: return "(0x90)The Topic Name is correctly formed, but is not accepted by Server.";
				case 147: return "(0x93)The Server has received more than Receive Maximum publication for which it has not sent PUBACK or PUBCOMP.";
				case 148: return "(0x94)The Server has received a PUBLISH packet containing a Topic Alias which is greater than the Maximum Topic Alias it sent in the CONNECT or CONNACK packet.";
				case 149: return "(0x95)The packet size is greater than Maximum Packet Size for Server.";
				case 150: return "(0x96)The received data rate is too high.";
				case 151: return "(0x97)An implementation or administrative imposed limit has been exceeded.";
				case 152: return "(0x98)The Connection is closed due to an administrative action.";
				case 153: return "(0x99)The payload format does not match the one specified by the Payload Format Indicator.";
				case 154: return "(0x9A)The Server has does not support retained messages.";
				case 155: return "(0x9B)The Server has does not support retained messages.";
				case 156: return "(0x9C)The Client should temporarily change its Server.";
				case 157: return "(0x9D)The Server is moved and the Client should permanently change its server location.";
				case 158: return "(0x9E)The Server does not support Shared Subscriptions.";
				case 159: return "(0x9F)This connection is closed because the connection rate is too high.";
				case 160: return "(0xA0)The maximum connection time authorized for this connection has been exceeded.";
				case 161: return "(0xA1)The Server does not support Subscription Identifiers; the subscription is not accepted.";
				case 162: return "(0xA2)The Server does not support Wildcard Subscriptions; the subscription is not accepted.";
				default: return "(" + code + ")Unknown disconnect reason code.";
			}
		}

		/// <summary>
		/// Shared by PUBACK, PUBREC, PUBCOMP and PUBREL handling; code 16 is informational and the
		/// others are failures.
		/// </summary>
		public static string GetAckReasonText(int code)
		{
			switch (code)
			{
				case 16: return "(0x10)No matching subscribers.";
				case 128: return "(0x80)Unspecified error.";
				case 131: return "(0x83)Implementation specific error.";
				case 135: return "(0x87)Not authorized.";
				case 144: return "(0x90)Topic Name invalid.";
				case 145: return "(0x91)Packet Identifier in use.";
				case 146: return "(0x92)Packet Identifier not found.";
				case 151: return "(0x97)Quota exceeded.";
				case 153: return "(0x99)Payload format invalid.";
				default: return "(" + code + ")Unknown reason code.";
			}
		}

		private string GetSubscribeReasonText(int code)
		{
			switch (code)
			{
				case 0: return "(0x00)Granted QoS 0.";
				case 1: return "(0x01)Granted QoS 1.";
				case 2: return "(0x02)Granted QoS 2.";
				case 17: return "(0x11)(0x11)No subscription existed.";
				case 128: return "(0x80)Unspecified error.";
				case 131: return "(0x83)Implementation specific error.";
				case 135: return "(0x87)Not authorized.";
				case 143: return "(0x8F)Topic Filter invalid.";
				case 145: return "(0x91)Packet Identifier in use.";
				case 151: return "(0x97)Quota exceeded.";
				case 158: return "(0x9E)Shared Subscriptions not supported.";
				case 161: return "(0xA1)Subscription Identifiers not supported.";
				case 162: return "(0xA2)Wildcard Subscriptions not supported.";
				default: return "(" + code + ")Unknown reason code.";
			}
		}

		/// <summary>
		/// Returns the position of the first name matching through sj, or -1 when none matches.
		/// </summary>
		private int FindProperty(StringList names, string name)
		{
			for (int i = 0; i < names.Count(); i++)
			{
				if (StringHelper.sj(names.GetItem(i), name))
				{
					return i;
				}
			}
			return -1;
		}

		private void SetProperty(StringList names, StringList values, string name, string value)
		{
			int index = FindProperty(names, name);
			// A missing name is appended together with its value; a present one has its value
			// written at the same index through InsertAt.
			if (index < 0)
			{
				names.Add(name);
				values.Add(value);
			}
			else
			{
				values.InsertAt(index, value);
			}
		}

		/// <summary>
		/// This and the helpers below send each transport operation to the adapter when
		/// useWebSocket is true, and to the inherited channel otherwise.
		/// </summary>
		private void DoEvents(int timeout)
		{
			if (useWebSocket)
			{
				webSocket.cO(timeout);
			}
			else
			{
				base.RunMaintenance(timeout);
			}
		}

		private bool TransportConnected()
		{
			return useWebSocket ? webSocket.IsConnected() : base.IsConnected();
		}

		private bool IsTransportReady()
		{
			return useWebSocket ? webSocket.SD() : base.HasPendingWrites();
		}

		private void ShutdownTransport(bool first, bool second)
		{
			if (useWebSocket)
			{
				webSocket.yZ(first, second);
			}
			else
			{
				base.yZ(first, second);
			}
		}

		private int BytesSent()
		{
			return useWebSocket ? webSocket.GetBytesSent() : base.Se();
		}

		private void OpenTransport(bool open)
		{
			if (useWebSocket)
			{
				// When opening, the adapter gets its host, URI, port (when Nz() is positive) and
				// other channel settings before RunConnection; closing calls ReceiveQuietly.
				if (open)
				{
					webSocket.fb(GetHostName());
					webSocket.fe(fZ());
					webSocket.pq(GetServerUri());
					if (Nz() > 0)
					{
						webSocket.pH(Nz());
					}
					webSocket.vj(Ns());
					webSocket.cc(fi());
					webSocket.vM(mE());
					webSocket.cL(fw());
					webSocket.vI(NW());
					webSocket.RunConnection(true);
				}
				else
				{
					webSocket.ReceiveQuietly();
				}
			}
			else
			{
				if (open)
				{
					// The plain channel is given the server URI only when opening, then fR(open)
					// opens or closes it.
					base.fD(GetServerUri());
				}
				base.fR(open);
			}
		}

		private void TransportSend(byte[] data)
		{
			if (useWebSocket)
			{
				webSocket.vw(data);
			}
			else
			{
				vw(data);
			}
		}

		private void HandleError(Exception error)
		{
			if (useWebSocket)
			{
				webSocket.ct(error);
			}
			else
			{
				base.ct(error);
			}
		}

		private void PrepareTransport()
		{
			if (useWebSocket)
			{
				webSocket.fQ();
			}
			else
			{
				base.fQ();
			}
		}

		private void LogPacket(MqttPacket packet, bool outgoing)
		{
			// Packet dumps are built only when fR() is at least 3.
			if (fR() < 3)
			{
				return;
			}

			TextBuilder text = new TextBuilder();
			byte[] data = packet.Encode();
			// The packet type is the high nibble of the first encoded byte; for example, 0x30
			// gives type 3.
			int type = data[0] >> 4 & 0xF;
			text.A("[MQTT] %s packet type (%d) %s.\r\n", new object[] { outgoing ? "Outgoing" : "Incoming", type, MqttPacket.GetPacketTypeName(type) });
			text.ps(data);
			OnLog(3, text.E(), "Packet");
		}

		private void LogInfo(string message)
		{
			Log(1, message, "Info");
		}

		private void LogDetail(string message, string type)
		{
			Log(2, message, type);
		}

		private void LogVerbose(string message, string type)
		{
			Log(3, message, type);
		}

		/// <summary>
		/// A message reaches OnLog only when its level (1 info, 2 detail, 3 verbose) is at most
		/// fR().
		/// </summary>
		private void Log(int level, string message, string type)
		{
			if (level <= fR())
			{
				OnLog(level, message, type);
			}
		}
	}
}
