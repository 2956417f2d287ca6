using System;
using System.Collections.Generic;

namespace DataProvider.Metadata
{
    /// <summary>
    ///  Schema reader for meta data.
    /// </summary>
    internal abstract class SchemaProviderBase {
        // {{begin field

        /// <summary>
        /// Database version.
        /// </summary>
        protected internal readonly string VersionValue;

        /// <summary>
        /// Driver Edition.
        /// </summary>
        protected internal readonly string EditionValue;

        /// <summary>
        /// Connection session instance.
        /// </summary>
        protected internal ConnectionContext Info;

        /// <summary>
        /// Schema definition.
        /// </summary>
        protected internal ColumnList<ColumnDefinition> Columns;

        /// <summary>
        /// Empty filter command statement.
        /// </summary>
        protected internal SimpleQueryBuilder FilterBuilder;

        /// <summary>
        /// Select over the Columns definition, used by CreateTableQuery; built once in Initialize.
        /// </summary>
        protected internal TableSelectBuilder TableBuilder;

        /// <summary>
        /// Maximum age of a cached row, in the same units as the timestamp that CheckCacheExpiry
        /// compares; zero or less turns the check off.
        /// </summary>
        protected internal long CacheLifetime;

        // end field}}

        // {{begin constructor

        /// <summary>
        /// Constructor
        /// </summary>
        protected internal SchemaProviderBase() {
            // Version and Edition are read once per provider and then written into every row this
            // provider produces.
            this.VersionValue = DriverMetadata.AdoProvider("Version");
            this.EditionValue = DriverMetadata.AdoProvider("Edition");
        }
        /// <summary>
        /// Takes effect on the next CheckCacheExpiry call; zero or a negative value disables
        /// expiry.
        /// </summary>
        public void SetCacheLifetime(long a) {
            CacheLifetime = a;
        }

        // end constructor}}

        // {{begin method

        /// <summary>
        /// Get connection instance.
        /// </summary>
        /// <returns>Return connection instance.</returns>
        public ConnectionContext GetSchemaInfo() {
            ConnectionContext a = Info;

            return a;
        }

        /// <summary>
        /// Return a query over the table builder without parameters.
        /// </summary>
        /// <returns>Return the query.</returns>
        public SchemaQuery CreateTableQuery() {
            // The parameter collection is empty, so the query can hold no parameter placeholders.
            SchemaQuery query = new SchemaQuery(new RowsetSource(TableBuilder), new ParameterCollection());
            return query;
        }

        /// <summary>
        /// Return a query over the filter builder without parameters.
        /// </summary>
        /// <returns>Return the query.</returns>
        public SchemaQuery CreateFilterQuery() {
            SchemaQuery query = new SchemaQuery(new RowsetSource(FilterBuilder), new ParameterCollection());
            return query;
        }

        /// <summary>
        /// Construct a SQL select which can replace the SQL select statement set last time.
        /// </summary>
        protected internal QueryBuilder BuildSelect(string[] columnNames, string[] columns, object[] values, string[] orders) {
            // A fresh builder is used on each call, so the templates built by different subclasses
            // share no state.
            QueryBuilder b = new QueryBuilder(null);
            b.pH(this.Info);

            // build column name list.
            ColumnList<IColumnExpr> n = new ColumnList<IColumnExpr>(columnNames.Length);
            int i = 0;
            // Every entry in columnNames becomes a select-list column, in the order given; an
            // empty array yields an empty select list.
            while (i < columnNames.Length) {
                n.Add(new ColumnRef(columnNames[i]));
                i++;
            }
            b.pe(n);

            // {{begin optional WHERE clause

            // build WHERE search condition.
            if (columns != null && columns.Length > 0) {
                ConditionList<Condition> conditions = new ConditionList<Condition>();
                i = 0;
                while (i < columns.Length) {
                    // column value.
                    object N = values[i];
                    if (N is string) {
                        conditions.Add(new ComparisonCondition(new ColumnRef(columns[i]), ComparisonOperator.Equal, new Udp(ParameterKind.String, (string) N)));
                    } else if (N is IExpression) {
                        conditions.Add(new ComparisonCondition(new ColumnRef(columns[i]), ComparisonOperator.Equal, (IExpression) N));
                    }// end if-else
                    i++;
                }// end while
                // All conditions are ANDed together, so a row must match every column given.
                b.pY(SqlTypeHelpers.CombineJoins((IList<Condition>) conditions, LogicalOperator.And));
            }// end if

            // sort columns.
            if (orders != null && orders.Length > 0) {
                ColumnList<OrderClause> sorts = new ColumnList<OrderClause>();
                i = 0;
                while (i < orders.Length) {
                    sorts.Add(new OrderClause(new ColumnRef(orders[i]), SortDirection.Ascending, false, false));
                    i++;
                }
                b.pp(sorts);
            }

            // end optional WHERE clause}}

            QueryBuilder query = b;

            return query;
        }

