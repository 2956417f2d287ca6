/*
 * Serves connection options from a shared CookieJar and builds cached value converters from them.
 * Most database interface members throw "Not implemented" or return null or a supplied default.
 * Option names are lower-cased on every get and set, and SetConnectionOption only adds names not
 * already present, so the first value stored for a name wins. GetStatistics, GetDiagnostics and
 * GetCounters each clone ValueConverter3.Default on their first call and keep that instance, so
 * options must be set before that call to affect it. GetBoolValue and GetIntValue parse option
 * text for those converters and fall back to the given default on any failure.
 */
namespace DataProvider
{
	using System;


	class OptionsProvider : IDatabaseEx, IDatabase
	{
	/// <summary>
	/// Read only by GetEventLog, which copes with it being null.
	/// </summary>
	private IDatabase parent;
	/// <summary>
	/// Each converter field stays null until its getter first runs, and that instance is then
	/// reused for the life of this object.
	/// </summary>
	private ValueConverter3 outputConverter;
	private ValueConverter3 sourceConverter;
	private ValueConverter3 defaultConverter;
	/// <summary>
	/// The constructor replaces this instance with the caller's jar, so option reads and writes go
	/// to that shared jar.
	/// </summary>
	private CookieJar properties = new CookieJar();
	/// <summary>
	/// Returned by GetCatalogName until SetCurrentSchema overwrites it.
	/// </summary>
	private string catalogName = "Q-Id";
	public OptionsProvider(CookieJar fSysRS, IDatabase fSwConnectionDefPickAdapter)
	{
	this.properties = fSysRS;
	parent = fSwConnectionDefPickAdapter;
	}
	public string GetServerName()
	{
	string fSwClass =  null;
	return fSwClass;
	}
	public string GetDatabaseName()
	{
	string fSwClass =  null;
	return fSwClass;
	}

	/// <summary>
	/// Returns every key in the jar as a string, in the enumerator's order; keys added through
	/// SetConnectionOption are lower-case.
	/// </summary>
	public RecordList2<string> GetWarningMessages()
	{
	RecordList2<string> fRMetricKeys = new RecordList2<string>();
	ConnectionStringEnumerator fjSQS = properties.GetKeys();
	while (fjSQS.MoveNext())
	{
	fRMetricKeys.Add((string)fjSQS.GetCurrent());
	}
	return fRMetricKeys;
	}
	public IStatementBuilder GetHeaderInfo()
	{
	throw new Exception("Not implemented");
	}
	public IStatementBuilder GetConnectionInfo()
	{
	throw new Exception("Not implemented");
	}
	public CacheConnectionProvider GetTableMetadata()
	{
	throw new Exception("Not implemented");
	}
	public ITransactionalDatabase GetCommandHandle(bool flag)
	{
	throw new Exception("Not implemented");
	}
	public ISessionFactory GetTransaction()
	{
	throw new Exception("Not implemented");
	}
		public string GetConnectionOption(string name)
		{
			// Lookup uses the lower-cased name, so "DateStringFormat" reads the entry
			// "datestringformat".
			string value = (string)properties.Get(name.ToLower());
			return value;
		}
		public void SetConnectionOption(string name, string value)
		{
			// An existing name is left untouched, so a second call with a different value has no
			// effect.
			if (!properties.ContainsKey(name.ToLower()))
			{
				properties.Set(name.ToLower(), value);
			}
		}
	public ProviderEntry[] GetColumnDescriptors()
	{
	throw new Exception("Not implemented"); 
	}
	public FieldGroup[] GetTableColumns(string tableName)
	{
	throw new Exception("Not implemented"); 
	}
	public ColumnKey[] GetProcedures(string catalog, string schema, string name)
	{
	throw new Exception("Not implemented"); 
	}
	public ColumnKey[] GetProcedureColumns(string catalog, string schema, string name)
	{
	throw new Exception("Not implemented"); 
	}
	public ConnectionSettings5[] GetIndexes(string catalog, string schema, string name)
	{
	throw new Exception("Not implemented"); 
	}
	public SchemaEntry[] GetForeignKeys(string catalog, string schema, string name)
	{
	throw new Exception("Not implemented"); 
	}
	public ColumnInfo2[] GetPrimaryKeys(string catalog, string schema, string name)
	{
	throw new Exception("Not implemented"); 
	}
	/// <summary>
	/// Returns null for every option.
	/// </summary>
	public object GetSettingValue(ConnectionOption option)
	{
	object fSwMetricEntry = null;
	return fSwMetricEntry;
	}
	public string GetCatalogName()
	{
	string fSwId = catalogName;
	return fSwId;
	}
	public void SetCurrentSchema(string name)
	{
	// Writes the same field that GetCatalogName reads.
	catalogName = name;
	}

