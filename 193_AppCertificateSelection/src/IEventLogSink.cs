/*
 * Extends ILogEvents with methods taking codes and messages, a byte array with a bool, and a
 * parameterless s.
 */
namespace App.CertificateSelection {
  interface IEventLogSink : ILogEvents {
    
    void L(int code, string message);
    
    void n(string source, int code, string message);
    
    void C(byte[] data, bool outgoing);
    
    void U(int code, string text);
    
    void B(int code, string text);
    
    void s();
  }
}
