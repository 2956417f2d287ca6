using System;

namespace qualaria
{
	internal class hpF
	{
		public static string q(string dn, string server) 
		{
            string d = dn;
            string prefix = "LDAP://";
            if (dn.StartsWith(prefix))
            {
                d = NJx.I(dn, prefix.Length, dn.Length);
                if (d.StartsWith(server))
                {
                    d = NJx.I(dn, prefix.Length + server.Length + 1, dn.Length);
                } else {
                    throw hpd.I("LDAP Utilities", "The server specified in the DN does not match the server specified in the connection string.", new object[0]);
                }
            }
            return d;
		}
		/// <summary>
		/// Returns the numeric suffix after the last underscore, or -1. For example, "tel_3" gives
		/// 3 and "tel_x" gives -1.
		/// </summary>
		public static int C(string name) 
		{
            if (name.IndexOf("_") >= 0)
            {
                string suffix = NJx.D(name, name.LastIndexOf("_") + 1);
                if (KQ.kS(suffix))
                {
                    return KQ.U(suffix, -1);
                }
            }
            return -1;
		}
		/// <summary>
		/// Strips a numeric suffix, so "tel_3" gives "tel". Names without a numeric suffix are
		/// returned unchanged.
		/// </summary>
		public static string X(string name) 
		{
            if (name.IndexOf("_") >= 0)
            {
                string suffix = NJx.D(name, name.LastIndexOf("_") + 1);
                if (KQ.kS(suffix))
                {
                    return NJx.I(name, 0, name.LastIndexOf("_"));
                }
            }
            return name;
		}
	}
}
