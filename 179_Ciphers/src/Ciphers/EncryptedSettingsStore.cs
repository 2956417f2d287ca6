/*
 * Reads a container file whose path is decoded from the bytes given to AppendData, walks its
 * nested structure, and collects certificate bags into the inherited Entries list and
 * still-encrypted key bags into keyList. Encrypted sections and keys are decrypted through
 * DecryptWithFallback, which runs DecryptData with the Bundle9 value and, for two particular
 * values, retries once with a counterpart value. Name lookups (Exists, ReadText, Resolve,
 * OpenStream) all go through FindKey. Each key decryption overwrites the shared keyFormat field,
 * which Resolve reads right after calling DecryptKey. Lookups before AppendData find nothing,
 * since only AppendData fills both lists.
 */
using System;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class EncryptedSettingsStore : CertificateStoreBase
	{
		/// <summary>
		/// Starts as a decoded default and is then overwritten with the format identifier of
		/// whichever key was decrypted last, by DecryptKey, GetCount or OpenStream.
		/// </summary>
		private string keyFormat;

		/// <summary>
		/// Key entries in file order, kept encrypted until a lookup needs them; FindKey searches
		/// its vector linearly.
		/// </summary>
		private CipherBase.ParameterHolder keyList;

		[System.Security.SecuritySafeCritical]
		static EncryptedSettingsStore()
		{
			// Runs once per type, before any instance is created.
			ResourceProvider.RegisterResourceResolver();
		}

		protected internal EncryptedSettingsStore()
		{
			this.keyList = new CipherBase.ParameterHolder();
			this.keyFormat = StringTable.DecodeString(1115147792, 2, null);
			this.keyList.vector = new JavaVector();
		}

		/// <summary>
		/// MessageType, Challenge and Bundle9 are stored before the file is read, so they survive
		/// even when the read yields nothing; SaveRecord and the decryption methods depend on them.
		/// </summary>
		public override void AppendData(int b, byte[] c, string e)
		{
			Bundle9 = e;
			Challenge = ByteConverter.Duplicate(c);
			MessageType = b;

			byte[] data = AsymmetricKeyExporter.ReadFileBytes(ByteConverter.DecodeTrimmed(c)) as byte[];
			// Null or empty file content returns silently with both lists left empty.
			if (data == null || data.Length == 0)
			{
				return;
			}
			c = data;
			if (!ByteConverter.IsAscii(c))
			{
				// Non-ASCII content passes through WriteInt32(1, c) before parsing; ASCII content
				// is parsed as read.
				c = ByteConverter.WriteInt32(1, c);
			}
			try
			{
				this.ParseContainer(c);
			}
			catch (TextCodecException ex)
			{
				// Parse failures are rethrown with a message built from the type code b, keeping
				// the original as the inner exception.
				throw new TextCodecException(ex, EncodedRecord.DecodeString(null, 2130591302, 7, b));
			}
		}

		/// <summary>
		/// Decodes the outer structure; if its window value is not an OutputFilter, nothing is
		/// collected. Each child is either parsed directly as bags or first decrypted with its own
		/// algorithm identifier and parameters; children of any other type are skipped.
		/// </summary>
		private void ParseContainer(byte[] b)
		{
			DataPipe container = new DataPipe();
			container.Decode(b);
			OidEncoder safes = new OidEncoder();
			if (!(container.chunkWriter.Window.Value is OutputFilter))
			{
				return;
			}
			safes.Decode(((FrameReader)(OutputFilter)container.chunkWriter.Window.Value).Payload);
			for (int h = 0; h < safes.GetChildCount(); h++)
			{
				Compressor info = (Compressor)safes.GetChild(h);
				if (info.Window.Value is OutputFilter)
				{
					this.ParseBags(((FrameReader)(OutputFilter)info.Window.Value).Payload);
				}
				else if (info.Window.Value is StreamCipher)
				{
					StreamCipher encrypted = (StreamCipher)info.Window.Value;
					string algorithm = encrypted.Auxiliary.Algorithm.Output.Value;
					FrameReader parameters = (FrameReader)encrypted.Auxiliary.Algorithm.Inner;
					byte[] decrypted = this.DecryptWithFallback(((FrameReader)encrypted.Auxiliary.EncryptedContent).Payload, algorithm, parameters);
					this.ParseBags(decrypted);
				}
			}
		}

		/// <summary>
		/// Certificate bags whose Helper value matches a decoded identifier become OutputHelper
		/// entries; key bags are stored still encrypted as ListItemHelper entries. Any other bag
		/// type is ignored. A key's Header is what FindKey matches, and a certificate's Name is
		/// checked against it in ApplyChanges.
		/// </summary>
		private void ParseBags(byte[] b)
		{
			BitStringWriter bags = new BitStringWriter();
			bags.Decode(b);
			for (int e = 0; e < bags.GetChildCount(); e++)
			{
				SequenceReader bag = (SequenceReader)bags.GetChild(e);
				if (bag.nodes.Value is ResponseProcessor)
				{
					ResponseProcessor certBag = (ResponseProcessor)bag.nodes.Value;
					if (((Buffer)certBag.Helper).Value == ContextHolder.DecodeString(110437784, 3, typeof(BitStringWriter)))
					{
						PageWriter certificate = new PageWriter();
						certificate.Decode(((StringChecker)certBag.Buffer.Value).Payload);
						OutputHelper entry = new OutputHelper();
						entry.Name = this.GetAttribute(bag.bits.Items, ContextHolder.DecodeString(110437420, 0, typeof(JavaVector)));
						entry.Tag = this.GetAttribute(bag.bits.Items, StringTable2.DecodeString(1617505053, typeof(ResourceKeys), 7));
						entry.Content = certificate;
						Entries.Add(entry);
					}
				}
				else if (bag.nodes.Value is EncodingResolver)
				{
					ListItemHelper key = new ListItemHelper();
					key.Header = this.GetAttribute(bag.bits.Items, ContextHolder.DecodeString(110437412, 8, typeof(ResourceReader)));
					key.Tag = this.GetAttribute(bag.bits.Items, StringTable2.DecodeString(1617505048, typeof(KeyedBlockEncryptor), 2));
					key.Parent = (EncodingResolver)bag.nodes.Value;
					this.keyList.vector.Add(key);
				}
			}
		}

		/// <summary>
		/// Returns the first attribute named c whose value fits one of two special cases: a
		/// particular name with Channel 4 gives an integer as decimal text, another with Channel 30
		/// gives decoded text. A matching name with any other channel is skipped, and the scan ends
		/// with a decoded default.
		/// </summary>
		private string GetAttribute(JavaVector b, string c)
		{
			for (int e = 0; e < b.Size(); e++)
			{
				ExtendedProcessor attribute = (ExtendedProcessor)b.Get(e);
				if (attribute.Reader.Value != c)
				{
					continue;
				}
				FrameReader value = (FrameReader)attribute.Source.GetChild(0);
				byte[] data = value.Payload;
				if (c == ContextHolder.DecodeString(110437418, 6, typeof(BundleReader)) && value.Channel == 4)
				{
					return ByteConverter.ReadIntAt(data, 0, data.Length).ToString();
				}
				if (c == StringTable2.DecodeString(1617505051, typeof(CbcEncryptor), 1) && value.Channel == 30)
				{
					string text = ByteConverter.DecodeText(data, StringTable.DecodeString(1115145525, 4, c));
					// Trailing NUL characters are trimmed one at a time, so "ab\0\0" becomes "ab".
					while (text.Length > 0 && text[text.Length - 1] == '\0')
					{
						text = MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, text.Length - 1);
					}
					return text;
				}
			}
			return StringTable.DecodeString(1115147797, 7, c);
		}

		/// <summary>
		/// A subject match (or b equal to the decoded constant) records the entry but keeps
		/// scanning, so the last such entry wins; an exact match of c against the encoded
		/// certificate stops at once and takes precedence. With A matching by subject and B by
		/// bytes, B is returned.
		/// </summary>
		public override string EncodeToken(string b, byte[] c)
		{
			OutputHelper found = null;
			for (int h = 0; h < Entries.Size(); h++)
			{
				OutputHelper entry = (OutputHelper)Entries.Get(h);
				if (b == CertificateSlot.ResolveString(7L, 1, 417224043) || GetSubject(entry.Content).IndexOf(b) > -1)
				{
					found = entry;
				}
				if (ByteConverter.BytesEqual(c, this.GetEncoded(entry.Content)))
				{
					found = entry;
					break;
				}
			}
			if (found == null)
			{
				return null;
			}
			return Bundle7(found.Content) as string;
		}

		/// <summary>
		/// The first DecryptData call always runs and its exceptions propagate. A retry happens
		/// only when Bundle9 equals one of two decoded values and the first result is not
		/// well-formed; the retry result replaces it only if well-formed, otherwise the first
		/// result is returned.
		/// </summary>
		private byte[] DecryptWithFallback(byte[] b, string c, FrameReader e)
		{
			byte[] result = this.DecryptData(b, c, e);
			if (Bundle9 != StringTable.DecodeString(1115147796, 6, c) && Bundle9 != StringResolver.DecodeString(null, 1, null, 985241644))
			{
				return result;
			}
			if (BerStream.IsWellFormed(result))
			{
				return result;
			}

			string password = Bundle9;
			try
			{
				// Each of the two values swaps to its own counterpart for the retry.
				Bundle9 = (Bundle9 == StringTable.DecodeString(1115147796, 6, null)) ? StringResolver.DecodeString(null, 2, null, 985241647) : StringTable.DecodeString(1115147799, 5, null);
				byte[] retry = this.DecryptData(b, c, e);
				if (BerStream.IsWellFormed(retry))
				{
					result = retry;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Restored in finally so later decryptions see the caller's value even when the
				// retry throws; retry exceptions are swallowed.
				Bundle9 = password;
			}
			return result;
		}

		/// <summary>
		/// h is the key length in bits chosen by algorithm identifier; an unrecognised identifier
		/// leaves it 0, giving an empty key. For example 192 gives a 24-byte key and 40 gives 5
		/// bytes.
		/// </summary>
		private byte[] DecryptData(byte[] b, string c, FrameReader e)
		{
			int h = 0;
			if (c == ContextHolder.DecodeString(110437475, 6, typeof(UserImpersonator)))
			{
				h = 128;
			}
			else if (c == StringTable2.DecodeString(1617507486, typeof(RsaKeyHolder), 2))
			{
				h = 40;
			}
			else if (c == StringTable.DecodeString(1115145649, 3, c))
			{
				h = 192;
			}
			else if (c == ContextHolder.DecodeString(110437454, 1, typeof(ZalroRex.ServerOptionsForm)))
			{
				h = 128;
			}
			else if (c == ContextHolder.DecodeString(110437815, 6, typeof(CertificateSlot)))
			{
				h = 128;
			}
			else if (c == ConfigWriter.DecodeString(1221375503, 11L, 5))
			{
				h = 40;
			}

			ChecksumProcessor pbeParameters = new ChecksumProcessor();
			// The encoded parameters supply the salt and iteration count for both derivations
			// below.
			pbeParameters.Decode(e.GetBytes());
			KeyDeriver deriver = new KeyDeriver();
			deriver.SetSalt(pbeParameters.Hasher.Payload);
			deriver.SetPassword(StringTable2.DecodeString(1617502830, typeof(CfbDecryptor), 4));
			deriver.SetSaltText(Bundle9);
			try
			{
				byte[] key = deriver.DeriveKeyBlock(pbeParameters.Sink.Iterations, h / 8);
				// The IV is always 8 bytes, derived with the same iteration count as the key.
				byte[] iv = deriver.DeriveKeyBlockFromSalt(pbeParameters.Sink.Iterations, 8);

				if (c == ContextHolder.DecodeString(110437473, 4, typeof(Rc4Generator)) || c == StringTable2.DecodeString(1617507481, typeof(CipherKeys), 5))
				{
					// These two identifiers use StringHelpers.Fail with the key alone; the derived
					// IV is not used.
					return StringHelpers.Fail(b, key);
				}

				SymmetricAlgorithm algorithm;
				if (c == StringTable.DecodeString(1115145650, 0, null) || c == ContextHolder.DecodeString(110437451, 4, typeof(ZalroRex.ServerOptionsForm.UIResource)))
				{
					// Both branches use CBC with PKCS7 padding; this one builds its decryptor
					// through CreateTransform, the next calls CreateDecryptor directly.
					algorithm = CryptoHelper2.CreateSymmetricAlgorithm(CertificateSlot.ResolveString(4L, 1, 417225764));
					CryptoHelper2.SetPaddingMode(algorithm, PaddingMode.PKCS7);
					CryptoHelper2.SetCipherMode(algorithm, CipherMode.CBC);
					ICryptoTransform transform = (ICryptoTransform)TextCodecException.CreateTransform<SymmetricAlgorithm>(algorithm, key, iv, 1019, 958);
					return transform.TransformFinalBlock(b, 0, b.Length);
				}

				if (c == ContextHolder.DecodeString(110437809, 0, typeof(PacketCodecC)) || c == ConfigWriter.DecodeString(1221375502, 1L, 4))
				{
					algorithm = CryptoHelper2.CreateSymmetricAlgorithm(CertificateSlot.ResolveString(4L, 2, 417225959));
					CryptoHelper2.SetPaddingMode(algorithm, PaddingMode.PKCS7);
					CryptoHelper2.SetCipherMode(algorithm, CipherMode.CBC);
					// Despite its name, SetFeedbackSize sets the key size, to the key's bit count h.
					CryptoHelper2.SetFeedbackSize(algorithm, h);
					ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
					return transform.TransformFinalBlock(b, 0, b.Length);
				}

				// Unmatched identifiers return an empty buffer instead of throwing;
				// DecryptWithFallback then applies its well-formed check to it.
				return SettingNode.EmptyBuffer;
			}
			catch (Exception ex)
			{
				// Any failure in derivation or transformation is wrapped with code 271.
				throw new TextCodecException(ex, 271, CertificateSlot.ResolveString(2L, 1, 417222901));
			}
		}

		public override void Remove(string b)
		{
			// Removal is not supported; every call throws with code 702.
			throw new TextCodecException(702, StringDecoder.DecodeString(657491177, typeof(ISourceProvider), 3));
		}

		/// <summary>
		/// Exact string match on Header; with duplicate headers the first entry wins, and no match
		/// returns null.
		/// </summary>
		private ListItemHelper FindKey(string b)
		{
			for (int c = 0; c < this.keyList.vector.Size(); c++)
			{
				ListItemHelper key = (ListItemHelper)this.keyList.vector.Get(c);
				if (key.Header == b)
				{
					return key;
				}
			}
			return null;
		}

		/// <summary>
		/// Throws code 289 when no key has Header b. DecryptKey sets keyFormat, which selects one
		/// of two charset decodings; any other format returns a decoded default. Every exception
		/// inside is rethrown as code 289.
		/// </summary>
		public override string Resolve(string b, string c)
		{
			ListItemHelper key = this.FindKey(b);
			if (key == null)
			{
				throw new TextCodecException(289, StringTable.DecodeString(1115145181, 8, c));
			}

			string result;
			try
			{
				byte[] data = this.DecryptKey(key.Parent);
				if (keyFormat == SecureBlobLoader.DecodeString(8, 1889559558, 'Z'))
				{
					result = ByteConverter.DecodeUtf8(ByteConverter.DecodeWithCharset(data, EncodedRecord.DecodeString(null, 2130583971, 8, 2)));
				}
				else if (keyFormat == ConfigWriter.DecodeString(1221375510, 10L, 8))
				{
					result = ByteConverter.DecodeUtf8(ByteConverter.DecodeWithCharset(data, StringDecoder.DecodeString(657491906, typeof(LegacyCipherAlgorithm), 4)));
				}
				else
				{
					result = StringTable.DecodeString(1115147799, 5, c);
				}
			}
			catch (Exception)
			{
				throw new TextCodecException(289, StringTable.DecodeString(1115145173, 0, null));
			}
			return result;
		}

		/// <summary>
		/// Null input returns null. For the first format, a fresh version-0 structure is built
		/// holding only the format identifier and a copy of the private key bytes, dropping all
		/// other fields, and its encoding is returned; the second format returns the decrypted
		/// bytes as a copy; any other format returns null.
		/// </summary>
		private byte[] DecryptKey(EncodingResolver b)
		{
			if (b == null)
			{
				return null;
			}
			string algorithm = b.Algorithm.Output.Value;
			FrameReader parameters = (FrameReader)b.Algorithm.Inner;
			byte[] decrypted = this.DecryptWithFallback(b.EncryptedData.Payload, algorithm, parameters);

			BlockProcessor keyInfo = new BlockProcessor();
			keyInfo.Decode(decrypted);
			keyFormat = ((BufferedCodec)keyInfo.Tokens).Output.Value;

			if (keyFormat == SecureBlobLoader.DecodeString(6, 1889559560, '\n'))
			{
				byte[] privateKey = ByteConverter.Duplicate(keyInfo.Writer.Payload);
				keyInfo = new BlockProcessor();
				keyInfo.Lookup2.Version = 0;
				((BufferedCodec)keyInfo.Tokens).Output.Value = keyFormat;
				keyInfo.Writer.Payload = privateKey;
				return ByteConverter.Duplicate(keyInfo.GetBytes());
			}
			if (keyFormat == ConfigWriter.DecodeString(1221375519, 10L, 1))
			{
				return ByteConverter.Duplicate(decrypted);
			}
			return null;
		}

		public override bool Exists(string b)
		{
			return this.FindKey(b) != null;
		}

		/// <summary>
		/// Missing names return a decoded default rather than throwing.
		/// </summary>
		public override string ReadText(string b)
		{
			ListItemHelper key = this.FindKey(b);
			if (key == null)
			{
				return StringTable.DecodeString(1115147798, 4, null);
			}
			return key.Tag;
		}

		/// <summary>
		/// Only the first key is decrypted and examined: -1 when there are no keys or its format is
		/// unrecognised, 1 or 2 for the two known formats. It also overwrites keyFormat.
		/// </summary>
		public override int GetCount()
		{
			if (this.keyList.vector.Size() <= 0)
			{
				return -1;
			}

			EncodingResolver key = ((ListItemHelper)this.keyList.vector.Get(0)).Parent;
			string algorithm = key.Algorithm.Output.Value;
			FrameReader parameters = (FrameReader)key.Algorithm.Inner;
			byte[] decrypted = this.DecryptWithFallback(key.EncryptedData.Payload, algorithm, parameters);

			BlockProcessor keyInfo = new BlockProcessor();
			keyInfo.Decode(decrypted);
			keyFormat = ((BufferedCodec)keyInfo.Tokens).Output.Value;

			if (keyFormat == SecureBlobLoader.DecodeString(7, 1889559561, 'â'))
			{
				return 1;
			}
			if (keyFormat == ConfigWriter.DecodeString(1221375512, 0L, 6))
			{
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Throws code 289 when the name is unknown; a key entry with no encrypted key gives a null
		/// result.
		/// </summary>
		public override FeedSource OpenStream(string b, string c)
		{
			ListItemHelper key = this.FindKey(b);
			if (key == null)
			{
				throw new TextCodecException(289, StringTable.DecodeString(1115145175, 2, b));
			}

			IAdapterBase result;
			try
			{
				if (key.Parent == null)
				{
					result = null;
				}
				else
				{
					string algorithm = key.Parent.Algorithm.Output.Value;
					FrameReader parameters = (FrameReader)key.Parent.Algorithm.Inner;
					byte[] decrypted = this.DecryptWithFallback(key.Parent.EncryptedData.Payload, algorithm, parameters);

					BlockProcessor keyInfo = new BlockProcessor();
					keyInfo.Decode(decrypted);
					keyFormat = ((BufferedCodec)keyInfo.Tokens).Output.Value;

					// The first format builds eight big integers from the decoded key fields and
					// converts them through a loader created from a decoded name.
					if (keyFormat == SecureBlobLoader.DecodeString(5, 1889559563, '\u0015'))
					{
						PayloadTransfer rsaKey = new PayloadTransfer();
						rsaKey.Decode(keyInfo.Writer.Payload);
						StreamCryptoAdapter rsaParameters = new StreamCryptoAdapter(
							new BigNumber(1, rsaKey.Body.Payload),
							new BigNumber(1, rsaKey.Footer.Payload),
							new BigNumber(1, rsaKey.Checksum.Payload),
							new BigNumber(1, rsaKey.Trailer.Payload),
							new BigNumber(1, rsaKey.Padding.Payload),
							new BigNumber(1, rsaKey.Digest.Payload),
							new BigNumber(1, rsaKey.Nonce.Payload),
							new BigNumber(1, rsaKey.Signature.Payload));
						ContentLoader loader = ContentLoader.Create(Program.DecryptString(620697667, typeof(DataPipe), 5, null));
						result = loader.Transform(rsaParameters);
					}
					else if (keyFormat == ConfigWriter.DecodeString(1221375514, 5L, 4))
					{
						// The second format combines one value from the key body with three from
						// the parameters carried in the key info's Tokens.
						TrailerEncoder dsaParameters = new TrailerEncoder();
						dsaParameters.Decode(keyInfo.Tokens.Inner.GetBytes());
						ReflectionHelper dsaKey = new ReflectionHelper();
						dsaKey.Decode(keyInfo.Writer.Payload);
						ContextHolder dsaValues = new ContextHolder(
							new BigNumber(1, ((FrameReader)dsaKey).Payload),
							new BigNumber(1, dsaParameters.ChunkState.Payload),
							new BigNumber(1, dsaParameters.TailState.Payload),
							new BigNumber(1, dsaParameters.FooterState.Payload));
						ContentLoader loader = ContentLoader.Create(SecureBlobLoader.DecodeString(7, 1889560198, '>'));
						result = loader.Transform(dsaValues);
					}
					else
					{
						result = null;
					}
				}
			}
			catch (Exception)
			{
				// Any decoding or conversion failure becomes code 289; an unrecognised format
				// returns null instead.
				throw new TextCodecException(289, StringTable.DecodeString(1115145172, 1, c));
			}
			return (FeedSource)result;
		}

		/// <summary>
		/// Each certificate entry is passed on with its encoding decoded as text, its subject, blob
		/// and hex string, and a flag saying whether a key exists whose Header equals the entry's
		/// Name.
		/// </summary>
		public override void ApplyChanges(CertificateStore2 b)
		{
			for (int c = 0; c < Entries.Size(); c++)
			{
				PageWriter certificate = ((OutputHelper)Entries.Get(c)).Content;
				b.AddCertificateWithFlag(
					ByteConverter.DecodeWithCharset(this.GetEncoded(certificate), StringDecoder.DecodeString(657491120, typeof(AesCipher.CbcDecryptor), 2)),
					GetSubject(certificate),
					this.DataBlob(certificate),
					GetHexString(certificate),
					this.Exists(((OutputHelper)Entries.Get(c)).Name));
			}
		}

		/// <summary>
		/// Uses the same matching rules as EncodeToken; a parsed result that is not a FeedRecord
		/// comes back as null.
		/// </summary>
		public override FeedRecord CreateCursor(string b, byte[] c)
		{
			OutputHelper found = null;
			for (int h = 0; h < Entries.Size(); h++)
			{
				OutputHelper entry = (OutputHelper)Entries.Get(h);
				if (b == CertificateSlot.ResolveString(15L, 8, 417224034) || GetSubject(entry.Content).IndexOf(b) > -1)
				{
					found = entry;
				}
				if (ByteConverter.BytesEqual(c, this.GetEncoded(entry.Content)))
				{
					found = entry;
					break;
				}
			}
			if (found == null)
			{
				return null;
			}
			return this.ParseEntry(found.Content) as FeedRecord;
		}

		/// <summary>
		/// The payload is built with the current Bundle9. MessageType 2 treats Challenge as a file
		/// path and writes there; any other type replaces Challenge with the payload bytes.
		/// Failures are wrapped with code 291.
		/// </summary>
		public override void SaveRecord(string b, int c, int e, int h, FeedSession i, ConfigStore p, JavaVector s, string x, int @as, string by)
		{
			try
			{
				byte[] data = (byte[])AsymmetricKeyExporter.BuildKeyPayload(b, c, Bundle9, e, h, i, p, s, @as, by);
				if (MessageType == 2)
				{
					FileWriteStream stream = new FileWriteStream(ByteConverter.DecodeTrimmed(Challenge));
					stream.Write(data);
					stream.Close();
				}
				else
				{
					Challenge = ByteConverter.Duplicate(data);
				}
			}
			catch (Exception ex)
			{
				throw new TextCodecException(291, TextCodecException.FormatMessage(ex));
			}
		}
	}
}
