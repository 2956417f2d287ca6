/*
 * Turns OData metadata and response rows into column rows and value rows for the surrounding
 * service, and builds JSON or Atom entry bodies and key URLs for writes. Initialize must run
 * first: it sets service, connectionConfig, connectionProps, baseUrl, useIdUrl and may overwrite
 * the static format strings, and every later member reads those. u() reads the first row of
 * results and writes one column row per AddColumn call; L() writes one value row per results row
 * through AddValue. Both share usedNames, which makes names unique within the row being built. For
 * writes, BuildEntry calls SplitColumns and then BuildJsonEntry or BuildAtomEntry, which reach
 * BuildNavigationLinks and BuildNavigationProperty, which in turn call BuildEntry again for inline
 * entries.
 */
using System;
using cx160C;

namespace cx160C
{

    internal class QKb
    {
        /// <summary>
        /// Static date formats read by FormatKeyValue and FormatDateTime. They are static, so when
        /// Initialize replaces m or cbm from the connection settings, every instance and every
        /// later call sees the new value.
        /// </summary>
        public static string m = "yyyy-MM-dd";
        public static string cbm = "yyyy-MM-dd'T'HH:mm:sszzz";
        public static string n = "HH:mm:ss";
        public static string w = "http://docs.oasis-open.org/odata/ns";
        public static string I = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        /// <summary>
        /// Stays null until Initialize runs; nearly every other member dereferences it, so they all
        /// need Initialize first.
        /// </summary>
        protected internal Qrr service = null;
        /// <summary>
        /// Holds the object returned by itemService.om(). GetTableInfo, GetTableColumns,
        /// LoadColumnDefinitions and ResolveReferenceKey overwrite its "tablename", "query:table"
        /// and "connectionobject" entries, so its contents after a call reflect the last table
        /// looked up.
        /// </summary>
        protected internal QLj connectionConfig = null;
        /// <summary>
        /// Set in Initialize from the same "_connection" object that baseUrl came from; read for
        /// table info lookups and the date format overrides.
        /// </summary>
        protected internal QLj connectionProps = null;
        protected internal string baseUrl = "";
        /// <summary>
        /// When true, L prefixes the next-page token with the running page count, for example
        /// "3|token"; nothing in this class sets it to true.
        /// </summary>
        protected internal bool includePageNumber = false;
        /// <summary>
        /// Switches between two modes: true adds an Id column and addresses entities by their id
        /// value; false marks the real key properties as keys and builds key predicates such as
        /// Orders(OrderID=10).
        /// </summary>
        protected internal bool useIdUrl = true;
        /// <summary>
        /// Parses incoming date and time text before it is formatted with m, cbm or n.
        /// </summary>
        private QbL dateParser = new QbL();

        public QKb()
        {
        }

