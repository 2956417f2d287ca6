/*
 * Builds a tree of schema nodes from a stream of JSON tokens, starting once the path reaches
 * schemaXPath or a root keyword name. Each token passed to Ys and Yx is classified by
 * GetKeywordType, which also moves the brace depth in level. Container keywords such as
 * properties, items, definitions or the combinators push the node being built onto elementStack
 * under headParent. When the matching close arrives, AttachToParent pops it and AddToParent files
 * it under the parent list chosen by parentType, while ApplyKeywordValue writes scalar keywords
 * onto the open node, using arrays gathered by YJ. Yn must run before the token callbacks, since
 * it sets schemaXPath and fills the keyword lists.
 */
using System;

namespace ConnectionProperties
{
    internal class JsonSchemaReader : Ny
    {
        /// <summary>
        /// Keyword categories returned by GetKeywordType, with -1 for an unrecognised token;
        /// synonyms share one code, e.g. both items and prefixItems give Items, and OpenBrace and
        /// CloseBrace are used only by UpdateLevel to move level.
        /// </summary>
        private const int Root = 0;
        private const int Properties = 1;
        private const int IdKeyword = 2;
        private const int TypeKeyword = 3;
        private const int Children = 4;
        private const int Definitions = 5;
        private const int Contains = 6;
        private const int Items = 7;
        private const int DependentSchemas = 8;
        private const int DependentRequired = 9;
        private const int Reference = 10;
        private const int AllOf = 11;
        private const int AnyOf = 12;
        private const int OneOf = 13;
        private const int Title = 14;
        private const int Description = 15;
        private const int Required = 16;
        private const int SchemaKeyword = 17;
        private const int OpenBrace = 18;
        private const int CloseBrace = 19;

        /// <summary>
        /// Node currently being filled, or null between nodes; it is pushed onto elementStack when
        /// a container keyword opens beneath it, and moved to completedElements if a new schema
        /// begins while it is still set.
        /// </summary>
        private Nr currentElement;
        /// <summary>
        /// Array entries gathered by YJ while inside brackets; the keyword that owns the array
        /// (type, required, a dependentRequired name or a generic value) consumes the list and
        /// resets it to null.
        /// </summary>
        private ValueList<string> pendingValues;
        /// <summary>
        /// Result of GetCloseReason after the last close inside a schema; HandleStartElement
        /// compares it with NF&lt;ConfigTreeNode&gt;.Q to tell whether that close followed a
        /// closing brace.
        /// </summary>
        private int lastCloseReason;
        /// <summary>
        /// Snapshot of J.ToString() taken first in each Ys and Yx, so every helper within one call
        /// compares against the same path.
        /// </summary>
        private string currentPath;

        /// <summary>
        /// Finished top-level nodes, one added per schema whose root closes or per unfinished node
        /// displaced by a new schema start.
        /// </summary>
        private ValueList<Nr> completedElements = new ValueList<Nr>();
        /// <summary>
        /// Schema keyword names as opposed to property names; a node opened under one of these gets
        /// no K unless it sits inside a nested object.
        /// </summary>
        private ValueList<string> keywords = new ValueList<string>();
        /// <summary>
        /// Keywords whose values ApplyKeywordValue stores as text in the node's m map, and for
        /// which HandleStartElement derives a new node's path from the part of currentPath before
        /// the keyword.
        /// </summary>
        private ValueList<string> valueKeywords = new ValueList<string>();
        /// <summary>
        /// Ancestors of currentElement; each frame remembers the container name it was opened
        /// under, which becomes headParent again when that container closes.
        /// </summary>
        private ItemStack<SchemaStackEntry> elementStack = new ItemStack<SchemaStackEntry>();
        /// <summary>
        /// Name-to-array map collected while parentType is DependentRequired; handed to the stack
        /// top and replaced by a fresh map when that keyword closes.
        /// </summary>
        private ConfigMap<string, ValueList<string>> dependentRequired = new ConfigMap<string, ValueList<string>>();

