/*
 * Holds one attribute's name, type code, value bytes and an optional AttributeSyntax, and keeps
 * the original string when built from one. GetFormattedValue passes the bytes through FormatValue,
 * which rewrites values of names ending in "GUID" or "Sid" via the syntax. GetEncodingName reports
 * UTF-8 when the syntax level allows it.
 */
using System;

namespace QueryRewriting
{
	internal sealed class LdapAttribute : KeyBase
	{
		public LdapAttribute()
			: this("", "", 0)
		{
		}

		public LdapAttribute(string _name, string s, int _type)
			: this(_name, StringHelper2.iU(s), _type)
		{
			this.stringValue = s;
		}

		public LdapAttribute(string _name, byte[] b, int _type)
			: this(null, _name, b, _type)
		{
		}

		public LdapAttribute(AttributeSyntax d, string _name, byte[] b, int _type)
		{
			this.syntax = d;
			this.typeCode = _type;
			this.name = _name;
			this.valueBytes = b;
		}

		public int GetTypeCode()
		{
			int result = this.typeCode;
			return result;
		}

		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public byte[] GetValueBytes()
		{
			byte[] result = this.valueBytes;
			return result;
		}

		public byte[] GetFormattedValue()
		{
			byte[] result = this.FormatValue(this.GetValueBytes());
			return result;
		}

		public string GetStringValue()
		{
			string result = this.stringValue;
			return result;
		}

		public void SetValueBytes(byte[] b)
		{
			this.valueBytes = b;
			// Drops the cached string, so GetStringValue returns null once new bytes are set.
			this.stringValue = null;
		}

		public void SetSyntax(AttributeSyntax d)
		{
			this.syntax = d;
		}

		private byte[] FormatValue(byte[] _c)
		{
			byte[] result = _c;
			try
			{
				// The input is returned unchanged if there is no syntax, no usable name, or no
				// bytes.
				bool flag = this.syntax == null || StringHelper2.LL(this.name) || _c == null || _c.Length <= 0;
				if (!flag)
				{
					bool flag2 = this.syntax.v() && this.name.EndsWith("GUID", StringComparison.Ordinal);
					if (flag2)
					{
						result = this.syntax.QM(StringHelper2.LS(_c));
					}
					else
					{
						// Builds "S-", then the first byte in decimal, then six bytes via rh, then
						// as many four-byte groups via rg as the second byte gives. For example, a
						// count of 2 reads bytes 8 to 15. result is assigned only at the end, so
						// any exception leaves the original bytes.
						bool flag3 = this.syntax.w() && this.name.EndsWith("Sid", StringComparison.Ordinal) && _c.Length >= 8;
						if (flag3)
						{
							int num = 0;
							string _str = "S";
							_str = _str + "-" + _c[num++];
							int num2 = _c[num++];
							_str = _str + "-" + StringHelper2.rh(_c, num, 6);
							num += 6;
							for (int i = 0; i < num2; i++)
							{
								_str = _str + "-" + StringHelper2.rg(_c, num, 4);
								num += 4;
							}
							result = this.syntax.QM(_str);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public override object Clone()
		{
			// This is a shallow copy, so the clone shares the same valueBytes array.
			object result = base.MemberwiseClone();
			return result;
		}

		public override string GetEncodingName()
		{
			bool flag = this.syntax == null || this.syntax.i() < 3;
			string result;
			if (flag)
			{
				result = base.GetEncodingName();
			}
			else
			{
				result = "UTF-8";
			}
			return result;
		}

		private string stringValue = null;

		private int typeCode;

		private string name;

		private byte[] valueBytes;

		private AttributeSyntax syntax;
	}
}
