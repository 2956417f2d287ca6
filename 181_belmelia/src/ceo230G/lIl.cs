using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Net.Security;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using EvdeFen.ODBCm.Core;

namespace ceo230G {
/// <summary>
/// Reads mail items, folders and attendees page by page. Each call handles one page and queues the
/// state needed for the next one through the page provider.
/// </summary>
internal class lIl : lOO, Sw, JJq {
	private int rowCount = 0; //running rows counter
	private int rowLimit = 0; // the limited number of records
	private bool useCalendarView = false; // special case of Calendar
	private int folderDepth = 0; // current folder level
	private llb fieldNames = new llb(); // map of the requested field names
	private dbw<string,string> fieldPaths = new dbw<string,string>(); // Map for distinguished property names
	private int contentPage = 1; // page number while the content is included
	private string itemIds = "";
	private string folderIds = "";
	private dSv service; //provider service
	static string calendarTables = "calendar";
	public static string[] etw = {"IsRecurring"};
	private static string[] recurringValues = {"true"};
	private static string[] calendarItemTypeColumns = {"CalendarItemType"};
	private static string[] recurringMasterValues = {"RecurringMaster"};
	private static string recurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence,DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
	private static string recurrenceDurations = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
	private SO selectedColumns = new SO();
	private string traversal = "";
	internal bool V = false; // would like shallow traversal
	private bool findingFolders = false; // set while folders are being searched
	private lla<string[]> mirrorFields = new lla<string[]>();
	private string parentFolderId = "";
	internal bool q = false; // set when the row limit has been reached
	private string pagingOffset = "";
	private string totalItems = "";
	private string includesLastItemInRange = "";
	private int childFolderCount = 0; // child folder count
	private string childFolders = "";
	private int totalItemsInView;
	private bool includesLastItem;
	private bool includeContent;
	private int pageSize;
	private Jwq pageProvider;
	private int retrievalDepth;
	private int configuredPageSize;

	private static string GetItemOperation = "ewsGetItem";
	private static string GetFolderOperation = "ewsGetFolder";
	private static string FindItemOperation = "ewsFindItem";
	private static string FindFolderOperation = "ewsFindFolder";
	/// <summary>
	/// Pages are capped at 250. With IncludeContent set, page 3 starts at offset 250 * (3 - 1) =
	/// 500.
	/// </summary>
	private static int MaxItemsPerPage = 250; // due to MaxItemsReturned policy in the Exchange.

