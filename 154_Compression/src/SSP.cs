/*
 * Describes catalog, schema and table metadata as column lists and builds their rows from a driver
 * connection. A subclass fills Columns in InitializeColumns. Its ReadRows turns filter
 * restrictions into name values through the base helpers, asks the driver connection for matching
 * objects, and builds one row per object. Extra reference columns come from a connection property
 * keyed by the subclass's table id; they are appended after the fixed columns and filled from each
 * object or with the spec's fallback. The shared Context decides whether column metadata names are
 * upper-cased, and it is handed to every reference spec that is read.
 */
using System;

namespace Compression {
    /// <summary>
    /// Base for the metadata tables. The constructor leaves Columns null, so InitializeColumns must
    /// run before GetColumns, FillValues or ReadRows read it.
    /// </summary>
    internal abstract class SchemaTableBase {
        /// <summary>
        /// Table name given by the subclass; each column definition uses it in two name positions,
        /// and it is passed to every appended reference column.
        /// </summary>
        public readonly string SystemName;
        /// <summary>
        /// Fixed columns in ordinal order. Reference columns are never stored here; they are only
        /// appended into new arrays.
        /// </summary>
        protected internal ColumnInfo[] Columns;
        /// <summary>
        /// Handed to every reference spec read by ReadReferences and checked for upper-casing;
        /// replacing it through SetContext affects only later calls.
        /// </summary>
        protected internal TableContext Context;
        public abstract RowList<BatchResponse> ReadRows(ConnectionHandle p0, SchemaRestrictions p1, SchemaContext p2);
        protected internal SchemaTableBase(string d) {
            SystemName = d;
            // Starts as a fresh TableContext, so the column builders can read UpperCaseNames
            // before SetContext is ever called.
            Context = new TableContext();
        }
        /// <summary>
        /// Rebuilds the full list on each call: fixed columns followed by reference columns read
        /// from the connection, so a changed connection property shows up without reinitialising.
        /// </summary>
        public virtual ColumnInfo[] GetColumns(ConnectionHandle d) {
            ColumnSpec[] h = ReadReferences(d);
            ColumnInfo[] l = AppendReferenceColumns(this.Columns, h);
            return l;
        }
        public void SetContext(TableContext d) {
            Context = d;
        }
        public virtual void InitializeColumns() {
        }
        /// <summary>
        /// Null means the table has no reference-column property, which makes ReadReferences return
        /// an empty array.
        /// </summary>
        protected internal virtual ColumnKind? GetTableId() {
            ColumnKind? d = null;
            return d;
        }
        /// <summary>
        /// Reads the connection property keyed by the table id. It accepts either ready specs or
        /// strings of the form name=value; anything else, including a missing property or a null
        /// id, gives an empty array.
        /// </summary>
        protected internal ColumnSpec[] ReadReferences(ConnectionHandle d) {
            ColumnKind? h = this.GetTableId();
            object l = null;
            if (h.HasValue) {
                // The handle must be a ConnectionWrapper whose common table is a DriverConnection;
                // otherwise these casts throw.
                ConnectionWrapper p = (ConnectionWrapper)d;
                DriverConnection t = (DriverConnection)p.getCommonTable();
                l = t.getProperty(h.Value);
            }
            ColumnSpec[] v = l as ColumnSpec[];
            if (v != null) {
                // Specs taken from the property are returned as they are, so those same objects
                // receive this table's context.
                for (int x = 0; x < v.Length; x++) {
                    v[x].setContext(Context);
                }
                return v;
            }
            string[] y = l as string[];
            if (y == null) {
                return new ColumnSpec[0];
            }
            ColumnSpec[] z = new ColumnSpec[y.Length];
            for (int x = 0; x < y.Length; x++) {
                string aa = y[x];
                // Splits at the first '=', so "a=b=c" gives name "a" and value "b=c"; both parts
                // are trimmed, e.g. " Col1 = x " gives "Col1" and "x".
                int ad = aa.IndexOf('=');
                // A single entry without '=' aborts the whole read instead of being skipped.
                if (ad <= -1) {
                    throw new CodedException("ParseReference", ResourceFormatter.Format("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                }
                string ae = StringHelper2.Substring(aa, 0, ad).Trim();
                string ag = StringHelper2.Substring(aa, ad + 1).Trim();
                z[x] = new ColumnSpec(ae, ag);
                z[x].setContext(Context);
            }
            return z;
        }
        /// <summary>
        /// Returns the input array itself when there are no specs; otherwise it copies the input
        /// into a larger array. Reference columns continue the base ordinals, e.g. 2 base columns
        /// and 3 specs give ordinals 2, 3 and 4.
        /// </summary>
        protected internal ColumnInfo[] AppendReferenceColumns(ColumnInfo[] d, ColumnSpec[] h) {
            if (h == null || h.Length == 0) {
                return d;
            }
            int l = d.Length;
            ColumnInfo[] p = new ColumnInfo[l + h.Length];
            ArrayCopier2.arraycopy(d, 0, p, 0, l);
            for (int t = 0; t < h.Length; t++) {
                p[l + t] = h[t].createColumn(l + t, SystemName);
            }
            return p;
        }
        /// <summary>
        /// Writes reference values at Columns.Length + t. This matches the ordinals from
        /// AppendReferenceColumns only when the array passed there was Columns.
        /// </summary>
        protected internal void FillValues(ColumnSpec[] d, BatchPartList h, ColumnInfoSource l) {
            if (d == null || d.Length <= 0) {
                return;
            }
            int p = this.Columns.Length;
            for (int t = 0; t < d.Length; t++) {
                ColumnSpec v = d[t];
                string x = v.getName();
                int y = p + t;
                // With a source object, the value is read from it under the spec's name, and the
                // spec's default is used when that value is null; without a source, the column's
                // name itself is written.
                if (l != null) {
                    string z = v.getDefaultValue();
                    h.setValue(y, StringUtil.DefaultIfNull(l.getString(x), z));
                } else {
                    h.setValue(y, x);
                }
            }
        }
        /// <summary>
        /// Same layout as CreateVarcharColumn plus a property pair marking the column as pseudo; l
        /// fills both size arguments.
        /// </summary>
        protected internal ColumnInfo CreatePseudoColumn(int d, string h, int l) {
            RowList<string> p = new RowList<string>(2);
            p.Add("IsPseudoColumn");
            p.Add("true");
            // When UpperCaseNames is set, every name string is upper-cased, including the two
            // fixed literals.
            ColumnInfo t = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 16, 0, l, l, 0, false, false, false, true, true, false, false, null, null, p);
            return t;
        }
        /// <summary>
        /// Uses type code 16 with l in both size positions, e.g. 255 for catalog names and 512 for
        /// table names.
        /// </summary>
        protected internal ColumnInfo CreateVarcharColumn(int d, string h, int l) {
            ColumnInfo p = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 16, 0, l, l, 0, false, false, false, true, true, false, false, null, null, null);
            return p;
        }
        /// <summary>
        /// The integer, small-int and big-int builders differ only in type code and their fixed
        /// size pairs: 4/10, 2/5 and 8/19.
        /// </summary>
        protected internal ColumnInfo CreateIntegerColumn(int d, string h) {
            ColumnInfo l = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
            return l;
        }
        protected internal ColumnInfo CreateSmallIntColumn(int d, string h) {
            ColumnInfo l = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
            return l;
        }
        protected internal ColumnInfo CreateBigIntColumn(int d, string h) {
            ColumnInfo l = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
            return l;
        }
        /// <summary>
        /// A boolean column without the pseudo-column property.
        /// </summary>
        protected internal ColumnInfo CreateFlagColumn(int d, string h) {
            ColumnInfo l = CreateBooleanColumn(d, h, false);
            return l;
        }
        /// <summary>
        /// l decides whether the IsPseudoColumn property pair is attached; when it is false the
        /// property list stays null.
        /// </summary>
        protected internal ColumnInfo CreateBooleanColumn(int d, string h, bool l) {
            RowList<string> p = null;
            ColumnInfo t;
            if (l) {
                p = new RowList<string>();
                p.Add("IsPseudoColumn");
                p.Add("true");
            }
            t = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, p);
            return t;
        }
        protected internal ColumnInfo CreateDoubleColumn(int d, string h) {
            ColumnInfo l = new ColumnDefinition(d, Context.UpperCaseNames ? StringUtil.ToUpper("EvdeFen") : "EvdeFen", Context.UpperCaseNames ? StringUtil.ToUpper("AzureAD") : "AzureAD", Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(SystemName) : SystemName, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, Context.UpperCaseNames ? StringUtil.ToUpper(h) : h, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
            return l;
        }
        /// <summary>
        /// Maps each lower-cased column name to its array position, e.g. "CatalogName" at 0 becomes
        /// "catalogname" -&gt; 0. The rows use this map as their metadata so that values can be
        /// found by name.
        /// </summary>
        protected internal ColumnSchema BuildColumnIndex(ColumnInfo[] d) {
            ColumnSchema h = new ColumnSchema();
            for (int l = 0; l < d.Length; l++) {
                h.put(d[l].getName().ToLower(), l);
            }
            return h;
        }
        /// <summary>
        /// Escaped holds a Like-only restriction value. When there is none, Pattern falls back to
        /// an exact value taken from a Like or Equal comparison.
        /// </summary>
        protected internal SchemaTableBase.NameFilter ResolveNameFilter(SchemaRestrictions d, string h, SchemaContext l) {
            SchemaTableBase.NameFilter p = new SchemaTableBase.NameFilter();
            p.Escaped = ResolveNameCandidate(d, h, l, true);
            DecimalBuilder t = new DecimalBuilder();
            if (p.Escaped == null) {
                p.Pattern = ResolveExactName(d, h, l);
            } else {
                // The Like value is escaped against LikeSpecialChars with a backslash. If
                // ContainsWildcard reports a wildcard, Pattern stays null; otherwise Pattern takes
                // the text that this call collected in t.
                p.Pattern = StringUtil.ContainsWildcard(StringUtil.Escape(p.Escaped, LikeSpecialChars, '\\'), t) ? null : t.ToString();
            }
            return p;
        }
        /// <summary>
        /// Accepts a Like or Equal comparison on the column. It returns null if the filter has any
        /// non-And logical node, if no such comparison exists, or if the value is a null literal.
        /// </summary>
        protected internal string ResolveExactName(SchemaRestrictions d, string h, SchemaContext l) {
            string p = ResolveNameCandidate(d, h, l, false);
            return p;
        }
        /// <summary>
        /// p true limits the search to Like comparisons. The result is null unless every logical
        /// node in the filter is an And.
        /// </summary>
        protected internal string ResolveNameCandidate(SchemaRestrictions d, string h, SchemaContext l, bool p) {
            if (!this.AllOperatorsAre(d.getOperation(), LogicalOperator.And)) {
                return null;
            }
            string t = h;
            string v = h;
            // If h matches an alias entry by name or by alias, the alias is searched first and the
            // real name second. For example, an entry named "CatalogName" with alias "Cat" and h
            // "CatalogName" tries "Cat", then "CatalogName".
            using (ExpressionEnumerator<EntityProperty> ad = d.getColumnAliases().getEnumerator()) {
                while (ad.MoveNext()) {
                    EntityProperty x = ad.Current;
                    if (StringHelper2.EqualsIgnoreCase(h, x.getName()) || StringHelper2.EqualsIgnoreCase(h, x.getAlias())) {
                        t = x.getAlias();
                        v = x.getName();
                        break;
                    }
                }
            }
            string y = FindRestrictionValue(d, t, l, p);
            // The second lookup is skipped when alias and name are equal ignoring case, because it
            // would repeat the first.
            if (y == null && !StringHelper2.EqualsIgnoreCase(t, v)) {
                return FindRestrictionValue(d, v, l, p);
            }
            return y;
        }
        /// <summary>
        /// Collects every operand that UriFormatter.GetValues finds for the column, replacing
        /// parameters with their values; null literals stay as null entries. Returns null when
        /// nothing is found.
        /// </summary>
        protected internal string[] ResolveParameterValues(SchemaRestrictions d, string h, SchemaContext l) {
            ExpressionNode2[] p = UriFormatter.GetValues(d.getOperation(), h);
            if (p == null || p.Length == 0) {
                return null;
            }
            string[] t = new string[p.Length];
            for (int v = 0; v < p.Length; v++) {
                if (FilterParser.IsParameter(p[v])) {
                    QueryParameter x = UriFormatter.GetParameter(l, ((ConstantExpression)p[v]).getParameterName());
                    // An unknown parameter name is reported as a status 400 error.
                    if (x == null) {
                        throw ServiceErrors.Create(400, ResourceFormatter.Format("Parameter {0} was not found in the parameter collection.", new object[] { ((ConstantExpression)p[v]).getParameterName() }));
                    }
                    t[v] = x.getValue();
                } else {
                    ValueSource y = p[v].getValue();
                    t[v] = y.getType() == ValueKind.Null ? null : y.toString((string)null);
                }
            }
            return t;
        }
        /// <summary>
        /// Gives values only for two filter shapes. If the column is compared beneath And nodes,
        /// the operands of the first In, Equal or Like comparison are used. Otherwise, if every
        /// logical node is an Or and every leaf compares this column, all their operands are used.
        /// </summary>
        protected internal string[] ResolveRestrictionValues(SchemaRestrictions d, string h, SchemaContext l) {
            RowList<ExpressionNode2> p = null;
            if (this.ContainsColumnUnderAnd(d.getOperation(), h)) {
                p = CollectAndValues(d.getOperation(), h);
            } else if (this.AllOperatorsAre(d.getOperation(), LogicalOperator.Or)) {
                p = CollectOrValues(d.getOperation(), h);
            }
            // Null here means no restriction for this column; CombineRestrictions treats it as a
            // single null entry.
            if (p == null || p.size() == 0) {
                return null;
            }
            string[] t = new string[p.size()];
            for (int v = 0; v < p.size(); v++) {
                if (FilterParser.IsParameter(p.get(v))) {
                    QueryParameter x = UriFormatter.GetParameter(l, ((ConstantExpression)p.get(v)).getParameterName());
                    if (x == null) {
                        throw ServiceErrors.Create(400, ResourceFormatter.Format("Parameter {0} was not found in the parameter collection.", new object[] { ((ConstantExpression)p.get(v)).getParameterName() }));
                    }
                    t[v] = x.getValue();
                } else {
                    ValueSource y = p.get(v).getValue();
                    t[v] = y.getType() == ValueKind.Null ? null : y.toString((string)null);
                }
            }
            return t;
        }
        /// <summary>
        /// Builds every catalog/schema/table triple, treating a null or empty list as one null
        /// value. For example, d {a, b}, h null and l {x} give [a, null, x] and [b, null, x].
        /// </summary>
        protected internal RowList<string[]> CombineRestrictions(string[] d, string[] h, string[] l) {
            if (d == null || d.Length == 0) {
                d = new string[1];
            }
            if (h == null || h.Length == 0) {
                h = new string[1];
            }
            if (l == null || l.Length == 0) {
                l = new string[1];
            }
            // The list holds d.Length * h.Length * l.Length triples, so it always has at least
            // one.
            RowList<string[]> p = new RowList<string[]>();
            for (int t = 0; t < d.Length; t++) {
                for (int v = 0; v < h.Length; v++) {
                    for (int x = 0; x < l.Length; x++) {
                        string[] aa = new string[3];
                        aa[0] = d[t];
                        aa[1] = h[v];
                        aa[2] = l[x];
                        p.Add(aa);
                    }
                }
            }
            return p;
        }
        /// <summary>
        /// Returns true when the caller should rethrow: for an interrupted driver call, or when the
        /// connection's ReportMetadataExceptions setting is true. Otherwise the message is logged
        /// at level 1 under the metadata category, and false lets the caller continue without that
        /// result.
        /// </summary>
        protected internal bool HandleException(ConnectionHandle d, Exception h) {
            if (h is DriverInterruptedException) {
                return true;
            }
            DriverConnection l = (DriverConnection)((ConnectionWrapper)d).getCommonTable();
            if (l.getBoolean("ReportMetadataExceptions", false)) {
                return true;
            }
            l.log(1, LogCategory.Metadata, ExceptionHelper.getMessage(h), new object[0]);
            return false;
        }
        /// <summary>
        /// Translates column type codes into a second code set. -99 and any unlisted code give 12;
        /// for example 16 -&gt; 12, 3 -&gt; -7 and 21 -&gt; 2.
        /// </summary>
        protected internal int MapSqlType(int d) {
            int h;
            int l = d;
            if (d != -99) {
                switch (l) {
                    case 16:
                        h = 12;
                        break;
                    case 3:
                        h = -7;
                        break;
                    case 14:
                        h = -6;
                        break;
                    case 10:
                        h = 5;
                        break;
                    case 11:
                        h = 4;
                        break;
                    case 12:
                        h = -5;
                        break;
                    case 15:
                        h = 7;
                        break;
                    case 8:
                        h = 8;
                        break;
                    case 21:
                        h = 2;
                        break;
                    case 7:
                        h = 3;
                        break;
                    case 1:
                        h = -3;
                        break;
                    case 17:
                        h = 92;
                        break;
                    case 5:
                        h = 91;
                        break;
                    case 6:
                        h = 93;
                        break;
                    case 9:
                        h = -11;
                        break;
                    case 13:
                        h = 12;
                        break;
                    default:
                        h = 12;
                        break;
                }
            } else {
                h = 12;
            }
            return h;
        }
        /// <summary>
        /// Codes 0 to 2 keep their value, 4 -&gt; 3, 5 -&gt; 4, both 3 and 6 -&gt; 5, and any other
        /// code falls back to 0.
        /// </summary>
        protected internal int MapTableKind(int d) {
            int h;
            int l = d;
            switch (l) {
                case 0:
                    h = 0;
                    break;
                case 1:
                    h = 1;
                    break;
                case 2:
                    h = 2;
                    break;
                case 4:
                    h = 3;
                    break;
                case 5:
                    h = 4;
                    break;
                case 3:
                case 6:
                    h = 5;
                    break;
                default:
                    h = 0;
                    break;
            }
            return h;
        }
        /// <summary>
        /// p true accepts only Like comparisons; p false accepts Like or Equal. A parameter operand
        /// is replaced by its value from l, and a null literal gives null.
        /// </summary>
        private string FindRestrictionValue(SchemaRestrictions d, string h, SchemaContext l, bool p) {
            Direction ae = d.getOperation();
            BinaryOperator[] ag;
            if (!p) {
                ag = new BinaryOperator[] { BinaryOperator.Like, BinaryOperator.Equal };
            } else {
                ag = new BinaryOperator[] { BinaryOperator.Like };
            }
            ExpressionNode2 t = UriFormatter.FindOperand(ae, h, ag);
            if (t == null) {
                return null;
            }
            if (FilterParser.IsParameter(t)) {
                QueryParameter v = UriFormatter.GetParameter(l, ((ConstantExpression)t).getParameterName());
                if (v == null) {
                    throw ServiceErrors.Create(400, ResourceFormatter.Format("Parameter {0} was not found in the parameter collection.", new object[] { ((ConstantExpression)t).getParameterName() }));
                }
                return v.getValue();
            }
            ValueSource x = t.getValue();
            if (x.getType() == ValueKind.Null) {
                return null;
            }
            return x.toString((string)null);
        }
        /// <summary>
        /// Walks the tree with a FIFO queue, queuing the right and then the left child of each
        /// logical node. It stops at the first comparison with this column on the left and In,
        /// Equal or Like as its operator; other nodes are passed over, and the result is null if
        /// none matches.
        /// </summary>
        private RowList<ExpressionNode2> CollectAndValues(Direction d, string h) {
            EntryList<ExpressionNode2> l = new EntryList<ExpressionNode2>();
            l.Add(d);
            RowList<ExpressionNode2> p = new RowList<ExpressionNode2>();
            while (l.size() > 0) {
                ExpressionNode2 t = l.removeAt(0);
                if (t is ComparisonExpression) {
                    ComparisonExpression v = (ComparisonExpression)t;
                    if (v.getLeft() is EntityTypeMarker && StringUtil.EqualsIgnoreCase(h, ((EntityTypeMarker)v.getLeft()).getName())) {
                        if (v.getOperator() == BinaryOperator.In) {
                            // The right side of an In must be a TypedLiteral, and all of its
                            // listed values are returned.
                            ExpressionNode2[] x = ((TypedLiteral)v.getRight()).getValues();
                            for (int y = 0; y < x.Length; y++) {
                                p.Add(x[y]);
                            }
                            return p;
                        }
                        if (v.getOperator() == BinaryOperator.Equal || v.getOperator() == BinaryOperator.Like) {
                            p.Add(v.getRight());
                            return p;
                        }
                    }
                } else if (t is LogicalExpression) {
                    LogicalExpression z = (LogicalExpression)t;
                    l.Add(z.getRightExpr());
                    l.Add(z.getLeftExpr());
                }
            }
            return null;
        }
        /// <summary>
        /// Every leaf must compare this column, on the left, using In, Equal or Like, or the whole
        /// result is null. For example, A=1 Or A=2 gives [1, 2], while A=1 Or B=2 gives null.
        /// Logical operators are not checked here, so the caller tests for all-Or first.
        /// </summary>
        private RowList<ExpressionNode2> CollectOrValues(Direction d, string h) {
            EntryList<ExpressionNode2> l = new EntryList<ExpressionNode2>();
            l.Add(d);
            RowList<ExpressionNode2> p = new RowList<ExpressionNode2>();
            while (l.size() > 0) {
                ExpressionNode2 t = l.removeAt(0);
                if (t is ComparisonExpression) {
                    ComparisonExpression v = (ComparisonExpression)t;
                    if (!(v.getLeft() is EntityTypeMarker) || !StringUtil.EqualsIgnoreCase(h, ((EntityTypeMarker)v.getLeft()).getName())) {
                        return null;
                    }
                    if (v.getOperator() == BinaryOperator.In) {
                        ExpressionNode2[] x = ((TypedLiteral)v.getRight()).getValues();
                        for (int y = 0; y < x.Length; y++) {
                            p.Add(x[y]);
                        }
                    } else if (v.getOperator() == BinaryOperator.Equal || v.getOperator() == BinaryOperator.Like) {
                        p.Add(v.getRight());
                    } else {
                        return null;
                    }
                } else if (t is LogicalExpression) {
                    LogicalExpression z = (LogicalExpression)t;
                    l.Add(z.getRightExpr());
                    l.Add(z.getLeftExpr());
                } else {
                    return null;
                }
            }
            return p;
        }
        /// <summary>
        /// Only logical nodes are checked, so a filter made of a single comparison counts as true.
        /// </summary>
        private bool AllOperatorsAre(Direction d, LogicalOperator h) {
            EntryList<ExpressionNode2> l = new EntryList<ExpressionNode2>();
            l.Add(d);
            while (l.size() > 0) {
                ExpressionNode2 p = l.removeAt(0);
                if (p is LogicalExpression) {
                    LogicalExpression t = (LogicalExpression)p;
                    if (t.getFunctionType() != h) {
                        return false;
                    }
                    l.Add(t.getRightExpr());
                    l.Add(t.getLeftExpr());
                }
            }
            return true;
        }
        /// <summary>
        /// Recursion returns false at any non-And logical node. A comparison matches when the
        /// column appears on either side, ignoring case.
        /// </summary>
        private bool ContainsColumnUnderAnd(ExpressionNode2 d, string h) {
            bool l = false;
            if (d is LogicalExpression) {
                LogicalExpression p = (LogicalExpression)d;
                if (p.getFunctionType() != LogicalOperator.And) {
                    return l;
                }
                l = this.ContainsColumnUnderAnd(p.getRightExpr(), h);
                if (!l) {
                    l = this.ContainsColumnUnderAnd(p.getLeftExpr(), h);
                }
            } else if (d is ComparisonExpression) {
                ComparisonExpression t = (ComparisonExpression)d;
                if (t.getLeft() is EntityTypeMarker && StringUtil.EqualsIgnoreCase(h, ((EntityTypeMarker)t.getLeft()).getName())) {
                    l = true;
                } else if (t.getRight() is EntityTypeMarker && StringUtil.EqualsIgnoreCase(h, ((EntityTypeMarker)t.getRight()).getName())) {
                    l = true;
                } else {
                    l = false;
                }
            }
            return l;
        }
        /// <summary>
        /// Characters that are escaped with a backslash before a Like value is tested for
        /// wildcards.
        /// </summary>
        private static char[] LikeSpecialChars = new char[] { '%', '_', '^', '[', ']', '\\' };
        /// <summary>
        /// Result of ResolveNameFilter: Escaped is the raw Like value, and Pattern is either the
        /// value derived from it or an exact value.
        /// </summary>
        public sealed class NameFilter {
            public string Escaped;
            public string Pattern;
            public NameFilter() {
            }
        }
    }
    /// <summary>
    /// Lists catalogs as one fixed name column plus any reference columns.
    /// </summary>
    internal sealed class CatalogsSchema : SchemaTableBase {
        public CatalogsSchema() : base("sys_catalogs") {
        }
        public override void InitializeColumns() {
            this.Columns = new ColumnInfo[1];
            this.Columns[CatalogNameIndex] = this.CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            base.InitializeColumns();
        }
        /// <summary>
        /// Selects the connection property that holds this table's reference columns.
        /// </summary>
        protected internal override ColumnKind? GetTableId() {
            ColumnKind? d = ColumnKind.CatalogsColumns;
            return d;
        }
        /// <summary>
        /// Ignores the restrictions and lists every catalog the driver returns.
        /// </summary>
        public override RowList<BatchResponse> ReadRows(ConnectionHandle d, SchemaRestrictions h, SchemaContext l) {
            CatalogInfo[] p = null;
            try {
                p = ((DriverConnection)((ConnectionWrapper)d).getCommonTable()).getCatalogs();
            } catch (Exception t) {
                // A swallowed exception leaves p null, so the method returns an empty row list.
                if (this.HandleException(d, t)) {
                    throw;
                }
            }
            RowList<BatchResponse> v = new RowList<BatchResponse>();
            if (p != null) {
                // Reference specs are read once per call and shared by all rows.
                ColumnSpec[] x = ReadReferences(d);
                ColumnInfo[] y = AppendReferenceColumns(this.Columns, x);
                ColumnSchema z = this.BuildColumnIndex(y);
                foreach (CatalogInfo ac in p) {
                    BatchPartList ad = new BatchPartList(y.Length);
                    ad.setDataSize(y.Length);
                    ad.setValue(CatalogNameIndex, ac.getName());
                    // Each catalog object must also be a ColumnInfoSource, because reference
                    // values are read from it by name.
                    FillValues(x, ad, (ColumnInfoSource)ac);
                    BatchResponse aa = new RowResult(new RowData("", new RowMetadata(false, z, ad, (BatchPartList)null)), true);
                    v.Add(aa);
                }
            }
            return v;
        }
        /// <summary>
        /// Ordinal of the catalog name column; it must match the position used in
        /// InitializeColumns.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
    }
    internal sealed class SchemasSchema : SchemaTableBase {
        public SchemasSchema() : base("sys_schemas") {
        }
        public override void InitializeColumns() {
            this.Columns = new ColumnInfo[2];
            this.Columns[CatalogNameIndex] = this.CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            this.Columns[SchemaNameIndex] = this.CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
            base.InitializeColumns();
        }
        protected internal override ColumnKind? GetTableId() {
            ColumnKind? d = ColumnKind.SchemasColumns;
            return d;
        }
        /// <summary>
        /// The only restriction used is an exact catalog name; no schema-name filter is passed to
        /// the driver.
        /// </summary>
        public override RowList<BatchResponse> ReadRows(ConnectionHandle d, SchemaRestrictions h, SchemaContext l) {
            SchemaTableInfo[] p = null;
            try {
                string t = this.ResolveExactName(h, "CatalogName", l);
                p = ((DriverConnection)((ConnectionWrapper)d).getCommonTable()).getSchemas(t);
            } catch (Exception v) {
                if (this.HandleException(d, v)) {
                    throw;
                }
            }
            RowList<BatchResponse> x = new RowList<BatchResponse>();
            if (p != null) {
                ColumnSpec[] y = ReadReferences(d);
                ColumnInfo[] z = AppendReferenceColumns(this.Columns, y);
                ColumnSchema aa = this.BuildColumnIndex(z);
                // Each schema becomes one row: catalog, name, then reference values.
                foreach (SchemaTableInfo ae in p) {
                    BatchPartList af = new BatchPartList(z.Length);
                    af.setDataSize(z.Length);
                    af.setValue(CatalogNameIndex, ae.getCatalog());
                    af.setValue(SchemaNameIndex, ae.getName());
                    FillValues(y, af, (ColumnInfoSource)ae);
                    BatchResponse ad = new RowResult(new RowData("", new RowMetadata(false, aa, af, (BatchPartList)null)), true);
                    x.Add(ad);
                }
            }
            return x;
        }
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
    }
    /// <summary>
    /// Lists tables with six fixed columns, including a derived updatability flag.
    /// </summary>
    internal sealed class TablesSchema : SchemaTableBase {
        public TablesSchema() : base("sys_tables") {
        }
        public override void InitializeColumns() {
            this.Columns = new ColumnInfo[6];
            this.Columns[CatalogNameIndex] = this.CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            this.Columns[SchemaNameIndex] = this.CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
            this.Columns[TableNameIndex] = this.CreateVarcharColumn(TableNameIndex, "TableName", 512);
            this.Columns[TableTypeIndex] = this.CreateVarcharColumn(TableTypeIndex, "TableType", 512);
            this.Columns[DescriptionIndex] = this.CreateVarcharColumn(DescriptionIndex, "Description", 512);
            this.Columns[IsUpdateableIndex] = CreateFlagColumn(IsUpdateableIndex, "IsUpdateable");
            base.InitializeColumns();
        }
        protected internal override ColumnKind? GetTableId() {
            ColumnKind? d = ColumnKind.TablesColumns;
            return d;
        }
        public override RowList<BatchResponse> ReadRows(ConnectionHandle d, SchemaRestrictions h, SchemaContext l) {
            DriverConnection p = (DriverConnection)((ConnectionWrapper)d).getCommonTable();
            // When the "Tables" option is set, each name restriction is a single exact value,
            // possibly null. Without it, In and Or lists can give several values per name, and the
            // driver is queried once per combination.
            bool v = UriFormatter.HasOption(p, "Tables");
            string[] x, y, z, aa;
            if (!v) {
                x = ResolveRestrictionValues(h, "CatalogName", l);
            } else {
                x = new string[] { this.ResolveExactName(h, "CatalogName", l) };
            }
            if (!v) {
                y = ResolveRestrictionValues(h, "SchemaName", l);
            } else {
                y = new string[] { this.ResolveExactName(h, "SchemaName", l) };
            }
            if (!v) {
                z = ResolveRestrictionValues(h, "TableName", l);
            } else {
                z = new string[] { this.ResolveExactName(h, "TableName", l) };
            }
            // Table types always come from all operands on TableType, whatever the option says.
            aa = ResolveParameterValues(h, "TableType", l);
            SchemaQuery ac = new SchemaQuery();
            // Views follow the connection's ShowViews setting, which defaults to true; custom
            // objects follow a provider-wide setting; procedures are always excluded.
            ac.IncludeViews = p.getBoolean(ColumnKind.ShowViews, true);
            ac.IncludeProcedures = false;
            ac.IncludeTables = true;
            ac.IncludeDescriptions = true;
            ac.IncludeCustomObjects = ProcedureRegistry.ProviderSettings.getBoolean(ColumnKind.ShowCustomObjects, true);
            TableFilter ad = new TableFilter();
            // For example, catalogs {c}, no schema restriction and tables {t1, t2} lead to two
            // getTables calls.
            RowList<string[]> ae = this.CombineRestrictions(x, y, z);
            for (int af = 0; af < ae.size(); af++) {
                string[] ag = ae.get(af);
                // Each combination has its own try, so when one failure is swallowed the remaining
                // combinations still add their tables.
                try {
                    ad.addAll(p.getTables(ag[0], ag[1], ag[2], aa, ac));
                } catch (Exception ai) {
                    if (this.HandleException(d, ai)) {
                        throw;
                    }
                }
            }
            // Returning here skips reading reference columns when no table matched.
            if (ad.size() == 0) {
                return new RowList<BatchResponse>();
            }
            RowList<BatchResponse> ah = new RowList<BatchResponse>();
            ColumnSpec[] aj = ReadReferences(d);
            ColumnInfo[] ak = AppendReferenceColumns(this.Columns, aj);
            ColumnSchema ap = this.BuildColumnIndex(ak);
            for (int af = 0; af < ad.size(); af++) {
                ODataRequest @as = ad.get(af);
                BatchPartList at = new BatchPartList(ak.Length);
                at.setDataSize(ak.Length);
                at.setValue(CatalogNameIndex, @as.getCatalog());
                at.setValue(SchemaNameIndex, @as.getSchema());
                at.setValue(TableNameIndex, @as.getName());
                at.setValue(TableTypeIndex, @as.getTableType());
                at.setValue(DescriptionIndex, @as.getDescription());
                at.setValue(IsUpdateableIndex, GetIsUpdateable(@as, @as.getTableType()));
                FillValues(aj, at, (ColumnInfoSource)@as);
                BatchResponse aq = new RowResult(new RowData("", new RowMetadata(false, ap, at, (BatchPartList)null)), true);
                ah.Add(aq);
            }
            return ah;
        }
        /// <summary>
        /// The default is true unless the table type is VIEW, ignoring case. A value stored on the
        /// table object under IsUpdateable is parsed with that default as its fallback; for
        /// example, type "view" with no stored value gives "false".
        /// </summary>
        private static string GetIsUpdateable(ODataRequest d, string h) {
            // An empty h means the type is read again from the table object itself.
            if (StringUtil.IsNullOrEmpty(h)) {
                h = d.getTableType();
            }
            bool l = !StringUtil.EqualsIgnoreCase("VIEW", h);
            string p = StringUtil.ParseBoolean(d.getString("IsUpdateable"), l) ? "true" : "false";
            return p;
        }
        /// <summary>
        /// Ordinals of the fixed columns. InitializeColumns and ReadRows both index by them, so
        /// they must stay 0 to 5, within the six-element Columns array.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int TableTypeIndex = 3;
        public static readonly int DescriptionIndex = 4;
        public static readonly int IsUpdateableIndex = 5;
    }
}
