/*
 * Exposes a settings surface over one LoopSchema created in the constructor. Each getter reads one
 * value from it, each setter writes one, and the action methods (SetSource, SetContent, Validate
 * and others) forward straight to it. Integer codes for document type, format, mode and line end
 * are mapped to and from upper-case names by paired switch tables. Setters and actions rewrap
 * EdiException as ClientException. The Notify methods run the other way, passing events to the
 * optional ISettingsSink given at construction and doing nothing when there is none. Call Dispose
 * last, since it nulls the field every other non-Notify member dereferences.
 */
using System;
namespace Archiving
{
 internal class DocumentSettings : SettingsBase2, IOutputSettings, IDisposable
 {
  /// <summary>
  /// The single backing object: created in the constructor, then released and set to null by
  /// Dispose.
  /// </summary>
  private LoopSchema translator = null;

  /// <summary>
  /// Optional receiver for the Notify methods; when it is null their events are discarded.
  /// </summary>
  private ISettingsSink listener = null;

  /// <summary>
  /// Chains to the two-argument constructor with no sink and no owner, so Notify calls are ignored
  /// and the instance becomes its own owner.
  /// </summary>
  public DocumentSettings() : this((ISettingsSink)null)
  {
  }

  public DocumentSettings(ISettingsSink sink) : this(sink, null)
  {
  }

  /// <summary>
  /// A null owner is replaced with this, so LoopSchema always receives a non-null second argument.
  /// </summary>
  public DocumentSettings(ISettingsSink sink, object owner) : base()
  {
   listener = sink;
   // Any EdiException raised while creating or configuring translator is swallowed, so the
   // constructor does not fail on it. If new LoopSchema itself throws, translator stays null.
   try
   {
    translator = new LoopSchema(this, owner == null ? this : owner);
    // These calls set the initial state: overwrite is disallowed (the flag GetIsEnabled reads),
    // P(0) is the same call SetModeCode makes, and schema-id use is off (the flag GetIsTrimmed
    // reads).
    translator.SetAllowOverwrite(false);
    ((EdiEngineBase)translator).P(0);
    translator.SetUseSchemaId(false);
   }
   catch (EdiException)
   {
   }
  }

  /// <summary>
  /// A second call does nothing because of the null check and reset. Other non-Notify members
  /// dereference translator, so they must not be called after this.
  /// </summary>
  public void Dispose()
  {
   if (translator != null)
   {
    translator.Dispose();
    translator = null;
   }
  }

  /// <summary>
  /// Getters like this one have no try block, so an EdiException from the read reaches the caller
  /// unwrapped, unlike with the setters.
  /// </summary>
  public virtual string GetTitle()
  {
   return translator.GetInputData();
  }

