/*
 * Holds vY's state: a static nested XFF shared by all instances and a per-instance XFF, with
 * construction limited to vY's own code.
 */
using System.ServiceProcess;
using System.Configuration.Install;
using System.Windows.Forms;

using System.Net.Sockets;

using System.Security.Cryptography;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Windows.Forms.VisualStyles;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Concurrent;
using System.Configuration.Assemblies;
using System.Management;

namespace rno150J
{
    partial class vY
    {
        /// <summary>
        /// Static and unassigned here, so it stays null until other vY code sets it.
        /// </summary>
        static XFF<string, XFF<string, string>> x;
        XFF<string, string> e = new XFF<string, string>();

        /// <summary>
        /// Private, so only code inside vY can create instances.
        /// </summary>
        private vY() { }
    }
}
