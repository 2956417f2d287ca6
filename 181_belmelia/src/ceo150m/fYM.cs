/*
 * Runs a SELECT against mail-server folders by choosing a get-item, find-item or find-folder
 * request. aI fills P with the fields to fetch, the filter, sort and paging values, then runs the
 * request through context.hd. aZ adds recurrence and parent-folder attributes to each row it is
 * given and collects the row in Q. N then walks Q, maps the ews:* attributes back to column names
 * through columnMap, fills in IsRecurring, and writes one output row each. Each row also carries a
 * rows@next value, which a later call reads back to continue paging. offset and limit are shared
 * between aI and N.
 */
namespace ceo150m {
	using System;

	/// <summary>
	/// The Select operation is called when a SELECT statement is executed on this object.
	/// </summary>
	internal class fYM : fYE, sf,IY {

/// <summary>
/// Count of rows written so far. N raises it once per output row, and a rows@next input replaces it
/// at the start of a later page.
/// </summary>
private int offset = 0;
private int limit = 0;
/// <summary>
/// AddDependentColumns treats a table as a calendar table by searching for its name in this string.
/// </summary>
private static string calendarTables = "calendar";
/// <summary>
/// derivedColumns, derivedValues, sourceColumns and sourceMatches are parallel arrays. Derived
/// column i gets derivedValues[i] when sourceColumns[i] matches sourceMatches[i], so the four
/// arrays must stay the same length and order.
/// </summary>
private static string[] derivedColumns = {"IsRecurring"};
private static string[] derivedValues = {"true"};
private static string[] sourceColumns = {"CalendarItemType"};
private static string[] sourceMatches = {"RecurringMaster"};
/// <summary>
/// aZ searches these lists case-insensitively, and aI expands field paths over them in this order.
/// </summary>
private static string recurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence,DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
private static string recurrenceDurations = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
private static string GetItemOperation = "ewsGetItem";
private static string FindItemOperation = "ewsFindItem";
private static string FindFolderOperation = "ewsFindFolder";
private fKd connection;
private fNh context;
/// <summary>
/// Maps lower-cased column names to their metadata casing, so N writes output names with the
/// metadata's casing.
/// </summary>
private fcc columnMap = new fcc();

		public void aI(fNh executionContext) {
			context = executionContext;
			e(context);

			fdI languageService = (fdI)context.VL("language.service");
			this.connection = languageService.Vh("_connection");
			fKd query = languageService.Vh("_query");
			string table = query.GetAttr("table");
			string filter = query.GetAttr("EXCHANGE_Filter");
			string order = query.GetAttr("EXCHANGE_Order");
			// Adds CalendarItemType when IsRecurring is selected from a calendar table, because
			// IsRecurring is filled in from it.
			string select = this.AddDependentColumns(query.GetAttr("SelectColumns"), query.GetAttr("Table"));
			string itemId = "";
			string folderFilter = "";
			string parentFolderId = "";
			limit = fQd.tU(query.GetAttr("limit"), -1);

			string operation = "";
			if(!fQd.nQ(context.Vs("operationname"))) {
				operation = context.Vs("operationName");
			}
			else {
				// Without an operationname input, && binds tighter than ||, so get-item is chosen
				// in three cases. These are: the filter names item:ItemId with no <And> or <Or>;
				// offset is 0 and limit is 1; or the ItemId input holds a comma list. Everything
				// else is find-item. Find-folder is reached only through operationname.
				operation = filter.IndexOf("item:ItemId") > -1 && filter.IndexOf("<And>") < 0 && filter.IndexOf("<Or>") < 0 || offset == 0 && limit == 1 || !fQd.nQ(context.Vs("ItemId")) && context.Vs("ItemId").IndexOf(",") > -1 ? GetItemOperation : FindItemOperation;
			}

			if(!operation.Equals(FindFolderOperation)) {
				this.P.SetAttr("parentfoldername", "");
			}

			parentFolderId = query.GetAttr("EXCHANGE_ParentFolderId");
			this.P.SetAttr("parentfolderid", parentFolderId);

			int total = 0, pageSize = -1;
			bool lastPage = false;

			fKd tableInfo = context.VM();
			tableInfo.SetAttr("query:table", table);
			tableInfo.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));
			fKd[] columns = context.KV(new sN(), tableInfo);

