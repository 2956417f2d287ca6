/*
 * Encodes and decodes one reliable-transport segment in a BitBuffer, and each segment also serves
 * as a node in SegmentQueue's doubly linked list through NextSegment and PreviousSegment. The
 * offsets used here give a 13-byte fixed header: flags at 0, data offset at 1, sequence number at
 * 3, ack number at 7 and payload length at 11. SYN fields and EACK numbers follow from offset 13,
 * and the payload starts at the data offset. For an outgoing segment the offsets agree when the
 * header is built first, UpdateLength runs where the header ends, the payload is appended after
 * it, and ToBytes runs last.
 */
namespace QueryRewriting
{
	sealed internal class ReliableSegment: RateSample2
	{
		/// <summary>
		/// Leaves the sequence and ack numbers at -1; SegmentQueue uses this form for its list
		/// sentinel.
		/// </summary>
		internal ReliableSegment(){}

		private BitBuffer buffer = new BitBuffer();

		private long sequenceNumber = -1;
		private long ackNumber = -1;

		/// <summary>
		/// One zero-length array shared by every segment whose GetPayload finds no payload.
		/// </summary>
		public static byte[] EmptyPayload=new byte[0];

		public double RetransmitTimeout = 0;

		public int RetransmitCount = 0;

		public ReliableSegment NextSegment = null;
    
		public ReliableSegment PreviousSegment = null;

		/// <summary>
		/// Writes the header in order: the flag byte, a zero data offset that UpdateLength fills
		/// later, sequence at offset 3, ack at offset 7, and a zero payload length that ToBytes
		/// fills.
		/// </summary>
		public ReliableSegment(int flags, int hlen, int plen, long seq, long ack)
		{
			// Bit 0x40 is always set and the mask keeps the cast in byte range; for example flags
			// 0x03 (SYN and ACK) gives header byte 0x43.
			byte header = (byte) ((flags | 0x40) & 0xFF);
			buffer.Ct(header);
			buffer.CE(0);
			buffer.CF(seq);
			buffer.CF(ack);
			buffer.CE(0);

			sequenceNumber = seq;
			ackNumber = ack;
		}
    
		/// <summary>
		/// Sequence and ack numbers are read once here and cached in fields, so later writes to the
		/// buffer do not change what GetSequenceNumber and GetAckNumber return.
		/// </summary>
		public ReliableSegment(byte[] data)
		{
			buffer.X(data);
			OnParsed();
			sequenceNumber = buffer.I(3);
			ackNumber = buffer.I(7);
		}
    
		public int GetDataOffset()
		{
			int result = buffer.m(1);
			return result;
		}
    
		public int GetPayloadLength()
		{
			// The 0xFFFF mask keeps the result in 0..65535.
			int result = (buffer.m(11) & 0xFFFF);
			return result;
		}
    
		public override int GetSize()
		{
			int result = buffer.U();
			return result;
		}
    
		public long GetSequenceNumber()
		{
			long result = sequenceNumber;
			return result;
		}
    
		public long GetAckNumber()
		{
			long result = ackNumber;
			return result;
		}

		/// <summary>
		/// Flag bits of byte 0 as tested by the methods below: SYN 0x1, ACK 0x2, EACK 0x4, RST 0x8,
		/// NUL 0x10.
		/// </summary>
		public bool IsSyn()
		{
			bool result = ((buffer.t(0) & 0x1) == 0x1);
			return result;
		}

		public bool IsAck()
		{
			bool result = ((buffer.t(0) & 0x2) == 0x2);
			return result;
		}

		public bool IsEack()
		{
			bool result = ((buffer.t(0) & 0x4) == 0x4);
			return result;
		}

		public bool IsRst()
		{
			bool result = ((buffer.t(0) & 0x8) == 0x8);
			return result;
		}

		public bool IsNul()
		{
			bool result = ((buffer.t(0) & 0x10) == 0x10);
			return result;
		}

		public long[] GetEackNumbers()
		{
			// EACK numbers fill the space between offset 13 and the data offset in 4-byte steps; a
			// data offset of 21 gives (21 - 13) / 4 = 2 entries, read at 13 and 17.
			int times = (GetDataOffset() - 13)/4;
			long[] sacks = new long[times];
			for (int i = 0; i < times; i++)
			{
				sacks[i] = ReadLong(13 + i * 4);
			}
			long[] result = sacks;
			return result;
		}
    
		public void SetFlags(int result)
		{
			buffer.CE(result);
		}

		public void WriteSequenceNumber(long result)
		{
			buffer.CF(result);
		}

		public void WriteBytes(byte[] result)
		{
			buffer.b(result);
		}

		public void WriteSegment(byte[] result, int start, int length)
		{
			buffer.X(result, start, length);
		}

		/// <summary>
		/// Stores the current GetSize() as the data offset, so it must run after the last header
		/// field and before any payload; if it never runs the offset stays 0 and the whole buffer
		/// counts as payload.
		/// </summary>
		public void UpdateLength()
		{
			buffer.c(1, buffer.U());
		}

