/*
 * Moves a table aside as a backup and back again, driven by a two-value state inherited from
 * BackupTableManager. CreateBackup acts only in StateCreated: it runs ExecuteCreateTable on the
 * derived backup name, then ExecuteAlterTable from the table to that name, and moves to
 * StatePending. RestoreBackup acts only in StatePending and reverses the pair, ending in
 * StateCreated. Calls made in the wrong state return silently.
 */
using System;

namespace QueryEngine
{
	internal sealed class TableBackupRecorder : BackupTableManager
	{
		public TableBackupRecorder(RealDbConnectionBase context, ILogSink log) : base(context, log)
		{
		}

		public override void CreateBackup(QueryField table)
		{
			// Returns without work unless state is StateCreated, so a second CreateBackup before
			// any restore does nothing.
			if (!this.HasState(BackupTableManager.StateCreated))
			{
				return;
			}
			QueryField backupTable = BackupTableManager.MakeBackupName(table);
			try
			{
				SqlStatements.ExecuteCreateTable(this.Context, backupTable);
			}
			catch (Exception ex)
			{
				Exception error = ex;
				// A failure here is only logged at level 5 and swallowed, so the rename below is
				// still attempted.
				if (this.Log != null)
				{
					this.Log.LogListDetail(5, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for backup. Error: {1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(error),
						"SQL ",
						"Transc"
					}, "SQL ", "Transc");
				}
			}
			try
			{
				SqlStatements.ExecuteAlterTable(this.Context, table, backupTable);
				// State changes only after the rename succeeds; on failure it stays StateCreated
				// and the exception is rethrown.
				this.state = BackupTableManager.StatePending;
			}
			catch (Exception ex2)
			{
				Exception error2 = ex2;
				if (this.Log != null)
				{
					this.Log.LogListDetail(2, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to rename the table '{0}' for backup. Error: {1}", new string[]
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
				// Unlike in CreateBackup, a failure of this first step is rethrown, so the rename
				// back is never attempted.
				SqlStatements.ExecuteCreateTable(this.Context, table);
			}
			catch (Exception ex)
			{
				Exception error = ex;
				if (this.Log != null)
				{
					this.Log.LogListDetail(5, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to drop the table '{0}' for restoration. Error: {1}", new string[]
					{
						table.GetQualifiedName(),
						StringUtil.vb(error),
						"SQL ",
						"Transc"
					}, "SQL ", "Transc");
				}
				throw;
			}
			QueryField backupTable = BackupTableManager.MakeBackupName(table);
			try
			{
				SqlStatements.ExecuteAlterTable(this.Context, backupTable, table);
				this.state = BackupTableManager.StateCreated;
			}
			catch (Exception ex2)
			{
				Exception error2 = ex2;
				if (this.Log != null)
				{
					this.Log.LogListDetail(2, "", "[" + this.Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[]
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
