/*
 * Describes and runs a feed that lists the views of an Sqlite file. HD joins five fragments into a
 * descriptor whose one output is name. mD builds a pKv and hands the context, the label QueryViews
 * and a five-slot argument array to ops.Aq.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection.Emit;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Timers;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace nortedex
{
    internal class pKp : pTS, Fn
    {
        public String HD()
        {
            String info;
            String[] parts = new String[5];
            parts[0] = "<rsb:info desc='Lists the views in the database.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = this.i("sqlite", "SqliteOps", "");
            parts[3] = this.n("sqlite", "name", "The name of the view.");
            parts[4] = "</rsb:info>";
            info = String.Concat(parts);
            return info;
        }

        public void mD(pwE context)
        {
            String database = this.k(context);
            pKv ops = this.F() ? (pKv)new pKa(4) : new pKc(4);
            ops.e(this.R(context), database, this.C(context), this.j(context));
            // Same argument layout as pKU, with {"VIEW"} in the fourth slot and View in the fifth.
            ops.Aq(context, "QueryViews", new object[] { null, null, null, new string[] { "VIEW" }, "View" });
        }

        public pKp()
        {
        }
    }
}
