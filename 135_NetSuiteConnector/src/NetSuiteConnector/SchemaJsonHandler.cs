/*
 * Builds SchemaNode trees from JSON Schema documents delivered as token callbacks by the base
 * reader. OnStart fixes the root path. OnPropertyName opens a schema when the root is reached and
 * afterwards opens sections and entry nodes. OnValue buffers array elements. OnEndToken closes
 * entries, writes scalar keywords onto the pending node or the top frame's node, and attaches
 * finished nodes to their parent. A frame stack holds the enclosing nodes while sectionName and
 * sectionKind track which keyword collection children go to, and depth tables decide when keys
 * under properties or dependentSchemas are read as nested nodes.
 */
namespace NetSuiteConnector
{
    using System;

    /// <summary>
    /// Every callback reads and writes the shared fields below instead of passing state along. The
    /// callbacks must therefore arrive in document order from the token source created in the
    /// constructor, and the order of steps inside each override matters.
    /// </summary>
    internal class SchemaJsonHandler : JsonTokenReader
    {
        /// <summary>
        /// Finished schema roots, in the order they completed. A node is added when the root
        /// keyword closes, or when a new schema starts while an earlier node is still pending.
        /// </summary>
        private ItemList2<SchemaNode> completedSchemas = new ItemList2<SchemaNode>();

        /// <summary>
        /// Entry being filled between its key and its closing token. While this is null, ApplyValue
        /// writes values to the top frame's node instead, so clearing it redirects later values.
        /// </summary>
        private SchemaNode currentNode;

        /// <summary>
        /// Keys that never become a node's Name outside nested mode. This way a keyword such as
        /// title or type opening an entry leaves the entry unnamed.
        /// </summary>
        private ItemList2<string> reservedKeywords = new ItemList2<string>();

        /// <summary>
        /// Array elements collected by OnValue. They are consumed and reset to null by whichever
        /// key ends the array: type, required, a dependentRequired entry or an extra value.
        /// </summary>
        private ItemList2<string> pendingValues;

        /// <summary>
        /// Keywords whose scalar values go into ConstraintValues. Outside nested mode, a new node
        /// started by one of them takes the path of the entry that contains it.
        /// </summary>
        private ItemList2<string> constraintKeywords = new ItemList2<string>();

        /// <summary>
        /// Kind of the token before the most recent end token: ObjectEnd, ArrayEnd or Scalar.
        /// HandlePropertyName reads it to tell whether an allOf/anyOf/oneOf element has just
        /// closed.
        /// </summary>
        private int lastTokenKind;

        /// <summary>
        /// Refreshed from the base PathBuilder at the start of every name and end callback. It is
        /// compared against section and node paths with EndsWith and Equals.
        /// </summary>
        private string currentPath;

        /// <summary>
        /// Stack of enclosing nodes. Each frame keeps the sectionName that was active when it was
        /// pushed, which becomes current again when the pushed section ends.
        /// </summary>
        private IntStack<ParseFrame> frames = new IntStack<ParseFrame>();

        /// <summary>
        /// Collects the entries of the current dependentRequired block. It is handed to the frame
        /// by reference and replaced with a new table once the block ends.
        /// </summary>
        private LookupTable<string, ItemList2<string>> dependentRequired = new LookupTable<string, ItemList2<string>>();

        /// <summary>
        /// Path at which a schema starts. It is set once per OnStart call.
        /// </summary>
        private string rootPath = "";

        /// <summary>
        /// Keyword of the section whose entries are being read. It is set to "root" when a schema
        /// starts and replaced as sections open and close.
        /// </summary>
        private string sectionName = "";

        /// <summary>
        /// Last name or end token seen inside a schema. It is used for checks against "{" and "}"
        /// before being overwritten.
        /// </summary>
        private string previousToken = "";

        /// <summary>
        /// Set while one schema is open. When it is false, names only reach TryStartSchema and end
        /// tokens only reach the base reader.
        /// </summary>
        private bool inSchema = false;

        /// <summary>
        /// Kind of the token being handled, as returned by GetKeywordKind. It is -1 for keys that
        /// are not recognised keywords.
        /// </summary>
        private int currentKind = -1;

        /// <summary>
        /// Kind of sectionName. AttachNode uses it to choose which collection of the parent
        /// receives a finished node, and HandleEndToken uses it to choose a branch.
        /// </summary>
        private int sectionKind = -1;

        /// <summary>
        /// When true, keys below a properties or dependentSchemas block are treated as entries
        /// rather than as new sections. UpdateNestedMode recomputes it before every name and end
        /// token is handled.
        /// </summary>
        private bool nestedMode = false;

        /// <summary>
        /// Object depth counted from "{" and "}" tokens. It starts at -1, so the first "{" makes it
        /// 0.
        /// </summary>
        private int depth = -1;

        /// <summary>
        /// Depths at which nested properties/dependentSchemas blocks began. Entries above the
        /// current depth are removed when an object closes.
        /// </summary>
        private ItemList2<int> nestedDepths = new ItemList2<int>();

        /// <summary>
        /// Path at which each nested block began, mapped to its depth. IsNestedAtDepth looks up the
        /// longest recorded path that is a prefix of currentPath.
        /// </summary>
        private LookupTable<string, int> nestedPaths = new LookupTable<string, int>();

