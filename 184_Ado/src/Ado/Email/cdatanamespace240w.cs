/*
 * Moves MQTT traffic between a channel and an IMqttSession. ProtocolBridge receives the channel's
 * callbacks and forwards each one to the session. PendingAction holds a single queued session call
 * and runs it while holding the owner's Q object, which is also the second argument ProtocolBridge
 * passes to its base. MqttPacket builds and reads packets around a fixed header: a type nibble, a
 * flag nibble and a base-128 remaining length. Its Parse method takes complete packets from a
 * ByteAccumulator and returns MqttPublishPacket for type 3, which adds the topic, packet id, user
 * properties and payload.
 */
namespace Ado.Email {

		# region internal sealed class ProtocolBridge: MqttChannel

		/// <summary>
		/// Channel subclass whose overrides hand each event to the owning session; data events are
		/// dropped while ProcessIncoming is running.
		/// </summary>
		internal sealed class ProtocolBridge : MqttChannel {
			private IMqttSession session = null;
			private bool processing = false;

			/// <summary>
			/// The owner must be a ClientBase, because its Q object is cast out and passed to the
			/// base constructor; Configure runs only after session is stored.
			/// </summary>
			public ProtocolBridge(IMqttSession owner):base(null, ((ClientBase)owner).Q) {
				session = owner;
				Configure();
			}

			/// <summary>
			/// The flag stays set for the whole base.Tk() call, so OnDataReceived ignores data that
			/// arrives during it; the finally block clears the flag even if Tk throws.
			/// </summary>
			public void ProcessIncoming() {
				processing = true;
				try {
					base.Tk();
				} finally {
					processing = false;
				}
			}

			public override void OnPubAck(int id, string message) {
				session.hO(id, message);
			}

			public override void OnPubRec(int id, string message) {
				// Unlike the other overrides, this one runs the base handler before notifying the
				// session.
				base.OnPubRec(id, message);
				session.hu(id, message);
			}

			public override void OnPubComp(int id, string message) {
				session.p(id, message);
			}

			public override void OnPingResp() {
				session.TW();
			}

			public override void OnDisconnect(string message) {
				session.i(message);
			}

			/// <summary>
			/// The id and the last flag are not forwarded; while processing is true the data is
			/// discarded rather than queued.
			/// </summary>
			protected internal override void OnDataReceived(int id, byte[] data, bool flag, bool other) {
				bool busy = processing;
				if (!busy) {
					session.hN(data, flag);
				}
			}

			public override void OnSubscribed(string name, int code, string detail, string extra) {
				session.lT(name, code, detail, extra);
			}

			public override void OnMessageReceived(byte[] data, string first, string second, string third, bool[] flags) {
				session.Y(data, first, second, third, flags);
			}

			private void Configure() {
				r("mqtt");
				K(2);
				((IConnectionControl)this).r(false);
			}
		}

		# endregion


		#region internal sealed class PendingAction

		/// <summary>
		/// One-slot mailbox for a session call: action 0 means idle and 1 to 5 select the call that
		/// Execute makes. Queueing again before Execute overwrites the earlier request, and fields
		/// an action does not set keep their old values.
		/// </summary>
		internal sealed class PendingAction {
			private IMqttSession session;
			private object syncRoot;

			private int action;
			private int requestId;
			private int argument1;
			private int argument2;
			internal string topic;
			internal int packetId;
			internal byte[] payload;
			internal bool retain;
			internal bool duplicate;
			internal string unsubscribeTopic;
			internal int qos;
			internal int option;
			internal string topicFilter;

			internal PendingAction(IMqttSession owner) {
				this.session = owner;
				this.syncRoot = ((ClientBase)owner).Q;
			}

			internal void QueueSubscribe(int id, int first, int second, int opt) {
				action = 1;
				requestId = id;
				argument1 = first;
				argument2 = second;
				option = opt;
			}

			internal void QueuePublish(int id, string name, int packet, byte[] data, bool retained, bool dup) {
				action = 2;
				requestId = id;
				topic = name;
				packetId = packet;
				payload = data;
				retain = retained;
				duplicate = dup;
			}

			internal void QueueUnsubscribe(string name, int level, int opt) {
				action = 3;
				unsubscribeTopic = name;
				qos = level;
				option = opt;
			}

			internal void QueueTopicAck(string filter, int opt) {
				action = 4;
				topicFilter = filter;
				option = opt;
			}

