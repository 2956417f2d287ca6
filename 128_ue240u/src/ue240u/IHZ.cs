/*
 * bx passes the context and a new IuH to the inherited wV.
 */
namespace ue240u {
    using EvdeFen.Core;
    using EvdeFen.Core.Exceptions;
    using EvdeFen.Data;

    internal class IHZ : IuI {
        public override void bx(Iol context) {
            wV(context, new IuH());
        }
    }
}
