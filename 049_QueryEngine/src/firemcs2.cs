/*
 * Provides SQL text generation objects and a small set of CALL and CHECKCACHE statement nodes.
 * FormulaPrinter owns a DialectRegistry built around itself and forwards every setter and
 * formatter to it, so the printer's state lives in that registry. Printers are obtained by name
 * through the static table DialectRegistry.fhl, with Sqlite as the fallback, or directly from
 * settings, which always yields a SqliteDialect5. The statement classes parse from a TokenReader
 * in their constructors and clone through GetValue.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Abstract front end for SQL generation: it keeps the dialect settings and delegates all
    /// formatting state to its DialectRegistry.
    /// </summary>
    internal abstract class FormulaPrinter
    {
        private SqlDialect2 settings;
        /// <summary>
        /// Created in the base constructor with this printer as its owner, so it exists before any
        /// derived constructor calls SetGrammar.
        /// </summary>
        private DialectRegistry registry;
        
        /// <summary>
        /// Returns a new printer of the same concrete kind. CreateDialectByName calls it on the
        /// instance registered in fhl so callers get their own printer, not the registered one.
        /// </summary>
        public abstract FormulaPrinter CreateDialect();
        
        protected FormulaPrinter(SqlDialect2 db)
        {
            this.registry = new DialectRegistry(this);
            this.settings = db;
        }
        
        /// <summary>
        /// Returns "Sqlite" unless a subclass overrides it; SqliteDialect5 does not.
        /// </summary>
        public virtual string GetDialectName()
        {
            return "Sqlite";
        }
        
        public static FormulaPrinter GetDefaultDialect()
        {
            return FormulaPrinter.CreateDialectByName("Sqlite");
        }
        
        /// <summary>
        /// Name matching is case-insensitive because the key is uppercased. For example, "sqlite"
        /// becomes "SQLITE". An unknown or null name (null becomes "") recurses with "Sqlite", so
        /// the key SQLITE must be present in fhl for that recursion to end.
        /// </summary>
        public static FormulaPrinter CreateDialectByName(string dbType)
        {
            string l_dbTypeUpper = (dbType != null ? dbType.ToUpper() : "");
            if (DialectRegistry.fhl.ContainsKey(l_dbTypeUpper))
            {
                FormulaPrinter dbEngine = DialectRegistry.fhl.i(l_dbTypeUpper);
                return dbEngine.CreateDialect();
            }
            else
            {
                // Sqlite is the default database engine
                return FormulaPrinter.CreateDialectByName("Sqlite");
            }
        }
        
        /// <summary>
        /// Ignores any registry lookup. A null db is replaced by SqlText.GetDefaultOptions(), and
        /// the result is always a SqliteDialect5.
        /// </summary>
        public static FormulaPrinter CreateForSettings(SqlDialect2 db)
        {
            if (null == db)
            {
                db = SqlText.GetDefaultOptions();
            }
            return new SqliteDialect5(db);
        }
        
        /// <summary>
        /// The Set* methods below each hand their argument to a DialectRegistry method and keep
        /// nothing in the printer itself.
        /// </summary>
        public void SetTableNames(ColumnList<QueryField> tables)
        {
            this.registry.g(tables);
        }
        
        public void SetStatement(IQueryNode qualifier)
        {
            this.registry.J(qualifier);
        }
        
        public void SetQueryFragment(CreateTableStatement2 union)
        {
            this.registry.rL(union);
        }
        
        public void SetNodeFragment(UpdateStatement2 outerJoin)
        {
            this.registry.NS(outerJoin);
        }

        public void SetSelectStatement(ColumnSource subquery)
        {
            this.registry.NJ(subquery);
        }
        
        public void SetEntries(ExpressionBase column, ExpressionBase alias)
        {
            this.registry.g(column, alias);
        }
        
        public void SetExpression(Expression drop)
        {
            this.registry.Ng(drop);
        }
        
        public void SetColumns(ColumnList<ColumnBase> columns)
        {
            this.registry.NC(columns);
        }
        
        public void SetIndexColumns(ColumnList<ColumnBase> columns)
        {
            this.registry.NL(columns);
        }
        
        public void SetColumnSpecs(ColumnList<ColumnDefinition2> columns)
        {
            this.registry.Nw(columns);
        }

        public void SetColumnList(ColumnList<ColumnBase> columns)
        {
            this.registry.NT(columns);
        }
        
        public void SetTableName(QueryField tableName)
        {
            this.registry.PC(tableName);
        }
        
        public void SetGrammar(ReplacementTemplate right)
        {
            this.registry.PM(right);
        }

        /// <summary>
        /// Returns the grammar the registry holds, which is the one given to SetGrammar, including
        /// the one SqliteDialect5 sets in its constructor.
        /// </summary>
        public ReplacementTemplate GetGrammar()
        {
            return this.registry.S();
        }

        /// <summary>
        /// The Format* methods return strings produced by the registry for the given piece. They do
        /// not change any state in the printer.
        /// </summary>
        public string FormatColumns(ColumnList<ColumnBase> columns)
        {
            return this.registry.Sy(columns);
        }

        public string FormatExpression(Expression drop)
        {
            return this.registry.ey(drop);
        }

        public string FormatElement(ExpressionBase property)
        {
            return this.registry.VM(property);
        }

        public string FormatTableName(QueryField tableName)
        {
            return this.registry.eD(tableName);
        }

        public string FormatPart(Ftp join)
        {
            return this.registry.Sz(join);
        }

        public string FormatSpec(NameScope limitBy)
        {
            return this.registry.eF(limitBy);
        }
        
        public string FormatList(ColumnList<OrderItem> columns)
        {
            return this.registry.SH(columns);
        }

        public string FormatElements(ColumnList<ExpressionBase> columns)
        {
            return this.registry.SD(columns);
        }

        /// <summary>
        /// Returns whatever text the registry builds from the state stored through the setters.
        /// </summary>
        public string BuildSql()
        {
            return this.registry.n();
        }

        public string FormatStatement(IQueryNode queryTemplate)
        {
            return this.registry.PO(queryTemplate);
        }

        /// <summary>
        /// Returns the registry's statements as an array of strings.
        /// </summary>
        public string[] GetStatements()
        {
            return this.registry.i();
        }
        
        public SqlDialect2 GetSettings()
        {
            return this.settings;
        }
    }
    
    /// <summary>
    /// The only concrete printer shown. Its constructor picks the grammar from the settings when
    /// one is present.
    /// </summary>
    internal sealed class SqliteDialect5 : FormulaPrinter
    {
        public SqliteDialect5(SqlDialect2 db) : base(db)
        {
            // The grammar from the settings is used only when both the settings and their
            // GetFormat() are non-null.
            if (db != null && db.GetFormat() != null)
            {
                this.SetGrammar(db.GetFormat());
            }
            else
            {
                // Otherwise the printer gets a clone of ReplacementTemplate.SquareBrackets, not
                // the static instance itself.
                this.SetGrammar(ReplacementTemplate.SquareBrackets.Clone());
            }
        }

        /// <summary>
        /// The new printer shares this printer's settings object but has its own registry.
        /// </summary>
        public override FormulaPrinter CreateDialect()
        {
            return new SqliteDialect5(base.GetSettings());
        }
    }

    /// <summary>
    /// Immutable pairing of a name with an expression. Both fields are readonly and only have
    /// getters.
    /// </summary>
    internal sealed class NamedElement
    {
        private readonly string name;
        private readonly ExpressionBase value;

        public NamedElement(string name, ExpressionBase value)
        {
            this.name = name;
            this.value = value;
        }
        
        public string GetName()
        {
            return name;
        }

        public ExpressionBase GetValue()
        {
            return value;
        }
    }

    /// <summary>
    /// A CALL statement: the procedure name goes into schema and table, and the arguments go into
    /// the inherited options list.
    /// </summary>
    internal class CallStatement : IQueryNode
    {
        /// <summary>
        /// Returns schema, which holds the procedure name set by ParseProcedureName.
        /// </summary>
        public string GetTableRefs()
        {
            return this.schema;
        }
        
        /// <summary>
        /// The first token is consumed without checking its text. An argument list is parsed only
        /// when the next token is an opening parenthesis, so CALL name with no parentheses is
        /// accepted.
        /// </summary>
        public CallStatement(TokenReader tokenizer, SqlDialect2 db) : base(db)
        {
            tokenizer.ReadToken();  // Expecting the CALL token
            this.ParseProcedureName(tokenizer);
            
            SqlToken l_keyword = tokenizer.PeekToken();
            if (l_keyword.TextEquals(SqlToken.OpenParen.text))
            {
                tokenizer.ReadToken();
                this.ParseArguments(tokenizer);
            }
        }

        private CallStatement(SqlDialect2 db) : base(db)
        {
        }

        private void ParseProcedureName(TokenReader tokenizer)
        {
            QueryField l_procedureName = NodeParser.qB(tokenizer, base.dialect);  // Pull out the stored procedure name
            // The procedure name's column part is tested with StringUtil.yv. When that test holds,
            // parsing stops with a premature-end error.
            if (StringUtil.yv(l_procedureName.GetColumnName()))
            {
                throw tokenizer.CreateError(ErrorFactory2.h("Expected stored procedure name but statement ended prematurely.", new object[0]));
            }
            this.schema = l_procedureName.GetColumnName();
            // This uses the same layout as AlterTableStatement2: schema and table part, then the
            // procedure name twice.
            this.table = new QueryField(l_procedureName.GetSchemaName(), l_procedureName.GetTableName(), this.schema, this.schema);
        }
        
        /// <summary>
        /// Reads comma-separated arguments until NodeParser.f returns null or no comma follows,
        /// then calls Prepend with the closing parenthesis.
        /// </summary>
        private void ParseArguments(TokenReader tokenizer)
        {
            while (true)
            {
                ExpressionBase l_argument = NodeParser.f(tokenizer, this);
                if (null == l_argument)
                {
                    break;
                }
                // Arguments for which NodeParser.J is true are accepted but not stored. Any other
                // argument must be a ColumnRef, which is added to options, or parsing fails.
                if (!NodeParser.J(l_argument))
                {
                    if (l_argument is ColumnRef)
                    {
                        this.options.Add((ColumnRef)l_argument);
                    }
                    else
                    {
                        // The message uses tokenizer.ReadSymbol(), so it reports the token read at
                        // that point, not the argument that failed the check.
                        throw tokenizer.CreateError(ErrorFactory2.h("Expected '?' but found: {0}.", new object[] {
                    tokenizer.ReadSymbol().text
                }));
                    }
                }
                // Only a comma continues the loop. For example, (?, :a) reads two arguments, while
                // (? :a) stops after the first.
                SqlToken l_next = tokenizer.PeekToken();
                if (l_next.TextEquals(","))
                {
                    tokenizer.ReadToken();
                }
                else
                {
                    break;
                }
            }
            tokenizer.Prepend(SqlToken.CloseParen.text);
        }
        
        public override void Accept(IVisitor visitor)
        {
            // Visiting reaches only the table field.
            this.table.Accept(visitor);
        }
        
        /// <summary>
        /// The copy is built with a null dialect and gets its state only from base.CopyFrom,
        /// because this class adds no fields of its own.
        /// </summary>
        public override object GetValue()
        {
            CallStatement l_result = new CallStatement(null);
            l_result.CopyFrom(this);
            return (object)l_result;
        }

        protected override void CopyFrom(IQueryNode template)
        {
            base.CopyFrom(template);
        }
    }
    
    /// <summary>
    /// A CHECK statement on a table. It records an optional AGAINST target, WITH REPAIR, SKIP
    /// DELETED and SKIP MODIFIED flags, and START and END points.
    /// </summary>
    internal class CheckTableStatement : IQueryNode
    {
        private bool repair = false;
        private ExpressionBase startPoint;
        private ExpressionBase endPoint;
        private bool hasAgainst = false;
        private QueryField againstTarget;
        private bool skipDeleted = false;
        private bool skipModified = false;

        /// <summary>
        /// Used by GetValue. It sets table and schema directly from an already parsed name instead
        /// of parsing.
        /// </summary>
        public CheckTableStatement(SqlDialect2 db, QueryField tableName) : base(db)
        {
            this.table = tableName;
            this.schema = tableName.GetColumnName();
        }

        public void SetStartPoint(ExpressionBase cpHandle)
        {
            this.startPoint = cpHandle;
        }
        
        public void SetEndPoint(ExpressionBase cpHandle)
        {
            this.endPoint = cpHandle;
        }

        public void SetAgainstTarget(QueryField cacheName)
        {
            this.againstTarget = cacheName;
        }

        public void SetRepair(bool isRepairRequested)
        {
            this.repair = isRepairRequested;
        }
        
        public void SetSkipDeleted(bool isDeletedSkip)
        {
            this.skipDeleted = isDeletedSkip;
        }
        
        public void SetSkipModified(bool isMetadataModifiedSkip)
        {
            this.skipModified = isMetadataModifiedSkip;
        }
        
        public CheckTableStatement(TokenReader tokenizer, SqlDialect2 db) : base(db)
        {
            this.ParseCheck(tokenizer);
        }
        
        /// <summary>
        /// Returns the repair flag set by WITH REPAIR or SetRepair.
        /// </summary>
        public bool GetDialect()
        {
            return this.repair;
        }

        public bool IsSkipDeleted()
        {
            return this.skipDeleted;
        }

        public bool IsSkipModified()
        {
            return this.skipModified;
        }

        public ExpressionBase GetStartPoint()
        {
            return this.startPoint;
        }

        public ExpressionBase GetEndPoint()
        {
            return this.endPoint;
        }

        public QueryField GetAgainstTarget()
        {
            return this.againstTarget;
        }

        /// <summary>
        /// Picks what the check runs against. When there is no AGAINST target, it is the checked
        /// table. When the target wraps a nested query, it is that query's table. Otherwise it is
        /// the target itself.
        /// </summary>
        public QueryField GetTarget()
        {
            return (this.againstTarget != null) 
                ? (this.againstTarget.HasNestedQuery() ? this.againstTarget.GetNestedQuery().GetTable() : this.againstTarget)
                : this.table;
        }
        
        /// <summary>
        /// The keyword text ends in a space.
        /// </summary>
        public virtual string GetKeyword()
        {
            return "CHECKCACHE ";
        }

        /// <summary>
        /// Reads CHECK and the table name, then reads the next token and dispatches on it in a
        /// loop. Each recognized clause reads the token that follows it before continuing.
        /// </summary>
        private void ParseCheck(TokenReader tokenizer)
        {
            tokenizer.ReadToken();  // Expecting the CHECK keyword
            QueryField l_tableName = NodeParser.q(tokenizer);
            SqlToken l_token = tokenizer.ReadToken();
            // The table is rebuilt with the name's last part used for both trailing arguments.
            this.table = new QueryField(l_tableName.GetSchemaName(), l_tableName.GetTableName(), l_tableName.GetColumnName(), l_tableName.GetColumnName());
            
            do
            {
                // Inside a do-while, each continue jumps to the HasMoreTokens() condition, so
                // every clause is followed by that test.
                if (l_token.TextEquals("AGAINST"))
                {
                    this.hasAgainst = true;
                    l_token = tokenizer.PeekToken();
                    if (l_token.Equals(SqlToken.OpenParen))
                    {
                        // AGAINST followed by a parenthesis takes a subquery from NodeParser.qy
                        // and wraps it in a QueryField with a null second argument. GetTarget
                        // later reaches it through GetNestedQuery.
                        ColumnSource l_ST = NodeParser.qy(tokenizer, base.dialect);
                        this.againstTarget = new QueryField(l_ST, null);
                    }
                    else
                    {
                        l_tableName = NodeParser.q(tokenizer);
                        this.againstTarget = new QueryField(l_tableName.GetSchemaName(), l_tableName.GetTableName(), l_tableName.GetColumnName(), l_tableName.GetColumnName());
                    }
                    l_token = tokenizer.ReadToken();
                    continue;
                }
                if (l_token.TextEquals("WITH"))
                {
                    // WITH must be followed by REPAIR; Consume is given that word.
                    tokenizer.Consume("REPAIR");
                    this.repair = true;
                    l_token = tokenizer.ReadToken();
                    continue;
                }
                if (l_token.TextEquals("SKIP"))
                {
                    l_token = tokenizer.ReadToken();
                    // After SKIP, only DELETED or MODIFIED is accepted. Any other word fails with
                    // an invalid-token error.
                    if (l_token.TextEquals("DELETED"))
                    {
                        this.skipDeleted = true;
                    }
                    else
                    {
                        if (l_token.TextEquals("MODIFIED"))
                        {
                            this.skipModified = true;
                        }
                        else
                        {
                            throw tokenizer.CreateError("Invalid token: " + l_token.text);
                        }
                    }
                    l_token = tokenizer.ReadToken();
                    continue;
                }
                if (l_token.TextEquals("START"))
                {
                    // START and END take one expression each, and ValidatePoint must accept it
                    // before it is stored. A repeated START or END overwrites the earlier value.
                    ExpressionBase l_sleep = NodeParser.f(tokenizer, this);
                    this.ValidatePoint(tokenizer, l_sleep);
                    this.startPoint = l_sleep;
                    l_token = tokenizer.ReadToken();
                    continue;
                }
                if (l_token.TextEquals("END"))
                {
                    ExpressionBase l_wake = NodeParser.f(tokenizer, this);
                    this.ValidatePoint(tokenizer, l_wake);
                    this.endPoint = l_wake;
                    l_token = tokenizer.ReadToken();
                    continue;
                }
                // Any token that starts none of the known clauses ends parsing with an error
                // naming its text.
                throw tokenizer.CreateError("Invalid token: " + l_token.text);
            }
            while (!tokenizer.HasMoreTokens());
        }
        
        /// <summary>
        /// Accepts a ColumnRef, whose raw value string is passed to DateTimeValue.L, or a
        /// RoutineReference whose arguments are each a ColumnReference2, ColumnRef or
        /// RoutineReference. Every other operand type fails.
        /// </summary>
        private void ValidatePoint(TokenReader tokenizer, ExpressionBase operand)
        {
            if (operand is ColumnRef)
            {
                DateTimeValue.L(operand.GetToken().GetRawValue().ToString());
            }
            else if (operand is RoutineReference)
            {
                RoutineReference l_inherent = (RoutineReference)operand;
                if (l_inherent != null)
                {
                    ItemSequence<ExpressionBase> item = l_inherent.GetArguments().GetItemEnumerator();
                    while (item.MoveNext())
                    {
                        ExpressionBase l_child = item.Current;
                        if (!(l_child is ColumnReference2 || l_child is ColumnRef || l_child is RoutineReference))
                        {
                            // The error text includes the operand's raw value only when
                            // IsIdentifier() is true, and is otherwise just "Invalid token: ".
                            string l_token_msg = (operand.IsIdentifier() ? operand.GetToken().GetRawValue().ToString() : "");
                            throw tokenizer.CreateError("Invalid token: " + l_token_msg);
                        }
                    }
                }
            }
            else
            {
                string l_token_msg = (operand.IsIdentifier() ? operand.GetToken().GetRawValue().ToString() : "");
                throw tokenizer.CreateError("Invalid token: " + l_token_msg);
            }
        }
        
        public override object GetValue()
        {
            // The copy gets a null dialect and shares this table. The flags and points are set
            // through the setters before base.CopyFrom runs.
            CheckTableStatement l_result = new CheckTableStatement(null, this.table);
            l_result.SetSkipDeleted(this.skipDeleted);
            l_result.SetRepair(this.repair);
            l_result.SetStartPoint(this.startPoint);
            l_result.SetEndPoint(this.endPoint);
            l_result.SetAgainstTarget(this.againstTarget);
            l_result.SetSkipModified(this.skipModified);
            l_result.CopyFrom(this);
            return (object)l_result;
        }

        protected override void CopyFrom(IQueryNode template)
        {
            CheckTableStatement l_template = (CheckTableStatement)template;
            base.CopyFrom(template);
        }

        public override void Accept(IVisitor visitor)
        {
        }
    }
}
