/*
 * Writes log data to a file whose directory and name may hold %...% placeholders, and forwards the
 * same bytes to an Ecx context. z must run first: it resolves the directory, picks an unused file
 * name under a process-wide lock and stores it in logPath; until then, or after i, data reaches
 * only the context. N writes text, while D, V, bE and bS write byte ranges, each through
 * WriteToFile and then ForwardToContext, so a thrown file error keeps the context from getting
 * that data. Failures become EIJ 701 unless ignoreErrors is set.
 */
namespace cjo240E {
  using System;
  using System.Threading;
  using System.Globalization;
  using cjo240E.ExQ;
  using cjo240E.tuJ;

  internal sealed class ExU : Exd
  { 

    /// <summary>
    /// Shared by every ExU, so only one instance at a time probes for a free file name in z.
    /// </summary>
    private static object lockObject= new object();
    private static string sharedName="";
    private static int sharedCount=0;

    public static string x() {
      return tbG.x("");
    }

    /// <summary>
    /// Chosen log path without extension; empty means closed, and WriteToFile then skips the file.
    /// </summary>
    private string logPath="";
    /// <summary>
    /// logDirectory after placeholder resolution, set by z or by k; q reports it only while the
    /// sink is open.
    /// </summary>
    private string resolvedDirectory="";
    private string logDirectory="";
    private bool sinkFlag=false;
    /// <summary>
    /// Default name pattern; z also falls back to %Timestamp% when this is null or empty.
    /// </summary>
    private string fileName="%Timestamp%";
    private bool createOnOpen=false;
    private Ecx context=null;
    /// <summary>
    /// When set, open and write failures return silently instead of throwing EIJ 701.
    /// </summary>
    private bool ignoreErrors=false;

    public ExU(Ecx ctx) {
      context = ctx;
    }

    /**
     * 
     *  Overridden methods. 
     * 
     *
     * Resets the underlying sink.
     */
    public void i()
    {
       logPath="";
    }


    /// <summary>
    /// Returns true if the underlying sink is open.
    /// </summary>
    public bool w() 
    {
      return !(logPath.Equals(""));
    }


    /// <summary>
    /// Is this sink disabled?
    /// </summary>
    public bool U() 
    {
      return logDirectory.Length==0;
    }


    public bool B() 
    {
      return ignoreErrors;
    }


    public void r(bool b)
    {
      ignoreErrors=b;
    }


    /// <summary>
    /// Returns the full pathname of the underlying
    /// log file.
    /// </summary>
    public string j() 
    {
      return logPath;
    }


    /// <summary>
    /// Gets current logfile path and name.
    /// </summary>
    public string q() 
    {
      // Before z has run, or after i, the directory text is returned with its placeholders still
      // unresolved.
      if (w())
        return resolvedDirectory;
      else
        return logDirectory;
    }


    public void k(string s)
    {
      resolvedDirectory=s;        
    }


    /// <summary>
    /// Returns the logfile directory.
    /// </summary>
    public string N() {
      return logDirectory;
    }


    public void M(string s) 
    {
      logDirectory=s;
    }


    /// <summary>
    /// Returns the logfile name (without path).
    /// </summary>
    public string M() {
      return fileName;
    }


    /// <summary>
    /// Sets the file name for this log.
    /// </summary>
    public void w(string s) 
    {
      fileName=s;
    }


    public bool D()
    {
      return createOnOpen;
    }


    public void G(bool b) 
    {
      createOnOpen=b;
    }


    /// <summary>
    /// Writes ANSI-encoded string to log.
    /// </summary>
    public void N(String logname, string s) 
    {
      byte[] bytes;

      // Empty text is dropped before conversion, so neither the file nor the context receives
      // anything.
      if (s==null || s.Length==0)
        return;

      bytes=RIc.qA(s);
      WriteToFile(logname,bytes,0,bytes.Length);
      // strip is true only for text, so tUJ.W pairs at either end are trimmed for the context
      // while the file gets the bytes unchanged.
      ForwardToContext(logname,bytes,0,bytes.Length,true);
    }


    /// <summary>
    /// Called by line-oriented transports to record a line/buffer 
    /// of data.
    /// </summary>
    public void V(String logname, byte[] buf) {
      D(logname,buf,0,buf.Length);
    }


