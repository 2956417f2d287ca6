/*
 * Carries MQTT over a WebSocket client and builds and parses MQTT packets as raw bytes.
 * MqttTransportAdapter passes every transport callback to its MqttClientSession, and passes
 * received bytes on unless forwarding is switched off. MqttPacket.ParsePacket takes one whole
 * frame out of an inbound buffer and wraps it as an MqttPacket, or as an MqttPublishPacket for
 * type 3. Outbound packets are filled in body order, and ToBytes inserts the length header last.
 * PendingOperation holds one deferred session call and runs it under the session's dxr lock, the
 * same object handed to the transport's base constructor.
 */
namespace ConnectionProperties
{
	internal sealed class MqttTransportAdapter : WebSocketClient
	{
		private MqttClientSession session = null;

		private bool suppressForwarding = false;

		public MqttTransportAdapter(MqttClientSession session) : base(null, session.dxr)
		{
			// The session is stored before ConfigureTransport runs, so the callbacks below always
			// have a target.
			this.session = session;
			this.ConfigureTransport();
		}

		/// <summary>
		/// Disconnects while dropping inbound data. The finally block clears the flag even if
		/// Disconnect throws, so later frames are not lost.
		/// </summary>
		public void ProcessWithoutForwarding()
		{
			suppressForwarding = true;
			try
			{
				base.Disconnect();
			}
			finally
			{
				suppressForwarding = false;
			}
		}

		public override void OnSubscribeAck(int code, string message)
		{
			session.OnConnectAck(code, message);
		}

		/// <summary>
		/// The base close handling runs first, and only after it returns is the session told.
		/// </summary>
		public override void HandleClose(int code, string message)
		{
			base.HandleClose(code, message);
			session.OnDisconnected(code, message);
		}
		public override void OnError(int code, string message)
		{
			session.OnError(code, message);
		}

		public override void FlushQueue()
		{
			session.OnSendBufferDrained();
		}

		public override void OnDisconnect(string message)
		{
			session.I(message);
		}

		protected internal override void NotifyDataReceived(int opcode, byte[] data, bool flag, bool lastFrame)
		{
			if (!suppressForwarding)
			{
				session.ProcessReceivedBytes(data, flag);
			}
		}
		public override void NotifyStatus(string status, int code, string text1, string text2)
		{
			this.session.NotifyConnectionStatus(status, code, text1, text2);
		}

		public override void OnPublishReceived(byte[] data, string text1, string text2, string text3, bool[] flags)
		{
			session.O(data, text1, text2, text3, flags);
		}

		private void ConfigureTransport()
		{
			// The "mqtt" subprotocol, frame type 2 and the r(false) call are all applied once,
			// from the constructor.
			SetSubProtocol("mqtt");
			SetFrameType(2);
			r(false);
		}
	}

	/// <summary>
	/// Stores a single session call as an operation code (1 ack, 2 received publish, 3 subscribe, 4
	/// unsubscribe, 5 sent publish) plus its arguments. Each setter overwrites the code, so a
	/// second Set before Execute replaces the first.
	/// </summary>
	internal sealed class PendingOperation
	{
		private MqttClientSession session;

		private object syncRoot;

		private int operation;

		private int packetId;

		private int ackType;

		private int ackCode;

		internal string topic;

		internal int qos;

		internal byte[] payload;

		internal bool retain;

		internal bool duplicate;

		internal string subscribeFilter;

		internal int subscribeQos;

		internal int extra;

		internal string unsubscribeFilter;

		internal PendingOperation(MqttClientSession session)
		{
			this.session = session;
			syncRoot = session.dxr;
		}

		internal void SetPacketAck(int packetId, int ackType, int ackCode, int extra)
		{
			operation = 1;
			this.packetId = packetId;
			this.ackType = ackType;
			this.ackCode = ackCode;
			this.extra = extra;
		}

		internal void SetPublish(int packetId, string topic, int qos, byte[] payload, bool retain, bool duplicate)
		{
			operation = 2;
			this.packetId = packetId;
			this.topic = topic;
			this.qos = qos;
			this.payload = payload;
			this.retain = retain;
			this.duplicate = duplicate;
		}

