/*
 * Value built with D(18) and 192 with getters, setters and N-based checks over indexes 0 to 10.
 * Defaults differ by getter: Address gives null, Timeout and DefaultLifetime give 0 and Dynamic
 * gives false, while ExpiryPolicy and DurableMode pass no default to kF.
 */
namespace QueryRewriting
{
    internal sealed class SourceTerminus : EncodedValue
    {
        public string Address()
        {
            return k(base.k(0), (string) null);
        }

        public long Timeout()
        {
            return W(base.k(1), 0L);
        }

        public bool Dynamic()
        {
            return I(base.k(2), false);
        }

        public int ExpiryPolicy()
        {
            return kF(base.k(3));
        }

        public int DurableMode()
        {
            return kF(base.k(4));
        }

        public long DefaultLifetime()
        {
            return W(base.k(9), 0L);
        }

        public long RetryCount()
        {
            // Uses l with default 0, and its setter uses D, unlike the other numeric members,
            // which use W and S.
            return l(base.k(10), 0L);
        }

        /// <summary>
        /// The checks pass to N the indexes used elsewhere: 3 for ExpiryPolicy, 4 for DurableMode,
        /// 5 for SetFilterSet, 9 for DefaultLifetime and 10 for RetryCount.
        /// </summary>
        public bool IsDurableFlag()
        {
            return N(3);
        }

        public bool IsAnonymous()
        {
            return N(4);
        }

        public bool IsBrowsing()
        {
            return N(5);
        }

        public bool HasFilter()
        {
            return N(9);
        }

        public bool IsDefaulted()
        {
            return N(10);
        }

        public void SetAddress(string s)
        {
            c(EncodedValue.kc(s), 0);
        }

        public void SetTimeout(long g)
        {
            c(EncodedValue.S(g), 1);
        }

        public void SetDynamic(bool g)
        {
            c(EncodedValue.F(g), 2);
        }

        public void SetExpiryPolicy(int k)
        {
            c(EncodedValue.O(k), 3);
        }

        public void SetDurableMode(int k)
        {
            c(EncodedValue.O(k), 4);
        }

        public void SetFilterSet(FilterSet h)
        {
            c(h, 5);
        }

        /// <summary>
        /// Indexes 5 and 6 take whole FilterSet and OutcomeRecord values; this class has no getter
        /// for either.
        /// </summary>
        public void SetOutcome(OutcomeRecord t)
        {
            c(t, 6);
        }

        public void SetDefaultLifetimeValue(long g)
        {
            c(EncodedValue.S(g), 9);
        }

        public void SetRetryCount(long g)
        {
            c(EncodedValue.D(g), 10);
        }

        public SourceTerminus()
        {
            W(EncodedValue.D(18L));
            c(192);
        }
    }
}
