 /*
  * Wraps parsed SQL statement nodes with a kind and an error, parses single or multiple statements
  * from text, and reads PIVOT or UNPIVOT clauses into a pivot definition. It also checks that
  * column qualifiers in queries and join conditions resolve to tables in scope. Parsing tries
  * CallParser.q on the whole text first and falls back to a tokenizer-driven CallParser.L.
  * NormalizeStatement runs Rewrite and logs the result. AliasResolver and ReferenceCollector call
  * each other: join conditions are checked against the tables gathered so far, and nested query
  * blocks are walked with fresh resolvers.
  */
 using System;

namespace Archiving
{
/// <summary>
/// Holds one parsed statement node together with its source text, a StatementKind and an optional
/// Failure set from outside. Most As* accessors return the node cast to one node type, or null when
/// it is of another type.
/// </summary>
public sealed class SqlStatement : ColumnKey {
 /// <summary>
 /// The node-only constructor leaves sourceText null and picks the kind from the node's runtime
 /// type by testing the type checks in the order written. The first match wins, so a node that
 /// passes several checks gets the kind of the earliest one, and a node matching none gets Unknown.
 /// </summary>
 static StatementContext context;string sourceText;SqlStatement2 node;public Exception Failure=null;StatementKind kind=0;public SqlStatement(string text,SqlStatement2 statementNode,StatementKind statementKind){node=statementNode;sourceText=text;kind=statementKind;}public SqlStatement(SqlStatement2 statementNode){node=statementNode;sourceText=null;if(statementNode is global::SelectStatement){kind=StatementKind.Select;}else if(statementNode is QueryBlock){kind=StatementKind.QueryBlock;}else if(statementNode is DeleteStatement){kind=StatementKind.Update;}else if(statementNode is InsertStatement2){kind=StatementKind.Delete;}else if(statementNode is UpdateStatement){kind=StatementKind.CreateTable;}else if(statementNode is SelectStatement){kind=StatementKind.DropTable;}else if(statementNode is WithStatement){kind=StatementKind.With;}else if(statementNode is AlterTableStatement){kind=StatementKind.AlterTable;}else if(statementNode is ExecuteStatement){kind=StatementKind.Execute;}else if(statementNode is DeclareStatement){kind=StatementKind.Declare;}else if(statementNode is SetStatement){kind=StatementKind.Set;}else if(statementNode is UseStatement){kind=StatementKind.Use;}else if(statementNode is MergeStatement){kind=StatementKind.Merge;}else if(statementNode is GrantStatement){kind=StatementKind.Grant;}else if(statementNode is RevokeStatement){kind=StatementKind.Revoke;}else if(statementNode is ExecParameterSource){kind=StatementKind.Truncate;}else if(statementNode is IPositionalParameters){kind=StatementKind.Insert;}else if(statementNode is CallStatement){kind=StatementKind.Call;}else if(statementNode is ReturnStatement){kind=StatementKind.Return;}else if(statementNode is LocalViewDefinition){kind=StatementKind.Throw;}else if(statementNode is IfStatement){kind=StatementKind.If;}else if(statementNode is WhileStatement){kind=StatementKind.While;}else if(statementNode is TextNode){kind=StatementKind.Break;}else if(statementNode is ContinueStatement){kind=StatementKind.Continue;}else if(statementNode is PrintStatement){kind=StatementKind.Print;}else if(statementNode is WaitForStatement){kind=StatementKind.WaitFor;}else {kind=StatementKind.Unknown;}}
 /// <summary>
 /// Returns the static context that Parse and ParseMany use when no context is given. It is shared
 /// by every instance.
 /// </summary>
 public static StatementContext GetContext(){StatementContext r=context;return r;}
 public SqlStatement2 GetNode(){SqlStatement2 r=node;return r;}
 public string GetSourceText(){string r=sourceText;return r;}
 public StatementKind GetKind(){StatementKind r=kind;return r;}
 /// <summary>
 /// True only for the Insert, Truncate and Replace kinds. Every other kind, Unknown included, gives
 /// false.
 /// </summary>
 public bool IsCommand(){bool r=kind==StatementKind.Insert||kind==StatementKind.Truncate||kind==StatementKind.Replace;return r;}
 /// <summary>
 /// Returns the public Failure field. ParseManyInContext stops reading further statements once this
 /// is non-null.
 /// </summary>
 public Exception GetError(){Exception r=Failure;return r;}
 public QueryBlock AsQueryBlock(){QueryBlock r=node as QueryBlock;return r;}public global::SelectStatement AsSelect(){global::SelectStatement r=node as global::SelectStatement;return r;}public ParameterNode AsPlaceholder(){ParameterNode r=node as ParameterNode;return r;}public PlaceholderNode AsParameter(){PlaceholderNode r=node as PlaceholderNode;return r;}
 public CallStatement AsCall(){CallStatement r=node as CallStatement;return r;}public ReturnStatement AsReturn(){ReturnStatement r=node as ReturnStatement;return r;}public IfStatement AsIf(){IfStatement r=node as IfStatement;return r;}public WhileStatement AsWhile(){WhileStatement r=node as WhileStatement;return r;}public LocalViewDefinition AsThrow(){LocalViewDefinition r=node as LocalViewDefinition;return r;}
 public DeleteStatement AsUpdate(){DeleteStatement r=node as DeleteStatement;return r;}public InsertStatement2 AsDelete(){InsertStatement2 r=node as InsertStatement2;return r;}public UpdateStatement AsCreateTable(){UpdateStatement r=node as UpdateStatement;return r;}
 public SelectStatement AsDropTable(){SelectStatement r=node as SelectStatement;return r;}public WithStatement AsWith(){WithStatement r=node as WithStatement;return r;}public AlterTableStatement AsAlterTable(){AlterTableStatement r=node as AlterTableStatement;return r;}public DeclareStatement AsDeclare(){DeclareStatement r=node as DeclareStatement;return r;}
 public SetStatement AsSet(){SetStatement r=node as SetStatement;return r;}public UseStatement AsUse(){UseStatement r=node as UseStatement;return r;}public RevokeStatement AsRevoke(){RevokeStatement r=node as RevokeStatement;return r;}public ExecParameterSource AsTruncate(){ExecParameterSource r=node as ExecParameterSource;return r;}public IPositionalParameters AsInsert(){IPositionalParameters r=node as IPositionalParameters;return r;}
 public MergeStatement AsMerge(){MergeStatement r=node as MergeStatement;return r;}public GotoStatement AsGoto(){GotoStatement r=node as GotoStatement;return r;}public GrantStatement AsGrant(){GrantStatement r=node as GrantStatement;return r;}public TextNode AsBreak(){TextNode r=node as TextNode;return r;}public ContinueStatement AsContinue(){ContinueStatement r=node as ContinueStatement;return r;}public LabelStatement AsLabel(){LabelStatement r=node as LabelStatement;return r;}public ExecuteStatement AsExecute(){ExecuteStatement r=node as ExecuteStatement;return r;}public PrintStatement AsPrint(){PrintStatement r=node as PrintStatement;return r;}
 public CommentNode AsComment(){CommentNode r=node as CommentNode;return r;}
 /// <summary>
 /// Builds a new wrapper with the same text and kind and a node from node.Clone(); a null node
 /// stays null. Failure is carried over by reference, not cloned.
 /// </summary>
 public object Clone(){SqlStatement r=new SqlStatement(sourceText,node==null?null:(SqlStatement2)node.Clone(),kind);r.Failure=Failure;return r;}
 /// <summary>
 /// Rewrites the statement in place and logs the rewritten node's text at level 2 under
 /// ExecNormalize. A LogException is rethrown only when StringUtil.Nu holds for the
 /// fatal-normalization text and the exception's error code. Any other exception is swallowed and,
 /// when a connection and its logger exist, logged as a warning, so normalization failures leave
 /// the statement usable.
 /// </summary>
 public static void NormalizeStatement(SqlStatement statement,DbConnection2 connection,NormalizationRules rules){try{statement.Rewrite(rules,connection);ConnectionLogger logger=connection.hi();if(logger!=null){logger.dd(2,LogEntry.ExecNormalize,MessageFormatter.kW("Normalized query: [{0}]",statement.GetNode().ToString()));}}catch(LogException ex){if(StringUtil.Nu("Fatal error on normalization",ExceptionFactory.GetErrorCodeOf(ex))){throw;}if(connection!=null){ConnectionLogger logger=connection.hi();if(logger!=null){logger.dd(2,LogEntry.ExecNormalize,MessageFormatter.kW("Warning: {0}",StringUtil.Bl(ex)));}}}catch(Exception ex){if(connection!=null){ConnectionLogger logger=connection.hi();if(logger!=null){logger.dd(2,LogEntry.ExecNormalize,MessageFormatter.kW("Warning: {0}",StringUtil.Bl(ex)));}}}}
 /// <summary>
 /// The visitor's result replaces node before the error check. If visitor.V() then returns an
 /// exception, it is thrown, but node already holds whatever the visitor returned.
 /// </summary>
 public void Rewrite(NormalizationRules rules,DbConnection2 connection){global::RewriteVisitor visitor=new global::RewriteVisitor();node=visitor.iF(rules,node,connection);if(visitor.V()!=null){throw visitor.V();}}
 /// <summary>
 /// Parses one statement with the shared static context.
 /// </summary>
 public static SqlStatement Parse(string text){SqlStatement r=ParseInContext(text,context);return r;}
 /// <summary>
 /// CallParser.q gets the first chance at the whole text; a non-null result is returned as is.
 /// Otherwise a tokenizer is built, with statementContext.s() when a context is given, and
 /// CallParser.L reads a single statement from it.
 /// </summary>
 public static SqlStatement ParseInContext(string text,StatementContext statementContext){SqlStatement statement=CallParser.q(text,statementContext);if(statement!=null){return statement;}SqlTokenizer tokenizer=null;if(statementContext!=null){tokenizer=new SqlTokenizer(text,statementContext.s());}else {tokenizer=new SqlTokenizer(text);}statement=CallParser.L(tokenizer,statementContext);return statement;}
 /// <summary>
 /// Same as ParseManyInContext with the shared static context.
 /// </summary>
 public static SqlStatement[] ParseMany(string text){SqlStatement[] r=ParseManyInContext(text,context);return r;}
 /// <summary>
 /// When CallParser.q accepts the whole text, the result is that one statement. Otherwise tokens
 /// are read until tokenizer.f() holds. A peeked token for which e() holds is skipped with K(), or
 /// ends the loop if the tokenizer is then done. A null statement is dropped. Reading stops after
 /// the first statement that carries an error, and that statement is kept in the result. An empty
 /// result throws the exception the tokenizer builds for "Empty statement.".
 /// </summary>
 public static SqlStatement[] ParseManyInContext(string text,StatementContext statementContext){ItemList2<SqlStatement> statements=new ItemList2<SqlStatement>();SqlStatement statement=CallParser.q(text,statementContext);if(statement!=null){statements.Add(statement);}else {SqlTokenizer tokenizer=null;if(statementContext!=null){tokenizer=new SqlTokenizer(text,statementContext.s());}else {tokenizer=new SqlTokenizer(text);}while(!tokenizer.f()){SqlToken token=tokenizer.b();if(token.e()){if(tokenizer.f()){break;}tokenizer.K();continue;}statement=CallParser.L(tokenizer,statementContext);if(statement==null){continue;}statements.Add(statement);if(statement.GetError()!=null){break;}}if(statements.GetLength()==0){throw tokenizer.b(MessageFormatter.kW("Empty statement."));}}SqlStatement[] r=statements.ToTypedArray(typeof(SqlStatement));return r;}
} 
/// <summary>
/// Keeps the rest of the statement text as an unparsed string.
/// </summary>
internal class RawTextNode : SqlStatement2 {
 String text;public RawTextNode(StatementContext statementContext):base(statementContext){}
 /// <summary>
 /// Takes the tokenizer's text from position y() to the end, trimmed, then calls K() until f()
 /// holds. Any following statements are therefore swallowed into this node.
 /// </summary>
 public RawTextNode(SqlTokenizer tokenizer,StatementContext statementContext):base(statementContext){string remaining=tokenizer.t().Substring(tokenizer.y());text=remaining.Trim();while(!tokenizer.f()){tokenizer.K();}}
 /// <summary>
 /// Visitors see nothing inside this node.
 /// </summary>
 public override void Accept(QueryVisitor visitor){}
 /// <summary>
 /// Clone builds an empty node with a null context and then copies fields through CopyFrom.
 /// </summary>
 public override object Clone(){RawTextNode r=new RawTextNode(null);r.CopyFrom(this);return r;}
 /// <summary>
 /// Calls the base copy first, then the text. The cast throws if source is not a RawTextNode.
 /// </summary>
 protected override void CopyFrom(SqlStatement2 source){base.CopyFrom(source);RawTextNode other=(RawTextNode)source;text=other.text;}
 public string GetText(){string r=text;return r;}
 public void SetText(string newText){text=newText;}
} 
/// <summary>
/// Immutable description of one pivot: its kind, one aggregate, one pivot column, one tuple of
/// values and an alias. PivotClause fills it with the first entry of each list it holds.
/// </summary>
public class PivotDefinition {
 readonly ColumnKind pivotKind;readonly Clause valueColumn,nameColumn;readonly Expression[] pivotValues;readonly string alias;public PivotDefinition(ColumnKind kind,Clause aggregate,Clause pivotColumn,Expression[] values,string aliasName){this.pivotKind=kind;this.valueColumn=aggregate;this.nameColumn=pivotColumn;pivotValues=values;alias=aliasName;}public string GetAlias(){string r=alias;return r;}
 public ColumnKind GetPivotKind(){ColumnKind r=this.pivotKind;return r;}
 public Clause GetValueColumn(){Clause r=this.valueColumn;return r;}public Clause GetNameColumn(){Clause r=this.nameColumn;return r;}
 public Expression[] GetPivotValues(){Expression[] r=pivotValues;return r;}
} 
/// <summary>
/// Reads PIVOT or UNPIVOT, then the opening parenthesis, the aggregates, FOR, the pivot columns, IN
/// (...), the closing parenthesis and an optional alias. BuildPivot is the entry point that drives
/// the other readers in this order.
/// </summary>
internal class PivotParser {
 /// <summary>
 /// CallParser.M reads the aggregate list. When the last clause's U() satisfies StringUtil.Nu
 /// against FOR, the keyword was taken as part of that clause. The text from start to the current
 /// position is then cut back by the three characters of FOR and parsed again with a new tokenizer.
 /// For a 15-character slice the length passed is 12. Otherwise FOR is handed to tokenizer.M.
 /// </summary>
 static BufferList<Clause> ParseAggregates(ColumnNode query,SqlTokenizer tokenizer){int start=tokenizer.y();BufferList<Clause> aggregates=CallParser.M(tokenizer,query);Clause last=aggregates.w(aggregates.L()-1);if(StringUtil.Nu(last.U(),"FOR")){int end=tokenizer.y();String text=tokenizer.t().Substring(start,end-start).Trim();text=StringHelper.b(text,0,text.Length-"FOR".Length);aggregates=CallParser.M(new SqlTokenizer(text),query);}else {tokenizer.M("FOR");}BufferList<Clause> r=aggregates;return r;}
 /// <summary>
 /// An opening parenthesis is optional, and a closing one is required only if the opening one was
 /// read. Each token becomes a ColumnExpression named through statementContext.lB. Commas are
 /// consumed, and a closing parenthesis or IN stops the loop without being consumed. The count
 /// returned decides which value reader BuildPivot uses.
 /// </summary>
 static BufferList<Clause> ParsePivotColumns(SqlTokenizer tokenizer,StatementContext statementContext){BufferList<Clause> columns=new BufferList<Clause>();bool parenthesized=false;if(tokenizer.b().c(SqlToken.cex.B)){tokenizer.K();parenthesized=true;}while(!tokenizer.f()){SqlToken token=tokenizer.K();columns.Add(new ColumnExpression(statementContext.lB(token)));SqlToken next=tokenizer.b();if(next.c(",")){tokenizer.K();}else if(next.c(SqlToken.cey.B)||next.c("IN")){break;}}if(parenthesized){tokenizer.M(SqlToken.cey.B);}BufferList<Clause> r=columns;return r;}
 /// <summary>
 /// Used when there are two or more pivot columns. Each IN entry is a tuple, optionally in
 /// parentheses, and becomes one Expression[] in values. The first token of each expression is kept
 /// so that a tuple without an alias gets a name from FormatTokens. Two expressions, for example,
 /// give the two formatted tokens joined by an underscore. An expression that parses to null throws
 /// InvalidExpression.
 /// </summary>
 BufferList<Expression[]> ParseMultiColumnValues(ColumnNode query,SqlTokenizer tokenizer,BufferList<string> names,StatementContext statementContext){tokenizer.M("IN");tokenizer.M(SqlToken.cex.B);BufferList<Expression[]> values=new BufferList<Expression[]>();while(!tokenizer.f()){bool parenthesized=false;if(tokenizer.b().c(SqlToken.cex.B)){tokenizer.K();parenthesized=true;}BufferList<Expression> tuple=new BufferList<Expression>();BufferList<SqlToken> tokens=new BufferList<SqlToken>();while(!tokenizer.f()){tokens.Add(tokenizer.b());Expression value=StatementContext.n(tokenizer,query);if(value==null){throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.InvalidExpression,"Invalid expression."));}tuple.Add(value);if(tokenizer.b().c(",")){tokenizer.K();}else {break;}}if(parenthesized){tokenizer.M(SqlToken.cey.B);}values.Add(tuple.f(typeof(Expression)));string name="";SqlToken next=tokenizer.b();if(!next.c(",")&&!next.c(SqlToken.cey.B)){if(next.c("AS")){tokenizer.K();}name=statementContext.lB(tokenizer.K());}else {name=this.FormatTokens(tokens);}names.Add(name);if(tokenizer.b().c(",")){tokenizer.K();}else {break;}}tokenizer.M(SqlToken.cey.B);BufferList<Expression[]> r=values;return r;}
 /// <summary>
 /// Used for one pivot column. Every value goes into a single array, so the result always has
 /// exactly one entry, while names gets one entry per value. A value without AS or a following
 /// identifier is named by the B of its first token.
 /// </summary>
 BufferList<Expression[]> ParseSingleColumnValues(ColumnNode query,SqlTokenizer tokenizer,BufferList<string> names,StatementContext statementContext){tokenizer.M("IN");tokenizer.M(SqlToken.cex.B);BufferList<Expression[]> values=new BufferList<Expression[]>();BufferList<Expression> column=new BufferList<Expression>();while(!tokenizer.f()){SqlToken first=tokenizer.b();Expression value=StatementContext.n(tokenizer,query);if(value==null){throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.InvalidExpression,"Invalid expression."));}column.Add(value);string name="";SqlToken next=tokenizer.b();if(!next.c(",")&&!next.c(SqlToken.cey.B)){if(next.c("AS")){tokenizer.K();}name=statementContext.lB(tokenizer.K());}else {name=first.B;}names.Add(name);if(tokenizer.b().c(",")){tokenizer.K();}else {break;}}values.Add(column.f(typeof(Expression)));tokenizer.M(SqlToken.cey.B);BufferList<Expression[]> r=values;return r;}
 /// <summary>
 /// Keyword PIVOT gives ColumnKind.Pivot; any other keyword gives Unpivot. The result is a new
 /// ObjectName built from several parts of table through a chain of calls, with the read alias and
 /// the PivotClause attached.
 /// </summary>
 public ObjectName BuildPivot(ObjectName table,ColumnNode query,SqlTokenizer tokenizer,StatementContext statementContext){SqlToken keyword=tokenizer.K();ColumnKind kind=keyword.c("PIVOT")?ColumnKind.Pivot:ColumnKind.Unpivot;tokenizer.M(SqlToken.cex.B);BufferList<Clause> aggregates=ParseAggregates(query,tokenizer);BufferList<Clause> pivotColumns=ParsePivotColumns(tokenizer,statementContext);BufferList<Expression[]> values=null;BufferList<string> names=new BufferList<string>();if(pivotColumns.L()>1){values=ParseMultiColumnValues(query,tokenizer,names,statementContext);}else {values=this.ParseSingleColumnValues(query,tokenizer,names,statementContext);}tokenizer.M(SqlToken.cey.B);String tableAlias=GetTableAlias(table),alias=ReadAlias(tokenizer,statementContext);PivotClause clause=new PivotClause(kind,aggregates,pivotColumns,values,names,tableAlias,alias);ObjectName r=ObjectName.O(table.V(),table.n(),table.H()).CT(null).Cg(alias).Cl(table.K()).CS(table.t()).Ch(table.O()).CB(null).CN(clause).QT();return r;}
 /// <summary>
 /// The table alias becomes empty when StringUtil.da holds for X() and NESTED_QUERY; otherwise it
 /// is X().
 /// </summary>
 protected virtual String GetTableAlias(ObjectName table){String r=StringUtil.da(table.X(),"NESTED_QUERY",true)?"":table.X();return r;}
 /// <summary>
 /// Returns null, consuming nothing, when e() holds for the peeked token; otherwise the token is
 /// consumed and named through lB.
 /// </summary>
 protected virtual String ReadAlias(SqlTokenizer tokenizer,StatementContext statementContext){SqlToken token=tokenizer.b();String alias=null;if(!token.e()){tokenizer.K();alias=statementContext.lB(token);}String r=alias;return r;}
 /// <summary>
 /// Places "_" between formatted tokens, never before the first. An empty list gives the writer's
 /// empty output.
 /// </summary>
 protected virtual String FormatTokens(BufferList<SqlToken> tokens){bool separate=false;HtmlWriter writer=new HtmlWriter();using(BufferEnumerator<SqlToken> items=tokens.M()){while(items.MoveNext()){SqlToken token=items.Current;if(separate){writer.pF("_");}writer.pF(this.FormatToken(token));separate=true;}}String r=writer.ToString();return r;}
 protected virtual String FormatToken(SqlToken token){String r=token.B;return r;}
 /// <summary>
 /// Keeps the full aggregate, column, value and name lists, while the base holds only their first
 /// entries and the table alias. The pivot alias lives in this class's own alias field.
 /// </summary>
 sealed class PivotClause : PivotDefinition {
  /// <summary>
  /// The base receives element 0 of each list, so an empty aggregate, column or value list fails
  /// here. The value arrays are the same objects that WrapColumnValues later edits, so the base
  /// sees the wrapped entries too.
  /// </summary>
  readonly BufferList<Clause> aggregates,pivotColumns;readonly BufferList<Expression[]> values;readonly BufferList<string> valueNames;readonly String alias;public PivotClause(ColumnKind kind,BufferList<Clause> aggregateList,BufferList<Clause> columns,BufferList<Expression[]> valueList,BufferList<string> names,String tableAlias,String aliasName):base(kind,aggregateList.w(0),columns.w(0),valueList.w(0),tableAlias){aggregates=aggregateList;pivotColumns=columns;values=WrapColumnValues(valueList);valueNames=names;alias=aliasName;}
  /// <summary>
  /// Edits the arrays in place and returns the same list. Each ColumnExpression entry is replaced
  /// by a ParameterExpression around an identifier AggregateCall built from its D(), and null rows
  /// are skipped.
  /// </summary>
  BufferList<Expression[]> WrapColumnValues(BufferList<Expression[]> valueList){for(int i=0;i<valueList.L();i++){Expression[] row=valueList.w(i);if(row==null){continue;}for(int j=0;j<row.Length;j++){if(row[j] is ColumnExpression){row[j]=new ParameterExpression(new AggregateCall(ValueKind.Identifier,((ColumnExpression)row[j]).D()));}}}return valueList;}
 } 
 public PivotParser(){}
} 
/// <summary>
/// Checks that every qualified column reference names a table visible in the current scope, and
/// turns any failure into an InvalidReference error.
/// </summary>
sealed class AliasResolver : QueryVisitor {
 readonly BufferList<ObjectName> scopeTables;public AliasResolver(BufferList<ObjectName> tables){scopeTables=tables;}
 /// <summary>
 /// Collects the first table's tables and checks it, then walks each join while nX() holds. Each
 /// join's right side is collected separately, and its condition, when present, is checked against
 /// the tables gathered so far plus the new ones. Those new tables are then added, so later join
 /// conditions can refer to every earlier table.
 /// </summary>
 public void VisitStatement(ObjectName table){BufferList<ObjectName> tables=new BufferList<ObjectName>();RewriteVisitor collector=new RewriteVisitor(tables,new ColumnScope());ReferenceCollector.CheckStatement(table);try{table.uY(collector);}catch(Exception ex){throw ExceptionFactory.ToHttpTestException(ex,new ErrorReport(ErrorCode.InvalidReference,StringUtil.Bl(ex)));}while(table.nX()){DerivedTableNode joined=table.U();BufferList<ObjectName> joinedTables=new BufferList<ObjectName>();RewriteVisitor joinedCollector=new RewriteVisitor(joinedTables,new ColumnScope());try{joined.I().uY(joinedCollector);}catch(Exception ex){throw ExceptionFactory.ToHttpTestException(ex,new ErrorReport(ErrorCode.InvalidReference,StringUtil.Bl(ex)));}if(joined.c()!=null){ReferenceCollector checker=new ReferenceCollector(tables,joinedTables);try{joined.c().uY(checker);}catch(Exception ex){throw ExceptionFactory.ToHttpTestException(ex,new ErrorReport(ErrorCode.InvalidReference,StringUtil.Bl(ex)));}}table=joined.I();ReferenceCollector.CheckStatement(table);tables.A(joinedTables);}}
 public void VisitNode(SqlStatement2 node){}
 /// <summary>
 /// A nested query gets its own collection, built on the list returned by scopeTables.NB(), and its
 /// own resolver. Function arguments and the two view expressions are visited one by one. Any other
 /// column is validated against scopeTables alone.
 /// </summary>
 public void VisitTableReference(Clause column){if(column is ColumnWrapper){BufferList<ObjectName> tables=(BufferList<ObjectName>)scopeTables.NB();RewriteVisitor collector=new RewriteVisitor(tables,new TableScope());QueryBlock query=((ColumnInfoSource)column.Np()).G();try{query.Accept(collector);query.Accept(new AliasResolver(tables));}catch(Exception ex){throw ExceptionFactory.ToHttpTestException(ex,new ErrorReport(ErrorCode.InvalidReference,StringUtil.Bl(ex)));}}else if(column is FunctionCall){BufferList<Expression> arguments=((FunctionCall)column).b();using(BufferEnumerator<Expression> items=arguments.M()){while(items.MoveNext()){Expression argument=items.Current;VisitExpression(argument);}}}else if(column is ViewNode){ViewInfo view=(ViewInfo)column.Np();if(view.s()!=null){VisitExpression(view.s());}if(view.X()!=null){VisitExpression(view.X());}}else {ValidateQualifier(column,scopeTables,null);}}
 /// <summary>
 /// Visits each side of a comparison independently, skipping any side that is not a Clause.
 /// </summary>
 public void VisitJoinPredicate(Condition condition){if(condition is Comparison){Comparison comparison=(Comparison)condition;if(comparison.Qi() is Clause){VisitTableReference((Clause)comparison.Qi());}if(comparison.Qg() is Clause){VisitTableReference((Clause)comparison.Qg());}}}
 public void VisitLiteral(ColumnReference reference){}
 /// <summary>
 /// Returns at once for an unqualified column. The qualifier's alias is looked up in outerTables
 /// first and innerTables second, and it is an error if neither has it. When nK() holds for the
 /// found table, the qualifier must match its X() and carry no V() or n() parts, or it is rejected.
 /// </summary>
 public static void ValidateQualifier(Clause column,BufferList<ObjectName> outerTables,BufferList<ObjectName> innerTables){if(column.NY()==null){return;}string alias=column.NY().X();ObjectName table=null;if(outerTables!=null){table=FindTable(alias,outerTables);}if(table==null&&innerTables!=null){table=FindTable(alias,innerTables);}ObjectName qualifier=column.NY();String qualifierAlias=qualifier.X();if(table==null){throw MessageFormatter.ki("No table found with the alias '{0}'.",qualifierAlias);}if(table.nK()){if(StringUtil.Nu(table.X(),qualifierAlias)){if(!(StringUtil.lS(qualifier.V())&&StringUtil.lS(qualifier.n()))){throw MessageFormatter.ki("The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.",column.K());}}else {throw MessageFormatter.ki("The {0} qualifier is invalid because an alias is specified for the {1} table.",column.K(),table.w());}}}
 /// <summary>
 /// Two passes find, among tables without nK(), the last one whose H() matches, and among tables
 /// with nK(), the last one whose X() matches; the first result is preferred. Failing both, the
 /// first table whose H() or X() matches is returned, or null.
 /// </summary>
 static ObjectName FindTable(string alias,BufferList<ObjectName> tables){ObjectName byName=null;using(BufferEnumerator<ObjectName> items=tables.M()){while(items.MoveNext()){ObjectName table=items.Current;if(!table.nK()&&StringUtil.NS(alias,table.H())){byName=table;}}}ObjectName byAlias=null;using(BufferEnumerator<ObjectName> items=tables.M()){while(items.MoveNext()){ObjectName table=items.Current;if(table.nK()&&StringUtil.NS(alias,table.X())){byAlias=table;}}}if(byName!=null){return byName;}if(byAlias!=null){return byAlias;}using(BufferEnumerator<ObjectName> items=tables.M()){while(items.MoveNext()){ObjectName table=items.Current;if(StringUtil.NS(alias,table.H())){return table;}if(StringUtil.NS(alias,table.X())){return table;}}}return null;}
 /// <summary>
 /// Expressions that are neither clauses nor comparisons are ignored.
 /// </summary>
 void VisitExpression(Expression expression){if(expression is Clause){VisitTableReference((Clause)expression);}else if(expression is Comparison){VisitJoinPredicate((Condition)expression);}}
} 
/// <summary>
/// Validates both sides of join comparisons against the outer and inner table lists, and offers
/// CheckStatement for validating a table's own query.
/// </summary>
internal sealed class ReferenceCollector : QueryVisitor {
 readonly BufferList<ObjectName> outerTables,innerTables;public ReferenceCollector(BufferList<ObjectName> outer,BufferList<ObjectName> inner){outerTables=outer;innerTables=inner;}
 public void VisitStatement(ObjectName table){}
 public void VisitNode(SqlStatement2 node){}
 public void VisitTableReference(Clause column){}
 /// <summary>
 /// Checks a comparison only when both of its sides are Clauses.
 /// </summary>
 public void VisitJoinPredicate(Condition condition){if(condition is Comparison){Comparison comparison=(Comparison)condition;if(comparison.Qi() is Clause&&comparison.Qg() is Clause){Clause left=(Clause)comparison.Qi(),right=(Clause)comparison.Qg();AliasResolver.ValidateQualifier(left,outerTables,innerTables);AliasResolver.ValidateQualifier(right,outerTables,innerTables);}}}
 public void VisitLiteral(ColumnReference reference){}
 /// <summary>
 /// When nn() holds, the table's query block t() is validated. When nd() holds instead, a minimal
 /// ColumnNode with one placeholder column selecting from K() is built and validated. In both cases
 /// any failure is rethrown as InvalidReference.
 /// </summary>
 public static void CheckStatement(ObjectName table){if(table.nn()){QueryBlock query=table.t();try{ValidateQueryBlock(query);}catch(Exception ex){throw ExceptionFactory.ToHttpTestException(ex,new ErrorReport(ErrorCode.InvalidReference,StringUtil.Bl(ex)));}}else if(table.nd()){ObjectName source=table.K();try{BufferList<Clause> columns=new BufferList<Clause>();columns.Add(new ArgumentPlaceholder());ColumnNode query=new ColumnNode(columns,null,null,new BufferList<SortKey>(),new BufferList<Expression>(),false,source,new BufferList<ParameterExpression>(),false,null,null,false,null);ValidateQueryBlock(query);}catch(Exception ex){throw ExceptionFactory.ToHttpTestException(ex,new ErrorReport(ErrorCode.InvalidReference,StringUtil.Bl(ex)));}}}
 /// <summary>
 /// Collects the query's tables with a TableScope collector before resolving, since the resolver
 /// needs the filled list.
 /// </summary>
 static void ValidateQueryBlock(QueryBlock query){BufferList<ObjectName> tables=new BufferList<ObjectName>();RewriteVisitor collector=new RewriteVisitor(tables,new TableScope());query.Accept(collector);query.Accept(new AliasResolver(tables));}
} 
/// <summary>
/// Common state of query blocks: start, end, pivot, filter, order and window settings plus a
/// distinct flag. Subclasses override the default answers below.
/// </summary>
public abstract class QueryBlock : SqlStatement2 {
 protected Expression startExpression;protected Expression endExpression;protected Expression pivotExpression;protected OrderSpec orderSpec;protected Expression filterExpression;protected WindowSpec windowSpec;public abstract void Bind(BufferList<SortKey> keys);public abstract BufferList<SortKey> GetColumns();protected bool isDistinct=false;protected QueryBlock(StatementContext statementContext):base(statementContext){}
 public virtual bool IsGrouped(){bool r=false;return r;}
 public virtual void ApplyLimit(bool enabled){}
 /// <summary>
 /// The default gives a new empty list on each call, so adding to it changes nothing in the block.
 /// </summary>
 public virtual BufferList<DerivedTableNode> GetJoins(){BufferList<DerivedTableNode> r=new BufferList<DerivedTableNode>();return r;}
 public virtual BufferList<Expression> GetOrderItems(){BufferList<Expression> r=new BufferList<Expression>();return r;}
 public virtual bool HasSetOperation(){bool r=false;return r;}
 public void SetDistinct(bool distinct){isDistinct=distinct;}
 public bool GetDistinct(){bool r=isDistinct;return r;}
 public void SetEndExpression(Expression expression){endExpression=expression;}
 public Expression GetEndExpression(){Expression r=endExpression;return r;}
 public void SetStartExpression(Expression expression){startExpression=expression;}
 public Expression GetStartExpression(){Expression r=startExpression;return r;}
 public void SetFilterExpression(Expression expression){filterExpression=expression;}
 public Expression GetFilterExpression(){Expression r=filterExpression;return r;}
 /// <summary>
 /// Returns -1 when there is no end expression or when reading its position throws. Otherwise it
 /// returns Nx().Ck(-1) of that expression.
 /// </summary>
 public int EndPosition(){int position=-1;try{if(endExpression!=null){return endExpression.Nx().Ck(position);}}catch(Exception){}return position;}
 /// <summary>
 /// Same rule as EndPosition, for the start expression.
 /// </summary>
 public int StartPosition(){int position=-1;try{if(startExpression!=null){return startExpression.Nx().Ck(position);}}catch(Exception){}return position;}
 public OrderSpec GetOrderSpec(){OrderSpec r=orderSpec;return r;}
 public void SetOrderSpec(OrderSpec spec){orderSpec=spec;}
 /// <summary>
 /// Passes NQ() of this block to CallParser.K and returns its answer.
 /// </summary>
 public bool HasValidSyntax(){bool r=CallParser.K(NQ());return r;}
 public void SetWindow(WindowSpec spec){windowSpec=spec;}
 public WindowSpec GetWindow(){WindowSpec r=windowSpec;return r;}
 /// <summary>
 /// Only the pivot expression is copied through NB(). The other expressions and the order spec are
 /// shared with the source, and so is the window spec.
 /// </summary>
 protected override void CopyFrom(SqlStatement2 source){base.CopyFrom(source);QueryBlock other=(QueryBlock)source;startExpression=other.startExpression;endExpression=other.endExpression;pivotExpression=other.pivotExpression==null?null:(Expression)other.pivotExpression.NB();isDistinct=other.isDistinct;orderSpec=other.orderSpec;filterExpression=other.filterExpression;windowSpec=other.windowSpec;}
}
}
