/*
 * Handles a CREATE TABLE request by working out the target name and mapping it onto either a
 * bucket, scope and collection, or a bucket plus a flavor filter. It then calls L() on a dOE
 * builder and records the table's metadata. rs sets the instance fields first, and BuildColumns
 * and CreateMetadata read them afterwards, so they depend on rs's parsing having run. The name
 * comes either from a parsed statement or from call attributes. In statement mode, the column
 * definitions are validated and turned into column metadata before the builder runs.
 */
using System;
using System.Collections.Generic;

using galdavo;


namespace galdavo {
class dOO: dOu , SP {
    /// <summary>
    /// These mapping parts are derived from the table name in rs. scope and collection are assigned
    /// only when the collections split finds two separators, and the flavor fields only when a
    /// flavor separator is found.
    /// </summary>
    private string bucket;
    private string scope;
    private string collection;
    private string flavorColumn;
    private string flavorValue;
    /// <summary>
    /// Either "statement" or "attrs"; it decides both where the name comes from and how metadata is
    /// written.
    /// </summary>
    private string mode;
    /// <summary>
    /// The parsed CREATE TABLE target, set only in statement mode and read by BuildColumns.
    /// </summary>
    private bqK target;

    public string mq() {
        string result = "";
        return result;
    }



    /**
     * This entry point gets called to create a table.
     */
    public void rs(ISW call) {
        X(call);
        P("CreateTable", VE.D);
        string tableName;
        bool ifNotExists;
        // An empty CreateTableRamQuota setting stops the request before any parsing or creation.
        if(xF.xu(dco.WG("CreateTableRamQuota")))
        {
            throw new Fm("Couchbase", "CreateTableRamQuota must be set when using a CREATE TABLE syntax");
        }

        // the CREATE TABLE can be of two types
        // 1. a parsed CREATE TABLE statement
        // 2. with attributes pass through

        // look for option 1
        ifNotExists = false;
        // The mode defaults to "statement" when the call gives none and is compared in lower case.
        // Any other value throws.
        mode = xF.Nc(call.yU("mode"), "statement").ToLower();
        if (mode.Equals("statement")) {
            brl query = (brl) call.Wa("query");
            target = query.j();
            if (target != null) {
                tableName = ((bTd) target).w();
                ifNotExists = target.H();
            } else throw new Fm("Couchbase", "Could not determine the CREATE TABLE target table");
        }
        else if (mode.Equals("attrs")) // look for option 2
        {
            tableName = call.yU("TableName");
            ifNotExists = xF.NV(call.yU("CreateNotExist"), false);
        }
        else throw new Fm("Couchbase", "Could not determine CREATE TABLE operational mode");

        bool useCollections = xF.NV(dco.WG("UseCollectionsForDDL"), false);
        dOE builder;
        // With collections enabled, a name holding two separators splits into three parts: with
        // separator "." the name "travel.inventory.hotels" gives bucket travel, scope inventory
        // and collection hotels. With fewer separators, the whole name stays the bucket.
        if (q && useCollections)
        {
            string separator = dco.WG("DataverseSeparator");
            this.bucket = tableName;
            int first = tableName.IndexOf(separator);
            int second = tableName.IndexOf(separator, first + 1);
            if (first != -1 && second != -1)
            {
                this.bucket = dIV.Q(tableName, 0, first);
                this.scope = dIV.Q(tableName, first + 1, second);
                this.collection = dIV.g(tableName, second + 1);
                builder = new dOE(dck, dco, this.bucket, this.scope, this.collection, ifNotExists);
            }
            else
            {
                builder = new dOE(dck, dco, this.bucket, false, ifNotExists);
            }
        }
        else
        {
            // Otherwise the name splits at its first flavor separator, so "beers.ale" with
            // separator "." gives bucket beers and flavor value ale. The flavor column is whatever
            // follows "doctype=" in TypeDetectionScheme, matched in any case but copied with its
            // original case. When the scheme has another form, the flavor column is "docType".
            string detectionScheme = dco.WG("TypeDetectionScheme");
            string flavorSeparator = dco.WG("FlavorSeparator");
            this.bucket = tableName;
            int position = tableName.IndexOf(flavorSeparator);
            if (position != -1)
            {
                this.bucket = dIV.Q(tableName, 0, position);
                flavorValue = dIV.g(tableName, position + 1);
                if (detectionScheme.ToLower().StartsWith("doctype="))
                {
                    flavorColumn = dIV.g(detectionScheme, 8);
                }
                else 
                    flavorColumn = "docType";
                builder = new dOE(dck, dco, this.bucket, true, ifNotExists);
            }
            else
            {
                builder = new dOE(dck, dco, this.bucket, false, ifNotExists);
            }
        }

        SV columns = null;
        dOc attributes = null;
        if (this.mode.Equals("attrs"))
        {
            attributes = new dOc(dco.WG("PeriodsSeparator"), this.bucket, this.scope, this.collection, this.flavorColumn, this.flavorValue);
            attributes.k(dck);
        }
        else
        {
            // Get the table columns based on the statement
            columns = BuildColumns();
        }

        // Metadata is written only after builder.L() returns. Only an Fm failure calls builder.S()
        // before being rethrown; other exception types leave without it.
        try
        {
            builder.L();
            CreateMetadata(tableName, attributes, columns);
        }
        catch(Fm)
        {
            builder.S();
            throw;
        }
    }

