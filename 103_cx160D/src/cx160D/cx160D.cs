using System;
using System.Collections.Generic;

using System.Collections.Concurrent;
using System.Diagnostics;
using System.Resources;

using System.Security.Permissions;
using System.Text;

using System.Data.Common;
using System.Collections.Generic;
using System.Text;

namespace cx160D
{
	internal class FNH : FNy, cr, vP
	{
		private Fxq connection;
		
		public void vs(Fia f)
		{
			L(f);
			R(f);
		}
		
		/// <summary>
		/// Builds the search request in this order: entity id or direct URL, a resumed page,
		/// navigation from a parent URL, key columns, query options, and then the table's URL. Rows
		/// are written only after all of these are set.
		/// </summary>
		public void R(Fia f) {
			FJv language = (FJv) f.jK("language.service");

			connection = language.sw("_connection");
			Fxq query = language.sw("_query");
			masterTable = query.GetAttr("table");
			this.n.SetAttr("entityset", masterTable);
			int startIndex = 0;
			int limit = 0;
			this.n.SetAttr("urltype", "search");
			// Fetch a single entity by its id URL
			if (!FKy.Ov(f.se("id")) && j) {
				this.n.SetAttr("url", f.se("id"));
				this.n.SetAttr("urltype", "id");
			}
			if (!FKy.Ov(f.se("inlinedata"))) {
				this.n.SetAttr("data", f.se("inlinedata"));
			}
			if (!FKy.Ov(f.se("directurl"))) {
				this.n.SetAttr("directurl", f.se("directurl"));
				this.n.SetAttr("url", f.se("directurl"));
				this.n.SetAttr("urltype", "direct");
				// An explicit urltype input applies only together with directurl, and it overrides
				// the default "direct".
				if (!FKy.Ov(f.se("urltype"))) {
					this.n.SetAttr("urltype", f.se("urltype"));
				}
			}
			// Process rows@next, if supplied
			if(!FKy.Ov(f.se("rows@next"))) {
				string nextPage = f.se("rows@next");
				startIndex = 0;
				if (!FKy.Ov(query.GetAttr("limit"))){
                    limit = FKy.Om(query.GetAttr("limit"));
					this.s = true;
				}
				// A rows@next value without a "|" is taken as a bare URL, and numbering then
				// restarts at 0.
				if (nextPage.IndexOf("|") > -1) {
					// Found an offset to start the next page
					startIndex = FKy.Om(FDq.k(nextPage, 0, nextPage.IndexOf("|")));
					nextPage = FDq.k(nextPage, nextPage.IndexOf("|")+1);
				}
				// A resumed page reuses the service's next link as it stands. Top, skip, select,
				// expand and order-by are therefore not added again further down.
				this.n.SetAttr("url", nextPage);
				this.n.SetAttr("directurl", nextPage);
				this.n.SetAttr("urltype", "direct");
			}

			// Get the metadata about the document the user is trying to query 

			this.n.SetAttr("query:table", query.GetAttr("table"));
			this.n.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			T.Clear();
			f.KO(new cK(), this.n, this);
			// Only the first column's metadata carries the navigation lists that
			// StoreNavigationLinks reads.
			FiE iE = (FiE) this.T.I(0);
			

			StoreNavigationLinks(iE);
			// If fetching by reference, get the IdUrl of the parent and form the IdUrl out of that with the new table
			string parentUrl = "", navFromTable = "";
			// Navigation from a parent URL applies only to plain searches. Id, direct and paged
			// requests skip it.
			if (this.n.GetAttr("urltype").Equals("search") && !FKy.Ov(connection.GetAttr("navigatefromurl"))) {
				parentUrl = connection.GetAttr("navigatefromurl");
				// A trailing "/" is dropped so that the last segment is the parent entity, for
				// example "Accounts(1)".
				if (parentUrl.LastIndexOf("/") + 1 == parentUrl.Length) {
					// The URL ends with a "/", so remove it
					parentUrl = FDq.k(parentUrl, 0, parentUrl.Length - 1);
				}
				// The table name is the text between the last "/" and the last "(". For
				// "svc/Accounts(1)" that is "Accounts".
				int startPos = parentUrl.LastIndexOf("/") + 1;
				int endPos = parentUrl.LastIndexOf("(");

				if (startPos == -1 || endPos == -1 || startPos >= endPos) {
					throw Fml.d("Search", "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", new object[0]);
				}
				// The parent table's columns are loaded here, so that its navigation columns can
				// be searched for the queried table.
				navFromTable = FDq.k(parentUrl, startPos, endPos);

				this.n.SetAttr("query:table", navFromTable);
				this.n.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				T.Clear();
				f.KO(new cK(), this.n, this);
				// Locate the navigation link containing the table name we're looking for to get the full name of the link
				bool found = false;
				for (int col=0;col<T.d();col++) {
					FiE col1 = (FiE) this.T.I(col);
					string colTable = col1.g("other:int_columnname");
					if (FKy.Ov(colTable)) {
						colTable = col1.g("columnname");
					}
					string colName = col1.g("columnname");
					// The first navigation column on the parent whose target matches the queried
					// table, ignoring case, wins. Its name without the 6-character "Inline" prefix
					// becomes the path segment, so "InlineContacts" gives "parent/Contacts".
					if (colTable.ToLower().Equals(query.GetAttr("table").ToLower()) && colName.StartsWith("Inline")) {
						parentUrl = parentUrl + "/" + FDq.k(colName, 6);
						found = true;
						break;
					}
				}
				if (!found) {
					throw Fml.d("Search", "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", new object[] { query.GetAttr("table") });
				}
			}

			// Loop through the columns searching for keys and their types
			FoJ keyCols = new FoJ();
			// Key columns are gathered only when j is not set. With j set, rows are addressed by
			// id URL instead of by keys.
			if (!j)
			 {
				this.n.SetAttr("query:table", query.GetAttr("table"));
				this.n.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				T.Clear();
				f.KO(new cK(), this.n, this);
				string keyNames = "";
			string keyTypes = "";
				for (int col=0;col<T.d();col++) {
					FiE col1 = (FiE) this.T.I(col);
					bool isKey = FKy.YI(col1.g("iskey"), false);
					string colName = col1.g("other:int_columnname");
					if (FKy.Ov(colName)) {
						colName = col1.g("columnname");
					}
					string colType = col1.g("other:DataSourceDataType");
					if (FKy.Ov(colType)) {
						colType = FNy.d(col1.g("systemdatatype"));
					}
					// The metadata column "MelmeTro.Id" is never counted as a key.
					if (isKey && !colName.Equals("MelmeTro.Id")) {
						// The comma-joined keynames and keytypes stay aligned by position, so the
						// nth type belongs to the nth name.
						if (keyNames.Length == 0) {
							keyNames = keyNames + colName;
							keyTypes = keyTypes + colType;
						} else {
							keyNames = keyNames + "," + colName;
							keyTypes = keyTypes + "," + colType;
						}	
					keyCols.Add(colName);
					}
				}
				this.n.SetAttr("keynames", keyNames);
			this.n.SetAttr("keytypes", keyTypes);
			}
			// Generate the parts of the query that are not the full URL that needs to be passed to the flow
			string strSelect = query.GetAttr("ODataSelect");
			string strExpand = query.GetAttr("ODataExpand");
			// Joined tables are recorded only when an expand is present. OutputRows relies on them
			// to split out child rows.
			if (strExpand.Length > 0)
			{
				joinedTables = ToList(query.GetAttr("ODataJoinedTables"));
			}
			// Pass in the following parameters only if a full URL wasn't supplied.
			if (FKy.Ov(this.n.GetAttr("directurl"))) {
				if (!FKy.Ov(query.GetAttr("limit"))) {
					this.n.SetAttr("top", query.GetAttr("limit"));
                    limit = FKy.Om(query.GetAttr("limit"));
					this.s = true;
				}
				this.n.SetAttr("skip", query.GetAttr("offset"));
				// Make sure the primary key is always part of the select statement
				if (!FKy.Ov(strSelect)) {
					// Each key column is appended to an explicit select when missing, so that the
					// rows returned still carry their keys. An empty select is left as it is.
					for (int i=0;i<keyCols.d();i++) {
						string k = (string) keyCols.I(i);
						if (strSelect.IndexOf(k) == -1) {
							strSelect = strSelect + "," + k;
						}
					}
				}
				this.n.SetAttr("select", strSelect);
				if (strExpand.Length > 0) {
					this.n.SetAttr("expand", strExpand);
				}
				this.n.SetAttr("orderby", query.GetAttr("ODataOrderBy"));
				this.n.SetAttr("count", query.GetAttr("ODataCount"));
			}
			this.n.SetAttr("filter", query.GetAttr("ODataFilter"));
			// Handle the case where the pseudo columns are in use
			if (!FKy.Ov(connection.GetAttr("pseudocolumns"))) {
				// The "*=*" pseudo-column setting lets a Filter input replace the ODataFilter from
				// the query.
				if (connection.GetAttr("pseudocolumns").Equals("*=*")) {
					if (!FKy.Ov(f.se("Filter"))) {
						this.n.SetAttr("filter", f.se("Filter"));
					}
				}
			}
			if (!FKy.Ov(f.se("QueryOptions"))) {
				this.n.SetAttr("customqueryoptions", this.n.GetAttr("QueryOptions"));
			}
			string dataUrl = "";
			// Get the URI of the desired table
			if (FKy.Ov(navFromTable)) {
				string tableName = query.GetAttr("table");
				if (tableName == null) {
					tableName = query.GetAttr("table");
				}
				this.n.SetAttr("tablename", tableName);
			} else {
				this.n.SetAttr("tablename", navFromTable);
			}
			this.n.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			T.Clear();
			f.KO(new cG(), this.n, this);
			// The table's href comes from the metadata first, then from the tablehref input, and
			// finally from ckj joined with the table name.
			if (this.T.d() > 0) {
				iE = (FiE) T.N(0);
				dataUrl = iE.g("tablehref");
				this.n.SetAttr("kind", iE.g("tablekind"));
				if (FKy.Ov(dataUrl)) {
					dataUrl = f.se("tablehref");
					if (FKy.Ov(dataUrl)) {
						dataUrl = ckj + iE.g("TableName");
					}
				}
				// Only a plain search is turned into an entityhref request. Id and direct URLs
				// keep the URL they already have.
				if (this.n.GetAttr("urltype").Equals("search")) {
					this.n.SetAttr("url", dataUrl);
					this.n.SetAttr("urltype", "entityhref");
					this.n.SetAttr("tablename", iE.g("TableName"));
					if (!FKy.Ov(parentUrl)) {
						if (!(parentUrl.ToLower().StartsWith("http://") || parentUrl.ToLower().StartsWith("https://"))) {
							int lastSlash = dataUrl.LastIndexOf("/");
							if (lastSlash == dataUrl.Length - 1) {
								dataUrl = FDq.k(dataUrl, 0, dataUrl.Length-1);
								lastSlash = dataUrl.LastIndexOf("/");
							}
							parentUrl = FDq.k(dataUrl, 0, lastSlash) + "/" + parentUrl;
						}
						this.n.SetAttr("url", parentUrl);
					}
				}
				this.n.SetAttr("tablehref", dataUrl);
			}

			F(this.n);
			// Get streaming inputs
			this.T.Clear();
			f.KO(new Fmq(), this.n, this);
			// Select records in the output
			FoJ list = x(this.T);
			// The starting index and limit passed here are those from rows@next and the query
			// limit. A limit of 0 means no limit.
			OutputRows(list, startIndex, limit);
		}
		
