/*
 * Runs IHA.q between the base K and MG steps; bd returns the inherited O().
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IHD : IAH, Ht {
        public void bx(Iol context) {
            K(context);
            IHA.q(dmi, dmd);
            MG(context);
        }

        string Ht.bd() {
            return O();
        }
    }
}
