using System;

namespace jwo230I
{
    internal class DMY : vj
    {
        /// <summary>
        /// Types whose prefix maps to this namespace are built-ins: the simpleContent and member
        /// branches leave their g, m, b and N links unset.
        /// </summary>
        private const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Codes for the direct child of the schema element that is open. F only re-picks a section
        /// while section &lt;= 0, so once a complex type, simple type or element is open, nested
        /// paths cannot switch it until P resets it to SectionNone.
        /// </summary>
        private const int SectionNone = -1;
        private const int SectionImport = 0;
        private const int SectionComplexType = 1;
        private const int SectionSimpleType = 2;
        private const int SectionElement = 3;

        /// <summary>
        /// Passed on to importers, so nested imports resolve into the same schema set.
        /// </summary>
        private DMH schemaCache;
        /// <summary>
        /// Types, members, loaded-location keys and namespace registrations are all written here,
        /// and the lookups in the handlers read them back.
        /// </summary>
        private DMq schemaSet;
        /// <summary>
        /// Prefix to namespace tables. GetNamespaces uses wsdlNamespaces only while inside wsdl and
        /// outside schema, otherwise schemaNamespaces.
        /// </summary>
        private fgH<string, string> wsdlNamespaces = new fgH<string, string>();
        private fgH<string, string> schemaNamespaces = new fgH<string, string>();
        /// <summary>
        /// Maps the elementPath at which prefixes were declared to those prefixes, so
        /// ReleaseNamespaceDeclarations can remove them again.
        /// </summary>
        private fgH<string, DfS<string>> prefixesByPath = new fgH<string, DfS<string>>();
        /// <summary>
        /// Stays null with the first constructor, and U then returns without parsing anything.
        /// </summary>
        private fbM connection = null;
        protected internal TgS k = new TgS();
        /// <summary>
        /// Holds the exception caught by ImportSchema. Once it is set F ignores later tags, and U
        /// reports and rethrows it.
        /// </summary>
        protected internal Exception Y = null;
        protected internal DNq I = null;
        /// <summary>
        /// Object that iu writes documentation text into. F clears it at every complexType,
        /// simpleType or element tag, so text is not attached to the previous item.
        /// </summary>
        private DMI currentItem = null;
        /// <summary>
        /// Slash-joined local names of the open tags, for example
        /// "/schema/complexType/sequence/element".
        /// </summary>
        private DDv elementPath = new DDv();
        /// <summary>
        /// Starts as the location passed to U and is replaced by the targetNamespace when a schema
        /// tag opens. GetNamespace returns it for an empty prefix.
        /// </summary>
        private string currentNamespace = "";
        /// <summary>
        /// Name of the type being filled. While it is empty, nested simpleType and complexType
        /// content is skipped.
        /// </summary>
        private string currentTypeName = "";
        /// <summary>
        /// Value of elementPath at the schema tag. Every section and handler path is this value
        /// plus a suffix.
        /// </summary>
        private string schemaPath = "";
        /// <summary>
        /// One-entry memo for GetPrefix. It is cleared when a wsdl or schema tag closes, because
        /// the prefix tables are cleared then too.
        /// </summary>
        private string cachedPrefix = "";
        private string cachedPrefixNamespace = "";
        /// <summary>
        /// Base for resolving relative import locations. U sets it only for locations starting with
        /// "http"; R sets it directly.
        /// </summary>
        private string baseLocation = "";
        private int section = SectionNone;
        private bool inWsdl = false;
        private bool inSchema = false;

        public DMY(DNq d, DMH h)
        {
            this.I = d;
            schemaCache = h;
            schemaSet = h.g(d.Nq());
        }

        /// <summary>
        /// Only this constructor sets connection, which U needs before it parses anything.
        /// </summary>
        public DMY(fbM d, DNq h, DMH l) : this(h, l)
        {
            connection = d;
        }

