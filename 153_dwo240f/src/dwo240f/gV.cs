/*
 * Keeps one shared gV instance in a static field, built once at type initialization through the
 * empty constructor.
 */
using System.Security;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Web;
using System.Transactions;
using System.Timers;
using System.Xml.Serialization;
using MelmeTro;

namespace dwo240f
{
    sealed partial class gV : gJ
    {
        /// <summary>
        /// Only the implicit parameterless gJ base constructor runs.
        /// </summary>
        public gV()
        {
        }

        /// <summary>
        /// Not readonly, so any caller can replace this instance.
        /// </summary>
        public static gV ev = new gV();
    }
}