		public string iY() {
            FDx iw = new FDx();
            iw.jO("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            iw.jO("<input name='*'               desc='Inputs may vary for various operations.' />");
            iw.jO("<output name='id'             desc='Id of the returned entity.' />");
            iw.jO("<output name='*'              desc='Entities may be returned with many values.' />");
            iw.jO("</rsb:info>");
            string str = iw.ToString();
            return str;
        }
		
		#region Support
		// Output the rows
		private void OutputRows(FoJ f, int i, int k) {
			// Find the root navigation of the search: a joined table that is a collection

			string root = "";
			Fox ite = navigationCollections.F();
			while (ite.sO()) {
				string tmp = (string) ite.sP();
				string val = navigationTargets.F(tmp);
				// The root is the first navigation that is both flagged as a collection and named
				// in the expand. Its children are flattened into separate rows.
				if (FKy.YI(navigationCollections.F(tmp), true) && joinedTables.Contains(tmp)) {
					root = tmp;
					break;
				}
			}
			FJv language = (FJv) this.cki.jK("language.service");
			Fxq currentConnection = language.sw("_connection");
			string nextPage = "";
			if (f.d() > 0) {
				// The next-page link is read from the last record only, since it applies to the
				// whole page.
				nextPage = ((FiE) f.N(f.d()-1)).g("meta:nextpage");
			}
			for (int col=0;col<f.d();col++) {
				FiE colObj = (FiE) f.N(col);
				FoD inlineRow = new FoD();
				// Select OData inline in the columns
				FoJ odataInline = colObj.RR("odata:inline*");
				if (odataInline.d() > 0) {
					for (int inl = 0; inl < odataInline.d(); inl++) {
						string prefixedText = (string) odataInline.I(inl);
						string inlineName = prefixedText;
						// The 12 characters removed are the "odata:inline" prefix, leaving the
						// navigation target name.
						inlineName = FDq.k(inlineName, 12);
						string inlineRef = inlineName;
						ite = navigationTargets.F();
						while (ite.sO()) {
							string tmp = (string) ite.sP();
							string val = navigationTargets.F(tmp);
							// The target name is mapped back to its navigation property name. If
							// no property matches, the target name itself is used as the key.
							if (val.ToLower().Equals(inlineName)) {
								inlineRef = tmp.ToLower();
								break;
							}
						}
						// Only the root collection is fetched as an entity href. Other inline data
						// is resolved as a single entity by id.
						if (!FKy.Ov(root) && root.ToLower().Equals(inlineRef)) {
							this.n.SetAttr("urltype", "entityhref");
						} else {
							this.n.SetAttr("urltype", "id");
						}
						this.n.SetAttr("data", colObj.g(prefixedText));
						this.T.Clear();
						this.cki.KO(new Fmq(), this.n, this);
						inlineRow.a(inlineRef, x(this.T));
					}
				}
				// Make sure that rows were retrieved
				if (joinedTables.d() > 0 && inlineRow.h() > 0) {
					// Make sure that the root is not null
					if (!FKy.Ov(root) && odataInline.Contains("odata:inline" + navigationTargets.F(root).ToLower())) {
						FoJ childRows = (FoJ) inlineRow.a(root.ToLower());
						// The index advances once per parent record, not once per child, so all
						// children share the parent's row number in rows@next.
						i++;
						for (int childRow=0; childRow<childRows.d(); childRow++) {
							// Output the main row again, as the join seems to blend the data
							WriteRow(masterTable, colObj, i);
							FiE o = (FiE) childRows.I(childRow);
							WriteRow(root, o, i);

							ite = inlineRow.U();
							while (ite.sO()) {
								string childName = (string) ite.sP();
								// We do not need to pass the root element to itself!
								if (!FDq.b(childName, root)) {
									FoJ child = (FoJ) inlineRow.a(childName);
									// Only the first record of each non-root child is written.
									if (child.d() > 0) {
										WriteRow(childName, (FiE) child.I(0), i);
									}
								}
							}
									
							// Emit the row only if we are not over the limit
							if (!(i > k && k > 0)) {
								if (!FKy.Ov(nextPage)) {
									cki.uw("rows@next", i+"|"+nextPage);
								}
								cki.sn();
								this.K.Clear();
							}
						} 
					} else {
						i++;
						// Output the main row
						WriteRow(masterTable, colObj, i);
						Fox ite2 = inlineRow.U();
						bool added = false;
						while (ite2.sO()) {
							string childName = (string) ite2.sP();
							FoJ child = (FoJ) inlineRow.a(childName);
							if (child.d() > 0) {
								added = true;
								WriteRow(childName, (FiE) child.I(0), i);
							}
						}
						// A record with no child data in any expansion is skipped. It is not
						// emitted as a bare parent row.
						if (!((i > k && k > 0) || !added)) {
							if (!FKy.Ov(nextPage)) {
								cki.uw("rows@next", i+"|"+nextPage);
							}
							cki.sn();
							this.K.Clear();
						} else {
							this.K.Clear();
						}
					}
				} else {
					// For regular old selects.
					i++;
					if (!(i > k && k > 0)) {
						// Output the main row
						WriteRow("", colObj, i);
						if (!FKy.Ov(nextPage)) {
							cki.uw("rows@next", i+"|"+nextPage);
						}
						cki.sn();
						this.K.Clear();
					}
				}
			}
		}

		// Work out the correct column name - in ODataCol format
		private void WriteRow(string f, FiE i, int k) {
			// Get all columns that are prefixed with entry, properties, odata, x or oauth and loop through those

			FoJ aColumns = i.RR("entry:*");
			for (int attribDim = 0; attribDim < aColumns.d(); attribDim++) {
				string aName = (string) aColumns.I(attribDim);
				if (aName.StartsWith("entry:")) {
					// The entity id is exposed only when j is set. Inline columns are always
					// copied.
					if (j && aName.Equals("entry:id") || aName.StartsWith("entry:inline")) {
						string prettyName = FKy.z(aName, "entry:", "");
						U(f, prettyName, i.k(aName, 1));
					} else if (aName.Equals("entry:entry_etag")) {
						// "entry:entry_etag" is written out as "etag".
						string prettyName = FKy.z(aName, "entry:entry_", "");
						U(f, prettyName, i.k(aName, 1));
					}
				}
			}

			aColumns = i.RR("properties:*");
			for (int attribDim = 0; attribDim < aColumns.d(); attribDim++) {
				string aName = (string) aColumns.I(attribDim);
				if (aName.StartsWith("properties:")) {
					string prettyName = FKy.z(aName, "properties:","");
					U(f, prettyName, i.k(aName, 1));
				}
			}
			// Add in the OData columns...
			aColumns = i.RR("odata:*");
			for (int attribDim = 0; attribDim < aColumns.d(); attribDim++) {
				string aName = (string) aColumns.I(attribDim);
				string prettyName = FKy.z(aName, "odata:", "");
				U(f, prettyName, i.k(aName, 1));
			}
			// Add in the metadata columns...
			aColumns = i.RR("x:*");
			for (int attribDim = 0; attribDim < aColumns.d(); attribDim++) {
				string aName = (string) aColumns.I(attribDim);
				string prettyName = FKy.z(aName, "x:", "");
				U(f, prettyName, i.k(aName, 1));
			}
			FoJ oauthColumns = i.RR("oauth:*");
			for (int attribDim = 0; attribDim < oauthColumns.d(); attribDim++) {
				string aName = (string) oauthColumns.I(attribDim);
				string prettyName = FKy.z(aName, "oauth:", "");
				U(f, prettyName, i.k(aName, 1));
			}

			string count = i.g("odata:count");
			if (!FKy.Ov(count)) {
				U(f, "count", count);
			}
			if (!FKy.Ov(i.k("meta:nextpage", 1))) {
				// When s is set, the row index k is put in front of the link in the "index|url"
				// form that Search parses. Otherwise the bare link is stored.
				S("rows@next", (this.s)? k + "|" + i.k("meta:nextpage", 1) : i.k("meta:nextpage", 1));
			}
		}
		
		private FoJ ToList(string f) {
			string[] strings = FKy.Yz(f, ",");
			FoJ vector = new FoJ();
			for (int col=0;col<strings.Length;col++) {
				vector.Add(strings[col]);
			}
			return vector;
		}

		private void StoreNavigationLinks(FiE f) {
			// Store the tables and the targets and whether the link is a collection
			// The value passed past in looks like this:
			// NavTables=Column1,Column2...
			// NavTargets=Table1,Table2...
    		string[] tbls = new string[0];
    		string[] targets = new string[0];
    		string[] colls = new string[0];
			if (!FKy.Ov(f.g("navtables"))) {
				tbls = FKy.Yz(f.g("navtables"), ",");
			}
			if (!FKy.Ov(f.g("navtargets"))) {
				targets = FKy.Yz(f.g("navtargets"), ",");
			}
			if (!FKy.Ov(f.g("naviscollection"))) {
				colls = FKy.Yz(f.g("naviscollection"), ",");
			}
 			if (tbls.Length == targets.Length) {
	 			for (int navs=0;navs<tbls.Length;navs++) {
	 				navigationTargets.J(tbls[navs], targets[navs]);
	 				if (colls.Length > navs) {
						navigationCollections.J(tbls[navs], colls[navs]);
	 				} else {
						navigationCollections.J(tbls[navs], "true");
	 				}
	 			}		
		     }
		}

		public void vn(Fxq f) {
			// Process query and add to the output vector
			FiE aObject = ((Fxi) f).d();
			this.T.Add(aObject);
		}
		private FoD ordering = new FoD(); // Store the ordering
		private string masterTable = ""; // Holds the master table we're selecting from
		private FoJ joinedTables = new FoJ();// Holds which tables were included in the ODataExpand
		private FoE<string,string> navigationTargets = new FoE<string,string>(); // Holds the collection of odata table names and their redirected targets with the NavigationProperty as the key
		private FoE<string,string> navigationCollections = new FoE<string,string>(); // Holds the collection of odata table names and whether they are a IsCollection or not
		#endregion

	}

	
	internal class FNG : FNy, cr, vP
	{
		internal static char[] charTable;
		internal FoE<string, Fxq> navigationQueries = new FoE<string, Fxq>(); // Holds the column information of the navigation targets
		
