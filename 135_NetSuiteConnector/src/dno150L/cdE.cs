/*
 * Runs a NetSuite search and writes each result row to the command. A fresh request is built as
 * search XML from either a raw query string or a saved search id, with namespace and record type
 * chosen from SearchType; a rows@next value instead continues an existing search by id and page
 * index. Results reach LZ, which stores them in cjp, and WriteRows flattens each into output
 * columns, adding rows@next for the following page.
 */
using System;

namespace dno150L
{
	class cdE : cdL, Lc, hd
	{
		public String tO() {
			String result = "";
			return result;
		}
		
		private cQc command;
		
		public void LO(cQc input)
		{
		    this.command = input;
			this.W(input);

			// version keeps its 2013_1 default unless the connection's version attribute passes
			// this check; WriteRow reads its first four characters as a year.
			if (!cwv.cb(X.GetAttr("version")))
			{
				version = X.GetAttr("version");
			}

			searchType = input.qy("searchtype");
			String savedSearchId = input.qy("savedsearchid");
			String search = "";
			String queryString = input.qy("querystring");

			// The throw happens unless searchType and at least one of savedSearchId or queryString
			// all fail the cwv.cb test, so a query string with a search type is accepted without a
			// saved search id.
			if (!((!cwv.cb(savedSearchId) || !cwv.cb(queryString)) && !cwv.cb(searchType)))
				throw cuN.F("ExecuteSavedSearch", "Both a SearchType and a SavedSearchId must be specified to execute a saved search.", new object[0]);

			cAu languageService = (cAu)input.qj("language.service");
			cPv query = languageService.qu("_query");
			this.g.SetAttr("limit", query.GetAttr("limit"));

			if (!cwv.cb(X.GetAttr("pagesize")))
			{
				this.g.SetAttr("pagesize", X.GetAttr("pagesize"));
			}

			if (!cwv.cb(queryString))
			{
				this.g.SetAttr("isjoin", "true");
			}

			// rows@next holds searchid|pageindex as written by WriteRow; e.g. "abc|2" gives
			// searchid abc and pageindex 2, and the existing search is continued rather than
			// rebuilt.
			if (!cwv.cb(input.qy("rows@next")))
			{
				String next = input.qy("rows@next");
				String searchid = cwv.OV(next, '|')[0];
				String pageindex = cwv.OV(next, '|')[1];

				this.g.SetAttr("searchid", searchid);
				this.g.SetAttr("pageindex", pageindex);
				cjp.Clear();
				this.h(new cNY(), input, this.g, (hd)this);
			}
			else {
                String namespaceUri = "";
                String type = input.qy("SearchType");
                String savedSearchAttribute = "";
                String searchName = "";

                // e.g. version 2013_1 with Item gives namespace
                // urn:accounting_2013_1.lists.webservices.netsuite.com and type
                // platformSearch:ItemSearchAdvanced; any other type is looked up as a table and
                // its namespaceuri and searchname come from the first returned row.
                if (type.Equals("Entity"))
				{
					namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
					searchName = "EntitySearchBasic";
				}
				else if (type.Equals("GroupMember")) {
					namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
					searchName = "GroupMemberSearchBasic";
				}
				else if (type.Equals("Item")) {
					namespaceUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
					searchName = "ItemSearchAdvanced";
				}
				else if (type.Equals("Transaction")) {
					namespaceUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
					searchName = "TransactionSearchAdvanced";
				}
				else {
					searchName = type;
					this.g.SetAttr("tablename", type);
					this.g.SetAttr("connectionobject", X.GetAttr(hh.axx));
					cjp.Clear();

					((cQA)input).ue(new Lv(), this.g, this);

					cQw table = (cQw)cjp.T(0);
					namespaceUri = table.c("namespaceuri");
					searchName = table.c("searchname");
				}

				cjp.Clear();
				this.g.SetAttr("pageindex", "0");

				// The query string is inserted as given between the searchRecord tags, with no
				// saved search attribute.
				if (!cwv.cb(queryString))
				{
					search = string.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\">\r\n", version, namespaceUri, searchName) +
						queryString +
						"  </searchRecord>\r\n</search>";
				}
				else {
					this.g.SetAttr("searchid", input.qy("SavedSearchId"));
					if (!cwv.cb(input.qy("savedsearchid")))
					{
						savedSearchAttribute = " platformSearch:savedSearchId=\"" + cwv.cN(input.qy("savedsearchid")) + "\"";
					}

					search = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
					search = string.Format(search, version, namespaceUri, searchName, savedSearchAttribute);
				}

                this.g.SetAttr("query", search);
                cjp.Clear();
				this.h(new cuz(), input, this.g, (hd)this);
			}