	public void EY(dSv provider) {
		this.service = provider;
		base.y(provider,true);
		// get the initial recursion depth value and page size
		this.retrievalDepth = qd.yE(etg.rE("DirectoryRetrievalDepth"),-1);
		this.configuredPageSize = qd.yx(etg.rE("pagesize"));
		this.pageProvider = (Jwq) this.service.ox("pageprovider"); // pageprovider
		string bodyType = null;
		if(qd.yx(etg.rE("BodyType"),"html"))
			bodyType = "HTML";
		else if(qd.yx(etg.rE("BodyType"),"text"))
			bodyType = "Text";
		else if(qd.yx(etg.rE("BodyType"),"best"))
			bodyType = "Best";
		base.g.gg("bodytype",bodyType);

		string filter = etj.w(base.g);// filter, like xpath
		string sortOrder= etj.X(); //order by
		string columns = AddCalendarColumns(etj.p(),this.t); // requested columns
		string outputName = "";
		string parentFolder = "";
		this.rowLimit = ((JvZ) eth.l()).h();
		string operation = ""; // URL operation, ex. ewsFindFolder, ewsGetItem, etc
		// Body content needs GetItem on known ids. It is never used for folder or attendee tables.
		this.includeContent =  qd.yv(etg.rE("IncludeContent"),false) // include the body if IncludeContents = true
				&& !lle.j(this.t,"Folders") // and if it is not for Folders
				&& !lle.j(this.t,"Calendar_OptionalAttendees") // and if it is not an attendees table
				&& !lle.j(this.t,"Calendar_RequiredAttendees");
		this.useCalendarView = qd.yv(base.g.Fb("UseCalendarView"),false);
		if(this.includeContent)
			operation = lIl.GetItemOperation;
		else {
			if(!lle.Ft(this.service.oJ("operationname"))) {
				operation = this.service.oJ("operationName");
			} else {
				// determine the type of query
				bool hasFolderId = filter.Contains("folder:FolderId");
				bool hasItemId = filter.Contains("item:ItemId");
				bool hasAnd = filter.Contains("<t:And>");
				bool hasOr = filter.Contains("<t:Or>");
				if((lle.yx(this.t,"Calendar_OptionalAttendees") || lle.yx(this.t,"Calendar_RequiredAttendees"))
					&& !hasItemId)
					throw new kU("500","An ItemId must be specified to query the " + t + " table.");
				if(hasItemId) {
					this.itemIds = (string) etj.I().v("itemid");
					// GetItem is used when the filter has no And or Or, when only one row is
					// wanted on the first page, or when several comma-separated ids are given.
					// Otherwise FindItem is used.
					operation = (!hasAnd && !hasOr)
						|| ((rowCount == 0 && rowLimit == 1)
						|| (!lle.Ft(itemIds) && itemIds.Contains(",")))
						? lIl.GetItemOperation : lIl.FindItemOperation;
				} else if(hasFolderId) {
					this.folderIds = (string) etj.I().v("folderid");
					operation =(!hasAnd && !hasOr)
						|| ((rowCount == 0 && rowLimit == 1)
						|| (!lle.Ft(folderIds) && folderIds.Contains(",")))
						? lIl.GetFolderOperation : lIl.FindFolderOperation;
				}
			}
		}
		this.l();
		// set to default query if there is no such one
		if(operation.Length == 0)
			operation = lle.yx(this.t,"Folders")
				? lIl.FindFolderOperation : lIl.FindItemOperation;

		parentFolder = etj.l();
		base.g.gg("parentfolderid",parentFolder);

		int nextLimit = 0;
		this.pageSize = -1;
		bool noMoreData = false; // no more data
		this.traversal = provider.oJ("traversal");
		this.V = (lle.yx(this.traversal,"Shallow")) // if the traversal == Shallow
			|| (lle.Ft(this.traversal)); // or if no traversal is specified
		// A shallow FindFolder ignores the filter and walks folders by parent id instead.
		if(this.useCalendarView || (this.V && lle.yx(operation,lIl.FindFolderOperation))) // no filter for the calendar view or a shallow folder search
			filter = "";

		// prepare new parsing context
		lJY context = this.service.Jg();
		context.gg("query:table",t);
		context.gg("connectionobject",etg.rE("connectionobject"));

		// do we have * anywhere in the string?
		if(lle.j(columns,"*")) {
			this.selectedColumns = etr;
		} else {
			foreach(string requested in lle.yx( (columns.ToLower()),true,','))
				this.selectedColumns.f(etr.j(requested));
		}
		JZS[] fields = selectedColumns.s();
		for(int index = 0; index < fields.Length; index++) {
			// some variables
			JZS field = fields[index];
			string fieldName = field.A();
			string xPath = lle.yq(field.it("other:xPath"),"");
			string fieldUri = lle.yq(field.it("other:fielduri"),"");
			string fieldIndex = lle.yq(field.it("other:fieldindex"),"");
			string fieldOperation = lle.yq(field.it("other:operation"),"");
			string fieldFolders = lle.yq(field.it("other:fieldfolders"),"");
			// create default xPath > TableName + "/" FieldName
			xPath = lle.Ft(xPath) ? lOO.I(this.t) + "/" + fieldName : xPath;
			// put a possible mirroring field
			this.AddMirrorField(field,this.service,"other:mirror",this.mirrorFields,eth.u().dq() );

			// only take the fields that belong to the current operation
			if((operation.Equals(GetItemOperation) || operation.Equals(lIl.GetFolderOperation) || (operation.Equals(FindItemOperation) && fieldOperation.Equals(FindItemOperation)) || (operation.Equals(FindFolderOperation) && (lle.Ft(fieldFolders) || (!lle.Ft(outputName) && (fieldFolders.IndexOf(outputName) > -1)))))) {
				
				if(!this.fieldNames.ContainsKey(fieldName))
					this.fieldNames.K(fieldName.ToLower(),fieldName);
				// One field entry is added for each recurrence type. Recurrence_Interval is
				// renamed with the type as a prefix so the names stay distinct; SJ later splits
				// them on "_".
				if(xPath.IndexOf("{rec_type}") > -1) { // we use requent replacements for this string
					string[] recurrenceList = lle.Fv(recurrenceTypes,",");
					for(int typeIndex = 0; typeIndex < recurrenceList.Length; typeIndex++) {
						string recurrence = recurrenceList[typeIndex];
						// in case of name overloading, the order of the replacing and extracting is important!!!
						if(lle.yx(fieldName,"Recurrence_Interval"))
							this.g.gg("fieldname#",recurrence + "_" + fieldName);
						else
							this.g.gg("fieldname#",fieldName);
						this.g.gg("fieldotherxpath#",xPath.Replace("{rec_type}",recurrence));
						this.g.gg("fielduri#",fieldUri);
						this.g.gg("fieldindex#",fieldIndex);
						fieldPaths.y(xPath.Replace("{key}","/" + fieldIndex).ToLower(),fieldName.ToLower());
					}
				} else if(xPath.IndexOf("{rec_dur}") > -1) {
					// same for the duration...
					string[] recurrenceList = lle.Fv(recurrenceDurations,",");
					for(int typeIndex = 0; typeIndex < recurrenceList.Length; typeIndex++) {
						string recurrence = recurrenceList[typeIndex];
						if(lle.yx(fieldName,"Recurrence_StartDate"))
							this.g.gg("fieldname#",recurrence + "_" + fieldName);
						else
							this.g.gg("fieldname#",fieldName);
						this.g.gg("fieldotherxpath#",xPath.Replace("{rec_dur}",recurrence));
						this.g.gg("fielduri#",fieldUri);
						this.g.gg("fieldindex#",fieldIndex);
						// create the map for duration
						fieldPaths.y(xPath.Replace("{key}","/" + fieldIndex).ToLower(),fieldName.ToLower());
					}
				} else {
					this.g.gg("fieldname#",fieldName);
					this.g.gg("fieldotherxpath#",xPath);
					this.g.gg("fielduri#",fieldUri);
					this.g.gg("fieldindex#",fieldIndex);
					fieldPaths.y(xPath.Replace("{key}","/" + fieldIndex).ToLower(),fieldName.ToLower());
				}
			}
		}
		// Adding the missing fields, just to make sure that all required fields will be downloaded and processed
		if (this.V && !lle.yx(columns,"*") && lle.yx(operation,lIl.FindFolderOperation)) { // if a shallow traversal is specified
			string[] names = lle.Fv(columns,",");
			if(!lle.yN(names,"FolderId",true))
			{
				columns += ",FolderId";
				this.g.gg("fieldotherxpath#","/Folders/Folder/FolderId@Id");
				this.g.gg("fielduri#","folder:FolderId");
				this.g.gg("fieldname#","FolderId");
			}
			if(!lle.yN(names,"ChildFolderCount",true))
			{
				columns += ",ChildFolderCount";
				this.g.gg("fieldotherxpath#","/Folders/Folder/ChildFolderCount");
				this.g.gg("fielduri#","folder:ChildFolderCount");
				this.g.gg("fieldname#","ChildFolderCount");
			}
		}
		if (!lle.Ft(filter))
			this.g.gg("filter",filter); // replace the filter
		if (!lle.Ft(sortOrder))
			this.g.gg("sortorder",sortOrder);
		if (this.rowLimit > 0) // only one page
			this.g.gg("limit",this.rowLimit + "");
		if (!lle.Ft(columns))
			this.g.gg("select",columns); // use the preparsed fields and adding the body if IncludeContents was set to true
		this.g.gg("url",this.service.oJ("server"));
		this.g.gg("foldername",this.t.ToLower());

		// Ids carried over from an earlier step already name the items, so the FindItem step for
		// content is skipped.
		if (!lle.Ft(itemIds) && this.includeContent)
			this.includeContent = false;
		if (operation.Equals(lIl.GetItemOperation) && !this.includeContent && lle.Ft(itemIds)) // no items where returned previously...
			itemIds = v(this.t,filter);
		// next page
		if (!lle.Ft(this.service.oJ("rows@next"))) {
			// A value with "|" is a page token: limit|offset|lastInRange, then an optional content
			// page or parent:depth. A value without "|" is a child folder token, parentId:depth.
			string[] nextParts = lle.yx(this.service.oJ("rows@next"),false,'|');
			if(nextParts.Length > 1) {
				nextLimit = lle.yE(nextParts[0],-1);
				if(nextLimit > 0 && nextLimit < this.rowLimit)
					this.rowLimit = nextLimit;
				this.rowCount = lle.yE(nextParts[1],-1);
				// This reads nextParts[2] without a length check, so page tokens need at least
				// three parts.
				noMoreData = lle.yv(nextParts[2],operation.Equals(lIl.GetItemOperation));
				this.g.gg("nextpage",this.rowCount + ""); // override the standard querying to get a page
			} else {
				nextParts = lle.yx(nextParts[0],false,':');
				this.g.gg("parentfolderid",nextParts[0]);
				this.parentFolderId = nextParts[0];
				this.folderDepth = lle.yE(nextParts[1],-1);
				this.g.gg("parentfolderid",nextParts[0]);
				this.g.gg("parentfoldername","");
			}
			if (nextParts.Length > 3) {
				if (this.includeContent) {
					this.contentPage = (lle.yx(nextParts[3]));
					// calculate the next page
					this.g.gg("nextpage",(lIl.MaxItemsPerPage * (this.contentPage - 1)) +"");
				} else {
					string[] folderParts = lle.Fv(nextParts[3],":");
					this.parentFolderId = folderParts[0];
					this.folderDepth = lle.yE(folderParts[1],-1);
					this.g.gg("parentfolderid",this.parentFolderId);
				}
			} else
				this.g.gg("nextpage",this.rowCount + "");
		}
		if(includeContent) {
			// Example: a limit of 600 on content page 3 gives a page size of 600 - 500 = 100.
			// Otherwise the page size is 250.
			if(this.rowLimit > 0 && this.rowLimit < lIl.MaxItemsPerPage * this.contentPage) {
				this.pageSize = rowLimit - lIl.MaxItemsPerPage * (this.contentPage - 1);
			} else {
				this.pageSize = lIl.MaxItemsPerPage;
			}
			this.g.gg("pagesize",this.pageSize + ""); // always get a max number of records
		} else {
			// calculate the pagesize based on the current output, connection string, and the query parameters
			if(!lle.Ft(etg.rE("pagesize"))) {
				this.pageSize = lle.yx(etg.rE("pagesize"));
				// Example: page size 100, limit 250, 200 rows already read: this page fetches 50.
				if(this.rowLimit > 0 && (this.pageSize + this.rowCount) > this.rowLimit)
					this.pageSize = this.rowLimit - this.rowCount;
				else if(nextLimit > 0 && (this.rowCount + this.pageSize) > nextLimit)
					this.pageSize = nextLimit - this.rowCount;
				this.g.gg("pagesize",this.pageSize +""); // always get a max number of records
			}
		}
		// no data or overall paging limits
		if(noMoreData || (this.rowLimit > 0 && this.rowCount >= this.rowLimit) || this.pageSize == 0)
			return;

		if(this.includeContent) {
			itemIds = this.FindItemIds();
			if(lle.Ft(itemIds))
				return;
		}
		// Clears the input-field status before the request fills rows through SJ.
		base.a.Clear(); // clear the bit array to track status of input fields
		if (operation.Equals(GetItemOperation)) {
			this.g.gg("ItemId",itemIds);
			this.service.ro(new lSU(),base.g,this); // get an item with attachments
		} else if (operation.Equals(lIl.FindItemOperation)) {
			this.service.ro(new lee(),base.g,this); // only this supports a paging
		} else if (operation.Equals(lIl.GetFolderOperation)) {
			base.g.gg("folderId",folderIds);
			this.service.ro(new leZ(),base.g,this);
		} else if (operation.Equals(FindFolderOperation)) {
			this.findingFolders = true;
			this.service.ro(new leI(),base.g,this);
		} else {
			throw new kU("ExchangeException","The operation [" + operation + "] has not been mapped.");
		}
		// Runs only after the request has delivered all rows, so the child folders and paging
		// totals gathered in SJ are complete.
		v(); // queue the next pages
	}
	private void AddMirrorField(JZS field, dSv provider, string attribute, lla<string[]> mirrors, JGb criteria) {
		bool mirrored = lle.yv(field.it(attribute),false);
		if(mirrored) { // search a value that has a mapping
			string value = OY.jP(criteria,field.A());
			if(!lle.Ft(value))
				mirrors.Add(new string[]{field.A(),value});
		}
	}
	private string AddCalendarColumns(string columns, string table) {
		string result;
		// This is a substring test on "calendar", so any table name contained in it, even an empty
		// one, counts as a calendar table.
		bool isCalendar = lIl.calendarTables.IndexOf(table.ToLower()) >= 0;
		if(isCalendar) {
			string extended = columns;
			for (int index = 0; index < lIl.etw.Length; index++) {
				// IsRecurring needs CalendarItemType alongside it. The two arrays are paired by
				// index.
				if (extended.IndexOf(lIl.etw[index]) > -1 && extended.IndexOf(lIl.calendarItemTypeColumns[index]) < 0)
					extended += "," + lIl.calendarItemTypeColumns[index];
			}
			result = extended;
		} else {
			result = columns;
		}
		return result;
	}
	public void v() {
		// depends on the common base query class
		if(includeContent) {
			this.pageProvider.kW(totalItemsInView + "|" + rowCount + "|" + includesLastItem + "|" + (contentPage + 1)); // to create the pages while the IncludesContent is set to true
		} else {
			if(!lle.Ft(this.childFolders)) {
				// Strips the trailing ";" and splits the children into batches. Each queued token
				// drops its last character and adds the next depth.
				string[] folders = l(lle.R(childFolders,0,childFolders.Length - 1),configuredPageSize);
				for(int index = 0; index < folders.Length; index++) {
					string folder = folders[index];
					this.pageProvider.kW(lle.R(folder,0,folder.Length - 1) + ":" + (folderDepth + 1));
				}
			}
			// Stops queueing further item pages once the row limit has been reached.
			if(!q && !lle.Ft(totalItems) ) {
				this.pageProvider.kW(totalItems + "|" + pagingOffset + "|" + includesLastItemInRange + (!lle.Ft(parentFolderId) ? "|" + parentFolderId + ":" + folderDepth : ""));
			}
		}
	}
	private string FindItemIds() {
		// FindItems
		lJY context = this.service.Jg();
		qd.FE(base.g,context,false);
		context.gg("select","itemid");
		lJY[] responses = this.service.Po(new lee(),context);
		string result = "";
		if(responses.Length >= 1) {
			this.totalItemsInView = lle.yx(responses[0].Fb("totalitemsinview")); // total ...
			this.includesLastItem = lle.yv(responses[0].Fb("includeslastiteminrange"),true);
			// look for the ItemId in the ParameterizedPropertyUri (distinguished properties) first
			string idColumn = "itemid@id";
			bool limited = this.rowLimit > 0;
			// At most rowLimit ids are collected when a limit is set.
			int remaining = limited ? this.rowLimit : -1;

			// An id under a distinguished-property key takes priority over the plain itemid@id.
			foreach(string key in responses[0].JU()) {
				if(key.EndsWith(":itemid@id")) {
					idColumn = key;
					break;
				}
			}// now do the token parsing
			lYJ builder = new lYJ();
			foreach(lJY row in responses) {
				if (!lle.Ft(row.Fb(idColumn)) && (!limited || (remaining-- > 0))) {
					builder.Fm(row.Fb(idColumn)).Fm(",");
				}
			}
			if(builder.X() > 0 && builder.n(builder.X() - 1) == ',')
				result = lle.n(builder,0,builder.X() - 1);
		} else {
			// With no responses, the view is treated as complete, so no further content page is
			// implied.
			this.includesLastItem  = true;
		}
		return result;
	}
	public string SU() {
		string result = ""; return result;
	}
	public void SJ(lJY row) {
		// get the last item in the list if TotalItemsInView
		if(!lle.Ft(row.Fb("TotalItemsInView"))) {
			this.pagingOffset = lle.yq(row.Fb("IndexedPagingOffset"),"0");
			totalItems = row.Fb("TotalItemsInView");
			includesLastItemInRange = row.Fb("IncludesLastItemInRange");
		}
		//replacement of @key fields
		string[] keys = row.FS("*@key*");
		for(int index = 0; index < keys.Length; index++) {
			string key = keys[index];
			if(!lle.Ft(row.Fb(key)))
				row.gg(row.Fb(key),row.Fb(lle.Fv(key,"@key")[0]));
		}
		// Address fields postprocessing
		string[] addressKeys = row.FS("physicaladdresses_entry*key");
		for(int index = 0; index < addressKeys.Length; index++) {
			string addressKey = addressKeys[index];
			string addressType = row.Fb(addressKey);
			string prefix = lle.yC(addressKey,"@key","");
			row.gg(addressType + "Address_Street",row.Fb(prefix + "_street"));
			row.gg(addressType + "Address_City",row.Fb(prefix + "_city"));
			row.gg(addressType + "Address_State",row.Fb(prefix + "_state"));
			row.gg(addressType + "Address_Country",row.Fb(prefix + "_countryorregion"));
			row.gg(addressType + "Address_PostalCode",row.Fb(prefix + "_postalcode"));
		}
		// Recurrence fields postprocessing
		string[] recurrenceKeys = row.FS("recurrence_*recurrence_*");
		if(recurrenceKeys.Length > 0) {
			foreach(string recurrenceKey in recurrenceKeys) {
				string[] parts = lle.Fv(recurrenceKey,"_");
				if(!lle.Ft(row.Fb(recurrenceKey))) {
					string recurrenceName = parts[1]; // recurr type
					if(lle.yK(lle.Fv(recurrenceTypes,","),recurrenceName) > -1) {
						string[] list = lle.Fv(recurrenceTypes,",");
						int position = lle.yK(list,recurrenceName);
						row.gg("Recurrence_Type",list[position]);
					} else if(lle.yK(lle.Fv(recurrenceDurations,","),recurrenceName) > -1) {
						string[] list = lle.Fv(recurrenceDurations,",");
						int position = lle.yK(list,recurrenceName);
						row.gg("Recurrence_Duration",list[position]);
					}
				}
				// For example, a key recurrence_DailyRecurrence_interval becomes
				// recurrence_interval. It assumes at least three parts split on "_".
				row.gg(parts[0] + "_" + parts[2], row.Fb(recurrenceKey)); // duration + start, or interval + start
			}
		}
		this.rowCount++;

		// the way how the recursion depth is calculated, the folderDepth reflects the actual folder level, so it can be compared to DirectoryRetrievalDepth
		if (this.folderDepth <= this.retrievalDepth && this.V && this.findingFolders) { // a list of folders could be queried
			this.childFolderCount = lle.yE(row.Fb("ChildFolderCount"),0);
			if(this.childFolderCount > 0) {// we have folders with the children to ask later
					this.childFolders += row.Fb("folderid") + "|" + (this.childFolderCount) + ";"; // only query with names... no need to parse all the fields for children lookup
			}
		}
		if(this.useCalendarView) {
			this.service.PV("rows@next",totalItems + "|" + 0 + "|" + "true");
		} else {
			if(!this.q)
				this.service.PV("rows@next",totalItems + "|" + pagingOffset + "|" + includesLastItemInRange);
		}
		this.service.Ji();
		// stop paging once the row limit is reached
		this.q = ((rowLimit > 0) ? (rowCount == rowLimit) : false);
	}
	// split the child folders into packages of at most the given size
	internal string[] l(string folders, int maxCount) {
		string packages = "";
		int count = 0;
		string[] entries = lle.Fv(folders,";"); // sort the folders
		lle.bF(entries,new lIY());
		for(int entryIndex = 0; entryIndex < entries.Length; entryIndex++) {
			string[] parts = lle.Fv(entries[entryIndex],"|");
			int children = lle.yE(parts[1],0);
			if((count+children) <= maxCount) { // the packet is not full
				packages += parts[0] +";";
				count += children;
			} else {
				if(count == 0) {
					packages += parts[0] + (entryIndex+1==entries.Length ? ";" : ";|");
					count = 0;
				} else {
					packages += "|";
					packages += parts[0] +";"; // pckg
					// The new package starts counting from the old total rather than from zero, so
					// every later entry that does not fit also starts a new package.
					count += children;
				}
			}
		}
		string[] result = lle.Fv(packages,"|");
		return result;
	}
} // end
} // end
