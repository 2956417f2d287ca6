/*
 * Streams an OData $metadata (EDMX) document through a markup reader and builds a ServiceModel of
 * schemas, entity types, complex and enum types, entity sets, associations, functions and, on
 * request, annotations. The constructor hands this object to the reader as its IReaderListener.
 * Text fed through WriteText or WriteChars reaches the element start and end callbacks, which keep
 * a slash-joined element path and "current" schema, entity, complex type and association fields
 * that later child elements attach to. Forward references, such as derived entity types and
 * property types declared later, are parked in pendingDerivedTypes and pendingBindings.
 * FinalizeModel runs after the whole document: it rethrows a stored parse error, resolves parked
 * and cross-schema links, optionally sorts columns and caches capability flags per base URL for
 * the static query methods.
 */
using System;

using DataProviderCore;

namespace DataProviderCore {
  /// <summary>
  /// Per-instance fields track one document while it streams. Only knownAttributes and modelCache
  /// are static and shared by all instances, and both are written under a lock.
  /// </summary>
  internal class MetadataParser : IMarkupSink, IMetadataSink, IReaderListener {
    /// <summary>
    /// Set by SetFinalPass. While false, the last branch of OnElementStart is skipped, so keys,
    /// properties, navigation properties, complex types and enum types are not read, and
    /// FinalizeModel does not resolve pendingBindings.
    /// </summary>
    private bool loadingColumns;
    /// <summary>
    /// The annotation record most recently filled by FillRecord; OnElementEnd adds the text of
    /// String, Int, Bool and PropertyPath collection items to it.
    /// </summary>
    private IRecordBuilder currentRecord;
 
    /* XML parser */
    internal MarkupWriter Reader = null;
    /// <summary>
    /// path holds the prefix-stripped names of the open elements, such as
    /// "/Edmx/DataServices/Schema/EntityType/Property". It grows in OnElementStart and is cut back
    /// at its last slash in OnElementEnd. textValue keeps the text most recently passed to
    /// SetTextValue until the next call.
    /// </summary>
    string path="", textValue="";
 
    /// <summary>
    /// Each entry is a ReaderContext naming the entity, the property and the alias-expanded type
    /// name of a property whose non-Edm type was not yet in the current schema's Containers.
    /// FinalizeModel binds these once every schema is known.
    /// </summary>
    private ValueList pendingBindings = new ValueList(); // used to hold properties in need of binding                  
    /// <summary>
    /// Holds the first exception raised inside a callback. While it is set, WriteText, WriteChars
    /// and OnElementStart do nothing, and FinalizeModel rethrows it. ClearError resets it.
    /// </summary>
    private Exception parseError = null;

    /* concepts */
    private AssociationInfo currentAssociation = null;
    /// <summary>
    /// The EntityType last started; keys, properties, navigation properties, constraints and entity
    /// or property annotations are attached to it.
    /// </summary>
    private EntityDescriptor currentEntity = null;
    /// <summary>
    /// The ComplexType or EnumType last started. EnumTypeInfo is assigned here, so enums share the
    /// Containers map with complex types; Property elements under a ComplexType are added to it.
    /// </summary>
    private ComplexTypeInfo currentComplexType = null;
    /// <summary>
    /// The Schema last started. Most branches add to it, so an element that uses it before any
    /// Schema element throws inside the try, and the exception is stored in parseError.
    /// </summary>
    private FeedContext currentSchema = null;
 
    /// <summary>
    /// The result. Its list x receives every Schema in document order, and FinalizeModel walks that
    /// list for all cross-schema lookups.
    /// </summary>
    private ServiceModel serviceModel = null;
    /// <summary>
    /// The configured URL with a trailing slash; it is the key under which FinalizeModel caches
    /// containerInfo.
    /// </summary>
    private string baseUrl = null;
    /// <summary>
    /// "XML" unless SetDataServiceFormat received a format naming neither xml nor atom. Only XML
    /// input is passed to the reader.
    /// </summary>
    private string dataFormat = "XML";
    /// <summary>
    /// Lower-case names of Property attributes that entity property parsing maps to dedicated
    /// fields. Entity property attributes not in this list are copied into the property's efm map.
    /// </summary>
    private static ItemList2<string> knownAttributes = new ItemList2<string>();

    // static collection of model caches for reuse
    private static ContextVariableMap<string, ContainerInfo> modelCache = new ContextVariableMap<string, ContainerInfo>();
    /// <summary>
    /// Capability flags gathered while parsing: y from the ApplySupported annotation or an
    /// "aggregate" transformation, r from "filter", t from "groupby". FinalizeModel caches it.
    /// </summary>
    private ContainerInfo containerInfo = new ContainerInfo();
    /// <summary>
    /// Maps a BaseType string, exactly as written, to derived entity types that were read before
    /// their base type. The entry is taken over when an EntityType whose bare, namespace-qualified
    /// or alias-qualified name matches the key arrives.
    /// </summary>
    private ContextVariableMap<string, ItemList2<EntityDescriptor>> pendingDerivedTypes = new ContextVariableMap<string, ItemList2<EntityDescriptor>>();

    // bools for checking
    private bool inTransformations = false;
    /// <summary>
    /// True while an entity's Keys.AlternateKeys annotation is being read, so nested Record and
    /// PropertyValue elements are collected as alternate key parts.
    /// </summary>
    private bool inAlternateKeys = false;
    // temp var for storing incoming properties from XML
    private ItemList2<string> alternateKeyProperties = new ItemList2<string>();
    /// <summary>
    /// Computed in the constructor from the "getannotations" key. It gates every annotation branch
    /// in both element callbacks.
    /// </summary>
    private bool getAnnotations = false;
    /// <summary>
    /// Computed from the "getfunctions" key. It gates Function, FunctionImport, ActionImport,
    /// ReturnType and Parameter handling, but Action elements are read regardless.
    /// </summary>
    private bool getFunctions = false;
 
    /* constructor */
    public MetadataParser(ConverterContext settings) {
      base.M = settings;
      String url = settings.KK("url");
 
      if (!StringUtil.xf(settings.KK(""))) { url = settings.KK(""); }
      if (!url.EndsWith("/")) { url += "/"; }
 
      // The same condition is tested again under the lock, in the usual double-checked pattern, so
      // that concurrent constructors fill the shared list only once.
      if (knownAttributes.D()==0)
        lock(knownAttributes) {
          if (knownAttributes.D()==0) {
            // These names are compared with the lower-cased attribute names of entity properties.
            // For example, "Nullable" is therefore not copied into efm, but "Precision" is.
            knownAttributes.Add("name");knownAttributes.Add("type");knownAttributes.Add("nullable");knownAttributes.Add("unicode");knownAttributes.Add("maxlength");
          }
        }
 
      baseUrl=url;
      serviceModel=new ServiceModel();
      serviceModel.M=url;
      getAnnotations=StringUtil.oh(settings.KK("getannotations"), false);
      getFunctions=StringUtil.oh(settings.KK("getfunctions"), false);
 
      // Each parser gets its own reader and passes itself as the listener. Reader options are
      // given as "Key=value" strings through j, which SetCharset uses again.
      Reader=new MarkupWriter();
      Reader.D((IReaderListener)this);
      Reader.m(false);
      Reader.W(false);
      Reader.j("CacheContent=false");
 
    }
 
