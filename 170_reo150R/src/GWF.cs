/*
 * Parses a table reference followed by a parenthesised column list, where each column may carry an
 * assigned value. The first significant token is split into schema and table at its first dot. The
 * tokens inside the parentheses are then read into two parallel lists of column names and values.
 * Any exception during parsing is reported as a syntax error.
 */
using System;

namespace reo150R
{
    internal sealed class GWF : Mz, GFv
    {
        /// <summary>
        /// Stays null unless the table token has a dot after its first character.
        /// </summary>
        private string schemaName = null;
        private string tableName = null;

        /// <summary>
        /// Index i of both lists belongs to the same column. A value is null when the column had no
        /// assignment.
        /// </summary>
        private WcG columnNames = new WcG();
        private WcG columnValues = new WcG();

        public GWF(zG tokens)
        {
            try
            {
                string text = GWY.IB(tokens);
                this.tableName = text;
                int dot;
                if (this.tableName != null)
                {
                    // Example: "s.t" gives schema s and table t, and "a.b.c" gives schema a and
                    // table "b.c". A leading dot fails the dot > 0 test, so the whole text stays
                    // the table name.
                    dot = this.tableName.IndexOf(".");
                    if (dot > 0)
                    {
                        this.schemaName = Wcz.N(this.tableName, 0, dot);
                        this.tableName = Wcz.w(this.tableName, dot + 1);
                    }
                }

                // Tokens before "(" are ignored. The first ")" ends parsing, and any tokens after
                // it are left unread.
                bool inList = false;
                while (!tokens.cn())
                {
                    text = GWY.S(tokens, true);
                    if (text.Equals("("))
                    {
                        inList = true;
                    }
                    else if (text.Equals(")"))
                    {
                        break;
                    }
                    else if (inList)
                    {
                        if (text.Equals(","))
                        {
                            continue;
                        }
                        else if (text.Equals(":"))
                        {
                            text = GWY.S(tokens, true);
                            if (text.Equals("="))
                            {
                                text = GWY.S(tokens, true);
                                if (this.columnValues.e() > 0)
                                {
                                    this.columnValues[this.columnValues.e() - 1] = text;
                                }
                                continue;
                            }
                            else
                            {
                                GFY.w("sqlSyntaxException", "Syntax error.");
                            }
                        }

                        string column = text;
                        string assigned = null;
                        // Handles a column token that already ends with a colon, as in "a:" "="
                        // "5", trimming the colon before storing the name.
                        if (column.EndsWith(":"))
                        {
                            column = Wcz.N(column, 0, column.Length - 1);
                            text = GWY.S(tokens, true);
                            if (text.Equals("="))
                            {
                                assigned = GWY.S(tokens, true);
                            }
                            else
                            {
                                GFY.w("sqlSyntaxException", "Syntax error.");
                            }
                        }
                        this.columnNames.Add(column);
                        this.columnValues.Add(assigned);
                    }
                }
            }
            catch (Exception)
            {
                // Also reached when GWY.S returns null because only zx.y tokens remain, since
                // calling Equals on null throws.
                GFY.w("sqlSyntaxException", "Syntax error.");
            }
        }

        public string U()
        {
            return this.tableName;
        }

        /// <summary>
        /// Returns the list object this parser filled, not a copy.
        /// </summary>
        public WcG T()
        {
            return columnNames;
        }

        public string gI()
        {
            return this.schemaName;
        }

        public void gn(string b)
        {
            return;
        }

        public bool go()
        {
            return true;
        }
    }
}
