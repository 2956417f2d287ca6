/*
 * Turns a streamed JSON response into table rows. Characters arrive through the ICharSink methods,
 * go to ParseChars and then to the reader, and the property, structural and end callbacks track
 * the current path in textBuffer. Values under currentPath feed pathWriter and, at valueName,
 * become column names; values under rootPath feed rowWriter as indexed cells. FlushPathRows and
 * FlushDataRows turn writer contents into rows from resultFactory, and data rows leave only once
 * rowComplete is set. An exception inside a callback is stored in base.f instead of thrown, and
 * every later callback returns at once while it is set.
 */
using System;
namespace Archiving {
    internal class JsonTableReader : JsonParserBase, ICharSink, IJsonHandler
    {
        public static string ColumnNameKey = "columnname";
        public static int DefaultIndex = 0;
        /// <summary>
        /// rowMode becomes RowState only when a row opens before rowComplete is set; FlushDataRows
        /// then attaches a column-name-to-position map to every row it emits.
        /// </summary>
        public static int RowState = 1;
        /// <summary>
        /// Column names gathered at valueName during discovery; a name's position is the column
        /// index used for completed rows and the upper bound checked in AddValue.
        /// </summary>
        protected internal ValueList<string> columnNames;
        /// <summary>
        /// Discovery path; when a non-value end at this path finds no names yet and pathWriter.A()
        /// false, it is cut at its last '/' through StringHelper.b and restarted on pathWriter.
        /// </summary>
        protected internal string currentPath;
        /// <summary>
        /// Path whose values are taken as column names instead of cell values in AddValue.
        /// </summary>
        protected internal string valueName;
        /// <summary>
        /// Path that marks a row container; an opening bracket matching it starts rowWriter on that
        /// path.
        /// </summary>
        protected internal string rootPath;
        /// <summary>
        /// When set, only values at this path advance columnIndex, and an object closing inside a
        /// row pads null cells instead of ending the row.
        /// </summary>
        protected internal string columnKey;
        /// <summary>
        /// Path-to-alias map from SetColumnAliases; AddValue checks it before row cells, so an
        /// aliased path is written under its alias rather than as an indexed cell.
        /// </summary>
        protected internal ConnectionSettings columnAliases;
        /// <summary>
        /// Consulted only when useIdMap is set; a discovered name found here is replaced by its
        /// entry before being stored.
        /// </summary>
        protected internal ConnectionSettings idMap;
        private string columnNameField;
        /// <summary>
        /// Joined with ':' to a discovered name when no id mapping applies, e.g. prefix "t" and
        /// name "id" give "t:id".
        /// </summary>
        private string namePrefix;
        protected internal bool ignoreCase;
        /// <summary>
        /// Holds discovery output under currentPath; FlushPathRows drains it whenever its V()
        /// holds.
        /// </summary>
        protected internal JsonOutputWriter pathWriter;
        /// <summary>
        /// Holds row cells under rootPath; FlushDataRows drains it, but only after rowComplete is
        /// set.
        /// </summary>
        protected internal JsonOutputWriter rowWriter;
        /// <summary>
        /// Value text from the last property callback, held until OnEndToken stores it; structural
        /// tokens and each stored value clear it.
        /// </summary>
        protected internal string pendingValue;
        private ContainerStack containerStack;
        /// <summary>
        /// Name for the next value pushed onto containerStack; OnEndToken clears it in a finally
        /// block, so it never outlives one end token.
        /// </summary>
        private string pendingPropertyName;
        /// <summary>
        /// Current path text; every decision in the callbacks reads it back with ToString, and
        /// tokens other than { and [ are handed to textBuffer.b.
        /// </summary>
        protected internal global::StringUtil textBuffer;
        protected internal bool hasColumnAliases;
        protected internal bool useIdMap;
        private bool repeatPath;
        private int rowMode;
        /// <summary>
        /// Once set, the column set is fixed: AddValue writes cells under the collected names with
        /// a bounds check, and FlushDataRows may emit rows.
        /// </summary>
        protected internal bool rowComplete;
        /// <summary>
        /// Position of the current cell in a row; a closing row sets it to -1 so the next increment
        /// yields 0.
        /// </summary>
        protected internal int columnIndex;
        /// <summary>
        /// Reader position taken when a row root opens, lowered by one more for an object;
        /// reader.ReadInt at this position bounds the null-padding loop in OnEndToken.
        /// </summary>
        internal int lastDepth;
        /// <summary>
        /// When set, row roots go through ResolveRootName and columnKey is matched with
        /// StringUtil.iW instead of StringUtil.L.
        /// </summary>
        internal bool hasColumnPrefix;
        /// <summary>
        /// Caches only paths that resolved to rootPath; paths resolving to "" are looked up again
        /// each time.
        /// </summary>
        protected internal ConnectionSettings resolvedNameCache;
        /// <summary>
        /// Set only when an array opens and cleared by property names, other tokens and end
        /// handling; the row-ending steps for pathWriter and rowWriter require it.
        /// </summary>
        protected internal bool rowStarted;
        /// <summary>
        /// Builds each output row; with no resultHandler the row is finished with YE, otherwise the
        /// handler receives the factory.
        /// </summary>
        protected internal IConnectionContext resultFactory;
        protected internal JsonParserAdapter reader;
        protected internal ResultHandler resultHandler;
        /// <summary>
        /// Describe the token of the current OnStructuralToken call; both are cleared at its start.
        /// </summary>
        protected internal bool isObject;
        protected internal bool isArray;

