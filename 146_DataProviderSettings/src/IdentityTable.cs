/*
 * Serves a four-column system table with the columns Id, Batch, Operation and Message, filled from
 * the connection's cached metadata result. BuildRows reads the batch, the parsed statement and any
 * result rows from that cache, and the statement kind picks the Operation text. When result rows
 * are cached, each one becomes a table row directly. Otherwise a LastResultInfo table is opened
 * through the connection's command builder, read row by row, and then released.
 * FindResultColumnName chooses which result column feeds Id in both paths.
 */
namespace DataProviderSettings {
internal sealed class IdentityTable : SystemTable { public IdentityTable():base("sys_identity") {
 FixedColumnCount = 4;
 extraColumns = new ColumnFactory[0];
 // The array size equals FixedColumnCount because extraColumns is empty, and the index fields at
 // the bottom fix each column's slot.
 columns = new ColumnInfo [FixedColumnCount + extraColumns.Length];
 columns[IdColumn] = CreateVarcharColumn(IdColumn, "Id", 255);
 columns[BatchColumn] = CreateVarcharColumn(BatchColumn, "Batch", 255);
 columns[OperationColumn] = CreateVarcharColumn(OperationColumn, "Operation", 255);
 columns[MessageColumn] = CreateVarcharColumn(MessageColumn, "Message", 255);
 InitializeColumns(); }
 /// <summary>
 /// With no cached result the method returns an empty list. Operation stays UNKNOWN when there is
 /// no parsed statement or its kind is none of insert, update, delete or upsert; for example, an
 /// UPDATE statement gives UPDATED for every row.
 /// </summary>
 public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag restrictions, ColumnBinder binder) { SageConnection connection = (SageConnection)((ConnectionMetadataProvider)context).GetContext(); Yr lastResult = connection.GetMetadataCache(); RowList<IValueTree> rows = new RowList<IValueTree>(); if (!(ReferenceEquals(lastResult, null))) { string keyColumn = FindResultColumnName(lastResult.A(), connection); RowList<IValueTree> results = lastResult.R(); string batch = lastResult.L(); ParsedStatement statement = lastResult.M(); string operation = "UNKNOWN"; if (!ReferenceEquals(statement, null)) { if (statement.GetKind() == ParameterKind.INSERT) { operation = "INSERTED"; } else {
 if(statement.GetKind() == ParameterKind.UPDATE) { operation = "UPDATED"; } else {
 if(statement.GetKind() == ParameterKind.DELETE) { operation = "DELETED"; } else {
 if(statement.GetKind() == ParameterKind.UPSERT) { operation = "UPSERTED"; } } } }; }
 // Id is read from the key column, or from a field named Id when KeywordHelper.Qk holds for the
 // key column name. Message is set only for rows whose Success value fails the check and that
 // carry an error message. A status code of 404 with the message Not found gives 404:Not found,
 // and FAILED is used instead when Qk holds for the status code.
 ; if (!ReferenceEquals(results, null)) { foreach (IValueTree result in results) { RowValues values = new RowValues(columns.Length);  values.M(columns.Length);  values.R(IdColumn, result.tH(KeywordHelper.Qk(keyColumn) ? "Id" : keyColumn));  values.R(BatchColumn, batch);  values.R(OperationColumn, operation); if (!(KeywordHelper.nT(result.tH("Success"), false))) { string errorMessage = result.tH("ErrorMessage"); string statusCode = result.tH("ErrorStatusCode"); if (!(KeywordHelper.Qk(errorMessage))) { string message = KeywordHelper.Qk(statusCode) ? "FAILED" : (statusCode + (":" + errorMessage));  values.R(MessageColumn, message); }; }
 // This branch runs only when the cache has no result rows. If opening LastResultInfo throws,
 // whatever was already opened is closed or detached and the still-empty list is returned.
 IValueTree row = new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, values, null)), true);  rows.Add(row); } } else { IRowSet rowSet = null; DbSession session = connection.GetCommandBuilder(); IDocumentContext document = null; ColumnSet resultColumns; try { ClientInfo table = new ClientInfo("LastResultInfo");  document = session.O(table); ProviderContext executor = session.M(table);  rowSet = executor.VI(document, null, 0); resultColumns = new ColumnSet(rowSet.GetColumns()); } catch (System.Exception) { if (!ReferenceEquals(rowSet, null)) { rowSet.CloseSource(); }
 if (!ReferenceEquals(document, null)) { document.Detach(); }
 return rows; }
 // Column ordinals are looked up by name once, before the loop. With no key column name the key
 // ordinal is -1, so Id is left unset on every row.
 try { int successOrdinal = resultColumns.A("Success", null); int statusCodeOrdinal = resultColumns.A("ErrorStatusCode", null); int errorMessageOrdinal = resultColumns.A("ErrorMessage", null); int keyOrdinal = KeywordHelper.Qk(keyColumn) ? -1 : resultColumns.A(keyColumn, null); while (rowSet.MoveNext()) { RowValues values = new RowValues(columns.Length);  values.M(columns.Length); if (keyOrdinal > (-1)) { values.R(IdColumn, ((string)rowSet.GetValueAs(keyOrdinal, 16)));}  values.R(BatchColumn, batch);  values.R(OperationColumn, operation); if (!((bool)rowSet.GetValueAs(successOrdinal, 3))) { string errorMessage = ((string)rowSet.GetValueAs(errorMessageOrdinal, 16)); string statusCode = ((string)rowSet.GetValueAs(statusCodeOrdinal, 16)); if (!(KeywordHelper.Qk(errorMessage))) { string message = KeywordHelper.Qk(statusCode) ? "FAILED" : (statusCode + (":" + errorMessage));  values.R(MessageColumn, message); }; }
 // The finally block closes the row set, ignoring any error from that, and detaches the document,
 // so both are released whether reading succeeds or throws.
 IValueTree row = new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, values, null)), true);  rows.Add(row); } } finally { try { rowSet.CloseSource(); } catch (System.Exception) {} if (!ReferenceEquals(document, null)) { document.Detach(); } } }
 }
 return rows; }
 /// <summary>
 /// Returns the name of the first column of the table for which QM holds. It returns an empty
 /// string when the table is null, no column matches, or fetching the columns throws.
 /// </summary>
 public static string FindResultColumnName(ClientInfo table, IDataSource source) { string columnName = ""; try { if(!ReferenceEquals(table, null)) { ColumnInfo[] tableColumns = source.GetColumns(table.f(), table.R(), table.v()); foreach (var column in tableColumns) { if (column.QM()) { columnName = column.X(); break; } }
 } } catch (System.Exception) {}
 return columnName; }
 /// <summary>
 /// These are fixed slot indexes into columns, shared by the constructor and BuildRows; they must
 /// stay distinct and below FixedColumnCount.
 /// </summary>
 public static readonly int IdColumn = 0;
 public static readonly int BatchColumn = 1;
 public static readonly int OperationColumn = 2;
 public static readonly int MessageColumn = 3; }
}
