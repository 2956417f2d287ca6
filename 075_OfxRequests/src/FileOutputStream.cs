/*
 * Opens a file for writing; shorter constructors default to overwriting without sharing, and any
 * opening failure is rethrown as an IOException wrapping the original.
 */
namespace OfxRequests
{
   using System;
   using System.IO;

// File output stream that opens its target for writing, either appending or overwriting.
   internal sealed class FileOutputStream : ByteStream
   {
      internal FileOutputStream( string path)
         : this( path, false )
      {}

      internal FileOutputStream( string path, bool append)
         : this( path, append, FileShare.None )
      {}

      internal FileOutputStream( string path, bool append, FileShare share)
         : base()
      {
         try
         {
            // False selects FileMode.Create, which truncates an existing file.
            S = PathUtility.v(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
         }
         catch (Exception ex){ throw new IOException( ex.Message, ex); }
      }
   }
}