    /* sets the flag for whether or not this is a pass for loading columns */
    public void SetFinalPass(bool value) { loadingColumns=value;}

    /* sets the charset for the parser */
    public void SetCharset(string charset) { Reader.j("Charset="+charset);}
 
    /// <summary>
    /// Forwards the URI to Dc.
    /// </summary>
    public void SetBaseUri(string uri) { Dc(uri);}
    /// <summary>
    /// These three setters accept their argument and ignore it.
    /// </summary>
    public void SetValidateOnly(bool value) {}
    public void SetSchemaValidation(HeaderSource source) {}
    public void SetSchemaLocation(string location) {}
 
    /// <summary>
    /// The Contains tests are case-sensitive. "application/atom+xml" becomes "XML", while "json" is
    /// stored as given; WriteText then drops input and WriteChars records an error.
    /// </summary>
    public void SetDataServiceFormat(string format) {
      if (format.Contains("xml")||format.Contains("atom")) {
        dataFormat="XML";
      } else {
        dataFormat=format;
      }
    }
 
    public override ServiceModel GetServiceModel() { return serviceModel; }
 
    /// <summary>
    /// Passes text to the reader only while no error is stored and the format is XML. Other formats
    /// are silently dropped here, unlike in WriteChars.
    /// </summary>
    public void WriteText(string text) {
      if (parseError==null) {
        if (dataFormat.Equals("XML")) {
          Reader.Do(text);
        }
      }
    }
 
    /// <summary>
    /// Passes the given slice of the buffer to the reader. With a non-XML format, the first call
    /// stores an error, and later input is ignored until ClearError.
    /// </summary>
    public void WriteChars(char[] buffer,int offset,int length) {
      if (parseError==null) {
        if (dataFormat.Equals("XML")) {
          Reader.D(buffer,offset,length);
        } else {
          parseError=ErrorFactory3.D("500","Invalid XML markup. Expected xml, but instead found [{0}].",dataFormat);
        }
      }
    }
 
    /* clear the current XML parser / JSON parser error */
    public void ClearError() {parseError=null;}
 
    public static String GetVersion(string url) {
      if (!StringUtil.xf(url)&&!url.EndsWith("/")) { url+="/"; } else { if (StringUtil.xf(url)) { return "-1.0"; } }
      return (modelCache.ContainsKey(url))?modelCache.D(url).e:null;
    }
 
    /// <summary>
    /// Uses the same URL normalisation as GetVersion and returns the cached y flag. The flag is set
    /// by an Org.OData.Aggregation.V1.ApplySupported container annotation or by an "aggregate"
    /// transformation string. An uncached URL gives false.
    /// </summary>
    public static bool SupportsAggregation(string url) {
      if (!StringUtil.xf(url)&&!url.EndsWith("/")) { url+="/"; } else { if (StringUtil.xf(url)) { return false; } }
      return (modelCache.ContainsKey(url))?modelCache.D(url).y:false;
    }
 
    /// <summary>
    /// Returns the cached t flag, which is set only when a "groupby" String appears inside the
    /// Transformations property value.
    /// </summary>
    public static bool SupportsGroupBy(string url) {
      if (!StringUtil.xf(url)&&!url.EndsWith("/")) { url+="/"; } else { if (StringUtil.xf(url)) { return false; } }
      return (modelCache.ContainsKey(url))?modelCache.D(url).t:false;
    }
 
    /// <summary>
    /// Uses the same normalisation and cache lookup as the other static methods, reading the cached
    /// J flag.
    /// </summary>
    public static bool HasSearch(string url) {
      if (!StringUtil.xf(url)&&!url.EndsWith("/")) { url+="/"; } else { if (StringUtil.xf(url)) { return false; } }
      return (modelCache.ContainsKey(url))?modelCache.D(url).J:false;
    }

