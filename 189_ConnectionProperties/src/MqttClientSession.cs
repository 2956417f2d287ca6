using System;
using System.Globalization;

namespace ConnectionProperties {
	/// <summary>
	/// Sending, packet handling and maintenance take lock(this.dxr) before they change the queues,
	/// the buffers or connectionState.
	/// </summary>
	internal sealed class MqttClientSession:FtpStateBase {
		/// <summary>
		/// Receives incoming bytes in ProcessReceivedBytes, and MqttPacket.ParsePacket takes
		/// packets from it; ResetConnectionState calls y() on it.
		/// </summary>
		private ByteBuffer2 receiveBuffer=new ByteBuffer2();
		/// <summary>
		/// Holds the unsent tail of a packet that the transport only partly accepted (code 135).
		/// SendPacket and FlushPendingBytes refill it, and every new send flushes it first so
		/// packets keep their order on the wire.
		/// </summary>
		private ByteBuffer2 pendingSendBuffer=new ByteBuffer2();
		/// <summary>
		/// Unacknowledged QoS 1 and 2 PUBLISH packets waiting for PUBACK, PUBREC or PUBCOMP,
		/// matched by packet id in HandlePacket; they are resent after a connect and, outside MQTT
		/// 5, when RepublishInterval expires.
		/// </summary>
		private NodeList outgoingMessages=new NodeList();
		/// <summary>
		/// Received QoS 1 and 2 PUBLISH packets still in their handshake; QoS 1 entries leave right
		/// after the PUBACK, QoS 2 entries stay until PUBREL arrives.
		/// </summary>
		private NodeList incomingMessages=new NodeList();
		/// <summary>
		/// SUBSCRIBE and UNSUBSCRIBE packets waiting for a SUBACK or UNSUBACK with the same packet
		/// id.
		/// </summary>
		private NodeList subUnsubPackets=new NodeList();
		private NodeList reservedPackets=new NodeList();
		/// <summary>
		/// The last received PUBLISH, read by the IncomingUserProp* settings; it starts as an empty
		/// message so those reads have an object before any message arrives.
		/// </summary>
		private MqttPublishPacket lastIncomingMessage=new MqttPublishPacket(false,0,false,"",0,EmptyBytes.f);
		/// <summary>
		/// Carries the user properties edited through the OutgoingUserProp* settings.
		/// </summary>
		private MqttPublishPacket outgoingMessage=new MqttPublishPacket(false,0,false,"",0,EmptyBytes.f);
		private int packetCounter=1;
		/// <summary>
		/// 0 before connecting, 1 after CONNECT is sent and before an accepting CONNACK, 2 once
		/// CONNACK succeeds; IsSessionConnected also requires the transport to be up.
		/// </summary>
		private int connectionState=0;
		/// <summary>
		/// 0 normally, 1 after a send would block with bytes left over, 2 once OnSendBufferDrained
		/// sees pending bytes in state 1; RunMaintenance flushes in state 2 and goes back to 0 on
		/// success.
		/// </summary>
		private int sendBlockState=0;
		private bool retain=false;
		private bool duplicate=false;
		private bool sessionPresent=false;
		private string topicDelimiter=",";
		private string topicQoSArray="";
		private long lastReceiveTime=0L;
		private long lastSendTime=0L;
		/// <summary>
		/// Reading of the first unanswered PINGREQ, 0 when none is outstanding; a PINGRESP clears
		/// it.
		/// </summary>
		private long pingSentTime=0L;
		private bool autoReconnect=false;
		/// <summary>
		/// Set only after a successful connect; it is cleared by ConnectToBroker, SendDisconnect,
		/// Reconnect and ResetConnectionState. RunMaintenance auto-reconnects only while it is set,
		/// so transport errors before the first successful connect are rethrown.
		/// </summary>
		private bool wasConnected=false;
		private string sessionStateFile="";
		private int republishInterval=60;
		/// <summary>
		/// Id of the last QoS 1 or 2 publish sent through PerformAction, or -1 after a QoS 0
		/// publish; the OutgoingPacketId setting exposes it for reading only.
		/// </summary>
		private int outgoingPacketId=-1;
		private string clientId="";
		private string userName="";
		private string password="";
		private string willTopic="";
		private string willMessage="";
		/// <summary>
		/// CONNECT flag byte: bit value 2 is clean session, 24 holds Will QoS shifted left by 3,
		/// and 32 is Will Retain. The default of 2 starts with a clean session.
		/// </summary>
		private int connectFlags=2;
		private int keepAliveInterval=0;
		/// <summary>
		/// Protocol level written into CONNECT; a value of 5 turns on MQTT 5 properties, reason
		/// codes and limit checks throughout.
		/// </summary>
		private int protocolVersion=4;
		private MqttTransportAdapter webSocket=null;
		/// <summary>
		/// Set by SetBrokerUri; every transport helper at the end of the class branches on it
		/// between webSocket and the base class.
		/// </summary>
		private bool useWebSocket=false;
		private string connectionHost="";
		private string brokerUri="";
		private StringList connectPropNames=new StringList();
		private StringList connectPropValues=new StringList();
		private StringList willPropNames=new StringList();
		private StringList willPropValues=new StringList();
		/// <summary>
		/// Each names list pairs with its values list by index. The CONNACK pair receives the
		/// server's properties and feeds CheckServerLimits.
		/// </summary>
		private StringList connAckPropNames=new StringList();
		private StringList connAckPropValues=new StringList();
		private StringList disconnectPropNames=new StringList();
		private StringList disconnectPropValues=new StringList();
		private StringList outgoingPropNames=new StringList();
		private StringList outgoingPropValues=new StringList();
		private int disconnectReasonCode=0;
		private int subscriptionIdentifier=0;
		private string topicRAPArray="";
		private string topicNLArray="";
		private string topicRHArray="";
		private IMqttCallbacks callbacks=null;
		/// <summary>
		/// Holds events raised while CollectionUtil.u() differs from dxu; RunMaintenance executes
		/// it when they match.
		/// </summary>
		private PendingOperation pendingOperation=null;
		/// <summary>
		/// Callbacks are wired only when owner implements IMqttCallbacks; otherwise the On* methods
		/// raise nothing. The constructor then applies "UTF-8" through y and 1883 through Uo, the
		/// same values ResetClientState restores.
		/// </summary>
		public MqttClientSession(object owner,object context):base(owner,context) {
			if(owner is IMqttCallbacks) {
				callbacks=(IMqttCallbacks)owner;
			}
			pendingOperation=new PendingOperation(this);
			webSocket=new MqttTransportAdapter(this);
			((EmptyBytes)this).y("UTF-8");
			this.Uo(1883);
		}
		/// <summary>
		/// True only when CONNACK has moved connectionState to 2 and the chosen transport still
		/// reports a connection; a transport drop alone makes it false even before the state is
		/// reset.
		/// </summary>
		public override bool IsSessionConnected() {
			return this.connectionState==2&&this.IsTransportConnected();
		}
		/// <summary>
		/// The flag selects the direction. True connects with the stored broker URI and hP(); false
		/// sends DISCONNECT only if a session is up, so calling it while disconnected does nothing.
		/// </summary>
		public void CloseConnection(bool connect) {
			if(connect) {
				this.ConnectToBroker(this.GetBrokerUri(),this.hP());
			}else if(this.IsSessionConnected()) {
				this.SendDisconnect();
			}
		}
		public string GetConnectionHost() {
			return this.connectionHost;
		}
		public void SetBrokerUri(string uri) {
			this.useWebSocket=uri.ToLower(CultureInfo.InvariantCulture).StartsWith("ws://",StringComparison.Ordinal)||uri.ToLower(CultureInfo.InvariantCulture).StartsWith("wss://",StringComparison.Ordinal);
			this.brokerUri=uri;
		}
		public string GetBrokerUri() {
			return this.brokerUri;
		}
		public override int GetKeepAliveInterval() {
			return this.keepAliveInterval;
		}
		/// <summary>
		/// Refused with code 212 whenever connectionState is not 0, which includes the time between
		/// sending CONNECT and receiving CONNACK; the Will setters below follow the same rule.
		/// </summary>
		public override void SetKeepAliveInterval(int interval) {
			if(this.connectionState!=0) {
				throw new EdiException(212,"Cannot change KeepAliveInterval when already connected.");
			}
			this.keepAliveInterval=interval;
		}
		/// <summary>
		/// Reads bit value 2. Outside MQTT 5, CreateConnectPacket needs this bit when no ClientId
		/// is given.
		/// </summary>
		public bool HasCleanSession() {
			return (this.connectFlags&2)!=0;
		}
		public bool HasWillRetain() {
			return (this.connectFlags&32)!=0;
		}
		/// <summary>
		/// -33 has every bit set except 32, so clearing Will Retain leaves the clean-session and
		/// Will QoS bits untouched.
		/// </summary>
		public void SetWillRetain(bool willRetain) {
			if(this.connectionState!=0) {
				throw new EdiException(212,"You cannot change WillRetain when already connected.");
			}
			if(willRetain) {
				this.connectFlags|=32;
			}else {
				this.connectFlags&=-33;
			}
		}
		/// <summary>
		/// Masks with 24 and shifts right by 3. For example, connectFlags 18 (clean session plus
		/// 16) gives 18&amp;24 = 16, and 16&gt;&gt;3 = QoS 2.
		/// </summary>
		public int GetWillQoS() {
			return (this.connectFlags&24)>>3;
		}
		/// <summary>
		/// ValidateQoS rejects values outside 0 to 2 before any bit changes. Then -25 clears both
		/// QoS bits before the new value is shifted in, so changing from 2 to 1 gives 8 rather than
		/// 24.
		/// </summary>
		public void SetWillQoS(int qos) {
			if(this.connectionState!=0) {
				throw new EdiException(212,"You cannot change WillQoS when already connected.");
			}
			this.ValidateQoS(qos);
			this.connectFlags&=-25;
			if(qos>0) {
				this.connectFlags|=qos<<3;
			}
		}
		/// <summary>
		/// Needs a writable transport and an empty pendingSendBuffer, because leftover bytes must
		/// go out before any new packet.
		/// </summary>
		public override bool CanSendImmediately() {
			return this.CanTransportSend()&&this.pendingSendBuffer.V()==0;
		}
		public bool IsVersion5() {
			return this.protocolVersion==5;
		}
		/// <summary>
		/// Handles one named setting. In each branch, when request.l() holds, the current value is
		/// returned as text; otherwise a value is taken from the request and stored, and control
		/// reaches the final empty-string return. Names tested together with request.l() fall
		/// through to the later branches when written. Unmatched names go to webSocket.ApplySetting
		/// when the WebSocket transport is selected, and to the base class otherwise.
		/// </summary>
		protected internal override string ReadPropertyText(ChannelRequest request) {
			StringList names;
			StringList values;
			int index;
			if(request.u("ProtocolVersion")) {
				if(request.l()) {
					return this.protocolVersion.ToString();
				}
			}else if(request.u("WillQoS")) {
				if(request.l()) {
					return this.GetWillQoS().ToString();
				}
				this.SetWillQoS(request.a());
			}else if(request.u("WillRetain")) {
				if(request.l()) {
					return this.HasWillRetain().ToString();
				}
				this.SetWillRetain(request.G());
			}else if(request.u("Retain")) {
				if(request.l()) {
					return this.retain.ToString();
				}
				this.retain=request.G();
			}else if(request.u("Duplicate")) {
				if(request.l()) {
					return this.duplicate.ToString();
				}
				this.duplicate=request.G();
			}else if(request.u("SessionPresent")) {
				// SessionPresent is reported only while a session is up; otherwise the empty
				// string at the end is returned.
				if(request.l()&&this.IsSessionConnected()) {
					return this.sessionPresent.ToString();
				}
			}else if(request.u("TopicDelimiter")) {
				if(request.l()) {
					return this.topicDelimiter??"";
				}
				this.topicDelimiter=request.t();
			}else if(request.u("TopicQoSArray")) {
				if(request.l()) {
					return this.topicQoSArray??"";
				}
				this.topicQoSArray=request.t();
			}else if(request.u("LogLevel")) {
				if(request.l()) {
					return this.EI().ToString();
				}
				this.Th(request.a());
			}else if(request.u("AutoReconnect")) {
				if(request.l()) {
					return this.autoReconnect.ToString();
				}
				this.autoReconnect=request.G();
			}else if(request.u("SessionStateFile")) {
				if(request.l()) {
					return this.sessionStateFile??"";
				}
				this.sessionStateFile=request.t();
			}else if(request.u("RepublishInterval")) {
				if(request.l()) {
					return this.republishInterval.ToString();
				}
				// Negative input is clamped to 0, and RunMaintenance treats 0 as turning periodic
				// republishing off.
				this.republishInterval=request.a();
				if(this.republishInterval<0) {
					this.republishInterval=0;
				}
			}else if(request.u("SendCustomPacket")) {
				// Write-only. The request text is turned into bytes by StringUtil.kC and sent as a
				// raw MqttPacket through SendPacket, so it goes through the pending-buffer flush
				// and the MQTT 5 limit checks like any other packet.
				if(!request.l()) {
					byte[] data=StringUtil.kC(request.i());
					MqttPacket packet=new MqttPacket(data);
					this.SendPacket(packet);
				}
			}else if(request.u("OutgoingPacketId")&&request.l()) {
				return this.outgoingPacketId.ToString();
			}else if(request.u("ConnectProperties")) {
				if(request.l()) {
					// Writing replaces the whole list, because ParsePropertiesJson clears the
					// names and values before adding the parsed entries.
					return PropertiesToJson(this.connectPropNames,this.connectPropValues);
				}
				ParsePropertiesJson(request.t(),this.connectPropNames,this.connectPropValues);
			}else if(request.u("ConnAckProperties")&&request.l()) {
				return PropertiesToJson(this.connAckPropNames,this.connAckPropValues);
			}else if(request.u("DisconnectProperties")) {
				if(request.l()) {
					return PropertiesToJson(this.disconnectPropNames,this.disconnectPropValues);
				}
				ParsePropertiesJson(request.t(),this.disconnectPropNames,this.disconnectPropValues);
			}else if(request.u("DisconnectReasonCode")) {
				if(request.l()) {
					return this.disconnectReasonCode.ToString();
				}
				this.disconnectReasonCode=request.a();
			}else if(request.u("WillProperties")) {
				if(request.l()) {
					return PropertiesToJson(this.willPropNames,this.willPropValues);
				}
				ParsePropertiesJson(request.t(),this.willPropNames,this.willPropValues);
			}else if(request.u("SubscriptionIdentifier")) {
				if(request.l()) {
					return this.subscriptionIdentifier.ToString();
				}
				this.subscriptionIdentifier=request.a();
			}else if(request.u("TopicNLArray")) {
				if(request.l()) {
					return this.topicNLArray;
				}
				this.topicNLArray=request.t();
			}else if(request.u("TopicRAPArray")) {
				if(request.l()) {
					return this.topicRAPArray;
				}
				this.topicRAPArray=request.t();
			}else if(request.u("TopicRHArray")) {
				if(request.l()) {
					return this.topicRHArray;
				}
				this.topicRHArray=request.t();
			}else if(request.u("OutgoingMessageProperties")) {
				if(request.l()) {
					return PropertiesToJson(this.outgoingPropNames,this.outgoingPropValues);
				}
				ParsePropertiesJson(request.t(),this.outgoingPropNames,this.outgoingPropValues);
			}else if(request.u("ClientTopicAliasMax")) {
				if(request.l()) {
					// Single properties like this one are stored as entries in the shared property
					// lists, so they also appear in the matching JSON setting and are written by
					// WriteProperties; a missing entry reads as "0".
					index=this.IndexOfProperty(this.connectPropNames,"ClientTopicAliasMax");
					return index>=0?this.connectPropValues.X(index):"0";
				}
				this.SetProperty(this.connectPropNames,this.connectPropValues,"ClientTopicAliasMax",request.a().ToString());
			}else if(request.u("ServerTopicAliasMax")) {
				if(request.l()) {
					// The entry is found under this name because the CONNACK handler renames the
					// TopicAliasMaximum entry it reads from the server.
					index=this.IndexOfProperty(this.connAckPropNames,"ServerTopicAliasMax");
					return index>=0?this.connAckPropValues.X(index):"0";
				}
				this.SetProperty(this.connAckPropNames,this.connAckPropValues,"ServerTopicAliasMax",request.a().ToString());
			}else if(request.u("ResponseTopic")) {
				if(request.l()) {
					index=this.IndexOfProperty(this.outgoingPropNames,"ResponseTopic");
					return index>=0?this.outgoingPropValues.X(index):"";
				}
				this.SetProperty(this.outgoingPropNames,this.outgoingPropValues,"ResponseTopic",request.t());
			}else if(request.u("SessionExpInterval")) {
				if(request.l()) {
					// Unlike the alias settings, a missing SessionExpInterval reads as empty text
					// rather than "0".
					index=this.IndexOfProperty(this.connectPropNames,"SessionExpInterval");
					return index>=0?this.connectPropValues.X(index):"";
				}
				this.SetProperty(this.connectPropNames,this.connectPropValues,"SessionExpInterval",request.a().ToString());
			}else if(request.u("TopicAlias")) {
				if(request.l()) {
					index=this.IndexOfProperty(this.outgoingPropNames,"TopicAlias");
					return index>=0?this.outgoingPropValues.X(index):"0";
				}
				this.SetProperty(this.outgoingPropNames,this.outgoingPropValues,"TopicAlias",request.a().ToString());
			}else if(request.u("OutgoingUserPropCount")) {
				// User properties live inside outgoingMessage, so each access copies them into
				// fresh lists; a write edits the copies and stores them back with
				// AddUserProperties. For the count, request.a() is applied to both lists through Q
				// so names and values stay the same length.
				names=new StringList();
				values=new StringList();
				this.outgoingMessage.ReadUserProperties(names,values);
				if(request.l()) {
					return names.w().ToString();
				}
				names.Q(request.a());
				values.Q(request.a());
				this.outgoingMessage.AddUserProperties(names,values);
			}else if(request.u("OutgoingUserPropName")) {
				names=new StringList();
				values=new StringList();
				this.outgoingMessage.ReadUserProperties(names,values);
				if(request.l()) {
					return names.X(request.H());
				}
				// Only the name at index request.H() changes; the values list is written back
				// unchanged beside it.
				names.j(request.H(),request.t());
				this.outgoingMessage.AddUserProperties(names,values);
			}else if(request.u("OutgoingUserPropValue")) {
				names=new StringList();
				values=new StringList();
				this.outgoingMessage.ReadUserProperties(names,values);
				if(request.l()) {
					return values.X(request.H());
				}
				values.j(request.H(),request.t());
				this.outgoingMessage.AddUserProperties(names,values);
			}else if(request.u("IncomingUserPropCount")&&request.l()) {
				// Read-only views of lastIncomingMessage; before any PUBLISH arrives they read
				// from the initial empty message.
				names=new StringList();
				values=new StringList();
				this.lastIncomingMessage.ReadUserProperties(names,values);
				return names.w().ToString();
			}else if(request.u("IncomingUserPropName")&&request.l()) {
				names=new StringList();
				values=new StringList();
				this.lastIncomingMessage.ReadUserProperties(names,values);
				return names.X(request.H());
			}else if(request.u("IncomingUserPropValue")&&request.l()) {
				names=new StringList();
				values=new StringList();
				this.lastIncomingMessage.ReadUserProperties(names,values);
				return values.X(request.H());
			}else if(request.u("FirewallTunnelDigestAuthURI")) {
				return base.ReadPropertyText(request);
			}else if(this.useWebSocket) {
				return this.webSocket.ApplySetting(request);
			}else {
				return base.ReadPropertyText(request);
			}
			// Writes, and reads whose condition was not met, end here with an empty string.
			return "";
		}
		/// <summary>
		/// Restores the settings below to their field-initializer values and clears the packet
		/// queues and property lists. It replaces webSocket with a fresh adapter so no adapter
		/// settings carry over, then ResetConnectionState clears the per-connection state.
		/// </summary>
		public override void ResetClientState() {
			base.ResetClientState();
			this.connectFlags=2;
			this.keepAliveInterval=0;
			this.protocolVersion=4;
			this.clientId="";
			this.userName="";
			this.password="";
			this.willTopic="";
			this.willMessage="";
			this.packetCounter=1;
			this.retain=false;
			this.duplicate=false;
			this.topicDelimiter=",";
			this.topicQoSArray="";
			this.outgoingMessages.Clear();
			this.incomingMessages.Clear();
			this.subUnsubPackets.Clear();
			this.reservedPackets.Clear();
			this.autoReconnect=false;
			this.sessionStateFile="";
			this.useWebSocket=false;
			this.webSocket=new MqttTransportAdapter(this);
			this.republishInterval=60;
			this.connectionHost="";
			this.brokerUri="";
			((EmptyBytes)this).y("UTF-8");
			this.outgoingPacketId=-1;
			this.Uo(1883);
			this.connectPropNames.m();
			this.connectPropValues.m();
			this.willPropNames.m();
			this.willPropValues.m();
			this.connAckPropNames.m();
			this.connAckPropValues.m();
			this.disconnectPropNames.m();
			this.disconnectPropValues.m();
			this.outgoingPropNames.m();
			this.outgoingPropValues.m();
			this.disconnectReasonCode=0;
			this.subscriptionIdentifier=0;
			this.topicRAPArray="";
			this.topicNLArray="";
			this.topicRHArray="";
			this.ResetConnectionState();
		}
		/// <summary>
		/// Clears only what belongs to one live connection: buffers, timestamps, send-block state,
		/// session flag and connectionState. Queued packets stay, so ResendOutgoingMessages can
		/// resend unacknowledged publishes after the next connect. OnDisconnected calls this before
		/// it notifies callbacks.
		/// </summary>
		private void ResetConnectionState() {
			this.sessionPresent=false;
			this.connectionState=0;
			this.receiveBuffer.y();
			this.lastReceiveTime=0L;
			this.lastSendTime=0L;
			this.pingSentTime=0L;
			this.wasConnected=false;
			this.pendingSendBuffer.y();
			this.sendBlockState=0;
		}
		/// <summary>
		/// Tries an orderly DISCONNECT first and ignores any EdiException from it, so EW() still
		/// runs under the lock when the session is already broken.
		/// </summary>
		public override void DisconnectClient() {
			lock(this.dxr) {
				try {
					this.CloseConnection(false);
				}catch(EdiException) {
				}
				this.EW();
			}
		}
		public override void ReconnectToBroker() {
			this.ConnectToBroker(this.GetBrokerUri(),this.hP());
		}
		/// <summary>
		/// Clears wasConnected first, so until this connect succeeds, transport errors in
		/// RunMaintenance are rethrown instead of starting auto-reconnect.
		/// </summary>
		public override void ConnectToBroker(string uri,int port) {
			this.wasConnected=false;
			this.SetBrokerUri(uri);
			this.Uo(port);
			this.PerformAction(0,this.CreateConnectPacket());
		}
		/// <summary>
		/// Clearing wasConnected keeps auto-reconnect from undoing a requested disconnect; action 4
		/// sends DISCONNECT only when a session is up.
		/// </summary>
		public override void SendDisconnect() {
			this.wasConnected=false;
			this.PerformAction(4,this.CreateDisconnectPacket());
		}
		/// <summary>
		/// Switches between the standard MQTT ports 1883 and 8883 according to tI(), passing the
		/// new port to Uo; any other port is left as it is.
		/// </summary>
		public override void ToggleTlsPort() {
			if(this.tI()&&this.hP()==1883) {
				this.Uo(8883);
			}
			if(!this.tI()&&this.hP()==8883) {
				this.Uo(1883);
			}
		}
		/// <summary>
		/// Appends the new bytes, then handles each packet that MqttPacket.ParsePacket returns and
		/// stops at the first null.
		/// </summary>
		public override void ProcessReceivedBytes(byte[] data,bool last) {
			this.receiveBuffer.m(data);
			MqttPacket packet=null;
			while((packet=MqttPacket.ParsePacket(this.receiveBuffer))!=null) {
				this.HandlePacket(packet);
			}
		}
		/// <summary>
		/// A success code 0 with "OK" is passed on only while the session is connected; a non-zero
		/// code or any other text is passed on whenever callbacks exist.
		/// </summary>
		public override void OnConnectAck(int code,string description) {
			if(this.callbacks!=null&&(code!=0||!description.Equals("OK")||this.IsSessionConnected())) {
				this.callbacks.gZ(code,description);
			}
		}
		public override void NotifyConnectionStatus(string message,int code,string description,string extra) {
			if(this.callbacks!=null) {
				this.callbacks.Ks(message,code,description);
			}
		}
		/// <summary>
		/// Connection state is reset before the callback runs, so a handler that reads
		/// IsSessionConnected or SessionPresent sees the disconnected values.
		/// </summary>
		public override void OnDisconnected(int code,string description) {
			this.ResetConnectionState();
			if(this.callbacks!=null) {
				this.callbacks.UO(code,description);
			}
		}
		public override void OnError(int code,string description) {
			if(this.callbacks!=null) {
				this.callbacks.UY(code,description);
			}
		}
		/// <summary>
		/// With leftover bytes in state 1, this only marks state 2 so that RunMaintenance flushes
		/// them under the lock. With nothing pending, it raises callbacks.YMK.
		/// </summary>
		public override void OnSendBufferDrained() {
			if(this.pendingSendBuffer.V()>0) {
				if(this.sendBlockState==1) {
					this.sendBlockState=2;
				}
			}else if(this.callbacks!=null) {
				this.callbacks.YMK();
			}
		}
		public override void OnLog(int level,string message,string category) {
			if(this.callbacks!=null) {
				this.callbacks.KI(level,message,category);
			}
		}
		/// <summary>
		/// When dxu is set and CollectionUtil.u() differs from it, the event is stored in
		/// pendingOperation, and PumpDispatchQueue runs until it is consumed or dxo is set;
		/// otherwise the callback is invoked directly. The four Dispatch methods below follow the
		/// same rule.
		/// </summary>
		public void DispatchReceivedMessage(int packetId,string topic,int qos,byte[] payload,bool retained,bool duplicated) {
			if(this.dxu!=null&&CollectionUtil.u()!=this.dxu) {
				this.pendingOperation.SetPublish(packetId,topic,qos,payload,retained,duplicated);
				this.PumpDispatchQueue();
			}else if(this.callbacks!=null) {
				this.callbacks.Yf(packetId,topic,qos,payload,retained,duplicated);
			}
		}
		public void DispatchSubscribe(string topic,int qos,int reasonCode) {
			if(this.dxu!=null&&CollectionUtil.u()!=this.dxu) {
				this.pendingOperation.SetSubscribe(topic,qos,reasonCode);
				this.PumpDispatchQueue();
			}else if(this.callbacks!=null) {
				this.callbacks.KL(topic,qos,reasonCode);
			}
		}
		public void DispatchUnsubscribe(string topic,int reasonCode) {
			if(this.dxu!=null&&CollectionUtil.u()!=this.dxu) {
				this.pendingOperation.SetUnsubscribe(topic,reasonCode);
				this.PumpDispatchQueue();
			}else if(this.callbacks!=null) {
				this.callbacks.UJ(topic,reasonCode);
			}
		}
		/// <summary>
		/// HandlePacket passes direction 0 for acknowledgements on outgoingMessages and for a
		/// failing PUBREL, and 1 when it completes an incoming message. queueIndex is the queue
		/// position before the entry is removed.
		/// </summary>
		public void DispatchAcknowledgement(int packetId,int direction,int queueIndex,int reasonCode) {
			if(this.dxu!=null&&CollectionUtil.u()!=this.dxu) {
				this.pendingOperation.SetPacketAck(packetId,direction,queueIndex,reasonCode);
				this.PumpDispatchQueue();
			}else if(this.callbacks!=null) {
				this.callbacks.sO(packetId,direction,queueIndex,reasonCode);
			}
		}
		public void DispatchSentMessage(int packetId,string topic,int qos,byte[] payload,bool retained,bool duplicated) {
			if(this.dxu!=null&&CollectionUtil.u()!=this.dxu) {
				this.pendingOperation.SetPublishAgain(packetId,topic,qos,payload,retained,duplicated);
				this.PumpDispatchQueue();
			}else if(this.callbacks!=null) {
				this.callbacks.Yb(packetId,topic,qos,payload,retained,duplicated);
			}
		}
		/// <summary>
		/// Calls CollectionUtil.V on the lock object, then repeats it with 20 while dxo is unset
		/// and pendingOperation is not idle. A Dispatch call therefore returns only after the
		/// handed-over event is consumed or dxo appears.
		/// </summary>
		protected internal override void PumpDispatchQueue() {
			CollectionUtil.V(this.dxr);
			while(this.dxo==null&&!this.pendingOperation.IsIdle()) {
				CollectionUtil.V(this.dxr,20);
			}
		}
		/// <summary>
		/// Processes transport events, and in the finally block executes any handed-over event when
		/// CollectionUtil.u() equals dxu, even after an exception. After a successful connect with
		/// AutoReconnect on, a transport EdiException is reported through OnError and followed by
		/// Reconnect; otherwise it propagates. The locked part then does per-cycle upkeep, but only
		/// while a session is up.
		/// </summary>
		internal override void RunMaintenance(int timeout) {
			try {
				try {
					this.DoTransportEvents(timeout);
				}catch(EdiException ex) {
					if(this.wasConnected&&this.autoReconnect) {
						this.OnError(ex.G(),ex.D());
						this.Reconnect();
					}else {
						throw;
					}
				}
			}finally {
				if(CollectionUtil.u()==this.dxu) {
					this.pendingOperation.Execute();
				}
			}
			lock(this.dxr) {
				if(this.IsSessionConnected()) {
					bool flushFailed=false;
					// Leftover bytes are flushed only after OnSendBufferDrained has moved the
					// state to 2. If the flush fails, its exception is swallowed and flushFailed
					// makes this cycle skip pings and republishing, so nothing new is queued
					// behind the blocked bytes.
					if(this.sendBlockState==2) {
						try {
							this.FlushPendingBytes();
						}catch(Exception) {
							flushFailed=true;
						}
						if(!flushFailed) {
							this.OnSendBufferDrained();
							this.sendBlockState=0;
						}
					}
					// A PINGREQ (type 12) goes out when nothing was received for longer than the
					// interval and no ping is outstanding, or when nothing was sent for that long.
					// With an interval of 10 and a last send at 0, a reading of 10001 sends one
					// and sets pingSentTime to 10001. If no PINGRESP clears it before a reading
					// above 20001, DISCONNECT is sent and error 201 is thrown.
					if(this.GetKeepAliveInterval()>0&&!flushFailed) {
						long now=ArrayUtil.a();
						if((this.pingSentTime==0L&&now-this.lastReceiveTime>this.GetKeepAliveInterval()*1000)||now-this.lastSendTime>this.GetKeepAliveInterval()*1000) {
							this.SendPacket(new MqttPacket(12));
							// pingSentTime keeps the time of the first outstanding ping, so
							// repeated pings do not extend the PINGRESP deadline.
							if(this.pingSentTime==0L) {
								this.pingSentTime=now;
							}
						}
						if(this.pingSentTime>0L&&now-this.pingSentTime>this.GetKeepAliveInterval()*1000) {
							this.SendDisconnect();
							throw new EdiException(201,"MQTT server failed to send PINGRESP within "+this.GetKeepAliveInterval()+" seconds.");
						}
					}
					// Outside MQTT 5, queued publishes are resent once they are older than
					// RepublishInterval. With 60, the threshold is the current reading minus
					// 60000, and each message whose GetCreatedTicks() is below it goes to
					// ResendMessage.
					if(this.republishInterval>0&&!flushFailed&&!this.IsVersion5()) {
						long threshold=ArrayUtil.a()-this.republishInterval*1000;
						for(int i=0;i<this.outgoingMessages.Count;i++) {
							MqttPublishPacket message=(MqttPublishPacket)this.outgoingMessages[i];
							if(threshold>message.GetCreatedTicks()) {
								this.ResendMessage(message,"RepublishInterval expired: ");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs one session action under the lock after TransportCheck. Action 0 connects with the
		/// given CONNECT packet, 4 disconnects, 1 publishes, and 2 or 3 send SUBSCRIBE or
		/// UNSUBSCRIBE; actions 1 to 3 throw 1117 when no session is up.
		/// </summary>
		private void PerformAction(int action,MqttPacket packet) {
			lock(this.dxr) {
				this.TransportCheck();
				switch(action) {
					case 0: {
						if(this.connectionState==2) {
							throw new EdiException(104,"Already connected. To reconnect, close the current connection first.");
						}
						// The value of EK() is saved and restored in finally, on success and
						// failure alike. During the connect, TR receives EA() when that is
						// positive, or 60 when EK() is 0.
						int savedTimeout=this.EK();
						if(this.EA()>0) {
							this.TR(this.EA());
						}else if(this.EK()==0) {
							this.TR(60);
						}
						try {
							try {
								// State 1 must be set before CONNECT goes out, because
								// HandlePacket rejects a CONNACK in any other state. The loop
								// calls EP until CONNACK sets state 2, and throws 1120 if the
								// transport drops in the meantime.
								this.SetTransportConnected(true);
								this.connectionState=1;
								this.SendPacket(packet);
								while(!this.IsSessionConnected()) {
									this.EP();
									if(!this.IsTransportConnected()) {
										throw new EdiException(1120,"Connection dropped by remote host.");
									}
								}
								this.NotifyConnectionStatus("Connected to MQTT server.",0,"OK","");
								this.OnConnectAck(0,"OK");
								// wasConnected is set only after callbacks have been told, and
								// publishes queued from earlier connections are resent as part of
								// this connect.
								this.wasConnected=true;
								this.TR(savedTimeout);
								this.ResendOutgoingMessages();
							}catch(EdiException ex) {
								// On failure, the state returns to 0 and callbacks receive the
								// disconnect notice before the exception continues upward.
								this.connectionState=0;
								this.NotifyConnectionStatus("Disconnected from MQTT server.",ex.G(),ex.D(),"");
								throw;
							}
						}finally {
							this.TR(savedTimeout);
						}
						break;
					}
					case 4:
						// Disconnecting when no session is up does nothing; otherwise DISCONNECT
						// is sent before the transport is closed and the state reset.
						if(this.IsSessionConnected()) {
							this.SendPacket(packet);
							this.SetTransportConnected(false);
							this.connectionState=0;
							this.NotifyConnectionStatus("Disconnected from MQTT server.",0,"OK","");
						}
						break;
					case 1:
						if(!this.IsSessionConnected()) {
							throw new EdiException(1117,"Action impossible while not connected.");
						}
						this.SendPacket(packet);
						// QoS 2 starts at stage 1 (OUTGOING_WAIT_PUBREC) and QoS 1 at stage 0
						// (OUTGOING_WAIT_PUBACK), matching PacketStateNames. The packet joins
						// outgoingMessages after it is sent. When EK() is above 0, the call loops
						// on EP until the whole queue is empty, not just this packet.
						if(packet.GetQos()>0) {
							((MqttPublishPacket)packet).SetStage(packet.GetQos()==2?1:0);
							this.outgoingMessages.Add(packet);
							this.outgoingPacketId=packet.GetPacketId();
							if(this.EK()>0) {
								while(this.outgoingMessages.Count>0) {
									this.EP();
								}
							}
						}else {
							// QoS 0 has no acknowledgement, so the message is reported as sent at
							// once with id -1.
							MqttPublishPacket message=(MqttPublishPacket)packet;
							this.outgoingPacketId=-1;
							this.DispatchSentMessage(-1,message.EncodeHeader(),message.GetQos(),message.IsRetain(),message.ReadString(),message.ReadUInt16());
						}
						break;
					case 2:
					case 3:
						if(!this.IsSessionConnected()) {
							throw new EdiException(1117,"Action impossible while not connected.");
						}
						// The packet is queued after sending; with EK() above 0 the call loops on
						// EP until SUBACK and UNSUBACK handling has emptied subUnsubPackets.
						this.SendPacket(packet);
						this.subUnsubPackets.Add(packet);
						if(this.EK()>0) {
							while(this.subUnsubPackets.Count>0) {
								this.EP();
							}
						}
						break;
				}
			}
		}
		/// <summary>
		/// Older leftover bytes are flushed first so the new packet cannot overtake them; if that
		/// flush would block, it throws and nothing new is sent. In MQTT 5, each packet is checked
		/// against the server's CONNACK limits before it is written.
		/// </summary>
		private void SendPacket(MqttPacket packet) {
			lock(this.dxr) {
				if(this.pendingSendBuffer.V()>0) {
					this.FlushPendingBytes();
				}
				if(this.IsVersion5()) {
					this.CheckServerLimits(packet);
				}
				try {
					this.TransportSend(packet.ToBytes());
				}catch(EdiException ex) {
					// A would-block (135) after a partial write keeps the unsent tail. For a
					// 100-byte packet with 40 bytes accepted, the last 60 bytes go to
					// pendingSendBuffer, sendBlockState becomes 1 and the call returns normally.
					// If nothing was written, or on any other error, the exception is rethrown.
					if(ex.G()==135&&this.GetTransportBytesSent()>0) {
						byte[] bytes=packet.ToBytes();
						int sent=this.GetTransportBytesSent();
						this.pendingSendBuffer.V(bytes,sent,bytes.Length-sent);
						this.LogInfo("TCP would block. "+sent+" out of "+bytes.Length+" bytes sent successfully.");
						this.sendBlockState=1;
					}else {
						this.LogDebug("Failed to send packet.","Packet");
						throw;
					}
				}
				// Send time is tracked only when keep-alive is on; the packet is logged even when
				// part of it is still pending.
				if(this.GetKeepAliveInterval()>0) {
					this.lastSendTime=ArrayUtil.a();
				}
				this.LogPacket(packet,true);
			}
		}
		/// <summary>
		/// Handles one parsed packet according to its type, under the lock. EdiExceptions thrown
		/// inside, including protocol errors and an MQTT 5 server DISCONNECT, go to
		/// TransportHandleError instead of reaching ProcessReceivedBytes. The early returns for
		/// unknown packet ids skip the trailing CollectionUtil.V call.
		/// </summary>
		private void HandlePacket(MqttPacket packet) {
			// Receive time is recorded before taking the lock and only when keep-alive is on.
			if(this.GetKeepAliveInterval()>0) {
				this.lastReceiveTime=ArrayUtil.a();
			}
			this.LogPacket(packet,false);
			lock(this.dxr) {
				try {
					if(this.IsVersion5()) {
						this.CheckClientLimits(packet);
					}
					int index;
					int reasonCode;
					MqttPublishPacket message;
					SubscribePacket subscribe;
					string[] topics;
					byte[] codes;
					switch(packet.GetPacketType()) {
						// Type 2 (CONNACK) is accepted only in state 1. The low bit of the first
						// byte is the session-present flag and the second byte is the return code;
						// a non-zero code resets the state to 0 and throws with text from the
						// table for the active protocol.
						case 2: {
							if(this.connectionState!=1) {
								throw new EdiException(500,"Already connected, but received a CONNACK packet.");
							}
							this.sessionPresent=(packet.ReadByte()&1)==1;
							int returnCode=packet.ReadByte()&255;
							if(returnCode!=0) {
								this.connectionState=0;
								throw new EdiException(500,this.IsVersion5()?GetConnectReasonText(returnCode):this.GetLegacyConnectReturnText(returnCode));
							}
							// MQTT 5 CONNACK properties are appended to the connAck lists.
							// TopicAliasMaximum is renamed to ServerTopicAliasMax for the setting
							// of that name, and an empty clientId is replaced by the server's
							// AssignedClientIdentifier.
							if(this.IsVersion5()) {
								int length=packet.ReadVarInt();
								ReadProperties(packet.ReadBytes(length),this.connAckPropNames,this.connAckPropValues);
								int aliasIndex=this.IndexOfProperty(this.connAckPropNames,"TopicAliasMaximum");
								if(aliasIndex>=0) {
									this.connAckPropNames.j(aliasIndex,"ServerTopicAliasMax");
								}
								if(this.clientId.Length==0&&this.connAckPropNames.u("AssignedClientIdentifier")>=0) {
									this.clientId=this.connAckPropValues.X(this.connAckPropNames.u("AssignedClientIdentifier"));
								}
							}
							this.connectionState=2;
							break;
						}
						// Type 4 (PUBACK) completes a QoS 1 publish. An unknown id is reported
						// through OnError and ignored rather than thrown.
						case 4:
							index=this.FindPacketIndex(this.outgoingMessages,packet.GetPacketId());
							if(index<0) {
								this.OnError(500,"No unacknowledged packet found in OutgoingMessages queue with Id '"+packet.GetPacketId()+"'.");
								return;
							}
							message=(MqttPublishPacket)this.outgoingMessages[index];
							if(message.GetQos()!=1) {
								throw new EdiException(500,"Sent a PUBLISH packet with QoS=2, but received a PUBACK packet.");
							}
							reasonCode=0;
							// MQTT 5 acknowledgements longer than 2 bytes carry a reason code
							// after the packet id. Code 16 is reported through OnError but still
							// counts as delivered. Codes of 128 or more throw only when EK() is
							// above 0; otherwise they are passed in the acknowledgement and the
							// message is still removed.
							if(this.IsVersion5()&&packet.GetRemainingLength()>2) {
								packet.ReadUInt16();
								reasonCode=packet.ReadByte()&255;
								if(reasonCode==16) {
									this.OnError(reasonCode,GetPubAckReasonText(reasonCode));
								}
								if(reasonCode>=128&&this.EK()>0) {
									throw new EdiException(500,GetPubAckReasonText(reasonCode));
								}
							}
							this.DispatchAcknowledgement(message.GetPacketId(),0,index,reasonCode);
							this.outgoingMessages.RemoveAt(index);
							this.DispatchSentMessage(message.GetPacketId(),message.EncodeHeader(),message.GetQos(),message.IsRetain(),message.ReadString(),message.ReadUInt16());
							break;
						// Type 5 (PUBREC) is the first reply in the QoS 2 send handshake. The
						// stage moves to 2, PUBREL (type 6) is sent, and the stage becomes 3 to
						// wait for PUBCOMP while the message stays queued.
						case 5:
							index=this.FindPacketIndex(this.outgoingMessages,packet.GetPacketId());
							if(index<0) {
								this.OnError(500,"No unacknowledged packet found in OutgoingMessages queue with Id '"+packet.GetPacketId()+"'.");
								return;
							}
							message=(MqttPublishPacket)this.outgoingMessages[index];
							if(message.GetQos()!=2) {
								throw new EdiException(500,"Sent a PUBLISH packet with QoS=1, but received a PUBREC packet.");
							}
							if(this.IsVersion5()&&packet.GetRemainingLength()>2) {
								packet.ReadUInt16();
								reasonCode=packet.ReadByte()&255;
								if(reasonCode==16) {
									this.OnError(reasonCode,GetPubAckReasonText(reasonCode));
								}
								// When EK() is 0, a failing PUBREC is reported as an
								// acknowledgement and the method returns, leaving the message in
								// outgoingMessages at its old stage.
								if(reasonCode>=128) {
									if(this.EK()>0) {
										throw new EdiException(500,GetPubAckReasonText(reasonCode));
									}
									this.DispatchAcknowledgement(message.GetPacketId(),0,index,reasonCode);
									return;
								}
							}
							message.SetStage(2);
							this.SendPacket(this.CreateAckPacket(6,message.GetPacketId()));
							message.SetStage(3);
							break;
						// Type 7 (PUBCOMP) ends the QoS 2 handshake. The message is acknowledged,
						// removed and reported as sent, in that order, so queueIndex still matches
						// the queue when the acknowledgement is reported.
						case 7:
							index=this.FindPacketIndex(this.outgoingMessages,packet.GetPacketId());
							if(index<0) {
								this.OnError(500,"No unacknowledged packet found in OutgoingMessages queue with Id '"+packet.GetPacketId()+"'.");
								return;
							}
							message=(MqttPublishPacket)this.outgoingMessages[index];
							if(message.GetQos()!=2) {
								throw new EdiException(500,"Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
							}
							reasonCode=0;
							if(this.IsVersion5()&&packet.GetRemainingLength()>2) {
								packet.ReadUInt16();
								reasonCode=packet.ReadByte()&255;
								if(reasonCode>=128&&this.EK()>0) {
									throw new EdiException(500,GetPubAckReasonText(reasonCode));
								}
							}
							this.DispatchAcknowledgement(message.GetPacketId(),0,index,reasonCode);
							this.outgoingMessages.RemoveAt(index);
							this.DispatchSentMessage(message.GetPacketId(),message.EncodeHeader(),message.GetQos(),message.IsRetain(),message.ReadString(),message.ReadUInt16());
							break;
						// Type 9 (SUBACK) pairs with the SUBSCRIBE of the same id; unlike the
						// publish acknowledgements, an unknown id throws. Each topic is reported
						// with its granted QoS and code. In MQTT 5, a code of 128 or more throws
						// when EK() is above 0, before later topics are reported.
						case 9: {
							index=this.FindPacketIndex(this.subUnsubPackets,packet.GetPacketId());
							if(index<0) {
								throw new EdiException(500,"No unacknowledged packet found in SubUnsubPackets queue with Id '"+packet.GetPacketId()+"'.");
							}
							subscribe=(SubscribePacket)this.subUnsubPackets[index];
							subscribe.ReadFrom(packet);
							topics=subscribe.ReadString();
							int[] qosLevels=subscribe.GetQoSLevels();
							codes=subscribe.GetRemainingLength();
							for(int i=0;i<codes.Length;i++) {
								if(this.IsVersion5()&&(codes[i]&255)>=128&&this.EK()>0) {
									throw new EdiException(500,"Error occurs for topic "+topics[i]+": "+this.GetSubAckReasonText(codes[i]));
								}
								this.DispatchSubscribe(topics[i],qosLevels[i],codes[i]);
							}
							this.subUnsubPackets.RemoveAt(index);
							break;
						}
						// Type 11 (UNSUBACK). MQTT 5 carries one code per topic; older versions
						// report the single stored topic with code 0.
						case 11:
							index=this.FindPacketIndex(this.subUnsubPackets,packet.GetPacketId());
							if(index<0) {
								throw new EdiException(500,"No unacknowledged packet found in SubUnsubPackets queue with Id '"+packet.GetPacketId()+"'.");
							}
							if(this.IsVersion5()) {
								subscribe=(SubscribePacket)this.subUnsubPackets[index];
								subscribe.ReadFromPacket(packet);
								topics=subscribe.ReadString();
								codes=subscribe.GetRemainingLength();
								for(int i=0;i<codes.Length;i++) {
									if((codes[i]&255)>=128&&this.EK()>0) {
										throw new EdiException(500,"Error occurs for topic "+topics[i]+": "+this.GetSubAckReasonText(codes[i]));
									}
									this.DispatchUnsubscribe(topics[i],codes[i]);
								}
							}else {
								this.DispatchUnsubscribe(((SubscribePacket)this.subUnsubPackets[index]).GetTopic(),0);
							}
							this.subUnsubPackets.RemoveAt(index);
							break;
						// Type 3 (PUBLISH) from the server. MQTT 5 properties are read first and
						// kept on the message as user properties, then the message becomes
						// lastIncomingMessage.
						case 3:
							message=(MqttPublishPacket)packet;
							if(this.IsVersion5()) {
								message.SetPropertiesEnabled(true);
								int length=message.ReadVarInt();
								StringList names=new StringList();
								StringList values=new StringList();
								ReadProperties(message.ReadBytes(length),names,values);
								message.SetUserProperties(names,values);
							}
							this.lastIncomingMessage=message;
							// When message.ReadUInt16() is true, an earlier entry with the same
							// packet id is dropped from incomingMessages first, so a repeat
							// restarts its handshake instead of leaving two entries.
							if(message.ReadUInt16()) {
								index=this.FindPacketIndex(this.incomingMessages,message.GetPacketId());
								if(index>=0) {
									this.incomingMessages.RemoveAt(index);
								}
							}
							// QoS 0 is delivered at once with id -1. QoS 1 is queued at stage 5,
							// PUBACK is sent, and the acknowledgement is reported with the last
							// index before the entry is removed and the message delivered. QoS 2
							// is queued at stage 6, PUBREC is sent and the stage becomes 7;
							// delivery waits for PUBREL.
							switch(message.GetQos()) {
								case 0:
									this.DispatchReceivedMessage(-1,message.EncodeHeader(),message.GetQos(),message.IsRetain(),message.ReadString(),message.ReadUInt16());
									break;
								case 1:
									message.SetStage(5);
									this.incomingMessages.Add(message);
									this.SendPacket(this.CreateAckPacket(4,message.GetPacketId()));
									this.DispatchAcknowledgement(message.GetPacketId(),1,this.incomingMessages.Count-1,0);
									this.incomingMessages.RemoveAt(this.incomingMessages.Count-1);
									this.DispatchReceivedMessage(message.GetPacketId(),message.EncodeHeader(),message.GetQos(),message.IsRetain(),message.ReadString(),message.ReadUInt16());
									break;
								case 2:
									message.SetStage(6);
									this.incomingMessages.Add(message);
									this.SendPacket(this.CreateAckPacket(5,message.GetPacketId()));
									message.SetStage(7);
									break;
							}
							break;
						// Type 6 (PUBREL) releases a QoS 2 message from incomingMessages. The
						// stage moves to 8, PUBCOMP (type 7) is sent, the acknowledgement is
						// reported, and the entry is removed; only then is the message delivered.
						case 6:
							index=this.FindPacketIndex(this.incomingMessages,packet.GetPacketId());
							if(index<0) {
								this.OnError(500,"No unacknowledged packet found in IncomingMessages queue with Id '"+packet.GetPacketId()+"'.");
								return;
							}
							message=(MqttPublishPacket)this.incomingMessages[index];
							if(message.GetQos()!=2) {
								throw new EdiException(500,"Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
							}
							if(this.IsVersion5()&&packet.GetRemainingLength()>2) {
								packet.ReadUInt16();
								reasonCode=packet.ReadByte()&255;
								if(reasonCode>=128) {
									if(this.EK()>0) {
										throw new EdiException(500,GetPubAckReasonText(reasonCode));
									}
									this.DispatchAcknowledgement(message.GetPacketId(),0,index,reasonCode);
									return;
								}
							}
							message.SetStage(8);
							this.SendPacket(this.CreateAckPacket(7,message.GetPacketId()));
							this.DispatchAcknowledgement(packet.GetPacketId(),1,index,0);
							this.incomingMessages.RemoveAt(index);
							this.DispatchReceivedMessage(message.GetPacketId(),message.EncodeHeader(),message.GetQos(),message.IsRetain(),message.ReadString(),message.ReadUInt16());
							break;
						// Type 13 (PINGRESP) clears the outstanding ping, which ends the PINGRESP
						// deadline in RunMaintenance.
						case 13:
							this.pingSentTime=0L;
							break;
						// Type 14 (DISCONNECT) from the server is acted on only in MQTT 5. The
						// reason code and properties are stored for the DisconnectReasonCode and
						// DisconnectProperties settings, and an error naming them, plus any
						// ReasonString, is thrown into TransportHandleError.
						case 14:
							if(this.IsVersion5()) {
								this.disconnectReasonCode=packet.ReadByte();
								int length=packet.ReadVarInt();
								ReadProperties(packet.ReadBytes(length),this.disconnectPropNames,this.disconnectPropValues);
								string text="reason code: "+this.disconnectReasonCode+", description: "+GetDisconnectReasonText(this.disconnectReasonCode);
								if(this.disconnectPropNames.u("ReasonString")>=0) {
									text=text+", reason string: "+this.disconnectPropValues.X(this.disconnectPropNames.u("ReasonString"));
								}
								throw new EdiException(500,text);
							}
							break;
					}
					CollectionUtil.V(this.dxr);
				}catch(EdiException ex) {
					this.TransportHandleError(ex);
				}
			}
		}
		/// <summary>
		/// Sends all leftover bytes in one write. When EK() is 0 and the transport cannot send, it
		/// throws 135 without touching the buffer.
		/// </summary>
		private void FlushPendingBytes() {
			if(this.pendingSendBuffer.V()==0) {
				return;
			}
			if(this.EK()==0&&!this.CanTransportSend()) {
				throw new EdiException(135,"Operation would block.");
			}
			byte[] data=this.pendingSendBuffer.X();
			// The buffer is emptied before sending, and on would-block the unsent bytes are put
			// back.
			this.pendingSendBuffer.y();
			// On 135 with some bytes written, only the tail is re-queued; on 135 with none
			// written, the whole block is re-queued. In both cases sendBlockState becomes 1 and
			// the exception is rethrown, while other errors are rethrown with the bytes no longer
			// in the buffer.
			try {
				this.TransportSend(data);
				this.LogInfo("Successfully sent all "+data.Length+" leftover bytes.");
			}catch(EdiException ex) {
				if(ex.G()==135&&this.GetTransportBytesSent()>0) {
					this.pendingSendBuffer.V(data,this.GetTransportBytesSent(),data.Length-this.GetTransportBytesSent());
					this.LogInfo("Successfully sent "+this.GetTransportBytesSent()+" leftover bytes; "+this.pendingSendBuffer.V()+" bytes still remain.");
					this.sendBlockState=1;
				}else if(ex.G()==135) {
					this.pendingSendBuffer.V(data,0,data.Length);
					this.sendBlockState=1;
				}
				throw;
			}
		}
		/// <summary>
		/// Runs right after a successful connect. Each queued publish is resent or its PUBREL
		/// repeated, then the loop calls EP until outgoingMessages is empty, which happens as
		/// PUBACK and PUBCOMP handling removes entries.
		/// </summary>
		private void ResendOutgoingMessages() {
			this.LogInfo("Connected. Resending outgoing messages...");
			for(int i=0;i<this.outgoingMessages.Count;i++) {
				this.ResendMessage((MqttPublishPacket)this.outgoingMessages[i],"");
			}
			while(this.outgoingMessages.Count>0) {
				this.EP();
			}
			this.LogInfo("Successfully resent outgoing messages.");
		}
		/// <summary>
		/// When GetRemainingLength() is 0 or 1, the PUBLISH is resent with the duplicate flag and
		/// its stage set back to 0 for QoS 1 or 1 for QoS 2. When it is 3, only PUBREL is resent
		/// and stage 3 is kept. Other values resend nothing.
		/// </summary>
		private void ResendMessage(MqttPublishPacket message,string reason) {
			if(message.GetRemainingLength()==0||message.GetRemainingLength()==1) {
				this.LogInfo(reason+"Resending message with Id "+message.GetPacketId()+".");
				message.SetDuplicate(true);
				this.SendPacket(message);
				message.SetStage(message.GetQos()==1?0:1);
			}else if(message.GetRemainingLength()==3) {
				this.LogInfo(reason+"Resending PUBREL for message with Id "+message.GetPacketId()+".");
				this.SendPacket(this.CreateAckPacket(6,message.GetPacketId()));
				message.SetStage(3);
			}
		}
		/// <summary>
		/// Clears wasConnected and closes the transport, then retries CONNECT until a session is
		/// up, with no cap on attempts. Each failure is reported through OnError and followed by a
		/// wait of 5000 in ArrayUtil.a() units, spent calling DoTransportEvents(50) with its
		/// exceptions ignored.
		/// </summary>
		private void Reconnect() {
			this.wasConnected=false;
			this.CloseTransport(false,false);
			while(!this.IsSessionConnected()) {
				try {
					// Per-attempt state is reset so that a ping or leftover bytes from the dead
					// connection cannot carry over into the new one.
					this.connectionState=0;
					this.pingSentTime=0L;
					this.pendingSendBuffer.y();
					this.LogVerbose("Starting reconnection...","Reconnect");
					this.PerformAction(0,this.CreateConnectPacket());
					this.LogVerbose("Successfully reconnected.","Reconnect");
				}catch(Exception ex) {
					this.OnError(0,"Error while reconnecting: "+EdiException.G(ex));
					this.LogVerbose("Failed to reconnect: "+EdiException.G(ex),"Reconnect");
					long waitUntil=ArrayUtil.a()+5000L;
					while(ArrayUtil.a()<waitUntil) {
						try {
							this.DoTransportEvents(50);
						}catch(Exception) {
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds PUBACK, PUBREC, PUBREL or PUBCOMP around the packet id. PUBREL (type 6) gets QoS
		/// 1, which gives the fixed-header flag bits MQTT requires for it; MQTT 5 adds reason code
		/// 0 after the id.
		/// </summary>
		private MqttPacket CreateAckPacket(int packetType,int packetId) {
			MqttPacket packet=new MqttPacket(packetType);
			if(packetType==6) {
				packet.SetQos(1);
			}
			packet.WriteUInt16(packetId);
			if(this.IsVersion5()) {
				packet.WriteByte(0);
			}
			return packet;
		}
		/// <summary>
		/// Writes the protocol name "MQTT", the level, the flags and the keep-alive, then the MQTT
		/// 5 properties, client id, will data and credentials, in that order.
		/// </summary>
		private MqttPacket CreateConnectPacket() {
			MqttPacket packet=new MqttPacket(1);
			packet.WriteString("MQTT");
			packet.WriteByte(this.protocolVersion);
			int flags=this.connectFlags;
			// Without a will topic, the Will Retain and Will QoS bits are cleared, so earlier
			// settings cannot produce a CONNECT with will bits but no will.
			if(this.willTopic.Length==0) {
				flags&=-33;
				flags&=-25;
			}
			packet.WriteByte(flags);
			packet.WriteUInt16(this.keepAliveInterval);
			if(this.IsVersion5()) {
				ByteBuffer properties=new ByteBuffer();
				WriteProperties(properties,this.connectPropNames,this.connectPropValues);
				packet.WriteBytes(properties.F());
			}else if(this.clientId.Length==0) {
				if(!this.HasCleanSession()) {
					throw new EdiException(202,"Must specify a ClientId when not using a clean session.");
				}
				this.clientId=this.GenerateClientId();
			}
			packet.WriteString(this.clientId);
			if(this.willTopic.Length>0) {
				if(this.IsVersion5()) {
					ByteBuffer willProperties=new ByteBuffer();
					WriteProperties(willProperties,this.willPropNames,this.willPropValues);
					packet.WriteBytes(willProperties.F());
				}
				packet.WriteString(this.willTopic);
				packet.WriteString(this.willMessage);
			}
			if(this.userName.Length>0) {
				packet.WriteString(this.userName);
			}
			if(this.password.Length>0) {
				packet.WriteString(this.password);
			}
			return packet;
		}
		private MqttPacket CreateDisconnectPacket() {
			MqttPacket packet=new MqttPacket(14);
			if(this.IsVersion5()) {
				packet.WriteByte(this.disconnectReasonCode);
				ByteBuffer properties=new ByteBuffer();
				WriteProperties(properties,this.disconnectPropNames,this.disconnectPropValues);
				packet.WriteBytes(properties.F());
			}
			return packet;
		}
		/// <summary>
		/// Encodes the MQTT variable-length integer: seven bits per byte, lowest group first, with
		/// the high bit set when more bytes follow. For 321, 321%128 = 65 with 2 left, so the first
		/// byte is 65|128 = 193 (0xC1) and the second is 2. The loop stops after four bytes.
		/// </summary>
		public static byte[] EncodeRemainingLength(int value) {
			int count=0;
			byte[] buffer=new byte[4];
			do {
				byte digit=(byte)(value%128);
				value/=128;
				if(value>0) {
					digit|=128;
				}
				buffer[count++]=digit;
			}while(value>0&&count<4);
			return StringUtil.V(buffer,0,count);
		}
		/// <summary>
		/// Writes data.Length and then the bytes; ReadBinary reads this layout back.
		/// </summary>
		private static void WriteBinary(ByteBuffer output,byte[] data) {
			output.Tw(data.Length);
			output.e(data);
		}
		private static byte[] ReadBinary(ByteBuffer input) {
			int length=input.u();
			return input.TC(length);
		}
		/// <summary>
		/// Serializes name/value lists into an MQTT 5 property block. Each known name becomes its
		/// property identifier plus its value, collected in a temporary buffer so the
		/// variable-length size can be written before the bytes. Numeric entries are skipped when
		/// values.r(i) is -1, and text entries when StringUtil.Gp(value) is true. Flag entries are
		/// always written, as 1 when the value matches "TRUE" through StringUtil.Ai and 0
		/// otherwise. An unknown name throws 202.
		/// </summary>
		public static void WriteProperties(ByteBuffer output,StringList names,StringList values) {
			output.ZW();
			ByteBuffer properties=new ByteBuffer();
			for(int i=0;i<names.w();i++) {
				string name=names.X(i);
				string value=values.X(i);
				if(StringUtil.Ai(name,"PayloadFormatIndicator")) {
					if(values.r(i)!=-1) {
						properties.j(1);
						properties.z((byte)(values.r(i)&255));
					}
				}else if(StringUtil.Ai(name,"MessageExpInterval")) {
					if(values.r(i)!=-1) {
						properties.j(2);
						properties.TH(values.r(i));
					}
				}else if(StringUtil.Ai(name,"ContentType")) {
					if(!StringUtil.Gp(value)) {
						properties.j(3);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"ResponseTopic")) {
					if(!StringUtil.Gp(value)) {
						properties.j(8);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"CorrelationData")) {
					if(!StringUtil.Gp(value)) {
						properties.j(9);
						WriteBinary(properties,StringUtil.kC(value));
					}
				}else if(StringUtil.Ai(name,"SubscriptionIdentifier")) {
					if(values.r(i)!=-1) {
						properties.j(11);
						properties.e(EncodeRemainingLength(values.r(i)));
					}
				}else if(StringUtil.Ai(name,"SessionExpInterval")) {
					if(values.r(i)!=-1) {
						properties.j(17);
						properties.TH(values.r(i));
					}
				}else if(StringUtil.Ai(name,"AssignedClientIdentifier")) {
					if(!StringUtil.Gp(value)) {
						properties.j(18);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"ServerKeepAlive")) {
					if(values.r(i)!=-1) {
						properties.j(19);
						properties.Tm((short)(values.r(i)&65535));
					}
				}else if(StringUtil.Ai(name,"AuthenticationMethod")) {
					if(!StringUtil.Gp(value)) {
						properties.j(21);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"AuthenticationData")) {
					if(!StringUtil.Gp(value)) {
						properties.j(22);
						WriteBinary(properties,StringUtil.kC(value));
					}
				}else if(StringUtil.Ai(name,"RequestProblemInformation")) {
					properties.j(23);
					properties.j(StringUtil.Ai(values.X(i),"TRUE")?1:0);
				}else if(StringUtil.Ai(name,"WillDelayInterval")) {
					if(values.r(i)!=-1) {
						properties.j(24);
						properties.TH(values.r(i));
					}
				}else if(StringUtil.Ai(name,"RequestResponseInformation")) {
					properties.j(25);
					properties.j(StringUtil.Ai(values.X(i),"TRUE")?1:0);
				}else if(StringUtil.Ai(name,"ResponseInformation")) {
					if(!StringUtil.Gp(value)) {
						properties.j(26);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"ServerReference")) {
					if(!StringUtil.Gp(value)) {
						properties.j(28);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"ReasonString")) {
					if(!StringUtil.Gp(value)) {
						properties.j(31);
						WriteBinary(properties,StringUtil.kR(value));
					}
				}else if(StringUtil.Ai(name,"ReceiveMaximum")) {
					if(values.r(i)!=-1) {
						properties.j(33);
						properties.Tm((short)(values.r(i)&65535));
					}
				}else if(StringUtil.Ai(name,"ClientTopicAliasMax")) {
					if(values.r(i)!=-1) {
						properties.j(34);
						properties.Tm((short)(values.r(i)&65535));
					}
				}else if(StringUtil.Ai(name,"TopicAlias")) {
					if(values.r(i)!=-1) {
						properties.j(35);
						properties.Tm((short)(values.r(i)&65535));
					}
				}else if(StringUtil.Ai(name,"MaximumQoS")) {
					if(values.r(i)!=-1) {
						properties.j(36);
						properties.z((byte)(values.r(i)&255));
					}
				}else if(StringUtil.Ai(name,"RetainAvailable")) {
					properties.j(37);
					properties.j(StringUtil.Ai(values.X(i),"TRUE")?1:0);
				}else if(StringUtil.Ai(name,"UserProperty")) {
					if(!StringUtil.Gp(value)) {
						properties.j(38);
						string[] pair=StringUtil.su(value,":");
						if(pair.Length!=2) {
							throw new EdiException(202,"Invalid User Property value("+value+").");
						}
						WriteBinary(properties,StringUtil.kR(pair[0]));
						WriteBinary(properties,StringUtil.kR(pair[1]));
					}
				}else if(StringUtil.Ai(name,"MaximumPacketSize")) {
					if(values.r(i)!=-1) {
						properties.j(39);
						properties.TH(values.r(i));
					}
				}else if(StringUtil.Ai(name,"WildcardSubscriptionAvailable")) {
					properties.j(40);
					properties.j(StringUtil.Ai(values.X(i),"TRUE")?1:0);
				}else if(StringUtil.Ai(name,"SubscriptionIdentifierAvailable")) {
					properties.j(41);
					properties.j(StringUtil.Ai(values.X(i),"TRUE")?1:0);
				}else if(StringUtil.Ai(name,"SharedSubscriptionAvailable")) {
					properties.j(42);
					properties.j(StringUtil.Ai(values.X(i),"TRUE")?1:0);
				}else {
					throw new EdiException(202,"Unsupported property name("+name+").");
				}
			}
			output.e(EncodeRemainingLength(properties.N()));
			output.e(properties.F());
		}
		/// <summary>
		/// Walks an MQTT 5 property block and appends one name and one value per identifier,
		/// mirroring WriteProperties; existing list entries are kept, not cleared. Flag properties
		/// become "True" or "False", and user properties are joined back as "key:value".
		/// </summary>
		public static void ReadProperties(byte[] data,StringList names,StringList values) {
			ByteBuffer input=new ByteBuffer(data);
			while(input.D()>0) {
				byte id=input.t();
				switch(id) {
					case 1:
						names.a("PayloadFormatIndicator");
						values.G(input.t());
						break;
					case 2:
						names.a("MessageExpInterval");
						values.G(input.k());
						break;
					case 3:
						names.a("ContentType");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 8:
						names.a("ResponseTopic");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 9:
						names.a("CorrelationData");
						values.a(StringUtil.kQ(ReadBinary(input)));
						break;
					case 11:
						names.a("SubscriptionIdentifier");
						values.G(MqttPacket.DecodeVarInt(input,null));
						break;
					case 17:
						names.a("SessionExpInterval");
						values.G(input.k());
						break;
					case 18:
						names.a("AssignedClientIdentifier");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 19:
						names.a("ServerKeepAlive");
						values.G(input.u());
						break;
					case 21:
						names.a("AuthenticationMethod");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 22:
						names.a("AuthenticationData");
						values.a(StringUtil.kQ(ReadBinary(input)));
						break;
					case 23:
						names.a("RequestProblemInformation");
						values.a((input.t()==1)?"True":"False");
						break;
					case 24:
						names.a("WillDelayInterval");
						values.G(input.k());
						break;
					case 25:
						names.a("RequestResponseInformation");
						values.a((input.t()==1)?"True":"False");
						break;
					case 26:
						names.a("ResponseInformation");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 28:
						names.a("ServerReference");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 31:
						names.a("ReasonString");
						values.a(StringUtil.kX(ReadBinary(input)));
						break;
					case 33:
						names.a("ReceiveMaximum");
						values.G(input.u());
						break;
					case 34:
						names.a("TopicAliasMaximum");
						values.G(input.u());
						break;
					case 35:
						names.a("TopicAlias");
						values.G(input.u());
						break;
					case 36:
						names.a("MaximumQoS");
						values.G(input.t());
						break;
					case 37:
						names.a("RetainAvailable");
						values.a((input.t()==1)?"True":"False");
						break;
					case 38:
						names.a("UserProperty");
						string key=StringUtil.kX(ReadBinary(input));
						string text=StringUtil.kX(ReadBinary(input));
						values.a(key+":"+text);
						break;
					case 39:
						names.a("MaximumPacketSize");
						values.G(input.k());
						break;
					case 40:
						names.a("WildcardSubscriptionAvailable");
						values.a((input.t()==1)?"True":"False");
						break;
					case 41:
						names.a("SubscriptionIdentifierAvailable");
						values.a((input.t()==1)?"True":"False");
						break;
					case 42:
						names.a("SharedSubscriptionAvailable");
						values.a((input.t()==1)?"True":"False");
						break;
				}
			}
		}
		/// <summary>
		/// Turns the paired lists into a JSON object of name/value entries through JsonReader, for
		/// reads of the property settings.
		/// </summary>
		private static string PropertiesToJson(StringList names,StringList values) {
			JsonReader writer=new JsonReader(null,new object());
			writer.rM();
			for(int i=0;i<names.w();i++) {
				writer.S(names.X(i),values.X(i),2);
			}
			writer.rx();
			return writer.r();
		}
		/// <summary>
		/// Replaces the lists' contents. Both are cleared first, so input for which StringUtil.Gp
		/// is true simply removes every property; otherwise each node under /json adds its name and
		/// value in document order.
		/// </summary>
		private static void ParsePropertiesJson(string json,StringList names,StringList values) {
			names.m();
			values.m();
			if(!StringUtil.Gp(json)) {
				JsonReader reader=new JsonReader(null,new object());
				reader.j(1);
				reader.w(true);
				reader.m(json);
				reader.rr();
				reader.C("/json");
				NodeList nodes=reader.e();
				for(int i=0;i<nodes.Count;i++) {
					JsonNode node=(JsonNode)nodes[i];
					names.a(node.S());
					values.a(node.F());
				}
			}
		}
		/// <summary>
		/// Concatenates ArrayUtil.a() and this object's hash code as text; readings of 1700 and 42
		/// would give "170042".
		/// </summary>
		private string GenerateClientId() {
			return string.Concat(ArrayUtil.a(),GetHashCode());
		}
		/// <summary>
		/// Returns the first queue position holding the id, found by a linear search, or -1 if
		/// there is none.
		/// </summary>
		private int FindPacketIndex(NodeList packets,int packetId) {
			for(int i=0;i<packets.Count;i++) {
				MqttPacket packet=(MqttPacket)packets[i];
				if(packet.GetPacketId()==packetId) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Accepts only 0, 1 and 2; anything else throws 505.
		/// </summary>
		private void ValidateQoS(int qos) {
			if(!(qos<=2&&qos>=0)) {
				throw new EdiException(505,"Invalid QoS; must be 0, 1, or 2.");
			}
		}
		/// <summary>
		/// Enforces the limits the server announced in CONNACK before each MQTT 5 send of any
		/// packet type. ReceiveMaximum is compared with the current outgoingMessages count, taken
		/// before a new publish is queued; MaximumQoS applies to PUBLISH only; MaximumPacketSize is
		/// compared with the serialized length. With ReceiveMaximum 2, a send fails when three
		/// publishes are unacknowledged but not with two.
		/// </summary>
		private void CheckServerLimits(MqttPacket packet) {
			int index=this.connAckPropNames.u("ReceiveMaximum");
			if(index>=0) {
				int receiveMaximum=this.connAckPropValues.r(index);
				if(receiveMaximum<this.outgoingMessages.Count) {
					throw new EdiException(500,"The number of QoS 1 and QoS 2 unacked publications exceeds Server's Receive Maximum limitation");
				}
			}
			index=this.connAckPropNames.u("MaximumQoS");
			if(packet.GetPacketType()==3&&index>=0) {
				int maximumQoS=this.connAckPropValues.r(index);
				if(packet.GetQos()>maximumQoS) {
					throw new EdiException(500,"The QoS level of the current publications exceeds Server's Maximin QoS limitation");
				}
			}
			index=this.connAckPropNames.u("MaximumPacketSize");
			if(index>=0) {
				int maximumPacketSize=this.connAckPropValues.r(index);
				if(maximumPacketSize<packet.ToBytes().Length) {
					throw new EdiException(500,"The size of the current packet Server's Maximin Packet Size limitation");
				}
			}
		}
		/// <summary>
		/// Applies the same checks to received packets using this client's CONNECT properties:
		/// ReceiveMaximum against incomingMessages and MaximumPacketSize against the packet's
		/// serialized length. The resulting error reaches TransportHandleError through
		/// HandlePacket.
		/// </summary>
		private void CheckClientLimits(MqttPacket packet) {
			int index=this.connectPropNames.u("ReceiveMaximum");
			if(index>=0) {
				int receiveMaximum=this.connectPropValues.r(index);
				if(receiveMaximum<this.incomingMessages.Count) {
					throw new EdiException(500,"The number of QoS 1 and QoS 2 unacked publications exceeds Client's Receive Maximum limitation");
				}
			}
			index=this.connectPropNames.u("MaximumPacketSize");
			if(index>=0) {
				int maximumPacketSize=this.connectPropValues.r(index);
				if(maximumPacketSize<packet.ToBytes().Length) {
					throw new EdiException(500,"The size of the current packet Client's Maximin Packet Size limitation");
				}
			}
		}
		/// <summary>
		/// Text for the non-zero CONNACK return codes 1 to 5 used before MQTT 5; any other value
		/// gives a generic message.
		/// </summary>
		private string GetLegacyConnectReturnText(int code) {
			switch(code) {
				case 2:
					return "The Client identifier is correct UTF-8 but not allowed by the Server";
				case 1:
					return "The Server does not support the level of the MQTT protocol requested by the Client";
				case 3:
					return "The Network Connection has been made but the MQTT service is unavailable";
				case 4:
					return "The data in the user name or password is malformed";
				case 5:
					return "The Client is not authorized to connect";
				default:
					return "Unknown connection return code";
			}
		}
		/// <summary>
		/// Text for MQTT 5 CONNACK reason codes. An unknown code shows its decimal number in place
		/// of the hex prefix, so 150 gives "(150)Unknown reason code.".
		/// </summary>
		public static string GetConnectReasonText(int code) {
			switch(code) {
				case 128:
					return "(0x80)The Server does not wish to reveal the reason for the failure, or none of the other Reason Codes apply.";
				case 129:
					return "(0x81)Data within the CONNECT packet could not be correctly parsed.";
				case 130:
					return "(0x82)Data in the CONNECT packet does not conform to this specification.";
				case 131:
					return "(0x83)The CONNECT is valid but is not accepted by this Server.";
				case 132:
					return "(0x84)The Server does not support the version of the MQTT protocol requested by the Client.";
				case 133:
					return "(0x85)The Client Identifier is a valid string but is not allowed by the Server.";
				case 134:
					return "(0x86)The Server does not accept the User Name or Password specified by the Client.";
				case 135:
					return "(0x87)The Client is not authorized to connect.";
				case 136:
					return "(0x88)The MQTT Server is not available.";
				case 137:
					return "(0x89)The Server is busy. Try again later.";
				case 138:
					return "(0x8A)This Client has been banned by administrative action. Contact the server administrator.";
				case 140:
					return "(0x8C)The authentication method is not supported or does not match the authentication method currently in use.";
				case 144:
					return "(0x90)The Will Topic Name is not malformed, but is not accepted by this Server.";
				case 149:
					return "(0x95)The CONNECT packet exceeded the maximum permissible size.";
				case 151:
					return "(0x97)An implementation or administrative imposed limit has been exceeded.";
				case 153:
					return "(0x99)The Will Payload does not match the specified Payload Format Indicator.";
				case 154:
					return "(0x9A)The Server does not support retained messages, and Will Retain was set to 1.";
				case 155:
					return "(0x9B)The Server does not support the QoS set in Will QoS.";
				case 156:
					return "(0x9C)The Client should temporarily use another server.";
				case 157:
					return "(0x9D)The Client should permanently use another server.";
				case 159:
					return "(0x9F)The connection rate limit has been exceeded.";
				default:
					return "("+code+")Unknown reason code.";
			}
		}
		/// <summary>
		/// Text for the reason code of a server DISCONNECT, used when HandlePacket builds its
		/// error.
		/// </summary>
		public static string GetDisconnectReasonText(int code) {
			switch(code) {
				case 128:
					return "(0x80)The Connection is closed but the sender either does not wish to reveal the reason, or none of the other Reason Codes apply.";
				case 129:
					return "(0x81)The received packet does not conform to this specification.";
				case 130:
					return "(0x82)An unexpected or out of order packet was received.";
				case 131:
					return "(0x83)The packet received is valid but cannot be processed by this implementation.";
				case 135:
					return "(0x87)The request is not authorized.";
				case 137:
					return "(0x89)The Server is busy and cannot continue processing requests from this Client.";
				case 139:
					return "(0x8B)The Server is shutting down.";
				case 141:
					return "(0x8D)The Connection is closed because no packet has been received for 1.5 times the Keepalive time.";
				case 142:
					return "(0x8E)Another Connection using the same ClientID has connected causing this Connection to be closed.";
				case 143:
					return "(0x8F)The Topic Filter is correctly formed, but is not accepted by this Sever.";
				case 144:
					return "(0x90)The Topic Name is correctly formed, but is not accepted by Server.";
				case 147:
					return "(0x93)The Server has received more than Receive Maximum publication for which it has not sent PUBACK or PUBCOMP.";
				case 148:
					return "(0x94)The Server has received a PUBLISH packet containing a Topic Alias which is greater than the Maximum Topic Alias it sent in the CONNECT or CONNACK packet.";
				case 149:
					return "(0x95)The packet size is greater than Maximum Packet Size for Server.";
				case 150:
					return "(0x96)The received data rate is too high.";
				case 151:
					return "(0x97)An implementation or administrative imposed limit has been exceeded.";
				case 152:
					return "(0x98)The Connection is closed due to an administrative action.";
				case 153:
					return "(0x99)The payload format does not match the one specified by the Payload Format Indicator.";
				case 154:
					return "(0x9A)The Server has does not support retained messages.";
				case 155:
					return "(0x9B)The Server has does not support retained messages.";
				case 156:
					return "(0x9C)The Client should temporarily change its Server.";
				case 157:
					return "(0x9D)The Server is moved and the Client should permanently change its server location.";
				case 158:
					return "(0x9E)The Server does not support Shared Subscriptions.";
				case 159:
					return "(0x9F)This connection is closed because the connection rate is too high.";
				case 160:
					return "(0xA0)The maximum connection time authorized for this connection has been exceeded.";
				case 161:
					return "(0xA1)The Server does not support Subscription Identifiers; the subscription is not accepted.";
				case 162:
					return "(0xA2)The Server does not support Wildcard Subscriptions; the subscription is not accepted.";
				default:
					return "("+code+")Unknown disconnect reason code.";
			}
		}
		/// <summary>
		/// Text for the reason codes in PUBACK, PUBREC, PUBREL and PUBCOMP; 16 is the only one
		/// below 128, and HandlePacket reports it without failing.
		/// </summary>
		public static string GetPubAckReasonText(int code) {
			switch(code) {
				case 16:
					return "(0x10)No matching subscribers.";
				case 128:
					return "(0x80)Unspecified error.";
				case 131:
					return "(0x83)Implementation specific error.";
				case 135:
					return "(0x87)Not authorized.";
				case 144:
					return "(0x90)Topic Name invalid.";
				case 145:
					return "(0x91)Packet Identifier in use.";
				case 146:
					return "(0x92)Packet Identifier not found.";
				case 151:
					return "(0x97)Quota exceeded.";
				case 153:
					return "(0x99)Payload format invalid.";
				default:
					return "("+code+")Unknown reason code.";
			}
		}
		/// <summary>
		/// Text for SUBACK and UNSUBACK codes, where 0 to 2 are granted QoS levels and 128 or more
		/// are failures.
		/// </summary>
		private string GetSubAckReasonText(int code) {
			switch(code) {
				case 0:
					return "(0x00)Granted QoS 0.";
				case 1:
					return "(0x01)Granted QoS 1.";
				case 2:
					return "(0x02)Granted QoS 2.";
				case 17:
					return "(0x11)(0x11)No subscription existed.";
				case 128:
					return "(0x80)Unspecified error.";
				case 131:
					return "(0x83)Implementation specific error.";
				case 135:
					return "(0x87)Not authorized.";
				case 143:
					return "(0x8F)Topic Filter invalid.";
				case 145:
					return "(0x91)Packet Identifier in use.";
				case 151:
					return "(0x97)Quota exceeded.";
				case 158:
					return "(0x9E)Shared Subscriptions not supported.";
				case 161:
					return "(0xA1)Subscription Identifiers not supported.";
				case 162:
					return "(0xA2)Wildcard Subscriptions not supported.";
				default:
					return "("+code+")Unknown reason code.";
			}
		}
		/// <summary>
		/// Returns the position of the first name that matches through StringUtil.Ai, or -1.
		/// </summary>
		private int IndexOfProperty(StringList names,string name) {
			for(int i=0;i<names.w();i++) {
				if(StringUtil.Ai(names.X(i),name)) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Updates the value of an existing name in place or appends a new pair, so a name set this
		/// way appears once and keeps its position.
		/// </summary>
		private void SetProperty(StringList names,StringList values,string name,string value) {
			int index=this.IndexOfProperty(names,name);
			if(index>=0) {
				values.j(index,value);
			}else {
				names.a(name);
				values.a(value);
			}
		}
		/// <summary>
		/// Calls base.RunMaintenance explicitly for the plain transport so that this class's own
		/// RunMaintenance override is not entered again.
		/// </summary>
		private void DoTransportEvents(int timeout) {
			if(this.useWebSocket) {
				this.webSocket.nO(timeout);
			}else {
				base.RunMaintenance(timeout);
			}
		}
		/// <summary>
		/// This is the transport-level connected test that IsSessionConnected builds on;
		/// base.IsSessionConnected is called directly to avoid re-entering the override.
		/// </summary>
		private bool IsTransportConnected() {
			return this.useWebSocket?this.webSocket.IsConnected():base.IsSessionConnected();
		}
		private bool CanTransportSend() {
			return this.useWebSocket?this.webSocket.cs():base.CanSendImmediately();
		}
		private void CloseTransport(bool first,bool second) {
			if(this.useWebSocket) {
				this.webSocket.G(first,second);
			}else {
				base.G(first,second);
			}
		}
		private int GetTransportBytesSent() {
			return this.useWebSocket?this.webSocket.GetBytesSent():base.cM();
		}
		/// <summary>
		/// For the WebSocket path, connecting copies the host, broker URI, port (when positive) and
		/// the other base settings into the adapter before SetConnected(true), and disconnecting
		/// calls ProcessWithoutForwarding. The plain path passes the broker URI to nf before
		/// connecting and the flag to nb.
		/// </summary>
		private void SetTransportConnected(bool connected) {
			if(this.useWebSocket) {
				if(connected) {
					this.webSocket.nL(this.GetConnectionHost());
					this.webSocket.nK(this.cJ());
					this.webSocket.eW(this.GetBrokerUri());
					if(this.hP()>0) {
						this.webSocket.eL(this.hP());
					}
					this.webSocket.Up(this.hC());
					this.webSocket.nx(this.Eh());
					this.webSocket.QZ(this.tF());
					this.webSocket.TR(this.EK());
					this.webSocket.da(this.hh());
					this.webSocket.SetConnected(true);
				}else {
					this.webSocket.ProcessWithoutForwarding();
				}
			}else {
				if(connected) {
					base.nf(this.GetBrokerUri());
				}
				base.nb(connected);
			}
		}
		private void TransportSend(byte[] data) {
			if(this.useWebSocket) {
				this.webSocket.Uw(data);
			}else {
				this.Uw(data);
			}
		}
		/// <summary>
		/// Errors caught in HandlePacket are passed to whichever transport is active.
		/// </summary>
		private void TransportHandleError(Exception error) {
			if(this.useWebSocket) {
				this.webSocket.Tn(error);
			}else {
				base.Tn(error);
			}
		}
		private void TransportCheck() {
			if(this.useWebSocket) {
				this.webSocket.Ef();
			}else {
				base.Ef();
			}
		}
		/// <summary>
		/// Logs only when EI() is 3 or more. The packet type is the high nibble of the first byte,
		/// so 0x30 gives 3 (PUBLISH). CONNECT (type 1) bytes, which carry userName and password,
		/// are not dumped.
		/// </summary>
		private void LogPacket(MqttPacket packet,bool outgoing) {
			if(this.EI()<3) {
				return;
			}
			TextBuilder text=new TextBuilder();
			byte[] bytes=packet.ToBytes();
			int packetType=(bytes[0]>>4)&15;
			object[] args=new object[3];
			args[0]=outgoing?"Outgoing":"Incoming";
			args[1]=packetType;
			args[2]=MqttPacket.GetPacketTypeName(packetType);
			text.G("[MQTT] %s packet type (%d) %s.\r\n",args);
			if(packetType!=1) {
				text.Gv(bytes);
			}
			this.OnLog(3,text.w(),"Packet");
		}
		private void LogInfo(string message) {
			this.WriteLog(1,message,"Info");
		}
		private void LogVerbose(string message,string category) {
			this.WriteLog(2,message,category);
		}
		private void LogDebug(string message,string category) {
			this.WriteLog(3,message,category);
		}
		/// <summary>
		/// Forwards a message only when its level is at most EI(); LogInfo, LogVerbose and LogDebug
		/// use levels 1, 2 and 3.
		/// </summary>
		private void WriteLog(int level,string message,string category) {
			if(level<=this.EI()) {
				this.OnLog(level,message,category);
			}
		}
		/// <summary>
		/// Indexed by the stage numbers passed to SetStage: 0 to 4 for messages this client sends,
		/// and 5 to 9 for messages it receives.
		/// </summary>
		private static string[] PacketStateNames=new string[] {
					"OUTGOING_WAIT_PUBACK",
					"OUTGOING_WAIT_PUBREC",
					"OUTGOING_SEND_PUBREL",
					"OUTGOING_WAIT_PUBCOMP",
					"OUTGOING_SEND_FINISH",
					"INCOMING_SEND_PUBACK",
					"INCOMING_SEND_PUBREC",
					"INCOMING_WAIT_PUBREL",
					"INCOMING_SEND_PUBCOMP",
					"INCOMING_RECV_FINISH"
			};
	}
}
