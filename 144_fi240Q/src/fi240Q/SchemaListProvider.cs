/*
 * Reads schema names and single schema definitions from an optional ISchemaDefinition, giving an
 * empty list or null when none is set.
 */
using System.Data.Common;
using System.Timers;
using System.Transactions;

namespace fi240Q
{
  internal class SchemaListProvider : OP {

    private System.Data.CData.ApacheHive.ISchemaDefinition schemaDefinition;

    public OGI<string> P() {
      var tables = schemaDefinition == null ? new OGI<string>() : (OGI<string>) schemaDefinition.ListSchemas();
      return tables;
    }

    public string J(string s) {
      return schemaDefinition == null ? null : schemaDefinition.GetSchema(s);
    }
  }
}
