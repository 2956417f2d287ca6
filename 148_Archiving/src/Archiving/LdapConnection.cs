// jLDAP.cs

using System;
using System.Text;
using System.Threading;

namespace Archiving
{

	/**
		LDAP client connection: bind, search (with paging and sorting), modify, add,
		delete, rename, compare and extended operations, plus helpers that list
		groups, group members, user groups and computers of a directory.
	 */
	internal sealed class LdapConnection : BaseConnection
	{
	    /// <summary>
	    /// Tracks StartTLS progress: 0 when none is pending, 1 after NegotiateTls sends the
	    /// StartTLS extended request, and 2 once ProcessResponse accepts the reply. NegotiateTls
	    /// keeps calling pk() for as long as this stays 1.
	    /// </summary>
	    private int tlsState = 0;
	    /// <summary>
	    /// SASL token for the next bind round. Null marks the first round in PrepareAuthToken. A
	    /// saslBindInProgress reply stores the server's token here, and the next PrepareAuthToken
	    /// turns it into the challenge.
	    /// </summary>
	    private byte[] authToken = null;
	    private SaslAuthenticator saslAuthenticator = null;
	    private int protocolVersion = 3; //default LDAP_V3
	    /// <summary>
	    /// Execute state number of the running operation, or 0 when idle. ExecuteState refuses a
	    /// new operation while it is non-zero. ProcessResponse reads it to route search entries for
	    /// states 11, 12 and 13 to the group, user and computer callbacks.
	    /// </summary>
	    private int currentState = 0;
	    private int abandonMessageId = 0;
	    /// <summary>
	    /// Id for the next request. WriteRequest uses it and then increments it, so after a send
	    /// the id of that request is nextMessageId - 1.
	    /// </summary>
	    private int nextMessageId = 1;
	    /// <summary>
	    /// -1 means no limit. Otherwise ParseAttributes stops adding entries once the list holds
	    /// this many, and every extra value counts as one entry, not only named attributes.
	    /// </summary>
	    private int maxAttributes = -1;

	    /// <summary>
	    /// Attributes of the current entry, also used as input for add, modify and compare. An
	    /// entry with a non-empty name starts an attribute, and the empty-named entries after it
	    /// are its further values.
	    /// </summary>
	    private ObjectList attributes = new ObjectList();
	    /// <summary>
	    /// Attribute names requested on the first page of a paged search. Later pages are sent
	    /// while attributes holds the last received entry, so WriteRequest reads the requested
	    /// names from here instead.
	    /// </summary>
	    private ObjectList pagedAttributeNames = new ObjectList();
	    private ObjectList resultEntries = new ObjectList();
	    private bool reportReferrals = false;
	    /// <summary>
	    /// True only while ProcessResponse sends the next page of a paged search. It makes
	    /// WriteRequest take the attribute list from pagedAttributeNames and log the current
	    /// pageCookie.
	    /// </summary>
	    private bool continuingPagedSearch = false;

	    /// <summary>
	    /// Target DN of every operation. In a bind it is written as the name field, and
	    /// PrepareAuthToken passes it to the SASL helpers.
	    /// </summary>
	    private string baseDn = "";
	    private string newRdn = "";
	    private bool deleteOldRdn = true;
	    private string newSuperior = "";
	    /// <summary>
	    /// In a simple bind this value is written as the credential field, under context tag 0,
	    /// next to baseDn.
	    /// </summary>
	    private string bindName = "";

	    private int resultCode = 0;
	    private string errorMessage = "";
	    private string matchedDn = "";
	    private int derefAliases = 0;
	    private string filter = "";
	    private bool returnValues = true;

	    private int scope = 2; //default LDAP_SCOPE_SUBTREE
	    private int sizeLimit = 0;
	    private int timeLimit = 0;
	    /// <summary>
	    /// Collects incoming bytes across ProcessResponse calls, so a message split over several
	    /// reads is handled only once it is complete.
	    /// </summary>
	    private BerEncoder receiveBuffer = new BerEncoder( AuthenticatorBase.d );
	    private string sortKeys = "";
	    private BerEncoder sortControl = new BerEncoder();
	    private int pageSize = 0;
	    /// <summary>
	    /// Cookie from the last paged results control. An empty cookie asks for the first page, and
	    /// ExecuteState empties it before each new operation.
	    /// </summary>
	    private byte[] pageCookie = AuthenticatorBase.d;

	    private BerEncoder pagingControl = new BerEncoder();
	    /// <summary>
	    /// extOid and extValue carry the OID and value of an extended request. The extended
	    /// response then overwrites both with its own OID and value.
	    /// </summary>
	    private byte[] extOid = AuthenticatorBase.d;
	    private byte[] extValue = AuthenticatorBase.d;

	    /// <summary>
	    /// When set, ProcessResponse skips messages whose id differs from the pending tracker's,
	    /// and messages that arrive after that tracker is done.
	    /// </summary>
	    private bool ignoreUnidentifiedPackets = false;
	    /// <summary>
	    /// Parallel lists: entry i of an OID list pairs with entry i of its value list. Request
	    /// controls go out with every request, and the response lists are emptied before each
	    /// request.
	    /// </summary>
	    private ObjectList responseControlOids = new ObjectList();
	    private ObjectList responseControlValues = new ObjectList();
	    private ObjectList requestControlOids = new ObjectList();
	    private ObjectList requestControlValues = new ObjectList();

	    private bool friendlyGuid = false;
	    private bool friendlySid = false;
	    /// <summary>
	    /// Set by ListUserGroupsInternal so that ProcessResponse does not report the entries of its
	    /// internal searches through OnEntryError.
	    /// </summary>
	    private bool listingUserGroups = false;
	    /// <summary>
	    /// A filter without surrounding parentheses is wrapped before use, so "objectclass=group"
	    /// and "(objectclass=group)" give the same search.
	    /// </summary>
	    private string listGroupsFilter = "objectclass=group";
	    private string listGroupMembersFilter = "objectclass=user";
	    private string listComputersFilter = "objectclass=computer";
	    /// <summary>
	    /// Containers used by the list and password helpers. When one is empty, EnsureContainerDns
	    /// fills it from the server's defaultNamingContext.
	    /// </summary>
	    private string usersDn = "";
	    private string computersDn = "";

        private LdapListener listener = null;
        /// <summary>
        /// When set and no host is configured, NegotiateTls takes the host from DomainLocator.P
        /// before connecting.
        /// </summary>
        private bool useDefaultDc = false;


//************************
//***** Object State ******
//************************

        public LdapConnection( object parent, object b ) : base( parent, b )
        {
			// A parent that is an LdapListener receives all events raised by this connection. With
			// any other parent, the callbacks are dropped.
			if (parent is LdapListener)
			{
				listener = (LdapListener) parent;
			}

			ResetState();
		}


		public override void Reset()
		{
		    // Restores the same defaults that construction sets.
		    ResetState();
		}


        /// <summary>
        /// Resets protocol, operation and result state to construction defaults. The list filters,
        /// the container DNs and listingUserGroups are not touched, so configured filters and
        /// discovered DNs survive a Reset.
        /// </summary>
        private void ResetState()
        {
            tlsState = 0;
            this.authToken = null;
            saslAuthenticator = null;
            protocolVersion = 3; //default LDAP_V3
            currentState = 0;
            abandonMessageId = 0;
            nextMessageId = 1;
            maxAttributes = -1;

            attributes = new ObjectList();
            pagedAttributeNames = new ObjectList();
            resultEntries = new ObjectList();
            reportReferrals = false;
            continuingPagedSearch = false;
            baseDn = "";
            newRdn = "";
            deleteOldRdn = true;
            newSuperior = "";
            bindName = "";

            resultCode = 0;
            errorMessage = "";
            matchedDn = "";
            derefAliases = 0;
            filter = "";
            returnValues = true;

            this.scope = 2; //default LDAP_SCOPE_SUBTREE
            sizeLimit = 0;
            timeLimit = 0;
            receiveBuffer = new BerEncoder( AuthenticatorBase.d );
            sortKeys = "";
            sortControl = new BerEncoder();
            pageSize = 0;
            pageCookie = AuthenticatorBase.d;

            pagingControl = new BerEncoder();
            extOid = AuthenticatorBase.d;
            extValue = AuthenticatorBase.d;

            ignoreUnidentifiedPackets = false;
            responseControlOids = new ObjectList();
            responseControlValues = new ObjectList();
            requestControlOids = new ObjectList();
            requestControlValues = new ObjectList();

            friendlyGuid = false;
            friendlySid = false;
            useDefaultDc = false;

			try
			{
				// wt is also what SetPort calls, so this selects port 389. An EdiException from it
				// is swallowed so the reset always runs to the end.
				wt( 389 );
			}
			catch( EdiException )
			{
			}
			ddE( 60 );

			eii = 389;
        }


		/// <summary>
		/// Like the constructor, this picks up the listener when the new owner is an LdapListener,
		/// then hands the owner to the base class.
		/// </summary>
		public override void ddJ( object ac )
		{
			if (ac is LdapListener)
			{
				listener = (LdapListener) ac;
			}

			base.ddJ( ac );
		}


//******************
//***** Public *****
//******************

		public string GetAttribute( string ac )
		{
		    // Returns the first value of the first entry whose name equals ac exactly (ordinal,
		    // case-sensitive). Further values of that attribute are empty-named entries and are
		    // left out. An unknown name gives "".
		    int ae = 0;
		    while( ae < attributes.Count )
			{
		        if( ((LdapAttribute)attributes[ae]).dWh().Equals( ac ))
		        {
		        	return DecodeString( GetValueBytes( (LdapAttribute)attributes[ae], false ) );
		        }
		        ae++;
			}
		    return "";
		}

		public void AbandonRequest( int ac )
        {
            // The id is stored first because WriteRequest encodes abandonMessageId into the body.
            // The abandon request itself still takes a fresh message id.
            abandonMessageId = ac;
            Execute( 9 );
        }

		public void AddEntry()
		{
			// The add request uses baseDn as the new entry's DN and the attributes list as its
			// content.
			Execute( 6 );
		}

		public void Bind()
		{
			Execute( 1 );
		}

		public void CompareDn()
		{
			// Compares using only the first entry of attributes, sending its name and raw value.
			// With an empty list, GetAttributeAt throws error 202 while the request is being
			// built.
			Execute( 8 );
		}

		public void DeleteEntry()
		{
			Execute( 7 );
		}

		public void ModifyEntry()
		{
			Execute( 4 );
		}

        /**
		* Modifies the name of an entry.
		*
		* @param newrdn New RDN of the entry
		*/
		public void ModifyRdn( string ac )
		{
			// deleteOldRdn is forced to true, overriding SetDeleteOldRdn. A leftover newSuperior
			// is cleared, so this is always a plain rename.
			newRdn = ac;
			newSuperior = "";
			deleteOldRdn = true;
			Execute( 5 );
		}


