/*
 * An MaD subtype that sets uMZ(4) when it is constructed.
 */
namespace fendavel {
    
    internal sealed class Mpf : MaD {
        public Mpf(object owner, object parent) : base(owner, parent) {
            this.uMZ(4);
        }
    }
}
