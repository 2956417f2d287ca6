/*
 * Executes an insert request, taking the single-record path when sKn.cV returns true for the
 * _query item's INSERTSELECT value and the batch path otherwise. Both paths first run T and S,
 * then send requests through lA calls on the context and read the answers from the results list
 * that vW fills. The single path resolves the internal table name, maps inputs onto indexed
 * propertytype/propertyname/propertyvalue attributes of q and writes one Id row per result. The
 * batch path takes rows from w for the table named after FROM, passes them to D in slices of y()
 * rows with one SendBatch per slice, and writes one status row per row.
 */
using System;

namespace pelnoFen
{
  internal class sEU : scq, iU, Lc
  {
    // Methods

    public string rg()
    {
      // Builds the description text line by line through sri.As and returns its ToString value.
      sri info = new sri();
      info.As("<rsb:info       desc='Executes the post method.'>");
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
      // The language service and its _query item are kept in fields so InsertSingle can read the
      // _connection item from the same service.
      languageService = (spr) context.fA("language.service");
      queryItem = languageService.nB("_query");
      string insertSelect = queryItem.GetAttr("INSERTSELECT");
      // When sKn.cV returns true for INSERTSELECT, one record is built from the request inputs;
      // any other text goes to InsertBatch, which looks for the source table after its FROM.
      if (sKn.cV(insertSelect))
      {
        InsertSingle(context, operations);
      }
      else
      {
        InsertBatch(insertSelect, context, operations);
      }
    }

    private void InsertBatch(string insertSelect, sUx context, scx operations)
    {
      // Batch inserts require cqj to be true; otherwise the request fails before any row is read.
      if (!cqj)
      {
        throw swc.S("ExecutePostExceptions", "Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.", new object[0]);
      }
      string tableName = context.fv("Table").ToLower();
      // listmember and campaignitem are refused here, while ExecuteInsert gives them their own
      // operations for single inserts.
      if (sKn.dW("listmember", tableName) || sKn.dW("campaignitem", tableName))
      {
        string errorName = "ExecutePostExceptions";
        string errorMessage = "The table '{0}' does not support BULK operations.";
        object[] errorArgs = new object[1];
        errorArgs[0] = tableName;
        throw swc.S(errorName, errorMessage, errorArgs);
      }
      string tempTable = "";
      // The source table is what srh.y returns for the text after the first " FROM " (six
      // characters, hence +6); a FROM at position 0, or none at all, leaves tempTable empty and
      // the next check throws.
      if (insertSelect.IndexOf(" FROM ") > 0)
      {
        tempTable = srh.y(insertSelect, insertSelect.IndexOf(" FROM ") + 6);
      }
      if (sKn.cV(tempTable))
      {
        throw swc.S("ExecutePostExceptions", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
      }
      sdn[] rows = w(context, tempTable);
      int batchSize = y();
      int rowCount = rows.Length;
      // Ceiling division: 250 rows at a batch size of 100 give 250 % 100 = 50, so 2 + 1 = 3
      // batches; 200 rows give exactly 2, and zero rows give none.
      int batchCount = (0 == (rowCount % batchSize)) ? (rowCount / batchSize) : (rowCount / batchSize) + 1;
      for (int batch = 0; batch < batchCount; batch++)
      {
        // Batch b covers row indexes b*batchSize through (b+1)*batchSize - 1, so with size 100 the
        // third batch asks for 200..299 even when only 250 rows exist; D gets false and no id list
        // here.
        D(rows, false, batch * batchSize, ((batch + 1) * batchSize) - 1, tableName, null);
        SendBatch(operations);
      }
      nq[] outputs = Q(context);
      // Results are reported in arrival order, and each id comes from the result's own id
      // attribute.
      for (int i = 0; i < results.D(); i++)
      {
        stv result = (stv) results.X(i);
        string id = result.a("id");
        bool success = sKn.dt(result.a("success"), false);
        string statusCode = sKn.dr(result.a("errors_statuscode"), "");
        string message = sKn.dr(result.a("errors_message"), "");
        f(context, id, success, statusCode, message, outputs);
      }
      // Rows that produced no result get a failure row with status 0 and an empty id, so while
      // results never outnumber rows, each row gets one status row.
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
          formatArgs[0] = "ADD";
          string message = swc.I(format, formatArgs);
          f(target, id, success, statusCode, message, outputs);
        }
      }
      // A final success row follows the per-row statuses, then R is called with the temporary
      // table name.
      context.Yi("success", "true");
      context.nW();
      R(context, tempTable);
    }

