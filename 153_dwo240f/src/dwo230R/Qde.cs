/*
 * Builds a table's column schema from sampled rows and pushes one schema item per column. Exec
 * checks DataModel and XMLFormat, builds and configures a Tm for XMLTABLE or a Qdp (held in U) for
 * XML, passing this object to it, and hands the first "uri" input to M. jt counts each call as a
 * row, fixes the column list from the first row or a later one with more keys, and passes each
 * column's first value to columnTypes. PushColumns then emits the collected columns with type,
 * size, key, reference and xPath settings.
 */
using MelmeTro;
using System;
using System.Collections.Generic;

namespace dwo230R
{
    internal class Qde : Qdd, RSBOperation, Qv
    {
        /// <summary>
        /// jt passes each column's first value to it through F and forces "string" through W;
        /// PushColumns reads the type name from E and the size from Q.
        /// </summary>
        internal yK columnTypes;
        internal char pathDelimiter = '.';
        /// <summary>
        /// When false, jt forces every column to "string" after passing its sample value.
        /// </summary>
        internal bool rowScan = true;
        internal int rowScanDepth = 0;
        /// <summary>
        /// Excluded names relative to their repeat element, filled in Exec; jt drops any column
        /// equal to one of them or starting with it plus ".".
        /// </summary>
        internal BmU<string> excludedColumns = new BmU<string>();
        internal int dataModel = 0;
        internal string xmlFormat = "XML";
        internal string parentTableName = "";
        internal string keyColumnName = "";
        /// <summary>
        /// Columns kept for output, paired by position with columnIndexes, which holds each
        /// column's slot in the row's key index. Both stay null until jt runs, and PushColumns
        /// returns at once while columnNames is null.
        /// </summary>
        internal string[] columnNames = null;
        internal int[] columnIndexes = null;
        /// <summary>
        /// Maps a column name to its first position in columnNames, for columns seen with more than
        /// one value in a row.
        /// </summary>
        internal Nmy<string, int> multiValueColumns = new Nmy<string, int>();
        internal int rowCount = 0;

        public static string o = "_ResourceURI";

        public Qde()
        {
            yh options = yh.o();
            options.M = true;
            columnTypes = new yK(options);
        }

        public string Info()
        {
            return "";
        }

