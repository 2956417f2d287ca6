using System;
using MelmeTro;
using System.Security.Cryptography;

namespace dwo240f
{
    internal class JZW
    {
	    private static object syncRoot = new object();
	    public static String w(String dropboxPath) {
		    JqO sb = new JqO();
		
		    for(int i = 0; i < dropboxPath.Length; i++) {
		    	var c = dropboxPath[i];
		    	if(c >= 32 && c <= 126 && c != '"' && c != '\\') {
		    		sb.Pu(c);
		    	} else {
		    		 sb.Pu("\\u");
                     sb.Pu(string.Format("{0:x4}", (int)(c)));
		    	}
		    }
		    
		    return sb.ToString();
	    }
    } 
}
