/*
 * Turns the event stream for one flavor's "properties" object into three maps: field types,
 * nesting labels and child-table paths. FlavorSchemaParser tracks its position with a state value,
 * earlier states kept in stateStack, and a path list holding field names (strings) and array
 * levels (ints). Fields are gathered as separator-joined paths, and a field's "maxItems" value can
 * copy its element entries for later indexes. For top-level fields, "samples" is handed to
 * SampleArrayParser, whose inferred types and labels are merged back in. Callers must call Finish
 * once IsComplete is true and before reading the maps.
 */
using System;

namespace App.Counters
{
    internal sealed class FlavorSchemaParser : bZ
    {
        /// <summary>
        /// 1 inside a properties object, 2 inside one field's schema, 3 inside "items", 4 inside
        /// "subtype", 5 awaiting a maxItems value, 6 inside "samples".
        /// </summary>
        private int state;

        private CC stateStack;

        /// <summary>
        /// Strings are property names and an int 0 marks an array element level; for example ["a",
        /// 0, "b"] is field b inside the elements of array a.
        /// </summary>
        private ItemList<object> path;

        /// <summary>
        /// Used by ShouldEmitField: objectDepth counts open field names and arrayDepth counts open
        /// "items" levels.
        /// </summary>
        private int arrayDepth;
        private int objectDepth;
        private bool complete;

        private KeyIndex<string, string> fieldTypes;
        private KeyIndex<string, string> fieldLabels;
        /// <summary>
        /// Nesting tag recorded for every gathered field path; Finish uses it as the label where
        /// sampling gave none.
        /// </summary>
        private KeyIndex<string, string> nestingTags;
        private KeyIndex<string, ChildPathInfo> nestedFields;

        private ItemList<string> fieldPaths;
        private SampleArrayParser sampleParser;

        /// <summary>
        /// Bracket depth inside "samples" of a nested field; those samples are skipped instead of
        /// parsed.
        /// </summary>
        private int sampleDepth;
        private string childSeparator;
        private string periodsSeparator;

        private bool flattenObjects;
        private int flattenArrays;
        private bool ignoreChildAggregates;
        private bool numericStrings;

        public FlavorSchemaParser(string periodsSeparator, string childSeparator, bool flattenObjects, int flattenArrays, bool ignoreChildAggregates, bool numericStrings)
        {
            this.state = 1;
            stateStack = new CC();
            this.arrayDepth = 0;
            objectDepth = 0;
            sampleParser = null;
            this.flattenObjects = flattenObjects;
            this.flattenArrays = flattenArrays;
            this.periodsSeparator = periodsSeparator;
            this.childSeparator = childSeparator;
            this.ignoreChildAggregates = ignoreChildAggregates;
            this.numericStrings = numericStrings;

            path = new ItemList<object>();
            fieldPaths = new ItemList<string>();
            fieldTypes = new KeyIndex<string, string>();
            fieldLabels = new KeyIndex<string, string>();
            nestingTags = new KeyIndex<string, string>();
            nestedFields = new KeyIndex<string, ChildPathInfo>();
        }

        public bool IsComplete() { return complete; }

        public KeyIndex<string, string> GetFieldLabels() { return fieldLabels; }

        public KeyIndex<string, ChildPathInfo> GetNestedFields() { return nestedFields; }

        public KeyIndex<string, string> GetFieldTypes() { return fieldTypes; }

