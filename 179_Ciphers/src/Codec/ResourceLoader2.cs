/*
 * Loads a password-protected container of entries and key entries, and answers lookups and key
 * requests against it. Dispatch stores the password and source, then Parse walks the outer
 * structure and hands each section, plain or decrypted, to ParseBags. ParseBags fills Entries with
 * named entries and keyStore.Chunks with key entries. Decrypt turns a section or key blob into
 * bytes, retrying with another password when the first result is not valid encoding. ReadKey,
 * GetCount and CreateRecord all decrypt a key entry and overwrite keyStore.FilePath with the
 * identifier they find, and later comparisons in the same call read it back.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace Codec {
  internal sealed class ResourceLoader2 : ConverterBase {
    /// <summary>
    /// Shared state. Chunks holds the key entries found by ParseBags, and FilePath holds the
    /// identifier from the key structure decoded most recently, so each key operation rewrites it
    /// before branching on it.
    /// </summary>
    private FileReaderStream.PathInfo keyStore;

    protected internal ResourceLoader2()
        { 
      this.keyStore = new FileReaderStream.PathInfo();
      // Starting identifier, kept until the first key read replaces it.
      this.keyStore.FilePath = StringResolver.Decode(6, typeof(ConfigSettingReader), 2007796686, null);
      // Starts empty; FindKeyEntry returns null for every name and GetCount returns -1 until
      // ParseBags adds key entries.
      this.keyStore.Chunks = new MelmeTro.core.j2cs.JavaVector();
    }

    /// <summary>
    /// Records the password, a copy of the input and the source kind before parsing, so SaveOutput
    /// can later write back to the same place with the same password.
    /// </summary>
    public override void Dispatch(int b, byte[] c, string e)
        {
      // Set first because Decrypt and DecryptCore read Password while Parse runs.
      Password = e;
      SourceData = DataConverter.CopyBytes(c);
      SourceType = b;
      // Source kind 2 means the bytes hold a path as text, so the real content is read from that
      // file.
      if (b == 2)
      { object h = AlgorithmFactory.ReadFileBytes(DataConverter.GetText(c));
        // A read that gives something other than bytes, or no bytes, ends loading quietly with no
        // entries.
        if (!(h is byte[]) || ((byte[]) h).Length == 0)
          return;
        c = h as byte[];
      }
      // Empty input also returns without parsing, so Entries and the key list stay as they were.
      if (c.Length == 0)
        return;
      // Content that is not already in plain form is unwrapped before parsing.
      if (!DataConverter.IsPlain(c)) 
        c = DataConverter.Unwrap(1, c);
      try { this.Parse(c); }
      catch (DecodeException i) {
        // Rewraps a parse failure with a message built from the source kind, keeping the original
        // exception as the cause.
        throw new DecodeException((System.Exception) i, AssemblyLoader.DecodeSecondary('\u0094', 695926275, 0, b));
      }
    }

    /// <summary>
    /// Decodes the outer structure and visits each section in order. If the outer window does not
    /// hold a ChunkedSinkStream, the section list stays empty and nothing is added.
    /// </summary>
    private void Parse(byte[] b)
        { ForwardStage c = new ForwardStage();
      c.Decode(b);
      CollectionVisitor e = new CollectionVisitor();
      // Only this window type carries the list of sections; its buffer is decoded into the
      // visitor.
      if (c.Transform.Window.Value is ChunkedSinkStream)
        e.Decode(((ChunkedSinkStream) c.Transform.Window.Value).outputBuffer);
      for (int h = 0; h < e.Count(); h++)
      { BlockDecoder i = (BlockDecoder) e.ChunkAt(h);
        // A section whose window is a ChunkedSinkStream is unencrypted and goes straight to
        // ParseBags.
        if (i.Window.Value is ChunkedSinkStream)
        { this.ParseBags(((ChunkedSinkStream) i.Window.Value).outputBuffer);
          continue;
        }
        // A StreamWriter section is encrypted; its algorithm identifier and parameters select the
        // cipher and key derivation in Decrypt.
        if (i.Window.Value is StreamWriter)
        { StreamWriter p = (StreamWriter) i.Window.Value;
          object s = p.BodyWriter.Algorithm.Buffer.Oid;
          byte[] x = Decrypt(p.BodyWriter.Content.outputBuffer, s as string, (Base64Decoder) p.BodyWriter.Algorithm.Codec);
          this.ParseBags(x);
        }
      }
    }

    /// <summary>
    /// Decodes one section into records and sorts each record by body type. The two checks are
    /// separate ifs, so a body of both types would land in both lists.
    /// </summary>
    private void ParseBags(byte[] b)
        { ChunkSerializer c = new ChunkSerializer();
      c.Decode(b);
      for (int e = 0; e < c.Count(); e++)
      { RecordWriter h = (RecordWriter) c.ChunkAt(e);
        // Only entries whose formatter identifier matches a fixed value are kept; other entries of
        // this type are skipped.
        if (h.Body.Value is CertificateEncoder)
        { CertificateEncoder i = (CertificateEncoder) h.Body.Value;
          if (EqualityChecker.AreEqual<string, string>(((ObjectIdentifierValue) i.Formatter).Oid, NodeWriter.DecryptString(typeof(ServiceNameReader), 8, 2032565012, '\u0001'), 559, 599))
          { FallbackWriter s = new FallbackWriter();
            s.Decode(((DelegateHelper) (object) i.Scratch.Value).outputBuffer);
            ConvertedItem x = new ConvertedItem();
            // Name and label come from the record's trailing attributes through GetAttribute,
            // which returns a fixed default when the attribute is absent.
            x.Name = this.GetAttribute(h.Trailer.Pending, NumberHelper.DecodeString(13, 2, 1108397403));
            x.Label = this.GetAttribute(h.Trailer.Pending, AssemblyLoader.DecodeString(127051490, 2, null));
            x.Content = s;
            SignatureRequest.AddItem<System.Collections.ArrayList, object>(this.Entries, x, 778, '\u0352');
          }
        }
        // Key entries keep their still-encrypted body as owner; decryption is deferred until
        // ReadKey, GetCount or CreateRecord needs it.
        if (h.Body.Value is CodecHelpers)
        { ServiceNameReader zr = new ServiceNameReader();
          zr.resourceText = this.GetAttribute(h.Trailer.Pending, NumberHelper.DecodeString(11, 7, 1108397406));
          zr.fallbackText = this.GetAttribute(h.Trailer.Pending, AssemblyLoader.DecodeString(127051491, 3, null));
          zr.owner = (CodecHelpers) h.Body.Value;
          SignatureRequest.AddItem<System.Collections.ArrayList, object>(this.keyStore.Chunks, zr, 641, '\u02D9');
        }
      }
    }

    /// <summary>
    /// Returns the first matching attribute that also has the expected value form. When the type
    /// matches but the offset does not, the scan moves on to later attributes, and with no match it
    /// returns a fixed default string.
    /// </summary>
    private string GetAttribute(MelmeTro.core.j2cs.JavaVector b, string c)
        { 
      for (int e = 0; e < b.Size(); e++)
      { TimestampWriter h = (TimestampWriter) b.Get(e);
        if (!EqualityChecker.AreEqual<string, string>(((ObjectIdentifierValue) h.AttributeType).Oid, c, 232, 144)) 
          continue;
        // Only the first value of a matching attribute is used.
        object i = h.Values.ChunkAt(0);
        byte[] p = (i as Base64Decoder).outputBuffer;
        // For one attribute type with offset 4, the result joins a fixed prefix with a copy of the
        // raw bytes.
        if (EqualityChecker.AreEqual<string, string>(c, NumberHelper.DecodeString(11, 6, 1108397407), 547, 603) && (i as Base64Decoder).outputOffset == 4)
          return (string) (object) TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(2, typeof(PrimeSieve), 2007796682, null), DataConverter.CopyRange(p, 0, p.Length), 481, 480);
        // For another attribute type with offset 30, the bytes are decoded as text in a named
        // encoding.
        if (EqualityChecker.AreEqual<string, string>(c, AssemblyLoader.DecodeString(127051492, 4, null), 85, 45) && ((Base64Decoder) i).outputOffset == 30)
        { string s = DataConverter.DecodeText(p, NumberHelper.DecodeString(6, 4, 1108397759));
          // Strips trailing NUL characters, so "ab\0\0" becomes "ab"; an all-NUL value ends as an
          // empty string.
          while (Block120.GetLength<string>(s, 825, 810) > 0 && RegexPattern.GetCharAt<string>(s, Block120.GetLength<string>(s, 129, 146) - 1, 450, 505) == '\0')
            s = MelmeTro.core.j2cs.Converter.GetSubstring(s, 0, Block120.GetLength<string>(s, 693, 678) - 1);
          return s;
        }
      }
      return StringResolver.Decode(0, typeof(EmptyStrings), 2007796680, null);
    }

    /// <summary>
    /// Walks every entry without stopping, so the last entry that matches wins. When b equals a
    /// fixed value, every entry matches and the last one is taken; otherwise a name containing b
    /// matches. A key byte match also selects, even if the name did not.
    /// </summary>
    public override string LookupName(string b, byte[] c)
        { ConvertedItem e = null;
      for (int h = 0; h < Entries.Size(); h++)
      { ConvertedItem i = (ConvertedItem) Entries.Get(h);
        if (EqualityChecker.AreEqual<string, string>(b, NumberHelper.DecodeString(0, 4, 1108394524), 974, 950))
          e = i;
        else if (StringEquality.IndexOf<string, string>(ConverterBase.GetEntryName(i.Content), b, 889, 844) > -1)
          e = i;
        if (DataConverter.BytesEqual(c, GetEntryKey(i.Content)))
          e = i;
      }
      // When nothing matches, e stays null and this dereference throws NullReferenceException.
      return ConverterBase.GetEntryText(e.Content) as string;
    }

    /// <summary>
    /// Decrypts once with the current password. A retry is tried only when the password equals one
    /// of two fixed values and the first result is not valid encoding.
    /// </summary>
    private byte[] Decrypt(byte[] b, string c, Base64Decoder e)
        { byte[] h = this.DecryptCore(b, c, e);
      // For any other password the first result is returned as is, valid or not.
      if (!EqualityChecker.AreEqual<string, string>(Password, StringResolver.Decode(1, typeof(ArrayListFrame), 2007796681, null), 295, 351)
          && !EqualityChecker.AreEqual<string, string>(Password, StringResolver.Decode(1, typeof(EntryFactory.SignatureCalculator), 2007795201, null), 572, 580))
        return h;
      if (BerCodec.IsValidEncoding(h))
        return h;
      // Saved so the finally block restores Password even if the retry throws.
      string i = Password;
      try
      { Password = (EqualityChecker.AreEqual<string, string>(Password, StringResolver.Decode(0, typeof(PasswordDefaults), 2007796680, null), 300, 340)) ? StringResolver.Decode(3, typeof(ScaleBase), 2007795203, null) : StringResolver.Decode(5, typeof(AssemblyLoader), 2007796685, null);
        // Failures in the retry are swallowed, and its result replaces h only when it is valid
        // encoding; otherwise the first result is returned.
        byte[] p = DecryptCore(b, c, e);
        if (BerCodec.IsValidEncoding(p))
          h = p;
      }
      catch (Exception) { }
      finally { Password = i; }
      return h;
    }

    /// <summary>
    /// Picks a key length in bits from the algorithm identifier, derives key and IV from the
    /// password, a fixed salt and a count taken from the parameters, then runs the matching cipher.
    /// </summary>
    private byte[] DecryptCore(byte[] b, string c, Base64Decoder e)
        { 
      // An unrecognised identifier leaves 0 bits, which asks DeriveKey for a zero-length key.
      int h = 0;
      if (EqualityChecker.AreEqual<string, string>(c, NodeWriter.DecryptString(typeof(CipherAliases), 7, 2032565193, 'r'), 488, 400))
        h = 128;
      else if (EqualityChecker.AreEqual<string, string>(c, BlockTransformer.DecodeString(208581217, null, 16, 5), 593, 553))
        h = 40;
      else if (EqualityChecker.AreEqual<string, string>(c, MelmeTro.core.ConfigSetting.DecodeString(8, 233226577, typeof(StringResolver.DigestKey)), 521, 625))
        h = 192;
      else if (EqualityChecker.AreEqual<string, string>(c, NodeWriter.DecryptString(typeof(TextResourceEntry), 7, 2032565207, '\u00E9'), 944, 968))
        h = 128;
      else if (EqualityChecker.AreEqual<string, string>(c, NodeWriter.DecryptString(typeof(ByteStreamResource), 4, 2032565246, 'f'), 839, 831))
        h = 128;
      else if (EqualityChecker.AreEqual<string, string>(c, BlockTransformer.DecodeString(208581606, null, 9, 3), 855, 815))
        h = 40;
      // The algorithm parameters are re-encoded and decoded to reach the salt-like bytes and the
      // count.
      object i = e.ExtractResult();
      ReaderWriterEncoder p = new ReaderWriterEncoder();
      p.Decode(i as byte[]);
      KeyDeriver s = new KeyDeriver();
      s.SetKeyBytes(p.HeaderWriter.outputBuffer);
      s.SetSalt(MelmeTro.core.ConfigSetting.DecodeString(7, 233231657, typeof(DerDecoder)));
      s.SetPassword(Password);
      try
      { byte[] x = s.DeriveKey(p.BodyFramer.Number, h / 8);
        // The IV block is always 8 bytes, built with the same count.
        byte[] @as = s.BuildKeyBlock(p.BodyFramer.Number, 8);
        // These two identifiers are handed to CryptoStubs.EncryptUnsupported with the key instead
        // of a platform cipher.
        if (EqualityChecker.AreEqual<string, string>(c, NodeWriter.DecryptString(typeof(PathHelper.ConfigType), 5, 2032565195, 'V'), 714, 690)
            || EqualityChecker.AreEqual<string, string>(c, BlockTransformer.DecodeString(208581223, null, 20, 3), 156, 228))
          return CryptoStubs.EncryptUnsupported(b, x);
        System.IDisposable @do;
        // These identifiers use a cipher created by name in CBC mode with PKCS7 padding and no
        // explicit key size, so the derived key length sets it.
        if (EqualityChecker.AreEqual<string, string>(c, MelmeTro.core.ConfigSetting.DecodeString(6, 233226591, typeof(ValidityChecker)), 817, 841)
            || EqualityChecker.AreEqual<string, string>(c, NodeWriter.DecryptString(typeof(IChecksum), 2, 2032565202, '\\'), 849, 809))
        { @do = CryptoSetup.Create(CollectionVisitor.DecodeString(1539191781, 1, 6, '\u00DB'));
          CryptoSetup.SetPadding((SymmetricAlgorithm) @do, PaddingMode.PKCS7);
          CryptoSetup.SetMode((SymmetricAlgorithm) @do, CipherMode.CBC);
          object by = StringEquality.CreateDecryptor<SymmetricAlgorithm>((SymmetricAlgorithm) @do, x, @as, 490, '\u01E5');
          return ((ICryptoTransform) by).TransformFinalBlock(b, 0, b.Length);
        }
        // Any identifier not covered so far yields the shared empty array rather than an error.
        if (!EqualityChecker.AreEqual<string, string>(c, NodeWriter.DecryptString(typeof(StringEquality), 4, 2032565246, '\u00BE'), 380, 260)
            && !EqualityChecker.AreEqual<string, string>(c, BlockTransformer.DecodeString(208581603, null, 17, 6), 328, 304))
          return SettingsStore.emptyBytes;
        // The remaining identifiers set the key size from h, so it must agree with the derived key
        // length.
        @do = CryptoSetup.Create(AssemblyLoader.DecodeString(127055702, 8, null));
        CryptoSetup.SetPadding((SymmetricAlgorithm) @do, PaddingMode.PKCS7);
        CryptoSetup.SetMode((SymmetricAlgorithm) @do, CipherMode.CBC);
        CryptoSetup.SetKeySize((SymmetricAlgorithm) @do, h);
        ICryptoTransform decryptor = ((SymmetricAlgorithm) @do).CreateDecryptor(x, @as);
        return decryptor.TransformFinalBlock(b, 0, b.Length);
      }
      catch (System.Exception @if)
      { throw new DecodeException(@if, 271, NumberHelper.DecodeString(15, 6, 1108397494));
      }
    }

    /// <summary>
    /// Always throws; removing entries by name is not supported.
    /// </summary>
    public override void Discard(string b)
        {
      throw new DecodeException(702, ConstantLookup.DecodeString(0, 824811100, 3));
    }

    /// <summary>
    /// Exact match on the stored resource text; the first match is returned, null when none.
    /// </summary>
    private ServiceNameReader FindKeyEntry(string b)
        { for (int c = 0; c < keyStore.Chunks.Size(); c++)
      { ServiceNameReader e = (ServiceNameReader) keyStore.Chunks.Get(c);
        if (EqualityChecker.AreEqual<string, string>(e.resourceText, b, 465, 425)) 
          return e;
      }
      return null;
    }

    /// <summary>
    /// Decrypts the key for the named entry and re-encodes it in one of two encodings, chosen by
    /// the identifier ReadKey just stored. A name with no key entry throws code 289, and any
    /// failure inside is also reported as code 289.
    /// </summary>
    public override string ResolveValue(string b, string c)
        { ServiceNameReader h = this.FindKeyEntry(b);
      if (h == null) 
        throw new DecodeException(289, NumberHelper.DecodeString(12, 3, 1108397239));
      try
      { byte[] i = this.ReadKey(h.owner);
        if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, ErrorFormatter.DecodeString(3, 1143080717, c, 2), 487, 415))
          return (string) (object) DataConverter.ToText(DataConverter.Encode(i, CollectionVisitor.DecodeString(1539187387, 10, 1, '\u00A0')));
        if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, AssemblyLoader.DecodeSecondary('\u00BA', 695925995, 5, 6), 759, 655)) 
          return (string) (object) DataConverter.ToText(DataConverter.Encode(i, MelmeTro.core.ConfigSetting.DecodeString(0, 233226420, typeof(ServiceProbe))));
        // An identifier matching neither case returns a decoded string built with the name.
        return StringResolver.Decode(3, typeof(CollectionVisitor), 2007796683, b);
      }
      catch (System.Exception) {
        throw new DecodeException(289, NumberHelper.DecodeString(14, 3, 1108397239));
      }
    }

    /// <summary>
    /// Decrypts a key entry body, records its identifier in keyStore.FilePath, and returns bytes
    /// only for the two identifiers it knows, otherwise null.
    /// </summary>
    private byte[] ReadKey(CodecHelpers b)
        { byte[] c = null;
      if (b != null)
      { object e = ((TransferWorker) ((SizedEncoder) b).Encoder).Buffer.Oid;
        object h = ((SizedEncoder) b).Encoder.Codec;
        c = Decrypt(b.Writer.outputBuffer, e as string, h as Base64Decoder);
      }

      // With no owner, c is still null when it is decoded here.
      ChunkEncoder2 i = new ChunkEncoder2();
      i.Decode(c);
      this.keyStore.FilePath = ((TransferWorker) i.Payload).Buffer.Oid as string;
      // For this identifier the key is rebuilt into a fresh structure with Prefix.Number 0, the
      // same identifier and a copy of the trailer bytes, and the encoded result is returned.
      if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, ErrorFormatter.DecodeString(13, 1143080717, null, 2), 766, 646))
      { byte[] s = DataConverter.CopyBytes(i.Trailer.outputBuffer);
        i = new ChunkEncoder2();
        i.Prefix.Number = 0;
        ((TransferWorker) i.Payload).Buffer.Oid = keyStore.FilePath;
        i.Trailer.outputBuffer = s;
        return DataConverter.CopyBytes(i.ExtractResult());
      }
      // For this identifier the decrypted bytes are returned whole, as a copy.
      if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, AssemblyLoader.DecodeSecondary('\u00F1', 695925995, 5, 11), 92, 36))
        return DataConverter.CopyBytes(c);
      return null;
    }

    public override bool Exists(string b)
        { bool c = this.FindKeyEntry(b) != null;
      return c;
    }

    /// <summary>
    /// Returns the fallback text of the matching key entry, or a decoded string built with the name
    /// when none exists.
    /// </summary>
    public override string ReadValue(string b)
        { object c = this.FindKeyEntry(b);
      return (c as ServiceNameReader) != null ? (c as ServiceNameReader).fallbackText : StringResolver.Decode(5, typeof(RsaKeyBlock), 2007796685, b);
    }

    /// <summary>
    /// Classifies only the first key entry: 1 or 2 by identifier, -1 for any other identifier or
    /// when there are no key entries. It also overwrites keyStore.FilePath.
    /// </summary>
    public override int GetCount()
        { if (keyStore.Chunks.Size() <= 0) 
        return -1;
      CodecHelpers b = ((ServiceNameReader) keyStore.Chunks.Get(0)).owner;
      object e = ((TransferWorker) ((SizedEncoder) b).Encoder).Buffer.Oid;
      object h = ((SizedEncoder) b).Encoder.Codec;
      byte[] c = Decrypt(b.Writer.outputBuffer, e as string, h as Base64Decoder);
      ChunkEncoder2 i = new ChunkEncoder2();
      i.Decode(c);
      this.keyStore.FilePath = ((TransferWorker) i.Payload).Buffer.Oid as string;
      if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, ErrorFormatter.DecodeString(11, 1143080713, null, 6), 736, 664))
        return 1;
      if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, AssemblyLoader.DecodeSecondary('`', 695925993, 7, 2), 74, 50))
        return 2;
      return -1;
    }

    /// <summary>
    /// Builds a signing object from the named key entry. One identifier reads eight numeric
    /// components from the trailer; another combines three values from the payload parameters with
    /// one trailer value. Any other identifier returns null, and a missing entry or any failure
    /// throws code 289.
    /// </summary>
    public override IMacCalculator CreateRecord(string b, string c)
        { ServiceNameReader h = this.FindKeyEntry(b);
      if (h == null) 
        throw new DecodeException(289, NumberHelper.DecodeString(9, 0, 1108397236));
      try
      { 
        byte[] data = null;
        if (h.owner != null)
        { object e = ((TransferWorker) ((SizedEncoder) h.owner).Encoder).Buffer.Oid;
          object f = ((SizedEncoder) h.owner).Encoder.Codec;
          data = Decrypt(h.owner.Writer.outputBuffer, e as string, f as Base64Decoder);
        }
        ChunkEncoder2 i = new ChunkEncoder2();
        i.Decode(data);
        this.keyStore.FilePath = ((TransferWorker) i.Payload).Buffer.Oid as string;
        object keyParams;
        if (EqualityChecker.AreEqual<string, string>(keyStore.FilePath, ErrorFormatter.DecodeString(14, 1143080712, null, 7), 931, 987))
        { StreamEncoder p = new StreamEncoder();
          p.Decode(i.Trailer.outputBuffer);
          // Each component is wrapped as a BitReader with the same first argument, in the order
          // the constructor of ExtendedBinding takes them.
          BitReader x = new BitReader(1, p.DataWriter.outputBuffer);
          BitReader @as = new BitReader(1, p.LengthWriter.outputBuffer);
          BitReader by = new BitReader(1, p.ChecksumWriter.outputBuffer);
          BitReader prime = new BitReader(1, p.PrimeWriter.outputBuffer);
          BitReader flag = new BitReader(1, p.FlagWriter.outputBuffer);
          BitReader exponent = new BitReader(1, p.ExponentWriter.outputBuffer);
          BitReader trailer = new BitReader(1, p.TrailerWriter.outputBuffer);
          BitReader coefficient = new BitReader(1, p.CoefficientWriter.outputBuffer);
          keyParams = new ExtendedBinding(x, @as, by, prime, flag, exponent, trailer, coefficient);
          // The client is opened by a decoded name and asked for a writer built from these
          // parameters.
          object rsaClient = ClientBase.Open(AssemblyLoader.DecodeString(127051339, 3, null));
          return (object) ((ClientBase) rsaClient).CreateWriter(keyParams as ActionBase) as IMacCalculator;
        }
        // Anything that is neither this identifier nor the one above returns null without error.
        if (!EqualityChecker.AreEqual<string, string>(keyStore.FilePath, AssemblyLoader.DecodeSecondary(';', 695925994, 4, 2), 836, 828))
          return null;
        StageChain qt = new StageChain();
        // The three parameter values come from the payload's own parameters, not from the trailer.
        qt.Decode(((TransferWorker) i.Payload).Codec.ExtractResult());
        ListInserter qu = new ListInserter();
        qu.Decode(i.Trailer.outputBuffer);
        BitReader qv = new BitReader(1, qu.outputBuffer);
        BitReader first = new BitReader(1, qt.FirstStage.outputBuffer);
        BitReader second = new BitReader(1, qt.SecondStage.outputBuffer);
        BitReader third = new BitReader(1, qt.ThirdStage.outputBuffer);
        keyParams = new DialogHelper(qv, first, second, third);
        object dsaClient = ClientBase.Open(StringResolver.Decode(0, typeof(EntryFactory.RefTriple), 2007794777, b));
        return (object) ((ClientBase) dsaClient).CreateWriter(keyParams as ActionBase) as IMacCalculator;
      }
      catch (System.Exception) {
        throw new DecodeException(289, NumberHelper.DecodeString(7, 3, 1108397239));
      }
    }

    /// <summary>
    /// Logs each entry's encoded key, name, alias and description, and whether a key entry exists
    /// under the entry's Name.
    /// </summary>
    public override void WriteEntries(CertificateStore b)
        { for (int c = 0; c < Entries.Size(); c++)
      { FallbackWriter e = ((ConvertedItem) Entries.Get(c)).Content;
        b.LogWrite(DataConverter.Encode(GetEntryKey(e), AssemblyLoader.DecodeSecondary('\u00E0', 695925666, 3, 4)), ConverterBase.GetEntryName(e), GetEntryAlias(e), this.GetEntryDescription(e), Exists(((ConvertedItem) Entries.Get(c)).Name));
      }
    }

    /// <summary>
    /// Same matching as LookupName, except a key byte match stops the scan at once; with no match
    /// it returns null instead of throwing.
    /// </summary>
    public override IDecoder FindNode(string b, byte[] c)
        { ConvertedItem h = null;
      for (int e = 0; e < Entries.Size(); e++)
      { ConvertedItem i = (ConvertedItem) Entries.Get(e);
        if (EqualityChecker.AreEqual<string, string>(b, NumberHelper.DecodeString(5, 1, 1108394521), 836, 828))
          h = i;
        else if (StringEquality.IndexOf<string, string>(ConverterBase.GetEntryName(i.Content), b, 155, 174) > -1)
          h = i;
        if (DataConverter.BytesEqual(c, GetEntryKey(i.Content)))
        { h = i;
          break;
        }
      }
      if (h == null) 
        return (IDecoder) null;
      return (IDecoder) this.CreateReader(h.Content);
    }

    /// <summary>
    /// Encodes the current data with the stored Password. For source kind 2 it writes to the file
    /// path kept in SourceData; otherwise the new bytes replace SourceData.
    /// </summary>
    public override void SaveOutput(string b, int c, int e, int h, AlgorithmIdentifier i, ConfigWrapper p, MelmeTro.core.j2cs.JavaVector s, string x, int @as, string by)
        { object output = null;
      try
      { output = AlgorithmFactory.CreateLicenseBlob(b, c, Password, e, h, i, p, s, @as, by);
        if (SourceType == 2)
        { MelmeTro.core.j2cs.CoreStream stream = new FileWriterStream(DataConverter.GetText(SourceData));
          ((FileWriterStream) stream).Write(output as byte[]);
          ((FileWriterStream) stream).Close();
        }
        else
          SourceData = DataConverter.CopyBytes((byte[]) output);
      }
      catch (System.Exception AP5)
      { object s1 = AP5;
        // Any failure is reported as code 291 with the original message.
        throw new DecodeException(291, DecodeException.GetMessage((System.Exception) s1));
      }
    }

    /// <summary>
    /// Runs once before the type is first used, so the resolver is registered before any loading.
    /// </summary>
    static ResourceLoader2() {
      PacketCodec.RegisterResourceResolver();
    }

    /// <summary>
    /// Returns b[c] only when e XOR h equals 72, for example e 'H' (72) with h 0; otherwise null.
    /// </summary>
    internal static System.Text.RegularExpressions.Capture GetCapture<T0>(T0 b, int c, char e, short h) where T0 : System.Text.RegularExpressions.CaptureCollection {
      object p = null;
      int i = 0;
      if (((((int) e ^ (int) h) - 72) ^ i) == 0)
        p = ((System.Text.RegularExpressions.CaptureCollection) b)[c];
      return (p) as System.Text.RegularExpressions.Capture;
    }

    /// <summary>
    /// Returns the position of c at or after e only when i XOR h equals 48; otherwise 3.
    /// </summary>
    internal static int IndexOfChar<T0>(T0 b, char c, int e, int h, char i) where T0 : class {
      int s = 3;
      int p = 0;
      if (((((int) i ^ (int) h) - 48) ^ p) == 0)
        s = ((string) (object) b).IndexOf(c, e);
      return s;
    }

    /// <summary>
    /// key is (e XOR c) minus 121: 0 gets the chain for b, 1 gets a chain element, and any other
    /// value returns b unchanged.
    /// </summary>
    internal static nint GetCertChain(nint b, int c, char e) {
      nint i = b;
      int h = 0;
      int key = (((int) e ^ (int) c) - 121) ^ h;
      if (key == 0)
        i = nsoftware.Sys.Internal.Public.CertMgrLib.GetChain(b);
      else if (key == 1)
        i = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainElem(b);
      return i;
    }
  }
}