        /// <summary>
        /// Stores the service and configuration, runs the Qbb.GV and QKd.F setup calls on
        /// connectionConfig, then takes baseUrl, the date formats and useIdUrl from the
        /// "_connection" object.
        /// </summary>
        protected internal void Initialize(Qrr itemService)
        {
            this.service = itemService;
            // connectionConfig has to be assigned before the Qbb.GV and QKd.F calls, because both
            // receive it.
            this.connectionConfig = itemService.om();
            Qbb.GV(itemService.oA(), this.connectionConfig, false);
            QKd.F(itemService, this.connectionConfig);
            QCZ cubeService = (QCZ)this.service.mC("language.service");
            QLj property = cubeService.ot("_connection");
            this.baseUrl = property.md("url");
            // flag is true when baseUrl is null or already ends in "/"; otherwise a slash is
            // appended, so "svc" becomes "svc/" and later baseUrl + TableName concatenation in
            // GetEntityId gives "svc/Orders". An empty string also counts as ending in "/" here:
            // LastIndexOf returns -1 and Length - 1 is -1, so it stays empty.
            bool flag = this.baseUrl == null || this.baseUrl.LastIndexOf("/") == this.baseUrl.Length - 1;
            if (!flag)
            {
                this.baseUrl += "/";
            }
            this.connectionProps = cubeService.ot("_connection");
            // The DateTimeFormat and DateFormat settings replace the static cbm and m defaults
            // only when Qbb.Pt is false for them; there is no setting here for the time format n.
            flag = Qbb.Pt(this.connectionProps.md("DateTimeFormat"));
            if (!flag)
            {
                cbm = this.connectionProps.md("DateTimeFormat");
            }
            flag = Qbb.Pt(this.connectionProps.md("DateFormat"));
            if (!flag)
            {
                m = this.connectionProps.md("DateFormat");
            }
            // useidurl defaults to true when passed through Qbb.p.
            this.useIdUrl = Qbb.p(this.connectionProps.md("useidurl"), true);
        }
        /// <summary>
        /// Temporarily points iProps at the current "_query" table and connection object, runs the
        /// Pi request through service.bG, and copies "other:detected_odata_version" from the first
        /// returned row into connectionConfig as "odataversion". The two saved iProps entries are
        /// written back afterward.
        /// </summary>
        protected internal void DetectODataVersion(QLj iProps)
        {
            QCZ cubeService = (QCZ)this.service.mC("language.service");
            QLj property = cubeService.ot("_query");
            string savedTable = iProps.md("query:table");
            string savedConnection = iProps.md("connectionobject");
            iProps.AA("query:table", property.md("table"));
            iProps.AA("connectionobject", QKd.O(this.service));
            // results is emptied before the request, so rows left over from a previous call are
            // not carried forward.
            this.results.Clear();
            QLj[] array = this.service.bG(new Pi(), iProps);
            // Only the first returned row is checked; with no rows, connectionConfig keeps
            // whatever "odataversion" it already held.
            bool flag = array.Length > 0;
            if (flag)
            {
                flag = Qbb.Pt(array[0].md("other:detected_odata_version"));
                if (!flag)
                {
                    this.connectionConfig.AA("odataversion", array[0].md("other:detected_odata_version"));
                }
            }
            // Restores the caller's values, even when they were null, so iProps looks as it did
            // before the call once the request returns normally.
            iProps.AA("query:table", savedTable);
            iProps.AA("connectionobject", savedConnection);
        }
        /// <summary>
        /// Builds the column list for one entity set from the first row of results: an optional Id
        /// column, an optional Etag column, one column per property whose type is an Edm type, one
        /// "Linked" column per navigation property, and then pseudo columns. Each column is written
        /// by AddColumn, which also records its name in usedNames. With no rows in results, nothing
        /// is written.
        /// </summary>
        public void u()
        {
            QCZ cubeService = (QCZ)this.service.mC("language.service");
            QLj property = cubeService.ot("_connection");
            string columnSize = property.md("columnsize");
            string defaultColumnSize = property.md("defaultcolumnsize");
            // useetags defaults to false here. ResolveReferenceKey defaults the same setting to
            // true.
            bool useEtags = Qbb.p(property.md("useetags"), false);
            bool flag = this.results.u() > 0;
            if (flag)
            {
                QrF row = (QrF)this.results.D(0);
                string entitySets = "";
                // The row's values are 1-based: W(name, i + 1) for i from 0 up to e(name). Each
                // list is joined with commas; for entity sets A and B the result is "A,B". The
                // same three strings are attached to every column through column.q.
                for (int i = 0; i < row.e("navigationproperty_entityset"); i++)
                {
                    if (entitySets.Length > 0)
                    {
                        entitySets += ",";
                    }
                    entitySets += row.W("navigationproperty_entityset", i + 1);
                }
                string navigationNames = "";
                for (int i = 0; i < row.e("navigationproperty_name"); i++)
                {
                    if (navigationNames.Length > 0)
                    {
                        navigationNames += ",";
                    }
                    navigationNames += row.W("navigationproperty_name", i + 1);
                }
                string navigationCollections = "";
                for (int i = 0; i < row.e("navigationproperty_iscollection"); i++)
                {
                    if (navigationCollections.Length > 0)
                    {
                        navigationCollections += ",";
                    }
                    navigationCollections += row.W("navigationproperty_iscollection", i + 1);
                }
                string constraintProperties = "navigationproperty_constraintproperties";
                string referencedProperties = "navigationproperty_constraintreferencedproperties";
                // The association_* constraint lists are used when the row has any
                // association_constraintreferencedproperties values; otherwise the
                // navigationproperty_* lists are used. Both names of the chosen pair are switched
                // together so they stay aligned.
                flag = row.e("association_constraintreferencedproperties") > 0;
                if (flag)
                {
                    constraintProperties = "association_constraintproperties";
                    referencedProperties = "association_constraintreferencedproperties";
                }
                Qja references = new Qja();
                // Each constraint entry holds comma lists of local and referenced property names
                // paired by position. "CustId,Region" with "Id,Code" maps CustId to Id and Region
                // to Code. Entries for which Qbb.Pt is true on either side are skipped, and
                // unequal list lengths throw.
                for (int i = 0; i < row.e(constraintProperties); i++)
                {
                    flag = Qbb.Pt(row.W(constraintProperties, i + 1)) || Qbb.Pt(row.W(referencedProperties, i + 1));
                    if (!flag)
                    {
                        string[] propertyNames = Qbb.Dq(row.W(constraintProperties, i + 1), ",");
                        string[] referencedNames = Qbb.Dq(row.W(referencedProperties, i + 1), ",");
                        flag = propertyNames.Length != referencedNames.Length;
                        if (flag)
                        {
                            throw QgL.r("ADO Core", "An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", new object[0]);
                        }
                        for (int k = 0; k < referencedNames.Length; k++)
                        {
                            references.q(propertyNames[k], referencedNames[k]);
                        }
                    }
                }
                string odataVersion = row.q("odataversion");
                // The odataversion connection setting overrides the version found in the metadata
                // row unless Qbb.Pt is true for it or it equals AUTO in any letter case.
                flag = Qbb.Pt(property.md("odataversion")) || property.md("odataversion").ToUpper().Equals("AUTO");
                if (!flag)
                {
                    odataVersion = property.md("odataversion");
                }
                string entityName = row.q("entityname");
                string schemaNamespace = row.q("schemanamespace");
                // In id-url mode the first column is Id, marked as key, read-only and typed
                // Edm.String. Its internal name starts with "MelmeTro.", which BuildKeyUrl and
                // LoadColumnDefinitions use to leave it out of key and write handling.
                flag = this.useIdUrl;
                if (flag)
                {
                    QKa column = new QKa();
                    column.h = "MelmeTro.Id";
                    column.n = false;
                    column.t = "Id";
                    column.T = true;
                    column.M = "string";
                    column.N = "Edm.String";
                    column.Q = true;
                    column.v = "The Id of the Entity.";
                    column.W = entityName;
                    column.R = schemaNamespace;
                    column.q(navigationNames, entitySets, navigationCollections);
                    column.u = odataVersion;
                    this.AddColumn(column);
                }
                // The Etag column carries the same "MelmeTro." prefix, so LoadColumnDefinitions
                // skips it in the same way.
                flag = useEtags;
                if (flag)
                {
                    QKa column = new QKa();
                    column.h = "MelmeTro.Etag";
                    column.t = "Etag";
                    column.M = "string";
                    column.N = "Edm.String";
                    column.Q = true;
                    column.v = "The Etag of the Entity.";
                    column.W = entityName;
                    column.R = schemaNamespace;
                    column.q(navigationNames, entitySets, navigationCollections);
                    column.u = odataVersion;
                    this.AddColumn(column);
                }
                // Loops over property indexes 1 through e("property_name") inclusive, matching the
                // 1-based W lookups.
                for (int index = 1; index < row.e("property_name") + 1; index++)
                {
                    QKa column = new QKa();
                    column.h = row.W("property_name", index);
                    column.t = column.h;
                    column.t = Qbb.X(column.t, ".", "_");
                    column.n = Qbb.Pt(row.W("property_nullable", index)) || Qbb.p(row.W("property_nullable", index), true);
                    // The uniqueness check runs after the Qbb.X transform, so the name that is
                    // compared is the one that will be written. A second "Name" property becomes
                    // "Name2".
                    column.t = this.GetUniqueColumnName(column.t);
                    column.N = row.W("property_type", index);
                    // Types that neither start with "Edm." nor contain ".Edm." reach the continue
                    // and get no column row at all. Types with ".Edm." inside are passed to Quj.Kz
                    // starting just past the dot before the type is mapped.
                    bool isEdmType = column.N.StartsWith("Edm.");
                    if (!isEdmType)
                    {
                        isEdmType = column.N.Contains(".Edm.");
                        if (!isEdmType)
                        {
                            continue;
                        }
                        string typeName = column.N;
                        column.N = Quj.Kz(typeName, column.N.IndexOf(".Edm.") + 1, column.N.Length);
                    }
                    // Maps the Edm type to the system type name that AddColumn writes as
                    // SystemDataType. Unlisted types fall through to "string"; for example,
                    // Edm.Guid, Edm.Date and Edm.Binary all become "string".
                    if (column.N.Equals("Edm.Boolean"))
                    {
                        column.M = "boolean";
                    }
                    else if (column.N.Equals("Edm.DateTime") || column.N.Equals("Edm.DateTimeOffset"))
                    {
                        column.M = "datetime";
                    }
                    else if (column.N.Equals("Edm.Time") || column.N.Equals("Edm.TimeOfDay"))
                    {
                        column.M = "time";
                    }
                    else if (column.N.Equals("Edm.Double") || column.N.Equals("Edm.Single"))
                    {
                        column.M = "double";
                    }
                    else if (column.N.Equals("Edm.Decimal"))
                    {
                        column.M = "decimal";
                    }
                    else if (column.N.Equals("Edm.Byte") || column.N.Equals("Edm.SByte") || column.N.Equals("Edm.Int16") || column.N.Equals("Edm.Int32"))
                    {
                        column.M = "int";
                    }
                    else if (column.N.Equals("Edm.Int64"))
                    {
                        column.M = "long";
                    }
                    else
                    {
                        column.M = "string";
                    }
                    // The real key flag is always kept in cbq, which AddColumn writes as
                    // "other:internalkey". GetEntityId reads that entry, so it can still build key
                    // predicates in id-url mode.
                    column.cbq = Qbb.p(row.W("property_iskey", index), false);
                    // In id-url mode no property is marked IsKey, because the Id column holds the
                    // key; otherwise IsKey follows the metadata's key flag.
                    if (this.useIdUrl)
                    {
                        column.T = false;
                    }
                    else
                    {
                        column.T = column.cbq;
                    }
                    column.v = "This field is dynamic and maps to the OData column with the same name.";
                    column.H = Qbb.p(row.W("property_required", index), false);
                    column.W = row.q("entityname");
                    column.R = row.q("schemanamespace");
                    column.C = Qbb.p(row.W("property_iscollection", index), false);
                    column.B = row.W("property_members", index);
                    column.q(navigationNames, entitySets, navigationCollections);
                    column.u = odataVersion;
                    column.I = row.W("property_otherattrnames", index);
                    column.G = row.W("property_otherattrvalues", index);
                    // References is filled only when the property name exactly matches a local
                    // name from the constraint map built above.
                    if (references.ContainsKey(row.W("property_name", index)))
                    {
                        column.S = (string)references.Y(row.W("property_name", index));
                    }
                    // Column size precedence: the columnsize setting, then property_maxlength when
                    // it passes the Qbb.Pt and Qbb.Pa checks, then defaultcolumnsize, then 60 for
                    // time types and 36 for Edm.Guid. Otherwise J stays unset, and AddColumn
                    // writes "" in its place.
                    if (columnSize != null && !columnSize.Equals(""))
                    {
                        column.J = columnSize;
                    }
                    else if (!Qbb.Pt(row.W("property_maxlength", index)) && Qbb.Pa(row.W("property_maxlength", index)))
                    {
                        column.J = row.W("property_maxlength", index);
                    }
                    else if (defaultColumnSize != null && !defaultColumnSize.Equals(""))
                    {
                        column.J = defaultColumnSize ?? "";
                    }
                    else if (column.N.Equals("Edm.Time") || column.N.Equals("Edm.TimeOfDay"))
                    {
                        column.J = "60";
                    }
                    else if (column.N.Equals("Edm.Guid"))
                    {
                        column.J = "36";
                    }
                    this.AddColumn(column);
                }
                // One navigation column per navigation entity set. The index is shared, so the
                // entity-set, name and iscollection lists must line up by position.
                for (int index = 1; index < row.e("navigationproperty_entityset") + 1; index++)
                {
                    QKa column = new QKa();
                    column.h = row.W("navigationproperty_name", index);
                    column.t = column.h;
                    // Navigation column names get the "Linked" prefix, so a navigation property
                    // Orders appears as LinkedOrders and can sit beside a scalar column named
                    // Orders.
                    column.t = "Linked" + Qbb.X(column.t, ".", "_");
                    column.t = this.GetUniqueColumnName(column.t);
                    column.N = row.W("navigationproperty_type", index);
                    column.M = "string";
                    column.v = "This field is dynamic and maps to the OData column with the same name.";
                    column.W = row.q("entityname");
                    column.R = row.q("schemanamespace");
                    // column.r set to true is written as "other:isnavigation".
                    // LoadColumnDefinitions reads it back, and BuildJsonEntry and BuildAtomEntry
                    // use it to route the column to BuildNavigationLinks.
                    column.r = true;
                    column.u = odataVersion;
                    // Navigation values can be whole inline JSON or XML payloads or URLs, so their
                    // size is fixed at 10000 rather than taken from the metadata.
                    column.J = "10000";
                    column.y = row.W("navigationproperty_entityset", index);
                    column.x = row.W("navigationproperty_iscollection", index);
                    this.AddColumn(column);
                }
                flag = Qbb.Pt(property.md("pseudocolumns"));
                if (!flag)
                {
                    // "*=*" selects the four fixed pseudo columns. Any other value is treated as a
                    // comma list of pseudo column names, and each one that is not yet in
                    // usedNames, compared in lower case, is added.
                    flag = property.md("pseudocolumns").Equals("*=*");
                    if (flag)
                    {
                        // Each fixed pseudo column is skipped when its lower-case name is already
                        // in usedNames.
                        flag = !this.usedNames.Contains("filter");
                        if (flag)
                        {
                            QKa column = this.CreatePseudoColumn("MelmeTro.Filter", row.q("entityname"), row.q("schemanamespace"), odataVersion, navigationNames, entitySets, navigationCollections);
                            column.v = "An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.";
                            this.AddColumn(column);
                        }
                        flag = !this.usedNames.Contains("directurl");
                        if (flag)
                        {
                            QKa column = this.CreatePseudoColumn("MelmeTro.DirectURL", row.q("entityname"), row.q("schemanamespace"), odataVersion, navigationNames, entitySets, navigationCollections);
                            column.v = "A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL during a SELECT.";
                            this.AddColumn(column);
                        }
                        flag = !this.usedNames.Contains("httpmethod");
                        if (flag)
                        {
                            QKa column = this.CreatePseudoColumn("HTTPMethod", row.q("entityname"), row.q("schemanamespace"), odataVersion, navigationNames, entitySets, navigationCollections);
                            column.v = "The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.";
                            this.AddColumn(column);
                        }
                        flag = !this.usedNames.Contains("urltype");
                        if (flag)
                        {
                            QKa column = this.CreatePseudoColumn("URLType", row.q("entityname"), row.q("schemanamespace"), odataVersion, navigationNames, entitySets, navigationCollections);
                            column.v = "The type of url being submitted when specifying the directurl. In general this should never be specified.";
                            this.AddColumn(column);
                        }
                    }
                    else
                    {
                        string[] pseudoColumns = Qbb.Dq(property.md("pseudocolumns"), ",");
                        for (int k = 0; k < pseudoColumns.Length; k++)
                        {
                            // The check uses the bare name, but CreatePseudoColumn stores an
                            // "MelmeTro." internal name, and AddColumn records the display name in
                            // lower case.
                            flag = !this.usedNames.Contains(pseudoColumns[k].ToLower());
                            if (flag)
                            {
                                QKa column = this.CreatePseudoColumn(pseudoColumns[k], row.q("entityname"), row.q("schemanamespace"), odataVersion, navigationNames, entitySets, navigationCollections);
                                column.v = "The pseudo-column " + pseudoColumns[k] + " available for inputs only.";
                                this.AddColumn(column);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pseudo columns are read-only strings with an empty size. Their internal name carries the
        /// "MelmeTro." prefix, which key and definition code uses to exclude them.
        /// </summary>
        private QKa CreatePseudoColumn(string name, string entityName, string schemaNamespace, string odataVersion, string navigationNames, string entitySets, string navigationCollections)
        {
            QKa column = new QKa();
            column.h = "MelmeTro." + name;
            column.t = name;
            column.N = "String";
            column.M = "string";
            column.Q = true;
            column.W = entityName;
            column.R = schemaNamespace;
            column.u = odataVersion;
            // An empty J makes AddColumn write an empty ColumnSize for pseudo columns.
            column.J = "";
            column.q(navigationNames, entitySets, navigationCollections);
            return column;
        }
        /// <summary>
        /// Writes one column row. Each attribute key is passed to service.bt with its value, null
        /// navigation entity set, References and size values become "", and service.od() is called
        /// last. Then the lower-case column name goes into usedNames so GetUniqueColumnName and the
        /// pseudo column checks see it.
        /// </summary>
        private void AddColumn(QKa column)
        {
            this.service.bt("ColumnName", column.t);
            this.service.bt("other:int_ColumnName", column.h);
            this.service.bt("other:DataSourceDataType", column.N);
            this.service.bt("SystemDataType", column.M);
            this.service.bt("IsKey", column.T.ToString());
            this.service.bt("IsNullable", column.n.ToString());
            this.service.bt("other:internalkey", column.cbq.ToString());
            this.service.bt("other:isnavigation", column.r.ToString());
            this.service.bt("other:navigationentityset", column.y ?? "");
            this.service.bt("IsReadOnly", column.Q.ToString());
            this.service.bt("Description", column.v);
            this.service.bt("References", column.S ?? "");
            this.service.bt("Required", column.H.ToString());
            this.service.bt("EntityName", column.W);
            this.service.bt("SchemaNamespace", column.R);
            this.service.bt("navtables", column.e);
            this.service.bt("navtargets", column.a);
            this.service.bt("naviscollection", column.x);
            this.service.bt("other:detected_odata_version", column.u);
            this.service.bt("values", column.B);
            this.service.bt("ColumnSize", column.J ?? "");
            // Extra attributes come as two comma lists paired by position and are written under
            // "x:" plus the name. G must split into at least as many parts as I, or values[i] goes
            // out of range.
            bool flag = Qbb.Pt(column.I);
            if (!flag)
            {
                string[] names = Qbb.Dq(column.I, ",");
                string[] values = Qbb.Dq(column.G, ",");
                for (int i = 0; i < names.Length; i++)
                {
                    this.service.bt("x:" + names[i], values[i]);
                }
            }
            this.service.od();
            this.usedNames.Add(column.t.ToLower());
        }
        /// <summary>
        /// Returns propName unchanged when its lower-case form is unused; otherwise it appends the
        /// first free number from 2 up. With "name" and "name2" already used, "Name" becomes
        /// "Name3". It does not add the name to usedNames; AddColumn does that.
        /// </summary>
        private string GetUniqueColumnName(string propName)
        {
            bool flag = this.usedNames.Contains(propName.ToLower());
            if (flag)
            {
                int num = 2;
                while (true)
                {
                    flag = this.usedNames.Contains(propName.ToLower() + num);
                    if (!flag)
                    {
                        break;
                    }
                    num++;
                }
                propName += num;
            }
            return propName;
        }
        /// <summary>
        /// Builds an entity address from a single key value: the value is formatted for its type
        /// and version, then wrapped as tablehref(value). With tablehref "Orders", type Edm.Int32
        /// and value 42 at version 4.0, the result is "Orders(42)". GetTableInfo must return at
        /// least one row.
        /// </summary>
        protected internal string BuildEntityUrl(string typeName, string keyValue, double odataVersion, string tableName)
        {
            keyValue = this.FormatKeyValue(typeName, keyValue, odataVersion);
            QLj[] tables = this.GetTableInfo(this.connectionProps, tableName, this.connectionConfig);
            string tableHref = tables[0].md("tablehref");
            keyValue = tableHref + "(" + keyValue + ")";
            return keyValue;
        }
        /// <summary>
        /// Returns the address of an existing row. In id-url mode this is the row's "id" value.
        /// Otherwise each column with T set contributes name=value to a predicate after tableUrl,
        /// in enumeration order, for example Orders(OrderID=10,ProductID=5), with names passed
        /// through Qbb.Pm.
        /// </summary>
        protected internal string BuildKeyUrl(Qja columns, object row, string tableUrl, double odataVersion)
        {
            QrF values = null;
            bool flag = row is QrF;
            if (flag)
            {
                values = (QrF)row;
            }
            else
            {
                // Rows that are not QrF are assumed to be QLu and converted with N(); any other
                // type fails the cast.
                values = ((QLu)row).N();
            }
            string url = "";
            flag = this.useIdUrl;
            if (flag)
            {
                url = values.q("id");
            }
            else
            {
                Qjd enumerator = columns.H();
                while (enumerator.oE())
                {
                    QKa column = (QKa)enumerator.of();
                    flag = column.T;
                    if (flag)
                    {
                        // The name falls back from L to t, and the type falls back to the Edm type
                        // that T derives from the system type, so columns lacking either still
                        // format.
                        string columnName = column.L;
                        flag = Qbb.Pt(columnName);
                        if (flag)
                        {
                            columnName = column.t;
                        }
                        string typeName = column.N;
                        flag = Qbb.Pt(typeName);
                        if (flag)
                        {
                            typeName = T(column.M);
                        }
                        string keyValue = values.q(columnName);
                        // "MelmeTro." columns and key values for which Qbb.Pt is true are left out
                        // of the predicate. If every key is left out, url stays "" and the closing
                        // parenthesis check keeps it that way.
                        flag = columnName.StartsWith("MelmeTro.") || Qbb.Pt(keyValue);
                        if (!flag)
                        {
                            keyValue = this.FormatKeyValue(typeName, keyValue, odataVersion);
                            flag = url.Equals("");
                            if (flag)
                            {
                                url = tableUrl;
                                url = url + "(" + Qbb.Pm(columnName) + "=" + keyValue;
                            }
                            else
                            {
                                url = url + "," + Qbb.Pm(columnName) + "=" + keyValue;
                            }
                        }
                    }
                }
                flag = !Qbb.Pt(url);
                if (flag)
                {
                    url += ")";
                }
            }
            return url;
        }

        /// <summary>
        /// Returns "" when there is no "_query" object or its table starts with "sys_". In id-url
        /// mode, and when fromProperties is false, it returns the service's "id" value. Otherwise
        /// it delegates to the overload below with the query's table.
        /// </summary>
        protected internal string GetEntityId(bool fromProperties, QLj row)
        {
            string id = "";
            QCZ cubeService = (QCZ)this.service.mC("language.service");
            QLj query = cubeService.ot("_query");
            bool flag = query != null && !query.md("table").StartsWith("sys_");
            if (flag)
            {
                string table = query.md("table");
                flag = !this.useIdUrl || fromProperties;
                if (!flag)
                {
                    id = this.service.oU("id");
                }
                else
                {
                    flag = !Qbb.Pt(table);
                    if (flag)
                    {
                        id = this.GetEntityId(fromProperties, row, table);
                    }
                }
            }
            return id;
        }
        /// <summary>
        /// Builds an entity address from a row using the table's stored column rows. In id-url mode
        /// without fromProperties it is just the row's "id". Otherwise every column flagged
        /// "other:internalkey" with a value contributes to a key predicate after the table address.
        /// </summary>
        protected internal string GetEntityId(bool fromProperties, QLj row, string table)
        {
            string id = "";
            // 3.0 is used unless the first column row carries a detected OData version; the
            // version decides which literal forms FormatKeyValue produces.
            double version = 3.0;
            QCZ cubeService = (QCZ)this.service.mC("language.service");
            QLj property = cubeService.ot("_connection");
            bool flag = !this.useIdUrl || fromProperties;
            if (!flag)
            {
                id = row.md("id");
            }
            else
            {
                string tableUrl = "";
                QLj[] tables = this.GetTableInfo(property, table, this.connectionConfig);
                flag = tables.Length > 0;
                if (flag)
                {
                    QLj tableInfo = tables[0];
                    tableUrl = tableInfo.md("tablehref");
                    flag = Qbb.Pt(tableUrl);
                    if (flag)
                    {
                        // When the table info has no tablehref, the address is baseUrl plus
                        // TableName; Initialize's trailing slash keeps "svc/" + "Orders" well
                        // formed.
                        tableUrl = this.baseUrl + tableInfo.md("TableName");
                    }
                }
                QLj[] columns = this.GetTableColumns(property, table, this.connectionConfig);
                for (int i = 0; i < columns.Length; i++)
                {
                    QLj column = columns[i];
                    flag = (i == 0);
                    if (flag)
                    {
                        version = Qbb.H(column.md("other:detected_odata_version"), 3.0);
                    }
                    // other:internalkey is used rather than IsKey because in id-url mode u()
                    // writes IsKey false for every property while keeping the true key flag here.
                    bool isKey = Qbb.p(column.md("other:internalkey"), false);
                    string columnName = column.md("other:int_ColumnName");
                    flag = Qbb.Pt(columnName);
                    if (flag)
                    {
                        columnName = column.md("columnname");
                    }
                    string typeName = column.md("other:DataSourceDataType");
                    flag = Qbb.Pt(typeName);
                    if (flag)
                    {
                        typeName = T(column.md("systemdatatype"));
                    }
                    string keyValue = row.md(columnName);
                    // With fromProperties, values are taken from "properties:"-prefixed entries,
                    // the form L writes from responses, instead of bare column names.
                    flag = fromProperties;
                    if (flag)
                    {
                        keyValue = row.md("properties:" + columnName);
                    }
                    flag = isKey && !Qbb.Pt(keyValue);
                    if (flag)
                    {
                        // For example, at version 3.0 a key OrderID of type Edm.Int64 with value 7
                        // adds "(", the Qbb.Pm form of OrderID, "=7l" to the table address, and
                        // the closing parenthesis comes after the loop.
                        keyValue = this.FormatKeyValue(typeName, keyValue, version);
                        flag = id.Equals("");
                        if (flag)
                        {
                            id = tableUrl;
                            id = id + "(" + Qbb.Pm(columnName) + "=" + keyValue;
                        }
                        else
                        {
                            id = id + "," + Qbb.Pm(columnName) + "=" + keyValue;
                        }
                    }
                }
                flag = !Qbb.Pt(id);
                if (flag)
                {
                    id += ")";
                }
            }
            return id;
        }

        /// <summary>
        /// Turns a raw key value into an OData URL literal. For v4 and above, only date, time,
        /// binary, duration and string values change. Below v4, typed prefixes and suffixes apply:
        /// Int64 5 becomes "5l", Guid g becomes "guid'g'", and String O'Neil gets quotes with Pm
        /// applied.
        /// Unlisted types pass through unchanged.
        /// </summary>
        protected internal string FormatKeyValue(string typeName, string value, double odataVersion)
        {
            // Lower-casing makes type matching case-insensitive, so "Edm.Guid" matches "edm.guid".
            // The returned value keeps its own case.
            typeName = typeName.ToLower();
            // Version 4.0 and above uses bare literals for numbers and GUIDs; below 4.0 every
            // typed literal carries its prefix or suffix.
            bool flag = odataVersion >= 4.0;
            if (flag)
            {
                if (typeName.Equals("edm.date"))
                {
                    if (!Qbb.Pt(value))
                    {
                        // Date-like values are parsed and reformatted only when Qbb.Pt is false
                        // for them, so they are passed through as given otherwise. Edm.Date uses
                        // m, Edm.DateTimeOffset uses cbm and Edm.TimeOfDay uses n.
                        value = this.dateParser.q(value).Z(m);
                    }
                }
                else if (typeName.Equals("edm.datetimeoffset"))
                {
                    if (!Qbb.Pt(value))
                    {
                        value = this.dateParser.q(value).Z(cbm);
                    }
                }
                else if (typeName.Equals("edm.timeofday"))
                {
                    if (!Qbb.Pt(value))
                    {
                        value = this.dateParser.q(value).Z(n);
                    }
                }
                else if (typeName.Equals("edm.binary"))
                {
                    // At version 4.0 and above, binary and duration values are wrapped without
                    // Qbb.Pm; below 4.0, binary goes through Qbb.Pm inside X'…'.
                    value = "binary'" + value + "'";
                }
                else if (typeName.Equals("edm.duration"))
                {
                    value = "duration'" + value + "'";
                }
                else if (typeName.Equals("edm.string"))
                {
                    value = "'" + Qbb.Pm(value) + "'";
                }
            }
            else
            {
                if (typeName.Equals("edm.datetime"))
                {
                    if (!Qbb.Pt(value))
                    {
                        // Below 4.0, Edm.DateTime is formatted with cbm, the full date-time and
                        // offset pattern, not m, and wrapped as datetime'…'.
                        value = "datetime'" + this.dateParser.q(value).Z(cbm) + "'";
                    }
                }
                else if (typeName.Equals("edm.datetimeoffset"))
                {
                    if (!Qbb.Pt(value))
                    {
                        value = "datetimeoffset'" + this.dateParser.q(value).Z(cbm) + "'";
                    }
                }
                else if (typeName.Equals("edm.time"))
                {
                    if (!Qbb.Pt(value))
                    {
                        value = "time'" + this.dateParser.q(value).Z(n) + "'";
                    }
                }
                else if (typeName.Equals("edm.guid"))
                {
                    value = "guid'" + value + "'";
                }
                else if (typeName.Equals("edm.int64"))
                {
                    value += "l";
                }
                else if (typeName.Equals("edm.decimal"))
                {
                    value += "m";
                }
                else if (typeName.Equals("edm.double"))
                {
                    value += "d";
                }
                else if (typeName.Equals("edm.single") || typeName.Equals("edm.float"))
                {
                    value += "f";
                }
                else if (typeName.Equals("edm.binary"))
                {
                    value = "X'" + Qbb.Pm(value) + "'";
                }
                else if (typeName.StartsWith("edm.geography"))
                {
                    value = "geography'" + Qbb.Pm(value) + "'";
                }
                else if (typeName.Equals("edm.string"))
                {
                    value = "'" + Qbb.Pm(value) + "'";
                }
            }
            return value;
        }
        /// <summary>
        /// Emits every results row with no page limit: a maxPages of 0 disables both page checks in
        /// L.
        /// </summary>
        public void H()
        {
            this.L(0, 0);
        }
        /// <summary>
        /// Writes one value row per results row, taking values from entry, properties, odata, x and
        /// oauth entries in that order and then a count. Because AddValue renames later duplicates,
        /// this order decides which value keeps a plain name: if "entry:id" and a property both
        /// yield "id", the entry value keeps "id" and the property becomes "id2".
        /// </summary>
        public void L(int page, int maxPages)
        {
            for (int i = 0; i < this.results.u(); i++)
            {
                QrF row = (QrF)this.results.D(i);
                Qjo names = row.j("entry:*");
                bool flag;
                for (int k = 0; k < names.u(); k++)
                {
                    string name = (string)names.W(k);
                    flag = name.StartsWith("entry:");
                    if (flag)
                    {
                        // The entry id is emitted only in id-url mode, where it fills the Id column.
                        // Inline entries are always emitted. entry_etag is renamed to "etag".
                        flag = this.useIdUrl && name.Equals("entry:id") || name.StartsWith("entry:inline");
                        if (flag)
                        {
                            string columnName = Qbb.X(name, "entry:", "");
                            this.AddValue(columnName, row.W(name, 1));
                        }
                        else
                        {
                            flag = name.Equals("entry:entry_etag");
                            if (flag)
                            {
                                string columnName = Qbb.X(name, "entry:entry_", "");
                                this.AddValue(columnName, row.W(name, 1));
                            }
                        }
                    }
                }
                // Every entry returned for "properties:*" that starts with "properties:" is
                // emitted with the name left after Qbb.X, one value per name taken from W(name,
                // 1).
                names = row.j("properties:*");
                for (int k = 0; k < names.u(); k++)
                {
                    string name = (string)names.W(k);
                    flag = name.StartsWith("properties:");
                    if (flag)
                    {
                        string columnName = Qbb.X(name, "properties:", "");
                        this.AddValue(columnName, row.W(name, 1));
                    }
                }
                names = row.j("odata:*");
                for (int k = 0; k < names.u(); k++)
                {
                    string name = (string)names.W(k);
                    string columnName = Qbb.X(name, "odata:", "");
                    this.AddValue(columnName, row.W(name, 1));
                }
                names = row.j("x:*");
                for (int k = 0; k < names.u(); k++)
                {
                    string name = (string)names.W(k);
                    string columnName = Qbb.X(name, "x:", "");
                    this.AddValue(columnName, row.W(name, 1));
                }
                Qjo oauthNames = row.j("oauth:*");
                for (int k = 0; k < oauthNames.u(); k++)
                {
                    string name = (string)oauthNames.W(k);
                    string columnName = Qbb.X(name, "oauth:", "");
                    this.AddValue(columnName, row.W(name, 1));
                }
                // If the odata loop above already emitted a name "count", this value is written as
                // "count2".
                string count = row.q("odata:count");
                flag = !Qbb.Pt(count);
                if (flag)
                {
                    this.AddValue("count", count);
                }
                // page counts rows. With maxPages 2, the first row gets rows@next, the second does
                // not because page reaches 2, and a third row is not written at all because page 3
                // exceeds maxPages. In that last case usedNames is also not cleared.
                page++;
                flag = Qbb.Pt(row.W("meta:nextpage", 1)) || (page >= maxPages && maxPages > 0);
                if (!flag)
                {
                    // With includePageNumber set, the token takes the form "1|" plus the next page
                    // value; otherwise the raw meta:nextpage value is written.
                    this.AddValue("rows@next", this.includePageNumber ? (page + "|" + row.W("meta:nextpage", 1)) : row.W("meta:nextpage", 1));
                }
                flag = page > maxPages && maxPages > 0;
                if (!flag)
                {
                    // usedNames is cleared after each written row so name numbering restarts for
                    // the next row.
                    this.service.od();
                    this.usedNames.Clear();
                }
            }
        }
        /// <summary>
        /// Joins a prefix and name with an underscore, so prefix "addr" and name "city" become
        /// "addr_city". When Qbb.Pt is true for the prefix, the bare name is used. Either way,
        /// AddValue makes it unique.
        /// </summary>
        protected internal void AddPrefixedValue(string prefix, string name, string value)
        {
            bool flag = Qbb.Pt(prefix);
            if (!flag)
            {
                this.AddValue(prefix + "_" + name, value);
            }
            else
            {
                this.AddValue(name, value);
            }
        }
        /// <summary>
        /// Uses the same numbering as GetUniqueColumnName but also records the final lower-case
        /// name and writes the value under it with service.bt. Adding "Name" twice gives "Name" and
        /// then "Name2", and a third time gives "Name3".
        /// </summary>
        protected internal void AddValue(string name, string value)
        {
            bool flag = this.usedNames.Contains(name.ToLower());
            if (flag)
            {
                int num = 2;
                while (true)
                {
                    flag = this.usedNames.Contains(name.ToLower() + num);
                    if (!flag)
                    {
                        break;
                    }
                    num++;
                }
                name += num;
            }
            this.usedNames.Add(name.ToLower());
            this.service.bt(name, value);
        }
        /// <summary>
        /// Returns a new Qjo holding source.W(i) for each index below source.u(), in the same
        /// order; the elements themselves are not copied.
        /// </summary>
        public Qjo H(Qjo source)
        {
            Qjo copy = new Qjo();
            for (int i = 0; i < source.u(); i++)
            {
                copy.Add(source.W(i));
            }
            return copy;
        }
        /// <summary>
        /// Maps a system type name to an Edm type name, ignoring case: "Integer" becomes Edm.Int32,
        /// and both "date" and "datetime" become Edm.DateTime. Names not listed become Edm.String,
        /// and input for which Qbb.Pt is true is returned unchanged.
        /// </summary>
        public static string T(string dataType)
        {
            bool flag = Qbb.Pt(dataType);
            if (!flag)
            {
                dataType = dataType.ToLower();
                if (dataType.Equals("double"))
                {
                    dataType = "Edm.Double";
                }
                else if (dataType.Equals("decimal"))
                {
                    dataType = "Edm.Decimal";
                }
                else if (dataType.Equals("boolean"))
                {
                    dataType = "Edm.Boolean";
                }
                else if (dataType.Equals("time"))
                {
                    dataType = "Edm.Time";
                }
                else if (dataType.Equals("datetime") || dataType.Equals("date"))
                {
                    dataType = "Edm.DateTime";
                }
                else if (dataType.Equals("integer") || dataType.Equals("int"))
                {
                    dataType = "Edm.Int32";
                }
                else if (dataType.Equals("long"))
                {
                    dataType = "Edm.Int64";
                }
                else
                {
                    dataType = "Edm.String";
                }
            }
            return dataType;
        }
        protected internal string BuildJsonEntry(Qjo columns, Qja complexColumns, double odataVersion, string schemaNamespace, string entityName, string id, string indent)
        {
            Qud json = new Qud();
            json.mE(indent + "  \"@odata.type\": " + Qbb.Pc("#" + schemaNamespace + "." + entityName));
            bool flag = !Qbb.Pt(id);
            if (flag)
            {
                json.mE(",\r\n" + indent + "  \"@odata.id\": " + Qbb.Pc(id));
            }
            Qjo navigationColumns = new Qjo();
            for (int i = 0; i < columns.u(); i++)
            {
                QKa column = (QKa)columns.W(i);
                // Navigation columns are held back and emitted last through BuildNavigationLinks;
                // those whose value P fails the Qbb.Pt check are dropped entirely.
                flag = column.r;
                if (flag)
                {
                    flag = !Qbb.Pt(column.P);
                    if (flag)
                    {
                        navigationColumns.Add(column);
                    }
                }
                else
                {
                    flag = column.C;
                    if (flag)
                    {
                        // Collection values are written as given, so P must already be valid JSON
                        // such as an array.
                        json.mE(",\r\n  " + indent + "\"" + column.t + "\": " + column.P);
                    }
                    else
                    {
                        string text = this.FormatJsonProperty(column, "  ");
                        json.mE(",\r\n" + indent + text);
                    }
                }
            }
            Qjd keys = complexColumns.r();
            while (keys.oE())
            {
                string key = (string)keys.of();
                QKa complexColumn = (QKa)complexColumns.Y(key);
                // A complex column with sub-columns in g becomes a nested object. Its sub-columns
                // get L set to their own t so FormatJsonProperty keys them by the short name. A
                // complex column without sub-columns writes its value P as given.
                flag = complexColumn.g.T() > 0;
                if (flag)
                {
                    Qjd subKeys = complexColumn.g.r();
                    json.mE(",\r\n  " + indent + "\"" + complexColumn.t + "\": {\r\n");
                    // k counts sub-properties from 1 so a comma goes before every sub-property
                    // except the first.
                    for (int k = 1; subKeys.oE(); k++)
                    {
                        flag = (k > 1);
                        if (flag)
                        {
                            json.mE(",\r\n" + indent);
                        }
                        string subKey = (string)subKeys.of();
                        QKa subColumn = (QKa)complexColumn.g.Y(subKey);
                        subColumn.L = subColumn.t;
                        string text = this.FormatJsonProperty(subColumn, indent + "    ");
                        json.mE(text);
                    }
                    json.mE("\r\n" + indent + "  }\r\n");
                }
                else
                {
                    QKa column = (QKa)complexColumns.Y(key);
                    json.mE(",\r\n  " + indent + "\"" + column.t + "\": " + column.P + "\r\n");
                }
            }
            string links = this.BuildNavigationLinks(navigationColumns, "json", "  ");
            // The links string is joined with a comma only when Qbb.Pt is false for it; the whole
            // object is wrapped in braces at the given indent.
            string value = indent + "{\r\n" + json.ToString() + (Qbb.Pt(links) ? "" : (",\r\n" + links)) + "\r\n" + indent + "}";
            return value;
        }
        /// <summary>
        /// Builds one Atom entry: namespaces chosen by version, an optional id element, a category
        /// naming "namespace.entity", navigation links, and an m:properties block holding plain,
        /// collection and complex properties. Navigation columns are sorted out exactly as in
        /// BuildJsonEntry.
        /// </summary>
        protected internal string BuildAtomEntry(Qjo columns, Qja complexColumns, double odataVersion, string schemaNamespace, string entityName, string id, string indent)
        {
            Qud properties = new Qud();
            Qjo navigationColumns = new Qjo();
            bool flag;
            for (int i = 0; i < columns.u(); i++)
            {
                QKa column = (QKa)columns.W(i);
                flag = column.r;
                if (flag)
                {
                    flag = !Qbb.Pt(column.P);
                    if (flag)
                    {
                        navigationColumns.Add(column);
                    }
                }
                else
                {
                    flag = column.C;
                    if (flag)
                    {
                        // Collection values are inserted as given, so P must already be the XML
                        // for the property.
                        properties.mE(column.P + "\r\n");
                    }
                    else
                    {
                        string text = this.FormatAtomProperty(column, indent + "      ");
                        properties.mE(text);
                    }
                }
            }
            Qjd keys = complexColumns.r();
            while (keys.oE())
            {
                string key = (string)keys.of();
                QKa complexColumn = (QKa)complexColumns.Y(key);
                flag = complexColumn.g.T() > 0;
                if (flag)
                {
                    Qjd subKeys = complexColumn.g.r();
                    // At version 4.0 and above the m:type value gets a "#" prefix; below that it
                    // is the bare type name.
                    properties.mE(indent + "      <d:" + complexColumn.t + " m:type=\"" + ((odataVersion >= 4.0) ? "#" : "") + complexColumn.N + "\">\r\n");
                    while (subKeys.oE())
                    {
                        string subKey = (string)subKeys.of();
                        QKa subColumn = (QKa)complexColumn.g.Y(subKey);
                        subColumn.L = subColumn.t;
                        string text = this.FormatAtomProperty(subColumn, "        ");
                        properties.mE(text);
                    }
                    properties.mE(indent + "      </d:" + complexColumn.t + ">\r\n");
                }
                else
                {
                    QKa column = (QKa)complexColumns.Y(key);
                    properties.mE(indent + "      <d:" + column.t + " m:type=\"" + ((odataVersion >= 4.0) ? "#" : "") + column.N + "\">");
                    properties.mE(column.P);
                    properties.mE(indent + "</d:" + column.t + ">\r\n");
                }
            }
            string ns = w;
            flag = (odataVersion < 4.0);
            if (flag)
            {
                ns = I;
            }
            string links = this.BuildNavigationLinks(navigationColumns, "application/atom+xml", "  ");
            string value = indent + "<entry xmlns:d=\"" + ns + ((odataVersion >= 4.0) ? "/data" : "") + "\"\r\n" + indent + "  xmlns:m=\"" + ns + "/metadata\"\r\n" + indent + "  xmlns=\"http://www.w3.org/2005/Atom\">\r\n" + (Qbb.Pt(id) ? "" : (indent + "  <id>" + id + "</id>\r\n")) + indent + "  <category scheme=\"" + ns + "/scheme\" term=\"" + Qbb.PR(schemaNamespace + "." + entityName) + "\"/>\r\n" + links + indent + "  <content type=\"application/xml\">\r\n" + indent + "    <m:properties>\r\n" + properties.ToString() + indent + "    </m:properties>\r\n" + indent + "  </content>\r\n" + indent + "</entry>";
            return value;
        }
        /// <summary>
        /// Builds navigation content for each column. Values that look like inline payloads are
        /// turned into entries by KK, and any other value is treated as a reference to an existing
        /// entity. Each column's entries then go through BuildNavigationProperty. JSON results are
        /// comma-joined; XML results each end with a line break.
        /// </summary>
        protected internal string BuildNavigationLinks(Qjo columns, string contentType, string indent)
        {
            Qud links = new Qud();
            for (int i = 0; i < columns.u(); i++)
            {
                QKa column = (QKa)columns.W(i);
                KK operations = new KK(this.service);
                QLj[] entries = new QLj[1];
                // A value counts as inline when it contains "#temp" past its first character, or
                // starts with '<', '[' or '{'. A value that is exactly "#temp…" from index 0 does
                // not match the first test.
                bool flag = column.P.ToLower().IndexOf("#temp") > 0 || column.P.IndexOf('<') == 0 || column.P.IndexOf('[') == 0 || column.P.IndexOf('{') == 0;
                if (flag)
                {
                    entries = operations.r(column.P, column.t, column.L, true, true);
                    operations.H(column.P);
                }
                else
                {
                    // Referencing an existing record needs an id address, so outside id-url mode a
                    // non-inline value throws Qbj.
                    flag = this.useIdUrl;
                    if (!flag)
                    {
                        throw new Qbj("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
                    }
                    QLj entry = this.service.om();
                    entries[0] = entry;
                    flag = column.P.ToLower().IndexOf("http://") == 0 || column.P.ToLower().IndexOf("https://") == 0;
                    if (!flag)
                    {
                        column.P = this.BuildEntityUrl(column.N, column.P, Qbb.H(column.u, 3.0), column.y);
                    }
                    entry.AA("id", column.P);
                }
                string text = this.BuildNavigationProperty(column.y, this.service, entries, column.L, Qbb.p(column.x, false), contentType, indent);
                flag = links.N() > 0 && contentType.Contains("json");
                if (flag)
                {
                    links.mE(",\r\n");
                }
                links.mE(text + (contentType.Contains("xml") ? "\r\n" : ""));
            }
            string value = links.ToString();
            return value;
        }
        /// <summary>
        /// Sorts a row's named values into plain columns and complex-type columns, using the
        /// definitions map keyed by lower-case column name. Values that are null and names missing
        /// from definitions are skipped. Each kept value goes into a fresh QKa filled by
        /// definition.X and then given the value as P, so the shared definitions are not changed.
        /// </summary>
        protected internal void SplitColumns(Qjo columns, Qja complexColumns, QLj row, Qja definitions, string[] names)
        {
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                string value = row.Ab(name, 0);
                bool flag = (value != null);
                if (flag)
                {
                    flag = definitions.ContainsKey(name.ToLower());
                    if (flag)
                    {
                        QKa definition = (QKa)definitions.Y(name.ToLower());
                        QKa column = new QKa();
                        definition.X(column);
                        column.P = value;
                        string typeName = column.N;
                        string dataSourceColumnName = column.L;
                        // Collection columns go straight into the plain list whatever their type.
                        flag = column.C;
                        if (flag)
                        {
                            columns.Add(column);
                        }
                        else
                        {
                            // A type that starts with "Edm.", or an internal name with no dot
                            // after its first character, is handled by the else branch below.
                            // Anything else is a sub-property of a complex type, grouped under the
                            // part of the internal name before the dot.
                            flag = typeName.IndexOf("Edm.") == 0 || dataSourceColumnName.IndexOf(".") <= 0;
                            if (!flag)
                            {
                                string typePrefix = Quj.Kz(typeName, 0, typeName.IndexOf("Edm."));
                                QKa complexColumn = new QKa();
                                // When the internal name starts with the type's prefix, that
                                // prefix is removed first; in both branches the sub-column name is
                                // the text after the first remaining dot and the parent name is
                                // the text before it.
                                flag = dataSourceColumnName.StartsWith(typePrefix);
                                if (flag)
                                {
                                    string remainder = Quj.u(dataSourceColumnName, typePrefix.Length);
                                    column.t = Quj.u(remainder, remainder.IndexOf(".") + 1);
                                    complexColumn.t = Quj.Kz(remainder, 0, remainder.IndexOf("."));
                                }
                                else
                                {
                                    column.t = Quj.u(dataSourceColumnName, dataSourceColumnName.IndexOf(".") + 1);
                                    complexColumn.t = Quj.Kz(dataSourceColumnName, 0, dataSourceColumnName.IndexOf("."));
                                }
                                column.N = Quj.u(typeName, typeName.IndexOf("Edm."));
                                // A second sub-property with the same name under one complex
                                // column throws "The Complex Type is invalid." A new parent takes
                                // its type from the text before ".Edm.".
                                flag = complexColumns.ContainsKey(complexColumn.t);
                                if (flag)
                                {
                                    flag = ((QKa)complexColumns.Y(complexColumn.t)).g.ContainsKey(column.t);
                                    if (flag)
                                    {
                                        throw QgL.r("ADO Core", "The Complex Type is invalid.", new object[0]);
                                    }
                                    ((QKa)complexColumns.Y(complexColumn.t)).g.q(column.t, column);
                                }
                                else
                                {
                                    complexColumn.N = Quj.Kz(typeName, 0, typeName.IndexOf("Edm.") - 1);
                                    complexColumn.g.q(column.t, column);
                                    complexColumns.q(complexColumn.t, complexColumn);
                                }
                            }
                            else
                            {
                                // A whole-value complex column has "Edm." somewhere after the
                                // start of its type. It is stored by its internal name with the
                                // type cut before ".Edm.", and its value is written as given by
                                // the entry builders.
                                flag = typeName.IndexOf("Edm.") > 0;
                                if (flag)
                                {
                                    column.t = dataSourceColumnName;
                                    column.N = Quj.Kz(typeName, 0, typeName.IndexOf(".Edm."));
                                    complexColumns.q(column.t, column);
                                }
                                else
                                {
                                    columns.Add(column);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes one JSON member keyed by Qbb.Pc of L. An empty value becomes null; DateTime and
        /// DateTimeOffset are reformatted with cbm. Any other listed type passes its value through
        /// Qbb.Z, and types not listed throw with the type name.
        /// </summary>
        private string FormatJsonProperty(QKa column, string indent)
        {
            Qud json = new Qud();
            bool flag = column.P.Equals("");
            if (!flag)
            {
                flag = column.N.Equals("Edm.DateTime") || column.N.Equals("Edm.DateTimeOffset");
                if (!flag)
                {
                    // An empty type name is accepted here and quoted like a string.
                    flag = column.N.Equals("Edm.String") || column.N.Equals("Edm.Binary") || column.N.Equals("Edm.Duration") || column.N.Equals("") || column.N.Equals("Edm.Decimal") || column.N.Equals("Edm.Double") || column.N.Equals("Edm.Single") || column.N.Equals("Edm.Guid") || column.N.Equals("Edm.Int16") || column.N.Equals("Edm.Int32") || column.N.Equals("Edm.Int64") || column.N.Equals("Edm.SByte") || column.N.Equals("Edm.Byte") || column.N.Equals("Edm.Boolean") || column.N.Equals("Edm.Date") || column.N.Equals("Edm.TimeOfDay");
                    if (flag)
                    {
                        // Numeric and boolean types are unquoted except for the values NaN, INF
                        // and -INF. Edm.Int32 "5" is written with quote false, while Edm.Double
                        // "INF" gets quote true.
                        bool quote = (!column.N.Equals("Edm.Boolean") && !column.N.Equals("Edm.Byte") && !column.N.Equals("Edm.SByte") && !column.N.Equals("Edm.Int16") && !column.N.Equals("Edm.Int32") && !column.N.Equals("Edm.Int64") && !column.N.Equals("Edm.Single") && !column.N.Equals("Edm.Double") && !column.N.Equals("Edm.Decimal")) || (column.P.Equals("NaN") || column.P.Equals("INF") || column.P.Equals("-INF"));
                        json.mE(indent + Qbb.Pc(column.L) + ": " + Qbb.Z(column.P, quote));
                    }
                    else
                    {
                        throw QgL.r("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[]
                        {
                            column.N
                        });
                    }
                }
                else
                {
                    json.mE(indent + Qbb.Pc(column.L) + ": " + Qbb.Pc(this.FormatDateTime(column.P)));
                }
            }
            else
            {
                json.mE(indent + Qbb.Pc(column.L) + ": null");
            }
            return json.ToString();
        }
        /// <summary>
        /// Writes one d: element named by L. String or empty types carry no m:type, and an empty
        /// value is written as an empty element rather than null. For every other type an empty
        /// value becomes m:null="true".
        /// </summary>
        private string FormatAtomProperty(QKa column, string indent)
        {
            string text = "";
            bool flag = column.N.Equals("Edm.String") || column.N.Equals("");
            if (flag)
            {
                text = indent + "<d:" + column.L + ">" + Qbb.PR(column.P) + "</d:" + column.L + ">\r\n";
            }
            else
            {
                flag = column.P.Equals("");
                if (flag)
                {
                    text = indent + "<d:" + column.L + " m:null=\"true\"/>\r\n";
                }
                else
                {
                    flag = column.N.Equals("Edm.Boolean");
                    if (flag)
                    {
                        // Boolean values are lower-cased, so "True" is written as "true".
                        text = indent + "<d:" + column.L + " m:type=\"Edm.Boolean\">" + Qbb.PR(column.P.ToLower()) + "</d:" + column.L + ">\r\n";
                    }
                    else
                    {
                        flag = column.N.Equals("Edm.DateTime") || column.N.Equals("Edm.DateTimeOffset");
                        if (flag)
                        {
                            // Both DateTime and DateTimeOffset are labeled m:type="Edm.DateTime"
                            // and reformatted with cbm.
                            text = indent + "<d:" + column.L + " m:type=\"Edm.DateTime\">" + Qbb.PR(this.FormatDateTime(column.P)) + "</d:" + column.L + ">\r\n";
                        }
                        else
                        {
                            // Edm.Time is accepted here, though the JSON list in
                            // FormatJsonProperty does not include it.
                            flag = column.N.Equals("Edm.Binary") || column.N.Equals("Edm.Duration") || column.N.Equals("") || column.N.Equals("Edm.Decimal") || column.N.Equals("Edm.Double") || column.N.Equals("Edm.Single") || column.N.Equals("Edm.Guid") || column.N.Equals("Edm.Int16") || column.N.Equals("Edm.Int32") || column.N.Equals("Edm.Int64") || column.N.Equals("Edm.SByte") || column.N.Equals("Edm.Byte") || column.N.Equals("Edm.Time") || column.N.Equals("Edm.Date") || column.N.Equals("Edm.TimeOfDay");
                            if (flag)
                            {
                                text = indent + "<d:" + column.L + " m:type=\"" + column.N + "\">" + Qbb.PR(column.P) + "</d:" + column.L + ">\r\n";
                            }
                            else
                            {
                                throw QgL.r("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[]
                                {
                                    column.N
                                });
                            }
                        }
                    }
                }
            }
            return text;
        }
        /// <summary>
        /// Parses the value and formats it with cbm, so a DateTimeFormat setting applied in
        /// Initialize changes the output here too.
        /// </summary>
        protected internal string FormatDateTime(string value)
        {
            return this.dateParser.q(value).Z(cbm);
        }
        /// <summary>
        /// Writes "tablename" and "connectionobject" into props before the PK request, so the
        /// caller's props object is changed by the lookup.
        /// </summary>
        protected internal QLj[] GetTableInfo(QLj connection, string tableName, QLj props)
        {
            props.AA("tablename", tableName);
            props.AA("connectionobject", connection.md("connectionobject"));
            return this.service.bG(new PK(), props);
        }
        /// <summary>
        /// Runs the same Pi column request as DetectODataVersion and LoadColumnDefinitions, after
        /// writing "query:table" and "connectionobject" into props.
        /// </summary>
        protected internal QLj[] GetTableColumns(QLj connection, string tableName, QLj props)
        {
            props.AA("query:table", tableName);
            props.AA("connectionobject", connection.md("connectionobject"));
            return this.service.bG(new Pi(), props);
        }
        /// <summary>
        /// Loads a table's column rows into definitions, keyed by lower-case column name, and key
        /// columns into keyColumns, mapping internal name to column name. The schema namespace and
        /// entity name from the first row go into entityInfo. The request must return at least one
        /// row. "MelmeTro." columns such as Id, Etag and pseudo columns are left out, so they never
        /// reach SplitColumns.
        /// </summary>
        protected internal void LoadColumnDefinitions(string tableName, Qrr itemService, Qja definitions, Qja keyColumns, object entityInfo)
        {
            this.connectionConfig.AA("query:table", tableName);
            this.connectionConfig.AA("connectionobject", QKd.O(itemService));
            QLj[] array = itemService.bG(new Pi(), this.connectionConfig);
            ((QKS)entityInfo).M = array[0].md("schemanamespace");
            ((QKS)entityInfo).w = array[0].md("entityname");
            for (int i = 0; i < array.Length; i++)
            {
                QLj definition = array[i];
                QKa column = new QKa();
                column.t = definition.md("columnname");
                column.L = definition.md("other:int_ColumnName");
                bool flag = column.L.StartsWith("MelmeTro.");
                if (!flag)
                {
                    column.M = definition.md("SystemDataType");
                    column.N = definition.md("other:DataSourceDataType");
                    column.R = definition.md("SchemaNamespace");
                    // iscollection is applied only when Qbb.Pt is false for it; otherwise C keeps
                    // its default.
                    flag = Qbb.Pt(definition.md("other:iscollection"));
                    if (!flag)
                    {
                        column.C = Qbb.p(definition.md("other:iscollection"), false);
                    }
                    column.T = Qbb.p(definition.md("iskey"), false);
                    flag = column.T;
                    if (flag)
                    {
                        keyColumns.q(column.L, column.t);
                    }
                    // The navigation entity set and its collection flag are read only for
                    // navigation columns, which is what BuildNavigationLinks needs to build entity
                    // addresses.
                    column.r = Qbb.p(definition.md("other:isnavigation"), false);
                    flag = column.r;
                    if (flag)
                    {
                        column.y = definition.md("other:navigationentityset");
                        column.x = definition.md("naviscollection");
                    }
                    definitions.q(column.t.ToLower(), column);
                }
            }
        }
        protected internal string BuildNavigationProperty(string tableName, Qrr itemService, QLj[] entries, string propertyName, bool isCollection, string contentType, string indent)
        {
            QCZ cubeService = (QCZ)itemService.mC("language.service");
            QLj property = cubeService.ot("_connection");
            double version = this.GetODataVersion(property);
            Qud content = new Qud();
            QKS entityInfo = new QKS();
            Qja definitions = new Qja();
            Qja keyColumns = new Qja();
            this.LoadColumnDefinitions(tableName, itemService, definitions, keyColumns, entityInfo);
            Qjj<string> linkIds = new Qjj<string>();
            string ns = w;
            bool flag = version < 4.0;
            if (flag)
            {
                ns = I;
            }
            for (int i = 0; i < entries.Length; i++)
            {
                // An entry is inlined outside id-url mode, or when Qbb.Pt is true for its "id";
                // otherwise only its id is kept as a reference.
                flag = !this.useIdUrl || Qbb.Pt(entries[i].Ab("id", 0));
                if (!flag)
                {
                    linkIds.Add(entries[i].Ab("id", 0));
                }
                else
                {
                    string[] names = entries[i].oS();
                    string id = this.GetEntityId(false, entries[i], tableName);
                    // Nested entries are indented six more spaces for Atom, because they sit
                    // inside link, m:inline and feed elements, and two more for JSON.
                    string entry = this.BuildEntry(entries[i], contentType, version, entityInfo, definitions, keyColumns, names, id, contentType.Equals("application/atom+xml") ? (indent + "      ") : (indent + "  "));
                    flag = content.N() > 0 && !Qbb.Pt(entry);
                    if (flag)
                    {
                        flag = contentType.Contains("json");
                        if (flag)
                        {
                            content.mE(",\r\n");
                        }
                        else
                        {
                            content.mE("\r\n");
                        }
                    }
                    content.mE(entry);
                }
            }
            bool hasInlineContent = false;
            flag = !Qbb.Pt(content.ToString());
            if (flag)
            {
                hasInlineContent = true;
                flag = contentType.Equals("application/atom+xml");
                if (flag)
                {
                    // Inline Atom content is wrapped in a link with m:inline and feed elements;
                    // the link type says feed for collections and entry otherwise.
                    content.r(0, indent + "<link rel=\"" + ns + "/related/" + propertyName + "\" type=\"application/atom+xml;type=" + (isCollection ? "feed" : "entry") + "\" title=\"" + propertyName + "\">\r\n" + indent + "  <m:inline>\r\n" + indent + "    <feed>\r\n");
                    content.mE("\r\n" + indent + "    </feed>\r\n" + indent + "  </m:inline>\r\n" + indent + "</link>");
                }
                else
                {
                    // Inline JSON content becomes a "name" member, wrapped in [ ] only for
                    // collections; a single entry follows the name directly.
                    content.r(0, indent + "\"" + propertyName + "\": " + (isCollection ? "[" : "") + "\r\n");
                    content.mE(isCollection ? ("\r\n" + indent + "]") : "");
                }
            }
            // For two ids in a JSON collection, the bind member holds both quoted ids separated by
            // a comma and closed by "]". For a non-collection, the ids follow the name without
            // brackets.
            for (int i = 0; i < linkIds.q(); i++)
            {
                flag = contentType.Equals("application/atom+xml");
                if (flag)
                {
                    // In Atom, a line break separates each reference link from whatever came
                    // before it.
                    flag = (i == 0 && hasInlineContent) || i > 0;
                    if (flag)
                    {
                        content.mE("\r\n");
                    }
                    content.mE(indent + "<link rel=\"" + ns + "/related/" + propertyName + "\" type=\"application/atom+xml;type=entry\" href=\"" + linkIds.u(i) + "\" title=\"" + propertyName + "\"/>");
                }
                else
                {
                    flag = (i == 0);
                    if (flag)
                    {
                        flag = hasInlineContent;
                        if (flag)
                        {
                            content.mE(",\r\n");
                        }
                        content.mE(indent + "\"" + propertyName + "@odata.bind\": " + (isCollection ? "[" : "") + "\r\n");
                    }
                    else
                    {
                        content.mE(",\r\n");
                    }
                    content.mE(indent + "  \"" + linkIds.u(i) + "\"");
                    flag = i == linkIds.q() - 1 && isCollection;
                    if (flag)
                    {
                        content.mE("\r\n  ]");
                    }
                }
            }
            string result = content.ToString();
            return result;
        }
        protected internal string BuildEntry(QLj row, string contentType, double odataVersion, object entityInfo, Qja definitions, Qja keyColumns, string[] names, string indent)
        {
            string result = this.BuildEntry(row, contentType, odataVersion, entityInfo, definitions, keyColumns, names, "", indent);
            return result;
        }
        /// <summary>
        /// Only the exact content type "application/atom+xml" selects Atom; every other value
        /// produces JSON.
        /// </summary>
        protected internal string BuildEntry(QLj row, string contentType, double odataVersion, object entityInfo, Qja definitions, Qja keyColumns, string[] names, string id, string indent)
        {
            string text = "";
            Qjo columns = new Qjo();
            Qja complexColumns = new Qja();
            this.SplitColumns(columns, complexColumns, row, definitions, names);
            bool flag = contentType.Equals("application/atom+xml");
            if (flag)
            {
                text = this.BuildAtomEntry(columns, complexColumns, odataVersion, ((QKS)entityInfo).M, ((QKS)entityInfo).w, id, indent);
            }
            else
            {
                text = this.BuildJsonEntry(columns, complexColumns, odataVersion, ((QKS)entityInfo).M, ((QKS)entityInfo).w, id, indent);
            }
            return text;
        }
        /// <summary>
        /// Returns 3.0 unless the odataversion setting passes both the Qbb.Pt and Qbb.Pa checks, in
        /// which case Qbb.H converts it.
        /// </summary>
        protected internal double GetODataVersion(QLj connection)
        {
            double num = 3.0;
            bool flag = Qbb.Pt(connection.md("odataversion")) || !Qbb.Pa(connection.md("odataversion"));
            if (!flag)
            {
                num = Qbb.H(connection.md("odataversion"), 3.0);
            }
            return num;
        }
        /// <summary>
        /// JSON is chosen only when dataformat equals JSON in any case and the version is 4.0 or
        /// above; a JSON setting at version 3.0 still yields Atom.
        /// </summary>
        protected internal string GetContentType(QLj connection, double odataVersion)
        {
            string text = "application/atom+xml";
            bool flag = Qbb.Pt(connection.md("dataformat")) || !connection.md("dataformat").ToUpper().Equals("JSON") || odataVersion < 4.0;
            if (!flag)
            {
                text = "application/json";
            }
            return text;
        }
        /// <summary>
        /// Finds and caches, under columnName, the single key column of tableName; once cached,
        /// later calls return at once. The Id column is skipped in id-url mode and the Etag column
        /// when useetags is on. A second key among the remaining columns throws, because a single
        /// value cannot address a composite key.
        /// </summary>
        protected internal void ResolveReferenceKey(QjF<string, QLj> keys, string columnName, string tableName, QLj connection)
        {
            bool flag = keys.Contains(columnName);
            if (!flag)
            {
                this.connectionConfig.AA("query:table", tableName);
                this.connectionConfig.AA("connectionobject", connection.md("connectionobject"));
                QLj keyColumn = null;
                QLj[] columns = this.GetTableColumns(connection, tableName, this.connectionConfig);
                // useetags defaults to true here, unlike u(), where it defaults to false.
                bool useEtags = Qbb.p(connection.md("useetags"), true);
                int keyCount = 0;
                bool checkedColumn = false;
                for (int i = 0; i < columns.Length; i++)
                {
                    QLj definition = columns[i];
                    string name = definition.md("other:int_columnname");
                    flag = name.ToLower().Equals("id") && this.useIdUrl;
                    if (!flag)
                    {
                        flag = name.ToLower().Equals("etag") && useEtags;
                        if (!flag)
                        {
                            checkedColumn = true;
                            bool isKey = Qbb.p(definition.md("ISKEY"), false);
                            flag = isKey;
                            if (flag)
                            {
                                keyCount++;
                                flag = (keyCount > 1);
                                if (flag)
                                {
                                    throw new Qbj("You must use ID Urls and specify the ID Url if you want to reference an entity with multiple primary keys.");
                                }
                                keyColumn = definition;
                            }
                        }
                    }
                }
                // Throws only if no non-id, non-etag column is a key. If every column was
                // skipped, nothing is cached and nothing is thrown.
                flag = checkedColumn && (keyColumn == null);
                if (flag)
                {
                    throw new Qbj("Unable to resolve a primary key for the column " + columnName + ". There may be a problem with the definition of the " + tableName + " table.");
                }
                if (checkedColumn)
                {
                    keys.s(columnName, keyColumn);
                }
            }
        }
        /// <summary>
        /// Rows read by u() and L(); DetectODataVersion empties it.
        /// </summary>
        protected internal Qjo results = new Qjo();
        /// <summary>
        /// Lower-case names already used in the row being built. AddColumn and AddValue add to it,
        /// and L clears it after each row it writes. u() does not clear it, so names recorded
        /// earlier still count there.
        /// </summary>
        protected internal Qjo usedNames = new Qjo();
    }
}
