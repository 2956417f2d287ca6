/*
 * Collects pivot pairs into a per-row map keyed by pivot value, the map that PivotResult.LoadRow
 * later reads. Each incoming value is a pair of pivot value and aggregate value, and the aggregate
 * value goes to the group for that pivot value.
 */
using System;
using QueryRewriting;
using EvdeFen.Postgres;
using jgS.iu;
using EvdeFen.Sql;
using System.Linq;
namespace QueryRewriting {
  internal sealed class ReductionOperator : ExecutionContext {
    public ReductionOperator(RoutineReference routine, IFieldSet source) : base(routine, source) {
    }
    protected override RowProcessor CreateRowProcessor(IFieldValue field, IExecutionContext context) {
      return new RowBuilder(this, field.pa(-1, 1), context);
    }
    private sealed class RowBuilder : RowProcessor {
      public RowBuilder(ReductionOperator owner, ColumnDescriptor column, IExecutionContext context) : base(owner, column, context) {
      }
      /// <summary>
      /// A fresh map is attached only when the row has no cell at index yet, so later values for
      /// the same row reuse the map.
      /// </summary>
      protected override IRowWriter BuildRow(IRowList2 row, int index, bool flag) {
        IRowWriter writer = base.BuildRow(row, index, flag);
        if (row.Count <= index) {
          var groups = new NullKeyMap(j());
          writer.SetState(groups);
        }
        return writer;
      }
      protected override IDataValue ApplyAggregate(IRowWriter writer, IDataValue value) {
        var pair = (IRowPair)value;
        IDataValue pivotValue = pair.RX(0);
        IDataValue aggregateValue = pair.RX(1);
        var key = PivotResult.CreateKeyColumn(pivotValue);
        var groups = (NullKeyMap)writer.GetRawValue();
        var group = groups.TryGet(key);
        // The group is created on the first value for a pivot key. Later values with an equal key
        // reuse it, since the key is built the same way each time.
        if (group == null) {
          group = new FlaggedRow(0, true, key);
          groups.AddIfAbsent(key, group);
        }
        group.Jg(aggregateValue);
        return writer;
      }
    }
  }
}
