using CertificateSelector;
using System;

namespace CertificateSelector
{
    internal class ProcedureRegistry
    {
        static ProcedureRegistry()
        {
            IsRegistered = false;
            IsTraceEnabled = false;
            ExcludedNames = null;
            IncludedNames = null;
            Procedures = new nEt<string, Type>();
            ProcedureAliases = null;
            Settings = new CE();
            Settings.n("AllowNonKeyColumnInWhereClause=true");
            Procedures.P("MELMETRO.POWERSHELLADOOPS.EXECUTE", typeof(nCl));
            Procedures.P("MELMETRO.POWERSHELLADOOPS.LISTCOLUMNS", typeof(ListColumns));
            Procedures.P("MELMETRO.POWERSHELLADOOPS.LISTTABLES", typeof(ListTables));
        }

        public static bool IsRegistered;
        public static bool IsTraceEnabled;
        public static string[] ExcludedNames;
        public static string[] IncludedNames;
        public static nEt<string, Type> Procedures;
        public static nEt<string, Type> ProcedureAliases;
        public static CE Settings;
    }
}
