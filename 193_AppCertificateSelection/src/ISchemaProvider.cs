/*
 * Declares cE, which returns an Na.
 */
namespace App.CertificateSelection {
  interface ISchemaProvider {
    
    Na cE();
  }
}
