/*
 * Collects everything written to it in a CxJ buffer. When closed, it saves the buffered bytes to
 * filePath through the file.service object of the owning context. The constructor sets isRemote
 * false, so a close writes whenever filePath is set and does nothing when filePath is null. A
 * CodedException from the file service comes out as an IOException carrying its message.
 */
using System;
using System.Web;
using System.Security;
namespace dlo150p {
  sealed class Coq : Col {
    public
    Coq(String path, ChJ owner)
      : base()
      {
	isRemote = false;
	
	buffer = new CxJ();
	context = owner;
	filePath = path;
      } // End: Constructor ...
    
    /// <summary>
    /// h and D read and replace filePath, and A and K do the same for targetUrl.
    /// </summary>
    public String h() {
      String d = filePath;
      return d;
    }

    public String A() {
      String d = targetUrl;
      return d;
    }

    public void D(String value) {
      filePath = value;
    }

    public void K(String value) {
      targetUrl = value;
    }

    public override void bq()
      // throws CodedException
      {
	byte[] result = buffer.A();
	if (isRemote == false)
	  {
	    if (filePath != null)
	      {
		CfB service = (CfB)context.VQ("file.service");
		{ // Begin: Try ...
		  try {
		    Col c = (Col)service.dz(filePath, "wf", true);
		    c.Vb(result, 0, result.Length);
		    c.bq();
		  } catch(CodedException error) {
		    throw new System.IO.IOException(error.m()) ;
		  }
		} // End: Try ...
	      }
	  }
      } // End: Method ...

    public override void jE(byte[] bytes)
      // throws CodedException
      {
	buffer.A(bytes);
      }

    public override void jE(Int32 value)
      // throws CodedException
      {
	buffer.w(value);
      }

    CxJ buffer = null;
    String targetUrl = null;
    Boolean isRemote = true;

    ChJ context = null;
    String filePath = null;

  }
} // namespace dlo150p
