/*
 * Describes and runs a feed that deletes matching records from a table of an Sqlite file. HD joins
 * seven fragments whose outputs are rowsdeleted and table. mD builds a pKv and passes it the
 * database and connection values and the values from LR and LE. It then passes the map from LQ
 * with C(4, context) and ends with ops.Q on the context and the table name from Lt.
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
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlTypes;
using pTS=nortedex.pTS;
using Fn=nortedex.Fn;
using pwE=nortedex.pwE;
namespace nortedex
{
    internal class pTb : pTS, Fn
    {
        public String HD()
        {
            String info;
            String[] parts = new String[7];
            parts[0] = "<rsb:info desc='Deletes the specified record from a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/><input name=rec:* desc='The record attributes that will be used for searching.' default=''/>";
            parts[3] = this.i("sqlite", "SqliteOps", "");
            parts[4] = this.n("sqlite", "rowsdeleted", "The number of rows deleted.");
            parts[5] = this.n("sqlite", "table", "The table affected by the delete.");
            parts[6] = "</rsb:info>";
            info = String.Concat(parts);
            return info;
        }

        public void mD(pwE context)
        {
            String database = this.k(context);
            pKv ops = this.F() ? (pKv)new pKa(4) : new pKc(4);
            ops.e(this.R(context), database, this.C(context), this.j(context));
            ops.u(this.LR(context));
            ops.C(this.LE(context));
            // pTd's insert uses this same v call; only the final call differs, Q here and b there.
            ops.v(this.LQ(context), this.C(4, context));
            ops.Q(context, this.Lt(context));
        }

        public pTb()
        {
        }
    }
}
