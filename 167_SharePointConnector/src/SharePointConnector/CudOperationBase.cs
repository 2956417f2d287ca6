/*
 * Runs create, update, upsert and delete requests, one operation per row, grouped into batch
 * requests. Process calls base.y and then the overridable ExecuteRequest. Subclasses call
 * BindStatement to choose the statement and set up Batch, BatchSize and the Statement fields, and
 * only then call ExecuteBatch. ExecuteBatch sets up the message, context and writer state that
 * WriteBatches needs. WriteBatches adds one operation at a time to a BatchWriter and sends the
 * writer through SendBatch when BatchSize is reached or the message has nothing left. Subclasses
 * change the HTTP method, the payload, the request path and the request settings through the
 * virtual hooks.
 */
using System;
using System.Text;

namespace SharePointConnector
{
	internal class CudOperationBase : FeedReaderBase, IOperation
	{
		/// <summary>
		/// The base ExecuteRequest is empty, so all work done by Process comes from subclass
		/// overrides.
		/// </summary>
		public void Process(RequestContext b)
		{
			base.y(b);
			this.ExecuteRequest(b);
		}

		public virtual void ExecuteRequest(RequestContext b)
		{
		}

		protected internal virtual void BindStatement(RequestContext b, StatementKind i)
		{
			// base.Y is read later by WriteBatches, SendBatch and subclass hooks, so BindStatement
			// must run before ExecuteBatch.
			base.Y = b;
			QueryStatement queryStatement = (QueryStatement)b.Yl("query");
			if (i == StatementKind.Upsert)
			{
				this.Statement = queryStatement.pp();
			}
			else if (i == StatementKind.Update)
			{
				this.Statement = queryStatement.Z();
			}
			else if (i == StatementKind.Delete)
			{
				this.Statement = queryStatement.t();
				// With batch format off, WriteOperation builds no payload and BuildHeaders adds no
				// Content-Type or accept header.
				this.UseBatchFormat = false;
			}
			else
			{
				if (i != StatementKind.Insert)
				{
					// Reached by any kind that is not Upsert, Update, Delete or Insert.
					throw new ConnectorException("ODataCUDOperation", "Statement type not supported.");
				}
				this.Statement = queryStatement.pS();
			}
			// The default of 0 means no limit in WriteBatches, so every operation goes into one
			// batch.
			this.BatchSize = base.N.Ou("batchsize", 0);
			this.Batch = FeedReaderBase.E(base.N, b, this.dlg, this.Statement.XF().S(), this.Statement.XF().p(), this.Statement.M(), true);
		}

		protected internal virtual void ExecuteBatch(RequestContext b)
		{
			// Test mode and the table href are stored here for CreateBatchWriter, so they must be
			// set before WriteBatches makes its first writer.
			this.isTestMode = !StringHelper.hY(base.N.wR("HTTPTestFile"));
			this.tableHref = StringHelper.KI(this.dlg.vR("batch_tablehref"), this.Batch.jm("other:TableHref"));
			string text = this.Batch.B();
			RequestFactory requestFactory = base.N.we();
			// ExecuteOperations makes its own message from the factory. The message made here is
			// the one that WriteBatches reads.
			RequestMessage requestMessage = this.CreateMessage(requestFactory);
			OperationContext operationContext = this.CreateContext(requestMessage);
			this.ExecuteOperations(text, b, this.ParameterMap, this.NameMap, this.Formatter, requestFactory);
			this.WriteBatches(requestFactory, requestMessage, operationContext);
		}

		/// <summary>
		/// Any failure while parsing the statement text or opening the message is rethrown as a
		/// ClientException carrying the ExceptionFormatter.k text.
		/// </summary>
		private RequestMessage CreateMessage(RequestFactory b)
		{
			RequestMessage result;
			try
			{
				string content = Capabilities.sF(this.Statement);
				QueryDefinition queryDefinition = QueryDefinition.y(content);
				result = b.Q(queryDefinition.r());
			}
			catch (Exception ex)
			{
				throw new ClientException(ExceptionFormatter.k(ex));
			}
			return result;
		}