			if(operation.Equals(GetItemOperation)) {
				// For get-item, the id comes from the ItemId input or, when that is empty, from
				// B(table, filter).
				itemId = fQd.nQ(context.Vs("ItemId")) ? B(table, filter) : context.Vs("ItemId");
			}

			foreach(fKd column in columns) {
				string columnName = column.GetAttr("columnname");
				string xpath = fQd.tb(column.GetAttr("other:xPath"), "");
				string fieldUri = fQd.tb(column.GetAttr("other:fielduri"), "");
				string fieldIndex = fQd.tb(column.GetAttr("other:fieldindex"), "");
				string columnOperation = fQd.tb(column.GetAttr("other:operation"), "");
				string fieldFolders = fQd.tb(column.GetAttr("other:fieldfolders"), "");

				xpath = fQd.nQ(xpath) ? fYE.J(table) + "/" + columnName : xpath;

				// A column is sent when select is * or when its lower-cased name is in the comma
				// list.
				if(select.Equals("*") || fYE.f(fQd.m(select.ToLower(), true, ','), columnName.ToLower()) > -1) {
					// Get-item accepts every selected column, and find-item accepts only those
					// whose other:operation is ewsFindItem. Find-folder accepts columns with empty
					// other:fieldfolders, or whose list contains folderFilter.
					if(operation.Equals(GetItemOperation) || operation.Equals(FindItemOperation) && columnOperation.Equals(FindItemOperation) || operation.Equals(FindFolderOperation) && (fQd.nQ(fieldFolders) || !fQd.nQ(folderFilter) && fieldFolders.IndexOf(folderFilter) > -1)) {
						if(!columnMap.ContainsKey(columnName)) {
							columnMap.e(columnName.ToLower(), columnName);
						}

						// A {rec_type} path sets the four field keys once per recurrence type.
						// Likewise, a {rec_dur} path sets them three times, with paths ending in
						// NoEndRecurrence, EndDateRecurrence and NumberedRecurrence.
						if(xpath.IndexOf("{rec_type}") > -1) {
							string[] parts = fQd.tD(recurrenceTypes, ",");

							for(int partIndex = 0; partIndex < parts.Length; partIndex++) {
								string recurrenceType = parts[partIndex];
								this.P.SetAttr("fieldname#", columnName);
								this.P.SetAttr("fieldotherxpath#", xpath.Replace("{rec_type}", recurrenceType));
								this.P.SetAttr("fielduri#", fieldUri);
								this.P.SetAttr("fieldindex#", fieldIndex);
							}
						}
						else if(xpath.IndexOf("{rec_dur}") > -1) {
							string[] parts = fQd.tD(recurrenceDurations, ",");

							for(int partIndex = 0; partIndex < parts.Length; partIndex++) {
								string recurrenceDuration = parts[partIndex];
								this.P.SetAttr("fieldname#", columnName);
								this.P.SetAttr("fieldotherxpath#", xpath.Replace("{rec_dur}", recurrenceDuration));
								this.P.SetAttr("fielduri#", fieldUri);
								this.P.SetAttr("fieldindex#", fieldIndex);
							}
						}
						else {
							this.P.SetAttr("fieldname#", columnName);
							this.P.SetAttr("fieldotherxpath#", xpath);
							this.P.SetAttr("fielduri#", fieldUri);
							this.P.SetAttr("fieldindex#", fieldIndex);
						}
					}
					else if(!select.Equals("*") && operation.Equals(FindItemOperation) && !columnOperation.Equals(FindItemOperation)) {
						// Naming a column that find-item cannot return stops the query. With
						// select *, such columns are skipped instead.
						throw new fUd("ExchangeException", "The column [" + columnName + "] is not valid for querying multiple items.");
					}
				}
			}

			if(!fQd.nQ(filter)) {
				this.P.SetAttr("filter", filter);
			}

			if(!fQd.nQ(order)) {
				this.P.SetAttr("sortorder", order);
			}

			if(limit > 0) {
				this.P.SetAttr("limit", limit + "");
			}

			if(!fQd.nQ(select)) {
				this.P.SetAttr("select", select);
			}

			this.P.SetAttr("url", context.Vs("server"));
			this.P.SetAttr("foldername", table.ToLower());

