/*
 * Lists the tables known for the current connection. xT collects the keys of J's metadata map,
 * sorts them and emits one TableName row per key, while ED describes that output. Since J stores
 * its keys uppercased, the names come out uppercased, e.g. "CUSTOMERS" for an entity named
 * "CustomersItem".
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDQ : MDE, Sz
    {
#region Public Methods
        public void xT(Mfw context)
        {
            this.r(context);
            Mxt<String, MxU> metadata = this.J(context);
            Mxz ts = new Mxz();
            Mxl vs = metadata.H();
            while (vs.GT())
            {
                string tableName = ((string)(vs.Gj()));
                ts.Add(tableName);
            }
            if ((ts.Count > 1))
            {
                ts.Sort();
            }
            for (Int32 i = 0; i < ts.O(); i++)
            {
                this.Q.EK("TableName", ((string) (ts.b(i))));
                this.Q.GR();
            }
        }

        public String ED()
        {
            MwH clb = new MwH();
            clb.Co("<rsb:info                     desc='Lists the entities in OData.'>");
            clb.Co("<input name='*'               desc='There may be several inputs.' />");
            clb.Co("<output name='TableName'     desc='The name of the item.' />");
            clb.Co("</rsb:info>");
            string result = clb.ToString();
            return result;
        }
#endregion
    }
}