        public void Finish()
        {
            // Any gathered field still without a type, for example one that had no usable samples,
            // defaults to "string".
            using (StringEnumerator<string> paths = fieldPaths.GetIterator())
            {
                while (paths.MoveNext())
                {
                    string fieldPath = paths.Current;
                    if (!fieldTypes.ContainsKey(fieldPath))
                        fieldTypes.g(fieldPath, "string");
                }
            }

            // Each nesting tag is used as a label only where samples did not already supply one.
            KeyEnumerator keys = nestingTags.S();
            while (keys.UM())
            {
                string fieldPath = (string)keys.Ub();
                if (!fieldLabels.ContainsKey(fieldPath))
                    fieldLabels.g(fieldPath, nestingTags.r(fieldPath));
            }

            // With ignoreChildAggregates, a field whose path, rewritten with childSeparator, names
            // a child table is passed to y on both maps. For example, with "." and "_", field
            // "a.b" is checked as "a_b".
            if (ignoreChildAggregates && nestedFields.F() > 0)
            {
                using (StringEnumerator<string> paths = fieldPaths.GetIterator())
                {
                    while (paths.MoveNext())
                    {
                        string fieldPath = paths.Current;
                        string childPath = fieldPath.Replace(this.periodsSeparator, childSeparator);
                        if (nestedFields.ContainsKey(childPath))
                        {
                            fieldTypes.y(fieldPath);
                            fieldLabels.y(fieldPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without flattenObjects, only top-level fields (objectDepth 1) are gathered. With
        /// flattenObjects and flattenArrays 0, fields inside arrays are left out. Otherwise every
        /// field is gathered.
        /// </summary>
        public bool ShouldEmitField()
        {
            if (!flattenObjects)
                return objectDepth == 1;
            if (flattenArrays == 0)
                return arrayDepth == 0;
            return true;
        }

        public bool IsAtFieldName()
        {
            // True only inside an array: ["a", 0] and ["a", 0, "b"] qualify, while ["a"] and ["a",
            // "b"] do not.
            if (path.GetCount() < 2)
                return false;

            object last = path.ItemAt(path.GetCount() - 1);
            if (last is int)
                return true;

            object previous = path.ItemAt(path.GetCount() - 2);
            return (((last is string)) && ((previous is int)));
        }

        /// <summary>
        /// A path that already exists is kept, except that an array entry is replaced once a named
        /// field appears beneath it. For example, ["a", 0] stores "a" as an array, and ["a", 0,
        /// "b"] then replaces it with a non-array entry.
        /// </summary>
        public void RecordNestedField()
        {
            QueryBuilder fieldPath = new QueryBuilder();
            QueryBuilder parentPath = new QueryBuilder();
            this.BuildPathParts(fieldPath, parentPath);

            // A trailing name means a field inside array elements; a trailing int means the array
            // level itself.
            bool isField = (path.ItemAt(path.GetCount() - 1) is string);
            if (nestedFields.ContainsKey(fieldPath.ToString()))
            {
                ChildPathInfo existing = nestedFields.r(fieldPath.ToString());
                if (!existing.IsArray)
                    return;
                if (!isField)
                    return;
            }
            ChildPathInfo info = new ChildPathInfo(fieldPath.ToString(), parentPath.ToString(), isField == false);
            nestedFields.g(fieldPath.ToString(), info);
        }

        /// <summary>
        /// Drops a trailing name and then a trailing array index, and builds the rest. For ["a", 0,
        /// "b", 0] with childSeparator "_", the last index is dropped ("b" stays), giving field
        /// path "a_b" and parent path "[{".
        /// </summary>
        public void BuildPathParts(QueryBuilder fieldPath, QueryBuilder parentPath)
        {
            int last = path.GetCount() - 1;
            if (path.ItemAt(last) is string)
                last--;

            if (path.ItemAt(last) is int)
                last--;

            for (int k = 0; k <= last; k++)
            {
                if ((path.ItemAt(k)) is int)
                {
                    parentPath.Ti("[");
                    continue;
                }

                if (k > 0)
                {
                    fieldPath.Ti(childSeparator);
                    parentPath.Ti("{");
                }
                fieldPath.Ti(path.ItemAt(k));
            }
        }

        /// <summary>
        /// Writes one character per path item after the first, "[" for an array level and "{" for a
        /// name; ["a", 0, "b"] gives "[{".
        /// </summary>
        public string BuildNestingTag()
        {
            QueryBuilder tag = new QueryBuilder();
            bool first = true;

            using (StringEnumerator<object> items = this.path.GetIterator())
            {
                while (items.MoveNext())
                {
                    object item = items.Current;
                    if (first)
                    {
                        first = false;
                        continue;
                    }

                    if (item is int)
                        tag.Ti("[");
                    else
                        tag.Ti("{");
                }
            }
            return tag.ToString();
        }

        public void OnKey(string key)
        {
            string fieldPath;

            // Empty keys are ignored in every state.
            if (key.Equals(""))
                return;

            switch (this.state)
            {
                case 1:
                    // In state 1 the opening brace of the properties object is skipped; any other
                    // key is a field name.
                    if (key.Equals("{"))
                        break;

                    // The earlier state goes to stateStack so that the field's closing "}" in
                    // state 2 can set state back from stateStack.N().
                    this.stateStack.j(state);

                    this.state = 2;
                    this.path.Add(key);
                    this.objectDepth++;

                    if (IsAtFieldName())
                        this.RecordNestedField();

                    break;

                case 2:
                    if (key.Equals("items"))
                    {
                        stateStack.j(state);
                        this.state = 3;

                        // An array field's own path is gathered before its element index is
                        // appended, so "a" is recorded ahead of any "a" element entries.
                        if (ShouldEmitField())
                        {
                            fieldPath = RestRequestBase.JoinWithSeparator(path, this.periodsSeparator);
                            fieldPaths.Add(fieldPath);
                            nestingTags.g(fieldPath, this.BuildNestingTag());
                        }

                        arrayDepth++;

                        // The 0 stands for the element level; OnEnd removes it when the "items"
                        // end token arrives.
                        path.Add(0);

                        if (IsAtFieldName())
                            this.RecordNestedField();
                    }
                    else if (key.Equals("properties"))
                    {
                        stateStack.j(state);
                        state = 1;
                    }
                    else if (key.Equals("maxItems"))
                    {
                        stateStack.j(state);
                        this.state = 5;
                    }
                    else if (key.Equals("samples"))
                    {
                        stateStack.j(state);
                        this.state = 6;

                        // Only top-level fields get a SampleArrayParser; for deeper fields the
                        // samples are skipped by counting brackets.
                        if (path.GetCount() == 1)
                        {
                            this.sampleParser = new SampleArrayParser(RestRequestBase.JoinWithSeparator(path, this.periodsSeparator),
                               this.periodsSeparator, this.flattenObjects, this.flattenArrays, this.numericStrings);
                        }
                        else
                        {
                            this.sampleDepth = 0;
                        }
                    }

                    break;

                case 3:
                    // Keys other than "subtype" and "properties" inside items are ignored.
                    if (key.Equals("subtype"))
                    {
                        stateStack.j(this.state);
                        state = 4;
                    }
                    else if (key.Equals("properties"))
                    {
                        stateStack.j(this.state);
                        state = 1;
                    }

                    break;

                case 4:
                    // A subtype's "{" opens a field schema without adding a name to path, which is
                    // why closing it does not shorten path.
                    if (key.Equals("{"))
                    {
                        stateStack.j(state);
                        state = 2;
                    }
                    break;

                case 6:
                    if (this.sampleParser != null)
                    {
                        this.sampleParser.OnStart(key);
                    }
                    else
                    {
                        // Only bracket keys are counted; the skipped samples end when the depth
                        // returns to 0 in OnEnd.
                        if ((key.Equals("{")) || (key.Equals("[")))
                            this.sampleDepth++;
                    }
                    break;
            }
        }

        public void OnEnd(string token)
        {
            switch (this.state)
            {
                case 1:
                    if (token.Equals("}"))
                    {
                        // If stateStack.B() is true, complete is set, which SchemaInferrer checks
                        // after each end token; otherwise the state is restored for an enclosing
                        // level.
                        if (stateStack.B())
                            complete = true;
                        else
                            state = stateStack.N();
                    }
                    break;

                case 2:
                    if (token.Equals("}"))
                    {
                        if (this.ShouldEmitField())
                        {
                            string fieldPath = RestRequestBase.JoinWithSeparator(path, this.periodsSeparator);

                            // A field is skipped if the last recorded path is it or starts with it
                            // and the separator. This prevents adding a parent object again after
                            // its children were recorded; "ab" does not count as covering "a".
                            string lastPath = (fieldPaths.GetCount() > 0)
                                ? fieldPaths.ItemAt(fieldPaths.GetCount() - 1) : null;
                            bool covered = ((lastPath != null)
                                && (lastPath.Equals(fieldPath)
                                    || lastPath.StartsWith(fieldPath + this.periodsSeparator)));
                            if (!covered)
                            {
                                fieldPaths.Add(fieldPath);
                                nestingTags.g(fieldPath, this.BuildNestingTag());
                            }
                        }

                        // The state is restored before path is touched, because the restored state
                        // shows whether this schema added a name.
                        state = stateStack.N();

                        // Schemas opened from items (3) or subtype (4) added no name to path, so
                        // only schemas opened by a field name decrement objectDepth and shorten
                        // path.
                        if (!(state == 3 || state == 4))
                        {
                            objectDepth--;
                            RestRequestBase.RemoveLast<object>(path);
                        }
                    }
                    break;

                case 4:
                    if (token.Equals("subtype"))
                    {
                        state = stateStack.N();
                    }
                    break;

                case 3:
                    // The end of "items" removes the element index that was added when "items"
                    // began.
                    if (token.Equals("items"))
                    {
                        state = stateStack.N();

                        arrayDepth--;
                        RestRequestBase.RemoveLast<object>(path);
                    }
                    break;

                case 6:
                    if (this.sampleParser != null)
                    {
                        this.sampleParser.OnEnd(token);

                        // Sample results are merged only after the whole samples array closes;
                        // entries are written under the sampled paths into fieldTypes and
                        // fieldLabels.
                        if (this.sampleParser.IsComplete())
                        {
                            KeyIndex<string, string> sampleLabels = this.sampleParser.GetSampleTypes();
                            KeyIndex<string, string> sampleTypes = this.sampleParser.BuildSampleTypes();

                            KeyEnumerator keys = sampleTypes.S();
                            while (keys.UM())
                            {
                                string key = (string)keys.Ub();
                                fieldTypes.g(key, sampleTypes.r(key));
                            }

                            keys = sampleLabels.S();
                            while (keys.UM())
                            {
                                string key = (string)keys.Ub();
                                fieldLabels.g(key, sampleLabels.r(key));
                            }

                            sampleParser = null;

                            state = stateStack.N();

                        }
                    }
                    else
                    {
                        if ((token.Equals("}")) || (token.Equals("]")))
                        {
                            this.sampleDepth--;
                            if (this.sampleDepth == 0)
                            {
                                state = stateStack.N();
                            }
                        }
                    }
                    break;
            }
        }

        public void OnValue(string value)
        {
            switch (this.state)
            {
                case 5:

                    // The state is restored first, so the value is used once even if flattenArrays
                    // is 0.
                    state = stateStack.N();
                    if (flattenArrays == 0)
                        break;

                    try
                    {
                        int maxItems = KeywordValidator.ty(value, 0);
                        // A positive flattenArrays caps the count: maxItems 5 with flattenArrays 2
                        // gives 2; a negative setting leaves maxItems as read.
                        if (flattenArrays > 0)
                            maxItems = Math.Min(maxItems, flattenArrays);

                        // prefix is the array field's path plus separator, for example "a." for
                        // ["a"] with ".".
                        string prefix = RestRequestBase.JoinWithSeparator(path, this.periodsSeparator) + this.periodsSeparator;

                        ItemList<string> suffixes = new ItemList<string>();
                        // The backward walk stops at the first path outside the prefix, so only
                        // the array's entries at the end of fieldPaths, those built under index 0,
                        // are used as templates.
                        for (int k = this.fieldPaths.GetCount() - 1; k >= 0; k--)
                        {
                            string fieldPath = fieldPaths.ItemAt(k);
                            if (!fieldPath.StartsWith(prefix))
                                break;
                            // The element path itself ("a.0") and paths beneath it ("a.0.x") use
                            // different offsets, so in this example the suffixes come out as ""
                            // and "x".
                            if (fieldPath.Equals(prefix + "0"))
                                suffixes.Add(NameMatcher.r(fieldPath, prefix.Length + 1));
                            else
                                suffixes.Add(NameMatcher.r(fieldPath, prefix.Length + this.periodsSeparator.Length + 1));
                        }

                        // Index 0 already exists, so copies start at 1. With maxItems 3 and
                        // suffixes "" and "x", this adds "a.1", "a.1.x", "a.2" and "a.2.x", each
                        // taking the tag of its index-0 counterpart.
                        for (int index = 1; index < maxItems; index++)
                        {
                            for (int k = suffixes.GetCount() - 1; k >= 0; k--)
                            {
                                string fieldPath;
                                string tag;
                                if (suffixes.ItemAt(k).Equals(""))
                                {
                                    fieldPath = prefix + index;
                                    tag = nestingTags.r(prefix + "0");
                                }
                                else
                                {
                                    fieldPath = prefix + index + periodsSeparator + suffixes.ItemAt(k);
                                    tag = this.nestingTags.r(prefix + "0" + periodsSeparator + suffixes.ItemAt(k));
                                }

                                fieldPaths.Add(fieldPath);
                                nestingTags.g(fieldPath, tag);
                            }
                        }
                    }
                    catch (ComparisonException)
                    {
                    }

                    break;

                case 6:
                    if (this.sampleParser != null)
                    {
                        this.sampleParser.OnValue(value);
                    }
                    break;
            }
        }

        public void OnNotice(int code, string message) { } // empty method

        public void OnText(string text) { } // empty method

        public void OnSeparator(string text) { } // empty method

        public void OnStart() { } // empty method

        public void OnFinishedParsing() { } // empty method
    }

    /// <summary>
    /// Parses one top-level field's "samples" array, recording each sample value under its nested
    /// path and labelling it with the nesting tag.
    /// </summary>
    internal sealed class SampleArrayParser : bZ
    {
        /// <summary>
        /// 0 before the samples array opens, 1 inside it, 2 inside an object waiting for a key, 3
        /// after a key, 4 inside a nested array.
        /// </summary>
        private int state;
        private CC stateStack;
        private ItemList<object> path;
        private bool complete;
        private bool flattenObjects;
        private bool numericStrings;
        private int flattenArrays;
        private string separator;
        private ColumnRegistry columns;
        private KeyIndex<string, string> labels;
        private int arrayDepth;
        private int objectDepth;

        public SampleArrayParser(string fieldPath, string separator, bool flattenObjects, int flattenArrays, bool numericStrings)
        {
            complete = false;
            this.state = 0;
            stateStack = new CC();

            this.path = new ItemList<object>();
            // Every path starts with the sampled field's own joined path, so recorded names are
            // full field paths.
            this.path.Add(fieldPath);

            columns = new ColumnRegistry();
            labels = new KeyIndex<string, string>();

            this.flattenObjects = flattenObjects;
            this.flattenArrays = flattenArrays;
            this.separator = separator;
            this.numericStrings = numericStrings;
        }

        public bool IsComplete() { return complete; }
        public KeyIndex<string, string> GetSampleTypes() { return labels; }

        /// <summary>
        /// Builds a new map keyed by each name that columns.o() lists, holding what columns.g
        /// returns for it.
        /// </summary>
        public KeyIndex<string, string> BuildSampleTypes()
        {
            KeyIndex<string, string> types = new KeyIndex<string, string>();
            using (StringEnumerator<string> names = columns.o().GetIterator())
            {
                while (names.MoveNext())
                {
                    string name = names.Current;
                    types.g(name, columns.g(name));
                }
            }

            return types;
        }


        public void OnStart(string token)
        {
            // Only the first "[" opens the samples array itself; any later "[" is a nested array.
            if ((this.state == 0) && (token.Equals("[")))
            {
                this.state = 1;
            }
            else
            {
                if (token.Equals("["))
                {
                    arrayDepth++;
                    stateStack.j(state);

                    this.state = 4;
                    // The element index starts at 0 and OnEnd advances it after each element.
                    this.path.Add(0);
                }
                else if (token.Equals("{"))
                {
                    objectDepth++;
                    stateStack.j(state);

                    this.state = 2;
                }
                else if (this.state == 2)
                {
                    this.state = 3;
                    this.path.Add(token);
                }
            }
        }

        public void OnEnd(string token)
        {
            switch (this.state)
            {
                case 2:
                case 3:

                    if (token.Equals("}"))
                    {
                        objectDepth--;
                        this.state = stateStack.N();
                    }
                    else
                    {
                        // Any end token other than "}" ends the current member, so its name is
                        // removed and the object waits for the next key.
                        RestRequestBase.RemoveLast<object>(this.path);
                        this.state = 2;
                    }
                    break;

                case 4:
                    // Closing a nested array removes its index level and restores the enclosing
                    // state.
                    if (token.Equals("]"))
                    {
                        arrayDepth--;

                        this.state = stateStack.N();
                        RestRequestBase.RemoveLast<object>(this.path);
                    }
                    break;

                case 1:
                    // The closing "]" of the samples array in state 1 marks completion for
                    // FlavorSchemaParser.
                    if (token.Equals("]"))
                        complete = true;
                    break;
            }

            // After any end event that leaves the parser inside a nested array, the element index
            // advances, so elements get indexes 0, 1, 2 and so on.
            if (this.state == 4)
            {
                int index = (int)this.path.ItemAt(this.path.GetCount() - 1);
                this.path.SetAt(this.path.GetCount() - 1, index + 1);
            }
        }

        private bool IsWithinArrayLimit()
        {
            // -1 means no limit on array elements; values outside arrays are always within the
            // limit.
            if (flattenArrays == -1)
                return true;

            if (arrayDepth == 0)
                return true;

            int k = this.path.GetCount() - 1;
            while (k >= 0)
            {
                // Only the innermost index counts: with flattenArrays 2, elements 0 and 1 are kept
                // and element 2 is not.
                if (this.path.ItemAt(k) is int)
                {
                    int index = (int)this.path.ItemAt(k);
                    return index < flattenArrays;
                }
                k--;
            }

            return true;
        }

        private string BuildNestingTag()
        {
            QueryBuilder tag = new QueryBuilder();
            bool first = true;

            using (StringEnumerator<object> items = this.path.GetIterator())
            {
                while (items.MoveNext())
                {
                    object item = items.Current;
                    if (first)
                    {
                        first = false;
                        continue;
                    }

                    if (item is int)
                        tag.Ti("[");
                    else
                        tag.Ti("{");
                }
            }
            return tag.ToString();
        }

        public void OnValue(string value)
        {
            bool include = true;
            // Each filter narrows include: no array flattening keeps only values outside arrays,
            // and no object flattening keeps only values outside objects.
            if (flattenArrays == 0)
                include = include && (arrayDepth == 0);

            if (flattenObjects == false)
                include = include && (objectDepth == 0);

            include = include && IsWithinArrayLimit();

            string fieldPath = RestRequestBase.JoinWithSeparator(this.path, this.separator);

            switch (state)
            {
                case 3:
                {
                    if (include)
                    {
                        bool[] quoted = new bool[1];
                        string text = RestRequestBase.UnquoteValue(value, quoted);
                        // Values ending with "..." are not recorded.
                        if (!text.EndsWith("..."))
                        {
                            this.columns.m(fieldPath, text);
                            this.labels.g(fieldPath, this.BuildNestingTag());

                            // With numericStrings off, a quoted value is passed to
                            // RestRequestBase.EnsureStringType, even when its text looks numeric.
                            if ((numericStrings == false) && quoted[0])
                            {
                                RestRequestBase.EnsureStringType(fieldPath, this.columns);
                            }
                        }
                    }

                    // Once the key's value is taken, the parser returns to waiting for the next
                    // key.
                    this.state = 2;
                    break;
                }

                case 4:
                {
                    if (include)
                    {
                        bool[] quoted = new bool[1];
                        string text = RestRequestBase.UnquoteValue(value, quoted);
                        if (!text.EndsWith("..."))
                        {
                            this.columns.m(fieldPath, text);
                            this.labels.g(fieldPath, this.BuildNestingTag());

                            if ((numericStrings == false) && quoted[0])
                            {
                                RestRequestBase.EnsureStringType(fieldPath, this.columns);
                            }
                        }
                    }
                    break;
                }

                // Values directly in the samples array (state 1) are recorded under the field path
                // without the include filters.
                default:
                {
                    bool[] quoted = new bool[1];
                    string text = RestRequestBase.UnquoteValue(value, quoted);
                    if (!text.EndsWith("..."))
                    {
                        this.columns.m(fieldPath, text);
                        this.labels.g(fieldPath, this.BuildNestingTag());

                        if ((numericStrings == false) && quoted[0])
                        {
                            RestRequestBase.EnsureStringType(fieldPath, this.columns);
                        }
                    }
                    break;
                }
            }
        }
        public void OnNotice(int code, string message) { } // empty method
        public void OnText(string text) { } // empty method
        public void OnSeparator(string text) { } // empty method
        public void OnStartParsing() { } // empty method
        public void OnFinishedParsing() { } // empty method
    }
}
