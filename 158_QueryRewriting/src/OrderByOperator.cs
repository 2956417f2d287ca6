/*
 * Sorts rows by an order key within each run of rows that share a partition key, keeping state
 * across calls so that a partition may span several batches. Configure turns this on only when the
 * first two specifications are a partition followed by an order; otherwise OrderRows returns its
 * input unchanged. Each partition is emitted once the next partition key appears, or when isLast
 * is passed.
 */
using QueryRewriting;
using EvdeFen.Postgres;
using jgS.iu;
using EvdeFen.Sql;
namespace QueryRewriting {
  internal sealed class OrderByOperator {
    private IFieldSet partitionSpec;
    private IFieldSet orderSpec;
    private IExecutionContext context;
    private IRowList previousKey;
    private KeyedSortedMap<IRowList, IRowList2> sorted;
    public void Configure(ValueList<IFieldSet> specs, IExecutionContext executionContext) {
      // With fewer than two specifications, or with the kinds in another order, partitionSpec
      // stays null and sorting stays off.
      if (specs != null && specs.lK() > 1) {
        IFieldSet first = specs.RX(0);
        IFieldSet second = specs.RX(1);
        if (first.IT() && second.IV()) {
          partitionSpec = first;
          orderSpec = second;
        }
      }
      context = executionContext;
      if (partitionSpec == null) {
        return;
      }
      ExecutionModel.GetStatementState((ISqlContext)executionContext.GetStatement()).yp(TraceMessage.CreatePlain("ORDER BY will be completed with partial list : " + CodeContext.N().bc(((WindowSortSpec)orderSpec).GetOrderKeys())), TraceSeverity.Info);
      orderSpec.Bind(executionContext);
      partitionSpec.Bind(executionContext);
      sorted = new KeyedSortedMap<IRowList, IRowList2>(executionContext);
    }
    private void FlushGroup(ValueList<IRowList2> target) {
      foreach (IRowList2 row in sorted.GetValues()) {
        target.Add(row);
      }
      sorted.Clear();
    }
    /// <summary>
    /// Only adjacent rows are compared, so a partition whose rows are not contiguous is sorted as
    /// separate runs. For example, a batch with rows of partitions A, A, B returns A's rows in key
    /// order and holds B's row until a later call or isLast.
    /// </summary>
    public ValueList<IRowList2> OrderRows(ValueList<IRowList2> rows, bool isLast) {
      if (partitionSpec == null) {
        return rows;
      }
      var result = new ValueList<IRowList2>();
      using (Enumerator2<IRowList2> items = rows.M()) {
        while (items.MoveNext()) {
          IRowList2 row = items.Current;
          var key = (IRowList)partitionSpec.JT(row);
          bool sameGroup = previousKey == null || previousKey.nO(key, context) == 0;
          if (!sameGroup) {
            FlushGroup(result);
          }
          previousKey = key;
          var sortKey = (IRowList)orderSpec.JT(row);
          sorted.Put222(sortKey, row);
        }
      }
      if (isLast) {
        FlushGroup(result);
      }
      return result;
    }
  }
}
