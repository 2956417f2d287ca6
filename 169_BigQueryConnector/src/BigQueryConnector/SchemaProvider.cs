/*
 * Exposes schema lookups that delegate to a schema definition, returning an empty list or null
 * instead when none is set.
 */
using System.Data.CData.GoogleBigQuery;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using ZenraRa;

namespace BigQueryConnector {
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class SchemaProvider : ConnectionSchemaBase {
		private System.Data.CData.GoogleBigQuery.ISchemaDefinition schemaDefinition;
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public ItemList<string> ListSchemas() {
			if (schemaDefinition == null) {
				return new ItemList<string>();
			}

			// The cast assumes the definition returns an ItemList<string>; any other type throws
			// InvalidCastException.
			var schemas = (ItemList<string>) schemaDefinition.ListSchemas();
			return schemas;
			}
		public string FindSchema(string name){
			if (schemaDefinition == null){
					return null;
			}
			string schema = schemaDefinition.GetSchema(name);
			return schema;
			}
		}
}
