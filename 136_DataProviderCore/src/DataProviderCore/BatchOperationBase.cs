/*
 * Runs a parsed SQL data-change statement as batched HTTP requests. Prepare picks the statement
 * from the parser and reads the batch size. Process then runs the statement's source query,
 * resolves key columns and hands the rows to SendBatches. SendBatches adds one request per row
 * through AddRequest, which joins BuildHeaders and BuildBody, and calls SubmitBatch when BatchSize
 * rows are queued or the rows run out. Subclasses override ExecuteStatement, GetHttpMethod,
 * AddRequest, BuildBody, ProcessResponses and PrepareBatchOptions to set the verb, target URL and
 * body.
 */
using System;
using System.Data;
using System.Text;
using System.Net;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;

namespace DataProviderCore
{
#pragma warning disable CS0108 // Suppress warning about hiding inherited regular methods
	internal class BatchOperationBase : ODataBatchRoot, IBatchVisitor
	{
		protected internal bool hasEntityBody = false;
		/// <summary>
		/// Set to false only by Prepare for statement type 3; while false, AddRequest sends an
		/// empty body and BuildHeaders adds no Content-Type or accept header.
		/// </summary>
		protected internal bool isJsonMode = true;
		/// <summary>
		/// Read from the batchsize setting, with 0 as the default; 0 means no limit, so every row
		/// goes into one batch.
		/// </summary>
		protected internal int BatchSize = 0;
		protected internal ProcedureMetadata statement;
		protected internal ResourceInfo request;
		private bool isTestMode;
		private string batchTableHref;

		public void Run(ConverterContext context) {
			this.D(context);
			ExecuteStatement(context);
		}

		public virtual void ExecuteStatement(ConverterContext context) {
		}

		protected internal ContextVariableMap<string, mqj> requestParameters = new ContextVariableMap<string, mqj>();
		protected internal ContextVariableMap<string, string> queryOptions = new ContextVariableMap<string, string>();
		protected internal mSD requestOptions = new mSD();

		/// <summary>
		/// Statement types 6, 4, 3 and 5 each pick a different parser statement, and any other
		/// value throws MetadataException. Must run before Process, which reads statement and
		/// request.
		/// </summary>
		protected internal virtual void Prepare(ConverterContext context, nDo statementType) {
			this.dxm = context;
			SqlParser parser = (SqlParser) context.Ko("query");
			bool notMatched = !(statementType == (nDo) 6);
			if (!notMatched) {
				this.statement = parser.rG();
			} else {
				notMatched = !(statementType == (nDo) 4);
				if (!notMatched) {
					this.statement = parser.rs();
				} else {
					notMatched = !(statementType == (nDo) 3);
					if (!notMatched) {
						this.statement = parser.rv();
						this.isJsonMode = false;
					} else {
						notMatched = !(statementType == (nDo) 5);
						if (!notMatched) {
							this.statement = parser.rA();
						} else {
							throw new MetadataException("ODataCUDOperation", "Statement type not supported.");
						}
					}
				}
			}
			this.BatchSize = this.dxr.na("batchsize", 0);
			this.request = ODataBatchRoot.j(this.dxr, context, this.dxn, this.statement.EI().D(), this.statement.EI().U(), this.statement.D(), true);
		}

		protected internal virtual void Process(ConverterContext context) {
			this.isTestMode = !StringUtil.xf(this.dxr.vM("HTTPTestFile"));
			// Read once and stamped on every batch by CreateBatch, so it has to be set before
			// SendBatches runs.
			this.batchTableHref = StringUtil.oN(this.dxn.cM("batch_tablehref"), this.request.ST("other:TableHref"));
			string path = this.request.t();
			jD connection = this.dxr.vu();
			// ResolveKeys runs the source query again with its own reader, so this reader stays
			// unread until SendBatches.
			ql reader = this.ExecuteSourceQuery(connection);
			qC rowContext = this.CreateRowContext(reader);
			this.ResolveKeys(path, context, this.requestParameters, this.queryOptions, this.requestOptions, connection);
			this.SendBatches(connection, reader, rowContext);
		}

		private ql ExecuteSourceQuery(jD connection) {
			try {
				string sql = DbTypeConverter.mn(this.statement);
				return connection.D(QueryTemplate.s(sql).r());
			} catch (System.Exception ex) {
				throw new QueryException(ErrorFormatter.e(ex));
			}
		}

