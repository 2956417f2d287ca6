/*
 * Declares an empty class whose only member is a public parameterless constructor.
 */
namespace BigQueryConnector {
	internal class SchemaMarker {
		public SchemaMarker() { }
	}
}
