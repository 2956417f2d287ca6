/*
 * A sealed internal CodedException subtype that adds no members and only forwards its constructor
 * arguments to the base.
 */
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
namespace XmlDataProvider {
    internal sealed class FaultException : CodedException {
        internal FaultException(int code, string message) : base(code, message) { }
        /// <summary>
        /// The inner exception comes first here, ahead of the code and message.
        /// </summary>
        internal FaultException(System.Exception inner, int code, string message) : base(inner, code, message) { }
    }
}