		/**
		* Moves an entry under a new superior, keeping its current RDN.
		*
		* @param newSuperior DN of the new parent entry
		*/
		public void ModifyRdnWithSuperior( string ac )
		{
			newSuperior = ac;
			// Keeps the current name. For baseDn "CN=Ann,OU=A,DC=x" and superior "OU=B,DC=x", the
			// request asks for "CN=Ann" under "OU=B,DC=x".
			newRdn = GetRdn( baseDn );
        	deleteOldRdn = true;
        	try
        	{
        		Execute( 5 );
        	}
        	finally
        	{
        		// Cleared even on failure, so a later request on this connection does not carry
        		// the superior.
        		newSuperior = "";
        	}
		}


		public void Search( string ac )
		{
			if( ac == null )
			{
				filter = "";
			}
			else
			{
				// Wraps a filter that lacks outer parentheses, so "cn=a*" becomes "(cn=a*)". A
				// string like "(a)(b)" already starts and ends with a parenthesis and is used as
				// it is.
				if(!ac.StartsWith( "(", System.StringComparison.Ordinal ) ||!ac.EndsWith( ")", System.StringComparison.Ordinal ) )
				{
					filter = "(" + ac + ")";
				}
				else
				{
					filter = ac;
				}
			}

			Execute( 3 );
		}

		public void Unbind()
		{
			Execute( 2 );
		}

		public void ExtendedOperation( String ac, byte[] ae )
		{
			// The OID text is converted with ByteConverter.M. WriteRequest leaves the value field
			// out when ae is null or empty.
			extOid = ByteConverter.M( ac );
			extValue = ae;
			Execute( 10 );
		}

// Additional Functions

        private void ListGroupsInternal()
        {
            if( !listGroupsFilter.StartsWith( "(", System.StringComparison.Ordinal ) ||!listGroupsFilter.EndsWith( ")", System.StringComparison.Ordinal ) )
			{
				filter = "(" + listGroupsFilter + ")";
			}
			else
			{
				filter = listGroupsFilter;
			}
			// State 11 sends a search. Every entry that arrives while currentState is 11 is
			// reported through OnGroupEntry rather than OnEntryError.
			Execute( 11 );
        }


        /**
         * Lists all groups under the users dn.
         *
         * @throws      System.SystemException
         *              If there is a network error.
         */
		public void ListGroups()
		{
		    // The list helpers are refused when pd() is 0.
		    if( pd() == 0 )
			{
				throw new EdiException( 702, "This operation cannot be performed in a non-blocking manner.");
			}

		    // If po() is false here, this call binds before the search and unbinds after it.
		    // Otherwise the existing connection is reused and left as it is.
		    bool wasOpen = po();

			// Only usersDn is required. Discovery runs only when it is empty, and an exception
			// follows if it is still empty afterwards.
			EnsureContainerDns( false, true );

			if( !wasOpen )
			{
				Bind();
			}

			try
			{
				// The search base is the users container, which replaces any baseDn the caller set
				// earlier.
				SetBaseDn( usersDn );
				ListGroupsInternal();
			}
			finally
			{
				if( !wasOpen )
				{
					Unbind();
				}
			}
		}

        private void ListGroupMembersInternal( string ac )
        {
            if( !listGroupMembersFilter.StartsWith( "(", System.StringComparison.Ordinal ) ||!listGroupMembersFilter.EndsWith( ")", System.StringComparison.Ordinal ) )
			{
			    // "Domain Users" is matched through primaryGroupID 513 instead of memberOf.
			    // Example with the default filter, group "Admins" and baseDn "CN=Users,DC=ex":
			    // "(&(objectclass=user)(memberOf=CN=Admins,CN=Users,DC=ex))".
			    if( ac.Equals("Domain Users"))
			    {
				    filter = "(&(" + listGroupMembersFilter + ")(primaryGroupID=513))";
			    }
			    else
			    {
			        filter = "(&(" + listGroupMembersFilter + ")(memberOf=CN=" + EscapeFilterValue( ac ) + "," + baseDn + "))";
			    }
			}
			else
			{
			    // Here the configured filter already has its parentheses, so it is placed directly
			    // after "&".
			    if( ac.Equals("Domain Users"))
			    {
				    filter = "(&" + listGroupMembersFilter + "(primaryGroupID=513))";
			    }
			    else
			    {
			        filter = "(&" + listGroupMembersFilter + "(memberOf=CN=" + EscapeFilterValue( ac ) + "," + baseDn + "))";
			    }
			}
            // State 12 routes each returned entry to OnUserDetails.
            Execute( 12 );
        }


        /***
         * Lists all users in the specified group under the users dn.
         *
         * @param groupName The groupName to list users from
         * @throws      System.SystemException
         *              If there is a network error.
         */
		public void ListGroupMembers( string ac )
		{
		    if( pd() == 0 )
			{
				throw new EdiException( 702, "This operation cannot be performed in a non-blocking manner." );
			}
			bool wasOpen = po();
			EnsureContainerDns( false, true );

			if( !wasOpen )
			{
				Bind();
			}

		    try
			{
				SetBaseDn( usersDn );
				ListGroupMembersInternal( ac );
			}
			finally
			{
				if( !wasOpen )
				{
					Unbind();
				}
			}
		}

        private void ListUserGroupsInternal( string ac )
        {
            // Suppresses OnEntryError for the internal searches. The finally block resets it along
            // with baseDn.
            listingUserGroups = true;
            string origDn = baseDn;

            try
            {
            	// Looks up the user entry "CN=<name>,<baseDn>" with the name escaped for the
            	// filter. Its attributes stay in the attributes list for the scan below.
            	this.Search( "(&(objectClass=user)(distinguishedName=CN=" + EscapeFilterValue( ac ) + "," + baseDn + "))" );
	            Execute( 3 );

                ObjectList groupsDNs = new ObjectList();

                //check if we are requesting the primaryGroupID
                string primaryGroupID = this.GetAttribute( "primaryGroupID" );

                // Collects the memberOf values: the entry named memberOf plus the empty-named
                // entries right after it, which ParseAttributes stores as further values. The scan
                // stops after the first memberOf run.
                int index = 0;
	            while( index < attributes.Count )
		        {
		            if(((LdapAttribute)attributes[index]).dWh().Equals("memberOf"))
		            {
		                groupsDNs.Add( DecodeString( GetValueBytes( (LdapAttribute)attributes[index], false ) ) );
		                index++;

		                while( index < attributes.Count && ((LdapAttribute)attributes[index]).dWh().Equals(""))
		                {
		                    groupsDNs.Add( DecodeString( GetValueBytes( (LdapAttribute)attributes[index], false ) ) );
		                    index++;
		                }
		                break;
		            }
		            index++;
		        }

		        index = 0;
		        while( index < groupsDNs.Count )
		        {
		            attributes.Clear();
		            // Each group is read with its own search. The base is derived from the group
		            // DN at the position after its first comma, and the filter matches the full
		            // escaped group DN.
		            baseDn = ByteConverter.ap( ((string)groupsDNs[index]), (((string)groupsDNs[index]).IndexOf(",", System.StringComparison.Ordinal) + 1) );
			        filter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue( (string)groupsDNs[index] ) + "))";
	                Execute( 3 );

	                // Reads the last entry returned by that lookup. If none arrived, attributes
	                // was just cleared and all three values are "".
	                OnGroupEntry( GetAttribute( "name" ),
	                    GetAttribute( "description" ),
	                    GetAttribute( "distinguishedName" ) );

	                index++;
		        }

		        // A primary group does not appear in memberOf, so a primaryGroupID of "513" adds
		        // the "CN=Domain Users" group under the original base DN.
		        if(primaryGroupID.Equals("513"))
		        {
		            attributes.Clear();
		            baseDn = origDn;
			        filter = "(&(objectclass=group)(distinguishedName=CN=Domain Users," + baseDn + "))";
	                Execute( 3 );

	                OnGroupEntry( GetAttribute( "name" ),
	                    GetAttribute( "description" ),
	                    GetAttribute( "distinguishedName" ) );
		        }
	        }
	        finally
	        {
                listingUserGroups = false;
	        	// Restored because the group lookups replaced baseDn.
	        	baseDn = origDn;
	        }
        }

        /**
         * Lists all groups for the specified user under the users dn.
         *
         * @param userName The user to list groups for
         * @throws      System.SystemException
         *              If there is a network error.
         */
		public void ListUserGroups( string ac )
		{
		    if( pd() == 0 )
			{
				throw new EdiException( 702, "This operation cannot be performed in a non-blocking manner.");
			}
			bool wasOpen = po();

			EnsureContainerDns( false, true );

			if( !wasOpen )
			{
				Bind();
			}
		    try
			{
				SetBaseDn( usersDn );
				ListUserGroupsInternal( ac );
			}
			finally
			{
				if( !wasOpen )
				{
					Unbind();
				}
			}
		}

        private void ListComputersInternal()
        {
            if( !listComputersFilter.StartsWith( "(", System.StringComparison.Ordinal ) ||!listComputersFilter.EndsWith( ")", System.StringComparison.Ordinal ) )
			{
				filter = "(" + listComputersFilter + ")";
			}
			else
			{
				filter = listComputersFilter;
			}
			// State 13 routes each returned entry to OnComputerDetails.
			Execute( 13 );
        }

        /**
         * Lists all computers under the computers dn.
         *
         * @throws      System.SystemException
         *              If there is a network error.
         */
		public void ListComputers()
		{
		    if( pd() == 0 )
			{
				throw new EdiException( 702, "This operation cannot be performed in a non-blocking manner.");
			}
			bool wasOpen = po();

			// Passing false here makes computersDn the required container instead of usersDn.
			EnsureContainerDns( false, false );

			if( !wasOpen )
			{
				Bind();
			}

		    try
			{
				SetBaseDn( computersDn );
				ListComputersInternal();
			}
			finally
			{
				if( !wasOpen )
				{
					Unbind();
				}
			}
		}


        private void ChangePassword( string ac, string ae, string ag )
        {
            string origdn = baseDn;
            try {
                // The user is addressed as "CN=<user>,<usersDn>"; the caller's baseDn is restored
                // in finally.
                baseDn = "CN=" + ac + "," + origdn;
                attributes.Clear();

                // When an old password is given, the request carries two changes on unicodePwd:
                // delete the old value (1), then add the new one (0). Each value is the password
                // wrapped in double quotes and encoded as UTF-16LE through Encoding.Unicode.
                if( !ByteConverter.wM( ae ) )
                {
                    LdapAttribute rpd = new LdapAttribute( "unicodePwd" );
                    string oldPassQuoted = "\"" + ae + "\"";
                    rpd.K( System.Text.Encoding.Unicode.GetBytes(oldPassQuoted));
                    rpd.D( 1 );    //delete

                    attributes.Add( rpd );
                }

                LdapAttribute apd = new LdapAttribute( "unicodePwd" );
                string newPassQuoted = "\"" + ag + "\"";
                apd.K( System.Text.Encoding.Unicode.GetBytes(newPassQuoted) );
                // 0 pairs with the delete above. Without an old password a single change with 2 is
                // sent, matching add and replace in an LDAP modify.
                apd.D( ByteConverter.wM( ae ) ? 2 : 0 );
                attributes.Add( apd );

                // State 14 is sent as a modify request. EncodeAttributes wraps each attribute with
                // the operation value from dWg().
                Execute( 14 );
            } finally {
                baseDn = origdn;
            }
        }

