/*
 * Extends the dTI rewrite. When the result carries a GXs limit and there are no kind-7 hints, the
 * inner query's limit is widened by the offset.
 */
namespace dpp230u {
    internal sealed class dTn : dTI {
        public dTn(dTB b) : base(b) {
        }
        protected override GTz ue(dTB query, dEF context) {
            GXd statement = (GXd)base.ue(query, context);
            if (statement == null) {
                return null;
            }
            GOF limit = statement.F();
            if (!(limit is GXs)) {
                return statement;
            }
            Gnn<object> hints = query.p((GzX)7);
            if (hints != null) {
                return statement;
            }
            int offset = statement.p();
            int count = statement.T();
            // For example, offset 10 and count 5 set the inner limit to 15. A count of -1 or an
            // offset of 0 leaves the inner query unchanged.
            if (count > -1 && offset > 0) {
                count += offset;
                GXs newLimit = new GXs(new GXh(11, (object)count, (dVd)null));
                GXd inner = (GXd)statement.oM().W();
                inner.g(newLimit);
            }
            return statement;
        }
    }
}
