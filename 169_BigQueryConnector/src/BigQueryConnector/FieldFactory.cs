/*
 * Builds one field's ColumnRecord from its name, Avro schema and type name. Only a Decimal logical
 * type carries precision and scale into it.
 */
namespace BigQueryConnector {
	internal class FieldFactory {
		protected virtual ColumnRecord CreateField(string name, AvroSchema schema, string typeName) {
			int dataType = SchemaTypeMapper.b(schema);
			int columnSize = Constants.y(dataType);
			int precision = 0;
			int scale = 0;
			bool isDecimal = schema.LogicalType == LogicalTypeKind.Decimal;
			ColumnRecord column;
			// Both branches pass the same arguments except precision and scale: decimal(10, 2)
			// gives 10 and 2, and any other schema gives 0 and 0.
			if (!isDecimal) {
				column = new ColumnRecord(-1, "", "", "", "", name, (string)null, dataType, columnSize, precision, scale, false, false, false, true, true, false, false, typeName, (string)null, (System.Collections.Hashtable)null);
			} else {
				precision = schema.Precision;
				scale = schema.Scale;
				column = new ColumnRecord(-1, "", "", "", "", name, (string)null, dataType, columnSize, precision, scale, false, false, false, true, true, false, false, typeName, (string)null, (System.Collections.Hashtable)null);
			}
			return column;
		}
	}
}