	public void SetCommandOptions(IDataNode node) { }

	public INodeFactory GetQueryPlan(ColumnSchemaRow row)
	{
	INodeFactory fSwMetricEntryIterator = null;
	return fSwMetricEntryIterator;
	}
	public ICursorFactory GetResultSetFactory()
	{
	throw new Exception("Not implemented");
	}
	public ChangeTracker GetCursor()
	{
	throw new Exception("Not implemented"); 
	}
	public EngineContextBase GetSchemaFactory()
	{
	throw new Exception("Not implemented");
	}
	public ColumnNames GetRowReader()
	{
	throw new Exception("Not implemented");
	}
	public TypeMap GetTypeMap()
	{
	throw new Exception("Not implemented");
	}
	public object GetValueAs(Type type)
	{
	throw new Exception("Not implemented"); 
	}


	public void WriteLog(int level, IStringBuilderChain entry, string message, params object[] args)
	{
	throw new Exception("Not implemented");
	}
	public void ClearState()
	{
	throw new Exception("Not implemented"); 
	}
	public void SetRecordFilter(string catalog, string schema, string name)
	{
	throw new Exception("Not implemented"); 
	}
	public ConnectionProperties<string, ColumnInfoCollection> GetColumnMappings(ColumnSchemaRow row)
	{
		throw new Exception("Not implemented"); 
	}
	public ConnectionOptionsReader GetBatchInfo()
	{
		throw new Exception("Not implemented");
	}
	public uint GetTimeoutSeconds()
	{
	throw new Exception("Not implemented");	
	}
	public ConnectionContext GetOwnerConnection()
	{
	throw new Exception("Not implemented");	
	}
	public void Flush()
	{
	throw new Exception("Not implemented");	
	}
	public BulkRowsTableManager GetSessionInfo()
	{
	throw new Exception("Not implemented");	
	}
	public RecordList2<string> GetValuesFor(string name)
	{
	throw new Exception("Not implemented");	
	}

	public Logger GetEventLog()
	{
	Logger fPVLogger;
	// Without a parent the default logger is returned; otherwise the call is delegated to the
	// parent.
	if (parent == null)
	{
	fPVLogger = LoggerFactory.GetDefault();
	}
	else
	{
	fPVLogger = parent.GetEventLog(); // Use parent logger
	}
	return fPVLogger;
	}

