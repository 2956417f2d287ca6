/*
 * Shared base for the LDAP operations: it turns message inputs into settings on the pf object,
 * binds and unbinds, and turns result codes into exceptions. Each operation sets m and ldap, then
 * calls Configure, Bind, its own ldap calls and CheckResult. The public pc members log events and
 * record state in fields such as lastError, succeeded, referral, foundDn, groupDns and attributes.
 * CheckResult reads lastError and K() afterwards and throws, so an error recorded by those members
 * surfaces at the next Bind, Unbind or CheckResult. Search entries become output rows through qs
 * and PushAttributes.
 */
using System;
using zenbeRia;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Text;

namespace zenbeRia
{	
	internal class LdapBase: Lew, pc
	{
		/// <summary>
		/// This is set by the pc members, PushAttributes and CheckResult, and it is cleared only by
		/// Configure, so once set, every later CheckResult throws it again.
		/// </summary>
		internal LUc lastError;
		
		public pf ldap=null;
		 
		internal bool succeeded = false;
		
		/// <summary>
		/// This stays true until qs logs the first entry of a batch, and w sets it back.
		/// </summary>
		internal bool firstResult = true;
		
		/// <summary>
		/// Holds the dn of the latest entry qs received while operation is authenticate; once WY is
		/// false for it, Configure binds with it instead of authdn.
		/// </summary>
		internal string foundDn = null;
		/// <summary>
		/// Selects what qs does with each entry (authenticate, authorize or search) and whether
		/// Configure uses the admin inputs (setpassword).
		/// </summary>
		internal string operation = null;
		/// <summary>
		/// Set by HandleResult or CheckResult on code 9; while WY is false for it, CheckResult
		/// skips writing the referral outputs and PushAttributes writes referral:Exception.
		/// </summary>
		internal string referral = null;
        
		/// <summary>
		/// Filled by qs while operation is authorize; CheckMembership reads its count.
		/// </summary>
		internal LQL groupDns = new LQL();
		
		
		/// <summary>
		/// A recordsMax of 0 means no limit: qs counts accepted entries in recordCount, and w sets
		/// cancel[0] once recordCount reaches recordsMax.
		/// </summary>
		internal int recordsMax = 0;
		internal int recordCount = 0;
			
		/// <summary>
		/// Logging happens only when WY is false for logFile and a call's level is at most
		/// verbosity.
		/// </summary>
		internal string logFile = null;
		internal int verbosity = 0;
		
		
		
		
		/// <summary>
		/// Configure hands these values to ldap.v for the SIMPLE, DIGESTMD5 and NEGOTIATE
		/// mechanisms.
		/// </summary>
		internal int authSimple=0;
		internal int authDigestMd5=1;
		internal int authNegotiate=2;
		
		/// <summary>
		/// Maps attribute names to their values for the current search entry; qs builds it and
		/// PushAttributes writes it out.
		/// </summary>
		internal LQH<string,LQw<string>> attributes=null;
		/// <summary>
		/// Keyed by lower-cased attribute name; the value picks the PushAttributes layout, and HASH
		/// is used when no key matches.
		/// </summary>
		internal LQQ encodings=null;  // ENCODING TYPES
		internal LQQ attrFormats=null;
		/// <summary>
		/// Keyed by lower-cased attribute name; the value BASE64 makes qs read that attribute
		/// through Lic.WZ(ldap.R(q)).
		/// </summary>
		internal LQQ attrTypes=null;  // ATTR TYPES
		/// <summary>
		/// Collects log text between calls whose flush flag is false.
		/// </summary>
		internal LHY logBuffer = new LHY();
		
