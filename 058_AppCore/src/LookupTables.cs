/*
 * Keeps one shared two-level string lookup plus a separate string map per instance, and only the
 * class's own code can create instances.
 */
using System.Management;
using System.Windows.Forms;
using System.Web;
using System.Security.Permissions;
using System.ServiceProcess;
using System.ServiceProcess.Design;
using System.ComponentModel.Design;
using Microsoft.Win32;
using System.Configuration.Install;

namespace App.Core
{
    internal partial class LookupTables
    {
        private LookupTables()
        {
        }

        /// <summary>
        /// Static, so every instance shares this single set of tables.
        /// </summary>
        private static LookupMap<string, LookupMap<string, string>> tables;
        /// <summary>
        /// Initialized at construction, so each instance starts with its own empty map.
        /// </summary>
        private LookupMap<string, string> entries = new LookupMap<string, string>();
    }
}
