/*
 * Keeps an in-memory store of tables for each provider instance and runs simple statements against
 * it, while passing connection, transaction and most metadata calls to an optional inner provider.
 * ExecuteReader dispatches on the statement's populated part. A select reads a cached entry's rows
 * and columns under a static lock, filters the rows with Matches, and wraps them in a result set.
 * An insert, create, drop or clear changes TableCache entries instead. TableCache looks tables up
 * first by schema, table and column name together, then by column name alone. QueryRewriter prunes
 * result columns and collapses expressions against a name-keyed table of column collections.
 */
using System;
namespace QueryEngine {
/// <summary>
/// Rewrites a SQL tree against the column collection that `tables` holds under the key derived from
/// `field`. Either override can return null to drop a node, and callers rebuild or drop the parent
/// from that.
/// </summary>
internal sealed class QueryRewriter :SqlTreeRewriter {
/// <summary>
/// Keyed by the string StringUtil.cH returns for field.GetColumnName(). When that key is absent,
/// result columns pass through to the base rewriter unchanged.
/// </summary>
private readonly SynchronizedTable<string,ColumnCollection2> tables;
private readonly QueryField field;
public QueryRewriter(SynchronizedTable<string,ColumnCollection2> tables,QueryField field){this.tables=tables;this.field=field;}
/// <summary>
/// Acts only on ResultColumn nodes during the SelectList phase. If the table is found, a column is
/// kept (handed to base.Rewrite) only when its metadata exists and IsHidden() is true. A column
/// with no metadata, or one that is not hidden, returns null and is dropped.
/// </summary>
protected override ColumnBase Rewrite(ColumnBase column){if((currentPhase==ResolveMode.SelectList)&&(column is ResultColumn)){string key=StringUtil.cH(field.GetColumnName());if(tables.ContainsKey(key)){ColumnCollection2 columns=tables.GetItem(key);ColumnMetadata meta=columns.GetColumnByName(column.h());if(!((meta!=null)&&meta.IsHidden())){return null;}}}return base.Rewrite(column);}
/// <summary>
/// Rebuilds a binary node only when a side came back as a different reference. If both sides
/// survive, it gets a new node with the same connective. If one side is null, the node becomes the
/// other side; if both are null, it becomes null. For example, a dropped left leaf with an
/// unchanged right leaf returns just the right leaf. An unchanged pair of leaves whose
/// ResultColumns match under StringUtil.Qn collapses to the leaf whose g() is Equal, preferring the
/// first. A leaf that loses either operand is dropped entirely.
/// </summary>
protected override Expression Rewrite(Expression expression){Expression result;if((expression is BinaryExpression)){BinaryExpression binary=(BinaryExpression)expression;ExpressionBase left=Rewrite(binary.v());ExpressionBase right=Rewrite(binary.t());if(!(((object)left==(object)binary.v())&&((object)right==(object)binary.t()))){if((left!=null)&&(right!=null)){result=new BinaryExpression(left,binary.a(),right);}else if((left!=null)){result=(Expression)left;}else if((right!=null)){result=(Expression)right;}else{result=null;}}else{if((left is LeafExpression)&&(right is LeafExpression)){LeafExpression first=(LeafExpression)left;LeafExpression second=(LeafExpression)right;if((first.L() is ResultColumn)&&(second.L() is ResultColumn)){ResultColumn firstColumn=(ResultColumn)first.L();ResultColumn secondColumn=(ResultColumn)second.L();if(StringUtil.Qn(firstColumn.h(),secondColumn.h())){if((first.g()==AtomKind.Equal)){return first;}if((second.g()==AtomKind.Equal)){return second;}}}}result=binary;}}else if((expression is LeafExpression)){LeafExpression leaf=(LeafExpression)expression;ExpressionBase left=Rewrite(leaf.L());ExpressionBase right=Rewrite(leaf.M());if(!(((object)left==(object)leaf.L())&&((object)right==(object)leaf.M()))){if((left!=null)&&(right!=null)){result=new LeafExpression(left,leaf.g(),right);}else{result=null;}}else{result=leaf;}}else{result=base.Rewrite(expression);}return result;}
}
/// <summary>
/// Runs create, drop, clear, insert and single-table select statements against its own TableCache.
/// Everything else goes to innerProvider when one is set.
/// </summary>
internal class CachingProvider :BaseProvider,IDataProvider {
/// <summary>
/// Comes from casting the constructor's options. It is passed to QueryInfo, ObjectResultSet and
/// ResultSetBuilder, and it supplies the format argument when values are converted to strings.
/// </summary>
private DataConnection connection;
/// <summary>
/// May be null. Delegating methods then return a default: true, 0, an empty array, or null,
/// depending on the method.
/// </summary>
private BaseProvider innerProvider;
private CachingProvider.TableCache cache;
/// <summary>
/// The cast throws InvalidCastException unless options is actually a DataConnection.
/// </summary>
public CachingProvider(AdapterOptions options, BaseProvider inner){connection=(DataConnection)options;innerProvider=inner;cache=new TableCache();}
public bool IsReady(){bool result;if((innerProvider!=null)){result=innerProvider.IsReady();}else{result=true;}return result;}
public void SetAutoCommit(bool autoCommit){if((innerProvider!=null)){innerProvider.SetAutoCommit(autoCommit);}}
public void Commit(){if((innerProvider!=null)){innerProvider.Commit();}}
public void Rollback(){if((innerProvider!=null)){innerProvider.Rollback();}}
public void Disconnect(){if((innerProvider!=null)){innerProvider.Disconnect();}}
public int GetTimeout(){int result;if((innerProvider!=null)){result=innerProvider.GetTimeout();}else{result=default(int);}return result;}
public void SetTimeout(int timeout){if((innerProvider!=null)){innerProvider.SetTimeout(timeout);}}
/// <summary>
/// Does nothing, so cached tables survive a Reset; only ClearCache empties them.
/// </summary>
public void Reset(){}
public TypeNameKey[] GetTables(){TypeNameKey[] result;if((innerProvider!=null)){result=innerProvider.GetTables();}else{result=new TypeNameKey[0];}return result;}
public NamedDescriptor[] GetColumns(string table){NamedDescriptor[] result;if((innerProvider!=null)){result=innerProvider.GetColumns(table);}else{result=new NamedDescriptor[0];}return result;}
public CacheKey[] GetIndexes(string catalog,string schema,string table,string[] columns){CacheKey[] result;if((innerProvider!=null)){result=innerProvider.GetIndexes(catalog,schema,table,columns);}else{result=new CacheKey[0];}return result;}
/// <summary>
/// Answers from the local cache, never from innerProvider. An unknown table yields an empty array,
/// and no entry is created.
/// </summary>
public ColumnMetadata[] GetTableSchema(string catalog,string schema,string table){SchemaIndex entry=LookupEntry(new QueryField(catalog,schema,table),false);ColumnMetadata[] result;if((entry==null)){result=new ColumnMetadata[0];}else{result=entry.ToArray();}return result;}
/// <summary>
/// Unlike most siblings, this method returns null rather than an empty array without an inner
/// provider, as GetStatistics and DescribeStatement also do. Callers must handle null.
/// </summary>
public IndexDefinition[] GetPrimaryKeys(string catalog,string schema,string table){IndexDefinition[] result;if((innerProvider!=null)){result=innerProvider.GetPrimaryKeys(catalog,schema,table);}else{result=null;}return result;}
public FieldDefinition[] GetStatistics(string catalog,string schema,string table,int options){FieldDefinition[] result;if((innerProvider!=null)){result=innerProvider.GetStatistics(catalog,schema,table,options);}else{result=null;}return result;}
public ColumnSpec[] GetForeignKeys(string catalog,string schema,string table){ColumnSpec[] result;if((innerProvider!=null)){result=innerProvider.GetForeignKeys(catalog,schema,table);}else{result=new ColumnSpec[0];}return result;}
public ModuleDescriptor[] GetUniqueKeys(string catalog,string schema,string table){ModuleDescriptor[] result;if((innerProvider!=null)){result=innerProvider.GetUniqueKeys(catalog,schema,table);}else{result=new ModuleDescriptor[0];}return result;}
public ScanSettings[] GetSpecialColumns(string catalog,string schema,string table){ScanSettings[] result;if((innerProvider!=null)){result=innerProvider.GetSpecialColumns(catalog,schema,table);}else{result=new ScanSettings[0];}return result;}
/// <summary>
/// Falls back to a local QueryInfo when there is no inner provider or when it returns null, so the
/// result is never null.
/// </summary>
public ConnectionHandle CreateStatement(SessionContext context){ConnectionHandle handle=null;ConnectionHandle result;if((innerProvider!=null)){handle=innerProvider.CreateStatement(context);}if((handle==null)){handle=new QueryInfo(connection,context);}result=handle;return result;}
public FunctionSignature DescribeStatement(ConnectionHandle handle){FunctionSignature result;if((innerProvider!=null)){result=innerProvider.DescribeStatement(handle);}else{result=null;}return result;}
/// <summary>
/// The first non-null of Z(), cT(), cc(), cK() and cg() picks the path, with Z() leading to
/// ExecuteSelect. Only an insert changes count, and it changes it to 1. Create, drop and clear
/// report 0, as does a statement matching none of these.
/// </summary>
public DbConnection2 ExecuteReader(ConnectionHandle handle,DataValueCollection parameters,int maxRows){SessionContext context=handle.GetOwner();SqlText statement=context.GetSession();int count=0;DbConnection2 result;if((statement.Z()!=null)){result=ExecuteSelect(statement,parameters);}else{if((statement.cT()!=null)){count=ExecuteInsert(statement.cT(),parameters);}else if((statement.cc()!=null)){CreateTable(statement.cc());}else if((statement.cK()!=null)){DropTable(statement.cK());}else if((statement.cg()!=null)){ClearTable(statement.cg());}result=CreateCountResult(count);}return result;}
public void Initialize(){}
public void Shutdown(){}
public void Validate(){}
public BaseProvider GetInnerProvider(){BaseProvider result=innerProvider;return result;}
public void DiscardStatement(ConnectionHandle handle){}
/// <summary>
/// Empties this instance's cache only; other CachingProvider instances keep their entries.
/// </summary>
public void ClearCache(){cache.Clear();}
/// <summary>
/// Returns no rows for an unknown table instead of creating an entry.
/// </summary>
public ColumnSpec2[] FetchRows(QueryField field){SchemaIndex entry=LookupEntry(field,false);ColumnSpec2[] result;if((entry!=null)){TypedList<ColumnSpec2> rows=entry.GetItems();result=rows.ToArray();}else{result=new ColumnSpec2[0];}return result;}
/// <summary>
/// Passes null names, which reach SetNames through BuildHeaders when the entry has no headers yet.
/// </summary>
public int EmitResult(SchemaIndex index,ColumnList<ColumnBase> columns,CellBatch cells,int mode){int result=BuildResult(index,columns,(TypedList<string>)null,cells,mode);return result;}
/// <summary>
/// When the entry has no headers, BuildHeaders registers the columns and builds them. Otherwise,
/// mode 0 registers each column again. The cells are then appended as a single RecordItem, so the
/// result is always 1.
/// </summary>
public int BuildResult(SchemaIndex index,ColumnList<ColumnBase> columns,TypedList<string> names,CellBatch cells,int mode){HeaderCollection headers=index.GetIndex();if((headers==null)){headers=BuildHeaders(index,columns,names);}else if((mode==0)){int count=columns.C();int i=0;for(;(i<count);){ColumnBase column=columns.t(i);index.AddField(column);i++;}}ColumnSpec2 row=new RecordItem(new ResponseMessage(String.Empty,new ItemFilter(false,headers,cells,null)),true);index.AddItem(row);int result=1;return result;}
public SchemaIndex FindEntry(QueryField field){SchemaIndex entry=LookupEntry(field,false);return entry;}
/// <summary>
/// With create true, an unknown table gets a new entry with no column list.
/// </summary>
public SchemaIndex GetOrCreateEntry(QueryField field,bool create){SchemaIndex entry=LookupEntry(field,create);return entry;}
public bool RemoveEntry(SchemaIndex index){bool result=cache.Remove(index);return result;}
/// <summary>
/// Under SyncRoot, removes only the first matching entry, using the same two-pass match as
/// TableCache lookups. A missing table is silently ignored.
/// </summary>
public void DropTable(DropStatement statement){QueryField field=statement.bs();lock(SyncRoot){bool exists=cache.ContainsEntry(field);if(!exists){return;}cache.RemoveByName(field);}}
/// <summary>
/// Leaves the entry in the cache, so the table still exists afterward; DropTable, by contrast,
/// removes it.
/// </summary>
public void ClearTable(DeleteStatement2 statement){QueryField field=statement.bs();lock(SyncRoot){if(!(cache.ContainsEntry(field))){return;}SchemaIndex entry=cache.FindEntry(field);if((entry==null)){return;}entry.Clear();}}
/// <summary>
/// The existence check and AddEntry are separate, so a concurrent create may add a second entry for
/// the same table. With IF NOT EXISTS an existing table is left as it is and no entry is
/// added. Column ordinals start at 0 in declaration order.
/// </summary>
public void CreateTable(CreateTableStatement2 statement){QueryField field=statement.bs();bool exists;exists=cache.ContainsEntry(field);if(exists){if(!(statement.IsIfNotExists())){throw ErrorFactory.q("ExecuteException","The table [{0}] already exists.",field.GetColumnName());}return;}TypedList<ColumnMetadata> columns=new TypedList<ColumnMetadata>();int ordinal=0;ItemSequence<ColumnDefinition2> definitions=statement.GetColumnDefinitions().n();try{for(;definitions.MoveNext();){ColumnDefinition2 definition=definitions.Current;ColumnMetadata column=SchemaHelper.CreateColumn(null,null,field.GetColumnName(),definition.u,definition.o,ordinal++,definition.R(),definition.G,false,((definition.fez)?"true":"false"),String.Empty,String.Empty,definition.i,false,"false",false);columns.Add(column);}}finally{if((definitions!=null)){definitions.Dispose();}}AddEntry(new SchemaIndex(field,columns));}
/// <summary>
/// Holds the static SyncRoot, so additions are serialized across all provider instances.
/// </summary>
private void AddEntry(SchemaIndex entry){lock(SyncRoot){cache.Add(entry);}}
/// <summary>
/// Only the lookup and the reads of rows and columns happen under the lock; filtering and
/// resolution run outside it. A missing table gives zero rows and zero columns rather than an
/// error. The column collection is keyed by the lower-cased string from source.M(), using
/// current-culture casing. The null marker is the same SpecialValues.gii that ExecuteInsert stores
/// for null values, so those cells read back as null.
/// </summary>
private DbConnection2 ExecuteSelect(SqlText statement,DataValueCollection parameters){ColumnSource source=statement.Z();string tableName=source.M();TypedList<ColumnSpec2> rows=new TypedList<ColumnSpec2>();ColumnMetadata[] columns=null;SchemaIndex entry;SynchronizedTable<string,ColumnCollection2> tables;SqlText resolved;ObjectResultSet resultSet;lock(SyncRoot){entry=LookupEntry(source.bs(),false);if((entry!=null)){rows=entry.GetItems();columns=entry.ToArray();}}if((columns==null)){columns=new ColumnMetadata[0];}rows=FilterRows(rows,source.bx(),parameters);tables=new SynchronizedTable<string,ColumnCollection2>();tables.Swap(tableName.ToLower(),new ColumnCollection2(columns));resolved=ExpressionResolver.O(statement,tables,null);resultSet=new ObjectResultSet(connection,resolved.Z(),rows);resultSet.SetNullMarker(SpecialValues.gii);resultSet.Bind(tables);DbConnection2 result=new RowSourceAdapter(resultSet);return result;}
/// <summary>
/// Creates the table entry if needed. It registers every listed column first, so IndexOf can find
/// positions and the CellBatch can be sized to the final count. Parameters are consumed in order,
/// only by columns whose ColumnRef J() is true. For example, with two such columns and one
/// parameter, the second throws SinkException. A null parameter also throws. Literals of
/// ValueKind.Null are stored as SpecialValues.gii. Each call adds one row and returns 1.
/// </summary>
private int ExecuteInsert(InsertStatement statement,DataValueCollection parameters){SchemaIndex entry=LookupEntry(statement.bs(),true);ColumnList<ColumnBase> columns=statement.bF();int count=columns.C();int i=0;for(;(i<count);){ColumnBase column=columns.t(i);entry.AddField(column);i++;}int parameterIndex=0;CellBatch cells=new CellBatch(entry.GetCount());cells.u(entry.GetCount());i=0;for(;(i<count);){ColumnBase column=columns.t(i);int position=entry.IndexOf(column.h());string value;if(((ColumnRef)column.GetExpression()).J()){if((parameterIndex>=parameters.C())){throw new SinkException("EvdeFenStatement",ErrorFactory.R("Unable to bind the parameter: {0}.",((ColumnRef)column.GetExpression()).X()));}DataValue parameter=parameters.t(parameterIndex++);if((parameter==null)){throw new SinkException("EvdeFenStatement",ErrorFactory.R("Unable to bind the parameter: {0}.",((ColumnRef)column.GetExpression()).X()));}value=ColumnMeta.W(parameter.GetValue(),null,connection.KA(),System.Globalization.CultureInfo.CurrentCulture);}else{ColumnMeta meta=column.X();if((ValueKind.Null==meta.n())){value=null;}else{value=meta.i(null);}}cells.p(position,((value==null)?SpecialValues.gii:value));i++;}EmitResult(entry,statement.bF(),cells,0);int result=1;return result;}
/// <summary>
/// Takes no lock itself; ExecuteSelect holds SyncRoot around it. A created entry starts with a null
/// column list and is added straight to the cache.
/// </summary>
private SchemaIndex LookupEntry(QueryField field,bool create){if((cache.ContainsEntry(field))){return cache.FindEntry(field);}if((!(create))){return null;}SchemaIndex entry=new SchemaIndex(field,null);cache.Add(entry);return entry;}
/// <summary>
/// Builds an empty result whose ApplyLimit receives the affected count, which is 0 or 1 here.
/// </summary>
private DbConnection2 CreateCountResult(int count){DbConnection2 result=new ResultSetBuilder(connection,null).ApplyLimit(count).GetResultSet();return result;}
/// <summary>
/// A null condition is neither a binary nor a leaf expression, so Matches returns true and every
/// row is kept. The result is always a new list.
/// </summary>
private TypedList<ColumnSpec2> FilterRows(TypedList<ColumnSpec2> rows,Expression condition,DataValueCollection parameters){TypedList<ColumnSpec2> matches=new TypedList<ColumnSpec2>();Cursor2<ColumnSpec2> cursor=rows.CreateEnumerator();try{for(;cursor.MoveNext();){ColumnSpec2 row=cursor.Current;if((!(Matches(row,(ExpressionBase)condition,parameters)))){continue;}matches.Add(row);}}finally{if((cursor!=null)){cursor.Dispose();}}return matches;}
/// <summary>
/// And and Or recurse with short-circuit evaluation. Any other connective, and any other expression
/// type, counts as a match. A leaf with a RoutineReference on either side throws. The expected
/// value is the bound parameter when ColumnBinder.i finds one, otherwise the evaluated right side;
/// any exception there makes it null. Each leaf is tested by the same StringUtil2.k comparison,
/// whatever its g() operator. A null expected value matches only a row whose column read returns
/// null, including when GetString throws SinkException.
/// </summary>
private bool Matches(ColumnSpec2 row,ExpressionBase expression,DataValueCollection parameters){bool result;if((expression is BinaryExpression)){if((((BinaryExpression)expression).a()==Connective.And)){result=(Matches(row,((BinaryExpression)expression).v(),parameters)&&Matches(row,((BinaryExpression)expression).t(),parameters));}else if((((BinaryExpression)expression).a()==Connective.Or)){result=(Matches(row,((BinaryExpression)expression).v(),parameters)||Matches(row,((BinaryExpression)expression).t(),parameters));}else{result=true;}}else if((expression is LeafExpression)){LeafExpression leaf=(LeafExpression)expression;if(((leaf.L() is RoutineReference) || (leaf.M() is RoutineReference))){throw ErrorFactory.q(string.Empty,"This query expression is not supported.");}string expected;try{DataValue bound=ColumnBinder.i(parameters,leaf.q());if((bound!=null)){expected=ColumnMeta.W(bound.GetValue(),null,connection.KA(),System.Globalization.CultureInfo.CurrentCulture);}else{expected=((leaf.M()==null)?null:leaf.M().EvaluateNull().i(null));}}catch(System.Exception){expected=null;}string columnName=StringUtil.Au(leaf.v(),true);string actual=null;try{actual=row.GetString(columnName);}catch(SinkException){}if((expected==null)){result=(actual==null);}else{result=StringUtil2.k(expected,actual);}}else{result=true;}return result;}
/// <summary>
/// Registers every column before SetNames, so the header index read afterward reflects both.
/// </summary>
private HeaderCollection BuildHeaders(SchemaIndex index,ColumnList<ColumnBase> columns,TypedList<string> names){ItemSequence<ColumnBase> enumerator=columns.n();try{for(;enumerator.MoveNext();){ColumnBase column=enumerator.Current;index.AddField(column);}}finally{if((enumerator!=null)){enumerator.Dispose();}}index.SetNames(names);HeaderCollection result=index.GetIndex();return result;}
/// <summary>
/// Static, so one lock is shared by every CachingProvider even though each instance has its own
/// cache.
/// </summary>
private static object SyncRoot=new object();
/// <summary>
/// Holds SchemaIndex entries in a list. Every lookup scans linearly, in two passes.
/// </summary>
internal sealed class TableCache {
/// <summary>
/// The first pass needs schema, table and column names to all pass SameTable. Only if none does, a
/// second pass checks the GetColumnName values alone. A null field never matches.
/// </summary>
public bool ContainsEntry(QueryField field){if((field==null)){return false;}Cursor2<SchemaIndex> cursor=entries.CreateEnumerator();try{for(;cursor.MoveNext();){SchemaIndex entry=cursor.Current;if((SameTable(entry.GetProvider(),field))){return true;}}}finally{if((cursor!=null)){cursor.Dispose();}}cursor=entries.CreateEnumerator();try{for(;cursor.MoveNext();){SchemaIndex entry=cursor.Current;if((StringUtil.Qn(entry.GetProvider().GetColumnName(),field.GetColumnName()))){return true;}}}finally{if((cursor!=null)){cursor.Dispose();}}return false;}
/// <summary>
/// Uses the same two-pass order as ContainsEntry, so the two agree on which entry a field refers
/// to. A null field returns null.
/// </summary>
public SchemaIndex FindEntry(QueryField field){if((field==null)){return null;}Cursor2<SchemaIndex> cursor=entries.CreateEnumerator();try{for(;cursor.MoveNext();){SchemaIndex entry=cursor.Current;if((SameTable(entry.GetProvider(),field))){return entry;}}}finally{if((cursor!=null)){cursor.Dispose();}}cursor=entries.CreateEnumerator();try{for(;cursor.MoveNext();){SchemaIndex entry=cursor.Current;if((StringUtil.Qn(entry.GetProvider().GetColumnName(),field.GetColumnName()))){return entry;}}}finally{if((cursor!=null)){cursor.Dispose();}}return null;}
public void Add(SchemaIndex entry){entries.Add(entry);}
public bool Remove(SchemaIndex entry){bool removed=entries.Remove(entry);return removed;}
/// <summary>
/// Uses the same two-pass search by index and removes only the first hit. Later entries that would
/// also match stay in the list.
/// </summary>
public void RemoveByName(QueryField field){if((field==null)){return;}int position=(-1);int i=0;for(;(i<entries.CountItems());){if((SameTable(entries.GetAt(i).GetProvider(),field))){position=i;break;}i++;}if((position==(-1))){i=0;for(;(i<entries.CountItems());){if((StringUtil.Qn(entries.GetAt(i).GetProvider().GetColumnName(),field.GetColumnName()))){position=i;break;}i++;}}if((position==(-1))){return;}entries.RemoveAt(position);}
public void Clear(){entries.Clear();}
/// <summary>
/// The first argument is dereferenced without a null check, so each cached entry's GetProvider()
/// must be non-null.
/// </summary>
private bool SameTable(QueryField first,QueryField second){if((!(StringUtil.Qn(first.GetSchemaName(),second.GetSchemaName())))){return false;}if((!(StringUtil.Qn(first.GetTableName(),second.GetTableName())))){return false;}if((!(StringUtil.Qn(first.GetColumnName(),second.GetColumnName())))){return false;}return true;}
/// <summary>
/// Insertion order decides which entry a lookup returns when several match.
/// </summary>
private TypedList<SchemaIndex> entries=new TypedList<SchemaIndex>();
}
}
/// <summary>
/// Declares no members, so an instance carries no state.
/// </summary>
internal class EmptyContext {
}
}
