/*
 * Manages tables in a temporary database reached through the request context: it creates them from
 * column definitions, inserts parameterized rows, selects from them and drops them. Every table
 * name passes through QualifyTempName, which appends "#Temp" when absent and brackets the name.
 * Every statement goes through RunQuery, whose null result on a suppressed failure is how callers
 * detect failure. ImportRows chains CreateTable, a per-row InsertInto and SelectRows. QueryTable
 * instead parses XML or JSON text into importedRows, which RegisterRow appends to, or reads a
 * "#temp" table with SELECT *.
 */
using System;

internal partial class TempTableManager : TableBase, ITableSource
{
	/// <summary>
	/// resultNames, resultTypes and resultSizes are parallel: index i of each describes one result
	/// column, so all three must keep the same length; WithResultInfo walks them by
	/// resultNames.Length.
	/// </summary>
	public static string[] resultNames;
	public static string[] resultTypes;
	public static int[] resultSizes;
	private RequestContext context = null;
	/// <summary>
	/// Replaced before each XML or JSON parse in QueryTable and read right after it; RegisterRow
	/// appends to it in between.
	/// </summary>
	private RowList2<HOT> importedRows = new RowList2<HOT>();
	static TempTableManager()
	{
		string[] names = new string[4];
		names[0] = "Success";
		names[1] = "ErrorStatusCode";
		names[2] = "ErrorMessage";
		names[3] = "ErrorDescription";
		TempTableManager.resultNames = names;
		string[] types = new string[4];
		types[0] = "Boolean";
		types[1] = "VARCHAR";
		types[2] = "VARCHAR";
		types[3] = "VARCHAR";
		TempTableManager.resultTypes = types;
		TempTableManager.resultSizes = new int[]
		{
			-1,
			255,
			2000,
			2000
		};
	}

	public TempTableManager(RequestContext context)
	{
		this.context = context;
	}

	/// <summary>
	/// Checks the four attributes in a fixed order, and each one that StringUtil.eI rejects
	/// overwrites the kind, so the last such attribute wins: with both InsertSelect and
	/// DeleteSelect filled, the result is Delete; with none, it is None.
	/// </summary>
	public static TempTableManager.SelectKind GetSelectKind(HOT item)
	{
		TempTableManager.SelectKind kind = TempTableManager.SelectKind.None;
		bool isEmpty = StringUtil.eI(item.GetAttr("InsertSelect"));
		if (!isEmpty)
		{
			kind = TempTableManager.SelectKind.Insert;
		}
		isEmpty = StringUtil.eI(item.GetAttr("UpdateSelect"));
		if (!isEmpty)
		{
			kind = TempTableManager.SelectKind.Update;
		}
		isEmpty = StringUtil.eI(item.GetAttr("UpsertSelect"));
		if (!isEmpty)
		{
			kind = TempTableManager.SelectKind.Upsert;
		}
		isEmpty = StringUtil.eI(item.GetAttr("DeleteSelect"));
		if (!isEmpty)
		{
			kind = TempTableManager.SelectKind.Delete;
		}
		TempTableManager.SelectKind result = kind;
		return result;
	}

	/// <summary>
	/// Prepends the four result columns to the caller's columns: with 3 definitions the array has 7
	/// entries, result columns at 0 to 3 and the caller's at 4 to 6. Creates it as LastResultInfo,
	/// qualified to [LastResultInfo#Temp].
	/// </summary>
	public ColumnDefinition[] WithResultInfo(ColumnDefinition[] definitions)
	{
		ColumnDefinition[] array = new ColumnDefinition[TempTableManager.resultNames.Length + definitions.Length];
		for (int i = 0; i < TempTableManager.resultNames.Length; i++)
		{
			array[i] = new ColumnDefinition(TempTableManager.resultNames[i], TempTableManager.resultTypes[i], TempTableManager.resultSizes[i]);
		}
		for (int i = 0; i < definitions.Length; i++)
		{
			array[i + TempTableManager.resultNames.Length] = definitions[i];
		}
		ColumnDefinition[] result = this.CreateTableOnly("LastResultInfo", array);
		return result;
	}

	public ColumnDefinition[] CreateTableOnly(string tableName, ColumnDefinition[] definitions)
	{
		// Passes null settings, so CreateTable builds an empty ConnectionSettings, and errors are
		// not suppressed.
		ColumnDefinition[] result = this.CreateTable(tableName, definitions, null, false);
		return result;
	}

