/*
 * Wraps one parsed statement together with its source text, its kind and any error captured while
 * parsing. The static parse methods first call ParameterKind.E on the whole text, and only when
 * that returns null do they run the text through an AggregateFormatter. The plural form loops
 * until the formatter reports its end, collecting each result and stopping after the first one
 * that carries an error. The As accessors downcast the held statement with "as", so they return
 * null for any other type. Rewrite swaps in a QueryNormalizer's output and rethrows that
 * normalizer's error.
 */
using System;
namespace QueryEngine
{
    // Represents a parsed command statement together with its text and kind.
    internal sealed class CacheQuery : IValueHolder
    {
        /// <summary>
        /// Static, so it is shared by all instances; ParseStatement and ParseStatements pass it as
        /// the translator.
        /// </summary>
        private static IQueryTranslator parseContext;
        private string text;
        private ISqlExpression statement;
        /// <summary>
        /// Public and writable from outside; Clone carries it over to the new instance.
        /// </summary>
        public System.Exception error = null;
        private QueryOperator kind = QueryOperator.None;

        public static IQueryTranslator GetParseContext()
        {
            IQueryTranslator b = parseContext;
            return b;
        }

        public CacheQuery(string b, ISqlExpression d, QueryOperator e)
        {
            this.statement = d;
            this.text = b;
            this.kind = e;
        }

        public ISqlExpression GetStatement()
        {
            ISqlExpression b = this.statement;
            return b;
        }

        public string GetText()
        {
            string b = this.text;
            return b;
        }

        public QueryOperator GetKind()
        {
            QueryOperator b = this.kind;
            return b;
        }

        public bool IsSpecialKind()
        {
            bool b = (this.kind == QueryOperator.Begin || this.kind == QueryOperator.Commit || this.kind == QueryOperator.Rollback);
            return b;
        }

        public System.Exception GetError()
        {
            System.Exception b = this.error;
            return b;
        }

        public IQueryTarget AsSelectCore()
        {
            IQueryTarget b = this.statement as IQueryTarget;
            return b;
        }

        public AliasedSelectQuery AsUpdate()
        {
            AliasedSelectQuery b = this.statement as AliasedSelectQuery;
            return b;
        }

        public CreateTableStatement AsCreateTable()
        {
            CreateTableStatement b = this.statement as CreateTableStatement;
            return b;
        }

        public CommitStatement AsDrop()
        {
            CommitStatement b = this.statement as CommitStatement;
            return b;
        }

        public DropTableStatement AsCreateIndex()
        {
            DropTableStatement b = this.statement as DropTableStatement;
            return b;
        }

        public DeleteStatement AsExplain()
        {
            DeleteStatement b = this.statement as DeleteStatement;
            return b;
        }

        public InsertStatementAlt AsPlainInsert()
        {
            InsertStatementAlt b = this.statement as InsertStatementAlt;
            return b;
        }

        public UpsertStatement AsPragma()
        {
            UpsertStatement b = this.statement as UpsertStatement;
            return b;
        }

        public UpdateStatement AsAlter()
        {
            UpdateStatement b = this.statement as UpdateStatement;
            return b;
        }

        public BeginStatement AsBegin()
        {
            BeginStatement b = this.statement as BeginStatement;
            return b;
        }

        public ValuesStatement AsValues()
        {
            ValuesStatement b = this.statement as ValuesStatement;
            return b;
        }

        public QueryStatement2 AsQuery()
        {
            QueryStatement2 b = this.statement as QueryStatement2;
            return b;
        }

        public DeleteStatement2 AsDelete()
        {
            DeleteStatement2 b = this.statement as DeleteStatement2;
            return b;
        }

        public CacheStatement AsSelect()
        {
            CacheStatement b = this.statement as CacheStatement;
            return b;
        }

        public ExecuteStatement AsTransaction()
        {
            ExecuteStatement b = this.statement as ExecuteStatement;
            return b;
        }

