/*
 * A sealed dTW subclass that only forwards its dTB to the base constructor.
 */
namespace dpp230u {
    internal sealed class dTF : dTW {
        public dTF(dTB b) : base(b) {
        }
    }
}
