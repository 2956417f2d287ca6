/*
 * Holds per-instance settings for a codec object: an integer mode and a text value kept in a value
 * store, an enabled flag, and a deferred error slot. The constructor binds a non-null target
 * object, which later serves as the lock for error handling, then seeds the mode from
 * GetInitialMode. ReadSettingValue matches a named setting and either updates state or reports it,
 * and throws DecodeException code 202 for names it does not recognise. The static constructor
 * fills the newline byte arrays and resolves configuration names once, when the type is first
 * used, and may switch IsEnabled off at that point.
 */
namespace Codec {
  using System;
  using System.Reflection;
  using MelmeTro.core;
  internal class SettingHandler {
    /// <summary>
    /// Set to true only by the static constructor, in the same step that turns IsEnabled off.
    /// </summary>
    protected static bool IsReady = false;
    public static byte[] EmptyBytes = new byte[ 0];
    public static char[] EmptyChars = new char[ 0];
    /// <summary>
    /// These four arrays are filled in the static constructor: CR is 13, LF is 10, NewLineBytes is
    /// CR LF and DoubleNewLine is CR LF CR LF.
    /// </summary>
    public static byte[] CarriageReturn = new byte[1];
    public static byte[] LineFeed = new byte[1];
    public static byte[] NewLineBytes = new byte[2];
    public static byte[] DoubleNewLine = new byte[4];
    public bool IsOpen = false;
    protected internal ValueHolder Store = new ValueHolder(false);
    /// <summary>
    /// Keeps the first error recorded since it was last cleared; SetPendingError ignores later
    /// non-null errors until ThrowPendingErrors or a null argument resets it.
    /// </summary>
    protected internal DecodeException PendingError = null;
    protected internal DecodeException PendingFault = null;
    protected internal bool IsFinished = false;
    protected internal object Target = null;
    internal char Delimiter;
    internal bool HasChanged;
    public static string ConfigName;
    public static byte[] ConfigNameBytes;
    public static string ConfigPath;
    public static bool IsEnabled = true;
    public static bool IsDisposed;
    /// <summary>
    /// SetTarget runs first so Target is non-null before any lock uses it; GetInitialMode is
    /// virtual, so an override runs here before the derived constructor body has run.
    /// </summary>
    protected internal SettingHandler(object b) {
      SetTarget(
      b);
      SetIntValue(
      GetInitialMode());
    }

    public void SetTarget(object b) {
      // A null target is refused with code 202, since lock(Target) would otherwise fail later.
      if (
      null == b) {
        throw new
        DecodeException(202 ,
        BlockTransformer.DecodeString(208580490 ,
        null , 4 , 7));
      }
      Target = b;
    }

    static SettingHandler() {
      PacketCodec.RegisterResourceResolver();
      IsDisposed = false;
      CarriageReturn[0] = 13;
      LineFeed[0] = 10;
      NewLineBytes[0] = 13;
      NewLineBytes[1] = 10;
      DoubleNewLine[0] = 13;
      DoubleNewLine[1] = 10;
      DoubleNewLine[2] = 13;
      DoubleNewLine[3] = 10;
      ConfigName = BlockTransformer.DecodeString(
      208576575 ,
      null ,
      26 ,
      8);
      ConfigNameBytes = DataConverter.ႷႰ(ConfigName);
      ConfigPath = ConstantLookup.Ⴍ(3,
      824807709 ,
      30);
      // Any exception from this configuration read is swallowed, so a failure here does not stop
      // the type from loading.
      try {
        CertificateLoader.ReadConfigSection<
        string>(StringResolver.Decode(4 ,
        typeof(EntryFactory.SignatureCalculator) ,
        2007796684 , null) , 201 ,
        'í');
      }
      catch (System.Exception) {
      }
      // A non-null lookup result marks the type ready and disables it for all instances.
      if (
      SignatureState.Ⴅ<string>(
      BlockTransformer.DecodeString(208580504 ,
      null , 0 , 4) , 832 , 817) != null) {
        IsReady = true;
        IsEnabled = false;
      }
    }

    protected internal virtual int GetInitialMode() {
      int result = 0;
      // The mode is 1 only when the code page obtained here equals 932; every other value gives 0.
      if (932 ==
      EncodingHelper.GetCodePage<System.Text.Encoding>(DataConverter.ႭႥ() ,
      945 , 967)) {
        result = 1;
      }
      else {
        result = 0;
      }
      return result;
    }

    public virtual void SetFlag(bool b) {
    }

    public virtual void SetIntValue(int b) {
      Store.ႠႳ(b);
    }

    public virtual int GetIntValue() {
      int value = 0;
      value = Store.ႨႳ();
      return value;
    }

    public virtual void SetTextValue(string b) {
      Store.ႠႠ(b);
    }

    public virtual string GetTextValue() {
      System.IComparable value = null;
      value = Store.ႨႨ();
      // Yields null when the stored value is not a string.
      return value as string;
    }

    public virtual void SetPendingError(
    System.Exception b) {
      // Locking on Target serialises this with ThrowPendingErrors on the same object.
      lock (Target) {
        if (
        null == b) {
          PendingError = null;
        }
        else if (
        null == PendingError) {
          PendingError =
          (b is DecodeException ? (DecodeException) b : new DecodeException(b));
        }
      }
    }

    protected internal void ThrowPendingErrors() {
      lock (Target) {
        if (PendingError != null) {
          // The finally block clears the slot before the exception leaves, so each stored error is
          // thrown only once.
          try {
            throw PendingError;
          }
          finally {
            PendingError = null;
          }
        }
        // This is reached only when no PendingError was set; if both are set, the first call
        // throws the error and a later call throws the fault.
        if (PendingFault != null) {
          try {
            throw PendingFault;
          }
          finally {
            PendingFault = null;
          }
        }
      }
    }

