/*
 * Removes records, or entries inside list fields, on a single table resolved from the request's
 * table input. Execute first resolves the table through CustomFieldSearch, then picks the
 * operation: DeleteListOperation by default, or UpdateListCommand when the table has a listname or
 * is a custom table searched with GetList. The delete path builds one baseRef element per target
 * row; the update path fetches the current records, drops the requested list entries in
 * RemoveListValues and rebuilds the record XML. Targets are the current session row, or the rows
 * of a temp table when the query names one, in which case the XML goes to ExecuteBatch instead of
 * a single call.
 */
using System;

namespace NetSuiteConnector
{
  internal class RecordSearchCommand : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
  {
    /// <summary>
    /// Kept from Execute so PublishResults, which takes no parameters, can write outputs to the
    /// same request.
    /// </summary>
    private RequestContext context;

    public string GetDescription()
    {
      string result = "";
      return result;
    }

    public void Execute(RequestContext request)
    {
      this.context = request;
      this.Initialize(request);
      // DeleteListOperation is the default; it is replaced below by UpdateListCommand for list
      // tables, and later by an async variant when async services are enabled.
      IConnectorCommand command = new DeleteListOperation();
      ILanguageService languageService = (ILanguageService)request.oc("language.service");
      SearchRecord query = languageService.ou("_query");
      string tableName = request.oS("table");
      this.RequestRecord.bu("tablename", tableName);
      this.RequestRecord.bu("connectionobject", ConnectionFactory.I(request));
      this.QueryResults.Clear();
      // CustomFieldSearch rows arrive through ReceiveRow; exactly one must come back, since the
      // first row is taken as the table description for the rest of Execute.
      request.un(new CustomFieldSearch(), this.RequestRecord, this);
      if (this.QueryResults.I() == 0)
      {
        throw ErrorFactory.I("Delete", "A table could not be found that matches {0}.", new object[]
        {
          request.oS("tablename")
        });
      }
      if (this.QueryResults.I() > 1)
      {
        throw ErrorFactory.I("Delete", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
        {
          request.oS("tablename")
        });
      }
      SearchRecord tableInfo = (SearchRecord)this.QueryResults.P(0);
      // The resolved name replaces the input so later XML and temp-table names use the spelling
      // returned by the lookup.
      tableName = tableInfo.nQ("tablename");
      if (ValueHelper.I(tableInfo.nQ("ishidden"), true))
      {
        throw ErrorFactory.I("Delete", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.");
      }
      bool isCustomTable = ValueHelper.I(tableInfo.nQ("iscustomtable"), false);
      string customTypeId = "";
      if (isCustomTable)
      {
        // For a custom table its internalid becomes the typeId written into each CustomRecordRef.
        customTypeId = ((SearchRecord)this.QueryResults.P(0)).nQ("internalid");
      }
      this.RequestRecord.bu("query:table", tableName);
      this.QueryResults.Clear();
      // When TempTableManager.K returns FieldType.None, only the current session row is targeted,
      // as a one-element array; any other type reads the targets from the temp table named by
      // TempSelectTable.
      TempTableManager.FieldType tempTableType = TempTableManager.K(query);
      SearchRecord[] records = new SearchRecord[1];
      SearchRecord current = this.Session.ot();
      ValueHelper.mF(this.Session.Vz(), current, false);
      if (tempTableType == TempTableManager.FieldType.None)
      {
        records[0] = current;
      }
      else
      {
        records = this.GetTempTableRecords(query.nQ("TempSelectTable"));
      }
      this.RequestRecord.bu("limit", query.nQ("limit"));
      string namespaceUri = tableInfo.nQ("namespaceuri");
      string listName = "";
      // A listname means the rows name entries inside a list field, so records are updated rather
      // than deleted; custom tables whose searchname is GetList take the same path with the fixed
      // list name customValueList.
      if (!ValueHelper.sR(tableInfo.nQ("listname")))
      {
        listName = tableInfo.nQ("listname");
        command = new UpdateListCommand();
      }
      else
      {
        if (isCustomTable && tableInfo.nQ("searchname").Equals("GetList"))
        {
          listName = "customValueList";
          command = new UpdateListCommand();
        }
      }
      ColumnList recordXml = new ColumnList();
      if (command is DeleteListOperation)
      {
        if (isCustomTable)
        {
          for (int i = 0; i < records.Length; i++)
          {
            string internalId = records[i].nQ("internalid");
            recordXml.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" typeId=\"{1}\" xsi:type=\"platformCore:CustomRecordRef\"/>", internalId, customTypeId));
          }
        }
        else
        {
          tableName = tableInfo.nQ("tablename");
          // The type attribute is built from the resolved table name, with the piece from
          // StringHelper.s(tableName, 0, 1) passed through ToLower and the piece from
          // StringHelper.L(tableName, 1) appended.
          tableName = StringHelper.s(tableName, 0, 1).ToLower() + StringHelper.L(tableName, 1);
          for (int i = 0; i < records.Length; i++)
          {
            string internalId = records[i].nQ("internalid");
            recordXml.Add(string.Format("    <platformMsgs:baseRef internalId=\"{0}\" type=\"{1}\" xsi:type=\"platformCore:RecordRef\"/>", internalId, tableName));
          }
        }
      }
      else
      {
        if (command is UpdateListCommand)
        {
          this.RequestRecord.bu("query:table", tableName);
          this.QueryResults.Clear();
          // QueryRequest returns the table's column metadata, copied into columnInfo for both
          // BuildSearchQuery and BuildRecordXml.
          request.un(new QueryRequest(), this.RequestRecord, this);
          ColumnList columnInfo = new ColumnList();
          for (int i = 0; i < this.QueryResults.I(); i++)
          {
            columnInfo.Add(this.QueryResults.P(i));
          }
          string baseTableName = tableName;
          if (!ValueHelper.sR(listName))
          {
            this.RequestRecord.bu("listnames", listName);
            // baseTableName is narrowed only when a list name is set and the table name contains
            // an underscore; otherwise the full name selects the table model.
            if (tableName.IndexOf('_') > -1)
            {
              baseTableName = StringHelper.s(tableName, 0, tableName.IndexOf('_'));
            }
          }
          ConfigNode tableModel = null;
          // Custom tables all share the customList model, whatever their own name.
          if (isCustomTable)
          {
            tableModel = this.LoadTable("customList");
          }
          else
          {
            tableModel = this.LoadTable(baseTableName);
          }
          ColumnList updatedRecords = new ColumnList();
          ColumnMap currentRecords = new ColumnMap();
          ColumnList listColumns = new ColumnList();
          ColumnList internalIds = new ColumnList();
          ColumnMap valuesToRemove = new ColumnMap();
          // Custom tables collect every valueid under the single key customList; native tables
          // group listid values by record internalid, and internalIds keeps each distinct record
          // id in first-seen order. Rows (10, listid 1), (10, listid 3), (12, listid 2) give {10:
          // [1, 3], 12: [2]} and internalIds [10, 12].
          for (int i = 0; i < records.Length; i++)
          {
            if (isCustomTable)
            {
              ColumnList valueIds;
              // The first row creates the customList entry and later rows fetch that same list,
              // which relies on the loop starting at index 0.
              if (i == 0)
              {
                valueIds = new ColumnList();
                valuesToRemove.Y("customList", valueIds);
              }
              else
              {
                valueIds = (ColumnList)valuesToRemove.e("customList");
              }
              valueIds.Add(records[i].nQ("valueid"));
            }
            else
            {
              if (!valuesToRemove.ContainsKey(records[i].nQ("internalid")))
              {
                internalIds.Add(records[i].nQ("internalid"));
                ColumnList listIds = new ColumnList();
                listIds.Add(records[i].nQ("listid"));
                valuesToRemove.Y(records[i].nQ("internalid"), listIds);
              }
              else
              {
                ColumnList listIds = (ColumnList)valuesToRemove.e(records[i].nQ("internalid"));
                listIds.Add(records[i].nQ("listid"));
              }
            }
          }
          // listColumns is passed empty to BuildSearchQuery and then read by RemoveListValues, so
          // the two calls must stay in this order.
          currentRecords = this.BuildSearchQuery(columnInfo, tableModel, tableInfo.nQ("tablename"), internalIds, listColumns, this, listName, isCustomTable);
          this.RemoveListValues(currentRecords, valuesToRemove, listColumns, isCustomTable);
          // The edited records are flattened into updatedRecords in the map's key order before
          // BuildRecordXml turns them into request XML.
          IEnumerator2 keys = currentRecords.I();
          while (keys.nl())
          {
            string key;
            key = (string)keys.nc();
            updatedRecords.Add(currentRecords.e(key));
          }
          recordXml = this.BuildRecordXml(columnInfo, tableModel, updatedRecords, namespaceUri, isCustomTable ? tableInfo.nQ("internalid") : "");
        }
      }
      bool useAsync = false;
      // useAsync stays false when ValueHelper.sR reports the useasyncservices setting.
      if (!ValueHelper.sR(this.ConnectionSettings.nQ("useasyncservices")))
      {
        useAsync = ValueHelper.I(this.ConnectionSettings.nQ("useasyncservices"), false);
      }
      // Async variants are swapped in only on the single-row path; the temp-table path always
      // passes the synchronous command to ExecuteBatch.
      if (tempTableType == TempTableManager.FieldType.None)
      {
        if (useAsync)
        {
          if (command is DeleteListOperation)
          {
            command = new AsyncDeleteListOperation();
          }
          else
          {
            if (command is UpdateListCommand)
            {
              command = new AsyncUpdateListCommand();
            }
          }
        }
        // The single-row path sends only the first XML fragment as record#, which matches the
        // one-element records array.
        this.RequestRecord.bu("record#", (string)recordXml.P(0));
        this.QueryResults.Clear();
        this.Execute(command, request, this.RequestRecord, this);
        if (useAsync)
        {
          // Async runs store their responses in a temp table named after the table and return
          // without publishing rows.
          this.CreateTempTable(tableName, true);
          return;
        }
        this.PublishResults();
        return;
      }
      else
      {
        this.ExecuteBatch(tableName, command, recordXml, this, true);
      }
    }