        public void U(string content, string location)
        {
            if (connection == null)
                return;
            // Passing true both tests the location's key and records it, so content for a key is
            // parsed once per schema set. A second call with the same key returns here.
            if (CheckLoaded(location, true))
                return;

            // File-style locations leave the previous base in place, so relative imports keep
            // resolving against the last http location.
            if (location.ToLower().StartsWith("http"))
                baseLocation = location;
            // This holds only until a schema tag supplies its targetNamespace.
            currentNamespace = location;

            k.C(this);
            k.R(false);
            k.k(false);
            k.CJ(content);

            // A wv is rethrown unchanged. Any other exception is first passed to I.Tw and then
            // wrapped in a new wv with "500" and Hw.ta of the exception.
            if (this.Y != null)
            {
                this.I.Tw(this.Y);
                wv error = this.Y as wv;
                if (error != null)
                    throw error;
                throw new wv("500", Hw.ta(this.Y));
            }
        }

        /// <summary>
        /// Sets the base used for relative imports without parsing anything.
        /// </summary>
        public void R(string location)
        {
            baseLocation = location;
        }

        /// <summary>
        /// Tests the key without recording it, unlike the call in U.
        /// </summary>
        private bool IsLoaded(string location)
        {
            return CheckLoaded(location, false);
        }

        /// <summary>
        /// Locations are compared by GetSchemaKey, so two locations that map to the same key count
        /// as the same schema.
        /// </summary>
        private bool CheckLoaded(string location, bool markLoaded)
        {
            string key = GetSchemaKey(location);
            if (schemaSet.t(key))
                return true;
            if (markLoaded)
                schemaSet.l(key);
            return false;
        }

        /// <summary>
        /// These handlers are empty. Only F, P and iu change the builder's state.
        /// </summary>
        public void ii(string value)
        {
        }

        public void iq(string value)
        {
        }

        public void uj(int number, string value)
        {
        }

        public void uT(string name, string[] values)
        {
        }

        public void iA(string value)
        {
        }

        public void iG(string value)
        {
        }

        public void ix(string value)
        {
        }

        public void uw(string name, string value)
        {
        }

        public void uN(string name, string value)
        {
        }

        public void F(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            // After an import error, start tags are skipped entirely, but P still runs its wsdl
            // and schema cleanup.
            if (this.Y != null)
                return;

            // Matching uses the local name only, so "xs:element" and "xsd:element" are handled
            // alike.
            string name = StripPrefix(qualifiedName);
            if (name.Equals("complexType") || name.Equals("simpleType") || name.Equals("element"))
                currentItem = null;

            elementPath.Kh("/" + name);

            if (name.Equals("wsdl"))
                inWsdl = true;

            // currentNamespace is updated before RegisterTargetNamespace, and inSchema is set
            // before the xmlns attributes are read below, so prefixes declared on the schema tag
            // go into schemaNamespaces.
            if (name.Equals("schema"))
            {
                schemaPath = elementPath.ToString();
                currentNamespace = GetAttribute("targetNamespace");
                RegisterTargetNamespace();
                inSchema = true;
            }

            // Declarations are recorded under the path that now includes this tag, which is what
            // prefixesByPath is keyed by.
            RegisterNamespaceDeclarations();

            // Only a direct child of the schema selects a section. For example, a path equal to
            // schemaPath + "/complextype" gives SectionComplexType, and deeper paths leave the
            // section as it was.
            if (section <= 0)
            {
                string lowerPath = elementPath.ToString().ToLower();
                if (lowerPath.Equals(schemaPath + "/import"))
                    section = SectionImport;
                else if (lowerPath.Equals(schemaPath + "/complextype"))
                    section = SectionComplexType;
                else if (lowerPath.Equals(schemaPath + "/simpletype"))
                    section = SectionSimpleType;
                else if (lowerPath.Equals(schemaPath + "/element"))
                    section = SectionElement;
            }

            if (section < 0)
                return;

            // Inside the import section, only the import tag itself triggers a load.
            if (section == SectionImport && name.Equals("import"))
                ImportSchema();
            else if (section == SectionSimpleType)
                StartSimpleTypeContent();
            else if (section == SectionComplexType)
                StartComplexTypeContent(name, qualifiedName);
            else if (section == SectionElement)
                StartElementContent();
        }

