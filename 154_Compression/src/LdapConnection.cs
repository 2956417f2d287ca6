/*
 * Implements an LDAP client connection on top of FileUploadBase. Setters and SetOption store
 * request parameters in fields. SendRequest builds a BER message for the chosen operation from
 * those fields and sends it. ProcessIncoming decodes complete responses from receiveBuffer,
 * updates result fields and attributes, and reports to the attached LdapListener. Each send takes
 * its id from messageId, and a PendingRequest in G lets SendRequest loop until the matching
 * response marks it done. Paged and sorted searches carry controls built by EncodePagingControl
 * and EncodeControls. StartTLS is an extended request whose successful response moves
 * startTlsState from 1 to 2.
 */
using System;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Security;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel.Design.Serialization;
using System.Management;

namespace Compression
{
	using System;
	using System.Net.Sockets;
	using System.Net.Security;
	using System.Security.Principal;
	using System.Security.Authentication;
	using System.Security.Cryptography.X509Certificates;

	internal sealed class LdapConnection : FileUploadBase
	{
		#region Fields
		/// <summary>
		/// StartTLS progress: 0 means not started, 1 means the extended request is sent and its
		/// response is awaited, and 2 means the server accepted. NegotiateStartTls keeps looping
		/// while the value stays 1.
		/// </summary>
		private int startTlsState = 0;
		/// <summary>
		/// When null, a SASL bind sends only the mechanism name. It holds the token stored from a
		/// saslBindInProgress (14) response, which the next bind step sends. EXTERNAL sets it to an
		/// empty array.
		/// </summary>
		private byte[] saslToken = null;
		private DigestAuth digestAuth = null;
		private int protocolVersion = 3;
		private int operation = 0;
		private int abandonMessageId = 0;
		/// <summary>
		/// Id for the next outgoing message. SendRequest reads it and then increments it, so after
		/// Reset the first request uses id 1.
		/// </summary>
		private int messageId = 1;
		/// <summary>
		/// Cap on the number of LdapAttribute entries ParseAttributes keeps per entry. Values count
		/// toward the cap, not just names, and -1 means no cap.
		/// </summary>
		private int maxAttributes = -1;
		/// <summary>
		/// For received entries, holds one LdapAttribute per value. The first value of an attribute
		/// carries the name and later values carry an empty name. EncodeAttributeList reads the
		/// same layout back when building add and modify requests.
		/// </summary>
		private HeaderCollection attributes = new HeaderCollection();
		/// <summary>
		/// Attribute names captured when a paged search starts. Follow-up page requests must ask
		/// for the same attributes, but by then ParseAttributes has replaced attributes with the
		/// data of the last entry.
		/// </summary>
		private HeaderCollection pagedAttributeNames = new HeaderCollection();
		private HeaderCollection referrals = new HeaderCollection();
		private bool reportReferralEntries = false;
		/// <summary>
		/// True only while ProcessIncoming re-sends a search for the next page. It is reset in a
		/// finally block, so a failed send cannot leave it set.
		/// </summary>
		private bool continuingPagedSearch = false;
		private string dn = "";
		private string newRdn = "";
		private bool deleteOldRdn = true;
		private string newSuperior = "";
		private string password = "";
		private int resultCode = 0;
		private string resultDescription = "";
		private string matchedDn = "";
		private int sizeLimit = 0;
		private string searchFilter = "";
		/// <summary>
		/// Stored inverted: the search request sends !retrieveValues as its types-only flag.
		/// </summary>
		private bool retrieveValues = true;
		/// <summary>
		/// Default search scope 2, which is the whole-subtree scope in LDAP.
		/// </summary>
		private int searchScope = 2;
		private int derefAliases = 0;
		private int timeLimit = 0;
		/// <summary>
		/// Accumulates incoming bytes across calls so that a response split over several reads is
		/// decoded only once it is complete.
		/// </summary>
		private BerEncoder receiveBuffer = new BerEncoder(ByteDefaults.ekh);
		private string sortControlText = "";
		private BerEncoder sortControl = new BerEncoder();
		private int pageSize = 0;
		/// <summary>
		/// An empty cookie asks for the first page. ReadResponseControls replaces it with the
		/// cookie the server returns in its paged-results control.
		/// </summary>
		private byte[] pageCookie = ByteDefaults.ekh;
		private BerEncoder pagingControl = new BerEncoder();
		private byte[] extendedRequestName = ByteDefaults.ekh;
		private byte[] extendedRequestValue = ByteDefaults.ekh;
		private bool ignoreUnidentifiedPackets = false;
		/// <summary>
		/// The OID and value lists are parallel: entry i of each list describes the same control.
		/// </summary>
		private HeaderCollection responseControlOids = new HeaderCollection();
		private HeaderCollection responseControlValues = new HeaderCollection();
		private HeaderCollection requestControlOids = new HeaderCollection();
		private HeaderCollection requestControlValues = new HeaderCollection();
		private bool friendlyGuid = false;
		private bool friendlySid = false;
		private bool suppressEntryEvents = false;
		/// <summary>
		/// Filters and base DNs that can be set and read through SetOption. They survive Reset.
		/// </summary>
		private string listGroupsFilter = "objectclass=group";
		private string listGroupMembersFilter = "objectclass=user";
		private string listComputersFilter = "objectclass=computer";
		private string usersDn = "";
		private string computersDn = "";
		private LdapListener listener = null;
		private bool useDefaultDc = false;
		/// <summary>
		/// OIDs held as bytes. They are compared byte for byte with the names of received controls
		/// and extended responses, and are sent as the names of outgoing controls.
		/// </summary>
		private static byte[] PagedResultsOid = ArrayUtilities.iQ("1.2.840.113556.1.4.319");
		private static byte[] ServerSortOid = ArrayUtilities.iQ("1.2.840.113556.1.4.473");
		private static byte[] StartTlsOid = ArrayUtilities.iQ("1.3.6.1.4.1.1466.20037");
		#endregion

		/// <summary>
		/// The owner becomes the event listener only when it is an LdapListener. Reset then puts
		/// every protocol field into its starting state.
		/// </summary>
		public LdapConnection(object owner, object context) : base(owner, context)
		{
			if (owner is LdapListener)
			{
				this.listener = (LdapListener) owner;
			}
			this.Reset();
		}

		public override void ResetConnection()
		{
			this.Reset();
		}

		/// <summary>
		/// Restores per-request and session state. Filters, base DNs, suppressEntryEvents and the
		/// listener are left as they are. The port is set to 389, the standard LDAP port.
		/// </summary>
		private void Reset()
		{
			this.startTlsState = 0;
			this.saslToken = null;
			this.digestAuth = null;
			this.protocolVersion = 3;
			this.operation = 0;
			this.abandonMessageId = 0;
			this.messageId = 1;
			this.maxAttributes = -1;
			this.attributes = new HeaderCollection();
			this.pagedAttributeNames = new HeaderCollection();
			this.referrals = new HeaderCollection();
			this.reportReferralEntries = false;
			this.continuingPagedSearch = false;
			this.dn = "";
			this.newRdn = "";
			this.deleteOldRdn = true;
			this.newSuperior = "";
			this.password = "";
			this.resultCode = 0;
			this.resultDescription = "";
			this.matchedDn = "";
			this.sizeLimit = 0;
			this.searchFilter = "";
			this.retrieveValues = true;
			this.searchScope = 2;
			this.derefAliases = 0;
			this.timeLimit = 0;
			this.receiveBuffer = new BerEncoder(ByteDefaults.ekh);
			this.sortControlText = "";
			this.sortControl = new BerEncoder();
			this.pageSize = 0;
			this.pageCookie = ByteDefaults.ekh;
			this.pagingControl = new BerEncoder();
			this.extendedRequestName = ByteDefaults.ekh;
			this.extendedRequestValue = ByteDefaults.ekh;
			this.ignoreUnidentifiedPackets = false;
			this.responseControlOids = new HeaderCollection();
			this.responseControlValues = new HeaderCollection();
			this.requestControlOids = new HeaderCollection();
			this.requestControlValues = new HeaderCollection();
			this.friendlyGuid = false;
			this.friendlySid = false;
			this.useDefaultDc = false;
			// A PgpException from gB is swallowed so that the remaining defaults are still
			// applied.
			try
			{
				this.gB(389);
			}
			catch (PgpException)
			{
			}
			SS(60);
			this.K = 389;
		}

