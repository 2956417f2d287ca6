/*
 * Converts between text and a UTF-7 style form, or its IMAP variant when
 * contentHolder.UseImapEncoding is set, where '&' opens a shifted run instead of '+' and ','
 * stands for '/'. Encode reads that form and rebuilds the characters. Decode turns characters into
 * it, gathering non-direct characters in a pending buffer that EncodeUtf16Units flushes as one
 * shift-delimited run. Both work on the given string, or on InputStream and OutputStream when the
 * string is null.
 */
namespace Ciphers
{
	internal sealed partial class Base64Encoder : QueryConfigurator
	{
		internal string Encode(string b)
		{
			// shift[0] opens a shifted run and shift[1] ('-') closes it.
			byte[] shift = new byte[2]
			{
				43,
				45
			};
			if (contentHolder.UseImapEncoding)
			{
				shift[0] = 38;
			}
			MelmeTro.core.j2cs.ByteBuffer decoded = new MelmeTro.core.j2cs.ByteBuffer();
			ByteBuffer2 pending = new ByteBuffer2();
			bool inBase64 = false;
			StreamBuffer converted = new StreamBuffer();
			MelmeTro.core.j2cs.CoreStream source = InputStream;
			// With a string argument, output collects in decoded and is returned; when reading the
			// stream, output goes to OutputStream.
			bool toStream = true;
			if (b != null)
			{
				toStream = false;
				source = new MemoryByteStream(ByteConverter.EncodeDefault(b));
			}
			while (true)
			{
				if (toStream)
				{
					UpdateProgress();
				}
				int value = source.Read();
				if (value < 0 && !inBase64)
				{
					break;
				}
				// Masking keeps 7 bits, so end of input (-1) becomes 127, which is not a Base64
				// character and so closes an open run before the break below.
				byte current = (byte)(value & 127);
				if (!inBase64)
				{
					if (current == shift[0])
					{
						inBase64 = true;
						pending.ResetBuffer();
					}
					else if (toStream)
					{
						OutputStream.Write((int)current);
					}
					else
					{
						decoded.Append((char)(current & 255));
					}
				}
				else if (current == shift[1] || !IsBase64Char(current))
				{
					inBase64 = false;
					// An empty run such as "+-" stands for the shift character itself, while an
					// empty run closed by another character yields nothing.
					if (pending.GetLength() == 0)
					{
						if (current == shift[1] && toStream)
						{
							OutputStream.Write((int)shift[0]);
						}
						else if (current == shift[1])
						{
							decoded.Append((char)(shift[0] & 255));
						}
					}
					else
					{
						// Pads with '=' to a whole 4-character group, for example "AGE" becomes
						// "AGE=".
						while (pending.GetLength() % 4 != 0)
						{
							pending.WriteInt32(61);
						}
						MelmeTro.core.j2cs.CoreStream encoded = new MemoryByteStream(pending.ToArray());
						converted.ClearContents();
						EncodeStream(encoded, converted, false);
						byte[] bytes = converted.ToByteArray();
						MelmeTro.core.j2cs.ByteBuffer chars = new MelmeTro.core.j2cs.ByteBuffer();
						// The bytes EncodeStream produced are read in pairs as big-endian 16-bit
						// character units.
						for (int index = 0; index < bytes.Length; index += 2)
						{
							chars.Append((char)(((bytes[index] & 255) << 8) | (bytes[index + 1] & 255)));
						}
						if (toStream)
						{
							OutputStream.Write(ByteConverter.EncodeDefault(ResourceBlob.ConvertToString<object>(chars, '˻', 644)));
						}
						else
						{
							decoded.Append(ResourceBlob.ConvertToString<object>(chars, '̱', 846));
						}
					}
					if (value < 0)
					{
						break;
					}
					// A closing '-' is consumed, but any other terminator is ordinary text and is
					// kept.
					if (current != shift[1])
					{
						if (toStream)
						{
							OutputStream.Write((int)current);
						}
						else
						{
							decoded.Append((char)(current & 255));
						}
					}
				}
				else
				{
					// In IMAP mode ',' is turned back into '/' before the run is handed on.
					if (contentHolder.UseImapEncoding && current == 44)
					{
						current = 47;
					}
					pending.WriteInt32(current);
				}
			}
			return ResourceBlob.ConvertToString<object>(decoded, 'Ƿ', 392);
		}

		private bool IsBase64Char(byte c)
		{
			return (c >= 65 && c <= 90) || (c >= 97 && c <= 122) || (c >= 48 && c <= 57)
				|| c == 43 || c == 47 || (c == 44 && contentHolder.UseImapEncoding);
		}

