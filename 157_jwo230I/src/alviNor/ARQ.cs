/*
 * Parses a service description document into lists of messages, port types, interfaces, bindings
 * and services, then parses the XML schemas it uses into a per-name cache and links each type
 * reference to its type. ARQ keeps a path of the current element from its start and end element
 * handlers and records ARC items for known WSDL 1.1 (definitions) and WSDL 2.0 (description)
 * paths. ARO.m runs the load under one static lock. It reads *.xsd files from a folder when their
 * count fits; otherwise it downloads the http and https import locations from the description and
 * may save them to that folder. ARP hands out one ARv per name, and ARv holds that cache's loaded
 * flag, types, names and processed set. ARD wraps file access with logging, ARB sends an HTTP
 * request and decodes its body, and ARu, ARj and ARk supply message text and value parsing.
 */
using System.Collections.Generic;



using global::System;

namespace alviNor {
  /// <summary>
  /// Builds its results while base.g parses: p extends xpath and records items, U shortens xpath
  /// again, so p and U calls must pair up for the path tests to match.
  /// </summary>
  internal class ARQ : ARs, tY {
    /// <summary>
    /// Holds "/" plus the local name of each open element, e.g. "/definitions/message/part" inside
    /// a part element.
    /// </summary>
    private Wee xpath = null; //XPath of the current element
    private xjF<string, string> namespaces = null; //Namespaces
    /// <summary>
    /// Each key maps to a list, so repeated declarations for the same key all stay.
    /// </summary>
    private xjF<string, WMv<string>> prefixes = null; //Prefixes

    /// <summary>
    /// Filled only from import elements under types/schema, and read by ARO.m to find schema
    /// locations to download.
    /// </summary>
    private xjF<string, string> schemaImports = null; //Schema imports

    private WMv<ARC> messages = null;
    private WMv<ARC> portTypes = null;

    private WMv<ARC> interfaces = null;
    private WMv<ARC> bindings = null;
    private WMv<ARC> services = null;

    /// <summary>
    /// Set from a targetNamespace attribute on the root definitions or description element only.
    /// </summary>
    private string targetNamespace = null;

    /// <summary>
    /// base.g is replaced by a tBv bound to this instance before the collections are built, then
    /// given this instance again and two false settings; all parsing goes through it.
    /// </summary>
    public ARQ(MC connection, WkR conn, ARP schemaCache) : base(connection, conn, schemaCache) {
      base.g = new tBv((tY) this);
      this.xpath = new Wee();
      this.namespaces = new xjF<string, string>();
      this.prefixes = new xjF<string, WMv<string>>();
      this.schemaImports = new xjF<string, string>();
      this.messages = new WMv<ARC>();
      this.portTypes = new WMv<ARC>();
      this.interfaces = new WMv<ARC>();
      this.bindings = new WMv<ARC>();
      this.services = new WMv<ARC>();

      base.g.I((tY) this);
      base.g.B(false);
      base.g.e(false);
    }

    public void e(string text) {
      this.B(text.ToCharArray(), 0, text.Length);
    }

    /// <summary>
    /// After base.g.T returns, dve is checked, so an error stored while parsing is passed to v.MX
    /// and then thrown: unchanged when it is already an Mu, otherwise wrapped in an Mu with code
    /// "500" and the sR.lY message.
    /// </summary>
    public void B(char[] buffer, int offset, int length) {
      base.g.T(buffer, offset, length);
      if (this.dve != null) {
        v.MX(this.dve);
        if (this.dve is Mu)
          throw (Mu) this.dve;
        else
          throw new Mu("500", sR.lY(this.dve), this.dve);
      }
    }

    /// <summary>
    /// Returns the list itself; ARO.LoadDescription hands j and f to ARv.P.
    /// </summary>
    public WMv<ARC> j() {
      return this.messages;
    }

    public WMv<ARC> f() {
      return this.portTypes;
    }

    public xjF<string, string> s() {
      return this.schemaImports;
    }

    /// <summary>
    /// This and the handlers down to vq have empty bodies, so those calls do nothing in this class.
    /// </summary>
    public void gg(string text) {
    }

    public void gA(string text) {
    }

    public void vW(int code, string text) {
    }

    public void vX(string name, string[] values) {
    }

    public void gy(string text) {
    }

    public void gJ(string text) {
    }

    public void gb(string text) {
    }

    public void vM(string name, string value) {
    }

    public void vq(string name, string value) {
    }

