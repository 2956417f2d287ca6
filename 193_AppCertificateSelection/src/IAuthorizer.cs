/*
 * Declares one method, s, which takes an NQ and a string and returns a bool.
 */
namespace App.CertificateSelection {
  interface IAuthorizer {
    
    bool s(NQ target, string value);
  }
}
