using System;

namespace Archiving
{


/// <summary>
/// Wraps an ArchiveCompressor and turns its EdiException failures into ClientException for callers.
/// Getters read straight from the compressor and do not translate exceptions.
/// </summary>
internal class CompressionWrapper :
  CompressionBase, ICompressionCore, System.IDisposable
{
  //Base object
  private ArchiveCompressor compressor = null;
  //Optional outbound event sink
  private ICompressionListener sink = null;
      
  /// <summary>
  ///Initializes a new instance of the CompressionWrapper object.
  /// </summary>
  public CompressionWrapper() : this(null) { }
  /// <summary>
  ///Initializes a new instance of the CompressionWrapper object.
  ///'listener' is an optional outbound event sink
  /// </summary>
  public CompressionWrapper(ICompressionListener listener):this (listener, null) { }
	/// <summary>
    ///Initializes a new instance of the CompressionWrapper object.
    ///'listener' is an optional outbound event sink.
    ///'owner' is an optional subclass.
    /// </summary>
    public CompressionWrapper(ICompressionListener listener, object owner)
  {
    sink = listener;
    try
    {
      // When no owner is given the wrapper passes itself, so the compressor always gets a non-null
      // owner.
      compressor = new ArchiveCompressor(this, owner == null ? this : owner);
      // These calls set the starting state: level 4, operation 0 (DEFLATE), and empty text
      // properties. If any of them throws, the error is swallowed and the rest are skipped. The
      // compressor may then hold only part of these defaults, or stay null if construction failed,
      // and later calls would hit a null reference.
      compressor.dQB("");
      compressor.dQS(4);
      compressor.SetOperation(0);
      compressor.SetBasePath("");
      compressor.SetOutputName("");
      compressor.SetFileName("");
    }
    catch (EdiException)
    {
    }
  }

  /// <summary>
  ///Releases all resources consumed by this CompressionWrapper.
  /// </summary>
  public void Dispose()
  {
    // The null check and the reset to null make a second Dispose call do nothing. Any other member
    // used after Dispose will dereference null.
    if(compressor != null)
    {
      compressor.Dispose();
      compressor = null;
    }
  }

  public virtual System.String GetLabel()
  {
    string label = this.compressor.FV();
    return label;
  }
    
  public virtual void SetLabel(string label)
  {
    try
    {
      this.compressor.dQB(label);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetLevel()
  {
    int level = this.compressor.Fj();
    return level;
  }

  public virtual void SetLevel(int level)
  {
    try
    {
      this.compressor.dQS(level);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// This returns the operation value, which is the same code GetMethodName maps to a name.
  /// </summary>
  public virtual int GetBufferSize()
  {
    int operation = this.compressor.Operation();
    return operation;
  }

  /// <summary>
  ///Returns the compression method as a string.
  /// </summary>
  public virtual string GetMethodName()
  {
    // Only 0 and 1 have names. Any other code the compressor reports becomes a ClientException,
    // not a fallback string.
    int method;
    string name;
    try
    {
      method = GetBufferSize();
      int value = method;
      switch (value)
      {
        case 0:
          name = "DEFLATE";
          break;
        case 1:
          name = "LZCCOMPRESS";
          break;
        default:
          throw new EdiException("The Enum value '" + method + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
    return name;
  }
  /// <summary>
  ///Sets the int value of this CompressionWrapper's compression type.
  ///0 - DEFLATE
  ///1 - LZCCOMPRESS
  /// </summary>
  public virtual void SetMethod(int method)
  {
    try
    {
      this.compressor.SetOperation(method);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
  /// <summary>
  ///Sets the enum value of this CompressionWrapper's compression type.
  ///DEFLATE - DEFLATE
  ///LZCCOMPRESS - LZCCOMPRESS
  /// </summary>
  public virtual void SetMethod(string method)
  {
    try
    {
      // A null name is reported as an EdiException so it reaches the caller wrapped like every
      // other bad value.
      if (method == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }
      // Matching ignores case: "deflate" and "Deflate" both select 0. ToUpper uses the current
      // culture's casing rules.
      string upper = method.ToUpper();
      if(upper == "DEFLATE")
      {
        SetMethod(0);
        return;
      }
      if(upper == "LZCCOMPRESS")
      {
        SetMethod(1);
        return;
      }
      // The message quotes the caller's original spelling, not the upper-cased form.
      throw new EdiException("The Enum string value '" + method + "' is invalid.");
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetComment()
  {
    string basePath = this.compressor.BasePath();
    return basePath;
  }
    
  public virtual void SetComment(string comment)
  {
    try
    {
      this.compressor.SetBasePath(comment);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual long GetSize()
  {
    long size = this.compressor.GetDecompressedSize();
    return size;
  }
    
  public virtual System.String GetName()
  {
    string name = this.compressor.OutputName();
    return name;
  }

  public virtual void SetName(string name)
  {
    try
    {
      this.compressor.SetOutputName(name);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetSuffix()
  {
    string fileName = this.compressor.FileName();
    return fileName;
  }
    
  public virtual void SetSuffix(string suffix)
  {
    try
    {
      this.compressor.SetFileName(suffix);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual long GetPosition()
  {
    long size = this.compressor.Size();
    return size;
  }
    
  /// <summary>
  ///Returns this CompressionWrapper's bytes.
  /// </summary>
  public virtual byte[] GetBytes()
  {
    byte[] payload = this.compressor.GetPayload();
    return payload;
  }
    
  /// <summary>
  ///Sets the value of this CompressionWrapper's bytes.
  /// </summary>
  public virtual void SetBytes(byte[] data)
  {
    try
    {
      this.compressor.SetPayload(data);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  /// <summary>
  ///Overloaded. Sets the value of this CompressionWrapper's bytes. 'buffer' is an input buffer of bytes. 
  ///'offset' is the starting index to append from. 'length' is the number of bytes to append.
  /// </summary>
  public virtual void SetBytesRange(byte[] buffer, int offset, int length)
  {
    try
    {
      // Only the slice from offset of length bytes is copied and used. The whole buffer is never
      // passed on.
      this.compressor.SetPayload(ByteConverter.BQ(buffer, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  /// <summary>
  ///Sets the value of this CompressionWrapper's bytes from a string.
  /// </summary>
  public virtual void SetText(string text)
  {
    try
    {
      // The text is turned into bytes with the encoding value the compressor supplies, so changing
      // the compressor's encoding changes the bytes stored here.
      this.compressor.SetPayload(TextCodec2.V(text, this.compressor.ov()));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  /// <summary>
  ///Appends to the value of this CompressionWrapper's bytes.
  /// </summary>
  public virtual void AppendBytes(byte[] data)
  {
    try
    {
      // Unlike SetBytes, which goes through SetPayload, this goes through SetInputBytes.
      this.compressor.SetInputBytes(data);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  /// <summary>
  ///Overloaded. Appends to the value of this CompressionWrapper's bytes. 'buffer' is an input buffer of bytes. 'offset' is the starting index to append from. 'length' is the number of bytes to append.
  /// </summary>
  public virtual void AppendBytesRange(byte[] buffer, int offset, int length)
  {
    try
    {
      this.compressor.SetInputBytes(ByteConverter.BQ(buffer, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  ///Appends to the value of this CompressionWrapper's bytes from a string.
  /// </summary>
  public virtual void AppendText(string text)
  {
    try
    {
      this.compressor.SetInputBytes(TextCodec2.V(text, this.compressor.ov()));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool IsEnabled()
  {
    bool hasMore = this.compressor.HasMoreEntries();
    return hasMore;
  }



  public virtual void Flush()
  {
    try
    {
      this.compressor.dRB();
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
      this.compressor.AppendCompressed();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void Finish()
  {
    try
    {
      this.compressor.Compress();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string Transform(string value)
  {
    try
    {
      return this.compressor.ddB(value);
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
      this.compressor.CompressEntry();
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
      this.compressor.ProcessEntries();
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
      this.compressor.Reset();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void Trim()
  {
    try
    {
      this.compressor.PrepareArchive();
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
      // The stream must actually be a NativeStream. Any other Stream throws InvalidCastException,
      // which this catch block does not translate.
      this.compressor.dQT((NativeStream)stream);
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
      this.compressor.dQl((NativeStream)stream);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void WriteFrom(System.IO.Stream stream)
  {
    try
    {
      this.compressor.SetInputStream((NativeStream)stream);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// All Report methods are callbacks. They do nothing when no listener was supplied, so the
  /// compressor can raise events whether or not anyone is listening.
  /// </summary>
  public virtual void ReportFlags(int code, bool[] flags)
  {
    if(sink != null)
    {
      sink.u(code, flags);
    }
  }

  public virtual void ReportCode(int code)
  {
    if(sink != null)
    {
      sink.u(code);
    }
  }

  public virtual void ReportDetail(string name, int position, int total, string detail, bool[] flags)
  {
    if(sink != null)
    {
      sink.q(name, position, total, detail, flags);
    }
  }

  public virtual void ReportNames(string[] names, bool[] flags)
  {
    if(sink != null)
    {
      sink.t(names, flags);
    }
  }

  public virtual void ReportBlock(byte[] data, System.String name, long offset, int length)
  {
    if(sink != null)
    {
      sink.Y(data, name, offset, length);
    }
  }
    
}


}
