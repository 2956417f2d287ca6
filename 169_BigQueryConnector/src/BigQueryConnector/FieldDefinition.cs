/*
 * Holds one Avro field: a name fixed at construction, plus settable documentation, schema, default
 * value, namespace and an alias list created with the object.
 */
namespace BigQueryConnector {
    internal sealed class FieldDefinition {

        public readonly string Name;
        public string Documentation;

        public AvroSchema Schema;

        public object DefaultValue;

        public string Namespace;

        public ItemList<string> Aliases = new ItemList<string>();
        public FieldDefinition(string b) {
            Name = b;
        }
    }
}
