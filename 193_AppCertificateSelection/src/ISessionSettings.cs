/*
 * Declares a broad contract. Parameterless methods return a bool, Int32, Int64, string, object or
 * byte array, and one-argument void methods accept those same types. It also declares byte-buffer
 * operations and methods taking CertificateException and IDataPipe values. Many names appear twice
 * with different parameter lists, so the compiler picks the member by argument types.
 */
using System;

namespace App.CertificateSelection {
  interface ISessionSettings {
    
    /// <summary>
    /// xN() returns an object, while xN(bool) is a separate void member. xz, Fg, FD, FN, Fz, FK and
    /// others follow the same pattern with differing types, so an implementer must supply every
    /// form.
    /// </summary>
    object xN();
    
    void xB(object request);
    
    string Fg();
    
    void FY(string preAuthToken);
    
    Int32 FD();
    
    void Fp(Int32 resultCode);
    
    string FN();
    
    void Fr(string data);
    
    Int32 Fz();
    
    void FH(Int32 capacity);
    
    bool EK();
    
    bool xz();
    
    void xD(bool receive);
    
    bool Ex();
    
    void FW(bool send);
    
    Int64 FO();
    
    void Fj(Int64 lastSend);
    
    bool FT();
    
    void FQ(bool computeHashOfData);
    
    bool FV();
    
    void Fc(bool hmac);
    
    bool EF();
    
    void FB(bool data);
    
    Int32 EE();
    
    void Fg(Int32 mode);
    
    bool Fx();
    
    void xz(bool isInput);
    
    Int32 FE();
    
    void Fx(Int32 position);
    
    bool FK();
    
    void xN(bool isAtEof);
    
    bool Em();
    
    void FD(bool isCompleted);
    
    Int32 Ec();
    
    void FN(Int32 state);
    
    bool Ej();
    
    void Fz(bool isConnectionClosed);
    
    bool EQ();
    
    void EK(bool isFirstRecord);
    
    bool EV();
    
    void Ex(bool isInCache);
    
    Int32 EO();
    
    void EF(Int32 chunkStyle);
    
    Int32 ET();
    
    void EE(Int32 chunkLength);
    
    Int32 Eu();
    
    void Em(Int32 headerRead);
    
    Int32 Es();
    
    void Ec(Int32 decryptionPosition);
    
    byte[] FF();
    
    void FK(byte[] iVCopy);
    
    Int32 Fm();
    
    void FF(Int32 recv);
    
    bool Fc();
    
    void FE(bool isClient);
    
    bool Fj();
    
    void Fm(bool isCachingModeSet);
    
    bool FH();
    
    void FA(bool isBlocking);
    
    bool Fr();
    
    void Fs(bool computeHashOfAllBytes);
    
    bool FB();
    
    void FI(bool flush);
    
    void Fu();
    
    void xg(bool cachingMode);
    
    void T(bool retValue, bool input);
    
    void Ej(byte[] HMAC);
    
    void V(byte[] buffer, int offset, int count);
    
    /// <summary>
    /// E takes an array and three ints: one int more than V, which takes only an offset and a
    /// count.
    /// </summary>
    void E(byte[] currIV, int p, int offset, int count);
    
    Int32 FQ();
    
    void FV(byte[] HMACTruncated);
    
    void FW();
    
    /// <summary>
    /// FL(IDataPipe) takes a pipe and Fp() returns one. FL() with no argument is a separate member.
    /// </summary>
    void FL(IDataPipe enc);
    
    IDataPipe Fp();
    
    void FL();
    
    void FO(CertificateException output);
    
    void FT(CertificateException multiCall);
    
    void u(byte[] buffer, bool output);
    
    void Fu(CertificateException decrypt);
    
    void FI();
    
    void s(int diff, byte[] buffer);
  }
}