    public void p(string uri, string name, string qname, bool empty) {
      // Path tests use the local name, so "wsdl:definitions" and "definitions" both give
      // "/definitions".
      string element = this.LocalName(qname);

      this.xpath.WF("/" + element);

      for (int i = 0; i < base.g.a(); i++) {
        string attributePrefix = base.g.o(i);

        // An attribute whose o value is "xmlns" is kept in namespaces, and its V value is added to
        // the prefixes list for its G value, which is created the first time that G value is seen.
        if ("xmlns".Equals(attributePrefix)) {
          this.namespaces.j(base.g.G(i), base.g.V(i));

          if (!this.prefixes.ContainsKey(base.g.G(i)))
            this.prefixes.j(base.g.G(i), new WMv<string>());

          this.prefixes.Y(base.g.G(i)).Add(base.g.V(i));
        }

        // Each path test compares xpath with a literal and with that literal's length. These tests
        // sit inside the attribute loop, so they run once per attribute, and an element with no
        // attributes sets neither targetNamespace nor an import.
        if (this.xpath.s("/definitions") == 0 &&
            this.xpath.Y() == "/definitions".Length) {
          if ("targetNamespace".Equals(base.g.V(i)))
            this.targetNamespace = base.g.G(i);
        }
        else if (this.xpath.s("/definitions/types/schema/import") == 0 &&
                 this.xpath.Y() == "/definitions/types/schema/import".Length) {
          // WSDL 1.1 imports give their location in schemaLocation and WSDL 2.0 imports in
          // location; an import is stored only when sR.TV rejects neither value.
          string importNamespace = GetAttribute(base.g, "namespace");
          string importLocation = GetAttribute(base.g, "schemaLocation");

          if (!sR.TV(importNamespace) && !sR.TV(importLocation)) {
            this.schemaImports.j(importNamespace, importLocation);
          }
        }
        else if (this.xpath.s("/description") == 0 &&
                 this.xpath.Y() == "/description".Length) {
          if ("targetNamespace".Equals(base.g.V(i)))
            this.targetNamespace = base.g.G(i);
        }
        else if (this.xpath.s("/description/types/schema/import") == 0 &&
                 this.xpath.Y() == "/description/types/schema/import".Length) {
          string importNamespace = GetAttribute(base.g, "namespace");
          string importLocation = GetAttribute(base.g, "location");

          if (!sR.TV(importNamespace) && !sR.TV(importLocation)) {
            this.schemaImports.j(importNamespace, importLocation);
          }
        }
      }
      // Element branches run once per element after the attribute loop, and the else-if chain
      // stops at the first match. Child elements attach to what o() yields from the parent list,
      // so a part, operation, port or endpoint needs its parent element recorded first.
      if (this.xpath.s("/definitions/message") == 0 &&
          this.xpath.Y() == "/definitions/message".Length) {
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        this.messages.Add(item);
      }
      else if (this.xpath.s("/definitions/message/part") == 0 &&
              this.xpath.Y() == "/definitions/message/part".Length) {
        ARC message = this.messages.o();
        ARC part = new ARC();
        // Parts get the fixed name "part"; all their attributes go into duz, with V as key and G
        // as value.
        part.dvb = "part";
        int count = base.g.a();
        for (int k = 0; k < count; k++) {
          part.duz.j(base.g.V(k), base.g.G(k));
        }
        message.M.Add(part);
      }
      else if (this.xpath.s("/definitions/portType") == 0 &&
                  this.xpath.Y() == "/definitions/portType".Length) {
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        this.portTypes.Add(item);
      }
      else if (this.xpath.s("/definitions/portType/operation") == 0) {
        ARC portType = this.portTypes.o();
        if (this.xpath.Y() == "/definitions/portType/operation".Length) {
          ARC item = new ARC();
          item.dvb = GetAttribute(base.g, "name");
          portType.M.Add(item);
        }
        else if (this.xpath.Y() > "/definitions/portType/operation".Length) {
          ARC operation = portType.M.o();
          ARC item = new ARC();
          item.dvb = element;
          int count = base.g.a();
          for (int k = 0; k < count; k++) {
            item.duz.j(base.g.V(k), base.g.G(k));
          }
          operation.M.Add(item);
        }
      }
      else if (this.xpath.s("/description/interface") == 0 &&
                  this.xpath.Y() == "/description/interface".Length) {
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        this.interfaces.Add(item);
      }
      else if (this.xpath.s("/description/interface/operation") == 0) {
        ARC contract = this.interfaces.o();
        if (this.xpath.Y() == "/description/interface/operation".Length) {
          ARC item = new ARC();
          item.dvb = GetAttribute(base.g, "name");
          contract.M.Add(item);
        }
        else if (this.xpath.Y() > "/description/interface/operation".Length) {
          ARC operation = contract.M.o();
          ARC item = new ARC();
          item.dvb = element;
          int count = base.g.a();
          for (int k = 0; k < count; k++) {
            item.duz.j(base.g.V(k), base.g.G(k));
          }
          operation.M.Add(item);
        }
      }
      else if (this.xpath.s("/definitions/binding") == 0 &&
                  this.xpath.Y() == "/definitions/binding".Length) {
        // Bindings keep every attribute in duz besides the name in dvb.
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        int count = base.g.a();
        for (int k = 0; k < count; k++) {
          item.duz.j(base.g.V(k), base.g.G(k));
        }
        this.bindings.Add(item);
      }
      else if (this.xpath.s("/description/binding") == 0 &&
                  this.xpath.Y() == "/description/binding".Length) {
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        int count = base.g.a();
        for (int k = 0; k < count; k++) {
          item.duz.j(base.g.V(k), base.g.G(k));
        }
        this.bindings.Add(item);
      }
      else if (this.xpath.s("/definitions/binding/operation") == 0 &&
                  this.xpath.Y() == "/definitions/binding/operation".Length) {
        ARC binding = this.bindings.o();
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        binding.M.Add(item);
      }
      else if (this.xpath.s("/description/binding/operation") == 0 &&
                  this.xpath.Y() == "/description/binding/operation".Length) {
        ARC binding = this.bindings.o();
        ARC item = new ARC();
        // WSDL 2.0 binding operations are named by their ref attribute split at the first colon;
        // with no colon LocalName and Prefix both return the whole value, so dvb and e are equal.
        item.dvb = this.LocalName(GetAttribute(base.g, "ref"));
        item.e = this.Prefix(GetAttribute(base.g, "ref"));
        binding.M.Add(item);
      }
      else if (this.xpath.s("/definitions/service") == 0 &&
                  this.xpath.Y() == "/definitions/service".Length) {
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        this.services.Add(item);
      }
      else if (this.xpath.s("/description/service") == 0 &&
                  this.xpath.Y() == "/description/service".Length) {
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        int count = base.g.a();
        for (int k = 0; k < count; k++) {
          item.duz.j(base.g.V(k), base.g.G(k));
        }
        this.services.Add(item);
      }
      else if (this.xpath.s("/definitions/service/port") == 0 &&
                  this.xpath.Y() == "/definitions/service/port".Length) {
        ARC service = this.services.o();
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        int count = base.g.a();
        for (int k = 0; k < count; k++) {
          item.duz.j(base.g.V(k), base.g.G(k));
        }
        service.M.Add(item);
      }
      else if (this.xpath.s("/definitions/service/port/address") == 0 &&
                  this.xpath.Y() == "/definitions/service/port/address".Length) {
        ARC port = this.services.o().M.o();
        if (!sR.TV(GetAttribute(base.g, "location")))
          port.duz.j("location", GetAttribute(base.g, "location"));
      }
      else if (this.xpath.s("/description/service/endpoint") == 0 &&
                  this.xpath.Y() == "/description/service/endpoint".Length) {
        ARC service = this.services.o();
        ARC item = new ARC();
        item.dvb = GetAttribute(base.g, "name");
        int count = base.g.a();
        for (int k = 0; k < count; k++) {
          item.duz.j(base.g.V(k), base.g.G(k));
        }
        service.M.Add(item);
      }

      // base.p runs after this element's items are recorded and xpath already includes the
      // element.
      base.p(uri, name, qname, empty);
    }