    /// <summary>
    /// In statement mode this registers an IJK describing the mapping, then the columns for the
    /// table. The flavor property is dOu.Q of the column, then =, then the xF.xN-escaped value in
    /// double quotes; it stays empty when no flavor column is set. Fm errors pass through
    /// unchanged, and any other error is wrapped in an Fm naming the cause.
    /// </summary>
    private void CreateMetadata(string tableName, dOc attributes, SV columns) {

        if(this.mode.Equals("attrs")) {
            attributes.rs(dck);
        } else {
            try {
                bJr cache = ((lI)s).wH();
                string[] properties = new string[] {
                	dOu.dct, this.bucket,
                	dOu.ddj, xF.Nc(this.scope, ""),
                	dOu.ddk, xF.Nc(this.collection, ""),
                	dOu.dcv, xF.xu(this.flavorColumn) ? "" : dOu.Q(this.flavorColumn) + " = \"" + xF.xN(this.flavorValue, true) + "\"",
                	dOu.b, xF.Nc(this.flavorValue, ""),
                	dOu.x, "",
                	dOu.U, "",
                	dOu.ddf, "false"
                	};
                bOy<string> values = xF.PP(properties);
                IJK info = new IJK(s.vh(), s.vq(), tableName, "TABLE", "", "This table was created using a CREATE TABLE statement", false, values);
                cache.mD(info);
                blK table = new blK(s.vh(), s.vq(), tableName);
                cache.vv(table, columns.d());
            } catch (Fm) {
                throw;
            } catch(Exception ex) {
                throw new Fm("Couchbase", "Could not create metadata for new table: " + xF.Pi(ex), ex);
            }
        }
    }

    /**
     * Determine table columns from the CREATE TABLE statement. We do not use this method
     * in the case CREATE TABLE is based on explicit attributes
     * @return
     */
    private SV BuildColumns() {
        // Walks the definitions in order, giving each column its position as index, starting at 0.
        SV columns = new SV();
        rI converter = ((lI)s).rn();
        string periodsSeparator = dco.WG("PeriodsSeparator");
        bool hasPrimaryKey = false;
        // Starts true when no flavor column is required, so the flavor check at the end only fails
        // when rs set a flavor column.
        bool hasFlavorColumn = xF.xu(this.flavorColumn);
        int index = 0;
        using (bTc<bTr> definitions = target.w().g()) {
            while (definitions.MoveNext()) {
                bTr column = definitions.Current;
                // primary key validations
                if(column.C) {
                    if(hasPrimaryKey) {
                        throw new Fm("Couchbase", "Couchbase does not support compound primary keys");
                    }
                    hasPrimaryKey = true;
                } else if (column.m) {
                    throw new Fm("Couchbase", "Couchbase does not support UNIQUE constraints");
                }

                // ensure flavor column is present, if one is required
                if(!hasFlavorColumn && this.flavorColumn.Equals(column.D)) {
                    hasFlavorColumn = true;
                }

                int dataType = bFl.R(column.v);
                string length = null;
                string precision = null;
                string scale = null;
                // Type codes 7 and 21 take precision and scale from S and N; every other type
                // takes S as its length.
                if(dataType == 7 || dataType == 21) {
                    precision = column.S;
                    scale = column.N;
                } else {
                    length = column.S;
                }

                // recalc the params... this is an overstep but the CREATE TABLE
                // grammar has no place/hooks for storing this
                int size, digits, radix;
                // Fm errors from the converter pass through; anything else becomes an Fm naming
                // the column.
                try {
                    bTJ defaults = converter.D(dataType, length, precision, scale, column.C);
                    size = defaults.p;
                    digits = defaults.T;
                    radix = defaults.R;
                } catch(Fm) {
                    throw;
                } catch (Exception) {
                    throw new Fm("Couchbase", "Could not determine data type defaults for column " + column.D);
                }

                // Key columns get empty values for both path properties. Other columns record the
                // column name and the path built from it with the periods separator.
                string[] properties = new string[] {
                	dOu.ddo, column.C ? "true" : "false",
                	dOu.dcw, column.C ? "" : column.D,
                	dOu.l, column.C ? "" : dcE.L(column.D, periodsSeparator, false)
                	};
                bOy<string> values = xF.PP(properties);
                columns.Y(new bzJ(index, s.vh(), s.vq(), ((bTd) target).w(), column.D, dataType, 0, size, digits, radix, false, false, false, column.w, column.C, column.C, false, "This column was created with a CREATE TABLE statement", (string) null, (IList<string>) values));
                index++;
            }
        }

        // Both checks run after every column is seen. A table with no primary key, or without its
        // flavor column, therefore fails before rs calls the builder.
        if(!hasPrimaryKey) {
            throw new Fm("Couchbase", "Cannot create table without a primary key");
        }
        if(!hasFlavorColumn) {
            throw new Fm("Couchbase", "Expected table to have flavor column named " + flavorColumn + " but did not find it");
        }
        return columns;
    }
}
}
