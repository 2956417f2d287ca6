/*
 * Declares members taking bools, ints, strings and a byte slice. mT, mu and ms each have a
 * parameterless form and a one-argument form.
 */
using System.Net.Sockets;

namespace App.CertificateSelection {
  interface IStreamWriter {
    
    void mT(bool keepAlive);

    void p(byte[] buffer, int posn, int count);

    void mu(int requestTimeoutSecs);

    void mO();

    void mT();

    void ms(string acceptedEncoding);

    bool mA(string encoding);

    void mu();
    
    bool ms();
  }
}
