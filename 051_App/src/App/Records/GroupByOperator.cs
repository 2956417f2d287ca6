using System;

namespace App.Records {
  internal sealed class GroupByOperator : RowAggregator  {
    public GroupByOperator(FormatNode dataLayer, RecordOptions columns)
      : base(dataLayer, columns) { }
    
    protected override RowAggregator.RowAggregate CreateIterator(IDataReader rs, GroupingColumns nGroupingColumns)
    {
      RowAggregator.RowAggregate a = new GroupByIterator(rs.GetData(-1, 1), nGroupingColumns);
      return a;
    }

    private sealed class GroupByIterator : RowAggregator.RowAggregate {
      public GroupByIterator(ColumnDefinition reader, GroupingColumns nGroupingColumns)
        : base(reader, nGroupingColumns) { }
      
      public override Row AppendGroupRow(RowValues data, int nLimit, bool last)
      {
        Row row = base.AppendGroupRow(data, nLimit, last) ;
        // Rows over nLimit get no group dictionary.
        if (data.Count <= nLimit)
        {
          /* By putting an empty group dictionary at the end of the row,
             the groups can be collected into it as the rows arrive.
           */
          row.Add(new GroupDictionary(CreateKeyComparer()));
        }
        return row;
      }

      public override DataValue AccumulateGroup(Row current_row, DataValue next_row)
      {
        /* -- this is our actual aggregate 
         * assumes there's a group dictionary at end of the row (see AppendGroupRow above)
         */
        NamedList next = (NamedList)next_row;
        // next_row must be a NamedList holding the key at ordinal 0 and the value at ordinal 1.
        DataValue key = next.GetOrdinal(0);
        DataValue value = next.GetOrdinal(1);
        GroupKey groupKey = GroupKeys.Create(key);
        // The cast expects the GroupDictionary that AppendGroupRow appends, which exists only when
        // data.Count did not exceed nLimit.
        GroupDictionary ht = (GroupDictionary)current_row.GetValue();
        GroupList sheet;
        // The first row with a key creates its group, and later rows with the same key add to that
        // group.
        if (!ht.ContainsKey(groupKey))
        {
          sheet = new SheetRow(0, true, groupKey);
          ht.Add(groupKey, sheet);
        }
        else
          sheet = ht.GetGroup(groupKey);
        sheet.Add(value);
        return current_row;
      }
    }
  }
}
