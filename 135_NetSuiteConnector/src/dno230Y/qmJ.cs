/*
 * Runs a saved search and writes each returned row to the request, renaming columns through
 * aliases taken from each requested column's other:savedsearchcolumnname property. FE requires
 * both a search type and a saved search id. It then either fetches the later page named by
 * rows@next or sends a first search built as XML for the search type. GT collects results in C,
 * and WriteRows passes each one to AddRow, which spreads it into plain columns, custom field
 * columns and a rows@next value for the following page. CurrentRequest, version and columnAliases
 * are set in FE and read by the row methods, so FE must run first.
 */
namespace dno230Y {
	using System;
	/// <summary>
	/// Methods for executing a saved search.
	/// </summary>
	internal class qmJ : qmf, Vc, Aey {
		public string GD() {
			return "";
		}
		
		private string searchType = "";
		private string version = "";
		/// <summary>
		/// Maps a search column name to the requested column name; only columns whose two names
		/// differ get an entry.
		/// </summary>
		private hXJ<string, string> columnAliases = new hXJ<string, string>();
		private hKf currentRequest;
		
		public void FE(hKf request) {
			currentRequest = request;
			J(request);
			version = qmf.nG(N);
			// The request values come first; yX.GG supplies each value only when wn.sT holds for
			// the request value.
			searchType = request.wm("searchtype");
			string savedSearchId = request.wm("savedsearchid");
			if (wn.sT(searchType))
				searchType = yX.GG(Y.b().hm(), "searchtype");
			if (wn.sT(savedSearchId))
				savedSearchId = yX.GG(Y.b().hm(), "savedsearchid");

			string query = "";
			
			// The exception message states that both a SearchType and a SavedSearchId are
			// required.
			if (wn.sT(savedSearchId) || wn.sT(searchType))
				throw qyc.X("ExecuteSavedSearch", "Both a SearchType and a SavedSearchId must be specified to execute a saved search.");
			
			dhh.PP("limit", "" + Y.b().p());
			
			if (!wn.sT(N.oG(qyP.j)))
				dhh.PP("pagesize", N.oG(qyP.j));

			if (!wn.sT(request.wm("isjoin")))
				dhh.PP("isjoin", "true");

			Kf columns = yX.n(request, Y.b().Y());
			
			int columnCount = columns.W();
			
		 	// Example: a column Amount whose other:savedsearchcolumnname is amount_total adds
		 	// amount_total to Amount, so a result field amount_total is written as Amount.
		 	for (int i = 0; i < columnCount; i++) {
				string columnName = columns.r(i);
				string searchColumnName = wn.eu(columns.UT(i, "other:savedsearchcolumnname"), columnName);
				if (!searchColumnName.Equals(columnName))
					columnAliases.H(searchColumnName, columnName);
			}

			// Rows@next holds "searchid|pageindex", the same form AddRow writes. Example: "abc|2"
			// sets searchid abc and pageindex 2 before the page call.
			if (!wn.sT(request.wm("rows@next"))) {
				string nextPage = request.wm("rows@next");

				string searchId = wn.ce(nextPage, '|')[0];
				string pageIndex = wn.ce(nextPage, '|')[1];
				
				dhh.PP("searchid", searchId);
				dhh.PP("pageindex", pageIndex);
				
				C.Clear();
				d(new qyI(), request, dhh, this);
			} else {
				string namespaceUri = "";
				string savedSearchAttribute = "";
				string searchName = "";
				
				// Five search types map to a fixed namespace and search record type; any other
				// type takes both from the table's other:namespaceuri and other:searchname
				// properties.
				if (searchType.Equals("Entity")) {
					namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
					searchName = "EntitySearchBasic";
				} else if (searchType.Equals("GroupMember")) {
					namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
					searchName = "GroupMemberSearchBasic";
				} else if (searchType.Equals("Item")) {
					namespaceUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
					searchName = "ItemSearchAdvanced";
				} else if (searchType.Equals("Transaction")) {
					namespaceUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
					searchName = "TransactionSearchAdvanced";
				} else if (searchType.Equals("CustomRecord")) {
					namespaceUri = "urn:customization_" + version + ".setup.webservices.netsuite.com";
					searchName = "CustomRecordSearchAdvanced";
				} else {
					searchName = searchType;
					hem tableInfo = yX.s((cq)request.jU("connection"), null, null, searchType, true, true);
					namespaceUri = wn.eu(tableInfo.hL("other:namespaceuri"), "");
					searchName = wn.eu(tableInfo.hL("other:searchname"), "");
				}
					
				C.Clear();
				
				dhh.PP("pageindex", "0");
				dhh.PP("searchid", savedSearchId);

				// The leading space lets this attribute follow xsi:type in slot {3} of the
				// template.
				savedSearchAttribute = " platformSearch:savedSearchId=\"" + wn.UE(savedSearchId) + "\"";
				
				query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
				// Example: version 2019_1 with searchType Item and savedSearchId 42 gives
				// messages_2019_1, xmlns urn:accounting_2019_1.lists..., xsi:type
				// platformSearch:ItemSearchAdvanced and platformSearch:savedSearchId="42" (after
				// wn.UE).
				query = string.Format(query, version, namespaceUri, searchName, savedSearchAttribute);
				dhh.PP("query", query);
				C.Clear();
				d(new qyy(), request, dhh, this);
			}

			WriteRows(savedSearchId, searchType);
		}
		
