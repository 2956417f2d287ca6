/*
 * bx passes the context and a new IuH to the inherited K.
 */
namespace ue240u {
    using EvdeFen.Core;
    using EvdeFen.Core.Exceptions;
    using EvdeFen.Data;

    internal class IZt : Iuk {
        public override void bx(Iol context) {
            K(context, new IuH());
        }
    }
}
