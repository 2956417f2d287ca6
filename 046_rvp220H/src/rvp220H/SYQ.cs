namespace rvp220H {
    using System;
    using rvp220H;

    /// <summary>
    /// Generic SQL adapter: it reports no catalogs or schemas, normalises names through J, and
    /// builds and merges temp tables through Svh.
    /// </summary>
    internal class SYQ : Shu {
        public SYQ(Sgu csb)
            : base(csb) { }

        protected internal override void hv(bool enable) {
            base.hv(enable);
            duy.u(dux);
        }

        public override CSS[] aE() {
            ME();

            S(Shu.dtz, "Invoking getCatalogs()");

            // Catalogs are never listed here; callers always receive an empty array.
            CSS[] catalogs = new CSS[0];
            return catalogs;
        }

        public override Cee[] cc(string catalog) {
            ME();

            catalog = J(catalog);

            S(Shu.dtz, "Invoking getSchemas({0})", catalog);

            // Schemas are never listed either, whatever catalog is passed.
            Cee[] schemas = new Cee[0];
            return schemas;
        }

        public override CSe[] LO(string catalogName, string schemaName, string tableName) {
            catalogName = J(catalogName);
            schemaName = J(schemaName);
            tableName = J(tableName);

            CSe[] cSeArr = base.LO(catalogName, schemaName, tableName);

            return cSeArr;
        }

        public override CSv[] LG(string catalogName, string schemaName, string tableName) {
            catalogName = J(catalogName);
            schemaName = J(schemaName);
            tableName = J(tableName);

            CSv[] cSvArr = base.LG(catalogName, schemaName, tableName);

            return cSvArr;
        }

        public override CeP[] Ld(string catalogName, string schemaName, string tableName) {
            catalogName = J(catalogName);
            schemaName = J(schemaName);
            tableName = J(tableName);

            CeP[] ceP = base.Ld(catalogName, schemaName, tableName);
            return ceP;
        }

        public override Can LQ(SdX cSc, etK cPo, Cah cTeSqlType) {
            Cah cAh = cTeSqlType.A();
            // When both flags are set, bit 32 is cleared on a copy so the base call never alters
            // column data types; the caller's Cah stays unchanged.
            if (cAh.y(1)) {
                if (cAh.u(32)) {
                    cAh.s &= ~32;
                    P(Shu.Y, "[" + Nf() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.");
                }
            }

            Can ret = base.LQ(cSc, cPo, cAh);
            return ret;
        }

        public override etK Li(etK cPo, etK cPt, bool blnKeep, Cah createSqlType) {
            // Parentheses in the temp table name become underscores, for example "t(1)" becomes
            // "t_1_", so the name can be used unquoted in SQL.
            etK aliasTable = new etK(J(cPt.u()), J(cPt.n()), J(ReplaceParentheses(cPt.D())));

            // Release the previous table if specify.
            if (blnKeep) {
                string releaseTempName = hN(aliasTable);
                string sqlReleaseTemp = ShP.bu("DROP TABLE IF EXISTS {0}", releaseTempName);
                etC cAR = new etC(sqlReleaseTemp, null, eub.SafeReadOnly);
                try {
                    q(new CeX(cAR, 1), null, 0);
                } catch (Exception ex) {
                    S(Shu.Y, "Unable to drop the temp table[{0}], error: {1}", releaseTempName,
                        ShP.YR(ex));
                }
            }

            // Sets up the temp table
            try {
                if (cPo == null || ShP.wL(cPo.D()) || aliasTable == null || ShP.wL(aliasTable.D())) {
                    throw new Exception("Lack of the original table name or temp table name.");
                }

                // Columns are read from the original table, and the temp table is created with
                // those same columns.
                CSe[] cSeArr = LO(cPo.u(), cPo.n(), cPo.D());
                if (cSeArr == null || cSeArr.Length < 1) {
                    throw new Exception("Lack of the column information.");
                }

                Svh.d(this, aliasTable, cSeArr, null, null, createSqlType);
            } catch (Exception ex) {
                // Every failure, including the missing-name checks, is wrapped in one provider
                // error that names the temp table when it is known.
                throw SYC.F(Na(), "Failed to create the temp table '{0}'. Error message: [{1}].",
                    aliasTable == null ? "" : aliasTable.H(), ShP.YR(ex));
            }

            return aliasTable;
        }

        public override void LZ(etK cPo, etK cPt, Cah cTeSqlType) {
            if (cPo == null || ShP.wL(cPo.D()) || cPt == null || ShP.wL(cPt.D())) {
                throw SYC.F(Na(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                    "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required.");
            }

            CSe[] cSeArr = null;

            Exception ex = null;
            // Unlike Li, this path does not replace parentheses, so a merge only finds the temp
            // table if the name given here is already in its final form.
            etK cPc = new etK(J(cPt.u()), J(cPt.n()), J(cPt.D()));
            try {
                cSeArr = LO(cPo.u(), cPo.n(), cPo.D());
            } catch (Exception e) {
                ex = e;
            } finally {
                // The check runs in finally so an empty column list and a thrown lookup both end
                // in the same merge error, with the original message kept when there is one.
                if (cSeArr == null || cSeArr.Length == 0) {
                    string errFailedSrcSchema = "Failed to retrieve the source table schema";

                    throw SYC.F(Na(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                        cPo.H(), hN(cPc), ex != null ? ShP.YR(ex) : errFailedSrcSchema);
                }
            }

            // Merges temp table data into the original table.
            try {
                Svh.o(this, cPo, cSeArr, cPc, cTeSqlType);
            } catch (Exception e) {
                throw SYC.F(Na(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                    cPo.H(), hN(cPc), ShP.YR(e));
            }
        }

        /// <summary>
        /// <para>Invoking the method to retrieve the provider name.</para>
        /// </summary>
        /// <returns>Return a string to represent the provider name.</returns>
        protected internal override string Na() {
            string k = this.u("providername");
            string u;
            // A non-empty "providername" setting overrides the default name used in error
            // messages.
            if (!ShP.wL(k))
                u = k;
            else
                u = "SQLStandardDriver";
            return u;
        }

        /// <summary>
        /// <para>Invoking the method to load the driver class entry.</para>
        /// </summary>
        /// <param name="driverClassName">Represents the driver class name.</param>
        /// <param name="jdbcUrl">Represents the JDBC connection string.</param>
        /// <param name="jdbcParameters">Represents the extra parameters.</param>
        /// <returns>Return a dynamic assembly type to represent the driver class entry.</returns>
        protected internal override ShW LR(string driverClassName, string
        jdbcUrl, Cdl<string, string> jdbcParameters) {
            ShW u = ShW.T(driverClassName);
            return u;
        }

        /// <summary>
        /// <para>Invoking the method to load the driver class file.</para>
        /// </summary>
        /// <returns>Return null if the driver class resolves internally.</returns>
        protected internal override SvZ NN() {
            SvZ u = null;
            return u;
        }

        /// <summary>
        /// <para>Checks whether the native driver is required currently.</para>
        /// </summary>
        /// <param name="jdbcParameters">Represents the JDBC connection parameters.</param>
        /// <returns>Return one string to represent a url or reasons.</returns>
        protected internal override string cE(Cdl<string, string> jdbcParameters) {
            string u = null;
            return u;
        }

        /// <summary>
        /// <para>Invoking the method to convert the object with different driver solution.</para>
        /// </summary>
        /// <param name="value">Represents a object for .NET.</param>
        /// <param name="columnIndex">Represents the column index</param>
        /// <param name="jdbcType">Represents the database metadata type.</param>
        /// <returns>Return a data object which could be used to drivenable.</returns>
        protected internal override object Lj(object value, int columnIndex, int jdbcType) {
            object u;
            // Values of type SFP are converted by this adapter; everything else goes to the base
            // conversion.
            if (value is SFP) {
                u = Shu.Qw((SFP)value, due);
            }
            else {
                u = base.Lj(value, columnIndex, jdbcType);
            }
            return u;
        }

        /// <summary>
        /// <para>Invoking the operation to set up the native server options</para>
        /// </summary>
        protected internal override eYj Nw() {
            // Works on the copy returned by o() so the base options object is not changed; both
            // identifier-case flags default to false when unset.
            eYj cOp = base.Nw().o();
            string storeslowercaseidentifiers = this.u("storeslowercaseidentifiers");
            string storesuppercaseidentifiers = this.u("storesuppercaseidentifiers");
            cOp.o(ShP.yO(storeslowercaseidentifiers, false));
            cOp.D(ShP.yO(storesuppercaseidentifiers, false));
            eYj eYj = cOp;
            return eYj;
        }

        private string ReplaceParentheses(string input) {
            ICu cVx;
            int j;
            char cCh;
            string n;
            if (ShP.wL(input))
                n = input;
            else {
                cVx = new ICu();
                for (j = 0; j < input.Length; j++) {
                    cCh = input[j];
                    if (cCh == '(' || cCh == ')') {
                        cVx.sw('_');
                    }
                    else {
                        cVx.sw(cCh);
                    }
                }
                n = cVx.ToString();
            }
            return n;
        }
    }
}
