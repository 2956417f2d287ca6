using System;

using System.Xml.Schema;
using System.Xml.XPath;
using System.Data.Common;

namespace FileWriting {
  internal sealed class OverClauseRewriter
    : QueryRewriterBase
  {
    public OverClauseRewriter(RequestContext a, RewriteOptions d) : base(a, d)
    {
    }

    /// <summary>
    /// Returns null whenever the query cannot be rewritten, and throws when Ph() is non-empty.
    /// </summary>
    protected override ERR RewriteOverPartitions(RequestContext a)
    {
      ERR result = a.mC().M().a();

      if (!(result is PlanContext)) return null;

      NodeList<NamedExpression> items = result.Xz();
      EDh<Context> foundList = null;

      // Find early binding references that have windows (we will generate a partition for them)
      using (NodeEnumerator<NamedExpression> itemEnumerator = items.Q())
      {
        while (itemEnumerator.MoveNext())
        {
          NamedExpression item = itemEnumerator.Current;
          if (!(item is Context)) continue;

          Context refCol = (Context)item;
          ERh sqlView = refCol.K();
          if (sqlView == null) continue;

          if (foundList == null)
          {
            foundList = new EDh<Context>();
          }

          // One failing column drops the whole rewrite, even if other columns qualified.
          if (!(ErrorReporter.B(((NamedExpression)refCol).K())))
          {
            return null;
          }

          foundList.Add(refCol);
        }
      }

      // No early binding column references were found that have windows
      if (foundList == null) return null;

      // found columns must not have a group by
      NodeList<ExpressionNode> distinctCols = result.Ph();
      if (distinctCols != null && distinctCols.M() > 0)
      {
        throw new System.Exception("Cannot use GROUP BY in a query containing OVER clause.");
      }

      PlanContext windowClause = (PlanContext)result.XS();
      
      NodeList<NamedExpression> replacementWindows = windowClause.Xz();

      // Generate a subquery for each column with a windowClause and which specifies its own partition
      EDh<SelectBlock> subquerySources = new EDh<SelectBlock>();
      EDh<WhereClause> outerOnExpression = new EDh<WhereClause>();
      using (bZl<Context> foundEnumerator = foundList.R())
      {
        while (foundEnumerator.MoveNext())
        {
          Context refCol = foundEnumerator.Current;
          ERh sqlView = refCol.K();

          // find partition info
          NodeList<ExpressionNode> partItems = sqlView.H();
          NodeList<ERw> order = sqlView.c();
          // Only bare partitions are handled; any window ORDER BY or frame makes the method give
          // up with null.
          if (order != null && order.M() > 0)
          {
            return null;
          }
        
          EoT frameMethod = sqlView.M();
          if (frameMethod != null)
          {
            return null;
          }

          // build inner window items
          string label = refCol.V();
          // The subquery is named with this alias, so the ON conditions built below can refer to
          // its columns through DerivedTableRef.
          string partitionAlias = bIS.a(((NamedExpression)refCol).K()) + "_partition";
          Context partitionCol = new Context(((NamedExpression)refCol).K(), label, refCol.Y());
          NodeList<NamedExpression> newItems = new NodeList<NamedExpression>();
          newItems.Add(partitionCol);

          // Note the window function has to be executed on the original data
          PlanContext innerWindow = (PlanContext)result.XS();
          innerWindow.vy(newItems);
          innerWindow.c(partItems, false);

          // The inner window for the group by projections won't have any order by.
          innerWindow.vF(new NodeList<ERw>());

          // build source. Alias them so that the on clause will work.
          SelectBlock sourceInner = new SelectBlock((ERR)innerWindow, partitionAlias, partitionAlias);

          // replace the column in the outer select list
          {
            // The DerivedTableRef goes in at the same index it replaces, so the outer select list
            // keeps its column order; only the first match is replaced.
            for(int ix = 0; ix < items.M(); ix++)
            {
              NamedExpression item = items.w(ix);
              if (item != refCol) continue;

              NamedExpression newRefCol = new DerivedTableRef(sourceInner, label);
              replacementWindows.RemoveAt(ix);
              replacementWindows.U(ix, newRefCol);
              break;
            }
          }

          // build the join conditions on the partition columns
          EDh<EIu> subExps = new EDh<EIu>();
          using (NodeEnumerator<ExpressionNode> partEnumerator = partItems.Q())
          {
            while (partEnumerator.MoveNext())
            {
              ExpressionNode item = partEnumerator.Current;
              if (!(item is NamedExpression)) return null;

              NamedExpression actual = (NamedExpression)item.XS();
              NamedExpression alias = (NamedExpression)item.XS();

              newItems.Add(alias);

              // Each partition column p yields the condition p = alias.p, matching outer rows to
              // their partition's row.
              subExps.Add(new EIu((ExpressionNode)actual, Enc.Equal, (ExpressionNode)new DerivedTableRef(sourceInner, actual.V())));
            }
          }

          WhereClause cond = null;

          // combine the conditions for the ON clause
          if (subExps.Xb() > 0)
          {
            // Folded left: conditions a, b, c become ((a op b) op c). With no partition items,
            // cond stays null.
            cond = subExps.Wb(0);
            for (int ix = 1; ix < subExps.Xb(); ix++)
            {
              cond = new EIl((ExpressionNode)cond, Eou.And, (ExpressionNode)subExps.Wb(ix));
            }
          }

          //mark these out of the for loop, to build the chain
          subquerySources.Add(sourceInner);
          // Stored at the same index as its subquery, so the chain loop can pair them.
          outerOnExpression.Add(cond);
        }
      }
      // End For Each (subquerySource, outerExp)

      //third build the chain of event joins, adding them to the outermost select

      // Needed for chain
      JoinClause buildSource = null;

      // Built from the last subquery backwards, so each join wraps the one after it. With S0 and
      // S1, S1 is joined first and S0 ends up outermost. Left outer joins keep every original row.
      for (int ix = subquerySources.Xb() - 1; ix >= 0; ix--)
      {
        SelectBlock source = bID.CS(subquerySources.Wb(ix), buildSource);
        WhereClause on = outerOnExpression.Wb(ix);

        //build from bottom up
        buildSource = new JoinClause(JoinKind.LeftOuter, source, on);
      }

      NodeList<SelectBlock> origSources = windowClause.p();

      // just 1 origSource?
      bool needThis = (origSources.M() == 1);

      for (int ix = origSources.M() - 1; ix >= 1; ix--)
      {
        SelectBlock source = bID.CS(origSources.w(ix), buildSource);
        // The join linking source ix is stored on the source before it; source 0 becomes the head
        // below.
        JoinClause con = origSources.w(ix - 1).L();
        if (con == null) return null;

        buildSource = new JoinClause(con.g(), source, con.s());
      }

      // Finale to build sources
      SelectBlock newSource = bID.CS(origSources.w(0), buildSource);
      windowClause.vy(replacementWindows);
      windowClause.vC(newSource);

      if (needThis) Y(newSource);

      return windowClause;
    } // end Method RewriteOverPartitions
  } // end Class OverClauseRewriter
}
