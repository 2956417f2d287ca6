/////////
// CacheReadStatement //
///////
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    /// <summary>
    /// Runs against the host passed to the constructor rather than one taken from the schema cache.
    /// </summary>
    internal sealed class CacheReadStatement : ReaderStatement
    {
        //////////////
        // Fields //
        ///////////
private ConnectionHost host;

        //////////////////
        // Constructors //
        ////////////////
public CacheReadStatement(ConnectionHost e)
        {
            this.host = e;
        }

        /////////////
        // Methods //
        ///////////
protected internal override DataReaderResult CreateResult()
        {
            ConnectionHost e = this.host;
            // Only mode 1 with no Rb() is handled here. Otherwise offline mode fails with error
            // 450, and any other case returns null, which Execute reports as an unsupported query.
            if (this.Mode == 1 && this.Query.Rb() == null)
            {
                e.LH(this.Context);
                e.LD();
                DataReaderResult result;
                try
                {
                    result = e.nH(new MetadataCommand(this.Query, 1), this.Parameters, this.Level);
                }
                catch
                {
                    // Lw follows LD on failure. On success it runs only when CommandTextInfo.v is
                    // false for the query text.
                    e.Lw();
                    throw;
                }
                if (!CommandTextInfo.v(this.Query.b()))
                {
                    e.Lw();
                }
                return result;
            }
            if (this.Context.GetBooleanProperty("offline", false))
            {
                throw ErrorWrapper.h(450);
            }
            return null;
        }
    }
}
