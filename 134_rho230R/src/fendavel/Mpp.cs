/*
 * Sets B(1) at construction and reapplies it after each base.uyc() reset.
 */
namespace fendavel {
    
    internal sealed class Mpp : Mal {
        public Mpp(object owner, object parent) : base(owner, parent) {
            this.B(1);
        }
        public override void uyc() {
            base.uyc();
            this.B(1);
        }
    }
}
