/*
 * Exposes a SegmentSchema through typed getters, setters and actions. Reads go straight to the
 * schema, while writes and actions rethrow EdiException as ClientException. Per-segment accessors
 * index the schema's node list and cast the entry to FieldCursor. The schema is built with this
 * wrapper and an owner, or the wrapper itself when none is given. Switch tables turn the mode,
 * format and status codes into names and raise on unknown codes. The Notify methods relay calls to
 * an optional IEdiListener and drop them when none was given. Several getter and setter pairs
 * touch different schema members, so a setter's effect must be checked through the getter that
 * reads the same member.
 */
using System;

namespace Archiving
{


internal class EdiDocumentWrapper :
  EdiDocumentBase, IDocumentSettings, System.IDisposable
{
  //Base object
  private SegmentSchema schema = null;
  //Optional outbound event sink
  private IEdiListener sink = null;
      
  /// <summary>
  ///Initializes a new instance of the EdiDocumentWrapper object.
  /// </summary>
  public EdiDocumentWrapper() : this(null) { }
  /// <summary>
  ///Initializes a new instance of the EdiDocumentWrapper object.
  ///'listener' is an optional outbound event sink
  /// </summary>
  public EdiDocumentWrapper(IEdiListener listener):this (listener, null) { }
	/// <summary>
    ///Initializes a new instance of the EdiDocumentWrapper object.
    ///'listener' is an optional outbound event sink.
    ///'owner' is an optional subclass.
    /// </summary>
    public EdiDocumentWrapper(IEdiListener listener, object owner)
  {
    this.sink = listener;
    try
    {
      // Passing this as the first argument ties the schema to the wrapper; with a null owner the
      // wrapper also fills the second argument.
      this.schema = new SegmentSchema(this, owner == null ? this : owner);
      // Seeds defaults in order: parse state 0 (ENTIRE_DOCUMENT in GetModeName's table), empty
      // buffer text, format code 0 through P (AUTOMATIC in SetFormat's numbering) and an empty
      // path for ValidateXPath. An EdiException at any step skips the remaining steps and is not
      // reported.
      this.schema.SetParseState(0);
      this.schema.SetBufferText("");
      this.schema.P(0);
      this.schema.ValidateXPath("");
    }
    catch (EdiException)
    {
    }
  }

  /// <summary>
  ///Releases all resources consumed by this EdiDocumentWrapper.
  /// </summary>
  public void Dispose()
  {
    // Nulling the field makes repeat calls harmless. All other members use the schema without a
    // null check, so they fail with NullReferenceException after Dispose.
    if(this.schema != null)
    {
      this.schema.Dispose();
      this.schema = null;
    }
  }

  /// <summary>
  ///Returns the mode.
  /// </summary>
  public virtual int GetMode()
  {
    int mode = this.schema.GetParseState();
    return mode;
  }
  /// <summary>
  ///Returns the mode as a string.
  /// </summary>
  public virtual System.String GetModeName()
  {
    int mode;
    string name;
    try
    {
      // Maps parse states 0 to 3 to names; for example, 2 gives TRANSACTION. Any other value
      // becomes EdiException and then ClientException.
      mode = GetMode();
      int value = mode;
      switch (value)
      {
        case 0:
          name = "ENTIRE_DOCUMENT";
          break;
        case 1:
          name = "INTERCHANGE";
          break;
        case 2:
          name = "TRANSACTION";
          break;
        case 3:
          name = "NONE";
          break;
        default:
          throw new EdiException("The Enum value '" + mode + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
    return name;
  }
  /// <summary>
  ///Sets the mode as an integer value.
  ///0 - ENTIRE_DOCUMENT
  ///1 - INTERCHANGE
  ///2 - TRANSACTION
  ///3 - NONE
  /// </summary>
  public virtual void SetMode(int mode)
  {
    try
    {
      // No range check happens here; only SetMode(string) limits input to the four known names
      // before forwarding.
      this.schema.SetParseState(mode);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
  /// <summary>
  ///Sets the mode by name.
  ///ENTIRE_DOCUMENT - ENTIRE_DOCUMENT
  ///INTERCHANGE - INTERCHANGE
  ///TRANSACTION - TRANSACTION
  ///NONE - NONE
  /// </summary>
  public virtual void SetMode(string mode)
  {
    try
    {
      if (mode == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }
      // Culture-sensitive upper-casing makes the match case-insensitive, so "interchange" sets
      // mode 1. Null or unmatched input ends in ClientException through the shared catch.
      string upper = mode.ToUpper();
      if(upper == "ENTIRE_DOCUMENT")
      {
        SetMode(0);
        return;
      }
      if(upper == "INTERCHANGE")
      {
        SetMode(1);
        return;
      }
      if(upper == "TRANSACTION")
      {
        SetMode(2);
        return;
      }
      if(upper == "NONE")
      {
        SetMode(3);
        return;
      }
      throw new EdiException("The Enum string value '" + mode + "' is invalid.");
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetVersion()
  {
    // The cast makes j bind as declared on or visible from EdiEngineBase, rather than to any
    // same-named member SegmentSchema may hide.
    string version = ((EdiEngineBase)this.schema).j();
    return version;
  }
    
  public virtual System.String GetEncoding()
  {
    string encoding = this.schema.GetTokenizerText();
    return encoding;
  }
    
  public virtual string GetSeparator()
  {
    // GetSeparator returns the buffer text, which is the value SetVersion writes. The value
    // SetSeparator writes is read back by GetTitle through GetSourceText.
    string separator = this.schema.GetBufferText();
    return separator;
  }
    
  public virtual void SetVersion(string version)
  {
    try
    {
      this.schema.SetBufferText(version);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual string GetTitle()
  {
    string title = this.schema.GetSourceText();
    return title;
  }
    
  public virtual void SetSeparator(string separator)
  {
    try
    {
      this.schema.SetSourceText(separator);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetCount()
  {
    long count = this.schema.GetCharCount();
    return count;
  }
    
  /// <summary>
  ///Returns the format.
  /// </summary>
  public virtual int GetFormatCode()
  {
    // The code is read through G while SetFormat writes through P, so this returns whatever G
    // reports after a write.
    int format = this.schema.G();
    return format;
  }
  /// <summary>
  ///Returns the format as a string.
  /// </summary>
  public virtual System.String GetFormatName()
  {
    int format;
    string name;
    try
    {
      // Codes 0 to 6 follow SetFormat's numbering; for example, 6 gives JSON. Other codes raise
      // EdiException, which is rethrown as ClientException.
      format = GetFormatCode();
      int value = format;
      switch (value)
      {
        case 0:
          name = "AUTOMATIC";
          break;
        case 1:
          name = "BINARY";
          break;
        case 2:
          name = "BIZ_TALK";
          break;
        case 3:
          name = "SEF";
          break;
        case 4:
          name = "BOTS";
          break;
        case 5:
          name = "ALTOVA";
          break;
        case 6:
          name = "JSON";
          break;
        default:
          throw new EdiException("The Enum value '" + format + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
    return name;
  }
  /// <summary>
  ///Sets the format as an integer value.
  ///0 - AUTOMATIC
  ///1 - BINARY
  ///2 - BIZ_TALK
  ///3 - SEF
  ///4 - BOTS
  ///5 - ALTOVA
  ///6 - JSON
  /// </summary>
  public virtual void SetFormat(int format)
  {
    try
    {
      this.schema.P(format);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
  /// <summary>
  ///Sets the format by name.
  ///AUTOMATIC - AUTOMATIC
  ///BINARY - BINARY
  ///BIZ_TALK - BIZ_TALK
  ///SEF - SEF
  ///BOTS - BOTS
  ///ALTOVA - ALTOVA
  ///JSON - JSON
  /// </summary>
  public virtual void SetFormat(string format)
  {
    try
    {
      if (format == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }
      // Matching is case-insensitive as in SetMode: "biz_talk" becomes "BIZ_TALK" and sets format
      // 2.
      string upper = format.ToUpper();
      if(upper == "AUTOMATIC")
      {
        SetFormat(0);
        return;
      }
      if(upper == "BINARY")
      {
        SetFormat(1);
        return;
      }
      if(upper == "BIZ_TALK")
      {
        SetFormat(2);
        return;
      }
      if(upper == "SEF")
      {
        SetFormat(3);
        return;
      }
      if(upper == "BOTS")
      {
        SetFormat(4);
        return;
      }
      if(upper == "ALTOVA")
      {
        SetFormat(5);
        return;
      }
      if(upper == "JSON")
      {
        SetFormat(6);
        return;
      }
      throw new EdiException("The Enum string value '" + format + "' is invalid.");
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual int GetSegmentCount()
  {
    // The count comes from the schema's GetCurrentIndex rather than from the node list itself.
    int count = this.schema.GetCurrentIndex();
    return count;
  }
    
  public virtual int GetSegmentLevel(int index)
  {
    // Every per-segment accessor indexes GetNodeList and casts the entry to FieldCursor. An entry
    // of another type throws InvalidCastException, and an index outside the list throws from the
    // list's indexer; the getters have no catch, so neither is rewrapped.
    int level = ((FieldCursor)this.schema.GetNodeList()[index]).GetItemCount();
    return level;
  }
    
  public virtual int GetSegmentLength(int index)
  {
    // GetSegmentLength reads GetActiveIndex, the value SetSegmentLevel writes; GetSegmentLevel
    // reads GetItemCount instead.
    int length = ((FieldCursor)this.schema.GetNodeList()[index]).GetActiveIndex();
    return length;
  }
    
  public virtual void SetSegmentLevel(int index, int level)
  {
    // Only an EdiException from SetActiveIndex is rewrapped; an index or cast failure on the node
    // list escapes as its own exception type.
    try
    {
      ((FieldCursor)this.schema.GetNodeList()[index]).SetActiveIndex(level);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual string GetSegmentName(int index)
  {
    string name = ((FieldCursor)this.schema.GetNodeList()[index]).GetActiveValue();
    return name;
  }
    
  public virtual System.String GetSegmentValue(int index)
  {
    string value = ((FieldCursor)this.schema.GetNodeList()[index]).GetActiveSchemaKind();
    return value;
  }
    
  public virtual string GetSegmentTag(int index)
  {
    string tag = ((FieldCursor)this.schema.GetNodeList()[index]).GetActiveSchemaName();
    return tag;
  }
    
  public virtual string GetSegmentText(int index)
  {
    string text = ((FieldCursor)this.schema.GetNodeList()[index]).GetActiveNumberText();
    return text;
  }
    
  public virtual string GetSegmentCode(int index)
  {
    string code = ((FieldCursor)this.schema.GetNodeList()[index]).GetActiveText();
    return code;
  }
    
  public virtual string GetSegmentKey(int index)
  {
    string key = ((FieldCursor)this.schema.GetNodeList()[index]).GetKindName();
    return key;
  }
    
  public virtual string GetSegmentNote(int index)
  {
    string note = ((FieldCursor)this.schema.GetNodeList()[index]).GetEffectiveText();
    return note;
  }
    
  public virtual int GetSegmentIndex(int index)
  {
    // GetSegmentIndex reads GetExtraRepeats, while GetSegmentOffset reads GetRepeatIndex, the
    // value SetSegmentOrder writes.
    int position = ((FieldCursor)this.schema.GetNodeList()[index]).GetExtraRepeats();
    return position;
  }
    
  public virtual int GetSegmentOffset(int index)
  {
    int offset = ((FieldCursor)this.schema.GetNodeList()[index]).GetRepeatIndex();
    return offset;
  }
    
  public virtual void SetSegmentOrder(int index, int order)
  {
    try
    {
      ((FieldCursor)this.schema.GetNodeList()[index]).SetRepeatIndex(order);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetSegmentData(int index)
  {
    string data = ((FieldCursor)this.schema.GetNodeList()[index]).GetSchemaKind();
    return data;
  }
    
  public virtual string GetSegmentHeader(int index)
  {
    string header = ((FieldCursor)this.schema.GetNodeList()[index]).GetSchemaName();
    return header;
  }
    
  public virtual string GetSegmentFooter(int index)
  {
    string footer = ((FieldCursor)this.schema.GetNodeList()[index]).GetCurrentText();
    return footer;
  }
    
  public virtual string GetRootName()
  {
    // GetRootName reads GetCurrentPath. SetRootName hands its value to ValidateXPath, which the
    // constructor also calls with an empty string.
    string name = this.schema.GetCurrentPath();
    return name;
  }
    
  public virtual void SetRootName(string name)
  {
    try
    {
      this.schema.ValidateXPath(name);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual string GetRootValue()
  {
    string value = this.schema.GetCurrentSegmentId();
    return value;
  }

  public virtual int GetRootCount()
  {
    int count = this.schema.GetElementCount();
    return count;
  }

  /// <summary>
  ///Returns the status code.
  /// </summary>
  public virtual int GetStatusCode()
  {
    int status = this.schema.GetCurrentCode();
    return status;
  }
  /// <summary>
  ///Returns the status as a string.
  /// </summary>
  public virtual System.String GetStatusName()
  {
    int status;
    string name;
    try
    {
      // Maps status codes 0 to 11 to names; for example, 7 gives TRANSACTION_SEGMENT. Any other
      // code becomes EdiException and then ClientException.
      status = this.GetStatusCode();
      int value = status;
      switch (value)
      {
        case 0:
          name = "NONE";
          break;
        case 1:
          name = "INTERCHANGE";
          break;
        case 2:
          name = "FUNCTIONAL_GROUP";
          break;
        case 3:
          name = "TRANSACTION";
          break;
        case 4:
          name = "INTERCHANGE_HEADER";
          break;
        case 5:
          name = "FUNCTIONAL_GROUP_HEADER";
          break;
        case 6:
          name = "TRANSACTION_HEADER";
          break;
        case 7:
          name = "TRANSACTION_SEGMENT";
          break;
        case 8:
          name = "TRANSACTION_LOOP";
          break;
        case 9:
          name = "TRANSACTION_FOOTER";
          break;
        case 10:
          name = "FUNCTIONAL_GROUP_FOOTER";
          break;
        case 11:
          name = "INTERCHANGE_FOOTER";
          break;
        default:
          throw new EdiException("The Enum value '" + status + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
    return name;
  }

  public virtual string GetRootTag()
  {
    string tag = this.schema.GetCurrentValueText();
    return tag;
  }
    
  public virtual string GetRootPath()
  {
    string path = this.schema.GetCurrentValue();
    return path;
  }

  public virtual void AddEntry(string name, string value)
  {
    try
    {
      // Passes the name and value pair to ui unchanged and rewraps only EdiException.
      this.schema.ui(name, value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual System.String ResolveText(string text)
  {
    try
    {
      return this.schema.ddB(text);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual string GetNextName()
  {
    try
    {
      return this.schema.Mj();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual System.String GetNextValue()
  {
    try
    {
      return this.schema.ToXml();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void Advance()
  {
    try
    {
      this.schema.ValidateCompletion();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual System.String GetPreviousValue()
  {
    try
    {
      // Returns whatever NotSupported yields; only EdiException is translated to ClientException.
      return this.schema.NotSupported();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool HasEntry(string name)
  {
    try
    {
      return this.schema.HasNode(name);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void Remove(string name)
  {
    try
    {
      this.schema.dSB(name);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void ReadFrom(System.IO.Stream stream)
  {
    try
    {
      // The cast to NativeStream throws InvalidCastException for other stream types, which passes
      // the EdiException catch untouched. A null stream is passed on as null.
      this.schema.dSN((NativeStream)stream);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void Rewind()
  {
    try
    {
      this.schema.ParseCurrentInput();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void Reset()
  {
    try
    {
      this.schema.Reset();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void WriteTo(System.IO.Stream stream)
  {
    try
    {
      // The stream goes to SetInputStream, not to dSN as in ReadFrom. The cast behaves the same
      // way as there.
      this.schema.SetInputStream((NativeStream)stream);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual bool IsKnown(string name)
  {
    try
    {
      return this.schema.CanSelectPath(name);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void NotifyDetail(string name, string code, int position, string message)
  {
    // Each Notify method forwards only when a listener was supplied and otherwise drops the call.
    // The listener method is chosen per wrapper method, so NotifyDetail and NotifyStart share
    // parameter types yet reach m and d.
    if(this.sink != null)
    {
      this.sink.m(name, code, position, message);
    }
  }

  public virtual void NotifyAlert(string name, string code, string message)
  {
    if(this.sink != null)
    {
      this.sink.m(name, code, message);
    }
  }

  public virtual void NotifyEnd()
  {
    if(this.sink != null)
    {
      this.sink.m();
    }
  }

  public virtual void NotifyStart(string name, string code, int position, string message)
  {
    if(this.sink != null)
    {
      this.sink.d(name, code, position, message);
    }
  }

  public virtual void NotifyCode(int code, System.String message)
  {
    if(this.sink != null)
    {
      this.sink.m(code, message);
    }
  }

  public virtual void NotifyPair(string name, string message)
  {
    if(this.sink != null)
    {
      this.sink.d(name, message);
    }
  }

  public virtual void NotifyUpdate(string name, string code, string value, string message)
  {
    if(this.sink != null)
    {
      // NotifyUpdate and NotifyRecord take the same four strings but call W and i, so a listener
      // tells them apart by which method runs.
      this.sink.W(name, code, value, message);
    }
  }

  public virtual void NotifyItem(string name, string code, string message)
  {
    if(this.sink != null)
    {
      // NotifyAlert, NotifyItem and NotifyGroup all pass three strings, routed to m, d and W
      // respectively.
      this.sink.d(name, code, message);
    }
  }

  public virtual void NotifyGroup(string name, string code, string message)
  {
    if(this.sink != null)
    {
      this.sink.W(name, code, message);
    }
  }

  public virtual void NotifyText(string text)
  {
    if(this.sink != null)
    {
      this.sink.m(text);
    }
  }

  public virtual void NotifyRecord(string name, string code, string value, string message)
  {
    if(this.sink != null)
    {
      this.sink.i(name, code, value, message);
    }
  }

  public virtual void NotifyFull(int code, string name, int position, string path, string value, string detail, string message, int line)
  {
    if(this.sink != null)
    {
      // Forwards all eight values, in the order received, to the eight-parameter m overload.
      this.sink.m(code, name, position, path, value, detail, message, line);
    }
  }
    
}


}
