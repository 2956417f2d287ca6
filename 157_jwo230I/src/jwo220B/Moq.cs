/*
 * Holds SOAP fault paths and flags. It also builds a WSDL address from a service and version, and
 * a WS-Security UsernameToken SOAP header.
 */
namespace jwo220B
{
    class Moq
    {
        /// <summary>
        /// Paths of the fault text and fault code elements in a SOAP envelope.
        /// </summary>
        public static string[] E = new string[] {"/Envelope/Body/Fault/faultstring"};
        public static string[] T = new string[] {"/Envelope/Body/Fault/faultcode"};
        public static bool d = true;
        public static bool G = false;
        public static bool V = false;

        public static string F(string service, string version)
        {
            string result;

            // A "v" prefix is added when missing, so "30.0" and "v30.0" give the same address.
            if (!version.StartsWith("v"))
            {
                version = "v" + version;
            }

            result = tx.jj("https://community.workday.com/sites/default/files/file-hosting/productionapi/{0}/{1}/{0}.wsdl", new string[] { tx.hh(service), tx.hh(version) });

            return result;
        }
        
        public static string j(string user, string password, string tenant)
        {
            string result;

            // A user name containing '@' is sent as it is. Otherwise "@" and the tenant are
            // appended, so user1 with tenant1 gives user1@tenant1. Both values pass through tx.hd
            // before insertion.
            if (!tx.hB(user) && (user.IndexOf('@') > -1))
            {
                result = tx.jj("  <soapenv:Header>\r\n    <wsse:Security>\r\n      <wsse:UsernameToken>\r\n        <wsse:Username>{0}</wsse:Username>\r\n         <wsse:Password>{1}</wsse:Password>\r\n      </wsse:UsernameToken>\r\n    </wsse:Security>\r\n  </soapenv:Header>\r\n", new string[] { tx.hd(user), tx.hd(password) });
            }
            else
            {
                result = tx.jj("  <soapenv:Header>\r\n    <wsse:Security>\r\n      <wsse:UsernameToken>\r\n        <wsse:Username>{0}</wsse:Username>\r\n         <wsse:Password>{1}</wsse:Password>\r\n      </wsse:UsernameToken>\r\n    </wsse:Security>\r\n  </soapenv:Header>\r\n", new string[] { tx.hd(user + "@" + tenant), tx.hd(password) });
            }

            return result;
        }
    }
}
