/*
 * SYY adapts the SKW base provider to SingleStore by giving a fixed provider name, a fixed driver
 * type and a fixed table of SQL data types, and it makes the native-driver check throw. Its LO
 * override first takes the base column metadata, then runs SHOW KEYS against the same table. Each
 * column whose name matches a key row is rebuilt with one flag set to true. The static H checks a
 * provider name against the same type string that LR loads.
 */
namespace rvp220H {
    #region using
    using System;
    using System.Data;
    using rvp220H;
    #endregion

    /// <summary>
    /// <para>Represents a class that could run on SingleStore.</para>
    /// </summary>
    internal class SYY : SKW {
        #region Constructors

        /// <summary>
        /// <para>Represents the entry of SingleStore</para>
        /// </summary>
        /// <param name="csb">The basic connection.</param>
        public SYY(Sgu csb)
            : base(csb) { }

        #endregion Constructors
        /// <summary>
        /// Adds nothing to the base behaviour. It only forwards the call to SKW.
        /// </summary>
        public override void aR() {
            base.aR();
        }

        /// <summary>
        /// Column metadata comes from the base class first, so any lookup or error there happens
        /// before the key query runs.
        /// </summary>
        public override CSe[] LO(string sCatalogName, string sSchemaName, string sTableName) {
            CSe[] cSeArr = base.LO(sCatalogName, sSchemaName, sTableName);
            // The qualified name is built by hN from the same three parts given to the base call.
            // This keeps the key query on the same table whose columns were just read.
            string fullTableName = hN(new etK(sCatalogName, sSchemaName, sTableName));
            string query = $"SHOW KEYS FROM {fullTableName}";
            // Runs the query with a null second argument. Rows are then read one at a time for as
            // long as T() returns true.
            SYg sDR = l(query, (Cel)(null));
            // Only COLUMN_NAME is read from each key row, and rows are not filtered, so every row
            // returned counts. Each row is checked against every column, which costs keys times
            // columns comparisons. A column named in several rows is rebuilt once for each row,
            // with the same result each time.
            while (sDR.T()) {
                string sPrimaryKey = sDR.F("COLUMN_NAME");
                for (int index = 0; index < cSeArr.Length; index++) {
                    CSe cSeAux = cSeArr[index];

                    // ShP.yW decides whether the key row's column name matches this column's x()
                    // value. Columns that don't match are left as they are.
                    if (!ShP.yW(sPrimaryKey, cSeAux.x())) continue;

                    // Passes every existing value of the column back to CSe.a unchanged, except
                    // for the literal true in the nineteenth argument. The new entry then takes
                    // the old one's place at the same index. For example, if SHOW KEYS returns a
                    // single row naming "id", only the "id" entry is replaced.
                    cSeArr[index] = CSe.a(cSeAux, cSeAux.r(), cSeAux.T(), cSeAux.V(), cSeAux.F(), cSeAux.dv(), cSeAux.x(), cSeAux.di(),
                        cSeAux.o(), cSeAux.K(), cSeAux.W(), cSeAux.u(), cSeAux.b(), cSeAux.l(), cSeAux.Er(), cSeAux.EE(), cSeAux.Ej(), cSeAux.EY(), true, cSeAux.EV(), cSeAux.EF(), cSeAux.Ea());
                }
            }

            // The array returned is the same one the base call returned, with its matching items
            // replaced in place.
            return cSeArr;
        }

        /// <summary>
        /// <para>Invoking the method to retrieve the provider name.</para>
        /// </summary>
        /// <returns>Return a string to represent the provider name.</returns>
        protected internal override string Na() {
            // The name is a fixed literal and does not read any connection property.
            string providerName = "SingleStore";
            return providerName;
        }

        /// <summary>
        /// <para>Invoking the method to load the driver class entry.</para>
        /// </summary>
        /// <param name="driverClassName">Represents the driver class name.</param>
        /// <param name="jdbcUrl">Represents the JDBC connection string.</param>
        /// <param name="jdbcParameters">Represents the extra parameters.</param>
        /// <returns>Return a dynamic assembly type to represent the driver class entry.</returns>
        protected internal override ShW LR(string driverClassName, string jdbcUrl, Cdl<string, string> jdbcParameters) {
            // All three arguments are ignored, so the same driver type is resolved on every call.
            // This string is also the one H compares against.
            ShW dynamicType = ShW.T("System.Data.CData.SingleStore");
            return dynamicType;
        }

