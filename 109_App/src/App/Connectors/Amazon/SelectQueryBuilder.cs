/*
 * Builds a SELECT statement when the requested name matches the AmazonQuery key, and otherwise
 * leaves the result to QueryBase. The select list, WHERE tree, sort list and limit are read from
 * the hh data. Each column name is swapped for the internalName of the first matching column item,
 * and identifiers are wrapped in backticks by QuoteName.
 */
using System;
using App.Connectors.Amazon;
using System.Xml.Schema;

namespace App.Connectors.Amazon
{
  internal class SelectQueryBuilder : QueryBase
  {
    /// <summary>
    /// Adds QueryKey, "AmazonQuery", to whatever QueryBase selects.
    /// </summary>
    public override ojb<string> GetSelectedColumns ()
    {
      ojb<string> names = base.GetSelectedColumns();
      names.Add(QueryKey);
      return names;
    }

    /// <summary>
    /// An empty result from BuildSelect means the name was not the query key, and then the base
    /// class decides.
    /// </summary>
    public override string GetQueryString (string name, hh data)
    {
      string query = BuildSelect(name, data);
      if (query == null || query.Length == 0)
      {
        query = base.GetQueryString(name, data);
      }
      return query;
    }

    /// <summary>
    /// Returns an empty string when the name is not the query key; any exception raised while
    /// building is passed on to the caller.
    /// </summary>
    private string BuildSelect (string name, hh data)
    {
      string result = "";
      try
      {
        ojb<oFs> columns = data.a;
        if (StringUtil.y(name, QueryKey))
        {
          // Both the statement holder and its P() result are required; without them an error is
          // thrown rather than a partial statement being built.
          if (data.Y == null || data.Y.P() == null)
          {
            throw MessageCatalog.CreateError("QueryItemException", "SELECT statement was not specified.", new object[0]);
          }
          oRk sql = new oRk();
          oRk orderBy = new oRk();
          oRk fields = new oRk();
          oRk where = new oRk();
          sql.Lo("SELECT ");
          // With no select list, fields stays empty and the text reads "SELECT " followed directly
          // by " FROM `table` ".
          if (data.Y.P().Y != null)
          {
            // Repeated q values are skipped via Contains, so a column selected twice is written
            // once.
            ojQ names = new ojQ();
            using (ojd<Mg> selected = data.Y.P().Y.V())
            {
              while (selected.MoveNext())
              {
                Mg item = selected.Current;
                if (!names.Contains(item.q))
                {
                  names.Add(item.q);
                }
              }
            }
            foreach (string columnName in names)
            {
              // Keeps the selected name when no ColumnName matches through otc.z, or when the
              // first match has no internalName; the search stops at that first match.
              string mapped = columnName;
              using (ojd<oFs> columnItems = columns.V())
              {
                while (columnItems.MoveNext())
                {
                  oFs column = columnItems.Current;
                  if (column.GetAttr("ColumnName") != null && otc.z(column.GetAttr("ColumnName"), columnName))
                  {
                    string internalName = column.GetAttr("internalName");
                    if (internalName != null)
                    {
                      mapped = internalName;
                    }
                    break;
                  }
                }
              }
              if (fields.W() != 0)
              {
                fields.Lo(",");
              }
              // A bare "*" is written unquoted; any other name goes through QuoteName.
              if (mapped.Equals("*"))
              {
                fields.Lo("*");
              }
              else
              {
                fields.Lo(QuoteName(mapped));
              }
            }
          }
          sql.Lo(fields);
          sql.Lo(" FROM " + QuoteName(data.Y.P().Q) + " ");
          if (data.Y.P().bgf != null)
          {
            AppendCondition(data.Y.P().bgf, where, data.baj, columns, data.Y.P().Y);
          }
          string condition = where.ToString();
          // Every condition AppendCondition writes is wrapped in parentheses, so non-empty where
          // text begins with "(" and ends with ")". That text passes through StringUtil.k with 1
          // and Length - 1 before it is written after " WHERE ".
          if (condition.Length > 2)
          {
            sql.Lo(" WHERE ");
            condition = StringUtil.k(condition, 1, condition.Length - 1);
            sql.Lo(condition);
          }
          // Entries are joined with ", " after the first. A J of 0 gives "asc", and any other
          // value gives "desc".
          if (data.Y.bgw.G != null)
          {
            ojb<MM> sortItems = data.Y.bgw.G;
            if (sortItems.u() > 0)
            {
              orderBy.Lo(" order by ");
            }
            int index = 0;
            using (ojd<MM> sortEnumerator = sortItems.V())
            {
              while (sortEnumerator.MoveNext())
              {
                MM sort = sortEnumerator.Current;
                if (index++ != 0)
                {
                  orderBy.Lo(", ");
                }
                string[] arguments = new string[2];
                arguments[0] = QuoteName(sort.l);
                arguments[1] = sort.J == 0 ? "asc" : "desc";
                orderBy.Lo(ConnectorUtil.TE("{0} {1}", arguments));
              }
            }
          }
          sql.Lo(orderBy);
          // A bgk of zero or below writes no LIMIT clause.
          if (data.Y.P().bgk > 0)
          {
            string[] arguments = new string[1];
            arguments[0] = "" + data.Y.P().bgk;
            sql.Lo(ConnectorUtil.TE(" LIMIT {0}", arguments));
          }
          result = sql.ToString();
        }
      }
      catch (Exception) { throw; }
      return result;
    }

