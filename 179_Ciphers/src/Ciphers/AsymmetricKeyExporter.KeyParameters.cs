/*
 * Turns the key objects held by a FeedSession into .NET RSAParameters or DSAParameters and writes
 * an RSA key out as a string of named key fields. ExportKeyString picks the algorithm from the
 * session's flags. The Decode methods fetch the private and public key objects and drop any part
 * the session reports as absent. The Build methods then copy each part's byte values into the
 * parameter struct. Before output, PadRsaParameters resizes every field to a length derived from
 * the modulus size, using ResizeBuffer.
 */
using System;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;
namespace Ciphers
{
	internal sealed partial class AsymmetricKeyExporter
	{
		public static string FormatDate(DateTime JavaDateTime)
		{
			// Both strings are built before the test, though only one is returned.
			string shortForm = (string)DirectoryScanner.ConcatPaths<string, string>(JavaDateTime.ToString(StringResolver.DecodeString(null, 5, null, 985241902), (IFormatProvider)DerivedKeyStream.InvariantFormat(46, 'B')), Program.DecryptString(620699527, typeof(StreamFactory), 2, null), 'ƶ', 483);
			string longForm = (string)DirectoryScanner.ConcatPaths<string, string>(JavaDateTime.ToString(Program.DecryptString(620699495, typeof(ChaCha20Algorithm), 5, null), (IFormatProvider)DerivedKeyStream.InvariantFormat(161, 'Í')), Program.DecryptString(620699524, typeof(StreamDecoder), 1, null), 'Ń', 278);
			// A date part of 2050 or more selects the second format; anything lower gets the
			// first.
			if (OutputFilter.GetDatePart(ref JavaDateTime, 533, 590) >= 2050)
			{
				return longForm;
			}
			return shortForm;
		}
		public static object DecodeKeyPair(FeedSession client)
		{
			ISourceProvider privateKey = (ISourceProvider)client.GetSession();
			IDocumentProvider publicKey = (IDocumentProvider)client.GetRecord();
			// A header of zero length means there is no public part, and a false HasEngine means
			// there is no private part. If both are dropped, BuildRsaParameters returns null,
			// which ExportKeyString checks for.
			if (LengthHelper.GetLength<string>(client.ReadHeader(), 159, 182) <= 0)
			{
				publicKey = null;
			}
			if (!client.HasEngine())
			{
				privateKey = null;
			}
			return BuildRsaParameters(privateKey, publicKey);
		}
		public static object BuildRsaParameters(ISourceProvider RSAParams, IDocumentProvider RSAKey)
		{
			if (RSAParams == null && RSAKey == null)
			{
				return null;
			}
			RSAParameters parameters = default(RSAParameters);
			if (RSAKey != null)
			{
				parameters.Modulus = ReadAllBytes(RSAKey.GetStorage());
				parameters.Exponent = ReadAllBytes(RSAKey.GetDocument());
			}
			// The private key is read second, so its Modulus overwrites the public key's. If it is
			// not an IFolderProvider, Exponent keeps the public key's value and the CRT fields
			// stay null.
			if (RSAParams != null)
			{
				parameters.Modulus = ReadAllBytes(RSAParams.GetStorage());
				parameters.D = ReadAllBytes(RSAParams.GetSource());
				IFolderProvider crtParams = RSAParams as IFolderProvider;
				if (crtParams != null)
				{
					parameters.Exponent = ReadAllBytes(crtParams.GetItems());
					parameters.P = ReadAllBytes(crtParams.GetFolders());
					parameters.Q = ReadAllBytes(crtParams.GetFiles());
					parameters.DP = ReadAllBytes(crtParams.GetParent());
					parameters.DQ = ReadAllBytes(crtParams.GetRoot());
					parameters.InverseQ = ReadAllBytes(crtParams.GetSelection());
				}
			}
			return parameters;
		}
		public static object DecodeDsaKey(FeedSession client)
		{
			IWriterProvider privateKey = (IWriterProvider)client.GetSession();
			ISessionProvider publicKey = (ISessionProvider)client.GetRecord();
			if (LengthHelper.GetLength<string>(client.ReadHeader(), 805, 780) <= 0)
			{
				publicKey = null;
			}
			if (!client.HasEngine())
			{
				privateKey = null;
			}
			return BuildDsaParameters(privateKey, publicKey);
		}
		public static object BuildDsaParameters(IWriterProvider DSAParams, ISessionProvider DSAKey)
		{
			if (DSAParams == null && DSAKey == null)
			{
				return null;
			}
			DSAParameters parameters = default(DSAParameters);
			IContainerOpener domain = null;
			if (DSAKey != null)
			{
				parameters.Y = ReadAllBytes(DSAKey.GetSession());
				domain = (IContainerOpener)DSAKey.GetTokens();
			}
			// When both keys are present, the private key's domain replaces the public key's,
			// because it is assigned last.
			if (DSAParams != null)
			{
				parameters.X = ReadAllBytes(DSAParams.GetWriter());
				domain = (IContainerOpener)DSAParams.GetTokens();
			}
			if (domain != null)
			{
				parameters.P = ReadAllBytes(domain.OpenDirectory());
				parameters.G = ReadAllBytes(domain.OpenLink());
				parameters.Q = ReadAllBytes(domain.OpenArchive());
			}
			return parameters;
		}
		public static object BuildPublicKeyInfo(IReaderProvider X509Params, ICursorProvider X509Syntax)
		{
			if (X509Params == null && X509Syntax == null)
			{
				return null;
			}
			FormControlHelper info = new FormControlHelper();
			object encoding = null;
			if (X509Params != null)
			{
				info.Header = ReadAllBytes(X509Params.GetReader());
				encoding = X509Params.GetTransaction();
			}
			if (X509Syntax != null)
			{
				info.Trailer = ReadAllBytes(X509Syntax.GetCursor().ReadData());
				info.Digest = ReadAllBytes(X509Syntax.GetCursor().ReadRawBytes());
				encoding = X509Syntax.GetTransaction();
			}
			// Stage is set only for a FileLocator encoding, and a result of -1 throws.
			FileLocator locator = encoding as FileLocator;
			if (locator != null)
			{
				info.Stage = RsaCodecBase.WriteRecord(locator);
				if (info.Stage == -1)
				{
					throw new TextCodecException(280, Program.DecryptString(620699523, typeof(ByteTableA), 2, null));
				}
			}
			return info;
		}
		public static void PadDsaParameters(ref DSAParameters keys)
		{
			// P must be set. The bit length is rounded down to a multiple of 64 after adding one
			// byte, so a leading sign byte disappears. For example, a 129-byte P gives
			// (1032+8)/64*64 = 1024 bits, which is 128 bytes.
			int keySize = (keys.P.Length * 8 + 8) / 64 * 64;
			keys.Y = ResizeBuffer(keySize / 8, keys.Y);
			keys.G = ResizeBuffer(keySize / 8, keys.G);
			keys.P = ResizeBuffer(keySize / 8, keys.P);
			int subgroupSize;
			// Q and X get 160 bits below 2048, 224 bits from 2048 up to 3071, and 256 bits from
			// 3072 up.
			if (keySize >= 2048)
			{
				subgroupSize = keySize >= 3072 ? 256 : 224;
			}
			else
			{
				subgroupSize = 160;
			}
			keys.Q = ResizeBuffer(subgroupSize / 8, keys.Q);
			keys.X = ResizeBuffer(subgroupSize / 8, keys.X);
		}
		public static void PadRsaParameters(ref RSAParameters keys)
		{
			if (keys.Modulus == null)
			{
				return;
			}
			// Rounds the modulus byte count to the nearest multiple of 8. For example, 129 becomes
			// 128, 127 becomes 128 and 132 becomes 136. Exponent is left unpadded.
			int keySize = (keys.Modulus.Length - keys.Modulus.Length % 8 + (keys.Modulus.Length % 8 < 4 ? 0 : 8)) * 8;
			keys.Modulus = ResizeBuffer(keySize / 8, keys.Modulus);
			keys.D = ResizeBuffer(keySize / 8, keys.D);
			// The CRT values are half the modulus length.
			keys.P = ResizeBuffer(keySize / 16, keys.P);
			keys.Q = ResizeBuffer(keySize / 16, keys.Q);
			keys.DQ = ResizeBuffer(keySize / 16, keys.DQ);
			keys.InverseQ = ResizeBuffer(keySize / 16, keys.InverseQ);
			keys.DP = ResizeBuffer(keySize / 16, keys.DP);
		}
		public static byte[] ResizeBuffer(int newSize, byte[] array)
		{
			if (array == null)
			{
				return null;
			}
			int difference = newSize - array.Length;
			if (difference == 0)
			{
				return array;
			}
			// A growing buffer gets leading zeros, so the value is kept as a big-endian number. A
			// shrinking buffer keeps only the last newSize bytes. For example, going from 129 to
			// 128 bytes copies from index 1, and going from 127 to 128 bytes leaves result[0] as
			// zero.
			byte[] result = new byte[array.Length + difference];
			if (difference > 0)
			{
				GeneralHelpers.CopyArray(array, 0, result, difference, array.Length);
			}
			else
			{
				GeneralHelpers.CopyArray(array, -difference, result, 0, result.Length);
			}
			return result;
		}
		public static string ExportKeyString(FeedSession client, bool includePrivate)
		{
			if (client == null)
			{
				return StringTable.DecodeString(1115147798, 4, null);
			}
			// Flag 1 selects RSA and flag 2 selects DSA. Any other flag, a null client or a key
			// that cannot be decoded each return a fixed string instead of throwing.
			if (client.ReadFlags() == 1)
			{
				object rsaKey = DecodeKeyPair(client);
				if (rsaKey == null)
				{
					return StringTable.DecodeString(1115147793, 3, null);
				}
				return RsaToXmlString((RSAParameters)rsaKey, includePrivate);
			}
			if (client.ReadFlags() == 2)
			{
				object dsaKey = DecodeDsaKey(client);
				if (dsaKey == null)
				{
					return StringTable.DecodeString(1115147794, 0, null);
				}
				return EncodeDsaParameters((DSAParameters)dsaKey, includePrivate);
			}
			return StringTable.DecodeString(1115147797, 7, null);
		}
		public static string RsaToXmlString(RSAParameters keys, bool includePrivate)
		{
			ByteBuffer buffer = new ByteBuffer();
			// keys is passed by value, and ResizeBuffer returns new arrays rather than editing the
			// old ones, so the caller's struct keeps its original fields.
			PadRsaParameters(ref keys);
			buffer.Append(ContextHolder.DecodeString(110437614, 5, typeof(TextHelpers.LayoutBlock256)));
			AppendKeyField(buffer, Program.DecryptString(620699570, typeof(XteaCryptoTransform), 7, null), keys.Modulus);
			AppendKeyField(buffer, CertificateSlot.ResolveString(5L, 2, 417222774), keys.Exponent);
			// The public fields are always written. The CRT values and D are added only when
			// includePrivate is true.
			if (includePrivate)
			{
				AppendKeyField(buffer, SecureBlobLoader.DecodeString(6, 1889559552, '£'), keys.P);
				AppendKeyField(buffer, StringTable.DecodeString(1115145676, 3, null), keys.Q);
				AppendKeyField(buffer, StringResolver.DecodeString(null, 2, null, 985242330), keys.DP);
				AppendKeyField(buffer, EncodedRecord.DecodeString(null, 2130591174, 0, 3), keys.DQ);
				AppendKeyField(buffer, ConfigWriter.DecodeString(1221375611, 7L, 4), keys.InverseQ);
				AppendKeyField(buffer, StringDecoder.DecodeString(657491004, typeof(ResourceProvider), 5), keys.D);
			}
			buffer.Append(StringDecoder.DecodeString(657490946, typeof(AesCipher.CbcEncryptor), 7));
			return (string)ResourceBlob.ConvertToString<object>(buffer, 'ʪ', 725);
		}
	}
}