			if(!fQd.nQ(context.Vs("rows@next"))) {
				// rows@next has the form total|offset|lastPage, as N writes it. For example,
				// "30|20|..." gives a total of 30 and resumes at offset 20.
				string[] paging = fQd.m(context.Vs("rows@next"), false, '|');
				total = fQd.tU(paging[0], -1);

				// A known total below the limit lowers the limit: a total of 5 with a limit of 10
				// makes the limit 5.
				if(total > 0 && total < limit) {
					limit = total;
				}

				offset = fQd.tU(paging[1], -1);
				lastPage = fQd.tm(paging[2], operation.Equals(GetItemOperation));

				this.P.SetAttr("nextpage", offset + "");
			}

			if(!fQd.nQ(this.connection.GetAttr("pagesize"))) {
				pageSize = fQd.nu(this.connection.GetAttr("pagesize"));

				// The page is trimmed so it does not pass the limit or the total. With a pagesize
				// of 25, a limit of 10 and an offset of 8, the page is 2. With no limit, a total
				// of 30 and an offset of 20, it is 10.
				if(limit > 0 && pageSize + offset > limit) {
					pageSize = limit - offset;
				}
				else if(total > 0 && offset + pageSize > total) {
					pageSize = total - offset;
				}

				this.P.SetAttr("pagesize", pageSize + "");
			}

			// Nothing is requested once the last page has been reported, the limit has been
			// reached, or the trimmed page is empty.
			if(lastPage || limit > 0 && offset >= limit || pageSize == 0) {
				return;
			}

			this.Q.Clear();

			if(operation.Equals(GetItemOperation)) {
				this.P.SetAttr("ItemId", itemId);
				context.hd(new fGj(), this.P, this);
			}
			else if(operation.Equals(FindItemOperation)) {
				context.hd(new fGK(), this.P, this);
			}
			else if(operation.Equals(FindFolderOperation)) {
				context.hd(new fGW(), this.P, this);
			}
			else {
				throw new fUd("ExchangeException", "The operation [" + operation + "] has not been mapped.");
			}

