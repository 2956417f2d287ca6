/*
 * Combines QH, IKeyHolder and IRecordSource, and adds mY, which returns a BigIntegerValue.
 */
namespace App.CertificateSelection {
  interface IRecordReader : QH, IKeyHolder, IRecordSource {
    
    BigIntegerValue mY();
  }
}
