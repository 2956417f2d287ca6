/*
 * Declares members taking ints, a long, a bool, a string, an Rc or a start-to-end byte range. mQ
 * and mV are each overloaded with and without an argument.
 */
namespace App.CertificateSelection {
  interface IBufferWriter {
    
    void mm(int value);

    void mc(bool enabled);
    
    void mj(Rc item);
    
    void mQ();

    void mQ(bool setBodyQuery);
    
    void E(byte[] buffer, int start, int end);
    
    void xK(int value);
    
    void mV();
    
    void H();
    
    void mV(string text);
    
    void mO(long value);
  }
}