        /// <summary>
        /// Needs exact equality with schemaPath plus a suffix. Prefix matches and an empty suffix
        /// list both give false.
        /// </summary>
        private bool MatchesSchemaPath(string path, params string[] suffixes)
        {
            foreach (string suffix in suffixes)
            {
                if (path.Equals(schemaPath + suffix))
                    return true;
            }
            return false;
        }

        private void StartSimpleTypeContent()
        {
            // An empty prefix makes GetNamespace fall back to currentNamespace, so ns is the
            // schema's own namespace in that case.
            string prefix = GetPrefix(currentNamespace);
            string ns = GetNamespace(prefix);
            string path = elementPath.ToString();

            // A top-level simpleType is begun only when schemaSet.M gives false for ns and its
            // name. Otherwise currentTypeName keeps its reset value "", and the check below then
            // skips the type's nested tags.
            if (path.Equals(schemaPath + "/simpleType"))
            {
                string typeName = GetAttribute("name");
                if (!schemaSet.M(ns, typeName))
                    BeginSimpleType(typeName);
                return;
            }

            if (Hw.Fe(currentTypeName))
                return;

            // The "/element/..." paths below arise after StartElementContent has switched an
            // element's anonymous type into this section.
            DMf simpleType = (DMf)schemaSet.b(ns, currentTypeName);
            if (MatchesSchemaPath(path,
                "/simpleType/restriction",
                "/element/simpleType/restriction",
                "/element/simpleType/restriction/annotation/appinfo",
                "/simpleType/restriction/annotation/appinfo"))
            {
                string baseType = GetAttribute("base");
                string basePrefix = "";
                // "xs:string" splits into basePrefix "xs" and baseType "string". IndexOf > 0
                // leaves a value that starts with ':' unsplit.
                if (baseType.IndexOf(':') > 0)
                {
                    basePrefix = DDE.M(baseType, 0, baseType.IndexOf(':'));
                    baseType = DDE.vj(baseType, baseType.IndexOf(':') + 1);
                }
                // Restriction or appinfo tags without a base attribute leave the existing V and C
                // as they are.
                if (!Hw.Fe(GetAttribute("base")))
                {
                    simpleType.V = basePrefix;
                    simpleType.C = baseType;
                }
            }
            else if (MatchesSchemaPath(path,
                "/simpleType/restriction/enumeration",
                "/element/simpleType/restriction/enumeration",
                "/simpleType/restriction/annotation/appinfo/enumeration",
                "/element/simpleType/annotation/appinfo/enumeration"))
            {
                AddEnumeration(simpleType, GetAttribute("value"));
            }
            // Documentation text inside the restriction or enumeration then attaches to the simple
            // type itself.
            currentItem = simpleType;
        }