  public virtual void SetTitle(string value)
  {
   try
   {
    translator.SetInputData(value);
   }
   catch (EdiException ex)
   {
    // Rewraps the engine exception with the original as its argument, so callers of setters only
    // need to handle ClientException.
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Author is stored through the LoopSchema input-file property, not a separate field.
  /// </summary>
  public virtual string GetAuthor()
  {
   return translator.GetInputFile();
  }

  public virtual void SetAuthor(string value)
  {
   try
   {
    translator.SetInputFile(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Returns the raw input-format code, which GetDocumentType turns into a name.
  /// </summary>
  public virtual int GetVersion()
  {
   return translator.GetInputFormat();
  }

  /// <summary>
  /// Maps the code from GetVersion to a name: 0 is XML, 1 is JSON and 6 is HL7. Any other code, for
  /// example 2, builds an EdiException that the catch below rewraps, so callers see ClientException
  /// for unknown codes.
  /// </summary>
  public virtual string GetDocumentType()
  {
   try
   {
    int value = GetVersion();
    switch (value)
    {
     case 0: return "XML";
     case 1: return "JSON";
     case 6: return "HL7";
     default: throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Writes the code with no range check here; only SetDocumentType limits it to 0, 1 or 6.
  /// </summary>
  public virtual void SetDocumentTypeCode(int value)
  {
   try
   {
    translator.SetInputFormat(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Null is rejected before ToUpper would dereference it. Matching is case-insensitive: "json"
  /// becomes "JSON", which calls SetDocumentTypeCode(1) and stores 1 through SetInputFormat.
  /// </summary>
  public virtual void SetDocumentType(string value)
  {
   try
   {
    if (value == null)
    {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper())
    {
     case "XML": SetDocumentTypeCode(0); break;
     case "JSON": SetDocumentTypeCode(1); break;
     case "HL7": SetDocumentTypeCode(6); break;
     default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Comment is kept in the LoopSchema output-text property.
  /// </summary>
  public virtual string GetComment()
  {
   return translator.GetOutputText();
  }

  public virtual void SetComment(string value)
  {
   try
   {
    translator.SetOutputText(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Label is kept in the output-file property.
  /// </summary>
  public virtual string GetLabel()
  {
   return translator.GetOutputFile();
  }

  public virtual void SetLabel(string value)
  {
   try
   {
    translator.SetOutputFile(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Raw output-format code, named by GetFormat with the same 0/1/6 table as the input side.
  /// </summary>
  public virtual int GetFormatCode()
  {
   return translator.GetOutputFormat();
  }

  public virtual string GetFormat()
  {
   try
   {
    int value = GetFormatCode();
    switch (value)
    {
     case 0: return "XML";
     case 1: return "JSON";
     case 6: return "HL7";
     default: throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetFormatCode(int value)
  {
   try
   {
    translator.SetOutputFormat(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Same table as SetDocumentType, but applied to the output format: "xml" stores 0 through
  /// SetFormatCode and SetOutputFormat.
  /// </summary>
  public virtual void SetFormat(string value)
  {
   try
   {
    if (value == null)
    {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper())
    {
     case "XML": SetFormatCode(0); break;
     case "JSON": SetFormatCode(1); break;
     case "HL7": SetFormatCode(6); break;
     default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reports the allow-overwrite flag, which the constructor sets to false.
  /// </summary>
  public virtual bool GetIsEnabled()
  {
   return translator.GetAllowOverwrite();
  }

  public virtual void SetIsEnabled(bool value)
  {
   try
   {
    translator.SetAllowOverwrite(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads through GetCurrentRule. SetHeader writes through UpdateRenamingRule, SetNote goes
  /// through AddRenamingRule, and GetRetryCount reads GetRenamingRuleCount.
  /// </summary>
  public virtual string GetHeader()
  {
   return translator.GetCurrentRule();
  }

  public virtual void SetHeader(string value)
  {
   try
   {
    translator.UpdateRenamingRule(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual int GetRetryCount()
  {
   return translator.GetRenamingRuleCount();
  }

  /// <summary>
  /// The getter and setter use differently named LoopSchema calls: ValidateCurrentIndex for the
  /// read and SetCurrentIndex for the write.
  /// </summary>
  public virtual int GetLimit()
  {
   return translator.ValidateCurrentIndex();
  }

  public virtual void SetLimit(int value)
  {
   try
   {
    translator.SetCurrentIndex(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads the mode through G on the EdiEngineBase base type. SetModeCode writes through P on the
  /// same base, which the constructor also called with 0.
  /// </summary>
  public virtual int GetModeCode()
  {
   return ((EdiEngineBase)translator).G();
  }

  /// <summary>
  /// Seven codes, 0 through 6, in order: AUTOMATIC, BINARY, BIZ_TALK, SEF, BOTS, ALTOVA and JSON. A
  /// value of 7 or a negative value ends in ClientException.
  /// </summary>
  public virtual string GetMode()
  {
   try
   {
    int value = GetModeCode();
    switch (value)
    {
     case 0: return "AUTOMATIC";
     case 1: return "BINARY";
     case 2: return "BIZ_TALK";
     case 3: return "SEF";
     case 4: return "BOTS";
     case 5: return "ALTOVA";
     case 6: return "JSON";
     default: throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetModeCode(int value)
  {
   try
   {
    ((EdiEngineBase)translator).P(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Inverse of GetMode: "biz_talk" upper-cases to "BIZ_TALK" and stores 2. The underscore is
  /// required, because "BIZTALK" falls to the default case.
  /// </summary>
  public virtual void SetMode(string value)
  {
   try
   {
    if (value == null)
    {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper())
    {
     case "AUTOMATIC": SetModeCode(0); break;
     case "BINARY": SetModeCode(1); break;
     case "BIZ_TALK": SetModeCode(2); break;
     case "SEF": SetModeCode(3); break;
     case "BOTS": SetModeCode(4); break;
     case "ALTOVA": SetModeCode(5); break;
     case "JSON": SetModeCode(6); break;
     default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The line-end code is kept in the LoopSchema number-width property; codes 0 to 3 are NONE, CR,
  /// LF and CRLF.
  /// </summary>
  public virtual int GetLineEndCode()
  {
   return translator.GetNumberWidth();
  }

  public virtual string GetLineEnd()
  {
   try
   {
    int value = GetLineEndCode();
    switch (value)
    {
     case 0: return "NONE";
     case 1: return "CR";
     case 2: return "LF";
     case 3: return "CRLF";
     default: throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetLineEndCode(int value)
  {
   try
   {
    translator.SetNumberWidth(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetLineEnd(string value)
  {
   try
   {
    if (value == null)
    {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper())
    {
     case "NONE": SetLineEndCode(0); break;
     case "CR": SetLineEndCode(1); break;
     case "LF": SetLineEndCode(2); break;
     case "CRLF": SetLineEndCode(3); break;
     default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads the use-schema-id flag, which the constructor sets to false.
  /// </summary>
  public virtual bool GetIsTrimmed()
  {
   return translator.GetUseSchemaId();
  }

  public virtual void SetIsTrimmed(bool value)
  {
   try
   {
    translator.SetUseSchemaId(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Uses AddRenamingRule, while SetHeader uses UpdateRenamingRule.
  /// </summary>
  public virtual void SetNote(string value)
  {
   try
   {
    translator.AddRenamingRule(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string Resolve(string value)
  {
   try
   {
    return translator.ddB(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string GetContent()
  {
   try
   {
    return translator.Mj();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetContent(string value)
  {
   try
   {
    translator.WriteSchemaFile(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string GetRaw()
  {
   try
   {
    return translator.ThrowNotImplemented();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Loads renaming rules from the given string; SetTarget saves them through SaveRenamingRules.
  /// </summary>
  public virtual void SetRaw(string value)
  {
   try
   {
    translator.LoadRenamingRules(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetSource(string value)
  {
   try
   {
    translator.HandleTextData(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The stream must be a NativeStream at runtime. Otherwise the cast throws InvalidCastException,
  /// which the EdiException catch does not rewrap. SetTargetStream and SetStream follow the same
  /// rule.
  /// </summary>
  public virtual void SetSourceStream(System.IO.Stream stream)
  {
   try
   {
    translator.HandleSchemaStream((NativeStream)stream);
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
    translator.ResetConfiguration();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetTarget(string value)
  {
   try
   {
    translator.SaveRenamingRules(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// This stream goes to the input side (SetInputStream), whereas SetStream goes to the output
  /// side.
  /// </summary>
  public virtual void SetTargetStream(System.IO.Stream stream)
  {
   try
   {
    translator.SetInputStream((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetStream(System.IO.Stream stream)
  {
   try
   {
    translator.SetOutputStream((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Runs Translate with whatever input, output and format settings were applied before; a failure
  /// surfaces as ClientException.
  /// </summary>
  public virtual void Validate()
  {
   try
   {
    translator.Translate();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Each Notify method forwards its arguments unchanged to one sink overload and silently does
  /// nothing when no sink was supplied. This one uses the four-argument m.
  /// </summary>
  public virtual void NotifyIssue(string name, string text, int position, string detail)
  {
   if (listener != null)
   {
    listener.m(name, text, position, detail);
   }
  }

  public virtual void NotifyIssueDetails(string name, string text, string detail)
  {
   if (listener != null)
   {
    listener.m(name, text, detail);
   }
  }

  /// <summary>
  /// Calls the parameterless m overload, so no data is passed.
  /// </summary>
  public virtual void NotifyCleared()
  {
   if (listener != null)
   {
    listener.m();
   }
  }

  /// <summary>
  /// Uses the sink's d overloads, which are separate from the m overloads NotifyIssue uses.
  /// </summary>
  public virtual void NotifyWarning(string name, string text, int position, string detail)
  {
   if (listener != null)
   {
    listener.d(name, text, position, detail);
   }
  }

  public virtual void NotifyRecord(int code, string text)
  {
   if (listener != null)
   {
    listener.m(code, text);
   }
  }

  public virtual void NotifyWarningPair(string name, string text)
  {
   if (listener != null)
   {
    listener.d(name, text);
   }
  }

  /// <summary>
  /// Forwards to the four-argument W overload.
  /// </summary>
  public virtual void NotifyRemark(string name, string text, string detail, string extra)
  {
   if (listener != null)
   {
    listener.W(name, text, detail, extra);
   }
  }

  public virtual void NotifyWarningDetails(string name, string text, string detail)
  {
   if (listener != null)
   {
    listener.d(name, text, detail);
   }
  }

  public virtual void NotifyRemarkDetails(string name, string text, string detail)
  {
   if (listener != null)
   {
    listener.W(name, text, detail);
   }
  }

  public virtual void NotifyMessage(string text)
  {
   if (listener != null)
   {
    listener.m(text);
   }
  }

  /// <summary>
  /// Forwards all four strings to i.
  /// </summary>
  public virtual void NotifyInfo(string name, string text, string detail, string extra)
  {
   if (listener != null)
   {
    listener.i(name, text, detail, extra);
   }
  }

  /// <summary>
  /// The widest forward: all eight arguments are passed in order to the m overload.
  /// </summary>
  public virtual void NotifyFull(int code, string text, int position, string name, string detail, string extra, string data, int length)
  {
   if (listener != null)
   {
    listener.m(code, text, position, name, detail, extra, data, length);
   }
  }
 }
}
