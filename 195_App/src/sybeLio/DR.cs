/*
 * Walks a JSON schema description that arrives as a stream of key, bracket and value events, and
 * derives flattened column names with their shapes, types and the arrays they belong to. sWr
 * tracks which schema key it is inside with a state number and a stack of states to return to. It
 * also keeps a path of property names and item indexes, from which column names and shapes are
 * built. Under a top-level samples key it forwards events to an sWJ, whose detected types and
 * shapes overwrite the ones gathered so far. Calling a after the walk fills in default types and
 * shapes and can drop array columns. sWX parses and ranks field, operator and value conditions.
 */
using System;
using EvdeFen.Ck361B0C;

namespace sybeLio {
    /// <summary>
    /// Events must arrive in document order: p for opening brackets and keys, T for closing
    /// brackets and the end of keys, c for scalar values. V reports when the outermost properties
    /// object has closed.
    /// </summary>
    internal sealed class sWr : IJsonEvents {
        /// <summary>
        /// State codes: 1 reads property names of a properties object, 2 is inside one property's
        /// definition, 3 inside items, 4 inside subtype, 5 waits for the maxItems value, and 6 is
        /// inside samples.
        /// </summary>
        private int state;
        /// <summary>
        /// Holds the state to resume for each key or object entered; T restores from it when the
        /// matching end token arrives.
        /// </summary>
        private VN stateStack;
        /// <summary>
        /// Property names as strings and item positions as ints. The schema walk only ever adds 0
        /// for items, so every element column is first built for index 0.
        /// </summary>
        private hWa<object> path;
        /// <summary>
        /// itemsDepth counts open items keys and objectDepth counts property definitions entered; h
        /// uses both to decide whether the current position yields a column.
        /// </summary>
        private int itemsDepth;
        private int objectDepth;
        private bool finished;
        /// <summary>
        /// columnTypes is filled only from sample data. columnShapes holds sample shapes, and
        /// candidateShapes holds shapes derived from the schema, which a copies over only where no
        /// sample shape exists.
        /// </summary>
        private lqD<string, string> columnTypes;
        private lqD<string, string> columnShapes;
        private lqD<string, string> candidateShapes;
        /// <summary>
        /// Keyed by path names joined with outputSeparator, unlike columnNames, which are built
        /// with separator.
        /// </summary>
        private lqD<string, sWl> arrays;

        /// <summary>
        /// Column names in the order they were recorded; the maxItems expansion in c relies on the
        /// element columns being the last run of this list.
        /// </summary>
        private hWa<string> columnNames;
        private sWJ sampleReader;
        /// <summary>
        /// Bracket depth used to skip a samples block below the top level, where no sample reader
        /// is created.
        /// </summary>
        private int sampleDepth;
        private string outputSeparator;
        private string separator;
        private bool flattenObjects;
        /// <summary>
        /// 0 keeps array contents out of the columns. A positive value caps how many element
        /// positions maxItems expands to, and any other value leaves the count uncapped.
        /// </summary>
        private int flattenArrays;
        private bool filterArrayColumns;
        private bool skipInference;

        public sWr(string separator, string outputSeparator, bool flattenObjects, int flattenArrays, bool filterArrayColumns, bool skipInference) {
            // Starting in state 1 makes the outermost object's keys read as property names; p
            // ignores that object's own opening brace.
            state = 1;
            stateStack = new VN();
            itemsDepth = 0;
            objectDepth = 0;
            sampleReader = null;
            this.flattenObjects = flattenObjects;
            this.flattenArrays = flattenArrays;
            this.separator = separator;
            this.outputSeparator = outputSeparator;
            this.filterArrayColumns = filterArrayColumns;
            this.skipInference = skipInference;
            path = new hWa<object>();
            columnNames = new hWa<string>();
            columnTypes = new lqD<string, string>();
            columnShapes = new lqD<string, string>();
            candidateShapes = new lqD<string, string>();
            arrays = new lqD<string, sWl>();
        }

        public bool V() {
            return finished;
        }

        public lqD<string, string> J() {
            return columnShapes;
        }

        public lqD<string, sWl> K() {
            return arrays;
        }

        public lqD<string, string> C() {
            return columnTypes;
        }

