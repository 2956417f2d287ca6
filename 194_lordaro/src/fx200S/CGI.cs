/*
 * Passes the context and a CSY of kind AdminAuthURL to the inherited o.
 */
namespace fx200S {
    internal class CGI: ClE, EF {
        public void QQ(dmn context) {
            this.o(context, new CSY("AdminAuthURL"));
        }
    }
}