        /// <summary>
        /// This needs m set and ldap created first, and it clears lastError so an earlier failure
        /// does not make the next CheckResult throw.
        /// </summary>
        protected internal void Configure(string operationName)
		{
			lastError = null;
			string mechanism;
        	 
			bool skip = Lic.WY(  base.m.TU("logfile"));
			if( ! skip )
			{
				this.logFile = base.m.TU("logfile");
			}
			// With a verbosity of 0, every Log call in this class (levels 3 and 4) is skipped.
			this.verbosity = Lic.C(  base.m.TU("verbosity"), 0);
			ldap.kU( GetSslMode() );
			mechanism =  base.m.TU("authmechanism");
			// If authmechanism matches none of the three names, ldap.v is not called here.
			skip = ! LQv.P( mechanism, ("SIMPLE") );
			if( !skip )
			   ldap.v(this.authSimple); 
			else
			{
				skip = ! LQv.P( mechanism, ("DIGESTMD5") );
				if( !skip )
				   ldap.v(this.authDigestMd5);
				else
				{
					skip = ! LQv.P( mechanism, ("NEGOTIATE") );
					if( !skip )
					   ldap.v(this.authNegotiate);
				}
			}
			
			ldap.kI( base.m.TU("server") );
			// Port and timeout come from Lic.I with a key of ldap: plus the operation name, for
			// example ldap:add.
			ldap.kk( Lic.I( base.m, ("port"), ("ldap:") + operationName ) );
			ldap.kH( Lic.I( base.m, ("timeout"), ("ldap:") + operationName ) );
			ldap.kN( "UseManagedSecurityAPI=" +  base.m.TU( "UseManagedSecurityAPI" ) );
			
			ldap.kN( ("SynchronizeEvents=false") );
			// Credentials: setpassword uses admindn and adminpassword; every other operation uses
			// foundDn when WY is false for it, otherwise authdn, each with the password input.
			skip = ! operationName.Equals( ("setpassword") );
			if( !skip )
			{
				ldap.E( base.m.TU("admindn") ); 
				ldap.o( base.m.TU("adminpassword") );
			}
			else
			{
				//authenticate does not get username in the connection string, only in the commands, so we need to pass it in here.
				skip = Lic.WY( foundDn );
				if( !skip )
				{
					ldap.E( foundDn );	
					ldap.o(  base.m.TU("password") );	
				}
				else
				{
					ldap.E(  base.m.TU("authdn") );  
					ldap.o( base.m.TU("password") );	
				}
			}
			
			this.ldap.J(Lic.C(  base.m.TU("version"),2));//set version of LDAP.
		}
		

        /// <summary>
        /// Logs at level 3, calls ldap.E() and then CheckResult, so an error recorded during the
        /// call is thrown from here.
        /// </summary>
        protected internal void Bind()
        {
            this.Log(("LDAP Bind Attempt: Host='") + this.ldap.S() + ("' Port='") + this.ldap.B() + ("' "), 3, true, false, true);
            this.ldap.E();
            this.CheckResult();
        }

        /// <summary>
        /// Follows the same pattern as Bind with ldap.l(), so CheckResult can still throw after an
        /// operation has written its outputs.
        /// </summary>
        protected internal void Unbind()
        {
            this.Log(("LDAP Unbind Attempt: Host='") + this.ldap.S() + ("' Port='") + this.ldap.B() + ("' "), 3, true, false, true);
            this.ldap.l();
            this.CheckResult();
        }
        /// <summary>
        /// Port 636 gives 1 whatever sslmode says. Otherwise sslmode is lower-cased, and explicit
        /// gives 2, implicit gives 1 and anything else gives 3. Examples: port 389 with NONE gives
        /// 3, and port 636 with NONE gives 1.
        /// </summary>
        protected internal int GetSslMode()
		{
			string sslMode = base.m.TU("sslmode");
			string port = base.m.TU("port");
			int mode = 1;
			
			
			bool notImplicitPort = port == null || port.Equals("") || !port.Equals("636");
			if( ! notImplicitPort )
			{
				mode = 1;
			}
			else
			{
				notImplicitPort = ! sslMode.ToLower().Equals( ("explicit") );
				if( !notImplicitPort )
				{
					mode = 2;
				}
				else
				{
					notImplicitPort = ! sslMode.ToLower().Equals( ("implicit") );
					if( !notImplicitPort )
					{
						mode = 1;
					}
					else
					{
						mode = 3;
					}
				}
			}

            return mode;
		}
		
		
		/// <summary>
		/// A stored lastError is thrown first, after ldap.l() when ldap.W() is true. Otherwise a
		/// K() of 0 returns, 9 writes the referral outputs once, and any other code becomes a new
		/// lastError that is thrown the same way.
		/// </summary>
		protected internal void CheckResult()
		{
			int i;
			bool flag = lastError != null;
			if( flag )
			{
				//logout first.
				flag = ! ldap.W();
				if( !flag )
					ldap.l();
					
				throw lastError;
			}

            flag = ldap.K() == 0;
			if( !flag )
			{
				// For 9, the referral outputs are written only while WY is true for referral;
				// HandleResult also sets referral on code 9, so once it has done so this block is
				// skipped.
				flag = ! (ldap.K() == 9);
			 	if( !flag )
			  	{
			  		flag = ! Lic.WY(referral);//prevent infinite loop
			  		if( !flag )
			  		{
						referral =Lic.Wm(ldap.K()) + (":") +  ldap.t()	;
						base.m.ec( ("referral:Exception"), this.referral );
						
						// Writes one referral:URLs# row for each index below ldap.v(), taken from
						// ldap.t(i).
						for( i=0; i<ldap.v(); i++ )
						{
							base.m.ec( ("referral:URLs#"),  ldap.t( i ) );
						}
						
						base.m.TN();
			  		}
			  	}
			  	else
			    {
				    this.lastError = Lek.S( ("LDAP Core Exception"), ("Status of last server result: {0}. Last result description: {1}"), new object[]{ ldap.K(),  ldap.t() } );
				    //logout first.
				    flag = ! ldap.W();
					if( !flag )
				    	ldap.l();
					
					throw lastError;
			    }
			}
		}
		
		
		
