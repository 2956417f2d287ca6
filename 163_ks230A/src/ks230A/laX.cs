/*
 * Collects the column metadata for a table. xB loads the table info into dif, sets flags, and
 * builds a request through lao.t with this instance as its Cr. The request targets the parent's or
 * the table's metadata path. cN reads the response record and adds columns to T through AddColumn
 * and W. It also fills finders with the finder parameters of the first collection path. After
 * request.Z(), xB turns any finder entries still left into finder-only input columns and hands T
 * to ljo.U. Base attributes that match a finder key remove that entry first, so each finder
 * parameter yields one column.
 */
using System;
using System.Runtime.CompilerServices;


using System.Collections.Generic;
namespace ks230A {
    /// <summary>
    /// Summary description for GetMetadata.
    /// </summary>
    internal class laX : ljN, Cr {
        private du connection;
        /// <summary>
        /// The column list filled by W and passed to ljo.U at the end of xB.
        /// </summary>
        protected internal PjN<ljS> T = new PjN<ljS>();
        /// <summary>
        /// Set in xB before the request; cN, W and GetUniqueColumnName all read it.
        /// </summary>
        protected internal XFM dif = null;
        private bool useSimpleNames = false;
        private bool hasParent = false;
        /// <summary>
        /// Keyed by the SH.Ba form of a parameter name; values are lag entries with a name, a type
        /// and accumulated finder values.
        /// </summary>
        private lXe finders = new lXe();
        private bool hasFinderAttributes = false;

