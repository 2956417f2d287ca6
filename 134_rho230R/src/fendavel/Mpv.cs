/*
 * Sets B(3) at construction and reapplies it after each base.uyc() reset.
 */
namespace fendavel {
    
    internal sealed class Mpv : Mal {
        public Mpv(object owner, object parent) : base(owner, parent) {
            this.B(3);
        }
        public override void uyc() {
            base.uyc();
            this.B(3);
        }
    }
}
