/*
 * Produces column metadata for one SharePoint list or library. Execute runs a table listing
 * through the context's OV to find the requested table's internal name and base template, falling
 * back to the given name. It then runs ListColumnsAction the same way and hands the collected Rows
 * to WriteColumnMetadata. That method filters fields by the connection flags, makes display names
 * unique through MakeUnique and the columnNameCounts map, and writes one metadata set per column,
 * plus an _ID set for user, lookup and taxonomy fields.
 */
namespace SharePointProvider
{
    internal class ListColumnsAction2 : SharePointOperation, ActivityBase, IMetadataProvider
    {
        /// <summary>
        /// Per-name counts used by MakeUnique. WriteColumnMetadata replaces the map on each call,
        /// so numbering restarts for every table.
        /// </summary>
        private ColumnMap columnNameCounts = new ColumnMap();
        /// <summary>
        /// The two arrays are matched by index: the display name at position i pairs with the
        /// internal name at the same position.
        /// </summary>
        private static string[] reservedDisplayNames = new string[] { "title" };
        private static string[] reservedInternalNames = new string[] { "title" };

        public void Execute(ActivityContext context)
        {
            Initialize(context);
            string tableName = context.sL("TableName");
            ILanguageService languageService = (ILanguageService)context.sq("language.service");
            IRequestParams connection = languageService.qu("_connection");
            this.Request.ik("connectionobject", connection.Vi("connectionobject"));
            this.Request.ik("tablename", context.sL("tablename"));
            // Rows is cleared before each OV call, so the lookup loop below reads only what this
            // call collects.
            Rows.Clear();
            ((ICommandHost)context).OV(new ListTableVisitor(), this.Request, this);
            string baseTemplate = "";
            for (int index = 0; index < Rows.w(); index++)
            {
                IRequestParams table = (IRequestParams)Rows.t(index);
                // Table names are compared ignoring case. The first match supplies the internal
                // list name, which is also set as query:table, and the base template.
                if (table.Vi("tablename").ToLower().Equals(tableName.ToLower()))
                {
                    this.Request.ik("list", table.Vi("internaltablename"));
                    this.Request.ik("query:table", table.Vi("internaltablename"));
                    baseTemplate = table.Vi("basetemplate");
                    break;
                }
            }

            // With no matching table, the requested name is used directly as both list and
            // query:table. baseTemplate then stays empty, so the DocumentLibrary rules later do
            // not apply.
            if (PlatformHelper.xN(this.Request.Vi("list")))
            {
                this.Request.ik("list", tableName);
                this.Request.ik("query:table", tableName);
            }

            Rows.Clear();
            ((ICommandHost)context).OV(new ListColumnsAction(), this.Request, this);
            WriteColumnMetadata(tableName, baseTemplate);
        }