        /// <summary>
        /// Path at which schema reading starts; set by Yn, defaulting to /json/$jsonSchema when Yn
        /// gets no entries.
        /// </summary>
        private string schemaXPath = "";
        /// <summary>
        /// Name of the innermost open container keyword, or root right after BeginSchemaElement;
        /// parentType holds its GetKeywordType code.
        /// </summary>
        private string headParent = "";
        /// <summary>
        /// Last token handled inside a schema, used to tell whether a close follows a closing brace
        /// or bracket and whether a start follows an opening brace.
        /// </summary>
        private string previousToken = "";
        private bool inJsonSchemaObject = false;
        /// <summary>
        /// Category of the token in the current callback, set before UpdateLevel and the handlers
        /// run.
        /// </summary>
        private int currentType = -1;
        private int parentType = -1;
        /// <summary>
        /// True while tokens sit inside an object recorded as a properties or dependentSchemas
        /// body, so keyword names there are taken as property names rather than schema keywords.
        /// </summary>
        private bool inNestedObject = false;
        /// <summary>
        /// Brace depth, starting at -1 so the first opening brace brings it to 0.
        /// </summary>
        private int level = -1;
        /// <summary>
        /// Depths at which a properties or dependentSchemas object begins; entries are added one
        /// deeper than the current level, and TrimObjectLevels scans from the end expecting the
        /// deepest entries last.
        /// </summary>
        private ValueList<int> objectLevels = new ValueList<int>();
        /// <summary>
        /// First depth recorded for each path that opened such an object; IsObjectLevel matches
        /// currentPath against these paths.
        /// </summary>
        private ConfigMap<string, int> levelByPath = new ConfigMap<string, int>();

        public JsonSchemaReader() : base(new sjH().G())
        {
        }

        /// <summary>
        /// Takes the schema path from d: no entries selects /json/$jsonSchema, one entry is used as
        /// given, and more than one throws ProviderException before the keyword lists are filled.
        /// </summary>
        public override void Yn(ItemList<string> d)
        {
            base.Yn(d);

            if (d.fs() == 0)
            {
                schemaXPath = "/json/$jsonSchema";
            }
            else if (d.fs() > 1)
            {
                throw new ProviderException("JsonSchemaReader", "Only 1 repeat xPath supported!");
            }
            else
            {
                schemaXPath = d.Kf(0);
            }

            InitializeKeywords();
        }

        /// <summary>
        /// Captures the path and updates the depth before anything else so the helpers see state
        /// after this token; outside a schema the token can only start one, and previousToken is
        /// set last so the helpers still see the token before g.
        /// </summary>
        public override void Ys(string g)
        {
            base.Ys(g);

            currentPath = J.ToString();

            currentType = GetKeywordType(g);
            UpdateLevel(currentType);
            if (!inJsonSchemaObject)
            {
                BeginSchemaElement(g);
            }
            else
            {
                HandleStartElement(g);
            }

            previousToken = g;
        }

        /// <summary>
        /// Adds ajy to pendingValues only inside a schema and only when ake.w(ake.c() - 1) equals
        /// an opening bracket; the list is created on the first such value.
        /// </summary>
        public override void YJ(string d)
        {
            base.YJ(d);

            if (!inJsonSchemaObject)
            {
                return;
            }

            if (!ake.w(ake.c() - 1).Equals("["))
            {
                return;
            }

            if (pendingValues == null)
            {
                pendingValues = new ValueList<string>();
            }
            pendingValues.Add(ajy);
        }

        /// <summary>
        /// Mirrors Ys, but inside a schema HandleEndElement runs before base.Yx, and the close
        /// reason is computed afterwards from previousToken, which still holds the token preceding
        /// d.
        /// </summary>
        public override void Yx(string d)
        {
            currentPath = J.ToString();

            currentType = GetKeywordType(d);
            UpdateLevel(currentType);

            // End events outside a schema only reach the base call, so the path unwinds as it does
            // for start events.
            if (!inJsonSchemaObject)
            {
                base.Yx(d);
                return;
            }

            HandleEndElement(d);

            base.Yx(d);

            lastCloseReason = GetCloseReason();

            previousToken = d;
        }

