/*
 * Static tables and helpers that turn comma-separated name=value text into record objects and back
 * into text, and that parse date strings. The static constructor fills every table before any
 * method runs: eight bit masks, eight field names, four tokens with a Pattern built from each, and
 * a registry of thirteen name pairs. ParseRecords reads names through FindMissingKey, which maps a
 * registry value back to its key. SerializeRecord maps names forward through LookupValue. This
 * lets a record parsed and then serialized keep the name form used in the text.
 */
using MelmeTro.core;
using MelmeTro.core.j2cs;
using System;
using System.Collections;
using System.Security;

namespace Ciphers
{
	internal sealed partial class AsymmetricKeyExporter
	{
		/// <summary>
		/// Holds 128 down to 1: one single-bit mask per bit of a byte, most significant bit first.
		/// </summary>
		public static int[] Offsets;

		public static string[] FieldNames;

		public static string PrimaryToken;

		public static string SecondaryToken;

		public static string TertiaryToken;

		public static string QuaternaryToken;

		public static Pattern ActiveStore;

		public static Pattern SecondaryCipher;

		public static Pattern TertiaryCipher;

		public static Pattern QuaternaryCipher;

		/// <summary>
		/// Holds thirteen name pairs, all set in the static constructor. LookupValue reads it by
		/// key, and FindMissingKey searches it by value.
		/// </summary>
		protected internal static JavaHashtable TypeRegistry;

		public static int PendingCount;

		[SecuritySafeCritical]
		static AsymmetricKeyExporter()
		{
			ResourceProvider.RegisterResourceResolver();
			Offsets = new int[8]
			{
				128,
				64,
				32,
				16,
				8,
				4,
				2,
				1
			};
			FieldNames = new string[8]
			{
				StringResolver.DecodeString(null, 5, null, 985242017),
				Program.DecryptString(620699381, typeof(IReaderProvider), 5, null),
				StringResolver.DecodeString(null, 1, null, 985241938),
				Program.DecryptString(620699420, typeof(PublicKeyForm), 7, null),
				StringResolver.DecodeString(null, 5, null, 985241927),
				Program.DecryptString(620699434, typeof(SignedPayload2), 3, null),
				StringResolver.DecodeString(null, 1, null, 985241971),
				Program.DecryptString(620699444, typeof(ResourceLocator), 7, null)
			};
			// Strings and integers alternate in this array, and JoinValues combines them into
			// PrimaryToken.
			object[] tokenParts = new object[9]
			{
				EncodedRecord.DecodeString(null, 2130590296, 2, 4),
				2,
				StringTable2.DecodeString(1617504840, typeof(BufferedCodec), 4),
				2,
				ContextHolder.DecodeString(110437529, 8, typeof(SignedPayload2)),
				3,
				StringResolver.DecodeString(null, 7, null, 985241959),
				2,
				StringDecoder.DecodeString(657491061, typeof(CipherAlgorithm), 0)
			};
			PrimaryToken = StringHelpers.JoinValues(tokenParts, '\u029a', 'ˮ');
			SecondaryToken = CertificateSlot.ResolveString(5L, 1, 417224677);
			TertiaryToken = CertificateSlot.ResolveString(4L, 4, 417224630);
			QuaternaryToken = CertificateSlot.ResolveString(1L, 3, 417224266);
			// Each Pattern is built from the token of the same rank, and each gets the same second
			// argument, 6.
			ActiveStore = new Pattern(PrimaryToken, 6);
			SecondaryCipher = new Pattern(SecondaryToken, 6);
			TertiaryCipher = new Pattern(TertiaryToken, 6);
			QuaternaryCipher = new Pattern(QuaternaryToken, 6);
			TypeRegistry = new JavaHashtable();
			PendingCount = 0;
			ObjectHelpers.SetItem(TypeRegistry, StringResolver.DecodeString(null, 6, null, 985241964), Program.DecryptString(620699477, typeof(ControlWrapper), 0, null));
			ObjectHelpers.SetItem(TypeRegistry, StringTable.DecodeString(1115145490, 8, null), StringTable2.DecodeString(1617505243, typeof(ProxyTypes), 8));
			ObjectHelpers.SetItem(TypeRegistry, SecureBlobLoader.DecodeString(4, 1889559636, 'a'), StringDecoder.DecodeString(657491018, typeof(RenderStage), 8));
			ObjectHelpers.SetItem(TypeRegistry, ContextHolder.DecodeString(110437508, 3, typeof(AsymmetricKeyExporter)), ConfigWriter.DecodeString(1221375567, 4L, 1));
			ObjectHelpers.SetItem(TypeRegistry, CertificateSlot.ResolveString(7L, 5, 417223081), EncodedRecord.DecodeString(null, 2130591137, 8, 15));
			ObjectHelpers.SetItem(TypeRegistry, Program.DecryptString(620699478, typeof(RecordReader), 7, null), StringResolver.DecodeString(null, 8, null, 985241867));
			ObjectHelpers.SetItem(TypeRegistry, StringTable2.DecodeString(1617505060, typeof(JavaHashtable), 8), StringTable.DecodeString(1115145495, 7, null));
			ObjectHelpers.SetItem(TypeRegistry, StringDecoder.DecodeString(657491022, typeof(FeedSession), 0), SecureBlobLoader.DecodeString(6, 1889559648, '\u0019'));
			ObjectHelpers.SetItem(TypeRegistry, ConfigWriter.DecodeString(1221375566, 3L, 4), ContextHolder.DecodeString(110437624, 1, typeof(OutputStreamWriter)));
			ObjectHelpers.SetItem(TypeRegistry, EncodedRecord.DecodeString(null, 2130591142, 3, 12), CertificateSlot.ResolveString(6L, 7, 417223093));
			ObjectHelpers.SetItem(TypeRegistry, StringResolver.DecodeString(null, 3, null, 985241865), Program.DecryptString(620699493, typeof(MainForm), 2, null));
			ObjectHelpers.SetItem(TypeRegistry, StringTable.DecodeString(1115145489, 5, null), StringTable2.DecodeString(1617505060, typeof(TextHelpers.LayoutBlock5), 7));
			ObjectHelpers.SetItem(TypeRegistry, SecureBlobLoader.DecodeString(4, 1889559653, 'û'), StringDecoder.DecodeString(657491029, typeof(Constant), 4));
		}

