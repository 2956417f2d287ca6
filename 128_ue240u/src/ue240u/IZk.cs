/*
 * Runs IHA.q between the base K and n steps; bd returns an empty string.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IZk : Iso, Ht {
        public void bx(Iol context) {
            K(context);
            IHA.q(dmi, dmd);
            n(context);
        }

        public string bd() {
            return "";
        }
    }
}
