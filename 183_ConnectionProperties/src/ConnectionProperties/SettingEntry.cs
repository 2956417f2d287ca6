/*
 * Parses one setting line of the form key[index]=value into a key, optional bracket text and a
 * value, and then reads that value back as text, a boolean, an int or a long. The constructor does
 * all of the parsing up front. The accessors only read the stored fields, except GetIndex, which
 * turns the bracket text into a number the first time it is asked. Every typed getter that fails
 * throws PgpException with code 202 and quotes the key and the raw value.
 */
using System;
using System.Globalization;
using System.Text;

namespace ConnectionProperties
{
	internal sealed class SettingEntry
	{
			public SettingEntry(string text): this(text, false)
			{
			}
			
			/// <summary>
			/// Null or empty text leaves the field defaults unchanged. Text with no '=' is stored
			/// whole, trimmed, as a name-only key.
			/// </summary>
			public SettingEntry(string text, bool unescape)
			{
				int pos, end;
				TextBuilder builder;
				bool flag = text != null && text.Length != 0;
				if (flag)
				{
					pos = text.IndexOf("=", StringComparison.Ordinal);
					flag = pos == -1;
					if (flag)
					{
						this.nameOnly = true;
						this.key = text.Trim();
					}
					else
					{
						this.key = StringUtil.wt(text, 0, pos).Trim();
						// The value is read only when '=' is not the last character, so "a=" keeps
						// the empty default value.
						flag = pos < text.Length - 1;
						if (flag)
						this.value = StringUtil.DB(text, pos + 1).Trim();
						flag = this.value.StartsWith("\"", StringComparison.Ordinal);
						if (flag)
						{
							// The closing quote is excluded by decrementing end only when one is
							// present, so a value with only an opening quote is still accepted.
							end = this.value.Length;
							flag = this.value[end - 1] == '"';
							if (flag)
							end--;
							this.value = StringUtil.wt(this.value, 1, end);
							// With unescaping on, a backslash followed by r, n or t becomes the
							// matching control character. Any other escaped character is kept
							// without its backslash, so \\ gives one backslash. A lone backslash
							// at the end is kept as it is.
							flag = unescape;
							if (flag)
							{
								builder = new TextBuilder();
								for (int i = 0; i < this.value.Length; i++)
								{
									flag = this.value[i] == '\\' && i + 1 < this.value.Length;
									if (flag)
									{
										i++;
										flag = this.value[i] == 'r';
										if (flag)
										builder.YIA('\r');
										else
										{
											flag = this.value[i] == 'n';
											if (flag)
											builder.YIA('\n');
											else
											{
												flag = this.value[i] == 't';
												if (flag)
												builder.YIA('\t');
												else
												builder.YIA(this.value[i]);
											}
										}
									}
									else
									builder.YIA(this.value[i]);
								}
								this.value = builder.g();
							}
						}
					}
					// Brackets are looked for in the key only after the value is parsed. If no ']'
					// follows the '[', end becomes the key length and the rest of the key is taken
					// as the index text.
					pos = this.key.IndexOf("[", StringComparison.Ordinal);
					flag = pos != -1;
					if (flag)
					{
						end = this.key.IndexOf("]", pos, StringComparison.Ordinal);
						flag = end < 0;
						if (flag)
						end = this.key.Length;
						flag = end != pos;
						if (flag)
						this.indexText = StringUtil.wt(this.key, pos + 1, end).Trim();
						this.key = StringUtil.wt(this.key, 0, pos) + (end == this.key.Length ? "" : StringUtil.DB(this.key, end + 1));
					}
				}
			}
			
