/*
 * Checks a user's credentials by binding to the directory. fi throws unless WY is true for exactly
 * one of authuid and authdn, and it requires userbasedn alongside authuid. For an authuid,
 * FindUser binds, searches for uid= plus the escaped name and relies on qs to fill foundDn. The
 * second Configure then binds as foundDn, or as authdn, with the password input, and the outputs
 * report the outcome with success upper-cased.
 */
using System;
using zenbeRia;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.Remoting;


namespace zenbeRia
{
	internal class LdapAuthenticate: LdapBase, pO
	{
		public string ed()
		{
			String info = ("<rsb:info desc='Authenticate the user against the ldap server.'>") + this.commonInfo + ("<input name=authdn          desc='The Distinguished Name used to specify the user in the directory. You must provide authuid or authdn.' /><input name=authuid         desc='The user name used to specify the user in the directory. You must provide authuid or authdn.' /><input name=password        desc='The password used to authenticate to the LDAP server.' /><output name=success        desc='Boolean type response on whether or not the user exists and the password specified authenticates.'/></rsb:info>");
            return info;
		}
		
		public void fi( Lfa message)
		{
			((Lew)this).m = message;  /* msg */
			
			ldap = new pf((pc)this);

			operation = "authenticate";
			String dn =  Lic.K( message.TU( ("authdn") ), ("") ); 
			String uid =  Lic.K( message.TU( ("authuid") ), (""));
			
			
			
			// When uid, dn and password are all empty, the request is rejected.
			bool check =  ! Lic.WY( uid ) || ! Lic.WY( dn ) || ! Lic.WY( message.TU( ("password") ) );
			if( !check )
			{
				throw Lek.S( ("Authenticate Exception"), ("Either AuthUID or AuthDN must be specified."), new Object[]{} );
			}
			if( check )
			{
				check =  ! Lic.WY( uid ) || ! Lic.WY( dn );
				// This throws when WY is true for both uid and dn, and the next check throws when
				// it is false for both, so past them exactly one has WY false.
				if( !check )
				{
					throw Lek.S( ("Authenticate Exception"), ("Either AuthUID or AuthDN must be specified."), new Object[]{} );
				}
				else
				{
					 check =  Lic.WY( uid ) || Lic.WY( dn );
					if( !check )
					{
						throw Lek.S( ("Authenticate Exception"), ("Either AuthUID or AuthDN must be specified."), new Object[]{} );
					}
					else
					{
						// When WY is false for uid, it must also be false for userbasedn.
						check =  Lic.WY( uid ) || ! Lic.WY( message.TU( ("userbasedn") ) );
						if( !check )
						{
							throw Lek.S( ("Authenticate Exception"), ("You must provide UserBaseDN when providing AuthUID."), new Object[]{} );
						}
						else
						{
							// After the checks above, this branch runs whenever WY is false for
							// uid.
							check =  Lic.WY( uid ) || ! Lic.WY( dn );
							if( !check )
							{
								//Locate user in directory, then bind with user if found.
								FindUser( message, uid);
							}
						}
					}
				}
			}

            // After FindUser returns, WY is false for foundDn, so this Configure takes its foundDn
            // branch with the password input; otherwise it uses authdn.
            Configure(operation);
            this.Bind();
            
            message.ec( ("dn"), ldap.o()); //Need to do this one FIRST.
            message.ec( ("resultcode"), ""+ldap.K()); 
            message.ec( ("result"), ldap.t());
            // The bool text True or False becomes TRUE or FALSE.
            message.ec( ("success"), (""+this.succeeded).ToUpper() ); 
            Unbind();

            // The message names the authdn value, not foundDn.
            message.em( "The authentication for "+ dn +" was "+(succeeded?"successful":"unsuccessful") +".", null);
            
		}
		
		/*Attempt to locate user in directory based on UID. Very similar to the search operation.*/
        public void FindUser(Lfa message, string uid )
		{
			
			// operation is authenticate and foundDn has not been assigned yet, so Configure takes
			// its authdn branch; the E and o calls with empty strings follow before Bind.
			Configure(operation);
			
			this.ldap.E("");
            this.ldap.o(""); 
            this.Bind(); 
            
            ldap.P(2);
            
            // The uid is escaped first, so a*b gives the filter uid=a\2ab. While operation is
            // authenticate, qs stores each returned entry's dn in foundDn, so the last one wins.
            this.ldap.kR( "uid="+EscapeFilterValue( uid ) );
           
            bool notFound =  Lic.WY( this.foundDn );
            if( notFound )
				throw Lek.S( ("Authenticate Exception"), ("Could not find user {0}."), new Object[]{uid} );

            // l() is the same call Unbind makes; fi's later Configure and Bind start again from
            // it.
            ldap.l();
		}
	}
}