    private void InsertSingle(sUx context, scx operations)
    {
      // Every request attribute is copied under a new: prefix unless srh.R returns true for its
      // value and one of the five reserved names; the column loop below looks values up by new:
      // plus the lower-cased column name.
      string[] attrNames = q.ListAttrs();
      sdn connection = languageService.nB("_connection");
      bool useDisplayNames = sKn.dt(connection.GetAttr("usedisplaynames"), false);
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
          q.SetAttr("new:" + attrNames[i], value);
        }
      }
      // results is cleared so the table lookup sent with iY is read on its own.
      results.Clear();
      q.SetAttr("tablename", context.fv("Table"));
      q.SetAttr("entityset", context.fv("Table"));
      ((sUG) context).lA(new iY(), q, this);
      for (int i = 0; i < results.D(); i++)
      {
        stv table = (stv) results.X(i);
        // The first row whose tablename equals the request's Table, ignoring case, supplies
        // internaltablename through V; with no match neither attribute is set.
        if (table.a("tablename").ToLower().Equals(context.fv("Table").ToLower()))
        {
          q.SetAttr("internaltablename", V(table.a("internaltablename")));
          q.SetAttr("query:table", V(table.a("internaltablename")));
          break;
        }
      }
      results.Clear();
      // propertyCount is the shared index of the propertytype, propertyname and propertyvalue
      // triples, so the first accepted column fills index 0 and the next index 1.
      int propertyCount = 0;
      ((sUG) context).lA(new id(), q, this);
      for (int i = 0; i < results.D(); i++)
      {
        stv column = (stv) results.X(i);
        // With usedisplaynames set, the name goes through sKn.ct before lower-casing, so input
        // keys must match that form.
        string columnName = useDisplayNames ? sKn.ct(column.a("columnname")).ToLower() : column.a("columnname").ToLower();
        string value = q.GetAttr("new:" + columnName);
        if (!sKn.cV(value))
        {
          // A supplied key value is rejected when cqi is true; otherwise it is stored as newid and
          // not sent as a property.
          if (column.a("IsKey").ToLower().Equals("true"))
          {
            if (this.cqi)
            {
              throw swc.S("ExecutePostException", "The Id cannot be specified when inserting an entity in Dynamics CRM.", new object[0]);
            }
            q.SetAttr("newid", value);
            continue;
          }
          if (column.a("IsReadOnly").ToLower().Equals("true"))
          {
            string errorName = "ExecutePostException";
            string errorMessage = "Could not update the read-only column {0}.";
            object[] errorArgs = new object[1];
            errorArgs[0] = column.a("ColumnName");
            throw swc.S(errorName, errorMessage, errorArgs);
          }
          // statuscode and statecode are refused on insert by their internal name, whatever name
          // the input used.
          if (column.a("internalcolumnname").ToLower().Equals("statuscode"))
          {
            throw swc.S("ExecutePostException", "The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.", new object[0]);
          }
          if (column.a("internalcolumnname").ToLower().Equals("statecode"))
          {
            throw swc.S("ExecutePostException", "The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.", new object[0]);
          }
          q.SetAttr("propertytype", column.a("DataSourceDataType"), propertyCount);
          q.SetAttr("propertyname", column.a("OriginalName"), propertyCount);
          // UseNameForPickListValue defaults to true; when the column lists Values, the input goes
          // through scq.D with those values instead of being sent unchanged.
          bool useNameForPickList = sKn.dt(connection.GetAttr("UseNameForPickListValue"), true);
          if (sKn.cV(column.a("Values")) ? false : useNameForPickList)
          {
            q.SetAttr("propertyvalue", scq.D(column.a("OriginalName"), column.a("DataSourceDataType"), value, column.a("Values"), null), propertyCount);
          }
          else
          {
            q.SetAttr("propertyvalue", value, propertyCount);
          }
          propertyCount++;
        }
      }
      // table is overwritten only when the lookup found an internal name, so an unmatched table
      // keeps the request's own table attribute.
      if (!sKn.cV(q.GetAttr("internaltablename")))
      {
        q.SetAttr("table", q.GetAttr("internaltablename"));
      }
      results.Clear();
      ExecuteInsert(operations);
      for (int i = 0; i < results.D(); i++)
      {
        stv result = (stv) results.X(i);
        // Each result yields one output row carrying its Id, closed by nW.
        context.Yi("Id", result.a("Id"));
        context.nW();
      }
    }

    private void ExecuteInsert(scx operations)
    {
      // The table name is read through cqh rather than from q, and an empty name throws before
      // anything is sent.
      string tableName = cqh.fv("table");
      iU operation = operations.fg();
      if (sKn.cV(tableName))
      {
        throw swc.S("ExecuteOperationException", "The table name was not specified.", new object[0]);
      }
      // listmember and campaignitem swap in their own operations and copy their two link ids from
      // new: attributes before p is applied to q; every other table keeps the operation from fg.
      if (tableName.ToLower().Equals("listmember"))
      {
        operation = operations.fi();
        // The listmember link columns are read under display names when usedisplaynames is true,
        // or under the _id internal names by default.
        if (sKn.dt(k.GetAttr("usedisplaynames"), false))
        {
          q.SetAttr("entityid", cqh.fv("new:entity"));
          q.SetAttr("listid", cqh.fv("new:marketing_list"));
        }
        else
        {
          q.SetAttr("entityid", cqh.fv("new:entityid_id"));
          q.SetAttr("listid", cqh.fv("new:listid_id"));
        }
        p(q);
      }
      else if (tableName.ToLower().Equals("campaignitem"))
      {
        operation = operations.fU();
        q.SetAttr("entityid", cqh.fv("new:entityid_id"));
        q.SetAttr("campaignid", cqh.fv("new:campaignid_id"));
        p(q);
      }
      // entityset is set through V for every table just before the operation is sent.
      q.SetAttr("entityset", V(tableName));
      ((sUG) cqh).lA(operation, q, this);
    }

    private void SendBatch(scx operations)
    {
      I();
      ((sUG) cqh).lA(operations.fJ(), q, this);
    }

    public void vW(sdn item)
    {
      // Each item is cast to sdw and its S() value appended to results; the loops after each lA
      // call read results, and this instance is the third argument of those calls.
      stv result = ((sdw) item).S();
      results.Add(result);
    }


    public sEU()
    {
    }
    // Fields

    internal spr languageService;

    internal sdn queryItem;

    /// <summary>
    /// InsertSingle clears this list before each lookup so that rows from different requests do not
    /// mix.
    /// </summary>
    internal sYL results = new sYL();
  }
}
