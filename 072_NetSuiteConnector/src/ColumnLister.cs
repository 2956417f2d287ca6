/*
 * Builds column metadata for one requested table and emits one result row per column through the
 * request context. Execute reads connection settings, finds the table record, then takes one of
 * three paths: a custom list gets four fixed columns, a custom record type gets standard columns
 * plus its own custom fields, and a predefined table gets columns from its schema attributes and
 * elements plus any custom field customizations that apply to it. Each lookup passes this object
 * as the handler, so returned records arrive in AddSearchResult and the shared searchResults list
 * is cleared before every load. Columns are collected, kept in title order, in primaryColumns (key
 * columns) or otherColumns, and ReportColumns emits the primary ones first. Per-table and common
 * override tables then replace search metadata, matched by schema path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;
using System.ComponentModel;
using System.Threading;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Management;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace NetSuiteConnector
{
	/// <summary>
	/// The class serves as both the command (Execute) and the result handler: every loader call
	/// passes this, so results come back through AddSearchResult into the shared searchResults
	/// list.
	/// </summary>
	internal class ColumnLister : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
	{
		/// <summary>
		/// Set by AddSchemaColumns during the element pass when a path under the current list ends
		/// in customFieldList and passes the comma checks there. Execute reads it afterward to
		/// decide whether to also fetch transactionColumnCustomField customizations for itemList,
		/// expenseList or lineList tables.
		/// </summary>
		private bool hasLineCustomFieldList = false;
		
		/// <summary>
		/// Taken from the request's tableName value; Execute throws when the check on it at the
		/// start fails. Besides driving lookups and overrides, it is placed into the description
		/// text of every reported column.
		/// </summary>
		private string tableName = "";
		
		/// <summary>
		/// When set, AddSchemaColumns emits only the schema column whose underscore-joined name
		/// passes StringHelper.X against it. Custom field columns are not filtered by it.
		/// </summary>
		private string columnName = "";
		
		/// <summary>
		/// Size from the defaultcolumnsize setting. When the check on it fails, string columns fall
		/// back to the built-in sizes 250, 2000 or 5000 chosen in AddSchemaColumns,
		/// AddCustomFieldColumn and CreateColumn.
		/// </summary>
		private string defaultColumnSize = "";
		
		/// <summary>
		/// Size used first for aggregate string columns and for select-type custom fields; those
		/// fall back to defaultColumnSize and then to a built-in size.
		/// </summary>
		private string defaultAggregateSize = "";
		
		/// <summary>
		/// While this passes StringHelper.X against "Ignore", aggregate list columns and the
		/// children of aggregate paths are still reported but flagged hidden rather than dropped.
		/// </summary>
		private string aggregateColumnMode = "Ignore";
		
		/// <summary>
		/// -1 means the table did not match an advanced-search subtype. Otherwise it indexes the
		/// PredefinedSearchTables arrays: it sends the trimmed search prefix as searchname and
		/// selects which appliesTo flag AddCustomFields reads for each customization.
		/// </summary>
		private int searchTypeIndex = -1;
		
		/// <summary>
		/// Stays 2013 unless the version setting carries a year prefix. Above 2013, custom field
		/// titles built from internal names use the script id instead of the internal id, and
		/// custom record field subtitles use the script id too.
		/// </summary>
		private int apiVersionYear = 2013;
		
		/// <summary>
		/// Shared buffer for every lookup in Execute. AddSearchResult only appends, so each load
		/// must be preceded by Clear, and the steps after a load read whatever that load left here.
		/// </summary>
		private ColumnList searchResults = new ColumnList();
		
		/// <summary>
		/// Lowercase names of RecordRef subfields that stay visible, such as internalid and name by
		/// default. The same list decides which companion id columns select-type custom fields and
		/// custom record owner columns produce, and whether the select's own name column is kept.
		/// </summary>
		private ColumnList referenceColumns = new ColumnList();
		
		/// <summary>
		/// Non-key columns kept in title order by InsertSorted; reported after primaryColumns.
		/// </summary>
		private ColumnList otherColumns = new ColumnList();
		
		/// <summary>
		/// Key columns (IsLocked true), reported first. ListId and valueId are appended directly
		/// rather than through InsertSorted.
		/// </summary>
		private ColumnList primaryColumns = new ColumnList();
		
		/// <summary>
		/// Per-table overrides keyed by schema path. LoadFieldOverrides replaces the whole map for
		/// each table, so entries never carry over from an earlier table.
		/// </summary>
		private ColumnMap fieldOverrides = new ColumnMap();
		
		/// <summary>
		/// Override tables are flat groups of five strings: the schema path used as key, then the
		/// values AddFieldOverrides stores as Category, Owner, Tag and ExtraData. An empty string
		/// clears that property on the matched column. Each array's length must be a multiple of
		/// five, because AddFieldOverrides reads index + 4 without a bounds check.
		/// </summary>
		private static string[] AccountFields = new string[] {"openingBalance", "balance", "balance", "SearchDoubleField", "SearchColumnDoubleField", "cashFlowRate", "cashFlowRateType", "cashFlowRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField", "generalRate", "generalRateType", "generalRateType", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField", "acctName", "name", "name", "SearchStringField", "SearchColumnStringField", "acctType", "type", "type", "SearchEnumMultiSelectField", "SearchColumnEnumSelectField", "acctNumber", "number", "number", "SearchStringField", "SearchColumnStringField", "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"};
		
		private static string[] ClassificationFields = new string[] {"subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"};
		
		private static string[] DepartmentFields = new string[] {"subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"};
		
		private static string[] ExpenseCategoryFields = new string[] {"expenseAcct", "account", "account", "SearchMultiSelectField", "SearchColumnSelectField"};
		
		private static string[] ItemRevisionFields = new string[] {"inactive", "", "isInactive", "", "SearchColumnBooleanField"};
		
		/// <summary>
		/// The addr1 to addr3 entries carry empty search-field values, so a matching column gets an
		/// empty Category and Tag while its Owner and ExtraData are replaced.
		/// </summary>
		private static string[] LocationFields = new string[] {"addr1", "", "address1", "", "SearchColumnStringField", "addr2", "", "address2", "", "SearchColumnStringField", "addr3", "", "address3", "", "SearchColumnStringField", "addrText", "address", "", "SearchStringField", "", "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField", "subsidiaryList", "subsidiary", "subsidiary", "SearchMultiSelectField", "SearchColumnSelectField"};
		
		private static string[] RevRecTemplateFields = new string[] {"amortizationType", "amorType", "amorType", "SearchEnumMultiSelectField", "SearchColumnStringField", "amortizationPeriod", "amorPeriod", "amorPeriod", "SearchLongField", "SearchColumnStringField"};
		
		private static string[] SubsidiaryFields = new string[] {"addr1", "", "address1", "", "SearchColumnStringField", "addr2", "", "address2", "", "SearchColumnStringField", "addr3", "", "address3", "", "SearchColumnStringField", "addrText", "address", "", "SearchStringField", "", "addrPhone", "phone", "phone", "SearchStringField", "SearchColumnStringField"};
		
		private static string[] MessageFields = new string[] {"incoming", "", "isIncoming", "", "SearchColumnBooleanField", "emailed", "", "isEmailed", "", "SearchColumnBooleanField"};
		
		private static string[] EmployeeFields = new string[] {"hasOfflineAccess", "offlineAccess", "offlineAccess", "SearchBooleanField", "SearchColumnBooleanField"};
		
		private static string[] TimeBillFields = new string[] {"payrollItem", "payItem", "payItem", "SearchMultiSelectField", "SearchColumnSelectField", "supervisorApproval", "approved", "supervisorApproval", "SearchBooleanField", "SearchColumnBooleanField", "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField", "lastModifiedDate", "lastModified", "lastModified", "SearchDateField", "SearchColumnDateField", "isBillable", "billable", "isBillable", "SearchBooleanField", "SearchColumnBooleanField", "tranDate", "date", "date", "SearchDateField", "SearchColumnDateField"};
		
		private static string[] FileFields = new string[] {"lastModifiedDate", "modified", "modified", "SearchDateField", "SearchColumnDateField", "createdDate", "created", "created", "SearchDateField", "SearchColumnDateField", "fileSize", "documentSize", "documentSize", "SearchLongField", "SearchColumnLongField"};
		
		private static string[] FolderFields = new string[] {"isPrivate", "private", "", "SearchBooleanField", ""};
		
		private static string[] CampaignFields = new string[] {"totalRevenue", "", "revenue", "", "SearchColumnDoubleField"};
		
		private static string[] JobFields = new string[] {"entityStatus", "status", "entityStatus", "SearchMultiSelectField", "SearchColumnSelectField"};
		
		private static string[] OpportunityFields = new string[] {"estGrossProfit", "tranEstGrossProfit", "tranEstGrossProfit", "SearchDoubleField", "SearchColumnDoubleField", "estGrossProfitPercent", "tranEstGrossProfitPct", "tranEstGrossProfitPct", "SearchDoubleField", "SearchColumnDoubleField", "createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField", "totalCostEstimate", "tranCostEstimate", "tranCostEstimate", "SearchDoubleField", "SearchColumnDoubleField", "altSalesRangeLow", "rangeLowAlt", "rangeLowAlt", "SearchDoubleField", "SearchColumnDoubleField", "altSalesRangeHigh", "rangeHighAlt", "rangeHighAlt", "SearchDoubleField", "SearchColumnDoubleField"};
		
		private static string[] CalendarEventFields = new string[] {"endByDate", "", "endTime", "", "SearchColumnStringField"};
		
		private static string[] IssueFields = new string[] {"issueType", "type", "type", "SearchMultiSelectField", "SearchColumnStringField", "issueStatus", "status", "issueStatus", "SearchMultiSelectField", "SearchColumnSelectField", "newDetails", "details", "", "SearchStringField", ""};
		
		private static string[] SolutionFields = new string[] {"solutionCode", "code", "solutionCode", "SearchStringField", "SearchColumnStringField", "longDescription", "description", "description", "SearchStringField", "SearchColumnStringField", "displayOnline", "isOnline", "displayOnline", "SearchBooleanField", "SearchColumnBooleanField"};
		
		private static string[] SiteCategoryFields = new string[] {"website", "name", "name", "SearchMultiSelectField", "SearchColumnStringField"};
		
		/// <summary>
		/// Each inner array is one five-value entry keyed by its first item.
		/// ApplyCommonFieldOverride reads [1] as Owner and [2] as Category, which is the reverse of
		/// the per-table order. For the single createdDate entry both values are the same, so the
		/// outcome is identical.
		/// </summary>
		private static string[][] CommonFieldOverrides = new string[][] {new string[] {"createdDate", "dateCreated", "dateCreated", "SearchDateField", "SearchColumnDateField"}};
		
		/// <summary>
		/// Set at the start of Execute and later read by AddCustomRecordFields and ReportColumns,
		/// so those methods only work after Execute has stored it.
		/// </summary>
		private RequestContext context;
		
		private static string cacheLock = "";
		
		/// <summary>
		/// Static, so every instance shares it. InitializeCommonFieldCache fills it from
		/// CommonFieldOverrides once, and ApplyCommonFieldOverride only reads it.
		/// </summary>
		private static ColumnCache<string, string[]> commonFieldCache = new ColumnCache<string, string[]>();
		
		public string GetDescription()
		{
			string description = "";
			return description;
		}

		
		/// <summary>
		/// Main entry point. It reads settings, finds exactly one table record, fills
		/// primaryColumns and otherColumns through the custom-list, custom-record or
		/// predefined-table path, and then reports both lists. Every error is raised through
		/// ErrorFactory before any column is reported, so a failed request emits no rows.
		/// </summary>
		public void Execute(RequestContext requestContext)
		{
			this.context = requestContext;
			ILanguageService languageService = (ILanguageService) requestContext.oc("language.service");
			// Runs before anything reads ConnectionSettings or RequestRecord below, and before the
			// static cache is filled for ApplyCommonFieldOverride.
			this.Initialize(requestContext);
			ColumnLister.InitializeCommonFieldCache();
			string logFile = this.ConnectionSettings.nQ("logfile");
			// Stays 1 unless the verbosity setting passes its check. Every progress message in
			// this method is logged only at level 4 or above.
			int verbosity = 1;
			bool noVerbosity = ValueHelper.sR(this.ConnectionSettings.nQ("verbosity"));
			if (!noVerbosity)
			{
				verbosity = ValueHelper.P(this.ConnectionSettings.nQ("verbosity"), 1);
			}
			bool logDetails = verbosity >= 4;
			if (logDetails)
			{
				this.LogError(requestContext, "Listing table columns for " + requestContext.oS("tableName"), logFile);
			}
			bool noVersion = ValueHelper.sR(this.ConnectionSettings.nQ("version"));
			if (!noVersion)
			{
				string version = this.ConnectionSettings.nQ("version");
				// Only a value longer than five characters with '_' at index 4 is parsed. For
				// example "2014_1" (length 6, '_' at 4) yields the year from its first four
				// characters, while "2014" or "14_1" leave apiVersionYear at 2013.
				bool hasYearPrefix = version.Length > 5 && version.IndexOf('_') == 4;
				if (hasYearPrefix)
				{
					this.apiVersionYear = ValueHelper.sK(StringHelper.s(version, 0, 4));
				}
			}
			this.defaultColumnSize = this.ConnectionSettings.nQ("defaultcolumnsize");
			this.defaultAggregateSize = this.ConnectionSettings.nQ("defaultAggregateSize");
			bool noAggregateMode = ValueHelper.sR(this.ConnectionSettings.nQ("aggregateColumnMode"));
			if (!noAggregateMode)
			{
				this.aggregateColumnMode = this.ConnectionSettings.nQ("aggregateColumnMode");
			}
			string[] referenceColumnNames = null;
			bool noReferenceColumns = ValueHelper.sR(this.ConnectionSettings.nQ("includeReferenceColumns"));
			if (!noReferenceColumns)
			{
				// The configured list is split on ','. With no setting, only InternalId and Name
				// are used.
				referenceColumnNames = ValueHelper.LB(this.ConnectionSettings.nQ("includeReferenceColumns"), ',');
			}
			else
			{
				referenceColumnNames = new string[] {"InternalId", "Name"};
			}
			int referenceIndex = 0;
			while (referenceIndex < referenceColumnNames.Length)
			{
				// Entries are lowercased so the later Contains checks against lowercase literals,
				// and against childName.ToLower() in AddSchemaColumns, match whatever case was
				// configured.
				this.referenceColumns.Add(referenceColumnNames[referenceIndex].ToLower());
				referenceIndex++;
			}
			this.tableName = requestContext.oS("tableName");
			this.columnName = requestContext.oS("ColumnName");
			bool condition = ValueHelper.sR(this.tableName);
			if (condition)
			{
				throw ErrorFactory.I("ListColumns", "A TableName must be specified to retrieve column information.", new object[0]);
			}
			// RequestRecord carries the parameters for every following load. Keys set here stay in
			// place, and later branches add scriptid, searchname, customizationtype and others on
			// top of them.
			this.RequestRecord.bu("tablename", this.tableName);
			this.RequestRecord.bu("connectionobject", this.ConnectionSettings.nQ(TableResolver.bax));
			// First lookup: CustomFieldSearch resolves the table name to one descriptive record
			// holding listname, iscustomtable, searchname, searchtype and schemafile.
			this.searchResults.Clear();
			condition = verbosity >= 4;
			if (condition)
			{
				this.LogError(requestContext, "Getting basic table information for " + this.tableName, logFile);
			}
			((IRecordLoader) requestContext).un(new CustomFieldSearch(), this.RequestRecord, this);
			// Only a single result may continue. The zero and above-one checks raise different
			// errors, and everything after this reads position 0.
			condition = this.searchResults.I() == 0;
			if (condition)
			{
				throw ErrorFactory.I("ListColumns", "A table could not be found that matches {0}.", new object[]
				{
					requestContext.oS("tablename")
				});
			}
			condition = this.searchResults.I() > 1;
			if (condition)
			{
				throw ErrorFactory.I("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
				{
					requestContext.oS("tablename")
				});
			}
			SearchRecord tableRecord = (SearchRecord) this.searchResults.P(0);
			// Non-empty only for tables that expose a sublist. It controls how AddSchemaColumns
			// filters and renames columns, and whether list-level custom fields are fetched.
			string listName = tableRecord.nQ("listname");
			bool isCustomTable = ValueHelper.I(((SearchRecord) this.searchResults.P(0)).nQ("iscustomtable"), false);
			condition = isCustomTable;
			if (condition)
			{
				string searchName = ((SearchRecord) this.searchResults.P(0)).nQ("searchname");
				// A custom table whose searchname is GetList is a custom list, which gets fixed
				// columns and needs no further lookup.
				condition = searchName.Equals("GetList");
				if (condition)
				{
					this.AddCustomListColumns();
				}
				else
				{
					condition = verbosity >= 4;
					if (condition)
					{
						this.LogError(requestContext, "Found that we are working with a custom table. Getting field information for the custom table.", logFile);
					}
					// A custom record type: the type's own definition is fetched with GetList, and
					// the listnames value names the nested lists to request alongside
					// customFieldList.
					this.RequestRecord.bu("scriptid", tableRecord.nQ("scriptid"));
					this.RequestRecord.bu("internalid", tableRecord.nQ("internalid"));
					this.RequestRecord.bu("type", "customRecordType");
					this.RequestRecord.bu("basereftype", "CustomizationRef");
					this.RequestRecord.bu("listnames", "customFieldList_customField_filterList,customFieldList_customField_roleAccessList,customFieldList_customField_deptAccessList,customFieldList_customField_subAccessList,customFieldList_customField_translationsList");
					this.searchResults.Clear();
					this.Execute(new GetListCommand(), requestContext, this.RequestRecord, this);
					// Only more than one result is rejected here. The code below reads position 0
					// right away, so it expects at least one record.
					condition = this.searchResults.I() > 1;
					if (condition)
					{
						throw ErrorFactory.I("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
						{
							requestContext.oS("tablename")
						});
					}
					// AddCustomRecordStandardColumns and AddCustomRecordFields both read
					// searchResults position 0, so no load may run between this line and those
					// calls.
					tableRecord = (SearchRecord) this.searchResults.P(0);
					this.AddCustomRecordStandardColumns();
					condition = verbosity >= 4;
					if (condition)
					{
						this.LogError(requestContext, "Adding custom column information for the custom table.", logFile);
					}
					this.AddCustomRecordFields();
				}
			}
			else
			{
				condition = verbosity >= 4;
				if (condition)
				{
					this.LogError(requestContext, "Found that we are working with a predefined table. Getting field information for the table.", logFile);
				}
				// Subtype matching applies only to advanced transaction or item searches whose
				// record has no searchtype. It sets searchTypeIndex, which later feeds searchname,
				// the customization type and the appliesTo flag names.
				condition = ValueHelper.sR(tableRecord.nQ("searchname"));
				if (!condition)
				{
					condition = (tableRecord.nQ("searchname").Equals("TransactionSearchAdvanced") && !ValueHelper.sR(tableRecord.nQ("searchtype")));
					if (condition)
					{
						string baseName = this.tableName;
						// The table name is cut at its first '_' (when that is past position 0),
						// so a sublist table is matched by its parent record name. Comparison is
						// case-insensitive because both sides are lowercased.
						condition = baseName.IndexOf('_') > 0;
						if (condition)
						{
							baseName = StringHelper.s(baseName, 0, baseName.IndexOf('_'));
						}
						int typeIndex = 0;
						while (typeIndex < PredefinedSearchTables.A.Length)
						{
							condition = PredefinedSearchTables.A[typeIndex].ToLower().Equals(baseName.ToLower());
							if (condition)
							{
								this.searchTypeIndex = typeIndex;
								break;
							}
							typeIndex++;
						}
					}
					else
					{
						condition = (tableRecord.nQ("searchname").Equals("ItemSearchAdvanced") && !ValueHelper.sR(tableRecord.nQ("searchtype")));
						if (condition)
						{
							string baseName2 = this.tableName;
							condition = baseName2.IndexOf('_') > 0;
							if (condition)
							{
								baseName2 = StringHelper.s(baseName2, 0, baseName2.IndexOf('_'));
							}
							int typeIndex2 = 0;
							while (typeIndex2 < PredefinedSearchTables.r.Length)
							{
								condition = PredefinedSearchTables.r[typeIndex2].ToLower().Equals(baseName2.ToLower());
								if (condition)
								{
									this.searchTypeIndex = typeIndex2;
									break;
								}
								typeIndex2++;
							}
						}
					}
				}
				// The search name loses whichever suffix matches: SearchAdvanced, then Search,
				// then SearchBasic. If none matches, the name is kept whole. The result is sent as
				// searchname only when a subtype was found.
				string searchPrefix = tableRecord.nQ("searchname");
				condition = searchPrefix.EndsWith("SearchAdvanced");
				if (condition)
				{
					searchPrefix = StringHelper.s(searchPrefix, 0, searchPrefix.IndexOf("SearchAdvanced"));
				}
				else
				{
					condition = searchPrefix.EndsWith("Search");
					if (condition)
					{
						searchPrefix = StringHelper.s(searchPrefix, 0, searchPrefix.IndexOf("Search"));
					}
					else
					{
						condition = searchPrefix.EndsWith("SearchBasic");
						if (condition)
						{
							searchPrefix = StringHelper.s(searchPrefix, 0, searchPrefix.IndexOf("SearchBasic"));
						}
					}
				}
				condition = verbosity >= 4;
				if (condition)
				{
					this.LogError(requestContext, "SearchPrefix for the " + this.tableName + " was found to be " + searchPrefix, logFile);
				}
				condition = this.searchTypeIndex > -1;
				if (condition)
				{
					this.RequestRecord.bu("searchname", searchPrefix);
				}
				string schemaFile = tableRecord.nQ("schemafile");
				// Second lookup: NativeListCommand returns the schema description of the table.
				// Attribute and element entries, with their types and criteria metadata, are read
				// from position 0.
				this.searchResults.Clear();
				((IRecordLoader) requestContext).un(new NativeListCommand(), this.RequestRecord, this);
				condition = this.searchResults.I() > 1;
				if (condition)
				{
					throw ErrorFactory.I("ListColumns", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
					{
						requestContext.oS("tablename")
					});
				}
				SearchRecord schemaRecord = (SearchRecord) this.searchResults.P(0);
				string customizationType = "";
				// Must run before AddSchemaColumns, which consults fieldOverrides for every column
				// it builds.
				this.LoadFieldOverrides(this.tableName);
				condition = verbosity >= 4;
				if (condition)
				{
					this.LogError(requestContext, "Reporting attribute columns for the table.", logFile);
				}
				// Attributes are processed before elements. Each AddSchemaColumns call starts with
				// empty RecordRef and aggregate path lists, so a parent in one pass never hides
				// children in the other.
				this.AddSchemaColumns(schemaRecord, "attribute", listName);
				condition = ValueHelper.sR(tableRecord.nQ("listname"));
				if (!condition)
				{
					// List tables get a ListId key column. IsEnabled false makes it report as not
					// nullable, and it is appended to primaryColumns without sorting.
					TableOptions listIdColumn = this.CreateColumn("ListId", "");
					listIdColumn.Tag = "";
					listIdColumn.IsLocked = true;
					listIdColumn.IsEnabled = false;
					this.primaryColumns.Add(listIdColumn);
				}
				condition = verbosity >= 4;
				if (condition)
				{
					this.LogError(requestContext, "Reporting element columns for the table.", logFile);
				}
				this.AddSchemaColumns(schemaRecord, "element", listName);
				// NormalizeSchema stays false unless the setting passes its check. It only matters
				// for list tables, where it suppresses the body-level custom field fetch.
				bool normalizeSchema = false;
				condition = !ValueHelper.sR(this.ConnectionSettings.nQ("NormalizeSchema"));
				if (condition)
				{
					normalizeSchema = ValueHelper.I(this.ConnectionSettings.nQ("NormalizeSchema"), false);
				}
				condition = ValueHelper.I(this.ConnectionSettings.nQ("includeCustomFieldColumns"), true);
				if (condition)
				{
					// For list tables the record type is the part of the table name before '_'.
					// AddCustomFields compares it with appliesTo and rectype_name values.
					string recordType = this.tableName;
					condition = !ValueHelper.sR(listName);
					if (condition)
					{
						recordType = StringHelper.s(this.tableName, 0, this.tableName.IndexOf('_'));
					}
					// Body-level custom fields are skipped only when normalization is on and the
					// table is a list table. Line-level fields below are handled independently.
					condition = !(normalizeSchema && !ValueHelper.sR(listName));
					if (condition)
					{
						// The customization type is picked by the first rule that matches: named
						// tables, transaction search or a schema file starting with transactions,
						// item search, then schema file suffixes. When nothing matches it stays
						// empty and no customizations are fetched.
						condition = (this.tableName.Equals("PromotionCode") || this.tableName.Equals("Charge"));
						if (condition)
						{
							customizationType = "otherCustomField";
						}
						else
						{
							condition = ((this.searchTypeIndex > -1 && tableRecord.nQ("searchname").Equals("TransactionSearchAdvanced")) || schemaFile.StartsWith("transactions"));
							if (condition)
							{
								customizationType = "transactionBodyCustomField";
							}
							else
							{
								condition = (this.searchTypeIndex > -1 && tableRecord.nQ("searchname").Equals("ItemSearchAdvanced"));
								if (condition)
								{
									customizationType = "itemCustomField";
								}
								else
								{
									condition = schemaFile.EndsWith("accounting.xsd");
									if (condition)
									{
										customizationType = "otherCustomField";
									}
									else
									{
										condition = (schemaFile.EndsWith("employees.xsd") || schemaFile.EndsWith("relationships.xsd") || schemaFile.EndsWith("website.xsd"));
										if (condition)
										{
											customizationType = "entityCustomField";
										}
										else
										{
											condition = (schemaFile.EndsWith("scheduling.xsd") || schemaFile.EndsWith("marketing.xsd") || schemaFile.EndsWith("support.xsd"));
											if (condition)
											{
												customizationType = "crmCustomField";
											}
										}
									}
								}
							}
						}
						condition = !customizationType.Equals("");
						if (condition)
						{
							condition = verbosity >= 4;
							if (condition)
							{
								this.LogError(requestContext, "Reporting custom field columns for the table with customization type " + customizationType, logFile);
							}
							// The Clear, load, AddCustomFields order matters. AddCustomFields
							// walks searchResults, which at that point must hold exactly the
							// customizations just loaded.
							this.RequestRecord.bu("customizationtype", customizationType);
							this.RequestRecord.bu("includeinactives", "false");
							this.searchResults.Clear();
							this.Execute(new GetCustomizationsCommand(), requestContext, this.RequestRecord, this);
							this.AddCustomFields(recordType, customizationType);
						}
					}
					// hasLineCustomFieldList comes from the element pass above, so this check must
					// follow AddSchemaColumns. Column-level customizations get titles prefixed
					// with the list name, and their customfieldlistname is the list name plus
					// _customFieldListAggregate.
					condition = (this.hasLineCustomFieldList && ("itemList".Equals(listName) || "expenseList".Equals(listName) || "lineList".Equals(listName)));
					if (condition)
					{
						customizationType = "transactionColumnCustomField";
						this.RequestRecord.bu("customizationtype", customizationType);
						this.RequestRecord.bu("includeinactives", "false");
						this.searchResults.Clear();
						this.Execute(new GetCustomizationsCommand(), requestContext, this.RequestRecord, this);
						this.AddCustomFields(recordType, customizationType, listName, listName + "_customFieldListAggregate");
					}
				}
			}
			condition = verbosity >= 4;
			if (condition)
			{
				this.LogError(requestContext, "Reporting primary columns for the table.", logFile);
			}
			// Primary columns are reported before the others, so key columns come first in the
			// output whatever their titles.
			this.ReportColumns(this.primaryColumns);
			condition = verbosity >= 4;
			if (condition)
			{
				this.LogError(requestContext, "Reporting other columns for the table.", logFile);
			}
			this.ReportColumns(this.otherColumns);
			condition = verbosity >= 4;
			if (condition)
			{
				this.LogError(requestContext, "Finished processing metadata for the table " + this.tableName, logFile);
			}
		}
		
		/// <summary>
		/// Double-checked fill: the emptiness test is repeated after taking the lock, so concurrent
		/// first calls add the CommonFieldOverrides entries only once. Each entry is stored under
		/// its first element with the whole array as the value.
		/// </summary>
		private static void InitializeCommonFieldCache()
		{
			bool isEmpty = ColumnLister.commonFieldCache.m() == 0;
			if (isEmpty)
			{
				Monitor.Enter(ColumnLister.cacheLock);
				try
				{
					bool stillEmpty = ColumnLister.commonFieldCache.m() == 0;
					if (stillEmpty)
					{
						for (int index = 0; index < ColumnLister.CommonFieldOverrides.Length; index++)
						{
							ColumnLister.commonFieldCache.P(ColumnLister.CommonFieldOverrides[index][0], ColumnLister.CommonFieldOverrides[index]);
						}
					}
				}
				finally
				{
					Monitor.Exit(ColumnLister.cacheLock);
				}
			}
		}
		
		/// <summary>
		/// Callback for every loader in Execute. It appends without checks, so callers clear
		/// searchResults before each load.
		/// </summary>
		public void AddSearchResult(SearchRecord record)
		{
			this.searchResults.Add(record);
		}
		
		/// <summary>
		/// Turns the prefix-indexed entries (attribute or element) of a schema record into columns.
		/// Paths use '.' and ',' as nesting separators, which become '_' in names. RecordRef and
		/// aggregate parents are tracked as the loop runs, so hiding their children depends on
		/// parents appearing earlier in the record's order.
		/// </summary>
		private void AddSchemaColumns(SearchRecord record, string prefix, string listName)
		{
			// Local to one call: names of aggregate list columns seen so far, used to recognize
			// their nested list entries later in the loop.
			ColumnList aggregateListNames = new ColumnList();
			TypedList<string> recordRefPaths = new TypedList<string>();
			TypedList<string> aggregatePaths = new TypedList<string>();
			for (int i = 0; i < record.nF(prefix); i++)
			{
				bool isKey = false;
				string name = record.bd(prefix, i);
				string path = name;
				bool isHidden = false;
				bool condition = path.IndexOf('.') > 0;
				if (condition)
				{
					string childName = StringHelper.L(name, name.LastIndexOf('.') + 1);
					string parentPath = StringHelper.s(name, 0, name.LastIndexOf('.'));
					// A child of a RecordRef path is hidden unless its lowercase name is in
					// referenceColumns. With the defaults, only internalid and name children stay
					// visible.
					condition = (recordRefPaths.Contains(parentPath) && !this.referenceColumns.Contains(childName.ToLower()));
					if (condition)
					{
						isHidden = true;
					}
					else
					{
						// Children of an aggregate path are hidden while aggregateColumnMode
						// passes the Ignore check. This test is not repeated for comma paths
						// below, where only the RecordRef rule applies.
						condition = (StringHelper.X(this.aggregateColumnMode, "Ignore") && aggregatePaths.Contains(parentPath));
						if (condition)
						{
							isHidden = true;
						}
					}
					name = name.Replace(".", "_");
				}
				condition = (path.IndexOf(',') > 0);
				if (condition)
				{
					string childName2 = StringHelper.L(name, name.LastIndexOf(',') + 1);
					string parentPath2 = StringHelper.s(name, 0, name.LastIndexOf(','));
					condition = (recordRefPaths.Contains(parentPath2) && !this.referenceColumns.Contains(childName2.ToLower()));
					if (condition)
					{
						isHidden = true;
					}
					name = name.Replace(",", "_");
				}
				// Detects a customFieldList nested under the current list. The flag is only ever
				// set to true here and is never reset within one Execute.
				condition = (!ValueHelper.sR(listName) && path.StartsWith(listName + ",") && path.EndsWith("customFieldList"));
				if (condition)
				{
					int firstComma = path.IndexOf(',');
					int secondComma = StringHelper.L(path, firstComma + 1).IndexOf(',');
					bool isLineCustomFieldList = (secondComma > -1 && StringHelper.L(path, firstComma + secondComma + 2).IndexOf(',') == -1);
					if (isLineCustomFieldList)
					{
						this.hasLineCustomFieldList = true;
					}
				}
				string dataType = record.bd(prefix + "type", i);
				string internalType = dataType;
				string values = record.bd(prefix + "values", i);
				// A column named internalid becomes the key. It is locked, sent to primaryColumns
				// and reported as not nullable.
				bool isInternalId = StringHelper.X(name, "internalid");
				if (isInternalId)
				{
					isKey = true;
				}
				// The RecordRef path is recorded before the column filter and skip tests, so its
				// children are hidden even when the RecordRef column itself is dropped further
				// down.
				bool isRecordRef = dataType.Equals("platformCore:RecordRef");
				if (isRecordRef)
				{
					recordRefPaths.Add(path);
				}
				bool containsList = ValueHelper.I(record.bd(prefix + "containslist", i), false);
				// When a specific column was requested, every other entry is ignored here. The
				// comparison uses the '_'-joined name, before any aggregate postfix or list
				// trimming.
				bool otherColumnRequested = !ValueHelper.sR(this.columnName) && !StringHelper.X(name, this.columnName);
				if (!otherColumnRequested)
				{
					// Skipped: entries flagged onlist that contain no list and lie outside the
					// current list (or any onlist entry when the table has no list), and the entry
					// whose name equals the list name itself.
					bool skipColumn = (ValueHelper.I(record.bd(prefix + "onlist", i), false) && !containsList && (ValueHelper.sR(listName) || !name.StartsWith(listName))) || (!ValueHelper.sR(listName) && listName.Equals(name));
					if (!skipColumn)
					{
						bool isListChild = false;
						bool isOnList = ValueHelper.I(record.bd(prefix + "onlist", i), false);
						if (isOnList)
						{
							// An onlist entry whose name extends an aggregate list seen earlier is
							// a nested child. If it contains a list it becomes hidden and is kept;
							// otherwise it is dropped by the check that follows.
							for (int j = 0; j < aggregateListNames.I(); j++)
							{
								string aggregateName = (string) aggregateListNames.P(j);
								bool isChild = (name.Length > aggregateName.Length && name.StartsWith(aggregateName));
								if (isChild)
								{
									isListChild = true;
									bool childContainsList = containsList;
									if (childContainsList)
									{
										isHidden = true;
									}
									break;
								}
							}
						}
						bool skipListChild = (isListChild && !isHidden);
						if (!skipListChild)
						{
							// Simple means it has enumerated values or a type starting with xsd:.
							// Complex entries survive only as aggregates (when they contain a
							// list) or when already hidden; every other complex entry is skipped
							// by continue.
							bool isSimpleType = (!ValueHelper.sR(values) || dataType.IndexOf("xsd:") == 0);
							if (!isSimpleType)
							{
								bool isAggregateList = containsList;
								if (isAggregateList)
								{
									bool addListName = (ValueHelper.sR(listName) || name.StartsWith(listName + "_"));
									if (addListName)
									{
										aggregateListNames.Add(name);
									}
									// Aggregate columns get the inherited postfix on their name
									// and internal type aggregate, and their path is recorded so
									// later children can be hidden under the Ignore mode.
									name += this.GetAggregatePostfix();
									internalType = "aggregate";
									bool ignoreAggregates = StringHelper.X(this.aggregateColumnMode, "Ignore");
									if (ignoreAggregates)
									{
										isHidden = true;
									}
									aggregatePaths.Add(path);
								}
								else
								{
									bool keepHidden = isHidden;
									if (!keepHidden)
									{
										continue;
									}
								}
							}
							bool isNormalized = true;
							// normalized is false for columns of a list table that lie outside the
							// list, except internalid and lastModifiedDate.
							bool notOnList = !ValueHelper.sR(listName) && !name.StartsWith(listName + "_") && !isInternalId && !name.Equals("lastModifiedDate");
							if (notOnList)
							{
								isNormalized = false;
							}
							// Names inside the list keep the list prefix but drop one segment
							// after it when a further '_' follows, so nested list fields are
							// flattened under the list name.
							bool startsWithList = !ValueHelper.sR(listName) && name.StartsWith(listName + "_");
							if (startsWithList)
							{
								string value = StringHelper.L(name, listName.Length + 1);
								bool hasSubList = value.IndexOf('_') > 0;
								if (hasSubList)
								{
									value = StringHelper.L(value, value.IndexOf('_') + 1);
								}
								name = StringHelper.s(name, 0, listName.Length + 1) + value;
							}
							// The lowercased XSD type is mapped to datetime, long, double, boolean
							// or int. Every other type, including enums and references, becomes
							// string.
							dataType = dataType.ToLower();
							bool isDate = (dataType.Equals("xsd:date") || dataType.Equals("xsd:datetime"));
							if (isDate)
							{
								dataType = "datetime";
							}
							else
							{
								bool isLong = dataType.Equals("xsd:long");
								if (isLong)
								{
									dataType = "long";
								}
								else
								{
									bool isDouble = dataType.Equals("xsd:double");
									if (isDouble)
									{
										dataType = "double";
									}
									else
									{
										bool isBoolean = dataType.Equals("xsd:boolean");
										if (isBoolean)
										{
											dataType = "boolean";
										}
										else
										{
											bool isInt = dataType.Equals("xsd:int");
											if (isInt)
											{
												dataType = "int";
											}
											else
											{
												dataType = "string";
											}
										}
									}
								}
							}
							TableOptions column = new TableOptions();
							// The property names differ from the keys ReportColumns writes:
							// IsVisible goes out as normalized, IsReadOnly as ishidden, Subtitle
							// (the schema path) as internalcolumnname, and Header as internaltype.
							column.IsVisible = isNormalized;
							column.IsReadOnly = isHidden;
							column.Subtitle = path;
							column.Header = internalType;
							column.Tag = record.bd(prefix + "criteriatype", i);
							// The length guard keeps Substring(6) in range. For example
							// criteriatype SearchStringField becomes ExtraData
							// SearchColumnStringField by replacing the leading six characters,
							// Search, with SearchColumn.
							bool hasCriteriaType = column.Tag.Length > 6;
							if (hasCriteriaType)
							{
								column.ExtraData = "SearchColumn" + record.bd(prefix + "criteriatype", i).Substring(6);
								// For nested paths the criteria column name is extended with the
								// path from its first ',' (or else its first '.'), and only when
								// the record supplies a non-empty criteria column name.
								bool isNestedPath = (path.IndexOf(',') > -1 || path.IndexOf('.') > -1);
								if (isNestedPath)
								{
									column.Category = record.bd(prefix + "criteriacolumnname", i);
									bool hasCriteriaColumn = !ValueHelper.sR(column.Category);
									if (hasCriteriaColumn)
									{
										column.Category += ((path.IndexOf(',') > -1) ? StringHelper.L(path, path.IndexOf(',')) : StringHelper.L(path, path.IndexOf('.')));
									}
								}
								else
								{
									column.Category = record.bd(prefix + "criteriacolumnname", i);
								}
							}
							column.Note = dataType;
							column.Title = name;
							column.Owner = record.bd(prefix + "searchcolumn", i);
							column.IsLocked = isInternalId;
							bool isString = dataType.Equals("string");
							// String sizes in order of precedence: defaultAggregateSize for
							// aggregates, then defaultColumnSize, then 5000 for aggregates, 2000
							// for long text fields and 250 otherwise. Non-string columns get no
							// Footer here.
							if (isString)
							{
								bool useAggregateSize = (!ValueHelper.sR(this.defaultAggregateSize) && internalType.Equals("aggregate"));
								if (useAggregateSize)
								{
									column.Footer = this.defaultAggregateSize;
								}
								else
								{
									bool useDefaultSize = (dataType.Equals("string") && !ValueHelper.sR(this.defaultColumnSize));
									if (useDefaultSize)
									{
										column.Footer = this.defaultColumnSize;
									}
									else
									{
										bool isAggregate = internalType.Equals("aggregate");
										if (isAggregate)
										{
											column.Footer = "5000";
										}
										else
										{
											bool isLongText = this.IsLongTextField(column.Subtitle);
											if (isLongText)
											{
												column.Footer = "2000";
											}
											else
											{
												column.Footer = "250";
											}
										}
									}
								}
							}
							column.Body = values;
							// Read without the index i, so every column built from this record
							// receives the same value.
							column.Comment = (ValueHelper.sR(record.nQ("maxoccurs")) ? "" : record.nQ("maxoccurs"));
							// Nullable when elementminoccurs at this index is 0 and the column is
							// not a key. That key is used for both the attribute and the element
							// pass.
							column.IsEnabled = (ValueHelper.P(record.bd("elementminoccurs", i), 0) == 0 && !column.IsLocked);
							column.IsHidden = false;
							// A per-table override for the exact schema path takes priority. Only
							// when none exists is the shared common override consulted, so both
							// never apply to the same column.
							bool hasOverride = this.fieldOverrides.ContainsKey(column.Subtitle);
							if (hasOverride)
							{
								TableOptions overrideColumn = (TableOptions) this.fieldOverrides.e(column.Subtitle);
								column.Category = overrideColumn.Category;
								column.Owner = overrideColumn.Owner;
								column.Tag = overrideColumn.Tag;
								column.ExtraData = overrideColumn.ExtraData;
							}
							else
							{
								this.ApplyCommonFieldOverride(column);
							}
							bool isPrimary = column.IsLocked;
							if (isPrimary)
							{
								this.InsertSorted(this.primaryColumns, column);
							}
							else
							{
								this.InsertSorted(this.otherColumns, column);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fixed column set for custom lists. valueId is the key and is appended straight to
		/// primaryColumns; the rest go through InsertSorted, and all share the
		/// customValueList,customValue path prefix in their Subtitle.
		/// </summary>
		private void AddCustomListColumns()
		{
			TableOptions valueIdColumn = this.CreateColumn("valueId", "valueId");
			valueIdColumn.Note = "long";
			valueIdColumn.Header = "long";
			valueIdColumn.Subtitle = "customValueList,customValue,valueId";
			valueIdColumn.IsLocked = true;
			this.primaryColumns.Add(valueIdColumn);
			TableOptions valueColumn = this.CreateColumn("value", "value");
			valueColumn.Note = "string";
			valueColumn.Header = "string";
			valueColumn.Subtitle = "customValueList,customValue,value";
			this.InsertSorted(this.otherColumns, valueColumn);
			TableOptions inactiveColumn = this.CreateColumn("isInactive", "isinactive");
			inactiveColumn.Note = "boolean";
			inactiveColumn.Header = "boolean";
			inactiveColumn.Subtitle = "customValueList,customValue,isInactive";
			this.InsertSorted(this.otherColumns, inactiveColumn);
			TableOptions abbreviationColumn = this.CreateColumn("Abbreviation", "abbreviation");
			abbreviationColumn.Note = "string";
			abbreviationColumn.Header = "string";
			abbreviationColumn.Subtitle = "customValueList,customValue,abbreviation";
			this.InsertSorted(this.otherColumns, abbreviationColumn);
		}
		
		/// <summary>
		/// Returns true only for an exact match against the listed field names. A nested path that
		/// merely ends in one of them gets the default 250 size in AddSchemaColumns.
		/// </summary>
		private bool IsLongTextField(string fieldName)
		{
			bool result = false;
			bool isOtherField = (!fieldName.Equals("memo") && !fieldName.Equals("note") && !fieldName.Equals("comments") && !fieldName.Equals("newSolutionFromMsg") && !fieldName.Equals("escalationMessage") && !fieldName.Equals("incomingMessage") && !fieldName.Equals("outgoingMessage") && !fieldName.Equals("searchSolution"));
			if (!isOtherField)
			{
				result = true;
			}
			return result;
		}
		
		/// <summary>
		/// Overload for body-level customizations: no list name prefix and no customfieldlistname.
		/// </summary>
		private void AddCustomFields(string recordType, string customizationType)
		{
			this.AddCustomFields(recordType, customizationType, "", "");
		}
		
		/// <summary>
		/// Walks the customization records in searchResults and adds a column for each one that
		/// applies to recordType. Applicability comes from includeAll, an appliesTo flag built from
		/// appliesToPrefix, a rectype_name match, or a per-record-type fallback flag, tried in that
		/// order.
		/// </summary>
		private void AddCustomFields(string recordType, string customizationType, string listName, string customFieldListName)
		{
			string appliesToField = "";
			bool includeAll = false;
			bool condition = StringHelper.X(recordType, "SupportCase");
			if (condition)
			{
				appliesToField = "AppliesToCase";
			}
			else
			{
				condition = StringHelper.X(recordType, "ManufacturingOperationTask");
				if (condition)
				{
					appliesToField = "AppliesToMfgProjectTask";
				}
				else
				{
					condition = StringHelper.X(recordType, "CalendarEvent");
					if (condition)
					{
						appliesToField = "AppliesToEvent";
					}
					else
					{
						condition = StringHelper.X(recordType, "Job");
						if (condition)
						{
							appliesToField = "AppliesToProject";
						}
						else
						{
							// ResourceAllocation tables and item customizations take every
							// returned customization without any flag test.
							condition = (StringHelper.X(recordType, "ResourceAllocation") || customizationType.Equals("itemCustomField"));
							if (condition)
							{
								includeAll = true;
							}
						}
					}
				}
			}
			bool useSimpleNames = false;
			bool useInternalNames = false;
			string appliesToPrefix = "";
			// The prefix names the per-record flag to read. For example entityCustomField with
			// recordType Customer reads appliesToCustomer. otherCustomField has no prefix and
			// matches on rectype_name instead.
			condition = customizationType.Equals("transactionBodyCustomField");
			if (condition)
			{
				appliesToPrefix = "body";
			}
			else
			{
				condition = customizationType.Equals("transactionColumnCustomField");
				if (condition)
				{
					appliesToPrefix = "col";
				}
				else
				{
					condition = customizationType.Equals("otherCustomField");
					if (condition)
					{
						appliesToPrefix = "";
					}
					else
					{
						condition = (customizationType.Equals("entityCustomField") || customizationType.Equals("crmCustomField") || customizationType.Equals("itemCustomField"));
						if (condition)
						{
							appliesToPrefix = "appliesTo";
						}
					}
				}
			}
			condition = !ValueHelper.sR(this.ConnectionSettings.nQ("usesimplenames"));
			if (condition)
			{
				useSimpleNames = ValueHelper.I(this.ConnectionSettings.nQ("usesimplenames"), false);
			}
			condition = !ValueHelper.sR(this.ConnectionSettings.nQ("useInternalNamesForCustomizations"));
			if (condition)
			{
				useInternalNames = ValueHelper.I(this.ConnectionSettings.nQ("useInternalNamesForCustomizations"), false);
			}
			for (int index = 0; index < this.searchResults.I(); index++)
			{
				SearchRecord record = (SearchRecord) this.searchResults.P(index);
				bool include = includeAll;
				condition = include;
				if (!condition)
				{
					condition = !ValueHelper.sR(appliesToPrefix);
					if (condition)
					{
						// When a search subtype was found, the flag name comes from the
						// PredefinedSearchTables array for that subtype: one array for body fields
						// and another for every other customization type.
						condition = (this.searchTypeIndex > -1);
						if (condition)
						{
							condition = customizationType.Equals("transactionBodyCustomField");
							if (condition)
							{
								include = ValueHelper.I(record.nQ(appliesToPrefix + PredefinedSearchTables.l[this.searchTypeIndex]), false);
							}
							else
							{
								include = ValueHelper.I(record.nQ(appliesToPrefix + PredefinedSearchTables.m[this.searchTypeIndex]), false);
							}
						}
						else
						{
							include = ValueHelper.I(record.nQ(appliesToPrefix + recordType), false);
						}
					}
					else
					{
						condition = (!ValueHelper.sR(record.nQ("rectype_name")) && StringHelper.X(recordType, record.nQ("rectype_name")));
						if (condition)
						{
							include = true;
						}
					}
					// The fallback flag, such as AppliesToCase for SupportCase, is tried only when
					// the main test did not include the field.
					condition = (!include && !ValueHelper.sR(appliesToField));
					if (condition)
					{
						include = ValueHelper.I(record.nQ(appliesToField), false);
					}
				}
				condition = include;
				if (condition)
				{
					TableOptions column = new TableOptions();
					column.Code = record.nQ("record_internalid");
					column.Kind = record.nQ("scriptid");
					// Here Subtitle is always the internal id, whatever the API year. This differs
					// from AddCustomRecordFields, which switches to the script id above 2013.
					column.Subtitle = record.nQ("record_internalid");
					column.Status = customFieldListName;
					condition = useInternalNames;
					if (condition)
					{
						condition = (this.apiVersionYear > 2013);
						if (condition)
						{
							column.Title = ValueHelper.sX(column.Kind);
						}
						else
						{
							column.Title = ValueHelper.sX(column.Code);
						}
					}
					else
					{
						column.Title = ValueHelper.sX(record.nQ("label"));
					}
					condition = !ValueHelper.sR(listName);
					if (condition)
					{
						// The list prefix is added before simplification, so ValueHelper.sY
						// receives the prefixed title.
						column.Title = listName + "_" + column.Title;
					}
					condition = useSimpleNames;
					if (condition)
					{
						column.Title = ValueHelper.sY(column.Title);
					}
					column.Header = record.nQ("fieldtype");
					this.AddCustomFieldColumn(column);
				}
			}
		}
		
		/// <summary>
		/// Adds the custom record type's own fields from the record GetList returned. The
		/// customfieldlist_customfield values are read at matching indices, with the count taken
		/// from the internalid entries.
		/// </summary>
		private void AddCustomRecordFields()
		{
			ILanguageService languageService = (ILanguageService) this.context.oc("language.service");
			bool useSimpleNames = false;
			bool useInternalNames = false;
			bool condition = !ValueHelper.sR(this.ConnectionSettings.nQ("usesimplenames"));
			if (condition)
			{
				useSimpleNames = ValueHelper.I(this.ConnectionSettings.nQ("usesimplenames"), false);
			}
			condition = !ValueHelper.sR(this.ConnectionSettings.nQ("useInternalNamesForCustomizations"));
			if (condition)
			{
				useInternalNames = ValueHelper.I(this.ConnectionSettings.nQ("useInternalNamesForCustomizations"), false);
			}
			SearchRecord record = (SearchRecord) this.searchResults.P(0);
			int fieldCount = record.nF("customfieldlist_customfield_internalid");
			for (int i = 0; i < fieldCount; i++)
			{
				TableOptions column = new TableOptions();
				column.Kind = record.bd("customfieldlist_customfield_scriptid", i);
				column.Code = record.bd("customfieldlist_customfield_internalid", i);
				condition = (this.apiVersionYear > 2013);
				if (condition)
				{
					column.Subtitle = record.bd("customfieldlist_customfield_scriptid", i);
				}
				else
				{
					column.Subtitle = record.bd("customfieldlist_customfield_internalid", i);
				}
				condition = useInternalNames;
				if (condition)
				{
					condition = (this.apiVersionYear > 2013);
					if (condition)
					{
						column.Title = ValueHelper.sX(column.Kind);
					}
					else
					{
						column.Title = ValueHelper.sX(column.Code);
					}
				}
				else
				{
					column.Title = record.bd("customfieldlist_customfield_label", i);
				}
				condition = useSimpleNames;
				if (condition)
				{
					// Custom record titles go through ValueHelper.sU, whereas AddCustomFields uses
					// ValueHelper.sY for the same setting.
					column.Title = ValueHelper.sU(column.Title);
				}
				column.Header = record.bd("customfieldlist_customfield_fieldtype", i);
				this.AddCustomFieldColumn(column);
			}
		}
		
		/// <summary>
		/// Shared by both custom field paths. It fills the search metadata from the customization
		/// field type in Header and sets Owner and Category to the Subtitle. _help and _inlineHTML
		/// fields yield no column at all.
		/// </summary>
		private void AddCustomFieldColumn(TableOptions column)
		{
			bool addColumn = true;
			column.IsLocked = false;
			column.IsDirty = true;
			column.IsEnabled = true;
			column.IsHidden = false;
			column.Owner = column.Subtitle;
			column.Category = column.Subtitle;
			bool isDisplayOnly = (column.Header.Equals("_help") || column.Header.Equals("_inlineHTML"));
			if (!isDisplayOnly)
			{
				bool isDate = (column.Header.Equals("_datetime") || column.Header.Equals("_date") || column.Header.Equals("_timeOfDay"));
				if (isDate)
				{
					// _datetime and _timeOfDay both report as datetime and _date as date. All
					// three share the date search types.
					isDate = column.Header.Equals("_datetime");
					if (isDate)
					{
						column.Note = "datetime";
					}
					else
					{
						isDate = column.Header.Equals("_date");
						if (isDate)
						{
							column.Note = "date";
						}
						else
						{
							isDate = column.Header.Equals("_timeOfDay");
							if (isDate)
							{
								column.Note = "datetime";
							}
						}
					}
					column.Tag = "SearchDateCustomField";
					column.ExtraData = "SearchColumnDateCustomField";
				}
				else
				{
					bool isDouble = (column.Header.Equals("_currency") || column.Header.Equals("_decimalNumber") || column.Header.Equals("_percent"));
					if (isDouble)
					{
						column.Note = "double";
						column.Tag = "SearchDoubleCustomField";
						column.ExtraData = "SearchColumnDoubleCustomField";
					}
					else
					{
						bool isCheckBox = column.Header.Equals("_checkBox");
						if (isCheckBox)
						{
							column.Note = "boolean";
							column.Tag = "SearchBooleanCustomField";
							column.ExtraData = "SearchColumnBooleanCustomField";
						}
						else
						{
							bool isInteger = column.Header.Equals("_integerNumber");
							if (isInteger)
							{
								column.Note = "long";
								column.Tag = "SearchLongCustomField";
								column.ExtraData = "SearchColumnLongCustomField";
							}
							else
							{
								// Select-like fields: multiple select, document, image and
								// list/record. Only _multipleSelect gets the multi-select column
								// search type.
								bool isSelect = (column.Header.Equals("_multipleSelect") || column.Header.Equals("_document") || column.Header.Equals("_image") || column.Header.Equals("_listRecord"));
								if (isSelect)
								{
									column.Note = "string";
									column.Tag = "SearchMultiSelectCustomField";
									bool isMultiSelect = column.Header.Equals("_multipleSelect");
									if (isMultiSelect)
									{
										column.ExtraData = "SearchColumnMultiSelectCustomField";
									}
									else
									{
										column.ExtraData = "SearchColumnSelectCustomField";
									}
									bool hasAggregateSize = !ValueHelper.sR(this.defaultAggregateSize);
									if (hasAggregateSize)
									{
										column.Footer = this.defaultAggregateSize;
									}
									else
									{
										bool hasColumnSize = !ValueHelper.sR(this.defaultColumnSize);
										if (hasColumnSize)
										{
											column.Footer = this.defaultColumnSize;
										}
										else
										{
											column.Footer = "2000";
										}
									}
									TableOptions internalIdColumn = new TableOptions();
									TableOptions externalIdColumn = new TableOptions();
									TableOptions typeIdColumn = new TableOptions();
									// Copies are taken after sizes and search types are set but
									// before the suffixes are added. Each companion keeps the base
									// Owner and Category while its Title and Subtitle gain the id
									// suffix, for example field_internalId with path
									// field.internalId.
									column.CopyTo(internalIdColumn);
									column.CopyTo(externalIdColumn);
									column.CopyTo(typeIdColumn);
									internalIdColumn.Title = internalIdColumn.Title + "_internalId";
									internalIdColumn.Subtitle = internalIdColumn.Subtitle + ".internalId";
									externalIdColumn.Title = externalIdColumn.Title + "_externalId";
									externalIdColumn.Subtitle = externalIdColumn.Subtitle + ".externalId";
									typeIdColumn.Title = typeIdColumn.Title + "_typeId";
									typeIdColumn.Subtitle = typeIdColumn.Subtitle + ".typeId";
									// Multi-select companions take plural titles, for example
									// field_internalIds, field_externalIds and field_typeIds.
									bool pluralNames = column.Header.Equals("_multipleSelect");
									if (pluralNames)
									{
										internalIdColumn.Title += "s";
										externalIdColumn.Title += "s";
										typeIdColumn.Title += "s";
									}
									bool includeInternalId = this.referenceColumns.Contains("internalid");
									if (includeInternalId)
									{
										this.InsertSorted(this.otherColumns, internalIdColumn);
									}
									bool includeExternalId = this.referenceColumns.Contains("externalid");
									if (includeExternalId)
									{
										this.InsertSorted(this.otherColumns, externalIdColumn);
									}
									bool includeType = this.referenceColumns.Contains("type");
									if (includeType)
									{
										this.InsertSorted(this.otherColumns, typeIdColumn);
									}
									// Without name in referenceColumns only the id companions are
									// reported, and the select column itself is dropped.
									bool excludeName = !this.referenceColumns.Contains("name");
									if (excludeName)
									{
										addColumn = false;
									}
								}
								else
								{
									column.Note = "string";
									column.Tag = "SearchStringCustomField";
									column.ExtraData = "SearchColumnStringCustomField";
									bool hasColumnSize = !ValueHelper.sR(this.defaultColumnSize);
									if (hasColumnSize)
									{
										column.Footer = this.defaultColumnSize;
									}
									else
									{
										column.Footer = "250";
									}
								}
							}
						}
					}
				}
				bool shouldAdd = addColumn;
				if (shouldAdd)
				{
					this.InsertSorted(this.otherColumns, column);
				}
			}
		}
		
		/// <summary>
		/// Builds the lowercase title set once and then tries numbered suffixes starting at 2. For
		/// example, if name and name2 already exist, name becomes name3. The suffix is appended to
		/// the original casing.
		/// </summary>
		private string GetUniqueColumnName(ColumnList columns, string baseName)
		{
			string uniqueName = baseName;
			ColumnList existingNames = new ColumnList();
			for (int i = 0; i < columns.I(); i++)
			{
				TableOptions column = (TableOptions) columns.P(i);
				existingNames.Add(column.Title.ToLower());
			}
			int suffix = 1;
			while (existingNames.Contains(uniqueName.ToLower()))
			{
				suffix++;
				uniqueName = baseName + suffix.ToString();
			}
			return uniqueName;
		}
		
		/// <summary>
		/// Keeps columns ordered by lowercase title. The new column goes before the first existing
		/// title that sorts after it, or is appended. An equal title is renamed through
		/// GetUniqueColumnName and inserted again, so the list never holds two titles that differ
		/// only by case.
		/// </summary>
		private void InsertSorted(ColumnList columns, TableOptions newColumn)
		{
			bool inserted = false;
			for (int i = 0; i < columns.I(); i++)
			{
				TableOptions column = (TableOptions) columns.P(i);
				// String.CompareTo is culture-sensitive, so the order follows the current
				// culture's rules rather than plain character codes.
				bool isAfter = column.Title.ToLower().CompareTo(newColumn.Title.ToLower()) > 0;
				if (isAfter)
				{
					columns.P(newColumn, i);
					inserted = true;
					break;
				}
				bool isSame = column.Title.ToLower().CompareTo(newColumn.Title.ToLower()) == 0;
				if (isSame)
				{
					newColumn.Title = this.GetUniqueColumnName(columns, newColumn.Title);
					this.InsertSorted(columns, newColumn);
					inserted = true;
					break;
				}
			}
			bool notInserted = !inserted;
			if (notInserted)
			{
				columns.Add(newColumn);
			}
		}
		
		/// <summary>
		/// Standard columns for a custom record type: internalId as a disabled key, externalId,
		/// isInactive, optional columns decided by the record's flags, and owner reference columns
		/// chosen by referenceColumns. Every optional column is added only when ValueHelper.I
		/// returns false for its flag.
		/// </summary>
		private void AddCustomRecordStandardColumns()
		{
			SearchRecord record = (SearchRecord) this.searchResults.P(0);
			TableOptions internalIdColumn = this.CreateColumn("internalId", "internalId");
			internalIdColumn.IsLocked = true;
			internalIdColumn.Tag = "SearchMultiSelectField";
			internalIdColumn.ExtraData = "SearchColumnSelectField";
			internalIdColumn.IsEnabled = false;
			this.InsertSorted(this.primaryColumns, internalIdColumn);
			TableOptions externalIdColumn = this.CreateColumn("externalId", "externalId");
			externalIdColumn.Tag = "SearchMultiSelectField";
			externalIdColumn.ExtraData = "SearchColumnSelectField";
			this.InsertSorted(this.otherColumns, externalIdColumn);
			TableOptions inactiveColumn = this.CreateColumn("isInactive", "isInactive");
			inactiveColumn.Note = "boolean";
			inactiveColumn.Header = "boolean";
			inactiveColumn.Tag = "SearchBooleanField";
			inactiveColumn.ExtraData = "SearchColumnBooleanField";
			this.InsertSorted(this.otherColumns, inactiveColumn);
			bool enabled = !ValueHelper.I(record.nQ("includeName"), false);
			if (enabled)
			{
				TableOptions nameColumn = this.CreateColumn("name", "name");
				this.InsertSorted(this.otherColumns, nameColumn);
			}
			enabled = !ValueHelper.I(record.nQ("enableNumbering"), false);
			if (enabled)
			{
				TableOptions recordIdColumn = this.CreateColumn("customRecordId", "customRecordId");
				recordIdColumn.Note = "string";
				recordIdColumn.Header = "string";
				recordIdColumn.Tag = "";
				recordIdColumn.ExtraData = "";
				this.InsertSorted(this.otherColumns, recordIdColumn);
			}
			enabled = !ValueHelper.I(record.nQ("showId"), false);
			if (enabled)
			{
				TableOptions idColumn = this.CreateColumn("id", "id");
				idColumn.IsHidden = true;
				idColumn.Note = "long";
				idColumn.Header = "long";
				idColumn.Footer = "";
				idColumn.Tag = "SearchLongField";
				idColumn.ExtraData = "SearchColumnLongField";
				this.InsertSorted(this.otherColumns, idColumn);
			}
			enabled = !ValueHelper.I(record.nQ("showCreationDate"), false);
			if (enabled)
			{
				TableOptions createdColumn = this.CreateColumn("created", "created");
				createdColumn.Note = "datetime";
				createdColumn.Header = "dateTimes";
				createdColumn.Tag = "SearchDateField";
				createdColumn.ExtraData = "SearchColumnDateField";
				this.InsertSorted(this.otherColumns, createdColumn);
			}
			enabled = !ValueHelper.I(record.nQ("showLastModified"), false);
			if (enabled)
			{
				TableOptions lastModifiedColumn = this.CreateColumn("lastModified", "lastModified");
				lastModifiedColumn.Note = "datetime";
				lastModifiedColumn.Header = "dateTimes";
				lastModifiedColumn.Tag = "SearchDateField";
				lastModifiedColumn.ExtraData = "SearchColumnDateField";
				this.InsertSorted(this.otherColumns, lastModifiedColumn);
			}
			// The owner reference columns all share the Owner and Category value owner and differ
			// only in title, one for each of name, internalid, externalid and type found in
			// referenceColumns.
			enabled = this.referenceColumns.Contains("name");
			if (enabled)
			{
				TableOptions ownerNameColumn = this.CreateColumn("owner_name", "owner");
				ownerNameColumn.Note = "string";
				ownerNameColumn.Header = "RecordRef";
				ownerNameColumn.Tag = "SearchMultiSelectField";
				ownerNameColumn.ExtraData = "SearchColumnSelectField";
				this.InsertSorted(this.otherColumns, ownerNameColumn);
			}
			enabled = this.referenceColumns.Contains("internalid");
			if (enabled)
			{
				TableOptions ownerInternalIdColumn = this.CreateColumn("owner_internalId", "owner");
				ownerInternalIdColumn.Note = "string";
				ownerInternalIdColumn.Header = "RecordRef";
				ownerInternalIdColumn.Tag = "SearchMultiSelectField";
				ownerInternalIdColumn.ExtraData = "SearchColumnSelectField";
				this.InsertSorted(this.otherColumns, ownerInternalIdColumn);
			}
			enabled = this.referenceColumns.Contains("externalid");
			if (enabled)
			{
				TableOptions ownerExternalIdColumn = this.CreateColumn("owner_externalId", "owner");
				ownerExternalIdColumn.Note = "string";
				ownerExternalIdColumn.Header = "RecordRef";
				ownerExternalIdColumn.Tag = "SearchMultiSelectField";
				ownerExternalIdColumn.ExtraData = "SearchColumnSelectField";
				this.InsertSorted(this.otherColumns, ownerExternalIdColumn);
			}
			enabled = this.referenceColumns.Contains("type");
			if (enabled)
			{
				TableOptions ownerTypeColumn = this.CreateColumn("owner_type", "owner");
				ownerTypeColumn.Note = "string";
				ownerTypeColumn.Header = "RecordRef";
				ownerTypeColumn.Tag = "SearchMultiSelectField";
				ownerTypeColumn.ExtraData = "SearchColumnSelectField";
				this.InsertSorted(this.otherColumns, ownerTypeColumn);
			}
		}
		
		/// <summary>
		/// Starting point for fixed columns: a nullable, visible, non-key string column with string
		/// search types. Callers change only what differs.
		/// </summary>
		private TableOptions CreateColumn(string title, string internalName)
		{
			TableOptions column = new TableOptions();
			column.Subtitle = internalName;
			column.Title = title;
			column.Category = internalName;
			column.Owner = internalName;
			column.Note = "string";
			column.Tag = "SearchStringField";
			column.ExtraData = "SearchColumnStringField";
			column.Header = "string";
			bool hasColumnSize = !ValueHelper.sR(this.defaultColumnSize);
			if (hasColumnSize)
			{
				column.Footer = this.defaultColumnSize;
			}
			else
			{
				column.Footer = "250";
			}
			column.Body = "";
			column.Code = "";
			column.IsEnabled = true;
			column.IsLocked = false;
			column.IsHidden = false;
			column.IsDirty = false;
			column.IsVisible = true;
			return column;
		}
		
		/// <summary>
		/// Emits one output row for each column, in list order. Property names do not match the
		/// keys: IsLocked becomes IsKey, IsEnabled isnullable, IsHidden isreadonly, IsReadOnly
		/// ishidden, IsDirty iscustom, IsVisible normalized, Footer columnsize, Status
		/// customfieldlistname, Kind scriptid and Code internalid.
		/// </summary>
		private void ReportColumns(ColumnList columns)
		{
			for (int i = 0; i < columns.I(); i++)
			{
				TableOptions column = (TableOptions) columns.P(i);
				string value = this.FormatColumnName(column.Title);
				this.context.MM("internalcolumnname", column.Subtitle);
				this.context.MM("internaltype", column.Header);
				this.context.MM("customfieldlistname", column.Status);
				this.context.MM("columnname", value);
				this.context.MM("searchcolumn", column.Owner);
				// ExtraData and Tag can be null on columns whose override or criteria data never
				// set them, so they are written as empty text instead.
				this.context.MM("selecttype", column.ExtraData ?? "");
				this.context.MM("internalid", column.Code);
				this.context.MM("scriptid", column.Kind);
				this.context.MM("criteriatype", column.Tag ?? "");
				this.context.MM("values", column.Body);
				this.context.MM("IsKey", string.Concat(column.IsLocked));
				this.context.MM("columnsize", column.Footer);
				this.context.MM("description", "The " + value + " of the " + this.tableName + ".");
				this.context.MM("isnullable", string.Concat(column.IsEnabled));
				this.context.MM("isreadonly", string.Concat(column.IsHidden));
				this.context.MM("systemdatatype", column.Note);
				this.context.MM("DataType", column.Note);
				this.context.MM("iscustom", string.Concat(column.IsDirty));
				this.context.MM("ishidden", string.Concat(column.IsReadOnly));
				this.context.MM("normalized", string.Concat(column.IsVisible));
				this.context.MM("criteriacolumnname", column.Category);
				this.context.MM("maxoccurance", column.Comment);
				this.context.oM();
			}
		}
		
		/// <summary>
		/// Builds the display name from the '_'-separated parts. When there are several parts, each
		/// non-empty part gets an upper-cased first character and is joined with '_', and empty
		/// parts keep their underscore. A single-part name only has its first character
		/// upper-cased.
		/// </summary>
		private string FormatColumnName(string name)
		{
			string result = "";
			string[] parts = ValueHelper.LB(name, '_');
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				bool hasParts = parts.Length > 1;
				if (hasParts)
				{
					bool isEmptyPart = part.Length == 0;
					if (isEmptyPart)
					{
						result += "_";
					}
					else
					{
						bool isFirst = result.Length == 0;
						if (isFirst)
						{
							result = StringHelper.s(part, 0, 1).ToUpper() + StringHelper.s(part, 1, part.Length);
						}
						else
						{
							result = string.Concat(new string[]
							{
								result,
								"_",
								StringHelper.s(part, 0, 1).ToUpper(),
								StringHelper.s(part, 1, part.Length)
							});
						}
					}
				}
			}
			bool isEmpty = result.Equals("");
			if (isEmpty)
			{
				result = StringHelper.s(name, 0, 1).ToUpper() + StringHelper.s(name, 1, name.Length);
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds fieldOverrides for the table before schema columns are built. Only the first
		/// matching name applies: names up to Employee go through StringHelper.X, while TimeBill
		/// onward need an exact, case-sensitive match. Any other table gets an empty map.
		/// </summary>
		private void LoadFieldOverrides(string tableName)
		{
			this.fieldOverrides = new ColumnMap();
			bool matches = StringHelper.X(tableName, "Account");
			if (matches)
			{
				this.AddFieldOverrides(ColumnLister.AccountFields);
			}
			else
			{
				matches = StringHelper.X(tableName, "Classification");
				if (matches)
				{
					this.AddFieldOverrides(ColumnLister.ClassificationFields);
				}
				else
				{
					matches = StringHelper.X(tableName, "Department");
					if (matches)
					{
						this.AddFieldOverrides(ColumnLister.DepartmentFields);
					}
					else
					{
						matches = StringHelper.X(tableName, "ExpenseCategory");
						if (matches)
						{
							this.AddFieldOverrides(ColumnLister.ExpenseCategoryFields);
						}
						else
						{
							matches = StringHelper.X(tableName, "ItemRevision");
							if (matches)
							{
								this.AddFieldOverrides(ColumnLister.ItemRevisionFields);
							}
							else
							{
								matches = StringHelper.X(tableName, "Location");
								if (matches)
								{
									this.AddFieldOverrides(ColumnLister.LocationFields);
								}
								else
								{
									matches = StringHelper.X(tableName, "RevRecTemplate");
									if (matches)
									{
										this.AddFieldOverrides(ColumnLister.RevRecTemplateFields);
									}
									else
									{
										matches = StringHelper.X(tableName, "Subsidiary");
										if (matches)
										{
											this.AddFieldOverrides(ColumnLister.SubsidiaryFields);
										}
										else
										{
											matches = StringHelper.X(tableName, "Message");
											if (matches)
											{
												this.AddFieldOverrides(ColumnLister.MessageFields);
											}
											else
											{
												matches = StringHelper.X(tableName, "Employee");
												if (matches)
												{
													this.AddFieldOverrides(ColumnLister.EmployeeFields);
												}
												else
												{
													matches = tableName.Equals("TimeBill");
													if (matches)
													{
														this.AddFieldOverrides(ColumnLister.TimeBillFields);
													}
													else
													{
														matches = tableName.Equals("File");
														if (matches)
														{
															this.AddFieldOverrides(ColumnLister.FileFields);
														}
														else
														{
															matches = tableName.Equals("Folder");
															if (matches)
															{
																this.AddFieldOverrides(ColumnLister.FolderFields);
															}
															else
															{
																matches = tableName.Equals("Campaign");
																if (matches)
																{
																	this.AddFieldOverrides(ColumnLister.CampaignFields);
																}
																else
																{
																	matches = tableName.Equals("Job");
																	if (matches)
																	{
																		this.AddFieldOverrides(ColumnLister.JobFields);
																	}
																	else
																	{
																		matches = tableName.Equals("Opportunity");
																		if (matches)
																		{
																			this.AddFieldOverrides(ColumnLister.OpportunityFields);
																		}
																		else
																		{
																			matches = tableName.Equals("CalendarEvent");
																			if (matches)
																			{
																				this.AddFieldOverrides(ColumnLister.CalendarEventFields);
																			}
																			else
																			{
																				matches = tableName.Equals("Issues");
																				if (matches)
																				{
																					this.AddFieldOverrides(ColumnLister.IssueFields);
																				}
																				else
																				{
																					matches = tableName.Equals("Solution");
																					if (matches)
																					{
																						this.AddFieldOverrides(ColumnLister.SolutionFields);
																					}
																					else
																					{
																						matches = tableName.Equals("SiteCategory");
																						if (matches)
																						{
																							this.AddFieldOverrides(ColumnLister.SiteCategoryFields);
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
		}
		
		/// <summary>
		/// Consumes the flat array five entries at a time, keyed by the schema path in the first
		/// slot. A repeated path goes to fieldOverrides.Y again, so with duplicates the outcome
		/// depends on that map.
		/// </summary>
		private void AddFieldOverrides(string[] fields)
		{
			int index = 0;
			while (index < fields.Length)
			{
				TableOptions column = new TableOptions();
				column.Category = fields[index + 1];
				column.Owner = fields[index + 2];
				column.Tag = fields[index + 3];
				column.ExtraData = fields[index + 4];
				this.fieldOverrides.Y(fields[index], column);
				index += 5;
			}
		}
		
		/// <summary>
		/// Consulted only when no per-table override matched. It reads by Subtitle, the schema
		/// path, so only a top-level path equal to a cache key such as createdDate is affected.
		/// </summary>
		private void ApplyCommonFieldOverride(TableOptions column)
		{
			bool hasOverride = ColumnLister.commonFieldCache.Contains(column.Subtitle);
			if (hasOverride)
			{
				string[] overrideValues = (string[]) ColumnLister.commonFieldCache.O(column.Subtitle);
				column.Owner = overrideValues[1];
				column.Category = overrideValues[2];
				column.Tag = overrideValues[3];
				column.ExtraData = overrideValues[4];
			}
		}
	}
}
