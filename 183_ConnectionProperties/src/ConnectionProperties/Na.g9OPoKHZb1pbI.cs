/*
 * Writes a DataTable into a SQL Server table through the bulk-copy class of whichever SqlClient
 * assembly the live connection comes from, reached only by reflection. Callers run Initialize
 * first, then SetTableName, and optionally SetColumns and SetTransaction, and finally
 * BulkCopyTable. Each BulkCopyTable call first fills a static cache with the bulk-copy type and
 * its default options value, under a lock, so later writers reuse the lookup. It then builds and
 * configures one bulk-copy instance, writes the rows and closes the instance even when the write
 * fails.
 */
using System;
using System.Reflection;
using System.Data;

using ConnectionProperties;

namespace ConnectionProperties
{
	internal sealed class BulkCopyWriter : Ty
	{
		private SqlServerDataAccess dataAccess;
		private System.Data.Common.DbTransaction transaction;
		/// <summary>
		/// Holds the name already quoted by dataAccess.QuoteTableName and stays null when
		/// SetTableName runs before Initialize.
		/// </summary>
		private string destinationTable;
		/// <summary>
		/// When this is null or empty, no explicit mappings are added and the bulk copy keeps its
		/// default ordinal column mapping.
		/// </summary>
		private ColumnInfo[] columns;
		private SyncOptions options;

		public void Initialize(SqlServerDataAccess access, SyncOptions syncOptions)
		{
			dataAccess = access;
			options = syncOptions;
		}

		public void SetTableName(TableName table)
		{
			// Without a data access object there is nothing to quote with, so the call is silently
			// ignored.
			if(dataAccess != null) destinationTable = dataAccess.QuoteTableName(table);
		}

		public void SetColumns(ColumnInfo[] columnList)
		{
			columns = columnList;
		}

		public string GetDestinationTable()
		{
			return destinationTable;
		}

		public void BulkCopyTable(DataTable table)
		{
			EnsureBulkCopyTypes();
			if(cache == null || !cache.IsLoaded()) {
				throw new QueueException("SQLServerDataAccess", "There is no SqlBulkCopy class in the SqlClient assembly.");
			}

			object bulkCopy = null;
			try
			{
				// Reflection picks the constructor taking the connection from w(), the cached
				// default options and the transaction, which may be null.
				bulkCopy = Activator.CreateInstance(cache.BulkCopyType, new object[] { dataAccess.w(), cache.DefaultOptions, transaction });
				cache.BulkCopyType.GetProperty("DestinationTableName").SetValue(bulkCopy, destinationTable, null);
				cache.BulkCopyType.GetProperty("BulkCopyTimeout").SetValue(bulkCopy, options.t, null);
				cache.BulkCopyType.GetProperty("BatchSize").SetValue(bulkCopy, options.p, null);
				// Each column is mapped to itself by bracketed name, so column Id becomes the
				// mapping from [Id] to [Id].
				if(columns != null && columns.Length > 0) {
					object columnMappings = cache.BulkCopyType.GetProperty("ColumnMappings").GetValue(bulkCopy, null);
					MethodInfo addMethod = cache.BulkCopyType.GetProperty("ColumnMappings").PropertyType.GetMethod("Add", new Type[] { typeof(string), typeof(string) });
					for(int i = 0; i < columns.Length; i++) {
						addMethod.Invoke(columnMappings, new object[] { QuoteIdentifier(columns[i].s()), QuoteIdentifier(columns[i].s()) });
					}
				}

				MethodInfo method = cache.BulkCopyType.GetMethod("WriteToServer", new Type[] { typeof(DataTable) });
				method.Invoke(bulkCopy, new object[] { table });
			}
			catch(System.Reflection.TargetInvocationException invocationException)
			{
				Exception innermost;
				// Reflection wraps the real error, possibly several times, so the loop walks to
				// the last inner exception and rethrows that one.
				for(innermost = invocationException; innermost.InnerException != null; innermost = innermost.InnerException);
				throw innermost;
			} finally {
				// The instance is closed even after a failed write; if construction itself failed,
				// bulkCopy is still null and nothing is closed.
				if(bulkCopy != null) {
					MethodInfo closeMethod = cache.BulkCopyType.GetMethod("Close");
					closeMethod.Invoke(bulkCopy, null);
				}
			}
		}

		public void SetTransaction(System.Data.Common.DbTransaction dbTransaction)
		{
			transaction = dbTransaction;
		}

		public void Flush()
		{
		}

		public string QuoteIdentifier(string identifier)
		{
			// Wraps the name in square brackets, so Order Id becomes [Order Id].
			return "[" + identifier + "]";
		}

		private void EnsureBulkCopyTypes()
		{
			// Double-checked lock: the cheap check skips the lock once loaded, and the second
			// check stops two threads from both doing the lookup.
			if(!cache.IsLoaded()) {
				lock(cache) {
					if(!cache.IsLoaded()) {
						System.Data.Common.DbConnection connection = dataAccess.w();
						if(connection != null) {
							Assembly clientAssembly = connection.GetType().Assembly;
							// The first name that resolves in the connection's assembly wins, so
							// the Microsoft package is preferred over the older System namespace.
							string[] bulkCopyTypeNames = new string[] { "Microsoft.Data.SqlClient.SqlBulkCopy", "System.Data.SqlClient.SqlBulkCopy" };

							for(int i = 0; i < bulkCopyTypeNames.Length; i++) {
								var typeName = bulkCopyTypeNames[i];

								cache.BulkCopyType = clientAssembly.GetType(typeName);
								if(cache.BulkCopyType != null) {
									break;
								}

							}

							Type optionsType = null;
							string[] optionsTypeNames = new string[] { "Microsoft.Data.SqlClient.SqlBulkCopyOptions", "System.Data.SqlClient.SqlBulkCopyOptions" };

							for(int i = 0; i < optionsTypeNames.Length; i++) {
								var typeName = optionsTypeNames[i];

								optionsType = clientAssembly.GetType(typeName);
								if(optionsType != null) {
									break;
								}

							}

							if(optionsType != null) {
								FieldInfo[] optionFields = optionsType.GetFields(BindingFlags.Public | BindingFlags.Static);
								for(int p = 0; p < optionFields.Length; p++) {
									FieldInfo optionField = optionFields[p];

									// Only the public static field whose name matches Default
									// under KR is taken, and the search stops there.
									if(PropertyNameValidator.KR(optionField.Name, "Default")) {
										cache.DefaultOptions = optionField.GetValue(null);
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Shared by every writer in the process, so the reflection lookup happens once per process
		/// unless it fails.
		/// </summary>
		private static BulkCopyCache cache = new BulkCopyCache();
		private sealed class BulkCopyCache
		{
			public Type BulkCopyType;
			public object DefaultOptions;


			public bool IsLoaded()
			{
				// Both parts must be found; a missing type or a missing default field keeps the
				// cache unloaded, and BulkCopyTable then throws.
				return BulkCopyType != null && DefaultOptions != null;
			}
		}
	}
}
