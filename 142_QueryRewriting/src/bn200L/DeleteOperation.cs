/*
 * Handles a bTa.mD statement by sending a DELETE request to BaseUrl, then the resolved table name,
 * a slash, and the value JG.pG yields from the statement for sys_id. No row callback is passed, so
 * resultRows stays empty and WriteResults reports exactly one affected row.
 */
using BT;
using System;
namespace bn200L {
	
	
	internal class DeleteOperation : OperationBase, OU {
		public DeleteOperation() {
		}
		
		public void NN(iTG operationContext) {
			Initialize(operationContext);
			if ((query == null)) {
				throw KGU.E("500", "The SQL statement must not be empty.");
			}
			// Any other statement type is rejected with code 500 before a request is built.
			if ((query.d() != bTa.mD)) {
				throw KGU.E("500", "The SQL statement \'{0}\' is not supported.", query.K());
			}
			// The name is lowercased first. ResolveTableName then swaps in any other:internalname
			// and turns a system_ prefix back into sys_.
			System.String tableName = ResolveTableName(query.U().K().ToLower(), false);
			System.String url = ((settings.YW("BaseUrl") + tableName) 
						+ ("/" 
							+ JG.pG(query.U().MP(), "sys_id")));
			settings.ck("url", url);
			settings.ck("jsonPath", "/json/result");
			settings.ck("requesttype", "DELETE");
			context.aO(new KGw(), settings);
			WriteResults();
		}
		
		public System.String ND() {
			System.String result = null;
			return result;
		}
	}
}