        private void StartComplexTypeContent(string name, string qualifiedName)
        {
            string prefix = GetPrefix(currentNamespace);
            string ns = GetNamespace(prefix);
            string path = elementPath.ToString();

            // As with simple types, a name for which schemaSet.M gives true is not begun, and its
            // nested tags are skipped.
            if (path.Equals(schemaPath + "/complexType"))
            {
                if (!schemaSet.M(ns, GetAttribute("name")))
                    BeginComplexType(GetAttribute("name"));
                return;
            }

            if (Hw.Fe(currentTypeName))
                return;

            DME complexType = (DME)schemaSet.b(ns, currentTypeName);

            if (MatchesSchemaPath(path,
                "/complexType/simpleContent/extension",
                "/element/complexType/simpleContent/extension"))
            {
                string baseType = GetAttribute("base");
                // Built-in schema bases and prefixes with no known namespace skip the link; for a
                // base such as "tns:Money" in a non-XSD namespace, g, m, b and N point at the base
                // type looked up in the set. N may be absent if that type is not loaded yet.
                if (!Hw.Fe(baseType) && baseType.IndexOf(':') > -1)
                {
                    string basePrefix = DDE.M(baseType, 0, baseType.IndexOf(':'));
                    string baseNamespace = GetNamespace(basePrefix);
                    baseType = DDE.vj(baseType, baseType.IndexOf(':') + 1);
                    if (baseNamespace != null && !baseNamespace.Equals(XmlSchemaNamespace))
                    {
                        complexType.g = baseType;
                        complexType.m = basePrefix;
                        complexType.b = baseNamespace;
                        complexType.N = schemaSet.b(complexType.b, complexType.g);
                    }
                    complexType.V = basePrefix;
                    complexType.C = baseType;
                }
                currentItem = complexType;
            }
            else if (MatchesSchemaPath(path,
                "/complexType/sequence/element",
                "/complexType/complexContent/extension/sequence/element",
                "/complexType/attribute",
                "/complexType/complexContent/extension/attribute",
                "/element/complexType/sequence/element",
                "/element/complexType/complexContent/extension/sequence/element",
                "/element/complexType/attribute",
                "/element/complexType/complexContent/extension/attribute",
                "/complexType/simpleContent/extension/attribute",
                "/element/complexType/simpleContent/extension/attribute",
                "/complexType/sequence/choice/element",
                "/element/complexType/sequence/choice/element"))
            {
                // Attributes that are absent stay "". An element with an inline anonymous type
                // therefore gets an empty type name and prefix.
                string typePrefix = "";
                string typeName = "";
                string memberName = "";
                string minOccurs = "";
                string maxOccurs = "";
                for (int index = 0; index < k.e(); index++)
                {
                    string attributeName = k.W(index);
                    if (attributeName.Equals("name"))
                    {
                        memberName = k.p(index);
                    }
                    else if (attributeName.Equals("type"))
                    {
                        typeName = k.p(index);
                        // "tns:Address" gives typePrefix "tns" and typeName "Address". An
                        // unprefixed type keeps typePrefix "".
                        if (typeName.IndexOf(':') > 0)
                        {
                            typePrefix = DDE.M(typeName, 0, typeName.IndexOf(':'));
                            typeName = DDE.vj(typeName, typeName.IndexOf(':') + 1);
                        }
                    }
                    else if (attributeName.Equals("minOccurs"))
                    {
                        minOccurs = k.p(index);
                    }
                    else if (attributeName.Equals("maxOccurs"))
                    {
                        maxOccurs = k.p(index);
                    }
                }

                DMI member = new DMI();
                member.d = memberName;
                member.C = typeName;
                member.Q = minOccurs;
                member.K = maxOccurs;
                member.V = typePrefix;
                member.f = GetPrefix(currentNamespace);
                member.x = GetNamespace(complexType.f);
                member.dxz = GetSchemaKey(currentNamespace);

                // With an empty typePrefix, GetNamespace returns currentNamespace, so unprefixed
                // member types are linked into the schema's own namespace.
                string typeNamespace = GetNamespace(typePrefix);
                if (typeNamespace != null && !typeNamespace.Equals(XmlSchemaNamespace))
                {
                    member.g = typeName;
                    member.m = typePrefix;
                    member.b = typeNamespace;
                    member.N = schemaSet.b(member.b, typeName);
                }
                // The tag's local name decides whether the member goes to D (element) or K
                // (attribute). This includes elements under a choice.
                AddMember(complexType, qualifiedName, member);
                // Documentation under this element or attribute then attaches to the member and
                // not to the type.
                currentItem = member;
            }
            else if (MatchesSchemaPath(path,
                "/complexType/complexContent/extension",
                "/element/complexType/complexContent/extension"))
            {
                // Unlike the simpleContent branch, the base link here is set even for built-in
                // bases. An unprefixed base uses the schema key of currentNamespace as its prefix,
                // and b is looked up from that prefix.
                string baseType = GetAttribute("base");
                string basePrefix;
                if (baseType.IndexOf(':') > 0)
                {
                    basePrefix = DDE.M(baseType, 0, baseType.IndexOf(':'));
                    baseType = DDE.vj(baseType, baseType.IndexOf(':') + 1);
                }
                else
                {
                    basePrefix = GetSchemaKey(currentNamespace);
                }
                complexType.m = basePrefix;
                complexType.g = baseType;
                complexType.b = GetNamespace(complexType.m);
                complexType.N = schemaSet.b(complexType.b, baseType);
                currentItem = complexType;
            }
            else if (path.StartsWith(schemaPath + "/complexType/sequence/element/simpleType/restriction"))
            {
                if (name.Equals("restriction"))
                {
                    // The last member is handed to M on a new DMf. The DMf then takes that
                    // member's place at the end of D, and its base is read from the tag only when
                    // its C is still empty.
                    DMI lastMember = complexType.D.S(complexType.D.H() - 1);
                    DMf restricted = new DMf();
                    lastMember.M(restricted);
                    if (Hw.Fe(restricted.C) && !Hw.Fe(GetAttribute("base")))
                    {
                        string baseType = GetAttribute("base");
                        if (baseType.IndexOf(':') > 0)
                        {
                            restricted.V = DDE.M(baseType, 0, baseType.IndexOf(':'));
                            restricted.C = DDE.vj(baseType, baseType.IndexOf(':') + 1);
                        }
                        else
                        {
                            restricted.C = baseType;
                        }
                    }
                    complexType.D.y(complexType.D.H() - 1);
                    complexType.D.Add(restricted);
                }
                else
                {
                    // Tags nested under the restriction update the DMf that replaced the last
                    // member. Enumeration values are appended without the duplicate check that
                    // AddEnumeration applies.
                    DMf restricted = (DMf)complexType.D.S(complexType.D.H() - 1);
                    if (name.Equals("enumeration"))
                    {
                        restricted.s.Add(GetAttribute("value"));
                    }
                    else
                    {
                        // Other facets are stored by tag name, for example maxLength with value
                        // "50" gives t["maxLength"] = "50". The table is created on first use.
                        if (restricted.t == null)
                            restricted.t = new fgH<string, string>();
                        restricted.t.xK(name, GetAttribute("value"));
                    }
                }
            }
        }