        /// <summary>
        /// Gets the columns available in the given table.
        /// The TableName special field is required.
        /// </summary>
        public virtual void xB(du connection, PNz query, ljt procedure) {
            XgF output = procedure.s();
            this.connection = connection;
            string tableName = output.DT("TableName");
            dif = wj.R((bX)connection, connection.xe(), SH.El(output.DT("SchemaName"), connection.xQ()), tableName, true, true);

            tableName = dif.ID(lao.i);
            String parentName = SH.El(dif.ID(lao.o), "");
            hasParent = !SH.PP(dif.ID(lao.o));
            useSimpleNames = connection.up("usesimplenames", false);
            va request = null;
            // The xpath passed to lao.t is lao.s, or lao.dir when lao.s fails the SH.PP check.
            request = lao.t(output, this, SH.PP(dif.ID(lao.s)) ? dif.ID(lao.dir) : dif.ID(lao.s), true);

            // For a child table the request targets parentName/lao.V instead of tableName/lao.V.
            if (SH.PP(parentName))
                lao.l(connection, request, tableName + "/" + lao.V, true);
            else lao.l(connection, request, parentName + "/" + lao.V, true);
            
            request.Z();

            // Finder entries still left here have no matching base attribute. Each becomes a
            // column with operator "=", finderOnly and inputAllowed set, and its accumulated
            // values. The column name and description are the entry's key.
            if (finders.E() > 0 && hasFinderAttributes) {
                String[] names = SH.BU(finders);
                foreach (String name in names) {
                    lag finder = (lag)finders.H(name);
                    W(finder.a, false, finder.j, name, name, name, true, "=", false, true, true, false, finder.r.ToString());
                }
            }
            output.NM().fu("*");
            output.NM().fr(new lXe());

            ljo.U(T, output);
        }
        public void cN(XgF output) {
            lFk record = output.NM();
            // Collection prefixes from GetCollectionPaths. The last one is the base collection,
            // whose attributes become ordinary columns below.
            string[] paths = SH.fN(GetCollectionPaths(dif.ID("other:metadataxpath")), ";");
            bool finderAdded = false;
            for (int j = 0; j < paths.Length; j++) {
                string prefix = paths[j];
                if (!SH.EH(prefix, "")) {
                    prefix += ".";
                }
                string[] finderNames = record.fc(prefix + "collection.finders.*.name");

                for (int k = 0; k < finderNames.Length; k++) {
                    // Finder names not matched by SH.Dr against "attribute" are handled at every
                    // depth. Attribute entries are handled only on the last path, or on the first
                    // path when the table has a parent.
                    if (!SH.Dr(finderNames[k], "attribute", false) || j == paths.Length - 1 || (hasParent && j == 0)) {
                        // A PrimaryKey finder on a non-base path adds one key column per
                        // attribute. The name is prefixed by the parent name for an empty prefix,
                        // or by the second-to-last prefix segment otherwise.
                        if (!SH.Dr(finderNames[k], "attribute", false) && SH.EH(record.DZ(finderNames[k]), "PrimaryKey") && j != paths.Length - 1) {
                            string finderName = finderNames[k];
                            string[] parts = SH.fN(finderName, ".");
                            string[] keyNames = record.fc(prefix + "collection.finders." + parts[parts.Length - 2] + ".attributes.*.name");
                            for (int r = 0; r < keyNames.Length; r++) {
                                string description = SH.El(record.DZ(prefix + "collection.finders." + parts[parts.Length - 2] + ".attributes." + r + ".annotations.description"), "");
                                string[] prefixParts = SH.fN(prefix, ".");
                                string columnName = (SH.EH(prefix, "") ? dif.ID(lao.o) : prefixParts[prefixParts.Length - 2]) + record.DZ(prefix + "collection.finders." + parts[parts.Length - 2] + ".attributes." + r + ".name");
                                AddColumn(columnName, true, GetDataType(record, r, prefix + "collection.finders." + parts[parts.Length - 2] + "."), record.DZ(prefix + "collection.finders." + parts[parts.Length - 2] + ".attributes." + r + ".name"), record.DZ(prefix + "collection.finders." + parts[parts.Length - 2] + ".attributes." + r + ".name"), description, true, "=,<>,<,>,<=,>=,Like,IS,IS_NOT", true, false);
                            }
                        }
                        // Only the first path feeds finders. A single String entry named Finder is
                        // stored under the key "finder" once per cN call.
                        if (j == 0) {
                            if (!finderAdded) {
                                lag finder = new lag();
                                finder.j = "String";
                                finder.a = "Finder";
                                finders.l("finder", finder);
                                finderAdded = true;
                            }
                            if (SH.Dr(finderNames[k], "attribute", false)) {
                                hasFinderAttributes = true;
                                string key = SH.Ba(record.DZ(finderNames[k]));
                                lag param;
                                if (finders.ContainsKey(key)) param = (lag)finders.H(key);
                                else {
                                    param = new lag();
                                    param.j = SH.El(record.DZ(SH.DP(finderNames[k], "name", "format")), record.DZ(SH.DP(finderNames[k], "name", "type")));
                                    param.a = SH.PB(record.DZ(finderNames[k]));
                                }

                                // Values accumulate as FinderName=AttributeName pairs joined with
                                // ';'. The same attribute used by two finders gives, for example,
                                // "PrimaryKey=OrderId;ByStatus=OrderId".
                                param.W((param.r.v() == 0 ? "" : ";") + record.DZ(finderNames[k].Substring(0, finderNames[k].IndexOf(".attributes")) + ".name") + "=" + record.DZ(finderNames[k]));
                                finders.l(key, param);
                            }
                        }
                    }
                }
            }

            string basePath = paths[paths.Length - 1];
            if (!SH.EH(basePath, "")) {
                basePath += ".";
            }
            // Stays {""} when the base path has no PrimaryKey finder. If several match, the last
            // one wins.
            string[] keyColumns = new string[]{""};
            string[] baseFinders = record.fc(basePath + "collection.finders.*.name");
            foreach (string finderName in baseFinders) {
                if (SH.EH(record.DZ(finderName), "PrimaryKey")) {
                    string[] parts = SH.fN(finderName, ".");
                    string[] keyNames = record.fc(basePath + "collection.finders." + parts[parts.Length - 2] + ".attributes.*.name");
                    keyColumns = new string[keyNames.Length];
                    for (int m = 0; m < keyNames.Length; m++) {
                        keyColumns[m] = record.DZ(keyNames[m]);
                    }
                }
            }

            string[] columnNames = SH.UL(record.fc(basePath + "attributes.*.name"));
            // Counts attribute names over the paths other than the base path, which is compared as
            // path + ".". GetUniqueColumnName uses the counts to prefix repeated names. Nothing is
            // counted when basePath fails the negated SH.PP check.
            Xjj<string, int> nameCounts = new Xjj<string, int>();
            foreach (string path in paths) {
                if (!SH.EH(path + ".", basePath) && !SH.PP(basePath)) {
                    string[] names = record.fc((SH.PP(path) ? path : path + ".") + "attributes.*.name");
                    foreach (string name in names) {
                        string key = SH.Ba(record.DZ(name));
                        if (nameCounts.ContainsKey(key)) {
                            nameCounts.C(key, nameCounts.s(key) + 1);
                        }
                        else {
                            nameCounts.C(key, 1);
                        }
                    }
                }
            }

            for (int j = 0; j < columnNames.Length; j++) {
                string description = SH.El(record.DZ(basePath + "attributes." + j + ".annotations.description"), "");

                bool queryable = SH.EG(record.DZ(basePath + "attributes." + j + ".queryable"), false);

                string name = record.DZ(basePath + "attributes." + j + ".name");

                if (!SH.PP(name)) {
                    string key = SH.Ba(name);
                    // A base attribute that is also a finder parameter is removed from finders
                    // first, so xB does not add it again. Because of that removal, W then sees no
                    // finder key. For a child table it writes no operators, and lao.w is false.
                    if (finders.ContainsKey(key)) {
                        string values = ((lag)finders.H(key)).r.ToString();
                        finders.Remove(key);
                        this.W(name, SH.Dq(keyColumns, name, true), GetDataType(record, j, basePath), GetUniqueColumnName(nameCounts, record.DZ(basePath + "attributes." + j + ".name"), basePath), name, description, queryable, queryable ? "=,<>,<,>,<=,>=,Like,IS,IS_NOT" : "", false, false, true, false, values);
                    }
                    else {
                        AddColumn(name, SH.Dq(keyColumns, name, true), GetDataType(record, j, basePath), GetUniqueColumnName(nameCounts, record.DZ(basePath + "attributes." + j + ".name"), basePath), name, description, queryable, queryable ? "=,<>,<,>,<=,>=,Like,IS,IS_NOT" : "", false, false);
                    }
                }
            }

            // Uses the same three-part parent test as laN's xpath map. Each child listed in lao.h
            // becomes a plain String column that cannot be queried.
            string[] parentParts = SH.fN(SH.El(dif.ID(lao.U), ""), ".");
            if (parentParts.Length == 3) {
                string[] extraColumns = SH.fN(dif.ID(lao.h), ",");
                foreach (String column in extraColumns) {
                    AddColumn(column, false, "String", column, column, column, false, "", false, false);
                }
            }
        }
        /// <summary>
        /// Prefixes the column name with its parent path when the name is not unique.
        /// </summary>
        private string GetUniqueColumnName(Xjj<string, int> nameCounts, string name, string path) {
            string key = SH.Ba(name);
            // The name is returned unchanged when there are no counts, when this name was never
            // counted, or when path fails the SH.PP check.
            if ((nameCounts.b() == 0 || !nameCounts.ContainsKey(key) || SH.PP(path))) {
                return name;
            }
            else {
                int count = nameCounts.s(key);
                lly prefix = new lly();
                String[] paths = SH.fN(dif.ID(lao.diq), ";");
                String[] parts = SH.fN(paths[paths.Length - 1], "/");
                // Walks backward from the second-to-last segment of the last lao.diq path, once
                // per counted occurrence. Each step adds parts[q] followed by '.' at index 0 of
                // the prefix.
                for (int q = parts.Length - 2; count > 0; q--, count--) {
                    prefix.Jw(0, parts[q] + ".");
                }
                return prefix + name;
            }
        }
        /// <summary>
        /// The overloads default inputAllowed to false, required to false and values to null.
        /// </summary>
        private void AddColumn(string name, bool isKey, string dataType, string columnName, string sourceName, string description, bool queryable, string operators, bool readOnly, bool finderOnly) {
            AddColumn(name, isKey, dataType, columnName, sourceName, description, queryable, operators, readOnly, finderOnly, false);
        }

