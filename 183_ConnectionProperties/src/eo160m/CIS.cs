/*
 * Stores options keyed by CIX, where the first value stored for a key wins, and reads them back as
 * bools. I(key, deflt) returns deflt when the key is absent or holds anything that is not a bool,
 * and I(key) uses false as that default. I() wraps this object in a new CIW.
 */
namespace eo160m {
    class CIS
    {
        private ClW<CIX, object> mProps = new ClW<CIX, object>();
        
        /// <summary>
        /// Returns this for chaining; m(k, true) followed by m(k, false) leaves true.
        /// </summary>
        public CIS m(CIX key, object val)
        {
            SetIfNotPresent(key, val);
            CIS rv = this;
            return rv;
        }
        
        public bool I (CIX key)
        {
            bool rv = I(key, false);
            return rv;
        }
        
        public bool I(CIX key, bool deflt)
        {
            object v = GetOrNull (key);
            bool rv;
            if( v is bool )
            {
                rv = (bool)v;
            }
            else
            {
                rv = deflt;
            }
            return rv;
        }
        
        public CIW I()
        {
            CIW rv = new CIW(this);
            return rv;
        }
        
        private void SetIfNotPresent(CIX key, object val)
        {
            if( !mProps.ContainsKey(key) )
            {
                mProps.m(key, val);
            }
        }
        
        /// <summary>returns null if there is no such value</summary>
        private object GetOrNull (CIX key)
        {
            object rv;
            if( mProps.ContainsKey(key) )
            {
                rv = mProps.K(key);
            }
            else
            {
                rv = null;
            }
            return rv;
        }
    }
}