		internal void SetSubscribe(string filter, int qos, int extra)
		{
			operation = 3;
			subscribeFilter = filter;
			subscribeQos = qos;
			this.extra = extra;
		}

		internal void SetUnsubscribe(string filter, int extra)
		{
			operation = 4;
			unsubscribeFilter = filter;
			this.extra = extra;
		}

		internal void SetPublishAgain(int packetId, string topic, int qos, byte[] payload, bool retain, bool duplicate)
		{
			operation = 5;
			this.packetId = packetId;
			this.topic = topic;
			this.qos = qos;
			this.payload = payload;
			this.retain = retain;
			this.duplicate = duplicate;
		}

		internal void Execute()
		{
			// The code is read and reset to 0 inside the lock before dispatching, so IsIdle
			// reports true once the call has been taken. Code 0 dispatches nothing.
			lock (syncRoot)
			{
				int current = operation;
				operation = 0;
				switch (current)
				{
					case 1:
						session.DispatchAcknowledgement(packetId, ackType, ackCode, extra);
						break;
					case 2:
						session.DispatchReceivedMessage(packetId, topic, qos, payload, retain, duplicate);
						break;
					case 3:
						session.DispatchSubscribe(subscribeFilter, subscribeQos, extra);
						break;
					case 4:
						session.DispatchUnsubscribe(unsubscribeFilter, extra);
						break;
					case 5:
						session.DispatchSentMessage(packetId, topic, qos, payload, retain, duplicate);
						break;
				}
				CollectionUtil.V(syncRoot);
			}
		}

		internal bool IsIdle()
		{
			return operation == 0;
		}
	}

	internal class MqttPacket : CertificateItemBase
	{

		private ByteBuffer buffer = null;

		private int packetType = 0;

		private int flags = 0;

		private int remainingLength = -1;

		private int lengthSize = 0;

		private int packetId = -1;

		/// <summary>
		/// Parses a complete frame. The high nibble of byte 0 is the type and the low nibble the
		/// flags, for example 0x3B gives type 3, DUP set, QoS 1 and retain set.
		/// </summary>
		public MqttPacket(byte[] data)
		{
			buffer = new ByteBuffer(data);
			packetType = (data[0] & 0xF0) >> 4;
			flags = data[0] & 0x0F;

			int[] i = new int[1];
			remainingLength = DecodeRemainingLength(data, i);
			lengthSize = i[0];

			SeekPayload();

			// These are the types listed as PUBACK, PUBREC, PUBREL, PUBCOMP, SUBACK and UNSUBACK.
			// They start with a two-byte packet id, read here, and SeekPayload then repositions by
			// the same lengthSize + 1 offset.
			if (packetType == 4 || packetType == 5 || packetType == 6 || packetType == 7 || packetType == 9 || packetType == 11)
			{
				packetId = ReadUInt16();
				SeekPayload();
			}
		}

		/// <summary>
		/// Starts an outbound packet with only the first header byte. remainingLength stays -1
		/// until ToBytes encodes the length.
		/// </summary>
		public MqttPacket(int type)
		{
			packetType = type;
			flags = 0;
			remainingLength = -1;
			lengthSize = 0;
			buffer = new ByteBuffer();
			buffer.j(((packetType << 4) | flags) & 0xFF);
		}

		public int GetPacketType()
		{
			return packetType;
		}

		public bool IsDuplicate()
		{
			return ((flags & 0x08) == 0) ? false : true;
		}

		public bool IsRetain()
		{
			return ((flags & 0x01) == 0) ? false : true;
		}

		/// <summary>
		/// QoS occupies bits 1–2, so flags 0x04 gives 2.
		/// </summary>
		public int GetQos()
		{
			return (flags & 0x06) >> 1;
		}

		public int GetRemainingLength()
		{
			return remainingLength;
		}

		public int GetPacketId()
		{
			return packetId;
		}

