/*
 * Builds an .rsd schema for a NetSuite saved search by running the search once and inferring
 * columns from the returned rows. Execute checks that the operation is allowed, composes the
 * search XML from SearchType and the version, and runs it with itself as the sink so the sample
 * rows land in PendingRecords. Plain fields and custom-field list entries go into two tables of
 * ColumnInfo, typed from sample values or from declared custom field types. Both tables are sorted
 * by name and written as read-only attr elements, followed by a GET script that replays the
 * search. The text goes to a file under Location, to a supplied stream, or back through FileData.
 */
using System;
namespace NetSuiteConnector
{
	internal class SavedSearchSchemaWriter : NetSuiteRequest, IRecordHandler, IResultSink
	{
		/// <summary>
		/// Schema entry for one column. One instance per name is kept across all sample rows, and
		/// Field accumulates its type.
		/// </summary>
		internal sealed class ColumnInfo
		{
			public string Name;
			public string Description;
			public bool IsRequired = false;
			public bool IsCustom = false;
			public FieldTypeInfo Field = null;
		}

		public string GetDefaultText()
		{
			string text = "";
			return text;
		}

		public void Execute(ConfigSource config)
		{
			Initialize(config);
			this.Context = config;
			string idColumnSize = "32";
			bool doublesAsDecimal = true;
			// Double columns are written with type code 7 unless this setting turns that off.
			doublesAsDecimal = Connection.Wz(ProviderConstants2.ReportDoublesAsDecimalSetting, doublesAsDecimal);
			if (!StringUtil.Ot(Connection.DD(ProviderConstants2.InternalIdColumnSizeSetting)))
			{
				idColumnSize = Connection.DD(ProviderConstants2.InternalIdColumnSizeSetting);
			}
			// The whole operation is refused unless the connection allows this target.
			if (!Connection.up(OperationTarget.V))
			{
				string errorCode = "CreateSchemaStatement";
				string errorText = "The provider does not allow the \"{0}\" operation.";
				object[] errorArgs = new object[] { "CreateSavedSearchSchema" };
				throw MessageFormatter.s(errorCode, errorText, errorArgs);
			}
			string location = Connection.DD("Location");
			StreamValue stream = (StreamValue) config.nB("stream:FileStream");
			// Disk writes go through the "diskio" check whenever a Location is set, since a
			// Location takes priority over a stream.
			if (!StringUtil.Ot(location))
			{
				Connection.J("diskio", "CreateSavedSearchSchema");
			}
			string version = NetSuiteRequest.GetNsVersionFromConnection(Connection);
			// Falls back to 2013 when the version is shorter than four characters; otherwise its
			// first four characters are parsed, so 2014_1 gives 2014.
			int versionYear = 2013;
			if (version.Length >= 4)
			{
				versionYear = StringUtil.hF(TextSlicer.l(version, 0, 4));
			}
			Record.qB("pagesize", string.Concat(1000));
			// The number of sample rows defaults to 50 when resultstosample is not given.
			Record.qB("limit", StringUtil.yh(config.nn("resultstosample"), "50"));
			string searchNamespace = "";
			string searchType = config.nn("SearchType");
			string savedSearchAttribute = "";
			string searchRecordType = "";
			// Four search types have fixed namespaces and advanced search record types. Any other
			// type is resolved through its table metadata's namespaceuri and searchname.
			if (searchType.Equals("GroupMember"))
			{
				searchNamespace = "urn:common_" + version + ".platform.webservices.netsuite.com";
				searchRecordType = "GroupMemberSearchBasic";
			}
			else
			{
				if (searchType.Equals("Item"))
				{
					searchNamespace = "urn:accounting_" + version + ".lists.webservices.netsuite.com";
					searchRecordType = "ItemSearchAdvanced";
				}
				else
				{
					if (searchType.Equals("Transaction"))
					{
						searchNamespace = "urn:sales_" + version + ".transactions.webservices.netsuite.com";
						searchRecordType = "TransactionSearchAdvanced";
					}
					else
					{
						if (searchType.Equals("CustomRecord"))
						{
							searchNamespace = "urn:customization_" + version + ".setup.webservices.netsuite.com";
							searchRecordType = "CustomRecordSearchAdvanced";
						}
						else
						{
							RecordMetadata tableMetadata = TypeMapper.h(Connection, null, null, searchType, true, true);
							searchNamespace = StringUtil.yh(tableMetadata.go("other:namespaceuri"), "");
							searchRecordType = StringUtil.yh(tableMetadata.go("other:searchname"), "");
						}
					}
				}
			}
			Record.qB("searchid", config.nn("SavedSearchId"));
			Record.qB("pageindex", "0");
			this.PendingRecords.Clear();
			// The savedSearchId attribute is added only when an id is given, and the id is passed
			// through StringUtil.Oi twice.
			if (!StringUtil.Ot(config.nn("savedsearchid")))
			{
				savedSearchAttribute = " platformSearch:savedSearchId=\"" + StringUtil.Oi(StringUtil.Oi(config.nn("savedsearchid"))) + "\"";
			}
			string searchXml = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
			string format = searchXml;
			object[] formatArgs = new object[] { version, searchNamespace, searchRecordType, savedSearchAttribute };
			// For example, version 2014_1 and SearchType Item give a searchRecord typed
			// platformSearch:ItemSearchAdvanced in the urn:accounting_2014_1.lists namespace.
			searchXml = string.Format(format, formatArgs);
			Record.qB("query", searchXml);
			Record.qB("isjoin", "true");
			ExecuteSync(new SearchRequest(), config, Record, this);
			LookupTable<string, ColumnInfo> columns = new LookupTable<string, ColumnInfo>();
			ItemList2<string> seenNames = new ItemList2<string>();
			LookupTable<string, ColumnInfo> customColumns = new LookupTable<string, ColumnInfo>();
			for (int rowIndex = 0; rowIndex < this.PendingRecords.N(); rowIndex++)
			{
				ItemList2<string> fieldNames = new ItemList2<string>();
				SearchRow row = this.PendingRecords.C(rowIndex);
				string[] allFields = row.Fm("*");
				string customFieldKey = "customfieldlist_customfield_internalid";
				// Versions after 2013 identify custom fields by script id rather than internal id.
				if (versionYear > 2013)
				{
					customFieldKey = "customfieldlist_customfield_scriptid";
				}
				ItemList2<string> customFieldLists = new ItemList2<string>();
				for (int i = 0; i < allFields.Length; i++)
				{
					// Each plain field becomes a column candidate once. Custom field list fields
					// ending in the id key are kept aside, and other customfieldlist, paging and
					// platformcommon fields are dropped.
					if (!allFields[i].Contains("customfieldlist") && !StringUtil.yW(allFields[i], "pageindex") && !StringUtil.yW(allFields[i], "searchid") && !fieldNames.Contains(allFields[i]) && !allFields[i].EndsWith("platformcommon"))
					{
						fieldNames.Add(allFields[i]);
						continue;
					}
					if (allFields[i].EndsWith(customFieldKey))
					{
						customFieldLists.Add(allFields[i]);
					}
				}
				for (int i = 0; i < fieldNames.N(); i++)
				{
					ColumnInfo column = new ColumnInfo();
					column.Name = fieldNames.C(i);
					string value;
					// A field with more than one value in this row is not sampled from this row.
					if (row.FD(column.Name) > 1)
					{
						continue;
					}
					value = row.Fa(column.Name);
					// The _searchvalue suffix is dropped, so x_searchvalue and x share one column.
					column.Name = column.Name.Replace("_searchvalue", "");
					// The first row that shows a name creates its column; later rows reuse the
					// stored one so that samples accumulate.
					if (!seenNames.Contains(column.Name))
					{
						seenNames.Add(column.Name);
						column.Description = "The SavedSearch column " + column.Name + ".";
						DateParseOptions options = new DateParseOptions();
						options.r();
						options.J = true;
						options.V = true;
						options.y = true;
						options.C = true;
						options.l = true;
						DateParseOptions formatOptions = options;
						string[] formats = new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" };
						formatOptions.S = formats;
						column.Field = new FieldTypeInfo(column.Name, options);
					}
					else
					{
						column = columns.w(column.Name);
					}
					// Once a column's type reads string, later samples are no longer passed to
					// Field.C.
					if (!column.Field.T().Equals("string"))
					{
						column.Field.C(value);
					}
					columns.J(column.Name, column);
				}
				foreach (string listField in customFieldLists)
				{
					// The prefix is everything before customfieldlist, so
					// x_customfieldlist_customfield_scriptid gives x_, and custom columns keep
					// that prefix.
					string prefix = TextSlicer.l(listField, 0, listField.IndexOf("customfieldlist"));
					string columnPrefix = prefix;
					string fieldPrefix = prefix + "customfieldlist_customfield_";
					for (int i = 0; i < row.FD(listField); i++)
					{
						string fieldName = row.qX(listField, i);
						ColumnInfo column = new ColumnInfo();
						if (!seenNames.Contains(columnPrefix + fieldName))
						{
							seenNames.Add(columnPrefix + fieldName);
							column.IsCustom = true;
							column.Name = columnPrefix + fieldName;
							DateParseOptions options = new DateParseOptions();
							options.r();
							options.J = true;
							options.V = true;
							options.y = true;
							options.C = true;
							options.l = true;
							DateParseOptions formatOptions = options;
							string[] formats = new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" };
							formatOptions.S = formats;
							column.Field = new FieldTypeInfo(column.Name, options);
						}
						else
						{
							// A name seen before may be stored only under its _internalId form,
							// which happens when its first value was an internal id; this fallback
							// finds that entry.
							column = customColumns.w(columnPrefix + fieldName);
							if (column == null)
							{
								column = customColumns.w(columnPrefix + fieldName + "_internalId");
							}
						}
						string value = "";
						string fieldType = this.MapCustomFieldType(row.qX(fieldPrefix + "searchvalue_type", i));
						// A value with an internal id makes this the _internalId column, so
						// custentity5 becomes custentity5_internalId, and the id is taken as the
						// value.
						if (row.FD(fieldPrefix + "searchvalue_internalid") > i && !StringUtil.Ot(row.qX(fieldPrefix + "searchvalue_internalid", i)))
						{
							if (!column.Name.EndsWith("_internalId"))
							{
								column = new ColumnInfo();
								column.IsCustom = true;
								column.Name = columnPrefix + fieldName + "_internalId";
								DateParseOptions options = new DateParseOptions();
								options.r();
								options.J = true;
								options.V = true;
								options.y = true;
								options.C = true;
								options.l = true;
								DateParseOptions formatOptions = options;
								string[] formats = new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" };
								formatOptions.S = formats;
								column.Field = new FieldTypeInfo(column.Name, options);
							}
							value = row.qX(fieldPrefix + "searchvalue_internalid", i);
							// A custom label adds a sibling column named with the customlabel
							// suffix.
							if (row.FD(fieldPrefix + "customlabel") > i && !StringUtil.Ot(row.qX(fieldPrefix + "customlabel", i)))
							{
								ColumnInfo labelColumn = this.CreateLabelColumn(column, "customlabel");
								customColumns.J(labelColumn.Name, labelColumn);
							}
						}
						else
						{
							if (row.FD(fieldPrefix + "searchvalue") > i && !StringUtil.Ot(row.qX(fieldPrefix + "searchvalue", i)))
							{
								value = row.qX(fieldPrefix + "searchvalue", i);
								// A declared custom field type is set directly; only an unknown
								// type falls back to sampling the value.
								if (!fieldType.Equals("unknown"))
								{
									column.Field.e(fieldType);
								}
								else
								{
									if (!column.Field.T().Equals("string"))
									{
										column.Field.C(value);
									}
								}
							}
						}
						// Stored under its final name, so a column switched to _internalId is kept
						// apart from the plain name.
						customColumns.J(column.Name, column);
						column.Description = "The CustomField column " + column.Name + ".";
					}
				}
			}
			// Both tables are written in name order, plain columns before custom ones.
			ItemList2<ColumnInfo> sortedColumns = this.SortColumns(columns);
			ItemList2<ColumnInfo> sortedCustomColumns = this.SortColumns(customColumns);
			// Backslashes and square brackets in the name and description are escaped before they
			// reach the schema.
			string searchName = EscapeBrackets(this.Context.nn("SavedSearch"));
			string description = EscapeBrackets(this.Context.nn("SavedSearchDescription"));
			if (description == null || description.Equals(""))
			{
				description = "The SavedSearch " + searchName + ".";
			}
			if (!StringUtil.Ot(location))
			{
				if (!location.EndsWith(PathHelper.G()))
				{
					location += PathHelper.G();
				}
			}
			// A leading underscore in the derived table name is stripped.
			string tableName = StringUtil.Og(searchName);
			if (tableName.IndexOf('_') == 0)
			{
				tableName = TextSlicer.cD(tableName, 1);
			}
			string fileName = tableName + ".rsd";
			if (!StringUtil.Ot(location))
			{
				// The path is Location, then a SuiteTalk folder, then the table name with .rsd,
				// joined by PathHelper.G().
				location = location + "SuiteTalk" + PathHelper.G() + fileName;
			}
			PathTracker builder = new PathTracker();
			builder.FX("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");
			builder.FX("  <api:info title=\"").FX(tableName).FX("\" description=\"").FX(StringUtil.Oi(description)).FX("\" other:version=\"").FX("20").FX("\">\r\n\r\n");
			bool forceString = false;
			int dataType = -1;
			for (int i = 0; i < sortedColumns.N(); i++)
			{
				dataType = -1;
				forceString = false;
				ColumnInfo column = sortedColumns.C(i);
				// Columns with no inferred type become strings. Columns named internalid or ending
				// in _internalid that have a known type become strings of size 32.
				if (column.Field.T().Equals("unknown"))
				{
					column.Field.e("string");
				}
				else
				{
					if (StringUtil.yW(column.Name, "internalid") || column.Name.ToLower().EndsWith("_internalid"))
					{
						forceString = true;
						column.Field.e("string");
					}
				}
				// Decimal reporting fixes the type code at 7; otherwise the code is mapped from
				// the type name, and DateTimeConstants.G supplies the size values for the attr.
				if (doublesAsDecimal && column.Field.T().Equals("double"))
				{
					dataType = 7;
				}
				else
				{
					dataType = DateTimeConstants.x(column.Field.T());
				}
				int[] sizes = DateTimeConstants.G(Connection, dataType, null, null, null, false);
				if (forceString)
				{
					sizes[0] = 32;
				}
				builder.FX("    <attr name=\"").FX(StringUtil.Xa(column.Name, false, true)).FX("\" xs:type=\"").FX(DateTimeConstants.y(dataType)).FX("\" ").FX(TypeMapper.e(dataType, sizes[0], sizes[1], sizes[2])).FX(" description=\"").FX(column.Description).FX("\" other:iscustom=\"").FX(column.IsCustom).FX("\" other:savedsearchcolumnname=\"").FX(column.Name).FX("\" readonly=\"true\"/>").FX("\r\n");
			}
			for (int i = 0; i < sortedCustomColumns.N(); i++)
			{
				dataType = -1;
				forceString = false;
				ColumnInfo column = sortedCustomColumns.C(i);
				// Custom columns follow the same typing and sizing rules as the plain columns
				// above.
				if (column.Field.T().Equals("unknown"))
				{
					column.Field.e("string");
				}
				else
				{
					if (StringUtil.yW(column.Name, "internalid") || column.Name.ToLower().EndsWith("_internalid"))
					{
						forceString = true;
						column.Field.e("string");
					}
				}
				if (doublesAsDecimal && column.Field.T().Equals("double"))
				{
					dataType = 7;
				}
				else
				{
					dataType = DateTimeConstants.x(column.Field.T());
				}
				int[] sizes = DateTimeConstants.G(Connection, dataType, null, null, null, false);
				if (forceString)
				{
					sizes[0] = 32;
				}
				builder.FX("    <attr name=\"").FX(StringUtil.Xa(column.Name, false, true)).FX("\" xs:type=\"").FX(DateTimeConstants.y(dataType)).FX("\" ").FX(TypeMapper.e(dataType, sizes[0], sizes[1], sizes[2])).FX(" description=\"").FX(column.Description).FX("\" other:iscustom=\"").FX(column.IsCustom).FX("\" other:savedsearchcolumnname=\"").FX(column.Name).FX("\" readonly=\"true\"/>").FX("\r\n");
			}
			builder.FX("  </api:info>").FX("\r\n\r\n\r\n\r\n");
			// The script section replays the saved search with isjoin set and pushes each returned
			// row.
			builder.FX("<api:script method=\"GET\">").FX("\r\n");
			builder.FX("  <api:set attr=\"savedsearchid\" value=\"" + config.nn("SavedSearchId") + "\"/>" + "\r\n");
			builder.FX("  <api:set attr=\"searchtype\" value=\"" + searchType + "\"/>" + "\r\n");
			builder.FX("  <api:set attr=\"isjoin\" value=\"true\"/>").FX("\r\n");
			builder.FX("  <api:call op=\"netsuiteadoExecuteSavedSearch\">").FX("\r\n");
			builder.FX("    <api:push/>").FX("\r\n");
			builder.FX("  </api:call>").FX("\r\n\r\n");
			builder.FX("</api:script>").FX("\r\n\r\n\r\n");
			builder.FX("</api:script>");
			try
			{
				// Output goes to the file when Location is set, otherwise to the supplied stream;
				// with neither, the schema text is returned through FileData.
				bool returnData = false;
				if (!StringUtil.Ot(location))
				{
					Cryptography.V(this.Context, builder.ToString(), location, 2, false);
				}
				else
				{
					if (stream == null)
					{
						returnData = true;
					}
					else
					{
						stream.ng(StringUtil.Sp(builder.ToString()));
					}
				}
				this.Context.qY("result", "success");
				config.qY("FileData", returnData ? StringUtil.Sk(builder.ToString()) : "");
				this.Context.qY("schemafile", location);
				// The columns count covers only plain columns, not custom ones.
				this.Context.qY("columns", string.Concat(columns.u()));
				this.Context.qk("Schema: " + searchName + ".rsd", "The schema " + location + " was created.");
			}
			catch (ConnectorException2 ex)
			{
				// Write failures from the connector or the file system are rethrown as a
				// CreateSavedSearchSchema error carrying the underlying message.
				string errorCode = "CreateSavedSearchSchema";
				string errorText = "An error occurred when writing to the file: {0}";
				object[] errorArgs = new object[] { StringUtil.kl(ex) };
				throw ErrorMessages2.CreateException(errorCode, errorText, errorArgs);
			}
			catch (System.IO.IOException ex)
			{
				string errorCode = "CreateSavedSearchSchema";
				string errorText = "An error occurred when writing to the file: {0}";
				object[] errorArgs = new object[] { ex.Message };
				throw ErrorMessages2.CreateException(errorCode, errorText, errorArgs);
			}
		}

