/*
 * Assembles SELECT statement text from a query's condition trees and table metadata. Initialize
 * creates the QueryContext and SetSources supplies the groups, both needed before
 * NormalizeConditions, which collects condition roots once, sets aside an outer-joined root and an
 * order-by root as the left and right lists, and pushes column predicates into the context.
 * BindConditions resolves those predicates against table columns, and InitializePlanner builds the
 * QueryCompiler that BuildSelect, CanUseIndex, GetIndexFor and GetRangeMap depend on, so it must
 * run first.
 */
using System;using System.Collections.Generic;
namespace DataProvider {
 internal class SelectBuilder:ITreeContext {
 /// <summary>
 /// conditions stays null until NormalizeConditions caches the sorted roots; Marker is only a
 /// placeholder value because the roots dictionary is used as a set.
 /// </summary>
 OrderedStore<string,IGroupNode> groups;ItemList<INode> conditions=null;QueryContext context;QueryCompiler compiler;LockedQueryCache cache;bool flagged=false;int conditionCount=0;ItemList<INode> leftConditions=new ItemList<INode>();ItemList<INode> rightConditions=new ItemList<INode>();bool useOrderBy=false;TypedHashtable<int,ItemList<TableRef>> tableSets=new TypedHashtable<int,ItemList<TableRef>>();int sizeHint=0;int sizeLimit=0;static object Marker=new object();public SelectBuilder() {
 }private void UpdateContextItems() {ItemList<IColumnPredicate> items=new ItemList<IColumnPredicate>();INode condition;using(Cursor<INode> conditionCursor=conditions.GetCursor()) {
 while (conditionCursor.MoveNext()){condition=conditionCursor.Current;items.AddAll(CollectColumns(condition));} }ItemList<IColumnPredicate> sideItems=new ItemList<IColumnPredicate>();using(Cursor<INode> leftCursor=leftConditions.GetCursor()){ while (leftCursor.MoveNext()){condition=leftCursor.Current;
 // Main conditions give their columns first, then left, then right; from each side list only the
 // first entry, the root at index 0, is read, and CollectColumns walks its whole subtree.
 sideItems.AddAll(CollectColumns(condition));break;} }using(Cursor<INode> rightCursor=rightConditions.GetCursor()){ while (rightCursor.MoveNext()){condition=rightCursor.Current;
 sideItems.AddAll(CollectColumns(condition));break;} }using(Cursor<IColumnPredicate> sideCursor=sideItems.GetCursor()) { while (sideCursor.MoveNext()){IColumnPredicate item=sideCursor.Current;
 items.Add(item);} }context.SetItems(items);
 }private ItemList<INode> Flatten(ItemList<ChildNode> nodes) {ItemList<INode> result=new ItemList<INode>();using(Cursor<ChildNode> nodeCursor=nodes.GetCursor()) {
 while (nodeCursor.MoveNext()){INode node=nodeCursor.Current;bool isAggregate=(node is AggregateInfo);
 // Aggregates are kept whole and childless nodes are kept as they are; any other node is replaced
 // by its flattened leaves, so [A, B(C, D)] becomes [A, C, D].
 if(isAggregate){result.Add(node);}else{ItemList<ChildNode> children=node.GetChildren();if(children==null||children.GetCount()==0){result.Add(node);}else{result.AddAll(Flatten(children));} } }
 }return result;
 }private ItemList<IColumnPredicate> ExpandColumns(bool adjust,bool qualify,TypedHashtable<string,ColumnInfo> columnMap,ColumnInfo[] columns,INode node,TableRef table,int offset) {
 // Children are resolved before the node. A result comes back only for a "*" predicate whose
 // definition alias equals the table's alias: one derived predicate per column, limited to that
 // table's columns when qualify is set. Other nodes return null; a named predicate is resolved in
 // place, an aggregate by matching its qualifier to a column name, else via columnMap with the
 // lowercased label, or label::alias when qualified, so Price on t looks up price::t. Ordinals are
 // offset plus the column's own; an unresolved, non-pseudo predicate throws.
 ItemList<ChildNode> children=node.GetChildren();ItemList<IColumnPredicate> expanded=null;if(children!=null){using(Cursor<ChildNode> childCursor=children.GetCursor()) { while (childCursor.MoveNext()){ChildNode child=childCursor.Current;
 expanded=ExpandColumns(adjust,qualify,columnMap,columns,(INode)child,table,offset);if(expanded!=null){using(Cursor<IColumnPredicate> expandedCursor=expanded.GetCursor()) { while (expandedCursor.MoveNext()){IColumnPredicate column=expandedCursor.Current;
 // Each expanded column is passed to ReplaceNode in place of the child; an empty expansion
 // replaces nothing.
 node.ReplaceNode(child,column);} }expanded=null;} } }
 }if(node is IColumnPredicate){IColumnPredicate predicate=(IColumnPredicate)node;bool matches=global::NameUtil.AreEqual(predicate.GetDefinition().GetAlias(),table.GetAlias());if(!matches){return null;
 }bool resolved=false;matches=global::NameUtil.AreEqual(predicate.GetLabel(),"*");if(matches){expanded=new ItemList<IColumnPredicate>();resolved=true;foreach(ColumnInfo column in columns){matches=(!qualify||global::NameUtil.AreEqual(column.GetTableName(),table.GetAlias()));if(!matches){continue;
 }IColumnPredicate derived=predicate.Derive(predicate.GetDepth(),predicate.GetContext());expanded.Add(derived);int ordinal=offset+column.GetOrdinal();derived.ApplyMetadata(ordinal,AdjustColumn(adjust,column,table.GetAlias()));} }else{ColumnInfo match=null;matches=predicate.IsAggregate();if(matches){foreach(ColumnInfo column in columns){matches=global::NameUtil.AreEqual(column.GetColumnName(),predicate.GetQualifier());if(matches){match=column;break;
 }} }matches=(match==null);if(matches){string key=(qualify)?(predicate.GetLabel()+"::"+predicate.GetDefinition().GetAlias()):(predicate.GetLabel());key=key.ToLower();matches=columnMap.ContainsKey(key);if(matches){match=columnMap.Lookup(key);
 }}matches=(match!=null);if(matches){resolved=true;int ordinal=offset+match.GetOrdinal();predicate.ApplyMetadata(ordinal,AdjustColumn(adjust,match,table.GetAlias()));} }matches=(resolved||predicate.IsPseudoColumn());if(!matches){throw new System.Exception("Column or function '"+node.GetFullLabel()+"' is not recognized");
 }}return expanded;
 }private ColumnInfo AdjustColumn(bool adjust,ColumnInfo column,string alias) {bool copy=adjust;if(!copy){return column;
 }string internalName=column.GetProperty("InternalTableName");ColumnConverter properties=null;copy=(internalName!=null&&internalName.Length>0);if(copy){properties=column.CopyProperties();properties.SetProperty("InternalTableName","");
 }column=new ColumnInfo(column,properties);return new ColumnInfo(column.GetOrdinal(),column.GetDisplayName(),column.GetDataType(),alias,column);
 }private ItemList<IColumnPredicate> SelectColumns(TableRef table,ItemList<TableRef> tables,bool expandJoins) {bool matches=expandJoins;if(!matches){tables.Add(table);
 // Without join expansion only the table itself is recorded and its alias's deduplicated columns
 // are returned; with it, every leaf table is recorded and claims the columns matching its alias.
 return context.Deduplicate(table.GetAlias());
 }ItemList<IColumnPredicate> all=context.Deduplicate(null);ItemList<TableRef> leaves=SelectResolver.GetLeafNodes(table);ItemList<IColumnPredicate> selected=new ItemList<IColumnPredicate>();using(Cursor<TableRef> leafCursor=leaves.GetCursor()) {
 while (leafCursor.MoveNext()){TableRef leaf=leafCursor.Current;tables.Add(leaf);
 // A claimed column leaves the pool, so it goes to the first matching leaf, and index stays put
 // because the next column shifts into this slot.
 string alias=leaf.GetAlias();int index=0;while (index<all.GetCount()){IColumnPredicate column=all.GetAt(index);matches=ColumnDefinitionBuilder.Matches(alias,column.GetName());if(matches){all.RemoveAt(index);selected.Add(column);
 continue;
 }index++;} } }return selected;
 }public void SetFlagged(bool value) {flagged=value;
 }public bool IsFlagged() {bool result=flagged;
 return result;
 }public void SetSources(OrderedStore<string,IGroupNode> groups,bool useOrderBy) {this.groups=groups;this.useOrderBy=useOrderBy;
 }public void BindConditions(bool adjust,bool qualify,ItemList<TableRef> tables,TypedHashtable<string,ColumnInfo> columnMap,ColumnInfo[] columns,int offset) {ItemList<INode> normalized=NormalizeConditions();int index=0;while (index<normalized.GetCount()){INode condition=normalized.GetAt(index);using(Cursor<TableRef> tableCursor=tables.GetCursor()) {
 while (tableCursor.MoveNext()){TableRef table=tableCursor.Current;ItemList<IColumnPredicate> expanded=ExpandColumns(adjust,qualify,columnMap,columns,condition,table,offset);bool replaced=expanded!=null&&expanded.GetCount()>0;
 // normalized is the cached conditions list itself, so expansion edits it in place: a condition
 // whose star expands is swapped for its columns.
 if(replaced){normalized.RemoveAt(index);int position=index;using(Cursor<IColumnPredicate> expandedCursor=expanded.GetCursor()) { while (expandedCursor.MoveNext()){IColumnPredicate column=expandedCursor.Current;
 // index skips the inserted columns: a star at index 2 expanding to three fills 2 to 4, added is
 // 2, and after the final increment the scan resumes at 5; conditionCount grows by the same 2.
 normalized.InsertAt(position++,(INode)column);} }int added=-1+expanded.GetCount();index+=added;conditionCount+=added;} } }index++;} using(Cursor<TableRef> tableCursor=tables.GetCursor()) {while (tableCursor.MoveNext())
 {TableRef table=tableCursor.Current;using(Cursor<INode> leftCursor=leftConditions.GetCursor()) {
 // Only each side list's root is expanded against each table; ExpandColumns recurses through its
 // subtree and the result is unused. Afterwards UpdateContextItems refreshes the context with the
 // bound columns.
 while (leftCursor.MoveNext()){INode left=leftCursor.Current;ExpandColumns(adjust,qualify,columnMap,columns,left,table,offset);break;} } using(Cursor<INode> rightCursor=rightConditions.GetCursor()) { while (rightCursor.MoveNext())
 {INode right=rightCursor.Current;ExpandColumns(adjust,qualify,columnMap,columns,right,table,offset);break;} } }
 }UpdateContextItems();
 }public void Initialize(QueryParameters parameters,ExpressionGroups expressions,LockedQueryCache cache) {context=new QueryContext(parameters,expressions);this.cache=cache;
 }public ColumnList GetSchemaAccessor() {NormalizeConditions();ColumnList result=context;
 return result;
 }private ItemList<IColumnPredicate> CollectColumns(INode node) {ItemList<IColumnPredicate> columns=new ItemList<IColumnPredicate>();ItemList<ChildNode> children=node.GetChildren();bool hasChildren=(children!=null);if(hasChildren){using(Cursor<ChildNode> childCursor=children.GetCursor()) {
 while (childCursor.MoveNext()){ChildNode child=childCursor.Current;columns.AddAll(CollectColumns(child));} }}hasChildren=(node is IColumnPredicate);if(hasChildren){columns.Add((IColumnPredicate)node);
 }ItemList<IColumnPredicate> result=columns;return result;
 }private TextBuilder AppendTableName(TextBuilder sql,TableRef table) {bool appended=false;bool present=(table.GetCatalog()!=null);if(present){sql=ColumnTerm.AppendBracketed(sql,table.GetCatalog());appended=true;
 }present=(table.GetSchema()!=null);if(present){present=appended;if(present){sql.Append(".");
 }sql=ColumnTerm.AppendBracketed(sql,table.GetSchema());appended=true;
 }present=(table.GetTable()!=null);if(present){present=appended;if(present){sql.Append(".");
 }sql=ColumnTerm.AppendBracketed(sql,table.GetTable());
 }string alias=table.GetAlias();present=!global::NameUtil.IsEmpty(alias);if(present){sql.Append(" AS ");sql=ColumnTerm.AppendBracketed(sql,alias);
 }TextBuilder result=sql;return result;
 }private string BuildWhere(ItemList<TableRef> tables) {string where=this.compiler.BuildWhereClause(NormalizeConditions(),tables);return where;
 }public ItemList<INode> NormalizeConditions() {bool found=conditions!=null;if(found){return conditions;
 }INode outerRoot=null;INode orderRoot=null;System.Collections.Generic.Dictionary<INode,object> roots=new System.Collections.Generic.Dictionary<INode,object>();using(System.Collections.Generic.SortedDictionary<string,IGroupNode>.ValueCollection.Enumerator groupCursor=groups.Values.GetEnumerator()) {while (groupCursor.MoveNext()){IGroupNode group=groupCursor.Current;
 Cursor<IColumnPredicate> itemCursor=group.AsList().GetCursor();try{while(itemCursor.MoveNext()){ChildNode item=itemCursor.Current;
 // Each item is climbed to its topmost ancestor; many items share one root, which the dictionary
 // check below keeps once.
 INode root=item;while (root.GetParent()!=null){root=root.GetParent();} found=root.IsOuterJoined();
 // An outer-joined root, or with useOrderBy an ungrouped root with ORDER BY, is held apart from
 // the ordinary roots; if several qualify, the last one seen wins.
 if(found){outerRoot=root;continue;
 }found=useOrderBy&&root.HasOrderBy()&&!root.IsGrouped();if(found){orderRoot=root;continue;
 }found=roots.ContainsKey(root);if(found){continue;
 }roots.Add(root,Marker);} }finally{if(itemCursor!=null){((IDisposable)itemCursor).Dispose();}}} }found=(outerRoot!=null);
 // Each side list starts with its root at index 0, followed by the root's flattened leaves;
 // without such a root the list keeps its earlier contents.
 if(found){leftConditions=Flatten(outerRoot.GetChildren());leftConditions.Insert(0,outerRoot);
 }found=(orderRoot!=null);if(found){rightConditions=Flatten(orderRoot.GetChildren());rightConditions.Insert(0,orderRoot);
 }ItemList<INode> result=new ItemList<INode>();using(System.Collections.Generic.Dictionary<INode,object>.KeyCollection.Enumerator rootCursor=roots.Keys.GetEnumerator()) {while (rootCursor.MoveNext()){INode root=rootCursor.Current;
 // Dictionary key order carries no meaning, so roots are sorted by rank; Array.Sort is unstable,
 // so equal ranks may come in any order.
 result.Add(root);} }INode[] sorted=(INode[])result.ToArray(typeof(INode));Array.Sort(sorted,new RankComparer());
 // Only roots that are not grouped, ordered or distinct are counted.
 conditionCount=0;foreach(INode node in sorted){found=node.IsGrouped()||node.HasOrderBy()||node.IsDistinct();if(found){continue;}conditionCount++;}
 // The result is cached, so later calls return this same list and a later SetSources has no effect
 // on it.
 result.Clear();result.AddAll(sorted);conditions=result;UpdateContextItems();return result;
 }public int GetConditionCount() {int result=conditionCount;return result;
 }public int GetSizeHint() {int result=sizeHint;return result;
 }public void SetSizeHint(int value) {sizeHint=value;
 }public int GetSizeLimit() {int result=sizeLimit;return result;
 }public void SetSizeLimit(int value) {sizeLimit=value;
 }public ItemList<INode> GetLeftConditions() {ItemList<INode> result=leftConditions;return result;
 }public ItemList<INode> GetRightConditions() {ItemList<INode> result=rightConditions;return result;
 }public ItemList<TableRef> GetTableSet(int key) {ItemList<TableRef> tables=tableSets.Lookup(key);return tables;
 }public void SetTableSet(int key,ItemList<TableRef> tables) {bool missing=tableSets==null;if(missing){tableSets=new TypedHashtable<int,ItemList<TableRef>>();
 }tableSets.Replace(key,tables);
 }public void InitializePlanner(int first,int second) {bool missing=compiler==null;if(missing){compiler=new QueryCompiler(first,second,context.GetClauses());
 // The compiler is created once, so later calls keep the first arguments; conditions are resolved
 // against the table set stored under key 0.
 compiler.ResolveConditions(NormalizeConditions(),tableSets.Lookup(0));}
 }public bool CanUseIndex(TableRef table) {bool result=compiler.HasTrueCondition(table);return result;
 }public LockedQueryCache GetContext() {LockedQueryCache result=cache;return result;
 }public QueryParameters GetIndexFor(TableRef table) {QueryParameters result=compiler.GetIndexes(table);return result;
 }public OrderedStore<IColumnPredicate,RowBucket> GetRangeMap(TableRef table,int mode) {OrderedStore<IColumnPredicate,RowBucket> rows=compiler.GetMatchingRows(NormalizeConditions(),table,mode);return rows;
 }public CommandText BuildSelect(TableRef table,bool expandJoins,IStatementListener listener) {ItemList<TableRef> tables=new ItemList<TableRef>();ItemList<IColumnPredicate> columns=SelectColumns(table,tables,expandJoins);TextBuilder sql=new TextBuilder();sql.Append("SELECT ");bool selectAll=(columns.GetCount()==0);bool hasSpecial=false;using(Cursor<IColumnPredicate> columnCursor=columns.GetCursor()) {
 while (columnCursor.MoveNext()){IColumnPredicate column=columnCursor.Current;
 // Select-all is chosen when no columns are listed or any column's qualifier is "*"; hasSpecial
 // notes pseudo columns and aggregates, which still get written after [*].
 selectAll=selectAll||(global::NameUtil.AreEqual(column.GetQualifier(),"*"));hasSpecial=hasSpecial||(column.IsPseudoColumn()||column.IsAggregate());} }bool appended=false;bool emit=selectAll;
 if(emit){sql.Append("[*]");appended=true;}emit=(!selectAll||hasSpecial);
 // When selecting all, only pseudo columns and aggregates are appended, so a star plus one
 // aggregate yields "SELECT [*], " then the aggregate's SQL; otherwise every column is written.
 if(emit){Cursor<IColumnPredicate> appendCursor=columns.GetCursor();try{while(appendCursor.MoveNext()){IColumnPredicate column=appendCursor.Current;bool include=(!selectAll||(column.IsPseudoColumn()||column.IsAggregate()));
 if(!include){continue;}if(appended){sql.Append(", ");}sql=column.AppendSql(sql);appended=true;}
 }finally{if(appendCursor!=null){((IDisposable)appendCursor).Dispose();}} }sql.Append(" FROM ");emit=expandJoins;if(emit){sql.Append(SqlDialect2.CreateDefault().BuildTableName(table.GetUnaliased()));}else{sql=AppendTableName(sql,table);}
 // With join expansion the unaliased name comes from the default dialect; otherwise catalog,
 // schema and table are bracketed, dot-joined and aliased. The WHERE text covers the tables
 // gathered by SelectColumns, and the listener sees the command before it is returned.
 string where=BuildWhere(tables);sql.Append(" ").Append(where);CommandText command=CommandText.FromText(sql.ToString());emit=(listener!=null);if(emit){listener.OnStatement(command);
 }CommandText result=command;return result;
 }public sealed class RankComparer:System.Collections.Generic.IComparer<INode> {
 /// <summary>
 /// Ranks are subtracted, so roots sort in ascending rank; a CompositeCondition that never had
 /// SetRank sorts as -1.
 /// </summary>
 public int Compare(INode left,INode right) {int result=left.GetRank()-right.GetRank();return result;
 }public RankComparer() {
 }}} }
