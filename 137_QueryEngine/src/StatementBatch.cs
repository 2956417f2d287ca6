/*
 * Runs an array of statements one after another as a single command. Execute runs the statement at
 * currentIndex and wraps its reader in a MultiResultReader, whose NextResultSet calls
 * GetPreparedHandle. That call advances the index and copies the next statement's query, position
 * and flags onto the batch.
 */
using System;

namespace QueryEngine
{
	internal class StatementBatch : QueryCommandBase
	{
		private QueryCommandBase[] statements;
		private MultiResultReader resultReader;
		private int currentIndex = -1;

		public StatementBatch(DataConnection conn, QueryCommandBase[] stmts)
		{
			Connection = conn;
			statements = stmts;
			resultReader = null;
			currentIndex = 0;
		}

		/// <summary>
		/// Once past the end, currentIndex is set to -2, so later calls step only to -1, fail the
		/// range test and return false again.
		/// </summary>
		public bool GetPreparedHandle()
		{
			currentIndex++;
			if (currentIndex > -1 && currentIndex < statements.Length)
			{
				QueryCommandBase stmt = GetConnection();
				CurrentQuery = stmt.GetQuery();
				Position = stmt.GetPosition();
				ExecutionMode = stmt.GetFlags();
				return true;
			}
			CurrentQuery = null;
			currentIndex = -2;
			return false;
		}

		public QueryCommandBase GetConnection()
		{
			if (statements == null)
				return null;
			if (currentIndex >= statements.Length || currentIndex < 0)
				return null;
			return statements[currentIndex];
		}

		public override DataReader Execute(ExecutionContext dominantHint)
		{
			Parameters = dominantHint;
			QueryCommandBase stmt = GetConnection();
			if (stmt == null)
				throw new CdcException("EvdeFenStatement", ErrorFactory2.x("No statement to execute.", new object[0]));
			DataReader rs = stmt.Execute(Parameters);
			resultReader = new MultiResultReader(this, rs);
			return resultReader;
		}

		public override int GetRetryLimit()
		{
			int flags = 0;
			if (statements != null)
			{
				// Every statement's value is combined with bitwise OR, and no statements gives 0.
				foreach (QueryCommandBase s in statements)
					flags |= s.GetRetryLimit();
			}
			return flags;
		}

		/// <summary>
		/// Every statement is released even if some throw, and the first exception is rethrown only
		/// after all have been tried.
		/// </summary>
		public override void Release()
		{
			Exception prev = null;
			if (statements != null)
			{
				foreach (QueryCommandBase s in statements)
				{
					try { s.Release(); }
					catch (Exception x) { if (prev == null) { prev = x; } }
				}
				currentIndex = -1;
				statements = null;
				CurrentQuery = null;
			}
			if (prev != null)
				throw prev;
		}

		protected internal override DataReader ExecuteCore()
		{
			return null;
		}
	}
}
