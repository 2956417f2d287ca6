/*
 * Turns parsed SQL statements into Couchbase N1QL text by overriding hooks of the ppO base for
 * INSERT, UPDATE, DELETE, key joins and table references. Child tables live as arrays inside a
 * parent document. Child inserts therefore become UPDATE ... USE KEYS ... ARRAY_APPEND, child
 * updates and deletes rebuild the array with ARRAY ... FOR ... END, and m exposes array elements
 * as rows through UNNEST. Insert rows come from literal VALUES, from a server-side SELECT, or from
 * sourceReader and sourceColumns, which j and V must set first. Per-table filters gathered in
 * filteredTables are ANDed into the condition in htt.B by AddTableFilters.
 */
using System;
using ppf;

namespace ck200r
{
    internal class paI : ppO
    {
        /// <summary>
        /// Row source for inserts whose SELECT is read on the client. II advances it, and oD and oT
        /// are called with the reader indexes held in sourceColumns.bfe. BuildInsert calls II once
        /// to test for rows, so the first row is already current when the do-while loops start.
        /// </summary>
        private Ka sourceReader;
        /// <summary>
        /// Describes the source columns: E sets the column count, bfd[i] is the column metadata and
        /// bfe[i] the matching reader index. All three must line up by position.
        /// </summary>
        private Kp sourceColumns;
        /// <summary>
        /// Key values collected during inserts from sourceReader: the raw top-level key of each
        /// row, or for a child insert the parent key passed through Vb.oU. e() hands out this list
        /// itself, not a copy.
        /// </summary>
        private hab<string> insertedKeys;
        /// <summary>
        /// Stays -1 until a child insert from sourceReader runs. After that it counts every row
        /// read from the reader, including rows whose array element came out null.
        /// </summary>
        private int childRowCount;
        /// <summary>
        /// Tables whose XS filter text is non-empty, registered by XJ and AR. AddTableFilters
        /// appends one alias.filter term per entry to the statement condition. Child UPDATE and
        /// DELETE clear it first, so only tables registered during that statement contribute.
        /// </summary>
        private hab<hOX> filteredTables;
        /// <summary>
        /// When set, TG answers `$child` for every table. Column references in a child UPDATE or
        /// DELETE then bind to the loop variable of the FOR over the object array. f() copies do
        /// not inherit it.
        /// </summary>
        private bool useChildAlias;
        /// <summary>
        /// Counterpart of useChildAlias that makes TS answer `value`, the loop variable used when
        /// the child table is an array of plain values.
        /// </summary>
        private bool useValueAlias;
        /// <summary>
        /// Set by BuildInsertSelect before the SELECT is translated, so that AY emits the
        /// `$insertKey`, `$insertDocument` and `$insertTTL` projection instead of the normal select
        /// list. insertSelectTable and insertSelectColumns carry the target table and the INSERT
        /// column list that AY pairs against.
        /// </summary>
        private bool isInsertSelect;
        private hOX insertSelectTable;
        private hDQ<hDy> insertSelectColumns;
        /// <summary>
        /// True by default, so null values are written as JSON null. When cleared through c, nulls
        /// are left out of documents, and MapArrayPaths renumbers array positions in paths so no
        /// holes remain.
        /// </summary>
        private bool writeNulls;
        /// <summary>
        /// When set through P, the column for which ppK.V holds is treated as the document TTL.
        /// Inserts add an OPTIONS value {"expiration":NULLIF(ttl, 0)}, updates rewrite the TTL with
        /// NULLIF, and child statements keep META().expiration unchanged. f() copies it.
        /// </summary>
        private bool useExpiration;

        /// <summary>
        /// childRowCount starts at -1 so callers of P() can tell that no child insert from a reader
        /// has run. writeNulls starts true and every other option false.
        /// </summary>
        public paI(hDu query, RRC<string, nM> tables, ppQ schema)
            : base(query, tables, schema)
        {
            this.filteredTables = new hab<hOX>();
            this.useChildAlias = false;
            this.useValueAlias = false;
            this.isInsertSelect = false;
            this.writeNulls = true;
            this.insertedKeys = new hab<string>();
            this.childRowCount = -1;
            this.useExpiration = false;
        }

        protected internal override bool XU()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Sets writeNulls. Call it before the statement is generated, because every row builder
        /// reads it while building. f() does not copy it, so copies start with the default true.
        /// </summary>
        public void c(bool value)
        {
            this.writeNulls = value;
        }

        /// <summary>
        /// Sets useExpiration. It changes the INSERT column list (adds OPTIONS), the projection of
        /// INSERT SELECT, the SET list of updates and the trailing META().expiration assignment of
        /// child statements.
        /// </summary>
        public void P(bool value)
        {
            this.useExpiration = value;
        }

        /// <summary>
        /// Supplies the column layout for inserts read from sourceReader. Set it together with j
        /// before vK runs, because the from-source builders index into it directly.
        /// </summary>
        public void V(Kp columns)
        {
            this.sourceColumns = columns;
        }

        /// <summary>
        /// Supplies the reader. BuildInsert and BuildChildInsert use it only when the INSERT has a
        /// SELECT (insert.t()) and II reports a row.
        /// </summary>
        public void j(Ka reader)
        {
            this.sourceReader = reader;
        }

        /// <summary>
        /// Returns the insertedKeys list itself, so later inserts on this instance keep appending
        /// to what the caller holds.
        /// </summary>
        public hab<string> e()
        {
            hab<string> result = this.insertedKeys;
            return result;
        }

        /// <summary>
        /// Returns childRowCount: -1 when no child insert from a reader has run, otherwise the
        /// number of reader rows appended.
        /// </summary>
        public int P()
        {
            int result = this.childRowCount;
            return result;
        }

        /// <summary>
        /// Folds the filters of filteredTables into the condition htt.B. With an existing condition
        /// C and tables t and u it yields (C) AND (W(t).ft AND W(u).fu), where W is ppK.W of the
        /// table's t() value and ft is its XS text. Without a condition the outer parentheses and
        /// AND are left out. An empty list leaves B unchanged, and the list is not cleared here.
        /// </summary>
        private void AddTableFilters()
        {
            if (this.filteredTables.QX() > 0)
            {
                // B counts as present only when it is non-null and f() is above zero, so an empty
                // condition does not produce "() AND".
                bool hasCondition = ((htt)this).B != null && ((htt)this).B.f() > 0;
                RJI condition = new RJI();
                if (hasCondition)
                {
                    condition.DA("(");
                    condition.DA(((htt)this).B.ToString());
                    condition.DA(") AND (");
                }
                bool first = true;
                foreach (hOX table in this.filteredTables)
                {
                    if (!first)
                    {
                        condition.DA(" AND ");
                    }
                    first = false;
                    condition.DA(ppK.W(table.t()));
                    condition.DA(".");
                    condition.DA(this.XS(table));
                }
                if (hasCondition)
                {
                    condition.DA(")");
                }
                ((htt)this).B = condition;
            }
        }

        /// <summary>
        /// Runs for each FROM node. A join node whose c().e() list holds more than one entry is
        /// reported through c as an implicit join. The base then handles the node, and the
        /// collected table filters are folded into the condition.
        /// </summary>
        public override void AF(hOC node)
        {
            if (node is hOp)
            {
                hOp join = (hOp)node;
                if (join.c().e() > 1)
                {
                    this.c("Implicit joins are not supported when querying without Support Enhanced SQL", join);
                }
            }
            base.AF(node);
            this.AddTableFilters();
        }