		public void SetDuplicate(bool d)
		{
			if (d)
			{
				flags |= (0x08);
			}
			else
			{
				flags &= ~(0x08);
			}
			// Each flag setter rewrites byte 0 so the buffer always matches the flags field.
			buffer.bq(0, (byte)(((packetType << 4) | flags) & 0xFF));
		}

		public void SetRetain(bool r)
		{
			if (r)
			{
				flags |= 0x01;
			}
			else
			{
				flags &= ~(0x01);
			}
			buffer.bq(0, (byte)(((packetType << 4) | flags) & 0xFF));
		}

		public void SetQos(int q)
		{
			// The QoS bits are cleared first, so lowering QoS to 0 leaves no stale bits.
			flags &= ~(0x06);
			if (q > 0)
			{
				flags |= q << 1;
			}
			buffer.bq(0, (byte)(((packetType << 4) | flags) & 0xFF));
		}

		public void SetPacketId(int id)
		{
			packetId = id;
		}

		public void WriteBytes(byte[] data)
		{
			buffer.e(data);
		}

		public void WriteString(string s)
		{
			byte[] str = StringUtil.kR(s);
			buffer.Tw(str.Length);
			buffer.e(str);
		}

		public void WriteByte(int b)
		{
			buffer.j(b);
		}

		public void WriteUInt16(int i)
		{
			buffer.Tw(i);
		}

		public virtual byte[] ToBytes()
		{
			// The header is encoded only once. Afterwards remainingLength is non-negative, and
			// repeat calls do not insert a second length.
			if (remainingLength < 0)
			{
				EncodeHeader();
			}
			return buffer.F();
		}

		public void SeekPayload()
		{
			buffer.u(lengthSize + 1);
		}

		public byte ReadByte()
		{
			return buffer.t();
		}

		public string ReadString()
		{
			int i = buffer.u();
			byte[] b = buffer.TC(i);
			return StringUtil.kX(b);
		}

		public int ReadUInt16()
		{
			return buffer.u() & 0xFFFF;
		}

		public byte[] ReadBytes(int i)
		{
			return buffer.TC(i);
		}

		public int GetReaderPosition()
		{
			return buffer.L;
		}

		public int ReadVarInt()
		{
			return DecodeVarInt(buffer, null);
		}

		/// <summary>
		/// Decodes a variable-length integer, 7 bits per byte, least significant first, continuing
		/// while bit 7 is set. This loop has no byte limit. When i is given, i[0] gets the byte
		/// count.
		/// </summary>
		public static int DecodeVarInt(ByteBuffer ais, int[] i)
		{
			byte d;
			int s = 0;
			int a = 0;
			int m = 1;
			do
			{
				d = ais.t();
				a++;
				s += (d & 127) * m;
				m *= 128;
			} while ((d & 128) != 0);

			if (i != null)
			{
				i[0] = a;
			}
			return s;
		}

		public static string GetPacketTypeName(int i)
		{
			if ((i < 1) || (i > 14))
			{
				return "UNKNOWN";
			}
			return types[i];
		}

		/// <summary>
		/// Returns null when fewer than 2 bytes are counted, when the length bytes are incomplete,
		/// or when the frame is not yet fully present. Only a complete frame is taken, and then
		/// a(0, totalsize) is applied to the source.
		/// </summary>
		public static MqttPacket ParsePacket(ByteBuffer2 session)
		{
			int size = session.V();
			if (size < 2)
			{
				return null;
			}
			byte[] target;
			// Only 5 bytes are needed to read the length: the header byte plus at most 4 length
			// bytes.
			if (size > 5) {
				target = session.e(0, 5);
			}
			else {
				target = session.X();

			}
			int[] fxssize = new int[1];

			int vals = DecodeRemainingLength(target, fxssize);
			if (vals == -1)
			{
				return null;
			}
			int totalsize = 1 + fxssize[0] + vals;
			if (totalsize > size)
			{
				return null;
			}
			target = session.e(0, totalsize);

			int type = target[0] >> 4;
			MqttPacket xml = null;
			if (type == 3)
			{
				xml = new MqttPublishPacket(target);
			}
			else
			{
				xml = new MqttPacket(target);
			}

			session.a(0, totalsize);
			return xml;
		}