    /// <summary>
    /// Recurses through the tree. A My node writes "(", its left side, a space, "AND " or "OR "
    /// according to L, its right side, then ")"; any other L writes nothing between the two sides.
    /// Every other node is cast to MR, so a type that is neither My nor MR throws
    /// InvalidCastException. For a = x AND b &gt; y the output reads ((`a` = x) AND (`b` &gt; y)).
    /// </summary>
    private static void AppendCondition (MF condition, oRk output, ojb<NamedValue> parameters, ojb<oFs> columns, ojb<Mg> selected)
    {
      if (condition is My)
      {
        My group = (My) condition;
        output.Lo("(");
        AppendCondition(group.B, output, parameters, columns, selected);
        output.Lo(" ");
        switch (group.L)
        {
          case ML.And:
            output.Lo("AND ");
            break;
          case ML.Or:
            output.Lo("OR ");
            break;
          default:
            break;
        }
        AppendCondition(group.F, output, parameters, columns, selected);
        output.Lo(")");
      }
      else
      {
        MR comparison = (MR) condition;
        // Swaps in q from the selected item whose Y equals the name; the loop does not stop, so
        // the last match wins.
        string columnName = comparison.K.bgx;
        using (ojd<Mg> selectedItems = selected.V())
        {
          while (selectedItems.MoveNext())
          {
            Mg item = selectedItems.Current;
            if (item.Y.Equals(columnName))
            {
              columnName = item.q;
            }
          }
        }
        string mapped = columnName;
        using (ojd<oFs> columnItems = columns.V())
        {
          while (columnItems.MoveNext())
          {
            oFs column = columnItems.Current;
            if (column.GetAttr("ColumnName") != null && otc.z(column.GetAttr("ColumnName"), columnName))
            {
              string internalName = column.GetAttr("internalName");
              if (internalName != null)
              {
                mapped = internalName;
              }
              break;
            }
          }
        }
        output.Lo("(");
        output.Lo(QuoteName(mapped));
        output.Lo(" ");
        // "<>" is written as "!=", and any other operator is upper-cased, so "like" becomes
        // "LIKE".
        if (comparison.bgs.Equals("<>"))
        {
          output.Lo("!=").Lo(" ");
        }
        else
        {
          output.Lo(comparison.bgs.ToUpper()).Lo(" ");
        }
        uk value = comparison.N;
        // Replaces the value only when a parameter found by hL.s under its bgx has a non-null
        // Value. The replacement is a uy.String uk built from Value.ToString().
        if (comparison.N.M() && parameters != null)
        {
          NamedValue parameter = hL.s(parameters, comparison.N.bgx);
          if (parameter != null && parameter.Value != null)
          {
            value = new uk(parameter.Value.ToString(), uy.String);
          }
        }
        if (value.M())
        {
          output.Lo(value.bgx);
        }
        else
        {
          output.Lo(ug.x(value));
        }
        output.Lo(")");
      }
    }

    /// <summary>
    /// Doubles any inner backticks before wrapping the name in them. "a`b" becomes `a``b`, and null
    /// becomes ``.
    /// </summary>
    private static string QuoteName (string name)
    {
      return "`" + (name ?? "").Replace("`", "``") + "`";
    }

    public SelectQueryBuilder ()
    {
    }

    private static string QueryKey = "AmazonQuery";
  }
}
