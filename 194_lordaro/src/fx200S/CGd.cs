/*
 * Passes the context and a CSY of kind AuthURL to the inherited j.
 */
namespace fx200S {
    internal class CGd: ClF, EF {
        public void QQ(dmn context) {
            this.j(context, new CSY("AuthURL"));
        }
    }
}
