/*
 * Runs an LDAP client session on top of FtpClientBase. Each request is BER-encoded into a message
 * with a fresh message id, sent through base.p and logged with a hex dump. When a SecurityLayer
 * waiter exists, the caller then pumps cq() and EP() until that waiter is marked done. Incoming
 * bytes go through ProcessIncoming, which takes each buffered message, updates shared state such
 * as resultCode, matchedDn, attributes, pageCookie and extendedName, and passes events to the
 * IResponseListener if one is attached. Paged searches continue from inside ProcessIncoming, and
 * StartTLS is coordinated between NegotiateStartTls and the extended-response handler through
 * startTlsState.
 */
using System;
using System.Data.CData.Common;

namespace ConnectionProperties
{
	internal sealed class LdapSession : FtpClientBase
	{
		/// <summary>
		/// 0 when no StartTLS exchange is running, 1 while NegotiateStartTls waits for the extended
		/// response, and 2 after that response succeeded.
		/// </summary>
		private int startTlsState = 0;
		/// <summary>
		/// Credentials placed in the next SASL bind. A result code 14 reply fills it. While it is
		/// null, the bind carries only the mechanism name.
		/// </summary>
		private byte[] saslToken = null;
		private DigestMd5Sasl digestSasl = null;
		private int protocolVersion = 3;
		private int operationKind = 0;
		private int abandonMessageId = 0;
		private int nextMessageId = 1;
		/// <summary>
		/// Caps how many entries ReadAttributes keeps, and every extra value counts as one entry;
		/// -1 means no cap.
		/// </summary>
		private int maxAttributes = -1;
		/// <summary>
		/// Serves both as the attribute list that outgoing add, modify and compare requests read,
		/// and as the list that each received search entry replaces. The first value of an
		/// attribute carries its name; each further value is stored with an empty name.
		/// </summary>
		private NodeList attributes = new NodeList();
		/// <summary>
		/// Attribute names saved when a paged search starts. Later pages read them from here
		/// because by then attributes holds received entries.
		/// </summary>
		private NodeList pagedAttributeNames = new NodeList();
		private NodeList references = new NodeList();
		private bool referencesAsEntries = false;
		/// <summary>
		/// True only while ProcessIncoming resends the search for the next page.
		/// </summary>
		private bool continuingPagedSearch = false;
		private string targetDn = "";
		private string newRdn = "";
		private bool deleteOldRdn = true;
		private string newSuperior = "";
		private string password = "";
		private int resultCode = 0;
		private string resultDescription = "";
		private string matchedDn = "";
		private int sizeLimit = 0;
		private string searchFilter = "";
		private bool retrieveValues = true;
		private int scope = 2;
		private int timeLimit = 0;
		private int derefPolicy = 0;
		/// <summary>
		/// Collects incoming bytes across ProcessIncoming calls until whole messages can be taken
		/// from it.
		/// </summary>
		private BerWriter receiveBuffer = new BerWriter(EmptyBytes.f);
		private string sortSpec = "";
		private BerWriter sortControl = new BerWriter();
		private int pageSize = 0;
		/// <summary>
		/// Cookie sent in the paged results control; empty for a first page, and replaced from each
		/// search-done reply.
		/// </summary>
		private byte[] pageCookie = EmptyBytes.f;
		private BerWriter pagingControl = new BerWriter();
		private byte[] extendedName = EmptyBytes.f;
		private byte[] extendedValue = EmptyBytes.f;
		private bool ignoreUnidentifiedPackets = false;
		/// <summary>
		/// The two response lists and the two request lists each run in parallel: an OID's bytes
		/// and its value's bytes share the same index.
		/// </summary>
		private NodeList responseControlOids = new NodeList();
		private NodeList responseControlValues = new NodeList();
		private NodeList requestControlOids = new NodeList();
		private NodeList requestControlValues = new NodeList();
		private bool friendlyGuid = false;
		private bool friendlySid = false;
		private bool suppressEntryEvents = false;
		private string listGroupsFilter = "objectclass=group";
		private string listGroupMembersFilter = "objectclass=user";
		private string listComputersFilter = "objectclass=computer";
		private string usersDn = "";
		private string computersDn = "";
		private IResponseListener listener = null;
		private bool useDefaultDc = false;
		/// <summary>
		/// The three OIDs are filled in as bytes by the static constructor and compared with
		/// ByteBuffer2.C against received names.
		/// </summary>
		private static byte[] PagedResultsOid;
		private static byte[] SortRequestOid;
		private static byte[] StartTlsOid;

		/// <summary>
		/// The owner becomes the listener only when it implements IResponseListener. Otherwise
		/// every Forward method does nothing until AttachListener supplies one.
		/// </summary>
		public LdapSession(object owner, object context) : base(owner, context)
		{
			if(owner is IResponseListener)
			{
				listener = (IResponseListener)owner;
			}
			Initialize();
		}

		/// <summary>
		/// Reset and construction share Initialize, so a reset session has the same defaults as a
		/// new one.
		/// </summary>
		public override void Reset()
		{
			Initialize();
		}

		/// <summary>
		/// Repeats the field initialisers for reuse. The listener, the three list filters, usersDn,
		/// computersDn and suppressEntryEvents keep their current values.
		/// </summary>
		private void Initialize()
		{
			startTlsState = 0;
			saslToken = null;
			digestSasl = null;
			protocolVersion = 3;
			operationKind = 0;
			abandonMessageId = 0;
			nextMessageId = 1;
			maxAttributes = -1;
			attributes = new NodeList();
			pagedAttributeNames = new NodeList();
			references = new NodeList();
			referencesAsEntries = false;
			continuingPagedSearch = false;
			targetDn = "";
			newRdn = "";
			deleteOldRdn = true;
			newSuperior = "";
			password = "";
			resultCode = 0;
			resultDescription = "";
			matchedDn = "";
			sizeLimit = 0;
			searchFilter = "";
			retrieveValues = true;
			scope = 2;
			timeLimit = 0;
			derefPolicy = 0;
			receiveBuffer = new BerWriter(EmptyBytes.f);
			sortSpec = "";
			sortControl = new BerWriter();
			pageSize = 0;
			pageCookie = EmptyBytes.f;
			pagingControl = new BerWriter();
			extendedName = EmptyBytes.f;
			extendedValue = EmptyBytes.f;
			ignoreUnidentifiedPackets = false;
			responseControlOids = new NodeList();
			responseControlValues = new NodeList();
			requestControlOids = new NodeList();
			requestControlValues = new NodeList();
			friendlyGuid = false;
			friendlySid = false;
			useDefaultDc = false;
			try
			{
				// An EdiException from Uo(389) is swallowed, so TR(60) and the assignment to ebj
				// still run.
				Uo(389);
			}
			catch(EdiException)
			{
			}
			TR(60);
			ebj = 389;
		}

