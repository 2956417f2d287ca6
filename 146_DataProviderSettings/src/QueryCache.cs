/*
 * Tracks cached tables by lower-cased name together with their creation times. Tables are filled
 * through a generated CACHE statement, or rows are deleted from them. A table is dropped when it
 * is stale, when it yields no rows, or when a query against it fails. EnsureCached reuses a table
 * only in mode 0 with an unexpired entry; otherwise it drops and repopulates. Dispatch and
 * GetCachedTableNames lock one static object shared by all instances. Adding an entry starts a
 * scheduler that hands expired names to Invalidate every 15 seconds, and ClearAll stops it.
 */
using System;
namespace DataProviderSettings
{
	internal class QueryCache
	{
		private bool useConnectionExpiry = true;
		private int defaultExpiry = -1;
		private ColumnMap<string, CacheEntry> entries = new ColumnMap<string, CacheEntry>();
		private ExpiryScheduler scheduler = null;
		private QueryCache()
		{
			scheduler = new ExpiryScheduler(this);
		}

		/// <summary>
		/// Every exception is swallowed, so callers, including the timer callback, see no error.
		/// </summary>
		public void Invalidate(string a)
		{
			try
			{
				Dispatch(1, (object)a);
			}
			catch (Exception e)
			{
			}
		}

		public string[] GetCachedTableNames()
		{
			RowList<string> a = new RowList<string>();
			// Names are copied under the lock so that the scheduler works on a snapshot.
			lock (syncRoot)
			{
				IMetaObject e = entries.GetKeys();
				while (e.HasNext())
				{
					a.Add((string)e.Next());
				}
			}

			return a.ToArray(typeof(string));
		}

		public CacheEntry GetEntry(string a)
		{
			CacheEntry e = entries.Get(a.ToLower());
			return e;
		}

		private bool Contains(string a)
		{
			bool e = entries.ContainsKey(a.ToLower());
			return e;
		}

		/// <summary>
		/// Mode 3 deletes the rows matching the query's filter when the table exists. Mode 2 caches
		/// the query's own statement, and any other mode caches the whole table with FullTable set.
		/// Names are bracketed with ] doubled, so sch]x becomes [sch]]x]. Only a positive row count
		/// adds the entry with lifetime j and returns true; otherwise the table is dropped.
		/// </summary>
		private bool Populate(ProviderContext a, int e, StatementBase g, int j)
		{
			ParsedStatement l = g.GetQuery();
			if (a == null || l.AsSelectModel() == null)
			{
				return false;
			}

			string m = l.AsSelectModel().GetTable().GetName();
			string p = l.AsSelectModel().GetTable().GetSchema();
			IDocumentContext q = null;
			IRowSet s = null;
			int t = 0;
			try
			{
				if (e == 3)
				{
					if (ColumnFactory.TableExists(a, new ClientInfo(m)))
					{
						CommandBase w = l.GetStatement();
						DeleteCommand y = new DeleteCommand(null);
						y.SetTable(w.GetTable());
						y.SetFilter(w.GetFilter());
						q = a.Prepare(new CommandRequest(ParsedStatement.Parse(RequestSender.GetDefault().Format(y)), 1));
						s = a.Execute(q, g.GetParameters(), 0);
						t = s.GetSourceRowCount();
					}
					else
					{
						t = 0;
					}
				}
				else
				{
					int ab = 58;
					int ac = 0;
					ParsedStatement aa;
					if (e == 2)
					{
						aa = ParsedStatement.Parse("CACHE " + RequestSender.GetDefault().Format(l.GetStatement()));
					}
					else
					{
						aa = ParsedStatement.Parse("CACHE SELECT * FROM " + (!KeywordHelper.IsNullOrEmpty(p) ? "[" + p.Replace("]", "]]") + "]." : "") + "[" + m.Replace("]", "]]") + "]");
						ac = 1;
					}

					SqlCacheStatement ad = new SqlCacheStatement(false);
					ad.Attach(g.GetConnection());
					ad.SetQuery(aa);
					ad.SetParameterMode(1);
					ad.ResolveSchemaInfo();
					ad.SetPrimaryDataAccess(a);
					ad.CacheOptions.CacheMode = ab;
					ad.CacheOptions.FullTable = ac;
					ad.CacheOptions.Timeout = 0;
					s = ad.Execute(g.GetParameters());
					t = s.GetSourceRowCount();
				}
			}
			finally
			{
				if (s != null)
				{
					try
					{
						s.CloseSource();
					}
					catch (Exception ae)
					{
					}
				}

				if (q != null)
				{
					try
					{
						q.Detach();
					}
					catch (Exception ae)
					{
					}
				}
			}

			if (t <= 0)
			{
				this.Drop(a, m);
				return false;
			}

			AddEntry(m, j);
			return true;
		}