        /// <summary>
        /// <para>Checks whether the native driver is required currently.</para>
        /// </summary>
        /// <param name="jdbcParameters">Represents the JDBC connection parameters.</param>
        /// <returns>Return one string to represent a url or reasons.</returns>
        protected internal override string cE(Cdl<string, string> jdbcParameters) {
            // Every call throws SFC, so a caller gets no URL or reason string back from this
            // provider.
            throw new SFC("SingleStore", "The SingleStore could not invoked this method.");
        }

        /// <summary>
        /// <para>Invoking to fill the DbMetaDataType set.</para>
        /// </summary>
        /// <returns>Return the DbMetaDataType set.</returns>
        protected internal override ICl NX() {
            // A new set is built and filled on each call, so callers don't share entries between
            // calls.
            ICl typeSet = new ICl();

            // VARCHAR has a single {0} placeholder in N, and its s value "length" names that
            // placeholder. T is 255, and this is one of only two entries whose l is false.
            SYS type1 = new SYS();
            type1.u = "VARCHAR";
            type1.Q = (int)DbType.String;
            type1.T = 255;
            type1.N = "VARCHAR({0})";
            type1.s = "length";
            type1.c = "VARCHAR";
            type1.l = false;
            type1.S = true;
            type1.E = null;
            type1.A = null;
            typeSet.Add(type1);

            // LONGTEXT and LONGBLOB both use int.MaxValue for T and have no placeholder in N. They
            // differ in their DbType and in their c value, VARCHAR or BINARY.
            SYS type2 = new SYS();
            type2.u = "LONGTEXT";
            type2.Q = (int)DbType.String;
            type2.T = int.MaxValue;
            type2.N = "LONGTEXT";
            type2.s = null;
            type2.c = "VARCHAR";
            type2.l = true;
            type2.S = true;
            type2.E = null;
            type2.A = null;
            typeSet.Add(type2);

            // BIT is mapped to DbType.Boolean, with T set to 5 and no placeholder.
            SYS type3 = new SYS();
            type3.u = "BIT";
            type3.Q = (int)DbType.Boolean;
            type3.T = 5;
            type3.N = "BIT";
            type3.s = null;
            type3.c = "BIT";
            type3.l = true;
            type3.S = true;
            type3.E = null;
            type3.A = null;
            typeSet.Add(type3);

            SYS type4 = new SYS();
            type4.u = "LONGBLOB";
            type4.Q = (int)DbType.Binary;
            type4.T = int.MaxValue;
            type4.N = "LONGBLOB";
            type4.s = null;
            type4.c = "BINARY";
            type4.l = true;
            type4.S = true;
            type4.E = null;
            type4.A = null;
            typeSet.Add(type4);

            // The integer entries BIGINT, INT and SMALLINT take T values of 19, 10 and 5, each
            // matched to the DbType of the same width.
            SYS type5 = new SYS();
            type5.u = "BIGINT";
            type5.Q = (int)DbType.Int64;
            type5.T = 19;
            type5.N = "BIGINT";
            type5.s = null;
            type5.c = "BIGINT";
            type5.l = true;
            type5.S = true;
            type5.E = null;
            type5.A = null;
            typeSet.Add(type5);

            SYS type6 = new SYS();
            type6.u = "INT";
            type6.Q = (int)DbType.Int32;
            type6.T = 10;
            type6.N = "INT";
            type6.s = null;
            type6.c = "INTEGER";
            type6.l = true;
            type6.S = true;
            type6.E = null;
            type6.A = null;
            typeSet.Add(type6);

            SYS type7 = new SYS();
            type7.u = "SMALLINT";
            type7.Q = (int)DbType.Int16;
            type7.T = 5;
            type7.N = "SMALLINT";
            type7.s = null;
            type7.c = "SMALLINT";
            type7.l = true;
            type7.S = true;
            type7.E = null;
            type7.A = null;
            typeSet.Add(type7);

            // FLOAT and DOUBLE map to Single and Double, with T values of 24 and 53.
            SYS type8 = new SYS();
            type8.u = "FLOAT";
            type8.Q = (int)DbType.Single;
            type8.T = 24;
            type8.N = "FLOAT";
            type8.s = null;
            type8.c = "FLOAT";
            type8.l = true;
            type8.S = true;
            type8.E = null;
            type8.A = null;
            typeSet.Add(type8);

            SYS type9 = new SYS();
            type9.u = "DOUBLE";
            type9.Q = (int)DbType.Double;
            type9.T = 53;
            type9.N = "DOUBLE";
            type9.s = null;
            type9.c = "DOUBLE";
            type9.l = true;
            type9.S = true;
            type9.E = null;
            type9.A = null;
            typeSet.Add(type9);

            // DECIMAL is the only entry with two placeholders, named in order by "precision,
            // scale". It is also the only one that gives E and A values, "30" and "0", and it sets
            // S to false.
            SYS type10 = new SYS();
            type10.u = "DECIMAL";
            type10.Q = (int)DbType.Decimal;
            type10.T = 65;
            type10.N = "DECIMAL({0}, {1})";
            type10.s = "precision, scale";
            type10.c = "DECIMAL";
            type10.l = true;
            type10.S = false;
            type10.E = "30";
            type10.A = "0";
            typeSet.Add(type10);

            SYS type11 = new SYS();
            type11.u = "DATE";
            type11.Q = (int)DbType.Date;
            type11.T = 3;
            type11.N = "DATE";
            type11.s = null;
            type11.c = "DATE";
            type11.l = true;
            type11.S = true;
            type11.E = null;
            type11.A = null;
            typeSet.Add(type11);

            // TIME and DATE have no placeholders. They differ only in their type names and T
            // values, 5 and 3.
            SYS type12 = new SYS();
            type12.u = "TIME";
            type12.Q = (int)DbType.Time;
            type12.T = 5;
            type12.N = "TIME";
            type12.s = null;
            type12.c = "TIME";
            type12.l = true;
            type12.S = true;
            type12.E = null;
            type12.A = null;
            typeSet.Add(type12);

            // DATETIME takes one placeholder, named "precision", and uses T as 6. It is the only
            // entry that sets H, which here holds the single name "DATETIME".
            SYS type13 = new SYS();
            type13.u = "DATETIME";
            type13.Q = (int)DbType.DateTime;
            type13.T = 6;
            type13.N = "DATETIME({0})";
            type13.s = "precision";
            type13.c = "TIMESTAMP";
            type13.l = true;
            type13.S = true;
            type13.E = null;
            type13.A = null;
            type13.H = new string[] { "DATETIME" };
            typeSet.Add(type13);

            // The four unsigned entries set Q to integer literals rather than DbType casts. Their
            // T values match those of their signed versions: 3, 5, 10 and 19.
            SYS type14 = new SYS();
            type14.u = "UNSIGNED TINYINT";
            type14.Q = 1002;
            type14.T = 3;
            type14.N = "UNSIGNED TINYINT";
            type14.s = null;
            type14.c = "UNSIGNED TINYINT";
            type14.l = true;
            type14.S = true;
            type14.E = null;
            type14.A = null;
            typeSet.Add(type14);

            SYS type15 = new SYS();
            type15.u = "UNSIGNED SMALLINT";
            type15.Q = 1010;
            type15.T = 5;
            type15.N = "UNSIGNED SMALLINT";
            type15.s = null;
            type15.c = "UNSIGNED SMALLINT";
            type15.l = true;
            type15.S = true;
            type15.E = null;
            type15.A = null;
            typeSet.Add(type15);

            SYS type16 = new SYS();
            type16.u = "UNSIGNED INT";
            type16.Q = 1011;
            type16.T = 10;
            type16.N = "UNSIGNED INT";
            type16.s = null;
            type16.c = "UNSIGNED INTEGER";
            type16.l = true;
            type16.S = true;
            type16.E = null;
            type16.A = null;
            typeSet.Add(type16);

            SYS type17 = new SYS();
            type17.u = "UNSIGNED BIGINT";
            type17.Q = 1012;
            type17.T = 19;
            type17.N = "UNSIGNED BIGINT";
            type17.s = null;
            type17.c = "UNSIGNED BIGINT";
            type17.l = true;
            type17.S = true;
            type17.E = null;
            type17.A = null;
            typeSet.Add(type17);

            // The Guid mapping is stored under the name "VARCHAR(36)", has c set to UUID and T set
            // to 36, and sets both l and S to false.
            SYS type18 = new SYS();
            type18.u = "VARCHAR(36)";
            type18.Q = (int)DbType.Guid;
            type18.T = 36;
            type18.N = "VARCHAR({0})";
            type18.s = null;
            type18.c = "UUID";
            type18.l = false;
            type18.S = false;
            type18.E = null;
            type18.A = null;
            typeSet.Add(type18);

            // Return the set of data types
            return typeSet;
        }

        /// <summary>
        /// <para>Checks whether the provider name is match to invoke this instance.</para>
        /// </summary>
        /// <param name="providerName">represents one provider name which to be checked.</param>
        /// <returns>Return one Boolean to represent whether the provider name is match.</returns>
        public static bool H(string providerName) {
            // yK is only called when wL returns false for the name. A name that fails that test
            // returns false without any comparison.
            bool blnRet = !ShP.wL(providerName) && ShP.yK(providerName, "System.Data.CData.SingleStore");
            return blnRet;
        }
    }
}
