/*
 * Converts between a text of comma-separated key=value pairs and a SettingsSaver holding one
 * DirectoryResolver per pair, and parses date text. ParseFeed reads the text character by
 * character and turns each pair into a ValidityChecker entry. It maps the key back through Lookup
 * with FindKey. BuildLine walks the same group and entry structure to rebuild a line, mapping keys
 * forward through GetValue. All of the shared static tables are filled once by the static
 * constructor, which must finish before any method can use Lookup.
 */
namespace Codec
{
  using System.Collections;
  using MelmeTro.core.j2cs;

  internal sealed partial class AlgorithmFactory
  {
    public static int[] BitMasks;

    public static string[] Names;

    public static string TitleKey;

    public static string LinkKey;

    public static string DescriptionKey;

    public static string DateKey;

    public static RegexPattern Cache;

    public static RegexPattern LinkField;

    public static RegexPattern DescriptionField;

    public static RegexPattern DateField;

    /// <summary>
    /// Holds the key-to-value pairs that BuildLine uses for forward mapping and ParseFeed uses for
    /// reverse mapping. The static constructor adds thirteen pairs.
    /// </summary>
    protected internal static JavaHashtable Lookup;

    public static int Position;

    /// <summary>
    /// When tag is 24, the text must match one of the nine exact formats. For any other tag, the
    /// first two characters are read as a number, and the text is prefixed before a general parse
    /// when that number is below 50.
    /// </summary>
    public static System.DateTime ParseDate(int tag, string text)
    {
      if (tag == 24)
      {
        string[] formats = new string[] {
              ConstantLookup.DecodeString(8, 824811185, 31),
              BlockTransformer.DecodeString(208581446, null, 27, 7),
              CollectionVisitor.DecodeString(1539193916, tag, 4, '²'),
              AssemblyLoader.DecodeString(127051700, 4, null),
              NodeWriter.DecryptString(typeof(DerDecoder), 5, 2032564944, 'É'),
              ErrorFormatter.DecodeString(tag, 1143080627, text, 6),
              AssemblyLoader.DecodeSecondary('æ', 695925684, 3, 0),
              StringResolver.Decode(1, typeof(ConnectionPool), 2007794888, text),
              MelmeTro.core.ConfigSetting.DecodeString(5, 233234154, typeof(MelmeTro.core.PublicKeyForm))
           };
        return DateValue.ParseExact(text, formats, true);
      }
      // The two leading characters act as a two-digit year. For example, text beginning "49" gives
      // 49, which is prefixed, while "75" gives 75 and is parsed as it stands.
      int year = DataConverter.ParseInt(MelmeTro.core.j2cs.Converter.GetSubstring(text, 0, 2));
      if (year < 50)
      {
        text = StreamWriter.JoinStrings<string, string>(CollectionVisitor.DecodeString(1539193869, 13, 2, '_'), text, 664, 762);
      }
      return DateValue.Parse(text);
    }

    /// <summary>
    /// The result is null when Lookup holds no string for key, and BuildLine depends on that null
    /// to keep the key unchanged.
    /// </summary>
    public static string GetValue(string key)
    {
      return (string) ((IDictionary) Lookup)[key];
    }

    /// <summary>
    /// Splits text on commas that are outside double quotes and then at the first '=' of each pair.
    /// Each pair becomes its own single-entry group. For example, "a=1,b=\"x,y\"" yields two
    /// groups, with values "1" and "x,y". Empty text yields an empty result.
    /// </summary>
    public static SettingsSaver ParseFeed(string text)
    {
      SettingsSaver result = new SettingsSaver();
      ByteBuffer keyBuffer = new ByteBuffer();
      ByteBuffer valueBuffer = new ByteBuffer();
      bool readingKey = true;
      bool inQuotes = false;
      bool complete = false;
      for (int i = 0; i < text.Length; i++)
      {
        char ch = RegexPattern.GetCharAt<string>(text, i, 877, 854);
        if (readingKey)
        {
          // Only the first '=' ends the key. Any later '=' goes into the value, and spaces are
          // dropped from keys but kept in values.
          if (ch == '=')
          {
            readingKey = false;
          }
          else if (ch != ' ')
          {
            keyBuffer.Append(ch);
          }
        }
        else if (inQuotes)
        {
          // The quote characters themselves are never stored. Text after the closing quote is
          // appended as unquoted text until the next comma.
          if (ch == '"')
          {
            inQuotes = false;
          }
          else
          {
            valueBuffer.Append(ch);
          }
        }
        else if (ch == '"')
        {
          inQuotes = true;
        }
        else if (ch == ',')
        {
          // The comma only flags the pair as finished, and the block below emits it within the
          // same iteration.
          readingKey = true;
          complete = true;
        }
        else
        {
          valueBuffer.Append(ch);
        }

        // The last character also ends a pair, so a final pair with no trailing comma is still
        // emitted. A trailing comma does not create an extra empty entry, because complete is
        // already set.
        if (i == Block120.GetLength<string>(text, 255, 236) - 1)
        {
          complete = true;
        }
        if (complete)
        {
          ValidityChecker entry = new ValidityChecker();
          // FindKey turns the parsed key back into its Lookup key when the key matches a stored
          // value. Otherwise the key is kept as written.
          string oid = FindKey(DecodeException.BufferToString<object>(keyBuffer, 'Ź', 'ĥ'));
          ((ObjectIdentifierValue) entry.Encoder).Oid = oid;
          entry.Backup.outputOffset = MapAlgorithmCode(oid);
          entry.Backup.outputBuffer = DataConverter.ToBytes(DecodeException.BufferToString<object>(valueBuffer, 'ï', '³'));
          DirectoryResolver group = new DirectoryResolver();
          group.Add(entry);
          result.Add(group);
          complete = false;
          // Fresh buffers stop the characters of one pair from leaking into the next.
          keyBuffer = new ByteBuffer();
          valueBuffer = new ByteBuffer();
        }
      }
      return result;
    }

