/*
 * Sets the static members W, u and L, reached through XaP, to 0, 1 and 2 when XPf is first used.
 */
namespace rro150h {
    using System.ComponentModel.Design;
    using System.Data.Common;

    internal sealed class XPf : XaP {
        static XPf() {
            W = 0;
            u = 1;
            L = 2;
        }
    }
}
