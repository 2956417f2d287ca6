/*
 * Base packet that stores one value whose kind, set by Initialize, is 1 string, 2 time, 3 key id,
 * 4 bytes, 5 bool or 6 seconds. Every accessor except SetBoolValue calls CheckValueType before
 * touching the value (SetBoolValue fills its temporary buffer first); the check throws 111 on a
 * mismatch, so a subclass can use only its own kind. Setters encode into a temporary TextBuffer,
 * pass the bytes to n and then call s; ToString prints the value by kind after indentLevel tabs.
 */
using System;

namespace Archiving
{
	internal class ValuePacket : Packet
	{
		private int valueType;
		/// <summary>
		/// Tabs ToString writes before the value; default 1, and zero or less writes none.
		/// </summary>
		protected internal int indentLevel;
		private TextBuffer text;
		public ValuePacket()
		{
			valueType = 0;
			indentLevel = 1;
			text = new TextBuffer();
		}
		public void Initialize(int tag, int type)
		{
			dQJ(tag);
			valueType = type;
		}
		public void InitializeWithFlag(int tag, int type, bool flag)
		{
			V(tag, flag);
			valueType = type;
		}
		
		public string GetStringValue()
		{
			CheckValueType(1);
			text.D();
			PgpHelpers.AppendBytesAsText(text, A(), 0, b());
			string value = text.y();
			return value;
		}
		public void SetStringValue(string value)
		{
			TextBuffer buffer = new TextBuffer();
			
			CheckValueType(1);
			PgpHelpers.AppendEncodedString(buffer, value);
			n(buffer.P(), buffer.j());
			s();
		}
		public long GetTimeValue()
		{
			CheckValueType(2);
			X();
			// When Z() is false, the current Unix time is returned instead of a stored value.
			long value = Z() ? TA() : PgpHelpers.GetCurrentUnixTime();
			return value;
		}
		public void SetTimeValue(long value)
		{
			TextBuffer buffer = new TextBuffer();
			
			CheckValueType(2);
			Packet.H(buffer, value);
			n(buffer.P(), buffer.j());
			s();
		}
		public uint GetSecondsValue()
		{
			CheckValueType(6);
			X();
			uint value = (uint)dQY(4);
			return value;
		}
		public void SetSecondsValue(uint value)
		{
			TextBuffer buffer = new TextBuffer();
			
			CheckValueType(6);
			// Stored in 4 bytes; in the default unchecked context the cast keeps all 32 bits, so
			// 4000000000 keeps its bytes.
			Packet.j(buffer, (int)value, 4);
			n(buffer.P(), buffer.j());
			s();
		}
		public byte[] GetKeyIdValue()
		{
			CheckValueType(3);
			byte[] value = A();
	    	return value;
		}
		public void SetKeyIdValue(byte[] value, int length)
		{
			CheckValueType(3);
			n(value, length);
			s();
		}
		public byte[] GetBytesValue()
		{
			CheckValueType(4);
			byte[] value = A();
			return value;
		}
		public int GetBytesLength()
		{
			CheckValueType(4);
			int length = b();
			return length;
		}
		public void SetBytesValue(byte[] value, int length)
		{
			CheckValueType(4);
			n(value, length);
			s();
		}
		public bool GetBoolValue()
		{
			bool value;
			
			CheckValueType(5);
			// False for an empty value; otherwise true only when the first byte is above 0.
			value = b() >= 1 && A()[0] > 0;
			return value;
		}
		public void SetBoolValue(bool value)
		{
			TextBuffer buffer = new TextBuffer();
			
			buffer.dTm(value ? (byte)1 : (byte)0);
			CheckValueType(5);
			n(buffer.P(), 1);
			s();
		}
		
		private void CheckValueType(int type)
		{
			if (type != valueType)
				throw new EdiException(111, "The value type is not match.");
		}
		
		public override string ToString()
		{
	    	base.ToString();
	    	p.dRu("\r\n");
	    	int indent = indentLevel;
			while (indent-- > 0)
			    p.dRz('\t');

			switch (valueType)
			{
				case 1:
					p.dRu("String: ");
				    p.dRu(GetStringValue());
				    break;
				case 2:
					p.dRu("Time: ");
				    PgpHelpers.AppendFormattedDate(GetTimeValue(), "dd-MMM-yyyy HH:mm:ss", p);
				    break;
				case 6:
					p.dRu("Time(seconds): ");
				    p.dRY(GetSecondsValue());
				    break;
				case 3:
					p.dRu("KeyId: ");
				    // Always 8 bytes printed, whatever length is stored.
				    PgpHelpers.AppendEncodedBytes(GetKeyIdValue(), 8, p);
				    break;
				case 4:
					p.dRu("Bytes: ");
				    PgpHelpers.AppendEncodedBytes(GetBytesValue(), GetBytesLength(), p);
				    break;
				case 5:
					p.dRu("Bool: ");
				    p.dRu(GetBoolValue() ? "True" : "False");
				    break;
				default:
				    p.dRu("Unknown value type");
				    break;
			}
			string result = p.y();
			return result;
		}
	}
}
