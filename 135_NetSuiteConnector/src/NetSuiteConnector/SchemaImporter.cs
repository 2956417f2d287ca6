/*
 * Builds type records from XML schema content, whether inside a WSDL or standalone, by handling
 * IWsdlHandler callbacks. Each record goes into an ImportState that it gets from an
 * ImportStateRegistry. LoadDocument gives this handler and the content to CurrentAttributes.
 * OnStartElement and OnEndElement then track the element path, the prefixes in scope and a section
 * number, and that number decides whether a MapNode, BranchNode or QueryNode is built or extended.
 * Each import is fetched or read from a cache and loaded by a nested SchemaImporter on the same
 * registry. Failures are kept in LoadError, which stops element handling and is rethrown once the
 * reader calls return.
 */
using System;

namespace NetSuiteConnector
{
    internal class SchemaImporter : IWsdlHandler
    {
        /// <summary>
        /// Kept so that nested importers created in ImportSchema can be given the same registry.
        /// </summary>
        private ImportStateRegistry registry;

        /// <summary>
        /// Holds the loaded-document keys, registered types and namespace strings; the constructor
        /// takes it from the registry using the provider's Iz() value.
        /// </summary>
        private ImportState importState;

        /// <summary>
        /// Passed to every SafeFileOps call in ImportSchema and to nested importers; it is null
        /// when the two-argument constructor is used.
        /// </summary>
        protected internal ErrorLogger processContext;

        /// <summary>
        /// Prefix to namespace bindings declared outside a schema element inside a WSDL;
        /// CurrentNamespaces picks between this table and schemaNamespaces.
        /// </summary>
        private LookupTable<string, string> wsdlNamespaces = new LookupTable<string, string>();

        /// <summary>
        /// Prefix to namespace bindings declared on or inside a schema element; it is cleared when
        /// the schema element ends.
        /// </summary>
        private LookupTable<string, string> schemaNamespaces = new LookupTable<string, string>();

        /// <summary>
        /// Keyed by the path string at the time of declaration and lists the prefixes declared
        /// there, so PopScopedPrefixes can remove them again.
        /// </summary>
        private LookupTable<string, ItemList2<string>> scopedPrefixes = new LookupTable<string, ItemList2<string>>();

        /// <summary>
        /// Supplies the attributes of the element being handled; every GetAttribute and attribute
        /// loop reads from it by index.
        /// </summary>
        protected internal XmlReaderWrapper CurrentAttributes = new XmlReaderWrapper();

        /// <summary>
        /// The first failure from ImportSchema is kept here, and once it is set OnStartElement
        /// ignores every later element.
        /// </summary>
        protected internal Exception LoadError = null;

        protected internal IMetadataGenerator ResourceProvider = null;

        /// <summary>
        /// The node that SetDocumentation writes annotation text into. It is reset at each
        /// complexType, simpleType or element start, so text from a later annotation is not written
        /// into an earlier node.
        /// </summary>
        private QueryNode currentNode = null;

        /// <summary>
        /// Receives "/" plus each local name at element start. Its ToString() is the path compared
        /// against schemaPath plus fixed suffixes, for example
        /// "/definitions/types/schema/complexType/sequence/element".
        /// </summary>
        private PathTracker path = new PathTracker();

        /// <summary>
        /// Starts as the document location, then becomes the schema's targetNamespace, or "" when
        /// that attribute is absent. Blank prefixes resolve to it.
        /// </summary>
        private string documentNamespace = "";

        /// <summary>
        /// The name of the simple or complex type being built. OnEndElement clears it when a
        /// section ends.
        /// </summary>
        private string currentTypeName = "";

        /// <summary>
        /// The path string of the schema element; each section test and each branch match is built
        /// from it.
        /// </summary>
        private string schemaPath = "";

        /// <summary>
        /// A one-entry memo for FindPrefix's second branch. It is cleared together with the prefix
        /// tables at the end of a wsdl or schema element, because its binding may no longer hold.
        /// </summary>
        private string cachedPrefix = "";

        private string cachedNamespace = "";

        /// <summary>
        /// Set only for locations starting with "http". ImportSchema resolves relative
        /// schemaLocation values against it.
        /// </summary>
        private string baseLocation = "";

        /// <summary>
        /// -1 means outside any section of interest. 0 means inside an import, 1 a top-level
        /// complexType, 2 a top-level simpleType, and 3 a top-level element. Section 3 switches to
        /// 1 or 2 when the element holds an anonymous type.
        /// </summary>
        private int section = -1;

        private bool inWsdl = false;
        private bool inSchema = false;

        /// <summary>
        /// The registry lookup here is what ties this importer to the same import state as its
        /// parent and children.
        /// </summary>
        public SchemaImporter(IMetadataGenerator provider, ImportStateRegistry stateRegistry)
        {
            ResourceProvider = provider;
            registry = stateRegistry;
            importState = stateRegistry.GetState(provider.Iz());
            schemaNamespaces = new LookupTable<string, string>();
        }

