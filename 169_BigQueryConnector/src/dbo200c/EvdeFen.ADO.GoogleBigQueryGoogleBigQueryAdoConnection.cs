/*
 * Supplies a connection extension that picks result columns by mode, and an execution policy that
 * redirects some queries. TqL keeps the settings given to lM. OQ returns the JobId and Location
 * columns when Tcv.r reports batch, and the single Index column otherwise. Tqo returns Nru.d for
 * Select and SelectInto statements when UseStorageAPI is on and a second flag is off; otherwise it
 * defers to the base.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

using EvdeFen.ADO;
using Microsoft.VisualBasic;

namespace dbo200c
{
    internal sealed class TqL : Hg, HB
    {

        private SJ settings;

        private static Nwq[] DefaultColumns;
        private static Nwq[] BatchColumns;

        public Nwq[] OQ()
        {
            string mode;
            Nwq[] columns;
            try
            {
                // The "batch" comparison is exact and case-sensitive. A Bu from Tcv.r falls back
                // to DefaultColumns, while other exceptions propagate.
                mode = Tcv.r(settings);
                bool notBatch = !mode.Equals("batch");
                bool flag = !notBatch;
                if (flag)
                {
                    columns = BatchColumns;
                    return columns;
                }
                columns = DefaultColumns;
                return columns;
            }
            catch (Bu)
            {
                columns = DefaultColumns;
            }
            return columns;
        }

        public void lM(SJ value)
        {
            settings = value;
        }

        public SJ OM()
        {
            SJ value = settings;
            return value;
        }
        static TqL()
        {
            Nwq[] array = new Nwq[1];
            array[0] = new Nwq("Index", 16, 30);
            TqL.DefaultColumns = array;
            array = new Nwq[2];
            array[0] = new Nwq("JobId", 16, 255);
            array[1] = new Nwq("Location", 16, 30);
            TqL.BatchColumns = array;
        }
    }
    internal sealed class Tqo : Nru
    {
        public Tqo() : base(Nru.I)
        {

        }

        public override int DK(SJ props, NJZ query)
        {
            NIY statementType = query.E().T();
            // Both Nru.H calls pass false as the default, so the Nru.d path needs UseStorageAPI
            // explicitly on and the statement to be Select or SelectInto.
            bool useStorageApi = Nru.H(props.DG("UseStorageAPI"), false) && !Nru.H(props.DG(""), false) && (statementType == NIY.Select || statementType == NIY.SelectInto);
            int result;
            bool notStorageApi = !useStorageApi;
            bool flag = !notStorageApi;
            if (flag)
            {
                result = Nru.d;
            }
            else
            {
                result = base.DK(props, query);
            }
            return result;
        }
    }
}
