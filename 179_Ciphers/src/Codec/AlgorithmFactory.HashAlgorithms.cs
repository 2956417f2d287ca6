/*
 * Maps text names to hash algorithm instances and name strings, maps small indexes to names,
 * derives key material to decrypt a byte buffer, and pads a byte array whose first byte is 128 or
 * more. Every name the code checks against is held in encoded form and produced at run time by the
 * decoding helpers, so the accepted spellings do not appear here. Each lookup is a cascade tested
 * top to bottom, and the first branch that succeeds wins. An unmatched name throws
 * CryptographicException, falls back to a default or, on the decryption path, yields an empty
 * result. The methods share no state.
 */
using System;
using System.Security.Cryptography;

namespace Codec
{
    internal sealed partial class AlgorithmFactory
    {
		/// <summary>
		/// Builds a fresh hasher for a name. Two different encoded names both lead to Sha1Hasher. A
		/// name that reaches the last branch must equal its encoded value by ordinal string Equals,
		/// or a CryptographicException is thrown.
		/// </summary>
		private static HashAlgorithm CreateAlgorithm(string b)
		{
			object str;
			if (Validator.Ⴀ<string, string>(b, BlockTransformer.DecodeString(208581598, null, 9, 1), 16, 104))
			{
				str = new ProviderHandleA();
			}
			else if (Validator.Ⴀ<string, string>(b, BlockTransformer.DecodeString(208581554, null, 25, 6), 745, 657))
			{
				str = new Md5Hasher();
			}
			else if (Validator.Ⴀ<string, string>(b, BlockTransformer.DecodeString(208581551, null, 14, 2), 142, 246) || Validator.Ⴀ<string, string>(b, MelmeTro.core.ConfigSetting.Ⴅ(2, 233226505, typeof(ResourceSection)), 311, 335))
			{
				str = new Sha1Hasher();
			}
			else if (Validator.Ⴀ<string, string>(b, MelmeTro.core.ConfigSetting.Ⴅ(2, 233226521, typeof(Alphabets)), 270, 374))
			{
				str = new Sha256Digest();
			}
			else if (Validator.Ⴀ<string, string>(b, BlockTransformer.DecodeString(208581522, null, 3, 8), 580, 572))
			{
				str = new Sha384Hasher();
			}
			else if (Validator.Ⴀ<string, string>(b, NodeWriter.DecryptString(typeof(ByteStreamResource), 0, 2032565138, 'u'), 242, 138))
			{
				str = new Sha512Hasher();
			}
			else
			{
				if (!b.Equals(StringResolver.Decode(0, typeof(BlockEncryptor), 2007794783, b)))
				{
					throw new CryptographicException(CollectionVisitor.DecodeString(1539193172, 0, 1, '\u0087'));
				}
				str = new Sha224Digest();
			}
			return (HashAlgorithm)str;
		}

		/// <summary>
		/// A narrower variant of the lookup above. It has no branch for ProviderHandleA or
		/// Md5Hasher, and any name that fails the final check throws.
		/// </summary>
		private static HashAlgorithm CreateDigest(string b)
		{
			object str;
			if (Validator.Ⴀ<string, string>(b, ConstantLookup.Ⴍ(7, 824803831, 30), 811, 851))
			{
				str = new Sha1Hasher();
			}
			else if (Validator.Ⴀ<string, string>(b, CollectionVisitor.DecodeString(1539194165, 5, 4, '¬'), 603, 547))
			{
				str = new Sha256Digest();
			}
			else if (Validator.Ⴀ<string, string>(b, CaptureCounter.Ⴅ(10, 4, 1108397466), 315, 323))
			{
				str = new Sha384Hasher();
			}
			else if (Validator.Ⴀ<string, string>(b, AssemblyLoader.DecodeSecondary(')', 695925935, 7, 13), 896, 1016))
			{
				str = new Sha512Hasher();
			}
			else
			{
				if (!Validator.Ⴀ<string, string>(b, CollectionVisitor.DecodeString(1539194120, 11, 3, 'L'), 642, 762))
				{
					throw new CryptographicException(CollectionVisitor.DecodeString(1539193172, 4, 1, 'õ'));
				}
				str = new Sha224Digest();
			}
			return (HashAlgorithm)str;
		}