    /// <summary>
    /// Rebuilds a line from every entry of every group in order. It appends a separator, the key, a
    /// connector and the value for each entry, so it is roughly the reverse of ParseFeed.
    /// </summary>
    public static string BuildLine(SettingsSaver name)
    {
      JavaVector groups = name.Items;
      string line = StringResolver.Decode(7, typeof(PathHelper.LocalizedText), 2007796687, null);
      for (int i = 0; i < groups.Size(); i++)
      {
        DirectoryResolver group = (DirectoryResolver) groups.Get(i);
        JavaVector entries = group.Items;
        for (int j = 0; j < entries.Size(); j++)
        {
          ValidityChecker entry = (ValidityChecker) entries.Get(j);
          string key = ((ObjectIdentifierValue) entry.Encoder).Oid;
          string value;
          // Entries whose outputOffset is 30 have their bytes decoded with a named text decoding.
          // All other entries go through the default byte-to-text conversion.
          if (entry.Backup.outputOffset == 30)
          {
            value = DataConverter.DecodeText(entry.Backup.outputBuffer, NumberHelper.DecodeString(0, 8, 1108397747));
          }
          else
          {
            value = DataConverter.ToText(entry.Backup.outputBuffer);
          }
          // A value containing the searched substring is wrapped between a prefix and a suffix
          // before it is appended.
          if (StringEquality.IndexOf<string, string>(value, ConstantLookup.DecodeString(1, 824807629, 15), 91, 110) >= 0)
          {
            value = CodecProcessor.ConcatText<string, string, string>(MelmeTro.core.ConfigSetting.DecodeString(1, 233230690, typeof(ChunkDecoder2)), value, MelmeTro.core.ConfigSetting.DecodeString(3, 233230688, typeof(IEntryProvider)), 532, 554);
          }
          if (GetValue(key) != null)
          {
            key = GetValue(key);
          }
          // The separator depends on whether line already holds text, so the first entry and the
          // later ones are joined differently.
          string[] parts = new string[] {
                line,
                Block120.GetLength<string>(line, 588, 607) > 0 ? CollectionVisitor.DecodeString(1539193322, 11, 8, '\u0090') : StringResolver.Decode(5, typeof(HashDecoder), 2007796685, null),
                key,
                NumberHelper.DecodeString(7, 8, 1108394262),
                value
             };
          line = DialogHelper.JoinStrings(parts, 'φ', 1007);
        }
      }
      return line;
    }

    /// <summary>
    /// Performs a linear reverse search of Lookup and returns the first key whose value equals the
    /// given text. If two keys share a value, the one returned depends on the table's enumeration
    /// order. When nothing matches, the input comes back unchanged.
    /// </summary>
    private static string FindKey(string value)
    {
      foreach (string key in ((IDictionary) Lookup).Keys)
      {
        string candidate = (string) ((IDictionary) Lookup)[key];
        if (EqualityChecker.AreEqual<string, string>(value, candidate, 141, 245))
        {
          return key;
        }
      }
      return value;
    }

