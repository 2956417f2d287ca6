/*
 * A sealed dTW subclass that only forwards its dTB to the base constructor.
 */
namespace dpp230u {
    internal sealed class dTq : dTW {
        public dTq(dTB b) : base(b) {
        }
    }
}
