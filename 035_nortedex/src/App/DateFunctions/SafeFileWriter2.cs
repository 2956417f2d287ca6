/*
 * Opens a file for writing through FileOpener2, either truncating it or appending to it, and keeps
 * the result in the stream field.
 */
using System;
using System.IO;

namespace App.DateFunctions
{
   internal sealed class SafeFileWriter2 : FileWriterBase
   {
      internal SafeFileWriter2(string path)
         : this(path, false)
      {
      }

      /// <summary>
      /// Without a share argument, the file is opened with FileShare.None.
      /// </summary>
      internal SafeFileWriter2(string path, bool append)
         : this(path, append, FileShare.None)
      {
      }

      internal SafeFileWriter2(string path, bool append, FileShare share)
      {
         try
         {
            stream = FileOpener2.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
         }
         catch (Exception ex)
         {
            // Any failure is rethrown as an IOException with the same message and the original
            // exception as its inner exception.
            throw new IOException(ex.Message, ex);
         }
      }
   }
}
