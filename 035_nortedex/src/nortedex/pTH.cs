/*
 * Describes and runs a feed that copies records from another feed into a table of an Sqlite file.
 * mD stores the context, the column map, a configured pKv and the table name in fields, then calls
 * f on the context cast to pwx and passes this instance. For each record it is given, mz reads
 * those same fields, maps columns to record fields and adds the insert count to rowsInserted. Once
 * f returns, mD writes table and rowsinserted to the context.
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
using Tv=nortedex.Tv;
using pwx=nortedex.pwx;
using pKv=nortedex.pKv;
using pwP=nortedex.pwP;
using prj=nortedex.prj;
using pKS=nortedex.pKS;
using pKa=nortedex.pKa;
using pKc=nortedex.pKc;
namespace nortedex
{
    internal class pTH : pTS, Fn, Tv
    {
        /// <summary>
        /// These fields carry state from mD to mz. ops, request and columnMap stay null and
        /// tableName empty until mD sets them, so mz must run after those assignments.
        /// </summary>
        private pKv ops = null;
        private String tableName = "";
        private pwE request = null;
        private prj columnMap = null;
        private int rowsInserted = 0;
        public String HD()
        {
            String info;
            String[] parts = new String[7];
            parts[0] = "<rsb:info desc='Inserts data from another MelmeTro feed into a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=feed desc='The URL to the source feed.' required=true/> <input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>";
            parts[3] = this.i("sqlite", "SqliteOps", "");
            parts[4] = this.n("sqlite", "rowsinserted", "The number of rows inserted.");
            parts[5] = this.n("sqlite", "table", "The table affected by the insert.");
            parts[6] = "</rsb:info>";
            info = String.Concat(parts);
            return info;
        }

        public void mD(pwE context)
        {
            String database = this.k(context);
            this.request = context;
            this.columnMap = this.LQ(context);
            // d and x are given false here, a step pTd does not take.
            this.ops = this.F() ? (pKv)new pKa(4) : new pKc(4);
            this.ops.e(this.R(context), database, this.C(context), this.j(context));
            this.ops.d(false);
            this.ops.x(false);
            this.ops.u(this.LR(context));
            this.ops.C(this.LE(context));
            this.tableName = this.Lt(context);
            ((pwx)(object)context).f(((pTn)this).k(context), context.JI(), this, context.JI());
            // The table output is ops.t().C applied to tableName; the message uses its lower-case
            // form. rowsInserted holds whatever mz has added by the time f returns.
            String table = this.ops.t().C(this.tableName);
            context.Hm("table", table);
            context.Hm("rowsinserted", this.rowsInserted + "");
            string message;
            message = "Inserted in table: " + table.ToLower();
            context.HX(message, " New record was added.");
        }

        /// <summary>
        /// With no column map the record is ignored and nothing is counted. Example: map {id:
        /// userId} and a record whose userId is 7 yield values {id: 7}. A mapped field for which
        /// record.sG returns null throws pvE.
        /// </summary>
        public void mz(pxq record)
        {
            if (this.columnMap != null)
            {
                prj values = new prj();
                prv columns = this.columnMap.d();
                while (columns.Jo())
                {
                    string column = (string)columns.JB();
                    string field = (string)this.columnMap.O(column);
                    string value = record.sG(field);
                    if (value == null)
                    {
                        throw new pvE("The feed field '" + field + "' can't be found.");
                    }

                    values.O(column, value);
                }

                // ops.O() runs before each row's values are set. The int returned by ops.b is
                // added to the running total that mD reports.
                this.ops.O();
                this.ops.v(values, (prj)null);
                this.rowsInserted += this.ops.b(this.request, this.tableName);
            }
        }

        public pTH()
        {
        }
    }
}
