/*
 * Combines QH, IKeyHolder and ISchemaProvider, and adds cc, which returns a BigIntegerValue.
 */
namespace App.CertificateSelection {
  interface IRecordDeleter : QH, IKeyHolder, ISchemaProvider {
    
    BigIntegerValue cc();
  }
}