        /**
         * Changes the password of a Windows user object.
         *
         * @param userToChange The target user to change
         * @param oldPass the current password; if this is empty, the unicodePwd value is
         * replaced with newPass.
         * @param newPass A new password in cleartext (unquoted)
         * @throws      System.SystemException
         *              If there is a network error.
         */
		public void ResetPassword( string ac, string ae, string ag )
		{
		    if( pd() == 0 )
			{
				throw new EdiException( 702, "This operation cannot be performed in a non-blocking manner." );
			}
			bool wasOpen = po();
			// true is passed on to DiscoverContainerDns, which then calls sa and sN on its helper
			// connection.
			EnsureContainerDns( true, true );

			if( !wasOpen )
			{
				Bind();
			}

			try
			{
				SetBaseDn( usersDn );
				ChangePassword( ac, ae, ag );
			}
			finally
			{
				if( !wasOpen )
				{
					Unbind();
				}
			}
		}

		public int GetProtocolVersion()
        {
            int value = protocolVersion;
            return value;
        }

		public void SetProtocolVersion( int ac )
        {
            protocolVersion = ac;
        }

		/// <summary>
		/// Every option follows one pattern: when ac.dlz() holds, the current value is returned as
		/// text; otherwise the new value is stored and "" is returned. Names not handled here go to
		/// the base class.
		/// </summary>
		protected internal override string ApplyOption( ConfigItem ac )
		{
			if( ac.dCh( "IgnoreUnidentifiedPackets" ) )
			{
				if( ac.dlz() )
				{
					return ( ignoreUnidentifiedPackets ).ToString();
				}
				ignoreUnidentifiedPackets = ac.dSi();
			}
			else if( ac.dCh( "RequestControls" ) )
			{
				if( ac.dlz() )
				{
					return FormatControls( requestControlOids, requestControlValues );
				}
				ParseControls( ac.dSW(), requestControlOids, requestControlValues );
			}
			else if( ac.dCh( "ResponseControls" ) )
			{
				if( ac.dlz() )
				{
					return FormatControls( responseControlOids, responseControlValues );
				}
				ParseControls( ac.dSW(), responseControlOids, responseControlValues );
			}
			else if( ac.dCh("MaxAttributes") )
			{
				if( ac.dlz() )
				{
					return ( maxAttributes ).ToString();
				}
				maxAttributes = ac.dSg();
			}
			else if( ac.dCh( "AuthMechanism" ) || ac.dCh( "AuthScheme" ) )
			{
				if( ac.dlz() )
				{
				    return ( vg() ).ToString();
				}
				// SetAuthMechanism maps unsupported values to 0, so reading the option back may
				// differ from what was written.
				SetAuthMechanism( ac.dSg() );
			}
			else if( ac.dCh( "FriendlyGUID" ) )
			{
				if( ac.dlz() )
				{
					return ( GetFriendlyGuid() ).ToString();
				}
				SetFriendlyGuid( ac.dSi() );
			}
			else if( ac.dCh( "FriendlySID" ) )
			{
				if( ac.dlz() )
				{
					return ( GetFriendlySid() ).ToString();
				}
				SetFriendlySid( ac.dSi() );
			}
			else if( ac.dCh( "ListGroupsFilter" ) )
			{
				if( ac.dlz() )
				{
					return listGroupsFilter;
				}
				listGroupsFilter = ac.dSd();
			}
			else if( ac.dCh( "ListGroupMembersFilter" ) )
			{
				if( ac.dlz() )
				{
					return listGroupMembersFilter;
				}
				listGroupMembersFilter = ac.dSd();
			}
			else if( ac.dCh( "ListComputersFilter" ) )
			{
				if( ac.dlz() )
				{
					return listComputersFilter;
				}
				listComputersFilter = ac.dSd();
			}
			else if( ac.dCh( "UsersDN" ) )
			{
			    if( ac.dlz() )
			    {
			        return usersDn;
			    }
			    usersDn = ac.dSW();
			}
			else if( ac.dCh( "ComputersDN" ) )
			{
			    if( ac.dlz() )
			    {
			        return computersDn;
			    }
			    computersDn = ac.dSW();
			}
			else if( (AuthenticatorBase.b() && ac.dCh( "DomainController" ) && ac.dlz()))
			{
			    return DomainLocator.P( null );
			}
            else if((AuthenticatorBase.b() && ac.dCh( "UseDefaultDC" )))
			{
			    if( ac.dlz() )
			    {
			        return this.useDefaultDc.ToString();
			    }
			    useDefaultDc = ac.dSi();
			}
			else
			{
				return base.ApplyOption( ac );
			}

			return "";
		}

        public override void OnSecurityChanged( bool ac )
        {
            // If JU() holds after the base change, ProcessResponse runs with no new bytes. This
            // handles messages that stayed in receiveBuffer when an earlier call returned early.
            base.OnSecurityChanged( ac );

           if( this.JU() )
           {
               ProcessResponse( AuthenticatorBase.d, false );
           }
        }

        public bool IsIdle()
        {
            // True while no Execute operation is running.
            bool result = currentState == 0;
            return result;
        }
//******************
//***** Client *****
//******************

        /**
        Connects to the host; with explicit SSL, negotiates StartTLS before returning.
        */
		internal override void NegotiateTls()
		{
		    // The host comes from DomainLocator only when none is set, so an explicit host always
		    // wins.
		    if( this.useDefaultDc && String.IsNullOrEmpty( GetHost() ) )
            {
                SetHost( DomainLocator.P( null ) );
            }

            base.NegotiateTls();

			// When ehk is 2, StartTLS runs before any other request. The extended request is sent,
			// then pk() is called until ProcessResponse moves tlsState away from 1.
			if( ehk == 2 )
			{
				extOid = StartTlsOid;
				extValue = AuthenticatorBase.d;
				tlsState = 1;
				OnSecurityChanged( true );

				try
				{
					this.SendRequest( 10 );
				}
				catch( EdiException e )
				{
					// Error 336 during the send becomes the explicit SSL failure message. Any
					// other error is rethrown.
					if( e.G() == 336 )
					{
						throw new EdiException( 336, "Explicit SSL Failed. Protocol Error." );
					}
					throw e;
				}

			    while( tlsState == 1 )
				{
				    // If po() turns false before the reply arrives, the StartTLS attempt fails
				    // with 336.
				    if( !po() )
					{
						throw new EdiException( 336, "Explicit SSL Failed. Protocol Error." );
					}
				    pk();
				}
			}
		}

	    internal override void ClearRetryCount()
	    {
	        base.ClearRetryCount();
	        // Clears ehi in addition to the base class's state.
	        ehi = 0;
	    }

////////// request/response handling functions

        public void Execute( int state )
        {
            // Public entry point. State 0 calls pg(), and states 1 to 14 each run one request as
            // numbered in ExecuteState.
            ExecuteState( state );
        }


        private void DiscoverContainerDns( bool ac )
        {
            // A separate connection with no parent, so it has no listener and raises no events. It
            // shares eeo with this connection and copies host, port, base DN and bind name from
            // it.
            LdapConnection fdc = new LdapConnection( null, eeo );
            fdc.ddE( pd() );
            fdc.SetHost( GetHost() );
		    fdc.SetPort( GetPort() );
		    fdc.SetBaseDn( GetBaseDn() );
            fdc.SetBindName( GetBindName() );
            if( ac )
            {
                fdc.sa( true );
                fdc.sN( true );
            }

            fdc.Bind();
            try
            {
                // Root DSE read: empty base, scope 0 (base object only) and a filter that matches
                // any entry.
                fdc.SetBaseDn( "" );
                fdc.SetScope( 0 );
                fdc.Search( "objectClass=*" );
                // Both values are built from defaultNamingContext, even when only one was needed.
                // "DC=ex,DC=com" gives "CN=Users,DC=ex,DC=com" and "CN=Computers,DC=ex,DC=com".
                usersDn = "CN=Users," + fdc.GetAttribute( "defaultNamingContext" );
                computersDn = "CN=Computers," + fdc.GetAttribute( "defaultNamingContext" );
            }
            finally
            {
                fdc.Unbind();
            }
        }

        private void EnsureContainerDns( bool ac, bool ae )
        {

            // ae chooses which container must be present: true for usersDn, false for computersDn.
            // Discovery runs only when that one is empty.
            if( usersDn.Length == 0 && ae )
            {
                DiscoverContainerDns( ac );
                if( usersDn.Length == 0 )
                {
                    throw new EdiException( -1, "Failed to find Users DN, please set the 'UsersDN' configuration setting." );
                }
            }

            if( computersDn.Length == 0 && !ae )
            {
                DiscoverContainerDns( ac );
                if( computersDn.Length == 0 )
                {
                    throw new EdiException( -1, "Failed to find Computers DN, please set the 'ComputersDN' configuration setting." );
                }
            }
        }