        /// <summary>
        /// Classifies the token before the current close: a closing brace gives Q, a token
        /// StringUtil2.gM matches with a closing bracket gives ajg, and anything else gives s.
        /// </summary>
        private int GetCloseReason()
        {
            int reason;

            if (IsClosingBrace(previousToken))
            {
                reason = NF<ConfigTreeNode>.Q;
                return reason;
            }

            if (StringUtil2.gM(previousToken, "]"))
            {
                reason = NF<ConfigTreeNode>.ajg;
                return reason;
            }

            reason = NF<ConfigTreeNode>.s;

            return reason;
        }

        /// <summary>
        /// The parameterless overload does nothing here; only YJ(string) collects values.
        /// </summary>
        protected internal override void YJ()
        {
        }

        /// <summary>
        /// A container keyword outside a nested object opens a level and becomes headParent; a name
        /// directly under headParent, not at a recorded object depth, starts a new node; a
        /// dependentRequired token only becomes headParent.
        /// </summary>
        private void HandleStartElement(string d)
        {
            UpdateNestedState();

            if ((currentType == Properties || IsContainerType(currentType)) && !inNestedObject)
            {
                // A properties or dependentSchemas object marks the next depth as an object level,
                // once per depth, and RecordLevel keeps the first depth seen for this path.
                if (IsPropertyContainer() && !objectLevels.Contains(level))
                {
                    inNestedObject = true;
                    objectLevels.Add(level + 1);
                    RecordLevel(level + 1);
                }

                // A frame is pushed when the stack is empty or its top belongs to another
                // container, using an empty Nr if no node is open; under the same container only a
                // real open node is pushed, so siblings do not stack empty frames.
                if (elementStack.t() == 0 || !elementStack.V().GetParentName().Equals(headParent))
                {
                    elementStack.N(new SchemaStackEntry(headParent, currentElement != null ? currentElement : new Nr()));
                    currentElement = null;
                }
                else if (currentElement != null)
                {
                    elementStack.N(new SchemaStackEntry(headParent, currentElement));
                    currentElement = null;
                }

                headParent = d;
                parentType = GetKeywordType(headParent);
                return;
            }

            // Example: with headParent properties and d age, a path ending properties/age matches;
            // a name for which StringUtil2.Ak holds is matched as ~empty~.
            if (currentPath.EndsWith(headParent + "/" + (StringUtil2.Ak(d) ? "~empty~" : d)) && !IsObjectLevel(level - 1))
            {
                // Skip when a node is already open, or inside allOf, anyOf or oneOf unless the
                // token follows an opening brace or the last close followed a closing brace, so
                // only a branch's first key starts a node.
                if (currentElement != null || (IsCombinatorType(parentType) && !IsOpeningBrace(previousToken) && lastCloseReason != NF<ConfigTreeNode>.Q))
                {
                    return;
                }

                currentElement = new Nr();
                // For a value keyword outside a nested object, the path comes from StringUtil2's
                // sibling StringSlicer.G over currentPath up to the index of /d; otherwise the
                // node takes currentPath itself.
                currentElement.s = valueKeywords.Contains(d) && !inNestedObject ?
                            StringSlicer.G(currentPath, 0, currentPath.IndexOf("/" + d)) :
                            currentPath;

                // K is set for non-keyword names, and for any name inside a nested object, where
                // keyword names can be property names.
                if (!keywords.Contains(d) || inNestedObject)
                {
                    currentElement.K = d;
                }
            }
            else if (currentType == DependentRequired)
            {
                // dependentRequired opens no node; becoming headParent lets HandleEndElement file
                // each entry into the dependentRequired map.
                headParent = d;
                parentType = GetKeywordType(headParent);
            }
        }