    /* cache or update any necessary concepts */
    public void FinalizeModel() {
      // A stored error surfaces only here. A MetadataException is rethrown as it is, and any other
      // exception is wrapped with "xml" and the text from StringUtil.iH.
      if (parseError!=null) {
        if (!(parseError is MetadataException))
          throw new MetadataException("xml",StringUtil.iH(parseError)); //can throw MetadataException
        else throw (MetadataException)parseError;
      }
 
      // Copies V, as raised by the edmx and DataServices elements, into the model; the cache
      // entry's e is built from the same value at the end.
      serviceModel.X=V;
      // The value from the "sortcolumns" key decides whether the pass that sorts entity members
      // and links version-3 constraints runs.
      bool sortColumns=StringUtil.oh(base.M.KK("sortcolumns"),true);
 
      // Each parked property is bound to a container found under its alias-expanded type name in
      // any schema. Every schema that holds the name calls BindComplexType in turn, so the last
      // one in document order sets efi.
      if (loadingColumns) {for (int index=0;index<pendingBindings.q();index++) { ReaderContext binding=(ReaderContext)pendingBindings.e(index);PropertyInfo property=binding.G;
          foreach (FeedContext schema in serviceModel.x) { if (schema.Containers.ContainsKey(binding.v)) { this.BindComplexType(schema.Containers.D(binding.v),property,binding.m);} } } }
 
      // Each schema is handled in turn: bindings are sorted, then keys and alternate keys are
      // marked and navigation types resolved; columns are optionally sorted and constraints
      // linked; finally entity sets are bound to their entity types.
      foreach (FeedContext schema in serviceModel.x) {
        // A fresh AssociationDescriptor serves as the comparer, as PropertyInfo and LinkCollection
        // do below.
        schema.Bindings.Sort(new AssociationDescriptor());
 
        JsonIterator keys=schema.Entities.r();
        while (keys.QG()) {
          EntityDescriptor entity=schema.Entities.D((string)keys.dZ());
 
          foreach (PropertyInfo property in entity.ecm) {
            // Key names are stored namespace-qualified (see the PropertyRef branch), so both the
            // bare and the qualified property name are tested before S is set.
            if (entity.e.Contains(property.l)||entity.e.Contains(schema.Namespace+"."+property.l)) { property.S=true;}
            // The key groups for the property are joined with "," inside a group and ";" between
            // groups. For example, groups [Email] and [First, Last] give "Email;First,Last",
            // stored under AlternateKeyGroups.
            ItemList2<ItemList2<string>> groups=entity.ecl.U(property.l);
 
            if (groups!=null) {
              PathCursor builder=new PathCursor();
 
              for (int groupIndex=0;groupIndex<groups.D();groupIndex++) {
                ItemList2<string> group=groups.P(groupIndex);
 
                for(int keyIndex=0;keyIndex<group.D();keyIndex++) {
                  builder.ch(group.P(keyIndex));
                  if (keyIndex<group.D()-1) { builder.ch(","); }
                }
                if (groupIndex<groups.D()-1) { builder.ch(";"); }
              }
 
              property.efm.D("AlternateKeyGroups",builder.ToString());
            }
          }
 
          // Runs for every entity whether or not columns are sorted.
          ResolveNavigationTypes(entity);
        }
 
        // Version-3 referential constraints are attached to navigation links only inside this
        // block, so with sortcolumns off those links keep an empty s.
        if (sortColumns) {
          keys=schema.Entities.r();
          while (keys.QG()) {
            EntityDescriptor entity=schema.Entities.D((string)keys.dZ());
            entity.ecm.Sort(new PropertyInfo());
            entity.eco.Sort(new LinkCollection());
 
            foreach (LinkCollection link in entity.eco) {
              // Skips links without a Relationship name and links that already have constraints,
              // such as those added from version-4 ReferentialConstraint elements.
              if (StringUtil.xf(link.F)||(link.s!=null&&link.s.D()!=0)) { continue; }
 
              foreach (FeedContext other in serviceModel.x) {
                // Associations are keyed Namespace+"."+Name at creation. A bare Relationship such
                // as "Order_Customer" matches the qualified test, and "Shop.Order_Customer"
                // matches the bare one. The first schema that matches ends the search.
                if (other.LinkSets.ContainsKey(other.Namespace+"."+link.F)) {
                  if (link.s==null) { link.s=new ItemList2<AtomEntry>(); }
                  // ecf is the association's single constraint, filled from Principal and
                  // Dependent; every link that uses the association receives the same object, and
                  // its Links points at the last one linked.
                  AtomEntry constraint=other.LinkSets.D(other.Namespace+"."+link.F).ecf;
                  link.s.Add(constraint);
                  constraint.Links=link;
                  // When both sides are named, the constraint is also indexed in entity.A under
                  // "Name.Title", the dependent then the principal property; for example
                  // "CustomerID.ID".
                  if (!StringUtil.xf(constraint.Name)&&!StringUtil.xf(constraint.Title)) { ItemList2<AtomEntry> list=entity.A.D(constraint.Name+"."+constraint.Title);if (list==null) {list=new ItemList2<AtomEntry>();entity.A.D(constraint.Name+"."+constraint.Title,list);} list.Add(constraint);}
                  break;
                }
                else if (other.LinkSets.ContainsKey(link.F)) {
                  if (link.s==null) { link.s=new ItemList2<AtomEntry>(); }
                  AtomEntry constraint=other.LinkSets.D(link.F).ecf;
                  link.s.Add(constraint);
                  constraint.Links=link;
                  if (!StringUtil.xf(constraint.Name)&&!StringUtil.xf(constraint.Title)) { ItemList2<AtomEntry> list=entity.A.D(constraint.Name+"."+constraint.Title);if (list==null) {list=new ItemList2<AtomEntry>();entity.A.D(constraint.Name+"."+constraint.Title,list);} list.Add(constraint);}
                  break;
                }
              }
            }
          }
        }
 
        // Binds each entity set that has no ecp yet to its entity type by trying, per schema,
        // Namespace+"."+Q, then Q. Then, if Q starts with the schema alias and a dot, it tries the
        // name StringSlicer.t gives from the alias length plus one, both bare and
        // namespace-qualified. With alias "Self", namespace "Shop" and Q "Self.Order", the last
        // test finds "Shop.Order".
        foreach (AssociationDescriptor binding in schema.Bindings) {
          if (binding.ecp!=null) { continue; }
 
          foreach (FeedContext other in serviceModel.x) {
            EntityDescriptor target=null;
 
            if (other.Entities.ContainsKey(other.Namespace+"."+binding.Q)) { target=other.Entities.D(other.Namespace+"."+binding.Q); }
            else if (other.Entities.ContainsKey(binding.Q)) { target=other.Entities.D(binding.Q); }
            else if (binding.Q.StartsWith(other.Alias+".")) {
              string name=binding.Q;            
              name=StringSlicer.t(name,other.Alias.Length+1);
 
              if (other.Entities.ContainsKey(name)) { target=other.Entities.D(name); }
              else if (other.Entities.ContainsKey(other.Namespace+"."+name)) { target=other.Entities.D(other.Namespace+"."+name); }
            }
 
            if (target!=null) { binding.ecp=target;break; }
          }
        }
      }

      // Only the first finalised parse for a URL is cached; later parses of the same URL leave the
      // stored flags and version unchanged.
      lock(modelCache) {
        if (!modelCache.ContainsKey(baseUrl)) {
          containerInfo.e=String.Concat(serviceModel.X);
          modelCache.D(baseUrl,containerInfo);
        }
      }
    }
    /// <summary>
    /// For V of 4 or more, a Type such as "Collection(Shop.Order)" is cut between position 11, the
    /// length of "Collection(", and the final parenthesis, and g is set true. For lower versions,
    /// the link's Relationship is looked up as an exact association key and the end whose Role
    /// equals ToRole (link.v) is found. G becomes that end's entity name, p becomes its schema
    /// namespace, and g is false only for multiplicity "0..1" or "1"; "*" sets it true.
    /// </summary>
    private void ResolveNavigationTypes(EntityDescriptor entity) {
      foreach (LinkCollection link in entity.eco) {
        if (V>=4) {
          string type=link.G;
          if (type.StartsWith("Collection(")){link.G=StringSlicer.j(type,11,type.Length-1); link.g=true;}
        } else {
        foreach (FeedContext schema in serviceModel.x) {
          if (link.F!=null&&schema.LinkSets.ContainsKey(link.F)) {
            AssociationInfo association=schema.LinkSets.D(link.F);
 
            foreach(AssociationEndInfo end in association.ece) {
              if (end.c.Equals(link.v)) {
                foreach(FeedContext target in serviceModel.x) {
                  if (target.Entities.ContainsKey(end.l)) { link.G=target.Entities.D(end.l).eci; link.p=target.Namespace;break; }
                  else if (target.Entities.ContainsKey(target.Namespace+"."+end.l)) { link.G=target.Entities.D(target.Namespace+"."+end.l).eci; link.p=target.Namespace;break; }
                }
 
                if (end.D.Equals("0..1")||end.D.Equals("1")) { link.g=false; } else { link.g=true; }break;
              }
            }
            // Stops after the first schema that holds the association, whether or not a matching
            // end was found.
            break;
          }
        }}
      }
    }
 
    /// <summary>
    /// Rewrites an alias prefix to the current schema's namespace. With Alias "Self" and Namespace
    /// "Shop", "Self.Address" becomes "Shop.Address". The rewrite needs a schema with an alias
    /// (IsLoaded), and other names come back unchanged.
    /// </summary>
    private string ResolveAlias(string typeName) {
      if (!StringUtil.xf(typeName)&&!StringUtil.xf(currentSchema.Namespace)&&currentSchema.IsLoaded&&typeName.StartsWith(currentSchema.Alias+".")) {
        string name=typeName;
        typeName=currentSchema.Namespace+"."+StringSlicer.t(name,currentSchema.Alias.Length+1);
      }
 
      return typeName;
    }

