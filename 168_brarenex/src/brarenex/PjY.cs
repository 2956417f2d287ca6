/*
 * Reads items or folders from the server. oP takes table, filter, order, select and limit from the
 * query and picks ewsGetItem, ewsFindItem or ewsFindFolder. It adds field entries to o for each
 * selected column, sizes the page from rows@next and the connection's pagesize, and passes o and
 * itself to cursor.fI. oz adjusts each result record and adds it to U. After cursor.fI returns, q
 * writes the records in U as rows, advancing rowIndex and stamping each row with the rows@next
 * marker the next oP call resumes from.
 */
using System;
using EvdeFen.Dataflow;

namespace brarenex {
  internal class PjY : Pjf, Ob, CY {
    private PUQ  connection;
    private PVI  cursor;

    /* ABOUT: Executes the query using the cursor information passed in. */
    public void oP(PVI request) {
      cursor = request;
      d(cursor);

      PLr language = (PLr) cursor.vX("language.service");
      connection = language.vf("_connection");
      PUQ query = language.vf("_query");

      string table = query.IU("table");
      string filter = query.IU("EXCHANGE_Filter");
      string order = query.IU("EXCHANGE_Order");
      // For a calendar table the item-type column is appended when IsRecurring is selected, e.g.
      // 'Subject,IsRecurring' on Calendar becomes 'Subject,IsRecurring,CalendarItemType', which
      // ResolveRecurringFlag later reads.
      string select = AddRequiredColumns(query.IU("SelectColumns"), query.IU("Table"));
      string itemId = "";
      string folderFilter = "";
      string parentFolderId = "";
      limit = PgY.C(query.IU("limit"), -1);
      string operation = "";

      if (!PgY.rj(cursor.vt("operationname"))) {
        operation = cursor.vt("operationName");
      } else {
        // With no operation name given, ewsGetItem is chosen in three cases: the filter mentions
        // item:ItemId with no <And> or <Or>; this is the first row and limit is 1; or ItemId holds
        // a comma list such as 'a,b'. Anything else is ewsFindItem, so ewsFindFolder arises only
        // from an explicit name.
        operation = (filter.IndexOf("item:ItemId") > -1 && filter.IndexOf("<And>") < 0 && filter.IndexOf("<Or>") < 0) || (rowIndex == 0 && limit == 1) || (!PgY.rj(cursor.vt("ItemId")) && cursor.vt("ItemId").IndexOf(",") > -1) ? GetItemOperation : FindItemOperation; 
      }

      if (!operation.Equals(FindFolderOperation)) {
        o.of("parentfoldername", "");
      }

      parentFolderId = query.IU("EXCHANGE_ParentFolderId");
      o.of("parentfolderid", parentFolderId);
      int total = 0;
      int pageSize  = 0;
      bool lastPage = false;

      PUQ lookup = cursor.vb();
      lookup.of("query:table", table);
      lookup.of("connectionobject", connection.IU("connectionobject"));
      PUQ[] columns = cursor.Jv(new Oz(), lookup);

      if (operation.Equals(GetItemOperation)) {
        itemId = PgY.rj(cursor.vt("ItemId")) ? g(table, filter) : cursor.vt("ItemId");
      }

      foreach (PUQ column in columns) {
        string name = column.IU("columnname");
        string xpath = PgY.nG(column.IU("other:xPath"), "");
        string fieldUri = PgY.nG(column.IU("other:fielduri"), "");
        string fieldIndex = PgY.nG(column.IU("other:fieldindex"), "");
        string columnOperation = PgY.nG(column.IU("other:operation"), "");
        string folders = PgY.nG(column.IU("other:fieldfolders"), "");
        xpath = PgY.rj(xpath) ? q(table) + "/" + name : xpath;

        // A column takes part when select is * or its lowercase name is in the comma-split
        // lowercase select list, so matching ignores case.
        if (select.Equals("*") || V(PgY.K(select.ToLower(), true, ','), name.ToLower()) > -1) {
          // ewsGetItem takes every selected column, ewsFindItem only those whose other:operation
          // is ewsFindItem, and ewsFindFolder those whose other:fieldfolders is empty or contains
          // the folder filter.
          if (operation.Equals(GetItemOperation) || (operation.Equals(FindItemOperation) && columnOperation.Equals(FindItemOperation)) || (operation.Equals(FindFolderOperation) && ((PgY.rj(folders) || (!PgY.rj(folderFilter) && folders.IndexOf(folderFilter) > -1))))) {
            if (!columnNames.ContainsKey(name)) {
              // Keyed by lowercase name so q can match record keys without regard to case, while
              // the value keeps the column's own spelling for output.
              columnNames.l(name.ToLower(), name);
            }

            // An xpath holding {rec_type} becomes one set of field entries per comma entry of
            // recurrenceTypes, ten in all, each with the placeholder replaced by that entry;
            // {rec_dur} works the same over the three recurrenceDurations.
            if (xpath.IndexOf("{rec_type}") > -1) {
              string[] types = PgY.nW(recurrenceTypes, ",");
              foreach (string type in types) {
                o.of("fieldname#", name);
                o.of("fieldotherxpath#", xpath.Replace("{rec_type}", type));
                o.of("fielduri#", fieldUri);
                o.of("fieldindex#", fieldIndex);
              }
            } else if (xpath.IndexOf("{rec_dur}") > -1) {
              string[] durations = PgY.nW(recurrenceDurations, ",");
              foreach (string duration in durations) {
                o.of("fieldname#", name);
                o.of("fieldotherxpath#", xpath.Replace("{rec_dur}", duration));
                o.of("fielduri#", fieldUri);
                o.of("fieldindex#", fieldIndex);
              }
            } else {
              o.of("fieldname#", name);
              o.of("fieldotherxpath#", xpath);
              o.of("fielduri#", fieldUri);
              o.of("fieldindex#", fieldIndex);
            }

          } else if (!select.Equals("*") && operation.Equals(FindItemOperation) && !columnOperation.Equals(FindItemOperation)) {
            throw new PVQ("ExchangeException", "The column [" + name + "] is not valid for querying multiple items.");
          }
        }
      }

      if (!PgY.rj(filter)) {
        o.of("filter", filter);
      }

      if (!PgY.rj(order)) {
        o.of("sortorder", order);
      }

      if (limit > 0) {
        o.of("limit", "" + limit);
      }

      if (!PgY.rj(select)) {
        o.of("select", select);
      }

      o.of("url", cursor.vt("server"));
      o.of("foldername", table.ToLower());

      // rows@next is the 'total|offset|includesLast' marker q writes on each row; for
      // '25|20|False' with limit 30, limit drops to 25 and rowIndex becomes 20.
      if (!PgY.rj(cursor.vt("rows@next"))) {
        string[] next = PgY.K(cursor.vt("rows@next"), false, '|');
        total = PgY.C(next[0], -1);

        if (total > 0 && total < limit) {
          limit = total;
        }

        rowIndex = PgY.C(next[1], -1);
        lastPage = PgY.O(next[2], operation.Equals(GetItemOperation));
        o.of("nextpage", "" + rowIndex);
      }

      // The page is trimmed to end at the limit or the total: pagesize 100, rowIndex 20 and limit
      // 50 give 30; with no limit and total 25 it gives 5.
      if (!PgY.rj(connection.IU("pagesize"))) {
        pageSize = PgY.rU(connection.IU("pagesize"));

        if (limit > 0 && pageSize + rowIndex > limit) {
          pageSize = limit - rowIndex;
        } else if (total > 0 && rowIndex + pageSize > total) {
          pageSize = total - rowIndex;
        }

        o.of("pagesize", "" + pageSize);
      }

      // Nothing is requested once the last page is reached, the limit is met, or a page size
      // set on the connection comes out as zero.
      if (lastPage || (limit > 0 && rowIndex >= limit) || (!PgY.rj(connection.IU("pagesize")) && pageSize == 0)) {
        return;
      }

      U.Clear();

      if (operation.Equals(GetItemOperation)) {
        o.of("ItemId", itemId);
        cursor.fI(new PXr(), o, this);
      } else if (operation.Equals(FindItemOperation)) {
        cursor.fI(new Pjb(), o, this);
      } else if (operation.Equals(FindFolderOperation)) {
        cursor.fI(new Pjn(), o, this);
      } else {
        throw new PVQ("ExchangeException", "The operation [" + operation + "] has not been mapped.");
      }

      // Writes out whatever oz added to U while cursor.fI ran.
      q();
    }

