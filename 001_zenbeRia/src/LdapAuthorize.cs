/*
 * Decides whether userdn is a member of the group named by groupdn. fi configures and, when WY is
 * false for authdn, binds first, returning early with the outputs if K() is nonzero after that
 * bind. CheckMembership searches under the group for member= plus the escaped user DN. While
 * operation is authorize, qs adds each matching dn to groupDns, and a non-empty groupDns sets
 * succeeded. The outputs success (upper-cased), resultcode and result follow, then Unbind.
 */
using System;
using zenbeRia;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.Remoting;


namespace zenbeRia
{
	internal class LdapAuthorize: LdapBase, pO
	{
		public string ed()
		{
			String info = ("<rsb:info desc='Authorize the user against membership in a group.'>") + this.commonInfo + ("<input name=groupdn       desc='Distinguished Name (dn) of the group. You must provide either groupdn or groupcn.' required='true'/><input name=userdn        desc='The Distinguished Name used to specify the user in the directory.' required=true /><input name=authdn        desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn /><input name=password      desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password /><input name=memberattr    desc='LDAP attribute containing the list of group members.' source=ldap_memberattr default='members'/><output name=success      desc='Boolean type response on whether or not the user is a member of the group.'/></rsb:info>");
            return info;
		}
		 
		public void fi( Lfa message)
		{
			((Lew)this).m = message;  /* msg */
			
			this.ldap = new pf((pc)this);
			operation = ("authorize"); 
             
            Configure(operation);
            
            bool noAuthDn =  Lic.WY( message.TU( ("authdn") ) );
            if( !noAuthDn )
            {
            	//bind with the given user first.
           		 this.Bind();
           		 // Bind's CheckResult throws for any K() other than 0 and 9, so this early return
           		 // is taken only after a 9.
           		 noAuthDn =  ldap.K() == 0;
		         if( !noAuthDn )
		         { 
	            	 message.ec( ("success"), (""+this.succeeded).ToUpper() ); 
	            	 message.ec( ("resultcode"), ""+ldap.K()); 
		          	 message.ec( ("result"), ldap.t());
		          	  
		          	 message.em( "The authorization was "+(succeeded?"successful":"unsuccessful") +".", null);
		          	 Unbind();
		          	 return;
				}
			}
						
			// When WY is true for authdn, this search runs without an earlier Bind call.
			this.CheckMembership( message.TU( ("groupdn") ), message.TU( ("userdn") ) );

            message.ec( ("success"), (""+this.succeeded).ToUpper() ); 
            message.ec( ("resultcode"), ""+ldap.K()); 
            message.ec( ("result"), ldap.t());
            Unbind();

            message.em( "The authorization was "+(succeeded?"successful":"unsuccessful") +".", null);
            
          	 
		}
		
		
		void CheckMembership( String baseDn, String userDn)
		{
			ldap.P( 0 );//set search scope
            
            ldap.E( baseDn );//SetBase
            // Example: a userDn of cn=A (x),dc=y gives the filter member=cn=A \28x\29,dc=y.
            ldap.kR( "member=" + EscapeFilterValue( userDn ) );//set search filter
            
            
            // A nonzero K() returns at once and leaves succeeded as it was.
            bool failed =  ldap.K() != 0;
			if( failed )
				return;
			
			// An empty groupDns means no match was found.
			failed =  this.groupDns.J() <= 0;
			if( failed )
			{
				this.succeeded = false;//no more groups to check.
			}
			else
			{
				// succeeded becomes true as soon as the search under baseDn has put at least one
				// dn into groupDns.
				this.succeeded = true;//a match holds the user.
				// groupDns is shared and keeps growing across the recursion; the search stops once
				// a match is found.
				for( int q=0; q<this.groupDns.J() && !this.succeeded; q++ )
				{
					String groupDn = (String)this.groupDns.t( q );
					this.CheckMembership( groupDn, userDn );//Search each group as a base.
					failed =  this.succeeded;
					if( failed )
					{
						break;
					}
				}
			}
		}
    
	}
}