		/// <summary>
		/// When tag is 24, the text is tried against nine candidate formats. Any other tag reads
		/// the first two characters as a two-digit year. For example, "49..." gives 49, which is
		/// below 50, so a prefix is joined in front before parsing. "51..." is parsed unchanged.
		/// </summary>
		public static DateTime ParseDate(int tag, string text)
		{
			DateTime result;
			if (tag == 24)
			{
				string[] formats = new string[9]
				{
					StringDecoder.DecodeString(657491032, typeof(ControlWrapper), 5),
					StringTable2.DecodeString(1617505082, typeof(ResourceProvider.ProxyEntry), 5),
					Program.DecryptString(620699489, typeof(StreamEncoder), 3, text),
					CertificateSlot.ResolveString(3L, 7, 417223042),
					ContextHolder.DecodeString(110437618, 7, typeof(KeyFormatTable)),
					SecureBlobLoader.DecodeString(7, 1889559665, 'å'),
					StringTable.DecodeString(1115145479, 4, text),
					StringResolver.DecodeString(null, 3, null, 985241919),
					EncodedRecord.DecodeString(null, 2130591152, 8, 5)
				};
				result = DateTimeValue.ParseCore(text, formats, true);
			}
			else
			{
				int year = ByteConverter.ParseInt(MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, 2));
				if (year < 50)
				{
					text = DirectoryScanner.ConcatPaths<string, string>(Program.DecryptString(620699535, typeof(TextHelpers.LayoutBlock28), 5, text), text, 'ͨ', 829);
				}
				result = DateTimeValue.Parse(text);
			}
			return result;
		}

		/// <summary>
		/// SerializeRecord treats a null result as "no mapping" and then keeps the record's own
		/// name.
		/// </summary>
		public static string LookupValue(string key)
		{
			string value = (string)ObjectHelpers.GetItem(TypeRegistry, key);
			return value;
		}

		/// <summary>
		/// Works as a small state machine over the text. Key characters are gathered up to '=',
		/// with spaces dropped. After that, characters go to the value until an unquoted comma or
		/// the last character ends the record. Inside double quotes, commas are kept as value text
		/// and the quote marks are dropped. For example, a=1, b="x,y" gives a with 1 and b with
		/// x,y. Empty text gives an empty result. Text that ends while a key is being read produces
		/// no record for that key.
		/// </summary>
		public static ItemWriter ParseRecords(string text)
		{
			ItemWriter records = new ItemWriter();
			ByteBuffer key = new ByteBuffer();
			ByteBuffer value = new ByteBuffer();
			bool readingKey = true;
			bool quoted = false;
			bool complete = false;
			for (int index = 0; index < text.Length; index++)
			{
				char ch = PrivateKeyDecoder.ReadCharAt<string>(text, index, 971, '·');
				if (readingKey)
				{
					if (ch == '=')
					{
						readingKey = false;
					}
					else if (ch != ' ')
					{
						key.Append(ch);
					}
					continue;
				}
				// Unquoted spaces in the value are kept, because only the key branch skips them.
				if (quoted)
				{
					if (ch == '"')
					{
						quoted = false;
					}
					else
					{
						value.Append(ch);
					}
				}
				else if (ch == '"')
				{
					quoted = true;
				}
				else if (ch == ',')
				{
					readingKey = true;
					complete = true;
				}
				else
				{
					value.Append(ch);
				}
				// The last character ends the record even without a trailing comma, so the final
				// pair is not lost.
				if (index == LengthHelper.GetLength<string>(text, 993, 968) - 1)
				{
					complete = true;
				}
				if (complete)
				{
					ControlActions record = new ControlActions();
					// Turns a name that equals a registry value back into its registry key. Other
					// names are kept as written.
					string name = FindMissingKey(ResourceBlob.ConvertToString<object>(key, 'Ę', 359));
					record.Named.Value = name;
					// ClassifyKind only returns 22 or 19. Records built here therefore never get
					// the charset branch in SerializeRecord, which needs channel 30.
					record.Pipeline.Channel = ClassifyKind(name);
					// The value is stored as its UTF-8 bytes. SerializeRecord later decodes these
					// same bytes as UTF-8 or with an explicit charset.
					record.Pipeline.Payload = System.Text.Encoding.UTF8.GetBytes(
						ResourceBlob.ConvertToString<object>(value, 'ʭ', 722));
					PathWriter entry = new PathWriter();
					entry.AddChild(record);
					records.AddChild(entry);
					complete = false;
					// New buffers are needed here; reusing the old ones would prefix the next
					// record's key and value with this record's characters.
					key = new ByteBuffer();
					value = new ByteBuffer();
				}
			}
			return records;
		}

