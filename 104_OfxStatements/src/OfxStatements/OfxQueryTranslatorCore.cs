/*
 * Adds the OFXStartDate and OFXEndDate keys to the default translator's keys and translates them
 * from the query's WHERE clause. For either key, TranslateDateFilter walks the clause and adds the
 * right-hand term of each matching date comparison to a buffer. When the result is empty, and for
 * every other key, Translate falls back to the base translation.
 */
using System;


namespace OfxStatements {
internal class OfxQueryTranslatorCore : DefaultTranslator {
  private static string startDateKey = "OFXStartDate";
  private static string endDateKey = "OFXEndDate";

  public override ItemList<string> GetKeys() {
    ItemList<string> ssv = base.GetKeys();
    ssv.Add(startDateKey);
    ssv.Add(endDateKey);
    ItemList<string> osv = ssv;
    return osv;
  }

  public override string Translate(string text, QueryContext isv) {
    string str = this.TranslateDateFilter(text, isv);
    if (str == null || str.Length <= 0)
      str = base.Translate(text, isv);
    string str2 = str;
    return str2;
  }

  private string TranslateDateFilter(string text, QueryContext isv) {
    string str;
    if (StringUtil.g(text, startDateKey)) {
      TextBuilder qsbuffer = new TextBuilder();
      // With no WHERE expression the buffer stays empty, which sends the key to the base
      // translation.
      if (isv.W != null && isv.W.Y() != null && isv.W.Y().bkl != null) {
        AppendDateFilter(isv.W.Y().bkl, qsbuffer, isv.Q, 0, ">");
      }
      str = qsbuffer.ToString();
    }
    else if (StringUtil.g(text, endDateKey)) {
      TextBuilder qsbuffer = new TextBuilder();
      if (isv.W != null && isv.W.Y() != null && isv.W.Y().bkl != null) {
        AppendDateFilter(isv.W.Y().bkl, qsbuffer, isv.Q, 0, "<");
      }
      str = qsbuffer.ToString();
    }
    else {
      str = "";
    }
    return str;
  }

  /// <summary>
  /// depth counts nesting from the root at 0. A clause shaped like (a AND b) AND c passes, while
  /// any node at depth 3 throws, whatever its kind, as a in ((a AND b) AND c) AND d does.
  /// </summary>
  private static void AppendDateFilter(Expression exp, TextBuilder buffer, ItemList<QueryColumn> columns, int depth, string v) {
    if (depth > 2) {
      throw new OperationException("OFXQueryValidation",
        "Complex WHERE clauses are not supported in OFX.");
    }
    else if (exp is LogicalExpression) {
      LogicalExpression expression = (LogicalExpression)exp;
      AppendDateFilter(expression.S, buffer, columns, depth + 1, v);
      AppendDateFilter(expression.p, buffer, columns, depth + 1, v);
    }
    else {
      ComparisonExpression binaryExpression = (ComparisonExpression)exp;
      if (NameUtil.T(binaryExpression.h.blg, "dateposted") ||
           NameUtil.T(binaryExpression.h.blg, "dateplaced")) {
        // The operator must be v or v followed by "=", so for the start key both > and >= match.
        // Every matching comparison adds its term to the same buffer.
        if (binaryExpression.U.Equals(v) || binaryExpression.U.Equals(v + "=")) {
          ClauseTerm prop = binaryExpression.bky;
          // If the start and end dates were not given with the type, get the date types from the column metadata.
          if (binaryExpression.bky.Y() && columns != null) {
            QueryColumn column = ColumnLookup.v(columns, binaryExpression.bky.blg);
            if (column != null && column.bee != null) {
              CompareOperator type = CompareOperator.ws;
              prop = new ClauseTerm(column.bee.ToString(), type);
            }
          }
          buffer.UH(prop.blg);
        }
      }
      else {
        // Comparisons on any other column throw, except OFXReadFile and OFXWriteFile, which are
        // accepted and add nothing.
        if (!NameUtil.T(binaryExpression.h.blg, "OFXReadFile") && !NameUtil.T(binaryExpression.h.blg, "OFXWriteFile")) {
          throw new OperationException("OFXQueryValidation", binaryExpression.h.blg + " is not supported within the WHERE clause for OFX.");
        }
      }
    }
  }
}
}
