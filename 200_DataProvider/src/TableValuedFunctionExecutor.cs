/*
 * Works out the result set of the ExecSP table-valued function. ExecuteCommand first parses the
 * function's arguments. The first argument names the procedure and the rest become procedure
 * arguments. For mode 2 it tries to build the output columns from procedure metadata without
 * running anything. Otherwise, or when that attempt returns null, it builds a CALL statement with
 * one placeholder per remaining argument, binds the argument literals as values and executes it.
 * ParseArguments fills the procedure, procedureName and arguments fields that every later step
 * reads, so it must run first.
 */
namespace DataProvider {
    using System;

    /// <summary>
    /// 内置表值函数 ExecSP 的元数据获取类.
    /// </summary>
    internal sealed class TableValuedFunctionExecutor : ProcedureExecutorBase {
        /// <summary>
        /// ExecSP 的第一个参数指定的存储过程的描述.
        /// </summary>
        private QualifiedName procedure;

        /// <summary>
        /// 记录 ExecSP 中的第一个参数,执行的存储过程的名称.
        /// </summary>
        private string procedureName;

        /// <summary>
        /// 记录具体的参数,用于替换问号占位符.
        /// </summary>
        private ItemList2<Expression> arguments;

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="connSettings">连接配置.</param>
        public TableValuedFunctionExecutor(ConnectionContext connSettings)
            : base(connSettings) {
        }

        /// <summary>
        /// 获取表值函数的元数据.
        /// </summary>
        /// <param name="schemaType">元数据类型.</param>
        /// <returns>表值函数的元数据.</returns>
        public override ResultSet ExecuteCommand(int schemaType) {
            // Throws if the function has no arguments or the first one is empty, before any
            // metadata is read.
            ParseArguments();
            if (schemaType == 2) {
                ResultSet schema = ExecuteSchemaOnly(connection, base.commandContext.GetTarget(), procedure);
                // A null schema means no output columns were found and EnableExecSpSchemaOnlyQuery
                // is on, so the code falls through to executing the call.
                if (schema != null) {
                    return schema;
                }
            }

            // 用与 ExecSP 参数等量的问号替代参数值,构造 CALL 语句,
            // 再由存储过程语句执行,获取结构.
            ParsedStatement statement = BuildCallStatement();
            // Keeps the index, name and alias of the original context but targets the generated
            // CALL statement.
            NamedItem item = new NamedItem(statement, base.commandContext.GetIndex(), base.commandContext.GetName(), base.commandContext.GetAlias());
            // Replaces any values given through SetParameters with values taken from the ExecSP
            // arguments themselves.
            parameters = BuildParameterValues();
            StoredProcedureStatement command = new StoredProcedureStatement();
            command.Attach(connection);
            command.SetQuery(item.GetTarget());
            command.SetOptions(1);
            command.RefreshSchema();
            return command.Execute(parameters);
        }

        /// <summary>
        /// 根据 ExecSP 的第一个参数解析存储过程的名称.
        /// </summary>
        /// <param name="argument">ExecSP 的第一个参数.</param>
        /// <returns>存储过程的描述.</returns>
        public static QualifiedName ResolveProcedure(Expression argument) {
            SqlValue value = argument.GetValue();
            string name = value.FormatOrDefault((string)null);
            if (StringUtil.IsNullOrEmpty(name)) {
                throw ErrorFactory5.CreateError("ExecSP", "The first parameter of TabelValueFunction ExecSP should be the procedure name.", new object[0]);
            }
            // The first argument's text is tokenized and parsed as a qualified name, then rebuilt
            // from just its catalog, schema and name parts.
            TokenStream tokens = new TokenStream(name);
            QualifiedName parsed = NameRules.ParseQualifiedName(tokens);
            return QualifiedName.BeginWithParts(parsed.GetCatalog(), parsed.GetSchema(), parsed.GetName()).Build();
        }

