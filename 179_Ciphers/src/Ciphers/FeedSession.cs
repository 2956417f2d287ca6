using System;
using System.Collections;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class FeedSession : EncodedRecord, INameList, IDisposable
	{
		protected internal static int[] BitMasks;

		protected internal static string[] FlagNames;

		private byte[] payload;
		private string scope;
		private string realm;
		private ConfigStore store;
		private bool initialized;
		private DerivedKeyStream.KeyParameters parameters;

		string[] INameList.GetNames()
		{
			string[] names = new string[4];
			names[0] = CertificateSlot.ResolveString(8L, 7, 417224507);
			names[1] = EncodedRecord.DecodeString(null, 2130590262, 8, 3);
			names[2] = CertificateSlot.ResolveString(10L, 4, 417224452);
			names[3] = EncodedRecord.DecodeString(null, 2130590259, 5, 13);
			return names;
		}

		bool INameList.HasEntries()
		{
			return true;
		}

		public void Dispose()
		{
			if (owner != null)
			{
				owner.Flush();
			}
		}

		public FeedSession()
		{
			parameters = new DerivedKeyStream.KeyParameters();
			parameters.salt = HttpConstants.EmptyBytes;
			payload = ByteConverter.EncodeDefault(Program.DecryptString(620699301, typeof(ProviderFactory.KeyParameters), 0, null));
			scope = StringTable.DecodeString(1115147798, 4, null);
			label = StringTable.DecodeString(1115147797, 7, null);
			parameters.password = StringTable.DecodeString(1115147793, 3, null);
			realm = StringTable.DecodeString(1115147795, 1, null);
			parameters.iterations = -1;
			parameters.hashSize = 0;
			store = null;
			parameters.algorithm = null;
			owner = null;
			parameters.isFinal = false;
			initialized = false;
			// isLoaded defaults to the inverse of SettingNode.IsEnabled. IsActive also falls back
			// to that global when isLoaded is false.
			isLoaded = !SettingNode.IsEnabled;
			// isFinal is cleared above and then set to true here, so a session built this way
			// accepts attribute writes right away.
			parameters.isFinal = true;
			store = new ConfigStore();
		}

		public FeedSession(ConfigStore configStore)
		{
			parameters = new DerivedKeyStream.KeyParameters();
			parameters.salt = HttpConstants.EmptyBytes;
			payload = ByteConverter.EncodeDefault(Program.DecryptString(620699302, typeof(CertificateStoreWriter), 3, null));
			scope = StringTable.DecodeString(1115147793, 3, null);
			label = StringTable.DecodeString(1115147792, 2, null);
			parameters.password = StringTable.DecodeString(1115147796, 6, null);
			realm = StringTable.DecodeString(1115147796, 6, null);
			parameters.iterations = -1;
			parameters.hashSize = 0;
			store = null;
			parameters.algorithm = null;
			owner = null;
			parameters.isFinal = false;
			initialized = false;
			isLoaded = !SettingNode.IsEnabled;
			// This overload uses the supplied store and leaves isFinal false, so attribute writes
			// throw until SetEnabled(true) is called.
			store = configStore;
			parameters.isFinal = false;
		}

		public FeedSession(int mode, byte[] secret, string identity, string domain, byte[] seed) : this(mode, secret, identity, domain, seed, !SettingNode.IsEnabled)
		{
		}

		public FeedSession(int mode, byte[] secret, string identity, string domain, byte[] seed, bool loaded) : this()
		{
			// The explicit loaded flag overrides the value this() set from SettingNode. isFinal is
			// reset to false before Initialize runs.
			isLoaded = loaded;
			parameters.isFinal = false;

			Initialize(mode, secret, identity, domain, seed);
		}

		public FeedSession(int mode, byte[] secret, string identity, string domain) : this(mode, secret, identity, domain, HttpConstants.EmptyBytes)
		{
		}

		public FeedSession(int mode, string secret, string identity, string domain) : this(mode, ByteConverter.EncodeLatin(secret), identity, domain, HttpConstants.EmptyBytes)
		{
		}

		public FeedSession(int mode, byte[] secret, string identity, byte[] seed) : this(mode, secret, identity, StringTable.DecodeString(1115147798, 4, null), seed)
		{
		}

		public FeedSession(byte[] secret) : this(9, secret, StringTable.DecodeString(1115147797, 7, null), CertificateSlot.ResolveString(4L, 2, 417224040), HttpConstants.EmptyBytes)
		{
		}

		public FeedSession(string secret) : this(8, ByteConverter.EncodeLatin(secret), StringTable.DecodeString(1115147799, 5, null), CertificateSlot.ResolveString(3L, 6, 417224044), HttpConstants.EmptyBytes)
		{
		}

		private void Initialize(int mode, byte[] secret, string identity, string domain, byte[] seed)
		{
			parameters.hashSize = mode;
			// The secret and seed are duplicated, so later changes to the caller's arrays do not
			// reach this session.
			payload = ByteConverter.Duplicate(secret);
			parameters.password = identity;
			realm = domain;
			parameters.salt = ByteConverter.Duplicate(seed);
			scope = identity;

			// The engine has to exist before the next line, because owner.Lookup supplies the
			// store. Calling this in the other order would dereference a null owner.
			CreateEngine();
			store = owner.Lookup(domain, seed);
			label = domain;
			initialized = true;
		}

		private void CreateEngine()
		{
			// The order of these checks matters. Modes 11 and 12 pick their engine even when the
			// session is not active. Every other mode gets CertificateStore while inactive, before
			// the mode ranges are looked at.
			if (parameters.hashSize == 11 || parameters.hashSize == 12)
				owner = new JavaFileConverter();
			else if (!IsActive())
				owner = new CertificateStore();
			else if (parameters.hashSize == 0 || parameters.hashSize == 1)
				owner = new FallbackTypeInfo();
			else if (parameters.hashSize >= 6)
			{
				owner = new CertificateStoreBase();
				// For modes 6 and up other than 6 and 8, a non-empty payload is copied into salt.
				// DecodeData then returns that copy instead of reading the store.
				if (payload.Length > 0 && parameters.hashSize != 6 && parameters.hashSize != 8)
					parameters.salt = ByteConverter.Duplicate(payload);
			}
			else if (parameters.hashSize == 2 || parameters.hashSize == 3)
				owner = new EncryptedSettingsStore();
			else
				throw new TextCodecException(271, SecureBlobLoader.DecodeString(4, 1889559718, '\u00C0'));
			// Every branch that reaches this line has set owner, so AppendData always runs on the
			// engine just chosen. Unsupported modes 4 and 5 and negative modes throw before it.
			owner.AppendData(parameters.hashSize, payload, parameters.password);
		}

		public ConfigStore Owner()
		{
			return store;
		}

		public IRecordStore GetEngine()
		{
			return (IRecordStore)owner;
		}

		public bool IsEnabled()
		{
			return parameters.isFinal;
		}

		public void SetEnabled(bool enabled)
		{
			parameters.isFinal = enabled;
		}

		public byte[] GetPayload()
		{
			return payload;
		}

		public string GetFeedUrl()
		{
			return parameters.password;
		}

		public int GetMode()
		{
			return parameters.hashSize;
		}

		public FeedSession[] GetChildren()
		{
			object response = null;
			if (owner != null)
			{
				try
				{
					response = owner.ListItems(store.GetContent());
				}
				catch (Exception ex)
				{
					throw new TextCodecException(274, DirectoryScanner.ConcatPaths<string, string>(ContextHolder.DecodeString(110437566, 6, typeof(ResourceProvider.ProxyEntry)), TextCodecException.FormatMessage(ex), '\u0181', 468));
				}
			}
			// When there is no engine the result is null, not an empty array. Engine failures are
			// wrapped with error code 274.
			return (FeedSession[])response;
		}

		public byte[] ReadData()
		{
			if (AsymmetricKeyExporter.PendingCount == 1)
				return ReadPayload();
			return DecodeData();
		}

		public byte[] DecodeData()
		{
			// A non-empty salt acts as a cache and is returned as is. Once it is set, later
			// changes to the store are not seen.
			if (parameters.salt != null && parameters.salt.Length != 0)
				return parameters.salt;

			byte[] bytes = ReadRawBytes();
			// Modes 13 and 10 decode the raw bytes through a named charset before caching. Empty
			// input is cached unchanged.
			if ((parameters.hashSize == 13 || parameters.hashSize == 10) && bytes.Length > 0)
				parameters.salt = ByteConverter.DecodeWithCharset(bytes, StringDecoder.DecodeString(657491120, typeof(CertificateTools), 2));
			else
				parameters.salt = bytes;
			return parameters.salt;
		}

		public byte[] ReadPayload()
		{
			return ReadPayload(true);
		}

		public byte[] ReadPayload(bool encode)
		{
			if (store == null)
				return HttpConstants.EmptyBytes;

			byte[] response = ReadRawBytes();
			string text = StringTable.DecodeString(1115147793, 3, null);
			// When the store is not enabled and holds bytes, the text is built from the
			// transformed raw bytes. Otherwise it comes from the exported key, and the encode flag
			// picks ReadNotes or GetUserAgent.
			if (!store.IsEnabled() && response != null && response.Length > 0)
			{
				text = StringDecoder.DecodeString(657491076, typeof(DsaKeyData), 4);
				text = DirectoryScanner.ConcatPaths<string, string>(text, ByteConverter.DecodeUtf8(ByteConverter.RunTransform(response, 0, response.Length, true, 72)), '\u0095', 192);
				text = DirectoryScanner.ConcatPaths<string, string>(text, ConfigWriter.DecodeString(1221375616, 14L, 0), '\u0017', 66);
			}
			else
			{
				if (encode)
					text = ReadNotes();
				// If the notes text is null or blank, the code falls back to GetUserAgent, so this
				// branch always has text to encode.
				if (ByteConverter.IsNullOrBlank(text))
					text = GetUserAgent();
			}
			return ByteConverter.EncodeDefault(text);
		}

		public byte[] ReadRawBytes()
		{
			byte[] bytes;
			if (store == null)
				bytes = HttpConstants.EmptyBytes;
			else
				bytes = store.GetPayload();
			return bytes;
		}

		public string ReadTitle()
		{
			string result;
			byte[] bytes = ReadDataFor(SecureBlobLoader.DecodeString(5, 1889559619, 'Z'));
			if (bytes == null || bytes.Length <= 0)
				result = StringTable.DecodeString(1115147795, 1, null);
			else
				result = AsymmetricKeyExporter.ConvertToString(bytes);
			return result;
		}

		public void AddLabel(string value)
		{
			ArrayWriter attributes = (ArrayWriter)AsymmetricKeyExporter.ParseAttributes(value);
			AddItem(SecureBlobLoader.DecodeString(1, 1889559623, '\u0017'), attributes.GetBytes());
		}

		public byte[] ReadDataFor(string name)
		{
			byte[] result = HttpConstants.EmptyBytes;
			if (parameters.algorithm == null)
				GetItems();
			if (parameters.algorithm == null)
				return result;
			for (int i = 0; i < parameters.algorithm.Size(); i++)
			{
				SignedPayload entry = (SignedPayload)parameters.algorithm.ElementAt(i);
				if (PrimeSieve.StringEquals<string, string>(name, entry.GetText(), 384, '\u018A'))
				{
					result = entry.GetBytes();
					break;
				}
			}
			return result;
		}

		public void AddItem(string name, byte[] value)
		{
			// Every attribute mutator requires parameters.isFinal. The parameterless constructor
			// sets it to true. The store-based and mode-based constructors leave it false until
			// SetEnabled(true) is called.
			if (!parameters.isFinal)
				throw new TextCodecException(202, Program.DecryptString(620699298, typeof(Digest160Algorithm), 2, name));
			if (parameters.algorithm == null)
				GetItems();
			if (parameters.algorithm == null)
				return;
			// Names are unique: an existing entry with the same name is overwritten in place, and
			// only an unknown name adds a new entry.
			for (int i = 0; i < parameters.algorithm.Size(); i++)
			{
				SignedPayload entry = (SignedPayload)parameters.algorithm.ElementAt(i);
				if (PrimeSieve.StringEquals<string, string>(name, entry.GetText(), 665, '\u0293'))
				{
					entry.SetBytes(value);
					return;
				}
			}
			// The value is copied when a new entry is added. An existing entry is instead given
			// the caller's array through SetBytes.
			Compressor.AppendToList<ArrayList, object>(parameters.algorithm, new SignedPayload(name, ByteConverter.Duplicate(value), false), '\u01BF', 456);
		}

		public JavaVector GetItems()
		{
			// The item list is loaded from the store once, on first use. With a null store it
			// stays null, and readers then return empty results.
			if (parameters.algorithm == null && store != null)
				parameters.algorithm = (JavaVector)store.GetVector();
			return parameters.algorithm;
		}

		public void LoadItems(string names)
		{
			if (!parameters.isFinal)
				throw new TextCodecException(202, Program.DecryptString(620699302, typeof(ScratchBuffers), 6, null));

			StreamFactory container = new StreamFactory();
			string[] parts = ByteConverter.SplitOn(names, StringTable.DecodeString(1115145579, 0, null));
			for (int i = 0; i < parts.Length; i++)
			{
				string name = CipherHelpers.NormalizeName<string>(parts[i], 736, 720);
				Buffer child = new Buffer();
				child.Text = name;
				container.AddChild(child);
			}
			AddItem(ConfigWriter.DecodeString(1221375651, 15L, 3), container.GetBytes());
		}

		public string ReadLabel()
		{
			string result;
			if (store != null)
				result = store.GetTag();
			else
				result = StringTable.DecodeString(1115147792, 2, null);
			return result;
		}

		public string ReadKind()
		{
			string result;
			if (store != null)
				result = store.GetTitle();
			else
				result = StringTable.DecodeString(1115147799, 5, null);
			return result;
		}

		public string ReadTag()
		{
			string result;
			if (store != null)
				result = store.GetCode();
			else
				result = realm;
			return result;
		}

		public string ReadAuthor()
		{
			string result;
			if (store != null)
				result = store.GetDescription();
			else
				result = StringTable.DecodeString(1115147796, 6, null);
			return result;
		}

		public bool HasEngine()
		{
			if (owner == null)
				return false;

			// This assumes store is set whenever owner is set, and Initialize guarantees that.
			// Other paths that set owner would need a store as well.
			return owner.Exists(store.GetContent());
		}

		public string ReadDescription()
		{
			if (AsymmetricKeyExporter.PendingCount == 1)
				return ReadNotes();
			return ReadSubtitle();
		}

		public string ReadSubtitle()
		{
			string result;
			if (owner == null)
				result = StringTable.DecodeString(1115147802, 8, null);
			else
				result = owner.Resolve(store.GetContent(), scope);
			return result;
		}

		public string ReadHeader()
		{
			string result;
			if (owner == null)
				result = StringTable.DecodeString(1115147802, 8, null);
			else
				result = owner.EncodeToken(realm, parameters.salt);
			return result;
		}

		public string ReadNotes()
		{
			if (owner == null || !HasEngine())
				return StringTable.DecodeString(1115147797, 7, null);
			return AsymmetricKeyExporter.ExportKeyString(this, true);
		}

		public string GetUserAgent()
		{
			if (owner == null)
				return StringTable.DecodeString(1115147802, 8, null);
			return AsymmetricKeyExporter.ExportKeyString(this, false);
		}

		public int ReadFlags()
		{
			if (owner == null)
				return 0;
			// -1 marks "not yet computed". The result is cached in parameters.iterations, so the
			// engine and the URL are consulted only on the first call.
			if (parameters.iterations == -1)
			{
				parameters.iterations = owner.GetCount();
				// The engine can also answer -1. In that case the count is taken from the URL
				// text: empty gives 0, the two known values give 1 and 2, and anything else gives
				// 255.
				if (parameters.iterations == -1)
				{
					string url = ReadUrl();
					if (url == null || LengthHelper.GetLength<string>(url, 759, 734) == 0)
						parameters.iterations = 0;
					else if (PrimeSieve.StringEquals<string, string>(url, SecureBlobLoader.DecodeString(5, 1889559631, '\u0083'), 948, '\u03BE'))
						parameters.iterations = 1;
					else if (PrimeSieve.StringEquals<string, string>(url, StringTable.DecodeString(1115145575, 8, null), 275, '\u0119'))
						parameters.iterations = 2;
					else
						parameters.iterations = 255;
				}
			}
			return parameters.iterations;
		}

		public string ReadUrl()
		{
			string result;
			if (store != null)
				result = store.GetFooter();
			else
				result = StringTable.DecodeString(1115147796, 6, null);
			return result;
		}

		public string ReadIdentifier()
		{
			string result;
			if (store != null)
				result = store.GetName();
			else
				result = StringTable.DecodeString(1115147795, 1, null);
			return result;
		}

		public string GetDefaultHeaderText()
		{
			return store.GetSuffix();
		}

		public string ReadDisplayName()
		{
			int mask = ReadChecksum();
			string result = StringTable.DecodeString(1115147795, 1, null);
			// Zero flags return the default text at once, without looping over the masks.
			if (mask == 0)
				return result;

			// BitMasks and FlagNames are parallel arrays: index i in one matches index i in the
			// other. Masks run from 0x80 down to 0x01, so names come out highest bit first.
			// Example: mask 0x81 gives FlagNames[0] then FlagNames[7].
			for (int counter = 0; counter < BitMasks.Length; counter++)
			{
				if ((mask & BitMasks[counter]) == BitMasks[counter])
				{
					if (LengthHelper.GetLength<string>(result, 779, 802) > 0)
						result = DirectoryScanner.ConcatPaths<string, string>(result, EncodedRecord.DecodeString(null, 2130590286, 6, 0), '\u036F', 826);
					result = DirectoryScanner.ConcatPaths<string, string>(result, FlagNames[counter], '\u03BB', 1006);
				}
				// Each matched bit is cleared, so any bits left after the loop are ones that
				// FlagNames does not cover. They are added in hex after a separator.
				mask &= ~BitMasks[counter];
			}

			if (mask != 0)
			{
				if (LengthHelper.GetLength<string>(result, 558, 519) > 0)
					result = DirectoryScanner.ConcatPaths<string, string>(result, EncodedRecord.DecodeString(null, 2130590280, 0, 15), '6', 99);
				result = result + Program.DecryptString(620699361, typeof(MelmeTro.core.DsopScopeFlag), 2, null) + ByteConverter.FormatHex((long)mask, 4);
			}
			return result;
		}

		public void RegisterName(string names)
		{
			if (!parameters.isFinal)
				throw new TextCodecException(202, Program.DecryptString(620699297, typeof(Rc4Generator), 1, names));

			// Names that match no entry in FlagNames are dropped without error. Duplicate names OR
			// in the same bit, so they have no extra effect.
			int flagValues = 0;
			string[] parts = ByteConverter.SplitOn(names, StringTable.DecodeString(1115145581, 6, names));
			for (int index = 0; index < parts.Length; index++)
			{
				string name = CipherHelpers.NormalizeName<string>(parts[index], 592, 608);
				for (int i = 0; i < FlagNames.Length; i++)
				{
					if (ByteConverter.EqualsOrdinal(name, FlagNames[i]))
						flagValues |= BitMasks[i];
				}
			}
			// WriteCount removes the attribute when the combined value is zero. An empty or
			// all-unknown list therefore clears the flags instead of storing a zero.
			WriteCount(flagValues);
		}

		public int ReadChecksum()
		{
			object value = ReadDataFor(CertificateSlot.ResolveString(6L, 8, 417224472));
			if ((value is byte[]) && ((byte[])value).Length != 0)
			{
				SerializedBlock block = new SerializedBlock();
				block.Decode((byte[])value);
				// Only the low byte of the stored integer counts as the flag value, so a stored
				// 0x1A3 reads back as 0xA3 and higher bits never reach ReadDisplayName.
				int n = ByteConverter.ReadIntAt(block.Payload, 0, block.Payload.Length);
				return n & 255;
			}
			return 0;
		}

		public void WriteCount(int count)
		{
			if (!parameters.isFinal)
				throw new TextCodecException(202, Program.DecryptString(620699302, typeof(ErrorResources), 6, null));

			// Only positive values are stored, as two big-endian bytes. Zero or negative values
			// remove the entry instead. A value above 0xFFFF does not fit those two bytes.
			if (count > 0)
			{
				SerializedBlock block = new SerializedBlock();
				block.Payload = ByteConverter.ToBigEndianBytes(count, 2);
				AddItem(CertificateSlot.ResolveString(12L, 6, 417224470), block.GetBytes());
				return;
			}

			if (parameters.algorithm == null)
				GetItems();
			if (parameters.algorithm == null)
				return;
			for (int i = 0; i < parameters.algorithm.Size(); i++)
			{
				SignedPayload entry = (SignedPayload)parameters.algorithm.ElementAt(i);
				if (PrimeSieve.StringEquals<string, string>(CertificateSlot.ResolveString(15L, 6, 417224470), entry.GetText(), 106, '`'))
				{
					parameters.algorithm.RemoveFrom(i);
					break;
				}
			}
		}

		public IControlAdapter GetSession()
		{
			if (owner == null)
				return null;
			return (IControlAdapter)owner.OpenStream(store.GetContent(), scope);
		}

		public DerNode GetRecord()
		{
			if (owner == null)
				return null;
			return owner.CreateCursor(realm, parameters.salt) as DerNode;
		}

		public bool IsDetached()
		{
			bool result;
			if (store != null)
				result = store.IsEnabled();
			else
				result = false;
			return result;
		}

		public bool IsActive()
		{
			bool result;
			if (isLoaded)
				result = true;
			else
				result = !SettingNode.IsEnabled;
			return result;
		}

		public override object Clone()
		{
			// This is a shallow copy: payload, parameters and the item list are shared with the
			// original.
			object copy = MemberwiseClone();
			return copy;
		}

		[System.Security.SecuritySafeCritical]
		static FeedSession()
		{
			ResourceProvider.RegisterResourceResolver();
			BitMasks = new int[] { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
			string[] names = new string[8];
			names[0] = StringResolver.DecodeString(null, 2, null, 985242022);
			names[1] = Program.DecryptString(620699378, typeof(HmacProvider), 2, null);
			names[2] = StringResolver.DecodeString(null, 6, null, 985241941);
			names[3] = Program.DecryptString(620699421, typeof(SegmentDecoder), 6, null);
			names[4] = StringResolver.DecodeString(null, 0, null, 985241922);
			names[5] = Program.DecryptString(620699432, typeof(ProviderFactory.EncryptedKeyBlob), 1, null);
			names[6] = StringResolver.DecodeString(null, 6, null, 985241972);
			names[7] = Program.DecryptString(620699445, typeof(TwofishEncryptor), 6, null);
			FlagNames = names;
		}
	}
}
