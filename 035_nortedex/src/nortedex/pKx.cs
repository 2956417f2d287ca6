/*
 * Holds three static string labels, Native, Managed and Either, in the fields B, j and m; they are
 * not readonly, so they can be reassigned.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Reflection.Emit;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Timers;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Data.SqlTypes;
namespace nortedex
{
    internal sealed class pKx
    {
        public pKx()
        {
        }

        public static string B = "Native";
        public static string j = "Managed";
        public static string m = "Either";
    }
}