    /// <summary>
    /// Applies when the lowercase table name occurs inside 'calendar', which a part such as 'cal'
    /// also satisfies. Each flag column found in select by substring gets its paired item-type
    /// column appended, unless that column is already there.
    /// </summary>
    string AddRequiredColumns(string select, string table) {
      if (calendarTable.IndexOf(table.ToLower()) < 0) {
        return select;
      }

      string columns = select;
      for (int i = 0; i < recurringFlagColumns.Length; i++) {
        if (columns.IndexOf(recurringFlagColumns[i]) > -1 && columns.IndexOf(itemTypeColumns[i]) < 0) {
          columns += "," + itemTypeColumns[i];
        }
      }

      return columns;
    }

    string ResolveRecurringFlag(string name, int index, PVw record, string value) {
      string result = value;
      string itemType = record.g(itemTypeColumns[index]);

      // The flag is set only for a recurring master item; all other types keep the row's value.
      if (PHI.j(itemType, recurringMasterTypes[index])) {
        result = recurringFlagValues[index];
      }

      return result;
    }

    /* ABOUT: Write all the records we buffered up to the resultset. */
    public void q() {
      bool limitReached = false;
      string offset = "";
      string totalItems = "";
      string includesLast = "";

      // Stops at the end of U or once rowIndex reaches a positive limit; with limit 10, records
      // after the tenth written row stay unwritten.
      for (int i = 0; i < U.A() && !limitReached; i++) {
        PVw record = (PVw) U.yk(i);

        // A record carrying TotalItemsInView is a paging summary, not a row: nothing is written
        // for it, and its values go into the markers of later rows, so rows before it carry the
        // marker '||'.
        if (!PgY.rj(record.g("TotalItemsInView"))) {
          offset = record.g("IndexedPagingOffset");
          totalItems = record.g("TotalItemsInView");
          includesLast = record.g("IncludesLastItemInRange");
        } else {
          PMK keys = record.x("ews:*");

          for (int n = 0; n < keys.A(); n++) {
            string key = (string) keys.yo(n);
            key = PHI.T(key, 4);

            if (columnNames.ContainsKey(key.ToLower())) {
              string name = (string) columnNames.T(key.ToLower());
              string value = "";

              if (record.d(key) > 1) {
                PMK values = record.x(key);
                foreach (object item in values) {
                  cursor.JJ(PgY.rn(name + "#"), item.ToString());
                }
              } else {
                int index = V(recurringFlagColumns, name);
                if (index > -1) {
                  value = ResolveRecurringFlag(name, index, record, record.g(key));
                } else {
                  value = record.g(key);
                }

                cursor.JJ(PgY.rn(name), value);
              }
            }
          }

          if (!limitReached) {
            cursor.JJ("rows@next", totalItems + "|" + offset + "|" + includesLast);
          }

          cursor.vJ();
          rowIndex++;
          limitReached = limit > 0 ? rowIndex == limit : false;
        }
      }
    }