			internal void QueuePublishRetry(int id, string name, int packet, byte[] data, bool retained, bool dup) {
				action = 5;
				requestId = id;
				topic = name;
				packetId = packet;
				payload = data;
				retain = retained;
				duplicate = dup;
			}

			/// <summary>
			/// Takes the lock with the Enter(obj, ref taken) form, so finally releases it only if
			/// it was actually acquired.
			/// </summary>
			internal void Execute() {
				int current;
				bool taken = false;
				object lockObject = null;
				try {
					System.Threading.Monitor.Enter(lockObject = syncRoot, ref taken);
					current = this.action;
					// The slot is cleared before dispatch, so IsIdle reports true even if the
					// session call throws; DictionaryHelper.K is reached only when the call
					// returns normally.
					action = 0;
					switch (current) {
						case 1: this.session.w(requestId, argument1, argument2, option); break;
						case 2: this.session.J(requestId, topic, packetId, payload, retain, duplicate);break;
						case 3: this.session.n(unsubscribeTopic, qos, option); break;
						case 4: this.session.g(topicFilter, option); break;
						case 5: this.session.t(requestId, topic, packetId, payload, retain, duplicate); break;
						default: break;
					}
					DictionaryHelper.K(syncRoot);
				} finally {
					bool notTaken = !taken;
					if (!notTaken) System.Threading.Monitor.Exit(lockObject);
				}
			}

			/// <summary>
			/// Reads action without taking syncRoot.
			/// </summary>
			internal bool IsIdle() {
				bool idle = action==0;
				return idle;
			}
		}

		#endregion
		#region internal class MqttPacket: PacketBase

		/// <summary>
		/// Packet whose buffer starts with the fixed header; length stays -1 until the remaining
		/// length has been decoded or encoded.
		/// </summary>
		internal class MqttPacket : PacketBase {
			private ByteBuffer3 buffer = null;
			private int messageType = 0;
			private int flags = 0;
			private int length = -1;
			private int headerOffset = 0;
			private int packetId = -1;

			/// <summary>
			/// Splits the first byte, so 0x32 gives type 3 with flags 2 (QoS 1), then decodes the
			/// remaining length and records in headerOffset how many bytes it used.
			/// </summary>
			public MqttPacket(byte[] data) {
				buffer = new ByteBuffer3(data);
				messageType = (data[0]&0xF0)>>4;
				flags = data[0]&0x0F;
				int[] offset;
				int[] holder = new int[1]; offset = holder;
				length = DecodeLength(data, offset);
				headerOffset = offset[0];
				SkipHeader();
				// A packet id follows the fixed header only for types 4, 5, 6, 7, 9 and 11, which
				// are PUBACK, PUBREC, PUBREL, PUBCOMP, SUBACK and UNSUBACK in TypeNames; every
				// other type keeps -1.
				bool noId = (messageType != 4 && messageType != 5 && messageType != 6 && messageType != 7 && messageType != 9 && messageType != 11);
				if (!noId) {
					packetId = ReadUInt16();
					// Called again after the id is read, which puts the position back just past
					// the fixed header.
					SkipHeader();
				}
			}

			/// <summary>
			/// Only the type byte is written here; the remaining length is inserted later by
			/// Encode.
			/// </summary>
			public MqttPacket(int type) {
				messageType = type;
				flags = 0;
				length = -1;
				headerOffset = 0;
				buffer = new ByteBuffer3();
				buffer.J(((messageType<<4) | flags)&0xFF);
			}

			public int PacketType() {
				int result = messageType;
				return result;
			}

			public bool IsDuplicate() {
				// Flag layout: bit 3 is DUP, bits 1 and 2 are QoS and bit 0 is RETAIN. For
				// example, flags 0x0B give duplicate, QoS 1 and retained.
				bool result = (((flags&(1<<3))!=0));
				return result;
			}

			public bool IsRetained() {
				bool result = (((flags&(1<<0))!=0));
				return result;
			}

			public int QoS() {
				int result = (flags&(3<<1))>>1;
				return result;
			}

			public int RemainingLength() {
				int result = length;
				return result;
			}

			public int PacketId() {
				int result = packetId;
				return result;
			}

			/// <summary>
			/// Each flag setter also rewrites byte 0 of the buffer, so the buffer matches the
			/// fields at all times.
			/// </summary>
			public void SetDuplicate(bool value) {
				bool clear = !value;
				if (!clear) {
					flags |= (1<<3);
				}
				else {
					flags &= ~(1<<3);
				}
				buffer.X(0, (byte)(((messageType<<4)|flags)&0xFF));
			}