        /// <summary>
        /// The token source comes from TokenSourceFactory and is passed to the base reader.
        /// </summary>
        public SchemaJsonHandler() : base(new TokenSourceFactory().Create())
        {
        }

        public override void OnStart(ItemList<string> paths)
        {
            base.OnStart(paths);
            // With no path, the root defaults to "/json/$jsonSchema". With exactly one path, that
            // path is the root. Two or more paths throw before rootPath is changed.
            bool check = !(paths.Count() == 0);
            if (!check)
            {
                rootPath = "/json/$jsonSchema";
            }
            else
            {
                check = paths.Count() <= 1;
                if (!check)
                {
                    throw new ConnectorException2("JsonSchemaReader", "Only 1 repeat xPath supported!");
                }

                rootPath = paths.ItemAt(0);
            }

            // The keyword lists are empty until this runs, so OnStart must come before any other
            // callback. Each call appends the keywords again.
            InitKeywords();
        }

        public override void OnPropertyName(string name)
        {
            base.OnPropertyName(name);
            // The path is read after the base call has processed the name, so it reflects this
            // key.
            currentPath = this.PathBuilder.ToString();
            currentKind = this.GetKeywordKind(name);
            // Depth is updated before the schema checks because UpdateNestedMode and
            // IsNestedAtDepth compare the depth tables against it.
            TrackDepth(currentKind);
            bool check = inSchema;
            if (!check)
            {
                TryStartSchema(name);
            }
            else
            {
                HandlePropertyName(name);
            }

            // This is updated last, so HandlePropertyName and TryStartSchema still see the token
            // that came before this name.
            previousToken = name;
        }

