/*
 * Renames an LDAP entry. aM binds with the usual Y and N sequence, passes the entry DN and the new
 * RDN to FF, runs the request with U(), and then writes resultcode, result and modified onto c.
 */
using System;
namespace calrebex {
	internal class CUn : CUg, Ol {
	  public string hG() {
	    return "<rsb:info desc='Perform an LDAP modify RDN operation on the entry specified by DN.'>" + cns + "<input name=authdn      desc='The DN with which to bind to the server.  This DN should have permissions to modify.' source=ldap_admindn required=true/>" +"<input name=password    desc='The password used to authenticate to the LDAP server, if any.' source=ldap_adminpwd required=true/>" +"<input name=dn          desc='The DN of the entry to perform an LDAP ModifyRDN operation on (ex: cn=SomeEntry,ou=Employees,dc=Server).' required=true/>" +"<input name=newRDN      desc='The new RDN for the entry specified by DN (ex: cn=RenamedEntry).' required=true/>" +"<output name=modified   desc='Boolean type response on whether or not the RDN was modified successfully.'/></rsb:info>";
	  }

	  public void aM(Cgv c) {
	    cnk=c;
	    g=new FF(this);
	    cnm="modifyrdn";
	    Y(cnm);
	    N();
	    
	    // The DN selects the entry, and Rf sets the new RDN for it, such as cn=RenamedEntry.
	    g.P(c.pe("dn"));
	    g.Rf(c.pe("newRDN"));
	    U();
	    
	    // Only a result code of 0 counts as modified; any other code is reported with its text in
	    // the message.
	    if (g.T()==0)
		    B=true;

	    c.hF("resultcode","" + g.T());
	    c.hF("result",g.f());
	    c.hF("modified","" + B);
	    C();
	    c.hu("The modification was "+((B)?"successful":"unsuccessful with code "+c.pw().GetAttr("resultcode")+": "+c.pw().GetAttr("result"))+".",null);
	  }
	}
}