			public void SetRetained(bool value) {
				bool clear = !value;
				if (!clear) {
					flags |= (1<<0);
				}
				else {
					flags &= ~(1<<0);
				}
				buffer.X(0, (byte)(((messageType<<4)|flags)&0xFF));
			}

			/// <summary>
			/// Zero or negative values leave both QoS bits cleared.
			/// </summary>
			public void SetQoS(int value) {
				flags &= ~(3<<1);
				bool positive = value>0;
				if (!positive) {
				} else {
					flags |= (value<<1);
				}
				buffer.X(0, (byte)(((messageType<<4)|flags)&0xFF));
			}

			/// <summary>
			/// Only stores the field; nothing is written to the buffer.
			/// </summary>
			public void SetPacketId(int value) {
				packetId = value;
			}

			public void AppendPayload(byte[] data) {
				buffer.d(data);
			}

			/// <summary>
			/// The string's bytes are preceded by a length written through IH, the same writer that
			/// AppendVarInt uses.
			/// </summary>
			public void AppendString(string value) {
				byte[] bytes = ByteArrayUtil.hK(value);
				buffer.IH(bytes.Length);
				buffer.d(bytes);
			}

			public void AppendByte(int value) {
				buffer.J(value);
			}

			public void AppendVarInt(int value) {
				buffer.IH(value);
			}

			/// <summary>
			/// The header is inserted only while length is negative; once it is set, later calls
			/// return the buffer as it stands and do not encode a second length.
			/// </summary>
			public virtual byte[] Encode() {
				bool unencoded = length<0;
				if (!unencoded) {
				} else {
					EncodeHeader();
				}
				byte[] result = buffer.F();
				return result;
			}

			public void SkipHeader() {
				// Passes the index of the first byte after the type byte and the headerOffset
				// length bytes.
				buffer.C(headerOffset+1);
			}

			public byte ReadByte() {
				byte result = buffer.L();
				return result;
			}

			public string ReadString() {
				int size = buffer.P();
				byte[] bytes = buffer.Ik(size);
				string result = ByteArrayUtil.hr(bytes);
				return result;
			}

			public int ReadUInt16() {
				int result = buffer.P() & 0xFFFF;
				return result;
			}

			public byte[] ReadBytes(int count) {
				byte[] result = buffer.Ik(count);
				return result;
			}

			public int Position() {
				int result = buffer.G;
				return result;
			}

			public int ReadVarInt() {
				int result = ReadVarInt(buffer, null);
				return result;
			}

			/// <summary>
			/// Little-endian groups of 7 bits, where a set high bit means another byte follows. For
			/// example, 0xC1 0x02 gives 0x41 + 2*128 = 321, and bytesRead[0] becomes 2 when an
			/// array is supplied.
			/// </summary>
			public static int ReadVarInt(ByteBuffer3 source, int[] bytesRead) {
				byte digit;
				int value = 0;
				int count = 0;
				int multiplier = 1;
				int result;
				bool more;
				do {
					digit = source.L();
					count++;
					value +=(digit&0x7F)*multiplier;
					multiplier *= 0x80;
					more = ((digit&0x80)!=0);
				} while (more);
				more = bytesRead!=null;
				if (!more) {
				} else {
					bytesRead[0] = count;
				}
				result = value;
				return result;
			}

			/// <summary>
			/// Only types 1 to 14 index TypeNames, so its empty entry at index 0 is never returned.
			/// </summary>
			public static string GetTypeName(int type) {
				string result;
				bool known = ((type>=1) && ((type<=14)));
				if (!known) {
					result = "UNKNOWN";
				}
				else {
					result = TypeNames[type];
				}
				return result;
			}

			/// <summary>
			/// Returns null and leaves the input untouched until a whole packet is present. For
			/// example, 0x30 0x05 needs 1 + 1 + 5 = 7 bytes, so six buffered bytes give null.
			/// </summary>
			public static MqttPacket Parse(ByteAccumulator input) {
				byte[] header;
				int[] lengthSize;
				int payloadLength;
				int total;
				int type;
				MqttPacket packet, result = null;
				bool ok = input.n() >= 2;
				if (!ok) {
					result = null;
				}
				else {
					// At most five bytes are examined, which is the type byte plus up to four
					// length bytes.
					header = input.n()>5 ? input.Yh(0, 5) : input.v();
					lengthSize = new int[1];
					payloadLength = DecodeLength(header, lengthSize);
					ok = payloadLength != -1;
					if (!ok) {
						result = null;
					}
					else {
						total = 1 + lengthSize[0] + payloadLength;
						ok = total <= input.n();
						if (!ok) {
							result = null;
						}
						else {
							type = header[0]>>4;
							packet = null;
							ok = type == 3;
							if (!ok) {
								packet = new MqttPacket(input.Yh(0, total));
							}
							else {
								// The bytes are taken with Yh(0, total) before o(0, total) is
								// called on the same range.
								packet = new MqttPublishPacket(input.Yh(0, total));
							}
							input.o(0, total);
							result = packet;
						}
					}
				}
				return result;
			}

