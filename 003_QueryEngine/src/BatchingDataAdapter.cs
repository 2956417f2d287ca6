/*
 * Adds batch support to a DbDataAdapter by passing each queued command to a page tracker and
 * reading per-command results back from it. InitializeBatching must run first, because it creates
 * the command list and the tracker. AddToBatch keeps the command locally and hands its hashed text
 * and parameters to the tracker. ClearBatch resets both, and TerminateBatching drops them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine {
	internal abstract class BatchingDataAdapter : DbDataAdapter {
		private IPageTracker tracker;
		private IList<IDbCommand> commands;

		protected abstract SchemaProviderBase GetSettings();

		protected override void InitializeBatching() {
			commands = new List<IDbCommand>();
			string className = ConnectorRegistry.Settings.s(SettingKey.bgs, null);
			SchemaProviderBase connect = GetSettings();
			if (connect != null) {
				// Only the setting "General", in any case, selects QueryRunnerProxy; any other
				// value, or none, selects BatchExecutor.
				if (className != null && className.Equals("General", StringComparison.InvariantCultureIgnoreCase)) {
					tracker = new QueryRunnerProxy(connect.GetConnection());
				}
				else {
					tracker = new BatchExecutor(connect.GetConnection());
				}
			}
		}

		protected override int AddToBatch(IDbCommand command) {
			commands.Add(command);
			// The cast requires every batched command to be a BatchableCommand; any other
			// IDbCommand throws InvalidCastException.
			List<QueryParameter> parameters = ((BatchableCommand)command).GetBatchParameters();
			tracker.TrackWithRows(CacheQuery.h(command.CommandText), (ResultList<QueryParameter>)parameters);
			// The identifier is the command's zero-based position in the tracker: after the first
			// add the count is 1, so the identifier is 0.
			return tracker.GetPageCount() - 1;
		}

		protected override void ClearBatch() {
			commands.Clear();
			tracker.Reset();
		}

		protected override int ExecuteBatch() {
			// The batch total is the sum of the values the tracker returns from GetPageIndexes.
			int[] array = this.tracker.GetPageIndexes();
			int num = 0;
			foreach (int num2 in array) {
				num += num2;
			}
			return num;
		}

		protected override void TerminateBatching() {
			tracker = null;
			commands = null;
		}

		/// <summary>
		/// The identifier is checked against the tracker's page count, but the parameter is read
		/// from the locally kept command; a command with no parameter collection rejects every
		/// index.
		/// </summary>
		protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex) {
			ValidateCommandIdentifier(commandIdentifier);
			IDbCommand dbCommand = this.commands[commandIdentifier];
			int num = (dbCommand.Parameters != null) ? dbCommand.Parameters.Count : 0;
			if (parameterIndex < 0 || parameterIndex >= num) {
				throw new ArgumentOutOfRangeException("parameterIndex");
			}
			return (IDataParameter)dbCommand.Parameters[parameterIndex];
		}


		protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error) {
			// Row count and error both come from the tracker for that identifier, and the method
			// always returns true.
			recordsAffected = tracker.GetPageSize(commandIdentifier);
			error = tracker.GetPageError(commandIdentifier);
			return true;
		}

		private void ValidateCommandIdentifier(int n) {
			if (n < 0 || n >= tracker.GetPageCount()) {
				throw new ArgumentOutOfRangeException("commandIdentifier");
			}
		}
	}
}
