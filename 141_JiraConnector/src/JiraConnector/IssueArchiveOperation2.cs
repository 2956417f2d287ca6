/*
 * Archives or restores issues in batches run on worker threads and streams each issue's result
 * back to the caller. ArchiveIssues gathers keys from a comma list or from #temp tables, AddItem
 * groups them, and QueueBatch hands each group as an IssueArchiveBatch to the ThreadLimiter. The
 * main thread then polls until completedCount reaches batchCount. The callbacks uy and
 * OnBatchError write result rows into the shared request under a static lock and raise
 * completedCount; a stored batchError is rethrown once the loop ends.
 */
namespace JiraConnector
{
	using System.Threading;

	internal class IssueArchiveOperation2 : ExecutableOperation, IBatchOperation
	{
		public void ArchiveIssues(OperationRequest a)
		{
			request = a;
			isCloud = ConnectionStringParser.tn(a.NT("IsCloudInstance"), false);
			operationName = a.NT("operationName");
			this.requestSettings = a.TP();
			ConnectionStringParser.mt(a.Tj(), this.requestSettings, false);
			string text = a.NT("url") + this.GetApiPath();
			this.requestSettings.Iz("url", text);
			this.requestSettings.Iz("requesttype", "put");
			// On cloud the response's error elements become the repeated rows, with their issue
			// ids or keys read as sub-elements.
			if (isCloud)
			{
				this.requestSettings.Mj("repeatelementxpath", "/json/errors/*", 0);
				this.requestSettings.Mj("subrepeatelement", "/json/errors/*/issueIdsOrKeys", 0);
			}
			try
			{
				this.threadLimiter = new ThreadLimiter(this, ConnectionStringParser.tV(this.requestSettings.gk("MaxThreads"), 1));

				string[] values = ConnectionStringParser.Uv(a.NT("IssueIdOrKeys"), true, ",");

				foreach (var s in values)
				{
					if (!ConnectionStringParser.Kp(s))
					{
						if (!ConnectionStringParser.Um(s, "#temp", true))
						{
							this.AddItem(s);
						}
						else
						{
							this.LoadFromTempTable(s);
						}
					}
				}
				// Sends the leftover partial batch; on cloud fewer than 1000 keys may remain after
				// the loop.
				if (this.pendingItems.IN() > 0)
				{
					this.QueueBatch();
				}
				// Polls every 100 ms; each batch must raise completedCount, whether it succeeded
				// or failed, or this loop does not end.
				while (this.completedCount < this.batchCount)
				{
					try
					{
						Thread.Sleep(100);
					}
					catch (System.Exception)
					{
					}
				}
				if (this.batchError != null)
				{
					throw this.batchError;
				}
			}
			finally
			{
				// Runs on every exit path, including failures while collecting keys or while
				// running a batch.
				this.threadLimiter.D();
			}
		}
		private void LoadFromTempTable(string a)
		{
			ConnectionHandle connection = (ConnectionHandle)request.Nz("connection");
			TempTableResult table;
			try
			{
				table = connection.Mh().m(TableReference.W(a).W());
			}
			catch (System.Exception ex)
			{
				throw ExceptionFactory.m(ex, ErrorCode.QueryFailed);
			}
			int num = IssueArchiveOperation2.FindKeyColumnIndex(table);
			if (table.bT() > 0 && num >= 0)
			{
				while (table.bF())
				{
					this.AddItem(table.bN(num));
				}

				return;
			}
			int num2 = 0;
			string format = "The provided '{0}' temp table is empty.";
			object[] array = new object[1];
			array[0] = a;
			throw JiraErrors.CreateError(num2, format, array);
		}

