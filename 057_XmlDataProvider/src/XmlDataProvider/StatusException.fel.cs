/*
 * A sealed internal CodedException subtype with the same pass-through constructors as
 * FaultException and no members of its own.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;
namespace XmlDataProvider {
    internal sealed class StatusException : CodedException {
        internal StatusException(int code, string message) : base(code, message) { }
        /// <summary>
        /// This overload also keeps the wrapped cause.
        /// </summary>
        internal StatusException(System.Exception inner, int code, string message) : base(inner, code, message) { }
    }
}
