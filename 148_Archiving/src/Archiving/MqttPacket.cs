/*
 * Parses and builds MQTT control packets backed by a PacketBuffer. The byte-array constructor
 * reads a received packet: type and flags come from byte 0, the variable-length remaining length
 * follows, and the packet ID is read for acknowledgement-style types. The int constructor starts
 * an outgoing packet holding only its first header byte. Callers append fields with the Write
 * methods, and ToBytes then inserts the encoded remaining length. ReadPacket takes complete frames
 * off the front of a ByteBuffer2 and creates a PublishPacket for type 3.
 */
namespace Archiving
{
	internal class MqttPacket : PacketBase
	{
		public MqttPacket(byte[] pckt)
		{
			this.buffer = new PacketBuffer(pckt);
			// The high nibble of byte 0 is the packet type and the low nibble holds the flags. For
			// example, 0x32 gives type 3 with flags 2.
			this.packetType = (int)((pckt[0] & 240) >> 4);
			this.flags = (int)(pckt[0] & 15);
			int[] fxt2 = new int[1];
			int[] fxt = fxt2;
			this.remainingLength = MqttPacket.DecodeLength(pckt, fxt);
			this.lengthBytes = fxt[0];
			this.SkipHeader();
			// Only types 4, 5, 6, 7, 9 and 11 begin their variable header with a packet ID. After
			// reading it, SkipHeader is called again with the same fixed-header offset.
			bool flag = this.packetType != 4 && this.packetType != 5 && this.packetType != 6 && this.packetType != 7 && this.packetType != 9 && this.packetType != 11;
			if (!flag)
			{
				this.packetId = this.ReadUInt16();
				this.SkipHeader();
			}
		}

		public MqttPacket(int typSea)
		{
			this.packetType = typSea;
			this.flags = 0;
			// A value of -1 marks a packet that has not been encoded yet. ToBytes uses this to
			// decide whether to build the fixed header.
			this.remainingLength = -1;
			this.lengthBytes = 0;
			this.buffer = new PacketBuffer();
			this.buffer.P((int)(((byte)this.packetType << 4 | (byte)this.flags) & byte.MaxValue));
		}

		public int GetPacketType()
		{
			int jgj = this.packetType;
			return jgj;
		}

		public bool IsDuplicate()
		{
			bool flag = (this.flags & 8) == 0;
			return !flag;
		}

		public bool IsRetain()
		{
			bool flag = (this.flags & 1) == 0;
			return !flag;
		}

		public int GetQos()
		{
			// QoS is stored in flag bits 1 and 2. For example, flags 0x4 give QoS 2.
			int result = (this.flags & 6) >> 1;
			return result;
		}

		public int GetRemainingLength()
		{
			int result = this.remainingLength;
			return result;
		}

		public int GetPacketId()
		{
			int jgl = this.packetId;
			return jgl;
		}

		public void SetDuplicate(bool cFN)
		{
			bool flag = !cFN;
			if (flag)
			{
				// Each setter changes its flag bit and then rewrites byte 0, so the buffer's
				// header byte always matches the flags.
				this.flags &= -9;
			}
			else
			{
				this.flags |= 8;
			}
			this.buffer.r(0, (byte)(((byte)this.packetType << 4 | (byte)this.flags) & byte.MaxValue));
		}

		public void SetRetain(bool ret)
		{
			bool flag = !ret;
			if (flag)
			{
				this.flags &= -2;
			}
			else
			{
				this.flags |= 1;
			}
			this.buffer.r(0, (byte)(((byte)this.packetType << 4 | (byte)this.flags) & byte.MaxValue));
		}

		public void SetQos(int qs)
		{
			// Clears the two QoS bits before setting the new value. For qs = 1 the flags gain 0x2.
			this.flags &= -7;
			bool flag = qs > 0;
			if (flag)
			{
				this.flags |= qs << 1;
			}
			this.buffer.r(0, (byte)(((byte)this.packetType << 4 | (byte)this.flags) & byte.MaxValue));
		}

		public void SetPacketId(int pb)
		{
			// Only records the ID; the caller has to write it into the body itself.
			this.packetId = pb;
		}

		public void WriteBytes(byte[] pld)
		{
			this.buffer.L(pld);
		}

		public void WriteString(string fld)
		{
			byte[] buf = ByteConverter.sg(fld);
			// Writes the string's encoded length before its bytes. ReadString reads the same
			// layout back.
			this.buffer.X(buf.Length);
			this.buffer.L(buf);
		}

		public void WriteByte(int by)
		{
			this.buffer.P(by);
		}

		public void WriteLength(int sp)
		{
			this.buffer.X(sp);
		}

		public virtual byte[] ToBytes()
		{
			// A packet read from the wire, or one already encoded, already has a length, so its
			// bytes are returned unchanged.
			bool flag = this.remainingLength < 0;
			if (flag)
			{
				this.EncodeFixedHeader();
			}
			byte[] result = this.buffer.y();
			return result;
		}

		public void SkipHeader()
		{
			// The fixed header is one type/flags byte plus lengthBytes bytes of remaining length.
			this.buffer.D(this.lengthBytes + 1);
		}

		public byte ReadByte()
		{
			byte result = this.buffer.G();
			return result;
		}

		public string ReadString()
		{
			int tpcLen = this.buffer.q();
			byte[] tpc = this.buffer.TG(tpcLen);
			string result = ByteConverter.su(tpc);
			return result;
		}

