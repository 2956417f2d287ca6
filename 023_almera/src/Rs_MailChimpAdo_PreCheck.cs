/*
 * Finds a parent id that a resource path needs but the inputs lack, by requesting one item from
 * the parent collection and taking its id. PreCheckForValue maps the column name to a parent path
 * and collection name, resolving workflowid or listid first where that path needs one. It then
 * runs the query with itself as the recordset, so AddData collects the rows, and restores parts of
 * serverData afterwards.
 */
using System;

using brisaro = almera;

namespace almera {
	/// <summary>
	/// A routine to perform a query to MailChimp to retrieve the id.
	/// </summary>
	internal class Rs_MailChimpAdo_PreCheck : brisaro.IRecordset {
		
		#region member variables and constructors
		/// <summary>
		/// Rows from the latest query; cleared after each successful lookup so the instance can be
		/// used again.
		/// </summary>
		private brisaro.ObjectList recordList = new brisaro.ObjectList();
		
		public Rs_MailChimpAdo_PreCheck(){}

		#endregion

		/// <summary>
		/// Returns an id from MailChimp for the given id column
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="serverData"></param>
		/// <param name="columnName"></param>
		/// <param name="xpath"></param>
		/// <param name="tableName"></param>
		/// <returns></returns>
		/// <exception cref="brisaro.BrisaRoException"></exception>
		public string PreCheckForValue(brisaro.ICmd cmd, brisaro.IResourceData serverData, string columnName, string xpath, string tableName) {
			string result = "";
			// Names are compared lower-cased; a name not handled below throws, asking for that
			// input.
			columnName = columnName.ToLower();
			string parentTableName = "";
			string parentColumnName = "";
			string origXPath = serverData.GetProperty("xpath");

			if (columnName.Equals("listid")) {
				parentTableName = "lists";
				parentColumnName = "lists";
			}else if (columnName.Equals("emailid")) {

				// to get emailid we need the workflowid
				string workflowid = "";
				// An emailid needs the workflow id in its path. A missing workflow id is looked up
				// first by a separate instance, so its rows stay apart, and is then stored in
				// serverData.
				if (serverData.GetProperty("workflowid") == null) {
					Rs_MailChimpAdo_PreCheck queryGetWorkflowid = new Rs_MailChimpAdo_PreCheck();
					workflowid = queryGetWorkflowid.PreCheckForValue(cmd, serverData, "workflowid", "workflow_id", tableName);
					serverData.SetProperty("workflowid", workflowid);
				}else {
					workflowid = serverData.GetProperty("workflowid");
				}

				parentColumnName = "emails";
				parentTableName = "automations/{workflow_id}/emails".Replace("{workflow_id}", workflowid);
			}else if (columnName.Equals("campaignid")) {
				parentColumnName = "campaigns";
				parentTableName = "campaigns";
			}else if (columnName.Equals("workflowid")) {
				parentColumnName = "automations";
				parentTableName = "automations";
			}else if (columnName.Equals("conversationid")) {
				parentColumnName = "conversations";
				parentTableName = "conversations";
			}else if (columnName.Equals("folderid")) {
				parentColumnName = "folders";
				parentTableName = "file-manager/folders";
			}else if (columnName.Equals("categoryid")) {
				// to get categoryid we need listid
				string listid = "";
				// Interest categories sit under a list, so a missing listid is resolved and stored
				// the same way first.
				if (serverData.GetProperty("listid") == null) {
					Rs_MailChimpAdo_PreCheck queryGetListid = new Rs_MailChimpAdo_PreCheck();
					listid = queryGetListid.PreCheckForValue(cmd, serverData, "listid", "list_id", tableName);
					serverData.SetProperty("listid", listid);
				}else {
					listid = serverData.GetProperty("listid");
				}

				parentColumnName = "categories";
				parentTableName = "/lists/{list_id}/interest-categories".Replace("{list_id}", listid);
			}else if (columnName.Equals("urlid")) {
				// urlid is looked up from the same folders collection as folderid.
				parentColumnName = "folders";
				parentTableName = "file-manager/folders";
			}else if (columnName.Equals("memberid")) {

				string listid = "";
				if (serverData.GetProperty("listid") == null) {
					Rs_MailChimpAdo_PreCheck queryGetListid = new Rs_MailChimpAdo_PreCheck();
					listid = queryGetListid.PreCheckForValue(cmd, serverData, "listid", "list_id", tableName);
					serverData.SetProperty("listid", listid);
				}else {
					listid = serverData.GetProperty("listid");
				}

				parentColumnName = "members";
				parentTableName = "lists/{list_id}/members".Replace("{list_id}", listid);
			}else {
				throw new brisaro.BrisaRoException("MailChimp Error", "The " + columnName + " input must be set to retrieve data from [" + tableName + "].");
			}

			// resource and method are saved so they can be restored after the query; the request
			// asks for one item and only its id.
			string tmpResource = serverData.GetProperty("resource");
			string tmpMethod = serverData.GetProperty("method");
			serverData.SetProperty("resource", parentTableName);
			serverData.SetProperty("method", "GET");
			serverData.SetProperty("fields", parentColumnName + ".id");
			serverData.SetProperty("count", "1");
			serverData.SetProperty("columns", "id");
			serverData.SetProperty("columnxpaths", "id");
			serverData.SetProperty("aggregates", "");
			serverData.SetProperty("aggregatexpaths", "");
			serverData.SetProperty("xpath", parentColumnName);
			serverData.SetProperty("multiitemresponse", "true");

			cmd.ExecuteSPWithResultSet(new Rs_MailChimpAdo_MailChimpQuery(), serverData, this);

			// xpath, resource and method are restored and columns and columnxpaths are cleared.
			// fields, count, aggregates and multiitemresponse keep the values set above.
			serverData.SetProperty("xpath", origXPath);
			serverData.SetProperty("resource", tmpResource);
			serverData.SetProperty("method", tmpMethod);
			serverData.SetProperty("columns", "");
			serverData.SetProperty("columnxpaths", "");

			// Only the first row's id is used; no rows throws an error that names the parent path.
			if (recordList.Count() > 0) {
				result = ((brisaro.IResourceData) recordList.Get(0)).GetProperty("id");
			}else {
				throw new brisaro.BrisaRoException("MailChimp Error", "No records found for path: [" + parentTableName + " ].  The " + columnName + " input must be set to retrieve data from [" + tableName + "].");
			}
			recordList.Clear();
			
			return result;
		}

		/// <summary>
		/// Collects the returned records
		/// </summary>
		/// <param name="serverData"></param>
		public void AddData(brisaro.IResourceData serverData) {
			recordList.Add(serverData);
		}

	}
}
