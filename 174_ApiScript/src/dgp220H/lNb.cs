namespace dgp220H {
    /// <summary>
    /// A schema which is a collection of views.
    /// </summary>
    internal sealed class lNb {
        public readonly string A;
        public readonly Xma<lNm> I;

        protected internal lNb(string s) {
            A = s;
            I = new Xma<lNm>();
        }

        public lNm v(string s) {
            using (aPO<lNm> it = I.n()) {
                while (it.MoveNext()) {
                    lNm view = it.Current;
                    if (s.Equals(view.a)) {
                        return view;
                    }
                }
            }

            return null;
        }
    }
}
