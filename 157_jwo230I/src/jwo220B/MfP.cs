/*
 * Reads XML Schema content and records its simple types, complex types and global elements as Mfo,
 * Mfr and MfC objects in a types dictionary shared by every MfP whose G.bf() returns the same key.
 * A hands the content to D and, once D.kD returns, throws any error stored in x. K, M and qt
 * respond to tags and text. K keeps a slash path of prefix-free tag names, picks a state from the
 * first child of the schema tag and fills the current type, M trims the path and resets that
 * state, and qt copies documentation text. Imports are resolved against baseUrl, read from VDS or
 * downloaded, and parsed by a nested MfP, while a per-key set of loaded schema names stops a
 * schema from being parsed twice. Namespace prefixes are tracked per document in separate maps for
 * WSDL scope and schema scope.
 */
using System;
using System.Linq;

namespace jwo220B {
  /// <summary>
  /// Each instance handles one document, but its results go into static per-key maps, so the
  /// instances created for imports add to the same data.
  /// </summary>
  internal class MfP : Kf {
    /// <summary>
    /// G must be set before Initialize runs, because every shared map is keyed by G.bf().
    /// </summary>
    public MfP(JGI connection, MrI settings) {
      // store connection and settings
      this.connection = connection;
      G = settings;

      // initialize members
      Initialize();
    }

