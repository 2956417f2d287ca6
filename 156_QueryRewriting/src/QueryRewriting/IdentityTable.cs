/*
 * Builds the rows of the sys_identity table, which reports the outcome of the connection's most
 * recent change command: one row per affected record with its Id, the batch text, the operation
 * name and an error message for failed records. BuildRows reads the connection's view cache. It
 * takes the records either from the cached last-result list or, when that list is null, from the
 * "LastResultInfo" table in the connection's table cache. GetResultValue finds which column of the
 * current result holds the identity, and BuildRows uses that name to read each record's Id. Every
 * row shares one column index built from the four declared columns.
 */
using System;
using System.Data;

namespace QueryRewriting
{
	internal sealed class IdentityTable : SchemaRowsetBase
	{
		/// <summary>
		/// Positions of the four columns. Initialize and BuildRows both index the column and value
		/// arrays by them, so they must stay within the array size of four set in Initialize.
		/// </summary>
		public static readonly int IdColumn = 0;
		public static readonly int BatchColumn = 1;
		public static readonly int OperationColumn = 2;
		public static readonly int MessageColumn = 3;
		public IdentityTable() : base("sys_identity")
		{
		}
		public override void Initialize()
		{
			this.Columns = new ColumnInfo2[4];
			this.Columns[IdentityTable.IdColumn] = CreateColumn(IdentityTable.IdColumn, "Id", 255);
			this.Columns[IdentityTable.BatchColumn] = CreateColumn(IdentityTable.BatchColumn, "Batch", 255);
			this.Columns[IdentityTable.OperationColumn] = CreateColumn(IdentityTable.OperationColumn, "Operation", 255);
			this.Columns[IdentityTable.MessageColumn] = CreateColumn(IdentityTable.MessageColumn, "Message", 255);
			base.Initialize();
		}
		/// <summary>
		/// Returns an empty list when the connection has no view cache. Otherwise it returns one
		/// row per record of the last result, with batch and operation repeated on every row.
		/// </summary>
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			// The source must be a ConnectionAdapter whose connection is a Connection; any other
			// source fails the cast.
			Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();
			ResultState state = connection.GetViewCache();
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			ColumnInfo2[] columns = MergeColumns(this.Columns, null);
			ColumnIndex columnIndex = this.BuildColumnIndex(columns);
			if (state != null)
			{
				// Empty when no identity column was found. The cached-list branch then falls back
				// to a column named "Id", while the table branch leaves the Id column unset.
				string idColumn = IdentityTable.GetResultValue(state.GetCurrentResult(), connection);
				ResultList<ResultRow> lastResults = state.GetLastResults();
				string batch = state.GetQueryText();
				ICommandText command = state.GetResultMeta();
				// Maps the four known change operations to past-tense labels, e.g.
				// ChangeOperation.Update gives "UPDATED". A missing command or any other operation
				// keeps "UNKNOWN".
				string operation = "UNKNOWN";
				if (command != null)
				{
					if (command.GetOperation() == ChangeOperation.Insert)
					{
						operation = "INSERTED";
					}
					else if (command.GetOperation() == ChangeOperation.Update)
					{
						operation = "UPDATED";
					}
					else if (command.GetOperation() == ChangeOperation.Delete)
					{
						operation = "DELETED";
					}
					else if (command.GetOperation() == ChangeOperation.Upsert)
					{
						operation = "UPSERTED";
					}
				}
				// Prefers the in-memory last results. The else branch reads the same fields
				// (Success, ErrorStatusCode, ErrorMessage and the identity column) from the cached
				// LastResultInfo table instead.
				if (lastResults != null)
				{
					RowEnumerator<ResultRow> enumerator = lastResults.Enumerate();
					try
					{
						while (enumerator.MoveNext())
						{
							ResultRow item = enumerator.Current;
							// SetLength sizes the value array to the column count so SetValue can
							// address every index, including the Message slot that is left empty
							// for successful records.
							RowValues values = new RowValues(columns.Length);
							values.SetLength(columns.Length);
							values.SetValue(IdentityTable.IdColumn, item.GetString(StringUtil2.IsNullOrEmpty(idColumn) ? "Id" : idColumn));
							values.SetValue(IdentityTable.BatchColumn, batch);
							values.SetValue(IdentityTable.OperationColumn, operation);
							// A record is treated as failed unless its Success text converts to
							// true; the fallback passed for unconvertible text is false.
							if (!StringUtil2.ToBoolean(item.GetString("Success"), false))
							{
								string message = item.GetString("ErrorMessage");
								string statusCode = item.GetString("ErrorStatusCode");
								if (!StringUtil2.IsNullOrEmpty(message))
								{
									// A failure with no message leaves Message unset. With a
									// message but no status code the text is just "FAILED". With
									// both, e.g. status "404" and message "Not found", it becomes
									// "404:Not found".
									string error = StringUtil2.IsNullOrEmpty(statusCode) ? "FAILED" : (statusCode + ":" + message);
									values.SetValue(IdentityTable.MessageColumn, error);
								}
							}
							ResultRow row = new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
							rows.Add(row);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				else
				{
					BulkRowsManager tables = connection.GetTableCache();
					CacheRequest request = null;
					IItemCollection items = null;
					ColumnList2 itemColumns;
					try
					{
						// Queries the whole LastResultInfo table, with no filter, through the
						// table cache. The request and the item collection it opens must be
						// released afterwards.
						SelectQuery query = SelectQuery.StartBuilder("LastResultInfo").Build();
						request = tables.QueryTable(query);
						IQuerySource table = tables.FindTable(query);
						items = table.GetItemOptions(request, null, 0);
						itemColumns = new ColumnList2(items.GetAllItems());
					}
					catch (Exception)
					{
						// If any step of opening the table throws, whatever was acquired so far is
						// released and the rows gathered so far are returned, which here is an
						// empty list.
						if (items != null)
						{
							items.ClearItems();
						}
						if (request != null)
						{
							request.ReleaseNode();
						}
						return rows;
					}
					try
					{
						// Column positions are resolved by name once, before the loop, and are
						// then used for every item read.
						int successIndex = itemColumns.FindColumnIndex("Success", null);
						int statusCodeIndex = itemColumns.FindColumnIndex("ErrorStatusCode", null);
						int messageIndex = itemColumns.FindColumnIndex("ErrorMessage", null);
						// Stays -1 when no identity column name is known, which keeps the Id value
						// unset in the rows below.
						int idIndex = StringUtil2.IsNullOrEmpty(idColumn) ? -1 : itemColumns.FindColumnIndex(idColumn, null);
						while (items.IsReadOnly())
						{
							RowValues values = new RowValues(columns.Length);
							values.SetLength(columns.Length);
							if (idIndex > -1)
							{
								values.SetValue(IdentityTable.IdColumn, (string)items.GetItemPair(idIndex, 16));
							}
							values.SetValue(IdentityTable.BatchColumn, batch);
							values.SetValue(IdentityTable.OperationColumn, operation);
							if (!(bool)items.GetItemPair(successIndex, 3))
							{
								string message = (string)items.GetItemPair(messageIndex, 16);
								string statusCode = (string)items.GetItemPair(statusCodeIndex, 16);
								if (!StringUtil2.IsNullOrEmpty(message))
								{
									string error = StringUtil2.IsNullOrEmpty(statusCode) ? "FAILED" : (statusCode + ":" + message);
									values.SetValue(IdentityTable.MessageColumn, error);
								}
							}
							ResultRow row = new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
							rows.Add(row);
						}
					}
					finally
					{
						// Cleanup always runs. A failure while clearing the items is swallowed so
						// the request node is still released.
						try
						{
							items.ClearItems();
						}
						catch (Exception)
						{
						}
						if (request != null)
						{
							request.ReleaseNode();
						}
					}
				}
			}
			return rows;
		}
		/// <summary>
		/// Asks the host for the column list of the object named by the query's catalog, schema and
		/// name, and returns the name of the first column flagged as identity. It returns "" when
		/// the query is null, when no column is an identity, or when any step throws.
		/// </summary>
		public static string GetResultValue(SelectQuery query, IConnectionHost host)
		{
			string result = "";
			try
			{
				if (query != null)
				{
					ColumnInfo2[] array = host.GetProcedures(query.GetCatalog(), query.GetSchema(), query.GetName());
					ColumnInfo2[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						ColumnInfo2 column = array2[i];
						if (column.IsIdentity())
						{
							result = column.GetColumnName();
							break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}
	}
}
