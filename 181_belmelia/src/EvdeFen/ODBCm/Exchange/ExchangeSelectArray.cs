/*
 * Serves SELECT queries against Exchange. Prepare picks ewsGetItem, ewsFindItem or an explicitly
 * named operation, then builds requestNode from the table schema filtered by the select list, plus
 * filter, sort, limit and paging state from "rows@next". It then runs the matching command with
 * itself as handler. Load normalizes recurrence values and collects each row into responseNode,
 * after which Iterate writes one output row per data item. executedQueryMap, filled in Prepare and
 * read in Iterate, decides which returned fields reach the output. _count and _limit carry the
 * limit across pages.
 */
using System;
using System.Data.Common;


using EvdeFen.ODBCm;

namespace EvdeFen.ODBCm.Exchange
{
  class ExchangeSelectArray : DataProcessor, IOperation, ICommand
  {
    private static string calendarTable = "calendar";
    /// <summary>
    /// These four arrays line up by index. A select naming IsRecurring also needs CalendarItemType,
    /// and IsRecurring is output as "true" when that column equals RecurringMaster.
    /// </summary>
    private static string[] requiredSelectRestrictions = new string[] { "IsRecurring" };
    private static string[] requiredSelectResults = new string[] { "true" };
    private static string[] requiredSelectColumns = new string[] { "CalendarItemType" };
    private static string[] requiredSelectValues = new string[] { "RecurringMaster" };
    private static string recurrenceType = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence,DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
    private static string recurrenceDur = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
    private static string ewsGetItem = "ewsGetItem";
    private static string ewsFindItem = "ewsFindItem";
    private static string ewsFindFolder = "ewsFindFolder";

    /// <summary>
    /// _count starts from the paging offset in "rows@next" and grows by one per written row. _limit
    /// is -1 when no limit is given.
    /// </summary>
    private int _count = 0;
    private int _limit = 0;

    GuidMap executedQueryMap = new GuidMap();

    AttrNode _connection = null;
    IRSBusContext m_rsbContext = null;

    public void Prepare(IRSBusContext context)
    {
      m_rsbContext = context;

      Init(context);

      LanguageService o = (LanguageService)m_rsbContext.GetClassicObject("language.service");
      _connection = o.GetNext("_connection");
      AttrNode query = o.GetNext("_query");
      
      string tableName = query.GetAttr("table");

      string filter = query.GetAttr("EXCHANGE_Filter");
      string order = query.GetAttr("EXCHANGE_Order");
      // For calendar tables the select list gains any column needed to derive a requested
      // restriction column, as AppendRequiredFields shows.
      string select = AppendRequiredFields(query.GetAttr("SelectColumns"), query.GetAttr("Table"));
      string itemId = "";
      string folderId = "";
      string parentFolderId = "";
      
      // -1 is the fallback, and every later check treats _limit <= 0 as "no limit".
      _limit = Validate.Int(query.GetAttr("limit"), -1);

      string operationName = "";
      if (!Validate.IsBlank(m_rsbContext.GetAttributeString("operationname")))
        operationName = m_rsbContext.GetAttributeString("operationName");
      else
      {
        // ewsGetItem is chosen in three cases: the filter names item:ItemId with no <And> or <Or>,
        // the query asks for one row on the first page, or ItemId lists several ids separated by
        // commas. For example, limit 1 with _count 0 gives ewsGetItem, and ItemId "a,b" does too.
        if ((filter.IndexOf("item:ItemId") > -1 && filter.IndexOf("<And>") < 0 && filter.IndexOf("<Or>") < 0)
            || (_count == 0 && _limit == 1) || (!Validate.IsBlank(m_rsbContext.GetAttributeString("ItemId")) && m_rsbContext.GetAttributeString("ItemId").IndexOf(",") > -1 ))
          operationName = ewsGetItem;
        else
          operationName = ewsFindItem;
      }
      
      // Only ewsFindFolder keeps a parent folder name. Every other operation sends it as empty.
      if(!operationName.Equals(ewsFindFolder))
        requestNode.SetAttr("parentfoldername", "");

      parentFolderId = query.GetAttr("EXCHANGE_ParentFolderId");
      requestNode.SetAttr("parentfolderid", parentFolderId);
        
      int totalItemsInView = 0;
      int pageSize = -1;
      bool lastItemInRangeIncludded = false;

      AttrNode originFields = m_rsbContext.NewQuery();
      originFields.SetAttr("query:table", tableName);
      originFields.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));
      AttrNode[] columns = m_rsbContext.Schema(new SchemaOptions(), originFields);

      //when we have the getitem operation we need the item id in filter to build the request ourselves
      if (operationName.Equals(ewsGetItem))
      {
        // An explicit ItemId attribute takes precedence over an id taken from the filter.
        itemId = Validate.IsBlank(m_rsbContext.GetAttributeString("ItemId")) ? GetItem(tableName, filter) : m_rsbContext.GetAttributeString("ItemId");
      }

