using System.Data.CData.AmazonS3;

namespace DataProvider {
	internal class SchemaProvider3 : SchemaBase {
		#region Methods
		/// <summary>
		/// Returns a list of available schemas.
		/// </summary>
		/// <returns>
		/// A list of schema names, empty if no schema definition is set.
		/// </returns>
		public RecordList2<string> GetSchemas() {
			// With no schema definition set, an empty list is returned rather than null.
			if (realCommand == null)
				return new RecordList2<string>();
			return (RecordList2<string>)realCommand.ListSchemas();
		}

		/// <summary>
		/// Returns the schema for the specified name.
		/// </summary>
		/// <param name="dbName">
		/// A string that contains the name of the schema.
		/// </param>
		/// <returns>
		/// The schema, or null if no schema definition is set.
		/// </returns>
		public string FindSchema(string dbName) {
			// With no definition set, every name resolves to null.
			if (realCommand == null)
				return null;
			return realCommand.GetSchema(dbName);
		}
		#endregion Methods

		#region Fields
		private ISchemaDefinition realCommand;
		#endregion Fields
	}

}
