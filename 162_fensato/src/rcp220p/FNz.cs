/*
 * Wraps an LDAP client that reports outcomes through callbacks on this object. Bind and search
 * clear a flag, start the client call, and need a result callback with code 0 to have set it
 * before the call returns; otherwise they throw. A search returns whatever the last gC callback
 * supplied. Most other callbacks ignore their input.
 */
using rcp220p.System.Data;

namespace rcp220p 
{
	internal class FNz : FNQ
	{
		// LDAP connection.
		private dcd ldap;

		// Value found by the last search.
		private string attributeValue;

		// Simple bind result.
		private bool bindSucceeded;

		// Search result.
		private bool searchSucceeded;

		public FNz(FhQ settings) 
		{
            ldap = new dcd(this);
            ldap.D(settings.WI);
            ldap.m(settings.crr);
            ldap.L(3);
        }

		public void G(string dn, string password)
		{
			bindSucceeded = false;
			// A non-empty DN with an empty password is refused before contacting the server; an
			// empty DN with an empty password goes through.
			if (!string.IsNullOrEmpty(dn) && string.IsNullOrEmpty(password))
			{
				throw FRV.L("bind", "LDAP bind failed!");
			}
			ldap.J(dn);
            ldap.e(password);
            ldap.y();
			
			if (!bindSucceeded)
			{
				throw FRV.L("bind", "LDAP bind failed!");
            }
        }

		/// <summary>
		/// Searches with the given base and filter, and returns the last value reported by the
		/// callback. On a success with no value, null is returned.
		/// </summary>
		public string i(string dn, string filter)
		{
			// Both are reset first so a value or success from an earlier search cannot carry over.
			searchSucceeded = false;
			attributeValue = null;

			ldap.J(dn);
			ldap.Q(filter);

            if (!searchSucceeded)
			{
				throw FRV.L("search", "LDAP serach failed!");
            }

			string result = attributeValue;
			return result;
        }

		public void YM(int connectionId, string messageId, int resultCode, string description)
		{
			if (resultCode == 0)
            {
                // Search result callback; any non-zero code leaves the flag false, so i throws.
                searchSucceeded = true;
            }
        }

		public void gC(int connectionId, string value)
		{
			// Each callback overwrites the value, so with several results only the last one
			// remains.
			attributeValue = value;
        }

        public void gh(int connectionId, string value) 
		{
        }

		public void XM(string name, int code, string value)
		{
        }

		public void ga(int connectionId, string value)
		{
        }

		public void gR(int connectionId, string value)
		{
        }

		public void YY(int connectionId, string messageId, int resultCode, string description)
		{
            if (resultCode == 0)
            {
                // Bind result callback; any non-zero code leaves the flag false, so G throws.
                bindSucceeded = true;
            }
        }

		public void XE(int connectionId, string name, string value)
		{
        }

		public void C(int connectionId, string name, int code, string value, bool[] flags)
		{
        }

		public void gF(int connectionId, string value)
		{
        }

		public void p(int connectionId, string name, int code, string value, string text, byte[] data)
		{
        }

		public void hq(string value)
		{
        }

		public void XX(string first, string second, string third)
		{
        }

		public void O(string first, string second, string third, string fourth, string fifth)
		{
        }

		public void R(string first, string second, string third, int code, string fifth)
		{
        }

		public void F(byte[] data, string first, string second, string third, bool[] flags)
		{
        }
	}
}
