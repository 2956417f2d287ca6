/*
 * Runs a query, insert, update or delete against the remote service, chosen by the operation
 * setting. QP loads settings through the base class and merges the document's values. It then
 * copies the table and the connection object into _cfg. Each branch adds its own settings and
 * passes _cfg to doc.oU together with an object specific to that branch. A missing table,
 * operation or post data, or an unknown operation, raises an error before any of these calls.
 */
using System;


namespace cco150I
{
  /// <summary>
  /// Lists the tables available in Sugar CRM.
  /// 
  /// Inputs may vary for various operations.
  /// 
  /// Outputs vary for reading operations.
  /// </summary>
  internal class yIa : yIG, pe
  {
    /// <summary>
    /// Set from the rows@next offset and compared with _limit to decide whether another page is
    /// fetched.
    /// </summary>
    int _totalReturnCount = 0;

    int _limit = 0;

    public void QP(yfj doc)
    {
      base.y(doc);

      ynS.ql(doc.Qz(), _cfg, false);

      yyz langSvc = (yyz)doc.Ie("language.service");
      yjS _query = langSvc.IQ("_query");
      yjS _connection = langSvc.IQ("_connection");

      string table = _query.GetAttr("table");
      string operation = _cfg.GetAttr("operation");

      if (ynS.GG(table))
      {
        throw new yfS("SugarCRMError", "No table specified");
      }

      if (ynS.GG(operation))
      {
        throw new yfS("SugarCRMError", "No operation specified");
      }

      _cfg.SetAttr("module", table);
      _cfg.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));

      if (operation.Equals("sugarcrmQuery"))
      {
        int maxReturn = 0;
        try
        {
          // A pagesize that fails to parse is rethrown with its value in the message; 1000 is
          // passed as the fallback.
          maxReturn = ynS.X(_connection.GetAttr("pagesize"), 1000);
        }
        catch (yfS)
        {
          throw new yfS("SugarCRMException", "Invalid Pagesize: [" + _connection.GetAttr("pagesize") + "]");
        }

        // A positive limit caps the page size. Example: pagesize 1000 and limit 250 give max_num
        // 250, while limit 0 or 5000 keeps 1000.
        _limit = ynS.X(_query.GetAttr("limit"), 0);
        if (_limit > 0 && _limit < maxReturn)
        {
          maxReturn = _limit;
        }
        _cfg.SetAttr("max_num", "" + maxReturn);

        // A rows@next value marks a later page: it becomes the offset and the count of rows
        // already returned.
        if (!ynS.GG(doc.IJ("rows@next")))
        {
          string offset = doc.IJ("rows@next");
          _cfg.SetAttr("offset", offset);
          _totalReturnCount = ynS.X(offset, 0);
        }

        _cfg.SetAttr("filter", _query.GetAttr("SugarFilter"));

        _cfg.SetAttr("order_by", _query.GetAttr("SugarOrder"));

        // When specific columns are asked for, each table column from doc.ox is checked against
        // the list. If every table column is in it, fields is set to empty; otherwise the
        // requested list is kept, lower-cased.
        string incCols = _query.GetAttr("selectcolumns");
        if (incCols != null && !incCols.Equals("*"))
        {
          bool incAll = true;
          String[] cols = ynS.a(incCols.ToLower(), true, ",");

          _cfg.SetAttr("query:table", table);
          yjS[] selCols = doc.ox(new pa(), _cfg);
          for (int cIdx = 0; cIdx < selCols.Length; cIdx++)
          {
            yjS colDefn = selCols[cIdx];
            string cName = colDefn.GetAttr("columnname");
            cName = cName.ToLower();

            bool match = false;
            for (int sIdx = 0; sIdx < cols.Length; sIdx++)
            {
              string sName = cols[sIdx];
              if (cName.Equals(sName))
              {
                match = true;
                break;
              }
            }

            if (!match)
            {
              incAll = false;
              break;
            }
          }
          if (incAll)
          {
            incCols = "";
          }

          _cfg.SetAttr("fields", incCols.ToLower());
        }

        // A query is issued only when there is no limit or the offset is still below it. Example:
        // limit 250 with rows@next 250 skips the call.
        if (_limit <= 0 || _totalReturnCount < _limit)
          doc.oU(new yRO(), _cfg);
      }
      else if (operation.Equals("sugarcrmInsert"))
      {
        string pdata = _query.GetAttr("SugarInsert");
        if (ynS.GG(pdata))
        {
          throw new yfS("SugarCRMError", "Failed to generate post data for INSERT.");
        }
        _cfg.SetAttr("postdata", pdata);

        doc.oU(new yRT(), _cfg);
      }
      else if (operation.Equals("sugarcrmUpdate"))
      {
        string pdata = _query.GetAttr("SugarUpdate");
        if (ynS.GG(pdata))
        {
          throw new yfS("SugarCRMError", "Failed to generate post data for UPDATE.");
        }
        _cfg.SetAttr("postdata", pdata);

        doc.oU(new yRI(), _cfg);
      }
      else if (operation.Equals("sugarcrmDelete"))
      {
        string id = _cfg.GetAttr("id");
        if (ynS.GG(id))
        {
          throw new yfS("SugarCRMError", "The id must be specified to perform a DELETE");
        }
        // Delete takes its id from _cfg, passes it through ynS.eS and builds a body with that one
        // field.
        _cfg.SetAttr("postdata", "{ \"id\": \"" + ynS.eS(id, false) + "\" }");

        doc.oU(new yRu(), _cfg);
      }
      else
      {
        throw new yfS("SugarCRMError", "Invalid operation [" + operation + "]");
      }
    }

    public string oY()
    {
      ydk sb = new ydk();
      sb.Vh("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
      sb.Vh("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Vh("<output name='id'             desc='Id of the returned entity.' />");
      sb.Vh("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.Vh("</rsb:info>");
      string info = sb.ToString();
      return info;
    }
  }
}
