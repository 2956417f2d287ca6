/*
 * Reads XML schema text and records the simple and complex types it declares in dictionaries:
 * their restrictions, enumeration values, members and base types. The dictionaries live in static
 * maps keyed by version and sandbox setting, so every instance built with the same key fills and
 * reads the same ones. H hands the schema to cbi with this object registered. The start and end
 * callbacks F and h then keep an element path and a section number that decide which handler runs.
 * An import is followed by parsing the imported schema in a nested instance, from a cached file
 * when one exists and otherwise through the loader. Any failure during an import is kept in
 * parseError, which stops further element handling and is thrown from H.
 */
using System;
namespace dno150U {
    internal class PrX : PvF, UY {
        /// <summary>
        /// Each rename pair holds a declared xmlns prefix at index 0 and the prefix it is stored
        /// under at index 1; ReadSchemaAttributes applies the three pairs in turn.
        /// </summary>
        private static string[] customerPrefix;
        private static string[] employeePrefix;
        private static string[] financialPrefix;
        /// <summary>
        /// Static list filled through A and returned by B; nothing else in this class reads it.
        /// </summary>
        private static PeT<string> registeredNames;
        /// <summary>
        /// Each of these static maps is keyed by cacheKey and holds the per-key dictionary or set
        /// that InitializeCaches gives to each instance. Each map is guarded by the lock field
        /// declared after it, and typeMaps is guarded by cbe.
        /// </summary>
        private static Pej namespaceMaps;
        private static string namespaceLock;
        private static Pej schemaFileMaps;
        private static string schemaFileLock;
        private static Pej typeMaps;
        /// <summary>
        /// Public lock object for the shared type dictionaries; Q, AddMember, AddEnumerationValue
        /// and InitializeCaches take it before touching types or the lists inside type objects.
        /// </summary>
        public static string cbe;
        private static Pej parsedSchemaSets;
        private static string parsedSchemaLock;
        /// <summary>
        /// These start as private empty objects, but InitializeCaches replaces each with the shared
        /// instance for cacheKey, so what one instance stores here is seen by every other instance
        /// with the same key.
        /// </summary>
        private Pej prefixNamespaces = new Pej();
        private Pej prefixSchemaFiles = new Pej();
        private Pej types = new Pej();
        private Pes parsedSchemas = new Pes();
        /// <summary>
        /// The schema text is handed to cbi in H; the callbacks read the current element's values
        /// from it by index through e, C and S.
        /// </summary>
        internal UK cbi = new UK();
        /// <summary>
        /// Slash-joined path of the open elements with prefixes stripped, such as
        /// "/schema/complexType/sequence/element"; F appends a step on every start event.
        /// </summary>
        private PHU elementPath = new PHU();
        /// <summary>
        /// Set only by ProcessImport's catch; once non-null, F and h ignore further events and H
        /// throws it after cbi.Br returns.
        /// </summary>
        private System.Exception parseError = null;
        /// <summary>
        /// Location given to H; its reduced file name decides which prefix newly found types are
        /// filed under.
        /// </summary>
        private string schemaLocation = "";
        /// <summary>
        /// Name of the top-level type whose children are being read. Empty means nested elements
        /// are skipped, which is also what happens when the type was already registered by an
        /// earlier schema.
        /// </summary>
        private string currentTypeName = "";
        /// <summary>
        /// Default version, replaced by any apiVersion for which Pcg.IY is false.
        /// </summary>
        private string version = "2013_1";
        /// <summary>
        /// Key into the static maps: "sandbox" plus apiVersion in sandbox mode, otherwise
        /// this.version; for example apiVersion "X" gives "X" in production and "sandboxX" in
        /// sandbox.
        /// </summary>
        private string cacheKey = "";
        private bool useSandbox = false;
        /// <summary>
        /// When true, failures to create the metadata folder, list it or write a cached schema are
        /// rethrown as PcK; when false they are only logged. A failed read of a cached file is
        /// rethrown either way.
        /// </summary>
        private bool exceptionOnFileWrite = true;
        /// <summary>
        /// -1 outside any handled block, 0 inside an import, 1 inside a complex type, 2 inside a
        /// simple type; chosen in F and reset to -1 in h.
        /// </summary>
        private int section = -1;
        /// <summary>
        /// Does not assign caa, which H needs to be non-null before it parses anything.
        /// </summary>
        public PrX(string apiVersion, bool sandbox) {
            bool flag = Pcg.IY(apiVersion);
            if (!flag) {
                this.version = apiVersion;
            }
            this.useSandbox = sandbox;
            flag = !sandbox;
            if (!flag) {
                cacheKey = "sandbox" + apiVersion;
            } else {
                cacheKey = this.version;
            }
            this.InitializeCaches();
        }
        /// <summary>
        /// Also used for nested imports. The exceptiononfilewrite setting is read through Pcg.L
        /// with a default of true only when present; otherwise exceptionOnFileWrite stays true.
        /// </summary>
        public PrX(PnY parameters, string apiVersion, bool sandbox) {
            caa = parameters;
            bool flag = Pcg.IY(parameters.GE("exceptiononfilewrite"));
            if (!flag) {
                exceptionOnFileWrite = Pcg.L(parameters.GE("exceptiononfilewrite"), true);
            }
            flag = Pcg.IY(apiVersion);
            if (!flag) {
                this.version = apiVersion;
            }
            this.useSandbox = sandbox;
            flag = !sandbox;
            if (!flag) {
                cacheKey = "sandbox" + apiVersion;
            } else {
                cacheKey = this.version;
            }
            // Must run after cacheKey is set, because it selects the shared dictionaries by that
            // key.
            this.InitializeCaches();
        }
        /// <summary>
        /// Parses one schema text. Nothing happens when caa is null or when MarkParsed reports the
        /// location's file name as already seen for this cache key, so each file is processed at
        /// most once per key, even across nested instances.
        /// </summary>
        public void H(string schema, string location) {
            bool flag = caa != null;
            if (flag) {
                flag = !MarkParsed(location);
                if (flag) {
                    schemaLocation = location;
                    cbi.Y((UY)this);
                    cbi.B(false);
                    cbi.H(false);
                    // parseError can only be set during this call, from inside F through
                    // ProcessImport.
                    cbi.Br(schema);
                    flag = parseError != null;
                    if (flag) {
                        // A PnT is rethrown unchanged; any other error is wrapped in a new PnT
                        // with code "500" and the text from Pcg.lG.
                        flag = !(parseError is PnT);
                        if (!flag) {
                            throw (PnT)parseError;
                        }
                        throw new PnT("500", Pcg.lG(parseError));
                    }
                }
            }
        }
        /// <summary>
        /// Test-and-add on the shared set under parsedSchemaLock, so two instances with the same
        /// key cannot both claim one file; returns true if the name was already present. A remote
        /// location ending in /xsd/platform/core.xsd and a cached copy passed as
        /// "platform_core.xsd" both reduce to "platform_core.xsd" and count as the same file.
        /// </summary>
        private bool MarkParsed(string location) {
            string lockObject = default(string);
            bool lockTaken = false;
            bool parsed, flag;
            try {
                System.Threading.Monitor.Enter(lockObject = parsedSchemaLock, ref lockTaken);
                string fileName = this.GetSchemaFileName(location);
                flag = !parsedSchemas.Contains(fileName);
                if (!flag) {
                    parsed = true;
                } else {
                    parsedSchemas.Add(fileName);
                    parsed = false;
                }
            }
            finally {
                flag = !lockTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            return parsed;
        }
        /// <summary>
        /// Looks up or creates the entry for cacheKey in each of the four static maps, each under
        /// its own lock, and points the matching instance field at it. The first instance for a key
        /// creates the entries; later ones reuse them, so types found earlier are already present.
        /// </summary>
        private void InitializeCaches() {
            bool namespaceTaken = false;
            string lockObject = default(string);
            bool flag;
            try {
                System.Threading.Monitor.Enter(lockObject = namespaceLock, ref namespaceTaken);
                // v is called only when the key is absent, so an existing dictionary is never
                // replaced; the stored one is then read back with H.
                flag = namespaceMaps.ContainsKey(cacheKey);
                if (!flag) {
                    namespaceMaps.v(cacheKey, new Pej());
                }
                this.prefixNamespaces = (Pej)namespaceMaps.H(cacheKey);
            }
            finally {
                flag = !namespaceTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            bool schemaFileTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject = schemaFileLock, ref schemaFileTaken);
                flag = schemaFileMaps.ContainsKey(cacheKey);
                if (!flag) {
                    schemaFileMaps.v(cacheKey, new Pej());
                }
                this.prefixSchemaFiles = (Pej)schemaFileMaps.H(cacheKey);
            }
            finally {
                flag = !schemaFileTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            bool typeTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject = cbe, ref typeTaken);
                flag = typeMaps.ContainsKey(cacheKey);
                if (!flag) {
                    typeMaps.v(cacheKey, new Pej());
                }
                this.types = (Pej)typeMaps.H(cacheKey);
            }
            finally {
                flag = !typeTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            bool parsedTaken = false;
            try {
                System.Threading.Monitor.Enter(lockObject = parsedSchemaLock, ref parsedTaken);
                flag = parsedSchemaSets.ContainsKey(cacheKey);
                if (!flag) {
                    parsedSchemaSets.v(cacheKey, new Pes());
                }
                this.parsedSchemas = (Pes)parsedSchemaSets.H(cacheKey);
            }
            finally {
                flag = !parsedTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Empty bodies: these events are ignored.
        /// </summary>
        public void pw(string value) {
        }
        public void px(string value) {
        }
        public void bl(int index, string value) {
        }
        public void bE(string name, string[] values) {
        }
        public void pO(string value) {
        }
        public void py(string value) {
        }
        public void pJ(string value) {
        }
        public void bR(string name, string value) {
        }
        public void bm(string name, string value) {
        }
        /// <summary>
        /// Start-element callback. It appends the local name to elementPath, reads namespace
        /// declarations at the root and sets section from the top-level child. It then dispatches
        /// on section and on the exact path.
        /// </summary>
        public void F(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            bool flag = !(parseError != null);
            if (flag) {
                // StripPrefix makes "xsd:complexType" and "complexType" produce the same path
                // step.
                elementPath.ac("/" + StripPrefix(qualifiedName));
                flag = !elementPath.ToString().Equals("/schema");
                if (!flag) {
                    // Runs at the root element only, before any type is read, so the prefix
                    // bindings of this file exist by the time its types are filed.
                    ReadSchemaAttributes();
                }
                // Section is only chosen while it is -1 or 0, so a deeper child inside a complex
                // or simple type cannot change it. These section tests ignore case, but the path
                // tests further down match case exactly.
                flag = section > 0;
                if (!flag) {
                    flag = !elementPath.ToString().ToLower().Equals("/schema/import");
                    if (!flag) {
                        this.section = 0;
                    }
                    else {
                        flag = !elementPath.ToString().ToLower().Equals("/schema/complextype");
                        if (!flag) {
                            this.section = 1;
                        }
                        else {
                            flag = !elementPath.ToString().ToLower().Equals("/schema/simpletype");
                            if (!flag) {
                                this.section = 2;
                            }
                        }
                    }
                }
                flag = this.section < 0;
                if (!flag) {
                    // Only elements named import reach ProcessImport, and only while section is 0.
                    flag = this.section != 0 || !StripPrefix(qualifiedName).Equals("import");
                    if (!flag) {
                        ProcessImport();
                    }
                    else {
                        flag = !(this.section == 2);
                        if (!flag) {
                            // A new top-level simple type is registered only if its prefix:name
                            // key is absent; otherwise currentTypeName stays empty and its
                            // children are ignored.
                            flag = !elementPath.ToString().Equals("/schema/simpleType");
                            if (!flag) {
                                flag = this.types.ContainsKey(this.GetPrefixForSchema(schemaLocation) + ":" + GetAttribute("name"));
                                if (!flag) {
                                    this.currentTypeName = GetAttribute("name");
                                    PrK simpleType = new PrK();
                                    simpleType.B = this.currentTypeName;
                                    // The prefix comes from a reverse lookup of this schema's file
                                    // name and the namespace from that prefix's binding, so types
                                    // in a file with no bound prefix get an empty prefix.
                                    simpleType.V = this.GetPrefixForSchema(schemaLocation);
                                    simpleType.n = (string)this.prefixNamespaces.H(simpleType.V);
                                    simpleType.D = this.GetSchemaFileName(schemaLocation);
                                    // Q files the type under V + ":" + name, the same key used by
                                    // the check above and by the child handling below.
                                    Q(this.currentTypeName, simpleType);
                                }
                            }
                            else {
                                flag = Pcg.IY(this.currentTypeName);
                                if (!flag) {
                                    // Fetches the type registered at its simpleType element, using
                                    // the same prefix:name key.
                                    PrK simpleType = (PrK)this.types.H(this.GetPrefixForSchema(schemaLocation) + ":" + this.currentTypeName);
                                    flag = !elementPath.ToString().Equals("/schema/simpleType/restriction");
                                    if (!flag) {
                                        string baseName = GetAttribute("base");
                                        string basePrefix = "";
                                        // Splits at the first colon only when it is past index 0.
                                        // "xsd:string" gives prefix "xsd" and name "string", while
                                        // "string" or ":string" keep an empty prefix and the whole
                                        // text.
                                        flag = baseName.IndexOf(':') <= 0;
                                        if (!flag) {
                                            basePrefix = PHX.e(baseName, 0, baseName.IndexOf(':'));
                                            baseName = PHX.W(baseName, baseName.IndexOf(':') + 1);
                                        }
                                        simpleType.cag = basePrefix;
                                        simpleType.R = baseName;
                                    }
                                    else {
                                        flag = !elementPath.ToString().Equals("/schema/simpleType/restriction/enumeration");
                                        if (!flag) {
                                            // Each enumeration child adds its value once; a
                                            // repeated value is dropped.
                                            this.AddEnumerationValue(simpleType, GetAttribute("value"));
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            flag = !(this.section == 1);
                            if (!flag) {
                                // Same registration rule as for simple types, producing a PvK
                                // instead.
                                flag = !elementPath.ToString().Equals("/schema/complexType");
                                if (!flag) {
                                    flag = this.types.ContainsKey(this.GetPrefixForSchema(schemaLocation) + ":" + GetAttribute("name"));
                                    if (!flag) {
                                        this.currentTypeName = GetAttribute("name");
                                        PvK complexType = new PvK();
                                        complexType.B = this.currentTypeName;
                                        complexType.V = this.GetPrefixForSchema(schemaLocation);
                                        complexType.n = (string)this.prefixNamespaces.H(complexType.V);
                                        complexType.D = this.GetSchemaFileName(schemaLocation);
                                        Q(this.currentTypeName, complexType);
                                    }
                                }
                                else {
                                    flag = Pcg.IY(this.currentTypeName);
                                    if (!flag) {
                                        PvK complexType = (PvK)this.types.H(this.GetPrefixForSchema(schemaLocation) + ":" + this.currentTypeName);
                                        // Members are taken from sequence elements and attributes,
                                        // either directly under the complex type or under
                                        // complexContent/extension; other children, such as
                                        // elements inside a choice, are skipped.
                                        flag = !elementPath.ToString().Equals("/schema/complexType/sequence/element") && !elementPath.ToString().Equals("/schema/complexType/complexContent/extension/sequence/element") && !elementPath.ToString().Equals("/schema/complexType/attribute") && !elementPath.ToString().Equals("/schema/complexType/complexContent/extension/attribute");
                                        if (!flag) {
                                            string typePrefix = "";
                                            string typeName = "";
                                            string memberName = "";
                                            string minOccurs = "";
                                            string maxOccurs = "";
                                            // Scans every index for the name, type, minOccurs and
                                            // maxOccurs values; a missing one stays empty and a
                                            // repeated one keeps the last. A type "core:Record"
                                            // yields prefix "core" and name "Record".
                                            for (int i = 0; i < cbi.e(); i++) {
                                                flag = !cbi.C(i).Equals("name");
                                                if (!flag) {
                                                    memberName = cbi.S(i);
                                                    continue;
                                                }
                                                flag = !cbi.C(i).Equals("type");
                                                if (!flag) {
                                                    typeName = cbi.S(i);
                                                    flag = typeName.IndexOf(':') <= 0;
                                                    if (!flag) {
                                                        typePrefix = PHX.e(typeName, 0, typeName.IndexOf(':'));
                                                        typeName = PHX.W(typeName, typeName.IndexOf(':') + 1);
                                                    }
                                                    continue;
                                                }
                                                flag = !cbi.C(i).Equals("minOccurs");
                                                if (!flag) {
                                                    minOccurs = cbi.S(i);
                                                    continue;
                                                }
                                                flag = !cbi.C(i).Equals("maxOccurs");
                                                if (!flag) {
                                                    maxOccurs = cbi.S(i);
                                                }
                                            }
                                            PvY member = new PvY();
                                            member.B = memberName;
                                            member.R = typeName;
                                            member.P = minOccurs;
                                            member.I = maxOccurs;
                                            member.cag = typePrefix;
                                            member.V = this.GetPrefixForSchema(schemaLocation);
                                            // The namespace is looked up with the complex type's
                                            // prefix, which equals member.V since both come from
                                            // the same schema location.
                                            member.n = (string)this.prefixNamespaces.H(complexType.V);
                                            member.D = this.GetSchemaFileName(schemaLocation);
                                            // Only non-xsd types get a reference name and prefix.
                                            // J is linked only if the referenced type is already
                                            // registered, so a reference to a type registered
                                            // later stays unlinked.
                                            flag = typePrefix.Equals("xsd");
                                            if (!flag) {
                                                member.A = typeName;
                                                member.u = typePrefix;
                                                flag = !this.types.ContainsKey(typePrefix + ":" + typeName);
                                                if (!flag) {
                                                    member.J = (PvY)this.types.H(typePrefix + ":" + typeName);
                                                }
                                            }
                                            // Passes the local name as the kind, so a prefixed
                                            // name such as "xsd:element" is stored as an element.
                                            this.AddMember(complexType, this.StripPrefix(qualifiedName), member);
                                        }
                                        else {
                                            // An extension records its base type. A base with no
                                            // prefix uses the schema's file name in the prefix's
                                            // place, so the lookup key becomes fileName:name.
                                            flag = !elementPath.ToString().Equals("/schema/complexType/complexContent/extension");
                                            if (!flag) {
                                                string baseName = GetAttribute("base");
                                                string basePrefix = "";
                                                flag = baseName.IndexOf(':') <= 0;
                                                if (!flag) {
                                                    basePrefix = PHX.e(baseName, 0, baseName.IndexOf(':'));
                                                    baseName = PHX.W(baseName, baseName.IndexOf(':') + 1);
                                                }
                                                else {
                                                    basePrefix = this.GetSchemaFileName(schemaLocation);
                                                }
                                                complexType.u = basePrefix;
                                                complexType.A = baseName;
                                                flag = !this.types.ContainsKey(basePrefix + ":" + baseName);
                                                if (!flag) {
                                                    complexType.J = (PvY)this.types.H(basePrefix + ":" + baseName);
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
        /// Runs under cbe because the type object sits in the shared dictionary; a value already in
        /// f is not added again.
        /// </summary>
        private void AddEnumerationValue(PrK simpleType, string value) {
            bool lockTaken = false;
            string lockObject = default(string);
            bool flag;
            try {
                System.Threading.Monitor.Enter(lockObject = cbe, ref lockTaken);
                flag = simpleType.f.Contains(value);
                if (!flag) {
                    simpleType.f.Add(value);
                }
            }
            finally {
                flag = !lockTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Chooses list F for "element" and r for "attribute"; any other kind returns without
        /// storing. A member whose B matches one already in the list is dropped, so the first
        /// declaration of a name wins.
        /// </summary>
        private void AddMember(PvK complexType, string kind, PvY member) {
            string lockObject = default(string);
            bool isNew;
            bool lockTaken;
            int i;
            bool flag = !kind.Equals("element");
            Pes members = null;
            PvY existing;
            if (!flag) {
                members = complexType.F;
            }
            else {
                flag = !kind.Equals("attribute");
                if (!flag) {
                    members = complexType.r;
                }
            }
            flag = members != null;
            if (flag) {
                isNew = true;
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(lockObject = cbe, ref lockTaken);
                    for (i = 0; i < members.e(); i++) {
                        existing = (PvY)members.W(i);
                        flag = !existing.B.Equals(member.B);
                        if (!flag) {
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew) {
                        members.Add(member);
                    }
                }
                finally {
                    flag = !lockTaken;
                    if (!flag) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            }
        }
        /// <summary>
        /// End-element callback. It removes the last path step and clears the section and current
        /// type once the path is no longer under "/schema/", that is when a top-level block closes.
        /// </summary>
        public void h(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            bool flag = !(parseError != null);
            if (flag) {
                // Keeps elementPath in step with the step F appended for this element.
                elementPath.T(elementPath.ToString().LastIndexOf('/'));
                // Closing a complexType turns "/schema/complexType" into "/schema", which no
                // longer starts with "/schema/", so section returns to -1 and currentTypeName is
                // cleared. Closing a nested sequence leaves "/schema/complexType" and changes
                // nothing.
                flag = section < 0 || elementPath.ToString().ToLower().StartsWith("/schema/".ToLower());
                if (!flag) {
                    this.section = -1;
                    this.currentTypeName = "";
                }
            }
        }
        public void pm(byte[] data) {
        }
        /// <summary>
        /// Returns the text after the first colon, or the name unchanged when it has none;
        /// "xsd:element" gives "element".
        /// </summary>
        private string StripPrefix(string name) {
            string result;
            bool flag = name.IndexOf(':') == -1;
            if (!flag) {
                result = PHX.W(name, name.IndexOf(':') + 1);
            }
            else {
                result = name;
            }
            return result;
        }
        /// <summary>
        /// Called at the root element. Records each xmlns declaration as a prefix binding, applying
        /// the three renames, then binds this file to every prefix of the target namespace that has
        /// no file yet.
        /// </summary>
        private void ReadSchemaAttributes() {
            string lockObject = default(string);
            string targetNamespace = "";
            bool flag;
            for (int i = 0; i < cbi.e(); i++) {
                flag = !cbi.C(i).Equals("targetNamespace");
                if (!flag) {
                    targetNamespace = cbi.S(i);
                    continue;
                }
                // Entries whose cbi.k value is "xmlns" are namespace declarations, and their cbi.C
                // value is the prefix; a declaration with prefix "tranCustomersTyp" is stored as
                // "tranCustTyp".
                flag = !cbi.k(i).Equals("xmlns");
                if (!flag) {
                    string prefix = cbi.C(i);
                    flag = !customerPrefix[0].Equals(prefix);
                    if (!flag) {
                        prefix = customerPrefix[1];
                    }
                    else {
                        flag = !employeePrefix[0].Equals(prefix);
                        if (!flag) {
                            prefix = employeePrefix[1];
                        }
                        else {
                            flag = !financialPrefix[0].Equals(prefix);
                            if (!flag) {
                                prefix = financialPrefix[1];
                            }
                        }
                    }
                    // AddPrefix keeps the first binding, so a prefix already bound by an earlier
                    // schema under this key is not changed.
                    AddPrefix(prefix, cbi.S(i));
                }
            }
            // The file binding is skipped when no prefix maps to the target namespace, or when the
            // namespace text itself is a key of prefixSchemaFiles.
            flag = !prefixNamespaces.ContainsValue(targetNamespace) || this.prefixSchemaFiles.ContainsKey(targetNamespace);
            if (!flag) {
                bool lockTaken = false;
                Per prefixes;
                try {
                    System.Threading.Monitor.Enter(lockObject = namespaceLock, ref lockTaken);
                    // The enumeration is taken under namespaceLock, but the loop below walks it
                    // after the lock is released.
                    prefixes = prefixNamespaces.e();
                }
                finally {
                    flag = !lockTaken;
                    if (!flag) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
                while (prefixes.Gl()) {
                    string prefix = (string)prefixes.GF();
                    flag = !((string)prefixNamespaces.H(prefix)).Equals(targetNamespace);
                    if (!flag) {
                        // A prefix already bound to a file keeps that file; only unbound prefixes
                        // of the namespace receive this one.
                        flag = this.prefixSchemaFiles.ContainsKey(prefix);
                        if (!flag) {
                            string fileName = this.GetSchemaFileName(schemaLocation);
                            AddSchemaFile(prefix, fileName);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Binds a prefix to a namespace only if the prefix is unbound, doing the check and the
        /// store under one lock.
        /// </summary>
        private void AddPrefix(string prefix, string namespaceUri) {
            bool lockTaken = false;
            string lockObject = default(string);
            bool flag;
            try {
                System.Threading.Monitor.Enter(lockObject = namespaceLock, ref lockTaken);
                flag = prefixNamespaces.ContainsKey(prefix);
                if (!flag) {
                    prefixNamespaces.v(prefix, namespaceUri);
                }
            }
            finally {
                flag = !lockTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Same first-binding-wins rule for prefix to file name, under schemaFileLock.
        /// </summary>
        private void AddSchemaFile(string prefix, string fileName) {
            bool lockTaken = false;
            string lockObject = default(string);
            bool flag;
            try {
                System.Threading.Monitor.Enter(lockObject = schemaFileLock, ref lockTaken);
                flag = this.prefixSchemaFiles.ContainsKey(prefix);
                if (!flag) {
                    this.prefixSchemaFiles.v(prefix, fileName);
                }
            }
            finally {
                flag = !lockTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Handles one import element. It binds the imported file name to the prefixes of the
        /// imported namespace and, unless the import names the schema being parsed, parses the
        /// imported schema with a nested instance. Any exception from this work, including the PcK
        /// thrown for file errors, is stored in parseError instead of propagating.
        /// </summary>
        private void ProcessImport() {
            string lockObject = default(string);
            string location = "";
            string importNamespace = "";
            bool flag;
            for (int i = 0; i < cbi.e(); i++) {
                string attributeName = cbi.C(i);
                flag = !attributeName.Equals("schemaLocation");
                if (!flag) {
                    location = cbi.S(i);
                    continue;
                }
                flag = !attributeName.Equals("namespace");
                if (!flag) {
                    importNamespace = cbi.S(i);
                }
            }
            try {
                string fileName = this.GetSchemaFileName(location);
                // If any prefix already maps to this file name, the import was handled before and
                // is skipped entirely.
                flag = this.prefixSchemaFiles.ContainsValue(fileName);
                if (!flag) {
                    // An import whose location equals this schema's own location only binds
                    // prefixes and parses nothing.
                    flag = !schemaLocation.Equals(location);
                    if (!flag) {
                        flag = !this.prefixNamespaces.ContainsValue(importNamespace);
                        if (!flag) {
                            bool lockTaken = false;
                            Per prefixes;
                            try {
                                System.Threading.Monitor.Enter(lockObject = namespaceLock, ref lockTaken);
                                prefixes = this.prefixNamespaces.e();
                            }
                            finally {
                                flag = !lockTaken;
                                if (!flag) {
                                    System.Threading.Monitor.Exit(lockObject);
                                }
                            }
                            while (prefixes.Gl()) {
                                string prefix = (string)prefixes.GF();
                                flag = !((string)this.prefixNamespaces.H(prefix)).Equals(importNamespace);
                                if (!flag) {
                                    AddSchemaFile(prefix, fileName);
                                }
                            }
                        }
                    }
                    else {
                        flag = !this.prefixNamespaces.ContainsValue(importNamespace);
                        if (!flag) {
                            bool lockTaken = false;
                            Per prefixes;
                            try {
                                System.Threading.Monitor.Enter(lockObject = namespaceLock, ref lockTaken);
                                prefixes = this.prefixNamespaces.e();
                            }
                            finally {
                                flag = !lockTaken;
                                if (!flag) {
                                    System.Threading.Monitor.Exit(lockObject);
                                }
                            }
                            while (prefixes.Gl()) {
                                string prefix = (string)prefixes.GF();
                                flag = !((string)this.prefixNamespaces.H(prefix)).Equals(importNamespace);
                                if (!flag) {
                                    flag = this.prefixSchemaFiles.ContainsKey(prefix);
                                    if (!flag) {
                                        AddSchemaFile(prefix, fileName);
                                    }
                                }
                            }
                        }
                        // Stays empty when no metadata folder is configured, which forces a load
                        // from the location.
                        string[] cachedFiles = new string[0];
                        string folder = caa.GE("netsuitemetadatafolder");
                        flag = Pcg.IY(folder);
                        if (!flag) {
                            // A folder value M with version V becomes M, the PeU.n separator,
                            // "sandbox_V" and another separator, or "production_V" when not in
                            // sandbox. The version here comes from the parameters, not from
                            // this.version.
                            flag = folder.EndsWith(PeU.n());
                            if (!flag) {
                                folder += PeU.n();
                            }
                            flag = !this.useSandbox;
                            if (!flag) {
                                folder = folder + "sandbox_" + caa.GE("version") + PeU.n();
                            }
                            else {
                                folder = folder + "production_" + caa.GE("version") + PeU.n();
                            }
                            try {
                                // Pcg.k(Pcg.Ie(folder)) runs only when Pcg.Z(folder) is false; a
                                // failure is logged through PvF.C and rethrown as PcK only when
                                // exceptionOnFileWrite is set.
                                flag = Pcg.Z(folder);
                                if (!flag) {
                                    Pcg.k(Pcg.Ie(folder));
                                }
                            }
                            catch (System.Exception error) {
                                PvF.C(caa, "Encountered an error when attempting to create a directory at " + folder + ".", 2);
                                flag = !this.exceptionOnFileWrite;
                                if (!flag) {
                                    throw new PcK(Pcg.lG(error));
                                }
                            }
                            flag = Pcg.IY(folder);
                            if (!flag) {
                                try {
                                    // Pcg.T receives the folder and the file name; only the first
                                    // entry of its result is used below.
                                    cachedFiles = Pcg.T(folder, fileName);
                                }
                                catch (System.Exception error) {
                                    PvF.C(caa, "Encountered an error when attempting to list files in " + folder + ".", 2);
                                    flag = !this.exceptionOnFileWrite;
                                    if (!flag) {
                                        throw new PcK(Pcg.lG(error));
                                    }
                                }
                            }
                        }
                        // With no cached copy, the schema is fetched from the location, parsed by
                        // a nested instance and then written into the folder; with one, the cached
                        // text is parsed instead.
                        flag = !(cachedFiles.Length == 0);
                        if (!flag) {
                            // loader.Y runs in the finally block only when loader.e is false,
                            // whether or not loader.n threw.
                            PrZ loader = this.L();
                            string schema;
                            try {
                                schema = loader.n(location);
                            }
                            finally {
                                flag = loader.e();
                                if (!flag) {
                                    loader.Y();
                                }
                            }
                            // The nested instance gets this.version and the same sandbox flag. So
                            // when apiVersion became this.version, it resolves the same cacheKey,
                            // and its types, prefixes and parsed names land in the maps this
                            // instance uses.
                            PrX importer = new PrX(caa, this.version, this.useSandbox);
                            // The nested parse runs before the write, so a schema whose parse
                            // throws is not cached; the error reaches the outer catch.
                            importer.H(schema, location);
                            flag = Pcg.IY(folder);
                            if (!flag) {
                                // fileName becomes the full path only here, after the nested parse
                                // has used the location.
                                fileName = folder + fileName;
                                try {
                                    Pcg.v(schema, fileName);
                                }
                                catch (System.Exception error) {
                                    PvF.C(caa, "Encountered an error when attempting to write to file " + fileName + ".", 2);
                                    flag = !this.exceptionOnFileWrite;
                                    if (!flag) {
                                        throw new PcK(Pcg.lG(error));
                                    }
                                }
                            }
                        }
                        else {
                            string cachedSchema = null;
                            try {
                                cachedSchema = Pcg.U(cachedFiles[0]);
                            }
                            catch (System.Exception error) {
                                PvF.C(caa, "Encountered an error when attempting to read from file " + cachedFiles[0] + ".", 2);
                                // A read failure is rethrown regardless of exceptionOnFileWrite
                                // and ends up in parseError through the outer catch.
                                throw error;
                            }
                            PrX importer = new PrX(caa, this.version, this.useSandbox);
                            // The reduced file name is passed as the location, so MarkParsed and
                            // prefix lookups in the nested parse see the same name a remote load
                            // would give.
                            importer.H(cachedSchema, fileName);
                        }
                    }
                }
            }
            catch (System.Exception error) {
                // Storing the error instead of throwing lets cbi's parse finish while F and h
                // ignore the remaining events; H raises it afterwards.
                this.parseError = error;
            }
        }
        /// <summary>
        /// Reverse lookup: returns the first prefix, in the enumeration order of prefixSchemaFiles,
        /// whose file name equals this location's, or an empty string when none does.
        /// </summary>
        private string GetPrefixForSchema(string location) {
            string lockObject = default(string);
            string prefix = "";
            string fileName = this.GetSchemaFileName(location);
            bool flag = !this.prefixSchemaFiles.ContainsValue(fileName);
            if (!flag) {
                bool lockTaken = false;
                Per keys;
                try {
                    System.Threading.Monitor.Enter(lockObject = schemaFileLock, ref lockTaken);
                    keys = this.prefixSchemaFiles.e();
                }
                finally {
                    flag = !lockTaken;
                    if (!flag) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
                while (keys.Gl()) {
                    string key = (string)keys.GF();
                    string value = (string)this.prefixSchemaFiles.H(key);
                    flag = !value.Equals(fileName);
                    if (!flag) {
                        prefix = key;
                        break;
                    }
                }
            }
            string result = prefix;
            return result;
        }
        private string GetSchemaFileName(string location) {
            string result;
            string name = location;
            bool flag = !(name.IndexOf("https://" + PvF.j("webservices", this.useSandbox) + "/xsd/") == 0);
            if (!flag) {
                name = PHX.W(name, ("http://" + PvF.j("webservices", this.useSandbox)).Length + 6);
                name = name.Replace("/", "_");
            }
            else {
                flag = name.LastIndexOf(PeU.n()) <= 0;
                if (!flag) {
                    name = PHX.W(name, name.LastIndexOf(PeU.n()) + 1);
                }
            }
            result = name;
            return result;
        }
        /// <summary>
        /// Returns cbi.S at the first index whose cbi.C equals name, or an empty string, so callers
        /// cannot tell an absent value from an empty one.
        /// </summary>
        private string GetAttribute(string name) {
            string value = "";
            for (int i = 0; i < cbi.e(); i++) {
                bool flag = !cbi.C(i).Equals(name);
                if (!flag) {
                    value = cbi.S(i);
                    break;
                }
            }
            string result = value;
            return result;
        }
        /// <summary>
        /// Registers a type under its V prefix and name only if that key is absent, so the first
        /// schema to declare a prefix:name wins and later declarations are ignored.
        /// </summary>
        public void Q(string name, PvY type) {
            bool lockTaken = false;
            string lockObject = default(string);
            bool flag;
            try {
                System.Threading.Monitor.Enter(lockObject = cbe, ref lockTaken);
                flag = types.ContainsKey(type.V + ":" + name);
                if (!flag) {
                    types.v(type.V + ":" + name, type);
                }
            }
            finally {
                flag = !lockTaken;
                if (!flag) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
        }
        /// <summary>
        /// Returns the shared dictionary itself, so callers see types added later by any instance
        /// with the same key.
        /// </summary>
        public Pej X() {
            Pej result = this.types;
            return result;
        }
        /// <summary>
        /// Adds name to the static list unless it is already present; B returns that same list.
        /// </summary>
        public static void A(string name) {
            bool flag = registeredNames.Contains(name);
            if (!flag) {
                registeredNames.Add(name);
            }
        }
        public static PeT<string> B() {
            PeT<string> result = registeredNames;
            return result;
        }
        /// <summary>
        /// Sets up the three rename pairs, the static list, the four keyed maps and their lock
        /// objects before any instance can use them.
        /// </summary>
        static PrX() {
            string[] pair = new string[2];
            pair[0] = "tranCustomersTyp";
            pair[1] = "tranCustTyp";
            customerPrefix = pair;
            pair = new string[2];
            pair[0] = "tranEmployeesTyp";
            pair[1] = "tranEmpTyp";
            employeePrefix = pair;
            pair = new string[2];
            pair[0] = "tranFinancialTyp";
            pair[1] = "tranFinTyp";
            financialPrefix = pair;
            registeredNames = new PeT<string>();
            namespaceMaps = new Pej();
            namespaceLock = "";
            schemaFileMaps = new Pej();
            schemaFileLock = "";
            typeMaps = new Pej();
            cbe = "";
            parsedSchemaSets = new Pej();
            parsedSchemaLock = "";
        }
    }
}
