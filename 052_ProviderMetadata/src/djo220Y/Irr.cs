/*
 * Wraps a batch found among the connection's parent nodes and forwards every add, clear and
 * execute call to it. When no batch is found, those calls do nothing or return 0, null or an empty
 * array. Each add first runs a query check once per distinct query text and, when a logger exists,
 * writes level-4 trace messages. At level 2 or higher it also records each operation's index and
 * table under its query key. Executing can switch auto-commit off around the run; it then logs a
 * summary per key and per table before clearing the records and advancing counter T.
 */
using System;

namespace djo220Y
{
	internal class Irr : bsZ
	{
		private bnE connection;
		private bsZ innerBatch;
		/// <summary>
		/// Counts executions: it starts at 1 and goes up once per PP call, whether that call
		/// succeeds or throws.
		/// </summary>
		internal int T = 1;
		/// <summary>
		/// Query S() texts that have already gone through IVh.m; only Py clears this cache.
		/// </summary>
		private OhL<string, string> checkedQueries;
		/// <summary>
		/// For each query key, the inner-batch indexes and tables of added operations; these are
		/// read only by the summary log.
		/// </summary>
		private OhL<InP, Ikr<Irq>> operations = new OhL<InP, Ikr<Irq>>();
		private bool disableAutoCommit;
		private Iba logger;
		private int logLevel;
		private static OIL sharedParameters = new OIL();

		public Irr(bnE connection)
		{
			this.connection = connection;
			this.checkedQueries = new OhL<string, string>();
			// A failure while searching for a parent batch leaves innerBatch null, which makes
			// adds, counts and batch execution no-ops.
			try
			{
				this.innerBatch = Irr.FindParentBatch(connection);
			}
			catch (Exception)
			{
			}
			// This setting decides whether PP switches auto-commit off while the inner batch
			// executes.
			this.disableAutoCommit = this.connection.el("DisableAutoCommitInBatch", this.connection.eK(Obs.DisableAutoCommitInBatch, true));
			this.logLevel = this.connection.Bi();
			this.logger = this.connection.Mx();
			// Operations are recorded only when a logger exists and the level is 2 or higher,
			// matching the checks in at, ds and PP.
			bool flag = this.logger == null || this.logLevel < 2;
			if (!flag)
			{
				this.operations = new OhL<InP, Ikr<Irq>>();
			}
		}

		private void RecordOperation(IYq query)
		{
			// This runs right after the inner batch received the query, so Pa() minus one is taken
			// as the new entry's index: with Pa() returning 3 after the add, index 2 is stored.
			int value = this.innerBatch.Pa() - 1;
			InP key = query.b();
			// A query whose w() is null is recorded with a null table, which the summary later
			// prints as UNKNOWN TABLE.
			IYF table = (query.w() == null ? null : query.w().KJ());
			bool flag = this.operations.ContainsKey(key);
			if (!flag)
			{
				this.operations.HZ(key, new Ikr<Irq>());
			}
			this.operations.i(key).Add(new Irq(value, table));
		}

		public void at(IYq query)
		{
			LLE message;
			bool flag = this.innerBatch != null;
			if (flag)
			{
				this.CheckQuery(query);
				flag = this.logger == null || this.logLevel < 4;
				if (!flag)
				{
					message = new LLE();
					message.UB("Executing general addbatch operation.");
					message.UB(" Query:");
					message.UB(Convert.ToString(query
						.w()));
					message.UB(".");
					this.connection.ex(message.ToString(), 4);
				}
				// Recording happens after this call so that Pa() already counts the new entry.
				this.innerBatch.at(query);
				flag = this.logger == null || this.logLevel < 2;
				if (!flag)
				{
					this.RecordOperation(query);
				}
			}
		}

		public void ds(IYq query, OIL parameters)
		{
			LLE message;
			int i;
			OIO parameter;
			object value;
			bool flag = this.innerBatch != null;
			if (flag)
			{
				this.CheckQuery(query);
				flag = this.logger == null || this.logLevel < 4;
				if (!flag)
				{
					message = new LLE();
					message.UB("Executing general addbatch operation.");
					message.UB(" Query:");
					message.UB(Convert.ToString(query
						.w()));
					message.UB(".");
					this.connection.ex(message.ToString(), 4);
				}
				this.innerBatch.ds(query, parameters);
				// Unlike at, both the parameter trace and the operation record sit under one
				// logger check; the record still needs level 2 while the trace needs level 4.
				flag = this.logger == null;
				if (!flag)
				{
					flag = this.logLevel < 4;
					if (!flag)
					{
						message = new LLE();
						message.UB("Inserted data. Parameters:");
						for (i = 0; i < parameters.w(); i++)
						{
							flag = i == 0;
							if (!flag)
							{
								message.UB(",");
							}
							parameter = parameters.E(i);
							value = parameter.Q();
							flag = value == null;
							if (flag)
							{
								message.UB("[null]");
							}
							else
							{
								// The LPF.gjp marker is written as EXPLICIT_NULL so it can be told
								// apart from a plain null, which is shown as [null].
								flag = value == LPF.gjp;
								if (flag)
								{
									message.UB("EXPLICIT_NULL");
								}
								else
								{
									message.UB(value);
								}
							}
						}
						message.UB(".");
						this.connection.ex(message.ToString(), 4);
					}
					flag = this.logLevel < 2;
					if (!flag)
					{
						this.RecordOperation(query);
					}
				}
			}
		}

