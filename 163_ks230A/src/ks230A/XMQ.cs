/*
 * Exception with no message or inner exception, thrown by XMN.k when signaled.
 */
using System;

namespace ks230A {
    internal class XMQ : System.Exception {
        public XMQ()
            : base() {
        }
    }
}
