/*
 * A sealed dTW subclass that only forwards its dTB to the base constructor.
 */
namespace dpp230u {
    internal sealed class dTE : dTW {
        public dTE(dTB b) : base(b) {
        }
    }
}
