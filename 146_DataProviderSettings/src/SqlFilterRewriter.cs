/*
 * Inspects or rewrites binary conditions, in one of two modes chosen by the constructor. Built
 * with a filter map, it records each condition that pairs a column with a value as a FilterValue
 * under the lower-cased column name, and then hands the expression to the base. Built with a
 * column, a value string and a batch size, it replaces an IN condition on a column matching
 * columnName through ch.nF. The replacement is [column] IN (values) when batchSize is positive and
 * [column]='values' otherwise. All other expressions go to base.Cz.
 */
using System;
using evdefen.core;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal sealed class SqlFilterRewriter : FilterRewriterBase
   {
      private string columnName;
      private string values;
      private int batchSize;
      private ColumnMap<string, FilterValue> filters;
      
      public SqlFilterRewriter(ColumnMap<string, FilterValue> a)
      {
         filters = a;
      }
      
      public SqlFilterRewriter(string a, string b, int d)
      {
         columnName = a;
         values = b;
         batchSize = d;
      }
      
      protected override Expression Cz(Expression a)
      {
         BinaryExpression b;
         ComparisonOperator d;
         EntityLink e;
         string g, j;
         RowList<string> l;
         FilterValue m;
         Expression o;
         bool p = !(a is BinaryExpression);
         if (!p)
         {
            b = (BinaryExpression) a;
            d = b.i();
            g = null;
            j = null;
            // First case: column on the left and a non-constant right side, whose HV().T(null)
            // gives the value; the next branch handles the mirrored case.
            p = !(b.L() is ColumnNode) || (object) b.y() is ConstantExpression;
            if (!p)
            {
               g = ((ColumnNode) b.L()).L();
               e = b.y();
               j = e.HV().T((string) null);
            }
            else
            {
               p = !(b.y() is ColumnNode) || (object) b.L() is ConstantExpression;
               if (!p)
               {
                  g = ((ColumnNode) b.y()).L();
                  e = b.L();
                  j = e.HV().T((string) null);
               }
               else
               {
                  p = !(b.L() is ColumnNode) || !(b.y() is ConstantExpression);
                  if (!p)
                  {
                     g = ((ColumnNode) b.L()).L();
                     l = new RowList<string>();
                     nc.i((EntityLink) b, l, g, -1);
                     // With a constant right side, a value is taken only when nc.i yields exactly
                     // one entry; otherwise j stays null, but the column is still recorded.
                     p = !(l.sB() == 1);
                     if (!p)
                     {
                        j = l.Nx(0);
                     }
                  }
               }
            }
            p = this.filters == null;
            if (!p)
            {
               p = g == null;
               if (!p)
               {
                  m = new FilterValue();
                  m.SetName(g);
                  m.SetValue(j);
                  m.SetOperator(d);
                  this.filters.L(g.ToLower(), m);
               }
            }
            else
            {
               p = d != ComparisonOperator.In || !ch.nF(g, columnName);
               if (!p)
               {
                  // Closing brackets are doubled so the name stays within the [ ] quoting.
                  string quotedName = columnName == null ? null : columnName.Replace("]", "]]");
                  p = batchSize <= 0;
                  if (!p)
                  {
                     // In the batched form the values string goes into the IN list as given; for
                     // example, column Id and values 1,2,3 give [Id] IN (1,2,3).
                     o = ParsedStatement.Parse("select * from t where [" + quotedName + "] IN (" + this.values + ")").AsSelectModel().sQ();
                     return o;
                  }
                  // In the single-value form quotes are doubled; for example, the value it's
                  // becomes [Name]='it''s'.
                  string quotedValue = this.values == null ? null : this.values.Replace("'", "''");
                  o = ParsedStatement.Parse("select * from t where [" + quotedName + "]='" + quotedValue + "'").AsSelectModel().sQ();
                  return o;
               }
            }
         }
         o = base.Cz(a);
         return o;
      }
   }
}