		private void AddEntry(string a, int e)
		{
			entries.Put(a.ToLower(), new CacheEntry(e));
			scheduler.Start();
		}

		private object Dispatch(int a, object e)
		{
			lock (syncRoot)
			{
				StatementBase g = (StatementBase)e;
				SageConnection j = g.GetConnection();
				ConnectionCache m = j.GetConnectionCache();
				ProviderContext l = null;
				switch (a)
				{
					default:
					{
						l = m.Acquire(true).GetContext();
						return ExecuteCached(l, a, e);
					}

					case 1:
					{
						l = m.Acquire(false).GetContext();
						string p = (string)e;
						this.Drop(l, p);
						break;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when the cache cannot be ensured. A failing cached query drops the table,
		/// so the next call repopulates it.
		/// </summary>
		private object ExecuteCached(ProviderContext a, int e, object g)
		{
			StatementBase j = (StatementBase)g;
			ParsedStatement l = j.GetQuery();
			string m = l.AsSelectModel().GetTableName();
			bool p = this.EnsureCached(a, j, e);
			if (!p)
			{
				return null;
			}

			try
			{
				object s = a.Execute(a.Prepare(new CommandRequest(l, 1)), j.GetParameters(), 0);
				return s;
			}
			catch (Exception t)
			{
				this.Drop(a, m);
			}

			return null;
		}

		/// <summary>
		/// Only tracked tables are dropped, and a failed drop clears every entry. Once no entries
		/// remain, ClearAll also stops the scheduler.
		/// </summary>
		private void Drop(ProviderContext a, string e)
		{
			if (a == null)
			{
			}
			else
			{
				if (entries.ContainsKey(e.ToLower()))
				{
					try
					{
						ColumnFactory.DropTable(a, new ClientInfo(e));
					}
					catch (Exception k)
					{
						this.ClearAll();
					}

					entries.Remove(e.ToLower());
				}

				if (entries.Count() <= 0)
				{
					this.ClearAll();
				}
			}
		}

		private bool EnsureCached(ProviderContext a, StatementBase e, int g)
		{
			RestrictionBag j = e.GetQuery().AsSelectModel();
			SageConnection l = e.GetConnection();
			ConnectionCache m = l.GetConnectionCache();
			// The connection cache's default lifetime is used unless useConnectionExpiry is off;
			// in that case it is defaultExpiry, which starts at -1 (never expire).
			int p = useConnectionExpiry ? m.GetDefaultExpiry() : defaultExpiry;
			CacheEntry q;
			// Only mode 0 may reuse an existing entry; every other mode repopulates.
			if (g == 0 && Contains(j.GetTableName()))
			{
				q = GetEntry(j.GetTableName());
				if (!q.IsExpired(p))
				{
					return true;
				}

				this.Drop(a, j.GetTableName());
			}

			bool s = Populate(a, g, e, p);
			return s;
		}

		private void ClearAll()
		{
			scheduler.Stop();
			entries.Clear();
		}

		private static ColumnMap<string, QueryCache> instances = new ColumnMap<string, QueryCache>();
		private static object syncRoot = new object();
	}

	internal sealed class ExpiryScheduler
	{
		private QueryCache cache;
		private System.Threading.Timer timer = null;
		public ExpiryScheduler(QueryCache a)
		{
			cache = a;
		}

		public void Start()
		{
			if (timer != null)
			{
				return;
			}

			// Fires at once and then every 15000 ms; Start does nothing while a timer exists.
			timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTick), null, 0, 15000);
		}

		private void RemoveExpired()
		{
			string[] a = cache.GetCachedTableNames();
			foreach (string b in a)
			{
				CacheEntry entry = cache.GetEntry(b);
				// Checks against the entry's own stored lifetime, not the connection default that
				// EnsureCached uses.
				if (entry != null && entry.IsExpired())
				{
					cache.Invalidate(b);
				}
			}
		}

		public void Stop()
		{
			if (timer != null)
			{
				timer.Dispose();
			}

			timer = null;
		}

		private void OnTick(object a)
		{
			RemoveExpired();
		}
	}
}
