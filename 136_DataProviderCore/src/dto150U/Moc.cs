/*
 * Public field holder: five strings start empty, O starts true while P and c start false, and clb
 * starts as a new MxU.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal sealed class Moc
    {
#region Fields
        public String d = "";
        public String Y = "";
        public String V = "";
        public String m = "";
        public String l = "";
        public Boolean O = true;
        public Boolean P = false;
        public Boolean c = false;
        public MxU clb = new MxU();
#endregion

#region Public Methods
        public Moc()
        {
        }
#endregion
    }
}
