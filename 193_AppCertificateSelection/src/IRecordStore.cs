/*
 * Extends IRecordReader with six BigIntegerValue methods. The other listed bases are already
 * inherited through IRecordReader.
 */
namespace App.CertificateSelection {
  interface IRecordStore : IRecordReader, QH, IKeyHolder, IRecordSource {
    
    BigIntegerValue mp();
    
    BigIntegerValue mr();
    
    BigIntegerValue mH();
    
    BigIntegerValue mW();
    
    BigIntegerValue mB();
    
    BigIntegerValue mg();
  }
}