    /// <summary>
    /// Does nothing when connection is null or when the location's schema name is already recorded
    /// for G.bf(). IsLoaded with true records the name in the same locked step, so when two loads
    /// of one name race, only the first parses.
    /// </summary>
    public void A(string content, string location) {
      // if there is an argument
      if (connection != null) {
        // if the schema has not been loaded yet
        if (!IsLoaded(location, true)) {
          // absolute urls for relative import
          if (location.ToLower().StartsWith("http")) {
            // Only http locations become baseUrl here. Any other base must be set through F before
            // relative imports can be resolved.
            this.baseUrl = location;
          }

          // set target namespace to url
          targetNamespace = location;

          // parse schema
          D.e(this);

          // set parser properties
          D.k(false);
          // D.e, D.k and D.i are called before D.kD receives the content.
          D.i(false);

          // parse xml contents
          D.kD(content);

          // if there is an exception
          if (this.x != null) {
            // log exception
            G.WE(x);

            // set exception
            if (this.x is UV) {
              // x is checked only after D.kD returns. An error that ImportSchema stored while K
              // ran surfaces here, including one thrown by a nested MfP.A. A UV is rethrown
              // unchanged; any other exception is wrapped with code "500".
              throw ((UV) x);	// reuse current ODBC exception
            } else {
              throw new UV("500", tx.LY(this.x));
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets the base that ImportSchema uses for relative schemaLocation values; A overwrites it for
    /// http locations.
    /// </summary>
    public void F(string url) {
      this.baseUrl = url;
    }

    // whether the schema has already been loaded
    private bool IsLoaded(string location) {
      // Only checks the name. Unlike A it does not record it; the nested MfP.A records the name
      // when it parses the import.
      return IsLoaded(location, false);
    }

    // for imports - keeps track of what's been loaded
    private bool IsLoaded(string location, bool markLoaded) {
      // Names are compared after GetSchemaName, so two locations that map to the same name count
      // as one schema. With markLoaded true, a missing name is added and false is returned, which
      // leaves the caller responsible for loading it.
      bool alreadyLoaded = false;
      lock (loadedLock) {
        string name = GetSchemaName(location);
        if (loadedByConnection.e(G.bf()).Contains(name)) {
          alreadyLoaded = true;
        } else {
          if (markLoaded) {
            loadedByConnection.e(G.bf()).Add(name);
            alreadyLoaded = false;
          }
        }
      }
      return alreadyLoaded;
    }

    // initialize namespace and type tracking
    private void Initialize() {
      // initialize namespace dictionary
      schemaNamespaces = new JSY<string, string>();

      // The instance fields schemaNames and types are replaced here by the shared per-key maps, so
      // their field initializers never hold data after construction. Each shared map is created
      // once per key, under its own lock.
      lock (schemaNamesLock) {
        if (!schemaNamesByConnection.ContainsKey(G.bf())) {
          schemaNamesByConnection.A(G.bf(), new JSY<string, string>());
        }
        schemaNames = schemaNamesByConnection.e(G.bf());
      }
      lock (f) {
        if (!typesByConnection.ContainsKey(G.bf())) {
          typesByConnection.A(G.bf(), new JSY<string, MfC>());
        }
        types = typesByConnection.e(G.bf());
      }
      // Only creates the loaded set; IsLoaded reads it from loadedByConnection on every call.
      lock (loadedLock) {
        if (!loadedByConnection.ContainsKey(G.bf())) {
          loadedByConnection.A(G.bf(), new JhS<string>());
        }
      }
    }

    /// <summary>
    /// qY through qK ignore their input; only K, M and qt change any state.
    /// </summary>
    public void qY(string value) {
      // do nothing
    }

    public void qS(string tagName) {
      // do nothing
    }

    public void qq(int lineNumber, string value) {
      // do nothing
    }

    public void qJ(string name, string[] args) {
      // do nothing
    }

    public void qC(string data) {
      // do nothing
    }

    public void qr(string text) {
      // do nothing
    }

    public void qo(string comment) {
      // do nothing
    }

    public void qM(string name, string value) {
      // do nothing
    }

    public void qK(string name, string data) {
      // do nothing
    }

    /// <summary>
    /// Skips all work once x is set, so after a failed import the rest of the document adds
    /// nothing.
    /// </summary>
    public void K(string uri, string localName, string qName, bool isEmpty) {
      // if there is no exception
      if (this.x == null) {
        // get tag id
        string tid = StripPrefix(qName);
        // Clearing currentItem means qt has nowhere to put documentation until a branch below sets
        // a new item. Text is therefore not attached to the item that came before.
        if (tid.Equals("complexType") || tid.Equals("simpleType") || tid.Equals("element")) { currentItem = null; }

        // append node
        path.NY("/" + tid);

        // is the tag target wsdl
        if (tid.Equals("wsdl") ) {
          // inWsdl makes GetNamespaces use wsdlNamespaces until a schema tag is met.
          inWsdl = true;
        }
        // is the tag target schema
        if (tid.Equals("schema")) {
          // schemaPath is the full path of the schema tag, for example "/a/b/schema" when it is
          // nested two levels deep, and every later match is built on it. The tag's
          // targetNamespace replaces the location that A stored.
          schemaPath = path.ToString();
          targetNamespace = GetAttribute("targetNamespace");

          // store translations from namespaces to prefixes for this schema
          StoreSchemaNamespace();

          inSchema = true;
        }

        // store all namespace declarations
        StoreNamespaceDeclarations();

        // if we have not started processing our xml
        if (state <= 0) {
          // check if it should start
          if (path.ToString().ToLower().Equals(schemaPath + "/import")) {
            // While state is 0 or less, each direct child of the schema tag chooses it: 0 for
            // import, 1 for complexType, 2 for simpleType, 3 for element. Once 1, 2 or 3 is set it
            // holds until M resets it.
            state = 0;
          } else if (path.ToString().ToLower().Equals(schemaPath + "/complextype")) {
            state = 1;
          } else if (path.ToString().ToLower().Equals(schemaPath + "/simpletype")) {
            state = 2;
          } else if (path.ToString().ToLower().Equals(schemaPath + "/element")) {
            state = 3;
          }
        }

        // if we have started processing our xml
        if (state >= 0) {
          // get the nodes we need
          if (state == 0 && StripPrefix(qName).Equals("import")) {
            // Imports are handled one tag at a time, and only while state is 0. Because path holds
            // prefix-free names, "xs:import" also matches.
            ImportSchema();
          } else if (state == 2) {
            // ct is the namespace behind the target namespace's prefix. Types are stored as ct +
            // ":" + name, the same key that j builds from the item.c set in StartSimpleType and
            // StartComplexType.
            string nsc = GetPrefix(targetNamespace);
            string ct = GetNamespace(nsc);

            // get the global simple type start
            if (path.ToString().Equals(schemaPath + "/simpleType")) {
              string sn = GetAttribute("name");
              // An existing key wins, so a second definition with the same name is not registered
              // again.
              if (!types.ContainsKey(ct + ":" + sn)) {
                StartSimpleType(sn);
              }
            } else {
              // if current simple type has been initialized
              if (!tx.hB(currentName)) {
                // get current simple type
                Mfo st = (Mfo) types.e(ct + ":" + currentName);

                // get the base of the simple type
                if (path.ToString().Equals(schemaPath + "/simpleType/restriction") ||
                    path.ToString().Equals(schemaPath + "/element/simpleType/restriction") ||
                    path.ToString().Equals(schemaPath + "/element/simpleType/restriction/annotation/appinfo") ||
                    path.ToString().Equals(schemaPath + "/simpleType/restriction/annotation/appinfo")) {
                  // Example: base "xs:string" gives ns "xs" and b "string", while an unprefixed
                  // base leaves ns empty. Because the test is > 0, a base with a leading colon is
                  // not split.
                  string b = GetAttribute("base");
                  string ns = "";
                  if (b.IndexOf(':') > 0) {
                    ns = b.Substring(0, b.IndexOf(':'));
                    b = b.Substring(b.IndexOf(':') + 1);
                  }

                  // The type changes only when tx.hB reports a base entry, so appinfo tags without
                  // one keep the earlier base.
                  if (!tx.hB(GetAttribute("base"))) {
                    st.L = ns;
                    st.cxi = b;
                  }
                } else if (path.ToString().Equals(schemaPath + "/simpleType/restriction/enumeration") ||
                           path.ToString().Equals(schemaPath + "/element/simpleType/restriction/enumeration") ||
                           path.ToString().Equals(schemaPath + "/simpleType/restriction/annotation/appinfo/enumeration") ||
                           path.ToString().Equals(schemaPath + "/element/simpleType/annotation/appinfo/enumeration")) {
                  // AddEnumeration skips values that are already present.
                  AddEnumeration(st, GetAttribute("value"));
                }

                // remember the current type
                currentItem = st;
              }
            }
          } else if (state == 1) {
            string nsc = GetPrefix(targetNamespace);
            string ct = GetNamespace(nsc);
            // get the global type start
            if (path.ToString().Equals(schemaPath + "/complexType")) {
              // As with simple types, the first complexType registered under a key stays.
              if (!types.ContainsKey(ct + ":" + GetAttribute("name"))) {
                StartComplexType(GetAttribute("name"));
              }
            } else {
              // if current complextype has been initialized
              if (!tx.hB(currentName)) {
                // get current complextype
                Mfr ct2 = (Mfr) types.e(ct + ":" + currentName);

                // get the base of the complextype
                if (path.ToString().Equals(schemaPath + "/complexType/simpleContent/extension") ||
                    path.ToString().Equals(schemaPath + "/element/complexType/simpleContent/extension")) {
                  // Unlike GetAttribute, this loop keeps the last matching base entry.
                  string bt = null;
                  for (int i = 0; i < D.p(); ++i) {
                    if (D.j(i).Equals("base")) { bt = D.n(i); }
                  }

                  if (!tx.hB(bt)) {
                    string ns = null, nn = null;
                    // Only a prefixed base is stored; an unprefixed base leaves ct2 unchanged.
                    if (bt.IndexOf(':') > -1) {
                      ns = bt.Substring(0, bt.IndexOf(':'));
                      nn = GetNamespace(ns);
                      bt = bt.Substring(bt.IndexOf(':') + 1);

                      // a user defined schema item
                      if (nn != null && !nn.Equals("http://www.w3.org/2001/XMLSchema")) {
                        // The cast to MfC reaches the base class's string d, because Mfr's own d
                        // is the member list that AddMember fills. ct2.g is linked only if the
                        // referenced type is already in types at this point.
                        ct2.q = bt;
                        ct2.m = ns;
                        ((MfC) ct2).d = nn;
                        if (types.ContainsKey(((MfC) ct2).d + ":" + (ct2.q))) {
                          ct2.g = types.e(((MfC) ct2).d + ":" + (ct2.q));
                        }
                      }

                      ct2.L = ns;
                      ct2.cxi = bt;
                    }
                  }

                  // remember the current type
                  currentItem = ct2;
                } else if (path.ToString().Equals(schemaPath + "/complexType/sequence/element") ||
                           path.ToString().Equals(schemaPath + "/complexType/complexContent/extension/sequence/element") ||
                           path.ToString().Equals(schemaPath + "/complexType/attribute") ||
                           path.ToString().Equals(schemaPath + "/complexType/complexContent/extension/attribute") ||
                           path.ToString().Equals(schemaPath + "/element/complexType/sequence/element") ||
                           path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension/sequence/element") ||
                           path.ToString().Equals(schemaPath + "/element/complexType/attribute") ||
                           path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension/attribute") ||
                           path.ToString().Equals(schemaPath + "/complexType/simpleContent/extension/attribute") ||
                           path.ToString().Equals(schemaPath + "/element/complexType/simpleContent/extension/attribute") ||
                           path.ToString().Equals(schemaPath + "/complexType/sequence/choice/element") ||
                           path.ToString().Equals(schemaPath + "/element/complexType/sequence/choice/element") ) {
                  // Covers elements and attributes at every listed position, including inline
                  // element types and choice members. Example: type "tns:Address" gives ns "tns"
                  // and ch "Address". minOccurs and maxOccurs are kept as strings and stay empty
                  // when absent.
                  string ns = "";
                  string ch = "";
                  string cn = "";
                  string mino = "";
                  string maxo = "";

                  for (int i = 0; i < D.p(); i++) {
                    if (D.j(i).Equals("name")) {
                      cn = D.n(i);
                    } else if (D.j(i).Equals("type")) {
                      ch = (D.n(i));
                      if (ch.IndexOf(':') > 0) {
                        ns = ch.Substring(0, ch.IndexOf(':'));
                        ch = ch.Substring(ch.IndexOf(':') + 1);
                      }
                    } else if (D.j(i).Equals("minOccurs")) {
                      mino = (D.n(i));
                    } else if (D.j(i).Equals("maxOccurs")) {
                      maxo = (D.n(i));
                    }
                  }

                  MfC el = new MfC();
                  el.R = (cn);
                  el.cxi = ch;
                  el.O = mino;
                  el.a = maxo;
                  el.L = ns;
                  el.J = GetPrefix(targetNamespace);
                  // el.c is the namespace behind the owning type's prefix, so a member carries its
                  // owner's namespace.
                  el.c = GetNamespace(ct2.J);
                  el.y = GetSchemaName(targetNamespace);
                  string nn = GetNamespace(ns);

                  // does the element type point to a user schema
                  if (!(nn == null || (nn.Equals("http://www.w3.org/2001/XMLSchema")))) {
                    // A null namespace or the XML Schema namespace marks a built-in type.
                    // Otherwise the reference is recorded, and g is linked if that type is already
                    // in types.
                    el.q = ch;
                    el.m = ns;
                    el.d = nn;
                    if (types.ContainsKey(el.d + ":" + ch)) {
                      el.g = types.e(el.d + ":" + ch);
                    }
                  }

                  // The tag name, not the path, decides whether el goes into ct2.d or ct2.C.
                  AddMember(ct2, qName, el);

                  // remember the current type
                  currentItem = el;
                }  else if (path.ToString().Equals(schemaPath + "/complexType/complexContent/extension") ||
                            path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension")) {
                  // Without a prefix, GetSchemaName(targetNamespace) becomes ns, which is then
                  // passed to GetNamespace.
                  string ch = GetAttribute("base");
                  string ns = "";
                  if (ch.IndexOf(':') > 0) {
                    ns = ch.Substring(0, ch.IndexOf(':'));
                    ch = ch.Substring(ch.IndexOf(':') + 1);
                  } else {
                    ns = GetSchemaName(targetNamespace);
                  }

                  ct2.m = ns;
                  ct2.q = ch;
                  ((MfC) ct2).d = GetNamespace(ct2.m);

                  if (types.ContainsKey(((MfC) ct2).d + ":" + ch)) {
                    ct2.g = types.e(((MfC) ct2).d + ":" + ch);
                  }

                  // remember the current type
                  currentItem = ct2;
                } else if (path.ToString().StartsWith(schemaPath + "/complexType/sequence/element/simpleType/restriction")) {
                  // Handles an inline simpleType under a member element, using the entry that
                  // AddMember left last in ct2.d.
                  if (tid.Equals("restriction")) {
                    // The restriction tag wraps that last member in a new Mfo through el.X, passes
                    // the last index to ct2.d.L and appends so. Later facet tags therefore find so
                    // at the last index.
                    MfC el = ct2.d.v(ct2.d.c() - 1);
                    Mfo so = new Mfo();
                    el.X(so);

                    // set base from restriction if the element does not have a named simpletype
                    if (tx.hB(so.cxi) && !(tx.hB(GetAttribute("base")))) {
                      string bt = GetAttribute("base");
                      if (bt.IndexOf(':') > 0) {
                        so.L = bt.Substring(0, bt.IndexOf(':'));
                        so.cxi = bt.Substring(bt.IndexOf(':') + 1);
                      } else {
                        so.cxi = bt;
                      }
                    }

                    ct2.d.L(ct2.d.c() - 1);
                    ct2.d.Add(so);
                  } else {
                    // For facet tags below the restriction, enumeration values go to so.A. Any
                    // other facet maps its tag name to its value attribute in so.S, which is
                    // created on first use.
                    Mfo so = (Mfo) ct2.d.v(ct2.d.c() - 1);

                    // add enumeration
                    if (tid.Equals("enumeration")) {
                      so.A.Add(GetAttribute("value"));
                    } else {
                      if (so.S == null) {
                        so.S = new JSY<string, string>();
                      }

                      so.S.A(tid, GetAttribute("value"));
                    }
                  }
                }
              }
            }
          } else if (state == 3) {
            // get global element
            if (path.ToString().Equals(schemaPath + "/element")) {
              // A global element with a type attribute becomes an MfC at once.
              string tp = GetAttribute("type");
              if (tx.hB(tp)) {
                // an element without a type defines its type inline, just remember the name
                currentName = GetAttribute("name");
              } else {
                // ge.c is the raw target namespace, not the prefix lookup that the type entries
                // use.
                MfC ge = new MfC();
                ge.R = GetAttribute("name");
                ge.c = targetNamespace;
                ge.q = tp;

                // is it native or user type
                for (int i = 0; i < D.p(); i++) {
                  if (D.j(i).Equals("type")) {
                    // Example: type "tns:Order" sets cxi and q to "Order" and sets m and L to
                    // "tns". An unprefixed type leaves q as given and m unset.
                    if (tp.IndexOf(':') > 0) {
                      ge.cxi = ge.q = tp.Substring(tp.IndexOf(':') + 1);
                      ge.m = tp.Substring(0, tp.IndexOf(':'));
                      ge.L = tp.Substring(0, tp.IndexOf(':'));
                    }
                    break;
                  }
                }
                ge.d = GetNamespace(ge.m);

                // need special for element named the same as a complex type
                if (!ge.R.Equals(ge.q)) {
                  // Elements go into the same types map through j, which keeps the first entry for
                  // each key.
                  j(ge.R, ge);
                }

                currentItem = ge;
              }
            } else if (path.ToString().Equals(schemaPath + "/element/simpleType")) {
              // An element without a type stored only its name. Its inline simpleType or
              // complexType is registered under that name, and state switches so the tags that
              // follow are read as that type.
              StartSimpleType(currentName);
              state = 2;
            } else if (path.ToString().Equals(schemaPath + "/element/complexType")) {
              StartComplexType(currentName);
              state = 1;
            }
          }
        }
      }
    }

    /// <summary>
    /// Declarations met inside a wsdl but outside any schema go to wsdlNamespaces; all others go to
    /// schemaNamespaces.
    /// </summary>
    private JSY<string, string> GetNamespaces() {
      JSY<string, string> count;
      if (inWsdl && !inSchema) {
        count = this.wsdlNamespaces;
      } else {
        count = schemaNamespaces;
      }
      return count;
    }

    /// <summary>
    /// Sets currentName, which the state 1 and state 2 branches use to find this type again in
    /// types.
    /// </summary>
    private void StartSimpleType(string name) {
      String nsc = GetPrefix(targetNamespace);
      String ct = GetNamespace(nsc);

      // set current to global simple type
      currentName = name;
      Mfo g = new Mfo();
      g.R = (currentName);
      g.J = nsc;
      g.c = ct;
      g.y = GetSchemaName(targetNamespace);

      j(currentName, g);

      // remember the current type
      currentItem = g;
    }

    /// <summary>
    /// Same steps as StartSimpleType, but creates an Mfr.
    /// </summary>
    private void StartComplexType(string name) {
      String nsc = GetPrefix(targetNamespace);
      String ct = GetNamespace(nsc);

      // set current to global complex type
      currentName = name;
      Mfr g = new Mfr();
      g.R = (currentName);
      g.J = nsc;
      g.c = ct;
      g.y = GetSchemaName(targetNamespace);

      j(currentName, g);

      // remember the current type
      currentItem = g;
    }

    /// <summary>
    /// Locked on f, like every other change to shared type data.
    /// </summary>
    private void AddEnumeration(Mfo simpleType, string value) {
      // add enumeration unless it already exists
      lock (f) {
        if (!simpleType.A.Contains(value)) {
          simpleType.A.Add(value);
        }
      }
    }

    /// <summary>
    /// Members are unique by R within each list. Tag names other than element or attribute leave t
    /// unchanged.
    /// </summary>
    private void AddMember(Mfr t, string start, MfC e) {
      start = StripPrefix(start);
      JhS<MfC> eles = null;
      if (start.Equals("element")) {
        eles = t.d;
      } else if (start.Equals("attribute")) {
        eles = t.C;
      }

      if (eles != null) {
        // add element unless it already exists
        lock (f) {
          bool add = true;
          for (int i = 0; i < eles.c(); ++i) {
            MfC ele = eles.k(i);
            if (ele.R.Equals(e.R)) {
              add = false;
              break;
            }
          }

          if (add) {
            eles.Add(e);
          }
        }
      }
    }

    /// <summary>
    /// Unlike K, the wsdl and schema checks below run even after x is set, so the namespace maps
    /// are still cleared.
    /// </summary>
    public void M(string uri, string localName, string qName, bool isEmpty) {
      // if there is no exception
      if (this.x == null) {
        // end repeating nodes
        path.n(path.ToString().LastIndexOf('/'));
        // Returning to the schema path, or to an empty path, ends the current global definition.
        // state goes back to -1 so the next child of the schema tag picks a new state, and
        // currentName is cleared.
        if (state >= 0 && (path.j() == 0 || path.ToString().Equals(schemaPath ?? ""))) {
          state = -1;
          currentName = "";
        }

        // end of stored namespace declaration
        ReleaseNamespaceDeclarations();
      }

      // are we leaving a WSDL
      string tid = StripPrefix(qName);
      if (tid.Equals("wsdl")) {
        inWsdl = false;
        // Leaving a wsdl or schema clears its prefix map and the one-entry GetPrefix cache, which
        // would otherwise answer from old declarations.
        this.wsdlNamespaces.Clear();
        cachedPrefix = "";
        cachedNamespace = "";
      } else if (tid.Equals("schema")) {
        inSchema = false;
        schemaNamespaces.Clear();
        cachedPrefix = "";
        cachedNamespace = "";
      }
    }

    public void qt(string ch) {
      // Only text under an annotation/documentation path is kept. Leading "\r\n" pairs are removed
      // first, then leading "\n", so "\r\n\nText" becomes "Text". Each call replaces V.
      if ((!(currentItem == null)) && path.ToString().EndsWith("/annotation/documentation")) {
        while(ch.StartsWith("\r\n")) {
          ch = ch.Substring(2);
        }

        while(ch.StartsWith("\n")) {
          ch = ch.Substring(1);
        }

        currentItem.V = ch;
      }
    }

    // split namespace from element name
    private string StripPrefix(string s) {
      // Keeps only the text after the first colon, so "xs:element" gives "element".
      if (s.IndexOf(':') != -1) {
        return s.Substring(s.IndexOf(':') + 1);
      } else {
        return s;
      }
    }

    /// <summary>
    /// Maps the schema's targetNamespace attribute to G.Wh(targetNamespace); AddSchemaName keeps
    /// the first name recorded for a namespace.
    /// </summary>
    private void StoreSchemaNamespace() {
      // store a namespace - prefix combo for the current schema
      AddSchemaName(GetAttribute("targetNamespace"), G.Wh(targetNamespace));
    }

    /// <summary>
    /// Only entries whose D.R is "xmlns" count, and D.j gives the prefix that is recorded.
    /// </summary>
    private void StoreNamespaceDeclarations() {
      // store all used namespaces for current wsdl or schema
      for (int i = 0; i < D.p(); i++) {
        if (D.R(i).Equals("xmlns")) {
          string n = D.j(i);
          AddNamespaceDeclaration(n, D.n(i));
        }
      }
    }

    private void ReleaseNamespaceDeclarations() {
      // Looks up declaredPrefixes by the path as it stands after M trimmed it.
      // RemoveNamespaceDeclaration is called for each listed prefix, then the entry itself is
      // dropped.
      if (declaredPrefixes.ContainsKey(path.ToString())) {
        JhS<string> names = declaredPrefixes.e(path.ToString());
        foreach (string s in names) {
          RemoveNamespaceDeclaration(s);
        }
        declaredPrefixes.k(path.ToString());
      }
    }

    /// <summary>
    /// A prefix that is already present keeps its first namespace. Every declaration is still
    /// listed under the current path in declaredPrefixes so it can be released later.
    /// </summary>
    private void AddNamespaceDeclaration(string prefix, string ns) {
      if (!GetNamespaces().ContainsKey(prefix)) {
        GetNamespaces().A(prefix, ns);
      }

      JhS<string> names = null;
      if (declaredPrefixes.Contains(path.ToString())) {
        names = declaredPrefixes.e(path.ToString());
        names.Add(prefix);
      }
      else {
        names = new JhS<string>();
        names.Add(prefix);
        declaredPrefixes.A(path.ToString(), names);
      }
    }

    private void RemoveNamespaceDeclaration(string prefix) {
      if (!GetNamespaces().ContainsKey(prefix)) {
        GetNamespaces().k(prefix);
      }
    }

    /// <summary>
    /// Shared per key; the first schema name recorded for a namespace stays.
    /// </summary>
    private void AddSchemaName(string ns, string schemaName) {
      lock (schemaNamesLock) {
         if (!schemaNames.ContainsKey(ns)) {
          schemaNames.A(ns, schemaName);
        }
      }
    }

    private void ImportSchema() {
      string sl = GetAttribute("schemaLocation");
      string ns = GetAttribute("namespace");

      // no need to shotgun imports
      if (tx.hB(sl) || tx.hB(ns)) {
        // Both schemaLocation and namespace must be given; otherwise the import is ignored.
        return;
      }

      // if it is relative to the current schema
      if ((sl.StartsWith("../") || sl.StartsWith("./") || (sl.IndexOf('/') < 0 && sl.IndexOf('\\') < 0 && sl.IndexOf(':') < 0)) && (!tx.hB(this.baseUrl))) {
        // Relative means a leading "../" or "./", or a bare name with no '/', '\\' or ':'. Example
        // with baseUrl "base/a/b/main.xsd" and sl "../c/x.xsd": bPath starts as "base/a/b", ".."
        // cuts it to "base/a", then "c" and "x.xsd" give "base/a/c/x.xsd". "." parts are skipped.
        string bPath = this.baseUrl;
        bPath = bPath.Substring(0, bPath.LastIndexOf('/'));

        string[] pathParts = sl.Split(new char[] { '/' });
        for (int i = 0; i < pathParts.Length; i++) {
          if (pathParts[i].Equals("..")) {
            bPath = (bPath.Substring(0, bPath.LastIndexOf('/')));
          } else if (!pathParts[i].Equals(".")) {
            bPath = bPath + "/" + pathParts[i];
          }
        }

        sl = bPath;
      }

      // should we parse imported schema
      try {
        // Any exception in this block is stored in x, including one thrown by the nested MfP.A.
        // That stops K from doing further work and makes the outer A throw.
        bool skip = IsLoaded(sl);
        if (!skip) {
          string cs = "";
          string eName = GetSchemaName(sl);

          // see if the imported schema is in VDS
          string[] vdsList = new string[0];
          string parentPath = "";
          // The VDS lookup runs only when G.bW() is true and tx.hB does not flag G.bP().
          // parentPath is made to end with Jht.A() before the lookup.
          if (G.bW() && !tx.hB(G.bP())) {
            parentPath = G.bP();
            if (!parentPath.EndsWith(Jht.A())) {
              parentPath = parentPath + Jht.A();
            }
            MfG.L(connection, G.bW(), parentPath);
            vdsList = MfG.y(connection, parentPath, eName);
          }

          // read if the schema does not exist in VDS
          if (vdsList.Length == 0) {
            // Download the schema from remote if relative or http
            MD ft = G.bN();
            ft.BR(sl);
            JW fih = new JW(ft);
            try {
              cs = new MJ().F(fih);
            } finally {
              if (fih != null) {
                fih.v();
              }
            }

            // add schema to VDS
            if (G.bW()) {
              MfG.i(connection, cs, (parentPath + Jht.A()) + eName);
            }
          } else {
            // read from local cache if it exists in VDS schema tree
            cs = MfG.e(connection, vdsList[0]);
            AddSchemaName(ns, eName);
          }

          // if there is a file in cache, we parse it with the proper namespace
          if (!tx.hB(cs)) {
            MfP moss = new MfP(connection, G);
            moss.A(cs, sl);
          }
        }
      } catch (System.Exception e) {
        x = (e);
      }
    }

    /// <summary>
    /// There are two routes. If s's schema name is a value in schemaNames, the namespace key
    /// holding it is found, then the prefix mapped to that namespace. Otherwise the one-entry cache
    /// answers a repeated s, or the current prefix map is searched in reverse and any prefix found
    /// is cached. Returns "" when nothing matches, which GetNamespace turns into targetNamespace.
    /// </summary>
    private string GetPrefix(string s) {
      string ch = "";
      string sc = GetSchemaName(s);

      if (schemaNames.ContainsValue(sc)) {
        Jho enu;
        string key = "";
        lock (schemaNamesLock) {
          enu = schemaNames.Po();

        while (enu.Wb()) {
          key = (string) enu.WG();
          string value = schemaNames.e(key);
          if (value.Equals(sc)) {
            break;
          }
        }
        }

        enu = GetNamespaces().Po();
        while (enu.Wb()) {
          string key2 = (string) enu.WG();
          string value = GetNamespaces().e(key2);

          if (key.Equals(value)) {
            ch = key2;
            break;
          }
        }
      } else {
        if ((!(tx.hB(cachedPrefix))) && this.cachedNamespace.Equals(s))
        {
          return cachedPrefix;
        }

        if (GetNamespaces().ContainsValue(s))
        {
          Jho enu = GetNamespaces().Po();
          while (enu.Wb())
          {
            string key = (string)enu.WG();
            string value = GetNamespaces().e(key);

            if (s.Equals(value))
            {
              ch = key;
              break;
            }
          }

          if (!tx.hB(ch))
          {
            cachedPrefix = ch;
            this.cachedNamespace = s;
          }
        }
      }

      return ch;
    }

    /// <summary>
    /// A prefix that tx.hB flags, such as the "" that GetPrefix returns when nothing matches,
    /// resolves to the target namespace.
    /// </summary>
    private string GetNamespace(string prefix) {
      if (!tx.hB(prefix)) {
        return GetNamespaces().e(prefix);
      } else {
        return targetNamespace;
      }
    }

    /// <summary>
    /// Only http or "../" values ending in ".xsd" go through G.Wh. Other non-http values containing
    /// Jht.A() after position 0 keep only the text after its last occurrence. Anything else is
    /// returned unchanged.
    /// </summary>
    private string GetSchemaName(string s) {
      string s1 = s;
      if ((s1.IndexOf("http") == 0 || s1.IndexOf("../") == 0) && ((s1.LastIndexOf(".xsd")) == s1.Length - 4)) {
        s1 = G.Wh(s1);
      } else if ((!s1.StartsWith("http")) && (s1.LastIndexOf(Jht.A()) > 0)) {
        s1 = s1.Substring(s1.LastIndexOf(Jht.A()) + 1);
      }
      return s1;
    }

    // get the value of the first attribute with the given key
    private string GetAttribute(string k) {
      // Returns "" rather than null when nothing matches, so callers can call IndexOf on the
      // result directly.
      string v = "";
      for (int i = 0; i < D.p(); ++i) {
        if (D.j(i).Equals(k)) {
          v = D.n(i);
          break;
        }
      }
      return v;
    }

    /// <summary>
    /// The key is item.c + ":" + name, and an existing key is never overwritten.
    /// </summary>
    public void j(string name, MfC item) {
      lock (f) {
        if (!types.ContainsKey(item.c + ":" + name)) {
          types.A(item.c + ":" + name, item);
        }
      }
    }

    /// <summary>
    /// Returns the shared types map for a key, or null if no MfP has been created for that key.
    /// </summary>
    public static JSY<string, MfC> z(string key) {
      if (typesByConnection.ContainsKey(key)) {
        return typesByConnection.e(key);
      } else {
        return null;
      }
    }

    // initialize
    private static JSY<string, JSY<string, string>> schemaNamesByConnection = new JSY<string, JSY<string, string>>();
    /// <summary>
    /// schemaNamesLock, f and loadedLock are the lock objects for the shared schema-name, type and
    /// loaded maps. f is public, so code outside this class can take the same lock.
    /// </summary>
    private static string schemaNamesLock = "";
    private static JSY<string, JSY<string, MfC>> typesByConnection = new JSY<string, JSY<string, MfC>>();
    public static string f = "";
    /// <summary>
    /// Replaced in Initialize by the shared map for G.bf(), as is schemaNames.
    /// </summary>
    private JSY<string, MfC> types = new JSY<string, MfC>();
    private static JSY<string, JhS<string>> loadedByConnection = new JSY<string, JhS<string>>();
    private static string loadedLock = "";

    private JSY<string, string> wsdlNamespaces = new JSY<string, string>();
    private JSY<string, string> schemaNamespaces = new JSY<string, string>();
    /// <summary>
    /// Prefixes declared at each path, so they can be removed when that part of the document
    /// closes.
    /// </summary>
    private JSY<string, JhS<string>> declaredPrefixes = new JSY<string, JhS<string>>();
    private JSY<string, string> schemaNames = new JSY<string, string>();
    private JGI connection = null;
    protected internal KaC D = new KaC();
    /// <summary>
    /// Set by ImportSchema and checked by A, K and M.
    /// </summary>
    protected internal System.Exception x = null;
    protected internal MrI G = null;
    private MfC currentItem = null;
    /// <summary>
    /// Slash-joined, prefix-free tag names from the root down to the current tag.
    /// </summary>
    private JEM path = new JEM();
    private string targetNamespace = "";
    private string currentName = "";
    private string schemaPath = "";
    /// <summary>
    /// Together with cachedNamespace, a one-entry cache for GetPrefix's reverse lookup.
    /// </summary>
    private string cachedPrefix = "";
    private string cachedNamespace = "";
    private string baseUrl = "";
    /// <summary>
    /// -1 means idle; K sets 0 to 3 and M resets it to -1.
    /// </summary>
    private int state = -1;
    private bool inWsdl = false;
    private bool inSchema = false;
  }
}