    /// <summary>
    /// Stores the latest text for OnElementEnd, which reads it for enum members, annotation
    /// strings, collection items and transformation names.
    /// </summary>
    public void SetTextValue(string text) { textValue=text; }
    /// <summary>
    /// These reader callbacks have no effect on the model.
    /// </summary>
    public void OnComment(string comment) {}
    public void OnDocumentType(string documentType) {}

    public void OnEntityReference(int code,string name) {}
    public void OnAttributeList(string name,string[] values) {}
    public void OnProcessingInstruction(string instruction) {}
    public void OnWhitespace(string whitespace) {}
    public void OnEvdeFen(string data) {}
    public void OnEntityDeclaration(string name, string value) {}
    public void OnNotationDeclaration(string name, string value) {}

    /* call this when start of element found */
    public void OnElementStart(string uri,string localName,string elementName,bool isEmpty) {
      /* exception on processing data */
      if (parseError==null) {
        // The branches below form one if/else chain, so only the first match handles an element,
        // and their order decides precedence. For example, entity properties are reached only when
        // no earlier annotation or function branch matched. Any exception is stored and ends all
        // further processing.
        try {
          // The path is extended before the branch tests, so every EndsWith and ov check below
          // sees the element itself; "edmx:DataServices" adds "/DataServices".
          path+="/"+StripPrefix(elementName);
          
          /* look for the version of the metadata document */
          if (StringUtil.ov(path,"/edmx")) {
            String version=Reader.q("Version");
 
            // Only the exact text "4.0" sets V to 4; other Version values leave it unchanged.
            if (!StringUtil.xf(version) && version.Equals("4.0")) {
              V=4;
              t(5,"Set detected ODataVersion based on $metadata to: "+V);
            }
          }
          else if (StringUtil.ov(path,"/edmx/dataservices")) {
            // Both attributes are parsed with the invariant culture, so "3.0" is read the same way
            // in every locale. V is only ever raised: with V at 4 and DataServiceVersion "3.0", V
            // stays 4.
            double dataServiceVersion=-1, maxVersion=-1;
            string dataServiceText=Reader.q("DataServiceVersion"), maxVersionText=Reader.q("MaxDataServiceVersion");
            if (!StringUtil.xf(dataServiceText)) { dataServiceVersion=StringUtil.A(dataServiceText,dataServiceVersion,System.Globalization.CultureInfo.InvariantCulture); }
            if (!StringUtil.xf(maxVersionText)) { maxVersion=StringUtil.A(maxVersionText,maxVersion, System.Globalization.CultureInfo.InvariantCulture); }
            if (dataServiceVersion>V) { V=dataServiceVersion; }
            if (maxVersion>V) { V=maxVersion; }
            t(5,"Set detected ODataVersion based on $metadata to: "+V);
          } else if (elementName.Equals("Schema")) {
            // IsLoaded marks a schema that declares an alias, which ResolveAlias requires before
            // it rewrites names.
            FeedContext schema=new FeedContext();
            schema.Namespace=Reader.q("Namespace");
            schema.Alias=Reader.q("Alias");
            schema.IsLoaded=!StringUtil.xf(schema.Alias);
 
            currentSchema=schema;
            serviceModel.x.Add(schema);
          } else if (elementName.Equals("EntityContainer")) {
            // The container's Name is kept on the schema as Location.
            if (currentSchema!=null) { currentSchema.Location=Reader.q("Name"); }
          } else if (getAnnotations&&path.EndsWith("/Schema/Annotations")) {
            // Each Annotations block becomes an AnnotationInfo filled with its attributes, and
            // later Annotation, Record and PropertyValue elements attach under the entry Items.U()
            // returns.
            if (currentSchema.Items==null) { currentSchema.Items=new ItemList2<AnnotationInfo>(); }
            AnnotationInfo annotations=new AnnotationInfo();
            FillRecord(annotations,path);
            currentSchema.Items.Add(annotations);
          } else if (getAnnotations&&path.EndsWith("/Schema/Annotations/Annotation")) {
            if (currentSchema.Items!=null) {
              // A term is created only when an Annotations entry exists; it gets all attributes of
              // the Annotation element and becomes currentRecord.
              AnnotationInfo annotations=currentSchema.Items.U();
              if (annotations.efn==null) { annotations.efn=new ItemList2<AnnotationTerm>();currentSchema.Items.U().efn=annotations.efn; }
              AnnotationTerm term=new AnnotationTerm();
              annotations.efn.Add(term);
              FillRecord(term,path);
            }
          } else if (getAnnotations&&path.Contains("/Schema/Annotations/Annotation")&&path.EndsWith("/Record")) {
            if (currentSchema.Items==null) { return; }
            if (currentSchema.Items.U().efn==null) { return; }
            AnnotationTerm term=currentSchema.Items.U().efn.U();
            PropertyValueInfo record=new PropertyValueInfo();
            if (!path.Contains("PropertyValue")) {
              if (term.ecc==null) { term.ecc=new ItemList2<PropertyValueInfo>(); }
              term.ecc.Add(record);
            } else if (path.IndexOf("PropertyValue")==path.LastIndexOf("PropertyValue")) {
              if (term.ecc==null) { return; }
              if (term.ecc.U().Q==null) { return; }
              PropertyValueChildInfo propertyValue=term.ecc.U().Q.U();
              if (propertyValue.e==null) { propertyValue.e=new ItemList2<PropertyValueInfo>(); }
              propertyValue.e.Add(record);
            }
          } else if (getAnnotations&&path.Contains("/Schema/Annotations/Annotation")&&path.EndsWith("/PropertyValue")) {
            if (currentSchema.Items==null) { return; }
            if (currentSchema.Items.U().efn==null) { return; }
            AnnotationTerm term=currentSchema.Items.U().efn.U();
            PropertyValueChildInfo propertyValue=new PropertyValueChildInfo();
 
            if (term==null) { return; }
            if (term.ecc==null) { return; }
            // 13 is the length of "PropertyValue", so this test holds when its first occurrence is
            // the path's last segment. Such a first-level PropertyValue joins the term's record; a
            // second level is accepted only on the StringUtil.Eq count of two.
            if (path.IndexOf("PropertyValue")==path.Length-13) {
              PropertyValueInfo record=term.ecc.U();
              if (record.Q==null) { record.Q=new ItemList2<PropertyValueChildInfo>(); }
              record.Q.Add(propertyValue);
            } else if (StringUtil.Eq(path,true,"PropertyValue").Length==2) {
              if (term.ecc.U().Q==null) { return; }
              if (term.ecc.U().Q.U().e==null) { return; }
              PropertyValueInfo record=term.ecc.U().Q.U().e.U();
              if (record.Q==null) { record.Q=new ItemList2<PropertyValueChildInfo>(); }
              record.Q.Add(propertyValue);
            } else { return; }
            // Attributes are written only after the PropertyValue has been attached; every early
            // return leaves it out of the model.
            FillRecord(propertyValue,path);
          } else if (elementName.Equals("EntityType")) {
            // Abstract, BaseType and Name are read into dedicated fields, and all attributes are
            // also kept in J. The entity is registered as Namespace+"."+Name, which is the key
            // form that later lookups try first.
            EntityDescriptor entity=new EntityDescriptor();
            entity.l=StringUtil.oh(Reader.q("Abstract"),false);
            entity.c=Reader.q("BaseType");
            entity.eci=Reader.q("Name");
 
            for (int index=0;index<Reader.k();index++) {
              entity.J.D(Reader.V(index),Reader.U(index));
            }
 
            entity.D=currentSchema.Namespace;
            currentEntity=entity;
 
            currentSchema.Entities.D(currentSchema.Namespace+"."+entity.eci,entity);
 
            // BaseType is split at its last dot: "Shop.Base" gives namespace "Shop" and name
            // "Base", and the owning schema is found by alias or namespace. A BaseType without a
            // dot is looked up in the current schema.
            if (!StringUtil.xf(entity.c)) {
              String baseNamespace=null;
              String baseName=entity.c;
 
              if (baseName.IndexOf('.')>-1) {
                baseNamespace=StringSlicer.j(baseName,0,baseName.LastIndexOf('.'));
                baseName=StringSlicer.t(baseName,baseName.LastIndexOf('.')+1);
              }
 
              FeedContext baseSchema=null;
 
              if (baseNamespace!=null) {
                foreach (FeedContext schema in serviceModel.x) {
                  if (schema.Alias.Equals(baseNamespace)||schema.Namespace.Equals(baseNamespace)) {
                    baseSchema=schema;
                    break;
                  }
                }
              } else {
                baseSchema=currentSchema;
              }
 
              ItemList2<EntityDescriptor> derived=null;
 
              // If the base is already registered, the entity is linked to it now; otherwise it is
              // parked under the BaseType text so the base can adopt it when it arrives.
              if (baseSchema!=null&&baseSchema.Entities.ContainsKey(baseSchema.Namespace+"."+baseName)) {
                EntityDescriptor baseEntity=baseSchema.Entities.D(baseSchema.Namespace+"."+baseName);
 
                if (baseEntity.ecj==null) { baseEntity.ecj=new ItemList2<EntityDescriptor>(); }
                entity.Q=baseEntity;
                derived=baseEntity.ecj;
              }
              else if (pendingDerivedTypes.ContainsKey(entity.c)) { derived=pendingDerivedTypes.D(entity.c); }
              else { derived=new ItemList2<EntityDescriptor>();pendingDerivedTypes.D(entity.c,derived); }
 
              derived.Add(entity);
            }
 
            // A waiting list may be keyed by the bare name, the namespace-qualified name or the
            // alias-qualified name, depending on how derived types wrote BaseType, so all three
            // are tried; the first match is taken and its children point back at this entity.
            ItemList2<EntityDescriptor> waiting=null;
 
            if (pendingDerivedTypes.ContainsKey(entity.eci)) { waiting=pendingDerivedTypes.D(entity.eci);pendingDerivedTypes.U(entity.eci); }
            else if (pendingDerivedTypes.ContainsKey(currentSchema.Namespace+"."+entity.eci)) { waiting=pendingDerivedTypes.D(currentSchema.Namespace+"."+entity.eci);pendingDerivedTypes.U(currentSchema.Namespace+"."+entity.eci); }
            else if (pendingDerivedTypes.ContainsKey(currentSchema.Alias+"."+entity.eci)) { waiting=pendingDerivedTypes.D(currentSchema.Alias+"."+entity.eci);pendingDerivedTypes.U(currentSchema.Alias+"."+entity.eci); }
 
            if (waiting!=null) {
              if (entity.ecj==null) { entity.ecj=new ItemList2<EntityDescriptor>(); }
 
              foreach(EntityDescriptor child in waiting) {
                entity.ecj.Add(child);
                child.Q=entity;
              }
            }
          } else if (elementName.Equals("EntitySet")) {
            // EntityType goes to Q and Name to M, and other attributes go to m. The set is listed
            // in Bindings and indexed in Associations by its entity type name.
            AssociationDescriptor entitySet=new AssociationDescriptor();
            for (int index=0;index<Reader.k();index++) {
              String attribute=Reader.V(index);
              if (attribute.Equals("EntityType")) { entitySet.Q=Reader.U(index); } 
              else if (attribute.Equals("Name")) { entitySet.M=Reader.U(index); }
              else { entitySet.m.D(attribute,Reader.U(index)); }
            }
            currentSchema.Bindings.Add(entitySet);
            currentSchema.Associations.D(entitySet.Q,entitySet);
          } else if (elementName.Equals("Singleton")) {
            // Singletons are kept with entity sets in Bindings, marked by X, but not indexed in
            // Associations.
            AssociationDescriptor entitySet=new AssociationDescriptor();
            for (int index=0;index<Reader.k();index++) {
              String attribute=Reader.V(index);
              if (attribute.Equals("Type")) { entitySet.Q=Reader.U(index); }
              else if (attribute.Equals("Name")) { entitySet.M=Reader.U(index); }
              else { entitySet.m.D(attribute,Reader.U(index)); }
            }
            entitySet.X=true;
            currentSchema.Bindings.Add(entitySet);
          } else if (elementName.Equals("NavigationPropertyBinding")) {
            // A NavigationPropertyBinding nests in an EntitySet or Singleton, so its Path and
            // Target pair goes to the last entry in Bindings.
            AssociationDescriptor entitySet=currentSchema.Bindings.t(currentSchema.Bindings.D()-1);
            entitySet.J.D(Reader.q("Path"),Reader.q("Target"));
          } else if ((getFunctions&&elementName.Equals("Function"))||elementName.Equals("Action")) {
            // Actions are read even when getFunctions is off. r records that the element is an
            // Action, and IsBound, when present, is parsed into y.
            FunctionImportInfo function=new FunctionImportInfo();
            function.e=Reader.q("Name");
            function.a=Reader.q("EntitySetPath");
            function.e=Reader.q("Name");
            function.r=elementName.Equals("Action"); 
            String isBound=Reader.q("IsBound");
            if (!StringUtil.xf(isBound)) { function.y=StringUtil.oh(isBound,function.X); }
 
            currentSchema.Sets.Add(function);
          }
          
          else if (path.EndsWith("/EntityContainer/Annotation")) {
            // This term enables the Transformations branch below and by itself sets the
            // aggregation flag.
            if ("Org.OData.Aggregation.V1.ApplySupported".Equals(Reader.q("Term"))) {
              containerInfo.y=true;
            }
          } else if (containerInfo.y&&path.EndsWith("/EntityContainer/Annotation/Record/PropertyValue")) {
            if ("Transformations".Equals(Reader.q("Property"))) {
              inTransformations=true;
            }
          }
          else if (getFunctions&&(elementName.Equals("FunctionImport")||elementName.Equals("ActionImport"))) {
            // An import merges into an unbound function or action of the same name that is already
            // in Sets, or else creates one. ReturnType, EntitySet and EntitySetPath fill only
            // empty fields, so values from the declaration are kept.
            FunctionImportInfo function=null;
            String name=Reader.q("Name");
            foreach (FunctionImportInfo candidate in currentSchema.Sets) { if (candidate.e.Equals(name)&&!candidate.y) { function=candidate;break; } }
            if (function==null) { function=new FunctionImportInfo();function.e=Reader.q("Name");currentSchema.Sets.Add(function); }
            function.t=true;
            if (StringUtil.xf(function.k)) { function.k=Reader.q("ReturnType"); }
            if (StringUtil.xf(function.j)) { function.j=Reader.q("EntitySet"); }
            if (StringUtil.xf(function.a)) { function.a=Reader.q("EntitySetPath"); }
            String isBindable=Reader.q("IsBindable"),isComposable=Reader.q("IsComposable"),isSideEffecting=Reader.q("IsSideEffecting");
            if (!StringUtil.xf(isBindable)) { function.X=StringUtil.oh(isBindable,function.X); }
            if (!StringUtil.xf(isComposable)) { function.J=StringUtil.oh(isComposable,function.J); }
            if (!StringUtil.xf(isSideEffecting)) { function.r=StringUtil.oh(isSideEffecting,function.r); }
            function.R=Reader.q("HttpMethod");
          }
          else if (getFunctions&&elementName.Equals("ReturnType")&&(path.EndsWith("FunctionImport/ReturnType")||path.EndsWith("ActionImport/ReturnType")||path.EndsWith("Function/ReturnType")||path.EndsWith("Action/ReturnType"))) {
            // The return type name is alias-expanded and copied onto the function last added to
            // Sets, overwriting its return type, entity set and entity set path.
            ReturnTypeInfo returnType=new ReturnTypeInfo();
            returnType.R=Reader.q("EntitySet");
            returnType.k=Reader.q("EntitySetPath");
            returnType.e=ResolveAlias(Reader.q("Type"));
            FunctionImportInfo function=currentSchema.Sets.U();
            function.k=returnType.e;
            function.j=returnType.R;
            function.a=returnType.k;
          } else if (getFunctions&&elementName.Equals("Parameter")&&(path.EndsWith("FunctionImport/Parameter")||path.EndsWith("ActionImport/ReturnType")||path.EndsWith("Function/Parameter")||path.EndsWith("Action/Parameter"))) {
            // The parameter is added to the function last added to Sets; numeric attributes are
            // converted only when present.
            FunctionParameterInfo parameter=new FunctionParameterInfo();
            parameter.p=Reader.q("Type");
            String maxLength=Reader.q("MaxLength"),nullable=Reader.q("Nullable"),precision=Reader.q("Precision"),scale=Reader.q("Scale"),srid=Reader.q("SRID");
            if (!StringUtil.xf(maxLength)) { parameter.ecr=StringUtil.fw(maxLength); }
            if (!StringUtil.xf(nullable)) { parameter.X=StringUtil.oh(nullable,parameter.X); }
            if (!StringUtil.xf(precision)&&StringUtil.pB(precision)) { parameter.ecs=StringUtil.fw(precision); }
            if (!StringUtil.xf(scale)&&StringUtil.pB(scale)) { parameter.ect=StringUtil.fw(scale); }
            if (!StringUtil.xf(srid)) { parameter.v=StringUtil.fw(srid); }
            parameter.G=Reader.q("Mode");
            parameter.c=Reader.q("Name");
            FunctionImportInfo function=currentSchema.Sets.U();
            function.ecq.Add(parameter);
          }
          
          else if (elementName.Equals("Association")) {
            // Version-3 associations are keyed Namespace+"."+Name; navigation and constraint
            // lookups depend on that form.
            AssociationInfo association=new AssociationInfo();
            association.l=Reader.q("Name");currentAssociation=association;
            currentSchema.LinkSets.D(currentSchema.Namespace+"."+association.l,association);
          }
          else if (path.EndsWith("Association/End")) {
            if (currentSchema.LinkSets.X()>0) {
              AssociationEndInfo end=new AssociationEndInfo();
              end.D=Reader.q("Multiplicity");
              end.c=Reader.q("Role");
              // The end's entity type is alias-expanded so it can match entity keys in
              // ResolveNavigationTypes.
              end.l=ResolveAlias(Reader.q("Type"));
 
              currentAssociation.ece.Add(end);
            }
          } else if (path.EndsWith("Association/ReferentialConstraint/Principal")) {
            // The principal Role goes to Id and the dependent Role to Updated. PropertyRef names
            // go to Title for the principal and to Name for the dependent, the pair later indexed
            // as "Name.Title".
            currentAssociation.ecf.Id=Reader.q("Role");
          } else if (path.EndsWith("Association/ReferentialConstraint/Dependent")) {
            currentAssociation.ecf.Updated=Reader.q("Role");
          } else if (path.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef")) {
            currentAssociation.ecf.Title=Reader.q("Name");
          } else if (path.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef")) {
            currentAssociation.ecf.Name=Reader.q("Name");
          }
          
          else if (getAnnotations&&StringUtil.ET(path,"EntitySet/Annotation",true)) {
            // Annotations inside an EntitySet attach to the entity set last added to Bindings.
            AssociationDescriptor entitySet=currentSchema.Bindings.U();
            if (entitySet.c==null) { entitySet.c=new ItemList2<AnnotationTerm>(); }
            AddAnnotation(entitySet.c,path);
          } else if (getAnnotations&&StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/annotation")) {
            if (currentEntity.eck==null) { currentEntity.eck=new ItemList2<AnnotationTerm>(); }
            String term=Reader.q("Term");
            // A Keys.AlternateKeys term starts collecting alternate keys for the current entity.
            if (StringUtil.ov(term,"Keys.AlternateKeys")) { inAlternateKeys=true; }
            AddAnnotation(currentEntity.eck,path);
          } else if (inAlternateKeys&&StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/annotation/collection/record/propertyvalue/collection/record")) {
            String type=Reader.q("Type");
            // Collection continues only while the nested Record is typed Keys.PropertyRef; any
            // other type turns it off.
            inAlternateKeys=StringUtil.ov(type,"Keys.PropertyRef");
          } else if (inAlternateKeys&&StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/annotation/collection/record/propertyvalue/collection/record/propertyvalue")) {
            // Only the value of the "Name" PropertyValue is collected; <PropertyValue
            // Property="Name" PropertyPath="Email"/> adds "Email".
            String property=Reader.q("Property");
            if (StringUtil.ov(property,"Name")) {
              String propertyPath=Reader.q("PropertyPath");
              alternateKeyProperties.Add(propertyPath);
            }
          } else if (loadingColumns) {
            if (elementName.Equals("PropertyRef")&&StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/key/propertyref")) {
              // Keys are stored namespace-qualified, such as "Shop.ID", and are matched in that
              // form by the test below and in FinalizeModel.
              currentEntity.e.Add(currentSchema.Namespace+"."+Reader.q("Name"));
            } else if (elementName.Equals("Property")&&StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/property")) {
 
              PropertyInfo property=new PropertyInfo();
              property.l=Reader.q("Name");
              property.D=TypeNameHelper.j(Reader.q("Type"));
 
              property.Q=StringUtil.oh(Reader.q("Nullable"),true);
              property.c=Reader.q("MaxLength");
 
              if (!StringUtil.xf(Reader.q("Scale"))&&StringUtil.pB(Reader.q("Scale"))) {
                property.efj=StringUtil.oc(Reader.q("Scale"),property.efj);
              }
              if (!StringUtil.xf(Reader.q("Precision"))&&StringUtil.pB(Reader.q("Precision"))) {
                property.efk=StringUtil.oc(Reader.q("Precision"),property.efk);
              }
 
              // Every attribute whose lower-cased name is not in knownAttributes is kept in efm,
              // so Scale and Precision appear both there and in their own fields.
              for (int index=0;index<Reader.k();index++) {
                if (knownAttributes.IndexOf(Reader.V(index).ToLower())==-1) {
                  property.efm.D(Reader.V(index),Reader.U(index));
                }
              }
 
              // This relies on Key coming before Property inside an EntityType, as CSDL orders
              // them; a key named after its property would not be marked here.
              if (currentEntity.e.Contains(currentSchema.Namespace+"."+property.l)) { property.j=true; } else { property.j=false; }
              currentEntity.ecm.Add(property);
              currentEntity.ecn.D(property.l,property);
 
              String type=property.D;
              // "Collection(Edm.String)" is cut between position 11 and the final parenthesis, and
              // M records that the property is a collection.
              if (property.D.IndexOf("Collection(")==0) { 
                type=StringSlicer.j(type,11,type.Length-1);
                property.D=type;property.M=true;
              }
              this.ResolvePropertyType(property,type);
            } else if (getAnnotations&&elementName.Equals("Annotation")) {
              // Property annotations attach to the entity's last added property.
              if (StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/property/annotation")) { 
                PropertyInfo property=currentEntity.ecm.U();
                if (property.efl==null) { property.efl=new ItemList2<AnnotationTerm>(); }
                AddAnnotation(property.efl,path);
              }
            } 

            else if (elementName.Equals("NavigationProperty")) {
              LinkCollection link=new LinkCollection();
              link.c=Reader.q("Name");
              // Version 4 reads ContainsTarget, Partner, Type and Nullable, while lower versions
              // read ToRole, FromRole and Relationship, which ResolveNavigationTypes and
              // FinalizeModel use to find the association.
              if (V>=4) {
                if (!StringUtil.xf(Reader.q("ContainsTarget"))) {
                  link.T=StringUtil.oh(Reader.q("ContainsTarget"),false);
                }
                link.R=Reader.q("Partner");
                link.G=Reader.q("Type");
                link.N=StringUtil.oh(Reader.q("Nullable"),true);
              } else {
                link.v=Reader.q("ToRole");
                link.w=Reader.q("FromRole");
                link.F=Reader.q("Relationship");
              }
 
              currentEntity.eco.Add(link);
            } else if (elementName.Equals("ReferentialConstraint")) {
              // Version-4 constraints nest in a NavigationProperty and attach to the entity's last
              // link. They are also indexed in entity.A by the dependent property, and a property
              // of that name already read gets the link in e.
              if (V>=4) {
                if (currentEntity.eco.D()>0) {
                  LinkCollection link=currentEntity.eco.U();
                  AtomEntry constraint=new AtomEntry();
                  constraint.Author=Reader.q("Property");
                  constraint.Category=Reader.q("ReferencedProperty");
 
                  if (link.s==null) { link.s=new ItemList2<AtomEntry>(); }
                  link.s.Add(constraint);
                  constraint.Links=link;
 
                  ItemList2<AtomEntry> constraints=currentEntity.A.D(constraint.Author);
                  if (constraints==null) {
                    constraints=new ItemList2<AtomEntry>();
                    currentEntity.A.D(constraint.Author,constraints);
                  }
                  constraints.Add(constraint);
                  if (currentEntity.ecn.ContainsKey(constraint.Author)) { currentEntity.ecn.D(constraint.Author).e=link;}
                }
              }
            } else if (elementName.Equals("ComplexType")) {
              // Complex types are keyed Namespace+"."+Name in Containers, which
              // ResolvePropertyType and BindComplexType search.
              ComplexTypeInfo complexType=new ComplexTypeInfo();
              complexType.l=Reader.q("Name");
              complexType.c=Reader.q("BaseType");
              complexType.ecg=StringUtil.oh(Reader.q("OpenType"),false);
              complexType.D=currentSchema.Namespace;
 
              currentComplexType=complexType;
              currentSchema.Containers.D(complexType.D+"."+complexType.l,currentComplexType);
            } else if (elementName.Equals("EnumType")) {
              // Enums are stored as the current complex type in the same map, so a property typed
              // with an enum is bound like a complex type.
              EnumTypeInfo enumType=new EnumTypeInfo();
              enumType.l=Reader.q("Name");
              String isFlags=Reader.q("IsFlags"),underlyingType=Reader.q("UnderlyingType");
              if (!StringUtil.xf(isFlags)) { enumType.c=StringUtil.oh(isFlags,false); }
              if (!StringUtil.xf(underlyingType)) { enumType.e=underlyingType; }
              enumType.D=currentSchema.Namespace;
              currentComplexType=enumType;
              currentSchema.Containers.D(enumType.D+"."+enumType.l,currentComplexType);
            } else if (elementName.Equals("Property")&&StringUtil.ov(path,"/edmx/dataservices/schema/complextype/property")) {
              // Unlike entity properties, every attribute is copied into efm, and j stays false
              // because complex types have no keys.
              PropertyInfo property=new PropertyInfo();
              property.l=Reader.q("Name");
              property.D=Reader.q("Type");
              property.Q=StringUtil.oh(Reader.q("Nullable"),true);
              property.c=Reader.q("MaxLength");
              property.j=false;
              String type=property.D;
 
              if (property.D.IndexOf("Collection(")==0) { property.M=true; 
                type=StringSlicer.j(type,11,type.Length-1);
              }
 
              this.ResolvePropertyType(property,type);
 
              for (int index=0;index<Reader.k();index++) {
                property.efm.D(Reader.V(index),Reader.U(index));
              }
 
              currentComplexType.ech.Add(property);
            }
          }
          
        } catch (Exception error) {
          // Storing the error stops all later OnElementStart work and causes FinalizeModel to
          // throw.
          parseError = error;
        }
      }
    }
 
