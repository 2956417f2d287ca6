/*
 * Lists remote function modules as procedures. xy builds a filter on FMODE and FUNCNAME for a read
 * of TFDIR, and xi writes one procedure row per returned name.
 */
using System;
using EvdeFen;
using System.Data.Common;
using EvdeFen.ADO;
namespace rys220G
{
    //generating procedure
    internal class HiP : Hex, sv, KT
    {
        private string catalog = null;

        private string schema = null;

        public string dt()
        {
            string result = "";
            return result;
        }

        public void xy(Pyl row)
        {
            this.h(row);
            this.catalog = dnm.EE();
            this.schema = dnm.El();
            string filter = dnm.nW("StoredProcedureFilter");
            // The default BAPI* becomes FUNCNAME LIKE 'BAPI%', a lone * drops the name condition,
            // and quotes are doubled.
            if (As.Uz(filter))
            {
                filter = "BAPI*";
            }
            if (filter.Equals("*"))
            {
                filter = "FMODE = 'R'";
            }
            else
            {
                filter = "FMODE = 'R' AND FUNCNAME LIKE '" + filter.Replace("*", "%").Replace("'", "''") + "'";
            }
            dnn.OO("Query", filter);
            dnn.OO("Table", "TFDIR");
            dnn.OO("Cols", "FUNCNAME");
            ((PyJ)row).nP((sv)(object)new Heo(), dnn, (KT)(object)this);
        }

        public void xi(PuP record)
        {
            Pbo values = (Pbo)record.QR();
            // The only requested column, FUNCNAME, is read at position 0 and trimmed.
            string text = ((string)values.N(0)).Trim();
            this.dno.dH("ProcedureName", text);
            this.dno.dH("Description", "A stored procedure giving access to the SAP Function Module " + text + ".");
            dno.Qd();
        }
    }
}
