/*
 * Wraps an optional schema definition so callers can list schema identifiers and fetch one schema
 * by identifier; with no definition set, listing gives an empty enumerator and lookup gives null.
 */
using System.Data.Common;  
using System.Security.Authentication;
using System.Web.Configuration;  
using System.Security.Permissions;  
using System.Data.SqlTypes; 

namespace System.Data.CData.Schema {
  /// <summary>
  /// Exposes the schemas of an optional schema definition.
  ///</summary>
  internal class SchemaDefinitionAdapter : AbstractSchemaDefinition {
    private PostgreSQL.ISchemaDefinition schemaDefinition;
		public EvdeFen.CacheProvider.ValueEnumerator<string> ListSchemas() {
		  if (schemaDefinition == null){
			  return new EvdeFen.CacheProvider.ValueEnumerator<string>();
      }
      // The cast throws InvalidCastException unless the definition's result is a
      // ValueEnumerator<string>.
      return (EvdeFen.CacheProvider.ValueEnumerator<string>)schemaDefinition.ListSchemas();
		}

		public string GetSchema(string schemaId) {
		  if (schemaDefinition == null){
			  return null;
		  }
      return schemaDefinition.GetSchema(schemaId);
		}

  }
}
