/*
 * Adjusts the base SQL dialect for providers that F accepts by name. Before the base class renders
 * a statement, it rewrites TEMP/TEMPORARY create statements and ALTER ... ADD statements. It turns
 * off two column-alteration flags before schema changes, supplies a fixed type list, and builds
 * the SQL for a delete-marking pass. Uv drives a key-based history load: it picks between b and n,
 * and each builds a MERGE that closes active rows and optionally an INSERT, queued through q in
 * that order. hv writes into the same settings object i that NU stores.
 */
using System;
using System.Collections;


namespace rvp220H
{
    internal class Svu : Svt
    {
        public Svu(Sgu owner) : base(owner)
        {
        }

        /// <summary>
        /// Lets the base class handle value first, then sets d on the shared settings object i
        /// whatever value was, so the flag stays on even for false.
        /// </summary>
        protected internal override void hv(bool value)
        {
            base.hv(value);
            i.d = true;
        }

        /// <summary>
        /// Keeps the base settings in i, so later hv calls change this same object, and turns j on
        /// before returning it.
        /// </summary>
        public override SYa NU()
        {
            i = base.NU();
            i.j = true;
            SYa settings = i;
            return settings;
        }

        /// <summary>
        /// Rewrites two statement kinds before rendering; every other statement, and any kind whose
        /// conditions fail, falls through to base.hk unchanged.
        /// </summary>
        public override string hk(eYK statement)
        {
            eQg createStatement;
            string modifier;
            eYg alterStatement;
            string sql, upperSql;
            int addIndex;
            bool skip = !((object)statement is eQg);
            if (!skip)
            {
                createStatement = (eQg)(object)statement;
                modifier = createStatement.BQ();
                // Only the modifiers TEMP and TEMPORARY, as tested by ShP.yW, cause the change;
                // any other modifier leaves the create statement alone.
                skip = !ShP.yW(modifier, "TEMP") && !ShP.yW(modifier, "TEMPORARY");
                if (!skip)
                {
                    // The modifier is set to an empty string before the base renderer below runs,
                    // so the rendered statement carries no temporary keyword.
                    createStatement.T("");
                }
            }
            else
            {
                skip = !((object)statement is eYg);
                if (!skip)
                {
                    alterStatement = (eYg)(object)statement;
                    // Only alter statements whose S().S() equals the default eYd value are
                    // rewritten here.
                    skip = !(alterStatement.S().S() == default(eYd));
                    if (!skip)
                    {
                        sql = alterStatement.ToString();
                        // The search runs on an upper-cased copy so " add " is found in any letter
                        // case, while the pieces below are taken from the original text, keeping
                        // its casing.
                        upperSql = sql.ToUpper();
                        // A match at position 0 counts as no match, as does a missing one (-1).
                        skip = upperSql.IndexOf(" ADD ") <= 0;
                        if (!skip)
                        {
                            addIndex = upperSql.IndexOf(" ADD ");
                            // The split is at addIndex + 5, just past the five characters of " ADD
                            // ". For "ALTER TABLE t ADD c INT", addIndex is 13, so the result is
                            // "ALTER TABLE t ADD " + "COLUMN (" + "c INT" + ")", giving "ALTER
                            // TABLE t ADD COLUMN (c INT)".
                            return ICY.F(sql, 0, addIndex + 5) + "COLUMN (" + ICY.J(sql, addIndex + 5) + ")";
                        }
                    }
                }
            }
            return base.hk(statement);
        }

        /// <summary>
        /// Creates a helper table beside the given one, in the same first two name parts. Its name
        /// is "t_temp_delete_" plus o applied to all three parts of the table. It then calls iZ
        /// with the column name and returns the new table for the caller to reference.
        /// </summary>
        public override etK Ui(etK table, string column, eKe<string> keyColumns)
        {
            string tempName = "t_temp_delete_" + o(table.u(), table.n(), table.D());
            etK tempTable = new etK(table.u(), table.n(), tempName);
            UR(tempTable, true);
            iZ(tempTable, column, null, false);
            return tempTable;
        }

