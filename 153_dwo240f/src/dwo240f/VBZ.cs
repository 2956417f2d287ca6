/*
 * Finds the tables and columns in a JSON source and handles CREATE TABLE against such a source.
 * VNg finds table paths: it uses a VBZ handler, which hands each candidate path back through gY,
 * and then pushes one "repeatelement" row for each path it keeps. VNs configures a VBh parser, or
 * an Os parser for the JSONROWS format, and scans rows through the gY and gZ callbacks to build
 * parallel column-name and column-index arrays and infer a type for each column. It then pushes
 * one schema row per column. In both operations, Exec configures everything before calling
 * U(context, uri), rethrows any exception left in dve, and only then reads the fields the
 * callbacks filled. VND registers a new table, with a ".csv" resource URI and its column
 * definitions, in the connection's catalog.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    /// <summary>
    /// Parser handler that reports JSON paths as candidate tables, one pushed item per path,
    /// instead of reporting column values (gW and DW do nothing).
    /// </summary>
    internal class VBZ : Wf
    {
        /// <summary>
        /// Set by the OBJECTS option; pushes object paths that are not directly inside an array. It
        /// is mutually exclusive with identifyObjectsWithValues.
        /// </summary>
        private bool identifyObjects = false;
        /// <summary>
        /// Set by the OBJECTSWITHVALUES option; a path is pushed when a value is read whose parent
        /// container entry is "[" or "{", instead of when the element starts.
        /// </summary>
        private bool identifyObjectsWithValues = false;
        /// <summary>
        /// Set by the ARRAYS option, independently of the two object flags.
        /// </summary>
        private bool identifyArrays = false;
        /// <summary>
        /// One-entry key index, mapping "repeatelement" to position 0, that is attached to every
        /// pushed item so the single pushed value is read under that attribute name.
        /// </summary>
        private JAC keyIndex = new JAC();
        /// <summary>
        /// Last path pushed by gO, used to suppress repeated pushes while several values of the
        /// same path arrive in a row.
        /// </summary>
        private string lastPushedPath = "";
        public VBZ(RSBContext context) : base(context)
        {
        }
        /// <summary>
        /// Resets for a new parse. It clears aiv and builds a fresh key index after the base setup,
        /// so no key entries carry over from an earlier run.
        /// </summary>
        public override void DD(gEA<string> elements)
        {
            base.DD(elements);
            aiv.Clear();
            keyIndex = new JAC();
            keyIndex.j("repeatelement", (object)0);
        }
        /// <summary>
        /// Parses a comma-separated option list case-insensitively; unknown words are ignored. All
        /// flags are cleared first, so a null list leaves every option off.
        /// </summary>
        public void n(string options)
        {
            identifyObjects = false;
            identifyObjectsWithValues = false;
            identifyArrays = false;
            if (options == null)
            {
                return;
            }
            // When both OBJECTS and OBJECTSWITHVALUES appear, the later one wins:
            // "objectswithvalues,objects" leaves only identifyObjects set.
            string[] parts = LA.NS(options.ToUpper(), ",");
            foreach (string part in parts)
            {
                if (part.Equals("OBJECTS"))
                {
                    identifyObjects = true;
                    identifyObjectsWithValues = false;
                }
                else if (part.Equals("OBJECTSWITHVALUES"))
                {
                    identifyObjectsWithValues = true;
                    identifyObjects = false;
                }
                else if (part.Equals("ARRAYS"))
                {
                    identifyArrays = true;
                }
            }
        }
        public override void gW(string name)
        {
        }
        /// <summary>
        /// Element-start callback. It runs the base handling first, so the stack s and the path J
        /// already include this element, and then decides whether the element's path is a table.
        /// </summary>
        public override void gE(string name)
        {
            // Once an exception has been stored in Q, every later callback returns at once, so
            // only the first failure is kept.
            if (((WT)this).Q != null)
            {
                return;
            }
            try
            {
                base.gE(name);
                // When Q equals WT.Y and s holds exactly one entry, the current path is always
                // pushed, whatever the options. Otherwise ajl picks one of two branches below.
                if (Q != WT.Y || !(s.Z() == 1))
                {
                    if (ajl)
                    {
                        // The entry two places below the top of s is checked. A "[" there pushes
                        // the path under any options; anything else pushes only when
                        // identifyObjects is set.
                        int parentIndex = s.Z() - 2;
                        if (s.d(parentIndex).Equals("["))
                        {
                            PushCurrentPath();
                        }
                        else if (identifyObjects)
                        {
                            PushCurrentPath();
                        }
                    }
                    else
                    {
                        // In the non-ajl branch, a path is pushed only when e is true and the
                        // ARRAYS option was given.
                        if (e && identifyArrays)
                        {
                            PushCurrentPath();
                        }
                    }
                }
                else
                {
                    PushCurrentPath();
                }
            }
            catch (Exception ex)
            {
                ((WT)this).Q = ex;
            }
        }
        /// <summary>
        /// Value callback, used only for the OBJECTSWITHVALUES option. Errors are stored in Q, as
        /// in gE.
        /// </summary>
        public override void gO(string value)
        {
            if (((WT)this).Q != null)
            {
                return;
            }
            try
            {
                base.gO(value);
                // Requires s.I() to be above 1 and a "[" or "{" entry two below the top of s; the
                // parentIndex >= 0 check guards a stack of depth 1.
                if (identifyObjectsWithValues && s.I() > 1)
                {
                    int parentIndex = s.Z() - 2;
                    if (parentIndex >= 0 && (s.d(parentIndex).Equals("[") || s.d(parentIndex).Equals("{")))
                    {
                        string path = base.J.ToString();
                        // Only consecutive duplicates are skipped. Values at paths A, A, B, A push
                        // A, B, A, because lastPushedPath is overwritten after every qualifying
                        // value.
                        if (!lastPushedPath.Equals(path))
                        {
                            PushTable(path);
                        }
                        lastPushedPath = path;
                    }
                }
            }
            catch (Exception ex)
            {
                ((WT)this).Q = ex;
            }
        }
        protected internal override void DW(string value)
        {
        }
        private void PushCurrentPath()
        {
            PushTable(base.J.ToString());
        }
        /// <summary>
        /// Builds a one-value output item holding the path and hands it on. The path is the only
        /// value, so it sits at position 0 as keyIndex expects.
        /// </summary>
        private void PushTable(string path)
        {
            JAL values = new JAL();
            values.Add((object) path);
            RSBItem item = ajj.GetOutputItem();
            item.UseVectorItem(true);
            item.SetValues(values);
            item.SetKeyIndex(keyIndex);
            // Without a handler in ajk the item goes straight to the output; otherwise ajk.gY
            // receives the parser context. VNg registers itself through X.R, and its gY reads the
            // "repeatelement" attribute.
            if (ajk == null)
            {
                ajj.PushItem();
            }
            else
            {
                ajk.gY(ajj);
            }
        }
    }
    /// <summary>
    /// Column-discovery operation. It scans up to RowScanDepth rows, collects column names and
    /// inferred types, and writes schema rows (ColumnName, DataTypeName, IsKey, References,
    /// other:xPath and similar) to the context.
    /// </summary>
    internal class VNs : VBC, RSBOperation, WA, Wq
    {
        /// <summary>
        /// Tracks one type and size per column name. ScanRow feeds it values, and PushColumns reads
        /// the final type and size back.
        /// </summary>
        private EJ typeDetector;
        public string Info()
        {
            string a = "";
            return a;
        }
        /// <summary>
        /// Reads the inputs, builds and configures a parser for the chosen format, runs it with the
        /// first "uri" input, and then emits the schema rows. An unknown DataModel or JSONFormat
        /// throws before any parsing.
        /// </summary>
        public void Exec(RSBContext context)
        {
            kE connection = (kE) context.GetObject("connection");
            EV options = EV.y();
            options.F = true;
            options.asi = LA.LS(connection.Wu("EnablePlatformDateTimeParsing"), true);
            this.typeDetector = new EJ(options);
            string typeDetectionScheme = LA.LU(context.GetInput("TypeDetectionScheme"), "rowscan");
            // rowScan is true only when TypeDetectionScheme matches "rowscan" (the default). When
            // it is false, ScanRow resets each column's type to string after every value.
            this.rowScan = LA.NL(typeDetectionScheme, "rowscan");
            // DataModel is upper-cased and mapped to 0 for DOCUMENT, 1 for FLATTENEDDOCUMENTS and
            // 2 for RELATIONAL. JSONFormat below maps the same way to 0 for JSON, 1 for JSONROWS
            // and 2 for LDJSON.
            string dataModelName = LA.LU(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
            if (dataModelName.Equals("DOCUMENT"))
            {
                this.dataModel = 0;
            }
            else if (dataModelName.Equals("FLATTENEDDOCUMENTS"))
            {
                this.dataModel = 1;
            }
            else if (dataModelName.Equals("RELATIONAL"))
            {
                this.dataModel = 2;
            }
            else
            {
                throw new RSBException("JSONStreamTableColumnsParser", "Invalid DataModel specified: " + dataModelName);
            }
            string jsonFormatName = LA.LU(context.GetInput("JSONFormat"), "JSON").ToUpper();
            if (jsonFormatName.Equals("JSON"))
            {
                this.jsonFormat = 0;
            }
            else if (jsonFormatName.Equals("JSONROWS"))
            {
                this.jsonFormat = 1;
            }
            else if (jsonFormatName.Equals("LDJSON"))
            {
                this.jsonFormat = 2;
            }
            else
            {
                throw new RSBException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + jsonFormatName);
            }
            // Maps each given error-path input value to the input's name. Empty inputs are left
            // out, and only the JSONROWS parser receives this map.
            JAC errorPaths = new JAC();
            if (!LA.Gh(context.GetInput("resultcodexpath")))
            {
                errorPaths.j(context.GetInput("resultcodexpath"), "resultcodexpath");
            }
            if (!LA.Gh(context.GetInput("resultsuccesscode")))
            {
                errorPaths.j(context.GetInput("resultsuccesscode"), "resultsuccesscode");
            }
            if (!LA.Gh(context.GetInput("errormsgxpath")))
            {
                errorPaths.j(context.GetInput("errormsgxpath"), "errormsgxpath");
            }
            // A RowScanDepth of 0 or below disables the row limit in ScanRow; the default is 100.
            rowScanDepth = LA.LQ(context.GetInput("RowScanDepth"), 100);
            // Only the first character of pathdelimiter is used, so "::" acts as ':'.
            this.pathDelimiter = LA.LU(context.GetInput("pathdelimiter"), ".")[0];
            this.parentTableName = context.GetInput("parenttablename");
            this.keyColumnName = LA.LU(context.GetInput("keycolumnname"), "_id");
            this.columnPrefixDelimiter = LA.LU(context.GetInput("columnprefixdelimiter"), ":");
            bool hasRepeatElements = false;
            // JSONROWS uses the Os parser with this object as its Wq callback (gh, gZ). Every
            // other format uses VBh with this object as its WA callback (gY).
            if (jsonFormat == 1)
            {
                this.E = new Os(context);
                this.E.l((Wq) this);
                this.E.v(errorPaths);
                this.E.e(context.GetInput("columnspath"));
                this.E.t(context.GetInput("columnnamepath"));
                this.E.m(context.GetInput("rowvaluepath"));
                this.E.j(context.GetInput("rowspath"));
                this.E.n(LA.LU(context.GetInput("qualifycolumns"), "none"));
                this.E.o(LA.LQ(context.GetInput("dropprefixcount"), 0));
                this.E.b(LA.LQ(context.GetInput("flattenrowlimit"), 0));
                this.E.y();
            }
            else
            {
                this.X = new VBh(context);
                this.X.R((WA) this);
                this.X.K(false);
                this.X.CM(pathDelimiter);
                this.X.n(LA.LU(context.GetInput("qualifycolumns"), "none"));
                this.X.U(LA.LQ(context.GetInput("dropprefixcount"), 0));
                this.X.S(LA.LQ(context.GetInput("flattenrowlimit"), 0));
                this.X.Cx(LA.LS(context.GetInput("pushrowsfornullrepeat"), true));
                ((VBh) this.X).G(false);
                ((VBh) this.X).i(dataModelName);
                ((VBh) this.X).F(LA.LS(context.GetInput("pushkeycolumn"), true));
                ((VBh) this.X).j(this.keyColumnName);
                ((VBh) this.X).b(LA.LU(context.GetInput("prefixcolumns"), "NONE"));
                ((VBh) this.X).a(this.columnPrefixDelimiter);
                ((VBh) this.X).K(this.parentTableName);
                ((VBh) this.X).H(LA.LU(context.GetInput("parenttablepath"), ""));
                ((VBh) this.X).t(LA.LQ(context.GetInput("FlattenArrays"), 0));
                ((VBh) this.X).l(LA.LS(context.GetInput("FlattenObjects"), true));
                ((VBh) this.X).v(LA.LU(context.GetInput("tableidentificationoptions"), ""));
                ((VBh) this.X).G(LA.LU(context.GetInput("roottablename"), "json"));
                ((WT) this.X).R(LA.LU(context.GetInput("acceptcontenttype"), ""));
                // LDJSON shares the VBh setup and differs only by this format switch.
                if (jsonFormat == 2)
                {
                    this.X.Cq("LDJSON");
                }
                gEA<string> repeatElements = new gEA<string>();
                // hasRepeatElements is set only by repeatelement inputs, not subrepeatelement
                // ones. Later it decides whether a RELATIONAL key-column schema row is pushed.
                for (int index = 0; index < context.GetInputItem().GetAttrCount("repeatelement"); index++)
                {
                    hasRepeatElements = true;
                    repeatElements.Add(context.GetInput("repeatelement", index));
                    // With pushrepeatelementname on, a repeat element ending in WT.l records a
                    // display name for its path: the path part just before the last. For a
                    // normalized path split into "json", "items" and a last part, the name is
                    // "items".
                    if (LA.LS(context.GetInput("pushrepeatelementname"), false) && LA.LU(context.GetInput("repeatelement", index), "").EndsWith(WT.l))
                    {
                        string repeatPath = WT.a(context.GetInput("repeatelement", index));
                        string[] pathParts = LA.Nr(repeatPath, '/');
                        repeatElementNames.j(repeatPath, pathParts[pathParts.Length - 2]);
                    }
                }
                for (int index = 0; index < context.GetInputItem().GetAttrCount("subrepeatelement"); index++)
                {
                    repeatElements.Add(context.GetInput("subrepeatelement", index));
                }
                // The name map goes to the parser only when at least one name was recorded.
                if (repeatElementNames.Q() > 0)
                {
                    this.X.Cw(repeatElementNames);
                }
                gEA<string> basePaths = new gEA<string>();
                this.excludedColumnPatterns = new gEA<string>();
                // Turns each excludecolumnpaths input into a column-name pattern that is relative
                // to the first repeat or subrepeat path containing it.
                for (int index = 0; index < context.GetInputItem().GetAttrCount("excludecolumnpaths"); index++)
                {
                    string excludePath = WT.a(context.GetInput("excludecolumnpaths", index));
                    string relativePath = excludePath;
                    // The base path list is built once, on the first exclude path. The
                    // repeatelement paths come first, falling back to the normalized "/" when
                    // there are none, and the subrepeatelement paths follow.
                    if (basePaths.Lq() == 0)
                    {
                        for (int baseIndex = 0; baseIndex < context.GetInputItem().GetAttrCount("repeatelement"); baseIndex++)
                        {
                            basePaths.Add(WT.a(context.GetInput("repeatelement", baseIndex)));
                        }
                        if (basePaths.Lq() == 0)
                        {
                            basePaths.Add(WT.a("/"));
                        }
                        for (int baseIndex = 0; baseIndex < context.GetInputItem().GetAttrCount("subrepeatelement"); baseIndex++)
                        {
                            basePaths.Add(WT.a(context.GetInput("subrepeatelement", baseIndex)));
                        }
                    }
                    using (JAf<string> enumerator = basePaths.H())
                    {
                        while (enumerator.MoveNext())
                        {
                            string basePath = enumerator.Current;
                            // The first base in list order that prefixes the exclude path wins, so
                            // an earlier, shorter base hides a later, more specific one.
                            if (excludePath.StartsWith(basePath))
                            {
                                // An exclude path equal to its base path yields no pattern,
                                // because relativePath becomes null and the step below skips it.
                                if (excludePath.Length == basePath.Length)
                                {
                                    relativePath = null;
                                }
                                else
                                {
                                    // Drops the base and the separator after it. Base
                                    // "/json/items" (11 characters) and "/json/items/price" give
                                    // "price" from index 12. If no base matches, the full
                                    // normalized path is kept.
                                    relativePath = JqD.H(excludePath, basePath.Length + 1);
                                }
                                break;
                            }
                        }
                    }
                    if (!LA.Gh(relativePath))
                    {
                        // The relative path is rewritten with pathDelimiter. A trailing WT.l gains
                        // a "." so it matches as a prefix, and "*" becomes "%", the wildcard
                        // character used by the LA.NL match in ScanRow.
                        string pattern = OW.H(relativePath, pathDelimiter);
                        if (pattern.EndsWith(WT.l))
                        {
                            pattern += ".";
                        }
                        pattern = LA.ot(pattern, "*", "%");
                        excludedColumnPatterns.Add(pattern);
                    }
                }
                // The repeat and subrepeat list is handed to the parser last, after every other
                // setting is in place.
                X.DD(repeatElements);
            }
            this.U(context, context.GetInput("uri", 0));
            if (dve != null)
            {
                throw dve;
            }
            // JSONROWS only. When no row produced columns but gh collected names, the columns come
            // from the collected names, and each is seeded as a string column.
            if (jsonFormat == 1 && columnNames == null && columnNameMap.o() > 0)
            {
                columnNames = new string[columnNameMap.o()];
                int position = 0;
                JAN keys = columnNameMap.w();
                while (keys.Tq())
                {
                    string columnName = columnNameMap.S((string) keys.TA());
                    columnNames[position] = columnName;
                    this.typeDetector.i(columnName, "string");
                    ++position;
                }
            }
            bool pushKeyColumn = LA.LS(context.GetInput("pushkeycolumn"), true);
            // RELATIONAL key columns are written here only when no rows produced columns
            // (columnNames is still null). There is one row for keyColumnName when repeat elements
            // were given, and one for parentTableName + keyColumnName when a parent table is
            // named.
            if (jsonFormat != 1 && dataModel == 2 && columnNames == null && pushKeyColumn)
            {
                if (hasRepeatElements)
                {
                    context.SetOutput("@isschema", "true");
                    context.SetOutput("TableName", context.GetInput("TableName"));
                    context.SetOutput("Required", "false");
                    context.SetOutput("IsReadOnly", "false");
                    context.SetOutput("Description", "This is a generated column, no description is available.");
                    context.SetOutput("IsKey", "true");
                    context.SetOutput("ColumnName", this.keyColumnName);
                    context.SetOutput("DataTypeName", "string");
                    context.PushItem();
                }
                if (!LA.Gh(this.parentTableName))
                {
                    context.SetOutput("@isschema", "true");
                    context.SetOutput("TableName", context.GetInput("TableName"));
                    context.SetOutput("Required", "false");
                    context.SetOutput("IsReadOnly", "false");
                    context.SetOutput("Description", "This is a generated column, no description is available.");
                    context.SetOutput("IsKey", "true");
                    context.SetOutput("ColumnName", this.parentTableName + this.keyColumnName);
                    context.SetOutput("DataTypeName", "string");
                    context.PushItem();
                }
            }
            // Writes nothing when columnNames is still null.
            this.PushColumns(context);
        }
        /// <summary>
        /// Row callback from the VBh parser; it shares ScanRow with gZ.
        /// </summary>
        public void gY(RSBContext context)
        {
            this.ScanRow(context);
        }
        public void gh(RSBContext context)
        {
            // gh records a column name announced by the Os parser under its lower-case form.
            // ScanRow then finds the original spelling from a lower-case key, e.g. key "price"
            // gives "Price".
            string columnName = context.GetOutputItem().GetAttr(Os.Q);
            if (!LA.Gh(columnName))
            {
                this.columnNameMap.e(columnName.ToLower(), columnName);
            }
        }
        public void gZ(RSBContext context)
        {
            this.ScanRow(context);
        }
        /// <summary>
        /// Called once per parsed row. It rebuilds the column list when the row's key index has
        /// more entries than the columns known so far, then feeds each column's first value to the
        /// type detector.
        /// </summary>
        private void ScanRow(RSBContext context)
        {
            this.rowCount++;
            // With depth 100, rows 1 to 100 are scanned, and the 101st row calls Q() and is not
            // scanned.
            if (rowScanDepth > 0 && rowCount > rowScanDepth)
            {
                Q();
                return;
            }
            RSBItem item = context.GetOutputItem();
            // The columns are rebuilt only when this row has more keys than known columns. A row
            // with the same or fewer keys reuses the existing arrays and indexes.
            if (this.columnNames == null || this.columnNames.Length < ((JAC) item.GetKeyIndex()).Q())
            {
                if (excludedColumnPatterns.Lq() > 0)
                {
                    gEA<string> included = new gEA<string>();
                    JAN keys = LA.hv((JAC) item.GetKeyIndex());
                    while (keys.Tq())
                    {
                        string key = (string) keys.TA();
                        // Keys equal to parentTableName + keyColumnName, by JqD.t, break out of
                        // the pattern loop at once, so they are kept whatever the exclusions.
                        bool isKeyColumn = JqD.t(key, this.parentTableName + keyColumnName);
                        using (JAf<string> patterns = this.excludedColumnPatterns.H())
                        {
                            while (patterns.MoveNext())
                            {
                                string pattern = patterns.Current;
                                if (isKeyColumn)
                                {
                                    break;
                                }
                                // A key is dropped when it matches a pattern through LA.NL, or
                                // through LA.TB against the pattern with a trailing ".". The
                                // second check also covers nested columns under an excluded object
                                // path.
                                if (LA.NL(pattern, key))
                                {
                                    key = null;
                                    break;
                                }
                                string prefix = pattern.EndsWith(".") ? pattern : pattern + ".";
                                if (LA.TB(prefix, key))
                                {
                                    key = null;
                                    break;
                                }
                            }
                        }
                        if (key != null)
                        {
                            included.Add(key);
                        }
                    }
                    // Under exclusions the arrays are compacted. columnIndexes holds each kept
                    // key's position in the item, e.g. keys a=0, b=1 and c=2 with b excluded give
                    // names [a, c] and indexes [0, 2].
                    this.columnNames = new string[included.Lq()];
                    this.columnIndexes = new int[included.Lq()];
                    for (int index = 0; index < included.Lq(); ++index)
                    {
                        this.columnNames[index] = this.columnNameMap.ContainsKey(included.EN(index)) ? this.columnNameMap.S(included.EN(index)) : included.EN(index);
                        this.columnIndexes[index] = (int) ((JAC) item.GetKeyIndex()).S(included.EN(index));
                    }
                }
                else
                {
                    // Without exclusions, each key's own key-index position is its slot, so the
                    // two arrays line up one-to-one with the item's attributes.
                    this.columnNames = new string[((JAC) item.GetKeyIndex()).Q()];
                    this.columnIndexes = new int[((JAC) item.GetKeyIndex()).Q()];
                    JAN keys = LA.hv((JAC) item.GetKeyIndex());
                    while (keys.Tq())
                    {
                        string key = (string) keys.TA();
                        int position = (int) ((JAC) item.GetKeyIndex()).S(key);
                        columnNames[position] = this.columnNameMap.ContainsKey(key) ? columnNameMap.S(key) : key;
                        this.columnIndexes[position] = position;
                    }
                }
            }
            // Only the first value of each column is used for typing. A column that has more than
            // one value in any row is recorded in multiValueColumns and set to string.
            for (int index = 0; index < this.columnNames.Length; ++index)
            {
                if (item.GetAttrCount(this.columnIndexes[index]) > 1)
                {
                    if (!this.multiValueColumns.ContainsKey(columnNames[index]))
                    {
                        this.multiValueColumns.e(this.columnNames[index], index);
                    }
                    this.typeDetector.Q(this.columnNames[index], "string");
                }
                var value = item.GetAttr(this.columnIndexes[index], 0);
                bool wasQuoted = false;
                // Surrounding quotes are stripped only while the column is not yet typed as
                // string. Once it is a string column, quoted text passes to the detector
                // unchanged.
                if (!LA.Gh(value) && !this.typeDetector.S(this.columnNames[index]).Equals("string"))
                {
                    int length = value.Length;
                    // Needs at least two characters. A lone '"' (length 1) is left as it is.
                    if (length > 1 && value[0] == '"' && value[length - 1] == '"')
                    {
                        value = JqD.Q(value, 1, length - 1);
                        wasQuoted = true;
                    }
                }
                // isNative is true for the numeric and boolean type names the detector may return.
                var detectedType = this.typeDetector.i(this.columnNames[index], value);
                var isNative = detectedType.Equals("integer") || detectedType.Equals("long") || detectedType.Equals("double") || detectedType.Equals("boolean") || detectedType.Equals("decimal");
                // The column is set to string when rowScan is off, or when a quoted value detected
                // as native. Traces: "\"42\"" gives integer but was quoted, so string; 42 stays
                // integer; a quoted date keeps its detected type.
                if (!(this.rowScan && (!wasQuoted || !isNative)))
                {
                    this.typeDetector.Q(this.columnNames[index], "string");
                }
            }
        }
        /// <summary>
        /// Writes one schema row per column, plus an optional resource-URI column. The key index
        /// and values of the output item are cleared first, so nothing from the scanned rows leaks
        /// into the schema rows.
        /// </summary>
        private void PushColumns(RSBContext context)
        {
            if (this.columnNames == null)
            {
                return;
            }
            // Sorting happens before any path or name work, so the order of the schema rows
            // follows the sorted names.
            if (LA.LS(context.GetInput("sorttablecolumns"), true))
            {
                bool sortOrdinal = LA.LS(context.GetInput("sorttablecolumnsordinal"), false);
                this.columnNames = LA.EM(this.columnNames, sortOrdinal);
            }
            // Both maps come from the VBh parser. With JSONROWS, X is null and both flags stay
            // false.
            bool hasPrefixMap = (X != null && ((VBh) this.X).c().o() > 0);
            bool hasKeyNameMap = (X != null && ((VBh) this.X).S().o() > 0);
            context.GetOutputItem().GetKeyIndex().Clear();
            context.GetOutputItem().GetValues().Clear();
            gEA<string> usedNames = new gEA<string>();
            DPL<string, string> parentPaths = new DPL<string, string>();
            JqO pathBuilder = new JqO();
            if (this.X != null)
            {
                // First pass: collects every path that is an ancestor of some column's path. A
                // column whose own path is in that set is later typed as string, because other
                // columns sit beneath it.
                for (int index = 0; index < columnNames.Length; index++)
                {
                    string xPath;
                    // The "[nameElement]" marker is 13 characters long, and the path without it is
                    // escaped. The same check is repeated in the second pass, which also sets
                    // other:pushElementName.
                    if (repeatElementNames.Q() > 0 && LA.LU(this.X.gV().S(this.columnNames[index]), "").EndsWith("[nameElement]"))
                    {
                        string rawPath = this.X.gV().S(this.columnNames[index]);
                        xPath = this.EscapeXPath(rawPath.Substring(0, rawPath.Length-13));
                    }
                    else
                    {
                        xPath = this.EscapeXPath(this.X.gV().S(this.columnNames[index]));
                    }
                    pathBuilder.Q(0);
                    int lastSlash = xPath.LastIndexOf('/');
                    // A path whose only slash is its first character has no ancestors to record.
                    if (lastSlash == 0)
                    {
                        continue;
                    }
                    // Each prefix before a slash, up to the last slash, is recorded. "/a/b/c"
                    // records "", "/a" and "/a/b", so a column at "/a/b" counts as a parent path.
                    for (int position = 0; position <= lastSlash; position++)
                    {
                        char ch = xPath[position];
                        if (ch == '/')
                        {
                            parentPaths.e(pathBuilder.ToString(), "");
                        }
                        pathBuilder.Pu(ch);
                    }
                }
            }
            for (int index = 0; index < this.columnNames.Length; ++index)
            {
                context.GetOutputItem().UseVectorItem(true);
                context.GetOutputItem().ClearAttrs("*");
                // Spaces become "_" and "*" becomes pathDelimiter in the emitted name. The lookups
                // below still use the unchanged columnNames entry.
                string columnName = LA.ot(this.columnNames[index], " ", "_");
                columnName = LA.ot(columnName, "*", this.pathDelimiter + "");
                context.SetOutput("@isschema", "true");
                context.SetOutput("TableName", context.GetInput("TableName"));
                context.SetOutput("Required", "false");
                context.SetOutput("IsReadOnly", "false");
                context.SetOutput("Description", "This is a generated column, no description is available.");
                bool isKey = false;
                string xPath = null;
                if (this.X != null)
                {
                    if (hasPrefixMap)
                    {
                        // The prefix runs through the last columnPrefixDelimiter. "ns:name" with
                        // ":" gives prefix "ns:", which is replaced by its mapped value when the
                        // map has it.
                        int prefixEnd = columnName.LastIndexOf(this.columnPrefixDelimiter) + 1;
                        string prefix = JqD.Q(columnName, 0, prefixEnd);
                        if (((VBh) this.X).c().ContainsKey(prefix))
                        {
                            prefix = ((VBh) this.X).c().S(prefix);
                            columnName = prefix + JqD.H(columnName, prefixEnd);
                        }
                    }
                    if (repeatElementNames.Q() > 0 && LA.LU(this.X.gV().S(this.columnNames[index]), "").EndsWith("[nameElement]"))
                    {
                        string rawPath = this.X.gV().S(this.columnNames[index]);
                        xPath = this.EscapeXPath(rawPath.Substring(0, rawPath.Length-13));
                        context.SetOutput("other:pushElementName", "true");
                    }
                    else
                    {
                        xPath = this.EscapeXPath(this.X.gV().S(this.columnNames[index]));
                    }
                    // Key status: names in X.Q() are keys as they stand; names in the key-name map
                    // are keys and are also renamed to the mapped name.
                    if (((VBh) this.X).Q().Contains(this.columnNames[index]))
                    {
                        context.SetOutput("IsKey", "true");
                        isKey = true;
                    }
                    else if (hasKeyNameMap && ((VBh) this.X).S().ContainsKey(this.columnNames[index]))
                    {
                        columnName = ((VBh) this.X).S().S(this.columnNames[index]);
                        context.SetOutput("IsKey", "true");
                        isKey = true;
                    }
                    else
                    {
                        context.SetOutput("IsKey", "false");
                    }
                    // Columns in X.a() get a References value and are treated as keys for typing.
                    // Without a parent table, the table name is the column name minus the key
                    // suffix length, e.g. "orders_id" with "_id" gives [orders].[_id].
                    if (((VBh) this.X).a().Contains(this.columnNames[index]))
                    {
                        if (!LA.Gh(this.parentTableName))
                        {
                            context.SetOutput("References", this.FormatReference(this.parentTableName, keyColumnName));
                        }
                        else
                        {
                            context.SetOutput("References", FormatReference(this.columnNames[index].Substring(0,this.columnNames[index].Length-keyColumnName.Length), this.keyColumnName));
                        }
                        isKey = true;
                    }
                }
                else if (this.E != null)
                {
                    xPath = this.columnNames[index];
                }
                // A column is a parent path only under VBh. Under JSONROWS, other:xPath is just
                // the column name.
                bool isParentPath = (this.X != null && parentPaths.ContainsKey(xPath));
                context.SetOutput("other:xPath", xPath);
                // When X.R() is on, the ~bs~ and ~fs~ placeholders in the emitted name become
                // pathDelimiter, while EscapeXPath turns them back into "\\" and "/" inside the
                // path.
                if (this.X != null && ((VBh) this.X).R())
                {
                    if (columnName.IndexOf("~bs~") >= 0)
                    {
                        columnName = LA.ot(columnName, "~bs~", this.pathDelimiter + "");
                    }
                    if (columnName.IndexOf("~fs~") >= 0)
                    {
                        columnName = LA.ot(columnName, "~fs~", this.pathDelimiter + "");
                    }
                }
                // The name is checked against usedNames through LA.j. usedNames is local to this
                // call, so only the names in this schema are compared.
                columnName = LA.j(usedNames, columnName, true);
                context.SetOutput("ColumnName", columnName);
                // Key and parent-path columns are always string. currency is emitted as decimal,
                // decimal gets no size attribute, string gets ColumnSize, boolean, date and
                // datetime get none, and any other type gets NumericPrecision, all taken from the
                // detector's size.
                string dataType = isKey || isParentPath ? "string" : this.typeDetector.S(columnNames[index]);
                string sizeAttribute = "NumericPrecision";
                if (dataType.Equals("currency"))
                {
                    dataType = "decimal";
                }
                if (dataType.Equals("decimal"))
                {
                    sizeAttribute = null;
                }
                context.SetOutput("DataTypeName", dataType);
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
                    context.SetOutput(sizeAttribute, "" + this.typeDetector.n(columnNames[index]));
                }
                context.PushItem();
            }
            // The extra resource column is named by y ("_ResourceURI") and is marked read-only.
            if (LA.LS(context.GetInput("includeresourcecolumns"), false))
            {
                context.GetOutputItem().UseVectorItem(true);
                context.GetOutputItem().ClearAttrs("*");
                context.SetOutput("@isschema", "true");
                context.SetOutput("ColumnName", y);
                context.SetOutput("TableName", context.GetInput("TableName"));
                context.SetOutput("Required", "false");
                context.SetOutput("IsReadOnly", "true");
                context.SetOutput("Description", "The URI of the XML Resource.");
                context.PushItem();
            }
        }
        private string FormatReference(string table, string column)
        {
            var reference = "[" + table + "].[" + column + "]";
            return reference;
        }
        /// <summary>
        /// Rewrites a path so that a segment holding '.' or a ~bs~/~fs~ placeholder is wrapped in
        /// brackets, e.g. segment "b.c" becomes "[b.c]" and "x~fs~y" becomes "[x/y]".
        /// </summary>
        private string EscapeXPath(string path)
        {
            // A path with no '.' is returned untouched only when X exists and placeholder handling
            // (X.R()) is off; otherwise the path is rebuilt segment by segment.
            if (path.IndexOf('.') < 0 && X != null && !((VBh)this.X).R())
            {
                return path;
            }
            JqO builder = new JqO();
            // The segments come from LA.oj splitting on "/", and each is written back with its own
            // leading "/".
            string[] segments = LA.oj(path, true, "/");
            for (int index = 0; index < segments.Length; index++)
            {
                builder.Pu("/");
                var needsBrackets = false;
                if (X != null && ((VBh)this.X).R())
                {
                    if (segments[index].IndexOf("~bs~") >= 0)
                    {
                        segments[index] = LA.ot(segments[index], "~bs~", "\\");
                        needsBrackets = true;
                    }
                    if (segments[index].IndexOf("~fs~") >= 0)
                    {
                        segments[index] = LA.ot(segments[index], "~fs~", "/");
                        needsBrackets = true;
                    }
                }
                if (segments[index].IndexOf('.') >= 0)
                {
                    needsBrackets = true;
                }
                if (needsBrackets)
                {
                    builder.Pu("[").Pu(segments[index]).Pu("]");
                }
                else
                {
                    builder.Pu(segments[index]);
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Type-detection and scan settings, filled in Exec from TypeDetectionScheme and
        /// RowScanDepth.
        /// </summary>
        internal bool rowScan = true;
        internal char pathDelimiter = '.';
        internal int rowScanDepth = 0;
        internal gEA<string> excludedColumnPatterns = new gEA<string>();
        /// <summary>
        /// dataModel uses 0 for DOCUMENT, 1 for FLATTENEDDOCUMENTS and 2 for RELATIONAL; jsonFormat
        /// uses 0 for JSON, 1 for JSONROWS and 2 for LDJSON, as set in Exec.
        /// </summary>
        internal int dataModel = 0;
        internal int jsonFormat = 0;
        internal string parentTableName = "";
        internal string keyColumnName = "";
        internal string columnPrefixDelimiter = ":";
        /// <summary>
        /// Maps a repeat-element path to the display name taken from its second-to-last path part;
        /// filled only with pushrepeatelementname on.
        /// </summary>
        internal JAC repeatElementNames = new JAC();
        public static string y = "_ResourceURI";
        /// <summary>
        /// Parallel arrays: columnNames[i] is the emitted name, and columnIndexes[i] is that
        /// column's attribute position in the scanned row.
        /// </summary>
        internal string[] columnNames = null;
        internal int[] columnIndexes = null;
        internal DPL<string, int> multiValueColumns = new DPL<string, int>();
        internal int rowCount = 0;
        /// <summary>
        /// Maps lower-case names to original spellings. It is filled by gh and also consulted when
        /// ScanRow builds the column names.
        /// </summary>
        internal DPL<string, string> columnNameMap = new DPL<string, string>();
    }
    /// <summary>
    /// Table-discovery operation. It collects the paths that VBZ reports, limited by RowScanDepth
    /// and the DataModel rules, and pushes one "repeatelement" row per path found.
    /// </summary>
    internal class VNg : VBC, RSBOperation, WA
    {
        public string Info()
        {
            string a = "";
            return a;
        }
        /// <summary>
        /// Validates DataModel as VNs does, then parses the first "uri" input with a VBZ handler
        /// that reports back to gY. When no path is found, "/json" is returned as the only table.
        /// </summary>
        public void Exec(RSBContext context)
        {
            this.rowScanDepth = LA.LQ(context.GetInput("RowScanDepth"), 100);
            string dataModelName = LA.LU(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
            if (dataModelName.Equals("DOCUMENT"))
            {
                this.dataModel = 0;
            }
            else if (dataModelName.Equals("FLATTENEDDOCUMENTS"))
            {
                this.dataModel = 1;
            }
            else if (dataModelName.Equals("RELATIONAL"))
            {
                this.dataModel = 2;
            }
            else
            {
                throw new RSBException("JSONStreamTablesParser", "Invalid DataModel specified: " + dataModelName);
            }
            this.X = new VBZ(context);
            this.X.R((WA) this);
            ((VBZ) this.X).n(LA.LU(context.GetInput("tableidentificationoptions"), ""));
            this.X.Cq(LA.LU(context.GetInput("jsonformat"), "JSON"));
            JAC errorPaths = new JAC();
            if (!LA.Gh(context.GetInput("resultcodexpath")))
            {
                errorPaths.j(context.GetInput("resultcodexpath"), "resultcodexpath");
            }
            if (!LA.Gh(context.GetInput("resultsuccesscode")))
            {
                errorPaths.j(context.GetInput("resultsuccesscode"), "resultsuccesscode");
            }
            if (!LA.Gh(context.GetInput("errormsgxpath")))
            {
                errorPaths.j(context.GetInput("errormsgxpath"), "errormsgxpath");
            }
            this.X.w("");
            this.U(context, context.GetInput("uri", 0));
            if (dve != null)
            {
                throw dve;
            }
            if (repeatElements.Lq() == 0)
            {
                repeatElements.Add("/json");
            }
            // Each output row is cleared first, so it carries only its "repeatelement" attribute.
            for (int index = 0; index < repeatElements.Lq(); index++)
            {
                var item = context.GetOutputItem();
                item.ClearAttrs("*");
                item.SetAttr("repeatelement", repeatElements.EN(index));
                context.PushItem();
            }
        }
        /// <summary>
        /// Receives each path pushed by VBZ. Rows beyond the depth limit call Q() and are not
        /// counted as tables.
        /// </summary>
        public void gY(RSBContext context)
        {
            this.rowCount++;
            if (rowScanDepth > 0 && rowCount > rowScanDepth)
            {
                Q();
                return;
            }
            // Under DOCUMENT, a path that starts with a known path and "/" is treated as nested and not
            // added. Other models add every new path.
            if (!repeatElements.Contains(context.GetOutputItem().GetAttr("repeatelement")))
            {
                if (dataModel == 0)
                {
                    if (repeatElements.Lq() == 0)
                    {
                        repeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
                    }
                    else
                    {
                        // Only new paths are compared with earlier ones, so the result depends on
                        // order. If "/json/a/b" arrives before "/json/a", both are kept.
                        var knownElements = repeatElements.t(typeof (string));
                        var isNew = true;
                        foreach (var known in knownElements)
                        {
                            // Known "/json/orders" hides "/json/orders/items" but not
                            // "/json/ordersX", because the "/" is part of the prefix.
                            if (context.GetOutputItem().GetAttr("repeatelement").StartsWith(known + "/"))
                            {
                                isNew = false;
                                break;
                            }
                        }
                        if (isNew)
                        {
                            repeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
                        }
                    }
                }
                else
                {
                    repeatElements.Add(context.GetOutputItem().GetAttr("repeatelement"));
                }
                // More than 100000 distinct paths calls Q() and then throws.
                if (repeatElements.Lq() > 100000)
                {
                    Q();
                    throw new RSBException("JsonTables","Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
                }
            }
        }
        internal int rowScanDepth = 0;
        internal int dataModel = 0;
        internal gEA<string> repeatElements = new gEA<string>();
        internal int rowCount = 0;
    }
    /// <summary>
    /// CREATE TABLE handler. It records a new table and its columns in the connection's catalog,
    /// with a ".csv" resource URI derived from the URI attribute.
    /// </summary>
    internal class VND : VMJ, RSBOperation
    {
        /// <summary>
        /// A statement with any table type is rejected before the try block, so that error is not
        /// rewrapped. Failures inside the try, including the table setup by VNE.U, become an
        /// RSBException carrying LA.hx(ex).
        /// </summary>
        public void Exec(RSBContext context)
        {
            this.o(context);
            fk connection = (fk) context.GetObject("connection");
            gZr query = (gZr) context.GetObject("query");
            ghD statement = query.v();
            string tableType = statement.j();
            if (!LA.Gh(tableType))
            {
                throw VNJ.b("The 'CREATE' statement with table type '{0}' is not supported.", tableType);
            }
            VNE table;
            try
            {
                // table.dwi decides whether a RowNumber column is added after the declared
                // columns.
                table = VNE.U(context, this.X, statement.uY(), connection.BL());
                this.CreateTable(statement.uY(), statement.x(), table.dwi);
            }
            catch (Exception ex)
            {
                throw new RSBException("", LA.hx(ex));
            }
        }
        /// <summary>
        /// The attributes list holds name/value pairs in order: other:fromCreateTable is "true",
        /// and other:uri is the resolved URI joined with the file name.
        /// </summary>
        private void CreateTable(string tableName, gXL<gXN> columns, bool addRowNumber)
        {
            DDW[] columnDefinitions = this.BuildColumns(tableName, columns, dto, addRowNumber);
            gEA<string> attributes = new gEA<string>();
            attributes.Add("other:fromCreateTable");
            attributes.Add("true");
            attributes.Add("other:uri");
            string uri = X.GetAttr("URI");
            // A URI that VVI.R does not accept as absolute is rewritten by VVI.a before the file
            // name is appended.
            bool isAbsolute = VVI.R(uri);
            if (!isAbsolute)
            {
                uri = VVI.a(uri);
            }
            string fileName = tableName;
            // For destinations, each "/" in the table name is replaced by JAE.Q() before ".csv" is
            // added, e.g. "a/b" becomes "a" + JAE.Q() + "b.csv".
            if (LA.LS(dto.Wu("IsDestination"), false))
            {
                fileName = LA.ot(fileName, "/", JAE.Q());
            }
            attributes.Add(VVI.e(uri, fileName + ".csv"));
            DJf tableInfo = new DJf(dto.WD(), dto.WJ(), tableName, "TABLE", null, null, false, attributes);
            ff catalog = dto.Bx();
            catalog.OC(tableInfo);
            // The table entry is registered first and its column definitions after it, under the
            // key built from the table's catalog, schema and name.
            catalog.Ju(DsJ.n(tableInfo.H(), tableInfo.b(), tableName).v(), columnDefinitions);
        }
        /// <summary>
        /// Builds one definition per declared column, with the type taken from gWf.Eq and the size
        /// from the column's g text, plus an optional trailing RowNumber column.
        /// </summary>
        private DDW[] BuildColumns(string tableName, gXL<gXN> columns, fk connection, bool addRowNumber)
        {
            // The array is one slot longer when a row number is added, so that column always comes
            // last, at index columns.v().
            DDW[] result = new DDW[columns.v() + (addRowNumber ? 1 : 0)];
            string catalogName = connection.WD();
            string schemaName = connection.WJ();
            for (int index = 0; index < columns.v(); index++)
            {
                gXN column = columns.e(index);
                // An empty size gives 2000; any other text goes through int.Parse, so non-numeric
                // text throws and is rewrapped by Exec.
                result[index] = new DDW(-1, catalogName, schemaName, tableName, tableName, column.s, column.s, gWf.Eq(column.J), (LA.Gh(column.g) ? 2000 : int.Parse(column.g)), 0, 0, false, false, false, true, false, false, false, null, null, null);
            }
            if (addRowNumber)
            {
                // RowNumber has size 2000 and differs from the data columns in two boolean flags.
                result[columns.v()] = new DDW(-1, catalogName, schemaName, tableName, tableName, "RowNumber", "RowNumber", 12, 2000, 0, 0, false, false, false, true, false, true, true, null, null, null);
            }
            return result;
        }
        public string Info()
        {
            string a = null;
            return a;
        }
    }
}
