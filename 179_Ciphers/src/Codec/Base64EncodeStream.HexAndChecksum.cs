/*
 * Converts between bytes and two-character hexadecimal text, and decodes '='-escaped text in which
 * an equals sign and two hex digits stand for one byte. Decode walks the InputStream/OutputStream
 * pair character by character, while EncodeStream, PumpStreams, CopyStreams and DecodeBytes move
 * data in 4096-byte blocks through EncodeBlock and DecodeBlock. WriteChecksum hashes the input's
 * base stream and writes the digest raw or, when isFinal is set, as hex text. The IsLocked flag
 * set by SetUpperCase picks EncodeBlock's digit table.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed partial class Base64EncodeStream : ConfigSettings
	{
		/// <summary>
		/// Plain characters pass through; after '=', CR LF is dropped as a line break, two hex
		/// digits become one byte, and '=' then CR LF carries the escape to the next line. In
		/// lenient mode malformed escapes are copied out instead of throwing DecodeException code
		/// 1.
		/// </summary>
		internal void Decode(bool lenient)
		{
			int c;
			int h;
			byte[] pair = new byte[2];
			while ((c = InputStream.Read()) != -1)
			{
				ReportProgress();
				if (c != 61)
				{
					OutputStream.Write(c);
					continue;
				}
				if ((h = InputStream.Read()) == -1)
				{
					// A lone '=' at the end of input ends decoding without writing anything for
					// it.
					return;
				}
				ReportProgress();
				// A second '=' must be followed by CR LF and one more character, which becomes the
				// first digit of the escape.
				if (h == 61)
				{
					int count = InputStream.Read(pair);
					ReportProgress();
					try
					{
						if (count != 2)
						{
							throw new DecodeException(1, AssemblyLoader.DecodeString(127056776, 5, null));
						}
						if (pair[0] != 13 || pair[1] != 10)
						{
							throw new DecodeException(1, AssemblyLoader.DecodeString(127056783, 2, null));
						}
						if ((h = InputStream.Read()) == -1)
						{
							throw new DecodeException(1, AssemblyLoader.DecodeString(127056779, 6, null));
						}
						ReportProgress();
					}
					catch (DecodeException ex)
					{
						// Only code 1 errors are tolerated; the consumed characters are written
						// back and decoding resumes.
						if (!lenient || ex.GetCode() != 1)
						{
							throw;
						}
						OutputStream.Write(c);
						OutputStream.Write(h);
						// count may be -1 (nothing read), 0 or 1 here when the input ended early; a
						// negative count copies no pair bytes.
						OutputStream.Write(pair, 0, Math.Max(count, 0));
						continue;
					}
				}
				pair[0] = (byte)h;
				if ((h = InputStream.Read()) == -1)
				{
					throw new DecodeException(1, AssemblyLoader.DecodeString(127056782, 3, null));
				}
				pair[1] = (byte)h;
				ReportProgress();
				if (pair[0] == 13 && pair[1] == 10)
				{
					continue;
				}
				if (IsHexDigit(pair[0]) && IsHexDigit(pair[1]))
				{
					// Subtracting 87, 55 or 48 maps 'a'-'f', 'A'-'F' and '0'-'9' to 0-15; for
					// "=4F", '4' gives 4 and 'F' (70) gives 15, so 0x4F is written.
					int s = (byte)(pair[0] - (pair[0] > 96 ? 87 : pair[0] > 64 ? 55 : 48) << 4 & 240);
					s |= (byte)(pair[1] - (pair[1] > 96 ? 87 : pair[1] > 64 ? 55 : 48) & 15);
					OutputStream.Write(s);
				}
				else if (!lenient)
				{
					throw new DecodeException(1, AssemblyLoader.DecodeString(127056773, 8, null));
				}
				else
				{
					// Lenient mode keeps the invalid escape: a decoded byte sequence is written,
					// then the two raw bytes.
					OutputStream.Write(DataConverter.GetBytes(NumberHelper.DecodeString(8, 7, 1108394265)));
					OutputStream.Write(pair);
				}
			}
		}
		private static bool IsHexDigit(byte value)
		{
			return (value >= 48 && value <= 57) || (value >= 65 && value <= 70) || (value >= 97 && value <= 102);
		}
		internal void WriteChecksum(string algorithm)
		{
			try
			{
				IDisposable hash = FileReaderStream.CreateHashAlgorithm<string>(algorithm, 'ħ', 'ċ');
				byte[] digest = ChunkReader2.ComputeHash<Stream, HashAlgorithm>((HashAlgorithm)hash, InputStream.BaseStream, 815, 892);
				// isFinal chooses hex text, twice the digest length, over the raw digest bytes.
				if (isFinal)
				{
					OutputStream.Write(ToHex(digest, base.IsLocked));
				}
				else
				{
					OutputStream.Write(digest);
				}
			}
			catch (Exception ex)
			{
				throw new DecodeException(ex);
			}
		}
		public void SetUpperCase(bool value)
		{
			base.IsLocked = value;
		}
		private void EncodeStream()
		{
			try
			{
				byte[] buffer = new byte[4096];
				// Each input byte becomes two output bytes, so the target is twice the read
				// buffer.
				byte[] encoded = new byte[buffer.Length * 2];
				int count;
				while ((count = InputStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					ReportProgress();
					count = EncodeBlock(buffer, 0, encoded, 0, count, base.IsLocked);
					OutputStream.Write(encoded, 0, count);
				}
			}
			catch (Exception ex)
			{
				throw new DecodeException(ex);
			}
		}
		public static byte[] ToHex(byte[] data, bool useHexDigits)
		{
			return ToHex(data, 0, data.Length, useHexDigits);
		}
		public static byte[] ToHex(byte[] data, int offset, int length, bool useHexDigits)
		{
			// A range past the end of data is clipped rather than rejected.
			if (offset + length > data.Length)
			{
				length = data.Length - offset;
			}
			byte[] result = new byte[length * 2];
			EncodeBlock(data, offset, result, 0, length, useHexDigits);
			return result;
		}
		public static int EncodeBlock(byte[] source, int offset, byte[] target, int targetOffset, int length, bool useHexDigits)
		{
			if (offset + length > source.Length)
			{
				length = source.Length - offset;
			}
			// With target length 10, targetOffset 3 and length 5, length becomes (10-3)/2 = 3 and
			// 6 bytes are written.
			if (targetOffset + length * 2 > target.Length)
			{
				length = (target.Length - targetOffset) / 2;
			}
			char[] digits = useHexDigits ? HexDigits : UpperHexDigits;
			int end = offset + length;
			for (; offset < end; offset++)
			{
				byte value = source[offset];
				// High nibble first: 0x4F writes digits[4], then digits[15].
				target[targetOffset++] = (byte)digits[value >> 4 & 15];
				target[targetOffset++] = (byte)digits[value & 15];
			}
			// Returns the number of bytes written, which is twice the number consumed.
			return length * 2;
		}
		private void PumpStreams()
		{
			// Hex-decodes this instance's input into its output, reporting progress for each
			// block.
			CopyStreams(InputStream, OutputStream, this);
		}
		public static byte[] DecodeBytes(byte[] data, int offset, int length)
		{
			ResettableStream output = new ResettableStream();
			MemoryByteStream input = new MemoryByteStream(data, offset, length);
			byte[] result;
			try
			{
				CopyStreams(input, output, null);
				result = output.ToByteArray();
			}
			finally
			{
				try
				{
					// An IOException from closing is ignored, so the decoded array is still
					// returned.
					output.Close();
				}
				catch (IOException)
				{
				}
			}
			return result;
		}
		public static void CopyStreams(CoreStream input, CoreStream output, Base64EncodeStream progress)
		{
			try
			{
				int count;
				byte[] buffer = new byte[4096];
				byte[] decoded = new byte[buffer.Length / 2];
				while ((count = input.Read(buffer)) > 0)
				{
					// Each read must return an even count because DecodeBlock consumes whole
					// pairs; the resulting DecodeException is wrapped again by the catch below.
					if (count % 2 != 0)
					{
						throw new DecodeException(1, BlockTransformer.DecodeString(208580305, null, 29, 6));
					}
					if (progress != null)
					{
						progress.ReportProgress();
					}
					int written = DecodeBlock(buffer, 0, decoded, 0, count);
					output.Write(decoded, 0, written);
				}
			}
			catch (Exception ex)
			{
				throw new DecodeException(ex);
			}
		}
		private static int DecodeBlock(byte[] source, int offset, byte[] target, int targetOffset, int length)
		{
			int count = 0;
			int value;
			for (int index = 0; index < length; index += 2)
			{
				value = source[offset + index];
				// Same nibble mapping as Decode, but characters are not checked; the 240 and 15
				// masks keep each nibble in its half of the byte.
				target[targetOffset + count] = (byte)(value - (value > 96 ? 87 : value > 64 ? 55 : 48) << 4 & 240);
				value = source[offset + index + 1];
				target[targetOffset + count] |= (byte)(value - (value > 96 ? 87 : value > 64 ? 55 : 48) & 15);
				count++;
			}
			return count;
		}
	}
}
