/*
 * Stores one typed value in a packet body, chosen by valueType: 1 string, 2 time, 3 key ID, 4
 * bytes, 5 bool, 6 seconds. Each accessor first checks that type and throws PgpException 111 on a
 * mismatch. Setters encode the value, append it with AppendBytes and call ResetState. The small
 * sealed classes that follow fix a tag and a value type, and PaddingPacket adds a padding
 * generator.
 */
using System;

namespace QueryRewriting
{
	// Signature Subpacket
	internal class ValuePacket : Packet
	{
		/// <summary>
		/// Number of tabs ToString puts before the value line; it is 1 by default.
		/// </summary>
		protected internal int indentDepth;
		private TextBuilder2 stringBuffer = new TextBuilder2();
		private int valueType;
		
		public ValuePacket()
		{
			this.valueType = 0;
			indentDepth = 1;
		}

		/// <summary>
		/// The tag and the value type are set together; with valueType left at 0, every accessor
		/// throws 111.
		/// </summary>
		public void SetTag(int subPackType, int valType)
		{
			base.SetTag(subPackType);
			this.valueType = valType;
		}
		
		public void SetTagWithFlag(int subPackType, int valType, bool critical)
		{
			this.Initialize(subPackType, critical);
			this.valueType = valType;
		}

		public string GetString()
		{
			this.CheckValueType(1);
			this.stringBuffer.c();
			PgpHelpers.AppendSlice(this.stringBuffer, this.GetBytes(), 0, this.GetLength());
			string tmp = this.stringBuffer.b();
			return tmp;
		}
		
		public void SetString(string value)
		{
			ByteBuffer3 data = new ByteBuffer3();
			this.CheckValueType(1);
			PgpHelpers.WriteStringBytes(data, value);
			this.AppendBytes(data.c(), data.J());
			this.ResetState();
		}
		
		/// <summary>
		/// Reads a timestamp from the start of the body. An empty body yields the current Unix time
		/// instead of an error.
		/// </summary>
		public long Parse()
		{
			this.CheckValueType(2);
			this.ResetReadPosition();
			long dateTime = (this.HasMoreData() ? ReadTimestamp() : PgpHelpers.GetNowUnixTime());
			return dateTime;
		}
		
		public void SetTime(long value)
		{
			TextBuilder2 data = new TextBuilder2();
			this.CheckValueType(2);
			Packet.WriteTimestamp(data, value);
			this.AppendBytes(data.Y(), data.S());
			this.ResetState();
		}
		
		/// <summary>
		/// Reads 4 bytes from the start of the body as an unsigned count of seconds.
		/// </summary>
		public uint GetTag()
		{
			this.CheckValueType(6);
			this.ResetReadPosition();
			uint seconds = (uint)base.ReadUInt(4);
			return seconds;
		}
		
		public void SetTimeSeconds(uint value)
		{
			TextBuilder2 data = new TextBuilder2();
			this.CheckValueType(6);
			// The uint is cast to int for the 4-byte write; the unchecked cast keeps the bit
			// pattern of values above int.MaxValue.
			Packet.WriteUInt(data, (int)value, 4);
			this.AppendBytes(data.Y(), data.S());
			this.ResetState();
		}
		
		public byte[] IsSubpacket()
		{
			this.CheckValueType(3);
			byte[] id = this.GetBytes();
			return id;
		}

		public void SetKeyId(byte[] value, int len)
		{
			this.CheckValueType(3);
			this.AppendBytes(value, len);
			this.ResetState();
		}
		
		public byte[] StartReading()
		{
			this.CheckValueType(4);
			byte[] data = this.GetBytes();
			return data;
		}
		
		public int GetBytesLength()
		{
			this.CheckValueType(4);
			int len = this.GetLength();
			return len;
		}

		public void SetBytes(byte[] value, int len)
		{
			this.CheckValueType(4);
			this.AppendBytes(value, len);
			this.ResetState();
		}

