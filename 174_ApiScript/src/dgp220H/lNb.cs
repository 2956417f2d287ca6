namespace dgp220H {
    /// <summary>
    /// A schema which is a collection of views.
    /// </summary>
    internal sealed class lNb {
        public readonly string A;
        public readonly Xma<BsonTypeStatistics> I;

        protected internal lNb(string s) {
            A = s;
            I = new Xma<BsonTypeStatistics>();
        }

        public BsonTypeStatistics v(string s) {
            using (aPO<BsonTypeStatistics> it = I.n()) {
                while (it.MoveNext()) {
                    BsonTypeStatistics view = it.Current;
                    if (s.Equals(view.a)) {
                        return view;
                    }
                }
            }

            return null;
        }
    }
}
