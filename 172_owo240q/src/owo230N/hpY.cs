/*
 * Wraps another KN connection and, when settings.hw reports enablearrow, answers metadata requests
 * (catalogs, schemas, tables, columns, primary and foreign keys, procedures and their parameters)
 * itself. It builds SHOW, DESC or INFORMATION_SCHEMA query text, passes it with the settings to
 * hph.K, and filters the returned dU rows on the client; with enablearrow off, each of those calls
 * goes to the wrapped connection. The calls that create, prepare, execute and close statements and
 * those that control transactions also branch to the wrapped connection. Four OAuth/SSO procedure
 * names, and SELECT requests over NativeQuery, are handled before the enablearrow test. Batch
 * calls share one lazily created hpK and retry after @as clears the session token and re-runs hL.
 * Most metadata methods return the rows gathered so far when they catch an hwV whose G() is 2043.
 */
using System;
using System.Collections.Generic;

namespace owo230N
{
    /// <summary>
    /// settings.hw("enablearrow", hbO.djl) is evaluated again on every call, so no path choice is
    /// cached between calls; the only cached state is the autocommit value in autoCommit and the
    /// batch object.
    /// </summary>
    internal class hpY : KN, KT, gwN, gNO
    {
        /// <summary>
        /// Receives every call the enablearrow path does not handle, plus calls such as hd, hX, hU
        /// and hL that always reach it first or only.
        /// </summary>
        private KN baseConnection;
        /// <summary>
        /// Null until ho first runs under enablearrow; after that only hF changes it, and only
        /// after its autocommit statement has been passed to hph.K without throwing.
        /// </summary>
        private bool? autoCommit;
        /// <summary>
        /// Created on demand by ob or ot and set back to null by hY; Uo, Uh and hk return defaults
        /// while it is null.
        /// </summary>
        private hpK batch;
        /// <summary>
        /// The props object given to the constructor, cast to Af; every enablearrow test, fallback
        /// name and query call reads it.
        /// </summary>
        private Af settings;
        /// <summary>
        /// Receives props in the constructor and again through nz, and answers aX and an.
        /// </summary>
        private hmY helper;

        /// <summary>
        /// The cast to Af throws InvalidCastException if props is of another type, and it happens
        /// before helper.nz is called.
        /// </summary>
        public hpY(Sw props, KN baseConnection)
        {
            // Stored as given, with no null test, so every delegating method depends on a non-null
            // baseConnection.
            this.baseConnection = baseConnection;
            this.helper = new hmY();
            this.settings = (Af)props;

            this.helper.nz(props);
        }

        /// <summary>
        /// Gives callers the wrapped connection object itself, not a copy.
        /// </summary>
        public KN oz()
        {
            return this.baseConnection;
        }

        /// <summary>
        /// Delegated on both paths; enablearrow is not consulted.
        /// </summary>
        public int hd()
        {
            return this.baseConnection.hd();
        }

        /// <summary>
        /// Under enablearrow the value is OK.At over hph.i("autocommit", settings) with true as the
        /// second argument, computed once and cached. With enablearrow off, each call asks the
        /// wrapped connection, and the cache is neither read nor filled.
        /// </summary>
        public bool ho()
        {
            bool retValue;

            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (!this.autoCommit.HasValue)
                {
                    // Filling the cache here means later ho calls, including the one inside hF, do
                    // not call hph.i again.
                    this.autoCommit = OK.At(hph.i("autocommit", this.settings), true);
                }

                retValue = this.autoCommit.Value;
            }
            else
            {
                retValue = this.baseConnection.ho();
            }

            return retValue;
        }

        /// <summary>
        /// Lists catalogs from SHOW DATABASES IN ACCOUNT, taking hs(1, 16) of each row as the name
        /// and skipping rows where it is null. Unlike the other metadata methods, it catches no
        /// hwV, so every error reaches the caller after the finally has run.
        /// </summary>
        public gZC[] hh()
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                dU rstmt = null;

