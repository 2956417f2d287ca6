/*
 * Defines GeneralError, an mRa subclass whose constructors each forward their arguments to a
 * matching mRa constructor.
 */
using ralvetro;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Net.Mime;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;
namespace ralvetro
{
    internal class GeneralError : mRa
    {
        /// <summary>
        /// With no arguments, passes code 0 to mRa.
        /// </summary>
        public GeneralError() : base(0)
        {

        }
        public GeneralError(int code, string message) : base(code, message)
        {

        }
        public GeneralError(string message) : base(message)
        {

        }
    }
}
