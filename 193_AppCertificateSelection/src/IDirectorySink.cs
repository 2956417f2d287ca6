/*
 * Extends ILogEvents with methods taking codes, names, messages, bool arrays, and a byte array
 * with size and count. T and W each have an overload taking only an int, so a call with one int
 * argument binds to that overload.
 */
namespace App.CertificateSelection {
  interface IDirectorySink : ILogEvents {
    
    void L(int code, string message);
    
    void T(string name, int code, string message);
    
    void X(int code, string text);
    
    void T(int code);
    
    void c(int code, string text);
    
    void R(string name, string value);
    
    void W(int code, string name, string value);
    
    void n(string name, bool[] flags);
    
    void o(string first, string second, string third, string fourth, string fifth, bool enabled);
    
    void s(string name, int code, string text);
    
    void W(int code);
    
    void v(int code, long size, int count, byte[] data);
  }
}
