/*
 * Declares an internal subclass whose only member is a constructor handing two strings to its
 * base.
 */
using System.Security.Cryptography;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Net.Security;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using Microsoft.VisualBasic.CompilerServices;


namespace sx220t
{
    internal class StringPairEntry : thD
    {
        /// <summary>
        /// Both arguments pass through unchanged and in the same order.
        /// </summary>
        public StringPairEntry(string first, string second) : base(first, second) {
            
        }
    }
}
