/*
 * Turns row-shaped records into SOAP record XML and runs the resulting commands in batches,
 * storing their outcome in temporary tables. A schema tree of ConfigNode and ListConfigNode
 * entries, found by LoadTable and linked by ResolveChildReferences, guides the path lookups.
 * SetColumnValue grows a model tree for each record from column paths, and BuildNodeXml,
 * BuildRecordXmlFromXPath and the custom-field builders render trees and values as indented XML
 * text. Initialize must run first, because most methods read the Session, RequestRecord and
 * ConnectionSettings it sets. ExecuteBatch, LoadColumnList and CollectAggregateColumns clear
 * QueryResults before their commands and read it afterwards, while the static CookieCache is
 * shared by every instance.
 */
namespace NetSuiteConnector {
    using System;
    internal class NetSuiteQueryProcessor {
        /// <summary>
        /// Sets up the shared state the other methods read. Session is the given context,
        /// RequestRecord comes from context.ot(), and ConnectionSettings is the "_connection" entry
        /// of the language service. ValueHelper.mF and ConnectionFactory.I are called with the new
        /// RequestRecord before any setting is read.
        /// </summary>
        protected internal void Initialize(RequestContext context) {
            Session = context;
            RequestRecord = context.ot();
            ValueHelper.mF(Session.Vz(), RequestRecord, false);
            ConnectionFactory.I(context, RequestRecord);
            ILanguageService languageService = (ILanguageService)Session.oc("language.service");
            ConnectionSettings = languageService.ou("_connection");
            // The maximumRequestRetries setting is read only when ValueHelper.sR does not flag it,
            // and the current MaxRetries of 2 goes to ValueHelper.P as the fallback.
            if (!ValueHelper.sR(ConnectionSettings.nQ("maximumRequestRetries"))) {
                MaxRetries = ValueHelper.P(ConnectionSettings.nQ("maximumRequestRetries"), MaxRetries);
            }
            // Schema definitions are fetched for the configured version and sandbox flag. When C()
            // on the returned map gives 0, RequestRecord is typed "SearchDate" and a
            // GetNativeListValues command is loaded through the session with it. This
            // SchemaImporter uses the constructor without the session, unlike the one in LoadTable
            // and the ones in ResolveChildReferences.
            if (new SchemaImporter(ConnectionSettings.nQ("version"), ValueHelper.I(ConnectionSettings.nQ("usesandbox"), false)).GetPortUrl().C() == 0) {
                RequestRecord.bu("type", "SearchDate");
                ((IRecordLoader)Session).Mo(new GetNativeListValues(), RequestRecord);
            }
        }
        /// <summary>
        /// Writes message through FileLogger for logFile, unless ValueHelper.sR flags the path.
        /// </summary>
        public void LogError(RequestContext context, string message, string logFile) {
            if (!ValueHelper.sR(logFile)) {
                FileLogger.r(logFile).j(2, message);
            }
        }
        /// <summary>
        /// Starts the retry chain at attempt 0, so a command is tried at most MaxRetries + 1 times.
        /// </summary>
        protected internal void Execute(IConnectorCommand command, RequestContext context, SearchRecord request, IRecordResultHandler handler) {
            ExecuteWithRetry(command, context, request, handler, 0);
        }
        /// <summary>
        /// Each attempt takes a session token from the static CookieCache, puts it on the request
        /// under "cookies" and loads the command through the context. A SOAP fault whose text
        /// begins with the SESSION_TIMED_OUT code is retried while attempt is below MaxRetries and
        /// ValueHelper.sR does not flag the token: the token goes back through ReturnSession and
        /// the method recurses with attempt + 1. With MaxRetries at 2 the attempts are 0, 1 and 2,
        /// so a third timeout is rethrown. Any other fault is rethrown at once.
        /// </summary>
        private void ExecuteWithRetry(IConnectorCommand command, RequestContext context, SearchRecord request, IRecordResultHandler handler, int attempt) {
            // Starts as an empty string, so the finally block has a value to pass to
            // ClearSessionInUse even when AcquireSessionToken throws.
            string cookies = "";
            try {
                cookies = CookieCache.AcquireSessionToken(context, request);
                request.bu("cookies", cookies);
                ((IRecordLoader)context).un(command, request, handler);
            } catch (SoapFaultException ex) {
                string message = ValueHelper.FU(ex);
                if (message.StartsWith("Error Code: SESSION_TIMED_OUT") && attempt < MaxRetries && !ValueHelper.sR(cookies)) {
                    CookieCache.ReturnSession(cookies);
                    ExecuteWithRetry(command, context, request, handler, attempt + 1);
                } else {
                    throw ex;
                }
            } finally {
                // Runs for every attempt, including one that fails and then recurses or rethrows,
                // so each attempt passes its own token to ClearSessionInUse.
                CookieCache.ClearSessionInUse(cookies);
            }
            // Reached only when no exception leaves the try block. That happens after a first-try
            // success, or after the catch returned from a successful retry; in the second case the
            // recursive call has already run this same step.
            request.nl("cookies");
        }
        /// <summary>
        /// Finds the list definition whose child is a Record and whose name matches tableName, and
        /// throws when there is none. The enumerator is taken and walked under TypeDefinitionLock
        /// because the definitions are shared.
        /// </summary>
        protected internal ConfigNode LoadTable(string tableName) {
            // A new SchemaImporter is built on each call from the session, the configured version
            // and the sandbox flag. The map it returns is walked here, and ResolveChildReferences
            // consults the same kind of map by key.
            ColumnMap definitions = new SchemaImporter(Session, ConnectionSettings.nQ("version"), ValueHelper.I(ConnectionSettings.nQ("usesandbox"), false)).GetPortUrl();
            ConfigNode table = null;
            IEnumerator2 keys;
            lock (SchemaImporter.TypeDefinitionLock) {
                keys = definitions.I();
            while (keys.nl()) {
                string key = (string)keys.nc();
                ConfigNode node = (ConfigNode)definitions.e(key);
                // An entry counts as a table only if it is a ListConfigNode and its Child has the
                // qualifier "Record". The first such entry whose qualifier matches tableName
                // through StringHelper.X ends the search.
                if (node.Child != null && node.Child.Qualifier.Equals("Record")) {
                    if (node is ListConfigNode) {
                        if (StringHelper.X(tableName, node.Qualifier)) {
                            table = node;
                            break;
                        }
                    }
                }
            }
            }
            if (table == null) {
                throw ErrorFactory.I("Core", "The {0} table is not defined.", tableName);
            }
            ListConfigNode listNode = (ListConfigNode)table;
            // Child links are set in place on the shared definition nodes. Later calls find them
            // already set and skip the lookup for those nodes, but still recurse through them.
            ResolveChildReferences(listNode.QueryMap);
            ConfigNode result = table;
            return result;
        }
        /// <summary>
        /// Links each node that has a Key but no Child to the definition stored under its Prefix
        /// and Key joined by one space. For example, a node with Prefix p and Key k is linked to
        /// the entry under "p k". The method then recurses into the header and query maps of each
        /// list on the node's chain of Child links, and into the node's own maps when the node is
        /// itself a list, so nested definitions are linked as well.
        /// </summary>
        private void ResolveChildReferences(ColumnList nodes) {
            for (int index = 0; index < nodes.I(); index++) {
                ConfigNode node = (ConfigNode)nodes.P(index);
                // Two SchemaImporter instances are created for each linked node: one for the key
                // check and one for the fetch. Both get the same session, version and sandbox
                // arguments.
                if (node.Child == null && !ValueHelper.sR(node.Key) && new SchemaImporter(Session, ConnectionSettings.nQ("version"), ValueHelper.I(ConnectionSettings.nQ("usesandbox"), false)).GetPortUrl().ContainsKey(node.Prefix + " " + node.Key)) {
                    node.Child = (ConfigNode)new SchemaImporter(Session, ConnectionSettings.nQ("version"), ValueHelper.I(ConnectionSettings.nQ("usesandbox"), false)).GetPortUrl().e(node.Prefix + " " + node.Key);
                }
                ConfigNode current = node;
                // Follows Child links only while each one is a ListConfigNode; a child that is not
                // a list ends the walk and is not descended.
                while (current.Child != null && current.Child is ListConfigNode) {
                    ListConfigNode childList = (ListConfigNode)current.Child;
                    ResolveChildReferences(childList.HeaderMap);
                    ResolveChildReferences(childList.QueryMap);
                    current = childList;
                }
                if (node is ListConfigNode) {
                    ListConfigNode listNode = (ListConfigNode)node;
                    ResolveChildReferences(listNode.HeaderMap);
                    ResolveChildReferences(listNode.QueryMap);
                }
            }
        }
        /// <summary>
        /// Each name is compared with string.CompareTo, which is culture-sensitive, against the
        /// entries placed so far. At the first entry the name sorts before, the name and that
        /// position go to sorted.P; a name that sorts before none of them is added at the end. A
        /// name equal to an existing one is placed after it, so equal names keep their input order.
        /// The work grows with the square of the count.
        /// </summary>
        private ColumnList SortNames(string[] names) {
            ColumnList sorted = new ColumnList();
            for (int index = 0; index < names.Length; index++) {
                string name = names[index];
                bool inserted = false;
                for (int position = 0; position < sorted.I(); position++) {
                    string existing = (string)sorted.P(position);
                    if (name.CompareTo(existing) < 0) {
                        sorted.P(name, position);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted) sorted.Add(name);
            }
            ColumnList result = sorted;
            return result;
        }
        /// <summary>
        /// Builds the model tree for one record. The table model is copied into a new
        /// ListConfigNode. The record's field names from record.np(), ordered by SortNames, are
        /// matched against the columns map, and each matched column's values are placed with
        /// SetColumnValue along the comma-separated path in its InternalColumnName. Columns whose
        /// internal name ValueHelper.sR flags are skipped.
        /// </summary>
        protected internal ConfigNode BuildTableModel(SearchRecord record, ColumnMap columns, ConfigNode tableModel) {
            ConfigNode model = new ListConfigNode();
            tableModel.CopyTo(model);
            string[] names = record.np();
            ColumnList sortedNames = SortNames(names);
            for (int index = 0; index < sortedNames.I(); index++) {
                if (columns.ContainsKey(sortedNames.P(index))) {
                    SearchRecord column = (SearchRecord)columns.e(sortedNames.P(index));
                    string columnName = column.nQ("ColumnName");
                    string valueName = ValueHelper.sU(columnName);
                    string internalName = column.nQ("InternalColumnName");
                    if (ValueHelper.sR(internalName)) {
                        continue;
                    }
                    string[] parts = StringHelper.r(internalName, ",");
                    string path = internalName;
                    string remainder = "";
                    string candidate = "";
                    bool found = false;
                    int part;
                    // Grows the path one comma-separated part at a time and stops at the first
                    // prefix for which HasValidPath returns true. That result is the custom-field
                    // flag of the prefix's last segment. HasValidPath throws for some prefixes the
                    // schema cannot follow, and that exception also ends this method.
                    for (part = 0; part < parts.Length; part++) {
                        if (candidate.Length > 0) candidate += ",";
                        candidate += parts[part];
                        if (HasValidPath(candidate, tableModel)) {
                            found = true;
                            path = candidate;
                            // StringHelper.L is given internalName and path.Length, which is the
                            // offset of the comma that follows the prefix.
                            if (path.Length < internalName.Length) {
                                remainder = StringHelper.L(internalName, path.Length);
                            }
                            break;
                        }
                    }
                    // For a flagged prefix, each value occurrence gets its own path, with "#" and
                    // the 1-based occurrence number after the prefix. For example, prefix "a,b"
                    // and the second value give "a,b#2" followed by the remainder, so
                    // SetColumnValue keeps the occurrences apart as separate nodes. Otherwise only
                    // occurrence 0 is written, along the plain internal name.
                    if (found) {
                        int occurrence;
                        for (occurrence = 0; occurrence < record.nF(valueName); occurrence++) {
                            string indexedPath = path + "#" + (occurrence + 1) + remainder;
                            SetColumnValue(model, tableModel, StringHelper.r(indexedPath, ","), record.bd(valueName, occurrence), column.nQ("internaltype"));
                        }
                    } else {
                        SetColumnValue(model, tableModel, StringHelper.r(internalName, ","), record.bd(valueName, 0), column.nQ("internaltype"));
                    }
                }
            }
            ConfigNode result = model;
            return result;
        }
        /// <summary>
        /// Stores each prebuilt list fragment in the record under the customFieldListName of the
        /// first list column, at the index equal to its position in values. Nothing is written
        /// unless both values.a() and customColumns.I() are above zero.
        /// </summary>
        protected internal void SetCustomFieldNames(SearchRecord record, TypedList<string> values, ColumnList customColumns) {
            if (values.a() > 0 && customColumns.I() > 0) {
                SearchRecord column = (SearchRecord)customColumns.P(0);
                string listName = column.nQ("customFieldListName");
                for (int index = 0; index < values.a(); index++) {
                    record.ui(listName, values.m(index), index);
                }
            }
        }
        /// <summary>
        /// Produces one fragment per value occurrence. maxCount is the highest value count among
        /// the list columns, and each fragment from BuildCustomFieldList uses that occurrence, a
        /// twelve-space indent and no wrapper, with a line break in front. For example, columns
        /// with 2 and 3 values give three fragments, and the third holds only the column that has a
        /// third value.
        /// </summary>
        protected internal TypedList<string> BuildColumnNames(SearchRecord record, ColumnList customColumns, string prefix) {
            TypedList<string> lists = new TypedList<string>();
            int maxCount = 0;
            for (int index = 0; index < customColumns.I(); index++) {
                string valueName = ValueHelper.sU(((SearchRecord)customColumns.P(index)).nQ("columnname"));
                if (record.nF(valueName) > maxCount) maxCount = record.nF(valueName);
            }
            for (int occurrence = 0; occurrence < maxCount; occurrence++) {
                lists.Add("\r\n" + BuildCustomFieldList(record, customColumns, prefix, occurrence, "            ", false));
            }
            TypedList<string> result = lists;
            return result;
        }
        /// <summary>
        /// Renders the first value of each custom column as a complete list element: occurrence 0,
        /// an eight-space indent, and wrapper tags named with prefix.
        /// </summary>
        protected internal string BuildCustomFieldXml(SearchRecord record, ColumnList customColumns, string prefix) {
            return BuildCustomFieldList(record, customColumns, prefix, 0, "        ", true);
        }
        /// <summary>
        /// Writes one platformCore:customField for each column that has more than occurrence
        /// values, with the xsi:type chosen from the column's internaltype. Select and multi-select
        /// columns are not written in place: they are merged into the references map by field name
        /// and emitted after the scalar fields by AppendReferenceFields. With writeList set, the
        /// output is wrapped in a prefix:customFieldList element, which is closed only if the
        /// builder holds content.
        /// </summary>
        protected internal string BuildCustomFieldList(SearchRecord record, ColumnList customColumns, string prefix, int occurrence, string indent, bool writeList) {
            ColumnMap references = new ColumnMap();
            XmlStringBuilder builder = new XmlStringBuilder();
            for (int index = 0; index < customColumns.I(); index++) {
                SearchRecord column = (SearchRecord)customColumns.P(index);
                string columnName = column.nQ("ColumnName");
                string valueName = ValueHelper.sU(columnName);
                // The occurrence works as a row index shared by all columns, so columns with fewer
                // values drop out of later fragments.
                if (record.nF(valueName) > occurrence) {
                    string internalName = column.nQ("InternalColumnName");
                    string dataType = column.nQ("SystemDataType");
                    string value = record.bd(valueName, occurrence);
                    // Values are rewritten according to SystemDataType. Booleans become "true" or
                    // "false", with false as the fallback. A datetime goes through
                    // DateFormatter.q(...).O() and gets a trailing Z. A date is formatted as a day
                    // with T00:00:00 added. The date test is the else branch of the datetime test,
                    // so a datetime value is formatted only once.
                    if (StringHelper.X(dataType, "boolean")) {
                        value = ValueHelper.I(value, false) ? "true" : "false";
                    }
                    if (StringHelper.X(dataType, "datetime")) {
                        string format = "yyyy-MM-dd'T'HH:mm:ss";
                        DateFormatter date = DateFormatter.q(value).O();
                        value = date.qk(format) + "Z";
                    } else if (StringHelper.X(dataType, "date")) {
                        string format = "yyyy-MM-dd";
                        DateFormatter date = DateFormatter.q(value);
                        value = date.qk(format) + "T00:00:00";
                    }
                    // The wrapper opens before the first column that reaches this point, even when
                    // that column then writes nothing, such as a select column whose value
                    // ValueHelper.sR flags.
                    if (builder.K() == 0 && writeList) {
                        builder.Gu(indent + "<" + prefix + ":customFieldList>\r\n");
                    }
                    string refType = "";
                    string internalType = column.nQ("internaltype");
                    // Select-type columns with a bare internal name get ",name" appended, so the
                    // value is stored as the name part of the reference. For example, "f" becomes
                    // "f,name", which AddReferenceValue splits into field "f" and property "name".
                    if (internalType.Equals("_listRecord") || internalType.Equals("_document") || internalType.Equals("_image")) {
                        refType = "SelectCustomFieldRef";
                        if (internalName.IndexOf(',') == -1 && internalName.IndexOf('.') == -1) {
                            internalName += ",name";
                        }
                        if (!ValueHelper.sR(value)) {
                            AddReferenceValue(internalName, references, value, column.nQ("internalid"), refType);
                        }
                    } else if (internalType.Equals("_multipleSelect")) {
                        refType = "MultiSelectCustomFieldRef";
                        if (internalName.IndexOf(',') == -1 && internalName.IndexOf('.') == -1) {
                            internalName += ",name";
                        }
                        if (!ValueHelper.sR(value)) {
                            AddReferenceValue(internalName, references, value, column.nQ("internalid"), refType);
                        }
                    } else {
                        // The scalar internal types map to the Date, Double, Boolean and Long
                        // references, and any other type is a string reference. A string reference
                        // is written even when ValueHelper.sR flags the value; the other types are
                        // left out in that case.
                        if (internalType.Equals("_datetime") || internalType.Equals("_date") || internalType.Equals("_timeOfDay")) {
                            refType = "DateCustomFieldRef";
                        } else if (internalType.Equals("_currency") || internalType.Equals("_decimalNumber") || internalType.Equals("_percent")) {
                            refType = "DoubleCustomFieldRef";
                        } else if (internalType.Equals("_checkBox")) {
                            refType = "BooleanCustomFieldRef";
                        } else if (internalType.Equals("_integerNumber")) {
                            refType = "LongCustomFieldRef";
                        } else {
                            refType = "StringCustomFieldRef";
                        }
                        if (refType.Equals("StringCustomFieldRef") || !ValueHelper.sR(value)) {
                            builder.Gu(string.Format(indent + "  <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.nQ("internalid"), refType, ValueHelper.si(value)));
                        }
                    }
                }
            }
            // Reference fields are appended after the loop, one level deeper, so inside the
            // wrapper they follow the scalar custom fields.
            AppendReferenceFields(references, builder, indent + "  ");
            if (builder.K() > 0 && writeList) {
                builder.Gu(indent + "</" + prefix + ":customFieldList>\r\n");
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Emits one customField element for each collected reference. Suffix supplies the internal
        /// id and Path the reference type; AddReferenceValue stored both when it created the
        /// reference. A multi-select reference writes one value element per entry in Children, and
        /// any other reference writes its own parts as a single value.
        /// </summary>
        private void AppendReferenceFields(ColumnMap references, XmlStringBuilder builder, string indent) {
            IEnumerator2 keys = references.I();
            while (keys.nl()) {
                ConfigNode2 reference = (ConfigNode2)references.e(keys.nc());
                builder.Gu(string.Format(indent + "<platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n", reference.Suffix, reference.Path));
                if (reference.Path.Equals("MultiSelectCustomFieldRef")) {
                    for (int index = 0; index < reference.Children.a(); index++) {
                        AppendReferenceValue(builder, reference.Children.m(index), indent);
                    }
                } else {
                    AppendReferenceValue(builder, reference, indent);
                }
                builder.Gu(indent + "</platformCore:customField>\r\n");
            }
        }
        private void AppendReferenceValue(XmlStringBuilder builder, ConfigNode2 reference, string indent) {
            // Kind, Prefix, Value and Description carry internalId, externalId, type and name.
            // typeId is written only when a type is present.
            string internalId = !reference.Kind.Equals("") ? "platformCore:internalId=\"" + EscapeAttribute(reference.Kind) + "\" " : "";
            string externalId = !reference.Prefix.Equals("") ? "platformCore:externalId=\"" + EscapeAttribute(reference.Prefix) + "\" " : "";
            string typeId = !reference.Value.Equals("") ? "platformCore:typeId=\"" + EscapeAttribute(reference.Value) + "\" " : "";
            string name = !reference.Description.Equals("") ? "<platformCore:name>" + ValueHelper.si(reference.Description) + "</platformCore:name>" : "";
            builder.Gu(string.Format(indent + "  <platformCore:value {0}{1}{2}>{3}</platformCore:value>\r\n", internalId, externalId, typeId, name));
        }
        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, double quotes and apostrophes with
        /// XML entities, so the result can sit inside a double-quoted attribute. A null input gives
        /// null back.
        /// </summary>
        private static string EscapeAttribute(string value) {
            return System.Security.SecurityElement.Escape(value);
        }
        /// <summary>
        /// Produces one platformMsgs:record element per input record. Columns are split three ways:
        /// custom columns that name a customfieldlistname go through the list fragment path, other
        /// custom columns go through BuildCustomFieldXml, and standard columns are keyed by
        /// lower-cased columnname for BuildTableModel. All models and custom-field texts are built
        /// first, then rendered in a second loop that shares one namespace map across records.
        /// </summary>
        protected internal ColumnList BuildRecordXml(ColumnList columns, ConfigNode tableModel, ColumnList records, string namespaceUri, string internalId) {
            ColumnList recordsXml = new ColumnList();
            ColumnList models = new ColumnList();
            ColumnList customXml = new ColumnList();
            ColumnList customColumns = new ColumnList();
            ColumnList listColumns = new ColumnList();
            ColumnMap standardColumns = new ColumnMap();
            for (int index = 0; index < columns.I(); index++) {
                SearchRecord column = (SearchRecord)columns.P(index);
                if (ValueHelper.I(column.nQ("iscustom"), false)) {
                    if (!ValueHelper.sR(column.nQ("customfieldlistname"))) {
                        listColumns.Add(column);
                    } else {
                        customColumns.Add(column);
                    }
                } else {
                    standardColumns.Y(column.nQ("columnname").ToLower(), column);
                }
            }
            for (int index = 0; index < records.I(); index++) {
                SearchRecord record = (SearchRecord)records.P(index);
                // The list fragments are written back into the record before BuildTableModel runs,
                // so the record already carries them when its field names are read.
                TypedList<string> lists = BuildColumnNames(record, listColumns, tableModel.Width);
                SetCustomFieldNames(record, lists, listColumns);
                ConfigNode model = BuildTableModel(record, standardColumns, tableModel);
                string customFields = BuildCustomFieldXml(record, customColumns, model.Width);
                // Qualifiers are cut at '#' here, after SetColumnValue used the marked names to
                // keep occurrences apart.
                StripNamespacePrefixes(model);
                models.Add(model);
                customXml.Add(customFields);
            }
            ColumnMap namespaces = new ColumnMap();
            // The three platform prefixes are registered for the configured version up front, so
            // child elements do not declare them again.
            namespaces.Y("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", ConnectionSettings.nQ("version")));
            namespaces.Y("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", ConnectionSettings.nQ("version")));
            namespaces.Y("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", ConnectionSettings.nQ("version")));
            for (int index = 0; index < models.I(); index++) {
                XmlStringBuilder fields = new XmlStringBuilder();
                ConfigNode model = (ConfigNode)models.P(index);
                string customFields = (string)customXml.P(index);
                // The model's own prefix and Header are added to the shared map, because the
                // record element declares that prefix itself. The entry stays in the map for the
                // later records.
                namespaces.Y(model.Width, model.Header);
                string attributes = "";
                if (model is ListConfigNode) {
                    ListConfigNode listModel = (ListConfigNode)model;
                    for (int child = 0; child < listModel.QueryMap.I(); child++) {
                        fields.Gu(BuildNodeXml((ConfigNode)listModel.QueryMap.P(child), "        ", namespaces, true));
                    }
                    // Header entries of the model that ValueHelper.sR does not flag become
                    // platformCore attributes on the record element, escaped with EscapeAttribute.
                    // Query entries become the child elements built by BuildNodeXml.
                    for (int child = 0; child < listModel.HeaderMap.I(); child++) {
                        ConfigNode attribute = (ConfigNode)listModel.HeaderMap.P(child);
                        if (!ValueHelper.sR(attribute.Limit)) {
                            attributes = attributes + " platformCore:" + attribute.Qualifier + "=\"" + EscapeAttribute(attribute.Limit) + "\"";
                        }
                    }
                }
                // The internal id comes from the session's "internalid" value first and falls back
                // to the internalId argument. When both are flagged by ValueHelper.sR, the
                // attribute is left out.
                string idAttribute = !ValueHelper.sR(Session.oS("internalid")) ? "internalId=\"" + EscapeAttribute(Session.oS("internalid")) + "\"" : "";
                if (idAttribute.Equals("") && !ValueHelper.sR(internalId)) {
                    idAttribute = "internalId=\"" + EscapeAttribute(internalId) + "\"";
                }
                string recordXml = "";
                // The xsi:type pairs the model's prefix with the table model's qualifier. The same
                // prefix is declared with namespaceUri, not with the model's Header. The standard
                // fields come before the custom-field text.
                recordXml = string.Format("      <platformMsgs:record {0} xsi:type=\"{1}:{2}\" xmlns:{3}=\"{4}\"{5}>\r\n{6}{7}      </platformMsgs:record>\r\n", idAttribute, model.Width, tableModel.Qualifier, model.Width, namespaceUri, attributes, fields.ToString(), customFields.ToString());
                recordsXml.Add(recordXml);
            }
            ColumnList result = recordsXml;
            return result;
        }
        /// <summary>
        /// Renders one model node and its descendants as indented XML. When writeElement is false,
        /// the node's own tags are left out but its text or children are still produced. Numeric,
        /// boolean and dateTime nodes whose Limit is empty turn writeElement off, so no empty typed
        /// element is sent. The text comes from Limit; without it, the children are rendered two
        /// spaces deeper.
        /// </summary>
        private string BuildNodeXml(ConfigNode node, string indent, ColumnMap namespaces, bool writeElement) {
            ColumnList addedPrefixes = new ColumnList();
            XmlStringBuilder builder = new XmlStringBuilder();
            string prefix = node.Width;
            if (node.Unit.Equals("double") || node.Unit.Equals("int") || node.Unit.Equals("boolean") || node.Unit.Equals("long") || node.Unit.Equals("dateTime")) {
                if (node.Limit.Length == 0) writeElement = false;
            }
            if (writeElement) {
                // A prefix not yet in the map is declared on this element and noted in
                // addedPrefixes. The noted prefixes are passed to namespaces.w after the closing
                // tag is written.
                string declaration = GetNamespaceDeclaration(node, namespaces);
                if (declaration.Length > 0) {
                    addedPrefixes.Add(prefix);
                }
                string typeAttribute = "";
                // An xsi:type is added from RawText and Unit when ValueHelper.sR flags neither of
                // them and RawText is not "xsd", so types with that prefix get no explicit type
                // attribute.
                if (!ValueHelper.sR(node.Unit) && !ValueHelper.sR(node.RawText) && !node.RawText.Equals("xsd")) {
                    typeAttribute = typeAttribute + " xsi:type=\"" + node.RawText + ":" + node.Unit + "\"";
                }
                builder.Gu(indent + "<" + prefix + ":" + node.Qualifier + declaration + typeAttribute);
                builder.Gu(BuildAttributes(node, namespaces, addedPrefixes));
                builder.Gu(">");
            }
            if (node.Limit.Length > 0) {
                // Limit is escaped with ValueHelper.si, except on nodes that SetColumnValue marked
                // CustomFieldOptional for the "aggregate" internal type. Their Limit is written
                // unescaped, as prebuilt XML, and is followed by the indent for the closing tag.
                if (!node.CustomFieldOptional) {
                    builder.Gu(ValueHelper.si(node.Limit));
                } else {
                    builder.Gu(node.Limit + indent);
                }
            } else {
                bool hasChildren = false;
                // Children come from two places, in this order: the node's own query map when the
                // node is a list, then the query map of its Child list. A line break comes before
                // the first child of each group.
                if (node is ListConfigNode) {
                    ListConfigNode listNode = (ListConfigNode)node;
                    for (int index = 0; index < listNode.QueryMap.I(); index++) {
                        if (index == 0) {
                            builder.Gu("\r\n");
                        }
                        builder.Gu(BuildNodeXml((ConfigNode)listNode.QueryMap.P(index), "  " + indent, namespaces, true));
                        hasChildren = true;
                    }
                }
                if (node.Child != null && node.Child is ListConfigNode) {
                    ListConfigNode listNode = (ListConfigNode)node.Child;
                    for (int index = 0; index < listNode.QueryMap.I(); index++) {
                        if (index == 0) {
                            builder.Gu("\r\n");
                        }
                        builder.Gu(BuildNodeXml((ConfigNode)listNode.QueryMap.P(index), "  " + indent, namespaces, true));
                        hasChildren = true;
                    }
                }
                // The indent before the closing tag is added only when an element was opened and
                // children were written, so a leaf element closes on the same line.
                if (writeElement && hasChildren) {
                    builder.Gu(indent);
                }
            }
            if (writeElement) builder.Gu("</" + prefix + ":" + node.Qualifier + ">\r\n");
            for (int index = 0; index < addedPrefixes.I(); index++) {
                namespaces.w(addedPrefixes.P(index));
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Collects attributes from the Child chain first and then from the node's own header map,
        /// so the attributes of a linked type come before the node's own. Each header entry that
        /// ValueHelper.sR does not flag is written with its own prefix. When the map lacks that
        /// prefix, it is declared through GetNamespaceDeclaration and noted in addedPrefixes for
        /// the caller.
        /// </summary>
        private string BuildAttributes(ConfigNode node, ColumnMap namespaces, ColumnList addedPrefixes) {
            XmlStringBuilder builder = new XmlStringBuilder();
            if (node.Child != null) {
                builder.Gu(BuildAttributes(node.Child, namespaces, addedPrefixes));
            }
            if (node is ListConfigNode) {
                ListConfigNode listNode = (ListConfigNode)node;
                for (int index = 0; index < listNode.HeaderMap.I(); index++) {
                    ConfigNode attribute = (ConfigNode)listNode.HeaderMap.P(index);
                    if (!ValueHelper.sR(attribute.Limit)) {
                        if (!namespaces.ContainsKey(attribute.Width)) {
                            builder.Gu(GetNamespaceDeclaration(attribute, namespaces));
                            addedPrefixes.Add(attribute.Width);
                        }
                        builder.Gu(" " + attribute.Width + ":" + attribute.Qualifier + "=\"" + EscapeAttribute(attribute.Limit) + "\"");
                    }
                }
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Passes the prefix and Header URI to namespaces.Y and returns an xmlns declaration only
        /// when the map did not yet contain the prefix. Otherwise it returns an empty string, which
        /// callers use to decide whether to note the prefix. A prefix that is already present keeps
        /// the first URI seen for it, even if this node's Header differs.
        /// </summary>
        private string GetNamespaceDeclaration(ConfigNode node, ColumnMap namespaces) {
            string uri = node.Header;
            string prefix = node.Width;
            string declaration = "";
            if (!namespaces.ContainsKey(prefix)) {
                namespaces.Y(prefix, uri);
                declaration = " xmlns:" + prefix + "=\"" + uri + "\"";
            }
            string result = declaration;
            return result;
        }
        /// <summary>
        /// A qualifier with a '#' after its first character is cut with StringHelper.s(name, 0,
        /// index of '#'). The same step is applied recursively to header entries, query entries and
        /// the Child link, so a whole model tree is processed.
        /// </summary>
        protected internal void StripNamespacePrefixes(ConfigNode node) {
            if (node.Qualifier.IndexOf('#') > 0) {
                string name = node.Qualifier;
                node.Qualifier = StringHelper.s(name, 0, name.IndexOf('#'));
            }
            if (node is ListConfigNode) {
                ListConfigNode listNode = (ListConfigNode)node;
                for (int index = 0; index < listNode.HeaderMap.I(); index++) {
                    StripNamespacePrefixes((ConfigNode)listNode.HeaderMap.P(index));
                }
                for (int index = 0; index < listNode.QueryMap.I(); index++) {
                    StripNamespacePrefixes((ConfigNode)listNode.QueryMap.P(index));
                }
            }
            if (node.Child != null) {
                StripNamespacePrefixes(node.Child);
            }
        }
        /// <summary>
        /// Builds one platformInsert record element per input record. For each column with a value,
        /// a standard column whose internal name has no '_', '.' or ',' becomes a plain element. A
        /// standard column with such a path is merged into references and later written as one
        /// element carrying id, external id, type and name parts. Custom columns go into a
        /// customFieldList with the same type mapping as BuildCustomFieldList. CustomRecord records
        /// also get a recType element built from recordTypeId and recordTypeName.
        /// </summary>
        protected internal ColumnList BuildInsertRecords(ColumnList columns, string recordType, string namespaceUri, string recordTypeName, string recordTypeId, SearchRecord[] records) {
            ColumnList results = new ColumnList();
            for (int recordIndex = 0; recordIndex < records.Length; recordIndex++) {
                ColumnMap references = new ColumnMap();
                ColumnMap customReferences = new ColumnMap();
                XmlStringBuilder fields = new XmlStringBuilder();
                XmlStringBuilder customFields = new XmlStringBuilder();
                SearchRecord record = records[recordIndex];
                string idAttribute = !ValueHelper.sR(record.nQ("internalid")) ? "internalId=\"" + EscapeAttribute(record.nQ("internalid")) + "\"" : "";
                for (int index = 0; index < columns.I(); index++) {
                    SearchRecord column = (SearchRecord)columns.P(index);
                    string columnName = column.nQ("ColumnName");
                    // The test is only against null, so a column whose value is an empty string is
                    // still processed.
                    if (record.nQ(ValueHelper.sU(columnName)) != null) {
                        string value = record.nQ(ValueHelper.sU(columnName));
                        string dataType = column.nQ("SystemDataType");
                        string internalName = column.nQ("InternalColumnName");
                        if (StringHelper.X(dataType, "boolean")) {
                            value = ValueHelper.I(value, false) ? "true" : "false";
                        }
                        if (StringHelper.X(dataType, "datetime")) {
                            string format = "yyyy-MM-dd'T'HH:mm:ss";
                            DateFormatter date = DateFormatter.q(value).O();
                            value = date.qk(format) + "Z";
                        } else if (StringHelper.X(dataType, "date")) {
                            string format = "yyyy-MM-dd";
                            DateFormatter date = DateFormatter.q(value);
                            value = date.qk(format) + "T00:00:00";
                        }
                        // Standard reference paths are stored with an empty internal id and
                        // reference type. For example, "entity.internalid" lands as the Kind of
                        // the reference for field "entity", and is written later as that element's
                        // internalId attribute.
                        if (!ValueHelper.I(column.nQ("iscustom"), false)) {
                            if (internalName.IndexOf('_') == -1 && internalName.IndexOf('.') == -1 && internalName.IndexOf(',') == -1) {
                                fields.Gu(string.Format("        <platformInsert:{0}>{1}</platformInsert:{0}>\r\n", internalName, ValueHelper.si(value)));
                            } else {
                                AddReferenceValue(internalName, references, value, "", "");
                            }
                        } else {
                            // The custom list wrapper opens at the first custom column that has a
                            // value, whether or not that column ends up writing a field.
                            if (customFields.K() == 0) {
                                customFields.Gu("        <platformInsert:customFieldList>\r\n");
                            }
                            string refType = "";
                            string internalType = column.nQ("internaltype");
                            if (internalType.Equals("_listRecord") || internalType.Equals("_document") || internalType.Equals("_image")) {
                                refType = "SelectCustomFieldRef";
                                if (internalName.IndexOf(',') == -1 && internalName.IndexOf('.') == -1) {
                                    internalName += ",name";
                                }
                                if (!ValueHelper.sR(value)) {
                                    AddReferenceValue(internalName, customReferences, value, column.nQ("internalid"), refType);
                                }
                            } else if (internalType.Equals("_multipleSelect")) {
                                refType = "MultiSelectCustomFieldRef";
                                if (internalName.IndexOf(',') == -1 && internalName.IndexOf('.') == -1) {
                                    internalName += ",name";
                                }
                                if (!ValueHelper.sR(value)) {
                                    AddReferenceValue(internalName, customReferences, value, column.nQ("internalid"), refType);
                                }
                            } else {
                                if (internalType.Equals("_datetime") || internalType.Equals("_date") || internalType.Equals("_timeOfDay")) {
                                    refType = "DateCustomFieldRef";
                                } else if (internalType.Equals("_currency") || internalType.Equals("_decimalNumber") || internalType.Equals("_percent")) {
                                    refType = "DoubleCustomFieldRef";
                                } else if (internalType.Equals("_checkBox")) {
                                    refType = "BooleanCustomFieldRef";
                                } else if (internalType.Equals("_integerNumber")) {
                                    refType = "LongCustomFieldRef";
                                } else {
                                    refType = "StringCustomFieldRef";
                                }
                                if (refType.Equals("StringCustomFieldRef") || !ValueHelper.sR(value)) {
                                    customFields.Gu(string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.nQ("internalid"), refType, ValueHelper.si(value)));
                                }
                            }
                        }
                    }
                }
                // Custom reference fields are flushed into the wrapper before it closes. Then the
                // standard references are written into the field list.
                AppendReferenceFields(customReferences, customFields, "          ");
                if (customFields.K() > 0) {
                    customFields.Gu("        </platformInsert:customFieldList>\r\n");
                }
                IEnumerator2 keys = references.I();
                while (keys.nl()) {
                    ConfigNode2 reference = (ConfigNode2)references.e(keys.nc());
                    string internalIdAttribute = !reference.Kind.Equals("") ? "platformCore:internalId=\"" + EscapeAttribute(reference.Kind) + "\" " : "";
                    string externalIdAttribute = !reference.Prefix.Equals("") ? "platformCore:externalId=\"" + EscapeAttribute(reference.Prefix) + "\" " : "";
                    // Here the type part is written as platformCore:type, while
                    // AppendReferenceValue writes platformCore:typeId for custom fields.
                    string typeAttribute = !reference.Value.Equals("") ? "platformCore:type=\"" + EscapeAttribute(reference.Value) + "\" " : "";
                    string nameElement = !reference.Description.Equals("") ? "<platformCore:name>" + ValueHelper.si(reference.Description) + "</platformCore:name>" : "";
                    fields.Gu(string.Format("        <platformInsert:{0} {1}{2}{3}>{4}</platformInsert:{0}>\r\n", reference.Name, internalIdAttribute, externalIdAttribute, typeAttribute, nameElement));
                }
                string recordXml = "";
                // Every record element declares platformInsert with namespaceUri and uses
                // recordType as its xsi:type. The CustomRecord form adds the recType element
                // before the fields.
                if (!recordType.Equals("CustomRecord")) {
                    recordXml = string.Format("      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n{3}{4}      </platformMsgs:record>\r\n", idAttribute, recordType, namespaceUri, fields.ToString(), customFields.ToString());
                } else {
                    recordXml = string.Format("      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n        <platformInsert:recType internalId=\"{3}\"><platformCore:name>{4}</platformCore:name></platformInsert:recType>\r\n{5}{6}      </platformMsgs:record>\r\n", idAttribute, recordType, namespaceUri, recordTypeId, recordTypeName, fields.ToString(), customFields.ToString());
                }
                results.Add(recordXml);
            }
            ColumnList result = results;
            return result;
        }
        /// <summary>
        /// Parses a reference path and stores one part of the value. A path may hold one '.' or one
        /// ',', but not both and not two of either; anything else throws the column error. The text
        /// before the separator is the field name and the text after it is the property. For
        /// example, "f.externalid" and "f,name" both update the reference for field "f", filling
        /// Prefix and Description. The reference is created on first use with the given internal id
        /// and reference type, and later calls for the same field reuse it without changing those
        /// two.
        /// </summary>
        private void AddReferenceValue(string path, ColumnMap references, string value, string internalId, string refType) {
            if (path.IndexOf('.') != -1 && path.IndexOf('.') != path.LastIndexOf('.')) {
                throw ErrorFactory.I("Core", "Error when reading information about the columns.");
            }
            if (path.IndexOf(',') != -1 && path.IndexOf(',') != path.LastIndexOf(',')) {
                throw ErrorFactory.I("Core", "Error when reading information about the columns.");
            }
            if (path.IndexOf(',') > -1 && path.IndexOf('.') > -1) {
                throw ErrorFactory.I("Core", "Error when reading information about the columns.");
            }
            string fieldName = path;
            string property = "";
            if (path.IndexOf('.') > -1) {
                fieldName = StringHelper.s(path, 0, path.IndexOf('.'));
                property = StringHelper.L(path, path.IndexOf('.') + 1);
            } else if (path.IndexOf(',') > -1) {
                // The comma split uses the last comma. The earlier checks allow only one comma, so
                // the first and last comma are the same.
                fieldName = StringHelper.s(fieldName, 0, fieldName.LastIndexOf(','));
                property = StringHelper.L(path, path.LastIndexOf(',') + 1);
            }
            ConfigNode2 reference = null;
            if (references.ContainsKey(fieldName)) {
                reference = (ConfigNode2)references.e(fieldName);
            } else {
                reference = new ConfigNode2();
                reference.Name = fieldName;
                reference.Suffix = internalId;
                reference.Path = refType;
                references.Y(fieldName, reference);
            }
            // The property picks the slot: name goes to Description, type or typeid to Value,
            // externalid to Prefix and internalid to Kind. The writers read these slots back as
            // attributes and as the name element.
            bool isName = StringHelper.X(property, "name");
            bool isType = StringHelper.X(property, "type") || StringHelper.X(property, "typeid");
            bool isExternalId = StringHelper.X(property, "externalid");
            bool isInternalId = StringHelper.X(property, "internalid");
            // A multi-select value is split by CsvSplitter on ',' and CRLF, and the first entry of
            // the result, itself a list, supplies the items. The first call creates one child per
            // item. Later calls fill only as many children as both lists have, so names "a,b,c"
            // followed by internal ids "1,2" leave the third child without an internal id. An
            // unknown property is ignored in this branch, while the single-reference branch throws
            // for it.
            if (reference.Path.Equals("MultiSelectCustomFieldRef")) {
                CsvSplitter splitter = new CsvSplitter(value, ",", "\r\n", false);
                ColumnList values = splitter.s();
                if (values.I() > 0) {
                    values = (ColumnList)values.P(0);
                    if (reference.Children.a() == 0) {
                        for (int index = 0; index < values.I(); index++) {
                            reference.Children.Add(new ConfigNode2());
                        }
                    }
                    int count = reference.Children.a() < values.I() ? reference.Children.a() : values.I();
                    for (int index = 0; index < count; index++) {
                        if (isName) {
                            reference.Children.m(index).Description = (string)values.P(index);
                        } else if (isType) {
                            reference.Children.m(index).Value = (string)values.P(index);
                        } else if (isExternalId) {
                            reference.Children.m(index).Prefix = (string)values.P(index);
                        } else if (isInternalId) {
                            reference.Children.m(index).Kind = (string)values.P(index);
                        }
                    }
                }
            } else {
                if (isName) {
                    reference.Description = value;
                } else if (isType) {
                    reference.Value = value;
                } else if (isExternalId) {
                    reference.Prefix = value;
                } else if (isInternalId) {
                    reference.Kind = value;
                } else {
                    throw ErrorFactory.I("Core", "Error when reading information about the columns.");
                }
            }
        }
        /// <summary>
        /// Places one value in the model tree by walking the schema and the model in step along the
        /// path. Each segment is looked up in the schema's query map, or in its header map while
        /// the path is in attribute mode. A missing segment moves both walkers into the linked
        /// Child list, copying that list into the model when the model has none yet, and retries
        /// the same segment. The matching model node is found or created under the current list and
        /// receives the converted value in Limit.
        /// </summary>
        protected internal void SetColumnValue(ConfigNode model, ConfigNode schema, string[] path, string value, string internalType) {
            ConfigNode node = new ConfigNode();
            bool isAttribute = false;
            // A path whose first segment is internalid or externalid, in any letter case, is in
            // attribute mode from its first segment.
            if (path[0].ToLower().Equals("internalid") || path[0].ToLower().Equals("externalid")) {
                isAttribute = true;
            }
            for (int index = 0; index < path.Length; index++) {
                string segment = path[index];
                // The occurrence marker is dropped only for schema matching. The model node name
                // further down keeps it, so each occurrence gets its own node.
                if (segment.IndexOf('#') > 0) {
                    segment = StringHelper.s(segment, 0, segment.IndexOf('#'));
                }
                if (schema is ListConfigNode && isAttribute) {
                    bool found = false;
                    ListConfigNode listNode = (ListConfigNode)schema;
                    for (int child = 0; child < listNode.HeaderMap.I(); child++) {
                        ConfigNode attribute = (ConfigNode)listNode.HeaderMap.P(child);
                        if (attribute.Qualifier.Equals(segment)) {
                            schema = attribute;
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        if (listNode.Child != null && listNode.Child is ListConfigNode) {
                            schema = listNode.Child;
                            if (model.Child != null) {
                                model = model.Child;
                            } else {
                                model.Child = new ListConfigNode();
                                listNode.Child.CopyTo(model.Child);
                                model = model.Child;
                            }
                            // Decrementing index makes the loop retry the same segment one level
                            // down, in the Child list. If that list lacks it too, the walk
                            // descends again, or throws once no list child remains.
                            index--;
                        } else {
                            throw ErrorFactory.I("Core", "Error when reading the table metadata.");
                        }
                        continue;
                    }
                } else if (schema is ListConfigNode) {
                    if (segment.IndexOf('.') > 0) {
                        segment = StringHelper.s(segment, 0, segment.IndexOf('.'));
                    }
                    bool found = false;
                    ListConfigNode listNode = (ListConfigNode)schema;
                    for (int child = 0; child < listNode.QueryMap.I(); child++) {
                        ConfigNode element = (ConfigNode)listNode.QueryMap.P(child);
                        if (element.Qualifier.Equals(segment)) {
                            schema = element;
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        if (listNode.Child != null && listNode.Child is ListConfigNode) {
                            schema = listNode.Child;
                            if (model.Child != null) {
                                model = model.Child;
                            } else {
                                model.Child = new ListConfigNode();
                                listNode.Child.CopyTo(model.Child);
                                model = model.Child;
                            }
                            index--;
                        } else {
                            // This branch raises a SoapFaultException with code "500", whereas the
                            // attribute branch raises the Core error from ErrorFactory.
                            throw new SoapFaultException("500", "Error when reading the table metadata.");
                        }
                        continue;
                    }
                }
                // The parent is the model itself when the model is a list, or otherwise its Child
                // list. When neither applies, nothing is looked up and node keeps the value it had
                // before.
                ListConfigNode parent = null;
                if (model is ListConfigNode) {
                    parent = (ListConfigNode)model;
                } else if (model.Child != null && model.Child is ListConfigNode) {
                    parent = (ListConfigNode)model.Child;
                }
                if (parent != null) {
                    node = new ConfigNode();
                    // For a segment with a '.', the lookup name is the part before the dot with
                    // any '#' marker added back. For example, "item.internalid#2" gives "item#2".
                    string name = path[index];
                    if (name.IndexOf('.') > 0) {
                        name = StringHelper.s(name, 0, name.IndexOf('.'));
                        if (path[index].IndexOf('#') > 0) {
                            name += path[index].Substring(path[index].IndexOf('#'));
                        }
                    }
                    for (int child = 0; child < parent.QueryMap.I(); child++) {
                        if (name.Equals(((ConfigNode)parent.QueryMap.P(child)).Qualifier)) {
                            node = (ConfigNode)parent.QueryMap.P(child);
                            break;
                        }
                    }
                    // A new node copies the schema node and takes the same kind: list, payload
                    // holder or plain node. It is named with the full path part, markers included,
                    // or with the stripped segment when the part contains a dot. It goes into the
                    // header map in attribute mode and into the query map otherwise.
                    if (ValueHelper.sR(node.Qualifier)) {
                        if (schema is ListConfigNode) {
                            node = new ListConfigNode();
                        } else if (schema is PayloadHolder) {
                            node = new PayloadHolder();
                        } else {
                            node = new ConfigNode();
                        }
                        schema.CopyTo(node);
                        if (path[index].IndexOf('.') == -1) {
                            node.Qualifier = path[index];
                        } else {
                            node.Qualifier = segment;
                        }
                        if (isAttribute) {
                            parent.HeaderMap.Add(node);
                        } else {
                            parent.QueryMap.Add(node);
                        }
                    }
                }
                // A list, or a node without a list Child, becomes the next model position. A plain
                // node with a list Child moves both walkers into that Child, so further segments
                // land in the linked type.
                if (node is ListConfigNode || node.Child == null || !(node.Child is ListConfigNode)) {
                    model = node;
                } else {
                    schema = schema.Child;
                    model = node.Child;
                }
                // A part such as "entity.internalid" is handled twice. First the element before
                // the dot is placed; then the part is replaced by the text after the dot, index is
                // decremented, and it is handled again as an attribute of that element. The
                // caller's array is changed in place.
                if (path[index].IndexOf('.') > 0) {
                    isAttribute = true;
                    path[index] = path[index].Substring(path[index].IndexOf('.') + 1);
                    index--;
                }
            }
            // The value is converted according to the Unit of the final model position, in the
            // same way as in the custom-field builders, and is then stored on the node that was
            // matched or created last.
            if (model.Unit.ToLower().Equals("boolean")) {
                value = ValueHelper.I(value, false) ? "true" : "false";
            }
            if (model.Unit.ToLower().Equals("datetime")) {
                string format = "yyyy-MM-dd'T'HH:mm:ss";
                DateFormatter date = DateFormatter.q(value).O();
                value = date.qk(format) + "Z";
            } else if (model.Unit.ToLower().Equals("date")) {
                string format = "yyyy-MM-dd";
                DateFormatter date = DateFormatter.q(value);
                value = date.qk(format) + "T00:00:00";
            }
            // Aggregate columns are flagged CustomFieldOptional, so BuildNodeXml writes their
            // value without escaping.
            if (internalType.Equals("aggregate")) {
                node.CustomFieldOptional = true;
            }
            node.Limit = value;
        }
        /// <summary>
        /// Follows the comma-separated path through the schema. It returns whether the element
        /// matched by the last segment has a CustomFieldName that ValueHelper.sR does not flag and
        /// that is not "1". The flag is reset for each segment, so earlier segments do not count. A
        /// segment with a dot first moves to the named element, unless the schema already has that
        /// name, and then to the attribute in the header map. The method throws when the walk
        /// reaches a node that is not a list and the segment is not the final, matching one. An
        /// unmatched segment inside a list leaves the schema where it was.
        /// </summary>
        protected internal bool HasValidPath(string path, ConfigNode schema) {
            string[] segments = StringHelper.r(path, ",");
            bool isCustom = false;
            for (int index = 0; index < segments.Length; index++) {
                isCustom = false;
                string segment = segments[index];
                bool hasAttribute = false;
                if (segments[index].IndexOf('.') > 0) {
                    hasAttribute = true;
                }
                if (schema is ListConfigNode) {
                    ListConfigNode listNode = (ListConfigNode)schema;
                    if (!hasAttribute) {
                        for (int child = 0; child < listNode.QueryMap.I(); child++) {
                            ConfigNode element = (ConfigNode)listNode.QueryMap.P(child);
                            if (element.Qualifier.Equals(segment)) {
                                if (!ValueHelper.sR(element.CustomFieldName) && !element.CustomFieldName.Equals("1")) {
                                    isCustom = true;
                                }
                                if (element is ListConfigNode) {
                                    schema = element;
                                } else if (element.Child != null && element.Child is ListConfigNode) {
                                    schema = element.Child;
                                } else {
                                    schema = element;
                                }
                                break;
                            }
                        }
                    } else {
                        string elementName = StringHelper.s(segment, 0, segment.IndexOf('.'));
                        if (!schema.Qualifier.Equals(elementName)) {
                            // This search has no break, so when several query entries share the
                            // name, the last one decides the schema and the custom flag.
                            for (int child = 0; child < listNode.QueryMap.I(); child++) {
                                ConfigNode element = (ConfigNode)listNode.QueryMap.P(child);
                                if (element.Qualifier.Equals(elementName)) {
                                    schema = element;
                                    if (schema is ListConfigNode) {
                                        listNode = (ListConfigNode)schema;
                                    } else if (schema.Child != null && schema.Child is ListConfigNode) {
                                        listNode = (ListConfigNode)schema.Child;
                                    }
                                    if (!ValueHelper.sR(element.CustomFieldName) && !element.CustomFieldName.Equals("1")) {
                                        isCustom = true;
                                    }
                                }
                            }
                        }
                        string attributeName = StringHelper.s(segment, segment.IndexOf('.') + 1, segment.Length);
                        for (int child = 0; child < listNode.HeaderMap.I(); child++) {
                            ConfigNode attribute = (ConfigNode)listNode.HeaderMap.P(child);
                            if (attribute.Qualifier.Equals(attributeName)) {
                                schema = attribute;
                                break;
                            }
                        }
                    }
                } else if (schema.Qualifier.Equals(segment) && index == segments.Length - 1) {} else {
                    throw ErrorFactory.I("Core", "A valid path could not be determined given the table model.");
                }
            }
            bool result = isCustom;
            return result;
        }
        /// <summary>
        /// Returns true for custom columns that name a customfieldlistname. Otherwise it walks
        /// internalcolumnname the way HasValidPath walks element segments and returns true when it
        /// meets an element whose CustomFieldName is not flagged by ValueHelper.sR and is not "1".
        /// It throws the same path error and stops as soon as the result is true.
        /// </summary>
        protected internal bool IsColumnInModel(SearchRecord column, ConfigNode schema) {
            bool inModel = false;
            bool isCustom = ValueHelper.I(column.nQ("iscustom"), false);
            if (isCustom && !ValueHelper.sR(column.nQ("customfieldlistname"))) {
                inModel = true;
            }
            string internalName = column.nQ("internalcolumnname");
            string[] segments = StringHelper.r(internalName, ",");
            for (int index = 0; index < segments.Length && !inModel; index++) {
                string segment = segments[index];
                bool hasAttribute = false;
                if (segments[index].IndexOf('.') > 0) {
                    hasAttribute = true;
                }
                if (schema is ListConfigNode) {
                    ListConfigNode listNode = (ListConfigNode)schema;
                    if (!hasAttribute) {
                        for (int child = 0; child < listNode.QueryMap.I() && !inModel; child++) {
                            ConfigNode element = (ConfigNode)listNode.QueryMap.P(child);
                            if (element.Qualifier.Equals(segment)) {
                                if (!ValueHelper.sR(element.CustomFieldName) && !element.CustomFieldName.Equals("1")) {
                                    inModel = true;
                                    break;
                                }
                                if (element is ListConfigNode) {
                                    schema = element;
                                } else if (element.Child != null && element.Child is ListConfigNode) {
                                    schema = element.Child;
                                } else {
                                    schema = element;
                                }
                                break;
                            }
                        }
                    } else {
                        segment = StringHelper.s(segment, segment.IndexOf('.'), segment.Length);
                        for (int child = 0; child < listNode.HeaderMap.I(); child++) {
                            ConfigNode attribute = (ConfigNode)listNode.HeaderMap.P(child);
                            if (attribute.Qualifier.Equals(segment)) {
                                schema = attribute;
                                break;
                            }
                        }
                    }
                } else if (schema.Qualifier.Equals(segment) && index == segments.Length - 1) {} else {
                    throw ErrorFactory.I("Core", "A valid path could not be determined given the table model.");
                }
            }
            bool result = inModel;
            return result;
        }
        /// <summary>
        /// Rewrites the aggregate columns of each record in place as XML. For each aggregate column
        /// and value occurrence, the value is read with an XPathBuilder. Columns starting with
        /// aggregatePrefix are rendered against the node found by following their internal path.
        /// Row-shaped values are spread into per-field columns, and the custom field list aggregate
        /// is rendered against CustomFieldList. Any exception inside is reported as "The aggregate
        /// is not valid XML.", and record.bu receives null for each column whose clearValue stayed
        /// true.
        /// </summary>
        protected internal ColumnList BuildUpdateRecords(ColumnMap aggregates, SearchRecord[] records, ConfigNode tableModel, string aggregatePrefix) {
            ColumnList results = new ColumnList();
            ColumnMap namespaces = new ColumnMap();
            namespaces.Y("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", ConnectionSettings.nQ("version")));
            namespaces.Y("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", ConnectionSettings.nQ("version")));
            namespaces.Y("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", ConnectionSettings.nQ("version")));
            IEnumerator2 keys = aggregates.I();
            for (int recordIndex = 0; recordIndex < records.Length; recordIndex++) {
                SearchRecord record = records[recordIndex];
                // The enumerator is taken again for each record, so every record sees all the
                // aggregate columns.
                keys = aggregates.I();
                while (keys.nl()) {
                    bool clearValue = true;
                    string columnName = (string)keys.nc();
                    for (int occurrence = 0; occurrence < record.nF(columnName); occurrence++) {
                        XPathBuilder reader = new XPathBuilder();
                        reader.HW("ResolveXPathOnSet=false");
                        try {
                            string value = record.bd(columnName, occurrence);
                            // Occurrences flagged by ValueHelper.sR are skipped and leave
                            // clearValue unchanged.
                            if (ValueHelper.sR(value)) continue;
                            if (!ValueHelper.sR(aggregatePrefix) && columnName.ToLower().StartsWith(aggregatePrefix.ToLower())) {
                                reader.Hi(value);
                                reader.Hk("/[1]");
                                string internalPath = (string)aggregates.e(columnName);
                                string remaining = internalPath;
                                ConfigNode node = tableModel;
                                // The internal path is split on underscores and followed one name
                                // at a time with FindChildByName. For example, "a_b_c" looks up a,
                                // then b under it, then c. If an intermediate name is missing,
                                // null is handed to FindChildByName, and the exception that
                                // follows is reported as the aggregate error.
                                while (remaining.IndexOf('_') > -1) {
                                    string part = StringHelper.s(remaining, 0, remaining.IndexOf('_'));
                                    node = FindChildByName(node, part);
                                    remaining = StringHelper.L(remaining, remaining.IndexOf('_') + 1);
                                }
                                node = FindChildByName(node, remaining);
                                if (node != null) {
                                    string xml = BuildRecordXmlFromXPath(node, "            ", reader, false, namespaces, true);
                                    record.ui(columnName, xml, occurrence);
                                    clearValue = false;
                                }
                            } else {
                                // A value that begins with <Row> is wrapped in a <Top> element, so
                                // a sequence of rows is read under one root.
                                if (value.StartsWith("<Row>")) {
                                    value = "<Top>\r\n" + value + "\r\n</Top>";
                                }
                                reader.Hi(value);
                                reader.Hk("/[1]");
                                string elementName = "";
                                // The element name is the text of reader.O() after its first
                                // underscore, or all of it when it has none.
                                if (reader.O().IndexOf('_') > -1) {
                                    elementName = reader.O().Substring(reader.O().IndexOf('_') + 1);
                                } else {
                                    elementName = reader.O();
                                }
                                ConfigNode node = FindChildByName(tableModel, elementName);
                                // The row form applies when reader.q() is positive, reader.Z(0)
                                // lower-cased is "row", and a schema node was found. A list or
                                // Child list with exactly one query entry is replaced by that
                                // entry before the fields are matched.
                                if (reader.q() > 0 && "row".Equals(reader.Z(0).ToLower()) && node != null) {
                                    if (node is ListConfigNode && ((ListConfigNode)node).QueryMap.I() == 1) {
                                        node = (ConfigNode)((ListConfigNode)node).QueryMap.P(0);
                                    } else if (node.Child != null && node.Child is ListConfigNode && ((ListConfigNode)node.Child).QueryMap.I() == 1) {
                                        node = (ConfigNode)((ListConfigNode)node.Child).QueryMap.P(0);
                                    }
                                    for (int row = 0; row < reader.q(); row++) {
                                        reader.Hk("/[1]/[" + (row + 1) + "]");
                                        for (int field = 0; field < reader.q(); field++) {
                                            string fieldName = reader.Z(field);
                                            reader.Hk("/[1]/[" + (row + 1) + "]/" + fieldName);
                                            if (reader.q() == 0) {
                                                // Fields for which reader.q() is 0 are written to
                                                // column elementName, or to elementName_ plus the
                                                // text after the field's first underscore, at the
                                                // row's index. For example, field "x_city" under
                                                // element "E" goes to "E_city".
                                                string targetColumn = elementName;
                                                if (fieldName.IndexOf('_') > 0) {
                                                    targetColumn = elementName + "_" + StringHelper.L(fieldName, fieldName.IndexOf('_') + 1);
                                                }
                                                string fieldValue = reader.C();
                                                record.ui(targetColumn, ValueHelper.sp(fieldValue), row);
                                                // clearValue turns off when the lower-cased target
                                                // equals this aggregate key, because then the column
                                                // has been given new content.
                                                if (targetColumn.ToLower().Equals(columnName)) {
                                                    clearValue = false;
                                                }
                                            } else {
                                                // Other fields are rendered with
                                                // BuildRecordXmlFromXPath without escaping and
                                                // stored under elementName_fieldName plus the
                                                // aggregate postfix. A field name that already ends
                                                // with the postfix is trimmed first, so the postfix
                                                // is not doubled.
                                                if (!ValueHelper.sR(GetAggregatePostfix()) && fieldName.EndsWith(GetAggregatePostfix())) {
                                                    fieldName = StringHelper.s(fieldName, 0, fieldName.Length - GetAggregatePostfix().Length);
                                                }
                                                string xml = BuildRecordXmlFromXPath(FindChildByName(node, fieldName), "            ", reader, false, namespaces, false);
                                                record.ui(elementName + "_" + fieldName + GetAggregatePostfix(), xml, row);
                                                if ((elementName + "_" + fieldName + GetAggregatePostfix()).ToLower().Equals(columnName)) {
                                                    clearValue = false;
                                                }
                                            }
                                            reader.Hk("/[1]/[" + (row + 1) + "]");
                                        }
                                        reader.Hk("/[1]");
                                    }
                                } else if (columnName.Equals("customfieldlistaggregate")) {
                                    node = FindChildByName(tableModel, "CustomFieldList");
                                    if (node != null) {
                                        string xml = BuildRecordXmlFromXPath(node, "            ", reader, false, namespaces, false);
                                        record.ui(columnName, xml, 0);
                                        clearValue = false;
                                    }
                                }
                            }
                        } catch (System.Exception) {
                            throw ErrorFactory.I("Core", "The aggregate is not valid XML.");
                        }
                    }
                    if (clearValue) {
                        record.bu(columnName, null);
                    }
                }
                // record.bu is given internalid and its first value from record.bd, so a record
                // that gathered several id values is set from the first one.
                if (record.nF("internalid") > 0) {
                    record.bu("internalid", record.bd("internalid", 0));
                }
                results.Add(record);
            }
            ColumnList result = results;
            return result;
        }
        /// <summary>
        /// Renders the reader's current position against a schema node. With writeElement, the
        /// element gets an xsi:type, taken from the reader entry whose lower-cased name is type or
        /// else from the schema's RawText and Unit, plus the attributes matched by
        /// AppendXPathAttributes. A list node renders each reader child whose name the schema knows
        /// and turns unknown children named value into platformCore:value elements. A leaf writes
        /// its converted text. The Child link is rendered at the same indent without an element of
        /// its own.
        /// </summary>
        protected internal string BuildRecordXmlFromXPath(ConfigNode node, string indent, XPathBuilder reader, bool writeElement, ColumnMap namespaces, bool escape) {
            XmlStringBuilder builder = new XmlStringBuilder();
            ColumnList addedPrefixes = new ColumnList();
            bool hasContent = false;
            if (writeElement) {
                string attributes = "";
                for (int index = 0; index < reader.s(); index++) {
                    string attributeName = reader.m(index).ToLower();
                    if (attributeName.Equals("type")) {
                        attributes = attributes + " xsi:type=\"" + EscapeAttribute(reader.r(index)) + "\"";
                    }
                }
                if (attributes.Equals("") && !ValueHelper.sR(node.Unit) && !ValueHelper.sR(node.RawText) && !node.RawText.Equals("xsd")) {
                    attributes = attributes + " xsi:type=\"" + node.RawText + ":" + node.Unit + "\"";
                }
                string declaration = GetNamespaceDeclaration(node, namespaces);
                if (declaration.Length > 0) {
                    addedPrefixes.Add(node.Width);
                }
                builder.Gu(indent + "<" + node.Width + ":" + node.Qualifier + attributes);
                AppendXPathAttributes(node, reader, builder, namespaces, addedPrefixes);
            }
            if (node is ListConfigNode) {
                if (writeElement) {
                    builder.Gu(">\r\n");
                }
                for (int index = 0; index < reader.q(); index++) {
                    hasContent = true;
                    ConfigNode child = FindChildByName(node, reader.Z(index));
                    string currentPath = reader.I();
                    if (child != null) {
                        reader.Hk(reader.I() + "/[" + (index + 1) + "]");
                        builder.Gu(BuildRecordXmlFromXPath(child, "  " + indent, reader, true, namespaces, escape) + "\r\n");
                        reader.Hk(currentPath);
                    } else if (reader.Z(index).ToLower().Equals("value")) {
                        reader.Hk(reader.I() + "/[" + (index + 1) + "]");
                        string attributes = "";
                        for (int attribute = 0; attribute < reader.s(); attribute++) {
                            string attributeName = reader.m(attribute).ToLower();
                            if (attributeName.Equals("type")) {
                                attributes += " xsi:type=\"" + EscapeAttribute(reader.r(attribute)) + "\"";
                            } else if (attributeName.Equals("internalid")) {
                                attributes += " platformCore:internalId=\"" + EscapeAttribute(reader.r(attribute)) + "\"";
                            } else if (attributeName.Equals("typeid")) {
                                attributes += " platformCore:typeId=\"" + EscapeAttribute(reader.r(attribute)) + "\"";
                            } else if (attributeName.Equals("scriptid")) {
                                attributes += " platformCore:scriptId=\"" + EscapeAttribute(reader.r(attribute)) + "\"";
                            } else if (attributeName.Equals("externalid")) {
                                attributes += " platformCore:externalId=\"" + EscapeAttribute(reader.r(attribute)) + "\"";
                            }
                        }
                        // The escape flag applies here through ValueHelper.si. BuildUpdateRecords
                        // passes true for prefixed aggregate columns and false for row fields and
                        // the custom field list.
                        string text = (escape ? ValueHelper.si(reader.C()) : reader.C());
                        builder.Gu(indent + "  <platformCore:value" + attributes + ">" + text + "</platformCore:value>\r\n");
                        reader.Hk(currentPath);
                    }
                }
            } else {
                if (writeElement) {
                    builder.Gu(">");
                    string value = reader.C();
                    if (node.Unit.ToLower().Equals("boolean")) {
                        value = ValueHelper.I(value, false) ? "true" : "false";
                    }
                    if (node.Unit.ToLower().Equals("datetime")) {
                        string format = "yyyy-MM-dd'T'HH:mm:ss";
                        DateFormatter date = DateFormatter.q(value).O();
                        value = date.qk(format) + "Z";
                    } else if (node.Unit.ToLower().Equals("date")) {
                        string format = "yyyy-MM-dd";
                        DateFormatter date = DateFormatter.q(value);
                        value = date.qk(format) + "T00:00:00";
                    }
                    builder.Gu(value);
                }
            }
            // The Child chain adds its output inside the current element. Only non-empty output
            // marks the element as having content.
            if (node.Child != null) {
                string childXml = BuildRecordXmlFromXPath(node.Child, indent, reader, false, namespaces, escape);
                if (childXml.Length > 0) {
                    builder.Gu("\r\n" + childXml);
                    hasContent = true;
                }
            }
            // The indent before the closing tag is added only when nested content was written, so
            // a leaf element stays on one line.
            if (writeElement) {
                if (hasContent) {
                    builder.Gu(indent);
                }
                builder.Gu("</" + node.Width + ":" + node.Qualifier + ">");
            }
            for (int index = 0; index < addedPrefixes.I(); index++) {
                namespaces.w(addedPrefixes.P(index));
            }
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// For list nodes, each reader entry whose name FindChildByName resolves in the schema is
        /// written as an attribute with the resolved node's prefix and qualifier. A namespace
        /// declaration follows when that prefix is new. The same walk then repeats for the Child
        /// chain.
        /// </summary>
        private void AppendXPathAttributes(ConfigNode node, XPathBuilder reader, XmlStringBuilder builder, ColumnMap namespaces, ColumnList addedPrefixes) {
            if (node is ListConfigNode) {
                for (int index = 0; index < reader.s(); index++) {
                    ConfigNode attribute = FindChildByName(node, reader.m(index));
                    if (attribute != null) {
                        builder.Gu(" " + attribute.Width + ":" + attribute.Qualifier + "=\"" + EscapeAttribute(reader.r(index)) + "\"");
                        string declaration = GetNamespaceDeclaration(attribute, namespaces);
                        if (declaration.Length > 0) {
                            builder.Gu(declaration);
                            addedPrefixes.Add(attribute.Width);
                        }
                    }
                }
            }
            if (node.Child != null) {
                AppendXPathAttributes(node.Child, reader, builder, namespaces, addedPrefixes);
            }
        }
        /// <summary>
        /// Adds the columns of child tables behind aggregate columns that the records use, unless
        /// AggregateColumnMode lower-cased is "ignore". Only top-level aggregates count: names with
        /// an underscore after the first character and names ending in customfieldlistaggregate are
        /// skipped. For example, internal name "lines" on table "T" counts as used when
        /// record.nc("lines_*") returns a non-empty array for an insert or update record. The
        /// columns of "T_lines" are then loaded and appended, except those whose columnname is
        /// already listed.
        /// </summary>
        protected internal void CollectAggregateColumns(ColumnMap aggregates, string tableName, IRecordResultHandler handler, ColumnList columnNames, ColumnList columns, ColumnList insertRecords, ColumnList updateRecords) {
            string mode = ConnectionSettings.nQ("AggregateColumnMode");
            if (ValueHelper.sR(mode) || !mode.ToLower().Equals("ignore")) {
                for (IEnumerator2 keys = aggregates.I(); keys.nl(); ) {
                    string columnName = (string)keys.nc();
                    if (columnName.IndexOf('_') > 0 || columnName.ToLower().EndsWith("customfieldlistaggregate")) {
                        continue;
                    }
                    string internalName = (string)aggregates.e(columnName);
                    string pattern = internalName + "_*";
                    bool used = false;
                    if (insertRecords != null) {
                        for (int index = 0; index < insertRecords.I() && !used; index++) {
                            SearchRecord record = (SearchRecord)insertRecords.P(index);
                            if (record.nc(pattern).Length > 0) {
                                used = true;
                            }
                        }
                    }
                    if (updateRecords != null) {
                        for (int index = 0; index < updateRecords.I() && !used; index++) {
                            SearchRecord record = (SearchRecord)updateRecords.P(index);
                            if (record.nc(pattern).Length > 0) {
                                used = true;
                            }
                        }
                    }
                    if (used) {
                        string childTable = tableName + "_" + internalName;
                        // RequestRecord keeps the child table as query:table after this method
                        // returns. LoadColumnList sets that value again before its own query.
                        RequestRecord.bu("query:table", childTable);
                        // Clearing QueryResults before the command means only the rows reported
                        // during this call are read back. A failure while loading a child table is
                        // caught and adds no columns.
                        QueryResults.Clear();
                        try {
                            ((IRecordLoader)Session).un(new QueryRequest(), RequestRecord, handler);
                            for (int index = 0; index < QueryResults.I(); index++) {
                                SearchRecord column = (SearchRecord)QueryResults.P(index);
                                if (!columnNames.Contains(column.nQ("columnname"))) {
                                    columns.Add(QueryResults.P(index));
                                    columnNames.Add(column.nQ("columnname"));
                                }
                            }
                        } catch (System.Exception) {}
                    }
                }
            }
        }
        /// <summary>
        /// Sets query:table, clears QueryResults and runs a QueryRequest with RequestRecord, then
        /// reads the column rows from QueryResults. Every row is appended to columns and its
        /// columnname to columnNames. Aggregate columns also go into aggregates, keyed by the
        /// lower-cased ValueHelper.sU form of ColumnName and holding the ValueHelper.sU form of
        /// InternalColumnName; BuildUpdateRecords and CollectAggregateColumns read that map.
        /// </summary>
        protected internal void LoadColumnList(ColumnList columns, ColumnList columnNames, ColumnMap aggregates, IRecordResultHandler handler, string tableName) {
            RequestRecord.bu("query:table", tableName);
            QueryResults.Clear();
            ((IRecordLoader)Session).un(new QueryRequest(), RequestRecord, handler);
            for (int index = 0; index < QueryResults.I(); index++) {
                SearchRecord column = (SearchRecord)QueryResults.P(index);
                columns.Add(QueryResults.P(index));
                columnNames.Add(column.nQ("columnname"));
                if (column.nQ("internaltype").Equals("aggregate")) {
                    aggregates.Y(ValueHelper.sU(column.nQ("ColumnName")).ToLower(), ValueHelper.sU(column.nQ("InternalColumnName")));
                }
            }
        }
        /// <summary>
        /// Fetches the current rows of the given ids with one SELECT on [tableName] and groups
        /// them. A custom list selects fixed columns and folds every row into a single "customList"
        /// record. Other tables select [internalid] plus some of the columns, keep the first row
        /// for each internal id, and append the values of later rows with the same id.
        /// selectedColumns is filled along the way and decides which of those values are appended.
        /// </summary>
        protected internal ColumnMap BuildSearchQuery(ColumnList columns, ConfigNode tableModel, string tableName, ColumnList internalIds, ColumnList selectedColumns, IRecordResultHandler handler, string aggregatePrefix, bool isCustomList) {
            XmlStringBuilder selectList = new XmlStringBuilder();
            ColumnMap results = new ColumnMap();
            if (isCustomList) {
                selectList.Gu("valueId, value, isInactive");
                selectedColumns.Add("valueid");
                selectedColumns.Add("value");
                selectedColumns.Add("isinactive");
                selectedColumns.Add("abbreviation");
            } else {
                selectList.Gu("[internalid]");
                for (int index = 0; index < columns.I(); index++) {
                    SearchRecord column = (SearchRecord)columns.P(index);
                    bool isHidden = ValueHelper.I(column.nQ("ishidden"), false);
                    if (!isHidden) {
                        // Visible columns that IsColumnInModel accepts are recorded in
                        // selectedColumns, but only those whose name starts with aggregatePrefix
                        // are selected by name. Other visible columns are selected only when they
                        // are custom.
                        if (IsColumnInModel(column, tableModel)) {
                            string columnName = column.nQ("columnname");
                            selectedColumns.Add(ValueHelper.sU(columnName).ToLower());
                            if (columnName.ToLower().StartsWith(aggregatePrefix.ToLower())) {
                                selectList.Gu(",[" + columnName + "]");
                            }
                        } else {
                            if (ValueHelper.I(column.nQ("iscustom"), false)) {
                                selectList.Gu(",[" + column.nQ("columnname") + "]");
                            }
                        }
                    }
                }
            }
            SearchRecord listRecord = null;
            XmlStringBuilder whereClause = new XmlStringBuilder();
            // Ids are joined with OR into the WHERE clause, with single quotes doubled. For
            // example, ids 1 and a'b give " WHERE internalid='1' OR internalid='a''b'", and the
            // PushExactNetSuiteAggregates condition is then appended with AND. With no ids, that
            // condition forms the whole clause.
            for (int index = 0; index < internalIds.I(); index++) {
                if (whereClause.K() > 0) {
                    whereClause.Gu(" OR ");
                } else {
                    whereClause.Gu(" WHERE ");
                }
                whereClause.Gu("internalid='" + Convert.ToString(internalIds.P(index)).Replace("'", "''") + "'");
            }
            if (whereClause.K() > 0) {
                whereClause.Gu(" AND PushExactNetSuiteAggregates='true'");
            } else {
                whereClause.Gu(" WHERE PushExactNetSuiteAggregates='true'");
            }
            SearchRecord query = Session.ot();
            query.bu("query", "SELECT " + selectList.ToString() + " FROM [" + tableName + "]" + whereClause.ToString());
            // The statement runs through the session as a SearchOperation on a record from
            // Session.ot(), with an empty connection entry.
            query.bu("connection", "");
            SearchRecord[] rows = ((IRecordLoader)Session).Mo(new SearchOperation(), query);
            for (int index = 0; index < rows.Length; index++) {
                SearchRecord row = rows[index];
                if (isCustomList) {
                    if (results.C() == 0) {
                        listRecord = Session.ot();
                        results.Y("customList", listRecord);
                    }
                    // Names ending in "#" add a further occurrence of the field, as with "record#"
                    // in ExecuteBatch, so each row adds one value to valueid, value, isinactive
                    // and abbreviation.
                    listRecord.bu("valueid#", row.nQ("valueid"));
                    listRecord.bu("value#", row.nQ("value"));
                    listRecord.bu("isinactive#", row.nQ("isinactive"));
                    listRecord.bu("abbreviation#", row.nQ("abbreviation"));
                } else {
                    // A repeated internal id adds this row's selected columns, as new occurrences,
                    // to the first row stored for that id. The first row gets true through
                    // IRecordMarker.w and becomes the map entry.
                    if (results.ContainsKey(row.nQ("internalid"))) {
                        listRecord = (SearchRecord)results.e(row.nQ("internalid"));
                        string[] names = row.nc("*");
                        for (int name = 0; name < names.Length; name++) {
                            if (selectedColumns.Contains(names[name].ToLower())) {
                                listRecord.bu(names[name] + "#", row.nQ(names[name]));
                            }
                        }
                    } else {
                        ((IRecordMarker)row).w(true);
                        results.Y(row.nQ("internalid"), row);
                    }
                }
            }
            ColumnMap result = results;
            return result;
        }
        /// <summary>
        /// Returns the records that TempTableManager.q gives for the named temporary table, after
        /// passing true to IRecordMarker.w on each one. A name flagged by ValueHelper.sR raises the
        /// validation error instead.
        /// </summary>
        public SearchRecord[] GetTempTableRecords(string tableName) {
            if (ValueHelper.sR(tableName)) {
                throw ErrorFactory.I("NetSuiteProviderQueryValidation", "The name of the temporary table used to perform the bulk operation could not be determined.");
            }
            TempTableManager tempTables = new TempTableManager(Session);
            SearchRecord[] records = tempTables.q(tableName);
            for (int index = 0; index < records.Length; index++) {
                ((IRecordMarker)records[index]).w(true);
            }
            SearchRecord[] result = records;
            return result;
        }
        /// <summary>
        /// Maps an exact, case-sensitive operation name to a new command instance. A name that
        /// matches none of the branches returns null, so callers have to check the result.
        /// </summary>
        public IConnectorCommand CreateOperation(string operationName) {
            IConnectorCommand command = null;
            if (operationName.Equals("netsuiteAddList")) {
                command = new AddListCommand();
            } else if (operationName.Equals("netsuiteAddListAsync")) {
                command = new AsyncAddListCommand();
            } else if (operationName.Equals("netsuiteAttach")) {
                command = new AttachOperation();
            } else if (operationName.Equals("netsuiteCheckAsyncStatus")) {
                command = new CheckAsyncStatusOperation();
            } else if (operationName.Equals("netsuiteDeleteList")) {
                command = new DeleteListOperation();
            } else if (operationName.Equals("netsuiteDeleteListAsync")) {
                command = new AsyncDeleteListOperation();
            } else if (operationName.Equals("netsuiteDescribeNativeLists")) {
                command = new NativeListCommand();
            } else if (operationName.Equals("netsuiteExecuteSoapRequest")) {
                command = new SearchCommand();
            } else if (operationName.Equals("netsuiteGetAll")) {
                command = new GetAllCommand();
            } else if (operationName.Equals("netsuiteGetAllCustomizations")) {
                command = new GetCustomizationsCommand();
            } else if (operationName.Equals("netsuiteGetAsyncResults")) {
                command = new GetAsyncResultCommand();
            } else if (operationName.Equals("netsuiteGetCustomizationBasicInformation")) {
                command = new GetCustomizationIdCommand();
            } else if (operationName.Equals("netsuiteGetDataCenterUrls")) {
                command = new GetDataCenterUrlsCommand();
            } else if (operationName.Equals("netsuiteGetDeleted")) {
                command = new GetDeletedCommand();
            } else if (operationName.Equals("netsuiteGetList")) {
                command = new GetListCommand();
            } else if (operationName.Equals("netsuiteGetRoles")) {
                command = new GetUserRoles();
            } else if (operationName.Equals("netsuiteGetSavedSearch")) {
                command = new GetSavedSearch();
            } else if (operationName.Equals("netsuiteGetServerTime")) {
                command = new GetServerTime();
            } else if (operationName.Equals("netsuiteListSimpleTypeValues")) {
                command = new GetNativeListValues();
            } else if (operationName.Equals("netsuiteLogin")) {
                command = new LoginOperation();
            } else if (operationName.Equals("netsuiteLogout")) {
                command = new LogoutOperation();
            } else if (operationName.Equals("netsuiteSearch")) {
                command = new SearchConnector();
            } else if (operationName.Equals("netsuiteSearchMoreWithId")) {
                command = new SearchMoreWithIdCommand();
            } else if (operationName.Equals("netsuiteUpdateList")) {
                command = new UpdateListCommand();
            } else if (operationName.Equals("netsuiteUpdateListAsync")) {
                command = new AsyncUpdateListCommand();
            } else if (operationName.Equals("netsuiteUpsertList")) {
                command = new UpsertListOperation();
            } else if (operationName.Equals("netsuiteUpsertListAsync")) {
                command = new UpsertListAsyncOperation();
            }
            return command;
        }
        /// <summary>
        /// Batch size used by ExecuteBatch unless a batchsize setting replaces it. It is static, so
        /// all instances share it.
        /// </summary>
        protected internal static int DefaultBatchSize = 1000;
        /// <summary>
        /// Static, so every processor takes session tokens from the same SessionManager.
        /// ExecuteWithRetry acquires, returns and clears tokens through it.
        /// </summary>
        protected internal static SessionManager CookieCache = new SessionManager();
        /// <summary>
        /// Command results collect here. CreateTempTable reads the first entry left by the last
        /// batch and then clears the list.
        /// </summary>
        protected internal ColumnList QueryResults = new ColumnList();
        protected internal RequestContext Session = null;
        protected internal SearchRecord RequestRecord = null;
        protected internal SearchRecord ConnectionSettings = null;
        /// <summary>
        /// With the value 2, a session timeout can be retried twice, for three tries in all.
        /// </summary>
        protected internal int MaxRetries = 2;
        /// <summary>
        /// Sends the prepared record XML in batches and stores the outcome. When useasyncservices
        /// is on, the add, delete, update and upsert list commands are swapped for their async
        /// forms, and other commands run as given. Records are added to RequestRecord as
        /// occurrences of "record"; a batch is executed whenever batchSize of them are pending, and
        /// the remainder goes out after the loop. The QueryResults of each batch are copied into
        /// responses.
        /// </summary>
        protected internal void ExecuteBatch(string tableName, IConnectorCommand command, ColumnList records, IRecordResultHandler handler, bool clearInfo) {
            bool useAsync = false;
            if (!ValueHelper.sR(ConnectionSettings.nQ("useasyncservices"))) {
                useAsync = ValueHelper.I(ConnectionSettings.nQ("useasyncservices"), false);
            }
            if (useAsync) {
                if (command is AddListCommand) {
                    command = new AsyncAddListCommand();
                } else if (command is DeleteListOperation) {
                    command = new AsyncDeleteListOperation();
                } else if (command is UpdateListCommand) {
                    command = new AsyncUpdateListCommand();
                } else if (command is UpsertListOperation) {
                    command = new UpsertListAsyncOperation();
                }
            }
            ILanguageService languageService = (ILanguageService)Session.oc("language.service");
            SearchRecord querySettings = languageService.ou("_query");
            int batchSize = DefaultBatchSize;
            // When ValueHelper.sK gives less than 1 for batchsize, one batch holds all the
            // records. With the default of 1000, for example, 2500 records go out as batches of
            // 1000, 1000 and 500.
            if (!ValueHelper.sR(ConnectionSettings.nQ("batchsize"))) {
                batchSize = ValueHelper.sK(ConnectionSettings.nQ("batchsize"));
                if (batchSize < 1) {
                    batchSize = records.I();
                }
            }
            ColumnList responses = new ColumnList();
            int pending = 0;
            RequestRecord.bu("pusherrors", "true");
            // Record entries are cleared before the loop and after each batch, and each record is
            // appended as a new occurrence of "record".
            RequestRecord.nl("record");
            for (int index = 0; index < records.I(); index++) {
                RequestRecord.bu("record#", (string)records.P(index));
                pending++;
                if (pending == batchSize) {
                    QueryResults.Clear();
                    Execute(command, Session, RequestRecord, handler);
                    for (int response = 0; response < QueryResults.I(); response++) {
                        responses.Add(QueryResults.P(response));
                    }
                    pending = 0;
                    RequestRecord.nl("record");
                }
            }
            if (pending != 0) {
                QueryResults.Clear();
                Execute(command, Session, RequestRecord, handler);
                for (int response = 0; response < QueryResults.I(); response++) {
                    responses.Add(QueryResults.P(response));
                }
            }
            TempTableManager tempTables = new TempTableManager(Session);
            // An async run records only the job from the last batch, because QueryResults holds
            // just that batch's rows when CreateTempTable reads it. A synchronous run writes one
            // LastResultInfo row per response.
            if (useAsync) {
                CreateTempTable(tableName, clearInfo);
            } else {
                tempTables.f("LastResultInfo");
                ColumnDefinition[] keyColumns = new ColumnDefinition[2];
                keyColumns[0] = new ColumnDefinition("InternalId", "VARCHAR", 255);
                keyColumns[1] = new ColumnDefinition("ExternalId", "VARCHAR", 255);
                // The result columns come from tempTables.N given the two key columns, and each of
                // the four known columns is located by name. A column that is absent keeps index
                // -1 and its value is not filled.
                ColumnDefinition[] resultColumns = tempTables.N(keyColumns);
                int errorIndex = -1;
                int successIndex = -1;
                int internalIdIndex = -1;
                int externalIdIndex = -1;
                for (int index = 0; index < resultColumns.Length; index++) {
                    if (resultColumns[index].P().Equals("ErrorMessage")) {
                        errorIndex = index;
                    } else if (resultColumns[index].P().Equals("Success")) {
                        successIndex = index;
                    } else if (resultColumns[index].P().Equals("InternalId")) {
                        internalIdIndex = index;
                    } else if (resultColumns[index].P().Equals("ExternalId")) {
                        externalIdIndex = index;
                    }
                }
                for (int response = 0; response < responses.I(); response++) {
                    SearchRecord result = (SearchRecord)responses.P(response);
                    string[] values = new string[resultColumns.Length];
                    string errorMessage = result.nQ("errormessage");
                    if (internalIdIndex > -1) {
                        values[internalIdIndex] = result.nQ("baseref_internalid");
                    }
                    if (externalIdIndex > -1) {
                        values[externalIdIndex] = result.nQ("baseref_externalid");
                    }
                    if (errorIndex > -1) {
                        values[errorIndex] = errorMessage;
                    }
                    if (successIndex > -1) {
                        // Success is "True" when ValueHelper.sR flags the error message and
                        // "False" otherwise. The ids come from the baseref_internalid and
                        // baseref_externalid fields of each response.
                        values[successIndex] = ValueHelper.sR(errorMessage) ? "True" : "False";
                    }
                    tempTables.H("LastResultInfo", resultColumns, values);
                }
            }
            // The table named by TempSelectTable in the "_query" settings is passed to
            // tempTables.f, and QueryResults is cleared, so none of these rows are left for later
            // commands.
            tempTables.f(querySettings.nQ("TempSelectTable"));
            QueryResults.Clear();
        }
        /// <summary>
        /// Searches depth-first. The Child chain is searched before the node's own maps, and inside
        /// a list the header map is checked before the query map, with names compared by
        /// StringHelper.X. The first match wins, so a name found on the linked type hides one on
        /// the node itself. Returns null when nothing matches.
        /// </summary>
        protected internal ConfigNode FindChildByName(ConfigNode node, string name) {
            ConfigNode found = null;
            if (node.Child != null) {
                found = this.FindChildByName(node.Child, name);
            }
            if (found == null && node is ListConfigNode) {
                ListConfigNode listNode = (ListConfigNode)node;
                for (int index = 0; index < listNode.HeaderMap.I(); index++) {
                    ConfigNode child = (ConfigNode)listNode.HeaderMap.P(index);
                    if (StringHelper.X(name, child.Qualifier)) {
                        found = child;
                        break;
                    }
                }
                if (found == null) {
                    for (int index = 0; index < listNode.QueryMap.I(); index++) {
                        ConfigNode child = (ConfigNode)listNode.QueryMap.P(index);
                        if (StringHelper.X(name, child.Qualifier)) {
                            found = child;
                            break;
                        }
                    }
                }
            }
            ConfigNode result = found;
            return result;
        }
        /// <summary>
        /// Records an asynchronous job in the Info#TEMP table. With clearExisting, that table name
        /// is first passed to tempTables.f. When QueryResults has entries, the job id and status
        /// from the first entry and tableName are written as one row, after which QueryResults is
        /// cleared. With no entries nothing is written.
        /// </summary>
        protected internal void CreateTempTable(string tableName, bool clearExisting) {
            TempTableManager tempTables = new TempTableManager(Session);
            if (clearExisting) {
                tempTables.f("Info#TEMP");
            }
            if (QueryResults.I() > 0) {
                ColumnDefinition[] columns = new ColumnDefinition[3];
                columns[0] = new ColumnDefinition("JobId", "VARCHAR", 30);
                columns[1] = new ColumnDefinition("Status", "VARCHAR", 30);
                columns[2] = new ColumnDefinition("TableName", "VARCHAR", 255);
                tempTables.s("Info#TEMP", columns);
                SearchRecord job = (SearchRecord)QueryResults.P(0);
                string[] values = new string[3];
                values[0] = job.nQ("netsuite:jobid");
                values[1] = job.nQ("netsuite:status");
                values[2] = tableName;
                tempTables.H("Info#TEMP", columns, values);
                QueryResults.Clear();
            }
        }
        /// <summary>
        /// Works out the postfix once and caches it in AggregatePostfix: "Aggregate" by default, or
        /// empty when the useaggregatepostfix setting turns it off. A later change to that setting
        /// is not seen by the same instance.
        /// </summary>
        protected internal string GetAggregatePostfix() {
            if (AggregatePostfix == null) {
                bool usePostfix = true;
                if (!ValueHelper.sR(ConnectionSettings.nQ("useaggregatepostfix"))) {
                    usePostfix = ValueHelper.I(ConnectionSettings.nQ("useaggregatepostfix"), usePostfix);
                }
                if (usePostfix) {
                    AggregatePostfix = "Aggregate";
                } else {
                    AggregatePostfix = "";
                }
            }
            string result = AggregatePostfix;
            return result;
        }
        /// <summary>
        /// null means not yet computed. Any cached string, the empty one included, is reused by
        /// GetAggregatePostfix.
        /// </summary>
        protected internal string AggregatePostfix = null;
        /// <summary>
        /// Turns the configured version into a number, falling back to the default "2013_1" when
        /// ConnectionSettings is null or the setting is flagged. A value longer than five
        /// characters with '_' at index 4 has the underscore replaced by a dot, so "2013_1" reaches
        /// ValueHelper.v as "2013.1". Any other form is passed unchanged, and -1 is the fallback
        /// given to ValueHelper.v.
        /// </summary>
        public double GetApiVersion() {
            string version = "2013_1";
            if (ConnectionSettings != null && !ValueHelper.sR(ConnectionSettings.nQ("version"))) {
                version = ConnectionSettings.nQ("version");
            }
            double number = -1;
            if (version.Length > 5 && version.IndexOf('_') == 4) {
                number = ValueHelper.v(version.Replace('_', '.'), number);
            } else {
                number = ValueHelper.v(version, number);
            }
            double result = number;
            return result;
        }
        /// <summary>
        /// Does nothing. GetApiVersion is the only method here that checks ConnectionSettings for
        /// null.
        /// </summary>
        public NetSuiteQueryProcessor() {
        }
    }
}