		internal string Decode(string b)
		{
			ByteBuffer2 source = new ByteBuffer2();
			ByteBuffer2 result = new ByteBuffer2();
			string text;
			bool toStream;
			if (b != null)
			{
				text = b;
				toStream = false;
			}
			else
			{
				byte[] buffer = new byte[1000];
				int count;
				// The whole input is gathered first, because characters are examined only after
				// DecodeAscii converts the complete byte buffer.
				while ((count = InputStream.Read(buffer)) != -1)
				{
					UpdateProgress();
					source.AppendRange(buffer, 0, count);
				}
				text = store.DecodeAscii(source.ToArray());
				toStream = true;
				if (text == null)
				{
					return result.GetText();
				}
			}
			byte[] shift = new byte[2]
			{
				43,
				45
			};
			if (contentHolder.UseImapEncoding)
			{
				shift[0] = 38;
			}
			byte[] unit = new byte[2];
			ByteBuffer2 pending = new ByteBuffer2();
			for (int index = 0; index < LengthHelper.GetLength<string>(text, 819, 794); index++)
			{
				// Each character is split into its high and low byte; any character with a nonzero
				// high byte goes into the shifted run.
				unit[0] = (byte)(PrivateKeyDecoder.ReadCharAt<string>(text, index, 81, '\u001D') >> 8);
				unit[1] = (byte)PrivateKeyDecoder.ReadCharAt<string>(text, index, 347, 'ė');
				if (unit[0] != 0)
				{
					pending.AppendAll(unit);
					continue;
				}
				// A literal shift character ends any pending run and is written as the two bytes
				// shift[0] shift[1], e.g. "+-".
				if (unit[1] == shift[0])
				{
					if (toStream)
					{
						OutputStream.Write(EncodeUtf16Units(pending, shift));
						OutputStream.Write(shift);
					}
					else
					{
						result.AppendAll(EncodeUtf16Units(pending, shift));
						result.AppendAll(shift);
					}
					continue;
				}
				bool direct;
				// IMAP passes all printable ASCII directly; otherwise only the listed set plus
				// space, tab, CR and LF are direct.
				if (contentHolder.UseImapEncoding)
				{
					direct = unit[1] >= 32 && unit[1] <= 126;
				}
				else
				{
					direct = (unit[1] >= 39 && unit[1] <= 41)
						|| (unit[1] >= 44 && unit[1] <= 58)
						|| unit[1] == 63
						|| (unit[1] >= 65 && unit[1] <= 90)
						|| (unit[1] >= 97 && unit[1] <= 122)
						|| unit[1] == 32
						|| unit[1] == 9
						|| unit[1] == 13
						|| unit[1] == 10;
				}
				if (!direct)
				{
					pending.AppendAll(unit);
					continue;
				}
				if (toStream)
				{
					OutputStream.Write(EncodeUtf16Units(pending, shift));
					OutputStream.Write((int)unit[1]);
				}
				else
				{
					result.AppendAll(EncodeUtf16Units(pending, shift));
					result.WriteInt32(unit[1] & 255);
				}
			}
			// Flushes a run still pending at the end of the text.
			if (toStream)
			{
				OutputStream.Write(EncodeUtf16Units(pending, shift));
			}
			else
			{
				result.AppendAll(EncodeUtf16Units(pending, shift));
			}
			return result.GetText();
		}

		private byte[] EncodeUtf16Units(ByteBuffer2 b, byte[] c)
		{
			byte[] byteArray = SettingNode.EmptyBuffer;
			// A null or empty buffer yields SettingNode.EmptyBuffer, so callers can flush without
			// checking first.
			if (b != null && b.GetLength() > 0)
			{
				MelmeTro.core.j2cs.CoreStream coreStream = new MemoryByteStream(b.ToArray());
				StreamBuffer coreStream2 = new StreamBuffer();
				coreStream2.Write((int)c[0]);
				EncodeBlocks(coreStream, coreStream2, false, false, false);
				coreStream2.Write((int)c[1]);
				byte[] array = coreStream2.ToByteArray();
				// Replaces every '/' in the run; the shift bytes are never '/', so they stay as
				// they are.
				if (contentHolder.UseImapEncoding)
				{
					for (int i = 0; i < array.Length; i++)
					{
						if (array[i] == 47)
						{
							array[i] = 44;
						}
					}
				}
				// Clearing the caller's buffer here is what lets the next run start empty.
				b.ResetBuffer();
				byteArray = array;
			}
			return byteArray;
		}
	}
}
