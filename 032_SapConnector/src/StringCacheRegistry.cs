/*
 * Declares a registry with one static nested string map shared by all instances and a per-instance
 * string map, and allows construction only from within the class.
 */
using System.Management;
using System.Net.Sockets;
using System.Runtime.InteropServices.ComTypes;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.VisualBasic.CompilerServices;
using Office = Microsoft.Office.Core;

namespace SapConnector
{
    internal partial class StringCacheRegistry
    {
        /// <summary>
        /// Static, so this outer map of inner string-to-string maps is shared by all instances.
        /// </summary>
        private static TableMap<string, TableMap<string, string>> s_caches;

        /// <summary>
        /// Initialised at construction, so each instance has its own map and the field is never
        /// null to begin with.
        /// </summary>
        private TableMap<string, string> m_values = new TableMap<string, string>();

        /// <summary>
        /// Private, so only code inside this class can create instances.
        /// </summary>
        private StringCacheRegistry()
        {
        }
    }
}