		public void Py()
		{
			// Clearing the cached texts makes every query go through IVh.m again after a reset.
			this.checkedQueries.Clear();
			bool flag = this.innerBatch != null;
			if (flag)
			{
				this.innerBatch.Py();
			}
			flag = this.operations != null;
			if (flag)
			{
				this.operations.Clear();
			}
		}

		public int[] PP()
		{
			bool autoCommitChanged = false;
			bool flag;
			int[] result;
			try
			{
				// Auto-commit is switched off only when the setting asks for it and it is
				// currently on; any failure here is logged at level 2 and the batch still runs.
				flag = (this.disableAutoCommit && this.IsAutoCommit());
				if (flag)
				{
					autoCommitChanged = this.SetAutoCommit(false);
				}
			}
			catch (Exception ex)
			{
				this.connection.WM(ex.Message, 2, "SQL ", "Bulk  ");
			}
			int[] numArray;
			try
			{
				numArray = new int[0];
				flag = this.innerBatch != null;
				if (flag)
				{
					numArray = this.innerBatch.PP();
					flag = autoCommitChanged;
					if (flag)
					{
						// This runs only when this call switched auto-commit off, right after the
						// inner batch executes.
						this.connection.o();
					}
				}
				// The summary is logged before the finally block clears the records it reads.
				flag = (this.logger != null && this.logLevel >= 2);
				if (flag)
				{
					this.LogBatchSummary();
				}
				result = numArray;
			}
			catch (Exception ex2)
			{
				// On failure connection.c() is called first, then the exception is wrapped in buq
				// along with the text from LLY.S.
				this.connection.c();
				throw new buq("Batch", LLY.S(ex2), ex2);
			}
			finally
			{
				// This cleanup runs on success and on failure: the records are cleared, T
				// advances, and auto-commit is turned back on only if this call turned it off.
				flag = (this.operations != null);
				if (flag)
				{
					this.operations.Clear();
				}
				this.T++;
				flag = autoCommitChanged;
				if (flag)
				{
					this.SetAutoCommit(true);
				}
			}
			return result;
		}

		private void LogBatchSummary()
		{
			// Within each key, entries are grouped by table name in first-seen order. With tables
			// A, B, A the first pass takes both A entries (count 2) and marks them done, and the
			// next pass takes B, so two messages are written.
			LOM keys = bsM.FL<InP, Ikr<Irq>>(this.operations);
			while (keys.Zd())
			{
				InP key = (InP)keys.ZW();
				Ikr<Irq> entries = this.operations.i(key);
				bool[] done = new bool[entries.KI()];
				int operationCount = 0;
				int affectedRows = 0;
				int failures = 0;
				string batchName = key.ToString();
				for (int start = 0; start < entries.KI(); start++)
				{
					if (done[start])
					{
						continue;
					}
					Irq first = entries.sr(start);
					string table = (first.w == null) ? "UNKNOWN TABLE" : first.w.k();
					for (int current = start; current < entries.KI(); current++)
					{
						if (done[current])
						{
							continue;
						}
						Irq entry = entries.sr(current);
						string entryTable = (entry.w == null) ? "UNKNOWN TABLE" : entry.w.k();
						if (!entryTable.Equals(table))
						{
							continue;
						}
						done[current] = true;
						operationCount++;
						// Row counts and failures come from the inner batch through the stored
						// index; each non-null exception counts as one failure.
						affectedRows += this.ag(entry.k);
						if (this.aC(entry.k) != null)
						{
							failures++;
						}
					}
					string extraMessage = Ibn.Q("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[]
					{
						batchName,
						table,
						operationCount,
						affectedRows,
						failures
					});
					this.connection.WM(extraMessage, 2, "SQL ", "Bulk  ");
				}
			}
		}

		public int ag(int a)
		{
			int result;
			bool flag = this.innerBatch != null;
			if (flag)
			{
				result = this.innerBatch.ag(a);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public Exception aC(int a)
		{
			Exception result;
			bool flag = this.innerBatch != null;
			if (flag)
			{
				result = this.innerBatch.aC(a);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public int Pa()
		{
			int result;
			bool flag = this.innerBatch != null;
			if (flag)
			{
				result = this.innerBatch.Pa();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		private static bsZ FindParentBatch(bnE connection)
		{
			// Walks up from MO() through yv() and returns the first node that is a bsZ, or null
			// once the chain ends.
			bsn node = connection.MO();
			while (node != null)
			{
				if (node is bsZ)
				{
					return (bsZ)node;
				}
				node = node.yv();
			}
			return null;
		}

		private bool IsAutoCommit()
		{
			bool result = this.connection.i();
			return result;
		}

		private bool SetAutoCommit(bool enabled)
		{
			// This always returns true after calling T, so PP treats every switch it makes as a
			// change that must be restored.
			this.connection.T(enabled);
			bool result = true;
			return result;
		}

		private void CheckQuery(IYq query)
		{
			// Queries with no S() text are never checked or cached.
			bool flag = query != null && query.S() != null;
			if (flag)
			{
				flag = this.checkedQueries.ContainsKey(query.S());
				if (!flag)
				{
					// IVh.m runs once per distinct S() text; the cached "true" is used only for
					// its presence.
					IVh.m(query, this.connection);
					this.checkedQueries.HZ(query.S(), "true");
				}
			}
		}
	}
}
