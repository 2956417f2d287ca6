namespace fx200S {
    internal class CGv: Clp, EF {
        public void QQ(dmn context) {
            G(context, new CSY("RefreshToken"));
        }
    }
}
