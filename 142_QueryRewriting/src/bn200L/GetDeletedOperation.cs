/*
 * Reads deleted records for the statement's table from sys_audit_delete. For each result row it
 * hands that row's payload text to an MH parser rooted at "/" plus the table name.
 * InitializeStatement must run before the URL is built, because queryBuilder and table come from
 * it. aq is the per-row callback, registered by passing this.
 */
using BT;
using System;
namespace bn200L {
	internal class GetDeletedOperation : OperationBase, OU, wF {
		
		private MH parser;
		
		private System.String tableName = "";
		
		public GetDeletedOperation() {
		}
		
		public System.String ND() {
			System.String result = null;
			return result;
		}
		
		public void NN(iTG operationContext) {
			parser = new MH(operationContext);
			InitializeStatement(operationContext, bTa.L);
			tableName = ResolveTableName(table.K(), false).ToLower();
			System.String nextLink = context.vI("rows@next");
			System.String url;
			// When Ha.om is true for the saved rows@next value, the first page URL is built from
			// queryBuilder. Otherwise the first item of Ha.de on that value and "|" becomes the
			// URL.
			if (Ha.om(nextLink)) {
				url = ((((settings.YW("BaseUrl") + "sys_audit_delete") 
							+ queryBuilder.w(query.mX(), tableName))));
			}
			else {
				url = Ha.de(nextLink, "|")[0];
			}
			settings.ck("url", url);
			settings.ck("jsonPath", "/json/result");
			settings.ck("requesttype", "GET");
			operationContext.Hv(new KGw(), settings, this);
		}
		
		public void aq(ieJ row) {
			// The payload column's position is looked up by name in the row's first structure,
			// then used as an index into its second.
			iqa values = ((iqa)(((System.Object)(row.GY()))));
			iqq payloads = ((iqq)(((System.Object)(row.GG()))));
			System.Object index = values.i("payload");
			System.String payload = ((System.String)(payloads.b(((System.Int32)(index)))));
			context.GL().Yr(false);
			context.GL().YY("*");
			// A new MH is built for every row, replacing the one created in NN.
			parser = new MH(context);
			parser.V(payload, ("/" + tableName));
		}
	}
}