			/// <summary>
			/// Starts at index 1, just after the type byte, and returns -1 if the data ends while a
			/// continuation bit is still set. For example, 0x30 0x80 0x01 gives 128 with lengthSize
			/// 2.
			/// </summary>
			private static int DecodeLength(byte[] data, int[] lengthSize) {
				byte digit;
				int value = 0;
				int multiplier = 1;
				int index = 1;
				bool more;
				do {
					bool exhausted = index >= data.Length;
					if (exhausted) {
						return -1;
					}
					digit = data[index];
					index++;
					value += (digit&0x7F)*multiplier;
					multiplier *= 0x80;
					more = ((digit&0x80)!=0);
				} while (more);
				more = lengthSize!=null;
				if (!more) {
				} else {
					lengthSize[0] = index-1;
				}
				return value;
			}

			/// <summary>
			/// Rebuilds the buffer as type byte, encoded length, body. For example, a 200-byte body
			/// gives 0xC8 0x01 and headerOffset 2; the loop stops after four length bytes.
			/// </summary>
			protected internal void EncodeHeader() {
				length = buffer.g()-1;
				byte first = buffer.I(0);
				byte[] body = buffer.m(1, length);
				headerOffset = 0;
				long remaining = length;
				byte[] encoded = new byte[4];
				byte digit;
				bool more;
				do {
					digit = (byte)(remaining%0x80L);
					remaining/=0x80L;
					more = remaining > 0;
					if (!more) {
					} else {
						digit |= 0x80;
					}
					byte[] target = encoded;
					int index;
					headerOffset = (index = headerOffset)+1;
					target[index] = digit;
					more = ((remaining>0) && (headerOffset<4));
				} while (more);
				buffer.ZM();
				buffer.z(first);
				buffer.g(encoded, 0, headerOffset);
				buffer.d(body);
			}

			/// <summary>
			/// The index is the MQTT control packet type, 1 to 14.
			/// </summary>
			private static string[] TypeNames = new string[] {
			"",
				"CONNECT",
				"CONNACK",
				"PUBLISH",
				"PUBACK",
				"PUBREC",
				"PUBREL",
				"PUBCOMP",
				"SUBSCRIBE",
				"SUBACK",
				"UNSUBSCRIBE",
				"UNSUBACK",
				"PINGREQ",
				"PINGRESP",
				"DISCONNECT"
			};
		}

		#endregion
		#region internal sealed class MqttPublishPacket: MqttPacket

		/// <summary>
		/// Several members hide base methods with `new` and have different meanings:
		/// RemainingLength returns the topic, QoS returns the DUP flag, PacketId returns RETAIN,
		/// SkipHeader returns the timestamp and AppendByte sets the ack type. A reference typed as
		/// MqttPacket still calls the base versions.
		/// </summary>
		internal sealed class MqttPublishPacket : MqttPacket {
			private string topicName;
			private int ackType;
			private long timestamp;
			private byte[] payload = ClientBase.dqg;
			private bool useProperties = false;

			private StringPairList propertyNames = new StringPairList();
			private StringPairList propertyValues = new StringPairList();

			/// <summary>
			/// Type 3 is not in the base class's id list, so the topic and, for QoS above 0, the
			/// packet id are read here; ackType becomes 6 for QoS 2 and 5 otherwise.
			/// </summary>
			public MqttPublishPacket(byte[] data):base(data) {
				topicName = ReadString();
				bool hasId = base.QoS()>0;
				if (!hasId) {

				} else {
					SetPacketId(ReadUInt16());
				}
				ackType = (base.QoS()==2 ? 6 : 5);
			}

			/// <summary>
			/// DUP is forced off at QoS 0 and the id is written only for QoS above 0; the payload
			/// is kept aside until Encode appends it.
			/// </summary>
			public MqttPublishPacket(bool duplicate, int qos, bool retained, string topic, int id, byte[] data):base(3) {
				SetDuplicate(((qos==0) ? false : duplicate));
				SetQoS(qos);
				SetRetained(retained);
				AppendString(topic);
				bool hasId = qos>0;
				if (!hasId) {

				} else {
					AppendVarInt(id);
				}
				payload = data;
				SetPacketId(id);
				topicName = topic;
				ackType = -1;
			}

