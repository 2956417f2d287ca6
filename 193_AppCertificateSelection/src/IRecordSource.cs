/*
 * Declares mL, which returns a BigIntegerValue.
 */
namespace App.CertificateSelection {
  interface IRecordSource 
  {
    
    BigIntegerValue mL();
  }
}
