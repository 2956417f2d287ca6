/*
 * Turns a table name plus lists of key and value columns into one SQL change statement, picking
 * delete, insert, upsert or update from which lists are filled and from the Upsert flag. Each
 * build path creates a statement tree and binds every value as a parameter: it appends an entry
 * named "_n" to Parameters and refers to it as "@_n", where n is the Parameters count at that
 * moment. Entries already in Parameters therefore offset the numbering, and a second Build call
 * appends further parameters. The tree is then rendered to text by a CodeContext.
 */
using EvdeFen.Sql;


namespace QueryRewriting
{
    internal class ChangeStatementBuilder
    {
        public string Catalog = "";
        public string Schema = "";
        public string Table = "";

        /// <summary>
        /// Keys supply the WHERE equalities, Values supply the columns being assigned or inserted,
        /// and Parameters collects the bound values in placeholder order.
        /// </summary>
        public ValueList<ColumnValue> Keys = new ValueList<ColumnValue>();
        public ValueList<ColumnValue> Values = new ValueList<ColumnValue>();
        public ValueList<ColumnValue> Parameters = new ValueList<ColumnValue>();

        /// <summary>
        /// When set, the insert path is taken even if keys exist, and an UpsertStatement is
        /// produced instead of a plain insert.
        /// </summary>
        public bool Upsert = false;
        /// <summary>
        /// When set, the target is built from Catalog, Schema and Table separately, with empty
        /// parts passed as null; otherwise only Table is given to MappingSpec.Parse.
        /// </summary>
        public bool UseQualifiedName = false;

        public string Build()
        {
            string sql = Build(null);
            return sql;
        }

        public string Build(CodeContext a)
        {
            if (Values.Size() == 0 && Keys.Size() == 0)
            {
                throw CacheErrorFactory.Create(ErrorCode.InvalidArgument, "Unable to execute command: either 'after' or 'before' must be present.");
            }

            DbObject statement;

            if (Values.Size() == 0)
            {
                statement = BuildDelete();
            }
            else if (Upsert == true || Keys.Size() == 0)
            {
                statement = BuildInsert();
            }
            else
            {
                statement = BuildUpdate();
            }

            if (a == null)
            {
                a = CodeContext.GetDefault();
            }

            string sql = a.Format(statement);
            return sql;
        }

        private DbObject BuildUpdate()
        {
            MappingSpec target;
            ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();
            foreach (ColumnValue value in Values)
            {
                string newValue = value.Value;
                bool unchanged = false;
                foreach (ColumnValue key in Keys)
                {
                    // Names and values are compared with exact string equality before Unquote, so
                    // a quoted "id" and a bare id count as different columns.
                    if (key.Name.Equals(value.Name) && key.Value.Equals(newValue))
                    {
                        unchanged = true;
                        break;
                    }
                }
                if (unchanged == true)
                {
                    continue;
                }

                // The index is read before the Add, so the placeholder and the parameter name
                // always carry the same number.
                int x = Parameters.Size();
                columns.Add(new NamedExpression(Unquote(value.Name), new RowMatch("@_" + x)));
                Parameters.Add(new ColumnValue("_" + x, Unquote(value.Value), value.DataType));
            }

            if (UseQualifiedName == true)
            {
                string tableName = StringUtil.IsNullOrEmpty(Table) ? null : Table;
                target = MappingSpec.Create(StringUtil.IsNullOrEmpty(Catalog) ? null : Catalog, StringUtil.IsNullOrEmpty(Schema) ? null : Schema, tableName).Normalize();
            }
            else
            {
                target = MappingSpec.Parse(Table).Normalize();
            }

            QueryBlock statement = new QueryBlock((SqlDialect)null);
            statement.SetIdentifier(target);
            statement.AddRelation(BuildWhere());
            statement.ApplyColumns(columns);

            return statement;
        }

        /// <summary>
        /// Every value is bound with no key filtering, and Keys are never read on this path.
        /// </summary>
        private DbObject BuildInsert()
        {
            MappingSpec target;
            ColumnCollection<NamedReference> columns = new ColumnCollection<NamedReference>();
            foreach (ColumnValue value in Values)
            {
                int x = Parameters.Size();
                columns.Add(new NamedExpression(Unquote(value.Name), new RowMatch("@_" + x)));
                Parameters.Add(new ColumnValue("_" + x, Unquote(value.Value), value.DataType));
            }

            if (UseQualifiedName == true)
            {
                string tableName = StringUtil.IsNullOrEmpty(Table) ? null : Table;
                target = MappingSpec.Create(StringUtil.IsNullOrEmpty(Catalog) ? null : Catalog, StringUtil.IsNullOrEmpty(Schema) ? null : Schema, tableName).Normalize();
            }
            else
            {
                target = MappingSpec.Parse(Table).Normalize();
            }

            DbObject statement;
            if (Upsert == true)
            {
                statement = new UpsertStatement((SqlDialect)null);
            }
            else
            {
                statement = new PlainInsertStatement((SqlDialect)null);
            }
            statement.SetIdentifier(target);
            statement.ApplyColumns(columns);

            return statement;
        }

        /// <summary>
        /// Strips a surrounding pair of double quotes only when the string is longer than two
        /// characters and both starts and ends with one. A two-character "" is returned unchanged,
        /// and a null argument fails at a.Length.
        /// </summary>
        protected internal static string Unquote(string a)
        {
            string result;
            if (a.Length > 2 && a.StartsWith("\"") && a.EndsWith("\""))
            {
                result = StringSlice.Substring(a, 1, a.Length - 1);
            }
            else
            {
                result = a;
            }

            return result;
        }

        /// <summary>
        /// A delete has no column list, only the key condition. Build reaches this method only when
        /// Keys is non-empty.
        /// </summary>
        private DbObject BuildDelete()
        {
            MappingSpec target;
            DeleteStatement3 statement = new DeleteStatement3((SqlDialect)null);
            if (UseQualifiedName == true)
            {
                string tableName = StringUtil.IsNullOrEmpty(Table) ? null : Table;
                target = MappingSpec.Create(StringUtil.IsNullOrEmpty(Catalog) ? null : Catalog, StringUtil.IsNullOrEmpty(Schema) ? null : Schema, tableName).Normalize();
            }
            else
            {
                target = MappingSpec.Parse(Table).Normalize();
            }

            statement.SetIdentifier(target);
            statement.AddRelation(BuildWhere());

            return statement;
        }

        private TableRef BuildWhere()
        {
            TableRef condition = null;
            foreach (ColumnValue key in Keys)
            {
                int x = Parameters.Size();
                if (condition == null)
                {
                    condition = new ComparisonExpression(new NamedExpression(Unquote(key.Name)), ComparisonOp.Equal, new RowMatch("@_" + x));
                }
                else
                {
                    // append
                    condition = new LogicalExpression(condition, LogicalOperator.And, new ComparisonExpression(new NamedExpression(Unquote(key.Name)), ComparisonOp.Equal, new RowMatch("@_" + x)));
                }

                Parameters.Add(new ColumnValue("_" + x, Unquote(key.Value), key.DataType));
            }
            return condition;
        }
    }
}
