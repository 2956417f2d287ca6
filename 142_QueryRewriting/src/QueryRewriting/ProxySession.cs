/*
 * Keeps a tree of DataSource entries keyed by AmZ.b of a table name. Register stores a source or
 * forwards an object to DataSource.Store, Collect gathers results through DataSource.Dispatch, and
 * Update drops sources or forwards invalidation to DataSource.Apply. The first Register records
 * ArrayCopier.S() in startedAt, which IsExpired measures against until ResetTimestamp clears it.
 * State and the shared options decide when Collect answers from stored entries instead of
 * returning null.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class ProxySession
	{
		public AmR State = AmR.Unfilled;

		/// <summary>
		/// -1 means no Register since construction or the last ResetTimestamp, and IsExpired then
		/// reports false.
		/// </summary>
		private long startedAt = -1;
		private ProxyOptions options;
		private SyncOrderedMap sources;

		public ProxySession(ProxyOptions tableManager)
		{
			this.options = tableManager;
			this.startedAt = -1;
			this.sources = new SyncOrderedMap();
		}

		public void Update(Ame tableType, string tableName, string likePattern, string escapeCharacter)
		{
			if (tableType == Ame.none)
			{
				if (tableName == null)
				{
					// A null name with type none clears all sources and also resets the states in
					// the shared options.
					this.options.ResetStates();
					this.sources = new SyncOrderedMap();
					this.State = AmR.Unfilled;
				}
				else
				{
					string key = AmZ.b(tableName);
					if (this.sources.ContainsKey(key))
					{
						SyncOrderedMap copy = this.sources.Clone();
						copy.Remove(key);
						this.sources = copy;
						this.State = AmR.Updated;
					}
				}
			}
			else
			{
				if (tableName == null)
				{
					foreach (DataSource source in this.Snapshot())
					{
						// likePattern and escapeCharacter arrive in DataSource.Apply as its name
						// and pattern, so likePattern selects the catalog there.
						source.Apply(tableType, likePattern, escapeCharacter);
					}
				}
				else
				{
					DataSource source = this.Find(tableName);
					if (source != null)
					{
						source.Apply(tableType, likePattern, escapeCharacter);
					}
				}
			}
		}

		public void ResetTimestamp()
		{
			startedAt = -1;
		}

		public DataSource Find(string tableName)
		{
			DataSource found = null;
			string key = AmZ.b(tableName);
			if (sources.ContainsKey(key))
			{
				found = (DataSource)sources.Get(key);
			}

			return found;
		}

		public ItemList<DataSource> Snapshot()
		{
			ItemList<DataSource> snapshot = new ItemList<DataSource>();
			lock (sources)
			{
				System.Collections.IDictionaryEnumerator entries = sources.GetEnumerator();
				while (entries.MoveNext())
				{
					snapshot.Add((DataSource)entries.Value);
				}
			}

			return snapshot;
		}

		public void Register(Ame tableType, string tableName, string like, string escape, object Table)
		{
			string key = AmZ.b(tableName);
			// Only the first Register after construction or ResetTimestamp sets the start value.
			if (startedAt < 0)
			{
				startedAt = ArrayCopier.S();
			}

			if (tableType == Ame.none)
			{
				// With type none the object itself is the DataSource and replaces any source
				// stored under the key.
				if (sources.ContainsKey(key))
				{
					sources.Remove(key);
				}
				sources.Add(key, (DataSource)Table);
			}
			else
			{
				DataSource source;
				if (sources.ContainsKey(key))
				{
					source = (DataSource)sources.Get(key);
					source.Store(tableType, like, escape, Table);
				}
				else
				{
					// An unknown table name gets a new DataSource built from that name before the
					// object is stored in it.
					source = new DataSource(new ColumnInfo(tableName, null), this.options);
					source.Store(tableType, like, escape, Table);
					sources.Add(key, source);
				}
			}
		}

		public ItemList<object> Collect(Ame tableType, string tableName, string like, string escape, string[] columns)
		{
			ItemList<DataSource> matches = new ItemList<DataSource>();
			ItemList<object> result;
			if (tableName == null)
			{
				matches.U(this.Snapshot());
			}
			else
			{
				DataSource found = this.Find(tableName);
				if (found != null)
				{
					matches.Add(found);
				}
			}

			if (Ame.none == tableType)
			{
				// A full listing, or a name with no match, returns null unless State is Attempted.
				if (tableName == null && this.State != AmR.Attempted)
				{
					result = null;
				}
				else if (matches.sC() == 0 && this.State != AmR.Attempted)
				{
					result = null;
				}
				else
				{
					ItemList<object> collected = new ItemList<object>();
					foreach (DataSource source in matches)
					{
						collected.Add(source.GetSource());
					}
					result = collected;
				}
			}
			else
			{
				// When tables are asked for and the options' TableState is Attempted, these checks
				// are skipped and each matched source is dispatched.
				if (this.options.TableState != AmR.Attempted || tableType != Ame.tables)
				{
					if (tableName == null && this.State != AmR.Attempted)
					{
						return null;
					}

					if (matches.sC() == 0)
					{
						return null;
					}
				}

				ItemList<object> collected = new ItemList<object>();
				foreach (DataSource source in matches)
				{
					ItemList<object> items = source.Dispatch(tableType, like, escape, columns);
					if (items == null)
					{
						// A null from any source makes the whole result null.
						return null;
					}
					collected.U(items);
				}
				result = collected;
			}
			return result;
		}

		public bool IsExpired(int timeout)
		{
			bool expired = false;

			if ((startedAt >= 0) && (timeout >= 0))
			{
				long elapsed = ArrayCopier.S() - startedAt;
				// Example: a timeout of 30 gives a threshold of 30000, so expiry needs a
				// difference above 30000 between ArrayCopier.S() readings; a negative timeout
				// never expires.
				expired = elapsed > (timeout * 1000);
			}

			return expired;
		}
	}
}
