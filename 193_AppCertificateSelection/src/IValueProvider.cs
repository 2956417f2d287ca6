/*
 * Declares cQ, returning an object, and cV, returning a bool.
 */
namespace App.CertificateSelection {
  interface IValueProvider {
    object cQ();
    
    bool cV();
  }
}