    public void U(string uri, string name, string qname, bool empty) {
      string element = this.LocalName(qname);

      // Removes "/" plus the local name. With xpath "/definitions/message" (20 characters) and
      // element "message" (7), 20 - 8 = 12 is passed, the length of "/definitions".
      this.xpath.L(this.xpath.Y() - (element.Length + 1));

      base.U(uri, name, qname, empty);
    }

    public void gv(string text) {
      base.gv(text);
    }

    /// <summary>
    /// With no colon the value is returned as is; otherwise WeA.k gets the position after the first
    /// colon, 5 for "wsdl:message".
    /// </summary>
    private string LocalName(string value) {
      if (value.IndexOf(':') >= 0) {
        return WeA.k(value, value.IndexOf(':') + 1);
      }
      else
        return value;
    }

    /// <summary>
    /// With no colon this returns the whole value, not an empty prefix.
    /// </summary>
    private string Prefix(string value) {
      if (value.IndexOf(':') >= 0) {
        return WeA.Y(value, 0, value.IndexOf(':'));
      }
      else
        return value;
    }

    /// <summary>
    /// Returns the G value of the first attribute whose V equals attributeName, or "" when none
    /// does; callers test the result with sR.TV.
    /// </summary>
    private static string GetAttribute(tBv parser, string attributeName) {
      string result = "";

      for (int i = 0; i < parser.a(); i++) {
        if (parser.V(i).Equals(attributeName)) {
          result = parser.G(i);
          break;
        }
      }

      return result;
    }
  }
}



