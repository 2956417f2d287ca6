/*
 * Keeps a table's backup name and a flag state that decides whether the backup table may be
 * dropped, leaving the actual backup and restore to subclasses. The static helper runs single SQL
 * statements (drop, rename, delete all rows, copy all rows) through the schema provider, with
 * names quoted in square brackets. It also finds a column's position by name.
 */
using System;
using System.Data.Common;

namespace DataProvider
{
	// Database operations.
	internal abstract class BackupCleanerBase
	{
		protected internal SchemaProviderBase database;
		protected internal ILogger logger;
		protected internal int activeFlags;
		// The name a backup table was created under, when the subclass creates one; null uses the
		// name from GetBackupTableName.
		protected internal TableRef createdBackupTable;

		public static readonly int FlagBackup = 1;
		public static readonly int FlagRestore = 2;


		public BackupCleanerBase(SchemaProviderBase db, ILogger lg)
		{
			this.database = db;
			this.logger = lg;
			this.activeFlags = FlagBackup;
		}


		public void DropBackupTable(TableRef tableName)
		{
			// Without the restore bit nothing is dropped, so at the starting value of 1 this
			// returns at once.
			if (!this.IsFlagSet(FlagRestore))
			{
				return;
			}
			TableRef backupName = this.createdBackupTable ?? GetBackupTableName(tableName);
			try
			{
				SqlTableHelper.DropTable(this.database, backupName);
				// Reached only after the drop succeeds; a failed drop leaves the restore bit set,
				// so a later call tries again.
				this.activeFlags = FlagBackup;
			}
			catch (Exception exception)
			{
				// Failures are logged when a logger exists and are otherwise swallowed; the caller
				// never sees the exception.
				if (this.logger != null)
				{
                    this.logger.n(2, "", "Unable to drop the backup table of '{0}'. Error: {1}", new string[] { tableName.f(), NameUtil.Ag(exception) });
				}
			}
		}

		public bool IsFlagSet(int type)
		{
			// Tests for any shared bit: with activeFlags 3, both 1 and 2 give true; with 1, asking
			// for 2 gives 0 and so false.
			bool flag = (type & this.activeFlags) > 0;
			return flag;
		}

		public abstract void BackupTable(TableRef tableName);

		protected internal static TableRef GetBackupTableName(TableRef tn)
		{
			// Keeps the first two parts of the name and appends a fixed suffix to the last part.
			TableRef backupName = new TableRef(tn.D(), tn.q(), string.Concat(tn.A(), "(evdefen_backup_table)"));
			return backupName;
		}

		public abstract void RestoreTable(TableRef tableName);
	}


	internal sealed class SqlTableHelper
	{

		public SqlTableHelper()
		{
		}

		public static bool NamesEqual(string sourceValue, string targetValue, bool ignoreCase)
		{
			bool flag;
			if (!ignoreCase)
			{
				flag = NameUtil.TF(sourceValue, targetValue);
			}
			else
			{
				// In this branch a null matches only another null, and any other pair goes through
				// string Equals.
				flag = (sourceValue == null ? targetValue == null : sourceValue.Equals(targetValue));
			}
			return flag;
		}

		public static int FindColumnIndex(ColumnInfo[] columnMetadatas, string keyName, bool ignoreCase)
		{
			// index always moves with i, so the result is the zero-based position of the first
			// matching column, or -1 when none matches or the array is empty.
			int index = 0;
			ColumnInfo[] columns = columnMetadatas;
			int i = 0;
			while (i < (int)columns.Length)
			{
				ColumnInfo column = columns[i];
				if (!NamesEqual(keyName, column.X(), ignoreCase))
				{
					index++;
					i++;
				}
				else
				{
					int found = index;
					return found;
				}
			}
			return -1;
		}

		public static void DropTable(SchemaProviderBase db, TableRef tn)
		{
			TextBuilder builder = new TextBuilder();
			builder.tx("DROP TABLE ").tx(tn.s('[', ']'));
			CommandRequest request = new CommandRequest(CommandText.r(builder.ToString()), 1);

			IRecordCursor cursor = null;
			try
			{
				cursor = db.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					// Close errors are swallowed so they cannot replace an exception thrown by
					// ExecuteQuery.
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public static void RenameTable(SchemaProviderBase db, TableRef tn, TableRef newTN)
		{
			// Only the last name part of newTN is used, in brackets, while the source name is the
			// full bracketed form.
			string sql = string.Concat(new string[] { "ALTER TABLE ", tn.s('[', ']'), " RENAME TO [", newTN.A(), "]" });
			CommandRequest request = new CommandRequest(CommandText.r(sql), 1);
			IRecordCursor cursor = null;
			try
			{
				cursor = db.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					cursor.Close();
				}
			}
		}



		public static void DeleteAllRows(SchemaProviderBase db, TableRef tn)
		{
			string sql = string.Concat("DELETE FROM ", tn.s('[', ']'));
			CommandRequest request = new CommandRequest(CommandText.r(sql), 1);

			IRecordCursor cursor = null;
			try
			{
				cursor = db.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public static void CopyTableRows(SchemaProviderBase db, TableRef tn, TableRef newTN)
		{
			// SELECT * copies by position, so both tables need the same column count and order.
			string sql = string.Concat(new string[] { "INSERT INTO ", newTN.s('[', ']'), " SELECT * FROM ", tn.s('[', ']') });
			CommandRequest request = new CommandRequest(CommandText.r(sql), 1);

			IRecordCursor cursor = null;
			try
			{
				cursor = db.ExecuteQuery(request, new QueryParameters(), 0);
			}
			finally
			{
				if (cursor != null)
				{
					try
					{
						cursor.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