		/// <summary>
		/// The listener is replaced only by a target implementing IResponseListener, while the base
		/// always receives the target.
		/// </summary>
		public override void AttachListener(object target)
		{
			if(target is IResponseListener)
			{
				listener = (IResponseListener)target;
			}
			base.AttachListener(target);
		}

		/// <summary>
		/// Returns the decoded value of the first attribute whose name matches with case-sensitive
		/// string Equals, or "" if none does. Only the first value of a multi-valued attribute can
		/// be reached, because later values carry an empty name.
		/// </summary>
		public string GetAttributeValue(string name)
		{
			for(int index=0; index<attributes.Count; index++)
			{
				if(((LdapAttribute)attributes[index]).t().Equals(name))
				{
					return DecodeText(GetAttributeBytes((LdapAttribute)attributes[index],false));
				}
			}
			return "";
		}

		public int GetProtocolVersion()
		{
			int version=protocolVersion;
			return version;
		}

		/// <summary>
		/// Each branch follows one pattern. request.u picks the option by name. When request.l() is
		/// true, the current value comes back as text; otherwise the new value is read from the
		/// request and "" is returned at the end. Any name not matched here goes to
		/// base.ApplyOption.
		/// </summary>
		protected internal override string ApplyOption(ChannelRequest request)
		{
			if(request.u("IgnoreUnidentifiedPackets"))
			{
				if(request.l())
				{
					return ignoreUnidentifiedPackets.ToString();
				}
				ignoreUnidentifiedPackets = request.G();
			}
			else if(request.u("RequestControls"))
			{
				if(request.l())
				{
					return FormatControls(requestControlOids,requestControlValues);
				}
				else
				{
					// Setting replaces the whole list; ParseControls truncates both lists before
					// filling them.
					ParseControls(request.t(),requestControlOids,requestControlValues);
				}
			}
			else if(request.u("ResponseControls"))
			{
				if(request.l())
				{
					return FormatControls(responseControlOids,responseControlValues);
				}
				else
				{
					ParseControls(request.t(),responseControlOids,responseControlValues);
				}
			}
			else if(request.u("MaxAttributes"))
			{
				if(request.l())
				{
					return maxAttributes.ToString();
				}
				maxAttributes = request.a();
			}
			else if(request.u("AuthMechanism") || request.u("AuthScheme"))
			{
				if(request.l())
				{
					return cW().ToString();
				}
				// The value passes through SetProtocolLevel, so unsupported levels become 0.
				SetProtocolLevel(request.a());
			}
			else if(request.u("FriendlyGUID"))
			{
				if(request.l())
				{
					return IsFriendlyGuid().ToString();
				}
				SetFriendlyGuid(request.G());
			}
			else if(request.u("FriendlySID"))
			{
				if(request.l())
				{
					return IsFriendlySid().ToString();
				}
				SetFriendlySid(request.G());
			}
			else if(request.u("ListGroupsFilter"))
			{
				if(request.l())
				{
					return listGroupsFilter;
				}
				listGroupsFilter = request.i();
			}
			else if(request.u("ListGroupMembersFilter"))
			{
				if(request.l())
				{
					return listGroupMembersFilter;
				}
				listGroupMembersFilter = request.i();
			}
			else if(request.u("ListComputersFilter"))
			{
				if(request.l())
				{
					return listComputersFilter;
				}
				listComputersFilter = request.i();
			}
			else if(request.u("UsersDN"))
			{
				if(request.l())
				{
					return usersDn;
				}
				usersDn = request.t();
			}
			else if(request.u("ComputersDN"))
			{
				if(request.l())
				{
					return computersDn;
				}
				computersDn = request.t();
			}
			else if(EmptyBytes.j() && request.u("DomainController") && request.l())
			{
				return NUj.a((string[])null);
			}
			else if(EmptyBytes.j() && request.u("UseDefaultDC"))
			{
				if(request.l())
				{
					return useDefaultDc.ToString();
				}
				useDefaultDc = request.G();
			}
			else
			{
				return base.ApplyOption(request);
			}
			return "";
		}

		/// <summary>
		/// After the base flush, when hB() is false, ProcessIncoming runs with no new bytes so it
		/// works through whatever is already buffered.
		/// </summary>
		public override void FlushPending(bool force)
		{
			base.FlushPending(force);
			if(!hB())
			{
				ProcessIncoming(EmptyBytes.f,false);
			}
		}

		/// <summary>
		/// When useDefaultDc is set and no distinguished name is present, one is filled in from
		/// NUj.a before the base negotiation runs.
		/// </summary>
		internal override void NegotiateStartTls()
		{
			if(useDefaultDc && (GetDistinguishedName() == null || GetDistinguishedName().Length == 0))
			{
				SetDistinguishedName(NUj.a((string[])null));
			}
			base.NegotiateStartTls();
			// The StartTLS exchange runs only when eak is 2 after the base negotiation.
			if(eak == 2)
			{
				extendedName = StartTlsOid;
				extendedValue = EmptyBytes.f;
				// Setting state 1 before sending is what makes the extended-response handler treat
				// the reply as a StartTLS answer instead of forwarding it.
				startTlsState = 1;
				FlushPending(true);
				try
				{
					SendRequest(10);
				}
				catch(EdiException error)
				{
					// Error 336 from the send is replaced by a message naming the failed explicit
					// SSL; any other error passes through unchanged.
					if(error.G() == 336)
					{
						throw new EdiException(336,"Explicit SSL Failed. Protocol Error.");
					}
					throw error;
				}
				// Keeps pumping EP() until the response handler moves startTlsState out of 1. If
				// cq() reports false first, the same 336 error is thrown.
				while(startTlsState == 1)
				{
					if(!cq())
					{
						throw new EdiException(336,"Explicit SSL Failed. Protocol Error.");
					}
					EP();
				}
			}
		}

		internal override void ResetMessageState()
		{
			base.ResetMessageState();
			eai = 0;
		}

		/// <summary>
		/// The waiter is built with nextMessageId before WriteRequest increments it, so its id
		/// equals the id written into the message. That id is what the ignoreUnidentifiedPackets
		/// check compares against. When dxt is 0 there is no waiter, and WriteRequest returns
		/// without waiting.
		/// </summary>
		private void SendRequest(int operation)
		{
			((FtpSocketBase)this).g = dxt!=0L ? new SecurityLayer(nextMessageId) : null;
			WriteRequest(operation,((FtpSocketBase)this).g);
		}

