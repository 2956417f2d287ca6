/*
 * Parses one configuration entry of the form property=value, where the property may carry a
 * bracketed key such as name[key], and offers typed readers for the value. The constructor does
 * all the parsing once. It stores the property, value and key in the UserName, Password and Domain
 * fields of a StreamCipher.Credentials object. The getters only read those fields, except
 * GetArrayIndex, which parses the key on demand. An input without '=' is marked as a query that
 * names only a property.
 */
using Ciphers;
using MelmeTro.core.j2cs;
using System;


namespace MelmeTro.core
{
    public class ConfigSetting
	{
		private bool outputPropertyQuery;

		/// <summary>
		/// -1 means the key has not been parsed yet; GetArrayIndex fills it in.
		/// </summary>
		private int arrayIndex;

		/// <summary>
		/// Holds the parsed parts: UserName is the property, Password the value and Domain the key.
		/// </summary>
		private StreamCipher.Credentials entry;

		public ConfigSetting(string configString)
			: this(configString, false)
		{
        }

		public ConfigSetting(string configString, bool escape)
		{
			int num = 0;
			int num2 = 0;
			// All three parts start as the whole input, so a part the input never sets keeps the
			// full string; for example, GetKey returns the whole input when there are no brackets.
			this.entry = new StreamCipher.Credentials();
			this.entry.UserName = configString;
			this.entry.Password = configString;
			this.outputPropertyQuery = false;
			this.arrayIndex = -1;
			this.entry.Domain = configString;
			bool flag = configString != null && configString.Length != 0;
			if (flag)
			{
				num = configString.IndexOf("=");
				flag = num == -1;
				if (flag)
				{
					this.outputPropertyQuery = true;
					this.entry.UserName = configString.Trim();
				}
				else
				{
					this.entry.UserName = MelmeTro.core.j2cs.Converter.GetSubstring(configString, 0, num).Trim();
					// The value is replaced only when '=' is not the last character.
					flag = num < configString.Length - 1;
					if (flag)
					{
						this.entry.Password = MelmeTro.core.j2cs.Converter.GetSubstring(configString, num + 1).Trim();
					}
					// A value that opens with a double quote loses that quote and the closing one,
					// if present; escapes below are handled only in such quoted values.
					flag = this.entry.Password.StartsWith("\"");
					if (flag)
					{
						num2 = this.entry.Password.Length;
						flag = this.entry.Password[num2 - 1] == '"';
						if (flag)
						{
							num2--;
						}
						this.entry.Password = MelmeTro.core.j2cs.Converter.GetSubstring(this.entry.Password, 1, num2);
						flag = escape;
						if (flag)
						{
							ByteBuffer byteBuffer = new ByteBuffer();
							for (var i = 0; i < this.entry.Password.Length; i++)
							{
								// A backslash before r, n or t becomes CR, LF or tab; before any
								// other character it is dropped and that character is kept; a
								// backslash at the very end stays as it is.
								bool flag2 = this.entry.Password[i] == '\\' && i + 1 < this.entry.Password.Length;
								if (flag2)
								{
									i++;
									flag2 = this.entry.Password[i] == 'r';
									if (flag2)
									{
										byteBuffer.Append('\r');
									}
									else
									{
										flag2 = this.entry.Password[i] == 'n';
										if (flag2)
										{
											byteBuffer.Append('\n');
										}
										else
										{
											flag2 = this.entry.Password[i] == 't';
											if (flag2)
											{
												byteBuffer.Append('\t');
											}
											else
											{
												byteBuffer.Append(this.entry.Password[i]);
											}
										}
									}
								}
								else
								{
									byteBuffer.Append(this.entry.Password[i]);
								}
							}
							this.entry.Password = byteBuffer.ToString();
						}
					}
				}
				// Splits a key out of the property: in "a[3]b" the key is "3" and the property
				// becomes "ab"; when ']' is missing, the key runs to the end and the property
				// becomes the text before '[' plus "$".
				num = this.entry.UserName.IndexOf("[");
				flag = num != -1;
				if (flag)
				{
					num2 = this.entry.UserName.IndexOf("]", num);
					bool flag2 = num2 < 0;
					if (flag2)
					{
						num2 = this.entry.UserName.Length;
					}
					bool flag1 = num2 != num;
					if (flag1)
					{
						this.entry.Domain = MelmeTro.core.j2cs.Converter.GetSubstring(this.entry.UserName, num + 1, num2).Trim();
					}
					this.entry.UserName = MelmeTro.core.j2cs.Converter.GetSubstring(this.entry.UserName, 0, num) + ((num2 == this.entry.UserName.Length) ? "$" : MelmeTro.core.j2cs.Converter.GetSubstring(this.entry.UserName, num2 + 1));
				}
			}
		}

