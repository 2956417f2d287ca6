/*
 * Lazily builds and caches one UPR for a NIP, with the building done by the subclass's Or. g picks
 * that subclass from the owner's current level, one per listed level and NIf for any other value.
 * L hands out numbered names from a counter shared by all instances.
 */
namespace reo220Q
{
    internal abstract class NIq
    {
        private NIP owner;

        private UPR cached;

        protected abstract UPR Or(NIP planner);

        public NIq(NIP owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Or runs only while the cache is null. A null result is not cached, so Or runs again on
        /// the next call.
        /// </summary>
        public UPR T()
        {
            bool hasCached = this.cached != null;

            if (!hasCached)
            {
                this.cached = this.Build();
            }

            UPR result = this.cached;

            return result;
        }

        private UPR Build()
        {
            UPR result = this.Or(this.owner);

            return result;
        }

        public virtual bool Uq()
        {
            bool result = true;

            return result;
        }

        public static NIq g(NIP owner)
        {
            switch (owner.Q())
            {
                case ULK.eO:
                {
                    return new NIY(owner);
                }

                case ULK.eP:
                {
                    return new NIx(owner);
                }

                case ULK.eQ:
                {
                    return new NIW(owner);
                }

                case ULK.vn:
                {
                    return new NIm(owner);
                }

                case ULK.eT:
                {
                    return new NIL(owner);
                }

                case ULK.yM:
                {
                    return new NIR(owner);
                }

                case ULK.yL:
                {
                    return new NId(owner);
                }

                case ULK.vi:
                {
                    return new NIz(owner);
                }

                case ULK.vq:
                {
                    return new NhC(owner);
                }

                case ULK.eV:
                {
                    return new NhU(owner);
                }

                case ULK.eW:
                {
                    return new NhN(owner);
                }

                default:
                {
                    return new NIf(owner);
                }
            }
        }

        /// <summary>
        /// Appends the counter's current value and then increments it, so calls with "t" give
        /// "t1000" and then "t1001". The counter is static, so numbers continue across all
        /// instances and prefixes.
        /// </summary>
        public static string L(string prefix)
        {
            string result = prefix + NIq.counter++;

            return result;
        }

        private static int counter = 1000;
    }
}