        public override void OnValue(string value)
        {
            base.OnValue(value);
            // Values seen before a schema starts are passed to the base reader only.
            bool check = inSchema;
            if (!check)
            {
            }
            else
            {
                // Only values whose innermost open token is "[" are buffered. A single value stays
                // in base.CurrentValue and is read when its key ends. For example, "required":
                // ["a","b"] leaves pendingValues holding a and b.
                check = !TokenStack.ItemAt(TokenStack.Size() - 1).Equals("[");
                if (!check)
                {
                    check = !(pendingValues == null);
                    if (!check)
                    {
                        pendingValues = new ItemList2<string>();
                    }

                    pendingValues.Add(base.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Tokens outside a schema only reach the base handler, so previousToken and lastTokenKind
        /// only advance while inSchema is set.
        /// </summary>
        public override void OnEndToken(string token)
        {
            // The path is captured before base.OnEndToken runs, so HandleEndToken compares against
            // the path as it stood at this token.
            currentPath = this.PathBuilder.ToString();
            currentKind = this.GetKeywordKind(token);
            TrackDepth(currentKind);
            bool check = inSchema;
            if (!check)
            {
                base.OnEndToken(token);
            }
            else
            {
                // HandleEndToken runs before the base call. lastTokenKind is then computed from
                // previousToken before previousToken is replaced, so it describes the token before
                // this one.
                HandleEndToken(token);
                base.OnEndToken(token);
                lastTokenKind = GetLastTokenKind();
                previousToken = token;
            }
        }

        /// <summary>
        /// Classifies previousToken: "}" gives ObjectEnd, "]" gives ArrayEnd, and anything else
        /// gives Scalar.
        /// </summary>
        private int GetLastTokenKind()
        {
            int kind;
            bool check = !this.IsObjectEnd(previousToken);
            if (!check)
            {
                kind = NodeKinds<KindTag>.ObjectEnd;
            }
            else
            {
                check = !StringUtil2.AreEqual(previousToken, "]");
                if (!check)
                {
                    kind = NodeKinds<KindTag>.ArrayEnd;
                }
                else
                {
                    kind = NodeKinds<KindTag>.Scalar;
                }
            }

            return kind;
        }

        protected internal override void OnDocumentEnd()
        {
        }

        /// <summary>
        /// Decides whether a key opens a new section, starts an entry in the current section, or
        /// switches to a dependentRequired block. Opening a section pushes the node built so far as
        /// a frame, so the section's children are later attached to it by AttachNode.
        /// </summary>
        private void HandlePropertyName(string name)
        {
            UpdateNestedMode();
            // A properties or container keyword outside nested mode opens a section. Every other
            // key is either an entry of the current section or a value key.
            bool check = currentKind != KindProperties && !IsContainerKind(currentKind) || this.nestedMode;
            if (!check)
            {
                // The first properties/dependentSchemas key at a depth not yet recorded turns on
                // nested mode and records depth + 1 and this path. For example, at depth 1 with
                // nestedDepths empty, 2 is added and currentPath is mapped to 2.
                check = !IsNestingKind() || nestedDepths.Contains(depth);
                if (!check)
                {
                    this.nestedMode = true;
                    nestedDepths.Add(depth + 1);
                    RememberNestedPath(depth + 1);
                }

                // If the top frame belongs to a different section, push the pending node, or an
                // empty one when none is pending. If the top frame already belongs to this
                // section, push only when a node is pending, so repeated keywords in one section
                // do not stack empty frames.
                check = frames.Count() != 0 && frames.Peek().GetPath().Equals(this.sectionName);
                if (!check)
                {
                    frames.Push(new ParseFrame(this.sectionName, currentNode != null ? currentNode : new SchemaNode()));
                    // The pushed node now lives in the frame. Clearing currentNode sends later
                    // values to the frame until a new entry starts.
                    currentNode = null;
                }
                else
                {
                    check = !frames.Peek().GetPath().Equals(this.sectionName) || currentKind != KindProperties && !IsContainerKind(currentKind) || currentNode == null;
                    if (!check)
                    {
                        frames.Push(new ParseFrame(this.sectionName, currentNode));
                        currentNode = null;
                    }
                }

                // The key becomes the new section, so the entries that follow are matched against
                // sectionName + "/" + key.
                this.sectionName = name;
                sectionKind = this.GetKeywordKind(this.sectionName);
            }
            else
            {
                // A key directly under the section starts an entry. Such a key has a path ending
                // in section/key, with an empty key compared as the segment ~empty~. The exception
                // is when depth - 1 is the recorded nested depth for the longest matching nested
                // path.
                check = !currentPath.EndsWith(this.sectionName + "/" + (StringUtil2.IsNullOrEmptyText(name) ? "~empty~" : name)) || this.IsNestedAtDepth(depth - 1);
                if (!check)
                {
                    // A node is created only when none is pending. In allOf/anyOf/oneOf, a node
                    // starts only right after "{" or after an object has closed, so keys inside
                    // one element do not each start their own node.
                    check = currentNode != null || IsCombinatorKind(sectionKind) && (!this.IsObjectStart(previousToken) && !(lastTokenKind == NodeKinds<KindTag>.ObjectEnd));
                    if (!check)
                    {
                        currentNode = new SchemaNode();
                        // For a constraint keyword outside nested mode, the node takes the path up
                        // to the first "/keyword" segment, which is the element that holds it. For
                        // example, "/json/$jsonSchema/anyOf/type" gives "/json/$jsonSchema/anyOf".
                        currentNode.Path = constraintKeywords.Contains(name) && !this.nestedMode ? StringUtil3.Substring(currentPath, 0, currentPath.IndexOf("/" + name)) : currentPath;
                        check = this.reservedKeywords.Contains(name) && !this.nestedMode;
                        if (!check)
                        {
                            currentNode.Name = name;
                        }
                    }
                }
                else
                {
                    // A dependentRequired key that is not a direct entry becomes the section, so
                    // the entries below it go to the dependentRequired table.
                    check = !(currentKind == KindDependentRequired);
                    if (!check)
                    {
                        this.sectionName = name;
                        sectionKind = this.GetKeywordKind(this.sectionName);
                    }
                }
            }
        }

        /// <summary>
        /// Routes each closing key or bracket inside a schema. Closing a properties or container
        /// section attaches the pending node or frame and restores the outer section. Closing an
        /// entry attaches its node. Closing a dependentRequired block or one of its entries updates
        /// the table. Closing the root ends the schema. Everything else is written as a value.
        /// </summary>
        private void HandleEndToken(string token)
        {
            UpdateNestedMode();
            bool check = sectionKind != KindProperties && !IsContainerKind(sectionKind);
            if (!check)
            {
                // The section keyword itself is closing outside nested mode. AttachNode runs
                // first, then sectionName and sectionKind are restored from the frame that is now
                // on top.
                check = currentKind != sectionKind || this.nestedMode;
                if (!check)
                {
                    AttachNode(token);
                    check = !(sectionKind == currentKind);
                    if (!check)
                    {
                        // AttachNode may have popped a frame, so the top is now the parent. Its
                        // Path is the section that was active when that frame was pushed.
                        this.sectionName = frames.Peek().GetPath();
                        sectionKind = this.GetKeywordKind(this.sectionName);
                    }
                }
                else
                {
                    // An entry closes when its path ends with section/token, the token is not a
                    // container keyword, and it is not a value keyword whose preceding token was
                    // something other than "}". In nested mode, every end token takes this path.
                    check = (!currentPath.EndsWith(this.sectionName + "/" + (StringUtil2.IsNullOrEmptyText(token) ? "~empty~" : token)) || IsContainerKind(currentKind) || this.IsValueKeyword(token) && !this.IsObjectEnd(previousToken)) && !this.nestedMode;
                    if (!check)
                    {
                        check = !(currentKind == KindRef);
                        if (!check)
                        {
                            // Ref is set before attaching because AttachNode clears currentNode
                            // afterwards.
                            currentNode.Ref = this.ResolveRef();
                        }

                        AttachNode(token);
                        currentNode = null;
                    }
                    else
                    {
                        // Inside allOf/anyOf/oneOf, a key closes the element when the pending node
                        // sits at this path. Otherwise, if the top frame is itself a combinator
                        // element at this path, that frame is closed under the section name. In
                        // any other case the key is an ordinary value.
                        check = !IsCombinatorKind(sectionKind);
                        if (!check)
                        {
                            check = currentNode == null || !currentNode.Path.Equals(currentPath);
                            if (!check)
                            {
                                AttachNode(token);
                            }
                            else
                            {
                                check = frames.Count() == 0 || !IsCombinatorKind(this.GetKeywordKind(frames.Peek().Label)) || !frames.Peek().Node.Path.Equals(currentPath);
                                if (!check)
                                {
                                    AttachNode(this.sectionName);
                                }
                                else
                                {
                                    ApplyValue(token);
                                }
                            }
                        }
                        else
                        {
                            ApplyValue(token);
                        }
                    }
                }
            }
            else
            {
                // A dependentRequired section collects entries until its own keyword closes.
                check = !(sectionKind == KindDependentRequired);
                if (!check)
                {
                    check = !(currentKind == sectionKind);
                    if (!check)
                    {
                        // The dependentRequired table of this block is attached to the frame node,
                        // and a new table is started for the next block.
                        frames.Peek().SetCollectedItems(dependentRequired);
                        dependentRequired = new LookupTable<string, ItemList2<string>>();
                        this.sectionName = frames.Peek().GetPath();
                        sectionKind = this.GetKeywordKind(this.sectionName);
                    }
                    else
                    {
                        // Each entry directly under the block maps its key to the array OnValue
                        // collected. For example, "a": ["b","c"] stores a → [b, c]. The buffer is
                        // then dropped so the next entry starts empty.
                        check = !currentPath.EndsWith(this.sectionName + "/" + token);
                        if (!check)
                        {
                            dependentRequired.Put(token, pendingValues);
                            pendingValues = null;
                        }
                    }
                }
                else
                {
                    // Closing the root keyword ends the schema, and the node of the frame on top
                    // becomes the result. If reading or popping the frame stack throws, the
                    // pending currentNode is recorded instead. Either way inSchema is cleared, so
                    // later names go back to TryStartSchema.
                    check = !(currentKind == KindRoot);
                    if (!check)
                    {
                        try
                        {
                            completedSchemas.Add(frames.Peek().GetNode());
                            frames.Pop();
                            inSchema = false;
                        }
                        catch (System.Exception)
                        {
                            completedSchemas.Add(currentNode);
                            currentNode = null;
                            inSchema = false;
                        }
                    }
                    else
                    {
                        // ApplyValue checks currentKind itself, including $ref, so both branches
                        // go through it.
                        check = !(currentKind == KindRef);
                        if (!check)
                        {
                            ApplyValue(token);
                        }
                        else
                        {
                            ApplyValue(token);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a finished node to a collection of the top frame. The collection is chosen by
        /// sectionKind: properties, items, definitions, dependentSchemas, allOf, anyOf, oneOf,
        /// children or contains. If sectionKind is none of these, nothing is added.
        /// </summary>
        private void AttachNode(string token)
        {
            SchemaNode finished;
            // With no node pending, the top frame itself is the finished entry when its node path
            // equals currentPath and either its path and label match the section and the token, or
            // it is an unnamed node labelled by its path and currentPath ends with ~empty~. That
            // frame is popped and its node is added to the parent frame.
            bool check = (!frames.Peek().GetPath().Equals(this.sectionName) || !frames.Peek().Label.Equals(token)) && (!frames.Peek().Label.Equals(frames.Peek().Path) || !currentPath.EndsWith("~empty~")) || !frames.Peek().Node.Path.Equals(currentPath) || currentNode != null;
            if (!check)
            {
                finished = frames.Peek().GetNode();
                frames.Pop();
                check = !(sectionKind == KindProperties);
                if (!check)
                {
                    frames.Peek().AddProperty(finished);
                }
                else
                {
                    check = !(sectionKind == KindItems);
                    if (!check)
                    {
                        frames.Peek().AddItem(finished);
                    }
                    else
                    {
                        check = !(sectionKind == KindDefinitions);
                        if (!check)
                        {
                            // Definitions are keyed by the full current path rather than by the
                            // bare name.
                            frames.Peek().AddDefinition(currentPath, finished);
                        }
                        else
                        {
                            check = !(sectionKind == KindDependentSchemas);
                            if (!check)
                            {
                                frames.Peek().AddDependentSchema(finished);
                            }
                            else
                            {
                                check = !(sectionKind == KindAllOf);
                                if (!check)
                                {
                                    frames.Peek().AddAllOf(finished);
                                }
                                else
                                {
                                    check = !(sectionKind == KindAnyOf);
                                    if (!check)
                                    {
                                        frames.Peek().AddAnyOf(finished);
                                    }
                                    else
                                    {
                                        check = !(sectionKind == KindOneOf);
                                        if (!check)
                                        {
                                            frames.Peek().AddOneOf(finished);
                                        }
                                        else
                                        {
                                            check = !(sectionKind == KindChildren);
                                            if (!check)
                                            {
                                                frames.Peek().AddChild(finished);
                                            }
                                            else
                                            {
                                                check = !(sectionKind == KindContains);
                                                if (!check)
                                                {
                                                    frames.Peek().AddContains(finished);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Otherwise a pending node is added directly to the top frame, using the same
                // sectionKind rules. When nothing is pending, nothing happens.
                check = currentNode == null;
                if (!check)
                {
                    check = !(sectionKind == KindProperties);
                    if (!check)
                    {
                        frames.Peek().AddProperty(currentNode);
                    }
                    else
                    {
                        check = !(sectionKind == KindItems);
                        if (!check)
                        {
                            frames.Peek().AddItem(currentNode);
                        }
                        else
                        {
                            check = !(sectionKind == KindDefinitions);
                            if (!check)
                            {
                                frames.Peek().AddDefinition(currentPath, currentNode);
                            }
                            else
                            {
                                check = !(sectionKind == KindDependentSchemas);
                                if (!check)
                                {
                                    frames.Peek().AddDependentSchema(currentNode);
                                }
                                else
                                {
                                    check = !(sectionKind == KindAllOf);
                                    if (!check)
                                    {
                                        frames.Peek().AddAllOf(currentNode);
                                    }
                                    else
                                    {
                                        check = !(sectionKind == KindAnyOf);
                                        if (!check)
                                        {
                                            frames.Peek().AddAnyOf(currentNode);
                                        }
                                        else
                                        {
                                            check = !(sectionKind == KindOneOf);
                                            if (!check)
                                            {
                                                frames.Peek().AddOneOf(currentNode);
                                            }
                                            else
                                            {
                                                check = !(sectionKind == KindChildren);
                                                if (!check)
                                                {
                                                    frames.Peek().AddChild(currentNode);
                                                }
                                                else
                                                {
                                                    check = !(sectionKind == KindContains);
                                                    if (!check)
                                                    {
                                                        frames.Peek().AddContains(currentNode);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Cleared after attaching, so the next key starts a new node and later values
                    // go to the frame node.
                    currentNode = null;
                }
            }
        }

        /// <summary>
        /// Writes the value of the closing key onto currentNode, or onto the top frame's node when
        /// no node is pending. With no frames either, the value is dropped. The kind checks run
        /// before the constraint list, so title, description, id, $id, type, bsonType and required
        /// never reach ConstraintValues even though they appear in constraintKeywords.
        /// </summary>
        private void ApplyValue(string key)
        {
            bool check = currentNode == null;
            if (!check)
            {
                check = !(currentKind == KindType);
                if (!check)
                {
                    // An empty CurrentValue means the elements buffered by OnValue become Types,
                    // or Types becomes null if none were buffered. A non-empty single value is
                    // appended instead. For example, ["string","null"] sets Types to those two
                    // entries, while "string" appends one entry.
                    check = !StringUtil2.IsNullOrEmptyText(base.CurrentValue);
                    if (!check)
                    {
                        currentNode.Types = pendingValues != null && pendingValues.Count() > 0 ? pendingValues : null;
                        pendingValues = null;
                    }
                    else
                    {
                        currentNode.Types.Add(base.CurrentValue);
                    }
                }
                else
                {
                    check = !(currentKind == KindTitle);
                    if (!check)
                    {
                        currentNode.Title = base.CurrentValue;
                    }
                    else
                    {
                        check = !(currentKind == KindDescription);
                        if (!check)
                        {
                            currentNode.Description = base.CurrentValue;
                        }
                        else
                        {
                            check = !(currentKind == KindId);
                            if (!check)
                            {
                                currentNode.Id = base.CurrentValue;
                            }
                            else
                            {
                                check = !(currentKind == KindSchema);
                                if (!check)
                                {
                                    currentNode.SchemaUri = base.CurrentValue;
                                }
                                else
                                {
                                    check = !(currentKind == KindRequired);
                                    if (!check)
                                    {
                                        // Required is taken only from buffered array elements. An
                                        // empty buffer sets it to null.
                                        currentNode.Required = pendingValues != null && pendingValues.Count() > 0 ? pendingValues : null;
                                        pendingValues = null;
                                    }
                                    else
                                    {
                                        check = !(currentKind == KindRef);
                                        if (!check)
                                        {
                                            currentNode.Ref = this.ResolveRef();
                                        }
                                        else
                                        {
                                            // Remaining constraint keywords, such as maximum or
                                            // pattern, store their raw scalar under the key.
                                            check = !this.IsConstraintKeyword(key);
                                            if (!check)
                                            {
                                                currentNode.ConstraintValues.Put(key, base.CurrentValue);
                                            }
                                            else
                                            {
                                                // Any other key that IsExtraValue accepts stores its
                                                // scalar, or the buffered array text, in
                                                // ArrayValues. The buffer is then released.
                                                check = !IsExtraValue(key);
                                                if (!check)
                                                {
                                                    currentNode.ArrayValues.Put(key, GetValueText());
                                                    pendingValues = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // This mirrors the branch above, applied to the top frame's node.
                check = frames.Count() == 0;
                if (!check)
                {
                    check = !(currentKind == KindType);
                    if (!check)
                    {
                        check = !StringUtil2.IsNullOrEmptyText(base.CurrentValue);
                        if (!check)
                        {
                            frames.Peek().Node.Types = pendingValues != null && pendingValues.Count() > 0 ? pendingValues : null;
                            pendingValues = null;
                        }
                        else
                        {
                            frames.Peek().Node.Types.Add(base.CurrentValue);
                        }
                    }
                    else
                    {
                        check = !(currentKind == KindTitle);
                        if (!check)
                        {
                            frames.Peek().Node.Title = base.CurrentValue;
                        }
                        else
                        {
                            check = !(currentKind == KindDescription);
                            if (!check)
                            {
                                frames.Peek().Node.Description = base.CurrentValue;
                            }
                            else
                            {
                                check = !(currentKind == KindId);
                                if (!check)
                                {
                                    frames.Peek().Node.Id = base.CurrentValue;
                                }
                                else
                                {
                                    check = !(currentKind == KindSchema);
                                    if (!check)
                                    {
                                        frames.Peek().Node.SchemaUri = base.CurrentValue;
                                    }
                                    else
                                    {
                                        check = !(currentKind == KindRequired);
                                        if (!check)
                                        {
                                            frames.Peek().Node.Required = pendingValues != null && pendingValues.Count() > 0 ? pendingValues : null;
                                            pendingValues = null;
                                        }
                                        else
                                        {
                                            check = !(currentKind == KindRef);
                                            if (!check)
                                            {
                                                frames.Peek().Node.Ref = this.ResolveRef();
                                            }
                                            else
                                            {
                                                check = !this.IsConstraintKeyword(key);
                                                if (!check)
                                                {
                                                    frames.Peek().AddConstraintValue(key, base.CurrentValue);
                                                }
                                                else
                                                {
                                                    check = !IsExtraValue(key);
                                                    if (!check)
                                                    {
                                                        frames.Peek().AddArrayValue(key, GetValueText());
                                                        pendingValues = null;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each key while no schema is open. The root keyword, or a key sitting at
        /// rootPath, opens a schema whose node is at currentPath. A key directly under rootPath
        /// that is not $ref opens one named after the key, unless the key is reserved. For example,
        /// rootPath "/json" with key customer at "/json/customer" gives a node named customer.
        /// </summary>
        private void TryStartSchema(string name)
        {
            bool check = currentKind != KindRoot && !rootPath.Equals(currentPath);
            if (!check)
            {
                // A node still pending from before is kept as a completed schema rather than lost.
                check = currentNode == null;
                if (!check)
                {
                    completedSchemas.Add(currentNode);
                }

                currentNode = new SchemaNode();
                currentNode.Path = currentPath;
                inSchema = true;
                this.sectionName = "root";
                sectionKind = 0;
                // Nesting tables are reset so depths recorded in an earlier schema cannot affect
                // this one.
                nestedDepths = new ItemList2<int>();
                nestedPaths = new LookupTable<string, int>();
            }
            else
            {
                check = !(rootPath + "/" + name).Equals(currentPath) || currentKind == KindRef;
                if (!check)
                {
                    check = currentNode == null;
                    if (!check)
                    {
                        completedSchemas.Add(currentNode);
                    }

                    currentNode = new SchemaNode();
                    currentNode.Path = currentPath;
                    inSchema = true;
                    check = this.reservedKeywords.Contains(name);
                    if (!check)
                    {
                        currentNode.Name = name;
                    }

                    this.sectionName = "root";
                    sectionKind = 0;
                    nestedDepths = new ItemList2<int>();
                    nestedPaths = new LookupTable<string, int>();
                }
            }
        }

        private string ResolveRef()
        {
            // Replaces every "#" in the reference with the node path of the frame at index 0, or
            // with currentNode's path when no frame exists. For example, "#/$defs/a" with path
            // "/json/$jsonSchema" becomes "/json/$jsonSchema/$defs/a".
            string resolved = base.CurrentValue.Replace("#", frames.Count() == 0 ? currentNode.Path : frames.Get(0).Node.Path);
            return resolved;
        }

        private void RememberNestedPath(int level)
        {
            // Only the first depth recorded for a path is kept, and later calls for the same path
            // are ignored.
            bool check = !nestedPaths.ContainsKey(currentPath);
            if (!check)
            {
            }
            else
            {
                nestedPaths.Put(currentPath, level);
            }
        }

        /// <summary>
        /// Returns true only when level is a recorded nested depth and the longest recorded path
        /// that prefixes currentPath was recorded at that level. For example, with
        /// {"/a/properties": 2, "/a/properties/b/properties": 4} and currentPath
        /// "/a/properties/b/properties/c", level 4 gives true and level 2 gives false.
        /// </summary>
        private bool IsNestedAtDepth(int level)
        {
            KeyEnumerator keys;
            string bestMatch;
            bool result;
            bool check = nestedDepths.Contains(level);
            if (!check)
            {
                result = false;
            }
            else
            {
                keys = nestedPaths.GetKeyEnumerator();
                bestMatch = null;
                while (keys.MoveNext())
                {
                    string key = (string)keys.GetCurrent();
                    check = !StringUtil2.StartsWith(currentPath, key, true);
                    if (!check)
                    {
                        // A key replaces the best match only when it is strictly longer, so among
                        // equal lengths the first key enumerated is kept.
                        check = bestMatch != null && !(bestMatch.Length < key.Length);
                        if (!check)
                        {
                            bestMatch = key;
                        }
                    }
                }

                check = bestMatch == null;
                if (!check)
                {
                    result = level == nestedPaths.Get(bestMatch);
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Only the "{" and "}" kinds change depth. Leaving an object also drops recorded nested
        /// depths that are now above the current depth.
        /// </summary>
        private void TrackDepth(int kind)
        {
            bool check = !(kind == KindObjectStart);
            if (!check)
            {
                depth++;
            }
            else
            {
                check = !(kind == KindObjectEnd);
                if (!check)
                {
                    depth--;
                    TrimNestedDepths();
                }
            }
        }

        private void TrimNestedDepths()
        {
            int count = nestedDepths.Count();
            int index = count - 1;
            // Walks back from the end while entries exceed depth, stopping at the first entry that
            // does not. That trailing run is removed. For example, [1,3,4] at depth 2 becomes [1].
            while (index >= 0)
            {
                int value = nestedDepths.ItemAt(index);
                if (!(value > depth))
                {
                    break;
                }

                index--;
            }

            bool check = index + 1 == count;
            if (!check)
            {
                nestedDepths.RemoveFrom(index + 1);
            }
        }

        /// <summary>
        /// Nested mode holds only when the current depth is recorded, the section is properties,
        /// and the longest matching recorded path belongs to this depth. Otherwise it is cleared on
        /// every call.
        /// </summary>
        private void UpdateNestedMode()
        {
            bool check = !nestedDepths.Contains(depth) || sectionKind != KindProperties || !this.IsNestedAtDepth(depth);
            if (!check)
            {
                this.nestedMode = true;
            }
            else
            {
                this.nestedMode = false;
            }
        }

        private string GetValueText()
        {
            // Uses the scalar value when it is non-empty, otherwise the text of the buffered
            // elements, and otherwise an empty string.
            string text = StringUtil2.IsNullOrEmptyText(base.CurrentValue) ? pendingValues != null && pendingValues.Count() > 0 ? pendingValues.ToString() : "" : base.CurrentValue;
            return text;
        }

        private bool IsNestingKind()
        {
            // Only properties and dependentSchemas can switch on nested mode.
            bool result = currentKind == KindProperties || currentKind == KindDependentSchemas;
            return result;
        }

        /// <summary>
        /// Maps a key or brace to a kind number that matches the Kind fields. Several spellings
        /// share one kind: id/$id, type/bsonType, items/prefixItems, $defs/definitions and
        /// $ref/$recursiveRef. "json" counts as the root keyword only when rootPath is "/json".
        /// Anything unlisted returns -1.
        /// </summary>
        private int GetKeywordKind(string keyword)
        {
            int kind;
            bool check = !keyword.Equals("$jsonSchema") && !keyword.Equals("schema") && !keyword.Equals("jsonSchema") && !keyword.Equals("root");
            if (!check)
            {
                kind = 0;
            }
            else
            {
                check = !keyword.Equals("properties");
                if (!check)
                {
                    kind = 1;
                }
                else
                {
                    check = !keyword.Equals("id") && !keyword.Equals("$id");
                    if (!check)
                    {
                        kind = 2;
                    }
                    else
                    {
                        check = !keyword.Equals("type") && !keyword.Equals("bsonType");
                        if (!check)
                        {
                            kind = 3;
                        }
                        else
                        {
                            check = !keyword.Equals("children");
                            if (!check)
                            {
                                kind = 4;
                            }
                            else
                            {
                                check = !keyword.Equals("$defs") && !keyword.Equals("definitions");
                                if (!check)
                                {
                                    kind = 5;
                                }
                                else
                                {
                                    check = !keyword.Equals("contains");
                                    if (!check)
                                    {
                                        kind = 6;
                                    }
                                    else
                                    {
                                        check = !keyword.Equals("items") && !keyword.Equals("prefixItems");
                                        if (!check)
                                        {
                                            kind = 7;
                                        }
                                        else
                                        {
                                            check = !keyword.Equals("dependentSchemas");
                                            if (!check)
                                            {
                                                kind = 8;
                                            }
                                            else
                                            {
                                                check = !keyword.Equals("dependentRequired");
                                                if (!check)
                                                {
                                                    kind = 9;
                                                }
                                                else
                                                {
                                                    check = !keyword.Equals("$ref") && !keyword.Equals("$recursiveRef");
                                                    if (!check)
                                                    {
                                                        kind = 10;
                                                    }
                                                    else
                                                    {
                                                        check = !keyword.Equals("allOf");
                                                        if (!check)
                                                        {
                                                            kind = 11;
                                                        }
                                                        else
                                                        {
                                                            check = !keyword.Equals("anyOf");
                                                            if (!check)
                                                            {
                                                                kind = 12;
                                                            }
                                                            else
                                                            {
                                                                check = !keyword.Equals("oneOf");
                                                                if (!check)
                                                                {
                                                                    kind = 13;
                                                                }
                                                                else
                                                                {
                                                                    check = !keyword.Equals("title");
                                                                    if (!check)
                                                                    {
                                                                        kind = 14;
                                                                    }
                                                                    else
                                                                    {
                                                                        check = !keyword.Equals("description");
                                                                        if (!check)
                                                                        {
                                                                            kind = 15;
                                                                        }
                                                                        else
                                                                        {
                                                                            check = !keyword.Equals("required");
                                                                            if (!check)
                                                                            {
                                                                                kind = 16;
                                                                            }
                                                                            else
                                                                            {
                                                                                check = !keyword.Equals("$schema");
                                                                                if (!check)
                                                                                {
                                                                                    kind = 17;
                                                                                }
                                                                                else
                                                                                {
                                                                                    check = !keyword.Equals("json") || !rootPath.Equals("/json");
                                                                                    if (!check)
                                                                                    {
                                                                                        kind = 0;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        check = !keyword.Equals("{");
                                                                                        if (!check)
                                                                                        {
                                                                                            kind = 18;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            check = !keyword.Equals("}");
                                                                                            if (!check)
                                                                                            {
                                                                                                kind = 19;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                kind = -1;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return kind;
        }

        private bool IsContainerKind(int kind)
        {
            // Covers eight section kinds. Callers test properties separately alongside this check.
            bool result = kind == KindDependentSchemas || kind == KindDefinitions || kind == KindItems || kind == KindAllOf || kind == KindAnyOf || kind == KindOneOf || kind == KindChildren || kind == KindContains;
            return result;
        }

        private bool IsCombinatorKind(int kind)
        {
            // Kinds whose entries are anonymous elements and need the extra element-boundary
            // checks in HandlePropertyName and HandleEndToken.
            bool result = kind == KindAllOf || kind == KindAnyOf || kind == KindOneOf;
            return result;
        }

        private bool IsObjectEnd(string token)
        {
            bool result = token.Equals("}");
            return result;
        }

        private bool IsObjectStart(string token)
        {
            bool result = token.Equals("{");
            return result;
        }

        private bool IsConstraintKeyword(string key)
        {
            bool result = constraintKeywords.Contains(key);
            return result;
        }

        /// <summary>
        /// Keys other than "}", "]", the empty key and "$ref" count as extra values, except when
        /// the previous token was "}", meaning the key closed an object rather than a scalar or
        /// array.
        /// </summary>
        private bool IsExtraValue(string key)
        {
            if (!this.IsObjectEnd(key))
            {
                string[] excluded = new string[3];
                excluded[0] = "]";
                excluded[1] = "";
                excluded[2] = "$ref";
                if (!StringUtil2.ContainsText(excluded, key, true))
                {
                    return !this.IsObjectEnd(previousToken);
                }
            }

            return false;
        }

        private bool IsValueKeyword(string key)
        {
            // Used by HandleEndToken to keep a value key from closing an entry unless it follows
            // "}".
            bool result = this.IsConstraintKeyword(key) || IsExtraValue(key);
            return result;
        }

        /// <summary>
        /// reservedKeywords keeps keys from naming nodes. constraintKeywords drives
        /// ConstraintValues and the truncation of node paths. Several keys belong to both lists.
        /// </summary>
        private void InitKeywords()
        {
            this.reservedKeywords.Add("unevaluatedItems");
            this.reservedKeywords.Add("$schema");
            this.reservedKeywords.Add("$id");
            this.reservedKeywords.Add("id");
            this.reservedKeywords.Add("$recursiveAnchor");
            this.reservedKeywords.Add("$jsonSchema");
            this.reservedKeywords.Add("title");
            this.reservedKeywords.Add("required");
            this.reservedKeywords.Add("description");
            this.reservedKeywords.Add("properties");
            this.reservedKeywords.Add("dependentRequired");
            this.reservedKeywords.Add("type");
            this.reservedKeywords.Add("bsonType");
            this.reservedKeywords.Add("unevaluatedProperties");
            this.reservedKeywords.Add("exclusiveMinimum");
            this.reservedKeywords.Add("exclusiveMaximum");
            this.reservedKeywords.Add("minimum");
            this.reservedKeywords.Add("maximum");
            this.reservedKeywords.Add("minLength");
            this.reservedKeywords.Add("maxLength");
            this.reservedKeywords.Add("$defs");
            this.reservedKeywords.Add("definitions");
            this.reservedKeywords.Add("additionalProperties");
            this.reservedKeywords.Add("$comment");
            this.reservedKeywords.Add("readOnly");
            this.reservedKeywords.Add("writeOnly");
            this.reservedKeywords.Add("$anchor");
            this.reservedKeywords.Add("maxContains");
            this.reservedKeywords.Add("minContains");
            this.reservedKeywords.Add("maxProperties");
            this.reservedKeywords.Add("minProperties");
            this.reservedKeywords.Add("contentEncoding");
            this.reservedKeywords.Add("contentMediaType");
            this.reservedKeywords.Add("deprecated");
            this.reservedKeywords.Add("items");
            constraintKeywords.Add("maximum");
            constraintKeywords.Add("minimum");
            constraintKeywords.Add("exclusiveMaximum");
            constraintKeywords.Add("exclusiveMinimum");
            constraintKeywords.Add("multipleOf");
            constraintKeywords.Add("maxLength");
            constraintKeywords.Add("minLength");
            constraintKeywords.Add("pattern");
            constraintKeywords.Add("format");
            constraintKeywords.Add("maxItems");
            constraintKeywords.Add("minItems");
            constraintKeywords.Add("uniqueItems");
            constraintKeywords.Add("maxProperties");
            constraintKeywords.Add("minProperties");
            constraintKeywords.Add("title");
            constraintKeywords.Add("description");
            constraintKeywords.Add("$comment");
            constraintKeywords.Add("readOnly");
            constraintKeywords.Add("writeOnly");
            constraintKeywords.Add("type");
            constraintKeywords.Add("bsonType");
            constraintKeywords.Add("id");
            constraintKeywords.Add("$id");
            constraintKeywords.Add("required");
            constraintKeywords.Add("unevaluatedItems");
            constraintKeywords.Add("additionalProperties");
        }

        /// <summary>
        /// Kind numbers returned by GetKeywordKind. 18 and 19 stand for "{" and "}" and drive depth
        /// tracking, while -1 means the key is not a keyword.
        /// </summary>
        private static int KindRoot = 0;

        private static int KindProperties = 1;

        private static int KindId = 2;

        private static int KindType = 3;

        private static int KindChildren = 4;

        private static int KindDefinitions = 5;

        private static int KindContains = 6;

        private static int KindItems = 7;

        private static int KindDependentSchemas = 8;

        private static int KindDependentRequired = 9;

        private static int KindRef = 10;

        private static int KindAllOf = 11;

        private static int KindAnyOf = 12;

        private static int KindOneOf = 13;

        private static int KindTitle = 14;

        private static int KindDescription = 15;

        private static int KindRequired = 16;

        private static int KindSchema = 17;

        private static int KindObjectStart = 18;

        private static int KindObjectEnd = 19;
    }
}
