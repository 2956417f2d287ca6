using System;
using EvdeFenODBCDA;
using EvdeFenODBCDA.ISV;
namespace BigQueryConnector
{
    /// <summary>
    /// Utility class for writing values in specific field order
    /// </summary>
    internal sealed class FieldPathMapper
    {
        /// <summary>
        /// Table of expressions indexed by field name
        /// </summary>
        private NameMap<string, string> values = null;

        /// <summary>
        /// Application schema for current table
        /// </summary>
        private TableSchema table = null;

        /// <summary>
        /// Field depth
        /// </summary>
        private int[] depths = null;

        /// <summary>
        /// Field order
        /// </summary>
        private NameMap<String, int> rootIndexes = null;

        /// <summary>
        /// Field name order
        /// </summary>
        private ConditionBatch<String> rootNames = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="table"></param>
        public FieldPathMapper(TableSchema table)
        {
            values = new NameMap<string, string>();
            this.table = table;

            /* set up field depth */
            depths = new int[((ItemList<ColumnRecord>)this.table).r()];
            for (int c = 0; c < ((ItemList<ColumnRecord>)this.table).r(); c++)
            {
                String name = this.table.h(c);
                depths[c] = GetDepth(name);
            }

            /* set up orderings */
            rootIndexes = new NameMap<string, int>();
            for (int c = 0; c < ((ItemList<ColumnRecord>)this.table).r(); c++)
            {
                String name = this.table.h(c);
                String rootname = GetRootName(name);
                if (rootIndexes.ContainsKey(rootname))
                {
                    continue;
                }
                else
                {
                    rootIndexes.X(rootname, c);
                }
            }

            /* dummy entries will be sorted and sent to final expression */
            rootNames = new ConditionBatch<string>();
        }

        /// <summary>
        /// Write out a list of names in order to be used
        /// </summary>
        /// <param name="func"></param>
        /// <param name="alter"></param>
        public void WriteColumnNames(ExpressionList<ColumnExpr> func, IndentBuilder alter)
        {
            rootNames.Clear();

            NameMap<string, string> cols = new NameMap<string, string>();

            /* lookup root names */
            using (Cursor2<ColumnExpr> cursor = func.O())
            {
                while (cursor.MoveNext())
                {
                    ColumnExpr c = cursor.Current;
                    String name = table.X(c.p());
                    String rootname = GetRootName(name);
                    if (cols.ContainsKey(rootname))
                    {
                        continue;
                    }

                    rootNames.Add(rootname);
                    if (cols.f() > 0)
                    {
                        alter.YH(", ");
                    }
                    cols.X(rootname, rootname);
                    alter.YH("`").YH(rootname).YH("`");
                }
            }
        }

        /// <summary>
        /// Clear the expression list
        /// </summary>
        public void ClearValues()
        {
            values.Clear();
        }

        /// <summary>
        /// Add a new expression to the finale generated
        /// </summary>
        /// <param name="name"></param>
        /// <param name="val"></param>
        public void SetValue(String name, String val)
        {
            name = table.X(name);
            values.X(name, val);
        }

        /// <summary>
        /// Write the expression string in sorted order
        /// </summary>
        /// <param name="so_far"></param>
        public void WriteNestedValues(IndentBuilder so_far)
        {
            bool bool_started = false;

            int cur_depth = 0;

            /* for each root name, write subtype fields */
            using (SetCursor<String> cursor = rootNames.N())
            {
                while (cursor.MoveNext())
                {
                    String rootname = cursor.Current;
                    String rootdot = rootname + ".";

                    /* lookup first occurrence in schema */
                    int colindex = rootIndexes.X(rootname);

                    int open = 0;
                    while (colindex < ((ItemList<ColumnRecord>)table).r())
                    {
                        /* check for one of the sub types for this root name */
                        String name = table.h(colindex);
                        if (name.Equals(rootname) || name.StartsWith(rootdot))
                        {
                            cur_depth = depths[colindex];
                            if (cur_depth > open)
                            {
                                /* append open parentheses for nested expressions */
                                if (bool_started)
                                {
                                    so_far.YH(", ");
                                }
                                while (cur_depth > open)
                                {
                                    open++;
                                    so_far.YH("(");
                                }
                            }
                            else if (cur_depth < open)
                            {
                                /* close parentheses up to the correct level for next column */
                                while (cur_depth < open)
                                {
                                    open--;
                                    so_far.YH(")");
                                }
                                so_far.YH(",");
                            }
                            else
                            {
                                /* still in current nesting, just add separator */
                                if (bool_started)
                                {
                                    so_far.YH(", ");
                                }
                            }

                            /* write expression or null */
                            if (values.ContainsKey(name))
                            {
                                so_far.YH(values.X(name));
                            }
                            else
                            {
                                so_far.YH("NULL");
                            }

                            colindex++;
                            bool_started = true;
                        }
                        else
                        {
                            break;
                        }
                    }

                    /* close all open parentheses */
                    while (open > 0)
                    {
                        open--;
                        so_far.YH(")");
                    }
                }
            }
        }

        /// <summary>
        /// Strip subtype annotation from a field name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private String GetRootName(String name)
        {
            int split_index = name.IndexOf('.');
            if (split_index == -1)
            {
                return name;
            }
            else
            {
                return name.Substring(0, split_index);
            }
        }

        /// <summary>
        /// Locate depth of subtype encoding
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private int GetDepth(String name)
        {
            int count = 0;
            int split_index = name.IndexOf('.');

            while (split_index != -1)
            {
                count++;

                split_index = name.IndexOf('.', split_index + 1);
            }

            return count;
        }
    }
}
