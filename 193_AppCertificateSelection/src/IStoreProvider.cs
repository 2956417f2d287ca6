using System;
using System.Security;

namespace App.CertificateSelection {
  
  /// <summary>
  /// Certificate store operations, such as creating keys and certificates, importing and exporting
  /// them, and listing the entries of a store.
  /// </summary>
  interface IStoreProvider {
    
    void K(string data, int rSABits, int iV, int mode, CertificateEntry key, ew length, CertificateCollection type, string seed, int seedLength, string password);
    
    void Eg(CertificateManager dst);
    
    void ED(string destFile);
    
    ew I(string name, byte[] text);
    
    ew I(string name, string text);
    
    byte[] EN(string data);
    
    CertificateEntry[] Ez(string store);
    
    IntPtr EH();
    
    int EW();
    
    string Y(string name, string value);
    
    bool mK(string text);
    
    string mx(string text);
    
    QH p(string text, string type);
    
    string r(string srcData, byte[] bytes);
    
    QI H(string srcData, byte[] bytes);
    
    /// <summary>
    /// j and Q take a source file or bytes, a private key path or data, and an RSA key size in
    /// bits.
    /// </summary>
    void j(string srcFile, string sPath, string data, int rSABits);

    void Q(byte[] srcData, string prikeyFile, string data, int rSABits);

    void x(string srcData, int rSABits, int iV, int mode, CertificateEntry key, ew length, CertificateCollection type, string seed, int seedLength, string password);

    void A(int bmBits, byte[] srcData, string dstData);

    void EB();
    
    void mF(IntPtr bitmap);
    
    string u(byte[] bytes, long length, int rSABits, int bitmap, string destDir);  
  }
}
