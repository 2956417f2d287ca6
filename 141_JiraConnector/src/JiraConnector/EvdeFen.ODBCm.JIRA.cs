/*
 * Defines a small mutable holder for two integer counts, with no methods or logic of its own.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Security.Policy;
using System.Windows.Forms;

namespace JiraConnector
{
    internal sealed class CounterPair
    {
        /// <summary>
        /// Both fields start at zero and are public fields rather than properties, so callers read
        /// and update them directly.
        /// </summary>
        public int FirstCount;
        public int SecondCount;
    }
}
