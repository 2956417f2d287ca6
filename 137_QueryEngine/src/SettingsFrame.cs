/*
 * Encodes and decodes a frame of type 4 whose payload is a run of identifier and value varint
 * pairs: 6 sets maxFieldSectionSize, 1 sets qpackMaxTableCapacity and 7 sets
 * qpackMaxBlockedStreams. The connection sets the two QPACK values before sending its own
 * settings, and reads all three getters when the peer's frame arrives.
 */
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class SettingsFrame : Http3Frame
	{
		private long maxFieldSectionSize = -1L;
		private long qpackMaxTableCapacity = 0L;
		private long qpackMaxBlockedStreams = 10L;

		public SettingsFrame()
		{
			this.frameType = 4L;
		}

		public long GetMaxFieldSectionSize()
		{
			return this.maxFieldSectionSize;
		}

		public long GetQpackMaxTableCapacity()
		{
			return this.qpackMaxTableCapacity;
		}

		public void SetQpackMaxTableCapacity(long capacity)
		{
			this.qpackMaxTableCapacity = capacity;
		}

		public long GetQpackMaxBlockedStreams()
		{
			return this.qpackMaxBlockedStreams;
		}

		public void SetQpackMaxBlockedStreams(long V)
		{
			this.qpackMaxBlockedStreams = V;
		}

		protected internal override void WritePayload()
		{
			QuicBuffer kz = new QuicBuffer();
			// A setting is written only when it has a value: the field section size when it is not
			// negative, the other two when positive. With the defaults of -1, 0 and 10, only
			// identifier 7 with value 10 is written.
			if (this.maxFieldSectionSize >= 0L)
			{
				kz.WriteVarInt(6L);
				kz.WriteVarInt(this.maxFieldSectionSize);
			}
			if (this.qpackMaxTableCapacity > 0L)
			{
				kz.WriteVarInt(1L);
				kz.WriteVarInt(this.qpackMaxTableCapacity);
			}
			if (this.qpackMaxBlockedStreams > 0L)
			{
				kz.WriteVarInt(7L);
				kz.WriteVarInt(this.qpackMaxBlockedStreams);
			}
			this.AssignPayload(kz.Q());
		}

		/// <summary>
		/// Every identifier/value pair in the payload is read; settings that are absent keep
		/// their defaults, except blocked streams, which reads as 0.
		/// </summary>
		protected internal override void ReadPayload()
		{
			QuicBuffer kz = new QuicBuffer(this.payload);
			this.qpackMaxBlockedStreams = 0L;
			int pos = 0;
			while (pos < this.payload.Length)
			{
			// Each varint's size is measured on the raw payload at pos, so pos follows the
			// QuicBuffer's reads and the loop stops once every pair has been consumed. Unknown
			// identifiers are read and skipped.
			pos += this.VarIntLength(pos);
			long num = kz.ReadVarInt();
			pos += this.VarIntLength(pos);
			long val = kz.ReadVarInt();
			if (num == 6L)
			{
				this.maxFieldSectionSize = val;
			}
			else
			{
				if (num == 1L)
				{
					this.qpackMaxTableCapacity = val;
				}
				else
				{
					if (num == 7L)
					{
						this.qpackMaxBlockedStreams = val;
					}
				}
			}
			}
		}

		/// <summary>
		/// The top two bits of a varint's first byte give its size: 1 &lt;&lt; (b &gt;&gt; 6)
		/// yields 1, 2, 4 or 8. A first byte of 0x41 gives 0x41 &gt;&gt; 6 = 1, so the varint is 2
		/// bytes.
		/// </summary>
		private int VarIntLength(int pos)
		{
			return 1 << (this.payload[pos] >> 6);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = stringBuilder;
			object[] array = new object[5];
			array[0] = "[Http3.Settings] Length(";
			array[1] = this.payload.Length;
			array[2] = "), MaxFieldSectionSize(";
			array[3] = this.maxFieldSectionSize;
			array[4] = "), ";
			stringBuilder2.Append(string.Concat(array));
			StringBuilder stringBuilder3 = stringBuilder;
			array = new object[5];
			array[0] = "QPackMaxTableCapacity(";
			array[1] = this.qpackMaxTableCapacity;
			array[2] = "), QPackMaxBlockedStreams(";
			array[3] = this.qpackMaxBlockedStreams;
			array[4] = ")";
			stringBuilder3.Append(string.Concat(array));
			return stringBuilder.ToString();
		}
	}
}