namespace alviNor {





  /// <summary>
  /// Supplies message text for errors raised by the schema loading code in ARO.
  /// </summary>
  internal class ARu : R {
    /// <summary>
    /// One shared instance, passed to CW.E by Q.
    /// </summary>
    public static ARu d = new ARu();

    private xjF<string, string> messages = null;

    protected internal ARu() {
      this.messages = new xjF<string, string>();
      // Only the first entry maps to different text; the others map to themselves.
      this.messages.j("A metadata folder must be specified.", "Metadata folder must be specified.");
      this.messages.j("The URL {0} could not be parsed. The URL must end with .xsd.", "The URL {0} could not be parsed. The URL must end with .xsd.");
      this.messages.j("The type {0} for element {1} was not recognized.", "The type {0} for element {1} was not recognized.");
    }

    /// <summary>
    /// Only category CW.L is looked up; any other category, or a lookup that sR.TV rejects, returns
    /// the message unchanged.
    /// </summary>
    public string N(string category, string message) {
      string result = message;

      if (category.Equals(CW.L)) {
        string translated = this.messages.Y(message);
        if (!sR.TV(translated)) {
          result = translated;
        }
      }

      return result;
    }

    /// <summary>
    /// Builds the error with ARu.d and returns it; callers throw it themselves.
    /// </summary>
    public static Mu Q(string category, string message, params object[] args) {
      Mu error = CW.E(ARu.d, category, message, args);
      return error;
    }
  }
}



namespace alviNor {








  /// <summary>
  /// Loads one connection's schemas into its ARv, at most once while that ARv stays unloaded.
  /// </summary>
  internal class ARO {
    /// <summary>
    /// Static, so loads for every connection and every ARO instance run one at a time.
    /// </summary>
    private static object syncRoot = new object();

    public void m(MC connection, WkR conn, ARP schemaCache, bool loadDescription) {
      // The cache is taken before the lock, but its loaded flag is read and set inside the lock,
      // so a caller waiting on the lock sees a finished load and skips it.
      ARv cache = schemaCache.k(conn.FN());
      lock (syncRoot) {
        // ARD.k logs instead of throwing, so a folder that cannot be created does not stop the
        // load.
        ARD.k(connection, conn.Fy(), conn.Fv());

        //schema files that have been downloaded
        string[] files = ARD.m(connection, conn.Fv(), "*.xsd");

        if (!cache.k()) {
          // Local files are used when there is at least one and conn.qz() is 0 or equals their
          // count; e.g. with qz() of 3 and two files found, the schemas are downloaded instead.
          if (files.Length > 0 && (conn.qz() == 0 || files.Length == conn.qz())) {
            if (loadDescription) {
              this.LoadDescription(connection, conn, schemaCache);
            }
            for (int i = 0; i < files.Length; i++) {
              string content = ARD.s(connection, files[i]);
              ARs parser = new ARs(connection, conn, schemaCache);
              parser.e(content, files[i]);
            }
          }
          else {
            // The description is always loaded on this path, since its imports decide what to
            // download.
            ARQ description = this.LoadDescription(connection, conn, schemaCache);

            WMv<string> urls = new WMv<string>();
            xjF<string, string> imports = description.s();
            WMj keys = imports.T();
            while (keys.Mv()) {
              string importNamespace = (string) keys.MN();
              string location = imports.Y(importNamespace);

              // Only http and https locations are downloaded; other imports are skipped here.
              if (location.StartsWith("http://") || location.StartsWith("https://"))
                urls.Add(location);
            }

            for (int i = 0; i < urls.Q(); i++) {
              WL request = conn.FA();
              WF client = null;
              try {
                string url = urls.o(i);
                // This throw is inside the try, so the catch below logs it through conn.MX and
                // rethrows it as a CF with the same message.
                if (!url.EndsWith(".xsd")) {
                  throw ARu.Q("Core", "The URL {0} could not be parsed. The URL must end with .xsd.", url);
                }
                request.yO(url);
                client = new WF(request);
                string content = new WB().a(client);

                // Saving needs conn.Fy() true and a folder; an existing file with the name from
                // conn.MW is kept and the new content is not written.
                if (conn.Fy() && !sR.TV(conn.Fv())) {
                  string fileName = conn.MW(url);
                  string folder = sR.Ve(conn.Fv());
                  if (!folder.EndsWith(WMu.I()))
                    folder = folder + WMu.I();

                  string[] existing = ARD.m(connection, folder, fileName);
                  if (existing.Length == 0) {
                    fileName = folder + fileName;
                    ARD.o(connection, content, fileName);
                  }
                }

                ARs parser = new ARs(connection, conn, schemaCache);
                parser.e(content, url);
              }
              catch (System.Exception ex) {
                conn.MX(ex);
                throw new CF(sR.lY(ex));
              }
              finally {
                // Runs after every download, including failed ones, once the WF has been created.
                if (client != null)
                  client.s();
              }
            }
          }

          // Set only after all schemas are parsed; an exception before this leaves the cache
          // unloaded, so the next call tries again.
          cache.e();
          xjF<string, ARt> types = cache.s();
          // ARv.s returns null when no types were stored, which skips the resolving loop.
          WMj typeKeys = types == null ? null : types.T();
          while (typeKeys != null && typeKeys.Mv()) {
            string key = (string) typeKeys.MN();
            n(types, types.Y(key));
          }
        }
      }
    }

