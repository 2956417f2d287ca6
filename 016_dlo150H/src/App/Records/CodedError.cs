/*
 * Error record whose constructor forwards a numeric code and message unchanged to ErrorBase.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;

using System.Web;


namespace App.Records {
    class CodedError : ErrorBase {
        public CodedError(int code, string message) : base(code, message) {

        }
    }
}