        /// <summary>
        /// Dispatches an end token by the enclosing container: the container's own close attaches
        /// and restores headParent, a direct child's close attaches currentElement, a combinator
        /// attaches a matching branch or stacked frame, dependentRequired fills its map, a Root
        /// close finishes the schema, and other tokens apply a value to the open node.
        /// </summary>
        private void HandleEndElement(string g)
        {
            UpdateNestedState();

            if (parentType == Properties || IsContainerType(parentType))
            {
                // Closing the container itself: attach what is open, then restore headParent from
                // the frame that is now on top.
                if (currentType == parentType && !inNestedObject)
                {
                    AttachToParent(g);
                    headParent = elementStack.V().GetParentName();
                    parentType = GetKeywordType(headParent);
                }
                else if ((currentPath.EndsWith(headParent + "/" + (StringUtil2.Ak(g) ? "~empty~" : g))
                          && !IsContainerType(currentType)
                          && !(IsKeywordOrValue(g) && !IsClosingBrace(previousToken)))
                         || inNestedObject)
                {
                    // The reference is resolved before attaching because currentElement is cleared
                    // right after.
                    if (currentType == Reference)
                        currentElement.W = ResolveReferencePath();
                    AttachToParent(g);
                    currentElement = null;
                }
                else if (IsCombinatorType(parentType))
                {
                    // A branch node whose path equals the current path is complete; otherwise a
                    // stacked combinator frame at this path is attached under headParent;
                    // otherwise the token is a keyword value for the open node.
                    if (currentElement != null && currentElement.s.Equals(currentPath))
                    {
                        AttachToParent(g);
                    }
                    else if (elementStack.t() != 0
                             && IsCombinatorType(GetKeywordType(elementStack.V().Name))
                             && elementStack.V().Element.s.Equals(currentPath))
                    {
                        AttachToParent(headParent);
                    }
                    else
                    {
                        ApplyKeywordValue(g);
                    }
                }
                else
                {
                    ApplyKeywordValue(g);
                }
            }
            else if (parentType == DependentRequired)
            {
                // When dependentRequired closes, the whole collected map is set on the stack top
                // and a new map is started, and each name inside stores its own array of values.
                if (currentType == parentType)
                {
                    elementStack.V().SetDependentRequired(dependentRequired);
                    dependentRequired = new ConfigMap<string, ValueList<string>>();
                    headParent = elementStack.V().GetParentName();
                    parentType = GetKeywordType(headParent);
                }
                else if (currentPath.EndsWith(headParent + "/" + g))
                {
                    // Stores the array gathered by YJ under the name g, then resets pendingValues
                    // so the next name starts empty.
                    dependentRequired.w(g, pendingValues);
                    pendingValues = null;
                }
            }
            else if (currentType == Root)
            {
                // The finished schema is taken from the stack top and popped; if reading the stack
                // throws, currentElement is taken instead, and in both cases reading stops until
                // BeginSchemaElement sees a new start.
                try
                {
                    this.completedElements.Add(elementStack.V().GetElement());
                    elementStack.p();
                    inJsonSchemaObject = false;
                }
                catch (Exception)
                {
                    this.completedElements.Add(currentElement);
                    currentElement = null;
                    inJsonSchemaObject = false;
                }
            }
            else if (currentType == Reference)
            {
                ApplyKeywordValue(g);
            }
            else
            {
                ApplyKeywordValue(g);
            }
        }

        /// <summary>
        /// The stack top is popped into its parent only when no node is open, its path equals
        /// currentPath, and it was opened under headParent with name g or is an unnamed frame (Name
        /// equals ParentName) closing at a ~empty~ path; otherwise an open currentElement is
        /// attached and cleared, and with neither nothing changes.
        /// </summary>
        private void AttachToParent(string g)
        {
            SchemaStackEntry top = elementStack.V();

            bool closesTop = ((top.GetParentName().Equals(headParent) && top.Name.Equals(g))
                                || (top.Name.Equals(top.ParentName) && currentPath.EndsWith("~empty~")))
                             && top.Element.s.Equals(currentPath)
                             && currentElement == null;

            if (closesTop)
            {
                // Popping before AddToParent makes the child land on the frame beneath it.
                Nr temp = top.GetElement();

                elementStack.p();

                AddToParent(temp);
            }
            else if (currentElement != null)
            {
                AddToParent(currentElement);
                currentElement = null;
            }
        }