        /// <summary>
        /// e() and n() run before every chunk. A failure whose StringUtil.Bl text contains "Invalid
        /// JSON" becomes a DataError report carrying that text as its one argument; any other
        /// failure is wrapped by ExceptionFactory.
        /// </summary>
        public void ParseChars(char[] buffer, int offset, int count)
        {
            e();
            n();
            try
            {
                reader.FeedChars(buffer, offset, count);
            }
            catch (Exception ex)
            {
                bool notJson = !StringUtil.Bl(ex).Contains("Invalid JSON");
                // notJson is false only when the marker text is present, so this branch handles
                // parse failures alone.
                if (!notJson)
                {
                    ErrorCode category = ErrorCode.DataError;
                    int code = 327685;
                    string message = "{0} Expected json, but could not parse the response.";
                    object[] args = new object[1];
                    args[0] = StringUtil.Bl(ex);
                    throw ErrorMessageProvider.CreateException(category, code, message, args);
                }

                throw ExceptionFactory.WrapException(ex);
            }
        }

        /// <summary>
        /// Reached through FinishInput after the last chunk; rowWriter.t runs before e.
        /// </summary>
        public void Finish()
        {
            rowWriter.t();
            e();
        }

        public virtual void SetColumnAliases(ConnectionSettings aliases)
        {
            // The stored map comes from base.di with base.p and ignoreCase, but hasColumnAliases
            // is judged on the argument itself, so a null argument or one whose al() is not above
            // 0 turns alias handling off.
            columnAliases = base.di(aliases, base.p, ignoreCase);
            hasColumnAliases = aliases != null && aliases.al() > 0;
        }

        public virtual void OnPropertyName(string text)
        {
            {
                bool skip;
                // A stored error from an earlier callback stops all further processing; failures
                // below are stored in base.f the same way.
                if (!ReferenceEquals(base.f, null)) return;
                try
                {
                    // Token type 5 gives a null value, type 2 passes the text through
                    // StringUtil.WR with true, and any other type keeps the text unchanged.
                    skip = !(reader.GetTokenType() == 5);
                    if (!skip)
                    {
                        pendingValue = null;
                    }

                    else
                    {
                        skip = !(reader.GetTokenType() == 2);
                        if (!skip)
                        {
                            pendingValue = StringUtil.WR(text, true);
                        }

                        else
                        {
                            pendingValue = text;
                        }
                    }

                    // The name is kept for containerStack only while containerStack.q() is false.
                    skip = containerStack.q();
                    if (!skip)
                    {
                        pendingPropertyName = text;
                    }

                    // A property name clears rowStarted, so a later close does not take the
                    // row-ending steps that test it.
                    rowStarted = false;
                }
                catch (Exception ex)
                {
                    base.f = ex;
                }
            }
        }