		/// <summary>
		/// Picks the constructor arguments by the runtime type of Statement. Any other statement is
		/// cast to UpdateStatement, and a failed cast, like any other exception here, surfaces as a
		/// ClientException.
		/// </summary>
		private OperationContext CreateContext(RequestMessage b)
		{
			OperationContext result;
			try
			{
				if (this.Statement is DeleteStatement)
				{
					// For a delete, the same J().Xb() value is passed for both the second and the
					// third argument.
					result = new OperationContext(b, ((DeleteStatement)this.Statement).J().Xb(), ((DeleteStatement)this.Statement).J().Xb(), this.Statement.XF(), (IDataContext)base.N);
				}
				else if (this.Statement is InsertStatement)
				{
					result = new OperationContext(b, ((InsertStatement)this.Statement).f().Xb(), this.Statement.Xb(), this.Statement.XF(), (IDataContext)base.N);
				}
				else
				{
					result = new OperationContext(b, ((UpdateStatement)this.Statement).L().Xb(), this.Statement.Xb(), this.Statement.XF(), (IDataContext)base.N);
				}
			}
			catch (Exception ex)
			{
				throw new ClientException(ExceptionFormatter.k(ex));
			}
			return result;
		}

		/// <summary>
		/// After base.t, checks a separate message. If every name in cols has a non-negative Pg
		/// index and a value that passes StringHelper.hY, cols is left as it is. Otherwise cols is
		/// rebuilt from the keys that FeedReaderBase.W returns. The message is closed with sO on
		/// both paths.
		/// </summary>
		protected internal virtual void ExecuteOperations(string url, RequestContext writer, StringMap<string, KeyValueEntry> keys, StringMap<string, string> cols, BatchSettings parameters, RequestFactory tableSchema)
		{
			base.t(url, writer, keys, cols, parameters);
			RequestMessage requestMessage = this.CreateMessage(tableSchema);
			OperationContext operationContext = this.CreateContext(requestMessage);
			if (requestMessage.Pz())
			{
				bool flag = false;
				Enumerator enumerator = StringHelper.YB<string, string>(cols);
				while (enumerator.gu())
				{
					string name = (string)enumerator.gA();
					int num = requestMessage.Pg(name);
					if (num < 0 || StringHelper.hY(requestMessage.Pc(num)))
					{
						flag = true;
					}
				}
				if (!flag)
				{
					requestMessage.sO();
					return;
				}
				// An empty key array keeps the old cols. Keys that have no entry in keys are
				// skipped. Each matching entry adds its q and r pair.
				string[] array = FeedReaderBase.W(writer, requestMessage, operationContext).hX();
				if (array.Length > 0)
				{
					cols.Clear();
					foreach (string key in array)
					{
						KeyValueEntry keyValueEntry = keys.S(key);
						if (keyValueEntry != null)
						{
							cols.S(keyValueEntry.q, keyValueEntry.r);
						}
					}
				}
				requestMessage.sO();
			}
		}

