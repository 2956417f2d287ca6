/*
 * Keeps one static registry of running statements, keyed by a generated id and shared by all
 * threads. Register reuses the entry for the same statement object or creates a new one, and
 * returns its id. Later calls use that id to read or set the flag and to add progress, and Remove
 * drops the entry. Register, GetEntries and the update methods do their work while locking the
 * map. GetEntries returns clones, so callers read a snapshot without holding the lock.
 */
using System;

namespace DataProvider
{
	internal class ProgressTracker2
	{
		private static ConnectionProperties<string, StatementEntry> entries = new ConnectionProperties<string, StatementEntry>();

		public static string Register(DataStatement statement, DateTimeParser started)
		{
			string result;
			lock (ProgressTracker2.entries)
			{
				// Statements are matched by reference, so registering the same statement twice
				// returns the first id.
				StatementEntry entry = ProgressTracker2.FindByStatement(statement);
				bool flag = entry == null;
				if (flag)
				{
					entry = new StatementEntry(statement, started);
					ProgressTracker2.entries.I(entry.Id, entry);
				}
				result = entry.Id;
			}
			return result;
		}

		public static StatementEntry[] GetEntries(string connectionId, string statementId)
		{
			StatementEntry[] result;
			lock (ProgressTracker2.entries)
			{
				RecordList2<StatementEntry> list = new RecordList2<StatementEntry>();
				// One branch looks the id up directly and keeps the entry only if connectionId is
				// null or passes the check; the other branch scans every entry, and a null
				// connectionId or statementId filters nothing.
				bool flag = !StringUtil.vO(statementId);
				if (flag)
				{
					StatementEntry entry = ProgressTracker2.Find(statementId);
					flag = (entry == null || (connectionId != null && !StringUtil.tA(entry.ConnectionId, connectionId)));
					if (!flag)
					{
						// A clone holds the values of Flagged and Progress as they were while the
						// lock was held.
						list.Add(entry.Clone());
					}
				}
				else
				{
					ConnectionStringEnumerator enumerator = ProgressTracker2.entries.Y();
					while (enumerator.ie())
					{
						StatementEntry entry2 = ProgressTracker2.entries.j((string)enumerator.ib());
						flag = (connectionId == null || StringUtil.tA(connectionId, entry2.ConnectionId));
						if (flag)
						{
							flag = (statementId == null || StringUtil.tA(statementId, entry2.Id));
							if (flag)
							{
								list.Add(entry2.Clone());
							}
						}
					}
				}
				result = list.ToArray();
			}
			return result;
		}

		public static bool IsFlagged(string statementId)
		{
			// An id that is null or unknown reads as not flagged.
			if (statementId != null)
			{
				lock (ProgressTracker2.entries)
				{
					StatementEntry entry = ProgressTracker2.Find(statementId);
					bool flag = (entry != null);
					if (flag)
					{
						return entry.Flagged;
					}
				}
			}
			return false;
		}

		public static void SetFlag(string statementId, bool value)
		{
			bool flag = statementId != null;
			if (flag)
			{
				lock (ProgressTracker2.entries)
				{
					StatementEntry entry = ProgressTracker2.Find(statementId);
					flag = (entry != null);
					if (flag)
					{
						entry.Flagged = value;
					}
				}
			}
		}

		public static void AddProgress(string statementId, long amount)
		{
			bool flag = statementId != null;
			if (flag)
			{
				lock (ProgressTracker2.entries)
				{
					StatementEntry entry = ProgressTracker2.Find(statementId);
					flag = (entry != null);
					if (flag)
					{
						// Progress adds up over calls, and amounts for ids not registered or
						// already removed are dropped.
						entry.Progress += amount;
					}
				}
			}
		}

		public static void Remove(string statementId)
		{
			lock (ProgressTracker2.entries)
			{
				bool flag = ProgressTracker2.entries.ContainsKey(statementId);
				if (flag)
				{
					ProgressTracker2.entries.F(statementId);
				}
			}
		}

		/// <summary>
		/// Takes no lock itself; in this class it runs only inside Register's lock.
		/// </summary>
		public static StatementEntry FindByStatement(DataStatement statement)
		{
			ConnectionStringEnumerator enumerator = ProgressTracker2.entries.Y();
			while (enumerator.ie())
			{
				StatementEntry entry = ProgressTracker2.entries.j((string)enumerator.ib());
				bool flag = (object)statement == entry.GetStatement();
				if (flag)
				{
					return entry;
				}
			}
			return null;
		}

		private static StatementEntry Find(string statementId)
		{
			StatementEntry result;
			// Monitor locks are reentrant, so callers that already hold the entries lock can call
			// this.
			lock (ProgressTracker2.entries)
			{
				bool flag = !ProgressTracker2.entries.ContainsKey(statementId);
				if (flag)
				{
					result = null;
				}
				else
				{
					result = ProgressTracker2.entries.j(statementId);
				}
			}
			return result;
		}
	}
}
