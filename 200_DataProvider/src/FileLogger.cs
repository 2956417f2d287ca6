/*
 * Writes log data to a file whose directory and base name are expanded from %-templates, and
 * passes each accepted write on to the settings object. CreateLogFile must run first: it expands
 * the directory template, probes for an unused base name and stores it in currentPath. Until then
 * AppendToFile writes nothing. Each write appends to currentPath plus the name argument, while
 * ForwardToSink hands the same bytes to settings.Mb under the name from NormalizeExtension.
 * throwOnError chooses between throwing ArchiveException 701 and returning quietly when a
 * directory, file or write step fails.
 */
#pragma warning disable CS0626

using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
internal sealed class FileLogger:Logger
{
  public static string GetTimestamp()
  {
    string timestamp=FlexibleDate.FormatCurrent("");
    return timestamp;
  }

  /// <summary>
  /// Base path of the current log without extension. It is empty until CreateLogFile sets it or
  /// after ResetCurrentPath clears it, and while it is empty AppendToFile skips every write.
  /// </summary>
  private string currentPath="";
  private string resolvedDirectory="";
  private string directoryTemplate="";
  private bool recording=false;
  /// <summary>
  /// CreateLogFile also falls back to "%Timestamp%" when this template is set to null or empty.
  /// </summary>
  private string fileNameTemplate="%Timestamp%";
  private bool keepExistingLogs=false;
  private IEdiSettings settings=null;
  private bool throwOnError=false;

  public FileLogger(IEdiSettings settings)
  {
    this.settings=settings;
  }

  public void ResetCurrentPath()
  {
    currentPath="";
  }

  public bool HasCurrentPath()
  {
    bool result=!currentPath.Equals("");
    return result;
  }

  public bool IsDirectoryUnset()
  {
    bool result=directoryTemplate.Length==0;
    return result;
  }

  public bool GetThrowOnError()
  {
    bool result=throwOnError;
    return result;
  }

  public void SetThrowOnError(bool value)
  {
    throwOnError=value;
  }

  public string GetCurrentPath()
  {
    string result=currentPath;
    return result;
  }

  /// <summary>
  /// Before currentPath is set only the unexpanded template is reported. After CreateLogFile
  /// succeeds, the directory it expanded is returned instead.
  /// </summary>
  public string GetActiveDirectory()
  {
    string result;
    bool noPath=!HasCurrentPath();
    if(!noPath)
    {
      result=resolvedDirectory;
    }
    else
    {
      result=directoryTemplate;
    }
    return result;
  }

  public void SetResolvedDirectory(string value)
  {
    resolvedDirectory=value;
  }

  public string GetDirectoryTemplate()
  {
    string result=directoryTemplate;
    return result;
  }

  public void SetDirectoryTemplate(string value)
  {
    directoryTemplate=value;
  }

  public string GetFileNameTemplate()
  {
    string result=fileNameTemplate;
    return result;
  }

  public void SetFileNameTemplate(string value)
  {
    fileNameTemplate=value;
  }

  public bool GetKeepExistingLogs()
  {
    bool result=keepExistingLogs;
    return result;
  }

  public void SetKeepExistingLogs(bool value)
  {
    keepExistingLogs=value;
  }

//overload write(String,String)
  public void WriteString(string name,string text)
  {
    byte[] bytes;
    bool hasText=text!=null && text.Length!=0;
    if(!hasText)
    {
      return ;
    }
    bytes=StringHelper.rZ(text);
    AppendToFile(name,bytes,0,bytes.Length);
    // Only string writes ask ForwardToSink to trim the ByteConstants.p pair from both ends. The
    // file itself still receives the untrimmed bytes.
    ForwardToSink(name,bytes,0,bytes.Length,true);
  }

//overload write(String,byte[])
  public void WriteBytes(string name,byte[] data)
  {
    WriteRange(name,data,0,data.Length);
  }

//overload write(String,byte[],int,int)
  public void WriteRange(string name,byte[] data,int offset,int count)
  {
    bool valid=data!=null && offset<data.Length && count>0;
    if(!valid)
    {
      return ;
    }
    // Count is limited to what remains after offset. For example, a 10-byte array with offset 8
    // and count 5 writes 2 bytes.
    count=System.Math.Min(data.Length-offset,count);
    valid=count>0;
    if(valid)
    {
      AppendToFile(name,data,offset,count);
      ForwardToSink(name,data,offset,count,false);
    }
  }

