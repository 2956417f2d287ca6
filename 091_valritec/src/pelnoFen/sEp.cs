/*
 * Executes an update request, taking the single-record path when sKn.cV returns true for the
 * _query item's UPDATESELECT and the batch path otherwise. The single path resolves the internal
 * table name, finds the key column and builds indexed property triples on q from the inputs and
 * the NullUpdates list. It then sends either a state change through sEF or an ordinary update
 * through fP. The batch path passes an ids list to D and reports result i against position i of
 * that list. Both paths read answers from the results list that vW fills.
 */
using System;

namespace pelnoFen
{
  internal class sEp : scq, iU, Lc
  {
    // Methods

    public string rg()
    {
      sri info = new sri();
      info.As("<rsb:info       desc='Executes the merge method.'>");
      info.As("<input name='*' desc='Inputs may vary for various operations.' />");
      info.As("</rsb:info>");
      string text = info.ToString();
      return text;
    }

    public void vd(sUx context)
    {
      T(context);
      scx operations = scx.V(this.L);
      this.S(operations);
      // The language service and _query item are kept in fields for the chosen path.
      languageService = (spr) context.fA("language.service");
      queryItem = languageService.nB("_query");
      string updateSelect = queryItem.GetAttr("UPDATESELECT");
      if (sKn.cV(updateSelect))
      {
        UpdateSingle(context, operations);
      }
      else
      {
        UpdateBatch(updateSelect, context, operations);
      }
    }

