/*
 * Static helpers shared by the plan classes. ToProjectionDocument turns column definitions into a
 * find request that selects each column by its U() name from a given source. JoinWithSeparator
 * joins a list of names into a single QueryShape.
 */
#region PlanHelpers
namespace ApiScript.Translation
{
  internal sealed class PlanHelpers {
    // 公開されているメンバ/メソッド
    public static FindRequest ToProjectionDocument(ColumnDefinition[] columns, QueryShape source) {
      QueryState query = new QueryState((CommandContext)null);
      DocumentList<Document> fields = new DocumentList<Document>();
      for (int index = 0; index < columns.Length; index++) {
        ColumnDefinition column = columns[index];
        // Each column is selected only by its U() name, and the fields are added in column order.
        fields.Add(new ColumnReference(column.U()));
      }
      query.FY(fields);
      query.WS(source);
      FindRequest result = query;
      return result;
    }
    public static QueryShape JoinWithSeparator(ChunkList<string> parts, string separator) {
      PathBuilder builder = new PathBuilder();
      NodeEnumerator<string> enumerator = parts.h();
      try {
        while(enumerator.MoveNext()) {
          string part = enumerator.Current;
          // The separator is written before a part only when builder.c() is above 0, so it goes
          // between parts and not in front of the first one.
          if (builder.c() > 0) {
            builder.MN(separator);
          }
          builder.MN(part);
        }
      }
      finally{
        if (enumerator != null) {
          enumerator.Dispose();
        }
      }
      string joined = builder.ToString();
      // The joined text is parsed through QueryShape.j(...).d(), the same call other plans use to
      // parse path strings.
      QueryShape result = QueryShape.j(joined).d();
      return result;
    }
  }   // PlanHelpers
} // namespace ApiScript.Translation
#endregion PlanHelpers