        /// <summary>
        /// For { or [ it flushes pending output first, then decides whether the path opens
        /// discovery at currentPath or a row at rootPath, and records the container on
        /// containerStack when containerStack.q() is false; other tokens only go to textBuffer.b.
        /// </summary>
        public virtual void OnStructuralToken(string token)
        {
            {
                string path;
                bool skip;
                if (!ReferenceEquals(base.f, null)) return;
                rowStarted = false;
                try
                {
                    isObject = false;
                    isArray = false;
                    skip = !token.Equals("{");
                    if (!skip)
                    {
                        isObject = true;
                    }

                    else
                    {
                        skip = !token.Equals("[");
                        if (!skip)
                        {
                            isArray = true;
                        }

                        else
                        {
                            textBuffer.b(token);
                        }
                    }

                    skip = !isObject && !isArray;
                    if (!skip)
                    {
                        // Path rows are flushed unless pathWriter.A() holds or rowComplete is set;
                        // in that case data rows are flushed when rowWriter.A() is false.
                        skip = pathWriter.A() || rowComplete;
                        if (!skip)
                        {
                            FlushPathRows();
                        }

                        else
                        {
                            skip = rowWriter.A();
                            if (!skip)
                            {
                                FlushDataRows();
                            }
                        }

                        path = textBuffer.ToString();
                        // Before rowComplete, a path matching currentPath through StringUtil.L
                        // opens discovery; any other path, or every path once rowComplete is set,
                        // is tested against rootPath.
                        skip = rowComplete || !global::StringUtil.L(currentPath, path);
                        if (!skip)
                        {
                            pathWriter.b(path);
                        }

                        else
                        {
                            skip = !this.hasColumnPrefix;
                            if (!skip)
                            {
                                // With hasColumnPrefix the path becomes rootPath or "", so only
                                // paths that ResolveRootName accepts can match rootPath below.
                                path = ResolveRootName(path);
                            }

                            skip = !global::StringUtil.L(rootPath, path);
                            if (!skip)
                            {
                                rowWriter.b(path);
                                // lastDepth is the reader position minus one, and one less again
                                // for an object: position 4 gives 3 for [ and 2 for {.
                                lastDepth = reader.GetPosition() - 1;
                                skip = !isObject;
                                if (!skip)
                                {
                                    lastDepth--;
                                }

                                // An entry is pushed and columnIndex advanced only when
                                // containerStack.q() holds and JsonParserBase.U accepts the
                                // previous position.
                                skip = !containerStack.q() || !JsonParserBase.U(reader, reader.GetPosition() - 1);
                                if (!skip)
                                {
                                    containerStack.j(path);
                                    this.columnIndex++;
                                }

                                skip = rowComplete;
                                if (!skip)
                                {
                                    rowMode = RowState;
                                }
                            }
                        }

                        skip = !isArray;
                        if (!skip)
                        {
                            // rowStarted survives only until the next token, so it marks a close
                            // that follows an opening [.
                            rowStarted = true;
                        }

                        skip = containerStack.q();
                        if (!skip)
                        {
                            skip = !isArray;
                            if (!skip)
                            {
                                containerStack.M(JsonParserBase.dg(reader, reader.GetPosition() - 2, null));
                            }

                            else
                            {
                                skip = !isObject;
                                if (!skip)
                                {
                                    containerStack.G(JsonParserBase.dg(reader, reader.GetPosition() - 2, null));
                                }
                            }
                        }
                    }

                    // The held value is dropped after every structural token so it is never stored
                    // against the new path.
                    pendingValue = null;
                }
                catch (Exception ex)
                {
                    base.f = ex;
                }
            }
        }