		public int ReadUInt16()
		{
			int result = (int)this.buffer.q() & 65535;
			return result;
		}

		public byte[] ReadBytes(int cnt)
		{
			byte[] result = this.buffer.TG(cnt);
			return result;
		}

		public int GetPosition()
		{
			int idl = this.buffer.i;
			return idl;
		}

		public int ReadRemainingLength()
		{
			int fxt = MqttPacket.DecodeVarInt(this.buffer, null);
			return fxt;
		}

		/// <summary>
		/// Decodes an MQTT variable-length integer from the buffer's current position, 7 bits per
		/// byte, least significant group first, until a byte without the 0x80 continuation bit is
		/// read. If fxt is given, fxt[0] receives the number of bytes read.
		/// </summary>
		public static int DecodeVarInt(PacketBuffer gly, int[] fxt)
		{
			int multiplier = 1;
			int num = 0;
			int len = 0;
			for (;;)
			{
				byte encoded = gly.G();
				len++;
				num += ((int)encoded & 127) * multiplier;
				multiplier *= 128;
				bool flag = ((int)encoded & 128) == 0;
				if (flag)
				{
					break;
				}
			}
			bool flag2 = fxt != null;
			if (flag2)
			{
				fxt[0] = len;
			}
			int result = num;
			return result;
		}

		public static string GetTypeName(int typ)
		{
			string result;
			// Indexes 0 and 15 fall outside the table and give "UNKNOWN".
			bool flag = typ < 1 || typ > 14;
			if (flag)
			{
				result = "UNKNOWN";
			}
			else
			{
				result = MqttPacket.TypeNames[typ];
			}
			return result;
		}

		public static MqttPacket ReadPacket(ByteBuffer2 rML)
		{
			// Returns null without consuming anything whenever the frame is not yet complete, so
			// the caller can try again once more bytes have arrived.
			bool flag = rML.w() < 2;
			MqttPacket result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// At most 5 bytes are peeked: the header byte plus up to 4 length bytes.
				byte[] buf = (rML.w() > 5) ? rML.f(0, 5) : rML.V();
				int[] fxt = new int[1];
				int lenVal = MqttPacket.DecodeLength(buf, fxt);
				flag = lenVal == -1;
				if (flag)
				{
					result = null;
				}
				else
				{
					// Total frame size. For example, length bytes C1 02 decode to 321 using 2
					// bytes, so cnt = 1 + 2 + 321 = 324.
					int cnt = 1 + fxt[0] + lenVal;
					flag = cnt > rML.w();
					if (flag)
					{
						result = null;
					}
					else
					{
						int typSea = (int)buf[0] >> 4;
						MqttPacket pack = null;
						flag = typSea == 3;
						if (flag)
						{
							pack = new PublishPacket(rML.f(0, cnt));
						}
						else
						{
							pack = new MqttPacket(rML.f(0, cnt));
						}
						// The frame is removed from the source only after the packet has been
						// built from it.
						rML.e(0, cnt);
						result = pack;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Like DecodeVarInt, but it reads from index 1 of an array and returns -1 if the array
		/// ends before a terminating byte. fxt[0] receives the number of length bytes, for example
		/// 2 for 0xC1 0x02, which decode to 65 + 2*128 = 321.
		/// </summary>
		private static int DecodeLength(byte[] feb, int[] fxt)
		{
			int multiplier = 1;
			int num = 0;
			int ofs = 1;
			for (;;)
			{
				bool flag = ofs >= feb.Length;
				if (flag)
				{
					return -1;
				}
				byte encoded = feb[ofs];
				ofs++;
				num += ((int)encoded & 127) * multiplier;
				multiplier *= 128;
				bool flag2 = ((int)encoded & 128) == 0;
				if (flag2)
				{
					break;
				}
			}
			bool flag3 = fxt != null;
			if (flag3)
			{
				fxt[0] = ofs - 1;
			}
			int result = num;
			return result;
		}

		protected internal void EncodeFixedHeader()
		{
			// Everything after the first byte is the body. The encoding loop stops after at most 4
			// length bytes.
			this.remainingLength = this.buffer.f() - 1;
			byte hdr = this.buffer.b(0);
			byte[] pld = this.buffer.O(1, this.remainingLength);
			this.lengthBytes = 0;
			long len = (long)this.remainingLength;
			byte[] chs = new byte[4];
			for (;;)
			{
				int num = this.lengthBytes;
				this.lengthBytes = num + 1;
				// For 321, the first pass gives 65 with the continuation bit set (0xC1) and the
				// second gives 2 (0x02).
				byte enc = (byte)(len % 128L);
				len /= 128L;
				bool flag = len > 0L;
				if (flag)
				{
					enc |= 128;
				}
				chs[num] = enc;
				bool flag2 = len <= 0L || this.lengthBytes >= 4;
				if (flag2)
				{
					break;
				}
			}
			// Rebuilds the buffer as the saved header byte, then the length bytes, then the saved
			// body.
			this.buffer.ddg();
			this.buffer.q((int)hdr);
			this.buffer.c(chs, 0, this.lengthBytes);
			this.buffer.L(pld);
		}

		private PacketBuffer buffer = null;

		private int packetType = 0;

		private int flags = 0;

		private int remainingLength = -1;

		private int lengthBytes = 0;

		private int packetId = -1;

		private static string[] TypeNames = new string[]
		{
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
}