    /// <summary>
    /// Reads the description from the metadata folder when a single matching file exists, otherwise
    /// downloads it from conn.Fg(); either way the content is parsed with ARQ and its messages and
    /// port types go into the cache.
    /// </summary>
    private ARQ LoadDescription(MC connection, WkR conn, ARP schemaCache) {
      string fileName = conn.Fg();
      string content = "";

      // The folder is searched only for the text after the last '/' of conn.Fg(), and only when a
      // '/' appears after the first character.
      if (!sR.TV(conn.Fv()) && fileName.IndexOf('/') > 0) {
        fileName = WeA.k(fileName, fileName.LastIndexOf('/') + 1);

        string[] files = ARD.m(connection, conn.Fv(), fileName);

        if (files != null && files.Length == 1) {
          content = sR.x(files[0]);
        }
      }

      string url = conn.Fg();

      if (sR.TV(content)) {
        WL request = conn.FA();
        WF client = null;

        try {
          request.yO(url);

          client = new WF(request);
          content = new WB().a(client);

          // A body starting with "<html>" or containing "Not Found" is refused; the catch below
          // wraps this CF in another CF carrying its message.
          if (content.Trim().StartsWith("<html>") || content.Contains("Not Found"))
            throw new CF(string.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", url));
        }
        catch (System.Exception ex) {
          conn.MX(ex);
          throw new CF(sR.lY(ex));
        }
        finally {
          if (client != null)
            client.s();
        }
      }

      ARQ description = new ARQ(connection, conn, schemaCache);
      description.T(url);
      description.e(content);

      // ARv.P keeps the two lists themselves.
      schemaCache.k(conn.FN()).P(description.j(), description.f());

      return description;
    }


    /// <summary>
    /// Links each element to its type by key e + ":" + duw, the same form ARv.Key builds, e.g. e
    /// "ns0" and duw "Record" give "ns0:Record". Elements with M already set or an empty duw are
    /// left alone, an unknown key throws, and ARM elements are walked into through their k
    /// children.
    /// </summary>
    protected internal void n(xjF<string, ARt> types, ARt element) {
      if (element.M == null && !element.duw.Equals("")) {
        if (types.ContainsKey(element.e + ":" + element.duw))
          element.M = types.Y(element.e + ":" + element.duw);
        else
          throw ARu.Q("DescribeNativeLists", "The type {0} for element {1} was not recognized.", element.duw, element.W);
      }

      if (element is ARM) {
        ARM complex = (ARM) element;
        for (int i = 0; i < complex.k.Q(); i++) {
          ARt child = complex.k.o(i);
          n(types, child);
        }
      }
    }
  }
}



namespace alviNor {

  /// <summary>
  /// Cache for one name: a loaded flag, the description's messages and port types, and three
  /// collections each locked on itself.
  /// </summary>
  internal class ARv {
    private bool loaded = false;
    private WMv<ARC> messages = null;
    private WMv<ARC> portTypes = null;

