/*
 * Writes trace output to one file and checks before each write whether to archive or prune logs,
 * at most once per calendar day. When the file's creation date is at least rotateDays old, it is
 * renamed to name-yyyy-MM-dd.ext and an empty file takes its place. Archives whose date part is
 * more than deleteDays before today are deleted. A lock makes each check and its write one step.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security;
using Microsoft.Win32;

namespace App.CertificateSelection {
  sealed class DailyRollingTraceListener : TextWriterTraceListener {
    static string dateFormat = "yyyy-MM-dd";
    
    /// <summary>
    /// Midnight of the day of the last check, or null before the first one. For example, a check at
    /// 14:00 stores 00:00, so the next check runs on the first write after the following midnight.
    /// </summary>
    DateTime? lastCheckDate = null;
    
    /// <summary>
    /// A value of zero or less turns rotation or deletion off.
    /// </summary>
    int rotateDays = 0, deleteDays = 0;
    
    object syncRoot = new object();
    
    string logFile, logDirectory, logName, logExtension;
    
    public DailyRollingTraceListener(string file, int rotateLog, int deleteLog) : base(file) {
      this.rotateDays = rotateLog;
      this.deleteDays = deleteLog;
      logFile = file;
      logDirectory = Path.GetDirectoryName(logFile);
      logName = Path.GetFileNameWithoutExtension(logFile);
      logExtension = Path.GetExtension(logFile);
      // Stored without the dot. A file with no extension gets txt for its archives.
      logExtension = String.IsNullOrEmpty(logExtension) ? "txt" : logExtension.Substring(1);
      
      RefreshStatus();
      // Reading Writer makes the base class open the named file if it has no writer yet, so null
      // means the file could not be opened.
      if (this.Writer == null) {
        throw new FileNotFoundException("Cannot open file \"" + file + "\" to log.");
      }
    }
    
    void RefreshStatus() {
      if (this.lastCheckDate == null || ((DateTime.Now - this.lastCheckDate.Value).TotalDays >= 1)) {
        
        if (this.rotateDays > 0 && File.Exists(this.logFile)) {
          DateTime creationDate = File.GetCreationTime(this.logFile).Date;
          DateTime lastWrite = File.GetLastWriteTime(this.logFile);
          // A last-write time earlier than the creation date resets the creation time, so age is
          // measured from the older of the two.
          if (lastWrite < creationDate) {
            try {
              File.SetCreationTime(this.logFile, lastWrite);
            } catch(Exception) {
            }
            creationDate = lastWrite.Date;
          }
          
          if ((DateTime.Now - creationDate).TotalDays >= this.rotateDays) {
            try {
              // The archive is named after the previous check day, or after the last-write time on
              // the first check.
              DateTime fcreateTime = this.lastCheckDate != null ?
                this.lastCheckDate.Value : File.GetLastWriteTime(this.logFile);
              
              if (this.Writer != null) {
                this.Writer.Close();
                // Clearing Writer lets the base class reopen logFile on the next write, so that
                // write lands in the new empty file.
                this.Writer = null;
              }
              
              String destFileName = logName + "-" + fcreateTime.ToString(dateFormat) + "." + logExtension;
              File.Move(logFile, Path.Combine(logDirectory, destFileName));
              File.Create(logFile).Close();
              File.SetCreationTime(this.logFile, System.DateTime.Now);
            } catch {
              
            }
          }
        }
        
        if (this.deleteDays > 0) {
          // A bare file name has an empty directory, which means the current one.
          String directory = String.IsNullOrEmpty(logDirectory) ? "." : logDirectory;
          String[] oldLogs = Directory.GetFiles(directory, logName + "-????-??-??." + logExtension, SearchOption.TopDirectoryOnly);
          
          foreach(string oldLog in oldLogs) {
            try {
              String name = Path.GetFileNameWithoutExtension(oldLog);
              // The last ten characters of the name hold the yyyy-MM-dd date. A name that fails to
              // parse is skipped by the catch.
              String datePart = name.Substring(name.Length - dateFormat.Length);
              DateTime date = DateTime.Parse(datePart);
              // The test is strictly greater: with deleteDays 90, an archive dated 90 days ago
              // stays and one dated 91 days ago is deleted.
              if ((DateTime.Now.Date - date).TotalDays > this.deleteDays) {
                File.Delete(oldLog);
              }
            } catch {
            }
          }
        }
        
        this.lastCheckDate = DateTime.Now.Date;
      }
    }
    
    ///<summary>Override Write</summary>
    public override void Write(string message) {
      // Both overrides take the same lock, so one thread's rotation cannot interleave with another
      // thread's write on this listener.
      lock (syncRoot) {
        this.RefreshStatus();
        base.Write(message);
      }
    }
    
    ///<summary>Override WriteLine to refresh status to save today's data to log file</summary>
    public override void WriteLine(string message) {
      lock (syncRoot) {
        this.RefreshStatus();
        base.WriteLine(message);
      }
    }
  }
}
