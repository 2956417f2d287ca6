using System;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed partial class AsymmetricKeyExporter
	{
		public static byte[] DecryptWithPassword(byte[] data, string password, string algorithm)
		{
			if (algorithm == null || MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(algorithm, StringTable.DecodeString(1115145610, 2, algorithm)))
			{
				return data;
			}
			algorithm = CipherHelpers.NormalizeName<string>(algorithm, 632, 599);
			if (!PrimeSieve.StringEquals<string, string>(algorithm, StringDecoder.DecodeString(657491355, typeof(ႣႭႣ), 8), 306, 'ĸ'))
			{
				string text = EncodedRecord.DecodeString(null, 2130591031, 8, 15) + algorithm + Program.DecryptString(620696360, typeof(ChainedTransform), 8, null);
				throw new TextCodecException(271, text);
			}
			IDisposable cipher;
			try
			{
				cipher = CryptoHelper2.CreateSymmetricAlgorithm(CertificateSlot.ResolveString(4L, 4, 417225808));
			}
			catch (Exception ex)
			{
				throw new TextCodecException(271, TextCodecException.FormatMessage(ex));
			}
			CryptoHelper2.SetCipherMode(cipher as SymmetricAlgorithm, CipherMode.CBC);
			CryptoHelper2.SetPaddingMode(cipher as SymmetricAlgorithm, PaddingMode.None);
			try
			{
				byte[] passwordBytes = ByteConverter.EncodeDefault(password);
				byte[] key = new byte[32];
				Digest160Algorithm digest = new Digest160Algorithm();
				byte[] counter = new byte[4];
				ChecksumProcessor2.HashBlock<HashAlgorithm>(digest, counter, 0, 4, key, 0, 365, 'Ĝ');
				DecryptTransform.ComputeFinalBlock<HashAlgorithm>(digest, passwordBytes, 0, passwordBytes.Length, 172, 236);
				ObjectHelpers.CopyArray(CryptoHelper2.GetHashValue(digest), 0, key, 0, 20);
				Sha224Core.InitializeHash<HashAlgorithm>(digest, 'ϴ', 914);
				counter = new byte[4];
				counter[3] = 1;
				ChecksumProcessor2.HashBlock<HashAlgorithm>(digest, counter, 0, 4, key, 20, 265, 'Ÿ');
				DecryptTransform.ComputeFinalBlock<HashAlgorithm>(digest, passwordBytes, 0, passwordBytes.Length, 234, 170);
				ObjectHelpers.CopyArray(CryptoHelper2.GetHashValue(digest), 0, key, 20, 12);
				ICryptoTransform transform = TextCodecException.CreateTransform<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, key, new byte[16], 108, 41) as ICryptoTransform;
				data = transform.TransformFinalBlock(data, 0, data.Length);
			}
			catch (Exception ex2)
			{
				string text = ConfigWriter.ConcatThree<string, string, string>(EncodedRecord.DecodeString(null, 2130591096, 6, 13), TextCodecException.FormatMessage(ex2), ContextHolder.DecodeString(110437433, 0, typeof(ZalroRex.ServerOptionsForm.SettingsHost)), 873, '̒') as string;
				throw new TextCodecException(271, text);
			}
			return data;
		}

		private static BlockProcessor ToRsaKeyNode(RSAParameters parameters)
		{
			PayloadTransfer key = new PayloadTransfer();
			key.Header.Ⴃ = 0;
			key.Body.Payload = PadWithSignByte(parameters.Modulus);
			key.Footer.Payload = PadWithSignByte(parameters.Exponent);
			key.Checksum.Payload = PadWithSignByte(parameters.D);
			key.Trailer.Payload = PadWithSignByte(parameters.P);
			key.Padding.Payload = PadWithSignByte(parameters.Q);
			key.Digest.Payload = PadWithSignByte(parameters.DP);
			key.Nonce.Payload = PadWithSignByte(parameters.DQ);
			key.Signature.Payload = PadWithSignByte(parameters.InverseQ);
			key.Factory.Active = false;
			BlockProcessor node = new BlockProcessor();
			node.Lookup2.Ⴃ = 0;
			((BufferedCodec)node.Tokens).Output.Ⴐ = SecureBlobLoader.DecodeString(7, 1889559561, '\u000C');
			node.Writer.Payload = key.GetBytes();
			node.Flags.Active = true;
			return node;
		}

		private static BlockProcessor ToDsaKeyNode(DSAParameters parameters)
		{
			TrailerEncoder domain = new TrailerEncoder();
			domain.FooterState.Payload = PadWithSignByte(parameters.G);
			domain.ChunkState.Payload = PadWithSignByte(parameters.P);
			domain.TailState.Payload = PadWithSignByte(parameters.Q);
			ReflectionHelper privateKey = new ReflectionHelper();
			((FrameReader)privateKey).Payload = PadWithSignByte(parameters.X);
			BlockProcessor node = new BlockProcessor();
			node.Lookup2.Ⴃ = 0;
			((BufferedCodec)node.Tokens).Output.Ⴐ = ConfigWriter.DecodeString(1221375515, 6L, 5);
			((BufferedCodec)node.Tokens).Inner = domain;
			node.Writer.Payload = privateKey.GetBytes();
			node.Flags.Active = true;
			return node;
		}

		public static byte[] BuildKeyPayload(string name, int number, string password, int startValue, int endValue, FeedSession session, ConfigStore store, JavaVector vector, int keySize, string algorithmName)
		{
			string keyAlgorithm = SecureBlobLoader.DecodeString(7, 1889559561, 'Y');
			if (session != null && PrimeSieve.StringEquals<string, string>(session.ReadUrl(), StringTable.DecodeString(1115145581, 2, password), 770, '̈'))
			{
				keyAlgorithm = ConfigWriter.DecodeString(1221375512, 0L, 6);
			}
			else if (store != null && PrimeSieve.StringEquals<string, string>(store.GetFooter(), StringTable.DecodeString(1115145580, 3, null), 150, '\u009C'))
			{
				keyAlgorithm = ConfigWriter.DecodeString(1221375510, 2L, 8);
			}

			object keyParameters = null;
			BlockProcessor keyNode = null;
			if (PrimeSieve.StringEquals<string, string>(keyAlgorithm, SecureBlobLoader.DecodeString(4, 1889559562, 'm'), 916, 'Ξ'))
			{
				AsymmetricAlgorithm provider = new Pkcs1RsaProvider();
				XteaAlgorithm.ApplyKeySize<AsymmetricAlgorithm>(provider, keySize, 'ˈ', 681);
				RSAParameters rsaParameters = CipherEncryptor.ExportKeyParameters<RSA>((Pkcs1RsaProvider)provider, true, 551, 587);
				keyNode = ToRsaKeyNode(rsaParameters);
				keyParameters = rsaParameters;
			}
			else if (PrimeSieve.StringEquals<string, string>(keyAlgorithm, ConfigWriter.DecodeString(1221375519, 12L, 1), 496, 'Ǻ'))
			{
				AsymmetricAlgorithm provider = new ManagedDsa();
				XteaAlgorithm.ApplyKeySize<AsymmetricAlgorithm>(provider, keySize, 'ȣ', 578);
				DSAParameters dsaParameters = ((ManagedDsa)provider).ExportParameters(true);
				keyNode = ToDsaKeyNode(dsaParameters);
				keyParameters = dsaParameters;
			}

			ChecksumProcessor pbeParameters = new ChecksumProcessor();
			byte[] salt = CryptoHelper2.GenerateRandomBytes(8);
			CryptoHelper2.FillRandomBytes(salt);
			pbeParameters.Hasher.Payload = salt;
			pbeParameters.Sink.Ⴃ = 2000;
			EncodingResolver encryptedKey = new EncodingResolver();
			encryptedKey.Blocks.Output.Ⴐ = StringTable.DecodeString(1115145648, 2, algorithmName);
			encryptedKey.Blocks.Inner = pbeParameters;
			encryptedKey.Sink.Payload = ComputeHash(keyNode.GetBytes(), StringTable.DecodeString(1115145650, 0, algorithmName), pbeParameters.Hasher.Payload, pbeParameters.Sink.Ⴃ, password);

			ExtendedProcessor localKeyAttribute = new ExtendedProcessor();
			localKeyAttribute.Ⴅ.Ⴐ = ContextHolder.DecodeString(110437416, 4, typeof(KeyStreamXor));
			BlockWriter localKeyId = new BlockWriter();
			localKeyId.Payload = ByteConverter.GetBytes32(16777216);
			localKeyAttribute.Ⴀ.AddChild(localKeyId);

			ExtendedProcessor friendlyNameAttribute = new ExtendedProcessor();
			friendlyNameAttribute.Ⴅ.Ⴐ = StringTable2.DecodeString(1617505054, typeof(TokenEnumerator), 4);
			string friendlyName = StringTable.DecodeString(1115147794, 0, null);
			Random random = new Random();
			for (int index = 0; index < 18; index++)
			{
				friendlyName = (string)ChunkEncoder.ConcatToString<object, object>(friendlyName, SymmetricCipherBase.ႨႣ<Random>(random, 0, 9, 1015, 'ϲ'), 'Õ', 168);
			}
			FrameReader friendlyNameValue = new FrameReader();
			friendlyNameValue.SetChannel(30);
			friendlyNameValue.Payload = ByteConverter.EncodeWithName(friendlyName, StringTable.DecodeString(1115145521, 0, null));
			friendlyNameAttribute.Ⴀ.AddChild(friendlyNameValue);

			SequenceReader keyBag = new SequenceReader();
			keyBag.reader.Ⴐ = CertificateSlot.ResolveString(6L, 8, 417222742);
			keyBag.nodes.Ⴀ = encryptedKey;
			keyBag.bits.AddChild(localKeyAttribute);
			keyBag.bits.AddChild(friendlyNameAttribute);
			BitStringWriter keyBags = new BitStringWriter();
			keyBags.AddChild(keyBag);
			OutputFilter keyContent = new OutputFilter();
			((FrameReader)keyContent).Payload = keyBags.GetBytes();
			Compressor keyContentInfo = new Compressor();
			((Buffer)keyContentInfo.Sink).Ⴐ = StringResolver.DecodeString(null, 1, null, 985242355);
			keyContentInfo.Window.Ⴀ = keyContent;

			FrameReader certificate = BuildSignedDocument(keyParameters, name, number, startValue, endValue, session, vector, algorithmName);
			StringChecker certificateBag = new StringChecker();
			certificateBag.Payload = ((AlternateSessionHandler)certificate).GetBytes();
			BitStringWriter safeBags = new BitStringWriter();
			BuildRecord(safeBags, localKeyAttribute, certificateBag);
			if (session != null)
			{
				FeedSession[] chain = (FeedSession[])session.GetChildren();
				for (int index = 0; index < chain.Length; index++)
				{
					StringChecker chainBag = new StringChecker();
					chainBag.Payload = chain[index].ReadRawBytes();
					BuildRecord(safeBags, null, chainBag);
				}
			}

			CryptoHelper2.FillRandomBytes(salt);
			pbeParameters.Hasher.Payload = salt;
			StreamCipher encryptedData = new StreamCipher();
			encryptedData.Primary.Ⴃ = 0;
			((Buffer)encryptedData.Auxiliary.Ⴍ).Ⴐ = StringResolver.DecodeString(null, 0, null, 985242354);
			encryptedData.Auxiliary.ps.Output.Ⴐ = ConfigWriter.DecodeString(1221375500, 6L, 6);
			encryptedData.Auxiliary.ps.Inner = pbeParameters;
			((FrameReader)encryptedData.Auxiliary.pt).Payload = ComputeHash(safeBags.GetBytes(), ConfigWriter.DecodeString(1221375490, 1L, 8), pbeParameters.Hasher.Payload, pbeParameters.Sink.Ⴃ, password);
			Compressor certificateContentInfo = new Compressor();
			((Buffer)certificateContentInfo.Sink).Ⴐ = StringResolver.DecodeString(null, 1, null, 985242346);
			certificateContentInfo.Window.Ⴀ = encryptedData;

			OidEncoder authenticatedSafe = new OidEncoder();
			authenticatedSafe.AddChild(keyContentInfo);
			authenticatedSafe.AddChild(certificateContentInfo);

			DerReader macData = new DerReader();
			macData.writer.qo.Output.Ⴐ = Program.DecryptString(620699629, typeof(LegacyCipherAlgorithm), 8, null);
			macData.writer.qo.Inner.SetActive(false);
			byte[] macSalt = new byte[20];
			CryptoHelper2.FillRandomBytes(macSalt);
			macData.encoder.Payload = macSalt;
			((FrameReader)macData.writer.Ⴈ).Payload = ComputeHash(authenticatedSafe.GetBytes(), macSalt, password);
			macData.context.SetActive(false);

			DataPipe container = new DataPipe();
			container.byteReader.Ⴃ = 3;
			((Buffer)container.chunkWriter.Sink).Ⴐ = StringResolver.DecodeString(null, 2, null, 985242352);
			container.chunkWriter.Window.Ⴀ = new BlockWriter(authenticatedSafe.GetBytes());
			container.mapper = macData;
			return container.GetBytes();
		}
	}
}
