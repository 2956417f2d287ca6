/*
 * Opens a file for writing, either truncating it or appending to it, stores the stream in the
 * inherited Stream property, and turns any failure while opening into an IOException.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Web;
using System.Windows.Forms;
using App.Core;
namespace App.Core {
  sealed class FileWriter : StreamBase {
    internal FileWriter(string path) : this(path, false) {
    }
    internal FileWriter(string path, bool append) : this(path, append, FileShare.None) {
    }
    internal FileWriter(string path, bool append, FileShare share) {
      try {
        Stream = FileStreamOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      }
      catch (Exception ex) {
        // The original exception is kept as InnerException, so callers that catch only IOException
        // still see the cause.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