        private void StartElementContent()
        {
            string path = elementPath.ToString();

            if (path.Equals(schemaPath + "/element"))
            {
                string typeName = GetAttribute("type");
                // An element without a type carries an anonymous type. Its name is kept so the
                // nested simpleType or complexType branch below can begin a type under that name.
                if (Hw.Fe(typeName))
                {
                    currentTypeName = GetAttribute("name");
                    return;
                }

                DMI element = new DMI();
                element.d = GetAttribute("name");
                element.x = currentNamespace;
                element.g = typeName;
                // "tns:Order" sets C and g to "Order", and m and V to "tns". An unprefixed type
                // keeps the full value in g and leaves C, m and V unset.
                if (typeName.IndexOf(':') > 0)
                {
                    element.C = element.g = DDE.vj(typeName, typeName.IndexOf(':') + 1);
                    element.m = DDE.M(typeName, 0, typeName.IndexOf(':'));
                    element.V = DDE.M(typeName, 0, typeName.IndexOf(':'));
                }
                element.b = GetNamespace(element.m);
                // An element whose name equals its type name, such as "Order" of type "tns:Order",
                // is not stored.
                if (!element.d.Equals(element.g))
                    p(element.d, element);
                currentItem = element;
            }
            else if (path.Equals(schemaPath + "/element/simpleType"))
            {
                // Switching the section lets the type handlers receive the nested tags, which is
                // why they also match "/element/..." paths.
                BeginSimpleType(currentTypeName);
                section = SectionSimpleType;
            }
            else if (path.Equals(schemaPath + "/element/complexType"))
            {
                BeginComplexType(currentTypeName);
                section = SectionComplexType;
            }
        }