    /// <summary>
    /// Called by block-oriented transports to record a block of
    /// data.
    /// </summary>
    public void D(String logname, byte[] buf, int start, int length) {
      // Example: with a 10-byte buffer, start 8 and length 5, length is clamped to 2, so bytes 8
      // and 9 are written.
      if (buf==null || start>=buf.Length || length<=0) return;

      length = System.Math.Min(buf.Length - start, length);
      if (length <= 0) return;

      WriteToFile(logname,buf,start,length);
      ForwardToContext(logname,buf,start,length,false);
    }


    /// <summary>
    /// Initializes the underlying sink.
    /// </summary>
    public void z() {
      String dir,path,msg;
      RYQ logFile;
      int n;
      bool lockTaken, found;

      // Directory placeholders are resolved again on every call, so a directory containing
      // %Timestamp% can differ between opens.
      resolvedDirectory= ResolvePlaceholders(context,logDirectory);
      dir=resolvedDirectory;
      try {
        dir=new RYQ(dir).DV();
        // RYQ.Dg() is appended unless the directory already ends with it, so the file name can be
        // concatenated directly.
        if (!(dir.EndsWith(""+RYQ.Dg(), StringComparison.Ordinal)))
          dir+=RYQ.Dg();

        new RYQ(dir).DN();
      }
      catch (Exception e) {
        // Under ignoreErrors the method returns without touching logPath, so the sink keeps
        // whatever open or closed state it had.
        if (ignoreErrors)
          return;
        msg="Cannot create log directory \""+dir+"\": "+EIJ.w(e);
        throw new EIJ(701,msg);
      }

      path=fileName;
      if (path==null || path.Length==0)
        path="%Timestamp%";

      path=dir+ResolvePlaceholders(context,path);
      lockTaken=false;

      try {
        // The lock covers only probing for a name; the file itself is created after release, and
        // only when createOnOpen is set.
        Monitor.Enter(lockObject, ref lockTaken);
      
        logFile=new RYQ(path+".log");

        try {
          // Example: with name abc, abc.log is tested first, then abc-2.log up to abc-2000.log; if
          // abc-3.log is the first to pass, path becomes abc-3, and logPath never carries the .log
          // extension.
          if (logFile.C() || !logFile.DO()){
            found=false;
            for (n=2; n<=2000; n++) {
              logFile=new RYQ(path+"-"+n+".log");
              if (!logFile.C() && logFile.DO()) {
                found=true;
                break;
              }
            }
          
            if (!(found)) {
              if (ignoreErrors)
                return;
              msg="Cannot create log file in directory \""+dir+
                  "\": access denied or too many duplicate logs detected.";
              throw new EIJ(701,msg);
            }
            path+="-"+n;
          }
        }
        catch (Exception e) {
          if (ignoreErrors) return;
          msg="Cannot create log file in directory \""+dir+"\": "+
              EIJ.w(e);
          throw new EIJ(701,msg);
        }

      }
      finally {
        if(lockTaken) {
          Monitor.Exit(lockObject);
        }
      }

      logPath=path;
      // Creating the file through N is best effort: any exception is discarded and the sink stays
      // open.
      if (createOnOpen) {
        try {
          new RYQ(logPath+".log").N();
        }
        catch (Exception) {
        }
      }
    }


    /// <summary>
    /// Resolve placeholders in log pathnames.
    /// </summary>
    private string ResolvePlaceholders(Ecx ctx, string text) 
    {
      bool inPlaceholder;
      RYG result=new RYG(), placeholder=new RYG();
      char[] chars;
      char c;
      string name;
      string format;

      // Texts of one character or fewer cannot hold a %name% pair, so they are returned unchanged.
      if (text==null || text.Length<=1) return text;

      inPlaceholder=false;
      chars=text.ToCharArray();

      for (int j=0; j<chars.Length; j++) {
        c=chars[j];
        if (inPlaceholder) {
          if (c=='%') {
            inPlaceholder=false;
            name=placeholder.M();
            placeholder.M(0);
            // Names are tested in order: Timestamp, Date, a date: prefix and finally ctx.Qp.
            if (RIc.YB(name, "Timestamp")) {
              result.mLO(x());
            }
            else if (RIc.YB(name, "Date")) {
              result.mLO(tbG.x("yyyy-MM-dd"));
            }
            else if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("date:", StringComparison.Ordinal)) {
              // 5 is the length of "date:", so for %date:HHmm% the value RIc.YU(name, 5) is passed
              // to tbG.x as the format.
              format=RIc.YU(name, 5);
              result.mLO(tbG.x(format));
            }
            else if (ctx.Qp(result, name)==false) {
              // When ctx.Qp rejects the name, "%name" is kept and the closing '%' opens a new
              // placeholder, so in "%X%Y%" an unknown X leaves Y to be tried as a name.
              result.mLO(""+'%'+name);
              inPlaceholder=true;
            }
          }
          else {
            placeholder.mLO(c);
          }
        }
        else {
          if (c=='%') {
            inPlaceholder=true;
          }
          else {
            result.mLO(c);
          }
        }
      }
      