        public void WriteColumnMetadata(string tableName, string baseTemplate)
        {
            // A fresh map on each call keeps names from an earlier table from adding suffixes to
            // this one.
            columnNameCounts = new ColumnMap();
            ILanguageService languageService = (ILanguageService)this.Context.sq("language.service");
            IRequestParams connection = languageService.qu("_connection");
            bool showHiddenColumns = PlatformHelper.Mk(connection.Vi("showhiddencolumns"), false);
            bool showPredefinedColumns = PlatformHelper.Mk(connection.Vi("showpredefinedcolumns"), true);
            bool useSimpleNames = PlatformHelper.Mk(connection.Vi("usesimplenames"), false);
            bool getLookupFields = PlatformHelper.Mk(connection.Vi("getlookupfields"), true);
            bool useDisplayNames = PlatformHelper.Mk(connection.Vi("usedisplaynames"), false);
            bool normalizeSchema = PlatformHelper.Mk(connection.Vi("normalizeschema"), false);
            bool createMultiLookupIdColumns = PlatformHelper.Mk(connection.Vi("createmultilookupidcolumns"), true);
            bool createIdColumns = PlatformHelper.Mk(connection.Vi("createidcolumns"), true);
            // normalizeschema turns off the separate user and lookup columns, but their _ID
            // columns below still follow createidcolumns.
            if (normalizeSchema)
            {
                getLookupFields = false;
            }

            string calculatedDataType = connection.Vi("calculateddatatype");
            for (int index = 0; index < Rows.w(); index++)
            {
                IRequestParams field = (IRequestParams)Rows.t(index);
                bool isKey = PlatformHelper.Mk(field.Vi("iskey"), false);
                bool hidden = PlatformHelper.Mk(field.Vi("hidden"), false);
                bool fromBaseType = PlatformHelper.Mk(field.Vi("frombasetype"), false);
                string displayName = field.Vi("displayname");
                string name = field.Vi("name");
                // The internal name is used when display names are off or when the display name is
                // absent.
                if (PlatformHelper.xN(displayName) || !useDisplayNames)
                {
                    displayName = name;
                }

                // With display names on, a field whose display name is reserved (Title) is skipped
                // unless its internal name is the reserved internal name at the same index.
                if (useDisplayNames && IsReservedName(displayName) && !IsReservedPair(displayName, name))
                {
                    continue;
                }

                // Key fields, and the FileRef field of a DocumentLibrary, are kept even when they
                // are hidden or come from the base type. Other fields are dropped according to the
                // hidden and predefined flags.
                if (!(isKey || baseTemplate.Equals("DocumentLibrary") && displayName.ToLower().Equals("fileref")))
                {
                    if (hidden && !showHiddenColumns)
                    {
                        continue;
                    }

                    if (fromBaseType && !showPredefinedColumns)
                    {
                        continue;
                    }
                }

                // The display name goes through PlatformHelper.xJ or xm, depending on
                // usesimplenames, and then through MakeUnique when it repeats.
                if (useSimpleNames)
                {
                    displayName = MakeUnique(PlatformHelper.xJ(displayName));
                }
                else
                {
                    displayName = MakeUnique(PlatformHelper.xm(displayName));
                }

                string type = field.Vi("type").ToLower();
                // User and lookup fields get their own column only when getLookupFields is on.
                // Every other type, lookupmulti included, always gets one.
                if (!type.Equals("user") && !type.Equals("lookup") || getLookupFields)
                {
                    this.Context.LM("hidden", "" + hidden);
                    this.Context.LM("frombasetype", "" + fromBaseType);
                    this.Context.LM("datasourcedatatype", field.Vi("type"));
                    this.Context.LM("displayname", displayName);
                    // In a document library the FileRef column is reported as a key, whatever the
                    // field's own iskey value is.
                    if (baseTemplate.Equals("DocumentLibrary") && displayName.ToLower().Equals("fileref"))
                    {
                        this.Context.LM("iskey", "true");
                    }
                    else
                    {
                        this.Context.LM("iskey", "" + isKey);
                    }

                    this.Context.LM("isreadonly", "" + PlatformHelper.Mk(field.Vi("readonly"), false));
                    this.Context.LM("internalcolumnname", name);
                    this.Context.LM("columnname", displayName);
                    this.Context.LM("description", displayName + " of type " + field.Vi("type"));
                    // A configured calculateddatatype applies to every calculated type. Otherwise
                    // number and currency, plain or calculated, map to double, integer maps to
                    // int, boolean and datetime keep their own names, and anything else, such as
                    // text, maps to string.
                    if (type.StartsWith("calculated") && !PlatformHelper.xN(calculatedDataType))
                    {
                        this.Context.LM("systemdatatype", calculatedDataType.ToLower());
                    }
                    else if (type.Equals("number") || type.Equals("calculated(number)") || type.Equals("currency") || type.Equals("calculated(currency)"))
                    {
                        this.Context.LM("systemdatatype", "double");
                    }
                    else if (type.Equals("integer"))
                    {
                        this.Context.LM("systemdatatype", "int");
                    }
                    else if (type.Equals("boolean"))
                    {
                        this.Context.LM("systemdatatype", "boolean");
                    }
                    else if (type.Equals("datetime") || type.Equals("calculated(datetime)"))
                    {
                        this.Context.LM("systemdatatype", "datetime");
                    }
                    else
                    {
                        this.Context.LM("systemdatatype", "string");
                    }

                    // Page content columns of a table named pages get a columnsize of 10000; no
                    // other column sets a size.
                    if (tableName.ToLower().Equals("pages") && (PlatformHelper.xJ(displayName).ToLower().Equals("page_content") || PlatformHelper.xJ(displayName).ToLower().Equals("publishingpagecontent")))
                    {
                        this.Context.LM("columnsize", "10000");
                    }

                    this.Context.qi();
                }

                // The extra column reuses the internal field name, with its display name suffixed
                // _ID and its data source type suffixed _id, which CamlQueryBuilder reads for
                // LookupId comparisons. Example: a lookup field shown as Owner yields Owner and
                // Owner_ID, and a second Owner field yields Owner2 and Owner2_ID.
                if (createIdColumns && (type.Equals("lookupmulti") && createMultiLookupIdColumns || type.Equals("lookup") || type.Equals("user") || type.Equals("taxonomyfieldtype")))
                {
                    displayName = MakeUnique(displayName + "_ID");
                    this.Context.LM("hidden", "" + hidden);
                    this.Context.LM("frombasetype", "" + fromBaseType);
                    this.Context.LM("datasourcedatatype", field.Vi("type") + "_id");
                    this.Context.LM("displayname", displayName);
                    this.Context.LM("iskey", "" + isKey);
                    this.Context.LM("isreadonly", "" + PlatformHelper.Mk(field.Vi("readonly"), false));
                    this.Context.LM("internalcolumnname", name);
                    this.Context.LM("columnname", displayName);
                    this.Context.LM("description", "The id value of " + name + ".");
                    this.Context.LM("systemdatatype", "string");
                    this.Context.qi();
                }
            }
        }