        private void ExecuteState( int state )
		{
			// State 0 skips the lock, the busy check and all result bookkeeping.
			if( state == 0 )
			{
				pg();
			}
			else
			{
				// Under the eeo lock, an operation started while another runs fails with 334
				// instead of interleaving on the wire.
				lock (eeo)
				{
					if( currentState != 0 )
					{
						throw new EdiException( 334, "Busy performing current action." );
					}

					ClearRetryCount();
		       		if( eer == 0 )
					{
						pm();
					}

					// A request other than bind or unbind runs a bind first when po() is false.
					// Monitor is re-entrant and currentState is still 0, so the nested call passes
					// the busy check, and its finally sets currentState back to 0 before this
					// state is set.
					if (!(po() || state == 1 || state == 2))
                    {
                        ExecuteState( 1 );
                    }

					currentState = state;
				}

                // Cleared so that results of an earlier operation are never read as this one's.
                matchedDn = "";
                errorMessage = "";
                resultCode = 0;
                pageCookie = AuthenticatorBase.d;

                try
                {
                    switch( state )
                    {
                        case 1:     // bind
                            // The JU() value is saved so that OnSecurityChanged can be given it
                            // back after the bind, which forces it to true.
                            bool trace = JU();
                            try
                            {

                                if( !po() )
                                    NegotiateTls();

                                OnSecurityChanged( true );
                                this.authToken = null;

                                // A SASL bind can take several rounds. Each reply with resultCode
                                // 14 stores the server token in authToken, and the loop sends the
                                // next token until another code arrives or po() turns false.
                                do
                                {
                                    PrepareAuthToken();

                                    this.SendRequest( state );

                                    if( !po() )
                                        break;
                                } while( resultCode == 14 );    // saslBindInProgress
                            }
                            finally
                            {
                                OnSecurityChanged( trace );
                            }
                            break;

                        case 2:     // unbind
                            // Unbind sends only when po() holds, then calls dWd(false); otherwise
                            // it does nothing.
                            if( po() )
                            {
                                this.SendRequest( state );
                                dWd( false );
                            }
                            break;
                        case 3:     // search
        				case 4:     // modify
        				case 5:     // modifyrdn
        				case 6:     // add
        				case 7:     // del
        				case 8:     // compare
        				case 9:     // abandon
                        case 10:    // extended
        				    this.SendRequest( state );
        				    break;
        				case 11:    // list groups
        				case 12:    // list group members
        				case 13:    // list computers
        				    // The list states send a plain search but keep their own number in
        				    // currentState, which ProcessResponse uses to choose the callback.
        				    this.SendRequest( 3 );
        				    break;
                        case 14:    // change password
                            // The password change is encoded as a modify request, while
                            // currentState stays 14.
                            this.SendRequest( 4 );
                            break;
                    }
                }
                finally
                {
					// Cleanup runs whatever the switch did. Monitor.Enter with a ref flag lets the
					// finally exit the lock only if it was really taken.
					bool unlock = false;

					try
					{
						System.Threading.Monitor.Enter( eeo, ref unlock );

						try
						{
							if( eel != null )
							{
								// When eel is set, an error with code 201 first calls L(false,
								// true), ignoring its failure; j() then runs for every error.
								if( eel.G() == 201 )
								{
									try
									{
										L( false, true );
									}
									catch( EdiException )
									{
									}
								}
								j();
							}
						}
						finally
						{
							// currentState returns to 0 in every case, so a failed request never
							// leaves the connection busy.
							currentState = 0;

							if( eer != 0 )
							{
								pm();
							}
						}
					}
					finally
					{
						if( unlock )
						{
						    System.Threading.Monitor.Exit( eeo );
						}
					}
                }
		    }
		}

//***************************************************
//***** Encoders for requests and response funcs *****
//***************************************************

        /**
        Computes the next SASL token to send from the server's last challenge,
        for DIGEST-MD5, NTLM or Kerberos authentication.
        */
        private void PrepareAuthToken()
        {
			// The challenge is the previous server token as a string, or built from an empty array
			// on the first round.
			String challenge = ByteConverter.y( authToken == null ? AuthenticatorBase.d : authToken );

		    // The authorization id is "u:" followed by baseDn.
		    String authzId = "u:" + GetBaseDn();

			String response = null;

			switch (vg())
			{
				case 1:
					/* Digest */
					if (authToken == null)
					{
					    saslAuthenticator = new SaslAuthenticator();
					    saslAuthenticator.dkk(1);
					    saslAuthenticator.c(challenge);
					    response = saslAuthenticator.Rg( GetBaseDn(), GetBindName(), authzId );
					}
					else
					{
					    saslAuthenticator.c( challenge );
						response = saslAuthenticator.D();
					}
				break;
				case 2:
				case 3:
				case 6:
					String spn = pQ();
					// With no SPN from pQ(), "LDAP/" plus pF() is used, the same value GetHost
					// returns.
					if (spn == null || spn.Length == 0)
					{
						spn = "LDAP/" + pF();
					}
					// Mechanism 2 goes to Wi as NTLM; mechanisms 3 and 6 both go as Kerberos.
					response = this.Wi( (vg() == 2) ? "NTLM" : "Kerberos", GetBaseDn(), GetBindName(), spn, challenge );
   					break;
			}

			// A null response leaves authToken null, and WriteRequest then sends the SASL block
			// without a credentials field.
			if (response != null)
			{
			    authToken = ByteConverter.e( ByteConverter.sP( response ) );
			}
			else
			{
				authToken = null;
			}
		}

	    private void SendRequest( int state )
		{
			// A tracker is created only when eer is non-zero. With null, WriteRequest returns
			// right after sending instead of waiting for the reply.
			eeq = eer != 0 ? new MessageTracker( nextMessageId ) : null;
		    WriteRequest( state, eeq );
		}

		private void WriteRequest( int ac, MessageTracker ae )
		{
			TextBuffer header = new TextBuffer();
			// Response controls are emptied before each request, so they always belong to the
			// latest exchange.
			responseControlOids.SetSize( 0 );
			responseControlValues.SetSize( 0 );
		    BerEncoder message = new BerEncoder();
			BerEncoder operation = new BerEncoder();
            BerEncoder attrList = new BerEncoder();

			// The message is a sequence of message id, operation and optional controls. The
			// post-increment means the traces below use nextMessageId - 1 as this request's id.
			message.dhm( nextMessageId++ );

			switch( ac )
			{
				case 1:
					AppendOperation( "bindRequest", nextMessageId - 1, header );

					AppendField( null, baseDn, header );

					// Bind request body: version, baseDn as the name, then either a simple
					// credential or a SASL block.
					operation.dhm( protocolVersion );
					operation.dgz( EncodeString( baseDn ) );

			if( vg() == 0 )
			{
					AppendField( "simple", null, header );
					// Simple bind (mechanism 0): bindName is the credential, under context tag 0.
					operation.Nl( EncodeString( bindName ), 128 );
			}
			else
			{
					BerEncoder sasl = new BerEncoder();
					String mechanism = null;
					switch (vg())
					{
						case 1:
							mechanism = "DIGEST-MD5";
							AppendField( "sasl DIGEST-MD5", null, header );
							break;
						case 2:
						case 3:
						case 6:
							mechanism = "GSS-SPNEGO";
							AppendField( "sasl GSS-SPNEGO", null, header );
							break;
						case 7:
							mechanism = "EXTERNAL";
							// EXTERNAL always sends an empty token, so its credentials field is
							// present even though no token was computed.
							authToken = AuthenticatorBase.d;
							AppendField( "sasl EXTERNAL", null, header );
							break;
					}

					sasl.dgz( EncodeString( mechanism ) );

				    if( authToken != null )
				    {
				        sasl.dgz( authToken );
				        AppendField( "saslToken", ToBase64( authToken ), header );
				    }
				    // The SASL block holds the mechanism name and, when present, the token.
				    operation.Nh( sasl.ddv(), 163 );
			}
						operation.dgo( 96 );
				break;
                case 2:
					AppendOperation( "unbindRequest", nextMessageId - 1, header );
                    operation.dhh( 66 );
                break;
                case 3:
					AppendOperation( "searchRequest", nextMessageId - 1, header );

					AppendField( null, baseDn, header );

					operation.dgz( EncodeString( baseDn ) );
					// Scope and dereferencing are encoded as enumerations and the limits as
					// integers. The types-only flag is the inverse of returnValues.
					operation.dhW( this.scope );
					operation.dhW( derefAliases );
                    operation.dhm( sizeLimit );
                    operation.dhm( timeLimit );
                    operation.dhd( !returnValues );

                    byte[] searchQuery = EncodeString( filter );
                    // FilterEncoder turns the filter text into its encoded form.
                    FilterEncoder flt = new FilterEncoder( searchQuery, 0 );

                    operation.dhk( flt.A() );
					AppendField( "filter", filter, header );

                    // A follow-up page requests the attribute names saved from the first page,
                    // because attributes now holds the last received entry.
                    if( continuingPagedSearch )
                    {
                        AppendField( "size", ( pageSize ).ToString(), header );
                        AppendField( "pageCookie", ToBase64( pageCookie ), header );
						for( int i = 0; i < pagedAttributeNames.Count; i++ )
						{
							attrList.dgz( EncodeString( (String)pagedAttributeNames[i] ) );
						}
                    }
                    else
                    {
						for( int j = 0; j < GetAttributeCount(); j++ )
						{
							attrList.dgz( EncodeString( GetAttributeAt( j ).dWh() ) );
						}
                        // On the first page of a paged search, the requested names are saved for
                        // the follow-up pages.
                        if( pageSize > 0 )
                        {
                            AppendField( "size", ( pageSize ).ToString(), header );
                            pagedAttributeNames.Clear();
						    for( int k = 0; k < GetAttributeCount(); k++ )
						    {
						        pagedAttributeNames.Add( GetAttributeAt( k ).dWh() );
						    }
                        }
                    }

                    attrList.ddo();
                    operation.dhk( attrList );
                    operation.dgo( 99 );
				break;
                case 4:
					AppendOperation( "modifyRequest", nextMessageId - 1, header );

					AppendField( null, baseDn, header );

					operation.dgz( EncodeString( baseDn ) );
					operation.dhk( EncodeAttributes( true ) );
             		operation.dgo( 102 );
				break;
                case 5:
					AppendOperation( "modifyRDNRequest", nextMessageId - 1, header );

					AppendField( null, baseDn, header );
			        AppendField( "newRDN", newRdn, header );

					operation.dgz( EncodeString( baseDn ) );
					operation.dgz( EncodeString( newRdn ) );
					operation.dhd( deleteOldRdn );
			if( newSuperior.Length > 0 )
			{
					operation.Nl( EncodeString( newSuperior ), 128 );
			}

					operation.dgo( 108 );
				break;
                case 6:
					AppendOperation( "addRequest", nextMessageId - 1, header );

					AppendField( null, baseDn, header );

					operation.dgz( EncodeString( baseDn ) );
					operation.dhk( EncodeAttributes( false ) );
                    operation.dgo( 104 );
                break;
                case 7:
					AppendOperation( "delRequest", nextMessageId - 1, header );

			        AppendField( null, baseDn, header );

					operation.Nl( EncodeString( baseDn ), 74 );
                break;
                case 8:
					AppendOperation( "compareDNRequest", nextMessageId - 1, header );

			        AppendField( null, baseDn, header );

			        // Compare sends the name and raw value of the first attribute only.
			        attrList.dgz( EncodeString( GetAttributeAt( 0 ).dWh() ) );
					attrList.dgz( GetValueBytes( GetAttributeAt( 0 ), true ) );
			        attrList.ddo();
					operation.dgz( EncodeString( baseDn ) );
					operation.dhk( attrList );

			        operation.dgo( 110 );
                break;
                case 9:
					AppendOperation( "abandonRequest", nextMessageId - 1, header );
                    AppendField( "abandonMessageId", ( abandonMessageId ).ToString(), header );

			        // The abandon body is just the target message id, encoded under tag 80.
			        operation.NR( abandonMessageId, 80 );
                break;
                case 10:
					AppendOperation( "extendedReq", nextMessageId - 1, header );
			        operation.dgo( 119 );
          			// The OID goes under tag 128, and the value under 129 only when there is one.
          			operation.Nl( extOid, 128 );
           			if( extValue != null && extValue.Length > 0 )
           			{
          				operation.Nl( extValue, 129 );
           			}
                break;
			}

			message.dhk( operation );

			/////////// controls
			BerEncoder controls = null;
			// Paging and sort controls go only with searches, and only when built. Request
			// controls from the RequestControls option go with every request.
			if(( ac == 3 && ( pagingControl.dmz() != 0 || sortControl.dmz() != 0 )))
			{
				controls = new BerEncoder();
				controls.dhk( pagingControl );
				controls.dhk( sortControl );
			}
	if (requestControlOids.Count > 0)
	{
		if (controls == null)
		{
			controls = new BerEncoder();
		}

		for (int i = 0; i < requestControlOids.Count; i++)
		{
			BerEncoder be = new BerEncoder();
			be.dgz((byte[])requestControlOids[i]);
			// Each request control is sent as not critical, and its value is omitted when empty.
			be.dhd(false);
			byte[] value  = (byte[])requestControlValues[i];
			if (value.Length > 0) {
				be.dgz (value);
			}
			be.ddo();
			controls.dhk (be);
		}
	}
			if( controls != null )
			{
				controls.dgo( 160 );
				message.dhk( controls );
			}
			message.ddo();

			/////////// send the encoded request
			byte[] packet = message.ddv();
			I( packet );
			// The hex dump is left out for a simple bind, whose packet carries bindName as the
			// credential.
			OnMessageTrace( 0, header.y(), ( ac == 1 && vg() == 0 ) ? "" : HexDump( packet ) );

            // Unbind never waits for a reply, and neither does a request without a tracker.
            if( ac == 2 || ae == null )
			{
            	return;
			}

			// Waits by calling pk() until the tracker's w() holds; ProcessResponse calls X(true)
			// on it when the final response arrives. If po() turns false first, the request fails
			// with 336.
			while (!ae.w())
			{
		        if( !po() )
				{
			        throw new EdiException( 336, "Protocol error." );
				}
			    pk();
			}
		}

