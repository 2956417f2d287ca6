/*
 * Wraps three native engine objects (an options/writer object, a message object and a feed parser)
 * behind integer, string and index-based accessors, with one wrapper class per native object. Each
 * wrapper builds its native object in the constructor, passing itself and an owner that defaults
 * to itself. It then presets starting values with the same native calls its own setters use.
 * Setters and operations turn any EdiException into a ClientException, while plain getters call
 * the native object directly and let its exceptions pass unchanged. The Notify and On methods
 * forward callbacks to an optional sink given at construction and do nothing when it is null, and
 * Dispose releases the native object once, leaving the field null for any later accessor.
 */
using System;
using System.Security;
using System.Security.Permissions;
using ms=System.Windows.Forms;
namespace Archiving {
/// <summary>
/// Holds one native options object for its whole life and exposes write mode, format and line
/// ending both as integer codes and as upper-case names; the name forms only translate and delegate
/// to the code forms, so the native object receives integers alone.
/// </summary>
internal class WriterOptions : global::IWriterOptions, IWriterOptions, System.IDisposable {
 
 public WriterOptions():this(((SettingsSink)(null))) {
}
 public WriterOptions(SettingsSink sink):this(sink, ((object)(null))) {
}
 /// <summary>
 /// Created in the constructor and set back to null by Dispose; it also stays null if the native
 /// constructor throws, because that exception is swallowed.
 /// </summary>
 private NativeOptions nativeOptions=null;
 /// <summary>
 /// Optional receiver for NotifyItem, NotifyData and NotifyDetail; when it is null those callbacks
 /// are discarded.
 /// </summary>
 private SettingsSink sink=null;
 
 /// <summary>
 /// Passes this as the native object's first argument, and owner falls back to this when the caller
 /// gives none, as the two shorter constructors always do.
 /// </summary>
 public WriterOptions(SettingsSink sink, object owner) {
  this.sink = sink;
  // An EdiException from construction or presetting is dropped silently; if the native constructor
  // itself failed, nativeOptions remains null and later accessors throw NullReferenceException
  // instead of ClientException.
  try {
   this.nativeOptions = new NativeOptions(this, ((owner == null)? this:owner));
   // Presets use the same native calls that SetWriteModeCode(0), SetTextContent("") and
   // SetFormatCode(0) make, so a fresh object starts as if CREATE mode and AUTOMATIC format had
   // been set.
   this.nativeOptions.b(0);
   this.nativeOptions.D("");
   this.nativeOptions.P(0);
  }
  catch (EdiException) {
  }
 }
 
 /// <summary>
 /// Repeat calls do nothing because of the null check, and nulling the field afterwards makes any
 /// later accessor fail on the null reference rather than reach a released native object.
 /// </summary>
 public void Dispose() {
  Boolean isDisposed = (this.nativeOptions == null);
  if (!isDisposed) {
   this.nativeOptions.Dispose();
   this.nativeOptions = null;
  }
 }
 
 /// <summary>
 /// Returns the raw code with no range check and no catch, so a native EdiException escapes
 /// unconverted and an out-of-range code comes back as is; GetWriteMode is the checked form.
 /// </summary>
 public virtual Int32 GetWriteModeCode() {
  Int32 code = nativeOptions.j();
  return code;
 }
 