      foreach (AttrNode column in columns)
      {
        string columnName = column.GetAttr("columnname");
        string otherXPath = Validate.Str(column.GetAttr("other:xPath"), "");
        string otherFieldURI = Validate.Str(column.GetAttr("other:fielduri"), "");
        string otherFieldIndex = Validate.Str(column.GetAttr("other:fieldindex"), "");
        string otherOperation = Validate.Str(column.GetAttr("other:operation"), "");
        string otherFieldFolders = Validate.Str(column.GetAttr("other:fieldfolders"), "");

        // A column without its own XPath defaults to the table's element path plus "/" and the
        // column name.
        otherXPath = Validate.IsBlank(otherXPath) ? ElementXPath(tableName) + "/" + columnName : otherXPath;

        //dinamically remove colum and folder requests if the column isn't being returned in the query                
        if (!select.Equals("*") && !(IndexOf(Validate.Split(select.ToLower(),true,','), columnName.ToLower()) > -1))
          continue;

        bool skipColumn;
        // ewsGetItem requests every selected column. ewsFindItem requests only columns whose
        // other:operation is ewsFindItem. ewsFindFolder drops columns whose fieldfolders list does
        // not contain folderId.
        if (operationName.Equals(ewsGetItem) || (operationName.Equals(ewsFindItem) && otherOperation.Equals(ewsFindItem)))
          skipColumn = false;
        else
          skipColumn = !operationName.Equals(ewsFindFolder) || (!Validate.IsBlank(otherFieldFolders) && (Validate.IsBlank(folderId) || otherFieldFolders.IndexOf(folderId) < 0));

        if (skipColumn)
        {
          // With an explicit select, asking for a get-item-only column in a multi-item query
          // throws. With "*" such columns are silently left out.
          if (!select.Equals("*") && operationName.Equals(ewsFindItem) && !otherOperation.Equals(ewsFindItem))
            throw new RsbException("ExchangeException", "The column [" + columnName + "] is not valid for querying multiple items.");
          continue;
        }
        
        // Keys are lowercased column names mapped to the schema's spelling, and the first spelling
        // seen is kept. Iterate uses this map to rename returned fields and drop unrequested ones.
        if (!executedQueryMap.ContainsKey(columnName.ToLower()))
          executedQueryMap.Put(columnName.ToLower(), columnName);
          
        // The {rec_type} placeholder expands into one field entry per recurrence type in the list,
        // all under the same column name, so whichever pattern the item uses can be returned.
        // {rec_dur} below does the same for the three duration kinds.
        if (otherXPath.IndexOf("{rec_type}") > -1)
        {
          string[] recTypes = Validate.Split(recurrenceType, ",");
          foreach(string r in recTypes)
          {
            requestNode.SetAttr("fieldname#", columnName);
            requestNode.SetAttr("fieldotherxpath#", otherXPath.Replace("{rec_type}", r));
            requestNode.SetAttr("fielduri#", otherFieldURI);
            requestNode.SetAttr("fieldindex#", otherFieldIndex);
          }
        }
        else if (otherXPath.IndexOf("{rec_dur}") > -1)
        {
          string[] recDurs = Validate.Split(recurrenceDur, ",");
          foreach(string r in recDurs)
          {
            requestNode.SetAttr("fieldname#", columnName);
            requestNode.SetAttr("fieldotherxpath#", otherXPath.Replace("{rec_dur}", r));
            requestNode.SetAttr("fielduri#", otherFieldURI);
            requestNode.SetAttr("fieldindex#", otherFieldIndex);
          }
        }
        else
        {
          requestNode.SetAttr("fieldname#", columnName);
          requestNode.SetAttr("fieldotherxpath#", otherXPath);
          requestNode.SetAttr("fielduri#", otherFieldURI);
          requestNode.SetAttr("fieldindex#", otherFieldIndex);
        }        
      }

      if (!Validate.IsBlank(filter))
        requestNode.SetAttr("filter", filter);
      
      if (!Validate.IsBlank(order))
        requestNode.SetAttr("sortorder", order);

      if (_limit > 0)
        requestNode.SetAttr("limit", "" + _limit);

      if (!Validate.IsBlank(select))
        requestNode.SetAttr("select", select);

      requestNode.SetAttr("url", m_rsbContext.GetAttributeString("server"));
      requestNode.SetAttr("foldername", tableName.ToLower());

