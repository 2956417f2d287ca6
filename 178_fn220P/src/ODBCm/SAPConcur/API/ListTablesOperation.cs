/*
 * Publishes a fixed catalog of Concur tables. execute fills tableInfo with one entry per table,
 * then AddTableInfo writes each entry as a catalog row. Each row carries its description, catalog
 * and schema names, row XPath, and insert, update and delete flags. Nothing is done when no
 * definition is needed.
 */
using System.Collections.Generic;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class ListTablesOperation : ConcurOperation, ICatalogVisitor {
    /// <summary>
    /// Row XPath shared by every listed table.
    /// </summary>
    static string odata_itemNameStub = "/json/Items/";
    /// <summary>
    /// Never cleared, so entries accumulate if execute runs more than once on one instance.
    /// </summary>
    internal List<TableInfo> tableInfo = new List<TableInfo>();
    public string GetExpand() {
      string urlExpand = null;
      return urlExpand;

    }

    public void execute(ISource source) {
      // Returns before assertConfigured, so no configuration check happens when the catalog is not
      // needed.
      if (!DriverUtilities.DefinitionNeeded(source)) {
        return;
      }

      assertConfigured(source);

      string TABLE_TRIPLISTING = "Entries";
      string DESC_TRIPLISTING = "Lists all expense entries owned by the user";
      // Constructor argument order is name, insert, update, delete, XPath, description; Entries
      // therefore allows all three writes.
      tableInfo.Add(new TableInfo(TABLE_TRIPLISTING, true, true, true, odata_itemNameStub, DESC_TRIPLISTING));

      string TABLE_LISTITEMS = "ListItems";
      string DESC_LISTITEMS = "Lists all list items based on the search criteria";
      tableInfo.Add(new TableInfo(TABLE_LISTITEMS, true, false, true, odata_itemNameStub, DESC_LISTITEMS));

      string TABLE_LISTS = "Lists";
      string DESC_LISTLISTS = "Lists all lists based on the search criteria";
      tableInfo.Add(new TableInfo(TABLE_LISTS, true, false, false, odata_itemNameStub, DESC_LISTLISTS));

      string TABLE_ATTENDEETYPES = "AttendeeTypes";
      string DESC_ATTENDEETYPES = "Lists all active attendee types for the company";
      tableInfo.Add(new TableInfo(TABLE_ATTENDEETYPES, true, true, false, odata_itemNameStub, DESC_ATTENDEETYPES));

      string TABLE_ATTENDEES = "Attendees";
      string DESC_ATTENDEES = "Lists all attendees owned by the specified user";
      tableInfo.Add(new TableInfo(TABLE_ATTENDEES, true, true, false, odata_itemNameStub, DESC_ATTENDEES));

      string TABLE_ENTRYATTENDEEASSOCIATIONS = "EntryAttendeeAssociations";
      string DESC_ENTRYATTENDEEASSOCIATIONS = "Lists all entry-attendee associations owned by the user. These are the associations between an expense entry and an attendee";
      tableInfo.Add(new TableInfo(TABLE_ENTRYATTENDEEASSOCIATIONS, true, true, true, odata_itemNameStub, DESC_ENTRYATTENDEEASSOCIATIONS));

      string TABLE_ITEMIZATIONS = "Itemizations";
      string DESC_ITEMIZATIONS = "Lists all expense itemizations owned by the user";
      tableInfo.Add(new TableInfo(TABLE_ITEMIZATIONS, true, true, true, odata_itemNameStub, DESC_ITEMIZATIONS));

      string TABLE_RECEIPTIMAGES = "ReceiptImages";
      string DESC_RECEIPTIMAGES = "Lists of all receipt IDs owned by the user";
      // ReceiptImages allows only delete. For comparison, Lists allows only insert, ListItems
      // allows insert and delete, and AttendeeTypes, Attendees and Reports allow insert and update
      // but not delete.
      tableInfo.Add(new TableInfo(TABLE_RECEIPTIMAGES, false, false, true, odata_itemNameStub, DESC_RECEIPTIMAGES));

      string TABLE_REPORTS = "Reports";
      string DESC_REPORTS = "Lists all reports owned by the user based on the search criteria";
      tableInfo.Add(new TableInfo(TABLE_REPORTS, true, true, false, odata_itemNameStub, DESC_REPORTS));

      AddTableInfo();
    }

    /// <summary>
    /// Emits one catalog row per entry; context.output() after each set of matches closes that row.
    /// Flags are written as bool text ("True" or "False") under the other:supports* names that the
    /// insert, update and delete operations read.
    /// </summary>
    private void AddTableInfo() {
      string catalogName = connection.GetCatalog();
      string schemaName = connection.GetSchema();
      foreach (TableInfo tableinfo in tableInfo) {
        context.AddMatch("TableName", tableinfo.TableName);
        context.AddMatch("Description", tableinfo.Description);
        context.AddMatch("BaseCatalogName", catalogName);
        context.AddMatch("BaseSchemaName", schemaName);
        context.AddMatch("other:supportsInsert", "" + tableinfo.SupportsInsert);
        context.AddMatch("other:supportsUpdate", "" + tableinfo.SupportsUpdate);
        context.AddMatch("other:supportsDelete", "" + tableinfo.SupportsDelete);
        context.AddMatch("other:repeatElementXPath", tableinfo.RepeatElementXPath);
        context.AddMatch("TableType", "TABLE");
        context.output();
      }
    }

    /// <summary>
    /// Plain holder; the constructor takes the description last, although the field is declared
    /// second.
    /// </summary>
    public sealed class TableInfo {
      public string TableName;
      public string Description;
      public bool SupportsInsert;
      public bool SupportsUpdate;
      public bool SupportsDelete;
      public string RepeatElementXPath;

      public TableInfo(string tableName, bool supportsInsert, bool supportsUpdate, bool supportsDelete, string repeatElementXPath, string description) {
        TableName = tableName;
        Description = description;
        SupportsInsert = supportsInsert;
        SupportsUpdate = supportsUpdate;
        SupportsDelete = supportsDelete;
        RepeatElementXPath = repeatElementXPath;
      }
    }
  }
}
