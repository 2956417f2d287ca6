/*
 * Exception carrying a RewriteReason and an arbitrary payload object, both set by the constructor
 * and read back through Reason() and Payload(). This constructor passes no message or inner
 * exception to the base Exception.
 */
namespace QueryRewriting {
    using System;




    using System.Transactions;

using kz6eb89;
using fo754r;
using jUU.zabhih;
using jf3519l;
using ln394l;
using System.IO;using System.Xml;using System.Data;using System.Data.Common;using System.Text.RegularExpressions;
using fv1508m.kLC;
using fv1508m.ke0;
using k6;
internal partial class RewriteException : System.Exception {
        private RewriteException.RewriteReason reason;
        private object payload;
        /// <summary>
        /// payload may be any object, including null; nothing here inspects it.
        /// </summary>
        public RewriteException(RewriteException.RewriteReason reason, object payload) {
            this.reason = reason;
            this.payload = payload;
        }
        public RewriteException.RewriteReason Reason() {
            RewriteException.RewriteReason result = reason;
            return result;
        }
        public object Payload() {
            object result = payload;
            return result;
        }
    }
}
