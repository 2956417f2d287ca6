/*
 * Receives a nested walk over schema-described data in Begin and End calls for values, arrays and
 * groups, with metadata values and schema binding as separate calls.
 */
namespace BigQueryConnector
{
    internal interface IOperationWriter
    {
        void BeginValue(string name, AvroSchema schema, FieldDefinition field, ReadOptions options);
        void EndValue();
        void BeginArray(string name, AvroSchema schema, FieldDefinition field, ReadOptions options);
        void EndArray();
        void BeginGroup(string name, AvroSchema schema, FieldDefinition field, ReadOptions options);
        void EndGroup();
        void SetMetadataValue(string name, AvroSchema schema, FieldDefinition field, object value, ReadOptions options);
        void OnSchemaBound(AvroSchema schema);
    }
}