        /// <summary>
        /// ImportSchema uses this overload, so nested importers keep the same error logger.
        /// </summary>
        public SchemaImporter(ErrorLogger context, IMetadataGenerator provider, ImportStateRegistry stateRegistry) : this(provider, stateRegistry)
        {
            this.processContext = context;
        }

        /// <summary>
        /// CheckLoaded records the key before any parsing. A chain of imports that leads back to
        /// this document then stops at ImportSchema's IsLoaded check and does not load it again.
        /// </summary>
        public void LoadDocument(string content, string location)
        {
            if (CheckLoaded(location, true))
            {
                return;
            }
            // The test is case-insensitive, so "HTTP" locations also set baseLocation.
            if (location.ToLower().StartsWith("http"))
            {
                baseLocation = location;
            }
            documentNamespace = location;
            CurrentAttributes.y(this);
            CurrentAttributes.e(false);
            CurrentAttributes.C(false);
            CurrentAttributes.kO(content);
            // Errors stored by ImportSchema during the reader calls surface here. A
            // ConnectorException2 is rethrown as is; anything else is wrapped with code "500". A
            // nested importer's throw therefore lands in its parent's catch and becomes the
            // parent's LoadError.
            if (LoadError != null)
            {
                ResourceProvider.EF(LoadError);
                if (LoadError is ConnectorException2)
                {
                    throw (ConnectorException2)LoadError;
                }
                throw new ConnectorException2("500", StringUtil.kl(LoadError));
            }
        }

        public void SetLocation(string location)
        {
            baseLocation = location;
        }

        private bool IsLoaded(string location)
        {
            return CheckLoaded(location, false);
        }

        /// <summary>
        /// The key comes from DocumentKey, so two locations with the same key count as the same
        /// document. With markLoaded false this is a pure query.
        /// </summary>
        private bool CheckLoaded(string location, bool markLoaded)
        {
            string key = DocumentKey(location);
            if (importState.ContainsEntry(key))
            {
                return true;
            }
            if (markLoaded)
            {
                importState.AddEntry(key);
            }
            return false;
        }

        public void OnDocumentStart(string text)
        {
        }
        public void OnDocumentEnd(string text)
        {
        }
        public void OnAttributeAt(int index, string text)
        {
        }
        public void OnNotation(string name, string[] values)
        {
        }
        public void OnWhitespace(string text)
        {
        }
        public void OnCharacters(string text)
        {
        }
        public void OnEvdefenSection(string text)
        {
        }
        public void OnProcessingInstruction(string target, string data)
        {
        }
        public void OnDocType(string name, string data)
        {
        }

