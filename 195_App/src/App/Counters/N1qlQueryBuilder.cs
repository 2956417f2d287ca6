/*
 * Turns parsed SQL queries into N1QL text for the path used without Support Enhanced SQL.
 * N1qlStatement is the statement type handed out, built on a backtick identifier style.
 * N1qlQueryBuilder overrides N1qlTranslatorBase hooks in a fixed order. OnBeforeFromClause, or
 * failing that TranslateSelect, adds USE KEYS for simple single-keyspace selects, while
 * BuildTableSource and BuildFromClause record keyspaces with a type name in KeyspaceTerms.
 * AppendKeyFilter then ANDs a type term per keyspace onto chh. Joins must be equality conditions
 * and become ON KEYS when one side is the joined table's key column; child arrays become UNNEST
 * clauses.
 */
using System;
using System.Data.Common;

namespace App.Counters
{
    internal class N1qlStatement: QueryExpression
    {
        public N1qlStatement() : base(new BacktickIdentifierStyle())
        {
            this.hA(this.D().GetIdentifierFormat());
        }

		/// <summary>
		/// Returns a fresh N1qlStatement. The writer field is passed to it only when non-null.
		/// </summary>
		public override QueryExpression Copy()
		{
			QueryExpression _ = new N1qlStatement();

			if (this.writer != null)
			{
				_.A(this.writer);
			}

			return _;
		}
		public override string GetLanguageName()
        {
            string _ = "N1QL";

            return _;
        }

		private QueryTextWriter			writer;
	}

    internal class N1qlQueryBuilder: N1qlTranslatorBase
    {
		public N1qlQueryBuilder(QueryExpression s, KeyIndex<string, ColumnInfo2> d, SchemaRegistry a) : base(s, d, a)
		{
			// KeyspaceTerms starts empty and is filled during FROM translation. UseKeysApplied
			// keeps its default of false until OnBeforeFromClause succeeds.
			this.KeyspaceTerms	=	new ItemList<TableReference>();
			this.RequireKeyspaces	=	false;
		}

		/// <summary>
		/// Returning false marks cross joins as unsupported in this translator.
		/// </summary>
		protected internal override bool AllowsCrossJoin()
		{
			bool _ = false;

			return _;
		}

		public void SetRequireKeyspaces(bool d)
		{
			this.RequireKeyspaces = d;
		}

		/// <summary>
		/// When keyspaces were recorded, it replaces chh with a filter that also tests each
		/// keyspace's type name. With chh "x &gt; 1" and one keyspace b of type T, it produces "(x
		/// &gt; 1) AND (&lt;b&gt;.T)". With no prior filter and two keyspaces, it produces
		/// "&lt;b1&gt;.T1 AND &lt;b2&gt;.T2" without parentheses. With no keyspaces, chh is left
		/// untouched.
		/// </summary>
		protected internal void AppendKeyFilter()
		{
			if (this.KeyspaceTerms.GetCount() > 0)
			{
				bool hasFilter			=	this.chh != null && this.chh.y() > 0;
				
				QueryBuilder filter		=	new QueryBuilder();

				if (hasFilter)
				{
					filter.Ti("(");
					filter.Ti(this.chh.ToString());
					filter.Ti(") AND (");
				}

				bool first			=	true;

				using (StringEnumerator<TableReference> terms = this.KeyspaceTerms.GetIterator())
				{
					while (terms.MoveNext())
					{
						TableReference table = terms.Current;

						if (!first)
						{
							filter.Ti(" AND ");
						}

						first			=	false;

						filter.Ti(CouchbaseContext.QuoteIdentifier(table.H()));
						filter.Ti(".");

						filter.Ti(this.GetTypeName(table));
					}
				}

				if (hasFilter)
				{
					filter.Ti(")");
				}

				this.chh		=	filter;
			}
		}

		/// <summary>
		/// True only when cQ() is non-null, cs() is false and y() has at most one entry. The single
		/// table from cR() must also be non-null, with r(), y(), B() and LG() all null. Any other
		/// shape gets no USE KEYS.
		/// </summary>
		protected internal bool IsSimpleKeyspaceQuery(FromTableQuery query)
		{
			if (query.cQ() == null) 
				return false;

			if (query.cs()) 
				return false;

			if (query.y().m() > 1)
				return false;

			TableReference table		=	query.cR();

			if (table == null)
				return false;

			if (table.r() != null)
				return false;

			if (table.y() != null)
				return false;

			if (table.B() != null)
				return false;

			if (table.LG() != null)
				return false;

			return true;
		}