        /// <summary>
        /// Inside a schema embedded in WSDL, schemaNamespaces is used, so prefixes declared only on
        /// the wsdl tag are not seen there.
        /// </summary>
        private fgH<string, string> GetNamespaces()
        {
            if (inWsdl && !inSchema)
                return wsdlNamespaces;
            return schemaNamespaces;
        }

        /// <summary>
        /// currentTypeName is set first, because the nested tags that follow look the type up by
        /// this name in the namespace derived here.
        /// </summary>
        private void BeginSimpleType(string typeName)
        {
            string prefix = GetPrefix(currentNamespace);
            string ns = GetNamespace(prefix);
            currentTypeName = typeName;
            DMf simpleType = new DMf();
            simpleType.d = currentTypeName;
            simpleType.f = prefix;
            simpleType.x = ns;
            simpleType.dxz = GetSchemaKey(currentNamespace);
            p(currentTypeName, simpleType);
            currentItem = simpleType;
        }

        private void BeginComplexType(string typeName)
        {
            string prefix = GetPrefix(currentNamespace);
            string ns = GetNamespace(prefix);
            currentTypeName = typeName;
            DME complexType = new DME();
            complexType.d = currentTypeName;
            complexType.f = prefix;
            complexType.x = ns;
            complexType.dxz = GetSchemaKey(currentNamespace);
            p(currentTypeName, complexType);
            currentItem = complexType;
        }

        /// <summary>
        /// Locks the object that schemaSet.C() returns, as AddMember does, around the check and the
        /// add, so each value is listed at most once.
        /// </summary>
        private void AddEnumeration(DMf simpleType, string value)
        {
            lock (schemaSet.C())
            {
                if (!simpleType.s.Contains(value))
                    simpleType.s.Add(value);
            }
        }

        /// <summary>
        /// A tag whose local name is neither element nor attribute is dropped. For a name already
        /// present, the first member is kept.
        /// </summary>
        private void AddMember(DME complexType, string qualifiedName, DMI member)
        {
            string kind = StripPrefix(qualifiedName);
            DfS<DMI> members = null;
            if (kind.Equals("element"))
                members = complexType.D;
            else if (kind.Equals("attribute"))
                members = complexType.K;

            if (members == null)
                return;

            lock (schemaSet.C())
            {
                bool isNew = true;
                for (int index = 0; index < members.H(); index++)
                {
                    DMI existing = members.D(index);
                    if (existing.d.Equals(member.d))
                    {
                        isNew = false;
                        break;
                    }
                }
                if (isNew)
                    members.Add(member);
            }
        }

        public void P(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (this.Y == null)
            {
                elementPath.H(elementPath.ToString().LastIndexOf('/'));
                // Once the path is back at schemaPath, the open section ends and currentTypeName
                // is cleared, so the next child of the schema picks a section afresh.
                if (section >= 0 && (elementPath.b() == 0 || elementPath.ToString().Equals(schemaPath ?? "")))
                {
                    section = SectionNone;
                    currentTypeName = "";
                }
                ReleaseNamespaceDeclarations();
            }

            string name = StripPrefix(qualifiedName);
            // This cleanup runs even after an error, so the prefix tables and the prefix memo do
            // not outlive their wsdl or schema tag.
            if (name.Equals("wsdl"))
            {
                inWsdl = false;
                wsdlNamespaces.Clear();
                cachedPrefix = "";
                cachedPrefixNamespace = "";
            }
            else if (name.Equals("schema"))
            {
                inSchema = false;
                schemaNamespaces.Clear();
                cachedPrefix = "";
                cachedPrefixNamespace = "";
            }
        }

        public void iu(string text)
        {
            // Only text directly under an annotation/documentation path is kept, and only when an
            // item is open.
            if (currentItem == null || !elementPath.ToString().EndsWith("/annotation/documentation"))
                return;

            // Leading line breaks are removed, for example "\r\n\nText" becomes "Text". Later text
            // for the same item replaces earlier text.
            while (text.StartsWith("\r\n"))
                text = DDE.vj(text, 2);
            while (text.StartsWith("\n"))
                text = DDE.vj(text, 1);
            currentItem.h = text;
        }

