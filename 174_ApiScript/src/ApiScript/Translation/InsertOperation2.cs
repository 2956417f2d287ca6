/*
 * Accumulates rows into one insert command and sends it when results are requested. The first
 * ExecuteBatch call inspects the statement's columns once. It records each column's field type,
 * notes whether an _id column exists, and checks whether any column name contains the path
 * separator. Each call then adds one document to the "documents" array. The document is written
 * field by field when all names are plain, or built as a BsonNode tree and written in one go when
 * dotted paths need nesting. GetBatchResults closes the command, runs it, and maps any reported
 * write errors onto per-row results.
 */
using System;

namespace ApiScript.Translation
{
internal sealed class InsertOperation2 : OperationBase2, IUpdateWriter {
	private int[] fieldTypes;
	private static readonly TableReference writeErrorsTable;
	private static Document idColumn;
	private static ValueWrapper idColumnInfo;
	private bool hasId = false;
	private bool flat = true;
	static InsertOperation2() {
		// Shared across instances: the table used to read write errors from the command reply, and
		// an _id column used when a generated id must go into a nested document.
		writeErrorsTable = TableReference.Parse(QueryShape.Create("$cmd.writeErrors").Build());
		idColumn = new ColumnReference("_id");
		idColumnInfo = new ValueWrapper(new ColumnDefinition("_id", 16, 2000));
		idColumn.SetColumnInfo(idColumnInfo);
	}
	public InsertOperation2(DatabaseSession session, MongoConnection connection) : base(session, connection) {
	}
	public void Execute(ExecutionRequest request, CacheEntry entry) {
		ExecuteBatch(request, entry, null);
	}
	public void ExecuteBatch(ExecutionRequest request, CacheEntry entry, ParameterList parameters) {
		int index;
		Document column;
		BsonNode document;
		int parameterIndex;
		object value;
		TypedValue literal;
		ParameterEntry parameter;
		int valueType;
		bool skip = !(writer == null);
		if (!skip) {
			hasId = false;
			this.flat = true;
			databaseName = SharedHelpers.ResolveName(entry.GetInsertStatement().GetTable(), settings);
			this.tableName = entry.GetInsertStatement().GetTable();
			// fieldTypes runs parallel to the column list. The flags and types come from the first
			// call only and are reused for later rows.
			fieldTypes = new int[entry.GetInsertStatement().GetColumns().Length()];
			entry.GetInsertStatement().SetResolver(new CollectionResolver(session, settings.Database, ((FindRequest)entry.GetInsertStatement()).GetTableName()));
			for (index = 0; index < entry.GetInsertStatement().GetColumns().Length(); index++) {
				column = entry.GetInsertStatement().GetColumns().ItemAt(index);
				skip = !StringHelper.EqualsIgnoreCase("_id", column.GetName());
				if (!skip) {
					hasId = true;
				}
				// A single dotted name switches every row of this command to tree building.
				skip = column.GetName().IndexOf(settings.PeriodsSeparator) < 0;
				if (!skip) {
					this.flat = false;
				}
				fieldTypes[index] = FilterTranslator.GetFieldType(column.GetColumnInfo().GetDefinition());
			}
			writer = new BsonWriter(this);
			writer.BeginDocument();
			writer.BeginSimpleElement("insert", 2);
			writer.SetValue(((FindRequest)entry.GetInsertStatement()).GetTableName());
			writer.EndElement();
			writer.BeginSimpleElement("documents", 4);
		}
		document = null;
		skip = !this.flat;
		if (!skip) {
			writer.BeginSimpleElement(string.Concat((object)batchCount), 3);
		} else {
			document = new BsonNode();
			document.Name = string.Concat((object)batchCount);
			document.Type = 3;
		}
		// An ObjectId is generated only when GenerateId is set and no column supplies _id; it is
		// written before the row's columns.
		skip = !settings.GenerateId || hasId;
		if (!skip) {
			skip = !this.flat;
			if (!skip) {
				writer.BeginSimpleElement("_id", 7);
				writer.SetValue(SharedHelpers.GenerateObjectId());
				writer.EndElement();
			} else {
				this.SetNestedValue(document, idColumn, SharedHelpers.GenerateObjectId(), 7);
			}
		}
		// Non-literal columns take parameters in order. For example, with literal a and
		// placeholders b and c, b takes parameter 0 and c takes parameter 1.
		parameterIndex = 0;
		for (index = 0; index < entry.GetInsertStatement().GetColumns().Length(); index++) {
			value = null;
			column = entry.GetInsertStatement().GetColumns().ItemAt(index);
			skip = !column.GetExpression().IsLiteral();
			if (!skip) {
				literal = column.GetExpression().GetLiteral();
				// Null literals leave value null.
				skip = literal.GetKind() == ValueKind.Null || (object)literal == (object)TypedValue.GetNull();
				if (!skip) {
					value = literal.GetValue();
				}
			} else {
				skip = parameters == null;
				if (!skip) {
					parameter = parameters.GetParameter(parameterIndex);
					skip = parameter == null;
					if (!skip) {
						value = parameter.GetValue();
					}
					// The index advances even when the parameter is null, which keeps later
					// columns aligned.
					parameterIndex++;
				}
			}
			// Null values are written with type 10 instead of the column's type.
			valueType = value == null ? 10 : fieldTypes[index];
			skip = !this.flat;
			if (!skip) {
				writer.BeginSimpleElement(column.GetName(), valueType);
				writer.SetValue(value);
				writer.EndElement();
			} else {
				this.SetNestedValue(document, column, value, valueType);
			}
		}
		skip = !this.flat;
		if (!skip) {
			writer.EndElement();
		} else {
			FilterTranslator.WriteNode(document, writer);
		}
		batchCount++;
	}
	public int[] GetBatchResults() {
		FindRequest2 request;
		ColumnPairs pairs;
		CursorFactory factory;
		CursorFetcher fetcher;
		ChunkList<BatchItem> writeErrors;
		int[] result;
		object[] args;
		try {
			connection.Authenticate(databaseName);
		} catch (ServerVersionException) {
			string operation = "executeQuery";
			string message = "The database '{0}' doesn't exist.";
			args = new object[1];
			args[0] = databaseName;
			throw ErrorMessages.CreateException(operation, message, args);
		}
		writer.EndElement();
		// ContinueOnError adds "ordered": false, so the server keeps going after a failed
		// document.
		bool skip = !settings.ContinueOnError;
		if (!skip) {
			writer.BeginSimpleElement("ordered", 8);
			writer.SetValue("false");
			writer.EndElement();
		}
		writer.EndDocument();
		request = new FindRequest2(databaseName, ProtocolConstants.CommandCollection, settings.SlaveOk);
		request.LimitValue = -1;
		request.Projection = writer;
		request.Sort = new byte[0];
		// Reply rows are projected from $cmd.writeErrors into index, code and errmsg and
		// collected. They are then spread over one slot per queued row.
		pairs = ColumnPairs.Create(CacheEntry.Parse("SELECT index, code, errmsg FROM [$cmd.writeErrors]").GetStatement(), settings);
		factory = new ProjectionCursorFactory(settings, writeErrorsTable.Path, pairs.ForeignColumns, pairs.LocalColumns);
		fetcher = new CursorFetcher(connection, request, factory);
		writeErrors = new ChunkList<BatchItem>();
		ResultInfoWriter.CollectErrors(connection, fetcher, writeErrors);
		fetcher.Close();
		results = new int[batchCount];
		errors = new System.Exception[batchCount];
		ResultInfoWriter.WriteBatchErrors(results, errors, writeErrors);
		result = results;
		return result;
	}
	private void SetNestedValue(BsonNode document, Document column, object value, int type) {
		FieldPathNode path;
		object converted;
		string[] names = new string[1];
		names[0] = column.GetName();
		string[] fields = names;
		names = new string[1];
		names[0] = column.GetName();
		// The column name is split into a path on the first character of PeriodsSeparator. The
		// value is converted to the given type before it is set in the tree.
		path = FieldPathNode.ParseNodes(fields, names, ",", settings.PeriodsSeparator[0]);
		converted = FilterTranslator.ConvertValueForType(value, type, false);
		ElementTreeWriter.SetNodeValue(path, document, type, converted);
	}
}
}
