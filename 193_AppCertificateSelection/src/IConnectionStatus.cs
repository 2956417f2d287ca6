using System;

namespace App.CertificateSelection 
{
  /// <summary>
  /// Declares an EventArgs event H, a read-only bool j and three methods returning bool.
  /// </summary>
  interface IConnectionStatus 
  {
    
    event EventHandler<EventArgs> H;
    
    bool j { get; }
    
    bool cT();
    
    bool cu();

    bool cs();
  }
}
