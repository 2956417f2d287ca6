/*
 * Routes item-option requests for a connection. When StringUtil2.uD on connection.rx("") holds, a
 * query named ExecSp runs as a procedure command, and NativeQuery or VALUES_DERIVED_TABLE go to
 * the base implementation. Any other query, including one without a source, is planned through
 * NativeQueryBuilder. When the check fails, every request goes to the base class.
 */
namespace QueryRewriting
{
    internal class NativeQueryExecutor : DelegatingConnection2
    {
        public NativeQueryExecutor(IConnectionHost host, IQuerySource source) : base(host, source)
        {
        }

        public override IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, int flags)
        {
            if (StringUtil2.uD(connection.rx(""), false))
            {
                ConnectionSource source = request.GetWorkspaceOptions();
                SelectQuery query = null;
                // l() can return null, so it is tested before Tv() is called; a null leaves query
                // null and skips the name checks.
                if (source.q().l() != null)
                {
                    query = source.q().l().Tv();
                }
                if (query != null && query.HasSource())
                {
                    string name = query.GetName();
                    if (StringUtil2.uQ(name, "ExecSp"))
                    {
                        ProcedureCommandBase command = new ExecProcedureCommand((Connection)connection);
                        command.SetRequest(source);
                        command.SetParameters(parameters);
                        return command.Run(flags);
                    }
                    if (StringUtil2.uQ(name, "NativeQuery") || StringUtil2.uQ(name, "VALUES_DERIVED_TABLE"))
                    {
                        return base.GetItemOptions(request, parameters, flags);
                    }
                }
                // Reached for any query that has no source or has a name not matched above.
                NativeQueryBuilder builder = new NativeQueryBuilder();
                builder.SetDataSource((Connection)connection);
                builder.SetQuery(source.q());
                builder.SetTimeout(1);
                // Parameters are optional here; a null list is simply not passed to the builder.
                if (parameters != null)
                {
                    builder.SetParameters(parameters);
                }
                // The object name is refreshed after the data source, query, timeout and
                // parameters are set, and before the plan is created.
                builder.RefreshObjectName();
                return builder.CreatePlan();
            }
            return base.GetItemOptions(request, parameters, flags);
        }

        /// <summary>
        /// Tests the name against SupportedProcedures through StringUtil2.uo, so
        /// VALUES_DERIVED_TABLE, which GetItemOptions also routes to the base, is not reported
        /// here.
        /// </summary>
        public static bool IsNativeQuery(SelectQuery query)
        {
            return query != null && query.HasSource() && StringUtil2.uo(SupportedProcedures, query.GetName());
        }

        public static string[] SupportedProcedures = new string[]{"ExecSp", "NativeQuery"};
    }
}
