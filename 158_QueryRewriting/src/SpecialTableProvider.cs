/*
 * Routes query execution according to the FROM target of the statement. When a boolean local
 * property reads true, every query goes to the base provider. Otherwise a table function named
 * ExecSp runs as a procedure command, NativeQuery and VALUES_DERIVED_TABLE go to the base
 * provider, and any other function or ordinary table runs through a DerivedSelectCommand on the
 * same connection. IsSpecialTable checks only against SpecialTableNames.
 */
using EvdeFen.Sql;

namespace QueryRewriting {
    internal class SpecialTableProvider : ForwardingProvider
    {
        public SpecialTableProvider(ConfigReader a, IDataSource b) : base(a, b)
        {
        }
        public override DataReaderWrapper ExecuteQuery(ISqlContext a, CommandParameters b, int d)
        {
            DataReaderWrapper result;

            // The property is parsed with false as the default.
            if (StringUtil.ToBoolean(provider.GetLocalProperty(""), false))
            {
                result = base.ExecuteQuery(a, b, d);
            }
            else
            {
                IOptions statement = a.GetStatement();
                MappingSpec table = null;
                // A statement with no FROM table leaves table null and takes the derived-select
                // path below.
                if (statement.GetQuery().GetFromTable() != null)
                {
                    table = statement.GetQuery().GetFromTable().GetIdentifier();
                }
                if (table != null && table.IsFunction())
                {
                    string name = table.GetName();
                    // Function names are compared ignoring case, so "execsp" also matches.
                    if (StringUtil.EqualsIgnoreCase(name, "ExecSp"))
                    {
                        ProcedureCommand command = new ExecSpCommand((DataConnection)(object)provider);
                        command.SetStatement(statement);
                        command.SetParameters(b);
                        result = command.Execute(d);
                    }
                    else if (StringUtil.EqualsIgnoreCase(name, "NativeQuery") || StringUtil.EqualsIgnoreCase(name, "VALUES_DERIVED_TABLE"))
                    {
                        result = base.ExecuteQuery(a, b, d);
                    }
                    else
                    {
                        DerivedSelectCommand select = new DerivedSelectCommand();
                        select.SetConnection((DataConnection)(object)provider);
                        select.SetQuery(statement.GetQuery());

                        select.SetTimeout(1);

                        // Parameters are attached only when supplied; a null b is never passed on.
                        if (b != null)
                        {
                            select.SetParameters(b);
                        }
                        
                        select.CaptureTarget();
                        result = select.CreateStatement();
                    }
                }
                else
                {
                    DerivedSelectCommand select = new DerivedSelectCommand();
                    select.SetConnection((DataConnection)(object)provider);
                    select.SetQuery(statement.GetQuery());
                    select.SetTimeout(1);

                    if (b != null)
                    {
                        select.SetParameters(b);
                    }

                    select.CaptureTarget();
                    result = select.CreateStatement();
                }
            }

            return result;
        }
        /// <summary>
        /// True only for a non-null function reference whose name appears in SpecialTableNames.
        /// VALUES_DERIVED_TABLE is not listed there, so it returns false even though ExecuteQuery
        /// forwards it to the base provider.
        /// </summary>
        public static bool IsSpecialTable(MappingSpec a)
        {
            bool result = a != null && a.IsFunction() && StringUtil.Contains(SpecialTableNames, a.GetName());
            return result;
        }
        public static string[] SpecialTableNames = new string[] { "ExecSp", "NativeQuery" };
    }
}
