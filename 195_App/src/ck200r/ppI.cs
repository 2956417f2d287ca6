/*
 * Sorts hOX items by the length of the path spec that ppQ.Df returns for each item's M() name,
 * shorter first, and breaks ties with Vb.oo on the names.
 */
using System.Collections;
using ck200r.o200r;

namespace ck200r
{
	internal sealed class ppI : IComparer
	{
	   private ppQ schemaMap;
	   internal ppI(ppQ schemaMap)
	   {
		   this.schemaMap = schemaMap;
	   }

        public int Compare(object a, object b)
        {
    	    hOX first;
    	    hOX second;
    	    string firstPath;
    	    string secondPath;
    	    int result;
    	    try
    	    {
    		    first = (hOX)a;
    		    second = (hOX)b;
    		    firstPath = schemaMap.Df(first.M());
    		    secondPath = schemaMap.Df(second.M());
    		    if (firstPath.Length >= secondPath.Length)
    		    {
    			    if (firstPath.Length == secondPath.Length)
    			    {
    				    result = Vb.oo(first.M(), second.M());
    			    }
    			    else
    			    {
    				    result = 1;
    			    }
    		    }
    		    else
    		    {
    			    result = -1;
    		    }
    	    }
    	    catch (fD)
    	    {
    		    return 0;
    	    }
    	    return result;
	  }
	}
}