        /// <summary>
        /// Construct a select command with an optional WHERE search condition
        /// built from the specified columns and values.
        /// </summary>
        protected internal SimpleQueryBuilder BuildFilter(string[] columns, object[] values) {
            SimpleQueryBuilder command = new SimpleQueryBuilder(null);
            command.pH(this.Info);

            // {{begin optional WHERE clause

            // build WHERE search condition.
            if (columns != null && columns.Length > 0) {
                ConditionList<Condition> b = new ConditionList<Condition>();
                int i = 0;
                while (i < columns.Length) {
                    // column value.
                    object N = values[i];
                    if (N is string) {
                        b.Add(new ComparisonCondition(new ColumnRef(columns[i]), ComparisonOperator.Equal, new Udp(ParameterKind.String, (string) N)));
                    } else if (N is IExpression) {
                        b.Add(new ComparisonCondition(new ColumnRef(columns[i]), ComparisonOperator.Equal, (IExpression) N));
                    }// end if-else
                    i++;
                }// end while
                command.pY(SqlTypeHelpers.CombineJoins((IList<Condition>) b, LogicalOperator.And));
            }// end if

            // end optional WHERE clause}}     

            SimpleQueryBuilder statement = command;

            return statement;
        }

        /// <summary>
        /// Construct a select whose columns are bound to the specified values.
        /// </summary>
        protected internal QueryTemplate BuildColumnSelect(string[] columnNames, object[] values) {
            QueryTemplate command = new QueryTemplate(null);
            command.pH(this.Info);

            // construct column list
            ColumnList<IColumnExpr> n = new ColumnList<IColumnExpr>(columnNames.Length);
            int i = 0;
            while (i < columnNames.Length) {
                object N = values[i];
                if (N == null) {
                    // A null value becomes an explicit null literal, so the column stays in the
                    // list.
                    n.Add(new ColumnRef(columnNames[i], new Udp(DbValue.NullValue())));
                } else {
                    // Values other than a string, a Udp or null leave out their column, which
                    // shifts the position of every later column.
                    if (N is string) {
                        n.Add(new ColumnRef(columnNames[i], new Udp(ParameterKind.String, (string) N)));
                    } else if (N is Udp) {
                        n.Add(new ColumnRef(columnNames[i], (Udp) N));
                    }// end if-else
                }// end if-else
                i++;
            }// end while
            command.pe(n);

            QueryTemplate statement = command;

            return statement;
        }

        /// <summary>
        /// Return a SchemaColumn instance with specified name, data type and length.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="typeName">Column data type name</param>
        /// <param name="length">Column data type length</param>
        /// <returns>Return instance of SchemaColumn.</returns>
        protected internal ColumnDefinition CreateColumn(string name, string typeName, string length) {
            ColumnDefinition a = new ColumnDefinition();
            a.r = name;
            a.u = typeName;
            a.k = length;
            ColumnDefinition column = a;

            return column;
        }

        /// <summary>
        /// Fetch a string from data source. If the string value from reader is null, 
        /// 'nullString' will be returned instead of null.
        /// </summary>
        protected internal string ReadString(RecordReader result, int n, string nullString) {
            // get value from specified column with index.
            object cell = result.vU(n, 16);
            string a = (cell == (object) System.DBNull.Value) ? null : (string) cell;
            // Column type code 16 is the one this file uses to read strings.
            string b;
            // get actual value.
            if (a == null) {
                b = nullString;
            } else {
                b = a;
            }// end if-else
            string value = b;

            return value;
        }

        /// <summary>
        /// Fetch a boolean value from data source. If Boolean value is null, 
        /// <i>nullValue</i> will be returned instead of null.
        /// </summary>
        protected internal bool ReadBool(RecordReader result, int n, bool nullValue) {
            // get value from specified column with index.
            object value = result.vU(n, 3);
            bool b;
            // get actual value.
            if (value == null || value == (object) System.DBNull.Value) {
                b = nullValue;
            } else {
                b = (bool) value;
            }// end if-else
            bool boolean = b;

            return boolean;
        }

        /// <summary>
        /// Fetch an integer value from data source. If integer value is null, 
        /// <i>nullValue</i> will be returned instead of null.
        /// </summary>
        protected internal int ReadInt(RecordReader result, int n, int nullValue) {
            // get value from specified column with index.
            object value = result.vU(n, 11);
            int i;
            // get actual value.
            if (value == null || value == (object) System.DBNull.Value) {
                i = nullValue;
            } else {
                // The unboxing cast throws if the provider returns anything other than a boxed
                // int.
                i = (int) value;
            }// end if-else
            int num = i;

            return num;
        }

