/*
 * Kind 25 step: when an LmA scan finds an Lyn node, it runs a four-link chain on the statement as
 * an LzU. LqR is outermost, then LRV, then LRX, and innermost is an LqV created for kind 25.
 */
using System;
namespace dds240O
{
    internal sealed class Lms : LRy
    {
        public Lms(yX context, LCd<System.Exception> errors) : base((LAC)25, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU chain = new LqV((LAC)25, null, this.O);
            chain = new LRX(chain, this.O);
            chain = new LRV(chain, this.O);
            chain = new LqR(chain, this.O);
            chain.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            LmA inspector = new LmA();
            try {
                // A scan failure is recorded, and the flag found so far decides.
                statement.jf(inspector);
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }

            bool applies = inspector.J();
            return applies;
        }
    }
}
