/*
 * Copies each byte array or single value written to it into a target stream and then into a Coq
 * cache, and passes flushes and closes on to both. While r is true, which is the default, a cache
 * write failure goes to context.j.e instead of reaching the caller. p closes only the cache, after
 * which writes reach the target alone. bq closes both and drops both references.
 */
using System;
using System.Web;
using System.Security;

namespace dlo150p {
  // A stream that copies everything written to it into a cache stream.
  sealed class CoZ : Col {
    public
    CoZ(Col target, Coq cache, ChJ context)
      : base()
      {
	this.target = target;
	this.cache = cache;
	this.context = context;
      }

    public override void bq()
      // throws CodedException
      {
	if (this.target != null)
	  {
	    this.target.bq();
	    this.target = null;
	  }
	
	if (cache != null)
	  {
	    cache.bq();
	    cache = null;
	  }
      }
    
    public void p() {
      if (cache != null)
	{
	  cache.bq();
	  cache = null;
	}
    }

    public Coq Q() {
      Coq h = cache;
      return h;
    }

    public override void bN()
      // throws CodedException
      {
	if (this.target != null)
	  {
	    this.target.bN();
	  }
	
	if (cache != null)
	  {
	    cache.bN();
	  }
      }

    public override void jE(byte[] bytes)
      // throws CodedException
      {
	if (this.target != null)
	  {
	    this.target.jE(bytes);
	  }
	
	if (cache != null)
	  {
	    // With r false, a cache failure propagates, but the target already holds the bytes.
	    if (r == false)
	      cache.jE(bytes);
	    else
	      {
		try
		  {
		    cache.jE(bytes);
		  }
		catch (System.Exception error)
		  {
		    context.j.e("Could not write to cache stream.", error);
		  }
	      }
	  }
      }

    public override void jE(Int32 value)
      // throws CodedException
      {
	if (this.target != null)
	  {
	    this.target.jE(value);
	  }
	
	if (cache != null)
	  {
	    if (r == false)
	      cache.jE(value);
	    else
	      {
		try
		  {
		    cache.jE(value);
		  }
		catch (System.Exception error)
		  {
		    context.j.e("Could not write to cache stream.", error);
		  }
	      }
	  }
      }
    
    public Boolean r = true;
    ChJ context = null;
    private Col target = null;
    Coq cache = null;
    
  }
} // namespace dlo150p
