////////
// CacheSelectStatement //
//////
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    internal sealed class CacheSelectStatement : ReaderStatement
    {
        /////////////
        // Methods //
        ///////////

protected internal override DataReaderResult CreateResult()
        {
            ISchemaCache c = this.Context.GetSchemaCache();
            ConnectionHost ilHObject = null;
            // Host w is used only when both offline and autocache are false; if either is true,
            // the host comes from bqy.
            if (this.Context.GetBooleanProperty("offline", false) == false && this.Context.GetBooleanProperty("autocache", false) == false)
            {
                ilHObject = c.w;
            }
            else
            {
                ilHObject = c.bqy;
            }

            CommandTextInfo itQObject = this.GetQuery();
            try
            {
                // Rq().a() becomes the result set's name, while Rq().HB() is the text actually
                // run.
                string text = itQObject.Rq().a();
                // Level is forced to 0, so the reader opens with ConnectionHelper2.p(0) plus
                // KeyInfo whatever level the caller set.
                this.Level = 0;

                
                IDataReader sdrObject = this.OpenQueryReader(ilHObject, itQObject.Rq().HB(), this.Level);
                

                return this.CreateResultSet(ilHObject, text, sdrObject);

            }
            catch (Exception ex)
            {
                // Any failure in opening or wrapping calls K on the chosen host and rethrows
                // through ErrorWrapper.c.
                ilHObject.K();
                throw ErrorWrapper.c(ex);
            }
        }
    }
}
