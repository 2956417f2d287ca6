/*
 * Builds a tree of SchemaNode objects from JSON schema parse events that the JsonStream base class
 * delivers through LogInfo for the start of a member or object, LogDebug for values and LogWarning
 * for the end of a member or object. SetPaths must run first, because it sets the path at which a
 * schema begins and fills the keyword lists. StartSchema switches collecting on when that path is
 * reached. After that, HandleMemberStart and HandleMemberEnd open a SchemaFrame for each container
 * keyword, fill currentNode from member values and attach finished nodes to the enclosing frame. A
 * brace count in depth, together with nestedDepths and nestedPaths, marks the level where member
 * names are property names, so names such as type there are not read as keywords; each finished
 * schema is added to schemas.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Keeps all parse state in instance fields that each event updates, so one instance handles
    /// one event sequence, in order, and finished schemas accumulate in schemas.
    /// </summary>
    class JsonSchemaHandler : JsonStream
    {
        /// <summary>
        /// Node being filled from the current member's values; null between nodes, and cleared once
        /// AttachNode adds it or HandleMemberStart puts it in a new frame.
        /// </summary>
        private SchemaNode currentNode;
        /// <summary>
        /// Texts gathered by LogDebug inside an array; created on the first item and set back to
        /// null once type, required, an extension or a dependentRequired entry takes them.
        /// </summary>
        private ItemList<string> arrayValues;
        /// <summary>
        /// Value kind of the last finished member, from GetValueKind; HandleMemberStart compares it
        /// with JsonFieldKinds&lt;JsonNode&gt;.agr when deciding whether a combinator entry gets a
        /// new node.
        /// </summary>
        private int lastValueKind;
        /// <summary>
        /// CurrentPath as text, refreshed at each start and end event; the EndsWith and equality
        /// tests in the handlers all compare against it.
        /// </summary>
        private string currentPathText;

        //collected schemas
        private ItemList<SchemaNode> schemas = new ItemList<SchemaNode>();

        //recognized schema keywords
        private ItemList<string> keywords = new ItemList<string>();
        /// <summary>
        /// Constraint names: their values go into the m map, and a member start with one of these
        /// names outside a nested level cuts the new node's j at that name.
        /// </summary>
        private ItemList<string> constraintKeywords = new ItemList<string>();

        /// <summary>
        /// One frame per open container keyword, holding the node that receives its children;
        /// HandleMemberStart creates them through frames.U.
        /// </summary>
        private FrameStack<SchemaFrame> frames = new FrameStack<SchemaFrame>();
        /// <summary>
        /// Entries of the dependentRequired block being read, from member name to its array of
        /// texts; handed to the owning frame when the block ends.
        /// </summary>
        private KeyValueMap<string, ItemList<string>> dependentRequired = new KeyValueMap<string, ItemList<string>>();

        /// <summary>
        /// Path at which a schema starts, set by SetPaths and compared by StartSchema.
        /// </summary>
        private string schemaPath = "";
        /// <summary>
        /// Name of the container whose members are being read: "root" right after a schema starts,
        /// a container keyword inside one, and restored from the frame's key when that container
        /// ends.
        /// </summary>
        private string currentKey = "";
        /// <summary>
        /// Token of the previous start or end event; tests against "{" and "}" tell whether the
        /// last value was an object.
        /// </summary>
        private string previousToken = "";

        /// <summary>
        /// True from StartSchema until the root member ends; while false, LogInfo only looks for a
        /// schema start and LogDebug and LogWarning skip schema work.
        /// </summary>
        private bool collecting = false;
        /// <summary>
        /// Keyword id of the token in the current event, or -1 when it is not a keyword.
        /// </summary>
        private int currentKeyword = -1;
        /// <summary>
        /// Keyword id of currentKey, cached so the frame and attach logic need not reclassify it.
        /// </summary>
        private int currentKeyKeyword = -1;

        //nesting info
        private bool isNested = false;
        /// <summary>
        /// Brace level counted by TrackDepth; it starts at -1 so the first "{" gives 0, and
        /// StartSchema does not reset it.
        /// </summary>
        private int depth = -1;
        /// <summary>
        /// Depths at which member names are property names, added in rising order as containers
        /// open; TrimNestedDepths drops trailing entries deeper than depth after each "}".
        /// </summary>
        private ItemList<int> nestedDepths = new ItemList<int>();
        /// <summary>
        /// Path of each such container mapped to its depth; IsNestedDepth uses it to tell which
        /// container the current path is under.
        /// </summary>
        private KeyValueMap<string, int> nestedPaths = new KeyValueMap<string, int>();

        //3: CONSTRUCTOR
        public JsonSchemaHandler()
          : base(new ParserFactory().q())
        {
        }

        /// <summary>
        /// Must run before any events, since StartSchema compares against schemaPath and the
        /// keyword lists start empty; with no path expression the default root path is used.
        /// </summary>
        public override void SetPaths(RecordList2<string> c)
        {
            base.SetPaths(c);

            if (c.Length() == 0)
            {
                schemaPath = "/json/$jsonSchema";
            }

            //a> MULTIPLE PATHS EXPRESSIONS NOT SUPPORTED
            else if (c.Length() > 1)
            {
                throw new DetailedException("JsonSchemaReader", "Only 1 repeat xPath supported!");
            }

            else
            {
                schemaPath = c.GetAt(0);
            }

            InitKeywords();
        }

        /// <summary>
        /// Start of a member or object named c: base class first, then path, keyword and brace
        /// count, then either a schema-start check or member-start handling; c becomes
        /// previousToken last so the handlers still see the token before it.
        /// </summary>
        public override void LogInfo(string c)
        {
            base.LogInfo(c);

            currentPathText = CurrentPath.ToString();

            currentKeyword = GetKeywordId(c);
            TrackDepth(currentKeyword);

            if (!collecting)
            {
                StartSchema(c);
            }
            else
            {
                HandleMemberStart(c);
            }

            previousToken = c;
        }

        /// <summary>
        /// Value event: while collecting, when the entry Reader.S returns for Reader.E() - 1 equals
        /// "[", the text in base.h is appended to arrayValues; other values are read from base.h
        /// later by SetAttribute.
        /// </summary>
        public override void LogDebug(string c)
        {
            base.LogDebug(c);

            if (collecting)
            {
                //collect array member values
                if (Reader.S(Reader.E() - 1).Equals("["))
                {
                    if (arrayValues == null)
                    {
                        arrayValues = new ItemList<string>();
                    }

                    arrayValues.Add(base.h);
                }
            }
        }

        /// <summary>
        /// End of a member or object. Events outside a schema only reach the base class.
        /// </summary>
        public override void LogWarning(string c)
        {
            // The path is read before base.LogWarning, whereas LogInfo reads it after
            // base.LogInfo; HandleMemberEnd's EndsWith tests depend on this text, so keep the
            // order.
            currentPathText = CurrentPath.ToString();

            currentKeyword = GetKeywordId(c);
            TrackDepth(currentKeyword);

            if (collecting)
            {
                HandleMemberEnd(c);

                base.LogWarning(c);

                // Computed from previousToken before it is overwritten, so it describes the member
                // that just ended, for example agr when its value closed with "}".
                lastValueKind = GetValueKind();
                previousToken = c;
            }
            else
            {
                base.LogWarning(c);
            }
        }

        /// <summary>
        /// Classifies the ended member's value from previousToken: "}" gives agr, a token
        /// StringUtil.tA accepts with "]" gives w, anything else gives t.
        /// </summary>
        private int GetValueKind()
        {
            int c;

            if (IsObjectEnd(previousToken))
            {
                c = JsonFieldKinds<JsonNode>.agr;
            }
            else if (StringUtil.tA(previousToken, "]"))
            {
                c = JsonFieldKinds<JsonNode>.w;
            }
            else
            {
                c = JsonFieldKinds<JsonNode>.t;
            }

            return c;
        }

        //*post [node] parsing block handler
        protected internal override void FlushPending()
        {

        }

        /// <summary>
        /// A properties or child container keyword outside a nested level puts the enclosing node
        /// in a frame and becomes currentKey; any other member directly under currentKey may start
        /// a new currentNode.
        /// </summary>
        private void HandleMemberStart(string c)
        {
            // isNested is refreshed first, since both branches test it.
            UpdateNested();

            if ((currentKeyword == KeywordProperties || IsChildContainer(currentKeyword)) && !isNested)
            {
                // When depth itself is not recorded, the next depth is recorded with this path as
                // a level of property names; e.g. properties read at depth 1 records 2.
                if (IsPropertyContainer() && !nestedDepths.Contains(depth))
                {
                    isNested = true;
                    nestedDepths.Add(depth + 1);
                    RegisterNestedPath(depth + 1);
                }

                // A new SchemaFrame goes to frames.U when frames.x() is 0 or frames.K() has a key
                // other than currentKey, using currentNode or an empty node so the container has
                // an owner; with an equal key only a pending currentNode gets a frame.
                if (frames.x() == 0 || !frames.K().GetKey().Equals(currentKey))
                {
                    frames.U(new SchemaFrame(currentKey, currentNode != null ? currentNode : new SchemaNode()));
                    currentNode = null;
                }
                else if (currentNode != null)
                {
                    frames.U(new SchemaFrame(currentKey, currentNode));
                    currentNode = null;
                }

                // Members are read as children of container c until its end event restores
                // currentKey.
                currentKey = c;
                currentKeyKeyword = GetKeywordId(currentKey);
            }
            else
            {
                // Only a member directly under currentKey starts a node, e.g. currentKey
                // properties, c name, path ending /properties/name; when StringUtil.vO(c) holds
                // the segment tested is ~empty~. A nested depth one level up blocks this.
                if (currentPathText.EndsWith(currentKey + "/" + (StringUtil.vO(c) ? "~empty~" : c)) && !IsNestedDepth(depth - 1))
                {
                    // Under allOf, anyOf or oneOf no node is made when the previous token is not
                    // "{" and the last value was not agr.
                    if (currentNode == null
                        && !(IsCombinator(currentKeyKeyword) && !IsObjectStart(previousToken) && lastValueKind != JsonFieldKinds<JsonNode>.agr))
                    {
                        currentNode = new SchemaNode();

                        //capture schema path relative to the constrained member
                        currentNode.j = constraintKeywords.Contains(c) && !isNested ?
                            StringSlicer.g(currentPathText, 0, currentPathText.IndexOf("/" + c)) :
                            currentPathText;

                        // A member named by a schema keyword outside a nested level gets no f,
                        // while property names keep theirs even when they look like keywords.
                        if (!(keywords.Contains(c) && !isNested))
                        {
                            currentNode.f = c;
                        }
                    }
                }
                else if (currentKeyword == KeywordDependentRequired)
                {
                    // Inside dependentRequired the member name becomes currentKey, so
                    // HandleMemberEnd can store its array under that name.
                    currentKey = c;
                    currentKeyKeyword = GetKeywordId(currentKey);
                }
            }
        }

        /// <summary>
        /// Closes a container and attaches its node, attaches or fills a child node, stores a
        /// dependentRequired entry, or on the root end adds the finished schema to schemas.
        /// </summary>
        private void HandleMemberEnd(string c)
        {
            UpdateNested();

            if (currentKeyKeyword == KeywordProperties || IsChildContainer(currentKeyKeyword))
            {
                // The container keyword itself is ending: its last node is attached, then
                // currentKey goes back to the key of the frame from frames.K().
                if (currentKeyword == currentKeyKeyword && !isNested)
                {
                    AttachNode(c);

                    if (currentKeyKeyword == currentKeyword)
                    {
                        currentKey = frames.K().GetKey();
                        currentKeyKeyword = GetKeywordId(currentKey);
                    }
                }
                else if (isNested
                    || currentPathText.EndsWith(currentKey + "/" + (StringUtil.vO(c) ? "~empty~" : c))
                    && !IsChildContainer(currentKeyword)
                    && !(IsAttributeKey(c) && !IsObjectEnd(previousToken)))
                {
                    // Reached when isNested holds, or when all three path tests hold together,
                    // since && binds tighter than ||; a constraint or extension key whose value
                    // did not end with "}" falls through to the later branches.
                    if (currentKeyword == KeywordReference)
                    {
                        currentNode.B = ResolveReference();
                    }

                    AttachNode(c);

                    // Cleared after AttachNode so the next member starts without a pending node.
                    currentNode = null;
                }
                else if (IsCombinator(currentKeyKeyword))
                {
                    // Combinator entry end: currentNode is attached if it belongs to this exact
                    // path, else the frame's node when that frame is itself a combinator entry at
                    // this path, else c is treated as an attribute.
                    if (currentNode != null && currentNode.j.Equals(currentPathText))
                    {
                        AttachNode(c);
                    }
                    else if (frames.x() != 0 && IsCombinator(GetKeywordId(frames.K().Label)) && frames.K().Node.j.Equals(currentPathText))
                    {
                        AttachNode(currentKey);
                    }
                    else
                    {
                        SetAttribute(c);
                    }
                }
                else
                {
                    SetAttribute(c);
                }
            }
            else if (currentKeyKeyword == KeywordDependentRequired)
            {
                // The dependentRequired keyword itself is ending; otherwise a member directly
                // under it ended, and its array, e.g. card: [billing], is stored under card.
                if (currentKeyword == currentKeyKeyword)
                {
                    // The map gathered for dependentRequired is handed to the owning node by
                    // reference, and a new map is started for the next block.
                    frames.K().SetPropertyMap(dependentRequired);
                    dependentRequired = new KeyValueMap<string, ItemList<string>>();
                    currentKey = frames.K().GetKey();
                    currentKeyKeyword = GetKeywordId(currentKey);
                }
                else if (currentPathText.EndsWith(currentKey + "/" + c))
                {
                    dependentRequired.I(c, arrayValues);
                    arrayValues = null;
                }
            }
            else if (currentKeyword == KeywordRoot)
            {
                try
                {
                    // Root end: the node from frames.K() is the finished schema; if this or
                    // frames.j() throws, currentNode is added instead. collecting goes false
                    // either way, so LogInfo looks for the next schema start.
                    schemas.Add(frames.K().GetNode());
                    frames.j();
                    collecting = false;
                }
                catch (Exception)
                {
                    schemas.Add(currentNode);
                    currentNode = null;
                    collecting = false;
                }
            }
            else if (currentKeyword == KeywordReference)
            {
                // A $ref outside containers goes through SetAttribute, which resolves it.
                SetAttribute(c);
            }
            else
            {
                SetAttribute(c);
            }
        }

        /// <summary>
        /// Adds a finished node to the frame from frames.K(), choosing the collection by
        /// currentKeyKeyword. When that frame's key is currentKey and its label is c, or its label
        /// equals its key at a ~empty~ path, its node sits at this exact path and no currentNode is
        /// pending, its node is taken, frames.j() is called, and the node goes to the frame
        /// frames.K() then gives. Otherwise a pending currentNode is added and cleared; with
        /// neither, nothing happens.
        /// </summary>
        private void AttachNode(string c)
        {
            SchemaNode node;

            if (((frames.K().GetKey().Equals(currentKey) && frames.K().Label.Equals(c))
                || (frames.K().Label.Equals(frames.K().Key) && currentPathText.EndsWith("~empty~")))
                && frames.K().Node.j.Equals(currentPathText)
                && currentNode == null)
            {
                node = frames.K().GetNode();
                frames.j();

                if (currentKeyKeyword == KeywordProperties)
                {
                    frames.K().AddPrefixNode(node);
                }
                else if (currentKeyKeyword == KeywordItems)
                {
                    frames.K().AddAlternateNode(node);
                }
                else if (currentKeyKeyword == KeywordDefinitions)
                {
                    // Definitions are keyed by the entry's full path, not by its name alone.
                    frames.K().SetNamedNode(currentPathText, node);
                }
                else if (currentKeyKeyword == KeywordDependentSchemas)
                {
                    frames.K().AddFollowingNode(node);
                }
                else if (currentKeyKeyword == KeywordAllOf)
                {
                    frames.K().AddTrailingNode(node);
                }
                else if (currentKeyKeyword == KeywordAnyOf)
                {
                    frames.K().AddBranchNode(node);
                }
                else if (currentKeyKeyword == KeywordOneOf)
                {
                    frames.K().AddSiblingNode(node);
                }
                else if (currentKeyKeyword == KeywordChildren)
                {
                    frames.K().AddLeafNode(node);
                }
                else if (currentKeyKeyword == KeywordContains)
                {
                    frames.K().AddSubNode(node);
                }
            }
            else if (currentNode != null)
            {
                if (currentKeyKeyword == KeywordProperties)
                {
                    frames.K().AddPrefixNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordItems)
                {
                    frames.K().AddAlternateNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordDefinitions)
                {
                    frames.K().SetNamedNode(currentPathText, currentNode);
                }
                else if (currentKeyKeyword == KeywordDependentSchemas)
                {
                    frames.K().AddFollowingNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordAllOf)
                {
                    frames.K().AddTrailingNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordAnyOf)
                {
                    frames.K().AddBranchNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordOneOf)
                {
                    frames.K().AddSiblingNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordChildren)
                {
                    frames.K().AddLeafNode(currentNode);
                }
                else if (currentKeyKeyword == KeywordContains)
                {
                    frames.K().AddSubNode(currentNode);
                }

                currentNode = null;
            }
        }

        /// <summary>
        /// Writes the ended member's value into currentNode, or into the node of frames.K() when
        /// none is pending; with neither, the value is dropped. Checks run in order, so title,
        /// description, type, id and required reach their own fields though they are also
        /// constraint names, and anything left that IsExtension accepts lands in H.
        /// </summary>
        private void SetAttribute(string c)
        {
            if (currentNode != null)
            {
                if (currentKeyword == KeywordType)
                {
                    // With StringUtil.vO(base.h) the type list is the array gathered by LogDebug,
                    // or null when it is null or arrayValues.d() is not above zero; otherwise the
                    // text in base.h is added to s.
                    if (StringUtil.vO(base.h))
                    {
                        currentNode.s = arrayValues != null && arrayValues.d() > 0 ? arrayValues : null;
                        arrayValues = null;
                    }
                    else
                    {
                        currentNode.s.Add(base.h);
                    }
                }
                else if (currentKeyword == KeywordTitle)
                {
                    currentNode.o = base.h;
                }
                else if (currentKeyword == KeywordDescription)
                {
                    currentNode.p = base.h;
                }
                else if (currentKeyword == KeywordId)
                {
                    currentNode.q = base.h;
                }
                else if (currentKeyword == KeywordSchemaUri)
                {
                    currentNode.S = base.h;
                }
                else if (currentKeyword == KeywordRequired)
                {
                    currentNode.agw = arrayValues != null && arrayValues.d() > 0 ? arrayValues : null;
                    arrayValues = null;
                }
                else if (currentKeyword == KeywordReference)
                {
                    currentNode.B = ResolveReference();
                }
                else if (IsConstraint(c))
                {
                    // Other constraints, such as minimum or pattern, are stored in m under their
                    // name with the text in base.h.
                    currentNode.m.I(c, base.h);
                }
                else if (IsExtension(c))
                {
                    // Keys no earlier check matched go to H with GetValueText, which also covers
                    // array values.
                    currentNode.H.I(c, GetValueText());
                    arrayValues = null;
                }
            }
            else if (frames.x() != 0)
            {
                // Same mapping as above, written into the frame's node so a container's own
                // attributes reach it.
                if (currentKeyword == KeywordType)
                {
                    if (StringUtil.vO(base.h))
                    {
                        frames.K().Node.s = arrayValues != null && arrayValues.d() > 0 ? arrayValues : null;
                        arrayValues = null;
                    }
                    else
                    {
                        frames.K().Node.s.Add(base.h);
                    }
                }
                else if (currentKeyword == KeywordTitle)
                {
                    frames.K().Node.o = base.h;
                }
                else if (currentKeyword == KeywordDescription)
                {
                    frames.K().Node.p = base.h;
                }
                else if (currentKeyword == KeywordId)
                {
                    frames.K().Node.q = base.h;
                }
                else if (currentKeyword == KeywordSchemaUri)
                {
                    frames.K().Node.S = base.h;
                }
                else if (currentKeyword == KeywordRequired)
                {
                    frames.K().Node.agw = arrayValues != null && arrayValues.d() > 0 ? arrayValues : null;
                    arrayValues = null;
                }
                else if (currentKeyword == KeywordReference)
                {
                    frames.K().Node.B = ResolveReference();
                }
                else if (IsConstraint(c))
                {
                    frames.K().SetMetaValue(c, base.h);
                }
                else if (IsExtension(c))
                {
                    frames.K().SetOptionValue(c, GetValueText());
                    arrayValues = null;
                }
            }
        }

        /// <summary>
        /// Checks whether member c begins a schema: a root keyword or a path equal to schemaPath,
        /// or a member one level below schemaPath that is not $ref. Either way a pending
        /// currentNode is first added to schemas, a new node rooted at this path becomes
        /// currentNode, currentKey becomes root and the nesting records are reset.
        /// </summary>
        private void StartSchema(string c)
        {
            if (currentKeyword == KeywordRoot || schemaPath.Equals(currentPathText))
            {
                if (currentNode != null)
                {
                    schemas.Add(currentNode);
                }

                currentNode = new SchemaNode();
                currentNode.j = currentPathText;

                collecting = true;

                currentKey = "root";
                currentKeyKeyword = KeywordRoot;

                nestedDepths = new ItemList<int>();
                nestedPaths = new KeyValueMap<string, int>();
            }
            else if ((schemaPath + "/" + c).Equals(currentPathText) && currentKeyword != KeywordReference)
            {
                if (currentNode != null)
                {
                    schemas.Add(currentNode);
                }

                currentNode = new SchemaNode();
                currentNode.j = currentPathText;

                collecting = true;

                // Example: schemaPath /defs and member user at /defs/user start a node with f
                // user; a keyword name is not kept as f.
                if (!keywords.Contains(c))
                {
                    currentNode.f = c;
                }

                currentKey = "root";
                currentKeyKeyword = KeywordRoot;

                nestedDepths = new ItemList<int>();
                nestedPaths = new KeyValueMap<string, int>();
            }
        }

        //resolves a local reference against the schema root path
        private string ResolveReference()
        {
            // String.Replace swaps each "#" in the text of base.h for the j of currentNode when
            // frames.x() is 0, else of frames.A(0).Node; e.g. #/definitions/addr with
            // /json/$jsonSchema gives /json/$jsonSchema/definitions/addr.
            string c = base.h.Replace("#", frames.x() == 0 ? currentNode.j : frames.A(0).Node.j);

            return c;
        }

        private void RegisterNestedPath(int c)
        {
            // The first registration of a path keeps its depth.
            if (!nestedPaths.ContainsKey(currentPathText))
            {
                nestedPaths.I(currentPathText, c);
            }
        }

        /// <summary>
        /// True only when c is a recorded depth and the registered path chosen below has that same
        /// depth, so an outer container's depth does not count inside a deeper one.
        /// </summary>
        private bool IsNestedDepth(int c)
        {
            bool d;

            if (!nestedDepths.Contains(c))
            {
                d = false;
            }
            else
            {
                var keys = nestedPaths.Y();
                string longest = null;

                //find the longest registered path that prefixes the current path
                while (keys.ie())
                {
                    string key = (string)keys.ib();

                    if (StringUtil.tU(currentPathText, key, true))
                    {
                        // Strict < keeps the first of equally long keys.
                        if (longest == null || longest.Length < key.Length)
                        {
                            longest = key;
                        }
                    }
                }

                if (longest != null)
                {
                    d = c == nestedPaths.j(longest);
                }
                else
                {
                    d = false;
                }
            }

            return d;
        }

        /// <summary>
        /// Only brace tokens change depth; after a "}" entries deeper than the new depth are
        /// trimmed.
        /// </summary>
        private void TrackDepth(int c)
        {
            //a> open
            if (c == KeywordOpenBrace)
            {
                depth++;
            }
            //b> close
            else if (c == KeywordCloseBrace)
            {
                depth--;
                TrimNestedDepths();
            }
        }

        //discard depths deeper than the current one
        private void TrimNestedDepths()
        {
            // Scans back from the end while entries exceed depth, relying on nestedDepths rising
            // toward its end; e.g. [1, 3, 5] with depth 2 stops at index 0, so nestedDepths.F is
            // called with 1.
            int count = nestedDepths.d();
            int i = count - 1;

            while (i >= 0)
            {
                if (nestedDepths.K(i) > depth)
                {
                    i--;
                }
                else
                {
                    break;
                }
            }

            int k = i + 1;

            // nestedDepths.F is called only when at least one trailing entry was deeper.
            if (k != count)
            {
                nestedDepths.F(i + 1);
            }
        }

        /// <summary>
        /// isNested holds only at a recorded depth under a properties key whose registered
        /// container matches; every other case resets it.
        /// </summary>
        private void UpdateNested()
        {
            if (nestedDepths.Contains(depth) && currentKeyKeyword == KeywordProperties && IsNestedDepth(depth))
            {
                isNested = true;
            }
            else
            {
                isNested = false;
            }
        }

        /// <summary>
        /// Value text for extensions: base.h, or when StringUtil.vO(base.h) holds, the ToString of
        /// a non-empty gathered array, else the empty string.
        /// </summary>
        private string GetValueText()
        {
            string c = StringUtil.vO(base.h) ?
                arrayValues != null && arrayValues.d() > 0 ? arrayValues.ToString() : ""
                : base.h;

            return c;
        }

        /// <summary>
        /// These two containers introduce a level of property names, which HandleMemberStart
        /// records as nested.
        /// </summary>
        private bool IsPropertyContainer()
        {
            bool d = currentKeyword == KeywordProperties || currentKeyword == KeywordDependentSchemas;

            return d;
        }

        /// <summary>
        /// Exact, case-sensitive match that folds synonyms such as $defs and definitions or items
        /// and prefixItems; json counts as root only when schemaPath is /json, braces get ids for
        /// TrackDepth, and any other token gives -1.
        /// </summary>
        private int GetKeywordId(string c)
        {
            if (c.Equals("$jsonSchema") || c.Equals("schema") || c.Equals("jsonSchema") || c.Equals("root"))
            {
                return KeywordRoot;
            }
            else if (c.Equals("properties"))
            {
                return KeywordProperties;
            }
            else if (c.Equals("id") || c.Equals("$id"))
            {
                return KeywordId;
            }
            else if (c.Equals("type") || c.Equals("bsonType"))
            {
                return KeywordType;
            }
            else if (c.Equals("children"))
            {
                return KeywordChildren;
            }
            else if (c.Equals("$defs") || c.Equals("definitions"))
            {
                return KeywordDefinitions;
            }
            else if (c.Equals("contains"))
            {
                return KeywordContains;
            }
            else if (c.Equals("items") || c.Equals("prefixItems"))
            {
                return KeywordItems;
            }
            else if (c.Equals("dependentSchemas"))
            {
                return KeywordDependentSchemas;
            }
            else if (c.Equals("dependentRequired"))
            {
                return KeywordDependentRequired;
            }
            else if (c.Equals("$ref") || c.Equals("$recursiveRef"))
            {
                return KeywordReference;
            }
            else if (c.Equals("allOf"))
            {
                return KeywordAllOf;
            }
            else if (c.Equals("anyOf"))
            {
                return KeywordAnyOf;
            }
            else if (c.Equals("oneOf"))
            {
                return KeywordOneOf;
            }
            else if (c.Equals("title"))
            {
                return KeywordTitle;
            }
            else if (c.Equals("description"))
            {
                return KeywordDescription;
            }
            else if (c.Equals("required"))
            {
                return KeywordRequired;
            }
            else if (c.Equals("$schema"))
            {
                return KeywordSchemaUri;
            }
            else if (c.Equals("json") && schemaPath.Equals("/json"))
            {
                return KeywordRoot;
            }
            else if (c.Equals("{"))
            {
                return KeywordOpenBrace;
            }
            else if (c.Equals("}"))
            {
                return KeywordCloseBrace;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Containers whose entries become child nodes; properties is tested apart because it also
        /// starts nesting.
        /// </summary>
        private bool IsChildContainer(int c)
        {
            bool d = c == KeywordDependentSchemas || c == KeywordDefinitions || c == KeywordItems
                || c == KeywordAllOf || c == KeywordAnyOf || c == KeywordOneOf
                || c == KeywordChildren || c == KeywordContains;

            return d;
        }

        /// <summary>
        /// allOf, anyOf and oneOf, whose array entries are matched by path rather than by name.
        /// </summary>
        private bool IsCombinator(int c)
        {
            bool d = c == KeywordAllOf || c == KeywordAnyOf || c == KeywordOneOf;

            return d;
        }

        private bool IsObjectEnd(string c)
        {
            bool d = c.Equals("}");

            return d;
        }

        private bool IsObjectStart(string c)
        {
            bool d = c.Equals("{");

            return d;
        }

        private bool IsConstraint(string c)
        {
            bool d = constraintKeywords.Contains(c);

            return d;
        }

        /// <summary>
        /// True for a key other than "}" that StringUtil.tg does not match against "]", "" and
        /// $ref, provided the previous token is not "}", so a key whose value was an object is
        /// never an extension.
        /// </summary>
        private bool IsExtension(string c)
        {
            bool d = false;

            if (!IsObjectEnd(c))
            {
                string[] excluded = new string[] { "]", "", "$ref" };

                if (!StringUtil.tg(excluded, c, true))
                {
                    d = !IsObjectEnd(previousToken);
                }
            }

            return d;
        }

        /// <summary>
        /// HandleMemberEnd uses this to keep keys that carry values from being attached as child
        /// nodes.
        /// </summary>
        private bool IsAttributeKey(string c)
        {
            bool d = IsConstraint(c) || IsExtension(c);

            return d;
        }

        /// <summary>
        /// keywords decides which member names are not kept as a node's f; constraintKeywords
        /// decides which values go to m and which member starts cut the node path. Several names
        /// sit in both lists.
        /// </summary>
        private void InitKeywords()
        {
            keywords.Add("unevaluatedItems");
            keywords.Add("$schema");
            keywords.Add("$id");
            keywords.Add("id");
            keywords.Add("$recursiveAnchor");
            keywords.Add("$jsonSchema");
            keywords.Add("title");
            keywords.Add("required");
            keywords.Add("description");


            keywords.Add("properties");

            keywords.Add("dependentRequired");

            keywords.Add("type");
            keywords.Add("bsonType");

            keywords.Add("unevaluatedProperties");

            keywords.Add("exclusiveMinimum");
            keywords.Add("exclusiveMaximum");

            keywords.Add("minimum");
            keywords.Add("maximum");
            keywords.Add("minLength");
            keywords.Add("maxLength");



            keywords.Add("$defs");
            keywords.Add("definitions");

            keywords.Add("additionalProperties");
            keywords.Add("$comment");
            keywords.Add("readOnly");
            keywords.Add("writeOnly");
            keywords.Add("$anchor");

            keywords.Add("maxContains");
            keywords.Add("minContains");
            keywords.Add("maxProperties");
            keywords.Add("minProperties");

            keywords.Add("contentEncoding");
            keywords.Add("contentMediaType");
            keywords.Add("deprecated");

            keywords.Add("items");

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

        //KEYWORD IDENTIFIERS
        private static int KeywordRoot = 0;
        private static int KeywordProperties = 1;
        private static int KeywordId = 2;
        private static int KeywordType = 3;
        private static int KeywordChildren = 4;
        private static int KeywordDefinitions = 5;
        private static int KeywordContains = 6;
        private static int KeywordItems = 7;
        private static int KeywordDependentSchemas = 8;
        private static int KeywordDependentRequired = 9;
        private static int KeywordReference = 10;
        private static int KeywordAllOf = 11;
        private static int KeywordAnyOf = 12;
        private static int KeywordOneOf = 13;
        private static int KeywordTitle = 14;
        private static int KeywordDescription = 15;
        private static int KeywordRequired = 16;
        private static int KeywordSchemaUri = 17;
        private static int KeywordOpenBrace = 18;
        private static int KeywordCloseBrace = 19;
    }
}
