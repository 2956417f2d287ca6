namespace rjo150K {
    internal sealed class LeL: LLZ, LeQ {
        private LPs connection;
        private Ltu  resultHandler;
        public LeL(LPs owner) {
            connection = owner;
        }

        public void L(string path, LwQ query, Ltu handler) {
            // The cast throws InvalidCastException when the query is not an LwL.
            LIJ request = ((LwL)query).w();
            // CF reads this field, so a second L call replaces the handler that earlier results
            // reach.
            resultHandler = handler;
            connection.bkl.V(path, request, this);
        }

        public LwQ[] jU(string path, LwQ query) {
            LIJ request = ((LwL)query).w();
            LJZ results = connection.bkl.w(path, request);
            // A null result stays null here rather than becoming an empty array.
            LwQ[] entries = results == null ? null: (LwQ[])results.ToArray(typeof(LwQ));
            return entries;
        }

        public void CF(LJZ results) {
            // With no handler or no results, nothing is delivered.
            bool skip = resultHandler == null | results == null;
            if (!skip) {
                resultHandler.e((LwQ[])results.ToArray(typeof(LwQ)));
            }
        }
    }
}
