/*
 * Declares C, returning a string array, and J, returning a bool.
 */
namespace App.CertificateSelection {
  interface INameList {
    
    string[] C();
    
    bool J();
  }
}
