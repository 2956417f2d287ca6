/*
 * Lets items of type JCe act as keys for the string cache it extends: each method uses the item's
 * L() value as the key, and a null item counts as absent.
 */
namespace fpp220m
{
    ///<summary>A string-keyed cache that also accepts items providing their own key.</summary>
	internal class BoP<TValue> : Bou<TValue>
	{
        public BoP(int capacity) : base(capacity) { }

		public TValue D(JCe item)
		{
			TValue result;
			if (item != null)
			{
				// The key from L() still passes through the base lower-casing and empty check, so
				// an empty key returns the default.
				TValue found = U(item.L());
				result = found;
			}
			else
			{
				TValue none;
				none = default(TValue);
				result = none;
			}
			return result;
        }

        public void M(JCe item, TValue value)
        {
            if (item != null)
            {
                this.H(item.L(), value);
            }
        }

		public bool U(JCe item)
		{
			bool contains = item != null && this.p(item.L());
			return contains;
		}
	}
}
