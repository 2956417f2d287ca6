/*
 * Public field holder: strings K and D start empty, L starts false, and the four integers n, i, t
 * and l start at -1.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal sealed class MoS
    {
#region Fields
        public String K = "";
        public String D = "";
        public Boolean L = false;
        public Int32 n = -1;
        public Int32 i = -1;
        public Int32 t = -1;
        public Int32 l = -1;
#endregion

#region Public Methods
        public MoS()
        {
        }
#endregion
    }
}
