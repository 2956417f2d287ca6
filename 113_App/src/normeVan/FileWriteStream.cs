/*
 * Picks a write mode and share option from the arguments, passes them with the file name to jKg.J,
 * keeps the result in T, and rethrows any failure as an IOException.
 */
using System;
using System.IO;

namespace normeVan
{

 /// <summary>
 /// A stream that supports writing to a file.
 /// </summary>
 internal sealed class FileWriteStream : jYY
 {
  /// <summary>
  /// Defaults to overwriting and no sharing.
  /// </summary>
  internal FileWriteStream(string fileName) : this(fileName, false)
  {
  }

  internal FileWriteStream(string fileName, bool append) : this(fileName, append, FileShare.None)
  {
  }

  internal FileWriteStream(string fileName, bool append, FileShare shareOption)
  {
   try
   {
    // Append mode adds to the end of the file; Create mode replaces any existing file.
    this.T = jKg.J(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write, shareOption);
   }
   catch (Exception ex)
   {
    // Keeps the original message and the original exception as the inner exception.
    throw new IOException(ex.Message, ex);
   }
  }
 }


}
