/*
 * Base for a chain of rewriting steps over a CQS node: tq runs this link's tv and then hands the
 * same node and context to the next link P.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;

namespace ljo230d {
    internal abstract class CHJ : CHP {
        protected internal readonly CHJ P;
        protected internal readonly IList<Exception> cpf;

        protected internal CHJ(CHJ b, IList<Exception> c) {
            this.P = b;
            this.cpf = c;
        }

        public void tq(CQS node, zI context) {
            Exception failure = null;
            try {
                this.tv(node, context);
            }
            catch (Exception ex) {
                failure = ex;
                if (this.cpf != null) {
                    this.cpf.Add(ex);
                }
            }
            finally {
                if (this.P != null && !CzN.x(failure)) {
                    this.P.tq(node, context);
                }
            }
        }

        public abstract void tv(CQS node, zI context);
    }
}
