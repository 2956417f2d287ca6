/*
 * Holds the static option set y, filled once by the static constructor, and the name-to-type table
 * C registered there. Y builds a chain of provider wrappers around an OSZ base for connection a
 * and returns the outermost SMF.
 */
namespace dxo200P
{
    using System;

    internal class SMa
    {
        public static RON<string, Type> C = new RON<string, Type>();
        public static RON<string, Type> g = null;
        public static ODS y = new ODS();

        public static xx Y(yy a, ODj c)
        {
            xx baseProvider = new OSZ(a, null);
            xx wrappedProvider = new OSH(a, baseProvider);
            // When c is ODj.Y, an RSF layer is placed between the OSH wrapper and eU. The same
            // test becomes SMF's third argument, which turns on slice expansion in SMF.OS.
            xx provider = new SMF(a, new Ia(a, (c == ODj.Y) ? ((xx) new eU(a, new RSF(a, wrappedProvider))) : ((xx) new eU(a, wrappedProvider))), c == ODj.Y);
            return provider;
        }

        static SMa()
        {
            y.t(ODM.TablePattern, "*");
            y.t(ODM.IncrementalColumns, new string[] { "UpdatedDateUTC", "CreatedDateUTC" });
            y.t(ODM.ReportTables, new string[] { "AgedPayablesByContact", "AgedReceivablesByContact", "BankStatement" });
            y.t(ODM.SupportsTransactions, false);
            y.t(ODM.SupportsPaging, true);
            y.t(ODM.SupportsOrderBy, true);
            y.t(ODM.SupportsJoins, true);
            // 0x2710 is 10000.
            y.t(ODM.BatchSize, 0x2710);
            y.t(ODM.AuthScheme, OFP.bic);
            y.t(ODM.SliceHandler, typeof(SMx));
            y.t(ODM.HiddenProperties, new string[] { "XeroAppAuthentication", "CertificateStore" });
            y.t(ODM.SupportsSchemaCaching, true);
            C.i("MELMETRO.XEROADOOPS.XERO", typeof(SMM));
            C.i("MELMETRO.XEROADOOPS.OAUTH", typeof(SSZ));
            C.i("MELMETRO.XEROADOOPS.STOREDPROCEDURES", typeof(SSk));
            C.i("MELMETRO.XEROADOOPS.REPORTS", typeof(SMj));
            C.i("MELMETRO.XEROADOOPS.TENANTS", typeof(SMS));
        }
    }
}