        /// <summary>
        /// Files child into the stack top's list chosen by parentType, keying definitions by
        /// currentPath; for any other parentType nothing is added.
        /// </summary>
        private void AddToParent(Nr child)
        {
            if (parentType == Properties)
            {
                elementStack.V().AddProperty(child);
            }
            else if (parentType == Items)
            {
                elementStack.V().AddItem(child);
            }
            else if (parentType == Definitions)
            {
                elementStack.V().AddDefinition(this.currentPath, child);
            }
            else if (parentType == DependentSchemas)
            {
                elementStack.V().AddDependentSchema(child);
            }
            else if (parentType == AllOf)
            {
                elementStack.V().AddAllOf(child);
            }
            else if (parentType == AnyOf)
            {
                elementStack.V().AddAnyOf(child);
            }
            else if (parentType == OneOf)
            {
                elementStack.V().AddOneOf(child);
            }
            else if (parentType == Children)
            {
                elementStack.V().AddChild(child);
            }
            else if (parentType == Contains)
            {
                elementStack.V().AddContains(child);
            }
        }

        /// <summary>
        /// Targets currentElement, else the stack top's node, else returns; dedicated keywords are
        /// tested before valueKeywords, so title, type, id or required reach their own fields
        /// although they are also listed as value keywords.
        /// </summary>
        private void ApplyKeywordValue(string g)
        {
            Nr target;

            if (currentElement != null)
            {
                target = currentElement;
            }
            else if (elementStack.t() != 0)
            {
                target = elementStack.V().GetElement();
            }
            else
            {
                return;
            }

            if (currentType == TypeKeyword)
            {
                // When StringUtil2.Ak holds for ajy, the gathered array replaces n, or n becomes
                // null if none was gathered; otherwise the single value is appended to n.
                if (StringUtil2.Ak(ajy))
                {
                    if (pendingValues != null && pendingValues.G() > 0)
                        target.n = pendingValues;
                    else
                        target.n = null;
                    pendingValues = null;
                }
                else
                {
                    target.n.Add(ajy);
                }
            }
            else if (currentType == Title)
            {
                target.ajm = ajy;
            }
            else if (currentType == Description)
            {
                target.f = ajy;
            }
            else if (currentType == IdKeyword)
            {
                target.Q = ajy;
            }
            else if (currentType == SchemaKeyword)
            {
                target.e = ajy;
            }
            else if (currentType == Required)
            {
                if (pendingValues != null && pendingValues.G() > 0)
                    target.y = pendingValues;
                else
                    target.y = null;
                pendingValues = null;
            }
            else if (currentType == Reference)
            {
                target.W = ResolveReferencePath();
            }
            else if (IsValueKeyword(g))
            {
                // Remaining value keywords store ajy as text in m; other tokens that pass
                // HasKeywordValue store GetJsonValue in w and consume the gathered array.
                target.m.w(g, ajy);
            }
            else if (HasKeywordValue(g))
            {
                target.w.w(g, GetJsonValue());
                pendingValues = null;
            }
        }

        /// <summary>
        /// Starts a schema when the token is a root name, the path equals schemaXPath, or the path
        /// is schemaXPath/d for a non-reference name; the depth bookkeeping is reset so object
        /// levels from an earlier schema are not matched again.
        /// </summary>
        private void BeginSchemaElement(string d)
        {
            bool isRoot = currentType == Root || schemaXPath.Equals(this.currentPath);

            if (!isRoot && (!(schemaXPath + "/" + d).Equals(this.currentPath) || currentType == Reference))
            {
                return;
            }

            if (currentElement != null)
            {
                completedElements.Add(currentElement);
            }

            currentElement = new Nr();

            currentElement.s = this.currentPath;

            inJsonSchemaObject = true;

            if (!isRoot && !keywords.Contains(d))
            {
                currentElement.K = d;
            }

            // root maps to Root in GetKeywordType, which is the 0 set into parentType.
            headParent = "root";

            parentType = 0;

            objectLevels = new ValueList<int>();

            levelByPath = new ConfigMap<string, int>();
        }

        /// <summary>
        /// Replaces each # in ajy with a node path: that of elementStack.Q(0) when the stack is not
        /// empty, else that of currentElement; e.g. #/definitions/x with path /json/$jsonSchema
        /// gives /json/$jsonSchema/definitions/x.
        /// </summary>
        private string ResolveReferencePath()
        {
            string s = ajy.Replace("#", elementStack.t() == 0
                                    ? currentElement.s
                                    : elementStack.Q(0).Element.s);

            return s;
        }

