/*
 * Parses WSDL text as the event handler of an XmlReaderWrapper. On top of the schema handling of
 * SchemaImporter, it builds Scope trees for messages, port types, interfaces, bindings and
 * services. OnStartElement passes '/' plus each element's local name to the path tracker and
 * compares the path with fixed WSDL paths under both the definitions and the description root,
 * then hands the event to the base class. Callers run ParseText and then read GetMessages,
 * GetPortTypes and GetSchemaImports, as WsdlDownloader does.
 */
using System;

namespace NetSuiteConnector {
  internal class WsdlParser : SchemaImporter, IWsdlHandler {
    private PathTracker path = null;
    private LookupTable<string, string> namespacePrefixes = null;
    private LookupTable<string, ItemList2<string>> namespacePrefixLists = null;
    private LookupTable<string, string> schemaImports = null;
    private ItemList2<Scope> messages = null;
    private ItemList2<Scope> portTypes = null;
    private ItemList2<Scope> interfaces = null;
    private ItemList2<Scope> bindings = null;
    private ItemList2<Scope> services = null;
    private string targetNamespace = null;
    public WsdlParser(ErrorLogger logger, IMetadataGenerator generator, ImportStateRegistry registry) : base(logger, generator, registry) {
      CurrentAttributes = new XmlReaderWrapper((IWsdlHandler)this);
      path = new PathTracker();
      namespacePrefixes = new LookupTable<string, string>();
      namespacePrefixLists = new LookupTable<string, ItemList2<string>>();
      schemaImports = new LookupTable<string, string>();
      this.messages = new ItemList2<Scope>();
      portTypes = new ItemList2<Scope>();
      this.interfaces = new ItemList2<Scope>();
      bindings = new ItemList2<Scope>();
      this.services = new ItemList2<Scope>();
      CurrentAttributes.y(this);
      CurrentAttributes.e(false);
      CurrentAttributes.C(false);
    }
    public void ParseText(string text) {
      ParseChars(text.ToCharArray(), 0, text.Length);
    }
    public void ParseChars(char[] chars, int start, int length) {
      CurrentAttributes.d(chars, start, length);
      // LoadError is checked only after the whole range has gone through d. An existing
      // ConnectorException2 is rethrown as is; anything else is wrapped with code 500.
      if (LoadError != null) {
        ResourceProvider.EF(LoadError);
        if (LoadError is ConnectorException2) {
          throw (ConnectorException2)LoadError;
        }
        throw new ConnectorException2("500", StringUtil.kl(LoadError), LoadError);
      }
    }
    public ItemList2<Scope> GetMessages() {
      return this.messages;
    }
    public ItemList2<Scope> GetPortTypes() {
      return portTypes;
    }
    public LookupTable<string, string> GetSchemaImports() {
      return schemaImports;
    }
    public void OnDocumentStart(string text){ }
    public void OnDocumentEnd(string text){ }
    public void OnAttributeAt(int index, string text){ }
    public void OnNotation(string name, string[] values){ }
    public void OnWhitespace(string text){ }
    public void OnCharacters(string text){ }
    public void OnEvdefenSection(string text){ }
    public void OnProcessingInstruction(string target, string data) { }
    public void OnDocType(string name, string data) { }
    public void OnStartElement(string namespaceUri, string name, string qualifiedName, bool emptyElement) {
      string localName = this.GetLocalName(qualifiedName);
      path.FX("/" + localName);
      // Runs once per attribute, so the path branches inside this loop fire once for each
      // attribute of a matching element.
      for (int i = 0; i < CurrentAttributes.p(); i++) {
        string prefix = CurrentAttributes.O(i);
        // Declarations with the xmlns prefix go into namespacePrefixes and are also appended to a
        // per-J-value list in namespacePrefixLists, which is created on first sight.
        if ("xmlns".Equals(prefix)) {
          namespacePrefixes.J(CurrentAttributes.J(i), CurrentAttributes.N(i));
          if (!namespacePrefixLists.ContainsKey(CurrentAttributes.J(i))) {
            namespacePrefixLists.J(CurrentAttributes.J(i), new ItemList2<string>());
          }
          namespacePrefixLists.w(CurrentAttributes.J(i)).Add(CurrentAttributes.N(i));
        }
        // At either root element, an attribute named targetNamespace sets targetNamespace.
        if (IsAtPath("/definitions")) {
          if ("targetNamespace".Equals(CurrentAttributes.N(i))) {
            targetNamespace = CurrentAttributes.J(i);
          }
        }
        else if (IsAtPath("/definitions/types/schema/import")) {
          // Import elements are matched at their own full path, beside the root check.
          AddSchemaImport("schemaLocation");
        }
        else if (IsAtPath("/description")) {
          if ("targetNamespace".Equals(CurrentAttributes.N(i))) {
            targetNamespace = CurrentAttributes.J(i);
          }
        }
        else if (IsAtPath("/description/types/schema/import")) {
          // Description imports read the location attribute, where definitions imports read
          // schemaLocation.
          AddSchemaImport("location");
        }
      }
      // Messages open top-level scopes named by their name attribute. Each part is added, with all
      // its attributes copied, under the message scope that K returns.
      if (IsAtPath("/definitions/message")) {
        this.messages.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
      }
      else if (IsAtPath("/definitions/message/part")) {
        Scope message = this.messages.K();
        message.ChildScopes.Add(CreateScope("part", true));
      }
      else if (IsAtPath("/definitions/portType")) {
        portTypes.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
      }
      else if (path.i("/definitions/portType/operation") == 0) {
        Scope portType = portTypes.K();
        if (path.f() == "/definitions/portType/operation".Length) {
          portType.ChildScopes.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
        }
        else if (path.f() > "/definitions/portType/operation".Length) {
          Scope operation = portType.ChildScopes.K();
          operation.ChildScopes.Add(CreateScope(localName, true));
        }
      }
      else if (IsAtPath("/description/interface")) {
        this.interfaces.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
      }
      else if (path.i("/description/interface/operation") == 0) {
        Scope serviceInterface = this.interfaces.K();
        if (path.f() == "/description/interface/operation".Length) {
          serviceInterface.ChildScopes.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
        }
        else if (path.f() > "/description/interface/operation".Length) {
          Scope operation = serviceInterface.ChildScopes.K();
          operation.ChildScopes.Add(CreateScope(localName, true));
        }
      }
      else if (IsAtPath("/definitions/binding")) {
        bindings.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), true));
      }
      else if (IsAtPath("/description/binding")) {
        bindings.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), true));
      }
      else if (IsAtPath("/definitions/binding/operation")) {
        Scope binding = bindings.K();
        binding.ChildScopes.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
      }
      else if (IsAtPath("/description/binding/operation")) {
        Scope binding = bindings.K();
        // A ref of the form prefix:local is split into ScopeAlias and Kind. Without a colon both
        // helpers return the whole ref, so ref "Get" gives both alias and Kind "Get".
        Scope operation = CreateScope(this.GetLocalName(GetAttribute(CurrentAttributes, "ref")), false);
        operation.Kind = GetPrefix(GetAttribute(CurrentAttributes, "ref"));
        binding.ChildScopes.Add(operation);
      }
      else if (IsAtPath("/definitions/service")) {
        // Definitions services keep only the name; description services copy all attributes.
        this.services.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), false));
      }
      else if (IsAtPath("/description/service")) {
        this.services.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), true));
      }
      else if (IsAtPath("/definitions/service/port")) {
        Scope service = this.services.K();
        service.ChildScopes.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), true));
      }
      else if (IsAtPath("/definitions/service/port/address")) {
        // The location is stored on the port reached through K on services and then on its
        // children, and only when it passes the Ot check.
        Scope port = this.services.K().ChildScopes.K();
        string location = GetAttribute(CurrentAttributes, "location");
        if (!StringUtil.Ot(location)) {
          port.Attributes.J("location", location);
        }
      }
      else if (IsAtPath("/description/service/endpoint")) {
        Scope service = this.services.K();
        service.ChildScopes.Add(CreateScope(GetAttribute(CurrentAttributes, "name"), true));
      }
      base.OnStartElement(namespaceUri, name, qualifiedName, emptyElement);
    }
    public void OnEndElement(string namespaceUri, string name, string qualifiedName, bool emptyElement) {
      string localName = this.GetLocalName(qualifiedName);
      // '/' plus the local name is one character longer than the name, so w receives f minus
      // exactly what OnStartElement passed to FX for this element. As on start, the path changes
      // before the base handler runs.
      path.w(path.f() - (localName.Length + 1));
      base.OnEndElement(namespaceUri, name, qualifiedName, emptyElement);
    }
    public void SetDocumentation(string text) {
      base.SetDocumentation(text);
    }
    private bool IsAtPath(string location) {
      // Adds the length condition to the bare i tests used for operations; that difference is how
      // OnStartElement tells an operation from its children.
      return path.i(location) == 0 && path.f() == location.Length;
    }
    private void AddSchemaImport(string locationAttribute) {
      string importNamespace = GetAttribute(CurrentAttributes, "namespace");
      string location = GetAttribute(CurrentAttributes, locationAttribute);
      // Both namespace and location must pass the Ot check, and GetAttribute gives an empty string
      // for a missing attribute.
      if (!StringUtil.Ot(importNamespace) && !StringUtil.Ot(location)) {
        schemaImports.J(importNamespace, location);
      }
    }
    private Scope CreateScope(string alias, bool copyAttributes) {
      Scope scope = new Scope();
      scope.ScopeAlias = alias;
      // When requested, every current attribute is copied into the scope's Attributes, keyed by
      // N(i) with value J(i).
      if (copyAttributes) {
        int count = CurrentAttributes.p();
        for (int i = 0; i < count; i++) {
          scope.Attributes.J(CurrentAttributes.N(i), CurrentAttributes.J(i));
        }
      }
      return scope;
    }
    private string GetLocalName(string name) {
      string result;
      // Example: "wsdl:message" is cut after its first colon. A name without a colon comes back
      // unchanged.
      if (name.IndexOf(':') != -1) {
        result = TextSlicer.cD(name, name.IndexOf(':') + 1);
      }
      else {
        result = name;
      }
      return result;
    }
    private string GetPrefix(string name) {
      string result;
      if (name.IndexOf(':') != -1) {
        // Without a colon the whole name comes back, not an empty prefix.
        result = TextSlicer.l(name, 0, name.IndexOf(':'));
      }
      else {
        result = name;
      }
      return result;
    }
    private static string GetAttribute(XmlReaderWrapper attributes, string name) {
      // Returns the J value of the first index whose N equals name, or an empty string when no
      // index matches.
      for (int i = 0; i < attributes.p(); i++) {
        if (attributes.N(i).Equals(name)) {
          return attributes.J(i);
        }
      }
      return "";
    }
  }
}