		/// <summary>
		/// Formats bytes as rows of 16: the offset from Bz, the 16 byte cells, then the printable
		/// text of the row.
		/// </summary>
		private string HexDump( byte[] ac )
        {
           EscapingBuilder dump = new EscapingBuilder();
           EscapingBuilder ascii = new EscapingBuilder();
           int length = ac.Length;

           // Round up to the nearest 16-byte block of data
           int paddedLength = ( length % 16 == 0 ) ? length : length + ( 16 - length % 16 );

           // The loop runs to a multiple of 16. For 20 bytes, 20 % 16 = 4, so 20 + 12 = 32: two
           // rows, the second with 12 padded cells.
           for( int offset = 0; offset < paddedLength; )
           { // for each 16-byte block...
                if( offset > 0 )
                {
                    dump.dCh( "\r\n" );
                }

                dump.dCh( ByteConverter.Bz( offset, 4, true ) );
                dump.dCh( "  " );

                ascii.w( 0 );

                // print the hex values
                for( int col = 0; col < 16; ++col )
                {  // for each value...
                    char ch;
                    if( offset < length )
                    {
                        dump.dCh( ByteConverter.Bz( ac[offset], 1, true ) );
                        // Bytes 32 to 126 are shown as characters; all others are shown as '.'.
                        ch = ( ac[offset] >= 32 && ac[offset] <= 126 ? (char)ac[offset] : '.' );
                    }
                    else
                    { // pad out the hex values
                        // Padded cells get two spaces, so the text column stays aligned on the
                        // last row.
                        dump.dCh( "  " );
                        ch = ' ';
                    }
                    dump.dCh( ' ' );

                    // Save the ASCII value
                    ascii.dCh( ch );
                    ++offset;
                }
                dump.dCh( "  " ).dCh( ascii.K() );
            }

            return dump.K();
        }


        /// <summary>
        /// Trace text as "name(code)", for example "noSuchObject(32)". Codes not listed give
        /// "unknown(n)".
        /// </summary>
        private string DescribeResultCode( int code )
        {
            string text;
            switch( code )
            {
                case 0:
		            text = "success(" + code + ")";
		            break;
                case 1:
		            text = "operationsError(" + code + ")";
		            break;
                case 2:
		            text = "protocolError(" + code + ")";
		            break;
                case 3:
		            text = "timeLimitExceeded(" + code + ")";
		            break;
                case 4:
		            text = "sizeLimitExceeded(" + code + ")";
		            break;
                case 5:
		            text = "compareFalse(" + code + ")";
		            break;
                case 6:
		            text = "compareTrue(" + code + ")";
		            break;
                case 7:
		            text = "authMethodNotSupported(" + code + ")";
		            break;
                case 8:
		            text = "strongerAuthRequired(" + code + ")";
		            break;
                case 10:
		            text = "referral(" + code + ")";
		            break;
                case 11:
		            text = "adminLimitExceeded(" + code + ")";
		            break;
                case 12:
		            text = "unavailableCriticalExtension(" + code + ")";
		            break;
                case 13:
		            text = "confidentialityRequired(" + code + ")";
		            break;
                case 14:
		            text = "saslBindInProgress(" + code + ")";
		            break;
                case 16:
		            text = "noSuchAttribute(" + code + ")";
		            break;
                case 17:
		            text = "undefinedAttributeType(" + code + ")";
		            break;
                case 18:
		            text = "inappropriateMatching(" + code + ")";
		            break;
                case 19:
		            text = "constraintViolation(" + code + ")";
		            break;
                case 20:
		            text = "attributeOrValueExists(" + code + ")";
		            break;
                case 21:
		            text = "invalidAttributeSyntax(" + code + ")";
		            break;
                case 32:
		            text = "noSuchObject(" + code + ")";
		            break;
                case 33:
		            text = "aliasProblem(" + code + ")";
		            break;
                case 34:
		            text = "invalidDNSyntax(" + code + ")";
		            break;
                case 36:
		            text = "aliasDereferencingProblem(" + code + ")";
		            break;
				case 48:
		            text = "inappropriateAuthentication(" + code + ")";
		            break;
                case 49:
					text = "invalidCredentials(" + code + ")";
                    break;
                case 50:
					text = "insufficientAccessRights(" + code + ")";
		            break;
                case 51:
					text = "busy(" + code + ")";
		            break;
                case 52:
					text = "unavailable(" + code + ")";
		            break;
                case 53:
					text = "unwillingToPerform(" + code + ")";
		            break;
                case 54:
					text = "loopDetect(" + code + ")";
		            break;
                case 64:
					text = "namingViolation(" + code + ")";
		            break;
                case 65:
					text = "objectClassViolation(" + code + ")";
		            break;
                case 66:
					text = "notAllowedOnNonLeaf(" + code + ")";
		            break;
                case 67:
					text = "notAllowedOnRDN(" + code + ")";
		            break;
                case 68:
					text = "entryAlreadyExists(" + code + ")";
		            break;
                case 69:
		            text = "objectClassModsProhibited(" + code + ")";
		            break;
                case 71:
					text = "affectsMultipleDSAs(" + code + ")";
		            break;
                case 80:
					text = "other(" + code + ")";
        			break;
				default :
		            text = "unknown(" + code + ")";
					break;
			}
            return text;
        }


		private String ToBase64( byte[] ac )
		{
		    // Used only to render tokens and cookies in trace headers.
		    Base64Codec codec = new Base64Codec( null, new object() );
		    codec.j( ac );
		    codec.f( 8 );
		    codec.of( 2 );

            string encoded = ByteConverter.sk( codec.q() );
			return encoded;
		}


        private void AppendOperation( string ac, int ae, TextBuffer ag )
        {
			// Produces text such as "searchRequest(5)".
			ag.dRu( ac + "(" + ae + ")" );
        }


        /**
        Appends name="value" to the trace header. With only a value, appends "value";
        with only a name, appends the name; with neither, appends nothing.
        */
        private void AppendField( string ac, string ae, TextBuffer ag )
        {
            if( ByteConverter.wM( ac ) && ByteConverter.wM( ae ) )
            {
                return;
            }

            if( ByteConverter.wM( ac ) && !ByteConverter.wM( ae ) )
            {
				ag.dRu( " \"" + ae + "\"" );
            }
            else if( !ByteConverter.wM( ac ) && ByteConverter.wM( ae ) )
            {
				ag.dRu( " " + ac );
            }
            else
            {
				ag.dRu( " " + ac + "=\"" + ae + "\"" );
            }
        }

        private BerEncoder EncodeAttributes( bool ac )
        {
            // Groups the flat attributes list into encoded attributes. The loop runs to
            // GetAttributeCount() inclusive so the last group is flushed. Example: [cn="a"],
            // [""="b"], [sn="c"] gives cn with values a and b, then sn with c.
            BerEncoder list = new BerEncoder();
			BerEncoder attr = null;
            BerEncoder change;
			BerEncoder values = null;
            int operationType = -1;
            for( int index = 0; index <= GetAttributeCount(); index++ )
            {
                if( index == GetAttributeCount() || GetAttributeAt( index ).dWh().Length > 0 )
                {
			        if( values != null )
			        {
			            values.ddp();
					    attr.dhk( values );
					    attr.ddo();

					    // For a modify, each attribute is wrapped as (operation, attribute). For
					    // an add, operationType stays -1 and the attribute goes in directly.
					    if( operationType != -1 )
					    {
					        change = new BerEncoder();
						    change.NR( operationType, 10 );
						    change.dhk( attr );
						    change.ddo();

						    list.dhk( change );
					    }
					    else
					    {
						    list.dhk( attr );
					    }
					}

					attr = new BerEncoder();
					values = new BerEncoder();

					if( index < GetAttributeCount() )
					{
						attr.dgz( EncodeString( GetAttributeAt( index ).dWh() ) );

						// ac is true for modify and password changes; the operation comes from the
						// named entry's dWg() and applies to its following values too.
						operationType = ac ? GetAttributeAt( index ).dWg() : -1;
					}
                }

                if( index < GetAttributeCount() )
                {
                    byte[] value = GetValueBytes( GetAttributeAt( index ), true );
                    // During a plain modify (currentState 4), an empty value under operation 1 is
                    // left out, so the delete carries no values. All other values, empty or not,
                    // are kept.
                    if(!((currentState == 4) && (operationType == 1) && ( value == null || value.Length <= 0 )))
                        values.dgz( value );
                }
            }

            list.ddo();
			return list;
        }

