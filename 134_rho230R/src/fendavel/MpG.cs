/*
 * An MaD subtype that sets uMZ(3) when it is constructed.
 */
namespace fendavel {
    
    internal sealed class MpG : MaD {
        public MpG(object owner, object parent) : base(owner, parent) {
            this.uMZ(3);
        }
    }
}
