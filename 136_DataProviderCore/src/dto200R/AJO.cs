/*
 * Reads and writes rows of a status table through smartCore, each row holding the eleven columns
 * described by the static schema a. Calling AT on any instance yields a configured provider; fS
 * creates the table, me looks up one row by the column named in tableId.g, and Tf and Th write a
 * whole row. Rows come back as AJg objects linked to this provider, so their field reads by name
 * run through YI, which maps names to positions in the same order as a. Tf and Th pull values by
 * name from the entry they are given, so they can store rows produced by other providers.
 */
using System;


namespace dto200R
{
    /// <summary>
    /// Status system table
    /// </summary>
    internal sealed class AJO : AJU
    {
        private QY core;
        private Oh smartCore;
        private AfI catalog;
        /// <summary>
        /// tableId.g names the lookup column: me filters on it, and Th picks its WHERE column by
        /// whether it reads ReplicateId.
        /// </summary>
        private Ape tableId;

        /// <summary>
        /// Determines whether the current table provider is of this type.
        /// </summary>
        /// <returns>true if the current table provider is of this type; otherwise, false.</returns>
        public override bool fk()
        {
            // Tests the type of the provider that AJm.F() returns, not this instance, so every AJO
            // gives the same answer.
            return AJm.F() is AJO;
        }

        /// <summary>
        /// Determines whether the class implements the table.
        /// </summary>
        /// <param name="tables">Tables to compare schemas to.</param>
        /// <returns>true if the class implements the table; otherwise, false.</returns>
        public override bool TT(AST[] tables)
        {
            // Matching is decided by AJU.L against the static schema a alone, so no instance field
            // affects it.
            return AJU.L(a, tables);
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
            // The receiver's own fields are neither read nor copied; only the arguments configure
            // the new provider.
            AJO newObject = new AJO();
            newObject.core = concore;
            newObject.smartCore = smartcore;
            newObject.catalog = catalog;
            newObject.tableId = tabId;
            return newObject;
        }