        /**
        Returns the first RDN of a DN, honouring quoted values and escaped characters.
        */
        private string GetRdn( string ac )
        {
            // Returns the first RDN of a DN. For "CN=Smith\, John,OU=Users", the escaped comma is
            // copied with its backslash and the result is "CN=Smith\, John". For "CN="a,b",OU=x",
            // the quoted comma is kept and the result is "CN="a,b"".
            string rdn = "";
            bool inType = true;
            bool inQuotes = false;
            for( int i = 0; i < ac.Length; i++ )
            {
                char ch = ac[i];
                if( inType )
                {
                    if( ch == '=' )
                    {
                        inType = false;
                    }
                    // Characters up to and including the first '=' are copied without any special
                    // handling.
                    rdn += ch;
                }
                else if( inQuotes )
                {
                    if( ch == '"' )
                    {
                        inQuotes = false;
                    }
                    rdn += ch;
                }
                else if( ch == '"' )
                {
                    inQuotes = true;
                    rdn += ch;
                }
                else if( ch == ',' )
                {
                    break;
                }
                else if( ch == '\\' && (i + 1) < ac.Length )
                {
                    rdn += "\\";
                    ++i;
                    rdn += ac[i];
                }
                else
                {
                    rdn += ch;
                }
            }
            return rdn;
        }

        private static string EscapeFilterValue( string value )
        {
            // null becomes "". Special filter characters become hex escapes, so "a*(b)" turns into
            // "a\2a\28b\29".
            if( value == null )
            {
                return "";
            }

            StringBuilder escaped = new StringBuilder( value.Length );
            foreach( char ch in value )
            {
                switch( ch )
                {
                    case '\\':
                        escaped.Append( "\\5c" );
                        break;
                    case '*':
                        escaped.Append( "\\2a" );
                        break;
                    case '(':
                        escaped.Append( "\\28" );
                        break;
                    case ')':
                        escaped.Append( "\\29" );
                        break;
                    case '\0':
                        escaped.Append( "\\00" );
                        break;
                    default:
                        escaped.Append( ch );
                        break;
                }
            }
            return escaped.ToString();
        }


		/*
		    Reads the attributes of a search result entry. The first value of an
		    attribute carries its name; further values are stored with an empty name.
		*/
		private void ParseAttributes( BerEncoder ac )
		{
		    // A new list replaces the old one, so an entry never mixes with attributes of the
		    // previous entry. The loop ends when Nm returns null for the next index.
		    attributes = new ObjectList();
		    int index = 0;
		    while(true)
		    {
		    	BerEncoder attr = ac.Nm( index, 447 );
		        if( attr == null )
		        {
					return;
				}

		        BerEncoder valueSet = attr.dgu( 1 );
		        byte[] firstValue = AuthenticatorBase.d;
		        try
			    {
		        	// An attribute with an empty value set still gets its named entry, holding an
		        	// empty value.
		        	firstValue = valueSet.dgJ( 0 );
		        }
		        catch( EdiException )
		        {
		        }

				if( maxAttributes == -1 || attributes.Count < maxAttributes )
				{
					attributes.Add( new LdapAttribute( this, DecodeString( attr.dgJ( 0 ) ), firstValue, 0 ) );
				}

		        int valueIndex = 1;
		        while(true)
		        {
		        	// Further values become empty-named entries, which GetAttribute skips and
		        	// ListUserGroupsInternal collects.
		        	byte[] nextValue = valueSet.Nd( valueIndex++, 447 );
					if( nextValue == null )
					{
					    break;
					}

					if( maxAttributes == -1 || attributes.Count < maxAttributes )
					{
						attributes.Add( new LdapAttribute( this, "", nextValue, 0 ) );
					}
				}
			    index++;
		    }
		}


        public LdapAttribute GetAttributeAt( int ac )
        {
            // An index outside the list throws error 202.
            CheckAttributeIndex( ac );
            LdapAttribute ae = ( LdapAttribute )attributes[ac];
            return ae;
        }

		internal void CheckAttributeIndex( int ac )
		{
		    if( ac < 0 || ac >= attributes.Count )
			{
			    throw new EdiException( 202, "Invalid LDAPAttributeIndex." );
			}
		}

        /**
        returns the attributes of the current entry
        */
        public ObjectList GetAttributes()
        {
            // Returns the same list object that add, modify and compare encode, so changes to it
            // affect the next such request.
            ObjectList result = attributes;
            return result;
        }

        /**
        returns the number of attributes of the current entry
        */
        public int GetAttributeCount()
        {
            int value = attributes.Count;
            return value;
        }

        public ObjectList GetResultEntries()
        {
            ObjectList value = resultEntries;
            return value;
        }

		public String GetBaseDn()
		{
		    String dn_ = baseDn;
		    return dn_;
		}

		public void SetBaseDn( String ac )
		{
		    // null is stored as "", so baseDn is never null.
		    baseDn = ac != null ? ac : "";
		}

		public bool GetDeleteOldRdn()
		{
		    bool deleteOldRdn_ = deleteOldRdn;
		    return deleteOldRdn_;
		}

		public void SetDeleteOldRdn( bool ac )
		{
		    deleteOldRdn = ac;
		}

		public int GetMessageId()
		{
		    // Returns the id the next request will use, not the id of the last one sent.
		    int messageId_ = nextMessageId;
		    return messageId_;
		}


		public void SetMessageId( int ac )
		{
		    nextMessageId = ac;
		}

		public String GetBindName()
		{
		    String bindName_ = bindName;
		    return bindName_;
		}

		public void SetBindName( String ac )
		{
		    // null is stored as "".
		    bindName = ac != null ? ac : "";
		}


		public override void SetAuthMechanism( int ac )
		{
		    // Only 0, 1, 2, 3, 6 and 7 are kept, which are the values PrepareAuthToken and
		    // WriteRequest handle. Any other value, for example 5, falls back to 0, a simple bind.
		    if( !( ac == 6 || ac == 7 || ( ac >= 0 && ac < 4 ) ) )
			{
			    ac = 0;
			}
	        base.SetAuthMechanism( ac );
		}

        public override string GetEncoding()
        {
            string value;

            // Version 3 and above always report "UTF-8"; older versions report Y.dlz().
            if( protocolVersion >= 3 )
            {
                value = "UTF-8";
            }
            else
            {
                value = ( (AuthenticatorBase) this ).Y.dlz();
            }

            return value;
        }

        public int GetResultCode()
        {
            int value = resultCode;
            return value;
        }

        public String GetErrorMessage()
        {
            String errorMessage_ = errorMessage;
            return errorMessage_;
        }

        public String GetMatchedDn()
        {
            String matchedDn_ = matchedDn;
            return matchedDn_;
        }

        public int GetDerefAliases()
        {
            int derefAliases_ = derefAliases;
            return derefAliases_;
        }

		public void SetDerefAliases( int ac )
		{
		    derefAliases = ac;
		}

		public bool GetReturnValues()
		{
		    bool value = returnValues;
		    return value;
		}

		public void SetReturnValues( bool ac )
		{
		    returnValues = ac;
		}

		public int GetScope()
		{
		    int scope_ = this.scope;
		    return scope_;
		}

		public void SetScope( int ac )
		{
		    this.scope = ac;
		}

		public int GetSizeLimit()
		{
		    int sizeLimit_ = sizeLimit;
		    return sizeLimit_;
		}

		public void SetSizeLimit( int ac )
		{
		    sizeLimit = ac;
		}

		public int GetTimeLimit()
		{
		    int timeLimit_ = timeLimit;
		    return timeLimit_;
		}

		public void SetTimeLimit( int ac )
		{
		    timeLimit = ac;
		}

        /**
         * Returns the host address of the LDAP host that this instance will/has connected to.
         * @return the host to use to connect with.
         */
        public string GetHost()
        {
            string value = pF();
            return value;
        }

        /**
         * Sets the host address of the LDAP host that this instance will connect to.
         *
         * @param host the host to use to connect with.
         */
		public void SetHost( string ac )
		{
		    dWm( ac );
		}

        public int GetPort()
        {
            int value = Un();
            return value;
        }

        public void SetPort( int ac )
        {
            wt( ac );
        }


        public void ParseControls( string ac, ObjectList ae, ObjectList ag )
        {
            // The text is a list of OID and value tokens, read in pairs. For "1.2.3 <base64>
            // 1.2.4", the first control gets the decoded value and the second an empty one. Both
            // lists are emptied first.
            PathSegment tokens = new PathSegment( ac );
            Base64Codec codec = new Base64Codec( null, this.eeo );
            codec.f( 8 );
            ae.SetSize( 0 );
            ag.SetSize( 0 );
            while( tokens.n() )
            {
                String oid = tokens.G();
                byte[] value = AuthenticatorBase.d;
                if( tokens.n() )
                {
                    codec.n( ByteConverter.sP( tokens.G() ) );
                    codec.of( 1 );
                    value = codec.f();
                }

                ae.Add( ByteConverter.sP( oid ) );
                ag.Add( value );
            }
        }

        public string FormatControls( ObjectList ac, ObjectList ae )
        {
			EscapingBuilder text = new EscapingBuilder();
			Base64Codec codec = new Base64Codec( null, eeo );
			codec.f( 8 );
			for( int index = 0; index < ac.Count; index++ )
			{
				if( index > 0 )
				{
					text.dCh( ' ' );
				}
				codec.j( (byte[])ae[index] );
				codec.of( 2 );
				text.dCh( ByteConverter.sk( (byte[])ac[index] ) );
				text.dCh( ' ' );
				byte[] encoded = codec.q();
				// Pairs are written as "oid value" separated by spaces, with "-" standing for an
				// empty value.
				String value = encoded.Length > 0 ? ByteConverter.sk( encoded ) : "-";
				text.dCh( value );
			}
			return text.K();
        }

        public String GetSortKeys()
        {
            String value = sortKeys;
            return value;
        }
        /**
        Sets the server-side sort keys. Each key is an attribute name, optionally
        prefixed with '-' for reverse order and followed by '/' and an ordering rule.
        */
        public void SetSortKeys( String ac )
        {
		    // A fresh control is built on each call. Empty keys leave it empty, and WriteRequest
		    // then omits it.
		    sortControl = new BerEncoder();
           	sortKeys = ByteConverter.w( ac );

            if( sortKeys.Length == 0 )
            {
                return;
            }

            PathSegment keys = new PathSegment( ByteConverter.w( sortKeys ) );

            BerEncoder keyList = new BerEncoder();

            while( keys.n() )
            {
                String orderingRule = null;
                string key = keys.G();
                // Key syntax: "-cn/ruleX sn" gives cn in reverse order with ordering rule ruleX,
                // then sn in normal order.
                bool reverse = key.StartsWith( "-", System.StringComparison.Ordinal );
                if( reverse )
                {
                    key = ByteConverter.ap( key, 1 );
                }
                int i = key.IndexOf( "/", System.StringComparison.Ordinal );

                if( i != -1 )
                {
                    orderingRule = ByteConverter.ap( key, i + 1 );
                    key = ByteConverter.Nd( key, 0, i );
                }

                BerEncoder sortKey = new BerEncoder();
                sortKey.dgz( ((AuthenticatorBase)this).Y.dCQ( key ) );

                if( orderingRule != null )
                {
                    sortKey.Nl( ((AuthenticatorBase)this).Y.dCQ( orderingRule ), 128 );
                }

                // Every key carries its reverse flag under tag 129. The ordering rule, when
                // present, goes under tag 128.
                sortKey.Ni( reverse, 129 );
                sortKey.ddo();
                keyList.dhk( sortKey );
            }
            keyList.ddo();

			// The control is the sort OID, marked not critical, with the encoded key list as its
			// value.
			sortControl.dgz( SortRequestOid );
			sortControl.dhd( false );
            sortControl.dgz( keyList.ddv() );
            sortControl.ddo();
        }

