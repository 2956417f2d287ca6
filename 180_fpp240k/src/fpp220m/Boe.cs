namespace fpp220m
{
    ///<summary>A cache that closes its items when they are evicted or cleared.</summary>
	internal class Boe : BoP<Bwm>
	{
		public Boe(int capacity) : base(capacity) { }

		protected internal override void lh(string key)
		{
			// The entry is still present here, because eviction removes it only after this call.
			Bwm item = this.U(key);
			bool missing = item == null;
			if (!missing)
			{
				item.s();
			}
        }

        protected internal override void ld(XKu<string, Bwm> all)
        {
            // Every item is closed before the cache is cleared.
            foreach (Bwm item in all.T())
            {
                item.s();
            }
        }
	}
}
