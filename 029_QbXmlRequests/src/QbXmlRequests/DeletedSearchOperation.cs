/*
 * Lists rows deleted from QuickBooks within a modified-date range taken from the query.
 * ProcessSearch maps ObjectType to a deleted-entities or deleted-transactions key, runs it, and
 * pushes one output row per result with its ListID or TxnID. For LineItem it then runs
 * SearchLineItems, which queries the line items through QueryExecutor and pushes them with a
 * delete-by column. A request carrying rows@next skips the deleted search and goes straight to
 * SearchLineItems. Records is shared by both calls and is cleared before each one.
 */
using System;
using rsb;

namespace QbXmlRequests {
	internal class DeletedSearchOperation : QbRequestBuilder, IRequestProcessor, IResponseSink {
		public void Execute(RequestContext context) {
			Initialize(context);
			ConnectionSettingsBuilder.ApplyQbxmlVersion(context, Message);
			this.ProcessSearch(context);
		}

		public void ProcessSearch(RequestContext context) {
			QueryRequest query = (QueryRequest)context.TC("query");
			QueryRequestBuilder builder = new QueryRequestBuilder();
			// The builder only serves to derive the start and end modified dates from the query's
			// item. Its result columns, normalize setting, row limit and select mode are set from
			// the query and the connection first.
			ColumnCollection columns = QbRequestBuilder.GetChildDefinition(context, query.i().xg().N());
			builder.SetResultColumns(columns);
			builder.SetNormalizeSchema(Connection.c("normalizeschema", false));
			builder.SetRowLimit(QbRequestBuilder.ParseDecimal(Connection.lW("")));
			builder.SetStarSelectMode(Connection.lW("starselectmode"));
			builder.ApplyItem(query.fw());
			string operationKey = "";
			string lineListType = "";
			Message.EB("startmodifieddate", builder.GetStartModifiedDate());
			Message.EB("endmodifieddate", builder.GetEndModifiedDate());
			if (ObjectType.Equals("KnownList") || ObjectType.Equals("List")) {
				operationKey = "qbSearchDeletedEntities";
			}else if (ObjectType.Equals("KnownTransaction") || ObjectType.Equals("Transaction")) {
				operationKey = "qbSearchDeletedTransactions";
			}else if (ObjectType.Equals("LineItem") || ObjectType.Equals("OtherCollection")) {
				string listType = context.TF("listtype");
				if (listType != null && listType.Equals("List")) {
					lineListType = "KnownList";
					operationKey = "qbSearchDeletedEntities";
				}else {
					lineListType = "KnownTransaction";
					operationKey = "qbSearchDeletedTransactions";
				}
			}

			// A rows@next value means a later page of line items was asked for, so the deleted
			// search is not repeated.
			if (!FlagHelper.rW(context.TF("rows@next"))) {
				this.SearchLineItems(context, lineListType);
				return;
			}
			if (FlagHelper.rW(operationKey)) {
				string code = "500";
                string message = "Unknown {0}. Please set one of the following: {1}.";
                object[] args = new object[2];
                args[0] = "ObjectType";
                args[1] = "KnownList, KnownTransaction, LineItem, List, or Transaction.";
				throw ErrorFactory.b(code, message, args);
			}
			Message.EB("querytype", EntityName);
			// EntityName is sent both as querytype and as txntype, so the same message serves
			// either key.
			Message.EB("txntype", EntityName);
			Records.Clear();
			((RequestProcessor)(object) context).Iu(QbRequestBuilder.KeyCache.G(operationKey), Message, (IResponseSink)(object) this);
			for (int i = 0; i < Records.L(); i++) {
				ResponseData record = (ResponseData)(Records.A(i));
				string id = "";
				// The id stays empty when the expected field is missing from a record, and that
				// row is still pushed.
				if (operationKey.Equals("qbSearchDeletedEntities")) {
					if (!FlagHelper.rW(record.TK("listid"))) {
						id = record.TK("listid");
					}
				}else if (operationKey.Equals("qbSearchDeletedTransactions")) {
					if (!FlagHelper.rW(record.TK("txnid"))) {
						id = record.TK("txnid");
					}
				}
				// Line item output names its id column with the entity prefix and records that
				// column name in deleteby, so the reader knows which column holds the id.
				// OtherCollection uses the plain id column.
				if (ObjectType.Equals("LineItem")) {
					string prefix = this.GetEntityPrefix();
					context.EJ("deleteby", prefix + "id");
					context.EJ(prefix + "id", id);
				}else {
					context.EJ("id", id);
				}
				context.MK();
			}
			if (ObjectType.Equals("LineItem")) {
				this.SearchLineItems(context, lineListType);
			}
		}

		private void SearchLineItems(RequestContext context, string listObjectType) {
			ResponseData request = context.MB();
			// The request is a fresh copy of the caller's inputs, so setting objecttype here
			// leaves Message unchanged.
			FlagHelper.Dg(context.MO(), request, false);
			request.EB("objecttype", listObjectType);
			request.MI("outputitem");
			Records.Clear();
			((RequestProcessor)(object) context).Iu((IRequestProcessor)(object)new QueryExecutor(), request, (IResponseSink)(object) this);
			for (int i = 0; i < Records.L(); i++) {
				ResponseData record = (ResponseData)(Records.A(i));
				string prefix = this.GetEntityPrefix();
				context.EJ("deleteby", prefix + "id");
				context.EJ(prefix + "id", record.TK("id"));
				// rows@next is passed on only when the query returned one, so the caller can ask
				// for the next page.
				if (!FlagHelper.rW(record.TK("rows@next"))) {
					context.EJ("rows@next", record.TK("rows@next"));
				}
				context.MK();
			}
		}

		public string BuildDescriptor() {
			InfoBuilder info = new InfoBuilder();
			info.MP("<rsb:info                            desc='Gets the deleted rows from the specified table in QuickBooks.'>");
			info.MP("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
			info.MP("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
			info.MP("<input name='listtype'        desc='The type of list. For instance, Txn or List.' value='Txn, List' />");
			info.MP("<input name='conn'            desc='The connection property.' />");
			info.MP("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MP("<output name='*'              desc='Entities may be returned with many values.' />");
			info.MP("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		/// <summary>
		/// The data is kept as ResponseData, not converted, because both loops cast the entries of
		/// Records back to ResponseData.
		/// </summary>
		public void CollectResult(ResponseData data) {
			Records.Add(data);
		}
	}
}