		/*
		   Builds the paged results control from the page size and the current cookie.
       */
        internal void BuildPagingControl()
        {
            pagingControl = new BerEncoder();
            // A page size of 0 leaves the control empty, which turns paging off for the next
            // search.
            if( pageSize == 0 )
			{
				return;
			}
           	BerEncoder value = new BerEncoder();
		    // The control value is a sequence of page size and cookie; an empty cookie asks for
		    // the first page.
		    value.dhm( pageSize );
		    value.dgz( pageCookie );
		    value.ddo();
            pagingControl.dgz( PagedResultsOid );
            pagingControl.dhd( false );
            pagingControl.dgz( value.ddv() );
            pagingControl.ddo();
        }

        public int GetPageSize()
        {
            int pageSize_ = pageSize;
            return pageSize_;
        }

        public void SetPageSize( int ac )
        {
            pageSize = ac;
            // Resetting the cookie makes the next search start again from the first page.
            pageCookie = AuthenticatorBase.d;
            BuildPagingControl();
        }

//**************************************************
//***** Result code and response parsing *****
//**************************************************

        /**
        Converts a result code to a short description.
        */
		internal static String FormatResultCode( int ac )
        {
            // Text used as errorMessage when the server sends none. Codes not listed give "".
            string value;
            switch( ac )
            {
                case 0:
					value = "[ok]";
                    break;
                case 1:
                    value = "[operations error]";
                    break;
                case 2:
                    value = "[protocol error]";
                    break;
                case 3:
                    value = "[time limit exceeded]";
                    break;
                case 4:
                    value = "[size limit exceeded]";
                    break;
                case 5:
                    value = "[false]";
                    break;
                case 6:
                    value = "[true]";
                    break;
                case 7:
                    value = "[auth method not supported]";
                    break;
                case 8:
                    value = "[strong auth required]";
                    break;
                case 16:
                    value = "[no such attribute]";
                    break;
                case 17:
                    value = "[undefined attribute type]";
                    break;
                case 18:
                    value = "[inappropriate matching]";
                    break;
                case 19:
                    value = "[constraint violation]";
                    break;
                case 20:
                    value = "[attribute or value exists]";
                    break;
                case 21:
                    value = "[invalid attribute syntax]";
                    break;
                case 32:
                    value = "[no such object]";
                    break;
                case 33:
                    value = "[alias problem]";
                    break;
                case 34:
                    value = "[invalid dn syntax]";
                    break;
				case 35:
                    value = "[is leaf]";
					break;
                case 36:
                    value = "[alias dereferencing problem]";
        			break;
                case 48:
                    value = "[inappropriate authentication]";
                    break;
                case 49:
					value = "[invalid credentials]";
                    break;
                case 50:
					value = "[insufficient access rights]";
                    break;
                case 51:
					value = "[busy]";
                    break;
                case 52:
					value = "[unavailable]";
                    break;
                case 53:
					value = "[unwilling to perform]";
                    break;
                case 54:
					value = "[loop detect]";
                    break;
                case 64:
					value = "[naming violation]";
                    break;
                case 65:
					value = "[object class violation]";
                    break;
                case 66:
					value = "[not allowed on non leaf]";
                    break;
                case 67:
					value = "[not allowed on rdn]";
                    break;
                case 68:
					value = "[entry already exists]";
                    break;
                case 69:
                    value = "[object class mods prohibited]";
                    break;
                case 80:
					value = "[other]";
					break;
				default :
					value = "";
					break;
            }

            return value;
        }


        /**
        Reads the controls of a response. The paged results cookie is kept; other
        controls are stored as response controls.
        */
		internal void ParseResponseControls( BerEncoder ac )
		{
		    BerEncoder control;
		    BerEncoder controlValue = null;
		    byte[] type;
		    byte[] value;

		    // Loops over the controls until dgu fails at the first missing index, which ends the
		    // method.
		    for( int i = 0; ; ++i )
		    {
		        try
    			{
			        control = ac.dgu( i );

			        type = control.dgJ( 0 );

			        int idx = 1;
			        try
			        {
			            controlValue = control.dgu( idx );
			        }
			        catch( EdiException )
			        {
				    }
			        // An element tagged 1 is the criticality flag, so the value is read from the
			        // next element instead.
			        if( controlValue != null && controlValue.dmz() == 1 )	// skip the criticality flag
			        {
					    try
					    {
			            	controlValue = control.dgu( ++idx );
			            }
			            catch( EdiException )
			            {
			            }
				    }

	                value = controlValue != null ? control.dgJ( idx ) : AuthenticatorBase.d;
				}
    			catch( EdiException )
    			{
        			return;
    			}

		        try
			    {
			        // For paged results, the cookie is element 1 of the value sequence. While a
			        // paging control is active, that control is not added to the response
			        // controls.
			        if( ArrayComparer.A( type, PagedResultsOid ) )
			        {
			            controlValue.ddh();
			            pageCookie = controlValue.dgJ( 1 );
			            if( pagingControl.dmz() != 0 )
			            {
			                continue;
			            }
			        }

				    responseControlOids.Add( type );
				    responseControlValues.Add( value );
		        }
		        catch( EdiException )
		        {
		        }
			}
		}


        /**
        Collects the referral URLs of a response; for search result references
        each URL is also reported to the listener.
        */
		private void ParseReferrals( int ac, BerEncoder ae, int ag )
		{
            try
			{
				// Replaces resultEntries with the URLs in ae, read one by one until dgJ fails.
				resultEntries.Clear();
				for( int i = 0; ; ++i )
				{
					String name = DecodeString( ae.dgJ( i ) );
					resultEntries.Add( new AttributeName( name ) );

					// Only search result references (115) also report each URL through
					// OnResultInfo, and through OnEntryError when reportReferrals is set.
					if( ac == 115 )
					{
						OnResultInfo( ag, name );
						if( reportReferrals )
						{
						    OnEntryError( ag, name );
						}
					}
				}
			}
			catch( EdiException )
			{
			}
		}

        /**
         * Returns the value of an attribute as bytes.
         *
         * @param attr The attribute to read.
         * @param raw If true, returns the value as sent on the wire; otherwise the stored value.
         * @return The value bytes.
         */
        public byte[] GetValueBytes( LdapAttribute attr, bool raw )
        {
            // When dWT() returns a string, it is encoded with EncodeString and handed back to the
            // attribute through w and s before the bytes are read.
            if( attr.dWT() != null )
            {
                byte[] byteValue = EncodeString( attr.dWT() );
                attr.w( byteValue );
                attr.s( this );
            }

            byte[] returnValue = raw ? attr.dWk() : attr.dWR();
            return returnValue;
        }


        public String DecodeString( byte[] ac )
        {
            string value;

            // Mirrors EncodeString: su for version 3 and above, sI otherwise.
            if( protocolVersion >= 3 )
            {
                value = ByteConverter.su( ac );
            }
            else
            {
                value = ByteConverter.sI( ac );
            }

            return value;
        }


        /**
        Encodes a string as UTF-8 for LDAP V3, otherwise with the legacy encoding.
        */
        public byte[] EncodeString( string ac )
        {
            byte[] encoded;

            if( protocolVersion >= 3 )
            {
            		encoded = ByteConverter.sg( ac );
            }
            else
            {
				encoded = ByteConverter.sQ( ac );
			}

            return encoded;

        }

        public bool GetFriendlyGuid()
        {
            bool value = friendlyGuid;
            return value;
        }

        public void SetFriendlyGuid( bool ac )
        {
            friendlyGuid = ac;
        }

        public bool GetFriendlySid()
        {
            bool value = friendlySid;
            return value;
        }

