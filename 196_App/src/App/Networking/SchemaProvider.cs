/*
 * Returns the schema names and schema text of an optional schema definition, giving an empty list
 * or null instead of failing when no definition is set.
 */
namespace App.Networking {
  internal class SchemaProvider : SchemaProviderBase {
    private System.Data.CData.Btrieve.ISchemaDefinition schemaDefinition;

    public ObjectList<string> ListSchemas() {
      if (schemaDefinition == null)
        return new ObjectList<string>();
      return (ObjectList<string>)schemaDefinition.ListSchemas();
    }

    public string GetSchemaText(string name) {
      if (schemaDefinition == null)
        return null;
      return schemaDefinition.GetSchema(name);
    }
  }
}
