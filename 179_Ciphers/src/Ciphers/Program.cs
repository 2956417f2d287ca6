/*
 * Writes trace output to a file that is renamed with a date suffix once it is old enough, and
 * deletes dated copies past the retention period. Each Write and WriteLine takes a private lock,
 * then calls ActivateFileName, which does the roll and cleanup at most once per calendar day
 * before the base listener writes. The constructor runs the same check at startup.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Ciphers {

  internal sealed class DailyFileTraceListener : TextWriterTraceListener {
    static string _datePattern = "yyyy-MM-dd";
    Object _lock;
    int _rollDays;
    int _retainDays;
    string FileName;
    string LogDir;
    string FileNameBase;
    string Ext;
    DateTime? CurrentDay;

    public DailyFileTraceListener(string fileName, int rollDays, int retainDays) : base(fileName) {
      _lock = new Object();
      _rollDays = rollDays;
      _retainDays = retainDays;
      this.FileName = fileName;
      this.LogDir = System.IO.Path.GetDirectoryName(fileName);
      this.FileNameBase = Path.GetFileNameWithoutExtension(fileName);
      this.Ext = System.IO.Path.GetExtension(fileName);
      // Ext is kept without its leading dot, and a name with no extension falls back to "log".
      this.Ext = String.IsNullOrEmpty(Ext) ? "log" : Ext.Substring(1);
      // An empty directory means the current one, so later Directory and Path calls get a usable
      // path.
      if (LogDir.Length == 0)
        LogDir = ".";
      ActivateFileName();
      if (Writer == null) {
        throw new System.IO.FileNotFoundException("Cannot load log file for writing: " + fileName + "! Set log name to a fileName for log files to be written.");
      }
    }

    void ActivateFileName() {
      // CurrentDay holds midnight of the last check, so this returns early until the next midnight
      // has passed.
      if (CurrentDay.HasValue) {
        TimeSpan elapsed = DateTime.Now - CurrentDay.Value;
        if (elapsed.TotalDays < 1)
          return;
      }

      if (_rollDays > 0 && File.Exists(FileName)) {
        DateTime createdDay = File.GetCreationTime(FileName).Date;
        DateTime created = File.GetCreationTime(FileName);
        if (created < createdDay) {
          try {
            File.SetCreationTime(FileName, created);
          }
          catch { }
          createdDay = created.Date;
        }

        // Age is counted from the creation date, so with rollDays 1 a file created the previous
        // day rolls on the first write after midnight.
        if ((DateTime.Now - createdDay).TotalDays >= _rollDays) {
          try {
            DateTime day = CurrentDay ?? File.GetCreationTime(FileName);
            if (Writer != null) {
              Writer.Close();
              Writer = null;
            }
            // For app.log the archive is "app", then the date as yyyy-MM-dd, then ".log".
            string archiveName = FileNameBase + day.ToString(_datePattern) + "." + Ext;
            File.Move(FileName, Path.Combine(LogDir, archiveName));
            // Recreates an empty file with a fresh creation time so the age check starts over.
            File.Create(FileName).Close();
            File.SetCreationTime(FileName, DateTime.Now);
          }
          catch { }
        }
      }

      if (_retainDays > 0) {
        string[] files = Directory.GetFiles(LogDir, FileNameBase + "*" + Ext, SearchOption.TopDirectoryOnly);
        foreach (var file in files) {
          try {
            var name = Path.GetFileNameWithoutExtension(file);
            // The last ten characters of each matching name are parsed as a date, and names that
            // fail to parse, such as the active file, are skipped by the empty catch.
            var date = name.Substring(name.Length - _datePattern.Length);
            var dt = DateTime.Parse(date);
            var diff = DateTime.Now.Date - dt;
            if (diff.TotalDays > _retainDays) {
              File.Delete(file);
            }
          }
          catch { }
        }
      }

      CurrentDay = DateTime.Now.Date;
    }

    public override void Write(string message) {
      bool @lock = false;
      try {
        // The ref flag records whether the lock was taken, so the finally block releases it only
        // then.
        System.Threading.Monitor.Enter(_lock, ref @lock);
        ActivateFileName();
        base.Write(message);
      }
      finally {
        if (@lock)
                  System.Threading.Monitor.Exit(_lock);
            }
    }

    public override void WriteLine(string message) {
      bool @lock = false;
      try {
        System.Threading.Monitor.Enter(_lock, ref @lock);
        ActivateFileName();
        base.WriteLine(message);
      }
      finally {
        if (@lock)
                  System.Threading.Monitor.Exit(_lock);
            }
    }
  }
}