		/// <summary>
		/// WriteBatches calls Pz after each write. Example: BatchSize 2, and Pz returns true three
		/// times and then false. Operations 1 and 2 are sent together, the writer is replaced and i
		/// returns to 0, then operation 3 is sent alone. If the first Pz check is false, nothing is
		/// sent.
		/// </summary>
		private void WriteBatches(RequestFactory tableSchema, RequestMessage tbl, OperationContext rcrd)
		{
			bool flag = true;
			// Built like Batch but from base.Y. Only its o() result is used, as the content type
			// passed to every WriteOperation.
			BatchRequest batchRequest = FeedReaderBase.E(base.N, base.Y, this.dlg, this.Statement.XF().S(), this.Statement.XF().p(), this.Statement.M(), true);
			string headers = this.o(batchRequest);
			BatchWriter batchWriter = this.CreateBatchWriter();
			int i = 0;
			while (tbl.Pz())
			{
				do
				{
					this.WriteOperation(i, headers, batchWriter, tbl, rcrd, "");
					flag = (++i < this.BatchSize || this.BatchSize == 0);
					if (!tbl.Pz())
					{
						this.SendBatch(base.Y, tableSchema, batchWriter);
						// Clearing the writer here, together with the break, stops the loop after
						// the last batch is sent.
						batchWriter = null;
						break;
					}
					if (!flag)
					{
						this.SendBatch(base.Y, tableSchema, batchWriter);
						batchWriter = this.CreateBatchWriter();
						flag = true;
						i = 0;
					}
				}
				while (flag);
			}
			// The loop is bounded by rcrd.p but reads rcrd.bmh, so bmh must be at least as long as
			// p.
			for (int num = 0; num < rcrd.p.Length; num++)
			{
				string text = tbl.Pc(rcrd.bmh[num]);
				// IndexOf greater than 0 matches only when "#temp" comes after the first
				// character, as in "db.#temp1". A cleanup failure is wrapped in a ClientException.
				if (text != null && text.ToLower().IndexOf("#temp") > 0)
				{
					try
					{
						TempTableCleaner.J(base.N.we(), text);
					}
					catch (Exception ex)
					{
						throw new ClientException(ex);
					}
				}
			}
		}

		/// <summary>
		/// An empty method is passed to every BatchWriter unless a subclass overrides it.
		/// </summary>
		protected internal virtual string GetHttpMethod()
		{
			string result = "";
			return result;
		}

		protected internal virtual void SendBatchRequest(RequestFactory tableSchema, BatchPart[] dependencies)
		{
			this.L(base.Y, tableSchema, this.NameMap, dependencies, this.dlj, null);
		}

		/// <summary>
		/// The host value is batch.C() followed by xn of the row. When dll is set, each operation
		/// gets an If-Match header.
		/// </summary>
		protected internal virtual void WriteOperation(int i, string headers, BatchWriter batch, RequestMessage tbl, OperationContext rcrd, string repeatPath)
		{
			string text = this.xn(tbl);
			string text2 = "";
			if (this.UseBatchFormat)
			{
				text2 = this.BuildPayload(headers, tbl, rcrd);
			}
			ColumnList<HttpHeader> headerList = this.BuildHeaders(i, headers, batch.C() + text);
			if (this.dll)
			{
				// i is 0 at the start of every batch, so the etag column index is looked up again
				// for each batch. A later batch without that column keeps the previous index.
				if (i == 0 && tbl.Pg("etag") > -1)
				{
					this.etagIndex = tbl.Pg("etag");
				}
				string text3 = "";
				if (this.etagIndex > -1)
				{
					text3 = tbl.Pc(this.etagIndex);
				}
				text3 = this.xq(text3);
				// "*" is used when StringHelper.hY holds for the value after xq.
				headerList.Add(new HttpHeader("If-Match", StringHelper.hY(text3) ? "*" : text3));
			}
			batch.M(i, text2, repeatPath, headerList);
		}