		/// <summary>
		/// Picks row-context arguments by statement subtype: Dle, then DlP, otherwise a cast to
		/// nof; a failed cast is caught and rethrown as QueryException.
		/// </summary>
		private qC CreateRowContext(ql reader) {
			qC result;
			try {
				bool notMatched = !(this.statement is Dle);
				if (!notMatched) {
					result = new qC(reader, ((Dle) this.statement).U().Eb(), ((Dle) this.statement).U().Eb(), this.statement.EI(), (IStreamSource) this.dxr);
					return result;
				}
				notMatched = !(this.statement is DlP);
				if (!notMatched) {
					result = new qC(reader, ((DlP) this.statement).B().Eb(), this.statement.Eb(), this.statement.EI(), (IStreamSource) this.dxr);
					return result;
				}
				result = new qC(reader, ((nof) this.statement).U().Eb(), this.statement.Eb(), this.statement.EI(), (IStreamSource) this.dxr);
				return result;
			} catch (System.Exception ex) {
				throw new QueryException(ErrorFormatter.e(ex));
			}
		}

		/// <summary>
		/// Looks only at the first source row. A column index of -1 or a value flagged by
		/// StringUtil.xf marks an options key as missing. If any key is missing, options is rebuilt
		/// from that row's key names, and names with no entry in parameters are skipped. With no
		/// rows it returns early and leaves options as P set them.
		/// </summary>
		protected internal virtual void ResolveKeys(string path, ConverterContext context, ContextVariableMap<string, mqj> parameters, ContextVariableMap<string, string> options, mSD settings, jD connection) {
			base.P(path, context, parameters, options, settings);
			ql reader = this.ExecuteSourceQuery(connection);
			qC rowContext = this.CreateRowContext(reader);
			bool check = reader.FZ();
			if (!check) {
				return;
			}

			bool missingKey = false;
			JsonIterator keys = StringUtil.pM(options);
			while (keys.QG()) {
				string key = (string) keys.dZ();
				int index = reader.FQ(key);
				check = index >= 0 && !StringUtil.xf(reader.Fh(index));
				if (!check) {
					missingKey = true;
				}
			}

			check = missingKey;
			if (!check) {
				reader.In();
			} else {
				// With no key names, options keeps its current entries.
				string[] keyNames = ODataBatchRoot.MP(context, reader, rowContext).dS();
				check = keyNames.Length <= 0;
				if (!check) {
					options.Clear();
					string[] names = keyNames;
					for (int i = 0; i < names.Length; i++) {
						string name = names[i];
						mqj parameter = parameters.D(name);
						check = parameter == null;
						if (!check) {
							options.D(parameter.a, parameter.Y);
						}
					}
				}
				reader.In();
			}
		}

		/// <summary>
		/// Example with BatchSize 2 and 5 rows: rows 1-2 go out as one batch, rows 3-4 as a second,
		/// and row 5 is sent alone when the reader runs out. count resets to 0 after each full
		/// batch, so Content-ID restarts at 1. With BatchSize 0, canAdd stays true and there is
		/// only the final submit.
		/// </summary>
		private void SendBatches(jD connection, ql reader, qC rowContext) {
			bool canAdd = true;
			ResourceInfo resource = ODataBatchRoot.j(this.dxr, this.dxm, this.dxn, this.statement.EI().D(), this.statement.EI().U(), this.statement.D(), true);
			string contentType = Dc(resource);
			mPS batch = this.CreateBatch();
			int count = 0;
			while (reader.FZ()) {
				while (canAdd) {
					this.AddRequest(count, contentType, batch, reader, rowContext, "");
					canAdd = (count = count + 1) < this.BatchSize || this.BatchSize == 0;
					if (!reader.FZ()) {
						this.SubmitBatch(this.dxm, connection, batch);
						batch = null;
						break;
					}
					if (!canAdd) {
						this.SubmitBatch(this.dxm, connection, batch);
						batch = this.CreateBatch();
						canAdd = true;
						count = 0;
					}
				}
			}

			// After all batches, any row-context column whose value contains "#temp" after its
			// first character is passed to DTX.D, and a failure there becomes QueryException.
			for (int i = 0; i < rowContext.D.Length; i++) {
				string value = reader.Fh(rowContext.bpz[i]);
				bool skip = value == null || !(value.ToLower().IndexOf("#temp") > 0);
				if (!skip) {
					try {
						DTX.D(this.dxr.vu(), value);
					} catch (System.Exception ex) {
						throw new QueryException(ex);
					}
				}
			}
		}

		protected internal virtual string GetHttpMethod() {
			string method = "";
			return method;
		}

		protected internal virtual void ProcessResponses(jD connection, XmlNodeBuilder[] responses) {
			this.j(this.dxm, connection, this.queryOptions, responses, this.G, (ValueList) null);
		}

		/// <summary>
		/// Found on the first request of each batch (index 0) and reused for the rows after it;
		/// stays -1 until an etag column is found.
		/// </summary>
		int etagIndex = -1;

