/*
 * Declares five methods receiving names, sizes, int codes and bool arrays in various combinations.
 */
namespace App.CertificateSelection {
  interface IFileListingSink {
    
    void l(byte[] data, string name, long size, int flags);
    
    void K(string[] names, bool[] flags);
    
    void e(string name, int code, int count, string text, bool[] flags);
    
    void M(int code, bool[] flags);
    
    void F(int code);
  }
}
