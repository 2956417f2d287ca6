/*
 * Builds the column schema for one SharePoint list. Execute resolves the requested list through
 * Capabilities.Tz and stores its table names in Row. It then clears Rows and passes Row and itself
 * to Re, using Opf for a version view and DescribeListOperation otherwise. BuildColumns reads the
 * field bags in Rows, filters them by connection settings, maps field types to data types, and
 * adds _ID companions for lookup-like fields plus four pseudo columns. It renames columns whose Pf
 * keys collide and writes each column as a schema row through Request. The isVersionView field
 * carries the lookup result from Execute's try block to the branch that picks the describe
 * operation.
 */
using System;
using System.Collections.Generic;


namespace SharePointConnector
{
	class ListColumnsCommand : BulkOperationBase, ICommand, IResponseHandler
	{
		/// <summary>
		/// Filled by the static constructor. TitleDisplayNames and TitleInternalNames are compared
		/// pairwise, by index, in the two-argument IsTitleColumn.
		/// </summary>
		static string[] TitleDisplayNames;
		static string[] TitleInternalNames;
		/// <summary>
		/// Field types whose columns get IsReadOnly "true" before the basename and FileLeafRef
		/// rules are tried.
		/// </summary>
		static string[] ReadOnlyTypes;
		public void Execute(IRequestContext context)
		{
			string originalTable, listName, baseTemplate;
			BatchRequest list;
			string edition;
			bool isOnline;
			PropertyBag versionId, versionLabel;
			// Work goes on only when hY holds for the schemaname value or Ko matches it with
			// "SOAP". Otherwise Execute returns before Initialize and writes no columns.
			bool check = ODataHelper.hY(context.YY("schemaname")) || ODataHelper.Ko("SOAP", context.YY("schemaname"));
			if(!check)
			{
				return;
			}
			Initialize(context);
			originalTable = "";
			listName = context.YY("List");
			Row.bl("List", context.YY("List"));
			baseTemplate = "";
			// Any failure in the lookup or in the reads that follow it is rethrown through
			// ErrorFactory.x with "SharePoint Exception" and the text from ExceptionFormatter.k.
			try 
			{ 
				// Both "list" and "query:table" get the list's internal table name, while listName
				// keeps the raw List parameter for BuildColumns.
				list = Capabilities.Tz(context, listName, true); Row.bl("list", list.jm("internaltablename"));
				Row.bl("query:table", list.jm("internaltablename"));
				baseTemplate = ODataHelper.KI(list.jm("basetemplate"), "");
				isVersionView = ODataHelper.Kq(list.jm("isversionview"), false);
				check = !isVersionView;
				if(!check)
				{
					// Only a version view records its source table. That table then replaces the
					// view name in Row for the Opf request.
					originalTable = list.jm("originaltablename");
				}
			}
			catch (System.Exception ex) 
			{ throw ErrorFactory.x("SharePoint Exception", ExceptionFormatter.k(ex)); }
			// When hY holds for the stored "list" value, the raw List parameter is used for both
			// "list" and "query:table" instead.
			check = !ODataHelper.hY(Row.vR("list"));
			if(!check)
			{
				Row.bl("list", listName);
				Row.bl("query:table", listName);
			}
			// Rows is cleared before either describe request, so BuildColumns sees only fields
			// gathered after this point.
			this.Rows.Clear();
			// The Opf branch runs only for a version view whose original table is non-empty per
			// hY. A version view without one falls to DescribeListOperation.
			check = !isVersionView || ODataHelper.hY(originalTable);
			if(!check)
			{
				Row.bl("list", originalTable);
				((IQueryExecutor)context).Re(new Opf(), Row, this);
				edition = Row.vR("edition");
				// edition is compared exactly and case-sensitively with "sharepointonline" and
				// "online". Only on a match are the VersionID and VersionLabel fields added, after
				// whatever Re left in Rows.
				isOnline = edition.Equals("sharepointonline") || edition.Equals("online");
				check = !isOnline;
				if(!check)
				{
					// Both synthetic fields are read-only, nullable, non-key and not hidden, and
					// they carry no frombasetype value.
					versionId = phw.E();
					versionId.bl("hidden", "false");
					versionId.bl("iskey", "false");
					versionId.bl("isreadonly", "true");
					versionId.bl("name", "VersionID");
					versionId.bl("displayname", "Version ID");
					versionId.bl("description", "The version id of current item.");
					versionId.bl("type", "integer");
					versionId.bl("IsNullable", "true");
					this.Rows.Add(versionId);
					versionLabel = phw.E();
					versionLabel.bl("hidden", "false");
					versionLabel.bl("iskey", "false");
					versionLabel.bl("isreadonly", "true");
					versionLabel.bl("name", "VersionLabel");
					versionLabel.bl("displayname", "Version Label");
					versionLabel.bl("description", "The version label of current item.");
					versionLabel.bl("type", "text");
					versionLabel.bl("IsNullable", "true");
					this.Rows.Add(versionLabel);
				}
			}
			else
			{
				((IQueryExecutor)context).Re(new DescribeListOperation(), Row, this);
			}
			this.BuildColumns(listName, baseTemplate);
		}
		/// <summary>
		/// Turns each field in Rows into zero, one or two column bags, then adds pseudo columns,
		/// resolves duplicate names and writes everything to Request. The defaults read from
		/// Connection are: hidden columns off, predefined columns on, simple names off, lookup
		/// columns on, display names off, _ID columns on and appendInternalName off.
		/// </summary>
		public void BuildColumns(string listName, string baseTemplate)
		{
			ColumnList<PropertyBag> columns = new ColumnList<PropertyBag>();
			StringMap<string, ColumnList<PropertyBag>> columnsByKey = new StringMap<string, ColumnList<PropertyBag>>();
			bool showHidden = ODataHelper.Kq(Connection.wR("showhiddencolumns"), false);
			bool showPredefined = ODataHelper.Kq(Connection.wR("showpredefinedcolumns"), true);
			bool useSimpleNames = ODataHelper.Kq(Connection.wR("usesimplenames"), false);
			bool includeLookups = ODataHelper.Kq(Connection.wR("IncludeLookupColumns"), true);
			bool useDisplayNames = ODataHelper.Kq(Connection.wR("usedisplaynames"), false);
			bool createIdColumns = ODataHelper.Kq(Connection.wR("createidcolumns"), true);
			bool appendInternalName = ODataHelper.Kq(Connection.wR("appendInternalName"), false);
			string calculatedType = Connection.wR("calculateddatatype");
			PropertyBag field;
			bool isKey, isHidden, fromBaseType;
			int columnSize;
			string columnName, internalName, fieldType;
			PropertyBag column;
			string key;
			ColumnList<PropertyBag> existing, group;
			PropertyEnumerator keys;
			ColumnList<PropertyBag> duplicates;
			string displayName;
			PropertyBag schemaRow;
			// An empty calculateddatatype, per hY, becomes "Calculated". After lowercasing, only a
			// value other than "calculated" changes the DataTypeName of calculated fields.
			bool check = !ODataHelper.hY(calculatedType);
			if(!check)
			{
				calculatedType = "Calculated";
			}
			calculatedType = calculatedType.ToLower();
			for(int index = 0; index < this.Rows.S(); index++)
			{
				field = (PropertyBag)this.Rows.p(index);
				isKey = ODataHelper.Kq(field.vR("iskey"), false);
				isHidden = ODataHelper.Kq(field.vR("hidden"), false);
				fromBaseType = ODataHelper.Kq(field.vR("frombasetype"), false);
				columnSize = ODataHelper.KY(field.vR("columnsize"), 0);
				columnName = field.vR("displayname");
				internalName = field.vR("name");
				// The display name is used only when usedisplaynames is on and hY does not hold
				// for it. Otherwise the internal name becomes the column name.
				check = ODataHelper.hY(columnName)?false:useDisplayNames;
				if(!check)
				{
					columnName = internalName;
				}
				// With display names on, a field shown as "title" whose internal name is not
				// "title" is dropped entirely.
				check = useDisplayNames && this.IsTitleColumn(columnName) && !this.IsTitleColumn(columnName, internalName);
				if(!check)
				{
					// Key fields, and the FileRef column in a DocumentLibrary, bypass the hidden
					// and predefined filters. Any other field is skipped when it is hidden and
					// showhiddencolumns is off, or when it comes from the base type and
					// showpredefinedcolumns is off.
					check = isKey || baseTemplate.Equals("DocumentLibrary") && columnName.ToLower().Equals("fileref");
					if(!check)
					{
						check = !isHidden?true:showHidden;
						if(!check)
						{
							continue;
						}
						check = !fromBaseType?true:showPredefined;
						if(!check)
						{
							continue;
						}
					}
					// Names are converted with hi when usesimplenames is on and with hB otherwise.
					// The later FileRef and pages checks see this converted name.
					check = !useSimpleNames;
					if(!check)
					{
						columnName = ODataHelper.hi(columnName);
					}
					else
					{
						columnName = ODataHelper.hB(columnName);
					}
					fieldType = field.vR("type").ToLower();
					column = Request.hP();
					// User and lookup fields are skipped when IncludeLookupColumns is off.
					// Lookupmulti and taxonomyfieldtype fields are not affected by this setting.
					check = !fieldType.Equals("user") && !fieldType.Equals("lookup") ?true:includeLookups;
					if(!check)
					{
						continue;
					}
					column.bl("BaseCatalogName", Connection.Rz());
					column.bl("BaseSchemaName", Connection.wA());
					column.bl("hidden", ODataHelper.Pz(isHidden));
					column.bl("other:frombasetype", ODataHelper.Pz(fromBaseType));
					column.bl("other:dataSourceDataType", field.vR("type"));
					column.bl("other:displayname", columnName);
					// In a DocumentLibrary, the FileRef column, matched case-insensitively, is
					// always the key. Elsewhere IsKey follows the field's iskey.
					check = !baseTemplate.Equals("DocumentLibrary") || !columnName.ToLower().Equals("fileref");
					if(!check)
					{
						column.bl("IsKey", "true");
					}
					else
					{
						column.bl("IsKey", ODataHelper.Pz(isKey));
					}
					// Read-only is resolved in order: types in ReadOnlyTypes first, then basename
					// forced writable, then FileLeafRef forced read-only, and otherwise the
					// field's own readonly value.
					check = !ODataHelper.Kd(ReadOnlyTypes, fieldType);
					if(!check)
					{
						column.bl("IsReadOnly", "true");
					}
					else
					{
						check = !ODataHelper.Ko("basename", internalName);
						if(!check)
						{
							column.bl("IsReadOnly", "false");
						}
						else
						{
							check = !ODataHelper.Ko(internalName, "FileLeafRef");
							if(!check)
							{
								column.bl("IsReadOnly", "true");
							}
							else
							{
								column.bl("IsReadOnly", ODataHelper.Pz(ODataHelper.Kq(field.vR("readonly"), false)));
							}
						}
					}
					column.bl("internalcolumnname", internalName);
					column.bl("ColumnName", columnName);
					column.bl("Description", columnName + " of type " + field.vR("type"));
					// Type mapping is a first-match chain. With calculateddatatype unset,
					// "calculated(number)" skips this branch and maps to double. With it set to
					// "String", every calculated type maps to "string".
					check = !fieldType.StartsWith("calculated") ||calculatedType.Equals("calculated");
					if(!check)
					{
						column.bl("DataTypeName", calculatedType);
					}
					else
					{
						check = !fieldType.Equals("number") && !fieldType.Equals("calculated(number)") ;
						if(!check)
						{
							column.bl("DataTypeName", "double");
						}
						else
						{
							check = !fieldType.Equals("currency") && !fieldType.Equals("calculated(currency)") ;
							if(!check)
							{
								column.bl("DataTypeName", "decimal");
							}
							else
							{
								// Integer and counter fields map to int, except in a list named
								// calendar, where they fall through to the final string branch.
								check = !fieldType.Equals("integer") && !fieldType.Equals("counter") || listName.ToLower().Equals("calendar");
								if(!check)
								{
									column.bl("DataTypeName", "int");
								}
								else
								{
									check = !fieldType.Equals("boolean");
									if(!check)
									{
										column.bl("DataTypeName", "boolean");
									}
									else
									{
										check = !fieldType.Equals("datetime") && !fieldType.Equals("calculated(datetime)") ;
										if(!check)
										{
											column.bl("DataTypeName", "datetime");
										}
										else
										{
											// Note fields get int.MaxValue as their size and text
											// fields get 255. Any other type keeps columnsize only
											// when it is positive.
											check = !fieldType.Equals("note");
											if(!check)
											{
												column.bl("DataTypeName", "string");
												column.bl("ColumnSize", int.MaxValue.ToString());
											}
											else
											{
												check = !fieldType.Equals("text");
												if(!check)
												{
													column.bl("DataTypeName", "string");
													column.bl("ColumnSize", "255");
												}
												else
												{
													column.bl("DataTypeName", "string");
													check = columnSize <= 0 ;
													if(!check)
													{
														column.bl("ColumnSize", ODataHelper.hA(columnSize));
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// In a list named pages, the page_content and publishingpagecontent columns,
					// compared after hi and lowercasing, get ColumnSize 10000, replacing any size
					// set above.
					check = !listName.ToLower().Equals("pages") || !ODataHelper.hi(columnName).ToLower().Equals("page_content") && !ODataHelper.hi(columnName).ToLower().Equals("publishingpagecontent");
					if(!check)
					{
						column.bl("ColumnSize", "10000");
					}
					// Key columns are the only non-nullable ones.
					column.bl("IsNullable", ODataHelper.Pz(!isKey));
					columns.Add(column);
					// Columns are grouped in columnsByKey by the Pf of their name, so the pass
					// after the loop can rename groups with more than one member.
					key = ODataHelper.Pf(columnName);
					check = columnsByKey.S(key) == null;
					if(!check)
					{
						existing = columnsByKey.S(key);
						existing.Add(column);
					}
					else
					{
						group = new ColumnList<PropertyBag>();
						group.Add(column);
						columnsByKey.S(key, group);
					}
					// With createidcolumns on, lookupmulti, lookup, user and taxonomyfieldtype
					// fields also get an int companion column. For example, a user column Author
					// adds Author_ID, whose source type gains "_id". The companion is grouped for
					// duplicate renaming just like the main column.
					check = !createIdColumns || !fieldType.Equals("lookupmulti") && !fieldType.Equals("lookup") && !fieldType.Equals("user") && !fieldType.Equals("taxonomyfieldtype") ;
					if(!check)
					{
						column = Request.hP();
						columnName = columnName + "_ID";
						column.bl("BaseCatalogName", Connection.Rz());
						column.bl("BaseSchemaName", Connection.wA());
						column.bl("hidden", ODataHelper.Pz(isHidden));
						column.bl("other:frombasetype", ODataHelper.Pz(fromBaseType));
						column.bl("other:dataSourceDataType", field.vR("type") + "_id");
						column.bl("other:displayname", columnName);
						column.bl("other:filterable", field.vR("filterable"));
						column.bl("IsKey", ODataHelper.Pz(isKey));
						column.bl("IsReadOnly", ODataHelper.Pz(ODataHelper.Kq(field.vR("readonly"), false)));
						column.bl("internalcolumnname", internalName);
						column.bl("ColumnName", columnName);
						column.bl("Description", "The id value of " + internalName + ".");
						column.bl("DataTypeName", "int");
						column.bl("IsNullable", ODataHelper.Pz(!isKey));
						columns.Add(column);
						key = ODataHelper.Pf(columnName);
						check = columnsByKey.S(key) == null;
						if(!check)
						{
							existing = columnsByKey.S(key);
							existing.Add(column);
						}
						else
						{
							group = new ColumnList<PropertyBag>();
							group.Add(column);
							columnsByKey.S(key, group);
						}
					}
				}
			}
			// Pseudo columns are added after grouping, so they never take part in duplicate
			// renaming and always follow the real columns.
			this.AddPseudoColumns(columns);
			keys = columnsByKey.U();
			while(keys.gu())
			{
				key = ((string)keys.gA());
				// Only keys shared by two or more columns are renamed.
				check = columnsByKey.S(key).Ds() <= 1;
				if(!check)
				{
					duplicates = columnsByKey.S(key);
					for(int position = 0; position < duplicates.Ds(); position++)
					{
						column = duplicates.bh(position);
						displayName = column.vR("other:displayname");
						// When appendInternalName and usedisplaynames are both on and the column
						// comes from the base type, every member, the first included, gets "_"
						// plus its internal name. Otherwise members after the first get their
						// 1-based position appended, as in Status, Status2, Status3.
						check = !appendInternalName || !useDisplayNames || !ODataHelper.Kq(column.vR("other:frombasetype"), false);
						if(!check)
						{
							displayName = displayName + "_" + column.vR("internalcolumnname");
						}
						else
						{
							check = position <= 0 ;
							if(!check)
							{
								displayName = displayName + (position + 1);
							}
						}
						// Both other:displayname and ColumnName carry the final name.
						column.bl("other:displayname", displayName);
						column.bl("ColumnName", displayName);
					}
				}
			}
			// Each column, real ones first and pseudo columns last, becomes one schema row through
			// Request. The finally block disposes the enumerator even if writing fails.
			ColumnEnumerator2<PropertyBag> enumerator = columns.I();  try
			{
				while(enumerator.MoveNext())
				{
					column = enumerator.Current;
					schemaRow = Request.hR();
					schemaRow.vs("*");
					schemaRow.vb(false);
					schemaRow.vF(column);
					Request.hs();
				}
			}
			finally
			{
				check = enumerator == null;
				if(!check)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Returns an empty schema string.
		/// </summary>
		public string GetSchema()
		{
			string schema = "";
			return (schema);
		}
		/// <summary>
		/// True when StringUtil.I matches the name against any entry of TitleDisplayNames. The loop
		/// checks every entry without stopping early.
		/// </summary>
		private bool IsTitleColumn(string name)
		{
			bool found = false;
			for(int index = 0; index < TitleDisplayNames.Length; index++)
			{
				found |= StringUtil.I(name, TitleDisplayNames[index]);
			}
			return (found);
		}
		/// <summary>
		/// True only when a single index pairs a display-name match with an internal-name match.
		/// </summary>
		private bool IsTitleColumn(string name, string internalName)
		{
			bool found = false;
			for(int index = 0; index < TitleDisplayNames.Length; index++)
			{
				found |= StringUtil.I(name, TitleDisplayNames[index]) && StringUtil.I(internalName, TitleInternalNames[index]);
			}
			return (found);
		}
		/// <summary>
		/// Adds Subfolder, CAMLQuery, QueryOptions and ViewId as non-key pseudo columns, each
		/// paired with the description at the same index. No DataTypeName is set on them.
		/// </summary>
		private void AddPseudoColumns(ColumnList<PropertyBag> columns)
		{
			string[] names, descriptions;
			PropertyBag column;
			names = new string[]{"Subfolder", "CAMLQuery", "QueryOptions", "ViewId"};
			descriptions = new string[]{"A subfolder to specify if you would like to list documents in subfolders as well. Use * to denote all subfolders. This can also be specified to a subfolder name in an Insert statement to insert the item to the subfolder.", "The CAML query to be used while listing the list items.", "The full QueryOptions element to submit in the SOAP request to SharePoint.", "A ViewId which may be used to specify a specific view to use for a list when retrieving data from SharePoint." };
			for(int index = 0; index < names.Length; index++)
			{
				column = Request.hP();
				column.bl("ColumnName", names[index]);
				column.bl("other:IsPseudoColumn", "true");
				column.bl("IsKey", "false");
				column.bl("Description", descriptions[index]);
				columns.Add(column);
			}
		}
		/// <summary>
		/// Fields whose iskey holds are passed to Rows.a with position 0. All others are appended
		/// with Add.
		/// </summary>
		public void AddColumn(PropertyBag row)
		{
			bool check = !ODataHelper.Kq(row.vR("iskey"), false);
			if(!check)
			{
				this.Rows.a(row, 0);
			}
			else
			{
				this.Rows.Add(row);
			}
		}
		/// <summary>
		/// Set in Execute from the list lookup and read there to pick the describe branch. It
		/// starts false for each new instance.
		/// </summary>
		bool isVersionView = false;
		/// <summary>
		/// Both title tables hold only "title", so the two-argument check needs both names to match
		/// it.
		/// </summary>
		static ListColumnsCommand()
		{
			TitleDisplayNames = new string[]{"title"};
			TitleInternalNames = new string[]{"title"};
			ReadOnlyTypes = new string[]{"Location", "Thumbnail"};
		}
	}
}
