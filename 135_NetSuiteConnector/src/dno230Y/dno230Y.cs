/*
 * Builds a cache of XML Schema type descriptions from schema or WSDL text and follows schema
 * imports as it goes. qLZ hands the content to dmr in X. It then tracks each element through N and
 * G and collects documentation text in iL, keeping the element path, the current section and the
 * active namespace prefixes. Top-level simpleType, complexType and element declarations become
 * qLV, qLI and qLL nodes stored through k. Nested elements add base types, members, enumerations
 * and facets to the type named by currentTypeName. Any exception inside the parse is held in w,
 * which stops N and G from doing further work, and X raises it once dmr.eB returns.
 */
using System;

namespace dno230Y
{
    /// <summary>
    /// Node of the type model: W holds the declared name, K and s hold the prefix and local name of
    /// the referenced type, and G, T and x hold the name, prefix and namespace of a non-XSD type
    /// whose cached node is kept in j.
    /// </summary>
    class qLL
    {
        /// <summary>
        /// Copies this node's values into target, building target.j when target has none so that it
        /// matches the runtime class of this.j.
        /// </summary>
        internal void g(qLL target)
        {
            // An existing target.j is kept and filled in place; a new one is created only when
            // target has none and this node has one.
            if (target.j == null && j != null)
            {
                // qLI and qLV are siblings, so the order of these two tests does not change the
                // result.
                if (j is qLI)
                {
                    target.j = new qLI();
                }
                else if (j is qLV)
                {
                    target.j = new qLV();
                }
                else
                {
                    target.j = new qLL();
                }
            }
            // Recurses down the j chain, so a chain of linked nodes is copied one level per call
            // until a node with a null j is reached.
            if (target.j != null && j != null)
            {
                j.g(target.j);
            }
            // These assignments go through the qLL static type, so they reach the string fields G,
            // T and e even when the objects are qLI or qLV, whose fields of the same names are not
            // copied.
            target.G = G;
            target.T = T;
            target.x = x;
            target.n = n;
            target.s = s;
            target.K = K;
            target.W = W;
            target.A = A;
            target.e = e;
            target.dmo = dmo;
            target.i = i;
            target.b = b;
            target.dmp = dmp;
        }
        /// <summary>
        /// Linked node for a non-XSD referenced or base type, taken from typeCache.f at the point
        /// the reference is read.
        /// </summary>
        public qLL j = null;
        public string G = "";
        public string T = "";
        public string x = "";
        public string s = "";
        public string K = "";
        public string W = "";
        public string A = "";
        public string e = "";
        public string m = "";
        public string dmo = "";
        public string i = "";
        public string b = "";
        public string n = "";
        public bool dmp = false;
    }
    /// <summary>
    /// Complex type node; its G and T fields hide qLL's string G and T, so the parser casts to qLL
    /// whenever it needs the base-type strings.
    /// </summary>
    class qLI : qLL
    {
        /// <summary>
        /// Members added by AddMember for qualified names whose local part is "attribute".
        /// </summary>
        public qhu<qLL> G = new qhu<qLL>();
        /// <summary>
        /// Members added by AddMember for "element"; the sequence-restriction branch in qLZ.N swaps
        /// the last entry for a qLV copy.
        /// </summary>
        public qhu<qLL> T = new qhu<qLL>();
    }
    class qLV : qLL
    {
        /// <summary>
        /// Hides qLL's string e; holds enumeration values, while the namespace string is reached
        /// through a cast to qLL.
        /// </summary>
        public qhu<string> e = new qhu<string>();
        /// <summary>
        /// Facet values keyed by facet element name; stays null until the first non-enumeration
        /// facet inside a sequence-element restriction.
        /// </summary>
        public hXJ<string, string> L = null;
    }
    /// <summary>
    /// qLK links to other qLK instances both through the list J and through the single field g, and
    /// carries the two string maps S and L.
    /// </summary>
    class qLK
    {
        public qhu<qLK> J = new qhu<qLK>();
        public hXJ<string, string> S = new hXJ<string, string>();
        public hXJ<string, string> L = new hXJ<string, string>();
        public string V = null;
        public string G = "";
        public string t = "";
        public qLK g = null;
    }
    /// <summary>
    /// Schema reader. One instance handles one document; imported schemas are read by new instances
    /// that share the context, settings and cache factory.
    /// </summary>
    class qLZ : fV
    {
        /// <summary>
        /// Kept so that ImportSchema can build nested readers with the same factory.
        /// </summary>
        private qIt typeCacheFactory;
        private qIq typeCache;
        /// <summary>
        /// wsdlPrefixes is used only while inside a wsdl element and outside a schema;
        /// schemaPrefixes is used otherwise. Both are cleared when their element closes.
        /// </summary>
        private hXJ<string, string> wsdlPrefixes = new hXJ<string, string>();
        private hXJ<string, string> schemaPrefixes = new hXJ<string, string>();
        /// <summary>
        /// Maps the path string current when a prefix was declared to the prefixes declared at that
        /// point, so ReleaseScopedPrefixes can remove them later.
        /// </summary>
        private hXJ<string, qhu<string>> scopedPrefixes = new hXJ<string, qhu<string>>();
        /// <summary>
        /// Required by X: without it, X returns without parsing, so only the three-argument
        /// constructor yields a working reader.
        /// </summary>
        private hKf cacheContext = null;
        /// <summary>
        /// Receives this instance through dmr.C before dmr.eB; attribute data is read back from it
        /// through Y, t and l during N.
        /// </summary>
        protected internal oXe dmr = new oXe();
        /// <summary>
        /// First failure during the parse. Once it is set, N and the path work in G are skipped,
        /// and X passes it on.
        /// </summary>
        protected internal Exception w = null;
        protected internal qyR c = null;
        /// <summary>
        /// Node that documentation text and later refinements attach to; reset on each complexType,
        /// simpleType or element opening so text is not attached to the previous declaration.
        /// </summary>
        private qLL currentType = null;
        /// <summary>
        /// The comparisons in N and G expect path.ToString() to read like schemaPath +
        /// "/complexType/sequence/element".
        /// </summary>
        private qqX path = new qqX();
        /// <summary>
        /// Set to the document location by X, then replaced by the schema element's targetNamespace
        /// attribute. It also serves as the fallback namespace for unprefixed names.
        /// </summary>
        private string targetNamespace = "";
        /// <summary>
        /// Name of the top-level type being filled in; nested branches look the type up by this
        /// name and skip their work while it is blank.
        /// </summary>
        private string currentTypeName = "";
        /// <summary>
        /// Path string of the schema element; every section test is made relative to it.
        /// </summary>
        private string schemaPath = "";
        /// <summary>
        /// One-entry cache used by FindPrefix for lookups by namespace; cleared together with the
        /// prefix maps.
        /// </summary>
        private string cachedPrefix = "";
        private string cachedPrefixNamespace = "";
        /// <summary>
        /// Base used by ImportSchema to resolve relative schemaLocation values. X sets it for http
        /// locations, and J sets it directly.
        /// </summary>
        private string baseLocation = "";
        /// <summary>
        /// -1 outside any top-level declaration, 0 import, 1 complexType, 2 simpleType, 3 element.
        /// It is recomputed only while at most 0, so inside a declaration it stays fixed until G
        /// resets it.
        /// </summary>
        private int section = -1;
        private bool inWsdl = false;
        private bool inSchema = false;
        /// <summary>
        /// Gets the type cache from the factory keyed by settings.Vi(), so readers built with equal
        /// settings ask the factory for the same key.
        /// </summary>
        public qLZ(qyR settings, qIt cacheFactory)
        {
            this.c = settings;
            this.typeCacheFactory = cacheFactory;
            typeCache = cacheFactory.t(settings.Vi());
            this.schemaPrefixes = new hXJ<string, string>();
        }
        /// <summary>
        /// Use this form to parse; the two-argument constructor leaves cacheContext null, which
        /// makes X a no-op.
        /// </summary>
        public qLZ(hKf context, qyR settings, qIt cacheFactory) : this(settings, cacheFactory)
        {
            cacheContext = context;
        }
        /// <summary>
        /// Parses content as the schema found at location, unless its key has already been
        /// recorded. When the parse fails it passes w to c.TR and throws a DD.
        /// </summary>
        public void X(string content, string location)
        {
            if (cacheContext == null)
            {
                return;
            }
            // Passing true records the key at the same time, so an import cycle that reaches this
            // location again stops at this check.
            if (IsLoaded(location, true))
            {
                return;
            }
            // Only an http location becomes the base for relative imports; a file location keeps
            // whatever J set.
            if (location.ToLower().StartsWith("http"))
            {
                baseLocation = location;
            }
            // Placeholder until the schema element supplies the real targetNamespace.
            targetNamespace = location;
            // Setup calls come before dmr.eB because eB receives the content; every exception seen
            // during N is stored in w instead of thrown, so it is raised here afterwards.
            dmr.C(this);
            dmr.e(false);
            dmr.J(false);
            dmr.eB(content);
            if (this.w != null)
            {
                this.c.TR(this.w);
                // A DD, including one from a nested import, is rethrown unchanged; any other
                // exception is wrapped with code "500".
                if (this.w is DD)
                {
                    throw (DD)this.w;
                }
                throw new DD("500", wn.gC(this.w));
            }
        }
        public void J(string location)
        {
            baseLocation = location;
        }
        bool IsLoaded(string location)
        {
            return IsLoaded(location, false);
        }
        /// <summary>
        /// Reports whether the key derived from location is already in typeCache; with markLoaded
        /// set, a miss also records the key through typeCache.EL.
        /// </summary>
        bool IsLoaded(string location, bool markLoaded)
        {
            string key = SchemaKey(location);
            if (typeCache.ES(key))
            {
                return true;
            }
            if (markLoaded)
            {
                typeCache.EL(key);
            }
            return false;
        }
        /// <summary>
        /// No-op; events that arrive through this method leave the reader's state unchanged, and
        /// the same holds for the other empty methods below.
        /// </summary>
        public void ii(string text)
        {
        }
        public void iU(string text)
        {
        }
        public void Li(int number, string text)
        {
        }
        public void Ly(string name, string[] values)
        {
        }
        public void io(string text)
        {
        }
        public void ix(string text)
        {
        }
        public void iF(string text)
        {
        }
        public void LT(string name, string value)
        {
        }
        public void LE(string name, string value)
        {
        }
        /// <summary>
        /// Handles an opening element: extends the path, updates the wsdl and schema flags and
        /// prefixes, chooses the section, and routes the element to the matching type-building
        /// branch.
        /// </summary>
        public void N(string uri, string localName, string qName, bool isEmpty)
        {
            if (this.w == null)
            {
                string elementName = this.LocalName(qName);
                // Cleared before the path changes so that documentation inside the new declaration
                // cannot go to the previous node.
                if (elementName.Equals("complexType") || elementName.Equals("simpleType") || elementName.Equals("element"))
                {
                    currentType = null;
                }
                // The path is extended before the schema and prefix steps so that they record the
                // path that includes this element.
                path.yi("/" + elementName);
                if (elementName.Equals("wsdl"))
                {
                    inWsdl = true;
                }
                // inSchema is set before ReadNamespaceDeclarations runs, so prefixes declared on
                // the schema element go into schemaPrefixes even inside a WSDL.
                if (elementName.Equals("schema"))
                {
                    schemaPath = path.ToString();
                    targetNamespace = this.GetAttribute("targetNamespace");
                    RegisterTargetNamespace();
                    inSchema = true;
                }
                ReadNamespaceDeclarations();
                // Sections 1 to 3 stay locked until G resets them, so a nested path never picks a
                // new section; only -1 and 0 are re-tested.
                if (section <= 0)
                {
                    // The lower-cased path is compared with schemaPath + "/import" and the other
                    // suffixes.
                    if (path.ToString().ToLower().Equals(schemaPath + "/import"))
                    {
                        section = 0;
                    }
                    else if (path.ToString().ToLower().Equals(schemaPath + "/complextype"))
                    {
                        section = 1;
                    }
                    else if (path.ToString().ToLower().Equals(schemaPath + "/simpletype"))
                    {
                        section = 2;
                    }
                    else if (path.ToString().ToLower().Equals(schemaPath + "/element"))
                    {
                        section = 3;
                    }
                }
                if (section >= 0)
                {
                    // Only import elements act while in section 0; other elements in that section
                    // fall through without effect.
                    if (section == 0 && this.LocalName(qName).Equals("import"))
                    {
                        this.ImportSchema();
                    }
                    else if (section == 2)
                    {
                        // The type's namespace comes from the prefix mapped to targetNamespace,
                        // and falls back to targetNamespace when FindPrefix yields nothing.
                        string prefix = FindPrefix(targetNamespace);
                        string ns = ResolveNamespace(prefix);
                        // Belongs to a simple type.
                        if (path.ToString().Equals(schemaPath + "/simpleType"))
                        {
                            string typeName = this.GetAttribute("name");
                            // A name already cached in this namespace is not re-added, and
                            // currentTypeName keeps its previous value.
                            if (!typeCache.s(ns, typeName))
                            {
                                AddSimpleType(typeName);
                            }
                        }
                        else if (!wn.sT(currentTypeName))
                        {
                            // The cached entry for currentTypeName must be a qLV, because the cast
                            // throws otherwise.
                            qLV simpleType = (qLV)typeCache.f(ns, currentTypeName);
                            // Restriction and appinfo paths under a named or element-nested simple
                            // type carry the base type.
                            if (path.ToString().Equals(schemaPath + "/simpleType/restriction") || path.ToString().Equals(schemaPath + "/element/simpleType/restriction") || path.ToString().Equals(schemaPath + "/element/simpleType/restriction/annotation/appinfo") || path.ToString().Equals(schemaPath + "/simpleType/restriction/annotation/appinfo"))
                            {
                                string baseType = this.GetAttribute("base");
                                string basePrefix = "";
                                // Only a colon after the first character counts, so "xs:string"
                                // splits while "string" leaves basePrefix empty.
                                if (baseType.IndexOf(':') > 0)
                                {
                                    basePrefix = qqw.W(baseType, 0, baseType.IndexOf(':'));
                                    baseType = qqw.t(baseType, baseType.IndexOf(':') + 1);
                                }
                                // The attribute is tested again un-split, so a restriction without
                                // base leaves K and s untouched.
                                if (!wn.sT(this.GetAttribute("base")))
                                {
                                    simpleType.K = basePrefix;
                                    simpleType.s = baseType;
                                }
                            }
                            else if (path.ToString().Equals(schemaPath + "/simpleType/restriction/enumeration") || path.ToString().Equals(schemaPath + "/element/simpleType/restriction/enumeration") || path.ToString().Equals(schemaPath + "/simpleType/restriction/annotation/appinfo/enumeration") || path.ToString().Equals(schemaPath + "/element/simpleType/annotation/appinfo/enumeration"))
                            {
                                // AddEnumeration skips a value already present.
                                AddEnumeration(simpleType, this.GetAttribute("value"));
                            }
                            // Later documentation text inside this simple type attaches to the
                            // type itself.
                            currentType = simpleType;
                        }
                    }
                    // This is a Complex Type.
                    else if (section == 1)
                    {
                        // As in the simple-type branch, the namespace comes from the prefix of
                        // targetNamespace.
                        string prefix = FindPrefix(targetNamespace);
                        string ns = ResolveNamespace(prefix);
                        // Belongs to the complex type.
                        if (path.ToString().Equals(schemaPath + "/complexType"))
                        {
                            if (!typeCache.s(ns, this.GetAttribute("name")))
                            {
                                AddComplexType(this.GetAttribute("name"));
                            }
                        }
                        // In the middle of a complex type.
                        else if (!wn.sT(currentTypeName))
                        {
                            // The cached entry for currentTypeName must be a qLI for this cast.
                            qLI complexType = (qLI)typeCache.f(ns, currentTypeName);
                            // simpleContent extension: the base attribute gives the text type that
                            // the complex type wraps.
                            if (path.ToString().Equals(schemaPath + "/complexType/simpleContent/extension") || path.ToString().Equals(schemaPath + "/element/complexType/simpleContent/extension"))
                            {
                                string baseName = null;
                                // No break: if base appeared more than once, the last match would
                                // win.
                                for (int index = 0; index < dmr.Y(); index++)
                                {
                                    if (dmr.t(index).Equals("base"))
                                    {
                                        baseName = dmr.l(index);
                                    }
                                }
                                if (!wn.sT(baseName))
                                {
                                    string basePrefix = null, baseNamespace = null;
                                    // Here a colon at any position counts, including the first; an
                                    // unprefixed base sets nothing.
                                    if (baseName.IndexOf(':') > -1)
                                    {
                                        basePrefix = qqw.W(baseName, 0, baseName.IndexOf(':'));
                                        baseNamespace = ResolveNamespace(basePrefix);
                                        baseName = qqw.t(baseName, baseName.IndexOf(':') + 1);
                                        // Built-in XSD bases are recorded only in K and s; other
                                        // bases also link j to the cached node for that name.
                                        if (baseNamespace != null && !baseNamespace.Equals("http://www.w3.org/2001/XMLSchema"))
                                        {
                                            ((qLL)complexType).G = baseName;
                                            ((qLL)complexType).T = basePrefix;
                                            complexType.x = baseNamespace;
                                            complexType.j = typeCache.f(complexType.x, ((qLL)complexType).G);
                                        }
                                        // Set for every prefixed base, XSD or not.
                                        complexType.K = basePrefix;
                                        complexType.s = baseName;
                                    }
                                }
                                currentType = complexType;
                            }
                            else if (path.ToString().Equals(schemaPath + "/complexType/sequence/element") || path.ToString().Equals(schemaPath + "/complexType/complexContent/extension/sequence/element") || path.ToString().Equals(schemaPath + "/complexType/attribute") || path.ToString().Equals(schemaPath + "/complexType/complexContent/extension/attribute") || path.ToString().Equals(schemaPath + "/element/complexType/sequence/element") || path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension/sequence/element") || path.ToString().Equals(schemaPath + "/element/complexType/attribute") || path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension/attribute") || path.ToString().Equals(schemaPath + "/complexType/simpleContent/extension/attribute") || path.ToString().Equals(schemaPath + "/element/complexType/simpleContent/extension/attribute") || path.ToString().Equals(schemaPath + "/complexType/sequence/choice/element") || path.ToString().Equals(schemaPath + "/element/complexType/sequence/choice/element"))
                            {
                                // Member element or attribute, directly or through complexContent
                                // extension, choice or element-nested forms. Missing attributes
                                // stay as empty strings.
                                string typePrefix = "", typeName = "", memberName = "", minOccurs = "", maxOccurs = "";
                                for (int index = 0; index < dmr.Y(); index++)
                                {
                                    if (dmr.t(index).Equals("name"))
                                    {
                                        memberName = dmr.l(index);
                                    }
                                    else if (dmr.t(index).Equals("type"))
                                    {
                                        typeName = dmr.l(index);
                                        if (typeName.IndexOf(':') > 0)
                                        {
                                            typePrefix = qqw.W(typeName, 0, typeName.IndexOf(':'));
                                            typeName = qqw.t(typeName, typeName.IndexOf(':') + 1);
                                        }
                                    }
                                    else if (dmr.t(index).Equals("minOccurs"))
                                    {
                                        minOccurs = dmr.l(index);
                                    }
                                    else if (dmr.t(index).Equals("maxOccurs"))
                                    {
                                        maxOccurs = dmr.l(index);
                                    }
                                }
                                // For example, name="id" type="xs:string" minOccurs="0" gives W
                                // "id", K "xs", s "string", dmo "0" and an empty i.
                                qLL member = new qLL();
                                member.W = memberName;
                                member.s = typeName;
                                member.dmo = minOccurs;
                                member.i = maxOccurs;
                                member.K = typePrefix;
                                // A holds the prefix of the schema's own namespace, while e
                                // resolves the owning type's prefix, which AddComplexType set to
                                // the same lookup.
                                member.A = FindPrefix(targetNamespace);
                                // Reads complexType.A, the owner's prefix, to get the namespace of
                                // the owning type.
                                member.e = ResolveNamespace(complexType.A);
                                member.m = SchemaKey(targetNamespace);
                                string typeNamespace = ResolveNamespace(typePrefix);
                                // An unprefixed type resolves to targetNamespace through
                                // ResolveNamespace's fallback and is therefore linked to the cache
                                // as well.
                                if (typeNamespace != null && !typeNamespace.Equals("http://www.w3.org/2001/XMLSchema"))
                                {
                                    member.G = typeName;
                                    member.T = typePrefix;
                                    member.x = typeNamespace;
                                    member.j = typeCache.f(member.x, typeName);
                                }
                                // The full qName is passed on so AddMember can sort by local name
                                // into elements or attributes.
                                AddMember(complexType, qName, member);
                                // Documentation and restrictions that follow now refine this
                                // member.
                                currentType = member;
                            }
                            // It's an extension.
                            else if (path.ToString().Equals(schemaPath + "/complexType/complexContent/extension") || path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension"))
                            {
                                // complexContent extension: links the type to the type it extends.
                                string baseType = this.GetAttribute("base");
                                string basePrefix = "";
                                if (baseType.IndexOf(':') > 0)
                                {
                                    basePrefix = qqw.W(baseType, 0, baseType.IndexOf(':'));
                                    baseType = qqw.t(baseType, baseType.IndexOf(':') + 1);
                                }
                                else
                                {
                                    // With no colon, the SchemaKey of targetNamespace becomes the
                                    // prefix that ResolveNamespace looks up next.
                                    basePrefix = SchemaKey(targetNamespace);
                                }
                                ((qLL)complexType).T = basePrefix;
                                ((qLL)complexType).G = baseType;
                                // Resolved through the prefix just stored, so the base's namespace
                                // follows the active prefix map.
                                complexType.x = ResolveNamespace(((qLL)complexType).T);
                                complexType.j = typeCache.f(complexType.x, baseType);
                                currentType = complexType;
                            }
                            // It's a restriction on a sequence.
                            else if (path.ToString().StartsWith(schemaPath + "/complexType/sequence/element/simpleType/restriction"))
                            {
                                // Anonymous simple type on a sequence element: the restriction
                                // element turns the last member into a qLV, and its children add
                                // values to it.
                                if (elementName.Equals("restriction"))
                                {
                                    // Relies on the member added just before for this element,
                                    // which is the last entry of T.
                                    qLL last = complexType.T.l(complexType.T.C() - 1);
                                    qLV restricted = new qLV();
                                    last.g(restricted);
                                    // Base is taken only if the copy has no type name yet, so a
                                    // member that already had a type keeps it.
                                    if (wn.sT(restricted.s) && !wn.sT(this.GetAttribute("base")))
                                    {
                                        string restrictionBase = this.GetAttribute("base");
                                        if (restrictionBase.IndexOf(':') > 0)
                                        {
                                            restricted.K = qqw.W(restrictionBase, 0, restrictionBase.IndexOf(':'));
                                            restricted.s = qqw.t(restrictionBase, restrictionBase.IndexOf(':') + 1);
                                        }
                                        else
                                        {
                                            restricted.s = restrictionBase;
                                        }
                                    }
                                    // Remove-then-add keeps the member's position at the end of T
                                    // while changing its class.
                                    complexType.T.a(complexType.T.C() - 1);
                                    complexType.T.Add(restricted);
                                }
                                else
                                {
                                    // The restriction step ran first, so the last entry is the qLV
                                    // placed there.
                                    qLV restricted = (qLV)complexType.T.l(complexType.T.C() - 1);
                                    if (elementName.Equals("enumeration"))
                                    {
                                        // Unlike AddEnumeration, values here are appended without
                                        // a duplicate check or lock.
                                        restricted.e.Add(this.GetAttribute("value"));
                                    }
                                    else
                                    {
                                        // Each facet is keyed by its local element name with its
                                        // value attribute.
                                        if (restricted.L == null)
                                        {
                                            restricted.L = new hXJ<string, string>();
                                        }
                                        restricted.L.H(elementName, this.GetAttribute("value"));
                                    }
                                }
                            }
                        }
                    }
                    else if (section == 3)
                    {
                        // Top-level element declaration.
                        if (path.ToString().Equals(schemaPath + "/element"))
                        {
                            string type = this.GetAttribute("type");
                            // An element without a type attribute introduces an inline type; its
                            // name is kept for the simpleType or complexType that follows.
                            if (wn.sT(type))
                            {
                                currentTypeName = this.GetAttribute("name");
                            }
                            else
                            {
                                // Element with a named type, for example name="order"
                                // type="tns:Order": W "order", G and s "Order", T and K "tns".
                                qLL element = new qLL();
                                element.W = this.GetAttribute("name");
                                element.e = targetNamespace;
                                element.G = type;
                                for (int index = 0; index < dmr.Y(); index++)
                                {
                                    if (dmr.t(index).Equals("type"))
                                    {
                                        // Without a colon after the first character, G keeps the
                                        // whole type string and s stays empty.
                                        if (type.IndexOf(':') > 0)
                                        {
                                            element.s = element.G = qqw.t(type, type.IndexOf(':') + 1);
                                            element.T = qqw.W(type, 0, type.IndexOf(':'));
                                            element.K = qqw.W(type, 0, type.IndexOf(':'));
                                        }
                                        break;
                                    }
                                }
                                // An unprefixed type falls back to targetNamespace here.
                                element.x = ResolveNamespace(element.T);
                                // An element named exactly like its type is not passed to k, so it
                                // does not go into the cache under that same name.
                                if (!element.W.Equals(element.G))
                                {
                                    k(element.W, element);
                                }
                                currentType = element;
                            }
                        }
                        else if (path.ToString().Equals(schemaPath + "/element/simpleType"))
                        {
                            // Switches to section 2 so the nested restriction and enumeration
                            // paths under /element/simpleType are handled there.
                            AddSimpleType(currentTypeName);
                            section = 2;
                        }
                        else if (path.ToString().Equals(schemaPath + "/element/complexType"))
                        {
                            // Switches to section 1; the /element/complexType variants in that
                            // branch rely on this.
                            AddComplexType(currentTypeName);
                            section = 1;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Picks the prefix map that both lookups and declarations use at this moment.
        /// </summary>
        private hXJ<string, string> Prefixes()
        {
            if (inWsdl && !inSchema)
            {
                return wsdlPrefixes;
            }
            return this.schemaPrefixes;
        }
        /// <summary>
        /// Creates a qLV for a named or element-nested simple type and makes it both
        /// currentTypeName and currentType, so nested elements refine it.
        /// </summary>
        void AddSimpleType(string name)
        {
            string prefix = FindPrefix(targetNamespace);
            string ns = ResolveNamespace(prefix);
            currentTypeName = name;
            qLV type = new qLV();
            type.W = currentTypeName;
            type.A = prefix;
            ((qLL)type).e = ns;
            type.m = SchemaKey(targetNamespace);
            k(currentTypeName, type);
            currentType = type;
        }
        /// <summary>
        /// Same as AddSimpleType, but for a qLI; qLI does not hide e, so no cast is needed.
        /// </summary>
        void AddComplexType(string name)
        {
            string prefix = FindPrefix(targetNamespace);
            string ns = ResolveNamespace(prefix);
            currentTypeName = name;
            qLI type = new qLI();
            type.W = currentTypeName;
            type.A = prefix;
            type.e = ns;
            type.m = SchemaKey(targetNamespace);
            k(currentTypeName, type);
            currentType = type;
        }
        /// <summary>
        /// Adds value unless it is present, under a lock on typeCache.C() so another thread locking
        /// the same object cannot run between the check and the add.
        /// </summary>
        void AddEnumeration(qLV type, string value)
        {
            lock (typeCache.C())
            {
                if (!type.e.Contains(value))
                {
                    type.e.Add(value);
                }
            }
        }
        /// <summary>
        /// Adds member to owner's element list T or attribute list G by local name; any other name
        /// adds nothing.
        /// </summary>
        void AddMember(qLI owner, string qName, qLL member)
        {
            qName = this.LocalName(qName);
            qhu<qLL> members = null;
            if (qName.Equals("element"))
            {
                members = owner.T;
            }
            else if (qName.Equals("attribute"))
            {
                members = owner.G;
            }
            if (members != null)
            {
                bool isNew = true;
                lock (typeCache.C())
                {
                    for (int index = 0; index < members.C(); index++)
                    {
                        qLL existing = members.f(index);
                        // Members are matched on W alone, so a second member with the same name is
                        // dropped even if its type differs.
                        if (existing.W.Equals(member.W))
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
        }
        /// <summary>
        /// Handles a closing element: steps the path back, ends the section when the path returns
        /// to the schema or empties, and drops prefixes tied to the new path.
        /// </summary>
        public void G(string uri, string localName, string qName, bool isEmpty)
        {
            if (this.w == null)
            {
                // Passes the position of the last '/' to path.g, undoing the step that N added.
                path.g(path.ToString().LastIndexOf('/'));
                // Back at the schema level, or at an empty path, the top-level declaration is
                // finished, so the section is reopened for selection and the type name is cleared.
                if (section >= 0 && (path.b() == 0 || path.ToString().Equals(schemaPath ?? "")))
                {
                    section = -1;
                    currentTypeName = "";
                }
                // Runs after the path step, so it finds prefixes recorded under the path string
                // that is current after this closing element.
                ReleaseScopedPrefixes();
            }
            string elementName = this.LocalName(qName);
            // Done outside the w check so the prefix maps and the FindPrefix cache are cleared
            // even after a failure.
            if (elementName.Equals("wsdl"))
            {
                inWsdl = false;
                wsdlPrefixes.Clear();
                cachedPrefix = "";
                cachedPrefixNamespace = "";
            }
            else if (elementName.Equals("schema"))
            {
                inSchema = false;
                this.schemaPrefixes.Clear();
                cachedPrefix = "";
                cachedPrefixNamespace = "";
            }
        }
        /// <summary>
        /// Stores documentation text on currentType, but only when the path ends in
        /// annotation/documentation.
        /// </summary>
        public void iL(string text)
        {
            if (currentType != null && (path.ToString().EndsWith("/annotation/documentation")))
            {
                // The CRLF loop runs first and the LF loop after it; neither loop tests for a bare
                // leading CR.
                while (text.StartsWith("\r\n"))
                {
                    text = qqw.t(text, 2);
                }
                while (text.StartsWith("\n"))
                {
                    text = qqw.t(text, 1);
                }
                // Each call replaces n, so when the text arrives in several calls, the last call's
                // text is what remains.
                currentType.n = text;
            }
        }
        /// <summary>
        /// Returns the part after the first colon for a prefixed name and qName unchanged
        /// otherwise.
        /// </summary>
        string LocalName(string qName)
        {
            if (qName.IndexOf(':') != -1)
            {
                return qqw.t(qName, qName.IndexOf(':') + 1);
            }
            else
            {
                return qName;
            }
        }
        /// <summary>
        /// Records the target namespace against c.Tm of the same value, since N assigned
        /// targetNamespace from this attribute just before.
        /// </summary>
        void RegisterTargetNamespace()
        {
            typeCache.a(GetAttribute("targetNamespace"), c.Tm(targetNamespace));
        }
        /// <summary>
        /// For each index where dmr.Y(index) equals "xmlns", dmr.t(index) is taken as the prefix
        /// and dmr.l(index) as its namespace.
        /// </summary>
        void ReadNamespaceDeclarations()
        {
            for (int index = 0; index < dmr.Y(); index++)
            {
                if (dmr.Y(index).Equals("xmlns"))
                {
                    string prefix = dmr.t(index);
                    DeclarePrefix(prefix, dmr.l(index));
                }
            }
        }
        /// <summary>
        /// Removes every prefix recorded under the current path string from the active map, then
        /// forgets that path entry.
        /// </summary>
        void ReleaseScopedPrefixes()
        {
            if (scopedPrefixes.ContainsKey(path.ToString()))
            {
                qhu<string> prefixes = scopedPrefixes.M(path.ToString());
                foreach (string prefix in prefixes)
                {
                    RemovePrefix(prefix);
                }
                scopedPrefixes.f(path.ToString());
            }
        }
        /// <summary>
        /// Adds prefix to the active map and records it under the current path for later release.
        /// </summary>
        void DeclarePrefix(string prefix, string ns)
        {
            // A prefix already present keeps its first namespace, but it is still recorded for
            // release, so the release removes the earlier mapping.
            if (!Prefixes().ContainsKey(prefix))
            {
                Prefixes().H(prefix, ns);
            }
            qhu<string> prefixes = null;
            if (scopedPrefixes.Contains(path.ToString()))
            {
                prefixes = scopedPrefixes.M(path.ToString());
                prefixes.Add(prefix);
            }
            else
            {
                prefixes = new qhu<string>();
                prefixes.Add(prefix);
                scopedPrefixes.H(path.ToString(), prefixes);
            }
        }
        /// <summary>
        /// Removes prefix from whichever map Prefixes() picks at the time of the call.
        /// </summary>
        void RemovePrefix(string prefix)
        {
            if (Prefixes().ContainsKey(prefix))
            {
                Prefixes().f(prefix);
            }
        }
        /// <summary>
        /// Resolves an import's schemaLocation, takes its content from the file cache or over the
        /// network, and parses it with a nested reader.
        /// </summary>
        void ImportSchema()
        {
            string location = GetAttribute("schemaLocation");
            string importNamespace = GetAttribute("namespace");
            // Both schemaLocation and namespace must be present; otherwise the import is ignored.
            if (wn.sT(location) || wn.sT(importNamespace))
            {
                return;
            }
            if ((location.StartsWith("../") || location.StartsWith("./") || (location.IndexOf('/') < 0 && location.IndexOf('\\') < 0 && location.IndexOf(':') < 0)) && !wn.sT(baseLocation))
            {
                string resolved = baseLocation;
                // The base is first cut at its last '/', which drops its file name.
                resolved = qqw.W(resolved, 0, resolved.LastIndexOf('/'));
                string[] parts = qqw.s(location, "/");
                // ".." segments cut one more level, "." segments are skipped, and each other
                // segment is appended after a '/'.
                for (int index = 0; index < parts.Length; index++)
                {
                    if (parts[index].Equals(".."))
                    {
                        resolved = qqw.W(resolved, 0, resolved.LastIndexOf('/'));
                    }
                    else if (!parts[index].Equals("."))
                    {
                        resolved = resolved + "/" + parts[index];
                    }
                }
                location = resolved;
            }
            // Every failure below, including a DD thrown by the nested X, is stored in w rather
            // than thrown, so the outer X reports it.
            try
            {
                // Only checked here, not recorded; the nested X records the key when it starts.
                bool loaded = this.IsLoaded(location);
                if (!loaded)
                {
                    string content = "";
                    string key = SchemaKey(location);
                    string[] cachedFiles = new string[0];
                    string cacheDirectory = "";
                    // The file cache is used only when c.VF() is true and c.VU() gives a
                    // directory, which is made to end with qhm.k().
                    if (this.c.VF() && !wn.sT(this.c.VU()))
                    {
                        cacheDirectory = this.c.VU();
                        if (!cacheDirectory.EndsWith(qhm.k()))
                        {
                            cacheDirectory += qhm.k();
                        }
                        qIf.p(cacheContext, this.c.VF(), cacheDirectory);
                        cachedFiles = qIf.M(cacheContext, cacheDirectory, key);
                    }
                    // With no cached file, the content comes from a request built by c.Vx() for
                    // the location.
                    if (cachedFiles.Length == 0)
                    {
                        qu request = this.c.Vx();
                        request.cV(location);
                        qq response = new qq(request);
                        // The finally calls response.A() whether reading succeeds or throws.
                        try
                        {
                            content = new qc().d(response);
                        }
                        finally
                        {
                            if (response != null)
                            {
                                response.A();
                            }
                        }
                        // The fetched content is written to the cache under the location's key,
                        // joined to the directory with qhm.k().
                        if (this.c.VF() && !wn.sT(cacheDirectory))
                        {
                            qIf.W(cacheContext, content, cacheDirectory + qhm.k() + key);
                        }
                    }
                    else
                    {
                        // A cache hit reads the first listed file and records importNamespace
                        // against the key.
                        content = qIf.f(cacheContext, cachedFiles[0]);
                        typeCache.a(importNamespace, key);
                    }
                    // Empty content creates no nested reader.
                    if (!wn.sT(content))
                    {
                        // The nested reader has its own path, section and prefix maps, so the
                        // prefixes of this document do not carry over.
                        qLZ importedSchema = new qLZ(cacheContext, c, typeCacheFactory);
                        importedSchema.X(content, location);
                    }
                }
            }
            catch (Exception ex)
            {
                // Stored, not thrown; N and G stop working once w is set.
                w = ex;
            }
        }
        /// <summary>
        /// Finds the prefix bound to a namespace. It first tries the value typeCache.Tz maps the
        /// namespace's key to, then the one-entry cache, then a direct search of the active map.
        /// </summary>
        string FindPrefix(string ns)
        {
            string prefix = "";
            string key = SchemaKey(ns);
            // When typeCache has a mapping for the key, it is matched against the map's values,
            // and the cache is neither read nor written.
            string mapped = typeCache.Tz(key);
            if (mapped != null)
            {
                qhI keys = Prefixes().f();
                while (keys.TG())
                {
                    string candidate = (string)keys.TF();
                    string value = Prefixes().M(candidate);
                    if (mapped.Equals(value))
                    {
                        prefix = candidate;
                        break;
                    }
                }
            }
            else if (!(wn.sT(cachedPrefix) || !cachedPrefixNamespace.Equals(ns)))
            {
                // Reused only when the last successful lookup was for this same namespace.
                return cachedPrefix;
            }
            else if (Prefixes().ContainsValue(ns))
            {
                // First prefix in the map whose value equals ns; the order depends on hXJ's key
                // enumeration.
                qhI keys = Prefixes().f();
                while (keys.TG())
                {
                    string candidate = (string)keys.TF();
                    string value = Prefixes().M(candidate);
                    if (ns.Equals(value))
                    {
                        prefix = candidate;
                        break;
                    }
                }
                // Only a found prefix is cached, so a failed lookup is retried next time.
                if (!wn.sT(prefix))
                {
                    cachedPrefix = prefix;
                    cachedPrefixNamespace = ns;
                }
            }
            return prefix;
        }
        /// <summary>
        /// Maps a prefix to its namespace in the active map; a prefix that wn.sT rejects falls back
        /// to targetNamespace.
        /// </summary>
        string ResolveNamespace(string prefix)
        {
            if (!wn.sT(prefix))
            {
                return Prefixes().M(prefix);
            }
            return targetNamespace;
        }
        /// <summary>
        /// Normalises a location or namespace into a cache key.
        /// </summary>
        string SchemaKey(string location)
        {
            string key = location;
            if ((key.IndexOf("http") == 0 || key.IndexOf("../") == 0) && key.LastIndexOf(".xsd") == key.Length - 4)
            {
                key = c.Tm(key);
            }
            else if (!key.StartsWith("http") && key.LastIndexOf(qhm.k()) > 0)
            {
                // Other non-http values that contain qhm.k() after the first character keep only
                // the part after its last occurrence.
                key = qqw.t(key, key.LastIndexOf(qhm.k()) + 1);
            }
            return key;
        }
        /// <summary>
        /// Returns dmr.l at the first index whose dmr.t equals name, or "" when none matches.
        /// </summary>
        string GetAttribute(string name)
        {
            string value = "";
            for (int index = 0; index < dmr.Y(); index++)
            {
                if (dmr.t(index).Equals(name))
                {
                    value = dmr.l(index);
                    break;
                }
            }
            return value;
        }
        /// <summary>
        /// Stores the node under its namespace e and the given name; because type is typed as qLL
        /// here, e is always the base string field, even for a qLV.
        /// </summary>
        public void k(string name, qLL type)
        {
            typeCache.f(type.e, name, type);
        }
    }
}
