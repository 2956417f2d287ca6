/*
 * Builds one of three Cng cipher objects from an algorithm name, key, IV and option string, and
 * supplies static helpers that add and remove block padding. Configure picks the cipher class,
 * applies options, loads key and IV, then stores the encryptor or decryptor in Y and the direction
 * in B. PadBlock and UnpadBlock use none of that state and work on a slice of a caller's buffer.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Archiving
{
    internal sealed class CngSymmetricProvider : SymmetricProviderBase
	{
		/// <summary>
		/// algorithm, options and iv must be non-null, since their members are read without checks.
		/// The cipher is stored in s before options are parsed because BlockSize and FeedbackSize
		/// are set on it directly.
		/// </summary>
		public override void Configure(string algorithm, byte[] key, byte[] iv, bool decrypt, CipherMode mode, PaddingMode padding, string options)
		{
			if (AuthenticatorBase.b() == false)
				throw new CryptographicException("FIPS compliant mode is only applicable on Windows.");

			s = null;
			// Names match case-insensitively, so "AES-GCM" selects CngAesGcmCipher and "TripleDES"
			// or "3des" selects CngTripleDesCipher; any other name throws.
			var algorithmName = algorithm.ToLower();
			if (algorithmName.Equals("aes"))
				s = new CngAesCipher();
			else if (algorithmName.Equals("aes-gcm"))
				s = new CngAesGcmCipher();
			else if (algorithmName.Equals("3des") || algorithmName.Equals("tripledes"))
				s = new CngTripleDesCipher();
			else
				throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");

			long initialTweak = 0;
			int dataUnitLength = 0;
			if (options.Length > 0)
			{
				// Options are comma-separated name=value pairs, e.g.
				// "BlockSize=128,AESXTSDataUnitLength=512"; a piece that does not split into
				// exactly two parts is skipped, and unknown names are ignored.
				var pairs = ByteConverter.aC(options, ",");
				for (var i = 0; i < pairs.Length; ++i)
				{
					var pair = ByteConverter.aC(pairs[i], "=");
					if (pair.Length != 2)
						continue;
					var name = new TextBuffer();
					var value = new TextBuffer();
					name.dRo(pair[0]);
					value.dRo(pair[1]);
					if (name.dTi("AESXTSInitialTweak"))
						initialTweak = value.O();
					else if (name.dTi("AESXTSDataUnitLength"))
						dataUnitLength = value.f();
					else if (name.dTi("BlockSize"))
						s.BlockSize = value.f();
					else if (name.dTi("FeedbackSize"))
						s.FeedbackSize = value.f();
				}
			}

			((ICngSymmetricCipher)s).diS(key);
			if (iv.Length > 0)
				((ICngSymmetricCipher)s).dil(iv);
			// 0 is not a defined CipherMode or PaddingMode member, so passing it keeps the
			// cipher's own setting.
			if (mode > 0)
				s.Mode = mode;
			if (padding > 0)
				s.Padding = (padding);

			B = decrypt;

			if (decrypt)
				Y = s.CreateDecryptor();
			else
				Y = s.CreateEncryptor();

			// The tweak and data unit length are held until the transform exists, and are applied
			// only to a CngCipherTransform and only when positive.
			if (Y is CngCipherTransform)
			{
				if (initialTweak > 0)
					((CngCipherTransform)Y).b(initialTweak);
				if (dataUnitLength > 0)
					((CngCipherTransform)Y).e(dataUnitLength);
			}
		}

		/// <summary>
		/// Applies padding (PKCS#7, ISO 10126, ANSI X9.23, Zeros)
		/// </summary>
		public static void PadBlock(byte[] buffer, int offset, int count, PaddingMode padding)
		{
			// count is the number of pad bytes written at offset, e.g. 5 gives 05 05 05 05 05 for
			// PKCS7 and 00 00 00 00 05 for ANSIX923; a count of 0 or less writes nothing.
			if ( count > 0 )
			{
				switch (padding)
				{
				case PaddingMode.ISO10126:
					{
						// All but the last byte are passed to CipherSizes.n; the last byte holds
						// count.
						CipherSizes.n(buffer, offset, count - 1);
						buffer[offset + count - 1] = (byte)(count & 0xff);
						break;
					}
				case PaddingMode.ANSIX923:
					{
						for (int i = 0; i < count - 1; ++i)
							buffer[offset + i] = 0;
						buffer[offset + count - 1] = (byte)(count & 0xff);
						break;
					}
				case PaddingMode.Zeros:
					{
						// Zeros writes no length byte, so UnpadBlock recovers the length only by
						// counting trailing zeros.
						for (int i = 0; i < count; ++i)
							buffer[offset + i] = 0;
						break;
					}
				case PaddingMode.PKCS7:
					{
						for (int i = 0; i < count; ++i)
							buffer[offset + i] = (byte)(count & 0xff);
						break;
					}
                case PaddingMode.None:
                default:
                    break;
				}
			}
		}

		/// <summary>
		/// Removes padding (PKCS#7, ISO 10126, ANSI X9.23, Zeros)
		/// </summary>
		public static byte[] UnpadBlock(byte[] buffer, int offset, int count, PaddingMode padding)
		{
			// Returns a new array holding the data without padding; a count of 0 gives an empty
			// array.
			int paddingLength = 0;
			if (count > 0)
			{
				switch (padding)
				{
				case PaddingMode.ISO10126:
					{
						paddingLength = buffer[offset + count - 1];
						break;
					}
				case PaddingMode.ANSIX923:
					{
						paddingLength = buffer[offset + count - 1];
						break;
					}
				case PaddingMode.Zeros:
					{
						// Counts zero bytes back from the end, e.g. 41 42 00 00 gives a padding
						// length of 2 and result 41 42; data that itself ends in zeros loses those
						// bytes too, and an all-zero slice gives an empty result.
						while (count > paddingLength && buffer[offset + count - paddingLength - 1] == 0)
							++paddingLength;
						break;
					}
				case PaddingMode.PKCS7:
					{
						paddingLength = buffer[offset + count - 1];
						// PKCS7 needs a length from 1 to count and that many trailing bytes all
						// equal to it, e.g. a slice ending 03 03 03 loses 3 bytes, while one
						// ending 02 03 throws.
						if (paddingLength == 0 || paddingLength > count)
							throw new EdiException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
						for (int i = 1; i <= paddingLength; i++)
							if (buffer[offset + count - i] != paddingLength)
								throw new EdiException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
						break;
					}
                case PaddingMode.None:
                    break;
                default:
                    break;
				}
				// A length byte larger than the data is taken as a wrong key; only PKCS7 also checks
				// the pad bytes themselves.
				if (paddingLength > count)
					throw new EdiException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
			}

			// Copying starts at offset, keeping count minus paddingLength bytes.
			var result = new byte[count - paddingLength];
			Array.Copy(buffer, offset, result, 0, result.Length);
			return result;
		}
	}
}
