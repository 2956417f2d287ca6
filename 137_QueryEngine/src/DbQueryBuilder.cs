/*
 * Routes reader execution. The base reader is used when the option check fails or for the
 * NativeQuery command, an ExecSp command goes to an mDW handler, and everything else runs as a
 * DirectQueryStatement.
 */
namespace QueryEngine
{
    internal class DbQueryBuilder : ForwardingBase
    {
        public DbQueryBuilder(IResultSource source, IExecutionSource executor) : base(source, executor)
        {


        }
        
        public override DataReader ExecuteReader(IResultCursor cursor, ExecutionContext context, int rowLimit)
        {
            if (!StringUtil.Ax(connection.GetOptionString(""), false))
            {
                return base.ExecuteReader(cursor, context, rowLimit);
            }


            DbRequest request=cursor.GetTable();
            TableInfo table=null;
            if (request.C().S()!=null)
            {
                table=request.C().S().fu();
            }

            // Only tables where IA() is true are checked for command names, compared through
            // StringUtil.Ay; other tables go straight to DirectQueryStatement.
            if (table!=null && table.IA())
            {
                string commandName=table.A();
                if (StringUtil.Ay(commandName, "ExecSp"))
                {
                    // The handler needs its statement and context set before Build is called.
                    SpecialQueryHandler handler=new mDW((DataConnection)connection);
                    handler.SetStatement(request);
                    handler.SetContext(context);
                    return handler.Build(rowLimit);
                }
                else if (StringUtil.Ay(commandName, "NativeQuery"))
                {
                    return base.ExecuteReader(cursor, context, rowLimit);
                }
            }

            DirectQueryStatement statement=new DirectQueryStatement();
            statement.Initialize((DataConnection)connection);
            statement.SetQuery(request.C());
            statement.SetPosition(1);
            statement.RefreshResultName();
            return statement.ExecuteCore();
        }

        /// <summary>
        /// Public static array; IsSpecialCommand tests membership with StringUtil.AH, so it covers
        /// both commands that ExecuteReader treats specially.
        /// </summary>
        public static string[] SpecialCommands = new string[] { "ExecSp", "NativeQuery" };

        public static bool IsSpecialCommand(TableInfo table)
        {
            return (table != null && table.IA() && StringUtil.AH(SpecialCommands, table.A()));
        }
    }
}