        public void Exec(RSBContext ctx)
        {
            string detectionScheme = KK.Rx(ctx.GetInput("TypeDetectionScheme"), "rowscan");
            rowScan = KK.Rd(detectionScheme, "rowscan");
            string model = KK.Rx(ctx.GetInput("DataModel"), "DOCUMENT").ToUpper();

            // The input is upper-cased first, so any casing of DOCUMENT, FLATTENEDDOCUMENTS or
            // RELATIONAL is accepted; any other value fails before anything is read.
            if (model.Equals("DOCUMENT"))
            {
                dataModel = 0;
            }
            else if (model.Equals("FLATTENEDDOCUMENTS"))
            {
                dataModel = 1;
            }
            else if (model.Equals("RELATIONAL"))
            {
                dataModel = 2;
            }
            else
            {
                throw new RSBException("XMLStreamTablesParser", "Invalid DataModel specified: " + model);
            }

            this.xmlFormat = KK.Rx(ctx.GetInput("XMLFormat"), "XML").ToUpper();
            if (!this.xmlFormat.Equals("XML") && !this.xmlFormat.Equals("XMLTABLE"))
            {
                throw new RSBException("XMLStreamTableColumnsParser", "Invalid XMLFormat specified: " + this.xmlFormat);
            }

            // Only inputs for which KK.aG is false are added, and these options are handed to the
            // Tm alone.
            jNy resultOptions = new jNy();
            if (!KK.aG(ctx.GetInput("resultcodexpath")))
            {
                resultOptions.W(ctx.GetInput("resultcodexpath"), "resultcodexpath");
            }
            if (!KK.aG(ctx.GetInput("resultsuccesscode")))
            {
                resultOptions.W(ctx.GetInput("resultsuccesscode"), "resultsuccesscode");
            }
            if (!KK.aG(ctx.GetInput("errormsgxpath")))
            {
                resultOptions.W(ctx.GetInput("errormsgxpath"), "errormsgxpath");
            }

            rowScanDepth = KK.Rs(ctx.GetInput("RowScanDepth"), 100);
            this.pathDelimiter = KK.Rx(ctx.GetInput("pathdelimiter"), ".")[0];
            this.parentTableName = ctx.GetInput("parenttablename");
            this.keyColumnName = KK.Rx(ctx.GetInput("keycolumnname"), "_id");

            // The XMLTABLE branch configures dtt and assigns nothing to U here, so the
            // repeatelement and excludecolumnpaths inputs are not read on that path.
            if (this.xmlFormat.Equals("XMLTABLE"))
            {
                dtt = new Tm(ctx);
                dtt.I(this);
                dtt.Q(false);
                dtt.H(resultOptions);
                dtt.J(ctx.GetInput("rowspath"));
                dtt.R(ctx.GetInput("columnnamepath"));
                dtt.T(ctx.GetInput("columnvaluepath"));
                dtt.D(KK.Rx(ctx.GetInput("qualifycolumns"), "none"));
                dtt.z(KK.Rs(ctx.GetInput("dropprefixcount"), 0));
                dtt.By(KK.Rs(ctx.GetInput("flattenrowlimit"), 0));
                dtt.T();
            }
            else
            {
                this.U = new Qdp(ctx);
                this.U.g(this);
                this.U.W(false);
                this.U.H(this.pathDelimiter);
                this.U.R(KK.Rk(ctx.GetInput("pushattributes"), false));
                this.U.A(KK.Rx(ctx.GetInput("qualifycolumns"), "none"));
                this.U.M(KK.Rs(ctx.GetInput("dropprefixcount"), 0));
                this.U.U(KK.Rs(ctx.GetInput("flattenrowlimit"), 0));
                this.U.L(KK.Rx(ctx.GetInput("AcceptContentType"), ""));
                ((Qdp)this.U).o(model);
                ((Qdp)this.U).W(KK.Rk(ctx.GetInput("pushkeycolumn"), true));
                ((Qdp)this.U).U(this.keyColumnName);
                ((Qdp)this.U).E(KK.Rx(ctx.GetInput("prefixcolumns"), "NONE"));
                ((Qdp)this.U).R(KK.Rx(ctx.GetInput("columnprefixdelimiter"), ":"));
                ((Qdp)this.U).Q(KK.Rx(ctx.GetInput("parenttablepath"), ""));
                ((Qdp)this.U).U(KK.Rs(ctx.GetInput("FlattenArrays"), 0));
                ((Qdp)this.U).F(KK.Rk(ctx.GetInput("FlattenObjects"), true));
                ((Qdp)this.U).A(KK.Rk(ctx.GetInput("xpathoutputprefix"), false));

                BmU<string> repeatElements = new BmU<string>();
                for (int k = 0; k < ctx.GetInputItem().GetAttrCount("repeatelement"); k++)
                {
                    repeatElements.Add(Ty.Q(ctx.GetInput("repeatelement", k)));
                }
                // With no repeatelement inputs, "/" is the only repeat element.
                if (repeatElements.hK() == 0)
                {
                    repeatElements.Add("/");
                }

                Nmy<string, string> excludedPaths = new Nmy<string, string>();
                for (int k = 0; k < ctx.GetInputItem().GetAttrCount("excludecolumnpaths"); k++)
                {
                    // Each excluded path is matched against the repeat elements in list order, and
                    // the first one it starts with decides its relative form.
                    string path = Ty.Q(ctx.GetInput("excludecolumnpaths", k));
                    string relativePath = path;
                    jNh<string> elements = repeatElements.M();
                    try
                    {
                        while (elements.MoveNext())
                        {
                            string element = elements.Current;
                            if (path.StartsWith(element))
                            {
                                // A path equal to its repeat element gets no relative form and is
                                // skipped below. Otherwise jNR.C gets an offset past the element:
                                // 1 for "/", or the element's length plus one to pass the
                                // separator too, e.g. 11 for "/root/item" with "/root/item/price".
                                if (path.Length == element.Length)
                                {
                                    relativePath = null;
                                }
                                else if (element.Length == 1)
                                {
                                    relativePath = jNR.C(path, 1);
                                }
                                else
                                {
                                    relativePath = jNR.C(path, element.Length + 1);
                                }
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (elements != null)
                        {
                            ((IDisposable)elements).Dispose();
                        }
                    }

                    // A path that matches no repeat element keeps its full text as its relative
                    // form. Each kept path goes into excludedPaths with an empty value, and its
                    // relative form, run through Gx.v with the delimiter, joins excludedColumns.
                    if (!KK.aG(relativePath))
                    {
                        excludedPaths.rB(path, "");
                        excludedColumns.Add(Gx.v(relativePath, this.pathDelimiter));
                    }
                }
                ((Qdp)this.U).D(excludedPaths);
                this.U.yw(repeatElements);
            }

            // A failure held in dtu is raised before any column is pushed.
            M(ctx, ctx.GetInput("uri", 0));
            if (dtu != null)
            {
                throw dtu;
            }
            PushColumns(ctx);
        }

        public void jt(RSBContext ctx)
        {
            this.rowCount++;
            // Counting happens first, so with depth 100 the 101st call calls S() and its row is
            // not sampled; zero or negative depth samples every row.
            if (rowScanDepth > 0 && this.rowCount > rowScanDepth)
            {
                S();
                return;
            }

            RSBItem item = ctx.GetOutputItem();
            jNy keyIndex = (jNy)item.GetKeyIndex();
            // The column list is rebuilt on the first row and whenever a row's keyIndex.W() is
            // larger than columnNames holds; a row with fewer keys reuses the earlier layout.
            if (columnNames == null || columnNames.Length < keyIndex.W())
            {
                if (excludedColumns != null && excludedColumns.hK() > 0)
                {
                    BmU<string> includedColumns = new BmU<string>();
                    jNQ keys = KK.BJ(keyIndex);
                    while (keys.sh())
                    {
                        string name = (string)keys.sq();
                        jNh<string> excluded = excludedColumns.M();
                        try
                        {
                            while (excluded.MoveNext())
                            {
                                string excludedName = excluded.Current;
                                // E.g. an excluded "price" drops "price" and "price.amount" but
                                // keeps "prices".
                                if (name.Equals(excludedName) || name.StartsWith(excludedName + "."))
                                {
                                    name = null;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (excluded != null)
                            {
                                ((IDisposable)excluded).Dispose();
                            }
                        }
                        if (name != null)
                        {
                            includedColumns.Add(name);
                        }
                    }

                    // With exclusions, columns keep the order in which keys.sq() returns them, and
                    // columnIndexes records each one's slot from keyIndex.S.
                    columnNames = new string[includedColumns.hK()];
                    this.columnIndexes = new int[includedColumns.hK()];
                    for (int i = 0; i < includedColumns.hK(); i++)
                    {
                        columnNames[i] = includedColumns.iu(i);
                        this.columnIndexes[i] = (int)keyIndex.S(includedColumns.iu(i));
                    }
                }
                else
                {
                    // Without exclusions, each name is stored at the slot keyIndex.S(name) gives,
                    // so a column's position and its slot are the same.
                    columnNames = new string[keyIndex.W()];
                    this.columnIndexes = new int[keyIndex.W()];
                    jNQ keys = KK.BJ(keyIndex);
                    while (keys.sh())
                    {
                        string name = (string)keys.sq();
                        int index = (int)keyIndex.S(name);
                        columnNames[index] = name;
                        this.columnIndexes[index] = index;
                    }
                }
            }

            for (int i = 0; i < columnNames.Length; i++)
            {
                // A column with more than one value in this row is recorded once in
                // multiValueColumns and forced to "string"; its first value is still passed to
                // columnTypes.
                if (item.GetAttrCount(this.columnIndexes[i]) > 1)
                {
                    if (!multiValueColumns.ContainsKey(columnNames[i]))
                    {
                        multiValueColumns.rB(columnNames[i], i);
                    }
                    columnTypes.W(columnNames[i], "string");
                }
                string value = item.GetAttr(this.columnIndexes[i], 0);
                columnTypes.F(columnNames[i], value);
                // With row scanning off, each column is forced to "string" after every sample,
                // whatever F received.
                if (!rowScan)
                {
                    columnTypes.W(columnNames[i], "string");
                }
            }
        }

        /// <summary>
        /// Emits one schema item per collected column, then the optional resource column. Columns
        /// are sorted unless sorttablecolumns is false, and the output item's key index and values
        /// are cleared first so row data left on it is not pushed with the schema.
        /// </summary>
        private void PushColumns(RSBContext ctx)
        {
            if (columnNames == null)
            {
                return;
            }

            Nmy<string, string> xpaths = null;
            if (this.U != null)
            {
                xpaths = this.U.jq();
            }
            if (KK.Rk(ctx.GetInput("sorttablecolumns"), true))
            {
                bool ordinal = KK.Rk(ctx.GetInput("sorttablecolumnsordinal"), false);
                columnNames = KK.Cw(columnNames, ordinal);
            }
            ctx.GetOutputItem().GetKeyIndex().Clear();
            ctx.GetOutputItem().GetValues().Clear();

            BmU<string> usedNames = new BmU<string>();
            for (int i = 0; i < columnNames.Length; i++)
            {
                ctx.GetOutputItem().UseVectorItem(true);
                ctx.GetOutputItem().ClearAttrs("*");
                bool isKeyColumn = false;
                string path;
                if (this.U != null)
                {
                    path = this.U.jV().b(columnNames[i]);
                    if (this.U.ji().ContainsKey(path))
                    {
                        ctx.SetOutput("other:valueFormat", "aggregate");
                    }
                    if (((Qdp)this.U).M().Contains(columnNames[i]))
                    {
                        ctx.SetOutput("IsKey", "true");
                        isKeyColumn = true;
                    }
                    else
                    {
                        ctx.SetOutput("IsKey", "false");
                    }
                    // Columns listed by v() get a References value naming the parenttablename
                    // input if it is set, otherwise the column name with the key column name's
                    // length cut from its end, e.g. "orders_id" with key "_id" gives table
                    // "orders". Such columns are typed as string.
                    if (((Qdp)this.U).v().Contains(columnNames[i]))
                    {
                        if (!KK.aG(this.parentTableName))
                        {
                            ctx.SetOutput("References", FormatReference(this.parentTableName, this.keyColumnName));
                        }
                        else
                        {
                            ctx.SetOutput("References", FormatReference(columnNames[i].Substring(0, columnNames[i].Length - this.keyColumnName.Length), this.keyColumnName));
                        }
                        isKeyColumn = true;
                    }
                }
                else
                {
                    path = columnNames[i];
                }

                string columnName = KK.U((IList<string>)usedNames, columnNames[i], true);
                ctx.SetOutput("@isschema", "true");
                ctx.SetOutput("ColumnName", columnName);
                ctx.SetOutput("TableName", ctx.GetInput("TableName"));
                ctx.SetOutput("Required", "false");
                ctx.SetOutput("IsReadOnly", "false");
                ctx.SetOutput("Description", "This is a generated column, no description is available.");
                // The parser's xpath for the path is preferred; otherwise the path itself, or the
                // column name when U is null, is reported.
                if (xpaths != null && xpaths.ContainsKey(path))
                {
                    ctx.SetOutput("other:xPath", xpaths.b(path));
                }
                else
                {
                    ctx.SetOutput("other:xPath", path);
                }

                // Key and reference columns are always "string". The size attribute then follows
                // the type: "string" gets ColumnSize, "decimal" (including "currency", renamed to
                // "decimal"), "boolean", "date" and "datetime" get none, and any other type, such
                // as "int", gets NumericPrecision, all with the value from columnTypes.Q.
                string dataType = isKeyColumn ? "string" : columnTypes.E(columnNames[i]);
                string sizeAttribute = "NumericPrecision";
                if (dataType.Equals("currency"))
                {
                    dataType = "decimal";
                }
                if (dataType.Equals("decimal"))
                {
                    sizeAttribute = null;
                }
                ctx.SetOutput("DataTypeName", dataType);
                if (dataType.Equals("string"))
                {
                    sizeAttribute = "ColumnSize";
                }
                else if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime"))
                {
                    sizeAttribute = null;
                }
                if (sizeAttribute != null)
                {
                    ctx.SetOutput(sizeAttribute, "" + columnTypes.Q(columnNames[i]));
                }
                ctx.PushItem();
            }

            // The resource column is read-only and comes after all sorted columns.
            if (KK.Rk(ctx.GetInput("includeresourcecolumns"), false))
            {
                ctx.GetOutputItem().UseVectorItem(true);
                ctx.GetOutputItem().ClearAttrs("*");
                ctx.SetOutput("@isschema", "true");
                ctx.SetOutput("ColumnName", o);
                ctx.SetOutput("TableName", ctx.GetInput("TableName"));
                ctx.SetOutput("Required", "false");
                ctx.SetOutput("IsReadOnly", "true");
                ctx.SetOutput("Description", "The URI of the XML Resource.");
                ctx.PushItem();
            }
        }

        /// <summary>
        /// E.g. table "orders" and column "_id" give "[orders].[_id]".
        /// </summary>
        private string FormatReference(string table, string column)
        {
            return "[" + table + "].[" + column + "]";
        }
    }
}
