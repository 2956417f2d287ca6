/*
 * A command whose ED returns null. Its xT acts only when B carries both a connection id and an
 * HTTP test file: it then passes that id to V and emits one row with success set to "true", and
 * otherwise emits nothing.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDM : MDE, Sz
    {
#region Public Methods
        public String ED()
        {
            string result = null;
            return result;
        }

        public void xT(Mfw context)
        {
            this.r(context);
            string connection = this.B.GetAttr("connectionid");
            string httpTestFile = this.B.GetAttr("__httptestfile");
            if (((MUP.Ak(connection) == false) && (MUP.Ak(httpTestFile) == false)))
            {
                this.V(connection);
                context.EK("success", "true");
                context.GR();
            }
        }
#endregion
    }
}
