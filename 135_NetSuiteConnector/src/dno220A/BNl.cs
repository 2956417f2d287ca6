/*
 * Reads XML Schema text, either standalone or inside a WSDL, and records its simple types, complex
 * types, their members and top-level elements as BND objects in a type map shared by every
 * instance whose settings give the same I.RF() key. E registers this instance with dnw and passes
 * it the content. B and m take the parameters of element open and close handlers and keep path,
 * the active prefix map and the current section in step, while ln attaches documentation text to
 * the item last created. Imports are read from a cache folder or fetched by request, then parsed
 * by a nested instance that shares the same static maps, and files already processed are skipped.
 * Any exception from an import is held in dnx, halts further element handling and is rethrown by
 * E.
 */
using System;

namespace dno220A
{
    internal class BNl : Ka {
        /// <summary>
        /// Section codes for B. ImportSection is 0, so B's "section &lt;= 0" test keeps checking
        /// for a new top-level section after an import, while the positive codes hold until m
        /// returns the path to schemaPath.
        /// </summary>
        private const int NoSection = -1;
        private const int ImportSection = 0;
        private const int ComplexTypeSection = 1;
        private const int SimpleTypeSection = 2;
        private const int ElementSection = 3;
        /// <summary>
        /// Bases and member types that resolve to this namespace are treated as built-in: they keep
        /// their prefix and local name but are never linked to a registered type.
        /// </summary>
        private const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";