    /// <summary>
    /// Every attribute of the current element is passed to vl together with the element path. The
    /// record is remembered so collection text in OnElementEnd can be added to it.
    /// </summary>
    private void FillRecord(IRecordBuilder record,String recordPath) {
      for (int index=0;index<Reader.k();index++) {
        String value=Reader.U(index),name=Reader.V(index);
        record.vl(name,value,recordPath);
      }
 
      currentRecord=record;
    }
 
    /// <summary>
    /// On an Annotation element a new term is built, with Term in l and all other attributes in Q.
    /// On a PropertyValue that StringUtil.ET matches under "/Annotation/Record/", its attributes
    /// are added to the term terms.U() returns.
    /// </summary>
    private void AddAnnotation(ItemList2<AnnotationTerm> terms,String annotationPath) {
      if (annotationPath.EndsWith("/Annotation")) {
        AnnotationTerm term=new AnnotationTerm();
        for (int index=0;index<Reader.k();index++) {
          if (Reader.V(index).Equals("Term")) { term.l=Reader.U(index);} else { term.Q.D(Reader.V(index),Reader.U(index)); }
        }
        terms.Add(term);
      } else if (StringUtil.ET(annotationPath,"/Annotation/Record/",true)) {
        if (annotationPath.EndsWith("PropertyValue")) {
          for (int index=0;index<Reader.k();index++) { AnnotationTerm term=terms.U();term.Q.D(Reader.V(index),Reader.U(index)); }
        }
      }
    }
 
