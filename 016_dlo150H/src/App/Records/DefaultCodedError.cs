/*
 * Builds ErrorBase-derived errors three ways: the parameterless form passes only code 0 to the
 * base, and the others forward a code and message, or a message alone.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace App.Records
{
    class DefaultCodedError : ErrorBase {

        public DefaultCodedError() : base(0) {
        }
        public DefaultCodedError(int code, string message) : base(code, message) {
        }
		
		public DefaultCodedError(string message) : base(message) {
		}

    }
}
