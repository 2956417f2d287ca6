/*
 * Builds a query model for each statement in PO and answers the base class's per-expression and
 * per-criteria checks through it. PO resolves the table name with G, builds schema U and model d,
 * and sets d's partition path from the _rid column. Pb, PT, PC and Pj then read d, so each returns
 * false when PO left d null or when its own check throws. PC and Pj also require the base check to
 * pass before asking d.
 */
namespace ehp200V
{
    using System;
    using System.Data.Odbc;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    internal class Sln : xM
    {
        protected internal Sdx d = null;
        protected internal BZ U = null;

        protected internal override xQ PO(nja statement)
        {
            string tableName;
            nYU idColumn;
            string partitionPath;
            // Any failure while building the query model is swallowed and d is cleared, so no
            // half-built or stale model stays set; every pushdown check then reports false and the
            // base class handles the work itself.
            try
            {
                tableName = G(((nlg)statement).a());
                // The table name is resolved before TM.b, so a dotted path that is not itself a
                // table maps to the schema of its outer table.
                U = TM.b(bff, null, statement.VK().F(), tableName);
                this.d = new Sdx(statement, (nMv)1, U);
                idColumn = U.h("_rid");
                // The partition path is the _rid column's "OTHER:PARTITIONPATH" value passed
                // through Sda.U. It is set on d before any check uses it.
                partitionPath = Sda.U(idColumn.VA("OTHER:PARTITIONPATH"));
                this.d.L(partitionPath);
            }
            catch (Exception)
            {
                this.d = null;
            }

            xQ result = base.PO(statement);
            return result;
        }

        /// <summary>
        /// Applies the same rule as w in Sll, but through bff. A dotted name that TM.F does not
        /// resolve keeps only the text before its first dot, and an undotted name is returned as
        /// given.
        /// </summary>
        public string G(string name)
        {
            nvh table;
            string result = name;
            bool noDot = !name.Contains(".");
            if (!noDot)
            {
                table = null;
                try
                {
                    table = TM.F(bff, name, false);
                }
                catch (CQ)
                {
                }

                noDot = !(table == null);
                if (!noDot)
                {
                    result = gYZ.x(name, 0, name.IndexOf("."));
                }
            }

            return result;
        }

        protected internal override bool Pb(nlv expression)
        {
            bool result;
            bool noQuery = (this.d == null);
            if (!noQuery)
            {
                try
                {
                    result = this.d.R(expression);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        protected internal override bool PT(nlB criteria)
        {
            bool result;
            bool noQuery = (this.d == null);
            if (!noQuery)
            {
                try
                {
                    result = this.d.p(criteria, (npr)0, (npr)0);
                }
                catch (Exception)
                {
                    // Before the failing criteria is reported as false, it is passed to U.
                    U(criteria);
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        protected internal override bool PC(nlB criteria)
        {
            bool result = false;
            bool noQuery = (this.d == null);
            if (!noQuery)
            {
                try
                {
                    // d.Et() is consulted only after base.PC accepts the criteria, so a base
                    // rejection returns false without touching d.
                    noQuery = !base.PC(criteria);
                    if (!noQuery)
                    {
                        result = this.d.Et();
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }

            return result;
        }

        protected internal override bool Pj(nlB criteria)
        {
            bool result = false;
            bool noQuery = (this.d == null);
            if (!noQuery)
            {
                try
                {
                    noQuery = !base.Pj(criteria);
                    if (!noQuery)
                    {
                        // These state changes are made only after d.J has accepted the column.
                        // Only CQ is caught here, so any other exception from this block propagates.
                        result = this.d.J(criteria);
                        if (result)
                        {
                            this.U(xM.S);
                            this.D((nBo)2);
                        }
                    }
                }
                catch (CQ)
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
