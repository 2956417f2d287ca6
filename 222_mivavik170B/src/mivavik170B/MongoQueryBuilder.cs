/*
 * Turns a parsed SQL statement into nested filter, projection and aggregation output by streaming
 * named entries to a gwu writer. A subclass calls Initialize to capture the statement's table,
 * columns and criteria. It then overrides the virtual document methods, whose defaults return a
 * shared empty byte array. WriteExpression walks the condition tree recursively, turning AND/OR
 * nodes into two-element arrays. It turns leaf criteria into field comparisons through
 * WriteCriteria, which finds the column's type code from metadata or a connection lookup before
 * handing off to QueryHelper. Within QueryHelper and WriteExpression, each writer.n call is paired
 * with a later writer.T call.
 */
using System;
using System.Text;
using System.Data;
using EvdeFen.Sql;

namespace mivavik170B
{
  /// <summary>
  /// Holds the statement parts captured by Initialize, plus the settings and converters fixed at
  /// construction; subclasses override the virtual document methods and WriteCriteria.
  /// </summary>
  abstract class MongoQueryBuilder
  {
    protected internal SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
    protected internal SqlTable table;
    protected internal readonly IDataConnection connection;
    protected internal SqlStatement statement;
    protected internal SqlConditionNode criteria;
    protected internal int rowLimit = -1;
    protected internal int rowOffset = -1;
    /// <summary>
    /// Shared by every instance; GetQueryDocument and GetFieldsDocument hand out this same array
    /// rather than a copy, so callers must not modify it.
    /// </summary>
    protected internal static byte[] emptyDocument = { 5, 0, 0, 0, 0 };
    protected internal bool optionFlag = false;
    protected internal readonly gHI settings;
    protected internal readonly ow primaryConverter;
    protected internal readonly ow secondaryConverter;
    /// <summary>
    /// When the connection is a BA, both converters come from it; otherwise both fall back to the
    /// shared ow.S instance, which FormatValue also uses directly.
    /// </summary>
    protected internal MongoQueryBuilder(IDataConnection connection, gHI settings)
    {
      this.connection = connection;
      this.settings = settings;
      if (connection is BA)
      {
        primaryConverter = ((BA)connection).ip();
        secondaryConverter = ((BA)connection).iW();
      }
      else
      {
        primaryConverter = ow.S;
        secondaryConverter = ow.S;
      }
    }
    /// <summary>
    /// Must run before WriteCriteria, which falls back to the table captured here when a column
    /// carries none; each call replaces the table, columns and criteria held from an earlier call.
    /// </summary>
    protected internal virtual void Initialize(SqlStatement statement)
    {
      this.statement = statement;
      SqlTable sqlTable = statement.GetTable();
      SetTable(sqlTable);
      SqlCollection<SqlColumn> sqlColumns = statement.GetColumns();
      SetColumns(sqlColumns);
      SqlConditionNode condition = statement.GetCriteria();
      SetCriteria(condition);
    }
    /// <summary>
    /// Writes "$readPreference" with code 3, holding a single "mode" entry with code 2 and the
    /// given string; the two trailing T calls balance the two n calls.
    /// </summary>
    protected internal static void WriteReadPreference(gwu writer, System.String mode)
    {
      writer.n("$readPreference", 3);
      writer.n("mode", 2);
      writer.h(mode);
      writer.T();
      writer.T();
    }
    /// <summary>
    /// Returns the shared emptyDocument unless a subclass overrides it; GetFieldsDocument below
    /// behaves the same way.
    /// </summary>
    protected internal virtual byte[] GetQueryDocument()
    {
      byte[] document = emptyDocument;
      return document;
    }
    protected internal virtual byte[] GetFieldsDocument()
    {
      byte[] document = emptyDocument;
      return document;
    }
    /// <summary>
    /// Stateless helpers that work only on their arguments, so any builder instance can call them.
    /// </summary>
    internal static class QueryHelper
    {
      /// <summary>
      /// Starts from a ColumnInfo built from columnName and defaultType, so with a null connection
      /// or a failed lookup the result comes from defaultType; a data type of 16 is resolved by
      /// type name through gwC.D, any other through gwC.n.
      /// </summary>
      public static int GetColumnType(IDataConnection connection, string schema, string tableName, string columnName, int defaultType)
      {
        ColumnInfo info = new ColumnInfo(columnName, defaultType, 2000);
        if (connection != null)
        {
          try
          {
            xP tableInfo = kA.X(connection, null, schema, tableName);
            info = tableInfo.J(columnName);
          }
          catch (Exception)
          {
          }
        }
        // Swallowing the exception above leaves info at its default, even when kA.X succeeded and
        // only the column lookup failed.
        int type;
        if (info.GetDataType() != 16)
        {
          type = gwC.n(info.GetDataType());
        }
        else
        {
          type = gwC.D(info.GetDataTypeName());
        }
        int result = type;
        return result;
      }
      /// <summary>
      /// Keeps type unless the value's mapped type m differs and type is 7; in that case the
      /// value's text decides. Example: type 7 with a 10-character value returns m, while a
      /// 24-character value keeps 7.
      /// </summary>
      public static int AdjustDateType(int type, SqlValue value)
      {
        int result = type;
        int valueType = value.GetDataType();
        int mappedType = gwC.n(valueType);
        if (mappedType != type)
        {
          if (type == 7)
          {
            System.String text = "";
            text = text + value.GetValueAsString("");
            if (text.Length != 24)
            {
              result = mappedType;
            }
          }
        }
        return result;
      }
      /// <summary>
      /// Only And maps to "$and"; every other enum value yields "$or".
      /// </summary>
      public static System.String GetLogicalOperator(SqlLogicalOperator logicalOperator)
      {
        System.String result;
        if (SqlLogicalOperator.And == logicalOperator)
        {
          result = "$and";
        }
        else
        {
          result = "$or";
        }
        return result;
      }
      /// <summary>
      /// EQUAL, IS and any comparison not listed give an empty string. WriteComparison handles
      /// EQUAL and IS before calling this, so an empty name reaches the writer only for unlisted
      /// comparisons.
      /// </summary>
      private static System.String GetComparisonOperator(ComparisonType comparison)
      {
        System.String result = "";
        if (comparison == ComparisonType.EQUAL)
        {
          result = "";
        }
        else
        {
          if (comparison == ComparisonType.IS)
          {
            result = "";
          }
          else
          {
            if (comparison == ComparisonType.NOT_EQUAL)
            {
              result = "$ne";
            }
            else
            {
              if (comparison == ComparisonType.IS_NOT)
              {
                result = "$ne";
              }
              else
              {
                if (comparison == ComparisonType.BIGGER)
                {
                  result = "$gt";
                }
                else
                {
                  if (comparison == ComparisonType.SMALLER)
                  {
                    result = "$lt";
                  }
                  else
                  {
                    if (comparison == ComparisonType.BIGGER_EQUAL)
                    {
                      result = "$gte";
                    }
                    else
                    {
                      if (comparison == ComparisonType.SMALLER_EQUAL)
                      {
                        result = "$lte";
                      }
                      else
                      {
                        result = "";
                      }
                    }
                  }
                }
              }
            }
          }
        }
        return result;
      }
      /// <summary>
      /// Chooses formatting by type code. Code 5 and the default branch use the value text with a
      /// null default; only the default branch applies the LIKE-to-regex conversion. Code 9 uses yX
      /// of an Hs original value, or parses the text through ow.S and converts it with gwT.G. Code
      /// 17 converts through gwT.v. A conversion exception under 9 or 17 returns an empty string.
      /// </summary>
      public static System.String FormatValue(SqlValue value, int type, bool isLike)
      {
        System.String result = "";
        if (5 == type)
        {
          result = value.GetValueAsString(null);
        }
        else
        {
          if (9 == type)
          {
            try
            {
              object original = value.GetOriginalValue();
              if (original is Hs)
              {
                result = "" + ((Hs)original).yX();
              }
              else
              {
                object parsed = ow.S.R(value.GetValueAsString(""), 6, 255);
                result = "" + gwT.G(ow.S.Ye(parsed));
              }
            }
            catch (Exception)
            {
            }
          }
          else
          {
            if (17 == type)
            {
              try
              {
                result = "" + gwT.v(value.GetValueAsString(""));
              }
              catch (Exception)
              {
              }
            }
            else
            {
              result = value.GetValueAsString(null);
              if (isLike)
              {
                return ToRegexPattern(result);
              }
            }
          }
        }
        return result;
      }
      /// <summary>
      /// Turns a SQL LIKE pattern into an anchored regular expression: % becomes .*, _ becomes .
      /// and regex metacharacters are backslash-escaped. A backslash makes the next character
      /// literal, and two backslashes emit one. Example: "a%b_" gives "^a.*b.$", "50\%" gives
      /// "^50%$" and "x.y" gives "^x\.y$".
      /// </summary>
      private static System.String ToRegexPattern(System.String pattern)
      {
        System.String specialChars = "^$[].-+*?/(){}|";
        StringBuilder builder = new StringBuilder();
        builder.Append("^");
        bool escaped = false;
        for (int index = 0; index < pattern.Length; index++)
        {
          char ch = pattern[index];
          if (ch == '\\')
          {
            escaped = !escaped;
            if (!escaped)
            {
              builder.Append(ch);
            }
          }
          else
          {
            // Metacharacters are escaped whether or not a backslash preceded them, so "\." and "."
            // both yield "\.".
            if (specialChars.IndexOf(ch) >= 0)
            {
              builder.Append("\\");
              builder.Append(ch);
            }
            else
            {
              if (!escaped && ch == '%')
              {
                builder.Append(".*");
              }
              else
              {
                if (!escaped && ch == '_')
                {
                  builder.Append(".");
                }
                else
                {
                  builder.Append(ch);
                }
              }
            }
          }
          // Any non-backslash character ends the escape, so a backslash affects only the single
          // character after it.
          if (ch != '\\')
          {
            escaped = false;
          }
        }
        builder.Append("$");
        System.String result = builder.ToString();
        return result;
      }
      /// <summary>
      /// Recurses into the children of nodes whose N is 3 or 4 and writes node.i as the value for
      /// any other N; each level pairs its n call with exactly one T call.
      /// </summary>
      public static void WriteNode(gwB node, gwu writer)
      {
        if ((node.N == 3) || (node.N == 4))
        {
          writer.n(node.y, node.N);
          for (int index = 0; index < node.A.C(); index++)
          {
            gwB child = (gwB)node.A.fe(index);
            WriteNode(child, writer);
          }
          writer.T();
        }
        else
        {
          writer.n(node.y, node.N);
          writer.h(node.i);
          writer.T();
        }
      }
      /// <summary>
      /// Dispatches on comparison. NOT_IN and IN expect an SqlExpressionList, and LIKE forces code
      /// 11 so that FormatValue produces a regex. EQUAL and IS write the value directly under the
      /// field, while all remaining operators nest an operator entry under the field.
      /// </summary>
      public static void WriteComparison(System.String fieldName, ComparisonType comparison, SqlExpression expression, int type, gwu writer)
      {
        if (ComparisonType.NOT_IN == comparison)
        {
          // NOT_IN wraps the same $in array that IN writes inside a $not entry under the field.
          writer.n(fieldName, 3);
          writer.n("$not", 3);
          SqlExpressionList list = (SqlExpressionList)expression;
          WriteInList(list.GetExprList(), type, writer);
          writer.T();
          writer.T();
        }
        else
        {
          if (ComparisonType.IN == comparison)
          {
            writer.n(fieldName, 3);
            SqlExpressionList list = (SqlExpressionList)expression;
            WriteInList(list.GetExprList(), type, writer);
            writer.T();
          }
          else
          {
            SqlValue value = expression.Evaluate();
            // A null value, whether it is the shared null instance or any value typed NULL,
            // replaces the column type with code 10 for the EQUAL, IS and operator branches; LIKE
            // still uses 11.
            if (object.ReferenceEquals(SqlValue.GetNullValueInstance(), value) || (SqlValueType.NULL == value.GetValueType()))
            {
              type = 10;
            }
            if (ComparisonType.LIKE == comparison)
            {
              WriteValue(fieldName, value, 11, true, writer);
            }
            else
            {
              if (ComparisonType.EQUAL == comparison)
              {
                // Only code 7 goes through AdjustDateType, which may swap it for the value's own
                // mapped type.
                if (type == 7)
                {
                  type = MongoQueryBuilder.QueryHelper.AdjustDateType(type, value);
                }
                WriteValue(fieldName, value, type, false, writer);
              }
              else
              {
                if (ComparisonType.IS == comparison)
                {
                  WriteValue(fieldName, value, type, false, writer);
                }
                else
                {
                  writer.n(fieldName, 3);
                  System.String operatorName = GetComparisonOperator(comparison);
                  writer.n(operatorName, type);
                  // With code 4, for example after WriteCriteria saw a "[]" operand, the operator
                  // entry gets no value.
                  if (type != 4)
                  {
                    writer.h(FormatValue(value, type, false));
                  }
                  writer.T();
                  writer.T();
                }
              }
            }
          }
        }
      }
      private static void WriteValue(System.String fieldName, SqlValue value, int type, bool isLike, gwu writer)
      {
        writer.n(fieldName, type);
        writer.h(FormatValue(value, type, isLike));
        writer.T();
      }
      /// <summary>
      /// Writes entries keyed "0", "1" and so on by position. A NULL element is written with code
      /// 10 instead of the list type, but its text still goes through FormatValue with the list
      /// type.
      /// </summary>
      private static void WriteInList(SqlExpression[] expressions, int type, gwu writer)
      {
        writer.n("$in", 4);
        for (int index = 0; index < expressions.Length; index++)
        {
          SqlExpression expression = expressions[index];
          SqlValue value = expression.Evaluate();
          if (value.GetValueType() != SqlValueType.NULL)
          {
            writer.n(System.Convert.ToString(index), type);
          }
          else
          {
            writer.n(System.Convert.ToString(index), 10);
          }
          writer.h(FormatValue(value, type, false));
          writer.T();
        }
        writer.T();
      }
      /// <summary>
      /// Includes every field with the value "1" under its own Type code, which GetFieldList leaves
      /// at the default 16.
      /// </summary>
      public static void WriteFields(gwu writer, wgD<ProjectionField> fields)
      {
        for (int index = 0; index < fields.C(); index++)
        {
          ProjectionField field = fields.fe(index);
          writer.n(field.Name, field.Type);
          writer.h("1");
          writer.T();
        }
      }
      /// <summary>
      /// When VD.Z matches "_id", the field is written with code 16 and value "0"; any other field
      /// gets the expression string with code 2.
      /// </summary>
      public static void WriteProjectedField(gwu writer, System.String fieldName, System.String expression)
      {
        if (VD.Z("_id", fieldName))
        {
          writer.n(fieldName, 16);
          writer.h("0");
          writer.T();
        }
        else
        {
          writer.n(fieldName, 2);
          writer.h(expression);
          writer.T();
        }
      }
      public static void WriteSize(gwu writer, System.String fieldName, System.String arrayPath)
      {
        WriteArraySize(writer, true, fieldName, arrayPath);
      }
      /// <summary>
      /// With countAll, $size is applied directly to the array path. Otherwise $size wraps a
      /// $filter over the array that binds each item as "element" and applies $ne between
      /// "$$element" and an entry under key "1" with code 10. The five T calls after that entry
      /// balance "1", $ne, cond, $filter and $size, and the last one balances fieldName.
      /// </summary>
      public static void WriteArraySize(gwu writer, bool countAll, System.String fieldName, System.String arrayPath)
      {
        writer.n(fieldName, 3);
        if (countAll)
        {
          writer.n("$size", 2);
          writer.h(arrayPath);
          writer.T();
        }
        else
        {
          writer.n("$size", 3);
          writer.n("$filter", 3);
          writer.n("input", 2);
          writer.h(arrayPath);
          writer.T();
          writer.n("as", 2);
          writer.h("element");
          writer.T();
          writer.n("cond", 3);
          writer.n("$ne", 4);
          writer.n("0", 2);
          writer.h("$$element");
          writer.T();
          writer.n("1", 10);
          writer.T();
          writer.T();
          writer.T();
          writer.T();
          writer.T();
        }
        writer.T();
      }
      public static void WriteOperator(gwu writer, System.String fieldName, System.String operatorName, System.String value)
      {
        WriteTypedOperator(writer, fieldName, operatorName, 2, value);
      }
      public static void WriteTypedOperator(gwu writer, System.String fieldName, System.String operatorName, int type, System.String value)
      {
        writer.n(fieldName, 3);
        writer.n(operatorName, type);
        writer.h(value);
        writer.T();
        writer.T();
      }
      /// <summary>
      /// count maps to "$push" and count_distinct to "$addToSet", which collect values rather than
      /// produce a number; unrecognised names give an empty string.
      /// </summary>
      public static System.String GetAggregateOperator(System.String functionName)
      {
        System.String result;
        if (VD.Z("sum", functionName))
        {
          result = "$sum";
        }
        else
        {
          if (VD.Z("avg", functionName))
          {
            result = "$avg";
          }
          else
          {
            if (VD.Z("max", functionName))
            {
              result = "$max";
            }
            else
            {
              if (VD.Z("min", functionName))
              {
                result = "$min";
              }
              else
              {
                if (VD.Z("count", functionName))
                {
                  result = "$push";
                }
                else
                {
                  if (VD.Z("count_distinct", functionName))
                  {
                    result = "$addToSet";
                  }
                  else
                  {
                    result = "";
                  }
                }
              }
            }
          }
        }
        return result;
      }
      /// <summary>
      /// Returns the first column, in collection order, whose alias or name matches the target's
      /// column name or alias, or null if none matches; the finally block disposes the enumerator
      /// even when a comparison throws.
      /// </summary>
      public static SqlColumn FindColumn(SqlCollection<SqlColumn> columns, SqlColumn target)
      {
        SqlColumn found = null;
        SqlCollectionEnum<SqlColumn> enumerator = columns.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            SqlColumn column = enumerator.Current;
            if (VD.Z(column.GetAlias(), target.GetColumnName()) || VD.Z(column.GetColumnName(), target.GetColumnName()))
            {
              found = column;
              break;
            }
            else
            {
              if (VD.Z(column.GetAlias(), target.GetAlias()) || VD.Z(column.GetColumnName(), target.GetAlias()))
              {
                found = column;
                break;
              }
            }
          }
        }
        finally
        {
          if (enumerator != null)
          {
            ((IDisposable)enumerator).Dispose();
          }
        }
        SqlColumn result = found;
        return result;
      }
    }
    /// <summary>
    /// Finds the column's type code, then delegates to WriteComparison with a field path built from
    /// the column name. A formula column for which ggT.i returns a writer bypasses all of that.
    /// </summary>
    protected internal virtual void WriteCriteria(gwu writer, SqlCriteria sqlCriteria)
    {
      SqlExpression left = sqlCriteria.GetLeft();
      SqlExpression right = sqlCriteria.GetRight();
      SqlColumn column = (SqlColumn)left;
      int valueType;
      // A right side that cannot be evaluated yields 16, which GetColumnType uses as its fallback
      // type when the column has no metadata.
      if (right.IsEvaluatable())
      {
        SqlValue value = right.Evaluate();
        valueType = value.GetDataType();
      }
      else
      {
        valueType = 16;
      }
      if (left is SqlFormulaColumn)
      {
        SqlFormulaColumn formula = (SqlFormulaColumn)left;
        ggx formulaWriter = ggT.i(formula.GetColumnName(), formula.GetParameters());
        if (formulaWriter != null)
        {
          formulaWriter.oB(writer);
          return;
        }
      }
      System.String schema;
      // The column's own table takes precedence; otherwise the table captured by Initialize is
      // used, so Initialize must already have run.
      if (column.GetTable() != null)
      {
        schema = gVA.i(column.GetTable(), settings);
      }
      else
      {
        schema = gVA.i(table, settings);
      }
      System.String tableName = column.GetTable() != null ? column.GetTable().GetName() : table.GetValidName();
      int columnType;
      // Type resolution order: the "other:datasourcedatatype" extra info, then the metadata's type
      // name, both through gwC.D. Only when both are null is the numeric data type passed to
      // gwC.n. Without metadata, the connection lookup in GetColumnType decides.
      if (column.GetMetadata() != null)
      {
        System.String typeName = column.GetMetadata().GetInfo().GetExtraInfo("other:datasourcedatatype");
        if (typeName == null)
        {
          typeName = column.GetMetadata().GetInfo().GetDataTypeName();
        }
        if (typeName != null)
        {
          columnType = gwC.D(typeName);
        }
        else
        {
          columnType = gwC.n(column.GetMetadata().GetInfo().GetDataType());
        }
      }
      else
      {
        columnType = MongoQueryBuilder.QueryHelper.GetColumnType(this.connection, schema, tableName, column.GetColumnName(), valueType);
      }
      // A range comparison against the literal string "[]" switches the type to 4, which makes
      // WriteComparison write the operator without a value.
      if (sqlCriteria.GetOperator() == ComparisonType.BIGGER || sqlCriteria.GetOperator() == ComparisonType.BIGGER_EQUAL || sqlCriteria.GetOperator() == ComparisonType.SMALLER || sqlCriteria.GetOperator() == ComparisonType.SMALLER_EQUAL)
      {
        SqlValue rightValue = right.Evaluate();
        if (rightValue.GetValueType() == SqlValueType.STRING && VD.Z("[]", rightValue.GetValueAsString("")))
        {
          columnType = 4;
        }
      }
      gDw path = gDw.T(column.GetColumnName(), column.GetColumnName(), ",", settings.bpw[0]);
      MongoQueryBuilder.QueryHelper.WriteComparison(gDw.n(path, "."), sqlCriteria.GetOperator(), right, columnType, writer);
    }
    /// <summary>
    /// Builds one ProjectionField per distinct root name, where the root is the first element VD.S
    /// returns for the column name and settings.bpw[0]. If VD.S throws, the whole name is the root.
    /// Fields appear in the order each root is first seen.
    /// </summary>
    protected internal virtual wgD<ProjectionField> GetFieldList(SqlCollection<SqlColumn> columns)
    {
      char separator = settings.bpw[0];
      wgD<ProjectionField> fields = new wgD<ProjectionField>();
      for (int index = 0; index < columns.Size(); index++)
      {
        SqlColumn column = columns.Get(index);
        System.String columnName = column.GetColumnName();
        object[] parts = { columnName };
        try
        {
          parts = VD.S(columnName, separator, true);
        }
        catch (Exception)
        {
        }
        System.String rootName = (System.String)parts[0];
        // ProjectionField.Find uses case-sensitive Equals, so roots that differ only in case
        // become separate entries.
        if (null == ProjectionField.Find(fields, rootName))
        {
          ProjectionField field = new ProjectionField();
          field.Name = rootName;
          fields.Add(field);
        }
      }
      return fields;
    }
    private void SetColumns(SqlCollection<SqlColumn> columns)
    {
      this.columns = columns;
    }
    private void SetTable(SqlTable table)
    {
      this.table = table;
    }
    private void SetCriteria(SqlConditionNode criteria)
    {
      this.criteria = criteria;
    }
    /// <summary>
    /// Only SqlCriteria and SqlCondition produce output; any other expression writes nothing. A
    /// condition becomes an $and or $or array with its left side at key "0" and its right at "1",
    /// each recursed. So an OR node whose left child is an AND node nests the $and array inside
    /// element "0" of the $or array.
    /// </summary>
    protected internal void WriteExpression(gwu writer, SqlExpression expression)
    {
      if (expression is SqlCriteria)
      {
        WriteCriteria(writer, (SqlCriteria)expression);
      }
      else
      {
        if (expression is SqlCondition)
        {
          SqlCondition condition = (SqlCondition)expression;
          System.String operatorName = MongoQueryBuilder.QueryHelper.GetLogicalOperator(condition.GetLogicOp());
          writer.n(operatorName, 4);
          writer.n("0", 3);
          this.WriteExpression(writer, condition.GetLeft());
          writer.T();
          writer.n("1", 3);
          this.WriteExpression(writer, condition.GetRight());
          writer.T();
          writer.T();
        }
      }
    }
  }
}
