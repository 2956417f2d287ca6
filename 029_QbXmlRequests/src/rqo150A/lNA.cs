using System;
using System.IO;

namespace rqo150A {
   /// <summary>
   /// provides log writing methods in log fils.
   /// </summary>
   internal sealed class lNA : ltt {

       #region constructors
       /// <summary>
       ///  constructor
       /// </summary>
       /// <param name="pathName"></param>
       internal lNA(string pathName) : this(pathName, false) {
       }

       /// <summary>
       ///  constructor
       /// </summary>
       /// <param name="pathName"></param>
       internal lNA(string pathName, bool append) : this(pathName, append, FileShare.None) {
       }

       /// <summary>
       ///  constructor
       /// </summary>
       /// <param name="pathName"></param>
       internal lNA(string pathName, bool append, FileShare fileshare) {
           try {
               // Append keeps existing content and needs write-only access; otherwise Create
               // truncates an existing file.
               E = lez.x(pathName, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, fileshare);
           } catch (Exception e) {
               // Every failure is rethrown as IOException with the original kept inner, so callers
               // catch one type.
               throw new IOException(e.Message, e);
           }
       }
       #endregion
   }
}