        /// <summary>
        /// Handles every opening tag. It uses only local names, so "xs:element" and "element" are
        /// treated alike, and it matches exact path strings to decide which part of a type the tag
        /// adds to.
        /// </summary>
        public void OnStartElement(string uri, string localName, string qualifiedName, bool isEmpty)
        {
            if (LoadError != null)
            {
                return;
            }
            string name = LocalName(qualifiedName);
            if (name.Equals("complexType") || name.Equals("simpleType") || name.Equals("element"))
            {
                currentNode = null;
            }
            // The path is extended before any test below, so every path comparison already
            // includes this element.
            path.FX("/" + name);
            if (name.Equals("wsdl"))
            {
                inWsdl = true;
            }
            if (name.Equals("schema"))
            {
                schemaPath = path.ToString();
                // GetAttribute returns "" when the attribute is missing, so a schema without
                // targetNamespace leaves documentNamespace as "".
                documentNamespace = GetAttribute("targetNamespace");
                RegisterTargetNamespace();
                inSchema = true;
            }
            // Runs after inWsdl and inSchema are set, so xmlns attributes on the schema element
            // itself go into schemaNamespaces and not wsdlNamespaces.
            ReadNamespaceDeclarations();
            string current = path.ToString();
            // A section is chosen only while none of 1 to 3 is active. Only direct children of the
            // schema element can start one, so deeper elements inherit the section of the
            // top-level declaration they sit in. Only the current path is lowercased before the
            // comparison.
            if (section <= 0)
            {
                string lowerPath = current.ToLower();
                if (lowerPath.Equals(schemaPath + "/import"))
                {
                    section = 0;
                }
                else if (lowerPath.Equals(schemaPath + "/complextype"))
                {
                    section = 1;
                }
                else if (lowerPath.Equals(schemaPath + "/simpletype"))
                {
                    section = 2;
                }
                else if (lowerPath.Equals(schemaPath + "/element"))
                {
                    section = 3;
                }
            }
            if (section < 0)
            {
                return;
            }
            // An import is acted on only at its own start tag; for children of an import, section
            // stays 0 and nothing happens.
            if (section == 0 && name.Equals("import"))
            {
                ImportSchema();
            }
            else if (section == 2)
            {
                // The namespace is worked out the same way as in BeginSimpleType, so GetType below
                // finds the node registered there.
                string prefix = FindPrefix(documentNamespace);
                string ns = ResolveNamespace(prefix);
                if (current.Equals(schemaPath + "/simpleType"))
                {
                    string typeName = GetAttribute("name");
                    // A simpleType already registered under this namespace and name is not created
                    // again.
                    if (!importState.ContainsType(ns, typeName))
                    {
                        this.BeginSimpleType(typeName);
                    }
                }
                else if (!StringUtil.Ot(currentTypeName))
                {
                    // The cast assumes the entry was registered as a MapNode by BeginSimpleType.
                    // That holds because section 2 is reached only through a simpleType start.
                    MapNode simpleType = (MapNode)importState.GetType(ns, currentTypeName);
                    if (current.Equals(schemaPath + "/simpleType/restriction") || current.Equals(schemaPath + "/element/simpleType/restriction") || current.Equals(schemaPath + "/element/simpleType/restriction/annotation/appinfo") || current.Equals(schemaPath + "/simpleType/restriction/annotation/appinfo"))
                    {
                        string baseType = GetAttribute("base");
                        string basePrefix = "";
                        if (baseType.IndexOf(':') > 0)
                        {
                            basePrefix = TextSlicer.l(baseType, 0, baseType.IndexOf(':'));
                            baseType = TextSlicer.cD(baseType, baseType.IndexOf(':') + 1);
                        }
                        // The base prefix is stored raw, not resolved; an unprefixed base leaves
                        // Owner empty. An appinfo node has no base and leaves both as they are.
                        if (!StringUtil.Ot(GetAttribute("base")))
                        {
                            simpleType.Owner = basePrefix;
                            simpleType.Alias = baseType;
                        }
                    }
                    else if (current.Equals(schemaPath + "/simpleType/restriction/enumeration") || current.Equals(schemaPath + "/element/simpleType/restriction/enumeration") || current.Equals(schemaPath + "/simpleType/restriction/annotation/appinfo/enumeration") || current.Equals(schemaPath + "/element/simpleType/annotation/appinfo/enumeration"))
                    {
                        // Covers enumerations both directly under a restriction and inside its
                        // annotation appinfo.
                        AddEnumerationValue(simpleType, GetAttribute("value"));
                    }
                    // Setting currentNode here lets documentation inside the restriction's
                    // annotation attach to the simple type itself.
                    currentNode = simpleType;
                }
            }
            else if (section == 1)
            {
                string prefix = FindPrefix(documentNamespace);
                string ns = ResolveNamespace(prefix);
                if (current.Equals(schemaPath + "/complexType"))
                {
                    // A complexType already registered under this namespace and name is not
                    // created again.
                    if (!importState.ContainsType(ns, GetAttribute("name")))
                    {
                        this.BeginComplexType(GetAttribute("name"));
                    }
                }
                else if (!StringUtil.Ot(currentTypeName))
                {
                    // The cast assumes BeginComplexType stored a BranchNode under the same
                    // namespace and currentTypeName.
                    BranchNode complexType = (BranchNode)importState.GetType(ns, currentTypeName);
                    if (current.Equals(schemaPath + "/complexType/simpleContent/extension") || current.Equals(schemaPath + "/element/complexType/simpleContent/extension"))
                    {
                        string baseType = null;
                        // No break, so if base appeared more than once, the last occurrence would
                        // win.
                        for (int i = 0; i < CurrentAttributes.p(); i++)
                        {
                            if (CurrentAttributes.N(i).Equals("base"))
                            {
                                baseType = CurrentAttributes.J(i);
                            }
                        }
                        if (!StringUtil.Ot(baseType) && baseType.IndexOf(':') > -1)
                        {
                            string basePrefix = TextSlicer.l(baseType, 0, baseType.IndexOf(':'));
                            string baseNamespace = ResolveNamespace(basePrefix);
                            baseType = TextSlicer.cD(baseType, baseType.IndexOf(':') + 1);
                            // Bases from the XML Schema namespace keep only Owner and Alias. Other
                            // bases are also linked through Catalog, Table, Column and Child to
                            // whatever importState holds for that namespace and name at this
                            // point.
                            if (baseNamespace != null && !baseNamespace.Equals("http://www.w3.org/2001/XMLSchema"))
                            {
                                complexType.Catalog = baseType;
                                complexType.Table = basePrefix;
                                complexType.Column = baseNamespace;
                                complexType.Child = importState.GetType(complexType.Column, complexType.Catalog);
                            }
                            complexType.Owner = basePrefix;
                            complexType.Alias = baseType;
                        }
                        currentNode = complexType;
                    }
                    else if (current.Equals(schemaPath + "/complexType/sequence/element") || current.Equals(schemaPath + "/complexType/complexContent/extension/sequence/element") || current.Equals(schemaPath + "/complexType/attribute") || current.Equals(schemaPath + "/complexType/complexContent/extension/attribute") || current.Equals(schemaPath + "/element/complexType/sequence/element") || current.Equals(schemaPath + "/element/complexType/complexContent/extension/sequence/element") || current.Equals(schemaPath + "/element/complexType/attribute") || current.Equals(schemaPath + "/element/complexType/complexContent/extension/attribute") || current.Equals(schemaPath + "/complexType/simpleContent/extension/attribute") || current.Equals(schemaPath + "/element/complexType/simpleContent/extension/attribute") || current.Equals(schemaPath + "/complexType/sequence/choice/element") || current.Equals(schemaPath + "/element/complexType/sequence/choice/element"))
                    {
                        // Every field starts as "", so missing name, type, minOccurs or maxOccurs
                        // attributes are stored as empty strings, not null.
                        string typePrefix = "";
                        string typeName = "";
                        string memberName = "";
                        string minOccurs = "";
                        string maxOccurs = "";
                        for (int i = 0; i < CurrentAttributes.p(); i++)
                        {
                            string attribute = CurrentAttributes.N(i);
                            if (attribute.Equals("name"))
                            {
                                memberName = CurrentAttributes.J(i);
                            }
                            else if (attribute.Equals("type"))
                            {
                                typeName = CurrentAttributes.J(i);
                                // A colon at index 0 is not treated as a prefix separator; the
                                // type is then kept whole with an empty prefix.
                                if (typeName.IndexOf(':') > 0)
                                {
                                    typePrefix = TextSlicer.l(typeName, 0, typeName.IndexOf(':'));
                                    typeName = TextSlicer.cD(typeName, typeName.IndexOf(':') + 1);
                                }
                            }
                            else if (attribute.Equals("minOccurs"))
                            {
                                minOccurs = CurrentAttributes.J(i);
                            }
                            else if (attribute.Equals("maxOccurs"))
                            {
                                maxOccurs = CurrentAttributes.J(i);
                            }
                        }
                        QueryNode member = new QueryNode();
                        member.Prefix = memberName;
                        member.Alias = typeName;
                        member.Function = minOccurs;
                        member.Parent = maxOccurs;
                        member.Owner = typePrefix;
                        member.Target = FindPrefix(documentNamespace);
                        // The member's Source is worked out from the owning type's Target prefix,
                        // not from the member's own type prefix.
                        member.Source = ResolveNamespace(complexType.Target);
                        member.Label = DocumentKey(documentNamespace);
                        // An unprefixed type gives typePrefix "". ResolveNamespace then returns
                        // documentNamespace, so such members are linked to types in the schema's
                        // own target namespace.
                        string typeNamespace = ResolveNamespace(typePrefix);
                        if (typeNamespace != null && !typeNamespace.Equals("http://www.w3.org/2001/XMLSchema"))
                        {
                            member.Catalog = typeName;
                            member.Table = typePrefix;
                            member.Column = typeNamespace;
                            member.Child = importState.GetType(member.Column, typeName);
                        }
                        // The tag's qualified name decides whether the member is filed as an
                        // element or an attribute.
                        AddMember(complexType, qualifiedName, member);
                        // Annotation documentation inside this element or attribute is then stored
                        // on the member, not on the owning type.
                        currentNode = member;
                    }
                    else if (current.Equals(schemaPath + "/complexType/complexContent/extension") || current.Equals(schemaPath + "/element/complexType/complexContent/extension"))
                    {
                        string baseType = GetAttribute("base");
                        string basePrefix = "";
                        if (baseType.IndexOf(':') > 0)
                        {
                            basePrefix = TextSlicer.l(baseType, 0, baseType.IndexOf(':'));
                            baseType = TextSlicer.cD(baseType, baseType.IndexOf(':') + 1);
                        }
                        else
                        {
                            basePrefix = DocumentKey(documentNamespace);
                        }
                        complexType.Table = basePrefix;
                        complexType.Catalog = baseType;
                        complexType.Column = ResolveNamespace(complexType.Table);
                        complexType.Child = importState.GetType(complexType.Column, baseType);
                        currentNode = complexType;
                    }
                    else if (current.StartsWith(schemaPath + "/complexType/sequence/element/simpleType/restriction"))
                    {
                        if (name.Equals("restriction"))
                        {
                            // The member is copied into a MapNode so it can hold enumeration
                            // values and facet pairs. f is called with the last index and the
                            // MapNode is then added, so later facet tags find it at that same
                            // index.
                            QueryNode lastMember = complexType.Arguments.x(complexType.Arguments.N() - 1);
                            MapNode restriction = new MapNode();
                            lastMember.CopyTo(restriction);
                            // An inline simpleType means the element had no type attribute, so
                            // Alias is blank, and the restriction's base supplies it.
                            if (StringUtil.Ot(restriction.Alias) && !StringUtil.Ot(GetAttribute("base")))
                            {
                                string baseType = GetAttribute("base");
                                if (baseType.IndexOf(':') > 0)
                                {
                                    restriction.Owner = TextSlicer.l(baseType, 0, baseType.IndexOf(':'));
                                    restriction.Alias = TextSlicer.cD(baseType, baseType.IndexOf(':') + 1);
                                }
                                else
                                {
                                    restriction.Alias = baseType;
                                }
                            }
                            complexType.Arguments.f(complexType.Arguments.N() - 1);
                            complexType.Arguments.Add(restriction);
                        }
                        else
                        {
                            // The cast relies on the restriction start tag, which precedes its
                            // child facets in the document, having already put a MapNode at that
                            // index.
                            MapNode restriction = (MapNode)complexType.Arguments.x(complexType.Arguments.N() - 1);
                            if (name.Equals("enumeration"))
                            {
                                // Unlike AddEnumerationValue, this adds the value without checking
                                // for duplicates.
                                restriction.Values.Add(GetAttribute("value"));
                            }
                            else
                            {
                                if (restriction.Pairs == null)
                                {
                                    restriction.Pairs = new LookupTable<string, string>();
                                }
                                // Any facet other than enumeration is keyed by its local name, for
                                // example "maxLength", with its value attribute as the value.
                                restriction.Pairs.J(name, GetAttribute("value"));
                            }
                        }
                    }
                }
            }
            else if (section == 3)
            {
                if (current.Equals(schemaPath + "/element"))
                {
                    // A top-level element with no type attribute carries an anonymous type. Its
                    // name is remembered so the nested simpleType or complexType can be registered
                    // under it.
                    string typeName = GetAttribute("type");
                    if (StringUtil.Ot(typeName))
                    {
                        currentTypeName = GetAttribute("name");
                    }
                    else
                    {
                        QueryNode element = new QueryNode();
                        element.Prefix = GetAttribute("name");
                        element.Source = documentNamespace;
                        element.Catalog = typeName;
                        // Only the first type attribute is examined. Without a colon, Alias, Table
                        // and Owner stay at QueryNode's defaults and Catalog keeps the raw type.
                        for (int i = 0; i < CurrentAttributes.p(); i++)
                        {
                            if (CurrentAttributes.N(i).Equals("type"))
                            {
                                if (typeName.IndexOf(':') > 0)
                                {
                                    element.Alias = element.Catalog = TextSlicer.cD(typeName, typeName.IndexOf(':') + 1);
                                    element.Table = TextSlicer.l(typeName, 0, typeName.IndexOf(':'));
                                    element.Owner = TextSlicer.l(typeName, 0, typeName.IndexOf(':'));
                                }
                                break;
                            }
                        }
                        element.Column = ResolveNamespace(element.Table);
                        // An element whose name equals its type's local name, such as name "Order"
                        // with type "tns:Order", is not registered. RegisterElement would
                        // otherwise store it under the same name as that type.
                        if (!element.Prefix.Equals(element.Catalog))
                        {
                            RegisterElement(element.Prefix, element);
                        }
                        currentNode = element;
                    }
                }
                else if (current.Equals(schemaPath + "/element/simpleType"))
                {
                    // The anonymous type takes the element's name, and the section switch sends
                    // the nested tags to the simpleType branch, whose path lists include the
                    // "/element/..." forms.
                    this.BeginSimpleType(currentTypeName);
                    section = 2;
                }
                else if (current.Equals(schemaPath + "/element/complexType"))
                {
                    // Same as above for complex content: the element's name becomes the
                    // BranchNode's name and the section moves to 1.
                    this.BeginComplexType(currentTypeName);
                    section = 1;
                }
            }
        }

