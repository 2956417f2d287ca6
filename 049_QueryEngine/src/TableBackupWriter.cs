/*
 * Keeps a separate backup table next to the original, using the same StateCreated/StatePending
 * guard from BackupTableManager. CreateBackup builds a temp table from the original and runs
 * ExecuteCreateConstraint from the table to that backup, then enters StatePending. RestoreBackup
 * runs ExecuteTableStatement on the original, runs ExecuteCreateConstraint back from the backup,
 * drops the backup and returns to StateCreated. Every failure is logged at level 2 and rethrown.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableBackupWriter : BackupTableManager
	{
		public TableBackupWriter(RealDbConnectionBase context, ILogSink log) : base(context, log)
		{
		}

		public override void CreateBackup(QueryField table)
		{
			if (!this.HasState(BackupTableManager.StateCreated))
			{
				return;
			}
			// The derived name is only a request: the field is overwritten with whatever
			// CreateTempTableFrom returns, and keeps the derived name if that call throws.
			this.backupTable = BackupTableManager.MakeBackupName(table);
			try
			{
				this.backupTable = this.Context.CreateTempTableFrom(table, this.backupTable, true, null);
			}
			catch (Exception ex)
			{
				Exception error = ex;
				if (this.Log != null)
				{
					this.Log.LogListDetail(2, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(error),
						"SQL ",
						"Transc"
					}, "SQL ", "Transc");
				}
				throw;
			}
			try
			{
				SqlStatements.ExecuteCreateConstraint(this.Context, table, this.backupTable);
				// StatePending is reached only after both steps succeed, so a failure in either
				// leaves state at StateCreated.
				this.state = BackupTableManager.StatePending;
			}
			catch (Exception ex2)
			{
				Exception error2 = ex2;
				if (this.Log != null)
				{
					this.Log.LogListDetail(2, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(error2),
						"SQL ",
						"Transc"
					}, "SQL ", "Transc");
				}
				throw;
			}
		}

		public override void RestoreBackup(QueryField table)
		{
			if (!this.HasState(BackupTableManager.StatePending))
			{
				return;
			}
			try
			{
				SqlStatements.ExecuteTableStatement(this.Context, table);
			}
			catch (Exception ex)
			{
				Exception error = ex;
				if (this.Log != null)
				{
					this.Log.LogListDetail(2, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to clear rows of the original table '{0}'. Error: {1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(error),
						"SQL ",
						"Transc"
					}, "SQL ", "Transc");
				}
				throw;
			}
			try
			{
				// Uses the backupTable field stored by CreateBackup on this instance, not a name
				// derived from table.
				SqlStatements.ExecuteCreateConstraint(this.Context, this.backupTable, table);
				this.DropBackupTable(table);
				// If the merge or the drop throws, state stays StatePending, so RestoreBackup can
				// be called again.
				this.state = BackupTableManager.StateCreated;
			}
			catch (Exception ex2)
			{
				Exception error2 = ex2;
				if (this.Log != null)
				{
					this.Log.LogListDetail(2, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(error2),
						"SQL ",
						"Transc"
					}, "SQL ", "Transc");
				}
				throw;
			}
		}
	}
}