			WriteRows();
		}
		
		/// <summary>
		/// Stores each row as a cQw, the type WriteRows casts cjp entries back to.
		/// </summary>
		public void LZ(cPv row) {
            cQw result = ((cPP)row).W();
            cjp.Add(result);
		}

		private void WriteRows()
		{
			cQw row;

			for (int i = 0; i < cjp.g(); i++)
			{
				row = (cQw)cjp.T(i);

				this.WriteRow(row);
				this.command.qt();
			}
		}

		private void WriteRow(cQw row)
		{
			// year defaults to 2013, otherwise comes from the version prefix: 2013_1 gives 2013,
			// 2014_2 gives 2014.
			int year = 2013;
			ckQ names;
			String name;

			if (this.version.Length >= 4)
			{
				year = cwv.cA(ckz.c(this.version, 0, 4));
			}

			// Names are written without the 9-character netsuite: prefix and with _searchvalue
			// removed, e.g. netsuite:entityid_searchvalue becomes entityid; only names for which
			// row.o returns 1 are written.
			names = row.H("netsuite:*");
			for (int i = 0; i < names.g(); i++)
			{
				name = (String)names.T(i);
				if (row.o(name) == 1)
				{
					String value = row.c(name);
					String column = ckz.a(name, 9);

					if (column.Contains("_searchvalue"))
					{
						column = column.Replace("_searchvalue", "");
					}

					this.command.tt(column, value);
				}
			}

			// 16 and 19 below match the lengths of the netsuite:record_ and netsuite:searchRow_
			// prefixes.
			names = row.H("netsuite:record_*");
			for (int i = 0; i < names.g(); i++)
			{
                name = (String)names.T(i);
				String column = ckz.a(name, 16);
				String value = row.c(name);

				this.command.tt(column, value);
			}

			names = row.H("netsuite:searchRow_*");
			for (int i = 0; i < names.g(); i++)
			{
                name = (String)names.T(i);
				String column = ckz.a(name, 19);
				String value = row.c(name);

				this.command.tt(column, value);
			}

			String keyAttribute = "customfieldlist_customfield_internalid";
			// Versions after 2013 key custom fields by script id, earlier ones by internal id.
			if (year > 2013)
			{
				keyAttribute = "customfieldlist_customfield_scriptid";
			}

			// Entries are indexed from 1 to the key count; value, internal id, external id and
			// type id each fall back to their searchvalue form when null.
			for (int i = 1; i < row.o(keyAttribute) + 1; i++)
			{
				String field = row.i(keyAttribute, i);
				String value = row.i("customfieldlist_customfield_value", i);
				if (value == null)
				{
					value = row.i("customfieldlist_customfield_searchvalue", i);
				}

				this.command.tt(field, value);

				String internalId = row.i("customfieldlist_customfield_value_internalid", i);
				if (internalId == null)
				{
					internalId = row.i("customfieldlist_customfield_searchvalue_internalid", i);
				}

				this.command.tt(field + "_internalid", internalId);

				String externalId = row.i("customfieldlist_customfield_value_externalid", i);
				if (externalId == null)
				{
					externalId = row.i("customfieldlist_customfield_searchvalue_externalid", i);
				}

				this.command.tt(field + "_externalid", externalId);

				String typeId = row.i("customfieldlist_customfield_value_typeid", i);
				if (typeId == null)
				{
					typeId = row.i("customfieldlist_customfield_searchvalue_typeid", i);
				}

				this.command.tt(field + "_typeid", typeId);
			}

			if (!cwv.cb(row.c("internalid_searchvalue_internalid")))
			{
				this.command.tt("internalid", row.c("internalid_searchvalue_internalid"));
			}

			if (!cwv.cb(row.c("externalid_searchvalue_internalid")))
			{
				this.command.tt("externalid", row.c("externalid_searchvalue_internalid"));
			}

			// Written only when both parts exist; LO reads it back on the next call to continue
			// paging.
			if (!cwv.cb(row.c("searchid")) && !cwv.cb(row.c("pageindex")))
			{
				this.command.tt("rows@next", row.c("searchid") + "|" + row.c("pageindex"));
			}
		}

		private string searchType = "";
		private string version = "2013_1";

		public cdE()
		{
		}
	}
}
