/*
 * Passes the context and a CSY of kind AccessToken to the inherited G.
 */
namespace fx200S {
    internal class CGX: Clp, EF {
        public void QQ(dmn context) {
            G(context, new CSY("AccessToken"));
        }
    }
}
