/*
 * Provides the abstract ADO.NET connection layer that subclasses complete by supplying a provider
 * name, a connection-string builder, a driver and a metadata formatter. Most public members first
 * ask GetInnerAccess for a wrapped instance and forward the call to it when there is one.
 * Otherwise OpenConnection, reached through Open or lazily through EnsureOpened, creates the
 * driver and DbConnection. It then builds the identifier template, type table and flags that query
 * rendering, metadata reads, parameter binding and the change-merge SQL depend on. Commands built
 * here pick up the shared transaction field. Batched inserts go through the nested BulkBatch,
 * whose DbDataAdapter reports row failures back into this class through OnRowUpdated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace QueryEngine
{
	/// <summary>
	/// Subclasses must implement the four abstract members below. The many virtual members are
	/// defaults a provider can replace, such as type mapping, metadata column names, date formats
	/// and the merge helpers. An inner instance set by SetWrappedAccess takes precedence in most
	/// public members.
	/// </summary>
	internal abstract class RealDbConnectionBase : BulkOperationBase2, ConnectionOptions2, BaseProvider, BatchBase
	{
		/// <summary>
		/// Queues rows for one parameterized insert and sends them in a single DbDataAdapter.Update
		/// call. The first AddBatchWithParams fixes the SQL text and the parameter names. Later
		/// rows must use the same text and only those names, or the add throws. ClearBatch disposes
		/// everything and starts over, while ExecuteBatch leaves the queued rows in place.
		/// </summary>
		internal sealed class BulkBatch : BatchBase
		{
			/// <summary>
			/// The connection that renders the SQL, converts values, supplies the DbConnection and
			/// transaction, and collects row-update errors in its updateErrors field.
			/// </summary>
			private RealDbConnectionBase owner;

			/// <summary>
			/// May be null; every log call in this class checks it first.
			/// </summary>
			private ILogSink logger;

			/// <summary>
			/// Per-row outcome of the last ExecuteBatch, 1 or 0; null before any execute and after
			/// ClearBatch.
			/// </summary>
			private int[] rowResults;

			/// <summary>
			/// Number of rows added since the last ClearBatch; ExecuteBatch does not reset it.
			/// </summary>
			private int count;

			/// <summary>
			/// Holds one object-typed column per parameter name. It stays null until the first add,
			/// which is how AddBatchWithParams tells a first row from later ones.
			/// </summary>
			private DataTable batchTable;

			/// <summary>
			/// Raw SQL text of the first row, kept only to compare later rows against; the insert
			/// command itself runs the text rendered by GetQueryString.
			/// </summary>
			private string commandText;

			/// <summary>
			/// Adapter from owner.CreateDataAdapter. Its InsertCommand is built once in Initialize
			/// and reused for every queued row.
			/// </summary>
			private DbDataAdapter adapter;

			public BulkBatch(RealDbConnectionBase owner, ILogSink logger)
			{
				this.owner = owner;
				this.logger = logger;
			}

			/// <summary>
			/// Same as AddBatchWithParams with no parameters; on a first row Initialize rejects the
			/// missing parameters by throwing.
			/// </summary>
			public void AddBatch(SqlText sql)
			{
				AddBatchWithParams(sql, null);
			}

			/// <summary>
			/// Adds one row. The first call renders the SQL and builds the table and insert command
			/// from this row's parameters. Later calls compare the SQL text with the stored text
			/// through StringUtil.Qn, and throw when that check fails. Each parameter value is
			/// converted by owner.GetParamValue and stored in the column of the same name.
			/// </summary>
			public void AddBatchWithParams(SqlText sql, DataValueCollection parameters)
			{
				bool flag = logger != null;
				if (flag)
				{
					ILogSink sink = logger;
					int level = RealDbConnectionBase.InfoLogLevel;
					string prefix = "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]";
					string format = "Add batch. SQL: {0}";
					string[] array = new string[1];
					array[0] = sql.g();
					sink.LogDetail(level, prefix, StringUtil.mw(format, array), "SQL ", "Bulk  ");
				}
				bool flag2 = batchTable == null;
				if (flag2)
				{
					// Stored before Initialize runs, so later comparisons use the caller's text
					// and not the rendered one; only sql.B() is rendered into the command.
					commandText = sql.g();
					string queryText = owner.GetQueryString(sql.B());
					Initialize(queryText, parameters);
				}
				else
				{
					// A different statement cannot share the single InsertCommand of this batch,
					// so it is logged and rejected.
					flag = !StringUtil.Qn(commandText, sql.g());
					if (flag)
					{
						flag = logger != null;
						if (flag)
						{
							logger.LogText(RealDbConnectionBase.DefaultLogLevel, "[RealDB Batch Manager]", StringUtil.mw("The query string is different in the batch. Current:{0}, Previous:{1}", new string[]
							{
								sql.g(),
								commandText
							}));
						}
						throw new Exception(StringUtil.mw("The query string is different in the batch. Current:{0}, Previous:{1}", new string[]
						{
							sql.g(),
							commandText
						}));
					}
				}
				// The row is filled completely before Rows.Add, so a rejected parameter name
				// leaves the table and count as they were.
				DataRow dataRow = batchTable.NewRow();
				using (ItemSequence<DataValue> enumerator = parameters.n())
				{
					while (enumerator.MoveNext())
					{
						DataValue current = enumerator.Current;
						// Names must match the columns created from the first row. A new name
						// would have no insert parameter bound to it through SourceColumn.
						flag = !batchTable.Columns.Contains(current.GetName());
						if (flag)
						{
							flag = logger != null;
							if (flag)
							{
								logger.LogText(RealDbConnectionBase.DefaultLogLevel, "[RealDB Batch Manager]", StringUtil.mw("The parameter name \"{0}\" is different with previous parameters", new string[]
								{
									current.GetName()
								}));
							}
							throw new Exception(StringUtil.mw("The parameter name \"{0}\" is different with previous parameters", new string[]
							{
								current.GetName()
							}));
						}
						// The value's precision is passed as the type code, the same way
						// AddQueryParam converts ordinary query parameters.
						dataRow[current.GetName()] = owner.GetParamValue(current, current.GetPrecision());
					}
				}
				batchTable.Rows.Add(dataRow);
				count++;
			}

			/// <summary>
			/// Releases the adapter and table, ignoring dispose failures, and resets every field so
			/// the next AddBatchWithParams is treated as a first row again.
			/// </summary>
			public void ClearBatch()
			{
				bool flag = logger != null;
				if (flag)
				{
					logger.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", "Clearing the batch.", "SQL ", "Bulk  ");
				}
				try
				{
					flag = adapter != null;
					if (flag)
					{
						adapter.Dispose();
					}
				}
				catch (Exception)
				{
				}
				try
				{
					flag = batchTable != null;
					if (flag)
					{
						batchTable.Dispose();
					}
				}
				catch (Exception)
				{
				}
				batchTable = null;
				adapter = null;
				commandText = null;
				rowResults = null;
				count = 0;
			}

			/// <summary>
			/// Sends all queued rows with one adapter.Update. Initialize set ContinueUpdateOnError,
			/// so a failing row is marked with HasErrors and the remaining rows still run. Row
			/// results are filled only when Update reports more than zero affected rows; otherwise
			/// every entry stays 0. Example: three rows where the second fails give affected 2 and
			/// results [1, 0, 1].
			/// </summary>
			public int[] ExecuteBatch()
			{
				bool flag = logger != null;
				if (flag)
				{
					logger.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", "Starting to executing batch.", "SQL ", "Bulk  ");
				}
				int affected = 0;
				int[] results = null;
				Exception error = null;
				// With nothing queued the result is an empty array and no database call is made.
				bool flag2 = batchTable == null;
				if (flag2)
				{
					results = new int[0];
				}
				else
				{
					results = new int[batchTable.Rows.Count];
					try
					{
						// The exception is held rather than thrown, so the per-row results below
						// are still computed and stored for GetBatchRowResult.
						affected = adapter.Update(batchTable);
					}
					catch (Exception ex)
					{
						error = ex;
					}
					flag = affected > 0;
					if (flag)
					{
						for (int i = 0; i < batchTable.Rows.Count; i++)
						{
							DataRow dataRow = batchTable.Rows[i];
							flag = dataRow.HasErrors;
							if (flag)
							{
								results[i] = 0;
							}
							else
							{
								results[i] = 1;
							}
						}
					}
				}
				// Saved before either throw below, so callers can still read row results after a
				// failed execute.
				rowResults = results;
				// Errors recorded by OnRowUpdated are checked first. When owner.updateErrors
				// exists and its k() is above 0, its text is thrown, ahead of any exception held
				// from Update.
				flag = owner.updateErrors != null && owner.updateErrors.k() > 0;
				if (flag)
				{
					flag = logger != null;
					if (flag)
					{
						logger.LogText(RealDbConnectionBase.DefaultLogLevel, "[RealDB Batch Manager]", StringUtil.mw("Executing batch is failed. Error: {0}", new string[]
						{
							owner.updateErrors.ToString()
						}));
					}
					throw new Exception(owner.updateErrors.ToString());
				}
				// An Update exception is rethrown as the same exception object after being logged.
				flag = error != null;
				if (flag)
				{
					flag = logger != null;
					if (flag)
					{
						logger.LogText(RealDbConnectionBase.DefaultLogLevel, "[RealDB Batch Manager]", StringUtil.mw("Executing batch is failed. Error: {0}", new string[]
						{
							StringUtil.vb(error)
						}));
					}
					throw error;
				}
				flag = logger != null;
				if (flag)
				{
					logger.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + owner.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [RealDB Batch Manager]", StringUtil.mw("Executing batch is finished. Effected Rows: {0}", new string[]
					{
						affected.ToString()
					}), "SQL ", "Bulk  ");
				}
				return rowResults;
			}

			/// <summary>
			/// Returns 0 for a failed row, for an index outside the last results, and before any
			/// execute, so 0 alone does not tell these cases apart.
			/// </summary>
			public int GetBatchRowResult(int index)
			{
				bool flag = rowResults == null;
				int result;
				if (flag)
				{
					result = 0;
				}
				else
				{
					flag = index >= 0 && index < rowResults.Length;
					if (flag)
					{
						result = rowResults[index];
					}
					else
					{
						result = 0;
					}
				}
				return result;
			}

			/// <summary>
			/// Prefers the row's own RowError. For any other index, including out-of-range ones or
			/// when no table exists, it falls back to the accumulated owner.updateErrors text. It
			/// returns null only when there is none.
			/// </summary>
			public Exception GetBatchRowError(int index)
			{
				bool flag = batchTable != null && index >= 0 && index < batchTable.Rows.Count && batchTable.Rows[index].HasErrors;
				Exception result;
				if (flag)
				{
					result = new Exception(batchTable.Rows[index].RowError);
				}
				else
				{
					flag = owner.updateErrors != null && owner.updateErrors.k() > 0;
					if (flag)
					{
						result = new Exception(owner.updateErrors.ToString());
					}
					else
					{
						result = null;
					}
				}
				return result;
			}

			public int GetBatchCount()
			{
				return count;
			}

			/// <summary>
			/// Builds the insert command for the batch. The table and adapter are created before
			/// the parameter check, so an empty parameter set throws after they already exist. Each
			/// parameter gets a DbParameter whose SourceColumn names the matching DataTable column;
			/// this is how Update copies each row's values into the command.
			/// </summary>
			private void Initialize(string queryText, DataValueCollection parameters)
			{
				batchTable = new DataTable();
				adapter = owner.CreateDataAdapter();
				// Lets Update carry on past a failing row instead of stopping there; ExecuteBatch
				// relies on this to report per-row results.
				adapter.ContinueUpdateOnError = true;
				bool flag = parameters == null || parameters.C() == 0;
				if (flag)
				{
					flag = logger != null;
					if (flag)
					{
						logger.LogText(RealDbConnectionBase.DefaultLogLevel, "[RealDB Batch Manager]", "The parameters is null or empty");
					}
					throw new Exception("The parameters is null or empty");
				}
				ReplacementTemplate template = owner.CreateIdentifierCase();
				// The command is created on the owner's current DbConnection, so the owner must
				// already have a connection.
				adapter.InsertCommand = owner.GetDbConnection().CreateCommand();
				adapter.InsertCommand.CommandText = queryText;
				// Uses the owner's timeout at the time of the first row; later changes do not
				// reach this batch's command.
				owner.SetCommandTimeout(adapter.InsertCommand, owner.commandTimeout);
				// No values are read back into the DataTable rows after each insert.
				adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				// Only a transaction active when the first row is added is attached; the command
				// is not rebuilt for later rows.
				flag = owner.transaction != null;
				if (flag)
				{
					adapter.InsertCommand.Transaction = owner.transaction;
				}
				// When the options' Ignored flag is set the raw name is used. Otherwise '@' plus
				// the name is rendered through ColumnRef with the identifier template.
				bool plainNames = owner.GetConnectionOptions().Ignored;
				using (ItemSequence<DataValue> enumerator = parameters.n())
				{
					while (enumerator.MoveNext())
					{
						DataValue current = enumerator.Current;
						string text = current.GetName();
						DbParameter dbParameter = adapter.InsertCommand.CreateParameter();
						dbParameter.ParameterName = (plainNames ? text : new ColumnRef("@" + text).k(template));
						dbParameter.SourceColumn = text;
						adapter.InsertCommand.Parameters.Add(dbParameter);
						batchTable.Columns.Add(new DataColumn(text, typeof(object)));
					}
				}
			}
		}

		/// <summary>
		/// Marker attribute. CreateDataAdapter searches this class's non-public instance methods
		/// for it to find the RowUpdated handler, which is OnRowUpdated.
		/// </summary>
		public sealed class RowUpdatedAttribute : Attribute
		{
			public RowUpdatedAttribute()
			{
			}
		}

		/// <summary>
		/// Holds the five name parts of a database object as public fields set by the constructor.
		/// </summary>
		public sealed class ObjectNameParts
		{
			public string Catalog;

			public string Schema;

			public string Table;

			public string Column;

			public string Name;

			public ObjectNameParts(string catalog, string schema, string table, string column, string name)
			{
				Catalog = catalog;
				Schema = schema;
				Table = table;
				Column = column;
				Name = name;
			}
		}

		/// <summary>
		/// Remembers the event and the delegate that AttachEventHandler added, so
		/// DetachEventHandler can later remove that same delegate.
		/// </summary>
		public sealed class RowUpdatedBinding
		{
			public EventInfo Event;

			public MulticastDelegate Handler;

			public RowUpdatedBinding()
			{
			}
		}

		/// <summary>
		/// Created lazily by GetConnectionOptions. The merge helpers read parserOptions.Sealed
		/// directly, without that lazy step, so GetConnectionOptions or a subclass must have filled
		/// it first.
		/// </summary>
		protected internal QueryOptions parserOptions = null;

		/// <summary>
		/// Set from the storegmtdatetime setting at the end of OpenConnection.
		/// storeValueAsCaseSensitive and useUnicodeStrings below are set the same way from their
		/// own settings.
		/// </summary>
		protected internal bool storeGmtDateTime;

		/// <summary>
		/// Settings source for this connection. OpenConnection may replace it with a DriverSettings
		/// built by CreateCacheConnectionInfo, and EnsureOpened refuses to open without it.
		/// </summary>
		protected internal AdapterOptions connectionInfo = null;

		/// <summary>
		/// Set true by OpenConnection only when it is called with openNow and usesCustomLogger, or
		/// by SetOpened. Close commits an open transaction when it is true and rolls back
		/// otherwise. IsInTransaction and ExecuteQuery's last-insert tracking also read it.
		/// </summary>
		protected internal bool isOpened = false;

		/// <summary>
		/// DDL type rewriter from CreateMetaDataFormat. GetQueryString runs each statement through
		/// it when it is not null.
		/// </summary>
		protected internal DdlTypeRewriter queryFormatter = null;

		protected internal bool storeValueAsCaseSensitive;

		protected internal bool useUnicodeStrings = true;

		/// <summary>
		/// Returned by GetResultCount; GetEvdeFenColumns tests it against SchemaFlag to decide
		/// whether to look up key columns.
		/// </summary>
		protected internal int lastAffectedCount = 0;

		/// <summary>
		/// Maximum table-name length for ShortenTableName. The default -1, or any value up to 0,
		/// turns shortening off.
		/// </summary>
		protected internal int maxStringLength = -1;

		/// <summary>
		/// Type table from CreateDataTypeTable, built at open. ExecuteMetaQuery returns it for
		/// sys_datatypes queries and GetTypeInfosByName searches it.
		/// </summary>
		private CellBatch dataTypes;

		/// <summary>
		/// Created on the first TransferRows by CreateLogger and cast to BulkTransferOperation
		/// there, so an override of CreateLogger must return that type.
		/// </summary>
		private BulkOperationBase2 bulkOperation;

		/// <summary>
		/// Levels passed to the logger. DefaultLogLevel is used for open, close and failure
		/// messages, WarningLogLevel for the forced transfer mode, and InfoLogLevel for per-call
		/// traces.
		/// </summary>
		public static readonly int DefaultLogLevel = 1;

		public static readonly int WarningLogLevel = 2;

		public static readonly int InfoLogLevel = 5;

		protected internal static readonly string UpperCaseMethodName = "ToUpper";

		protected internal static readonly string LowerCaseMethodName = "ToLower";

		/// <summary>
		/// GetParamValue passes this as the options argument of ConvertValue when the
		/// replaceinvaliddateswithnull setting tests true.
		/// </summary>
		public static readonly int ReplaceInvalidDates = 1;

		public static readonly int TransferFlagTwo = 2;

		public static readonly int TransferFlagFour = 4;

		/// <summary>
		/// Seconds allowed for each command. On open it is replaced from the commandtimeout
		/// setting, with 30 passed to StringUtil.Qj as the fallback.
		/// </summary>
		private int commandTimeout = 30;

		/// <summary>
		/// Stays -1 until SetIsolationLevel runs. BeginTransaction casts whatever is stored to
		/// IsolationLevel, and GetIsolationLevel reports it while no transaction is active.
		/// </summary>
		private int isolationLevel = -1;

		/// <summary>
		/// Created lazily by GetBatch. Close clears it but keeps the instance.
		/// </summary>
		private BatchBase batch;

		/// <summary>
		/// When set, OpenConnection lets it fill a ConnectionContext2 with the connection and the
		/// ownership and logger flags, instead of setting those flags itself.
		/// </summary>
		private anl connectionProvider;

		/// <summary>
		/// Parsed from the connection string only while it is null, so a later open keeps the first
		/// value.
		/// </summary>
		private HeaderCollection connectionProperties = null;

		/// <summary>
		/// Created on the first row error seen by OnRowUpdated and extended on each later one.
		/// </summary>
		private TextBuilder updateErrors = null;

		/// <summary>
		/// Cached by GetServerVersion on its first call.
		/// </summary>
		private ServerVersion serverVersion = null;

		/// <summary>
		/// Cached pair of catalog and schema values from LoadSysOptions; GetSchemaSetting returns
		/// element 1.
		/// </summary>
		private string[] sysSettings = null;

		/// <summary>
		/// Running total of RecordsAffected from OnRowUpdated. It is reset to 0 each time
		/// CreateDataAdapter builds an adapter.
		/// </summary>
		private int affectedRowCount = 0;

		public static int DefaultIsolation = 1;

		public static int SecondaryIsolation = 2;

		public static int TertiaryIsolation = 3;

		/// <summary>
		/// The active transaction, or null. ExecuteQuery, ExecuteSimpleQuery and batch insert
		/// commands attach it. CommitTransaction, RollbackTransaction and Close end it and set the
		/// field back to null.
		/// </summary>
		private DbTransaction transaction = null;

		/// <summary>
		/// Quoting and letter-case template from CreateIdentifierCase, built at open.
		/// QuoteIdentifier, GetTableQualifiedName, ChangeIdentifierCase and GetQueryString depend
		/// on it.
		/// </summary>
		protected internal ReplacementTemplate identifierCase = null;

		/// <summary>
		/// Created by CreateDriver in OpenConnection. It opens the DbConnection, renders commands
		/// and supplies the dialect and quote options.
		/// </summary>
		protected internal DataProviderBase driver = null;

		/// <summary>
		/// Taken from the provider's context when a connection provider is set, and true otherwise.
		/// When it is false, Close and a failed Open do not close the connection.
		/// </summary>
		protected internal bool usesOwnConnection;

		/// <summary>
		/// Gates the open step in OpenConnection. Only when this and openNow are true is the
		/// connection opened, the custom logger applied, driver info logged and isOpened set.
		/// </summary>
		protected internal bool usesCustomLogger;

		private RowUpdatedBinding rowUpdatedBinding = null;

		/// <summary>
		/// Null means no connection; EnsureOpened opens lazily when it is null, and OpenConnection
		/// throws if it is already set.
		/// </summary>
		public DbConnection Connection = null;

		/// <summary>
		/// Target table of the last data-changing statement run outside a transaction;
		/// ExecuteIdentityQuery reads identity values from it.
		/// </summary>
		private QueryField lastInsertTable;

		/// <summary>
		/// When set, most public members forward to this instance instead of using their own state.
		/// </summary>
		private RealDbConnectionBase innerAccess;

		/// <summary>
		/// Handed to the connection's SetCustomLogger method, found by reflection, during the next
		/// full open.
		/// </summary>
		private object customLogger;

		/// <summary>
		/// Bit values for flag tests: ColumnFlag and ViewFlag share 2, and TableFlag and SchemaFlag
		/// share 1. SchemaFlag is tested against GetResultCount in GetEvdeFenColumns.
		/// </summary>
		public static readonly int ViewFlag = 2;

		public static readonly int ColumnFlag = 2;

		public static readonly int IndexFlag = 4;

		public static readonly int TableFlag = 1;

		public static readonly int SchemaFlag = 1;

		/// <summary>
		/// Provider name used in log prefixes, exception categories and error messages.
		/// </summary>
		protected internal abstract string GetProviderName();

		/// <summary>
		/// Turns the copied settings table into a connection string; it is called from
		/// CreateCacheConnectionInfo when the settings arrive as a DataConnection.
		/// </summary>
		protected internal abstract string BuildConnectionString(SynchronizedTable<string, string> properties);

		/// <summary>
		/// Creates the driver from the provider name and connection string; OpenConnection passes
		/// null properties.
		/// </summary>
		protected internal abstract DataProviderBase CreateDriver(string providerName, string connectionString, SynchronizedTable<string, string> properties);

		/// <summary>
		/// Creates the DDL type rewriter that GetQueryString applies to each statement.
		/// </summary>
		protected internal abstract DdlTypeRewriter CreateMetaDataFormat();

		/// <summary>
		/// Converts values before binding. A TimeValue becomes a TimeSpan carrying days through
		/// milliseconds. A DateTimeValue under type code 17 becomes a TimeSpan built from the FV,
		/// FE and FS values of its lD() result. Other values pass through unchanged, so true stays
		/// a bool; the merge helpers write ConvertValue(true, 3, 0) into SQL text.
		/// </summary>
		protected internal virtual object ConvertValue(object value, int typeCode, int options)
		{
			bool flag = value is TimeValue;
			object result;
			if (flag)
			{
				TimeValue timeValue = (TimeValue)value;
				result = new TimeSpan(timeValue.GetDays(), timeValue.GetHours(), timeValue.GetMinutes(), timeValue.GetSeconds(), timeValue.GetMilliseconds());
			}
			else
			{
				bool flag2 = typeCode == 17 && value is DateTimeValue;
				if (flag2)
				{
					DateTimeValue dateTime = ((DateTimeValue)value).lD();
					result = new TimeSpan(dateTime.FV(), dateTime.FE(), dateTime.FS());
				}
				else
				{
					result = value;
				}
			}
			return result;
		}

		/// <summary>
		/// Only stores the settings; nothing is opened until Open or EnsureOpened runs.
		/// </summary>
		protected internal RealDbConnectionBase(AdapterOptions options)
		{
			connectionInfo = options;
		}

		/// <summary>
		/// Null when no row update has failed; otherwise the text of all messages collected by
		/// OnRowUpdated.
		/// </summary>
		protected internal string GetUpdateErrorText()
		{
			bool flag = updateErrors == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = updateErrors.ToString();
			}
			return result;
		}

		/// <summary>
		/// Hook for providers that need a different DbType. AddQueryParam and AddSpParam cast the
		/// value's precision to DbType and pass it through here.
		/// </summary>
		protected internal virtual DbType MapDbType(DbType type)
		{
			return type;
		}

		/// <summary>
		/// Metadata column names expected in GetSchema results. Providers that name them
		/// differently override these readers.
		/// </summary>
		protected internal virtual string GetCatalogName(DataReaderWrapper reader)
		{
			return reader.GetString("TABLE_CATALOG");
		}

		protected internal virtual string GetSchemaName(DataReaderWrapper reader)
		{
			return reader.GetString("TABLE_SCHEMA");
		}

		protected internal virtual string GetSpecificCatalog(DataReaderWrapper reader)
		{
			return reader.GetString("specific_catalog");
		}

		/// <summary>
		/// Maps a type name to a type code. A few integer and numeric names are tested first with
		/// StringUtil.Ql, and the rest are handed to SchemaHelper.GetTypeCode. For example, a name
		/// passing the "bigint" test gives 12, which GetTypeNameForCode names "bigint", and both
		/// "number" and "numeric" give 7.
		/// </summary>
		protected internal virtual int GetTypeCode(string typeName)
		{
			bool flag = StringUtil.Ql(typeName, "bigint");
			int result;
			if (flag)
			{
				result = 12;
			}
			else
			{
				flag = StringUtil.Ql(typeName, "smallint");
				if (flag)
				{
					result = 10;
				}
				else
				{
					flag = StringUtil.Ql(typeName, "tinyint");
					if (flag)
					{
						result = 2;
					}
					else
					{
						flag = (StringUtil.Ql(typeName, "number") || StringUtil.Ql(typeName, "numeric"));
						if (flag)
						{
							result = 7;
						}
						else
						{
							result = SchemaHelper.GetTypeCode(typeName);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Maps a CLR type, as found in a schema table's DataType column, to a type code. Signed
		/// and unsigned integers share codes, so short and ushort both give 10. DateTime and
		/// DateTimeOffset both give 6, and string gives 16. DBNull, object and any type not listed
		/// give 13, which GetTypeNameForCode names "object".
		/// </summary>
		protected internal virtual int GetTypeCodeOfType(Type type)
		{
			bool flag = type == typeof(string);
			int result;
			if (flag)
			{
				result = 16;
			}
			else
			{
				flag = type == typeof(TimeSpan);
				if (flag)
				{
					result = 17;
				}
				else
				{
					flag = type == typeof(sbyte);
					if (flag)
					{
						result = 2;
					}
					else
					{
						flag = type == typeof(ushort);
						if (flag)
						{
							result = 10;
						}
						else
						{
							flag = type == typeof(uint);
							if (flag)
							{
								result = 11;
							}
							else
							{
								flag = type == typeof(ulong);
								if (flag)
								{
									result = 12;
								}
								else
								{
									flag = type == typeof(bool);
									if (flag)
									{
										result = 3;
									}
									else
									{
										flag = type == typeof(byte);
										if (flag)
										{
											result = 2;
										}
										else
										{
											flag = type == typeof(short);
											if (flag)
											{
												result = 10;
											}
											else
											{
												flag = type == typeof(int);
												if (flag)
												{
													result = 11;
												}
												else
												{
													flag = type == typeof(long);
													if (flag)
													{
														result = 12;
													}
													else
													{
														flag = type == typeof(float);
														if (flag)
														{
															result = 15;
														}
														else
														{
															flag = type == typeof(double);
															if (flag)
															{
																result = 8;
															}
															else
															{
																flag = type == typeof(decimal);
																if (flag)
																{
																	result = 7;
																}
																else
																{
																	flag = type == typeof(DateTime);
																	if (flag)
																	{
																		result = 6;
																	}
																	else
																	{
																		flag = type == typeof(DateTimeOffset);
																		if (flag)
																		{
																			result = 6;
																		}
																		else
																		{
																			flag = type == typeof(Guid);
																			if (flag)
																			{
																				result = 9;
																			}
																			else
																			{
																				flag = type == typeof(DBNull);
																				if (flag)
																				{
																					result = 13;
																				}
																				else
																				{
																					flag = type == typeof(byte[]);
																					if (flag)
																					{
																						result = 1;
																					}
																					else
																					{
																						flag = type == typeof(object);
																						if (flag)
																						{
																							result = 13;
																						}
																						else
																						{
																							result = 13;
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		protected internal DbTransaction GetTransaction()
		{
			return transaction;
		}

		/// <summary>
		/// Default searchability text for column metadata. CreateColumnInfo calls it with -99 and
		/// the raw type name, and CreateEvdeFenColumn with the row's DataType code.
		/// </summary>
		protected internal virtual string GetIsSearchable(int typeCode, string typeName)
		{
			string result = "true";
			return result;
		}

		/// <summary>
		/// Default format strings that providers may override.
		/// </summary>
		protected internal virtual string GetDateTimeFormat()
		{
			string result = "yyyy-MM-dd HH:mm:ss.SSS";
			return result;
		}

		protected internal virtual string GetUsDateTimeFormat()
		{
			string result = "MM/dd/yyyy HH:mm:ss";
			return result;
		}

		protected internal virtual string GetDateFormat()
		{
			string result = "yyyy-MM-dd";
			return result;
		}

		protected internal virtual string GetTimeFormat()
		{
			string result = "HH:mm:ss";
			return result;
		}

		/// <summary>
		/// Hook for providers whose command needs the timeout set another way. The commands built
		/// in ExecuteQuery, ExecuteSimpleQuery and batch inserts go through it.
		/// </summary>
		protected internal virtual void SetCommandTimeout(DbCommand command, int timeout)
		{
			command.CommandTimeout = timeout;
		}

		/// <summary>
		/// Maps a parameter_mode text, tested with StringUtil.Ql, to a metadata direction code: IN
		/// gives 1, OUT 4, INOUT or IN/OUT 2, and anything else 0. ToParameterDirectionCode later
		/// turns such codes into the ones AddParameter reads.
		/// </summary>
		protected internal virtual int GetParameterDirection(string mode)
		{
			bool flag = StringUtil.Ql("IN", mode);
			int result;
			if (flag)
			{
				result = 1;
			}
			else
			{
				flag = StringUtil.Ql("OUT", mode);
				if (flag)
				{
					result = 4;
				}
				else
				{
					flag = (StringUtil.Ql("INOUT", mode) || StringUtil.Ql("IN/OUT", mode));
					if (flag)
					{
						result = 2;
					}
					else
					{
						result = 0;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Hook applied in ExecuteQuery to stored-procedure call text after parameter validation;
		/// the base returns the text unchanged.
		/// </summary>
		protected internal virtual string PrepareQueryText(string sql, DataValueCollection parameters)
		{
			return sql;
		}

		/// <summary>
		/// Returns null, which ReadSchemas skips, when a catalog filter is given and its
		/// StringUtil.Qn check against the row's catalog fails. Both name parts come from the
		/// overridable column readers.
		/// </summary>
		protected internal virtual NamedDescriptor CreateSchemaInfo(DataReaderWrapper reader, string catalog)
		{
			string text = GetCatalogName(reader);
			string text2 = GetSchemaName(reader);
			bool flag = catalog != null && !StringUtil.Qn(catalog, text);
			NamedDescriptor result;
			if (!flag)
			{
				result = new NamedDescriptor(text, text2, null);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Catalog and schema are taken from the reader, not from the arguments. The kind is TABLE
		/// or VIEW according to isTable.
		/// </summary>
		protected internal virtual CacheKey CreateTableInfo(DataReaderWrapper reader, string catalog, string schema, bool isTable)
		{
			string text = GetCatalogName(reader);
			string text2 = GetSchemaName(reader);
			CacheKey result = new CacheKey(text, text2, reader.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
			return result;
		}

		protected internal virtual string GetPrimaryKeyColumn(DataReaderWrapper reader, string catalog, string schema, string table)
		{
			string result = reader.GetString("column_name");
			return result;
		}

		/// <summary>
		/// Builds one column description from a GetSchema Columns row. Size uses nested defaults:
		/// datetime_precision, then numeric_precision, then character_maximum_length, then 2000.
		/// Type code 3, which GetTypeNameForCode names "boolean", gets size 1. The extra list holds
		/// key and value pairs in turn: SystemDataType with the type name, then isSearchable with
		/// its text.
		/// </summary>
		protected internal virtual ColumnMetadata CreateColumnInfo(DataReaderWrapper reader, TypedList<string> keyColumns, string catalog, string schema, string table)
		{
			string text = reader.GetStringOrDefault("table_catalog", catalog);
			string text2 = reader.GetStringOrDefault("table_schema", schema);
			string text3 = reader.GetStringOrDefault("table_name", table);
			string text4 = reader.GetString("column_name");
			int typeCode = GetTypeCode(reader.GetString("data_type"));
			bool isIdentity = reader.GetIntOrDefault("is_identity", 0) > 0;
			int size = reader.GetIntOrDefault("datetime_precision", reader.GetIntOrDefault("numeric_precision", reader.GetIntOrDefault("character_maximum_length", 2000)));
			string text5 = GetIsSearchable(-99, reader.GetString("data_type"));
			TypedList<string> extra = new TypedList<string>();
			extra.Add("SystemDataType");
			extra.Add(GetTypeNameForCode(typeCode));
			extra.Add("isSearchable");
			extra.Add(text5);
			bool flag2 = typeCode == 3;
			if (flag2)
			{
				size = 1;
			}
			// A column counts as a key only when keyColumns contains its name; GetKeyColumnSet
			// returns an empty set in the base.
			return new ColumnMetadata(reader.GetInt("ordinal_position"), text, text2, text3, text4, typeCode, 0, size, ColumnTypeMapper.v(typeCode, size), reader.GetInt("numeric_scale"), false, true, false, StringUtil.QX(reader.GetString("is_nullable"), false), reader.GetBoolean("ISREADONLY"), keyColumns.Contains(text4), isIdentity, null, null, extra);
		}

		/// <summary>
		/// The procedure name comes from specific_name, or from PROCEDURE_NAME when StringUtil.yv
		/// holds for it. The schema falls back to the argument through GetStringOrDefault.
		/// </summary>
		protected internal virtual ModuleDescriptor CreateProcedureInfo(DataReaderWrapper reader, string catalog, string schema)
		{
			string text = reader.GetString("specific_name");
			bool flag = StringUtil.yv(text);
			if (flag)
			{
				text = reader.GetString("PROCEDURE_NAME");
			}
			return new ModuleDescriptor(catalog, reader.GetStringOrDefault("specific_schema", schema), text, reader.GetString("routine_type"), null, null);
		}

		/// <summary>
		/// Uses the same naming fallbacks as CreateProcedureInfo and the same size rules as
		/// CreateColumnInfo, including size 1 for type code 3. The direction comes from
		/// GetParameterDirection. The full name is the bracketed pattern built from catalog,
		/// schema, procedure, and '@' plus the parameter name.
		/// </summary>
		protected internal virtual ScanSettings CreateProcedureParameterInfo(DataReaderWrapper reader, string catalog, string schema, string procedure)
		{
			string text = reader.GetString("specific_name");
			bool flag = StringUtil.yv(text);
			if (flag)
			{
				text = reader.GetString("PROCEDURE_NAME");
			}
			string text2 = reader.GetStringOrDefault("specific_schema", schema);
			string text3 = reader.GetString("parameter_name");
			int typeCode = GetTypeCode(reader.GetString("data_type"));
			int size = reader.GetIntOrDefault("datetime_precision", reader.GetIntOrDefault("numeric_precision", reader.GetIntOrDefault("character_maximum_length", 2000)));
			flag = (typeCode == 3);
			if (flag)
			{
				size = 1;
			}
			int direction = GetParameterDirection(reader.GetString("parameter_mode"));
			int ordinal = reader.GetInt("ordinal_position");
			string format = "[{0}].[{1}].[{2}].[@{3}]";
			string[] array = new string[4];
			array[0] = catalog;
			array[1] = text2;
			array[2] = text;
			array[3] = text3;
			return new ScanSettings(ordinal, StringUtil.mw(format, array), catalog, text2, text, text3, direction, typeCode, size, ColumnTypeMapper.v(typeCode, size), reader.GetInt("numeric_scale"), false, false, GetTypeNameForCode(typeCode), null, null);
		}

		/// <summary>
		/// No identity query by default; ExecuteIdentityQuery then returns null without running
		/// anything.
		/// </summary>
		protected internal virtual string GetIdentityQuery(string column, string catalog, string schema, string table)
		{
			string query = null;
			return query;
		}

		/// <summary>
		/// Binds one query parameter. The value's precision serves both as the DbType, after
		/// MapDbType, and as the type code for GetParamValue. Its scale is passed as the direction
		/// code. An unnamed value gets a positional name, so position 3 becomes "p3".
		/// </summary>
		protected internal void AddQueryParam(DbCommand command, DataValue value, int position)
		{
			string text = "Invoking addQueryParam. Name:{0}, Value:{1}";
			string[] array = new string[2];
			array[0] = value.GetName();
			array[1] = value.ToText();
			LogInfo(StringUtil.mw(text, array), InfoLogLevel);
			DbType dbType = MapDbType((DbType)value.GetPrecision());
			object paramValue = GetParamValue(value, value.GetPrecision());
			string text2 = value.GetName();
			bool flag = StringUtil.yv(text2);
			if (flag)
			{
				text2 = "p" + position;
			}
			AddParameter(command, position, text2, (int)dbType, paramValue, value.GetScale());
		}

		/// <summary>
		/// Binds one stored-procedure parameter. The name falls back to the metadata name from
		/// info.GetUnit, then to "p" plus the position, and is written back into the value when it
		/// had none. Unlike AddQueryParam, this passes the mapped DbType to GetParamValue as the
		/// type code.
		/// </summary>
		protected internal virtual void AddSpParam(DbCommand command, DataValue value, ScanSettings info, int position)
		{
			string text = "Invoking addSPParam. Name:{0}, Value:{1}";
			string[] array = new string[2];
			array[0] = value.GetName();
			array[1] = value.ToText();
			LogInfo(StringUtil.mw(text, array), InfoLogLevel);
			string text2 = value.GetName();
			bool flag = StringUtil.yv(text2) && info != null;
			if (flag)
			{
				text2 = info.GetUnit();
			}
			flag = StringUtil.yv(text2);
			if (flag)
			{
				text2 = "p" + position;
			}
			flag = StringUtil.yv(value.GetName());
			if (flag)
			{
				value.SetName(text2);
			}
			DbType dbType = MapDbType((DbType)value.GetPrecision());
			object paramValue = GetParamValue(value, (int)dbType);
			AddParameter(command, position, text2, (int)dbType, paramValue, value.GetScale());
			flag = (info != null);
			if (flag)
			{
				// AddParameter has just appended this parameter, so the last entry is the one to
				// size: the metadata's GetDepth, or int.MaxValue without metadata.
				command.Parameters[command.Parameters.Count - 1].Size = info.GetDepth();
			}
			else
			{
				command.Parameters[command.Parameters.Count - 1].Size = int.MaxValue;
			}
		}

		/// <summary>
		/// From now on most public members forward to the inner instance. The fields on this
		/// instance stay as they were.
		/// </summary>
		protected internal virtual void SetWrappedAccess(RealDbConnectionBase inner)
		{
			innerAccess = inner;
		}

		protected internal virtual RealDbConnectionBase GetInnerAccess()
		{
			return innerAccess;
		}

		/// <summary>
		/// Opens fully, with openNow true. On failure an owned connection is closed and dropped, so
		/// a retry does not hit the already-open check in OpenConnection, and the error is
		/// rethrown.
		/// </summary>
		public virtual void Open()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.Open();
			}
			else
			{
				try
				{
					OpenConnection(true);
				}
				catch (Exception ex)
				{
					LogFormatted(DefaultLogLevel, "Opening connection is failed. Error:", new string[]
					{
						StringUtil.vb(ex)
					});
					flag = usesOwnConnection;
					if (flag)
					{
						flag = (Connection != null);
						if (flag)
						{
							try
							{
								Connection.Close();
							}
							catch (Exception)
							{
							}
							finally
							{
								Connection = null;
							}
						}
					}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Creates the driver and connection, then all state that depends on them. Order matters:
		/// CreateDriver must run before CreateIdentifierCase, which reads the driver's quote
		/// options, and before CreateDataTypeTable. With openNow false, as EnsureOpened calls it, a
		/// connection the driver returns closed is left closed, and isOpened is not set.
		/// </summary>
		protected internal virtual void OpenConnection(bool openNow)
		{
			bool flag = Connection != null;
			if (flag)
			{
				// Guards against opening twice. Close and a failed Open null the field so that a
				// new open can proceed.
				throw new Exception("The connection is opened.");
			}
			// A provider can hand in a connection and set the ownership and logger flags. Without
			// a provider this instance owns what it creates and takes the full open path.
			flag = (connectionProvider != null);
			if (flag)
			{
				ConnectionContext2 context = new ConnectionContext2(Connection);
				connectionProvider.C(context);
				Connection = context.Connection;
				usesOwnConnection = context.OwnsConnection;
				usesCustomLogger = context.Enabled;
			}
			else
			{
				usesOwnConnection = true;
				usesCustomLogger = true;
			}
			flag = (connectionInfo == null);
			if (flag)
			{
				throw CreateException("IDataConnection must be set.");
			}
			// DataConnection settings are replaced by a settings object built by
			// CreateCacheConnectionInfo. That method renames keys such as cachecommandtimeout to
			// the commandtimeout read just below.
			flag = (connectionInfo is DataConnection);
			if (flag)
			{
				connectionInfo = CreateCacheConnectionInfo(connectionInfo as DataConnection);
			}
			commandTimeout = StringUtil.Qj(connectionInfo.GetSetting("commandtimeout"), 30);
			// The provider name and the connection string each fall back to a cache-prefixed
			// setting when StringUtil.yv holds for the first value.
			string text = connectionInfo.GetSetting("providername");
			flag = StringUtil.yv(text);
			if (flag)
			{
				text = connectionInfo.GetSetting("cacheprovider");
			}
			string text2 = connectionInfo.GetSetting("connectionstring");
			flag = StringUtil.yv(text2);
			if (flag)
			{
				text2 = connectionInfo.GetSetting("cacheconnection");
			}
			driver = CreateDriver(text, text2, null);
			// An optional feature switch lists fallback providers; its text is split on ';' and
			// handed to the driver.
			string text3 = FeatureSwitches.Current2.i(SettingKey.FallbackProviders);
			flag = (text3.Length > 0);
			if (flag)
			{
				string[] array = StringUtil.FN(text3, true, ';');
				driver.SetFallbackProviders(array);
			}
			// Skipped when a connection provider already supplied a connection.
			flag = (Connection == null);
			if (flag)
			{
				Connection = driver.OpenConnection(text2);
				OnConnectionOpened(Connection);
				flag = (openNow && usesCustomLogger);
				if (flag)
				{
					// Applied only when the options' Ignored flag is set, SetCustomLogger has been
					// given a logger, and the connection's type has a public SetCustomLogger
					// method.
					flag = (GetConnectionOptions().Ignored && customLogger != null);
					if (flag)
					{
						MethodInfo method = Connection.GetType().GetMethod("SetCustomLogger");
						flag = (method != null);
						if (flag)
						{
							method.Invoke(Connection, new object[]
							{
								customLogger
							});
						}
					}
					// The driver may return an already open connection. Only a closed one is
					// opened here, and a failure is wrapped in a SinkException.
					flag = (Connection.State == ConnectionState.Closed);
					if (flag)
					{
						try
						{
							Connection.Open();
						}
						catch (Exception ex)
						{
							throw new SinkException("EnsureConnection", StringUtil.mw("Connection open failed: {0}", new string[]
							{
								ex.Message
							}), ex);
						}
					}
					LogDriverInfo();
					isOpened = true;
				}
			}
			// Loaded once. When StringUtil.yv holds for the connection string, an empty collection
			// is stored instead of parsing.
			flag = (connectionProperties == null);
			if (flag)
			{
				flag = StringUtil.yv(text2);
				if (flag)
				{
					connectionProperties = new HeaderCollection();
				}
				else
				{
					connectionProperties = LoadConnectionProperties(text2);
				}
			}
			// These replace the previous formatter, template and type table on every open, and
			// then the flags are read from settings with StringUtil.QX.
			queryFormatter = CreateMetaDataFormat();
			identifierCase = CreateIdentifierCase();
			dataTypes = CreateDataTypeTable();
			storeGmtDateTime = StringUtil.QX(GetConnectionSetting("storegmtdatetime"), false);
			storeValueAsCaseSensitive = StringUtil.QX(GetConnectionSetting("storevalueascaesensitive"), true);
			useUnicodeStrings = StringUtil.QX(GetConnectionSetting("useunicodestring"), true);
			LogFormatted(DefaultLogLevel, "The connection is open.", new string[0]);
		}

		/// <summary>
		/// Ends any transaction first, committing when isOpened is true and rolling back otherwise.
		/// It then clears the batch and closes and disposes only an owned, not-closed connection.
		/// Connection is set to null in every case, so a later open can proceed.
		/// </summary>
		public virtual void Close()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.Close();
			}
			else
			{
				flag = (transaction != null);
				if (flag)
				{
					flag = isOpened;
					if (flag)
					{
						transaction.Commit();
					}
					else
					{
						transaction.Rollback();
					}
					transaction = null;
				}
				flag = (batch != null);
				if (flag)
				{
					batch.ClearBatch();
				}
				try
				{
					flag = (usesOwnConnection && Connection != null && Connection.State != ConnectionState.Closed);
					if (flag)
					{
						Connection.Close();
						Connection.Dispose();
					}
				}
				finally
				{
					Connection = null;
				}
				LogFormatted(DefaultLogLevel, "The connection is closed.", new string[0]);
			}
		}

		/// <summary>
		/// Opens if needed and calls a TestConnection method on the connection's type when it has
		/// one. Reflection wraps the target's exception in TargetInvocationException, so the inner
		/// exception is unwrapped. Any failure is rethrown from the finally block as a
		/// TimeParseException.
		/// </summary>
		public void TestConnection()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.TestConnection();
			}
			else
			{
				Exception ex = null;
				try
				{
					EnsureOpened();
					LogInfo("Invoking testConnection", InfoLogLevel);
					MethodInfo method = Connection.GetType().GetMethod("TestConnection");
					flag = method != null;
					if (flag)
					{
						method.Invoke(Connection, new object[0]);
					}
					LogInfo("Success testConnection. ", InfoLogLevel);
				}
				catch (Exception ex2)
				{
					flag = (ex2 is TargetInvocationException);
					if (flag)
					{
						ex = ex2.InnerException;
					}
					else
					{
						ex = ex2;
					}
				}
				finally
				{
					flag = ex != null;
					if (flag)
					{
						LogInfo("Error testConnection. ERROR:" + StringUtil.vb(ex), InfoLogLevel);
						throw new TimeParseException("Test Connection: " + StringUtil.vb(ex));
					}
				}
			}
		}

		/// <summary>
		/// Loads and caches the setting pair on first use; element 1 is the schema value. When the
		/// options' Ignored flag is off, the pair is two nulls and the result is null.
		/// </summary>
		public string GetSchemaSetting()
		{
			bool flag = sysSettings == null;
			if (flag)
			{
				sysSettings = LoadSysOptions();
			}
			return sysSettings[1];
		}

		protected internal virtual string[] LoadSysOptions()
		{
			bool enabled = GetConnectionOptions().Ignored;
			string[] result;
			if (enabled)
			{
				result = LoadSysSettings();
			}
			else
			{
				string[] array = new string[2];
				result = array;
			}
			return result;
		}

		/// <summary>
		/// Runs two queries in sequence. Rows named CatalogProperty or SchemaProperty in
		/// sys_options supply, through StringUtil.Qs, the names then searched for in
		/// sys_connection_properties; the starting names are "catalog" and "schema". A failure of
		/// either query is logged and rethrown, while a failure while closing is only logged.
		/// </summary>
		protected internal string[] LoadSysSettings()
		{
			DbConnection dbConnection = GetDbConnection();
			string text = "catalog";
			string text2 = "schema";
			string commandText = "select * from sys_options";
			DbCommand dbCommand = null;
			DbDataReader dbDataReader = null;
			try
			{
				dbCommand = dbConnection.CreateCommand();
				dbCommand.CommandText = commandText;
				dbDataReader = dbCommand.ExecuteReader();
				while (dbDataReader.Read())
				{
					bool flag = StringUtil.Qn(dbDataReader["Name"].ToString(), "CatalogProperty");
					if (flag)
					{
						text = StringUtil.Qs(dbDataReader["Value"].ToString(), text);
					}
					flag = StringUtil.Qn(dbDataReader["Name"].ToString(), "SchemaProperty");
					if (flag)
					{
						text2 = StringUtil.Qs(dbDataReader["Value"].ToString(), text2);
					}
				}
			}
			catch (Exception ex)
			{
				LogInfo("Failed to get the sys_options info, error message: " + StringUtil.vb(ex), 3);
				throw;
			}
			finally
			{
				try
				{
					bool flag = dbDataReader != null;
					if (flag)
					{
						dbDataReader.Close();
					}
					flag = (dbCommand != null);
					if (flag)
					{
						dbCommand.Dispose();
					}
				}
				catch (Exception ex)
				{
					LogInfo("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.vb(ex), 3);
				}
			}
			// The first command and reader were disposed in the finally above, so both variables
			// are reused for the second query.
			commandText = "select * from sys_connection_properties";
			string[] result;
			try
			{
				dbCommand = dbConnection.CreateCommand();
				dbCommand.CommandText = commandText;
				dbDataReader = dbCommand.ExecuteReader();
				string text3 = null;
				string text4 = null;
				while (dbDataReader.Read())
				{
					bool flag = StringUtil.Qn(dbDataReader["Name"].ToString(), text);
					if (flag)
					{
						text3 = StringUtil.Qs(dbDataReader["Value"].ToString(), null);
					}
					else
					{
						flag = StringUtil.Qn(dbDataReader["Name"].ToString(), text2);
						if (flag)
						{
							text4 = StringUtil.Qs(dbDataReader["Value"].ToString(), null);
						}
					}
				}
				// Element 0 holds the catalog value and element 1 the schema value; either stays
				// null when no row matched.
				string[] array = new string[2];
				array[0] = text3;
				array[1] = text4;
				result = array;
			}
			catch (Exception ex)
			{
				LogInfo("Failed to get the sys_connection_properties info, error message: " + StringUtil.vb(ex), 3);
				throw;
			}
			finally
			{
				try
				{
					bool flag = dbDataReader != null;
					if (flag)
					{
						dbDataReader.Close();
					}
					flag = (dbCommand != null);
					if (flag)
					{
						dbCommand.Dispose();
					}
				}
				catch (Exception ex)
				{
					LogInfo("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.vb(ex), 3);
				}
			}
			return result;
		}

		/// <summary>
		/// The base has no catalog or schema listing and returns null unless it forwards.
		/// </summary>
		public virtual TypeNameKey[] GetCatalogs()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			TypeNameKey[] result;
			if (flag)
			{
				result = inner.GetCatalogs();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual NamedDescriptor[] GetSchemas(string catalog)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			NamedDescriptor[] result;
			if (flag)
			{
				result = inner.GetSchemas(catalog);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Lists tables and views through GetSchema. A null types array means both, and each
		/// "TABLE" or "VIEW" entry triggers a fetch. Tables come before views in the result. With a
		/// table name, the first entry whose GetColumn passes the StringUtil.Qn check against it is
		/// returned alone, or an empty array when none does.
		/// </summary>
		public virtual CacheKey[] GetTables(string catalog, string schema, string table, string[] types)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			CacheKey[] result;
			if (flag)
			{
				result = inner.GetTables(catalog, schema, table, types);
			}
			else
			{
				EnsureOpened();
				string text = "Invoking getTables({0}, {1})";
				string[] array = new string[2];
				array[0] = catalog;
				array[1] = schema;
				LogInfo(StringUtil.mw(text, array), InfoLogLevel);
				CacheKey[] tables = new CacheKey[0];
				CacheKey[] views = new CacheKey[0];
				flag = (types == null);
				if (flag)
				{
					array = new string[2];
					array[0] = "TABLE";
					array[1] = "VIEW";
					types = array;
				}
				int num = 0;
				while (num < types.Length)
				{
					flag = StringUtil.Qn("TABLE", types[num]);
					if (flag)
					{
						tables = GetTablesByType(catalog, schema, true);
					}
					flag = StringUtil.Qn("VIEW", types[num]);
					if (flag)
					{
						views = GetTablesByType(catalog, schema, false);
					}
					num++;
				}
				CacheKey[] all = ConcatTables(tables, views);
				flag = !StringUtil.yv(table);
				if (flag)
				{
					CacheKey[] array5 = all;
					for (int i = 0; i < array5.Length; i++)
					{
						CacheKey key = array5[i];
						flag = StringUtil.Qn(key.GetColumn(), table);
						if (flag)
						{
							return new CacheKey[]
							{
								key
							};
						}
					}
					result = new CacheKey[0];
				}
				else
				{
					result = all;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the Columns schema collection restricted to catalog, schema and table, and marks
		/// key columns from GetKeyColumnSet, which is empty in the base.
		/// </summary>
		public virtual ColumnMetadata[] GetColumns(string catalog, string schema, string table)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ColumnMetadata[] result;
			if (flag)
			{
				result = inner.GetColumns(catalog, schema, table);
			}
			else
			{
				EnsureOpened();
				string text = "Invoking getColumns({0}, {1}, {2})";
				string[] array = new string[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = table;
				LogInfo(StringUtil.mw(text, array), InfoLogLevel);
				TypedList<string> keyColumns = GetKeyColumnSet(catalog, schema, table);
				DataTable schemaTable = Connection.GetSchema("Columns", new string[]
				{
					catalog,
					schema,
					table
				});
				DataReaderWrapper reader = new DataReaderWrapper(schemaTable);
				result = ReadColumns(reader, keyColumns, catalog, schema, table);
			}
			return result;
		}

		/// <summary>
		/// Primary keys and cross references are empty arrays in the base unless the call is
		/// forwarded.
		/// </summary>
		public virtual IndexDefinition[] GetPrimaryKeyInfos(string catalog, string schema, string table)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			IndexDefinition[] result;
			if (flag)
			{
				result = inner.GetPrimaryKeyInfos(catalog, schema, table);
			}
			else
			{
				result = new IndexDefinition[0];
			}
			return result;
		}

		public virtual FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int direction)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			FieldDefinition[] result;
			if (flag)
			{
				result = inner.GetCrossReferences(catalog, schema, table, direction);
			}
			else
			{
				result = new FieldDefinition[0];
			}
			return result;
		}

		/// <summary>
		/// Asks the MetaDataCollections collection how many identifier parts the Indexes collection
		/// takes, and builds restrictions to fit. Three or more give catalog, schema and table; two
		/// give schema and table; one gives table. If no Indexes row is found the result is null
		/// rather than an empty array.
		/// </summary>
		public virtual ColumnSpec[] GetIndexes(string catalog, string schema, string table)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ColumnSpec[] result;
			if (flag)
			{
				result = inner.GetIndexes(catalog, schema, table);
			}
			else
			{
				EnsureOpened();
				string text = "Invoking getIndexes({0}, {1}, {2})";
				string[] array = new string[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = table;
				LogInfo(StringUtil.mw(text, array), InfoLogLevel);
				DataReaderWrapper reader = null;
				DataTable schemaTable = Connection.GetSchema(DbMetaDataCollectionNames.MetaDataCollections);
				int identifierParts = -1;
				int i = 0;
				while (i < schemaTable.Rows.Count)
				{
					// If Indexes appears in more than one row, the count from the last one is
					// used.
					flag = "Indexes".Equals((string)schemaTable.Rows[i]["CollectionName"], StringComparison.InvariantCultureIgnoreCase);
					if (flag)
					{
						identifierParts = (int)schemaTable.Rows[i]["NumberOfIdentifierParts"];
					}
					i++;
				}
				flag = (identifierParts > 0);
				if (flag)
				{
					string[] restrictions = null;
					flag = (identifierParts >= 3);
					if (flag)
					{
						restrictions = new string[]
						{
							catalog,
							schema,
							table
						};
					}
					else
					{
						flag = (identifierParts == 2);
						if (flag)
						{
							restrictions = new string[]
							{
								schema,
								table
							};
						}
						else
						{
							flag = (identifierParts == 1);
							if (flag)
							{
								restrictions = new string[]
								{
									table
								};
							}
						}
					}
					reader = new DataReaderWrapper(Connection.GetSchema("INDEXES", restrictions));
				}
				flag = (reader == null);
				if (flag)
				{
					LogInfo("Success getIndexes. Count: <Empty>.", InfoLogLevel);
					result = null;
				}
				else
				{
					result = ReadIndexes(reader, catalog, schema);
				}
			}
			return result;
		}

		/// <summary>
		/// Restricted only by catalog and schema; ReadProcedures applies the procedure-name filter.
		/// </summary>
		public virtual ModuleDescriptor[] GetProcedures(string catalog, string schema, string procedure)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ModuleDescriptor[] result;
			if (flag)
			{
				result = inner.GetProcedures(catalog, schema, procedure);
			}
			else
			{
				EnsureOpened();
				string text = "Invoking getProcedures({0}, {1}, {2})";
				string[] array = new string[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = procedure;
				LogInfo(StringUtil.mw(text, array), InfoLogLevel);
				DataTable schemaTable = Connection.GetSchema("Procedures", new string[]
				{
					catalog,
					schema
				});
				DataReaderWrapper reader = new DataReaderWrapper(schemaTable);
				result = ReadProcedures(reader, catalog, schema, procedure);
			}
			return result;
		}

		/// <summary>
		/// Restricted by catalog, schema and procedure name; each row is converted by
		/// CreateProcedureParameterInfo.
		/// </summary>
		public virtual ScanSettings[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ScanSettings[] result;
			if (flag)
			{
				result = inner.GetProcedureParameters(catalog, schema, procedure);
			}
			else
			{
				EnsureOpened();
				string text = "Invoking getProcedureParameters({0}, {1}, {2})";
				string[] array = new string[3];
				array[0] = catalog;
				array[1] = schema;
				array[2] = procedure;
				LogInfo(StringUtil.mw(text, array), InfoLogLevel);
				DataTable schemaTable = Connection.GetSchema("ProcedureParameters", new string[]
				{
					catalog,
					schema,
					procedure
				});
				DataReaderWrapper reader = new DataReaderWrapper(schemaTable);
				result = ReadProcedureParameters(reader, catalog, schema, procedure);
			}
			return result;
		}

		/// <summary>
		/// Runs one statement. It resolves the SQL text, answers sys_datatypes and identity lookups
		/// without a command, and builds a command with transaction, timeout and parameters. Then
		/// it either hands the command to a ResultSetReader on the procedure path, runs
		/// ExecuteNonQuery for data and schema changes, or opens a reader for everything else.
		/// </summary>
		public virtual DbConnection2 ExecuteQuery(ConnectionHandle handle, DataValueCollection parameters, int behavior)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			DbConnection2 result;
			if (flag)
			{
				result = inner.ExecuteQuery(handle, parameters, behavior);
			}
			else
			{
				EnsureOpened();
				SessionContext session = handle.Ke();
				string text = null;
				// In this branch the session's raw text is sent as written and must not be empty.
				// Otherwise ResolveSqlText renders it, and procedure calls also get validation and
				// PrepareQueryText.
				flag = StringUtil.QX(connectionInfo.GetSetting(""), false);
				if (flag)
				{
					flag = StringUtil.yv(session.GetSession().g());
					if (flag)
					{
						throw ErrorMessages.CreateException(GetProviderName(), "The query string is empty.", new object[0]);
					}
					text = session.GetSession().g();
				}
				else
				{
					text = ResolveSqlText(session);
					// Session id 4 marks a stored-procedure call; the same id later sets
					// CommandType.StoredProcedure.
					flag = (session.GetId() == 4);
					if (flag)
					{
						flag = StringUtil.QX(GetConnectionSetting("validatestoredprocedureparameters"), true);
						if (flag)
						{
							// The parameters are replaced by a list rebuilt in the procedure's
							// declared order; see ValidateProcedureParameters.
							parameters = ValidateProcedureParameters(text, parameters);
						}
						text = PrepareQueryText(text, parameters);
					}
				}
				flag = (session.GetSession() != null && session.GetSession().Z() != null);
				if (flag)
				{
					ColumnSource source = session.GetSession().Z();
					string text2 = source.M();
					// A sys_datatypes query does not reach the database; it is answered from the
					// type table built at open.
					flag = IsSystemDataTypeTable(text2);
					if (flag)
					{
						result = ExecuteMetaQuery(session.GetSession(), parameters, behavior);
						return result;
					}
					// When source.wI() holds, the result comes from ExecuteIdentityQuery on the
					// table remembered from the last data-changing statement.
					flag = source.wI();
					if (flag)
					{
						result = ExecuteIdentityQuery(lastInsertTable);
						return result;
					}
				}
				DbCommand dbCommand = Connection.CreateCommand();
				dbCommand.CommandText = text;
				flag = (session.GetId() == 4);
				if (flag)
				{
					dbCommand.CommandType = CommandType.StoredProcedure;
				}
				flag = (transaction != null);
				if (flag)
				{
					dbCommand.Transaction = transaction;
				}
				// A positive timeout on the handle wins; otherwise the connection-wide
				// commandTimeout applies.
				flag = (handle.Kc() > 0);
				if (flag)
				{
					SetCommandTimeout(dbCommand, handle.Kc());
				}
				else
				{
					SetCommandTimeout(dbCommand, commandTimeout);
				}
				flag = (parameters != null && parameters.C() > 0);
				if (flag)
				{
					// When the command's type has a public BindByName property, it is set to true
					// through reflection so parameters bind by name instead of by position.
					PropertyInfo property = dbCommand.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
					flag = (property != null);
					if (flag)
					{
						property.SetValue(dbCommand, true, new object[0]);
					}
					// The procedure path is taken when the session id is 4, or when
					// GetSession().q() holds and the options are not Strict. A RETURN_VALUE with
					// scale 3 or 1 is added first, so it gets position 1. The rest follow in
					// order, each with the metadata entry at its own index. For [a, RETURN_VALUE
					// with scale 3, b] the positions are RETURN_VALUE 1, a 2 and b 3.
					flag = (session.GetId() != 4 && (!session.GetSession().q() || GetConnectionOptions().Strict));
					int index;
					if (!flag)
					{
						int position = 0;
						ScanSettings[] parameterInfos = GetProcedureParameterInfos(session, parameters);
						index = 0;
						while (index < parameters.C())
						{
							DataValue value = parameters.t(index);
							string name = value.GetName();
							flag = ("RETURN_VALUE".Equals(name) && (value.GetScale() == 3 || value.GetScale() == 1));
							if (flag)
							{
								position++;
								AddSpParam(dbCommand, value, null, position);
							}
							index++;
						}
						index = 0;
						while (index < parameters.C())
						{
							DataValue value = parameters.t(index);
							string name = value.GetName();
							flag = (!"RETURN_VALUE".Equals(name) || (value.GetScale() != 3 && value.GetScale() != 1));
							if (flag)
							{
								position++;
								AddSpParam(dbCommand, value, parameterInfos[index], position);
							}
							index++;
						}
					}
					else
					{
						index = 0;
						while (index < parameters.C())
						{
							// Plain queries number parameters from 1 in collection order.
							AddQueryParam(dbCommand, parameters.t(index), index + 1);
							index++;
						}
					}
				}
				// Same test as above. On the procedure path the command and parameters are handed
				// to ResultSetReader instead of being executed here.
				flag = (session.GetId() != 4 && (!session.GetSession().q() || GetConnectionOptions().Strict));
				if (!flag)
				{
					result = new ResultSetReader(dbCommand, parameters, this);
				}
				else
				{
					// These command kinds run through ExecuteNonQuery, and the affected count is
					// wrapped in a ReaderDecorator.
					bool flag2 = session.GetSession().a() == CommandKind.Update || session.GetSession().a() == CommandKind.Upsert || session.GetSession().a() == CommandKind.Delete || session.GetSession().a() == CommandKind.Insert || session.GetSession().a() == CommandKind.Merge || session.GetSession().a() == CommandKind.CreateIndex || session.GetSession().a() == CommandKind.Truncate || session.GetSession().a() == CommandKind.AlterTable || session.GetSession().a() == CommandKind.CreateTable || session.GetSession().a() == CommandKind.DropTable;
					flag = flag2;
					if (flag)
					{
						int num = 0;
						try
						{
							num = dbCommand.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							LogInfo(StringUtil.mw("Failed to execute {0}, {1}.", new string[]
							{
								text,
								StringUtil.vb(ex)
							}), DefaultLogLevel);
							throw;
						}
						finally
						{
							// The command is disposed whether or not execution succeeded; dispose
							// errors are only logged.
							flag = (dbCommand != null);
							if (flag)
							{
								try
								{
									dbCommand.Dispose();
								}
								catch (Exception ex2)
								{
									LogInfo(StringUtil.mw("Failed to close statement {0}, {1}.", new string[]
									{
										text,
										StringUtil.vb(ex2)
									}), DefaultLogLevel);
								}
								dbCommand = null;
							}
						}
						// Remembered only when the statement has a target, isOpened is set and no
						// transaction is active; ExecuteIdentityQuery later reads it.
						flag = (session.GetSession().B() != null && isOpened && transaction == null);
						if (flag)
						{
							lastInsertTable = handle.Ke().GetSession().B().bs();
						}
						LogInfo(StringUtil.mw("Succeed to execute {0}, RowsAffected: {1}.", new string[]
						{
							text,
							num.ToString()
						}), InfoLogLevel);
						result = new ReaderDecorator(num, null);
					}
					else
					{
						try
						{
							// The behavior argument is cast straight to CommandBehavior.
							DbDataReader dbDataReader = dbCommand.ExecuteReader((CommandBehavior)behavior);
							flag = (dbDataReader == null);
							// A null reader yields a ReaderDecorator with -1 rows.
							if (flag)
							{
								result = new ReaderDecorator(-1, null);
								return result;
							}
							LogInfo(StringUtil.mw("Succeed to execute {0}.", new string[]
							{
								text
							}), InfoLogLevel);
							// On success the command is not disposed here; the DbQueryResultSet
							// receives both the command and the reader.
							result = new DbQueryResultSet(dbCommand, dbDataReader, session.GetSession().B(), -1, this);
						}
						catch (Exception ex3)
						{
							LogInfo(StringUtil.mw("Failed to execute {0}, {1}.", new string[]
							{
								text,
								StringUtil.vb(ex3)
							}), DefaultLogLevel);
							// On failure the command is disposed before the rethrow, since no
							// result set has taken it.
							flag = (dbCommand != null);
							if (flag)
							{
								try
								{
									dbCommand.Dispose();
								}
								catch (Exception)
								{
									LogInfo(StringUtil.mw("Failed to execute {0}, {1}.", new string[]
									{
										text,
										StringUtil.vb(ex3)
									}), DefaultLogLevel);
								}
								dbCommand = null;
							}
							throw;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps the settings and session into the handle that is later passed to ExecuteQuery and
		/// ClearExecutor.
		/// </summary>
		public ConnectionHandle CreateQueryExecutor(SessionContext session)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ConnectionHandle result;
			if (flag)
			{
				result = inner.CreateQueryExecutor(session);
			}
			else
			{
				result = new aYV(connectionInfo, session);
			}
			return result;
		}

		public virtual FunctionSignature GetExecutionPlan(ConnectionHandle handle)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			FunctionSignature result;
			if (flag)
			{
				result = inner.GetExecutionPlan(handle);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual void PrepareTable(QueryField table)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.PrepareTable(table);
			}
		}

		public virtual void FinishTable(QueryField table)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.FinishTable(table);
			}
		}

		/// <summary>
		/// Copies the options and settles the write mode before handing off to the bulk operation.
		/// copy.d is true when Keys is null or StringUtil.Qg on Keys gives more than -1 for
		/// bulkdelete (when copy.B(4)) or bulkinsert. When copy.fjq is off, mode 4 is tried: if
		/// ValidateTransferMode accepts it, it becomes the override and no further check runs;
		/// otherwise fjq is forced on with a warning. Otherwise the mode read after applying
		/// options.fjv must validate.
		/// </summary>
		public virtual AlterResult TransferRows(DbConnection2 source, QueryField table, AlterOptions options)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			AlterResult result;
			if (flag)
			{
				result = inner.TransferRows(source, table, options);
			}
			else
			{
				flag = (bulkOperation == null);
				if (flag)
				{
					bulkOperation = CreateLogger();
				}
				AlterOptions copy = options.L();
				QueryOptions queryOptions = GetConnectionOptions();
				flag = copy.B(4);
				if (flag)
				{
					copy.d = (queryOptions.Keys == null || StringUtil.Qg(queryOptions.Keys, "bulkdelete") > -1);
				}
				else
				{
					copy.d = (queryOptions.Keys == null || StringUtil.Qg(queryOptions.Keys, "bulkinsert") > -1);
				}
				bool flag2 = false;
				((BulkTransferOperation)bulkOperation).SetOverrideMode(options.fjv);
				int mode = ((BulkTransferOperation)bulkOperation).EffectiveWriteMode();
				flag = copy.fjq;
				if (!flag)
				{
					Exception ex = ValidateTransferMode(4, copy);
					flag = (ex == null);
					if (flag)
					{
						((BulkTransferOperation)bulkOperation).SetOverrideMode(4);
						flag2 = true;
					}
					else
					{
						copy.fjq = true;
						WriteLog(WarningLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Forced to apply the 'INCREMENTAL MODE' option. {0}", new string[]
						{
							StringUtil.vb(ex)
						});
					}
				}
				else
				{
					((BulkTransferOperation)bulkOperation).SetOverrideMode(0);
				}
				flag = !flag2;
				if (flag)
				{
					Exception ex2 = ValidateTransferMode(mode, copy);
					flag = (ex2 != null);
					if (flag)
					{
						throw ex2;
					}
				}
				// With options.X equal to 1, the names of the source's hidden columns (the table
				// name when present, else the display name) are passed to the bulk operation in
				// fka.
				flag = (options.X == 1);
				if (flag)
				{
					TypedList<string> hidden = new TypedList<string>();
					ColumnMetadata[] columns = source.GetColumns();
					flag = (columns != null);
					if (flag)
					{
						ColumnMetadata[] array2 = columns;
						for (int i = 0; i < array2.Length; i++)
						{
							ColumnMetadata column = array2[i];
							flag = column.IsHidden();
							if (flag)
							{
								hidden.Add((column.GetTableName() == null) ? column.GetDisplayName() : column.GetTableName());
							}
						}
					}
					copy.fka = hidden.ToTypedArray(typeof(string));
				}
				result = bulkOperation.TransferRows(source, table, copy);
			}
			return result;
		}

		/// <summary>
		/// Returns true only when isOpened is set and no transaction object is held; with an active
		/// transaction it returns false.
		/// </summary>
		public bool IsInTransaction()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			bool result;
			if (flag)
			{
				result = inner.IsInTransaction();
			}
			else
			{
				result = (isOpened && transaction == null);
			}
			return result;
		}

		/// <summary>
		/// Opens lazily first. The flag then decides whether Close commits (true) or rolls back
		/// (false) an open transaction.
		/// </summary>
		public void SetOpened(bool opened)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.SetOpened(opened);
			}
			else
			{
				EnsureOpened();
				isOpened = opened;
			}
		}

		/// <summary>
		/// Starts a transaction that later commands built in this class attach to. The isolation
		/// level is the stored value cast to IsolationLevel, which is -1 until SetIsolationLevel
		/// runs.
		/// </summary>
		public void BeginTransaction()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.BeginTransaction();
			}
			else
			{
				EnsureOpened();
				LogInfo("Invoking beginTransaction. SQL: ", InfoLogLevel);
				transaction = Connection.BeginTransaction((IsolationLevel)isolationLevel);
			}
		}

		/// <summary>
		/// Does nothing when no transaction is active. After the commit the field is cleared, so
		/// Close does not end the transaction again; RollbackTransaction below works the same way.
		/// </summary>
		public void CommitTransaction()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.CommitTransaction();
			}
			else
			{
				EnsureOpened();
				LogInfo("Invoking commitTransaction. ", InfoLogLevel);
				flag = (transaction != null);
				if (flag)
				{
					transaction.Commit();
					transaction = null;
				}
			}
		}

		public void RollbackTransaction()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.RollbackTransaction();
			}
			else
			{
				EnsureOpened();
				LogInfo("Invoking rollbackTransaction. ", InfoLogLevel);
				flag = (transaction != null);
				if (flag)
				{
					transaction.Rollback();
					transaction = null;
				}
			}
		}

		/// <summary>
		/// While a transaction is active its actual level is reported; otherwise the stored value,
		/// -1 by default.
		/// </summary>
		public int GetIsolationLevel()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			int result;
			if (flag)
			{
				result = inner.GetIsolationLevel();
			}
			else
			{
				EnsureOpened();
				result = ((transaction != null) ? ((int)transaction.IsolationLevel) : isolationLevel);
			}
			return result;
		}

		/// <summary>
		/// Affects only the next BeginTransaction, not a transaction that is already running.
		/// </summary>
		public void SetIsolationLevel(int level)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.SetIsolationLevel(level);
			}
			else
			{
				EnsureOpened();
				isolationLevel = level;
			}
		}

		public void FlushTransaction()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.FlushTransaction();
			}
		}

		/// <summary>
		/// Only handles of the type CreateQueryExecutor builds (aYV) are released; others are
		/// ignored.
		/// </summary>
		public virtual void ClearExecutor(ConnectionHandle handle)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.ClearExecutor(handle);
			}
			else
			{
				bool flag2 = handle is aYV;
				if (flag2)
				{
					aYV executor = (aYV)handle;
					executor.q();
				}
			}
		}

		/// <summary>
		/// Built once with twelve keywords. HasDdlCapability, HasDmlCapability and TransferRows
		/// test words against this list with StringUtil.Qg. UPSERT, the word HasDmlCapability(8)
		/// looks for, is not among them.
		/// </summary>
		public virtual QueryOptions GetConnectionOptions()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			QueryOptions result;
			if (flag)
			{
				result = inner.GetConnectionOptions();
			}
			else
			{
				flag = (parserOptions == null);
				if (flag)
				{
					parserOptions = new QueryOptions();
					QueryOptions options = parserOptions;
					string[] array = new string[12];
					array[0] = "CREATE";
					array[1] = "ALTER";
					array[2] = "DROP";
					array[3] = "INSERT";
					array[4] = "UPDATE";
					array[5] = "DELETE";
					array[6] = "MERGE";
					array[7] = "BULKINSERT";
					array[8] = "BULKUPDATE";
					array[9] = "BULKDELETE";
					array[10] = "ORDERBY";
					array[11] = "LIMIT";
					options.Keys = array;
				}
				result = parserOptions;
			}
			return result;
		}

		public BaseProvider GetProxy()
		{
			BaseProvider result = null;
			return result;
		}

		/// <summary>
		/// Returns a new empty collection, not null, when nothing has been loaded.
		/// </summary>
		public HeaderCollection GetConnectionProperties()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			HeaderCollection result;
			if (flag)
			{
				result = inner.GetConnectionProperties();
			}
			else
			{
				flag = (connectionProperties == null);
				if (flag)
				{
					result = new HeaderCollection();
				}
				else
				{
					result = connectionProperties;
				}
			}
			return result;
		}

		/// <summary>
		/// Requires an existing Connection. The ServerVersion text is split by StringUtil.FV on
		/// '.', and the first two pieces, read through StringUtil.cu, become major and minor. One
		/// piece gives minor 0, and none gives 0.0. The result is cached for the life of the
		/// instance.
		/// </summary>
		public ServerVersion GetServerVersion()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ServerVersion result;
			if (flag)
			{
				result = inner.GetServerVersion();
			}
			else
			{
				flag = (Connection == null);
				if (flag)
				{
					throw new SinkException("RealDBException", "The connection is not open.");
				}
				flag = (serverVersion == null);
				if (flag)
				{
					string versionText = Connection.ServerVersion;
					string[] array = StringUtil.FV(versionText, true, ".");
					flag = (array == null || array.Length == 0);
					if (flag)
					{
						serverVersion = new ServerVersion(0, 0);
					}
					else
					{
						flag = (array.Length == 1);
						if (flag)
						{
							serverVersion = new ServerVersion(StringUtil.cu(array[0]), 0);
						}
						else
						{
							serverVersion = new ServerVersion(StringUtil.cu(array[0]), StringUtil.cu(array[1]));
						}
					}
				}
				result = serverVersion;
			}
			return result;
		}

		/// <summary>
		/// Empty string when the setting is unset; this id begins the prefix of most log lines.
		/// </summary>
		public string GetUserConnectionId()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			string result;
			if (flag)
			{
				result = inner.GetUserConnectionId();
			}
			else
			{
				string text = GetConnectionSetting("userconnectionid");
				result = ((text == null) ? "" : text);
			}
			return result;
		}

		/// <summary>
		/// Returns lastAffectedCount, which GetEvdeFenColumns also tests as a flag set.
		/// </summary>
		public int GetResultCount()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			int result;
			if (flag)
			{
				result = inner.GetResultCount();
			}
			else
			{
				result = lastAffectedCount;
			}
			return result;
		}

		/// <summary>
		/// Only stored here; OpenConnection applies it during the next full open.
		/// </summary>
		public void SetCustomLogger(object logger)
		{
			customLogger = logger;
		}

		public virtual void SetConnectionProvider(anl provider)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.SetConnectionProvider(provider);
			}
			else
			{
				connectionProvider = provider;
			}
		}

		public virtual BulkCopyWriter CreateColumnMapper(AlterOptions options)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			BulkCopyWriter result;
			if (flag)
			{
				result = inner.CreateColumnMapper(options);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public virtual ICdcSource CreateStatementBuilder(bool value)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			ICdcSource result;
			if (flag)
			{
				result = inner.CreateStatementBuilder(value);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Requires settings. When no Connection exists it opens with openNow false, so metadata
		/// and query calls can run on a lazily created connection without the full open step.
		/// </summary>
		public void EnsureOpened()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.EnsureOpened();
			}
			else
			{
				flag = (connectionInfo == null);
				if (flag)
				{
					string text = GetProviderName();
					string format = "The '{0}' connection is not opened";
					object[] array = new object[1];
					array[0] = GetProviderName();
					throw ErrorMessages.CreateException(text, format, array);
				}
				flag = (Connection == null);
				if (flag)
				{
					OpenConnection(false);
				}
			}
		}

		/// <summary>
		/// The batch members below all go through GetBatch. It returns the inner instance's batch
		/// when wrapping and otherwise creates one BulkBatch on first use.
		/// </summary>
		public void AddBatch(SqlText sql)
		{
			GetBatch().AddBatch(sql);
		}

		public void AddBatchWithParams(SqlText sql, DataValueCollection parameters)
		{
			GetBatch().AddBatchWithParams(sql, parameters);
		}

		public void ClearBatch()
		{
			GetBatch().ClearBatch();
		}

		public int[] ExecuteBatch()
		{
			int[] result = GetBatch().ExecuteBatch();
			return result;
		}

		public int GetBatchRowResult(int index)
		{
			int result = GetBatch().GetBatchRowResult(index);
			return result;
		}

		public Exception GetBatchRowError(int index)
		{
			Exception result = GetBatch().GetBatchRowError(index);
			return result;
		}

		public int GetBatchCount()
		{
			int result = GetBatch().GetBatchCount();
			return result;
		}

		public DbConnection GetDbConnection()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			DbConnection result;
			if (flag)
			{
				result = inner.GetDbConnection();
			}
			else
			{
				result = Connection;
			}
			return result;
		}

		public DataProviderBase GetDriver()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			DataProviderBase result;
			if (flag)
			{
				result = inner.GetDriver();
			}
			else
			{
				result = driver;
			}
			return result;
		}

		/// <summary>
		/// Tests DDL bits against the option keywords with StringUtil.Qg: 1 CREATE, 2 ALTER, 4
		/// DROP. Bits are cleared lowest first, and the loop stops at the first failed test; any
		/// other set bit makes the result false. Null Keys, 0, or a negative argument give true.
		/// For 5 the loop tests CREATE and then DROP; ValidateTransferMode passes 5, 6 and 7.
		/// </summary>
		public bool HasDdlCapability(int capabilities)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			bool result;
			if (flag)
			{
				result = inner.HasDdlCapability(capabilities);
			}
			else
			{
				QueryOptions options = GetConnectionOptions();
				flag = (options.Keys == null);
				if (flag)
				{
					result = true;
				}
				else
				{
					bool flag2 = true;
					while (flag2 && capabilities > 0)
					{
						flag = ((capabilities & 1) > 0);
						if (flag)
						{
							flag2 = (StringUtil.Qg(options.Keys, "CREATE") > -1);
							int num = 1;
							capabilities &= ~num;
						}
						else
						{
							flag = ((capabilities & 2) > 0);
							if (flag)
							{
								flag2 = (StringUtil.Qg(options.Keys, "ALTER") > -1);
								int num = 2;
								capabilities &= ~num;
							}
							else
							{
								flag = ((capabilities & 4) > 0);
								if (flag)
								{
									flag2 = (StringUtil.Qg(options.Keys, "DROP") > -1);
									int num = 4;
									capabilities &= ~num;
								}
								else
								{
									flag2 = false;
								}
							}
						}
					}
					result = flag2;
				}
			}
			return result;
		}

		/// <summary>
		/// Same scheme for DML bits: 1 INSERT, 2 UPDATE, 4 DELETE, 8 UPSERT, 16 MERGE. With the
		/// default options, bit 8 looks for UPSERT, which the default list does not contain.
		/// </summary>
		public bool HasDmlCapability(int capabilities)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			bool result;
			if (flag)
			{
				result = inner.HasDmlCapability(capabilities);
			}
			else
			{
				QueryOptions options = GetConnectionOptions();
				flag = (options.Keys == null);
				if (flag)
				{
					result = true;
				}
				else
				{
					bool flag2 = true;
					while (flag2 && capabilities > 0)
					{
						flag = ((capabilities & 1) > 0);
						if (flag)
						{
							flag2 = (StringUtil.Qg(options.Keys, "INSERT") > -1);
							int num = 1;
							capabilities &= ~num;
						}
						else
						{
							flag = ((capabilities & 2) > 0);
							if (flag)
							{
								flag2 = (StringUtil.Qg(options.Keys, "UPDATE") > -1);
								int num = 2;
								capabilities &= ~num;
							}
							else
							{
								flag = ((capabilities & 4) > 0);
								if (flag)
								{
									flag2 = (StringUtil.Qg(options.Keys, "DELETE") > -1);
									int num = 4;
									capabilities &= ~num;
								}
								else
								{
									flag = ((capabilities & 8) > 0);
									if (flag)
									{
										flag2 = (StringUtil.Qg(options.Keys, "UPSERT") > -1);
										int num = 8;
										capabilities &= ~num;
									}
									else
									{
										flag = ((capabilities & 16) > 0);
										if (flag)
										{
											flag2 = (StringUtil.Qg(options.Keys, "MERGE") > -1);
											int num = 16;
											capabilities &= ~num;
										}
										else
										{
											flag2 = false;
										}
									}
								}
							}
						}
					}
					result = flag2;
				}
			}
			return result;
		}

		/// <summary>
		/// Applies TruncateName when maxStringLength is positive and exceeded, keeping the alias
		/// only when HasDifferentAlias holds. The name being shortened is GetColumnName, which this
		/// class uses as the table name of a QueryField.
		/// </summary>
		public virtual QueryField ShortenTableName(QueryField table, bool temporary)
		{
			string text = table.GetColumnName();
			bool flag = maxStringLength > 0 && text.Length > maxStringLength;
			QueryField result;
			if (flag)
			{
				text = TruncateName(text, maxStringLength);
				flag = table.HasDifferentAlias();
				if (flag)
				{
					result = new QueryField(table.GetSchemaName(), table.GetTableName(), text, table.GetAlias(), table.GetTableRef(), table.GetParentField(), table.GetNestedQuery(), table.GetGroupSpec(), table.GetAggregateSpec(), table.GetSortSpec());
				}
				else
				{
					result = new QueryField(table.GetSchemaName(), table.GetTableName(), text, null, table.GetTableRef(), table.GetParentField(), table.GetNestedQuery(), table.GetGroupSpec(), table.GetAggregateSpec(), table.GetSortSpec());
				}
			}
			else
			{
				result = table;
			}
			return result;
		}

		/// <summary>
		/// Merge and upsert are provider features, so the base throws a DataException unless it
		/// forwards. The merge helpers below all end in ExecuteMerge or an update statement.
		/// </summary>
		public virtual void ExecuteMerge(QueryField source, QueryField target, AlterOptions options)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.ExecuteMerge(source, target, options);
			}
			else
			{
				throw new DataException(ErrorMessages.Format("The merge operation is not supported in {0} data base.", new object[]
				{
					GetProviderName()
				}));
			}
		}

		public virtual void ExecuteUpsert(QueryField source, QueryField target, AlterOptions options)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.ExecuteUpsert(source, target, options);
			}
			else
			{
				throw new DataException(ErrorMessages.Format("The merge operation is not supported in {0} data base.", new object[]
				{
					GetProviderName()
				}));
			}
		}

		/// <summary>
		/// Builds DROP TABLE, with IF EXISTS when asked, parses it with the driver's dialect
		/// options and runs it through ExecuteAndRelease. Any failure is wrapped together with the
		/// table name. This needs the driver created at open.
		/// </summary>
		public virtual void DropTable(QueryField table, bool ifExists)
		{
			string commandText = "DROP TABLE " + (ifExists ? "IF EXISTS " : "") + table.GetQualifiedName();
			DropStatement statement = new DropStatement(new TokenReader(commandText), driver.GetSqlDialectOptions());
			SessionContext session = new SessionContext(new SqlText(statement), 1);
			try
			{
				ExecuteAndRelease(session, null, 0);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to drop table '" + table.GetQualifiedName() + "', error: " + StringUtil.vb(ex), ex);
			}
		}

		public virtual string GetTempKeyword(bool temporary)
		{
			string result = "TEMPORARY";
			return result;
		}

		/// <summary>
		/// Creates a table from a SELECT. The pieces read "CREATE ", the keyword from
		/// GetTempKeyword when temporary (empty otherwise), " TABLE ", the qualified name, " AS (",
		/// the select text and ")".
		/// </summary>
		public virtual void CreateTempTable(QueryField table, string selectSql, string keyColumns, bool temporary)
		{
			string text = table.GetQualifiedName();
			string text2 = temporary ? GetTempKeyword(true) : "";
			string text3 = string.Concat(new string[]
			{
				"CREATE ",
				text2,
				" TABLE ",
				text,
				" AS (",
				selectSql,
				")"
			});
			try
			{
				ExecuteAndRelease(new SessionContext(new SqlText(text3, null, CommandKind.SQL), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to create the temp table, table: '" + text + "', error: " + StringUtil.vb(ex), ex);
			}
		}

		/// <summary>
		/// Builds an UPDATE that sets the flag column on target rows whose keys match a derived
		/// table DR. With keys id and code on table T, the pieces given to the builder read: UPDATE
		/// T SET flag = &lt;true&gt; FROM (source) DR WHERE T.id = DR.id AND T.code = DR.code. The
		/// flag value is what ConvertValue returns for true under code 3, which is the bool itself
		/// in the base.
		/// </summary>
		public virtual string BuildDeleteStatement(QueryField table, string flagColumn, string sourceSql, TypedList<string> keyColumns)
		{
			string text = table.GetQualifiedName();
			TextBuilder builder = new TextBuilder().NV("UPDATE ").NV(text).NV(" SET ").NV(flagColumn).NV(" = ").NV(ConvertValue(true, 3, 0)).NV(" FROM (").NV(sourceSql).NV(") DR WHERE ");
			for (int i = 0; i < keyColumns.CountItems(); i++)
			{
				string text2 = keyColumns.GetAt(i);
				bool flag = i > 0;
				if (flag)
				{
					builder = builder.NV(" AND ");
				}
				builder.NV(text).NV(".").NV(text2).NV(" = DR.").NV(text2);
			}
			return builder.ToString();
		}

		/// <summary>
		/// The base never materializes the delete source, so callers embed the SELECT text directly
		/// as the derived table.
		/// </summary>
		public virtual QueryField FindTargetTable(QueryField table, string sourceSql, TypedList<string> keyColumns)
		{
			QueryField result = null;
			return result;
		}

		/// <summary>
		/// Names temp tables after the hash of "catalog_schema_table"; a negative hash is negated,
		/// so -123 gives "123".
		/// </summary>
		public string GetTempTableHash(string catalog, string schema, string table)
		{
			int num = (catalog + "_" + schema + "_" + table).GetHashCode();
			string result = string.Concat((num > 0) ? num : (-num));
			return result;
		}

		/// <summary>
		/// Copies the newest row per key from the source into a temp table and merges it into the
		/// target. Keys come from options.H's searchable columns when parserOptions.Sealed holds,
		/// else from the target's hidden columns. The newest row is the MAX of the version column
		/// in each key group, joined back to the source on that version value alone, so each
		/// version value must identify one source row. The temp table is dropped before creation
		/// and again after the merge, even on failure.
		/// </summary>
		public virtual void MergeUpdateRows(QueryField source, ColumnMetadata[] columns, string versionColumn, QueryField target, AlterOptions options)
		{
			TextBuilder keyList = new TextBuilder();
			bool flag = parserOptions.Sealed && options.H != null;
			int i;
			if (flag)
			{
				ColumnCollection2 keyColumns = options.H;
				int keyCount = keyColumns.B();
				for (i = 0; i < keyCount; i++)
				{
					bool flag2 = keyColumns.IsSearchable(i);
					if (flag2)
					{
						bool flag3 = keyList.k() > 0;
						if (flag3)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(keyColumns.GetColumnName(i)));
					}
				}
			}
			else
			{
				// A QueryField's GetSchemaName, GetTableName and GetColumnName are passed as
				// catalog, schema and table; this mapping holds throughout the class.
				ColumnMetadata[] targetColumns = GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
				for (i = 0; i < targetColumns.Length; i++)
				{
					ColumnMetadata column = targetColumns[i];
					// Hidden columns serve as the key here; only columns where IsHidden holds are
					// added to the list.
					bool flag2 = !column.IsHidden();
					if (!flag2)
					{
						bool flag4 = keyList.k() > 0;
						if (flag4)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(column.GetDisplayName()));
					}
				}
			}
			string text = GetTableQualifiedName(source);
			string text2 = QuoteIdentifier(versionColumn);
			// With version column ver, source S and key id, the pieces read SELECT MAX(ver) ver
			// FROM S GROUP BY id, with identifiers passed through QuoteIdentifier.
			TextBuilder latestRows = new TextBuilder().NV("SELECT MAX(").NV(text2).NV(") ").NV(text2).NV(" FROM ").NV(text).NV(" GROUP BY ").NV(keyList.ToString());
			TextBuilder selectRows = new TextBuilder();
			selectRows.NV("SELECT ");
			for (i = 0; i < columns.Length; i++)
			{
				// The version column is left out of the copied columns.
				bool flag5 = !columns[i].GetDisplayName().Equals(versionColumn);
				if (flag5)
				{
					bool flag6 = i > 0;
					if (flag6)
					{
						selectRows.NV(", ");
					}
					selectRows.NV("B.").NV(QuoteIdentifier(columns[i].GetDisplayName()));
				}
			}
			selectRows.NV(" FROM (").NV(latestRows).NV(") A INNER JOIN ").NV(text).NV(" B ON A.").NV(text2).NV(" = B.").NV(text2);
			// This name is not passed through ShortenTableName, unlike the temp names in
			// MergeInsertUpdateRows and MergeInsertUpdateRowsBySync.
			string tempName = "t_temp_all_rows_" + GetTempTableHash(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
			QueryField tempTable = new QueryField(target.GetSchemaName(), target.GetTableName(), tempName);
			DropTable(tempTable, true);
			CreateTempTable(tempTable, selectRows.ToString(), keyList.ToString(), true);
			try
			{
				ExecuteMerge(tempTable, target, options);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to merge table rows, error: " + StringUtil.vb(ex), ex);
			}
			finally
			{
				try
				{
					DropTable(tempTable, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Same steps as MergeUpdateRows, except that only source rows whose deleted-flag column
		/// equals the false value are grouped, and the temp name goes through ShortenTableName.
		/// </summary>
		public virtual void MergeInsertUpdateRows(QueryField source, ColumnMetadata[] columns, string versionColumn, QueryField target, AlterOptions options)
		{
			TextBuilder keyList = new TextBuilder();
			bool flag = parserOptions.Sealed && options.H != null;
			int i;
			if (flag)
			{
				ColumnCollection2 keyColumns = options.H;
				int keyCount = keyColumns.B();
				for (i = 0; i < keyCount; i++)
				{
					bool flag2 = keyColumns.IsSearchable(i);
					if (flag2)
					{
						bool flag3 = keyList.k() > 0;
						if (flag3)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(keyColumns.GetColumnName(i)));
					}
				}
			}
			else
			{
				ColumnMetadata[] targetColumns = GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
				for (i = 0; i < targetColumns.Length; i++)
				{
					ColumnMetadata column = targetColumns[i];
					bool flag2 = !column.IsHidden();
					if (!flag2)
					{
						bool flag4 = keyList.k() > 0;
						if (flag4)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(column.GetDisplayName()));
					}
				}
			}
			string text = GetTableQualifiedName(source);
			string text2 = QuoteIdentifier(versionColumn);
			// In the base, ConvertValue(false, 3, 0) returns the bool unchanged, so its ToString
			// text is "False".
			TextBuilder latestRows = new TextBuilder().NV("SELECT MAX(").NV(text2).NV(") ").NV(text2).NV(" FROM ").NV(text).NV(" S WHERE S.").NV(QuoteIdentifier("_cdatasync_deleted")).NV(" = ").NV(ConvertValue(false, 3, 0).ToString()).NV(" GROUP BY ").NV(keyList.ToString());
			TextBuilder selectRows = new TextBuilder();
			selectRows.NV("SELECT ");
			for (i = 0; i < columns.Length; i++)
			{
				bool flag5 = !columns[i].GetDisplayName().Equals(versionColumn);
				if (flag5)
				{
					bool flag6 = i > 0;
					if (flag6)
					{
						selectRows.NV(", ");
					}
					selectRows.NV("B.").NV(QuoteIdentifier(columns[i].GetDisplayName()));
				}
			}
			selectRows.NV(" FROM (").NV(latestRows).NV(") A INNER JOIN ").NV(text).NV(" B ON A.").NV(text2).NV(" = B.").NV(text2);
			string tempName = "t_temp_insert_update_" + GetTempTableHash(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
			QueryField tempTable = new QueryField(target.GetSchemaName(), target.GetTableName(), tempName);
			tempTable = ShortenTableName(tempTable, true);
			DropTable(tempTable, true);
			CreateTempTable(tempTable, selectRows.ToString(), keyList.ToString(), true);
			try
			{
				ExecuteMerge(tempTable, target, options);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil.vb(ex), ex);
			}
			finally
			{
				try
				{
					DropTable(tempTable, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Marks target rows as deleted instead of deleting them. The newest row per key is found
		/// as in MergeUpdateRows and kept only when its deleted flag equals the true value.
		/// BuildDeleteStatement then sets the target's flag column for matching keys. The SELECT is
		/// embedded directly unless FindTargetTable materializes it, in which case that table is
		/// dropped afterwards.
		/// </summary>
		public virtual void MergeDeleteRows(QueryField source, ColumnMetadata[] columns, string versionColumn, QueryField target, AlterOptions options)
		{
			TextBuilder keyList = new TextBuilder();
			TypedList<string> keyNames = new TypedList<string>();
			bool flag = parserOptions.Sealed && options.H != null;
			int i;
			if (flag)
			{
				ColumnCollection2 keyColumns = options.H;
				int keyCount = keyColumns.B();
				for (i = 0; i < keyCount; i++)
				{
					bool flag2 = keyColumns.IsSearchable(i);
					if (flag2)
					{
						bool flag3 = keyList.k() > 0;
						if (flag3)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(keyColumns.GetColumnName(i)));
						keyNames.Add(QuoteIdentifier(keyColumns.GetColumnName(i)));
					}
				}
			}
			else
			{
				ColumnMetadata[] targetColumns = GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
				for (i = 0; i < targetColumns.Length; i++)
				{
					ColumnMetadata column = targetColumns[i];
					bool flag2 = !column.IsHidden();
					if (!flag2)
					{
						bool flag4 = keyList.k() > 0;
						if (flag4)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(column.GetDisplayName()));
						keyNames.Add(QuoteIdentifier(column.GetDisplayName()));
					}
				}
			}
			string text = GetTableQualifiedName(source);
			string text2 = QuoteIdentifier(versionColumn);
			TextBuilder latestRows = new TextBuilder().NV("SELECT MAX(").NV(text2).NV(") ").NV(text2).NV(" FROM ").NV(text).NV(" GROUP BY ").NV(keyList.ToString());
			TextBuilder selectRows = new TextBuilder();
			selectRows.NV("SELECT ");
			// Unlike the other helpers, every column, including the version column, is selected
			// here.
			for (i = 0; i < columns.Length; i++)
			{
				bool flag4 = i > 0;
				if (flag4)
				{
					selectRows.NV(", ");
				}
				selectRows.NV("B.").NV(QuoteIdentifier(columns[i].GetDisplayName()));
			}
			string text3 = QuoteIdentifier("_cdatasync_deleted");
			selectRows.NV(" FROM (").NV(latestRows).NV(") A INNER JOIN ").NV(text).NV(" B ON A.").NV(text2).NV(" = B.").NV(text2).NV(" AND B.").NV(text3).NV(" = ").NV(ConvertValue(true, 3, 0).ToString());
			QueryField targetTable = FindTargetTable(target, selectRows.ToString(), keyNames);
			flag = (targetTable != null);
			if (flag)
			{
				targetTable = ShortenTableName(targetTable, true);
			}
			string text4 = (targetTable != null) ? GetTableQualifiedName(targetTable) : selectRows.ToString();
			string commandText = BuildDeleteStatement(target, text3, text4, keyNames);
			try
			{
				ExecuteAndRelease(new SessionContext(new SqlText(commandText, null, CommandKind.SQL), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.vb(ex), ex);
			}
			finally
			{
				try
				{
					flag = (targetTable != null);
					if (flag)
					{
						DropTable(targetTable, true);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Model-built variant. A QueryBlock with a ColumnProjection over the source and a having
		/// condition of the deleted flag equal to the false value is printed by FormulaPrinter in
		/// the driver's dialect. The result is stored in a temp table and merged into the target;
		/// there is no newest-per-key step.
		/// </summary>
		public virtual void MergeInsertUpdateRowsBySync(QueryField source, QueryField target, AlterOptions options)
		{
			QueryBlock block = new QueryBlock(driver.GetSqlDialectOptions());
			ColumnList<ColumnBase> fields = new ColumnList<ColumnBase>();
			fields.Add(new ColumnProjection());
			block.SetTableSources(fields);
			block.SetPrimaryField(source);
			block.SetHavingCondition(new LeafExpression(new ResultColumn("_cdatasync_deleted"), AtomKind.Equal, new ColumnRef(ValueKind.Boolean, StringUtil.cm(ConvertValue(false, 3, 0)))));
			FormulaPrinter printer = FormulaPrinter.M(driver.GetSqlDialectOptions());
			printer.g(block);
			string commandText = printer.p();
			TextBuilder keyList = new TextBuilder();
			bool flag = parserOptions.Sealed && options.H != null;
			int i;
			if (flag)
			{
				ColumnCollection2 keyColumns = options.H;
				int keyCount = keyColumns.B();
				for (i = 0; i < keyCount; i++)
				{
					bool flag2 = keyColumns.IsSearchable(i);
					if (flag2)
					{
						bool flag3 = keyList.k() > 0;
						if (flag3)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(keyColumns.GetColumnName(i)));
					}
				}
			}
			else
			{
				ColumnMetadata[] targetColumns = GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
				for (i = 0; i < targetColumns.Length; i++)
				{
					ColumnMetadata column = targetColumns[i];
					bool flag2 = !column.IsHidden();
					if (!flag2)
					{
						bool flag4 = keyList.k() > 0;
						if (flag4)
						{
							keyList.NV(", ");
						}
						keyList.NV(QuoteIdentifier(column.GetDisplayName()));
					}
				}
			}
			string tempName = "t_temp_insert_update_" + GetTempTableHash(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
			QueryField tempTable = new QueryField(target.GetSchemaName(), target.GetTableName(), tempName);
			tempTable = ShortenTableName(tempTable, true);
			DropTable(tempTable, true);
			CreateTempTable(tempTable, commandText, keyList.ToString(), true);
			try
			{
				ExecuteMerge(tempTable, target, options);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil.vb(ex), ex);
			}
			finally
			{
				try
				{
					DropTable(tempTable, true);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Model-built variant of MergeDeleteRows. The key columns are selected from the source
		/// with a having condition of the deleted flag equal to the true value, and
		/// BuildDeleteStatement sets the flag column on matching target rows. The target's columns
		/// are read first even when options.H supplies the keys.
		/// </summary>
		public virtual void MergeDeleteRowsBySync(QueryField source, QueryField target, AlterOptions options)
		{
			ColumnMetadata[] array = GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
			ColumnList<ColumnBase> fields = new ColumnList<ColumnBase>();
			TypedList<string> keyNames = new TypedList<string>();
			bool flag = parserOptions.Sealed && options.H != null;
			int i;
			if (flag)
			{
				ColumnCollection2 keyColumns = options.H;
				int keyCount = keyColumns.B();
				for (i = 0; i < keyCount; i++)
				{
					bool flag2 = keyColumns.IsSearchable(i);
					if (flag2)
					{
						fields.Add(new ResultColumn(keyColumns.GetColumnName(i)));
						keyNames.Add(QuoteIdentifier(keyColumns.GetColumnName(i)));
					}
				}
			}
			else
			{
				ColumnMetadata[] array2 = array;
				for (i = 0; i < array2.Length; i++)
				{
					ColumnMetadata column = array2[i];
					bool flag2 = column.IsHidden();
					if (flag2)
					{
						fields.Add(new ResultColumn(column.GetDisplayName()));
						keyNames.Add(QuoteIdentifier(column.GetDisplayName()));
					}
				}
			}
			QueryBlock block = new QueryBlock(driver.GetSqlDialectOptions());
			block.SetTableSources(fields);
			block.SetPrimaryField(source);
			block.SetHavingCondition(new LeafExpression(new ResultColumn("_cdatasync_deleted"), AtomKind.Equal, new ColumnRef(ValueKind.Boolean, StringUtil.cm(ConvertValue(true, 3, 0)))));
			FormulaPrinter printer = FormulaPrinter.M(driver.GetSqlDialectOptions());
			printer.g(block);
			string commandText = printer.p();
			QueryField targetTable = FindTargetTable(target, commandText, keyNames);
			flag = (targetTable != null);
			if (flag)
			{
				targetTable = ShortenTableName(targetTable, true);
			}
			string text = (targetTable != null) ? GetTableQualifiedName(targetTable) : commandText;
			string commandText2 = BuildDeleteStatement(target, "_cdatasync_deleted", text, keyNames);
			try
			{
				ExecuteAndRelease(new SessionContext(new SqlText(commandText2, null, CommandKind.SQL), 1), null, 0);
			}
			catch (Exception ex)
			{
				throw new SinkException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.vb(ex), ex);
			}
			finally
			{
				try
				{
					flag = (targetTable != null);
					if (flag)
					{
						DropTable(targetTable, true);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Creating a temp table from a source, preparing upsert commands and setting their
		/// parameters are provider features; the base versions here throw a DataException unless
		/// they forward.
		/// </summary>
		public virtual QueryField CreateTempTableFrom(QueryField source, QueryField target, bool temporary, AlterOptions options)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			QueryField result;
			if (flag)
			{
				result = inner.CreateTempTableFrom(source, target, temporary, options);
			}
			else
			{
				throw new DataException(ErrorMessages.Format("The create temp table operation is not supported in {0} data base.", new object[]
				{
					GetProviderName()
				}));
			}
			return result;
		}

		public virtual DbCommand PrepareUpsertCommand(QueryField table, ColumnMetadata[] columns, int[] mapping, out DataTable parameterTable)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			DbCommand result;
			if (flag)
			{
				result = inner.PrepareUpsertCommand(table, columns, mapping, out parameterTable);
			}
			else
			{
				throw new DataException(ErrorMessages.Format("'{0}' operation is not supported in '{1}' database.", new object[]
				{
					"Prepare Upsert Statement",
					GetProviderName()
				}));
			}
			return result;
		}

		public virtual void SetUpsertParameters(DataTable parameterTable, object[] values)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.SetUpsertParameters(parameterTable, values);
			}
			else
			{
				throw new DataException(ErrorMessages.Format("'{0}' operation is not supported in '{1}' database.", new object[]
				{
					"Set Upsert Statement Parameters",
					GetProviderName()
				}));
			}
		}

		/// <summary>
		/// Renders a parsed query node to provider SQL. The DDL formatter rewrites it, and then the
		/// template from identifierCase.M(), with d and p set true, drives FormulaPrinter.
		/// driver.RenderCommand produces the final text. This requires an opened instance, since
		/// identifierCase and driver are set by OpenConnection.
		/// </summary>
		public virtual string GetQueryString(IQueryNode node)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			string result;
			if (flag)
			{
				result = inner.GetQueryString(node);
			}
			else
			{
				SqlText sqlText = new SqlText(node);
				flag = (queryFormatter != null);
				if (flag)
				{
					queryFormatter.ProcessQuery(sqlText);
				}
				FormulaPrinter printer = FormulaPrinter.C();
				ReplacementTemplate template = identifierCase.M();
				template.d(true);
				template.p(true);
				printer.MM(template);
				printer.g(sqlText.B());
				string text = printer.p();
				result = driver.RenderCommand(SqlText.S(text, printer.J()));
			}
			return result;
		}

		/// <summary>
		/// Hook with no base behavior.
		/// </summary>
		public virtual void ResetTableState(QueryField table)
		{
		}

		/// <summary>
		/// Prefixes the message with the user connection id and the provider name; LogFormatted
		/// below does the same with format arguments.
		/// </summary>
		public void LogInfo(string message, int level)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.LogInfo(message, level);
			}
			else
			{
				WriteLog(level, "[" + GetUserConnectionId() + "|Q-Id]\t", "[RealDB:" + GetProviderName() + "] " + message, null);
			}
		}

		public void LogFormatted(int level, string format, string[] args)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.LogFormatted(level, format, args);
			}
			else
			{
				WriteLog(level, "[" + GetUserConnectionId() + "|Q-Id]\t", "[RealDB:" + GetProviderName() + "] " + format, args);
			}
		}

		/// <summary>
		/// All logging in this class ends here. Without settings or a logger the message is
		/// dropped.
		/// </summary>
		public void WriteLog(int level, string prefix, string format, string[] args)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.WriteLog(level, prefix, format, args);
			}
			else
			{
				flag = (connectionInfo != null && connectionInfo.GetLogger() != null);
				if (flag)
				{
					connectionInfo.GetLogger().LogList(level, prefix, format, args);
				}
			}
		}

		/// <summary>
		/// Table locking and unlocking are provider features; the base throws unless it forwards.
		/// </summary>
		public virtual void LockTables(TypedList<QueryField> tables, int mode)
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.LockTables(tables, mode);
			}
			else
			{
				throw new DataException("Locking tables is not supported.");
			}
		}

		public virtual void UnlockTables()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			if (flag)
			{
				inner.UnlockTables();
			}
			else
			{
				throw new DataException("Unlocking tables is not supported.");
			}
		}

		/// <summary>
		/// Empty in the base, so columns read through GetColumns are not flagged as keys until a
		/// provider overrides this.
		/// </summary>
		internal virtual TypedList<string> GetKeyColumnSet(string catalog, string schema, string table)
		{
			TypedList<string> result = new TypedList<string>();
			return result;
		}

		/// <summary>
		/// Runs a reader query on the current connection and transaction. It sets BindByName where
		/// the provider has it and binds parameters through AddQueryParam from position 1. The
		/// caller must dispose the returned wrapper; the command itself is not disposed here.
		/// </summary>
		protected internal DataReaderWrapper ExecuteSimpleQuery(string sql, DataValueCollection parameters)
		{
			DbCommand dbCommand = Connection.CreateCommand();
			dbCommand.CommandText = sql;
			bool flag = transaction != null;
			if (flag)
			{
				dbCommand.Transaction = transaction;
			}
			PropertyInfo property = dbCommand.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
			flag = (property != null);
			if (flag)
			{
				property.SetValue(dbCommand, true, new object[0]);
			}
			SetCommandTimeout(dbCommand, commandTimeout);
			flag = (parameters != null && parameters.C() > 0);
			if (flag)
			{
				for (int i = 0; i < parameters.C(); i++)
				{
					AddQueryParam(dbCommand, parameters.t(i), i + 1);
				}
			}
			LogInfo("Invoking executeSimpleQuery. SQL: " + sql, InfoLogLevel);
			DbDataReader reader = dbCommand.ExecuteReader();
			return new DataReaderWrapper(reader);
		}

		/// <summary>
		/// Uses the Tables schema collection with restrictions of catalog, schema, any name, and
		/// table type "BASE TABLE" or "VIEW".
		/// </summary>
		protected internal virtual CacheKey[] GetTablesByType(string catalog, string schema, bool isTable)
		{
			string text = "BASE TABLE";
			bool flag = !isTable;
			if (flag)
			{
				text = "VIEW";
			}
			DataReaderWrapper reader = new DataReaderWrapper(Connection.GetSchema("Tables", new string[]
			{
				catalog,
				schema,
				null,
				text
			}));
			return ReadTables(reader, catalog, schema, isTable);
		}

		/// <summary>
		/// Returns a new array holding all of first followed by all of second; neither input may be
		/// null.
		/// </summary>
		protected internal CacheKey[] ConcatTables(CacheKey[] first, CacheKey[] second)
		{
			CacheKey[] array = new CacheKey[first.Length + second.Length];
			for (int i = 0; i < first.Length; i++)
			{
				array[i] = first[i];
			}
			for (int i = 0; i < second.Length; i++)
			{
				array[first.Length + i] = second[i];
			}
			return array;
		}

		/// <summary>
		/// Type code 17 is read as a string and parsed by TimeValue.Parse; every other code returns
		/// the provider's value unchanged.
		/// </summary>
		protected internal virtual object ReadValue(IDataReader reader, int ordinal, int typeCode)
		{
			object result;
			bool flag = typeCode == 17;
			if (flag)
			{
				result = TimeValue.Parse(reader.GetString(ordinal));
			}
			else
			{
				result = reader.GetValue(ordinal);
			}
			return result;
		}

		/// <summary>
		/// Starts from the driver's quote options and applies the storeslowercaseidentifiers and
		/// storesuppercaseidentifiers settings, so the driver must exist first.
		/// BulkBatch.Initialize also calls it for each new batch.
		/// </summary>
		protected internal virtual ReplacementTemplate CreateIdentifierCase()
		{
			ReplacementTemplate template = driver.GetQuoteOptions();
			template.i(StringUtil.QX(GetConnectionSetting("storeslowercaseidentifiers"), false));
			template.B(StringUtil.QX(GetConnectionSetting("storesuppercaseidentifiers"), false));
			return template;
		}

		/// <summary>
		/// Builds column descriptors from a reader's schema table, one per field, in schema-row
		/// order. Optional schema columns are read only when the table has them, and null or DBNull
		/// cells fall back to defaults through the To...OrDefault helpers.
		/// </summary>
		protected internal virtual TypedList<ExtendedDescriptor> GetSchemaColumns(IDataReader reader, IQueryNode node)
		{
			TypedList<ExtendedDescriptor> list = new TypedList<ExtendedDescriptor>();
			DataTable schemaTable = reader.GetSchemaTable();
			bool flag = (schemaTable == null);
			TypedList<ExtendedDescriptor> result;
			if (flag)
			{
				result = list;
			}
			else
			{
				int fieldCount = reader.FieldCount;
				bool flag2 = schemaTable.Columns.Contains("DataTypeName");
				for (int i = 0; i < fieldCount; i++)
				{
					DataRow dataRow = schemaTable.Rows[i];
					string text = null;
					try
					{
						// Read inside a try because the DataRow indexer throws when the schema
						// table has no such column.
						text = (dataRow["BaseCatalogName"] as string);
					}
					catch (Exception)
					{
					}
					string text2 = dataRow["BaseSchemaName"] as string;
					string text3 = null;
					string text4 = null;
					// The query node's own table for this field is preferred when its column list
					// passes the C() comparison with the reader's field count. Otherwise
					// BaseTableName, then TableName, is used, and the alias is set to that table
					// name.
					flag = (node != null && node.bF() != null && node.bF().C() == fieldCount);
					if (flag)
					{
						QueryField field = GetTableAt(node, i);
						flag = (field != null);
						if (flag)
						{
							text3 = field.GetColumnName();
							text4 = field.GetAlias();
						}
					}
					flag = (text3 == null);
					if (flag)
					{
						try
						{
							text3 = (dataRow["BaseTableName"] as string);
						}
						catch
						{
							try
							{
								text3 = (dataRow["TableName"] as string);
							}
							catch
							{
							}
						}
						text4 = text3;
					}
					string text5 = dataRow["ColumnName"] as string;
					bool flag3 = false;
					flag3 = ((schemaTable.Columns.IndexOf("IsKey") > -1) ? ToBoolOrDefault(dataRow["IsKey"], false) : false);
					// Without a DataType, DataTypeName decides when present, else the code stays
					// 16. A CLR type goes through GetTypeCodeOfType, and a result of 6 is refined
					// from DataTypeName so the provider's type name can pick the code.
					int typeCode = 16;
					flag = System.DBNull.Value.Equals(dataRow["DataType"]);
					if (flag)
					{
						flag = (flag2 && !System.DBNull.Value.Equals(dataRow["DataTypeName"]));
						if (flag)
						{
							typeCode = GetTypeCode((string)dataRow["DataTypeName"]);
						}
						else
						{
							typeCode = 16;
						}
					}
					else
					{
						Type dataType = (Type)dataRow["DataType"];
						typeCode = GetTypeCodeOfType(dataType);
						flag = (typeCode == 6 && flag2 && !System.DBNull.Value.Equals(dataRow["DataTypeName"]));
						if (flag)
						{
							typeCode = GetTypeCode((string)dataRow["DataTypeName"]);
						}
					}
					string text6 = SchemaHelper.GetTypeName(typeCode);
					// Code 9 is reported under the name "UUID" whatever SchemaHelper.GetTypeName
					// returns for it.
					flag = (typeCode == 9);
					if (flag)
					{
						text6 = "UUID";
					}
					TypedList<string> extra = new TypedList<string>();
					extra.Add("SystemDataType");
					extra.Add(text6);
					// Nullability defaults to the opposite of the key flag when there is no
					// IsNullable column or the cell is null.
					list.Add(new ExtendedDescriptor((schemaTable.Columns.IndexOf("Ordinal") > -1) ? ToIntOrDefault(dataRow["Ordinal"], i) : i, text, text2, text3, text4, text5, text5, typeCode, 0, (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? ToIntOrDefault(dataRow["ColumnSize"], 0) : 0, (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? ToIntOrDefault(dataRow["NumericPrecision"], 0) : 0, (schemaTable.Columns.IndexOf("NumericScale") > -1) ? ToIntOrDefault(dataRow["NumericScale"], 0) : 0, false, false, false, (schemaTable.Columns.IndexOf("IsNullable") > -1) ? ToBoolOrDefault(dataRow["IsNullable"], !flag3) : (!flag3), (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? ToBoolOrDefault(dataRow["IsReadOnly"], false) : false, flag3, (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? ToBoolOrDefault(dataRow["IsAutoIncrement"], false) : false, null, null, extra));
				}
				result = list;
			}
			return result;
		}

		/// <summary>
		/// Hook for providers that change parameter names; AddParameter passes every name through
		/// it.
		/// </summary>
		protected internal virtual string GetParameterName(string name)
		{
			return name;
		}

		/// <summary>
		/// Reads a binary column in 4096-byte chunks until GetBytes returns 0, advancing the offset
		/// by each amount read. A 10000-byte value takes reads of 4096, 4096 and 1808 bytes, then a
		/// final read of 0. DBNull gives null.
		/// </summary>
		protected internal byte[] ReadBytes(IDataReader reader, int ordinal)
		{
			bool flag = reader.IsDBNull(ordinal);
			byte[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				MemoryStream memoryStream = new MemoryStream();
				byte[] array = new byte[4096];
				long offset = 0L;
				long read = 0L;
				read = reader.GetBytes(ordinal, offset, array, 0, 4096);
				while (read > 0L)
				{
					memoryStream.Write(array, 0, (int)read);
					offset += read;
					read = reader.GetBytes(ordinal, offset, array, 0, 4096);
				}
				result = memoryStream.ToArray();
			}
			return result;
		}

		/// <summary>
		/// Handler for the adapter's RowUpdated event, attached by reflection in CreateDataAdapter.
		/// It adds each RecordsAffected to the running total and, whenever the event reports an
		/// error, extends updateErrors with its message. ExecuteBatch and GetBatchRowError report
		/// that text.
		/// </summary>
		[RowUpdatedAttribute]
		protected internal void OnRowUpdated(object sender, RowUpdatedEventArgs args)
		{
			affectedRowCount += args.RecordsAffected;
			bool flag = args.Errors != null;
			if (flag)
			{
				flag = (updateErrors == null);
				if (flag)
				{
					updateErrors = new TextBuilder();
				}
				updateErrors.NV(StringUtil.mw("Updating Row is failed. ERROR: {0}, AffectedCount: {1}", new string[]
				{
					args.Errors.Message,
					affectedRowCount.ToString()
				}));
			}
		}

		/// <summary>
		/// Builds the SQL text for a session. A parsed statement is used as the only piece;
		/// otherwise SqlText.R divides the raw text into pieces. Procedure calls have their name
		/// parsed and qualified by GetTableQualifiedName. Other pieces are rendered through
		/// GetQueryString only when d() is null and a node exists, else sent raw. ";" is given to
		/// the builder between pieces.
		/// </summary>
		protected internal string ResolveSqlText(SessionContext session)
		{
			TextBuilder builder = new TextBuilder();
			SqlText sql = session.GetSession();
			SqlText[] statements;
			bool flag = sql.B() != null;
			if (flag)
			{
				statements = new SqlText[]
				{
					sql
				};
			}
			else
			{
				statements = SqlText.R(sql.g());
			}
			LogInfo("Invoking resolveSQLText. SQL: " + sql.g(), InfoLogLevel);
			for (int i = 0; i < statements.Length; i++)
			{
				string text = null;
				flag = (session.GetId() == 4);
				if (flag)
				{
					text = statements[i].g();
					QueryField field = ColumnRefHelper.q(new TokenReader(text));
					text = GetTableQualifiedName(new QueryField(field.GetSchemaName(), field.GetTableName(), field.GetColumnName(), field.GetColumnName()));
				}
				else
				{
					flag = (statements[i].d() == null);
					if (flag)
					{
						flag = (statements[i].B() != null);
						if (flag)
						{
							text = GetQueryString(statements[i].B());
						}
						else
						{
							text = statements[i].g();
						}
					}
					else
					{
						text = statements[i].g();
					}
				}
				flag = (i != 0);
				if (flag)
				{
					builder.NV(";");
				}
				builder.NV(text);
			}
			LogInfo("Success build query string. SQL:" + builder.ToString(), InfoLogLevel);
			return builder.ToString();
		}

		/// <summary>
		/// Applies the template's letter case: when identifierCase.C() holds, the name is trimmed
		/// and upper-cased; otherwise, when identifierCase.R() holds, trimmed and lower-cased.
		/// Names for which StringUtil.yv holds are returned unchanged.
		/// </summary>
		protected internal string ChangeIdentifierCase(string name)
		{
			bool flag = !StringUtil.yv(name);
			string result;
			if (flag)
			{
				flag = identifierCase.C();
				if (flag)
				{
					name = name.Trim().ToUpper();
				}
				else
				{
					flag = identifierCase.R();
					if (flag)
					{
						name = name.Trim().ToLower();
					}
				}
			}
			result = name;
			return result;
		}

		/// <summary>
		/// Returns null when there are no settings, rather than throwing.
		/// </summary>
		protected internal string GetConnectionSetting(string name)
		{
			bool flag = connectionInfo != null;
			string result;
			if (flag)
			{
				result = connectionInfo.GetSetting(name);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Collects catalog names in first-seen order, skipping duplicates and names for which
		/// StringUtil.yv holds. The reader is disposed even on failure.
		/// </summary>
		protected internal TypeNameKey[] ReadCatalogs(DataReaderWrapper reader)
		{
			TypedList<string> list = new TypedList<string>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						string text = GetCatalogName(reader);
						flag = (!StringUtil.yv(text) && !list.Contains(text));
						if (flag)
						{
							LogInfo(StringUtil.mw("CatalogInfo Catalog:{0}", new string[]
							{
								text
							}), InfoLogLevel);
							list.Add(text);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getCatalogs. CatalogCount:" + list.CountItems(), InfoLogLevel);
			return TypeNameKey.CreateMany(list.ToTypedArray(typeof(string)));
		}

		/// <summary>
		/// Drops rows that CreateSchemaInfo rejects and any name and description pair already
		/// collected. The info line is logged only when such a duplicate is found.
		/// </summary>
		protected internal NamedDescriptor[] ReadSchemas(DataReaderWrapper reader, string catalog)
		{
			TypedList<NamedDescriptor> list = new TypedList<NamedDescriptor>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						NamedDescriptor schema = CreateSchemaInfo(reader, catalog);
						bool flag2 = schema != null;
						if (flag2)
						{
							bool flag3 = false;
							for (int i = 0; i < list.CountItems(); i++)
							{
								NamedDescriptor existing = list.GetAt(i);
								flag2 = (StringUtil.Qn(schema.GetName(), existing.GetName()) && StringUtil.Qn(schema.GetDescription(), existing.GetDescription()));
								if (flag2)
								{
									LogInfo("SchemaInfo Catalog:" + schema.GetName() + ", Schema:" + schema.GetDescription(), InfoLogLevel);
									flag3 = true;
									break;
								}
							}
							flag2 = !flag3;
							if (flag2)
							{
								list.Add(schema);
							}
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getSchemas. SchemaCount:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(NamedDescriptor));
		}

		/// <summary>
		/// Converts each row with CreateTableInfo using the row's own catalog and schema, and
		/// disposes the reader in a finally block.
		/// </summary>
		protected internal CacheKey[] ReadTables(DataReaderWrapper reader, string catalog, string schema, bool isTable)
		{
			string text = "Invoking getTables({0}, {1}, {2})";
			string[] array = new string[3];
			array[0] = catalog;
			array[1] = schema;
			array[2] = isTable.ToString();
			LogInfo(StringUtil.mw(text, array), InfoLogLevel);
			TypedList<CacheKey> list = new TypedList<CacheKey>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						string text2 = GetCatalogName(reader);
						string text3 = GetSchemaName(reader);
						CacheKey key = CreateTableInfo(reader, text2, text3, isTable);
						flag = (key != null);
						if (flag)
						{
							text = "TableInfo Catalog:{0}, Schema:{1}, Name:{2}";
							array = new string[3];
							array[0] = key.GetSchema();
							array[1] = key.GetTable();
							array[2] = key.GetColumn();
							LogInfo(StringUtil.mw(text, array), InfoLogLevel);
							list.Add(key);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getTables. tableCount:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(CacheKey));
		}

		/// <summary>
		/// The table argument, not the row's value, is passed to CreateColumnInfo as the table-name
		/// default.
		/// </summary>
		protected internal ColumnMetadata[] ReadColumns(DataReaderWrapper reader, TypedList<string> keyColumns, string catalog, string schema, string table)
		{
			TypedList<ColumnMetadata> list = new TypedList<ColumnMetadata>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						string text = GetCatalogName(reader);
						string text2 = GetSchemaName(reader);
						ColumnMetadata column = CreateColumnInfo(reader, keyColumns, text, text2, table);
						flag = (column != null);
						if (flag)
						{
							LogInfo(StringUtil.mw("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new string[]
							{
								column.GetName(),
								column.GetQualifier(),
								column.GetDisplayName(),
								column.GetSystemType(),
								column.GetPrecision().ToString(),
								column.GetMaxLength().ToString(),
								column.GetFieldSize().ToString(),
								column.GetStoreIndex().ToString(),
								column.IsHidden().ToString()
							}), InfoLogLevel);
							list.Add(column);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getColumns. columnCount:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(ColumnMetadata));
		}

		/// <summary>
		/// The catalog argument is replaced on each row by GetSpecificCatalog. A procedure filter
		/// keeps only entries whose GetCategory passes the StringUtil.Qn check against it; when
		/// StringUtil.yv holds for the filter, every entry is kept.
		/// </summary>
		protected internal virtual ModuleDescriptor[] ReadProcedures(DataReaderWrapper reader, string catalog, string schema, string procedure)
		{
			TypedList<ModuleDescriptor> list = new TypedList<ModuleDescriptor>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						catalog = GetSpecificCatalog(reader);
						ModuleDescriptor info = CreateProcedureInfo(reader, catalog, schema);
						flag = (info != null && (StringUtil.yv(procedure) || StringUtil.Qn(info.GetCategory(), procedure)));
						if (flag)
						{
							LogInfo(StringUtil.mw("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[]
							{
								info.GetName(),
								info.GetTitle(),
								info.GetCategory()
							}), InfoLogLevel);
							list.Add(info);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getProcedures. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(ModuleDescriptor));
		}

		/// <summary>
		/// No name filter here; filtering relies on the restrictions GetProcedureParameters gives
		/// to GetSchema.
		/// </summary>
		protected internal ScanSettings[] ReadProcedureParameters(DataReaderWrapper reader, string catalog, string schema, string procedure)
		{
			TypedList<ScanSettings> list = new TypedList<ScanSettings>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						catalog = GetSpecificCatalog(reader);
						ScanSettings info = CreateProcedureParameterInfo(reader, catalog, schema, procedure);
						flag = (info != null);
						if (flag)
						{
							LogInfo(StringUtil.mw("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", new string[]
							{
								info.GetKind(),
								info.GetUnit(),
								info.GetPrefix(),
								info.GetHeight().ToString()
							}), InfoLogLevel);
							list.Add(info);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getProcedureParameters. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(ScanSettings));
		}

		/// <summary>
		/// The key readers convert each row with the overridable Create...Info methods and dispose
		/// the reader in a finally block.
		/// </summary>
		protected internal IndexDefinition[] ReadPrimaryKeys(DataReaderWrapper reader, string catalog, string schema)
		{
			TypedList<IndexDefinition> list = new TypedList<IndexDefinition>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						IndexDefinition key = CreatePrimaryKeyInfo(reader, catalog, schema);
						flag = (key != null);
						if (flag)
						{
							LogInfo(StringUtil.mw("PrimaryKeyInfo Catalog:{0}, Schema:{1}, TableName:{2}, ColumnName: {3}, PKName: {4}, KeySeq: {5}. ", new string[]
							{
								key.GetTableName(),
								key.GetSchemaName(),
								key.GetDefaultValue(),
								key.GetComment(),
								key.GetName(),
								key.GetKind().ToString()
							}), InfoLogLevel);
							list.Add(key);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getPrimaryKeysFromResultSet. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(IndexDefinition));
		}

		protected internal FieldDefinition[] ReadForeignKeys(DataReaderWrapper reader, string catalog, string schema)
		{
			TypedList<FieldDefinition> list = new TypedList<FieldDefinition>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						FieldDefinition key = CreateForeignKeyInfo(reader, catalog, schema);
						flag = (key != null);
						if (flag)
						{
							LogInfo(StringUtil.mw("ForeignKeyInfo KeySeq: {0}, PKCatalog: {1}, PKSchema: {2}, PKTable: {3}, PKColumn: {4}, FKCatalog: {5}, FKSchema: {6}, FKTable: {7}, FKColumn: {8}, PKName: {9}, FKName: {10}", new string[]
							{
								key.GetKind().ToString(),
								key.GetTableName(),
								key.GetSchemaName(),
								key.GetColumnName(),
								key.GetDefaultValue(),
								key.GetCollation(),
								key.GetComment(),
								key.GetColumnName(),
								key.GetExpression(),
								key.GetDomain(),
								key.GetLabel()
							}), InfoLogLevel);
							list.Add(key);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getPrimaryKeysFromResultSet. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(FieldDefinition));
		}

		/// <summary>
		/// The caller passes a non-null reader. Every entry is built with the same fixed flags, the
		/// value 3 and sort text "A".
		/// </summary>
		protected internal ColumnSpec[] ReadIndexes(DataReaderWrapper reader, string catalog, string schema)
		{
			TypedList<ColumnSpec> list = new TypedList<ColumnSpec>();
			while (reader.Read())
			{
				ColumnSpec spec = new ColumnSpec(reader.GetString("table_catalog"), reader.GetString("table_schema"), reader.GetString("table_name"), reader.GetString("index_name"), reader.GetString("column_name"), true, true, 3, "A", 0, null);
				list.Add(spec);
			}
			LogInfo("Success getIndexes. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(ColumnSpec));
		}

		/// <summary>
		/// Default column names for key rows; providers with other names override these two
		/// methods.
		/// </summary>
		protected internal virtual IndexDefinition CreatePrimaryKeyInfo(DataReaderWrapper reader, string catalog, string schema)
		{
			IndexDefinition result = new IndexDefinition(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), reader.GetString("TABLE_CAT"), reader.GetString("TABLE_SCHEM"), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
			return result;
		}

		protected internal virtual FieldDefinition CreateForeignKeyInfo(DataReaderWrapper reader, string catalog, string schema)
		{
			FieldDefinition result = new FieldDefinition(reader.GetShort("KEY_SEQ"), reader.GetString("PKTABLE_CAT"), reader.GetString("PKTABLE_SCHEM"), reader.GetString("PKTABLE_NAME"), reader.GetString("PKCOLUMN_NAME"), reader.GetString("FKTABLE_CAT"), reader.GetString("FKTABLE_SCHEM"), reader.GetString("FKTABLE_NAME"), reader.GetString("FKCOLUMN_NAME"), reader.GetString("PK_NAME"), reader.GetString("FK_NAME"), reader.GetInt("DEFERRABILITY"), null);
			return result;
		}

		/// <summary>
		/// Collects key column names, skipping those for which StringUtil.yv holds, and returns the
		/// list itself rather than an array.
		/// </summary>
		protected internal TypedList<string> ReadPrimaryKeyNames(DataReaderWrapper reader, string catalog, string schema, string table)
		{
			TypedList<string> list = new TypedList<string>();
			bool flag = reader != null;
			if (flag)
			{
				try
				{
					while (reader.Read())
					{
						string text = GetPrimaryKeyColumn(reader, catalog, schema, table);
						flag = !StringUtil.yv(text);
						if (flag)
						{
							LogInfo("PrimaryKey: " + text, InfoLogLevel);
							list.Add(text);
						}
					}
				}
				finally
				{
					try
					{
						reader.Dispose();
					}
					catch (Exception)
					{
					}
				}
			}
			LogInfo("Success getPrimaryKeys. Count:" + list.CountItems(), InfoLogLevel);
			return list;
		}

		/// <summary>
		/// Same mapping as GetParameterDirection, but not overridable.
		/// </summary>
		protected internal int GetDirectionCode(string mode)
		{
			bool flag = StringUtil.Ql("IN", mode);
			int result;
			if (flag)
			{
				result = 1;
			}
			else
			{
				flag = StringUtil.Ql("OUT", mode);
				if (flag)
				{
					result = 4;
				}
				else
				{
					flag = (StringUtil.Ql("INOUT", mode) || StringUtil.Ql("IN/OUT", mode));
					if (flag)
					{
						result = 2;
					}
					else
					{
						result = 0;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Decides whether the server is recent enough for bulk update. The driver must produce
		/// bulk-update text for a dummy table. Then the server version is compared with the minimum
		/// from driver.GetEscapeSequence: majors first, and on equal majors the server's minor must
		/// be at least the minimum's. Majors 5 and 5 with minors 7 and 6 pass, while minors 5 and 6
		/// fail. Any exception gives false.
		/// </summary>
		protected internal bool IsServerVersionSupported()
		{
			string text = driver.BuildBulkUpdate("dummy", "dummy", new TypedList<string>(), new int[0]);
			bool result;
			bool flag = StringUtil.yv(text);
			if (flag)
			{
				result = false;
			}
			else
			{
				try
				{
					string text2 = driver.GetEscapeSequence();
					flag = (text2 == null);
					if (flag)
					{
						result = false;
					}
					else
					{
						string versionText = Connection.ServerVersion;
						string[] array = StringUtil.FV(versionText, true, ".");
						string[] array2 = StringUtil.FV(text2, true, ".");
						int num = StringUtil.cu(array[0]);
						int num2 = StringUtil.cu(array2[0]);
						flag = (num > num2);
						if (flag)
						{
							result = true;
						}
						else
						{
							flag = (num == num2);
							if (flag)
							{
								bool flag2 = StringUtil.cu(array[1]) >= StringUtil.cu(array2[1]);
								if (flag2)
								{
									result = true;
								}
								else
								{
									result = false;
								}
							}
							else
							{
								result = false;
							}
						}
					}
				}
				catch (Exception)
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Prints a table reference with the identifier template, so quoting and case follow the
		/// connection's settings.
		/// </summary>
		protected internal virtual string GetTableQualifiedName(QueryField table)
		{
			FormulaPrinter printer = FormulaPrinter.C();
			printer.MM(identifierCase);
			string result = printer.MR(table);
			return result;
		}

		protected internal string QuoteIdentifier(string name)
		{
			string result = identifierCase.n(IdentifierQuoter2.Y(name, identifierCase));
			return result;
		}

		/// <summary>
		/// Creates the bulk transfer operation with the settings' logger and a level taken from the
		/// Verbosity setting, falling back to DefaultLogLevel. A SinkException while reading the
		/// level keeps the default.
		/// </summary>
		protected internal virtual BulkOperationBase2 CreateLogger()
		{
			string verbosity = connectionInfo.GetSetting("Verbosity");
			int level = DefaultLogLevel;
			bool flag = StringUtil.yv(verbosity);
			if (!flag)
			{
				try
				{
					level = StringUtil.Qj(verbosity, level);
				}
				catch (SinkException)
				{
				}
			}
			return new BulkTransferOperation(this, connectionInfo.GetLogger(), level);
		}

		protected internal virtual bool IsSystemDataTypeTable(string tableName)
		{
			return StringUtil.Qn(tableName, "sys_datatypes");
		}

		/// <summary>
		/// Accepts only the simple form of a sys_datatypes query: one source table with no nested
		/// query or table reference, exactly one field, that field a ColumnProjection, and the
		/// table name sys_datatypes. Any other shape throws. The rows come from the type table
		/// built at open.
		/// </summary>
		protected internal virtual DbConnection2 ExecuteMetaQuery(SqlText sql, DataValueCollection parameters, int behavior)
		{
			ColumnSource source = sql.Z();
			bool flag = source == null;
			if (flag)
			{
				throw ErrorMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]
				{
					sql.g()
				});
			}
			QueryField table = source.bs();
			flag = (table.HasNestedQuery() || table.GetTableRef() != null);
			if (flag)
			{
				throw ErrorMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]
				{
					sql.g()
				});
			}
			ColumnList<ColumnBase> fields = source.bF();
			flag = (fields.C() != 1);
			if (flag)
			{
				throw ErrorMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]
				{
					sql.g()
				});
			}
			ColumnBase field = fields.t(0);
			flag = !(field is ColumnProjection);
			if (flag)
			{
				throw ErrorMessages.CreateException(GetProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", new object[]
				{
					sql.g()
				});
			}
			flag = !StringUtil.Qn(table.GetColumnName(), "sys_datatypes");
			if (flag)
			{
				throw ErrorMessages.CreateException(GetProviderName(), "The '{0}' system table does not support.", new object[]
				{
					table.GetColumnName()
				});
			}
			return BuildDataTypeResultSet(dataTypes);
		}

		/// <summary>
		/// Builds the twelve entries of the type table. Length carries the type code that
		/// GetTypeInfosByName compares, Scale the largest precision or length, DefaultValue the
		/// name pattern and Caption the argument names. IsEnabled, IsVisible, Format and Category
		/// are read by BuildTypeNameArgs. DECIMAL, for instance, has code 7, limit 38, pattern
		/// DECIMAL({0},{1}), caption "precision, scale", IsVisible false, and Format "38" as its
		/// scale limit.
		/// </summary>
		protected internal virtual CellBatch CreateDataTypeTable()
		{
			CellBatch types = new CellBatch();
			ConnectionOptions varcharType = new ConnectionOptions();
			varcharType.Name = "VARCHAR";
			varcharType.Length = 16;
			varcharType.Scale = 4000;
			varcharType.DefaultValue = "VARCHAR";
			varcharType.Caption = null;
			varcharType.Description = "VARCHAR";
			varcharType.IsEnabled = true;
			varcharType.IsVisible = true;
			varcharType.Format = null;
			varcharType.Category = null;
			types.Add(varcharType);
			ConnectionOptions bitType = new ConnectionOptions();
			bitType.Name = "BIT";
			bitType.Length = 3;
			bitType.Scale = 1;
			bitType.DefaultValue = "BIT";
			bitType.Caption = null;
			bitType.Description = "BIT";
			bitType.IsEnabled = true;
			bitType.IsVisible = true;
			bitType.Format = null;
			bitType.Category = null;
			types.Add(bitType);
			ConnectionOptions binaryType = new ConnectionOptions();
			// BINARY has IsEnabled false, so BuildTypeNameArgs uses the requested length and falls
			// back to Scale, int.MaxValue, when no usable length is given.
			binaryType.Name = "BINARY";
			binaryType.Length = 1;
			binaryType.Scale = int.MaxValue;
			binaryType.DefaultValue = "BINARY({0})";
			binaryType.Caption = "length";
			binaryType.Description = "BINARY";
			binaryType.IsEnabled = false;
			binaryType.IsVisible = true;
			binaryType.Format = null;
			binaryType.Category = null;
			types.Add(binaryType);
			ConnectionOptions bigintType = new ConnectionOptions();
			bigintType.Name = "BIGINT";
			bigintType.Length = 12;
			bigintType.Scale = 19;
			bigintType.DefaultValue = "BIGINT";
			bigintType.Caption = null;
			bigintType.Description = "BIGINT";
			bigintType.IsEnabled = true;
			bigintType.IsVisible = true;
			bigintType.Format = null;
			bigintType.Category = null;
			types.Add(bigintType);
			ConnectionOptions integerType = new ConnectionOptions();
			integerType.Name = "INTEGER";
			integerType.Length = 11;
			integerType.Scale = 10;
			integerType.DefaultValue = "INTEGER";
			integerType.Caption = null;
			integerType.Description = "INTEGER";
			integerType.IsEnabled = true;
			integerType.IsVisible = true;
			integerType.Format = null;
			integerType.Category = null;
			types.Add(integerType);
			ConnectionOptions smallintType = new ConnectionOptions();
			smallintType.Name = "SMALLINT";
			smallintType.Length = 10;
			smallintType.Scale = 5;
			smallintType.DefaultValue = "SMALLINT";
			smallintType.Caption = null;
			smallintType.Description = "SMALLINT";
			smallintType.IsEnabled = true;
			smallintType.IsVisible = true;
			smallintType.Format = null;
			smallintType.Category = null;
			types.Add(smallintType);
			ConnectionOptions floatType = new ConnectionOptions();
			floatType.Name = "FLOAT";
			floatType.Length = 15;
			floatType.Scale = 24;
			floatType.DefaultValue = "FLOAT";
			floatType.Caption = null;
			floatType.Description = "FLOAT";
			floatType.IsEnabled = true;
			floatType.IsVisible = true;
			floatType.Format = null;
			floatType.Category = null;
			types.Add(floatType);
			ConnectionOptions doubleType = new ConnectionOptions();
			doubleType.Name = "DOUBLE";
			doubleType.Length = 8;
			doubleType.Scale = 53;
			doubleType.DefaultValue = "DOUBLE";
			doubleType.Caption = null;
			doubleType.Description = "DOUBLE";
			doubleType.IsEnabled = true;
			doubleType.IsVisible = true;
			doubleType.Format = null;
			doubleType.Category = null;
			types.Add(doubleType);
			ConnectionOptions decimalType = new ConnectionOptions();
			decimalType.Name = "DECIMAL";
			decimalType.Length = 7;
			decimalType.Scale = 38;
			decimalType.DefaultValue = "DECIMAL({0},{1})";
			decimalType.Caption = "precision, scale";
			decimalType.Description = "DECIMAL";
			decimalType.IsEnabled = true;
			decimalType.IsVisible = false;
			decimalType.Format = "38";
			decimalType.Category = "0";
			types.Add(decimalType);
			ConnectionOptions dateType = new ConnectionOptions();
			dateType.Name = "DATE";
			dateType.Length = 5;
			dateType.Scale = 3;
			dateType.DefaultValue = "DATE";
			dateType.Caption = null;
			dateType.Description = "DATE";
			dateType.IsEnabled = true;
			dateType.IsVisible = true;
			dateType.Format = null;
			dateType.Category = null;
			types.Add(dateType);
			ConnectionOptions timeType = new ConnectionOptions();
			timeType.Name = "TIME";
			timeType.Length = 17;
			timeType.Scale = 5;
			timeType.DefaultValue = "TIME";
			timeType.Caption = null;
			timeType.Description = "TIME";
			timeType.IsEnabled = true;
			timeType.IsVisible = true;
			timeType.Format = null;
			timeType.Category = null;
			types.Add(timeType);
			ConnectionOptions timestampType = new ConnectionOptions();
			timestampType.Name = "TIMESTAMP";
			timestampType.Length = 6;
			timestampType.Scale = 8;
			timestampType.DefaultValue = "TIMESTAMP";
			timestampType.Caption = null;
			timestampType.Description = "TIMESTAMP";
			timestampType.IsEnabled = true;
			timestampType.IsVisible = true;
			timestampType.Format = null;
			timestampType.Category = null;
			types.Add(timestampType);
			return types;
		}

		/// <summary>
		/// Adds the parameter, then fills it by direction code. Codes 0 and 2 set a value, with
		/// null sent as DBNull. Codes 1, 2 and 3 set Direction: a parameter named RETURN_VALUE with
		/// 2 or 3 becomes ReturnValue, other 2s InputOutput, and the rest Output. Code 0 leaves
		/// Direction at its default. So RETURN_VALUE with code 2 carries a value and is also
		/// ReturnValue.
		/// </summary>
		protected internal virtual void AddParameter(DbCommand command, int position, string name, int dbType, object value, int direction)
		{
			DbParameter dbParameter = command.CreateParameter();
			dbParameter.ParameterName = GetParameterName(name);
			dbParameter.DbType = (DbType)dbType;
			command.Parameters.Add(dbParameter);
			bool flag = direction == 0 || direction == 2;
			if (flag)
			{
				flag = (value == null);
				if (flag)
				{
					dbParameter.Value = DBNull.Value;
				}
				else
				{
					dbParameter.Value = value;
				}
			}
			flag = (direction == 1 || direction == 2 || direction == 3);
			if (flag)
			{
				flag = ("RETURN_VALUE".Equals(name) && (direction == 3 || direction == 2));
				if (flag)
				{
					dbParameter.Direction = ParameterDirection.ReturnValue;
				}
				else
				{
					dbParameter.Direction = ((direction == 2) ? ParameterDirection.InputOutput : ParameterDirection.Output);
				}
			}
		}

		/// <summary>
		/// Hook run right after the driver returns a new connection, before this class opens it or
		/// applies the custom logger.
		/// </summary>
		protected internal virtual void OnConnectionOpened(DbConnection connection)
		{
		}

		/// <summary>
		/// Creates a provider adapter from DbProviderFactories, using the driver's provider name,
		/// and hooks OnRowUpdated to its RowUpdated event by reflection. A failure while attaching
		/// is logged, not thrown, so an adapter may come back without error collection.
		/// affectedRowCount is reset for the new adapter. With no driver the result is null.
		/// </summary>
		protected internal virtual DbDataAdapter CreateDataAdapter()
		{
			bool flag = driver == null;
			DbDataAdapter result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string text = driver.ResolveProviderName();
				DbProviderFactory factory = DbProviderFactories.GetFactory(text);
				flag = (factory == null);
				if (flag)
				{
					LogInfo(StringUtil.mw("Getting the DbProviderFactory is failed. Driver:{0}", new string[]
					{
						text
					}), DefaultLogLevel);
					throw CreateException(StringUtil.mw("Getting the DbProviderFactory is failed. Driver:{0}", new string[]
					{
						text
					}));
				}
				DbDataAdapter dbDataAdapter = factory.CreateDataAdapter();
				try
				{
					MethodInfo handlerMethod = null;
					// Non-public instance methods are searched because OnRowUpdated is protected
					// internal; if several carry the attribute, the last one found is used.
					MethodInfo[] methods = typeof(RealDbConnectionBase).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);
					for (int i = 0; i < methods.Length; i++)
					{
						MethodInfo method = methods[i];
						object[] customAttributes = method.GetCustomAttributes(typeof(RowUpdatedAttribute), true);
						flag = (customAttributes != null && customAttributes.Length > 0);
						if (flag)
						{
							handlerMethod = method;
						}
					}
					flag = (handlerMethod != null);
					if (flag)
					{
						// The binding is kept in a single field, so ReleaseDataAdapter can detach
						// only the handler of the most recently created adapter.
						rowUpdatedBinding = AttachEventHandler(dbDataAdapter, "RowUpdated", this, handlerMethod);
					}
				}
				catch (Exception ex)
				{
					LogFormatted(InfoLogLevel, "Adding Event has failed. ERROR: {0}", new string[]
					{
						ex.Message
					});
				}
				affectedRowCount = 0;
				result = dbDataAdapter;
			}
			return result;
		}

		/// <summary>
		/// Detaches the stored handler, only logging errors, and then disposes the adapter.
		/// </summary>
		protected internal virtual void ReleaseDataAdapter(DbDataAdapter adapter)
		{
			try
			{
				DetachEventHandler(adapter, rowUpdatedBinding);
			}
			catch (Exception ex)
			{
				LogFormatted(InfoLogLevel, "Removing Event has failed. ERROR: {0}", new string[]
				{
					ex.Message
				});
			}
			adapter.Dispose();
		}

		/// <summary>
		/// Finds type entries by tag first. When no tag passes the StringUtil.Qn check, it falls
		/// back to entries whose Length equals the code from GetTypeCodeByName. CreateDataTypeTable
		/// does not assign Tags. In that fallback a name passing the INTEGER test gives 11 and
		/// picks the INTEGER entry, while an unknown name gives 16 and picks VARCHAR.
		/// </summary>
		protected internal CellBatch GetTypeInfosByName(string typeName)
		{
			CellBatch matches = new CellBatch();
			for (int i = 0; i < dataTypes.u(); i++)
			{
				ConnectionOptions typeInfo = (ConnectionOptions)dataTypes.k(i);
				bool flag = typeInfo.Tags != null;
				if (flag)
				{
					string[] tags = typeInfo.Tags;
					for (int j = 0; j < tags.Length; j++)
					{
						string text = tags[j];
						bool flag2 = StringUtil.Qn(text, typeName);
						if (flag2)
						{
							matches.Add(typeInfo);
							break;
						}
					}
				}
			}
			bool flag3 = matches.u() == 0;
			if (flag3)
			{
				int typeCode = GetTypeCodeByName(typeName);
				for (int i = 0; i < dataTypes.u(); i++)
				{
					ConnectionOptions typeInfo = (ConnectionOptions)dataTypes.k(i);
					bool flag2 = typeInfo.Length == typeCode;
					if (flag2)
					{
						matches.Add(typeInfo);
					}
				}
			}
			return matches;
		}

		/// <summary>
		/// Converts a parameter value for binding by type code, after ConvertValue. A null value
		/// stays null. Text fallbacks use value.ToText(), and when StringUtil.yv holds for that
		/// text the result is null. Code 11 turns a bool into 1 or 0; code 6 turns a long into a
		/// DateTime from ticks and returns at once. Code 16 sends the text form; codes 5, 9 and 17
		/// pass unchanged. Unknown codes throw, naming the value's precision.
		/// </summary>
		protected internal object GetParamValue(DataValue value, int typeCode)
		{
			bool flag = value == null || value.GetValue() == null;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				object obj = value.GetValue();
				int options = 0;
				flag = StringUtil.QX(GetConnectionSetting("replaceinvaliddateswithnull"), false);
				if (flag)
				{
					options = ReplaceInvalidDates;
				}
				obj = ConvertValue(obj, typeCode, options);
				switch (typeCode)
				{
				case 1:
					// Codes 1 and 13 accept only byte arrays and throw for anything else.
					flag = !(obj is byte[]);
					if (flag)
					{
						throw CreateException("The value of parameter '" + value.GetName() + "' is not a valid binary data.");
					}
					break;
				case 13:
					flag = !(obj is byte[]);
					if (flag)
					{
						throw CreateException("The value of parameter '" + value.GetName() + "' is not a valid blob data.");
					}
					break;
				case 3:
					flag = !(obj is bool);
					if (flag)
					{
						obj = StringUtil.QX(value.ToText(), false);
					}
					break;
				case 5:
					break;
				case 6:
					flag = obj is long;
					if (flag)
					{
						return new DateTime((long)obj);
					}
					break;
				case 7:
				case 8:
					flag = !(obj is double);
					if (flag)
					{
						string text = value.ToText();
						flag = StringUtil.yv(text);
						if (flag)
						{
							obj = null;
						}
						else
						{
							obj = StringUtil.QA(text, 0.0);
						}
					}
					break;
				case 15:
					flag = !(obj is float);
					if (flag)
					{
						string text = value.ToText();
						flag = StringUtil.yv(text);
						if (flag)
						{
							obj = null;
						}
						else
						{
							obj = StringUtil.QH(text, 0f);
						}
					}
					break;
				case 2:
				case 10:
					flag = !(obj is short);
					if (flag)
					{
						string text = value.ToText();
						flag = StringUtil.yv(text);
						if (flag)
						{
							obj = null;
						}
						else
						{
							obj = StringUtil.Qt(text, 0);
						}
					}
					break;
				case 11:
					flag = (obj is bool);
					if (flag)
					{
						obj = (((bool)obj) ? 1 : 0);
					}
					else
					{
						flag = !(obj is int);
						if (flag)
						{
							string text = value.ToText();
							flag = StringUtil.yv(text);
							if (flag)
							{
								obj = null;
							}
							else
							{
								obj = StringUtil.Qj(text, 0);
							}
						}
					}
					break;
				case 12:
					flag = (!(obj is int) && !(obj is long));
					if (flag)
					{
						string text = value.ToText();
						flag = StringUtil.yv(text);
						if (flag)
						{
							obj = null;
						}
						else
						{
							// Values that are neither int nor long go through long.Parse, which
							// throws on text that is not an integer.
							obj = long.Parse(text);
						}
					}
					break;
				case 17:
					break;
				case 16:
					obj = value.ToText();
					break;
				case 9:
					break;
				default:
					throw CreateException("Does not support data type: " + value.GetPrecision() + ".");
				}
				result = obj;
			}
			return result;
		}

		/// <summary>
		/// Returns the identity value of the last inserted table. With no remembered table it
		/// returns an empty in-memory result. Otherwise the first computed column is looked up, and
		/// the provider's GetIdentityQuery text, if any, is run through ExecuteQuery. Errors are
		/// logged at level 4 and, like the case without an identity query, give null.
		/// </summary>
		protected internal DbConnection2 ExecuteIdentityQuery(QueryField table)
		{
			bool flag = table == null;
			DbConnection2 result;
			if (flag)
			{
				result = new InMemoryResultSet(new ColumnMetadata[0]);
			}
			else
			{
				try
				{
					ColumnMetadata[] array = GetColumns(table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
					string text = null;
					for (int i = 0; array != null && i < array.Length; i++)
					{
						flag = array[i].IsComputed();
						if (flag)
						{
							text = array[i].GetDisplayName();
							break;
						}
					}
					flag = !StringUtil.yv(text);
					if (flag)
					{
						string query = GetIdentityQuery(text, table.GetSchemaName(), table.GetTableName(), table.GetColumnName());
						LogInfo("getIdentityValueSql: " + query, InfoLogLevel);
						flag = !StringUtil.yv(query);
						if (flag)
						{
							ConnectionHandle handle = CreateQueryExecutor(new SessionContext(SqlText.g(query), 1));
							return ExecuteQuery(handle, null, 0);
						}
					}
				}
				catch (Exception ex)
				{
					WriteLog(4, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ]  [Execute GetLastResultSet] ", "Getting \"{0}\" LastResultSet failed. Error:{1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(ex)
					});
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Runs a statement for its side effects, and closes the result and releases the handle in
		/// a finally block, so both happen even when execution throws.
		/// </summary>
		protected internal void ExecuteAndRelease(SessionContext session, DataValueCollection parameters, int behavior)
		{
			ConnectionHandle handle = null;
			DbConnection2 resultSet = null;
			try
			{
				handle = CreateQueryExecutor(session);
				resultSet = ExecuteQuery(handle, parameters, behavior);
			}
			finally
			{
				bool flag = resultSet != null;
				if (flag)
				{
					resultSet.Close();
				}
				flag = (handle != null);
				if (flag)
				{
					handle.KU();
				}
			}
		}

		protected internal virtual HeaderCollection LoadConnectionProperties(string connectionString)
		{
			HeaderCollection result = ColumnBinder.E(connectionString);
			return result;
		}

		/// <summary>
		/// Rebuilds the parameter list in the procedure's declared order. Values are matched by
		/// position while StringUtil.yv holds for every caller name, else by name through
		/// FindParameter. When the first declared parameter is RETURN_VALUE with width 5, positions
		/// shift by one, so caller value 0 goes to the second declaration. Only declarations of
		/// width 1 or 2 take caller values; the rest get null. Scale comes from
		/// ToParameterDirectionCode and precision from GetHeight.
		/// </summary>
		private DataValueCollection ValidateProcedureParameters(string sql, DataValueCollection parameters)
		{
			QueryField procedure = ColumnRefHelper.q(new TokenReader(sql));
			ScanSettings[] array = GetProcedureParameters(procedure.GetSchemaName(), procedure.GetTableName(), procedure.GetColumnName());
			bool byPosition = true;
			bool flag2 = parameters != null;
			if (flag2)
			{
				ItemSequence<DataValue> enumerator = parameters.n();
				try
				{
					while (enumerator.MoveNext())
					{
						DataValue current = enumerator.Current;
						flag2 = !StringUtil.yv(current.GetName());
						if (!flag2)
						{
							continue;
						}
						byPosition = false;
						break;
					}
				}
				finally
				{
					flag2 = (enumerator != null);
					if (flag2)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			bool hasReturnValue = false;
			flag2 = (array.Length > 0);
			if (flag2)
			{
				hasReturnValue = (StringUtil.Qn(array[0].GetUnit(), "RETURN_VALUE") && array[0].GetWidth() == 5);
			}
			DataValueCollection result = new DataValueCollection();
			for (int i = 0; i < array.Length; i++)
			{
				ScanSettings info = array[i];
				object obj = null;
				flag2 = (info.GetWidth() == 2 || info.GetWidth() == 1);
				if (flag2)
				{
					DataValue source;
					if (byPosition)
					{
						int num = i;
						if (hasReturnValue)
						{
							num = i - 1;
						}
						source = ((num >= 0 && parameters != null && num < parameters.C()) ? parameters.t(num) : null);
					}
					else
					{
						source = FindParameter(parameters, info.GetUnit());
					}
					obj = ((source == null) ? null : source.GetValue());
				}
				DataValue parameter = new DataValue(info.GetUnit(), obj);
				parameter.SetScale(ToParameterDirectionCode(info.GetWidth()));
				parameter.SetPrecision(info.GetHeight());
				result.Add(parameter);
			}
			// A caller-supplied RETURN_VALUE with scale 3 or 1 is appended when the metadata
			// declares none, so the return slot survives validation.
			bool flag = !hasReturnValue;
			if (flag)
			{
				DataValue returnValue = (parameters == null) ? null : FindParameter(parameters, "RETURN_VALUE");
				bool flag3 = (returnValue != null && (returnValue.GetScale() == 3 || returnValue.GetScale() == 1));
				if (flag3)
				{
					result.Add(returnValue);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first parameter whose name passes the StringUtil.Qn check against the name.
		/// A caller name starting with '@' is checked a second time after passing through
		/// StringUtil.mX with '@'. Null when nothing matches.
		/// </summary>
		private DataValue FindParameter(DataValueCollection parameters, string name)
		{
			for (int i = 0; i < parameters.C(); i++)
			{
				DataValue value = parameters.t(i);
				string text = value.GetName();
				bool flag = StringUtil.Qn(text, name);
				if (flag)
				{
					return value;
				}
				flag = (!StringUtil.yv(text) && text.StartsWith("@"));
				if (flag)
				{
					text = StringUtil.mX(text, '@');
					flag = StringUtil.Qn(text, name);
					if (flag)
					{
						return value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// One BulkBatch per instance, created with the settings' logger at first use.
		/// </summary>
		private BatchBase GetBatch()
		{
			RealDbConnectionBase inner = GetInnerAccess();
			bool flag = inner != null;
			BatchBase result;
			if (flag)
			{
				result = inner.GetBatch();
			}
			else
			{
				flag = (batch == null);
				if (flag)
				{
					batch = new BulkBatch(this, connectionInfo.GetLogger());
				}
				result = batch;
			}
			return result;
		}

		/// <summary>
		/// The exception category is the provider name followed by DataAccess.
		/// </summary>
		protected internal SinkException CreateException(string message)
		{
			SinkException result = new SinkException(GetProviderName() + "DataAccess", message);
			return result;
		}

		/// <summary>
		/// Logs the product name and version from the first DataSourceInformation row. Failures are
		/// logged instead of thrown, so opening continues.
		/// </summary>
		protected internal void LogDriverInfo()
		{
			bool flag = connectionInfo != null && connectionInfo.GetLogger() != null;
			if (flag)
			{
				try
				{
					DataTable schema = Connection.GetSchema("DataSourceInformation");
					WriteLog(InfoLogLevel, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", new string[]
					{
						schema.Rows[0]["DataSourceProductName"] + "",
						schema.Rows[0]["DataSourceProductVersion"] + ""
					});
				}
				catch (Exception ex)
				{
					WriteLog(InfoLogLevel, "[" + GetUserConnectionId() + "|Q-Id]\t[SQL |Cache ] ", "Failed to retrieve the driver's DataSourceInformation: " + StringUtil.vb(ex), null);
				}
			}
		}

		/// <summary>
		/// Each type entry becomes a row of ten values in the column order
		/// SchemaTableBuilder.ColumnDefinitions describes, so the two must stay in step.
		/// </summary>
		private DbConnection2 BuildDataTypeResultSet(CellBatch types)
		{
			CellBatch rows = new CellBatch();
			for (int i = 0; i < types.u(); i++)
			{
				ConnectionOptions typeInfo = (ConnectionOptions)types.k(i);
				CellBatch row = new CellBatch();
				row.Add(typeInfo.Name);
				row.Add(typeInfo.Length);
				row.Add(typeInfo.Scale);
				row.Add(typeInfo.DefaultValue);
				row.Add(typeInfo.Caption);
				row.Add(typeInfo.Description);
				row.Add(typeInfo.IsEnabled);
				row.Add(typeInfo.IsVisible);
				row.Add(typeInfo.Format);
				row.Add(typeInfo.Category);
				rows.Add(row);
			}
			return SchemaTableBuilder.BuildSchemaTable(SchemaTableBuilder.ColumnDefinitions, rows);
		}

		/// <summary>
		/// Reads one sys_tablecolumns row. A column is a key when the row's IsKey is true or
		/// keyColumns contains its name; keyColumns may be null.
		/// </summary>
		protected internal ColumnMetadata CreateEvdeFenColumn(DataReaderWrapper reader, string catalog, string schema, string table, TypedList<string> keyColumns)
		{
			string text = reader.GetStringOrDefault("CatalogName", catalog);
			string text2 = reader.GetStringOrDefault("SchemaName", schema);
			string text3 = reader.GetStringOrDefault("TableName", table);
			string text4 = reader.GetString("ColumnName");
			int typeCode = reader.GetIntOrDefault("DataType", -99);
			int length = reader.GetIntOrDefault("Length", 2000);
			string text5 = GetIsSearchable(reader.GetIntOrDefault("DataType", -99), "");
			TypedList<string> extra = new TypedList<string>();
			extra.Add("SystemDataType");
			extra.Add(reader.GetString("DataTypeName"));
			extra.Add("isSearchable");
			extra.Add(text5);
			return new ColumnMetadata(reader.GetInt("Ordinal"), text, text2, text3, text4, typeCode, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBoolean("IsGeneratedColumn"), true, reader.GetBoolean("IsHidden"), StringUtil.QX(reader.GetString("IsNullable"), true), reader.GetBoolean("IsReadOnly"), reader.GetBoolean("IsKey") || (keyColumns != null && keyColumns.Contains(text4)), reader.GetBoolean("IsAutoIncrement"), reader.GetString("Description"), null, extra);
		}

		protected internal ColumnMetadata[] GetEvdeFenColumns(string catalog, string schema, string table)
		{
			TypedList<ColumnMetadata> list = new TypedList<ColumnMetadata>();
			try
			{
				TextBuilder builder = new TextBuilder();
				DataValueCollection parameters = new DataValueCollection();
				bool flag = catalog != null;
				if (flag)
				{
					bool flag2 = builder.k() == 0;
					if (flag2)
					{
						builder.NV(" WHERE ");
					}
					builder.NV(" CatalogName = @catalog");
					parameters.Add(new DataValue("catalog", catalog));
				}
				flag = (schema != null);
				if (flag)
				{
					bool flag3 = builder.k() == 0;
					if (flag3)
					{
						builder.NV(" WHERE ");
					}
					else
					{
						builder.NV(" AND ");
					}
					builder.NV(" SchemaName = @schema");
					parameters.Add(new DataValue("schema", schema));
				}
				flag = (table != null);
				if (flag)
				{
					bool flag4 = builder.k() == 0;
					if (flag4)
					{
						builder.NV(" WHERE ");
					}
					else
					{
						builder.NV(" AND ");
					}
					builder.NV(" TableName = @table");
					parameters.Add(new DataValue("table", table));
				}
				builder.KV(0, "SELECT * FROM sys_tablecolumns");
				DataReaderWrapper reader = null;
				try
				{
					reader = ExecuteSimpleQuery(builder.ToString(), parameters);
					TypedList<string> keyColumns = null;
					// Key columns are looked up only when GetResultCount() has the SchemaFlag bit
					// and StringUtil.yv does not hold for the table name; otherwise the row's
					// IsKey alone decides.
					flag = ((GetResultCount() & SchemaFlag) > 0);
					if (flag)
					{
						flag = !StringUtil.yv(table);
						if (flag)
						{
							keyColumns = GetKeyColumnSet(catalog, schema, table);
						}
					}
					while (reader.Read())
					{
						ColumnMetadata column = CreateEvdeFenColumn(reader, catalog, schema, table, keyColumns);
						flag = (column != null);
						if (flag)
						{
							LogInfo(StringUtil.mw("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", new string[]
							{
								column.GetName(),
								column.GetQualifier(),
								column.GetDisplayName(),
								column.GetSystemType(),
								column.GetPrecision().ToString(),
								column.GetMaxLength().ToString(),
								column.GetFieldSize().ToString(),
								column.GetStoreIndex().ToString(),
								column.IsHidden().ToString()
							}), InfoLogLevel);
							list.Add(column);
						}
					}
				}
				finally
				{
					bool flag5 = reader != null;
					if (flag5)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw new SinkException("RealDbDataAccess", ExceptionFormatter.R(ex));
			}
			LogInfo("Success getEvdeFenColumnInfos. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(ColumnMetadata));
		}

		/// <summary>
		/// Same filter scheme over sys_primarykeys, with KeySeq and KeyName going into each
		/// IndexDefinition.
		/// </summary>
		protected internal IndexDefinition[] GetEvdeFenPrimaryKeys(string catalog, string schema, string table)
		{
			TypedList<IndexDefinition> list = new TypedList<IndexDefinition>();
			try
			{
				TextBuilder builder = new TextBuilder();
				DataValueCollection parameters = new DataValueCollection();
				bool flag = catalog != null;
				if (flag)
				{
					bool flag2 = builder.k() == 0;
					if (flag2)
					{
						builder.NV(" WHERE ");
					}
					builder.NV(" CatalogName = @catalog");
					parameters.Add(new DataValue("catalog", catalog));
				}
				flag = (schema != null);
				if (flag)
				{
					bool flag3 = builder.k() == 0;
					if (flag3)
					{
						builder.NV(" WHERE ");
					}
					else
					{
						builder.NV(" AND ");
					}
					builder.NV(" SchemaName = @schema");
					parameters.Add(new DataValue("schema", schema));
				}
				flag = (table != null);
				if (flag)
				{
					bool flag4 = builder.k() == 0;
					if (flag4)
					{
						builder.NV(" WHERE ");
					}
					else
					{
						builder.NV(" AND ");
					}
					builder.NV(" TableName = @table");
					parameters.Add(new DataValue("table", table));
				}
				builder.KV(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, KeySeq, KeyName FROM sys_primarykeys");
				DataReaderWrapper reader = null;
				try
				{
					reader = ExecuteSimpleQuery(builder.ToString(), parameters);
					while (reader.Read())
					{
						IndexDefinition key = new IndexDefinition(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null);
						list.Add(key);
					}
				}
				finally
				{
					bool flag5 = reader != null;
					if (flag5)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw new SinkException("RealDbDataAccess", ExceptionFormatter.R(ex));
			}
			LogInfo("Success getEvdeFenPrimaryKeyInfos. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(IndexDefinition));
		}

		/// <summary>
		/// Direction 1 filters on the table's own name columns and ForeignKeyType
		/// FOREIGNKEY_TYPE_IMPORT. Any other direction filters on the Referenced columns and
		/// FOREIGNKEY_TYPE_EXPORT. The type value is a fixed literal in the text, not a parameter,
		/// and every entry gets deferrability 7.
		/// </summary>
		protected internal FieldDefinition[] GetEvdeFenForeignKeys(string catalog, string schema, string table, int direction)
		{
			TypedList<FieldDefinition> list = new TypedList<FieldDefinition>();
			try
			{
				TextBuilder builder = new TextBuilder();
				DataValueCollection parameters = new DataValueCollection();
				bool flag = direction == 1;
				if (flag)
				{
					flag = (catalog != null);
					if (flag)
					{
						bool flag2 = builder.k() == 0;
						if (flag2)
						{
							builder.NV(" WHERE ");
						}
						builder.NV(" CatalogName = @catalog");
						parameters.Add(new DataValue("catalog", catalog));
					}
					flag = (schema != null);
					if (flag)
					{
						bool flag3 = builder.k() == 0;
						if (flag3)
						{
							builder.NV(" WHERE ");
						}
						else
						{
							builder.NV(" AND ");
						}
						builder.NV(" SchemaName = @schema");
						parameters.Add(new DataValue("schema", schema));
					}
					flag = (table != null);
					if (flag)
					{
						bool flag4 = builder.k() == 0;
						if (flag4)
						{
							builder.NV(" WHERE ");
						}
						else
						{
							builder.NV(" AND ");
						}
						builder.NV(" TableName = @table");
						parameters.Add(new DataValue("table", table));
					}
					flag = (builder.k() == 0);
					if (flag)
					{
						builder.NV(" WHERE ");
					}
					else
					{
						builder.NV(" AND ");
					}
					builder.NV(" ForeignKeyType = '").NV("FOREIGNKEY_TYPE_IMPORT").NV("'");
				}
				else
				{
					flag = (catalog != null);
					if (flag)
					{
						bool flag5 = builder.k() == 0;
						if (flag5)
						{
							builder.NV(" WHERE ");
						}
						builder.NV(" ReferencedCatalogName = @catalog");
						parameters.Add(new DataValue("catalog", catalog));
					}
					flag = (schema != null);
					if (flag)
					{
						bool flag6 = builder.k() == 0;
						if (flag6)
						{
							builder.NV(" WHERE ");
						}
						else
						{
							builder.NV(" AND ");
						}
						builder.NV(" ReferencedSchemaName = @schema");
						parameters.Add(new DataValue("schema", schema));
					}
					flag = (table != null);
					if (flag)
					{
						bool flag7 = builder.k() == 0;
						if (flag7)
						{
							builder.NV(" WHERE ");
						}
						else
						{
							builder.NV(" AND ");
						}
						builder.NV(" ReferencedTableName = @table");
						parameters.Add(new DataValue("table", table));
					}
					flag = (builder.k() == 0);
					if (flag)
					{
						builder.NV(" WHERE ");
					}
					else
					{
						builder.NV(" AND ");
					}
					builder.NV(" ForeignKeyType = '").NV("FOREIGNKEY_TYPE_EXPORT").NV("'");
				}
				builder.KV(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, PrimaryKeyName, ForeignKeyName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName, KeySeq, ForeignKeyType FROM sys_foreignkeys");
				DataReaderWrapper reader = null;
				try
				{
					reader = ExecuteSimpleQuery(builder.ToString(), parameters);
					while (reader.Read())
					{
						FieldDefinition key = new FieldDefinition(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 7, null);
						list.Add(key);
					}
				}
				finally
				{
					bool flag8 = reader != null;
					if (flag8)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw new SinkException("RealDbDataAccess", ExceptionFormatter.R(ex));
			}
			LogInfo("Success getEvdeFenForeignKeyInfos. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(FieldDefinition));
		}

		protected internal IndexDefinition[] GetSqlitePrimaryKeys(string table)
		{
			TypedList<IndexDefinition> list = new TypedList<IndexDefinition>();
			try
			{
				TextBuilder builder = new TextBuilder();
				builder.NV("pragma table_info('");
				builder.NV(EscapeSqlString(table));
				builder.NV("')");
				DataReaderWrapper reader = null;
				try
				{
					reader = ExecuteSimpleQuery(builder.ToString(), new DataValueCollection());
					while (reader.Read())
					{
						short keySeq = reader.GetShort("pk");
						bool flag = keySeq <= 0;
						if (!flag)
						{
							IndexDefinition key = new IndexDefinition(keySeq, null, GetCatalogName(reader), GetSchemaName(reader), table, reader.GetString("name"), null);
							list.Add(key);
						}
					}
				}
				finally
				{
					bool flag2 = reader != null;
					if (flag2)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw new SinkException("RealDbDataAccess", ExceptionFormatter.R(ex));
			}
			LogInfo("Success getSqlitePrimaryKeyInfos. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(IndexDefinition));
		}

		protected internal FieldDefinition[] GetSqliteForeignKeys(string table, int direction)
		{
			TypedList<FieldDefinition> list = null;
			bool flag = direction == 1;
			if (flag)
			{
				list = ReadSqliteForeignKeys(null, table);
			}
			else
			{
				list = new TypedList<FieldDefinition>();
				CacheKey[] array = GetTables(null, null, null, new string[]
				{
					"TABLE",
					"VIEW"
				});
				flag = (array != null);
				if (flag)
				{
					for (int i = 0; i < array.Length; i++)
					{
						CacheKey key = array[i];
						list.AddRange(ReadSqliteForeignKeys(table, key.GetColumn()));
					}
				}
			}
			LogInfo("Success getSqliteForeignKeyInfos. Count:" + list.CountItems(), InfoLogLevel);
			return list.ToTypedArray(typeof(FieldDefinition));
		}

		private TypedList<FieldDefinition> ReadSqliteForeignKeys(string referencedTable, string table)
		{
			TypedList<FieldDefinition> list = new TypedList<FieldDefinition>();
			try
			{
				TextBuilder builder = new TextBuilder();
				builder.NV("pragma foreign_key_list('");
				builder.NV(EscapeSqlString(table));
				builder.NV("')");
				DataReaderWrapper reader = null;
				try
				{
					reader = ExecuteSimpleQuery(builder.ToString(), new DataValueCollection());
					while (reader.Read())
					{
						string text = reader.GetString("table");
						bool flag = !(referencedTable == null || StringUtil.Qn(text, referencedTable));
						if (!flag)
						{
							FieldDefinition key = new FieldDefinition((short)(reader.GetShort("seq") + 1), GetCatalogName(reader), GetSchemaName(reader), reader.GetString("table"), reader.GetString("to"), GetCatalogName(reader), GetSchemaName(reader), table, reader.GetString("from"), null, null, 5, null);
							list.Add(key);
						}
					}
				}
				finally
				{
					bool flag2 = reader != null;
					if (flag2)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				bool flag3 = !StringUtil.FY(StringUtil.vb(ex), "query does not return results", true);
				if (flag3)
				{
					throw new SinkException("RealDbDataAccess", ExceptionFormatter.R(ex));
				}
			}
			LogInfo("Success getCrossReference. Count:" + list.CountItems(), InfoLogLevel);
			return list;
		}

		/// <summary>
		/// Builds [name, first argument, second argument] for a type entry, with "" for missing
		/// ones. Numeric types get precision and scale as the Caption names them, temporal types at
		/// most a precision, and others a length or "max". For numeric and temporal types IsVisible
		/// forces the entry's limits. For the rest, IsEnabled forces the fixed length.
		/// </summary>
		protected internal static string[] BuildTypeNameArgs(ConnectionOptions typeInfo, string first, string second)
		{
			string[] array = null;
			bool flag = IsNumericType(typeInfo.Length);
			if (flag)
			{
				bool hasPrecision = false;
				bool hasScale = false;
				flag = (!StringUtil.yv(typeInfo.Caption) && typeInfo.Caption.Contains("precision"));
				if (flag)
				{
					hasPrecision = true;
					flag = typeInfo.Caption.Contains("scale");
					if (flag)
					{
						hasScale = true;
					}
				}
				int maxPrecision = typeInfo.Scale;
				int maxScale = StringUtil.Qj(typeInfo.Format, -1);
				int precision = StringUtil.Qj(first, -1);
				int scale = StringUtil.Qj(second, -1);
				flag = typeInfo.IsVisible;
				if (flag)
				{
					precision = maxPrecision;
					scale = maxScale;
				}
				else
				{
					// Precision under 1 becomes the limit. Precision above the limit becomes the
					// limit, with scale set to a third of it. Scale is then held at or above 0, at
					// or below the scale limit, and at or below the precision. Against DECIMAL's
					// limits of 38, precision 50 with scale 10 yields 38 and 12, and precision 10
					// with scale 20 yields 10 and 10.
					flag = (precision < 1);
					if (flag)
					{
						precision = maxPrecision;
					}
					else
					{
						flag = (precision > maxPrecision);
						if (flag)
						{
							precision = maxPrecision;
							scale = precision / 3;
						}
					}
					flag = (scale < 0);
					if (flag)
					{
						scale = 0;
					}
					flag = (scale > maxScale);
					if (flag)
					{
						scale = maxScale;
					}
					flag = (scale > precision);
					if (flag)
					{
						scale = precision;
					}
				}
				flag = (hasPrecision && hasScale);
				if (flag)
				{
					array = new string[]
					{
						precision.ToString(),
						scale.ToString()
					};
				}
				else
				{
					flag = hasPrecision;
					if (flag)
					{
						array = new string[]
						{
							precision.ToString()
						};
					}
				}
			}
			else
			{
				bool flag5 = IsTemporalType(typeInfo.Length);
				if (flag5)
				{
					// A temporal type with no requested precision ends with the bare name, since
					// "" is its only argument.
					flag = StringUtil.yv(first);
					if (flag)
					{
						array = new string[]
						{
							""
						};
					}
					else
					{
						bool hasPrecision = false;
						flag = (!StringUtil.yv(typeInfo.Caption) && typeInfo.Caption.Contains("precision"));
						if (flag)
						{
							hasPrecision = true;
						}
						int maxPrecision = typeInfo.Scale;
						int precision = StringUtil.Qj(first, -1);
						flag = typeInfo.IsVisible;
						if (flag)
						{
							precision = maxPrecision;
						}
						else
						{
							flag = (precision < 0 || precision > maxPrecision);
							if (flag)
							{
								precision = maxPrecision;
							}
						}
						flag = hasPrecision;
						if (flag)
						{
							array = new string[]
							{
								precision.ToString()
							};
						}
					}
				}
				else
				{
					// The "max length" caption is checked before "length", because the longer
					// phrase also contains the shorter one.
					bool hasLength = false;
					bool hasMaxLength = false;
					flag = !StringUtil.yv(typeInfo.Caption);
					if (flag)
					{
						flag = typeInfo.Caption.Contains("max length");
						if (flag)
						{
							hasMaxLength = true;
						}
						else
						{
							flag = typeInfo.Caption.Contains("length");
							if (flag)
							{
								hasLength = true;
							}
						}
					}
					flag = typeInfo.IsEnabled;
					if (flag)
					{
						flag = hasMaxLength;
						if (flag)
						{
							array = new string[]
							{
								"max"
							};
						}
						else
						{
							flag = hasLength;
							if (flag)
							{
								array = new string[]
								{
									typeInfo.Scale.ToString()
								};
							}
						}
					}
					else
					{
						flag = hasLength;
						if (flag)
						{
							int length = StringUtil.Qj(first, -1);
							flag = (length < 1);
							if (flag)
							{
								array = new string[]
								{
									typeInfo.Scale.ToString()
								};
							}
							else
							{
								array = new string[]
								{
									length.ToString()
								};
							}
						}
					}
				}
			}
			flag = (array == null || array.Length == 0);
			string[] result;
			if (flag)
			{
				result = new string[]
				{
					typeInfo.Name,
					"",
					""
				};
			}
			else
			{
				flag = (array.Length == 1);
				if (flag)
				{
					result = new string[]
					{
						typeInfo.Name,
						array[0],
						""
					};
				}
				else
				{
					result = new string[]
					{
						typeInfo.Name,
						array[0],
						array[1]
					};
				}
			}
			return result;
		}

		/// <summary>
		/// Tests the type-table names in turn with StringUtil.Qn. UUID gives 9, the unsigned names
		/// give codes above 1000, and a name passing no test gives 16, the VARCHAR code.
		/// </summary>
		protected internal static int GetTypeCodeByName(string typeName)
		{
			bool flag = StringUtil.Qn(typeName, "BINARY");
			int result;
			if (flag)
			{
				result = 1;
			}
			else
			{
				flag = StringUtil.Qn(typeName, "BIT");
				if (flag)
				{
					result = 3;
				}
				else
				{
					flag = StringUtil.Qn(typeName, "DATE");
					if (flag)
					{
						result = 5;
					}
					else
					{
						flag = StringUtil.Qn(typeName, "TIMESTAMP");
						if (flag)
						{
							result = 6;
						}
						else
						{
							flag = StringUtil.Qn(typeName, "TIME");
							if (flag)
							{
								result = 17;
							}
							else
							{
								flag = StringUtil.Qn(typeName, "DECIMAL");
								if (flag)
								{
									result = 7;
								}
								else
								{
									flag = StringUtil.Qn(typeName, "DOUBLE");
									if (flag)
									{
										result = 8;
									}
									else
									{
										flag = StringUtil.Qn(typeName, "SMALLINT");
										if (flag)
										{
											result = 10;
										}
										else
										{
											flag = StringUtil.Qn(typeName, "INTEGER");
											if (flag)
											{
												result = 11;
											}
											else
											{
												flag = StringUtil.Qn(typeName, "BIGINT");
												if (flag)
												{
													result = 12;
												}
												else
												{
													flag = StringUtil.Qn(typeName, "FLOAT");
													if (flag)
													{
														result = 15;
													}
													else
													{
														flag = StringUtil.Qn(typeName, "UUID");
														if (flag)
														{
															result = 9;
														}
														else
														{
															flag = StringUtil.Qn(typeName, "VARCHAR");
															if (flag)
															{
																result = 16;
															}
															else
															{
																flag = StringUtil.Qn(typeName, "UNSIGNED TINYINT");
																if (flag)
																{
																	result = 1002;
																}
																else
																{
																	flag = StringUtil.Qn(typeName, "UNSIGNED SMALLINT");
																	if (flag)
																	{
																		result = 1010;
																	}
																	else
																	{
																		flag = StringUtil.Qn(typeName, "UNSIGNED INTEGER");
																		if (flag)
																		{
																			result = 1011;
																		}
																		else
																		{
																			flag = StringUtil.Qn(typeName, "UNSIGNED BIGINT");
																			if (flag)
																			{
																				result = 1012;
																			}
																			else
																			{
																				result = 16;
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// For each target column, stores its own index when SqlStatements.FindColumnIndex finds it
		/// in the source (using options.u), or -1 otherwise. When options.B(4) holds, the column
		/// named by options.K is also set to -1. The array holds target positions, not source
		/// positions, and throws when every entry is -1. Target [id, name, ts] with only id and ts
		/// found gives [0, -1, 2].
		/// </summary>
		protected internal virtual int[] BuildColumnMapping(ColumnMetadata[] sourceColumns, ColumnMetadata[] targetColumns, AlterOptions options)
		{
			int[] array = new int[targetColumns.Length];
			bool flag = options.B(4);
			for (int i = 0; i < targetColumns.Length; i++)
			{
				ColumnMetadata column = targetColumns[i];
				int num = SqlStatements.FindColumnIndex(sourceColumns, column.GetDisplayName(), options.u);
				bool flag2 = num != -1;
				if (flag2)
				{
					bool flag3 = true;
					bool flag4 = flag && options.K != null && StringUtil.Qn(options.K, column.GetDisplayName());
					if (flag4)
					{
						flag3 = false;
					}
					bool flag5 = flag3;
					if (flag5)
					{
						array[i] = i;
					}
					else
					{
						array[i] = -1;
					}
				}
				else
				{
					array[i] = -1;
				}
			}
			for (int i = 0; i < array.Length; i++)
			{
				bool flag2 = array[i] != -1;
				if (flag2)
				{
					return array;
				}
			}
			throw new SinkException("createUpdateMapping", "All columns can not be found in source.");
		}

		/// <summary>
		/// Null and DBNull give the default; other values go through Convert, which throws for
		/// values it cannot convert.
		/// </summary>
		public static int ToIntOrDefault(object value, int defaultValue)
		{
			return (value != null && value != System.DBNull.Value) ? Convert.ToInt32(value) : defaultValue;
		}

		public static short ToShortOrDefault(object value, short defaultValue)
		{
			return (short)((value != null && value != System.DBNull.Value) ? Convert.ToInt16(value) : defaultValue);
		}

		public static bool ToBoolOrDefault(object value, bool defaultValue)
		{
			return (value != null && value != System.DBNull.Value) ? Convert.ToBoolean(value) : defaultValue;
		}

		public static string ToStringOrDefault(object value, string defaultValue)
		{
			return (value != null && value != System.DBNull.Value) ? Convert.ToString(value) : defaultValue;
		}

		/// <summary>
		/// Names a type code. Codes 4 and 14, and any code outside 1 to 17, give an empty string.
		/// </summary>
		public static string GetTypeNameForCode(int typeCode)
		{
			int num = typeCode;
			string result;
			switch (num)
			{
			case 1:
				result = "binary";
				return result;
			case 2:
				result = "tinyint";
				return result;
			case 3:
				result = "boolean";
				return result;
			case 4:
				break;
			case 5:
				result = "date";
				return result;
			case 6:
				result = "datetime";
				return result;
			case 7:
				result = "decimal";
				return result;
			case 8:
				result = "double";
				return result;
			case 9:
				result = "UUID";
				return result;
			default:
				switch (num)
				{
				case 10:
					result = "smallint";
					return result;
				case 11:
					result = "integer";
					return result;
				case 12:
					result = "bigint";
					return result;
				case 13:
					result = "object";
					return result;
				case 14:
					break;
				case 15:
					result = "float";
					return result;
				case 16:
					result = "string";
					return result;
				case 17:
					result = "time";
					return result;
				default:
					break;
				}
				break;
			}
			result = "";
			return result;
		}

		/// <summary>
		/// When value.Fw() is 2, the result is a TimeSpan from value.g() taken as ticks. Otherwise
		/// it is the FO() value of lD() when toLocal is set, or of the value itself.
		/// </summary>
		protected internal static object GetTimeSpanOrDate(DateTimeValue value, bool toLocal)
		{
			bool flag = value.Fw() == 2;
			object result;
			if (flag)
			{
				result = new TimeSpan(value.g());
			}
			else
			{
				bool flag2 = toLocal;
				if (flag2)
				{
					result = value.lD().FO();
				}
				else
				{
					result = value.FO();
				}
			}
			return result;
		}

		/// <summary>
		/// Days are 0; the FV, FE, FS and FI values fill hours, minutes, seconds and milliseconds.
		/// </summary>
		protected internal static TimeSpan ToTimeSpan(DateTimeValue value)
		{
			return new TimeSpan(0, value.FV(), value.FE(), value.FS(), value.FI());
		}

		/// <summary>
		/// With asUtc, a DateTime keeps its ticks and is only relabeled as Utc, so 10:00 stays
		/// 10:00. Other values, and the whole non-UTC path, return the provider's value.
		/// </summary>
		protected internal object ReadDateTimeValue(IDataReader reader, int ordinal, bool asUtc)
		{
			object result;
			if (asUtc)
			{
				object value = reader.GetValue(ordinal);
				bool flag = value is DateTime;
				if (flag)
				{
					result = new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
				}
				else
				{
					result = value;
				}
			}
			else
			{
				result = reader.GetValue(ordinal);
			}
			return result;
		}

		/// <summary>
		/// Returns the table of the column at index in the node's column list, through node.xl with
		/// the column's bN().u() or null. Null when node is null or the index fails the C() bound
		/// check.
		/// </summary>
		protected internal static QueryField GetTableAt(IQueryNode node, int index)
		{
			bool flag = node != null;
			QueryField result;
			if (flag)
			{
				flag = (index < node.bF().C());
				if (flag)
				{
					ColumnBase column = node.bF().t(index);
					result = node.xl((column.bN() == null) ? null : column.bN().u());
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Checks the capabilities a transfer needs and returns, not throws, the first failure.
		/// Under options.B(2) the mode decides: 2 needs DML bit 8, 3 bit 1, 4 DDL bits 7 plus DML
		/// 1, and any other mode DDL 5 plus DML 16. options.B(4) adds DML 4. With options.O
		/// non-zero, the backup flags add DDL 6, or DDL 5 plus DML 1. Mode 2 looks for UPSERT,
		/// absent from the default keywords.
		/// </summary>
		protected internal Exception ValidateTransferMode(int mode, AlterOptions options)
		{
			Exception result;
			if (options.B(2))
			{
				switch (mode)
				{
				case 2:
					if (!HasDmlCapability(8))
					{
						result = new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
						return result;
					}
					break;
				case 3:
					if (!HasDmlCapability(1))
					{
						result = new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
						return result;
					}
					break;
				case 4:
					if (!HasDdlCapability(7) || !HasDmlCapability(1))
					{
						result = new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
						return result;
					}
					break;
				default:
					if (!HasDdlCapability(5) || !HasDmlCapability(16))
					{
						result = new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
						return result;
					}
					break;
				}
			}
			bool flag2 = options.B(4);
			if (flag2)
			{
				bool flag = !HasDmlCapability(4);
				if (flag)
				{
					result = new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
					return result;
				}
			}
			bool flag3 = options.O != 0;
			if (flag3)
			{
				bool flag4 = options.B(1) && options.q(1);
				if (flag4)
				{
					bool flag = !HasDdlCapability(6);
					if (flag)
					{
						result = new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
						return result;
					}
				}
				bool flag5 = options.B(2) && options.n(1);
				if (flag5)
				{
					bool flag = !HasDdlCapability(5) || !HasDmlCapability(1);
					if (flag)
					{
						result = new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
						return result;
					}
				}
			}
			result = null;
			return result;
		}

		protected internal string EscapeSqlString(string text)
		{
			int length = text.Length;
			TextBuilder builder = new TextBuilder(length);
			for (int i = 0; i < length; i++)
			{
				char c = text[i];
				bool flag = c == '\'';
				if (flag)
				{
					builder.NV('\'');
				}
				builder.NV(c);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Turns a metadata direction into the code AddParameter reads: 1 becomes 0, 2 stays 2, 4
		/// becomes 1, 5 becomes 3, and anything else 0. A RETURN_VALUE declared with 5 thus becomes
		/// 3 and ends as a ReturnValue parameter.
		/// </summary>
		private static int ToParameterDirectionCode(int direction)
		{
			bool flag = direction == 1;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				flag = (direction == 2);
				if (flag)
				{
					result = 2;
				}
				else
				{
					flag = (direction == 4);
					if (flag)
					{
						result = 1;
					}
					else
					{
						flag = (direction == 5);
						if (flag)
						{
							result = 3;
						}
						else
						{
							result = 0;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Codes that BuildTypeNameArgs treats as numeric: those GetTypeNameForCode names integer,
		/// bigint, smallint, float, double, decimal and tinyint.
		/// </summary>
		private static bool IsNumericType(int typeCode)
		{
			return typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 2;
		}

		/// <summary>
		/// Codes treated as temporal: those GetTypeNameForCode names time, date and datetime.
		/// </summary>
		private static bool IsTemporalType(int typeCode)
		{
			return typeCode == 17 || typeCode == 5 || typeCode == 6;
		}

		/// <summary>
		/// Finds declared parameters for procedure-path binding. The procedure name comes from the
		/// call text for id 4, or otherwise from the table of sql.cx() or sql.cU(). Depending on
		/// the validatestoredprocedureparameters setting, or when no name is found, it returns an
		/// array of nulls as long as the parameter list. AddSpParam then falls back to value names
		/// and positions.
		/// </summary>
		private ScanSettings[] GetProcedureParameterInfos(SessionContext session, DataValueCollection parameters)
		{
			bool flag = parameters == null || parameters.C() == 0;
			ScanSettings[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = !StringUtil.QX(GetConnectionSetting("validatestoredprocedureparameters"), true);
				if (flag)
				{
					result = new ScanSettings[parameters.C()];
				}
				else
				{
					string text = null;
					string text2 = null;
					string text3 = null;
					SqlText sql = session.GetSession();
					flag = (session.GetId() == 4);
					QueryField field;
					if (flag)
					{
						field = ColumnRefHelper.q(new TokenReader(sql.g()));
						text = field.GetSchemaName();
						text2 = field.GetTableName();
						text3 = field.GetColumnName();
					}
					else
					{
						flag = (session.GetSession().cx() != null);
						if (flag)
						{
							field = sql.cx().bs();
							text = field.GetSchemaName();
							text2 = field.GetTableName();
							text3 = field.GetColumnName();
						}
						else
						{
							flag = (sql.cU() != null);
							if (flag)
							{
								field = sql.cU().bs();
								text = field.GetSchemaName();
								text2 = field.GetTableName();
								text3 = field.GetColumnName();
							}
						}
					}
					flag = (text3 != null);
					if (flag)
					{
						result = GetProcedureParameters(text, text2, text3);
					}
					else
					{
						result = new ScanSettings[parameters.C()];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Turns DataConnection settings into driver settings. Every setting is copied under its
		/// StringUtil.ck key for BuildConnectionString. Selected settings are then carried over
		/// under the names OpenConnection reads, such as convertdatetimetogmt as storegmtdatetime
		/// and cachecommandtimeout as commandtimeout. The result wraps the current connectionInfo
		/// in a DriverSettings.
		/// </summary>
		private AdapterOptions CreateCacheConnectionInfo(DataConnection source)
		{
			SynchronizedTable<string, string> properties = new SynchronizedTable<string, string>();
			TypedList<string> names = source.GetSettingNames();
			using (Cursor2<string> cursor = names.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					string name = cursor.Current;
					string text = source.GetSetting(name);
					properties.Swap(StringUtil.ck(name), text);
				}
			}
			string text2 = BuildConnectionString(properties);
			HeaderCollection settings = new HeaderCollection();
			SetOrRemove(settings, "storegmtdatetime", source.GetSetting("convertdatetimetogmt"));
			SetOrRemove(settings, "datetimestringformat", source.GetSetting("DateTimeStringFormat"));
			SetOrRemove(settings, "booleanasbit", source.GetSetting("BooleanAsBit"));
			SetOrRemove(settings, "querypassthrough", source.GetSetting(""));
			SetOrRemove(settings, "ignoretypeerrors", source.GetSetting("ignoretypeerrors"));
			SetOrRemove(settings, "connectionstring", text2);
			SetOrRemove(settings, "commandtimeout", source.GetSetting("cachecommandtimeout"));
			return new DriverSettings(settings, connectionInfo);
		}

		/// <summary>
		/// Keys are lower-cased, and a null value removes the key instead of storing null.
		/// </summary>
		private static void SetOrRemove(HeaderCollection settings, string name, string value)
		{
			string text = name.ToLower();
			bool flag = value == null;
			if (flag)
			{
				bool flag2 = settings.ContainsKey(text);
				if (flag2)
				{
					settings.Remove(text);
				}
			}
			else
			{
				settings.C(text, value);
			}
		}

		/// <summary>
		/// For names over a positive maxLength, the head is StringUtil2.C(name, 0, maxLength - 5)
		/// followed by "_" and four hex digits of the name's hash modulo 65535. The suffix is five
		/// characters, so with maxLength 30 the head call gets 25.
		/// </summary>
		protected internal static string TruncateName(string name, int maxLength)
		{
			bool flag = maxLength > 0 && name.Length > maxLength;
			string result;
			if (flag)
			{
				string text = "_" + ((uint)name.GetHashCode() % 65535u).ToString("X4");
				int length = maxLength - text.Length;
				name = StringUtil2.C(name, 0, length) + text;
			}
			result = name;
			return result;
		}

		/// <summary>
		/// Static form of ShortenTableName with an explicit limit; TruncateName leaves the name
		/// unchanged for limits of 0 or below.
		/// </summary>
		protected internal static QueryField ShortenTableNameOf(QueryField table, int maxLength)
		{
			string text = table.GetColumnName();
			bool flag = text.Length > maxLength;
			QueryField result;
			if (flag)
			{
				text = TruncateName(text, maxLength);
				flag = table.HasDifferentAlias();
				if (flag)
				{
					result = new QueryField(table.GetSchemaName(), table.GetTableName(), text, table.GetAlias(), table.GetTableRef(), table.GetParentField(), table.GetNestedQuery(), table.GetGroupSpec(), table.GetAggregateSpec(), table.GetSortSpec());
				}
				else
				{
					result = new QueryField(table.GetSchemaName(), table.GetTableName(), text, null, table.GetTableRef(), table.GetParentField(), table.GetNestedQuery(), table.GetGroupSpec(), table.GetAggregateSpec(), table.GetSortSpec());
				}
			}
			else
			{
				result = table;
			}
			return result;
		}

		/// <summary>
		/// Attaches method to the named event of target. The delegate is created through Delegate's
		/// non-public CreateDelegateNoSecurityCheck and given the method through
		/// MulticastDelegate's StoreDynamicMethod, both found by reflection. If the event or either
		/// method cannot be found, null is returned and nothing is attached.
		/// </summary>
		private RowUpdatedBinding AttachEventHandler(object target, string eventName, object handlerTarget, MethodInfo method)
		{
			RowUpdatedBinding binding = new RowUpdatedBinding();
			binding.Event = target.GetType().GetEvent(eventName);
			bool flag = binding.Event == null;
			RowUpdatedBinding result;
			if (flag)
			{
				result = null;
			}
			else
			{
				Type eventHandlerType = binding.Event.EventHandlerType;
				flag = (method == null);
				if (flag)
				{
					result = null;
				}
				else
				{
					MethodInfo createMethod = typeof(Delegate).GetMethod("CreateDelegateNoSecurityCheck", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, CallingConventions.Any, new Type[]
					{
						typeof(Type),
						typeof(object),
						typeof(RuntimeMethodHandle)
					}, null);
					flag = (createMethod == null);
					if (flag)
					{
						result = null;
					}
					else
					{
						binding.Handler = (MulticastDelegate)createMethod.Invoke(null, new object[]
						{
							eventHandlerType,
							handlerTarget,
							method.MethodHandle
						});
						Type delegateType = typeof(MulticastDelegate);
						MethodInfo storeMethod = delegateType.GetMethod("StoreDynamicMethod", BindingFlags.Instance | BindingFlags.NonPublic);
						flag = (storeMethod == null);
						if (flag)
						{
							result = null;
						}
						else
						{
							storeMethod.Invoke(binding.Handler, new object[]
							{
								method
							});
							binding.Event.AddEventHandler(target, binding.Handler);
							result = binding;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Does nothing for a null binding, which is what AttachEventHandler returns when it
		/// attached nothing.
		/// </summary>
		private void DetachEventHandler(object target, RowUpdatedBinding binding)
		{
			bool flag = binding == null;
			if (!flag)
			{
				binding.Event.RemoveEventHandler(target, binding.Handler);
			}
		}
	}
}