    private void UpdateBatch(string updateSelect, sUx context, scx operations)
    {
      // Batch updates need cqj to be true; listmember and campaignitem are refused before the
      // source table is parsed.
      if (!this.cqj)
      {
        throw swc.S("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.", new object[0]);
      }
      string tableName = context.fv("Table").ToLower();
      if (sKn.dW("listmember", tableName) || sKn.dW("campaignitem", tableName))
      {
        string errorName = "ExecuteMergeException";
        string errorMessage = "The table '{0}' does not support BULK operations.";
        object[] errorArgs = new object[1];
        errorArgs[0] = tableName;
        throw swc.S(errorName, errorMessage, errorArgs);
      }
      string tempTable = "";
      // As in the insert path, the source table is what srh.y returns for the text after the first
      // " FROM "; if none is found, the next check throws.
      if (updateSelect.IndexOf(" FROM ") > 0)
      {
        tempTable = srh.y(updateSelect, updateSelect.IndexOf(" FROM ") + 6);
      }
      if (sKn.cV(tempTable))
      {
        throw swc.S("ExecuteMergeException", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
      }
      sdn[] rows = w(context, tempTable);
      int batchSize = y();
      sYL ids = new sYL();
      int rowCount = rows.Length;
      // Ceiling division again: 101 rows at size 50 give 2 full batches plus 1 for the single
      // leftover row.
      int batchCount = (0 == (rowCount % batchSize)) ? (rowCount / batchSize) : (rowCount / batchSize) + 1;
      for (int batch = 0; batch < batchCount; batch++)
      {
        D(rows, true, batch * batchSize, ((batch + 1) * batchSize) - 1, tableName, ids);
        I();
        ((sUG) context).lA(operations.fB(), this.q, this);
      }
      nq[] outputs = Q(context);
      for (int i = 0; i < results.D(); i++)
      {
        stv result = (stv) results.X(i);
        // Result i is reported with the id at position i of ids, so results must arrive in the
        // order the ids were added.
        string id = ids.X(i).ToString();
        bool success = sKn.dt(result.a("success"), false);
        string statusCode = sKn.dr(result.a("errors_statuscode"), "");
        string message = sKn.dr(result.a("errors_message"), "");
        f(context, id, success, statusCode, message, outputs);
      }
      // Rows beyond the received results get failure rows with status 0 and no id.
      if (rows.Length > results.D())
      {
        for (int i = results.D(); i < rows.Length; i++)
        {
          sUx target = context;
          string id = "";
          bool success = false;
          string statusCode = "0";
          string format = "Dynamics CRM did not {0} this record due to a previous error.";
          object[] formatArgs = new object[1];
          formatArgs[0] = "UPDATE";
          string message = swc.I(format, formatArgs);
          f(target, id, success, statusCode, message, outputs);
        }
      }
      // One success row closes the output after the per-row rows, and R is called with the
      // temporary table.
      context.Yi("success", "true");
      context.nW();
      R(context, tempTable);
    }

    private void UpdateSingle(sUx context, scx operations)
    {
      // Inputs that pass the same srh.R filter as the insert path go into columnNames and
      // columnValues, parallel lists in which index j of one matches index j of the other.
      string[] attrNames = q.ListAttrs();
      sdn query = languageService.nB("_query");
      sdn connection = languageService.nB("_connection");
      string nullUpdates = query.GetAttr("NullUpdates");
      bool useDisplayNames = sKn.dt(connection.GetAttr("usedisplaynames"), false);
      // NullUpdates is lower-cased once so it can be compared with the lower-cased column names
      // below.
      nullUpdates = nullUpdates.ToLower();
      for (int i = 0; i < attrNames.Length; i++)
      {
        bool include = true;
        string value = q.GetAttr(attrNames[i]);
        if (((((srh.R(value, "table") || srh.R(value, "@x-http-method")) || srh.R(value, "querylocator")) || srh.R(value, "externalidcolumn")) || srh.R(value, "callerid")))
        {
          include = false;
        }
        if (include)
        {
          columnNames.Add(attrNames[i]);
          columnValues.Add(value);
        }
      }
      // results is cleared so only the iY table lookup is read; the first case-insensitive match
      // on tablename sets internaltablename.
      results.Clear();
      q.SetAttr("tablename", context.fv("Table"));
      q.SetAttr("entityset", context.fv("Table"));
      ((sUG) context).lA(new iY(), q, this);
      for (int i = 0; i < results.D(); i++)
      {
        stv table = (stv) results.X(i);
        if (table.a("tablename").ToLower().Equals(context.fv("Table").ToLower()))
        {
          q.SetAttr("internaltablename", V(table.a("internaltablename")));
          q.SetAttr("query:table", V(table.a("internaltablename")));
          break;
        }
      }
      // With no match, V of the request's own table value fills internaltablename and query:table
      // instead.
      if (sKn.cV(q.GetAttr("internaltablename")))
      {
        q.SetAttr("internaltablename", V(context.fv("table")));
        q.SetAttr("query:table", V(context.fv("table")));
      }
      // listmember and campaignitem are refused for single updates.
      if (context.fv("table").ToLower().Equals("listmember"))
      {
        throw swc.S("ExecuteMergeException", "The ListMember table does not support the update operation", new object[0]);
      }
      if (context.fv("table").ToLower().Equals("campaignitem"))
      {
        throw swc.S("ExecuteMergeException", "The CampaignItem table does not support the update operation.", new object[0]);
      }
      // primarykey starts empty and is filled only if a key column is found.
      q.SetAttr("primarykey", "");
      results.Clear();
      ((sUG) context).lA(new id(), q, this);
      int propertyCount = 0;
      for (int i = 0; i < results.D(); i++)
      {
        stv column = (stv) results.X(i);
        // The key column is not sent as a property: its original name becomes primarykey, and the
        // input under its column name becomes id and must be present.
        if (column.a("IsKey").ToLower().Equals("true"))
        {
          q.SetAttr("primarykey", column.a("originalname"));
          if (sKn.cV(q.GetAttr(column.a("columnname"))))
          {
            throw swc.S("ExecuteMergeException", "The {0} column must be specified to update an entity in Dynamics CRM.", new object[] { column.a("columnname") });
          }
          q.SetAttr("id", q.GetAttr(column.a("columnname")));
        }
        else
        {
          string columnName = useDisplayNames ? sKn.ct(column.a("columnname")).ToLower() : column.a("columnname").ToLower();
          bool found = false;
          // Every entry in columnNames equal to the column name adds a property, because the loop
          // does not stop at the first match.
          for (int j = 0; j < columnNames.D(); j++)
          {
            string name = columnNames.X(j).ToString().ToLower();
            if (name.Equals(columnName))
            {
              q.SetAttr("propertytype", column.a("DataSourceDataType"), propertyCount);
              q.SetAttr("propertyname", column.a("OriginalName"), propertyCount);
              // The read-only check runs after propertytype and propertyname have been set for
              // this index, and the throw ends the call.
              if (column.a("isreadonly").ToLower().Equals("true"))
              {
                string errorName = "ExecuteMergeException";
                string errorMessage = "Could not update the read-only column {0}.";
                object[] errorArgs = new object[1];
                errorArgs[0] = columnName;
                throw swc.S(errorName, errorMessage, errorArgs);
              }
              string internalName = column.a("internalcolumnname").ToLower();
              bool useNameForPickList = sKn.dt(connection.GetAttr("UseNameForPickListValue"), true);
              // Picklist conversion through scq.D applies only when the column has Values, is
              // neither statuscode nor statecode, and UseNameForPickListValue is not turned off;
              // state columns keep the raw input.
              if (((((internalName.Equals("statuscode") || internalName.Equals("statecode")) || sKn.cV(column.a("values"))) ? false : useNameForPickList)))
              {
                q.SetAttr("propertyvalue", scq.D(column.a("OriginalName"), column.a("DataSourceDataType"), columnValues.X(j).ToString(), column.a("Values"), null), propertyCount);
              }
              else
              {
                q.SetAttr("propertyvalue", columnValues.X(j).ToString(), propertyCount);
              }
              propertyCount++;
              found = true;
            }
          }
          // Each comma-separated name in the NullUpdates text is matched whole.
          if (!found && System.Array.Exists(nullUpdates.Split(','), n => n.Trim().Equals(columnName)))
          {
            // Example: NullUpdates 'Name, City' lower-cases to 'name, city' and splits into 'name'
            // and ' city'; after trimming, a city column with no input gets an empty propertyvalue
            // and a null:city flag.
            q.SetAttr("propertytype", column.a("DataSourceDataType"), propertyCount);
            q.SetAttr("propertyname", column.a("OriginalName"), propertyCount);
            q.SetAttr("propertyvalue", "", propertyCount);
            q.SetAttr("null:" + columnName, "true");
            propertyCount++;
          }
        }
      }
      bool hasStateFields = false;
      bool hasOtherFields = false;
      // Each built property is scanned: statecode and statuscode values are copied to StateCode
      // and StatusCode, and any other name marks an ordinary field.
      for (int i = 0; i < q.GetAttrCount("propertyname"); i++)
      {
        string propertyName = q.GetAttr("propertyname", i).ToLower();
        if (propertyName.Equals("statecode"))
        {
          q.SetAttr("StateCode", q.GetAttr("propertyvalue", i));
          hasStateFields = true;
        }
        else if (propertyName.Equals("statuscode"))
        {
          q.SetAttr("StatusCode", q.GetAttr("propertyvalue", i));
          hasStateFields = true;
        }
        else
        {
          hasOtherFields = true;
        }
      }
      if (!sKn.cV(q.GetAttr("internaltablename")))
      {
        q.SetAttr("table", q.GetAttr("internaltablename"));
      }
      // Mixing is refused: statecode with name throws, while statecode and statuscode alone take
      // the sEF path.
      if (hasStateFields && hasOtherFields)
      {
        throw swc.S("ExecuteMergeException", "You cannot include any other fields when updating StateCode and StatusCode.", new object[0]);
      }
      results.Clear();
      // With no state fields, which includes having no properties at all, the fP operation is
      // used.
      if (hasStateFields)
      {
        ((sUG) context).lA(new sEF(), q, this);
        for (int i = 0; i < results.D(); i++)
        {
          stv result = (stv) results.X(i);
          // Each result is copied into a new output row taken from nU, and nW follows each copy.
          sdw item = (sdw) context.nU();
          stv output = item.S();
          output.y(result.M());
          context.nW();
        }
      }
      else
      {
        ((sUG) context).lA(operations.fP(), q, this);
        for (int i = 0; i < results.D(); i++)
        {
          stv result = (stv) results.X(i);
          sdw item = (sdw) context.nU();
          stv output = item.S();
          output.y(result.M());
          // Only the ordinary update path adds the Id from q to each output row.
          output.Yt("Id", q.GetAttr("Id"));
          context.nW();
        }
      }
    }

    public void vW(sdn item)
    {
      // Appends each item's S() value to results, which the loops after each lA call read.
      stv result = ((sdw) item).S();
      results.Add(result);
    }


    public sEp()
    {
    }
    // Fields

    internal spr languageService;

    internal sdn queryItem;

    internal sYL results = new sYL();

    /// <summary>
    /// columnNames and columnValues are filled together in UpdateSingle and read by the same index
    /// j.
    /// </summary>
    internal sYL columnNames = new sYL();

    internal sYL columnValues = new sYL();
  }
}
