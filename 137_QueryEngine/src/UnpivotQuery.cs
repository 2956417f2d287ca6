/*
 * Turns a row's listed columns into rows of two columns, a value column and a name column. The
 * first two function arguments name those output columns, and the rest name the source columns.
 * LoadColumns builds the schema from the source columns' type, which must match across all of
 * them. OpenCursor pairs each unpivot column name with the value at the same position from
 * ExecuteBase through a ResultCursor.
 */
using System;

namespace QueryEngine
{
    internal sealed class UnpivotQuery : TableFunctionSource
    {
        private ItemList<string> unpivotColumns;

        private ItemList<string> outputNames;

        /// <summary>
        /// Length of the longest unpivot column name; it becomes the width of the name column.
        /// </summary>
        private int maxNameLength = 0;

        public UnpivotQuery(AggregateTerm function, IExpression parent, ItemList<TableInfo> tables) : base(function.n(), parent)
        {
            ParseArguments(function);
        }

        private void ParseArguments(AggregateTerm function)
        {
            unpivotColumns = new ItemList<string>();
            outputNames = new ItemList<string>();
            IExpressionEnumerator<Expr> enumerator = function.V().fr();
            try
            {
                while (enumerator.MoveNext())
                {
                    Expr argument = enumerator.Current;
                    // Example: the arguments val, col, a, bb, ccc give output names val and col,
                    // unpivot columns a, bb and ccc, and maxNameLength 3.
                    if (outputNames.CountItems() < 2)
                    {
                        outputNames.Add(((Expression)argument).e());
                        continue;
                    }
                    string name = ((Expression)argument).e();
                    if (name.Length > maxNameLength)
                    {
                        maxNameLength = name.Length;
                    }
                    unpivotColumns.Add(name);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        public override void Swap(ExpressionNode2 first, ExpressionNode2 second)
        {
            // A second column named like either output column is not passed to the base Swap,
            // while a null second always is.
            if (second == null || !IdentifierUtil.NamesEqual(second.GetName(), outputNames.GetAt(0)) && !IdentifierUtil.NamesEqual(second.GetName(), outputNames.GetAt(1)))
            {
                base.Swap(first, second);
            }
        }

        protected override void DescribeSchema(IQueryContext context)
        {
        }

        protected override IColumnInfo[] LoadColumns()
        {
            IExpression[] keys = GetBaseKeys();
            IColumnInfo[] columns = null;
            if (keys is null || keys.Length == 0)
            {
                throw new System.Exception("Unpivot columns should be specified.");
            }
            // The first source column fixes the type and shapes column 0; every later column must
            // carry the same type code or the call throws.
            int dataType = int.MaxValue;
            foreach (IExpression key in keys)
            {
                int index = 0;
                foreach (IExpression part in key.GetPath())
                {
                    IColumnInfo column = part.GetRange(part.GetWeight(), index);
                    if (columns is null)
                    {
                        dataType = column.mm();
                        columns = new IColumnInfo[2];
                        columns[0] = new ColumnDefinition3(GetLevel(), column.mw(), column.mK(), GetName(), GetName(), outputNames.GetAt(0), outputNames.GetAt(0), column.mm(), column.mX(), column.mr(), column.mv(), column.mG(), column.mN(), column.mZ(), column.Xa(), column.XE(), column.Xl(), column.Xy(), column.Xi(), null, null, null);
                        // The name column uses type code 16 and width maxNameLength, matching the
                        // constants ResultCursor yields for names.
                        columns[1] = new ColumnDefinition3(GetLevel(), "", "", GetName(), GetName(), outputNames.GetAt(1), outputNames.GetAt(1), 16, 0, maxNameLength, 0, 0, false, false, false, true, true, false, false, null, null, null);
                    }
                    else if (column.mm() != dataType)
                    {
                        throw new System.Exception("Incomparable type of unpivot columns.");
                    }
                    index++;
                }
            }
            return columns;
        }

        protected override DataReader OpenCursor(IRow row)
        {
            // ResultCursor returns the value at ordinal 0 and the unpivot column name at other
            // ordinals, matched row by row by position.
            DataReader reader = new ResultCursor(unpivotColumns, ExecuteBase(row), GetColumns());
            return reader;
        }

        protected override IValueNode ReadValue(DataReader reader, int ordinal)
        {
            // Both of ResultCursor's ordinals yield value nodes, so the result is cast directly.
            IValueNode value = (IValueNode)reader.GetValue(ordinal);
            return value;
        }
    }
}