		private static int FindKeyColumnIndex(TempTableResult a)
		{
			string[] array = new string[]
			{
				"key",
				"id",
				"issueKey",
				"issueId"
			};
			string[] array2 = a.bN();
			if (array2 == null)
			{
				return -1;
			}
			string[] array3 = array2;
			// Checks the table's columns in order against key, id, issueKey and issueId and
			// returns the first match's index; with no match but some columns, column 0 is used.
			for (int i = 0; i < array3.Length; i++)
			{
				string text = array3[i];
				if (ConnectionStringParser.tp(array, text))
				{
					return a.bv(text);
				}
			}
			return (array2.Length > 0) ? 0 : -1;
		}
		private void AddItem(string a)
		{
			if (!ConnectionStringParser.Kp(a))
			{
				this.pendingItems.Add(ConnectionStringParser.KF(a));
				// Cloud sends up to 1000 keys per request, so a batch is queued at the 1000th key;
				// non-cloud makes every key its own batch. Example: 2500 cloud keys give batches
				// of 1000, 1000 and 500.
				if (!this.isCloud || this.pendingItems.IN() == 1000)
				{
					this.QueueBatch();
				}
			}
		}
		private void QueueBatch()
		{
			ResultRow settings = this.request.TP();
			ConnectionStringParser.mt(this.requestSettings, settings, false);
			// The pending list is cloned before Clear so the queued batch keeps its keys, and each
			// batch gets its own settings copy because IssueArchiveBatch writes url or postdata
			// into it.
			this.threadLimiter.D(new IssueArchiveBatch(ConnectionStringParser.KW(this.batchCount), StateHelper.Bp(this.request), settings, (BatchList<string>)this.pendingItems.Clone(), this.isCloud));
			this.pendingItems.Clear();
			this.batchCount++;
		}
		private string GetApiPath()
		{
			if (ConnectionStringParser.tQ(this.operationName, "archiveIssues"))
			{
				// Non-cloud paths keep a {0} placeholder that each batch fills with its single id
				// or key.
				return this.isCloud ? "/rest/api/3/issue/archive" : "/rest/api/2/issue/{0}/archive";
			}
			return this.isCloud ? "/rest/api/3/issue/unarchive" : "/rest/api/2/issue/{0}/restore";
		}
		public void uy(OperationCallback a, IBatchWorker d)
		{
			bool lockTaken = false;
			try
			{
				// syncRoot is static, so this lock serialises callbacks from every instance of
				// this class, not only those of one operation.
				Monitor.Enter(syncRoot, ref lockTaken);
				if (a.yk() != null)
				{
					this.request.TM().gI("*");
					SequenceEnumerator<ResultRow> rows = ((BatchList<ResultRow>)a.yk()).S();
					try
					{
						while (rows.MoveNext())
						{
							ResultRow current = rows.get_Current();
							ConnectionStringParser.mt(current, this.request.TM(), false);
							this.request.Tb();
						}
					}
					finally
					{
						if (rows != null)
						{
							rows.Dispose();
						}
					}
				}
				this.completedCount++;
			}
			catch (BatchException ex)
			{
				this.batchError = ex;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}
		public void OnBatchError(OperationCallback a, IBatchWorker d, System.Exception e)
		{
			if (e != null)
			{
				// Any non-null exception is recorded with code 500, then uy runs so the batch
				// still counts as completed.
				this.batchError = new BatchException("500", ConnectionStringParser.rW(e));
			}
			this.uy(a, d);
		}
		public string NullStatus()
		{
			return null;
		}
		public void OnBatchStart(OperationCallback a)
		{
		}
		public void ur(OperationCallback a)
		{
		}
		public void uy(OperationCallback a)
		{
		}
		public void ur(OperationCallback a, IBatchWorker d)
		{
		}
		public void OnItemQueued(string a)
		{
		}

		private OperationRequest request;

		private string operationName;

		private bool isCloud;

		private ResultRow requestSettings;

		private ThreadLimiter threadLimiter;

		private readonly BatchList<string> pendingItems = new BatchList<string>();

		private static object syncRoot = new object();

		private int batchCount = 0;

		private int completedCount = 0;

		private BatchException batchError;
	}

	/// <summary>
	/// Sends one archive or restore request for a list of keys and turns the outcome into one
	/// result row per key.
	/// </summary>
	internal sealed class IssueArchiveBatch : IBatchWorker, IBatchItem
	{
		public IssueArchiveBatch(string a, OperationRequest b, ResultRow d, BatchList<string> f, bool i)
		{
			batchId = a;
			request = b;
			settings = d;
			items = f;
			isCloud = i;
		}
		public string GetBatchId()
		{
			return batchId;
		}
		public void ExecuteBatch(OperationCallback a)
		{
			if (this.isCloud)
			{
				this.body = new BulkBody();
			}
			for (int i = 0; i < items.IN(); i++)
			{
				string text = items.Ik(i);
				if (this.isCloud)
				{
					this.body.Q("/json/issueIdsOrKeys[" + i + "]", text, ValueSet<BulkValue>.t);
				}
			}
			// Cloud places every key in a JSON body under /json/issueIdsOrKeys[i]; non-cloud uses
			// only the first key, which Wc combines with the url template.
			string text2 = this.isCloud ? this.body.ToString() : items.Ik(0);
			if (this.isCloud)
			{
				this.settings.Iz("postdata", text2);
			}
			else
			{
				string value = ConnectionStringParser.Wc(this.settings.gk("url"), text2);
				this.settings.Iz("url", value);
			}
			TaskPoller poller = new TaskPoller(this.request, new JiraRestRequest(), this.settings, this);
			try
			{
				poller.Start();
			}
			catch (BatchException ex)
			{
				// Codes 400, 403 and 404 mark all remaining keys as failed with a cleaned message;
				// any other error is rethrown after the rows are delivered through a.rl.
				if (ConnectionStringParser.tp(new string[]
				{
					"400",
					"403",
					"404"
				}, ex.B()))
				{
					this.errorMessage = ConnectionStringParser.Cr(ConnectionStringParser.Ur(ex.L(), "[" + ex.B() + "]", ""));
				}
				else
				{
					this.error = ex;
				}
			}
			SequenceEnumerator<string> keys = this.items.S();
			try
			{
				while (keys.MoveNext())
				{
					string current = keys.get_Current();
					ResultRow row = this.request.TP();
					row.Iz("IssueIdOrKey", current);
					// Every key left in items gets the same outcome: true with a null error, or
					// false with the shared message.
					row.Iz("Success", (this.errorMessage == null) ? "true" : "false");
					row.Iz("error", this.errorMessage);
					this.results.Add(row);
				}
			}
			finally
			{
				if (keys != null)
				{
					keys.Dispose();
				}
			}
			a.rl(this.results);
			if (this.error != null)
			{
				throw this.error;
			}
		}
		public void RecordIssueFailure(ResultRow a)
		{
			// The key is removed from items, so if this runs before ExecuteBatch's per-key loop,
			// that key gets only this failure row with the response message.
			string text = a.gk("issueidsorkeys");
			if (!ConnectionStringParser.Kp(text))
			{
				this.items.Remove(ConnectionStringParser.KF(text));
				ResultRow row = this.request.TP();
				row.Iz("IssueIdOrKey", text);
				row.Iz("Success", "false");
				row.Iz("Error", a.gk("message"));
				this.results.Add(row);
			}
		}

		private readonly OperationRequest request;

		private readonly string batchId;

		private readonly ResultRow settings;

		private readonly BatchList<string> items;

		private readonly bool isCloud;

		private readonly BatchList<ResultRow> results = new BatchList<ResultRow>();

		private BulkBody body;

		private BatchException error;

		private string errorMessage;
	}
}
