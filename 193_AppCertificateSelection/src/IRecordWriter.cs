/*
 * Combines IRecordContext, IKeyHolder and QI, and adds cF, which returns a BigIntegerValue.
 */
namespace App.CertificateSelection {
  interface IRecordWriter : IRecordContext, IKeyHolder, QI {
    
    BigIntegerValue cF();
  }
}
