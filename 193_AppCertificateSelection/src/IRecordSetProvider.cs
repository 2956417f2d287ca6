/*
 * Declares three parameterless methods, each returning a BigIntegerValue.
 */
namespace App.CertificateSelection {
  interface IRecordSetProvider {
    
    BigIntegerValue mD();
    
    BigIntegerValue mN();
    
    BigIntegerValue mz();
  }
}