	public ColumnDefinition[] CreateTable(string tableName, ColumnDefinition[] definitions, ConnectionSettings settings, bool suppressErrors)
	{
		try
		{
			bool noSettings = settings == null;
			if (noSettings)
			{
				settings = new ConnectionSettings("", "");
			}
			ColumnDefinition[] items = definitions;
			for (int i = 0; i < items.Length; i++)
			{
				ColumnDefinition definition = items[i];
				// When X() is rejected by eI, a type string is derived from P(): ToTempSqlType is
				// used when the MemoryTempDB setting is on, otherwise settings.i with o().
				bool noSqlType = StringUtil.eI(definition.X());
				if (noSqlType)
				{
					bool useMemoryDb = OperationRegistry.ConnectionSettings.N("MemoryTempDB", false);
					string sqlType;
					if (useMemoryDb)
					{
						sqlType = TempTableManager.ToTempSqlType(definition.P());
					}
					else
					{
						sqlType = settings.i(definition.P(), definition.o());
					}
					definition.FB(sqlType);
				}
				// Runs for every column, after the step above: P() values "datetime" or "date" get
				// varchar(40) and "time" gets varchar(8). The comparison is case-sensitive.
				bool isDate = definition.P().Equals("datetime") || definition.P().Equals("date");
				if (isDate)
				{
					definition.FB("varchar(40)");
				}
				else
				{
					bool isTime = definition.P().Equals("time");
					if (isTime)
					{
						definition.FB("varchar(8)");
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception from the type pass is rethrown as a MelmeTroException with code
			// "SQLException".
			throw new MelmeTroException("SQLException", StringUtil.nq(ex));
		}
		ColumnDefinition[] result = null;
		// An empty table name returns null without running SQL, although the definitions have
		// already been through the type pass.
		bool noTable = StringUtil.eI(tableName);
		if (!noTable)
		{
			tableName = this.QualifyTempName(tableName);
			TextBuilder builder = new TextBuilder();
			for (int j = 0; j < definitions.Length; j++)
			{
				bool notFirst = builder.k() > 0;
				if (notFirst)
				{
					builder.UC(", ");
				}
				// Each column is written as "[name] type", using q() and X() of the definition.
				builder.UC(string.Concat(new string[]
				{
					"[",
					definitions[j].q(),
					"] ",
					definitions[j].X()
				}));
			}
			bool hasColumns = builder.k() > 0;
			if (hasColumns)
			{
				builder.l(0, "(");
				builder.UC(")");
			}
			// The statement honours suppressErrors. A non-null rows array counts as success, and
			// the same definitions array passed in is returned; otherwise null.
			HOT[] rows = this.RunQuery("CREATE TABLE " + tableName + " " + builder.ToString(), suppressErrors, false, this.context.CreateEmptyItem());
			bool succeeded = rows != null;
			if (succeeded)
			{
				result = definitions;
			}
		}
		return result;
	}

	private static string ToTempSqlType(string dataType)
	{
		// Null or empty input is resolved as "string". Any resolved type not listed below maps to
		// VARCHAR; a type resolving to long, for example, gives BIGINT.
		bool noType = dataType == null || dataType.Length <= 0;
		if (noType)
		{
			dataType = "string";
		}
		System.Type type = ParameterResolver.X(dataType);
		string result;
		if (type == typeof(byte))
		{
			result = "TINYINT";
		}
		else if (type == typeof(bool))
		{
			result = "BIT";
		}
		else if (type == typeof(int))
		{
			result = "INT";
		}
		else if (type == typeof(long))
		{
			result = "BIGINT";
		}
		else if (type == typeof(double))
		{
			result = "DOUBLE";
		}
		else if (type == typeof(DateTime))
		{
			result = "TIMESTAMP";
		}
		else if (type == typeof(decimal))
		{
			result = "DECIMAL";
		}
		else if (type == typeof(TimeSpan))
		{
			result = "TIME";
		}
		else
		{
			result = "VARCHAR";
		}
		return result;
	}

	public bool DropTable(string tableName)
	{
		bool dropped = false;
		bool noTable = StringUtil.eI(tableName);
		bool result;
		// An empty name returns false without any query.
		if (noTable)
		{
			result = dropped;
		}
		else
		{
			tableName = this.QualifyTempName(tableName);
			// Errors are not suppressed here, so a MelmeTroException from the DROP propagates;
			// true only when RunQuery returns an array.
			HOT[] rows = this.RunQuery("DROP TABLE " + tableName, false, false, this.context.CreateEmptyItem());
			bool failed = rows == null;
			if (failed)
			{
				dropped = false;
			}
			else
			{
				dropped = true;
			}
			result = dropped;
		}
		return result;
	}

	public bool Insert(string tableName, ColumnDefinition[] definitions, string[] values)
	{
		bool result = this.InsertInto(tableName, definitions, values, false);
		return result;
	}

	public bool InsertInto(string tableName, ColumnDefinition[] definitions, string[] values, bool suppressErrors)
	{
		bool inserted = false;
		// Requires a non-empty name, at least one value and as many values as definitions;
		// otherwise false with no query.
		bool valid = !StringUtil.eI(tableName) && values.Length > 0 && values.Length == definitions.Length;
		bool result;
		if (!valid)
		{
			result = inserted;
		}
		else
		{
			TextBuilder builder = new TextBuilder();
			tableName = this.QualifyTempName(tableName);
			builder.UC("INSERT INTO " + tableName + " (");
			bool first = true;
			for (int i = 0; i < definitions.Length; i++)
			{
				// A null value drops its column from both lists, but placeholders keep the
				// original position: values {"a", null, "c"} give columns of definitions 1 and 3
				// with VALUES (@param1, @param3), matching the names SetParameters registers.
				bool skip = values[i] == null;
				if (!skip)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						builder.UC(", ");
					}
					builder.UC("[" + definitions[i].q() + "]");
				}
			}
			builder.UC(") VALUES (");
			first = true;
			for (int j = 0; j < values.Length; j++)
			{
				bool skip = values[j] == null;
				if (!skip)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						builder.UC(", ");
					}
					builder.UC("@param" + (j + 1));
				}
			}
			builder.UC(")");
			HOT item = this.context.CreateEmptyItem();
			this.SetParameters(item, values, definitions);
			HOT[] rows = this.RunQuery(builder.ToString(), suppressErrors, false, item);
			bool succeeded = rows != null;
			if (succeeded)
			{
				inserted = true;
			}
			result = inserted;
		}
		return result;
	}

	public HOT[] SelectColumns(string tableName, string whereClause, string columnList, bool suppressErrors)
	{
		tableName = this.QualifyTempName(tableName);
		// columnList and whereClause are inserted verbatim. SelectColumns("Orders", "Id > 5",
		// "Id", false) runs "SELECT Id FROM [Orders#Temp] WHERE Id > 5" through the read handler.
		HOT[] rows = this.RunQuery("SELECT " + columnList + " FROM " + tableName + (StringUtil.eI(whereClause) ? "" : (" WHERE " + whereClause)), suppressErrors, true, this.context.CreateEmptyItem());
		HOT[] result = rows;
		return result;
	}

	public HOT[] SelectRows(string tableName, string whereClause, bool suppressErrors)
	{
		HOT[] result = this.SelectColumns(tableName, whereClause, "*", suppressErrors);
		return result;
	}

	public HOT[] SelectAll(string tableName)
	{
		HOT[] result = this.SelectColumns(tableName, "", "*", false);
		return result;
	}

	public RowList<HOT> ImportRows(RowList<HOT> rows, RowList<HOT> schema, string tableName, string whereClause, ConnectionSettings settings)
	{
		// One definition per schema row, from its ColumnName, DataType and ColumnSize attributes.
		ColumnDefinition[] definitions = new ColumnDefinition[schema.M()];
		for (int i = 0; i < schema.M(); i++)
		{
			string dataType = schema.s(i).GetAttr("DataType");
			definitions[i] = new ColumnDefinition(schema.s(i).GetAttr("ColumnName"), dataType, StringUtil.G(schema.s(i).GetAttr("ColumnSize"), 0));
		}
		// Errors are suppressed, so a failing CREATE is only logged and the inserts still run.
		this.CreateTable(tableName, definitions, settings, true);
		ColumnEnumerator<HOT> enumerator = rows.t();
		try
		{
			while (enumerator.MoveNext())
			{
				HOT row = enumerator.Current;
				string[] values = new string[definitions.Length];
				for (int j = 0; j < definitions.Length; j++)
				{
					values[j] = row.GetAttr(StringUtil.ev(definitions[j].q()), 0);
				}
				// Each row is inserted with errors suppressed, so a failing row is skipped and the
				// loop goes on.
				this.InsertInto(tableName, definitions, values, true);
			}
		}
		finally
		{
			bool noEnumerator = enumerator == null;
			if (!noEnumerator)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		// The imported rows are read back through whereClause, so the output can hold fewer rows
		// than were inserted.
		HOT[] selected = this.SelectRows(tableName, whereClause, true);
		// The next-page marker comes from the last input row; with no input rows it is null.
		string nextPage = rows.M() > 0 ? rows.s(rows.M() - 1).GetAttr("rows@next") : null;
		RowList<HOT> output = new RowList<HOT>();
		bool hasRows = selected != null && selected.Length > 0;
		// The marker is copied onto the last selected row between y(true) and y(false) calls,
		// which requires that row to be a ColumnProxy. An empty selection gives an empty list and
		// the marker is dropped.
		if (hasRows)
		{
			for (int k = 0; k < selected.Length; k++)
			{
				output.Add(selected[k]);
			}
			((ColumnProxy)output.s(output.M() - 1)).y(true);
			output.s(output.M() - 1).SetAttr("rows@next", nextPage);
			((ColumnProxy)output.s(output.M() - 1)).y(false);
		}
		RowList<HOT> result = output;
		return result;
	}

	public HOT[] QueryTable(string source, string inputName, string rootName, bool allowXml, bool allowJson)
	{
		HOT[] rows = null;
		source = StringUtil.Fk(source);
		source = StringUtil.FG(source);
		bool isTemp = false;
		bool isXml = false;
		bool isJson = false;
		bool isEmpty = StringUtil.eI(source);
		if (!isEmpty)
		{
			// Text wrapped in <...> is XML and text wrapped in {...} is JSON. Otherwise "#temp",
			// in any case, must appear after position 0; at position 0 it does not count.
			bool looksXml = source.StartsWith("<") && source.EndsWith(">");
			if (looksXml)
			{
				isXml = true;
			}
			else
			{
				bool looksJson = source.StartsWith("{") && source.EndsWith("}");
				if (looksJson)
				{
					isJson = true;
				}
				else
				{
					bool hasTempSuffix = source.ToLower().IndexOf("#temp") > 0;
					if (hasTempSuffix)
					{
						source = TextUtil.u(source, 0, source.ToLower().IndexOf("#temp"));
						isTemp = true;
					}
				}
			}
			// XML text with allowXml false falls through to the temp check, which is false for it,
			// so it ends in the "not recognized" exception; JSON with allowJson false does the
			// same.
			bool readXml = isXml && allowXml;
			if (readXml)
			{
				RequestContext request = new RequestFactory().e();
				XmlSource xmlSource = new XmlSource(request);
				xmlSource.d(this);
				// importedRows is reset right before the parse and copied out right after, so the
				// result holds what was added to it in between. Rows are taken from the path "/" +
				// rootName + "/Row", e.g. "/Data/Row" for rootName "Data".
				this.importedRows = new RowList2<HOT>();
				xmlSource.y(source, "/" + rootName + "/Row");
				rows = new HOT[this.importedRows.d()];
				for (int i = 0; i < this.importedRows.d(); i++)
				{
					rows[i] = this.importedRows.G(i);
				}
			}
			else
			{
				bool readJson = isJson && allowJson;
				if (readJson)
				{
					RequestContext request = new RequestFactory().e();
					JsonSource jsonSource = new JsonSource(request);
					jsonSource.e(this);
					this.importedRows = new RowList2<HOT>();
					// JSON rows are taken from the fixed path "/json" and copied out the same way
					// as XML rows.
					jsonSource.d(source, "/json");
					rows = new HOT[this.importedRows.d()];
					for (int j = 0; j < this.importedRows.d(); j++)
					{
						rows[j] = this.importedRows.G(j);
					}
				}
				else
				{
					if (isTemp)
					{
						string tableName = this.QualifyTempName(source);
						// QualifyTempName puts the suffix back when needed. Errors are not
						// suppressed here.
						rows = this.RunQuery(string.Format("SELECT * FROM {0}", tableName), false, true, this.context.CreateEmptyItem());
					}
					else
					{
						throw new MelmeTroException("500", "The input for " + inputName + " was not recognized as a valid table name or aggregate.");
					}
				}
			}
		}
		HOT[] result = rows;
		return result;
	}

	public bool DropIfTemp(string source)
	{
		bool result = false;
		source = StringUtil.Fk(source);
		source = StringUtil.FG(source);
		// XML and JSON inputs report true without dropping anything; only "#temp" names are
		// dropped, and any other name gives false.
		bool looksXml = source.StartsWith("<") && source.EndsWith(">");
		if (!looksXml)
		{
			bool looksJson = source.StartsWith("{") && source.EndsWith("}");
			if (!looksJson)
			{
				bool hasTempSuffix = source.ToLower().IndexOf("#temp") > 0;
				if (hasTempSuffix)
				{
					// The name still carries its suffix, which QualifyTempName keeps because it
					// only appends "#Temp" when absent.
					result = this.DropTable(source);
				}
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	private string QualifyTempName(string tableName)
	{
		// The suffix test is case-insensitive and matches anywhere in the name.
		bool noSuffix = tableName.ToLower().IndexOf("#Temp".ToLower()) == -1;
		if (noSuffix)
		{
			tableName += "#Temp";
		}
		// Brackets are added unless the name is already one bracketed identifier whose inner ']'
		// are all doubled. "[X#Temp]" stays as it is, while "a]b" becomes "a]b#Temp" and then
		// "[a]]b#Temp]".
		bool needsBrackets = !(tableName.Length > 1 && tableName.IndexOf('[') == 0 && tableName.LastIndexOf(']') == tableName.Length - 1 && tableName.Substring(1, tableName.Length - 2).Replace("]]", "").IndexOf(']') == -1);
		if (needsBrackets)
		{
			tableName = "[" + tableName.Replace("]", "]]") + "]";
		}
		string result = tableName;
		return result;
	}

	private HOT[] RunQuery(string query, bool suppressErrors, bool isRead, HOT item)
	{
		HOT[] rows = null;
		try
		{
			ICommandHandler handler = null;
			bool isWrite = !isRead;
			// isRead chooses a ReadQuery handler, otherwise a WriteQuery; the query and an empty
			// connection travel as attributes of item.
			if (isWrite)
			{
				handler = new WriteQuery();
			}
			else
			{
				handler = new ReadQuery();
			}
			item.SetAttr("query", query);
			item.SetAttr("connection", "");
			rows = ((OperationContext)this.context).QueryWithInput(handler, item);
		}
		catch (MelmeTroException ex)
		{
			// Only MelmeTroException is caught. It is rethrown unless suppressErrors is set; when
			// suppressed, the query text and message go to FileLogger when the context has a
			// logfile attribute, and rows stays null.
			bool rethrow = !suppressErrors;
			if (rethrow)
			{
				throw ex;
			}
			string logFile = this.context.GetAttribute("logfile");
			bool noLogFile = StringUtil.eI(logFile);
			if (!noLogFile)
			{
				FileLogger.e(logFile).R(4, "Error executing query to temporary database. Query: [{0}] Error Message: [{1}]", new string[]
				{
					query,
					ex.Message
				});
			}
		}
		HOT[] result = rows;
		return result;
	}

	private void SetParameters(HOT item, string[] values, ColumnDefinition[] definitions)
	{
		bool hasValues = values != null;
		if (hasValues)
		{
			// Old parameter attributes are cleared first so reused items carry no stale entries;
			// each non-null value then adds a name "param" + (i + 1) with the P() type of the
			// definition at the same index.
			item.ClearAttrs("paramname");
			item.ClearAttrs("paramvalue");
			item.ClearAttrs("paramtype");
			for (int i = 0; i < values.Length; i++)
			{
				bool hasValue = values[i] != null;
				if (hasValue)
				{
					item.SetAttr("paramname#", "param" + (i + 1));
					item.SetAttr("paramvalue#", values[i]);
					item.SetAttr("paramtype#", definitions[i].P());
				}
			}
		}
	}

	public void RegisterRow(RequestContext request)
	{
		// Builds a new item from the request's input item via StringUtil.o and appends it to
		// importedRows, which QueryTable reads after a parse.
		HOT item = request.CreateEmptyItem();
		StringUtil.o(request.GetInputItem(), item, false);
		this.importedRows.Add(item);
	}
}
