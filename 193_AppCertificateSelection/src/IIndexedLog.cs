using System;

namespace App.CertificateSelection
{
  /// <summary>
  /// Declares two methods keyed by an Int32 index, one of which also takes a string.
  /// </summary>
  interface IIndexedLog
  {  
    void K(Int32 index, string creds);
    void T(Int32 index);
  }
}