		/// <summary>
		/// When the resolver has a position, its source is null or a Condition, and nested joins
		/// are on, each key name is cut by SplitPath at that position. The first part is written
		/// back into the same array. If any split fails, the method returns null, which
		/// AppendUseKeys treats as no keys.
		/// </summary>
		protected internal string[] ResolveKeysPaths(ProjectionResolver resolver)
		{
			ColumnValue source		=	resolver.GetSource();
			bool isKeyCondition		=	resolver.HasPosition() && (source == null || source is Condition);

			string[] keys			=	resolver.GetNames();

			if (isKeyCondition && this.UseNestedJoins)
			{
				int position			=	resolver.GetPosition();

				for (int i = 0; i < keys.Length; ++i)
				{
					string[] parts	=	CouchbaseContext.SplitPath(keys[i], position);

					if (parts == null)
						return null;

					keys[i]		=	parts[0];
				}
			}

			return keys;
		}

		/// <summary>
		/// Emits " USE KEYS [k1,k2]" with each key written through KeywordValidator.sv, but only
		/// for a key condition with resolved keys. applyKeyCondition also passes that condition to
		/// js first. Otherwise, applyCondition with a Condition value sends the value to js and
		/// emits no USE KEYS. A null value does nothing.
		/// </summary>
		protected internal void AppendUseKeys(ColumnValue value, bool applyCondition, bool applyKeyCondition)
		{
			if (value == null)
				return;

			ProjectionResolver resolver		=	new ProjectionResolver(this.schemaInfo, this.bucketMetadata);
			resolver.Initialize(this.chf, value);

			ColumnValue source		=	resolver.GetSource();
			bool isKeyCondition		=	resolver.HasPosition() && (source == null || source is Condition);

			string[] keys			=	this.ResolveKeysPaths(resolver);

			if (isKeyCondition && keys != null)
			{
				if (applyKeyCondition)
				{
					this.js((Condition)source);
				}

				this.G.Ti(" USE KEYS [");

				int count			=	0;

				foreach (string key in keys)
				{
					if (count > 0)
						this.G.Ti(",");

					KeywordValidator.sv(key, true, this.G);

					++count;
				}

				this.G.Ti("]");
			}
			else if (applyCondition && value is Condition)
			{
				this.js((Condition)value);
			}
		}

		public override void TranslateSelect(FromClause clause)
		{
			if (clause is FromTableQuery)
			{
				FromTableQuery query	=	(FromTableQuery)clause;

				// The error is recorded, but translation still continues into the base class.
				if (query.y().m() > 1)
				{
					this.RecordError("Implicit joins are not supported when querying without Support Enhanced SQL", query);
				}
			}

			// The base translation runs first. USE KEYS is then added only if OnBeforeFromClause
			// did not already apply it. AppendKeyFilter comes last so it wraps whatever chh holds
			// after everything else.
			base.TranslateSelect(clause);

			// USE KEYS for single-keyspace selects
			if (!this.UseKeysApplied && clause is FromTableQuery && IsSimpleKeyspaceQuery((FromTableQuery)clause))
			{
				this.AppendUseKeys(clause.cQ(), false, true);
			}

			this.AppendKeyFilter();
		}

		/// <summary>
		/// Applies USE KEYS before the FROM clause for simple keyspace queries, applying the key
		/// condition only when nested joins are off. Non-ComparisonException errors are rewrapped
		/// as ComparisonException. UseKeysApplied is set only after success, which stops
		/// TranslateSelect from adding USE KEYS a second time.
		/// </summary>
		protected internal override void OnBeforeFromClause()
		{
			if (this.chf is FromTableQuery && this.IsSimpleKeyspaceQuery((FromTableQuery)this.chf))
			{
				try
				{
					this.AppendUseKeys(this.chf.cQ(), false, !this.UseNestedJoins);
				}
				catch (ComparisonException)
				{
					throw;
				}
				catch (System.Exception error)
				{
					throw new ComparisonException("Couchbase", "Error during USE KEYS processing: " + KeywordValidator.Mq(error));
				}
				
				this.UseKeysApplied = true;
			}
		}