  public void CreateLogFile()
  {
    // This is stored before any checks, but GetActiveDirectory returns it only once currentPath is
    // set further down.
    resolvedDirectory=ExpandTemplate(settings,directoryTemplate);
    string directory=resolvedDirectory;
    string message;
    FileHandle file;
    try
    {
      file=new FileHandle(directory);
      directory=file.rc();
      // The directory is made to end with FileHandle.ri() because the base name is joined straight
      // onto it below.
      bool endsWithSeparator=directory.EndsWith(""+FileHandle.ri(),StringComparison.Ordinal);
      if(!endsWithSeparator)
      {
        directory=directory+FileHandle.ri();
      }
      file=new FileHandle(directory);
      file.rj();
    } catch(Exception ex) {
      if(!throwOnError)
      {
        return ;
      }
      message="Cannot create log directory \""+directory+"\": "+ArchiveException.A(ex);
      throw new ArchiveException(701,message);
    }
    string baseName=fileNameTemplate;
    bool hasTemplate=baseName!=null && baseName.Length>0;
    if(!hasTemplate)
    {
      baseName="%Timestamp%";
    }
    baseName=directory+ExpandTemplate(settings,baseName);
    // syncRoot is static, so probing for and choosing a file name is serialised across every
    // FileLogger instance.
    lock(syncRoot)
    {
      file=new FileHandle(baseName+".log");
      try
      {
        // For a base name X, X.log is tried first. If that check fails, X-2.log through X-2000.log
        // are tried in order, and the first one passing the same check fixes baseName as X-n.
        bool usable=!file.H() && file.ra();
        if(!usable)
        {
          int suffix=2;
          bool found=false;
          while(suffix<=2000)
          {
            file=new FileHandle(baseName+"-"+suffix+".log");
            if(!file.H() && file.ra())
            {
              found=true;
              break;
            }
            ++suffix;
          }
          if(!found)
          {
            if(!throwOnError)
            {
              return ;
            }
            message="Cannot create log file in directory \""+directory+"\": access denied or too many duplicate logs detected.";
            throw new ArchiveException(701,message);
          }
          baseName=baseName+"-"+suffix;
        }
      } catch(Exception ex) {
        if(!throwOnError)
        {
          return ;
        }
        message="Cannot create log file in directory \""+directory+"\": "+ArchiveException.A(ex);
        throw new ArchiveException(701,message);
      }
    }
    // currentPath has no extension, so a write whose name is ".log" lands on the file chosen
    // above. On any earlier quiet return, currentPath keeps its previous value.
    currentPath=baseName;
    if(keepExistingLogs)
    {
      try
      {
        FileHandle logFile=new FileHandle(currentPath+".log");
        // Failures here are ignored whatever throwOnError says.
        logFile.j();
      } catch(Exception) {
      }
    }
  }

  private static object syncRoot=new object();

  /// <summary>
  /// Expands %key% tokens in one pass. Text outside tokens is copied as is. The keys Timestamp,
  /// Date and date:&lt;format&gt; are handled here, and any other key is offered to source.Mu. A
  /// null template or one shorter than two characters is returned unchanged.
  /// </summary>
  private string ExpandTemplate(IEdiSettings source,string template)
  {
    TextBuilder2 result;
    TextBuilder2 token;
    bool inToken=false;
    bool hasContent=template!=null && template.Length>1;
    if(!hasContent)
    {
      return template;
    }
    result=new TextBuilder2();
    token=new TextBuilder2();
    char[] chars=template.ToCharArray();
    foreach(char ch in chars)
    {
      if(inToken)
      {
        if(ch=='%')
        {
          inToken=false;
          string key=token.d();
          token.o(0);
          if(StringHelper.sj(key,"Timestamp"))
          {
            result.byu(GetTimestamp());
          }
          else if(StringHelper.sj(key,"Date"))
          {
            result.byu(FlexibleDate.FormatCurrent("yyyy-MM-dd"));
          }
          else if(key.ToLower(CultureInfo.InvariantCulture).StartsWith("date:",StringComparison.Ordinal))
          {
            string format=StringHelper.ss(key,5);
            result.byu(FlexibleDate.FormatCurrent(format));
          }
          else if(!source.Mu(result,key))
          {
            // When source.Mu returns false, the key is written back with its opening '%' and token
            // mode restarts. For "%Foo%" the loop ends having written "%Foo" with token mode still
            // open, and the tail below supplies the final '%'.
            result.byu('%'+key);
            inToken=true;
          }
        }
        else
        {
          token.byu(ch);
        }
      }
      else
      {
        if(ch=='%')
        {
          inToken=true;
        }
        else
        {
          result.byu(ch);
        }
      }
    }
    // An unclosed token is written back literally. For "ab%cd", this step adds the '%' and the
    // next step adds the pending "cd".
    if(inToken)
    {
      result.byu('%');
    }
    if(token.I()>0)
    {
      result.byu(token.d());
    }
    return result.d();
  }