		/// <summary>
		/// Goes through every entry and every part in order. Each payload is decoded to text, and
		/// text that contains a certain substring is wrapped in a decoded prefix and suffix. Each
		/// name is mapped forward through the registry. Then name, separator and text are appended
		/// to the growing result.
		/// </summary>
		public static string SerializeRecord(ItemWriter records)
		{
			object entries = records.items;
			string result = StringTable.DecodeString(1115147793, 3, null);
			for (int entryIndex = 0; entryIndex < ((JavaVector)entries).Size(); entryIndex++)
			{
				PathWriter entry = (PathWriter)((JavaVector)entries).Get(entryIndex);
				object parts = ((ChildContainer)entry).items;
				for (int partIndex = 0; partIndex < ((JavaVector)parts).Size(); partIndex++)
				{
					ControlActions part = (ControlActions)((JavaVector)parts).Get(partIndex);
					string name = part.Named.Value;
					string text;
					// Channel 30 decodes the payload with an explicitly named charset. All other
					// channels decode it as UTF-8.
					if (part.Pipeline.Channel == 30)
					{
						text = ByteConverter.DecodeWithCharset(part.Pipeline.Payload, StringTable.DecodeString(1115145521, 0, null));
					}
					else
					{
						text = ByteConverter.DecodeUtf8(part.Pipeline.Payload);
					}
					if (XteaCryptoTransform.IndexOfText<string, string>(text, StringTable.DecodeString(1115145581, 6, null), 398, 'Ɣ') >= 0)
					{
						text = ConfigWriter.ConcatThree<string, string, string>(StringResolver.DecodeString(null, 1, null, 985239696), text, StringResolver.DecodeString(null, 2, null, 985239699), 311, 'Ō');
					}
					if (LookupValue(name) != null)
					{
						name = LookupValue(name);
					}
					string[] pieces = new string[5];
					pieces[0] = result;
					// The first pair gets one leading piece and every later pair gets another.
					// This keeps the separator only between pairs.
					pieces[1] = LengthHelper.GetLength<string>(result, 668, 693) > 0 ? EncodedRecord.DecodeString(null, 2130590272, 8, 5) : StringTable.DecodeString(1115147796, 6, null);
					pieces[2] = name;
					pieces[3] = StringResolver.DecodeString(null, 7, null, 985241102);
					pieces[4] = text;
					result = CertificateUtilities.JoinStrings(pieces, '͘', 868);
				}
			}
			return result;
		}

		/// <summary>
		/// Does a reverse lookup by scanning the registry keys in enumeration order. It returns the
		/// first key whose value equals the input, or the input itself when no value matches.
		/// </summary>
		private static string FindMissingKey(string value)
		{
			IEnumerator keys = (IEnumerator)ObjectHelpers.GetKeyEnumerator(TypeRegistry);
			while (keys.MoveNext())
			{
				string key = (string)keys.Current;
				string mapped = (string)ObjectHelpers.GetItem(TypeRegistry, key);
				if (PrimeSieve.StringEquals<string, string>(value, mapped, 844, '͆'))
				{
					return key;
				}
			}
			return value;
		}

		/// <summary>
		/// Gives channel 22 to any of four specific names and channel 19 to every other name,
		/// including names the registry does not hold.
		/// </summary>
		private static int ClassifyKind(string name)
		{
			if (PrimeSieve.StringEquals<string, string>(name, StringResolver.DecodeString(null, 2, null, 985241960), 484, 'Ǯ')
				|| PrimeSieve.StringEquals<string, string>(name, StringTable.DecodeString(1115145518, 2, null), 306, 'ĸ')
				|| PrimeSieve.StringEquals<string, string>(name, CertificateSlot.ResolveString(8L, 0, 417223056), 1006, 'Ϥ')
				|| PrimeSieve.StringEquals<string, string>(name, StringDecoder.DecodeString(657490981, typeof(DsopFilter), 7), 285, 'ė'))
			{
				return 22;
			}
			return 19;
		}
	}
}
