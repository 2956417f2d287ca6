/*
 * One entry of a service document: N holds the href, U the display name, and e the kind, which
 * defaults to "EntitySet"; Mot fills and outputs these fields.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal sealed class WorkspaceItem
    {
#region Fields
        public String e = "EntitySet";
        public String N = "";
        public String U = "";
#endregion

#region Public Methods
        public WorkspaceItem()
        {
        }
#endregion
    }
}
