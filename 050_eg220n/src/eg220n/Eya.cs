/*
 * Examines each ordering item and returns null for those whose expression answers `Po()` with
 * `Pl().V()` equal to `Eqn.B`. A bare name is first resolved through the select list of `duq`.
 */
namespace eg220n
{
    internal sealed class Eya : chX
    {
        /// <summary>
        /// One matcher is reused for every call, and its name is reset before each search.
        /// </summary>
        private NameMatcher<EIJ> matcher = new NameMatcher<EIJ>();

        protected override ERw JI(ERw a)
        {
            EID expression = a.M();
            if (expression is Eow)
            {
                var name = ((Eow)expression).V();
                matcher.e(name);
                var matches = new EIT<EIJ>();
                EqT.c<EIJ>(duq.Xz(), matches, matcher);
                // The lookup must find exactly one item and that item must answer `Po()`.
                // Otherwise the ordering item is returned unchanged.
                if (matches.M() != 1 || !matches.w(0).Po())
                {
                    return a;
                }

                expression = matches.w(0).Pm();
            }

            if (!expression.Po() || expression.Pl().V() != Eqn.B)
            {
                return a;
            }

            return null;
        }

        private sealed class NameMatcher<T> : EEa<T> where T : EIJ
        {
            private string name;

            public void e(string a)
            {
                name = a;
            }

            /// <summary>
            /// Returns 0 for an item whose `V()` matches the name through `cwn.@is`, and also for
            /// any `EqI` item. With an `EqI` item present, a name match can therefore yield two
            /// results and the lookup fails.
            /// </summary>
            public int Ao(T a)
            {
                if (null == (object)a)
                {
                    return -1;
                }

                if (cwn.@is(name, a.V()))
                {
                    return 0;
                }

                if (a is EqI)
                {
                    return 0;
                }

                return -1;
            }
        }
    }
}
