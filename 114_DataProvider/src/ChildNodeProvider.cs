namespace DataProvider
{
    using System;

    /// <summary>
    ///  Reads the column schema of a collection from its documents.
    /// </summary>
    internal sealed class ChildNodeProvider : SchemaReader
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="ChildNodeProvider" /> class.
        /// </summary>
        /// <param name="b">
        ///  The connection.
        /// </param>
        /// <param name="d">
        ///  The name.
        /// </param>
        protected internal ChildNodeProvider(MongoConnection2 b, string d) : base(b, d)
        {
        }

        /// <summary>
        ///  Gets the collection of <see cref="ColumnInfo" />
        ///  associated with the table.
        /// </summary>
        /// <param name="b">
        ///  The table.
        /// </param>
        /// <param name="d">
        ///  The collection.
        /// </param>
        /// <returns>
        ///  A collection of <see cref="ColumnInfo" />
        ///  associated with the table.
        /// </returns>
        protected internal override ColumnInfo[] ReadRows(string b, string d)
        {
            CommandBase e;
            // An already assigned Handler takes the place of a new executor, so the same command
            // object is used for both the fetch and the schema.
            if (Handler != null)
            {
                e = Handler;
            }
            else
            {
                e = new QueryExecutor2(Context, b, d);
            }

            ServerDirectory g = BuildServerDirectory(e, d);
            ItemList<ColumnInfo> h = SchemaReader.CreateColumnsFromSchema(g, DatabaseName, b);
            // When sampling found no fields, because the collection is empty or the fetch failed,
            // a single identifier column is added so the result is never empty.
            if (0 == h.G())
            {
                ServerScorer j = new ServerScorer(SchemaReader.EscapeString("_id", Options.T), true);
                // Counts one occurrence in bucket 7 of the scorer, which gives the default column
                // its type.
                j.Buckets[7]++;
                h.Add(SchemaReader.ColumnFactory.CreateColumn(0, DatabaseName, b, d, j));
            }

            ColumnInfo[] m = h.M(typeof(ColumnInfo));
            return m;
        }

        /// <summary>
        ///  Gets the collection of <see cref="ColumnInfo" />
        ///  for the expressions of the specified <see cref="CacheScope" />.
        /// </summary>
        /// <param name="b">
        ///  The table.
        /// </param>
        /// <param name="d">
        ///  The <see cref="CacheScope" />.
        /// </param>
        /// <returns>
        ///  A collection of <see cref="ColumnInfo" />.
        /// </returns>
        protected internal override ColumnInfo[] ReadRowsWithFilter(string b, object d)
        {
            // The cast throws InvalidCastException if the caller passes anything other than a
            // CacheScope.
            CacheScope e = (CacheScope)d;
            Collection<ColumnDefinition> g = e.it();
            TableRef h = e.ic();
            CommandBase j;
            if (Handler != null)
            {
                j = Handler;
            }
            else
            {
                j = new QueryExecutor2(Context, b, h.A(), g);
            }

            ServerDirectory m = BuildServerDirectory(j, h.A());
            // Unlike ReadRows, this path adds no default column, so a query that returns nothing
            // can give an empty array.
            ItemList<ColumnInfo> o = SchemaReader.CreateColumnsFromValues(DatabaseName, b, g, h, m);
            ColumnInfo[] t = o.M(typeof(ColumnInfo));
            return t;
        }

        /// <summary>
        ///  Gets the new <see cref="ServerDirectory"/>
        ///  for the specified parameters.
        /// </summary>
        /// <param name="b">
        ///  The command.
        /// </param>
        /// <param name="d">
        ///  The top level collection.
        /// </param>
        /// <returns>
        ///  The new <see cref="ServerDirectory" />
        ///  for the specified parameters.
        /// </returns>
        private ServerDirectory BuildServerDirectory(CommandBase b, string d)
        {
            // Starts as an empty list so that a failed fetch still yields a directory for the
            // collection, just with no fields.
            ItemList<QueryNode> e = new ItemList<QueryNode>();
            try
            {
                e = b.FetchResults();
            }
            catch (Exception g)
            {
                // A fetch error is logged and swallowed rather than rethrown, so schema discovery
                // goes on with zero sample documents.
                Context.Log(NameUtil.Ag(g), 0);
            }

            ServerDirectory h = new ServerDirectory(d);
            using (Cursor<QueryNode> w = e.u())
            {
                while (w.MoveNext())
                {
                    QueryNode j = w.Current;
                    for (int m = 0; m < j.Children.G(); m++)
                    {
                        QueryNode o = j.Children.iJ(m);
                        // A child whose Offset is 4 goes through the array path so that types
                        // nested inside arrays are recorded; every other child is recorded as a
                        // plain field.
                        if (4 == o.Offset)
                        {
                            CollectArrayFieldTypes(h, o);
                        }
                        else
                        {
                            CollectFieldTypes(h, o, Options.L);
                        }
                    }
                }
            }

            ServerDirectory t = h;
            return t;
        }
    }
}