        /// <summary>
        /// "xs:element" gives "element". Names without a colon are returned unchanged.
        /// </summary>
        private string StripPrefix(string name)
        {
            if (name.IndexOf(':') == -1)
                return name;
            return DDE.vj(name, name.IndexOf(':') + 1);
        }

        private void RegisterTargetNamespace()
        {
            // Both arguments come from the targetNamespace, because F has already copied it into
            // currentNamespace.
            schemaSet.V(GetAttribute("targetNamespace"), this.I.TT(currentNamespace));
        }

        private void RegisterNamespaceDeclarations()
        {
            // Each attribute whose k.n value equals "xmlns" declares the prefix k.W with the
            // namespace k.p.
            for (int index = 0; index < k.e(); index++)
            {
                if (k.n(index).Equals("xmlns"))
                    DeclareNamespace(k.W(index), k.p(index));
            }
        }

        private void ReleaseNamespaceDeclarations()
        {
            string path = elementPath.ToString();
            if (!prefixesByPath.ContainsKey(path))
                return;

            DfS<string> prefixes = prefixesByPath.t(path);
            foreach (string prefix in prefixes)
                RemoveNamespace(prefix);
            prefixesByPath.k(path);
        }

        /// <summary>
        /// The first declaration of a prefix wins. A later one with the same prefix does not
        /// replace it, but it is still recorded under its path, and releasing that path removes the
        /// prefix.
        /// </summary>
        private void DeclareNamespace(string prefix, string ns)
        {
            if (!GetNamespaces().ContainsKey(prefix))
                GetNamespaces().xK(prefix, ns);

            string path = elementPath.ToString();
            if (prefixesByPath.Contains(path))
            {
                prefixesByPath.t(path).Add(prefix);
            }
            else
            {
                DfS<string> prefixes = new DfS<string>();
                prefixes.Add(prefix);
                prefixesByPath.xK(path, prefixes);
            }
        }

        private void RemoveNamespace(string prefix)
        {
            if (GetNamespaces().ContainsKey(prefix))
                GetNamespaces().k(prefix);
        }

        private void ImportSchema()
        {
            string location = GetAttribute("schemaLocation");
            string ns = GetAttribute("namespace");
            if (Hw.Fe(location) || Hw.Fe(ns))
                return;

            if ((location.StartsWith("../") || location.StartsWith("./") || (location.IndexOf('/') < 0 && location.IndexOf('\\') < 0 && location.IndexOf(':') < 0)) && !Hw.Fe(baseLocation))
            {
                string resolved = baseLocation;
                resolved = DDE.M(resolved, 0, resolved.LastIndexOf('/'));
                foreach (string part in DDE.vd(location, "/"))
                {
                    if (part.Equals(".."))
                        resolved = DDE.M(resolved, 0, resolved.LastIndexOf('/'));
                    else if (!part.Equals("."))
                        resolved = resolved + "/" + part;
                }
                location = resolved;
            }

            try
            {
                // The key is only tested here. The nested U call records it once the content is
                // parsed.
                if (IsLoaded(location))
                    return;

                string content = "";
                string key = GetSchemaKey(location);
                string[] cachedFiles = new string[0];
                string cacheDirectory = "";

                // When I.NP() is true and I.NA() is non-empty, that value becomes the cache
                // directory, with DfH.p() appended if it is missing, and it is searched for files
                // matching the key.
                if (this.I.NP() && !Hw.Fe(this.I.NA()))
                {
                    cacheDirectory = this.I.NA();
                    if (!cacheDirectory.EndsWith(DfH.p()))
                        cacheDirectory += DfH.p();
                    DMP.V(connection, this.I.NP(), cacheDirectory);
                    cachedFiles = DMP.C(connection, cacheDirectory, key);
                }

                // With no cached file, the location is downloaded, and the response's X is called
                // in the finally block even if reading fails.
                if (cachedFiles.Length == 0)
                {
                    Dc request = this.I.Nx();
                    request.tR(location);
                    DE response = new DE(request);
                    try
                    {
                        content = new Dg().M(response);
                    }
                    finally
                    {
                        if (response != null)
                            response.X();
                    }
                    // Downloaded content is written back to the cache only when caching is on and a
                    // directory is set. The path joins the directory, another separator and the key.
                    if (this.I.NP() && !Hw.Fe(cacheDirectory))
                        DMP.b(connection, content, cacheDirectory + DfH.p() + key);
                }
                else
                {
                    // Only the first matching cached file is read, and the import's namespace is
                    // registered against the key.
                    content = DMP.D(connection, cachedFiles[0]);
                    schemaSet.V(ns, key);
                }

                if (!Hw.Fe(content))
                {
                    DMY importer = new DMY(connection, this.I, schemaCache);
                    importer.U(content, location);
                }
            }
            catch (Exception ex)
            {
                this.Y = ex;
            }
        }

