/*
 * Turns the "properties" part of one INFER flavor into column names, column types, path shapes and
 * child tables. The reader that owns it feeds events through Er (start), Ea (end) and EF (value).
 * An integer state, saved and restored through stateStack, tracks whether a property name, a
 * property body, an "items" or "subtype" block, a maxItems value or a "samples" block is open.
 * path holds property names as strings and array positions as ints, and both the column names and
 * the shapes are derived from it. Sample values for top-level properties go to an
 * InferSamplesParser, which adds column types. Finish must run after IsDone turns true and before
 * the three getters are read.
 */
using galdavo;
using System;

namespace galdavo {
    sealed class InferPropertiesParser : galdavo.IW {
        /// <summary>
        /// States: 1 expects property names, 2 is inside a property body, 3 is inside "items", 4 is
        /// inside "subtype", 5 awaits a maxItems value and 6 is inside "samples".
        /// </summary>
        private int state = 1;
        private Fg stateStack = new Fg();
        /// <summary>
        /// Strings are property names and ints are array positions; only 0 is ever added here, at
        /// each "items".
        /// </summary>
        private bOy<object> path = new bOy<object>();
        /// <summary>
        /// Count of "items" blocks currently open; IsColumnLevel reads it when arrays are
        /// flattened.
        /// </summary>
        private int arrayDepth = 0;
        /// <summary>
        /// Count of property bodies currently open; 1 means a top-level property.
        /// </summary>
        private int propertyDepth = 0;
        private bool done = false;
        private IOF<string, string> columnTypes = new IOF<string, string>();
        private IOF<string, string> columnPaths = new IOF<string, string>();
        /// <summary>
        /// Shapes recorded while walking the schema. Finish copies them into columnPaths only for
        /// names that samples did not already fill.
        /// </summary>
        private IOF<string, string> collectedPaths = new IOF<string, string>();
        private IOF<string, dEK> childTables = new IOF<string, dEK>();
        private bOy<string> columnNames = new bOy<string>();
        /// <summary>
        /// Non-null only while the "samples" block of a top-level property is being read.
        /// </summary>
        private InferSamplesParser samplesParser = null;
        /// <summary>
        /// Bracket counter used to step over a "samples" block that belongs to a nested property.
        /// </summary>
        private int skipDepth = 0;
        private string childSeparator = null;
        private string periodsSeparator = null;
        private bool flattenObjects = false;
        /// <summary>
        /// 0 disables the maxItems expansion; a positive value caps the number of elements; any
        /// other value leaves the count uncapped.
        /// </summary>
        private int flattenArrays = 0;
        private bool ignoreChildAggregates = false;
        private bool numericStrings = false;
        public InferPropertiesParser(string periodsSeparator, string childSeparator, bool flattenObjects, int flattenArrays, bool ignoreChildAggregates, bool numericStrings) {
            this.flattenObjects = flattenObjects;
            this.flattenArrays = flattenArrays;
            this.periodsSeparator = periodsSeparator;
            this.childSeparator = childSeparator;
            this.ignoreChildAggregates = ignoreChildAggregates;
            this.numericStrings = numericStrings;
        }
        public bool IsDone() {
            bool rv = this.done;
            return rv;
        }
        public IOF<string, string> GetColumnPaths() {
            IOF<string, string> rv = this.columnPaths;
            return rv;
        }
        public IOF<string, dEK> GetChildTables() {
            IOF<string, dEK> rv = this.childTables;
            return rv;
        }
        public IOF<string, string> GetColumnTypes() {
            IOF<string, string> rv = this.columnTypes;
            return rv;
        }
        /// <summary>
        /// Gives the type "string" to every column that samples did not type, then fills
        /// columnPaths from collectedPaths. A shape taken from samples therefore wins over the
        /// shape seen in the schema.
        /// </summary>
        public void Finish() {
            using (dIq<string> names = this.columnNames.w()) {
                while (names.MoveNext()) {
                    string name = names.Current;
                    if (!this.columnTypes.ContainsKey(name)) {
                        this.columnTypes.d(name, "string");
                    }
                }
            }
            dIa keys = this.collectedPaths.k();
            while (keys.bO()) {
                string key = (string)keys.bt();
                if (!this.columnPaths.ContainsKey(key)) {
                    this.columnPaths.d(key, this.collectedPaths.N(key));
                }
            }

            // Example: with periodsSeparator "." and childSeparator "_", the column "a.b" becomes
            // "a_b". If "a_b" is a child table, the name is passed to P on both columnTypes and
            // columnPaths, so the array column does not also appear as a plain column.
            if (this.ignoreChildAggregates && this.childTables.e() > 0) {
                using (dIq<string> names = this.columnNames.w()) {
                    while (names.MoveNext()) {
                        string name = names.Current;
                        string tableName = name.Replace(this.periodsSeparator, this.childSeparator);
                        if (this.childTables.ContainsKey(tableName)) {
                            this.columnTypes.P(name);
                            this.columnPaths.P(name);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Without object flattening, only top-level properties become columns. With object
        /// flattening and array flattening, only names outside every "items" block become columns.
        /// With object flattening and no array flattening, every level does.
        /// </summary>
        public bool IsColumnLevel() {
            bool rv;
            if (!this.flattenObjects) {
                rv = this.propertyDepth == 1;
            } else if (this.flattenArrays != 0) {
                rv = this.arrayDepth == 0;
            } else {
                rv = true;
            }
            return rv;
        }
        /// <summary>
        /// True when the last path entry is an int, or when it is a string and the entry before it
        /// is an int. The second case means a property inside an array element; paths of fewer than
        /// two entries never qualify.
        /// </summary>
        public bool IsArrayElement() {
            bool rv;
            if (this.path.ty() < 2) {
                rv = false;
            } else {
                object last = this.path.lG(this.path.ty() - 1);
                if (last is int) {
                    rv = true;
                } else {
                    object previous = this.path.lG(this.path.ty() - 2);
                    rv = last is string && previous is int;
                }
            }
            return rv;
        }
        /// <summary>
        /// Registers the child table for the current path. The table is stored under the name built
        /// from the path, and its F flag is set when the path ends in an array position rather than
        /// a property name.
        /// </summary>
        public void AddChildTable() {
            ddI name = new ddI();
            ddI shape = new ddI();
            this.BuildChildTableName(name, shape);
            bool isProperty = this.path.lG(this.path.ty() - 1) is string;
            // An entry that already exists is kept unless its F is set and the new path ends in a
            // property name. So a table first seen at "items" is replaced by the one seen at its
            // first property, and later entries with the same name change nothing.
            if (this.childTables.ContainsKey((name.ToString()))) {
                dEK existing = childTables.N(name.ToString());
                if (!existing.F) {
                    return;
                } else if (existing.F && !isProperty) {
                    return;
                }
            }
            dEK table = new dEK(name.ToString(), shape.ToString(), !isProperty);
            childTables.d(name.ToString(), table);
        }
        /// <summary>
        /// Drops a trailing property name, then a trailing position, and builds the name and shape
        /// from what is left. Example: path ["orders",0,"lines",0,"sku"] keeps
        /// ["orders",0,"lines"], giving the name "orders" + childSeparator + "lines" and the shape
        /// "[{".
        /// </summary>
        public void BuildChildTableName(ddI name,ddI shape) {
            int last = this.path.ty() - 1;
            if (this.path.lG(last) is string) {
                last--;
            }
            if (this.path.lG(last) is int) {
                last--;
            }
            for (int index = 0; index <= last; index++) {
                if (this.path.lG(index) is int) {
                    shape.sF("[");
                } else {
                    if (index > 0) {
                        name.sF(this.childSeparator);
                        shape.sF("{");
                    }
                    name.sF(this.path.lG(index));
                }
            }
        }
        /// <summary>
        /// Skips the first entry, then writes "[" for each int and "{" for each name. Example:
        /// ["a",0,"b"] gives "[{" and ["a"] gives "".
        /// </summary>
        public string GetPathShape() {
            ddI rv = new ddI();
            bool first = true;
            using (dIq<object> items = this.path.w()) {
                while (items.MoveNext()) {
                    object item = items.Current;
                    if (first) {
                        first = false;
                        continue;
                    }

                    if (item is int) {
                        rv.sF("[");
                        continue;
                    }
                    rv.sF("{");
                }
            }
            return rv.ToString();
        }
        public void Er(string s) {
            // Empty names are ignored, so they never enter path or change state.
            if (s.Equals("")) {
                return;
            }
            switch (this.state) {
                case 1:
                    // Opening brace of a "properties" object; the property names inside it arrive
                    // next.
                    if (s.Equals("{")) {
                        break;
                    }
                    this.stateStack.I(this.state);
                    this.state = 2;
                    this.path.Add(s);
                    this.propertyDepth++;
                    // Registers a table when this name sits inside an array element, for example
                    // "b" in ["a",0,"b"].
                    if (this.IsArrayElement()) {
                        this.AddChildTable();
                    }
                    break;
                case 2:
                    if (s.Equals("items")) {
                        this.stateStack.I(this.state);
                        this.state = 3;
                        // The column is recorded before 0 is added to path, so an array property
                        // becomes a column under its own name.
                        if (IsColumnLevel()) {
                            string columnName = dEF.M(this.path, this.periodsSeparator);
                            this.columnNames.Add(columnName);
                            this.collectedPaths.d(columnName, this.GetPathShape());
                        }
                        this.arrayDepth += 1;
                        // Marks the array element. The item's nested properties then extend the
                        // path as [...,0,name], and the ending "items" event removes the 0 again.
                        path.Add(0);
                        if (this.IsArrayElement()) {
                            this.AddChildTable();
                        }
                    } else if (s.Equals("properties")) {
                        this.stateStack.I(this.state);
                        this.state = 1;
                    } else if (s.Equals("maxItems")) {
                        this.stateStack.I(this.state);
                        this.state = 5;
                    } else if (s.Equals("samples")) {
                        this.stateStack.I(this.state);
                        this.state = 6;
                        // Only a top-level property (a one-entry path) gets a samples parser,
                        // rooted at that property's column name. Nested samples are skipped by
                        // counting brackets.
                        if (path.ty() == 1) {
                            samplesParser = new InferSamplesParser(dEF.M(path, periodsSeparator), periodsSeparator, flattenObjects, flattenArrays, numericStrings);
                        } else {
                            skipDepth = 0;
                        }
                    }
                    break;
                case 3:
                    if (s.Equals("subtype")) {
                        this.stateStack.I(this.state);
                        this.state = 4;
                    } else if (s.Equals("properties")) {
                        this.stateStack.I(this.state);
                        this.state = 1;
                    }
                    break;
                case 4:
                    // Each "{" inside "subtype" opens a body in state 2. Its "}" returns to state
                    // 4 and leaves path as it is.
                    if (s.Equals("{")) {
                        this.stateStack.I(this.state);
                        this.state = 2;
                    }
                    break;
                case 6:
                    if (samplesParser != null) {
                        this.samplesParser.Er(s);
                    } else {
                        if (s.Equals("{") || s.Equals("[")) {
                            skipDepth += 1;
                        }
                    }
                    break;
            }
        }
        public void Ea(string s) {
            switch (this.state) {
                case 1:
                    if (s.Equals("}")) {
                        // A "}" reached in state 1 while stateStack.f() holds closes the outermost
                        // "properties" object, which ends this parser.
                        if (this.stateStack.f()) {
                            this.done = true;
                            break;
                        } else {
                            state = this.stateStack.X();
                        }
                    }
                    break;
                case 2:
                    if (s.Equals("}")) {
                        if (IsColumnLevel()) {
                            string columnName = dEF.M(path, this.periodsSeparator);
                            // Skips the name when the last added column already is it or begins with
                            // it followed by the separator, which happens after a nested child was
                            // added; a sibling like "ab" before "a" does not suppress "a".
                            string lastAdded = columnNames.ty() > 0 ? columnNames.lG(columnNames.ty() - 1) : null;
                            // A column is added only when the last name added is neither the same
                            // name nor a longer name that begins with it and the separator.
                            bool alreadyAdded = lastAdded != null && (lastAdded.Equals(columnName) || lastAdded.StartsWith(columnName + this.periodsSeparator));
                            if (!alreadyAdded) {
                                this.columnNames.Add(columnName);
                                this.collectedPaths.d(columnName, GetPathShape());
                            }
                        }
                        this.state = this.stateStack.X();
                        // Path and property depth are undone only when the body closed came from a
                        // property name. When it returns to state 3 or 4, it was a subtype body,
                        // and path must keep its array position.
                        if (this.state != 3 && this.state != 4) {
                            this.propertyDepth -= 1;
                            dEF.V<object>(path);
                        }
                    }
                    break;
                case 4:
                    if (s.Equals("subtype")) {
                        this.state = this.stateStack.X();
                    }
                    break;
                case 3:
                    // Closes the array opened at "items": arrayDepth drops and dEF.V is applied to
                    // path to take off the 0 added there.
                    if (s.Equals("items")) {
                        this.state = this.stateStack.X();
                        this.arrayDepth -= 1;
                        dEF.V<object>(path);
                    }
                    break;
                case 6:
                    if (samplesParser != null) {
                        samplesParser.Ea(s);
                        // When the samples parser ends, its types and shapes are copied into
                        // columnTypes and columnPaths, and parsing returns to the property body.
                        if (samplesParser.IsDone()) {
                            IOF<string, string> samplePaths = this.samplesParser.GetColumnPaths();
                            IOF<string, string> sampleTypes = this.samplesParser.GetColumnTypes();
                            dIa keys = sampleTypes.k();
                            while(keys.bO()) {
                                string key = (string)keys.bt();
                                this.columnTypes.d(key, sampleTypes.N(key));
                            }
                            keys = samplePaths.k();
                            while(keys.bO()) {
                                string key = (string)keys.bt();
                                this.columnPaths.d(key, samplePaths.N(key));
                            }
                            this.samplesParser = null;
                            this.state = this.stateStack.X();
                        }
                    } else {
                        // Example: the samples value "[" sets skipDepth to 1, a nested "{" raises
                        // it to 2, and the matching "}" and "]" bring it back to 0, which ends the
                        // skip.
                        if (s.Equals("}") || s.Equals("]")) {
                            skipDepth -= 1;
                            if (skipDepth == 0) {
                                this.state = this.stateStack.X();
                            }
                        }
                    }
                    break;
            }
        }
        public void EF(string s) {
            switch (this.state) {
                case 5:
                    // The state is restored first, so every exit below, including a bad count,
                    // leaves the parser back in the property body.
                    this.state = this.stateStack.X();
                    if(flattenArrays==0) {
                        break;
                    }
                    try {
                        int count = xF.NG(s, 0);
                        if(flattenArrays>0) {
                            count=Math.Min(count,flattenArrays);
                        }
                        // Example: for path ["tags"] and separator ".", the prefix is "tags.".
                        string prefix=dEF.M(path,periodsSeparator)+periodsSeparator;
                        bOy<string> suffixes = new bOy<string>();
                        // Walks back from the newest column while names share the prefix. "tags.0"
                        // yields the suffix "" and "tags.0.a" yields the part after "tags.0.".
                        // Only that trailing run of columns is expanded.
                        for (int index = columnNames.ty() - 1; index >= 0; index--) {
                            string name = columnNames.lG(index);
                            if (!name.StartsWith(prefix)) {
                                break;
                            }
                            if (name.Equals(prefix + "0")) {
                                suffixes.Add(dIV.g(name, prefix.Length + 1));
                            } else {
                                suffixes.Add(dIV.g(name, prefix.Length + periodsSeparator.Length + 1));
                            }
                        }

                        // Example: the trailing columns "tags.0.a" and "tags.0.b" with a count of
                        // 3 add "tags.1.a", "tags.1.b", "tags.2.a" and "tags.2.b". Each copies its
                        // shape from the element 0 column, and the reverse inner loop restores the
                        // order a then b.
                        for (int element = 1; element < count; element++) {
                            for (int index = suffixes.ty() - 1; index >= 0; index--) {
                                if (!suffixes.lG(index).Equals("")) {
                                    string columnName = prefix + element + periodsSeparator + suffixes.lG(index);
                                    string shape = this.collectedPaths.N(prefix + "0" + periodsSeparator + suffixes.lG(index));
                                    this.columnNames.Add(columnName);
                                    this.collectedPaths.d(columnName, shape);
                                } else {
                                    string columnName = prefix + element;
                                    string shape = this.collectedPaths.N(prefix + "0");
                                    this.columnNames.Add(columnName);
                                    this.collectedPaths.d(columnName, shape);
                                }
                            }
                        }
                    } catch (Fm) {
                        // do not fail discovery if maxItems is invalid
                    }
                    break;
                case 6:
                    if (samplesParser != null) {
                        samplesParser.EF(s);
                    }
                    break;
            }
        }
        /// <summary>
        /// These events play no part in reading the properties, so they are left empty.
        /// </summary>
        public void EF(int code, string message) {}
        public void Ev(string s) { }
        public void En(string s) { }
        public void D() { }
        public void i() { }
    }
}
