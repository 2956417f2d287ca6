/*
 * Keeps a bit-flag state and builds a backup table name by adding a fixed suffix to a target's
 * third name part. Subclasses supply CreateBackup and RestoreBackup. DropBackupTable acts only
 * while state has the StatePending bit. It runs SqlStatements.ExecuteCreateTable on the backup
 * name, returns state to StateCreated on success, and logs and swallows any failure.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
	internal abstract class BackupTableManager
	{
		protected internal RealDbConnectionBase Context;
		protected internal ILogSink Log;
		public static readonly int StateCreated = 1;
		public static readonly int StatePending = 2;
		protected internal int state;

		protected internal QueryField backupTable;

		public BackupTableManager(RealDbConnectionBase connection, ILogSink log)
		{
			Context = connection;
			Log = log;
			state = StateCreated;
		}

		public abstract void CreateBackup(QueryField tgt);

		public abstract void RestoreBackup(QueryField tbl);


		public void DropBackupTable(QueryField tableName)
		{
			// With state at StateCreated (1), HasState(2) computes 2 & 1 = 0, so the method
			// returns at once.
			if (!HasState(StatePending))
			{
				return;
			}

			if (backupTable == null)
			{
				// The name comes from the argument only when no backup name is stored yet.
				backupTable = MakeBackupName(tableName);
			}

			try
			{
				SqlStatements.ExecuteCreateTable(Context, backupTable);
				state = StateCreated;
			}
			catch (System.Exception er)
			{
				if (Log != null)
				{
					Log.LogListDetail(2, "", "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to drop the backup table of '{0}'. Error: {1}", new string[] { tableName.GetQualifiedName(), StringUtil.vb(er), "SQL ", "Transc" }, "SQL ", "Transc");
				}
			}
		}

		public bool HasState(int val)
		{
			return (val & state) > 0;
		}

		protected internal static QueryField MakeBackupName(QueryField fqtn)
		{
			QueryField bkupTblName = new QueryField(fqtn.GetSchemaName(), fqtn.GetTableName(), fqtn.GetColumnName() + "_evdefen_backup_table_");
			return bkupTblName;
		}
	}
}