			/// <summary>
			/// The fields start as empty strings, so null or empty input still leaves a usable key
			/// and value.
			/// </summary>
			private string key = "";
			private string value = "";
			private bool nameOnly = false;
			private int index = -1;
			private string indexText = "";
			/// <summary>
			/// Parse failures are swallowed, so -1 means the index text is missing or not a number.
			/// In that case the parse is tried again on every call.
			/// </summary>
			public int GetIndex()
			{
				int result;
				bool flag = this.index < 0;
				if (flag)
				{
					try
					{
						this.index = Int32.Parse(this.indexText);
					}
					catch (Exception)
					{
					}
				}
				result = this.index;
				return result;
			}
			
			public string GetIndexText()
			{
				string result = this.indexText;
				return result;
			}
			
			public bool IsNameOnly()
			{
				bool result = this.nameOnly;
				return result;
			}
			
			public bool MatchesKey(string name)
			{
				bool result = StringUtil.DP(this.key, name);
				return result;
			}
			
			public string GetKey()
			{
				string result = this.key;
				return result;
			}
			
			public string GetValue()
			{
				string result = this.value;
				return result;
			}
			
			public string GetValueAsString()
			{
				string result = this.value;
				return result;
			}
			
			/// <summary>
			/// The value is lowercased with the invariant culture and trimmed. Then 1, yes or true
			/// gives true and 0, no or false gives false.
			/// </summary>
			public bool GetBool()
			{
				string text = this.value.ToLower(CultureInfo.InvariantCulture).Trim();
				bool result;
				bool flag = !text.Equals("1") && !text.Equals("yes") && !text.Equals("true");
				if (!flag)
				{
					result = true;
				}
				else
				{
					flag = !text.Equals("0") && !text.Equals("no") && !text.Equals("false");
					if (!flag)
					{
						result = false;
					}
					else
					{
						StringBuilder t = new StringBuilder();
						t.Append("Error parsing boolean value \"");
						t.Append(this.key);
						t.Append("\": [");
						t.Append(this.value);
						t.Append("]");
						throw new PgpException(202, t.ToString());
					}
				}
				return result;
			}
			
			/// <summary>
			/// The boolean words are checked before any numeric parse, so "yes" returns 1. Text
			/// with a "0x" prefix has the prefix removed and is passed to StringUtil.nL, and the
			/// result is cast to int.
			/// </summary>
			public int GetInteger()
			{
				string text = this.value.ToLower(CultureInfo.InvariantCulture).Trim();
				int result;
				bool flag = !text.Equals("1") && !text.Equals("yes") && !text.Equals("true");
				if (!flag)
				{
					result = 1;
				}
				else
				{
					flag = !text.Equals("0") && !text.Equals("no") && !text.Equals("false");
					if (!flag)
					{
						result = 0;
					}
					else
					{
						try
						{
							flag = text.StartsWith("0x", StringComparison.Ordinal);
							if (flag)
							{
								result = (int) StringUtil.nL(StringUtil.DB(text, 2));
							}
							else
							{
								result = Int32.Parse(text);
							}
						}
						catch (Exception)
						{
							StringBuilder t = new StringBuilder();
							t.Append("Error parsing integer value \"");
							t.Append(this.key);
							t.Append("\": [");
							t.Append(this.value);
							t.Append("]");
							throw new PgpException(202, t.ToString());
						}
					}
				}
				return result;
			}
			
			/// <summary>
			/// Unlike GetInteger, this does not accept yes, no, true or false, so "true" throws.
			/// </summary>
			public long GetLong()
			{
				string text = this.value.ToLower(CultureInfo.InvariantCulture).Trim();
				long result;
				try
				{
					bool flag = text.StartsWith("0x", StringComparison.Ordinal);
					if (flag)
					{
						result = StringUtil.na(StringUtil.DB(text, 2));
					}
					else
					{
						result = Int64.Parse(text);
					}
				}
				catch (Exception)
				{
					StringBuilder t = new StringBuilder();
					t.Append("Error parsing long value \"");
					t.Append(this.key);
					t.Append("\": [");
					t.Append(this.value);
					t.Append("]");
					throw new PgpException(202, t.ToString());
				}
				return result;
			}
	}
}
