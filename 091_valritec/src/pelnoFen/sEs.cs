/*
 * Executes a delete request. Before choosing a path, it runs T and S, sends a table lookup with iY
 * and sets table and query:table from the first row whose tablename matches the request's Table.
 * When sKn.cV returns true for DELETESELECT, a single delete by key is sent. Otherwise, ids from
 * the rows that w returns for the source table are sent in batches with the fe operation, and each
 * id gets a status row. Answers arrive in the results list filled by vW.
 */
using System;

namespace pelnoFen
{
  internal class sEs : scq, iU, Lc
  {
    // Methods

    public string rg()
    {
      sri info = new sri();
      info.As("<rsb:info       desc='Executes the delete method.'>");
      info.As("<input name='*' desc='Inputs may vary for various operations.' />");
      info.As("</rsb:info>");
      string text = info.ToString();
      return text;
    }

    public void vd(sUx context)
    {
      T(context);
      scx operations = scx.V(L);
      S(operations);
      results.Clear();
      q.SetAttr("tablename", context.fv("Table"));
      ((sUG) context).lA(new iY(), q, this);
      for (int i = 0; i < results.D(); i++)
      {
        stv table = (stv) results.X(i);
        if (table.a("tablename").ToLower().Equals(context.fv("Table").ToLower()))
        {
          q.SetAttr("table", V(table.a("internaltablename")));
          q.SetAttr("query:table", V(table.a("internaltablename")));
          break;
        }
      }
      // results is cleared so the column lookup in DeleteSingle, and the batch results, start
      // empty.
      results.Clear();
      spr languageService = (spr) context.fA("language.service");
      sdn queryItem = languageService.nB("_query");
      string deleteSelect = queryItem.GetAttr("DELETESELECT");
      if (sKn.cV(deleteSelect))
      {
        DeleteSingle(context, operations);
      }
      else
      {
        DeleteBatch(deleteSelect, context, operations);
      }
    }

    /// <summary>
    /// Attribute names use the absolute row index: with size 100 and 150 rows, batch 1 scans
    /// 100..149, writes entityid:request100 onward, sets entitystartIndex to 100 and sets
    /// entitycount to the number of non-empty ids.
    /// </summary>
    private void SetBatchIds(sdn[] rows, int startIndex, int endIndex, sYL ids)
    {
      if (rows.Length != 0)
      {
        int count = 0;
        for (int i = startIndex; (i <= endIndex) && (i < rows.Length); i++)
        {
          string id = rows[i].GetAttr("id");
          // Rows with an empty id are skipped and not added to ids.
          if (!sKn.cV(id))
          {
            q.SetAttr("entityid:request" + i, id);
            ids.Add(id);
            count++;
          }
        }
        q.SetAttr("entitycount", count + "");
        q.SetAttr("entitystartIndex", startIndex + "");
      }
    }

