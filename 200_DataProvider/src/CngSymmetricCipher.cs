/*
 * Sets up a symmetric cipher on Windows and provides the padding helpers used around it.
 * Initialize picks AES, AES-GCM or Triple DES by name and applies the option string, then key, IV,
 * mode and padding. It then creates the decryptor or encryptor stored in Transformer, and pushes
 * XTS tweak settings only when that transform is an XtsCipherTransform. AddPadding and
 * RemovePadding are static and use no instance state: one writes pad bytes into a caller's buffer,
 * the other strips them into a new array.
 */
using System;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace DataProvider
{
	internal sealed class CngSymmetricCipher : SymmetricTransformBase {
		public override void Initialize(string algorithmName, byte[] key, byte[] iv, bool bDecryption, CipherMode cm, PaddingMode pm, string options)
		{
			string text;
			long initialTweak;
			int dataUnitLength;
			string[] pairs;
			int index;
			string[] pair;

			TextBuilder name, value;

			if (!ByteConstants.IsWindows())
			{
				throw new CryptographicException("FIPS compliant mode is only applicable on Windows.");
			}

			Algorithm = null;

			// Name matching ignores case: "aes", "aes-gcm", "3des" or "tripledes"; any other name
			// throws.
			text = algorithmName.ToLower();
			if (text.Equals("aes"))
			{
				Algorithm = new AesCipher();
			}
			else if (text.Equals("aes-gcm"))
			{
				Algorithm = new AesGcmCipher();
			}
			else
			{
				if (!text.Equals("3des") && !text.Equals("tripledes"))
				{
					throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithmName + "\" not supported.");
				}
				Algorithm = new TripleDesCipher();
			}
			initialTweak = 0L;
			dataUnitLength = 0;
			// Options are comma-separated name=value pairs with case-insensitive names, e.g.
			// "BlockSize=128,AESXTSDataUnitLength=512". Pieces without exactly one '=' and unknown
			// names are skipped. BlockSize and FeedbackSize are applied before the key and IV are
			// set.
			if (options.Length > 0)
			{
				pairs = StringHelper.Split(options, ",");
				for (index = 0; index < pairs.Length; index++)
				{
					pair = StringHelper.Split(pairs[index], "=");
					if (pair.Length != 2)
					{
						continue;
					}
					name = new TextBuilder();
					value = new TextBuilder();
					name.Append(pair[0]);
					value.Append(pair[1]);
					if (name.EqualsIgnoreCase("AESXTSInitialTweak"))
					{
						initialTweak = value.ToInt64();
					}
					else if (name.EqualsIgnoreCase("AESXTSDataUnitLength"))
					{
						dataUnitLength = value.ToInt32();
					}
					else if (name.EqualsIgnoreCase("BlockSize"))
					{
						Algorithm.BlockSize = value.ToInt32();
					}
					else if (name.EqualsIgnoreCase("FeedbackSize"))
					{
						Algorithm.FeedbackSize = value.ToInt32();
					}
				}
			}
			((ISymmetricKeySetup)Algorithm).SetKey(key);
			if (iv.Length > 0)
			{
				((ISymmetricKeySetup)Algorithm).SetIV(iv);
			}
			// A zero mode or padding value leaves the algorithm's own default in place.
			if (cm > 0)
			{
				Algorithm.Mode = cm;
			}
			if (pm > 0)
			{
				Algorithm.Padding = pm;
			}
			IsEncrypting = bDecryption;
			if (bDecryption)
			{
				Transformer = Algorithm.CreateDecryptor();
			}
			else
			{
				Transformer = Algorithm.CreateEncryptor();
			}
			if (!(Transformer is XtsCipherTransform))
			{
				return;
			}
			// Tweak and data unit length are only set when positive, so zero keeps the transform's
			// defaults.
			if (initialTweak > 0L)
			{
				((XtsCipherTransform)Transformer).SetInitialTweak(initialTweak);
			}
			if (dataUnitLength > 0)
			{
				((XtsCipherTransform)Transformer).SetDataUnitLength(dataUnitLength);
			}
		}

		/// <summary>
		/// Fills count bytes at offset, with the pad length stored as count &amp; 0xFF. For
		/// example, PKCS7 with count 3 writes 03 03 03, and ISO10126 with count 5 writes four
		/// random bytes then 05. Modes not listed, and a count of zero or less, leave the buffer
		/// untouched.
		/// </summary>
		public static void AddPadding(byte[] buffer, int offset, int count, PaddingMode pm)
		{
			int i2;
			if (count <= 0)
			{
				return;
			}
			switch (pm)
			{
				case PaddingMode.ISO10126:
					ArrayUtil.FillRandom(buffer, offset, count - 1);
					buffer[offset + count - 1] = (byte)(count & 0xFF);
					break;

				case PaddingMode.ANSIX923:
					for (i2 = 0; i2 < count - 1; i2++)
					{
						buffer[offset + i2] = 0;
					}
					buffer[offset + count - 1] = (byte)(count & 0xFF);
					break;

				case PaddingMode.Zeros:
					for (i2 = 0; i2 < count; i2++)
					{
						buffer[offset + i2] = 0;
					}
					break;

				case PaddingMode.PKCS7:
					for (i2 = 0; i2 < count; i2++)
					{
						buffer[offset + i2] = (byte)(count & 0xFF);
					}
					break;
			}
		}

		/// <summary>
		/// Reads the pad length from the last byte, or counts trailing zeros for Zeros mode. A
		/// count of 0 returns an empty array. PKCS7 pad bytes must all equal a non-zero length; for
		/// the other modes only the length is checked.
		/// </summary>
		public static byte[] RemovePadding(byte[] buffer, int offset, int count, PaddingMode paddingMode) {
			int padLength = 0;

			if (count > 0)
			{
				switch (paddingMode)
				{
					case PaddingMode.ISO10126:
						padLength = buffer[offset + count - 1];
						break;

					case PaddingMode.ANSIX923:
						padLength = buffer[offset + count - 1];
						break;

					case PaddingMode.Zeros:
						// Counts trailing zero bytes without passing the start, e.g. 41 00 00 with
						// count 3 gives a pad length of 2 and returns just 41. An all-zero buffer
						// returns an empty array.
						while (count > padLength && buffer[offset + count - padLength - 1] == 0)
						{
							padLength++;
						}
						break;

					case PaddingMode.PKCS7:
						padLength = buffer[offset + count - 1];
						if (padLength == 0 || padLength > count)
						{
							throw new ArchiveException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
						}
						for (int i = 1; i <= padLength; i++)
						{
							if (buffer[offset + count - i] != padLength)
							{
								throw new ArchiveException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
							}
						}
						break;
				}
				// This is the only length check for ISO10126 and ANSIX923, where the last byte is
				// trusted as the pad length.
				if (padLength > count)
				{
					throw new ArchiveException(1002, "Invalid padding. This may be an indication that the key is incorrect.");
				}
			}

			byte[] array = new byte[count - padLength];

			Array.Copy(buffer, offset, array, 0, array.Length);

			return array;
		}
	}
}
