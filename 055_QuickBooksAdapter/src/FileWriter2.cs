/*
 * Passes the path to FileChecker.l with Create or Append mode, write access and a share mode that
 * defaults to None, and rethrows any failure as an IOException.
 */
namespace QuickBooksAdapter
{
   internal sealed class FileWriter2 : FileStreamBase
   {
      internal FileWriter2(string path)
         : this(path, false)
      {
      }

      internal FileWriter2(string path, bool append)
         : this(path, append, System.IO.FileShare.None)
      {
      }

      internal FileWriter2(string path, bool append, System.IO.FileShare share)
      {
         try
         {
            i = FileChecker.l(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
         }
         catch (System.Exception ex)
         {
            // The original exception stays as InnerException, so its message and cause are kept.
            throw new System.IO.IOException(ex.Message, ex);
         }
      }
   }
}
