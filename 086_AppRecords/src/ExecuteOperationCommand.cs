/*
 * Runs one record operation picked by the connection's "operation" setting: a paged query, an
 * insert, an update or a delete on the table named in the `_query` record. Execute first fills the
 * inherited connection record through LoadConnection, then adds module, connectionobject and
 * operation-specific keys to it. It hands that record to the matching step through stmt.vY.
 * Missing table, operation or post data, or an unknown operation name, end in a
 * FileOperationException.
 */
using System;
namespace App.Records {
	internal class ExecuteOperationCommand:CommandBase, ICommand {
	
		/// <summary>
		/// These are set while a query runs. limit comes from the query's "limit" value, and offset
		/// changes only when rows@next is present.
		/// </summary>
		private int offset = 0;
		private int limit = 0;
		public void Execute(ExecutionContext stmt) {
			// This must come first, because every later step reads from and writes to
			// this.connection, which stays null until LoadConnection runs.
			LoadConnection (stmt);
			StringSplitter.W(stmt.FZ( ),this.connection,false);
			ILanguageService langService = (ILanguageService) stmt.KT("language.service");
			IRecord query = langService.KF("_query");
			IRecord conn = langService.KF("_connection");
			string table ;
			string operation ;
			table  = query.hu("table");
			operation  = this.connection.hu("operation");
			if (StringSplitter.Yx(table)) {
				throw new FileOperationException("SugarCRMError","No table specified");
			}
			if (StringSplitter.Yx(operation)) {
				throw new FileOperationException("SugarCRMError","No operation specified");
			}
			this.connection.RK("module",table);
			this.connection.RK("connectionobject",conn.hu("connectionobject"));
			if (operation.Equals("sugarcrmQuery")) {
				int requestMax = 0;
				
				try {
					// StringSplitter.z is given the pagesize setting with 1000 as its second
					// argument. A FileOperationException from it is rethrown with the raw pagesize
					// text in the message.
					requestMax = StringSplitter.z(conn.hu("pagesize"),1000);
				} catch (FileOperationException ) {
					throw new FileOperationException("SugarCRMException", "Invalid Pagesize: [" + conn.hu("pagesize") + "]");
				}
				this.limit = StringSplitter.z(query.hu("limit"),0);
				// A positive limit smaller than the page size replaces it. For example, pagesize
				// 1000 and limit 250 give max_num "250", while limit 0 or 5000 leaves 1000.
				if (this.limit > 0 && (this.limit < requestMax))  {
					requestMax = this.limit;
				}
				this.connection.RK("max_num",""+requestMax);
				// rows@next carries the continuation point from a previous page. It is passed on
				// as "offset" and also parsed, so that the limit check further down can use it.
				if (! StringSplitter.Yx(stmt.Ks("rows@next"))) {
					String nextK = stmt.Ks("rows@next");
					this.connection.RK("offset",nextK);
					offset = StringSplitter.z(nextK,0);
				}
				this.connection.RK("filter",query.hu("SugarFilter"));
				this.connection.RK("order_by",query.hu("SugarOrder"));
				string onlyCols = query.hu("selectcolumns");
				if (onlyCols != null && ! onlyCols.Equals("*")) {
					bool sameList = true;
					string[] fields = StringSplitter.D(onlyCols.ToLower(),true,",");
					this.connection.RK("query:table",table);
					IRecord[] columns = stmt.vB(new RowFactory( ), this.connection);
					
					// Checks only that every column returned by vB for this table appears in the
					// requested list, compared in lower case. For example, columns id and name
					// with a selection of "name,id" count as the same list, while a selection of
					// just "id" does not.
					foreach (IRecord column in columns) {
						string name = column.hu("columnname");
						name  = name.ToLower();
						bool found = false;
						foreach (string field in fields) {
							if (name.Equals(field)) {
								 found = true;
								break;
							}
						}
						if (! found) {
							sameList = false;
							break;
						}
					}
					// When the selection covers every column, "fields" is sent as an empty string
					// instead of the list.
					if (sameList)  {
						onlyCols = "";
					}
					this.connection.RK("fields",onlyCols.ToLower());
				} 
				// Stops paging once the offset reaches the limit. For example, limit 250 and
				// rows@next 250 return here, so no select step runs.
				if (this.limit > 0 && this.offset >= this.limit)  {
					return;
				}
				stmt.vY(new SugarSelectStep( ),this.connection);
			} else if  (operation.Equals("sugarcrmInsert")) {
				string postData ;
				postData  = query.hu("SugarInsert");
				if (StringSplitter.Yx(postData)) {
					throw new FileOperationException("SugarCRMError","Failed to generate post data for INSERT.");
				}
				this.connection.RK("postdata",postData);
				stmt.vY(new SugarInsertStep( ),this.connection);
			} else if  (operation.Equals("sugarcrmUpdate")) {
				string postData ;
				postData  = query.hu("SugarUpdate");
				if (StringSplitter.Yx(postData)) {
					throw new FileOperationException("SugarCRMError","Failed to generate post data for UPDATE.");
				}
				this.connection.RK("postdata",postData);
				stmt.vY(new SugarUpdateStep( ),this.connection);
			} else if  (operation.Equals("sugarcrmDelete")) {
				string id ;
				id  = this.connection.hu("id");
				if (StringSplitter.Yx(id)) {
					throw new FileOperationException("SugarCRMError","The id must be specified to perform a DELETE");
				}
				// A delete needs only an id, so the post data is a one-field JSON object built
				// here around the id after StringSplitter.cQ.
				this.connection.RK("postdata","{ \"id\": \"" + StringSplitter.cQ(id,false) + "\" }");
				stmt.vY(new SugarDeleteStep( ),this.connection);
			} else {
				throw new FileOperationException("SugarCRMError","Invalid operation [" + operation + "]");
			}
		}
		
		public string GetDescription() {
			InfoBuilder src = new InfoBuilder();
			src.eF("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
			src.eF("<input name='*'               desc='Inputs may vary for various operations.' />");
			src.eF("<output name='id'             desc='Id of the returned entity.' />");
			src.eF("<output name='*'              desc='Entities may be returned with many values.' />");
			src.eF("</rsb:info>");
			string retstr = src.ToString();
			return retstr;
		}
	}
}
