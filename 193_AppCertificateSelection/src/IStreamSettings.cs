/*
 * Declares int, bool and string members and two CertificateEntry members. xu has a no-argument
 * form returning a string and a form taking a CertificateEntry.
 */
namespace App.CertificateSelection {
  interface IStreamSettings {
    
    void xj(string name);
    
    string xu();
    
    void xQ(int enableExtraBytes);
    
    int xs();
    
    void xV(int enabled);
    
    int xA();
    
    void xO(int noMessageTrail);
    
    int xL();
    
    void xT(bool blocking);
    
    bool xI();

    bool xY();

    bool xp();
    
    void xu(CertificateEntry certificate);

    CertificateEntry xr();
  }
}