    private void DeleteBatch(string deleteSelect, sUx context, scx operations)
    {
      // Batch deletes need cqj to be true, and listmember and campaignitem are refused.
      if (!cqj)
      {
        throw swc.S("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.", new object[0]);
      }
      string tableName = context.fv("Table").ToLower();
      if (sKn.dW("listmember", tableName) || sKn.dW("campaignitem", tableName))
      {
        string errorName = "ExecuteDeleteException";
        string errorMessage = "The table '{0}' does not support BULK operations.";
        object[] errorArgs = new object[1];
        errorArgs[0] = tableName;
        throw swc.S(errorName, errorMessage, errorArgs);
      }
      string tempTable = "";
      if (deleteSelect.IndexOf(" FROM ") > 0)
      {
        tempTable = srh.y(deleteSelect, deleteSelect.IndexOf(" FROM ") + 6);
      }
      if (sKn.cV(tempTable))
      {
        throw swc.S("ExecuteDeleteException", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
      }
      sdn[] rows = w(context, tempTable);
      int batchSize = y();
      sYL ids = new sYL();
      int rowCount = rows.Length;
      int batchCount = (0 == (rowCount % batchSize)) ? (rowCount / batchSize) : (rowCount / batchSize) + 1;
      // entityset is the lower-cased table name, set once for all batches; the single path passes
      // the name through V instead.
      q.SetAttr("entityset", tableName);
      for (int batch = 0; batch < batchCount; batch++)
      {
        SetBatchIds(rows, batch * batchSize, ((batch + 1) * batchSize) - 1, ids);
        ((sUG) context).lA(operations.fe(), q, this);
      }
      nq[] outputs = Q(context);
      for (int i = 0; i < results.D(); i++)
      {
        stv result = (stv) results.X(i);
        // Result i is reported against the id at position i of ids.
        string id = ids.X(i).ToString();
        bool success = sKn.dt(result.a("success"), false);
        string statusCode = sKn.dr(result.a("errors_statuscode"), "");
        string message = sKn.dr(result.a("errors_message"), "");
        f(context, id, success, statusCode, message, outputs);
      }
      // Sent ids with no result get a failure row, so every sent id is reported once.
      if (ids.D() > results.D())
      {
        for (int i = results.D(); i < ids.D(); i++)
        {
          sUx target = context;
          // This reads ids at the position of each sent id, so rows with an empty id are not
          // counted.
          string id = ids.X(i).ToString();
          bool success = false;
          string statusCode = "0";
          string format = "Dynamics CRM did not {0} this record due to a previous error.";
          object[] formatArgs = new object[1];
          formatArgs[0] = "DELETE";
          string message = swc.I(format, formatArgs);
          f(target, id, success, statusCode, message, outputs);
        }
      }
      context.Yi("success", "true");
      context.nW();
      R(context, tempTable);
    }

    private void DeleteSingle(sUx context, scx operations)
    {
      ((sUG) context).lA(new id(), q, this);
      // The key column's input value becomes id and its internal column name becomes primarykey; a
      // missing value throws.
      for (int i = 0; i < results.D(); i++)
      {
        stv column = (stv) results.X(i);
        if (column.a("IsKey").ToLower().Equals("true"))
        {
          if (sKn.cV(q.GetAttr(column.a("columnname"))))
          {
            throw swc.S("ExecuteDeleteException", "The Id must be specified to delete an entity in Dynamics CRM.", new object[0]);
          }
          q.SetAttr("id", q.GetAttr(column.a("columnname")));
          q.SetAttr("primarykey", column.a("internalcolumnname"));
        }
      }
      results.Clear();
      ExecuteDelete(operations);
      for (int i = 0; i < results.D(); i++)
      {
        // Each result produces two rows: one carrying the id from q, then one copied from the
        // result.
        context.Yi("id", q.GetAttr("id"));
        context.nW();
        stv result = (stv) results.X(i);
        sdw item = (sdw) context.nU();
        stv output = item.S();
        output.y(result.M());
        context.nW();
      }
    }

    private void ExecuteDelete(scx operations)
    {
      // fd is the default operation; listmember and campaignitem switch to fo and fW and apply p
      // to q, and entityset is set through V before sending.
      iU operation = operations.fd();
      string tableName = cqh.fv("table");
      if (sKn.cV(tableName))
      {
        throw swc.S("ExecuteOperationException", "The table name was not specified.", new object[0]);
      }
      if (tableName.ToLower().Equals("listmember"))
      {
        operation = operations.fo();
        p(q);
      }
      else if (tableName.ToLower().Equals("campaignitem"))
      {
        operation = operations.fW();
        p(q);
      }
      q.SetAttr("entityset", V(tableName));
      ((sUG) cqh).lA(operation, q, this);
    }

    public void vW(sdn item)
    {
      // Appends each item's S() value to results for the loops after each lA call.
      stv result = ((sdw) item).S();
      results.Add(result);
    }


    public sEs()
    {
    }
    // Fields

    internal sYL results = new sYL();
  }
}