        /// <summary>
        /// Builds one UPDATE that sets column on every row of table that has a matching row in
        /// sourceTable. Rows are matched on each key column by equality.
        /// </summary>
        public override string Lv(etK table, string column, string sourceTable, eKe<string> keyColumns)
        {
            ICu selectList = new ICu();
            ICu condition = new ICu();
            int index;
            string keyColumn;
            bool first;
            // With keys [id, region] the loop yields the select list "id, region" and the
            // condition "D.id = S.id AND D.region = S.region". With no key columns, both lists
            // stay empty.
            for (index = 0; index < keyColumns.Gs(); index++)
            {
                keyColumn = keyColumns.GL(index);
                // Separators go before every key except the first, so no leading or trailing ", "
                // or " AND " appears.
                first = index <= 0;
                if (!first)
                {
                    selectList.sw(", ");
                    condition.sw(" AND ");
                }
                selectList.sw(keyColumn);
                condition.sw("D.").sw(keyColumn).sw(" = S.")
               .sw(keyColumn);
            }
            // The value assigned comes from Lj((object)true, 3, 0), and the table is written
            // through its H() form. sourceTable and the key names are inserted as given.
            ICu query = new ICu().sw("UPDATE ").sw(table.H()).sw(" AS D SET ")
           .sw(column)
           .sw(" = ")
           .sw(Lj((object)true, 3, 0))
           .sw(" WHERE EXISTS (SELECT ")
           .sw(selectList.ToString())
           .sw(" FROM ")
           .sw(sourceTable)
           .sw(" AS S WHERE ")
           .sw(condition)
           .sw(")");
            return query.ToString();
        }

        /// <summary>
        /// Returns false when ShP.wL holds for the name. Otherwise it returns whether ShP.yK
        /// matches either "databricks" or the second provider string.
        /// </summary>
        public static bool F(string providerName)
        {
            bool matches = !ShP.wL(providerName) && (ShP.yK(providerName, "databricks") || ShP.yK(providerName, "System.Data.CData.Databricks"));
            return matches;
        }

        /// <summary>
        /// Queues the SQL that loads source into destination, keyed on options.fek. Every statement
        /// is wrapped in a CeX with 1 and sent through q in the order built.
        /// </summary>
        public override void Uv(etK source, etK destination, Cah options)
        {
            // Each of the three name parts passes through J before the statements are built, for
            // both tables.
            etK target = new etK(J(destination.u()), J(destination.n()), J(destination.D()));
            etK origin = new etK(J(source.u()), J(source.n()), J(source.D()));
            string keyColumn = options.fek;
            string sql = "";
            // The n path, which lists the target's columns and copies only active source rows,
            // runs only when options.d and options.j are both set.
            bool skip = !options.d || !options.j;
            bool skipInsertOnly;
            if (!skip)
            {
                // The MERGE is queued before the INSERT. The MERGE's ON clause matches any target
                // row with the same key and an active flag of true, so inserting first could let
                // the freshly copied rows be closed by that same MERGE.
                sql = n(target, origin, keyColumn, false);
                q(new CeX(new etC(sql, (eYK)null), 1));
                sql = n(target, origin, keyColumn, true);
                q(new CeX(new etC(sql, (eYK)null), 1));
            }
            else
            {
                // When y(4) holds, only the MERGE that closes active rows runs and nothing is
                // inserted. Otherwise the MERGE is followed by an INSERT of the whole source.
                skipInsertOnly = !options.y(4);
                if (!skipInsertOnly)
                {
                    sql = b(target, origin, keyColumn, false);
                    q(new CeX(new etC(sql, (eYK)null), 1));
                }
                else
                {
                    sql = b(target, origin, keyColumn, false);
                    q(new CeX(new etC(sql, (eYK)null), 1));
                    sql = b(target, origin, keyColumn, true);
                    q(new CeX(new etC(sql, (eYK)null), 1));
                }
            }
        }

