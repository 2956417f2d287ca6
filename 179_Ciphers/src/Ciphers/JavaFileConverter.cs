/*
 * Loads entries from raw bytes or from a file, then answers lookups against them. AppendData
 * optionally reads the whole file, strips a framing header and footer when present, and hands the
 * body to ParseEntries. ParseEntries decodes it and appends one OutputHelper per child of the
 * decoded ResponseBuilder to the inherited Entries list. Lookup scans Entries to pick one, fills a
 * ConfigStore from it, and sets the inherited Realm and Token, so AppendData must run before
 * Lookup can succeed.
 */
namespace Ciphers
{
	using System;
	using System.Collections;
	using MelmeTro.core.j2cs;
	using nsoftware.Sys.Internal.Public;

	internal sealed class JavaFileConverter : CertificateStoreBase, IRecordStore
	{
		protected internal JavaFileConverter()
		{
		}

		public override void AppendData(int kind, byte[] data, string source)
		{
			JavaFile file = null;
			// Only kind 11 treats data as a trimmed path; the file contents then replace data, and
			// any read failure is rethrown as error 305.
			if (kind == 11)
			{
				file = new JavaFile(ByteConverter.DecodeTrimmed(data));
				if (!file.Exists())
					throw new TextCodecException(303, ConfigWriter.ConcatThree<string, string, string>(StringDecoder.DecodeString(657491400, typeof(StreamProcessor), 3), file.GetName(), ContextHolder.DecodeString(110437434, 3, typeof(ExpandedKeyEncryptor)), 736, 'ʛ'));
				var buffer = new ByteBuffer2();
				// The file is read in 64 KiB chunks until Read returns zero or less, so files of
				// any size are collected into the buffer.
				byte[] chunk = new byte[65536];
				int read = 0;
				try
				{
					var stream = new FileReadStream(file);
					while ((read = stream.Read(chunk)) > 0)
					{
						buffer.AppendRange(chunk, 0, read);
					}
					stream.Close();
				}
				catch (Exception)
				{
					throw new TextCodecException(305, ConfigWriter.ConcatThree<string, string, string>(StringDecoder.DecodeString(657491925, typeof(ByteWordConverter), 5), file.GetName(), ContextHolder.DecodeString(110437434, 3, typeof(ConfigKeyType)), 83, '('));
				}
				data = buffer.ToArray();
			}

			byte[] header = ByteConverter.EncodeAuto(CertificateSlot.ResolveString(15L, 4, 417223563));
			byte[] footer = ByteConverter.EncodeAuto(StringTable2.DecodeString(1617508068, typeof(EncodingResolver), 5));
			// Unframed data goes to ParseEntries unchanged. For framed data, with a 5-byte header,
			// CR LF at 5 and 6 and the footer at 12 preceded by CR LF, start becomes 7, end moves
			// from 11 to 9, and a 3-byte body is kept.
			if (ByteBuffer2.RegionEquals(header, 0, data, 0, header.Length))
			{
				int start = header.Length;
				while (start < data.Length && (data[start] == 13 || data[start] == 10))
					start++;
				// The last footer occurrence is used, so earlier footer-like bytes stay in the
				// body; a missing footer raises error 0.
				int end = ByteBuffer2.LastIndexOf(data, footer);
				if (end < 0)
					throw new TextCodecException(0, StringTable.DecodeString(1115145207, 0, source));
				end--;
				while (end >= 0 && (data[end] == 13 || data[end] == 10))
					end--;
				data = ByteConverter.NormalizeUtf8(ByteConverter.Slice(data, start, end - start + 1));
			}
			ParseEntries(data);
		}

		private void ParseEntries(byte[] data)
		{
			var compressor = new Compressor();
			compressor.Decode(data);
			// Any payload other than a ResponseBuilder raises error 271 before Entries is touched.
			if (!(compressor.Window.Payload is ResponseBuilder))
				throw new TextCodecException(271, ConfigWriter.DecodeString(1221373957, 5L, 1));
			var response = (ResponseBuilder)compressor.Window.Payload;
			for (int index = 0; index < response.Cipher.GetChildCount(); index++)
			{
				var entry = new OutputHelper();
				entry.Content = (PageWriter)response.Cipher.GetChild(index);
				entry.Name = CertificateStoreBase.ႤႣ(entry.Content);
				Compressor.AppendToList<ArrayList, object>(Entries, entry, '{', 12);
			}
		}

