/*
 * Nested helpers behind Connection's metadata listing, connection-string output and cloud object
 * download. SessionProxy.ReadTables first calls ChangeNotifier.LoadSettings and then reads its
 * Tables, Views, ReturnCatalog, ReturnSchema, UpperCaseIdentifiers and ReturnViewsAsTables fields
 * to filter and reshape table listings. ConnectionMetadata builds query sources keyed by flag
 * bitmasks and caches them under a lock; a SessionProxy becomes one layer when BaseFlag is set.
 * ConnectionStringBuilder2 rebuilds connection strings, skipping or masking keys according to bit
 * flags. CertificateStore fetches objects through a LegacyBuffer that it configures on first use
 * from host settings, and relies on CloudPathMatcher to split the URL into bucket and key.
 */
using System;
using System.Collections.Generic;
namespace QueryRewriting{
	internal partial class Connection:ConnectionBase,IConnectionHost,IOptionSetter{
		internal sealed partial class SessionProxy:DelegatingConnection2,IResolver{
			/// <summary>
			/// Builds the table listing in up to three phases: a read shaped by the Tables and
			/// Views filters, an in-place rename pass, and a recursive read of view types when
			/// ReturnViewsAsTables calls for it. The typeSet comes from StringUtil2.CW over types,
			/// and a null typeSet is handled as if both TABLE and VIEW were asked for.
			/// </summary>
			private TableInfo[] ReadTables(string catalog,string schema,string table,string[] types){
				// LoadSettings must run before any settings field is read below; once loaded it
				// returns at once, so calling it on every listing is cheap.
				owner.OptionFlags.LoadSettings(owner);
				Connection.ChangeNotifier settings=owner.OptionFlags;
				System.Collections.Generic.IDictionary<string,string> typeSet=StringUtil2.CW(types);
				string tableFilter=null;
				string viewFilter=null;
				// With no type set, both filters apply; with a type set, each filter is picked up
				// only if its type name is present, so a list holding only VIEW leaves tableFilter
				// null.
				if(typeSet==null){
					tableFilter=settings.Tables;
					viewFilter=settings.Views;
				}else{
					if(typeSet.ContainsKey("TABLE")){
						tableFilter=settings.Tables;
					}if(typeSet.ContainsKey("VIEW")){
						viewFilter=settings.Views;
					}
				}
				// result collects entries from both branches in order (tables first, then views),
				// and source is the clone that serves every GetViews read in this call.
				TableList result=new TableList();IQuerySource source=this.Clone();
				// When StringUtil2.CZ holds for both filters, the else branch passes the caller's
				// types straight to GetViews with no filtering.
				if(!(StringUtil2.CZ(tableFilter)&&StringUtil2.CZ(viewFilter))){
					if(!StringUtil2.CZ(tableFilter)){
						// The source is read with the data type map's include paths as the type
						// list, giving the full set that filter entries are matched against.
						TableList allTables=new TableList(source.GetViews(catalog,schema,table,owner.GetDataTypeMap().GetIncludePaths()));
						// listedTables is filled with one entry per name in the Tables filter; the
						// returned flag is true when the filter held a "*" entry.
						TableList listedTables=new TableList();bool tableWildcard=this.AppendMatchingObjects(tableFilter,listedTables,true,catalog,schema);
						// With a wildcard, every read table is added here, and filter entries
						// found in the read are not added again below, so nothing is duplicated.
						// For example, Tables="*,Extra" over a read of Orders and Customers yields
						// Orders, Customers, Extra.
						if(tableWildcard){
							result.AddRange(allTables);
						}RowEnumerator<TableInfo> tableItems=listedTables.GetItems().c();try{while(tableItems.MoveNext())
						{
							// A filter entry is matched on its W, b and E values. A match adds the
							// read's own entry (when there is no wildcard); no match adds the
							// synthesized entry as given, so Tables="Orders,Missing" over a read
							// of Orders and Customers yields Orders then Missing.
							TableInfo item=tableItems.Current;int index=allTables.FindTableIndex(item.W(),item.b(),
							item.E());if(index>-1){
								if(!tableWildcard){
									result.AddItem(allTables.GetItemAt(index));
								}
							}else{
								result.AddItem(item);
							}
						}
						}finally{
							if(tableItems!=null)((System.IDisposable)tableItems).Dispose();
						}
					}if(!StringUtil2.CZ(viewFilter)){
						// Mirrors the table branch, but reads with the exclude paths as the type
						// list and matches against the Views filter.
						TableList allViews=new TableList(source.GetViews(catalog,schema,table,owner.GetDataTypeMap().GetExcludePaths()));
						TableList listedViews=new TableList();bool viewWildcard=this.AppendMatchingObjects(viewFilter,listedViews,false,catalog,schema);
						if(viewWildcard){
							result.AddRange(allViews);
						}RowEnumerator<TableInfo> viewItems=listedViews.GetItems().c();try{while
						(viewItems.MoveNext()){
							TableInfo item=viewItems.Current;int index=allViews.FindTableIndex(item.W(),item.b(),
							item.E());if(index>-1){
								if(!viewWildcard){
									result.AddItem(allViews.GetItemAt(index));
								}
							}else{
								result.AddItem(item);
							}
						}
						}finally{
							if(viewItems!=null)((System.IDisposable)viewItems).Dispose();
						}
					}
				}else{
					result.AddItems(source.GetViews(catalog,schema,table,types));
				}if(!(!settings.UpperCaseIdentifiers&&settings.ReturnCatalog&&settings.ReturnSchema&&!settings.ReturnViewsAsTables)){
					// count is taken once; the pass replaces entries in place and never adds or
					// removes any, so it stays valid.
					int position=0;int count=result.Count();while(position<count){
						TableInfo entry=result.GetItemAt(position);
						// changed tracks whether any of the four values differs, so untouched
						// entries keep their original TableInfo instance.
						string entryCatalog=entry.W();string entrySchema=entry.b();string entryName=entry.E();string entryType=entry.Y();bool changed=false;
						if(!settings.ReturnCatalog&&entryCatalog!=null){
							entryCatalog=null;changed=true;
						}if(!settings.ReturnSchema&&entrySchema!=null){
							entrySchema=null;changed=true;
						}if(settings.UpperCaseIdentifiers){
							// With UpperCaseIdentifiers on, all three names go through
							// StringUtil2.Cy, and changed is set even when the values were already
							// in that form.
							entryCatalog=StringUtil2.Cy(
							entryCatalog);entrySchema=StringUtil2.Cy(entrySchema);entryName=StringUtil2.Cy(entryName);changed=true;
						}if(settings.ReturnViewsAsTables&&StringUtil2.uo(owner.GetDataTypeMap().GetExcludePaths(),entryType)){
							entryType="TABLE";
							changed=true;
						}if(changed){
							// TableInfo.o builds the replacement from the new four values and
							// carries over the original's D, q and c values unchanged.
							TableInfo replacement=TableInfo.o(entry,entryCatalog,entrySchema,entryName,entryType,entry.D(),entry.q(),entry.c());
							result.SetItemAt(position,replacement);
						}position++;
					}
				}bool includeViews=false;
				// With no type list, TABLE counts as requested. Views are appended when
				// ReturnViewsAsTables is on and the first read did not already return them.
				if(settings.ReturnViewsAsTables){
					if(typeSet!=null){
						includeViews=typeSet.ContainsKey("TABLE");
					}else{
						includeViews=true;
					}
					// Because && binds tighter than ||, views were read in the first phase if a
					// Views filter exists, or if both filters are blank and the caller gave no
					// type list or one that includes VIEW. Example: types ["TABLE"] with
					// Tables="A" and no Views gives viewsRead false, so views are added by the
					// recursive read.
					bool viewsRead=!StringUtil2.CZ(viewFilter)||StringUtil2.CZ(tableFilter)&&(typeSet==null||typeSet.ContainsKey("VIEW"));
					includeViews=includeViews&&!viewsRead;
				}if(includeViews){
					// Reads again with the exclude-path types in place of the caller's types, so
					// views are listed and come back retyped as TABLE by the rename pass above.
					// This runs only when ReturnViewsAsTables is on, TABLE was requested or no
					// type list was given, and the first read did not already list views.
					result.AddItems(ReadTables(catalog,schema,table,owner.GetDataTypeMap().GetExcludePaths()));
				}TableInfo[]tables=result.ToArray();return tables;
			}
			/// <summary>
			/// Parses a comma-separated list of possibly qualified names from a Tables or Views
			/// filter and appends one TableInfo per name, typed TABLE or VIEW by isTable. A blank
			/// filter returns false without touching target; the return value reports whether a "*"
			/// entry was seen.
			/// </summary>
			private bool AppendMatchingObjects(string filter,TableList target,bool isTable,string catalog,string schema){
				if(StringUtil2.CZ(filter)){
					return false;
				}bool twoPartNames=owner.GetBoolOptionOr(OptionKey.TwoPartNames,false);
				bool supportsCatalogs=owner.GetBoolOptionOr(OptionKey.SupportsCatalogs,false);
				bool supportsSchemas=owner.GetBoolOptionOr(OptionKey.SupportsSchemas,false);
				// Each filter part is the caller's argument when the matching Supports option is
				// on and the argument is not blank per StringUtil2.CZ; otherwise it is the owner's
				// default catalog or schema.
				string defaultCatalog=owner.GetDefaultCatalog();string defaultSchema=owner.GetDefaultSchema();string catalogFilter=supportsCatalogs&&
				!StringUtil2.CZ(catalog)?catalog:defaultCatalog;string schemaFilter=supportsSchemas&&!StringUtil2.CZ(schema)?schema:defaultSchema;bool wildcard=false;
				TokenCursor cursor=new TokenCursor(filter);while(!cursor.MoveNext()){Token token=cursor.PeekToken();
					// Commas are consumed and skipped, so "A,,B" yields the same entries as "A,B".
					if(token.Matches(",")){
						cursor.NextToken();continue;
					}SelectQuery item=ColumnBinding.m(cursor);if(item.Render().Equals
					("*")){
						wildcard=true;continue;
					}string itemCatalog=item.GetCatalog();
					// With TwoPartNames, a name like "sales.Orders" parses its first part as the
					// schema. When catalogs are supported, that part is moved into the catalog
					// slot, giving catalog "sales" and no schema; with schemas only, any catalog
					// part is dropped.
					string itemSchema=item.GetSchema();if(twoPartNames&&supportsCatalogs){
						itemCatalog=itemSchema;itemSchema=null;
					}else if(twoPartNames&&supportsSchemas){
						itemCatalog=null;
					}if(itemCatalog!=null&&!StringUtil2.CZ(catalogFilter)&&
					!StringUtil2.uQ(itemCatalog,catalogFilter)||itemSchema!=null&&!StringUtil2.CZ(schemaFilter)&&!StringUtil2.uQ(itemSchema,schemaFilter)){
						continue;
					}itemCatalog=itemCatalog==null?catalogFilter:itemCatalog;
					itemSchema=itemSchema==null?schemaFilter:itemSchema;string itemName=owner.OptionFlags.UpperCaseIdentifiers?StringUtil2.Cy(item.GetName())
					:item.GetName();target.AddItem(new TableInfo(itemCatalog,itemSchema,itemName,isTable?"TABLE":"VIEW",
					null,null,false,null));
				}return wildcard;
			}
		}
		/// <summary>
		/// Fans each IBatchRunner call out to every listener in list order. A null list makes every
		/// call a no-op, and an exception from one listener propagates at once, so later listeners
		/// are skipped; the enumerator is still disposed in the finally block.
		/// </summary>
		internal sealed class CompositeListener:IBatchRunner{
			private readonly ResultList<IBatchRunner> listeners;
			public CompositeListener(ResultList<IBatchRunner> items){
				listeners=items;
			}public void RunBatchItem(TableInfo table){
				if(listeners!=null){
					RowEnumerator<IBatchRunner>enumerator=listeners.c();try{while(enumerator.MoveNext())
					{
						IBatchRunner listener=enumerator.Current;
						listener.RunBatchItem(table);
					}
					}finally{
						if(enumerator!=null)((System.IDisposable)enumerator).Dispose();
					}
				}
			}public void RunBatchWithArgs(SelectQuery query,ColumnInfo2[]columns){
				if(listeners!=null){
					RowEnumerator<IBatchRunner>enumerator=listeners.c();try{while(enumerator.MoveNext()){IBatchRunner listener=enumerator.Current;listener.RunBatchWithArgs(query,columns);}
					}finally{if(enumerator!=null)((System.IDisposable)enumerator).Dispose();}
				}
			}
			public void StartBatch(){
				if(listeners!=null)
				{
					RowEnumerator<IBatchRunner>enumerator=listeners.c();try{while(enumerator.MoveNext())
					{IBatchRunner listener=enumerator.Current;listener.StartBatch();}}finally{if(enumerator!=null)((System.IDisposable)enumerator).Dispose();}
				}
			}public void StopBatch(){
				if(listeners!=null)
				{
					RowEnumerator<IBatchRunner>enumerator=listeners.c();
					try{while(enumerator.MoveNext())
					{IBatchRunner listener=enumerator.Current;listener.StopBatch();}}finally{
						if(enumerator!=null)((System.IDisposable)enumerator).Dispose();}
				}
			}public void RunBatchTarget(SelectQuery query){
				if(listeners!=null){
					RowEnumerator<IBatchRunner>enumerator=listeners.c();
					try{while(enumerator.MoveNext()){IBatchRunner listener=enumerator.Current;listener.RunBatchTarget(query);}
					}finally{
						if(enumerator!=null)((System.IDisposable)enumerator).Dispose();}
				}
			}
		}
		/// <summary>
		/// Holds one IQuerySource per flag combination. Each source is a chain of wrappers that
		/// BuildStore assembles from the bits of its key.
		/// </summary>
		internal sealed class ConnectionMetadata{
			