        /// <summary>
        /// Keeps only the first depth recorded for a path; later calls for the same path are
        /// ignored.
        /// </summary>
        private void RecordLevel(int d)
        {
            if (levelByPath.ContainsKey(currentPath))
            {
                return;
            }

            levelByPath.w(currentPath, d);
        }

        /// <summary>
        /// True only when d is a recorded object depth and the longest recorded path that
        /// StringUtil2.S accepts against currentPath was recorded with depth d; if paths recorded
        /// at 2 and 4 both match, the longer one wins, so d must be 4.
        /// </summary>
        private bool IsObjectLevel(int d)
        {
            if (!objectLevels.Contains(d))
            {
                return false;
            }

            IBoxedSource value = levelByPath.k();

            string lastEntry = null;

            while (value.HasValue())
            {
                string b = (string)value.GetBoxed();

                if (StringUtil2.S(this.currentPath, b, true))
                {
                    if (lastEntry == null || lastEntry.Length < b.Length)
                    {
                        lastEntry = b;
                    }
                }
            }

            if (lastEntry != null && d == levelByPath.t(lastEntry))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An opening brace deepens level and a closing brace lowers it and then trims object
        /// depths; other tokens leave it unchanged.
        /// </summary>
        private void UpdateLevel(int d)
        {
            if (d == OpenBrace)
            {
                level++;
            }
            else if (d == CloseBrace)
            {
                level--;

                TrimObjectLevels();
            }
        }

        /// <summary>
        /// Walks back from the end while entries exceed level and passes the first such index to
        /// objectLevels.w; e.g. entries 1, 3, 4 at level 2 give x = 1, and nothing is called when
        /// no entry exceeds level.
        /// </summary>
        private void TrimObjectLevels()
        {
            int s = objectLevels.G();
            int i = s - 1;

            while (i >= 0 && objectLevels.C(i) > level)
            {
                i--;
            }

            int x = i + 1;

            if (x != s)
            {
                objectLevels.w(x);
            }
        }

        /// <summary>
        /// Recomputed at each start and end inside a schema: nested only when this depth is a
        /// recorded object depth, the enclosing container is properties, and IsObjectLevel ties
        /// this depth to the closest recorded path.
        /// </summary>
        private void UpdateNestedState()
        {
            if (objectLevels.Contains(level) && parentType == Properties && IsObjectLevel(level))
            {
                inNestedObject = true;
            }
            else
            {
                inNestedObject = false;
            }
        }

        /// <summary>
        /// Uses ajy unless StringUtil2.Ak holds for it; then the gathered array's ToString, or an
        /// empty string when nothing was gathered.
        /// </summary>
        private string GetJsonValue()
        {
            string value = StringUtil2.Ak(ajy)
                ? pendingValues != null && pendingValues.G() > 0
                    ? pendingValues.ToString()
                    : ""
                : ajy;

            return value;
        }

        /// <summary>
        /// Only these two keywords open an object whose keys are names rather than schema keywords.
        /// </summary>
        private bool IsPropertyContainer()
        {
            return currentType == Properties || currentType == DependentSchemas;
        }

        /// <summary>
        /// Maps a token to its category code; json counts as Root only when schemaXPath is exactly
        /// /json, and an unlisted token gives -1, which no category test matches.
        /// </summary>
        private int GetKeywordType(string g)
        {
            if (g.Equals("$jsonSchema") ||
                g.Equals("schema") ||
                g.Equals("jsonSchema") ||
                g.Equals("root"))
            {
                return Root;
            }
            else if (g.Equals("properties"))
            {
                return Properties;
            }
            else if (g.Equals("id") || g.Equals("$id"))
            {
                return IdKeyword;
            }
            else if (g.Equals("type") || g.Equals("bsonType"))
            {
                return TypeKeyword;
            }
            else if (g.Equals("children"))
            {
                return Children;
            }
            else if (g.Equals("$defs") || g.Equals("definitions"))
            {
                return Definitions;
            }
            else if (g.Equals("contains"))
            {
                return Contains;
            }
            else if (g.Equals("items") || g.Equals("prefixItems"))
            {
                return Items;
            }
            else if (g.Equals("dependentSchemas"))
            {
                return DependentSchemas;
            }
            else if (g.Equals("dependentRequired"))
            {
                return DependentRequired;
            }
            else if (g.Equals("$ref") || g.Equals("$recursiveRef"))
            {
                return Reference;
            }
            else if (g.Equals("allOf"))
            {
                return AllOf;
            }
            else if (g.Equals("anyOf"))
            {
                return AnyOf;
            }
            else if (g.Equals("oneOf"))
            {
                return OneOf;
            }
            else if (g.Equals("title"))
            {
                return Title;
            }
            else if (g.Equals("description"))
            {
                return Description;
            }
            else if (g.Equals("required"))
            {
                return Required;
            }
            else if (g.Equals("$schema"))
            {
                return SchemaKeyword;
            }
            else if (g.Equals("json") && schemaXPath.Equals("/json"))
            {
                return Root;
            }
            else if (g.Equals("{"))
            {
                return OpenBrace;
            }
            else if (g.Equals("}"))
            {
                return CloseBrace;
            }

            return -1;
        }

        /// <summary>
        /// Containers whose children are filed through AddToParent; callers test Properties
        /// separately.
        /// </summary>
        private bool IsContainerType(int r)
        {
            return r == DependentSchemas
            || r == Definitions
            || r == Items
            || r == AllOf
            || r == AnyOf
            || r == OneOf
            || r == Children
            || r == Contains;
        }

        /// <summary>
        /// allOf, anyOf and oneOf hold arrays of branch schemas, which get the extra start and end
        /// checks in the handlers.
        /// </summary>
        private bool IsCombinatorType(int r)
        {
            return r == AllOf
            || r == AnyOf
            || r == OneOf;
        }

        private bool IsClosingBrace(string d)
        {
            return d.Equals("}");
        }

        private bool IsOpeningBrace(string d)
        {
            return d.Equals("{");
        }

        private bool IsValueKeyword(string d)
        {
            return this.valueKeywords.Contains(d);
        }

        /// <summary>
        /// False for a closing brace, for tokens StringUtil2.u matches against ], the empty string
        /// and $ref, and for any token right after a closing brace.
        /// </summary>
        private bool HasKeywordValue(string d)
        {
            return !IsClosingBrace(d) &&
                   !StringUtil2.u(new[]
                         {
                             "]",
                             "",
                             "$ref"
                         },
                         d, true) &&
                   !IsClosingBrace(previousToken);
        }

        private bool IsKeywordOrValue(string d)
        {
            return IsValueKeyword(d) || HasKeywordValue(d);
        }

        /// <summary>
        /// Several names appear in both lists, so they are treated both as keywords for naming and
        /// as values stored in m.
        /// </summary>
        private void InitializeKeywords()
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

            valueKeywords.Add("maximum");
            valueKeywords.Add("minimum");
            valueKeywords.Add("exclusiveMaximum");
            valueKeywords.Add("exclusiveMinimum");
            valueKeywords.Add("multipleOf");
            valueKeywords.Add("maxLength");
            valueKeywords.Add("minLength");
            valueKeywords.Add("pattern");
            valueKeywords.Add("format");
            valueKeywords.Add("maxItems");
            valueKeywords.Add("minItems");
            valueKeywords.Add("uniqueItems");
            valueKeywords.Add("maxProperties");
            valueKeywords.Add("minProperties");
            valueKeywords.Add("title");
            valueKeywords.Add("description");
            valueKeywords.Add("$comment");
            valueKeywords.Add("readOnly");
            valueKeywords.Add("writeOnly");
            valueKeywords.Add("type");
            valueKeywords.Add("bsonType");
            valueKeywords.Add("id");
            valueKeywords.Add("$id");
            valueKeywords.Add("required");
            valueKeywords.Add("unevaluatedItems");
            valueKeywords.Add("additionalProperties");
        }
    }
}