		public override ConfigStore Lookup(string name, byte[] hash)
		{
			OutputHelper match = null;
			// Later exact matches replace earlier ones, partial matches count only while nothing
			// has matched yet, and a hash match wins and ends the scan.
			for (int index = 0; index < Entries.Size(); index++)
			{
				var entry = (OutputHelper)Entries.Get(index);
				string label = CertificateStoreBase.ႤႣ(entry.Content);
				// When name equals this fixed string, every entry is assigned, so the last entry
				// wins unless a hash match stops the loop first.
				if (PrimeSieve.StringEquals<string, string>(name, CertificateSlot.ResolveString(1L, 2, 417224040), 613, 'ɯ'))
				{
					match = entry;
				}
				else if (ByteConverter.EqualsOrdinal(label, name)
					|| ByteConverter.EqualsOrdinal(AsymmetricKeyExporter.SplitCsvLine(label), AsymmetricKeyExporter.SplitCsvLine(name)))
				{
					match = entry;
				}
				else if (match == null
					&& (XteaCryptoTransform.IndexOfText<string, string>(CipherHelpers.NormalizeName<string>(label, 569, 534), CipherHelpers.NormalizeName<string>(name, 296, 263), 295, 'Ľ') > -1
					|| XteaCryptoTransform.IndexOfText<string, string>(CipherHelpers.NormalizeName<string>(AsymmetricKeyExporter.SplitCsvLine(label), 330, 357), AsymmetricKeyExporter.SplitCsvLine(CipherHelpers.NormalizeName<string>(name, 986, 1013)), 719, '˕') > -1))
				{
					match = entry;
				}
				if (ByteConverter.BytesEqual(hash, ႨႣ(entry.Content)))
				{
					match = entry;
					break;
				}
			}

			var store = new ConfigStore();
			// With no match, error 272 is thrown and Realm and Token keep their previous values.
			if (match == null)
				throw new TextCodecException(272, StringTable.DecodeString(1115145144, 0, name));
			Realm = CertificateStoreBase.ႤႣ(match.Content);
			byte[] digest = ႨႣ(match.Content);
			store.SetPayload(digest);
			store.SetAlias(GetDateString(match.Content));
			store.SetTitle(GetRealmString(match.Content));
			store.SetVector(GetJavaVector(match.Content));
			store.SetDescription(DataBlob(match.Content));
			store.SetContent(match.Name);
			store.SetFooter(ႨႳ(match.Content));
			store.SetIndex(GetIntValue(match.Content));
			store.SetName(GetHexString(match.Content));
			store.SetHeader(GetCodeName(match.Content));
			store.SetCode(Realm);
			store.SetNote(AsymmetricKeyExporter.ComputeHashString(StringTable.DecodeString(1115148168, 0, name), digest));
			store.SetSuffix(AsymmetricKeyExporter.ComputeHashString(StringTable2.DecodeString(1617502830, typeof(Sha384Hash), 4), digest));
			store.SetPrefix(AsymmetricKeyExporter.ComputeHashString(StringTable2.DecodeString(1617502822, typeof(TimeStampChecker), 3), digest));
			store.SetPageText(GetLabel(match.Content));
			store.SetTag(match.Tag);
			// Token is taken back from the store, so it equals the digest that was just set as
			// payload.
			Token = store.GetPayload();
			return store;
		}

		[System.Security.SecuritySafeCritical]
		static JavaFileConverter()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static bool ConvertSystemTime(ref SYSTEMTIME systemTime, ref MYFILETIME fileTime, char check, short mask)
		{
			bool result = false;
			// The conversion runs only when check XOR mask equals 58, for example check 65 with
			// mask 123; otherwise false is returned.
			if (((check ^ mask) - 58) == 0)
				result = RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
			return result;
		}

		internal sealed class KeyBlock
		{
			internal byte[] Salt;
			internal byte[] Iv;
			internal KeyBlock()
			{
			}
		}

		internal sealed class RandomKeyHolder
		{
			internal System.Security.Cryptography.RandomNumberGenerator Rng;
			internal byte[] Nonce;
			internal RandomKeyHolder()
			{
			}
		}
	}
}
