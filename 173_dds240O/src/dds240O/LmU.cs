/*
 * Kind 21 step: runs a chain of LRV (with its flag set to true) over LRg over LRO on the statement
 * as an LzU. It runs only when an LmA scan finds an LzU whose T() is true.
 */
using System;
namespace dds240O
{
    internal sealed class LmU : LRy
    {
        public LmU(yX context, LCd<System.Exception> errors) : base((LAC)21, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU chain = new LRO((LBU)null, this.O);
            chain = new LRg(chain, this.O);
            chain = new LRV(chain, this.O, true);
            chain.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            // If the scan throws, the exception is recorded and the flag gathered before the
            // failure decides.
            LmA inspector = new LmA();
            try {
                statement.jf(inspector);
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }

            bool applies = inspector.o();
            return applies;
        }
    }
}