        /// <summary>
        /// Returns twelve SYS entries in a fixed order, from VARCHAR to TIMESTAMP. 2147483647 is
        /// int.MaxValue.
        /// </summary>
        protected internal override ICl NX()
        {
            ICl types = new ICl();
            SYS varcharType = new SYS();
            varcharType.u = "VARCHAR";
            varcharType.Q = 16;
            varcharType.T = 2147483647;
            varcharType.N = "VARCHAR";
            varcharType.s = "length";
            varcharType.c = "VARCHAR";
            varcharType.l = false;
            varcharType.S = true;
            varcharType.E = null;
            varcharType.A = null;
            ((ArrayList)types).Add((object)varcharType);
            SYS bitType = new SYS();
            bitType.u = "BIT";
            bitType.Q = 3;
            bitType.T = 1;
            bitType.N = "BIT";
            bitType.s = null;
            bitType.c = "BIT";
            bitType.l = true;
            bitType.S = true;
            bitType.E = null;
            bitType.A = null;
            ((ArrayList)types).Add((object)bitType);
            SYS binaryType = new SYS();
            binaryType.u = "BINARY";
            binaryType.Q = 1;
            binaryType.T = 2147483647;
            // BINARY and DECIMAL are the only entries whose N holds format placeholders. For these
            // two, s names the values that fill them.
            binaryType.N = "BINARY({0})";
            binaryType.s = "length";
            binaryType.c = "BINARY";
            binaryType.l = false;
            binaryType.S = true;
            binaryType.E = null;
            binaryType.A = null;
            ((ArrayList)types).Add((object)binaryType);
            SYS bigintType = new SYS();
            bigintType.u = "BIGINT";
            bigintType.Q = 12;
            bigintType.T = 19;
            bigintType.N = "BIGINT";
            bigintType.s = null;
            bigintType.c = "BIGINT";
            bigintType.l = true;
            bigintType.S = true;
            bigintType.E = null;
            bigintType.A = null;
            ((ArrayList)types).Add((object)bigintType);
            SYS integerType = new SYS();
            integerType.u = "INTEGER";
            integerType.Q = 11;
            integerType.T = 10;
            integerType.N = "INTEGER";
            integerType.s = null;
            integerType.c = "INTEGER";
            integerType.l = true;
            integerType.S = true;
            integerType.E = null;
            integerType.A = null;
            ((ArrayList)types).Add((object)integerType);
            SYS smallintType = new SYS();
            smallintType.u = "SMALLINT";
            smallintType.Q = 10;
            smallintType.T = 5;
            smallintType.N = "SMALLINT";
            smallintType.s = null;
            smallintType.c = "SMALLINT";
            smallintType.l = true;
            smallintType.S = true;
            smallintType.E = null;
            smallintType.A = null;
            ((ArrayList)types).Add((object)smallintType);
            SYS floatType = new SYS();
            floatType.u = "FLOAT";
            floatType.Q = 15;
            floatType.T = 24;
            floatType.N = "FLOAT";
            floatType.s = null;
            floatType.c = "FLOAT";
            floatType.l = true;
            floatType.S = true;
            floatType.E = null;
            floatType.A = null;
            ((ArrayList)types).Add((object)floatType);
            SYS doubleType = new SYS();
            doubleType.u = "DOUBLE";
            doubleType.Q = 8;
            doubleType.T = 53;
            doubleType.N = "DOUBLE";
            doubleType.s = null;
            doubleType.c = "DOUBLE";
            doubleType.l = true;
            doubleType.S = true;
            doubleType.E = null;
            doubleType.A = null;
            ((ArrayList)types).Add((object)doubleType);
            // DECIMAL is the only entry with S false and with E and A set, to "38" and "0".
            // VARCHAR and BINARY are the only entries with l false.
            SYS decimalType = new SYS();
            decimalType.u = "DECIMAL";
            decimalType.Q = 7;
            decimalType.T = 38;
            decimalType.N = "DECIMAL({0},{1})";
            decimalType.s = "precision, scale";
            decimalType.c = "DECIMAL";
            decimalType.l = true;
            decimalType.S = false;
            decimalType.E = "38";
            decimalType.A = "0";
            ((ArrayList)types).Add((object)decimalType);
            SYS dateType = new SYS();
            dateType.u = "DATE";
            dateType.Q = 5;
            dateType.T = 3;
            dateType.N = "DATE";
            dateType.s = null;
            dateType.c = "DATE";
            dateType.l = true;
            dateType.S = true;
            dateType.E = null;
            dateType.A = null;
            ((ArrayList)types).Add((object)dateType);
            SYS timeType = new SYS();
            timeType.u = "TIME";
            timeType.Q = 17;
            timeType.T = 5;
            timeType.N = "TIME";
            timeType.s = null;
            timeType.c = "TIME";
            timeType.l = true;
            timeType.S = true;
            timeType.E = null;
            timeType.A = null;
            ((ArrayList)types).Add((object)timeType);
            SYS timestampType = new SYS();
            timestampType.u = "TIMESTAMP";
            timestampType.Q = 6;
            timestampType.T = 8;
            timestampType.N = "TIMESTAMP";
            timestampType.s = null;
            timestampType.c = "TIMESTAMP";
            timestampType.l = true;
            timestampType.S = true;
            timestampType.E = null;
            timestampType.A = null;
            ((ArrayList)types).Add((object)timestampType);
            return types;
        }

        /// <summary>
        /// Works on the object returned by options.A(). When y(1) holds, it clears the flags tested
        /// by u(32) and u(16) and logs a message for each one cleared, before the base class
        /// applies the schema change.
        /// </summary>
        public override Can LQ(SdX connection, etK table, Cah options)
        {
            Cah copy = options.A();
            Can result;
            bool skip = !copy.y(1);
            if (!skip)
            {
                skip = !copy.u(32);
                if (!skip)
                {
                    // -33 is ~32, so only bit 32 is cleared. For example, s = 49 (32 + 16 + 1)
                    // becomes 17, and the next step's -17 (~16) turns it into 1.
                    copy.s &= -33;
                    P((string)Shu.Y, (string)("[" + Nf() + "|Q-Id]\t[SQL |Cache ] "), (string)"The column data type alteration is disabled.");
                }
                skip = !copy.u(16);
                if (!skip)
                {
                    copy.s &= -17;
                    P((string)Shu.Y, (string)("[" + Nf() + "|Q-Id]\t[SQL |Cache ] "), (string)"The column size alteration is disabled.");
                }
            }
            result = base.LQ(connection, table, copy);
            return result;
        }