		private static string NameForIndex(int b)
		{
			object str;
			// Only 0, 1 and 2 are accepted; any other value, negatives included, throws
			// CryptographicException.
			if (b == 0)
			{
				str = CollectionVisitor.DecodeString(1539194169, 14, 8, '@');
			}
			else if (b == 1)
			{
				str = CaptureCounter.Ⴅ(b, 4, 1108397466);
			}
			else if (b == 2)
			{
				str = AssemblyLoader.DecodeSecondary('À', 695925935, 7, b);
			}
			else
			{
				throw new CryptographicException(ConstantLookup.Ⴍ(3, 824803727, 7));
			}
			return (string)str;
		}

		public static string ResolveName(string b)
		{
			object obj;
			object str;
			// A null name, or one for which this check gives zero or less, gets the default name
			// with no further tests. The null test runs first, so nothing is called on null.
			if (b == null || Block120.Ⴄ<string>(b, 566, 549) <= 0)
			{
				str = BlockTransformer.DecodeString(208581545, null, 22, 4);
			}
			else
			{
				// All later tests run on this transformed copy of the name, not on b itself.
				obj = ServiceStatusMonitor.TransformString<string>(b, 356, 'ş');
				// The branches are ordered. A name that satisfies more than one test gets the
				// first one's result, so reordering them changes the outputs.
				if (StringEquality.Ⴐ<string, string>((string)obj, AssemblyLoader.DecodeSecondary('b', 695926096, 6, 2), 1023, 970) >= 0)
				{
					str = BlockTransformer.DecodeString(208581593, null, 12, 6);
				}
				else if (StringEquality.Ⴐ<string, string>((string)obj, CaptureCounter.Ⴅ(5, 3, 1108396498), 138, 191) >= 0)
				{
					str = BlockTransformer.DecodeString(208581557, null, 15, 1);
				}
				else if (StringEquality.Ⴐ<string, string>((string)obj, MelmeTro.core.ConfigSetting.Ⴅ(5, 233231659, typeof(PathHelper)), 375, 322) >= 0 || StringEquality.Ⴐ<string, string>((string)obj, ErrorFormatter.Ⴈ(9, 1143080905, b, 5), 69, 112) >= 0)
				{
					str = BlockTransformer.DecodeString(208581548, null, 18, 1);
				}
				else if (StringEquality.Ⴐ<string, string>((string)obj, CollectionVisitor.DecodeString(1539190848, 12, 3, 'G'), 168, 157) >= 0 || StringEquality.Ⴐ<string, string>((string)obj, CollectionVisitor.DecodeString(1539194479, 0, 1, 'B'), 699, 654) >= 0)
				{
					str = MelmeTro.core.ConfigSetting.Ⴅ(2, 233226521, typeof(CbcCipherAlgorithm));
				}
				else if (StringEquality.Ⴐ<string, string>((string)obj, MelmeTro.core.ConfigSetting.Ⴅ(7, 233233686, typeof(Block9)), 295, 274) >= 0 || StringEquality.Ⴐ<string, string>((string)obj, BlockTransformer.DecodeString(208581238, null, 3, 4), 133, 176) >= 0)
				{
					str = BlockTransformer.DecodeString(208581532, null, 27, 6);
				}
				else if (StringEquality.Ⴐ<string, string>((string)obj, StringResolver.Decode(2, typeof(MatchCursor), 2007793886, b), 820, 769) >= 0 || StringEquality.Ⴐ<string, string>((string)obj, StringResolver.Decode(1, typeof(CryptoUtilities), 2007794790, b), 575, 522) >= 0)
				{
					str = NodeWriter.DecryptString(typeof(Block20), 1, 2032565139, 'é');
				}
				else if (((string)obj).IndexOf(ConstantLookup.Ⴍ(7, 824810187, 29)) >= 0 || ((string)obj).IndexOf(AssemblyLoader.DecodeString(127051452, 6, null)) >= 0)
				{
					str = b;
				}
				else
				{
					// Any name not matched above gets this fixed fallback instead of an exception.
					str = StringResolver.Decode(3, typeof(DecodeException), 2007794780, null);
				}
			}
			return (string)str;
		}

