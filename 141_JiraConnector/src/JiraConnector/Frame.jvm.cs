/*
 * Converts between bytes and a frame made of an eight-byte fixed header, an optional extended
 * header, an optional typed payload and a body. The byte-array constructor parses, ToBytes writes
 * the same layout back, and TryRead takes one complete frame from a ByteSource or returns null
 * while too few bytes are present. ParsePayload picks a payload class from a numeric tag.
 */
namespace JiraConnector
{
	internal sealed class Frame
	{
		private int length;

		private int headerWords;

		private int status;

		private byte[] extendedHeader;

		private FrameBody payload;

		private byte[] body;

		private FrameSink sink;

		private FrameFilter filter;

		private FrameSource source;

		private int version = 0;

		private int reserved = 0;

		public Frame()
		{
		}

		public Frame(byte[] data)
		{
			BinaryBuffer buffer = new BinaryBuffer(data);
			this.length = buffer.GG();
			int words = buffer.t() & 255;
			// The header length is counted in 4-byte words and includes the 8 fixed bytes, so
			// fewer than 2 words is invalid; 3 words, for example, leaves 3*4-8 = 4
			// extended-header bytes.
			bool badHeader = words < 2 || words * 4 > data.Length;
			if (badHeader)
			{
				throw new FrameException(601, "Malformed frame; invalid header length.");
			}
			this.headerWords = words;
			this.version = buffer.t() & 255;
			this.status = buffer.a() & 65535;
			this.extendedHeader = buffer.QB(words * 4 - 8);
			bool hasPayload = buffer.f() > 0;
			if (hasPayload)
			{
				this.payload = this.ParsePayload(buffer);
			}
			// The body is read last, after the header and any payload.
			this.body = buffer.QB(buffer.fbt - buffer.b);
		}

		public int GetStatus()
		{
			return this.status;
		}

		public byte[] GetBody()
		{
			return this.body;
		}

		public FrameBody GetPayload()
		{
			return this.payload;
		}

		public long GetPayloadLength()
		{
			long result;
			if (this.payload == null)
			{
				result = 0L;
			}
			else
			{
				result = this.payload.Rj();
			}
			return result;
		}

		public void SetVersion(int version)
		{
			this.version = version;
		}

		public void SetPayload(FrameBody payload)
		{
			this.payload = payload;
		}

		public void SetStatus(int status)
		{
			this.status = status;
		}

		public void SetBody(byte[] body)
		{
			this.body = body;
		}

		public void SetFilter(FrameFilter filter)
		{
			this.filter = filter;
		}

		public void SetSink(FrameSink sink)
		{
			this.sink = sink;
		}

		public void SetSource(FrameSource source)
		{
			this.source = source;
		}

		public int GetReserved()
		{
			return this.reserved;
		}

		public void SetReserved(int reserved)
		{
			this.reserved = reserved;
		}

		public byte[] ToBytes()
		{
			BinaryBuffer buffer = new BinaryBuffer();
			buffer.MY(0);
			// Recomputed on every call by integer division; a 1016-byte extended header gives
			// (8+1016)/4 = 256 words, too many for the one-byte length field, so it is rejected
			// below.
			this.headerWords = (8 + ((this.extendedHeader == null) ? 0 : this.extendedHeader.Length)) / 4;
			bool tooLarge = this.headerWords > 255;
			if (tooLarge)
			{
				throw new FrameException(601, "Malformed frame; extended header is to large.");
			}
			buffer.MB(this.headerWords);
			buffer.MB(this.version);
			// Only the low 16 bits of the status are written, matching the mask used when parsing.
			buffer.Mo(this.status & 65535);
			bool hasExtendedHeader = this.extendedHeader != null;
			if (hasExtendedHeader)
			{
				buffer.C(this.extendedHeader);
			}
			bool hasPayload = this.payload != null;
			if (hasPayload)
			{
				buffer.C(this.payload.ukA());
			}
			bool hasBody = this.body != null;
			if (hasBody)
			{
				buffer.C(this.body);
			}
			buffer.a(0, (long)buffer.fbt);
			return buffer.e();
		}

		public static Frame TryRead(ByteSource input)
		{
			// The 8 fixed header bytes must be present before the length is read; a declared
			// length below 8 cannot hold them and throws.
			bool hasLength = input.o() >= 8;
			Frame result;
			if (hasLength)
			{
				int frameLength = IntegerReader.C(input.p(0, 4), 0, 4);
				bool badLength = frameLength < 8;
				if (badLength)
				{
					throw new FrameException(601, "Malformed frame; invalid frame length.");
				}
				// An incomplete frame yields null, so the caller can call again later; the
				// constructor runs before input.t, so that call is not reached if parsing throws.
				bool complete = input.o() >= frameLength;
				if (complete)
				{
					byte[] array = input.p(0, frameLength);
					Frame frame = new Frame(array);
					input.t(0, frameLength);
					result = frame;
				}
				else
				{
					result = null;
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		private FrameBody ParsePayload(BinaryBuffer buffer)
		{
			// The payload is first read generically; tags 16 to 24, 64, 65 and 68 select a
			// specific class filled from it through bY, and any other tag returns the generic
			// body.
			FrameBody header = new FrameBody();
			header.RN(buffer);
			long tag = header.e().bY();
			FrameBody typed;
			if (tag == 16L)
			{
				typed = new BodyTag16();
			}
			else if (tag == 17L)
			{
				typed = new BodyTag17();
			}
			else if (tag == 18L)
			{
				typed = new BodyTag18();
			}
			else if (tag == 19L)
			{
				typed = new BodyTag19();
			}
			else if (tag == 20L)
			{
				typed = new BodyTag20();
			}
			else if (tag == 21L)
			{
				typed = new BodyTag21();
			}
			else if (tag == 22L)
			{
				typed = new BodyTag22();
			}
			else if (tag == 23L)
			{
				typed = new BodyTag23();
			}
			else if (tag == 24L)
			{
				typed = new BodyTag24();
			}
			else if (tag == 64L)
			{
				typed = new BodyTag64();
			}
			else if (tag == 65L)
			{
				typed = new BodyTag65();
			}
			else if (tag == 68L)
			{
				typed = new BodyTag68();
			}
			else
			{
				return header;
			}
			typed.bY(header);
			return typed;
		}
	}
}