    /* call this when end of element found */
    public void OnElementEnd(string uri,string localName,string elementName,bool isEmpty) {
      /* exception on processing data */
      try {
        // The path still ends with this element until it is trimmed below, so every path test
        // before the trim sees the element being closed.
        elementName=StripPrefix(elementName);
 
        if (inAlternateKeys) {
          // At the end of the inner Collection the collected PropertyPath values become one
          // alternate key, and a new list is started for the next key.
          if (StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/annotation/collection/record/propertyvalue/collection")) {
            currentEntity.ecl.D(alternateKeyProperties);
            alternateKeyProperties=new ItemList2<string>();
          } else if (StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/annotation")) {
            String term=Reader.q("Term");
            if (StringUtil.ov(term,"Keys.AlternateKey")) { inAlternateKeys=false; }
          }
        }
 
        // The text of an EnumMember inside a property annotation goes into the ecd list of the
        // last property's last annotation.
        if (getAnnotations&&elementName.Equals("EnumMember")&&loadingColumns&&!StringUtil.xf(textValue)&&StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/property/annotation/enummember")) {
          AnnotationTerm term=currentEntity.ecm.U().efl.U();
          if (term.ecd==null) { term.ecd=new ItemList2<string>(); }
          term.ecd.Add(textValue);
        } else if (getAnnotations&&currentRecord!=null&&path.Contains("/Schema/Annotations/Annotation")&&(path.EndsWith("Collection/String")||path.EndsWith("Collection/Int")||path.EndsWith("Collection/Bool")||path.EndsWith("Collection/PropertyPath"))) {
          currentRecord.vl(localName, textValue,path);
        } else if (getAnnotations&&elementName.Equals("String")&&loadingColumns&&!StringUtil.xf(textValue)) {
          if (StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/property/annotation/string")) {
            PropertyInfo property=currentEntity.ecm.U();
            if (property.efl==null) { property.efl=new ItemList2<AnnotationTerm>(); }
            property.efl.U().Q.D("String",textValue);
          } else if (StringUtil.ov(path,"/edmx/dataservices/schema/entitytype/annotation/string")) {
            if (currentEntity.eck==null) { currentEntity.eck=new ItemList2<AnnotationTerm>(); }
            currentEntity.eck.U().Q.D("String",textValue);
          }
        }
        
        /* remove the last bit of node from the path */
        if (parseError==null) { path=StringSlicer.j(path,0,path.LastIndexOf('/')); }
 
        // Within Transformations, each String text turns on a flag, for example "groupby" sets t
        // so SupportsGroupBy returns true once cached. The end of the PropertyValue ends the span.
        if (inTransformations) {
          if (elementName.Equals("PropertyValue")) {
            inTransformations=false;
          } else if (elementName.Equals("String")) {
            if (textValue.Equals("aggregate")) {
              containerInfo.y=true;
            } else if (textValue.Equals("filter")) {
              containerInfo.r=true;
            } else if (textValue.Equals("groupby")) {
              containerInfo.t=true;
            }
          }
        }
      } catch (Exception error) {
        parseError=error;
      }
    }
 
