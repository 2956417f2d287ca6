namespace QueryEngine
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal class ColumnMapBuilder
    {
        private ColumnOptions columnMap = new ColumnOptions();
        private ConnectionBase connection;
        private CacheQuery statement;
        private int mappedIndex;

        public ColumnMapBuilder(ConnectionBase a)
        {
            this.connection = a;
        }

        /// <summary>
        /// Builds the field-to-value map for an insert or update. Command type 4, or a statement
        /// for which f() is true, maps parameters directly by name instead of parsing the SQL.
        /// </summary>
        public ColumnOptions BuildColumnMap(CacheQuery a, int b, ResultList<QueryParameter> d)
        {
            this.statement = a;
            this.mappedIndex = 1;
            this.columnMap = new ColumnOptions();
            // statementKind 0 means no select-list columns are mapped; only the WHERE comparisons
            // are.
            int statementKind = 0;
            if ((b != 4) && !this.statement.f())
            {
                if (this.statement.y() == (QueryOperator)0)
                {
                    throw ErrorFactory.w("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
                }
                if (this.statement.y() == (QueryOperator)6)
                {
                    statementKind = 2;
                }
                else if ((this.statement.y() == (QueryOperator)4) || (this.statement.y() == (QueryOperator)5))
                {
                    statementKind = 1;
                }
                else if (this.statement.y() == (QueryOperator)3)
                {
                    statementKind = 3;
                }
                else if (this.statement.y() == (QueryOperator)11)
                {
                    statementKind = 4;
                }
                if (this.statement.T() != null)
                {
                    this.AddStatementColumns(this.columnMap, this.statement.T(), d, statementKind);
                }
            }
            else
            {
                this.columnMap = this.BuildColumnMapFrom(d);
            }
            return this.columnMap;
        }

        private void AddStatementColumns(ColumnOptions a, ISqlExpression b, ResultList<QueryParameter> d, int e)
        {
            // An INSERT ... SELECT, an UPDATE with a source query, or a DELETE with a WHERE clause
            // adds no columns at all.
            if (((b is InsertStatement) && (((InsertStatement) b).M() != null)) || ((b is UpdateStatement) && (((UpdateStatement) b).GetSourceQuery() != null)) || ((b is DeleteStatement) && (((DeleteStatement) b).GetWhere() != null)))
            {
                return;
            }
            if ((b.Qg() != null) && (e != 0))
            {
                using (ListEnumerator<NamedExpression> items = b.Qg().T())
                {
                    while (items.MoveNext())
                    {
                        NamedExpression ekn = items.Current;
                        if (ekn is CommandType)
                        {
                            this.AddColumn(a, (CommandType) ekn, null, d, true);
                        }
                    }
                }
            }
            if (b.QV() != null)
            {
                this.AddConditionColumns(a, b.QV(), d);
            }
        }

        private void AddConditionColumns(ColumnOptions a, SqlExpression b, ResultList<QueryParameter> d)
        {
            if (b is NotCondition)
            {
                this.AddConditionColumns(a, ((NotCondition) b).GetOperand(), d);
            }
            else if (b is ComparisonCondition)
            {
                // Only comparisons with the column on the left side are mapped. The right side
                // supplies the value.
                if (((ComparisonCondition) b).Left() is CommandType)
                {
                    this.AddColumn(a, (CommandType) ((ComparisonCondition) b).Left(), ((ComparisonCondition) b).Right(), d, false);
                }
            }
            else if (b is LogicalCondition)
            {
                this.AddConditionColumns(a, ((LogicalCondition) b).Left(), d);
                this.AddConditionColumns(a, ((LogicalCondition) b).Right(), d);
            }
        }

        private void AddColumn(ColumnOptions a, CommandType b, SqlExpression d, ResultList<QueryParameter> e, bool f)
        {
            SqlExpression io;
            string str = this.statement.T().I().ToLower();
            string columnNameOrAlias = b.Name();
            if (d == null)
            {
                io = b.Source();
            }
            else
            {
                io = d;
            }
            string key = columnNameOrAlias;
            // With pseudo-column mapping on, the display name, with any "#suffix" removed, is
            // swapped for its internal column name. If no internal name is found, the original
            // name is kept.
            if (ConnectorRegistry.Settings.E((SettingKey)0x3f))
            {
                string str3 = this.connection.GetStringSetting("PseudoColumns");
                DescriptorCollection vo = this.connection.FilterPseudoColumns(null, null, str, false, str3);
                string name = StripSuffix(columnNameOrAlias);
                if (vo.ContainsKey(name))
                {
                    key = vo.GetColumnNameByName(name, "internalcolumnname");
                }
                if ((key == null) || (key.Length <= 0))
                {
                    key = columnNameOrAlias;
                }
            }
            if (ParameterKind.s(io))
            {
                QueryParameter di = FindParameter(e, ((ColumnDefinition2) io).y());
                // A parameter value is added only when the column is not already mapped, so the
                // first value wins.
                if ((di != null) && (di.q() != null) && !a.ContainsKey(columnNameOrAlias))
                {
                    this.AddMapping(a, key, di.q(this.connection.GetConnectionStringBuilder().C()), f);
                }
            }
            else if (io is ExpressionList2)
            {
                SqlBuilder builder = new SqlBuilder();
                SqlExpression[] euArray = ((ExpressionList2) io).GetItems();
                foreach (SqlExpression iq in euArray)
                {
                    if (builder.B() > 0)
                    {
                        builder.eW(",");
                    }
                    ParameterDirection2 type = (ParameterDirection2)0;
                    string str4 = "";
                    if (ParameterKind.s(iq))
                    {
                        QueryParameter di2 = FindParameter(e, ((ColumnDefinition2) iq).y());
                        if ((di2 != null) && (di2.q() != null) && !a.ContainsKey(columnNameOrAlias))
                        {
                            type = IntParser.Z(di2.B());
                            str4 = di2.q(this.connection.GetConnectionStringBuilder().C());
                        }
                    }
                    else
                    {
                        DataValue qO = iq.Evaluate();
                        type = qO.GetDataType();
                        str4 = qO.GetText("");
                    }
                    // Types 2 and 5 are quoted. For example, values 1, x of those types render as
                    // "(1,'x')".
                    if ((type == (ParameterDirection2)2) || (type == (ParameterDirection2)5))
                    {
                        builder.eW("'").eW(str4).eW("'");
                    }
                    else
                    {
                        builder.eW(str4);
                    }
                }
                this.AddMapping(a, key, "(" + builder.ToString() + ")", f);
            }
            else if (io is ColumnDefinition2)
            {
                DataValue qO2 = (io == null) ? null : io.Evaluate();
                // A literal of type 1 adds no mapping.
                if ((qO2 != null) && (qO2.GetDataType() != (ParameterDirection2)1))
                {
                    string nval = qO2.GetText(null);
                    this.AddMapping(a, key, nval, f);
                }
            }
        }

        private static QueryParameter FindParameter(ResultList<QueryParameter> a, string b)
        {
            return IntParser.r(a, b);
        }

        private static string StripSuffix(string a)
        {
            if (a.Contains("#"))
            {
                return StringUtil2.q(a, 0, a.IndexOf('#'));
            }
            return a;
        }

        public ColumnOptions BuildColumnMapFrom(ResultList<QueryParameter> a)
        {
            ColumnOptions hek = new ColumnOptions();
            int nindex = 0;
            while ((a != null) && (nindex < a.h()))
            {
                QueryParameter di = a.Ru(nindex);
                if ((di.B() != null) && (di.q() != null))
                {
                    hek.r(di.B(), di.q(this.connection.GetConnectionStringBuilder().C()));
                }
                nindex++;
            }
            return hek;
        }

        private void AddMapping(ColumnOptions a, string b, string d, bool e)
        {
            // Unless setting 18 is on, "Name#2" is stored as "Name".
            string key = ConnectorRegistry.Settings.E((SettingKey)18) ? b : StripSuffix(b);
            if (ConnectorRegistry.Settings.E((SettingKey)0x40))
            {
                // With aliasing on, each mapping gets a new key such as mappedname1 or
                // mappedname2, and the real name is stored under "map:mappedname1". The keys then
                // never collide, so the merge branch below is not taken.
                a.r("map:mappedname" + this.mappedIndex, key);
                key = "mappedname" + this.mappedIndex;
                this.mappedIndex = this.mappedIndex + 1;
            }
            // A repeated key from the select list becomes a list of values; a single string is
            // promoted to a two-item list. A repeated key from a WHERE comparison overwrites the
            // earlier value.
            if (a.ContainsKey(key) && e)
            {
                object obj2 = a.a(key);
                if (obj2 is ResultList<string>)
                {
                    ((ResultList<string>) obj2).Add(d);
                }
                else
                {
                    string item = (string) obj2;
                    a.T(key);
                    ResultList<string> eug = new ResultList<string>();
                    eug.Add(item);
                    eug.Add(d);
                    a.r(key, eug);
                }
            }
            else
            {
                a.r(key, d);
            }
        }
    }
}