        private void AddColumn(string name, bool isKey, string dataType, string columnName, string sourceName, string description, bool queryable, string operators, bool readOnly, bool finderOnly, bool inputAllowed) {
            W(name, isKey, dataType, columnName, sourceName, description, queryable, operators, readOnly, finderOnly, inputAllowed, false, null);
        }

        protected internal void W(string name, bool isKey, string dataType, string columnName, string sourceName, string description, bool queryable, string operators, bool readOnly, bool finderOnly, bool inputAllowed, bool required, string values) {
            ljS.ly column = new ljS.ly();
            column.k(this.connection.xe());
            column.n(dif.m());
            column.o(dif.W());
            // The display name is the first character passed through SH.Bn plus the rest of the
            // name. With usesimplenames it is passed through SH.Pt as well.
            string displayName = SH.Bn(llC.P(name, 0, 1)) + llC.X(name, 1);
            if (useSimpleNames) {
                displayName = SH.Pt(displayName);
            }

            column.v(displayName);
            column.P(isKey);
            if (SH.EH(description, "")) {
                // Without a description, the description falls back to the display name as it was
                // before any SH.Pt step.
                column.cm(SH.Bn(llC.P(name, 0, 1)) + llC.X(name, 1));
            }
            else {
                column.cm(description);
            }

            column.l(dataType);
            column.U(columnName);
            // Child-table columns are marked queryable only when they allow input or are required.
            if (queryable && (!hasParent || inputAllowed || required)) {
                column.k(lao.q, "true");
            }

            string key = SH.Ba(name);
            // Operators are written only when given, and then only for tables without a parent or
            // for names still in finders. The Finder column and finder-only columns get only "=".
            if (!SH.PP(operators) && (!hasParent || finders.ContainsKey(key))) {
                if (SH.EH(name, "Finder") || finderOnly) {
                    column.k(lao.dis, "=");
                }
                else {
                    column.k(lao.dis, operators);
                }
            }

            column.k(lao.M, string.Concat(required));
            column.k(lao.C, string.Concat(readOnly));
            column.k(lao.L, string.Concat(finderOnly));
            column.k(lao.P, sourceName);
            column.k(lao.b, string.Concat(inputAllowed));
            column.k(lao.w, string.Concat(inputAllowed && finders.ContainsKey(key)));
            if (!SH.PP(values)) {
                column.k(lao.T, values);
            }

            T.Add(column.C());
        }