    /// <summary>
    /// Types beginning "Edm." are left as they are. A type found in the current schema's Containers
    /// is bound now, and an enum gets ".Edm.String" appended, so "Shop.Color" becomes
    /// "Shop.Color.Edm.String". Any other type, including alias-qualified names that the raw lookup
    /// misses, is parked with its alias expanded.
    /// </summary>
    private void ResolvePropertyType(PropertyInfo property,String typeName) {
      if (!typeName.StartsWith("Edm.")) {
        if (currentSchema.Containers.ContainsKey(typeName)) {
          this.BindComplexType(currentSchema.Containers.D(typeName),property,currentEntity);
 
          if (property.efi is EnumTypeInfo) {
            property.D+=".Edm.String";
          }
        } else {
          ReaderContext binding=new ReaderContext();
          binding.m=currentEntity;
          binding.G=property;
          binding.v=ResolveAlias(typeName);
          pendingBindings.Add(binding);
        }
      }
    }
 
    /// <summary>
    /// Sets efi, then recurses into the BaseType found in the first schema that has it. Each call
    /// overwrites efi, so the property ends up pointing at the last ancestor reached.
    /// </summary>
    private void BindComplexType(ComplexTypeInfo complexType,PropertyInfo property,EntityDescriptor entity) {
      property.efi=complexType;
      if (!StringUtil.xf(complexType.c)) {
        ComplexTypeInfo baseType=null;
        foreach(FeedContext schema in serviceModel.x) {
          if (schema.Containers.ContainsKey(complexType.c)) {
            baseType=schema.Containers.D(complexType.c);
            break;
          }
        }
        if (baseType!=null) { this.BindComplexType(baseType,property,entity); }
      }
    }
 
    /// <summary>
    /// Drops a namespace prefix up to the first colon: "edmx:Edmx" gives "Edmx", and a name without
    /// a colon is returned unchanged.
    /// </summary>
    private string StripPrefix(string name) {
      if (name.IndexOf(':')!=-1) {
        return StringSlicer.t(name,name.IndexOf(':')+1);
      } else {
        return name;
      }
    }
 
    /// <summary>
    /// End of input has no effect here; FinalizeModel must be called separately.
    /// </summary>
    public void OnDocumentEnd() {}
  }
}
