/*
 * Builds one parameterized statement from two column lists and prints it. Render picks the kind: a
 * filtered select, an update, or an upsert or UpdateQuery. AfterRows entries become key equality
 * terms and BeforeRows entries become assignments. Each value is appended to Parameters as a
 * ColumnRef named "_" plus its index, which matches a variable "@_" plus the same index. Indices
 * come from the current Parameters count, so the order of steps in each builder fixes which
 * placeholder maps to which value.
 */
using System;

namespace QueryRewriting
{
internal class RecordDiffQuery
  {
    public System.String SchemaName = "";
    public System.String TableName = "";
    public System.String ObjectName = "";
    public ResultList<ColumnRef> AfterRows = new ResultList<ColumnRef>();
    public ResultList<ColumnRef> BeforeRows = new ResultList<ColumnRef>();
    /// <summary>
    /// Never cleared in this class, so each Render call on the same instance appends further
    /// entries after earlier ones.
    /// </summary>
    public ResultList<ColumnRef> Parameters = new ResultList<ColumnRef>();
    /// <summary>
    /// When true, Render skips the update path even if AfterRows has entries, and
    /// BuildInsertOrUpsert emits an UpsertStatement.
    /// </summary>
    public System.Boolean IsSingleSource = false;
    public System.Boolean UseSchemaPrefix = false;

    public System.String BuildQuery()
    {
      return Render(null);
    }

    public System.String Render(Printer printer)
    {
      // At least one list must have entries; otherwise an exception is thrown and nothing is
      // built.
      if(BeforeRows.ra() == 0 && AfterRows.ra() == 0)
      {
          throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GetDataError, "Unable to execute command: either 'after' or 'before' must be present.", new object[0]);
      }

      QueryNode statement;
      // Only AfterRows has entries here, so the result is a select filtered on its keys.
      if(BeforeRows.ra() == 0)
      {
        statement = BuildFilterStatement();          
      }
      else if(IsSingleSource == false && AfterRows.ra() != 0)
      {
        // Both lists have entries: BeforeRows supplies the assignments and AfterRows the key
        // condition.
        statement = BuildUpdate();
      }
      else
      {
        // Reached when IsSingleSource is true or AfterRows is empty; BeforeRows always has entries
        // on this path.
        statement = BuildInsertOrUpsert();
      }
      
      if(printer == null)
      {
        // Without a caller-supplied printer, the one from Printer.b() renders the statement.
        printer = Printer.b();
      }

      return printer.CU(statement);
    }

    private QueryNode BuildUpdate()
    {
      ExpressionList<Expression2> assignments = new ExpressionList<Expression2>();
      using(RowEnumerator<ColumnRef> beforeColumns = BeforeRows.c())
      {
        while(beforeColumns.MoveNext())
        {
          ColumnRef column = beforeColumns.Current;
          System.String newValue = column.Expression;
          System.Boolean unchanged = false;
          using(RowEnumerator<ColumnRef> afterColumns = AfterRows.c())
          {
            while(afterColumns.MoveNext())
            {
              ColumnRef keyColumn = afterColumns.Current;
              // The first after entry with the same Key ends the search; a before column with no
              // matching key is always assigned.
              if(keyColumn.Key == column.Key)
              {
                System.String oldValue = keyColumn.Expression;
                // Compares the raw expressions before quote stripping, so a quoted value and the
                // same value unquoted count as changed.
                if(oldValue == newValue)
                {
                  unchanged = true;                  
                }
                break;
              }
            }
          }
          if(unchanged == true) 
          {
            continue;
          }
          // The current count becomes the index: with Parameters empty, the first changed column
          // gets @_0 and the parameter "_0".
          System.Int32 index = Parameters.ra();
          assignments.Add(new ColumnReference(StripQuotes(column.Key), new VariableExpression("@_" + index)));
          Parameters.Add(
              new ColumnRef(
                "_" + index,
                StripQuotes(column.Expression),
                column.Alias)
              );
        }
      }

      SelectQuery target;
      if(UseSchemaPrefix)
      {
        // Name parts for which StringUtil2.CZ holds are passed as null.
        System.String objectName = StringUtil2.CZ(ObjectName) ? null : ObjectName;
        target = SelectQuery.StartQualified(StringUtil2.CZ(SchemaName) ? null : SchemaName, StringUtil2.CZ(TableName) ? null : TableName, objectName).S();
      }
      else
      {
        target = SelectQuery.StartBuilder(ObjectName).S();
      }

      UpdateStatement update = new UpdateStatement(null);
      update.iM(target);
      // Runs after the assignment loop, so key placeholders follow the assignment ones. For
      // example, two changed columns take @_0 and @_1, and a single key then takes @_2.
      update.SetCondition(BuildKeyCondition());
      update.SetAssignments(assignments);
      return update;
    }

