/*
 * Loads Salesforce object and field descriptions for a list of tables and answers lookups from
 * them. qG reuses both maps when CTT already holds them for the context. Otherwise it registers
 * new empty maps, works out the session id and metadata URL, and submits one COw per group of up
 * to ten names to an hkM pool sized from MaxThreads. It then waits until the pool callbacks have
 * counted every task, and throws if a failure was recorded.
 */
using System;
using System.Threading;

namespace zenrovik
{
	internal class COf : CLf, nu, hhd
	{
		private readonly hkk<string> tableNames;

		private Exception failure = null;

		private XTw<string, string> objectDescriptions = new XTw<string, string>();

		private XTw<string, XTw<string, string>> columnDescriptions = new XTw<string, XTw<string, string>>();

		private int finishedCount = 0;

		public COf(hkk<string> tableNames)
		{
			this.tableNames = tableNames;
		}

		public void qG(XRV c)
		{
			this.afo = c;
			this.objectDescriptions = (XTw<string, string>)CTT.p(this.afo, "ObjectDescriptionsMap");
			this.columnDescriptions = (XTw<string, XTw<string, string>>)CTT.p(this.afo, "ColumnDescriptionsMap");
			bool cached = this.objectDescriptions != null && this.columnDescriptions != null;
			if (!cached)
			{
				this.objectDescriptions = new XTw<string, string>();
				this.columnDescriptions = new XTw<string, XTw<string, string>>();
				// The maps are registered before loading, so a later qG on the same context reuses
				// them even if this load stops partway.
				CTT.D(this.afo, "ObjectDescriptionsMap", this.objectDescriptions);
				CTT.D(this.afo, "ColumnDescriptionsMap", this.columnDescriptions);
				if (fb.hL(this.afo.Lw("sessionid")))
				{
					this.i(this.afo);
				}
				if (fb.hL(this.afo.Lw("metadataServerUrl")))
				{
					this.m = this.afo.Lw("sessionid");
					this.a = fb.nE(fb.ha(this.afo.Lw("serverurl"), COf.djb), "/c/", "/m/");
				}
				else
				{
					this.m = this.afo.Lw("sessionid");
					this.a = this.afo.Lw("metadataServerUrl");
				}
				hkM pool = new hkM(this, fb.hf(this.afo.Lw("MaxThreads"), 5));
				try
				{
					int taskCount = 0;
					int i = 0;
					while (i < this.tableNames.dS())
					{
						hkk<string> group = new hkk<string>();
						int next = i;
						// For example, 25 names give tasks 0, 1 and 2 with 10, 10 and 5 names, and
						// taskCount ends at 3.
						while (next < i + 10 && next < this.tableNames.dS())
						{
							group.Add(this.tableNames.aV(next));
							next++;
						}
						XVs settings = this.afo.jO();
						fb.Or(this.afo.yz(), settings, false);
						pool.Y(new COw(taskCount++, this.afo, settings, this.a, this.m, group, this.objectDescriptions, this.columnDescriptions));
						i = next;
					}
					do
					{
						fb.C(new object(), 20);
					}
					while (this.finishedCount < taskCount);
					if (this.failure != null)
					{
						throw new dM("", fb.qu(this.failure));
					}
				}
				finally
				{
					pool.C();
				}
			}
		}

		public string v(string table)
		{
			// Keys are lower-cased table names, matching what COw stores. Column names are looked
			// up as given, and g returns null for an unknown table.
			table = table.ToLower();
			string result = this.objectDescriptions.Pz(table);
			return result;
		}

		public string g(string table, string column)
		{
			table = table.ToLower();
			string result;
			if (this.columnDescriptions.ContainsKey(table))
			{
				result = this.columnDescriptions.Pz(table).Pz(column);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public string uc()
		{
			string result = null;
			return result;
		}

		public void TS(hXX pool)
		{
		}

		public void TI(hXX pool)
		{
		}

		public void TG(hXX pool)
		{
		}

		public void hk(hXX pool, hhY task)
		{
		}

		public void hf(hXX pool, hhY task)
		{
			Interlocked.Increment(ref this.finishedCount);
		}

		/// <summary>
		/// Both callbacks count the task so qG's wait can end. OI also keeps the error, which is
		/// the last one if several tasks fail.
		/// </summary>
		public void OI(hXX pool, hhY task, Exception error)
		{
			Interlocked.Increment(ref this.finishedCount);
			this.failure = error;
		}
	}
}
