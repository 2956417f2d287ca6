/*
 * Combines QI, IKeyHolder and IRecordSource, and adds mI, which returns a BigIntegerValue.
 */
namespace App.CertificateSelection 
{
  interface IRecordFilter: QI, IKeyHolder, IRecordSource
  {  
    BigIntegerValue mI();
  }
}
