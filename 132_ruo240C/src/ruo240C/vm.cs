/*
 * Returns schema names and schema text from an optional schema provider. When none is assigned,
 * the list comes back empty and lookups return null.
 */
using System; using System.Data.CData.SQL;
using System.Collections; using System.Collections.Generic;
namespace ruo240C {


      class vm : vU {
        public vaG<string> g() {
          if (schemaProvider == null)
            return new vaG<string>();
          return (vaG<string>)schemaProvider.ListSchemas();
        }
        public string P(string name) {
          if (schemaProvider == null)
            return null;
          return schemaProvider.GetSchema(name);
        }
        private System.Data.CData.SQL.ISchemaDefinition schemaProvider;
      }
  }
