/*
 * Sets B(2) at construction and reapplies it after each base.uyc() reset.
 */
namespace fendavel {
    
    internal sealed class MpW : Mal {
        public MpW(object owner, object parent) : base(owner, parent) {
            this.B(2);
        }
        public override void uyc() {
            base.uyc();
            this.B(2);
        }
    }
}