        /// <summary>
        /// Check if the metadata cache expired!
        /// </summary>
        protected internal void CheckCacheExpiry(object newValue) {
            // With a lifetime of zero or less, cached rows never expire.
            if (this.CacheLifetime <= 0L) return;
            
            // Values that are not a TimedObject, including null, pass without any check.
            if (newValue is TimedObject) {
                long temp = TimedObject.l().bA();

                // valid between the last time and the maximum time expiration.
                if (((TimedObject)newValue).bA() + this.CacheLifetime < temp) {
                    throw new CacheExpiredException("DbMetadataStorage", "Cache is expired.");
                }// end if
            }// end if
        }

        /// <summary>
        /// Extract the parameters which are referenced by the WHERE search
        /// condition of the statement.
        /// </summary>
        protected internal ParameterCollection BuildParameterList(IRowsetSource stmt, ParameterCollection prms) {
            ParameterCollection a, b;
            // With no statement or no WHERE clause there is nothing to bind, so the result is an
            // empty list.
            if (stmt == null || stmt.LC() == null) {
                // empty parameter list.
                b = new ParameterCollection(0);
            } else {
                a = new ParameterCollection();
                // Only parameters that the WHERE tree actually references are kept, in the order
                // they appear in the tree.
                CollectMatchingParameters((IExpression) stmt.LC(), prms, a);
                b = a;
            }// end if-else

            return b;
        }

        /// <summary>
        /// Collect the parameters which are referenced by the expression.
        /// </summary>
        protected internal void CollectMatchingParameters(IExpression expr, ParameterCollection prms, ParameterCollection list) {
            // Binary expressions are walked left then right, which keeps the parameter order the
            // same as the text order.
            if (expr is BinaryExpression) {

                BinaryExpression f = (BinaryExpression) expr;

                IExpression cl = f.r();
                CollectMatchingParameters(cl, prms, list);

                IExpression cr = f.S();
                CollectMatchingParameters(cr, prms, list);

            } else if (expr is ComparisonCondition) {

                ComparisonCondition e22 = (ComparisonCondition) expr;

                if (e22.E() is Udp) {

                    Udp e = (Udp) e22.E();

                    string name = e.GetName();
                    // A leading '@' is stripped unless the validator accepts the name as it is, so
                    // "@CatalogName" matches the entry "CatalogName". An empty name would throw
                    // here.
                    name = KeywordValidator.Xp(name) ? name : name[0] == '@' ? StringUtil2.A(name, 1) : name;

                    int i = 0;
                    while (i < prms.F()) {
                        if (KeywordValidator.Mh(name, prms.S(i).V())) {
                            // Only the first matching entry is taken; a placeholder that matches
                            // no entry is skipped silently.
                            list.Add(prms.S(i)); break;
                        }// end if
                        i++;
                    }// end inner while loop

                } else if (e22.E() is ExpressionList) {

                    ExpressionList e = (ExpressionList) e22.E();

                    IExpression[] n = e.t();
                    int i = 0;
                    while (i < n.Length) {
                        if (n[i] is Udp) {

                            Udp e3 = (Udp) n[i];

                            string name = e3.GetName();
                            // The same name normalization as for a single placeholder, applied to
                            // each member of the list.
                            name = KeywordValidator.Xp(name) ? name : name[0] == '@' ? StringUtil2.A(name, 1) : name;
                            int j = 0;
                            while (j < prms.F()) {
                                if (KeywordValidator.Mh(name, prms.S(j).V())) {
                                    list.Add(prms.S(j)); break;
                                }// end if
                                j++;
                            }// end inner while loop

                        }// end if
                        i++;
                    }// end for

                }// end if-else

            }// end if-else
        }

        /// <summary>
        /// Init the schema definition and command statement.
        /// </summary>
        protected void Initialize(ConnectionContext session, int reserved) {
            // set connection session!
            this.Info = session;

            // {{begin definition

            // schema instance
            Columns = new ColumnList<ColumnDefinition>(reserved);

            // Columns must be set before this call, because the table builder captures that list.
            cbsInit();

            // }}end definition
        }

        private void cbsInit() {
            TableBuilder = this.CreateTableBuilder();

            // {{begin command statement

            // empty statement.
            FilterBuilder = this.CreateFilterBuilder();

            // }}end command statement
        }

        private TableSelectBuilder CreateTableBuilder() {
            TableSelectBuilder b = new TableSelectBuilder(null);
            b.pH(this.Info);
            TableSelectBuilder command = b;
            // The builder holds the Columns list itself, so columns that the subclass adds after
            // Initialize are still included.
            b.N(this.Columns);
            return command;
        }

        private SimpleQueryBuilder CreateFilterBuilder() {
            SimpleQueryBuilder b = new SimpleQueryBuilder(null);
            b.pH(this.Info);
            SimpleQueryBuilder command = b;
            return command;
        }

        // end method}}
    }
}
