/*
 * Combines QI, IKeyHolder and ISchemaProvider, and adds cm, which returns an Nc.
 */
namespace App.CertificateSelection
{
  interface IQueryProvider : QI, IKeyHolder, ISchemaProvider
  {  
    Nc cm();
  }
}
