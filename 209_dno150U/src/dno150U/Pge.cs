/*
 * Generates an .rsd schema file for a NetSuite saved search by sampling its results. ps reads the
 * connection settings and works out the search namespace and search type: fixed for GroupMember,
 * Item and Transaction, otherwise taken from an sD table lookup. It builds a search request and
 * runs Prw, whose rows reach i through pz. Each row's netsuite: fields and custom field ids become
 * ColumnInfo entries whose DataType InferType refines row by row. SortColumns orders both column
 * sets, which are written as attr lines ahead of a GET script, and the path and column count are
 * set as outputs.
 */
using System;

namespace dno150U
{
    internal class Pge : Pgb, Um, TX
    {
        /// <summary>
        /// Describes one schema column. DataType starts as unknown while rows are sampled and is
        /// written as string if still unknown at the end. IsCustom is set only on columns first
        /// created from custom field ids.
        /// </summary>
        internal sealed class ColumnInfo
        {
            public string Name;
            public string DataType;
            public string Description;
            public bool IsCustom;
            public ColumnInfo()
            {
                Initialize();
            }
            private void Initialize()
            {
                IsCustom = false;
            }
        }
        /// <summary>
        /// Set at the start of ps and later used for the SavedSearch inputs and for the outputs; it
        /// refers to the same object as ps's operation argument.
        /// </summary>
        private PnY currentOperation;
        /// <summary>
        /// Standard columns keyed by name. The map is created once per instance in Initialize; ps
        /// adds to it but does not clear it, and its W() value becomes the columns output.
        /// </summary>
        private PeZ<string, Pge.ColumnInfo> columns;
        /// <summary>
        /// Describes the saved search name, id, type (with its allowed values), description and
        /// sample-size inputs, and the Result, SchemaFile and Columns outputs.
        /// </summary>
        public string @is()
        {
            PHU info = new PHU();
            info.ac("<rsb:info                     \tdesc='Creates the schema for the tables specified at location.'>");
            info.ac("<input name='SavedSearch'      desc='The name of the saved search. This will be the name of the resulting table.'  required='true'/>");
            info.ac("<input name='SavedSearchId'    desc='The internalid of the saved search.' required='true'/>");
            info.ac("<input name='SearchType'       desc='The type of search being used.' required='true' values='Account,AccountingPeriod,AppDefinition,AppPackage,AssemblyItem,Bin,Budget,CalendarEvent,Campaign,Classification,Contact,Customer,CustomerMessage,CustomRecord,Department,Employee,EntityGroup,File,Folder,GiftCertificate,GroupMember,InventoryNumber,Item,Issue,Job,Location,LotNumberedAssemblyItem,ManufacturingCostTemplate,ManufacturingOperationTask,ManufacturingRouting,Message,Nexus,Note,Opportunity,OtherNameCategory,Partner,PhoneCall,PriceLevel,PricingGroup,ProjectTask,PromotionCode,RevRecSchedule,RevRecTemplate,SalesRole,SerializedAssemblyItem,Solution,SiteCategory,Subsidiary,SupportCase,Task,TimeBill,Topic,Transaction,Vendor'/>");
            info.ac("<input name='SavedSearchDescription' desc='An optional description of the saved search.'/>");
            info.ac("<input name='ResultsToSample'  desc='An integer designating the number of results to sample.' default='50'/>");
            info.ac("<output name='Result' \t\t\t    desc='Returns Success or Failure.'/>");
            info.ac("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
            info.ac("<output name='Columns' \t\t    desc='The number of columns found.'/>");
            info.ac("</rsb:info>");
            string text = info.ToString();
            return text;
        }
        public void ps(PnY operation)
        {
            currentOperation = operation;
            // parameters is filled by Pcg.di from operation.tz() and then by PgI.P. It carries
            // every setting passed to the sD lookup and to Prw.
            PbT parameters = operation.GD();
            Pcg.di(operation.tz(), parameters, false);
            PgI.P(operation, parameters);
            POH languageService = (POH)operation.Gx("language.service");
            byv = languageService.Gb("_connection");
            // The connection's location is required, because the schema file is written under it.
            string location = byv.Gz("location");
            if (Pcg.IY(location))
            {
                throw PrL.X("CreateSavedSearchSchema", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", new object[0]);
            }
            // version defaults to 2013_1. versionYear stays 2013 unless version has at least four
            // characters, in which case Pcg.Ij of PHX.e(version, 0, 4) replaces it. The year
            // decides below whether custom fields are identified by internalid or by scriptid.
            string version = "2013_1";
            if (!Pcg.IY(byv.Gz("version")))
            {
                version = byv.Gz("version");
            }
            int versionYear = 2013;
            if (version.Length >= 4)
            {
                versionYear = Pcg.Ij(PHX.e(version, 0, 4));
            }
            // The pagestosample input, when Pcg.IY rejects it, is forwarded as the pagesize
            // parameter.
            if (!Pcg.IY(operation.GE("pagestosample")))
            {
                parameters.@is("pagesize", operation.GE("pagestosample"));
            }
            string namespaceUri = "";
            string searchType = operation.GE("SearchType");
            string savedSearchIdAttribute = "";
            string searchName = "";
            // GroupMember, Item and Transaction get fixed namespaces and search types built from
            // version. Any other type is looked up as a table, and its first item is read without
            // checking the count, so that lookup must return at least one item.
            if (searchType.Equals("GroupMember"))
            {
                namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
                searchName = "GroupMemberSearchBasic";
            }
            else if (searchType.Equals("Item"))
            {
                namespaceUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
                searchName = "ItemSearchAdvanced";
            }
            else if (searchType.Equals("Transaction"))
            {
                namespaceUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
                searchName = "TransactionSearchAdvanced";
            }
            else
            {
                parameters.@is("tablename", searchType);
                parameters.@is("connectionobject", PgI.T(operation));
                i.Clear();
                ((PnK)(object)operation).bG((Um)new sD(), parameters, (TX)this);
                PbT tableInfo = (PbT)i.W(0);
                namespaceUri = tableInfo.Gz("namespaceuri");
                searchName = tableInfo.Gz("searchname");
            }
            parameters.@is("searchid", operation.GE("SavedSearchId"));
            parameters.@is("pageindex", "0");
            i.Clear();
            // The savedSearchId attribute is added only when Pcg.IY rejects the savedsearchid
            // input, with the id passed through Pcg.IS. Otherwise placeholder {3} stays empty.
            if (!Pcg.IY(operation.GE("savedsearchid")))
            {
                savedSearchIdAttribute = " platformSearch:savedSearchId=\"" + Pcg.IS(operation.GE("savedsearchid")) + "\"";
            }
            // For example, Item with version 2013_1 gives xsi:type
            // platformSearch:ItemSearchAdvanced under xmlns
            // urn:accounting_2013_1.lists.webservices.netsuite.com, inside a search element for
            // urn:messages_2013_1.platform.webservices.netsuite.com.
            string query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
            query = string.Format(query, new object[] { version, namespaceUri, searchName, savedSearchIdAttribute });
            parameters.@is("query", query);
            // Prw's rows land in i through pz; i was cleared after the sD lookup so those table
            // records are not mistaken for rows.
            this.T((Um)new Prw(), operation, parameters, (TX)this);
            // These collections span all sampled rows, so a name seen in an earlier row reuses its
            // ColumnInfo and its type keeps being refined.
            Pes columnNames = new Pes();
            Pes customFieldIds = new Pes();
            PeZ<string, Pge.ColumnInfo> customColumns = new PeZ<string, Pge.ColumnInfo>();
            for (int rowIndex = 0; rowIndex < i.e(); rowIndex++)
            {
                Pes fieldNames = new Pes();
                PbT row = (PbT)i.W(rowIndex);
                string[] elements = row.ab("netsuite:*");
                for (int index = 0; index < elements.Length; index++)
                {
                    // fieldNames holds each row's distinct netsuite: elements and leaves out
                    // everything under customfieldlist, which is handled through the custom field
                    // ids instead.
                    if (!(elements[index].StartsWith("netsuite:customfieldlist") || fieldNames.Contains((object)elements[index])))
                    {
                        fieldNames.Add((object)elements[index]);
                    }
                }
                // Versions after 2013 identify custom fields by scriptid, earlier ones by
                // internalid. Ids accumulate across rows and each is kept once.
                string customFieldIdPath = "netsuite:customfieldlist_customfield_internalid";
                if (versionYear > 2013)
                {
                    customFieldIdPath = "netsuite:customfieldlist_customfield_scriptid";
                }
                for (int index = 0; index < row.aV(customFieldIdPath); index++)
                {
                    if (!customFieldIds.Contains((object)row.iJ(customFieldIdPath, index)))
                    {
                        customFieldIds.Add((object)row.iJ(customFieldIdPath, index));
                    }
                }
                for (int index = 0; index < fieldNames.e(); index++)
                {
                    Pge.ColumnInfo column = new Pge.ColumnInfo();
                    // The value is read under the full name before _searchvalue is removed. For
                    // example, netsuite:amount_searchvalue reads that field and then names the
                    // column amount.
                    column.Name = ((string)fieldNames.W(index)).Substring(9);
                    string value = row.Gz("netsuite:" + column.Name);
                    column.Name = column.Name.Replace("_searchvalue", "");
                    // A name already in columnNames is fetched from columns, so InferType refines
                    // the stored type rather than a fresh unknown one.
                    if (!columnNames.Contains((object)column.Name))
                    {
                        columnNames.Add((object)column.Name);
                        column.Description = "The SavedSearch column " + column.Name + ".";
                        column.DataType = "unknown";
                    }
                    else
                    {
                        column = columns.Q(column.Name);
                    }
                    column.DataType = InferType(column, value);
                    columns.X(column.Name, column);
                }
                // Custom ids are paired with the searchvalue lists by position index. A non-empty
                // searchvalue_internalid entry at that index appends _internalId to the name;
                // otherwise a non-empty searchvalue entry is passed to InferType.
                for (int index = 0; index < customFieldIds.e(); index++)
                {
                    Pge.ColumnInfo column = new Pge.ColumnInfo();
                    column.Name = (string)customFieldIds.W(index);
                    if (!columnNames.Contains((object)column.Name))
                    {
                        columnNames.Add((object)column.Name);
                        column.IsCustom = true;
                        column.DataType = "unknown";
                    }
                    else
                    {
                        column = customColumns.Q(column.Name);
                    }
                    if (!(row.aV("netsuite:customfieldlist_customfield_searchvalue_internalid") <= index || Pcg.IY(row.iJ("netsuite:customfieldlist_customfield_searchvalue_internalid", index))))
                    {
                        column.Name += "_internalId";
                    }
                    else if (!(row.aV("netsuite:customfieldlist_customfield_searchvalue") <= index || Pcg.IY(row.iJ("netsuite:customfieldlist_customfield_searchvalue", index))))
                    {
                        string value = row.iJ("netsuite:customfieldlist_customfield_searchvalue", index);
                        column.DataType = InferType(column, value);
                    }
                    column.Description = "The CustomField column " + column.Name + ".";
                    customColumns.X(column.Name, column);
                }
            }
            // Both maps are sorted by name, and the standard columns are written before the custom
            // ones.
            PeT<Pge.ColumnInfo> sortedColumns = this.SortColumns(columns);
            PeT<Pge.ColumnInfo> sortedCustomColumns = this.SortColumns(customColumns);
            string savedSearchName = currentOperation.GE("SavedSearch");
            string description = currentOperation.GE("SavedSearchDescription");
            // A missing or empty description falls back to "The SavedSearch <name>.".
            if (!(description != null && !description.Equals("")))
            {
                description = "The SavedSearch " + savedSearchName + ".";
            }
            if (!location.EndsWith(PeU.n()))
            {
                location += PeU.n();
            }
            // The table name is Pcg.IG of the saved search name, with PHX.W(tableName, 1) used
            // when it starts with '_'. The file is written to location, ending in PeU.n(),
            // followed by that name plus .rsd.
            string tableName = Pcg.IG(savedSearchName);
            if (tableName.IndexOf('_') == 0)
            {
                tableName = PHX.W(tableName, 1);
            }
            string fileName = tableName + ".rsd";
            location += fileName;
            PHU schema = new PHU();
            schema.ac("");
            schema.ac(string.Concat(new string[]
            {
                "  <rsb:info title=\"",
                tableName,
                "\" description=\"",
                Pcg.IS(description),
                "\">\r\n\r\n"
            }));
            // Columns still unknown after sampling, such as those that only had empty values, are
            // written as string. IsCustom appears through string.Concat as True or False.
            for (int index = 0; index < sortedColumns.T(); index++)
            {
                Pge.ColumnInfo column = sortedColumns.C(index);
                if (column.DataType.Equals("unknown"))
                {
                    column.DataType = "string";
                }
                schema.ac(string.Concat(new object[]
                {
                    "    <attr name='",
                    column.Name,
                    "' xs:type='",
                    column.DataType,
                    "' description='",
                    column.Description,
                    "' other:iscustom='",
                    column.IsCustom,
                    "'  readonly='true'/>\r\n"
                }));
            }
            for (int index = 0; index < sortedCustomColumns.T(); index++)
            {
                Pge.ColumnInfo column = sortedCustomColumns.C(index);
                if (column.DataType.Equals("unknown"))
                {
                    column.DataType = "string";
                }
                schema.ac(string.Concat(new object[]
                {
                    "    <attr name='",
                    column.Name,
                    "' xs:type='",
                    column.DataType,
                    "' description='",
                    column.Description,
                    "' other:iscustom='",
                    column.IsCustom,
                    "'  readonly='true'/>\r\n"
                }));
            }
            // rows@next is added as a paging input. The script block sets savedsearchid and
            // searchtype and calls netsuiteadoExecuteSavedSearch, pushing its results.
            schema.ac("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in NetSuite.'/>\r\n");
            schema.ac("  </rsb:info>\r\n\r\n\r\n\r\n");
            schema.ac("<rsb:script method='GET'>\r\n");
            schema.ac("  <rsb:set attr='savedsearchid' value='" + operation.GE("SavedSearchId") + "'/>\r\n");
            schema.ac("  <rsb:set attr='searchtype' value='" + searchType + "'/>\r\n");
            schema.ac("  <rsb:call op='netsuiteadoExecuteSavedSearch'>\r\n");
            schema.ac("    <rsb:push/>\r\n");
            schema.ac("  </rsb:call>\r\n");
            schema.ac("\r\n</rsb:script>\r\n\r\n\r\n");
            schema.ac("</rsb:script>");
            // Pcg.U receives the schema text and the full path. The outputs are set afterwards,
            // and columns comes from the standard-column map only, not customColumns.
            Pcg.U(currentOperation, schema.ToString(), location, false);
            currentOperation.ii("result", "success");
            currentOperation.ii("schemafile", location);
            currentOperation.ii("columns", string.Concat((object)columns.W()));
            currentOperation.ip("Schema: " + savedSearchName + ".rsd", "The schema " + location + " was created.");
        }
        /// <summary>
        /// Refines a column's type from one sample value, storing the result on column and
        /// returning it. Empty values, and columns already typed string, keep their type, so string
        /// is final. Otherwise a name containing internalid forces string, and no later step
        /// applies, since each step acts only on unknown or its own type.
        /// </summary>
        private string InferType(Pge.ColumnInfo column, string value)
        {
            string dataType;
            if (Pcg.IY(value) || column.DataType.Equals("string"))
            {
                dataType = column.DataType;
            }
            else
            {
                if (column.Name.IndexOf("internalid") != -1)
                {
                    column.DataType = "string";
                }
                // Numeric step: a value passing Pcg.IW becomes integer if Pcg.Ij does not throw,
                // and double if it does. A numeric column whose value fails Pcg.IW turns into
                // string. Once numeric, the boolean and datetime steps are skipped.
                if (column.DataType.Equals("unknown") || column.DataType.Equals("integer") || column.DataType.Equals("double"))
                {
                    if (Pcg.IW(value))
                    {
                        try
                        {
                            Pcg.Ij(value);
                            column.DataType = "integer";
                        }
                        catch (System.Exception)
                        {
                            column.DataType = "double";
                        }
                    }
                    else if (column.DataType.Equals("integer") || column.DataType.Equals("double"))
                    {
                        column.DataType = "string";
                    }
                }
                // For example, an unknown column seeing True or false (in any case) becomes
                // boolean. A boolean column later seeing other text becomes string.
                if (column.DataType.Equals("unknown") || column.DataType.Equals("boolean"))
                {
                    if (value.ToLower().Equals("false") || value.ToLower().Equals("true"))
                    {
                        column.DataType = "boolean";
                    }
                    else if (column.DataType.Equals("boolean"))
                    {
                        column.DataType = "string";
                    }
                }
                // Datetime is tried last: the type becomes datetime if Pcw.S accepts the value
                // without throwing, and string if it throws.
                if (column.DataType.Equals("unknown") || column.DataType.Equals("datetime"))
                {
                    try
                    {
                        Pcw.S(value, "");
                        column.DataType = "datetime";
                    }
                    catch (System.Exception)
                    {
                        column.DataType = "string";
                    }
                }
                if (column.DataType.Equals("unknown"))
                {
                    column.DataType = "string";
                }
                dataType = column.DataType;
            }
            return dataType;
        }
        /// <summary>
        /// Insertion sort by name. Each key from source.M() is inserted before the first placed
        /// column whose Name compares greater with culture-sensitive string.CompareTo, or appended
        /// otherwise; for example, keys b, a, c give a, b, c. Keys equal Names here, because both
        /// maps store each column under its Name.
        /// </summary>
        private PeT<Pge.ColumnInfo> SortColumns(PeZ<string, Pge.ColumnInfo> source)
        {
            PeT<Pge.ColumnInfo> sorted = new PeT<Pge.ColumnInfo>();
            Per keys = source.M();
            while (keys.Gl())
            {
                string key = (string)keys.GF();
                bool inserted = false;
                for (int index = 0; index < sorted.T(); index++)
                {
                    string name = sorted.C(index).Name;
                    if (key.CompareTo(name) < 0)
                    {
                        sorted.j(source.Q(key), index);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    sorted.Add((object)source.Q(key));
                }
            }
            return sorted;
        }
        /// <summary>
        /// Prw and sD results arrive here one PbT at a time and are appended to i unchanged.
        /// </summary>
        public void pz(PbT item)
        {
            i.Add((object)item);
        }
        public Pge()
        {
            Initialize();
        }
        private void Initialize()
        {
            columns = new PeZ<string, Pge.ColumnInfo>();
        }
    }
}
