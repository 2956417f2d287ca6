/*
 * Defines an error type built from an integer code and a message, both handed unchanged to the mhy
 * base constructor, with no state of its own.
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
    class CodedError : mhy
    {
        public CodedError(int code, string message): base(code, message)
        {
        }
    }
}
