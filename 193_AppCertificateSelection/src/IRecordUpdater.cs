/*
 * Combines IRecordContext, QH and IKeyHolder, and adds cx, which returns a BigIntegerValue.
 */
namespace App.CertificateSelection {
  interface IRecordUpdater : IRecordContext, QH, IKeyHolder {
    
    BigIntegerValue cx();
  }
}
