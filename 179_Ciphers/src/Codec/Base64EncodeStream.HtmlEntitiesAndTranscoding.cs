using System;
using System.Text;


namespace Codec
{
	internal sealed partial class Base64EncodeStream : ConfigSettings
	{
		/// <summary>
		/// Replace the character entities of the input with the characters they stand for.
		/// </summary>
		private void DecodeStreamEntities()
		{
			ByteAccumulator accumulator = new ByteAccumulator();
			byte[] buffer = new byte[1000];
			int count;
			// Loops until Read returns -1, so the whole input is buffered before any decoding
			// starts; an entity split across two reads still parses.
			while ((count = lf.Read(buffer)) != -1)
			{
				ReportProgress();
				accumulator.PushRange(buffer, 0, count);
			}

			string text = DataConverter.DecodeText(accumulator.ToArray());
			StringBuilder result = new StringBuilder();
			StringBuilder entity = new StringBuilder();

			// Text outside an entity is copied as it is; everything after '&' is collected until
			// ';'.
			bool inEntity = false;
			for (int index = 0; index < text.Length; index++)
			{
				char current = text[index];
				if (!inEntity)
				{
					if (current == '&')
					{
						inEntity = true;
					}
					else
					{
						result.Append(current);
					}
				}
				else if (current != ';')
				{
					entity.Append(current);
				}
				else
				{
					string name = entity.ToString();
					// A numeric reference has its digits parsed from the second character on;
					// int.Parse throws on a non-numeric or overflowing value.
					if (name.StartsWith(CollectionVisitor.DecodeString(1539194483, 11, 7, '¨'), StringComparison.Ordinal))
					{
						result.Append(EntityNameFromCode(int.Parse(name.Substring(1))));
					}
					else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(name, "lt"))
					{
						result.Append("<");
					}
					else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(name, "gt"))
					{
						result.Append(">");
					}
					else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(name, StringResolver.Decode(7, typeof(PathHelper.ResourceLabel), 2007795384, null)))
					{
						result.Append("'");
					}
					else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(name, "quot"))
					{
						result.Append("\"");
					}
					else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(name, "amp"))
					{
						result.Append("&");
					}
					else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(name, AssemblyLoader.DecodeString(127056481, 2, null)))
					{
						result.Append(">");
					}
					// A name that matches no branch is dropped with its '&' and ';', and the next
					// entity starts empty.
					inEntity = false;
					entity.Length = 0;
				}
			}

			// An '&' with no closing ';' leaves its name unwritten here; only the collected text
			// after it is kept, without the '&'.
			if (entity.Length > 0)
			{
				result.Append(entity.ToString());
			}

			lg.Write(Base64Converter.GetBytes(result.ToString()));
		}

		/// <summary>
		/// Escape special and non-ASCII characters as character entities.
		/// </summary>
		private void DecodeStreamCharacters()
		{
			ByteAccumulator accumulator = new ByteAccumulator();
			byte[] buffer = new byte[1000];
			int count;
			while ((count = lf.Read(buffer)) != -1)
			{
				ReportProgress();
				accumulator.PushRange(buffer, 0, count);
			}

			string text = Base64Converter.GetText(accumulator.ToArray());
			// Nothing is written when the decoded text is null.
			if (text != null)
			{
				StringBuilder result = new StringBuilder(text.Length);
				for (int index = 0; index < text.Length; index++)
				{
					char current = text[index];
					// Characters above 127 become numeric references in decimal, so "é" (233)
					// becomes "&#233;".
					if (current > 127)
					{
						if (current < 256)
						{
							result.Append("&#" + ((int)current) + ";");
						}
						else if (index < text.Length - 1 && Char.IsSurrogatePair(current, text[index + 1]))
						{
							result.Append("&#" + ComputeCharPair(current, text[index + 1]) + ";");
							index++;
						}
						else
						{
							// A lone surrogate is written as its own UTF-16 code unit.
							result.Append("&#" + ((int)current) + ";");
						}
					}
					else if (current >= ' ')
					{
						switch (current)
						{
							case '"':
								result.Append("&quot;");
								break;
							case '&':
								result.Append("&amp;");
								break;
							case '\'':
								result.Append("&apos;");
								break;
							case '<':
								result.Append("&lt;");
								break;
							case '>':
								result.Append("&gt;");
								break;
							default:
								result.Append(current);
								break;
						}
					}
					else
					{
						result.Append(current);
					}
				}

				lg.Write(DataConverter.EncodeText(result.ToString()));
			}
		}

		/// <summary>
		/// Encode a high surrogate and low surrogate to a single unicode code point.
		/// </summary>
		private static int ComputeCharPair(char high, char low)
		{
			return System.Char.ConvertToUtf32(high, low);
		}

		/// <summary>
		/// Create a string from a code point.
		/// </summary>
		private static string EntityNameFromCode(int code)
		{
			System.IComparable value = TextConverter.FromCodePoint(code, 127, 'B');
			return value as string;
		}

		/// <summary>
		/// Copy the input to the output, converting each chunk to the default text encoding.
		/// </summary>
		private void CopyStreamThrough()
		{
			byte[] buffer = new byte[2048];
			int count;
			// One decoder serves all chunks, so a multi-byte character split across a 2048-byte
			// boundary is decoded whole.
			System.Text.Decoder decoder = EncodingSource.Get(772, 787).GetDecoder();
			Encoding target = DataConverter.GetTextEncoding();
			while ((count = lf.Read(buffer, 0, buffer.Length)) > 0)
			{
				ReportProgress();
				char[] chars = new char[decoder.GetCharCount(buffer, 0, count)];
				int n = decoder.GetChars(buffer, 0, count, chars, 0);
				byte[] converted = target.GetBytes(chars, 0, n);
				lg.Write(converted, 0, converted.Length);
			}
		}

		/// <summary>
		/// Copy the input to the output, converting each chunk from the default text encoding.
		/// </summary>
		private void CopyStreamThroughEncoded()
		{
			byte[] buffer = new byte[2048];
			int count;
			System.Text.Decoder decoder = DataConverter.GetTextEncoding().GetDecoder();
			Encoding target = EncodingSource.Get(798, 777);
			while ((count = lf.Read(buffer, 0, buffer.Length)) > 0)
			{
				ReportProgress();
				char[] chars = new char[decoder.GetCharCount(buffer, 0, count)];
				int n = decoder.GetChars(buffer, 0, count, chars, 0);
				byte[] converted = target.GetBytes(chars, 0, n);
				lg.Write(converted, 0, converted.Length);
			}
		}
	}
}