		/// <summary>
		/// Builds one message as the id, then the operation body chosen by the operation number,
		/// then optional controls. It sends and logs the packet and then blocks on the waiter.
		/// ProcessIncoming passes a null waiter when it sends the next page, so that call never
		/// blocks.
		/// </summary>
		private void WriteRequest(int operation, SecurityLayer waiter)
		{
			TextBuilder log = new TextBuilder();
			// Response controls are cleared up front so that afterwards they hold only controls
			// from replies to this request.
			responseControlOids.Truncate(0);
			responseControlValues.Truncate(0);
			BerWriter message = new BerWriter();
			BerWriter body = new BerWriter();
			BerWriter list = new BerWriter();
			// The id is used and then incremented, which is why every log call uses
			// nextMessageId-1. Example: the first request after Initialize gets id 1 and leaves
			// nextMessageId at 2.
			message.z(nextMessageId++);
			switch(operation)
			{
				case 1:
					LogOperation("bindRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					body.z(protocolVersion);
					body.N(EncodeText(targetDn));
					// A cW() of 0 sends the password as simple credentials. Values 1, 2, 3, 6 and
					// 7 choose a SASL mechanism name instead.
					if(cW()==0)
					{
						LogField("simple",null,log);
						body.u(EncodeText(password),128);
					}
					else
					{
						BerWriter sasl = new BerWriter();
						string mechanism = null;
						switch(cW())
						{
							case 1:
								mechanism = "DIGEST-MD5";
								LogField("sasl DIGEST-MD5",null,log);
								break;
							case 2:
							case 3:
							case 6:
								mechanism = "GSS-SPNEGO";
								LogField("sasl GSS-SPNEGO",null,log);
								break;
							case 7:
								mechanism = "EXTERNAL";
								// EXTERNAL always sends an empty credentials field, because
								// saslToken is set to empty just before the null check below.
								saslToken = EmptyBytes.f;
								LogField("sasl EXTERNAL",null,log);
								break;
						}
						sasl.N(EncodeText(mechanism));
						// For DIGEST-MD5 and GSS-SPNEGO, credentials are added only once saslToken
						// is non-null, for example after a code 14 reply stored the server's
						// token.
						if(saslToken!=null)
						{
							sasl.N(saslToken);
							LogField("saslToken",FormatToken(saslToken),log);
						}
						body.j(sasl.Dj(),163);
					}
					body.u(96);
					break;
				case 2:
					LogOperation("unbindRequest",nextMessageId-1,log);
					body.Dv(66);
					break;
				case 3:
					LogOperation("searchRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					body.N(EncodeText(targetDn));
					body.DD(scope);
					body.DD(derefPolicy);
					body.z(sizeLimit);
					body.z(timeLimit);
					// Written as the inverse of retrieveValues, so SetAttributesOnly(true) writes
					// true.
					body.DG(!retrieveValues);
					byte[] filterBytes = EncodeText(searchFilter);
					// The filter text is encoded first and then parsed by FilterReader, starting
					// at offset 0, into the BER filter structure.
					FilterReader filter = new FilterReader(filterBytes,0);
					body.Ds(filter.F());
					LogField("filter",searchFilter,log);
					// A follow-up page takes names from pagedAttributeNames, because
					// ReadAttributes has replaced attributes with the entries of the previous
					// page.
					if(continuingPagedSearch)
					{
						LogField("size",""+pageSize+"",log);
						LogField("pageCookie",FormatToken(pageCookie),log);
						for(int index=0; index<pagedAttributeNames.Count; index++)
						{
							list.N(EncodeText((string)pagedAttributeNames[index]));
						}
					}
					else
					{
						for(int index=0; index<GetAttributeCount(); index++)
						{
							list.N(EncodeText(GetAttributeAt(index).t()));
						}
						// When a first request has paging on, the requested names are saved here
						// for the pages that follow. With pageSize 0 nothing is saved.
						if(pageSize>0)
						{
							LogField("size",""+pageSize+"",log);
							pagedAttributeNames.Clear();
							for(int index=0; index<GetAttributeCount(); index++)
							{
								pagedAttributeNames.Add(GetAttributeAt(index).t());
							}
						}
					}
					list.DQ();
					body.Ds(list);
					body.u(99);
					break;
				case 4:
					LogOperation("modifyRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					body.N(EncodeText(targetDn));
					body.Ds(BuildAttributeList(true));
					body.u(102);
					break;
				case 5:
					LogOperation("modifyRDNRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					LogField("newRDN",newRdn,log);
					body.N(EncodeText(targetDn));
					body.N(EncodeText(newRdn));
					body.DG(deleteOldRdn);
					if(newSuperior.Length != 0)
					{
						body.u(EncodeText(newSuperior),128);
					}
					body.u(108);
					break;
				case 6:
					LogOperation("addRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					body.N(EncodeText(targetDn));
					body.Ds(BuildAttributeList(false));
					body.u(104);
					break;
				case 7:
					LogOperation("delRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					body.u(EncodeText(targetDn),74);
					break;
				case 8:
					LogOperation("compareDNRequest",nextMessageId-1,log);
					LogField(null,targetDn,log);
					// The compare assertion uses only the first attribute, its name and its raw
					// value. When the list is empty, GetAttributeAt throws error 202.
					list.N(EncodeText(GetAttributeAt(0).t()));
					list.N(GetAttributeBytes(GetAttributeAt(0),true));
					list.DQ();
					body.N(EncodeText(targetDn));
					body.Ds(list);
					body.u(110);
					break;
				case 9:
					LogOperation("abandonRequest",nextMessageId-1,log);
					LogField("abandonMessageId",""+abandonMessageId+"",log);
					body.w(abandonMessageId,80);
					break;
				case 10:
					LogOperation("extendedReq",nextMessageId-1,log);
					body.u(119);
					body.u(extendedName,128);
					// The value is written only when it is non-empty, so a StartTLS request sends
					// just the name.
					if(extendedValue!=null && extendedValue.Length>0)
					{
						body.u(extendedValue,129);
					}
					break;
			}
			message.Ds(body);
			BerWriter controls = null;
			// The sort and paging controls are attached only to searches. Both are appended
			// whenever either pagingControl.i() or sortControl.i() is non-zero.
			if(operation==3 && (pagingControl.i()!=0 || sortControl.i()!=0))
			{
				controls = new BerWriter();
				controls.Ds(pagingControl);
				controls.Ds(sortControl);
			}
			// Request controls set through ApplyOption go on every operation type, each with
			// criticality false. A control's value is left out when it is empty.
			if(requestControlOids.Count>0)
			{
				if(controls==null)
				{
					controls = new BerWriter();
				}
				for(int index=0; index<requestControlOids.Count; index++)
				{
					BerWriter control = new BerWriter();
					control.N((byte[])requestControlOids[index]);
					control.DG(false);
					byte[] value = (byte[])requestControlValues[index];
					if(value.Length>0)
					{
						control.N(value);
					}
					control.DQ();
					controls.Ds(control);
				}
			}
			if(controls!=null)
			{
				controls.u(160);
				message.Ds(controls);
			}
			message.DQ();
			byte[] packet;
			packet = message.Dj();
			base.p(packet);
			ForwardEntry(0,log.w(),HexDump(packet));
			// An unbind never waits. A null waiter also returns at once.
			if(operation==2 || waiter==null)
			{
				return;
			}
			// If cq() reports false before the waiter is done, the wait ends with a 336 protocol
			// error.
			while(!waiter.D())
			{
				if(!cq())
				{
					throw new EdiException(336,"Protocol error.");
				}
				EP();
			}
		}

		/// <summary>
		/// Builds rows of 16 bytes, each row holding an offset, hex columns and a text column.
		/// Example: 20 bytes round up to 32, so there are two rows, and the second row shows 4
		/// bytes followed by 12 blank columns.
		/// </summary>
		private string HexDump(byte[] data)
		{
			TextBuilder2 dump = new TextBuilder2();
			TextBuilder2 text = new TextBuilder2();
			int length = data.Length;
			int padded = length%16==0 ? length : length+(16-length%16);
			int offset = 0;
			while(offset<padded)
			{
				if(offset>0)
				{
					dump.YLb("\r\n");
				}
				dump.YLb(StringUtil.r(offset,4,true));
				dump.YLb("  ");
				text.y(0);
				for(int column=0; column<16; column++, offset++)
				{
					char shown;
					if(offset<length)
					{
						dump.YLb(StringUtil.r(data[offset],1,true));
						// Only printable ASCII, 32 to 126, appears as itself in the text column;
						// every other byte appears as '.'.
						shown = data[offset]>=32 && data[offset]<=126 ? (char)data[offset] : '.';
					}
					else
					{
						dump.YLb("  ");
						shown = ' ';
					}
					dump.YLb(' ');
					text.YLb(shown);
				}
				dump.YLb("  ").YLb(text.i());
			}
			string result;
			result = dump.i();
			return result;
		}

		/// <summary>
		/// Gives the log label for a result code with the number appended. An unlisted code such as
		/// 9 becomes "unknown(9)".
		/// </summary>
		private string ResultCodeName(int code)
		{
			switch(code)
			{
				case 0:
					return "success("+code+")";
				case 1:
					return "operationsError("+code+")";
				case 2:
					return "protocolError("+code+")";
				case 3:
					return "timeLimitExceeded("+code+")";
				case 4:
					return "sizeLimitExceeded("+code+")";
				case 5:
					return "compareFalse("+code+")";
				case 6:
					return "compareTrue("+code+")";
				case 7:
					return "authMethodNotSupported("+code+")";
				case 8:
					return "strongerAuthRequired("+code+")";
				case 10:
					return "referral("+code+")";
				case 11:
					return "adminLimitExceeded("+code+")";
				case 12:
					return "unavailableCriticalExtension("+code+")";
				case 13:
					return "confidentialityRequired("+code+")";
				case 14:
					return "saslBindInProgress("+code+")";
				case 16:
					return "noSuchAttribute("+code+")";
				case 17:
					return "undefinedAttributeType("+code+")";
				case 18:
					return "inappropriateMatching("+code+")";
				case 19:
					return "constraintViolation("+code+")";
				case 20:
					return "attributeOrValueExists("+code+")";
				case 21:
					return "invalidAttributeSyntax("+code+")";
				case 32:
					return "noSuchObject("+code+")";
				case 33:
					return "aliasProblem("+code+")";
				case 34:
					return "invalidDNSyntax("+code+")";
				case 36:
					return "aliasDereferencingProblem("+code+")";
				case 48:
					return "inappropriateAuthentication("+code+")";
				case 49:
					return "invalidCredentials("+code+")";
				case 50:
					return "insufficientAccessRights("+code+")";
				case 51:
					return "busy("+code+")";
				case 52:
					return "unavailable("+code+")";
				case 53:
					return "unwillingToPerform("+code+")";
				case 54:
					return "loopDetect("+code+")";
				case 64:
					return "namingViolation("+code+")";
				case 65:
					return "objectClassViolation("+code+")";
				case 66:
					return "notAllowedOnNonLeaf("+code+")";
				case 67:
					return "notAllowedOnRDN("+code+")";
				case 68:
					return "entryAlreadyExists("+code+")";
				case 69:
					return "objectClassModsProhibited("+code+")";
				case 71:
					return "affectsMultipleDSAs("+code+")";
				case 80:
					return "other("+code+")";
				default:
					return "unknown("+code+")";
			}
		}

		/// <summary>
		/// Turns token bytes into text for the log through EnvelopeWriter, with the settings 8 and
		/// 2 applied before reading.
		/// </summary>
		private string FormatToken(byte[] token)
		{
			EnvelopeWriter writer = new EnvelopeWriter(null,new object());
			writer.m(token);
			writer.p(8);
			writer.Dm(2);
			string text=StringUtil.kJ(writer.D());
			return text;
		}

		private void LogOperation(string name, int messageId, TextBuilder log)
		{
			log.G(name+"("+messageId+")");
		}

		/// <summary>
		/// Appends one of four shapes, picked by StringUtil.Gp on name and value. For example,
		/// LogField("simple",null) appends " simple" and LogField("filter","x") appends '
		/// filter="x"'.
		/// </summary>
		private void LogField(string name, string value, TextBuilder log)
		{
			if(StringUtil.Gp(name) && StringUtil.Gp(value))
			{
				return;
			}
			if(StringUtil.Gp(name) && !StringUtil.Gp(value))
			{
				log.G(" \""+value+"\"");
				return;
			}
			if(!StringUtil.Gp(name) && StringUtil.Gp(value))
			{
				log.G(" "+name);
				return;
			}
			log.G(" "+name+"=\""+value+"\"");
		}

		/// <summary>
		/// Groups the flat attributes list into attribute entries. A non-empty name starts a new
		/// group, and each empty-named entry adds a value to the current group. Example: [cn=a,
		/// ""=b, sn=c] yields cn with values a and b, then sn with value c. With modify true, each
		/// group is wrapped together with the operation number taken from its first entry's p().
		/// </summary>
		private BerWriter BuildAttributeList(bool modify)
		{
			BerWriter result = new BerWriter();
			BerWriter attribute = null;
			BerWriter change;
			BerWriter values = null;
			int operation = -1;
			// The loop runs one past the last index so that the final group is flushed when index
			// equals the count.
			for(int index=0; index<=GetAttributeCount(); index++)
			{
				if(index==GetAttributeCount() || GetAttributeAt(index).t().Length>0)
				{
					if(values!=null)
					{
						values.Dx();
						attribute.Ds(values);
						attribute.DQ();
						if(operation!=-1)
						{
							change = new BerWriter();
							change.w(operation,10);
							change.Ds(attribute);
							change.DQ();
							result.Ds(change);
						}
						else
						{
							result.Ds(attribute);
						}
					}
					attribute = new BerWriter();
					values = new BerWriter();
					if(index<GetAttributeCount())
					{
						attribute.N(EncodeText(GetAttributeAt(index).t()));
						operation = modify ? GetAttributeAt(index).p() : -1;
					}
				}
				if(index<GetAttributeCount())
				{
					byte[] value = GetAttributeBytes(GetAttributeAt(index),true);
					// When operationKind is 4 and the group's operation is 1, a null or empty
					// value is left out, so that group's value set can end up empty.
					if(!(operationKind==4 && operation==1 && (value==null || value.Length==0)))
					{
						values.N(value);
					}
				}
			}
			result.DQ();
			BerWriter list;
			list = result;
			return list;
		}

		/// <summary>
		/// Replaces attributes with the entry's contents. The first value of each attribute is
		/// stored under its name, and later values are stored with an empty name, which is the
		/// layout BuildAttributeList reads back.
		/// </summary>
		private void ReadAttributes(BerWriter entry)
		{
			attributes = new NodeList();
			for(int index=0; ; index++)
			{
				BerWriter attribute = entry.G(index,447);
				if(attribute==null)
				{
					break;
				}
				BerWriter values = attribute.i(1);
				byte[] first = EmptyBytes.f;
				try
				{
					// An attribute with no values keeps an empty first value, because the
					// EdiException from Q(0) is ignored.
					first = values.Q(0);
				}
				catch(EdiException)
				{
				}
				// Example: maxAttributes 2 and cn with three values keeps cn plus one extra value,
				// and drops the third value and all later attributes.
				if(maxAttributes==-1 || attributes.Count<maxAttributes)
				{
					attributes.Add(new LdapAttribute(this,DecodeText(attribute.Q(0)),first,0));
				}
				for(int position=1; ; position++)
				{
					byte[] value = values.D(position,447);
					if(value==null)
					{
						break;
					}
					if(maxAttributes==-1 || attributes.Count<maxAttributes)
					{
						attributes.Add(new LdapAttribute(this,"",value,0));
					}
				}
			}
		}

		public LdapAttribute GetAttributeAt(int index)
		{
			CheckAttributeIndex(index);
			LdapAttribute attribute = (LdapAttribute)attributes[index];
			return attribute;
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-1; anything else throws error 202.
		/// </summary>
		internal void CheckAttributeIndex(int index)
		{
			if(index<0 || index>=attributes.Count)
			{
				throw new EdiException(202,"Invalid LDAPAttributeIndex.");
			}
		}

		public int GetAttributeCount()
		{
			int count = attributes.Count;
			return count;
		}

		/// <summary>
		/// A null DN is stored as an empty string, so EncodeText always receives text.
		/// </summary>
		public void SetBaseDn(string dn)
		{
			targetDn = dn==null ? "" : dn;
		}

		/// <summary>
		/// Only levels 0 to 3, 6 and 7 are kept; anything else becomes 0. Example: 4 or 5 becomes
		/// 0, and 7 stays 7.
		/// </summary>
		public override void SetProtocolLevel(int level)
		{
			if(!(level==6 || level==7 || (level>=0 && level<4)))
			{
				level = 0;
			}
			base.SetProtocolLevel(level);
		}

		/// <summary>
		/// For protocolVersion 3 and above the name is UTF-8; below that it comes from the shared
		/// encoding object s.
		/// </summary>
		public override string GetEncodingName()
		{
			string encoding;
			if(protocolVersion>=3)
			{
				encoding = "UTF-8";
			}
			else
			{
				encoding = ((EmptyBytes)this).s.i();
			}
			return encoding;
		}

		public void SetSizeLimit(int limit)
		{
			sizeLimit = limit;
		}

		public void SetAttributesOnly(bool value)
		{
			retrieveValues = !value;
		}

		public void SetScope(int value)
		{
			scope = value;
		}

		public void SetTimeLimit(int limit)
		{
			timeLimit = limit;
		}

		public void SetDerefPolicy(int policy)
		{
			derefPolicy = policy;
		}

		public string GetDistinguishedName()
		{
			string name = cx();
			return name;
		}

		public void SetDistinguishedName(string name)
		{
			nf(name);
		}

		/// <summary>
		/// Reads the text as tokens, an OID followed by an optional encoded value. Each value is
		/// decoded through EnvelopeWriter with settings 8 and 1, and a missing value becomes empty.
		/// Both lists are truncated first, so the text replaces earlier contents.
		/// </summary>
		public void ParseControls(string text, NodeList oids, NodeList values)
		{
			StatusLineReader reader = new StatusLineReader(text);
			EnvelopeWriter decoder = new EnvelopeWriter(null,dxr);
			decoder.p(8);
			oids.Truncate(0);
			values.Truncate(0);
			while(reader.u())
			{
				string oid = reader.y();
				byte[] value = EmptyBytes.f;
				if(reader.u())
				{
					decoder.Q(StringUtil.kt(reader.y()));
					decoder.Dm(1);
					value = decoder.p();
				}
				oids.Add(StringUtil.kt(oid));
				values.Add(value);
			}
		}

		/// <summary>
		/// Writes the reverse of ParseControls: "oid value" pairs joined by spaces. An empty
		/// encoded value is shown as "-".
		/// </summary>
		public string FormatControls(NodeList oids, NodeList values)
		{
			TextBuilder2 text = new TextBuilder2();
			EnvelopeWriter encoder = new EnvelopeWriter(null,dxr);
			encoder.p(8);
			for(int index=0; index<oids.Count; index++)
			{
				if(index>0)
				{
					text.YLb(' ');
				}
				encoder.m((byte[])values[index]);
				encoder.Dm(2);
				text.YLb(StringUtil.kJ((byte[])oids[index]));
				text.YLb(' ');
				byte[] encoded = encoder.D();
				string shown = encoded.Length>0 ? StringUtil.kJ(encoded) : "-";
				text.YLb(shown);
			}
			string result;
			result = text.i();
			return result;
		}

		/// <summary>
		/// Rebuilds the sort control from a list of keys. A leading "-" on a key sets reverse order
		/// and is stripped, and text after "/" becomes the ordering rule. Example: "-cn/r" gives
		/// attribute cn, rule r, reverse true. An empty spec leaves the control empty, so searches
		/// send no sort control.
		/// </summary>
		public void BuildControls(string spec)
		{
			sortControl = new BerWriter();
			sortSpec = StringUtil.G(spec);
			if(sortSpec.Length==0)
			{
				return;
			}
			StatusLineReader reader = new StatusLineReader(StringUtil.G(sortSpec));
			BerWriter keys = new BerWriter();
			while(reader.u())
			{
				string orderingRule = null;
				string attribute = reader.y();
				bool reverse = attribute.StartsWith("-",System.StringComparison.Ordinal);
				if(reverse)
				{
					attribute = StringUtil.AF(attribute,1);
				}
				int slash = attribute.IndexOf("/",System.StringComparison.Ordinal);
				if(slash!=-1)
				{
					orderingRule = StringUtil.AF(attribute,slash+1);
					attribute = StringUtil.k(attribute,0,slash);
				}
				BerWriter key = new BerWriter();
				key.N(((EmptyBytes)this).s.y(attribute));
				if(orderingRule!=null)
				{
					key.u(((EmptyBytes)this).s.y(orderingRule),128);
				}
				key.m(reverse,129);
				key.DQ();
				keys.Ds(key);
			}
			keys.DQ();
			sortControl.N(SortRequestOid);
			sortControl.DG(false);
			sortControl.N(keys.Dj());
			sortControl.DQ();
		}

		/// <summary>
		/// Rebuilds the paging control from pageSize and the current pageCookie. With pageSize 0 it
		/// stays empty, so paging is off and ParseResponseControls keeps the paged response
		/// control.
		/// </summary>
		internal void BuildPagingControl()
		{
			pagingControl = new BerWriter();
			if(pageSize==0)
			{
				return;
			}
			BerWriter value = new BerWriter();
			value.z(pageSize);
			value.N(pageCookie);
			value.DQ();
			pagingControl.N(PagedResultsOid);
			pagingControl.DG(false);
			pagingControl.N(value.Dj());
			pagingControl.DQ();
		}

		/// <summary>
		/// Clearing the cookie makes the next search start again from the first page.
		/// </summary>
		public void SetPageSize(int size)
		{
			pageSize = size;
			pageCookie = EmptyBytes.f;
			BuildPagingControl();
		}

		/// <summary>
		/// Gives the fallback description used when a reply carries no text. Unlisted codes give
		/// "", and 35 is listed here but not in ResultCodeName.
		/// </summary>
		internal static string GetResultText(int code)
		{
			switch(code)
			{
				case 0:
					return "[ok]";
				case 1:
					return "[operations error]";
				case 2:
					return "[protocol error]";
				case 3:
					return "[time limit exceeded]";
				case 4:
					return "[size limit exceeded]";
				case 5:
					return "[false]";
				case 6:
					return "[true]";
				case 7:
					return "[auth method not supported]";
				case 8:
					return "[strong auth required]";
				case 16:
					return "[no such attribute]";
				case 17:
					return "[undefined attribute type]";
				case 18:
					return "[inappropriate matching]";
				case 19:
					return "[constraint violation]";
				case 20:
					return "[attribute or value exists]";
				case 21:
					return "[invalid attribute syntax]";
				case 32:
					return "[no such object]";
				case 33:
					return "[alias problem]";
				case 34:
					return "[invalid dn syntax]";
				case 35:
					return "[is leaf]";
				case 36:
					return "[alias dereferencing problem]";
				case 48:
					return "[inappropriate authentication]";
				case 49:
					return "[invalid credentials]";
				case 50:
					return "[insufficient access rights]";
				case 51:
					return "[busy]";
				case 52:
					return "[unavailable]";
				case 53:
					return "[unwilling to perform]";
				case 54:
					return "[loop detect]";
				case 64:
					return "[naming violation]";
				case 65:
					return "[object class violation]";
				case 66:
					return "[not allowed on non leaf]";
				case 67:
					return "[not allowed on rdn]";
				case 68:
					return "[entry already exists]";
				case 69:
					return "[object class mods prohibited]";
				case 80:
					return "[other]";
				default:
					return "";
			}
		}

		/// <summary>
		/// Walks the controls by index until reading one throws, then returns. A control holds its
		/// OID, an element at position 1 that is skipped when its i() is 1, and then the data. For
		/// a paged results control, the cookie is read into pageCookie. While paging is active,
		/// that control is kept out of the response lists.
		/// </summary>
		internal void ParseResponseControls(BerWriter controls)
		{
			BerWriter value = null;
			for(int index=0; ; index++)
			{
				byte[] oid;
				byte[] data;
				try
				{
					BerWriter control = controls.i(index);
					oid = control.Q(0);
					int position = 1;
					try
					{
						value = control.i(position);
					}
					catch(EdiException)
					{
					}
					if(value!=null && value.i()==1)
					{
						try
						{
							value = control.i(++position);
						}
						catch(EdiException)
						{
						}
					}
					// When no value element was found, data becomes empty.
					data = value!=null ? control.Q(position) : EmptyBytes.f;
				}
				catch(EdiException)
				{
					return;
				}
				try
				{
					if(ByteBuffer2.C(oid,PagedResultsOid))
					{
						value.y();
						pageCookie = value.Q(1);
						if(pagingControl.i()!=0)
						{
							continue;
						}
					}
					responseControlOids.Add(oid);
					responseControlValues.Add(data);
				}
				catch(EdiException)
				{
				}
			}
		}

		/// <summary>
		/// Collects URLs until reading the next index throws. Only type 115 forwards each URL, and
		/// it also forwards the URL as a message when referencesAsEntries is set. Result replies
		/// pass 101 here, so they only fill references.
		/// </summary>
		private void ReadReferences(int responseType, BerWriter urls, int messageId)
		{
			try
			{
				references.Clear();
				for(int index=0;; index++)
				{
					string url = DecodeText(urls.Q(index));
					references.Add(new AttributeValue(url));
					if(responseType==115)
					{
						ForwardPartial(messageId,url);
						if(referencesAsEntries)
						{
							ForwardMessage(messageId,url);
						}
					}
				}
			}
			catch(EdiException)
			{
			}
		}

		/// <summary>
		/// Text waiting in B() is first encoded with this session's encoding and stored through V
		/// and e. Then raw chooses V() and non-raw chooses e().
		/// </summary>
		public byte[] GetAttributeBytes(LdapAttribute attribute, bool raw)
		{
			if(attribute.B()!=null)
			{
				byte[] encoded = EncodeText(attribute.B());
				attribute.V(encoded);
				attribute.e(this);
			}
			byte[] bytes = raw ? attribute.V() : attribute.e();
			return bytes;
		}

		/// <summary>
		/// Both text conversions choose their codec by protocolVersion in the same way as
		/// GetEncodingName, so names and values follow the session's encoding.
		/// </summary>
		public string DecodeText(byte[] data)
		{
			string text;
			if(protocolVersion>=3)
			{
				text = StringUtil.kX(data);
			}
			else
			{
				text = StringUtil.kM(data);
			}
			return text;
		}

		public byte[] EncodeText(string text)
		{
			byte[] data;
			if(protocolVersion>=3)
			{
				data = StringUtil.kR(text);
			}
			else
			{
				data = StringUtil.kI(text);
			}
			return data;
		}

		public bool IsFriendlyGuid()
		{
			bool value = friendlyGuid;
			return value;
		}

		public void SetFriendlyGuid(bool value)
		{
			friendlyGuid = value;
		}

		public bool IsFriendlySid()
		{
			bool value = friendlySid;
			return value;
		}

		public void SetFriendlySid(bool value)
		{
			friendlySid = value;
		}

		/// <summary>
		/// Appends the bytes and then handles buffered messages in three passes per message: a log
		/// label, the body, then controls and paging. Any EdiException stops the loop and goes to
		/// Tc. receiveBuffer.w() runs afterwards in either case.
		/// </summary>
		public override void ProcessIncoming(byte[] data, bool last)
		{
			receiveBuffer.G(data);
			try
			{
				while(receiveBuffer.C())
				{
					if(!hB())
					{
						return;
					}
					BerWriter message = receiveBuffer.p();
					// With the option on, a reply whose id differs from the awaited request, or
					// one that arrives after that request completed, is skipped; the rest of the
					// buffer is still processed.
					int messageId = message.m(0);
					// With the option on, a reply whose id differs from the awaited request, or
					// one arriving after that request completed, is skipped; the rest of the buffer is
					// still processed.
					if(ignoreUnidentifiedPackets && ((FtpSocketBase)this).g!=null && (((FtpSocketBase)this).g.G()!=messageId || ((FtpSocketBase)this).g.D()))
					{
						continue;
					}
					BerWriter operation = message.i(1);
					int responseType = operation.i();
					TextBuilder log = new TextBuilder();
					// This first switch only names the reply for the log; unknown types get no
					// label here.
					switch(responseType)
					{
						case 97:
							LogOperation("bindResponse",messageId,log);
							break;
						case 103:
							LogOperation("modifyResponse",messageId,log);
							break;
						case 105:
							LogOperation("addResponse",messageId,log);
							break;
						case 107:
							LogOperation("delResponse",messageId,log);
							break;
						case 109:
							LogOperation("modifyRDNResponse",messageId,log);
							break;
						case 111:
							LogOperation("compareDNResponse",messageId,log);
							break;
						case 101:
							LogOperation("searchResDone",messageId,log);
							break;
						case 115:
							LogOperation("searchResRef",messageId,log);
							break;
						case 100:
							LogOperation("searchResEntry",messageId,log);
							break;
						case 120:
							LogOperation("extendedResp",messageId,log);
							break;
					}
					switch(responseType)
					{
						case 97:
						case 101:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
							// Every reply in this group shares the same layout: result code,
							// matched DN, description, then an optional element at index 3.
							resultCode = operation.m(0);
							LogField(ResultCodeName(resultCode),null,log);
							matchedDn = DecodeText(operation.Q(1));
							LogField(null,matchedDn,log);
							resultDescription = DecodeText(operation.Q(2));
							if(resultDescription.Length==0)
							{
								resultDescription = GetResultText(resultCode);
							}
							else
							{
								LogField("desc",resultDescription,log);
							}
							// Code 14 stores the server's SASL token for the next bind and
							// completes the waiter without touching references.
							if(resultCode==14)
							{
								saslToken = operation.Q(3);
								LogField("saslToken",FormatToken(saslToken),log);
								if(((FtpSocketBase)this).g!=null)
								{
									((FtpSocketBase)this).g.G(true);
								}
							}
							else
							{
								try
								{
									// Reading referral URLs is best-effort, because most replies
									// have no element 3 and any failure is ignored.
									ReadReferences(101,operation.i(3),messageId);
								}
								catch(System.Exception)
								{
								}
								// A search-done reply (101) is not forwarded or completed here.
								// The third switch handles it once its controls and cookie are
								// known.
								if(responseType!=101)
								{
									ForwardResult(messageId,matchedDn,resultCode,resultDescription);
									references = new NodeList();
									if(((FtpSocketBase)this).g!=null)
									{
										((FtpSocketBase)this).g.G(true);
									}
								}
							}
							break;
						case 115:
							ReadReferences(115,operation,messageId);
							break;
						case 100:
							matchedDn = DecodeText(operation.Q(0));
							LogField(null,matchedDn,log);
							// Each entry replaces attributes, so GetAttributeValue and the
							// forwards below see only this entry.
							BerWriter entryAttributes = operation.i(1);
							ReadAttributes(entryAttributes);
							// When operationKind is 11, 12 or 13, the entry goes to a dedicated
							// listener callback built from fixed attribute names. Otherwise it
							// goes through ForwardMessage, unless suppressEntryEvents is set.
							if(operationKind==11)
							{
								ForwardReference(GetAttributeValue("name"),GetAttributeValue("description"),GetAttributeValue("distinguishedName"));
							}
							else if(operationKind==12)
							{
								ForwardEntryAttributes(GetAttributeValue("name"),GetAttributeValue("description"),GetAttributeValue("lastLogon"),GetAttributeValue("memberOf"),GetAttributeValue("distinguishedName"));
							}
							else if(operationKind==13)
							{
								string logonText = GetAttributeValue("logonCount");
								// An empty logonCount counts as 0.
								int logonCount = logonText.Length==0 ? 0 : int.Parse(logonText);
								ForwardUserEntry(GetAttributeValue("name"),GetAttributeValue("operatingSystem"),GetAttributeValue("lastLogon"),logonCount, GetAttributeValue("distinguishedName"));
							}
							else if(!suppressEntryEvents)
							{
								ForwardMessage(messageId,matchedDn);
							}
							break;
						case 120:
							resultCode = operation.m(0);
							LogField(ResultCodeName(resultCode),null,log);
							matchedDn = DecodeText(operation.Q(1));
							LogField(null,matchedDn,log);
							resultDescription = DecodeText(operation.Q(2));
							if(resultDescription.Length==0)
							{
								resultDescription = GetResultText(resultCode);
							}
							else
							{
								LogField("desc",resultDescription,log);
							}
							// The name and value elements are optional, and a missing one becomes
							// empty.
							try
							{
								extendedName = operation.Q(3);
							}
							catch(EdiException)
							{
								extendedName = EmptyBytes.f;
							}
							try
							{
								extendedValue = operation.Q(4);
							}
							catch(EdiException)
							{
								extendedValue = EmptyBytes.f;
							}
							if(startTlsState==1)
							{
								// The StartTLS reply is accepted when it has no name or a name
								// equal to StartTlsOid, and result code 0. Only then does tm() run
								// and startTlsState become 2. Either failure goes to Tn with error
								// 336, and the name and value are cleared afterwards in every
								// case.
								if(extendedName.Length>0 && !ByteBuffer2.C(extendedName,StartTlsOid))
								{
									Tn(new EdiException(336,"Protocol error."));
								}
								else if(resultCode!=0)
								{
									string error = "Cannot establish secure connection. Server error code [" +resultCode+ "]";
									Tn(new EdiException(336,error));
								}
								else
								{
									tm();
									startTlsState = 2;
								}
								extendedName = extendedValue = EmptyBytes.f;
							}
							else
							{
								ForwardExtended(messageId,matchedDn,resultCode,resultDescription,((EmptyBytes)this).s.w(extendedName),extendedValue);
							}
							if(((FtpSocketBase)this).g!=null)
							{
								((FtpSocketBase)this).g.G(true);
							}
							break;
						default:
							// An unrecognised reply sets resultCode 336 and raises the error
							// through Tn and Tc(dxo); the loop then moves on to logging this
							// message.
							resultCode = 336;
							resultDescription = "unknown response type: "+operation.i()+".";
							LogField(resultDescription,null,log);
							Tn(new EdiException(336,"LDAP protocol error. "+resultDescription));
							Tc(dxo);
							break;
					}
					switch(responseType)
					{
						case 97:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
							try
							{
								ParseResponseControls(message.i(2));
							}
							catch(EdiException)
							{
							}
							break;
						case 101:
							// The cookie is cleared first, so a reply without a paged control ends
							// the paging.
							pageCookie = EmptyBytes.f;
							try
							{
								ParseResponseControls(message.i(2));
							}
							catch(EdiException)
							{
							}
							if(pageCookie.Length>0)
							{
								LogField("pageCookie",FormatToken(pageCookie),log);
								bool[] stop = new bool[1];
								// The listener can set stop[0] to end paging. The next page is
								// requested only if paging is active and stop is still false.
								ForwardPagedSearch(messageId,matchedDn,resultCode,resultDescription,stop);
								if(pagingControl.i()!=0 && !stop[0])
								{
									// The paging control is rebuilt with the new cookie before the
									// search is resent with a null waiter, so the caller's waiter
									// stays open until the final page.
									BuildPagingControl();
									try
									{
										continuingPagedSearch = true;
										WriteRequest(3,null);
									}
									finally
									{
										// The finally block resets the flag even if sending fails,
										// so a later new search reads names from attributes again.
										continuingPagedSearch = false;
									}
								}
								else
								{
									if(((FtpSocketBase)this).g!=null)
									{
										((FtpSocketBase)this).g.G(true);
									}
								}
							}
							else
							{
								ForwardSearchDone(messageId,matchedDn,resultCode,resultDescription);
								// Rebuilding here, after the cookie was cleared, leaves a control
								// that starts from the first page for the next search.
								BuildPagingControl();
								references = new NodeList();
								if(((FtpSocketBase)this).g!=null)
								{
									((FtpSocketBase)this).g.G(true);
								}
							}
							break;
					}
					// Every handled message is also logged as inbound (direction 1) with a hex
					// dump of its bytes.
					ForwardEntry(1,log.w(),HexDump(message.e));
				}
			}
			catch(EdiException error)
			{
				Tc(error);
			}
			receiveBuffer.w();
		}

		/// <summary>
		/// This and every Forward method below pass their arguments to the matching listener
		/// callback, and do nothing when no listener is attached.
		/// </summary>
		public override void ForwardErrorMessage(int code, string text)
		{
			if(listener!=null)
			{
				listener.Wf(code,text);
			}
		}

		public override void ForwardNotice(string name, int code, string text, string detail)
		{
			if(listener!=null)
			{
				listener.IO(name,code,text);
			}
		}

		public override void ForwardStatus(int code, string text)
		{
			if(listener!=null)
			{
				listener.Wb(code,text);
			}
		}

		public override void ForwardEvent(int code, string text)
		{
			if(listener!=null)
			{
				listener.WW(code,text);
			}
		}

		public void ForwardResult(int messageId, string dn, int code, string description)
		{
			if(listener!=null)
			{
				listener.qY(messageId,dn,code,description);
			}
		}

		public void ForwardMessage(int messageId, string dn)
		{
			if(listener!=null)
			{
				listener.Wv(messageId,dn);
			}
		}

		public void ForwardPartial(int messageId, string url)
		{
			if(listener!=null)
			{
				listener.WP(messageId,url);
			}
		}

		public void ForwardSearchDone(int messageId, string dn, int code, string description)
		{
			if(listener!=null)
			{
				listener.qJ(messageId,dn,code,description);
			}
		}

		public void ForwardPagedSearch(int messageId, string dn, int code, string description, bool[] stop)
		{
			if(listener!=null)
			{
				listener.Jx(messageId,dn,code,description,stop);
			}
		}

		public void ForwardExtended(int messageId, string dn, int code, string description, string name, byte[] value)
		{
			if(listener!=null)
			{
				listener.h(messageId,dn,code,description,name,value);
			}
		}

		public void ForwardEntry(int direction, string description, string dump)
		{
			if(listener!=null)
			{
				listener.IY(direction,description,dump);
			}
		}

		public void ForwardReference(string name, string description, string dn)
		{
			if(listener!=null)
			{
				listener.IJ(name,description,dn);
			}
		}

		public void ForwardEntryAttributes(string name, string description, string lastLogon, string memberOf, string dn)
		{
			if(listener!=null)
			{
				listener.Jq(name,description,lastLogon,memberOf,dn);
			}
		}

		public void ForwardUserEntry(string name, string operatingSystem, string lastLogon, int logonCount, string dn)
		{
			if(listener!=null)
			{
				listener.JM(name,operatingSystem,lastLogon,logonCount,dn);
			}
		}

		/// <summary>
		/// Converts the paged results, sort request and StartTLS OIDs to bytes once, for building
		/// controls and comparing received names.
		/// </summary>
		static LdapSession()
		{
			PagedResultsOid = StringUtil.kt("1.2.840.113556.1.4.319");
			SortRequestOid = StringUtil.kt("1.2.840.113556.1.4.473");
			StartTlsOid = StringUtil.kt("1.3.6.1.4.1.1466.20037");
		}
	}
}
