/*
 * Shared base for the LDAP operations. ConfigureSession copies input properties onto the
 * LdapClient in Session, and Bind and Unbind wrap client calls so that HandleServerResult can
 * raise failures afterwards. The ILdapHost callbacks never throw: they record result codes into
 * IsReferral, ReferralUrl and LastException, and they build search entries in CurrentEntry.
 * Entries are emitted through PushResult and EmitEntry, or held in ResultQueue while ranged
 * attributes are pending. H and Session must be set before ConfigureSession, which must run before
 * any bind or callback.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Configuration.Assemblies;
namespace QueryRewriting
{
internal class LdapOperationBase : ServiceBase, ILdapHost
{
	/// <summary>
	/// Each operation creates this before ConfigureSession, and every method here reads it.
	/// </summary>
	public LdapClient Session=null;
	/// <summary>
	/// HandleResultCode sets this true for code 0 and for referral codes 9 and 10, and false for
	/// any other code; operations read it as their success flag.
	/// </summary>
	internal bool IsReferral=false;
	/// <summary>
	/// Controls the one-time trace header for each page of search results; OnSearchPage sets it
	/// back to true.
	/// </summary>
	internal bool IsFirstSearchResult=true;
	/// <summary>
	/// Filled by HandleSearchEntry during an authenticate search. When set, ConfigureSession binds
	/// with it instead of authdn.
	/// </summary>
	internal string AuthenticatedDn= null;
	internal string OperationName=null;
	/// <summary>
	/// Holds "code:description" of a referral. EmitEntry adds it to each row, and
	/// HandleServerResult writes a referral row only while it is empty.
	/// </summary>
	internal string ReferralUrl=null;
	/// <summary>
	/// Callbacks store failures here instead of throwing. HandleServerResult throws the stored
	/// failure after the client call returns, and ConfigureSession clears it.
	/// </summary>
	internal CodedException LastException=null;
	internal StringList2 EntryBuffer=new StringList2();
	/// <summary>
	/// Zero means no limit. Otherwise HandleSearchEntry stops filling entries, and OnSearchPage
	/// cancels, once PageCount, which grows by one per search entry, reaches it.
	/// </summary>
	internal int MaxPages= 0;
	internal int PageCount= 0;
	internal string LogFile=null;
	internal int Verbosity=0;
	internal KeyValueMap<string, ItemList<string>> CurrentResult=null;
	internal ColumnEncodings AttributeModes=null;
	internal ColumnEncodings AttributeEncodings=null;
	internal ColumnEncodings Base64Attributes=null;
	internal TextBuilder LogBuffer= new TextBuilder();
	private bool friendlyGuid= false;
	private bool friendlySid= false;
	/// <summary>
	/// Set from the connection in ConfigureSession; Trace writes nothing while it is false.
	/// </summary>
	protected internal bool IsSessionOpen=true;
	internal KeyValueMap<string, ItemList<string>> CurrentEntry=null;
	private CommandContext logContext;
	private string userConnectionId;
	/// <summary>
	/// Becomes true once any ranged attribute is seen, and from then on PushResult queues entries
	/// instead of emitting them.
	/// </summary>
	internal bool HasPendingRange;
	internal bool IsRangeContinuation;
	/// <summary>
	/// Entries held back for FlushResults; a RangedAttribute's Id is an index into this list.
	/// </summary>
	internal ItemList<KeyValueMap<string, ItemList<string>>> ResultQueue;
	internal ItemList<RangedAttribute> PendingRanges;
	
	/// <summary>
	/// Resets the per-operation search and range state, then applies connection, security,
	/// credential and firewall settings to Session. Session is stored in Q only at the very end.
	/// </summary>
	protected internal void ConfigureSession(string operation)
	{
		HasPendingRange= false;
		IsRangeContinuation= false;
		CurrentEntry=null;
		ResultQueue= new ItemList<KeyValueMap<string, ItemList<string>>>();
		PendingRanges=new ItemList<RangedAttribute>();
		IsSessionOpen=((DataConnection)H.HV("connection")).XU(TraceOptions.FilterRestrictedKeysFlag);
		DataConnection connection=(DataConnection)H.HV("connection");
		logContext=connection.UO();
		userConnectionId=connection.GetUserConnectionId();
		// RecordToFile attribute
		string recordToFile=H.af().Hg("recordtofile");
		if (!StringUtil.uu(recordToFile))
		{
			Session.sp("RecordToFile=\""+recordToFile+"\"");
		}
		LastException=null;
		// LogFile input property
		if (!StringUtil.uu(H.Xa("logfile")))
		{
			LogFile=H.Xa("logfile");
		}
		// Verbosity level for logging - defaults to 0.
		Verbosity=StringUtil.nJ(H.Xa("verbosity"), 0);

		Session.Knl(GetSslMode());
		string authMechanism=StringUtil.na(H.Xa("authmechanism"), "SIMPLE");
		// SIMPLE maps to Kpm(0) and NEGOTIATE to Kpm(2); any other value stops configuration with
		// a connection error.
		if(StringSlice.F(authMechanism, "SIMPLE"))
		{
			Session.Kpm(0);
		}
		else if(StringSlice.F(authMechanism, "NEGOTIATE"))
		{
			Session.Kpm(2);
		}
		else
		{
			throw LdapErrorMessages.CreateConnectionError("Invalid AuthMechanism [{0}}] specified.", new Object[] {authMechanism});
		}
		Session.sp("UseNTLMv2=true");
		Session.sQ(H.Xa("server"));
		// UseDefaultDC input property
		if(StringUtil.nw(H.Xa("UseDefaultDC"), false))
		{
			Session.sp("UseDefaultDC=true");
		}
		Session.sG(StringUtil.nJ(H.Xa("port"), 389));
		Session.sR(StringUtil.nJ(H.Xa("timeout"), 60));
		// UseInternalSecurityAPI input property
		if(!StringUtil.uu(H.Xa("UseInternalSecurityAPI")) && StringUtil.nw(H.Xa("UseInternalSecurityAPI"), false))
		{
			Session.sp("UseInternalSecurityAPI="+H.Xa("UseInternalSecurityAPI"));
		}
		// SSLEnabledProtocols input property
		if (!StringUtil.uu(H.Xa("SSLEnabledProtocols")))
		{
			Session.sp("SSLEnabledProtocols=" + H.Xa("SSLEnabledProtocols"));
		}
		
		Session.sp("SynchronizeEvents=false");
		// A setpassword operation binds with the admin credentials. Every other operation binds
		// with AuthenticatedDn when a uid lookup has filled it, and with authdn otherwise, using
		// the input password in both cases.
		if(operation.Equals("setpassword"))
		{
		Session.Y(H.Xa("admindn"));
		Session.sl(H.Xa("adminpassword"));
		}
		else
		{
		if (!StringUtil.uu(AuthenticatedDn)) {
		Session.Y(AuthenticatedDn);
		Session.sl(H.Xa("password")); }
		else {
		Session.Y(H.Xa("authdn"));
		Session.sl(H.Xa("password")); }
		}
		
		Session.t(StringUtil.nJ(H.Xa("version"), 2));
		if (StringUtil.nw(H.Xa("FriendlyGUID"), false))
		{
			Session.sp("FriendlyGUID=True");
			friendlyGuid= true;
		}
		if (StringUtil.nw(H.Xa("FriendlySID"), false))
		{
			Session.sp("FriendlySID=True");
			friendlySid= true;
		}
		ConfigureFirewall(Session);
		// InternalConfig input property.
		if(H.Xm("internalconfig") > 0)
		{
		// InternalConfig input property.
			int count =H.Xm("internalconfig");
			// Each internalconfig entry is passed to sp as its own setting.
			for(int index= 0; index < count; index++)
			{
				Session.sp(H.ln("internalconfig", index));
			}
		}
		//  connection properties
		MH.v(Session, connection);
		base.a=MH.j(connection);
		Session.sp("SSLIncludeCertChain=true");
		Q= Session;
	}

	// Optional proxy settings.
	private void ConfigureFirewall(LdapClient client)
	{
		// Nothing is configured unless firewall_server is given. Credentials are set only when
		// firewall_user is given, and a firewall_type other than none, tunnel, socks4 or socks5
		// leaves Kpa uncalled.
		string firewallServer=H.Xa("firewall_server");
		if (!StringUtil.uu(firewallServer))
		{
			client.L();
			client.i(firewallServer);
			client.C(StringUtil.nJ(H.Xa("firewall_port"), 0));
			string firewallUser=H.Xa("firewall_user");
			if (!StringUtil.uu(firewallUser))
			{
				client.u(firewallUser);
				client.v(H.Xa("firewall_password"));
			}
			// firewall_type
			string firewallType=H.Xa("firewall_type");
			if (StringUtil.nk(firewallType, "none"))
			{
				client.Kpa(0);
				} else if (StringUtil.nk(firewallType, "tunnel"))
			{
				client.Kpa(1);
				} else if (StringUtil.nk(firewallType, "socks4"))
			{
				client.Kpa(2);
				} else if (StringUtil.nk(firewallType, "socks5"))
			{
				client.Kpa(3);
			}
		}
	}

	protected internal void Bind()
	{
		// Traces host and port at level 3, then calls aj. A WebRequestException is logged and
		// rethrown, and HandleServerResult then throws any failure the callbacks recorded during
		// the bind.
		this.Trace("LDAP Bind Attempt: Host='"+Session.mC()+"' Port='"+Session.mL()+"' ", 3, true, false, true);
		try
		{
			Session.aj();
		}
		catch(WebRequestException ex)
		{
			ExceptionScope.LogAndRethrow(ex);
		}
		HandleServerResult();
	}
	
	protected internal void Unbind()
	{
		// Follows the same pattern as Bind, around ve.
		this.Trace("LDAP Unbind Attempt: Host='"+Session.mC()+"' Port='"+Session.mL()+"' ", 3, true, false, true);
		try
		{
			Session.ve();
		}
		catch(WebRequestException ex)
		{
			ExceptionScope.LogAndRethrow(ex);
		}
		HandleServerResult();
	}
	
	protected internal int GetSslMode()
	{
		string sslMode= StringUtil.na(H.Xa("sslmode"), "NONE");
		string port= H.Xa("port");
		// Port "636" returns 1 whatever sslmode says, so port 636 with sslmode explicit still
		// gives 1.
		if (port != null && port.Equals("636"))
		{
			return 1;
		}
		// Compared in lower case: explicit gives 2, implicit gives 1 and none gives 3, and any
		// other value throws.
		if (sslMode.ToLower().Equals("explicit"))
		{
			return 2;
		}else if (sslMode.ToLower().Equals("implicit"))
		{
			return 1;
		}else if (sslMode.ToLower().Equals("none"))
		{
			return 3;
		}else{
			throw LdapErrorMessages.CreateConnectionError("Invalid SSLMode [{0}}] specified.", new Object[] {sslMode});
		}
	}

	protected internal void HandleServerResult()
	{
		// A failure already recorded by a callback takes precedence: ve is called when Session.Y()
		// holds, and then the failure is thrown.
		if (LastException != null)
		{
			if (Session.Y())
			{
				try
				{
					Session.ve();
				}
				catch (WebRequestException ex)
				{
					ExceptionScope.LogAndRethrow(ex);
				}
			}
			throw LastException;
		}
		if (Session.HB() != 0)
		{
			if (Session.HB() == 9 || Session.HB() == 10)
			{
				// Writes the referral row, with each URL from sF under referral:URLs#, only while
				// ReferralUrl is still empty. If HandleResultCode has already filled it from a
				// callback, nothing is written here.
				if (StringUtil.uu(ReferralUrl))
				{
					ReferralUrl= StringUtil.Gs(Session.HB()) + ":" + Session.HC();
					H.lg("referral:Exception", ReferralUrl);
					for (int index= 0; index < Session.HY(); index++)
					{
						H.lg("referral:URLs#", Session.sF(index));
					}
					H.ac();
				}
				// The referral is reported as output, thus no exception is thrown.
			}
			else
			{
				// Any other nonzero code becomes an exception carrying HB and HC. It stays in
				// LastException after the throw until ConfigureSession clears it.
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("Status of last server result: {0}. Last result description: {1}", new Object[] {Session.HB(), Session.HC()}).k());
				if (Session.Y())
				{
					try
					{
						Session.ve();
					}
					catch (WebRequestException ex)
					{
						ExceptionScope.LogAndRethrow(ex);
					}
				}
				throw LastException;
			}
		}
	}

	// Debug log
	protected internal void Trace(string message, int level, bool flush, bool newLine, bool reserved)
	{
		// Writes only when LogFile is set, IsSessionOpen holds and level is at most Verbosity.
		// Messages collect in LogBuffer until a call with flush true sends the whole buffer to
		// logContext and calls u(0). HandleSearchEntry relies on this to log a DN and its
		// attributes as one message.
		if (!StringUtil.uu(LogFile) && IsSessionOpen)
		{
			if(level <= Verbosity)
			{
				if(newLine)
				{
					LogBuffer.ZT("\r\n");
				}
				LogBuffer.ZT(message);
				if(flush)
				{
					logContext.VV(level, LogCategory.Source, LogBuffer.ToString(), new Object[] {});
					LogBuffer.u(0);
				}
			}
		}
	}

	/// <summary>
	/// Writes one entry as one output row. Each attribute's mode comes from AttributeModes under
	/// its lower-cased name, with HASH as the default. delimited joins the values with the
	/// Delimiter input or ';', so x and y give "x;y"; BYCOLUMN writes name_1, name_2 and so on; any
	/// other mode writes name# once per value.
	/// </summary>
	protected internal void EmitEntry(KeyValueMap<string, ItemList<string>> entry)
	{
		if(entry != null)
		{
			IStreamSource keys=entry.Jn();
			while (keys.cb())
			{
				string name= (string) keys.cI();
				ItemList<string> values=(ItemList<string>) entry.t(name);
				string mode="HASH";
				if (AttributeModes != null && AttributeModes.i(name.ToLower()) != null)
				{
					mode= (string) AttributeModes.i(name.ToLower());
				}
				if (StringSlice.F(mode, "delimited"))
				{
					TextBuilder builder= new TextBuilder();
					for(int index=0; index < values.lK(); index++)
					{
						if (builder.Y() > 0)
						{
							builder.ZT((H.Xa("Delimiter") == null ? ";" :  H.Xa("Delimiter")));
						}
						builder.ZT((string) values.RX(index));
					}
					H.lg(name, builder.ToString());
				}
				else if (StringSlice.F(mode, "BYCOLUMN"))
				{
					for(int index=0; index < values.lK(); index++)
					{
						H.lg(name+"_"+(index + 1), (string) values.RX(index));
	                 }
				}
				else
				{
					for(int index=0; index < values.lK();index++)
					{
						H.lg(name +"#", (string) values.RX(index));
				   }
				}
			}
		}
		if (!StringUtil.uu(ReferralUrl))
		{
			H.lg("referral:Exception", ReferralUrl);
		}
		// The row is closed only when there are values or a referral, so a null entry can still
		// report a referral.
		if ((entry != null && entry.JO() > 0) || !StringUtil.uu(ReferralUrl))
		{
			H.ac();
		}
	}
	
	/// <summary>
	/// Called from HandleSearchEntry inside a search callback, so errors are kept in LastException:
	/// a CodedException as it is, and others wrapped. While a range is pending, the entry is queued
	/// so later range results can be appended to it.
	/// </summary>
	protected internal void PushResult()
	{
		try
		{
			if(HasPendingRange)
			{
				ResultQueue.Add(CurrentEntry);
			}
			else
			{
				EmitEntry(CurrentEntry);
			}
		}
		catch (Exception ex)
		{
			if (ex is CodedException)
			{
				LastException= (CodedException)ex;
			}
			else
			{
			LastException= ExceptionFactory.F(ex, LdapErrorMessages.CreateError("Error pushing LDAP search result: {0}", new Object[] {StringUtil.hR(ex)}).k());
			}
		}
	}
	
	protected internal void FlushResults()
	{
		// Emits the queued entries in order, but only when a range was seen. A failing entry
		// records LastException and the rest are still emitted, with a later failure replacing an
		// earlier one.
		if (HasPendingRange)
		{
			foreach(KeyValueMap<string, ItemList<string>> entry in ResultQueue)
			{
				try
				{
					EmitEntry(entry);
				}
				catch (Exception ex)
				{
					if (ex is CodedException)
					{
						LastException= (CodedException)ex;
					}
					else
					{
					LastException= ExceptionFactory.F(ex, LdapErrorMessages.CreateError("Error pushing LDAP search result: {0}", new Object[] {StringUtil.hR(ex)}).k());
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the Member column of the group row; if several rows match, the last one read is kept,
	/// and a null column counts as empty. The value is split on ';' and passed to hW, and an empty
	/// value returns an empty list.
	/// </summary>
	public ItemList<string> GetGroupMembers(DataConnection connection, string groupId)
	{
		string members="";
		ItemList<string> result= new ItemList<string>();
		CommandParameters parameters=new CommandParameters();
		string sql="Select Member from [Group] Where Id = @group";
		parameters.Add(new DbParameter2("@group", 16, groupId));
		try
		{
			QueryCommandBase command= connection.Uy().KX(connection, 1, sql);
			DataReaderWrapper reader= command.Execute(parameters);
			while (reader.pV())
			{
				members= reader.ln(0)== null ? "" : reader.ln(0).ToString();
			}
		}
		catch (Exception ex)
		{
			throw ExceptionFactory.u(ex);
		}
		if (!StringUtil.uu(members))
		{
			result= StringUtil.hW(StringUtil.Fa(members, ';'));
		}
		return result;
	}

	/// <summary>
	/// Turns a result code into IsReferral, ReferralUrl and LastException without throwing, leaving
	/// HandleServerResult to throw later. For example, code 10 with description " x " sets
	/// ReferralUrl to "10:x".
	/// </summary>
	protected internal void HandleResultCode(int code, string description)
	{
		description = description== null ? description : description.Trim();
		if (code == 0)
		{
			IsReferral= true;
		}
		else if (code == 9 || code == 10)
		{
			IsReferral= true;
			this.Trace("Attempting to follow referral: " + StringUtil.Gs(code) + ":" + description, 3, true, false, true);
		    ReferralUrl= StringUtil.Gs(code) + ":" + description;
		}
		else
		{
			IsReferral= false;
			// Codes map by range: 16–21 attribute, 34 or 36 naming, 49 authentication, 48 or 50
			// security, 51–54 service, and 64–69 or 71 update. Code 49 is tested before 48–50, so
			// it never gets the security message. Any other code, such as 32, records no exception
			// here.
			if (15 < code && code < 22)
			{
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Error due to an attribute problem: {1}", new Object[] {code, description}).k());
			}
			else if ((33 < code && code < 35) || code == 36)
			{
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Error due to a naming problem with the DN: {1}", new Object[] {code, description}).k());
			}
			else if (code == 49)
			{
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Error authenticating user {1}", new Object[] {code, description}).k());
			}
			else if (47 < code && code < 51)
			{
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Error due to a security problem: {1}", new Object[] {code, description}).k());
			}
			else if (50 < code && code < 55)
			{
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Error due to a service problem: {1}", new Object[] {code, description}).k());
			}
			else if ((63 < code && code < 70) || code == 71)
			{
				LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Error due to an update problem: {1}.", new Object[] {code, description}).k());
			}
		}
	}

	// Interface api implementation
	public void OnConnected(int status, string description)
	{
		this.Trace("LDAP Connected: Status='"+StringUtil.Gs(status)+"' Description='"+description+"'", 3, true, false, true);
		// A nonzero status only records an error for HandleServerResult to throw; nothing is
		// thrown here.
		if(status != 0)
		{
			LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Connection error: {1}. ", new Object[] {status, description}).k());
		}
	}

	// Interface api implementation
	public void OnConnectionStatus(string connectionEvent, int status, string description)
	{
		if(status != 0)
		{
			LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", new Object[] {connectionEvent, status, description}).k());
		}
	}

	// Interface api implementation
	public void OnDisconnected(int status, string description)
	{
		this.Trace("LDAP Disconnected: Status='"+StringUtil.Gs(status)+"' Description='"+description+"'", 3, true, false, true);
		if(status != 0)
		{
			LastException= ExceptionFactory.r(LdapErrorMessages.CreateError("LDAP Code: {0}. Disconnection error: {1}", new Object[] {status, description}).k());
		}
	}

	// Interface api implementation
	public void OnResult(int messageId, string dn, int resultCode, string description)
	{
		// Traces every result before HandleResultCode records it.
		this.Trace("LDAP Fire Result: messageId='" + StringUtil.Gs(messageId) + "' DN='" + dn + "' resultCode='" + StringUtil.Gs(resultCode) + "' Description='" + description + "'", 3, true, false, true);
		HandleResultCode(resultCode, description);
	}

	private void HandleSearchEntry(int messageId, string dn)
	{
		// Each call starts a new entry and first pushes the one before, so the final entry is
		// still held in CurrentEntry when the callbacks end.
		if (IsFirstSearchResult)
		{
			this.Trace("LDAP Search Results: messageId='" + StringUtil.Gs(messageId) + "'", 3, true, false, true);
			IsFirstSearchResult= false;
		}
		this.Trace("DN='" + dn + "'\t", 3, false, false, false);
		if (CurrentEntry == null)
		{
			CurrentEntry= new KeyValueMap<string, ItemList<string>>();
		}
		else
		{
			PushResult();
		    // New search result.
			CurrentEntry = new KeyValueMap<string, ItemList<string>>();
		}
		// An authenticate search records only the DN, so the last matching entry's DN is kept.
		if(StringSlice.F(OperationName, "authenticate"))
		{
			AuthenticatedDn=dn;
		}
		else if(StringSlice.F(OperationName, "search"))
		{
			// Once the MaxPages limit is reached, the new entry stays empty.
			if (PageCount >= MaxPages && MaxPages != 0)
			{
				return;
			}
			PageCount++;
			ItemList<string> dnValues= new ItemList<string>();
			dnValues.Add(dn);
			CurrentEntry.j("dn", dnValues);
			string attributeName= "";
			ItemList<string> values= new ItemList<string>();
			// Session.W() gives the value count. A nonempty Session.s(index) starts a new
			// attribute, while an empty name adds the value to the attribute before it.
			for(int index= 0;index < this.Session.W();index++)
			{
				if(!StringUtil.uu(this.Session.s(index)))
				{
					if (values.lK() > 0)
					{
						CurrentEntry.j((string) attributeName, values);
						// Reinitialize values for the next attribute.
						values= new ItemList<string>();
					}
					// Detect ranged attribute values
					attributeName= this.Session.s(index);
					// For "member;range=0-1499" the base name is "member". The offset is one more
					// than the number nJ reads from the text after the dash, with 1499 passed as
					// its second argument.
					if (attributeName.Contains(";range="))
					{
						int separator = attributeName.IndexOf(';');
						int dash = attributeName.IndexOf('-', separator);
						string baseName = StringSlice.s(attributeName, 0, separator);
						// Add one since indices are 0 based
						int offset= 1 + StringUtil.nJ(StringSlice.h(attributeName, dash+1), 1499);
						// The queue's current length is the index this entry will get, because
						// HasPendingRange now makes PushResult queue it. With two entries already
						// queued, the range points at index 2.
						RangedAttribute range= new RangedAttribute(ResultQueue.lK(), dn, baseName, offset);
						PendingRanges.Add(range);
						HasPendingRange= true;
						attributeName= baseName;
					}
				}
				// Base64Attributes, keyed by lower-case name, marks values to convert with uQ.
				// When FriendlyGUID or FriendlySID is set, names ending in guid or sid keep the E
				// text instead.
				if (Base64Attributes != null && Base64Attributes.i(attributeName.ToLower()) != null && ((string) Base64Attributes.i(attributeName.ToLower())).Equals("BASE64"))
				{
					if (friendlyGuid && attributeName.ToLower().EndsWith("guid"))
					{
						values.Add(this.Session.E(index));
					}
					else if (friendlySid && attributeName.ToLower().EndsWith("sid"))
					{
						values.Add(this.Session.E(index));
					}
                    else {
						values.Add(StringUtil.uQ(this.Session.j(index)));
					}
				}
				else
				{
					values.Add(this.Session.E(index));
				}
				if (!StringUtil.uu(attributeName)) {
					this.Trace(attributeName + "='" + this.Session.E(index) + "'\t", 4, false, false, false);
				}
			}
			// Flushes the trace message built up for this entry.
			this.Trace("", 4, true, false, false);
		    // Add any leftover values.
			if (values.lK() > 0)
			{
				CurrentEntry.j((string) attributeName, values);
			}
		}
	}

	/// <summary>
	/// Runs while IsRangeContinuation holds. It appends each returned value, as uQ text for BASE64
	/// attributes, to the queued entry that the newest pending range points to.
	/// </summary>
	private void AppendRangeValues(int messageId, string dn)
		{
		// Take the most recent pending range.
		RangedAttribute range= (RangedAttribute)PendingRanges.RX(PendingRanges.lK() - 1);
		string rangeText= range.ToRangeString();
		ItemList<string> values= (ItemList<string>) ResultQueue.RX(range.Id).t(range.AttributeName);
		bool isBase64= Base64Attributes != null && "BASE64".Equals( (string) Base64Attributes.i(range.AttributeName));
		for(int index= 0;index < this.Session.W();index++)
		{
			if(isBase64)
			{
				values.Add(StringUtil.uQ(this.Session.j(index)));
			}
			else
			{
				values.Add(this.Session.E(index));
			}
		}
		// A returned name ending in "*" marks the last chunk of the range, so the range is
		// dropped.
		if(this.Session.s(0).EndsWith("*"))
		{
			PendingRanges.Remove(range);
		}
	}

	// Interface api implementation
	public void OnSearchEntry(int messageId, string dn)
		{
		// Exceptions are stored in LastException and never leave the callback.
		try
		{
			if (IsRangeContinuation)
			{
				AppendRangeValues(messageId, dn);
			}
			else
			{
				HandleSearchEntry(messageId, dn);
			}
		}
		catch (CodedException ex)
		{
			LastException=ex;
		}
		catch (Exception ex)
		{
			this.LastException= ExceptionFactory.F(ex, LdapErrorMessages.CreateError("Error parsing LDAP search result: {0}", new Object[] {StringUtil.hR(ex)}).k());
		}
		
	}

	// Interface api implementation
	public void OnSearchPage(int messageId, string dn, int resultCode, string description, bool[] cancel)
	{
		this.Trace("LDAP SearchPage: messageId='" + StringUtil.Gs(messageId) + "' DN='" + dn + "' resultCode='" + StringUtil.Gs(resultCode) + "' Description='" + description + "'", 3, true, true, true);
		HandleResultCode(resultCode, description);
		// With a nonzero MaxPages, cancel[0] is set once PageCount reaches it. Resetting
		// IsFirstSearchResult makes the next page trace its header again.
		if (PageCount >= MaxPages && MaxPages != 0)
		{
			// terminate the search.
			cancel[0]= true;
		}
		// Get a fresh flag.
		IsFirstSearchResult= true;
	}

	// Interface api implementation
	public void OnSearchComplete(int messageId, string dn, int resultCode, string description)
	{
		this.Trace("LDAP Search Complete: messageId='" + StringUtil.Gs(messageId) + "' DN='" + dn + "' resultCode='" + StringUtil.Gs(resultCode) + "' Description='" + description + "'", 3, true, true, true);
		HandleResultCode(resultCode, description);
	}

	// Interface api implementation
	public void OnExtendedResponse(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue)
	{
		this.Trace("LDAP Extended Response: messageId='" + StringUtil.Gs(messageId) + "' DN='" + dn + "' resultCode='" + StringUtil.Gs(resultCode) + "' Description='" + description + "'", 3, true, false, true);
		HandleResultCode(resultCode, description);
	}

	// Interface api implementation
	public void OnIntermediateResponse(int messageId, string responseName, string responseValue)
	{
	}

	// Interface api implementation
	// Debug log
	public void WriteEventLog(string message)
	{
		// Uses logContext, so ConfigureSession must have run first.
		ServiceBase.B(logContext, (ErrorCategory)LogCategory.SslCertificate, userConnectionId, message);
	}

	// Interface api implementation
	public void OnReferral(int messageId, string referralUrl)
	{
	}

	// Interface api implementation
	public void OnCompareResult(int messageId, string description)
	{
	}

	// Interface api implementation
	public void OnUnsolicitedNotification(string notificationId, string dn, string name, string value, string description)
	{
	}

	// Interface api implementation
	public void OnEntryChanged(string dn, string name, string value)
	{
	}

	// Interface api implementation
	public void OnEntryChangeEvent(string dn, string name, string value, int changeType, string description)
	{
	}
	
}// class LdapOperationBase.
}// namespace QueryRewriting.
