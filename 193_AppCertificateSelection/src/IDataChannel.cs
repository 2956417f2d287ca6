/*
 * Declares operations on byte buffers, a CertificateException and a bool. Q returns an int from a
 * slice, and V takes a slice plus a position and a length.
 */
namespace App.CertificateSelection {
  interface IDataChannel {
    
    int Q(byte[] buffer, int offset, int count);
    
    void V(byte[] buffer, int offset, int count, int position, int length);
    
    void xr(byte[] data);
    
    void xH(CertificateException error);
    
    void xg();
    
    void xW(bool enabled);
    
    void xD();
  }
}