        /// <summary>
        /// Inside a WSDL but outside its schema, the WSDL-level table is used. Everywhere else,
        /// including a standalone schema, the schema table is used.
        /// </summary>
        private LookupTable<string, string> CurrentNamespaces()
        {
            if (inWsdl && !inSchema)
            {
                return wsdlNamespaces;
            }
            return schemaNamespaces;
        }

        /// <summary>
        /// Registers a new MapNode under the current namespace and name, and makes it both the
        /// current type and the documentation target.
        /// </summary>
        private void BeginSimpleType(string typeName)
        {
            string prefix = FindPrefix(documentNamespace);
            string ns = ResolveNamespace(prefix);
            currentTypeName = typeName;
            MapNode node = new MapNode();
            node.Prefix = currentTypeName;
            node.Target = prefix;
            node.Source = ns;
            node.Label = DocumentKey(documentNamespace);
            RegisterElement(currentTypeName, node);
            currentNode = node;
        }

        /// <summary>
        /// Same as BeginSimpleType but for a BranchNode. Its Target prefix is later used to give
        /// each member its Source namespace.
        /// </summary>
        private void BeginComplexType(string typeName)
        {
            string prefix = FindPrefix(documentNamespace);
            string ns = ResolveNamespace(prefix);
            currentTypeName = typeName;
            BranchNode node = new BranchNode();
            node.Prefix = currentTypeName;
            node.Target = prefix;
            node.Source = ns;
            node.Label = DocumentKey(documentNamespace);
            RegisterElement(currentTypeName, node);
            currentNode = node;
        }

