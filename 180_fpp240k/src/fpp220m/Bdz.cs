namespace fpp220m
{
    ///<summary>Holds a shared registry of objects keyed by setting.</summary>
	internal partial class Bdz
	{
        ///<summary>Creates an empty registry.</summary>
        public Bdz() { }

        ///<summary>The shared registry instance.</summary>
		public static Bdz dki = new Bdz();

        ///<summary>The shared lock object.</summary>
		public static object dkj = new object();

        ///<summary>Initializes the shared registry.</summary>
        static Bdz()
        {
            // Default settings.
            dki.M(OB.URL, new Boa());
        }

        ///<summary>Sets one of the registered objects; a null value removes it.</summary>
        /// <param name="key">The key of the entry.</param>
        /// <param name="value">The value of the entry.</param>
        public void M(OB key, object value)
		{
            // A null value is never stored, so a lookup that returns null always means "no entry".
            if (value == null)
            {
                entries.W(key);
            }
            else
            {
                entries.qS(key, value);
            }
        }

        ///<summary>Returns one of the registered objects.</summary>
        /// <param name="key">The key of the entry to return.</param>
        /// <returns>The registered object, or null if there is none.</returns>
        public object M(OB key)
		{
			// The key is checked first so that a missing key returns null rather than going to G.
			object value = entries.ContainsKey(key) ? entries.G(key) : null;
			return value;
		}

        /// <summary>
        /// The registered objects.
        /// </summary>
		XKu<OB, object> entries = new XKu<OB, object>();
    }
}
