using System;

namespace App.CertificateSelection 
{
  /// <summary>
  /// Declares one method, v, taking an Int32 and a string.
  /// </summary>
  interface ILogLevelSink
  {
    void v(Int32 level, string creds);
  }
}
