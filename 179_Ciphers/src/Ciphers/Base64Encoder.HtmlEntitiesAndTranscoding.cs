/*
 * Each method converts the whole of InputStream into OutputStream and calls UpdateProgress once
 * per chunk read. The two entity methods first collect every byte into one buffer and then work
 * over the full text: one turns character references between '&' and ';' back into characters, and
 * the other writes markup characters and every character above 127 as references. The two
 * transcoding methods work chunk by chunk, between the encoding from NodeWriter.GetTextEncoding
 * and the one from ByteConverter.GetUtf8Encoding, in opposite directions.
 */
using System;
using System.Text;
using MelmeTro.core;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed partial class Base64Encoder : QueryConfigurator
	{
		private void EscapeStreamToHtml()
		{
			ByteBuffer2 collected = new ByteBuffer2();
			byte[] chunk = new byte[1000];
			int count;
			// InputStream.Read signals the end of input with -1 rather than 0, so only -1 ends
			// this loop.
			while ((count = InputStream.Read(chunk)) != -1)
			{
				UpdateProgress();
				collected.AppendRange(chunk, 0, count);
			}
			string text = ByteConverter.DecodeAscii(collected.ToArray());
			ByteBuffer output = new ByteBuffer();
			ByteBuffer entity = new ByteBuffer();
			// While inEntity is true, characters go into entity instead of output, until a ';'
			// closes the name; the '&' that opened it is never copied.
			bool inEntity = false;
			for (int index = 0; index < LengthHelper.Ⴐ<string>(text, 898, 939); index++)
			{
				char current = PrivateKeyDecoder.ReadCharAt<string>(text, index, 491, 'Ƨ');
				if (!inEntity)
				{
					if (current == '&')
					{
						inEntity = true;
						continue;
					}
					output.Append(current);
					continue;
				}
				if (current != ';')
				{
					entity.Append(current);
					continue;
				}
				string name = (string) ResourceBlob.ConvertToString<object>(entity, 'Ɓ', 510);
				if (TextMatcher.TextMatch<string, string>(name, Program.DecryptString(620696466, typeof(CertificateHelper), 3, null), 874, 831))
				{
					// The name's first character is dropped and the rest is parsed as a decimal
					// number, so a remainder that is not a number makes int.Parse throw a
					// FormatException.
					int codePoint = int.Parse(Converter.GetSubstring(name, 1));
					output.Append(CodePointToString(codePoint));
				}
				else if (Converter.GetEqualsIgnoreCase(name, ConfigWriter.DecodeString(1221375217, 15L, 0)))
				{
					output.Append('<');
				}
				else if (Converter.GetEqualsIgnoreCase(name, CertificateSlot.ResolveString(15L, 3, 417224134)))
				{
					output.Append('>');
				}
				else if (Converter.GetEqualsIgnoreCase(name, StringResolver.DecodeString(null, 2, null, 985241143)))
				{
					output.Append('\'');
				}
				else if (Converter.GetEqualsIgnoreCase(name, StringTable2.DecodeString(1617504357, typeof(DualKeyLoader), 8)))
				{
					output.Append('"');
				}
				else if (Converter.GetEqualsIgnoreCase(name, SecureBlobLoader.DecodeString(2, 1889562233, '¯')))
				{
					output.Append('&');
				}
				else if (Converter.GetEqualsIgnoreCase(name, CertificateSlot.ResolveString(12L, 7, 417224130)))
				{
					output.Append('>');
				}
				// The state is reset after every ';' whether or not a branch matched, so an
				// unrecognised name adds nothing to output.
				inEntity = false;
				entity.SetLength(0);
			}
			// A reference still open at the end of input has its collected characters appended,
			// but without the leading '&'.
			if (entity.Length > 0)
			{
				output.Append(entity.ToString());
			}
			OutputStream.Write(store.ႳႨ(output.ToString()));
		}

		private void EncodeStreamAsHtmlEntities()
		{
			ByteBuffer2 collected = new ByteBuffer2();
			byte[] chunk = new byte[1000];
			int count;
			while ((count = InputStream.Read(chunk)) != -1)
			{
				UpdateProgress();
				collected.AppendRange(chunk, 0, count);
			}
			string text = (string) store.ႳႠ(collected.ToArray());
			// If store.ႳႠ yields null, the method returns without writing any output.
			if (text == null)
			{
				return;
			}
			ByteBuffer output = new ByteBuffer(LengthHelper.Ⴐ<string>(text, 555, 514));
			for (int index = 0; index < text.Length; index++)
			{
				char current = PrivateKeyDecoder.ReadCharAt<string>(text, index, 667, '˗');
				if (current > 127)
				{
					// A character of 256 or more that is not the last one may be the first half of
					// a UTF-16 surrogate pair, so the next character is checked with it.
					if (current >= 256 && index < LengthHelper.Ⴐ<string>(text, 959, 918) - 1)
					{
						char next = PrivateKeyDecoder.ReadCharAt<string>(text, index + 1, 77, '\u0001');
						if (KeyBlobReader.HasSurrogatePair(current, next, '#', 100))
						{
							output.Append(CipherTransform.JoinAsString<object, object, object>(StringResolver.DecodeString(null, 7, null, 985241141), (object) ToCodePoint(current, next), CertificateSlot.ResolveString(14L, 6, 417224134), '\u0301', '\u0378'));
							// Both halves have been written as a single reference from
							// ToCodePoint's value, so index is advanced to skip the second half.
							index++;
							continue;
						}
						output.Append(CipherTransform.JoinAsString<object, object, object>(StringResolver.DecodeString(null, 6, null, 985241140), (object) (int) current, CertificateSlot.ResolveString(6L, 8, 417224136), 'Z', '#'));
						continue;
					}
					// Characters from 128 to 255, and a character of 256 or more in the last
					// position, are written with their own UTF-16 value.
					output.Append(CipherTransform.JoinAsString<object, object, object>(StringResolver.DecodeString(null, 4, null, 985241142), (object) (int) current, CertificateSlot.ResolveString(8L, 0, 417224128), 'Ϡ', 'Ι'));
					continue;
				}
				if (current == '\t' || current == '\n' || current == '\r')
				{
					output.Append(current);
					continue;
				}
				// Only these five markup characters are replaced; every other character up to 127
				// is copied as it is.
				switch (current)
				{
					case '"':
						output.Append(EncodedRecord.DecodeString(null, 2130590652, 6, 11));
						break;
					case '&':
						output.Append(EncodedRecord.DecodeString(null, 2130590642, 1, 6));
						break;
					case '\'':
						output.Append(EncodedRecord.DecodeString(null, 2130590627, 2, 11));
						break;
					case '<':
						output.Append(EncodedRecord.DecodeString(null, 2130590615, 4, 10));
						break;
					case '>':
						output.Append(EncodedRecord.DecodeString(null, 2130590633, 3, 12));
						break;
					default:
						output.Append(current);
						break;
				}
			}
			OutputStream.Write(ByteConverter.EncodeDefault(output.ToString()));
		}

		private static int ToCodePoint(char b, char c)
		{
			int e = TeaAlgorithm.GetCodePoint(b, c, 205, 242);
			return e;
		}

		private static string CodePointToString(int b)
		{
			object c = CryptoAdapter.ConvertCodePoint(b, 250, 234);
			return (string) c;
		}

		/// <summary>
		/// Reads with Read(buffer, offset, count) and stops at the first result of zero or less,
		/// unlike the entity methods.
		/// </summary>
		private void TranscodeStream()
		{
			byte[] b = new byte[2048];
			int c;
			// One decoder serves all chunks, so a multi-byte character split across two 2048-byte
			// reads is decoded whole.
			System.Text.Decoder d = NodeWriter.GetTextEncoding(510, 'ƙ').GetDecoder();
			System.Text.Encoding target = ByteConverter.GetUtf8Encoding();
			while ((c = InputStream.Read(b, 0, b.Length)) > 0)
			{
				UpdateProgress();
				// The decoder may be holding bytes left over from the previous chunk, so the array
				// is sized by GetCharCount on the decoder rather than from c.
				char[] chars = new char[d.GetCharCount(b, 0, c)];
				int n = d.GetChars(b, 0, c, chars, 0);
				// The chars passed here are whole characters, so each chunk can be encoded on its
				// own without carrying state into the next one.
				byte[] e = target.GetBytes(chars, 0, n);
				OutputStream.Write(e, 0, e.Length);
			}
		}

		private void TranscodeStreamBuffered()
		{
			byte[] b = new byte[2048];
			int c;
			// Reverses TranscodeStream: the bytes are decoded with ByteConverter's encoding and
			// written in NodeWriter's encoding.
			System.Text.Decoder d = ByteConverter.GetUtf8Encoding().GetDecoder();
			System.Text.Encoding target = NodeWriter.GetTextEncoding(244, '\u0093');
			while ((c = InputStream.Read(b, 0, b.Length)) > 0)
			{
				UpdateProgress();
				char[] chars = new char[d.GetCharCount(b, 0, c)];
				int n = d.GetChars(b, 0, c, chars, 0);
				byte[] e = target.GetBytes(chars, 0, n);
				OutputStream.Write(e, 0, ((byte[]) e).Length);
			}
		}
	}
}
