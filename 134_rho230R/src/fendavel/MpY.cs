/*
 * An Mst subtype that sets uMZ(0) when it is constructed.
 */
namespace fendavel {
    
    internal sealed class MpY : Mst {
        public MpY(object owner, object parent) : base(owner, parent) {
            this.uMZ(0);
        }
    }
}
