/*
 * Defines an error type with three constructors, each forwarding to an mhy base constructor: no
 * arguments, a code with a message, or a message alone.
 */
using System.Windows.Forms;
using System.Net.Mail;
using System.Web.Mail;
using System.Management;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.Configuration.Assemblies;
using System.Web;
using System.Web.Configuration;
using System.Data.Common;
using System.Xml.Serialization;

namespace cos160A
{
    class GeneralError : mhy
    {
        /// <summary>
        /// Passes only the literal 0 to the single-argument mhy constructor.
        /// </summary>
        public GeneralError()
            : base(0)
        {
        }

        public GeneralError(int code, string message)
            : base(code, message)
        {
        }

        public GeneralError(string message)
                : base(message)
        {

        }
    }
}
