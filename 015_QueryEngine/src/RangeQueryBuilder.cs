namespace QueryEngine
{
    /// <summary>
    /// Builds a native search filter, including date ranges, from a filter tree.
    /// </summary>
    internal class RangeQueryBuilder
    {
        /// <summary>
        /// Resolves the columns referenced by the filter.
        /// </summary>
        protected internal readonly ColumnSet Resolver;

        /// <summary>
        /// Contains the top node of the filter tree.
        /// </summary>
        private readonly ITerm Root;

        /// <summary>
        /// Contains the filter nodes that must be applied locally.
        /// </summary>
        private ItemList<PendingFilter> Pending;

        /// <summary>
        /// Builds the actual filter from the expression.
        /// </summary>
        /// <param name="c">The node in the query that is currently being parsed.</param>
        /// <returns>The native filter for the node, or null.</returns>
        protected internal virtual string BuildFilter(ITerm c)
        {
            TextBuilder d = new TextBuilder();

            if (c is IPairTerm)
            {
                IPairTerm g = (IPairTerm)c;
                d.Append("(");
                string i = this.BuildFilter(g.GetLeft());
                string m = this.BuildFilter(g.GetRight());
                FilterOperator2 o = g.GetOperator();

                if (o == FilterOperator2.And)
                {
                    if (i == null && m == null)
                    {
                        return null;
                    }
                    if (i == null)
                    {
                        d.Append(m);
                    }
                    else if (m == null)
                    {
                        d.Append(i);
                    }
                    else
                    {
                        d.Append(i).Append(" AND ").Append(m);
                    }
                }
                else if (o == FilterOperator2.Or)
                {
                    if (i == null || m == null)
                    {
                        return null;
                    }
                    d.Append(i).Append(" OR ").Append(m);
                }
                else
                {
                    return null;
                }
                d.Append(")");
            }
            else if (c is ISpanTerm)
            {
                TextBuilder p = this.BuildComparison((ISpanTerm)c);
                if (p != null)
                {
                    d.Append(p);
                }
                else
                {
                    Pending.Add(new PendingFilter(c, Level.Hardlocal));
                }
            }
            else
            {
                Pending.Add(new PendingFilter(c, Level.Hardlocal));
            }

            return d.GetLength() == 0 ? null : d.ToString();
        }

        /// <summary>
        /// Builds a single comparison.
        /// </summary>
        /// <param name="c">The current node.</param>
        /// <returns>The comparison, or null.</returns>
        protected internal TextBuilder BuildComparison(ISpanTerm c)
        {
            TextBuilder d = new TextBuilder();

            ColumnCategory g = c.GetComparison();
            SchemaRequestState i = new SchemaRequestState();
            SchemaRequestState m = new SchemaRequestState();

            if (ConnectionHelper.TryResolve(c, i, m, Resolver, g, ""))
            {
                int o = i.GetCommandTarget().GetTypeCode();
                if (!IsSupported(g, o, i.GetCommandTarget().IsUnsearchable()))
                {
                    return null;
                }

                string p = i.GetCommandTarget().GetProperty("other:internalname");
                string s = BuildValues(m, o, g);

                d.Append(p).Append(":").Append(s);
            }

            return d.GetLength() == 0 ? null : d;
        }

        /// <summary>
        /// Evaluates the data type and comparison operator to determine compatibility
        /// with the native search operators.
        /// </summary>
        /// <param name="c">The comparison operator in the filter.</param>
        /// <param name="d">The native column type.</param>
        /// <param name="g">Whether the column is unsearchable.</param>
        /// <returns>true to allow, and false otherwise.</returns>
        protected internal bool IsSupported(ColumnCategory c, int d, bool g)
        {
            if (d == 16 || g)
            {
                return c == ColumnCategory.Eq || c == ColumnCategory.Inset;
            }
            if (d == 6)
            {
                switch (c)
                {
                    case ColumnCategory.Eq:
                    case ColumnCategory.Inset:
                    case ColumnCategory.Le:
                    case ColumnCategory.Lt:
                    case ColumnCategory.Ge:
                    case ColumnCategory.Gt:
                        return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Builds the value of the native filter fragment. The value might
        /// have alternates if IN (x,y) was used.
        /// </summary>
        /// <param name="c">The result holding the value.</param>
        /// <param name="d">The native column type.</param>
        /// <param name="g">The comparison operator.</param>
        /// <returns>The serialized native search value.</returns>
        protected internal string BuildValues(SchemaRequestState c, int d, ColumnCategory g)
        {
            TextBuilder i = new TextBuilder();

            if (c.GetCommandOptions() != null)
            {
                bool m = d == 6;
                for (int o = 0; o < c.GetCommandOptions().Size(); o++)
                {
                    string p = c.GetCommandOptions().Get(o);
                    if (o != 0)
                    {
                        i.Append(" OR ");
                    }
                    i.Append("\"").Append(m ? FormatDate(p, false, false) : p).Append("\"");
                }
            }
            else if (d == 6)
            {
                string s = c.GetCommandText();
                if (g == ColumnCategory.Gt)
                {
                    i.Append("[").Append(FormatValue(s, d, true, true)).Append(" TO ").Append("*]");
                }
                else if (g == ColumnCategory.Ge)
                {
                    i.Append("[").Append(FormatValue(s, d, true, false)).Append(" TO ").Append("*]");
                }
                else if (g == ColumnCategory.Le)
                {
                    i.Append("[*").Append(" TO ").Append(FormatValue(s, d, false, false)).Append("]");
                }
                else if (g == ColumnCategory.Lt)
                {
                    i.Append("[*").Append(" TO ").Append(FormatValue(s, d, false, true)).Append("]");
                }
                else if (g == ColumnCategory.Eq)
                {
                    i.Append(FormatDate(s, false, false));
                }
            }
            else
            {
                i.Append(c.GetCommandText());
            }

            return i.ToString();
        }

        /// <summary>
        /// Compiles the filter to a string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return this.BuildFilter(Root);
            }
            catch (ConnectionException e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the value for the query, formatted as a date where needed.
        /// </summary>
        /// <param name="c">The value.</param>
        /// <param name="d">The native column type.</param>
        /// <param name="g">Whether the value is a lower bound.</param>
        /// <param name="i">Whether the value is to be adjusted.</param>
        /// <returns>The formatted value.</returns>
        private static string FormatValue(string c, int d, bool g, bool i)
        {
            if (d == 6)
            {
                return FormatDate(c, g, i);
            }
            return c;
        }

        /// <summary>
        /// Parses the date value and writes it as digits.
        /// </summary>
        /// <param name="c">The value to format.</param>
        /// <param name="d">Whether to move forward (true) or back (false) a day.</param>
        /// <param name="g">Whether to adjust by a day.</param>
        /// <returns>The formatted value.</returns>
        private static string FormatDate(string c, bool d, bool g)
        {
            DateTimeValue i = DateTimeValue.Parse(c, false, true);

            DateTimeValue m = i.Clone();

            if (g)
            {
                i.AddDays(d ? 1 : -1);
            }

            TextBuilder o = new TextBuilder();
            o.Append(m.GetYear())
                .Append(PadTwo(m.GetMonth()))
                .Append(PadTwo(m.GetDay()))
                .Append(PadTwo(m.GetHour()))
                .Append(PadTwo(m.GetMinute()))
                .Append(PadTwo(m.GetSecond()));
            string p = o.ToString();

            return p;
        }

        /// <summary>
        /// Pads a number to two digits.
        /// </summary>
        /// <param name="c">The number.</param>
        /// <returns>The padded text.</returns>
        private static string PadTwo(int c)
        {
            string d = c + "";
            string g = d.Length == 1 ? "0" + d : d;
            return g;
        }

    }
}