                try
                {
                    gCg<gZC> resList = new gCg<gZC>();

                    // The query text has no scope arguments, so the result is not narrowed by the
                    // database setting.
                    rstmt = hph.K(this.GetCatalogsQuery(), this.settings);

                    while (rstmt.Lq())
                    {
                        string dbName = (string)rstmt.hs(1, 16);

                        if (dbName == null) continue;

                        resList.Add(new gZC(dbName, null));
                    }

                    gZC[] resArray = resList.D();

                    return resArray;
                }
                finally
                {
                    // rstmt stays null when hph.K throws, and this test keeps the finally from
                    // raising a NullReferenceException that would hide the original error.
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.hh();
            }
        }

        /// <summary>
        /// Lists schemas. Each row must have a non-null schema name at index 1, and when a catalog
        /// is known, its catalog name at index 4 must match it through hhC.R under ignorecase or
        /// through ordinal string.Equals otherwise.
        /// </summary>
        public reS[] hg(string catalog)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                // A null catalog falls back to OK.An over settings.Ln("database"); the result both
                // scopes the SHOW SCHEMAS text and acts as the row filter.
                if (catalog == null) catalog = OK.An(this.settings.Ln("database"), (string)null);

                bool ignoreCase = this.settings.hw("ignorecase", false);

                reS[] valRet;
                dU rstmt = null;
                gCg<reS> resList = new gCg<reS>();

                try
                {
                    rstmt = hph.K(this.GetSchemasQuery(catalog), this.settings);

                    while (rstmt.Lq())
                    {
                        string dbName = (string)rstmt.hs(4, 16);
                        string schName = (string)rstmt.hs(1, 16);

                        // Rows without a schema name are skipped before the catalog comparison.
                        if (schName == null) continue;

                        // The catalog filter is applied even though the query is already scoped to
                        // that catalog, so rows are only kept when the names agree under the
                        // chosen comparison.
                        if (catalog != null && (ignoreCase ? !hhC.R(dbName, catalog) : !dbName.Equals(catalog))) continue;

                        resList.Add(new reS(dbName, schName, null));
                    }

                    valRet = resList.D();
                }
                catch (hwV drvex)
                {
                    // Only an hwV whose G() is 2043 is absorbed; the rows collected before it are
                    // returned as the result, and any other code is rethrown.
                    if (!(drvex.G() == 2043))
                    {
                        throw;
                    }

                    valRet = resList.D();
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }

                return valRet;
            }
            else
            {
                return this.baseConnection.hg(catalog);
            }
        }

        /// <summary>
        /// Chooses between two query shapes from includetabletypes: the INFORMATION_SCHEMA.TABLES
        /// select, or a SHOW TABLES/VIEWS/OBJECTS statement. In the select form, the indexes are
        /// fixed by its select list. In the SHOW form, the positions depend on flags filled in by
        /// GetShowObjectsQuery. The SHOW form carries only catalog and schema scope, so table names
        /// are filtered here, and catalog and schema are checked again for both forms.
        /// </summary>
        public reX[] M(string catalog, string schema, string table, string[] tableTypes)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                // Null catalog and schema fall back to OK.An over the database and schema values
                // from settings.Ln, which narrows both the query scope and the client-side
                // filters.
                if (catalog == null) catalog = OK.An(this.settings.Ln("database"), (string)null);
                if (schema == null) schema = OK.An(this.settings.Ln("schema"), (string)null);

                dU rstmt = null;
                gCg<reX> alres = new gCg<reX>();

                try
                {
                    bool includeTableTypes = this.settings.hw("includetabletypes", false);
                    bool ignoreCase = this.settings.hw("ignorecase", false);

                    string showTbl = null;
                    // Acts as an output of GetShowObjectsQuery. flags[0] means SHOW VIEWS was
                    // built and flags[1] means SHOW TABLES; both stay false for OBJECTS and for
                    // the INFORMATION_SCHEMA form.
                    bool[] flags = new bool[2];
                    int i_nm, i_tt, i_tn, i_ty, i_re;

                    if (includeTableTypes == true)
                    {
                        // These indexes follow the select list of GetInformationSchemaTablesQuery:
                        // TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE, COMMENT.
                        i_nm = 0; i_tt = 1; i_tn = 2; i_ty = 3; i_re = 4;

                        showTbl = this.GetInformationSchemaTablesQuery(includeTableTypes, catalog, schema, table, tableTypes);
                    }
                    else
                    {
                        showTbl = this.GetShowObjectsQuery(includeTableTypes, catalog, schema, table, tableTypes, flags);

                        // When flags[0] is set, the catalog, schema and comment indexes move one
                        // place right. With flags[0] false they are 2, 3 and 5; with it true they
                        // are 3, 4 and 6. The name index stays at 1, and index 4 is read as the
                        // type only when neither flag is set.
                        i_nm = !flags[0] ? 2 : 3;
                        i_tt = !flags[0] ? 3 : 4;
                        i_tn = 1; i_ty = 4; i_re = !flags[0] ? 5 : 6;
                    }

                    rstmt = hph.K(showTbl, this.settings);

                    while (rstmt.Lq())
                    {
                        string catalogName = (string)rstmt.hs(i_nm, 16);
                        string schemaName = (string)rstmt.hs(i_tt, 16);
                        string tableName = (string)rstmt.hs(i_tn, 16);

                        // Rows with a null name are skipped before any filter compares it.
                        if (tableName == null) continue;

                        // A null filter argument accepts every value; a non-null one uses hhC.R
                        // when ignorecase is on and ordinal Equals when it is off.
                        if (catalog != null && (ignoreCase ? !hhC.R(catalogName, catalog) : !catalogName.Equals(catalog))) continue;
                        if (schema != null && (ignoreCase ? !hhC.R(schemaName, schema) : !schemaName.Equals(schema))) continue;
                        if (table != null && (ignoreCase ? !hhC.R(tableName, table) : !tableName.Equals(table))) continue;

                        string tableType = null;

                        // With includetabletypes, the type text is kept as read. On the SHOW path,
                        // a single requested TABLE or VIEW fixes the type without reading it;
                        // otherwise it is read from index i_ty.
                        if (includeTableTypes == true) tableType = (string)rstmt.hs(i_ty, 16);
                        else
                        {
                            if (flags[0] == true)
                            {
                                tableType = "VIEW";
                            }
                            else if (flags[1] == true)
                            {
                                tableType = "TABLE";
                            }
                            else
                            {
                                tableType = (string)rstmt.hs(i_ty, 16);
                            }
                        }

                        string description = (string)rstmt.hs(i_re, 16);
                        // Only SHOW-path types pass through hbq.O; INFORMATION_SCHEMA values are
                        // stored unchanged.
                        if (includeTableTypes == false) tableType = hbq.O(tableType);

                        alres.Add(new reX(catalogName, schemaName, tableName, tableType, null, description, false, null));
                    }

                    reX[] valRet = alres.D();

                    return valRet;
                }
                catch (hwV drvex)
                {
                    // Same rule as in hg: a code of 2043 returns the rows collected so far.
                    if (drvex.G() == 2043)
                    {
                        reX[] valRet = alres.D();

                        return valRet;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.M(catalog, schema, table, tableTypes);
            }
        }

        /// <summary>
        /// Builds column metadata from two readers used one after the other. First, the primary-key
        /// rows are indexed by BuildKey, so each column row can be marked as a key with one lookup.
        /// Then the SHOW COLUMNS rows are filtered, mapped to a type code through hpb.S and hph.B,
        /// and turned into gZS entries carrying a flat metadata list.
        /// </summary>
        public gZS[] I(string catalog, string schema, string table, string column)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (catalog == null) catalog = OK.An(this.settings.Ln("database"), (string)null);
                if (schema == null) schema = OK.An(this.settings.Ln("schema"), (string)null);

                bool ignoreCase = this.settings.hw("ignorecase", false);

                dU rstmt = null;
                gCg<gZS> alres = new gCg<gZS>();
                try
                {
                    // Maps the BuildKey of an hpf's a, s, Y and O fields to the hpf itself; a
                    // matching column later takes its key name from K.
                    rVp<string, hpf> hashPK = new rVp<string, hpf>();

                    // The key query is scoped the same way as the column query, so both readers
                    // cover the same catalog, schema and table.
                    rstmt = hph.K(this.GetShowKeysQuery(catalog, schema, table, "PRIMARY", ignoreCase), this.settings);

                    while (rstmt.Lq())
                    {
                        hpf pk = new hpf((string)rstmt.hs(1, 16), (string)rstmt.hs(2, 16), (string)rstmt.hs(3, 16), (string)rstmt.hs(4, 16), (string)rstmt.hs(5, 16), (string)rstmt.hs(6, 16), (string)rstmt.hs(7, 16));
                        hashPK.nk(this.BuildKey(pk.a, pk.s, pk.Y, pk.O), pk);
                    }

                    // rstmt is set to null after Lr so that, if the next hph.K throws, the finally
                    // does not call Lr a second time on the first reader.
                    rstmt.Lr();
                    rstmt = null;

                    // idx advances only for rows that pass every filter, so the ordinals given to
                    // gZS run 0, 1, 2 without gaps for skipped rows.
                    int idx = 0;

                    rstmt = hph.K(this.GetShowColumnsQuery(catalog, schema, table, ignoreCase), this.settings);

                    while (rstmt.Lq())
                    {
                        // Fields are read by fixed index: 9 catalog, 1 schema, 0 table, 2 column,
                        // 3 type text, 4 nullability, 5 default, 8 comment and 10 autoincrement.
                        string catalogName = (string)rstmt.hs(9, 16);
                        string schemaName = (string)rstmt.hs(1, 16);
                        string tableName = (string)rstmt.hs(0, 16);
                        string columnName = (string)rstmt.hs(2, 16);
                        string datatypeName = (string)rstmt.hs(3, 16);
                        string autoIncrement = (string)rstmt.hs(10, 16);
                        string defaultValue = (string)rstmt.hs(5, 16);
                        string comment = (string)rstmt.hs(8, 16);
                        // isNullable comes from OK.Ao between index 4 and the text True, evaluated
                        // before the filters run.
                        bool isNullable = OK.Ao((string)rstmt.hs(4, 16), "True");

                        if (columnName == null) continue;

                        if (catalog != null && (ignoreCase ? !hhC.R(catalogName, catalog) : !catalogName.Equals(catalog))) continue;
                        if (schema != null && (ignoreCase ? !hhC.R(schemaName, schema) : !schemaName.Equals(schema))) continue;
                        if (table != null && (ignoreCase ? !hhC.R(tableName, table) : !tableName.Equals(table))) continue;

                        bool blPK = false;
                        string hashPKName = "";

                        // The key parts are passed in the same order as in the first pass;
                        // otherwise the lookup in hashPK would never match.
                        string hck = this.BuildKey(catalogName, schemaName, tableName, columnName);

                        if (hashPK.ContainsKey(hck))
                        {
                            blPK = true;
                            hashPKName = hashPK.V(hck).K;
                        }

                        int dt_code = 0;
                        // Both settings are read again for every row and passed to hph.B, so they
                        // can change the type code chosen for the same type text.
                        bool decimalAsInt = this.settings.hw("_persist_jdbc_treat_decimal_as_int", false);
                        bool downcastNumber = this.settings.hw("DowncastNumbers", true);

                        // hpb.S parses the type text once, and its R, e and g fields feed hph.B to
                        // produce dt_code.
                        hpb st = hpb.S(datatypeName);
                        dt_code = hph.B(st.R, st.e, st.g, decimalAsInt, downcastNumber);

                        bf dmm = this.settings.nX();
                        // Only dt_code 16 or 1 passes st.r as the second argument, and only 7 or
                        // 12 pass st.e and st.g as the third and fourth; every other code passes
                        // -1 in those positions.
                        gYS oDataColumn = dmm.N(dt_code,
                            ((dt_code == 16 || dt_code == 1) ? st.r : -1),
                            ((dt_code == 7 || dt_code == 12) ? st.e : -1),
                            ((dt_code == 7 || dt_code == 12) ? st.g : -1));

                        // metaArray holds alternating names and values, with names at even
                        // positions and values at odd ones, so each entry must be added as a pair
                        // to keep the list aligned.
                        gCg<string> metaArray = new gCg<string>();
                        metaArray.Add("sf_internaltype");
                        metaArray.Add(st.R);
                        metaArray.Add("sf_bindingtype");
                        metaArray.Add(hph.W(dt_code, st.R));
                        metaArray.Add("sf_autoincrement");
                        metaArray.Add(OK.ii(autoIncrement));

                        // The precision and scale pairs are added only when hpb.S produced a value
                        // other than -1 for them.
                        if (st.e != -1)
                        {
                            metaArray.Add("sf_numeric_precision");
                            metaArray.Add(OK.Az(st.e));
                        }

                        if (st.g != -1)
                        {
                            metaArray.Add("sf_numeric_scale");
                            metaArray.Add(OK.Az(st.g));
                        }

                        // PrimaryKeyName is added only for a column found in hashPK whose key name
                        // does not pass the OK.ip test.
                        if (blPK && !OK.ip(hashPKName))
                        {
                            metaArray.Add("PrimaryKeyName");
                            metaArray.Add(hashPKName);
                        }

                        // isAutoIncrement holds when the autoincrement text fails OK.ip, or when
                        // OK.KX matches the default value against nextval with true as its third
                        // argument. The same flag fills four other gZS positions besides its own.
                        bool isAutoIncrement = !OK.ip(autoIncrement) || OK.KX(defaultValue, "nextval", true);

                        alres.Add(new gZS(idx, catalogName, schemaName, tableName, columnName, dt_code, 0, oDataColumn.q, oDataColumn.S, oDataColumn.F, isAutoIncrement, isAutoIncrement, false, isNullable, isAutoIncrement, blPK, isAutoIncrement, comment, "", metaArray));

                        idx++;
                    }

                    gZS[] valRet = alres.D();

                    return valRet;
                }
                catch (hwV drvex)
                {
                    if (drvex.G() == 2043)
                    {
                        gZS[] valRet = alres.D();
                        return valRet;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.I(catalog, schema, table, column);
            }
        }

        /// <summary>
        /// Lists primary-key rows from SHOW PRIMARY KEYS, scoped as narrowly as the arguments
        /// allow. Catalog and schema fall back to the values from settings whenever OK.ip holds for
        /// them, not only when they are null.
        /// </summary>
        public red[] oa(string catalog, string schema, string table)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (OK.ip(catalog)) catalog = OK.An(this.settings.Ln("database"), (string)null);
                if (OK.ip(schema)) schema = OK.An(this.settings.Ln("schema"), (string)null);

                gCg<red> alres = new gCg<red>();
                bool ignoreCase = this.settings.hw("ignorecase", false);
                dU rstmt = null;

                try
                {
                    // Under ignorecase, GetShowKeysQuery upper-cases the names in the query text,
                    // while the rows are still compared here with hhC.R.
                    rstmt = hph.K(this.GetShowKeysQuery(catalog, schema, table, "PRIMARY", ignoreCase), this.settings);

                    while (rstmt.Lq())
                    {
                        string catalogName = (string)rstmt.hs(1, 16);
                        string schemaName = (string)rstmt.hs(2, 16);
                        string tableName = (string)rstmt.hs(3, 16);
                        string columnName = (string)rstmt.hs(4, 16);
                        // keyOrder comes from index 5 through OK.AM, with (short)1 as its second
                        // argument.
                        short keyOrder = OK.AM((string)rstmt.hs(5, 16), (short)1);
                        string pkName = (string)rstmt.hs(6, 16);

                        if (catalog != null && (ignoreCase ? !hhC.R(catalogName, catalog) : !catalogName.Equals(catalog))) continue;
                        if (schema != null && (ignoreCase ? !hhC.R(schemaName, schema) : !schemaName.Equals(schema))) continue;
                        if (table != null && (ignoreCase ? !hhC.R(tableName, table) : !tableName.Equals(table))) continue;

                        // The remaining red argument is passed as null for every row.
                        red primaryKey = new red(keyOrder, pkName, catalogName, schemaName, tableName, columnName, null);
                        alres.Add(primaryKey);
                    }

                    red[] valRet = alres.D();

                    return valRet;
                }
                catch (hwV drvex)
                {
                    if (drvex.G() == 2043)
                    {
                        // A code of 2043 returns the key rows collected before the error.
                        red[] valRet = alres.D();
                        return valRet;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.oa(catalog, schema, table);
            }
        }

        /// <summary>
        /// A keyKind of 1 requests IMPORTED keys and any other value requests EXPORTED keys. The
        /// filters then test the foreign-key side of each row for IMPORTED and the primary-key side
        /// for EXPORTED, so a table argument selects the referencing table in the first case and
        /// the referenced table in the second.
        /// </summary>
        public gZp[] j(string catalog, string schema, string table, int keyKind)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (catalog == null) catalog = OK.An(this.settings.Ln("database"), (string)null);
                if (schema == null) schema = OK.An(this.settings.Ln("schema"), (string)null);

                bool ignoreCase = this.settings.hw("ignorecase", false);

                dU rstmt = null;
                gCg<gZp> alres = new gCg<gZp>();

                try
                {
                    // The same keyKind value decides the query text and, further down, which side
                    // of each row the filters read.
                    rstmt = hph.K(this.GetShowKeysQuery(catalog, schema, table, (keyKind == 1 ? "IMPORTED" : "EXPORTED"), ignoreCase), this.settings);

                    while (rstmt.Lq())
                    {
                        string pkcatalog = (string)rstmt.hs(1, 16);
                        string pkschema = (string)rstmt.hs(2, 16);
                        string pktable = (string)rstmt.hs(3, 16);
                        string pkcolumn = (string)rstmt.hs(4, 16);
                        string fkcatalog = (string)rstmt.hs(5, 16);
                        string fkschema = (string)rstmt.hs(6, 16);
                        string fktable = (string)rstmt.hs(7, 16);
                        string fkcolumn = (string)rstmt.hs(8, 16);
                        // Index 9 is read with 10 instead of 16 as the second argument and unboxed
                        // to short. The unboxing throws InvalidCastException unless hs returns a
                        // boxed short.
                        short keySeq = (short)rstmt.hs(9, 10);
                        string fkname = (string)rstmt.hs(12, 16);
                        string pkname = (string)rstmt.hs(13, 16);
                        string deferability = (string)rstmt.hs(14, 16);

                        // The argument order is reversed from the other filters in this file: the
                        // requested name is the receiver or first argument, and the row value is
                        // compared against it.
                        if (catalog != null && (ignoreCase ? !hhC.R(catalog, (keyKind == 1 ? fkcatalog : pkcatalog)) : !catalog.Equals((keyKind == 1 ? fkcatalog : pkcatalog)))) continue;
                        if (schema != null && (ignoreCase ? !hhC.R(schema, (keyKind == 1 ? fkschema : pkschema)) : !schema.Equals((keyKind == 1 ? fkschema : pkschema)))) continue;
                        if (table != null && (ignoreCase ? !hhC.R(table, (keyKind == 1 ? fktable : pktable)) : !table.Equals((keyKind == 1 ? fktable : pktable)))) continue;

                        // Index 14 is mapped to a number by GetDeferrability before the gZp is
                        // built.
                        gZp foreignKey = new gZp(keySeq, pkcatalog, pkschema, pktable, pkcolumn, fkcatalog, fkschema, fktable, fkcolumn, pkname, fkname, this.GetDeferrability(deferability), null);
                        alres.Add(foreignKey);
                    }

                    gZp[] valRet = alres.D();

                    return valRet;
                }
                catch (hwV drvex)
                {
                    if (drvex.G() == 2043)
                    {
                        // A code of 2043 returns the keys collected so far.
                        gZp[] valRet = alres.D();
                        return valRet;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.j(catalog, schema, table, keyKind);
            }
        }

        /// <summary>
        /// Answered by mp.N with the settings on both paths; neither enablearrow nor the wrapped
        /// connection is consulted.
        /// </summary>
        public reg[] oq(string catalog, string schema, string table)
        {
            reg[] valRet = mp.N(this.settings, catalog, schema, table);
            return valRet;
        }

        /// <summary>
        /// Lists procedures from SHOW PROCEDURES, or from SHOW USER PROCEDURES when
        /// EnableBuiltInProcedure is false. Only catalog falls back to the database value; a null
        /// schema stays null, which widens the query to the whole database and turns off the schema
        /// filter.
        /// </summary>
        public @ref[] @or(string catalog, string schema, string procedure)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (catalog == null) catalog = OK.An(this.settings.Ln("database"), (string)null);

                dU rstmt = null;
                gCg<@ref> resList = new gCg<@ref>();

                try
                {
                    bool enableBuiltInFunc = this.settings.hw("EnableBuiltInProcedure", true);
                    bool ignoreCase = this.settings.hw("ignorecase", false);

                    rstmt = hph.K(this.GetShowProceduresQuery(catalog, schema, procedure, enableBuiltInFunc), this.settings);

                    while (rstmt.Lq())
                    {
                        // Fields used: 10 catalog, 2 schema, 1 procedure name, 9 description.
                        string catalogName = (string)rstmt.hs(10, 16);
                        string schemaName = (string)rstmt.hs(2, 16);
                        string procName = (string)rstmt.hs(1, 16);
                        string description = (string)rstmt.hs(9, 16);

                        if (catalog != null && (ignoreCase ? !hhC.R(catalogName, catalog) : !catalogName.Equals(catalog))) continue;
                        if (schema != null && (ignoreCase ? !hhC.R(schemaName, schema) : !schemaName.Equals(schema))) continue;
                        if (procedure != null && (ignoreCase ? !hhC.R(procName, procedure) : !procName.Equals(procedure))) continue;

                        // The remaining @ref arguments are passed as null for every procedure.
                        @ref proc = new @ref(catalogName, schemaName, procName, (string)null, description, (IList<string>)null);
                        resList.Add(proc);
                    }

                    @ref[] valRet = resList.D();

                    return valRet;
                }
                catch (hwV drvex)
                {
                    if (drvex.G() == 2043)
                    {
                        // A code of 2043 returns the procedures collected so far.
                        @ref[] valRet = resList.D();
                        return valRet;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.@or(catalog, schema, procedure);
            }
        }

        /// <summary>
        /// Returns parameter entries for each matching procedure. It emits one entry for a scalar
        /// return, or one per column of a TABLE return, followed by one entry per argument, all
        /// worked out from DESC PROCEDURE rows. The four named procedures are sent to the wrapped
        /// connection before the enablearrow test, so they never take the query path.
        /// </summary>
        public reb[] oM(string catalog, string schema, string procedure)
        {
            if (OK.Ao(procedure, "GetSSOAuthorizationURL")
                || OK.Ao(procedure, "GetOAuthAccessToken")
                || OK.Ao(procedure, "GetOAuthAuthorizationURL")
                || OK.Ao(procedure, "RefreshOAuthAccessToken"))
            {
                return this.baseConnection.oM(catalog, schema, procedure);
            }

            if (this.settings.hw("enablearrow", hbO.djl))
            {
                // Empty or null names, as judged by OK.ip, fall back to the values from settings.
                if (OK.ip(catalog)) catalog = OK.An(this.settings.Ln("database"), (string)null);
                if (OK.ip(schema)) schema = OK.An(this.settings.Ln("schema"), (string)null);

                dU rstmt = null;
                gCg<reb> resList = new gCg<reb>();

                try
                {
                    bool enableBuiltInFunc = this.settings.hw("EnableBuiltInProcedure", true);
                    rstmt = hph.K(this.GetShowProceduresQuery(catalog, schema, procedure, enableBuiltInFunc), this.settings);

                    while (rstmt.Lq())
                    {
                        string catalogName = (string)rstmt.hs(10, 16);
                        string schemaName = (string)rstmt.hs(2, 16);
                        string procName = (string)rstmt.hs(1, 16);
                        string arguments = (string)rstmt.hs(8, 16);
                        string description = (string)rstmt.hs(9, 16);
                        bool isBuiltIn = OK.At((string)rstmt.hs(3, 16), false);

                        // Unlike in @or, these filters always use hhC.R and do not read
                        // ignorecase.
                        if (catalog != null && !hhC.R(catalogName, catalog)) continue;
                        if (schema != null && !hhC.R(schemaName, schema)) continue;
                        if (procedure != null && !hhC.R(procName, procedure)) continue;

                        // Reaching a row flagged as built in returns an empty array at once,
                        // discarding the parameters already gathered for earlier procedures.
                        if (isBuiltIn)
                        {
                            return new reb[0];
                        }

                        // The argument text is cut between the first '(' and the first ')'. For
                        // F(NUMBER, VARCHAR) the positions are 1 and 17, so hhC.Lb receives 2 and
                        // 17. Without a '(', the start becomes 0.
                        int i_lidx = arguments.IndexOf('(');
                        int i_ridx = arguments.IndexOf(")");
                        string arg = hhC.Lb(arguments, i_lidx + 1, i_ridx);

                        // A second reader is opened for each procedure and given to Lr after its
                        // loop; the outer finally covers only rstmt.
                        dU describeReader = hph.K(this.GetDescribeProcedureQuery(catalogName, schemaName, procName, arg), this.settings);

                        // flag gains 1 for a signature row and 2 for a returns row, so the early
                        // break at 2 happens only when a returns row comes before any signature
                        // row. With the signature first, the sum goes 1 then 3 and every row is
                        // read. If the break happens, arg keeps the text cut from index 8.
                        int flag = 0;
                        string returning = null;

                        while (describeReader.Lq())
                        {
                            string propType = (string)describeReader.hs(0, 16);
                            string val = (string)describeReader.hs(1, 16);

                            if (OK.Ao(propType, "signature"))
                            {
                                flag++;
                                arg = val;
                            }
                            else if (OK.Ao(propType, "returns"))
                            {
                                flag += 2;
                                returning = val;
                            }

                            if (flag == 2) break;
                        }

                        describeReader.Lr();

                        // A procedure whose returns value passes OK.ip is skipped entirely,
                        // including its arguments.
                        if (OK.ip(returning)) continue;

                        bf fnttype = this.settings.nX();

                        // For a scalar return such as NUMBER(38,0), the '(' is at 6 and the ')' at
                        // 11. The text between them goes to OK.KU with a comma; the first piece
                        // gives i_precision and an optional second piece gives i_scale, both
                        // through OK.Ax with -1. A '(' at position 0 is not taken here, because
                        // these tests use > 0.
                        if (!OK.KB(returning, "TABLE", true))
                        {
                            i_lidx = i_ridx = -1;
                            if (returning.IndexOf("(") > 0) i_lidx = returning.IndexOf("(");
                            if (returning.IndexOf(")") > 0) i_ridx = returning.IndexOf(")");

                            int i_precision = -1, i_scale = -1;
                            if (i_lidx > 0 && i_ridx > 0)
                            {
                                string[] numParam = OK.KU(hhC.Lb(returning, i_lidx + 1, i_ridx), true, ",");

                                i_precision = OK.Ax(numParam[0], -1);
                                if (numParam.Length == 2)
                                {
                                    i_scale = OK.Ax(numParam[1], -1);
                                }

                                // After the numbers are taken, returning keeps only the part
                                // before the '(' for the type lookup.
                                returning = hhC.Lb(returning, 0, i_lidx);
                            }

                            string[] strValPair = OK.KU(returning, true, " ");

                            // When the space split yields more than one piece, only the first is
                            // kept as the type name.
                            if (strValPair.Length > 1) returning = strValPair[0];

                            bool persistDecimalAsInt = this.settings.hw("_persist_jdbc_treat_decimal_as_int", false);
                            bool downcastNumber = this.settings.hw("DowncastNumbers", true);

                            int dtype = hph.B(returning, i_precision, i_scale, persistDecimalAsInt, downcastNumber);

                            // The precision serves as the length argument only when dtype is 16;
                            // precision and scale are passed in the third and fourth positions
                            // whatever the type.
                            gYS oDataColumn = fnttype.N(dtype, dtype == 16 ? i_precision : -1, i_precision, i_scale);

                            // Return entries use the procedure name in the last slot of the
                            // [catalog].[schema].[proc].[@name] pattern, and pass 6 in the seventh
                            // reb position where argument entries pass 1.
                            string default_col_name = OK.pW("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalogName, schemaName, procName, procName });

                            gCg<string> metaArray1 = new gCg<string>();

                            metaArray1.Add("sf_bindingtype");
                            metaArray1.Add(hph.W(dtype, returning));

                            resList.Add(new reb(0, default_col_name, catalogName, schemaName, procName, procName, 6, dtype, oDataColumn.q, oDataColumn.S, oDataColumn.F, true, true, returning, description, metaArray1));
                        }
                        else
                        {
                            // For a TABLE return, the text between the first '(' and the first ')'
                            // is split on commas. Each piece must split on a space into exactly
                            // two parts, a name and a type, and any other piece is skipped.
                            i_lidx = i_ridx = -1;
                            if (returning.IndexOf("(") >= 0) i_lidx = returning.IndexOf("(");
                            if (returning.IndexOf(")") > 0) i_ridx = returning.IndexOf(")");
                            if (i_lidx >= 0 && i_ridx > 0)
                            {
                                returning = hhC.Lb(returning, i_lidx + 1, i_ridx);
                            }

                            string[] pnarr = OK.KU(returning, true, ",");

                            for (int k = 0; k < pnarr.Length; k++)
                            {
                                string[] valPair = OK.KU(pnarr[k], true, " ");

                                if (valPair.Length != 2) continue;

                                string propName = valPair[0];
                                string propType = valPair[1];

                                bool persistDecimalAsInt = this.settings.hw("_persist_jdbc_treat_decimal_as_int", false);
                                bool downcastNumber = this.settings.hw("DowncastNumbers", true);

                                int dtype = hph.B(propType, 0, 0, persistDecimalAsInt, downcastNumber);

                                // Table columns and arguments get no precision or scale: dtype 16
                                // passes 16777216 as its length argument, and every other type
                                // passes -1.
                                gYS oDataColumn = fnttype.N(dtype, dtype == 16 ? 16777216 : -1, -1, -1);

                                string default_col_name = OK.pW("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalogName, schemaName, procName, propName });

                                gCg<string> metaArray1 = new gCg<string>();

                                metaArray1.Add("sf_bindingtype");
                                metaArray1.Add(hph.W(dtype, propType));

                                resList.Add(new reb(0, default_col_name, catalogName, schemaName, procName, propName, 6, dtype, oDataColumn.q, oDataColumn.S, oDataColumn.F, true, true, propType, description, metaArray1));
                            }
                        }

                        // arg now holds either the last signature value or the text cut from index
                        // 8. For (X NUMBER) the '(' at 0 and the ')' at 9 leave X NUMBER, which
                        // becomes one argument entry.
                        i_lidx = i_ridx = -1;
                        if (arg.IndexOf("(") >= 0) i_lidx = arg.IndexOf("(");
                        if (arg.IndexOf(")") > 0) i_ridx = arg.IndexOf(")");
                        if (i_lidx >= 0 && i_ridx > 0)
                        {
                            arg = hhC.Lb(arg, i_lidx + 1, i_ridx);
                        }

                        string[] pnarr1 = OK.KU(arg, true, ",");

                        for (int k = 0; k < pnarr1.Length; k++)
                        {
                            string[] valPair = OK.KU(pnarr1[k], true, " ");

                            if (valPair.Length != 2) continue;

                            string propName = valPair[0];
                            string propType = valPair[1];

                            bool persistDecimalAsInt = this.settings.hw("_persist_jdbc_treat_decimal_as_int", false);
                            bool downcastNumber = this.settings.hw("DowncastNumbers", true);

                            int dtype = hph.B(propType, 0, 0, persistDecimalAsInt, downcastNumber);
                            gYS oDataColumn = fnttype.N(dtype, dtype == 16 ? 16777216 : -1, -1, -1);

                            string default_col_name = OK.pW("[{0}].[{1}].[{2}].[@{3}]", new string[] { catalogName, schemaName, procName, propName });

                            gCg<string> metaArray1 = new gCg<string>();

                            metaArray1.Add("sf_bindingtype");
                            metaArray1.Add(hph.W(dtype, propType));

                            // Argument entries differ from return entries only in their name
                            // source and the 1 passed in the seventh position.
                            resList.Add(new reb(0, default_col_name, catalogName, schemaName, procName, propName, 1, dtype, oDataColumn.q, oDataColumn.S, oDataColumn.F, true, true, propType, description, metaArray1));
                        }
                    }

                    reb[] valRet = resList.D();

                    return valRet;
                }
                catch (hwV drvex)
                {
                    if (drvex.G() == 2043)
                    {
                        // A code of 2043 returns every entry built so far, including those of
                        // procedures already finished.
                        reb[] valRet = resList.D();
                        return valRet;
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    if (rstmt != null)
                    {
                        rstmt.Lr();
                    }
                }
            }
            else
            {
                return this.baseConnection.oM(catalog, schema, procedure);
            }
        }

        /// <summary>
        /// A NativeQuery select is checked first and, when it applies, yields a Yh before any other
        /// statement type is considered. Otherwise an hbY statement gets an hlC and everything else
        /// an hlV. enablearrow is not consulted here.
        /// </summary>
        public Yr hv(reA request)
        {
            Yr nativeStatement = this.GetNativeQueryStatement(request);
            gYb statement;

            if (nativeStatement != null)
            {
                return nativeStatement;
            }

            statement = request.i().Ij();
            if (statement is hbY)
            {
                return new hlC(this.settings, request);
            }

            return new hlV(this.settings, request);
        }

        /// <summary>
        /// Only an hlV under enablearrow answers through its own Ck; any other statement, or any
        /// statement when enablearrow is off, goes to the wrapped connection.
        /// </summary>
        public reK hC(Yr statement)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (statement is hlV)
                {
                    return ((hlV)statement).Ck();
                }
            }

            return this.baseConnection.hC(statement);
        }

        /// <summary>
        /// objName is taken from the parsed statement for Exec, Call and TableFunction expressions,
        /// each guarded against a missing part, and it stays null for every other expression type.
        /// </summary>
        public dU oI(Yr statement, reV parameters, int options)
        {
            string objName = null;
            gAT sqlExp = statement.Xv().i();
            gmV expType = sqlExp.IY();

            if (expType == gmV.Exec
                && sqlExp.jr() != null)
            {
                objName = sqlExp.jr().D();
            }
            else if (expType == gmV.Call
                && sqlExp.jq() != null)
            {
                objName = sqlExp.jq().m();
            }
            else if (expType == gmV.TableFunction)
            {
                objName = gUd.f(new gAZ(sqlExp.It())).B();
            }

            // These four names go to the wrapped connection regardless of enablearrow, matching
            // the same list in oM.
            if (OK.Ao(objName, "GetSSOAuthorizationURL")
                || OK.Ao(objName, "GetOAuthAccessToken")
                || OK.Ao(objName, "GetOAuthAuthorizationURL")
                || OK.Ao(objName, "RefreshOAuthAccessToken"))
            {
                return this.baseConnection.oI(statement, parameters, options);
            }

            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (statement is hlV)
                {
                    return ((hlV)statement).rk(parameters, options);
                }

                // A statement of any other type is wrapped in a new hlV built from its Xv()
                // request, so under enablearrow every execution runs through hlV.rk.
                hlV arrowStatement = new hlV(this.settings, statement.Xv());
                return arrowStatement.rk(parameters, options);
            }

            return this.baseConnection.oI(statement, parameters, options);
        }

        /// <summary>
        /// Tests the connection in two steps. The wrapped connection's hU runs outside the try, so
        /// its exceptions propagate unwrapped. Then select CURRENT_VERSION(); must return at least
        /// one row. Any exception from the second step, including the Check version failed one, is
        /// rethrown with the Test connection failed prefix and the OK.pz text. The finally calls Lr
        /// on the reader before XF on the statement.
        /// </summary>
        public void hU()
        {
            this.baseConnection.hU();

            hlV statement = null;
            dU reader = null;

            try
            {
                gAT query = gAT.O("select CURRENT_VERSION();");
                reA request = new reA(query, 1);
                statement = new hlV(this.settings, request);
                reader = statement.rk(null, 0);

                if (!reader.Lq())
                {
                    throw new Exception("Check version failed.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Test connection failed, error: " + OK.pz(ex));
            }
            finally
            {
                if (reader != null)
                {
                    reader.Lr();
                }

                if (statement != null)
                {
                    statement.XF();
                }
            }
        }

        /// <summary>
        /// After the wrapped connection's hL, sends USE WAREHOUSE, then USE DATABASE, then USE
        /// SCHEMA. Each is nested inside the previous test, so a database is only applied when a
        /// warehouse is set, and a schema only when both are. With an authentication value of OAuth
        /// or PKCE and initiateoauth OFF, it returns before any USE statement.
        /// </summary>
        public void hL()
        {
            this.baseConnection.hL();

            string authScheme = this.settings.Ln("");

            if (OK.Ao(authScheme, "OAuth") || OK.Ao(authScheme, "PKCE"))
            {
                string initiateOAuth = this.settings.Ln("initiateoauth");

                if (OK.Ao(initiateOAuth, "OFF"))
                {
                    return;
                }
            }

            hhb next = new hhb();

            if (!OK.ip(this.settings.Ln("warehouse")))
            {
                string warehouse = this.settings.Ln("warehouse");

                // Each name goes through hph.G before being appended; the builder is reused, with
                // B(0) called after one statement is sent and before the next is appended.
                next.kE("USE WAREHOUSE ").kE(hph.G(warehouse));
                hph.K(next.ToString(), this.settings);

                next.B(0);

                if (!OK.ip(this.settings.Ln("database")))
                {
                    string database = this.settings.Ln("database");

                    next.kE("USE DATABASE ").kE(hph.G(database));
                    hph.K(next.ToString(), this.settings);

                    next.B(0);

                    if (!OK.ip(this.settings.Ln("schema")))
                    {
                        string schema = this.settings.Ln("schema");

                        next.kE("USE SCHEMA ").kE(hph.G(schema));
                        hph.K(next.ToString(), this.settings);
                    }
                }
            }
        }

        public void hX()
        {
            this.baseConnection.hX();
        }

        public void hn()
        {
        }

        /// <summary>
        /// Acts only under enablearrow, and only when enabled differs from ho(), so the first call
        /// may trigger ho's one-time read. The cache is assigned after hph.K returns, so an
        /// exception from hph.K leaves the cached value unchanged. With enablearrow off, the method
        /// does nothing.
        /// </summary>
        public void hF(bool enabled)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                bool current = this.ho();

                if (enabled != current)
                {
                    hph.K(hph.H("autocommit", enabled ? "True" : "False"), this.settings);
                    this.autoCommit = enabled;
                }
            }
        }

        /// <summary>
        /// Under enablearrow, begin transaction is sent first; the wrapped connection's hp runs on
        /// both paths.
        /// </summary>
        public void hp()
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                hph.K("begin transaction", this.settings);
            }

            this.baseConnection.hp();
        }

        /// <summary>
        /// Under enablearrow, commit is sent first; the wrapped connection's ha runs on both paths.
        /// </summary>
        public void ha()
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                hph.K("commit", this.settings);
            }

            this.baseConnection.ha();
        }

        /// <summary>
        /// Sends rollback only under enablearrow; with enablearrow off, the method does nothing.
        /// </summary>
        public void hq()
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                hph.K("rollback", this.settings);
            }
        }

        public void hE(int timeout)
        {
        }

        /// <summary>
        /// An hlV under enablearrow gets Cg first; the wrapped connection's hw is then called for
        /// every statement.
        /// </summary>
        public void hw(Yr statement)
        {
            if (this.settings.hw("enablearrow", hbO.djl))
            {
                if (statement is hlV)
                {
                    ((hlV)statement).Cg();
                }
            }

            this.baseConnection.hw(statement);
        }

        public void ob(Yr statement, gAT query)
        {
            int retry = 1;

            do
            {
                try
                {
                    if (this.batch == null)
                    {
                        // Creating the batch here means that after hY has dropped it, the next ob
                        // or ot starts a new hpK with the current settings.
                        this.batch = new hpK(this.settings);
                    }

                    this.batch.ob(statement, query);
                    return;
                }
                catch (IT exp)
                {
                    if (!OK.pr(exp, typeof(Iq)))
                    {
                        throw;
                    }

                    if (this.@as(exp))
                    {
                        retry++;
                    }
                }
                finally
                {
                    retry--;
                }
            } while (retry > 0);
        }

        /// <summary>
        /// Follows the same lazy creation and retry trace as ob, and also forwards the parameters
        /// to the batch.
        /// </summary>
        public void ot(Yr statement, gAT query, reV parameters)
        {
            int retry = 1;

            do
            {
                try
                {
                    if (this.batch == null)
                    {
                        this.batch = new hpK(this.settings);
                    }

                    this.batch.ot(statement, query, parameters);
                    return;
                }
                catch (IT exp)
                {
                    if (!OK.pr(exp, typeof(Iq)))
                    {
                        throw;
                    }

                    if (this.@as(exp))
                    {
                        retry++;
                    }
                }
                finally
                {
                    retry--;
                }
            } while (retry > 0);
        }

        /// <summary>
        /// Calls the batch's own hY and then drops the reference, so Uo, Uh and hk return their
        /// defaults until ob or ot creates a new batch.
        /// </summary>
        public void hY()
        {
            if (this.batch != null)
            {
                this.batch.hY();
                this.batch = null;
            }
        }

        /// <summary>
        /// Returns an empty array when no batch exists. On a retried failure, retVal is never
        /// reassigned, so a failed reconnect ends the loop with that empty array. The batch is kept
        /// afterwards; only hY clears it.
        /// </summary>
        public int[] hs()
        {
            int retry = 1;
            int[] retVal = new int[0];

            do
            {
                try
                {
                    if (this.batch == null)
                    {
                        return retVal;
                    }

                    retVal = this.batch.hs();

                    return retVal;
                }
                catch (IT exp)
                {
                    if (!OK.pr(exp, typeof(Iq)))
                    {
                        throw;
                    }

                    if (this.@as(exp))
                    {
                        retry++;
                    }
                }
                finally
                {
                    retry--;
                }
            } while (retry > 0);

            return retVal;
        }

        /// <summary>
        /// Returns 0 when no batch exists, otherwise whatever the batch reports for index.
        /// </summary>
        public int Uo(int index)
        {
            int retVal;

            if (this.batch == null)
            {
                retVal = 0;
            }
            else
            {
                retVal = this.batch.Uo(index);
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when no batch exists, otherwise the batch's answer for rowIdx.
        /// </summary>
        public Exception Uh(int rowIdx)
        {
            Exception retVal;

            if (this.batch == null)
            {
                retVal = null;
            }
            else
            {
                retVal = this.batch.Uh(rowIdx);
            }

            return retVal;
        }

        /// <summary>
        /// Returns 0 when no batch exists, otherwise the batch's hk.
        /// </summary>
        public int hk()
        {
            int retVal;

            if (this.batch == null)
            {
                retVal = 0;
            }
            else
            {
                retVal = this.batch.hk();
            }

            return retVal;
        }

        /// <summary>
        /// Ignores both arguments on every path.
        /// </summary>
        public void oz(string name, string value)
        {
        }

        /// <summary>
        /// Delegated to helper, which holds the props given in the constructor and in any later nz
        /// call.
        /// </summary>
        public gwT aX(reA request)
        {
            gwT retValue = this.helper.aX(request);

            return retValue;
        }

        public gwT an(reA request)
        {
            gwT retValue = this.helper.an(request);

            return retValue;
        }

        /// <summary>
        /// Returns the same object that was cast from props in the constructor.
        /// </summary>
        public Sw ah()
        {
            Sw retValue = this.settings;

            return retValue;
        }

        /// <summary>
        /// Passes new props only to helper; settings keeps the constructor's object, so the
        /// enablearrow tests and queries go on reading it.
        /// </summary>
        public void nz(Sw props)
        {
            this.helper.nz(props);
        }

        /// <summary>
        /// Performs the reconnect used by the batch retries. It returns false at once unless OK.pr
        /// accepts error against Iq. Otherwise it saves the current _persist_sessiontoken value as
        /// _persist_previous_sessiontoken, overwrites the token with an empty string, and runs hL
        /// again. It returns true only when hL finishes; any exception from those steps is caught
        /// and yields false.
        /// </summary>
        public bool @as(Exception error)
        {
            bool retValue = false;

            if (!OK.pr(error, typeof(Iq))) return false;

            try
            {
                string prevSessionToken = this.settings.Ln("_persist_sessiontoken");

                this.settings.hC("_persist_previous_sessiontoken", prevSessionToken);
                this.settings.hC("_persist_sessiontoken", "");

                this.hL();

                retValue = true;
            }
            catch (Exception)
            {
                return retValue;
            }

            return retValue;
        }

        public void ak(Exception error)
        {
        }

        /// <summary>
        /// Returns fixed text, so catalog listing is never narrowed by the arguments or settings.
        /// </summary>
        private string GetCatalogsQuery()
        {
            string next = "SHOW DATABASES IN ACCOUNT";

            return next;
        }

        /// <summary>
        /// Without a catalog, the text is SHOW SCHEMAS with no scope; with one, IN and
        /// hph.G(catalog) are appended.
        /// </summary>
        private string GetSchemasQuery(string catalog)
        {
            hhb query = new hhb();
            query.kE("SHOW SCHEMAS ");

            if (catalog != null)
            {
                query.kE("IN ").kE(hph.G(catalog));
            }

            string retVal = query.ToString();

            return retVal;
        }

        /// <summary>
        /// Builds SHOW TABLES, SHOW VIEWS or SHOW OBJECTS and reports in flags which of the first
        /// two was chosen. table and tableTypes do not enter the text beyond the single-type check,
        /// so callers filter rows themselves. The scope narrows from account to database to schema
        /// as catalog and then schema are present, and a schema without a catalog still gives IN
        /// ACCOUNT.
        /// </summary>
        private string GetShowObjectsQuery(bool includeTableTypes, string catalog, string schema, string table, string[] tableTypes, bool[] flags)
        {
            hhb next = new hhb();

            next.kE("SHOW ");

            bool isView = false;
            bool isTable = false;

            // Only a single requested type, with includeTableTypes false, chooses TABLES or VIEWS;
            // no types, several types, or includeTableTypes true give OBJECTS with both flags
            // false.
            if (!includeTableTypes && tableTypes != null && tableTypes.Length == 1)
            {
                if (OK.Ao(tableTypes[0], "TABLE"))
                {
                    isTable = true;
                }
                else if (OK.Ao(tableTypes[0], "VIEW"))
                {
                    isView = true;
                }

                flags[0] = isView;
                flags[1] = isTable;

                if (isTable)
                {
                    next.kE("TABLES ");
                }

                if (isView)
                {
                    next.kE("VIEWS ");
                }
            }
            else
            {
                flags[0] = false;
                flags[1] = false;

                next.kE("OBJECTS ");
            }

            if (catalog == null)
            {
                next.kE("IN ACCOUNT");
            }
            else if (schema == null)
            {
                next.kE("IN DATABASE ").kE(hph.G(catalog));
            }
            else
            {
                next.kE("IN SCHEMA ").kE(hph.G(catalog)).kE(".").kE(hph.G(schema));
            }

            string retVal = next.ToString();

            return retVal;
        }

        /// <summary>
        /// Builds a select of five columns from the catalog's INFORMATION_SCHEMA.TABLES through the
        /// gAY statement model and renders it with hbV. Each non-null name adds an equality, the
        /// type equalities are joined with Or into one condition, and all conditions are joined
        /// with And as the WHERE.
        /// </summary>
        private string GetInformationSchemaTablesQuery(bool includeTableTypes, string catalog, string schema, string table, string[] tableTypes)
        {
            gAY st = new gAY(new hbS());

            st.ra(new gAX(catalog, "INFORMATION_SCHEMA", "TABLES"));

            gfg<gfJ> sl = new gfg<gfJ>();

            sl.Add(new gbN("TABLE_CATALOG"));
            sl.Add(new gbN("TABLE_SCHEMA"));
            sl.Add(new gbN("TABLE_NAME"));
            sl.Add(new gbN("TABLE_TYPE"));
            sl.Add(new gbN("COMMENT"));

            st.rL(sl);

            gCg<gfq> conditions = new gCg<gfq>();
            gCg<gfq> typeConditions = new gCg<gfq>();

            if (catalog != null) conditions.Add(gmw.y("TABLE_CATALOG", gSm.Equal, catalog));
            if (schema != null) conditions.Add(gmw.y("TABLE_SCHEMA", gSm.Equal, schema));
            if (table != null) conditions.Add(gmw.y("TABLE_NAME", gSm.Equal, table));

            if (tableTypes != null)
            {
                // With includeTableTypes false, TABLE or BASE TABLE expands to every entry of
                // hbq.n and VIEW to every entry of hbq.K. Any other requested type is dropped from
                // the list.
                if (!includeTableTypes)
                {
                    gCg<string> mappedTypes = new gCg<string>();

                    for (int ms = 0; ms < tableTypes.Length; ms++)
                    {
                        if (OK.Ao(tableTypes[ms], "TABLE") || OK.Ao(tableTypes[ms], "BASE TABLE"))
                        {
                            for (int u = 0; u < hbq.n.Length; u++)
                            {
                                mappedTypes.Add(hbq.n[u]);
                            }
                        }
                        else if (OK.Ao(tableTypes[ms], "VIEW"))
                        {
                            for (int u = 0; u < hbq.K.Length; u++)
                            {
                                mappedTypes.Add(hbq.K[u]);
                            }
                        }
                    }

                    tableTypes = mappedTypes.D();
                }

                for (int ms = 0; ms < tableTypes.Length; ms++)
                {
                    typeConditions.Add(gmw.y("TABLE_TYPE", gSm.Equal, tableTypes[ms]));
                }
            }

            // When no type equality was built, no Or group is added, so the type does not restrict
            // the rows.
            if (typeConditions.Ms() > 0) conditions.Add(gmw.Q(typeConditions, gbf.Or));

            gfq where = gmw.Q(conditions, gbf.And);

            st.rX(where);

            gYX writer = new hbV();

            string retVal = writer.KE(st);

            return retVal;
        }

        /// <summary>
        /// Appends keyKind as given, so PRIMARY yields SHOW PRIMARY KEYS IN TABLE followed by the
        /// three names joined with dots, each through hph.G. The scope stops at the first missing
        /// name: no catalog gives ACCOUNT whatever schema and table hold, and a table without a
        /// schema gives the whole database.
        /// </summary>
        private string GetShowKeysQuery(string catalog, string schema, string table, string keyKind, bool ignoreCase)
        {
            // Under ignoreCase, each name that fails OK.ip is upper-cased with ToUpper, which uses
            // the current culture. The query then names the upper-case forms, while the callers'
            // row filters compare through hhC.R.
            if (ignoreCase)
            {
                catalog = OK.ip(catalog) ? catalog : catalog.ToUpper();
                schema = OK.ip(schema) ? schema : schema.ToUpper();
                table = OK.ip(table) ? table : table.ToUpper();
            }

            hhb pkq = new hhb();

            pkq.kE("SHOW ").kE(keyKind).kE(" KEYS ").kE("IN ");

            if (catalog != null)
            {
                if (schema != null)
                {
                    if (table != null)
                    {
                        pkq.kE("TABLE ").kE(hph.G(catalog)).kE(".").kE(hph.G(schema)).kE(".").kE(hph.G(table));
                    }
                    else
                    {
                        pkq.kE("SCHEMA ").kE(hph.G(catalog)).kE(".").kE(hph.G(schema));
                    }
                }
                else
                {
                    pkq.kE("DATABASE ").kE(hph.G(catalog));
                }
            }
            else
            {
                pkq.kE("ACCOUNT");
            }

            string retVal = pkq.ToString();

            return retVal;
        }

        /// <summary>
        /// Uses the same upper-casing and stop-at-first-missing rule as GetShowKeysQuery, producing
        /// IN ACCOUNT, IN DATABASE, IN SCHEMA or IN TABLE.
        /// </summary>
        private string GetShowColumnsQuery(string catalog, string schema, string table, bool ignoreCase)
        {
            if (ignoreCase)
            {
                catalog = OK.ip(catalog) ? catalog : catalog.ToUpper();
                schema = OK.ip(schema) ? schema : schema.ToUpper();
                table = OK.ip(table) ? table : table.ToUpper();
            }

            hhb pkq = new hhb();

            pkq.kE("SHOW COLUMNS ");

            if (catalog == null)
            {
                pkq.kE("IN ACCOUNT");
            }
            else if (schema == null)
            {
                pkq.kE("IN DATABASE ").kE(hph.G(catalog));
            }
            else if (table == null)
            {
                pkq.kE("IN SCHEMA ").kE(hph.G(catalog)).kE(".").kE(hph.G(schema));
            }
            else
            {
                pkq.kE("IN TABLE ").kE(hph.G(catalog)).kE(".").kE(hph.G(schema)).kE(".").kE(hph.G(table));
            }

            string retVal = pkq.ToString();

            return retVal;
        }

        /// <summary>
        /// builtIn picks PROCEDURES and its absence USER PROCEDURES; procedure is not part of the
        /// text, so the callers filter by name.
        /// </summary>
        private string GetShowProceduresQuery(string catalog, string schema, string procedure, bool builtIn)
        {
            hhb pkq = new hhb();

            pkq.kE("SHOW ");

            if (builtIn)
            {
                pkq.kE("PROCEDURES ");
            }
            else
            {
                pkq.kE("USER PROCEDURES ");
            }

            if (catalog == null)
            {
                pkq.kE("IN ACCOUNT");
            }
            else if (schema == null)
            {
                pkq.kE("IN DATABASE ").kE(hph.G(catalog));
            }
            else
            {
                pkq.kE("IN SCHEMA ").kE(hph.G(catalog)).kE(".").kE(hph.G(schema));
            }

            string retVal = pkq.ToString();

            return retVal;
        }

        /// <summary>
        /// Names pass through hph.G, but arguments is inserted unchanged between the parentheses. A
        /// catalog is written only together with a schema, so a catalog alone gives an unqualified
        /// procedure name.
        /// </summary>
        private string GetDescribeProcedureQuery(string catalog, string schema, string procedure, string arguments)
        {
            hhb pkq = new hhb();

            pkq.kE("DESC PROCEDURE ");

            if (catalog != null)
            {
                if (schema != null)
                {
                    pkq.kE(hph.G(catalog)).kE(".").kE(hph.G(schema)).kE(".");
                }
            }
            else
            {
                if (schema != null)
                {
                    pkq.kE(hph.G(schema)).kE(".");
                }
            }
            pkq.kE(hph.G(procedure)).kE("(").kE(arguments).kE(")");

            string retVal = pkq.ToString();

            return retVal;
        }

        /// <summary>
        /// Maps INITIALLY DEFERRED to 5 and INITIALLY IMMEDIATE to 6; null, NOT DEFERRABLE and any
        /// other text give 7.
        /// </summary>
        private int GetDeferrability(string deferrability)
        {
            int retVal;

            if (deferrability == null || OK.Ao(deferrability, "NOT DEFERRABLE"))
            {
                retVal = 7;
            }
            else if (OK.Ao(deferrability, "INITIALLY DEFERRED"))
            {
                retVal = 5;
            }
            else if (OK.Ao(deferrability, "INITIALLY IMMEDIATE"))
            {
                retVal = 6;
            }
            else
            {
                retVal = 7;
            }

            return retVal;
        }

        /// <summary>
        /// Every part is followed by a \0 separator, even when it is left out, so neighbouring
        /// parts cannot run together. DB, S, T, C gives DB\0S\0T\0C\0, and AB, C differs from A, BC
        /// in the first two positions.
        /// </summary>
        private string BuildKey(string catalog, string schema, string table, string column)
        {
            hhb key = new hhb();

            if (!OK.ip(catalog))
            {
                key.kE(catalog);
            }

            key.kE("\0");

            if (!OK.ip(schema))
            {
                key.kE(schema);
            }

            key.kE("\0");

            if (!OK.ip(table))
            {
                key.kE(table);
            }

            key.kE("\0");

            if (!OK.ip(column))
            {
                key.kE(column);
            }

            key.kE("\0");

            string retVal = key.ToString();

            return retVal;
        }

        /// <summary>
        /// Returns null unless the request is a Select with exactly one gmd column over a table
        /// reference that passes GX() and whose B() matches NativeQuery through OK.Ao. A gAV must
        /// also have a null Mw() and null or empty IY(), II() and It(); otherwise it throws through
        /// ZY.A instead of returning null.
        /// </summary>
        private Yr GetNativeQueryStatement(reA request)
        {
            gYb statement = request.i().Ij();
            gmV statementType = request.i().IY();

            if (statement == null || statementType != gmV.Select)
            {
                return null;
            }

            gfg<gfJ> columns = statement.ME();

            if (columns.m() != 1)
            {
                return null;
            }

            gfJ column = columns.D(0);

            if (!(column is gmd))
            {
                return null;
            }

            gAX tableRef = statement.MF();

            if (!tableRef.GX())
            {
                return null;
            }

            if (!OK.Ao(tableRef.B(), "NativeQuery"))
            {
                return null;
            }

            if (statement is gAV)
            {
                gAV selSt = (gAV)statement;

                bool isPlainSelect = selSt.Mw() == null
                    && (selSt.IY() == null || selSt.IY().m() == 0)
                    && (selSt.II() == null || selSt.II().m() == 0)
                    && (selSt.It() == null || selSt.It().m() == 0);

                if (!isPlainSelect)
                {
                    throw ZY.A("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.", new object[0]);
                }
            }

            // The first entry of tableRef.K().O() is cast to gmO, which throws
            // InvalidCastException for any other argument type. Its i() text is parsed as a new
            // query and sent with the original request's O(), R() and A() values.
            gmO queryArgument = (gmO)tableRef.K().O().D(0);
            string nativeSql = queryArgument.i();
            gAT nativeQuery = gAT.O(nativeSql);
            reA nativeRequest = new reA(nativeQuery, request.O(), request.R(), request.A());
            Yh nativeStatement = new Yh(this.settings, nativeRequest);

            nativeStatement.Lv(true);

            return nativeStatement;
        }
    }
}