		/// <summary>
		/// Insertion sort by key: each key goes before the first stored column whose name compares
		/// greater, or at the end, so keys b, a, c give a, b, c. Keys equal the stored names, and
		/// string.CompareTo compares them culture-sensitively.
		/// </summary>
		private ItemList2<ColumnInfo> SortColumns(LookupTable<string, ColumnInfo> table)
		{
			ItemList2<ColumnInfo> sorted = new ItemList2<ColumnInfo>();
			ConnectionStringCursor keys = table.J();
			while (keys.Ea())
			{
				string key = (string) keys.EL();
				bool inserted = false;
				for (int i = 0; i < sorted.N(); i++)
				{
					string name = sorted.C(i).Name;
					if (key.CompareTo(name) < 0)
					{
						sorted.cL(table.w(key), i);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					sorted.Add(table.w(key));
				}
			}
			return sorted;
		}

		/// <summary>
		/// Collects the rows from the saved search run, which Execute then reads as samples.
		/// </summary>
		public void AddRow(SearchRow row)
		{
			this.PendingRecords.Add(row);
		}

		/// <summary>
		/// Maps a declared custom field ref type to a type name. An empty or missing name gives
		/// unknown. The boolean, date, double and long refs give boolean, datetime, double and
		/// integer. Any other non-empty name gives string.
		/// </summary>
		private string MapCustomFieldType(string typeName)
		{
			string fieldType = "unknown";
			if (!StringUtil.Ot(typeName))
			{
				if (typeName.Equals("BooleanCustomFieldRef"))
				{
					fieldType = "boolean";
				}
				else
				{
					if (typeName.Equals("DateCustomFieldRef"))
					{
						fieldType = "datetime";
					}
					else
					{
						if (typeName.Equals("DoubleCustomFieldRef"))
						{
							fieldType = "double";
						}
						else
						{
							if (typeName.Equals("LongCustomFieldRef"))
							{
								fieldType = "integer";
							}
							else
							{
								fieldType = "string";
							}
						}
					}
				}
			}
			return fieldType;
		}

		/// <summary>
		/// Names the label after the source name up to its last underscore, so
		/// custentity5_internalId with suffix customlabel gives custentity5_customlabel. The label
		/// shares the source's FieldTypeInfo instance, so type changes to one show in the other.
		/// </summary>
		private ColumnInfo CreateLabelColumn(ColumnInfo source, string suffix)
		{
			ColumnInfo label = new ColumnInfo();
			string name = source.Name;
			label.IsCustom = source.IsCustom;
			label.IsRequired = source.IsRequired;
			label.Field = source.Field;
			label.Name = TextSlicer.l(name, 0, name.LastIndexOf("_")) + "_" + suffix;
			label.Description = "The CustomField column " + label.Name + ".";
			ColumnInfo result = label;
			return result;
		}

		/// <summary>
		/// Backslashes are doubled first so the escapes added for brackets are not doubled again;
		/// a[b] becomes a\[b\], and null is returned unchanged.
		/// </summary>
		private static string EscapeBrackets(string value)
		{
			if (value != null)
			{
				value = value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
			}
			return value;
		}

		public SavedSearchSchemaWriter()
		{
		}
	}
}
