using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    /// <summary>
    /// Plain holder; both lists are created up front, so callers can add to them without a null
    /// check.
    /// </summary>
    internal sealed class Mor
    {
#region Fields
        public String w = "";
        public MxP<System.String> c = new MxP<System.String>();
        public String Q = "";
        public MxP<System.String> A = new MxP<System.String>();
        public String I = "";
        public String y = "";
#endregion

#region Public Methods
        public Mor()
        {
        }
#endregion
    }
}
