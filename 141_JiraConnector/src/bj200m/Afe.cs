/*
 * Maps field-definition records to column descriptions, deciding for each field whether to keep it
 * and which columns, paths and query operators it gets. The constructor receives the column list
 * that every built column is appended to. sw must run first: it renames the existing columns,
 * reads the UseSimpleNames and IsCloudInstance settings, and fills the lookup tables that sC
 * consults. For each field, sC stores a skip decision in skipField, which ws then reports. sG
 * builds the field's columns using GetSupportedOperators, MapDataType and MakeColumnName, and
 * every name goes through the shared usedNames list.
 */
using System;

namespace bj200m
{
	class Afe : Amh
	{
#region Members

		/// <summary>
		/// The list passed to the constructor. sw renames its entries and IsKnownColumn reads it.
		/// sG appends every column it builds, so columns added for earlier fields count as known
		/// for later ones.
		/// </summary>
		private global::bj200m.geB<global::bj200m.AAV> columns;

		private bool useSimpleNames;
		/// <summary>
		/// Set by sC and read by ws, so it holds the decision only for the field most recently
		/// passed to sC.
		/// </summary>
		private bool skipField;

		private bool isCloudInstance;

		/// <summary>
		/// sC looks up the lowercased schema_type here; every value stored is "1".
		/// </summary>
		private global::bj200m.UgZ<string, string> systemTypes = new global::bj200m.UgZ<string, string>();

		/// <summary>
		/// sC looks up the lowercased schema_system here; worklog is the only key.
		/// </summary>
		private global::bj200m.UgZ<string, string> systemSchemas = new global::bj200m.UgZ<string, string>();

		/// <summary>
		/// Shared by every MakeColumnName call, for both renamed existing columns and newly built
		/// ones.
		/// </summary>
		private global::bj200m.geB<string> usedNames = new global::bj200m.geB<string>();

	#endregion // members

	#region constructor

		public Afe(global::bj200m.geB<global::bj200m.AAV> a)
			: base(true, true)
		{
		columns = a;
		}

		#endregion // constructor

		#region Overridable Methods

		/// <summary>
		/// The lookup tables are filled here and nowhere else, so sw must run before sC can
		/// classify any field. Both settings default to false.
		/// </summary>
		public override void sw(global::bj200m.Ucf a)
		{
			RenameColumns();
			this.useSimpleNames = global::bj200m.tX.DG(a.NX("UseSimpleNames"), false);
            isCloudInstance = global::bj200m.tX.DG(a.NX("IsCloudInstance"), false);
			this.AddSystemTypes();
			this.AddSystemSchemas();
		}

		public override void sC(global::bj200m.UOy a)
		{
			string id = a.iU("id");
			string name = a.iU("name");
			string schemaType = global::bj200m.tX.Dp(a.iU("schema_type"), "string");
			string schemaSystem = a.iU("schema_system");
			bool isCustom = global::bj200m.tX.DG(a.iU("custom"), false);
			// Both lookups lowercase the value first, to match the lowercase keys added in
			// AddSystemTypes and AddSystemSchemas.
			bool isSystemSchema = !global::bj200m.tX.oP(schemaSystem) && !global::bj200m.tX.oP(systemSchemas.l(schemaSystem.ToLower()));
			bool isSystemType = !global::bj200m.tX.oP(systemTypes.l(schemaType.ToLower()));
			bool exists = IsKnownColumn(id) || IsKnownColumn(name);
			// The conditional binds looser than ||, so this reads as !isCustom && (isSystemSchema
			// || isSystemType || exists). Custom fields are never skipped; a non-custom field is
			// skipped if it is a system schema, a system type, or matches an existing column by id
			// or name.
			skipField = !isCustom && (isSystemSchema || isSystemType ? true : exists);
			}

		/// <summary>
		/// Reports the decision sC stored, so it must follow sC for the same field.
		/// </summary>
		public override bool ws()
		{
			bool include = !skipField;
			return include;
		}

