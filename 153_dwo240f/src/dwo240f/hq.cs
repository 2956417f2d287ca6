/*
 * Base for query contexts such as hE. Subclasses supply the connection, metadata, resolver and
 * query execution, while this class keeps a lazily created string-keyed object map in bkj, a flag
 * in bki and a second map in bkk for subclasses to fill.
 */
namespace dwo240f
{
    internal abstract class hq
    {

        protected bool bki = false;
        protected DPL<string, object> bkj;
        protected DPL<string, object> bkk;

        public abstract kE Au();
        public abstract DJJ AB();
        public abstract DJJ AN();
        public abstract hr Ar();
        public abstract ggr Ak();
        public abstract DDW AO(gXg reference);
        public abstract gLX AA(gXD query);
        public abstract bool AP();
        public abstract DPL<string, object> AC();

        public virtual object U(string key)
        {
            object value = null;
            if (this.bkj != null)
            {
                value = this.bkj.S(key);
            }

            return value;
        }

        /// <summary>
        /// The map is created on the first write. A null value for an existing key goes to Q; a
        /// null for an absent key, and any non-null value, goes to e.
        /// </summary>
        public virtual void c(string key, object value)
        {
            if (this.bkj == null)
            {
                this.bkj = new DPL<string, object>();
            }
            if (value == null && this.bkj.ContainsKey(key))
            {
                this.bkj.Q(key);
            }
            else
            {
                this.bkj.e(key, value);
            }
        }

        public virtual void AM()
        {
            if (this.bkj != null)
            {
                this.bkj.Clear();
            }
        }
    }
}
