using System;


namespace dto200R
{
    /// <summary>
    /// Indexes system table
    /// </summary>
    internal sealed class AJB : AJU
    {
        /// <summary>
        /// Fields stay null on instances built by the public constructor; only instances returned
        /// by AT carry them.
        /// </summary>
        private QY core;
        private Oh smartCore;
        private AfI catalog;
        private Ape tableId;

        /// <summary>
        /// Determines whether the current table provider is of this type.
        /// </summary>
        /// <returns>true if the current table provider is of this type; otherwise, false.</returns>
        public override bool fk()
        {
            // True only when the provider returned by AJm.F is this class itself.
            return AJm.F() is AJB;
        }

        /// <summary>
        /// Determines whether the class implements the table.
        /// </summary>
        /// <param name="tables">Tables to compare schemas to.</param>
        /// <returns>true if the class implements the table; otherwise, false.</returns>
        public override bool TT(AST[] tables)
        {
            return AJU.L(schema, tables);
        }

        /// <summary>
        /// Creates a new instance of the table provider.
        /// </summary>
        /// <param name="concore">The current core instance.</param>
        /// <param name="smartcore">The smart core instance.</param>
        /// <param name="catalog">The current catalog.</param>
        /// <param name="tabId">The table identifier.</param>
        /// <returns>The new table provider.</returns>
        public override AJU AT(QY concore, Oh smartcore, AfI catalog, Ape tabId)
        {
            AJB newObject = new AJB();
            newObject.core = concore;
            newObject.smartCore = smartcore;
            newObject.catalog = catalog;
            newObject.tableId = tabId;
            return newObject;
        }

        public override void fv()
        {
            Apw.L(smartCore, this.catalog, false);
        }

        /// <summary>
        /// Executes a query and returns the result.
        /// </summary>
        /// <param name="filter">The filter to apply to the results.</param>
        /// <param name="sorter">The order of the results.</param>
        /// <param name="layout">The format of the results.</param>
        /// <returns>The row containing the results, or null.</returns>
        public override AJg me(AfB filter, string sorter, string layout)
        {
            // The WHERE clause is appended below according to which of source and destination are
            // present.
            string sql = "SELECT {0} FROM {1}";
            sql = Bn.WT(sql, new string[] { AJU.b(schema), this.catalog.b() });

            Avc parameters = new Avc();
            string query = QueryToString(filter);
            // The sorter and layout arguments are reused to carry source and destination; callers
            // must pass them in that role.
            string source = sorter;	// cheat here, we know sorter is really source
            string destination = layout;	// and layout is really destination

            // if the source or destination are null, we should query IS NULL
            if (source != null && destination != null)
            {
                // A row whose Destination is null also matches here, so a default-destination row
                // satisfies a query for a specific destination.
                sql += " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
                // Parameter names lack the '@' used in the SQL and in the tables provider; both
                // forms are in use in this code.
                parameters.Add(new AvY("p1", 16, query));
                parameters.Add(new AvY("p2", 16, source));
                parameters.Add(new AvY("p3", 16, destination));
            }
            else if (source != null)
            {
                sql += " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
                parameters.Add(new AvY("p1", 16, query));
                parameters.Add(new AvY("p2", 16, source));
            }
            else
            {
                sql += " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
                parameters.Add(new AvY("p1", 16, query));
            }

            // A null result means no matching row, and the method then returns null.
            object[] testValues = AJU.s(smartCore, sql, parameters);
            if (testValues != null)
            {
                AJg result = new AJg(schema, testValues);
                result.X(this);
                result.P(filter);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Gets the value of the specified field for this entry.
        /// </summary>
        /// <param name="fieldName">The name of the field for which to retrieve the value.</param>
        /// <param name="entry">The entry to get the value for.</param>
        /// <returns>Object representing the specified field.</returns>
        public override object YI(string fieldName, AJg entry)
        {
            if (fieldName.Equals("_id"))
            {
                string table = AUx.j(core);
                string namesp = AUx.a((TS)core);
                // _id is built from the filter's replicate id plus source and destination names
                // taken from the core.
                return AUx.X(AUx.d(entry.r()), table, namesp);
            }
            else if (fieldName.Equals("ReplicateId"))
            {
                return AUx.d(entry.r());
            }
            else if (fieldName.Equals("Source"))
            {
                // Source, Destination and the later fields are read from the selected columns by
                // schema position, 0 through 8.
                return entry.w[0];
            }
            else if (fieldName.Equals("Destination"))
            {
                // A stored null Destination falls back to the core's destination name, matching
                // the IS NULL branches in the query.
                if (entry.w[1] == null)
                {
                    return AUx.a((TS)core);
                }
                else
                {
                    return entry.w[1];
                }
            }
            else if (fieldName.Equals("Query"))
            {
                return entry.w[2];
            }
            else if (fieldName.Equals("LastModTime"))
            {
                return entry.w[3];
            }
            else if (fieldName.Equals("LastRunTime"))
            {
                return entry.w[4];
            }
            else if (fieldName.Equals("Status"))
            {
                return entry.w[5];
            }
            else if (fieldName.Equals("Info"))
            {
                return entry.w[6];
            }
            else if (fieldName.Equals("AffectedRows"))
            {
                return entry.w[7];
            }
            else if (fieldName.Equals("Other"))
            {
                return entry.w[8];
            }
            // Any name not listed above fails here with an exception instead of returning null.
            throw new Exception("Unknown status table field.");
        }

        /// <summary>
        /// Extracts a string representation of the specified query.
        /// </summary>
        /// <param name="filter">Filter to extract query from.</param>
        /// <returns>String representation of the sepecified query.</returns>
        private static string QueryToString(AfB filter)
        {
            AfB newFilter = (AfB)filter.TI();
            newFilter.V(new AOn<AOw>());
            return AUx.G(AUx.r(newFilter));
        }

        /// <summary>
        /// AJB
        /// </summary>
        public AJB()
        {
        }

        /// <summary>
        /// Gets the array of schema define classes
        /// </summary>
        private static AST[] schema = new AST[]{
											   
											 new AST(1, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(2, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(3, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(4, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(5, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(6, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(7, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
											 new AST(8, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
											 new AST(9, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
										 };
    }
}
