/*
 * Builds and runs one Exchange Web Services request from a query plan and streams the returned
 * rows back into that plan. at reads table, filter, sort and select settings, picks one of four
 * operations (GetItem, FindItem, GetFolder or FindFolder), registers each column's field entries
 * in B, and restores paging state from "rows@next". nC adds each incoming row to h, which at
 * clears before dispatching. T (FindItem) or u (the other operations) then maps those rows to SQL
 * column names and writes them to the plan. u and the content-paging path hand next-page tokens to
 * pageProvider, which at parses back on the following call.
 */
using System;
using System.Collections;
namespace caldeRa {
internal class NYh : NYE, dE, Fb {
	private RjO queryPlan;
	private static string calendarTables;
	/// <summary>
	/// Q, recurringValues, recurringTypeFields and recurringTypeValues are parallel arrays: the
	/// column Q[i] is reported as recurringValues[i] when the row's recurringTypeFields[i] equals
	/// recurringTypeValues[i].
	/// </summary>
	public static string[] Q;
	private static string[] recurringValues;
	private static string[] recurringTypeFields;
	private static string[] recurringTypeValues;
	/// <summary>
	/// Column xpaths containing {rec_type} or {rec_dur} expand into one field entry per name in
	/// these comma lists; nC also searches them to recover each name's original casing.
	/// </summary>
	private static string recurrenceTypes;
	private static string recurrenceDurations;
	private static string ewsGetItem;
	private static string ewsGetFolder;
	private static string ewsFindItem;
	private static string ewsFindFolder;
	/// <summary>
	/// In content mode each page covers this many items, and page n starts at offset 250*(n-1); for
	/// example, page 3 starts at 500.
	/// </summary>
	private static int contentPageSize;
	// Private members
	private int totalItemsInView;
	private int rowsRead = 0;// total number of records read
	/// <summary>
	/// Zero or less means no limit, since every test below checks maxRows &gt; 0.
	/// </summary>
	private int maxRows = 0;// max total number of records to read
	private bool useCalendarView = false; // do we return calendar items with a view?
	private int folderDepth = 0; // depth of the folder being traversed
	private bool includesLastItemInRange;
	/// <summary>
	/// Keyed by lowercased column name, valued by the column's schema casing; u and
	/// ResolveColumnName use it to report names as the schema spells them.
	/// </summary>
	private RFI ewsToSql = new RFI(); // EWS -> SQL

	/// <summary>
	/// Keyed by the lowercased xpath with {key} replaced by "/fieldIndex", valued by the lowercased
	/// column name; T only emits fields whose resolved path is a key here.
	/// </summary>
	private RGT<string,string> sqlToEws = new RGT<string,string>();// SQL->EWS

	private bool includeContent;
	private int currentPage = 1; // current page
	private string itemIds = "";
	private UN columns = new UN();
	private string traversal = "";
	// used for traversal of the directory tree
	internal bool cwa = false;
	private bool findFolderExecuted = false;
	/// <summary>
	/// Holds [column name, schema value] pairs, which nC writes as "ews:" fields onto every
	/// incoming row.
	/// </summary>
	private RFY<string[]> mirrors = new RFY<string[]>(); // EWS name - result of expression - case-insensitive

	// paging
	private int pageSize;
	private string parentFolderId = "";
	// utility members
	private kkj pageProvider;

	static NYh() {
		calendarTables = "calendar";
		Q = new string[] { "IsRecurring" };
		recurringValues = new string[] { "true" };
		recurringTypeFields = new string[] { "CalendarItemType" };
		recurringTypeValues = new string[] { "RecurringMaster" };
		recurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence,DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
		recurrenceDurations = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
		ewsGetItem = "ewsGetItem";
		ewsGetFolder = "ewsGetFolder";
		ewsFindItem = "ewsFindItem";
		ewsFindFolder = "ewsFindFolder";
		contentPageSize = 250;
	}