    public bool k() {
      return this.loaded;
    }

    public void e() {
      this.loaded = true;
    }

    /// <summary>
    /// Stores the lists as given; later changes to them show through L and I.
    /// </summary>
    public void P(WMv<ARC> messageList, WMv<ARC> portTypeList) {
      this.messages = messageList;
      this.portTypes = portTypeList;
    }

    /// <summary>
    /// The first value for a key is kept; later calls with the same key are ignored.
    /// </summary>
    public void I(string key, string value) {
      lock (this.names) {
        if (!this.names.ContainsKey(key))
          this.names.j(key, value);
      }
    }

    /// <summary>
    /// Reverse lookup: scans all entries and returns the first key whose value equals value, or
    /// null.
    /// </summary>
    public string k(string value) {
      lock (this.names) {
        WMj keys = sR.RB<string, string>(this.names);
        while (keys.Mv()) {
          string key = (string) keys.MN();
          if (this.names.Y(key).Equals(value))
            return key;
        }
      }
      return null;
    }

    private string Key(string space, string name) {
      string key = space + ":" + name;

      return key;
    }

    public bool R(string space, string name) {
      string key = Key(space, name);

      lock (this.types) {
        return this.types.ContainsKey(key);
      }
    }

    public ARt C(string space, string name) {
      string key = Key(space, name);

      lock (this.types) {
        if (!this.types.ContainsKey(key)) {
          return null;
        }

        return this.types.Y(key);
      }
    }

    /// <summary>
    /// Like I, the first type stored for a key wins and later ones are dropped.
    /// </summary>
    public void k(string space, string name, ARt type) {
      string key = Key(space, name);

      lock (this.types) {
        if (this.types.ContainsKey(key)) {
          return;
        }

        this.types.j(key, type);
      }
    }

    public bool e(string value) {
      lock (this.processed) {
        return this.processed.Contains(value);
      }
    }

    public void L(string value) {
      lock (this.processed) {
        this.processed.Add(value);
      }
    }

    public WMv<ARC> L() {
      return this.messages;
    }

    public WMv<ARC> I() {
      return this.portTypes;
    }

    /// <summary>
    /// Returns null instead of an empty map when types.V() is 0.
    /// </summary>
    public xjF<string, ARt> s() {
      if (this.types.V() == 0) {
        return null;
      }
      else
        return this.types;
    }

    /// <summary>
    /// Field initialisers run before construction finishes, so these collections exist for every
    /// method despite being declared last.
    /// </summary>
    private xjF<string, string> names = new xjF<string, string>();
    private xjF<string, ARt> types = new xjF<string, ARt>();
    private System.Collections.Generic.HashSet<string> processed = new System.Collections.Generic.HashSet<string>();
  }
}



namespace alviNor {



  /// <summary>
  /// Hands out one ARv per name, created the first time that name is asked for.
  /// </summary>
  internal class ARP {

    private readonly object syncRoot = new object();
    private xjF<string, ARv> caches = new xjF<string, ARv>();

    public ARv k(string name) {
      // Names rejected by sR.TV get null and nothing is stored.
      if (sR.TV(name)) {
        return null;
      }

      // Lookup and creation happen under one lock, so two callers with the same name get the same
      // ARv.
      lock (syncRoot) {
        ARv cache;
        if (!this.caches.ContainsKey(name)) {
          cache = new ARv();
          this.caches.j(name, cache);
        }

        return this.caches.Y(name);
      }
    }
  }


}



namespace alviNor {



  /// <summary>
  /// File helpers that log failures at level 2; only s rethrows.
  /// </summary>
  internal class ARD {
    /// <summary>
    /// Logging is skipped when there is no connection.
    /// </summary>
    protected internal static void o(MC connection, int level, string message, params object[] args) {
      if (connection == null) {
        return;
      }

      connection.i(level, eu.n, message, args);
    }

    /// <summary>
    /// A failed write is logged and not rethrown, so callers continue without the saved file.
    /// </summary>
    public static void o(MC connection, string content, string path) {
      try {
        sR.Y(content, path);
      }
      catch (System.Exception) {
        o(connection, 2, "Encountered an error when attempting to write to file {0}.", path);
      }
    }

    /// <summary>
    /// Returns an empty array, not null, for a folder rejected by sR.TV or on failure.
    /// </summary>
    public static string[] m(MC connection, string folder, string pattern) {
      string[] files = new string[0];

      try {
        if (!sR.TV(folder)) {
          files = sR.e(folder, pattern);
        }
      }
      catch (System.Exception) {
        o(connection, 2, "Encountered an error when attempting to list files in {0}.", pattern);
      }

      return files;
    }