			public new string RemainingLength() {
				string result = topicName;
				return result;
			}

			public int AckType() {
				int result = ackType;
				return result;
			}

			public new bool QoS() {
				bool result = IsDuplicate();
				return result;
			}

			public new bool PacketId() {
				bool result = IsRetained();
				return result;
			}

			public new long SkipHeader() {
				long result = timestamp;
				return result;
			}

			/// <summary>
			/// Clears both output lists, then splits each UserProperty value on ":" into a name and
			/// a value; a missing part becomes "".
			/// </summary>
			public void ReadUserProperties(StringPairList names, StringPairList values) {
				names.F();
				values.F();
				for (int index = 0; index<propertyNames.J(); index++) {
					bool other = !ByteArrayUtil.TW(propertyNames.m(index), "UserProperty");
					if (!other) {
						string[] parts = ByteArrayUtil.t(propertyValues.m(index), ":", true, false);
						names.F(((parts.Length>0)? parts[0] : ""));
						values.F(((parts.Length>1)? parts[1] : ""));
					}
				}
			}

			/// <summary>
			/// Calls base members on purpose, since this class's own RemainingLength and QoS mean
			/// something else. For example, with remaining length 20 and topic "a/b": 20 - 5 = 15,
			/// QoS 1 leaves 13, and with no properties 13 payload bytes are read.
			/// </summary>
			public byte[] ReadPayload() {
				base.SkipHeader();
				int remaining = base.RemainingLength();
				int topicLength = ReadUInt16();
				ReadBytes(topicLength);
				remaining -= (topicLength+2);
				bool hasId = base.QoS()>0;
				int start;
				int propertiesLength;
				byte[] result;
				if (!hasId) {
				} else {
					ReadUInt16();
					remaining -= 2;
				}
				bool noProperties = !useProperties;
				if (!noProperties) {
					start = Position();
					propertiesLength = ReadVarInt();
					ReadBytes(propertiesLength);
					remaining -= Position()-start;
				}
				result = ReadBytes(remaining);
				return result;
			}

			/// <summary>
			/// Writes nothing to the buffer; it records the ack type and stamps the time with
			/// ArrayHelper.H().
			/// </summary>
			public new void AppendByte(int value) {
				ackType = value;
				timestamp = ArrayHelper.H();
			}

			public void SetUseProperties(bool value) {
				useProperties = value;
			}

			/// <summary>
			/// If either list is null, the stored properties stay empty. Otherwise the loop follows
			/// the count of names, so values needs at least as many entries.
			/// </summary>
			public void SetUserProperties(StringPairList names, StringPairList values) {
				propertyNames.F();
				propertyValues.F();
				bool valid = !((names==null) || (values==null));
				if (!valid) {
				} else {
					for (int index = 0; index<names.J(); index++) {
						propertyNames.F(names.m(index));
						propertyValues.F(values.m(index));
					}
				}
			}

			public void AddUserProperties(StringPairList names, StringPairList values) {
				// Walks backwards so removing a UserProperty entry does not shift entries not yet
				// visited; all other property names are kept.
				for (int index = propertyNames.J()-1; index>=0; index--) {
					bool other = !ByteArrayUtil.TW(propertyNames.m(index), "UserProperty");
					if (!other) {
						propertyNames.U(index);
						propertyValues.U(index);
					}
				}
				for (int index = 0; index<names.J(); index++) {
					propertyNames.F("UserProperty");
					// Name and value are joined with ":", the same separator ReadUserProperties
					// splits on.
					propertyValues.F(names.m(index)+":"+values.m(index));
				}
			}

			/// <summary>
			/// The properties block (when enabled) and the payload are appended only before the
			/// first encode, so repeated calls do not duplicate them.
			/// </summary>
			public override byte[] Encode() {
				bool unencoded = base.RemainingLength()<0;
				if (!unencoded) {
				} else {
					bool noProperties = !useProperties;
					ByteBuffer3 properties;
					if (!noProperties) {
						properties = new ByteBuffer3();
						IMqttSession.I(properties, propertyNames, propertyValues);
						AppendPayload(properties.F());
					}
					AppendPayload(payload);
				}
				byte[] result = base.Encode();
				return result;
			}
		}

		#endregion
	}