		protected internal override string BuildJoinClause(string c, string S, string p, bool W, bool I)
		{
			// For c "r", S "reviews", p "h" the clause reads " UNNEST <h>.reviews AS <r>", with
			// both aliases passed through QuoteIdentifier.
			return " UNNEST " + CouchbaseContext.QuoteIdentifier(p) + "." + S + " AS " + CouchbaseContext.QuoteIdentifier(c);
		}
		/// <summary>
		/// A column with no flavor parent maps to META(&lt;root alias&gt;).id, where the root entry
		/// is found under the empty key. Otherwise the parent chain is walked upward, collecting
		/// aliases nearest-first. They are then emitted from the last collected to the first, e.g.
		/// CONCAT(META(&lt;root&gt;).id, '$', TOSTRING(UNNEST_POSITION(&lt;a2&gt;)), '$',
		/// TOSTRING(UNNEST_POSITION(&lt;a1&gt;))).
		/// </summary>
		protected internal override string FormatKeyRef(string s)
		{
			string parent = this.schemaInfo.GetFlavorField(s);

			if (KeywordValidator.ji(parent))
			{
				return "META(" + CouchbaseContext.QuoteIdentifier(this.FamilyJoins.C("").C) + ").id";
			}
			else
			{
				ItemList<string> aliases = new ItemList<string>();

				// extract the IDs of the ancestor UNNEST/FROM items
				while (!KeywordValidator.ji(parent))
				{
					aliases.Add(this.FamilyJoins.C(parent).C);
					parent = this.FamilyJoins.C(parent).s;
				}

				QueryBuilder id = new QueryBuilder();

				id.Ti("CONCAT(META(").Ti(CouchbaseContext.QuoteIdentifier(this.FamilyJoins.C("").C)).Ti(").id");

				// process them in LIFO order (the deepest child is the last)
				for (int i = aliases.GetCount() - 1; i >= 0; --i)
				{
					id.Ti(", '").Ti('$').Ti("', TOSTRING(UNNEST_POSITION(")

					  .Ti(CouchbaseContext.QuoteIdentifier(aliases.ItemAt(i)))

					  .Ti("))");
				}

				id.Ti(")");

				return id.ToString();
			}
		}
        protected internal override string FormatValueRef(string O)
        {
            // Without FamilyJoins the value reference is an empty string.
            if (this.FamilyJoins == null)
            {
                return "";
            }

            string parent = this.schemaInfo.GetFlavorField(O);

            return CouchbaseContext.QuoteIdentifier(this.FamilyJoins.C(parent).C);
        }
        protected internal override string FormatBucketName(string name)
        {
			// Builds the keyspace path, skipping scope or collection when KeywordValidator.ji
			// holds for it. E.g. "travel", "inventory", "airline" give
			// <travel>.<inventory>.<airline>, and a bucket alone gives <travel>.
			string bucket = this.schemaInfo.GetDataverseName(name),
				scope = this.schemaInfo.GetScopeName(name),
				collection = this.schemaInfo.GetCollectionName(name);

			string result = CouchbaseContext.QuoteIdentifier(bucket);

			if (!KeywordValidator.ji(scope))
				result = result + "." + CouchbaseContext.QuoteIdentifier(scope);

			if (!KeywordValidator.ji(collection))
				result = result + "." + CouchbaseContext.QuoteIdentifier(collection);

			return result;
        }

        protected internal override void BuildFromClause()
        {
            // After the base FROM clause, the root table is the first FamilyAnalysis.r() entry
            // accepted by FamilyAnalysis.A, or else one built from t() and B(). It joins
            // KeyspaceTerms only when its type name is non-empty.
            base.BuildFromClause();

            TableReference root = null;

            using (StringEnumerator<TableReference> tables = this.FamilyAnalysis.r().GetIterator())
            {
                while (tables.MoveNext())
                {
                    TableReference table = tables.Current;

                    if (this.FamilyAnalysis.A(table))
                    {
                        root = table;

                        break;
                    }
                }
            }

            if (root == null)
                root = TableReference.A(this.FamilyAnalysis.t()).L(this.FamilyAnalysis.B()).N();

            string typeName = this.GetTypeName(root);

            if (!typeName.Equals(""))
            {
                this.KeyspaceTerms.Add(root);
            }
        }

        /// <summary>
        /// Maps function name parts to N1QL form. "f" and "default.f" both become
        /// default:&lt;f&gt;, "b.s.f" becomes default:&lt;b&gt;.&lt;s&gt;.&lt;f&gt;, and a two-part
        /// name not starting with "default" or more than three parts throws ComparisonException.
        /// </summary>
        protected internal override string ExpandDocumentColumns(string[] U)
        {
            if (U.Length == 2 && !KeywordValidator.tw(U[0], "default"))
            {
                throw new ComparisonException("Couchbase", "Global user-defined function names must be of the form `function` or `default" + this.EnhancedSqlMarker + "function`");
            }
            else if (U.Length > 3)
            {
                throw new ComparisonException("Couchbase", "Scoped user-defined function names must be of the form `bucket" + this.EnhancedSqlMarker + "scope" + this.EnhancedSqlMarker + "function`");
            }

            string name;

            if (U.Length == 1)
            {
                name = "default:" + CouchbaseContext.QuoteIdentifier(U[0]);
            }
            else if (U.Length == 2)
            {
                name = "default:" + CouchbaseContext.QuoteIdentifier(U[1]);
            }
            else
            {
                name = "default:" + CouchbaseContext.QuoteIdentifier(U[0]) + "." + CouchbaseContext.QuoteIdentifier(U[1]) + "." + CouchbaseContext.QuoteIdentifier(U[2]);
            }

            return name;
        }

