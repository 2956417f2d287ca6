/*
 * Holds three public string fields, S, L and O, each starting empty; the constructor does nothing.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal sealed class MoG
    {
#region Fields
        public String S = "";
        public String L = "";
        public String O = "";
#endregion

#region Public Methods
        public MoG()
        {
        }
#endregion
    }
}
