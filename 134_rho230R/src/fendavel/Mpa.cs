/*
 * An Mst subtype that sets uMZ(4) when it is constructed.
 */
namespace fendavel {
    
    internal sealed class Mpa : Mst {
        public Mpa(object owner, object parent) : base(owner, parent) {
            this.uMZ(4);
        }
    }
}