        /// <summary>
        /// Returns the first prefix in the active table whose namespace equals ns, or "" when there
        /// is none.
        /// </summary>
        private string FindPrefix(string ns)
        {
            Dfx prefixes = GetNamespaces().H();
            while (prefixes.TA())
            {
                string prefix = (string)prefixes.Tq();
                string value = GetNamespaces().t(prefix);
                if (ns.Equals(value))
                    return prefix;
            }
            return "";
        }

        /// <summary>
        /// A namespace registered for the key takes priority. Otherwise the memo is used, and only
        /// non-empty search results are memoised.
        /// </summary>
        private string GetPrefix(string ns)
        {
            string registered = schemaSet.H(GetSchemaKey(ns));
            if (registered != null)
                return FindPrefix(registered);

            if (!Hw.Fe(cachedPrefix) && cachedPrefixNamespace.Equals(ns))
                return cachedPrefix;

            string prefix = "";
            if (GetNamespaces().ContainsValue(ns))
            {
                prefix = FindPrefix(ns);
                if (!Hw.Fe(prefix))
                {
                    cachedPrefix = prefix;
                    cachedPrefixNamespace = ns;
                }
            }
            return prefix;
        }

        /// <summary>
        /// An empty prefix stands for the current schema namespace. Any other prefix is looked up
        /// in the active table.
        /// </summary>
        private string GetNamespace(string prefix)
        {
            if (Hw.Fe(prefix))
                return currentNamespace;
            return GetNamespaces().t(prefix);
        }

        /// <summary>
        /// Locations starting with "http" or "../" and ending in ".xsd" go through I.TT. Other
        /// non-http locations with DfH.p() after their first character keep only the part after the
        /// last DfH.p(); for example, "dir/a.xsd" gives "a.xsd" when DfH.p() is "/".
        /// </summary>
        private string GetSchemaKey(string location)
        {
            string key = location;
            bool isRemote = key.IndexOf("http") == 0 || key.IndexOf("../") == 0;
            if (isRemote && key.LastIndexOf(".xsd") == key.Length - 4)
            {
                key = this.I.TT(key);
            }
            else if (!key.StartsWith("http") && key.LastIndexOf(DfH.p()) > 0)
            {
                key = DDE.vj(key, key.LastIndexOf(DfH.p()) + 1);
            }
            return key;
        }

        /// <summary>
        /// Returns the first attribute with a matching name, or "" when none matches, so callers
        /// test results with Hw.Fe.
        /// </summary>
        private string GetAttribute(string name)
        {
            for (int index = 0; index < k.e(); index++)
            {
                if (k.W(index).Equals(name))
                    return k.p(index);
            }
            return "";
        }

        /// <summary>
        /// Items are stored by their own x namespace and the given name, which may differ from
        /// item.d.
        /// </summary>
        public void p(string name, DMI item)
        {
            schemaSet.U(item.x, name, item);
        }
    }
}