    /// <summary>
    /// Nothing happens unless create is true, folder passes sR.TV and sR.Vi is false.
    /// </summary>
    public static void k(MC connection, bool create, string folder) {
      try {
        if (create && !sR.TV(folder) && !sR.Vi(folder))
          sR.w(sR.Ve(folder));
      }
      catch (System.Exception) {
        o(connection, 2, "Encountered an error when attempting to create a directory at {0}.", folder);
      }
    }

    /// <summary>
    /// Logs and then throws a CF with the message from sR.lY, so a read failure stops the caller.
    /// </summary>
    public static string s(MC connection, string path) {
      try {
        return sR.x(path);
      }
      catch (System.Exception ex) {
        o(connection, 2, "Encountered an error when attempting to read from file{0}.", path);
        throw new CF(sR.lY(ex));
      }
    }
  }


}



namespace alviNor {




  internal class ARj : R {
    public static ARj a = new ARj();

    private xjF<string, string> translations = null;
    /// <summary>
    /// The constructor adds no entries to translations.
    /// </summary>
    protected internal ARj() : base() {
      this.translations = new xjF<string, string>();
    }

    /// <summary>
    /// Same lookup as ARu.N: only category CW.L is looked up, and a result that sR.TV rejects
    /// leaves message as it is.
    /// </summary>
    public string N(string category, string message) {
      string result = message;

      if (category.Equals(CW.L)) {
        string translated = this.translations.Y(message);
        if (!sR.TV(translated)) {
          result = translated;
        }
      }

      return result;
    }
  }
}



namespace alviNor {







  /// <summary>
  /// Sends one request through a WF, keeps up to about maxCapture bytes of the raw body, and
  /// decodes the body through a CL whose characters go to handler K.
  /// </summary>
  internal class ARB : xH, xg, AQ {
    protected internal WF dvp = null;
    protected internal WL q = null;
    protected internal FA K = null;
    /// <summary>
    /// Holds the first error from capturing or decoding the body; L reports it after the send.
    /// </summary>
    protected internal System.Exception dvq = null;
    protected internal CY dvr = new CY();
    protected internal ARg f = null;
    /// <summary>
    /// Capture limit, checked before each body chunk is appended.
    /// </summary>
    private int maxCapture = 1024;

    private CL decoder = null;
    private string name = null;

    public ARB(WL request, FA handler) : this(request, handler, null) {
    }

    public ARB(WL request, FA handler, string name) {
      this.K = handler;
      this.q = request;
      this.dvp = new WF(request);
      this.dvp.k((xH) this);
      this.name = name;
      // The first decoder uses request.s() as its charset; vA may replace it once headers arrive.
      this.decoder = new CL(4096, request.s(), this.name, this);
    }

    public void R() {
      L("GET");
    }

    public void j() {
      L("POST");
    }

    public void B() {
      L("DELETE");
    }

    /// <summary>
    /// Any exception from sending is reported at once, and the connection is closed in every case.
    /// Otherwise a decode error stored during the body is reported. With a response handler set,
    /// errors go to the handler. Without one, the first error is thrown.
    /// </summary>
    public virtual void L(string method) {
      try {
        dvp.T(method);
      }
      catch (System.Exception ex) {
        Report(ex);
        return;
      }
      finally {
        this.dvp.s();
      }

      Report(this.dvq);
    }

    /// <summary>
    /// With a handler f, it is always called, with the captured bytes and the converted error or
    /// null. Without one, only a non-null error is thrown.
    /// </summary>
    private void Report(System.Exception error) {
      if (this.f != null) {
        this.f.q(this.dvp.u(), this.dvr.B(), error == null ? null : ToError(error));
      }
      else if (error != null)
        throw ToError(error);
    }

    /// <summary>
    /// CC is returned as is, Mj and RWv are thrown directly even when a handler is set, and other
    /// Mu errors are mapped by message. Any other exception becomes a CF with the sR.lY message, or
    /// the sR.lz text when that message is empty.
    /// </summary>
    private Mu ToError(System.Exception error) {
      if (error is CC)
        return (CC) error;
      else if (error is Mj)
        throw (Mj) error;
      else if (error is RWv)
        throw (RWv) error;
      else if (error is Mu) {
        string message = sR.lY(error);
        // Messages matching "Connection reset" become CC, and those matching "HTTP protocol error.
        // 401" become an Mj with code "401".
        if (sR.wp(message, "Connection reset", true))
          return new CC("", message);
        else if (sR.wp(message, "HTTP protocol error. 401", true))
          return new Mj("401", sR.lY(error));
        return (Mu) error;
      }

      return (new CF(!sR.TV(sR.lY(error)) ? sR.lY(error) : sR.lz(error)));
    }

