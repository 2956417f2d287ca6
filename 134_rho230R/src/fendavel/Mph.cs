/*
 * An Mst subtype that sets uMZ(3) when it is constructed.
 */
namespace fendavel {
    
    internal sealed class Mph : Mst {
        public Mph(object owner, object parent) : base(owner, parent) {
            this.uMZ(3);
        }
    }
}
