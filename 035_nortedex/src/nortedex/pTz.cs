/*
 * Describes and runs a feed that lists the columns of one table or view in an Sqlite file. HD
 * joins seven fragments whose outputs are columnname and datatype. mD builds a pKv and hands the
 * context, QueryColumns and a five-slot argument array to ops.Aq.
 */
using System;
using pTS=nortedex.pTS;
using Fn=nortedex.Fn;
using pwE=nortedex.pwE;
namespace nortedex
{
    internal class pTz : pTS, Fn
    {
        public String HD()
        {
            String info;
            String[] parts = new String[7];
            parts[0] = "<rsb:info desc='Lists the columns of a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = "<input name=table desc='Table (or view) to delete the record from.' required=true/>";
            parts[3] = this.i("sqlite", "SqliteOps", "");
            parts[4] = this.n("sqlite", "columnname", "The name of the column.");
            parts[5] = this.n("sqlite", "datatype", "The data type of the column.");
            parts[6] = "</rsb:info>";
            info = String.Concat(parts);
            return info;
        }

        public void mD(pwE context)
        {
            String database = this.k(context);
            pKv ops = this.F() ? (pKv)new pKa(4) : new pKc(4);
            ops.e(this.R(context), database, this.C(context), this.j(context));
            // Unlike the table and view lists, the third slot holds the table from Lt(context) and
            // the fourth slot is null.
            ops.Aq(context, "QueryColumns", new object[] { null, null, this.Lt(context), null, "Column" });
        }

        public pTz()
        {
        }
    }
}