    protected internal virtual string ReadSettingValue(MelmeTro.core.ConfigSetting b) {
      object value = null;
      // The first two names are inverses: assigning true through the first sets IsEnabled to true,
      // while assigning true through the second sets it to false; queries return a label combined
      // with the current value.
      if (b.Matches(StringResolver.Decode(3 ,
      typeof(SetupWizardPage) , 2007795482 ,
      null))) {
        if (!b.IsQuery()) {
          IsEnabled =
          b.GetValueAsBoolean();
          value =
          StringResolver.Decode(5 ,
          typeof(MelmeTro.core.MySplitLine) ,
          2007796685 , null);
        }
        else {
          value =
          TextResourceEntry.ConcatenateValues<object , object>(StringResolver.Decode(3 ,
          typeof(ProviderHandleA) ,
          2007796683 , null) ,
          (object )IsEnabled , 1012 , 1013);
        }
      }
      else if (
      b.Matches(StringResolver.Decode(0 ,
      typeof(StringResolver.CompositeKey) , 2007795490 ,
      null))) {
        if (!b.IsQuery()) {
          IsEnabled = !b.GetValueAsBoolean();
          value =
          StringResolver.Decode(5 ,
          typeof(MelmeTro.core.MySplitLine) ,
          2007796685 , null);
        }
        else {
          value =
          TextResourceEntry.ConcatenateValues<object , object>(StringResolver.Decode(2 ,
          typeof(TextHelper) ,
          2007796682 , null) ,
          (object )!IsEnabled , 979 , 978);
        }
      }
      else if (
      b.Matches(StringResolver.Decode(7 ,
      typeof(ObjectIdentifierValue) , 2007795405 ,
      null))) {
        // This name always stores the text, whether or not the setting is a query.
        SetTextValue(b.GetValueAsString());
        value =
        StringResolver.Decode(5 ,
        typeof(MelmeTro.core.MySplitLine) ,
        2007796685 , null);
      }
      else if (
      b.Matches(NodeWriter.DecryptString(typeof(
      ListViewFlagSetter) , 7 , 2032559280 ,
      '\u00B8'))) {
        // This name is read-only: an assignment throws code 202 with the property name, and a
        // query returns the stored text.
        if (!b.IsQuery()) {
          throw new
          DecodeException(202 ,
          CodecProcessor.ConcatText<
          string , string ,
          string>(
          CollectionVisitor.DecodeString(1539193291 , 3 ,
          1 , '\u0010') ,
          b.GetProperty() ,
          BlockTransformer.DecodeString(208580167 ,
          null , 16 , 5) ,
          533 , 555));
        }
        else {
          value = GetTextValue();
        }
      }
      else if (
      b.Matches(ConstantLookup.Ⴍ(8 ,
      824810511 , 31))) {
        // An assignment stores the integer mode; a query returns a label combined with
        // GetIntValue.
        if (!b.IsQuery()) {
          SetIntValue(b.GetValueAsInteger());
          value =
          StringResolver.Decode(5 ,
          typeof(MelmeTro.core.MySplitLine) ,
          2007796685 , null);
        }
        else {
          value =
          TextResourceEntry.ConcatenateValues<object , object>(StringResolver.Decode(1 ,
          typeof(ReverseStage) ,
          2007796681 , null) ,
          (object )GetIntValue(), 492 ,
          493);
        }
      }
      else {
        // Unmatched names fail with the same code 202 message that the read-only branch uses.
        throw new
        DecodeException(202 ,
        CodecProcessor.ConcatText<
        string , string ,
        string>(
        CollectionVisitor.DecodeString(1539193291 , 3 ,
        1 , '\u0010') ,
        b.GetProperty() ,
        BlockTransformer.DecodeString(208580167 ,
        null , 16 , 5) ,
        533 , 555));
      }
      return value as string;
    }

    public void ReportError(
    DecodeException b) {
      // A null error is still reported, with code 0 and a fixed message.
      if (null != b) {
        WriteAt(b.ႰႠ() , b.ႰႷ());
      }
      else {
        WriteAt(0 ,
        NumberHelper.Ⴅ(1 , 3 , 1108394903));
      }
    }

    public virtual void WriteAt(
    int b , string c) {
      // The base version discards every report; subclasses override it to receive them.
      return;
    }

    public virtual int WritePair(
    string b , string c) {
      int result = 0;
      result = MelmeTro.core.j2cs.JavaHashtable.Ⴐ<string , string>(b , c , 261 ,
      348);
      return result;
    }

    public virtual int CompareStrings(
    string b , string c) {
      int result = 0;
      result =
      ServiceStatusMonitor.TransformString<string>(b , 350 , '\u0164')
      .CompareTo(
      ServiceStatusMonitor.TransformString<string>(c , 796 ,
      '\u0326'));
      return result;
    }

    public virtual int ComparePrefix(
    string b , string c , int e) {
      int result = 0;
      // The character count taken from each side is the smaller of a value derived from that
      // string and e, and both substrings start at index 0.
      int count =
      RegexPattern.MinOf(Block120.Ⴄ<
      string>(b , 716 , 735) ,
      e , 554 , 529);
      int count2 =
      RegexPattern.MinOf(Block120.Ⴄ<
      string>(c , 837 , 854) ,
      e , 1001 , 978);
      result =
      DataConverter.ႥႳ(b , 0 , count)
      .CompareTo(
      DataConverter.ႥႳ(c , 0 , count2));
      return result;
    }
  }
}