      if (!Validate.IsBlank(m_rsbContext.GetAttributeString("rows@next")))
      {
        // "rows@next" has the form total|offset|includesLast, as written back by Iterate. A total
        // of 40 with limit 100 lowers _limit to 40, and the offset becomes _count and the
        // "nextpage" value.
        string[] indItemsPerPageCompIncLastInRangeComp = Validate.Split(m_rsbContext.GetAttributeString("rows@next"), false, '|');
        totalItemsInView = Validate.Int(indItemsPerPageCompIncLastInRangeComp[0], -1);
        
        if (totalItemsInView > 0 && totalItemsInView < _limit)
          _limit = totalItemsInView;

        _count = Validate.Int(indItemsPerPageCompIncLastInRangeComp[1], -1);
        // When the third part cannot be read as a boolean, the fallback is true for ewsGetItem, so
        // a get-item query never fetches a further page.
        lastItemInRangeIncludded = Validate.Bool(indItemsPerPageCompIncLastInRangeComp[2], operationName.Equals(ewsGetItem));

        requestNode.SetAttr("nextpage", ""+_count);
      }
      
      if (!Validate.IsBlank(_connection.GetAttr("pagesize")))
      {
        pageSize = Validate.Int(_connection.GetAttr("pagesize"));
        
        // The page is trimmed so it does not pass the limit or the total. With limit 50, _count 40
        // and pagesize 25 it becomes 10. With no limit, total 100, _count 90 and pagesize 25 it
        // also becomes 10.
        if (_limit > 0 && (pageSize + _count > _limit))
          pageSize = _limit - _count;
        else if (totalItemsInView > 0 && (_count + pageSize > totalItemsInView))
          pageSize = totalItemsInView - _count;

        requestNode.SetAttr("pagesize", ""+pageSize);
      }