	/// <summary>
	/// Convert a QPLAN into an EWS find item XML element
	/// </summary>
	public void at(RjO f)
	{
		queryPlan = f;
		// find out if this is part of a larger request
		this.R(f, true);

		// get the page provider in the event that we need to update it when paging folders
		this.pageProvider = (kkj) queryPlan.Ch("pageprovider");

		// set the body type (HTML, Text, or Best) if specified
		String bodyType = null;
		if (MF.OW(cvi.OC("BodyType"),"html")) {
			bodyType = "HTML";
		}
		else if (MF.OW(cvi.OC("BodyType"),"text")) {
			bodyType = "Text";
		}
		else if (MF.OW(cvi.OC("BodyType"),"best")) {
			bodyType = "Best";
		}
		// bodyType stays null when BodyType is none of html, text or best, and the null is still
		// passed to B.
		this.B.Pn("bodytype",bodyType);
		String filter = cvk.N(this.B);
		String sortOrder = cvk.J();
		String select = this.AddRecurringColumns(cvk.G(),this.S);
		String folderName = "";
		String parentFolder = "";
		// This must be set before the operation choice, because that choice reads maxRows.
		maxRows = ((kah)(Object)this.m.u()).S();
		string operation = "";
		// set the action
		includeContent = MF.OH(cvi.OC("IncludeContent"), false) && !ROR.o(this.S,"Folders") && !ROR.o(this.S,"Calendar_OptionalAttendees") && !ROR.o(this.S,"Calendar_RequiredAttendees");
		useCalendarView = MF.OH(this.B.Cw("UseCalendarView"), false);
		// An operation is picked in this order: content mode forces GetItem, then an explicit
		// operation name, then inspection of the filter XML.
		if (includeContent) 
		{
			// content is another way of looking at get item -- so we assume there is exactly one ID
			operation = ewsGetItem;
		} 
		else if (!MF.OO(queryPlan.Cv("operationname")))
		{
			operation = queryPlan.Cv("operationName");
		} 
		else 
		{
			bool hasFolderId = filter.Contains("folder:FolderId");
			bool hasItemId = filter.Contains("item:ItemId");
			bool hasAnd = filter.Contains("<t:And>");
			bool hasOr = filter.Contains("<t:Or>");
			if (hasItemId) 
			{
				// we have one or more item IDs to look up       
				itemIds = (String) cvk.q().W("itemid");
				// GetItem is used for a filter with no And/Or, for a first read limited to one
				// row, or for several comma-separated ids; for example, a single id inside an
				// <t:And> with no row limit uses FindItem.
				operation = (!hasAnd && !hasOr) || (rowsRead == 0 && maxRows == 1) || (!MF.OO(itemIds) && itemIds.Contains(",")) ? ewsGetItem : ewsFindItem;
			} 
			else if (hasFolderId) 
			{
				// we have one or more folder IDs to look up       
				String folderId = (String) cvk.q().W("folderid");
				operation = (!hasAnd && !hasOr) || (rowsRead == 0 && maxRows == 1) || (!MF.OO(folderId) && folderId.Contains(",")) ? ewsGetFolder : ewsFindFolder;
			}
		}
		this.d();
		// if we haven't determined the operation type, guess: Items or Folders
		if (operation.Length == 0) {
			// When nothing else decided the operation, the Folders table defaults to FindFolder
			// and every other table to FindItem.
			operation = MF.OW(S,"Folders") ? ewsFindFolder: ewsFindItem;
		}
		parentFolder = cvk.X();
		this.B.Pn("parentfolderid", parentFolder);
		int totalRows = 0;
		this.pageSize = -1;
		bool lastPage = false;
		traversal = queryPlan.Cv("traversal");
		cwa = MF.OW(traversal, "Shallow") || (MF.OO(traversal));
		// A calendar view or a shallow FindFolder discards the filter, so no "filter" entry is
		// sent.
		if (useCalendarView || (cwa && MF.OW(operation,ewsFindFolder))) {
			filter = "";
		}
		RUG tableRequest = this.queryPlan.Ei();
		tableRequest.Pn("query:table", this.S);
		tableRequest.Pn("connectionobject",this.cvi.OC("connectionobject"));

		// get the list of fields 
		if (ROR.o(select,"*")) {
			this.columns = this.O;
		} else {
			// An explicit select is split on commas and lowercased, and each name is looked up in
			// O.
			String[] names = MF.Sf(select.ToLower(), true, ',');
			foreach (string name in names) {
				this.columns.l(this.O.R(name));
			}
		}
		// Each registered column adds one group of the four "#" keys to B; {rec_type} and
		// {rec_dur} columns add one group per recurrence name.
		foreach (kUY column in this.columns.X()) {
			string columnName = column.A();
			// otherxpath will fall back to default if it's blank
			string xpath = MF.Oi(column.QD("other:xPath"),"");
			
			string fieldUri = MF.Oi(column.QD("other:fielduri"),"");
			string fieldIndex = MF.Oi(column.QD("other:fieldindex"),"");
			string columnOperation = MF.Oi(column.QD("other:operation"),"");
			string fieldFolders = MF.Oi(column.QD("other:fieldfolders"),"");
			// A blank other:xPath falls back to the table's base path plus the column name.
			xpath = MF.OO(xpath) ? NYE.e(S) + "/" + columnName : xpath;
			this.AddMirror(column,queryPlan,"other:mirror",this.mirrors,this.m.J().xi());
			// Columns get no field entries under GetItem or GetFolder, nor under FindItem when the
			// column's own operation is FindItem; FindFolder columns depend on the
			// other:fieldfolders test.
			if (!(operation.Equals(ewsGetItem) || operation.Equals(ewsGetFolder) || (operation.Equals(ewsFindItem) &&
				columnOperation.Equals(ewsFindItem)) 
				|| (operation.Equals(ewsFindFolder) && (MF.OO(fieldFolders) || (!MF.OO(folderName) && fieldFolders.IndexOf(folderName)>-1)))))
			{
				if (!ewsToSql.ContainsKey(columnName))
				{
					ewsToSql.e(columnName.ToLower(),columnName);
				}
				if (xpath.IndexOf("{rec_type}")>-1) 
				{
					string[] types = MF.MT(recurrenceTypes,",");
					foreach (string type in types) 
					{
						if (MF.OW(columnName,"Recurrence_Interval"))
						{
							// Only the interval column is prefixed per type, for example
							// "WeeklyRecurrence_Recurrence_Interval", which nC later splits back
							// into type and interval.
							this.B.Pn("fieldname#",type+"_"+columnName);
						} else {
							this.B.Pn("fieldname#",columnName);
						}
						this.B.Pn("fieldotherxpath#",xpath.Replace("{rec_type}",type));
						this.B.Pn("fielduri#",fieldUri);
						this.B.Pn("fieldindex#",fieldIndex);
						this.sqlToEws.N(xpath.Replace("{rec_type}",type).Replace("{key}","/"+fieldIndex).ToLower(),
							columnName.ToLower());
					}
				}
				else if (xpath.IndexOf("{rec_dur}")>-1)
				{
					string[] durations = MF.MT(recurrenceDurations,",");
					foreach (string duration in durations) 
					{
						if (MF.OW(columnName,"Recurrence_StartDate"))
						{
							// Only the start-date column is prefixed per duration, for example
							// "EndDateRecurrence_Recurrence_StartDate", which nC splits back into
							// duration and start date.
							this.B.Pn("fieldname#",duration+"_"+columnName);
						} else {
							this.B.Pn("fieldname#",columnName);
						}
						this.B.Pn("fieldotherxpath#",xpath.Replace("{rec_dur}",duration));
						this.B.Pn("fielduri#",fieldUri);
						this.B.Pn("fieldindex#",fieldIndex);
						this.sqlToEws.N(xpath.Replace("{key}","/"+fieldIndex).ToLower(),columnName.ToLower());
					}	
				}
				else 
				{
					this.B.Pn("fieldname#",columnName);
					this.B.Pn("fieldotherxpath#",xpath);
					this.B.Pn("fielduri#",fieldUri);
					this.B.Pn("fieldindex#",fieldIndex);
					this.sqlToEws.N(xpath.Replace("{key}","/"+fieldIndex).ToLower(),columnName.ToLower());
				}
			}
		}
		// A shallow FindFolder with an explicit select always requests FolderId and
		// ChildFolderCount, because u needs both to queue child folders.
		if (cwa && !MF.OW(select,"*") && MF.OW(operation,ewsFindFolder)) {
			string[] selected = MF.MT(select,",");
			if (!(MF.W(selected,"FolderId",true))) 
			{
				select += ",FolderId";
				this.B.Pn("fieldotherxpath#","/Folders/Folder/FolderId@Id");
				this.B.Pn("fielduri#","folder:FolderId");
				this.B.Pn("fieldname#","FolderId");
			}
			if (!(MF.W(selected,"ChildFolderCount",true))) 
			{
				select += ",ChildFolderCount";
				this.B.Pn("fieldotherxpath#","/Folders/Folder/ChildFolderCount");
				this.B.Pn("fielduri#","folder:ChildFolderCount");
				this.B.Pn("fieldname#","ChildFolderCount");
			}
		}
		if (!MF.OO(filter)) {
			this.B.Pn("filter",filter);
		}
		if (!MF.OO(sortOrder)) {
			this.B.Pn("sortorder",sortOrder);
		}
		if (maxRows > 0) {
			this.B.Pn("limit",maxRows + "");
		} 
		if (!MF.OO(select)) {
			this.B.Pn("select",select);
		}
		this.B.Pn("url",queryPlan.Cv("server"));
		this.B.Pn("foldername",this.S.ToLower());

		// conditionally store a collection of items to get
		if (!(MF.OO(itemIds) || !includeContent)) {
			includeContent = false;
		}
		if (operation.Equals(ewsGetItem) && !includeContent && MF.OO(itemIds)) {
			// When GetItem has no ids yet, c derives them from the table and the filter.
			itemIds = c(S,filter);
		}

		// "rows@next" has two shapes: "total|offset|last[|extra]" or a single "folderId:depth".
		// For example, "120|50|false" sets totalRows 120 and rowsRead 50 and keeps lastPage false.
		if (!MF.OO(queryPlan.Cv("rows@next"))) {
			//  paging
			string[] next = MF.Sf(queryPlan.Cv("rows@next"),false,'|');
			if (next.Length > 1) {
				totalRows = MF.OS(next[0],-1);
				// The reported total can only tighten an existing row limit; it never creates a
				// limit when maxRows is zero.
				if (totalRows > 0 && totalRows < this.maxRows) {
					this.maxRows = totalRows;
				}
				rowsRead = MF.OS(next[1],-1);
				lastPage = MF.OH(next[2],operation.Equals(ewsGetItem));
				this.B.Pn("nextpage",rowsRead + "");
			} else {
				// The single-token shape resumes a child folder: the id becomes the parent folder
				// and the number after ':' becomes the current depth.
				next = MF.Sf(next[0],false,':');
				this.B.Pn("parentfolderid",next[0]);
				parentFolderId = next[0];
				folderDepth = MF.OS(next[1],-1);
				this.B.Pn("parentfolderid",next[0]);
				this.B.Pn("parentfoldername","");
			}
			// The fourth field is a page number in content mode, so "120|250|false|2" asks for
			// offset 250; otherwise it is a "folderId:depth" pair.
			if (next.Length > 3) {
				if (includeContent) {
					currentPage = MF.hC(next[3]);
					this.B.Pn("nextpage",(contentPageSize * (currentPage - 1)) + "");
				} else {
					String[] folder = MF.MT(next[3], ":");
					parentFolderId = folder[0];
					folderDepth = MF.OS(folder[1],-1);
					this.B.Pn("parentfolderid",parentFolderId);
				}
			} else {
				this.B.Pn("nextpage",rowsRead + "");
			}
			
		}
		if (includeContent) {
			
			// The last content page is trimmed to the row limit; for example, maxRows 600 on page
			// 3 gives 600 - 500 = 100.
			if (maxRows > 0 && maxRows < contentPageSize*currentPage) {
				this.pageSize = maxRows - (contentPageSize * (currentPage - 1));
				
			} else {
				this.pageSize = contentPageSize;
			}
			this.B.Pn("pagesize",this.pageSize + "");
		} else if (!MF.OO(cvi.OC("pagesize"))) {
			this.pageSize = MF.hC(cvi.OC("pagesize"));
			// The configured page size is cut to what remains; for example, pagesize 100 with 950
			// rows read and maxRows 1000 gives 50.
			if (maxRows > 0 && (this.pageSize + rowsRead) > maxRows) {
				this.pageSize = maxRows - rowsRead;
			} else if (totalRows > 0 && (rowsRead + this.pageSize) > totalRows) {
				this.pageSize = totalRows - rowsRead;
			}
			this.B.Pn("pagesize",this.pageSize + "");
		} 
		// go ahead and stop here -- no sense in querying
		if (lastPage || (maxRows > 0 && rowsRead >= maxRows) || this.pageSize == 0) {
			return;
		}
		if (includeContent) {
			// In content mode a FindItem for ids runs first, and an empty id list ends the call
			// without a request.
			this.itemIds = this.GetItemIds();
			if (MF.OO(itemIds)) { 
				return;
			}
		}
		// h is cleared so that T and u only see rows returned by this request.
		this.h.Clear();
		bool findItem = false;
		if (operation.Equals(ewsGetItem)) {
			// execute GetItem as many times as is necessary for the given set of IDs
			this.B.Pn("ItemId", itemIds);
			this.queryPlan.gk(new NEV(), this.B, this);
		} else if (operation.Equals(ewsFindItem)) {
			// execute FindItem once - we can use baseshape or additionalprops to fill in our row
			this.queryPlan.gk(new NEE(), this.B, this);
			findItem = true;
		} else if (operation.Equals(ewsGetFolder)) {
			this.queryPlan.gk(new NEb(), this.B, this);
		} else if (operation.Equals(ewsFindFolder)) {
			// execute FindFolder once. We have to use several pages to get data out of extended properties
			this.queryPlan.gk(new NEL(), this.B, this);
			findFolderExecuted = true;
		} else {
			// Any operation name outside the four known ones, including one taken from
			// "operationname", throws.
			throw new Wh("ExchangeException","The operation [" + operation + "] has not been mapped.");
		}
		if (findItem) {
			// no need to batch - we've executed one request - we're good to go
			// FindItem passthru: pass rows directly through -- don't call AddRow
			this.T();
		}
		else {
			u();
		}
	}
	/// <summary>
	/// The mirror value comes from the schema for the column's name; an empty result records
	/// nothing.
	/// </summary>
	private void AddMirror(kUY column, RjO plan, String mirrorKey, RFY<String[]> mirrorList, kLE schema) {
		bool notMirror = !MF.OH(column.QD(mirrorKey),false);
		if (!notMirror) {
			string mirror = VE.xa(schema,column.A());
			if (!MF.OO(mirror)) {
				mirrorList.Add(new string[] { column.A(), mirror });
			}
		}
	}
	#region helper functions
	/// <summary>
	/// Table and field tests are plain substring matches; for example, "Subject,IsRecurring" on the
	/// calendar table becomes "Subject,IsRecurring,CalendarItemType".
	/// </summary>
	private string AddRecurringColumns(String select, String table) {
		if (calendarTables.IndexOf(table.ToLower()) < 0) {
			return select;
		}
		string result = select;
		for (int idx = 0; idx < Q.Length; idx++) {
			if (result.IndexOf(Q[idx]) > -1 && result.IndexOf(recurringTypeFields[idx]) < 0) {
				result = result + "," + recurringTypeFields[idx];
			}
		}
		return result;
	}
	/// <summary>
	/// The value is replaced by the matching recurringValues entry only when the row's
	/// "&lt;prefix&gt;:CalendarItemType" matches RecurringMaster; otherwise it passes through
	/// unchanged.
	/// </summary>
	private string ResolveRecurringValue(int index, RIU row, String prefix, String value) {
		string result = value;
		string itemType = row.b(prefix + ":" + recurringTypeFields[index]);
		bool notMaster = MF.OO(itemType) || !ROR.o(itemType, recurringTypeValues[index]);
		if (!notMaster) {
			result = recurringValues[index];
		}
		return result;
	}
	#endregion
	#region routines to batch and return items and folders
	/// <summary>
	/// Rows holding ews:TotalItemsInView carry paging metadata and are not emitted; every other row
	/// is mapped through ewsToSql, written with hQ and committed with Ez until maxRows rows are
	/// read.
	/// </summary>
	public void u() {
		bool done = false;
		string pagingOffset = "";
		string totalItems = "";
		string includesLast = "";
		int childFolderCount = 0;
		// The default depth of -1 means folderDepth never qualifies, so child folders are only
		// queued when DirectoryRetrievalDepth is set.
		int maxDepth = MF.OS(cvi.OC("DirectoryRetrievalDepth"),-1);
		int count = MF.hC(cvi.OC("pagesize"));
		string rows_next = "";
		for (int it = 0; it < this.h.K() && !done; it++) {
			RIU row = (RIU)this.h.H(it);
			if (!MF.OO(row.b("ews:TotalItemsInView"))) {
				pagingOffset = row.b("ews:IndexedPagingOffset");
				totalItems = row.b("ews:TotalItemsInView");
				includesLast = row.b("ews:IncludesLastItemInRange");
			} else {
				RFP names = row.K("ews:*");
				for (int rw = 0; rw < names.K(); rw++)
				{
					string name = (String) names.u(rw);
					// This strips the "ews:" prefix so the name matches ewsToSql keys and can be
					// rebuilt for the lookups below.
					name = ROR.X(name,4);
					if (ewsToSql.ContainsKey(name)) {
						string column = (string)ewsToSql.W(name);
						string value = "";
						// A field with several values is written once per value under the
						// "#"-suffixed column name instead of as a single value.
						if (row.N("ews:" + name) > 1) {
							RFP values = row.K("ews:" + name);
							foreach (object item in values) {
								queryPlan.hQ(MF.Os(column + "#"),item.ToString());
							}
						} else {
							int recurringIndex = NYE.W(Q,column);
							if (recurringIndex > -1) {
								value = ResolveRecurringValue(recurringIndex, row, "ews", row.b("ews:" + name));
							} else {
								value = row.b("ews:" + name);
							}
							queryPlan.hQ(MF.Os(column),value);
						}
					} 
				}
				rowsRead++;
				if (MF.OW(S,"Calendar_ModifiedOccurrences") && !MF.OO(itemIds)) {
					queryPlan.hQ("itemid",itemIds);
				}
				if (folderDepth <= maxDepth && cwa && findFolderExecuted) {
					childFolderCount = MF.OS(row.b("ews:ChildFolderCount"),0);
					if (childFolderCount > 0) {
						// Each folder with children adds a "folderId|count;" entry, and o later
						// packs these entries into page tokens.
						rows_next += row.b("ews:folderid") + "|" + childFolderCount + ";";
					}
				}
				this.queryPlan.Ez();
				done = maxRows > 0 ? rowsRead == maxRows : false;
			}
		}
		if (includeContent) {
			// The content-mode token "total|rowsRead|includesLast|nextPage" is the four-field
			// shape that at parses from rows@next.
			this.pageProvider.vM(this.totalItemsInView + "|" + this.rowsRead + "|" + this.includesLastItemInRange + "|" + (this.currentPage + 1));
		} else {
			if (!MF.OO(rows_next)) {
				// The trailing ';' is removed before batching, and each batch is queued with the
				// child depth, one level deeper than the current folder.
				string[] pages = o(ROR.K(rows_next,0,rows_next.Length - 1),count);
				foreach (string page in pages) 
					this.pageProvider.vM(ROR.K(page,0,page.Length - 1) + ":" + (this.folderDepth + 1));
			}
			if (!done) {
				if (!MF.OO(totalItems)) {
					// The parent folder suffix is only added when this call resumed a child
					// folder, so the next page stays in that folder.
					this.pageProvider.vM(totalItems + "|" + pagingOffset + "|" + includesLast + (MF.OO(this.parentFolderId) ? "" : "|" + this.parentFolderId + ":" + this.folderDepth));
				}
			}
		}
	}
	/// <summary>
	/// This routine pipes FindItem output directly into the QPLAN
	/// </summary>
	public void T() {
		bool done = false;

		String pagingOffset = "";
		String totalItems = "";
		String includesLast = "";
		for (int it = 0; it < this.h.K() && !done; it++) {
			RIU row = (RIU)this.h.H(it);
			if (!MF.OO(row.b("TotalItemsInView"))) {
				pagingOffset = row.b("IndexedPagingOffset");
				totalItems = row.b("TotalItemsInView");
				includesLast = row.b("IncludesLastItemInRange");
			} else {
				RFP names = row.K("*");
				for (int rw = 0; rw < names.K(); rw++)
				{
					String name = (String) names.u(rw);
					if (name.Contains("_") && name.Contains(":"))
					{
						string prefix = ROR.K(name,0,name.IndexOf(":"));
						string path = ResolveKeyPath(name,row,names);
						path = path.Replace("_","/").Replace(":","/").ToLower();
						if (sqlToEws.ContainsKey(path))
						{
							string value = ResolveValue(name,row);
							string column = ResolveColumnName(name, path, row);
							int recurringIndex = NYE.W(Q,column);
							if (recurringIndex > -1) {
								value = this.ResolveRecurringValue(recurringIndex, row, prefix, value);
							}
							queryPlan.hQ(MF.Os(column),value);
						}
					}
				}
				// output the totalitemsinview and includeslastiteminrange along
				// with the next offset
				if (useCalendarView)	{
					// A calendar view returns everything at once, so its token always has offset 0
					// and last set to true.
					queryPlan.hQ("rows@next",totalItems + "|0|true");
				} else if (!done)	{
					// TotalItemsInView
					queryPlan.hQ("rows@next",totalItems + "|" + (pagingOffset) + "|" + includesLast);
				}
				this.queryPlan.Ez();
				rowsRead++;
				done = maxRows > 0 ? rowsRead == maxRows : false;
			}
		}
	}
	private String ResolveKeyPath(string name, RIU row, RFP names) {
		string path =  "";
		if (name.Contains("@key") && sqlToEws.ContainsValue(row.b(name).ToLower())) {
			path = row.b(name);
			kUY column = this.O.R(path);
			name = name.Replace("@key","");
			if (MF.xY(ROR.X(name,name.LastIndexOf('_')).Replace("_","")))
			{
				name = ROR.K(name,0,name.LastIndexOf("_"));
			}
			string fieldIndex = column.QD("other:fieldindex");
			int index = 0;
			if (MF.xY(ROR.X(path,path.Length-1)))
			{
				index = MF.OS(ROR.X(path,path.Length-1),0) - 1;
			}
			path = (name + (MF.OO(fieldIndex) ? "[" + index + "]" : "/" + fieldIndex));
		} 
		else if (names.Contains(ROR.K(name,0,name.LastIndexOf('_')) + "@key")) {
			string key = row.b(ROR.K(name,0,name.LastIndexOf('_')) + "@key").ToLower();
			string parent = ROR.K(name,0,name.LastIndexOf("_"));
			if (MF.xY(ROR.X(parent,parent.LastIndexOf('_')).Replace("_",""))) 
			{
				parent = ROR.K(parent,0,parent.LastIndexOf('_'));
			}
			path = parent + "/" + key + ROR.X(name,name.LastIndexOf('_'));
		}
		else if (names.Contains(name + "@key")) {
			path = ""; // we don't want to return hashes
		}
		else 
		{
			path = name;
		}
		
		return path;
	}
	/// <summary>
	/// For a keyed field, the value comes from "name#n", where n is the trailing numeric segment
	/// plus one, or 1 when there is none.
	/// </summary>
	private String ResolveValue(String name, RIU row) {
		int index = 0;
		string value;
		if (name.Contains("@key") && sqlToEws.ContainsValue(row.b(name).ToLower())) {
			name = name.Replace("@key","");
			if (MF.xY(ROR.X(name,name.LastIndexOf('_')).Replace("_","")))
			{
				index = MF.OS(ROR.X(name,name.LastIndexOf('_')).Replace("_",""),0);
				name = ROR.K(name,0,name.LastIndexOf("_"));
			}
			value =  row.b(name + "#" + (++index));
		} else {
			 value = row.b(name);
		}
		return value;
	}
	/// <summary>
	/// A keyed field names its column directly; otherwise the path maps to a lowercased name, and
	/// ewsToSql restores the schema casing.
	/// </summary>
	private String ResolveColumnName(String name, String path, RIU row) {
		string column;
		if (name.Contains("@key") && sqlToEws.ContainsValue(row.b(name).ToLower())) {
			column =  row.b(name);
		} else {
		 	column =  (string)ewsToSql.W(sqlToEws.b(path));
		}
		return column;
	}
	/// <summary>
	/// A FindItem that selects only itemid uses a copy of B. results[0] carries the view totals,
	/// and the id column name is taken from results[1]. At most maxRows ids are joined with commas,
	/// and only metadata means the range is complete.
	/// </summary>
	private String GetItemIds() {
		RUG itemRequest = queryPlan.Ei();
		MF.SW(this.B,itemRequest,false);
		itemRequest.Pn("select","itemid");
		RUG[] results = queryPlan.hs(new NEE(),itemRequest);
		totalItemsInView = MF.hC(results[0].Cw("totalitemsinview"));
		includesLastItemInRange = MF.OH(results[0].Cw("includeslastiteminrange"),true);
		ROM ids = new ROM();
		string idColumn = "itemid@id";
		string result = "";
		bool limited = maxRows > 0;
		int remaining = limited ? maxRows : -1;
		if (results.Length > 1) {
			String[] names = results[1].yg();
			foreach (string name in names)
			{
				if (name.EndsWith(":itemid@id"))
				{
					idColumn = name;
					break;
				}
			}
			foreach (RUG item in results) {
				// remaining is only decremented when a limit applies, because the ||
				// short-circuits for unlimited reads.
				if (!MF.OO(item.Cw(idColumn)) && (!limited || remaining-- > 0)) {
					ids.En(item.Cw(idColumn)).En(",");
				}
			}
			if (ids.q() > 0 && ids.p(ids.q() - 1) == ',') {
				result = ROR.A(ids,0,ids.q() - 1);
			}
		} else {
			includesLastItemInRange = true;
		}
		return result;
	}
	#endregion
	public string nB() {
		return "";
	}
	/// <summary>
	/// Mirrors are applied to every incoming record, but a Folders record with no "ews:" fields is
	/// dropped before it reaches h.
	/// </summary>
	public void nC(RUG iP) {
		RIU row = ((RUT) iP).R();
		for (int idx = 0; idx < this.mirrors.G(); idx++) {
			iP.Pn("ews:" + mirrors.m(idx)[0],mirrors.m(idx)[1]);
		}
		if (!(S.ToLower().Equals("folders") && (row.K("ews:*").K() <= 0))) {
			RFP recurrences = row.K("recurrence_*recurrence");
			// Exactly two "recurrence_" entries are read as one type and one duration in either
			// order, and the cased name is cut from the constant list; for example,
			// "weeklyrecurrence" yields "WeeklyRecurrence".
			if (recurrences.K() == 2) {
				String first = recurrences.H(0).ToString().Replace("recurrence_","");
				String second = recurrences.H(1).ToString().Replace("recurrence_","");
				if (recurrenceTypes.ToLower().IndexOf(first) > -1 && recurrenceDurations.ToLower().IndexOf(second) > -1) {
					int typeIndex = recurrenceTypes.ToLower().IndexOf(first);
					int durationIndex = recurrenceDurations.ToLower().IndexOf(second);
					row.hz("ews:Recurrence_Type",ROR.K(recurrenceTypes,typeIndex,typeIndex + first.Length));
					row.hz("ews:Recurrence_Duration",ROR.K(recurrenceDurations,durationIndex,durationIndex + second.Length));
				} else if (recurrenceTypes.ToLower().IndexOf(second) > -1 && recurrenceDurations.ToLower().IndexOf(first) > -1) {
					int typeIndex = recurrenceTypes.ToLower().IndexOf(second);
					int durationIndex = recurrenceDurations.ToLower().IndexOf(first);
					row.hz("ews:Recurrence_Type",ROR.K(recurrenceTypes,typeIndex,typeIndex + second.Length));
					row.hz("ews:Recurrence_Duration",ROR.K(recurrenceDurations,durationIndex,durationIndex + first.Length));
				}
			}
			if (iP.CE("*:*_recurrence_interval").Length > 0) {
				String intervalName = iP.CE("*:*_interval")[0];
				if (!MF.OO(intervalName)) {
					iP.Pn("ews:Recurrence_Interval",iP.Cw(intervalName));
					// The 4-character prefix and the 20-character "_recurrence_interval" are cut
					// off, so "ews:WeeklyRecurrence_Recurrence_Interval" yields
					// "WeeklyRecurrence".
					iP.Pn("ews:Recurrence_Type",ROR.K(intervalName,4,intervalName.Length - 20));
				}
			}
			if (iP.CE("*:*_recurrence_startdate").Length > 0) {
				String startDateName = iP.CE("*:*_recurrence_startdate")[0];
				if (!MF.OO(startDateName)) {
					iP.Pn("ews:Recurrence_StartDate",iP.Cw(startDateName));
					// The 21-character "_recurrence_startdate" suffix is cut the same way, leaving
					// the duration name.
					iP.Pn("ews:Recurrence_Duration",ROR.K(startDateName,4,startDateName.Length - 21));
				}
			}
			string parentFolderName = row.b("parentfoldername");
			if (!MF.OO(parentFolderName)) {
				row.hz("ews:ParentFolderName",parentFolderName);
			}
			this.h.Add(row);
		}
	}
	#region utils
	/// <summary>
	/// The "folderId|count" entries are sorted by ascending count and packed into '|'-separated
	/// batches whose counts fit within g. For example, "a|3;b|5;c|9" with g 10 gives "a;b;" and
	/// "c;". A single folder larger than g gets a batch of its own.
	/// </summary>
	internal string[] o(string f, int g) {
		string batches = "";
		int batchSize = 0;
		string[] folders = MF.MT(f,";");
		MF.Ma(folders,new FolderCountComparer()); // sort the return list to readd the first elements first.
		for (int idx = 0; idx < folders.Length; idx++) {
			string[] parts = MF.MT(folders[idx],"|");
			int size = MF.OS(parts[1],0);
			if ((batchSize + size) <= g) {
				batches = batches + parts[0] + ";";
				batchSize += size;
			} else {
				if (batchSize == 0) {
					batches = batches + parts[0] + (idx + 1 == folders.Length ? ";" : ";|");
					batchSize= 0;
				} else {
					batches += "|";
					batches = batches + parts[0] + ";";
					batchSize += size;
				}
			}
		}
		string[] result = MF.MT(batches,"|");
		return result;
	}
	#endregion
}
/// <summary>
/// Entries are ordered by their numeric count, lowest first, with ties broken by comparing names. A
/// Wh raised while parsing leaves count 0 and an empty name.
/// </summary>
internal sealed class FolderCountComparer : IComparer {
    public int Compare(Object c, Object e) {
		int firstCount = 0;
		int secondCount = 0;
		string firstName = "";
		string secondName = "";
		try {
			string[] first = MF.MT((string) c,"|");
			string[] second = MF.MT((string) e,"|");
			firstName = first[0];
			secondName = second[0];
			firstCount =  MF.OS(first[1],0);
			secondCount =  MF.OS(second[1],0);
		} catch (Wh) {}
		int result;
		if (firstCount != secondCount) {
			result =  (firstCount > secondCount ? 1 : -1); 
		} else {
			result =  MF.Me(firstName,secondName);
		}
		return result;
    }
}

} // namespace caldeRa
