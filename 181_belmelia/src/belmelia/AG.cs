using System.Security.Cryptography.X509Certificates;
using System.Xml.Xsl;

namespace belmelia
{
    public interface AG
    {
        /**
        This method is used to mutate the SQL into URL/request to make the REST call.
        */
        void Kd();

        /**
        This methdo is called after the graph call is complete
        */
        void Kv();
    }
}