      // A trailing unclosed placeholder gets its '%' back, followed by whatever placeholder still
      // holds.
      if (inPlaceholder)
        result.mLO('%');

      if (placeholder.r()>0)
        result.mLO(placeholder.M());

      return result.M();
    }


    private string NormalizeLogName(string name) 
    {
      // Names starting with '.' go through RIc.YU(name, 1) before upper-casing; all other names
      // are only upper-cased.
      if (name[0]=='.')
        return RIc.YU(name, 1).ToUpper(CultureInfo.InvariantCulture);
      else
        return name.ToUpper(CultureInfo.InvariantCulture);
    }


    private void WriteToFile(string logname, byte[] buf, int start, int length) 
    {
      RYm log=null;
      Exception e;
      String s;

      // Before z succeeds, or after i, file output is skipped silently, while ForwardToContext
      // still runs.
      if (logPath.Length==0)
        return;

      log=null;

      try {
        // A new RYm is made on logPath plus logname for every call, so logname ".log" targets
        // exactly the file that z probed.
        log=new RYm(logPath+logname, true);
        log.JK(buf, start, length);
      }
      catch (Exception ex) {
        e=ex;
        if (ignoreErrors) 
          return;
        s="Unable to write log file "+logPath+": "+EIJ.w(e);
        throw new EIJ(701,s);
      }
      finally {
        // mFF runs whether or not the write failed, and its exceptions are discarded so they never
        // replace the write error.
        if (log!=null) {
          try {
            log.mFF();
          }
          catch (Exception f) {
            e=f;
          }
        }
      }
    }


    private void ForwardToContext(string logname, byte[] buf, int start, int length, bool strip) 
    {
      byte[] part;

      if (context!=null) {
        if (strip) {
          // tUJ.W pairs are removed from the front first, then from the back, until neither end
          // has one; for bytes W0 W1 a b W0 W1, start moves on by 2 and length drops from 6 to 2.
          while (length>1) {
            if (buf[start]==tUJ.W[0] && 
                buf[start+1]==tUJ.W[1]) {
              start+=2;
              length-=2;
              continue;
            }
        
            if (buf[start+length-2]==tUJ.W[0] && 
                buf[start+length-1]==tUJ.W[1]) {
              length-=2;
              continue;
            }

            break;
          }
          // A buffer made only of such pairs leaves nothing, so it is not forwarded.
          if (length<=0)
            return;
        }

        // A whole buffer is passed on as the caller's own array; a part is placed in a new array
        // of exactly length bytes filled by RIZ.V.
        if (start==0 && length==buf.Length) {
          context.QL(NormalizeLogName(logname),buf);
        }
        else {
          part=new byte[length];
          RIZ.V(buf, start, part, 0, length);
          context.QL(NormalizeLogName(logname),part);
        }
      }
    }


    /// <summary>
    /// Called by line-oriented transports to record a line/buffer.
    /// </summary>
    public void bE(String logname, byte[] buf, int start, int length) {
      // The name gets a .dat prefix, so logname ".log" writes to logPath plus ".dat.log", and the
      // context receives it under NormalizeLogName(".dat.log").
      D(".dat"+logname,buf,start,length);
    }


    /// <summary>
    /// Called by block-oriented transports to record a block of
    /// data.
    /// </summary>
    public void bS(String logname, byte[] buf, int start, int length) {
      D(logname,buf,start,length);
    }



    /**
     *
     * Sink settings.
     *
     */
    public bool mbc() {
      return sinkFlag;
    }


    public void j(bool b) {
      sinkFlag=b;
    }


    public int mbX() {
      return 0;
    }


    public void pO(int i, string t, string psap) {
    }
  }
}