    static AlgorithmFactory()
    {
      // This call runs before any of the decoding calls below.
      PacketCodec.RegisterResourceResolver();
      // Each entry has one bit set, ordered from most to least significant, so BitMasks[i] equals
      // 0x80 >> i. For example, index 3 gives 0x10.
      BitMasks = new int[] {
            0x80, 0x40, 0x20, 0x10, 8, 4, 2, 1
         };
      Names = new string[] {
            NumberHelper.DecodeString(13, 8, 1108397671),
            MelmeTro.core.ConfigSetting.DecodeString(5, 233234025, typeof(PathHelper.PathEntry)),
            ConstantLookup.DecodeString(0, 824811248, 25),
            CollectionVisitor.DecodeString(1539194847, 13, 6, ':'),
            NodeWriter.DecryptString(typeof(IRemoteArchive), 4, 2032564901, 'q'),
            NumberHelper.DecodeString(4, 1, 1108397709),
            MelmeTro.core.ConfigSetting.DecodeString(6, 233233985, typeof(WideKeyEncryptor)),
            ConstantLookup.DecodeString(1, 824811150, 21)
         };
      // The key is built by joining five decoded strings interleaved with the numbers 2, 2, 3 and
      // 2.
      TitleKey = CompositeFrame.JoinToString(new object[] {
            MelmeTro.core.ConfigSetting.DecodeString(7, 233234006, typeof(Sha512Hasher)), 2,
            BlockTransformer.DecodeString(208580861, null, 30, 6), 2,
            NodeWriter.DecryptString(typeof(IMacCalculator), 3, 2032564914, 'ä'), 3,
            StringResolver.Decode(1, typeof(BlockDecoder), 2007794948, null), 2,
            ConstantLookup.DecodeString(2, 824811167, 4)
         }, 892, 823);
      LinkKey = AssemblyLoader.DecodeString(127051027, 2, null);
      DescriptionKey = AssemblyLoader.DecodeString(127051201, 6, null);
      DateKey = AssemblyLoader.DecodeString(127050872, 4, null);
      // Each of the four patterns is built from its matching key, with the same option value of 6.
      Cache = new RegexPattern(TitleKey, 6);
      LinkField = new RegexPattern(LinkKey, 6);
      DescriptionField = new RegexPattern(DescriptionKey, 6);
      DateField = new RegexPattern(DateKey, 6);
      Lookup = new JavaHashtable();
      Position = 0;
      // The table is filled through the IDictionary view, so a repeated key would overwrite the
      // earlier value instead of adding a second pair.
      IDictionary table = Lookup;
      table[StringResolver.Decode(4, typeof(TeaCore), 2007794971, null)] = AssemblyLoader.DecodeSecondary('z', 695923245, 8, 13);
      table[NumberHelper.DecodeString(6, 8, 1108397742)] = ErrorFormatter.DecodeString(2, 1143084248, null, 6);
      table[ErrorFormatter.DecodeString(9, 1143080664, null, 2)] = MelmeTro.core.ConfigSetting.DecodeString(6, 233231043, typeof(ResourceAnchor));
      table[NodeWriter.DecryptString(typeof(Block40), 6, 2032564929, 'µ')] = ConstantLookup.DecodeString(5, 824807621, 10);
      table[AssemblyLoader.DecodeString(127051736, 1, null)] = StringResolver.Decode(2, typeof(ConfigTab), 2007795837, null);
      table[CollectionVisitor.DecodeString(1539193898, 8, 5, 'ÿ')] = StringResolver.Decode(4, typeof(ResourceHost), 2007794978, null);
      table[BlockTransformer.DecodeString(208581468, null, 28, 0)] = CollectionVisitor.DecodeString(1539191029, 7, 2, 'º');
      table[ConstantLookup.DecodeString(8, 824811168, 22)] = AssemblyLoader.DecodeString(127055539, 1, null);
      table[AssemblyLoader.DecodeSecondary('Ý', 695925778, 8, 6)] = NodeWriter.DecryptString(typeof(DsaKeyMaterial), 1, 2032564952, '=');
      table[MelmeTro.core.ConfigSetting.DecodeString(2, 233234144, typeof(BigNumber))] = AssemblyLoader.DecodeString(127051719, 0, null);
      table[StringResolver.Decode(4, typeof(ChunkDecoder), 2007795003, null)] = CollectionVisitor.DecodeString(1539193904, 11, 5, '4');
      table[NumberHelper.DecodeString(13, 0, 1108397740)] = NodeWriter.DecryptString(typeof(JavaTreeMap<,>), 5, 2032564868, '\u0019');
      table[ErrorFormatter.DecodeString(3, 1143080643, null, 3)] = ConstantLookup.DecodeString(8, 824811189, 23);
    }
  }
}