      // No request is sent once the last page was included, once _count has reached _limit, or
      // when trimming left pageSize at 0. pageSize stays -1 when the connection sets none, which
      // still passes.
      if (!lastItemInRangeIncludded && (_limit <= 0 || _count < _limit) && pageSize != 0)
      {
        responseNode.Clear();
        if (operationName.Equals(ewsGetItem))
        {
          requestNode.SetAttr("ItemId", itemId);
          m_rsbContext.ExecuteCore(new ExchangeGetItemFieldCommand(), requestNode, this);
        }
        else if (operationName.Equals(ewsFindItem)) {
          m_rsbContext.ExecuteCore(new ExchangeFindItemFieldCommand(), requestNode, this);
        }
        else if (operationName.Equals(ewsFindFolder))
        {
          m_rsbContext.ExecuteCore(new ExchangeFindFolderFieldCommand(), requestNode, this);
        }
        else
          throw new RsbException("ExchangeException","The operation ["+operationName+"] has not been mapped.");
        
        //pass all the fields to our custom handler
        Iterate();
      }
    }

    /// <summary>
    /// The check asks whether the lowercased table name occurs inside "calendar". For such tables,
    /// "Subject,IsRecurring" becomes "Subject,IsRecurring,CalendarItemType", while "*" contains no
    /// restriction name and is returned unchanged. The substring test is case-sensitive.
    /// </summary>
    private string AppendRequiredFields(string fields, string table)
    {
      string curTableLower = table.ToLower();
      if (calendarTable.IndexOf(curTableLower) < 0)
        return fields;
      else
      {
        string req = fields;
        for (int i = 0; i < requiredSelectRestrictions.Length; i++)
        {
          if (req.IndexOf(requiredSelectRestrictions[i]) > -1 && req.IndexOf(requiredSelectColumns[i]) < 0)
            req = req + "," + requiredSelectColumns[i];
        }
        return req;
      }        
    }

    /// <summary>
    /// Returns "true" when the row's CalendarItemType equals RecurringMaster ignoring case,
    /// otherwise an empty string. For example, "recurringmaster" gives "true" and "Single" gives
    /// "".
    /// </summary>
    private string GetOtherXPathCondition(string otherXPath, int i, ResultItem iterator)
    {
      string retO = "";

      string val = iterator.Val(requiredSelectColumns[i]);
      
      if (GuidUtils.EqualsIgnoreCase(val, requiredSelectValues[i]))
      {
        retO = requiredSelectResults[i];
      }

      return retO;
    }

    public void Iterate()
    {
      LanguageService o = (LanguageService)m_rsbContext.GetClassicObject("language.service");
      AttrNode _conn = o.GetNext("_connection");
     
      bool singleStop = false;
      string returnedStart = "";
      string returnedTotal = "";
      string returnedIncludesLastItemInRange = "";

      int i = 0;
      // The loop stops early once singleStop is set after the limit is reached.
      while (i < responseNode.Count() && !singleStop)
      {
        
        ResultItem iterator = (ResultItem)responseNode.Get(i);
        
        // A row carrying TotalItemsInView holds paging data, not an item. Its offset, total and
        // last-item flag are kept for "rows@next" and no output is written for it, so only data
        // rows after it carry these values.
        if (!Validate.IsBlank(iterator.Val("TotalItemsInView")))
        {
          returnedStart = iterator.Val("IndexedPagingOffset");
          returnedTotal = iterator.Val("TotalItemsInView");
          returnedIncludesLastItemInRange = iterator.Val("IncludesLastItemInRange");

          i++;
          continue;
        }

        GuidList gl = iterator.ContextChildren("ews:*");
        for (int j = 0; j < gl.Count(); j++)
        {

          string listItemName = (string)gl.ElementAt(j);

          listItemName = GuidUtils.RemovePrefix(listItemName, 4);

          // Returned fields that were not requested in Prepare are skipped.
          if (!executedQueryMap.ContainsKey(listItemName.ToLower()))
            continue;
          //map result columns to our outs
          string orob = (string)executedQueryMap.Get(listItemName.ToLower());
          string colVal = "";
          // A field with several values is written once per value under the column name plus "#",
          // instead of as a single value.
          if (iterator.ContextCount(listItemName) > 1)
          {
            GuidList fieldList = iterator.ContextChildren(listItemName);
            foreach (object val in fieldList)
            {
              m_rsbContext.WriteOutput(Validate.NoNull(orob + "#"), val.ToString());
            }
            continue;
          }
          else {
            // Restriction columns such as IsRecurring are computed from CalendarItemType rather
            // than read directly.
            int index = IndexOf(requiredSelectRestrictions, orob);
            if (index > -1)
            {
              colVal = GetOtherXPathCondition(orob, index, iterator);
            }
            else
            {
              colVal = iterator.Val(listItemName);
            }
            m_rsbContext.WriteOutput(Validate.NoNull(orob), colVal);
          }
        }

        if (!singleStop)
          m_rsbContext.WriteOutput("rows@next", returnedTotal + "|" + returnedStart + "|" + returnedIncludesLastItemInRange);

        m_rsbContext.FinalizeOutput();

        _count++;
        // Because _count continued from the page offset, a limit of 10 with offset 8 writes 2 rows
        // and then stops.
        singleStop = _limit > 0 ? _count == _limit : false;

        i++;
      }
    }

    public string Documentation()
    {
      GuidData sb = new GuidData();
      sb.Line("<rsb:info                     desc='Searches for an entity in Exchange given an entity name.'>");
      sb.Line("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Line("<output name='id'             desc='Id of the returned entity.' />");
      sb.Line("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.Line("</rsb:info>");
      return sb.ToString();
    }

    public void Load(AttrNode node)
    {
      ResultItem row = ((ResponseAttrNode)node).Item();
      // Rows from the folders table that have no ews: children are dropped.
      if (node.GetAttr("TableName").Equals("folders") && !(row.ContextChildren("ews:*").Count() > 0))
        return;

      GuidList recurrence = row.ContextChildren("recurrence_*recurrence");
      // With exactly two recurrence children, the code works out which names a type and which a
      // duration by substring lookup in the lowercased lists, trying both orders. For example,
      // "recurrence_weeklyrecurrence" gives "weeklyrecurrence", and the same span of the original
      // list yields "WeeklyRecurrence". The first match in each list wins.
      if (recurrence.Count() == 2)
      {
        string first = recurrence.Get(0).ToString().Replace("recurrence_", "");
        string second = recurrence.Get(1).ToString().Replace("recurrence_", "");
        if (recurrenceType.ToLower().IndexOf(first) > -1 && recurrenceDur.ToLower().IndexOf(second) > -1)
        {
          int typeIndex = recurrenceType.ToLower().IndexOf(first);
          int durIndex = recurrenceDur.ToLower().IndexOf(second);
          row.SetVal("ews:Recurrence_Type", GuidUtils.Substring(recurrenceType, typeIndex, typeIndex + first.Length));
          row.SetVal("ews:Recurrence_Duration", GuidUtils.Substring(recurrenceDur, durIndex, durIndex + second.Length));
        }
        else if (recurrenceType.ToLower().IndexOf(second) > -1 && recurrenceDur.ToLower().IndexOf(first) > -1)
        {
          int typeIndex = recurrenceType.ToLower().IndexOf(second);
          int durIndex = recurrenceDur.ToLower().IndexOf(first);
          row.SetVal("ews:Recurrence_Type", GuidUtils.Substring(recurrenceType, typeIndex, typeIndex + second.Length));
          row.SetVal("ews:Recurrence_Duration", GuidUtils.Substring(recurrenceDur, durIndex, durIndex + first.Length));
        }
      }

      string parentFolderName = row.Val("parentfoldername");
      // Copying the parent folder name under an ews: key lets Iterate, which only reads ews:
      // children, output it.
      if (!Validate.IsBlank(parentFolderName))
        row.SetVal("ews:ParentFolderName", parentFolderName);

      // Rows are only collected here, and Iterate writes them out after execution returns.
      responseNode.Add(row);
    }
  }
}