        /// <summary>
        /// Builds the UNNEST clause that exposes a child array as rows. For table orders, array
        /// path items, alias c, key column K and parent key column PK it gives UNNEST (SELECT
        /// CONCAT(`orders`.`K`, '$', TOSTRING(`$childRow`[0])) AS `K`, `orders`.`K` AS `PK`,
        /// `$childRow`[1].* FROM (ARRAY [pos, v] FOR pos:v IN `orders`.items END) AS `$childRow`)
        /// AS `c`. Each element's key is the parent key, then '$', then its position, so element 2
        /// of document d1 gets key d1$2.
        /// </summary>
        protected internal override string m(string alias, string arrayPath, string tableName, bool useMetaId, bool isValueArray)
        {
            RJI query = new RJI();
            string keyColumn = ppK.f(this.U);
            string parentKeyColumn = ppK.n(this.U);
            string parentKey;
            // Without useMetaId the parent key is read from the stored key field; with it, from
            // the document id, META(`table`).id.
            if (!useMetaId)
            {
                parentKey = "`" + tableName + "`.`" + keyColumn + "`";
            }
            else
            {
                parentKey = "META(`" + tableName + "`).id";
            }
            query.DA(" UNNEST (SELECT CONCAT(");
            query.DA(parentKey);
            query.DA(", '$', TOSTRING(`$childRow`[0])) AS `");
            query.DA(keyColumn);
            query.DA("`, ");
            query.DA(parentKey);
            query.DA(" AS `").DA(parentKeyColumn).DA("`");
            // A value array has scalar elements, so the element becomes a single `value` column.
            // An object array spreads the element's fields into columns with .*.
            if (isValueArray)
            {
                query.DA(", `$childRow`[1] AS `value` FROM ");
            }
            else
            {
                query.DA(", `$childRow`[1].* FROM ");
            }
            query.DA("(ARRAY [pos, v] FOR pos:v IN ");
            query.DA("`").DA(tableName).DA("`");
            query.DA(".").DA(arrayPath);
            query.DA(" END) AS `$childRow`) AS ");
            query.DA("`").DA(alias).DA("`");
            string result = query.ToString();
            return result;
        }

        /// <summary>
        /// After base setup, picks the first table from base.f.i() for which base.f.f holds, or
        /// builds one from base.f.g() and base.f.P() when none does. That table is registered for
        /// AddTableFilters when its XS filter text is non-empty.
        /// </summary>
        protected internal override void XJ()
        {
            base.XJ();
            hOX table = null;
            foreach (hOX candidate in base.f.i())
            {
                if (base.f.f(candidate))
                {
                    table = candidate;
                    break;
                }
            }
            if (table == null)
            {
                table = new hOX(base.f.g(), base.f.P());
            }
            string filter = this.XS(table);
            if (!filter.Equals(""))
            {
                this.filteredTables.Add(table);
            }
        }

        /// <summary>
        /// Turns a column path into the /json/... form used by the document builder. The path is
        /// split on the separator U; the first segment follows /json/, and each later segment
        /// becomes [seg] for an array index or /seg for a field. Example: segments a, 0, b with
        /// markers "[x" give /json/a[0]/b, because marker 1 is '[' and marker 2 is not.
        /// </summary>
        private string BuildJsonPath(string columnPath, string arrayMarkers)
        {
            RJI path = new RJI();
            string[] parts = Vb.oH(columnPath, this.U);
            path.DA("/json/").DA(parts[0]);
            for (int index = 1; index < parts.Length; index++)
            {
                bool isArrayIndex;
                // With no markers, Vb.hJ tests the segment itself. Otherwise marker index-1
                // decides, so the marker string needs one character per segment after the first or
                // the indexing throws.
                if (arrayMarkers.Equals(""))
                {
                    isArrayIndex = Vb.hJ(parts[index]);
                }
                else
                {
                    isArrayIndex = arrayMarkers[index - 1] == '[';
                }
                if (isArrayIndex)
                {
                    path.DA("[").DA(parts[index]).DA("]");
                }
                else
                {
                    path.DA("/").DA(parts[index]);
                }
            }
            string result = path.ToString();
            return result;
        }

