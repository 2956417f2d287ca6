/*
 * Handles a bTa.J statement by sending the BuildPostData body as a POST to BaseUrl plus the
 * resolved table name. aq keeps each returned row, and WriteResults then writes the affected-row
 * count followed by those rows.
 */
using BT;
using System;
namespace bn200L {
	
	
	internal class InsertOperation : OperationBase, OU, wF {
		public InsertOperation() {
		}
		
		public void NN(iTG operationContext) {
			Initialize(operationContext);
			if ((query == null)) {
				throw KGU.E("500", "The SQL statement must not be empty.");
			}
			if ((query.d() != bTa.J)) {
				throw KGU.E("500", "The SQL statement \'{0}\' is not supported.", query.K());
			}
			// BuildPostData receives the lowercased name as written in the statement; only the URL
			// uses the resolved name.
			System.String tableName = query.t().K().ToLower();
			System.String url = (settings.YW("BaseUrl") + ResolveTableName(tableName, false));
			settings.ck("url", url);
			settings.ck("jsonPath", "/json/result");
			settings.ck("postdata", BuildPostData(tableName));
			settings.ck("requesttype", "POST");
			context.Hv(new KGw(), settings, this);
			WriteResults();
		}
		
		public System.String ND() {
			System.String result = null;
			return result;
		}
		
		/// <summary>
		/// Rows are only collected here and are written afterwards by WriteResults.
		/// </summary>
		public void aq(ieJ row) {
			resultRows.Add(row);
		}
	}
}