		/// <summary>
		/// Host is batch.P() plus the row's key path. When v is set, an If-Match header is added
		/// from the row's etag after DA.
		/// </summary>
		protected internal virtual void AddRequest(int index, string contentType, mPS batch, ql reader, qC rowContext, string url) {
			string keyPath = this.Dv(reader);
			string body = "";
			bool skip = !this.isJsonMode;
			if (!skip) {
				body = this.BuildBody(contentType, reader, rowContext);
			}

			NodeNameArgs<mPa> headers = this.BuildHeaders(index, contentType, batch.P() + keyPath);
			skip = !this.v;
			if (!skip) {
				bool noEtag = index != 0 || !(reader.FQ("etag") > -1);
				if (!noEtag) {
					this.etagIndex = reader.FQ("etag");
				}
				string etag = "";
				noEtag = this.etagIndex <= -1;
				if (!noEtag) {
					etag = reader.Fh(this.etagIndex);
				}

				etag = this.DA(etag);
				// If-Match: * matches any current version of the resource under HTTP rules; it is
				// used when StringUtil.xf flags the etag.
				headers.Add(new mPa("If-Match", ( !StringUtil.xf(etag) ? etag : "*")));
			}
			batch.X(index, body, url, headers);
		}

		/// <summary>
		/// Content-ID is index plus 1. In JSON mode, accept is the Atom/XML list only when
		/// contentType is exactly application/atom+xml, and application/json otherwise. Cookie and
		/// X-CSRF-Token are added when dxz is set.
		/// </summary>
		protected internal virtual NodeNameArgs<mPa> BuildHeaders(int index, string contentType, string host) {
			NodeNameArgs<mPa> headers = new NodeNameArgs<mPa>();
			headers.Add(new mPa("Host", host));
			headers.Add(new mPa("Accept-Encoding", "gzip, deflate"));
			NodeNameArgs<mPa> result;
			bool skip = !this.isJsonMode;
			if (!skip) {
				headers.Add(new mPa("Content-Type", contentType));
			}
			headers.Add(new mPa("Content-ID", StringUtil.fH(index + 1)));
			skip = !this.dxz;
			if (!skip) {
				headers.Add(new mPa("Cookie", this.dxr.vM("_sapcookie")));
				headers.Add(new mPa("X-CSRF-Token", this.dxr.vM("")));
			}
			skip = !this.isJsonMode;
			if (!skip) {
				skip = !contentType.Equals("application/atom+xml");
				if (!skip) {
					headers.Add(new mPa("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
					result = headers;
					return result;
				}
				headers.Add(new mPa("accept", "application/json"));
			}
			result = headers;
			return result;
		}

		protected internal virtual string BuildBody(string contentType, ql reader, qC rowContext) {
			string body = this.BuildPayload(contentType, reader, rowContext, false);
			return body;
		}

		/// <summary>
		/// The nof check runs first, so operation is "update" for nof, "insert" for DlP and empty
		/// for anything else.
		/// </summary>
		protected internal virtual string BuildPayload(string contentType, ql reader, qC rowContext, bool isPost) {
			string operation = "";
			bool skip = !(this.statement is nof);
			if (!skip) {
				operation = "update";
			} else {
				skip = !(this.statement is DlP);
				if (!skip) {
					operation = "insert";
				}
			}

			string payload = this.e(reader, contentType, this.O(), this.requestOptions, this.requestParameters, this.queryOptions, rowContext, "", "", operation, isPost);
			skip = StringUtil.xf(payload) || !contentType.Contains("xml");
			if (!skip) {
				payload = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + payload;
			}
			string result = payload;
			return result;
		}

		/// <summary>
		/// The batch fields go into dxn before PrepareBatchOptions and the send, so subclass
		/// options can see them. continueonerror is "true" unless dya is set, in which case it
		/// comes from the ContinueOnError setting.
		/// </summary>
		private void SubmitBatch(ConverterContext context, jD connection, mPS batch) {
			this.dxn.Jh("batchid", batch.j());
			this.dxn.Jh("postdata", batch.ToString());
			this.dxn.Jh("continueonerror", this.dya ? this.dxr.vM("ContinueOnError") : "true");
			this.H(this.dxn);
			this.dxn.Jh("parentType", "Singleton");
			this.PrepareBatchOptions();
			XmlNodeBuilder[] responses = context.Jn((IBatchVisitor) new mSh(), this.dxn);
			this.ProcessResponses(connection, responses);
		}

		/// <summary>
		/// Test mode, table href, HTTP verb and the dya flag are copied onto each new batch.
		/// </summary>
		private mPS CreateBatch() {
			mPS batch = new mPS(this.isTestMode);
			batch.m(this.batchTableHref);
			batch.C(this.GetHttpMethod());
			batch.L(this.dya);
			mPS result = batch;
			return result;
		}

		protected internal virtual void PrepareBatchOptions() {
		}

		public string GetDefaultPath() {
			string path = null;
			return path;
		}
	}
#pragma warning restore CS0108
}
