/*
 * Builds schema type descriptions from XSD text, standalone or inside a WSDL. B registers this
 * object with dey and hands it the content; G, u and Qb then handle start tags, end tags and text.
 * G keeps a slash-separated path of local names and a section code for the current top-level child
 * of the schema. From these it creates or updates simple types (BnU), complex types (Bnd) and
 * their members (BnG) in the schemaCache taken from the Bnl provider. Prefix bindings are kept in
 * separate maps for the WSDL and schema levels. An import runs ImportSchema, which fetches the
 * referenced file and parses it with a new Bnp on the same cache; an exception there is parked in
 * f and rethrown when B finishes.
 */
using System;
using System.Linq;

namespace dpp230u {
  internal class Bnp : WX {
    private Bnl cacheProvider = null;
    private BnK schemaCache = null;
    /// <summary>
    /// Prefix-to-namespace bindings declared outside any schema element while inside a wsdl
    /// element; CurrentNamespaces picks between this map and schemaNamespaces.
    /// </summary>
    private dna<String, String> wsdlNamespaces = new dna<String, String>();
    private dna<String, String> schemaNamespaces = new dna<String, String>();
    /// <summary>
    /// Maps a path string to the prefixes that AddPrefix recorded at that path, so
    /// ReleaseScopePrefixes can act on them when the path is left.
    /// </summary>
    private dna<String, BdY<String>> scopePrefixes = new dna<String, BdY<String>>();
    private dms context = null;
    /// <summary>
    /// Holds the current element's attributes between callbacks; Attribute and the loops in G read
    /// names with l(index) and values with d(index).
    /// </summary>
    protected internal pWp dey = new pWp();
    /// <summary>
    /// First exception caught by ImportSchema. Once set, G ignores every later start tag and u
    /// stops maintaining the path, and B reports it after parsing.
    /// </summary>
    protected internal System.Exception f = null;
    protected internal BnB dez = null;
    /// <summary>
    /// Item that receives annotation/documentation text in Qb. It is cleared on each complexType,
    /// simpleType or element tag, so text is not attached to the item before it.
    /// </summary>
    private BnG currentItem = null;
    /// <summary>
    /// Slash-separated local names of the open elements, for example
    /// "/definitions/types/schema/complexType"; G appends a segment and u removes one.
    /// </summary>
    private BBB path = new BBB();
    private String targetNamespace = "";
    private String currentTypeName = "";
    private String schemaPath = "";
    private String cachedPrefix = "";
    private String cachedNamespace = "";
    private String baseLocation = "";
    /// <summary>
    /// -1 outside any tracked top-level child of the schema; 0 import, 1 complexType, 2 simpleType,
    /// 3 element. u resets it to -1 when the path returns to schemaPath.
    /// </summary>
    private int section = -1;
    private bool inWsdl = false;
    private bool inSchema = false;

    public Bnp(BnB settings, Bnl provider) {
      dez = settings;
      cacheProvider = provider;
      schemaCache = provider.H(settings.Ib());
      schemaNamespaces = new dna<String, String>();
    }

    /// <summary>
    /// Only instances built with a context can parse, because B returns at once when context is
    /// null.
    /// </summary>
    public Bnp(dms context, BnB settings, Bnl provider) : this(settings, provider) {
      this.context = context;
    }

    /// <summary>
    /// Parses one schema document. A location that is already in schemaCache is skipped, and a new
    /// one is registered before parsing starts, so mutual imports stop instead of recursing. An
    /// http location becomes baseLocation for resolving relative imports, and targetNamespace
    /// starts as the location until a schema element replaces it.
    /// </summary>
    public void B(String content, String location) {
      bool check = (context == null);
      if (check) return;
      check = IsKnown(location, true);
      if (check) return;
      check = location.ToLower().StartsWith("http") == true;
      if (check) {
        baseLocation = location;
      }
      targetNamespace = location;
      dey.p(this);
      dey.E(false);
      dey.R(false);
      dey.SE(content);
      // After parsing, an exception from a nested import is passed to dez.SD. It is then rethrown
      // as is when it is already an rB, or wrapped in an rB with code "500".
      check = f != null;
      if (check) {
        dez.SD(f);
        check = f is rB;
        if (check) {
          throw (rB)f;
        }
        throw new rB("500", YW.qI(f));
      }
    }

