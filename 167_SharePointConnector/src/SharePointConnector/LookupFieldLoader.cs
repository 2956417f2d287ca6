/*
 * Builds, per table, a map from column key to FieldDescriptor. It sends one fields feed request,
 * and ProcessField handles each field that comes back. With entity names on, fields of several
 * lists arrive in one feed and are grouped by their APITableName; a group is handed to pages
 * whenever that name changes. Otherwise every field is paired with the context's TableName. After
 * the request, LinkDependentLookups gives each dependent lookup column the key of the lookup
 * column that lists it. FieldDescriptor holds the shared column attributes, LookupFieldDescriptor
 * adds lookup details, and DependentLookupFieldDescriptor adds the source column.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Linq;
using System.Runtime.Remoting.Messaging;
namespace SharePointConnector {
    internal class LookupFieldLoader: IResponseHandler {
        readonly bool useEntityName;
        string tableName;
        /// <summary>
        /// pages pairs each table name with that table's field map. fields is the map ProcessField
        /// is filling at the moment.
        /// </summary>
        readonly MessageTable<string, MessageTable<string, FieldDescriptor>> pages = new MessageTable<string, MessageTable<string, FieldDescriptor>>();
        MessageTable<string, FieldDescriptor> fields = new MessageTable<string, FieldDescriptor>();

        /// <summary>
        /// All loading runs inside the constructor, and GetFieldsByTable then returns the pages
        /// table filled there.
        /// </summary>
        public LookupFieldLoader(IRequestContext context, PropertyBag request, string url, bool entityNames) {
            useEntityName = entityNames;
            LoadFields(context, request, url);
        }

        public MessageTable<string,MessageTable<string, FieldDescriptor>> GetFieldsByTable() {
            return pages;
        }

        void LoadFields(IRequestContext context, PropertyBag request, string url) {
        // fieldRequest is a fresh bag from the context, filled from request through
        // ODataHelper.Sc. It then gets the fields URL and the repeat and aggregate paths.
        PropertyBag fieldRequest = context.hP();
        ODataHelper.Sc(request, fieldRequest, false);
        fieldRequest.bl("url", url);
        fieldRequest.bl("urltype", "fields");
        // In entity mode the repeat path is the outer feed entry, and field properties sit in the
        // inline feed beneath it. Otherwise each entry's own properties form one field.
        fieldRequest.bl("repeatpath", useEntityName ? "/feed/entry" : "/feed/entry/content/properties/");
        // DependentLookupInternalNames is aggregated under its own name. ProcessField reads it
        // from each field bag and gives it to ParseDependentIds.
        fieldRequest.bl("aggregate:path",  (useEntityName ? "/feed/entry/link/inline/feed/entry/content/properties/" : "/feed/entry/content/properties/") + "DependentLookupInternalNames");
        fieldRequest.bl("aggregate:name", "DependentLookupInternalNames");

        // Entity mode maps each inline property by name and maps the outer entry's Title to
        // APITableName. ProcessField uses APITableName to tell which list a field belongs to.
        if(useEntityName) {
          fieldRequest.bl("subrepeatxpath", "/feed/entry/link/inline/feed/entry/content/properties/");
          fieldRequest.bl("other:getallrepeatelementtags", "false");
          AddElementMaps(fieldRequest);
        }

        context.Re(new FeedRequest(), fieldRequest, this);

        // bind any incoming entity names.
        tableName = useEntityName ? tableName : ODataHelper.Pf(context.YY("TableName"));
        pages.S(tableName, fields);
        LinkDependentLookups();


      }

      /// <summary>
      /// For each table, finds lookup descriptors that carry dependent ids. It passes the lookup's
      /// own key to SetLookupSource on each entry under one of those ids in the same table. Entries
      /// that are not DependentLookupFieldDescriptor are skipped.
      /// </summary>
      void LinkDependentLookups() {
        PropertyEnumerator tables = pages.U();
        while(tables.gu()) {
          string table = (string)tables.gA();
          MessageTable<string, FieldDescriptor> tableFields = pages.S(table);
          PropertyEnumerator names = tableFields.U();
          while(names.gu()) {
            string name = (string)names.gA();
            FieldDescriptor field = tableFields.S(name);
            if (field is LookupFieldDescriptor) {
              LookupFieldDescriptor lookup = (LookupFieldDescriptor)field;
              ColumnList<string> dependentIds = lookup.GetDependentIds();
              // The id list is null for descriptors that never had SetDependentIds called, such as
              // the StringId and dependent ones. A list whose Ds count is zero is skipped the same
              // way.
              if (dependentIds == null || dependentIds.Ds() == 0) {
                continue;
              }
              ColumnEnumerator2<string> enumerator = dependentIds.I();
              try {
                while(enumerator.MoveNext()) {
                  string dependentName = enumerator.get_Current();
                  FieldDescriptor dependent = tableFields.S(dependentName);
                  if (dependent is DependentLookupFieldDescriptor) {
                    DependentLookupFieldDescriptor dependentLookup = (DependentLookupFieldDescriptor)dependent;
                    dependentLookup.SetLookupSource(name);
                  }
                }
              }
              finally {
                if ((enumerator != null)) {
                  ((IDisposable)enumerator).Dispose();
                }
              }
            }
          }
        }
      }

        /// <summary>
        /// Adds one elementmap path/name pair per listed property under the inline feed, taking
        /// each next slot index from vw. The final slot maps the outer entry's Title to
        /// APITableName.
        /// </summary>
        void AddElementMaps(PropertyBag request) {
          string [] names = {"Title", "EntityPropertyName", "LookupField", "LookupList", "Description", "Hidden", "FromBaseType", "Filterable","FieldTypeKind", "ReadOnlyField", "TypeAsString", "IsDependentLookup"};
          int index = request.vw("elementmap:path");
          foreach(string name in names) {
            request.wO("elementmap:path", "/feed/entry/link/inline/feed/entry/content/properties/"+name, index);
            request.wO("elementmap:name", name, index);
            index = request.vw("elementmap:path");
          }

          request.wO("elementmap:path", "/feed/entry/content/properties/Title", index);
          request.wO("elementmap:name", "APITableName", index);
      }

        /// <summary>
        /// Turns one field bag into one or more descriptor entries keyed from EntityPropertyName.
        /// Lookup and taxonomy fields get an "Id" key, and kind 20 adds a "StringId" key. Kind 11
        /// and kind 31 get dotted sub-column keys, and other fields get a single key.
        /// </summary>
        public void ProcessField(PropertyBag field) {
          if(useEntityName) {
          // special check for grouping metadata directly from the feed for entities. (multiple rows in the feed).
          string apiTableName = ODataHelper.Pf(field.vR("APITableName"));
            // A new group starts only when APITableName passes the hY check negatively and differs
            // from tableName. Before fields is replaced, the finished group goes to pages. On the
            // first change tableName is null, so nothing is passed. For example, fields from lists
            // A, A, B start A, then hand A over and start B; B is handed over in LoadFields.
            if(!(ODataHelper.hY(apiTableName) || apiTableName.Equals(tableName))) {
                          if(tableName != null) {
                              pages.S(tableName, fields);
                          }
                          tableName = apiTableName;
                          fields = new MessageTable<string, FieldDescriptor>();
                        }
          }
          string title = field.vR("Title");
          string propertyName = field.vR("EntityPropertyName");
          string desc = ODataHelper.KI(field.vR("Description"), title);
          string fieldKind = field.vR("FieldTypeKind");
          string dependentNames = field.vR("DependentLookupInternalNames");
          bool isLookup = !ODataHelper.hY(field.vR("LookupList"));
          bool isDependent = ODataHelper.Kj(field.vR("IsDependentLookup"), false);
          bool hidden = ODataHelper.Kj(field.vR("Hidden"), false);
          bool fromBaseType = ODataHelper.Kj(field.vR("FromBaseType"), false);
          bool filterable = ODataHelper.Kj(field.vR("filterable"), false);
          bool readOnly = IsReadOnlyField(field, propertyName, fieldKind);
          bool isTaxonomyField = ODataHelper.Ko(field.vR("TypeAsString"), "TaxonomyFieldType");
          // look up colunmn.
          
          if(isLookup || isTaxonomyField) {
            string lookupField = field.vR("LookupField");
            bool multi = ODataHelper.Pu(field.vR("TypeAsString"), "Multi", true);
            // Kind 20 is "User" in MapColumnType. It gets an extra descriptor whose name ends in
            // "StringId", and RequiresIdLookup tests for that suffix with Pu to exclude it.
            if(ODataHelper.Ko(fieldKind, "20")) {

              fields.S(propertyName + "StringId", new LookupFieldDescriptor(new FieldDescriptor(title + "StringId", desc, hidden, fromBaseType, filterable, readOnly), fieldKind, lookupField, multi));
            }
            LookupFieldDescriptor lookup = new LookupFieldDescriptor(new FieldDescriptor(title, desc, hidden, fromBaseType, filterable, readOnly), fieldKind, lookupField, multi);
            // Dependent lookups are stored under propertyName + "Id". That is the same key shape
            // ParseDependentIds produces, which is how LinkDependentLookups finds them.
            if(isDependent) { 
              fields.S(propertyName + "Id", new DependentLookupFieldDescriptor(lookup));
            }
            else {
              ColumnList<string> dependentIds = ParseDependentIds(dependentNames);

              lookup.SetDependentIds(dependentIds);
              fields.S(propertyName + "Id", lookup);
            }
          }
          else {
            // Kind 11 is "url" in MapColumnType and is split into two columns, keyed with a dot
            // and named with an underscore. For example, property "Link" titled "Link" gives keys
            // "Link.Url" and "Link.Description" with names "Link_Url" and "Link_Description".
            if(ODataHelper.Ko(fieldKind, "11")) {
            // URL type- special set of columns
              fields.S(propertyName + ".Url", new FieldDescriptor(title + "_Url", desc, hidden, fromBaseType, filterable, readOnly));
              fields.S(propertyName + ".Description", new FieldDescriptor(title + "_Description", desc, hidden, fromBaseType, filterable, readOnly));
            }
            else if(ODataHelper.Ko(fieldKind, "31")) {
              fields.S(propertyName + ".Altitude", new FieldDescriptor(title + "_Altitude", desc, hidden, fromBaseType, filterable, readOnly));
              fields.S(propertyName + ".Latitude", new FieldDescriptor(title + "_Latitude", desc, hidden, fromBaseType, filterable, readOnly));
              fields.S(propertyName + ".Longitude", new FieldDescriptor(title + "_Longitude", desc, hidden, fromBaseType, filterable, readOnly));
              fields.S(propertyName + ".Measure", new FieldDescriptor(title + "_Measure", desc, hidden, fromBaseType, filterable, readOnly));

            }
            else if (isTaxonomyField) {
              fields.S(propertyName + ".Label", new FieldDescriptor(title + "_Label", desc, hidden, fromBaseType, filterable, readOnly));
              fields.S(propertyName + ".TermGuid", new FieldDescriptor(title + "_TermGuid", desc, hidden, fromBaseType, filterable, readOnly));
              fields.S(propertyName + ".WssId", new FieldDescriptor(title + "_WssId", desc, hidden, fromBaseType, filterable, readOnly));
            }
            else {
                           // Any other field keeps one entry keyed by its property name and named
                           // by its title.
                           fields.S(propertyName, new FieldDescriptor(title, desc, hidden, fromBaseType, filterable, readOnly));
                        }
                }
        }

    /// <summary>
    /// Appends "Id" to each piece ListSplitter yields through W and f. For example, pieces
    /// "CityName" and "Zip" give "CityNameId" and "ZipId", which match the keys dependent lookups
    /// are stored under. When the hY check on names passes, an empty list is returned rather than
    /// null.
    /// </summary>
    ColumnList<string> ParseDependentIds(string names) {
      ColumnList<string> ids = new ColumnList<string>();
      if(ODataHelper.hY(names)) {
        return ids;
      }
      ListSplitter splitter = new ListSplitter();
      splitter.C(names);
      splitter.U();
      for(int i = 0; i < splitter.W(); i++) {
        ids.Add(splitter.f(i) + "Id");
      }
      return ids;
    }

        /// <summary>
        /// The ReadOnlyField flag is forced to true for kinds 31, 33 and 34. Otherwise, a property
        /// name matching "id" under Ko is forced to false.
        /// </summary>
        bool IsReadOnlyField(PropertyBag field, string propertyName, string fieldKind) {
            bool readOnly = ODataHelper.Kj(field.vR("ReadOnlyField"), false);
          if(ODataHelper.Kd(readOnlyKinds, fieldKind)) {
            readOnly = true;
          }
          else if(ODataHelper.Ko(propertyName, "id")) {
            readOnly = false;
          }
          return readOnly;
    }
        static string[] readOnlyKinds = new string[] {"31", "33", "34"};
    }

    /// <summary>
    /// Holds the column attributes shared by all descriptor kinds. Every field is readonly and set
    /// once in the constructor.
    /// </summary>
    internal class FieldDescriptor {
        public FieldDescriptor(string name, string description, bool hidden, bool fromBaseType, bool filterable, bool readOnly) {
            this.name = name;
            this.description = description;
            this.hidden = hidden;
            this.fromBaseType = fromBaseType;
            this.filterable = filterable;
            this.readOnly = readOnly;
        }
        public string GetName() {
            return name;
        }
        public string GetDescription() {
            return description;
        }
        public bool IsHidden() {
            return hidden;
        }
        public bool IsFromBaseType() {
            return fromBaseType;
        }
        public bool IsFilterable() {
            return filterable;
        }
        public bool IsReadOnly() {
            return this.readOnly;
        }
        readonly string name;
        readonly string description;
        readonly bool hidden;
        readonly bool fromBaseType;
        readonly bool filterable;
        readonly bool readOnly;
}

    internal class LookupFieldDescriptor: FieldDescriptor {
        readonly string lookupField;
        ColumnList<string> dependentIds;
        readonly string fieldType;
        readonly bool multiValued;

        /// <summary>
        /// Copies every attribute from the given descriptor, so callers build a plain
        /// FieldDescriptor first and then wrap it.
        /// </summary>
        public LookupFieldDescriptor(FieldDescriptor field, string fieldType, string lookupField, bool multiValued): base(field.GetName(), field.GetDescription(), field.IsHidden(), field.IsFromBaseType(), field.IsFilterable(), field.IsReadOnly()) {
            this.fieldType = fieldType;
            this.lookupField = lookupField;
            this.multiValued = multiValued;
        }
        /// <summary>
        /// This IsReadOnly hides the inherited one and returns the lookup field name as a string. A
        /// call through a FieldDescriptor reference still reaches the inherited flag, which is why
        /// DependentLookupFieldDescriptor casts when it needs the flag.
        /// </summary>
        public new string IsReadOnly() {
            return lookupField;
        }

        /// <summary>
        /// True for kind 7 ("Lookup" in MapColumnType), or for kind 20 names that fail the Pu
        /// "StringId" check, and only when the field is not from the base type. For example, kind
        /// 20 "Author" with fromBaseType false gives true, while "AuthorStringId" gives false.
        /// </summary>
        public bool RequiresIdLookup() {
            return ((ODataHelper.Ko(fieldType, "7") || (ODataHelper.Ko(fieldType, "20") && !ODataHelper.Pu(GetName(), "StringId", true))) && !IsFromBaseType());
        }

        public bool IsUserLookup() {
            return ODataHelper.Ko(fieldType, "20");
        }

        public bool IsMultiValued() {
            return multiValued;
        }

        public string GetFieldType() {
            return fieldType;
        }

        public ColumnList<string> GetDependentIds() {
            return dependentIds;
        }

        public void SetDependentIds(ColumnList<string> ids) {
            dependentIds = ids;
        }
    }

    internal class DependentLookupFieldDescriptor: LookupFieldDescriptor {
        string lookupSource;
        /// <summary>
        /// The cast reaches the inherited read-only flag, while the uncast IsReadOnly supplies the
        /// lookup field name. Dependent ids are not copied, so GetDependentIds returns null here.
        /// </summary>
        public DependentLookupFieldDescriptor(LookupFieldDescriptor lookup): base(new FieldDescriptor(lookup.GetName(), lookup.GetDescription(), lookup.IsHidden(), lookup.IsFromBaseType(), lookup.IsFilterable(), ((FieldDescriptor)lookup).IsReadOnly()), lookup.GetFieldType(), lookup.IsReadOnly(), lookup.IsMultiValued()) {
        }

        public void SetLookupSource(string source) {
            lookupSource = source;
        }

        public string GetLookupSource() {
            return lookupSource;
        }
    }
}