	// Formatter
		public ValueConverter3 GetStatistics()
		{
			// Built once, so option changes made after the first call are not reflected.
			if (outputConverter == null)
			{
				outputConverter = ValueConverter3.Default.Clone();
				// convertdatetimetogmt drives both GMT conversion and the UTC assumption here,
				// each false when absent or unparseable.
				outputConverter.SetLenientParse(GetBoolValue("UseGMTForDates", false));
				outputConverter.SetConvertToGmt(GetBoolValue("convertdatetimetogmt", false));
				outputConverter.SetAssumeUtc(GetBoolValue("convertdatetimetogmt", false));
				try
				{
					// A failure resolving the culture is ignored, leaving the culture carried over
					// from the cloned default.
					outputConverter.SetCulture(ValueConverter3.GetCultureOrCurrent("Current"));
				}
				catch (Exception) { }
				// handle formatting
				string uG = this.GetConnectionOption("DateTimeStringFormat");
				// Each of the three format options falls back to the literal pattern below when it
				// is empty or missing.
				if (StringUtil.IsNullOrEmpty(uG))
				{
					uG = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
				}
				outputConverter.SetDateTimeFormat(uG);
				uG = this.GetConnectionOption("DateStringFormat");
				if (StringUtil.IsNullOrEmpty(uG))
				{
					uG = "yyyy-MM-dd";
				}
				outputConverter.SetDateFormat(uG);
				uG = this.GetConnectionOption("TimeStringFormat");
				if (StringUtil.IsNullOrEmpty(uG))
				{
					uG = "HH:mm:ss.fff";
				}
				outputConverter.SetTimeFormat(uG);
				
				// Output uses no numeric date formats.
				outputConverter.SetNumericDateFormats(new String[] { });

				outputConverter.SetDateKind(ValueConverter3.DateKindMode.Unspecified);
				outputConverter.SetBooleanAsBit(GetBoolValue("BooleanAsBit", false));
			}
			return outputConverter;
		}
		public ValueConverter3 GetDiagnostics()
		{
			if (sourceConverter == null)
			{
				sourceConverter = ValueConverter3.Default.Clone();
				sourceConverter.SetLenientParse(GetBoolValue("UseGMTForDates", false));
				sourceConverter.SetAssumeUtc(GetBoolValue("convertdatetimetogmt", false));
				// Unlike the output converter, GMT conversion here follows ReportsGMTTime and is
				// on when that option is absent.
				sourceConverter.SetConvertToGmt(GetBoolValue("ReportsGMTTime", true)); // Default is true.
				// Passes a one-element array holding whatever PreferredDateFormats holds.
				sourceConverter.SetNumericDateFormats(new String[] {
					this.GetConnectionOption("PreferredDateFormats")
				});

				// Uses SourceDatetimeStringFormat when it is set, else an empty format string.
				if (!StringUtil.IsNullOrEmpty(this.GetConnectionOption("SourceDatetimeStringFormat")))
				{
					sourceConverter.SetDateTimeFormat(this.GetConnectionOption("SourceDatetimeStringFormat"));
				}
				else
				{
					sourceConverter.SetDateTimeFormat("");
				}
				sourceConverter.SetDateFormat("yyyy-MM-dd");
				sourceConverter.SetReplaceInvalidDates(GetBoolValue("replaceinvaliddateswithnull", false));
				// Either option name turns on replacement of invalid values.
				sourceConverter.SetReplaceInvalidValues(GetBoolValue("ReplaceInvalidValuesWithNull", false) || GetBoolValue("ReplaceInvalidTypesWithNull", false));
				sourceConverter.SetDateKind(ValueConverter3.DateKindMode.Utc);

				// An absent or unparseable defaulttimestampscale gives 3.
				sourceConverter.SetDefaultScale(GetIntValue("defaulttimestampscale", 3));

				sourceConverter.SetEmptyDateValue(StringUtil.ToStringOrDefault(this.GetConnectionOption("EmptyDateValue"), (string)null));
			}
			return sourceConverter;
		}
		public ValueConverter3 GetCounters()
		{
			if (defaultConverter == null)
			{
				// A plain clone, with no options applied.
				defaultConverter = ValueConverter3.Default.Clone();
			}
			return defaultConverter;
		}
	public bool GetBoolValue(string name, bool defaultValue)
		{
		try
		{
			// Any exception from the lookup or the parse yields defaultValue.
			return StringUtil.ToBoolean(this.GetConnectionOption(name), defaultValue);
		}
		catch (Exception) {
		}
		return defaultValue;
		}
		public int GetIntValue(string name, int defaultValue)
		{
		try
		{
			return StringUtil.ToInt32(this.GetConnectionOption(name), defaultValue);
		}
		catch (Exception) {
		}
		return defaultValue;
		}
	public object GetRawSetting(ConnectionOption option)
	{
	throw new Exception("Not implemented");
	}
	public string GetStringSetting(ConnectionOption option, string oldValue)
	{
	throw new Exception("Not implemented");
	}
	public string[] GetStringArraySetting(ConnectionOption option, string[] oldValue)
	{
	throw new Exception("Not implemented");
	}
		/// <summary>
		/// Ignores the option and always returns defaultValue.
		/// </summary>
		public bool GetBoolSetting(ConnectionOption option, bool defaultValue)
		{
			bool ret = defaultValue;
			return ret;
		}
		public int GetIntSetting(ConnectionOption option, int defaultValue)
		{
			throw new Exception("Not implemented");
		}
	public bool HasOption(string name)
	{
	throw new Exception("Not implemented");
	}
	public string GetSqlState()
	{
	throw new Exception("Not implemented");
	}

	public DateFormats GetTypeInfo()
	{
	throw new Exception("Not implemented");
	}
	}
}
