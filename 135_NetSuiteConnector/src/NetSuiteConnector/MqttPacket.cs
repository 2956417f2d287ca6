/*
 * Models one MQTT control packet held in a ByteStream, either parsed from received bytes or built
 * up for sending. Parse finds a complete packet at the front of a ByteBuffer and passes its bytes
 * to the parsing constructor, or to PublishPacket for type 3. The parsing constructor splits the
 * first byte into type and flags, decodes the remaining length, and reads a packet id for
 * acknowledgement types. When building a packet, the type constructor writes the first byte and
 * the setters patch it in place. The Write methods append the body, and ToBytes inserts the
 * encoded remaining length once.
 */
namespace NetSuiteConnector {
	internal class MqttPacket : SchemaReaderBase {
		private ByteStream stream = null;

		private int packetType = 0;
		private int flags = 0;
		/// <summary>
		/// For parsed packets this holds the decoded remaining length; for built packets it stays
		/// -1 until WriteFixedHeader runs, which is how ToBytes tells whether the header is already
		/// in place.
		/// </summary>
		private int remainingLengthPosition = -1;
		/// <summary>
		/// Number of remaining-length bytes, 1 to 4, which SkipHeader uses together with the first
		/// byte to step over the fixed header.
		/// </summary>
		private int remainingLengthSize = 0;
		private int packetId = -1;

		/// <summary>
		/// Indexed directly by packet type, so index 0 is unused and GetPacketTypeName only indexes
		/// it for values 1 to 14.
		/// </summary>
		private static string[] PacketTypeNames = new string[] { "", "CONNECT", "CONNACK", "PUBLISH", "PUBACK", "PUBREC", "PUBREL", "PUBCOMP", "SUBSCRIBE", "SUBACK", "UNSUBSCRIBE", "UNSUBACK", "PINGREQ", "PINGRESP", "DISCONNECT" };

		public MqttPacket (byte[] data) {
			stream = new ByteStream (data);

			packetType = (data[0] & 0xF0) >> 4;
			flags = data[0] & 0x0F;

			int[] mlenSize = new int[] { 0 };
			remainingLengthPosition = ParseRemainingLength (data, mlenSize);
			remainingLengthSize = mlenSize[0];

			SkipHeader ();

			// Types 4, 5, 6, 7, 9 and 11 (PUBACK, PUBREC, PUBREL, PUBCOMP, SUBACK and UNSUBACK in
			// the name table) carry a packet id right after the fixed header.
			if (packetType == 4 || packetType == 5 || packetType == 6 || packetType == 7 || packetType == 9 || packetType == 11) {
				packetId = this.ReadUInt16();
				SkipHeader ();
			}
		}

		public MqttPacket (int packetType) {
			this.packetType = packetType;
			flags = 0;
			remainingLengthPosition = -1;
			remainingLengthSize = 0;

			stream = new ByteStream ();
			// Flags start at zero; the Set methods rewrite this byte at offset 0 whenever they
			// change a flag.
			stream.O ((packetType << 4 | flags) & 0xFF);
		}

		public int GetPacketType() {
			int type = this.packetType;
			return type;
		}

		public bool GetDupFlag () {
			bool dup = (flags & 0x08) != 0;
			return dup;
		}

		public bool GetRetainFlag () {
			bool retain = (flags & 0x01) != 0;
			return retain;
		}

		public int GetQos ()
		{
			int qos = (flags & 0x06) >> 1;
			return qos;
		}

		public int GetRemainingLength() {
			int length = this.remainingLengthPosition;
			return length;
		}

		public int GetPacketId() {
			int id = this.packetId;
			return id;
		}

		public void SetDupFlag (bool a) {
			bool off = a == false;
			if (!off) {
				flags |= 0x08;
			} else {
				flags &= ~0x08;
			}
			stream.d (0, (byte)((packetType << 4 | flags) & 0xFF));
		}

		public void SetRetainFlag (bool a) {
			bool off = !a;
			if (!off) {
				flags |= 0x01;
			} else {
				flags &= ~0x01;
			}
			stream.d (0, (byte)((packetType << 4 | flags) & 0xFF));
		}

		public void SetQos (int a) {
			// Only bits 1 and 2 are cleared; for example, QoS 2 then ORs in 0x04, so a PUBLISH
			// first byte becomes 0x34.
			flags &= ~0x06;
			bool none = a <= 0;
			if (!none) {
				flags |= a << 1;
			}
			stream.d (0, (byte)((packetType << 4 | flags) & 0xFF));
		}

		public void SetPacketId (int a) {
			this.packetId = a;
		}

		public void WriteBytes (byte[] a) {
			stream.e (a);
		}

		public void WriteString (string a) {
			byte[] encoded = EdiText.ew (a);
			stream.Z (encoded.Length);
			stream.e (encoded);
		}

		public void WriteByte (int a) {
			stream.O (a);
		}

		public void WriteVariableInt (int a) {
			stream.Z(a);
		}

		public virtual byte[] ToBytes () {
			// Without this check, a second call would insert another remaining-length field in
			// front of the body.
			bool hasHeader = this.remainingLengthPosition >= 0;
			if (!hasHeader) {
				WriteFixedHeader();
			}
			byte[] bytes = stream.C();
			return bytes;
		}

