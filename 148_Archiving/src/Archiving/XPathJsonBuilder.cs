/*
 * Builds a JSON tree from separator-split paths and values, then renders it. AddXPath rewrites ','
 * and '.' for two value types, walks or creates one node per path segment from the root list, and
 * hands [n] segments to AddIndexedNode, which pads missing positions through PadChildren. With
 * autoDetectJson, a value that starts with { or [ is parsed and added member by member through
 * AddJsonNode, which calls back into AddXPath. The cursor currentNode carries the walk across
 * these helpers and is cleared after every AddXPath call; ToString writes every root with
 * quoteChar and returns "" for a bare [] or {}.
 */
using System;
using System.Collections;
namespace Archiving {
    internal class XPathJsonBuilder
    {
        /// <summary>
        /// Cursor for one AddXPath walk; AddIndexedNode moves it and AddXPath clears it at the end,
        /// so every call starts its search at the root list.
        /// </summary>
        private JsonValueType currentNode;
        protected internal bool useRowWrapper = false;
        protected internal bool prettyPrint = true;
        /// <summary>
        /// Only values added with type amh are checked for JSON, so typed values are always stored
        /// as text.
        /// </summary>
        protected internal bool autoDetectJson = false;
        /// <summary>
        /// When set, parsed JSON first removes the node at its path, and a last segment below the
        /// root that already has entries is cleared by O() before taking the new value.
        /// </summary>
        protected internal bool allowOverwrite = false;
        protected internal HtmlWriter bufferBuilder = new HtmlWriter(1024);
        protected internal ValueList<int> indexStack = new ValueList<int>();
        private HtmlWriter output = new HtmlWriter();
        /// <summary>
        /// With the default '"', ToString walks all descendants through ApplyQuoteChar; any other
        /// character is set with t on the roots only.
        /// </summary>
        private char quoteChar = '"';
        private string rootName = "";
        private char separator = '/';
        /// <summary>
        /// With escapeSeparator and '/', a segment that still contains '/' after splitting gets a
        /// backslash before it.
        /// </summary>
        private bool escapeSeparator = true;
        /// <summary>
        /// Top-level nodes; the first segment of a path is matched against their r() names.
        /// </summary>
        private CookieCollection nodes;

        public XPathJsonBuilder()
        {
            this.nodes = new CookieCollection();
        }

        public void SetPrettyPrint(bool enabled)
        {
            prettyPrint = enabled;
        }

        public void SetUseRowWrapper(bool enabled)
        {
            this.useRowWrapper = enabled;
        }

        public void AddXPathValue(string path, string value)
        {
            // Uses the default type amh, the only type for which JSON detection applies.
            AddXPath(path, value, JsonValueTypes<JsonValueType>.amh);
        }