		/// <summary>
		/// Custom fields (id starting with customfield_) go through a chain of checks on the kind
		/// AAd.n gives for their custom type. If that chain builds columns, each one gets shared
		/// settings and the method returns early. Every other field, and any custom field whose
		/// chain builds nothing, falls through to one column at the end.
		/// </summary>
		public override void sG(global::bj200m.UOy a)
		{
			// Becomes "_" for some kinds below, which changes both basePath and the single
			// column's relative path.
			string separator = "/";

			string id = a.iU("id");
			string name = a.iU("name");
			string schemaType = global::bj200m.tX.Dp(a.iU("schema_type"), "string");
			string customId = a.iU("schema_customId");

			string operators = "";
			string customType = "";
			string insertPath = "";
			string aggregate = "";

			// check is reused throughout as a scratch flag; each branch runs when it is false.
			bool check = !id.StartsWith("customfield_");

			if (!check) 
			{
			string schemaCustom = a.iU("schema_custom");
			// customType is the last element tX.XL yields for schema_custom with ':'.
			customType = GetLastSegment(schemaCustom);
			global::bj200m.AAd.Hl fieldKind = global::bj200m.AAd.n(customType);
			bool isTempo = schemaCustom.Contains("tempo");
			bool isEpic = customType.Contains("epic");

			// A datetime or datepicker custom type overrides schema_type, which later drives
			// MapDataType and the option2 test for tempo account fields.
			check = !global::bj200m.tX.Dm(customType, "datetime");
			if (!check) 
			{
            schemaType = "datetime";
            } 
			else 
			{
				check = !global::bj200m.tX.Dm(customType, "datepicker");
				if (!check) 
				{
				schemaType = "date";
				}
			}

			// For these seven kinds, insertPath keeps "fields/<id>" while separator becomes "_".
			// For id customfield_10010, insertPath is fields/customfield_10010 and basePath
			// becomes fields_customfield_10010.
			check = fieldKind != global::bj200m.AAd.Hl.ADc && fieldKind != global::bj200m.AAd.Hl.Ee && fieldKind != global::bj200m.AAd.Hl.bkX && fieldKind != global::bj200m.AAd.Hl.aQB && fieldKind != global::bj200m.AAd.Hl.Q && fieldKind != global::bj200m.AAd.Hl.brs && fieldKind != global::bj200m.AAd.Hl.Di;
			if(!check) 
			{
				insertPath = string.Concat("fields", separator, id);
				separator = "_";
			}

			global::bj200m.geB<global::bj200m.AAV> newColumns = new global::bj200m.geB<global::bj200m.AAV>();
			string basePath = string.Concat("fields", separator, id);

			// Jg gives two columns: <name>Key read from basePath/key and <name>Name read from
			// basePath/name.
			check = !(fieldKind == global::bj200m.AAd.Hl.Jg);
			if(!check) 
			{
				global::bj200m.AAV keyColumn = new global::bj200m.AAV(string.Concat(name, "Key"));
				keyColumn.b("other:relativexpath", string.Concat(basePath, "/key"));
			    newColumns.Add(keyColumn);

				global::bj200m.AAV keyNameColumn = new global::bj200m.AAV(string.Concat(name, "Name"));
				keyNameColumn.s = true;
				keyNameColumn.b("other:relativexpath", string.Concat(basePath, "/name"));
			    newColumns.Add(keyNameColumn);
			} 
			else 
			{
				// bh gives <name>_Name from /name and <name>_DisplayName from /displayName.
				check = !(fieldKind == global::bj200m.AAd.Hl.bh);
				if(!check) 
				{
					global::bj200m.AAV userNameColumn = new global::bj200m.AAV(string.Concat(name, "_Name"));
					userNameColumn.b("other:relativexpath", string.Concat(basePath, "/name"));
					newColumns.Add(userNameColumn);

					global::bj200m.AAV displayNameColumn = new global::bj200m.AAV(string.Concat(name, "_DisplayName"));
					displayNameColumn.s = true;
					displayNameColumn.b("other:relativexpath", string.Concat(basePath, "/displayName"));
					newColumns.Add(displayNameColumn);
				} 
				else 
				{
					// brs is one of the kinds that switched separator to "_", so these paths use
					// "_" as well, e.g. fields_customfield_10010_name.
					check = !(fieldKind == global::bj200m.AAd.Hl.brs);
					if(!check) 
					{
						global::bj200m.AAV userNamesColumn = new global::bj200m.AAV(string.Concat(name, "_Names"));
						userNamesColumn.b("other:relativexpath", string.Concat(basePath, "_name"));
						newColumns.Add(userNamesColumn);

						global::bj200m.AAV displayNamesColumn = new global::bj200m.AAV(string.Concat(name, "_DisplayNames"));
						displayNamesColumn.s = true;
						displayNamesColumn.b("other:relativexpath", string.Concat(basePath, "_displayname"));
			            newColumns.Add(displayNamesColumn);
			        }
					else
						{
						// AvF gives one column, named as the field, read from basePath/name.
						check = !(fieldKind == global::bj200m.AAd.Hl.AvF);
						if(!check) 
						{
							global::bj200m.AAV optionColumn = new global::bj200m.AAV(name);
							optionColumn.b("other:relativexpath", string.Concat(basePath, "/name"));
			                newColumns.Add(optionColumn);
			            } 
						else 
						{
							// Tempo fields branch on instance type, custom type and name; some
							// combinations add no columns and so end up on the single-column path
							// below.
							check = !isTempo;
							if(!check) {
							global::bj200m.AAV tempoColumn = new global::bj200m.AAV(name);
							// An Iteration Field is renamed to Iteration both in the local name,
							// which the Id column uses, and on the column itself.
							check = !global::bj200m.tX.Dm(name, "Iteration Field");
							if(!check) 
								{
								name = "Iteration";
								tempoColumn.cvh = "Iteration";
							}

							// On cloud instances a custom type containing iteration adds nothing.
							// Any other type gives a Name column read from /value and an Id column
							// read from /id with insertXPath fields/<id>. For example, Iteration
							// Field yields IterationName and IterationId.
							check = !isCloudInstance;
							if(!check) {

							check = customType.Contains("iteration");
							    if(!check) {     
							tempoColumn.cvh += "Name";
								tempoColumn.s = true;
								tempoColumn.b("other:relativexpath", string.Concat(basePath, "/value"));
							newColumns.Add(tempoColumn);
                        
							global::bj200m.AAV idColumn = new global::bj200m.AAV(string.Concat(name, "Id"));
							idColumn.b("other:relativexpath", string.Concat(basePath, "/id"));
							idColumn.b("other:insertXPath", string.Concat("fields/", id));
							newColumns.Add(idColumn);
							    }
						} 
							else 
							{

								// Outside cloud, AccountName reads /value when schemaType matches
								// option2 and /name otherwise, and AccountId reads /id.
								check = !customType.Contains("account");
								if(!check) {
							tempoColumn.cvh = "AccountName";
							tempoColumn.s = true;
							tempoColumn.b("other:relativexpath", string.Concat(basePath, global::bj200m.tX.Dm(schemaType, "option2") ? "/value" : "/name"));
							newColumns.Add(tempoColumn);

							global::bj200m.AAV accountIdColumn = new global::bj200m.AAV("AccountId");
							accountIdColumn.b("other:relativexpath", string.Concat(basePath, "/id"));
							accountIdColumn.b("other:insertXPath", string.Concat("fields/", id));
							newColumns.Add(accountIdColumn);
									} else
										{

								// A field named Team yields one TeamId column reading basePath
								// itself; any other non-cloud tempo field adds nothing.
								check = !global::bj200m.tX.Dm(name, "Team");
								if(!check) {
							tempoColumn.cvh = "TeamId";
							tempoColumn.b("other:relativexpath", basePath);
							newColumns.Add(tempoColumn);
							    }
						}	
					}
						}
					else
							{
								// Epic Status reads basePath/value. Any other epic field reads
								// fields<separator><id>, which is the same string as basePath.
								check = !isEpic;
								if(!check) {
									global::bj200m.AAV epicColumn = new global::bj200m.AAV(name);
							check = !global::bj200m.tX.Dm(name, "Epic Status");
							if(!check) {
								epicColumn.b("other:relativexpath", string.Concat(basePath, "/value"));
							} else {
                                    epicColumn.b("other:relativexpath", string.Concat("fields", separator, id));                                   
							}
                                    newColumns.Add(epicColumn);
								} else
								{
									// Parsed as (kind not 0 and not aXs) or simple type. So
									// aggregate is set only when the kind is 0 or aXs and
									// schemaType is none of IsSimpleType's nine names. Only the
									// single column uses aggregate.
									check = fieldKind != 0 && fieldKind != global::bj200m.AAd.Hl.aXs || IsSimpleType(schemaType);
									if(!check) 
									{
									aggregate = string.Concat("/", basePath);
									}
								}
							}
						}
					}
				}
			}

					// Operators depend only on the custom type; non-custom fields never reach here
					// and keep an empty list.
					operators = this.GetSupportedOperators(customType);
					// An empty newColumns skips this block and falls through to the single-column
					// path.
					check = newColumns.fN() <= 0;
					if(!check) 
					{
						// All columns built for one field share a single data type and one
						// cf[<customId>] clause.
						string dataType = MapDataType(schemaType);
						string cfClause = string.Concat("cf[", customId, "]");
		
						global::bj200m.UpZ<global::bj200m.AAV> enumerator = newColumns.o();
						try {
            			while (enumerator.MoveNext()) { 
							global::bj200m.AAV column = enumerator.Current;
							column.k = dataType;
							// Unique names are made only here, after each branch has fixed its
							// base name.
							column.cvh = this.MakeColumnName(column.cvh);
		
							check = global::bj200m.tX.oP(operators);
							if(!check)
							{
								column.O = true;
								check = !global::bj200m.tX.Dm(column.k, "datetime");
								if(!check)
								{
									column.b("other:forceExecModel", "true");
								}
							}
							column.b("other:customFieldType", customType);
							column.b("other:cfclause", cfClause);
							column.b("other:urlname", id);
							// insertPath is set only for the seven flattened kinds; the tempo Id
							// columns were also given an insertXPath earlier.
							check = global::bj200m.tX.oP(insertPath);
							if(!check)
							{
								column.b("other:insertXPath", insertPath);
							}
							column.b("other:supportedoperators", operators);
							columns.Add(column);
						}
					} finally {
						check = enumerator == null;
						if(!check) {
						((IDisposable)enumerator).Dispose();
					}
					}
					return;
				}
			}

			// Used for non-custom fields and for custom fields that built no columns. Its relative
			// path is fields<separator><id>, and it carries insertPath and aggregate even when
			// they are still "".
			global::bj200m.AAV singleColumn = new global::bj200m.AAV(this.MakeColumnName(name));
			singleColumn.k = MapDataType(schemaType);
			check = global::bj200m.tX.oP(operators);
			if(!check)
			{
				singleColumn.O = true;
				check = !global::bj200m.tX.Dm(singleColumn.k, "datetime");
				if(!check)
				{
					singleColumn.b("other:forceExecModel", "true");
				}
			}
			singleColumn.b("other:supportedoperators", operators);
			singleColumn.b("other:urlname", id);
			singleColumn.b("other:relativexpath", string.Concat("fields", separator, id));
			singleColumn.b("other:insertXPath", insertPath);
			singleColumn.b("other:aggregate", aggregate);
			singleColumn.b("other:customFieldType", customType);
			// Unlike the multi-column path, which always adds cfclause, this adds it only when
			// tX.oP(customId) is false.
			check = global::bj200m.tX.oP(customId);
			if(!check)
			{
			singleColumn.b("other:cfclause", string.Concat("cf[", customId, "]"));
			}
			columns.Add(singleColumn);
		}