		public static string GetPacketTypeName (int a)
		{
			string name;
			bool known = a >= 1 && a <= 14;
			if (!known) {
				name = "UNKNOWN";
			} else {
				name = PacketTypeNames[a];
			}
			return name;
		}

		public static MqttPacket Parse (ByteBuffer buffer)
		{
			byte[] header;
			bool tooShort = buffer.i () < 2;
			if (!tooShort) {
				// Decoding the length never needs more than five bytes: the first byte plus up to
				// four length bytes.
				header = buffer.i () > 5 ? buffer.e(0, 5) : buffer.u ();
				int[] lengthSize = new int[1];
				int remaining = ParseRemainingLength (header, lengthSize);

				bool incomplete = remaining == -1;
				if (!incomplete) {
					// Example: a header of 0x30 0x05 gives total = 1 + 1 + 5 = 7, and null is
					// returned while fewer than 7 bytes are buffered.
					int total = 1 + lengthSize[0] + remaining;
					bool available = total <= buffer.i ();
					if (!available) {
						return null;
					}

					int type = header[0] >> 4;
					MqttPacket packet = null;
					bool isPublish = type == 3;
					if (!isPublish) {
						packet = new MqttPacket (buffer.e (0, total));
					} else {
						packet = new PublishPacket (buffer.e (0, total));
					}

					buffer.x (0, total);
					return packet;
				}
			}

			return null;
		}

		public int ReadVariableInt () {
			int value = ReadVariableIntFrom (stream, null);
			return value;
		}

		public static int ReadVariableIntFrom (ByteStream a, int[] c) {
			bool more;
			int value = 0;
			int count = 0;
			int multiplier = 1;

			byte current;
			do {
				current = a.e ();
				count++;

				// Each byte adds seven bits, lowest group first; for example, bytes 0xC1 0x02 give
				// 65 + 2 * 128 = 321.
				value += (current & 127) * multiplier;
				multiplier *= 128;
				more = (current & 128) != 0;
				// Four bytes is the MQTT limit, so the loop throws if the fourth byte still has
				// its continuation bit set.
				if (more && count >= 4) {
					throw new System.IO.InvalidDataException ("MQTT variable byte integer exceeds four bytes.");
				}
			} while (more);

			more = c != null;
			if (more) {
				c[0] = count;
			}

			int result = value;
			return result;
		}

		/// <summary>
		/// Decodes starting at index 1, past the first byte. It returns -1 when the array ends
		/// before a byte without the continuation bit, meaning the packet is incomplete. Otherwise
		/// it stores the number of length bytes in c[0].
		/// </summary>
		private static int ParseRemainingLength (byte[] a, int[] c) {
			bool more;
			int value = 0;
			int multiplier = 1;
			int i = 1;

			byte current;
			do {
				more = i >= a.Length;
				if (!more) {
					current = a[i++];
					value += (current & 127) * multiplier;
					multiplier *= 128;
					more = (current & 128) != 0;
					if (more && i > 4) {
						throw new System.IO.InvalidDataException ("MQTT remaining length exceeds four bytes.");
					}
				} else {
					return -1;
				}
			} while (more);

			more = c != null;
			if (more) {
				c[0] = i - 1;
			}

			int result = value;
			return result;
		}

		protected internal void WriteFixedHeader()
		{
			// The stream's M() count minus the first byte is taken as both the body size and the
			// remaining length.
			this.remainingLengthPosition = stream.M () - 1;
			byte firstByte = stream.d (0);
			byte[] body = stream.K (1, this.remainingLengthPosition);

			remainingLengthSize = 0;

			long tmp = this.remainingLengthPosition;
			byte[] tmpBuf = new byte[4];

			// Encodes seven bits per byte, lowest first, setting the top bit when another byte
			// follows; 321 becomes 0xC1 0x02. The loop stops at four bytes, the size of tmpBuf.
			do {
				byte encByte = (byte)(tmp % 128);
				tmp = tmp / 128;
				if (tmp > 0)
					encByte |= 128;

				tmpBuf[remainingLengthSize++] = encByte;
			} while (tmp > 0 && remainingLengthSize < 4);

			// The stream is rebuilt as the first byte, then the encoded length, then the saved
			// body.
			stream.kYE ();
			stream.C (firstByte);
			stream.p (tmpBuf, 0, remainingLengthSize);
			stream.e (body);
		}

		public byte ReadByte () {
			byte value = stream.e ();
			return value;
		}

		/// <summary>
		/// Mirrors WriteString: it reads the length prefix, then that many bytes, and decodes them
		/// with EdiText.eS.
		/// </summary>
		public string ReadString () {
			int length = stream.Z ();
			byte[] bytes = stream.YN (length);
			string text = EdiText.eS (bytes);
			return text;
		}

		public int ReadUInt16 () {
			int vl = stream.Z() & 0xFFFF;
			return vl;
		}

		public byte[] ReadBytes (int a) {
			byte[] bytes = stream.YN (a);
			return bytes;
		}

		public int GetStreamPosition()
		{
			int position = stream.fnu;
			return position;
		}

		public void SkipHeader () {
			// Depends on remainingLengthSize, which is set by the parsing constructor or by
			// WriteFixedHeader.
			stream.l (remainingLengthSize + 1);
		}
	}
}
