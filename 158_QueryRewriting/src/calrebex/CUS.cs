/*
 * Performs an LDAP modify operation. hG returns the info block that describes the inputs and the
 * success output. aM reads the numbered attribute inputs from c, starting at suffix 1, and queues
 * each change on a new FF. It then sets the target DN, sends the request with g.q() and U(), and
 * writes resultcode, result and success back onto c.
 */
using System;
namespace calrebex {
	internal class CUS : CUg, Ol {
	  public string hG() {
	    return "<rsb:info desc='Perform an LDAP modify operation on the entry specified by DN.'>" + cns + "<input name=authdn        desc='The DN with which to bind to the server.  This DN should have permissions to modify attributes.' source=ldap_admindn required=true/>" + "<input name=password      desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true />" + "<input name=dn            desc='The DN of the entry to be modified on the server (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true />" + "<input name=attrType#     desc='The attribute type to be modified.' required=true />" + "<input name=attrValue#    desc='The new attribute value for the attribute specified in attribute type.'  required=true />" + "<input name=attrEncoding# desc='The encoding of the attribute value specified in attrValue.' values='UTF8,BASE64' required=true />" + "<input name=attrModOp#    desc='The modification to perform on the attribute specified in attrtype.  Accepted values are ADD, DELETE, or REPLACE.' values='ADD,DELETE,REPLACE' required=true  default='ADD'/>" + "<output name=success      desc='Indicates whether the attributes were modified successfully or not.'/></rsb:info>";
	  }

	  public void aM(Cgv c) {
	    cnk=c;
	    g=new FF(this);
	    cnm="modify";

	    Y(cnm);
	    N();

	    int i=1;
	    while (true) {
	      // Starts at 0, the ADD code, so any value other than DELETE or REPLACE is sent as ADD.
	      // For example, "replace" becomes "REPLACE" after ToUpper and maps to 2.
	      int iModOp=0;

	      string sModOp=c.pe("attrModOp#"+i).ToUpper();
	      if (sModOp.Equals("ADD"))
		      iModOp=0;
	      else if (sModOp.Equals("DELETE"))
		      iModOp=1;
	      else if (sModOp.Equals("REPLACE"))
		      iModOp=2;
	      
	      // The BASE64 comparison is case-sensitive. Inputs are numbered from 1, but FF slots
	      // start at 0, so attribute #1 uses slot i-1 = 0. The value is decoded by CnO.AT before
	      // it is stored.
	      if ("BASE64".Equals(c.pe("attrEncoding#"+i))) {
		      g.N(c.pe("attrType#"+i));
		      g.f(i-1,CnO.AT(c.pe("attrValue#"+i)));
		      g.A(i-1,iModOp);
	      }
	      else {
		      g.T(c.pe("attrType#"+i),c.pe("attrValue#"+i),iModOp);
	      }
	      
	      // Entry #1 is always processed. The loop stops at the first i with no attrType, so a gap
	      // such as #1, #2, #4 leaves out #4.
	      i++;

	      if (c.pe("attrType#"+i)==null)
		      break;
	    }
	    g.P(c.pe("dn"));
	    g.q();				
	    U();
	    
	    // Success means the result code from g.T() is exactly 0; any other code leaves B
	    // unchanged.
	    if (g.T()==0)
		    B=true;

	    c.hF("resultcode","" + g.T());
	    c.hF("result",g.f());
	    c.hF("success","" + B);

	    C();
	    c.hu((B)?"Entry modified successfully.":"Error "+c.pw().GetAttr("resultcode")+": "+c.pw().GetAttr("result"),null);
	  }
	}
}
