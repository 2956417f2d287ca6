/*
 * Static configuration for the connector: the flags K and e start false, s lists the single
 * function name COUNT, F lists one schema file name, and D starts null. The static constructor
 * fills O with settings, registers a CPh factory and the COUNT function, and fills V by pairing
 * uppercase operation names with types.
 */
using System;
using System.Security;

namespace dno150W
{
    internal class CPy
    {
        public static bool K = false;
        public static bool e = false;
        public static string[] s = { "COUNT" };
        public static string[] F = { "CreateSavedSearchSchema.RSB" };
        public static Cry<string, Type> V = new Cry<string, Type>();
        public static Cry<string, Type> D = null;
        public static PV O = new PV();

        /// <summary>
        /// Runs once, before any CPy member is first used, so all of these registrations are done
        /// before the fields are read; the field initializers have already created O and V.
        /// </summary>
        static CPy()
        {
            // Each setting is passed as one name=value string; PseudoColumns and
            // ReplicationTimeCheckColumn each list two comma-separated names.
            O.H("IsJoinSupport=true");
            O.H("IsBulkModeSupport=true");
            O.H("PseudoColumns=SavedSearchId,PushExactNetSuiteAggregates");
            O.H("ReplicationTimeCheckColumn=LastModifiedDate,LastModified");
            O.H("ReplicationSupportDeleted=true");
            O.H("FlexibleSchema=true");
            sD.K(new CPh());
            // COUNT returns int, takes exactly one argument and uses CPO's resolved-name lookup
            // path.
            Pj.F(new CPO("COUNT", "int", 1, 1, true));
            V.Q("MELMETRO.NETSUITEADOOPS.EXECUTESAVEDSEARCH", typeof(CPW));
            V.Q("MELMETRO.NETSUITEADOOPS.EXECUTEOPERATION", typeof(CPV));
            V.Q("MELMETRO.NETSUITEADOOPS.CREATESAVEDSEARCHSCHEMA", typeof(CPl));
            V.Q("MELMETRO.NETSUITEADOOPS.ENUMERATIONVALUES", typeof(CPm));
            V.Q("MELMETRO.NETSUITEADOOPS.EXECUTELOGOUT", typeof(CPr));
            V.Q("MELMETRO.NETSUITEADOOPS.SELECT", typeof(CPz));
            V.Q("MELMETRO.NETSUITEADOOPS.INSERT", typeof(CPX));
            V.Q("MELMETRO.NETSUITEADOOPS.UPDATE", typeof(Csl));
            V.Q("MELMETRO.NETSUITEADOOPS.GETDELETED", typeof(CPT));
            V.Q("MELMETRO.NETSUITEADOOPS.DELETE", typeof(CPB));
            V.Q("MELMETRO.NETSUITEADOOPS.LISTCOLUMNS", typeof(CPn));
            V.Q("MELMETRO.NETSUITEADOOPS.LISTTABLES", typeof(CPA));
            V.Q("MELMETRO.NETSUITEADOOPS.GETCUSTOMRECORDINFORMATION", typeof(CPF));
            V.Q("MELMETRO.NETSUITEADOOPS.GETCUSTOMFIELDINFORMATION", typeof(CPE));
        }
    }
}
