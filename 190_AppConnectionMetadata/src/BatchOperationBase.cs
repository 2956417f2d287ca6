/*
 * Runs an insert, update or delete statement against an OData service as one or more batch
 * requests. Execute calls CD and then the virtual ExecuteOperation; the subclasses shown call
 * InitializeOperation to pick the statement and read the batch size, then SendBatch when batching.
 * SendBatch loads the rows and a writer and hands them to ProcessRows, which fills a
 * BatchRequestBuilder through AddOperation and flushes it when it reaches batchSize operations or
 * the rows run out. FlushBatch writes the batch into the request options, lets PrepareRequest
 * adjust them, sends it and gives the responses to SendRequest. Subclasses change behaviour by
 * overriding GetHttpVerb, AddOperation, BuildPayload, PrepareRequest and SendRequest.
 */
using System;
using System.Text;

namespace App.ConnectionMetadata
{
	internal class BatchOperationBase : OperationHelper, IBatchWriter
	{
		protected internal ODataOperation operation;
		protected internal IMetadataTable requestInfo;
		private bool useTestFile;
		private string tableHref;

		public void Execute(IRequestContext context)
		{
			base.CD(context);
			this.ExecuteOperation(context);
		}
		public virtual void ExecuteOperation(IRequestContext context)
		{
		}
		/// <summary>
		/// Stores the context in djh and picks the statement that matches statementType from the
		/// query; any type other than the four listed throws ODataOperationException. Delete also
		/// sets useBatchHeaders to false, so its operations carry no body, no Content-Type and no
		/// accept header.
		/// </summary>
		protected internal virtual void InitializeOperation(IRequestContext context, StatementType statementType)
		{
			this.djh = context;
			IQueryContext query = (IQueryContext)context.xY("query");
			bool notMatched = !(statementType == StatementType.Insert);
			if (notMatched)
			{
				notMatched = !(statementType == StatementType.Update);
				if (notMatched)
				{
					notMatched = !(statementType == StatementType.Delete);
					if (notMatched)
					{
						notMatched = !(statementType == StatementType.Upsert);
						if (!notMatched)
						{
							this.operation = query.bF();
						}
						else
						{
							throw new ODataOperationException("ODataCUDOperation", "Statement type not supported.");
						}
					}
					else
					{
						this.operation = query.bW();
						this.useBatchHeaders = false;
					}
				}
				else
				{
					this.operation = query.bj();
				}
			}
			else
			{
				this.operation = query.bx();
			}
			// A batchSize of 0 lets ProcessRows put every row into one batch.
			this.batchSize = this.djq.pO("batchsize", 0);
			this.requestInfo = OperationHelper.A(this.djq, context, this.dji, this.operation.KR().Q(), this.operation.KR().B(), this.operation.f(), true);
		}
		protected internal virtual void SendBatch(IRequestContext context)
		{
			// useTestFile and tableHref must be set here, before ProcessRows calls CreateBuilder,
			// which reads both.
			this.useTestFile = !KeywordValidator.Wv(this.djq.EU("HTTPTestFile"));
			this.tableHref = KeywordValidator.sT(this.dji.DU("batch_tablehref"), this.requestInfo.sW("other:TableHref"));
			string metadataValue = this.requestInfo.bl();
			BatchRequest request = this.djq.Eh();
			EntityType entity = this.LoadEntityType(request);
			EntityWriter writer = this.CreateWriter(entity);
			this.MapResponseValues(metadataValue, context, entityMap, this.fieldMap, this.urlBuilder, request);
			this.ProcessRows(request, entity, writer);
		}
		private EntityType LoadEntityType(BatchRequest request)
		{
			EntityType result;
			try
			{
				string name = MetadataHelper.X(this.operation);
				result = request.g(IProcedureInfo.X(name).k());
			}
			catch (Exception ex)
			{
				throw new ProcedureException(ExceptionFormatter.H(ex));
			}
			return result;
		}
		private EntityWriter CreateWriter(EntityType entity)
		{
			EntityWriter result;
			try
			{
				// Delete takes both writer sources from bi(), insert from u() and the statement,
				// and every other statement is cast to UpdateStatement; a failed cast, like any
				// other error here, is rethrown as ProcedureException.
				bool check = !(this.operation is DeleteStatement);
				if (!check)
				{
					result = new EntityWriter(entity, ((DeleteStatement)this.operation).bi().Kn(), ((DeleteStatement)this.operation).bi().Kn(), this.operation.KR(), (IMetadataProvider)this.djq);
				}
				else
				{
					check = !(this.operation is InsertStatement);
					if (!check)
					{
						result = new EntityWriter(entity, ((InsertStatement)this.operation).u().Kn(), this.operation.Kn(), this.operation.KR(), (IMetadataProvider)this.djq);
					}
					else
					{
						result = new EntityWriter(entity, ((UpdateStatement)this.operation).Q().Kn(), this.operation.Kn(), this.operation.KR(), (IMetadataProvider)this.djq);
					}
				}
			}
			catch (Exception ex)
			{
				throw new ProcedureException(ExceptionFormatter.H(ex));
			}
			return result;
		}
		protected internal virtual void MapResponseValues(string metadataValue, IRequestContext context, LookupTable<string, ParameterDescriptor> parameters, LookupTable<string, string> values, BatchUrlBuilder builder, BatchRequest request)
		{
			base.Q(metadataValue, context, parameters, values, builder);
			EntityType entity = this.LoadEntityType(request);
			EntityWriter writer = this.CreateWriter(entity);
			bool missingValue;
			Enumerator keys;
			string key;
			int index;
			ChangeResponse response;
			string[] names;
			string name;
			ParameterDescriptor descriptor;
			bool check = !entity.GZ();
			if (!check)
			{
				missingValue = false;
				keys = KeywordValidator.QJ<string, string>(values);
				while (keys.VO())
				{
					key = (string)keys.Vi();
					index = entity.GV(key);
					// A key counts as missing when the row has no column for it or
					// KeywordValidator.Wv is true for its value; the loop goes on after the first
					// miss, but the outcome is the same.
					check = (index < 0 || KeywordValidator.Wv(entity.Gq(index)));
					if (check)
					{
						missingValue = true;
					}
				}
				check = missingValue;
				if (check)
				{
					response = OperationHelper.Q(context, entity, writer);
					names = response.CK();
					check = (names.Length > 0);
					if (check)
					{
						// values is rebuilt only when the response lists names; each name that has
						// a descriptor in parameters adds descriptor.q mapped to descriptor.P, and
						// names without a descriptor are dropped.
						values.Clear();
						string[] array = names;
						for (int i = 0; i < array.Length; i++)
						{
							name = array[i];
							descriptor = parameters.bb(name);
							check = (descriptor != null);
							if (check)
							{
								values.Q(descriptor.q, descriptor.P);
							}
						}
					}
					entity.Ap();
				}
				else
				{
					entity.Ap();
				}
			}
		}
		private void ProcessRows(BatchRequest request, EntityType entity, EntityWriter writer)
		{
			bool hasRoom = true;
			IMetadataTable table = OperationHelper.A(this.djq, this.djh, this.dji, this.operation.KR().Q(), this.operation.KR().B(), this.operation.f(), true);
			string contentType = this.o(table);
			BatchRequestBuilder builder = this.CreateBuilder();
			int count = 0;
			// Example with batchSize 2 where GZ() is true before three rows: the second row makes
			// count 2, so that batch is flushed with two operations and a new builder is started.
			// After the third row GZ() is false, so the last batch is flushed with one operation
			// and both loops end. If GZ() is false at the start, nothing is sent.
			while (entity.GZ())
			{
				do
				{
					this.AddOperation(count, contentType, builder, entity, writer, "");
					// count is incremented before the comparison, so hasRoom turns false once
					// batchSize operations have been added.
					hasRoom = ((count = count + 1) < this.batchSize || this.batchSize == 0);
					if (!entity.GZ())
					{
						this.FlushBatch(this.djh, request, builder);
						builder = null;
						break;
					}
					if (!hasRoom)
					{
						this.FlushBatch(this.djh, request, builder);
						builder = this.CreateBuilder();
						hasRoom = true;
						count = 0;
					}
				}
				while (hasRoom);
			}
			// After sending, each writer column value whose first "#temp" match, in lower case,
			// starts after position 0 is passed to FileCleaner.w; a failure there is rethrown as
			// ProcedureException.
			int index = 0;
			while (true)
			{
				string text;
				bool check = (index < writer.G.Length);
				if (!check)
				{
					break;
				}
				text = entity.Gq(writer.bir[index]);
				check = (text == null || !(text.ToLower().IndexOf("#temp") > 0));
				if (!check)
				{
					try
					{
						FileCleaner.w(this.djq.Eh(), text);
					}
					catch (Exception detailed)
					{
						throw new ProcedureException(detailed);
					}
				}
				index++;
			}
		}
		protected internal virtual string GetHttpVerb()
		{
			string verb = "";
			return verb;
		}
		protected internal virtual void SendRequest(BatchRequest request, ChangeResponse[] responses)
		{
			this.v(this.djh, request, this.fieldMap, responses, this.djl, null);
		}
		protected internal virtual void AddOperation(int index, string contentType, BatchRequestBuilder builder, EntityType entity, EntityWriter writer, string requestPath)
		{
			string keyPath = this.nd(entity);
			string body = "";
			bool hasBody = this.useBatchHeaders;
			if (hasBody)
			{
				body = this.BuildPayload(contentType, entity, writer);
			}
			HeaderList<HttpHeader> headers = this.BuildHeaders(index, contentType, builder.u() + keyPath);
			bool useEtag = this.djm;
			if (useEtag)
			{
				// The etag column is looked up only on the first operation of each batch;
				// etagIndex keeps its last value across batches and stays -1 when no etag column
				// has been seen.
				bool check = index == 0 && entity.GV("etag") > -1;
				if (check)
				{
					this.etagIndex = entity.GV("etag");
				}
				string text = "";
				check = (this.etagIndex > -1);
				if (check)
				{
					text = entity.Gq(this.etagIndex);
				}
				text = this.nw(text);
				// When KeywordValidator.Wv is true for the etag text, If-Match gets "*".
				headers.Add(new HttpHeader("If-Match", (!KeywordValidator.Wv(text)) ? text : "*"));
			}
			builder.J(index, body, requestPath, headers);
		}
		protected internal virtual HeaderList<HttpHeader> BuildHeaders(int index, string contentType, string host)
		{
			HeaderList<HttpHeader> headers = new HeaderList<HttpHeader>();
			headers.Add(new HttpHeader("Host", host));
			headers.Add(new HttpHeader("Accept-Encoding", "gzip, deflate"));
			bool hasBody = this.useBatchHeaders;
			if (hasBody)
			{
				headers.Add(new HttpHeader("Content-Type", contentType));
			}
			// Content-ID is built from index + 1, so operation IDs start one above the zero-based
			// index.
			headers.Add(new HttpHeader("Content-ID", KeywordValidator.WL(index + 1)));
			bool useSession = this.S;
			if (useSession)
			{
				headers.Add(new HttpHeader("Cookie", this.djq.EU("_sapcookie")));
				headers.Add(new HttpHeader("X-CSRF-Token", this.djq.EU("")));
			}
			bool hasBody2 = this.useBatchHeaders;
			HeaderList<HttpHeader> result;
			if (hasBody2)
			{
				// Only the exact content type application/atom+xml gets the Atom accept list; any
				// other type asks for JSON.
				bool isAtom = contentType.Equals("application/atom+xml");
				if (isAtom)
				{
					headers.Add(new HttpHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
				}
				else
				{
					headers.Add(new HttpHeader("accept", "application/json"));
				}
				result = headers;
			}
			else
			{
				result = headers;
			}
			return result;
		}
		protected internal virtual string BuildPayload(string contentType, EntityType entity, EntityWriter writer)
		{
			string body = this.BuildBody(contentType, entity, writer, false);
			return body;
		}
		protected internal virtual string BuildBody(string contentType, EntityType entity, EntityWriter writer, bool isInsert)
		{
			string action = "";
			// Delete statements get an empty action; update and insert are named for M.
			bool isUpdate = this.operation is UpdateStatement;
			if (isUpdate)
			{
				action = "update";
			}
			else
			{
				bool isInsertStatement = this.operation is InsertStatement;
				if (isInsertStatement)
				{
					action = "insert";
				}
			}
			string text = this.M(entity, contentType, this.r(), this.urlBuilder, this.entityMap, this.fieldMap, writer, "", "", action, isInsert);
			// The XML declaration is prefixed only to bodies whose content type contains "xml" and
			// for which KeywordValidator.Wv is false; other bodies are returned as built.
			bool plain = KeywordValidator.Wv(text) || !contentType.Contains("xml");
			string result;
			if (plain)
			{
				result = text;
			}
			else
			{
				result = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + text;
			}
			return result;
		}
		private void FlushBatch(IRequestContext context, BatchRequest request, BatchRequestBuilder builder)
		{
			this.dji.nY("batchid", builder.H());
			this.dji.nY("postdata", builder.ToString());
			// continueonerror comes from the ContinueOnError option when djy is true; otherwise it
			// is "true".
			this.dji.nY("continueonerror", this.djy ? this.djq.EU("ContinueOnError") : "true");
			this.g(this.dji);
			this.dji.nY("parentType", "Singleton");
			// PrepareRequest runs after all options are set and before the send, so subclasses can
			// add to them.
			this.PrepareRequest();
			ChangeResponse[] responses = context.nU(new BatchResponseParser(), this.dji);
			this.SendRequest(request, responses);
		}
		private BatchRequestBuilder CreateBuilder()
		{
			// The verb comes from the virtual GetHttpVerb, so each subclass sets it on every
			// builder it gets.
			BatchRequestBuilder builder = new BatchRequestBuilder(this.useTestFile);
			builder.J(this.tableHref);
			builder.o(this.GetHttpVerb());
			builder.N(this.djy);
			BatchRequestBuilder result = builder;
			return result;
		}
		protected internal virtual void PrepareRequest()
		{
		}
		public string GetRequestPath()
		{
			string result = null;
			return result;
		}
		protected internal bool isDirectBatch = false;
		protected internal bool useBatchHeaders = true;
		protected internal int batchSize = 0;
		protected internal LookupTable<string, ParameterDescriptor> entityMap = new LookupTable<string, ParameterDescriptor>();
		protected internal LookupTable<string, string> fieldMap = new LookupTable<string, string>();
		protected internal BatchUrlBuilder urlBuilder = new BatchUrlBuilder();
		private int etagIndex = -1;
	}
}
