/*
 * Deletes one QuickBooks entity, transaction or line item. Execute refuses a request without an
 * id, then prepares Message through Initialize and the qbXML version settings. ProcessDelete picks
 * an operation key from ObjectType, fills Message, and runs the processor cached under that key
 * with this object as the response sink. CollectResult stores each returned row in Records, which
 * ProcessDelete clears first, and one output row carrying the input id is pushed afterwards.
 */
using System;
using rsb;

namespace QbXmlRequests {
	//The procedure class for delete.
	internal class DeleteOperation : QbRequestBuilder, IRequestProcessor, IResponseSink {
		public void Execute(RequestContext context) {
			// The id check runs before Initialize, so a request with no id fails with a 500 error
			// before any message is built.
			bool hasId = !FlagHelper.rW(context.TF("id"));
			if (!hasId) {
				throw ErrorFactory.b("500", "The Id must be specified to perform a delete.");
			}
			Initialize(context);
			ConnectionSettingsBuilder.ApplyQbxmlVersion(context, Message);
			this.ProcessDelete(context);
		}

		public void ProcessDelete(RequestContext context) {
			string operationKey = "";
			QueryRequest query;
			ColumnDescriptor[] columns;
			// notMatched is reused for each ObjectType test and is false when the tested branch
			// applies. The comparisons are ordinal and case-sensitive, so 'knownlist' matches no
			// branch.
			bool notMatched = !ObjectType.Equals("KnownList") && !ObjectType.Equals("KnownTransaction");
			if (!notMatched) {
				operationKey = "qbDelete" + EntityName;
				Message.EB("id", context.TF("id"));
			}else {
				// Generic List and Transaction deletes share the single 'qbDelete' key. They tell
				// it which kind to delete through objecttype 'List' or 'Txn', plus the entity
				// name.
				notMatched = !ObjectType.Equals("List") && !ObjectType.Equals("Transaction");
				if (!notMatched) {
					operationKey = "qbDelete";
					notMatched = !ObjectType.Equals("List");
					if (!notMatched) {
						Message.EB("objecttype", "List");
					}else {
						Message.EB("objecttype", "Txn");
					}
					Message.EB("objectname", EntityName);
				}else {
					notMatched = !ObjectType.Equals("LineItem");
					if (!notMatched) {
						// A line item is removed through the entity's update key with DELETE line
						// behaviour. At least one child column must exist, because its select
						// column name is requested back alongside EditSequence.
						operationKey = "qbUpdate" + EntityName;
						this.SetIdAndLineKey(context.TF("id"));
						AddLineBehaviors(context, "DELETE");
						query = (QueryRequest)context.TC("query");
						columns = QbRequestBuilder.GetChildColumns(context, query.i().U());
						Message.EB("includeretelements", "EditSequence," + columns[0].f("other:selectcolumnname"));
					}
				}
			}
			// Any other ObjectType, OtherCollection included, leaves the key empty and ends in
			// this error.
			notMatched = !FlagHelper.rW(operationKey);
			if (!notMatched) {
				string code = "500";
                string message = "Unknown {0}. Please set one of the following: {1}.";
                object[] args = new object[2];
                args[0] = "ObjectType";
                args[1] = "KnownList, KnownTransaction, LineItem, List, or Transaction.";
				throw ErrorFactory.b(code, message, args);
			}
			Records.Clear();
			((RequestProcessor)(object) context).Iu(QbRequestBuilder.KeyCache.G(operationKey), Message, (IResponseSink)(object)this);
			context.EJ("id", context.TF("id"));
			context.MK();
		}

		public string BuildDescriptor() {
			InfoBuilder info = new InfoBuilder();
			info.MP("<rsb:info                     desc='Deletes a single entity, transaction, or line item from QuickBooks.'>");
			info.MP("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
			info.MP("<input name='id'              desc='The Id of the object if performing a get operation.' required='true' />");
			info.MP("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
			info.MP("<input name='conn'            desc='The connection property.' />");
			info.MP("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MP("<output name='id'             desc='Id of the returned entity.' />");
			info.MP("<output name='*'              desc='Entities may be returned with many values.' />");
			info.MP("</rsb:info>");
			string result = info.ToString();
			return result;
		}
		public void CollectResult(ResponseData data) {
			ResponseRow row = ((ResponseAccessor)(object)data).y();
			Records.Add(row);
		}
	}
}