        /// <summary>
        /// The first use of a name returns it unchanged and records a count of 1. Each repeat
        /// appends the next count, so later uses of 'Status' give 'Status2' and then 'Status3'.
        /// </summary>
        private string MakeUnique(string name)
        {
            if (columnNameCounts.ContainsKey(name))
            {
                string key = name;
                int count = (int)columnNameCounts.Vu(key);
                count++;
                name = name + count;
                columnNameCounts.VA(key);
                columnNameCounts.j(key, count);
            }
            else
            {
                columnNameCounts.j(name, 1);
            }

            return name;
        }

        /// <summary>
        /// Builds the rsb:info block naming the metadata outputs, assembled through a CamlBuilder.
        /// </summary>
        public string GetColumnsDescriptorXml()
        {
            CamlBuilder builder = new CamlBuilder();
            builder.Vu("<rsb:info                     desc='Executes a stored procedure.'>");
            builder.Vu("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Vu("<output name='iskey'             desc='Boolean indicating if the column is a key.' />");
            builder.Vu("<output name='isreadonly'        desc='Boolean indicating if the column is read-only.' />");
            builder.Vu("<output name='columnname'        desc='The column name.' />");
            builder.Vu("<output name='description'       desc='Description of the column.' />");
            builder.Vu("<output name='systemdatatype'    desc='Data type of the column.' />");
            builder.Vu("<output name='hidden'            desc='Boolean indicating if the column is hidden.' />");
            builder.Vu("</rsb:info>");
            string descriptor = builder.ToString();
            return descriptor;
        }

        /// <summary>
        /// True when StringHelper.w pairs the display name with any reserved display name; the loop
        /// checks every entry without stopping early.
        /// </summary>
        private bool IsReservedName(string displayName)
        {
            bool reserved = false;
            for (int index = 0; index < reservedDisplayNames.Length; index++)
            {
                reserved |= StringHelper.w(displayName, reservedDisplayNames[index]);
            }

            return reserved;
        }

        /// <summary>
        /// True only when a reserved display name and the internal name at the same index both pass
        /// StringHelper.w.
        /// </summary>
        private bool IsReservedPair(string displayName, string internalName)
        {
            bool reserved = false;
            for (int index = 0; index < reservedDisplayNames.Length; index++)
            {
                reserved |= StringHelper.w(displayName, reservedDisplayNames[index]) && StringHelper.w(internalName, reservedInternalNames[index]);
            }

            return reserved;
        }

        /// <summary>
        /// Records flagged iskey go through Rows.d(record, 0), and all others go through Rows.Add.
        /// </summary>
        public void AddRecord(IRequestParams record)
        {
            if (PlatformHelper.Mk(record.Vi("iskey"), false))
            {
                Rows.d(record, 0);
            }
            else
            {
                Rows.Add(record);
            }
        }
    }
}
