/*
 * Writes a keyed-hash digest of the input stream, or encodes the input as yEnc-style text in one
 * or several parts with optional CRC checks. LoadEntry splits contentHolder.Algorithm into tokens,
 * builds a hash over sourceBytes from them, and writes the digest, shortened if a bit length is
 * given. UpdateElapsed writes a header line, the encoded body from EncodeBase64Stream and a
 * trailer line for the whole input or for each part. Each part carries its own CRC, and one
 * running CRC covers the whole input. Every failure is rethrown as TextCodecException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed partial class Base64Encoder : QueryConfigurator
	{
		private void LoadEntry()
		{
			try
			{
				KeyedHashAlgorithm hash = null;
				string[] parts = ByteConverter.SplitStringSimple(contentHolder.Algorithm, StringTable.DecodeString(1115145928, 0, null), true);
				// Index of the optional bit-length token. It moves to 2 when the first token needs
				// a second token to choose the hash.
				int lengthIndex = 1;
				if (ByteConverter.EqualsOrdinal(StringTable2.DecodeString(1617502830, typeof(IContainerOpener), 4), parts[0]))
				{
					hash = new ResourceBlob(sourceBytes);
				}
				else if (ByteConverter.EqualsOrdinal(StringTable.DecodeString(1115148169, 1, null), parts[0]))
				{
					hash = new ManagedHmac(sourceBytes);
				}
				else if (ByteConverter.EqualsOrdinal(StringTable2.DecodeString(1617502838, typeof(TeaCipher), 5), parts[0]))
				{
					hash = new HmacProvider(sourceBytes);
				}
				else if (ByteConverter.EqualsOrdinal(CertificateSlot.ResolveString(15L, 5, 417224137), parts[0]) && parts.Length >= 2)
				{
					lengthIndex = 2;
					if (ByteConverter.EqualsOrdinal(ContextHolder.DecodeString(110438854, 3, typeof(ConfigStore)), parts[1]))
					{
						hash = new StringTable(sourceBytes);
					}
					else if (ByteConverter.EqualsOrdinal(ConfigWriter.DecodeString(1221375209, 1L, 5), parts[1]))
					{
						hash = new StringTable2(sourceBytes);
					}
					else if (ByteConverter.EqualsOrdinal(ContextHolder.DecodeString(110438853, 6, typeof(BufferedCodec)), parts[1]))
					{
						hash = new CharTableD(sourceBytes);
					}
					else if (ByteConverter.EqualsOrdinal(ConfigWriter.DecodeString(1221375214, 13L, 8), parts[1]))
					{
						hash = new ByteSource(sourceBytes);
					}
				}
				// An unknown first token, or the two-token form with fewer than two parts or with
				// an unknown second token, ends up here.
				if (hash == null)
				{
					throw new TextCodecException(19, ConfigWriter.ConcatThree<string, string, string>(SecureBlobLoader.DecodeString(0, 1889558978, '\u0084'), parts[0], SecureBlobLoader.DecodeString(0, 1889561062, 'ð'), 950, 'ύ'));
				}
				// The digest covers everything left in InputStream, so the stream must be
				// positioned before this call.
				byte[] digest = BlockCipher.ComputeStreamHash<Stream, HashAlgorithm>(hash, (Stream)InputStream, 38, 68);
				int length = digest.Length;
				// A trailing token gives a bit length that can only shorten the digest. For
				// example, 96 gives 12 bytes, so a 32-byte digest is cut to 12. A non-numeric
				// token makes int.Parse throw.
				if (parts.Length > lengthIndex)
				{
					length = ReflectionHelper.MinOf(length, int.Parse(parts[lengthIndex]) / 8, 555, 600);
				}
				OutputStream.Write(digest, 0, length);
			}
			catch (Exception ex)
			{
				// Every exception raised here, including the one thrown for an unknown algorithm,
				// is wrapped again with code 19 and a formatted message.
				throw new TextCodecException(19, TextCodecException.FormatMessage(ex));
			}
		}

		private string BuildHeader(int part, int lineLength, long total, string name)
		{
			ByteBuffer byteBuffer = new ByteBuffer(StringTable.DecodeString(1115145934, 2, name));
			// Only multi-part output has a part field, so UpdateElapsed passes 0 for single output
			// and numbers parts from 1.
			if (part > 0)
			{
				byteBuffer.Append(ChunkEncoder.ConcatToString<object, object>(StringTable.DecodeString(1115145979, 1, null), part, 'ɂ', 575));
			}
			byteBuffer.Append(ChunkEncoder.ConcatToString<object, object>(StringTable.DecodeString(1115145971, 0, name), lineLength, 'I', 52));
			byteBuffer.Append(ChunkEncoder.ConcatToString<object, object>(StringResolver.DecodeString(null, 5, null, 985241148), total, 'Ń', 318));
			// The name field is appended only when LengthHelper.Measure reports a positive value
			// for it.
			if (LengthHelper.Measure<string>(name, 225, 200) > 0)
			{
				byteBuffer.Append(StringTable2.DecodeString(1617504353, typeof(IDocumentProvider), 5) + name);
			}
			return byteBuffer.ToString();
		}

		private string FormatValue(long length, Crc32 crc)
		{
			string result = ChunkEncoder.ConcatToString<object, object>(SecureBlobLoader.DecodeString(4, 1889559003, '*'), length, 'ζ', 971);
			if (crc != null)
			{
				result = ConfigWriter.ConcatThree<string, string, string>(result, StringResolver.DecodeString(null, 6, null, 985241126), ByteConverter.FormatHexWithCase(crc.GetChunkLength(), 4, this.ignoreCase), 761, 'ʂ');
			}
			return result;
		}

		private string BuildRange(long offset, long length)
		{
			object[] array = new object[4];
			array[0] = StringTable2.DecodeString(1617504381, typeof(HttpConstants), 0);
			// The range is 1-based and inclusive. Offset 0 with length 100 gives 1 to 100, and the
			// next part at offset 100 gives 101 to 200.
			array[1] = offset + 1L;
			array[2] = StringDecoder.DecodeString(657493924, typeof(EncryptTransform), 6);
			array[3] = offset + length;
			return StringHelpers.JoinValues(array, '\u000E', 'z');
		}

		private string FormatBlock(long part, long length, Crc32 partCrc, Crc32 totalCrc)
		{
			object[] array = new object[6];
			array[0] = SecureBlobLoader.DecodeString(7, 1889559000, 'ò');
			array[1] = length;
			array[2] = StringTable.DecodeString(1115145970, 8, null);
			array[3] = part;
			array[4] = Program.DecryptString(620696489, typeof(ManagedRsa), 4, null);
			array[5] = ByteConverter.FormatHexWithCase(partCrc.GetChunkLength(), 4, this.ignoreCase);
			string result = StringHelpers.JoinValues(array, '»', 'Ï');
			// UpdateElapsed passes the whole-input CRC only for the last part, so only the final
			// trailer carries it.
			if (totalCrc != null)
			{
				result = ConfigWriter.ConcatThree<string, string, string>(result, StringResolver.DecodeString(null, 8, null, 985241128), ByteConverter.FormatHexWithCase(totalCrc.GetChunkLength(), 4, this.ignoreCase), 524, 'ɷ');
			}
			return result;
		}

		private void EncodeBase64Stream(long count, Crc32 partCrc, Crc32 totalCrc)
		{
			// One extra slot is needed because an escaped byte adds two bytes at once. A line is
			// flushed at retryLimit or above, so it never goes past retryLimit + 1.
			byte[] line = new byte[base.retryLimit + 1];
			int length = 0;
			while (count > 0L)
			{
				int value = InputStream.Read();
				UpdateProgress();
				if (value == -1)
				{
					// If the input ends before count bytes are read, this bare exception is
					// wrapped by UpdateElapsed's catch.
					throw new Exception();
				}
				if (partCrc != null)
				{
					partCrc.UpdateByte(value);
				}
				if (totalCrc != null)
				{
					totalCrc.UpdateByte(value);
				}
				// Each byte is shifted by 42, modulo 256. For example, 214 becomes 0 and 19
				// becomes 61.
				byte encoded = (byte)(value + 42);
				// NUL, LF, CR and '=' cannot appear raw. They are written as '=' followed by the
				// value plus 64, so 61 becomes '=' and 125.
				if (encoded == 0 || encoded == 10 || encoded == 13 || encoded == 61)
				{
					line[length++] = 61;
					line[length++] = (byte)(encoded + 64);
				}
				else
				{
					line[length++] = encoded;
				}
				if (length >= base.retryLimit)
				{
					OutputStream.Write(line, 0, length);
					OutputStream.Write(SettingNode.CrLfBytes);
					length = 0;
				}
				count--;
			}
			// Writes the last partial line so that no encoded byte is lost.
			if (length > 0)
			{
				OutputStream.Write(line, 0, length);
				OutputStream.Write(SettingNode.CrLfBytes);
			}
		}

		internal void UpdateElapsed()
		{
			try
			{
				// The total size comes from Available(), so the length written in the headers and
				// trailers depends on that value being the full remaining length.
				long total = InputStream.Available();
				// CRCs are computed only when readTimeout is non-zero, so a zero value leaves both
				// trailers without a CRC field.
				Crc32 totalCrc = base.readTimeout != 0 ? new Crc32() : null;
				// Single-part output is used when the input fits in one part or when PartSize is
				// zero or negative.
				if (total <= contentHolder.PartSize || contentHolder.PartSize <= 0L)
				{
					OutputStream.Write(store.ToBytes(DirectoryScanner.ConcatPaths<string, string>(BuildHeader(0, base.retryLimit, total, HeaderValue), StringResolver.DecodeString(null, 3, null, 985241332), '˶', 675)));
					EncodeBase64Stream(total, null, totalCrc);
					string trailer = this.FormatValue(total, totalCrc);
					OutputStream.Write(store.ToBytes(trailer));
				}
				else
				{
					long offset = 0L;
					int part = 1;
					while (offset < total)
					{
						Crc32 partCrc = new Crc32();
						OutputStream.Write(store.ToBytes(DirectoryScanner.ConcatPaths<string, string>(BuildHeader(part, base.retryLimit, total, HeaderValue), StringResolver.DecodeString(null, 3, null, 985241332), 'á', 180)));
						// The last part takes whatever remains. With a total of 250 and a PartSize
						// of 100, the parts hold 100, 100 and 50 bytes.
						long length = offset + contentHolder.PartSize > total ? total - offset : contentHolder.PartSize;
						OutputStream.Write(store.ToBytes(DirectoryScanner.ConcatPaths<string, string>(BuildRange(offset, length), StringResolver.DecodeString(null, 4, null, 985241331), 'Ű', 293)));
						EncodeBase64Stream(length, partCrc, totalCrc);
						// totalCrc has been updated through every earlier part, so it is complete
						// only when this part reaches the end of the input.
						string trailer = DirectoryScanner.ConcatPaths<string, string>(this.FormatBlock(part, length, partCrc, offset + length == total ? totalCrc : null), StringResolver.DecodeString(null, 6, null, 985241329), '\u008E', 219);
						OutputStream.Write(store.ToBytes(trailer));
						offset += length;
						part++;
					}
				}
			}
			catch (Exception ex)
			{
				throw new TextCodecException(ex);
			}
		}

		private void ValidateKey(string value, string pattern)
		{
			// Fails with code 1 when the value does not match the pattern. The message includes
			// the pattern.
			if (!TextMatcher.TextMatch<string, string>(value, pattern, 710, 659))
			{
				throw new TextCodecException(1, ConfigWriter.ConcatThree<string, string, string>(EncodedRecord.DecodeString(null, 2130590659, 8, 13), pattern, ConfigWriter.DecodeString(1221375207, 6L, 7), 907, 'ϰ'));
			}
		}
	}
}
