/*
 * Holds two integers as public, writable fields of a sealed class, so every reference to an
 * instance sees the same values.
 */
using System.Management;
using System.Data.Common;
using System.Net.Mail;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Web;
using System.Web.Configuration;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Transactions;
using System.Data.SqlClient;

namespace HiveDriver
{
    internal sealed class IntPair
    {
        /// <summary>
        /// Both fields start at zero until assigned.
        /// </summary>
        public int First;
        public int Second;
    }
}