        /// <summary>
        /// Renders one reader value for the document. A null gives the JSON literal null when
        /// writeNulls is set, or null (leave the field out) when it is not. Otherwise XB of the
        /// column's f() picks the formatting: codes 2 and 4 go through Vb.pd, code 1 is
        /// lower-cased, and any other code passes the text unchanged.
        /// </summary>
        private string FormatColumnValue(hJa column, string value)
        {
            string result;

            if (value == null)
            {
                if (this.writeNulls)
                {
                    result = "null";
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                switch (XB(column.f()))
                {
                    case 2:
                    case 4:
                        value = Vb.pd(value);
                        break;
                    case 1:
                        value = value.ToLower();
                        break;
                }
                result = value;
            }

            return result;
        }

        private RRC<string, string> MapArrayPaths(hOX table, hab<string> columnNames, hab<string> values)
        {
            nM metadata = this.dfn.e(table.M().ToLower());
            RRC<string, string> mapping = new RRC<string, string>();
            hab<string> paths = new hab<string>();
            hab<pau> nodes = new hab<pau>();
            pau root = new pau();
            for (int index = 0; index < columnNames.QX(); index++)
            {
                hJa column;
                try
                {
                    // metadata.u throws fD for a column it does not know. The fallback has ppO.P
                    // build a column for the table from the name and the separator U.
                    column = metadata.u(columnNames.SN(index));
                }
                catch (fD)
                {
                    column = ppO.P(table, columnNames.SN(index), this.U);
                }

                if (ppK.y(column))
                {
                    continue;
                }

                if (useExpiration && ppK.V(column))
                {
                    continue;
                }

                // Null entries in values mark columns that will be omitted, so they take no array
                // position and are left out of the mapping.
                if (values.SN(index) != null)
                {
                    string path = ppK.z(column);
                    paths.Add(path);
                    string markers = Vb.Ue(column.QH(ppK.dfw), "");
                    nodes.Add(root.i(path, markers, this.U));
                }
            }
            hab<pau> groups = new hab<pau>();
            root.d(groups);
            foreach (pau group in groups)
            {
                int[] positions = new int[group.g.QX()];
                int index = 0;
                foreach (pau child in group.g)
                {
                    positions[index++] = child.I;
                }
                // Sorting keeps the original relative order of the surviving elements while the
                // loop below assigns them compact indexes.
                Array.Sort(positions);
                index = 0;
                foreach (int position in positions)
                {
                    pau child = group.h(position);
                    child.I = index;
                    index++;
                }
            }
            RJI builder = new RJI();
            for (int index = 0; index < paths.QX(); index++)
            {
                string path = paths.SN(index);
                pau node = nodes.SN(index);
                builder.e(0);
                node.q(this.U, builder);
                mapping.L(path, builder.ToString());
            }
            RRC<string, string> result = mapping;
            return result;
        }

        private string BuildInsertRow(hOX table, hDQ<hDy> columns, hDL[] values)
        {
            nM metadata = this.dfn.e(table.M().ToLower());
            string key = null;
            string expiration = null;
            pz document = new pz();
            document.c(false);
            RRC<string, string> pathMap = null;
            hab<string> rowValues = null;
            if (!this.writeNulls)
            {
                rowValues = new hab<string>();
                hab<string> columnNames = new hab<string>();
                for (int index = 0; index < columns.e(); index++)
                {
                    string columnName = columns.u(index).c();
                    // A row shorter than the column list fails here rather than reading past the
                    // value array.
                    if (values.Length <= index)
                    {
                        throw new fD("Couchbase", "Value for column [" + columnName + "] not provided in row");
                    }
                    columnNames.Add(columnName);
                    hJa column;
                    try
                    {
                        column = metadata.u(columnName);
                    }
                    catch (fD)
                    {
                        column = ppO.P(table, columnName, this.U);
                    }
                    if (ppK.y(column) || (useExpiration && ppK.V(column)))
                    {
                        rowValues.Add(null);
                    }
                    else
                    {
                        string value = this.xb(values[index]);
                        // A value whose trimmed text matches null through Vb.UN counts as absent,
                        // so the column is omitted instead of written as null.
                        bool isNull = Vb.UN(value.Trim(), "null");
                        if (isNull)
                        {
                            rowValues.Add(null);
                        }
                        else
                        {
                            rowValues.Add(value);
                        }
                    }
                }
                pathMap = this.MapArrayPaths(table, columnNames, rowValues);
            }
            bool emptyDocument = true;
            for (int index = 0; index < columns.e(); index++)
            {
                string columnName = columns.u(index).c();
                if (values.Length <= index)
                {
                    throw new fD("Couchbase", "Value for column [" + columnName + "] not provided in row");
                }
                hJa column;
                try
                {
                    column = metadata.u(columnName);
                }
                catch (fD)
                {
                    column = ppO.P(table, columnName, this.U);
                }
                string value;
                if (ppK.y(column))   // Value for a primary key
                {
                    // A bare column reference used as the key (one whose L() is not hOb.B) is
                    // re-rendered through an hOw of kind hOb.C built from its f("") text. Any
                    // other expression is rendered as given.
                    hOQ reference = values[index].vo() ? values[index].vI() : null;
                    if (reference != null && reference.L() != hOb.B)  // Special-case bare column references
                    {
                        value = this.xb(new hOw(hOb.C, reference.f("")));
                    }
                    else
                    {
                        value = this.xb(values[index]);
                    }
                    // Keys that IsEmptyKey rejects (null, blank, the null literal or an empty
                    // quoted string) are skipped. The row then fails below unless another key
                    // column supplies one. With several key columns, the last accepted one wins.
                    if (!this.IsEmptyKey(value))
                    {
                        key = value;
                    }
                    continue;
                }
                else if (useExpiration && ppK.V(column))   // Value for a TTL
                {
                    value = this.xb(values[index]);
                    // A TTL value that Vb.hA flags is skipped, so expiration stays null and the
                    // OPTIONS part renders NULLIF(null, 0).
                    if (Vb.hA(value))
                    {
                        continue;
                    }
                    expiration = value;
                }
                else                        // Value for some other column
                {
                    // With writeNulls off, rowValues already holds null for omitted columns. With
                    // it on, every value is rendered and written, null literals included.
                    value = rowValues == null ? this.xb(values[index]) : rowValues.SN(index);
                    if (value != null)
                    {
                        emptyDocument = false;
                        string path = ppK.z(column);
                        // Paths whose array indexes MapArrayPaths renumbered are swapped for their
                        // compacted form before the JSON path is built.
                        if (pathMap != null && pathMap.ContainsKey(path))
                        {
                            path = pathMap.e(path);
                        }
                        string markers = Vb.Ue(column.QH(ppK.dfw), "");
                        string jsonPath = this.BuildJsonPath(path, markers);
                        document.E(jsonPath, value, pJ<ps>.L);
                    }
                }
            }
            if (key == null)
            {
                throw new fD("Couchbase", "INSERT row must provide a value for the primary key");
            }
            RJI row = new RJI();
            row.DA("(").DA(key).DA(", ");
            // A row that supplies only a key, and perhaps a TTL, still stores an empty object as
            // the document.
            if (emptyDocument)
            {
                row.DA("{}");
            }
            else
            {
                row.DA(document.ToString());
            }
            if (useExpiration)
            {
                // NULLIF turns a TTL of 0 into null, so a zero expiration is passed as no
                // expiration rather than as the number 0.
                row.DA(", {\"expiration\":NULLIF(");
                row.DA(expiration == null ? "null" : expiration);
                row.DA(", 0)}");
            }
            row.DA(")");
            string result = row.ToString();
            return result;
        }

        /// <summary>
        /// Produces the same row shape as BuildInsertRow, but the values come from the current
        /// sourceReader row as raw text and go through FormatColumnValue instead of expression
        /// rendering. The raw key is also added to insertedKeys, then run through Vb.pd to form the
        /// row key.
        /// </summary>
        private string BuildInsertRowFromSource(hOX table)
        {
            string key = null;
            string expiration = null;
            bool emptyDocument = true;
            pz document = new pz();
            document.c(false);
            RRC<string, string> pathMap = null;
            hab<string> rowValues = null;
            if (!this.writeNulls)
            {
                rowValues = new hab<string>();
                hab<string> columnNames = new hab<string>();
                for (int index = 0; index < this.sourceColumns.E.Length; index++)
                {
                    hJa column = this.sourceColumns.bfd[index];
                    string columnName = column.k();
                    columnNames.Add(columnName);
                    if (ppK.y(column) || (useExpiration && ppK.V(column)))
                    {
                        rowValues.Add(null);
                    }
                    else
                    {
                        string rawValue = null;
                        // oT is read only when oD reports true for the reader index. Otherwise the
                        // value stays null and is handled as a missing value.
                        if (this.sourceReader.oD(this.sourceColumns.bfe[index]))
                        {
                            rawValue = this.sourceReader.oT(this.sourceColumns.bfe[index]);
                        }
                        string value = this.FormatColumnValue(column, rawValue);
                        rowValues.Add(value);
                    }
                }
                pathMap = this.MapArrayPaths(table, columnNames, rowValues);
            }
            for (int index = 0; index < this.sourceColumns.E.Length; index++)
            {
                hJa column = this.sourceColumns.bfd[index];
                string rawValue = null;
                if (this.sourceReader.oD(this.sourceColumns.bfe[index]))
                {
                    rawValue = this.sourceReader.oT(this.sourceColumns.bfe[index]);
                }
                if (ppK.y(column)) // Value for a primary key
                {
                    // A key or TTL value flagged by Vb.hA is skipped; a row left with no usable
                    // key fails below.
                    if (Vb.hA(rawValue))
                    {
                        continue;
                    }
                    // The raw reader value is recorded before Vb.pd formats it, so insertedKeys
                    // holds the unformatted keys.
                    this.insertedKeys.Add(rawValue);

                    key = Vb.pd(rawValue);
                }
                else if (useExpiration && ppK.V(column)) // Value for a TTL
                {
                    if (Vb.hA(rawValue))
                    {
                        continue;
                    }
                    expiration = rawValue;
                }
                else    // Value for some other column
                {
                    string value = rowValues == null ? this.FormatColumnValue(column, rawValue) : rowValues.SN(index);
                    if (value != null)
                    {
                        emptyDocument = false;
                        string path = ppK.z(column);
                        if (pathMap != null && pathMap.ContainsKey(path))
                        {
                            path = pathMap.e(path);
                        }
                        string markers = Vb.Ue(column.QH(ppK.dfw), "");
                        string jsonPath = this.BuildJsonPath(path, markers);
                        document.c(jsonPath, value);
                    }
                }
            }
            if (key == null)
            {
                throw new fD("Couchbase", "INSERT row must provide a value for the primary key");
            }
            RJI row = new RJI();
            row.DA("(").DA(key).DA(", ");
            if (emptyDocument)
            {
                row.DA("{}");
            }
            else
            {
                row.DA(document.ToString());
            }
            if (useExpiration)
            {
                row.DA(", {\"expiration\":NULLIF(");
                row.DA(expiration == null ? "null" : expiration);
                row.DA(", 0)}");
            }
            row.DA(")");
            string result = row.ToString();
            return result;
        }

        /// <summary>
        /// Builds the SET list of an UPDATE, both for top-level tables and, through
        /// BuildChildUpdate, inside a child FOR loop. With useExpiration, an assignment to the TTL
        /// column (ppK.V) becomes column = NULLIF(expr, 0), so 0 means no expiration. A child table
        /// may not set the TTL. A top-level update that leaves the TTL out gets an extra assignment
        /// of column ppK.c(U) to itself. A failed child path lookup is stored in base.e and
        /// answered with an empty string.
        /// </summary>
        public override string AN(hDQ<hDy> assignments)
        {
            string childPath;
            try
            {
                // A non-empty path from Y.DW means the target table is a child array inside a
                // parent document.
                childPath = this.Y.DW(this.bzf.QN().M());
            }
            catch (fD ex)
            {
                base.e = ex;
                return "";
            }
            hDQ<hDy> updated = new hDQ<hDy>();
            nM metadata = this.dfn.e(this.bzf.f().ToLower());
            bool setsExpiration = false;
            foreach (hDy assignment in assignments)
            {
                hJa column = metadata.u(assignment.c());
                if (useExpiration && ppK.V(column))
                {
                    setsExpiration = true;
                    hDQ<hDL> arguments = new hDQ<hDL>();
                    arguments.Add(assignment.vS());
                    arguments.Add(new hOw(hOb.D, "0"));
                    hXs nullIf = new hXs("NULLIF", arguments);
                    hXQ replacement = new hXQ(assignment.c(), nullIf);
                    updated.Add(replacement);
                }
                else
                {
                    updated.Add(assignment);
                }
            }
            if (!Vb.hA(childPath) && setsExpiration)
            {
                throw new fD("Couchbase", "Child table UPDATE cannot affect the parent table TTL");
            }
            if (Vb.hA(childPath) && !setsExpiration && useExpiration)
            {
                updated.Add(new hXQ(ppK.c(this.U), new hXQ(ppK.c(this.U))));
            }
            string result = base.AN(updated);
            return result;
        }

        /// <summary>
        /// Select list hook. A normal SELECT defers to the base. A server-side INSERT SELECT pairs
        /// INSERT column i with select item i and builds keyExpr AS `$insertKey`, document AS
        /// `$insertDocument`, plus {"expiration":NULLIF(ttlExpr, 0)} AS `$insertTTL` when a TTL
        /// column is present. BuildInsertSelect names these aliases in its KEY, VALUE and OPTIONS
        /// clause. Example: INSERT (id, name) SELECT a, b projects a as the key and a document
        /// whose name path holds the rendered b.
        /// </summary>
        public override string AY(hDQ<hDy> selectColumns)
        {
            string result;
            if (!this.isInsertSelect)
            {
                result = base.AY(selectColumns);
            }
            else
            {
                // Positional pairing needs equal counts; otherwise INSERT (id, name) SELECT a
                // would leave name without a source.
                if (selectColumns.e() != this.insertSelectColumns.e())
                {
                    throw new fD("Couchbase", "INSERT columns and SELECT columns must have the same number of columns");
                }
                nM metadata = this.dfn.e(this.insertSelectTable.M().ToLower());
                hDL keyExpression = null;
                hDL expirationExpression = null;
                bool emptyDocument = true;
                pz document = new pz();
                document.c(false);
                for (int index = 0; index < this.insertSelectColumns.e(); index++)
                {
                    hDy target = this.insertSelectColumns.u(index);
                    hJa column = metadata.u(target.c());
                    if (ppK.y(column))
                    {
                        // As in BuildInsertRow, a bare column reference used as the key is
                        // re-rendered through an hOw of kind hOb.C. Here it is also wrapped in hXM
                        // with the select item's own L().
                        hOQ reference = selectColumns.u(index).vo() ? selectColumns.u(index).vI() : null;
                        if (reference != null && reference.L() != hOb.B)
                        {
                            keyExpression = new hXM(selectColumns.u(index).L(), new hOw(hOb.C, reference.f("")));
                        }
                        else
                        {
                            keyExpression = selectColumns.u(index);
                        }
                    }
                    else if (useExpiration && ppK.V(column))
                    {
                        expirationExpression = selectColumns.u(index);
                    }
                    else
                    {
                        emptyDocument = false;
                        string path = ppK.z(column);
                        string markers = Vb.Ue(column.QH(ppK.dfw), "");
                        string jsonPath = this.BuildJsonPath(path, markers);
                        // Xl converts the select item before xb renders it. The rendered
                        // expression text becomes the field value, so the server evaluates it for
                        // each selected row.
                        hDy value = this.Xl(selectColumns.u(index));
                        document.c(jsonPath, this.xb(value));
                    }
                }
                if (keyExpression == null)
                {
                    throw new fD("Couchbase", "INSERT SELECT expression must assign value to primary key");
                }
                RJI select = new RJI();
                select.DA(this.xb(keyExpression));
                select.DA(" AS ").DA("`$insertKey`");
                select.DA(", ");
                if (emptyDocument)
                {
                    select.DA("{}");
                }
                else
                {
                    select.DA(document.ToString());
                }
                select.DA(" AS ").DA("`$insertDocument`");
                if (useExpiration && expirationExpression != null)
                {
                    select.DA(", {\"expiration\":NULLIF(");
                    select.DA(this.xb(expirationExpression));
                    select.DA(", 0)} AS ").DA("`$insertTTL`");
                }
                result = select.ToString();
            }
            return result;
        }

        /// <summary>
        /// Builds verb INTO table (KEY, VALUE) VALUES row, row, with OPTIONS added to the column
        /// list when useExpiration is set; the verb is insert.L(). Without a source, the rows are
        /// insert.c() rendered by BuildInsertRow. With one, each reader row is rendered by
        /// BuildInsertRowFromSource. Any failure is stored in base.e and the partial statement is
        /// dropped for an empty string.
        /// </summary>
        private string BuildDocumentInsert(hXb insert, hOX table, bool fromSource)
        {
            RJI statement = new RJI();
            statement.DA(insert.L());
            statement.DA(" INTO ");
            System.Exception error;
            try
            {
                statement.DA(this.Qo(table));
            }
            catch (System.Exception ex)
            {
                error = ex;
                base.e = error;
                return "";
            }
            if (!useExpiration)
            {
                statement.DA("(KEY, VALUE) VALUES ");
            }
            else
            {
                statement.DA("(KEY, VALUE, OPTIONS) VALUES ");
            }
            bool first = true;
            if (!fromSource)
            {
                hDQ<hDy> columns;
                try
                {
                    columns = this.GetInsertColumns(insert);
                }
                catch (System.Exception ex)
                {
                    error = ex;
                    base.e = error;
                    return "";
                }
                foreach (hDL[] row in insert.c())
                {
                    if (!first)
                    {
                        statement.DA(", ");
                    }
                    first = false;
                    try
                    {
                        statement.DA(this.BuildInsertRow(table, columns, row));
                    }
                    catch (System.Exception ex)
                    {
                        error = ex;
                        base.e = error;
                        return "";
                    }
                }
            }
            else
            {
                // A do-while, because BuildInsert's II() call already made the first row current.
                // The loop stops when II finds no further row.
                do
                {
                    if (!first)
                    {
                        statement.DA(", ");
                    }
                    first = false;
                    try
                    {
                        statement.DA(this.BuildInsertRowFromSource(table));
                    }
                    catch (System.Exception ex)
                    {
                        error = ex;
                        base.e = error;
                        return "";
                    }
                }
                while (this.sourceReader.II());
            }
            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// Server-side INSERT SELECT. The insert-select fields are set first, because Fu translates
        /// the SELECT into htt.m and that translation calls AY, which reads them. Result: verb INTO
        /// table (KEY `$insertKey`, VALUE `$insertDocument`[, OPTIONS `$insertTTL`]) followed by
        /// the translated SELECT.
        /// </summary>
        private string BuildInsertSelect(hXb insert)
        {
            this.isInsertSelect = true;
            this.insertSelectTable = insert.QN();
            this.insertSelectColumns = insert.Qm();
            try
            {
                this.Fu(insert.t());
            }
            catch (System.Exception ex)
            {
                base.e = ex;
                return "";
            }
            RJI statement = new RJI();
            try
            {
                statement.DA(insert.L());
                statement.DA(" INTO ").DA(this.Qo(this.insertSelectTable));
            }
            catch (System.Exception ex)
            {
                System.Exception error = ex;
                base.e = error;
                return "";
            }
            statement.DA("(KEY ").DA("`$insertKey`");
            statement.DA(", VALUE ").DA("`$insertDocument`");
            if (useExpiration)
            {
                statement.DA(", OPTIONS ").DA("`$insertTTL`");
            }
            statement.DA(") ").DA(((htt)this).m.ToString());
            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// Picks the INSERT form. A SELECT with a reader that yields a row is read on the client, a
        /// SELECT without one runs server-side, and plain VALUES go through BuildDocumentInsert.
        /// Every form ends with RETURNING META().id AS the key column name, so the ids written come
        /// back as rows.
        /// </summary>
        private string BuildInsert(hXb insert)
        {
            hOX table = insert.QN();
            // II is called only when a SELECT and a reader both exist. It advances the reader, and
            // the row it lands on is the first one inserted. An empty reader falls back to the
            // server-side INSERT SELECT.
            bool fromSource = insert.t() != null && this.sourceReader != null && this.sourceReader.II();
            string statement;
            if (insert.t() != null && !fromSource)
            {
                statement = this.BuildInsertSelect(insert);
            }
            else
            {
                statement = this.BuildDocumentInsert(insert, table, fromSource);
            }
            string result = statement + " RETURNING META().id AS " + ppK.W(ppK.f(this.U));
            return result;
        }

        /// <summary>
        /// Renders one row of a child-table INSERT as the array element to append. For a value
        /// array, the element is the rendered value column. It becomes null when that column is the
        /// null literal and writeNulls is off, or stays null when no such column is given. For an
        /// object array, it is a document of the non-key columns, or {} when none remain. The row's
        /// key must equal parentKey after trimming, which keeps all appended rows on one parent
        /// document. TTL columns are rejected.
        /// </summary>
        private string BuildChildValue(hOX table, hDQ<hDy> columns, hDL[] values, string parentKey)
        {
            string tableName = table.M();
            nM metadata = this.dfn.e(tableName.ToLower());
            bool isValueArray = this.Y.Dc(table.M());
            string key = null;
            string element = null;
            if (isValueArray)
            {
                for (int index = 0; index < columns.e(); index++)
                {
                    string columnName = columns.u(index).c();
                    hJa column = metadata.u(columnName);
                    if (values.Length <= index)
                    {
                        throw new fD("Couchbase", "Value for column [" + columnName + "] not provided in row");
                    }
                    if (ppK.y(column))
                    {
                        string value = this.xb(values[index]);
                        // An empty key is skipped. If no other key column supplies one, the row
                        // fails with the missing key error below.
                        if (this.IsEmptyKey(value))
                        {
                            continue;
                        }
                        key = value;
                    }
                    else
                    {
                        if (useExpiration && ppK.V(column))
                        {
                            throw new fD("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        // Only the column named value (compared through Vb.UN) feeds a value-array
                        // element; other non-key columns are ignored.
                        if (Vb.UN(column.k(), "value"))
                        {
                            element = this.xb(values[index]);
                            bool isNull = Vb.UN(element.Trim(), "null");
                            if (isNull && !this.writeNulls)
                            {
                                element = null;
                            }
                        }
                    }
                }
            }
            else
            {
                bool emptyDocument = true;
                pz document = new pz();
                document.c(false);
                for (int index = 0; index < columns.e(); index++)
                {
                    string columnName = columns.u(index).c();
                    if (values.Length <= index)
                    {
                        throw new fD("Couchbase", "Value for column [" + columnName + "] not provided in row");
                    }
                    hJa column = metadata.u(columnName);
                    if (ppK.y(column))
                    {
                        string value = this.xb(values[index]);
                        if (this.IsEmptyKey(value))
                        {
                            continue;
                        }
                        key = value;
                    }
                    else
                    {
                        if (useExpiration && ppK.V(column))
                        {
                            throw new fD("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        string value = this.xb(values[index]);
                        bool isNull = Vb.UN(value.Trim(), "null");
                        if (!this.writeNulls && isNull)
                        {
                            continue;
                        }
                        emptyDocument = false;
                        string path = ppK.z(column);
                        string markers = Vb.Ue(column.QH(ppK.dfw), "");
                        string jsonPath = this.BuildJsonPath(path, markers);
                        document.E(jsonPath, value, pJ<ps>.L);
                    }
                }
                if (emptyDocument)
                {
                    element = "{}";
                }
                else
                {
                    element = document.ToString();
                }
            }
            if (key == null)
            {
                throw new fD("Couchbase", "INSERT row must provide a value for the primary key");
            }
            if (!key.Trim().Equals(parentKey))
            {
                throw new fD("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
            }
            string result = element;
            return result;
        }

        /// <summary>
        /// Reader-based counterpart of BuildChildValue. Raw values go through FormatColumnValue and
        /// the key through Vb.pd, and the key must equal parentKey exactly, without trimming. A
        /// null from FormatColumnValue leaves a value-array element null or omits an object field.
        /// </summary>
        private string BuildChildValueFromSource(hOX table, string parentKey)
        {
            bool isValueArray = this.Y.Dc(table.M());
            string key = null;
            string element = null;
            if (isValueArray)
            {
                for (int index = 0; index < this.sourceColumns.E.Length; index++)
                {
                    hJa column = this.sourceColumns.bfd[index];
                    string value = null;
                    if (this.sourceReader.oD(this.sourceColumns.bfe[index]))
                    {
                        value = this.sourceReader.oT(this.sourceColumns.bfe[index]);
                    }
                    if (ppK.y(column))
                    {
                        if (Vb.hA(value))
                        {
                            continue;
                        }
                        key = Vb.pd(value);
                    }
                    else
                    {
                        if (useExpiration && ppK.V(column))
                        {
                            throw new fD("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        if (Vb.UN(column.k(), "value"))
                        {
                            element = this.FormatColumnValue(column, value);
                        }
                    }
                }
            }
            else
            {
                bool emptyDocument = true;
                pz document = new pz();
                document.c(false);
                for (int index = 0; index < this.sourceColumns.E.Length; index++)
                {
                    hJa column = this.sourceColumns.bfd[index];
                    string value = null;
                    if (this.sourceReader.oD(this.sourceColumns.bfe[index]))
                    {
                        value = this.sourceReader.oT(this.sourceColumns.bfe[index]);
                    }
                    if (ppK.y(column))
                    {
                        if (Vb.hA(value))
                        {
                            continue;
                        }
                        key = Vb.pd(value);
                    }
                    else
                    {
                        if (useExpiration && ppK.V(column))
                        {
                            throw new fD("Couchbase", "Cannot provide TTL value when inserting into child table");
                        }
                        value = this.FormatColumnValue(column, value);
                        if (value != null)
                        {
                            emptyDocument = false;
                            string path = ppK.z(column);
                            string markers = Vb.Ue(column.QH(ppK.dfw), "");
                            string jsonPath = this.BuildJsonPath(path, markers);
                            document.c(jsonPath, value);
                        }
                    }
                }
                if (emptyDocument)
                {
                    element = "{}";
                }
                else
                {
                    element = document.ToString();
                }
            }
            if (key == null)
            {
                throw new fD("Couchbase", "INSERT row must provide a value for the primary key");
            }
            if (!key.Equals(parentKey))
            {
                throw new fD("Couchbase", "Multiple-value inserts on child tables must share the same primary key");
            }
            string result = element;
            return result;
        }

        /// <summary>
        /// Finds the first key column in the given row and returns its rendered, trimmed text. It
        /// is used with the first VALUES row to pick the parent document for a child INSERT. Throws
        /// when no column of the list is a key.
        /// </summary>
        private string GetKeyValue(hOX table, hDQ<hDy> columns, hDL[] values)
        {
            nM metadata = this.dfn.e(table.M().ToLower());
            for (int index = 0; index < columns.e(); index++)
            {
                string columnName = columns.u(index).c();
                hJa column = metadata.u(columnName);
                if (ppK.y(column))
                {
                    string result = this.xb(values[index]).Trim();
                    return result;
                }
            }
            throw new fD("Couchbase", "INSERT row must provide a value for the primary key");
        }

        /// <summary>
        /// Returns the first key column value of the current reader row through Vb.pd, or throws
        /// when sourceColumns has no key column. It is called before the append loop, so the parent
        /// key comes from the first row.
        /// </summary>
        private string GetKeyValueFromSource()
        {
            for (int index = 0; index < this.sourceColumns.E.Length; index++)
            {
                hJa column = this.sourceColumns.bfd[index];
                string value = null;
                if (this.sourceReader.oD(this.sourceColumns.bfe[index]))
                {
                    value = this.sourceReader.oT(this.sourceColumns.bfe[index]);
                }
                if (ppK.y(column))
                {
                    string result = Vb.pd(value);
                    return result;
                }
            }
            throw new fD("Couchbase", "INSERT row must provide a value for the primary key");
        }

        /// <summary>
        /// Child INSERT as an update of the parent document: UPDATE table USE KEYS parentKey SET
        /// path = ARRAY_APPEND(path, e1, e2, ...), then RETURNING META().id AS the key column. The
        /// path is built by ppK.W from the parent's child path, o and the array field. Example:
        /// parent key 'p1', path items and two rows give UPDATE t USE KEYS 'p1' SET items =
        /// ARRAY_APPEND(items, e1, e2). Null elements are not appended.
        /// </summary>
        private string BuildChildInsert(hXb insert)
        {
            hOX table = insert.QN();
            bool fromSource = insert.t() != null && this.sourceReader != null && this.sourceReader.II();
            // A child INSERT SELECT can only be served row by row from the reader; without reader
            // rows there is no server-side form.
            if (insert.t() != null && !fromSource)
            {
                throw new fD("Couchbase", "Cannot execute a server-side INSERT SELECT on a child table");
            }
            hDQ<hDy> columns = this.GetInsertColumns(insert);
            string parentKey = fromSource ? this.GetKeyValueFromSource() : GetKeyValue(table, columns, insert.c().u(0));
            string parentPath = this.Y.DW(table.M());
            string arrayField = this.Y.Df(table.M());
            string arrayPath = ppK.W(parentPath, o, arrayField);
            RJI statement = new RJI();
            statement.DA("UPDATE ").DA(this.Qo(table));
            statement.DA(" USE KEYS ").DA(parentKey);
            statement.DA(" SET ").DA(arrayPath);
            statement.DA(" = ARRAY_APPEND(").DA(arrayPath);
            if (!fromSource)
            {
                foreach (hDL[] row in insert.c())
                {
                    string element = this.BuildChildValue(table, columns, row, parentKey);
                    if (element != null)
                    {
                        statement.DA(", ");
                        statement.DA(element);
                    }
                }
            }
            else
            {
                this.insertedKeys.Add(Vb.oU(parentKey, true));
                // The parent key is recorded once for the whole batch, and childRowCount restarts
                // at 0 before counting the reader rows.
                this.childRowCount = 0;
                do
                {
                    this.childRowCount++;
                    string element = this.BuildChildValueFromSource(table, parentKey);
                    if (element != null)
                    {
                        statement.DA(", ");
                        statement.DA(element);
                    }
                }
                while (this.sourceReader.II());
            }
            statement.DA(")");

            if (useExpiration)
            {
                // Assigning META().expiration to itself keeps the parent document's current expiry
                // through the update.
                statement.DA(", META().expiration = META().expiration");
            }

            statement.DA(" RETURNING META().id AS ");
            statement.DA(ppK.W(ppK.f(this.U)));
            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// INSERT entry point. The child path of the target table decides the route: empty means a
        /// top-level document INSERT, non-empty means a child array append. Child inserts are
        /// refused under NewChildJoinsMode (Q), for paths that split on o into more than one level,
        /// and for UPSERT statements (hOK). Each failure is stored in base.e and answered with an
        /// empty string instead of being thrown.
        /// </summary>
        public override string vK()
        {
            hXb insert = (hXb)this.bzf;
            string childPath;
            try
            {
                childPath = this.Y.DW(insert.QN().M());
            }
            catch (fD ex)
            {
                base.e = ex;
                return "";
            }
            if (!Vb.hA(childPath) && this.Q)
            {
                base.e = new fD("Couchbase", "Child table INSERT is unsupported with NewChildJoinsMode");
                return "";
            }
            string[] levels = Vb.oH(childPath, o);
            if (levels.Length > 1)
            {
                base.e = new fD("Couchbase", "Nested child table INSERT operations are unsupported");
                return "";
            }
            try
            {
                if (!Vb.hA(childPath))
                {
                    if (insert is hOK)
                    {
                        base.e = new fD("Couchbase", "Child table UPSERT operations are unsupported");
                        return "";
                    }
                    return this.BuildChildInsert(insert);
                }
                return this.BuildInsert(insert);
            }
            catch (System.Exception ex)
            {
                base.e = ex;
                return "";
            }
        }

        /// <summary>
        /// While useChildAlias is set, every table renders as `$child`, so conditions and SET
        /// targets refer to the current element of the FOR loop over the object array.
        /// </summary>
        protected internal override string TG(hOX table)
        {
            string result;
            if (this.useChildAlias)
            {
                result = "`$child`";
            }
            else
            {
                result = base.TG(table);
            }
            return result;
        }

        /// <summary>
        /// While useValueAlias is set, TS answers `value`, the FOR loop variable of a value-array
        /// rewrite, so a condition such as value &gt; 3 applies to each element.
        /// </summary>
        protected internal override string TS(hOX table)
        {
            string result;
            if (this.useValueAlias)
            {
                result = "`value`";
            }
            else
            {
                result = base.TS(table);
            }
            return result;
        }

        /// <summary>
        /// Child UPDATE as an update of the parent document. A value array becomes SET alias.path =
        /// ARRAY CASE WHEN cond THEN newValue ELSE `value` END FOR `value` IN alias.path END, which
        /// rebuilds the array and changes only matching elements. An object array becomes SET
        /// assignments FOR `$child` IN alias.path WHEN cond END, which updates fields of matching
        /// elements in place. The alias flag is set before FR translates the WHERE, so its
        /// references bind to the loop variable.
        /// </summary>
        private string BuildChildUpdate(hOu update)
        {
            hOX table = update.QN();
            string parentPath = this.Y.DW(table.M());
            string arrayField = this.Y.Df(table.M());
            string arrayPath = ppK.W(parentPath, o, arrayField);
            bool isValueArray = this.Y.Dc(table.M());
            // Cleared before AR runs, so the filters collected for this statement start from the
            // target table alone.
            this.filteredTables.Clear();
            RJI statement = new RJI();
            statement.DA("UPDATE ").DA(this.AR(update.QN()));
            if (isValueArray)
            {
                this.useValueAlias = true;
                if (update.QZ() != null)
                {
                    this.FR(update.QZ());
                }
                this.AddTableFilters();
                hDL newValue = null;
                foreach (hDy assignment in update.Qm())
                {
                    if (Vb.UN(assignment.c(), "value"))
                    {
                        newValue = assignment.vS();
                        break;
                    }
                }
                // A value array has only the value column to change, so an UPDATE that does not
                // assign it is refused.
                if (newValue == null)
                {
                    throw new fD("Couchbase", "Update on array child table must set the [value] column");
                }
                statement.DA(" SET ").DA(ppK.W(table.t()));
                statement.DA(".").DA(arrayPath);
                statement.DA(" = ARRAY ");
                // Without a condition, every element is replaced by the new value.
                if (((htt)this).B != null && ((htt)this).B.f() > 0)
                {
                    statement.DA("CASE WHEN ").DA(((htt)this).B.ToString());
                    statement.DA(" THEN ").DA(this.xb(newValue));
                    statement.DA(" ELSE ").DA("`value`");
                    statement.DA(" END");
                }
                else
                {
                    statement.DA(this.xb(newValue));
                }
                statement.DA(" FOR ").DA("`value`");
                statement.DA(" IN ").DA(ppK.W(table.t()));
                statement.DA(".").DA(arrayPath);
                statement.DA(" END");
            }
            else
            {
                this.useChildAlias = true;
                if (update.QZ() != null)
                {
                    this.FR(update.QZ());
                }
                this.AddTableFilters();
                statement.DA(" SET ").DA(this.AN(update.Qm()));
                statement.DA(" FOR ").DA("`$child`");
                statement.DA(" IN ").DA(ppK.W(table.t()));
                statement.DA(".").DA(arrayPath);
                if (((htt)this).B != null && ((htt)this).B.f() > 0)
                {
                    statement.DA(" WHEN ").DA(((htt)this).B.ToString());
                }
                statement.DA(" END");
            }

            if (useExpiration)
            {
                statement.DA(", META().expiration = META().expiration");
            }

            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// UPDATE entry point. Bulk updates (update.P() non-null) are refused. Child tables go
        /// through BuildChildUpdate unless NewChildJoinsMode (Q) is on. Top-level tables fold the
        /// table filters into the condition before the base builds the statement. Both routes get
        /// RETURNING META().id AS the key column, and failures go to base.e with an empty string
        /// returned.
        /// </summary>
        public override string vN()
        {
            hOu update = (hOu)this.bzf;
            if (update.P() != null)
            {
                base.e = new fD("Couchbase", "Bulk UPDATEs are not supported");
                return "";
            }
            string childPath;
            try
            {
                childPath = this.Y.DW(update.QN().M());
            }
            catch (fD ex)
            {
                base.e = ex;
                return "";
            }
            if (!Vb.hA(childPath) && this.Q)
            {
                base.e = new fD("Couchbase", "Child table UPDATE is unsupported with NewChildJoinsMode");
                return "";
            }
            string[] levels = Vb.oH(childPath, o);
            if (levels.Length > 1)
            {
                base.e = new fD("Couchbase", "Nested child table UPDATE operations are unsupported");
            }
            RJI statement = new RJI();
            try
            {
                if (!Vb.hA(childPath))
                {
                    statement.DA(this.BuildChildUpdate(update));
                }
                else
                {
                    this.AddTableFilters();
                    statement.DA(base.vN());
                }
            }
            catch (System.Exception ex)
            {
                base.e = ex;
                return "";
            }
            statement.DA(" RETURNING META().id AS ");
            statement.DA(ppK.W(ppK.f(this.U)));
            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// Child DELETE as an update of the parent array. Without a condition the array is emptied
        /// (SET alias.path = []). With one, it keeps the elements that do not match: ARRAY a FOR a
        /// IN path WHEN NOT (cond) END, where a is `value` for a value array and `$child` for an
        /// object array. Example: deleting where value = 2 from [1, 2, 3] leaves [1, 3]. The alias
        /// flags are set before FR translates the WHERE.
        /// </summary>
        private string BuildChildDelete(hXu delete)
        {
            hOX table = delete.QN();
            string parentPath = this.Y.DW(table.M());
            string arrayField = this.Y.Df(table.M());
            string arrayPath = ppK.W(parentPath, o, arrayField);
            bool isValueArray = this.Y.Dc(table.M());
            this.filteredTables.Clear();
            this.useValueAlias = isValueArray;
            this.useChildAlias = !isValueArray;
            string alias;
            if (isValueArray)
            {
                alias = "`value`";
            }
            else
            {
                alias = "`$child`";
            }
            this.filteredTables.Clear();
            RJI statement = new RJI();
            statement.DA("UPDATE ").DA(this.AR(table));
            if (delete.QZ() != null)
            {
                this.FR(delete.QZ());
            }
            this.AddTableFilters();
            statement.DA(" SET ").DA(ppK.W(table.t()));
            statement.DA(".").DA(arrayPath);
            if (((htt)this).B == null || ((htt)this).B.f() == 0)
            {
                statement.DA(" = []");
            }
            else
            {
                statement.DA(" = ARRAY ").DA(alias);
                statement.DA(" FOR ").DA(alias);
                statement.DA(" IN ").DA(arrayPath);
                statement.DA(" WHEN NOT (").DA(((htt)this).B.ToString());
                statement.DA(") END");
            }

            if (useExpiration)
            {
                statement.DA(", META().expiration = META().expiration");
            }

            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// DELETE entry point, mirroring vN. Bulk deletes (delete.L() non-null) are refused, and
        /// child tables go through BuildChildDelete unless Q is on. Top-level tables get their
        /// filters folded in before base.vY, and RETURNING META().id AS the key column follows
        /// either route.
        /// </summary>
        public override string vY()
        {
            hXu delete = (hXu)this.bzf;
            string childPath;
            if (delete.L() != null)
            {
                base.e = new fD("Couchbase", "Bulk DELETEs are not supported");
                return "";
            }
            try
            {
                childPath = this.Y.DW(delete.QN().M());
            }
            catch (fD ex)
            {
                base.e = ex;
                return "";
            }
            if (!Vb.hA(childPath) && this.Q)
            {
                base.e = new fD("Couchbase", "Child table DELETE is unsupported with NewChildJoinsMode");
                return "";
            }
            string[] levels = Vb.oH(childPath, o);
            if (levels.Length > 1)
            {
                base.e = new fD("Couchbase", "Nested child table DELETE operations are unsupported");
            }
            RJI statement = new RJI();
            try
            {
                if (!Vb.hA(childPath))
                {
                    statement.DA(this.BuildChildDelete(delete));
                }
                else
                {
                    this.AddTableFilters();
                    statement.DA(base.vY());
                }
            }
            catch (System.Exception ex)
            {
                base.e = ex;
                return "";
            }
            statement.DA(" RETURNING META().id AS ");
            statement.DA(ppK.W(ppK.f(this.U)));
            string result = statement.ToString();
            return result;
        }

        /// <summary>
        /// True only when the expression is a column reference (hXQ) whose table, resolved through
        /// XU, has the same name as table, and whose column is a key per that table's metadata from
        /// XA. A table without metadata gives false.
        /// </summary>
        private bool IsKeyReference(hOX table, hDL expression)
        {
            bool result;
            if (!(expression is hXQ))
            {
                result = false;
            }
            else
            {
                hXQ columnReference = (hXQ)expression;
                hOX referencedTable = this.XU(columnReference.vG());
                if (!referencedTable.M().Equals(table.M()))
                {
                    result = false;
                }
                else
                {
                    nM metadata = this.XA(table);
                    if (metadata == null)
                    {
                        result = false;
                    }
                    else
                    {
                        hJa column = metadata.u(columnReference.c());
                        result = ppK.y(column);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renders a table reference. A plain table (q, h and i all null) with non-empty XS filter
        /// text is registered first, so a later AddTableFilters adds its filter to the condition.
        /// </summary>
        protected internal override string AR(hOX table)
        {
            if (table.q() == null && table.h() == null && table.i() == null)
            {
                string filter = this.XS(table);
                if (!filter.Equals(""))
                {
                    this.filteredTables.Add(table);
                }
            }
            string result = base.AR(table);
            return result;
        }

        /// <summary>
        /// Translates a join into JOIN table ON KEYS expr. It accepts only an equality comparison
        /// (hXV with operator hVu.a) on a plain table, where one side is the joined table's key
        /// column; the other side becomes the ON KEYS expression. Example: orders o JOIN customers
        /// c ON o.cust = c.id, with id the key of customers, gives join type, customers reference,
        /// ON KEYS o.cust. Unsupported shapes are reported through c, and an empty string is
        /// returned.
        /// </summary>
        public override string TI(hMC join)
        {
            hXp condition = join.e();
            if (!(condition is hXV))
            {
                this.c("Non-trivial join conditions are not supported when querying without Support Enhanced SQL", join);
                return "";
            }
            hXV comparison = (hXV)condition;
            hOX table = join.h();
            if (table.cE() || table.a() || table.r())
            {
                this.c("Joins on complex tables are not supported when querying without Support Enhanced SQL", join);
                return "";
            }
            if (comparison.r() != hVu.a)
            {
                this.c("Joins can only have equality conditions when querying without Support Enhanced SQL", join);
                return "";
            }
            hDL left = comparison.e();
            hDL right = comparison.q();
            hDL keyExpression;
            // Left is checked first, so when both sides are key references the right side becomes
            // the key expression.
            if (this.IsKeyReference(table, left))
            {
                keyExpression = right;
            }
            else
            {
                if (this.IsKeyReference(table, right))
                {
                    keyExpression = left;
                }
                else
                {
                    this.c("Joins not involving a primary key are not supported when querying without Support Enhanced SQL", join);
                    return "";
                }
            }
            RJI clause = new RJI();
            clause.DA(" ").DA(join.n());
            clause.DA(" ").DA(this.AR(table));
            clause.DA(" ON KEYS ").DA(this.xb(keyExpression));
            string result = clause.ToString();
            return result;
        }

        /// <summary>
        /// Ignores source and builds the same subquery translator as Ap("").
        /// </summary>
        public override hDu Ap(Og source)
        {
            hDu result = this.Ap("");
            return result;
        }

        /// <summary>
        /// The name is not used. The new pat is seeded with a copy from f() that carries this
        /// translator's settings.
        /// </summary>
        public override hDu Ap(string name)
        {
            hDu result = new pat();
            result.h((htt)this.f());
            return result;
        }

        /// <summary>
        /// Copies the translator for a subquery. Xv copies the base state, then the insert-select
        /// fields and useExpiration are carried over. writeNulls, the alias flags, filteredTables,
        /// the reader and the counters start from the constructor values.
        /// </summary>
        protected internal paI f()
        {
            paI copy = new paI(this.bze, this.dfn, this.Y);
            this.Xv(copy);
            copy.isInsertSelect = this.isInsertSelect;
            copy.insertSelectTable = this.insertSelectTable;
            copy.insertSelectColumns = this.insertSelectColumns;
            copy.useExpiration = this.useExpiration;
            paI result = copy;
            return result;
        }

        /// <summary>
        /// Returns the columns an INSERT row is matched against by position. That is the
        /// statement's explicit list or, when it has none, every metadata column of the table in
        /// metadata order, as column references.
        /// </summary>
        private hDQ<hDy> GetInsertColumns(hXb insert)
        {
            hOX table = insert.QN();
            hDQ<hDy> columns;
            if (insert.Qm().e() > 0)
            {
                columns = insert.Qm();
            }
            else
            {
                columns = new hDQ<hDy>();
                nM metadata = this.dfn.e(table.M().ToLower());
                for (int index = 0; index < metadata.c(); index++)
                {
                    hJa column = metadata.g(index);
                    hXQ columnReference = new hXQ(table, column.k());
                    columns.Add(columnReference);
                }
            }
            return columns;
        }

        /// <summary>
        /// True for null, for text that Vb.hA flags after trimming, for the literal null (matched
        /// through Vb.UN) and for an empty quoted string "". Example: "  null " is empty, while
        /// 'k1' is not.
        /// </summary>
        private bool IsEmptyKey(string value)
        {
            bool result;
            if (value == null)
            {
                result = true;
            }
            else
            {
                value = value.Trim();
                result = Vb.hA(value) || Vb.UN(value, "null") || value.Equals("\"\"");
            }
            return result;
        }
    }
}
