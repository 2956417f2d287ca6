/*
 * Samples the results of a saved search and writes an .rsd schema file describing one read-only
 * column for each field found. Execute resolves the search record type and namespace, sends one
 * search request through SearchConnector, then walks every returned row, collecting standard
 * fields in the columns cache and custom fields in a separate cache. Each column's type is
 * narrowed across rows by InferDataType, which moves to string once values disagree. SortColumns
 * orders each cache by name, standard columns are written before custom ones, and the file is
 * saved under the Location connection property with the result, path and column count set as
 * outputs.
 */
using System;
using System.Security;

namespace NetSuiteConnector
{
	internal class SavedSearchSchemaCommand : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
	{
        /// <summary>
        /// Standard columns found across all sampled rows, keyed by column name; entries persist
        /// while the command runs, so types refined on earlier rows carry into later ones.
        /// </summary>
        private ColumnCache<string, ColumnInfo> columns = new ColumnCache<string, ColumnInfo>();

        /// <summary>
        /// Kept so the code after the search can read inputs and write outputs on the same request.
        /// </summary>
        private RequestContext context;

        public string GetDescription()
        {
          XmlStringBuilder builder = new XmlStringBuilder();
          builder.Gu("<rsb:info                     \tdesc='Creates the schema for the tables specified at location.'>");
          builder.Gu("<input name='SavedSearch'      desc='The name of the saved search. This will be the name of the resulting table.'  required='true'/>");
          builder.Gu("<input name='SavedSearchId'    desc='The internalid of the saved search.' required='true'/>");
          builder.Gu("<input name='SearchType'       desc='The type of search being used.' required='true' values='Account,AccountingPeriod,AppDefinition,AppPackage,AssemblyItem,Bin,Budget,CalendarEvent,Campaign,Classification,Contact,Customer,CustomerMessage,CustomRecord,Department,Employee,EntityGroup,File,Folder,GiftCertificate,GroupMember,InventoryNumber,Item,Issue,Job,Location,LotNumberedAssemblyItem,ManufacturingCostTemplate,ManufacturingOperationTask,ManufacturingRouting,Message,Nexus,Note,Opportunity,OtherNameCategory,Partner,PhoneCall,PriceLevel,PricingGroup,ProjectTask,PromotionCode,RevRecSchedule,RevRecTemplate,SalesRole,SerializedAssemblyItem,Solution,SiteCategory,Subsidiary,SupportCase,Task,TimeBill,Topic,Transaction,Vendor'/>");
          builder.Gu("<input name='SavedSearchDescription' desc='An optional description of the saved search.'/>");
          builder.Gu("<input name='ResultsToSample'  desc='An integer designating the number of results to sample.' default='50'/>");
          builder.Gu("<output name='Result' \t\t\t    desc='Returns Success or Failure.'/>");
          builder.Gu("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
          builder.Gu("<output name='Columns' \t\t    desc='The number of columns found.'/>");
          builder.Gu("</rsb:info>");
          string result = builder.ToString();
          return result;
        }

        public void Execute(RequestContext request)
        {
          this.context = request;
          SearchRecord input = request.ot();
          ValueHelper.mF(request.Vz(), input, false);
          ConnectionFactory.I(request, input);
          ILanguageService languageService = (ILanguageService)request.oc("language.service");
          // The connection settings are read after ConnectionFactory.I has run with the input
          // record, so Location and version are taken for this request.
          this.ConnectionSettings = languageService.ou("_connection");
          string location = this.ConnectionSettings.nQ("location");
          // Location is required because it is the folder the schema file is written to; the check
          // runs before any request is sent.
          if (ValueHelper.sR(location))
          {
            throw ErrorFactory.I("CreateSavedSearchSchema", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.");
          }
          // The version defaults to 2013_1 and is substituted into every namespace; versionYear
          // comes from its first four characters passed to ValueHelper.sK, "2014" for "2014_2",
          // and a version shorter than four characters keeps 2013.
          string version = "2013_1";
          if (!ValueHelper.sR(this.ConnectionSettings.nQ("version")))
          {
            version = this.ConnectionSettings.nQ("version");
          }
          int versionYear = 2013;
          if (version.Length >= 4)
          {
            versionYear = ValueHelper.sK(StringHelper.s(version, 0, 4));
          }
          if (!ValueHelper.sR(request.oS("pagestosample")))
          {
            input.bu("pagesize", request.oS("pagestosample"));
          }
          string namespaceUri = "";
          string searchType = request.oS("SearchType");
          string savedSearchAttribute = "";
          string searchName = "";
          // GroupMember, Item and Transaction use fixed namespaces and search types; any other
          // type is looked up through CustomFieldSearch, whose first row supplies namespaceuri and
          // searchname.
          if (searchType.Equals("GroupMember"))
          {
            namespaceUri = "urn:common_" + version + ".platform.webservices.netsuite.com";
            searchName = "GroupMemberSearchBasic";
          }
          else
          {
            if (searchType.Equals("Item"))
            {
              namespaceUri = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
              searchName = "ItemSearchAdvanced";
            }
            else
            {
              if (searchType.Equals("Transaction"))
              {
                namespaceUri = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
                searchName = "TransactionSearchAdvanced";
              }
              else
              {
                input.bu("tablename", searchType);
                input.bu("connectionobject", ConnectionFactory.I(request));
                this.QueryResults.Clear();
                request.un(new CustomFieldSearch(), input, this);
                SearchRecord tableInfo = (SearchRecord)this.QueryResults.P(0);
                namespaceUri = tableInfo.nQ("namespaceuri");
                searchName = tableInfo.nQ("searchname");
              }
            }
          }
          input.bu("searchid", request.oS("SavedSearchId"));
          input.bu("pageindex", "0");
          this.QueryResults.Clear();

          // The saved search id is attached as a platformSearch:savedSearchId attribute only when
          // one was given, and passes through ValueHelper.si before insertion.
          if (!ValueHelper.sR(request.oS("savedsearchid")))
          {
            savedSearchAttribute = " platformSearch:savedSearchId=\"" + ValueHelper.si(request.oS("savedsearchid")) + "\"";
          }
          // Placeholders: {0} the version, {1} the search namespace, {2} the search type name and
          // {3} the optional saved search attribute, which starts with a space so it can be empty.
          string query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
          string format = query;
          object[] host = new object[]
			{
				version, 
				namespaceUri, 
				searchName, 
				savedSearchAttribute
			};
          query = string.Format(format, host);
          input.bu("query", query);
          // Search responses arrive through ReceiveRow, and QueryResults was cleared just before,
          // so it holds only the sampled rows afterwards.
          this.Execute(new SearchConnector(), request, input, this);
          ColumnList columnNames = new ColumnList();
          ColumnList customFieldIds = new ColumnList();
          ColumnCache<string, SavedSearchSchemaCommand.ColumnInfo> customColumns = new ColumnCache<string, SavedSearchSchemaCommand.ColumnInfo>();
          for (int i = 0; i < this.QueryResults.I(); i++)
          {
            ColumnList fieldNames = new ColumnList();
            SearchRecord row = (SearchRecord)this.QueryResults.P(i);
            // The row's netsuite attributes become field names, skipping customfieldlist entries,
            // which are handled separately, and names already taken in this row.
            string[] attributes = row.nc("netsuite:*");
            for (int j = 0; j < attributes.Length; j++)
            {
              if (!attributes[j].StartsWith("netsuite:customfieldlist") && !fieldNames.Contains(attributes[j]))
              {
                fieldNames.Add(attributes[j]);
              }
            }
            string idAttribute = "netsuite:customfieldlist_customfield_internalid";
            // Custom fields are identified by scriptid for versions after 2013 and by internalid
            // otherwise; ids accumulate across rows, so each later row also revisits ids first
            // seen in earlier rows.
            if (versionYear > 2013)
            {
              idAttribute = "netsuite:customfieldlist_customfield_scriptid";
            }
            for (int j = 0; j < row.nF(idAttribute); j++)
            {
              if (!customFieldIds.Contains(row.bd(idAttribute, j)))
              {
                customFieldIds.Add(row.bd(idAttribute, j));
              }
            }
            for (int j = 0; j < fieldNames.I(); j++)
            {
              SavedSearchSchemaCommand.ColumnInfo column = new SavedSearchSchemaCommand.ColumnInfo();
              // Substring(9) drops the nine characters of "netsuite:", and _searchvalue is removed
              // only after the value is read, so an attribute named netsuite:amount_searchvalue
              // reads its own value and becomes the column amount.
              column.Name = ((string)fieldNames.P(j)).Substring(9);
              string value = row.nQ("netsuite:" + column.Name);
              column.Name = column.Name.Replace("_searchvalue", "");
              // A name not yet seen starts as unknown; a known name reuses the cached ColumnInfo,
              // so InferDataType refines the type it already has.
              if (!columnNames.Contains(column.Name))
              {
                columnNames.Add(column.Name);
                column.Description = "The SavedSearch column " + column.Name + ".";
                column.DataType = "unknown";
              }
              else
              {
                column = this.columns.O(column.Name);
              }
              column.DataType = this.InferDataType(column, value);
              this.columns.P(column.Name, column);
            }
            for (int j = 0; j < customFieldIds.I(); j++)
            {
              SavedSearchSchemaCommand.ColumnInfo column = new SavedSearchSchemaCommand.ColumnInfo();
              column.Name = (string)customFieldIds.P(j);
              if (!columnNames.Contains(column.Name))
              {
                columnNames.Add(column.Name);
                column.IsCustom = true;
                column.DataType = "unknown";
              }
              else
              {
                column = customColumns.O(column.Name);
              }
              string value = "";
              // When a searchvalue_internalid entry exists at this position the column name gains
              // an _internalId suffix and no type is inferred; otherwise a plain searchvalue
              // entry, if present, drives InferDataType.
              if (row.nF("netsuite:customfieldlist_customfield_searchvalue_internalid") > j && !ValueHelper.sR(row.bd("netsuite:customfieldlist_customfield_searchvalue_internalid", j)))
              {
                column.Name += "_internalId";
                value = row.bd("netsuite:customfieldlist_customfield_searchvalue_internalid", j);
              }
              else
              {
                if (row.nF("netsuite:customfieldlist_customfield_searchvalue") > j && !ValueHelper.sR(row.bd("netsuite:customfieldlist_customfield_searchvalue", j)))
                {
                  value = row.bd("netsuite:customfieldlist_customfield_searchvalue", j);
                  column.DataType = this.InferDataType(column, value);
                }
              }
              column.Description = "The CustomField column " + column.Name + ".";
              customColumns.P(column.Name, column);
            }
          }
          // Standard and custom columns are sorted separately and written in that order, standard
          // first.
          TypedList<SavedSearchSchemaCommand.ColumnInfo> sortedColumns = this.SortColumns(this.columns);
          TypedList<SavedSearchSchemaCommand.ColumnInfo> sortedCustomColumns = this.SortColumns(customColumns);
          string savedSearchName = this.context.oS("SavedSearch");
          string description = this.context.oS("SavedSearchDescription");
          if (description == null || description.Equals(""))
          {
            description = "The SavedSearch " + savedSearchName + ".";
          }
          // The value of PathHelper.r is appended only when Location does not already end with it,
          // then the file name follows.
          if (!location.EndsWith(PathHelper.r()))
          {
            location += PathHelper.r();
          }
          string tableName = ValueHelper.sU(savedSearchName);
          // A single leading underscore is removed from the table name, which also names the .rsd
          // file.
          if (tableName.IndexOf('_') == 0)
          {
            tableName = StringHelper.L(tableName, 1);
          }
          string fileName = tableName + ".rsd";
          location += fileName;
          XmlStringBuilder schema = new XmlStringBuilder();
          schema.Gu("");
          // Names, types, descriptions and set values pass through SecurityElement.Escape before
          // being placed inside XML attributes.
          schema.Gu("  <rsb:info title=\"" + SecurityElement.Escape(tableName) + "\" description=\"" + SecurityElement.Escape(description) + "\">\r\n\r\n");
          for (int i = 0; i < sortedColumns.a(); i++)
          {
            SavedSearchSchemaCommand.ColumnInfo column = sortedColumns.m(i);
            // Columns still unknown after sampling, such as one whose sampled values all passed
            // the sR check, are written as string.
            if (column.DataType.Equals("unknown"))
            {
              column.DataType = "string";
            }
            schema.Gu("    <attr name='" + SecurityElement.Escape(column.Name) + "' xs:type='" + SecurityElement.Escape(column.DataType) + "' description='" + SecurityElement.Escape(column.Description) + "' other:iscustom='" + column.IsCustom + "'  readonly='true'/>\r\n");
          }
          for (int i = 0; i < sortedCustomColumns.a(); i++)
          {
            SavedSearchSchemaCommand.ColumnInfo column = sortedCustomColumns.m(i);
            if (column.DataType.Equals("unknown"))
            {
              column.DataType = "string";
            }
            schema.Gu("    <attr name='" + SecurityElement.Escape(column.Name) + "' xs:type='" + SecurityElement.Escape(column.DataType) + "' description='" + SecurityElement.Escape(column.Description) + "' other:iscustom='" + column.IsCustom + "'  readonly='true'/>\r\n");
          }
          // rows@next is written as an input so the generated schema can page through the search
          // results.
          schema.Gu("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in NetSuite.'/>\r\n");
          schema.Gu("  </rsb:info>\r\n\r\n\r\n\r\n");
          // The generated script sets the saved search id and search type, then calls
          // netsuiteadoExecuteSavedSearch and pushes each result.
          schema.Gu("<rsb:script method='GET'>\r\n");
          schema.Gu("  <rsb:set attr='savedsearchid' value='" + SecurityElement.Escape(request.oS("SavedSearchId")) + "'/>\r\n");
          schema.Gu("  <rsb:set attr='searchtype' value='" + SecurityElement.Escape(searchType) + "'/>\r\n");
          schema.Gu("  <rsb:call op='netsuiteadoExecuteSavedSearch'>\r\n");
          schema.Gu("    <rsb:push/>\r\n");
          schema.Gu("  </rsb:call>\r\n");
          schema.Gu("\r\n</rsb:script>\r\n\r\n\r\n");
          schema.Gu("</rsb:script>");
          ValueHelper.L(this.context, schema.ToString(), location, false);
          this.context.MM("result", "success");
          this.context.MM("schemafile", location);
          this.context.MM("columns", string.Concat(this.columns.m()));
          this.context.Mb("Schema: " + savedSearchName + ".rsd", "The schema " + location + " was created.");
        }

        /// <summary>
        /// Returns the column's type after one more sample value and updates column.DataType in
        /// place. A value reported by ValueHelper.sR, or a column already string, returns the
        /// current type unchanged, and names containing internalid become string. The numeric check
        /// runs while the type is unknown, integer or double, the true/false check while unknown or
        /// boolean, and the DateFormatter.g check while unknown or datetime; a value failing the
        /// check for an assigned type demotes it to string. A boolean column given abc becomes
        /// string and stays string for all later values.
        /// </summary>
        private string InferDataType(SavedSearchSchemaCommand.ColumnInfo column, string value)
        {
          string result;
          if (ValueHelper.sR(value) || column.DataType.Equals("string"))
          {
            result = column.DataType;
          }
          else
          {
            if (column.Name.IndexOf("internalid") != -1)
            {
              column.DataType = "string";
            }
            if (column.DataType.Equals("unknown") || column.DataType.Equals("integer") || column.DataType.Equals("double"))
            {
              // A value accepted by ValueHelper.sn becomes integer when ValueHelper.sK does not
              // throw and double when it does; an integer or double column whose value sn rejects
              // becomes string.
              if (ValueHelper.sn(value))
              {
                try
                {
                  ValueHelper.sK(value);
                  column.DataType = "integer";
                }
                catch (Exception)
                {
                  column.DataType = "double";
                }
              }
              else
              {
                if (column.DataType.Equals("integer") || column.DataType.Equals("double"))
                {
                  column.DataType = "string";
                }
              }
            }
            if (column.DataType.Equals("unknown") || column.DataType.Equals("boolean"))
            {
              // Only true or false, in any letter case, keeps or sets boolean.
              if (value.ToLower().Equals("false") || value.ToLower().Equals("true"))
              {
                column.DataType = "boolean";
              }
              else
              {
                if (column.DataType.Equals("boolean"))
                {
                  column.DataType = "string";
                }
              }
            }
            if (column.DataType.Equals("unknown") || column.DataType.Equals("datetime"))
            {
              // Any exception from DateFormatter.g marks the column string, including an unknown
              // column that reached this step.
              try
              {
                DateFormatter.g(value, "");
                column.DataType = "datetime";
              }
              catch (Exception)
              {
                column.DataType = "string";
              }
            }
            if (column.DataType.Equals("unknown"))
            {
              column.DataType = "string";
            }
            result = column.DataType;
          }
          return result;
        }

        /// <summary>
        /// Insertion sort by cache key: each key goes before the first placed column whose Name
        /// compares greater under string.CompareTo, otherwise at the end, so the work grows with
        /// the square of the column count.
        /// </summary>
        private TypedList<SavedSearchSchemaCommand.ColumnInfo> SortColumns(ColumnCache<string, SavedSearchSchemaCommand.ColumnInfo> source)
        {
          TypedList<SavedSearchSchemaCommand.ColumnInfo> sorted = new TypedList<SavedSearchSchemaCommand.ColumnInfo>();
          IEnumerator2 keys = source.N();
          while (keys.nl())
          {
            string key = (string)keys.nc();
            bool inserted = false;
            for (int i = 0; i < sorted.a(); i++)
            {
              string name = sorted.m(i).Name;
              if (key.CompareTo(name) < 0)
              {
                sorted.r(source.O(key), i);
                inserted = true;
                break;
              }
            }
            if (!inserted)
            {
              sorted.Add(source.O(key));
            }
          }
          return sorted;
        }

        public void ReceiveRow(SearchRecord record)
        {
          this.QueryResults.Add(record);
        }

		/// <summary>
		/// One schema column; DataType holds unknown, string, integer, double, boolean or datetime
		/// as set by this class, and unknown is written out as string.
		/// </summary>
		internal sealed class ColumnInfo
		{
			public string Name;
			public string DataType;
			public string Description;
			public bool IsKeyColumn = false;
			public bool IsCustom = false;
		}
	}
}
