/*
 * Wraps one SegmentSchemaRoot created in the constructor. It exposes write mode, text, output
 * format and line end as code and name pairs, plus path, stream, header and separator settings and
 * a set of actions, each forwarded as one call. String names map to integer codes through switch
 * tables, and setters and actions rewrap EdiException as ClientException. Several
 * SegmentSchemaRoot members are overloaded by argument, so one short name can serve different
 * properties here. Three notify methods pass events to the optional IFileSettingsSink.
 */
using System;
namespace Archiving
{
 internal class FileWriteSettings : FileSettingsBase, IWriterOptions, IDisposable
 {
  /// <summary>
  /// Backing writer: built in the constructor, then released and nulled by Dispose.
  /// </summary>
  private SegmentSchemaRoot writer = null;

  /// <summary>
  /// Null when no sink was given, in which case the Notify methods do nothing.
  /// </summary>
  private IFileSettingsSink listener = null;

  public FileWriteSettings() : this((IFileSettingsSink)null)
  {
  }

  public FileWriteSettings(IFileSettingsSink sink) : this(sink, null)
  {
  }

  /// <summary>
  /// A null owner becomes this.
  /// </summary>
  public FileWriteSettings(IFileSettingsSink sink, object owner) : base()
  {
   listener = sink;
   // Initial values go through the setter calls: b(0) is the write-mode code, D("") the text and
   // P(0) the output-format code. An EdiException raised here is swallowed.
   try
   {
    writer = new SegmentSchemaRoot(this, owner == null ? this : owner);
    writer.b(0);
    writer.D("");
    writer.P(0);
   }
   catch (EdiException)
   {
   }
  }

  /// <summary>
  /// A second call does nothing. Other members dereference the nulled field, so they must not be
  /// called afterward.
  /// </summary>
  public void Dispose()
  {
   if (writer != null)
   {
    writer.Dispose();
    writer = null;
   }
  }

  /// <summary>
  /// j() with no argument reads the write mode, while j(int) in SetLineEndCode writes the line end,
  /// so these overloads are not a getter and setter pair.
  /// </summary>
  public virtual int GetWriteModeCode()
  {
   return writer.j();
  }

  /// <summary>
  /// Codes 0, 1 and 2 map to CREATE, OVERWRITE and APPEND; the constructor stores 0. Any other code
  /// becomes ClientException.
  /// </summary>
  public virtual string GetWriteMode()
  {
   try
   {
    int value = GetWriteModeCode();
    switch (value)
    {
     case 0: return "CREATE";
     case 1: return "OVERWRITE";
     case 2: return "APPEND";
     default: throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetWriteModeCode(int value)
  {
   try
   {
    writer.b(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Matching is case-insensitive: "append" stores 2 through SetWriteModeCode. Null is rejected
  /// before ToUpper, so it yields ClientException, not NullReferenceException.
  /// </summary>
  public virtual void SetWriteMode(string value)
  {
   try
   {
    if (value == null)
    {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper())
    {
     case "CREATE": SetWriteModeCode(0); break;
     case "OVERWRITE": SetWriteModeCode(1); break;
     case "APPEND": SetWriteModeCode(2); break;
     default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual byte[] GetData()
  {
   return writer.U();
  }

  /// <summary>
  /// b() with no argument backs GetText and D backs SetText, while b(int) is the write-mode setter.
  /// </summary>
  public virtual string GetText()
  {
   return writer.b();
  }

  public virtual void SetText(string value)
  {
   try
   {
    writer.D(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads the output format with G. SetOutputFormatCode writes it with P(int), which differs from
  /// the parameterless P() that Flush calls.
  /// </summary>
  public virtual int GetOutputFormatCode()
  {
   return writer.G();
  }

  /// <summary>
  /// The same seven-entry table as the mode in DocumentSettings: 0 is AUTOMATIC through 6, which is
  /// JSON.
  /// </summary>
  public virtual string GetOutputFormat()
  {
   try
   {
    int value = GetOutputFormatCode();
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

  public virtual void SetOutputFormatCode(int value)
  {
   try
   {
    writer.P(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetOutputFormat(string value)
  {
   try
   {
    if (value == null)
    {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper())
    {
     case "AUTOMATIC": SetOutputFormatCode(0); break;
     case "BINARY": SetOutputFormatCode(1); break;
     case "BIZ_TALK": SetOutputFormatCode(2); break;
     case "SEF": SetOutputFormatCode(3); break;
     case "BOTS": SetOutputFormatCode(4); break;
     case "ALTOVA": SetOutputFormatCode(5); break;
     case "JSON": SetOutputFormatCode(6); break;
     default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Read with L and written with j(int); codes 0 to 3 are NONE, CR, LF and CRLF.
  /// </summary>
  public virtual int GetLineEndCode()
  {
   return writer.L();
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
    writer.j(value);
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
  /// Passes the name and value as two separate arguments to ui.
  /// </summary>
  public virtual void AddPair(string name, string value)
  {
   try
   {
    writer.ui(name, value);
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
    return writer.ddB(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Open()
  {
   try
   {
    writer.wj();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Close()
  {
   try
   {
    writer.wE();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Commit()
  {
   try
   {
    writer.ww();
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
    return writer.Mj();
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
    writer.wt();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Truncate()
  {
   try
   {
    writer.wq();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Calls the parameterless P(), not the P(int) that sets the output format.
  /// </summary>
  public virtual void Flush()
  {
   try
   {
    writer.P();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetPath(string value)
  {
   try
   {
    writer.dSB(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The stream must be a NativeStream at runtime. A plain Stream fails the cast with
  /// InvalidCastException, which is not rewrapped. WriteStream has the same requirement.
  /// </summary>
  public virtual void SetStream(System.IO.Stream stream)
  {
   try
   {
    writer.dSN((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Lock()
  {
   try
   {
    writer.wd();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Unlock()
  {
   try
   {
    writer.I();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void WriteStream(System.IO.Stream stream)
  {
   try
   {
    writer.gf((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Seek()
  {
   try
   {
    writer.wK();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Skip()
  {
   try
   {
    writer.wx();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void ResetWriter()
  {
   try
   {
    writer.wV();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Sync()
  {
   try
   {
    writer.H();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetHeader(string value)
  {
   try
   {
    writer.gb(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetFooter(string value)
  {
   try
   {
    writer.gs(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetPrefix(string value)
  {
   try
   {
    writer.gL(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetSuffix(string value)
  {
   try
   {
    writer.gP(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetSeparator(string value)
  {
   try
   {
    writer.gM(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SetDelimiter(string value)
  {
   try
   {
    writer.gj(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Each Notify method forwards its arguments unchanged to one sink overload and is skipped when
  /// no sink was supplied.
  /// </summary>
  public virtual void NotifyRecord(int code, string text)
  {
   if (listener != null)
   {
    listener.A(code, text);
   }
  }

  public virtual void NotifyBytes(byte[] data)
  {
   if (listener != null)
   {
    listener.X(data);
   }
  }

  /// <summary>
  /// All seven arguments are passed in order to the sink's m overload.
  /// </summary>
  public virtual void NotifyFull(int code, string text, int position, string name, string detail, string extra, int length)
  {
   if (listener != null)
   {
    listener.m(code, text, position, name, detail, extra, length);
   }
  }
 }
}
