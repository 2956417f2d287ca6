/*
 * Opens a named file for reading as the base stream of a CoreStream, and reports any failure
 * during opening as an IOException.
 */
using System;

namespace Codec {
  internal sealed class FileReaderStream : MelmeTro.core.j2cs.CoreStream {

    internal  FileReaderStream (MelmeTro.core.j2cs.JavaFile  file ): this ( file.ႠႰ() ) {
    }

    internal  FileReaderStream (string  name ) {
      try {
        // The FileShare.Read argument lets other readers open the file at the same time but not
        // writers.
        this.BaseStream = MelmeTro.core.j2cs.JavaFile.Ⴗ ( name   , System.IO.FileMode.Open   , System.IO.FileAccess.Read   , System.IO.FileShare.Read   );
      }
      catch (Exception   e ) {
        // Keeps the original message and inner exception.
        throw new System.IO.IOException(  e .Message  , e );       }
    }

    internal sealed class PathInfo {
      internal string  FilePath ; internal MelmeTro.core.j2cs.JavaVector  Chunks ;
    }
  }
}