		private static byte[] DecryptData(byte[] b, string c, byte[] e, int h, string i)
		{
			object str;
			int length;
			byte[] numArray;
			byte[] numArray1;
			// Picks a key size in bits from the cipher name c: 128, 40 or 192, with 40 for any
			// unlisted name. The size is divided by 8 below, so 192 gives a 24-byte key and 40
			// gives a 5-byte key.
			if (Validator.Ⴀ<string, string>(c, NodeWriter.DecryptString(typeof(PathHelper.ႠႷ), 5, 2032565195, '8'), 834, 826))
			{
				length = 128;
			}
			else if (Validator.Ⴀ<string, string>(c, BlockTransformer.DecodeString(208581217, null, 5, 5), 516, 636))
			{
				length = 40;
			}
			else if (Validator.Ⴀ<string, string>(c, MelmeTro.core.ConfigSetting.Ⴅ(0, 233226585, typeof(StreamReader2)), 119, 15))
			{
				length = 192;
			}
			else if (Validator.Ⴀ<string, string>(c, NodeWriter.DecryptString(typeof(PathValue), 8, 2032565208, '\u00A0'), 375, 271))
			{
				length = 128;
			}
			else if (Validator.Ⴀ<string, string>(c, NodeWriter.DecryptString(typeof(Block16), 3, 2032565241, 'ä'), 631, 527))
			{
				length = 128;
			}
			else if (Validator.Ⴀ<string, string>(c, BlockTransformer.DecodeString(208581602, null, 12, 7), 308, 332))
			{
				length = 40;
			}
			else
			{
				length = 40;
			}
			// The deriver gets the key bytes e, a fixed encoded salt and the password i before
			// either derivation call is made.
			KeyDeriver keyDeriver = new KeyDeriver();
			keyDeriver.SetKeyBytes(e);
			keyDeriver.SetSalt(MelmeTro.core.ConfigSetting.Ⴅ(8, 233231654, typeof(ParserState)));
			keyDeriver.SetPassword(i);
			try
			{
				numArray = keyDeriver.DeriveKey(h, length / 8);
				// A second, 8-byte value comes from the same deriver with the same h. Only the two
				// decryptors that take a third byte argument use it.
				numArray1 = keyDeriver.BuildKeyBlock(h, 8);
				// The first branch uses only the derived key, the second adds the 8-byte value,
				// and the third also passes the bit length. A name matching none of them returns
				// the shared empty array instead of throwing.
				if (Validator.Ⴀ<string, string>(c, NodeWriter.DecryptString(typeof(LookupTables), 4, 2032565194, 'V'), 277, 365) || Validator.Ⴀ<string, string>(c, BlockTransformer.DecodeString(208581217, null, 15, 5), 58, 66))
				{
					str = CryptoStubs.DecryptUnsupported(b, numArray);
				}
				else if (Validator.Ⴀ<string, string>(c, MelmeTro.core.ConfigSetting.Ⴅ(4, 233226589, typeof(StreamWriter)), 547, 603) || Validator.Ⴀ<string, string>(c, NodeWriter.DecryptString(typeof(BufferedDecoder), 6, 2032565206, 'c'), 404, 492))
				{
					str = CryptoUtilities.TransformBytes(b, numArray, numArray1);
				}
				else if (Validator.Ⴀ<string, string>(c, NodeWriter.DecryptString(typeof(DirectoryWriter), 7, 2032565245, '@'), 938, 978) || c.Equals(BlockTransformer.DecodeString(208581607, null, 26, 2)))
				{
					str = SymmetricDecryptor.Decrypt(b, numArray, numArray1, length);
				}
				else
				{
					str = SettingsStore.emptyBytes;
				}
			}
			catch (Exception)
			{
				// Any failure during derivation or decryption is replaced by a DecodeException
				// with code 271, and the original exception is not kept.
				throw new DecodeException(271, CaptureCounter.Ⴅ(h, 0, 1108397488));
			}
			return (byte[])str;
		}

		private static byte[] PrefixWithZero(byte[] b)
		{
			object obj;
			// For example, {0x80, 0x01} becomes {0x00, 0x80, 0x01}, while {0x7F, 0x01} is returned
			// as the same array instance, not a copy. b must be non-null and non-empty, because
			// b[0] is read without a guard.
			if (b[0] >= 128)
			{
				// Index 0 of the new array stays zero because new arrays are zero-filled; the copy
				// writes from offset 1.
				byte[] numArray = new byte[b.Length + 1];
				SystemUtils.CopyArray(b, 0, numArray, 1, b.Length);
				obj = numArray;
			}
			else
			{
				obj = b;
			}
			return (byte[])obj;
		}

    }
}