		protected internal virtual ColumnList<HttpHeader> BuildHeaders(int i, string headers, string hostheader)
		{
			ColumnList<HttpHeader> headerList = new ColumnList<HttpHeader>();
			headerList.Add(new HttpHeader("Host", hostheader));
			headerList.Add(new HttpHeader("Accept-Encoding", "gzip, deflate"));
			if (this.UseBatchFormat)
			{
				headerList.Add(new HttpHeader("Content-Type", headers));
			}
			// i counts from 0 within each batch, so Content-ID values are built from 1 upward in
			// every batch.
			headerList.Add(new HttpHeader("Content-ID", StringHelper.hA(i + 1)));
			if (this.dlt)
			{
				headerList.Add(new HttpHeader("Cookie", base.N.wR("_sapcookie")));
				headerList.Add(new HttpHeader("X-CSRF-Token", base.N.wR("_sapcsrftoken")));
			}
			if (this.UseBatchFormat)
			{
				// Only an exact "application/atom+xml" content type asks for Atom or XML. Every
				// other content type asks for JSON.
				if (headers.Equals("application/atom+xml"))
				{
					headerList.Add(new HttpHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
				}
				else
				{
					headerList.Add(new HttpHeader("accept", "application/json"));
				}
			}
			return headerList;
		}

		protected internal virtual string BuildPayload(string headers, RequestMessage tbl, OperationContext rcrd)
		{
			string result = this.BuildPayloadText(headers, tbl, rcrd, false);
			return result;
		}

		protected internal virtual string BuildPayloadText(string headers, RequestMessage tbl, OperationContext rcrd, bool action)
		{
			// The verb stays empty for statements that are neither update nor insert.
			string verb = "";
			if (this.Statement is UpdateStatement)
			{
				verb = "update";
			}
			else if (this.Statement is InsertStatement)
			{
				verb = "insert";
			}
			string text = this.U(tbl, headers, this.U(), this.Formatter, this.ParameterMap, this.NameMap, rcrd, "", "", verb, action);
			// The XML declaration is added only when the content type contains "xml" and
			// StringHelper.hY does not hold for the text.
			if (!StringHelper.hY(text) && headers.Contains("xml"))
			{
				text = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + text;
			}
			return text;
		}

		private void SendBatch(RequestContext q, RequestFactory tableSchema, BatchWriter batch)
		{
			this.dlg.bl("batchid", batch.H());
			this.dlg.bl("postdata", batch.ToString());
			object obj;
			// Without dlu, continueonerror is always "true". With dlu, it comes from the
			// ContinueOnError setting.
			if (this.dlu)
			{
				obj = base.N.wR("ContinueOnError");
			}
			else
			{
				obj = "true";
			}
			this.dlg.bl("continueonerror", (string)obj);
			this.d(this.dlg);
			this.dlg.bl("parentType", "Singleton");
			// ConfigureRequest runs after the settings above and before q.bR, so a subclass's
			// request settings are present when the parts are created.
			this.ConfigureRequest();
			BatchPart[] d = q.bR(new BatchResponseHandler(), this.dlg);
			this.SendBatchRequest(tableSchema, d);
		}

		/// <summary>
		/// Each new writer copies the test mode and table href that ExecuteBatch set, plus the
		/// current GetHttpMethod result and dlu.
		/// </summary>
		private BatchWriter CreateBatchWriter()
		{
			BatchWriter batchWriter = new BatchWriter(this.isTestMode);
			batchWriter.r(this.tableHref);
			batchWriter.x(this.GetHttpMethod());
			batchWriter.o(this.dlu);
			return batchWriter;
		}

		protected internal virtual void ConfigureRequest()
		{
		}

		public string GetOptionalValue()
		{
			object obj = null;
			return (string)obj;
		}

		protected internal BatchRequest Batch;

		/// <summary>
		/// Set by InsertOperation to choose between its batch path and its per-parameter path.
		/// </summary>
		protected internal bool IsEntityKnown = false;

		protected internal bool UseBatchFormat = true;

		protected internal int BatchSize = 0;

		protected internal ODataStatement Statement;

		protected internal StringMap<string, KeyValueEntry> ParameterMap = new StringMap<string, KeyValueEntry>();

		protected internal StringMap<string, string> NameMap = new StringMap<string, string>();

		protected internal BatchSettings Formatter = new BatchSettings();

		/// <summary>
		/// -1 means no etag column has been found yet. The value persists across batches within one
		/// instance.
		/// </summary>
		private int etagIndex = -1;

		private bool isTestMode;

		private string tableHref;
	}
}
