/////////
// CacheTruncateStatement //
///////
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    internal sealed class CacheTruncateStatement : ReaderStatement
    {
        /////////////
        // Methods //
        ///////////
protected internal override DataReaderResult CreateResult()
        {
            // Outside offline mode nothing is truncated and an empty iNF is returned.
            if (!this.Context.GetBooleanProperty("offline", false))
            {
                return new iNF();
            }
            ISchemaCache cache = this.Context.GetSchemaCache();
            ConnectionHost host;
            // With autocache, the existing host bqy is reused. Otherwise a new host is built from
            // cache.W() and cache.b() and given the context through LH.
            if (this.Context.GetBooleanProperty("autocache", false))
            {
                host = cache.bqy;
            }
            else
            {
                host = new ConnectionHost(cache.W(), cache.b());
                host.LH(this.Context);
            }
            host.cad = this.Context;
            if (this.Context.GetVerbosity() > 10)
            {
                host.G = false;
            }
            // The chosen host replaces cache.w for statements that read it later.
            cache.w = host;
            // The command becomes "CACHE WITH TRUNCATE " plus Rl().Y() of the original query; null
            // parameters become an empty list.
            CommandTextInfo truncateQuery = CommandTextInfo.h("CACHE WITH TRUNCATE " + this.Query.Rl().Y());
            return cache.K(null, host, truncateQuery.RV(), this.Parameters != null ? this.Parameters : new ParameterList());
        }
    }
}
