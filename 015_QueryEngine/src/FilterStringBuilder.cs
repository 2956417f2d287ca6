namespace QueryEngine
{
    /// <summary>
    /// Builds a native filter string from a filter tree.
    /// </summary>
    internal class FilterStringBuilder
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
        /// Recursive filter builder method.
        /// </summary>
        /// <param name="a">The node being traversed.</param>
        /// <param name="c">Whether to invert the current logic or not.</param>
        /// <returns>The filter for the node, or null.</returns>
        protected internal virtual string BuildFilter(ITerm a, bool c)
        {
            TextBuilder d = new TextBuilder();

            if (a is IPairTerm)
            {
                IPairTerm e = (IPairTerm)a;
                d.Append("(");
                string g = this.BuildFilter(e.GetLeft(), c);
                string i = this.BuildFilter(e.GetRight(), c);
                FilterOperator2 j = e.GetOperator();

                if (j == FilterOperator2.And)
                {
                    if (g == null && i == null)
                    {
                        return null;
                    }
                    if (g == null)
                    {
                        d.Append(i);
                    }
                    else if (i == null)
                    {
                        d.Append(g);
                    }
                    else
                    {
                        d.Append(g).Append(" AND ").Append(i);
                    }
                }
                else if (j == FilterOperator2.Or)
                {
                    if (g == null || i == null)
                    {
                        return null;
                    }
                    d.Append(g).Append(" OR ").Append(i);
                }
                else
                {
                    return null;
                }
                d.Append(")");
            }
            else if (a is IWrapTerm)
            {
                string m = this.BuildFilter(((IWrapTerm)a).GetOperand(), true);
                if (m != null)
                {
                    d.Append(m);
                }
                else return m;
            }
            else if (a is ISpanTerm)
            {
                TextBuilder o = this.BuildComparison((ISpanTerm)a, c);
                if (o != null)
                {
                    d.Append(o);
                }
                else
                {
                    Pending.Add(new PendingFilter(a, Level.Hardlocal));
                }
            }
            else
            {
                Pending.Add(new PendingFilter(a, Level.Hardlocal));
            }

            return d.GetLength() == 0 ? null : d.ToString();
        }

        /// <summary>
        /// Builds a single comparison.
        /// </summary>
        /// <param name="a">The current node.</param>
        /// <param name="c">Whether to invert the comparison.</param>
        /// <returns>The comparison, or null.</returns>
        protected internal virtual TextBuilder BuildComparison(ISpanTerm a, bool c)
        {
            TextBuilder d = new TextBuilder();

            ColumnCategory e = a.GetComparison();

            string g = GetOperator(e, c);
            SchemaRequestState i = new SchemaRequestState();
            SchemaRequestState j = new SchemaRequestState();

            if (g != null && ConnectionHelper.TryResolve(a, i, j, Resolver, e, ""))
            {
                string m = i.GetCommandTarget().GetProperty("other:internalname");
                string o = BuildValues(j, i.GetCommandTarget());

                d.Append(m).Append(" ").Append(g);
                if (e != ColumnCategory.Isnull && e != ColumnCategory.Isnotnull)
                {
                    d.Append(" ").Append(o);
                }
            }

            return d.GetLength() == 0 ? null : d;
        }

        /// <summary>
        /// Serializes a result's value.
        /// </summary>
        /// <param name="a">The result.</param>
        /// <param name="c">The column.</param>
        /// <returns>The serialized value.</returns>
        protected internal virtual string BuildValues(SchemaRequestState a, ColumnDefinition c)
        {
            TextBuilder d = new TextBuilder();

            ItemList<string> e = a.GetCommandOptions();

            bool g = IsStringType(c); // To see if quotes are needed.
            bool i = IsDateType(c); // To see if the value needs normalizing.
            if (e == null)
            {
                string j = i ? NormalizeText(a.GetCommandText()) : a.GetCommandText();
                d.Append(g ? "'" : "").Append(g ? EscapeQuotes(j) : j).Append(g ? "'" : "");
            }
            else
            {
                d.Append("(");
                for (int m = 0; m < e.Size(); m++)
                {
                    string o = i ? NormalizeText(e.Get(m)) : e.Get(m);
                    if (m != 0)
                    {
                        d.Append(",");
                    }
                    d.Append(g ? "'" : "").Append(g ? EscapeQuotes(o) : o).Append(g ? "'" : "");
                }
                d.Append(")");
            }

            return d.ToString();
        }

        /// <summary>
        /// Compiles the filter to a string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return BuildFilter(Root, false);
            }
            catch (ConnectionException e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the comparison operator.
        /// </summary>
        /// <param name="a">The comparison.</param>
        /// <param name="c">Whether to invert.</param>
        /// <returns>The serialized operator.</returns>
        protected internal static string GetOperator(ColumnCategory a, bool c)
        {
            if (a == ColumnCategory.Eq)
            {
                return c ? "<>" : "=";
            }
            if (a == ColumnCategory.Ne)
            {
                return c ? "=" : "<>";
            }
            if (a == ColumnCategory.Le)
            {
                return c ? ">" : "<=";
            }
            if (a == ColumnCategory.Lt)
            {
                return c ? ">=" : "<";
            }
            if (a == ColumnCategory.Ge)
            {
                return c ? "<" : ">=";
            }
            if (a == ColumnCategory.Gt)
            {
                return c ? "<=" : ">";
            }
            if (a == ColumnCategory.Isnull)
            {
                return c ? "IS NOT NULL" : "IS NULL";
            }
            if (a == ColumnCategory.Isnotnull)
            {
                return c ? "IS NULL" : "IS NOT NULL";
            }
            if (a == ColumnCategory.Inset)
            {
                return c ? "NOT IN" : "IN";
            }
            if (a == ColumnCategory.Notinset)
            {
                return c ? "IN" : "NOT IN";
            }

            return null;
        }

        /// <summary>
        /// Checks whether quotes need to be added.
        /// </summary>
        /// <param name="a">The column.</param>
        /// <returns>true to add the quotes, and false otherwise.</returns>
        protected internal static bool IsStringType(ColumnDefinition a)
        {
            return a.GetTypeCode() == 16 || a.GetTypeCode() == 6 || a.GetTypeCode() == 5;
        }

        /// <summary>
        /// Normalizes the value text.
        /// </summary>
        /// <param name="a">The value.</param>
        /// <returns>The normalized value.</returns>
        protected internal static string NormalizeText(string a)
        {
            DateTimeValue tokenizer = DateTimeValue.Parse(a, false, true);
            string escaped = tokenizer.Format("");
            return escaped;
        }

        /// <summary>
        /// Doubles the single quotes in a value that is placed between quotes.
        /// </summary>
        /// <param name="a">The value.</param>
        /// <returns>The value with its quotes doubled.</returns>
        private static string EscapeQuotes(string a)
        {
            return a == null ? a : a.Replace("'", "''");
        }

        /// <summary>
        /// Checks whether the value needs normalizing.
        /// </summary>
        /// <param name="a">The column.</param>
        /// <returns>true to normalize, and false otherwise.</returns>
        protected internal static bool IsDateType(ColumnDefinition a)
        {
            return a.GetTypeCode() == 5 || a.GetTypeCode() == 6;
        }

    }
}
