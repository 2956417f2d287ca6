/*
 * Runs a sub-query and turns its first column into a set of distinct values that can be rendered
 * as an SQL IN list. InListQuery collects the non-null values of the result into a ValueSet.
 * GetSqlText evaluates the sub-query, or reuses the cached set, before formatting it. ValueSet is
 * a sorted map used only for its keys, so duplicates collapse through ValueComparer.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace QueryEngine {
  // CONSTANT IN correlation expression

  internal class InListQuery : SubQueryBase {
    // Converter that renders the values as text
    private static ValueConverter converter;

    static InListQuery() {
      // A copy of the default converter with strict parsing turned off renders values as text and
      // is shared by every instance.
      converter = ValueConverter.Default.Clone();
      converter.SetStrictParsing(false);
    }

    internal InListQuery(ExpressionWrapper2 expression, string columnName, INodeBase parent, IQueryExecutor executor, ITableStore store) : base(expression, columnName, parent, executor, store) {
    }

    // Creates a new correlation set

    protected override ResultColumn CreateCopy(ExpressionWrapper2 expression, string columnName, INodeBase parent, IQueryExecutor executor, ITableStore store) {
      ResultColumn copy = new InListQuery(expression, columnName, parent, executor, store);
      return copy;
    }

    protected override bool IsValidResult(IRowSet rows) {
      bool valid = rows.GetRowCount() == 1;
      return valid;
    }

    // Get inner query's content as a constant.

    protected override INodeItem ReadResult(IRowSet rows) {
      ValueSet values = new ValueSet();
      // The loop reads column 0 while IsAtEnd returns true; null values are skipped.
      while (rows.IsAtEnd()) {
        object value = rows.GetValue(0);
        if (value != null) {
          values.AddValue(new NullValue(value));
        }
      }
      INodeItem result = values;
      return result;
    }

    // Specialized implementation of constant expression

    public override string GetSqlText(ExpressionClassifier classifier) {
      ValueSet values = (ValueSet) Evaluate(classifier);
      string result;
      // An empty set, or one whose entries are all null values, gives null rather than an empty IN
      // ().
      if (values.GetKeyCount() == 0) {
        result = null;
      } else {
        SqlBuilder builder = new SqlBuilder();
        builder.Append("IN (");
        bool hasValue = false;
        foreach (INodeItem value in values.Keys) {
          if (!value.IsNullValue()) {
            if (hasValue) {
              builder.Append(", ");
            }
            string text = converter.ToText(value.GetRawValue());
            // Each value is quoted with embedded quotes doubled, so it's becomes 'it''s', and two
            // values give IN ('a', 'b').
            builder.Append("'").Append(text == null ? null : text.Replace("'", "''")).Append("'");
            hasValue = true;
          }
        }
        if (!hasValue) {
          result = null;
        } else {
          builder.Append(")");
          result = builder.ToString();
        }
      }
      return result;
    }
  }

  // Set of the distinct values returned by a sub-query

  internal sealed class ValueSet : SortedMap<INodeItem, object>, INodeItem {
    private static object Marker = new object();

    public ValueSet() : base((IComparer<INodeItem>) new ValueSet.ValueComparer()) {
    }

    public void AddValue(INodeItem value) {
      // A value that compares equal to a stored one is not added again, so the map keeps one entry
      // per distinct value.
      if (!this.HasValue(value)) {
        this.Replace(value, Marker);
      }
    }

    public bool HasValue(INodeItem value) {
      bool found = this.ContainsKey(value);
      return found;
    }

    public object GetRawValue() {
      object value = null;
      return value;
    }

    public void SetRawValue(object value) {
    }

    public void DetachSource(object source) {
    }

    public bool IsNullValue() {
      bool isNull = this.GetKeyCount() == 0;
      return isNull;
    }

    public int CompareValue(INodeItem other) {
      int result = 0;
      return result;
    }

    public int GetTypeCode() {
      int code = SortUtil.Kinds.Set.GetCode();
      return code;
    }

    public sealed class ValueComparer : IComparer<INodeItem> {
      public int Compare(INodeItem a, INodeItem b) {
        // Two null values compare equal, and a null first value sorts before any non-null value.
        // In every other case, including a non-null first value against a null, the first value's
        // CompareValue decides.
        int result = a.IsNullValue() ? b.IsNullValue() ? 0 : -2147483647 : a.CompareValue(b);
        return result;
      }
    }
  }

}//namespace