        public void AddXPath(string path, string value, int valueType)
        {
            try
            {
                string trimmed = null;
                // When StringUtil.lS(value) holds, normalising is skipped and trimmed stays null,
                // so isJson is false.
                if (!StringUtil.lS(value))
                {
                    // For type R every comma is removed, e.g. "1,234" becomes "1234".
                    if (valueType == JsonValueTypes<JsonValueType>.R && value.Contains(","))
                    {
                        value = value.Replace(",", "");
                    }

                    else if (valueType == JsonValueTypes<JsonValueType>.L && value.Contains(
                        ","
                    ))
                    {
                        // For type L the earlier of ',' and '.' decides the style: "1,234.5" loses
                        // its commas to give "1234.5", while "1.234,5" loses its dots and its
                        // comma becomes a point, also giving "1234.5"; with no '.', as in "1,5",
                        // the result is "1.5".
                        if (value.IndexOf(",") < value.IndexOf("."))
                        {
                            value = value.Replace(",", "");
                        }

                        else
                        {
                            value = value.Replace(".", "");
                            value = value.Replace(",", ".");
                        }
                    }

                    trimmed = value.Trim();
                }

                // isJson needs a trimmed value not accepted by StringUtil.lS whose first character
                // is { or [.
                bool isJson = !StringUtil.lS(trimmed) && (trimmed[0] == '{' || trimmed[0] == '[');
                if (autoDetectJson && valueType == JsonValueTypes<JsonValueType>.amh && isJson)
                {
                    if (allowOverwrite)
                    {
                        RemoveXPath(path);
                    }

                    // A literal [] or {} is not parsed and falls through to be stored as text;
                    // other JSON is added member by member under path and the call ends here.
                    if (!(trimmed.Equals("[]") || trimmed.Equals("{}")))
                    {
                        JsonParserAdapter parser = new JsonParserAdapter();
                        parser.ResolveReference("StringProcessingOptions=1");
                        parser.SetValue(value);
                        // The parser gets its option, the raw value and a ResetState before
                        // AddJsonNode walks it from "$".
                        parser.ResetState();
                        AddJsonNode(parser, "$", path);
                        return;
                    }
                }

                path = JsonDocument.ka(path);
                // RemoveXPath applies the same two rewrites in the same order, so adding and
                // removing walk identical segments.
                if (this.useRowWrapper)
                {
                    path = StringUtil.WE(path, string.Concat(separator, "Row["), 
                    "[");
                    path = StringUtil.WE(path, string.Concat(separator, "Row"), "[0]");
                }

                string[] parts = StringUtil.dl(path, false, separator, true);
                for (int partIndex = 0; partIndex < parts.Length; partIndex++)
                {
                    string part = parts[partIndex];
                    if (part.Equals(""))
                    {
                        // Empty segments are skipped without touching the cursor.
                        continue;
                    }

                    if (part.IndexOf(separator) >= 0 && this.escapeSeparator && 
                    separator == '/')
                    {
                        part = StringUtil.WE(part, System.Convert.ToString(separator), "\\" + separator.ToString());
                    }

                    // nodeType starts as Y; any index makes it o, and only an unindexed last
                    // segment becomes n.
                    bool isLast = partIndex == parts.Length - 1;
                    string nodeName = GetNodeName(part);
                    int[] noIndex = new int[1];
                    noIndex[0] = - 1;
                    int[] indexes = noIndex;
                    // A '[' at position 0 does not count as an index, because only a positive
                    // position reaches ParseIndexes.
                    if (part.IndexOf('[') > 0)
                    {
                        indexes = ParseIndexes(part);
                    }

                    int nodeType = JsonValueTypes<JsonValueType>.Y;
                    if (indexes[0] >= 0)
                    {
                        nodeType = JsonValueTypes<JsonValueType>.o;
                    }

                    else if (isLast)
                    {
                        nodeType = JsonValueTypes<JsonValueType>.n;
                    }

                    // Only the last segment carries the value; a JSON-looking value is stored
                    // trimmed and any other as given.
                    string nodeValue = "";
                    if (isLast)
                    {
                        if (isJson)
                        {
                            nodeValue = trimmed;
                        }

                        else
                        {
                            nodeValue = value;
                        }
                    }

                    // The first segment is found among the roots by r(); a missing root is created
                    // with nodeType and an empty value and appended.
                    if (ReferenceEquals(currentNode, null))
                    {
                        IEnumerator nodeEnumerator = this.nodes.GetEnumerator();
                        try
                        {
                            while (nodeEnumerator.MoveNext())
                            {
                                object candidate = nodeEnumerator.Current;
                                if (((JsonValueType)candidate).r().Equals(nodeName))
                                {
                                    currentNode = (JsonValueType)candidate;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            IDisposable disposable = nodeEnumerator as IDisposable;
                            if (!ReferenceEquals(disposable, null)) disposable.Dispose();
                        }

                        if (ReferenceEquals(currentNode, null))
                        {
                            currentNode = new JsonValueType(nodeType, nodeName, "");
                            this.nodes.Add(currentNode);
                        }

                        if (indexes[0] >= 0)
                        {
                            AddIndexedNode(indexes, isLast, nodeType, nodeValue, valueType);
                        }

                        else if (isLast)
                        {
                            // An existing root takes the value only when currentNode.j().n() is 0;
                            // this branch has no allowOverwrite handling.
                            if (currentNode.j().n() == 0)
                            {
                                currentNode.V(nodeType);
                                currentNode.D(nodeValue);
                                currentNode.s(valueType);
                            }
                        }

                        else
                        {
                            // A root reached on a non-last segment is switched to type Y.
                            currentNode.V(JsonValueTypes<JsonValueType>.Y);
                        }
                    }

                    else
                    {
                        // Below the root, the segment name is searched among currentNode's entries
                        // in order and the first match wins.
                        bool found = false;
                        int foundIndex = - 1;
                        {
                            int childIndex = 0;
                            while (!found && childIndex < currentNode.j().n())
                            {
                                if (currentNode.f(childIndex).r().Equals(
                                nodeName
                                ))
                                {
                                    found = true;
                                    foundIndex = childIndex;
                                }

                                childIndex++;
                            }
                        }

                        if (!found)
                        {
                            if (nodeType == JsonValueTypes<JsonValueType>.o)
                            {
                                // An indexed child is created as type o and then expanded by
                                // AddIndexedNode from that child.
                                JsonValueType child = new JsonValueType(JsonValueTypes<JsonValueType>.o, nodeName, 
                                ""
                                );
                                currentNode.b(child);
                                currentNode = child;
                                AddIndexedNode(indexes, isLast, nodeType, nodeValue, valueType);
                            }

                            else
                            {
                                // A new plain child takes the value and valueType only on the last
                                // segment; intermediate children get "" and amh.
                                JsonValueType child = new JsonValueType(nodeType, nodeName, isLast ? nodeValue : "", isLast ? valueType : JsonValueTypes<JsonValueType>.amh);
                                currentNode.b(child);
                                currentNode = child;
                            }
                        }

                        else
                        {
                            if (indexes[0] >= 0)
                            {
                                currentNode = currentNode.f(foundIndex);
                                AddIndexedNode(indexes, isLast, nodeType, nodeValue, valueType);
                            }

                            else
                            {
                                currentNode = currentNode.f(foundIndex);
                                if (isLast)
                                {
                                    // At the last segment an existing node is written only when
                                    // j().n() is 0, or with allowOverwrite after O() runs first.
                                    if (currentNode.j().n() == 0)
                                    {
                                        currentNode.V(nodeType);
                                        currentNode.D(nodeValue);
                                        currentNode.s(valueType);
                                    }

                                    else if (allowOverwrite)
                                    {
                                        currentNode.O();
                                        currentNode.V(nodeType);
                                        currentNode.D(nodeValue);
                                        currentNode.s(valueType);
                                    }
                                }

                                else if (currentNode.c() == JsonValueTypes<JsonValueType>.n)
                                {
                                    // An intermediate segment that reached a type-n node is
                                    // switched to Y before the walk continues below it.
                                    currentNode.V(JsonValueTypes<JsonValueType>.Y);
                                }
                            }
                        }
                    }
                }

                // Cleared here and again in finally, so a failed call never leaves the cursor
                // inside the tree for the next call.
                currentNode = null;
            }
            catch (LogException ex)
            {
                // Only LogException is converted, into a DataError whose text starts with "Error
                // adding XPath: "; other exceptions pass through unchanged.
                throw ExceptionFactory.ConvertException(ex, new ErrorReport(ErrorCode.DataError, 327684, "Error adding XPath: " + ex.GetFullMessage()));
            }
            finally
            {
                currentNode = null;
            }
        }

        /// <summary>
        /// Each root gets O() before the list is emptied; rootName becomes null and output.pv(0)
        /// runs.
        /// </summary>
        public void Clear()
        {
            {
                int index = 0;
                while (index < this.nodes.aR())
                {
                    JsonValueType node = (JsonValueType)this.nodes.V(index);
                    node.O();
                    index++;
                }
            }

            this.nodes.Clear();
            currentNode = null;
            this.rootName = null;
            output.pv(0);
        }

        /// <summary>
        /// Walks a path the same way AddXPath does but never creates nodes: it stops at the first
        /// missing root or child, or returns at an index not below j().n(), and calls O() on the
        /// node reached at the last segment.
        /// </summary>
        private void RemoveXPath(string path)
        {
            path = JsonDocument.ka(path);
            if (this.useRowWrapper)
            {
                path = StringUtil.WE(path, string.Concat(separator, "Row["), "[");
                // "[" + 0 + "]" builds "[0]", the same text AddXPath uses.
                path = StringUtil.WE(path, string.Concat(separator, "Row"), "["
                + 0
                 + "]");
            }

            {
                string[] parts = StringUtil.dl(path, false, separator, true);
                JsonValueType node = null;
                for (int partIndex = 0; partIndex < parts.Length; partIndex++)
                {
                    string part = parts[partIndex];
                    if (part.Equals(""))
                    {
                        continue;
                    }

                    if (part.IndexOf(separator) >= 0 && this.escapeSeparator && 
                    separator == '/')
                    {
                        part = StringUtil.WE(part, System.Convert.ToString(separator), "\\" + separator.ToString());
                    }

                    bool isLast = partIndex == parts.Length - 1;
                    string nodeName = GetNodeName(part);
                    int[] noIndex = new int[1];
                    noIndex[0] = - 1;
                    int[] indexes = noIndex;
                    if (part.IndexOf('[') > 0)
                    {
                        indexes = ParseIndexes(part);
                    }

                    if (ReferenceEquals(node, null))
                    {
                        IEnumerator nodeEnumerator = this.nodes.GetEnumerator();
                        try
                        {
                            while (nodeEnumerator.MoveNext())
                            {
                                object candidate = nodeEnumerator.Current;
                                if (((JsonValueType)candidate).r().Equals(nodeName))
                                {
                                    node = (JsonValueType)candidate;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            IDisposable disposable = nodeEnumerator as IDisposable;
                            if (!ReferenceEquals(disposable, null)) disposable.Dispose();
                        }

                        if (ReferenceEquals(node, null))
                        {
                            break;
                        }
                    }

                    else
                    {
                        bool found = false;
                        int foundIndex = - 1;
                        {
                            int childIndex = 0;
                            while (!found && childIndex < node.j().n())
                            {
                                if (node.f(childIndex).r().Equals(nodeName))
                                {
                                    found = true;
                                    foundIndex = childIndex;
                                }

                                childIndex++;
                            }
                        }

                        if (!found)
                        {
                            break;
                        }

                        node = node.f(foundIndex);
                    }

                    // Each index level descends one more entry, e.g. "a[1][0]" moves to entry 1 of
                    // a and then entry 0 of that.
                    if (indexes[0] >= 0)
                    {
                        {
                            int level = 0;
                            while (level < indexes.Length)
                            {
                                if (indexes[level] < node.j().n())
                                {
                                    node = node.f(indexes[level]);
                                }

                                else
                                {
                                    return;
                                }

                                level++;
                            }
                        }
                    }

                    if (isLast)
                    {
                        node.O();
                    }
                }
            }
        }

        /// <summary>
        /// Copies parsed JSON into the tree. Token type 1 is walked by position into target[i],
        /// type 0 by member name into target plus separator plus name; scalars go to AddXPath with
        /// MapTokenType and nested items recurse. An item with no entries is stored as a literal
        /// "[]" or "{}", which AddXPath keeps as text.
        /// </summary>
        private void AddJsonNode(JsonParserAdapter parser, string basePath, string target)
        {
            string currentPath = basePath;
            parser.SetCurrentTag(currentPath);
            {
                int count = parser.GetItemCount();
                if (count == 0)
                {
                    if (parser.GetTokenType() == 1)
                    {
                        AddXPathValue(target, "[]");
                    }

                    else if (parser.GetTokenType() == 0)
                    {
                        AddXPathValue(target, "{}");
                    }
                }

                else
                {
                    int index = 0;
                    while (index < count)
                    {
                        if (parser.GetTokenType() == 1)
                        {
                            // The path is extended per item and restored to basePath after it, so
                            // items never stack up; base "$" with index 2 selects "$.[2]".
                            currentPath = currentPath + ".[" + index + "]";
                            parser.SetCurrentTag(currentPath);
                            if (parser.GetTokenType() == 1 || parser.GetTokenType() == 0)
                            {
                                AddJsonNode(parser, currentPath, target + "[" + index + "]");
                            }

                            else
                            {
                                AddXPath(target + "[" + index + "]", parser.GetErrorText(), MapTokenType(parser.GetTokenType()));
                            }
                        }

                        else if (parser.GetTokenType() == 0)
                        {
                            // An object item is first selected by position, then the path is
                            // rebuilt from GetPath, and StringUtil.V on separator supplies the
                            // name of the target segment.
                            parser.SetCurrentTag(currentPath + ".[" + index + "]");
                            currentPath = currentPath + "." + parser.GetPath();
                            string name = global::StringUtil.V(parser.GetPath(), separator, true);
                            if (parser.GetTokenType() == 1 || parser.GetTokenType() == 0)
                            {
                                AddJsonNode(parser, currentPath, target + separator + name);
                            }

                            else
                            {
                                AddXPath(target + separator + name, parser.GetErrorText(), MapTokenType(parser.GetTokenType()));
                            }
                        }

                        currentPath = basePath;
                        parser.SetCurrentTag(currentPath);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Maps parser token types 3, 4, 5 and 2 to value types R, x, amj and ami; any other type
        /// gives amh, the one type AddXPath may treat as JSON.
        /// </summary>
        private int MapTokenType(int tokenType)
        {
            int valueType;
            switch (tokenType)
            {
                case 3:
                    {
                        valueType = JsonValueTypes<JsonValueType>.R;
                        break;
                    }

                case 4:
                    {
                        valueType = JsonValueTypes<JsonValueType>.x;
                        break;
                    }

                case 5:
                    {
                        valueType = JsonValueTypes<JsonValueType>.amj;
                        break;
                    }

                case 2:
                    {
                        valueType = JsonValueTypes<JsonValueType>.ami;
                        break;
                    }

                default:
                    {
                        valueType = JsonValueTypes<JsonValueType>.amh;
                        break;
                    }
            }

            return valueType;
        }

        /// <summary>
        /// Appends fillers of nodeType with empty name, null value and type amj until node.j().n()
        /// reaches count; a node already at count or above gets none, and 1 entry with count 3 gets
        /// two.
        /// </summary>
        private void PadChildren(JsonValueType node, int count, int nodeType)
        {
            int index = node.j().n();
            while (index < count)
            {
                JsonValueType filler = new JsonValueType(nodeType, "", (string)null, JsonValueTypes<
                JsonValueType>.amj);
                node.b(filler);
                index++;
            }
        }

        /// <summary>
        /// Turns currentNode into type o when it is not one: a type-n node's value and type move
        /// into a new first entry, otherwise a new Y entry is built from currentNode.j() before O()
        /// runs. It then descends one level per index, padding so each index exists, and leaves
        /// currentNode on the deepest element.
        /// </summary>
        private void AddIndexedNode(int[] indexes, bool isLast, int nodeType, string nodeValue, int valueType)
        {
            JsonValueType node = null;
            if (currentNode.c() != JsonValueTypes<JsonValueType>.o)
            {
                if (currentNode.c() == JsonValueTypes<JsonValueType>.n)
                {
                    node = new JsonValueType(JsonValueTypes<JsonValueType>.n, "", currentNode.w(), currentNode.G());
                }

                else
                {
                    node = new JsonValueType(JsonValueTypes<JsonValueType>.Y, "", "", JsonValueTypes<
                    JsonValueType>.amh, currentNode.j());
                }

                currentNode.V(JsonValueTypes<JsonValueType>.o);
                currentNode.O();
                currentNode.b(node);
                node = null;
            }

            {
                int level = 0;
                while (level < indexes.Length)
                {
                    node = null;
                    if (isLast)
                    {
                        // Padding stops just below the index; the deepest level pads with n on the
                        // last segment and Y otherwise, upper levels use nodeType, e.g. index 2 on
                        // an empty entry adds two fillers so the new element lands at position 2.
                        this.PadChildren(currentNode, indexes[level], level == indexes.Length - 1 ? JsonValueTypes<JsonValueType>.n : nodeType);
                    }

                    else
                    {
                        this.PadChildren(currentNode, indexes[level], level == indexes.Length - 1 ? JsonValueTypes<JsonValueType>.Y : nodeType);
                    }

                    // An index equal to the entry count after padding appends a new element; a
                    // smaller one reuses the element at that position.
                    if (indexes[level] == currentNode.j().n())
                    {
                        if (level == indexes.Length - 1)
                        {
                            if (isLast)
                            {
                                // A null value at the deepest level of the last segment is added
                                // only for type amj; otherwise nothing is appended and currentNode
                                // stays on the parent.
                                if (nodeValue != null || valueType == JsonValueTypes<
                                JsonValueType>.amj)
                                {
                                    node = new JsonValueType(JsonValueTypes<JsonValueType>.n, "", nodeValue, valueType);
                                }
                            }

                            else
                            {
                                node = new JsonValueType(JsonValueTypes<JsonValueType>.Y, "", "");
                            }
                        }

                        else
                        {
                            node = new JsonValueType(nodeType, "", "");
                        }

                        if (!ReferenceEquals(node, null))
                        {
                            currentNode.b(node);
                            currentNode = node;
                        }
                    }

                    else
                    {
                        currentNode = currentNode.f(indexes[level]);
                        if (level == indexes.Length - 1)
                        {
                            if (isLast)
                            {
                                // A reused element takes the value only when its j().n() is 0, so
                                // existing entries are kept.
                                if (currentNode.j().n() == 0)
                                {
                                    currentNode.V(JsonValueTypes<JsonValueType>.n);
                                    currentNode.D(nodeValue);
                                    currentNode.s(valueType);
                                }
                            }

                            else
                            {
                                currentNode.V(JsonValueTypes<JsonValueType>.Y);
                            }
                        }

                        else
                        {
                            // Upper index levels are forced to type o so the next index can
                            // descend into them.
                            currentNode.V(JsonValueTypes<JsonValueType>.o);
                        }
                    }

                    level++;
                }
            }
        }

        /// <summary>
        /// Each piece StringUtil.Wk returns for ']' is read from just after its '[' with
        /// StringUtil.Tp, and any piece that fails raises a DataError naming the XPath. A part
        /// without ']' gives {-1}, the no-index marker that callers test as indexes[0] &gt;= 0.
        /// </summary>
        private int[] ParseIndexes(string part)
        {
            int[] indexes;
            if (part.IndexOf(']') > 0)
            {
                string[] segments = StringUtil.Wk(part, true, ']');
                indexes = new int[segments.Length];
                {
                    int index = 0;
                    while (index < segments.Length)
                    {
                        try
                        {
                            int start = segments[index].IndexOf('[');
                            indexes[index] = StringUtil.Tp(segments[index].Substring(start + 1));
                        }
                        catch (Exception)
                        {
                            throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.DataError, 
                            327684, "Illegal XPath, predicate only supports indicies. XPath=" + part));
                        }

                        index++;
                    }
                }
            }

            else
            {
                int[] noIndex = new int[1];
                noIndex[0] = - 1;
                indexes = noIndex;
            }

            int[] result = indexes;
            return result;
        }

        /// <summary>
        /// A part with a '[' goes through StringHelper.b up to that bracket; a part without one is
        /// returned whole.
        /// </summary>
        private string GetNodeName(string part)
        {
            int bracket = part.IndexOf('[');
            string name;
            if (bracket >= 0)
            {
                name = StringHelper.b(part, 0, bracket);
            }

            else
            {
                name = part;
            }

            return name;
        }

        public override string ToString()
        {
            // output.pv(0) runs at the start of every call, before any root is written.
            output.pv(0);
            if (this.quoteChar == '"')
            {
                {
                    int index = 0;
                    while (index < this.nodes.aR())
                    {
                        JsonValueType node = (JsonValueType)this.nodes.V(index);
                        ApplyQuoteChar(node);
                        node.e("", output, prettyPrint);
                        index++;
                    }
                }
            }

            else
            {
                {
                    int index = 0;
                    while (index < this.nodes.aR())
                    {
                        JsonValueType node = (JsonValueType)this.nodes.V(index);
                        node.t(this.quoteChar);
                        node.e("", output, prettyPrint);
                        index++;
                    }
                }
            }

            string text = output.ToString();
            string result;
            // An output that is exactly "[]" or "{}" is returned as "".
            if ("[]".Equals(text) || "{}".Equals(text))
            {
                result = "";
            }

            else
            {
                result = text;
            }

            return result;
        }

        /// <summary>
        /// Sets t on the node and then recurses into every entry of j(), depth first, so every
        /// descendant gets the same quote character.
        /// </summary>
        private void ApplyQuoteChar(JsonValueType node)
        {
            node.t(this.quoteChar);
            IEnumerator children = node.j().GetEnumerator();
            try
            {
                while (children.MoveNext())
                {
                    JsonValueType child = (JsonValueType)children.Current;
                    ApplyQuoteChar(child);
                }
            }
            finally
            {
                IDisposable disposable = children as IDisposable;
                if (!ReferenceEquals(disposable, null)) disposable.Dispose();
            }
        }
    }
}
