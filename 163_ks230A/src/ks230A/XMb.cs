/*
 * Defines values that carry display text, plus XMo, a three-valued boolean whose S, c and P
 * instances stand for true, false and no value. XMo.b returns S if either input equals S, c only
 * if both equal c, and P otherwise, which is an OR; XMo.l returns S only if both equal S, c if
 * either equals c, and P otherwise, which is an AND.
 */
using System;

namespace ks230A {
    internal class XMb : XMl {
        private string text;
        public XMb(object value, string text)
            : this(value, text, -99, false) {
        }
        public XMb(object value, string text, int type, bool flag)
            : base(value, type, flag) {
            this.text = text;
        }
        public virtual XMP ee() {
            XMP copy = new XMb(wL(), text, wS(), false);
            return copy;
        }
        /// <summary>
        /// Ip is ignored, so the stored value can only be changed through IO, which calls the base
        /// Ip.
        /// </summary>
        public override void Ip(object value) {
        }
        public override void IO(object value) {
            base.Ip(value);
        }
        public override string ToString() {
            // With no text the result is q's text, "<null>".
            string result = (text == null) ? q.ToString() : text;
            return result;
        }
        public static XMb v = new XMb((object)1, "1");
        public static XMb q = new XMb((object)null, "<null>");
        public static XMb D = new XMb((object)0, "0", 11, false);
        public static XMb e = new XMb((object)0L, "0", 12, false);
    }
    internal class XMo : XMb {
        public static XMo b(XMP first, XMP second) {
            XMo result;
            if (first.Equals(S) || second.Equals(S)) {
                result = S;
            }
            else if (first.Equals(c) && second.Equals(c)) {
                result = c;
            }
            else {
                result = P;
            }
            return result;
        }
        public static XMo l(XMP first, XMP second) {
            XMo result;
            if (first.Equals(S) && second.Equals(S)) {
                result = S;
            }
            else if (first.Equals(c) || second.Equals(c)) {
                result = c;
            }
            else {
                result = P;
            }
            return result;
        }
        private XMo()
            : base(null, null) {
        }
        private XMo(bool value)
            : base(value, value ? "true" : "false") {
        }
        public override string ToString() {
            object value = wL();
            string result = (value == null) ? XMb.q.ToString() : base.ToString();
            return result;
        }
        public override XMP ee() {
            object value = wL();
            // The null-valued copy uses the parameterless constructor, whose null text makes
            // ToString fall back to "<null>".
            XMP copy = (value == null) ? new XMo() : new XMo((bool)value);
            return copy;
        }
        public override int GetHashCode() {
            object value = wL();
            // Fixed codes per state: null gives -2147483647, true gives int.MaxValue and false
            // gives 0.
            int result = (value == null) ? (-2147483647) : ((bool)value ? 2147483647 : 0);
            return result;
        }
        public static XMo S = new XMo(true);
        public static XMo c = new XMo(false);
        public static XMo P = new XMo();
    }
}