  private string NormalizeExtension(string name)
  {
    string result;
    // A name starting with '.' is passed through StringHelper.ss(name,1) before upper-casing; any
    // other name is upper-cased whole.
    bool noDot=!(name[0]=='.');
    if(!noDot)
    {
      result=StringHelper.ss(name,1).ToUpper(CultureInfo.InvariantCulture);
    }
    else
    {
      result=name.ToUpper(CultureInfo.InvariantCulture);
    }
    return result;
  }

  private void AppendToFile(string name,byte[] data,int offset,int count)
  {
    // The target is currentPath+name, so currentPath "C:\logs\run" with name ".log" writes to
    // "C:\logs\run.log". A new FileWriteStream is made on every call, and bbV is called on it in
    // finally with its exceptions ignored.
    if(currentPath.Length==0)
    {
      return ;
    }
    FileWriteStream writer=null;
    string message;
    try
    {
      writer=new FileWriteStream(currentPath+name,true);
      writer.wy(data,offset,count);
    } catch(Exception ex) {
      if(!throwOnError)
      {
        return ;
      }
      message="Unable to write log file "+currentPath+": "+ArchiveException.A(ex);
      throw new ArchiveException(701,message);
    }
    finally
    {
      if(writer!=null)
      {
        try
        {
          writer.bbV();
        } catch(Exception) {
        }
      }
    }
  }

  private void ForwardToSink(string name,byte[] data,int offset,int count,bool trimDelimiters)
  {
    if(settings==null)
    {
      return ;
    }
    if(trimDelimiters)
    {
      // The pair is stripped repeatedly, front first. For bytes p0 p1 A B p0 p1, the front pair
      // goes (offset 2, count 4), then the back pair (count 2), and then A B stops the loop.
      while(count>=2)
      {
        if(data[offset]==ByteConstants.p[0] && data[offset+1]==ByteConstants.p[1])
        {
          offset+=2;
          count-=2;
        }
        else if(data[offset+count-2]==ByteConstants.p[0] && data[offset+count-1]==ByteConstants.p[1])
        {
          count-=2;
        }
        else
        {
          break;
        }
      }
      // If only delimiter pairs were present, nothing is forwarded.
      if(!(count>0))
      {
        return ;
      }
    }
    // A whole array is handed on as is, while a slice is first copied into a new array of exactly
    // count bytes.
    if(offset==0 && count==data.Length)
    {
      settings.Mb(this.NormalizeExtension(name),data);
    }
    else
    {
      byte[] part=new byte[count];
      IoUtil.CopyRange(data,offset,part,0,count);
      settings.Mb(this.NormalizeExtension(name),part);
    }
  }

  public void WriteDataFile(string name,byte[] data,int offset,int count)
  {
    // The ".dat" prefix goes before the caller's name, so name "x" appends to currentPath+".datx".
    WriteRange(".dat"+name,data,offset,count);
  }

  public void WriteRaw(string name,byte[] data,int offset,int count)
  {
    WriteRange(name,data,offset,count);
  }

  public bool IsRecording()
  {
    bool result=recording;
    return result;
  }

  public void SetRecording(bool value)
  {
    recording=value;
  }

  public int GetLogLevel()
  {
    int level=0;
    return level;
  }

  public void LogEvent(int level,string category,string text)
  {
  }

}
}