			/// <summary>
			/// The flags are single bits (2, 4, 8, 16) OR-ed into one key, and BaseFlag is set in
			/// every key this class computes itself.
			/// </summary>
			private static long BaseFlag=2L;private static long MetadataCacheFlag=4L;
			private static long CustomCacheTypeFlag=8L;public static long UserDefinedViewsFlag=16L;
			/// <summary>
			/// SettingsFlags and MetadataFlags are computed once in the constructor. They share the
			/// custom-cache and user-views bits, but only MetadataFlags can carry
			/// MetadataCacheFlag.
			/// </summary>
			public readonly long SettingsFlags;
			public readonly long MetadataFlags;private Connection connection;private PropertyDictionary<long,IQuerySource>stores=new PropertyDictionary<long,
			IQuerySource>();public ConnectionMetadata(Connection owner){
				this.connection=owner;
				SettingsFlags=ComputeSettingsFlags();
				this.MetadataFlags=ComputeMetadataFlags();
			}
			/// <summary>
			/// The first stores.Y check runs without locking. On a miss, the check is repeated
			/// under the stores lock, so concurrent callers asking for the same flags build only
			/// one store, which stores.W then saves.
			/// </summary>
			public IQuerySource GetStore(long flags){
				IQuerySource store=stores.Y(flags);
				if(store==null){
					lock(stores){store=stores.Y(flags);
						if(store==null){store=this.BuildStore(flags);stores.W(flags,store);}
					}
				}return store;
			}
			/// <summary>
			/// Under the stores lock, each cached store that is an IDisposableNode gets
			/// ReleaseNode, and stores.W is then called with the key alone, so the next GetStore
			/// for that key builds a fresh chain.
			/// </summary>
			public void Clear(){
				lock(stores){
					Cursor cursor=stores.G();while(cursor.xi()){long key=(long)cursor.xC();
					IQuerySource store=stores.Y(key);
						if(store is IDisposableNode){((IDisposableNode)store).ReleaseNode();}stores.W(key);}
				}
			}
			/// <summary>
			/// Wrappers are applied in a fixed order, each taking the previous store as its inner
			/// source, so the last layer added is the outermost one returned. The connection handle
			/// gets SessionProxy (BaseFlag), then QQc (always), ProfileFactory (metadata cache),
			/// CachedMetadataProvider (custom cache) and jM (user-defined views).
			/// </summary>
			private IQuerySource BuildStore(long flags){
				IQuerySource store=this.connection.GetConnectionHandle();
				object viewsStore;
				IQuerySource result;
				if((flags&BaseFlag)>0){store=new Connection.SessionProxy(store,this.connection);}store=new QQc(this.connection,store);
				// Close is called on the new ProfileFactory layer right away; any exception is
				// logged under MetaSchema and rethrown converted to InternalError, so no store is
				// cached for that key.
				if((flags&MetadataCacheFlag)>0){store=new ProfileFactory(this.connection,store);try{store.Close();}catch
				(System.Exception ex){this.connection.LogMessage(1,LogCategory.MetaSchema,StringUtil2.xq(ex),new object[0]);throw ExceptionConverter.ConvertWithContext(ex,
				ErrorCode.InternalError);}}if((flags&CustomCacheTypeFlag)>0){store=new CachedMetadataProvider(this.connection,store,CreateUserCache());}
				// A UserDefinedViewsStore setting, when present, is registered on the jM layer
				// before the source built from the user-defined views path.
				if((flags&UserDefinedViewsFlag)>0){store=new jM(this.connection,store);if(this.connection.LookupSetting("UserDefinedViewsStore")!=null){viewsStore=this.connection.LookupSetting("UserDefinedViewsStore");((jM)store).E(new jb(this.connection,viewsStore));}
					((jM)store).E(jP.S(this.connection,this.connection.GetUserDefinedViewsPath()));
				}result=store;return result;
			}
			private long ComputeSettingsFlags(){
				long flags=BaseFlag;System.Type cacheType=(System.Type)this.
				connection.GetOption(OptionKey.CustomCacheType);
				long result;if(cacheType!=(System.Type)null){flags|=CustomCacheTypeFlag;}
				if(!StringUtil2.CZ(this.connection.GetUserDefinedViewsPath())){flags|=UserDefinedViewsFlag;}result=flags;return result;
			}
			private long ComputeMetadataFlags(){
				// The metadata cache bit is considered only when ConnectionStringBuilder.J() is
				// false or ForceMetadataCache is true, and is then set when Connection.HasAnyFlag
				// holds for the profile that ProfileFactory.D returns.
				long flags=BaseFlag;if(!this.connection.ConnectionStringBuilder.J()||this.connection.GetSettingBool(
				"ForceMetadataCache",false)){ServerProfile profile=ProfileFactory.D(
				(ConnectionBase)this.connection);if(Connection.HasAnyFlag(profile)){flags|=MetadataCacheFlag;}}System.Type cacheType=(System.Type
				)this.connection.GetOption(OptionKey.CustomCacheType);if(cacheType!=(System.Type)null
				){flags|=CustomCacheTypeFlag;}if(!StringUtil2.CZ(this.connection.GetUserDefinedViewsPath())){flags|=UserDefinedViewsFlag;}long
				result=flags;return result;
			}
			/// <summary>
			/// Instantiates the CustomCacheType option through Activator.CreateInstance, which
			/// needs a parameterless constructor, and passes the connection through SetHandle. With
			/// no type configured it returns null, and the cast throws InvalidCastException if the
			/// type does not implement IResolverSet.
			/// </summary>
			private IResolverSet CreateUserCache(){System.Type cacheType=(System.Type)this.connection.GetOption(OptionKey.CustomCacheType)
				;IResolverSet cache=cacheType==(System.Type)null?null:(IResolverSet)
				System.Activator.CreateInstance(cacheType);IResolverSet result;
				if(cacheType!=(System.Type)null){cache.SetHandle(this.connection);}
				result=cache;return result;
			}
		}
		/// <summary>
		/// Snapshot of connection settings, filled once by LoadSettings. Nullable fields stay null
		/// when a setting is absent or fails to parse, while the plain bool fields take defaults
		/// given in LoadSettings.
		/// </summary>
		protected internal sealed class ChangeNotifier{
			public int? DefaultColumnSize;
			public int? DefaultDecimalPrecision;
			public int? DefaultDecimalScale;
			public int? DefaultTimestampScale;public int? BooleanColumnSize;public int? DateTimeColumnSize;public int?
			TimeColumnSize;public int?DateColumnSize;public string LogFile;public string LogModules;internal int?
			ColumnSizeLimit;public int? MaxPrecision;public int?
			MaxKeyColumnSize;public bool? Offline;
			public bool? QueryPassthrough;public bool? DisableTelemetry;public bool ReturnCatalog;public bool ReturnSchema;
			public bool ReturnViewsAsTables;public bool MapResultColumnsAsOutParameters;
			public string BrowsableCatalogs;
			public string BrowsableSchemas;public string Tables;public string
			Views;public bool UpperCaseIdentifiers;public bool ConvertDateTimeToGmt;public string
			QueryEngineMode;public bool CaseSensitive;private bool loaded;public ChangeNotifier(){loaded=false;}
			public void LoadSettings(Connection connection){
				// The loaded flag is checked again inside lock(this) and set only after every
				// field is assigned, so a caller that waited on the lock returns without
				// reloading.
				if(!loaded){lock(this){
					if(loaded){return;
					}DefaultColumnSize=this.ReadIntSetting(connection,"defaultcolumnsize");DefaultDecimalPrecision=this.
					ReadIntSetting(connection,"defaultdecimalprecision");DefaultDecimalScale=this.
					ReadIntSetting(connection,"defaultdecimalscale");DefaultTimestampScale=this.ReadIntSetting(connection
					,"defaulttimestampscale");BooleanColumnSize=this.ReadIntSetting(
					connection,"booleancolumnsize");DateTimeColumnSize=this.ReadIntSetting(connection,
					"datetimecolumnsize");DateColumnSize=this.ReadIntSetting(connection,
					"datecolumnsize");TimeColumnSize=this.ReadIntSetting(connection,
					"timecolumnsize");LogFile=GetLogFile(connection);LogModules=this.GetLogModules(connection);
					MaxPrecision=this.ReadIntSetting(connection,"maxprecision");MaxKeyColumnSize=this.
					ReadIntSetting(connection,"MaxKeyColumnSize");
					// QueryPassthrough is read under the name that ConfigurationOptions.U resolves
					// for its option key, with "QueryPassthrough" passed as the fallback.
					Offline=ReadBoolSetting(connection,"offline");QueryPassthrough=ReadBoolSetting(connection,
					SapCommandRegistry.ConfigurationOptions.U(OptionKey.QueryPassthrough,"QueryPassthrough"));DisableTelemetry=ReadBoolSetting(connection,
					"DisableTelemetry");if(!DisableTelemetry.HasValue){DisableTelemetry=ReadEnvironmentBool("DisableTelemetry");
					}ReturnCatalog=
					connection.GetSettingBool("ReturnCatalog",true);ReturnSchema=connection.GetSettingBool(
					"ReturnSchema",true);
					ReturnViewsAsTables=connection.GetSettingBool("ReturnViewsAsTables",false);MapResultColumnsAsOutParameters=connection.GetSettingBool(
					"MapResultColumnsAsOutParameters",false);
					BrowsableCatalogs=connection.GetSettingString("BrowsableCatalogs");
					BrowsableSchemas=connection.GetSettingString("BrowsableSchemas");
					Tables=connection.GetSettingString("Tables");
					Views=connection.GetSettingString("Views");
					UpperCaseIdentifiers=connection.GetSettingBool(
					"UpperCaseIdentifiers",false);ConvertDateTimeToGmt=connection.GetSettingBool(
					"convertdatetimetogmt",false);QueryEngineMode=connection.GetSettingString(
					"QueryEngineMode");if(StringUtil2.uQ(QueryEngineMode,"CaseSensitive")){CaseSensitive=true;}else{CaseSensitive=false;}
					loaded=true;
				}
				}
			}
			/// <summary>
			/// Clears only the flag, so fields keep their old values until the next LoadSettings
			/// reads them again.
			/// </summary>
			public void Reset(){loaded=false;}
			private string GetLogModules(Connection connection){
				string modules=connection.GetSettingString ("Logmodules");
				return modules;
			}
			private string GetLogFile(Connection connection){
				// The value from ColumnMapRewriter.D for EVDEFEN_LOG_FILE takes precedence, and
				// the Logfile setting is used only when that value is blank per StringUtil2.CZ.
				string path=QueryRewriting.ColumnMapRewriter.D("EVDEFEN_LOG_FILE",null,null);
					string result;
				if(StringUtil2.CZ(path)){
					// A path that fails StringUtil2.Co and has no "://" is combined with the
					// working directory; if combining throws, the path is kept as given.
					path=connection.GetSettingString("Logfile");}if(path!=null&&path.Length>0){if(!(StringUtil2.Co(path)
				||path.IndexOf("://")>=0)){try{path=StringUtil2.X(connection.GetWorkingDirectory(),path);
				}catch(System.Exception){}}}result=path;return result;
			}
			/// <summary>
			/// Blank text returns null, and any exception from StringUtil2.uB also returns null
			/// rather than failing settings load.
			/// </summary>
			private int? ReadIntSetting(Connection connection,string name){string text=connection.GetSettingString(name);
					if(!StringUtil2.CZ(text)){try{return new int?(StringUtil2.uB(text,0));
					}catch(System.Exception){return null;}}
					return null;
			}
			/// <summary>
			/// Same shape as ReadIntSetting, with StringUtil2.uD doing the parsing.
			/// </summary>
			private bool? ReadBoolSetting(Connection connection,string name){string text=connection.GetSettingString(name);
					if(!StringUtil2.CZ(text)){try{return new bool?(StringUtil2.uD
					(text,false));
					}catch(System.Exception){return null;}}
					return null;
			}
			private bool? ReadEnvironmentBool(string name){string text=System.Environment.GetEnvironmentVariable(name);
					if(!StringUtil2.CZ(text)){try{
					return new bool?(StringUtil2.uD(text,false));
					}catch(System.Exception){
						return null;}}
					return null;
			}
		}
		/// <summary>
		/// Plain holder of component references with public fields and no behavior; nothing here
		/// enforces that any field is set.
		/// </summary>
		internal sealed class ComponentSet{
			public ISessionHandler client;public IRecordResolver logger;
			public MetadataReaderBase cache;public IQueryBuilder session;
			public IColumnProvider credentials;
			public ISplitter serializer;
			public IPathProvider tokenProvider;public HE transport;
			public ISessionFactory sink;
			public ComponentSet(){
			}
		}
		/// <summary>
		/// Rebuilds a connection string from a key/value dictionary, with flags choosing sorting,
		/// which key kinds to skip and which values to mask. The one-argument constructor uses the
		/// owner's properties dictionary itself, while the string constructor parses a private
		/// copy.
		/// </summary>
		internal sealed class ConnectionStringBuilder2{
			private Connection connection;
			private PropertyDictionary<string,object>values;
			private ResultList<string>excludedKeys;private int flags;public ConnectionStringBuilder2(Connection owner){
				connection=owner;
				values=owner.properties;
			}
			public ConnectionStringBuilder2(Connection owner,string connectionString){
				connection=owner;
				values=ParseValues(connectionString);
			}
			/// <summary>
			/// Used for nested values so they are rebuilt with the same flags as the outer string.
			/// </summary>
			private ConnectionStringBuilder2(Connection owner,PropertyDictionary<string,object>settings,int options){
				connection=owner;
				values=settings;this.flags=options;
			}
			public void SetFlags(int options){
				this.flags=options;
			}
			public void AddExcludedKey(string key){
				if(excludedKeys==null){excludedKeys=new ResultList<string>();
				}excludedKeys.Add(key);
			}
			/// <summary>
			/// Keys are collected first so bit 1 can sort them. A key matching an excluded key via
			/// StringUtil2.uQ is appended at that point, before the skip bits are checked: 256
			/// public, 512 logging, 1024 license, 2048 OAuth, 4096 hidden properties.
			/// </summary>
			public string Build(){
				ConnectionStringBuilder builder=new ConnectionStringBuilder();RowValues keys=new RowValues();Cursor cursor=values.G();while(cursor.xi())
				{string name=(string)cursor.xC();keys.Add((object)name);}if((
				this.flags&1)>0){keys.Sort();}for(int i=0;
				i<keys.p();i++){string key=(string)keys.F(i);if(excludedKeys!=null)
				{RowEnumerator<string>excluded=excludedKeys.c();try{while(excluded.MoveNext()){string
				candidate=excluded.Current;if(StringUtil2.uQ(
				candidate,key)){AppendSetting(builder,key);}}}finally{if(excluded!=null)
				((System.IDisposable)excluded).Dispose();}}if((this.flags&256)>0&&connection.IsPublicProperty(key))
				{continue;}if((this.flags&512)>0&&connection.IsLoggingProperty(key)){continue;}if(
				(this.flags&1024)>0&&connection.IsLicenseProperty(key)){continue;}
				if((this.flags&2048)>0&&connection.IsOAuthProperty(key)){continue;}
				if((this.flags&4096)>0&&connection.IsHiddenProperty(key)){continue;}
				AppendSetting(builder,key);}string text=builder.Build();
				return text;
			}
			/// <summary>
			/// The connectionobject key and null values are never written. A non-string value is
			/// dropped under bit 8192 and otherwise written as its hash code.
			/// </summary>
			private void AppendSetting(ConnectionStringBuilder builder,string key){
				string text;if(
				key.Equals("connectionobject")){return;}object value=values.Y(key);
					if(value==null){return;}if(!(value
				is string)){if((this.flags&8192)>0){return;}
					text=string.Concat(value.GetHashCode());}else{
					text=(string)value;}if(value is string&&!StringUtil2.CZ((string)value)){
								if((this.flags&16)>0){if(connection.IsProfileProperty(key)){
							text="*****";}else if(connection.IsExternalTokenSetting(key,text)){
							text=
						"externalToken://*****";}}
					if((this.flags&32)>0&&connection.IsAuthProperty(
						key)){text="*****";}}if(
				StringUtil2.uQ("cacheconnection",key)||StringUtil2.uQ("other",key)||StringUtil2.uQ(
				"profilesettings",key)||StringUtil2.uQ(
				"ssoproperties",key)){text=new Connection.ConnectionStringBuilder2(connection,ParseValues(text),
				this.flags).Build();}builder.Append(key,text);
			}
			/// <summary>
			/// Any parse exception is swallowed, so the result keeps the pairs read before the
			/// failure and is empty for input that fails at once.
			/// </summary>
			private PropertyDictionary<string,object>ParseValues(string connectionString){PropertyDictionary<string,object>parsed=new PropertyDictionary<string,object>();
				try{ConnectionStringParser parser=
				new ConnectionStringParser(connectionString);TokenHolder token;while((token=parser.ParseNext())!=null
				){parsed.W(token.Description,
				(object)token.RawValue);}}catch(System.Exception)
				{}PropertyDictionary<string,object>result=parsed;return result;
			}
		}
		/// <summary>
		/// Walks an expression and collects the ColumnList2 entries its column references resolve
		/// to, using a map keyed by lower-cased table display name.
		/// </summary>
		private sealed class ColumnMapRewriter:SqlTreeRewriter{
			private readonly PropertyDictionary<string,ColumnList2>lookupMap;private ColumnList2 result=new ColumnList2();
			public ColumnMapRewriter(PropertyDictionary<string,ColumnList2> map){lookupMap=map;}protected override Expression2 RewriteExpression
				(Expression2 expression){
				// When the column's table display name is a map key and the column is found there,
				// that single entry is added and the walk of this node ends.
				if(expression is ColumnReference){ColumnReference column=(ColumnReference)expression;SelectQuery
				query=column.TB();if(query!=null&&query.GetDisplayName()!=null){string tableName=query.GetDisplayName().ToLower();if(lookupMap.ContainsKey(tableName)){ColumnList2 columns=lookupMap.Y(tableName);int index=columns.FindColumnIndex(column.F(),column.t());
				// Otherwise every map entry is searched and each match is added, so a column
				// present in two tables adds two entries.
				if(index>-1){this.result.AddItem(columns.GetItemAt(index));return expression;}}}Cursor cursor=lookupMap.
				G();while(cursor.xi()){string key=cursor.xC().ToString();ColumnList2 candidates=lookupMap.Y(key
				);int index=candidates.FindColumnIndex(column.F(),column.t());
				if(index>-1){this.result.AddItem(candidates.GetItemAt(index));}}return expression;
				}else if(expression is ProcedureCallNode){
				// For a procedure call, only the node from Ld() is walked, and the call node
				// itself is returned unchanged.
				this.RewriteExpression(expression.Ld());
					// Map starts a fresh result on each call and swallows exceptions, returning
					// whatever was collected before a failure.
					return expression;}else{return base.RewriteExpression(expression);}}public ColumnList2 Map(Expression2 expression){try{this.result=new ColumnList2();
					this.RewriteExpression(expression);}catch(System.Exception){}ColumnList2 columns=this.result;return columns;}
		}
		/// <summary>
		/// Downloads objects named by cloud URLs through a LegacyBuffer, configured on first
		/// download from the host's firewall, proxy and timeout settings. It also receives
		/// IDataMapper callbacks, of which only the text and key ones are logged.
		/// </summary>
		internal sealed class CertificateStore:IBufferSource,IDataMapper{
			private static bool useAwsEnvironment=false;private IConnectionHost host;private LegacyBuffer firewall;
				private IOutputSink logger;public CertificateStore(IConnectionHost connectionHost){this.host=connectionHost;}
			/// <summary>
			/// The buffer is configured lazily here, then given the bucket and key from
			/// CloudPathMatcher.Parse. If firewall.GG throws, it is retried once after setting
			/// "IMDSVersion=1". Any failure is logged and rethrown converted to InternalError.
			/// </summary>
			public byte[]DownloadObject(string url){try{if(firewall==null){ConfigureFirewall();}Connection.CloudPathMatcher path=Connection.CloudPathMatcher.Parse(
				url);firewall.I(path.GetBucketName());string region;try{region=firewall.GG();}catch(System.Exception){
					firewall.gH("IMDSVersion=1");region=
				firewall.GG();}firewall.IC(region);firewall.gR(path.GetKey());byte[]data=firewall.br();
					return data;}catch(System.Exception ex){DisposableGuard.Observe(ex);if(logger!=null
					){logger.Log(0,(IChainBuilder)LogCategory.AuthGeneral,ex);}throw
					ExceptionConverter.ConvertWithContext(ex,ErrorCode.InternalError);}}
			/// <summary>
			/// A blank URL is rejected before prefix matching.
			/// </summary>
			public bool IsS3Url(string url){if(StringUtil2.CZ(url)){return false;}return Connection.CloudPathMatcher.MatchesAnyPrefix(
				url,Connection.CloudPathMatcher.CloudPrefixes);}private void ConfigureFirewall(){firewall=new LegacyBuffer(
				(IBufferSource)this);
					// These two steps run before the host check, so they apply even when the store
					// was created with a null host.
					firewall.Ig(true);ConfigureAwsCredentials();
					if(this.host==null){return;}logger=this.host.GetClientIdentity();
					// Each setting is applied only when non-empty, and a FirewallType of "NONE" is
					// skipped.
					string firewallServer=this.host.GetSettingString(
					"FirewallServer");if(firewallServer!=null&&firewallServer.Length>0){firewall.O(
					firewallServer);}string firewallType=this.host.GetSettingString(
					"FirewallType");if(firewallType!=null&&firewallType.Length>0&&! firewallType.Equals("NONE")){firewall.zj(firewallType);}string firewallUser=this.host.
					GetSettingString("FirewallUser");if(firewallUser!=null&&firewallUser.Length>0){
					firewall.W(firewallUser);}string firewallPassword=this.host.GetSettingString(
					"FirewallPassword");if(firewallPassword!=null&&firewallPassword.Length>0){
					firewall.H(firewallPassword);}string firewallPort=this.host.GetSettingString(
					"FirewallPort");if(firewallPort!=null&&firewallPort.Length>0){try{
					// Port, auto-detect and timeout values that raise LogException while parsing
					// are logged and skipped, leaving the buffer's existing value.
					firewall.F(StringUtil2.uB(firewallPort,0));}catch(LogException ex){if(logger!=
					null){logger.Log(0,(IChainBuilder)LogCategory.AuthGeneral,ex);}}}string proxyAutoDetect=this.host.GetSettingString(
					"ProxyAutoDetect");if(proxyAutoDetect!=null&&proxyAutoDetect.Length>0){
					try{firewall.Il(StringUtil2.uD(proxyAutoDetect,false));}catch(LogException ex){if(logger!=null){logger.Log(0,(IChainBuilder)LogCategory.AuthGeneral,ex);}}}string proxyAuthScheme=this.host
					.GetSettingString("ProxyAuthScheme");if
					(proxyAuthScheme!=null&&proxyAuthScheme.Length>0){firewall.zn( proxyAuthScheme);}string proxySslType=
					this.host.GetSettingString("ProxySSLType");if(proxySslType!=null&&proxySslType.Length>0){if(proxySslType.Equals("AUTO")){firewall.zP(
					 "AUTOMATIC");}else{firewall.zP(proxySslType);}}string proxyServer=
					 this.host.GetSettingString("ProxyServer") ;if(proxyServer!=null&&proxyServer.Length>0){
					firewall.IO(proxyServer);}string proxyUser=this.host.GetSettingString(
					"ProxyUser");if(proxyUser!=null&&proxyUser.Length >0){
					firewall.IH(proxyUser);}string proxyPassword=this.
					host.GetSettingString("ProxyPassword");if(proxyPassword!=null&&proxyPassword.Length>0){
					firewall.IX(proxyPassword);}string proxyPort=this.host.GetSettingString(
					"ProxyPort");if(proxyPort!=null&&proxyPort.Length>0){
					try{firewall.Ie(StringUtil2.uB(proxyPort,0));}catch(LogException ex){
					if(logger!=null){logger.Log(0,(IChainBuilder)LogCategory.AuthGeneral,
					ex);}}}string timeout=this.host.GetSettingString("Timeout");if(timeout!=null&&timeout.Length>0){
					// Timeout is given in seconds and scaled by 1000, so "30" becomes 30000.
					try{firewall.gY(StringUtil2.uB(timeout,0)*1000);}
					catch(LogException ex){if(logger!=null){logger.Log(0,(IChainBuilder)LogCategory.AuthGeneral,
					ex);}}}}
			/// <summary>
			/// Sets the AMAZON_S3 mode, then picks credentials. When AWS_EXECUTION_ENV is non-blank
			/// and StringUtil2.UV accepts it against "AWS_Lambda", role credentials are turned off
			/// and the key, secret and session token from the AWS_ variables are passed; otherwise
			/// UseEC2RoleCreds=true is set.
			/// </summary>
			private void ConfigureAwsCredentials(){
				firewall.zo("AMAZON_S3");if(useAwsEnvironment){firewall.gH("UseEC2RoleCreds=true");firewall.gH(
				"UseFirewallForEC2CredsRetrieval=true");}else{string executionEnvironment=QueryRewriting.ColumnMapRewriter.D(
				"AWS_EXECUTION_ENV",null,logger);if(!StringUtil2.CZ(
				executionEnvironment)&&StringUtil2.UV(executionEnvironment,"AWS_Lambda",true)){firewall.
				gH(
				"UseEC2RoleCreds=false");string accessKey=QueryRewriting.ColumnMapRewriter.D(
				"AWS_ACCESS_KEY_ID",null,logger);string secretKey=
				QueryRewriting.ColumnMapRewriter.D("AWS_SECRET_ACCESS_KEY",null,logger);
				string sessionToken=QueryRewriting.ColumnMapRewriter.D("AWS_SESSION_TOKEN",null,logger);
				firewall.D(accessKey);firewall.IW(secretKey);firewall.gH(
				"SessionToken="+sessionToken);}
				else{firewall.gH("UseEC2RoleCreds=true");}}
			}public void MapDataQuad(string first,string second,
					string third,string fourth){}public void MapDataCount(int count){}
					/// <summary>
					/// MapDataText logs at level 0, while MapDataTriple and MapDataKey log at level
					/// 5; every other callback ignores its arguments.
					/// </summary>
					public void MapDataText(int code,string text){
						if(logger!=null){logger.Log(0,(IChainBuilder)LogCategory.AuthGeneral,
						text,new object[0]);}
					}public void MapDataFlags(int first,int second,bool[]flags){}
					public void MapDataPair(string first,
					string second){}
					public void MapDataTriple(int code,string text,
					string detail){if(logger!=null){logger.Log(5,(IChainBuilder)LogCategory.AuthGeneral,text,new object[0]);}}
					public void MapDataName(string first,string second){
					}public void MapDataFull(string first,string second,string third,long size,string fourth,string fifth,
					string sixth,string seventh,string eighth,bool firstFlag,bool secondFlag){}
					public void MapDataRecord(int code,string first,
					string second,long size,string third,string fourth,string fifth){
						}
					public void MapDataLabel(string first,string second){
					}public void MapDataSpan(
					int code,long start,long end,int length){}public void MapDataBlob(
					byte[]data,string first,string second,string third,bool[]flags){}
					public void MapDataKey(string text){if(logger!=null){logger.Log(
					5,(IChainBuilder)LogCategory.AuthGeneral,text,new object[0]);}}
					public void MapDataIndex(int index){}
					public void MapDataChunk(int code,long offset,int length,
					byte[]data){}
		}internal sealed partial class CloudPathMatcher{
			private readonly string bucketName;
			private readonly string objectKey;
			private CloudPathMatcher(string bucket,string key){bucketName=bucket;objectKey=key;}public static
			Connection.CloudPathMatcher Parse (string url){string lowered=StringUtil2.Cy(url);
				int start=-1;for(int i=0;i<CloudPrefixes.Length;i++){
					int position=lowered.IndexOf(StringUtil2.Cy(CloudPrefixes[i]));if(position!=-1){start=position+CloudPrefixes[i].Length;break;}
				}if(start==-1){throw new LogException("S3Url","Invalid S3 Url: "+url);}
				// The remainder is split at its first '/', so "bucket/dir/a.csv" gives bucket
				// "bucket" and key "dir/a.csv", and "bucket" alone gives an empty key.
				string rest=StringHelper.N(url,start);start=rest.
				IndexOf('/');if(start==-1){return new Connection.CloudPathMatcher(rest,"");}
				return new Connection.CloudPathMatcher(StringHelper.Y(rest,0,start),StringHelper.N(rest,start+1));
			}public string GetBucketName(){string bucket=bucketName;return bucket;}public
			string GetKey(){string key=objectKey;return key;}
		}
	}
}
