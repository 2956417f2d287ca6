/*
 * Builds metadata queries over a six-column schema table, converts resolver name/value pairs to
 * JSON text and parses text back into name/value tokens, and supplies a metadata reader that may
 * cache column and index lookups. TableSchemaCollection prepares three query templates in its
 * constructor; each query builder copies or wraps one of them and returns a CommandExecutor
 * pairing a ParsedStatement with a TypedValueList. SqlTextHelper keeps one SqlBuilder and one
 * JsonResponseReader across calls and reuses them. MetadataReaderFactory picks
 * CachingMetadataReader or MetadataCache from the "cachemetadata" connection option.
 * CachingMetadataReader forwards most calls to its source, but answers column and index lookups
 * from two maps that one lock object guards.
 */
using System;
using System.Collections.Generic;
namespace DataProvider
{
/// <summary>
/// Schema collection whose rows have the columns Catalog, Schema, Name, Type, SubType and Status.
/// The templates built in the constructor are shared by every query this instance builds; each call
/// creates its own statement around them.
/// </summary>
internal sealed class TableSchemaCollection:SchemaProviderBase
{
/// <summary>
/// Built from the single column name "Status". BuildRestrictionQuery copies its GX and Ga parts
/// into a fresh DerivedTable, so this template itself is not changed by those queries.
/// </summary>
private readonly DerivedTable selectTemplate;
/// <summary>
/// Placeholder statement used as-is by BuildParameterizedQuery, which binds values to it by the
/// names p0 to p5.
/// </summary>
private readonly SqlLiteralValue parameterQuery;
/// <summary>
/// Base for BuildFilteredQuery, which copies its GX part into a new ParameterNode on each call.
/// </summary>
private readonly ParameterNode filterTemplate;

public TableSchemaCollection(QualifiedName name)
	{
	Initialize(name,6);
	//generate the schema table
	ColumnDefinitions.Add(CreateColumnDefinition("Catalog",
	  "VARCHAR","512"));
	ColumnDefinitions.Add(CreateColumnDefinition("Schema",
	  "VARCHAR","512"));
	ColumnDefinitions.Add(CreateColumnDefinition("Name",
	  "VARCHAR","512"));
	ColumnDefinitions.Add(CreateColumnDefinition("Type",
	  "VARCHAR","50"));
	ColumnDefinitions.Add(CreateColumnDefinition("SubType",
	  "VARCHAR","50"));
	ColumnDefinitions.Add(CreateColumnDefinition("Status",
	  "VARCHAR","5"));
	selectTemplate = this.BuildQuery(new string[]
		{"Status"}
		,null
		,null
		,null);
	// Pairs each column name with a placeholder expression by position, so Catalog goes with @p0,
	// Schema with @p1, and so on.
	parameterQuery=BuildParameterQuery(new string[]
			{"Catalog"
				,"Schema"
				,"Name"
				,"Type"
				,"SubType"
				,"Status"
				},new object[]
			{new ValueExpression("@p0")
				,new ValueExpression("@p1")
				,new ValueExpression("@p2")
				,new ValueExpression("@p3")
				,new ValueExpression("@p4")
				,new ValueExpression("@p5")
				,new ValueExpression("@p6")
				}
			);
		filterTemplate=BuildSimpleQuery(null,null);
	}
/// <summary>
/// Binds the six arguments in order to p0..p5: catalog to p0, schema to p1, name to p2, type to p3,
/// subType to p4 and status to p5. For example, schema "dbo" becomes the value of p1. Null
/// arguments are added as values like any other, so they still take their slot.
/// </summary>
public CommandExecutor BuildParameterizedQuery(string catalog,string schema,string name,string type,string subType,string status)
	{
	TypedValueList values=new TypedValueList(6);
	values.Add(new TypedValue("p0",catalog));
	values.Add(new TypedValue("p1",schema));
	values.Add(new TypedValue("p2",name));
	values.Add(new TypedValue("p3",type));
	values.Add(new TypedValue("p4",subType));
	values.Add(new TypedValue("p5",status));
	// The shared parameterQuery is wrapped in a new ParsedStatement for each call; only the value
	// list differs between calls.
	CommandExecutor result=new CommandExecutor(new ParsedStatement(parameterQuery),values);
	return(result);
	}

/// <summary>
/// A null subTypes list stays null, so BuildFilteredQuery adds no SubType condition. A non-null
/// list is copied to an array first.
/// </summary>
public CommandExecutor QueryWithSubTypeList(string catalog,string schema,string name,string type,RecordList2<string> subTypes)
	{
	string[] subTypeArray=null;
	if(subTypes!=null)
		{
		subTypeArray=subTypes.ToArray();
		}
	CommandExecutor result=BuildFilteredQuery(
		catalog,
		schema,
		name,
		type,
		subTypeArray);
	return(result);
	}

/// <summary>
/// Puts every argument into the query as a literal, so the executor gets an empty value list. A
/// Type condition is always added. SubType is added only when the array is non-null. Catalog,
/// Schema and Name each add exactly one condition. All conditions are then joined with byY.
/// </summary>
public CommandExecutor BuildFilteredQuery(string catalog,string schema,string name,string type,string[] subTypes)
	{
	ParameterNode query=new ParameterNode(null);
	query.yu(filterTemplate.GX());

	RecordList2<Predicate> conditions=new RecordList2<Predicate>();
	conditions.Add(new ComparePredicate(new ColumnExpression("Type"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,type)));

	// An array of length 1 gives a single yw comparison. Any other length, including 0, takes the
	// else branch and builds an ExpressionGroup compared with HK, so an empty array gives a group
	// with no values.
	if(subTypes!=null)
		{
		//load parameters which match any element of the string array parameter
		if(subTypes.Length==1)
			{
			conditions.Add(new ComparePredicate(new ColumnExpression("SubType"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,subTypes[0])));
			}
		else
			{
			Expression[] values=new Expression[subTypes.Length];
			for(int index=0;index<subTypes.Length;index++)
				{values[index]=new ValueExpression(LiteralKind.xG,subTypes[index]);}
			conditions.Add(new ComparePredicate(new ColumnExpression("SubType"),ComparisonKind.HK,new ExpressionGroup(values)));
			}
		}

	//add the where condition based on the procedure parameters
	if(catalog!=null)
		{
		// A non-null value is compared with yw against a literal. A null value is instead compared
		// with Hn against SqlValue.GetNullValue(). Schema and Name below follow the same pattern,
		// so each of the three always adds one condition.
		conditions.Add(new ComparePredicate(new ColumnExpression("Catalog"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,catalog)));
		}
	else
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Catalog"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		}
	if(schema!=null)
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Schema"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,schema)));
		}
	else
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Schema"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		}
	if(name!=null)
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Name"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,name)));
		}
	else
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Name"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		}
	
