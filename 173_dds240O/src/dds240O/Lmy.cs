/*
 * Kind 26 step: uses the same four-link chain as kind 25 but with the LqV created for kind 26, and
 * runs only when an LmA scan finds an Lyq node.
 */
using System;
namespace dds240O
{
    internal sealed class Lmy : LRy
    {
        public Lmy(yX context, LCd<System.Exception> errors) : base((LAC)26, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU chain = new LqV((LAC)26, null, this.O);
            chain = new LRX(chain, this.O);
            chain = new LRV(chain, this.O);
            chain = new LqR(chain, this.O);
            chain.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            LmA inspector = new LmA();
            try {
                // A scan failure is recorded, and the flag gathered before it decides.
                statement.jf(inspector);
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }

            bool applies = inspector.g();
            return applies;
        }
    }
}