        /// <summary>
        /// Locks on the object returned by importState.GetTypes(), which AddMember also uses, and
        /// skips values already present. A value repeated in both the restriction and its appinfo
        /// is therefore stored once.
        /// </summary>
        private void AddEnumerationValue(MapNode simpleType, string value)
        {
            lock (importState.GetTypes())
            {
                if (!simpleType.Values.Contains(value))
                {
                    simpleType.Values.Add(value);
                }
            }
        }

        /// <summary>
        /// Members whose tag is neither element nor attribute are dropped. Duplicates by Prefix
        /// (the member name) are skipped, so the first declaration wins, for example an "id"
        /// element in a sequence and again in a choice.
        /// </summary>
        private void AddMember(BranchNode owner, string qualifiedName, QueryNode member)
        {
            string kind = LocalName(qualifiedName);
            ItemList2<QueryNode> members = null;
            if (kind.Equals("element"))
            {
                members = owner.Arguments;
            }
            else if (kind.Equals("attribute"))
            {
                members = owner.Children;
            }
            if (members == null)
            {
                return;
            }
            bool isNew = true;
            lock (importState.GetTypes())
            {
                for (int i = 0; i < members.N(); i++)
                {
                    QueryNode existing = members.C(i);
                    if (existing.Prefix.Equals(member.Prefix))
                    {
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                {
                    members.Add(member);
                }
            }
        }

        /// <summary>
        /// Path and section maintenance is skipped once LoadError is set, but the wsdl and schema
        /// flags and tables are still reset.
        /// </summary>
        public void OnEndElement(string uri, string localName, string qualifiedName, bool isEmpty)
        {
            if (LoadError == null)
            {
                // path.f is given the index of the last '/' in the current path string.
                path.f(path.ToString().LastIndexOf('/'));
                // A section ends when path.f() returns 0 or the path equals schemaPath again.
                // Clearing currentTypeName stops tags after this declaration from adding to the
                // finished type.
                if (section >= 0 && (path.f() == 0 || path.ToString().Equals(schemaPath ?? "")))
                {
                    section = -1;
                    currentTypeName = "";
                }
                // Runs after the path change above, so it uses the path string as it stands at
                // that point.
                PopScopedPrefixes();
            }
            string name = LocalName(qualifiedName);
            if (name.Equals("wsdl"))
            {
                inWsdl = false;
                wsdlNamespaces.Clear();
                this.cachedPrefix = "";
                this.cachedNamespace = "";
            }
            else if (name.Equals("schema"))
            {
                inSchema = false;
                schemaNamespaces.Clear();
                this.cachedPrefix = "";
                this.cachedNamespace = "";
            }
        }

        /// <summary>
        /// Accepted only while a node is current and the path ends in "/annotation/documentation".
        /// Text elsewhere, or before any type or member has started, is ignored.
        /// </summary>
        public void SetDocumentation(string text)
        {
            if (currentNode == null || !path.ToString().EndsWith("/annotation/documentation"))
            {
                return;
            }
            // The "\r\n" loop runs first and the "\n" loop second, and the text is stored only
            // after both have finished.
            while (text.StartsWith("\r\n"))
            {
                text = TextSlicer.cD(text, 2);
            }
            while (text.StartsWith("\n"))
            {
                text = TextSlicer.cD(text, 1);
            }
            currentNode.Body = text;
        }

        /// <summary>
        /// With no colon, the name is returned as is. Otherwise TextSlicer.cD is given the index
        /// just past the first colon.
        /// </summary>
        private string LocalName(string qualifiedName)
        {
            if (qualifiedName.IndexOf(':') == -1)
            {
                return qualifiedName;
            }
            return TextSlicer.cD(qualifiedName, qualifiedName.IndexOf(':') + 1);
        }

        /// <summary>
        /// Called right after documentNamespace has been set to targetNamespace, so both arguments
        /// come from the same attribute value. FindPrefix later searches these entries by value.
        /// </summary>
        private void RegisterTargetNamespace()
        {
            importState.AddString(GetAttribute("targetNamespace"), ResourceProvider.En(documentNamespace));
        }

        /// <summary>
        /// Each attribute whose CurrentAttributes.O(i) equals "xmlns" is passed to DeclarePrefix,
        /// using its N(i) and J(i) values.
        /// </summary>
        private void ReadNamespaceDeclarations()
        {
            for (int i = 0; i < CurrentAttributes.p(); i++)
            {
                if (CurrentAttributes.O(i).Equals("xmlns"))
                {
                    DeclarePrefix(CurrentAttributes.N(i), CurrentAttributes.J(i));
                }
            }
        }

        /// <summary>
        /// Removes from the active table each prefix listed under the current path string, then
        /// drops that list.
        /// </summary>
        private void PopScopedPrefixes()
        {
            string key = path.ToString();
            if (!this.scopedPrefixes.ContainsKey(key))
            {
                return;
            }
            ItemList2<string> prefixes = this.scopedPrefixes.w(key);
            foreach (string prefix in prefixes)
            {
                RemovePrefix(prefix);
            }
            this.scopedPrefixes.O(key);
        }

        /// <summary>
        /// An existing binding for the prefix is not overwritten. The prefix is still listed under
        /// the current path so PopScopedPrefixes can remove it later.
        /// </summary>
        private void DeclarePrefix(string prefix, string namespaceUri)
        {
            if (!CurrentNamespaces().ContainsKey(prefix))
            {
                CurrentNamespaces().J(prefix, namespaceUri);
            }
            string key = path.ToString();
            if (this.scopedPrefixes.ContainsKey(key))
            {
                this.scopedPrefixes.w(key).Add(prefix);
            }
            else
            {
                ItemList2<string> prefixes = new ItemList2<string>();
                prefixes.Add(prefix);
                this.scopedPrefixes.J(key, prefixes);
            }
        }

        private void RemovePrefix(string prefix)
        {
            if (CurrentNamespaces().ContainsKey(prefix))
            {
                CurrentNamespaces().O(prefix);
            }
        }

        /// <summary>
        /// Both schemaLocation and namespace must pass the StringUtil.Ot checks, or the import is
        /// skipped.
        /// </summary>
        private void ImportSchema()
        {
            string location = GetAttribute("schemaLocation");
            string importedNamespace = GetAttribute("namespace");
            if (StringUtil.Ot(location) || StringUtil.Ot(importedNamespace))
            {
                return;
            }
            // A location starting with "../" or "./", or one with no '/', '\' or ':', counts as
            // relative, but only when baseLocation is known.
            if ((location.StartsWith("../") || location.StartsWith("./") || (location.IndexOf('/') < 0 && location.IndexOf('\\') < 0 && location.IndexOf(':') < 0)) && !StringUtil.Ot(baseLocation))
            {
                // resolved starts from baseLocation and its last '/' index. For each '/'-separated
                // segment of location, ".." is handled through TextSlicer.l with resolved's last
                // '/' index, "." is skipped, and any other segment is appended after a '/'.
                string resolved = baseLocation;
                resolved = TextSlicer.l(resolved, 0, resolved.LastIndexOf('/'));
                string[] segments = TextSlicer.cL(location, "/");
                for (int i = 0; i < segments.Length; i++)
                {
                    if (segments[i].Equals(".."))
                    {
                        resolved = TextSlicer.l(resolved, 0, resolved.LastIndexOf('/'));
                    }
                    else if (!segments[i].Equals("."))
                    {
                        resolved = resolved + "/" + segments[i];
                    }
                }
                location = resolved;
            }
            try
            {
                // This only asks whether the key is present. The key is recorded when the nested
                // importer's LoadDocument runs.
                if (this.IsLoaded(location))
                {
                    return;
                }
                string content = "";
                string fileName = DocumentKey(location);
                string[] cachedFiles = new string[0];
                string cacheDirectory = "";
                // The cache is used only when ResourceProvider.XL() is true and XY() passes the
                // StringUtil.Ot check. The directory text is made to end with PathHelper.G().
                if (ResourceProvider.XL() && !StringUtil.Ot(ResourceProvider.XY()))
                {
                    cacheDirectory = ResourceProvider.XY();
                    if (!cacheDirectory.EndsWith(PathHelper.G()))
                    {
                        cacheDirectory += PathHelper.G();
                    }
                    SafeFileOps.EnsureDirectory(this.processContext, ResourceProvider.XL(), cacheDirectory);
                    cachedFiles = SafeFileOps.ListFiles(this.processContext, cacheDirectory, fileName);
                }
                // With no cached file, the content comes from a ServiceProxy request for the
                // location. stream.l() runs in the finally block even when reading throws.
                if (cachedFiles.Length == 0)
                {
                    ServiceProxy request = ResourceProvider.XW();
                    request.mF(location);
                    ResourceStream stream = new ResourceStream(request);
                    try
                    {
                        content = new JsonReader().e(stream);
                    }
                    finally
                    {
                        stream.l();
                    }
                    if (ResourceProvider.XL() && !StringUtil.Ot(cacheDirectory))
                    {
                        SafeFileOps.TryWriteFile(this.processContext, content, cacheDirectory + PathHelper.G() + fileName);
                    }
                }
                else
                {
                    // On a cache hit, the imported namespace is also recorded against the file
                    // key.
                    content = SafeFileOps.ReadFile(this.processContext, cachedFiles[0]);
                    importState.AddString(importedNamespace, fileName);
                }
                if (!StringUtil.Ot(content))
                {
                    // The child shares the registry, provider and logger, so the types it
                    // registers become visible to lookups here.
                    SchemaImporter importer = new SchemaImporter(this.processContext, ResourceProvider, registry);
                    importer.LoadDocument(content, location);
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown here. Setting LoadError stops later start tags
                // from being handled, and LoadDocument rethrows it.
                LoadError = ex;
            }
        }

        /// <summary>
        /// If importState already maps a namespace to this document key, the prefix bound to that
        /// namespace is returned. Otherwise the prefix bound directly to namespaceUri is returned,
        /// using the one-entry cache. "" means no prefix matched.
        /// </summary>
        private string FindPrefix(string namespaceUri)
        {
            string prefix = "";
            string key = DocumentKey(namespaceUri);
            string knownNamespace = importState.FindKeyByValue(key);
            ConnectionStringCursor cursor;
            if (knownNamespace != null)
            {
                cursor = CurrentNamespaces().J();
                while (cursor.Ea())
                {
                    string candidate = (string)cursor.EL();
                    if (knownNamespace.Equals(CurrentNamespaces().w(candidate)))
                    {
                        prefix = candidate;
                        break;
                    }
                }
            }
            else
            {
                // The cache is returned only when it holds a prefix recorded for exactly this
                // namespace.
                if (!StringUtil.Ot(this.cachedPrefix) && this.cachedNamespace.Equals(namespaceUri))
                {
                    return this.cachedPrefix;
                }
                if (CurrentNamespaces().ContainsValue(namespaceUri))
                {
                    cursor = CurrentNamespaces().J();
                    while (cursor.Ea())
                    {
                        string candidate = (string)cursor.EL();
                        if (namespaceUri.Equals(CurrentNamespaces().w(candidate)))
                        {
                            prefix = candidate;
                            break;
                        }
                    }
                    // Only a non-empty result is cached, so a failed lookup is tried again on the
                    // next call.
                    if (!StringUtil.Ot(prefix))
                    {
                        this.cachedPrefix = prefix;
                        this.cachedNamespace = namespaceUri;
                    }
                }
            }
            return prefix;
        }

        /// <summary>
        /// A prefix that fails the StringUtil.Ot check resolves to the schema's own namespace.
        /// Otherwise the result comes from the active prefix table, so a prefix declared only in
        /// the other table is not found.
        /// </summary>
        private string ResolveNamespace(string prefix)
        {
            if (StringUtil.Ot(prefix))
            {
                return documentNamespace;
            }
            return CurrentNamespaces().w(prefix);
        }

        /// <summary>
        /// A location starting with "http" or "../" and ending ".xsd" is passed through
        /// ResourceProvider.En. Any other non-http location containing PathHelper.G() after its
        /// first character is cut after the last such separator. Everything else is used unchanged.
        /// </summary>
        private string DocumentKey(string location)
        {
            string key = location;
            if ((key.IndexOf("http") == 0 || key.IndexOf("../") == 0) && key.LastIndexOf(".xsd") == key.Length - 4)
            {
                key = ResourceProvider.En(key);
            }
            else if (!key.StartsWith("http") && key.LastIndexOf(PathHelper.G()) > 0)
            {
                key = TextSlicer.cD(key, key.LastIndexOf(PathHelper.G()) + 1);
            }
            return key;
        }

        /// <summary>
        /// The first attribute whose name matches wins. A missing attribute gives "", never null.
        /// </summary>
        private string GetAttribute(string name)
        {
            for (int i = 0; i < CurrentAttributes.p(); i++)
            {
                if (CurrentAttributes.N(i).Equals(name))
                {
                    return CurrentAttributes.J(i);
                }
            }
            return "";
        }

        /// <summary>
        /// Types and elements share one key space of Source namespace plus name, so an element and
        /// a type with the same name would collide.
        /// </summary>
        public void RegisterElement(string name, QueryNode node)
        {
            importState.AddType(node.Source, name, node);
        }
    }
}