        /// <summary>
        /// True only when s is a ColumnBinding whose resolved table matches d by S(), metadata
        /// exists for d, and IsKeyColumn accepts the bound column.
        /// </summary>
        private bool IsPrimaryKeyColumn(TableReference d, ColumnValue s)
        {
            if (s is ColumnBinding)
            {
                var binding = (ColumnBinding)s;

                TableReference table = this.ResolveTable(binding.cf());

				if (!table.S().Equals(d.S()))
				{
					return false;
				}

                ColumnInfo2 columns = this.GetTableMetadata(d);

                if (columns == null)
                {
                    return false;
                }

                ColumnDefinition column = columns.F(binding.y());

                return CouchbaseContext.IsKeyColumn(column);
            }

            return false;
        }

        protected internal override string BuildTableSource(TableReference O)
        {
            // Plain tables with y(), B() and r() all null and a non-empty type name are recorded,
            // so AppendKeyFilter later adds their type term.
            if (O.y() == null && O.B() == null && O.r() == null)
            {
                string typeName = this.GetTypeName(O);

                if (!typeName.Equals(""))
                {
                    this.KeyspaceTerms.Add(O);
                }
            }

            return base.BuildTableSource(O);
        }

        public override string BuildJoinPart(JoinClause O)
        {
			// Each unsupported join shape records an error and returns "", so translation goes on
			// and every error is collected instead of stopping at the first.
			Condition condition		=	O.E();

			if (!(condition is EqualityCriteria))
			{
				this.RecordError("Non-trivial join conditions are not supported when querying without Support Enhanced SQL", O);

				return "";
			}

			EqualityCriteria criteria		=	(EqualityCriteria)condition;

			TableReference table		=	O.j();

			if (table.Li() || table.LF() || table.LK())
			{
				this.RecordError("Joins on complex tables are not supported when querying without Support Enhanced SQL", O);

				return "";
			}

			if (criteria.m() != ComparisonOperator.Equal)
			{
				this.RecordError("Joins can only have equality conditions when querying without Support Enhanced SQL", O);

				return "";
			}

			ColumnValue left = criteria.k();
			ColumnValue right = criteria.o();
			// keyValue is the side opposite the joined table's key column. For t.key = o.ref it is
			// o.ref, giving ON KEYS with that expression.
			ColumnValue keyValue = null;
			
			if (this.IsPrimaryKeyColumn(table, left))
			{
				keyValue = right;
			}
			else if (this.IsPrimaryKeyColumn(table, right))
			{
				keyValue = left;
			}

			if (keyValue == null)
			{
				if (criteria.m() != ComparisonOperator.Equal)
				{
					this.RecordError("Joins not involving a primary key are not supported when querying without Support Enhanced SQL", O);

					return "";
				}
			}

			// The result is " <join keyword> <table source>" followed by " ON KEYS <value>" or,
			// when neither side is the key column, " ON <predicate>". BuildTableSource also
			// records the joined keyspace here.
			QueryBuilder join				=	new QueryBuilder();

			join.Ti(" ").Ti(O.o());
			join.Ti(" ").Ti(this.BuildTableSource(table));

			if (keyValue != null)
			{
				join.Ti(" ON KEYS ").Ti(this.su(keyValue));
			}
			else
			{
				join.Ti(" ON ").Ti(this.BuildPredicate(O.E()));
			}

			return join.ToString();
        }

		/// <summary>
		/// Ignores the node and delegates to the string overload, which also ignores its argument.
		/// </summary>
		public override QueryExpression CreateStatement(IQueryNode O)
		{
			QueryExpression _				=	this.CreateStatement("");

			return _;
		}
		public override QueryExpression CreateStatement(string A)
		{
			// Each statement receives a separate builder copy carrying this builder's state.
			QueryExpression statement		=	new N1qlStatement();

			statement.A(this.GetCollectedErrors());

			return statement;
		}

		protected internal void CopyStateTo(N1qlQueryBuilder s)
		{
			base.CopyStateTo(s);

			s.RequireKeyspaces				=	this.RequireKeyspaces;
		}

		/// <summary>
		/// The copy shares che, bucketMetadata and schemaInfo. CopyStateTo copies the base state
		/// and RequireKeyspaces. KeyspaceTerms and UseKeysApplied start fresh in the copy.
		/// </summary>
		protected internal N1qlQueryBuilder GetCollectedErrors()
		{
			N1qlQueryBuilder copy		=	new N1qlQueryBuilder(this.che, this.bucketMetadata, this.schemaInfo);
			
			this.CopyStateTo(copy);

			return copy;
		}

		/// <summary>
		/// Keyspaces needing a type term, filled by BuildTableSource and BuildFromClause and read
		/// by AppendKeyFilter.
		/// </summary>
		protected internal ItemList<TableReference>	KeyspaceTerms;
		protected internal bool						UseKeysApplied;
		protected internal bool						RequireKeyspaces;
	}
}
