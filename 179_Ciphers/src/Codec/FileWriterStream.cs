using System;
using System.Linq;

using System.IO;
using MelmeTro.core.j2cs;

namespace Codec {
  internal sealed class FileWriterStream : CoreStream {

    internal  FileWriterStream (string  name ): this ( name   , false) {
    }

    /// <summary>
    /// With no share mode given, the file is opened with FileShare.None, so no other handle can
    /// open it while this stream holds it.
    /// </summary>
    internal  FileWriterStream (string  name , bool  append ): this ( name   , append   , FileShare.None) {
    }

    ///<summary> Creates a FileWriter object given a file name, a boolean indicating whether
    ///or not to append the data written, and a share mode. </summary>
    ///<param name="name"> the file name </param>
    ///<param name="append">   if <code>true</code>, then data will be written to the
    ///                   end of the file rather than the beginning. </param>
    internal  FileWriterStream (string  name , bool  append , System.IO.FileShare  share ) {
      try {
        // Append keeps the existing bytes and writes after them; Create makes the file or cuts an
        // existing one to zero length.
        this.BaseStream = JavaFile.Ⴗ ( name   , ( append )?(FileMode.Append ):( FileMode.Create ) , FileAccess.Write   ,
            share   );
      }
      catch (Exception   e ) {
        // Any failure from the open reaches the caller as an IOException holding the first error.
        throw new IOException(  e .Message  , e );
      }
    }
  }
}