        public CallStatement AsVacuum()
        {
            CallStatement b = this.statement as CallStatement;
            return b;
        }

        public LabelStatement AsLabel()
        {
            LabelStatement b = this.statement as LabelStatement;
            return b;
        }

        public TargetStatement AsTarget()
        {
            TargetStatement b = this.statement as TargetStatement;
            return b;
        }

        public ArgumentStatement AsArgument()
        {
            ArgumentStatement b = this.statement as ArgumentStatement;
            return b;
        }

        public IdentifierStatement AsIdentifier()
        {
            IdentifierStatement b = this.statement as IdentifierStatement;
            return b;
        }

        public NamedElement AsDetach()
        {
            NamedElement b = this.statement as NamedElement;
            return b;
        }

        public AlterTableStatement AsAttach()
        {
            AlterTableStatement b = this.statement as AlterTableStatement;
            return b;
        }

        public object Clone()
        {
            object b2;
            // The statement is deep-cloned when present, and the text and kind are copied as
            // values. The error object itself is shared, not copied.
            var b = new CacheQuery(this.text, (this.statement == null ? null : (ISqlExpression)this.statement.Clone()), this.kind);
            b2 = b;
            b.error = error;
            object d = b2;
            return d;
        }

        public static bool StartsWithSelect(string b)
        {
            // Leading and trailing whitespace and letter case are ignored, so "  SELECT x" returns
            // true. A null argument throws, because Trim is called on it.
            string d = b.Trim().ToLower();
            return d.StartsWith("select");
        }

        public void Rewrite(IStatementRewriter b)
        {
            // A fresh normalizer is made on each call. The statement is replaced before the error
            // check, so on failure this object already holds the normalizer's output.
            var c = new QueryNormalizer();
            this.statement = c.Normalize(b, this.statement);
            if (c.GetError() != null)
            {
                throw c.GetError();
            }
        }

        public static CacheQuery ParseStatement(string b)
        {
            return ParseWithContext(b, parseContext);
        }

        public static CacheQuery ParseWithContext(string b, IQueryTranslator d)
        {
            // A non-null result here skips formatter-based parsing entirely.
            CacheQuery e = ParameterKind.E(b, d);
            if (e != null)
            {
                return e;
            }
            var c = new AggregateFormatter(b);
            return ParameterKind.B(c, d);
        }

        public static CacheQuery[] ParseStatements(string b)
        {
            return ParseStatementsWithContext(b, parseContext);
        }

        public static CacheQuery[] ParseStatementsWithContext(string b, IQueryTranslator d)
        {
            // Results are kept in parse order and become the returned array at the end.
            var cs = new ResultList<CacheQuery>();
            CacheQuery e = ParameterKind.E(b, d);
            if (e != null)
            {
                cs.Add(e);
            }
            else
            {
                AggregateFormatter a;
                a = new AggregateFormatter(b);
                while (!a.Td())
                {
                    SqlToken i = a.I();
                    // An empty token is dealt with before parsing: the loop ends if Td now returns
                    // true, and otherwise y is called and parsing goes on.
                    if (i.IsEmpty())
                    {
                        if (a.Td())
                        {
                            break;
                        }
                        a.y();
                    }
                    e = ParameterKind.B(a, d);
                    if (e != null)
                    {
                        cs.Add(e);
                        // Parsing stops after the first statement that carries an error. That
                        // statement still goes into the result, so callers must check GetError on
                        // the last element.
                        if (e.GetError() != null)
                        {
                            break;
                        }
                    }
                }
                // If the formatter path produced no statements, an "Empty statement." error is
                // thrown instead of returning an empty array.
                if (cs.h() == 0)
                {
                    throw a.Di(ErrorFactory2.v("Empty statement.", new object[0]));
                }
            }
            CacheQuery[] _as = cs.M(typeof(CacheQuery));
            return _as;
        }
    }
}
