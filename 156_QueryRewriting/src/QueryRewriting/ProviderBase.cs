/*
 * Implements a Microsoft Graph drive client. Fields hold the selected drive, item, paging links
 * and upload state, and BuildDriveUrl and BuildUrl turn that state into relative request paths.
 * Requests go out through base-class helpers. The SendRequest override applies authorization, has
 * BuildRequestUrl prefix the endpoint and rebuild the query string, then calls ResetState so the
 * per-request URL flags last for one request only. Listing methods parse JSON replies into drive
 * and item records, store next and delta links so a later call continues from them, and forward
 * each record to the owner when it implements IJournalWriter. Uploads use an upload session whose
 * resume URL and start byte persist between fragments.
 */
using System;
namespace QueryRewriting
{
	internal class ProviderBase : BoxClientBase, IJournalWriter, IBoxRequestHandler, IStreamWriter2
	{
		/// <summary>
		/// Selects the drive collection ListDrives queries: 0 for the user's drives, 1 for group
		/// drives, 2 for site drives. SetListDrivesScope rejects anything else.
		/// </summary>
		private int listDrivesScope;
		private bool listSharedResources;
		/// <summary>
		/// Page size sent as $top on the first request of a listing; -1 means no $top is added.
		/// </summary>
		private int maxResults;
		private bool renameIfExists;
		private bool getVersions;
		protected internal bool ExpandListItem;
		private OAuthAuthenticator oauth;
		private ObjectList2 libraries = new ObjectList2();
		private ObjectList2 queryParameters = new ObjectList2();
		/// <summary>
		/// The four flags below each affect only the next request. ResetState clears them after
		/// every SendRequest, so each caller sets them just before its send. parseQueryString
		/// decodes query values, skipAuthorization omits the authorization header, absoluteUrl
		/// skips the endpoint prefix, and rawUrl leaves the query string untouched.
		/// </summary>
		private bool parseQueryString;
		private bool skipAuthorization;
		private bool absoluteUrl;
		private bool rawUrl;
		/// <summary>
		/// Mode of the previous ListItems call. Starting at -1 matches no mode, so the first
		/// listing always clears the resource list.
		/// </summary>
		private int lastListMode;
		private ObjectList2 resources = new ObjectList2();
		/// <summary>
		/// Authorization value set explicitly through dny. While it is non-empty, SendRequest uses
		/// it instead of fetching an OAuth token.
		/// </summary>
		private TextBuilder2 authorization = new TextBuilder2();
		/// <summary>
		/// Next link and delta link for the change listing (mode 0). DownloadResource and OpenPath
		/// make them exclusive: storing a non-empty value in one clears the other.
		/// </summary>
		private TextBuilder2 changesNextLink = new TextBuilder2();
		private TextBuilder2 copyResourceId = new TextBuilder2();
		private TextBuilder2 copyPercentage = new TextBuilder2();
		private TextBuilder2 copyStatus = new TextBuilder2();
		private TextBuilder2 copyStatusUrl = new TextBuilder2();
		private TextBuilder2 copyError = new TextBuilder2();
		private TextBuilder2 copyToDrive = new TextBuilder2();
		private TextBuilder2 createLinkScope = new TextBuilder2();
		private TextBuilder2 driveId = new TextBuilder2();
		private TextBuilder2 drivesNextLink = new TextBuilder2();
		private TextBuilder2 endpoint = new TextBuilder2();
		private TextBuilder2 groupId = new TextBuilder2();
		private TextBuilder2 changesDeltaLink = new TextBuilder2();
		private TextBuilder2 relativePath = new TextBuilder2();
		private TextBuilder2 remoteId = new TextBuilder2();
		private TextBuilder2 remotePath = new TextBuilder2();
		private ByteBuffer3 resourceData = new ByteBuffer3();
		private TextBuilder2 childrenNextLink = new TextBuilder2();
		private TextBuilder2 resumeUrl = new TextBuilder2();
		private TextBuilder2 searchNextLink = new TextBuilder2();
		private TextBuilder2 siteId = new TextBuilder2();
		private TextBuilder2 clientCreatedTime = new TextBuilder2();
		private TextBuilder2 clientModifiedTime = new TextBuilder2();
		private TextBuilder2 uploadExpDate = new TextBuilder2();
		private TextBuilder2 userId = new TextBuilder2();
		private TextBuilder2 specialFolder = new TextBuilder2();
		private TextBuilder2 resourceVersions = new TextBuilder2();
		private TextBuilder2 deleteVersion = new TextBuilder2();
		private TextBuilder2 listItemId = new TextBuilder2();
		/// <summary>
		/// Hold alternating name and value entries (name at even index, value after it).
		/// ReadResource fills ListItemFields, and UpdateMetadata sends the pairs in
		/// ModifiedListItemFields.
		/// </summary>
		protected internal StringList3 ListItemFields = new StringList3();
		protected internal StringList3 ModifiedListItemFields = new StringList3();
		/// <summary>
		/// Set only when the owner implements IJournalWriter; otherwise LogEntry, WriteCounters and
		/// WriteRecord discard their records.
		/// </summary>
		private IJournalWriter journal = null;
		private TextBuilder2 conflictBehavior = new TextBuilder2();
		/// <summary>
		/// Captures the owner as a journal when possible, creates the OAuth helper with this
		/// instance passed in, and applies all field defaults through ResetFields.
		/// </summary>
		public ProviderBase(object owner, object context) : base(owner, context)
		{
			if (owner is IJournalWriter)
			{
				this.journal = (IJournalWriter)owner;
			}
			this.oauth = new OAuthAuthenticator(null, context, this);
			// Points OAuth at the Microsoft identity platform's common authorize and token
			// endpoints; ResetFields repeats this when OAuthResetData is set.
			this.oauth.c("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
			this.ResetFields();
		}
		/// <summary>
		/// Returns every setting to its default: JSON content type, "anonymous" link scope, the
		/// Graph endpoint, "0.0" copy percentage, and empty paging links, ids, paths and lists.
		/// Reset calls it after base.Reset, and the constructor calls it once.
		/// </summary>
		private void ResetFields()
		{
			this.parseQueryString = false;
			this.skipAuthorization = false;
			this.absoluteUrl = false;
			this.rawUrl = false;
			this.lastListMode = -1;
			this.listDrivesScope = 0;
			this.listSharedResources = false;
			this.maxResults = -1;
			this.renameIfExists = false;
			this.getVersions = false;
			this.ExpandListItem = false;
			this.dnn("application/json");
			this.Ri(1);
			this.changesNextLink.c();
			this.conflictBehavior.c();
			this.copyResourceId.c();
			this.copyPercentage.V("0.0");
			this.copyStatus.c();
			this.copyStatusUrl.c();
			this.copyError.c();
			this.copyToDrive.c();
			this.createLinkScope.V("anonymous");
			this.driveId.c();
			this.libraries.Clear();
			this.drivesNextLink.c();
			this.endpoint.V("https://graph.microsoft.com");
			this.groupId.c();
			this.ExtraHeaders.Clear();
			this.changesDeltaLink.c();
			this.relativePath.c();
			this.remoteId.c();
			this.remotePath.c();
			this.resources.Clear();
			this.resourceData.Y();
			this.childrenNextLink.c();
			this.resumeUrl.c();
			this.searchNextLink.c();
			this.siteId.c();
			this.userId.c();
			this.specialFolder.c();
			this.clientCreatedTime.c();
			this.clientModifiedTime.c();
			this.uploadExpDate.c();
			this.authorization.c();
			this.resourceVersions.c();
			this.deleteVersion.c();
			this.ListItemFields.t();
			this.ModifiedListItemFields.t();
			// The OAuth helper keeps its configuration across a reset unless OAuthResetData asks
			// for it to be reconfigured.
			if (this.OAuthResetData)
			{
				this.oauth.c("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
			}
		}
		/// <summary>
		/// Keeps its own copy of the authorization value. Bh returns that copy, and SendRequest
		/// checks it to decide between the explicit value and an OAuth token.
		/// </summary>
		public override void dny(string value)
		{
			this.authorization.V(value);
			base.dny(value);
		}
		public override string Bh()
		{
			string Text = this.authorization.b();
			return Text;
		}
		/// <summary>
		/// Returns the stored next link for the change listing.
		/// </summary>
		public string GetLibraries()
		{
			string Text = this.changesNextLink.b();
			return Text;
		}
		/// <summary>
		/// Stores the change next link. Storing a non-empty value while a delta link is stored
		/// first clears the delta link through OpenPath(""), so the two links never coexist. The
		/// value "latest" is special: ListItems turns it into a token=latest query parameter.
		/// </summary>
		public void DownloadResource(string value)
		{
			if (((CryptoSettings)this).W(value) > 0 && ((CryptoSettings)this).W(this.GetDeltaLink()) > 0)
			{
				this.OpenPath("");
			}
			this.changesNextLink.V(value);
		}
		public string GetSiteEntries()
		{
			string Text = this.copyResourceId.b();
			return Text;
		}
		public string RefreshRoot()
		{
			string Text = this.copyPercentage.b();
			return Text;
		}
		public string ReloadSites()
		{
			string Text = this.copyStatus.b();
			return Text;
		}
		public string GetCreateLinkScope()
		{
			string Text = this.createLinkScope.b();
			return Text;
		}
		/// <summary>
		/// Sets CreateLinkScope after scope.q() is applied to the value. Anything that does not
		/// then match "anonymous" or "organization" throws error 202 and leaves the stored scope
		/// unchanged.
		/// </summary>
		public void Delete(string value)
		{
			TextBuilder2 scope = new TextBuilder2();
			scope.V(value);
			scope.q();
			if (!scope.yR("anonymous") && !scope.yR("organization"))
			{
				throw new PgpException(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
			}
			this.createLinkScope.V(scope.b());
		}
		public string GetDriveId()
		{
			string Text = this.driveId.b();
			return Text;
		}
		public void SetDriveId(string value)
		{
			this.driveId.V(value);
		}
		public virtual ObjectList2 GetLibraryEntries()
		{
			ObjectList2 list = this.libraries;
			return list;
		}
		public string GetDrivesNextLink()
		{
			string Text = this.drivesNextLink.b();
			return Text;
		}
		public void TryRemove(string value)
		{
			this.drivesNextLink.V(value);
		}
		public string GetEndpoint()
		{
			string Text = this.endpoint.b();
			return Text;
		}
		/// <summary>
		/// Stores the Graph endpoint after scope.m() is applied. An empty result falls back to the
		/// default Graph host. Otherwise one trailing '/' is removed, so that BuildRequestUrl can
		/// append "/v1.0" without producing a double slash.
		/// </summary>
		public void SetEndpoint(string value)
		{
			this.endpoint.V(value);
			this.endpoint.m();
			if (this.endpoint.S() == 0)
			{
				this.endpoint.V("https://graph.microsoft.com");
			}
			else
			{
				if (this.endpoint.yc("/"))
				{
					this.endpoint.X(0, this.endpoint.S() - 1);
				}
			}
		}
		public int GetListDrivesScope()
		{
			int num = this.listDrivesScope;
			return num;
		}
		/// <summary>
		/// Accepts 0, 1 or 2; other values throw error 202 and keep the previous scope.
		/// </summary>
		public void SetListDrivesScope(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new PgpException(202, "ListDrivesScope must be set to 0, 1, or 2.");
			}
			this.listDrivesScope = value;
		}
		public int GetMaxResults()
		{
			int num = this.maxResults;
			return num;
		}
		/// <summary>
		/// Accepts -1 or 1 through 1000. For example, 0 and 1001 both throw error 202, while 1000
		/// is stored.
		/// </summary>
		public void SetMaxResults(int value)
		{
			if ((value != -1 && value < 1) || value > 1000)
			{
				throw new PgpException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			this.maxResults = value;
		}
		public string GetDeltaLink()
		{
			string Text = this.changesDeltaLink.b();
			return Text;
		}
		/// <summary>
		/// Stores the change delta link. A non-empty value clears a stored next link through
		/// DownloadResource(""), which in turn leaves the delta link alone because its argument is
		/// empty.
		/// </summary>
		public void OpenPath(string value)
		{
			if (((CryptoSettings)this).W(value) > 0 && ((CryptoSettings)this).W(this.GetLibraries()) > 0)
			{
				this.DownloadResource("");
			}
			this.changesDeltaLink.V(value);
		}
		public ObjectList2 GetQueryParameters()
		{
			ObjectList2 list = this.queryParameters;
			return list;
		}
		/// <summary>
		/// RangeHeader comes from the base class; DownloadContent turns it into a Range request
		/// header.
		/// </summary>
		public string GetRange()
		{
			string Text = this.RangeHeader.b();
			return Text;
		}
		public void SetRange(string value)
		{
			this.RangeHeader.V(value);
		}
		public string GetRemoteId()
		{
			string Text = this.remoteId.b();
			return Text;
		}
		public void SetRemoteId(string value)
		{
			this.remoteId.V(value);
		}
		public string GetRemotePath()
		{
			string Text = this.remotePath.b();
			return Text;
		}
		public void SetRemotePath(string value)
		{
			this.remotePath.V(value);
		}
		public bool GetRenameIfExists()
		{
			bool result = this.renameIfExists;
			return result;
		}
		public void SetRenameIfExists(bool value)
		{
			this.renameIfExists = value;
		}
		/// <summary>
		/// Bytes read by SendCustomRequest and DownloadContent, and the source UploadResource sends
		/// when no stream is used.
		/// </summary>
		public byte[] GetResourceData()
		{
			byte[] result = this.resourceData.c();
			return result;
		}
		public void SetResourceData(byte[] value)
		{
			this.resourceData.b(value);
		}
		public string GetChildrenNextLink()
		{
			string Text = this.childrenNextLink.b();
			return Text;
		}
		public void SetChildrenNextLink(string value)
		{
			this.childrenNextLink.V(value);
		}
		public virtual ObjectList2 GetResourceEntries()
		{
			ObjectList2 list = this.resources;
			return list;
		}
		public string GetResumeUrl()
		{
			string Text = this.resumeUrl.b();
			return Text;
		}
		public void SetResumeUrl(string value)
		{
			this.resumeUrl.V(value);
		}
		public string GetSearchNextLink()
		{
			string Text = this.searchNextLink.b();
			return Text;
		}
		public void SetSearchNextLink(string value)
		{
			this.searchNextLink.V(value);
		}
		public string GetSiteId()
		{
			string Text = this.siteId.b();
			return Text;
		}
		public void SetSiteId(string value)
		{
			this.siteId.V(value);
		}
		public HttpSettings GetOAuthSettings()
		{
			HttpSettings result = this.oauth.t();
			return result;
		}
		public bool GetListSharedResources()
		{
			bool result = this.listSharedResources;
			return result;
		}
		/// <summary>
		/// Resets the base class first, then this class's own fields.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.ResetFields();
		}
		/// <summary>
		/// Handles named configuration options. For each name, option.k() selects reading: the
		/// current value is returned as text. Otherwise the option's value is stored and "" is
		/// returned. Names not listed here go to the OAuth helper when it claims them, and then to
		/// the base class.
		/// </summary>
		protected internal override string ResolveParameter(ConfigReader option)
		{
			string empty;
			if (option.U("ClientCreatedTime") && option.k())
			{
				empty = this.clientCreatedTime.b();
			}
			else
			{
				if (option.U("ClientCreatedTime"))
				{
					this.clientCreatedTime.V(option.J());
					empty = "";
				}
				else
				{
					if (option.U("ClientModifiedTime") && option.k())
					{
						empty = this.clientModifiedTime.b();
					}
					else
					{
						if (option.U("ClientModifiedTime"))
						{
							this.clientModifiedTime.V(option.J());
							empty = "";
						}
						else
						{
							if (option.U("CopyStatusUrl") && option.k())
							{
								empty = this.copyStatusUrl.b();
							}
							else
							{
								if (option.U("CopyStatusUrl"))
								{
									this.copyStatusUrl.V(option.J());
									empty = "";
								}
								else
								{
									// CopyToDrive and CopyToDocumentLibrary are two names for the
									// same stored value.
									if ((option.U("CopyToDrive") || option.U("CopyToDocumentLibrary")) && option.k())
									{
										empty = this.copyToDrive.b();
									}
									else
									{
										if (option.U("CopyToDrive") || option.U("CopyToDocumentLibrary"))
										{
											this.copyToDrive.V(option.J());
											empty = "";
										}
										else
										{
											if (option.U("CreateLinkScope") && option.k())
											{
												empty = this.GetCreateLinkScope();
											}
											else
											{
												// Setting CreateLinkScope goes through Delete, so
												// the same validation applies.
												if (option.U("CreateLinkScope"))
												{
													this.Delete(option.J());
													empty = "";
												}
												else
												{
													// Endpoint and URL are two names for the same value,
													// and setting either goes through SetEndpoint's
													// normalization.
													if ((option.U("Endpoint") || option.U("URL")) && option.k())
													{
														empty = this.GetEndpoint();
													}
													else
													{
														if (option.U("Endpoint") || option.U("URL"))
														{
															this.SetEndpoint(option.J());
															empty = "";
														}
														else
														{
															if (option.U("GroupId") && option.k())
															{
																empty = this.groupId.b();
															}
															else
															{
																if (option.U("GroupId"))
																{
																	this.groupId.V(option.J());
																	empty = "";
																}
																else
																{
																	if (option.U("ListDrivesScope") && option.k())
																	{
																		empty = this.GetListDrivesScope().ToString();
																	}
																	else
																	{
																		// Setting goes through SetListDrivesScope, so values
																		// outside 0 through 2 throw.
																		if (option.U("ListDrivesScope"))
																		{
																			this.SetListDrivesScope(option.l());
																			empty = "";
																		}
																		else
																		{
																			if (option.U("ListSharedResources") && option.k())
																			{
																				empty = (this.listSharedResources ? "True" : "False");
																			}
																			else
																			{
																				if (option.U("ListSharedResources"))
																				{
																					this.listSharedResources = option.X();
																					empty = "";
																				}
																				else
																				{
																					if (option.U("MaxResults") && option.k())
																					{
																						empty = this.GetMaxResults().ToString();
																					}
																					else
																					{
																						// Setting goes through SetMaxResults, so the -1 or 1
																						// through 1000 rule applies here too.
																						if (option.U("MaxResults"))
																						{
																							this.SetMaxResults(option.l());
																							empty = "";
																						}
																						else
																						{
																							if (option.U("RelativePath") && option.k())
																							{
																								empty = this.relativePath.b();
																							}
																							else
																							{
																								if (option.U("RelativePath"))
																								{
																									this.relativePath.V(option.J());
																									empty = "";
																								}
																								else
																								{
																									if (option.U("RenameIfExists") && option.k())
																									{
																										empty = (this.GetRenameIfExists() ? "True" : "False");
																									}
																									else
																									{
																										if (option.U("RenameIfExists"))
																										{
																											this.SetRenameIfExists(option.X());
																											empty = "";
																										}
																										else
																										{
																											// Read-only per-item options. option.S() supplies
																											// the index into the current resource list, and any
																											// index outside 0 to count-1 throws error 605.
																											if (option.U("ResourceClientCreatedTime") && option.k())
																											{
																												int index = option.S();
																												if (index < 0 || index >= this.GetResourceCount())
																												{
																													throw new PgpException(605, "Invalid index.");
																												}
																												empty = this.GetResource(index).m();
																											}
																											else
																											{
																												if (option.U("ResourceClientModifiedTime") && option.k())
																												{
																													int index = option.S();
																													if (index < 0 || index >= this.GetResourceCount())
																													{
																														throw new PgpException(605, "Invalid index.");
																													}
																													empty = this.GetResource(index).I();
																												}
																												else
																												{
																													if (option.U("SiteId") && option.k())
																													{
																														empty = this.siteId.b();
																													}
																													else
																													{
																														if (option.U("SiteId"))
																														{
																															this.siteId.V(option.J());
																															empty = "";
																														}
																														else
																														{
																															// Reading SubSites makes Graph requests, following
																															// every page, and returns the collected site ids
																															// joined by ';'.
																															if (option.U("SubSites") && option.k())
																															{
																																TextBuilder2 sites = new TextBuilder2();
																																this.ListSubSites(sites);
																																empty = sites.b();
																															}
																															else
																															{
																																if (option.U("UploadExpDate") && option.k())
																																{
																																	empty = this.uploadExpDate.b();
																																}
																																else
																																{
																																	if (option.U("UploadExpDate"))
																																	{
																																		this.uploadExpDate.V(option.J());
																																		empty = "";
																																	}
																																	else
																																	{
																																		// Reading UsersGroups likewise makes requests and
																																		// returns the user's group ids joined by ';'.
																																		if (option.U("UsersGroups") && option.k())
																																		{
																																			TextBuilder2 groups = new TextBuilder2();
																																			this.ListUserGroups(groups);
																																			empty = groups.b();
																																		}
																																		else
																																		{
																																			if (option.U("Range") && option.k())
																																			{
																																				empty = this.RangeHeader.b();
																																			}
																																			else
																																			{
																																				if (option.U("Range"))
																																				{
																																					this.RangeHeader.V(option.m());
																																					empty = "";
																																				}
																																				else
																																				{
																																					if (option.U("UserId") && option.k())
																																					{
																																						empty = this.userId.b();
																																					}
																																					else
																																					{
																																						if (option.U("UserId"))
																																						{
																																							this.userId.V(option.m());
																																							empty = "";
																																						}
																																						else
																																						{
																																							if (option.U("SpecialFolders") && option.k())
																																							{
																																								empty = this.specialFolder.b();
																																							}
																																							else
																																							{
																																								if (option.U("SpecialFolders"))
																																								{
																																									this.specialFolder.V(option.m());
																																									empty = "";
																																								}
																																								else
																																								{
																																									if (option.U("GetVersions") && option.k())
																																									{
																																										empty = (this.getVersions ? "True" : "False");
																																									}
																																									else
																																									{
																																										if (option.U("GetVersions"))
																																										{
																																											this.getVersions = option.X();
																																											empty = "";
																																										}
																																										else
																																										{
																																											if (option.U("ResourceVersions") && option.k())
																																											{
																																												empty = this.resourceVersions.b();
																																											}
																																											else
																																											{
																																												if (option.U("DeleteVersion") && option.k())
																																												{
																																													empty = this.deleteVersion.b();
																																												}
																																												else
																																												{
																																													if (option.U("DeleteVersion"))
																																													{
																																														this.deleteVersion.V(option.m());
																																														empty = "";
																																													}
																																													else
																																													{
																																														// OAuth options are resolved by the OAuth helper
																																														// before the base class sees them.
																																														if (this.oauth != null && this.oauth.b(option))
																																														{
																																															empty = this.oauth.X(option);
																																														}
																																														else
																																														{
																																															if (option.U("LogLevel") && option.k())
																																															{
																																																empty = base.ResolveParameter(option);
																																															}
																																															else
																																															{
																																																// Setting LogLevel is passed to the OAuth helper and
																																																// the base class, so both log at the same level.
																																																if (option.U("LogLevel"))
																																																{
																																																	this.oauth.X(option);
																																																	empty = base.ResolveParameter(option);
																																																}
																																																else
																																																{
																																																	empty = base.ResolveParameter(option);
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
									}
								}
							}
						}
					}
				}
			}
			return empty;
		}
		/// <summary>
		/// Cancels an upload session. The request goes to the stored resume URL as an absolute URL,
		/// without the authorization header. Afterwards the session state (resume URL, expiry date,
		/// start byte) is cleared so the next upload starts fresh.
		/// </summary>
		public void AbortUpload()
		{
			this.ValidateArgument(this.resumeUrl.b(), "ResumeURL must be set before calling this method.");
			this.skipAuthorization = (this.absoluteUrl = (this.parseQueryString = true));
			this.DispatchMessage(this.resumeUrl.b(), 6, "", false);
			this.resumeUrl.c();
			this.uploadExpDate.c();
			this.StartByte = 0L;
		}
		/// <summary>
		/// Adds a query parameter sent with every request whose URL is not raw. BuildRequestUrl
		/// copies these into the query string each time.
		/// </summary>
		public void AddQueryParam(string name, string value)
		{
			this.SetHeader(this.queryParameters, name, value, false);
		}
		/// <summary>
		/// Forces a token refresh and applies the new token through base.dny, which bypasses this
		/// class's dny. The explicit authorization field therefore stays empty, and SendRequest
		/// keeps using OAuth.
		/// </summary>
		public void RefreshToken()
		{
			this.oauth.J(true);
			base.dny(this.oauth.A());
		}
		/// <summary>
		/// Copying needs a selected resource plus at least a new name or a destination parent id.
		/// Null and empty strings both count as missing.
		/// </summary>
		public void CopyResource(string parentId, string newName)
		{
			this.RequireResource();
			if ((newName == null || ((CryptoSettings)this).W(newName) == 0) && (parentId == null || ((CryptoSettings)this).W(parentId) == 0))
			{
				throw new PgpException(604, "At least one of NewName or ParentId must be specified when calling this method.");
			}
			this.MoveOrCopy(parentId, newName, true);
		}
		/// <summary>
		/// Creates a folder under the selected location (or the root) and returns its id from the
		/// reply. The conflict behaviour sent here is only "rename" or "fail", depending on
		/// RenameIfExists. fileSystemInfo is written only when a client time was set.
		/// </summary>
		public string CreateFolder(string folderName)
		{
			this.ValidateArgument(folderName, "FolderName must be specified when calling this method.");
			TextBuilder2 resource = new TextBuilder2();
			this.BuildResourceUrl("children", "", resource);
			this.UpdateConflictBehavior();
			this.V();
			this.fkl.Tb();
			this.fkl.I("@microsoft.graph.conflictBehavior", this.renameIfExists ? "rename" : "fail", 2);
			this.fkl.I("name", folderName, 2);
			if (this.clientCreatedTime.S() > 0 || this.clientModifiedTime.S() > 0)
			{
				this.fkl.Z("fileSystemInfo");
				this.fkl.Tb();
				this.A("createdDateTime", this.clientCreatedTime.b(), 2);
				this.A("lastModifiedDateTime", this.clientModifiedTime.b(), 2);
				this.fkl.TD();
			}
			// The last argument 0, unlike 2 for string fields, is used where the value is the raw
			// JSON object {} rather than a string.
			this.fkl.I("folder", "{}", 0);
			this.fkl.TD();
			this.SendMessage(resource.b(), 2, this.fkl.k());
			this.D("/json/id");
			string Text2 = this.D();
			return Text2;
		}
		/// <summary>
		/// Creates a sharing link for the selected item and returns its webUrl. viewOnly chooses
		/// the "view" or "edit" link type, and the scope comes from CreateLinkScope.
		/// </summary>
		public string CreateLink(bool viewOnly)
		{
			this.RequireResource();
			TextBuilder2 resource = new TextBuilder2();
			this.BuildResourceUrl("createLink", "", resource);
			this.V();
			this.fkl.Tb();
			this.fkl.I("type", viewOnly ? "view" : "edit", 2);
			this.fkl.I("scope", this.createLinkScope.b(), 2);
			this.fkl.TD();
			this.SendMessage(resource.b(), 2, this.fkl.k());
			this.D("/json/link/webUrl");
			string Text2 = this.D();
			return Text2;
		}
		/// <summary>
		/// Deletes the selected item. When DeleteVersion is set, the request path gets "/versions/"
		/// plus that id, so only that version is targeted.
		/// </summary>
		public void DeleteResource()
		{
			this.RequireResource();
			TextBuilder2 resource = new TextBuilder2();
			this.BuildResourceUrl("", "", resource);
			if (this.deleteVersion.S() > 0)
			{
				resource.R("/versions/");
				resource.R(this.deleteVersion.b());
			}
			this.SendMessage(resource.b(), 6, "");
		}
		/// <summary>
		/// Fetches the item's metadata first, to reject folders and to learn the size passed on to
		/// DownloadContent.
		/// </summary>
		public void DownloadFile()
		{
			this.RequireResource();
			ResourceDescriptor resource = new ResourceDescriptor();
			this.FetchResource(this.GetRemoteId(), this.GetRemotePath(), this.relativePath.b(), resource);
			if (resource.CG() != 0)
			{
				throw new PgpException(607, "The currently selected resource is a folder and cannot be downloaded.");
			}
			this.DownloadContent(resource.CE());
		}
		/// <summary>
		/// Storing "latest" as the next link also clears any delta link. ListItems then sends
		/// token=latest to the delta path, so the reply starts at the current state rather than
		/// listing every item.
		/// </summary>
		public void ListLatestChanges()
		{
			this.DownloadResource("latest");
			this.ListChanges();
		}
		/// <summary>
		/// Fetches one drive from the BuildDriveUrl priority order, replaces the library list with
		/// it, and reports it to the journal.
		/// </summary>
		public void GetCurrentDrive()
		{
			TextBuilder2 resource = new TextBuilder2();
			SourceRecord drive = new SourceRecord();
			this.BuildDriveUrl(resource);
			this.SendMessage(resource.b(), 1, "");
			this.ReadDrive("/json", drive);
			this.ClearLibraries();
			this.AddLibrary(drive);
			this.Report(drive.l(), drive.N(), drive.c(), drive.ut(), drive.D(), drive.X());
		}
		/// <summary>
		/// Fetches the selected item, optionally with versions and the expanded list item, and
		/// replaces the resource list with that single entry.
		/// </summary>
		public void GetResourceInfo()
		{
			this.RequireResource();
			ResourceDescriptor resource = new ResourceDescriptor();
			this.FetchResourceDetails(this.GetRemoteId(), this.GetRemotePath(), this.relativePath.b(), this.getVersions, this.ExpandListItem, resource);
			this.ClearResources();
			this.AddResource(resource);
			this.WriteRecord(resource.S(), resource.Z(), resource.Cm(), resource.H(), resource.CG(), resource.E(), resource.J(), resource.CE(), resource.t(), resource.G());
		}
		public void ListChanges()
		{
			this.ListItems(0, "");
		}
		/// <summary>
		/// Lists drives for the chosen scope, or fetches the next page when a next link is stored.
		/// A stored link is used as is (absolute and raw), so $top is added only on the first page.
		/// </summary>
		public void ListDrives()
		{
			TextBuilder2 resource = new TextBuilder2();
			if (this.drivesNextLink.S() > 0)
			{
				this.absoluteUrl = (this.rawUrl = true);
				resource.V(this.drivesNextLink.b());
			}
			else
			{
				// Scope 1 uses the group id when set and scope 2 the site id, falling back to
				// "/drives" and the root site. The default scope uses the user id or the signed-in
				// user.
				switch (this.listDrivesScope)
				{
				case 1:
					if (this.groupId.S() > 0)
					{
						resource.V("/groups/");
						resource.Rg(this.groupId.b());
						resource.R("/drives");
					}
					else
					{
						resource.V("/drives");
					}
					break;
				case 2:
					if (this.siteId.S() > 0)
					{
						resource.V("/sites/");
						resource.Rg(this.siteId.b());
						resource.R("/drives");
					}
					else
					{
						resource.V("/sites/root/drives");
					}
					break;
				default:
					if (this.userId.S() > 0)
					{
						resource.Y("/users/%s/drives", new object[]
						{
							this.userId.b()
						});
					}
					else
					{
						resource.V("/me/drives");
					}
					break;
				}
				if (this.maxResults > 0)
				{
					this.AddExtraIntHeader("$top", this.maxResults);
				}
			}
			this.SendMessage(resource.b(), 1, "");
			// Pages are accumulated only when AccumulatePages is on and this request continued
			// from a next link; a fresh listing always starts with an empty list.
			if (!this.AccumulatePages || this.drivesNextLink.S() == 0)
			{
				this.ClearLibraries();
			}
			this.ParseDrives();
			// An empty next link ends paging, and the next ListDrives call starts over from the
			// scope path.
			this.TryRemove(this.k("/json/@odata.nextLink") ? this.D() : "");
		}
		/// <summary>
		/// ListSharedResources switches to mode 3, which lists items shared with the user instead
		/// of the selected folder's children.
		/// </summary>
		public void ListResources()
		{
			this.ListItems(this.listSharedResources ? 3 : 1, "");
		}
		/// <summary>
		/// Moving needs a selected resource and a non-empty parent id; a new name cannot be given
		/// here.
		/// </summary>
		public void MoveResource(string parentId)
		{
			this.RequireResource();
			this.ValidateNotEmpty(parentId, "ParentId must be specified when calling this method.", true);
			this.MoveOrCopy(parentId, "", false);
		}
		/// <summary>
		/// Reads the monitor URL returned by CopyResource. It is sent without authorization and as
		/// an absolute URL. The reply's progress, status, resource id and error fill the copy
		/// fields.
		/// </summary>
		public void PollCopyStatus()
		{
			this.ValidateArgument(this.copyStatusUrl.b(), "CopyStatusURL must be set before calling this method.");
			this.skipAuthorization = (this.absoluteUrl = (this.parseQueryString = true));
			this.SendMessage(this.copyStatusUrl.b(), 1, "");
			// Either percentageComplete or percentComplete is accepted; with neither present,
			// progress reads "0.0".
			if (!this.I("/json/percentageComplete", this.copyPercentage) && !this.I("/json/percentComplete", this.copyPercentage))
			{
				this.copyPercentage.V("0.0");
			}
			if (!this.I("/json/status", this.copyStatus))
			{
				this.copyStatus.c();
			}
			if (!this.I("/json/resourceId", this.copyResourceId))
			{
				this.copyResourceId.c();
			}
			if (this.p("/json/error"))
			{
				TextBuilder2 code = new TextBuilder2();
				TextBuilder2 message = new TextBuilder2();
				this.I("/json/error/code", code);
				this.I("/json/error/message", message);
				this.copyError.Y("%s:%s", new object[]
				{
					code.b(),
					message.b()
				});
			}
			// A returned resourceId means the copy has finished, so status is forced to
			// "completed" and progress to "100.0" whatever the reply said.
			if (this.copyResourceId.S() > 0)
			{
				this.copyStatus.V("completed");
			}
			if (this.copyStatus.yR("completed"))
			{
				this.copyPercentage.V("100.0");
			}
		}
		/// <summary>
		/// Asks the upload session how far it got. ParseUploadStatus then sets StartByte and the
		/// expiry date so an upload can resume.
		/// </summary>
		public void QueryUploadStatus()
		{
			this.ValidateArgument(this.resumeUrl.b(), "ResumeURL must be set before calling this method.");
			this.skipAuthorization = (this.absoluteUrl = (this.parseQueryString = true));
			this.SendMessage(this.resumeUrl.b(), 1, "");
			this.ParseUploadStatus();
		}
		public void SearchResources(string query)
		{
			this.ListItems(2, query);
		}
		/// <summary>
		/// Sends an arbitrary request, either relative to the endpoint or to a full URL on it, and
		/// keeps the response bytes in resourceData.
		/// </summary>
		public void SendCustomRequest(string httpMethod, string requestPath, string body)
		{
			int action = this.ParseHttpAction(httpMethod, 1);
			if (action != 1 && action != 3 && action != 2 && action != 5 && action != 7 && action != 6)
			{
				throw new PgpException(202, "HttpMethod must be GET, HEAD, POST, PUT, PATCH, or DELETE.");
			}
			if (((CryptoSettings)this).W(requestPath) == 0)
			{
				throw new PgpException(202, "RequestPath must not be empty.");
			}
			TextBuilder2 resource = new TextBuilder2();
			// When requestPath begins with the stored endpoint text, it is used as an absolute
			// URL. Otherwise it is treated as relative and prefixed later with endpoint and
			// "/v1.0". For example, "me/drive" becomes "/me/drive".
			if (((CryptoSettings)this).W(requestPath) >= this.endpoint.S() && this.D(this.endpoint.b(), requestPath, this.endpoint.S()) == 0)
			{
				resource.V(requestPath);
				this.absoluteUrl = (this.parseQueryString = true);
			}
			else
			{
				if (requestPath[0] != '/')
				{
					resource.t('/');
				}
				resource.R(requestPath);
			}
			this.RunTransfer(false, -1L, false);
			this.DispatchMessage(resource.b(), action, body, false);
			this.CompleteDownload(this.resourceData, false);
			if (this.G())
			{
				TextBuilder2 errorText = new TextBuilder2();
				this.ReadErrorText(errorText);
				this.HandleSuccessResponse(errorText);
			}
		}
		/// <summary>
		/// Applies metadata changes to an item already in the resource list, so a listing or
		/// GetResourceInfo must have loaded it. Lookup uses the id when one is selected, otherwise
		/// the path.
		/// </summary>
		public void UpdateResource()
		{
			this.RequireResource();
			ResourceDescriptor resource = this.FindResource(this.remoteId.b(), this.remotePath.b());
			if (resource == null)
			{
				TextBuilder2 message = new TextBuilder2();
				message.V("Could not find an item in the Resource");
				message.R("s collection property");
				// The message ends with "id" or "path", depending on which selector was used for
				// the failed lookup.
				message.m(" with the specified resource %s.", new object[]
				{
					(this.remoteId.S() > 0) ? "id" : "path"
				});
				throw new PgpException(604, message.b());
			}
			this.UpdateMetadata(resource);
			// Items with a non-zero type stop after the metadata update. Others re-read the PATCH
			// reply and upload content as an existing item, which sends a replace conflict
			// behaviour and the eTag.
			if (resource.CG() != 0)
			{
				return;
			}
			ResourceDescriptor updated = new ResourceDescriptor();
			this.ReadResource("/json", updated);
			this.UploadResource(updated, false);
		}
		/// <summary>
		/// Uploads as a new item with the given name under the selected location, and returns the
		/// new item's id.
		/// </summary>
		public string UploadFile(string fileName)
		{
			this.ValidateArgument(fileName, "FileName must be specified when calling this method.");
			ResourceDescriptor resource = new ResourceDescriptor();
			resource.O(fileName);
			this.UploadResource(resource, true);
			this.D("/json/id");
			string Text2 = this.D();
			return Text2;
		}
		protected internal virtual void AddLibrary(SourceRecord drive)
		{
			this.libraries.Add(drive);
		}
		protected internal virtual void ClearLibraries()
		{
			this.libraries.Clear();
		}
		protected internal virtual void AddResource(ResourceDescriptor resource)
		{
			this.resources.Add(resource);
		}
		protected internal virtual void ClearResources()
		{
			this.resources.Clear();
		}
		protected internal virtual int GetResourceCount()
		{
			int count = this.resources.Count;
			return count;
		}
		protected internal virtual ResourceDescriptor GetResource(int index)
		{
			ResourceDescriptor result = (ResourceDescriptor)this.resources[index];
			return result;
		}
		/// <summary>
		/// Forwards drive records to LogEntry, which passes them to the journal.
		/// </summary>
		protected internal virtual void Report(string id, string name, string description, int type, string ownerId, string ownerName)
		{
			this.LogEntry(id, name, description, type, ownerId, ownerName);
		}
		/// <summary>
		/// Adds an item path to a URL in Graph path-addressing form. Tabs and spaces are handled by
		/// Ri, backslashes become '/', the first path segment gets a ':', and exactly one '/' joins
		/// the parts. For example, "/me/drive/root" with "docs\a.txt" becomes
		/// "/me/drive/root:/docs/a.txt".
		/// </summary>
		private void AppendPath(string path, TextBuilder2 url)
		{
			if (((CryptoSettings)this).W(path) == 0)
			{
				return;
			}
			TextBuilder2 normalized = new TextBuilder2();
			normalized.V(path);
			normalized.Ri("\t ");
			// Double backslashes are replaced first, so a pair becomes one '/' rather than two.
			normalized.A("\\\\", "/");
			normalized.A("\\", "/");
			// Only the first appended path adds the ':' that starts path addressing. A later call,
			// such as an extra path after a relative path, just continues the same path.
			if (!url.yt(":"))
			{
				url.t(':');
			}
			if (url.yc("/") && normalized.yJ("/"))
			{
				normalized.Z(1);
			}
			else
			{
				if (!url.yc("/") && !normalized.yJ("/"))
				{
					url.t('/');
				}
			}
			url.Rg(normalized.b());
		}
		/// <summary>
		/// Chooses the drive by priority: drive id, then group, then site, then user id, then the
		/// signed-in user's drive.
		/// </summary>
		private void BuildDriveUrl(TextBuilder2 url)
		{
			if (this.driveId.S() > 0)
			{
				url.V("/drives/");
				url.Rg(this.driveId.b());
				return;
			}
			if (this.groupId.S() > 0)
			{
				url.V("/groups/");
				url.Rg(this.groupId.b());
				url.R("/drive");
				return;
			}
			if (this.siteId.S() > 0)
			{
				url.V("/sites/");
				url.Rg(this.siteId.b());
				url.R("/drive");
				return;
			}
			if (this.userId.S() > 0)
			{
				url.Y("/users/%s/drive", new object[]
				{
					this.userId.b()
				});
				return;
			}
			url.V("/me/drive");
		}
		private void BuildResourceUrl(string action, string extraPath, TextBuilder2 url)
		{
			this.BuildUrl(action, this.GetRemoteId(), this.GetRemotePath(), this.relativePath.b(), extraPath, url);
		}
		private void BuildItemUrl(string action, string id, string path, TextBuilder2 url)
		{
			this.BuildUrl(action, id, path, "", "", url);
		}
		/// <summary>
		/// Builds an item URL under the drive, then appends extraPath and, when given, an action
		/// segment.
		/// </summary>
		private void BuildUrl(string action, string id, string path, string itemPath, string extraPath, TextBuilder2 url)
		{
			this.BuildDriveUrl(url);
			// Addressing by id wins over path. RelativePath is applied under an id or the special
			// folder. Without an id or a path, the special folder is used if set, otherwise the root.
			if (((CryptoSettings)this).W(id) > 0)
			{
				url.R("/items/");
				url.Rg(id);
				this.AppendPath(itemPath, url);
			}
			else
			{
				if (((CryptoSettings)this).W(path) > 0)
				{
					url.R("/root");
					this.AppendPath(path, url);
				}
				else
				{
					if (this.specialFolder.S() > 0)
					{
						url.m("/special/%s", new object[]
						{
							this.specialFolder.b()
						});
						this.AppendPath(itemPath, url);
					}
					else
					{
						url.R("/root");
					}
				}
			}
			this.AppendPath(extraPath, url);
			// When path addressing is in use, the path is closed with ':' before the action. For
			// example, "/me/drive/root:/docs/a.txt" with "content" becomes
			// "/me/drive/root:/docs/a.txt:/content", while an id URL just gets "/content".
			if (((CryptoSettings)this).W(action) > 0)
			{
				if (url.yt(":"))
				{
					if (url.yc("/"))
					{
						url.X(0, url.S() - 1);
					}
					url.t(':');
				}
				if (!url.yc("/"))
				{
					url.t('/');
				}
				url.R(action);
			}
		}
		/// <summary>
		/// Shared by CopyResource (copy true) and MoveResource. Copy sends the copy action
		/// asynchronously and records the monitor URL. Move changes the item's parentReference. The
		/// custom header text is restored in a finally block, so the extra Prefer header lasts for
		/// this request only.
		/// </summary>
		private void MoveOrCopy(string parentId, string newName, bool copy)
		{
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			savedHeaders.V(this.Bx());
			headers.V(this.Bx());
			if (copy)
			{
				if (headers.S() > 0 && !headers.yc("\r\n"))
				{
					headers.R("\r\n");
				}
				headers.R("Prefer: respond-async\r\n");
			}
			this.BuildResourceUrl(copy ? "copy" : "", "", url);
			this.UpdateConflictBehavior();
			this.V();
			this.fkl.Tb();
			this.fkl.I("@microsoft.graph.conflictBehavior", this.conflictBehavior.b(), 2);
			if (copy)
			{
				this.A("name", newName, 2);
			}
			if (((CryptoSettings)this).W(parentId) > 0)
			{
				TextBuilder2 savedDriveId = new TextBuilder2();
				TextBuilder2 parent = new TextBuilder2();
				parent.V(parentId);
				this.fkl.Z("parentReference");
				this.fkl.Tb();
				// During the lookup, driveId is swapped to the copy destination so that a "root"
				// parent id resolves to the destination drive's root. The finally block restores
				// the selected drive even if the lookup throws.
				if (copy && this.copyToDrive.S() > 0)
				{
					this.fkl.I("driveId", this.copyToDrive.b(), 2);
					savedDriveId.V(this.driveId.b());
					this.driveId.V(this.copyToDrive.b());
				}
				try
				{
					this.ResolveRootId(parent);
				}
				finally
				{
					if (copy && this.copyToDrive.S() > 0)
					{
						this.driveId.V(savedDriveId.b());
					}
				}
				this.fkl.I("id", parent.b(), 2);
				this.fkl.TD();
			}
			this.fkl.TD();
			try
			{
				this.dnu(headers.b());
				this.SendMessage(url.b(), copy ? 2 : 7, this.fkl.k());
			}
			finally
			{
				this.dnu(savedHeaders.b());
			}
			// The copy reply's Location value is the monitor URL PollCopyStatus uses; without it
			// the copy cannot be tracked, so error 600 is thrown.
			if (copy)
			{
				this.copyStatusUrl.V(this.FindCookie("Location"));
				if (this.copyStatusUrl.S() == 0)
				{
					throw new PgpException(600, "Server did not return copy status monitor URL.");
				}
			}
		}
		/// <summary>
		/// Downloads the selected item's content into resourceData. A Range header is added when
		/// resuming from StartByte or when a Range was set, and the original headers and transfer
		/// state are restored afterwards.
		/// </summary>
		private void DownloadContent(long size)
		{
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			TextBuilder2 range = new TextBuilder2();
			savedHeaders.V(this.Bx());
			try
			{
				this.BuildResourceUrl("content", "", url);
				this.PrepareResume(true);
				if (this.StartByte > 0L || this.RangeHeader.S() > 0)
				{
					headers.V(this.Bx());
					if (headers.S() > 0 && !headers.yc("\r\n"))
					{
						headers.R("\r\n");
					}
					this.BuildRangeHeader(range);
					headers.R("Range: ");
					headers.U(range.Y());
					headers.R("\r\n");
					this.dnu(headers.b());
				}
				this.StartTransferAt(true, size);
				this.DispatchMessage(url.b(), 1, "", false);
			}
			finally
			{
				this.dnu(savedHeaders.b());
				base.CleanupTransfer();
			}
			this.CompleteDownload(this.resourceData, true);
		}
		/// <summary>
		/// Maps quota state text to a number: "normal" 0, "nearing" 1, "critical" 2, and anything
		/// else 3.
		/// </summary>
		private int ParseQuotaState(string state)
		{
			int num;
			if (this.D(state, "normal") == 0)
			{
				num = 0;
			}
			else
			{
				if (this.D(state, "nearing") == 0)
				{
					num = 1;
				}
				else
				{
					if (this.D(state, "critical") == 0)
					{
						num = 2;
					}
					else
					{
						num = 3;
					}
				}
			}
			return num;
		}
		/// <summary>
		/// Maps drive type text to a number: "personal" 0, "business" 1, and anything else 2.
		/// </summary>
		private int ParseDriveType(string driveType)
		{
			int num;
			if (this.D(driveType, "personal") == 0)
			{
				num = 0;
			}
			else
			{
				if (this.D(driveType, "business") == 0)
				{
					num = 1;
				}
				else
				{
					num = 2;
				}
			}
			return num;
		}
		private ResourceDescriptor FindResource(string id, string path)
		{
			bool hasId = ((CryptoSettings)this).W(id) > 0;
			int num = this.GetResourceCount();
			for (int i = 0; i < num; i++)
			{
				ResourceDescriptor resource = this.GetResource(i);
				// A match by id is used when an id is given, otherwise a match by path. The first
				// entry that matches is returned.
				if (hasId && this.D(id, resource.S()) == 0)
				{
					return resource;
				}
				if (!hasId && this.D(path, resource.Cm()) == 0)
				{
					return resource;
				}
			}
			return null;
		}
		protected internal void FetchResource(string id, string path, string itemPath, ResourceDescriptor resource)
		{
			this.FetchResourceDetails(id, path, itemPath, false, false, resource);
		}
		/// <summary>
		/// Reads an item's metadata into resource. With versions, the request asks for the version
		/// list instead. With expandListItem, it adds expand=listItem so ReadResource can pick up
		/// list item fields.
		/// </summary>
		protected internal void FetchResourceDetails(string id, string path, string itemPath, bool versions, bool expandListItem, ResourceDescriptor resource)
		{
			TextBuilder2 url = new TextBuilder2();
			this.BuildUrl("", id, path, itemPath, "", url);
			if (versions)
			{
				url.R("/versions");
			}
			if (expandListItem)
			{
				this.AddExtraHeader("expand", "listItem");
			}
			this.SendMessage(url.b(), 1, "");
			this.ReadResource("/json", resource);
		}
		/// <summary>
		/// Collects the ids of sites under the selected site, or from an empty site search when no
		/// site is selected. The loop follows each next link until none is returned, and the ids
		/// are joined with ';'.
		/// </summary>
		private void ListSubSites(TextBuilder2 result)
		{
			TextBuilder2 url = new TextBuilder2();
			StringList3 ids = new StringList3();
			url.V("/sites");
			if (this.siteId.S() > 0)
			{
				url.m("/%s/sites", new object[]
				{
					this.siteId.b()
				});
			}
			else
			{
				this.AddExtraHeader("search", "");
			}
			this.AddExtraHeader("$select", "id");
			this.SendMessage(url.b(), 1, "");
			this.D("/json/value");
			int num = this.E();
			while (num > 0)
			{
				// JSON array positions here are 1-based.
				for (int i = 1; i <= num; i++)
				{
					this.U("/json/value", i, "/id");
					ids.F(this.D());
				}
				if (this.I("/json/@odata.nextLink", url))
				{
					this.absoluteUrl = (this.rawUrl = true);
					this.SendMessage(url.b(), 1, "");
					num = this.E();
				}
				else
				{
					num = 0;
				}
			}
			this.JoinStrings(ids, ";", result);
		}
		private void ListUserGroups(TextBuilder2 result)
		{
			TextBuilder2 url = new TextBuilder2();
			StringList3 ids = new StringList3();
			if (this.userId.S() > 0)
			{
				url.Y("/users/%s/memberOf", new object[]
				{
					this.userId.b()
				});
			}
			else
			{
				url.V("/me/memberOf");
			}
			this.AddExtraHeader("$select", "id");
			this.SendMessage(url.b(), 1, "");
			this.D("/json/value");
			int num = this.E();
			while (num > 0)
			{
				for (int i = 1; i <= num; i++)
				{
					this.U("/json/value", i, "/@odata.type");
					if (this.D("#microsoft.graph.group", this.D()) == 0)
					{
						this.U("/json/value", i, "/id");
						ids.F(this.D());
					}
				}
				if (this.I("/json/@odata.nextLink", url))
				{
					this.absoluteUrl = (this.rawUrl = true);
					this.SendMessage(url.b(), 1, "");
					num = this.E();
				}
				else
				{
					num = 0;
				}
			}
			this.JoinStrings(ids, ";", result);
		}
		/// <summary>
		/// Common listing routine. Mode 0 lists changes through the delta path, 1 lists children, 2
		/// searches and 3 lists shared items. flag records whether the URL comes from a stored
		/// link. Such links are complete URLs, so they are sent absolute and raw and get no $top.
		/// </summary>
		private void ListItems(int mode, string query)
		{
			TextBuilder2 url = new TextBuilder2();
			bool flag = true;
			switch (mode)
			{
			case 0:
				// The special next link "latest" becomes a token=latest parameter and is cleared,
				// so the request falls through to the delta link or a fresh delta path.
				if (this.changesNextLink.yU("latest"))
				{
					this.AddExtraHeader("token", "latest");
					this.changesNextLink.c();
				}
				if (this.changesNextLink.S() > 0)
				{
					url.V(this.changesNextLink.b());
				}
				else
				{
					if (this.changesDeltaLink.S() > 0)
					{
						url.V(this.changesDeltaLink.b());
					}
					else
					{
						this.BuildItemUrl("delta", "", "", url);
						flag = false;
					}
				}
				break;
			case 1:
				if (this.childrenNextLink.S() > 0)
				{
					url.V(this.childrenNextLink.b());
				}
				else
				{
					this.BuildResourceUrl("children", "", url);
					flag = false;
				}
				break;
			case 2:
				if (this.searchNextLink.S() > 0)
				{
					url.V(this.searchNextLink.b());
				}
				else
				{
					// The search term is appended as "(q='term')" after the search action.
					this.BuildResourceUrl("search", "", url);
					url.R("(q='");
					url.Rg(query);
					url.R("')");
					flag = false;
				}
				break;
			case 3:
				if (this.childrenNextLink.S() > 0)
				{
					url.V(this.childrenNextLink.b());
				}
				else
				{
					if (this.userId.S() > 0)
					{
						url.Y("/users/%s/drive/sharedWithMe", new object[]
						{
							this.userId.b()
						});
					}
					else
					{
						url.V("/me/drive/sharedWithMe");
					}
					flag = false;
				}
				break;
			}
			if (!flag && this.maxResults > 0)
			{
				this.AddExtraIntHeader("$top", this.maxResults);
			}
			this.absoluteUrl = (this.rawUrl = flag);
			this.SendMessage(url.b(), 1, "");
			// The list is cleared unless pages are being accumulated, this call continues the same
			// mode, and it came from a stored link.
			if (!this.AccumulatePages || this.lastListMode != mode || !flag)
			{
				this.ClearResources();
			}
			this.ParseResources();
			// Mode 3 (shared items) stores its next link with mode 1, which it reads back above.
			switch (mode)
			{
			case 0:
				this.DownloadResource(this.k("/json/@odata.nextLink") ? this.D() : "");
				this.OpenPath(this.k("/json/@odata.deltaLink") ? this.D() : "");
				break;
			case 1:
			case 3:
				this.SetChildrenNextLink(this.k("/json/@odata.nextLink") ? this.D() : "");
				break;
			case 2:
				this.SetSearchNextLink(this.k("/json/@odata.nextLink") ? this.D() : "");
				break;
			}
			this.lastListMode = mode;
		}
		/// <summary>
		/// Reads every drive in the reply's value array (1-based), adds each to the library list
		/// and reports it.
		/// </summary>
		private void ParseDrives()
		{
			TextBuilder2 path = new TextBuilder2();
			this.D("/json/value");
			int num = this.E();
			for (int num2 = 1; num2 <= num; num2++)
			{
				SourceRecord drive = new SourceRecord();
				path.Y("/json/value/[%d]", new object[]
				{
					num2
				});
				this.ReadDrive(path.b(), drive);
				this.AddLibrary(drive);
				this.Report(drive.l(), drive.N(), drive.c(), drive.ut(), drive.D(), drive.X());
			}
		}
		/// <summary>
		/// Copies whichever drive properties the reply contains. A group owner's id and name
		/// overwrite a user owner's, because both go to the same setters.
		/// </summary>
		private void ReadDrive(string path, SourceRecord drive)
		{
			if (this.J(path, "/quota/deleted"))
			{
				drive.D(this.Z());
			}
			if (this.J(path, "/description"))
			{
				drive.I(this.D());
			}
			if (this.J(path, "/id"))
			{
				drive.A(this.D());
			}
			if (this.J(path, "/name"))
			{
				drive.b(this.D());
			}
			if (this.J(path, "/owner/user/id"))
			{
				drive.U(this.D());
			}
			if (this.J(path, "/owner/user/displayName"))
			{
				drive.Y(this.D());
			}
			if (this.J(path, "/owner/group/id"))
			{
				drive.U(this.D());
			}
			if (this.J(path, "/owner/group/displayName"))
			{
				drive.Y(this.D());
			}
			if (this.J(path, "/quota/remaining"))
			{
				drive.N(this.Z());
			}
			if (this.J(path, "/quota/state"))
			{
				drive.J(this.ParseQuotaState(this.D()));
			}
			if (this.J(path, "/quota/total"))
			{
				drive.l(this.Z());
			}
			if (this.J(path, "/driveType"))
			{
				drive.X(this.ParseDriveType(this.D()));
			}
			if (this.J(path, "/quota/used"))
			{
				drive.O(this.Z());
			}
		}
		/// <summary>
		/// Shared-item listings hold the item data under remoteItem, so the JSON path points there
		/// instead of at the array entry.
		/// </summary>
		private void ParseResources()
		{
			TextBuilder2 path = new TextBuilder2();
			this.D("/json/value");
			int num = this.E();
			for (int num2 = 1; num2 <= num; num2++)
			{
				ResourceDescriptor resource = new ResourceDescriptor();
				path.Y(this.listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]", new object[]
				{
					num2
				});
				this.ReadResource(path.b(), resource);
				this.AddResource(resource);
				this.WriteRecord(resource.S(), resource.Z(), resource.Cm(), resource.H(), resource.CG(), resource.E(), resource.J(), resource.CE(), resource.t(), resource.G());
			}
		}
		/// <summary>
		/// Copies whichever item properties exist under path into resource. Absent properties leave
		/// the descriptor's values unchanged, except the deleted flag, path, type and the fields
		/// set below.
		/// </summary>
		private void ReadResource(string path, ResourceDescriptor resource)
		{
			if (this.J(path, "/folder/childCount"))
			{
				resource.S(this.O());
			}
			if (this.J(path, "/fileSystemInfo/createdDateTime"))
			{
				resource.c(this.D());
			}
			if (this.J(path, "/fileSystemInfo/lastModifiedDateTime"))
			{
				resource.k(this.D());
			}
			if (this.J(path, "/file/hashes/crc32Hash"))
			{
				resource.Y(this.D());
			}
			if (this.J(path, "/createdDateTime"))
			{
				resource.J(this.D());
			}
			resource.m(this.J(path, "/deleted"));
			if (this.J(path, "/description"))
			{
				resource.X(this.D());
			}
			if (this.J(path, "/parentReference/driveId"))
			{
				resource.l(this.D());
			}
			if (this.J(path, "/eTag"))
			{
				resource.H(this.D());
			}
			if (this.J(path, "/id"))
			{
				resource.D(this.D());
			}
			if (this.J(path, "/file/mimeType"))
			{
				resource.R(this.D());
			}
			if (this.J(path, "/lastModifiedDateTime"))
			{
				resource.G(this.D());
			}
			if (this.J(path, "/name"))
			{
				resource.O(this.D());
			}
			if (this.J(path, "/parentReference/id"))
			{
				resource.Z(this.D());
			}
			// Path starts empty, so items without a parentReference path end up with an empty
			// path.
			resource.SS("");
			// The parent path is taken after its ':', and the item path is that parent path joined
			// to the name with '/'. For example, "/drive/root:/docs" and "a.txt" give
			// "/docs/a.txt".
			if (this.J(path, "/parentReference/path"))
			{
				TextBuilder2 parentPath = new TextBuilder2();
				parentPath.V(this.D());
				resource.Si(parentPath.RU(parentPath.yX(':') + 1));
				if (parentPath.S() > 0)
				{
					parentPath.Y("%s/%s", new object[]
					{
						resource.CN(),
						resource.Z()
					});
					resource.SS(parentPath.b());
				}
			}
			if (this.J(path, "/file/hashes/quickXorHash"))
			{
				resource.Sc(this.D());
			}
			if (this.J(path, "/file/hashes/sha1Hash"))
			{
				resource.Sk(this.D());
			}
			if (this.J(path, "/size"))
			{
				resource.SY(this.Z());
			}
			// Type is 0 for items with a file facet and 1 for everything else.
			resource.Sa(this.J(path, "/file") ? 0 : 1);
			if (this.J(path, "/webUrl"))
			{
				resource.SJ(this.D());
			}
			// Tries indices 2, 1 and 0, and keeps the first whose q() is non-empty; when none is,
			// index 0 stays selected.
			for (int i = 2; i >= 0; i--)
			{
				resource.U(i);
				if (((CryptoSettings)this).W(resource.q()) > 0)
				{
					break;
				}
			}
			// For a versions reply, the version ids are joined with ',' into ResourceVersions,
			// replacing any earlier list.
			if (this.getVersions && this.J(path, "/value"))
			{
				this.resourceVersions.c();
				int num = this.E();
				for (int i = 0; i < num; i++)
				{
					TextBuilder2 versionPath = new TextBuilder2();
					versionPath.Y("/value/[%d]/id", new object[]
					{
						i + 1
					});
					if (this.J(path, versionPath.b()))
					{
						if (this.resourceVersions.S() > 0)
						{
							this.resourceVersions.R(",");
						}
						this.resourceVersions.R(this.D());
					}
				}
			}
			// Expanded list item fields are stored as alternating name and value entries. Both
			// field lists are cleared first, so pending modifications from an earlier item are
			// dropped.
			if (this.ExpandListItem && this.J(path, "/listItem/fields"))
			{
				this.listItemId.c();
				this.ListItemFields.t();
				this.ModifiedListItemFields.t();
				int num = this.E();
				for (int i = 0; i < num; i++)
				{
					this.ListItemFields.F(((JsonNode)this.t()[i]).A());
					this.ListItemFields.F(((JsonNode)this.t()[i]).W());
				}
				if (this.J(path, "/listItem/id"))
				{
					this.listItemId.V(this.D());
				}
			}
		}
		/// <summary>
		/// Parses an upload-session status reply. The expiry date is stored, and the first expected
		/// range, such as "26-", gives StartByte 26. A range with no '-' or starting with '-'
		/// throws error 600.
		/// </summary>
		private void ParseUploadStatus()
		{
			TextBuilder2 range = new TextBuilder2();
			this.C.O("/json/expirationDateTime");
			this.uploadExpDate.V(this.C.Tq());
			this.C.O("/json/nextExpectedRanges/[1]");
			range.V(this.C.Tq());
			int num = range.yX('-');
			if (num > 0)
			{
				range.X(0, num);
				this.StartByte = range.t();
				return;
			}
			throw new PgpException(600, "Could not parse upload response.");
		}
		/// <summary>
		/// Rename takes precedence over Overwrite, and with neither set the conflict behaviour is
		/// "fail".
		/// </summary>
		private void UpdateConflictBehavior()
		{
			this.conflictBehavior.V(this.renameIfExists ? "rename" : (this.Overwrite ? "replace" : "fail"));
		}
		/// <summary>
		/// Creates an upload session and stores its upload URL as the resume URL plus its expiry
		/// date. A new item is addressed under the selected location by name. An existing item is
		/// addressed by its path, always with "replace" and an If-Match on its eTag when known.
		/// </summary>
		private void CreateUploadSession(ResourceDescriptor resource, bool isNew)
		{
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			savedHeaders.V(this.Bx());
			headers.V(this.Bx());
			if (headers.S() > 0 && !headers.yc("\r\n"))
			{
				headers.R("\r\n");
			}
			if (!isNew && ((CryptoSettings)this).W(resource.t()) > 0)
			{
				headers.m("If-Match: %s\r\n", new object[]
				{
					resource.t()
				});
			}
			if (isNew)
			{
				this.BuildResourceUrl("createUploadSession", resource.Z(), url);
			}
			else
			{
				this.BuildItemUrl("createUploadSession", "", resource.Cm(), url);
			}
			this.UpdateConflictBehavior();
			this.V();
			this.fkl.Tb();
			this.fkl.Z("item");
			this.fkl.Tb();
			this.fkl.I("@microsoft.graph.conflictBehavior", isNew ? this.conflictBehavior.b() : "replace", 2);
			if (isNew)
			{
				this.fkl.I("name", resource.Z(), 2);
				if (this.clientCreatedTime.S() > 0 || this.clientModifiedTime.S() > 0)
				{
					this.fkl.Z("fileSystemInfo");
					this.fkl.Tb();
					this.A("createdDateTime", this.clientCreatedTime.b(), 2);
					this.A("lastModifiedDateTime", this.clientModifiedTime.b(), 2);
					this.fkl.TD();
				}
			}
			this.fkl.TD();
			this.fkl.TD();
			try
			{
				this.dnu(headers.b());
				this.SendMessage(url.b(), 2, this.fkl.k());
			}
			finally
			{
				this.dnu(savedHeaders.b());
			}
			// Both values are required, because later fragments are sent to the upload URL and a
			// resume needs it.
			if (!this.I("/json/expirationDateTime", this.uploadExpDate) || !this.I("/json/uploadUrl", this.resumeUrl))
			{
				throw new PgpException(600, "Failed to create upload session.");
			}
		}
		/// <summary>
		/// Replaces the placeholder id "root" with the drive root's real id, fetched from Graph;
		/// other ids are left unchanged.
		/// </summary>
		private void ResolveRootId(TextBuilder2 id)
		{
			if (id.yU("root"))
			{
				TextBuilder2 url = new TextBuilder2();
				this.BuildDriveUrl(url);
				url.R("/root");
				this.AddExtraHeader("$select", "id");
				this.SendMessage(url.b(), 1, "");
				this.D("/json/id");
				id.V(this.D());
			}
		}
		/// <summary>
		/// Uploads content for a new or existing file. Empty content goes in one PUT to the content
		/// path. Other content goes through an upload session, either in fragments when a transfer
		/// is in progress or in one part. With encryption enabled, the data is first written
		/// transformed to a temporary file, whose length is used.
		/// </summary>
		private void UploadResource(ResourceDescriptor resource, bool isNew)
		{
			// Resuming from a non-zero StartByte needs the session URL from a previous upload or
			// from SetResumeUrl.
			if (this.isTransferring && this.StartByte > 0L && this.resumeUrl.S() == 0)
			{
				throw new PgpException(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			base.CheckLocalFileReadable();
			TextBuilder2 tempFile = new TextBuilder2();
			bool usesTempFile = false;
			long num = this.GetRemainingLength(this.resourceData);
			// Folders are skipped. An existing file with no data is skipped too, while a new file
			// is created even when empty.
			if (resource.CG() == 0 && (num != 0L || isNew))
			{
				if ((num > 0L || this.UploadStream != null) && base.IsEncryptionEnabled())
				{
					this.ReadTempFile(tempFile);
					this.TransformFile(tempFile.b(), true, this.resourceData, this.UploadStream);
					usesTempFile = true;
					num = this.GetLocalFileLength(tempFile.b());
				}
				TextBuilder2 savedContentType = new TextBuilder2();
				TextBuilder2 savedHeaders = new TextBuilder2();
				int num2 = this.Ig();
				try
				{
					savedContentType.V(this.Bv());
					savedHeaders.V(this.Bx());
					base.ClearLogs();
					this.SuppressLog = true;
					if (num == 0L)
					{
						TextBuilder2 contentUrl = new TextBuilder2();
						this.BuildResourceUrl("content", resource.Z(), contentUrl);
						this.UpdateConflictBehavior();
						// Values added through AddExtraHeader become query parameters in
						// BuildRequestUrl, so the conflict behaviour travels in the URL here.
						this.AddExtraHeader("@microsoft.graph.conflictBehavior", this.conflictBehavior.b());
						this.dnn("application/octet-stream");
						try
						{
							this.BeginProgress(0L);
							this.SendMessage(contentUrl.b(), 5, "");
						}
						finally
						{
							base.EndProgress();
						}
					}
					else
					{
						// A fresh session is created unless this is a resume with a start byte, in
						// which case the stored resume URL is reused.
						if (!this.isTransferring || this.StartByte <= 0L)
						{
							this.CreateUploadSession(resource, isNew);
						}
						this.dnn("application/octet-stream");
						if (this.isTransferring)
						{
							this.Ri(0);
							this.TransferFragments(num, this.resourceData, tempFile.b());
						}
						else
						{
							this.UploadInOnePart(num, tempFile.b());
						}
					}
				}
				finally
				{
					// The finally block restores content type, headers and the Ri setting, removes
					// the temporary file and resets request state, even when the upload fails.
					if (usesTempFile)
					{
						this.DeleteLocalFile(tempFile.b());
					}
					this.dnn(savedContentType.b());
					this.dnu(savedHeaders.b());
					this.Ri(num2);
					this.SuppressLog = false;
					this.ResetState();
				}
			}
		}
		/// <summary>
		/// Operations on an existing item need either RemoteId or RemotePath; otherwise error 604
		/// is thrown.
		/// </summary>
		private void RequireResource()
		{
			if (this.remoteId.S() == 0 && this.remotePath.S() == 0)
			{
				throw new PgpException(604, "A resource must be selected using RemoteId or RemotePath before attempting this operation.");
			}
		}
		/// <summary>
		/// Sends a PATCH with the item's changes and copies any client times onto the descriptor.
		/// When an expanded list item has pending field changes and a site is selected, only those
		/// fields are sent to the list item. Otherwise name, description, parent and times are sent
		/// to the drive item.
		/// </summary>
		private void UpdateMetadata(ResourceDescriptor resource)
		{
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 headers = new TextBuilder2();
			TextBuilder2 savedHeaders = new TextBuilder2();
			TextBuilder2 parent = new TextBuilder2();
			savedHeaders.V(this.Bx());
			headers.V(this.Bx());
			if (headers.S() > 0 && !headers.yc("\r\n"))
			{
				headers.R("\r\n");
			}
			if (this.ExpandListItem && this.siteId.S() > 0 && this.listItemId.S() > 0 && this.ModifiedListItemFields.X() > 0)
			{
				this.BuildDriveUrl(url);
				// The list id is fetched first because the fields path needs it. The query text in
				// this path is moved into query parameters by BuildRequestUrl.
				url.R("?select=id,list&expand=list");
				this.SendMessage(url.b(), 1, "");
				TextBuilder2 listId = new TextBuilder2();
				if (this.J("/json", "/list/id"))
				{
					listId.V(this.D());
				}
				url.Y("/sites/%s/lists/%s/items/%s/fields", new object[]
				{
					this.siteId.b(),
					listId.b(),
					this.listItemId.b()
				});
				this.V();
				this.fkl.Tb();
				// Sends each name and value pair, then clears the pending changes so they are not
				// sent twice.
				for (int i = 0; i < this.ModifiedListItemFields.X(); i += 2)
				{
					this.fkl.I(this.ModifiedListItemFields.c(i), this.ModifiedListItemFields.c(i + 1), 2);
				}
				this.fkl.TD();
				this.ModifiedListItemFields.t();
			}
			else
			{
				// When an eTag is known, If-Match makes the update apply only to that version of
				// the item.
				if (((CryptoSettings)this).W(resource.t()) > 0)
				{
					headers.m("If-Match: %s\r\n", new object[]
					{
						resource.t()
					});
				}
				this.BuildItemUrl("", resource.S(), resource.Cm(), url);
				this.UpdateConflictBehavior();
				this.V();
				this.fkl.Tb();
				this.fkl.I("@microsoft.graph.conflictBehavior", this.conflictBehavior.b(), 2);
				this.fkl.I("name", resource.Z(), 2);
				this.A("description", resource.H(), 2);
				// A parent id, with "root" resolved, takes precedence. Without one, the parent
				// path is sent as a path under the drive root.
				parent.V(resource.CU());
				this.ResolveRootId(parent);
				if (parent.S() > 0)
				{
					this.fkl.Z("parentReference");
					this.fkl.Tb();
					this.fkl.I("id", parent.b(), 2);
					this.fkl.TD();
				}
				else
				{
					if (((CryptoSettings)this).W(resource.CN()) > 0)
					{
						parent.V("/drive/root:");
						parent.R(resource.CN());
						this.fkl.Z("parentReference");
						this.fkl.Tb();
						this.fkl.I("path", parent.b(), 2);
						this.fkl.TD();
					}
				}
				if (this.clientCreatedTime.S() > 0 || this.clientModifiedTime.S() > 0)
				{
					this.fkl.Z("fileSystemInfo");
					this.fkl.Tb();
					this.A("createdDateTime", this.clientCreatedTime.b(), 2);
					this.A("lastModifiedDateTime", this.clientModifiedTime.b(), 2);
					this.fkl.TD();
				}
				this.fkl.TD();
			}
			try
			{
				this.dnu(headers.b());
				this.SendMessage(url.b(), 7, this.fkl.k());
			}
			finally
			{
				this.dnu(savedHeaders.b());
			}
			if (this.clientCreatedTime.S() > 0)
			{
				resource.c(this.clientCreatedTime.b());
			}
			if (this.clientModifiedTime.S() > 0)
			{
				resource.k(this.clientModifiedTime.b());
			}
		}
		/// <summary>
		/// Sends the whole content to the session URL in one PUT with a Content-Range covering
		/// every byte. For example, a length of 100 gives "bytes 0-99/100".
		/// </summary>
		private void UploadInOnePart(long length, string localPath)
		{
			this.AddContentRange(0L, length - 1L, length);
			bool fromBuffer = this.OpenUploadSource(localPath);
			// An empty buffer source returns without sending anything.
			if (fromBuffer && this.resourceData.J() == 0)
			{
				return;
			}
			try
			{
				this.BeginProgress(length);
				this.skipAuthorization = (this.absoluteUrl = (this.parseQueryString = true));
				if (fromBuffer)
				{
					this.SendRequest(this.resumeUrl.b(), 5, this.resourceData.c(), this.resourceData.J(), true);
				}
				else
				{
					this.SendMessage(this.resumeUrl.b(), 5, "");
				}
			}
			finally
			{
				base.EndProgress();
			}
		}
		/// <summary>
		/// Sends one fragment to the session URL, with a Content-Range starting at StartByte, and
		/// then moves StartByte to position. When the reply status text contains "202", the
		/// session's next expected range replaces that StartByte.
		/// </summary>
		protected internal override void OnFragmentReceived(ByteBuffer3 fragment, long position)
		{
			this.skipAuthorization = (this.absoluteUrl = (this.parseQueryString = true));
			this.AddContentRange(this.StartByte, this.StartByte + fragment.J() - 1L, position);
			this.SendRequest(this.resumeUrl.b(), 5, fragment.c(), fragment.J(), true);
			this.StartByte = position;
			TextBuilder2 status = new TextBuilder2();
			status.V(this.ID());
			if (status.yt("202"))
			{
				this.ParseUploadStatus();
			}
		}
		/// <summary>
		/// Sets the custom header text to this single Content-Range line, replacing whatever custom
		/// headers were set.
		/// </summary>
		private void AddContentRange(long first, long last, long total)
		{
			TextBuilder2 header = new TextBuilder2();
			header.R("Content-Range: bytes ");
			header.A(first);
			header.t('-');
			header.A(last);
			header.t('/');
			header.A(total);
			header.R("\r\n");
			this.dnu(header.b());
		}
		/// <summary>
		/// Forms the final URL. Unless it is absolute, endpoint plus "/v1.0" is prefixed. Unless it
		/// is raw, the global query parameters and any query already in path are moved into
		/// ExtraHeaders, and all of them are appended again. For example,
		/// "/me/drive/root/children?$top=5" is rebuilt with the same $top=5.
		/// </summary>
		private void BuildRequestUrl(string path, TextBuilder2 url)
		{
			if (!this.absoluteUrl)
			{
				url.V(this.endpoint.b());
				url.R("/v1.0");
			}
			url.R(path);
			url.E();
			if (this.rawUrl)
			{
				return;
			}
			for (int i = 0; i < this.queryParameters.Count; i++)
			{
				NameValuePair param = (NameValuePair)this.queryParameters[i];
				this.AddExtraHeader(param.D(), param.I());
			}
			int num = url.yX('?');
			if (num > -1)
			{
				StringList3 pairs = new StringList3();
				this.ReadLinesInto(url.RU(num + 1), "&", pairs);
				url.X(0, num);
				TextBuilder2 name = new TextBuilder2();
				TextBuilder2 value = new TextBuilder2();
				for (int i = 0; i < pairs.X(); i++)
				{
					name.V(pairs.c(i));
					int num2 = name.yX('=');
					// A pair without '=', or whose '=' is its last character, gets an empty value.
					// A pair starting with '=' has no name and is dropped.
					if (num2 < 0 || num2 >= name.S() - 1)
					{
						value.c();
					}
					else
					{
						if (num2 > 0)
						{
							value.V(name.RU(num2 + 1));
							name.X(0, num2);
						}
						else
						{
							continue;
						}
					}
					if (this.parseQueryString)
					{
						name.p();
						value.p();
						if (StringHelper2.HG(value.Y()))
						{
							value.m(value.Y());
						}
					}
					this.AddExtraHeader(name.b(), value.b());
				}
			}
			// The first parameter starts the query with '?' and the rest follow with '&', each
			// name and value added through Rg.
			for (int i = 0; i < this.ExtraHeaders.Count; i++)
			{
				NameValuePair param = (NameValuePair)this.ExtraHeaders[i];
				url.t((i > 0) ? '&' : '?');
				url.Rg(param.D());
				url.t('=');
				url.Rg(param.I());
			}
		}
		/// <summary>
		/// Reports whether any query parameter name in url matches parameter. Only names are
		/// compared, and scanning stops at a pair without a name.
		/// </summary>
		private bool HasQueryParameter(string url, string parameter)
		{
			TextBuilder2 name = new TextBuilder2();
			TextBuilder2 query = new TextBuilder2();
			query.V(url);
			int num = query.yO("?");
			if (num < 0)
			{
				return false;
			}
			query.Z(num + 1);
			while (query.S() > 0)
			{
				num = query.yO("=");
				if (num <= 0)
				{
					break;
				}
				name.c(query.b(), num);
				name.E();
				if (name.yR(parameter))
				{
					return true;
				}
				num = query.yO("&");
				if (num >= 0)
				{
					query.Z(num + 1);
				}
				else
				{
					query.c();
				}
			}
			return false;
		}
		/// <summary>
		/// A negative length means the whole body is sent.
		/// </summary>
		protected internal override void SendRequest(string path, int action, byte[] body, int length, bool checkResponse)
		{
			if (length < 0)
			{
				length = body.Length;
			}
			// An explicit authorization value is reapplied to the base when the base value is
			// empty, for example after skipAuthorization blanked it.
			if (!this.skipAuthorization && this.authorization.S() > 0 && base.Bh().Length == 0)
			{
				base.dny(this.authorization.b());
			}
			// Without an explicit value, the OAuth helper supplies the token, first refreshing it
			// when oauth.X() is true.
			if (this.oauth.b() && !this.skipAuthorization && this.authorization.S() == 0)
			{
				if (this.oauth.X())
				{
					this.oauth.J(false);
				}
				base.dny(this.oauth.A());
			}
			TextBuilder2 url = new TextBuilder2();
			TextBuilder2 savedAuthorization = new TextBuilder2();
			try
			{
				// The base authorization is blanked for this request and restored in the finally
				// block, but only when there was a value to restore.
				if (this.skipAuthorization)
				{
					savedAuthorization.V(base.Bh());
					base.dny("");
				}
				this.BuildRequestUrl(path, url);
				this.Nd(url.b());
				this.A(body, 0, length);
				this.ExecuteRequest(action, checkResponse);
			}
			finally
			{
				if (savedAuthorization.S() > 0)
				{
					base.dny(savedAuthorization.b());
				}
				if (!this.SuppressLog)
				{
					base.ClearLogs();
				}
				base.LogTransaction();
				this.ResetState();
			}
		}
		/// <summary>
		/// Clears all four per-request flags before the base reset, so a flag never carries over to
		/// the next request.
		/// </summary>
		protected internal override void ResetState()
		{
			this.parseQueryString = (this.skipAuthorization = (this.absoluteUrl = (this.rawUrl = false)));
			base.ResetState();
		}
		/// <summary>
		/// Builds "Server Error [code]: message" from the JSON error reply, or a fixed text when
		/// the reply cannot be parsed. Messages containing accessDenied, unauthenticated or
		/// Unauthorized throw error 603; others throw 600.
		/// </summary>
		protected internal override void HandleErrorResponse(TextBuilder2 response)
		{
			TextBuilder2 message = new TextBuilder2();
			this.l();
			try
			{
				this.C.I(response.b());
				this.C.Tm();
				message.V("Server Error");
				if (base.k("/json/error/code"))
				{
					message.m(" [%s]: ", new object[]
					{
						this.D()
					});
				}
				else
				{
					message.R(": ");
				}
				this.C.O("/json/error/message");
				message.R(this.C.Tq());
			}
			catch (Exception)
			{
				message.V("Unable to parse the response error from the received data.");
			}
			if (!message.yt("accessDenied") && !message.yt("unauthenticated") && !message.yt("Unauthorized"))
			{
				throw new PgpException(600, message.b());
			}
			throw new PgpException(603, message.b());
		}
		/// <summary>
		/// A URL with a tempauth query parameter has its authorization value cleared on the base
		/// before the base class handles it.
		/// </summary>
		public override void To(string url, bool[] handled)
		{
			if (this.HasQueryParameter(url, "tempauth"))
			{
				base.dny("");
			}
			base.To(url, handled);
		}
		public void LogEntry(string id, string name, string description, int type, string ownerId, string ownerName)
		{
			if (this.journal != null)
			{
				this.journal.LogEntry(id, name, description, type, ownerId, ownerName);
			}
		}
		public override void WriteCounters(int current, int total, bool[] cancel)
		{
			if (this.journal != null)
			{
				this.journal.WriteCounters(current, total, cancel);
			}
		}
		/// <summary>
		/// Forwards item records to the journal; ParseResources and GetResourceInfo call it once
		/// per item read.
		/// </summary>
		public virtual void WriteRecord(string id, string name, string path, string description, int type, string created, string modified, long size, string eTag, bool deleted)
		{
			if (this.journal != null)
			{
				this.journal.WriteRecord(id, name, path, description, type, created, modified, size, eTag, deleted);
			}
		}
	}
}
