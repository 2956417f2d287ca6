/*
 * Runs an LDAP search. aM sets the base DN and scope, builds column-to-format and
 * column-to-encoding maps from paired numbered inputs, and reads the time, page and size limits.
 * It then sets the sort, the limits, return-values and the attribute list on FF, logs the
 * settings, sets the filter, and runs the search with P() and U(). Unlike the other operations
 * here, it writes no result attributes onto c itself.
 */
using System;
namespace calrebex {
	internal class CUy : CUg, Ol {
		/// <summary>
		/// Created with each instance. aM does not use it.
		/// </summary>
		internal CRa T;
			
		public CUy() {
			T=new CRa();
		}

	  public string hG() {
    return "<rsb:info desc='Search the directory server using the base object specified in dn, using filter.'>" + cns + "<input name=authdn             desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn />" + "<input name=password           desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password />" + "<input name=dn                 desc='The path on the server to perform the search operation on.  Leaving this attribute empty will cause the operation to do a DSE Search (Directory Specific Entries).' default='' />" + "<input name=filter             desc='The filter to use for searching.'  required=true default='objectClass=*'/>" + "<input name=sortAttributes     desc='The string of attribute names to sort on. Example: age -cn' />" + "<input name=limitAttributes#   desc='Limits search results so only the specified attributes will be returned.' />" + "<input name=returnValues       desc='Whether or not to return attribute values, or just the attribute name.' values='TRUE,FALSE' default='TRUE'/>" + "<input name=scope              desc='Controls the scope of LDAP search operations. Values can be BASEOBJECT, SINGLELEVEL, WHOLESUBTREE.' values='BASEOBJECT,SINGLELEVEL,WHOLESUBTREE' default='BASEOBJECT' required=true/>" + "<input name=pageSize           desc='The maximum number of results per page. This is done internally, and simply determines how many records get returned by the server at a time.  A value of 0 will attempt to get all the records back in a single page.' default='250' />" + "<input name=sizeLimit          desc='Maximum number of entries that can be returned by the next search operation.  A value of 0 means that no size limits are in effect for the search.' default='0'/>" + "<input name=timeLimit          desc='A time limit for the next search operation (in seconds).  A value of 0 means that no time limits are in effect for the search.' default='0'/>" + "<input name=pushDataFormat#    desc='The format to push the data in.' options='HASH,DELIMITED,BYCOLUMN'/>" + "<input name=pushDataFormatCol# desc='The corresponding columnName for the pushDataFormat.' />" + "<input name=encodingType#      desc='The encoding type of the corresponding encodingColumn' options='BASE64,UTF8' />" + "<input name=encodingCol#       desc='The encoding column of the corresponding encodingType' />" + "<input name=delimiter          desc='If pushing data as delimited, this sets the delimiter character' default=';' />" + "<output name=*                 desc='Attribute values.  If there is more than one value, the attribute names are followed by an index that specifies their position in the value list.'/>" + "<output name=dn                desc='The Distinguished Name of the entry.'/></rsb:info>";
	  }

	  public void aM(Cgv c) {
	    cnk=c;
	    g=new FF(this);
	    cnm="search";
	    Y(cnm);
	    N();
	    
	    g.P(c.pe("dn"));
	    
	    // Scope is matched after lowercasing. Anything other than singlelevel (1) or wholesubtree
	    // (2), including an empty value, becomes 0, the base object.
	    String sScope=CnO.q(c.pe("scope").ToLower(),"");
	    // Scope - our default is BASEOBJECT
	    if (sScope.Equals("singlelevel"))
		    g.o(1);
	    else if (sScope.Equals("wholesubtree"))
		    g.o(2);
	    else
		    g.o(0);
			  
	    // The two lists are paired by index, so their counts must match or an exception is thrown.
	    // For example, pushDataFormat#1=HASH with pushDataFormatCol#1=Member stores member -> HASH
	    // in cnq. The column name is lowercased, and a repeated column is handled by cnq.Y.
	    if (c.pt("pushDataFormat")>0) {
		    if (c.pt("pushDataFormat")!=c.pt("pushDataFormatCol"))
			    throw CUj.b("LDAP Search Entries Exception","pushDataFormat and pushDataFormatCol must be the same length.");
		  
		    cnq=new CRP();
		    for (int i=0;i<c.pt("pushDataFormat");i++)
			    cnq.Y(c.hx("pushDataFormatCol",i).ToLower(),c.hx("pushDataFormat",i));
	    }
	    
	    // Same pairing rule as the push formats. This map goes into L, keyed by the lowercased
	    // column name, with the encoding type as the value.
	    if (c.pt("encodingType")>0) {
		    if (c.pt("encodingType")!=c.pt("encodingCol"))
			    throw CUj.b("LDAP Search Entries Exception","encodingType and encodingCol must be the same length.");
		    
		    L=new CRP();
		    for (int i=0;i<c.pt("encodingType");i++)
			    L.Y(c.hx("encodingCol",i).ToLower(),c.hx("encodingType",i));
	    }
		  
	    // Each limit is read through CnO.X with the same ldap:search context. The size limit goes
	    // into the field s, not a local, and is not passed to g in this method.
	    int iTimeLimit=CnO.X(c,"timeLimit","ldap:search");
	    int iPageSize=CnO.X(c,"pagesize","ldap:search");
	    s=CnO.X(c,"sizeLimit","ldap:search");
	    String sSort=CnO.q(c.pe("sortAttributes"),"");
	    String sFilter=CnO.q(c.pe("filter"),"");

	    g.RR(sSort);
	    g.Y(iTimeLimit);
	    g.D(iPageSize);
	    // returnValues is converted through CnO.Y with true as the second argument.
	    g.b(CnO.Y(c.pe("returnValues"),true));
	    
	    // These log calls build one level-3 line: the header, then each attribute followed by a
	    // tab, then an empty call at the end.
	    n("LDAP Search: LimitAttributes: ",3,true,false,true);
	    for (int i=0;i<c.pt("limitAttributes");i++) {
		    // Each name is added with g.N, the same call CUS uses for an attribute type. Here it
		    // sets which attributes come back. With no entries, the loop adds none.
		    g.N(c.hx("limitAttributes",i));
		    n(c.hx("limitAttributes",i)+"\t",3,false,false,false);
	    }
	    n("",3,true,false,false);
	    n("LDAP Search: Filter='"+sFilter+"' Sort='"+sSort+"' PageSize='"+iPageSize+"' SearchSize='"+s+"' TimeLimit='"+iTimeLimit+"'",3,true,false,true);

	    // The filter is set last, just before the search runs through P() and then U().
	    g.RJ(sFilter);
	    P();
	    U();
	    
	    // B becomes true only for result code 0. C() runs in either case.
	    if (g.T()==0)
		    B=true;

	    C();
	  }
	}
}