		/// <summary>
		/// Pieces logged with flush false stay in logBuffer until a flushing call at an allowed
		/// level writes everything to logFile. Example with verbosity 3: qs buffers the DN at level
		/// 3 and skips its level-4 attribute pieces and its level-4 flush, so the DN goes out with
		/// the next level-3 flushing call.
		/// </summary>
		protected internal void Log( string text,  int level,  bool flush,  bool newLine, bool stamp)
		{
			bool skip =  Lic.WY( logFile );
			if( ! skip )
			{
				skip =  level > verbosity;
				if( !skip )
				{
					// When newLine is true, CRLF goes before the text.
					skip =  ! newLine;
					if( !skip )
						this.logBuffer.Gc("\r\n");
			
					this.logBuffer.Gc( text );
					skip =  ! flush;
					if( !skip )
					{
						LSR.Y( logFile ).v(level,  this.logBuffer.ToString(), (string[])null, stamp);
						this.logBuffer.n(0);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Escapes the five characters that are special in LDAP search filters as a backslash and
		/// two hex digits. Each input character is handled once, so an escape is never escaped
		/// again. Example: a*(b) becomes a\2a\28b\29. A null value comes back as null.
		/// </summary>
		protected internal static string EscapeFilterValue( string value )
		{
			if( value == null )
				return value;
			
			StringBuilder escaped = new StringBuilder();
			foreach( char ch in value )
			{
				switch( ch )
				{
					case '\\': escaped.Append( "\\5c" ); break;
					case '*': escaped.Append( "\\2a" ); break;
					case '(': escaped.Append( "\\28" ); break;
					case ')': escaped.Append( "\\29" ); break;
					case '\0': escaped.Append( "\\00" ); break;
					default: escaped.Append( ch ); break;
				}
			}
			return escaped.ToString();
		}
		
		
		/// <summary>
		/// Writes the current attributes map as output rows through ec and ends with TN(). The
		/// layout comes from encodings: delimited joins an attribute's values with the Delimiter
		/// input into one row, BYCOLUMN writes name_1, name_2 and so on, and anything else writes
		/// one name# row per value. Example: member [a, b] with a Delimiter of ; gives member=a;b,
		/// or member_1=a and member_2=b.
		/// </summary>
		protected internal void PushAttributes()
		{
			bool flag;
			try
			{	
				flag =  this.attributes != null;
				if( flag )
				{
					LQx keys =  attributes.x();
					while( keys.Tb() )
					{
						string name =( string) keys.Tm();
						LQw<string> values = attributes.B( name );
						
						string mode = "HASH"; // DEFAULT IS HASH
					
						flag = (this.encodings!=null && this.encodings.M(name.ToLower())!=null) ;
						if(flag)
						{
							mode = (string)this.encodings.M(name.ToLower());
							/* HASH, BYCOLUMN, DELIMITED */
						}
					
						flag = LQv.P( mode, ("delimited") );
						if( flag )
						{
							string joined = (""); // LIST AS DELIMITED STRING [123, 456, 789, ...]
							for( int q=0; q<values.n(); q++ )
							{
								// The delimiter is added only once joined already holds text.
								if( joined.Length > 0 )
									joined = joined + base.m.TU("Delimiter"); 
								
								joined = joined + ( values.B(q) );
							}
						
							base.m.ec(name,  joined );
						}
						else
						{
						
							flag =  LQv.P( mode, ("BYCOLUMN") );
							if( flag )
							{
								//columnNumber starts with 1,2,3 then that will go in the 1,2,3 column sets.
								for( int q=0; q<values.n(); q++ )
									base.m.ec( name + ("_") + (q+1), values.B(q) );
							}
							else
							{
								// HASH MODE.
								/* if attribute='member' and multiple members, return member#=member1; member#=member2; member#=member3; ... */
								for( int q=0; q<values.n(); q++ )
									base.m.ec( name + ("#"),  values.B(q) ); 
							}
						}
					}
				}
                flag =  Lic.WY( referral );
				if( !flag )
				{
					base.m.ec( ("referral:Exception"), this.referral );
				}
				base.m.TN();
			}
			catch( System.Exception ex )
			{
				// Errors are not thrown here: an LUc is kept as is and others are wrapped, and
				// both wait in lastError for the next CheckResult.
				flag =  ! ( ex is LUc );
				if( !flag )
				{
					lastError = ( (LUc)ex );
				}
				else
				{
					this.lastError = Lek.S( ("LDAP Core Exception"), ("Error pushing LDAP search result: {0}"), new Object[]{Lic.aY( ex ) });
				}
			}
		}
		
		
		
		/// <summary>
		/// Maps a result code onto succeeded and lastError. Codes 0 and 9 succeed, and 9 also
		/// records referral. Failures get a message by group: 16 to 21 attribute, 34 or 36 naming,
		/// 49 credentials, 48 or 50 security, 51 to 54 service, 64 to 69 or 71 update. Any other
		/// nonzero code clears succeeded and leaves lastError as it was. Example: code 50 gives the
		/// security message, and code 32 only clears succeeded.
		/// </summary>
		protected internal void HandleResult(int code, string description)
		{
			bool other =  ! ( code == 0 );
			if( !other )//LDAP_SUCCESS
			{
				succeeded = true;
			}
			else 
			{
				other = ! ( code == 9 );//referral
				if( !other )
				{
					this.succeeded = true;
					Log( "Attempting to follow referral: " +  Lic.Wm( code ) + (":") + description , 3, true, false, true );
					referral = Lic.Wm( code ) + (":") + description;
				}
				else
				{
					this.succeeded = false;
					other   =  ! ( code > 15 && code < 22 );
					
					if( !other )
					{
						this.lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Error due to an attribute problem: {1}"), new object[]{ code, description } );
					}
					else
					{
						other   =  ! ( code > 33 && code < 35 ) && ! ( code == 36 );
						if( !other )
						{
							this.lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Error due to a naming problem with the DN: {1}"), new object[]{ code, description } );
							
						}
						else
						{
							other   =  ! ( code == 49 );//LDAP_INVALID_CREDENTIALS
							if( !other )
							{
								this.lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Error authenticating user {1}"), new object[]{ code, description } );
							}	
							else
							{
								other   =  ! ( code > 47 && code < 51 );
								if( !other )
								{
									this.lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Error due to a security problem: {1}"), new object[]{ code, description } );
								}	
								else
								{
									other   =  ! ( code > 50 && code < 55 );
									if( !other )
									{
										this.lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Error due to a service problem: {1}"), new object[]{ code, description } );
									}	
									else 
									{
										other   =  ! ( code > 63 && code < 70 ) && ! ( code == 71 );
										if( !other )
										{
											this.lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Error due to an update problem: {1}."), new object[]{ code, description } );
										}  
									}
								}
							}
						}
					}
				}
			}
		}
		
        /// <summary>
        /// Logs the connection and records a nonzero status in lastError for the next CheckResult.
        /// </summary>
        public void qL( int status, string description )
		{
            this.Log( ("LDAP Connected: Status='") + Lic.Wm( status ) + ("' Description='") + description + ("'"), 3, true, false, true );
			
			bool ok =  status == 0;
			if( !ok )
			{
				lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Connection error: {1}. "), new object[]{ status, description } );
			} 
		} 
		//ConnectionNotify
        public void s( string dn, int connEvent, string description )
		{
			// A nonzero connEvent records lastError, with dn, connEvent and description as the
			// format arguments in that order.
			bool ok =  connEvent == 0;
			if( !ok )
			{
				lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}"), new object[]{ dn, connEvent, description } );
			} 
		} 
		
        /// <summary>
        /// Logs the disconnection, and a nonzero status is recorded in lastError the same way.
        /// </summary>
        public void qy( int status, string description )
		{
			this.Log( ("LDAP Disconnected: Status='") + Lic.Wm( status ) + ("' Description='") + description + ("'"), 3, true, false, true );
			bool ok =  status == 0;
			if( !ok )
			{
				lastError = Lek.S( ("LDAP Core Exception"), ("LDAP Code: {0}. Disconnection error: {1}"), new object[]{ status, description } );
			} 
		} 
        
        /// <summary>
        /// Logs the result, then lets HandleResult set succeeded, referral and lastError from
        /// resultCode.
        /// </summary>
        public void m( int messageId, string dn, int resultCode, string description )
		{
            this.Log( ("LDAP Fire Result: messageId='") + Lic.Wm( messageId ) + ("' DN='") + dn + ("' resultCode='") + Lic.Wm( resultCode ) + ("' Description='") + description + ("'"), 3, true, false, true );
			this.HandleResult( resultCode, description ); 
		} 
        
        /// <summary>
        /// Handles one entry. It pushes the previous attributes map before starting a new one, so
        /// an entry's rows are written when the next entry arrives. The rest depends on operation:
        /// authenticate keeps the dn in foundDn, authorize adds it to groupDns, and search builds
        /// the map while recordCount is below recordsMax or recordsMax is 0.
        /// </summary>
        public void qs( int messageId, string dn )
		{
			LQw<string> dnValues;
			string name;
			bool first = firstResult;  // search results.
			if( first )
			{
				Log( ("LDAP Search Results: messageId='") +Lic.Wm( messageId ) + ("'"), 3, true, false, true );
				firstResult = false;
			}

            Log( ("DN='") +dn+("'\t"), 3, false, false, false );
			
			bool isNew =  this.attributes == null;
			if( isNew )
			{
				attributes = new LQH<string,LQw<string>>();
			}
			else 
			{
				this.PushAttributes();
				attributes = new LQH<string,LQw<string>>();
			}

            bool matched =  LQv.P(this.operation, ("authenticate"));
            if( matched )
            {
                this.foundDn = dn;
            }
            else
            {
                matched =  LQv.P(this.operation, ("authorize"));
                if( matched )
                {
                    this.groupDns.Add(dn);
                }
                else
                {
                    matched =  LQv.P(this.operation, ("search"));
                    if( matched )
                    {
                        bool flag =  this.recordCount < this.recordsMax || this.recordsMax==0;//RecordsMax
                        
                        if( flag )
                        {
                            this.recordCount = this.recordCount + 1;
                            
                            try
                            {
                                dnValues = new LQw<string>();
                                dnValues.Add( dn);
                                attributes.B( ("dn"), dnValues );
                                LQw<string> values = new LQw<string>();
                                name = ("");
                                int q;
                                // Indexes below ldap.C() are read in order, and an index whose
                                // M(q) is WY-true adds its value to the current name. So names cn,
                                // a WY-true one and mail, with values x, y and z, give cn=[x, y]
                                // and mail=[z].
                                for( q=0; q<ldap.C(); q++ )
                                {
                                    flag =  Lic.WY( ldap.M( q ) );
                                    if( !flag )
                                    {
                                        flag =  values.n() > 0;
                                        if( flag )
                                        {
                                            attributes.B( name, values );
                                            values = new LQw<string>();
                                        }

                                        name = ldap.M(q);
                                    }
                                    flag =  attrTypes != null && attrTypes.M( name.ToLower() )!=null && ((string)attrTypes.M( name.ToLower())).Equals( ("BASE64") );
                                    if( flag )
                                        values.Add( Lic.WZ( ldap.R(q) ) );
                                    else
                                        values.Add( ldap.W( q) );
                                    
                                    flag =  Lic.WY( name );
                                    if( !flag )
                                        Log( name + ("='") + ldap.W( q) + ("'\t"), 4, false, false, false );
                                }
                                Log( ("") , 4, true, false, false );
                                
                                // The last attribute's values are stored after the loop ends.
                                flag =  values.n() > 0;
                                if( flag )
                                    attributes.B(name, values);
                            }
                            catch( System.Exception ex )
                            {
                                // As in PushAttributes, errors go to lastError instead of being
                                // thrown.
                                flag =  ! ( ex is LUc );
                                if( !flag )
                                {
                                    lastError = ( (LUc)ex );
                                }
                                else
                                {
                                    this.lastError = Lek.S( ("LDAP Core Exception"), ("Error parsing LDAP search result: {0}"), new Object[]{Lic.aY( ex )});
                                }
                            }
                        }
                    }
                }
            }
		} 
         
        /// <summary>
        /// Logs the page result, passes the code to HandleResult, and resets firstResult so the
        /// next batch logs its header. Writing true into the one-element cancel array is how this
        /// method hands a value back. Example: recordsMax 10 with recordCount 10 sets it, and a
        /// recordsMax of 0 never does.
        /// </summary>
        public void w( int messageId, string dn, int resultCode, string description, bool[] cancel )
		{
			this.Log( ("LDAP SearchPage: messageId='") + Lic.Wm( messageId ) + ("' DN='") + dn + ("' resultCode='") + Lic.Wm( resultCode ) + ("' Description='") + description + ("'"), 3, true, true, true );
			this.HandleResult( resultCode, description );
			bool more =  this.recordCount < this.recordsMax || this.recordsMax == 0;
			if( !more )
			{
				cancel[0] = true;  // hack pass by reference.
			}
			
			this.firstResult = true; //reset for next search results
		}
		
        /// <summary>
        /// Logs on a new line and passes the code to HandleResult.
        /// </summary>
        public void b( int messageId, string dn, int resultCode, string description )
		{
            this.Log(("LDAP Search Complete: messageId='") + Lic.Wm(messageId) + ("' DN='") + dn + ("' resultCode='") + Lic.Wm(resultCode) + ("' Description='") + description + ("'"), 3, true, true, true);
            this.HandleResult(resultCode, description);
        }
		
        /// <summary>
        /// Follows the same log-then-HandleResult pattern for an extended response.
        /// </summary>
        public void T( int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue )
        {
            this.Log( ("LDAP Extended Response: messageId='") + Lic.Wm( messageId ) + ("' DN='") + dn + ("' resultCode='") + Lic.Wm(resultCode) + ("' Description='") + description + ("'"), 3, true, false, true );
            this.HandleResult( resultCode, description );
		}
		
		public void qV( int messageId, string extendedOIDRequest )  //ExtendedRequestNotify
		{
		}
		
		/*intermediateExtendedResponse*/
        public void qr(int messageId, string value)
        {
        }
		
        /// <summary>
        /// These input descriptors go into every operation's ed(): server, port (default 389),
        /// version (default 2), timeout, sslmode, authmechanism, usemanagedsecurityapi, logfile and
        /// verbosity. Configure and GetSslMode read them.
        /// </summary>
        protected internal string commonInfo = "<ns prefix=ldap name=http://www.ops.example/ns?LdapOps/v1/><input name=server                desc='The name or address of the LDAP server.' source=ldap_server required=true/><input name=port                  desc='The LDAP server port.  Try 636 if sslmode is IMPLICIT.' default='389'/><input name=version               desc='The version of LDAP used to connect to and communicate with the server.' values='2,3' default='2' /><input name=timeout               desc='Timeout, in seconds, for the operation to complete.' default='60' /><input name=sslmode               desc='Whether or not to use SSL to secure the connection.  Possible values are NONE, IMPLICIT, and EXPLICIT.' default='NONE' values='NONE,IMPLICIT,EXPLICIT'  /><input name=authmechanism         desc='The authentication mechanism to be used when connecting to the LDAP server.' values='SIMPLE, DIGESTMD5, NEGOTIATE' default='SIMPLE' /><input name=usemanagedsecurityapi desc='Whether or not to use the managed or unmanaged security API' default='FALSE' /><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name='verbosity'         desc='The detail level that the connector will use when logging the exchange/transferred data to the LogFile.'/>";
	}
}
