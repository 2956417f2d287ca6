/*
 * Keeps static newline byte buffers and a global enable/verbose state, and gives each instance a
 * TextSettings store plus a slot for a pending exception. The static constructor fills the buffers
 * and may turn on Initialized, which then limits what Configure accepts. Instances lock on their
 * Value object: SetException records an error, and RethrowPending later throws it once and clears
 * it. GetSettingValue sends a ConfigSetting either to a query, which returns the current value as
 * text, or to an update of the static flags or the store. The remaining methods are ordinal string
 * comparisons, optionally normalized or cut to a length limit.
 */
using System;

using MelmeTro.core.j2cs;

namespace Ciphers {
#pragma warning disable 1591

internal class SettingNode : System.IDisposable {
  protected static bool Initialized=false;
  public static byte[] EmptyBuffer;
  public static char[] EmptyChars;
  public static byte[] CarriageReturn;
  public static byte[] LineFeed;
  public static byte[] CrLfBytes;
  public static byte[] NewlineSequence;
  public static string NewLineText;
  public static byte[] NewLineBytes;
  public static string DefaultSettingName;
  public static bool IsEnabled;
  public static bool IsVerbose;

  public static System.Boolean GetInitialized () {
    return Initialized;
  }

  /// <summary>
  /// True only for the Win32S, Win32Windows and WinCE platform IDs.
  /// </summary>
  public static System.Boolean IsLegacyPlatform () {
    System.PlatformID platform=System.Environment.OSVersion.Platform;
    return platform==System.PlatformID.Win32S
      || platform==System.PlatformID.Win32Windows
      || platform==System.PlatformID.WinCE;
  }

  /// <summary>
  /// Disabling is always accepted, but enabling throws once Initialized is set on a non-legacy
  /// platform. For example, after the static constructor resolves its type on Win32NT, IsEnabled
  /// starts false and Configure(true) throws code 702.
  /// </summary>
  public static void Configure (System.Boolean enabled) {
    if (enabled && GetInitialized() && !IsLegacyPlatform())
      throw new TextCodecException(702, SecureBlobLoader.DecodeString(0, 1889562510, '\u0090'));
    IsEnabled=enabled;
  }

  [System.Security.SecuritySafeCritical]
  static SettingNode() {
    // Runs before any field is filled, so the resolver is registered before the decode calls
    // further down.
    ResourceProvider.RegisterResourceResolver();
    Initialized=false;
    EmptyBuffer=new byte[0];
    EmptyChars=new char[0];
    CarriageReturn=new byte[1];
    LineFeed=new byte[1];
    CrLfBytes=new byte[2];
    // Holds two CR LF pairs in a row: 13, 10, 13, 10.
    NewlineSequence=new byte[4];
    IsEnabled=true;
    IsVerbose=false;
    CarriageReturn[0]=13;
    LineFeed[0]=10;
    CrLfBytes[0]=13;
    CrLfBytes[1]=10;
    NewlineSequence[0]=13;
    NewlineSequence[1]=10;
    NewlineSequence[2]=13;
    NewlineSequence[3]=10;
    NewLineText=StringResolver.DecodeString(null, 2, null, 985241333);
    NewLineBytes=ByteConverter.EncodeDefault(NewLineText);
    DefaultSettingName=Program.DecryptString(620696347, typeof(Sha384Provider), 7, null);
    // Any exception from this lookup is swallowed, so the type initializer carries on to the type
    // check below.
    try {
      DsaKeyData.GetConfigSection<System.String>(StringTable.DecodeString(1115147793, 3, null), 942, 'λ');
    }
    catch (System.Exception) { }
    System.Type resolved=ListWriter.ResolveType<System.String>(StringTable2.DecodeString(1617506107, typeof(BlockCipherTransform2), 4), 494, 454);
    // Only a resolved type switches the class into Initialized mode, where IsEnabled follows
    // IsLegacyPlatform instead of the default true.
    if (resolved!=null) {
      Initialized=true;
      IsEnabled=IsLegacyPlatform();
    }
  }