    /// <summary>
    /// Unlike BuildUpdate, every before column is assigned without comparison, and no condition is
    /// set.
    /// </summary>
    private QueryNode BuildInsertOrUpsert()
    {
      ExpressionList<Expression2> assignments = new ExpressionList<Expression2>();
      using(RowEnumerator<ColumnRef> beforeColumns = BeforeRows.c())
      {
        while(beforeColumns.MoveNext())
        {
          ColumnRef column = beforeColumns.Current;
          System.Int32 index = Parameters.ra();
          assignments.Add(new ColumnReference(StripQuotes(column.Key), new VariableExpression("@_" + index)));
          Parameters.Add(
              new ColumnRef(
                "_" + index,
                StripQuotes(column.Expression),
                column.Alias)
              );
        }
      }

      SelectQuery target;
      if(UseSchemaPrefix)
      {
        System.String objectName = StringUtil2.CZ(ObjectName) ? null : ObjectName;
        target = SelectQuery.StartQualified(StringUtil2.CZ(SchemaName) ? null : SchemaName, StringUtil2.CZ(TableName) ? null : TableName, objectName).S();
      }
      else
      {
        target = SelectQuery.StartBuilder(ObjectName).S();
      }

      UpdateStatement statement;
      if(IsSingleSource == true)
      {
          statement = new UpsertStatement(null);
      }
      else
      {
          statement = new UpdateQuery(null);
      }

      statement.iM(target);
      statement.SetAssignments(assignments);

      return statement;
    }

    protected internal static System.String StripQuotes(System.String value) 
    {
      // Only values longer than two characters that start and end with a double quote are changed;
      // a bare pair of quotes is returned as is. A null value throws at the Length check.
      if(value.Length > 2 && value.StartsWith("\"") && value.EndsWith("\""))
      {
        return StringHelper.Y(value, 1, value.Length - 1);
      }
      return value;
    }

    private QueryNode BuildFilterStatement()
    {
      SelectQuery target;
      if(UseSchemaPrefix)
      {
        System.String objectName = StringUtil2.CZ(ObjectName) ? null : ObjectName;
        target = SelectQuery.StartQualified(StringUtil2.CZ(SchemaName) ? null : SchemaName, StringUtil2.CZ(TableName) ? null : TableName, objectName).S();
      }
      else
      {
        target = SelectQuery.StartBuilder(ObjectName).S(); 
      }

      SimpleSelect statement = new SimpleSelect(null);
      statement.iM(target);
      // AfterRows has entries on this path, so the condition passed here is not null.
      statement.iw(BuildKeyCondition());
      return statement;
    }

    private PredicateNode BuildKeyCondition()
    {
      PredicateNode condition = null;
      using(RowEnumerator<ColumnRef> afterColumns = AfterRows.c())
      {
        while(afterColumns.MoveNext())
        {
          ColumnRef column = afterColumns.Current;
          System.Int32 index = Parameters.ra();

          if(condition == null)
          {
              condition = new BinaryExpression(new ColumnReference(StripQuotes(column.Key)), ConditionOperator.Equal, new VariableExpression("@_" + index));
          }
          else
          {
              condition = new LogicalCondition(condition, LogicalOperator.And, new BinaryExpression(new ColumnReference(StripQuotes(column.Key)), ConditionOperator.Equal, new VariableExpression("@_" + index)));
          }

          Parameters.Add(
              new ColumnRef(
                "_" + index,
                StripQuotes(column.Expression),
                column.Alias)
              );
        }
      }
      return condition;
    }
  }
}
