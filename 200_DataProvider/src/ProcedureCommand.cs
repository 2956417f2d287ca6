/*
 * Decides how to get the metadata of a table-valued function in a statement. Only a select target
 * with a table source that carries options can take a special route. If that source is named
 * ExecSp, a TableValuedFunctionExecutor gets the connection, the named item and the parameters,
 * and then its ExecuteCommand runs. A NativeQuery source goes to the base class, and so does any
 * request when the connection option read at the top is true. Everything else runs through a
 * DirectExecuteStatement. IsProcedureCall applies the same name-and-options test against
 * ProcedureKeywords.
 */
namespace DataProvider {
    internal class ProcedureCommand : DelegatingConnection {
        /// <summary>
        ///  构造函数.
        /// </summary>
        /// <param name="database">数据库元数据的实例.</param>
        /// <param name="builder">语句构造器.</param>
        public ProcedureCommand(IDatabase database, IStatementBuilder builder)
            : base(database, builder) 
        { }

        /// <summary>
        /// 根据 SQL 语句获取表值函数的元数据.
        /// </summary>
        /// <param name="statement">SQL 语句.</param>
        /// <param name="parameters">参数值列表.</param>
        /// <param name="mode">元数据类型.</param>
        /// <returns>表值函数的元数据.</returns>
        public override ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int mode) {
            // The option defaults to false, so the base handler is used only when the connection
            // sets it to a true value.
            if (StringUtil.ToBoolean(Source.GetConnectionOption(""), false)) {
                return base.CreateTable(statement, parameters, mode);
            }
            NamedItem item = statement.GetNamedItem();
            QualifiedName source = null;
            // Only a select target has a table source; any other target leaves source null and
            // drops to the default handler.
            if (item.GetTarget().AsSelect() != null) {
                source = item.GetTarget().AsSelect().GetTableSource();
            }
            if (source != null && source.HasOptions()) {
                string name = source.GetName();
                if (StringUtil.EqualsIgnoreCase(name, "ExecSp")) {
                    ProcedureExecutorBase executor = new TableValuedFunctionExecutor((ConnectionContext)Source);
                    // Context and parameters must be set before ExecuteCommand, because the
                    // executor reads the command context to find its arguments.
                    executor.SetCommandContext(item);
                    executor.SetParameters(parameters);
                    return executor.ExecuteCommand(mode);
                }
                if (StringUtil.EqualsIgnoreCase(name, "NativeQuery")) {
                    return base.CreateTable(statement, parameters, mode);
                }
            }
            // default handler
            DirectExecuteStatement command = new DirectExecuteStatement();
            command.Attach((ConnectionContext)Source);
            command.SetQuery(item.GetTarget());
            command.SetOptions(1);
            // The schema is refreshed before BuildResult so the result reflects the query just
            // set.
            command.RefreshSchema();
            return command.BuildResult();
        }
        public static bool IsProcedureCall(QualifiedName name) {
            // Returns false for a null name or one without options; the name is matched
            // case-insensitively against ProcedureKeywords.
            bool result = name != null && name.HasOptions() && StringUtil.ContainsIgnoreCase(ProcedureKeywords, name.GetName());
            return result;
        }
        public static string[] ProcedureKeywords = new string[] { "ExecSp", "NativeQuery" };
    }
}
