/*
 * Copies query-level settings from the language service's _query tuple into a procedure input
 * tuple, handling each requested input name in the order the caller gives. maxitems takes the
 * query's limit when one is present; otherwise it keeps an existing value or falls back to a
 * per-table default. orderby is turned into a space-separated sort string. Any other name is
 * looked up in the query under the table name followed by the input name.
 * MessageEntities.ExecuteQuery calls this with the input list its protocol supports.
 */
using System;
using CPL = EvdeFen.Remoting.Rsb;
using MW = MelmeTro.modWork;
using Str = MelmeTro.modString;

namespace EvdeFen.ODBC.Email.Remoting.EmailadoOps 
{
  internal class EmailAdoQueryInputs 
  {
    // Copies the query inputs (limit, ordering and table specific values) into the procedure tuple
    public static void addQueryInputs(CPL.WorkspaceOps prmOps, CPL.Tuple prmTuple, string prmTable, string[] prmInputs)
    {
      // The language service is fetched again on every call, and its _query tuple supplies the
      // limit, orderby and table-prefixed values read below.
      CPL.Language lang = (CPL.Language)prmOps.getProxyObject("language.service");
      CPL.Tuple query = lang.newTuple("_query");

      for (int i = 0; i < prmInputs.Length; i++)
      {
        string input = prmInputs[i];

        // Input names are matched case-insensitively, so "MaxItems" and "maxitems" take the same
        // branch.
        if (MW.equalsIgnoreCase(input, "maxitems"))
        {
          if (!MW.isNull(query.GetValueString("limit")))
            prmTuple.Add("maxitems", query.GetValueString("limit"));
          else if (MW.isNull(prmTuple.GetValueString("maxitems")))
          {
            // With no limit and no maxitems already set, MailMessages gets "100" and any other
            // table gets "0".
            if (MW.equalsIgnoreCase(prmTable, "MailMessages"))
              prmTuple.Add("maxitems", "100");
            else
              prmTuple.Add("maxitems", "0");
          }
        }
        else if (MW.equalsIgnoreCase(input, "orderby"))
        {
          if (!MW.isNull(query.GetValueString("orderby")))
          {
            // This throws for Gmail before the ordering is parsed, but only when an ORDER BY is
            // present.
            if (!MW.isNull(prmTuple.GetValueString("EmailService")) && prmTuple.GetValueString("EmailService").ToLower().Equals("gmail"))
              throw Str.d("emailadoQuery", "Gmail does not support ordering results.");

            CPL.OrderByList columns = MW.parseOrderBy(query.GetValueString("orderby"));
            string sortCriteria = "";

            for (int c = 0; c < columns.count(); c++)
            {
              CPL.OrderByColumn column = (CPL.OrderByColumn)columns.item(c);
              string name = column.columnName();

              // Only these six column names are accepted; any other name aborts the whole query
              // with an error.
              if (MW.equalsIgnoreCase(name, "date") || MW.equalsIgnoreCase(name, "to") || MW.equalsIgnoreCase(name, "from")
                  || MW.equalsIgnoreCase(name, "cc") || MW.equalsIgnoreCase(name, "subject") || MW.equalsIgnoreCase(name, "size"))
              {
                if (sortCriteria.Length > 0)
                  sortCriteria += " ";

                // Example: ORDER BY Date DESC, Subject builds "REVERSE DATE SUBJECT".
                if (column.isAscending())
                  sortCriteria += name.ToUpper();
                else
                  sortCriteria = sortCriteria + "REVERSE " + name.ToUpper();
              }
              else
                throw Str.d("emailadoQuery", "You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", name);
            }

            if (!MW.isNull(sortCriteria))
              prmTuple.Add("sortcriteria", sortCriteria);
          }
        }
        else
        {
          // Example: table "MailMessages" with input "searchcriteria" reads the key
          // "MailMessagessearchcriteria".
          string value = query.GetValueString(prmTable + input);
          if (!MW.isNull(value))
            prmTuple.Add(input, value);
        }
      }
    }
  }
}
