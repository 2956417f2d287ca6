/////////
// ReaderStatement //
///////
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using nQ.ZTd;

namespace TwitterConnector
{
    /// <summary>
    /// Adds reader helpers used by the cache statements, plus a Finish that builds a sink handler
    /// and hands it to the context.
    /// </summary>
    abstract internal class ReaderStatement : QueryStatement
    {
        /////////////
        // Methods //
        ///////////

protected	internal IDataReader OpenQueryReader(ConnectionHost e, string r, int t)
		{
			try
			{
				e.h();
                // h runs before the reader opens, and any failure calls K before rethrowing
                // wrapped. OpenCommandReader below is the same except that it opens with d instead
                // of v.
                IDataReader sdrObject = e.v(r, ConnectionHelper2.p(t) | CommandBehavior.KeyInfo, this.Parameters);
				
				return sdrObject;
			}
			catch (Exception ex)
			{
				e.K();
				throw ErrorWrapper.c(ex);
			}
		}

protected	internal IDataReader OpenCommandReader(ConnectionHost e, string r, int t)
		{
			try
			{
				e.h();
                IDataReader sdrObject = e.d(r, ConnectionHelper2.p(t) | CommandBehavior.KeyInfo, this.Parameters);
				
				return sdrObject;
			}
			catch (Exception ex)
			{
				e.K();
				throw ErrorWrapper.c(ex);
			}
		}

protected internal override DataReaderResult Finish(DataReaderResult e)
		{
			e = base.Finish(e);
			// The owner is resolved afresh from the current query rather than read from the Owner
			// field.
			ISinkHandler ihZObject = new ISinkHandler(this.Context, this.ResolveOwnerTable(), this.Query);
			ihZObject.v(e);
			this.Context.SetSinkHandler(ihZObject);
			return e;
		}

protected internal iEO CreateResultSet(ConnectionHost e, string r, IDataReader t)
		{
			try
			{
				iEl iElObject = new iEl(this.Context, e, t, r);
				// The command bound to iEl.W() supplies the query node that iEl is attached to
				// before the iEO is built; a failure calls K on the host.
				CommandTextInfo itQObject = MetadataSourceBinding.S(iElObject.W());
				IQueryNode iURObject = itQObject.i();
				iURObject.xo(iElObject);
				return new iEO(e, t, iURObject, this.Context);
			}
			catch (Exception ex)
			{
				e.K();
				throw ErrorWrapper.c(ex);
			}
		}
    }
}
