using System;
using System.Net.Sockets;
using System.Threading;

namespace ConnectionProperties
{
    /// <summary>
    /// Class providing core MQTT functionality.
    /// </summary>
    internal sealed class MqttClient : BaseClient
    {
        /// <summary>
        /// Raw bytes from OnDataReceived collect here until MqttPacket.T yields whole packets from
        /// them; ReInit resets it, so a partial packet left from a dropped connection is never
        /// joined to bytes from the next one.
        /// </summary>
        private ByteBuffer mqttRecvData = new ByteBuffer();
        /// <summary>
        /// Holds the unsent tail of a packet when the transport reports error 135 after a partial
        /// write. SendPacket flushes it before any new packet so bytes reach the server in order,
        /// and IsSessionEstablished reports false while it is non-empty.
        /// </summary>
        private ByteBuffer mqttSendData = new ByteBuffer();

        /// <summary>
        /// Outgoing PUBLISH packets with QoS above 0 that still await PUBACK (QoS 1) or PUBREC and
        /// PUBCOMP (QoS 2). An entry leaves on PUBACK or PUBCOMP, is resent after every connect and
        /// by the republish timer, and its count is checked against the server's ReceiveMaximum in
        /// MQTT 5.
        /// </summary>
        private ObjectList arrOutgoingMessages = new ObjectList();
        private ObjectList arrOutgoingQoS12Messages = new ObjectList();
        /// <summary>
        /// SUBSCRIBE and UNSUBSCRIBE packets that await a SUBACK or UNSUBACK; ProcessPacket matches
        /// the reply to its entry by packet id and removes the entry once the topic callbacks have
        /// run.
        /// </summary>
        private ObjectList arrSubUnsubQueue = new ObjectList();
        /// <summary>
        /// Incoming QoS 1 and QoS 2 publications in the middle of their handshake. QoS 1 entries
        /// are removed in the same pass, while QoS 2 entries stay until the matching PUBREL;
        /// CheckClientLimits compares the count with the client's own ReceiveMaximum.
        /// </summary>
        private ObjectList arrIncomingMessages = new ObjectList();
        /// <summary>
        /// Replaced by every PUBLISH that ProcessPacket receives, so the IncomingUserProp settings
        /// always describe the most recent incoming message.
        /// </summary>
        private PublishPacket incomingMessage = new PublishPacket(false, 0, false, "", 0, ConfigurableBase.EmptyBytes);
        /// <summary>
        /// The message whose user property lists the OutgoingUserProp settings read and rewrite.
        /// </summary>
        private PublishPacket outgoingMessage = new PublishPacket(false, 0, false, "", 0, ConfigurableBase.EmptyBytes);
        private int ProtocolVersion = 1;
        //0: disconnected, 1: connecting, 2: connected
        private int eszState = 0;
        //0: idle, 1: sending would block, 2: leftover bytes can be sent
        private int eszSendState = 0;
        private bool Retain = false;
        private bool Duplicate = false;
        /// <summary>
        /// Set from the CONNACK of the latest connect, cleared by ReInit, and reported by the
        /// SessionPresent setting only while IsConnected is true.
        /// </summary>
        private bool SessionPresent = false;
        private string TopicDelimiter = ",";
        private string TopicQoSArray = "";
        /// <summary>
        /// Unix milliseconds of the latest received packet; ProcessPacket records it only while
        /// KeepAliveInterval is above 0, and the ping logic measures incoming silence from it.
        /// </summary>
        private long IncomingCtrlPacketTime = 0;
        /// <summary>
        /// Unix milliseconds of the latest packet handed to the transport, recorded by SendPacket
        /// only while KeepAliveInterval is above 0; a PINGREQ is due when this is older than the
        /// interval.
        /// </summary>
        private long OutgoingCtrlPacketTime = 0;
        /// <summary>
        /// Zero while no ping is outstanding; besides PINGRESP, ReInit and each Reconnect attempt
        /// also put it back to 0.
        /// </summary>
        private long KeepAliveCounter = 0;
        /// <summary>
        /// Together with RepublishMsgs, decides whether ProcessKeepAlive answers a transport
        /// failure by reconnecting or by rethrowing it to the caller.
        /// </summary>
        private bool AutoReconnect = false;
        /// <summary>
        /// True only after a CONNECT has completed inside PerformAction. Connect, Disconnect,
        /// Reconnect and ReInit clear it, so a failure during a connect attempt itself is thrown
        /// rather than starting an automatic reconnect.
        /// </summary>
        private bool RepublishMsgs = false;
        private string SessionStateFile = "";
        /// <summary>
        /// Seconds an unacknowledged MQTT 3.1.1 publication may wait before ProcessKeepAlive
        /// resends it; 0 turns republishing off, and the setting clamps negative input to 0.
        /// </summary>
        private int RepublishInterval = 60;
        /// <summary>
        /// Packet id of the latest QoS 1 or QoS 2 publish, reported as OutgoingPacketId; a QoS 0
        /// publish and ResetSession set it to -1.
        /// </summary>
        private int MessageId = -1;
        /// <summary>
        /// An empty id is filled in two ways: for MQTT 3.1.1 with a clean session
        /// CreateConnectPacket generates one, and for MQTT 5 a CONNACK carrying
        /// AssignedClientIdentifier supplies it. Either way the value is kept for later reconnects.
        /// </summary>
        private string ClientId = "";
        private string Username = "";
        private string Password = "";
        /// <summary>
        /// An empty WillTopic makes CreateConnectPacket drop the will QoS and retain bits and leave
        /// out the will fields entirely.
        /// </summary>
        private string WillTopic = "";
        private string WillPayload = "";
        //Bit 1: clean session, bits 3-4: will QoS, bit 5: will retain
        private int ConnectFlags = 2;
        /// <summary>
        /// Seconds, written into CONNECT. 0 disables both the PINGREQ schedule and the recording of
        /// packet timestamps.
        /// </summary>
        private int KeepAliveInterval = 0;
        //4: MQTT 3.1.1, 5: MQTT 5
        private int ConnectVer = 4;
        /// <summary>
        /// Every transport helper uses this object instead of the base class while UsingTunnel is
        /// true; ResetSession replaces it with a new instance.
        /// </summary>
        private WebSocketTransport mqttTunnelClient = null;
        /// <summary>
        /// Set by SetServerUri from the URI scheme and read by each transport helper to choose
        /// between the tunnel and the base connection.
        /// </summary>
        private bool UsingTunnel = false;
        /// <summary>
        /// Returned by GetWebSocketPath and passed to the tunnel client when OpenTransport opens
        /// it; ResetSession clears it.
        /// </summary>
        private string TunnelServerOptions = "";
        /// <summary>
        /// The URI last given to SetServerUri, which OpenTransport hands to whichever transport is
        /// selected.
        /// </summary>
        private string TunnelServerUrl = "";
        /// <summary>
        /// Names of the CONNECT properties (ConnectProperties setting); vals4conn holds the value
        /// at the same index, and every reader and writer walks the two lists in step.
        /// </summary>
        private StringList props4conn = new StringList();
        private StringList vals4conn = new StringList();
        /// <summary>
        /// Names of the will properties (WillProperties setting), written into CONNECT only when a
        /// will topic is set.
        /// </summary>
        private StringList props4will = new StringList();
        private StringList vals4will = new StringList();
        /// <summary>
        /// Names of the properties received in the latest CONNACK (ConnAckProperties setting);
        /// CheckServerLimits reads ReceiveMaximum, MaximumQoS and MaximumPacketSize from here.
        /// </summary>
        private StringList props4conn2 = new StringList();
        private StringList vals4conn2 = new StringList();
        /// <summary>
        /// DISCONNECT property names: the client sends them in its own MQTT 5 DISCONNECT, and a
        /// DISCONNECT from the server adds its properties to the same lists.
        /// </summary>
        private StringList props4conn3 = new StringList();
        private StringList vals4conn3 = new StringList();
        /// <summary>
        /// Properties set through OutgoingMessageProperties, ResponseTopic and TopicAlias.
        /// </summary>
        private StringList props4publish4client = new StringList();
        private StringList vals4publish4client = new StringList();
        /// <summary>
        /// Sent as the reason byte of an MQTT 5 DISCONNECT and overwritten by the code in a
        /// DISCONNECT received from the server.
        /// </summary>
        private int ReasonCode_Disconnect = 0;//The mqttDisconnectReasonCode
        private int SubscriptionIdentifier = 0;
        private string arrAliasRAP = "";
        private string arrAliasNL = "";
        private string arrAliasTopicName = "";
        /// <summary>
        /// Null unless the owner implements ClientCallbacks; every notification method checks for
        /// null, so events are then dropped without error.
        /// </summary>
        private ClientCallbacks mqttInterface = null;
        /// <summary>
        /// Queue for notifications raised on a thread other than epk; WaitForEvents loops until its
        /// H() check is true.
        /// </summary>
        private PacketSender mqttBlockMng = null;

        /// <summary>
        /// Constructor for the MQTTClient object
        /// </summary>
        /// <param name="owner">The object to use for notifications and events.</param>
        /// <param name="userTag">A user-defined object to be returned to the caller when events occur.</param>
        public MqttClient(object owner, object userTag)
            : base(owner, userTag)
        {

            // The owner is kept as the callback target only when it implements ClientCallbacks;
            // any other owner still receives base class handling but no MQTT callbacks.
            var isEAMQTTInterface = owner is ClientCallbacks;
            if (isEAMQTTInterface)
            {
                this.mqttInterface = (ClientCallbacks)owner;
            }
            // Both helpers receive this instance; the tunnel is created up front so the transport
            // helpers can use it without a null check.
            this.mqttBlockMng = new PacketSender(this);

            this.mqttTunnelClient = new WebSocketTransport(this);

            this.SetCharset("UTF-8");
            // 1883 is the standard MQTT port; ToggleTlsPort compares DT() with it and with 8883,
            // and Connect passes its own port argument to wX in the same way.
            this.wX(1883);
        }

        /// <summary>
        /// Determines if the client is connected to an MQTT server
        /// </summary>
        public override bool IsConnected()
        {
            // Both parts are needed: eszState reaches 2 only after an accepted CONNACK, so during
            // state 1 this stays false even with an open socket, which is what ends the wait loop
            // in PerformAction.
            var connected = (eszState == 2 && IsTransportConnected());
            return connected;
        }

