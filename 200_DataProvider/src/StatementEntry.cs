/*
 * Records one running statement for progress tracking. It holds a fixed id, the owning connection
 * id, the query text and the start value, plus Flagged and Progress, which can change. A new entry
 * gets a fresh GUID string as its id, while Clone keeps the id and copies the current flag and
 * progress.
 */
using System;

namespace DataProvider
{
	internal class StatementEntry
	{
		public readonly string Id;

		public readonly string ConnectionId;

		public readonly string QueryText;

		public readonly DateTimeParser Started;

		public bool Flagged;

		public long Progress;

		/// <summary>
		/// Stored as a plain object and compared by reference in ProgressTracker2.FindByStatement.
		/// </summary>
		private readonly object statement;

		public StatementEntry(DataStatement statement, DateTimeParser started)
			:
			this((object)statement, statement.GetDatabase().GetUserConnectionId(), statement.Query.GetText(), StatementEntry.NewId(), started, false, 0L)
		{
		}

		private StatementEntry(object statement, string connectionId, string queryText, string id, DateTimeParser started, bool flagged, long progress)
		{
			this.statement = statement;
			Id = id;
			Started = started;
			Flagged = flagged;
			Progress = progress;
			ConnectionId = connectionId;
			QueryText = queryText;
		}

		public object GetStatement()
		{
			object statement = this.statement;
			return statement;
		}

		public StatementEntry Clone()
		{
			StatementEntry entry = new StatementEntry(this.statement, ConnectionId, QueryText, Id, Started, Flagged, Progress);
			return entry;
		}

		private static string NewId()
		{
			string text = System.Guid.NewGuid().ToString();
			return text;
		}
	}
}