    public byte[] o() {
      byte[] data = dvr.B();
      return data;
    }

    public WF Q() {
      WF client = this.dvp;
      return client;
    }

    public void B(string value) {
      this.dvp.w(value);
    }

    public void vN(int code, string text) {
    }

    public void E(string text, int code, string description) {
    }

    public void vv(int code, string text) {
    }

    public void S(int code) {
    }

    public void vg(int code, string text) {
    }

    /// <summary>
    /// Only Content-Type matters here: its value is handed to f and any charset in it picks a new
    /// decoder.
    /// </summary>
    public virtual void vA(string header, string value) {
      if (sR.Rj(header, "Content-Type")) {
        if (this.f != null)
          f.h(value);

        if (value.ToLower().Contains("charset")) {
          // Adding 8 skips the seven letters of "charset" and one more character. For "text/xml;
          // charset=utf-8" the result starts at "utf-8", and any text from a later ";" is cut off.
          string charset = WeA.k(value, value.ToLower().IndexOf("charset") + 8);
          if (charset.Contains(";"))
            charset = WeA.Y(charset, 0, charset.IndexOf(";"));
          // The name "windows-31j" is replaced with "shift_jis" before the decoder is built.
          if (sR.Rj(charset, "windows-31j"))
            charset = "shift_jis";

          try {
            // If CL rejects the charset, the exception is ignored and the previous decoder stays.
            this.decoder = new CL(4096, charset, name, this);
          }
          catch (System.Exception) { }
        }
      }
    }

    public void l(int code, string name, string value) {
    }

    public virtual void vy(string text, bool[] flags) {
    }

    public void g(string first, string second, string third, string fourth, string fifth, bool flag) {
    }

    public virtual void d(string text, int code, string description) {
    }

    /// <summary>
    /// Only kind 1 is handled; other kinds are ignored.
    /// </summary>
    public virtual void y(int kind, long position, int length, byte[] data) {
      if (kind == 1) {
        try {
          // The size test comes before the append, so a whole chunk is added while dvr.V() is
          // still under maxCapture and the capture can end up larger than the limit.
          if (this.dvr.V() < this.maxCapture)
            this.dvr.P(data);

          // Once an error is stored, later chunks are still captured but no longer decoded.
          if (this.dvq == null)
            this.decoder.T(data, 0, data.Length);
        }
        catch (System.Exception ex) {
          this.dvq = ex;
        }
      }
    }

    public void vN(int code) {
    }

    public void z(string text) {
    }

    public void y(byte[] data, string first, string second, string third, bool[] flags) {
    }

    /// <summary>
    /// Characters go to K only when a handler was given.
    /// </summary>
    public virtual void vN(char[] buffer, int offset, int length) {
      if (this.K != null) {
        this.K.vg(buffer, offset, length);
      }
    }
  }
}



namespace alviNor {

  internal class ARH {
    /// <summary>
    /// volatile, so a true set by f on one thread is seen by other threads.
    /// </summary>
    private volatile bool stopped = false;
    public void f() {
      this.stopped = true;
    }
  }


}



namespace alviNor {




  /// <summary>
  /// Parses setting strings, throwing Mu with code "rsb:StrFormat" on bad input.
  /// </summary>
  internal class ARk {
    /// <summary>
    /// null gives 0; other text is trimmed first, so " 42 " gives 42, while an empty or blank
    /// string fails to parse and throws.
    /// </summary>
    public static int I(string value) {
      if (value == null) {
        return 0;
      }
      try {
        return int.Parse(value.Trim());
      }
      catch (System.Exception) {
        throw new Mu("rsb:StrFormat", "Error parsing integer value [" + value + "]");
      }
    }

    /// <summary>
    /// null gives false. After trimming, "1", "yes" and "true" in any case give true, and "0", "no"
    /// and "false" give false; anything else, including "", throws.
    /// </summary>
    public static bool x(string value) {
      if (value == null) {
        return false;
      }
      value = value.Trim();
      if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
        return true;
      }
      if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
        return false;
      }
      throw new Mu("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
    }
  }




}
