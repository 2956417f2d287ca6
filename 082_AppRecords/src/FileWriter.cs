/*
 * Passes the path, a mode chosen by append, write access and a sharing flag to FileOpener.w and
 * keeps its result in i.
 */
using System.IO;

namespace App.Records {
  internal sealed class FileWriter: FileWriterBase {
    internal FileWriter(string path) : this(path,false) {
    }
    /// <summary>
    /// Defaults to FileShare.None.
    /// </summary>
    internal FileWriter(string path, bool append) : this(path,append,FileShare.None) {
    }
    internal FileWriter(string path, bool append, FileShare share) {
      try {
        // append true selects FileMode.Append, false selects FileMode.Create.
        i=FileOpener.w(path,append?FileMode.Append:FileMode.Create,FileAccess.Write,share);
      } catch(System.Exception e) {
        // Every failure surfaces as IOException, with the original exception kept as inner.
        throw new System.IO.IOException(e.Message,e);
      }
    }
  }
}
