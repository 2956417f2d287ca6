/*
 * Lists schema names and returns schema definitions from an optional definition source. While that
 * field is null, listing yields an empty list and a lookup yields null.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Reflection.Emit;
using Microsoft.Win32;
using System.Data.Common;

namespace QueryRewriting {
internal class SchemaProvider : SchemaProviderBase {
  private System.Data.CData.ServiceNow.ISchemaDefinition schemaDefinition = null;
  
  public ItemList<string> ListSchemaNames() {
    if(schemaDefinition == null) {
      return new ItemList<string>();
	} else {
	  // The cast requires ListSchemas to return an ItemList<string>; any other type throws
	  // InvalidCastException.
	  return (ItemList<string>) schemaDefinition.ListSchemas();
	}
  }
  public string GetSchemaDefinition(string schemaName) {
    if(schemaDefinition == null) {
	  return null;
	} else {
	  return schemaDefinition.GetSchema(schemaName);
	}
  }
}
}