    public void R(String location) {
      baseLocation = location;
    }

    private bool IsKnown(String location) {
      bool known = IsKnown(location, false);
      return known;
    }

    /// <summary>
    /// Looks up the location by its SchemaFileName. With register set, an unknown name is added to
    /// schemaCache, so the next check for it returns true.
    /// </summary>
    private bool IsKnown(String location, bool register) {
      String fileName = SchemaFileName(location);
      bool known;
      bool check = schemaCache.SP(fileName);
      if (check) {
        known = true;
      } else {
        check = register == true;
        if (check) {
          schemaCache.Sj(fileName);
        }
        known = false;
      }
      return known;
    }

    /// <summary>
    /// These callbacks take no action; only start tags, end tags and text affect the parse.
    /// </summary>
    public void Qf(String e) {
    }

    public void QQ(String e) {
    }

    public void fM(int e, String j) {
    }

    public void fS(String e, String[] j) {
    }

    public void QK(String e) {
    }

    public void Qe(String e) {
    }

    public void QC(String e) {
    }

    public void fa(String e, String j) {
    }

    public void fI(String e, String j) {
    }

    /// <summary>
    /// Start-tag handler that drives all type building. For example, with schemaPath "/schema", the
    /// path "/schema/complexType/sequence/element" falls in section 1 and adds a member to the
    /// complex type named by currentTypeName.
    /// </summary>
    public void G(String uri, String localName, String qName, bool empty) {
      bool match = f == null;
      if (match) {
        String tag = LocalName(qName);
        match = (tag.Equals("complexType") || tag.Equals("simpleType") || tag.Equals("element"));
        if (match) {
          currentItem = null;
        }
        // The segment is pushed before the section tests, so every path comparison below includes
        // the current tag.
        path.Mj("/" + tag);
        match = tag.Equals("wsdl");
        if (match) {
          inWsdl = true;
        }
        // inSchema is set before RegisterNamespaceDeclarations runs, so xmlns declarations on the
        // schema element go into schemaNamespaces rather than wsdlNamespaces.
        match = tag.Equals("schema");
        if (match) {
          schemaPath = path.ToString();
          targetNamespace = Attribute("targetNamespace");
          this.RegisterTargetNamespace();
          inSchema = true;
        }
        this.RegisterNamespaceDeclarations();
        // A section is chosen only while none is set or only an import is active, and only for
        // direct children of the schema element. Nested tags inherit the section of their
        // top-level ancestor.
        match = section > 0;
        if (match == false) {
          match = path.ToString().ToLower().Equals(schemaPath + "/import");
          if (match) {
            section = 0;
          } else {
            match = path.ToString().ToLower().Equals(schemaPath + "/complextype");
            if (match) {
              section = 1;
            } else {
              match = path.ToString().ToLower().Equals(schemaPath + "/simpletype");
              if (match) {
                section = 2;
              } else {
                match = path.ToString().ToLower().Equals(schemaPath + "/element");
                if (match) {
                  section = 3;
                }
              }
            }
          }
        }
        match = section >= 0;
        if (match) {
          match = (section == 0 && LocalName(qName).Equals("import"));
          if (match) {
            this.ImportSchema();
          } else {
            match = section == 2;
            if (match) {
              // The prefix and namespace are the key under which BeginSimpleType stored the type,
              // so the lookup by currentTypeName below finds it again.
              String prefix = this.PrefixForNamespace(targetNamespace);
              String ns = this.NamespaceForPrefix(prefix);
              match = path.ToString().Equals(schemaPath + "/simpleType");
              if (match) {
                String name = Attribute("name");
                // A simple type already in the cache is not rebuilt. Because currentTypeName then
                // stays empty until the section ends, its restriction and enumeration children are
                // skipped too.
                match = schemaCache.R(ns, name) == false;
                if (match) {
                  this.BeginSimpleType(name);
                }
              } else {
                match = !YW.AW(currentTypeName);
                if (match) {
                  BnU simpleType = (BnU)schemaCache.i(ns, currentTypeName);
                  match = path.ToString().Equals(schemaPath + "/simpleType/restriction") || path.ToString().Equals(schemaPath + "/element/simpleType/restriction") || path.ToString().Equals(schemaPath + "/element/simpleType/restriction/annotation/appinfo") || path.ToString().Equals(schemaPath + "/simpleType/restriction/annotation/appinfo");
                  if (match) {
                    String typeName = Attribute("base");
                    String typePrefix = "";
                    match = typeName.IndexOf(':') > 0;
                    if (match) {
                      typePrefix = typeName.Substring(0, typeName.IndexOf(':'));
                      typeName = typeName.Substring(typeName.IndexOf(':') + 1);
                    }
                    // Only a non-empty base replaces the type's t and J; a base without a colon
                    // leaves t empty.
                    if (YW.AW(Attribute("base")) == false) {
                      simpleType.t = typePrefix;
                      simpleType.J = typeName;
                    }
                  } else {
                    match = path.ToString().Equals(schemaPath + "/simpleType/restriction/enumeration") || path.ToString().Equals(schemaPath + "/element/simpleType/restriction/enumeration") || path.ToString().Equals(schemaPath + "/simpleType/restriction/annotation/appinfo/enumeration") || path.ToString().Equals(schemaPath + "/element/simpleType/annotation/appinfo/enumeration");
                    if (match) {
                      AddEnumerationValue(simpleType, Attribute("value"));
                    }
                  }
                  // Documentation text inside the simple type's children is attached to the type
                  // itself.
                  currentItem = simpleType;
                }
              }
            } else {
              match = section == 1;
              if (match) {
                String prefix = this.PrefixForNamespace(targetNamespace);
                String ns = this.NamespaceForPrefix(prefix);
                match = path.ToString().Equals(schemaPath + "/complexType");
                if (match) {
                  // As for simple types, a complex type already in the cache is skipped together
                  // with all of its children.
                  match = schemaCache.R(ns, Attribute("name")) == false;
                  if (match) {
                    BeginComplexType(Attribute("name"));
                  }
                } else {
                  match = !YW.AW(currentTypeName);
                  if (match) {
                    Bnd complexType = (Bnd)schemaCache.i(ns, currentTypeName);
                    match = path.ToString().Equals(schemaPath + "/complexType/simpleContent/extension") || path.ToString().Equals(schemaPath + "/element/complexType/simpleContent/extension");
                    if (match) {
                      String baseType = (String)null;
                      pWp attributes = dey;
                      int index = 0;
                      // Scans every attribute without stopping, so the last attribute named base
                      // wins, unlike Attribute, which returns the first.
                      for (; index < attributes.J(); index++) {
                        match = attributes.l(index).Equals("base") == true;
                        if (match) {
                          baseType = attributes.d(index);
                        }
                      }
                      match = !YW.AW(baseType);
                      if (match) {
                        String basePrefix = (String)null;
                        String baseNamespace = (String)null;
                        // Only a prefixed base is handled here; an unprefixed base leaves the
                        // complex type unchanged.
                        match = baseType.IndexOf(':') > -1;
                        if (match) {
                          basePrefix = baseType.Substring(0, baseType.IndexOf(':'));
                          baseNamespace = this.NamespaceForPrefix(basePrefix);
                          baseType = baseType.Substring(baseType.IndexOf(':') + 1);
                          // If the prefix is not declared in scope, baseNamespace is null and the
                          // base gets no link.
                          match = baseNamespace != null && baseNamespace.Equals("http://www.w3.org/2001/XMLSchema") == false;
                          if (match) {
                            complexType.des = baseType;
                            ((BnG)complexType).G = basePrefix;
                            complexType.c = baseNamespace;
                            ((BnG)complexType).N = schemaCache.i(complexType.c, complexType.des);
                          }
                          complexType.t = basePrefix;
                          complexType.J = baseType;
                        }
                      }
                      currentItem = complexType;
                    } else {
                      // Matches element and attribute declarations inside sequence, choice,
                      // complexContent extension and simpleContent extension. The same shapes
                      // count both as top-level complex types and as anonymous types under a
                      // top-level element.
                      match = path.ToString().Equals(schemaPath + "/complexType/sequence/element") || path.ToString().Equals(schemaPath + "/complexType/complexContent/extension/sequence/element") || path.ToString().Equals(schemaPath + "/complexType/attribute") || path.ToString().Equals(schemaPath + "/complexType/complexContent/extension/attribute") || path.ToString().Equals(schemaPath + "/element/complexType/sequence/element") || path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension/sequence/element") || path.ToString().Equals(schemaPath + "/element/complexType/attribute") || path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension/attribute") || path.ToString().Equals(schemaPath + "/complexType/simpleContent/extension/attribute") || path.ToString().Equals(schemaPath + "/element/complexType/simpleContent/extension/attribute") || path.ToString().Equals(schemaPath + "/complexType/sequence/choice/element") || path.ToString().Equals(schemaPath + "/element/complexType/sequence/choice/element");
                      if (match) {
                        String typePrefix = "";
                        String typeName = "";
                        String name = "";
                        String minOccurs = "";
                        String maxOccurs = "";
                        pWp attributes = dey;
                        int index = 0;
                        // Splits a prefixed type such as "tns:Address" into typePrefix "tns" and
                        // typeName "Address"; an unprefixed type keeps an empty prefix.
                        for (; index < attributes.J(); index++) {
                          match = attributes.l(index).Equals("name");
                          if (match) {
                            name = attributes.d(index);
                          } else {
                            match = attributes.l(index).Equals("type");
                            if (match) {
                              typeName = attributes.d(index);
                              match = typeName.IndexOf(':') > 0;
                              if (match) {
                                typePrefix = typeName.Substring(0, typeName.IndexOf(':'));
                                typeName = typeName.Substring(typeName.IndexOf(':') + 1);
                              }
                            } else {
                              match = attributes.l(index).Equals("minOccurs");
                              if (match) {
                                minOccurs = attributes.d(index);
                              } else {
                                match = attributes.l(index).Equals("maxOccurs");
                                if (match) {
                                  maxOccurs = attributes.d(index);
                                }
                              }
                            }
                          }
                        }
                        BnG member = new BnG();
                        member.F = name;
                        member.J = typeName;
                        member.h = minOccurs;
                        member.i = maxOccurs;
                        member.t = typePrefix;
                        member.R = this.PrefixForNamespace(targetNamespace);
                        member.L = this.NamespaceForPrefix(complexType.R);
                        member.P = SchemaFileName(targetNamespace);
                        // With an empty typePrefix, NamespaceForPrefix returns targetNamespace, so
                        // an unprefixed type is linked as a type of this schema. Built-in XML
                        // Schema types and undeclared prefixes get no link.
                        String memberNamespace = this.NamespaceForPrefix(typePrefix);
                        match = (memberNamespace != null && memberNamespace.Equals("http://www.w3.org/2001/XMLSchema") == false);
                        if (match) {
                          member.des = typeName;
                          member.G = typePrefix;
                          member.c = memberNamespace;
                          member.N = schemaCache.i(member.c, typeName);
                        }
                        // The member is created even when AddMember drops it as a duplicate, and
                        // it still becomes currentItem.
                        AddMember(complexType, qName, member);
                        currentItem = member;
                      } else {
                        match = path.ToString().Equals(schemaPath + "/complexType/complexContent/extension") || path.ToString().Equals(schemaPath + "/element/complexType/complexContent/extension");
                        if (match) {
                          String typeName = Attribute("base");
                          String basePrefix = "";
                          match = typeName.IndexOf(':') > 0;
                          if (match) {
                            basePrefix = typeName.Substring(0, typeName.IndexOf(':'));
                            typeName = typeName.Substring(typeName.IndexOf(':') + 1);
                          } else {
                            // An unprefixed base uses the schema file name of targetNamespace as
                            // its prefix, and the namespace below is looked up under that value.
                            basePrefix = SchemaFileName(targetNamespace);
                          }
                          ((BnG)complexType).G = basePrefix;
                          complexType.des = typeName;
                          complexType.c = this.NamespaceForPrefix(((BnG)complexType).G);
                          ((BnG)complexType).N = schemaCache.i(complexType.c, typeName);
                          currentItem = complexType;
                        } else {
                          // Handles an inline restriction on the last element added to the
                          // sequence. It replaces that member in G with a BnU that carries the
                          // base type, enumerations and facets.
                          match = path.ToString().StartsWith(schemaPath + "/complexType/sequence/element/simpleType/restriction");
                          if (match) {
                            match = tag.Equals("restriction");
                            if (match) {
                              // The last member is the element whose start tag was just handled,
                              // because AddMember appends at the end of G.
                              BnG lastMember = complexType.G.J(complexType.G.V() - 1);
                              BnU restriction = new BnU();
                              lastMember.V(restriction);
                              // The base attribute is applied only if J is still empty after the
                              // restriction is passed to the member's V.
                              match = (YW.AW(restriction.J) && YW.AW(Attribute("base")) == false);
                              if (match) {
                                String baseName = Attribute("base");
                                match = baseName.IndexOf(':') > 0;
                                if (match) {
                                  restriction.t = baseName.Substring(0, baseName.IndexOf(':'));
                                  restriction.J = baseName.Substring(baseName.IndexOf(':') + 1);
                                } else {
                                  restriction.J = baseName;
                                }
                              }
                              // Removes the last member and appends the restriction in its place,
                              // so later facet tags find the BnU at the same last index.
                              complexType.G.T(complexType.G.V() - 1);
                              complexType.G.Add(restriction);
                            } else {
                              BnU restriction = (BnU)complexType.G.J(complexType.G.V() - 1);
                              match = tag.Equals("enumeration");
                              if (match) {
                                restriction.b.Add(Attribute("value"));
                              } else {
                                // Facets other than enumeration are kept by local name; for
                                // example maxLength with value "10" stores the pair maxLength,
                                // "10". The map is created on first use.
                                match = restriction.N == null;
                                if (match) {
                                  restriction.N = new dna<String, String>();
                                }
                                restriction.N.H(tag, Attribute("value"));
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              } else {
                match = section == 3;
                if (match) {
                  // A top-level element without a type only records its name. Its anonymous
                  // simpleType or complexType child then becomes the type of that name.
                  match = path.ToString().Equals(schemaPath + "/element");
                  if (match) {
                    String typeName = Attribute("type");
                    match = YW.AW(typeName);
                    if (match) {
                      currentTypeName = Attribute("name");
                    } else {
                      BnG element = new BnG();
                      element.F = Attribute("name");
                      element.L = targetNamespace;
                      element.des = typeName;
                      pWp attributes = dey;
                      int index = 0;
                      for (; index < attributes.J(); index++) {
                        match = attributes.l(index).Equals("type");
                        if (match) {
                          match = typeName.IndexOf(':') > 0;
                          if (match) {
                            element.J = element.des = typeName.Substring(typeName.IndexOf(':') + 1);
                            element.G = typeName.Substring(0, typeName.IndexOf(':'));
                            element.t = typeName.Substring(0, typeName.IndexOf(':'));
                          }
                          break;
                        }
                      }
                      element.c = this.NamespaceForPrefix(element.G);
                      // An element whose name equals its type's local name, such as name "Order"
                      // with type "tns:Order", is not stored by A, so it does not take the type's
                      // name.
                      match = element.F.Equals(element.des) == false;
                      if (match) {
                        A(element.F, element);
                      }
                      currentItem = element;
                    }
                  } else {
                    // Switching the section to 2 or 1 lets the anonymous type's children use the
                    // simple and complex type branches above. They match the "/element/..." forms
                    // of those paths.
                    match = path.ToString().Equals(schemaPath + "/element/simpleType");
                    if (match) {
                      this.BeginSimpleType(currentTypeName);
                      section = 2;
                    } else {
                      match = path.ToString().Equals(schemaPath + "/element/complexType");
                      if (match) {
                        BeginComplexType(currentTypeName);
                        section = 1;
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
    /// Inside a wsdl element but outside its schema, bindings come from wsdlNamespaces; everywhere
    /// else, including standalone schemas, from schemaNamespaces.
    /// </summary>
    private dna<String, String> CurrentNamespaces() {
      dna<String, String> namespaces;
      bool check = inWsdl == false || inSchema == true;
      if (check) {
        namespaces = schemaNamespaces;
      } else {
        namespaces = wsdlNamespaces;
      }
      return namespaces;
    }

    /// <summary>
    /// Stores a new empty simple type under the current target namespace and makes it the type that
    /// later child tags update through currentTypeName.
    /// </summary>
    private void BeginSimpleType(String name) {
      String prefix = this.PrefixForNamespace(targetNamespace);
      String ns = this.NamespaceForPrefix(prefix);
      currentTypeName = name;
      BnU simpleType = new BnU();
      simpleType.F = currentTypeName;
      simpleType.R = prefix;
      simpleType.L = ns;
      simpleType.P = SchemaFileName(targetNamespace);
      A(currentTypeName, simpleType);
      currentItem = simpleType;
    }

    private void BeginComplexType(String name) {
      String prefix = this.PrefixForNamespace(targetNamespace);
      String ns = this.NamespaceForPrefix(prefix);
      currentTypeName = name;
      Bnd complexType = new Bnd();
      complexType.F = currentTypeName;
      complexType.R = prefix;
      complexType.L = ns;
      complexType.P = SchemaFileName(targetNamespace);
      A(currentTypeName, complexType);
      currentItem = complexType;
    }

    /// <summary>
    /// Takes the lock on the registry object from schemaCache.R(), the same object AddMember locks.
    /// A value already present is not added again.
    /// </summary>
    private void AddEnumerationValue(BnU simpleType, String value) {
      dna<String, BnG> registry = dew_R();
      dna<String, BnG> lockTarget;
      lock (lockTarget = registry) {
        bool check = simpleType.b.Contains(value) == false;
        if (check) {
          simpleType.b.Add(value);
        }
      }
    }

    private dna<String, BnG> dew_R() {
      return schemaCache.R();
    }

    /// <summary>
    /// Element declarations go into G and attribute declarations into N; any other tag name adds
    /// nothing. A member whose F equals an existing member's F is ignored, so re-reading a type
    /// does not duplicate members.
    /// </summary>
    private void AddMember(Bnd complexType, String qName, BnG member) {
      qName = LocalName(qName);
      BdY<BnG> members = null;
      bool isNew;
      bool check = qName.Equals("element");
      if (check) {
        members = complexType.G;
      } else {
        check = qName.Equals("attribute");
        if (check) {
          members = complexType.N;
        }
      }
      check = members != null;
      if (check) {
        isNew = true;
        dna<String, BnG> registry = schemaCache.R();
        dna<String, BnG> lockTarget;
        lock (lockTarget = registry) {
          int index = 0;
          for (; index < members.V(); index++) {
            BnG existing = members.c(index);
            check = existing.F.Equals(member.F);
            if (check) {
              isNew = false;
              break;
            }
          }
          check = isNew == true;
          if (check) {
            members.Add(member);
          }
        }
      }
    }

    public void u(String uri, String localName, String qName) {
      u(uri, localName, qName, false);
    }

    /// <summary>
    /// Pops the last path segment, for example "/schema/complexType" becomes "/schema". Reaching
    /// schemaPath or the root ends the section and clears currentTypeName, so the next top-level
    /// child chooses its section again.
    /// </summary>
    public void u(String uri, String localName, String qName, bool empty) {
      bool check = f == null;
      if (check) {
        path.c(path.ToString().LastIndexOf('/'));
        check = section >= 0 && (path.J() == 0 || path.ToString().Equals(schemaPath ?? ""));
        if (check) {
          section = -1;
          currentTypeName = "";
        }
        ReleaseScopePrefixes();
      }
      // Leaving wsdl or schema clears that level's bindings. It also clears the single-entry cache
      // in PrefixForNamespace, whose prefix was resolved against the cleared map.
      String tag = LocalName(qName);
      check = tag.Equals("wsdl");
      if (check) {
        inWsdl = false;
        wsdlNamespaces.Clear();
        cachedPrefix = "";
        cachedNamespace = "";
      } else {
        check = tag.Equals("schema");
        if (check) {
          inSchema = false;
          schemaNamespaces.Clear();
          cachedPrefix = "";
          cachedNamespace = "";
        }
      }
    }

    /// <summary>
    /// Leading line breaks are stripped, CRLF pairs first and then LF. For example "\r\n\nText"
    /// becomes "Text". Each call replaces the item's u rather than appending to it.
    /// </summary>
    public void Qb(String text) {
      bool check = currentItem != null && path.ToString().EndsWith("/annotation/documentation");
      if (check) {
        while (text.StartsWith("\r\n") == true) {
          text = text.Substring(2);
        }
        while (text.StartsWith("\n") == true) {
          text = text.Substring(1);
        }
        currentItem.u = text;
      }
    }

    /// <summary>
    /// Returns the text after the first colon, for example "xs:element" gives "element"; a name
    /// without a colon is returned unchanged.
    /// </summary>
    private String LocalName(String qName) {
      String name;
      bool check = qName.IndexOf(':') == -1;
      if (check) {
        name = qName;
      } else {
        name = qName.Substring(qName.IndexOf(':') + 1);
      }
      return name;
    }

    /// <summary>
    /// Maps the schema's targetNamespace to dez.Sy of it in schemaCache; PrefixForNamespace later
    /// asks schemaCache.So for a mapped value by schema file name.
    /// </summary>
    private void RegisterTargetNamespace() {
      schemaCache.J(Attribute("targetNamespace"), dez.Sy(targetNamespace));
    }

    /// <summary>
    /// Attributes whose J(index) part is "xmlns" are namespace declarations; their local name
    /// l(index) is used as the prefix and their value as the namespace.
    /// </summary>
    private void RegisterNamespaceDeclarations() {
      int index = 0;
      for (; index < dey.J(); index++) {
        bool check = dey.J(index).Equals("xmlns");
        if (check) {
          String prefix = dey.l(index);
          AddPrefix(prefix, dey.d(index));
        }
      }
    }

    private void ReleaseScopePrefixes() {
      bool check = scopePrefixes.ContainsKey(path.ToString()) == true;
      if (check) {
        BdY<String> prefixes = scopePrefixes.l(path.ToString());
        foreach (String prefix in prefixes) {
          RemovePrefix(prefix);
        }
        scopePrefixes.d(path.ToString());
      }
    }

    /// <summary>
    /// The first binding of a prefix is kept; a later declaration of the same prefix does not
    /// replace it. The prefix is still recorded under the current path in scopePrefixes.
    /// </summary>
    private void AddPrefix(String prefix, String ns) {
      bool check = CurrentNamespaces().ContainsKey(prefix) == false;
      if (check) {
        CurrentNamespaces().H(prefix, ns);
      }
      BdY<String> prefixes = null;
      check = scopePrefixes.Contains(path.ToString()) == true;
      if (check) {
        prefixes = scopePrefixes.l(path.ToString());
        prefixes.Add(prefix);
      } else {
        prefixes = new BdY<String>();
        prefixes.Add(prefix);
        scopePrefixes.H(path.ToString(), prefixes);
      }
    }

    private void RemovePrefix(String prefix) {
      bool check = CurrentNamespaces().ContainsKey(prefix) == false;
      if (check) {
        CurrentNamespaces().d(prefix);
      }
    }

    /// <summary>
    /// Both schemaLocation and namespace must be non-empty, otherwise the import is ignored.
    /// </summary>
    private void ImportSchema() {
      String location = Attribute("schemaLocation");
      String ns = Attribute("namespace");
      bool check = YW.AW(location) == true || YW.AW(ns) == true;
      if (check) return;
      // A relative location is resolved against the directory of baseLocation. For example, base
      // "x/a/b/main.xsd" and location "../c/t.xsd" give "x/a/b", then "x/a", then "x/a/c", then
      // "x/a/c/t.xsd".
      check = (location.StartsWith("../") == true || location.StartsWith("./") || (location.IndexOf('/') < 0 && location.IndexOf('\\') < 0 && location.IndexOf(':') < 0)) && YW.AW(baseLocation) == false;
      if (check) {
        String resolved = baseLocation;
        resolved = resolved.Substring(0, resolved.LastIndexOf('/'));
        String[] parts = location.Split('/');
        int index = 0;
        for (; index < parts.Length; index++) {
          bool parent = parts[index].Equals("..");
          if (parent) {
            resolved = resolved.Substring(0, resolved.LastIndexOf('/'));
          } else if (!parts[index].Equals(".")) {
            resolved = resolved + "/" + parts[index];
          }
        }
        location = resolved;
      }
      try {
        // Checks without registering; the nested parser's B registers the location before it
        // parses.
        bool known = this.IsKnown(location);
        check = known == false;
        if (check) {
          String content = "";
          String fileName = SchemaFileName(location);
          String[] cachedFiles = new String[0];
          String cacheFolder = "";
          // When dez.Ie() is true and dez.If() names a folder, the file is first looked up there
          // by its schema file name, and a downloaded file is written back there.
          check = dez.Ie() == true && YW.AW(dez.If()) == false;
          if (check) {
            cacheFolder = dez.If();
            check = cacheFolder.EndsWith(Bdr.V()) == false;
            if (check) {
              cacheFolder += Bdr.V();
            }
            BnI.E(context, dez.Ie(), cacheFolder);
            cachedFiles = BnI.d(context, cacheFolder, fileName);
          }
          check = cachedFiles.Length == 0;
          if (check) {
            BO request = dez.IK();
            request.JE(location);
            BV response = new BV(request);
            // The response's q is called in finally, so it runs even when reading the content
            // throws.
            try {
              content = new BI().s(response);
            } finally {
              check = response != null;
              if (check) {
                response.q();
              }
            }
            check = dez.Ie() == true;
            if (check) {
              BnI.W(context, content, cacheFolder + Bdr.V() + fileName);
            }
          } else {
            // A file read from the cache folder also has its namespace mapped to the file name in
            // schemaCache.
            content = BnI.T(context, cachedFiles[0]);
            schemaCache.J(ns, fileName);
          }
          check = YW.AW(content) == false;
          if (check) {
            // The nested parser shares context, settings and cache provider, so the imported types
            // go into the same schemaCache. Its exceptions arrive in the catch below and become
            // this parser's f.
            Bnp parser = new Bnp(context, dez, cacheProvider);
            parser.B(content, location);
          }
        }
      } catch (System.Exception ex) {
        f = ex;
      }
    }

    /// <summary>
    /// Finds the prefix bound to a namespace. If schemaCache.So maps the namespace's file name, it
    /// searches for that mapped value instead. Otherwise it reuses the last successful lookup or
    /// scans the current bindings. It returns an empty string when nothing matches.
    /// </summary>
    private String PrefixForNamespace(String ns) {
      String prefix = "";
      String fileName = SchemaFileName(ns);
      String mapped = schemaCache.So(fileName);
      bool check = mapped != null;
      if (check) {
        BdI keys = CurrentNamespaces().F();
        while (keys.aK()) {
          String key = (String)keys.aQ();
          String value = CurrentNamespaces().l(key);
          check = mapped.Equals(value) == true;
          if (check) {
            prefix = key;
            break;
          }
        }
      } else {
        check = YW.AW(cachedPrefix) == false && cachedNamespace.Equals(ns) == true;
        if (check) {
          return cachedPrefix;
        }
        check = CurrentNamespaces().ContainsValue(ns) == true;
        if (check) {
          BdI keys = CurrentNamespaces().F();
          while (keys.aK()) {
            String key = (String)keys.aQ();
            String value = CurrentNamespaces().l(key);
            check = ns.Equals(value) == true;
            if (check) {
              prefix = key;
              break;
            }
          }
          check = YW.AW(prefix) == false;
          if (check) {
            cachedPrefix = prefix;
            cachedNamespace = ns;
          }
        }
      }
      String result = prefix;
      return result;
    }

    /// <summary>
    /// An empty prefix stands for the schema's own target namespace.
    /// </summary>
    private String NamespaceForPrefix(String prefix) {
      String ns;
      bool check = YW.AW(prefix) == false;
      if (check) {
        ns = CurrentNamespaces().l(prefix);
      } else {
        ns = targetNamespace;
      }
      return ns;
    }

    /// <summary>
    /// An http or "../" location ending in ".xsd" is converted by dez.Sy. Any other non-http
    /// location keeps only the text after its last Bdr.V(); anything else is returned unchanged.
    /// </summary>
    private String SchemaFileName(String location) {
      String name = location;
      bool check = (name.IndexOf("http") == 0 || name.IndexOf("../") == 0) && name.LastIndexOf(".xsd") == name.Length - 4;
      if (check) {
        name = dez.Sy(name);
      } else {
        check = name.StartsWith("http") == false && name.LastIndexOf(Bdr.V()) > 0;
        if (check) {
          name = name.Substring(name.LastIndexOf(Bdr.V()) + 1);
        }
      }
      String result = name;
      return result;
    }

    /// <summary>
    /// Returns the value of the first attribute of the current tag with this name, or an empty
    /// string when it has none.
    /// </summary>
    private String Attribute(String name) {
      String value = "";
      pWp attributes = dey;
      int index = 0;
      for (; index < attributes.J(); index++) {
        bool check = attributes.l(index).Equals(name) == true;
        if (check) {
          value = attributes.d(index);
          break;
        }
      }
      String result = value;
      return result;
    }

    /// <summary>
    /// Stores the item in schemaCache under its namespace L and the given name; the Begin methods
    /// and top-level typed elements are stored this way.
    /// </summary>
    public void A(String name, BnG item) {
      schemaCache.c(item.L, name, item);
    }
  }
}