			// N runs right after hd, so it sees only the rows that aZ added to Q, which was
			// cleared just before the request.
			this.N();
		}

		private string AddDependentColumns(string columns, string table) {
			string result;

			// The check is a substring search in "calendar", so a lower-cased table name matches
			// whenever it is contained in that string.
			if(calendarTables.IndexOf(table.ToLower()) < 0) {
				result = columns;
			}
			else {
				string extended = columns;

				for(int index = 0; index < derivedColumns.Length; index++) {
					// For "Subject,IsRecurring" on a calendar table, the result is
					// "Subject,IsRecurring,CalendarItemType". Nothing is added when
					// CalendarItemType is already present.
					if(extended.IndexOf(derivedColumns[index]) > -1 && extended.IndexOf(sourceColumns[index]) < 0) {
						extended += "," + sourceColumns[index];
					}
				}

				result = extended;
			}

			return result;
		}

		private string GetDerivedValue(string column, int index, fUj row) {
			string value = "";
			string source = row.J(sourceColumns[index]);

			// Any other source value leaves the derived column empty.
			if(fcM.t(source, sourceMatches[index])) {
				value = derivedValues[index];
			}

			string result = value;

			return result;
		}

		public void N() {
			fdI languageService = (fdI)context.VL("language.service");
			fKd connectionInfo = languageService.Vh("_connection");

			bool done = false;
			string pagingOffset = "";
			string totalItems = "";
			string includesLast = "";

			// The loop stops early once done is set, that is, once limit rows have been written in
			// total across pages.
			for(int rowIndex = 0; rowIndex < this.Q.k() && !done; rowIndex++) {
				fUj row = (fUj)this.Q.x(rowIndex);

				// A row with TotalItemsInView carries paging values instead of data. They are kept
				// for the rows@next written with later data rows, so data rows before it carry
				// empty paging values.
				if(!fQd.nQ(row.J("TotalItemsInView"))) {
					pagingOffset = row.J("IndexedPagingOffset");
					totalItems = row.J("TotalItemsInView");
					includesLast = row.J("IncludesLastItemInRange");
				}
				else {
					fcf attrNames = row.x("ews:*");

					for(int attrIndex = 0; attrIndex < attrNames.k(); attrIndex++) {
						string attrName = (string)attrNames.v(attrIndex);
						attrName = fcM.B(attrName, 4);

						// Attributes with no matching selected column are dropped.
						if(columnMap.ContainsKey(attrName)) {
							string columnName = (string)columnMap.l(attrName);

							string value = "";
							// Attributes with more than one value are written as repeated
							// columnName# values. Single values are written under the plain name.
							if(row.i(attrName) > 1) {
								fcf values = row.x(attrName);

								foreach(object item in values) {
									context.KK(fQd.nl(columnName + "#"), item.ToString());
								}
							}
							else {
								// IsRecurring is computed from CalendarItemType rather than read
								// from the row.
								int derivedIndex = fYE.f(derivedColumns, columnName);

								if(derivedIndex > -1) {
									value = GetDerivedValue(columnName, derivedIndex, row);
								}
								else {
									value = row.J(attrName);
								}

								context.KK(fQd.nl(columnName), value);
							}
						}
					}

					if(!done) {
						// Every data row carries the latest paging values, so the next call can
						// resume from it.
						context.KK("rows@next", totalItems + "|" + pagingOffset + "|" + includesLast);
					}

					context.VK();

					offset++;
					// With no positive limit, done stays false and all rows are written.
					done = limit > 0 ? offset == limit : false;
				}
			}
		}

		/// <summary>
		/// Provides info describing the operation.
		/// </summary>
		public string KI() {
			fjP info = new fjP();
			info.dX("<rsb:info                     desc='Searches for an entity in Exchange given an entity name.'>");
			info.dX("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.dX("<output name='id'             desc='Id of the returned entity.' />");
			info.dX("<output name='*'              desc='Entities may be returned with many values.' />");
			info.dX("</rsb:info>");

			string result = info.ToString();

			return result;
		}

		/// <summary>
		/// Post-processes a returned row and queues it for output.
		/// </summary>
		/// <param name="row"></param>
		public void aZ(fKd row) {
			fUj record = ((fKN)(object)row).l();

			// Rows from the folders table are dropped when record.x("ews:*") has no entries.
			if(row.GetAttr("TableName").Equals("folders") && !(record.x("ews:*").k() > 0)) {
				return;
			}

			fcf recurrenceAttrs = record.x("recurrence_*recurrence");
			// Only a pair of recurrence_*recurrence attributes is handled, in either order: one
			// must name a type and the other a duration. For example, recurrence_weeklyrecurrence
			// and recurrence_noendrecurrence give WeeklyRecurrence and NoEndRecurrence. The
			// suffixes are compared against lower-cased lists, so they match only when they are
			// lower case.
			if(recurrenceAttrs.k() == 2) {
				string first = recurrenceAttrs.x(0).ToString().Replace("recurrence_", "");
				string second = recurrenceAttrs.x(1).ToString().Replace("recurrence_", "");

				if(recurrenceTypes.ToLower().IndexOf(first) > -1 && recurrenceDurations.ToLower().IndexOf(second) > -1) {
					int typeIndex = recurrenceTypes.ToLower().IndexOf(first);
					int durationIndex = recurrenceDurations.ToLower().IndexOf(second);
					// fcM.N is given the start and end offsets of the match within the
					// original-case list.
					record.Kp("ews:Recurrence_Type", fcM.N(recurrenceTypes, typeIndex, typeIndex + first.Length));
					record.Kp("ews:Recurrence_Duration", fcM.N(recurrenceDurations, durationIndex, durationIndex + second.Length));
				}
				else if(recurrenceTypes.ToLower().IndexOf(second) > -1 && recurrenceDurations.ToLower().IndexOf(first) > -1) {
					int typeIndex = recurrenceTypes.ToLower().IndexOf(second);
					int durationIndex = recurrenceDurations.ToLower().IndexOf(first);
					record.Kp("ews:Recurrence_Type", fcM.N(recurrenceTypes, typeIndex, typeIndex + second.Length));
					record.Kp("ews:Recurrence_Duration", fcM.N(recurrenceDurations, durationIndex, durationIndex + first.Length));
				}
			}

			string parentFolderName = record.J("parentfoldername");

			if(!fQd.nQ(parentFolderName)) {
				// The parent folder name is copied into an ews: attribute so it reaches the output
				// like the other fields.
				record.Kp("ews:ParentFolderName", parentFolderName);
			}

			this.Q.Add(record);
		}
	}
}