        /// <summary>
        /// Must run after the walk. It gives the type "string" to every column that has no detected
        /// type, and copies each schema-derived shape that samples did not already supply. When
        /// filterArrayColumns is set, it also drops the type and shape entries of columns that are
        /// themselves recorded arrays, while the names stay in columnNames.
        /// </summary>
        public void a() {
            lOX<string> names = columnNames.K();

            try {
                while (names.MoveNext()) {
                    string name = names.Current;

                    if (!columnTypes.ContainsKey(name)) {
                        columnTypes.i(name, "string");
                    }
                }
            } finally {
                if (names != null) {
                    ((IDisposable)names).Dispose();
                }
            }

            // Sample shapes stay in place because only keys missing from columnShapes are taken
            // from candidateShapes.
            lOU keys = candidateShapes.t();

            while (keys.gF()) {
                string key = (string)keys.gu();

                if (!columnShapes.ContainsKey(key)) {
                    columnShapes.i(key, candidateShapes.t(key));
                }
            }

            if (filterArrayColumns && arrays.U() > 0) {
                names = columnNames.K();

                try {
                    while (names.MoveNext()) {
                        string name = names.Current;
                        // Array keys are joined with outputSeparator, so the column name is
                        // converted before the lookup; with separator "_" and outputSeparator ".",
                        // the column a_b is looked up as a.b.
                        string arrayKey = name.Replace(separator, outputSeparator);

                        if (arrays.ContainsKey(arrayKey)) {
                            columnTypes.C(name);
                            columnShapes.C(name);
                        }
                    }
                } finally {
                    if (names != null) {
                        ((IDisposable)names).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the current position produces a column. Without flattenObjects, only
        /// direct properties of the root (objectDepth 1) count. With flattenObjects but
        /// flattenArrays 0, anything outside items counts, and otherwise every position counts. For
        /// example, with flattenObjects off, a property nested in another has objectDepth 2 and is
        /// not recorded.
        /// </summary>
        public bool h() {
            if (!flattenObjects) {
                return objectDepth == 1;
            }

            if (flattenArrays == 0) {
                return itemsDepth == 0;
            }

            return true;
        }

        /// <summary>
        /// True when the path ends in an item index, or in a property name right after one, so the
        /// position is an array element or a field of an element. Paths shorter than two parts
        /// never qualify.
        /// </summary>
        public bool r() {
            if (path.xs() < 2) {
                return false;
            }

            object last = path.DR(path.xs() - 1);

            if (last is int) {
                return true;
            }

            object previous = path.DR(path.xs() - 2);
            return last is string && previous is int;
        }

        /// <summary>
        /// Records the array that encloses the current position under the name and shape computed
        /// by V. An entry already stored under that name is replaced only when its R flag is set
        /// and the path now ends in a property name. The new entry's flag is set only when the path
        /// ends in an index.
        /// </summary>
        public void U() {
            lIV name = new lIV();
            lIV shape = new lIV();
            this.V(name, shape);
            bool isValue = path.DR(path.xs() - 1) is string;

            if (arrays.ContainsKey(name.ToString())) {
                sWl existing = arrays.t(name.ToString());

                if (!existing.R || !isValue) {
                    return;
                }
            }

            sWl array = new sWl(name.ToString(), shape.ToString(), !isValue);
            arrays.i(name.ToString(), array);
        }

        /// <summary>
        /// Builds the enclosing array's name and shape by first dropping a trailing property name
        /// and then a trailing index from the path. Each remaining index adds "[" to shape, and
        /// each name after the first adds outputSeparator to name and "{" to shape before the part
        /// itself. For path a, 0, b, 0, c with outputSeparator ".", the parts a, 0, b give name
        /// "a.b" and shape "[{".
        /// </summary>
        public void V(lIV name, lIV shape) {
            int end = path.xs() - 1;

            if (path.DR(end) is string) {
                end--;
            }

            if (path.DR(end) is int) {
                end--;
            }

            for (int index = 0; index <= end; index++) {
                object part = path.DR(index);

                if (part is int) {
                    shape.Ty("[");
                } else {
                    if (index > 0) {
                        name.Ty(outputSeparator);
                        shape.Ty("{");
                    }

                    name.Ty(part);
                }
            }
        }

        /// <summary>
        /// Shape of the whole path: the first part contributes nothing, each later index adds "["
        /// and each later name adds "{", so path a, 0, b gives "[{".
        /// </summary>
        public string G() {
            lIV shape = new lIV();
            bool first = true;
            lOX<object> parts = path.K();

            try {
                while (parts.MoveNext()) {
                    object part = parts.Current;

                    if (first) {
                        first = false;
                    } else if (part is int) {
                        shape.Ty("[");
                    } else {
                        shape.Ty("{");
                    }
                }
            } finally {
                if (parts != null) {
                    ((IDisposable)parts).Dispose();
                }
            }

            return shape.ToString();
        }

        /// <summary>
        /// Handles opening events, meaning "{" and "[" tokens and key names, according to the
        /// state; empty tokens are ignored.
        /// </summary>
        public void p(string token) {
            if (token.Equals("")) {
                return;
            }

            switch (state) {
            case 1:
                if (token.Equals("{")) {
                    return;
                }

                stateStack.Y(state);
                state = 2;
                path.Add(token);
                objectDepth++;

                // A property defined inside an array element also records the enclosing array.
                if (r()) {
                    this.U();
                }

                return;
            case 2:
                if (token.Equals("items")) {
                    stateStack.Y(state);
                    state = 3;

                    // The array property itself becomes a column when items opens, before any
                    // element columns, so the maxItems scan later stops at it.
                    if (this.h()) {
                        string name = sWs.O(path, separator);
                        columnNames.Add(name);
                        candidateShapes.i(name, G());
                    }

                    // Index 0 stands for every element; columns for further positions are copied
                    // from it when maxItems is read.
                    itemsDepth++;
                    path.Add(0);

                    if (r()) {
                        this.U();
                    }
                } else if (token.Equals("properties")) {
                    stateStack.Y(state);
                    state = 1;
                } else if (token.Equals("maxItems")) {
                    stateStack.Y(state);
                    state = 5;
                } else if (token.Equals("samples")) {
                    stateStack.Y(state);
                    state = 6;

                    // Only samples of a top-level property get a reader. Deeper samples blocks are
                    // skipped by counting brackets from 0, so the samples array's own bracket
                    // brings the depth to 1.
                    if (path.xs() == 1) {
                        sampleReader = new sWJ(sWs.O(path, separator), separator, flattenObjects, flattenArrays, skipInference);
                    } else {
                        sampleDepth = 0;
                    }
                }

                return;
            case 3:
                if (token.Equals("subtype")) {
                    stateStack.Y(state);
                    state = 4;
                } else if (token.Equals("properties")) {
                    stateStack.Y(state);
                    state = 1;
                }

                return;
            case 4:
                // Only the opening brace of the subtype object matters; it is read as a property
                // definition without adding to the path or to objectDepth.
                if (token.Equals("{")) {
                    stateStack.Y(state);
                    state = 2;
                }

                return;
            case 6:
                // While a reader exists, it receives every opening event until T sees it report
                // finished.
                if (sampleReader != null) {
                    sampleReader.p(token);
                } else if (token.Equals("{") || token.Equals("[")) {
                    sampleDepth++;
                }

                return;
            default:
                return;
            }
        }

        /// <summary>
        /// Handles end events, meaning closing braces and brackets and the end of a key, and
        /// unwinds the states pushed in p.
        /// </summary>
        public void T(string token) {
            switch (state) {
            case 1:
                if (token.Equals("}")) {
                    // When stateStack.S() holds at the end of a properties object, no enclosing
                    // state is left, so the walk is finished.
                    if (stateStack.S()) {
                        finished = true;
                    } else {
                        state = stateStack.i();
                    }
                }
                break;
            case 2:
                if (token.Equals("}")) {
                    if (this.h()) {
                        string name = sWs.O(path, separator);
                        // An object whose last recorded column is its own name, or starts with it
                        // and the separator, has had child columns added. In that case the object
                        // itself is not added as a separate column.
                        bool known = columnNames.xs() > 0 && (columnNames.DR(columnNames.xs() - 1).Equals(name)
                            || columnNames.DR(columnNames.xs() - 1).StartsWith(name + separator));

                        if (!known) {
                            columnNames.Add(name);
                            // The shape is taken from the path while it still ends in this
                            // property's name, before the name is removed below.
                            candidateShapes.i(name, G());
                        }
                    }

                    state = stateStack.i();

                    // A return to state 3 or 4 means the brace closed a subtype object, which
                    // added no path part or depth, so both are left alone.
                    if (state != 3 && state != 4) {
                        objectDepth--;
                        sWs.X<object>(path);
                    }
                }
                break;
            case 4:
                // The end of the subtype key restores state 3, and the later end of items removes
                // the index 0 added in p.
                if (token.Equals("subtype")) {
                    state = stateStack.i();
                }
                break;
            case 3:
                if (token.Equals("items")) {
                    state = stateStack.i();
                    itemsDepth--;
                    sWs.X<object>(path);
                }
                break;
            case 6:
                if (sampleReader != null) {
                    sampleReader.T(token);

                    // Once the reader has seen the end of the samples array, its types and shapes
                    // are copied in, overwriting earlier entries under the same key, and schema
                    // handling resumes in the popped state.
                    if (sampleReader.N()) {
                        lqD<string, string> shapes = sampleReader.e();
                        lqD<string, string> types = sampleReader.L();
                        lOU keys = types.t();

                        while (keys.gF()) {
                            string key = (string)keys.gu();
                            columnTypes.i(key, types.t(key));
                        }

                        keys = shapes.t();

                        while (keys.gF()) {
                            string key = (string)keys.gu();
                            columnShapes.i(key, shapes.t(key));
                        }

                        sampleReader = null;
                        state = stateStack.i();
                    }
                } else if (token.Equals("}") || token.Equals("]")) {
                    sampleDepth--;

                    if (sampleDepth == 0) {
                        state = stateStack.i();
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Handles scalar values: the maxItems number in state 5, and sample values passed through
        /// to the reader in state 6.
        /// </summary>
        public void c(string value) {
            switch (state) {
            case 5:
                // The state is popped first, so a skipped or failed expansion still returns the
                // walk to the property's state.
                state = stateStack.i();

                // With flattenArrays 0, h recorded no element columns, so there is nothing to
                // expand.
                if (flattenArrays == 0) {
                    break;
                }

                // An Na thrown during the expansion is caught at its end, and any columns added
                // before it stay.
                try {
                    int count = YK.PU(value, 0);

                    if (flattenArrays > 0) {
                        // For example, maxItems 10 with flattenArrays 3 expands to 3 positions,
                        // indexes 0 to 2.
                        count = Math.Min(count, flattenArrays);
                    }

                    string prefix = sWs.O(path, separator) + separator;
                    hWa<string> suffixes = new hWa<string>();

                    // Scans columnNames backwards while names start with the prefix, keeping what
                    // follows the index: nothing for prefix plus "0", and the rest for prefix plus
                    // "0", separator and rest. The array column itself, recorded when items
                    // opened, lacks the trailing separator and ends the scan. The one character
                    // skipped for the index matches index 0.
                    for (int index = columnNames.xs() - 1; index >= 0; index--) {
                        string name = columnNames.DR(index);

                        if (!name.StartsWith(prefix)) {
                            break;
                        }

                        if (name.Equals(prefix + "0")) {
                            suffixes.Add(lIl.J(name, prefix.Length + 1));
                        } else {
                            suffixes.Add(lIl.J(name, prefix.Length + separator.Length + 1));
                        }
                    }

                    // Each position from 1 to count-1 gets a copy of every index-0 column, with
                    // the same candidate shape. The inner loop runs backwards because the suffixes
                    // were collected backwards, which restores their order. With separator "_",
                    // prefix "tags_" and columns tags_0_a and tags_0_b, a count of 3 adds
                    // tags_1_a, tags_1_b, tags_2_a and tags_2_b.
                    for (int item = 1; item < count; item++) {
                        for (int index = suffixes.xs() - 1; index >= 0; index--) {
                            string column;
                            string shape;

                            if (suffixes.DR(index).Equals("")) {
                                column = prefix + item;
                                shape = candidateShapes.t(prefix + "0");
                            } else {
                                column = prefix + item + separator + suffixes.DR(index);
                                shape = candidateShapes.t(prefix + "0" + separator + suffixes.DR(index));
                            }

                            columnNames.Add(column);
                            candidateShapes.i(column, shape);
                        }
                    }
                } catch (Na) {}
                break;
            case 6:
                if (sampleReader != null) {
                    sampleReader.c(value);
                }
                break;
            }
        }

        /// <summary>
        /// These handlers do nothing, so those events leave state and path unchanged.
        /// </summary>
        public void c(int code, string value) {}
        public void n(string value) {}
        public void g(string value) {}
        public void c() {}
        public void W() {}
    }

    /// <summary>
    /// Reads the samples array of one top-level property. Its path starts with the property name
    /// and adds a key for each object field and an index for each nested array element. Each
    /// recorded value goes to typeDetector under the name built from the path, and its shape goes
    /// into shapes.
    /// </summary>
    internal sealed class sWJ : IJsonEvents {
        /// <summary>
        /// State codes: 0 waits for the samples array, 1 is inside it, 2 is inside an object
        /// waiting for a key, 3 follows a key, and 4 is inside a nested array.
        /// </summary>
        private int state;
        private VN stateStack;
        private hWa<object> path;
        private bool finished;
        private bool flattenObjects;
        private bool skipInference;
        private int flattenArrays;
        private string separator;
        private VK typeDetector;
        private lqD<string, string> shapes;

        /// <summary>
        /// These count the nested arrays and objects open within the samples; c uses them to filter
        /// values.
        /// </summary>
        private int arrayDepth;
        private int objectDepth;

        public sWJ(string rootName, string separator, bool flattenObjects, int flattenArrays, bool skipInference) {
            finished = false;
            state = 0;
            this.stateStack = new VN();
            path = new hWa<object>();
            path.Add(rootName);
            typeDetector = new VK();
            shapes = new lqD<string, string>();
            this.flattenObjects = flattenObjects;
            this.flattenArrays = flattenArrays;
            this.separator = separator;
            this.skipInference = skipInference;
        }

        public bool N() {
            return finished;
        }

        public lqD<string, string> e() {
            return shapes;
        }

        /// <summary>
        /// Builds a new map from name to type by asking typeDetector about each name it lists; the
        /// shapes returned by e are separate.
        /// </summary>
        public lqD<string, string> L() {
            lqD<string, string> types = new lqD<string, string>();
            lOX<string> names = typeDetector.r().K();

            try {
                while (names.MoveNext()) {
                    string name = names.Current;
                    types.i(name, typeDetector.w(name));
                }
            } finally {
                if (names != null) {
                    ((IDisposable)names).Dispose();
                }
            }

            return types;
        }

        /// <summary>
        /// The first "[" is the samples array itself and only moves the reader to state 1. Later
        /// "[" and "{" push the current state, and a key seen in state 2 joins the path.
        /// </summary>
        public void p(string token) {
            if (state == 0 && token.Equals("[")) {
                state = 1;
            } else if (token.Equals("[")) {
                arrayDepth++;
                this.stateStack.Y(state);
                state = 4;
                path.Add(0);
            } else if (token.Equals("{")) {
                objectDepth++;
                this.stateStack.Y(state);
                state = 2;
            } else if (state == 2) {
                state = 3;
                path.Add(token);
            }
        }

        /// <summary>
        /// In state 2 or 3 an end event is either "}" closing the object or the end of a key, which
        /// removes that key from the path. "]" in state 4 removes the index, and "]" in state 1
        /// ends the samples.
        /// </summary>
        public void T(string token) {
            switch (state) {
            case 2:
            case 3:
                if (token.Equals("}")) {
                    objectDepth--;
                    state = this.stateStack.i();
                } else {
                    sWs.X<object>(path);
                    state = 2;
                }
                break;
            case 4:
                if (token.Equals("]")) {
                    arrayDepth--;
                    state = this.stateStack.i();
                    sWs.X<object>(path);
                }
                break;
            case 1:
                if (token.Equals("]")) {
                    finished = true;
                }
                break;
            }

            // Any end event that leaves the reader inside a nested array advances the last index,
            // so the element after a closed object or array gets the next number.
            if (state == 4) {
                int index = (int)path.DR(path.xs() - 1);
                path.M(path.xs() - 1, index + 1);
            }
        }

        /// <summary>
        /// True when flattenArrays is -1, when no nested array is open, or when the innermost index
        /// is below flattenArrays; with flattenArrays 2, elements 0 and 1 pass and element 2 does
        /// not.
        /// </summary>
        private bool IsWithinArrayLimit() {
            if (flattenArrays == -1) {
                return true;
            }

            if (arrayDepth == 0) {
                return true;
            }

            for (int index = path.xs() - 1; index >= 0; index--) {
                if (path.DR(index) is int) {
                    int position = (int)path.DR(index);
                    return position < flattenArrays;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as sWr.G: path a, 0, b gives "[{".
        /// </summary>
        private string BuildShape() {
            lIV shape = new lIV();
            bool first = true;
            lOX<object> parts = path.K();

            try {
                while (parts.MoveNext()) {
                    object part = parts.Current;

                    if (first) {
                        first = false;
                    } else if (part is int) {
                        shape.Ty("[");
                    } else {
                        shape.Ty("{");
                    }
                }
            } finally {
                if (parts != null) {
                    ((IDisposable)parts).Dispose();
                }
            }

            return shape.ToString();
        }

        /// <summary>
        /// With flattenArrays 0, values inside nested arrays are left out; without flattenObjects,
        /// values inside objects are left out; IsWithinArrayLimit also caps element positions.
        /// These checks cover values after a key and array elements only.
        /// </summary>
        public void c(string value) {
            bool include = true;

            if (flattenArrays == 0) {
                include = arrayDepth == 0;
            }

            if (!flattenObjects) {
                include = include && objectDepth == 0;
            }

            include = include && IsWithinArrayLimit();
            string name = sWs.O(path, separator);

            switch (state) {
            case 3:
                if (include) {
                    bool[] flags = new bool[1];
                    string text = sWs.f(value, flags);

                    // Values whose text ends in "..." are not recorded. When flags[0] comes back
                    // set and skipInference is off, sWs.w is also called for the name.
                    if (!text.EndsWith("...")) {
                        typeDetector.V(name, text);
                        shapes.i(name, this.BuildShape());

                        if (!skipInference && flags[0]) {
                            sWs.w(name, typeDetector);
                        }
                    }
                }

                // After a field's value the object waits for its next key.
                state = 2;
                break;
            case 4:
                if (include) {
                    bool[] flags = new bool[1];
                    string text = sWs.f(value, flags);

                    if (!text.EndsWith("...")) {
                        typeDetector.V(name, text);
                        shapes.i(name, this.BuildShape());

                        if (!skipInference && flags[0]) {
                            sWs.w(name, typeDetector);
                        }
                    }
                }
                break;
            // A value directly in the samples array, in state 1, lands here and is recorded under
            // the root name without the include checks.
            default: {
                bool[] flags = new bool[1];
                string text = sWs.f(value, flags);

                if (!text.EndsWith("...")) {
                    typeDetector.V(name, text);
                    shapes.i(name, this.BuildShape());

                    if (!skipInference && flags[0]) {
                        sWs.w(name, typeDetector);
                    }
                }
                break;
            }
            }
        }

        public void c(int code, string value) {}
        public void n(string value) {}
        public void g(string value) {}
        public void c() {}
        public void W() {}
    }

    /// <summary>
    /// One condition: field u, operator F and literal Q, where a quoted literal keeps its quotes
    /// from parsing.
    /// </summary>
    internal sealed class sWX {
        public readonly string u;
        public readonly string F;
        public readonly string Q;

        public sWX(string field, string op, string value) {
            u = field;
            F = op;
            Q = value;
        }

        /// <summary>
        /// Passes the literal through sWs.f without a flags array.
        /// </summary>
        public string t() {
            return sWs.f(Q, null);
        }

        /// <summary>
        /// For example, field a, operator "=" and value 1 give `a` = 1.
        /// </summary>
        public override string ToString() {
            return "`" + u + "` " + F + " " + Q;
        }

        /// <summary>
        /// Picks the field that appears most often across all condition groups; for fields a, b, a
        /// it returns a. With no conditions at all, no candidate exists and the result is null.
        /// </summary>
        public static string U(hWa<hWa<sWX>> conditionGroups) {
            lqD<string, int> counts = new lqD<string, int>();
            lOX<hWa<sWX>> groups = conditionGroups.K();

            try {
                while (groups.MoveNext()) {
                    lOX<sWX> conditions = groups.Current.K();

                    try {
                        while (conditions.MoveNext()) {
                            string field = conditions.Current.u;

                            if (!counts.ContainsKey(field)) {
                                counts.i(field, 1);
                            } else {
                                counts.i(field, counts.t(field) + 1);
                            }
                        }
                    } finally {
                        if (conditions != null) {
                            ((IDisposable)conditions).Dispose();
                        }
                    }
                }
            } finally {
                if (groups != null) {
                    ((IDisposable)groups).Dispose();
                }
            }

            int highest = 0;
            hWa<string> candidates = new hWa<string>();
            lOU keys = counts.t();

            while (keys.gF()) {
                string field = (string)keys.gu();
                int count = counts.t(field);

                if (count > highest) {
                    candidates.Clear();
                    candidates.Add(field);
                    highest = count;
                } else if (count == highest) {
                    candidates.Add(field);
                }
            }

            // On a tie, or when every field appears once, the first candidate that passes YK.PY
            // against "type" wins, and otherwise the first entry YK.Im gives for the candidates.
            if (highest == 1 || candidates.xs() > 1) {
                lOX<string> fields = candidates.K();

                try {
                    while (fields.MoveNext()) {
                        string field = fields.Current;

                        if (YK.PY(field, "type")) {
                            return field;
                        }
                    }
                } finally {
                    if (fields != null) {
                        ((IDisposable)fields).Dispose();
                    }
                }

                string[] sorted = YK.Im(candidates.r(), true);
                return sorted[0];
            }

            // A single field with a highest count above 1 is returned directly.
            return candidates.xs() > 0 ? candidates.DR(0) : null;
        }

        /// <summary>
        /// Compares field names exactly and returns the first match, or null.
        /// </summary>
        public static sWX O(hWa<sWX> conditions, string field) {
            lOX<sWX> items = conditions.K();

            try {
                while (items.MoveNext()) {
                    sWX condition = items.Current;

                    if (condition.u.Equals(field)) {
                        return condition;
                    }
                }
            } finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Parses a comma-separated condition list with a mode machine that reads one character at
        /// a time. The exact text of two double quotes yields an empty list.
        /// </summary>
        public static hWa<sWX> f(string text) {
            hWa<sWX> conditions = new hWa<sWX>();
            lIV field = new lIV();
            lIV op = new lIV();
            lIV value = new lIV();

            if (text.Equals("\"\"")) {
                return conditions;
            }

            bool escaped = false;
            int mode = 0;

            for (int index = 0; index < text.Length; index++) {
                char ch = text[index];

                // A backslash is dropped, and the next character goes through the mode logic as
                // usual; only a second backslash directly after it is kept as text.
                if (ch == '\\' && !escaped) {
                    escaped = true;
                    continue;
                }

                // Modes: 0 skips spaces and an opening quote; 1 reads a bare field up to a space;
                // 2 reads a backtick-quoted field; 3 collects operator characters; 4 reads the
                // first value character and picks 5 for a quoted value or 6 for a bare one; 7
                // finishes the condition.
                switch (mode) {
                case 0:
                    if (ch == '"') {
                        mode = 1;
                    } else if (ch != ' ') {
                        index--;
                        mode = 1;
                    }
                    break;
                case 1:
                    if (ch == '`') {
                        mode = 2;
                    } else if (ch == ' ') {
                        mode = 3;
                    } else {
                        field.Ty(ch);
                    }
                    break;
                case 2:
                    if (ch == '`') {
                        mode = 3;
                    } else {
                        field.Ty(ch);
                    }
                    break;
                case 3:
                    bool isOperator = ch == '!' || ch == '=' || ch == '<' || ch == '>';

                    if (ch != ' ' && !isOperator) {
                        // Any other character starts the value, and index steps back so mode 4
                        // reads it again; modes 0 and 6 use the same step back.
                        index--;
                        mode = 4;
                    } else if (ch != ' ') {
                        op.Ty(ch);
                    }
                    break;
                case 4:
                    value.Ty(ch);
                    // Quoted values keep both quotes, so the stored literal includes them.
                    mode = ch == '"' ? 5 : 6;
                    break;
                case 6:
                    // A comma or a quote ends a bare value and is read again in mode 7.
                    if (ch == ',' || ch == '"') {
                        index--;
                        mode = 7;
                    } else {
                        value.Ty(ch);
                    }
                    break;
                case 5:
                    value.Ty(ch);

                    if (ch == '"') {
                        mode = 7;
                    }
                    break;
                // Mode 7 adds the condition on the first character it sees, so a condition is only
                // added if some character follows its value. For a quoted text a = 1, the closing
                // quote reaches mode 7 and adds field a, operator "=", literal 1. Quoted literals
                // ending in ..." are left out.
                case 7:
                    if (ch == ',') {
                        mode = 0;
                    }

                    if (field.i() > 0) {
                        string literal = value.ToString();

                        if (!literal.EndsWith("...\"")) {
                            conditions.Add(new sWX(field.ToString(), op.ToString(), literal));
                        }

                        field.w(0);
                        op.w(0);
                        value.w(0);
                    }
                    break;
                }

                escaped = false;
            }

            return conditions;
        }
    }
}