        /// <summary>
        /// Sets up database schema
        /// </summary>
        public override void fS()
        {
            // One column definition per schema entry, in schema order, so the created table's
            // columns line up with the positions YI reads.
            AOn<AgY> db = new AOn<AgY>();
            for (int i = 0; i < a.Length; i++)
            {
                db.Add(Apw.L(a[i]));
            }
            AgS table = new AgS(null);
            table.s(db);
            table.gp(catalog);
            // The statement text comes from the generator registered under "Sqlite", not from
            // AOD.s() as in Tf and Th.
            string sql = AOD.V("Sqlite").Qg(table);
            Tp tx = null;
            vk uper = null;
            try
            {
                // The statement runs with no parameters; AR and AU each return an object that the
                // finally block releases.
                uper = this.smartCore.AR(new Avh(AfA.o(sql), 1));
                tx = this.smartCore.AU(uper, null, 0);
            }
            finally
            {
                // Cleanup runs whether or not execution failed: tx first, then uper, the reverse
                // of how they were obtained. Each release swallows its own exception, so one
                // failing release neither skips the next nor replaces an exception already leaving
                // the try block.
                if (tx != null)
                {
                    try
                    {
                        tx.YY();
                    }
                    catch (Exception) { }
                }
                if (uper != null)
                {
                    try
                    {
                        uper.cn();
                    }
                    catch (Exception) { }
                }
            }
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
            // The column list from AJU.b(a), the catalog name and the filter column tableId.g are
            // spliced into the text; only the compared value travels as a parameter.
            string sql = "SELECT {0} FROM {1} WHERE {2} = @p1";
            sql = Bn.WT(sql, new string[] { AJU.b(a), catalog.b(), tableId.g });
            // query is the replicate id string taken from the filter; newquery passes it to AUx.X
            // with sorter and layout in the same positions where AJB and AJc pass source and
            // destination when they build an _id value.
            string query = AUx.d(filter);
            string newquery = AUx.X(query, sorter, layout);
            Avc parameters = new Avc();
            // A ReplicateId lookup binds the bare filter string, any other lookup column (such as
            // _id) binds the combined one. Example: with tableId.g equal to ReplicateId, sorter
            // and layout play no part in the lookup.
            if (Bn.xo(tableId.g, "ReplicateId"))
            {
                parameters.Add(new AvY("@p1", 16, query));
            }
            else
            {
                parameters.Add(new AvY("@p1", 16, newquery));
            }

            // AJU.s yields one row's values or null; null passes straight through as the no-match
            // result.
            object[] testValues = AJU.s(this.smartCore, sql, parameters);
            if (testValues != null)
            {
                // The row keeps this provider and the filter, so later reads by field name resolve
                // through YI below.
                AJg result = new AJg(a, testValues);
                result.X(this);
                result.P(filter);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Inserts a new record into the database
        /// </summary>
        /// <param name="newEntry">Entry to add to database</param>
        public override void Tf(AJg newEntry)
        {
            // Column i is assigned placeholder @p(i+1), so the eleven columns use @p1 to @p11 in
            // schema order. Each value comes from newEntry.t, which asks whichever provider
            // created the entry, so an entry from another table provider is translated into this
            // schema column by column.
            AOn<AgU> sets = new AOn<AgU>();
            Avc parameters = new Avc();
            for (int i = 0; i < a.Length; i++)
            {
                sets.Add(new Agn(a[i].a(), new Afz("@p" + (i + 1))));
                parameters.Add(new AvY("p" + (i + 1), a[i].H(), newEntry.t(a[i].a())));
            }
            AOD generator = AOD.s();
            generator.t(AOg.Q);

            ATA command = new ATA(null);
            command.gp(catalog);
            command.gx(sets);

            // Same acquire-and-release pattern as fS, except that the column parameters are passed
            // to AU.
            Tp tx = null;
            vk uper = null;
            try
            {
                Avh uperArgs = new Avh(AfA.o(generator.Qg(command)), 1);
                uper = this.smartCore.AR(uperArgs);
                tx = this.smartCore.AU(uper, parameters, 0);
            }
            finally
            {
                if (tx != null)
                {
                    try
                    {
                        tx.YY();
                    }
                    catch (Exception) { }
                }
                if (uper != null)
                {
                    try
                    {
                        uper.cn();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Updates an existing record in the database
        /// </summary>
        /// <param name="newEntry">Entry to write to database</param>
        public override void Th(AJg newEntry)
        {
            AOn<AgU> fields = new AOn<AgU>();
            Avc parameters = new Avc();

            // The SET list rewrites every column, key columns included, from the entry's own
            // values.
            for (int i = 0; i < a.Length; i++)
            {
                fields.Add(new Agn(a[i].a(), new Afz("@p" + (i + 1))));
                parameters.Add(new AvY("p" + (i + 1), a[i].H(), newEntry.t(a[i].a())));
            }

            Agh set = null;
            AST keyfield = a[0];
            AST sourcefield = a[1];
            // ReplicateId lookups match the row on a[1], every other lookup on the key a[0]. The
            // placeholder in the condition and the name of its parameter are both computed from
            // parameters.G() before the new parameter is added, so the two names agree.
            if (Bn.xo(tableId.g, "ReplicateId"))
            {
                set = new Agh((Agm)new Agn(sourcefield.a()), ABe.Equal, (Agm)new Afz("@p" + (parameters.G() + 1)));
                parameters.Add(new AvY("p" + (parameters.G() + 1), sourcefield.H(), newEntry.t(sourcefield.a())));
            }
            else
            {
                set = new Agh((Agm)new Agn(keyfield.a()), ABe.Equal, (Agm)new Afz("@p" + (parameters.G() + 1)));
                parameters.Add(new AvY("p" + (parameters.G() + 1), keyfield.H(), newEntry.t(keyfield.a())));
            }

            AOD generator = AOD.s();
            generator.t(AOg.Q);

            // The command carries the catalog, the assignments and the condition; Qg turns it into
            // statement text when the statement is prepared below.
            AfD command = new AfD(null);
            command.gp(catalog);
            command.gx(fields);
            command.ge(set);

            // Released as in fS and Tf: tx before uper, each release guarded on its own.
            Tp tx = null;
            vk uper = null;
            try
            {
                Avh uperArgs = new Avh(AfA.o(generator.Qg(command)), 1);
                uper = this.smartCore.AR(uperArgs);
                tx = this.smartCore.AU(uper, parameters, 0);
            }
            finally
            {
                if (tx != null)
                {
                    try
                    {
                        tx.YY();
                    }
                    catch (Exception) { }
                }
                if (uper != null)
                {
                    try
                    {
                        uper.cn();
                    }
                    catch (Exception) { }
                }
            }
        }


        /// <summary>
        /// Gets the value of the specified field for this entry.
        /// </summary>
        /// <param name="fieldName">The name of the field for which to retrieve the value.</param>
        /// <param name="entry">The entry to get the value for.</param>
        /// <returns>Object representing the specified field.</returns>
        public override object YI(string fieldName, AJg entry)
        {
            // Indexes follow the order of a, schema position minus one; for example Status is
            // position 8 and reads w[7]. Reordering the schema means updating every index here,
            // and any name not listed throws.
            if (fieldName.Equals("_id"))
            {
                return entry.w[0];
            }
            else if (fieldName.Equals("ReplicateId"))
            {
                return entry.w[1];
            }
            else if (fieldName.Equals("Source"))
            {
                return entry.w[2];
            }
            else if (fieldName.Equals("Destination"))
            {
                return entry.w[3];
            }
            else if (fieldName.Equals("Query"))
            {
                return entry.w[4];
            }
            else if (fieldName.Equals("LastModTime"))
            {
                return entry.w[5];
            }
            else if (fieldName.Equals("LastRunTime"))
            {
                return entry.w[6];
            }
            else if (fieldName.Equals("Status"))
            {
                return entry.w[7];
            }
            else if (fieldName.Equals("Info"))
            {
                return entry.w[8];
            }
            else if (fieldName.Equals("AffectedRows"))
            {
                return entry.w[9];
            }
            else if (fieldName.Equals("Other"))
            {
                return entry.w[10];
            }
            throw new Exception("Unknown status table field.");
        }

        /// <summary>
        /// AJO
        /// </summary>
        public AJO()
        {
        }

        /// <summary>
        /// Gets the array of schema define classes
        /// </summary>
        protected internal static AST[] a = new AST[]{
														   
														 new AST(1, "", "", "", "", "_id", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(2, "", "", "", "", "ReplicateId", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(3, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(4, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(5, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(6, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(7, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(8, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(9, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null),
														 new AST(10, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, null),
														 new AST(11, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, null)
													 };
    }
}
