/*
 * Holds the schema and column layout for one read stream, and BigQueryStreamReader builds its row
 * reader from these values. Both constructors fill the column arrays from the same SchemaField2
 * getters. They differ only in which source they set: an AvroSchema goes into ArrowSource and a
 * SchemaTable goes into AvroSource, leaving the other null. BigQueryStreamReader chooses its
 * reader by checking which of the two is null, together with ResultType.
 */
using System;

namespace BigQueryConnector {

	internal sealed class StreamState : StreamStateBase {
		public readonly String StreamName;
		public readonly ConnectionProperties Metadata;
		public readonly int[] ColumnIndexes;
		public readonly int[] ColumnOffsets;
		public readonly bool[] NullableFlags;
		public readonly int[] ColumnTypes;
		public readonly AvroSchema ArrowSource;
		public readonly SchemaTable AvroSource;
		public readonly String ResultType;

		internal StreamState(string streamName, ConnectionProperties metadata, SchemaField2 field, AvroSchema schema, string resultType) {
			StreamName = streamName;
			Metadata = metadata;
			this.ColumnIndexes = field.GetSpans();
			ColumnOffsets = field.GetRepeatCounts();
			NullableFlags = field.GetRepeatedFlags();
			ColumnTypes = field.GetTypeCodes();
			ArrowSource = schema;
			AvroSource = null;
			ResultType = resultType;
		}

		internal StreamState(string streamName, ConnectionProperties metadata, SchemaField2 field, SchemaTable schema, string resultType) {
			StreamName = streamName;
			Metadata = metadata;
			this.ColumnIndexes = field.GetSpans();
			ColumnOffsets = field.GetRepeatCounts();
			NullableFlags = field.GetRepeatedFlags();
			ColumnTypes = field.GetTypeCodes();
			ArrowSource = null;
			AvroSource = schema;
			ResultType = resultType;
		}

		public void Release() {
		}
	}
}