        public BNl(UJv connection, BiB settings) {
            this.connection = connection;
            I = settings;
            InitializeCaches();
        }
        /// <summary>
        /// With no connection nothing is parsed. A location that is already recorded as processed
        /// returns at once; otherwise CheckProcessed marks it here, so a schema that imports
        /// itself, directly or in a cycle, is read only once.
        /// </summary>
        public void E(string content, string location) {
            if (connection == null) {
                return;
            }
            if (CheckProcessed(location, true)) {
                return;
            }
            // Only an http location becomes the base for resolving relative imports; callers with
            // other locations can supply one through h.
            if (location.ToLower().StartsWith("http")) {
                documentLocation = location;
            }
            // Serves as the namespace until a schema element replaces it with its targetNamespace.
            currentNamespace = location;
            dnw.X(this);
            dnw.i(false);
            dnw.M(false);
            dnw.XS(content);
            // dnx holds an exception caught in ImportSchema, including one thrown by a nested
            // instance's E. After it is passed to I.vg, a To is rethrown as it is and any other
            // exception is wrapped in a To with code "500".
            if (dnx != null) {
                I.vg(dnx);
                if (dnx is To) {
                    throw (To)dnx;
                }
                throw new To("500", ap.bd(dnx));
            }
        }
        /// <summary>
        /// Sets the base that ImportSchema uses for relative schemaLocation values, without the
        /// http check that E applies.
        /// </summary>
        public void h(string location) {
            documentLocation = location;
        }
        private bool IsProcessed(string location) {
            return CheckProcessed(location, false);
        }
        /// <summary>
        /// Entries are compared on GetSchemaFileName's result, not on the raw location. With
        /// markProcessed true, an unseen name is added and false is returned, so the first caller
        /// proceeds and later callers see true. The set for I.RF() must already exist, which the
        /// constructor ensures.
        /// </summary>
        private bool CheckProcessed(string location, bool markProcessed) {
            bool processed = false;
            lock (ProcessedSchemasLock) {
                string fileName = GetSchemaFileName(location);
                if (ProcessedSchemas.E(I.RF()).Contains(fileName)) {
                    processed = true;
                }
                else if (markProcessed) {
                    ProcessedSchemas.E(I.RF()).Add(fileName);
                    processed = false;
                }
            }
            return processed;
        }
        /// <summary>
        /// Finds or creates the per-key static maps and points the instance fields at them, so
        /// instances built with settings that give the same I.RF() share types, namespace locations
        /// and the processed set. schemaPrefixes alone is new for each instance.
        /// </summary>
        private void InitializeCaches() {
            schemaPrefixes = new UEM<string, string>();
            lock (NamespaceLock) {
                if (!NamespaceLocationsByKey.ContainsKey(I.RF())) {
                    NamespaceLocationsByKey.L(I.RF(), new UEM<string, string>());
                }
                namespaceLocations = NamespaceLocationsByKey.E(I.RF());
            }
            lock (x) {
                if (!TypesByKey.ContainsKey(I.RF())) {
                    TypesByKey.L(I.RF(), new UEM<string, BND>());
                }
                Types = TypesByKey.E(I.RF());
            }
            lock (ProcessedSchemasLock) {
                if (!ProcessedSchemas.ContainsKey(I.RF())) {
                    ProcessedSchemas.L(I.RF(), new UGl<string>());
                }
            }
        }
        /// <summary>
        /// Handlers with empty bodies: calls to them change no state.
        /// </summary>
        public void lt(string value) {
        }
        public void le(string value) {
        }
        public void J(int code, string text) {
        }
        public void ll(string name, string[] values) {
        }
        public void lp(string value) {
        }
        public void lO(string value) {
        }
        public void lI(string value) {
        }
        public void lx(string name, string value) {
        }
        public void lm(string name, string value) {
        }
        /// <summary>
        /// Element open handler. It appends the local name to path, updates prefixes and section,
        /// then dispatches on section and the exact path relative to schemaPath. For example, with
        /// schemaPath "/definitions/types/schema", a top-level complexType is at
        /// ".../schema/complexType" and its members are at
        /// ".../schema/complexType/sequence/element".
        /// </summary>
        public void B(string namespaceUri, string localName, string qualifiedName, bool flag) {
            // Once an import has failed, the rest of the document is ignored.
            if (dnx != null) {
                return;
            }
            string name = LocalName(qualifiedName);
            // Starting a new type or element detaches the previous item, so documentation text
            // read later cannot attach to it.
            if (name.Equals("complexType") || name.Equals("simpleType") || name.Equals("element")) {
                currentItem = null;
            }
            path.cw("/" + name);
            if (name.Equals("wsdl")) {
                inWsdl = true;
            }
            // Any later namespace-less type is keyed under this targetNamespace. GetAttribute
            // returns "" when the attribute is absent.
            if (name.Equals("schema")) {
                schemaPath = path.ToString();
                currentNamespace = GetAttribute("targetNamespace");
                RegisterTargetNamespace();
                inSchema = true;
            }
            // Runs after the path segment has been added, so declarations are stored under this
            // element's path and released when m closes it.
            RegisterPrefixes();
            string currentPath = path.ToString();
            // Only the lowercased path is compared, against schemaPath plus a lowercase suffix, so
            // "complexType" and "complextype" children both match.
            if (section <= 0) {
                string lowerPath = currentPath.ToLower();
                if (lowerPath.Equals(schemaPath + "/import")) {
                    section = ImportSection;
                }
                else if (lowerPath.Equals(schemaPath + "/complextype")) {
                    section = ComplexTypeSection;
                }
                else if (lowerPath.Equals(schemaPath + "/simpletype")) {
                    section = SimpleTypeSection;
                }
                else if (lowerPath.Equals(schemaPath + "/element")) {
                    section = ElementSection;
                }
            }
            // Elements outside a recognised top-level section only affect path and prefixes.
            if (section < 0) {
                return;
            }
            if (section == ImportSection && LocalName(qualifiedName).Equals("import")) {
                ImportSchema();
            }
            else if (section == SimpleTypeSection) {
                string prefix = GetPrefix(currentNamespace);
                string typeNamespace = ResolveNamespace(prefix);
                // A named top-level simpleType is created once per namespace-qualified key; a
                // repeat of the same name keeps the first entry.
                if (currentPath.Equals(schemaPath + "/simpleType")) {
                    string typeName = GetAttribute("name");
                    if (!Types.ContainsKey(typeNamespace + ":" + typeName)) {
                        AddSimpleType(typeName);
                    }
                }
                else if (!ap.uW(currentTypeName)) {
                    BNX simpleType = (BNX)Types.E(typeNamespace + ":" + currentTypeName);
                    if (currentPath.Equals(schemaPath + "/simpleType/restriction") || currentPath.Equals(schemaPath + "/element/simpleType/restriction") || currentPath.Equals(schemaPath + "/element/simpleType/restriction/annotation/appinfo") || currentPath.Equals(schemaPath + "/simpleType/restriction/annotation/appinfo")) {
                        string baseType = GetAttribute("base");
                        string basePrefix = "";
                        // The base is split only when it has a colon after position 0; otherwise
                        // basePrefix stays "". The fields are set only when a base attribute
                        // exists, so an appinfo element without one leaves an earlier base intact.
                        if (baseType.IndexOf(':') > 0) {
                            basePrefix = UvU.C(baseType, 0, baseType.IndexOf(':'));
                            baseType = UvU.K(baseType, baseType.IndexOf(':') + 1);
                        }
                        if (!ap.uW(GetAttribute("base"))) {
                            simpleType.G = basePrefix;
                            simpleType.O = baseType;
                        }
                    }
                    else if (currentPath.Equals(schemaPath + "/simpleType/restriction/enumeration") || currentPath.Equals(schemaPath + "/element/simpleType/restriction/enumeration") || currentPath.Equals(schemaPath + "/simpleType/restriction/annotation/appinfo/enumeration") || currentPath.Equals(schemaPath + "/element/simpleType/annotation/appinfo/enumeration")) {
                        AddEnumerationValue(simpleType, GetAttribute("value"));
                    }
                    currentItem = simpleType;
                }
            }
            else if (section == ComplexTypeSection) {
                string prefix = GetPrefix(currentNamespace);
                string typeNamespace = ResolveNamespace(prefix);
                if (currentPath.Equals(schemaPath + "/complexType")) {
                    if (!Types.ContainsKey(typeNamespace + ":" + GetAttribute("name"))) {
                        AddComplexType(GetAttribute("name"));
                    }
                }
                else if (!ap.uW(currentTypeName)) {
                    BNE complexType = (BNE)Types.E(typeNamespace + ":" + currentTypeName);
                    // simpleContent/extension: the base is read by a direct attribute scan, where
                    // the last "base" wins.
                    if (currentPath.Equals(schemaPath + "/complexType/simpleContent/extension") || currentPath.Equals(schemaPath + "/element/complexType/simpleContent/extension")) {
                        string baseType = null;
                        for (int index = 0; index < dnw.P(); index++) {
                            if (dnw.b(index).Equals("base")) {
                                baseType = dnw.V(index);
                            }
                        }
                        if (!ap.uW(baseType)) {
                            // Unlike the other splits, a colon at position 0 also counts here. For
                            // "xs:string" with xs bound to XmlSchemaNamespace, only G and O are
                            // set. For "tns:Money" with tns bound elsewhere, H, p and b are also
                            // set, and P is linked only if "that namespace:Money" is already
                            // registered, so a base declared later in the file stays unlinked.
                            if (baseType.IndexOf(':') > -1) {
                                string basePrefix = UvU.C(baseType, 0, baseType.IndexOf(':'));
                                string baseNamespace = ResolveNamespace(basePrefix);
                                baseType = UvU.K(baseType, baseType.IndexOf(':') + 1);
                                if (baseNamespace != null && !baseNamespace.Equals(XmlSchemaNamespace)) {
                                    complexType.H = baseType;
                                    complexType.p = basePrefix;
                                    complexType.b = baseNamespace;
                                    if (Types.ContainsKey(complexType.b + ":" + complexType.H)) {
                                        complexType.P = Types.E(complexType.b + ":" + complexType.H);
                                    }
                                }
                                complexType.G = basePrefix;
                                complexType.O = baseType;
                            }
                        }
                        currentItem = complexType;
                    }
                    else if (currentPath.Equals(schemaPath + "/complexType/sequence/element") || currentPath.Equals(schemaPath + "/complexType/complexContent/extension/sequence/element") || currentPath.Equals(schemaPath + "/complexType/attribute") || currentPath.Equals(schemaPath + "/complexType/complexContent/extension/attribute") || currentPath.Equals(schemaPath + "/element/complexType/sequence/element") || currentPath.Equals(schemaPath + "/element/complexType/complexContent/extension/sequence/element") || currentPath.Equals(schemaPath + "/element/complexType/attribute") || currentPath.Equals(schemaPath + "/element/complexType/complexContent/extension/attribute") || currentPath.Equals(schemaPath + "/complexType/simpleContent/extension/attribute") || currentPath.Equals(schemaPath + "/element/complexType/simpleContent/extension/attribute") || currentPath.Equals(schemaPath + "/complexType/sequence/choice/element") || currentPath.Equals(schemaPath + "/element/complexType/sequence/choice/element")) {
                        string memberTypePrefix = "";
                        string memberType = "";
                        string memberName = "";
                        string minOccurs = "";
                        string maxOccurs = "";
                        // Attributes that are absent stay "". A type without a colon after
                        // position 0 keeps an empty prefix, which ResolveNamespace maps to
                        // currentNamespace.
                        for (int index = 0; index < dnw.P(); index++) {
                            string attributeName = dnw.b(index);
                            if (attributeName.Equals("name")) {
                                memberName = dnw.V(index);
                            }
                            else if (attributeName.Equals("type")) {
                                memberType = dnw.V(index);
                                if (memberType.IndexOf(':') > 0) {
                                    memberTypePrefix = UvU.C(memberType, 0, memberType.IndexOf(':'));
                                    memberType = UvU.K(memberType, memberType.IndexOf(':') + 1);
                                }
                            }
                            else if (attributeName.Equals("minOccurs")) {
                                minOccurs = dnw.V(index);
                            }
                            else if (attributeName.Equals("maxOccurs")) {
                                maxOccurs = dnw.V(index);
                            }
                        }
                        BND member = new BND();
                        member.L = memberName;
                        member.O = memberType;
                        member.q = minOccurs;
                        member.t = maxOccurs;
                        member.G = memberTypePrefix;
                        member.y = GetPrefix(currentNamespace);
                        // The member's namespace comes from the owning complex type's prefix, not
                        // from the member's own type.
                        member.dnq = ResolveNamespace(complexType.y);
                        member.c = GetSchemaFileName(currentNamespace);
                        string memberTypeNamespace = ResolveNamespace(memberTypePrefix);
                        // A member type is linked to a registered type only when its namespace
                        // resolves and is not XML Schema, and only if that type is already in
                        // Types.
                        if (memberTypeNamespace != null && !memberTypeNamespace.Equals(XmlSchemaNamespace)) {
                            member.H = memberType;
                            member.p = memberTypePrefix;
                            member.b = memberTypeNamespace;
                            if (Types.ContainsKey(member.b + ":" + memberType)) {
                                member.P = Types.E(member.b + ":" + memberType);
                            }
                        }
                        // AddMember decides from qualifiedName whether this goes to the element
                        // list or the attribute list.
                        AddMember(complexType, qualifiedName, member);
                        currentItem = member;
                    }
                    else if (currentPath.Equals(schemaPath + "/complexType/complexContent/extension") || currentPath.Equals(schemaPath + "/element/complexType/complexContent/extension")) {
                        string baseType = GetAttribute("base");
                        string basePrefix = "";
                        if (baseType.IndexOf(':') > 0) {
                            basePrefix = UvU.C(baseType, 0, baseType.IndexOf(':'));
                            baseType = UvU.K(baseType, baseType.IndexOf(':') + 1);
                        }
                        else {
                            basePrefix = GetSchemaFileName(currentNamespace);
                        }
                        complexType.p = basePrefix;
                        complexType.H = baseType;
                        complexType.b = ResolveNamespace(complexType.p);
                        if (Types.ContainsKey(complexType.b + ":" + baseType)) {
                            complexType.P = Types.E(complexType.b + ":" + baseType);
                        }
                        currentItem = complexType;
                    }
                    else if (currentPath.StartsWith(schemaPath + "/complexType/sequence/element/simpleType/restriction")) {
                        if (name.Equals("restriction")) {
                            // On the restriction element itself, the last member is handed to a
                            // new BNX through lastMember.E, and that BNX then replaces the member
                            // at the end of R.
                            BND lastMember = complexType.R.s(complexType.R.E() - 1);
                            BNX restrictedMember = new BNX();
                            lastMember.E(restrictedMember);
                            // The base is copied only if the BNX has no O yet after lastMember.E,
                            // so whatever that call set takes precedence.
                            if (ap.uW(restrictedMember.O) && !ap.uW(GetAttribute("base"))) {
                                string baseType = GetAttribute("base");
                                if (baseType.IndexOf(':') > 0) {
                                    restrictedMember.G = UvU.C(baseType, 0, baseType.IndexOf(':'));
                                    restrictedMember.O = UvU.K(baseType, baseType.IndexOf(':') + 1);
                                }
                                else {
                                    restrictedMember.O = baseType;
                                }
                            }
                            complexType.R.M(complexType.R.E() - 1);
                            complexType.R.Add(restrictedMember);
                        }
                        else {
                            // Facets below the restriction act on the BNX that replaced the
                            // member. Enumerations append values, and any other facet is stored by
                            // local name, for example maxLength with value "50" gives
                            // H["maxLength"] = "50".
                            BNX restrictedMember = (BNX)complexType.R.s(complexType.R.E() - 1);
                            if (name.Equals("enumeration")) {
                                restrictedMember.P.Add(GetAttribute("value"));
                            }
                            else {
                                if (restrictedMember.H == null) {
                                    restrictedMember.H = new UEM<string, string>();
                                }
                                restrictedMember.H.L(name, GetAttribute("value"));
                            }
                        }
                    }
                }
            }
            else if (section == ElementSection) {
                // A top-level element with a type becomes a BND right away. Without one, only its
                // name is kept, and that name is given to the anonymous simpleType or complexType
                // nested inside it.
                if (currentPath.Equals(schemaPath + "/element")) {
                    string typeName = GetAttribute("type");
                    if (ap.uW(typeName)) {
                        currentTypeName = GetAttribute("name");
                    }
                    else {
                        BND element = new BND();
                        element.L = GetAttribute("name");
                        element.dnq = currentNamespace;
                        element.H = typeName;
                        for (int index = 0; index < dnw.P(); index++) {
                            if (dnw.b(index).Equals("type")) {
                                // When the type has a prefix, H and O get the local name and p and
                                // G the prefix. Without a colon after position 0, H keeps the full
                                // value and O and p stay unset.
                                if (typeName.IndexOf(':') > 0) {
                                    element.O = element.H = UvU.K(typeName, typeName.IndexOf(':') + 1);
                                    element.p = UvU.C(typeName, 0, typeName.IndexOf(':'));
                                    element.G = UvU.C(typeName, 0, typeName.IndexOf(':'));
                                }
                                break;
                            }
                        }
                        element.b = ResolveNamespace(element.p);
                        // name="Customer" with type="tns:Customer" adds nothing, because the name
                        // equals the type's local name. Other elements are added through y under
                        // currentNamespace plus the element name.
                        if (!element.L.Equals(element.H)) {
                            y(element.L, element);
                        }
                        currentItem = element;
                    }
                }
                else if (currentPath.Equals(schemaPath + "/element/simpleType")) {
                    AddSimpleType(currentTypeName);
                    section = SimpleTypeSection;
                }
                else if (currentPath.Equals(schemaPath + "/element/complexType")) {
                    AddComplexType(currentTypeName);
                    section = ComplexTypeSection;
                }
            }
        }
        /// <summary>
        /// Declarations on WSDL elements outside a schema go to wsdlPrefixes. Inside a schema, both
        /// lookup and registration use schemaPrefixes.
        /// </summary>
        private UEM<string, string> CurrentPrefixes() {
            if (inWsdl && !inSchema) {
                return wsdlPrefixes;
            }
            return schemaPrefixes;
        }
        /// <summary>
        /// Creates and registers a BNX under the current schema's resolved namespace and makes it
        /// the target for later restriction, enumeration and documentation content. y keeps any
        /// existing entry under the same key.
        /// </summary>
        private void AddSimpleType(string typeName) {
            string prefix = GetPrefix(currentNamespace);
            string typeNamespace = ResolveNamespace(prefix);
            currentTypeName = typeName;
            BNX simpleType = new BNX();
            simpleType.L = currentTypeName;
            simpleType.y = prefix;
            simpleType.dnq = typeNamespace;
            simpleType.c = GetSchemaFileName(currentNamespace);
            y(currentTypeName, simpleType);
            currentItem = simpleType;
        }
        /// <summary>
        /// Same as AddSimpleType, but creates a BNE whose members are added by the complex-type
        /// branch of B.
        /// </summary>
        private void AddComplexType(string typeName) {
            string prefix = GetPrefix(currentNamespace);
            string typeNamespace = ResolveNamespace(prefix);
            currentTypeName = typeName;
            BNE complexType = new BNE();
            complexType.L = currentTypeName;
            complexType.y = prefix;
            complexType.dnq = typeNamespace;
            complexType.c = GetSchemaFileName(currentNamespace);
            y(currentTypeName, complexType);
            currentItem = complexType;
        }
        /// <summary>
        /// Duplicate enumeration values are dropped, under the shared lock because the type may be
        /// shared across instances.
        /// </summary>
        private void AddEnumerationValue(BNX simpleType, string value) {
            lock (x) {
                if (!simpleType.P.Contains(value)) {
                    simpleType.P.Add(value);
                }
            }
        }
        /// <summary>
        /// Members are identified by L within one list. A second element with the same name is
        /// dropped, while an attribute and an element may share a name because they use separate
        /// lists. Names other than element and attribute are ignored.
        /// </summary>
        private void AddMember(BNE complexType, string qualifiedName, BND member) {
            string kind = LocalName(qualifiedName);
            UGl<BND> members = null;
            if (kind.Equals("element")) {
                members = complexType.R;
            }
            else if (kind.Equals("attribute")) {
                members = complexType.E;
            }
            if (members == null) {
                return;
            }
            lock (x) {
                bool isNew = true;
                for (int index = 0; index < members.E(); index++) {
                    BND existing = members.K(index);
                    if (existing.L.Equals(member.L)) {
                        isNew = false;
                        break;
                    }
                }
                if (isNew) {
                    members.Add(member);
                }
            }
        }
        /// <summary>
        /// Element close handler. ReleasePrefixes must run while path still ends with this
        /// element's segment, because that is the key AddPrefix stored under. path.P is then given
        /// the position of the last '/'.
        /// </summary>
        public void m(string namespaceUri, string localName, string qualifiedName, bool flag) {
            if (dnx == null) {
                ReleasePrefixes();
                path.P(path.ToString().LastIndexOf('/'));
                // Returning to schemaPath, or to an empty path, ends the current top-level
                // section. The next top-level child of the schema is then classified again in B.
                if (section >= 0 && (path.b() == 0 || path.ToString().Equals(schemaPath ?? ""))) {
                    section = NoSection;
                    currentTypeName = "";
                }
            }
            // Scope flags and prefix maps reset even after an error. The single-entry prefix cache
            // is cleared too, since its binding belonged to the scope that just closed.
            string name = LocalName(qualifiedName);
            if (name.Equals("wsdl")) {
                inWsdl = false;
                wsdlPrefixes.Clear();
                cachedPrefix = "";
                cachedPrefixNamespace = "";
            }
            else if (name.Equals("schema")) {
                inSchema = false;
                schemaPrefixes.Clear();
                cachedPrefix = "";
                cachedPrefixNamespace = "";
            }
        }
        /// <summary>
        /// Text is kept only directly under annotation/documentation and only when an item is
        /// current. Leading line breaks are stripped, for example "\r\n\nHello" becomes "Hello". A
        /// later text call replaces an earlier one.
        /// </summary>
        public void ln(string text) {
            if (currentItem == null || !path.ToString().EndsWith("/annotation/documentation")) {
                return;
            }
            while (text.StartsWith("\r\n")) {
                text = UvU.K(text, 2);
            }
            while (text.StartsWith("\n")) {
                text = UvU.K(text, 1);
            }
            currentItem.V = text;
        }
        /// <summary>
        /// "xs:element" gives "element", and a name without a colon is returned unchanged.
        /// </summary>
        private string LocalName(string qualifiedName) {
            if (qualifiedName.IndexOf(':') == -1) {
                return qualifiedName;
            }
            return UvU.K(qualifiedName, qualifiedName.IndexOf(':') + 1);
        }
        /// <summary>
        /// B calls this after currentNamespace has already been set to targetNamespace, so both the
        /// key and the location are derived from that attribute.
        /// </summary>
        private void RegisterTargetNamespace() {
            AddNamespaceLocation(GetAttribute("targetNamespace"), I.vY(currentNamespace));
        }
        /// <summary>
        /// Entries whose dnw.Q value is "xmlns" are treated as prefix declarations, with dnw.b
        /// giving the prefix and dnw.V the URI.
        /// </summary>
        private void RegisterPrefixes() {
            for (int index = 0; index < dnw.P(); index++) {
                if (dnw.Q(index).Equals("xmlns")) {
                    string prefix = dnw.b(index);
                    AddPrefix(prefix, dnw.V(index));
                }
            }
        }
        /// <summary>
        /// Removes every prefix declared on the element being closed, then forgets that path.
        /// </summary>
        private void ReleasePrefixes() {
            if (!prefixesByPath.ContainsKey(path.ToString())) {
                return;
            }
            UGl<string> prefixes = prefixesByPath.E(path.ToString());
            foreach (string prefix in prefixes) {
                RemovePrefix(prefix);
            }
            prefixesByPath.h(path.ToString());
        }
        /// <summary>
        /// An existing binding for the prefix is kept. The prefix is still listed under the current
        /// path so that m releases it.
        /// </summary>
        private void AddPrefix(string prefix, string namespaceUri) {
            if (!CurrentPrefixes().ContainsKey(prefix)) {
                CurrentPrefixes().L(prefix, namespaceUri);
            }
            UGl<string> prefixes;
            if (prefixesByPath.Contains(path.ToString())) {
                prefixes = prefixesByPath.E(path.ToString());
                prefixes.Add(prefix);
            }
            else {
                prefixes = new UGl<string>();
                prefixes.Add(prefix);
                prefixesByPath.L(path.ToString(), prefixes);
            }
        }
        private void RemovePrefix(string prefix) {
            if (CurrentPrefixes().ContainsKey(prefix)) {
                CurrentPrefixes().h(prefix);
            }
        }
        /// <summary>
        /// The first location recorded for a namespace wins, across all instances that share the
        /// map.
        /// </summary>
        private void AddNamespaceLocation(string namespaceUri, string location) {
            lock (NamespaceLock) {
                if (!namespaceLocations.ContainsKey(namespaceUri)) {
                    namespaceLocations.L(namespaceUri, location);
                }
            }
        }
        /// <summary>
        /// Handles one import element. Missing location or namespace skips it, and any exception is
        /// stored in dnx instead of propagating.
        /// </summary>
        private void ImportSchema() {
            string location = GetAttribute("schemaLocation");
            string namespaceUri = GetAttribute("namespace");
            if (ap.uW(location) || ap.uW(namespaceUri)) {
                return;
            }
            // Relative paths and bare file names are resolved against documentLocation. For
            // example, ".../a/b/main.xsd" with "../c/t.xsd" drops "main.xsd" to give ".../a/b";
            // ".." then gives ".../a", and the remaining segments append "c" and "t.xsd".
            if ((location.StartsWith("../") || location.StartsWith("./") || (location.IndexOf('/') < 0 && location.IndexOf('\\') < 0 && location.IndexOf(':') < 0)) && !ap.uW(documentLocation)) {
                string resolved = documentLocation;
                resolved = UvU.C(resolved, 0, resolved.LastIndexOf('/'));
                string[] segments = UvU.y(location, "/");
                for (int index = 0; index < segments.Length; index++) {
                    if (segments[index].Equals("..")) {
                        resolved = UvU.C(resolved, 0, resolved.LastIndexOf('/'));
                    }
                    else if (!segments[index].Equals(".")) {
                        resolved = resolved + "/" + segments[index];
                    }
                }
                location = resolved;
            }
            try {
                // This only checks the processed set. The nested E call marks the location, so a
                // location skipped here has already been read.
                if (IsProcessed(location)) {
                    return;
                }
                string content = "";
                string fileName = GetSchemaFileName(location);
                string[] cachedFiles = new string[0];
                string cacheFolder = "";
                // A cache folder is used only when I.RD() holds and I.Rv() names one, and the
                // folder is given a trailing UGX.W(). BNN.P receives both, and BNN.o returns
                // matching cached files.
                if (I.RD() && !ap.uW(I.Rv())) {
                    cacheFolder = I.Rv();
                    if (!cacheFolder.EndsWith(UGX.W())) {
                        cacheFolder += UGX.W();
                    }
                    BNN.P(connection, I.RD(), cacheFolder);
                    cachedFiles = BNN.o(connection, cacheFolder, fileName);
                }
                // With no cached copy, the schema is fetched through a request from I.Ru(). The
                // response's L is called in finally, even if reading fails.
                if (cachedFiles.Length == 0) {
                    BS request = I.Ru();
                    request.iD(location);
                    UM response = new UM(request);
                    try {
                        content = new Up().P(response);
                    }
                    finally {
                        if (response != null) {
                            response.L();
                        }
                    }
                    if (I.RD() && !ap.uW(cacheFolder)) {
                        BNN.M(connection, content, cacheFolder + UGX.W() + fileName);
                    }
                }
                else {
                    content = BNN.b(connection, cachedFiles[0]);
                    AddNamespaceLocation(namespaceUri, fileName);
                }
                // The nested instance shares this instance's connection, settings and static maps,
                // so types it reads land in the same Types map.
                if (!ap.uW(content)) {
                    BNl importedSchema = new BNl(connection, I);
                    importedSchema.E(content, location);
                }
            }
            catch (Exception ex) {
                dnx = ex;
            }
        }
        /// <summary>
        /// When a namespace was recorded with this location's file name, that namespace is found
        /// first and then the prefix bound to it. Otherwise the prefix bound directly to the value
        /// is used. "" is returned when nothing matches.
        /// </summary>
        private string GetPrefix(string namespaceUri) {
            string prefix = "";
            string fileName = GetSchemaFileName(namespaceUri);
            if (namespaceLocations.ContainsValue(fileName)) {
                UGi locationKeys;
                lock (NamespaceLock) {
                    locationKeys = namespaceLocations.d();
                }
                string locatedNamespace = "";
                while (locationKeys.Fq()) {
                    locatedNamespace = (string)locationKeys.FD();
                    string location = namespaceLocations.E(locatedNamespace);
                    if (location.Equals(fileName)) {
                        break;
                    }
                }
                UGi prefixKeys = CurrentPrefixes().d();
                while (prefixKeys.Fq()) {
                    string key = (string)prefixKeys.FD();
                    string value = CurrentPrefixes().E(key);
                    if (locatedNamespace.Equals(value)) {
                        prefix = key;
                        break;
                    }
                }
            }
            else {
                // A one-entry cache for the direct lookup. It is filled only on a successful match
                // and cleared whenever a wsdl or schema element closes.
                if (!ap.uW(cachedPrefix) && cachedPrefixNamespace.Equals(namespaceUri)) {
                    return cachedPrefix;
                }
                if (CurrentPrefixes().ContainsValue(namespaceUri)) {
                    UGi prefixKeys = CurrentPrefixes().d();
                    while (prefixKeys.Fq()) {
                        string key = (string)prefixKeys.FD();
                        string value = CurrentPrefixes().E(key);
                        if (namespaceUri.Equals(value)) {
                            prefix = key;
                            break;
                        }
                    }
                    if (!ap.uW(prefix)) {
                        cachedPrefix = prefix;
                        cachedPrefixNamespace = namespaceUri;
                    }
                }
            }
            return prefix;
        }
        /// <summary>
        /// An empty prefix means the current schema's own namespace. Otherwise the prefix is looked
        /// up in the active map.
        /// </summary>
        private string ResolveNamespace(string prefix) {
            if (ap.uW(prefix)) {
                return currentNamespace;
            }
            return CurrentPrefixes().E(prefix);
        }
        /// <summary>
        /// An http or "../" value ending in ".xsd" goes through I.vY. Any other non-http value
        /// containing UGX.W() after its first character is passed to UvU.K with the index just past
        /// the last UGX.W(). Everything else is returned unchanged.
        /// </summary>
        private string GetSchemaFileName(string location) {
            string fileName = location;
            if ((fileName.IndexOf("http") == 0 || fileName.IndexOf("../") == 0) && fileName.LastIndexOf(".xsd") == fileName.Length - 4) {
                fileName = I.vY(fileName);
            }
            else if (!fileName.StartsWith("http") && fileName.LastIndexOf(UGX.W()) > 0) {
                fileName = UvU.K(fileName, fileName.LastIndexOf(UGX.W()) + 1);
            }
            return fileName;
        }
        /// <summary>
        /// Reads from the attributes of the element being handled, returning the first match, or ""
        /// when there is none, so callers never receive null.
        /// </summary>
        private string GetAttribute(string name) {
            for (int index = 0; index < dnw.P(); index++) {
                if (dnw.b(index).Equals(name)) {
                    return dnw.V(index);
                }
            }
            return "";
        }
        /// <summary>
        /// Keys are the type's dnq plus ":" plus name. An existing entry is never replaced, so the
        /// first definition of a key wins across all instances that share the map.
        /// </summary>
        public void y(string name, BND type) {
            lock (x) {
                if (!Types.ContainsKey(type.dnq + ":" + name)) {
                    Types.L(type.dnq + ":" + name, type);
                }
            }
        }
        /// <summary>
        /// Returns the type map built for a settings key, or null when no instance has been created
        /// for it yet.
        /// </summary>
        public static UEM<string, BND> s(string key) {
            if (TypesByKey.ContainsKey(key)) {
                return TypesByKey.E(key);
            }
            return null;
        }
        /// <summary>
        /// Static maps per I.RF() key. Each is changed only under its matching lock field.
        /// </summary>
        private static UEM<string, UEM<string, string>> NamespaceLocationsByKey = new UEM<string, UEM<string, string>>();
        private static string NamespaceLock = "";
        private static UEM<string, UEM<string, BND>> TypesByKey = new UEM<string, UEM<string, BND>>();
        /// <summary>
        /// Lock guarding the shared Types maps and the enumeration and member lists.
        /// </summary>
        public static string x = "";
        private UEM<string, BND> Types = new UEM<string, BND>();
        private static UEM<string, UGl<string>> ProcessedSchemas = new UEM<string, UGl<string>>();
        private static string ProcessedSchemasLock = "";
        private UEM<string, string> wsdlPrefixes = new UEM<string, string>();
        private UEM<string, string> schemaPrefixes = new UEM<string, string>();
        private UEM<string, UGl<string>> prefixesByPath = new UEM<string, UGl<string>>();
        private UEM<string, string> namespaceLocations = new UEM<string, string>();
        private UJv connection = null;
        protected internal KJa dnw = new KJa();
        /// <summary>
        /// The first import failure. While it is set, B does nothing and m skips path and prefix
        /// updates.
        /// </summary>
        protected internal Exception dnx = null;
        protected internal BiB I = null;
        /// <summary>
        /// Target of ln's documentation text; cleared when a new type or element starts.
        /// </summary>
        private BND currentItem = null;
        private Uvf path = new Uvf();
        private string currentNamespace = "";
        /// <summary>
        /// Name of the type whose children B is handling; cleared by m when the path returns to
        /// schemaPath.
        /// </summary>
        private string currentTypeName = "";
        /// <summary>
        /// The path of the schema element, the base for every path comparison in B.
        /// </summary>
        private string schemaPath = "";
        private string cachedPrefix = "";
        private string cachedPrefixNamespace = "";
        /// <summary>
        /// Base location for relative imports, set by E for http locations or by h.
        /// </summary>
        private string documentLocation = "";
        private int section = NoSection;
        private bool inWsdl = false;
        private bool inSchema = false;
    }
}
