/*
 * Describes and runs a feed that inserts one record into a table of an Sqlite file. HD joins nine
 * fragments. Its h call lists String, Integer, Double and Blob as value types with String as the
 * default, placed between the record and timeout inputs. mD configures a pKv the same way pTb does
 * and ends with ops.b on the context and the table name from Lt.
 */
using System;
using pTS=nortedex.pTS;
using Fn=nortedex.Fn;
using pwE=nortedex.pwE;
using pKv=nortedex.pKv;
using pKm=nortedex.pKm;
using pKS=nortedex.pKS;
using pKa=nortedex.pKa;
using pKc=nortedex.pKc;
namespace nortedex
{
    internal class pTd : pTS, Fn
    {
        public String HD()
        {
            String info;
            String[] parts = new String[9];
            parts[0] = "<rsb:info desc='Inserts a record into a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/>";
            parts[3] = this.h("String,Integer,Double,Blob", "String");
            parts[4] = "<input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>";
            parts[5] = this.i("sqlite", "SqliteOps", "");
            parts[6] = this.n("sqlite", "rowsinserted", "The number of rows inserted.");
            parts[7] = this.n("sqlite", "table", "The table affected by the insert.");
            parts[8] = "</rsb:info>";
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
            ops.v(this.LQ(context), this.C(4, context));
            // pTH calls ops.b once per feed record and adds up its returned count; here the return
            // value is not used.
            ops.b(context, this.Lt(context));
        }

        public pTd()
        {
        }
    }
}