	// The Type condition is added unconditionally above, so this check always passes here. With
	// subTypes null and all names given, it joins four conditions.
	if(conditions.Length()>0)
		{
		query.af(SqlTypeMapper.JoinAll(conditions,CompareOperator.byY));
		}

	CommandExecutor result=new CommandExecutor(new ParsedStatement(query),new TypedValueList());
	return(result);
	}

public CommandExecutor BuildRestrictionQuery(string catalog,string schema,string name,string type,string subType)
	{
	DerivedTable query=new DerivedTable(null);
	query.yu(selectTemplate.GX());
	query.ac(selectTemplate.Ga());

	TypedValueList values=new TypedValueList();
	RecordList2<Predicate> conditions=new RecordList2<Predicate>();
	//add the where condition based on the procedure parameters
	if(catalog!=null)
		{
		BinaryPredicate condition;
		condition=new BinaryPredicate(new ComparePredicate(new ColumnExpression("Catalog"),ComparisonKind.yw,new ValueExpression("@Catalog")),CompareOperator.bDB,new ComparePredicate(new ColumnExpression("Catalog"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		conditions.Add(condition);
		values.Add(new TypedValue("Catalog",catalog));
		}
	else
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Catalog"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		}
	if(schema!=null)
		{
		BinaryPredicate condition;
		condition=new BinaryPredicate(new ComparePredicate(new ColumnExpression("Schema"),ComparisonKind.yw,new ValueExpression("@Schema")),CompareOperator.bDB,new ComparePredicate(new ColumnExpression("Schema"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		conditions.Add(condition);
		values.Add(new TypedValue("Schema",schema));
		}
	else
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Schema"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		}
	if(name!=null)
		{
		BinaryPredicate condition;
		condition=new BinaryPredicate(new ComparePredicate(new ColumnExpression("Name"),ComparisonKind.yw,new ValueExpression("@Name")),CompareOperator.bDB,new ComparePredicate(new ColumnExpression("Name"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		conditions.Add(condition);
		values.Add(new TypedValue("Name",name));
		}
	else
		{
		conditions.Add(new ComparePredicate(new ColumnExpression("Name"),ComparisonKind.Hn,new ValueExpression(SqlValue.GetNullValue())));
		}
	conditions.Add(new ComparePredicate(new ColumnExpression("Type"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,type)));

	conditions.Add(new ComparePredicate(new ColumnExpression("SubType"),ComparisonKind.yw,new ValueExpression(LiteralKind.xG,subType)));

	query.af(SqlTypeMapper.JoinAll(conditions,CompareOperator.byY));

	// ResolveParameters receives both the finished query and the collected values, so it runs
	// after the WHERE clause has been attached.
	CommandExecutor result=new CommandExecutor(new ParsedStatement(query),ResolveParameters(query,values));
	return(result);
	}

}

/// <summary>
/// Holds one builder and one reader that are created on first use and reused afterwards, so every
/// call on an instance works on the same two objects.
/// </summary>
internal sealed class SqlTextHelper
{
private SqlBuilder builder=null;
private JsonResponseReader reader=null;
/// <summary>
/// Returns null when resolver is null. Otherwise it writes '{', then one name ':' value pair for
/// each name whose resolved value is non-null, each written by StringUtil.tH with true. A null
/// names array skips the loop. Whether a ',' goes before a pair, and whether any text is returned
/// at the end, both depend on builder.I() being greater than 1.
/// </summary>
public string ToJsonText(IValueResolver resolver)
  {
  if(resolver==null)
    {
    return(null);
    }
  // The first call creates the builder; later calls call W(0) on the existing one before writing.
  if(this.builder==null)
    {this.builder=new SqlBuilder(100);}
  else
    {this.builder.W(0);}
  //build the JSON
  builder.NM('{');
  string[] names=resolver.GetNames();
  string value;
  for(int index=0;names!=null && index<names.Length;index++)
    {
    value=resolver.ResolveName(names[index]);
    if(value!=null)
      {
      if(this.builder.I()>1)
        {
        builder.NM(',');
        }
      StringUtil.tH(names[index],true,builder);
      builder.NM(':');
      StringUtil.tH(value,true,builder);
      }
    }
  // When the check fails, no closing '}' is written and the method returns null instead of the
  // builder text.
  if(this.builder.I()>1)
    {
    builder.NM('}');
    return(this.builder.ToString());
    }
  return(null);
  }

/// <summary>
/// Returns null when StringUtil.vO(text) is true. The reader is configured only when it is first
/// created; later calls only call F() on it. Each call uses a fresh TokenCollector, so tokens and
/// errors from earlier calls never appear in the result.
/// </summary>
public IList<string> Tokenize(string text)
	{
  if(StringUtil.vO(text))
    return(null);

	//parse the query
	if(this.reader==null)
		{
		this.reader=new JsonResponseReader();
		this.reader.p(false);
		this.reader.C("CacheContent=false");
		this.reader.C("FireEventsOnBrackets=false");
  	this.reader.C("StringProcessingOptions=3");
		}
	else
		{
		this.reader.F();
		}
		SqlTextHelper.TokenCollector collector=new SqlTextHelper.TokenCollector();
		this.reader.I(collector);
		this.reader.P(text);

    // The collector is checked only after P has returned. Any error it recorded is thrown, and no
    // tokens are returned in that case.
    System.Exception error=collector.GetError();
    if(error!=null)
      {
      throw error;
      }

    return(collector.GetTokens());
	}

/// <summary>
/// Receives the reader's callbacks and turns them into a flat list that alternates name and value.
/// LogInfo records the name and calls W(0) on the buffer, LogDebug passes text to the buffer, and
/// LogWarning appends the name and then the buffer text. For example, LogInfo("a"), LogDebug("1")
/// and LogWarning give ["a","1"].
/// </summary>
internal sealed class TokenCollector:ParserHandlerBase,IErrorSink2
{
private readonly System.Collections.Generic.IList<string> tokens;
private readonly SqlBuilder buffer;
private System.Exception error;
private string currentName;

public TokenCollector():base()
    {
		tokens=new System.Collections.Generic.List<string>();
    buffer=new SqlBuilder(100);
    error=null;
    currentName=null;
    }

public System.Exception GetError()
    {
    return(error);
    }

public System.Collections.Generic.IList<string> GetTokens()
	{
	return(tokens);
	}

public void LogDebug(string text)
    {
  	buffer.NM(text);
    }

public void Commit()
    {
    }

public void LogWarning(string text)
    {
    tokens.Add(this.currentName);
    tokens.Add(buffer.ToString());
    }

public void LogCoded(int code,string message)
    {
    // Each call replaces any earlier error, so Tokenize throws only the last one reported.
    // LogError and LogTrace record nothing.
    error=new System.Exception(message);
    }

public void LogError(string text)
    {
    }

public void LogTrace(string text)
    {
    }

public void Reset()
    {
    }

public void LogInfo(string text)
    {
    currentName=text;
    buffer.W(0);
    }
}


}

internal sealed class MetadataReaderFactory
{
public SchemaLoaderBase Create(IDatabaseEx database)
	{
	SchemaLoaderBase reader;
	// The "cachemetadata" option is passed to StringUtil.tX together with false. The result alone
	// chooses between the caching reader and MetadataCache.
	bool cacheMetadata=(StringUtil.tX(database.GetConnectionOption("cachemetadata"),false));
	if(cacheMetadata)
		{
		// The "SchemaCachePrefix" option is passed unchanged to the MetadataCacheStorage that
		// becomes the caching reader's source.
		string prefix=database.GetConnectionOption("SchemaCachePrefix");
		reader=new CachingMetadataReader(new MetadataCacheStorage(database,prefix),database);
		}
	else
		{
		reader=new MetadataCache(database);
		}
		return(reader);
	}
}
/// <summary>
/// Wraps a catalog source. Only GetColumnList and GetIndexList read from local maps; every other
/// query, and every Set method, goes straight to the source. The Set methods do not update the
/// local maps, so entries cached here stay as they are until Refresh, OnItemAdded or
/// OnItemsChanged.
/// </summary>
internal sealed class CachingMetadataReader:SchemaLoaderBase
{
/// <summary>
/// Lifecycle calls such as LoadSettings, Refresh, LoadSchema and OnStarted reach the source only
/// when it is also a SchemaLoaderBase; otherwise they do nothing.
/// </summary>
private IRecordCatalog source;
private ConnectionProperties<string,ColumnKey[]> columnCache;
private ConnectionProperties<string,ConnectionSettings5[]> indexCache;
/// <summary>
/// Guards both columnCache and indexCache. Every read and write of either map in this class happens
/// inside lock on this object.
/// </summary>
private object syncRoot=new object();

public CachingMetadataReader(IRecordCatalog source,IDatabaseEx database):base(database)
	{
	this.source=source;
	this.columnCache=new ConnectionProperties<string,ColumnKey[]>();
	this.indexCache=new ConnectionProperties<string,ConnectionSettings5[]>();
	}

public override void LoadSettings()
	{
	if(source is SchemaLoaderBase)
	  {
	  ((SchemaLoaderBase)source).LoadSettings();
	  }
	}

public override void Refresh()
  {
  // Both maps are cleared and the source is refreshed while the lock is held, so a lookup cannot
  // refill a map between those steps.
  lock(this.syncRoot)
    {
    // Both the index and column caches are cleared.
    this.indexCache.Clear();
    this.columnCache.Clear();
    if(source is SchemaLoaderBase)
      {
      ((SchemaLoaderBase)source).Refresh();
      }
    }
  }

public override void LoadSchema(string catalog,string schema,string table,string objectType,string option)
  {
  if(source is SchemaLoaderBase)
    {
    ((SchemaLoaderBase)source).LoadSchema(catalog,schema,table,objectType,option);
    }
  }

public override void OnStarted()
  {
  if(source is SchemaLoaderBase)
    {
    ((SchemaLoaderBase)source).OnStarted();
    }
  }

public override ProviderEntry[] GetDatabases()
  {
  ProviderEntry[] result=source.GetDatabases();
  return(result);
  }

public override FieldGroup[] GetTableList(string catalog)
  {
  FieldGroup[] result=source.GetTableList(catalog);
  return(result);
  }

/// <summary>
/// The lookup, the source call on a miss and the store all run under one lock, so a miss calls the
/// source while holding it. A null result from the source is not stored, so the next call asks the
/// source again.
/// </summary>
public override ColumnKey[] GetColumnList(string catalog,string schema,string table,string[] columns)
	{
	ColumnKey[] result=null;
  lock(this.syncRoot)
    {
  	result=this.FindColumns(catalog,schema,table,columns);
  	if(result==null)
  	{
  	result=source.GetColumnList(catalog,schema,table,columns);
  	this.StoreColumns(catalog,schema,table,columns,result);
  	}
  	}
	return(result);
	}

public override SchemaEntry[] GetPrimaryKeyList(string catalog,string schema,string table)
	{
	SchemaEntry[] result=source.GetPrimaryKeyList(catalog,schema,table);
	return(result);
	}

public override SchemaEntry[] GetForeignKeyList(string catalog,string schema,string table)
	{
	SchemaEntry[] result=source.GetForeignKeyList(catalog,schema,table);
	return(result);
	}

public override ConnectionSettings5[] GetIndexList(string catalog,string schema,string table)
	{
	ConnectionSettings5[] result=null;
  lock(this.syncRoot)
    {
  	result=this.FindIndexes(catalog,schema,table);
  	// An empty cached array counts as a miss just like a missing entry, so an empty result goes
  	// back to the source on every call.
  	if(result==null || result.Length==0)
  	{
  	result=source.GetIndexList(catalog,schema,table);
  	this.StoreIndexes(catalog,schema,table,result);
  	}
  	}
	return(result);
	}

public override ColumnInfo2[] GetProcedureList(string catalog,string schema,string table)
	{
	ColumnInfo2[] result=source.GetProcedureList(catalog,schema,table);
	return(result);
	}

public override ColumnInfo2[] GetProcedureParameters(string catalog,string schema,string table)
	{
	ColumnInfo2[] result=source.GetProcedureParameters(catalog,schema,table);
	return(result);
	}

public override ParameterDescriptor[] GetViewList(string catalog,string schema,string table)
	{
	ParameterDescriptor[] result=source.GetViewList(catalog,schema,table);
	return(result);
	}

public override ConnectionDescriptor[] GetSequenceList(string catalog,string schema,string table)
	{
	ConnectionDescriptor[] result=source.GetSequenceList(catalog,schema,table);
	return(result);
	}

public override ColumnDescriptor3[] GetDependencyList(string catalog,string schema,string table,int kind)
	{
	ColumnDescriptor3[] result=source.GetDependencyList(catalog,schema,table,kind);
	return(result);
	}

public override void SetDatabases(ProviderEntry[] databases)
	{
	source.SetDatabases(databases);
	}

public override void SetTables(string catalog,FieldGroup[] tables)
  {
  source.SetTables(catalog,tables);
  }

public override void SetColumns(string catalog,string schema,string table,string[] columns,ColumnKey[] items)
	{
	source.SetColumns(catalog,schema,table,columns,items);
	}

public override void SetPrimaryKeys(string catalog,string schema,string table,SchemaEntry[] keys)
	{
	source.SetPrimaryKeys(catalog,schema,table,keys);
	}

public override void SetForeignKeys(string catalog,string schema,string table,SchemaEntry[] keys)
	{
	source.SetForeignKeys(catalog,schema,table,keys);
	}

public override void SetIndexes(string catalog,string schema,string table,ConnectionSettings5[] indexes)
	{
	source.SetIndexes(catalog,schema,table,indexes);
	}

public override void SetProcedures(string catalog,string schema,string table,ColumnInfo2[] procedures)
	{
	source.SetProcedures(catalog,schema,table,procedures);
	}

public override void SetProcedureParameters(string catalog,string schema,string table,ColumnInfo2[] parameters)
	{
	source.SetProcedureParameters(catalog,schema,table,parameters);
	}

public override void SetViews(string catalog,string schema,string table,ParameterDescriptor[] views)
	{
	source.SetViews(catalog,schema,table,views);
	}

public override void SetSequences(string catalog,string schema,string table,ConnectionDescriptor[] sequences)
	{
	source.SetSequences(catalog,schema,table,sequences);
	}

public override void SetDependencies(string catalog,string schema,string table,int kind,ColumnDescriptor3[] dependencies)
	{
	source.SetDependencies(catalog,schema,table,kind,dependencies);
	}

/// <summary>
/// The key is the catalog/schema/table key with the column name appended when vO is false for it. A
/// single-element array is stored under that key, replacing any entry there, and the item is then
/// forwarded to the source.
/// </summary>
public override void OnItemAdded(ColumnKey item)
	{
	string key=SchemaCache2.BuildKey(item.GetCatalog(),item.GetSchema(),item.GetTable());
	if(StringUtil.vO(item.GetColumn())==false)
		{key+=item.GetColumn();}
  lock(this.syncRoot)
    {
  	columnCache.I(key,new ColumnKey[]{item});
  	}
	if(source is SchemaLoaderBase)
    {
    ((SchemaLoaderBase)source).OnItemAdded(item);
    }
	}

public override void OnItemsChanged(QualifiedName name,ConnectionSettings5[] indexes)
	{
	// Replaces the cached indexes for the named table with the given array, under the same key
	// form that StoreIndexes and FindIndexes use.
	string key=SchemaCache2.BuildKey(name.GetCatalog(),name.GetSchema(),name.GetName());
  lock(this.syncRoot)
    {
	  this.indexCache.I(key,indexes);
	  }
	if(source is SchemaLoaderBase)
    {
    ((SchemaLoaderBase)source).OnItemsChanged(name,indexes);
    }
	}

public override object ReadTableRow(string catalog,string schema,string table,string key)
	{
	object result=null;
	if(source is SchemaLoaderBase)
    {
    result=((SchemaLoaderBase)source).ReadTableRow(catalog,schema,table,key);
    }
  else
    {
    result=this.syncRoot;
    }
	return(result);
	}

public override object ReadViewRow(string catalog,string schema,string table,string key)
	{
	object result=null;
	if(source is MetadataCacheStorage)
    {
	  result=((MetadataCacheStorage)source).ReadViewRow(catalog,schema,table,key);
    }
  else
    {
    result=this.syncRoot;
    }
	return(result);
	}

public override long GetCacheVersion()
	{
	if(source is SchemaLoaderBase)
    {
	  ((SchemaLoaderBase)source).GetCacheVersion();
    }
	return(0);
	}

/// <summary>
/// Builds the key exactly as FindColumns does; the two must stay in step, or stored entries will
/// never be found. Taking the lock again is allowed because C# lock is reentrant for the thread
/// that already holds it in GetColumnList.
/// </summary>
private void StoreColumns(string catalog,string schema,string table,string[] columns,ColumnKey[] items)
  {
  if(items!=null)
    {
  	string key=SchemaCache2.BuildKey(catalog,schema,table);
    if(columns!=null && columns.Length>0)
    	{
    	// Column-specific requests get their own entry, so a request for all columns and a request
    	// for a column list are cached separately.
    	key+=StringUtil.UD("\0",columns);
    	}
    lock(this.syncRoot)
      {
  		columnCache.I(key,items);
  		}
    }
  }

private void StoreIndexes(string catalog,string schema,string table,ConnectionSettings5[] indexes)
  {
  if(indexes!=null)
    {
  	string key=SchemaCache2.BuildKey(catalog,schema,table);
    lock(this.syncRoot)
      {
  		this.indexCache.I(key,indexes);
  		}
    }
  }

/// <summary>
/// Called only inside GetColumnList's lock. It uses ContainsKey and then j(key), and returns null
/// when there is no entry.
/// </summary>
private ColumnKey[] FindColumns(string catalog,string schema,string table,string[] columns)
	{
	string key=SchemaCache2.BuildKey(catalog,schema,table);
	if(columns!=null && columns.Length>0)
  	{
  	key+=StringUtil.UD("\0",columns);
  	}
	if(this.columnCache.ContainsKey(key))
	  {
	  return(this.columnCache.j(key));
	  }
	return(null);
	}

/// <summary>
/// Uses the same key form as StoreIndexes and OnItemsChanged, with no column part, so all three
/// work on the same entry for a table.
/// </summary>
private ConnectionSettings5[] FindIndexes(string catalog,string schema,string table)
	{
	string key=SchemaCache2.BuildKey(catalog,schema,table);
	if(this.indexCache.ContainsKey(key))
	  {
	  return(this.indexCache.j(key));
	  }
	return(null);
	}
}
}
