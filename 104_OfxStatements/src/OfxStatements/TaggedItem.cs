/*
 * Defines an internal sealed subclass of OfxException that carries only a numeric code and
 * message.
 */
using System;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;
using System.Management;

namespace OfxStatements {
    internal sealed class TaggedItem : OfxException {
        /// <summary>
        /// Forwards both arguments unchanged to the OfxException constructor.
        /// </summary>
        public TaggedItem(Int32 code, String message) : base(code, message) {
        }
    }
}
