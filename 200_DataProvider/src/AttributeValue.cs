/*
 * Holds one attribute's name, an integer kind and its raw bytes, and can be tied to an
 * LdapSession. GetEncodedBytes passes the raw bytes through parse, which rewrites GUID- or
 * Sid-named values as session-encoded text when a session is attached and its matching friendly
 * option is on. In every other case the raw array is returned. GetCharset also depends on the
 * session's protocol version.
 */
namespace DataProvider
{
	using System;

	internal sealed class AttributeValue : BaseComponent
	{
		private int matchType;
		private string type;
		private byte[] set;
		private LdapSession own;

		// Ctor
		public AttributeValue() : this( "",  "",  0) {}
		/// <summary>
		/// Chains to the byte-array constructor with the string passed through StringHelper.rZ,
		/// then keeps the original string so GetStringValue can return it unchanged.
		/// </summary>
		public AttributeValue(string type_a, string value_a, int matchType_a) : this(type_a, StringHelper.rZ(value_a), matchType_a) 
		{
			cachedBase64 = value_a;
		}

		public AttributeValue(string type_a, byte[] value_a, int matchType_a) : this((LdapSession)null, type_a, value_a, matchType_a) {}

		private string cachedBase64 = null;

		public AttributeValue(LdapSession owner_a, string type_a, byte[] value_a, int matchType_a)
		{
			own = owner_a;
			matchType = matchType_a;
			type = type_a;
			set = value_a;
		}

		public int GetValueKind()
		{
			return matchType;
		}

		public string GetName()
		{
			return (type);
		}

		public byte[] GetRawBytes()
		{
			return (set);
		}

		public byte[] GetEncodedBytes()
		{
			return (parse(GetRawBytes()));
		}

		public string GetStringValue()
		{
			return cachedBase64;
		}

		public void SetRawBytes(byte[] value_a)
		{
			set = value_a; 
			// The cached string no longer matches the new bytes, so it is dropped, and
			// GetStringValue returns null after this call.
			cachedBase64 = null;
		}

		public void SetContext(LdapSession owner_a)
		{
			own = owner_a;
		}

		// parses the GUIDs and SID if necessary and return original value for rest
		byte[] parse(byte[] value_a)
		{
			// ret starts as the input, so an unconverted value, or an exception thrown midway,
			// yields the original array.
			byte[] ret = value_a;
			try
			{
				if( own != null &&
					!StringHelper.yC(type) &&
					value_a != null &&
					value_a.Length > 0)
				{
					// Both suffix checks are ordinal and case-sensitive, and a name ending in
					// "GUID" is never tried as a SID.
					if( own.IsFriendlyGuidEnabled() &&
						type.EndsWith("GUID", StringComparison.Ordinal))
					{
						ret = own.EncodeString(
							StringHelper.yH(value_a));						
					} else if( own.IsFriendlySidEnabled() && 
						type.EndsWith("Sid", StringComparison.Ordinal) && 
						value_a.Length >= 8)
					{
						// Byte 0 is written as a decimal number, and byte 1 counts the 4-byte
						// parts; bytes 2 to 7 form one 6-byte part. A 16-byte value whose byte 1
						// is 2 reads its parts at offsets 8 and 12. A count larger than the bytes
						// present throws, and the catch below then returns the raw value.
						int offset = 0;
						string s = "S";
						s += "-" + value_a[offset++];
						int subLen = value_a[offset++];

						s += "-" + StringHelper.yc(value_a, offset, 6);
						offset += 6;

						for(int i = 0;  i < subLen;  i++)
						{
							s += "-" + StringHelper.yf(value_a, offset, 4);
							offset += 4;
						}

						ret = own.EncodeString(s);
					}	
				} // end if
			}
			catch (Exception) {}

			return ret;
		}

		public override object Clone()
		{
			// MemberwiseClone is shallow, so the copy shares the byte array and the session with
			// the original.
			object t = this.MemberwiseClone();
			return t;
		}


		public override string GetCharset()
		{
			string ret;
			// Without a session, or below protocol version 3, the base class charset is used.
			if(own == null || own.GetProtocolVersion() < 3)
			{
				ret = base.GetCharset();
			} else
			{
				//LDAP v3
				ret = "UTF-8";
			}
			return ret;
		}
	} // end class AttributeValue
}