		public override void AttachListener(object target)
		{
			if (target is LdapListener)
			{
				this.listener = (LdapListener) target;
			}
			base.AttachListener(target);
		}

		/// <summary>
		/// Scans attributes in order and compares each entry's e() with name through string Equals.
		/// The first match is decoded with DecodeText. When nothing matches the result is an empty
		/// string, so a missing attribute and an empty value look the same to the caller.
		/// </summary>
		public string GetAttributeValue(string name)
		{
			int i;
			for (i = 0; i < this.attributes.Count; i++)
			{
				if (((LdapAttribute) this.attributes[i]).e().Equals(name))
				{
					return this.DecodeText(this.GetAttributeBytes((LdapAttribute) attributes[i], false));
				}
			}
			return "";
		}

		public int GetProtocolVersion()
		{
			return this.protocolVersion;
		}

		/// <summary>
		/// Each recognised option name has two modes. When option.X() is true the branch returns
		/// the current value as text. Otherwise it stores the new value and falls through to the
		/// final empty return. Unrecognised names go to base.SetOption.
		/// </summary>
		protected internal override string SetOption(ConfigReader option)
		{
			if (option.a("IgnoreUnidentifiedPackets"))
			{
				if (option.X())
				{
					return string.Concat(this.ignoreUnidentifiedPackets);
				}
				this.ignoreUnidentifiedPackets = option.a();
			}
			else
			{
				if (option.a("RequestControls"))
				{
					if (!option.X())
					{
						// Parsing replaces the whole request control list, because
						// ParseControlsList empties both collections first.
						this.ParseControlsList(option.o(), this.requestControlOids, this.requestControlValues);
					}
					else
					{
						return this.FormatControls(this.requestControlOids, this.requestControlValues);
					}
				}
				else
				{
					if (option.a("ResponseControls"))
					{
						if (!option.X())
						{
							this.ParseControlsList(option.o(), this.responseControlOids, this.responseControlValues);
						}
						else
						{
							return this.FormatControls(this.responseControlOids, this.responseControlValues);
						}
					}
					else
					{
						if (option.a("MaxAttributes"))
						{
							if (!option.X())
							{
								this.maxAttributes = option.e();
							}
							else
							{
								return string.Concat(this.maxAttributes);
							}
						}
						else
						{
							if (option.a("AuthMechanism") || option.a("AuthScheme"))
							{
								if (!option.X())
								{
									// Goes through SetVersion, so values outside the accepted set
									// are turned into 0 (simple bind).
									this.SetVersion(option.e());
								}
								else
								{
									return string.Concat(this.LK());
								}
							}
							else
							{
								if (option.a("FriendlyGUID"))
								{
									if (!option.X())
									{
										this.SetFriendlyGuid(option.a());
									}
									else
									{
										return string.Concat(this.GetFriendlyGuid());
									}
								}
								else
								{
									if (option.a("FriendlySID"))
									{
										if (!option.X())
										{
											this.SetFriendlySid(option.a());
										}
										else
										{
											return string.Concat(this.GetFriendlySid());
										}
									}
									else
									{
										if (option.a("ListGroupsFilter"))
										{
											if (!option.X())
											{
												this.listGroupsFilter = option.m();
											}
											else
											{
												return this.listGroupsFilter;
											}
										}
										else
										{
											if (option.a("ListGroupMembersFilter"))
											{
												if (!option.X())
												{
													this.listGroupMembersFilter = option.m();
												}
												else
												{
													return this.listGroupMembersFilter;
												}
											}
											else
											{
												if (option.a("ListComputersFilter"))
												{
													if (!option.X())
													{
														this.listComputersFilter = option.m();
													}
													else
													{
														return this.listComputersFilter;
													}
												}
												else
												{
													if (option.a("UsersDN"))
													{
														if (!option.X())
														{
															this.usersDn = option.o();
														}
														else
														{
															return this.usersDn;
														}
													}
													else
													{
														if (option.a("ComputersDN"))
														{
															if (!option.X())
															{
																this.computersDn = option.o();
															}
															else
															{
																return this.computersDn;
															}
														}
														else
														{
															// DomainController is read-only here and is
															// recognised only when ByteDefaults.a() is true. A
															// write request for it falls through to the
															// UseDefaultDC test and from there to
															// base.SetOption.
															if (ByteDefaults.a() && option.a("DomainController") && option.X())
															{
																return DomainLocator.G(null);
															}
															if (ByteDefaults.a() && option.a("UseDefaultDC"))
															{
																if (!option.X())
																{
																	this.useDefaultDc = option.a();
																}
																else
																{
																	return string.Concat(this.useDefaultDc);
																}
															}
															else
															{
																return base.SetOption(option);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// After the base handler runs, passes an empty array to ProcessIncoming when po() is true.
		/// This decodes any messages that were already buffered without adding new bytes.
		/// </summary>
		public override void OnStateChanged(bool connected)
		{
			base.OnStateChanged(connected);
			if (this.po())
			{
				this.ProcessIncoming(ByteDefaults.ekh, false);
			}
		}

		/// <summary>
		/// When UseDefaultDC is on and no server is set, first connects to the address from
		/// DomainLocator.G. If V equals 2 after the base call, it sends an extended request named
		/// by StartTlsOid with no value. It then waits until ProcessIncoming sets startTlsState to
		/// 2.
		/// </summary>
		internal override void NegotiateStartTls()
		{
			if (this.useDefaultDc && string.IsNullOrEmpty(this.GetServerAddress()))
			{
				this.ConnectTo(DomainLocator.G(null));
			}
			base.NegotiateStartTls();
			if (this.V == 2)
			{
				this.extendedRequestName = StartTlsOid;
				this.extendedRequestValue = ByteDefaults.ekh;
				this.startTlsState = 1;
				this.OnStateChanged(true);
				try
				{
					this.ExecuteRequest(10);
				}
				catch (PgpException ex)
				{
					// Error 336 from the send is rethrown with a fixed message. Any other
					// PgpException passes through unchanged.
					if (ex.y() == 336)
					{
						throw new PgpException(336, "Explicit SSL Failed. Protocol Error.");
					}
					throw ex;
				}
				// Each pass calls tI while tS returns true. A false tS before the server accepts
				// is reported as a protocol error.
				while (this.startTlsState == 1)
				{
					if (!this.tS())
					{
						throw new PgpException(336, "Explicit SSL Failed. Protocol Error.");
					}
					this.tI();
				}
			}
		}

		internal override void ResetPendingState()
		{
			base.ResetPendingState();
			this.enu = 0;
		}

		/// <summary>
		/// Creates a PendingRequest only when Q is non-zero. Its id equals the id SendRequest is
		/// about to use, because SendRequest reads messageId before incrementing it. With G null,
		/// SendRequest returns as soon as the packet is written.
		/// </summary>
		private void ExecuteRequest(int operationType)
		{
			if (this.Q != 0L)
			{
				G = new PendingRequest(this.messageId);
			}
			else
			{
				G = null;
			}
			this.SendRequest(operationType, this.G);
		}

		/// <summary>
		/// Builds one message in this order: the id, the operation body for operationType, and
		/// then, when present, a controls block. It clears the response controls left from the
		/// previous exchange, writes the packet, and logs it through OnRdnResult with direction 0.
		/// It waits only when a pending request was given and the operation is not unbind.
		/// </summary>
		private void SendRequest(int operationType, PendingRequest pending)
		{
			TextBuffer log = new TextBuffer();
			this.responseControlOids.i(0);
			this.responseControlValues.i(0);
			BerEncoder message = new BerEncoder();
			BerEncoder request = new BerEncoder();
			BerEncoder list = new BerEncoder();
			string mechanism = null;
			LdapFilter filter = null;
			// The id is captured before the increment, so messageId - 1 in the log lines below
			// equals id.
			int id = this.messageId;
			this.messageId = id + 1;
			message.z(id);

			switch (operationType)
			{
				case 1:
				{
					this.AppendOperation("bindRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					request.z(this.protocolVersion);
					request.G(this.EncodeText(this.dn));
					// LK() 0 means a simple bind. The password goes under tag 128, the
					// simple-credentials choice.
					if (this.LK() == 0)
					{
						this.AppendParameter("simple", (string) null, log);
						request.m(this.EncodeText(this.password), 128);
					}
					else
					{
						BerEncoder credentials = new BerEncoder();
						// Maps the mechanism code to a SASL name: 1 is DIGEST-MD5, 2, 3 and 6 are
						// GSS-SPNEGO, and 7 is EXTERNAL. SetVersion lets only 0 to 3, 6 and 7
						// through, so on that path every non-zero code matches a case here.
						switch (this.LK())
						{
							case 1:
								mechanism = "DIGEST-MD5";
								this.AppendParameter("sasl DIGEST-MD5", (string) null, log);
								break;
							case 2:
							case 3:
							case 6:
								mechanism = "GSS-SPNEGO";
								this.AppendParameter("sasl GSS-SPNEGO", (string) null, log);
								break;
							case 7:
								mechanism = "EXTERNAL";
								this.saslToken = ByteDefaults.ekh;
								this.AppendParameter("sasl EXTERNAL", (string) null, log);
								break;
						}
						credentials.G(this.EncodeText(mechanism));
						// A null token sends the mechanism alone, as in a first SASL step.
						// Otherwise the stored token follows the mechanism and is logged as hex.
						if (this.saslToken != null)
						{
							credentials.G(this.saslToken);
							this.AppendParameter("saslToken", this.ToHexString(this.saslToken), log);
						}
						request.h(credentials.oh(), 163);
					}
					request.o(96);
					break;
				}
				case 2:
				{
					this.AppendOperation("unbindRequest", this.messageId - 1, log);
					// An unbind has no body. SendRequest returns right after sending it, because
					// no response is expected.
					request.DT(66);
					break;
				}
				case 3:
				{
					this.AppendOperation("searchRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					request.G(this.EncodeText(this.dn));
					// Search fields follow the protocol order: base DN, scope, alias
					// dereferencing, size limit, time limit, types-only flag, filter, and
					// attribute list.
					request.DD(this.searchScope);
					request.DD(this.derefAliases);
					request.z(this.sizeLimit);
					request.z(this.timeLimit);
					request.DB(!this.retrieveValues);
					byte[] filterBytes = this.EncodeText(this.searchFilter);
					// LdapFilter parses the filter text from its encoded bytes. A sizeLimit or
					// timeLimit of 0 leaves the limit to the server.
					filter = new LdapFilter(filterBytes, 0);
					request.Dh(filter.B());
					this.AppendParameter("filter", this.searchFilter, log);
					// A follow-up page reuses pagedAttributeNames instead of attributes, which by
					// now holds the values of the last received entry.
					if (this.continuingPagedSearch)
					{
						this.AppendParameter("size", string.Concat(this.pageSize), log);
						this.AppendParameter("pageCookie", this.ToHexString(this.pageCookie), log);
						for (int i = 0; i < this.pagedAttributeNames.Count; i++)
						{
							list.G(this.EncodeText((string) this.pagedAttributeNames[i]));
						}
					}
					else
					{
						for (int i = 0; i < this.GetAttributeCount(); i++)
						{
							list.G(this.EncodeText(this.GetAttribute(i).e()));
						}
						// On the first request of a paged search, records the requested attribute
						// names for the follow-up pages.
						if (this.pageSize > 0)
						{
							this.AppendParameter("size", string.Concat(this.pageSize), log);
							this.pagedAttributeNames.Clear();
							for (int i = 0; i < this.GetAttributeCount(); i++)
							{
								this.pagedAttributeNames.Add((object) this.GetAttribute(i).e());
							}
						}
					}
					list.@or();
					request.Dh(list);
					request.o(99);
					break;
				}
				case 4:
				{
					this.AppendOperation("modifyRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					request.G(this.EncodeText(this.dn));
					// Modify passes true, so each attribute is wrapped together with its
					// modification code.
					request.Dh(this.EncodeAttributeList(true));
					request.o(102);
					break;
				}
				case 5:
				{
					this.AppendOperation("modifyRDNRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					this.AppendParameter("newRDN", this.newRdn, log);
					request.G(this.EncodeText(this.dn));
					request.G(this.EncodeText(this.newRdn));
					request.DB(this.deleteOldRdn);
					// newSuperior is sent under tag 128 only when it is set. An empty value keeps
					// the entry under its current parent.
					if (this.newSuperior.Length != 0)
					{
						request.m(this.EncodeText(this.newSuperior), 128);
					}
					request.o(108);
					break;
				}
				case 6:
				{
					this.AppendOperation("addRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					request.G(this.EncodeText(this.dn));
					request.Dh(this.EncodeAttributeList(false));
					request.o(104);
					break;
				}
				case 7:
				{
					this.AppendOperation("delRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					// A delete request body is the DN itself under tag 74, with no surrounding
					// sequence.
					request.m(this.EncodeText(this.dn), 74);
					break;
				}
				case 8:
				{
					this.AppendOperation("compareDNRequest", this.messageId - 1, log);
					this.AppendParameter((string) null, this.dn, log);
					// Compares only the first attribute: its name and its raw value.
					// GetAttribute(0) throws error 202 when attributes is empty.
					list.G(this.EncodeText(this.GetAttribute(0).e()));
					list.G(this.GetAttributeBytes(this.GetAttribute(0), true));
					list.@or();
					request.G(this.EncodeText(this.dn));
					request.Dh(list);
					request.o(110);
					break;
				}
				case 9:
				{
					this.AppendOperation("abandonRequest", this.messageId - 1, log);
					this.AppendParameter("abandonMessageId", string.Concat(this.abandonMessageId), log);
					// Abandon sends only the id of the operation to cancel, under tag 80.
					request.s(this.abandonMessageId, 80);
					break;
				}
				case 10:
				{
					this.AppendOperation("extendedReq", this.messageId - 1, log);
					request.o(119);
					request.m(this.extendedRequestName, 128);
					// The request value is sent under tag 129 only when non-empty. For StartTLS it
					// is empty, so only the name under tag 128 is sent.
					if ((this.extendedRequestValue != null) && (this.extendedRequestValue.Length > 0))
					{
						request.m(this.extendedRequestValue, 129);
					}
					break;
				}
			}
			message.Dh(request);
			BerEncoder controls = null;
			// Paging and sort controls are added only to searches, and only when at least one of
			// them has content.
			if ((operationType == 3) && ((this.pagingControl.D() != 0) || (this.sortControl.D() != 0)))
			{
				controls = new BerEncoder();
				controls.Dh(this.pagingControl);
				controls.Dh(this.sortControl);
			}
			if (this.requestControlOids.Count > 0)
			{
				if (controls == null)
				{
					controls = new BerEncoder();
				}
				// Each user-supplied control is sent with criticality false, and its value is
				// omitted when the array is empty.
				for (int i = 0; i < this.requestControlOids.Count; i++)
				{
					BerEncoder control = new BerEncoder();
					control.G((byte[]) this.requestControlOids[i]);
					control.DB(false);
					byte[] controlValue = (byte[]) this.requestControlValues[i];
					if (controlValue.Length > 0)
					{
						control.G(controlValue);
					}
					control.@or();
					controls.Dh(control);
				}
			}
			if (controls != null)
			{
				// Tag 160 marks the optional controls field that follows the operation in an LDAP
				// message.
				controls.o(160);
				message.Dh(controls);
			}
			message.@or();
			byte[] packet = message.oh();
			this.h(packet);
			// A bind passes an empty dump, so the packet holding the password or token bytes does
			// not reach the listener.
			this.OnRdnResult(0, log.e(), operationType == 1 ? "" : this.FormatHexDump(packet));
			if ((operationType == 2) || (pending == null))
			{
				return;
			}
			// Reads incoming data through tS and tI until ProcessIncoming marks this request done.
			// If tS fails first, the wait ends with a protocol error.
			while (pending.T() != true)
			{
				if (this.tS() != true)
				{
					throw new PgpException(336, "Protocol error.");
				}
				this.tI();
			}
		}

		/// <summary>
		/// Produces a classic hex dump. Each row holds an offset, 16 byte columns, and a text
		/// column in which bytes outside 32 to 126 appear as '.'. The length is rounded up to a
		/// multiple of 16. For example, 20 bytes become 32 slots: the second row shows 4 bytes
		/// followed by 12 blank columns. Rows are separated by CRLF.
		/// </summary>
		private string FormatHexDump(byte[] data)
		{
			ModeListBuilder dump = new ModeListBuilder();
			ModeListBuilder text = new ModeListBuilder();
			int length = data.Length;
			int padded = length % 16 == 0 ? length : length + (16 - length % 16);
			for (int offset = 0; offset < padded; )
			{
				if (offset > 0)
				{
					dump.qpR("\r\n");
				}
				dump.qpR(ArrayUtilities.v(offset, 4, true));
				dump.qpR("  ");
				text.X(0);
				for (int column = 0; column < 16; offset++, column++)
				{
					char printable;
					if (offset < length)
					{
						dump.qpR(ArrayUtilities.v(data[offset], 1, true));
						printable = (char) ((((data[offset] >= 32) && (data[offset] <= 126)) ? data[offset] : 46));
					}
					else
					{
						dump.qpR("  ");
						printable = ' ';
					}
					dump.qpR(' ');
					text.qpR(printable);
				}
				dump.qpR("  ").qpR(text.j());
			}
			return dump.j();
		}

		/// <summary>
		/// Used only for log text. It gives the protocol name of the code with the number in
		/// brackets, for example 49 gives "invalidCredentials(49)". Codes not listed give
		/// "unknown(n)".
		/// </summary>
		private string GetResultCodeName(int code)
		{
			switch (code)
			{
				case 0:
				{
					return string.Concat("success(", code, ")");
				}
				case 1:
				{
					return string.Concat("operationsError(", code, ")");
				}
				case 2:
				{
					return string.Concat("protocolError(", code, ")");
				}
				case 3:
				{
					return string.Concat("timeLimitExceeded(", code, ")");
				}
				case 4:
				{
					return string.Concat("sizeLimitExceeded(", code, ")");
				}
				case 5:
				{
					return string.Concat("compareFalse(", code, ")");
				}
				case 6:
				{
					return string.Concat("compareTrue(", code, ")");
				}
				case 7:
				{
					return string.Concat("authMethodNotSupported(", code, ")");
				}
				case 8:
				{
					return string.Concat("strongerAuthRequired(", code, ")");
				}
				case 10:
				{
					return string.Concat("referral(", code, ")");
				}
				case 11:
				{
					return string.Concat("adminLimitExceeded(", code, ")");
				}
				case 12:
				{
					return string.Concat("unavailableCriticalExtension(", code, ")");
				}
				case 13:
				{
					return string.Concat("confidentialityRequired(", code, ")");
				}
				case 14:
				{
					return string.Concat("saslBindInProgress(", code, ")");
				}
				case 16:
				{
					return string.Concat("noSuchAttribute(", code, ")");
				}
				case 17:
				{
					return string.Concat("undefinedAttributeType(", code, ")");
				}
				case 18:
				{
					return string.Concat("inappropriateMatching(", code, ")");
				}
				case 19:
				{
					return string.Concat("constraintViolation(", code, ")");
				}
				case 20:
				{
					return string.Concat("attributeOrValueExists(", code, ")");
				}
				case 21:
				{
					return string.Concat("invalidAttributeSyntax(", code, ")");
				}
				case 32:
				{
					return string.Concat("noSuchObject(", code, ")");
				}
				case 33:
				{
					return string.Concat("aliasProblem(", code, ")");
				}
				case 34:
				{
					return string.Concat("invalidDNSyntax(", code, ")");
				}
				case 36:
				{
					return string.Concat("aliasDereferencingProblem(", code, ")");
				}
				case 48:
				{
					return string.Concat("inappropriateAuthentication(", code, ")");
				}
				case 49:
				{
					return string.Concat("invalidCredentials(", code, ")");
				}
				case 50:
				{
					return string.Concat("insufficientAccessRights(", code, ")");
				}
				case 51:
				{
					return string.Concat("busy(", code, ")");
				}
				case 52:
				{
					return string.Concat("unavailable(", code, ")");
				}
				case 53:
				{
					return string.Concat("unwillingToPerform(", code, ")");
				}
				case 54:
				{
					return string.Concat("loopDetect(", code, ")");
				}
				case 64:
				{
					return string.Concat("namingViolation(", code, ")");
				}
				case 65:
				{
					return string.Concat("objectClassViolation(", code, ")");
				}
				case 66:
				{
					return string.Concat("notAllowedOnNonLeaf(", code, ")");
				}
				case 67:
				{
					return string.Concat("notAllowedOnRDN(", code, ")");
				}
				case 68:
				{
					return string.Concat("entryAlreadyExists(", code, ")");
				}
				case 69:
				{
					return string.Concat("objectClassModsProhibited(", code, ")");
				}
				case 71:
				{
					return string.Concat("affectsMultipleDSAs(", code, ")");
				}
				case 80:
				{
					return string.Concat("other(", code, ")");
				}
				default:
				{
					return string.Concat("unknown(", code, ")");
				}
			}
		}

		/// <summary>
		/// Log helper that renders a token or cookie through DataTransform settings 8 and 2.
		/// </summary>
		private string ToHexString(byte[] data)
		{
			DataTransform transform = new DataTransform(null, new object());
			transform.T(data);
			transform.w(8);
			transform.De(2);
			return ArrayUtilities.ip(transform.h());
		}

		/// <summary>
		/// Starts a log line as name(id), for example "searchRequest(3)".
		/// </summary>
		private void AppendOperation(string name, int id, TextBuffer log)
		{
			log.w(string.Concat(name, "(", id, ")"));
		}

		/// <summary>
		/// Depending on ArrayUtilities.iV for each argument, writes nothing, only the quoted value,
		/// only the name, or name="value". For example, ("filter", "(cn=*)") gives filter="(cn=*)"
		/// when neither argument matches iV.
		/// </summary>
		private void AppendParameter(string name, string value, TextBuffer log)
		{
			if (ArrayUtilities.iV(name) && ArrayUtilities.iV(value))
			{
				return;
			}
			if (ArrayUtilities.iV(name) && !ArrayUtilities.iV(value))
			{
				log.w(" \"" + value + "\"");
				return;
			}
			if (!ArrayUtilities.iV(name) && ArrayUtilities.iV(value))
			{
				log.w(" " + name);
				return;
			}
			log.w(string.Concat(" ", name, "=\"", value, "\""));
		}

		/// <summary>
		/// Groups consecutive LdapAttribute entries. An entry with a non-empty e() starts a new
		/// attribute, and entries with an empty e() add values to it. The loop runs once past the
		/// end to flush the last group. For example, e() values "mail", "", "cn" give mail with two
		/// values and cn with one. With forModify, each group is wrapped together with the m() code
		/// of its first entry under tag 10.
		/// </summary>
		private BerEncoder EncodeAttributeList(bool forModify)
		{
			BerEncoder result = new BerEncoder();
			BerEncoder attribute = null;
			BerEncoder values = null;
			int modification = -1;
			for (int i = 0; i <= this.GetAttributeCount(); i++)
			{
				if ((i == this.GetAttributeCount()) || (this.GetAttribute(i).e().Length != 0))
				{
					// values is null only before the first group starts, so nothing is flushed on
					// the first pass.
					if (values != null)
					{
						values.oF();
						attribute.Dh(values);
						attribute.@or();
						if (modification != -1)
						{
							BerEncoder change = new BerEncoder();
							change.s(modification, 10);
							change.Dh(attribute);
							change.@or();
							result.Dh(change);
						}
						else
						{
							result.Dh(attribute);
						}
					}
					attribute = new BerEncoder();
					values = new BerEncoder();
					if (i < this.GetAttributeCount())
					{
						attribute.G(this.EncodeText(this.GetAttribute(i).e()));
						modification = forModify ? this.GetAttribute(i).m() : -1;
					}
				}
				if (i < this.GetAttributeCount())
				{
					byte[] valueBytes = this.GetAttributeBytes(this.GetAttribute(i), true);
					// When operation is 4 and the modification code is 1, empty values are left
					// out. In LDAP, 1 is the delete code, and a delete with no values removes the
					// whole attribute.
					if ((this.operation != 4) || (modification != 1) || ((valueBytes != null) && (valueBytes.Length > 0)))
					{
						values.G(valueBytes);
					}
				}
			}
			result.@or();
			return result;
		}

		/// <summary>
		/// Replaces attributes with the data of one received entry. The loop ends when r(i, 447)
		/// returns null. The first value of each attribute is stored with its name and later values
		/// with an empty name. An attribute with no values keeps an empty first value, because the
		/// failed read is caught. The maxAttributes cap is checked before every add, so with a cap
		/// of 3, an attribute with 5 values keeps only 3 of them.
		/// </summary>
		private void ParseAttributes(BerEncoder entryAttributes)
		{
			this.attributes = new HeaderCollection();
			BerEncoder attribute;
			for (int i = 0; true; i++)
			{
				attribute = entryAttributes.r(i, 447);
				if (attribute == null)
				{
					break;
				}
				BerEncoder values = attribute.a(1);
				byte[] firstValue = ByteDefaults.ekh;
				try
				{
					firstValue = values.h(0);
				}
				catch (PgpException)
				{
				}
				if ((this.maxAttributes == -1) || (this.attributes.Count < this.maxAttributes))
				{
					this.attributes.Add((object) new LdapAttribute(this, this.DecodeText(attribute.h(0)), firstValue, 0));
				}
				byte[] nextValue;
				for (int j = 1; (nextValue = values.Q(j++, 447)) != null; )
				{
					if ((this.maxAttributes == -1) || (this.attributes.Count < this.maxAttributes))
					{
						this.attributes.Add((object) new LdapAttribute(this, "", nextValue, 0));
					}
				}
			}
		}

		public LdapAttribute GetAttribute(int index)
		{
			this.CheckAttributeIndex(index);
			LdapAttribute attribute = (LdapAttribute) this.attributes[index];
			return attribute;
		}

		/// <summary>
		/// Throws error 202 for any index outside 0 to Count - 1, including every index when the
		/// list is empty.
		/// </summary>
		internal void CheckAttributeIndex(int index)
		{
			if ((index < 0) || (index >= this.attributes.Count))
			{
				throw new PgpException(202, "Invalid LDAPAttributeIndex.");
			}
		}

		public int GetAttributeCount()
		{
			int count = this.attributes.Count;
			return count;
		}

		/// <summary>
		/// The same dn field is the target of every operation, not just bind. Null is stored as an
		/// empty string.
		/// </summary>
		public void SetBindDn(string bindDn)
		{
			this.dn = (bindDn != null) ? bindDn : "";
		}

		/// <summary>
		/// Accepts 0 to 3, 6 and 7. Any other value becomes 0, for example 5 becomes 0 and -1
		/// becomes 0.
		/// </summary>
		public override void SetVersion(int mechanism)
		{
			if ((mechanism != 6) && (mechanism != 7) && ((mechanism < 0) || (mechanism >= 4)))
			{
				mechanism = 0;
			}
			base.SetVersion(mechanism);
		}

		/// <summary>
		/// Matches the EncodeText and DecodeText switch: protocol version 3 or higher reports
		/// UTF-8, and lower versions report F.k().
		/// </summary>
		public override string GetEncoding()
		{
			if (this.protocolVersion >= 3)
			{
				return "UTF-8";
			}
			else
			{
				return this.F.k();
			}
		}

		public void SetSizeLimit(int limit)
		{
			this.sizeLimit = limit;
		}

		public void SetAttributesOnly(bool flag)
		{
			this.retrieveValues = !flag;
		}

		public void SetSearchScope(int scope)
		{
			this.searchScope = scope;
		}

		public void SetDerefAliases(int mode)
		{
			this.derefAliases = mode;
		}

		public void SetTimeLimit(int limit)
		{
			this.timeLimit = limit;
		}

		public string GetServerAddress()
		{
			string address = this.tM();
			return address;
		}

		public void ConnectTo(string server)
		{
			this.HC(server);
		}

		/// <summary>
		/// Reads tokens as an OID followed by an optional value. The value bytes pass through a
		/// DataTransform with settings 8 and 1. An OID with no token after it gets an empty value.
		/// Both lists are emptied first, so each call replaces the previous set.
		/// </summary>
		public void ParseControlsList(string text, HeaderCollection oids, HeaderCollection values)
		{
			StringTokenizer tokens = new StringTokenizer(text);
			DataTransform transform = new DataTransform(null, ekt);
			transform.w(8);
			oids.i(0);
			values.i(0);
			while (tokens.i())
			{
				string oid = tokens.e();
				byte[] controlValue = ByteDefaults.ekh;
				if (tokens.i())
				{
					transform.h(ArrayUtilities.iQ(tokens.e()));
					transform.De(1);
					controlValue = transform.s();
				}
				oids.Add((object) ArrayUtilities.iQ(oid));
				values.Add((object) controlValue);
			}
		}

		/// <summary>
		/// Writes "oid value" pairs separated by spaces, using "-" when a value encodes to nothing.
		/// This is the text SetOption returns when the control options are read.
		/// </summary>
		public string FormatControls(HeaderCollection oids, HeaderCollection values)
		{
			ModeListBuilder text = new ModeListBuilder();
			DataTransform transform = new DataTransform(null, ekt);
			transform.w(8);
			
			for (int i = 0; i < oids.Count; i++)
			{
				if (i > 0)
				{
					text.qpR(' ');
				}
				transform.T((byte[]) values[i]);
				transform.De(2);
				text.qpR(ArrayUtilities.ip((byte[]) oids[i]));
				text.qpR(' ');
				byte[] encoded = transform.h();
				string hex = encoded.Length > 0 ? ArrayUtilities.ip(encoded) : "-";
				text.qpR(hex);
			}
			string result;
			result = text.j();
			return result;
		}

		/// <summary>
		/// Each token names one sort key. A leading '-' requests reverse order, and "/rule" appends
		/// a matching rule. For example, "-cn/caseIgnoreMatch sn" gives cn reversed with rule
		/// caseIgnoreMatch, then sn ascending. Empty text leaves sortControl empty, so searches
		/// omit it.
		/// </summary>
		public void EncodeControls(string sortText)
		{
			this.sortControl = new BerEncoder();
			this.sortControlText = ArrayUtilities.w(sortText);

			if (this.sortControlText.Length == 0)
			{
				return;
			}
			StringTokenizer tokens = new StringTokenizer(ArrayUtilities.w(this.sortControlText));
			BerEncoder keys = new BerEncoder();
			while (tokens.i())
			{
				string matchingRule = null;
				string attribute = tokens.e();
				bool reverse = attribute.StartsWith("-", StringComparison.Ordinal);
				if (reverse)
				{
					attribute = ArrayUtilities.Vk(attribute, 1);
				}
				int slash = attribute.IndexOf("/", StringComparison.Ordinal);
				if (slash != -1)
				{
					matchingRule = ArrayUtilities.Vk(attribute, slash + 1);
					attribute = ArrayUtilities.k(attribute, 0, slash);
				}
				BerEncoder key;
				key = new BerEncoder();
				key.G(this.F.j(attribute));
				if (matchingRule != null)
				{
					// The matching rule goes under tag 128 only when given. The reverse flag is
					// always written under tag 129.
					key.m(this.F.j(matchingRule), 128);
				}
				key.y(reverse, 129);
				key.@or();
				keys.Dh(key);
			}
			keys.@or();
			// The control is built as the sort OID, criticality false, and the encoded key list as
			// its value.
			this.sortControl.G(ServerSortOid);
			this.sortControl.DB(false);
			this.sortControl.G(keys.oh());
			this.sortControl.@or();
		}

		/// <summary>
		/// A pageSize of 0 leaves the control empty, so searches are not paged. Otherwise the value
		/// pairs the page size with the current pageCookie. For this reason it is rebuilt after
		/// every cookie change.
		/// </summary>
		internal void EncodePagingControl()
		{
			this.pagingControl = new BerEncoder();
			if (this.pageSize == 0)
			{
				return;
			}
			BerEncoder paging;
			paging = new BerEncoder();
			paging.z(this.pageSize);
			paging.G(this.pageCookie);
			paging.@or();
			this.pagingControl.G(PagedResultsOid);
			this.pagingControl.DB(false);
			this.pagingControl.G(paging.oh());
			this.pagingControl.@or();
		}

		public void SetPageSize(int size)
		{
			// Clearing the cookie makes the next search start again from the first page.
			this.pageSize = size;
			this.pageCookie = ByteDefaults.ekh;
			this.EncodePagingControl();
		}

		/// <summary>
		/// Fills in the result description when the server's diagnostic message is empty. Codes not
		/// listed give an empty string.
		/// </summary>
		internal static string GetResultDescription(int code)
		{
			switch (code)
			{
				case 0:
				{
					return "[ok]";
				}
				case 1:
				{
					return "[operations error]";
				}
				case 2:
				{
					return "[protocol error]";
				}
				case 3:
				{
					return "[time limit exceeded]";
				}
				case 4:
				{
					return "[size limit exceeded]";
				}
				case 5:
				{
					return "[false]";
				}
				case 6:
				{
					return "[true]";
				}
				case 7:
				{
					return "[auth method not supported]";
				}
				case 8:
				{
					return "[strong auth required]";
				}
				case 16:
				{
					return "[no such attribute]";
				}
				case 17:
				{
					return "[undefined attribute type]";
				}
				case 18:
				{
					return "[inappropriate matching]";
				}
				case 19:
				{
					return "[constraint violation]";
				}
				case 20:
				{
					return "[attribute or value exists]";
				}
				case 21:
				{
					return "[invalid attribute syntax]";
				}
				case 32:
				{
					return "[no such object]";
				}
				case 33:
				{
					return "[alias problem]";
				}
				case 34:
				{
					return "[invalid dn syntax]";
				}
				case 35:
				{
					return "[is leaf]";
				}
				case 36:
				{
					return "[alias dereferencing problem]";
				}
				case 48:
				{
					return "[inappropriate authentication]";
				}
				case 49:
				{
					return "[invalid credentials]";
				}
				case 50:
				{
					return "[insufficient access rights]";
				}
				case 51:
				{
					return "[busy]";
				}
				case 52:
				{
					return "[unavailable]";
				}
				case 53:
				{
					return "[unwilling to perform]";
				}
				case 54:
				{
					return "[loop detect]";
				}
				case 64:
				{
					return "[naming violation]";
				}
				case 65:
				{
					return "[object class violation]";
				}
				case 66:
				{
					return "[not allowed on non leaf]";
				}
				case 67:
				{
					return "[not allowed on rdn]";
				}
				case 68:
				{
					return "[entry already exists]";
				}
				case 69:
				{
					return "[object class mods prohibited]";
				}
				case 80:
				{
					return "[other]";
				}
				default:
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Walks the controls until reading index i throws. Each control is an OID, an optional
		/// criticality flag (element tag 1, which is skipped), and an optional value. When paging
		/// is active, a paged-results control only updates pageCookie and is kept out of the
		/// response lists. A failure inside one control is ignored.
		/// </summary>
		internal void ReadResponseControls(BerEncoder controls)
		{
			BerEncoder control, element = null;
			byte[] oid, controlValue;
			for (int i = 0; true; i++)
			{
				try
				{
					control = controls.a(i);
					oid = control.h(0);
					int position = 1;
					try
					{
						element = control.a(position);
					}
					catch (PgpException)
					{
					}
					if ((element != null) && (element.D() == 1))
					{
						try
						{
							element = control.a(++position);
						}
						catch (PgpException)
						{
						}
					}
					// A value exists only when an element follows the OID and criticality flag.
					// Otherwise an empty array is stored.
					controlValue = (element != null) ? control.h(position) : ByteDefaults.ekh;
				}
				catch (PgpException)
				{
					return;
				}
				try
				{
					if (ResultBuffer.k(oid, PagedResultsOid))
					{
						element.v();
						this.pageCookie = element.h(1);
						if (this.pagingControl.D() != 0)
						{
							continue;
						}
					}
					this.responseControlOids.Add((object) oid);
					this.responseControlValues.Add((object) controlValue);
				}
				catch (PgpException)
				{
				}
			}
		}

		/// <summary>
		/// Reads URL strings until h(i) throws, which ends the loop through the catch. For a search
		/// reference (115), each URL is also reported through OnAttributeSet, and through
		/// OnEntryFound when reportReferralEntries is set.
		/// </summary>
		private void ParseReferrals(int responseType, BerEncoder data, int id)
		{
			try
			{
				this.referrals.Clear();
				for (int i = 0; true; i++)
				{
					string url = this.DecodeText(data.h(i));
					this.referrals.Add((object) new LdapEntry(url));
					if (responseType == 115)
					{
						this.OnAttributeSet(id, url);
						if (this.reportReferralEntries)
						{
							this.OnEntryFound(id, url);
						}
					}
				}
			}
			catch (PgpException)
			{
			}
		}

		/// <summary>
		/// When v() is non-null, its text is encoded with this connection's EncodeText and stored
		/// back before the read. With raw true it returns G(), which requests use on the wire. With
		/// raw false it returns h(), which GetAttributeValue decodes.
		/// </summary>
		public byte[] GetAttributeBytes(LdapAttribute attribute, bool raw)
		{
			if (attribute.v() != null)
			{
				byte[] encoded = this.EncodeText(attribute.v());
				attribute.y(encoded);
				attribute.h(this);
			}
			byte[] bytes = raw ? attribute.G() : attribute.h();
			return bytes;
		}

		/// <summary>
		/// Decoding follows the protocol version in the same way as EncodeText, so text always
		/// round-trips through one charset.
		/// </summary>
		public string DecodeText(byte[] data)
		{
			if (this.protocolVersion >= 3)
			{
				return ArrayUtilities.iH(data);
			}
			else
			{
				return ArrayUtilities.iO(data);
			}
		}

		public byte[] EncodeText(string text)
		{
			if (this.protocolVersion >= 3)
			{
				byte[] utf8 = ArrayUtilities.iU(text);
				return utf8;
			}
			else
			{
				byte[] latin = ArrayUtilities.iX(text);
				return latin;
			}
		}

		public bool GetFriendlyGuid()
		{
			bool value = this.friendlyGuid;
			return value;
		}

		public void SetFriendlyGuid(bool enabled)
		{
			this.friendlyGuid = enabled;
		}

		public bool GetFriendlySid()
		{
			bool value = this.friendlySid;
			return value;
		}

		public void SetFriendlySid(bool enabled)
		{
			this.friendlySid = enabled;
		}

		/// <summary>
		/// Appends data, then handles each complete message while po() stays true. A message is
		/// read as element 0, the id, and element 1, the operation whose tag selects the handling.
		/// Three switches run in turn: the log name, the result handling, and the response
		/// controls. A PgpException stops the loop and goes to Sd, and receiveBuffer.k() runs
		/// afterwards in either case.
		/// </summary>
		public override void ProcessIncoming(byte[] data, bool flush)
		{
			this.receiveBuffer.B(data);
			try
			{
				while (this.receiveBuffer.h())
				{
					if (this.po() != true)
					{
						return;
					}
					BerEncoder message = this.receiveBuffer.G();
					int id = message.T(0);
					// With IgnoreUnidentifiedPackets set, a message whose id does not match the
					// pending request, or that arrives after that request finished, is skipped and
					// the rest of the buffer is still processed.
					if (this.ignoreUnidentifiedPackets && (this.G != null) && ((this.G.i() != id) || this.G.T()))
					{
						continue;
					}
					BerEncoder response = message.a(1);
					int responseType = response.D();
					TextBuffer log = new TextBuffer();
					switch (responseType)
					{
						case 97:
						{
							this.AppendOperation("bindResponse", id, log);
							break;
						}
						case 103:
						{
							this.AppendOperation("modifyResponse", id, log);
							break;
						}
						case 105:
						{
							this.AppendOperation("addResponse", id, log);
							break;
						}
						case 107:
						{
							this.AppendOperation("delResponse", id, log);
							break;
						}
						case 109:
						{
							this.AppendOperation("modifyRDNResponse", id, log);
							break;
						}
						case 111:
						{
							this.AppendOperation("compareDNResponse", id, log);
							break;
						}
						case 101:
						{
							this.AppendOperation("searchResDone", id, log);
							break;
						}
						case 115:
						{
							this.AppendOperation("searchResRef", id, log);
							break;
						}
						case 100:
						{
							this.AppendOperation("searchResEntry", id, log);
							break;
						}
						case 120:
						{
							this.AppendOperation("extendedResp", id, log);
							break;
						}
					}
					switch (responseType)
					{
						case 97:
						case 101:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
						{
							// These responses share the result layout: code, matched DN, and
							// diagnostic message. An empty message is replaced with the text from
							// GetResultDescription.
							this.resultCode = response.T(0);
							this.AppendParameter(this.GetResultCodeName(this.resultCode), null, log);
							this.matchedDn = this.DecodeText(response.h(1));
							this.AppendParameter(null, this.matchedDn, log);
							this.resultDescription = this.DecodeText(response.h(2));
							if (this.resultDescription.Length == 0)
							{
								this.resultDescription = GetResultDescription(this.resultCode);
							}
							else
							{
								this.AppendParameter("desc", this.resultDescription, log);
							}
							// Code 14 keeps the server token for the next bind step and ends the
							// wait without raising OnResult.
							if (this.resultCode == 14)
							{
								this.saslToken = response.h(3);
								this.AppendParameter("saslToken", this.ToHexString(this.saslToken), log);
								if (this.G != null)
								{
									this.G.T(true);
								}
							}
							else
							{
								try
								{
									// Reads referrals from element 3. A response without them
									// leaves the list empty, and the error is ignored.
									ParseReferrals(101, response.a(3), id);
								}
								catch (Exception)
								{
								}
								// Search done (101) is reported later by the controls switch,
								// because paging may continue the search.
								if (responseType != 101)
								{
									this.OnResult(id, this.matchedDn, resultCode, resultDescription);
									this.referrals = new HeaderCollection();
									if (this.G != null)
									{
										this.G.T(true);
									}
								}
							}
							break;
						}
						case 115:
						{
							this.ParseReferrals(115, response, id);
							break;
						}
						case 100:
						{
							this.matchedDn = this.DecodeText(response.h(0));
							this.AppendParameter(null, this.matchedDn, log);
							BerEncoder entryAttributes = response.a(1);
							this.ParseAttributes(entryAttributes);
							// operation values 11, 12 and 13 turn each entry into a group, user or
							// computer event built from named attributes. Any other value raises
							// OnEntryFound unless suppressEntryEvents is set.
							if (this.operation == 11)
							{
								this.OnEntryInfo(this.GetAttributeValue("name"), this.GetAttributeValue("description"), this.GetAttributeValue("distinguishedName"));
							}
							else
							{
								if (this.operation == 12)
								{
									this.OnUserDetails(this.GetAttributeValue("name"), this.GetAttributeValue("description"), this.GetAttributeValue("lastLogon"), this.GetAttributeValue("memberOf"), this.GetAttributeValue("distinguishedName"));
								}
								else
								{
									if (this.operation == 13)
									{
										string logonCountText = this.GetAttributeValue("logonCount");
										// An empty logonCount becomes 0.
										int logonCount = (logonCountText.Length != 0) ? int.Parse(logonCountText) : 0;
										this.OnComputerDetails(this.GetAttributeValue("name"), this.GetAttributeValue("operatingSystem"), this.GetAttributeValue("lastLogon"), logonCount, this.GetAttributeValue("distinguishedName"));
									}
									else
									{
										if (!this.suppressEntryEvents)
										{
											this.OnEntryFound(id, this.matchedDn);
										}
									}
								}
							}
							break;
						}
						case 120:
						{
							this.resultCode = response.T(0);
							this.AppendParameter(this.GetResultCodeName(this.resultCode), null, log);
							this.matchedDn = this.DecodeText(response.h(1));
							this.AppendParameter(null, this.matchedDn, log);
							this.resultDescription = this.DecodeText(response.h(2));
							if (this.resultDescription.Length == 0)
							{
								this.resultDescription = GetResultDescription(this.resultCode);
							}
							else
							{
								this.AppendParameter("desc", this.resultDescription, log);
							}
							// The response name and value are optional. When either is missing, it
							// is stored as an empty array.
							try
							{
								this.extendedRequestName = response.h(3);
							}
							catch (PgpException)
							{
								this.extendedRequestName = ByteDefaults.ekh;
							}
							try
							{
								this.extendedRequestValue = response.h(4);
							}
							catch (PgpException)
							{
								this.extendedRequestValue = ByteDefaults.ekh;
							}
							if (this.startTlsState == 1)
							{
								// While StartTLS is pending, a missing name or the StartTLS OID is
								// accepted. Result 0 then calls iD and sets state 2, which ends
								// the NegotiateStartTls loop. Any other name or a non-zero code
								// raises error 336 through SE. The fields are cleared afterwards
								// so that the next extended request starts empty.
								if ((this.extendedRequestName.Length != 0) && (!ResultBuffer.k(this.extendedRequestName, StartTlsOid)))
								{
									this.SE(new PgpException(336, "Protocol error."));
								}
								else
								{
									if (this.resultCode != 0)
									{
										string error;
										error = "Cannot establish secure connection. Server error code [" + this.resultCode + "]";
										this.SE(new PgpException(336, error));
									}
									else
									{
										this.iD();
										this.startTlsState = 2;
									}
								}
								extendedRequestName = extendedRequestValue = ByteDefaults.ekh;
							}
							else
							{
								this.OnExtendedResult(id, this.matchedDn, this.resultCode, this.resultDescription, this.F.o(this.extendedRequestName), this.extendedRequestValue);
							}
							if (this.G != null)
							{
								this.G.T(true);
							}
							break;
						}
						default:
						{
							// An unrecognised operation tag is reported as protocol error 336, and
							// Sd is given base.b.
							resultCode = 336;
							this.resultDescription = "unknown response type: " + response.D() + ".";
							this.AppendParameter(this.resultDescription, null, log);
							this.SE(new PgpException(336, "LDAP protocol error. " + this.resultDescription));
							this.Sd(base.b);
							break;
						}
					}
					switch (responseType)
					{
						case 97:
						case 103:
						case 105:
						case 107:
						case 109:
						case 111:
						{
							try
							{
								this.ReadResponseControls(message.a(2));
							}
							catch (PgpException)
							{
							}
							break;
						}
						case 101:
						{
							// The cookie is cleared first, so only a paged control in this
							// response can signal that more pages follow.
							pageCookie = ByteDefaults.ekh;
							
							try
							{
								this.ReadResponseControls(message.a(2));
							}
							catch (PgpException)
							{
							}
							if (pageCookie.Length > 0)
							{
								this.AppendParameter("pageCookie", ToHexString(pageCookie), log);
								// The listener can set cancel[0] to stop the search. Otherwise,
								// with paging enabled, the next page request is sent with a null
								// pending request so no nested wait starts. G stays open until the
								// last page arrives.
								bool[] cancel = new bool[1];
								this.OnPagedSearchResult(id, this.matchedDn, resultCode, resultDescription, cancel);
								if ((pagingControl.D() != 0) && (!cancel[0]))
								{
									this.EncodePagingControl();
									try
									{
										this.continuingPagedSearch = true;
										this.SendRequest(3, null);
									}
									finally
									{
										this.continuingPagedSearch = false;
									}
								}
								else
								{
									if (this.G != null)
									{
										this.G.T(true);
									}
								}
							}
							else
							{
								// An empty cookie means the search is complete. The result goes to
								// OnBindResult, the paging control is rebuilt with the empty
								// cookie for the next search, and the wait ends.
								this.OnBindResult(id, this.matchedDn, resultCode, resultDescription);
								this.EncodePagingControl();
								referrals = new HeaderCollection();
								if (this.G != null)
								{
									this.G.T(true);
								}
							}
							break;
						}
					}
					// Every processed message is logged with direction 1 and its hex dump.
					this.OnRdnResult(1, log.e(), this.FormatHexDump(message.W));
				}
			}
			catch (PgpException ex)
			{
				this.Sd(ex);
			}
			this.receiveBuffer.k();
		}

		/// <summary>
		/// Each On* method forwards to the listener when one is attached. With no listener, the
		/// event is dropped.
		/// </summary>
		public override void OnWarning(int code, string message)
		{
			if (this.listener != null)
			{
				this.listener.nE(code, message);
			}
		}

		public override void OnRecordReceived(string source, int level, string message, string detail)
		{
			if (this.listener != null)
			{
				this.listener.Rb(source, level, message);
			}
		}

		public override void OnMessage(int code, string message)
		{
			if (this.listener != null)
			{
				this.listener.nx(code, message);
			}
		}

		public override void OnNotification(int code, string message)
		{
			if (this.listener != null)
			{
				this.listener.nd(code, message);
			}
		}

		public void OnResult(int id, string matched, int code, string description)
		{
			if (this.listener != null)
			{
				this.listener.IV(id, matched, code, description);
			}
		}

		public void OnEntryFound(int id, string entryDn)
		{
			if (this.listener != null)
			{
				this.listener.nM(id, entryDn);
			}
		}

		public void OnAttributeSet(int id, string text)
		{
			if (this.listener != null)
			{
				this.listener.nS(id, text);
			}
		}

		public void OnBindResult(int id, string matched, int code, string description)
		{
			if (this.listener != null)
			{
				this.listener.II(id, matched, code, description);
			}
		}

		public void OnPagedSearchResult(int id, string matched, int code, string description, bool[] cancel)
		{
			if (this.listener != null)
			{
				this.listener.KF(id, matched, code, description, cancel);
			}
		}

		public void OnExtendedResult(int id, string matched, int code, string description, string responseName, byte[] responseValue)
		{
			if (this.listener != null)
			{
				this.listener.Z(id, matched, code, description, responseName, responseValue);
			}
		}

		/// <summary>
		/// direction is 0 for sent packets and 1 for received ones. data holds the hex dump, which
		/// is empty for a bind.
		/// </summary>
		public void OnRdnResult(int direction, string description, string data)
		{
			if (this.listener != null)
			{
				this.listener.RW(direction, description, data);
			}
		}

		public void OnEntryInfo(string name, string description, string distinguishedName)
		{
			if (this.listener != null)
			{
				this.listener.Rn(name, description, distinguishedName);
			}
		}

		public void OnUserDetails(string name, string description, string lastLogon, string memberOf, string distinguishedName)
		{
			if (this.listener != null)
			{
				this.listener.KC(name, description, lastLogon, memberOf, distinguishedName);
			}
		}

		public void OnComputerDetails(string name, string operatingSystem, string lastLogon, int logonCount, string distinguishedName)
		{
			if (this.listener != null)
			{
				this.listener.KR(name, operatingSystem, lastLogon, logonCount, distinguishedName);
			}
		}
	}
}