        /// <summary>
        /// Updates containerStack for ], } or a value end, then either ends discovery or a row (on
        /// a close or at depth 0) and flushes, or counts the column, may narrow currentPath, and
        /// stores the value through AddCurrentValue.
        /// </summary>
        public virtual void OnEndToken(string token)
        {
            {
                bool isValue;
                int depth;
                Exception error;
                string path;
                bool added;
                if (!ReferenceEquals(base.f, null)) return;
                isValue = false;
                // depth is the reader position minus one; at 0 even a value takes the close branch
                // below, which ends with FlushDataRows.
                depth = reader.GetPosition() - 1;
                try
                {
                    try
                    {
                        if (!containerStack.q())
                        {
                            if (token.Equals("]"))
                            {
                                containerStack.j();
                                if (containerStack.f())
                                {
                                    AddValue(containerStack.e(), containerStack.L());
                                    containerStack.G();
                                    // Returning here still runs the finally block, but skips every
                                    // path and flush step for this token.
                                    return;
                                }
                            }

                            else if (token.Equals("}"))
                            {
                                containerStack.O();
                                if (containerStack.f())
                                {
                                    AddValue(containerStack.e(), containerStack.L());
                                    containerStack.G();
                                    return;
                                }
                            }

                            else if (StringUtil.lS(token) || (reader.GetTokenType() != 0 && reader.GetTokenType() != 1))
                            {
                                // A value end is pushed with the held property name only while
                                // containerStack.f() is false.
                                if (!containerStack.f())
                                {
                                    containerStack.q(token, pendingPropertyName);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        base.f = error;
                    }
                }

                finally
                {
                    // Cleared in finally so the name cannot carry over, even when the handling
                    // above throws or returns early.
                    pendingPropertyName = null;
                }

                path = textBuffer.ToString();
                if (token.Equals("}") || token.Equals("]") || depth == 0)
                {
                    try
                    {
                        // A close at the discovery path ends discovery: pathWriter.D runs,
                        // rowComplete is set and pathWriter.y runs when an array just opened,
                        // pathWriter still has rows and JsonParserBase.D rejects the depth, and
                        // then all path rows flush.
                        if (pathWriter.A() && global::StringUtil.L(path, pathWriter.f()))
                        {
                            pathWriter.D();
                            if (rowStarted && !pathWriter.A() && pathWriter.V() && !JsonParserBase.D(reader, depth))
                            {
                                rowComplete = true;
                                pathWriter.y();
                            }

                            FlushPathRows();
                            if (repeatPath)
                            {
                                if (JsonParserBase.U(reader, depth))
                                {
                                    pathWriter.b(path);
                                }

                                else
                                {
                                    rowComplete = true;
                                }
                            }
                        }

                        else if (rowWriter.A() && ((this.hasColumnPrefix && StringUtil.iW(rowWriter.f(), path + "/" + JsonParserBase.i, true)) || global::StringUtil.L(rowWriter.f(), path)))
                        {
                            // With a columnKey, closing an object inside the row does not end the
                            // row. It only pads null cells while columnIndex is below the count
                            // read at lastDepth.
                            if (StringUtil.lS(this.columnKey) || !token.Equals("}"))
                            {
                                // Without columnKey, or for a ], the row ends: columnIndex returns
                                // to -1 and rowWriter.y runs under the same rowStarted and depth
                                // test as discovery.
                                rowWriter.D();
                                this.columnIndex = - 1;
                                if (rowStarted && !rowWriter.A() && rowWriter.V() && !JsonParserBase.D(reader, depth))
                                {
                                    rowWriter.y();
                                }
                            }

                            else
                            {
                                // Pads with null cells up to the count at lastDepth: columnIndex 2
                                // with ReadInt 5 adds cells at indices 3, 4 and 5.
                                while (this.columnIndex < reader.ReadInt(lastDepth))
                                {
                                    this.columnIndex++;
                                    AddValue(this.columnKey, null);
                                }
                            }
                        }

                        else if (pathWriter.V())
                        {
                            FlushPathRows();
                        }

                        // When depth is 0, FlushDataRows runs, which emits nothing unless
                        // rowComplete is set.
                        rowStarted = false;
                        if (depth == 0)
                        {
                            FlushDataRows();
                            textBuffer.G();
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        base.f = error;
                    }
                }

                else
                {
                    // A value at the discovery path flushes and restarts pathWriter on the same
                    // path; inside a row with containerStack.q() or f() it only advances
                    // columnIndex.
                    if (StringUtil.lS(token))
                    {
                        isValue = true;
                        if (pathWriter.A() && global::StringUtil.L(path, pathWriter.f()))
                        {
                            try
                            {
                                pathWriter.D();
                                FlushPathRows();
                                pathWriter.b(path);
                            }
                            catch (Exception ex)
                            {
                                error = ex;
                                base.f = error;
                            }
                        }

                        else if (rowWriter.A() && (containerStack.q() || containerStack.f()))
                        {
                            this.columnIndex++;
                        }
                    }

                    else if (rowWriter.A() && !StringUtil.lS(this.columnKey))
                    {
                        // With a columnKey, only values matching it advance columnIndex; any other
                        // path calls textBuffer.G and returns without storing.
                        if (this.hasColumnPrefix && StringUtil.iW(this.columnKey, path, true))
                        {
                            this.columnIndex++;
                        }

                        else if (global::StringUtil.L(this.columnKey, path))
                        {
                            this.columnIndex++;
                        }

                        else
                        {
                            textBuffer.G();
                            return;
                        }
                    }

                    // At currentPath before rowComplete, discovery moves up one level while no
                    // names exist and pathWriter.A() is false; otherwise the column set is fixed
                    // by setting rowComplete.
                    if (!rowComplete && !isValue && global::StringUtil.L(path, currentPath))
                    {
                        if (!pathWriter.A() && columnNames.n() == 0)
                        {
                            currentPath = StringHelper.b(currentPath, 0, currentPath.LastIndexOf('/'));
                            pathWriter.b(currentPath);
                        }

                        else
                        {
                            rowComplete = true;
                        }
                    }

                    // Non-value ends with token type 1 or 0 are not stored; every other end goes
                    // through AddCurrentValue, and a stored value calls containerStack.G when
                    // containerStack.q() is false.
                    if (!(isValue) && (reader.GetTokenType() == 1 || reader.GetTokenType() == 0))
                    {
                        textBuffer.G();
                    }

                    else
                    {
                        try
                        {
                            added = this.AddCurrentValue();
                            if (added && !containerStack.q())
                            {
                                containerStack.G();
                            }
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                            base.f = error;
                        }

                        pendingValue = null;
                        // textBuffer.G is skipped only for a value whose reader.ReadText(depth) is
                        // "[".
                        if (!(isValue) || !reader.ReadText(depth).Equals("["))
                        {
                            textBuffer.G();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These handler callbacks are empty; only property names, structural tokens and end tokens
        /// drive the reader.
        /// </summary>
        public void OnIndexValue(int index, string value)
        {
        }

        public void OnRawText(string text)
        {
        }

        public void OnTextValue(string text)
        {
        }

        public void OnBeginDocument()
        {
        }

        public void OnEndDocument()
        {
        }

        protected internal virtual bool AddCurrentValue()
        {
            // Stores pendingValue under the path held in textBuffer and reports whether any branch
            // of AddValue took it.
            bool added = AddValue(textBuffer.ToString(), pendingValue);
            return added;
        }

        /// <summary>
        /// Routes one value by priority: discovery first when pathWriter.A() holds, then column
        /// aliases, then row cells; false means no branch applied, and OnEndToken then leaves
        /// containerStack alone.
        /// </summary>
        protected internal virtual bool AddValue(string path, string value)
        {
            string name;
            bool added;
            if (pathWriter.A())
            {
                if (global::StringUtil.L(valueName, path))
                {
                    // In discovery the name comes from pendingValue, not from the value argument,
                    // so AddValue calls with a null value still record the held text.
                    name = pendingValue;
                    if (useIdMap && idMap.ContainsKey(name)) name = (string)idMap.O(name);
                    else if (!StringUtil.lS(namePrefix))
                    {
                        name = namePrefix + ":" + name;
                    }

                    columnNames.Add(name);
                    pathWriter.e(path, columnNameField, name);
                    added = true;
                }

                else
                {
                    pathWriter.c(path, value);
                    added = true;
                }
            }

            else if (hasColumnAliases && columnAliases.ContainsKey(path))
            {
                rowWriter.e(path, (string)columnAliases.O(path), value);
                added = true;
            }

            else if (rowWriter.A() && (containerStack.q() || containerStack.f()))
            {
                if (!rowComplete)
                {
                    // Before rowComplete a cell is keyed by path and index, e.g. path "/r/v" with
                    // columnIndex 2 gives "/r/v[2]".
                    rowWriter.c(path + "[" + this.columnIndex + "]", value);
                }

                else
                {
                    // After rowComplete each cell needs a known column: columnIndex must be at
                    // least 0 and below columnNames.n(), so with 3 names only 0, 1 and 2 pass and
                    // anything else raises a DataError.
                    if (!(this.columnIndex >= 0 && this.columnIndex < columnNames.n()))
                    {
                        throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.DataError, 327685, "Invalid column index (" + this.columnIndex + ") for the identified columns (size = " + columnNames.n() + ")."));
                    }

                    if (this.hasColumnPrefix && !StringUtil.lS(this.columnKey))
                    {
                        // With hasColumnPrefix and a columnKey, the cell key is built from
                        // columnKey instead of the path, so differently prefixed paths share one
                        // column.
                        rowWriter.e(this.columnKey + "[" + this.columnIndex + "]", columnNames.w(this.columnIndex), value);
                    }

                    else
                    {
                        rowWriter.e(path + "[" + this.columnIndex + "]", columnNames.w(this.columnIndex), value);
                    }
                }

                added = true;
            }

            else
            {
                added = false;
            }

            return added;
        }

        /// <summary>
        /// Each round while pathWriter.V() holds takes a fresh row from resultFactory, fills it
        /// from pathWriter.y() and pathWriter.b(), and passes the factory to resultHandler.r or
        /// finishes it with YE.
        /// </summary>
        private void FlushPathRows()
        {
            while (pathWriter.V())
            {
                IConfigSource row = this.resultFactory.YB();
                row.pT(true);
                row.pS(pathWriter.y());
                row.pl(pathWriter.b());
                if (ReferenceEquals(resultHandler, null))
                {
                    this.resultFactory.YE();
                }

                else
                {
                    resultHandler.r(this.resultFactory);
                }
            }
        }

        private void FlushDataRows()
        {
            // Data rows stay in rowWriter until rowComplete is set, so discovery must finish
            // before any row leaves.
            if (!rowComplete) return;
            while (rowWriter.V())
            {
                IConfigSource row = this.resultFactory.YB();
                row.pT(true);
                row.pS(rowWriter.y());
                if (rowMode == RowState)
                {
                    // In RowState mode each row also gets a map from column name to position, e.g.
                    // names [a, b] give a with 0 and b with 1, and rowWriter.c receives the same
                    // map.
                    ConnectionSettings columns = new ConnectionSettings();
                    {
                        int index = 0;
                        while (index < columnNames.n())
                        {
                            columns.V(columnNames.w(index), index);
                            index++;
                        }
                    }

                    // Aliases are added only when rowWriter.b().al() exceeds the column count;
                    // with base.p set, alias names are lower-cased before the lookup.
                    if (hasColumnAliases && rowWriter.b().al() > columnNames.n())
                    {
                        ParamEnumerator aliases = columnAliases.aS();
                        while (aliases.aT())
                        {
                            string key = (string)aliases.aR();
                            string alias = (base.p) ? ((string)columnAliases.O(key)).ToLower() : (string)columnAliases.O(key);
                            if (rowWriter.b().ContainsKey(alias)) columns.V(alias, (int)rowWriter.b().O(alias));
                        }
                    }

                    row.pl(columns);
                    rowWriter.c(columns);
                }

                row.pl(rowWriter.b());

                if (ReferenceEquals(resultHandler, null))
                {
                    this.resultFactory.YE();
                }

                else
                {
                    resultHandler.y(this.resultFactory);
                }
            }
        }

        /// <summary>
        /// Returns rootPath for a path that StringUtil.iW matches against rootPath, unless rootPath
        /// ends with JsonParserBase.i and StringUtil.G rejects the pair; every other path gives "",
        /// and only rootPath results are cached.
        /// </summary>
        private string ResolveRootName(string path)
        {
            string resolved;
            if (resolvedNameCache.ContainsKey(path))
            {
                resolved = (string)resolvedNameCache.O(path);
            }

            else if (StringUtil.iW(rootPath, path, true))
            {
                if (!rootPath.EndsWith(JsonParserBase.i) || global::StringUtil.G(path, rootPath, ignoreCase))
                {
                    resolvedNameCache.V(path, rootPath);
                    resolved = rootPath;
                }

                else
                {
                    resolved = "";
                }
            }

            else
            {
                resolved = "";
            }

            return resolved;
        }

        public void WriteCharArray(char[] buffer)
        {
            // Both write entry points feed ParseChars; a whole array is passed as offset 0 and its
            // full length.
            this.ParseChars(buffer, 0, buffer.Length);
        }

        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            this.ParseChars(buffer, offset, count);
        }

        /// <summary>
        /// Closing does nothing; only FinishInput triggers Finish.
        /// </summary>
        public void CloseInput()
        {
        }

        public void FinishInput()
        {
            Finish();
        }
    }
}
