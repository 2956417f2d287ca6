/*
 * Hands out decoders and MAC calculators by input type: CreateReader accepts only a SessionWrapper
 * and wraps it in DescriptorRuleSet, and CreateWriter accepts only a RoleGuard and wraps it in
 * ObjectRuleSet. Each nested set keeps a session plus one more value taken at construction,
 * exposes both, and compares by runtime type and those two values. Every static constructor calls
 * PacketCodec.RegisterResourceResolver before the type is first used. LoadAccessRules passes
 * straight through to CommonObjectSecurity.GetAccessRules, guarded by a character check.
 */
using System;
using System.Security.AccessControl;

namespace Codec {
  sealed class AccessRuleProvider : ClientBase {
    internal AccessRuleProvider() : base(null) {
    }

    internal AccessRuleProvider(string b) : base(b) {
    }

    /// <summary>
    /// A null argument fails the is test too, so null and every other ActionBase subtype end in the
    /// thrown Exception.
    /// </summary>
    public override IDecoder CreateReader(ActionBase b) {
      bool c;
      c = b is SessionWrapper;
      if (!c) {
        throw new Exception(ConstantLookup.GetString(4, 824803789, 19));
      }

      return new DescriptorRuleSet((SessionWrapper) b);
    }

    /// <summary>
    /// As with CreateReader, null or any type other than RoleGuard throws before anything is built.
    /// </summary>
    public override IMacCalculator CreateWriter(ActionBase b) {
      bool c;
      c = b is RoleGuard;
      if (!c) {
        throw new Exception(ConstantLookup.GetString(8, 824803777, 7));
      }

      return new ObjectRuleSet((RoleGuard) b);
    }

    static AccessRuleProvider() {
      PacketCodec.RegisterResourceResolver();
    }

    sealed class DescriptorRuleSet : IArchiveSession, IDecoder, IChecksum, IEntryProvider {
      SessionContext session = null;
      Bounds bounds = null;

      /// <summary>
      /// Keeps whatever GetSession and GetStorage return; the checksum, hash and equality below all
      /// read these two fields.
      /// </summary>
      internal DescriptorRuleSet(SessionWrapper b) {
        session = b.GetSession();
        bounds = b.GetStorage();
      }

      public SessionContext GetEntries() {
        return session;
      }

      public Bounds BeginSession() {
        return bounds;
      }

      /// <summary>
      /// Runs two encoder passes: the first writes a constant value and the integer code resolved
      /// from the session, and the second wraps those bytes under tag 48 and then adds, under tag
      /// 3, a digest of the bounds' start and end bytes mixed with the same code.
      /// </summary>
      public byte[] ComputeChecksum() {
        BerCodec c;
        c = new BerCodec();
        c.WriteValue(NumberHelper.GetValue(12, 1, 1108397639));
        // The code is resolved once and reused, so the encoded integer and the digest always
        // agree.
        int e = SettingsLoaderBase.ResolveCode(session);
        c.WriteValue(SignatureWriter.EncodeInteger(e));
        byte[] h = c.EncodeToBytes() as byte[];
        c = new BerCodec();
        c.WriteTagged(h, 48);
        c.WriteTagged(SettingsLoaderBase.ComputeDigest(bounds.GetStart().ToByteArray(), bounds.GetEnd().ToByteArray(), e), 3);
        c.Finish();
        byte[] b = c.EncodeToBytes() as byte[];
        return b;
      }

      public override int GetHashCode() {
        return StreamProcessor.ComputeHash<object>(session, '[', 108) << 5 + StreamProcessor.ComputeHash<object>(bounds, 'ɕ', 610);
      }

      /// <summary>
      /// Checks null, then reference identity, then matching runtime types; only after the type
      /// check is the cast to IArchiveSession done, followed by comparing sessions through the
      /// helper and bounds through Equals.
      /// </summary>
      public override bool Equals(object b) {
        bool c;
        bool e;
        c = null != b;
        if (!c) {
          e = false;
          return e;
        }

        c = this == b;
        if (c) {
          e = true;
          return e;
        }

        c = SessionHelper.GetObjectType<object>(b, 158, 'õ') != StageChain.ResolveType<object>(this, 917, 993);
        if (c) {
          e = false;
          return e;
        }

        IArchiveSession c1 = (IArchiveSession) b;
        bool h = MelmeTro.core.j2cs.DotNetOutputStream.Ⴍ<object, object>(c1.GetEntries(), session, ',', 33);
        if (h) {
          bool i = ((IArchiveSession) c1).BeginSession().Equals(bounds);
          return i;
        }

        e = false;
        return e;
      }

      static DescriptorRuleSet() {
        PacketCodec.RegisterResourceResolver();
      }
    }

    sealed class ObjectRuleSet : IArchiveCursor, IMacCalculator, IChecksum, IEntryProvider {
      SessionContext session;
      BlockDecryptor.ChainState state;

      internal ObjectRuleSet(RoleGuard b) {
        // The holder must exist before Value is set; the cast from GetScope throws
        // InvalidCastException if the scope is not a BitReader.
        state = new BlockDecryptor.ChainState();
        session = null;
        state.Value = null;
        session = b.GetSession();
        object c = (object) b.GetScope();
        state.Value = (BitReader) c;
      }

      public SessionContext GetEntries() {
        return session;
      }

      public BitReader NextCursor() {
        return state.Value;
      }

      /// <summary>
      /// This set yields no checksum bytes, unlike DescriptorRuleSet.
      /// </summary>
      public byte[] ComputeChecksum() {
        return null;
      }

      public override int GetHashCode() {
        return StreamProcessor.ComputeHash<object>(session, '\u0016', 33) << 5 + StreamProcessor.ComputeHash<object>(state.Value, 'Ǫ', 477);
      }

      /// <summary>
      /// Same sequence as DescriptorRuleSet.Equals, with the held BitReader taking the place of the
      /// bounds.
      /// </summary>
      public override bool Equals(object b) {
        bool c;
        bool e;
        c = null != b;
        if (!c) {
          e = false;
          return e;
        }

        c = this == b;
        if (c) {
          e = true;
          return e;
        }

        c = SessionHelper.GetObjectType<object>(b, 479, 'ƴ') != StageChain.ResolveType<object>(this, 304, 324);
        if (c) {
          e = false;
          return e;
        }

        IArchiveCursor c1 = (IArchiveCursor) b;
        bool h = MelmeTro.core.j2cs.DotNetOutputStream.Ⴍ<object, object>(c1.GetEntries(), session, 'ǜ', 465);
        if (h) {
          bool i = ((IArchiveCursor) c1).NextCursor().Equals(state.Value);
          return i;
        }

        e = false;
        return e;
      }

      static ObjectRuleSet() {
        PacketCodec.RegisterResourceResolver();
      }
    }

    internal sealed class RuleHolder {
      internal BitReader Owner;
      internal bool IsEnabled;

      internal RuleHolder() {
      }
    }

    internal static AuthorizationRuleCollection LoadAccessRules<T0, T1>(T0 b, bool c, bool e, T1 h, char i, char p)
      where T0 : CommonObjectSecurity
      where T1 : Type {
      AuthorizationRuleCollection x = null;
      if ((i ^ p) - 121 == 0) {
        x = b.GetAccessRules(c, e, h);
      }

      return x;
    }
  }
}
