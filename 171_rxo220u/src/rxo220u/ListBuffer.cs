/*
 * Keeps a list of lists, a current list and a position, which Reset clears back to an empty start.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Xml.Serialization;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;  


namespace rxo220u
{
	internal sealed class ListBuffer
	{

	    private IList<WJl> 					current;
	    public void Reset()
		{
		    lists.Clear();
			current	= null;
			position	= 0;
	    }

		private IList<IList<WJl>>			lists		= new List<IList<WJl>>();
		private int							position		= 0;
	  
	}
}