		/// <summary>
		/// Writes one row per collected result. Each row gets AddRow's columns plus the saved
		/// search id and search type used for this call.
		/// </summary>
		private void WriteRows(string savedSearchId, string type) {
			for (int k = 0; k < C.C(); k++) {
				qeR result = C.f(k);
				AddRow(result);
				
				currentRequest.NB("savedsearchid", savedSearchId);
				currentRequest.NB("searchtype", type);
				
				currentRequest.yK();
			}
		}
		
		/// <summary>
		/// Spreads one result into columns: single-valued fields, searchRow_ fields, custom field
		/// groups, top-level internal and external ids, and the paging token.
		/// </summary>
		private void AddRow(qeR result) {
			// Custom field entries are keyed by the version's first four characters read as a
			// year. Example: version 2014_2 gives 2014 and uses the scriptid key, while 2013_1, or
			// a version shorter than four characters, keeps the internalid key.
			int year = 2013;

			if (version.Length >= 4)
				year = wn.sV(qqw.W(version, 0, 4));
				
			string customFieldKey = "customfieldlist_customfield_internalid";
				
			if (year > 2013)
				customFieldKey = "customfieldlist_customfield_scriptid";
			
			qhu<string> customFieldNames = new qhu<string>();

			string[] names = result.jB("*");
			for(int i = 0; i < names.Length; i++) {
				string name = names[i];
				// Only fields with exactly one value are written directly, with _searchvalue
				// removed and the alias applied. Example: amount_searchvalue becomes amount, or
				// the alias of amount if there is one.
				if (result.jh((name)) == 1) {
					string value = result.jQ(name);

					if (name.Contains("_searchvalue")) {
						name = name.Replace("_searchvalue", "");	
					}

					string columnName = wn.eu(columnAliases.M(name), name);
					
					currentRequest.NB(columnName, value);
				} 
				
				// Custom field key fields are collected here whatever their value count, and each
				// is expanded in the loop below.
				if (name.EndsWith(customFieldKey))
					customFieldNames.Add(name);
			}
				
			names = result.jB("searchRow_*");
			for(int i = 0; i < names.Length; i++) {
				string name = names[i];
				// The name passes through qqw.t with 10, the length of the searchRow_ prefix, both
				// for the alias lookup and for the fallback name.
				string columnName = wn.eu(columnAliases.M(qqw.t(name, 10)), qqw.t(name, 10));
				string value = result.jQ(name);
				currentRequest.NB(columnName, value);
			}
				
			foreach (string fieldName in customFieldNames) {
				// The prefix is built by qqw.W from the field name up to customfieldlist, so
				// groups under different prefixes stay apart.
				string prefix = qqw.W(fieldName, 0, fieldName.IndexOf("customfieldlist"));
					
				string customColumn = prefix;

				// Index k is used for the key field and for every sibling key that shares the
				// prefix, so the k-th custom field's value, ids, type id and label stay together.
				// Each of value, internal id, external id and type id falls back to its
				// searchvalue form.
				for (int k = 0; k < result.jh(fieldName); k++) {
					// The column name is the prefix followed by the k-th key value (a script id or
					// internal id, by version). The _internalid, _externalid, _typeid and
					// _customlabel columns add suffixes to that name, and each name is
					// alias-mapped.
					customColumn = prefix + result.PN(fieldName, k);
						
					string value = result.PN(prefix + "customfieldlist_customfield_value", k);
						
					if (value == null)
						value = result.PN(prefix + "customfieldlist_customfield_searchvalue", k);
					
					string valueColumn = wn.eu(columnAliases.M(customColumn), customColumn);
					
					currentRequest.NB(valueColumn, value);
						
					string internalId = result.PN(prefix + "customfieldlist_customfield_value_internalid", k);
						
					if (internalId == null)
						internalId = result.PN(prefix + "customfieldlist_customfield_searchvalue_internalid", k);
					
					string internalIdColumn = wn.eu(columnAliases.M(customColumn + "_internalid"), customColumn + "_internalid");
					
					currentRequest.NB(internalIdColumn, internalId);
					
					string externalId = result.PN(prefix + "customfieldlist_customfield_value_externalid", k);
						
					if (externalId == null)
						externalId = result.PN(prefix + "customfieldlist_customfield_searchvalue_externalid", k);
					
					string externalIdColumn = wn.eu(columnAliases.M(customColumn + "_externalid"), customColumn + "_externalid");
					
					currentRequest.NB(externalIdColumn, externalId);
					
					string typeId = result.PN(prefix + "customfieldlist_customfield_value_typeid", k);
						
					if (typeId == null)
						typeId = result.PN(prefix + "customfieldlist_customfield_searchvalue_typeid", k);
					
					string typeIdColumn = wn.eu(columnAliases.M(customColumn + "_typeid"), customColumn + "_typeid");
					
					currentRequest.NB(typeIdColumn, typeId);
						
					string customLabel = result.PN(prefix + "customfieldlist_customfield_customlabel", k);
					
					string customLabelColumn = wn.eu(columnAliases.M(customColumn + "_customlabel"), customColumn + "_customlabel");
					
					currentRequest.NB(customLabelColumn, customLabel);
				}
			}

			// The top-level internalid and externalid columns are set only when the matching
			// *_searchvalue_internalid field is present.
			if (!wn.sT(result.jQ("internalid_searchvalue_internalid"))) {
				string internalIdName = wn.eu(columnAliases.M("internalid"), "internalid");
				
				currentRequest.NB(internalIdName, result.jQ("internalid_searchvalue_internalid"));
			}

			if (!wn.sT(result.jQ("externalid_searchvalue_internalid"))) {
				string externalIdName = wn.eu(columnAliases.M("externalid"), "externalid");
				
				currentRequest.NB(externalIdName, result.jQ("externalid_searchvalue_internalid"));
			}

			// When the result carries both searchid and pageindex, this writes the
			// "searchid|pageindex" token that FE splits on a later call.
			if (!wn.sT(result.jQ("searchid")) && !wn.sT(result.jQ("pageindex")))
				currentRequest.NB("rows@next", result.jQ("searchid") + "|" + result.jQ("pageindex"));
		}
		
		/// <summary>
		/// Appends each result passed in to C, where WriteRows reads it after the d call.
		/// </summary>
		public void GT(qeR result) {
			C.Add(result);
		}
	}
}