		public bool GetBool()
		{
			this.CheckValueType(5);
			// True only when the first byte is nonzero; an empty body reads as false.
			bool value = (this.GetLength() >= 1 && this.GetBytes()[0] > 0);
			return value;
		}
		
		public void SetBool(bool value)
		{
			TextBuilder2 data = new TextBuilder2();
			data.N(value ? (byte)1 : (byte)0);
			this.CheckValueType(5);
			this.AppendBytes(data.Y(), 1);
			this.ResetState();
		}

		private void CheckValueType(int type)
		{
			if (type != this.valueType)
			{
				throw new PgpException(111, "The value type is not match.");
			}
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n");
			// The loop runs indentDepth times, so a depth of 2 gives two tabs.
			for (int i = this.indentDepth; i-- > 0; )
			{
				descriptionBuffer.t('\t');
			}
			switch (this.valueType)
			{
				case 1: // String
					descriptionBuffer.R("String: ");
					descriptionBuffer.R(this.GetString());
					break;
				case 2: // Time
					descriptionBuffer.R("Time: ");
					PgpHelpers.AppendFormattedDate(this.Parse(), "dd-MMM-yyyy HH:mm:ss", descriptionBuffer);
					break;
				case 6: // Seconds
					descriptionBuffer.R("Time(seconds): ");
					descriptionBuffer.O((long)this.GetTag());
					break;
				case 3: // Key ID
					descriptionBuffer.R("KeyId: ");
					// Only the first 8 key ID bytes are printed.
					PgpHelpers.AppendEncodedBytes(this.IsSubpacket(), 8, descriptionBuffer);
					break;
				case 4: // Bytes
					descriptionBuffer.R("Bytes: ");
					PgpHelpers.AppendEncodedBytes(this.StartReading(), this.GetBytesLength(), descriptionBuffer);
					break;
				case 5: // Bool
					descriptionBuffer.R("Bool: ");
					descriptionBuffer.R(this.GetBool() ? "True" : "False");
					break;
				default:
					descriptionBuffer.R("Unknown value type");
					break;
			}
			string result = descriptionBuffer.b();
			return result;
		}
	}
	internal sealed class UserIdPacket : ValuePacket
	{
		public UserIdPacket()
		{
			this.SetTag(13, 1);
		}
		
		public string GetUserId()
		{
			string value = this.GetString();
			return value;
		}

		public void SetUserId(string value)
		{
			this.SetString(value);
		}
	}
	
	internal sealed class MarkerPacket : Packet
	{
		public MarkerPacket()
		{
			this.SetTag(10);
		}
	}
	
	internal sealed class TrustPacket : ValuePacket
	{
		public TrustPacket()
		{
			this.SetTag(12, 4);
		}
	}
	
	internal sealed class UserAttributePacket : Packet
	{
		public UserAttributePacket()
		{
			this.SetTag(17);
		}
	}
	internal sealed class ByteValuePacket : ValuePacket
	{
		public ByteValuePacket()
		{
			this.SetTag(19, 4);
		}
	}
	
	internal sealed class PaddingPacket : Packet
	{
		public PaddingPacket()
		{
			this.SetTag(21);
		}
		
		/// <summary>
		/// Fills tmp through WriteCurveOid with 100 as its argument, then keeps (tmp.QF(99) &amp;
		/// 0xFF) % 100 of its bytes, or 3 when that result is 0. For example, 200 gives 0 and
		/// therefore 3, while 142 gives 42.
		/// </summary>
		public void GeneratePadding()
		{
			ByteBuffer3 tmp = new ByteBuffer3();
			PgpHelpers.WriteCurveOid(tmp, 100);
			int value = ((tmp.QF(99) & 0xFF) % 100);
			if (value == 0)
			{
				value = 3;
			}
			this.AppendBytes(tmp.c(), value);
		}
	}
}
