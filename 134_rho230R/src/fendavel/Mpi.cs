/*
 * An MaD subtype that sets uMZ(0) when it is constructed.
 */
namespace fendavel {
    
    internal sealed class Mpi : MaD {
        public Mpi(object owner, object parent) : base(owner, parent) {
            this.uMZ(0);
        }
    }
}
