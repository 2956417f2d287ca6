/*
 * Describes and runs a feed that selects rows from a table or view in an Sqlite file. HD joins
 * seven fragments into one descriptor string: fixed markup listing inputs such as table, cols,
 * fromrow, maxrows, rec:*, op:*, sort and bloboutpath, plus pieces built by helper calls. mD
 * builds a pKv and feeds it values taken from the context through a fixed chain of calls. It ends
 * with ops.g, the one call that receives the context object itself.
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
    internal class pKE : pTS, Fn
    {
        /// <summary>
        /// The parts array sets the order of the descriptor: the opening tag and database input
        /// come first and the closing tag last, so a new input belongs between them.
        /// </summary>
        public String HD()
        {
            String info;
            String[] parts = new String[7];
            parts[0] = "<rsb:info desc='Selects a record from a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=cols desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/><input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' /><input name=rec:* desc='The record attributes that will be used for searching.' default=''/><input name=op:* desc='The operator used to filter rows as per criteria specified using rec:*.' values='=, <>, >, <, >=, <=, LIKE' default='='/><input name=sort desc='The columns used to sort the result preceded with +/- for ascending or descending. These can be comma separated.'/><input name='bloboutpath' desc='The directory to output BLOB data files.' />";
            parts[3] = this.i("sqlite", "SqliteOps", "");
            parts[4] = this.P("sqlite", "Output varies based upon the query.");
            parts[5] = this.P("sqliteblob", "The path of blob data file.");
            parts[6] = "</rsb:info>";
            info = String.Concat(parts);
            return info;
        }

        public void mD(pwE context)
        {
            String database = this.k(context);
            // this.F() picks pKa or pKc, each built with 4. Both are used only through the pKv
            // type, so every call below is the same for either.
            pKv ops = this.F() ? (pKv)new pKa(4) : new pKc(4);
            // The database value from k(context) is passed here with three other context values,
            // and every later call reuses this same ops object.
            ops.e(this.R(context), database, this.C(context), this.j(context));
            ops.u(this.LR(context));
            ops.C(this.LE(context));
            ops.M(this.i(context));
            ops.j(this.M(context));
            ops.e(this.LQ(context), this.LB(context), (prj)null);
            ops.y(this.P(context));
            // F gets a literal 0 here, while pKg and pKw pass LL(context) in the same place.
            ops.F(0);
            // The earlier calls receive values computed from the context; this call alone also
            // gets the context object, together with Lt(context), x(context) and O(context).
            ops.g(context, this.Lt(context), this.x(context), this.O(context));
        }

        public pKE()
        {
        }
    }
}