 /// <summary>
 /// Maps the code to its name: 0 CREATE, 1 OVERWRITE, 2 APPEND. Any other code, such as 3, raises
 /// an EdiException that the catch turns into a ClientException, as it does for an EdiException
 /// from the read itself.
 /// </summary>
 public virtual String GetWriteMode() {
  Int32 code;
  String mode;
  try {
   code = (this.GetWriteModeCode());
   switch (code) {
    case 0:
     mode = "CREATE";
     break;
    case 1:
     mode = "OVERWRITE";
     break;
    case 2:
     mode = "APPEND";
     break;
    default:
     throw new EdiException(("The Enum value \'"+(code.ToString()+ "\' is invalid.")));
   }
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
  return mode;
 }
 
 /// <summary>
 /// No range check happens in this wrapper; any integer is handed to the native object unchanged.
 /// </summary>
 public virtual void SetWriteModeCode(Int32 value) {
  try {
   this.nativeOptions.b(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Matching ignores case because the input is upper-cased first: "append" becomes "APPEND" and
 /// ends in SetWriteModeCode(2). A null input and an unrecognized name each raise an EdiException
 /// that the catch below converts to ClientException.
 /// </summary>
 public virtual void SetWriteMode(String value) {
  try {
   Boolean hasValue = !(value == null);
   if (!hasValue) {
    throw new EdiException("The Enum string value can\'t be null.");
   }
   String upper = value.ToUpper();
    switch(upper) {
    case "CREATE":
    {
     this.SetWriteModeCode(0); break;
    }
    case "OVERWRITE":
    {
     this.SetWriteModeCode(1); break;
    }
    case "APPEND":
    {
     this.SetWriteModeCode(2); break;
    }
    default:
    // The message quotes the caller's original text, not the upper-cased copy.
    throw new EdiException(("The Enum string value \'"+(value+ "\' is invalid.")));
   }
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Byte[] GetBinaryContent() {
  Byte[] content = nativeOptions.U();
  return content;
 }
 
 public virtual String GetTextContent() {
  String content = nativeOptions.b();
  return content;
 }
 
 public virtual void SetTextContent(String value) {
  try {
   this.nativeOptions.D(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Int32 GetFormatCode() {
  Int32 code = nativeOptions.G();
  return code;
 }
 
 /// <summary>
 /// Codes 0 to 6 map in order to AUTOMATIC, BINARY, BIZ_TALK, SEF, BOTS, ALTOVA and JSON; SetFormat
 /// uses the same table in reverse, so 6 reads as JSON and "json" sets 6 again.
 /// </summary>
 public virtual String GetFormat() {
  Int32 code;
  String format;
  try {
   code = (this.GetFormatCode());
   switch (code) {
    case 0:
     format = "AUTOMATIC";
     break;
    case 1:
     format = "BINARY";
     break;
    case 2:
     format = "BIZ_TALK";
     break;
    case 3:
     format = "SEF";
     break;
    case 4:
     format = "BOTS";
     break;
    case 5:
     format = "ALTOVA";
     break;
    case 6:
     format = "JSON";
     break;
    default:
     throw new EdiException(("The Enum value \'"+(code.ToString()+ "\' is invalid.")));
   }
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
  return format;
 }
 
 public virtual void SetFormatCode(Int32 value) {
  try {
   this.nativeOptions.P(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetFormat(String value) {
  try {
   Boolean hasValue = !(value == null);
   if (!hasValue) {
    throw new EdiException("The Enum string value can\'t be null.");
   }
    // Upper-cases inline rather than through a local, so "biz_talk" still matches BIZ_TALK and
    // sets code 2.
    switch(value.ToUpper()) {
    case "AUTOMATIC":
    {
     this.SetFormatCode(0); break;
    }
    case "BINARY":
    {
     this.SetFormatCode(1); break;
    }
    case "BIZ_TALK":
    {
     this.SetFormatCode(2); break;
    }
    case "SEF":
    {
     this.SetFormatCode(3); break;
    }
    case "BOTS":
    {
     this.SetFormatCode(4); break;
    }
    case "ALTOVA":
    {
     this.SetFormatCode(5); break;
    }
    case "JSON":
    {
     this.SetFormatCode(6); break;
    }
    default:
    throw new EdiException(("The Enum string value \'"+(value+ "\' is invalid.")));
   }
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Int32 GetLineEndingCode() {
  Int32 code = nativeOptions.L();
  return code;
 }
 
 /// <summary>
 /// Line ending codes are 0 NONE, 1 CR, 2 LF and 3 CRLF; a code such as 4 ends in ClientException.
 /// </summary>
 public virtual String GetLineEnding() {
  Int32 code;
  String lineEnding;
  try {
   code = (this.GetLineEndingCode());
   switch (code) {
    case 0:
     lineEnding = "NONE";
     break;
    case 1:
     lineEnding = "CR";
     break;
    case 2:
     lineEnding = "LF";
     break;
    case 3:
     lineEnding = "CRLF";
     break;
    default:
     throw new EdiException(("The Enum value \'"+(code.ToString()+ "\' is invalid.")));
   }
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
  return lineEnding;
 }
 
 public virtual void SetLineEndingCode(Int32 value) {
  try {
   this.nativeOptions.j(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// "crlf" upper-cases to CRLF and sets code 3; names must match exactly after upper-casing, so "CR
 /// LF" is rejected.
 /// </summary>
 public virtual void SetLineEnding(String value) {
  try {
   Boolean hasValue = !(value == null);
   if (!hasValue) {
    throw new EdiException("The Enum string value can\'t be null.");
   }
   String upper = value.ToUpper();
    switch(upper) {
    case "NONE":
    {
     this.SetLineEndingCode(0); break;
    }
    case "CR":
    {
     this.SetLineEndingCode(1); break;
    }
    case "LF":
    {
     this.SetLineEndingCode(2); break;
    }
    case "CRLF":
    {
     this.SetLineEndingCode(3); break;
    }
    default:
    throw new EdiException(("The Enum string value \'"+(value+ "\' is invalid.")));
   }
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// This and the operations down to SetCategory each forward one native call and only convert
 /// EdiException to ClientException; the wrapper keeps no state between these calls, so it checks
 /// no call order itself.
 /// </summary>
 public virtual void AddField(String name, String value) {
  try {
   this.nativeOptions.ui(name, value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetField(String name) {
  try {
   return (this.nativeOptions.ddB(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Reset() {
  try {
   this.nativeOptions.wj();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Clear() {
  try {
   this.nativeOptions.wE();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Flush() {
  try {
   this.nativeOptions.ww();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String ReadAll() {
  try {
   return (this.nativeOptions.Mj());
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Close() {
  try {
   this.nativeOptions.wt();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Commit() {
  try {
   this.nativeOptions.wq();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Begin() {
  try {
   this.nativeOptions.P();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetHeader(String value) {
  try {
   this.nativeOptions.dSB(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// The parameter is typed Stream but cast to NativeStream, so any other stream type throws
 /// InvalidCastException, which the catch does not convert because it only handles EdiException.
 /// </summary>
 public virtual void LoadFromStream(System.IO.Stream stream) {
  try {
   this.nativeOptions.dSN(((NativeStream)(stream)));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Validate() {
  try {
   this.nativeOptions.wd();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Finish() {
  try {
   this.nativeOptions.I();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Same cast as LoadFromStream: only a NativeStream gets past the cast.
 /// </summary>
 public virtual void SaveToStream(System.IO.Stream stream) {
  try {
   this.nativeOptions.gf(((NativeStream)(stream)));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Rewind() {
  try {
   this.nativeOptions.wK();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Seal() {
  try {
   this.nativeOptions.wx();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Unseal() {
  try {
   this.nativeOptions.wV();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void Advance() {
  try {
   this.nativeOptions.H();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetTitle(String value) {
  try {
   this.nativeOptions.gb(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetSubject(String value) {
  try {
   this.nativeOptions.gs(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetAuthor(String value) {
  try {
   this.nativeOptions.gL(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetComment(String value) {
  try {
   this.nativeOptions.gP(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetKeyword(String value) {
  try {
   this.nativeOptions.gM(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetCategory(String value) {
  try {
   this.nativeOptions.gj(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Forwards the arguments unchanged when a sink was supplied; with a null sink the notification is
 /// lost. NotifyData and NotifyDetail follow the same pattern.
 /// </summary>
 public virtual void NotifyItem(Int32 code, String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.R(code, text);
  }
 }
 
 public virtual void NotifyData(Byte[] data) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.Q(data);
  }
 }
 
 public virtual void NotifyDetail(Int32 code, String name, Int32 index, String segment, String element, String text, Int32 level) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.A(code, name, index, segment, element, text, level);
  }
 }
}
/// <summary>
/// Wraps one native message object and exposes its scalar fields, indexed views over three native
/// lists, a current-entry accessor, list editing operations, and callbacks forwarded to an optional
/// MessageSink. Setters and operations convert EdiException to ClientException; getters and indexed
/// reads do not.
/// </summary>
internal class InterchangeMessage : IMessageOptions, System.IDisposable {
 
 public InterchangeMessage():this(((MessageSink)(null))) {
}
 public InterchangeMessage(MessageSink sink):this(sink, ((object)(null))) {
}
 /// <summary>
 /// Null after Dispose, or when the native constructor failed inside the constructor's swallowed
 /// try.
 /// </summary>
 private NativeMessage message=null;
 private MessageSink sink=null;
 
 public InterchangeMessage(MessageSink sink, object owner) {
  this.sink = sink;
  try {
   // Passes this as the first argument, as the other wrappers do, with owner defaulting to this.
   this.message = new NativeMessage(this, ((owner == null)? this:owner));
   // Presets mirror the setters' native calls: SetEnabled(true), SetStrict(false) and
   // SetCompressed(true), plus empty strings for title, sender, version, syntax, control number
   // and the party id, name, role and phone fields.
   this.message.j(true);
   this.message.M("");
   this.message.b("");
   this.message.G("");
   this.message.K("");
   this.message.O(false);
   this.message.y(true);
   this.message.A("");
   this.message.w("");
   this.message.L("");
   this.message.H("");
   this.message.P("");
  }
  catch (EdiException) {
  }
 }
 
 /// <summary>
 /// Releases the message once; later calls find the field null and do nothing.
 /// </summary>
 public void Dispose() {
  Boolean isDisposed = (this.message == null);
  if (!isDisposed) {
   this.message.Dispose();
   this.message = null;
  }
 }
 
 public virtual Boolean GetEnabled() {
  Boolean enabled = message.j();
  return enabled;
 }
 
 public virtual void SetEnabled(Boolean value) {
  try {
   this.message.j(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetTitle() {
  String title = message.e();
  return title;
 }
 
 public virtual void SetTitle(String value) {
  try {
   this.message.M(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetSender() {
  String sender = message.A();
  return sender;
 }
 
 public virtual void SetSender(String value) {
  try {
   this.message.b(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// The index addresses the list returned by Fr(), and each item is cast to NamespaceDeclaration,
 /// so an item of another type throws InvalidCastException; this getter lets every exception escape
 /// unconverted.
 /// </summary>
 public virtual String GetElementValue(Int32 index) {
  String value = ((NamespaceDeclaration)(this.message.Fr()[index])).U();
  return value;
 }
 
 /// <summary>
 /// The list lookup and cast happen inside the try, but only EdiException is converted, so other
 /// exceptions from a bad index or type escape unwrapped.
 /// </summary>
 public virtual void SetElementValue(Int32 index, String value) {
  try {
   ((NamespaceDeclaration)(this.message.Fr()[index])).r(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetElementKey(Int32 index) {
  String key = ((NamespaceDeclaration)(this.message.Fr()[index])).D();
  return key;
 }
 
 public virtual void SetElementKey(Int32 index, String value) {
  try {
   ((NamespaceDeclaration)(this.message.Fr()[index])).G(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetVersion() {
  String version = message.V();
  return version;
 }
 
 public virtual void SetVersion(String value) {
  try {
   this.message.G(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetSyntax() {
  String syntax = message.n();
  return syntax;
 }
 
 public virtual void SetSyntax(String value) {
  try {
   this.message.K(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean IsStrict() {
  Boolean strict = message.c();
  return strict;
 }
 
 public virtual void SetStrict(Boolean value) {
  try {
   this.message.O(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean IsCompressed() {
  Boolean compressed = message.r();
  return compressed;
 }
 
 public virtual void SetCompressed(Boolean value) {
  try {
   this.message.y(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Counts the same FK() list that the GetSegment accessors index and cast to ElementAttribute, so
 /// valid indexes run from 0 to this count minus 1; with a count of 4, index 3 is the last.
 /// </summary>
 public Int32 GetSegmentCount() {
  Int32 count = message.FK().Count;
  return count;
 }
 
 public virtual String GetSegmentName(Int32 index) {
  String name = ((ElementAttribute)(this.message.FK()[index])).A();
  return name;
 }
 
 public virtual String GetSegmentData(Int32 index) {
  String data = ((ElementAttribute)(this.message.FK()[index])).b();
  return data;
 }
 
 public virtual String GetSegmentValue(Int32 index) {
  String value = ((ElementAttribute)(this.message.FK()[index])).U();
  return value;
 }
 
 public virtual String GetSegmentType(Int32 index) {
  String type = ((ElementAttribute)(this.message.FK()[index])).M();
  return type;
 }
 
 /// <summary>
 /// GetGroupCount and the four GetGroup accessors share the H() list and cast its items to
 /// FeedNode, so the same 0 to count minus 1 range applies.
 /// </summary>
 public Int32 GetGroupCount() {
  Int32 count = message.H().Count;
  return count;
 }
 
 public virtual String GetGroupName(Int32 index) {
  String name = ((FeedNode)(this.message.H()[index])).U();
  return name;
 }
 
 public virtual String GetGroupTag(Int32 index) {
  String tag = ((FeedNode)(this.message.H()[index])).G();
  return tag;
 }
 
 public virtual String GetGroupLabel(Int32 index) {
  String label = ((FeedNode)(this.message.H()[index])).X();
  return label;
 }
 
 public virtual String GetGroupDescription(Int32 index) {
  String description = ((FeedNode)(this.message.H()[index])).vs();
  return description;
 }
 
 /// <summary>
 /// Indexes the s() list and casts each item to NativeItem2; this class exposes no count for that
 /// list.
 /// </summary>
 public virtual String GetItemValue(Int32 index) {
  String value = ((NativeItem2)(this.message.s()[index])).O();
  return value;
 }
 
 public virtual void SetItemValue(Int32 index, String value) {
  try {
   ((NativeItem2)(this.message.s()[index])).e(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetControlNumber() {
  String controlNumber = message.Z();
  return controlNumber;
 }
 
 public virtual void SetControlNumber(String value) {
  try {
   this.message.A(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Passes a new default-constructed NativeEntry to the message; AddEntry does the same with name,
 /// value and flag filled in.
 /// </summary>
 public virtual void AddEmptyEntry() {
  try {
   this.message.e(new NativeEntry());
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void AddEntry(String name, String value, Boolean flag) {
  try {
   this.message.e(new NativeEntry(name, value, flag));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// True when FH() returns null. The entry accessors below dereference FH() without a check, so
 /// with no current entry they throw NullReferenceException, which their catch blocks do not
 /// convert; call this first.
 /// </summary>
 public virtual Boolean IsEntryMissing() {
  try {
   return (this.message.FH() == null);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetEntryName() {
  String name = message.FH().q();
  return name;
 }
 
 public virtual void SetEntryName(String value) {
  try {
   this.message.FH().r(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean GetEntryFlag() {
  Boolean flag = message.FH().M();
  return flag;
 }
 
 public virtual void SetEntryFlag(Boolean value) {
  try {
   this.message.FH().M(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetEntryValue() {
  String value = message.FH().b();
  return value;
 }
 
 public virtual void SetEntryValue(String value) {
  try {
   this.message.FH().G(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetPartyId() {
  String id = message.Fn();
  return id;
 }
 
 public virtual void SetPartyId(String value) {
  try {
   this.message.w(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetPartyName() {
  String name = message.Fj();
  return name;
 }
 
 public virtual String GetPartyRole() {
  String role = message.Fe();
  return role;
 }
 
 public virtual void SetPartyName(String value) {
  try {
   this.message.L(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetPartyContact() {
  String contact = message.Fc();
  return contact;
 }
 
 public virtual void SetPartyRole(String value) {
  try {
   this.message.H(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetPartyAddress() {
  String address = message.FV();
  return address;
 }
 
 public virtual String GetPartyPhone() {
  String phone = message.FA();
  return phone;
 }
 
 public virtual void SetPartyPhone(String value) {
  try {
   this.message.P(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String LookupParty(String name) {
  try {
   return (this.message.ddB(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void ResetEntries() {
  try {
   this.message.Be();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SortEntries() {
  try {
   this.message.Bn();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String FindEntryValue(String name) {
  try {
   return (this.message.Mi(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean HasEntry(String name) {
  try {
   return (this.message.MK(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveEntry(String name) {
  try {
   this.message.MC(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RenameEntry(String name) {
  try {
   this.message.Mu(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void ClearEntry() {
  try {
   this.message.FZ();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void AddHeaderEntry(String name, String value, String type) {
  try {
   this.message.D(name, value, type);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveSegment(String name) {
  try {
   this.message.q(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveSegmentValue(String name) {
  try {
   this.message.Mj(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void AddSegment(String name, String value, String type) {
  try {
   this.message.U(name, value, type);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveItem(String name) {
  try {
   this.message.MM(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveGroupEntry(String name) {
  try {
   this.message.Md(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveElement(String name) {
  try {
   this.message.MG(name);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void CloseGroup() {
  try {
   this.message.BA();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void OpenGroup() {
  try {
   this.message.BV();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void NormalizeMessage() {
  try {
   this.message.Fs();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SealMessage() {
  try {
   this.message.Bj();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetReference(String value) {
  try {
   this.message.MN(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Uses the same NativeStream cast as the writer's stream methods, so other stream types fail with
 /// InvalidCastException.
 /// </summary>
 public virtual void LoadMessage(System.IO.Stream stream) {
  try {
   this.message.Mb(((NativeStream)(stream)));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SaveMessage(System.IO.Stream stream) {
  try {
   this.message.MF(((NativeStream)(stream)));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void AddValue(String name, String value) {
  try {
   this.message.U(name, value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean ContainsValue(String value) {
  try {
   return (this.message.MO(value));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Each Notify method below forwards its arguments to one sink method when a MessageSink was given
 /// and otherwise returns without effect.
 /// </summary>
 public virtual void NotifyEntryAdded(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.Q(text);
  }
 }
 
 public virtual void NotifyEntryRemoved(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.T(text);
  }
 }
 
 public virtual void NotifyEntryChanged(String name, String value, String type, Boolean flag) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.d(name, value, type, flag);
  }
 }
 
 public virtual void NotifyEntryRead(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.J(text);
  }
 }
 
 public virtual void NotifyItemChanged(Int32 code, String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.O(code, text);
  }
 }
 
 public virtual void NotifyListChanged(String name, String[] values) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.v(name, values);
  }
 }
 
 public virtual void NotifyEntryDeleted(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.Y(text);
  }
 }
 
 public virtual void NotifyGroupChanged(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.u(text);
  }
 }
 
 public virtual void NotifyGroupAdded(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.A(text);
  }
 }
 
 public virtual void NotifyPairChanged(String name, String value) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.H(name, value);
  }
 }
 
 public virtual void NotifyPairAdded(String name, String value, String type, Boolean flag) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.A(name, value, type, flag);
  }
 }
 
 public virtual void NotifyPairRemoved(String name, String value) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.G(name, value);
  }
 }
 
 public virtual void NotifyValueCleared(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.n(text);
  }
 }
}
/// <summary>
/// Wraps one native FeedParser in the same way: settings preset in the constructor, indexed views
/// over three parser lists, parsing operations converted to ClientException, and On callbacks
/// forwarded to an optional ReaderSink.
/// </summary>
internal class InterchangeReader : IPartnerProfile, System.IDisposable {
 
 public InterchangeReader():this(((ReaderSink)(null))) {
}
 public InterchangeReader(ReaderSink sink):this(sink, ((object)(null))) {
}
 /// <summary>
 /// Null after Dispose, or if the FeedParser constructor threw inside the swallowed try.
 /// </summary>
 private FeedParser parser=null;
 private ReaderSink sink=null;
 
 public InterchangeReader(ReaderSink sink, object owner) {
  this.sink = sink;
  try {
   this.parser = new FeedParser(this, ((owner == null)? this:owner));
   // Presets use the setters' native calls, as SetTrimEnabled(true), SetSkipBlank(true),
   // SetBuffered(true) and SetDelimiter("") would, so trim, skip-blank and buffering start enabled
   // and the delimiter starts empty.
   this.parser.Ys(true);
   this.parser.Yn(true);
   this.parser.YP(true);
   this.parser.YX("");
  }
  catch (EdiException) {
  }
 }
 
 public void Dispose() {
  Boolean isDisposed = (this.parser == null);
  if (!isDisposed) {
   this.parser.Dispose();
   this.parser = null;
  }
 }
 
 public virtual Boolean IsTrimEnabled() {
  Boolean enabled = parser.bE();
  return enabled;
 }
 
 public virtual void SetTrimEnabled(Boolean value) {
  try {
   this.parser.Ys(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetNamespace() {
  String ns = parser.bV();
  return ns;
 }
 
 public virtual void SetNamespace(String value) {
  try {
   this.parser.JM(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetPrefix() {
  String prefix = parser.by();
  return prefix;
 }
 
 public virtual void SetPrefix(String value) {
  try {
   this.parser.JZ(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean IsSkipBlank() {
  Boolean skipBlank = parser.bJ();
  return skipBlank;
 }
 
 public virtual void SetSkipBlank(Boolean value) {
  try {
   this.parser.Yn(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Records come from bi() and are cast to NamespaceDeclaration, the same item type the message's
 /// element accessors use; valid indexes run from 0 to this count minus 1.
 /// </summary>
 public Int32 GetRecordCount() {
  Int32 count = parser.bi().Count;
  return count;
 }
 
 public virtual String GetRecordValue(Int32 index) {
  String value = ((NamespaceDeclaration)(this.parser.bi()[index])).U();
  return value;
 }
 
 public virtual void SetRecordValue(Int32 index, String value) {
  try {
   ((NamespaceDeclaration)(this.parser.bi()[index])).r(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetRecordName(Int32 index) {
  String name = ((NamespaceDeclaration)(this.parser.bi()[index])).D();
  return name;
 }
 
 public virtual void SetRecordName(Int32 index, String value) {
  try {
   ((NamespaceDeclaration)(this.parser.bi()[index])).G(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// No setter for the size exists here; only buffering as a whole is toggled, through SetBuffered.
 /// </summary>
 public virtual Int32 GetBufferSize() {
  Int32 size = parser.bR();
  return size;
 }
 
 public virtual Boolean IsBuffered() {
  Boolean buffered = parser.bA();
  return buffered;
 }
 
 public virtual void SetBuffered(Boolean value) {
  try {
   this.parser.YP(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Fields come from bb() and are read as ElementAttribute like message segments, but the pairing
 /// differs: here U() backs GetFieldType and M() backs GetFieldFormat, whereas for segments U()
 /// backs GetSegmentValue and M() GetSegmentType.
 /// </summary>
 public Int32 GetFieldCount() {
  Int32 count = parser.bb().Count;
  return count;
 }
 
 public virtual String GetFieldName(Int32 index) {
  String name = ((ElementAttribute)(this.parser.bb()[index])).A();
  return name;
 }
 
 public virtual String GetFieldValue(Int32 index) {
  String value = ((ElementAttribute)(this.parser.bb()[index])).b();
  return value;
 }
 
 public virtual String GetFieldType(Int32 index) {
  String type = ((ElementAttribute)(this.parser.bb()[index])).U();
  return type;
 }
 
 public virtual String GetFieldFormat(Int32 index) {
  String format = ((ElementAttribute)(this.parser.bb()[index])).M();
  return format;
 }
 
 public Int32 GetSectionCount() {
  Int32 count = parser.bp().Count;
  return count;
 }
 
 public virtual String GetSectionName(Int32 index) {
  String name = ((FeedNode)(this.parser.bp()[index])).U();
  return name;
 }
 
 public virtual String GetSectionTag(Int32 index) {
  String tag = ((FeedNode)(this.parser.bp()[index])).G();
  return tag;
 }
 
 public virtual String GetSectionLabel(Int32 index) {
  String label = ((FeedNode)(this.parser.bp()[index])).X();
  return label;
 }
 
 public virtual String GetSectionDescription(Int32 index) {
  String description = ((FeedNode)(this.parser.bp()[index])).vs();
  return description;
 }
 
 public virtual String GetRootName() {
  String rootName = parser.bs();
  return rootName;
 }
 
 public virtual String GetDelimiter() {
  String delimiter = parser.bt();
  return delimiter;
 }
 
 public virtual String GetVersionText() {
  String version = parser.bG();
  return version;
 }
 
 public virtual String GetSourceText() {
  String source = parser.bx();
  return source;
 }
 
 public virtual void SetDelimiter(String value) {
  try {
   this.parser.YX(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String GetCharset() {
  String charset = parser.bL();
  return charset;
 }
 
 public virtual String GetEscapeChar() {
  String escapeChar = parser.bD();
  return escapeChar;
 }
 
 public virtual String GetQuoteChar() {
  String quoteChar = parser.bU();
  return quoteChar;
 }
 
 /// <summary>
 /// Forwards the buffer, offset and count untouched; this wrapper does no bounds check of its own.
 /// </summary>
 public void ReadChars(Char[] buffer, Int32 offset, Int32 count) {
  try {
   this.parser.H(buffer, offset, count);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String ExtractValue(String name) {
  try {
   return (this.parser.TK(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual String DecodeValue(String name) {
  try {
   return (this.parser.ddB(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void ResetCursor() {
  try {
   this.parser.diW();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean IsPresent(String name) {
  try {
   return (this.parser.Jn(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void RemoveKey(String key) {
  try {
   this.parser.dRR(key);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void ValidateKey(String key) {
  try {
   this.parser.TZ(key);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SkipKey(String key) {
  try {
   this.parser.TM(key);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// Requires a NativeStream, as the other stream methods do; the cast fails for any other Stream.
 /// </summary>
 public virtual void ReadFromStream(System.IO.Stream stream) {
  try {
   this.parser.TH(((NativeStream)(stream)));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetStrictMode(Boolean value) {
  try {
   this.parser.TO(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void CloseReader() {
  try {
   this.parser.dii();
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual void SetSchema(String value) {
  try {
   this.parser.JP(value);
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 public virtual Boolean IsSchemaValid(String name) {
  try {
   return (this.parser.Js(name));
  }
  catch (EdiException ex) {
   throw new ClientException(ex);
  }
 }
 
 /// <summary>
 /// The On methods forward each callback to one ReaderSink method when a sink was given; with none
 /// they return without effect, so a reader built with the parameterless constructor reports
 /// nothing.
 /// </summary>
 public virtual void OnElementStart(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.kY(text);
  }
 }
 
 public virtual void OnElementEnd(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.ka(text);
  }
 }
 
 public virtual void OnAttribute(String name, String value, String type, Boolean flag) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.v(name, value, type, flag);
  }
 }
 
 public virtual void OnText(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.kF(text);
  }
 }
 
 public virtual void OnValue(Int32 code, String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.Wm(code, text);
  }
 }
 
 public virtual void OnList(String name, String[] values) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.Wd(name, values);
  }
 }
 
 public virtual void OnWarning(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.ko(text);
  }
 }
 
 /// <summary>
 /// Only forwards the text and throws nothing itself, so without a sink an error passed here goes
 /// unnoticed.
 /// </summary>
 public virtual void OnError(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.kp(text);
  }
 }
 
 public virtual void OnComment(String text) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.kv(text);
  }
 }
 
 public virtual void OnPair(String name, String value) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.WW(name, value);
  }
 }
 
 public virtual void OnEntry(String name, String value, String type, Boolean flag) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.z(name, value, type, flag);
  }
 }
 
 public virtual void OnItem(String name, String value) {
  Boolean noSink = (this.sink == null);
  if (!noSink) {
   this.sink.Wi(name, value);
  }
 }
}
}