        /// <summary>
        /// Format BigInt maps to long and BigDecimal to double; any other format keeps the type
        /// value. In the other branch of the SH.PP check on format, only type "number" becomes
        /// double. For example, type integer with format int32 stays integer.
        /// </summary>
        private string GetDataType(lFk record, int index, string path) {
            string type = record.DZ(path + "attributes." + index + ".type");

            string format = record.DZ(path + "attributes." + index + ".format");
            string dataType;
            if (!SH.PP(format)) {
                if (SH.EH(format, "BigInt")) {
                    dataType = "long";
                }
                else {
                    if (SH.EH(format, "BigDecimal")) {
                        dataType = "double";
                    }
                    else {
                        dataType = type;
                    }
                }
            }
            else if (SH.EH(type, "number")) {
                dataType = "double";
            }
            else {
                dataType = type;
            }

            return dataType;
        }

        /// <summary>
        /// Segments before index 4 are skipped. At each "children" segment, the segments from index
        /// 4 up to it are joined with '.' and followed by ';'. Then segments 4 through Length-2 are
        /// appended, each followed by '.', and the last character is dropped. With segments Orders,
        /// children, Lines and X from index 4, the result is "Orders;Orders.children.Lines".
        /// </summary>
        private string GetCollectionPaths(string xpath) {
            String[] parts = SH.fN(xpath, "/");
            lly paths = new lly();
            for (int d = 4; d < parts.Length; d++) {
                if (SH.EH(parts[d], "children")) {
                    for (int d1 = 4; d1 < d; d1++) {
                        paths.ff(parts[d1]);
                        if (d1 != d - 1) {
                            paths.ff(".");
                        }
                    }
                    paths.ff(";");
                }
            }
            for (int d = 4; d < parts.Length - 1; d++) {
                paths.ff(parts[d]);
                if (d != parts.Length - 1) {
                    paths.ff(".");
                }
            }
            if (paths.v() > 0) {
                paths.l(paths.v() - 1);
            }
            return SH.Ba(paths.ToString());
        }
    }   
}