		/// <summary>
		/// The payload length is recomputed right before serializing so it matches whatever was
		/// appended; size 33 with data offset 13 stores 20.
		/// </summary>
		public byte[] ToBytes()
		{
			UpdatePayloadLength();
			OnBeforeSerialize();
			byte[] result = buffer.J();
			return result;
		}
    
		private void UpdatePayloadLength()
		{
			buffer.c(11, buffer.U() - GetDataOffset());
		}

		private void OnBeforeSerialize()
		{
		}

		private void OnParsed()
		{
		}
    
		/// <summary>
		/// A zero length returns the shared EmptyPayload instead of allocating; otherwise the bytes
		/// from the data offset for that length are returned.
		/// </summary>
		public byte[] GetPayload()
		{
			int data = GetPayloadLength();
			byte[] result;
			if(data==0)
			{
				result = EmptyPayload;
			}else
			{
				result = buffer.D(GetDataOffset(), data);
			}
			return result;
		}
    
		public string Describe(bool is_send)
		{
			string result = is_send ? "SEND: " : "RECV: ";
			result = Format(result);
			return result;
		}
    
		/// <summary>
		/// Produces text such as "SEND: [SYN,ACK] Seq=5, Ack=9, ..., DataLen=0". Flags appear in
		/// the fixed order SYN, ACK, EACK, NUL, RST, DATA. The comparison with head.Length detects
		/// whether an earlier flag was already written, so only flags after the first get a leading
		/// comma.
		/// </summary>
		private string Format(string head)
		{
			head+="[";
			TextBuilder2 flags = new TextBuilder2();
			flags.V(head);
			
			if(this.IsSyn())
			{
				flags.R("SYN");
			}
			
			if(this.IsAck())
			{
				if(flags.S() > head.Length)
				{
					flags.R(",");
				}
				flags.R("ACK");
			}
			
			if(this.IsEack())
			{
				if(flags.S() > head.Length)
				{
					flags.R(",");
				}
				flags.R("EACK");
			}
			
			if(this.IsNul())
			{
				if(flags.S() > head.Length)
				{
					flags.R(",");
				}
				flags.R("NUL");
			}

			if(this.IsRst())
			{
				if(flags.S() > head.Length)
				{
					flags.R(",");
				}
				flags.R("RST");
			}

			if(this.GetPayloadLength() > 0)
			{
				if(flags.S() > head.Length)
				{
					flags.R(",");
				}
				flags.R("DATA");
			}

			flags.R("] Seq=");
			flags.O(this.GetSequenceNumber());

			flags.R(", Ack=");
			flags.O(this.GetAckNumber());

			// SYN segments carry three more header fields at offsets 13, 15 and 17.
			if(this.IsSyn())
			{
				flags.R(", MaxOutstandingSegments=");
				flags.J(this.ReadField(13));

				flags.R(", MaxSegmentSize=");
				flags.J(this.ReadField(15));

				flags.R(", Options=");
				flags.q(this.ReadField(17));
			}

			// The numbers are written as ", EACK=a,b,c"; an empty list writes nothing.
			if(this.IsEack())
			{
				long[] sacks=GetEackNumbers();
				for (int i = 0; i < sacks.Length; i++)
				{
					if(i > 0)
					{
						flags.R(",");
					}else
					{
						flags.R(", EACK=");
					}
					flags.O(sacks[i]);
				}
			}

			flags.R(", DataLen=");
			flags.J(this.GetPayloadLength());

			string msg = flags.b();
			return msg;
		}
    
		public int ReadField(int offset)
		{
			int result = buffer.m(offset);
			return result;
		}

		public long ReadLong(int offset)
		{
			long result = buffer.I(offset);
			return result;
		}
    
		/// <summary>
		/// Checks raw bytes before parsing: the big-endian 16-bit values at bytes 1-2 and 11-12
		/// must add up to the array length, for example 13 + 20 for 33 bytes. The array needs at
		/// least 13 bytes, or indexing throws.
		/// </summary>
		public static bool HasValidLength(byte[] data)
		{
			int mlen = (((data[1] & 0xFF) << (8)) | (data[2] & 0xFF));
			int plen = (((data[11] & 0xFF) << (8)) | (data[12] & 0xFF));
			bool result = (mlen + plen) ==  data.Length;
			return result;
		}

		/// <summary>
		/// Tests the same bit 0x1 of byte 0 that IsSyn reads from a parsed segment.
		/// </summary>
		public static bool IsMarkerSet(byte[] data)
		{
			bool result = ((data[0] & 0x1) == 0x1);
			return result;
		}
		
		/// <summary>
		/// Joins the base timing fields, the flag summary from Format with an empty head, and the
		/// retransmit count.
		/// </summary>
		public override string ToString()
		{
			string result = base.ToString() + " " + this.Format("") + " RetransmitCount:" + RetransmitCount;
			return result;
		}
	}
}