    /* ABOUT: Returns the rsbinfo for this resource (as a string). */
    public string JP() {
      PHQ info = new PHQ();
      info.yf("<rsb:info                     desc='Searches for an entity in Exchange given an entity name.'>");
      info.yf("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.yf("<output name='id'             desc='Id of the returned entity.' />");
      info.yf("<output name='*'              desc='Entities may be returned with many values.' />");
      info.yf("</rsb:info>");

      return info.ToString();
    }

    /* ABOUT: Write all of the parameters we processed to our outbound results. */
    public void oz(PUQ result) {
      PVw record = ((PUg) result).C();

      if (result.IU("TableName").Equals("folders") && record.x("ews:*").A() <= 0) {
        return;
      }

      PMK recurrence = record.x("recurrence_*recurrence");

      // With exactly two recurrence_* keys, one names a type and the other a duration, in either
      // order. Each suffix is searched in the lowercased lists, so only lowercase suffixes match.
      // The two ews:Recurrence values are taken from the original lists at the positions found,
      // spanning the suffix length.
      if (recurrence.A() == 2) {
        string first = recurrence.yk(0).ToString().Replace("recurrence_", "");
        string second = recurrence.yk(1).ToString().Replace("recurrence_", "");

        if (recurrenceTypes.ToLower().IndexOf(first) > -1 && recurrenceDurations.ToLower().IndexOf(second) > -1) {
          int typeIndex = recurrenceTypes.ToLower().IndexOf(first);
          int durationIndex = recurrenceDurations.ToLower().IndexOf(second);
          record.JU("ews:Recurrence_Type", PHI.g(recurrenceTypes, typeIndex, typeIndex + first.Length));
          record.JU("ews:Recurrence_Duration", PHI.g(recurrenceDurations, durationIndex, durationIndex + second.Length));
        } else if (recurrenceTypes.ToLower().IndexOf(second) > -1 && recurrenceDurations.ToLower().IndexOf(first) > -1) {
          int typeIndex = recurrenceTypes.ToLower().IndexOf(second);
          int durationIndex = recurrenceDurations.ToLower().IndexOf(first);
          record.JU("ews:Recurrence_Type", PHI.g(recurrenceTypes, typeIndex, typeIndex + second.Length));
          record.JU("ews:Recurrence_Duration", PHI.g(recurrenceDurations, durationIndex, durationIndex + first.Length));
        }
      }

      // Copied under an ews: key because q writes only ews:* keys.
      string parentFolderName = record.g("parentfoldername");

      if (!PgY.rj(parentFolderName)) {
        record.JU("ews:ParentFolderName", parentFolderName);
      }

      U.Add(record);
    }

    /// <summary>
    /// Persists between oP calls on the same instance; it is the running row count that paging and
    /// the limit check both use.
    /// </summary>
    int rowIndex = 0;
    PMC columnNames = new PMC();

    int limit = 0;
    static string calendarTable = "calendar";
    /// <summary>
    /// These four arrays are index-aligned: entry i of the flag columns pairs with entry i of the
    /// flag values, item-type columns and master types.
    /// </summary>
    static string[] recurringFlagColumns = { "IsRecurring" }, recurringFlagValues = { "true" };
    static string[] itemTypeColumns = { "CalendarItemType" }, recurringMasterTypes = { "RecurringMaster" };
    static string recurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,"+
      "RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,"+
      "WeeklyRecurrence,DailyRecurrence,"+
      "DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
    static string recurrenceDurations = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
    static string GetItemOperation = "ewsGetItem", FindItemOperation = "ewsFindItem", FindFolderOperation = "ewsFindFolder";
  }
}
