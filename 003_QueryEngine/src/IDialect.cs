/*
 * Keeps a static registry of dialect prototypes keyed by upper-cased name, and gives each dialect
 * instance its own SqlWriter, to which every Write and ToSql method forwards. Lookups never hand
 * out a registered prototype itself: GetDialect calls CreateInstance on it, so each caller gets a
 * fresh writer and fresh quoting settings. A dialect built with a connection takes its identifier
 * format from that connection's context, while the registered prototypes are built without one and
 * set their own format in their constructors. ForConnection skips the registry and builds a
 * GenericDialect.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// 功能: 定义SQL语法基本结构的类
    /// 描述: 保存已注册的方言，并通过 SqlWriter 生成SQL。具体方言需扩展这个类，并实现 {@link #GetDialectName()}、{@link #CreateInstance()}。
    /// </summary>
    internal abstract class IDialect
    {
        /// <summary>
        /// Database connection denoted by a value constant for the current object
        /// instance.
        /// </summary>
        protected IQueryTranslator connection;

        /// Escaping mechanism.
        protected SqlWriter writer;

        /// <summary>
        /// The static constructor fills it with the Sqlite and MySQL prototypes before any lookup
        /// can run; Register may add more later.
        /// </summary>
        private static  TypedHashtable<string,IDialect> dialects;

        static IDialect() 
        {
            dialects = new TypedHashtable<string, IDialect>();
            Register(new SqliteDialect());
            Register(new MySqlDialect2());
        }

        /// <summary>
        /// Constructs a Sql with a default database connection constant.
        /// </summary>
        protected IDialect(IQueryTranslator connection)
        {
            // The writer is created before the connection is stored. A subclass constructor runs
            // after this one, so it can replace the format chosen here.
            writer = new SqlWriter(this);
            this.connection = connection;
            if (null != this.connection)
            {
                // The context is applied only when the connection returns one; otherwise the
                // writer keeps its default format.
                if (null != this.connection.CreateContext())
                    writer.SetIdentifierFormat(this.connection.CreateContext());
            }
        } 

        /// <summary>
        /// Provides a short identifier for the sql derivative... i.e. "Sqlite"
        /// </summary>
        /// <returns></returns>
        public virtual String GetDialectName() {
		
			String name = "Sqlite";
			return name;
		}

        /// <summary>
        /// 将SQL根据 的方言类型添加到容器中
        /// </summary>
        /// <param name="dialect"></param>
        public static void Register(IDialect dialect ) 
        {
            if( null  != dialect) 
            {
				// The key is the dialect's own name, upper-cased, so a second dialect whose name
				// differs only in case is stored under the same key as the first.
				String key = dialect.GetDialectName().ToUpper();
				dialects.Set(key,dialect);
            }
        }

        public static IDialect GetDefault() {
			IDialect dialect = GetDialect("Sqlite") ;
			return  dialect ;
		}
        /// <summary>
        /// 从容器中获得 返回克隆体
        /// </summary>
        /// <param name="name"></param>
        public static IDialect GetDialect(String name  ) {

			// A null name becomes an empty key, which matches no registration and so takes the
			// fallback below. For example, "mysql" becomes "MYSQL" and finds the prototype
			// registered as "MySQL".
			String key = name!=null? name.ToUpper():"";
			IDialect dialect =null;
            if (dialects.ContainsKey(key)) 
            {
				IDialect registered = dialects.Get(key);
				// This is a new instance built from the prototype, so the caller's writer state is
				// not shared with other callers.
				dialect = registered.CreateInstance();
			}else{
                //默认 
                dialect = GetDialect("Sqlite");
            }
			return  dialect ;
		}

        public static IDialect ForConnection( IQueryTranslator connection) 
        {
            if( null == connection) 
            {
                // A missing connection is replaced by the parse context from CacheQuery before the
                // GenericDialect is built.
                connection =CacheQuery.GetParseContext();
            }
            GenericDialect dialect = new  GenericDialect(connection);
            return dialect;
        }

        /// <summary>
        /// Constructs and returns a copy of this current Sql object.
        /// </summary>
        /// <returns></returns>
        public abstract IDialect CreateInstance();

        /// <summary>
        /// 添加表
        /// </summary>
        /// <param name="tables"></param>
        public void WriteTableList(ExpressionList<TableReference2> tables)
        {
            writer.WriteTableList(tables);
        }

        public void WriteStatement(ISqlExpression statement)
        {
            writer.WriteStatement(statement);
        }

        public void WriteIndex(CreateTableStatement statement)
        {
            writer.WriteIndex(statement);
        }

        public void WriteView(UpdateStatement statement)
        {
            writer.WriteView(statement);
        }

        public void WriteReference(IQueryTarget target)
        {
            writer.WriteReference(target);
        }

        public void WriteConstraint(Condition condition)
        {
            writer.WriteConstraint(condition);
        }

        public void WriteColumnDefs(ExpressionList<NamedExpression> columns)
        {
            writer.WriteColumnDefs(columns);
        }

        public void WriteColumnNames(ExpressionList<NamedExpression> columns)
        {
            writer.WriteColumnNames(columns);
        }

        public void WriteAlterItems(ExpressionList<ColumnDefinition> items)
        {
            writer.WriteAlterItems(items);
        }

        public void WriteColumnList(ExpressionList<NamedExpression> columns)
        {
            writer.WriteColumnList(columns);
        }

        public void WriteTable(TableReference2 table)
        {
            writer.WriteTable(table);
        }

        public void SetIdentifierFormat(Quoter quoter)
        {
            writer.SetIdentifierFormat(quoter);
        }

        public string ColumnsToSql(ExpressionList<NamedExpression> columns)
        {
            string sql = writer.ColumnsToSql(columns);
            return sql;
        }

        public string ConstraintToSql(Condition condition)
        {
            string sql = writer.ConstraintToSql(condition);
            return sql;
        }

        public string ParameterToSql(SqlExpression expression)
        {
            string sql = writer.ParameterToSql(expression);
            return sql;
        }

        public string TableToSql(TableReference2 table)
        {
            string sql = writer.TableToSql(table);
            return sql;
        }

        public string ClausesToSql(ExpressionList<IOrderItem> clauses)
        {
            string sql = writer.ClausesToSql(clauses);
            return sql;
        }

        public string ParametersToSql(ExpressionList<SqlExpression> parameters)
        {
            string sql = writer.ParametersToSql(parameters);
            return sql;
        }

        /// <summary>
        /// The Write methods return nothing, so this is where the text they produced on this
        /// instance's writer is read back.
        /// </summary>
        public string GetSql()
        {
            string sql = writer.GetSql();
            return sql;
        }

        public string StatementToSql(ISqlExpression statement) {
			
			string sql = writer.StatementToSql(statement);
			return sql;
		}

        public IQueryTranslator GetConnection()
        {
            return connection;
        }
    }
}