        public void SetFriendlySid( bool ac )
        {
            friendlySid = ac;
        }

//***** Parse RESPONSE ****
        /**
        Appends received bytes to the receive buffer and handles every complete
        LDAP message in it.
        */
        public override void ProcessResponse( byte[] ac, bool ae )
		{
		    // New bytes are appended, and every complete message now in the buffer is handled in
		    // order.
		    receiveBuffer.dgQ( ac );

	        try
	        {
			    while( receiveBuffer.ddi() )
			    {
		            // Returns before ddg, so the rest stays in receiveBuffer. OnSecurityChanged
		            // calls this again with an empty array to continue.
		            if( !JU() )
                    {
						return;
					}

		            BerEncoder response = receiveBuffer.ddR();
		            int messageId = response.dgC( 0 );
					// With the option on, stray or late messages are dropped before any state
					// changes.
					if( ignoreUnidentifiedPackets && eeq != null && ( eeq.q() != messageId || eeq.w() ) )
					{
						continue;
					}

		            BerEncoder op = response.dgu( 1 );
		            int opType = op.dmz();
					TextBuffer header = new TextBuffer();
		            // This switch only builds the trace header. Result handling follows in the
		            // next two switches.
		            switch( opType )
                    {
                        case 97:	// bind response
			                AppendOperation( "bindResponse", messageId, header );
                            break;
                        case 103:	// modify response
			                AppendOperation( "modifyResponse", messageId, header );
			                break;
                        case 105:	// add response
			                AppendOperation( "addResponse", messageId, header );
                            break;
                        case 107:	// del response
			                AppendOperation( "delResponse", messageId, header );
                            break;
                        case 109:	// modify rdn response
			                AppendOperation( "modifyRDNResponse", messageId, header );
                            break;
                        case 111:	// compare response
			                AppendOperation( "compareDNResponse", messageId, header );
                            break;
                        case 101:	// search response done
			                AppendOperation( "searchResDone", messageId, header );
                            break;
						case 115:	// search result reference
			                AppendOperation( "searchResRef", messageId, header );
						    break;
                        case 100:	// search response entry
			                AppendOperation( "searchResEntry", messageId, header );
                            break;
						case 120:	// extended response
			                AppendOperation( "extendedResp", messageId, header );
						    break;
						default :
						    break;
                    }

                    switch( opType )
                    {
                        case 97:	// bind
                        case 101:	// search response done
                        case 103:	// modify response
                        case 105:	// add response
                        case 107:	// del response
                        case 109:	// modify rdn response
                        case 111:	// compare response
			                // Result fields: code, matched DN and message. An empty message is
			                // replaced with FormatResultCode text, which is "" for unlisted codes.
			                resultCode = op.dgC( 0 );

							AppendField( DescribeResultCode( resultCode ), null, header );

			                matchedDn = DecodeString( op.dgJ( 1 ) );
			                AppendField( null, matchedDn, header );

					        errorMessage = DecodeString( op.dgJ( 2 ) );
					        if( errorMessage.Length == 0 )
					        {
					        	errorMessage = FormatResultCode( resultCode );
					        }
					        else
					        {
					            AppendField( "desc", errorMessage, header );
					        }

                            // saslBindInProgress: the server token is stored for the next
                            // PrepareAuthToken, and the tracker is completed so the bind loop in
                            // ExecuteState can send the next round.
                            if( resultCode == 14 )    // saslBindInProgress
                            {
                                authToken = op.dgJ( 3 );
						        AppendField( "saslToken", ToBase64( authToken ), header );
						        if (eeq != null)
						        {
						        	eeq.X( true );
						        }
                            }
                            else
                            {
				    			try
				    			{
                                    // Referral URLs are read from field 3 when present; any
                                    // failure there is ignored.
                                    ParseReferrals( 101, op.dgu( 3 ), messageId );
				    			}
				    			catch( System.Exception )
				    			{
				    			}

				                // Every response except search done raises OnResultError, even for
				                // success, and completes the tracker. Search done is finished in
				                // the third switch, because paging may continue.
				                if( opType != 101 )
					            {
			                        OnResultError( messageId, matchedDn, resultCode, errorMessage );

  				    			    resultEntries = new ObjectList();
						            if( eeq != null )
						            {
						                eeq.X( true );
						            }
					    		}
					    	}
                            break;
                        case 115:	// search result reference
			                ParseReferrals( 115, op, messageId );
			                break;
                        case 100:	// search response entry
                            matchedDn = DecodeString( op.dgJ( 0 ) );
			                AppendField( null, matchedDn, header );

                            BerEncoder entryAttributes = op.dgu( 1 );
                            ParseAttributes( entryAttributes );

                            // List operations turn entries into typed callbacks. Plain searches
                            // report them through OnEntryError, except during ListUserGroups,
                            // which reads attributes itself.
                            if( currentState == 11 )
                            {
				                OnGroupEntry( GetAttribute( "name" ),
				                    GetAttribute( "description" ),
				                    GetAttribute( "distinguishedName" ) );
                            }
                            else if( currentState == 12 )
                            {
				                this.OnUserDetails( GetAttribute( "name" ),
				                    GetAttribute( "description" ),
				                    GetAttribute( "lastLogon" ),
				                    GetAttribute( "memberOf" ),
				                    GetAttribute( "distinguishedName" ) );
                            }
                            else if( currentState == 13 )
                            {
                                string cs = GetAttribute( "logonCount" );
                                // An empty logonCount counts as 0.
                                int count = cs.Length == 0 ? 0 : int.Parse( cs );
				                this.OnComputerDetails( GetAttribute( "name" ),
				                    GetAttribute( "operatingSystem" ),
				                    GetAttribute( "lastLogon" ),
				                    count,
				                    GetAttribute( "distinguishedName" ) );
                            }
                            else if( !listingUserGroups )
                            {
                                this.OnEntryError( messageId, matchedDn );
                            }

					        break;
						case 120:	// extended response
			                resultCode = op.dgC( 0 );

							AppendField( DescribeResultCode( resultCode ), null, header );

			                matchedDn = DecodeString( op.dgJ( 1 ) );
			                AppendField( null, matchedDn, header );

					        errorMessage = DecodeString( op.dgJ( 2 ) );
					        if( errorMessage.Length == 0 )
					        {
					        	errorMessage = FormatResultCode( resultCode );
					        }
					        else
					        {
					            AppendField( "desc", errorMessage, header );
					        }

					        try
					        {
						        // The OID and value fields are optional and default to empty.
						        extOid = op.dgJ( 3 );
						    }
						    catch( EdiException )
						    {
						        extOid = AuthenticatorBase.d;
						    }

					        try
					        {
						        extValue = op.dgJ( 4 );
						    }
						    catch( EdiException )
						    {
						        extValue = AuthenticatorBase.d;
						    }

					        // With tlsState 1, this is the StartTLS reply. An empty OID or the
					        // StartTLS OID with result 0 is accepted; anything else is reported
					        // through ddS with error 336.
					        if( tlsState == 1 )
					        {
						        if( !( extOid.Length == 0 || ArrayComparer.A( extOid, StartTlsOid ) ) )
						        {
							        ddS( new EdiException( 336, "Protocol error." ) );
						        }
						        else if( resultCode != 0 )
						        {
					                String msg = "Cannot establish secure connection. Server error code [" + resultCode + "]";
							        ddS( new EdiException( 336, msg ) );
						        }
						        else
						        {
							        // Setting tlsState to 2 ends the pk() loop in NegotiateTls.
							        Up();
							        tlsState = 2;
						        }
						        // Both are cleared so the StartTLS reply is never passed on as an
						        // extended response.
						        extOid = extValue = AuthenticatorBase.d;
					        }
					        else
					        {
				                this.OnExtendedResponse( messageId, matchedDn, resultCode, errorMessage, ((AuthenticatorBase)this).Y.dCN( extOid ), extValue );
                            }

				            if( eeq != null )
				            {
				                eeq.X( true );
				            }
							break;
						default :	// unknown response
      		                // An unknown operation tag sets result 336, reports it through ddS,
      		                // then calls ddN with eel.
      		                resultCode = 336;
					        errorMessage = "unknown response type: " + op.dmz() + ".";
							AppendField( errorMessage, null, header );
                            ddS( new EdiException( 336, "LDAP protocol error. " + errorMessage ) );
                            ddN( eel );
							break;
                    }

                    switch( opType )
                    {
                        case 97:	// bind
                        case 103:	// modify response
                        case 105:	// add response
                        case 107:	// del response
                        case 109:	// modify rdn response
                        case 111:	// compare response
					        try
					        {
								// Response controls sit in element 2 when present; their absence
								// is ignored.
								ParseResponseControls( response.dgu( 2 ) );
							}
							catch( EdiException )
							{
							}
                            break;
                        case 101:	// search response done
							// Cleared first, so only a cookie in this response continues paging.
							pageCookie = AuthenticatorBase.d;
							try
							{
								ParseResponseControls( response.dgu( 2 ) );
							}
							catch( EdiException )
							{
							}
							// A non-empty cookie means more pages. OnPageResult lets the listener
							// stop by setting stopPaging[0] to true.
							if( pageCookie.Length > 0 )
							{
								AppendField( "pageCookie", ToBase64( pageCookie ), header );
								// request the next page unless the listener stops paging
								bool[] stopPaging = new bool[1];
								OnPageResult( messageId, matchedDn, resultCode, errorMessage, stopPaging );
								if( (pagingControl.dmz() != 0) && !stopPaging[0] )
								{
									// The next page is sent from inside the receive loop with no
									// tracker, so this call does not wait. The original tracker
									// stays pending, and the caller keeps waiting through every
									// page.
									BuildPagingControl();
									try
									{
										continuingPagedSearch = true;
										WriteRequest( 3, null );
									}
									finally
									{
										continuingPagedSearch = false;
									}
								}
								else
								{
									// Paging stopped, either by the listener or because no paging
									// control is set: the tracker completes and no further page is
									// requested.
									if( eeq != null )
									{
										eeq.X( true );
									}
								}
							}
							else
							{
								// Last page: the search is reported done, the paging control is
								// rebuilt with the empty cookie, and the tracker completes.
								this.OnSearchDone( messageId, matchedDn, resultCode, errorMessage );
								BuildPagingControl();

								resultEntries = new ObjectList();
								if( eeq != null )
								{
									eeq.X( true );
								}
							}
                            break;
						default :
						    break;
                    }

			        // Traces every handled message, including entries, as header text plus a hex
			        // dump.
			        OnMessageTrace( 1, header.y(), HexDump( response.C ) );
			    }
	        }
	        catch( EdiException e )
	        {
	            // An EdiException from any message stops the loop and goes to ddN. ddg still runs
	            // afterwards.
	            ddN( e );
	        }

	        receiveBuffer.ddg();
		}

		public override void OnWarning( int ac, string ae )
		{
			// Each of these callbacks forwards only when a listener is set; without one, events
			// are dropped.
			if( listener != null )
			{
				listener.Ql( ac, ae );
			}
		}

		public override void OnServerEvent( string ac, int ae, string ag, string aj )
		{
			if( listener != null )
			{
				// Only the first three arguments are forwarded; aj is dropped.
				listener.Ro( ac, ae, ag );
			}
		}

		public override void OnStatus( int ac, string ae )
		{
			if( listener != null )
			{
				listener.QS( ac, ae );
			}
		}

		public override void OnNotice( int ac, string ae )
		{
			if( listener != null )
			{
				listener.QB( ac, ae );
			}
		}

		/// <summary>
		/// Raised for every non-search result, successful or not, with the message id, matched DN,
		/// code and message.
		/// </summary>
		public void OnResultError( int ac, string ae, int ag, String aj )
		{
			if( listener != null )
			{
				listener.gz( ac, ae, ag, aj );
			}
		}


        /**
        for search results
        */
		public void OnEntryError( int ac, string ae )
		{
			if( listener != null )
			{
				listener.QN( ac, ae );
			}
		}

        public void OnResultInfo( int ac, string ae )
		{
			if( listener != null )
			{
				listener.QQ( ac, ae );
			}
		}

        public void OnSearchDone( int ac, string ae, int ag, String aj )
		{
			if( listener != null )
			{
				listener.hm( ac, ae, ag, aj );
			}
		}

        public void OnPageResult( int ac, string ae, int ag, String aj, bool[] am )
		{
			if( listener != null )
			{
				listener.im( ac, ae, ag, aj, am );
			}
		}

		public void OnExtendedResponse( int ac, string ae, int ag, String aj, string am, byte[] an )
		{
			if( listener != null )
			{
				listener.v( ac, ae, ag, aj, am, an );
			}
		}

		public void OnMessageTrace( int ac, string ae, string ag )
		{
			if( listener != null )
			{
				listener.Rp( ac, ae, ag );
			}
		}

		public void OnGroupEntry( string ac, string ae, string ag )
		{
			if( listener != null )
			{
				listener.Rv( ac, ae, ag );
			}
		}

        public void OnUserDetails( string ac, string ae, string ag, string aj, string am )
		{
			if( listener != null )
			{
				listener.id( ac, ae, ag, aj, am );
			}
		}

		public void OnComputerDetails( string ac, string ae, string ag, int aj, string am )
		{
			if( listener != null )
			{
				listener.iW( ac, ae, ag, aj, am );
			}
		}


    /// <summary>
    /// These OIDs are sent in the paging, sort and StartTLS requests and compared against response
    /// control types and extended response OIDs.
    /// </summary>
    private static byte[] PagedResultsOid = ByteConverter.sP("1.2.840.113556.1.4.319");
    private static byte[] SortRequestOid = ByteConverter.sP("1.2.840.113556.1.4.473");
    private static byte[] StartTlsOid = ByteConverter.sP("1.3.6.1.4.1.1466.20037");

	}
}