		/// <summary>
		/// Starts at index 1, past the header byte, and returns -1 if the bytes run out before a
		/// byte without the continuation bit. For example [x, 0xC1, 0x02] gives 65 + 2·128 = 321,
		/// with offset 2.
		/// </summary>
		private static int DecodeRemainingLength(byte[] xml, int[] offset)
		{
			byte encode;
			int ret = 0;
			int i = 1;
			int m = 1;
			do
			{
				if (m >= xml.Length)
				{
					return -1;
				}
				encode = xml[m];
				m++;
				ret += (encode & 127) * i;
				i *= 128;
			} while ((encode & 128) != 0);

			if (offset != null)
			{
				offset[0] = m - 1;
			}
			return ret;
		}

		protected internal void EncodeHeader()
		{
			// Everything after the header byte counts as the remaining length. The buffer is then
			// rebuilt as header, length bytes, body.
			remainingLength = buffer.N() - 1;
			byte h = buffer.m(0);
			byte[] data = buffer.bL(1, remainingLength);
			lengthSize = 0;
			long x = remainingLength;
			byte[] size2 = new byte[4];
			byte tmp;
			do
			{
				// Example: 321 encodes as 0xC1 (65 with the continuation bit) then 0x02. At most 4
				// bytes are written.
				tmp = (byte)(x % 128);
				x = x / 128;
				if (x > 0)
				{
					tmp |= 128;
				}
				size2[lengthSize++] = tmp;
			} while ((x > 0) && (lengthSize < 4));

			buffer.ZW();
			buffer.z(h);
			buffer.e(size2, 0, lengthSize);
			buffer.e(data);
		}

		private static string[] types = new string[] {"", "CONNECT", "CONNACK", "PUBLISH", "PUBACK", "PUBREC", "PUBREL", "PUBCOMP", "SUBSCRIBE", "SUBACK", "UNSUBSCRIBE", "UNSUBACK", "PINGREQ", "PINGRESP", "DISCONNECT"};
	}

	internal sealed class MqttPublishPacket : MqttPacket
	{

		private string topic = null;

		private int stage = 0;

		private long createdTicks = 0;

		private byte[] payload = EmptyBytes.f;

		private bool propertiesEnabled = false;

		private StringList propertyNames = new StringList();
		private StringList propertyValues = new StringList();

		/// <summary>
		/// The topic is read first, then the packet id only when QoS &gt; 0. Stage is 6 for QoS 2
		/// and 5 otherwise.
		/// </summary>
		public MqttPublishPacket(byte[] data) : base(data)
		{
			topic = base.ReadString();

			if (GetQos() > 0)
			{
				SetPacketId(base.ReadUInt16());
			}

			stage = GetQos() == 2 ? 6 : 5;
		}

		public MqttPublishPacket(bool duplicate, int qos, bool retain, string topicName, int id, byte[] data) : base(3)
		 {
			// DUP is forced off for QoS 0. The payload is kept aside and appended only in ToBytes,
			// after the topic, id and properties.
			SetDuplicate((qos == 0) ? false : duplicate);
			SetQos(qos);
			SetRetain(retain);
			WriteString(topicName);
			if (qos > 0)
			{
				WriteUInt16(id);
			}
			payload = data;
			SetPacketId(id);

			topic = topicName;
			stage = -1;
		}

		/// <summary>
		/// These `new` members hide the base ones with different meanings. EncodeHeader returns the
		/// topic, GetRemainingLength returns the stage, ReadUInt16 returns DUP, ReadString returns
		/// retain, and IsRetain returns the payload. Inside this class, base.* is used to reach the
		/// originals.
		/// </summary>
		public new string EncodeHeader()
		{
			return topic;
		}

		public new int GetRemainingLength()
		{
			return stage;
		}

		public new bool ReadUInt16()
		{
			return IsDuplicate();
		}

		public new bool ReadString()
		{
			return base.IsRetain();
		}

