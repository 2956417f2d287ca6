/*
 * Builds the command for the ExecSP table-valued function, whose first argument names a stored
 * procedure and whose remaining arguments become positional parameters of a CALL statement.
 * BuildCommand first reads and parses the function's arguments from the session, then either
 * returns a column schema derived from the procedure's parameters (behavior 2) or builds the CALL
 * text and its parameter values and hands them to a ProcedureStatement. Options must be set before
 * BuildCommand, since both paths read them immediately.
 */
using System;

namespace QueryEngine {
    internal sealed class ExecSpCommandBuilder: CommandBuilderBase {
        private QueryField procedure;
        private String procedureName;
        /// <summary>
        /// Full argument list of the ExecSP call; index 0 holds the procedure name, so the loops
        /// that produce placeholders and values start at 1.
        /// </summary>
        private ColumnList<ExpressionBase> arguments;
        public ExecSpCommandBuilder(DataConnection connection) : base(connection) {
        }
        public override DbConnection2 BuildCommand(Int32 behavior) {
            // Must run before either branch, because both read procedure, procedureName and
            // arguments, which only this call fills.
            InitializeArguments();
            // Behavior 2 only describes the result columns; no CALL text or parameter values are
            // built on this path.
            if(behavior == 2) {
                return BuildSchemaResult();
            }
            else {
                SqlText sql = BuildCallStatement();
                // A new SessionContext carries the generated CALL text but keeps the id, name and
                // label of the current options.
                SessionContext session = new SessionContext(sql, options.GetId(), options.GetName(), options.GetLabel());
                // Replaces any values given through SetParameters with values built from the
                // ExecSP arguments.
                parameters = BuildParameters();
                ProcedureStatement statement = new ProcedureStatement();
                statement.O(context);
                statement.ox(session.GetSession());
                statement.q(1);
                statement.my();
                return statement.oF(parameters);
            }
        }
        /// <summary>
        /// Reads the expression's text, throws an ExecSP error when StringUtil.yv rejects it, then
        /// tokenizes it as a possibly qualified name and copies its schema, table and column parts
        /// into a new QueryField.
        /// </summary>
        public static QueryField ParseFunctionInfo(ExpressionBase expression) {
            ColumnMeta meta = expression.be();
            String text = meta.i(null);
            if(StringUtil.yv(text)) {
                throw ErrorFactory.q("ExecSP", "The first parameter of TabelValueFunction ExecSP should be the procedure name.");
            }
            TokenReader reader = new TokenReader(text);
            QueryField field = ColumnRefHelper.q(reader);
            return new QueryField(field.GetSchemaName(), field.GetTableName(), field.GetColumnName());
        }
        /// <summary>
        /// Takes the columns requested from the session's source, turns them into descriptors, and
        /// wraps them in a keyed result tied to the parsed procedure.
        /// </summary>
        private DbConnection2 BuildSchemaResult() {
            ColumnSource source = options.GetSession().Z();
            ColumnList<ColumnBase> columns = source.bF();
            ColumnCollection2 schema = BuildColumns(columns);
            return new ResultSetBuilder(context, null).BuildKeyedResult(schema, null, procedure);
        }
        /// <summary>
        /// Each requested column becomes descriptors built from procedure parameters whose width is
        /// 6. A ColumnProjection expands to every such parameter, numbered 0, 1, 2 in list order; a
        /// named column must match one parameter's unit and takes that parameter's list position as
        /// its ordinal. Example: widths [1, 6, 6] give ordinals 0 and 1 for a projection, but 1 or
        /// 2 for named columns.
        /// </summary>
        private ColumnCollection2 BuildColumns(ColumnList<ColumnBase> columns) {
            ParameterCollection procedureParameters = context.X(procedure.GetSchemaName(), procedure.GetTableName(), procedure.GetColumnName());
            ColumnCollection2 result = new ColumnCollection2();
            using(ItemSequence<ColumnBase> enumerator = columns.n()) {
                while(enumerator.MoveNext()) {
                    ColumnBase column = enumerator.get_Current();
                    if(column is ColumnProjection) {
                        // The counter restarts for each projection column, so two projections both
                        // number their descriptors from 0.
                        int ordinal = 0;
                        foreach(ScanSettings parameter in procedureParameters.ToArray()) {
                            if(parameter.GetWidth() == 6) {
                                result.Append(new ExtendedDescriptor(ordinal++, parameter.GetText(), parameter.GetTitle(), parameter.GetKind(), parameter.GetKind(), parameter.GetUnit(), parameter.GetUnit(), parameter.GetHeight(), 0, parameter.GetDepth(), parameter.GetLimit(), parameter.GetOffset(), false, false, false, true, true, false, false, null, null, null));
                            }
                        }
                    }
                    else {
                        String name = column.n();
                        // Name and alias come from the same call, so every named descriptor gets
                        // an alias equal to its name.
                        String alias = column.n();
                        Boolean found = false;
                        for(Int32 t = 0; t < procedureParameters.Count(); t++) {
                            ScanSettings parameter = ((ColumnCollection<ScanSettings>)procedureParameters).GetItem(t);
                            if(parameter.GetWidth() == 6 && StringUtil.Qn(parameter.GetUnit(), name)) {
                                result.Append(new ExtendedDescriptor(t, parameter.GetText(), parameter.GetTitle(), parameter.GetKind(), parameter.GetKind(), name, alias, parameter.GetHeight(), 0, parameter.GetDepth(), parameter.GetLimit(), parameter.GetOffset(), false, false, false, true, true, false, false, null, null, null));
                                found = true;
                                break;
                            }
                        }
                        // A requested name that matches no width-6 parameter stops the whole
                        // schema build.
                        if(!found) {
                            throw ErrorFactory.q("", "The column [{0}] does not exist.", name);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Requires at least one function argument and a non-rejected first argument, then stores
        /// the parsed procedure, its qualified name and the full argument list for the later build
        /// steps.
        /// </summary>
        private void InitializeArguments() {
            QueryField function = options.GetSession().Z().bs();
            ColumnList<ExpressionBase> list = function.GetGroupSpec().E();
            if(list.C() < 1) {
                throw ErrorFactory.q("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.");
            }
            String first = list.t(0).be().i(null);
            if(StringUtil.yv(first)) {
                throw ErrorFactory.q("ExecSP", "The first parameter of TableValueFunction ExecSP should be the procedure name.");
            }
            procedure = ParseFunctionInfo(list.t(0));
            this.procedureName = procedure.GetQualifiedName();
            this.arguments = list;
        }
        /// <summary>
        /// Emits one placeholder per argument after the procedure name. Example: arguments [proc,
        /// a, b] give "CALL proc (?, ?)"; with only the name the text is "CALL proc ()".
        /// </summary>
        private SqlText BuildCallStatement() {
            TextBuilder builder = new TextBuilder();
            builder.NV("CALL ");
            builder.NV(this.procedureName);
            builder.NV(" ");
            builder.NV("(");
            for(Int32 i = 1; i < this.arguments.C(); i++) {
                // The separator goes before every placeholder except the first, so no trailing
                // comma appears.
                if(i != 1) {
                    builder.NV(", ");
                }
                builder.NV("?");
            }
            builder.NV(")");
            TokenReader reader = new TokenReader(builder.ToString());
            // The same text is tokenized again to build the parameter expression, and the
            // statement is marked as a Call command.
            return new SqlText(builder.ToString(), new SqlParameterExpression(reader, context.k()), CommandKind.Call);
        }
        /// <summary>
        /// Fewer value arguments than procedure parameters are accepted, but more are rejected.
        /// Example: a procedure with 2 parameters called with 4 arguments has 3 values, which
        /// exceeds 2, and the message reports a limit of 3 because the name counts as an argument.
        /// </summary>
        private DataValueCollection BuildParameters() {
            ParameterCollection procedureParameters = GetProcedureParameters(procedure.GetSchemaName(), procedure.GetTableName(), procedure.GetColumnName());
            if(this.arguments.C() - 1 > procedureParameters.Count()) {
                throw ErrorFactory.q("TableValueFunction", "Invalid parameters. The table value function '{0}' should have no more than {1} parameters.", new Object[] { procedure.GetColumnName(), procedureParameters.Count() + 1 });
            }
            DataValueCollection values = new DataValueCollection();
            for(Int32 i = 1; i < this.arguments.C(); i++) {
                ExpressionBase argument = this.arguments.t(i);
                ColumnMeta meta = argument.be();
                // Arguments whose kind is ValueKind.Null bind a null value.
                Object value = ((meta.n() == ValueKind.Null) ? null : meta.O());
                // Values are named by their argument position as text, "1", "2" and so on,
                // matching the placeholder order.
                DataValue parameter = new DataValue($"{i}", value);
                // Each value carries the connection's DateFormat setting.
                parameter.SetDateFormat(context.GA(SettingKey.DateFormat, null));
                values.Add(parameter);
            }
            return values;
        }
        /// <summary>
        /// Any lookup failure is rethrown as an ExecSP SinkException with the formatted message,
        /// keeping the original exception as its inner exception.
        /// </summary>
        private ParameterCollection GetProcedureParameters(String schema, String table, String name) {
            try {
                return context.B(schema, table, name);
            }
            catch(Exception e) {
                throw new SinkException("ExecSP", ExceptionFormatter.R(e), e);
            }
        }
    }
}