		/// <summary>
		/// Parses the key as an int and caches it; a failed parse is swallowed and returns -1, and
		/// any negative cached value is parsed again on the next call.
		/// </summary>
		public int GetArrayIndex()
		{
			bool flag = this.arrayIndex < 0;
			int num;
			if (flag)
			{
				try
				{
					this.arrayIndex = int.Parse(this.entry.Domain);
				}
				catch (Exception)
				{
				}
			}
			num = this.arrayIndex;
			return num;
		}

		public string GetKey()
		{
			return this.entry.Domain;
		}

		public bool IsQuery()
		{
			bool flag = this.outputPropertyQuery;
			return flag;
		}

		/// <summary>
		/// Compares the parsed property with the given name through ByteConverter.EqualsOrdinal.
		/// </summary>
		public bool Matches(string property)
		{
			bool result = ByteConverter.EqualsOrdinal(this.entry.UserName, property);
			return result;
		}

		public string GetProperty()
		{
			return this.entry.UserName;
		}

		public string GetValue()
		{
			return this.entry.Password;
		}

		public string GetValueAsString()
		{
			return this.entry.Password;
		}

		/// <summary>
		/// Accepts true, 1, t and yes as true, and false and 0 as false, ignoring case and
		/// surrounding spaces; anything else, such as "no", throws TextCodecException 202.
		/// </summary>
		public bool GetValueAsBoolean()
		{
			string text = this.GetValueAsString().ToLower().Trim();
			bool result;
			bool flag = text.Equals("true");
			if (flag)
			{
				result = true;
			}
			else
			{
				flag = text.Equals("1");
				if (flag)
				{
					result = true;
				}
				else
				{
					flag = text.Equals("t");
					if (flag)
					{
						result = true;
					}
					else
					{
						flag = text.Equals("yes");
						if (flag)
						{
							result = true;
						}
						else
						{
							flag = text.Equals("false");
							if (flag)
							{
								result = false;
							}
							else
							{
								flag = text.Equals("0");
								if (flag)
								{
									result = false;
								}
								else
								{
									throw new TextCodecException(202, string.Concat(new string[]
									{
										"Value should be a boolean [",
										this.entry.UserName,
										"[",
										this.entry.Password,
										"]"
									}));
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A "0x" prefix selects hexadecimal, parsed as a 64-bit value and cast to int; otherwise
		/// int.Parse is used. Any failure is rethrown as TextCodecException 202 naming the property
		/// and value.
		/// </summary>
		public int GetValueAsInteger()
		{
			int result = 0;
			string substring = this.GetValueAsString().ToLower().Trim();
			try
			{
				bool flag = substring.StartsWith("0x");
				if (flag)
				{
					result = (int)ByteConverter.ParseHexInt64(MelmeTro.core.j2cs.Converter.GetSubstring(substring, 2));
				}
				else
				{
					result = int.Parse(substring);
				}
			}
			catch (Exception)
			{
				throw new TextCodecException(202, string.Concat(new string[]
				{
					"Value should be a integer [",
					this.entry.UserName,
					"[",
					this.entry.Password,
					"]"
				}));
			}
			return result;
		}

		/// <summary>
		/// Same rules as GetValueAsInteger, but hex goes through ByteConverter.ParseHexLong and the
		/// result keeps all 64 bits.
		/// </summary>
		public long GetValueAsLong()
		{
			long result = 0L;
			string substring = this.GetValueAsString().ToLower().Trim();
			try
			{
				bool flag = substring.StartsWith("0x");
				if (flag)
				{
					result = ByteConverter.ParseHexLong(MelmeTro.core.j2cs.Converter.GetSubstring(substring, 2));
				}
				else
				{
					result = long.Parse(substring);
				}
			}
			catch (Exception)
			{
				throw new TextCodecException(202, string.Concat(new string[]
				{
					"Value should be a integer [",
					this.entry.UserName,
					"[",
					this.entry.Password,
					"]"
				}));
			}
			return result;
		}
	}
}