		public long GetCreatedTicks()
		{
			return createdTicks;
		}

		/// <summary>
		/// Clears both output lists, then splits each "UserProperty" value at ":" into name and
		/// value, using "" for a missing part.
		/// </summary>
		public void ReadUserProperties(StringList names, StringList wvs)
		{
			names.m();
			wvs.m();
			for (int i = 0; i < propertyNames.w(); i++)
			{
				if (StringUtil.Ai(propertyNames.X(i), "UserProperty"))
				{
					string[] temp = StringUtil.y(propertyValues.X(i), ":", true, false);
					names.a(temp.Length > 0 ? temp[0] : "");
					wvs.a(temp.Length > 1 ? temp[1] : "");
				}
			}
		}

		/// <summary>
		/// Walks past the topic, the packet id and any properties, checking each length against
		/// what remains. Any mismatch returns an empty array. Example: remaining length 20, topic
		/// length 5, QoS 1 leaves 20 − 7 − 2 = 11 payload bytes.
		/// </summary>
		public new byte[] IsRetain()
		{
			SeekPayload();

			int vsize = base.GetRemainingLength();
			if (vsize < 2)
			{
				return EmptyBytes.f;
			}
			int topicsize = base.ReadUInt16();
			if (topicsize > vsize - 2)
			{
				return EmptyBytes.f;
			}
			ReadBytes(topicsize);
			vsize -= topicsize + 2;

			if (GetQos() > 0)
			{
				if (vsize < 2)
				{
					return EmptyBytes.f;
				}
				base.ReadUInt16();
				vsize -= 2;
			}

			if (propertiesEnabled)
			{
				int start = GetReaderPosition();
				int end = ReadVarInt();
				int consumed = GetReaderPosition() - start;
				if (end < 0 || consumed > vsize || end > vsize - consumed)
				{
					return EmptyBytes.f;
				}
				ReadBytes(end);
				vsize -= GetReaderPosition() - start;
			}
			if (vsize < 0)
			{
				return EmptyBytes.f;
			}
			return ReadBytes(vsize);
		}

		public override byte[] ToBytes()
		{
			// The body is appended only before the first encoding. Once base.ToBytes has set the
			// length, repeat calls just return the bytes.
			if (base.GetRemainingLength() < 0)
			{
				if (propertiesEnabled)
				{
					ByteBuffer data = new ByteBuffer();
					MqttClientSession.WriteProperties(data, propertyNames, propertyValues);
					WriteBytes(data.F());
				}
				WriteBytes(payload);
			}
			return base.ToBytes();
		}

		/// <summary>
		/// Records the new stage and refreshes createdTicks from ArrayUtil.a().
		/// </summary>
		public void SetStage(int q)
		{
			stage = q;
			createdTicks = ArrayUtil.a();
		}

		public void SetPropertiesEnabled(bool w)
		{
			propertiesEnabled = w;
		}

		/// <summary>
		/// Copies the pairs as given, without the "UserProperty" wrapping. A null list leaves both
		/// stored lists empty.
		/// </summary>
		public void SetUserProperties(StringList names, StringList wvs)
		{
			propertyNames.m();
			propertyValues.m();
			if ((names == null) || (wvs == null))
			{
				return;
			}
			for (int i = 0; i < names.w(); i++)
			{
				propertyNames.a(names.X(i));
				propertyValues.a(wvs.X(i));
			}
		}

		public void AddUserProperties(StringList names, StringList wvs)
		{
			// Goes backwards so that removing an entry does not shift indices still to be visited.
			// New pairs are stored as "UserProperty" with the value "name:value".
			for (int i = propertyNames.w() - 1; i >= 0; i--)
			{
				if (StringUtil.Ai(propertyNames.X(i), "UserProperty"))
				{
					propertyNames.N(i);
					propertyValues.N(i);
				}
			}
			for (int i = 0; i < names.w(); i++)
			{
				propertyNames.a("UserProperty");
				propertyValues.a(names.X(i) + ":" + wvs.X(i));
			}
		}
	}
}
