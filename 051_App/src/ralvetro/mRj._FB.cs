/*
 * Defines CodedError, an mRa subclass whose sole constructor requires both a code and a message
 * and forwards them to mRa.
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
    internal class CodedError : mRa
    {
        public CodedError(int code, string message) : base(code, message)
        {

        }
    }
}
