/*
 * Exposes schema listing and lookup through an optional schema definition, returning an empty list
 * or null instead of calling it when none is set.
 */
namespace NetSuiteConnector
{
  internal class SchemaDefinitionAdapter : SchemaProviderBase {
    private System.Data.CData.NetSuite.ISchemaDefinition schemaDef;

    public ItemList<string> ListSchemas() {
      if (schemaDef == null) {
        return new ItemList<string>();
      }
      return (ItemList<string>)schemaDef.ListSchemas();
    }

    public string GetSchema(string schemaId)
    {
      if (schemaDef == null)
      {
        return null;
      }
      return schemaDef.GetSchema(schemaId);
    }
  }
}
