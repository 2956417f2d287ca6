/*
 * Empty class with only a public constructor that does nothing.
 */
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MoD
    {
#region Public Methods
        public MoD()
        {
        }
#endregion
    }
}
