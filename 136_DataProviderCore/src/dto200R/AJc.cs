using System;


namespace dto200R
{
    /// <summary>
    /// Tables system table
    /// </summary>
    internal sealed class AJc : AJU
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
            // True only when the provider returned by AJm.F is this class itself, not just any
            // AJU.
            return AJm.F() is AJc;
        }

        /// <summary>
        /// Determines whether the class implements the table.
        /// </summary>
        /// <param name="tables">Tables to compare schemas to.</param>
        /// <returns>true if the class implements the table; otherwise, false.</returns>
        public override bool TT(AST[] tables)
        {
            // Delegates to the shared schema comparison against this table's six-column schema.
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
            // A fresh instance is returned on each call, so providers built from the same
            // prototype share no state.
            AJc newObject = new AJc();
            newObject.core = concore;
            newObject.smartCore = smartcore;
            newObject.catalog = catalog;
            newObject.tableId = tabId;
            return newObject;
        }

        public override void fv()
        {
            // Same call as in the other system tables, with the flag passed as false.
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
            // The placeholders are filled by Bn.WT: {0} with the column list from the schema, {1}
            // with the catalog name.
            string sql = "SELECT {0} FROM {1} WHERE TableName = @p1";
            sql = Bn.WT(sql, new string[] { AJU.b(schema), catalog.b() });
            Avc parameters = new Avc();
            // The filter's table name is bound as a parameter rather than formatted into the SQL
            // text.
            parameters.Add(new AvY("@p1", 16, filter.Tk().H()));
            // A null result means no matching row, and the method then returns null instead of an
            // empty row.
            object[] testValues = AJU.s(smartCore, sql, parameters);
            if (testValues != null)
            {
                AJg result = new AJg(schema, testValues);
                // The row keeps a reference back to this provider so that AJg.t can route field
                // lookups to YI.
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
            // Names are compared with ordinal, case-sensitive Equals, so "source" would reach the
            // exception at the end.
            if (fieldName.Equals("_id"))
            {
                // _id is built from the replicate id together with the source and destination
                // names taken from the core.
                string table = AUx.j(core);
                string namesp = AUx.a((TS)core);
                return AUx.X(AUx.d(entry.r()), table, namesp);
            }
            else if (fieldName.Equals("ReplicateId"))
            {
                return AUx.d(entry.r());
            }
            else if (fieldName.Equals("Source"))
            {
                return AUx.j(core);
            }
            else if (fieldName.Equals("Destination"))
            {
                return AUx.a((TS)core);
            }
            else if (fieldName.Equals("Query"))
            {
                // Query, _id and ReplicateId all come from the filter stored on the row, not from
                // the selected columns.
                return QueryToString(entry.r());
            }
            else if (fieldName.Equals("LastModTime"))
            {
                // The w indices follow the schema order: 0 is TableName, so LastModTime is at 1
                // and AffectedRows at 5.
                return entry.w[1];
            }
            else if (fieldName.Equals("LastRunTime"))
            {
                return entry.w[2];
            }
            else if (fieldName.Equals("Status"))
            {
                return entry.w[3];
            }
            else if (fieldName.Equals("Info"))
            {
                return entry.w[4];
            }
            else if (fieldName.Equals("AffectedRows"))
            {
                return entry.w[5];
            }
            else if (fieldName.Equals("Other"))
            {
                // This table has no Other column, so the field always reads as null here.
                return null;
            }
            // Any name not listed above fails here, including schema names such as TableName.
            throw new Exception("Unknown status table field.");
        }

        /// <summary>
        /// Extracts a string representation of the specified query.
        /// </summary>
        /// <param name="filter">Filter to extract query from.</param>
        /// <returns>String representation of the sepecified query.</returns>
        private static string QueryToString(AfB filter)
        {
            // Works on a copy from TI, so resetting it with V leaves the caller's filter
            // unchanged.
            AfB newFilter = (AfB)filter.TI();
            // Replaces that part of the copy with an empty list, so the resulting text does not
            // depend on it.
            newFilter.V(new AOn<AOw>());
            return AUx.G(AUx.r(newFilter));
        }

        /// <summary>
        /// AJc
        /// </summary>
        public AJc()
        {
        }

        /// <summary>
        /// Gets the array of schema define classes
        /// </summary>
        private static AST[] schema = new AST[]{
										   
										   new AST(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, null),
										   new AST(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
										   new AST(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
										   new AST(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
										   new AST(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
										   new AST(6, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null)
									   };
    }
}