    /// <summary>
    /// Works in place on the fetched records, so the edits reach BuildRecordXml through the same
    /// objects in the caller's map.
    /// </summary>
    private void RemoveListValues(ColumnMap records, ColumnMap valuesToRemove, ColumnList listColumns, bool isCustomList)
    {
      IEnumerator2 keys = valuesToRemove.I();
      while (keys.nl())
      {
        string key = (string)keys.nc();
        ColumnList values = (ColumnList)valuesToRemove.e(key);
        SearchRecord record = (SearchRecord)records.e(key);
        for (int i = 0; i < values.I(); i++)
        {
          string valueId = (string)values.P(i);
          if (isCustomList)
          {
            // For custom lists each valueid acts only on its first match; the value, isInactive
            // and abbreviation entries at that position are also passed null when they exist, and
            // the scan then stops.
            int j = 0;
            while (j < record.nF("valueid"))
            {
              if (valueId.Equals(record.bd("valueid", j)))
              {
                record.ui("valueid", null, j);
                if (record.nF("value") > j)
                {
                  record.ui("value", null, j);
                }
                if (record.nF("isInactive") > j)
                {
                  record.ui("isInactive", null, j);
                }
                if (record.nF("abbreviation") > j)
                {
                  record.ui("abbreviation", null, j);
                  break;
                }
                break;
              }
              else
              {
                j++;
              }
            }
          }
          else
          {
            string[] attributes = record.np();
            // For native tables the result of ValueHelper.sK(valueId) is treated as 1-based, so a
            // result of 3 passes null at index 2 for every attribute whose lowercased name is in
            // listColumns.
            int index = ValueHelper.sK(valueId);
            for (int j = 0; j < attributes.Length; j++)
            {
              if (listColumns.Contains(attributes[j].ToLower()))
              {
                record.ui(attributes[j], null, index - 1);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Each response gives one output row: its row store is handed to the session's current row
    /// store through RowStore.B, netsuite:internalid is set first only when baseref_internalid
    /// passes the sR check, and context.oM is called once per result.
    /// </summary>
    private void PublishResults()
    {
      int index = 0;
      while (index < this.QueryResults.I())
      {
        SearchRecord result = (SearchRecord)this.QueryResults.P(index);
        RowStore source = ((IRecordMarker)result).s();
        RowStore target = ((IRecordMarker)this.Session.od()).s();
        target.B(source.e());
        if (!ValueHelper.sR(result.nQ("baseref_internalid")))
        {
          this.context.MM("netsuite:internalid", result.nQ("baseref_internalid"));
        }
        this.context.oM();
        index++;
      }
    }

    public void ReceiveRow(SearchRecord record)
    {
      this.QueryResults.Add(record);
    }
  }
}