  public bool Active=false;
  protected internal TextSettings store=new TextSettings(false);
  protected internal TextCodecException FirstException=null;
  protected internal TextCodecException SecondException=null;
  protected internal bool Disposed=false;
  protected internal System.Object Value=null;
  protected internal bool Reserved=false;
  /// <summary>
  /// SetValue runs first, so a null value throws before anything else. It also gives the instance a
  /// non-null lock object for SetException and RethrowPending. The store starts in mode
  /// GetEncodingKind().
  /// </summary>
  protected internal SettingNode(System.Object value) {
    this.SetValue(value);
    this.SetIntValue(this.GetEncodingKind());
  }
  /// <summary>
  /// Swallows every exception so that finalization never fails.
  /// </summary>
  ~SettingNode() {
    try {
      this.Dispose();
    }
    catch { }
  }
  public void Dispose() {
    try {
      // Passes true on the first call and false once Disposed is set, so overrides can tell a
      // repeat call apart.
      this.OnDisposing(!Disposed);
    }
    finally {
      // Set in finally, so the node counts as disposed even if OnDisposing throws.
      this.Disposed=true;
      XteaAlgorithm.ReleaseResources<System.Object>(this, 381, 374);
    }
  }
  public virtual void OnDisposing (System.Boolean disposing) {
  }
  public void SetValue (System.Object value) {
    if( value==null )
      throw new TextCodecException(202, StringTable2.DecodeString(1617506056, typeof(global::MelmeTro.core.j2cs.MD2CryptoServiceProvider), 6));
    this.Value=value;
  }
  ///<summary>
  /// Get the client's text encoding
  ///</summary>
  ///<returns>
  /// An int value indicating the client encoding
  /// <ul>
  /// <li> 0 --- any other code page </li>
  /// <li> 1 --- 932 Shift-JIS </li>
  /// </ul>
  ///</returns>
  protected internal virtual int GetEncodingKind () {
    // Returns 1 only when the code page reported for the encoding is 932, and 0 for any other code
    // page.
    int kind=0;
    if (global::MelmeTro.core.j2cs.JavaArrayList.GetCodePage<System.Text.Encoding>(ByteConverter.GetUtf8Encoding(), 513, 554) == 932)
      kind=1;
    return kind;
  }
  public virtual void OnChanged (System.Boolean changed) {
  }
  /// <summary>
  /// The base class never reports changes.
  /// </summary>
  public virtual System.Boolean IsDirty () {
    System.Boolean dirty=false;
    System.Boolean result=dirty; 
    return result;
  }
  public virtual void SetIntValue (System.Int32 value) {
    store.Configure(value);
  }
  public virtual System.Int32 GetIntValue () {
    System.Int32 result;
    result=store.GetMode();
    return result;
  }
  public virtual void SetStringValue (System.String value) {
    store.SplitAtSeparator(value);
  }
  public virtual System.String GetStringValue () {
    System.Object value=store.GetValue();
    return (System.String)value;
  }
  /// <summary>
  /// A null argument clears the pending error. Otherwise only the first error is kept until it is
  /// cleared. An error that is not a TextCodecException is wrapped in one.
  /// </summary>
  public virtual void SetException (System.Exception exception) {
    System.Boolean lockTaken=false;
    System.Object lockObject=Value;
    try {
      KeyDeriver.EnterLock<System.Object>(lockObject, ref lockTaken, 'º', 255);
      if (null==exception)
        FirstException=null;
      else if (FirstException==null)
        FirstException=(exception as TextCodecException)??new TextCodecException(exception);
    }
    finally {
      if (lockTaken)
        SubMainForm.ReleaseLock<System.Object>(lockObject, 674, 718);
    }
  }
  /// <summary>
  /// Throws at most one stored error per call, always clearing it first. The throw leaves the
  /// method, so SecondException is only reached on a call where FirstException is null. With both
  /// set, the first call throws FirstException and the next call throws SecondException.
  /// </summary>
  protected internal void RethrowPending () {
    System.Boolean lockTaken=false;
    System.Object lockObject=Value;
    try {
      KeyDeriver.EnterLock<System.Object>(lockObject, ref lockTaken, 'ǩ', 428);
      {
        if(null!=FirstException) {
          try {
            throw FirstException;
          }
          finally {
            FirstException=null;
          }
        }
      }
      {
        if(null!=SecondException) {
          try {
            throw SecondException;
          }
          finally {
            SecondException=null;
          }
        }
      }
    }
    finally {
      {
        // Runs after the throw as well, so the lock is never left held.
        if (lockTaken)
          SubMainForm.ReleaseLock<System.Object>(lockObject, 15, 99);
      }
    }
  }
  /// <summary>
  /// Each branch either answers a query with the current value or applies the new value. An update
  /// falls through to a fixed return string, and a name that matches no branch throws code 202 with
  /// the property name in the message.
  /// </summary>
  protected internal virtual System.String GetSettingValue (global::MelmeTro.core.ConfigSetting setting) {
    if(setting.Matches(StringResolver.DecodeString(null, 8, null, 985241338))) {
      if(setting.IsQuery())
        return KeyStore.DecodeText<System.Object>(IsEnabled, 539, 'ɔ') as System.String;
      Configure(setting.GetValueAsBoolean());
    }
    else if(setting.Matches(SecureBlobLoader.DecodeString(8, 1889562453, '¡'))
      || setting.Matches(Program.DecryptString(620696346, typeof(KeyedBlockEncryptor), 2, null))) {
      if(setting.IsQuery())
        return KeyStore.DecodeText<System.Object>(!IsEnabled, 700, '˳') as System.String;
      // These names hold the inverse of IsEnabled, so true disables and Configure's restriction
      // still applies.
      Configure(!setting.GetValueAsBoolean());
    }
    else if(setting.Matches(StringDecoder.DecodeString(657493710, typeof(BundleReader), 6))) {
      if(setting.IsQuery())
        return KeyStore.DecodeText<System.Object>(IsVerbose, 101, '*') as System.String;
      IsVerbose=setting.GetValueAsBoolean();
      // Turning verbose output on or off also resets AlgorithmRegistry with the new flag.
      AlgorithmRegistry.Reset(IsVerbose);
    }
    else if(setting.Matches(EncodedRecord.DecodeString(null, 2130589989, 1, 2))) {
      if(setting.IsQuery())
        return AlgorithmRegistry.GetInstance().GetName();
      AlgorithmRegistry.Apply(setting.GetValue());
    }
    else if(setting.Matches(StringTable2.DecodeString(1617506147, typeof(Sha224Provider), 4))
      || setting.Matches(EncodedRecord.DecodeString(null, 2130590002, 7, 4))) {
      if(setting.IsQuery())
        return this.GetStringValue();
      this.SetStringValue(setting.GetValueAsString());
    }
    else if(setting.Matches(StringTable.DecodeString(1115146711, 1, null))) {
      if(setting.IsQuery())
        return KeyStore.DecodeText<System.Object>(this.GetIntValue(), 247, '¸') as System.String;
      this.SetIntValue(setting.GetValueAsInteger());
    }
    else
      throw new TextCodecException(202, CertificateSlot.ResolveString(11L, 4, 417225218)+setting.GetProperty()+Program.DecryptString(620696354, typeof(SymmetricCipher), 2, null));
    return StringTable.DecodeString(1115147796, 6, null);
  }
  public System.String GetSetting (System.String name) {
    return this.GetSettingValue(new global::MelmeTro.core.ConfigSetting(name)) as System.String;
  }
  public virtual void SetNamedInt (System.Int32 value, System.String name) {
  }
  public virtual System.Int32 Compare (System.String left, System.String right)  {
    System.Int32 result=string.CompareOrdinal(left, right) ;
    return result;
  }
  /// <summary>
  /// Both sides pass through NormalizeName before the ordinal comparison.
  /// </summary>
  public virtual System.Int32 CompareTrimmed (System.String left, System.String right) {
    System.Int32 result;
    result=Compare(CipherHelpers.NormalizeName<System.String>(left, 526, 545), CipherHelpers.NormalizeName<System.String>(right, 471, 504));
    return result;
  }
  /// <summary>
  /// Each string's length is capped at limit via MinOf before the ordinal comparison. Only the left
  /// string goes through NormalizeName, while the right one is lowercased with ToLower.
  /// </summary>
  public virtual System.Int32 CompareLimited (System.String left, System.String right, System.Int32 limit)  {
    System.Int32 leftLength=ReflectionHelper.MinOf(left.Length, limit, 824, 843),
      rightLength=ReflectionHelper.MinOf(right.Length, limit, 199, 180),
      result=Compare(ByteConverter.SubstringRange(CipherHelpers.NormalizeName<System.String>(left, 293, 266), 0, leftLength), ByteConverter.SubstringRange(right.ToLower(), 0, rightLength));
    return result;
  }
  /// <summary>
  /// Works like CompareLimited but leaves both strings as they are, so case counts.
  /// </summary>
  public virtual System.Int32 CompareSegments (System.String left, System.String right, System.Int32 limit) {
    System.Int32 leftLength=ReflectionHelper.MinOf(left.Length, limit, 31, 108),
      rightLength=ReflectionHelper.MinOf(right.Length, limit, 961, 946),
      result=Compare(ByteConverter.SubstringRange(left, 0, leftLength), ByteConverter.SubstringRange(right, 0, rightLength));
    return result;
  }
}

#pragma warning restore 1591
}