		#endregion // Overridable methods

		#region Methods

		/// <summary>
		/// Takes the last element of the array tX.XL returns for value with ':'.
		/// </summary>
		private string GetLastSegment(string value)
		{
			string[] parts = global::bj200m.tX.XL(value, true, ':');
			string last = parts[parts.Length - 1];

			return last;
		}

		/// <summary>
		/// Returns true at the first of nine type names that tX.Dm matches against type; sG uses it
		/// only when deciding whether to set aggregate.
		/// </summary>
		private bool IsSimpleType(string type)
		{
			string[] typeNames = new string[]
			{
				"integer",
				"int",
				"decimal",
				"double",
				"float",
				"number",
				"date",
				"datetime",
				"string"
            };

			string[] list = typeNames;
			int index = 0;

			for (; index < list.Length; index++)
			{
				string typeName = list[index];
				bool notEqual = !global::bj200m.tX.Dm(type, typeName);
				if (!notEqual)
				{
				bool found = true;
				return found;
				}
			}

			return false;
		}

		/// <summary>
		/// Collapses schema types into integer, decimal, date, datetime or string. For example,
		/// "float" maps to decimal, and "option" falls back to string, as anything unmatched does.
		/// </summary>
		private string MapDataType(string type)
		{
			string result;
			bool notMatched = !global::bj200m.tX.Dm(type, "integer") && !global::bj200m.tX.Dm(type, "int");

			if(!notMatched)
			{
				result = "integer";
			}
			else
			{
				notMatched = !global::bj200m.tX.Dm(type, "decimal") && !global::bj200m.tX.Dm(type, "double") && !global::bj200m.tX.Dm(type, "float") && !global::bj200m.tX.Dm(type, "number");
				if(!notMatched)
				{	
					result = "decimal";
				}
				else
				{
					notMatched = !global::bj200m.tX.Dm(type, "date");
					if(!notMatched)
					{	
						result = "date";
					}
					else
					{
						notMatched = !global::bj200m.tX.Dm(type, "datetime");
						if(!notMatched)
						{	
							result = "datetime";
						}
						else
						{	
							result = "string";
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The tests run in order, so datepicker matches the first test and gets the full
		/// comparison list before the Contains("picker") test is reached. A type such as
		/// multiuserpicker contains picker and gets "=,!=,IS,IS NOT,IN,NOT IN". Anything unmatched
		/// returns "".
		/// </summary>
		private string GetSupportedOperators(string customType)
		{
			string operators;
			bool notMatched = !global::bj200m.tX.Dm(customType, "datetime") && !global::bj200m.tX.Dm(customType, "datepicker") && !global::bj200m.tX.Dm(customType, "number");

			if(!notMatched)
			{
				operators = "=,!=,>,>=,<,<=,IS,IS NOT,IN,NOT IN";
			}
			else
			{
				notMatched = !customType.Contains("picker") && !customType.Contains("select") && !global::bj200m.tX.Dm(customType, "radiobuttons") && !global::bj200m.tX.Dm(customType, "multicheckboxes") && !global::bj200m.tX.Dm(customType, "labels") && !global::bj200m.tX.Dm(customType, "float");
				if(!notMatched)
				{
					operators = "=,!=,IS,IS NOT,IN,NOT IN";
				}
				else
				{
					notMatched = !global::bj200m.tX.Dm(customType, "textfield") && !global::bj200m.tX.Dm(customType, "textarea");
					if(!notMatched)
					{	
						operators = "LIKE,NOT LIKE,IS,IS NOT";
					}
					else
					{
						notMatched = !global::bj200m.tX.Dm(customType, "project");
						if(!notMatched)
						{	
							operators = "=,!=,IS,IS NOT,IN,NOT IN";
						}
						else
						{
							notMatched = !global::bj200m.tX.Dm(customType, "gh-sprint");
							if(!notMatched)
							{	
								operators = "IS,IS NOT";
							}
							else
							{
								notMatched = !customType.Contains("epic");
								if(!notMatched)
								{	
									operators = "=,!=,IS,IS NOT,IN,NOT IN";
								}
								else
								{	
									operators = "";
								}
							}
						}
					}
				}
			}

			return operators;
		}

		/// <summary>
		/// Keys are lowercase to match the lowercased schema_type lookup in sC; all fourteen map to
		/// "1".
		/// </summary>
		private void AddSystemTypes()
		{
			systemTypes.R("issuetype", "1");
			systemTypes.R("project", "1");
			systemTypes.R("resolution", "1");
			systemTypes.R("watches", "1");
			systemTypes.R("priority", "1");
			systemTypes.R("assignee", "1");
			systemTypes.R("status", "1");
			systemTypes.R("timetracking", "1");
			systemTypes.R("attachment", "1");
			systemTypes.R("progress", "1");
			systemTypes.R("votes", "1");
			systemTypes.R("comments-page", "1");
			systemTypes.R("user", "1");
			systemTypes.R("securitylevel", "1");
		}

		private void AddSystemSchemas()
		{
			systemSchemas.R("worklog", "1");
		}

		/// <summary>
		/// Returns at the first column whose other:urlname matches fieldName under tX.Dm and whose
		/// N flag is false. sC calls it once with the id and once with the name.
		/// </summary>
		private bool IsKnownColumn(string fieldName)
		{
			global::bj200m.AAV column;
			global::bj200m.UpX properties;

			string urlName;
			bool found;

		    global::bj200m.UpZ<global::bj200m.AAV> enumerator = columns.o();
			bool check;
			try {
            while (enumerator.MoveNext()) {
				column = enumerator.Current;
				properties = column.WW();
				urlName = (string) properties.A("other:urlname");

				check = !global::bj200m.tX.Dm(fieldName, urlName) || column.N;
				if(!check)
				{
					found = true;
					return found;
				}
			}
		} finally {
			check = enumerator == null;
			if(!check) {
				((IDisposable)enumerator).Dispose();
			}
		}

			return false;
		}

		/// <summary>
		/// When useSimpleNames is set, the name goes through tX.oz first. The result always comes
		/// from tX.v with the shared usedNames list.
		/// </summary>
		private string MakeColumnName(string name)
		{
			string result;
			bool keepName = !this.useSimpleNames;

			if(!keepName)
			{
				name = global::bj200m.tX.oz(name);
			}

			result = global::bj200m.tX.v(this.usedNames, name, true);
			return result;
		}

		/// <summary>
		/// Passes each existing column name through MakeColumnName, so the constructor's columns
		/// use the same usedNames list before any new column is named.
		/// </summary>
		private void RenameColumns()
		{
			global::bj200m.AAV column;
			string columnName;

			global::bj200m.UpZ<global::bj200m.AAV> enumerator = columns.o();
			bool check;
			try {
         while (enumerator.MoveNext()) { 
				column = enumerator.Current;
				columnName = column.I();
				column.A(this.MakeColumnName(columnName));
		}
			} finally {
            check = enumerator == null;
            if(!check) {
				((IDisposable)enumerator).Dispose();
				}
			}
		}

		#endregion // methods
	}
}
