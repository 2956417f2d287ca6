/*
 * Declares cK, which returns an IRecordSetProvider.
 */
namespace App.CertificateSelection {
  interface IRecordContext {
    
    IRecordSetProvider cK();
  }
}