		public void vs(Fia f)
		{
			// Inserts or updates a row, or a batch of rows
			L(f);
			q(f);
		}

		// Performs an insert or update operation
		public void q(Fia f) {
			FJv language = (FJv) f.jK("language.service");

			Fxq connection = language.sw("_connection");
			Fxq query = language.sw("_query");

			bool useeTags = FKy.YI(connection.GetAttr("useetags"), true);
			// Determine whether the input should be bulk
			// Bulk updates contain a temporary table that indicates the table to use

			NW.AX optype = NW.o(query);
			if (optype != NW.AX.Batch)
			{
			// Get the metadata about the document the user is trying to query 

			this.n.SetAttr("query:table", query.GetAttr("table"));
			this.n.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			T.Clear();
			f.KO(new cK(), this.n, this);
			for (int col=0;col<T.d();col++) {
				FiE iE = (FiE) this.T.I(col);
				// The entity name and namespace are taken only from the first column, and only
				// when both are present.
				if (col == 0 && !(FKy.Ov(iE.g("entityname")) || FKy.Ov(iE.g("schemanamespace")))) {
					this.n.SetAttr("entityname", iE.g("entityname"));
					this.n.SetAttr("schemanamespace", iE.g("schemanamespace"));
				}
				string DataSourceDataType = iE.g("other:datasourcedatatype");
				if (FKy.Ov(DataSourceDataType)) {
					DataSourceDataType = FNy.d(iE.g("systemdatatype"));
				}
				string colName = iE.g("other:int_columnname");
				bool isCollection = false;
				if (!FKy.Ov(iE.g("other:iscollection"))) {
					isCollection = FKy.YI(iE.g("other:iscollection"), false);
				}
				if (isCollection) {
					// A collection column's type is wrapped, so that "Edm.String" becomes
					// "#Collection(Edm.String)".
					DataSourceDataType = "#Collection(" + DataSourceDataType + ")";
				}
				string alternateCol = iE.g("columnname");

				// Columns named "MelmeTro.*" are metadata columns and are never sent.
				if (!FKy.Ov(colName) && colName.StartsWith("MelmeTro."))
				// Skip metadata columns, they shouldn't be set in an update as they're read-only.
				{
					// Do not process metadata columns
				} else {
					// Only unset if the name is not already set
					if (FKy.Ov(colName)) {
						colName = alternateCol;
						// Skip the ID field and if we're in 'same schema mode', the column mapped from 'ETag'
						if (colName.ToLower().Equals("id") && j) {
						continue;
							} else if (colName.ToLower().Equals("etag") && useeTags) {
						continue;
						}
					}
					// Columns absent from the input are left out of the request, so an update
					// touches only the fields that were supplied.
					if (cki.se(alternateCol) == null) {
						continue;
					}

					// Handle navigations
					bool isNav = FKy.YI(iE.g("other:isnavigation"), false);
					// Look for navigation objects as Dictionary params
					if (isNav) {
						// Allow foreign key tables to be set through the id field by setting id to the table and id
						NW odataUtils = new NW(cki);
						string val = cki.se(alternateCol);
						Fxq[] queries = new Fxq[1];
						// A value that starts with "<", "[" or "{", or that refers to a "#temp"
						// table, is parsed as a set of linked records. Any other value is treated
						// as a single reference.
						if (val.ToLower().IndexOf("#temp") > 0 || val.IndexOf('<') == 0 || val.IndexOf('[') == 0 || val.IndexOf('{') == 0) {
							queries = odataUtils.J(val, alternateCol, colName, true, true);
							odataUtils.b(val);
						} else {
							if (j) {
								Fxq bPA = cki.sj();
								queries[0] = bPA;
								// A value that is not a URL is treated as a key. It is converted
								// to an id URL through the navigation entity set's metadata.
								if (!(val.ToLower().IndexOf("http://") == 0 || val.ToLower().IndexOf("https://") == 0)) {
									// Determine the column that the navigation refers to then get the ID
									E(navigationQueries, alternateCol, iE.g("other:navigationentityset"), connection);
									Fxq newOutput = navigationQueries.F(alternateCol);
            						val = O(newOutput.GetAttr("other:datasourcedatatype"), val, p(connection), iE.g("other:navigationentityset"));
								}
								bPA.SetAttr("id", val);
							} else {
								// Linking to an existing record requires id URLs, so without j
								// this case fails rather than sending an unlinked row.
								throw new FKq("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
							}
						}
						bool isCol = FKy.YI(iE.g("naviscollection"), false);
						string useBase = d(connection, p(connection));
            			string outputExpand = l(iE.g("other:navigationentityset"), f, queries, colName, isCol, useBase, "  ");
						if (!FKy.Ov(outputExpand)) {
            				this.n.SetAttr("link#", outputExpand);
						}
					} else {
            			this.n.SetAttr("propertyname#", colName);
            			this.n.SetAttr("propertyvalue#", cki.se(iE.g("columnname")));
            			this.n.SetAttr("propertytype#", DataSourceDataType);
					}
				}
			}
			// Select url
			this.n.SetAttr("entityset", query.GetAttr("table"));
			this.n.SetAttr("id", L(false, this.n));
			F(this.n);
			T.Clear();
			f.KO(new Fmi(), this.n, this);
			// Return the input id to the caller when the service returned none
			if (j && T.d() > 0) {
				FiE ids = (FiE) T.I(0);
				if (FKy.Ov(ids.g("id"))) {
			cki.uw("id", cki.se("id"));
				}
			}
			V();
				// Process batch operations
			} else {
				// The batch and changeset boundaries use fresh GUIDs, so they cannot collide with
				// the row payloads.
				Guid boundaryGuid = Guid.NewGuid();
				string delimiter = boundaryGuid.ToString();
				FDx actualout = new FDx();
				actualout.jO("--batch_" + delimiter + "\r\n");
				Guid clboundaryGuid = Guid.NewGuid();
				string clDelim = clboundaryGuid.ToString();
				
				actualout.jO("Content-Type: multipart/mixed; boundary=changeset_" + clDelim + "\r\n\r\n");

				// bulk update
				string tableName = query.GetAttr("TempSelectTable");
				string fulltableName = query.GetAttr("Table");
				if (tableName.Equals("")) {
					throw Fml.d("Update", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
				}
            	
				this.n.SetAttr("tablename", fulltableName);
				this.n.SetAttr("connectionobject", FNx.U(f));
				T.Clear();
				f.KO(new cG(), this.n, this);
				if (this.T.d() == 0) {
					throw Fml.d("Update", "Unable to find a table that matches {0}.", new object[] { f.se("tablename") });
				}
				fulltableName = ((FiE) T.I(0)).g("tablename");
				string hrefTable = ((FiE) T.I(0)).g("tablehref");
				string serviceEndpoint = FDq.k(hrefTable, hrefTable.IndexOf("://")+3);
				if (serviceEndpoint.IndexOf("/") > -1) {
					serviceEndpoint = FDq.k(serviceEndpoint, 0, serviceEndpoint.IndexOf("/"));
				}
				string schemaspace = "", entityName = "";
				FoD primaryMappings = new FoD();
				FoD tableMappings = new FoD();
           		schemaspace = ((FiE) this.T.I(0)).g("schemanamespace");
           		entityName = ((FiE) this.T.I(0)).g("entityname");

           		double userejv = p(connection);
				string useBase = this.d(connection, userejv);

				// Return information about the columns
				FNo typemap = new FNo();
				a(fulltableName, f, primaryMappings, tableMappings, typemap);

				NW tempms = new NW(cki);
				Fxq[] tempns = tempms.t(tableName);

				FoJ rowValues = new FoJ();
				// Scan over the rows; for each row build the HTTP request and snag each column.
				if (tempns.Length > 0) {
					string[] pseudoCols = tempns[0].ListAttrs("*");

            		for (int rowSize = 0; rowSize < tempns.Length; rowSize++)
            		{
						Fxq tempRow = tempns[rowSize];
						string etag = tempRow.GetAttr("etag");

						// Determine the URL of this row
						string url = this.W(primaryMappings, tempRow, hrefTable, userejv);
						actualout.jO("--changeset_" + clDelim + "\r\n");
						actualout.jO("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
						// Content-ID is 1-based and follows row order, so the first row is 1.
						actualout.jO("PATCH " + url + " HTTP/1.1\r\nHost: " + serviceEndpoint + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + useBase + "\r\nContent-ID: " + (rowSize+1) + "\r\n");
						if (useBase.Equals("application/atom+xml")) {
							actualout.jO("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
						} else {
							actualout.jO("accept: application/json\r\n");
						}
						if (useeTags) {
							// When a row has no etag, "If-Match: *" is sent. The update then
							// applies whatever the server-side version is.
							actualout.jO(!FKy.Ov(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
						}
						actualout.jO("\r\n");
						// For each row, the values that will be copied back to its result are
						// kept: the row URL when j is set, otherwise the mapped key columns.
						if (j) {
							FoD mapping = new FoD();
							mapping.a("Id", url);
							rowValues.Add(mapping);
						} else {
							FoD mapping = new FoD();
							Fox x = tableMappings.U();
							while (x.sO()) {
								string key = (string) x.sP();
								string val = (string) tableMappings.a(key);
								mapping.a(val, tempRow.GetAttr(val));
							}
							rowValues.Add(mapping);
						}
						string vN = o(tempns[rowSize], useBase, userejv, typemap, primaryMappings, tableMappings, pseudoCols, "");
						if (!FKy.Ov(vN) && useBase.Contains("xml")) {
							// XML payloads need their declaration put in front. JSON bodies are
							// sent as they are.
							vN = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + vN;
						}
						actualout.jO(vN + "\r\n\r\n");
					}
				}
				// The changeset must close before the batch does, as multipart nesting requires.
				actualout.jO("--changeset_" + clDelim + "--\r\n\r\n");
				actualout.jO("--batch_" + delimiter + "--\r\n");
				this.n.SetAttr("batchid", delimiter);
            	this.n.SetAttr("postdata", actualout.ToString());
				this.n.SetAttr("continueonerror", connection.GetAttr("continueonerror"));
				F(this.n);
				T.Clear();
				// Pass it off to the service; deserialize the results to an array result object...
				f.KO(new Fvs(), this.n, this);
				// LastResultInfo is cleared before it is refilled with this batch's results.
				tempms.U("LastResultInfo");
				vv[] lat = null;
				if (j) {
					lat = new vv[1];
					lat[0] = new vv("Id", "VARCHAR", 2000);
				} else {
					lat = new vv[tableMappings.h()];
					Fox key = tableMappings.U();
					int i = 0;
					while (key.sO()) {
					string val = (string) key.sP();
						lat[i++] = new vv((string) tableMappings.a(val), "VARCHAR", 255);
					}
				}
				vv[] results = tempms.I(lat);

				// Figure out which rows get SUCCESS and which get FAILED added
				string[] mappings = new string[results.Length];
				int successIndex = -1, errMessageIndex = -1;
				for (int col = 0; col < results.Length; col++) {
					if (results[col].c().Equals("Success")) {
						mappings[col] = "";
						successIndex = col;
					} else if (results[col].c().Equals("ErrorStatusCode")) {
						mappings[col] = "";
					} else if (results[col].c().Equals("ErrorMessage")) {
						mappings[col] = "";
						errMessageIndex = col;
					} else if (results[col].c().Equals("ErrorDescription")) {
						mappings[col] = "";
					} else if (j && results[col].c().Equals("Id")) {
						mappings[col] = "Id";
					} else if (tableMappings.ContainsValue(results[col].c())) {
                        Fox x = tableMappings.U();
						while (x.sO()) {
							string key = (string) x.sP();
							string val = (string) tableMappings.a(key);
							if (val.Equals(results[col].c())) {
								mappings[col] = val;
								break;
							}
						}
					}
				}

				// Responses are paired with requests by position. Only the shorter of the two
				// lists is reported, so extra responses or requests are left without a result.
				int count = T.d() > rowValues.d() ? rowValues.d() : T.d();
				for (int rowcol=0; rowcol < count; rowcol++) {
					FoD valpair = (FoD) rowValues.I(rowcol);
					// Compare rows batch operation sequence to the output not the output sequence!!!
					FiE regrow = (FiE) this.T.N(rowcol);
					string[] values = new string[results.Length];
					for (int i = 0; i < results.Length; i++) {
						if (!FKy.Ov(mappings[i])) {
							values[i] = (string) valpair.a(mappings[i]);
						}
					}
					string Errgar = regrow.g("error_message");
					if (successIndex > -1) {
						// Handle missing errors
						values[successIndex] = (FKy.Ov(Errgar)) ? "True" : "False";
					}
					// ErrorMessage is always present...
					if (errMessageIndex > -1) {
						values[errMessageIndex] = Errgar;
					}
					tempms.k("LastResultInfo", results, values);
				}
				// The temporary table is cleared once every result has been recorded.
				tempms.U(tableName);
			}
		}
		
		public string iY() {
			FDx b = new FDx();
			b.jO("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			b.jO("<input name='*'               desc='Inputs may vary for various operations.' />");
			b.jO("<output name='id'             desc='Id of the returned entity.' />");
			b.jO("<output name='*'              desc='Entities may be returned with many values.' />");
			b.jO("</rsb:info>");
			return b.ToString();
		}
		

		#region Data Retrieval

		public void vn(Fxq f) {
			// Process query and add to the output vector
			FiE aObject = ((Fxi) f).d();
			this.T.Add(aObject);
		}
		#endregion

	}
}