        /// <summary>
        /// Connects to the MQTT server, or disconnects from it if connected.
        /// </summary>
        /// <param name="bConnect">TRUE to connect, otherwise FALSE to disconnect.</param>
        public void SetConnected(bool bConnect)
        {
            // Connecting does not check the current state; a second connect while in state 2
            // reaches PerformAction, which throws 104. Disconnecting while not connected does
            // nothing.
            if (bConnect)
            {
                // Reuses the stored URI and the value of DT() as the port, so a connect made here
                // goes to the same place as the previous Connect call.
                Connect(this.GetServerUri(), this.DT());
            }
            else if (IsConnected())
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Returns the WebSocket path used by an alternative broker.
        /// </summary>
        /// <return>The WebSocket path.</return>
        public string GetWebSocketPath()
        {
            // Passed by OpenTransport to the tunnel client; an empty value after ResetSession is
            // sent through unchanged.
            var value = this.TunnelServerOptions;
            return value;
        }

        /// <summary>
        /// Sets the URL of a alternative broker to connect to. Supports ws: and wss: schemes.
        /// </summary>
        /// <param name="value">URL of a alternative broker to connect to.</param>
        public void SetServerUri(string value)
        {
            // Check if the URL starts with either "ws://" or "wss://"
            this.UsingTunnel = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ws://", StringComparison.Ordinal) || value.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("wss://", StringComparison.Ordinal);

            this.TunnelServerUrl = value;
        }

        /// <summary>
        /// Returns the URL of the broker to connect to.
        /// </summary>
        /// <return>URL of the broker to connect to.</return>
        public string GetServerUri()
        {
            var value = this.TunnelServerUrl;
            return value;
        }

        /// <summary>
        /// Returns the keep-alive interval in seconds. Default value is 0.
        /// </summary>
        /// <return>keep-alive interval in seconds.</return>
        public override int GetKeepAliveInterval()
        {
            var value = this.KeepAliveInterval;
            return value;
        }

        /// <summary>
        /// Sets the keep-alive interval in seconds. Fails if already connected.
        /// Default value is 0.
        /// </summary>
        /// <param name="value">The keep-alive interval in seconds.</param>
        public override void SetKeepAliveInterval(int value)
        {
            // The interval is written into the CONNECT packet, so changes are refused in both the
            // connecting (1) and connected (2) states with error 212.
            if (eszState != 0)
            {
                throw new PgpException(212, "Cannot change KeepAliveInterval when already connected.");
            }
            this.KeepAliveInterval = value;
        }

        /// <summary>
        /// Gets the MQTT session clean session value.
        /// </summary>
        /// <return>The MQTT session clean session value.</return>
        public bool GetCleanSession()
        {
            // Bit value 2 is the clean session flag; the default ConnectFlags of 2 yields true,
            // and ResetSession restores it.
            var value = (this.ConnectFlags & 2) != 0;
            return value;
        }


        /// <summary>
        /// Gets the MQTT session WillRetain value.
        /// </summary>
        /// <return>The MQTT session WillRetain value.</return>
        public bool GetWillRetain()
        {
            // Bit value 32 is the will retain flag of CONNECT.
            var value = (this.ConnectFlags & 32) != 0;
            return value;
        }

        /// <summary>
        /// Sets the MQTT session WillRetain value.
        /// </summary>
        /// <param name="value">The value to set WillRetain to.</param>
        public void SetWillRetain(bool value)
        {
            // Will settings travel in CONNECT, so they are frozen with error 212 from the start of
            // a connect until the state returns to 0.
            if (eszState != 0)
            {
                throw new PgpException(212, "You cannot change WillRetain when already connected.");
            }
            if (value)
            {
                this.ConnectFlags |= 32;
            }
            else
            {
                this.ConnectFlags &= (~32);
            }
        }
        /// <summary>
        /// Gets the MQTT will QoS.
        /// </summary>
        /// <return>The MQTT session willQoS value.</return>
        public int GetWillQoS()
        {
            // Mask 24 keeps bits 3 and 4 and the shift moves them to 0..2; for example
            // ConnectFlags 18 (16 + 2) gives 16 >> 3 = 2.
            var value = ((this.ConnectFlags & 24) >> 3);
            return value;
        }

        /// <summary>
        /// Set the MQTT will QoS.
        /// </summary>
        /// <param name="value">The value to set WillQoS to.</param>
        public void SetWillQoS(int value)
        {
            if (eszState != 0)
            {
                throw new PgpException(212, "You cannot change WillQoS when already connected.");
            }

            // Validating before touching the flags means an invalid value such as 3 throws 505 and
            // leaves the current will QoS untouched.
            this.CheckQoS(value);
            // Both QoS bits are cleared first so that lowering the level works: from 18, setting 1
            // gives 18 & ~24 = 2, then 2 | 8 = 10, which GetWillQoS reads back as 1.
            this.ConnectFlags &= (~24);

            if (value > 0)
            {
                this.ConnectFlags |= (value << 3);
            }
        }
        /// <summary>
        /// Determines if the transport session is established and all leftover data has been sent.
        /// </summary>
        public override bool IsSessionEstablished()
        {
            // Leftover bytes from a partial write count as not established, so callers wait until
            // SendLeftoverData has emptied mqttSendData.
            var isConnected = (this.IsTransportReady() && this.mqttSendData.GetLength() == 0);
            return isConnected;
        }
        /// <summary>
        /// Determines whether the client connects using MQTT 5.
        /// </summary>
        /// <returns>True for MQTT 5, false for MQTT 3.1.1.</returns>
        public bool IsProtocolVersion5()
        {
            // ConnectVer picks between the MQTT 5 and 3.1.1 paths in every packet builder and
            // parser here; the ProtocolVersion setting only reads it.
            var connVer = (this.ConnectVer == 5);
            return connVer;
        }

        /// <summary>
        /// Gets or sets a named configuration setting.
        /// </summary>
        /// <param name="setting">The setting to get or set.</param>
        /// <return>The value of the setting when it is read, otherwise an empty string.</return>
        protected internal override string GetPropertyValue(SettingEntry setting)
        {
            byte[] rawPayload;
            MqttPacket packet;
            int iIndex;
            string value = "";

            // Each key is tried in order and the first match wins. A name-only setting is a read
            // that fills value; otherwise the branch applies the new value and returns an empty
            // string. Keys matched by no branch go to the tunnel client while UsingTunnel is true,
            // and to the base class otherwise.
            if (setting.MatchesKey("ProtocolVersion"))
            {
                if (setting.IsNameOnly())
                {
                    // There is no write branch, so writing ProtocolVersion is accepted silently
                    // and changes nothing.
                    value = (this.ConnectVer.ToString());
                }
            }
            else if (setting.MatchesKey("WillQoS"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.GetWillQoS().ToString());
                }
                else
                {
                    // Goes through SetWillQoS, so range checking and the refusal while connecting
                    // or connected apply here too.
                    this.SetWillQoS(setting.GetInteger());
                }
            }
            else if (setting.MatchesKey("WillRetain"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.GetWillRetain().ToString());
                }
                else
                {
                    this.SetWillRetain(setting.GetBool());
                }
            }
            else if (setting.MatchesKey("Retain"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.Retain.ToString());
                }
                else
                {
                    this.Retain = setting.GetBool();
                }
            }
            else if (setting.MatchesKey("Duplicate"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.Duplicate.ToString());
                }
                else
                {
                    this.Duplicate = setting.GetBool();
                }
            }
            else if (setting.MatchesKey("SessionPresent"))
            {
                // Read while not connected, the result is an empty string rather than False.
                if (setting.IsNameOnly() && this.IsConnected())
                {
                    value = (this.SessionPresent.ToString());
                }

            }
            else if (setting.MatchesKey("TopicDelimiter"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.TopicDelimiter ?? "");
                }
                else
                {
                    this.TopicDelimiter = setting.GetValueAsString();
                }
            }
            else if (setting.MatchesKey("TopicQoSArray"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.TopicQoSArray ?? "");
                }
                else
                {
                    this.TopicQoSArray = setting.GetValueAsString();
                }
            }
            else if (setting.MatchesKey("LogLevel"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.JW().ToString());
                }
                else
                {
                    // LogLevel reads JW() and writes XJ; that same JW() value gates Log and
                    // LogPacket.
                    this.XJ(setting.GetInteger());
                }
            }
            else if (setting.MatchesKey("AutoReconnect"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.AutoReconnect.ToString());
                }
                else
                {
                    this.AutoReconnect = setting.GetBool();
                }
            }
            else if (setting.MatchesKey("SessionStateFile"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.SessionStateFile ?? "");
                }
                else
                {
                    this.SessionStateFile = setting.GetValueAsString();
                }
            }
            else if (setting.MatchesKey("RepublishInterval"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.RepublishInterval.ToString());
                }
                else
                {
                    this.RepublishInterval = setting.GetInteger();
                    // Clamping turns a negative interval into 0, the value that switches
                    // republishing off: -5 is stored as 0.
                    if (this.RepublishInterval < 0)
                    {
                        this.RepublishInterval = 0;
                    }
                }
            }
            else if (setting.MatchesKey("SendCustomPacket"))
            {
                // Only a write does anything: the value is turned into bytes by StringUtil.nw,
                // wrapped as an MqttPacket and sent at once through SendPacket, so leftover
                // flushing and the MQTT 5 server limit checks apply as for any packet.
                if (!setting.IsNameOnly())
                {

                    rawPayload = StringUtil.nw(setting.GetValue());
                    packet = new MqttPacket(rawPayload);
                    this.SendPacket(packet);
                }
            }
            else if (setting.MatchesKey("OutgoingPacketId") && setting.IsNameOnly())
            {
                // The IsNameOnly test is part of the condition, so a write with this key matches
                // no branch here and falls through the chain to the tunnel or base class handler;
                // the same holds for ConnAckProperties and the IncomingUserProp keys.
                value = (this.MessageId.ToString());
            }
            else if (setting.MatchesKey("ConnectProperties"))
            {
                if (setting.IsNameOnly())
                {
                    // PropertiesFromJson clears both lists before parsing, so each write replaces
                    // the whole set and an empty value removes every property.
                    value = (PropertiesToJson(this.props4conn, this.vals4conn));
                }
                else
                {
                    PropertiesFromJson(setting.GetValueAsString(), this.props4conn, this.vals4conn);
                }
            }
            else if (setting.MatchesKey("ConnAckProperties") && setting.IsNameOnly())
            {
                // Read only; ProcessPacket fills these lists from the CONNACK.
                value = (PropertiesToJson(this.props4conn2, this.vals4conn2));
            }
            else if (setting.MatchesKey("DisconnectProperties"))
            {
                if (setting.IsNameOnly())
                {
                    value = (PropertiesToJson(this.props4conn3, this.vals4conn3));
                }
                else
                {
                    PropertiesFromJson(setting.GetValueAsString(), this.props4conn3, this.vals4conn3);
                }
            }
            else if (setting.MatchesKey("DisconnectReasonCode"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.ReasonCode_Disconnect.ToString());
                }
                else
                {
                    this.ReasonCode_Disconnect = setting.GetInteger();
                }
            }
            else if (setting.MatchesKey("WillProperties"))
            {
                if (setting.IsNameOnly())
                {
                    value = (PropertiesToJson(this.props4will, this.vals4will));
                }
                else
                {
                    PropertiesFromJson(setting.GetValueAsString(), this.props4will, this.vals4will);
                }
            }
            else if (setting.MatchesKey("SubscriptionIdentifier"))
            {
                if (setting.IsNameOnly())
                {
                    value = (this.SubscriptionIdentifier.ToString());
                }
                else
                {
                    this.SubscriptionIdentifier = setting.GetInteger();
                }
            }
            else if (setting.MatchesKey("TopicNLArray"))
            {
                if (setting.IsNameOnly())
                {
                    value = this.arrAliasNL;
                }
                else
                {
                    this.arrAliasNL = setting.GetValueAsString();
                }
            }
            else if (setting.MatchesKey("TopicRAPArray"))
            {
                if (setting.IsNameOnly())
                {
                    value = this.arrAliasRAP;
                }
                else
                {
                    this.arrAliasRAP = setting.GetValueAsString();
                }
            }
            else if (setting.MatchesKey("TopicRHArray"))
            {
                if (setting.IsNameOnly())
                {
                    value = this.arrAliasTopicName;
                }
                else
                {
                    this.arrAliasTopicName = setting.GetValueAsString();
                }
            }
            else if (setting.MatchesKey("OutgoingMessageProperties"))
            {
                if (setting.IsNameOnly())
                {
                    value = (PropertiesToJson(this.props4publish4client, this.vals4publish4client));
                }
                else
                {
                    PropertiesFromJson(setting.GetValueAsString(), this.props4publish4client, this.vals4publish4client);
                }
            }
            else if (setting.MatchesKey("ClientTopicAliasMax"))
            {
                if (setting.IsNameOnly())
                {
                    // Stored as an ordinary CONNECT property, so WriteProperties sends it as
                    // identifier 34; reading returns "0" when it was never set.
                    iIndex = FindProperty(this.props4conn, "ClientTopicAliasMax");
                    value = iIndex >= 0 ? this.vals4conn.GetItem(iIndex) : "0";
                }
                else
                {
                    SetProperty(this.props4conn, this.vals4conn, "ClientTopicAliasMax", (setting.GetInteger()).ToString());
                }
            }
            else if (setting.MatchesKey("ServerTopicAliasMax"))
            {
                if (setting.IsNameOnly())
                {
                    // The CONNACK parser first names identifier 34 TopicAliasMaximum and then puts
                    // ServerTopicAliasMax at that index, which is the name looked up here; without
                    // a CONNACK value the read returns "0".
                    iIndex = FindProperty(this.props4conn2, "ServerTopicAliasMax");
                    value = iIndex >= 0 ? this.vals4conn2.GetItem(iIndex) : "0";
                }
                else
                {
                    // A write edits the CONNACK side lists, the same ones CheckServerLimits
                    // consults.
                    SetProperty(this.props4conn2, this.vals4conn2, "ServerTopicAliasMax", (setting.GetInteger()).ToString());
                }
            }
            else if (setting.MatchesKey("ResponseTopic"))
            {
                if (setting.IsNameOnly())
                {
                    iIndex = FindProperty(this.props4publish4client, "ResponseTopic");
                    // Unlike the alias limits, an absent ResponseTopic reads as an empty string.
                    value = iIndex >= 0 ? this.vals4publish4client.GetItem(iIndex) : "";
                }
                else
                {
                    SetProperty(this.props4publish4client, this.vals4publish4client, "ResponseTopic", setting.GetValueAsString());
                }
            }
            else if (setting.MatchesKey("SessionExpInterval"))
            {
                if (setting.IsNameOnly())
                {
                    iIndex = FindProperty(this.props4conn, "SessionExpInterval");
                    // An absent SessionExpInterval reads as an empty string, not "0".
                    value = iIndex >= 0 ? this.vals4conn.GetItem(iIndex) : "";
                }
                else
                {
                    SetProperty(this.props4conn, this.vals4conn, "SessionExpInterval", (setting.GetInteger()).ToString());
                }
            }
            else if (setting.MatchesKey("TopicAlias"))
            {
                if (setting.IsNameOnly())
                {
                    iIndex = FindProperty(this.props4publish4client, "TopicAlias");
                    value = iIndex >= 0 ? this.vals4publish4client.GetItem(iIndex) : "0";
                }
                else
                {
                    SetProperty(this.props4publish4client, this.vals4publish4client, "TopicAlias", (setting.GetInteger()).ToString());
                }
            }
            else if (setting.MatchesKey("OutgoingUserPropCount"))
            {
                StringList userPropertyLabelArray = new StringList();
                StringList userPropertyValueArray = new StringList();
                // g and y are called with two fresh lists around the change; the count, name and
                // value settings share this pattern.
                this.outgoingMessage.g(userPropertyLabelArray, userPropertyValueArray);
                if (setting.IsNameOnly())
                {
                    value = (userPropertyLabelArray.Count().ToString());
                }
                else
                {
                    // A write removes the pair at the given position from both lists, for example
                    // writing 1 drops the second name and its value.
                    userPropertyLabelArray.RemoveItemAt(setting.GetInteger());
                    userPropertyValueArray.RemoveItemAt(setting.GetInteger());

                    this.outgoingMessage.y(userPropertyLabelArray, userPropertyValueArray);
                }
            }
            else if (setting.MatchesKey("OutgoingUserPropName"))
            {
                StringList userPropertyLabelArray = new StringList();
                StringList userPropertyValueArray = new StringList();
                this.outgoingMessage.g(userPropertyLabelArray, userPropertyValueArray);
                if (setting.IsNameOnly())
                {
                    // Name and value reads use setting.GetIndex() as the position, while the count
                    // write above uses GetInteger().
                    value = (userPropertyLabelArray.GetItem(setting.GetIndex()));
                }
                else
                {
                    // Only the label list is given the new entry here; the value list is passed
                    // back unchanged.
                    userPropertyLabelArray.InsertAt(setting.GetIndex(), setting.GetValueAsString());

                    this.outgoingMessage.y(userPropertyLabelArray, userPropertyValueArray);
                }
            }
            else if (setting.MatchesKey("OutgoingUserPropValue"))
            {
                StringList userPropertyLabelArray = new StringList();
                StringList userPropertyValueArray = new StringList();
                this.outgoingMessage.g(userPropertyLabelArray, userPropertyValueArray);
                if (setting.IsNameOnly())
                {
                    value = (userPropertyValueArray.GetItem(setting.GetIndex()));
                }
                else
                {
                    userPropertyValueArray.InsertAt(setting.GetIndex(), setting.GetValueAsString());

                    this.outgoingMessage.y(userPropertyLabelArray, userPropertyValueArray);
                }
            }
            else if (setting.MatchesKey("IncomingUserPropCount") && setting.IsNameOnly())
            {
                StringList userPropertyLabelArray = new StringList();
                StringList userPropertyValueArray = new StringList();
                // Reads from incomingMessage, which each received PUBLISH replaces, so after a
                // newer message arrives the earlier message's user properties can no longer be
                // read.
                this.incomingMessage.g(userPropertyLabelArray, userPropertyValueArray);
                value = (userPropertyLabelArray.Count().ToString());

            }
            else if (setting.MatchesKey("IncomingUserPropName") && setting.IsNameOnly())
            {
                StringList userPropertyLabelArray = new StringList();
                StringList userPropertyValueArray = new StringList();
                this.incomingMessage.g(userPropertyLabelArray, userPropertyValueArray);
                value = (userPropertyLabelArray.GetItem(setting.GetIndex()));
            }
            else if (setting.MatchesKey("IncomingUserPropValue") && setting.IsNameOnly())
            {
                StringList userPropertyLabelArray = new StringList();
                StringList userPropertyValueArray = new StringList();
                this.incomingMessage.g(userPropertyLabelArray, userPropertyValueArray);
                value = (userPropertyValueArray.GetItem(setting.GetIndex()));
            }
            else if (setting.MatchesKey("FirewallTunnelDigestAuthURI"))
            {
                // This key goes to the base class even while the tunnel is in use, unlike other
                // unmatched keys below.
                value = base.GetPropertyValue(setting);
            }
            else if (this.UsingTunnel)
            {
                // With a tunnel, unmatched keys go only to the tunnel client, not to the base
                // class.
                value = this.mqttTunnelClient.GetPropertyValue(setting);
            }
            else
            {
                value = base.GetPropertyValue(setting);
            }
            return value;
        }
        /// <summary>
        /// Sets the MQTT session attributes to their defaults.
        /// </summary>
        public override void ResetSession()
        {
            // The base session is reset first, then every MQTT setting returns to its constructor
            // default. Clearing the four queues drops any QoS handshakes in progress, so nothing
            // queued is resent on a later connect. ReInit runs last and puts the connection state
            // back to disconnected.
            base.ResetSession();
            this.ConnectFlags = 2;
            this.KeepAliveInterval = 0;
            this.ConnectVer = 4;
            this.ClientId = "";
            this.WillTopic = "";
            this.WillPayload = "";
            this.Username = "";
            this.Password = "";
            this.ProtocolVersion = 1;
            this.Retain = false;
            this.Duplicate = false;
            this.TopicDelimiter = ",";
            this.TopicQoSArray = "";
            this.arrOutgoingMessages.Clear();
            this.arrIncomingMessages.Clear();
            this.arrSubUnsubQueue.Clear();
            this.arrOutgoingQoS12Messages.Clear();
            this.AutoReconnect = false;
            this.SessionStateFile = "";
            this.UsingTunnel = false;
            // A new tunnel object replaces the old one, dropping any settings the tunnel client
            // held, and UsingTunnel is false until SetServerUri sees a ws or wss URI again.
            this.mqttTunnelClient = new WebSocketTransport(this);
            this.RepublishInterval = 60;
            this.TunnelServerOptions = "";
            this.TunnelServerUrl = "";
            this.SetCharset("UTF-8");
            this.MessageId = -1;
            this.wX(1883);
            //Initialize MQTT 5 Properties and Variables
            this.props4conn.Clear();
            this.vals4conn.Clear();
            this.props4will.Clear();
            this.vals4will.Clear();
            this.props4conn2.Clear();
            this.vals4conn2.Clear();
            this.props4conn3.Clear();
            this.vals4conn3.Clear();
            this.props4publish4client.Clear();
            this.vals4publish4client.Clear();
            this.ReasonCode_Disconnect = 0;
            this.SubscriptionIdentifier = 0;
            this.arrAliasRAP = "";
            this.arrAliasNL = "";
            this.arrAliasTopicName = "";
            // ReInit clears only connection-scoped state, which is why the configuration resets
            // above are done here separately.
            this.ReInit();
        }
        /// <summary>
        /// Re-initializes the MQTT connection state to its defaults.
        /// </summary>
        private void ReInit()
        {
            // Resets only per-connection state, leaving configuration and the message queues
            // intact; OnConnectionLost relies on this so that unacknowledged messages survive a
            // dropped connection and are resent by the next connect.
            this.SessionPresent = false;
            this.eszState = 0;
            this.mqttRecvData.Reset();
            this.IncomingCtrlPacketTime = 0;
            this.OutgoingCtrlPacketTime = 0;
            this.KeepAliveCounter = 0;
            this.RepublishMsgs = false;
            this.mqttSendData.Reset();
            this.eszSendState = 0;
        }
        /// <summary>
        /// Disconnects from the MQTT server and closes the connection.
        /// </summary>
        public override void CloseConnection()
        {
            object lockObject = null;

            bool lockObjectTaken = false;
            try
            {
                // SyncRoot is held for the whole close so that no packet processing interleaves
                // with the DISCONNECT.
                Monitor.Enter(lockObject = this.SyncRoot, ref lockObjectTaken);
                try
                {
                    // A failed DISCONNECT is swallowed so that JI() below still runs.
                    this.SetConnected(false);
                }
                catch (PgpException)
                {
                }

                this.JI();
            }
            finally
            {
                if (lockObjectTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Reconnects to the current server.
        /// </summary>
        public override void ReconnectNow()
        {
            // Same path as SetConnected(true): the stored URI with DT() as the port.
            Connect(this.GetServerUri(), this.DT());
        }

        /// <summary>
        /// Connect to the MQTT server at the given address using the given port.
        /// </summary>
        /// <param name="serverUri">The Host Name, IP address or WebSocket URL to which we're connecting</param>
        /// <param name="port">The TCP port number to use</param>
        public override void Connect(string serverUri, int port)
        {
            // Cleared before anything else so that a failure inside this connect is thrown to the
            // caller instead of being taken over by the automatic reconnect in ProcessKeepAlive.
            this.RepublishMsgs = false;

            // The URI is applied first because it decides UsingTunnel, and every transport helper
            // PerformAction calls depends on that choice.
            this.SetServerUri(serverUri);

            this.wX(port);

            // CreateConnectPacket runs before PerformAction takes the lock, so a missing ClientId
            // without a clean session throws 202 before any transport work starts.
            this.PerformAction(0, this.CreateConnectPacket());

        }

        /// <summary>
        /// Disconnects (cleanly) from an MQTT server.
        /// </summary>
        public override void Disconnect()
        {
            // The DISCONNECT packet is built even when not connected; PerformAction then ignores
            // it because case 4 only acts while connected.
            this.RepublishMsgs = false;

            this.PerformAction(4, this.CreateDisconnectPacket());
        }


        /// <summary>
        /// Toggles the default SSL connection port (1883 or 8883).
        /// </summary>
        public override void ToggleTlsPort()
        {
            // Only the two standard ports are swapped; a custom port is left alone. After the
            // first branch switches to 8883 the second cannot flip it back, because it needs Gc()
            // to be false.
            if (this.Gc() && this.DT() == 1883)
            {
                this.wX(8883);
            }

            if (!this.Gc() && this.DT() == 8883)
            {
                this.wX(1883);
            }
        }


        /// <summary>
        /// Processes data received from the server.
        /// </summary>
        /// <param name="bytData">Received data.</param>
        /// <param name="bVerify">Not used.</param>
        public override void OnDataReceived(byte[] bytData, bool bVerify)
        {
            MqttPacket mqttMessage;

            // Data is appended before parsing so that a packet split across several reads is
            // completed by the later read.
            this.mqttRecvData.Append(bytData);//Push the rawData to the receiveBuffer

            mqttMessage = null;

            // Every non-null result of MqttPacket.T is handled in arrival order before the method
            // returns; bytes not yet forming a packet stay in mqttRecvData for the next call.
            while (
                (mqttMessage = MqttPacket.T(this.mqttRecvData)) != null)
            {
                this.ProcessPacket(mqttMessage);
            }
        }
        /// <summary>
        /// Forwards the connection result to the callbacks.
        /// </summary>
        /// <param name="lErrorCode"></param>
        /// <param name="sdjMsg"></param>
        public override void OnConnAck(int lErrorCode, string sdjMsg)
        {
            if (this.mqttInterface != null)
            {
                // A success report (0, "OK") is forwarded only once the session is fully
                // connected; errors are always forwarded. PerformAction raises the success report
                // after its wait loop, when IsConnected already holds.
                if (lErrorCode != 0 || !sdjMsg.Equals("OK") || this.IsConnected())
                {
                    mqttInterface.Cn(lErrorCode, sdjMsg);
                }
            }
        }

        /// <summary>
        /// Forwards a connection status change to the callbacks.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="code"></param>
        /// <param name="description"></param>
        /// <param name="reserved"></param>
        public override void OnConnectionStatus(string message, int code, string description, string reserved)
        {
            if (this.mqttInterface != null)
            {
                this.mqttInterface.Ik(message, code, description);
            }
        }

        /// <summary>
        /// Resets the connection state and forwards the loss of the connection to the callbacks.
        /// </summary>
        /// <param name="lErrorCode"></param>
        /// <param name="sdjMsg"></param>
        public override void OnConnectionLost(int lErrorCode, string sdjMsg)
        {
            // State is reset before the callback runs, so a handler that checks IsConnected
            // already sees the client as disconnected.
            this.ReInit();
            if (this.mqttInterface != null)
            {
                mqttInterface.CW(lErrorCode, sdjMsg);
            }

        }

        /// <summary>
        /// Forwards an error to the callbacks.
        /// </summary>
        /// <param name="lErrorCode"></param>
        /// <param name="sdjMsg"></param>
        public override void OnError(int lErrorCode, string sdjMsg)
        {
            if (this.mqttInterface != null)
            {
                mqttInterface.Cl(lErrorCode, sdjMsg);
            }
        }

        /// <summary>
        /// Called when the transport is ready to send more data.
        /// </summary>
        public override void OnSendComplete()
        {
            // Leftover bytes mean the write did not finish. A client marked as blocked (1) is
            // moved to 2, which tells ProcessKeepAlive to try sending the rest; only an empty
            // buffer is reported to the owner through Ypp.
            if (this.mqttSendData.GetLength() > 0)
            {
                if (this.eszSendState == 1)
                {
                    this.eszSendState = 2;
                }
            }
            else
            {
                if (this.mqttInterface != null)
                {
                    this.mqttInterface.Ypp();
                }
            }
        }


        /// <summary>
        /// Forwards a log message to the callbacks.
        /// </summary>
        /// <param name="logLevel"></param>
        /// <param name="message"></param>
        /// <param name="verb"></param>
        public override void OnLog(int logLevel, string message, string verb)
        {
            if (this.mqttInterface != null)
            {
                this.mqttInterface.Ir(logLevel, message, verb);
            }

        }

        /// <summary>
        /// Passes a publish notification to the callbacks, on the owning thread.
        /// </summary>
        /// <param name="messageId">The message id</param>
        /// <param name="tszTopicName">The message topic</param>
        /// <param name="lQos">The Quality of Service to use for delivery (0 : QoS 0; 1 : QoS 1; 2 : QoS 2)</param>
        /// <param name="baPayload">The message payload</param>
        /// <param name="bRetain">Retain the message on the server</param>
        /// <param name="bDup">Mark this message as a duplicate</param>
        public void SendPublish(int messageId, string tszTopicName, int lQos, byte[] baPayload, bool bRetain, bool bDup)
        {
            // Called from a thread other than the one held in epk, the notification is queued on
            // mqttBlockMng and this thread blocks in WaitForEvents until the queue is drained. On
            // the epk thread, or when epk is null, the callback runs directly. The other Send and
            // Notify methods below follow the same pattern.
            if (this.epk != null && SystemUtil.GetCurrentThread() != this.epk)
            {
                this.mqttBlockMng.j(messageId, tszTopicName, lQos, baPayload, bRetain, bDup);
                this.WaitForEvents();
            }
            else
            {
                if (this.mqttInterface != null)
                {
                    this.mqttInterface.Yh(messageId, tszTopicName, lQos, baPayload, bRetain, bDup);
                }
            }
        }


        /// <summary>
        /// Passes a subscription result to the callbacks, on the owning thread.
        /// </summary>
        /// <param name="tszTopicName">The subscribed topic</param>
        /// <param name="lQos">The granted Quality of Service (0 : QoS 0; 1 : QoS 1; 2 : QoS 2)</param>
        /// <param name="subscrRC">The subscription reason code</param>
        public void SendSubscribe(string tszTopicName, int lQos, int subscrRC)
        {
            if (this.epk != null && SystemUtil.GetCurrentThread() != this.epk)
            {
                this.mqttBlockMng.K(tszTopicName, lQos, subscrRC);
                this.WaitForEvents();
            }
            else
            {
                if (this.mqttInterface != null)
                {
                    this.mqttInterface.IC(tszTopicName, lQos, subscrRC);
                }
            }
        }

        /// <summary>
        /// Passes an unsubscription result to the callbacks, on the owning thread.
        /// </summary>
        /// <param name="tszTopicName">The unsubscribed topic</param>
        /// <param name="unsubscrRC">The unsubscription reason code</param>
        public void SendUnsubscribe(string tszTopicName, int unsubscrRC)
        {
            if (this.epk != null && SystemUtil.GetCurrentThread() != this.epk)
            {
                this.mqttBlockMng.O(tszTopicName, unsubscrRC);
                this.WaitForEvents();
            }
            else
            {
                if (this.mqttInterface != null)
                {
                    this.mqttInterface.Cp(tszTopicName, unsubscrRC);
                }
            }
        }

        /// <summary>
        /// Passes the status of a publication to the callbacks, on the owning thread.
        /// </summary>
        public void NotifyPublishStatus(int iRemoteSocket, int packetType, int resIndex, int resCode)
        {
            if (this.epk != null && SystemUtil.GetCurrentThread() != this.epk)
            {
                this.mqttBlockMng.a(iRemoteSocket, packetType, resIndex, resCode);
                WaitForEvents();
            }
            else
            {
                if (this.mqttInterface != null)
                {
                    this.mqttInterface.pm(iRemoteSocket, packetType, resIndex, resCode);
                }
            }
        }

        /// <summary>
        /// Passes a completed message to the callbacks, on the owning thread.
        /// </summary>
        public void NotifyReceived(int iIncomingMessageID, string sdjTopicName, int iMessageQoS, byte[] byaPayload, bool bRetain, bool bDup)
        {
            if (this.epk != null && SystemUtil.GetCurrentThread() != this.epk)
            {
                this.mqttBlockMng.s(iIncomingMessageID, sdjTopicName, iMessageQoS, byaPayload, bRetain, bDup);
                this.WaitForEvents();
            }
            else
            {
                if (this.mqttInterface != null)
                {
                    this.mqttInterface.Yu(iIncomingMessageID, sdjTopicName, iMessageQoS, byaPayload, bRetain, bDup);
                }
            }
        }

        /// <summary>
        /// Wakes up waiting threads and waits until all queued notifications have been delivered.
        /// </summary>
        protected internal override void WaitForEvents()
        {
            // Waiting threads are woken first so that the epk thread can drain the queue. The loop
            // then waits on SyncRoot in 20 ms slices and stops once mqttBlockMng.H() is true or a
            // PendingError is recorded, so a failed connection does not leave the caller waiting
            // forever.
            SystemUtil.PulseAll(this.SyncRoot);
            while (this.PendingError == null && !this.mqttBlockMng.H())
            {
                SystemUtil.WaitMonitor(this.SyncRoot, 20);
            }
        }



        /// <summary>
        /// Processes transport events, sends leftover data, keep-alive pings and republishes messages.
        /// </summary>
        internal override void ProcessKeepAlive(int actionType)
        {
            try
            {
                // Transport processing runs before the lock below is taken; any packets it
                // delivers are handled by ProcessPacket, which takes the lock itself.
                this.ProcessTransport(actionType);
            }
            catch (PgpException e)
            {
                //If ConnectionLost, and AutoReconnect, Reconnect, and do not call back
                if (this.RepublishMsgs && this.AutoReconnect)
                {
                    // Automatic reconnect applies only after a completed connect (RepublishMsgs)
                    // and with AutoReconnect enabled; the error still reaches OnError, and
                    // Reconnect then loops until a connect succeeds.
                    this.OnError(e.w(), e.N());
                    this.Reconnect();
                }
                else
                {
                    throw e;
                }
            }
            finally
            {
                if (SystemUtil.GetCurrentThread() == this.epk)
                {
                    // Runs only on the epk thread and whether or not the transport threw, so
                    // notifications queued by other threads are still processed on the owning
                    // thread.
                    this.mqttBlockMng.M();
                }
            }

            //Scheduled Job
            object lockObject = null;
            bool lockObjectTaken = false;
            try
            {
                Monitor.Enter(lockObject = this.SyncRoot, ref lockObjectTaken);

                // All scheduled work is skipped unless the MQTT session is fully connected.
                if (this.IsConnected() == true)
                {
                    bool bDisconnect = false;

                    // State 2 is set by OnSendComplete when the transport can take more data after
                    // a would-block. A failure here, including another would-block, sets
                    // bDisconnect, which skips pings and republishing for this round; the state
                    // stays 2, so the send is tried again on the next call.
                    if (this.eszSendState == 2)
                    {
                        //Try to send leftover bytes, if any.
                        try
                        {
                            this.SendLeftoverData();
                        }
                        catch (Exception)
                        {
                            bDisconnect = true;
                        }

                        if (!bDisconnect)
                        {

                            // With the buffer now empty, OnSendComplete reports completion to the
                            // owner before the send state returns to idle.
                            this.OnSendComplete();
                            this.eszSendState = 0;//Not sending anymore.

                        }
                    }


                    //Try to send KeepAlive Ping
                    if (this.GetKeepAliveInterval() > 0 && !bDisconnect)
                    {
                        // Example with an interval of 30 s (30000 ms): a PINGREQ goes out when no
                        // ping is outstanding and nothing has arrived for over 30000 ms, or when
                        // nothing has been sent for over 30000 ms. Because SendPacket also
                        // refreshes OutgoingCtrlPacketTime, unanswered pings repeat at most every
                        // 30 s.
                        var now = IoUtil.GetUnixMillis();

                        if ((this.KeepAliveCounter == 0 && now - this.IncomingCtrlPacketTime > this.GetKeepAliveInterval() * 1000) ||
                                (now - this.OutgoingCtrlPacketTime > this.GetKeepAliveInterval() * 1000))
                        {
                            this.SendPacket(new MqttPacket(12));//PINGREQ
                            // Holds the time the first unanswered ping was sent. A PINGRESP resets it to 0.
                            if (this.KeepAliveCounter == 0)
                            {
                                this.KeepAliveCounter = now;
                            }
                        }
                        // The deadline runs from the first unanswered ping: a ping sent at 100000
                        // with no PINGRESP fails at any check after 130000. The client then sends
                        // DISCONNECT and throws 201 to the ProcessKeepAlive caller.
                        if (this.KeepAliveCounter > 0 && (now - this.KeepAliveCounter > this.GetKeepAliveInterval() * 1000))
                        {
                            this.Disconnect();
                            throw new PgpException(201, "MQTT server failed to send PINGRESP within " + this.GetKeepAliveInterval() + " seconds.");
                        }

                    }

                    //Try to republish messages if any
                    if (this.RepublishInterval > 0 && !bDisconnect && IsProtocolVersion5() == false)
                    {
                        // Only MQTT 3.1.1 republishes on a timer. With an interval of 60 s and now
                        // = 500000, expiredTime is 440000, so a message whose w() is 430000 is
                        // resent and one at 450000 is not.
                        long expiredTime = IoUtil.GetUnixMillis() - this.RepublishInterval * 1000;

                        for (int i = 0; i < this.arrOutgoingMessages.Count; i++)
                        {
                            PublishPacket mqttOutgoingMsg = (PublishPacket)this.arrOutgoingMessages[i];
                            if (expiredTime > mqttOutgoingMsg.w())
                            {
                                // ResendMessage decides by the message's handshake state whether
                                // the PUBLISH or a PUBREL goes out.
                                this.ResendMessage(mqttOutgoingMsg, "RepublishInterval expired: ");
                            }
                        }
                    }

                }

            }
            finally
            {
                if (lockObjectTaken)
                {
                    Monitor.Exit(lockObject);
                }

            }
        }

        /// <summary>
        /// Performs an MQTT action.
        /// </summary>
        /// <param name="dMessageType">0: connect, 1: publish, 2: subscribe, 3: unsubscribe, 4: disconnect</param>
        /// <param name="rawPayload">The packet to send</param>
        private void PerformAction(int dMessageType, MqttPacket rawPayload)
        {
            object lockObject = null;
            bool lockObjectTaken = false;
            try
            {
                Monitor.Enter(lockObject = this.SyncRoot, ref lockObjectTaken);

                // The transport is checked under the lock before any action, so a transport fault
                // is raised before state or queues are touched.
                this.CheckTransportState();

                switch (dMessageType)
                {
                    case 0://CONNECT
                        // Only state 2 is refused; a new CONNECT during state 1 is not rejected by
                        // this check.
                        if (this.eszState == 2)
                        {
                            throw new PgpException(104, "Already connected. To reconnect, close the current connection first.");
                        }

                        //This is a connect request, we need to set the timeout in the Base Class
                        var saveTimeout = this.Jp();
                        // The connect wait uses a temporary value: Jk() when positive, otherwise
                        // 60 when Jp() is 0. For example Jp() = 0 and Jk() = 0 run the connect
                        // with 60 and restore 0 afterwards in finally. The success path restores
                        // the value before resending so that the resend runs under the caller's
                        // setting.
                        if (this.Jk() > 0)
                        {
                            this.XB(this.Jk());
                        }
                        else if (this.Jp() == 0)
                        {
                            this.XB(60);
                        }

                        try
                        {
                            // State 1 is set only after the transport opens, so a failed open
                            // leaves the client disconnected, and CONNACK handling requires state
                            // 1 to accept the reply.
                            this.OpenTransport(true);

                            this.eszState = 1;

                            this.SendPacket(rawPayload);

                            // Jh() is pumped until ProcessPacket has accepted the CONNACK and set
                            // state 2, or the transport drops, which throws 1120. A rejected
                            // CONNACK is recorded on the transport rather than thrown from
                            // ProcessPacket.
                            while (!this.IsConnected())
                            {
                                this.Jh();
                                if (!this.IsTransportConnected())
                                {
                                    throw new PgpException(1120, "Connection dropped by remote host.");
                                }
                            }

                            this.OnConnectionStatus("Connected to MQTT server.", 0, "OK", "");
                            this.OnConnAck(0, "OK");
                            // From this point a later transport failure may trigger automatic
                            // reconnect, and messages left from the previous connection are resent
                            // before Connect returns.
                            this.RepublishMsgs = true;
                            this.XB(saveTimeout);
                            this.ResendOutgoingMessages();
                        }
                        catch (PgpException saveException)
                        {
                            // On any failure the state returns to 0 and the owner is told with the
                            // exception's code and message before it is rethrown.
                            this.eszState = 0;
                            this.OnConnectionStatus("Disconnected from MQTT server.", saveException.w(), saveException.N(), "");
                            throw saveException;
                        }
                        finally
                        {
                            this.XB(saveTimeout);
                        }

                        break;

                    case 4://DISCONNECT
                        // DISCONNECT is sent before the transport is closed so the server can
                        // receive it; when not connected, nothing is sent and no status is raised.
                        if (this.IsConnected())
                        {
                            this.SendPacket(rawPayload);

                            this.OpenTransport(false);

                            this.eszState = 0;
                            this.OnConnectionStatus("Disconnected from MQTT server.", 0, "OK", "");
                        }

                        break;

                    case 1://PUBLISH
                        //Queue and send the message in a non-blocking manner
                        if (!IsConnected())
                        {
                            throw new PgpException(1117, "Action impossible while not connected.");
                        }

                        // The packet is sent before it is tracked, so CheckServerLimits compares
                        // ReceiveMaximum with the count that excludes this message. With a limit
                        // of 2 and two messages pending, 2 < 2 is false and the send proceeds; the
                        // next publish sees 3 pending and throws 500.
                        this.SendPacket(rawPayload);

                        // y() is the value ProcessPacket switches on as QoS. QoS 1 and 2
                        // publications are tracked under the state codes named by the comment
                        // below, mapping QoS 2 to 1 and QoS 1 to 0.
                        if (rawPayload.y() > 0)//Create a tracking item for sent packet that requires further ack or response packet
                        {
                            ((PublishPacket)rawPayload).y(rawPayload.y() == 2 ? 1 : 0);//OUTGOING_WAIT_PUBREC/OUTGOING_WAIT_PUBACK

                            this.arrOutgoingMessages.Add(rawPayload);
                            this.MessageId = rawPayload.a();
                            // A positive Jp() makes publishing blocking: Jh() is pumped until the
                            // whole outgoing queue is empty, including older messages still
                            // pending.
                            if (this.Jp() > 0)
                            {
                                while (this.arrOutgoingMessages.Count > 0)
                                {
                                    this.Jh();
                                }
                            }
                        }
                        else
                        {
                            // QoS 0 gets no acknowledgement, so completion is reported at once
                            // with id -1 through the same notification that PUBACK and PUBCOMP use
                            // for tracked messages.
                            PublishPacket sentMessage = (PublishPacket)rawPayload;
                            this.MessageId = -1;
                            this.NotifyReceived(-1, sentMessage.j(), sentMessage.y(), sentMessage.N(), sentMessage.g(), sentMessage.E());
                        }

                        break;

                    case 2://SUBSCRIBE
                        if (!IsConnected())
                        {
                            throw new PgpException(1117, "Action impossible while not connected.");
                        }

                        this.SendPacket(rawPayload);

                        // The packet is queued so that its SUBACK can be matched by packet id;
                        // blocking mode waits until every queued subscribe or unsubscribe has been
                        // answered.
                        this.arrSubUnsubQueue.Add(rawPayload);
                        if (this.Jp() > 0)
                        {
                            while (this.arrSubUnsubQueue.Count > 0)
                            {
                                this.Jh();
                            }
                        }
                        break;

                    case 3://UNSUBSCRIBE
                        if (!IsConnected())
                        {
                            throw new PgpException(1117, "Action impossible while not connected.");
                        }

                        this.SendPacket(rawPayload);

                        // Queued like a subscription; the UNSUBACK handler finds it by packet id.
                        this.arrSubUnsubQueue.Add(rawPayload);
                        if (this.Jp() > 0)
                        {
                            while (this.arrSubUnsubQueue.Count > 0)
                            {
                                this.Jh();
                            }
                        }

                        break;
                }
            }
            finally
            {
                if (lockObjectTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Sends a packet to the server; unsent bytes are kept for a later attempt.
        /// </summary>
        private void SendPacket(MqttPacket packetObj)
        {
            bool lockObjectTaken = false;
            object lockObject = null;

            try
            {
                // Monitor locks are re-entrant, so callers that already hold SyncRoot, such as
                // PerformAction and ProcessPacket, can call this directly.
                Monitor.Enter(lockObject = this.SyncRoot, ref lockObjectTaken);

                // Older bytes go first to keep the stream in order. If the transport still blocks,
                // SendLeftoverData rethrows error 135 and this packet is not sent at all.
                if (this.mqttSendData.GetLength() > 0)
                {
                    this.SendLeftoverData();
                }

                //Check the server's limits before sending
                if (this.IsProtocolVersion5())
                {
                    // MQTT 5 server limits are checked for every packet, including pings and
                    // acknowledgements, before any byte is written.
                    this.CheckServerLimits(packetObj);
                }
                try
                {
                    // EncodePacket is called again in the error path and in LogPacket, so each use
                    // encodes the packet anew.
                    this.SendTransportData(packetObj.EncodePacket());//Send packet to Server
                }
                catch (PgpException e)
                {
                    // A would-block after a partial write is absorbed: for a 100-byte packet with
                    // 60 bytes accepted, the encoded packet from offset 60 onward is buffered, "60
                    // out of 100" is logged and the state becomes 1. A would-block with nothing
                    // accepted, or any other error, is rethrown with nothing buffered.
                    if (e.w() == 135 && this.GetTransportBytesSent() > 0)
                    {
                        //Keep the unsent part of the packet for a later attempt.
                        this.mqttSendData.AppendRange(packetObj.EncodePacket(), this.GetTransportBytesSent(), packetObj.EncodePacket().Length);

                        this.LogInfo("TCP would block. " + this.GetTransportBytesSent() + " out of " + packetObj.EncodePacket().Length + " bytes sent successfully.");
                        this.eszSendState = 1;
                    }
                    else
                    {
                        this.LogDebug("Failed to send packet.", "Packet");
                        throw e;
                    }
                }

                //If a keep-alive interval is set, remember the time of every packet sent to the server.
                if (this.GetKeepAliveInterval() > 0)
                {
                    // The time is taken even when part of the packet is still buffered, so the
                    // ping schedule counts a partial write as activity.
                    this.OutgoingCtrlPacketTime = IoUtil.GetUnixMillis();
                }

                // Logged after the send so that a packet that failed to send is never logged as
                // outgoing.
                this.LogPacket(packetObj, true);
            }
            finally
            {
                if (lockObjectTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Processes a received packet.
        /// </summary>
        /// <param name="packetObj"></param>
        private void ProcessPacket(MqttPacket packetObj)
        {
            bool lockObjectTaken = false;
            object lockObject = null;

            int returnCodeValue;
            int receivedVarHeaderLen;
            int iIndex;
            int index;
            int reasonCode;
            PublishPacket prePublished;
            string[] sdjTopicFilters;
            int[] grantedQoSs;
            byte[] returnCode;
            int i;
            PublishPacket mqttIncomingMsg;
            StringList cwgUserPropertyLabels;
            StringList cwgUserPropertyValue;


            //If a keepalive interval is set, then remember the time of the received packet.
            if (this.GetKeepAliveInterval() > 0)
            {
                // The timestamp and the log entry are taken before the lock, for every packet
                // including ones later rejected by the limit checks.
                this.IncomingCtrlPacketTime = IoUtil.GetUnixMillis();
            }

            this.LogPacket(packetObj, false);

            try
            {
                // All handling below runs under SyncRoot, and every PgpException is stored on the
                // transport by SetTransportError instead of being thrown back to OnDataReceived.
                Monitor.Enter(lockObject = this.SyncRoot, ref lockObjectTaken);

                try
                {
                    //Check the incoming packet against the client's limits when using MQTT 5.
                    if (this.IsProtocolVersion5())
                    {
                        // A packet that breaks the client's own MQTT 5 limits is rejected with 500
                        // before its type is examined, so it changes no state.
                        this.CheckClientLimits(packetObj);
                    }


                    //Processing the packet by packetTypeID
                    int dPacketType = packetObj.c();
                    // The cases follow MQTT packet type numbers; types without a case, such as
                    // SUBSCRIBE, are ignored and only PulseAll runs.
                    switch (dPacketType)
                    {
                        case 2://MQTT Packet 0x20 CONNACK
                            // A CONNACK is valid only during a connect. SessionPresent comes from
                            // bit 0 of one j() result and the return code from the low byte of the
                            // next. A nonzero code resets the state and throws 500 with text from
                            // GetConnectReasonMessage for MQTT 5 or GetConnectReturnCodeMessage
                            // for 3.1.1.
                            if (this.eszState == 1)
                            {
                                this.SessionPresent = ((packetObj.j() & 1) == 1);

                                returnCodeValue = packetObj.j() & 0xFF;
                                if (returnCodeValue != 0)
                                {
                                    this.eszState = 0;
                                    throw new PgpException(500, this.IsProtocolVersion5() ? GetConnectReasonMessage(returnCodeValue) : GetConnectReturnCodeMessage(returnCodeValue));
                                }

                                //If using MQTT 5, then get all CONNACK properties
                                if (this.IsProtocolVersion5())
                                {
                                    // The property block is read into the CONNACK lists, which are
                                    // not cleared here, so entries from an earlier CONNACK remain
                                    // ahead of the new ones.
                                    receivedVarHeaderLen = packetObj.O();
                                    ReadProperties(packetObj.O(receivedVarHeaderLen), this.props4conn2, this.vals4conn2);
                                    // ReadProperties names identifier 34 TopicAliasMaximum;
                                    // putting ServerTopicAliasMax at that index gives the name the
                                    // ServerTopicAliasMax setting looks up.
                                    iIndex = this.FindProperty(this.props4conn2, "TopicAliasMaximum");
                                    if (iIndex >= 0)
                                    {
                                        this.props4conn2.InsertAt(iIndex, "ServerTopicAliasMax");
                                    }

                                    // A server-assigned identifier is adopted only when the client
                                    // sent none, and it is then reused on later connects.
                                    if (this.ClientId.Length == 0 && this.props4conn2.IndexOf("AssignedClientIdentifier") >= 0)
                                    {
                                        this.ClientId = this.vals4conn2.GetItem(this.props4conn2.IndexOf("AssignedClientIdentifier"));
                                    }
                                }

                                // Setting state 2 is what ends the wait loop in PerformAction.
                                this.eszState = 2;
                            }
                            else
                            {
                                // A CONNACK outside a connect is treated as a protocol error and
                                // recorded on the transport.
                                throw new PgpException(500, "Already connected, but received a CONNACK packet.");
                            }

                            break;

                        case 4://MQTT Packet 0x40 PUBACK
                            // An unknown packet id is reported through OnError and ends handling
                            // without PulseAll, so threads waiting on SyncRoot are not woken by
                            // this packet.
                            index = this.FindPacketIndex(this.arrOutgoingMessages, packetObj.a());
                            if (index < 0)
                            {
                                this.OnError(500, "No unacknowledged packet found in OutgoingMessages queue with Id '" + packetObj.a() + "'.");
                                return;
                            }

                            prePublished = (PublishPacket)(this.arrOutgoingMessages[index]);
                            //The unacknowledged packet's type can only be PUBLISH with QoS=1, and not PUBLISH for QoS=2.
                            if (prePublished.y() != 1)
                            {
                                throw new PgpException(500, "Sent a PUBLISH packet with QoS=2, but received a PUBACK packet.");
                            }
                            reasonCode = 0;
                            // Only an MQTT 5 PUBACK with more than two bytes, where L() exceeds 2,
                            // carries a reason code. 0x10 is reported through OnError but still
                            // counts as success; a code of 128 or more throws only in blocking
                            // mode (Jp() > 0), and otherwise reaches the owner through
                            // NotifyPublishStatus.
                            if (IsProtocolVersion5() && (packetObj.L() > 2))
                            {
                                packetObj.v();
                                //To get the Ack Res Code
                                reasonCode = (packetObj.j() & 0xFF);
                                if (reasonCode == 0x10)
                                {
                                    this.OnError(reasonCode, GetPublishReasonMessage(reasonCode));
                                }

                                if (reasonCode >= 128 && this.Jp() > 0)
                                {
                                    throw new PgpException(500, GetPublishReasonMessage(reasonCode));
                                }
                            }

                            this.NotifyPublishStatus(prePublished.a(), 0, index, reasonCode);

                            // Removal comes before the completion notification, so a handler that
                            // inspects the queue no longer sees this message, and a blocking
                            // publish loop can end once the queue is empty.
                            this.arrOutgoingMessages.RemoveAt(index);

                            NotifyReceived(prePublished.a(), prePublished.j(), prePublished.y(), prePublished.N(), prePublished.g(), prePublished.E());

                            break;

                        case 5://MQTT Packet 0x50 PUBREC
                            // PUBREC is the first reply for QoS 2; the message stays queued and
                            // moves on to waiting for PUBCOMP.
                            index = this.FindPacketIndex(this.arrOutgoingMessages, packetObj.a());
                            if (index < 0)
                            {
                                this.OnError(500, "No unacknowledged packet found in OutgoingMessages queue with Id '" + packetObj.a() + "'.");
                                return;
                            }

                            prePublished = (PublishPacket)(this.arrOutgoingMessages[index]);
                            //The unacknowledged packet's type can only be PUBLISH with QoS=2, and not PUBLISH for QoS=1.
                            if (prePublished.y() != 2)
                            {
                                throw new PgpException(500, "Sent a PUBLISH packet with QoS=1, but received a PUBREC packet.");
                            }

                            if (this.IsProtocolVersion5() && (packetObj.L() > 2))
                            {
                                packetObj.v();
                                //To get the Ack Res Code
                                reasonCode = (packetObj.j() & 0xFF);
                                if (reasonCode == 0x10)
                                {
                                    this.OnError(reasonCode, GetPublishReasonMessage(reasonCode));
                                }

                                // A failed PUBREC in non-blocking mode is reported and handling
                                // stops; the message stays in the outgoing queue, no PUBREL is
                                // sent, and it remains subject to resending.
                                if (reasonCode >= 128)
                                {
                                    if (this.Jp() > 0)
                                    {
                                        throw new PgpException(500, GetPublishReasonMessage(reasonCode));
                                    }

                                    this.NotifyPublishStatus(prePublished.a(), 0, index, reasonCode);
                                    return;
                                }
                            }
                            prePublished.y(2);//OUTGOING_SEND_PUBREL
                            // The PUBREL carries the same packet id; the state codes before and
                            // after follow the names in the comments.
                            this.SendPacket(this.CreateAckPacket(6, prePublished.a()));//PUBREL
                            prePublished.y(3);//OUTGOING_WAIT_PUBCOMP
                            break;

                        case 7://MQTT Packet 0x70 PUBCOMP
                            // PUBCOMP ends a QoS 2 publication; unlike PUBACK and PUBREC, its 0x10
                            // code is not reported separately.
                            index = this.FindPacketIndex(this.arrOutgoingMessages, packetObj.a());
                            if (index < 0)
                            {
                                this.OnError(500, "No unacknowledged packet found in OutgoingMessages queue with Id '" + packetObj.a() + "'.");
                                return;
                            }

                            prePublished = (PublishPacket)(this.arrOutgoingMessages[index]);
                            //The unacknowledged packet's type must be PUBLISH with QoS=2.
                            if (prePublished.y() != 2)
                            {
                                throw new PgpException(500, "Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
                            }
                            reasonCode = 0;
                            if (this.IsProtocolVersion5() && (packetObj.L() > 2))
                            {
                                packetObj.v();
                                //To get the Ack Res Code
                                reasonCode = (packetObj.j() & 0xFF);

                                if (reasonCode >= 128 && this.Jp() > 0)
                                {
                                    throw new PgpException(500, GetPublishReasonMessage(reasonCode));
                                }
                            }
                            this.NotifyPublishStatus(prePublished.a(), 0, index, reasonCode);


                            this.arrOutgoingMessages.RemoveAt(index);

                            NotifyReceived(prePublished.a(), prePublished.j(), prePublished.y(), prePublished.N(), prePublished.g(), prePublished.E());

                            break;

                        case 9://MQTT Packet 0x90 SUBACK
                            // Unlike the publish acknowledgements, an unknown SUBACK id throws,
                            // which is recorded on the transport rather than skipped.
                            index = this.FindPacketIndex(this.arrSubUnsubQueue, packetObj.a());
                            if (index < 0)
                            {
                                throw new PgpException(500, "No unacknowledged packet found in SubUnsubPackets queue with Id '" + packetObj.a() + "'.");
                            }

                            SubscribePacket mqttSubMsg = (SubscribePacket)(this.arrSubUnsubQueue[index]);
                            // The SUBACK payload is read into the stored SUBSCRIBE packet; topic
                            // filters, granted QoS levels and reason codes are then read at the
                            // same index for each topic.
                            mqttSubMsg.ReadPayload(packetObj);
                            sdjTopicFilters = mqttSubMsg.GetTopicFilters();
                            grantedQoSs = mqttSubMsg.GetQoSLevels();
                            returnCode = mqttSubMsg.GetPayload();

                            for (i = 0; i < returnCode.Length; i++)
                            {
                                // Only MQTT 5 in blocking mode throws on a failure code of 128 or
                                // more, stopping before the remaining topics and leaving the entry
                                // queued. Otherwise every code, including an MQTT 3.1.1 0x80, is
                                // passed to the owner as a number from 0 to 255.
                                if (this.IsProtocolVersion5() && ((returnCode[i] & 0xFF) >= 128) && this.Jp() > 0)
                                {
                                    throw new PgpException(500, "Error occurs for topic " + sdjTopicFilters[i] + ": " + GetSubAckReasonMessage(returnCode[i]));
                                }

                                this.SendSubscribe(sdjTopicFilters[i], grantedQoSs[i], returnCode[i]);
                            }

                            // The entry is removed only after every topic has been reported.
                            this.arrSubUnsubQueue.RemoveAt(index);

                            break;

                        case 11://MQTT Packet 0xB0 UNSUBACK
                            index = this.FindPacketIndex(this.arrSubUnsubQueue, packetObj.a());
                            if (index < 0)
                            {
                                throw new PgpException(500, "No unacknowledged packet found in SubUnsubPackets queue with Id '" + packetObj.a() + "'.");
                            }
                            // MQTT 5 UNSUBACK carries a reason code for each topic; an MQTT 3.1.1
                            // UNSUBACK carries none, so a single callback with code 0 is raised
                            // for the stored topic filter.
                            if (this.IsProtocolVersion5())
                            {
                                SubscribePacket mqttUnsubMsg = (SubscribePacket)(this.arrSubUnsubQueue[index]);
                                mqttUnsubMsg.Decode(packetObj);
                                sdjTopicFilters = mqttUnsubMsg.GetTopicFilters();
                                returnCode = mqttUnsubMsg.GetPayload();
                                for (i = 0; i < returnCode.Length; i++)
                                {
                                    if (((returnCode[i]) & 0xFF) >= 128 && this.Jp() > 0)
                                    {
                                        throw new PgpException(500, "Error occurs for topic " + sdjTopicFilters[i] + ": " + GetSubAckReasonMessage(returnCode[i]));
                                    }
                                    this.SendUnsubscribe(sdjTopicFilters[i], returnCode[i]);
                                }
                            }
                            else
                            {
                                this.SendUnsubscribe(((SubscribePacket)this.arrSubUnsubQueue[index]).GetTopicFilter(), 0);
                            }
                            this.arrSubUnsubQueue.RemoveAt(index);
                            break;

                        case 3://MQTT Packet 0x30 PUBLISH
                            // For MQTT 5 the property block is read into fresh lists that are
                            // handed back to the packet with O, which is where the
                            // IncomingUserProp settings later find them.
                            mqttIncomingMsg = (PublishPacket)packetObj;

                            if (this.IsProtocolVersion5())
                            {
                                mqttIncomingMsg.b(true);
                                receivedVarHeaderLen = mqttIncomingMsg.O();

                                cwgUserPropertyLabels = new StringList();
                                cwgUserPropertyValue = new StringList();

                                ReadProperties(mqttIncomingMsg.O(receivedVarHeaderLen), cwgUserPropertyLabels, cwgUserPropertyValue);

                                mqttIncomingMsg.O(cwgUserPropertyLabels, cwgUserPropertyValue);
                            }
                            this.incomingMessage = mqttIncomingMsg;

                            //A duplicate replaces the earlier copy of the message.
                            if (mqttIncomingMsg.E())
                            {
                                // The earlier copy is found by packet id in the incoming queue;
                                // when none is found, the message is handled as new.
                                index = this.FindPacketIndex(this.arrIncomingMessages, mqttIncomingMsg.a());
                                if (index >= 0)
                                {
                                    this.arrIncomingMessages.RemoveAt(index);
                                }
                            }

                            // QoS 0 is delivered at once with id -1; QoS 1 is acknowledged with
                            // PUBACK, reported and delivered in the same pass; QoS 2 is only
                            // queued and answered with PUBREC, and reaches the owner later through
                            // the PUBREL case.
                            switch (mqttIncomingMsg.y())
                            {
                                case 0://QoS 0
                                    this.SendPublish(-1, mqttIncomingMsg.j(), mqttIncomingMsg.y(), mqttIncomingMsg.N(), mqttIncomingMsg.g(), mqttIncomingMsg.E());
                                    break;

                                case 1://QoS 1
                                    mqttIncomingMsg.y(5);//INCOMING_SEND_PUBACK
                                    this.arrIncomingMessages.Add(mqttIncomingMsg);

                                    // The PUBACK is sent before the owner is told, so a slow or
                                    // failing handler does not delay the acknowledgement.
                                    this.SendPacket(this.CreateAckPacket(4, mqttIncomingMsg.a()));//PUBACK

                                    // Right after Add, the message is the last entry, so Count - 1
                                    // is its index; it is removed in the next step.
                                    this.NotifyPublishStatus(mqttIncomingMsg.a(), 1, this.arrIncomingMessages.Count - 1/* index number of list*/, 0/*default res code*/);
                                    this.arrIncomingMessages.RemoveAt(this.arrIncomingMessages.Count - 1);

                                    //Fire incoming notification.
                                    this.SendPublish(mqttIncomingMsg.a(), mqttIncomingMsg.j(), mqttIncomingMsg.y(), mqttIncomingMsg.N(), mqttIncomingMsg.g(), mqttIncomingMsg.E());
                                    break;

                                case 2://QoS 2
                                    mqttIncomingMsg.y(6);//INCOMING_SEND_PUBREC
                                    this.arrIncomingMessages.Add(mqttIncomingMsg);

                                    // The state codes around the PUBREC follow the comment names;
                                    // the message stays queued until the PUBREL arrives.
                                    this.SendPacket(this.CreateAckPacket(5, mqttIncomingMsg.a()));//PUBREC
                                    mqttIncomingMsg.y(7);//INCOMING_WAIT_PUBREL
                                    //Wait for PUBREL
                                    break;
                            }


                            break;
                        case 6://MQTT Packet 0x60 PUBREL
                            // PUBREL completes an incoming QoS 2 message that was queued by the
                            // PUBLISH case; an unknown id is reported through OnError and ends
                            // handling.
                            index = this.FindPacketIndex(this.arrIncomingMessages, packetObj.a());
                            if (index < 0)
                            {
                                this.OnError(500, "No unacknowledged packet found in IncomingMessages queue with Id '" + packetObj.a() + "'.");
                                return;
                            }

                            prePublished = (PublishPacket)(this.arrIncomingMessages[index]);
                            //The unacknowledged packet's type must be PUBLISH with QoS=2.
                            if (prePublished.y() != 2)
                            {
                                throw new PgpException(500, "Sent a PUBLISH packet with QoS=1, but received a PUBCOMP packet.");
                            }

                            // An MQTT 5 PUBREL reason code of 128 or more throws in blocking mode;
                            // otherwise it is reported and the message stays queued without a
                            // PUBCOMP or delivery.
                            if (this.IsProtocolVersion5() && (packetObj.L() > 2))
                            {
                                packetObj.v();
                                //To get the Ack Res Code
                                reasonCode = (packetObj.j() & 0xFF);

                                if (reasonCode >= 128)
                                {
                                    if (this.Jp() > 0)
                                    {
                                        throw new PgpException(500, GetPublishReasonMessage(reasonCode));
                                    }

                                    this.NotifyPublishStatus(prePublished.a(), 0, index, reasonCode);
                                    return;
                                }
                            }
                            //Change state to indicate that a PUBREL packet was received and need to send a PUBCOMP
                            prePublished.y(8);//INCOMING_SEND_PUBCOMP
                            //Send PUBCOMP
                            this.SendPacket(this.CreateAckPacket(7, prePublished.a()));
                            // packetObj.a() and prePublished.a() are equal here, since the queue
                            // entry was found by this id.
                            this.NotifyPublishStatus(packetObj.a(), 1, index, 0);

                            // The entry is removed before delivery, so the owner receives each QoS
                            // 2 message once, at PUBREL time.
                            this.arrIncomingMessages.RemoveAt(index);

                            this.SendPublish(prePublished.a(), prePublished.j(), prePublished.y(), prePublished.N(), prePublished.g(), prePublished.E());

                            break;

                        case 13://PINGRESP
                            // Clearing the counter stops the PINGRESP deadline in
                            // ProcessKeepAlive.
                            this.KeepAliveCounter = 0;
                            break;

                        case 14://DISCONNECT
                            // An MQTT 5 DISCONNECT from the server is turned into an error
                            // recorded on the transport, for example "reason code: 142,
                            // description: (0x8E)Another Connection using the same ClientID..."
                            // with the reason string appended when present. Under MQTT 3.1.1 the
                            // packet is ignored.
                            if (this.IsProtocolVersion5())
                            {
                                this.ReasonCode_Disconnect = packetObj.j();
                                //Calc Remain Length to get variable header
                                receivedVarHeaderLen = packetObj.O();
                                //Get Variable Header
                                ReadProperties(packetObj.O(receivedVarHeaderLen), this.props4conn3, this.vals4conn3);

                                // The properties are added to the same lists the client uses for
                                // its own DISCONNECT, so later reads of DisconnectProperties
                                // include them.
                                var notificationStr = "reason code: " + this.ReasonCode_Disconnect + ", description: " + GetDisconnectReasonMessage(this.ReasonCode_Disconnect);

                                if (this.props4conn3.IndexOf("ReasonString") >= 0)
                                {
                                    notificationStr += ", reason string: " + this.vals4conn3.GetItem(this.props4conn3.IndexOf("ReasonString"));
                                }
                                throw new PgpException(500, notificationStr);
                            }
                            break;
                    }

                    // Reached only when handling finished without an error or early return; it
                    // wakes threads waiting on SyncRoot, such as WaitForEvents.
                    SystemUtil.PulseAll(this.SyncRoot);
                }
                catch (PgpException e)
                {
                    // Errors are recorded rather than thrown, so OnDataReceived continues with the
                    // next buffered packet.
                    SetTransportError(e);
                }
            }
            finally
            {
                if (lockObjectTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Function called for sending leftover bytes.
        /// </summary>
        /// <exception cref="PgpException">Throws a PgpException if an error occurs.</exception>
        private void SendLeftoverData()
        {
            byte[] data;

            if (this.mqttSendData.GetLength() == 0)
            {
                return;
            }

            // In non-blocking mode (Jp() of 0) a transport that is not ready fails fast with 135
            // and leaves the buffer as it was.
            if (this.Jp() == 0 && !this.IsTransportReady())
            {
                throw new PgpException(135, "Operation would block.");
            }

            // The buffer is emptied before sending so that after a partial write it can be
            // refilled with only the unsent part.
            data = this.mqttSendData.ToArray();
            this.mqttSendData.Reset();

            try
            {
                this.SendTransportData(data);
                this.LogInfo("Successfully sent all " + data.Length + " leftover bytes.");
            }
            catch (PgpException e)
            {
                // With 50 leftover bytes and 20 accepted, bytes 20 to 49 are put back, 30 in all.
                // With none accepted all 50 go back. Both cases mark the client as blocked and
                // rethrow; for any other error the copied data is dropped and the error is
                // rethrown.
                if (e.w() == 135 && this.GetTransportBytesSent() > 0)
                {
                    this.mqttSendData.AppendRange(data, this.GetTransportBytesSent(), data.Length - this.GetTransportBytesSent());//Keep the unsent part of the data.

                    this.LogInfo("Successfully sent " + this.GetTransportBytesSent() + " leftover bytes; " + this.mqttSendData.GetLength() + " bytes still remain.");

                    this.eszSendState = 1;
                }
                else if (e.w() == 135)
                {
                    this.mqttSendData.AppendRange(data, 0, data.Length);
                    this.eszSendState = 1;
                }

                throw e;
            }
        }

        /// <summary>
        /// Resends all outgoing packets.
        /// </summary>
        private void ResendOutgoingMessages()
        {
            // Runs inside PerformAction under the lock, right after a connect succeeds.
            this.LogInfo("Connected. Resending outgoing messages...");

            // Every pending message is resent before waiting for any acknowledgement.
            for (int i = 0; i < this.arrOutgoingMessages.Count; i++)
            {
                this.ResendMessage((PublishPacket)(this.arrOutgoingMessages[i]), "");
            }

            // Jh() is pumped until every outgoing message is acknowledged, whatever Jp() is, so
            // Connect does not return while any resent message is still unacknowledged.
            while (this.arrOutgoingMessages.Count > 0)
            {
                this.Jh();
            }

            this.LogInfo("Successfully resent outgoing messages.");
        }

        /// <summary>
        /// Resends the passed packet.
        /// </summary>
        /// <param name="msgObj">The message to resend</param>
        /// <param name="infoPrefix">Prefix of the log message</param>
        private void ResendMessage(PublishPacket msgObj, string infoPrefix)
        {
            // s() gives the handshake state. A message waiting for PUBACK or PUBREC is sent again
            // as a whole PUBLISH with the duplicate flag, then put back under the same state
            // mapping PerformAction uses (QoS 1 to 0, QoS 2 to 1).
            if (msgObj.s() == 0 || msgObj.s() == 1)//OUTGOING_WAIT_PUBACK or OUTGOING_WAIT_PUBREC
            {
                this.LogInfo(infoPrefix + "Resending message with Id " + msgObj.a() + ".");
                ((MqttPacket)msgObj).y(true);//Sending fixed header with dup=true

                this.SendPacket(msgObj);

                msgObj.y(msgObj.y() == 1 ? 0 : 1);
            }
            else if (msgObj.s() == 3)//OUTGOING_WAIT_PUBCOMP
            {
                // Past PUBREC, only the PUBREL is repeated, since the server has already stored
                // the PUBLISH; messages in any other state are left alone.
                this.LogInfo(infoPrefix + "Resending PUBREL for message with Id " + msgObj.a() + ".");
                this.SendPacket(this.CreateAckPacket(6, msgObj.a()));
                msgObj.y(3);
            }
        }

        /// <summary>
        /// Reconnects to the server until the connection is established.
        /// </summary>
        private void Reconnect()
        {
            // RepublishMsgs stays false until a connect in the loop succeeds, which is where
            // PerformAction sets it again.
            this.RepublishMsgs = false;
            this.SetTransportState(false, false);//Stop receive action

            // Retries with no attempt limit. Each attempt resets the connection state, the ping
            // deadline and the send buffer, so a partly sent packet is discarded; queued messages
            // survive and are resent by the successful connect.
            while (!this.IsConnected())
            {
                try
                {
                    this.eszState = 0;
                    this.KeepAliveCounter = 0;//Reset keepalive
                    this.mqttSendData.Reset();//Clear send buffer

                    this.LogDetail("Starting reconnection...", "Reconnect");
                    this.PerformAction(0, this.CreateConnectPacket());
                    this.LogDetail("Successfully reconnected.", "Reconnect");
                }
                catch (Exception ex)
                {
                    // Failures are reported through OnError and logged, not thrown, so the loop
                    // continues.
                    this.OnError(0, "Error while reconnecting: " + PgpException.c(ex));
                    this.LogDetail("Failed to reconnect: " + PgpException.c(ex), "Reconnect");

                    //Wait for 5 seconds before the next attempt
                    var n = IoUtil.GetUnixMillis() + 5000;
                    // The 5 s pause keeps the transport pumped in 50 steps and ignores its errors,
                    // so a failure during the wait cannot end the reconnect loop.
                    while (IoUtil.GetUnixMillis() < n)
                    {
                        try
                        {
                            this.ProcessTransport(50);
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a control packet that only carries a packet id.
        /// </summary>
        /// <param name="packetTypeId">Packet Type ID</param>
        /// <param name="messageId">Message ID</param>
        /// <returns>The created packet, which is ready to send to MQTT Server</returns>
        private MqttPacket CreateAckPacket(int packetTypeId, int messageId)
        {
            // Builds PUBACK (4), PUBREC (5), PUBREL (6) and PUBCOMP (7) with the given packet id.
            // MQTT requires the reserved fixed-header bits 0010 for PUBREL only, and type 6 is the
            // only one given F(1); in MQTT 5 mode i(0) is written after the id.
            var packetObj = new MqttPacket(packetTypeId);

            if (packetTypeId == 6)//PUBREL
            {
                packetObj.F(1);
            }

            packetObj.v(messageId);

            if (this.IsProtocolVersion5())
            {
                packetObj.i(0);
            }

            return packetObj;
        }

        /// <summary>
        /// Writes the CONNECT fields in the order MQTT defines: protocol name, level, flags,
        /// keep-alive, MQTT 5 properties, client id, the will block, then user name and password;
        /// changing this order breaks parsing on the server.
        /// </summary>
        private MqttPacket CreateConnectPacket()
        {
            MqttPacket connPacket = new MqttPacket(1);//CONNECT

            connPacket.N("MQTT");
            connPacket.i(this.ConnectVer);

            // A local copy is used so that clearing the will bits for this packet leaves the
            // stored ConnectFlags, and the will settings, unchanged.
            var cwgConnFlags = this.ConnectFlags;

            // Without a will topic, the will retain (32) and will QoS (24) bits are removed so the
            // server is not told about a will that the packet does not contain.
            if ((this.WillTopic.Length == 0))
            {
                cwgConnFlags &= (~32);
                cwgConnFlags &= (~24);
            }

            connPacket.i(cwgConnFlags);
            connPacket.v(this.KeepAliveInterval);


            if (this.IsProtocolVersion5())
            {
                var conn_packet_props_buf = new SshPacket();
                WriteProperties(conn_packet_props_buf, this.props4conn, this.vals4conn);
                connPacket.D(conn_packet_props_buf.M());
            }
            else
            {
                // MQTT 3.1.1 allows an empty id only with a clean session; then an id is generated
                // and stored, so reconnects reuse it. In MQTT 5 an empty id is sent unchanged and
                // may be replaced by the CONNACK handler.
                if (this.ClientId.Length == 0)
                {
                    if (!this.GetCleanSession())
                    {
                        throw new PgpException(202, "Must specify a ClientId when not using a clean session.");
                    }
                    this.ClientId = this.GenerateClientId();
                }
            }

            connPacket.N(this.ClientId);

            if (this.WillTopic.Length > 0)
            {
                // In MQTT 5 the will properties come before the will topic and payload.
                if (this.IsProtocolVersion5())
                {
                    var willTopicProps_buf = new SshPacket();
                    WriteProperties(willTopicProps_buf, this.props4will, this.vals4will);
                    connPacket.D(willTopicProps_buf.M());
                }
                connPacket.N(this.WillTopic);
                connPacket.N(this.WillPayload);
            }


            // User name and password are appended only when non-empty.
            if (this.Username.Length > 0)
            {
                connPacket.N(this.Username);
            }

            if (this.Password.Length > 0)
            {
                connPacket.N(this.Password);
            }

            return connPacket;
        }

        /// <summary>
        /// Under MQTT 5 the packet carries ReasonCode_Disconnect and the DisconnectProperties
        /// lists; under 3.1.1 it is the bare two-byte packet.
        /// </summary>
        private MqttPacket CreateDisconnectPacket()
        {
            MqttPacket disconPacket = new MqttPacket(14);//DISCONNECT

            if (this.IsProtocolVersion5())
            {
                disconPacket.i(this.ReasonCode_Disconnect);
                var disconPacket_props_buf = new SshPacket();
                WriteProperties(disconPacket_props_buf, this.props4conn3, this.vals4conn3);
                disconPacket.D(disconPacket_props_buf.M());
            }
            return disconPacket;
        }

        /// <summary>
        /// Encodes the MQTT variable byte integer, low seven bits first, with the top bit marking
        /// that more bytes follow. For 321: 321 % 128 = 65 with 2 left, so 65 | 128 = 193 (0xC1);
        /// then 2 is written alone, giving 0xC1 0x02. Zero yields the single byte 0, and the loop
        /// stops after four bytes.
        /// </summary>
        public static byte[] EncodeVariableInt(int x)
        {
            int i = 0;
            byte[] encodedBytes = new byte[4];

            do
            {
                byte encodedByte = (byte)(x % (128));
                x = x / (128);
                if (x > 0)
                {
                    encodedByte |= 128;
                }
                encodedBytes[i++] = encodedByte;
            } while (x > 0 && i < 4);

            // Only the first i slots of the four-byte scratch array are filled, and StringUtil.w
            // receives that count.
            var resultArray = StringUtil.w(encodedBytes, 0, i);
            return resultArray;
        }

        /// <summary>
        /// Writes data.Length through c ahead of the bytes; ReadBinary reads a count with U and
        /// passes it to tx, so the two must stay paired for the reader to find the next property.
        /// </summary>
        private static void WriteBinary(SshPacket props, byte[] data)
        {
            props.c(data.Length);
            props.O(data);
        }
        private static byte[] ReadBinary(SshPacket props)
        {
            int iLength = props.U();
            byte[] data = props.tx(iLength);
            return data;
        }

        /// <summary>
        /// Transfer property format from JSON pair array strings to MQTT 5 PROPERTY format
        /// </summary>
        /// <param name="packet_props"></param>
        /// <param name="in_props"></param>
        /// <param name="in_vals"></param>
        static public void WriteProperties(SshPacket packet_props, StringList in_props, StringList in_vals)
        {
            // Properties are gathered in a scratch buffer first because their total length has to
            // be written, as a variable byte integer, ahead of them.
            packet_props.YmI();
            SshPacket property_tmp = new SshPacket();

            // Names are tested in turn with StringUtil.DP against each supported name, and the
            // identifiers written are the MQTT 5 property identifiers. Integer properties whose
            // value is -1 and text or binary properties for which StringUtil.qR holds are skipped,
            // while the five flag properties are always written: 1 when the value passes DP
            // against "TRUE", else 0.
            for (var i = 0; i < in_props.Count(); i++)
            {
                var prop_name = in_props.GetItem(i);
                var prop_value = in_vals.GetItem(i);

                if (StringUtil.DP(prop_name, "PayloadFormatIndicator"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(1);//one byte
                    property_tmp.H((byte)(in_vals.GetInt(i) & 0xFF));
                }
                else if (StringUtil.DP(prop_name, "MessageExpInterval"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(2);
                    property_tmp.tg(in_vals.GetInt(i));
                }
                else if (StringUtil.DP(prop_name, "ContentType"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(3);//UTF-8 string
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "ResponseTopic"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(8);//UTF-8 string
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "CorrelationData"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(9);//Binary Data

                    WriteBinary(property_tmp, StringUtil.nw(prop_value));
                }
                else if (StringUtil.DP(prop_name, "SubscriptionIdentifier"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(11);//Variable Byte Integer
                    property_tmp.O(EncodeVariableInt(in_vals.GetInt(i)));
                }
                else if (StringUtil.DP(prop_name, "SessionExpInterval"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(17);//Four byte integer
                    property_tmp.tg(in_vals.GetInt(i));
                }
                else if (StringUtil.DP(prop_name, "AssignedClientIdentifier"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(18);//UTF-8 string
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "ServerKeepAlive"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(19);//two byte integer
                    property_tmp.w(((short)(in_vals.GetInt(i) & 0xFFFF)));
                }
                else if (StringUtil.DP(prop_name, "AuthenticationMethod"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(21);//string value
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "AuthenticationData"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(22);//binary data value
                    WriteBinary(property_tmp, StringUtil.nw(prop_value));
                }
                else if (StringUtil.DP(prop_name, "RequestProblemInformation"))
                {
                    property_tmp.j(23);//one bytes value
                    // The flag properties have no skip test, so a listed flag is always written,
                    // as 0 for any value that does not pass DP against "TRUE".
                    property_tmp.j(StringUtil.DP(in_vals.GetItem(i), "TRUE") ? 1 : 0);
                }
                else if (StringUtil.DP(prop_name, "WillDelayInterval"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(24);//four bytes integer
                    property_tmp.tg(in_vals.GetInt(i));
                }
                else if (StringUtil.DP(prop_name, "RequestResponseInformation"))
                {
                    property_tmp.j(25);//one byte value
                    property_tmp.j(StringUtil.DP(in_vals.GetItem(i), "TRUE") ? 1 : 0);
                }
                else if (StringUtil.DP(prop_name, "ResponseInformation"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(26);//string value
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "ServerReference"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(28);//string value
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "ReasonString"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(31);//UTF-8
                    WriteBinary(property_tmp, StringUtil.nU(prop_value));
                }
                else if (StringUtil.DP(prop_name, "ReceiveMaximum"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(33);//two bytes integer
                    property_tmp.w(((short)(in_vals.GetInt(i) & 0xFFFF)));
                }
                else if (StringUtil.DP(prop_name, "ClientTopicAliasMax"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(34);//two bytes integer
                    property_tmp.w(((short)(in_vals.GetInt(i) & 0xFFFF)));
                }
                else if (StringUtil.DP(prop_name, "TopicAlias"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }

                    property_tmp.j(35);//two bytes integer
                    property_tmp.w(((short)(in_vals.GetInt(i) & 0xFFFF)));
                }
                else if (StringUtil.DP(prop_name, "MaximumQoS"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(36);//one byte value
                    property_tmp.H((byte)(in_vals.GetInt(i) & 0xFF));
                }
                else if (StringUtil.DP(prop_name, "RetainAvailable"))
                {
                    property_tmp.j(37);//one bytes value
                    property_tmp.j(StringUtil.DP(in_vals.GetItem(i), "TRUE") ? 1 : 0);
                }
                else if (StringUtil.DP(prop_name, "UserProperty"))
                {
                    if (StringUtil.qR(prop_value))
                    {
                        continue;
                    }
                    property_tmp.j(38);

                    //Split by Colon
                    string[] substrs = StringUtil.Dm(prop_value, ":");
                    // A user property must give exactly two parts, name and value, such as
                    // "test1:test2"; any other count throws 202.
                    if (substrs.Length != 2)
                    {
                        throw new PgpException(202, "Invalid User Property value(" + prop_value + ").");
                    }

                    WriteBinary(property_tmp, StringUtil.nU(substrs[0]));
                    WriteBinary(property_tmp, StringUtil.nU(substrs[1]));
                }
                else if (StringUtil.DP(prop_name, "MaximumPacketSize"))
                {
                    if (in_vals.GetInt(i) == -1)
                    {
                        continue;
                    }
                    property_tmp.j(39);//four byte integer
                    property_tmp.tg(in_vals.GetInt(i));
                }
                else if (StringUtil.DP(prop_name, "WildcardSubscriptionAvailable"))
                {
                    property_tmp.j(40);//one byte value
                    property_tmp.j(StringUtil.DP(in_vals.GetItem(i), "TRUE") ? 1 : 0);
                }
                else if (StringUtil.DP(prop_name, "SubscriptionIdentifierAvailable"))
                {
                    property_tmp.j(41);//one byte value
                    property_tmp.j(StringUtil.DP(in_vals.GetItem(i), "TRUE") ? 1 : 0);
                }
                else if (StringUtil.DP(prop_name, "SharedSubscriptionAvailable"))
                {
                    property_tmp.j(42);//one bytes value
                    property_tmp.j(StringUtil.DP(in_vals.GetItem(i), "TRUE") ? 1 : 0);
                }
                else
                {
                    // An unknown name throws 202 and stops the whole write, so no part of the
                    // property block is produced.
                    throw new PgpException(202, "Unsupported property name(" + prop_name + ").");
                }
            }

            // The total length goes first, then the properties; an empty list still writes a
            // single 0 length byte.
            packet_props.O(EncodeVariableInt(property_tmp.g()));
            packet_props.O(property_tmp.M());
        }

        /// <summary>
        /// Transfer property format from MQTT 5 PROPERTY format to JSON pair array strings.
        /// </summary>
        /// <param name="in_buf"></param>
        /// <param name="out_props"></param>
        /// <param name="out_vals"></param>
        static public void ReadProperties(byte[] in_buf, StringList out_props, StringList out_vals)
        {
            // Reads identifier and value pairs while property_tmp.L() is positive, appending to
            // the output lists without clearing them. Flags come back as "True" or "False", a user
            // property as "label:value", and identifier 34 is named TopicAliasMaximum on this
            // side.
            SshPacket property_tmp = new SshPacket(in_buf);
            while (property_tmp.L() > 0)
            {
                byte prop_type = property_tmp.O();

                switch (prop_type)
                {
                    case 1:
                        out_props.Add("PayloadFormatIndicator");
                        out_vals.AddInt(property_tmp.O());
                        break;
                    case 2:
                        out_props.Add("MessageExpInterval");
                        out_vals.AddInt(property_tmp.H());
                        break;
                    case 3:
                        out_props.Add("ContentType");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 8:
                        out_props.Add("ResponseTopic");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 9:
                        out_props.Add("CorrelationData");
                        out_vals.Add(StringUtil.ni(ReadBinary(property_tmp)));
                        break;
                    case 11:
                        out_props.Add("SubscriptionIdentifier");
                        // The subscription identifier is read as a variable byte integer through
                        // MqttPacket.M rather than as a fixed-width field.
                        out_vals.AddInt(MqttPacket.M(property_tmp, null));
                        break;
                    case 17:
                        out_props.Add("SessionExpInterval");
                        out_vals.AddInt(property_tmp.H());
                        break;
                    case 18:
                        out_props.Add("AssignedClientIdentifier");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 19:
                        out_props.Add("ServerKeepAlive");
                        out_vals.AddInt(property_tmp.U());
                        break;
                    case 21:
                        out_props.Add("AuthenticationMethod");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 22:
                        out_props.Add("AuthenticationData");
                        out_vals.Add(StringUtil.ni(ReadBinary(property_tmp)));
                        break;
                    case 23:
                        out_props.Add("RequestProblemInformation");
                        out_vals.Add(property_tmp.O() == 1 ? "True" : "False");
                        break;
                    case 24:
                        out_props.Add("WillDelayInterval");
                        out_vals.AddInt(property_tmp.H());
                        break;
                    case 25:
                        out_props.Add("RequestResponseInformation");
                        out_vals.Add(property_tmp.O() == 1 ? "True" : "False");
                        break;
                    case 26:
                        out_props.Add("ResponseInformation");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 28:
                        out_props.Add("ServerReference");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 31:
                        out_props.Add("ReasonString");
                        out_vals.Add(StringUtil.ny(ReadBinary(property_tmp)));
                        break;
                    case 33:
                        out_props.Add("ReceiveMaximum");
                        out_vals.AddInt(property_tmp.U());
                        break;
                    case 34:
                        out_props.Add("TopicAliasMaximum");
                        out_vals.AddInt(property_tmp.U());
                        break;
                    case 35:
                        out_props.Add("TopicAlias");
                        out_vals.AddInt(property_tmp.U());
                        break;
                    case 36:
                        out_props.Add("MaximumQoS");
                        out_vals.AddInt(property_tmp.O());
                        break;
                    case 37:
                        out_props.Add("RetainAvailable");
                        out_vals.Add(property_tmp.O() == 1 ? "True" : "False");
                        break;
                    case 38:
                        out_props.Add("UserProperty");
                        string lab = StringUtil.ny(ReadBinary(property_tmp));
                        string val = StringUtil.ny(ReadBinary(property_tmp));
                        out_vals.Add(lab + ":" + val);
                        break;
                    case 39:
                        out_props.Add("MaximumPacketSize");
                        out_vals.AddInt(property_tmp.H());
                        break;
                    case 40:
                        out_props.Add("WildcardSubscriptionAvailable");
                        out_vals.Add(property_tmp.O() == 1 ? "True" : "False");
                        break;
                    case 41:
                        out_props.Add("SubscriptionIdentifierAvailable");
                        out_vals.Add(property_tmp.O() == 1 ? "True" : "False");
                        break;
                    case 42:
                        out_props.Add("SharedSubscriptionAvailable");
                        out_vals.Add(property_tmp.O() == 1 ? "True" : "False");
                        break;
                }

            }
        }

        /// <summary>
        /// Hands each name and value pair to the JSON writer in list order, so the output keeps the
        /// order of the lists, and both lists must have the same length.
        /// </summary>
        private static string PropertiesToJson(StringList props, StringList vals)
        {
            JsonResponseReader jsonProcesser = new JsonResponseReader(null, new object());
            jsonProcesser.Z();
            for (var index = 0; index < props.Count(); index++)
            {
                jsonProcesser.v(props.GetItem(index), vals.GetItem(index), 2);
            }
            jsonProcesser.Dj();
            string strJson = jsonProcesser.D();
            return strJson;
        }
        /// <summary>
        /// Converts a JSON input string (such as ``{"UserProperty":["test1:test2","test2:test3"],"TopicAlias":1}``) into two string lists.
        /// </summary>
        /// <param name="json_str">The input JSON string</param>
        /// <param name="out_props">Receives the keys, such as ``UserProperty``</param>
        /// <param name="out_vals">Receives the values of the keys, such as ``["test1:test2","test2:test3"]``.</param>
        static private void PropertiesFromJson(string json_str, StringList out_props, StringList out_vals)
        {
            // The lists are cleared before parsing, so when StringUtil.qR holds for the input both
            // lists end up empty, and a new value always replaces the previous set.
            out_props.Clear();
            out_vals.Clear();

            if (StringUtil.qR(json_str))
            {
                return;
            }


            JsonResponseReader jsonProcesser = new JsonResponseReader(null, new object());
            jsonProcesser.j(1);
            jsonProcesser.g(true);
            jsonProcesser.D(json_str);
            jsonProcesser.H();
            jsonProcesser.U("/json");
            ObjectList arrJsonKVPs = jsonProcesser.a();
            // Each JSON item yields one entry in both lists, its c() as the name and Z() as the
            // value, in the order the reader returns them.
            for (var index = 0; index < arrJsonKVPs.Count; index++)
            {
                out_props.Add(((JsonItem)arrJsonKVPs[index]).c());
                out_vals.Add(((JsonItem)arrJsonKVPs[index]).Z());
            }
        }

        /// <summary>
        /// Joins the current Unix milliseconds with this instance's hash code as text, for example
        /// 123456 and 42 give "12345642"; the result is kept in ClientId and reused later.
        /// </summary>
        private string GenerateClientId()
        {
            string clientID = IoUtil.GetUnixMillis() + "" + this.GetHashCode();
            return clientID;
        }

        /// <summary>
        /// A linear search returning the position of the first entry whose a() equals the given id,
        /// or -1; ProcessPacket treats -1 as an unknown packet.
        /// </summary>
        private int FindPacketIndex(ObjectList mqttMessageObjs, int iPacketIdInQest)
        {
            for (int i = 0; i < mqttMessageObjs.Count; i++)
            {
                MqttPacket mqttMessage = (MqttPacket)mqttMessageObjs[i];
                if (mqttMessage.a() == iPacketIdInQest)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Checks whether a QoS value is valid.
        /// </summary>
        /// <param name="iQOS">0:QOS 0;1:Qos 1;2:Qos 2</param>
        /// <exception cref="PgpException">if qos value is not valid, then throw a PgpException.</exception>
        private void CheckQoS(int iQOS)
        {
            // QoS must be 0, 1 or 2; anything else throws 505 before the caller changes any state.
            if (iQOS > 2 || iQOS < 0)
            {
                throw new PgpException(505, "Invalid QoS; must be 0, 1, or 2.");
            }
        }

        /// <summary>
        /// Test if the packet to be sent complies with the Server's limit.
        /// 
        /// Three tests:1.Receive Max 2.MQTT QOS 3.Max Packet Size
        /// 
        /// </summary>
        /// <param name="packetObj"></param>
        /// <exception cref="PgpException">if packet size beyond server's limitation, throw a PgpException.</exception>
        private void CheckServerLimits(MqttPacket packetObj)
        {
            // Limits come from the lists filled by the CONNACK, so before any CONNACK nothing is
            // checked. The ReceiveMaximum test counts unacknowledged publications for every packet
            // type, not just PUBLISH.
            var receive_maximum = this.props4conn2.IndexOf("ReceiveMaximum");

            if (receive_maximum >= 0)
            {
                var real_max = this.vals4conn2.GetInt(receive_maximum);
                if (real_max < this.arrOutgoingMessages.Count)
                {
                    throw new PgpException(500, "The number of QoS 1 and QoS 2 unacked publications exceeds Server's Receive Maximum limitation");
                }
            }

            var max_QOS = this.props4conn2.IndexOf("MaximumQoS");
            // The QoS test applies only when c() is 3, the value ProcessPacket's switch treats as
            // PUBLISH, and compares y() with the granted maximum: a QoS 2 publish against
            // MaximumQoS 1 throws 500.
            if (packetObj.c() == 3 && max_QOS >= 0)
            {
                var real_max_QOS = this.vals4conn2.GetInt(max_QOS);
                if (packetObj.y() > real_max_QOS)
                {
                    throw new PgpException(500, "The QoS level of the current publications exceeds Server's Maximin QoS limitation");
                }
            }


            var max_packet_size = this.props4conn2.IndexOf("MaximumPacketSize");
            if (max_packet_size >= 0)
            {
                var real_max_packet_size = this.vals4conn2.GetInt(max_packet_size);
                // The size test uses the full encoded packet, fixed header included.
                if (real_max_packet_size < packetObj.EncodePacket().Length)
                {
                    throw new PgpException(500, "The size of the current packet Server's Maximin Packet Size limitation");
                }
            }
        }

        /// <summary>
        /// Test if the received packet complies with the Client's limit.
        /// 
        /// Two tests:1.Receive Max 2.Max Packet Size
        /// 
        /// </summary>
        /// <param name="packetObj"></param>
        /// <exception cref="PgpException">if packet size beyond client's limitation, throw a PgpException.</exception>
        private void CheckClientLimits(MqttPacket packetObj)
        {
            // Limits come from the client's own CONNECT properties; the ReceiveMaximum test counts
            // incoming QoS 1 and QoS 2 messages still in their handshake before this packet is
            // handled.
            var receive_maximum = this.props4conn.IndexOf("ReceiveMaximum");

            if (receive_maximum >= 0)
            {
                var real_max = this.vals4conn.GetInt(receive_maximum);
                if (real_max < this.arrIncomingMessages.Count)
                {
                    throw new PgpException(500, "The number of QoS 1 and QoS 2 unacked publications exceeds Client's Receive Maximum limitation");
                }
            }

            var max_packet_size = this.props4conn.IndexOf("MaximumPacketSize");

            if (max_packet_size >= 0)
            {
                var real_max_packet_size = this.vals4conn.GetInt(max_packet_size);
                // The received packet is re-encoded to measure it, so the size is that of the
                // packet as this class would encode it.
                if (real_max_packet_size < packetObj.EncodePacket().Length)
                {
                    throw new PgpException(500, "The size of the current packet Client's Maximin Packet Size limitation");
                }
            }
        }

        /// <summary>
        /// Returns the description of an MQTT 3.1.1 return code.
        /// </summary>
        /// <param name="iRC"></param>
        /// <returns>The description of the return code</returns>
        private string GetConnectReturnCodeMessage(int iRC)
        {
            string sDesc;
            // Only called with a nonzero code; 0 and any code above 5 give "Unknown connection
            // return code".
            if (iRC == 2) sDesc = "The Client identifier is correct UTF-8 but not allowed by the Server";
            else if (iRC == 1) sDesc = "The Server does not support the level of the MQTT protocol requested by the Client";
            else if (iRC == 3) sDesc = "The Network Connection has been made but the MQTT service is unavailable";
            else if (iRC == 4) sDesc = "The data in the user name or password is malformed";
            else if (iRC == 5) sDesc = "The Client is not authorized to connect";
            else sDesc = "Unknown connection return code";
            return sDesc;
        }

        /// <summary>
        /// Returns the description of an MQTT 5 CONNACK reason code.
        /// </summary>
        /// <param name="iRC"></param>
        /// <returns>The description of the reason code</returns>
        public static string GetConnectReasonMessage(int iRC)
        {
            string sDesc;
            // Unlisted codes produce the decimal value in parentheses, for example 0x8B gives
            // "(139)Unknown reason code."
            if (iRC == 0x80)
            {
                sDesc = "(0x80)The Server does not wish to reveal the reason for the failure, or none of the other Reason Codes apply.";
            }
            else if (iRC == 0x81)
            {
                sDesc = "(0x81)Data within the CONNECT packet could not be correctly parsed.";
            }
            else if (iRC == 0x82)
            {
                sDesc = "(0x82)Data in the CONNECT packet does not conform to this specification.";
            }
            else if (iRC == 0x83)
            {
                sDesc = "(0x83)The CONNECT is valid but is not accepted by this Server.";
            }
            else if (iRC == 0x84)
            {
                sDesc = "(0x84)The Server does not support the version of the MQTT protocol requested by the Client.";
            }
            else if (iRC == 0x85)
            {
                sDesc = "(0x85)The Client Identifier is a valid string but is not allowed by the Server.";
            }
            else if (iRC == 0x86)
            {
                sDesc = "(0x86)The Server does not accept the User Name or Password specified by the Client.";
            }
            else if (iRC == 0x87)
            {
                sDesc = "(0x87)The Client is not authorized to connect.";
            }
            else if (iRC == 0x88)
            {
                sDesc = "(0x88)The MQTT Server is not available.";
            }
            else if (iRC == 0x89)
            {
                sDesc = "(0x89)The Server is busy. Try again later.";
            }
            else if (iRC == 0x8A)
            {
                sDesc = "(0x8A)This Client has been banned by administrative action. Contact the server administrator.";
            }
            else if (iRC == 0x8C)
            {
                sDesc = "(0x8C)The authentication method is not supported or does not match the authentication method currently in use.";
            }
            else if (iRC == 0x90)
            {
                sDesc = "(0x90)The Will Topic Name is not malformed, but is not accepted by this Server.";
            }
            else if (iRC == 0x95)
            {
                sDesc = "(0x95)The CONNECT packet exceeded the maximum permissible size.";
            }
            else if (iRC == 0x97)
            {
                sDesc = "(0x97)An implementation or administrative imposed limit has been exceeded.";
            }
            else if (iRC == 0x99)
            {
                sDesc = "(0x99)The Will Payload does not match the specified Payload Format Indicator.";
            }
            else if (iRC == 0x9A)
            {
                sDesc = "(0x9A)The Server does not support retained messages, and Will Retain was set to 1.";
            }
            else if (iRC == 0x9B)
            {
                sDesc = "(0x9B)The Server does not support the QoS set in Will QoS.";
            }
            else if (iRC == 0x9C)
            {
                sDesc = "(0x9C)The Client should temporarily use another server.";
            }
            else if (iRC == 0x9D)
            {
                sDesc = "(0x9D)The Client should permanently use another server.";
            }
            else if (iRC == 0x9F)
            {
                sDesc = "(0x9F)The connection rate limit has been exceeded.";
            }
            else
            {
                sDesc = "(" + iRC + ")Unknown reason code.";
            }
            return sDesc;
        }
        /// <summary>
        /// Returns the description of an MQTT 5 DISCONNECT reason code.
        /// </summary>
        /// <param name="iRC"></param>
        /// <returns>The description of the reason code</returns>
        public static string GetDisconnectReasonMessage(int iRC)
        {
            string sDesc;
            // Unlisted codes give the decimal value in parentheses, for example 0x84 gives
            // "(132)Unknown disconnect reason code."
            if (iRC == 0x80)
            {
                sDesc = "(0x80)The Connection is closed but the sender either does not wish to reveal the reason, or none of the other Reason Codes apply.";
            }
            else if (iRC == 0x81)
            {
                sDesc = "(0x81)The received packet does not conform to this specification.";
            }
            else if (iRC == 0x82)
            {
                sDesc = "(0x82)An unexpected or out of order packet was received.";
            }
            else if (iRC == 0x83)
            {
                sDesc = "(0x83)The packet received is valid but cannot be processed by this implementation.";
            }
            else if (iRC == 0x87)
            {
                sDesc = "(0x87)The request is not authorized.";
            }
            else if (iRC == 0x89)
            {
                sDesc = "(0x89)The Server is busy and cannot continue processing requests from this Client.";
            }
            else if (iRC == 0x8B)
            {
                sDesc = "(0x8B)The Server is shutting down.";
            }
            else if (iRC == 0x8D)
            {
                sDesc = "(0x8D)The Connection is closed because no packet has been received for 1.5 times the Keepalive time.";
            }
            else if (iRC == 0x8E)
            {
                sDesc = "(0x8E)Another Connection using the same ClientID has connected causing this Connection to be closed.";
            }
            else if (iRC == 0x8F)
            {
                sDesc = "(0x8F)The Topic Filter is correctly formed, but is not accepted by this Sever.";
            }
            else if (iRC == 0x90)
            {
                sDesc = "(0x90)The Topic Name is correctly formed, but is not accepted by Server.";
            }
            else if (iRC == 0x93)
            {
                sDesc = "(0x93)The Server has received more than Receive Maximum publication for which it has not sent PUBACK or PUBCOMP.";
            }
            else if (iRC == 0x94)
            {
                sDesc = "(0x94)The Server has received a PUBLISH packet containing a Topic Alias which is greater than the Maximum Topic Alias it sent in the CONNECT or CONNACK packet.";
            }
            else if (iRC == 0x95)
            {
                sDesc = "(0x95)The packet size is greater than Maximum Packet Size for Server.";
            }
            else if (iRC == 0x96)
            {
                sDesc = "(0x96)The received data rate is too high.";
            }
            else if (iRC == 0x97)
            {
                sDesc = "(0x97)An implementation or administrative imposed limit has been exceeded.";
            }
            else if (iRC == 0x98)
            {
                sDesc = "(0x98)The Connection is closed due to an administrative action.";
            }
            else if (iRC == 0x99)
            {
                sDesc = "(0x99)The payload format does not match the one specified by the Payload Format Indicator.";
            }
            else if (iRC == 0x9A)
            {
                sDesc = "(0x9A)The Server has does not support retained messages.";
            }
            else if (iRC == 0x9B)
            {
                sDesc = "(0x9B)The Server has does not support retained messages.";
            }
            else if (iRC == 0x9C)
            {
                sDesc = "(0x9C)The Client should temporarily change its Server.";
            }
            else if (iRC == 0x9D)
            {
                sDesc = "(0x9D)The Server is moved and the Client should permanently change its server location.";
            }
            else if (iRC == 0x9E)
            {
                sDesc = "(0x9E)The Server does not support Shared Subscriptions.";
            }
            else if (iRC == 0x9F)
            {
                sDesc = "(0x9F)This connection is closed because the connection rate is too high.";
            }
            else if (iRC == 0xA0)
            {
                sDesc = "(0xA0)The maximum connection time authorized for this connection has been exceeded.";
            }
            else if (iRC == 0xA1)
            {
                sDesc = "(0xA1)The Server does not support Subscription Identifiers; the subscription is not accepted.";
            }
            else if (iRC == 0xA2)
            {
                sDesc = "(0xA2)The Server does not support Wildcard Subscriptions; the subscription is not accepted.";
            }
            else
            {
                sDesc = "(" + iRC + ")Unknown disconnect reason code.";
            }

            return sDesc;
        }

        /// <summary>
        /// Returns the description corresponding to the MQTT 5 PUBACK ResCode
        /// </summary>
        /// <param name="dAckReasonCode"></param>
        /// <returns>The description of the reason code</returns>
        public static string GetPublishReasonMessage(int dAckReasonCode)
        {
            string sAckReasonCodeDesc;
            // Shared by the PUBACK, PUBREC, PUBCOMP and PUBREL handling; 0x10 marks success with
            // no matching subscribers, and unlisted codes give the decimal value in parentheses.
            if (dAckReasonCode == 0x10)
            {
                sAckReasonCodeDesc = "(0x10)No matching subscribers.";
            }
            else if (dAckReasonCode == 0x80)
            {
                sAckReasonCodeDesc = "(0x80)Unspecified error.";
            }
            else if (dAckReasonCode == 0x83)
            {
                sAckReasonCodeDesc = "(0x83)Implementation specific error.";
            }
            else if (dAckReasonCode == 0x87)
            {
                sAckReasonCodeDesc = "(0x87)Not authorized.";
            }
            else if (dAckReasonCode == 0x90)
            {
                sAckReasonCodeDesc = "(0x90)Topic Name invalid.";
            }
            else if (dAckReasonCode == 0x91)
            {
                sAckReasonCodeDesc = "(0x91)Packet Identifier in use.";
            }
            else if (dAckReasonCode == 0x92)
            {
                sAckReasonCodeDesc = "(0x92)Packet Identifier not found.";
            }
            else if (dAckReasonCode == 0x97)
            {
                sAckReasonCodeDesc = "(0x97)Quota exceeded.";
            }
            else if (dAckReasonCode == 0x99)
            {
                sAckReasonCodeDesc = "(0x99)Payload format invalid.";
            }
            else
            {
                sAckReasonCodeDesc = "(" + dAckReasonCode + ")Unknown reason code.";
            }
            return sAckReasonCodeDesc;
        }

        /// <summary>
        /// Returns the description corresponding to the MQTT 5 SUBACK ResCode
        /// </summary>
        /// <param name="dSubAckReasonCode"></param>
        /// <returns>The description of the reason code</returns>
        private string GetSubAckReasonMessage(int dSubAckReasonCode)
        {
            string sSubAckReasonCodeDesc;
            // Used for both SUBACK and UNSUBACK failure codes; the argument is a byte widened to
            // int, so it ranges from 0 to 255.
            if (dSubAckReasonCode == 0)
            {
                sSubAckReasonCodeDesc = "(0x00)Granted QoS 0.";
            }
            else if (dSubAckReasonCode == 1)
            {
                sSubAckReasonCodeDesc = "(0x01)Granted QoS 1.";
            }
            else if (dSubAckReasonCode == 2)
            {
                sSubAckReasonCodeDesc = "(0x02)Granted QoS 2.";
            }
            else if (dSubAckReasonCode == 0x11)
            {
                sSubAckReasonCodeDesc = "(0x11)(0x11)No subscription existed.";
            }
            else if (dSubAckReasonCode == 0x80)
            {
                sSubAckReasonCodeDesc = "(0x80)Unspecified error.";
            }
            else if (dSubAckReasonCode == 0x83)
            {
                sSubAckReasonCodeDesc = "(0x83)Implementation specific error.";
            }
            else if (dSubAckReasonCode == 0x87)
            {
                sSubAckReasonCodeDesc = "(0x87)Not authorized.";
            }
            else if (dSubAckReasonCode == 0x8F)
            {
                sSubAckReasonCodeDesc = "(0x8F)Topic Filter invalid.";
            }
            else if (dSubAckReasonCode == 0x91)
            {
                sSubAckReasonCodeDesc = "(0x91)Packet Identifier in use.";
            }
            else if (dSubAckReasonCode == 0x97)
            {
                sSubAckReasonCodeDesc = "(0x97)Quota exceeded.";
            }
            else if (dSubAckReasonCode == 0x9E)
            {
                sSubAckReasonCodeDesc = "(0x9E)Shared Subscriptions not supported.";
            }
            else if (dSubAckReasonCode == 0xA1)
            {
                sSubAckReasonCodeDesc = "(0xA1)Subscription Identifiers not supported.";
            }
            else if (dSubAckReasonCode == 0xA2)
            {
                sSubAckReasonCodeDesc = "(0xA2)Wildcard Subscriptions not supported.";
            }
            else
            {
                sSubAckReasonCodeDesc = "(" + dSubAckReasonCode + ")Unknown reason code.";
            }
            return sSubAckReasonCodeDesc;
        }

        /// <summary>
        /// Returns the first index whose name passes StringUtil.DP against the given name, or -1;
        /// the caller uses that index in the matching value list.
        /// </summary>
        private int FindProperty(StringList haystack, string needle)
        {
            for (int i = 0; i < haystack.Count(); i++)
            {
                if (StringUtil.DP(haystack.GetItem(i), needle))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// An absent name is appended to both lists together, which keeps them in step. When the
        /// name exists, the found index is passed to InsertAt on the value list while the name list
        /// stays as it is.
        /// </summary>
        private void SetProperty(StringList needle_props, StringList needle_vals, string prop_name, string prop_value)
        {
            var ret = this.FindProperty(needle_props, prop_name);
            if (ret < 0)
            {
                needle_props.Add(prop_name);
                needle_vals.Add(prop_value);
            }
            else
            {
                needle_vals.InsertAt(ret, prop_value);
            }
        }

        /// <summary>
        /// This and the helpers below route each transport operation to the tunnel client or the
        /// base class according to UsingTunnel, so SetServerUri has to run before any of them.
        /// </summary>
        private void ProcessTransport(int actionType)
        {
            if (this.UsingTunnel)
            {
                this.mqttTunnelClient.ProcessKeepAlive(actionType);
            }
            else
            {
                base.ProcessKeepAlive(actionType);
            }
        }

        /// <summary>
        /// Transport-level connection only; IsConnected adds the requirement of an accepted
        /// CONNACK.
        /// </summary>
        private bool IsTransportConnected()
        {
            var isConnected = this.UsingTunnel ? this.mqttTunnelClient.IsConnected() : base.IsConnected();
            return isConnected;
        }

        private bool IsTransportReady()
        {
            var result = this.UsingTunnel ? this.mqttTunnelClient.IsSessionEstablished() : base.IsSessionEstablished();
            return result;
        }

        /// <summary>
        /// Reconnect calls this with false, false before its retry loop.
        /// </summary>
        private void SetTransportState(bool bReceiving, bool bSending)
        {
            if (this.UsingTunnel)
            {
                this.mqttTunnelClient.N(bReceiving, bSending);
            }
            else
            {
                base.N(bReceiving, bSending);
            }
        }

        /// <summary>
        /// Read right after a failed write to learn how many bytes the transport accepted before it
        /// blocked.
        /// </summary>
        private int GetTransportBytesSent()
        {
            var result = this.UsingTunnel ? this.mqttTunnelClient.Bf() : base.Bf();
            return result;
        }

        /// <summary>
        /// Opens or closes the transport connection to the MQTT Server.
        /// </summary>
        /// <param name="bOpen">True to open the connection, false to close it</param>
        /// <exception cref="PgpException">if failed to connect Server, then a PgpException will be thrown.</exception>
        private void OpenTransport(bool bOpen)
        {

            // The tunnel is configured on each open with the WebSocket path, the server URI, DT()
            // when positive, and further base class values including Jp(), then started with
            // eA(true); closing it calls U().
            if (this.UsingTunnel)
            {
                if (bOpen)
                {
                    this.mqttTunnelClient.eG(this.GetWebSocketPath());
                    this.mqttTunnelClient.et(this.Jz());
                    this.mqttTunnelClient.tP(this.GetServerUri());

                    if (this.DT() > 0)
                    {
                        this.mqttTunnelClient.ta(this.DT());

                    }

                    this.mqttTunnelClient.YT(this.Da());

                    this.mqttTunnelClient.ef(this.JX());
                    this.mqttTunnelClient.rE(this.WQ());
                    this.mqttTunnelClient.XB(this.Jp());
                    this.mqttTunnelClient.rv(this.WL());
                    this.mqttTunnelClient.eA(true);
                }
                else
                {
                    this.mqttTunnelClient.U();
                }
            }
            else
            {
                // The base transport gets the URI only on open; both open and close go through eA
                // with the flag.
                if (bOpen)
                {
                    base.eI(this.GetServerUri());
                }
                base.eA(bOpen);
            }
        }

        private void SendTransportData(byte[] baSendBuffer)
        {
            if (this.UsingTunnel)
            {
                this.mqttTunnelClient.wc(baSendBuffer);
            }
            else
            {
                wc(baSendBuffer);
            }
        }

        /// <summary>
        /// Recording the error on the active transport, instead of throwing, lets the thread that
        /// pumps that transport surface it.
        /// </summary>
        private void SetTransportError(Exception e)
        {
            if (this.UsingTunnel)
            {
                this.mqttTunnelClient.SetError(e);
            }
            else
            {
                base.SetError(e);
            }
        }

        /// <summary>
        /// PerformAction calls this first, so a fault already recorded on the active transport
        /// stops a new action.
        /// </summary>
        private void CheckTransportState()
        {
            if (this.UsingTunnel)
            {
                this.mqttTunnelClient.JG();
            }
            else
            {
                base.JG();
            }
        }

        /// <summary>
        /// Logs every sent and received packet when the log level is 3 or higher.
        /// </summary>
        /// <param name="packetObj"></param>
        /// <param name="bSent"></param>
        private void LogPacket(MqttPacket packetObj, bool bSent)
        {
            // Packets are logged only when JW() is at least 3; the packet is encoded again for the
            // dump.
            if (this.JW() < 3)
            {
                return;
            }

            var logBuilder = new ByteBuffer2();
            byte[] content = packetObj.EncodePacket();
            // The packet type is the high nibble of the first byte of the fixed header: 0x30 gives
            // 3, PUBLISH, and 0xC0 gives 12, PINGREQ.
            var dPacketIdx = content[0] >> 4 & 15;

            logBuilder.L("[MQTT] %s packet type (%d) %s.\r\n", new object[] { bSent ? "Outgoing" : "Incoming", dPacketIdx,
                MqttPacket.w(dPacketIdx) });
            logBuilder.DI(content);
            this.OnLog(3, logBuilder.a(), "Packet");
        }

        /// <summary>
        /// Level 1 messages appear whenever JW() is at least 1; LogDetail uses level 2 and LogDebug
        /// level 3.
        /// </summary>
        private void LogInfo(string message)
        {
            this.Log(1, message, "Info");
        }

        private void LogDetail(string message, string verb)
        {
            this.Log(2, message, verb);
        }

        private void LogDebug(string message, string verb)
        {
            this.Log(3, message, verb);
        }

        /// <summary>
        /// A message passes only when JW() is at least its level, so raising LogLevel shows more
        /// detail.
        /// </summary>
        private void Log(int logLevel, string message, string verb)
        {
            if (this.JW() < logLevel)
            {
                return;
            }

            OnLog(logLevel, message, verb);
        }

        /// <summary>
        /// Lists the handshake state names in the order of their numeric codes, matching the inline
        /// comments: 0 and 1 are the outgoing waits for PUBACK and PUBREC, 3 the wait for PUBCOMP,
        /// and 5 to 8 the incoming steps.
        /// </summary>
        private static string[] PacketStateNames = { "OUTGOING_WAIT_PUBACK", "OUTGOING_WAIT_PUBREC", "OUTGOING_SEND_PUBREL", "OUTGOING_WAIT_PUBCOMP", "OUTGOING_SEND_FINISH", "INCOMING_SEND_PUBACK", "INCOMING_SEND_PUBREC", "INCOMING_WAIT_PUBREL", "INCOMING_SEND_PUBCOMP", "INCOMING_RECV_FINISH" };
    }
}
