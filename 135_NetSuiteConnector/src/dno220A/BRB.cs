/*
 * Extends a query handler so that a simple SELECT with a lower bound on a last-modified column
 * also gets an upper bound on both created-date columns before the base handler runs. lm inspects
 * the parsed query and uses P to pull that bound out of the WHERE tree. It appends the extra
 * condition to the query in place and then delegates to NX.lm. P is static and recursive, so it
 * needs no instance state.
 */
using System;

namespace dno220A
{
  internal class BRB : NX
  {
    public BRB(lM b, DX c) : base(b, c)
    {
      ;
    }

    public override EG lm(Ry request, ypM response, int index)
    {
      ypC query = request.Yg();

      // The rewrite applies only to SIMPLE_SELECT statements, and is skipped when the connection's
      // schema setting matches "SuiteQL".
      bool skip = query.E().G() != yNW.SIMPLE_SELECT || ap.IO("SuiteQL", r.mc("schema"));

      if (!skip)
      {
        // LastModifiedDate is preferred; LastModified is tried only when no bound on the first
        // name is found.
        string[] lastModified = P(query.E().oN().Ol(), "LastModifiedDate");

        if (lastModified == null)
          lastModified = P(query.E().oN().Ol(), "LastModified");

        if (lastModified != null)
        {
          // If the query already constrains either created-date column, it is left unchanged.
          string[] createdDate = P(query.E().oN().Ol(), "CreatedDate");
          string[] dateCreated = P(query.E().oN().Ol(), "DateCreated");
          // The Biy.a setting decides first. When ap.Ic returns false, the filter is still enabled
          // if ap.uW rejects the table schema's other:listname value.
          bool addCreatedFilter = ap.Ic(r.mc(Biy.a), true);

          if (!addCreatedFilter)
          {
            ypq tableSchema = CR.s(r, ((yRU)request.Yg().E().oN()).V(), true);

            if (!ap.uW(tableSchema.pm("other:listname")))
              addCreatedFilter = true;
          }

          if (createdDate == null && dateCreated == null && addCreatedFilter)
          {
            // Single quotes in the bound are doubled so it fits inside a quoted SQL literal, and a
            // null bound becomes an empty string.
            string bound = (lastModified[1] ?? "").Replace("'", "''");
            // A strict > on the modified date produces <=, while >= produces <. For example,
            // LastModifiedDate > v adds CreatedDate <= v AND DateCreated <= v. Only the condition
            // part of this parsed statement, taken via M().Ol(), is passed to eJ.
            yii filter = yii.j("Select * FROM invoice WHERE CreatedDate " + (lastModified[0].Equals(">") ? "<=" : "<") + " '" + bound + "' AND DateCreated " + (lastModified[0].Equals(">") ? "<=" : "<") + " '" + bound + "'");
            query.E().oN().eJ(filter.M().Ol());
          }
        }
      }

      EG result = base.lm(request, response, index);

      return result;
    }

    // Get the lower bound datetime for lastmodified/createddate/dateCreated
    public static string[] P(yRi condition, string column)
    {
      // Returns a two-element array of operator text (">" or ">=") and bound value, or null when
      // condition is null or holds no lower bound on column.
      string[] bound = null;

      if (condition == null)
        return bound;

      if (condition is yRp)
      {
        yRp andCondition = (yRp)condition;

        // Only yRp nodes with operator yov.N are searched, i() first and then L(); any other
        // combination returns null.
        if (andCondition.A() == yov.N)
        {
          bound = P(andCondition.i(), column);

          if (bound == null)
            bound = P(andCondition.L(), column);
        }
      }
      else if (condition is yRv)
      {
        yRv comparison = (yRv)condition;

        // This matches the column on the X() side, operator V or bU, and a yNN literal on the i()
        // side. V maps to ">" and bU maps to ">=".
        if ((comparison.A() == ylK.V || comparison.A() == ylK.bU) 
            && comparison.X() is yol && ap.IO(((yol)comparison.X()).X(), column) 
            && comparison.i() is yNN)
        {
          bound = new string[2];

          bound[0] = comparison.A().Equals(ylK.V) ? ">" : ">=";
          bound[1] = ((yNN)comparison.i()).On().L(null);
        }
        else if ((comparison.A() == ylK.M || comparison.A() == ylK.bM) 
            && comparison.i() is yol && ap.IO(((yol)comparison.i()).X(), column) 
            && comparison.X() is yNN)
        {
          // This is the mirror form, with the column on the i() side and the literal on X(). Here
          // M maps to ">" and bM maps to ">=".
          bound = new string[2];

          bound[0] = comparison.A().Equals(ylK.M) ? ">" : ">=";
          bound[1] = ((yNN)comparison.X()).On().L(null);
        }
      }

      return bound;
    }
  }
}