        /// <summary>
        /// 根据存储过程的元数据获取表值函数 ExecSP 执行的存储过程的输出列.
        /// </summary>
        /// <param name="context">连接配置.</param>
        /// <param name="statement">表值函数所在的语句.</param>
        /// <param name="procedureDecl">调用的存储过程的描述.</param>
        /// <returns>存储过程的输出.</returns>
        public static ResultSet ExecuteSchemaOnly(ConnectionContext context, ParsedStatement statement, QualifiedName procedureDecl) {
            SelectStatement select = statement.AsSelect();
            ItemList2<SqlNode> selected = select.GetColumns();
            ColumnInfoCollection outputs = BuildOutputColumns(context, procedureDecl, selected);
            // With no output columns, the call returns null when EnableExecSpSchemaOnlyQuery is
            // true; otherwise it throws an error naming the procedure and that property.
            if (outputs.GetCount() == 0) {
                if (context.GetBoolValue("EnableExecSpSchemaOnlyQuery", false)) {
                    return null;
                }
                string t = "Core";
                string u = "The procedure '{0}' is dynamic and must be executed multiple times to determine its outputs. Enable the '{1}' connection property if you want to allow this.";
                object[] s = new object[2];
                s[0] = procedureDecl.GetName();
                s[1] = "EnableExecSpSchemaOnlyQuery";
                throw ErrorFactory5.CreateError(t, u, s);
            }
            return new QueryBuilder(context, null).CreateResult(outputs, null, procedureDecl);
        }
        private static ColumnInfoCollection BuildOutputColumns(ConnectionContext context, QualifiedName procedureDecl, ItemList2<SqlNode> selected) {
            // Procedure metadata is fetched once and matched against each selected column in
            // select-list order.
            ParameterCollection metadata = context.GetRowsWithValues(procedureDecl.GetCatalog(), procedureDecl.GetSchema(), procedureDecl.GetName());
            ColumnInfoCollection columns = new ColumnInfoCollection();
            foreach (SqlNode node in selected) {
                // A wildcard adds every metadata entry whose GetLength is 6, with ordinals
                // counting only those entries; entries at positions 1 and 4 get ordinals 0 and 1.
                if (node is WildcardSource) {
                    int ordinal = 0;
                    foreach (ColumnInfo2 parameter in metadata.ToArray()) {
                        if (parameter.GetLength() == 6) {
                            columns.AddColumn(new ExtendedSettings(ordinal++, parameter.GetTableName(), parameter.GetSchemaName(), parameter.GetCatalogName(), parameter.GetCatalogName(), parameter.GetDataTypeName(), parameter.GetDataTypeName(), parameter.GetPrecision(), 0, parameter.GetScale(), parameter.GetRadix(), parameter.GetKind(), false, false, false, true,
                                        true, false, false, null, null, null));
                        }
                    }
                }
                else {
                    string name = node.GetColumnName();
                    string label = node.GetColumnName();
                    bool found = false;

                    // A named column matches the first entry with GetLength 6 whose data type name
                    // equals it case-insensitively. Its ordinal is that entry's index in the
                    // metadata, so a match at index 3 gets ordinal 3.
                    for (int index = 0; index < metadata.GetCount(); index++) {
                        ColumnInfo2 parameter = ((DescriptorList<ColumnInfo2>)metadata).GetItem(index);
                        if (parameter.GetLength() == 6 && StringUtil.EqualsIgnoreCase(parameter.GetDataTypeName(), name)) {
                            columns.AddColumn(new ExtendedSettings(index, parameter.GetTableName(), parameter.GetSchemaName(), parameter.GetCatalogName(), parameter.GetCatalogName(), name, label, parameter.GetPrecision(), 0, parameter.GetScale(), parameter.GetRadix(), parameter.GetKind(), false, false, false, true,
                                    true, false, false, null, null, null));
                            found = true;
                            break;
                        }
                    }

                    // One unmatched name aborts the whole build with an error naming the column,
                    // and columns collected so far are discarded.
                    if (!found) {
                        string aj = "";
                        string ak = "The column [{0}] does not exist.";
                        object[] af = new object[1];
                        af[0] = name;
                        throw ErrorFactory5.CreateError(aj, ak, af);
                    }
                }
            }
            return columns;
        }
        /// <summary>
        /// 解析 ExecSp 函数的参数.
        /// </summary>
        private void ParseArguments() {
            // Assumes the target is a select with a table source with options, the only case in
            // which ProcedureCommand creates this executor.
            QualifiedName source = base.commandContext.GetTarget().AsSelect().GetTableSource();
            ItemList2<Expression> values = source.GetOptions().GetArguments();

            // 参数至少为 1.
            if (values.GetCount() < 1) {
                throw ErrorFactory5.CreateError("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
            }
            string name = values.GetAt(0).GetValue().FormatOrDefault((string)null);
            if (StringUtil.IsNullOrEmpty(name)) {
                throw ErrorFactory5.CreateError("ExecSP", "The first parameter of TableValueFunction ExecSP should be the procedure name.", new object[0]);
            }
            procedure = ResolveProcedure(values.GetAt(0));
            // The qualified name text is what BuildCallStatement writes after CALL.
            procedureName = procedure.GetQualifiedName();
            // The whole list is kept, including the procedure name, so later loops start at index
            // 1.
            arguments = values;
        }

        /// <summary>
        /// 生成 "CALL proc (?, ?,..)" 的语句，问号的个数为 ExecSP 的参数个数减一.
        /// </summary>
        private ParsedStatement BuildCallStatement() {
            SqlBuilder sql = new SqlBuilder();
            sql.Append("CALL ");
            sql.Append(procedureName);
            sql.Append(" (");
            // One placeholder per argument after the first: ExecSP('p', 1, 'x') gives "CALL <name>
            // (?, ?)", and a lone name gives "CALL <name> ()".
            for (int index = 1; index < arguments.GetCount(); index++) {
                if (index != 1) {
                    sql.Append(", ");
                }
                sql.Append("?");
            }
            sql.Append(")");
            TokenStream tokens = new TokenStream(sql.ToString());
            // The text is parsed with the connection's session and tagged as a call command.
            ParsedStatement statement = new ParsedStatement(sql.ToString(), new ParsedQuery(tokens, connection.GetSession()), CommandKind.Call);
            return statement;
        }

        /// <summary>
        /// 根据 ExecSP 的参数生成存储过程调用的参数值.
        /// </summary>
        private TypedValueList BuildParameterValues() {
            ParameterCollection metadata = this.GetProcedureParameters(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
            // Fewer arguments than procedure parameters are allowed, but not more; with 2 metadata
            // rows, four ExecSP arguments give 3 > 2 and the error says no more than 3.
            if (arguments.GetCount() - 1 > metadata.GetCount()) {
                string u = "TableValueFunction";
                string v = "Invalid parameters. The table value function '{0}' should have no more than {1} parameters.";
                object[] t = new object[2];
                t[0] = procedure.GetName();
                t[1] = metadata.GetCount() + 1; // ExecSP 函数的第一个参数是执行的存储过程名，存储过程的参数从第二个参数开始算起，所以要在存储过程参数个数的基础上加一。
                throw ErrorFactory5.CreateError(u, v, t);
            }
            TypedValueList values = new TypedValueList();
            for (int index = 1; index < arguments.GetCount(); index++) {
                Expression argument = arguments.GetAt(index);
                SqlValue value = argument.GetValue();
                // A null literal becomes a null value; any other literal supplies its raw value.
                object raw = (value.GetKind() == LiteralKind.Null) ? null : value.GetRawValue();
                // Values are named by argument position as text, "1", "2" and so on, matching the
                // placeholder order.
                TypedValue parameter = new TypedValue(string.Concat(index), raw);
                // Each value takes its formats from the connection's type information.
                parameter.SetFormats(connection.GetTypeInfo());
                values.Add(parameter);
            }
            return values;
        }

        /// <summary>
        /// 获取通用存储过程的元数据.
        /// </summary>
        /// <param name="catalog">存储过程所在的数据库.</param>
        /// <param name="schema">存储过程所在的架构.</param>
        /// <param name="name">存储过程的名称.</param>
        /// <returns>存储过程的元数据.</returns>
        private ParameterCollection GetProcedureParameters(string catalog, string schema, string name) {
            try {
                return connection.GetRowsWithoutValues(catalog, schema, name);
            } catch (System.Exception ex) {
               // Any failure during the metadata lookup is rethrown as a DetailedException tagged
               // ExecSP, with a formatted message and the original exception kept as inner.
               throw new DetailedException("ExecSP", ExceptionFormatter.FormatMessage(ex), ex);
            }
        }
    }
}
