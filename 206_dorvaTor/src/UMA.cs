/*
 * Finds the id of the first item of one kind (list, workflow, email, campaign, conversation,
 * folder, category or member) so that a resource path can be filled in. Resolve maps the
 * lower-cased column name to a resource path and to the name of the JSON array that holds the
 * items. For emails, categories and members it first resolves the parent workflow or list id. It
 * then rewrites props to ask for a single id, passes props and itself to _out.aK, restores part of
 * props, and returns the "id" of the first row YR has put in cache.
 */
using System;

using dorvaTor;
namespace dorvaTor {
	internal class UMA : MV {
		/// <summary>
		/// Rows handed to YR collect here; Resolve reads only the first one and clears the list
		/// before it returns.
		/// </summary>
		UBW cache = new UBW();
		public UMA() {}
		
		public String Resolve(Ugx _out, UQQ props, String mailChimpColumn, String columnName, String tableName) {
			
			String cachedValue = "";
			mailChimpColumn = mailChimpColumn.ToLower();
			
			String resource = "";
			String xpathColumn = "";
			
			String xp = props.GetAttr("xpath");
			
			if(mailChimpColumn.Equals("listid")) {
				resource = "lists";
				xpathColumn = "lists";
			} else if(mailChimpColumn.Equals("emailid")) {
				
				String workflow_id = "";
				// A missing workflow id is looked up by a separate UMA with its own cache and
				// saved in props, so later lookups on the same props reuse it.
				if(props.GetAttr("workflowid") == null) {
					UMA workflowResolver = new UMA();
					workflow_id = workflowResolver.Resolve(_out, props, "workflowid", "workflow_id", tableName);
					props.SetAttr("workflowid", workflow_id);
				} else {
					workflow_id = props.GetAttr("workflowid");
				}
				xpathColumn = "emails";
				resource = "automations/{workflow_id}/emails".Replace("{workflow_id}", workflow_id);
			} else if(mailChimpColumn.Equals("campaignid")) {
				xpathColumn = "campaigns";
				resource = "campaigns";
			} else if(mailChimpColumn.Equals("workflowid")) {
				xpathColumn = "automations";
				resource = "automations";
			} else if(mailChimpColumn.Equals("conversationid")) {
				xpathColumn = "conversations";
				resource = "conversations";
			} else if(mailChimpColumn.Equals("folderid")) {
				xpathColumn = "folders";
				resource = "file-manager/folders";
			} else if(mailChimpColumn.Equals("categoryid")) {
				String list_id = "";
				if(props.GetAttr("listid") == null) {
					UMA listResolver = new UMA();
					list_id = listResolver.Resolve(_out, props, "listid", "list_id", tableName);
					props.SetAttr("listid", list_id);
				} else {
					list_id = props.GetAttr("listid");
				}
				xpathColumn = "categories";
				resource = "/lists/{list_id}/interest-categories".Replace("{list_id}", list_id);
			} else if(mailChimpColumn.Equals("urlid")) {
				// "urlid" reuses the folder listing, so it yields a folder id.
				xpathColumn = "folders";
				resource = "file-manager/folders";
			} else if(mailChimpColumn.Equals("memberid")) {
				String list_id = "";
				if(props.GetAttr("listid") == null) {
					UMA listResolver = new UMA();
					list_id = listResolver.Resolve(_out, props, "listid", "list_id", tableName);
					props.SetAttr("listid", list_id);
				} else {
					list_id = props.GetAttr("listid");
				}
				xpathColumn = "members";
				resource = "lists/{list_id}/members".Replace("{list_id}", list_id);
			} else {
				throw new UgQ("MailChimp Error", "The " + mailChimpColumn 
					+ " input must be set to retrieve data from [" + tableName + "].");
			}
			
			// Afterwards only resource, method and xpath are put back. Fields, count, aggregates,
			// aggregatexpaths and multiitemresponse keep the values set below, and columns and
			// columnxpaths are emptied.
			String oldResource = props.GetAttr("resource");
			String oldMethod =  props.GetAttr("method");
			props.SetAttr("resource", resource);
			props.SetAttr("method", "GET");
			// Example: "memberid" with list id "a1" asks for "lists/a1/members" with fields
			// "members.id" and count 1.
			props.SetAttr("fields", xpathColumn + ".id");
			props.SetAttr("count", "1");
			props.SetAttr("columns", "id");
			props.SetAttr("columnxpaths", "id");
			props.SetAttr("aggregates", "");
			props.SetAttr("aggregatexpaths", "");
			
			props.SetAttr("xpath", xpathColumn);
			props.SetAttr("multiitemresponse", "true");
			_out.aK(new UkV(), props, this);
			
			props.SetAttr("xpath", xp);
			//reset props
			props.SetAttr("resource", oldResource);
			props.SetAttr("method", oldMethod);
			props.SetAttr("columns", "");
			props.SetAttr("columnxpaths", "");
			
			// With no row in cache the lookup fails, and the error names the resource path that
			// was tried.
			if(cache.v() > 0) {
				cachedValue = ((UQQ)cache.q(0)).GetAttr("id");
			} else {
				throw new UgQ("MailChimp Error", 
				              "No records found for path: [" + resource 
				              + " ].  The " + mailChimpColumn 
				              + " input must be set to retrieve data from [" + tableName + "].");
			}
			cache.Clear();
			String val = cachedValue;
			return val;
		}
		
		
		public void YR(UQQ row) {
			cache.Add(row);
		}
	}
}
