/*
 * Represents one attribute as a type name, a raw byte value and an integer operation code, plus an
 * optional protocol object. The protocol object decides how the value is translated and which text
 * encoding is reported. String values are turned into bytes on construction, and the original
 * string is kept until the bytes are replaced.
 */
using System;


namespace ue230D
{
	/// <summary>
	/// Holds an attribute's type, raw value and operation.
	/// </summary>
	internal sealed class LdapAttribute : yvH
	{
		private const int Utf8ProtocolVersion = 3;

		private int op;
		private string type;
		private byte[] value;
		private IbH protocol;
	
		public LdapAttribute() : this("", "", 0)
		{
		}
		
		public LdapAttribute(string type, string value, int op) : this(type, WMb.UD(value), op)
		{
			valueString = value;
		}
		
		public LdapAttribute(string type, byte[] value, int op) : this(null, type, value, op)
		{
		}
		
		/// <summary>
		/// Set only by the string constructor. It stays null after byte-array construction and is
		/// cleared by SetValue, so it never disagrees with the bytes.
		/// </summary>
		private string valueString = null;
		public LdapAttribute(IbH protocol, string type, byte[] value, int op)
		{
			this.protocol = protocol;
			this.op = op;
			this.type = type;
			this.value = value;
		}
		
		public int GetOperation()
		{
			return this.op;
		}
		
		public string GetAttributeType()
		{
			return this.type;
		}
		
		public byte[] GetValue()
		{
			return this.value;
		}
	
		
		public byte[] GetTranslatedValue()
		{
			return Translate(GetValue());
		}
		
		public string GetValueString()
		{
			return this.valueString;
		}
	
		public void SetValue(byte[] value)
		{
			this.value = value;
			valueString = null;
		}
		
		public void SetProtocol(IbH value)
		{
			this.protocol = value;
		}
		
		private byte[] Translate(byte[] bvalue)
		{
			byte[] newvalue = bvalue; 
			
			try
			{
				if (!((protocol == null) || (WMb.Tv(type)) || (bvalue == null) || !(bvalue.Length > 0)))
				{
					if (protocol.v() && type.EndsWith("GUID", System.StringComparison.Ordinal))
					{
						newvalue = protocol.Uk(WMb.Ta(bvalue));
					}
					else if (protocol.f() && type.EndsWith("Sid", System.StringComparison.Ordinal) && bvalue.Length >= 8)
					{
						// Builds text of the form S-<byte 0>-<bytes 2..7>-<each 4-byte group>,
						// where byte 1 gives the group count; for example, byte 1 = 2 means 16
						// bytes are read.
						string sid_str = "S"; 
						int pos = 0; 
						sid_str += "-" + bvalue[pos++];
						int authid = bvalue[pos++]; 
						sid_str += "-" + WMb.RH(bvalue, pos, 6);
						pos += 6;
						for (int i = 0; i < authid; i++)
						{
							sid_str += "-" + WMb.RS(bvalue, pos, 4);
							pos += 4;
						}
						newvalue = protocol.Uk(sid_str);
					}
				}
			}
			catch (Exception)
			{
			}
			
			// If anything fails during translation, the bytes come back unchanged.
			return newvalue;
		}
		
		public override object Clone()
		{
			object newobj = this.MemberwiseClone();
			return newobj;
		}
		
		public override string XX()
		{
			string encoding;
			if (protocol != null && protocol.w() >= Utf8ProtocolVersion)
			{
				encoding = "UTF-8";
			}
			else
			{
				encoding = base.XX();
			}
			return(encoding);
		}
	}
}