        /// <summary>
        /// Builds one of the two load statements, using names formed by Shu.QP with dui and passed
        /// through hN.
        /// </summary>
        protected internal string b(etK target, etK source, string keyColumn, bool merge)
        {
            string targetName = hN(Shu.QP(target, dui));
            string sourceName = hN(Shu.QP(source, dui));
            string sql;
            // The flag works against its name: merge true builds the INSERT and false builds the
            // MERGE, which is how Uv calls it.
            bool skip = !merge;
            if (!skip)
            {
                // SELECT * copies every source column positionally, so the source's column order
                // must match the target's.
                sql = "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
            }
            else
            {
                // Closes history rows. Each target row that is active and shares the key with a
                // source row gets _cdatasync_active set to False and _cdatasync_end set to that
                // source row's _cdatasync_start.
                string[] parts = new string[17];
                parts[0] = "MERGE INTO ";
                parts[1] = targetName;
                parts[2] = " AS A USING ";
                parts[3] = sourceName;
                parts[4] = " AS B ON (A.";
                parts[5] = V(keyColumn);
                parts[6] = " = B.";
                parts[7] = V(keyColumn);
                parts[8] = " AND A.";
                parts[9] = V("_cdatasync_active");
                parts[10] = " = true) WHEN MATCHED THEN UPDATE SET A.";
                parts[11] = V("_cdatasync_active");
                parts[12] = " = False, A.";
                parts[13] = V("_cdatasync_end");
                parts[14] = " = B.";
                parts[15] = V("_cdatasync_start");
                parts[16] = ";";
                sql = string.Concat(parts);
            }
            return sql;
        }

        /// <summary>
        /// Same flag meaning and MERGE as b. The INSERT form differs: it names the target's
        /// columns, as read by LO, instead of copying by position.
        /// </summary>
        protected internal string n(etK target, etK source, string keyColumn, bool merge)
        {
            CSe[] columns = LO(target.u(), target.n(), target.D());
            string targetName = hN(Shu.QP(target, dui));
            string sourceName = hN(Shu.QP(source, dui));
            ICu builder = new ICu();
            int index;
            string sql;
            bool skip = !merge;
            string[] parts;
            if (!skip)
            {
                // The column list is closed with ")" only after the last column, so the same loop
                // both separates names and ends the list.
                builder.sw("INSERT INTO " + targetName + " (");
                for (index = 0; index < columns.Length; index++)
                {
                    builder.sw(V(columns[index].x()));
                    skip = index == columns.Length - 1;
                    if (!skip)
                    {
                        builder.sw(", ");
                    }
                    else
                    {
                        builder.sw(")");
                    }
                }
                // The SELECT repeats the target's column names, so the source must have columns
                // with those names; extra source columns are ignored.
                builder.sw(" SELECT ");
                for (index = 0; index < columns.Length; index++)
                {
                    builder.sw(V(columns[index].x()));
                    skip = index == columns.Length - 1;
                    if (!skip)
                    {
                        builder.sw(", ");
                    }
                }
                parts = new string[7];
                parts[0] = " FROM ";
                parts[1] = sourceName;
                parts[2] = " WHERE ";
                parts[3] = sourceName;
                parts[4] = ".";
                parts[5] = V("_cdatasync_active");
                // Only source rows whose _cdatasync_active equals 1 are copied. Rows flagged
                // otherwise stay out of the target.
                parts[6] = " = 1;";
                builder.sw(string.Concat(parts));
                sql = builder.ToString();
            }
            else
            {
                // This text is identical to the MERGE in b. A change to one should be mirrored in
                // the other to keep both load paths consistent.
                parts = new string[17];
                parts[0] = "MERGE INTO ";
                parts[1] = targetName;
                parts[2] = " AS A USING ";
                parts[3] = sourceName;
                parts[4] = " AS B ON (A.";
                parts[5] = V(keyColumn);
                parts[6] = " = B.";
                parts[7] = V(keyColumn);
                parts[8] = " AND A.";
                parts[9] = V("_cdatasync_active");
                parts[10] = " = true) WHEN MATCHED THEN UPDATE SET A.";
                parts[11] = V("_cdatasync_active");
                parts[12] = " = False, A.";
                parts[13] = V("_cdatasync_end");
                parts[14] = " = B.";
                parts[15] = V("_cdatasync_start");
                parts[16] = ";";
                builder.sw(string.Concat(parts));
                sql = builder.ToString();
            }
            return sql;
        }
    }
}
