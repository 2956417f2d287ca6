/*
 * Replays a saved feed from the memory or disk cache into the current context, as a header and
 * then rows. baseUrl from the constructor and path from jG are joined into url at the start of
 * each Ra call, so jG has to come first. jb always throws, because no info exists for cached
 * calls.
 */
using System;
using System.Web;
using System.Security;
namespace dlo150p {
  sealed class Com : Cow {
#region Constructors and Destructors
    public         Com(String prefix)  {
      baseUrl = prefix;
    }
#endregion

    // ------------------------------------------------------------
#region Setters
    public void jG(String value) {
      path = value;
    }
#endregion

    // ------------------------------------------------------------
#region Public Methods
    public
    void Ra(ChJ context, Boolean option)
      // throws CodedException
      {
	url = baseUrl + path;
	
	{
	  CJu store = null;
	  ObjectList records = null;
	  // look in memory and disk space..
	  String dir = "";
	  Int32 type = 0;
	  Cat header; Cat row;
	  // see if we need to lookup in memory..
	  if (url.IndexOf("rsbcache://local/mem/") != -1)
	    records = (ObjectList)context.S.D(url);
	  else if (url.IndexOf("rsbcache://local/disk/") != -1)
	    {
	      // For disk lookups, a CJu store is opened on the part of url past the disk prefix's
	      // length, and its records are read from store.n().
	      dir = Cuo.c(url, "rsbcache://local/disk/".Length);
	      type = CJu.M;
	      store = new CJu((String)context.bya.B(), Cff.cY(dir));
	      store.bwv = type;
	      store.j = CJu.i;
	      store.m(context);
	      records = store.n();
	    }
	  else
	    throw new CodedException("rsb:saved_feed" , "The URL specified '" + url + "', is not a valid MelmeTro saved feed URL.");
	  if (records != null)
	    {
	      // Record 0 becomes the header and each later record becomes a row passed to context.VF,
	      // so three records give one header and two rows. An empty list emits nothing, while a
	      // null one throws.
	      if (records.t() > 0)
		{
		  header = context.VB();
		  row = context.VD();
		  header.Rz((Cat)records.e(0), true);
		  for (Int32 index = 1; index < records.t() ; index++)
		    {
		      Cat record = (Cat)records.e(index);
		      row.jT("*");
		      row.Rz(record, true);
		      context.VF(row);
		    }
		}
	    } // End: If (...
	  else
	    throw new CodedException("rsb:saved_feed" , "The feed '" + url + "' is not one of the saved feeds.");
	}
      }
    
    public
    Chf jb(ChJ context)
      // throws CodedException;
      {
	throw new CodedException("info_not_available" , "Info is not available for cached calls.");
      }

    
    String url;
#endregion

    // ------------------------------------------------------------
#region Data Members

    String path = "";
    String baseUrl = "";
#endregion
  }
} // namespace dlo150p
