using System;

namespace App.CertificateSelection {
  /// <summary>
  /// Declares byte-slice operations alongside one-argument methods taking strings, bools, an Int32,
  /// a CertificateEntry, an IDataChannel or an ILogEvents. EI, EY, Ep and Er each have a
  /// parameterless form and a one-argument void form, and the call's arguments choose between them.
  /// </summary>
  interface IDataPipe
  {
    
    bool EI();
    
    int u(byte[] buffer, int offset, int count);
    
    void s(byte[] buffer, int offset, int count);
    
    void m(byte[] buffer, int offset, int count, Int32 flags);
    
    object EY();
    
    object Ep();
    
    void EO(IDataChannel channel);
    
    void ET(string text);
    
    void Eu(string text);
    
    void Es(bool enabled);
    
    void EA(CertificateEntry key);
    
    void EL(object value);
    
    void EI(Int32 value);
    
    void EY(eP value);
    
    void Ep(bool enabled);
    
    void Er(bool enabled);
    
    void EH(ILogEvents events);
    
    void Er();
    
    void EW(bool enabled);
  }
}
