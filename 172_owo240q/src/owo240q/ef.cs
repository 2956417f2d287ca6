/*
 * Provides an abstract DbCommand base whose finalizer and Dispose both end up in one disposal path
 * that swallows exceptions, and declares four internal abstract members for subclasses.
 */
using owo240q;

namespace owo240q
{using System;
using System.Collections;
using System.Data.Common;

public abstract class ef : System.Data.Common.DbCommand
{ internal System.Data.Common.DbDataReader q;

	~ef()
	{
		try {
			Dispose(false);
		} catch {}
	}

    protected sealed override void Dispose(bool disposing)
    {
        try
        {
            // Close runs only on explicit disposal; base disposal and finalizer suppression run in
            // finally, even when Close throws.
            if (disposing) Close();
		} 
		catch {}
        finally
        {
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }
	}
    
    /// <summary>
    /// Close this command when it is disposed.
    /// </summary>
    protected virtual void Close()
    {
    }

    internal abstract mRD DeriveParameters();

    internal abstract ezh GetSqlParser(string cmdText);

    internal abstract eTe GetEvdeFenStatement();
    
    internal abstract Hashtable GetContextVariables();
}

}
