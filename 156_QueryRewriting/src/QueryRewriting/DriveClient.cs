/*
 * Wraps the Google Drive v3 REST API on top of BoxClientBase. Public methods check their
 * arguments, stage query parameters, build a JSON body in fkl where one is needed, and send it
 * through SendMessage, DispatchMessage or SendRequest, which gets its URL from BuildRequestUrl.
 * Responses are read back by JSON path into shared collections (changes, folders, permissions,
 * resources, sharedDrives), and every parsed item is also passed to an optional IAuditReader
 * listener. The paging methods clear these collections or add to them depending on AccumulatePages
 * and the stored page tokens. Settings live in fields that Reset restores and that ApplyOption
 * exposes by name. Uploads go either as one multipart request or through a resumable session kept
 * in resumeUrl; downloads either fetch media or export native Google formats chosen by
 * GetExportMimeType.
 */
using System;

namespace QueryRewriting {
/// <summary>
/// Every request ends in SendRequest, which always logs the transaction and calls EndRequest. The
/// IAuditReader methods at the end of the class only pass items on to the listener captured in the
/// constructor.
/// </summary>
internal class DriveClient : BoxClientBase, IAuditReader, IBoxRequestHandler, IStreamWriter2
{
	/// <summary>
	/// Filled by LoadAboutInfo. GetAbout returns this same instance, not a copy.
	/// </summary>
	private AboutInfo about = new AboutInfo();
	/// <summary>
	/// One ChangeEntry per element of /json/changes, filled by ListChanges.
	/// </summary>
	private ObjectList2 changes = new ObjectList2();
	/// <summary>
	/// Filled by ListResources(true), which is the listing MoveToFolder runs. It is paged with
	/// foldersPageToken.
	/// </summary>
	private ObjectList2 folders = new ObjectList2();
	/// <summary>
	/// Filled by ListPermissions and CreatePermission. UpdatePermissions walks it and runs each
	/// entry against a resource.
	/// </summary>
	private ObjectList2 permissions = new ObjectList2();
	/// <summary>
	/// Query parameters added through AddQueryParam and returned by GetFiles. MergeQueryParams adds
	/// them to every request again, and only Reset empties the list.
	/// </summary>
	private ObjectList2 queryParams = new ObjectList2();
	/// <summary>
	/// Shared by file listings, revision listings, LoadFilesPage and LoadParents, so each of these
	/// replaces or extends the same list. FindResource, UploadFile, CreateFolder and ApplyOption's
	/// indexed options read from it.
	/// </summary>
	private ObjectList2 resources = new ObjectList2();
	private ObjectList2 sharedDrives = new ObjectList2();
	/// <summary>
	/// Holds only what the overridden SetRequestBody received. SendRequest refreshes the OAuth body
	/// data only while this has an S() of zero.
	/// </summary>
	private TextBuilder2 requestBody = new TextBuilder2();
	/// <summary>
	/// ListChanges sends this token in preference to startPageToken whenever its S() is positive,
	/// and stores each nextPageToken here.
	/// </summary>
	private TextBuilder2 pageToken = new TextBuilder2();
	/// <summary>
	/// Read and written by GetParentsFilter and SetParentsFilter, but it holds the page token of
	/// ListResources(true), not a query filter.
	/// </summary>
	private TextBuilder2 foldersPageToken = new TextBuilder2();
	private TextBuilder2 docsExportFormat = new TextBuilder2();
	private TextBuilder2 drawingsExportFormat = new TextBuilder2();
	private TextBuilder2 sheetsExportFormat = new TextBuilder2();
	private TextBuilder2 slidesExportFormat = new TextBuilder2();
	/// <summary>
	/// Returned by GetPageTokenValue. LoadStartPageToken fills it, and so does ListChanges from
	/// /json/newStartPageToken.
	/// </summary>
	private TextBuilder2 startPageToken = new TextBuilder2();
	/// <summary>
	/// Returned by GetNextPageToken and set by SetNextPageToken. ListPermissions sends it and then
	/// replaces it with the next page token or an empty value.
	/// </summary>
	private TextBuilder2 permissionsPageToken = new TextBuilder2();
	/// <summary>
	/// In-memory buffer for transfers. SendCustomRequest and DownloadFile complete responses into
	/// it, ExportFile can read the body into it, and the upload paths send from it when no stream
	/// or file applies.
	/// </summary>
	private ByteBuffer3 data = new ByteBuffer3();
	private TextBuilder2 filesPageToken = new TextBuilder2();
	private TextBuilder2 revisionsPageToken = new TextBuilder2();
	/// <summary>
	/// URL of the resumable upload session. CreateUploadSession sets it from the Location response
	/// value, and the resume and fragment steps send to it as an absolute URL.
	/// </summary>
	private TextBuilder2 resumeUrl = new TextBuilder2();
	private TextBuilder2 sharedDriveId = new TextBuilder2();
	private TextBuilder2 sharedDrivesPageToken = new TextBuilder2();
	/// <summary>
	/// The literal "default" makes each call send its own field list, and "*" is what
	/// IncludeAllFields stores when set true. Any other value replaces the field list wherever
	/// SetFieldsParam or LoadFilesPage runs.
	/// </summary>
	private TextBuilder2 requestedFields = new TextBuilder2();
	/// <summary>
	/// When set, these client times are written into create and update bodies and blank out the
	/// template resource's own times.
	/// </summary>
	private TextBuilder2 clientCreatedTime = new TextBuilder2();
	private TextBuilder2 clientModifiedTime = new TextBuilder2();
	private TextBuilder2 revisionId = new TextBuilder2();
	/// <summary>
	/// Comma-separated list that BuildResourceJson passes as a field filter when it writes an
	/// update body.
	/// </summary>
	private TextBuilder2 updateResourceFields = new TextBuilder2();
	/// <summary>
	/// Field list that ListResources gives to SetFieldsParam. In this class only Reset assigns it.
	/// </summary>
	private TextBuilder2 fileFields = new TextBuilder2();
	private bool includeFolderProperties;
	private bool includeItemsFromAllDrives;
	private int listResourcesMode;
	private int listResourcesScope;
	/// <summary>
	/// Each of the four limits uses -1 to mean that pageSize is left out of the request.
	/// maxRevisionResults is assigned only in Reset.
	/// </summary>
	private int maxPermissionResults;
	private int maxResults;
	private int maxRevisionResults;
	private int maxSharedDriveResults;
	/// <summary>
	/// Set after each ListResources call from /json/incompleteSearch, and false when that path is
	/// absent.
	/// </summary>
	private bool searchIncomplete;
	private bool transferOwnership;
	private bool useDomainAdminAccess;
	private bool useMultipartUpload;
	/// <summary>
	/// Set only in the constructor, when the first argument implements IAuditReader. Stays null
	/// otherwise, so the Read* methods do nothing.
	/// </summary>
	private IAuditReader listener = null;
	private OAuthAuthenticator oauth;
	private TextBuilder2 hostUrl = new TextBuilder2();
	/// <summary>
	/// When true, BuildRequestUrl takes the given path as the whole URL instead of prefixing
	/// hostUrl. EndRequest clears it.
	/// </summary>
	private bool useAbsoluteUrl;
	/// <summary>
	/// While true, EndRequest does nothing. ExportFile needs this so that request state survives
	/// between its two dispatches.
	/// </summary>
	private bool keepRequestOpen;
	/// <summary>
	/// z becomes the audit listener when it implements IAuditReader. The authenticator is set to
	/// Google's authorization and token endpoints with the full Drive scope before Reset applies
	/// the defaults.
	/// </summary>
	public DriveClient(object z, object ap) : base(z, ap) {
		bool aq = !(z is IAuditReader);
		if (!aq) {
			listener = (IAuditReader) z;
		}
		oauth = new OAuthAuthenticator(null, ap, this);
		oauth.c("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
		// Reset runs this same configuration again whenever base.OAuthResetData is set.
		oauth.t().F(1);
		Reset();
	}

	private void Reset() {
		useAbsoluteUrl = false;
		includeFolderProperties = false;
		includeItemsFromAllDrives = true;
		listResourcesMode = 0;
		listResourcesScope = 0;
		maxPermissionResults = -1;
		maxResults = -1;
		maxSharedDriveResults = -1;
		searchIncomplete = false;
		keepRequestOpen = false;
		transferOwnership = false;
		useDomainAdminAccess = false;
		maxRevisionResults = -1;
		this.dnn("application/json");
		about.c();
		this.changes.Clear();
		this.folders.Clear();
		this.pageToken.c();
		this.foldersPageToken.c();
		this.docsExportFormat.V("docx");
		this.drawingsExportFormat.V("png");
		this.sheetsExportFormat.V("xlsx");
		this.slidesExportFormat.V("pptx");
		this.hostUrl.V("https://www.googleapis.com");
		this.startPageToken.c();
		this.permissions.Clear();
		this.permissionsPageToken.c();
		this.queryParams.Clear();
		this.resources.Clear();
		this.data.Y();
		this.filesPageToken.c();
		this.requestedFields.V("default");
		this.resumeUrl.c();
		this.sharedDriveId.c();
		this.sharedDrives.Clear();
		this.sharedDrivesPageToken.c();
		this.clientCreatedTime.c();
		this.clientModifiedTime.c();
		this.revisionsPageToken.c();
		this.revisionId.c();
		this.requestBody.c();
		this.updateResourceFields.c();
		this.fileFields.V("files(copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink),nextPageToken,incompleteSearch");
		this.useMultipartUpload = false;
		// The OAuth endpoints are applied again only when base.OAuthResetData is set. Otherwise
		// the authenticator keeps its state across Reset.
		bool z = !base.OAuthResetData;
		if (!z) {
			this.oauth.c("https://accounts.google.com/o/oauth2/auth", "https://accounts.google.com/o/oauth2/token", "https://www.googleapis.com/auth/drive");
			this.oauth.t().F(1);
		}
	}

	public AboutInfo GetAbout() {
		AboutInfo z = this.about;
		return z;
	}

	/// <summary>
	/// Keeps its own copy so that SendRequest can tell an explicit body from OAuth data. Authorize
	/// calls the base setter directly and so leaves this copy empty.
	/// </summary>
	public override void SetRequestBody(string z) {
		this.requestBody.V(z);
		base.SetRequestBody(z);
	}

	public override string GetRequestBody() {
		string z = this.requestBody.b();
		return z;
	}

	public string GetPageToken() {
		string z = this.pageToken.b();
		return z;
	}

	/// <summary>
	/// When both the new value and the current start token pass the W test, the start token is
	/// cleared first. SetPageTokenValue does the same in reverse, so giving one token a value can
	/// clear the other.
	/// </summary>
	public void SetPageToken(string z) {
		bool ap = ((CryptoSettings) this).W(z) <= 0 || !(((CryptoSettings) this).W(this.GetPageTokenValue()) > 0);
		if (!ap) {
			this.SetPageTokenValue("");
		}
		this.pageToken.V(z);
	}

	public string GetParentsFilter() {
		string z = this.foldersPageToken.b();
		return z;
	}

	public void SetParentsFilter(string z) {
		this.foldersPageToken.V(z);
	}

	public ObjectList2 GetChanges() {
		ObjectList2 z = this.changes;
		return z;
	}

	public ObjectList2 GetFolders() {
		ObjectList2 z = this.folders;
		return z;
	}

	public int GetListResourcesMode() {
		int z = this.listResourcesMode;
		return z;
	}

	/// <summary>
	/// ListResources treats 0 as no filter, 1 as excluding folders and 2 as folders only. Any value
	/// outside 0–2 throws 202.
	/// </summary>
	public void SetListResourcesMode(int z) {
		bool ap = z >= 0 && !(z > 2);
		if (!ap) {
			throw new PgpException(202, "ListResourcesMode must be set to 0, 1, or 2.");
		}
		this.listResourcesMode = z;
	}

	public int GetListResourcesScope() {
		int z = this.listResourcesScope;
		return z;
	}

	/// <summary>
	/// WriteCorpora turns this into corpora: 0 user, 1 domain, 2 drive and 3 allDrives. Scope 2
	/// also needs SharedDriveId before listing.
	/// </summary>
	public void SetListResourcesScope(int z) {
		bool ap = z >= 0 && !(z > 3);
		if (!ap) {
			throw new PgpException(202, "ListResourcesScope must be set to 0, 1, 2, or 3.");
		}
		this.listResourcesScope = z;
	}

	public int GetMaxPermissionResults() {
		int z = this.maxPermissionResults;
		return z;
	}

	/// <summary>
	/// For example, -1 and 100 are accepted, while 0 and 101 throw 202.
	/// </summary>
	public void SetMaxPermissionResults(int z) {
		bool ap = (z == -1 || z >= 1) && !(z > 100);
		if (!ap) {
			throw new PgpException(202, "Valid values for MaxPermissionResults are -1 or 1-100 (inclusive).");
		}
		this.maxPermissionResults = z;
	}

	public int GetMaxResults() {
		int z = this.maxResults;
		return z;
	}

	/// <summary>
	/// Same rule with an upper bound of 1000. ListChanges and ListResources send the value as
	/// pageSize.
	/// </summary>
	public void SetMaxResults(int z) {
		bool ap = (z == -1 || z >= 1) && !(z > 1000);
		if (!ap) {
			throw new PgpException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
		}
		this.maxResults = z;
	}

	public void SetRevisionsPageToken(string z) {
		this.revisionsPageToken.V(z);
	}

	public int GetMaxSharedDriveResults() {
		int z = this.maxSharedDriveResults;
		return z;
	}

	public void SetMaxSharedDriveResults(int z) {
		bool ap = (z == -1 || z >= 1) && !(z > 100);
		if (!ap) {
			throw new PgpException(202, "Valid values for MaxSharedDriveResults are -1 or 1-100 (inclusive).");
		}
		this.maxSharedDriveResults = z;
	}

	public string GetPageTokenValue() {
		string z = this.startPageToken.b();
		return z;
	}

	/// <summary>
	/// Mirror of SetPageToken: a start token with a value clears pageToken when that token also
	/// passes W.
	/// </summary>
	public void SetPageTokenValue(string z) {
		bool ap = ((CryptoSettings) this).W(z) <= 0 || !(((CryptoSettings) this).W(this.GetPageToken()) > 0);
		if (!ap) {
			this.SetPageToken("");
		}
		this.startPageToken.V(z);
	}

	/// <summary>
	/// This pair works on permissionsPageToken, the paging token of ListPermissions.
	/// </summary>
	public string GetNextPageToken() {
		string z = this.permissionsPageToken.b();
		return z;
	}

	public void SetNextPageToken(string z) {
		this.permissionsPageToken.V(z);
	}

	public ObjectList2 GetPermissions() {
		ObjectList2 z = this.permissions;
		return z;
	}

	/// <summary>
	/// Returns queryParams, the list that AddQueryParam fills, not file results.
	/// </summary>
	public ObjectList2 GetFiles() {
		ObjectList2 z = this.queryParams;
		return z;
	}

	/// <summary>
	/// BT and ddw work on RangeHeader, the same value that ApplyOption's Range option and
	/// DownloadFile use.
	/// </summary>
	public override string BT() {
		string z = this.RangeHeader.b();
		return z;
	}

	public override void ddw(string z) {
		this.RangeHeader.V(z);
	}

	public byte[] GetBytes() {
		byte[] z = this.data.c();
		return z;
	}

	public void SetBytes(byte[] z) {
		this.data.b(z);
	}

	public string GetFilesPageToken() {
		string z = this.filesPageToken.b();
		return z;
	}

	public void SetFilesPageToken(string z) {
		this.filesPageToken.V(z);
	}

	/// <summary>
	/// Returns resources, so the contents are revisions or files depending on which listing ran
	/// last.
	/// </summary>
	public ObjectList2 GetRevisions() {
		ObjectList2 z = this.resources;
		return z;
	}

	public string GetResumeUrl() {
		string z = this.resumeUrl.b();
		return z;
	}

	public void SetResumeUrl(string z) {
		this.resumeUrl.V(z);
	}

	public string GetSharedDriveId() {
		string z = this.sharedDriveId.b();
		return z;
	}

	public void SetSharedDriveId(string z) {
		this.sharedDriveId.V(z);
	}

	public string GetSharedDrivesPageToken() {
		string z = this.sharedDrivesPageToken.b();
		return z;
	}

	public void SetSharedDrivesPageToken(string z) {
		this.sharedDrivesPageToken.V(z);
	}

	public ObjectList2 GetSharedDrives() {
		ObjectList2 z = this.sharedDrives;
		return z;
	}

	/// <summary>
	/// The HTTP settings object comes from the OAuth authenticator, the same one the constructor
	/// and Reset configure.
	/// </summary>
	public HttpSettings GetHttpSettings() {
		HttpSettings z = this.oauth.t();
		return z;
	}

	public override void Restart() {
		base.Restart();
		this.Reset();
	}

	/// <summary>
	/// Dispatches a named option. For each name matched by z.U, when z.k() holds the current value
	/// is returned as text; otherwise a value read from z is stored and the method returns an empty
	/// string. Numeric options go through their checking setters, so bad values throw 202. Names
	/// not handled here go to the OAuth authenticator when it accepts them, then to the base class.
	/// </summary>
	protected internal override string ApplyOption(ConfigReader z) {
		int ap;
		TextBuilder2 aq;
		bool bf = !z.U("ClientCreatedTime");
		if (!bf) {
			bf = !z.k();
			if (!bf) {
				return this.clientCreatedTime.b();
			}
			this.clientCreatedTime.V(z.J());
		} else {
			bf = !z.U("ClientModifiedTime");
			if (!bf) {
				bf = !z.k();
				if (!bf) {
					return this.clientModifiedTime.b();
				}
				this.clientModifiedTime.V(z.J());
			} else {
				bf = !z.U("DocsExportFormat");
				if (!bf) {
					bf = !z.k();
					if (!bf) {
						return this.docsExportFormat.b();
					}
					this.docsExportFormat.V(z.J());
				} else {
					bf = !z.U("DrawingsExportFormat");
					if (!bf) {
						bf = !z.k();
						if (!bf) {
							return this.drawingsExportFormat.b();
						}
						this.drawingsExportFormat.V(z.J());
					} else {
						// HostName and URL are two names for hostUrl, the prefix BuildRequestUrl
						// puts before relative paths.
						bf = !z.U("HostName") && !z.U("URL");
						if (!bf) {
							bf = !z.k();
							if (!bf) {
								return this.hostUrl.b();
							}
							this.hostUrl.V(z.J());
						} else {
							// IconLink, NormalizedFileName and ResourceKey are read-only and
							// indexed into resources by z.S(). An index outside 0 to Count-1
							// throws 605. When z.k() is false, these names fall through to the
							// later checks.
							bf = !z.U("IconLink") || !z.k();
							if (!bf) {
								ap = z.S();
								bf = ap >= 0 && ap < this.resources.Count;
								if (!bf) {
									throw new PgpException(605, "Invalid index.");
								}
								return ((FileResource) this.resources[ap]).D();
							}
							bf = !z.U("IncludeFolderProperties");
							if (!bf) {
								bf = !z.k();
								if (!bf) {
									return this.includeFolderProperties ? "True" : "False";
								}
								this.includeFolderProperties = z.X();
							} else {
								bf = !z.U("IncludeItemsFromAllDrives");
								if (!bf) {
									bf = !z.k();
									if (!bf) {
										return this.includeItemsFromAllDrives ? "True" : "False";
									}
									this.includeItemsFromAllDrives = z.X();
								} else {
									bf = !z.U("ListResourcesMode");
									if (!bf) {
										bf = !z.k();
										if (!bf) {
											return "" + this.GetListResourcesMode();
										}
										this.SetListResourcesMode(z.l());
									} else {
										bf = !z.U("ListResourcesScope");
										if (!bf) {
											bf = !z.k();
											if (!bf) {
												return "" + this.GetListResourcesScope();
											}
											this.SetListResourcesScope(z.l());
										} else {
											bf = !z.U("MaxPermissionResults");
											if (!bf) {
												bf = !z.k();
												if (!bf) {
													return "" + this.GetMaxPermissionResults();
												}
												this.SetMaxPermissionResults(z.l());
											} else {
												bf = !z.U("MaxResults");
												if (!bf) {
													bf = !z.k();
													if (!bf) {
														return "" + this.GetMaxResults();
													}
													this.SetMaxResults(z.l());
												} else {
													bf = !z.U("MaxSharedDriveResults");
													if (!bf) {
														bf = !z.k();
														if (!bf) {
															return "" + this.GetMaxSharedDriveResults();
														}
														this.SetMaxSharedDriveResults(z.l());
													} else {
														// Result comes from GetNormalizedFileName, so an
														// invalid export format setting can throw 202 while
														// only reading this option.
														bf = !z.U("NormalizedFileName") || !z.k();
														if (!bf) {
															ap = z.S();
															bf = ap >= 0 && ap < this.resources.Count;
															if (!bf) {
																throw new PgpException(605, "Invalid index.");
															}
															aq = new TextBuilder2();
															this.GetNormalizedFileName((FileResource) this.resources[ap], aq);
															return aq.b();
														}
														bf = !z.U("ResourceKey") || !z.k();
														if (!bf) {
															ap = z.S();
															bf = ap >= 0 && ap < this.resources.Count;
															if (!bf) {
																throw new PgpException(605, "Invalid index.");
															}
															return ((FileResource) this.resources[ap]).uD();
														}
														// Read-only. C# turns the bool into True or False.
														bf = !z.U("SearchIncomplete") || !z.k();
														if (!bf) {
															return "" + this.searchIncomplete;
														}
														bf = !z.U("SharedDriveId");
														if (!bf) {
															bf = !z.k();
															if (!bf) {
																return this.GetSharedDriveId();
															}
															this.SetSharedDriveId(z.J());
														} else {
															bf = !z.U("SheetsExportFormat");
															if (!bf) {
																bf = !z.k();
																if (!bf) {
																	return this.sheetsExportFormat.b();
																}
																this.sheetsExportFormat.V(z.J());
															} else {
																bf = !z.U("SlidesExportFormat");
																if (!bf) {
																	bf = !z.k();
																	if (!bf) {
																		return this.slidesExportFormat.b();
																	}
																	this.slidesExportFormat.V(z.J());
																} else {
																	bf = !z.U("TransferOwnership");
																	if (!bf) {
																		bf = !z.k();
																		if (!bf) {
																			return this.transferOwnership ? "True" : "False";
																		}
																		this.transferOwnership = z.X();
																	} else {
																		bf = !z.U("UseDomainAdminAccess");
																		if (!bf) {
																			bf = !z.k();
																			if (!bf) {
																				return this.useDomainAdminAccess ? "True" : "False";
																			}
																			this.useDomainAdminAccess = z.X();
																		} else {
																			// A read returns True when yR accepts "*". A write
																			// of true stores "*" and a write of false stores
																			// "default", which discards any custom
																			// RequestedFields value.
																			bf = !z.U("IncludeAllFields");
																			if (!bf) {
																				bf = !z.k();
																				if (!bf) {
																					return this.requestedFields.yR("*") ? "True" : "False";
																				}
																				bf = !z.X();
																				if (!bf) {
																					this.requestedFields.V("*");
																				} else {
																					this.requestedFields.V("default");
																				}
																			} else {
																				bf = !z.U("RequestedFields");
																				if (!bf) {
																					bf = !z.k();
																					if (!bf) {
																						return this.requestedFields.b();
																					}
																					this.requestedFields.V(z.J());
																				} else {
																					bf = !z.U("RevisionId");
																					if (!bf) {
																						bf = !z.k();
																						if (!bf) {
																							return this.revisionId.b();
																						}
																						this.revisionId.V(z.J());
																					} else {
																						bf = !z.U("UpdateResourceFields");
																						if (!bf) {
																							bf = !z.k();
																							if (!bf) {
																								return this.updateResourceFields.b();
																							}
																							this.updateResourceFields.V(z.J());
																						} else {
																							// Options the authenticator claims through
																							// oauth.b(z) are answered by it and never reach the
																							// base class.
																							bf = this.oauth == null || !this.oauth.b(z);
																							if (!bf) {
																								return this.oauth.X(z);
																							}
																							// A LogLevel write goes to both the authenticator
																							// and the base class; a read is answered by the base
																							// class alone.
																							bf = !z.U("LogLevel");
																							if (!bf) {
																								bf = !z.k();
																								if (!bf) {
																									return base.ApplyOption(z);
																								}
																								this.oauth.X(z);
																								return base.ApplyOption(z);
																							}
																							// Range shares RangeHeader with BT, ddw and
																							// DownloadFile.
																							bf = !z.U("Range");
																							if (!bf) {
																								bf = !z.k();
																								if (!bf) {
																									return this.RangeHeader.b();
																								}
																								this.RangeHeader.V(z.J());
																							} else {
																								return base.ApplyOption(z);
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
		return "";
	}

	/// <summary>
	/// Adds parents without removing any. UpdateParents sends nothing when the folder list in ap is
	/// empty.
	/// </summary>
	public void AddToFolders(string z, string ap) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		this.UpdateParents(z, "", ap);
	}

	/// <summary>
	/// Stored for every later request until Reset. MergeQueryParams joins a q value with the other
	/// q filters using AND.
	/// </summary>
	public void AddQueryParam(string z, string ap) {
		this.SetHeader(this.queryParams, z, ap, false);
	}

	/// <summary>
	/// Role must be 0–5 but not 3, which WriteRole writes as owner. Type must be 0 or 1, which
	/// WritePermissionType writes as user and group. The entry is built with U(1) and run through
	/// ExecutePermissionAction, and the new permission Id is read from /json/id.
	/// </summary>
	public string AddPermission(string z, int ap, int aq, string be) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		this.ValidateArgument(be, "Must specify an email when calling this method.");
		bool bf = !(ap >= 0 && ap <= 5 && ap != 3);
		if (!bf) {
		} else {
			throw new PgpException(202, "Invalid role, must be 0, 1, 2, 4, or 5.");
		}
		bf = !(aq >= 0 && !(aq > 1));
		if (!bf) {
		} else {
			throw new PgpException(202, "Invalid permission type, must be 0 or 1.");
		}
		PermissionEntry bg = new PermissionEntry();
		bg.J(ap);
		bg.k(aq);
		bg.W(be);
		bg.U(1);
		this.ExecutePermissionAction(z, bg);
		this.D("/json/id");
		string bh = base.D();
		return bh;
	}

	/// <summary>
	/// Adds prompt=consent when oauth.t().H() holds and no prompt parameter exists yet. The
	/// authenticator's body data then goes through the base setter, which leaves requestBody empty
	/// so SendRequest keeps refreshing that data.
	/// </summary>
	public void Authorize() {
		bool z = !this.oauth.t().H() || this.oauth.YH("prompt").Length != 0;
		if (!z) {
			this.oauth.U().Add(new LabelPair("prompt", "consent"));
		}
		this.oauth.J(true);
		base.SetRequestBody(this.oauth.A());
	}

	/// <summary>
	/// Sends a body with the new name, the comma-separated parent Ids from aq and
	/// ClientModifiedTime to /drive/v3/files/{id}/copy, and returns the copy's Id. Example:
	/// CopyFile("abc", "Copy", "f1,f2") targets /drive/v3/files/abc/copy with parents f1 and f2.
	/// </summary>
	public string CopyFile(string z, string ap, string aq) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		this.ValidateArgument(ap, "Must specify a new name when calling this method.");
		TextBuilder2 be = new TextBuilder2();
		StringList3 bf = new StringList3();
		be.V("/drive/v3/files");
		be.t('/');
		be.Rg(z);
		be.R("/copy");
		this.ReadLinesInto(aq, ",", bf);
		this.AddExtraHeader("supportsAllDrives", "true");
		// Every JSON body in this class comes from the same sequence: V(), fkl.Tb(), the field
		// writers, fkl.TD(), and then fkl.k() is handed to the send call. Keep that order when
		// adding fields.
		this.V();
		this.fkl.Tb();
		this.X("name", ap);
		this.I("parents", bf, 2);
		base.A("modifiedTime", this.clientModifiedTime.b(), 2);
		this.fkl.TD();
		this.SendMessage(be.b(), 2, this.fkl.k());
		this.D("/json/id");
		string bg = base.D();
		return bg;
	}

	/// <summary>
	/// Creates a folder under the comma-separated parents in ap and returns its Id. With
	/// IncludeFolderProperties set and at least one entry in resources, resources[0] supplies
	/// description and starred. It also supplies its own times, but only where the matching client
	/// time setting is empty.
	/// </summary>
	public string CreateFolder(string z, string ap) {
		this.ValidateArgument(z, "Must specify a name when calling this method.");
		StringList3 aq = new StringList3();
		this.ReadLinesInto(ap, ",", aq);
		this.AddExtraHeader("supportsAllDrives", "true");
		this.V();
		this.fkl.Tb();
		this.X("kind", "drive#file");
		this.X("name", z);
		this.X("mimeType", "application/vnd.google-apps.folder");
		this.I("parents", aq, 2);
		base.A("createdTime", this.clientCreatedTime.b(), 2);
		base.A("modifiedTime", this.clientModifiedTime.b(), 2);
		bool be = !this.includeFolderProperties || !(this.resources.Count > 0);
		if (!be) {
			FileResource bf = (FileResource) this.resources[0];
			base.A("createdTime", this.clientCreatedTime.S() > 0 ? "" : bf.c(), 2);
			base.A("description", bf.l(), 2);
			base.A("modifiedTime", this.clientModifiedTime.S() > 0 ? "" : bf.m(), 2);
			base.A("starred", bf.uW() ? "true" : "", 4);
		}
		this.fkl.TD();
		this.SendMessage("/drive/v3/files", 2, this.fkl.k());
		this.D("/json/id");
		string bg = base.D();
		return bg;
	}

	/// <summary>
	/// ap is sent as the requestId query parameter, and the body carries only kind and name. Both
	/// arguments must be non-empty.
	/// </summary>
	public string CreateSharedDrive(string z, string ap) {
		this.ValidateArgument(z, "Must specify a name when calling this method.");
		this.ValidateArgument(ap, "Must specify a non-empty request Id when calling this method.");
		this.AddExtraHeader("requestId", ap);
		this.V();
		this.fkl.Tb();
		this.X("kind", "drive#drive");
		this.X("name", z);
		this.fkl.TD();
		this.SendMessage("/drive/v3/drives", 2, this.fkl.k());
		this.D("/json/id");
		string aq = base.D();
		return aq;
	}

	/// <summary>
	/// With RevisionId set, the target is /drive/v3/files/{id}/revisions/{RevisionId}. With
	/// RevisionId empty, the request goes to the file path itself.
	/// </summary>
	public void DeleteRevision(string z) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		TextBuilder2 ap = new TextBuilder2();
		ap.V("/drive/v3/files");
		ap.t('/');
		ap.Rg(z);
		this.AddExtraHeader("supportsAllDrives", "true");
		bool aq = this.revisionId.S() <= 0;
		if (!aq) {
			ap.R("/revisions/");
			ap.Rg(this.revisionId.b());
		}
		this.SendMessage(ap.b(), 6, "");
	}

	public void DeleteSharedDrive(string z) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		TextBuilder2 ap = new TextBuilder2();
		ap.V("/drive/v3/drives");
		ap.t('/');
		ap.Rg(z);
		this.SendMessage(ap.b(), 6, "");
	}

	/// <summary>
	/// Fetches mimeType and size first, and refuses a resource whose kt() is 1 with 607. When ap is
	/// empty, GetExportMimeType picks an export type from the resource's MIME type. If a type
	/// results, the file is exported; otherwise its media is downloaded using the fetched size.
	/// </summary>
	public void DownloadResource(string z, string ap) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		FileResource aq = new FileResource();
		this.FetchResource(z, "mimeType,size", aq);
		bool be = !(aq.kt() == 1);
		if (!be) {
			throw new PgpException(607, "The specified resource is a folder and cannot be downloaded.");
		}
		TextBuilder2 bf = new TextBuilder2();
		TextBuilder2 bg = new TextBuilder2();
		bf.V(ap);
		be = !(bf.S() == 0);
		if (!be) {
			bf.V(aq.E());
			this.GetExportMimeType(bf, bg);
		}
		be = bf.S() <= 0;
		if (!be) {
			// The extension goes to LocalPath.k only when a local path is set, an extension exists
			// and yc does not find it on the path already. OnLocalLocationChanged is raised after
			// that change.
			be = this.LocalPath.F() <= 0 || !(bg.S() > 0);
			if (!be) {
				TextBuilder2 bh = new TextBuilder2();
				TextBuilder2 bk = new TextBuilder2();
				bh.V(this.LocalPath.p());
				bk.ym(bg);
				bh.O();
				bk.O();
				be = bh.yc(bk.b());
				if (!be) {
					this.LocalPath.k(bg.b());
					this.OnLocalLocationChanged(this.LocalPath);
				}
			}
			this.ExportFile(z, bf.b());
		} else {
			this.DownloadFile(z, aq.uX());
		}
	}

	/// <summary>
	/// Sends action code 6 with an empty body to /drive/v3/files/trash, and parses no response
	/// data.
	/// </summary>
	public void ListTrashedFiles() {
		TextBuilder2 z = new TextBuilder2();
		z.V("/drive/v3/files");
		z.R("/trash");
		this.SendMessage(z.b(), 6, "");
	}

	/// <summary>
	/// about.c() runs only after the request returns, so a call that throws leaves the previous
	/// values in place. Each field is then copied only when its JSON path exists.
	/// </summary>
	public void LoadAboutInfo() {
		this.SetFieldsParam("canCreateDrives,storageQuota(usageInDrive,limit,usage,usageInDriveTrash),user(emailAddress,displayName,permissionId)");
		this.SendMessage("/drive/v3/about", 1, "");
		this.about.c();
		bool z = !this.k("/json/canCreateDrives");
		if (!z) {
			this.about.R(this.b());
		}
		z = !this.k("/json/storageQuota/usageInDrive");
		if (!z) {
			this.about.p(base.Z());
		}
		z = !this.k("/json/user/emailAddress");
		if (!z) {
			this.about.W(base.D());
		}
		z = !this.k("/json/user/displayName");
		if (!z) {
			this.about.F(base.D());
		}
		z = !this.k("/json/user/permissionId");
		if (!z) {
			this.about.U(base.D());
		}
		z = !this.k("/json/storageQuota/limit");
		if (!z) {
			this.about.J(base.Z());
		}
		z = !this.k("/json/storageQuota/usage");
		if (!z) {
			this.about.k(base.Z());
		}
		z = !this.k("/json/storageQuota/usageInDriveTrash");
		if (!z) {
			this.about.c(base.Z());
		}
	}

	/// <summary>
	/// The token is stored through SetPageTokenValue, which can clear pageToken. ListChanges calls
	/// this method itself when it holds neither token.
	/// </summary>
	public void LoadStartPageToken() {
		TextBuilder2 z = new TextBuilder2();
		z.V("/drive/v3/changes");
		z.R("/startPageToken");
		this.AddExtraHeader("supportsAllDrives", "true");
		this.AddOptionalHeader("driveId", this.sharedDriveId.b());
		this.SendMessage(z.b(), 1, "");
		this.D("/json/startPageToken");
		this.SetPageTokenValue(base.D());
	}

	/// <summary>
	/// Despite its name, this reads one existing permission of a file, folder or shared drive. That
	/// permission becomes the only entry of permissions, and the permission page token is emptied.
	/// </summary>
	public void CreatePermission(string z, string ap) {
		this.ValidateNotEmpty(z, "Must specify a file, folder, or shared drive Id when calling this method.", true);
		this.ValidateNotEmpty(ap, "Must specify a permission Id when calling this method.", true);
		TextBuilder2 aq = new TextBuilder2();
		PermissionEntry be = new PermissionEntry();
		aq.V("/drive/v3/files");
		aq.t('/');
		aq.Rg(z);
		aq.R("/permissions/");
		aq.Rg(ap);
		this.AddExtraHeader("supportsAllDrives", "true");
		this.SetFieldsParam("allowFileDiscovery,domain,emailAddress,id,role,type");
		this.AddExtraHeaderIf(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
		this.SendMessage(aq.b(), 1, "");
		this.ParsePermission("/json", be);
		this.permissions.Clear();
		this.SetNextPageToken("");
		this.permissions.Add(be);
		this.ReadSummary(be.S(), be.G(), be.F(), be.Y(), be.c(), be.A());
	}

	/// <summary>
	/// Fetches each comma-separated Id in z, one at a time, into a temporary list, so a failure
	/// partway leaves resources as they were. Only after every fetch succeeds are resources
	/// replaced and the matching page token emptied: the revisions token when RevisionId is set,
	/// the files token otherwise.
	/// </summary>
	public void LoadFilesPage(string z) {
		StringList3 ap = new StringList3();
		bool aq = this.revisionId.S() > 0;
		this.ReadLinesInto(z, ",", ap);
		try {
			ObjectList2 be = new ObjectList2();
			for (int bf = 0; bf < ap.X(); bf++) {
				FileResource bg = new FileResource();
				TextBuilder2 bh = new TextBuilder2();
				// When requestedFields is "default", a fixed list is used; it is the shorter
				// revision list when RevisionId is set.
				bool bk = !this.requestedFields.yR("default");
				if (!bk) {
					bh.V(aq ? "id,mimeType,modifiedTime,originalFilename,md5Checksum,size" : "copyRequiresWriterPermission,createdTime,description,fullFileExtension,iconLink,id,md5Checksum,mimeType,modifiedTime,name,originalFilename,owners(displayName,emailAddress),parents,driveId,resourceKey,size,starred,trashed,viewedByMe,webViewLink");
				} else {
					bh.V(this.requestedFields.b());
				}
				this.FetchResource(ap.c(bf), bh.b(), bg);
				be.Add(bg);
			}
			bool bl = !aq;
			if (!bl) {
				this.resources.Clear();
				this.SetRevisionsPageToken("");
			} else {
				this.resources.Clear();
				this.SetFilesPageToken("");
			}
			for (int bm = 0; bm < be.Count; bm++) {
				FileResource bo = (FileResource) be[bm];
				this.resources.Add(bo);
				this.ReadDetail(bo.X(), bo.ut(), bo.N(), bo.l(), bo.kt(), bo.uE(), bo.c(), bo.m(), bo.uX(), bo.um());
			}
		} finally {
			this.EndRequest();
		}
	}

	/// <summary>
	/// Replaces sharedDrives with the one drive read, empties its page token and reports the drive
	/// to the listener.
	/// </summary>
	public void LoadSharedDrive(string z) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		TextBuilder2 ap = new TextBuilder2();
		SharedDriveEntry aq = new SharedDriveEntry();
		ap.V("/drive/v3/drives");
		ap.t('/');
		ap.Rg(z);
		this.SetFieldsParam("capabilities,createdTime,hidden,id,name,restrictions");
		this.AddExtraHeaderIf(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
		this.SendMessage(ap.b(), 1, "");
		this.ParseSharedDrive("/json", aq);
		this.sharedDrives.Clear();
		this.SetSharedDrivesPageToken("");
		this.sharedDrives.Add(aq);
		this.ReadTrailer(aq.b(), aq.Y(), aq.G(), aq.O(), aq.F(), aq.E());
	}

	public void ResumeUpload() {
		this.ValidateArgument(this.resumeUrl.b(), "ResumeURL must be set before calling this method.");
		int z = this.Ig();
		TextBuilder2 ap = new TextBuilder2();
		TextBuilder2 aq = new TextBuilder2();
		ap.V(this.Bx());
		aq.R("Content-Length: 0\r\n");
		aq.R("Content-Range: bytes */*\r\n");
		this.Ri(0);
		this.dnu(aq.b());
		try {
			this.useAbsoluteUrl = true;
			this.SendMessage(this.resumeUrl.b(), 5, "");
		} catch (PgpException) {
			bool bf = this.CheckResumeResponse() <= 0;
			if (!bf) {
				throw;
			}
		} finally {
			this.Ri(z);
			this.dnu(ap.b());
			this.useAbsoluteUrl = false;
		}
	}

	/// <summary>
	/// Example flow: with no tokens, LoadStartPageToken runs first and its token is sent. A
	/// response with nextPageToken stores that token in pageToken for the next call, and the last
	/// page stores newStartPageToken instead. driveId is sent only when includeItemsFromAllDrives
	/// is set.
	/// </summary>
	public void ListChanges() {
		bool z = this.pageToken.S() != 0 || this.startPageToken.S() != 0;
		if (!z) {
			this.LoadStartPageToken();
		}
		this.AddExtraHeader("pageToken", this.pageToken.S() > 0 ? this.pageToken.b() : this.startPageToken.b());
		this.AddExtraHeader("supportsAllDrives", "true");
		z = !this.includeItemsFromAllDrives;
		if (!z) {
			this.AddExtraHeader("includeItemsFromAllDrives", "true");
			this.AddOptionalHeader("driveId", this.sharedDriveId.b());
		}
		this.AddIntHeaderIf(!(this.maxResults == -1), "pageSize", this.maxResults);
		this.SendMessage("/drive/v3/changes", 1, "");
		// Existing changes are kept only when AccumulatePages is on and a pageToken was sent. The
		// check runs before the token is replaced below.
		z = this.AccumulatePages && this.pageToken.S() != 0;
		if (!z) {
			this.changes.Clear();
		}
		this.ParseChanges();
		z = !this.k("/json/nextPageToken");
		if (!z) {
			this.SetPageToken(base.D());
		} else {
			z = !this.k("/json/newStartPageToken");
			if (!z) {
				this.SetPageTokenValue(base.D());
			}
		}
	}

	/// <summary>
	/// Despite its name, this moves nothing. It lists items whose parents include any of the given
	/// folders into folders, paged by foldersPageToken. Example: "f1,f2" gives q = 'f1' in parents
	/// or 'f2' in parents. No folder Id at all throws 604.
	/// </summary>
	public void MoveToFolder(string z) {
		StringList3 ap = new StringList3();
		this.ReadLinesInto(z, ",", ap);
		bool aq = !(ap.X() == 0);
		if (!aq) {
			throw new PgpException(604, "Must supply at least one folder Id when calling this method.");
		}
		TextBuilder2 be = new TextBuilder2();
		for (int bf = 0; bf < ap.X(); bf++) {
			bool bg = bf <= 0;
			if (!bg) {
				be.R(" or ");
			}
			be.t('\'');
			be.R(ap.c(bf));
			be.R("' in parents");
		}
		this.SetHeader(this.ExtraHeaders, "q", be.b(), true);
		this.ListResources(true);
	}

	/// <summary>
	/// Looks up the resource's parents, then loads each parent into resources through
	/// LoadFilesPage. Logging is suppressed during the lookup and turned back on in finally.
	/// </summary>
	public void LoadParents(string z) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		FileResource ap = new FileResource();
		try {
			this.SuppressLog = true;
			this.ClearLogs();
			this.FetchResource(z, "parents", ap);
			this.LoadFilesPage(ap.uN());
		} finally {
			this.SuppressLog = false;
		}
	}

	/// <summary>
	/// Pages through the permissions of a file, folder or shared drive using permissionsPageToken
	/// and MaxPermissionResults. The list is kept only when AccumulatePages is on and a token was
	/// sent. After the last page the token is empty.
	/// </summary>
	public void ListPermissions(string z) {
		this.ValidateNotEmpty(z, "Must specify a file, folder, or shared drive Id when calling this method.", true);
		TextBuilder2 ap = new TextBuilder2();
		ap.V("/drive/v3/files");
		ap.t('/');
		ap.Rg(z);
		ap.R("/permissions");
		this.AddExtraHeader("supportsAllDrives", "true");
		this.SetFieldsParam("permissions(allowFileDiscovery,domain,emailAddress,id,role,type),nextPageToken");
		this.AddOptionalHeader("pageToken", this.permissionsPageToken.b());
		this.AddIntHeaderIf(!(this.maxPermissionResults == -1), "pageSize", this.maxPermissionResults);
		this.AddExtraHeaderIf(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
		this.SendMessage(ap.b(), 1, "");
		bool aq = this.AccumulatePages && this.permissionsPageToken.S() != 0;
		if (!aq) {
			this.permissions.Clear();
		}
		this.ParsePermissions();
		this.SetNextPageToken(this.k("/json/nextPageToken") ? base.D() : "");
	}

	public void ListFolderFiles() {
		this.ListResources(false);
	}

	/// <summary>
	/// Revisions go into resources, the same list file listings use, and each one is parsed by
	/// ParseRevision.
	/// </summary>
	public void ListRevisions(string z) {
		this.ValidateNotEmpty(z, "Must specify a file Id when calling this method.", true);
		TextBuilder2 ap = new TextBuilder2();
		ap.V("/drive/v3/files");
		ap.t('/');
		ap.Rg(z);
		ap.R("/revisions");
		this.AddIntHeaderIf(!(this.maxRevisionResults == -1), "pageSize", this.maxRevisionResults);
		this.AddOptionalHeader("pageToken", this.revisionsPageToken.b());
		this.SetFieldsParam("revisions(id,mimeType,modifiedTime,originalFilename,md5Checksum,size),nextPageToken");
		this.SendMessage(ap.b(), 1, "");
		bool aq = this.AccumulatePages && this.revisionsPageToken.S() != 0;
		if (!aq) {
			this.resources.Clear();
		}
		this.ParseRevisions();
		this.SetRevisionsPageToken(this.k("/json/nextPageToken") ? base.D() : "");
	}

	/// <summary>
	/// Same paging pattern as ListPermissions, using sharedDrivesPageToken and
	/// MaxSharedDriveResults.
	/// </summary>
	public void ListSharedDrives() {
		this.SetFieldsParam("drives(capabilities,createdTime,hidden,id,name,restrictions),nextPageToken");
		this.AddOptionalHeader("pageToken", this.sharedDrivesPageToken.b());
		this.AddIntHeaderIf(!(this.maxSharedDriveResults == -1), "pageSize", this.maxSharedDriveResults);
		this.AddExtraHeaderIf(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
		this.SendMessage("/drive/v3/drives", 1, "");
		bool z = this.AccumulatePages && this.sharedDrivesPageToken.S() != 0;
		if (!z) {
			this.sharedDrives.Clear();
		}
		this.ParseSharedDrives();
		this.SetSharedDrivesPageToken(this.k("/json/nextPageToken") ? base.D() : "");
	}

	/// <summary>
	/// Reads the current parents and passes them as the parents to remove, while ap supplies the
	/// ones to add. This replaces every current parent with the folders in ap in a single request.
	/// </summary>
	public void MoveResource(string z, string ap) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		FileResource aq = new FileResource();
		try {
			this.SuppressLog = true;
			this.ClearLogs();
			this.FetchResource(z, "parents", aq);
			this.UpdateParents(z, aq.uN(), ap);
		} finally {
			this.SuppressLog = false;
		}
	}

	public void RemoveFromFolders(string z, string ap) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		this.UpdateParents(z, ap, "");
	}

	/// <summary>
	/// Builds an entry holding only the permission Id with U(3), and hands it to
	/// ExecutePermissionAction.
	/// </summary>
	public void DeletePermission(string z, string ap) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		this.ValidateNotEmpty(ap, "Must specify a permission Id when calling this method.", true);
		PermissionEntry aq = new PermissionEntry();
		aq.F(ap);
		aq.U(3);
		this.ExecutePermissionAction(z, aq);
	}

	public void RestoreResource(string z) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		this.SetTrashed(z, false);
	}

	/// <summary>
	/// Only the six listed action codes pass; any other throws 202. /drive/v3, plus a slash when ap
	/// lacks one, is put in front, so "files/abc" becomes /drive/v3/files/abc. The response is
	/// completed into data, which GetBytes returns.
	/// </summary>
	public void SendCustomRequest(string z, string ap, string aq) {
		int be = ((TransferCore) this).ParseHttpAction(z, 1);
		switch (be) {
			case 1:
			case 3:
			case 2:
			case 5:
			case 7:
			case 6:
			break;
			default:
			throw new PgpException(202, "HttpMethod must be GET, HEAD, POST, PUT, PATCH, or DELETE.");
		}
		bool bf = !(((CryptoSettings) this).W(ap) == 0);
		if (!bf) {
			throw new PgpException(202, "RequestPath must not be empty.");
		}
		TextBuilder2 bg = new TextBuilder2();
		bg.V("/drive/v3");
		bf = ap[0] == '/';
		if (!bf) {
			bg.t('/');
		}
		bg.R(ap);
		this.RunTransfer(false, -1L, false);
		this.DispatchMessage(bg.b(), be, aq, false);
		this.CompleteDownload(this.data, false);
		bf = !base.G();
		if (!bf) {
			TextBuilder2 bh = new TextBuilder2();
			this.ReadErrorText(bh);
			this.HandleSuccessResponse(bh);
		}
	}

	/// <summary>
	/// The path ends in /hide when ap is true and in /unhide when it is false, and the body is
	/// empty.
	/// </summary>
	public void SetSharedDriveHidden(string z, bool ap) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		TextBuilder2 aq = new TextBuilder2();
		aq.V("/drive/v3/drives");
		aq.t('/');
		aq.Rg(z);
		aq.R(ap ? "/hide" : "/unhide");
		this.SendMessage(aq.b(), 2, "");
	}

	public void TrashResource(string z) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		this.SetTrashed(z, true);
	}

	/// <summary>
	/// Runs every entry in permissions against resource z, in list order. The first failure stops
	/// the loop and is rethrown with its original code and a message naming the index, such as
	/// "...at index 2: &lt;original message&gt;". Entries before that index have already been sent.
	/// </summary>
	public void UpdatePermissions(string z) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		this.ClearLogs();
		this.SuppressLog = true;
		for (int ap = 0; ap < this.permissions.Count; ap++) {
			PermissionEntry aq = (PermissionEntry) this.permissions[ap];
			try {
				this.ExecutePermissionAction(z, aq);
			} catch (Exception be) {
				this.SuppressLog = false;
				TextBuilder2 bf = new TextBuilder2();
				bf.V("The following error occurred while processing the Permission item at index ");
				bf.J(ap);
				bf.R(": ");
				bf.R(PgpException.D(be));
				throw new PgpException(PgpException.I(be), bf.b());
			}
		}
		this.SuppressLog = false;
	}

	/// <summary>
	/// The entry in resources found by FindResource is both the source of the metadata and the
	/// target of the update; 604 when none matches.
	/// </summary>
	public void UpdateResource(string z) {
		this.ValidateNotEmpty(z, "Must specify a resource Id when calling this method.", true);
		FileResource ap = this.FindResource(z);
		bool aq = !(ap == null);
		if (!aq) {
			TextBuilder2 be = new TextBuilder2();
			be.V("Could not find an item in the Resource");
			be.R("s collection property");
			be.R(" with the specified resource Id.");
			throw new PgpException(604, be.b());
		}
		this.UploadResource("", "", ap, true);
	}

	/// <summary>
	/// When the W test on the name and both masks are all zero, the method returns without sending
	/// anything. Otherwise the masks are checked and a body with the name and the chosen
	/// restriction fields is sent.
	/// </summary>
	public void UpdateSharedDrive(string z, string ap, int aq, int be) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		bool bf = ((CryptoSettings) this).W(ap) != 0 || aq != 0 || be != 0;
		if (!bf) {
			return;
		}
		// Only the four low bits are valid: 1 adminManagedRestrictions, 2
		// copyRequiresWriterPermission, 4 domainUsersOnly and 8 driveMembersOnly. For example, 16
		// in either mask throws 202.
		bf = (aq | 15) == 15;
		if (!bf) {
			throw new PgpException(202, "Invalid flag present in SetRestrictions value.");
		}
		bf = (be | 15) == 15;
		if (!bf) {
			throw new PgpException(202, "Invalid flag present in UnsetRestrictions value.");
		}
		bf = (aq & be) == 0;
		if (!bf) {
			throw new PgpException(202, "No flag may be present in both SetRestrictions and UnsetRestrictions.");
		}
		TextBuilder2 bg = new TextBuilder2();
		bg.V("/drive/v3/drives");
		bg.t('/');
		bg.Rg(z);
		this.AddExtraHeaderIf(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
		this.V();
		this.fkl.Tb();
		base.A("name", ap, 2);
		bf = aq == 0 && be == 0;
		if (!bf) {
			this.fkl.Z("restrictions");
			this.fkl.Tb();
			// Example: SetRestrictions 5 and UnsetRestrictions 2 give a union of 7. That writes
			// adminManagedRestrictions true, copyRequiresWriterPermission false and
			// domainUsersOnly true, and leaves out driveMembersOnly.
			int bh = aq | be;
			bf = !this.HasFlag(bh, 1);
			if (!bf) {
				this.Y("adminManagedRestrictions", this.HasFlag(aq, 1));
			}
			bf = !this.HasFlag(bh, 2);
			if (!bf) {
				this.Y("copyRequiresWriterPermission", this.HasFlag(aq, 2));
			}
			bf = !this.HasFlag(bh, 4);
			if (!bf) {
				this.Y("domainUsersOnly", this.HasFlag(aq, 4));
			}
			bf = !this.HasFlag(bh, 8);
			if (!bf) {
				this.Y("driveMembersOnly", this.HasFlag(aq, 8));
			}
			this.fkl.TD();
		}
		this.fkl.TD();
		this.SendMessage(bg.b(), 7, this.fkl.k());
	}

	/// <summary>
	/// Same role rule as AddPermission. The entry carries the permission Id, the new role and U(2).
	/// </summary>
	public void UpdatePermission(string z, string ap, int aq) {
		this.ValidateNotEmpty(z, "Must specify a shared drive Id when calling this method.", true);
		this.ValidateNotEmpty(ap, "Must specify a permission Id when calling this method.", true);
		bool be = !(aq >= 0 && aq <= 5 && aq != 3);
		if (!be) {
		} else {
			throw new PgpException(202, "Invalid role, must be 0, 1, 2, 4, or 5.");
		}
		PermissionEntry bf = new PermissionEntry();
		bf.F(ap);
		bf.J(aq);
		bf.U(2);
		this.ExecutePermissionAction(z, bf);
	}

	/// <summary>
	/// resources[0], when present, is the template for the new file's metadata. It afterwards
	/// receives the new Id through p(), the same member ParseFile uses for /id, and the Id is also
	/// returned.
	/// </summary>
	public string UploadFile(string z, string ap) {
		this.ValidateArgument(z, "Must specify a file name to use as the new resource name when calling this method.");
		FileResource aq = this.resources.Count > 0 ? (FileResource) this.resources[0] : null;
		this.UploadResource(z, ap, aq, false);
		this.D("/json/id");
		bool be = aq == null;
		if (!be) {
			aq.p(base.D());
		}
		string bf = base.D();
		return bf;
	}

	/// <summary>
	/// Sends the caller's field list when requestedFields is "default", and otherwise sends the
	/// requestedFields value through AddOptionalHeader.
	/// </summary>
	private void SetFieldsParam(string z) {
		bool ap = !this.requestedFields.yR("default");
		if (!ap) {
			this.AddExtraHeader("fields", z);
		} else {
			this.AddOptionalHeader("fields", this.requestedFields.b());
		}
	}

	/// <summary>
	/// Branches on the value from ap.p(): 0 sends nothing. 1 targets the permissions collection,
	/// and higher values add the permission Id from S() to the path.
	/// </summary>
	private void ExecutePermissionAction(string z, PermissionEntry ap) {
		int aq = ap.p();
		bool be = !(aq == 0);
		if (!be) {
		} else {
			TextBuilder2 bf = new TextBuilder2();
			bf.V("/drive/v3/files");
			bf.t('/');
			bf.Rg(z);
			bf.R("/permissions");
			be = aq < 2;
			if (!be) {
				bf.t('/');
				bf.Rg(ap.S());
			}
			this.AddExtraHeader("supportsAllDrives", "true");
			this.AddExtraHeaderIf(this.useDomainAdminAccess, "useDomainAdminAccess", "true");
			this.V();
			// Only values 1 and 2 carry a body with the role. Value 1 also sends the type, then
			// the email for type 0 or 1, or allowFileDiscovery for higher types, plus the domain
			// for type 2. transferOwnership is added only for these two values.
			be = aq != 1 && aq != 2;
			if (!be) {
				this.AddExtraHeaderIf(this.transferOwnership, "transferOwnership", "true");
				TextBuilder2 bg = new TextBuilder2();
				this.fkl.Tb();
				this.WriteRole(ap.G(), bg);
				this.X("role", bg.b());
				be = !(aq == 1);
				if (!be) {
					this.WritePermissionType(ap.F(), bg);
					this.X("type", bg.b());
					be = ap.F() > 1;
					if (!be) {
						this.X("emailAddress", ap.Y());
					} else {
						be = ap.F() != 2;
						if (!be) {
							this.X("domain", ap.c());
						}
						this.Y("allowFileDiscovery", ap.A());
					}
				}
				this.fkl.TD();
			}
			// Maps 1 to transport code 2, 2 to 7 and every other value to 6. After sending, U(0)
			// runs on the entry, and for value 1 the new Id is read from /json/id into F.
			int bh;
			switch (aq) {
				case 1:
				bh = 2;
				break;
				case 2:
				bh = 7;
				break;
				default:
				bh = 6;
				break;
			}
			int bk = bh;
			this.SendMessage(bf.b(), bk, this.fkl.k());
			ap.U(0);
			be = aq != 1;
			if (!be) {
				this.D("/json/id");
				ap.F(base.D());
			}
		}
	}

	/// <summary>
	/// Writes file metadata into fkl: z as name, ap as mimeType and, from template aq, description,
	/// starred and times. For updates (be true) the fields go through the updateResourceFields
	/// filter and trashed is written. Creates instead write createdTime and the template's parents.
	/// ClientModifiedTime, when set, blanks the template's value and is written last.
	/// </summary>
	private void BuildResourceJson(string z, string ap, FileResource aq, bool be) {
		StringList3 bf = new StringList3();
		bool bg = !be;
		if (!bg) {
			this.ReadLinesInto(this.updateResourceFields.b(), ",", bf);
		}
		this.V();
		this.fkl.Tb();
		this.X("kind", "drive#file");
		this.X("name", z);
		this.J("mimeType", ap, 2, bf);
		bg = !(aq == null);
		if (!bg) {
		} else {
			bg = aq.kt() == 1;
			if (!bg) {
				this.b("copyRequiresWriterPermission", aq.k(), bf);
			}
			this.J("description", aq.l(), 2, bf);
			this.J("modifiedTime", this.clientModifiedTime.S() > 0 ? "" : aq.m(), 2, bf);
			this.b("starred", aq.uW(), bf);
			bg = be;
			if (!bg) {
				StringList3 bh = new StringList3();
				base.A("createdTime", this.clientCreatedTime.S() > 0 ? "" : aq.c(), 2);
				this.ReadLinesInto(aq.uN(), ",", bh);
				this.I("parents", bh, 2);
			}
			bg = !be;
			if (!bg) {
				this.b("trashed", aq.um(), bf);
			}
		}
		bg = be;
		if (!bg) {
			base.A("createdTime", this.clientCreatedTime.b(), 2);
		}
		this.J("modifiedTime", this.clientModifiedTime.b(), 2, bf);
		this.fkl.TD();
	}

	/// <summary>
	/// Fetches media with alt=media, or a revision's media when RevisionId is set. The extra-header
	/// text saved from Bx() is restored and CleanupTransfer runs in finally, before
	/// CompleteDownload moves the result into data.
	/// </summary>
	public void DownloadFile(string z, long ap) {
		TextBuilder2 aq = new TextBuilder2();
		TextBuilder2 be = new TextBuilder2();
		TextBuilder2 bf = new TextBuilder2();
		try {
			bf.V(this.Bx());
			aq.V("/drive/v3/files");
			aq.t('/');
			aq.Rg(z);
			this.AddExtraHeader("alt", "media");
			this.AddExtraHeader("supportsAllDrives", "true");
			this.PrepareResume(true);
			bool bh = this.revisionId.S() <= 0;
			if (!bh) {
				aq.R("/revisions/");
				aq.Rg(this.revisionId.b());
			}
			// A resume offset or an explicit RangeHeader adds a Range line built by
			// BuildRangeHeader to the extra-header text, with a CRLF before it when the text does
			// not end in one.
			bh = this.StartByte <= 0L && !(this.RangeHeader.S() > 0);
			if (!bh) {
				be.V(this.Bx());
				bh = be.S() <= 0 || be.yc("\r\n");
				if (!bh) {
					be.R("\r\n");
				}
				TextBuilder2 bk = new TextBuilder2();
				this.BuildRangeHeader(bk);
				be.R("Range: ");
				be.R(bk.b());
				be.R("\r\n");
				this.dnu(be.b());
			}
			// ap of 0 or more tells RunTransfer the size is known; -1 leaves it open.
			this.RunTransfer(true, ap, (ap >= 0L));
			this.DispatchMessage(aq.b(), 1, "", false);
		} finally {
			this.dnu(bf.b());
			this.CleanupTransfer();
		}
		this.CompleteDownload(this.data, true);
	}

	/// <summary>
	/// Two dispatches against /export. The first (code 3) runs with keepRequestOpen set, so
	/// EndRequest does not discard the Content-Length response value that starts the transfer. The
	/// second (code 1) fetches the body. With no local path and no DownloadStream, the body is read
	/// into data.
	/// </summary>
	private void ExportFile(string z, string ap) {
		this.CheckOverwrite();
		TextBuilder2 aq = new TextBuilder2();
		try {
			aq.V("/drive/v3/files");
			aq.t('/');
			aq.Rg(z);
			aq.R("/export");
			this.AddExtraHeader("mimeType", ap);
			this.AddExtraHeader("supportsAllDrives", "true");
			this.AddHeader("Range", "bytes=0-");
			this.AddHeader("Accept-Encoding", "identity");
			this.keepRequestOpen = true;
			this.DispatchMessage(aq.b(), 3, "", false);
			this.keepRequestOpen = false;
			this.StartTransferAt(false, this.q(this.FindCookie("Content-Length")));
			this.DispatchMessage(aq.b(), 1, "", false);
		} finally {
			this.keepRequestOpen = false;
			this.CleanupTransfer();
		}
		bool be = this.LocalPath.F() != 0 || this.DownloadStream != null;
		if (!be) {
			this.ReadBodyTo(this.data);
		}
	}

	/// <summary>
	/// Linear search that returns the first entry whose X() compares equal to z under D, or null.
	/// </summary>
	protected internal FileResource FindResource(string z) {
		for (int ap = 0; ap < this.resources.Count; ap++) {
			FileResource aq = (FileResource) this.resources[ap];
			bool be = !(this.D(z, aq.X()) == 0);
			if (!be) {
				return aq;
			}
		}
		return null;
	}

	/// <summary>
	/// "drive" maps to 1 and every other change type to 0.
	/// </summary>
	private int ParseChangeType(string z) {
		int ap = this.D(z, "drive") == 0 ? 1 : 0;
		return ap;
	}

	/// <summary>
	/// Values outside 1–3 fall back to "user", the same text as scope 0.
	/// </summary>
	private void WriteCorpora(int z, TextBuilder2 ap) {
		switch (z) {
			case 3:
			ap.V("allDrives");
			break;
			case 2:
			ap.V("drive");
			break;
			case 1:
			ap.V("domain");
			break;
			default:
			ap.V("user");
			break;
		}
	}

	/// <summary>
	/// Sets ap to the resource's name and adds the export extension GetExportMimeType gives for its
	/// MIME type, unless yc reports that the name already carries it. Native types that have no
	/// export mapping keep the bare name.
	/// </summary>
	private void GetNormalizedFileName(FileResource z, TextBuilder2 ap) {
		TextBuilder2 aq = new TextBuilder2();
		TextBuilder2 be = new TextBuilder2();
		ap.V(z.ut());
		aq.V(z.E());
		bool bh = ap.S() <= 0 || !(aq.S() > 0);
		if (!bh) {
			this.GetExportMimeType(aq, be);
			bh = aq.S() <= 0 || !(be.S() > 0);
			if (!bh) {
				TextBuilder2 bf = new TextBuilder2();
				TextBuilder2 bg = new TextBuilder2();
				bf.ym(ap);
				bg.ym(be);
				bf.O();
				bg.O();
				bh = bf.yc(bg.b());
				if (!bh) {
					ap.R(be.b());
				}
			}
		}
	}

	/// <summary>
	/// Strings not listed, reader among them, map to 0, which WriteRole writes back as reader.
	/// </summary>
	private int ParseRole(string z) {
		bool ap = !(this.D(z, "organizer") == 0);
		if (!ap) {
			return 5;
		}
		ap = !(this.D(z, "fileOrganizer") == 0);
		if (!ap) {
			return 4;
		}
		ap = !(this.D(z, "owner") == 0);
		if (!ap) {
			return 3;
		}
		ap = !(this.D(z, "writer") == 0);
		if (!ap) {
			return 2;
		}
		ap = !(this.D(z, "commenter") == 0);
		if (!ap) {
			return 1;
		}
		return 0;
	}

	private void WriteRole(int z, TextBuilder2 ap) {
		switch (z) {
			case 5:
			ap.V("organizer");
			break;
			case 4:
			ap.V("fileOrganizer");
			break;
			case 3:
			ap.V("owner");
			break;
			case 2:
			ap.V("writer");
			break;
			case 1:
			ap.V("commenter");
			break;
			default:
			ap.V("reader");
			break;
		}
	}

	/// <summary>
	/// Types not listed map to 0, which WritePermissionType writes back as user.
	/// </summary>
	private int ParsePermissionType(string z) {
		bool ap = !(this.D(z, "anyone") == 0);
		if (!ap) {
			return 3;
		}
		ap = !(this.D(z, "domain") == 0);
		if (!ap) {
			return 2;
		}
		ap = !(this.D(z, "group") == 0);
		if (!ap) {
			return 1;
		}
		return 0;
	}

	private void WritePermissionType(int z, TextBuilder2 ap) {
		switch (z) {
			case 3:
			ap.V("anyone");
			break;
			case 2:
			ap.V("domain");
			break;
			case 1:
			ap.V("group");
			break;
			default:
			ap.V("user");
			break;
		}
	}

	/// <summary>
	/// Runs FetchResource with logging suppressed, and SuppressLog is turned off again even when
	/// the fetch throws.
	/// </summary>
	protected internal void LoadResource(string z, string ap, FileResource aq) {
		try {
			this.SuppressLog = true;
			this.ClearLogs();
			this.FetchResource(z, ap, aq);
		} finally {
			this.SuppressLog = false;
		}
	}

	/// <summary>
	/// With RevisionId set, the revision path is used without supportsAllDrives and the result is
	/// parsed as a revision. Otherwise the file is parsed by ParseFile.
	/// </summary>
	private void FetchResource(string z, string ap, FileResource aq) {
		TextBuilder2 be = new TextBuilder2();
		be.V("/drive/v3/files");
		be.t('/');
		be.Rg(z);
		this.AddOptionalHeader("fields", ap);
		bool bf = this.revisionId.S() <= 0;
		if (!bf) {
			be.R("/revisions/");
			be.Rg(this.revisionId.b());
		} else {
			this.AddExtraHeader("supportsAllDrives", "true");
		}
		this.SendMessage(be.b(), 1, "");
		bf = this.revisionId.S() <= 0;
		if (!bf) {
			this.ParseRevision("/json", aq);
		} else {
			this.ParseFile("/json", aq);
		}
	}

	/// <summary>
	/// Scope 2 without SharedDriveId throws 604 before anything is sent. The page token is the
	/// folders token when z is true and the files token otherwise, and the corpora value comes from
	/// WriteCorpora.
	/// </summary>
	private void ListResources(bool z) {
		bool ap = this.listResourcesScope != 2 || this.sharedDriveId.S() != 0;
		if (!ap) {
			throw new PgpException(604, "SharedDrive must be set to a valid shared drive Id when ListResourcesScope is set to 2.");
		}
		TextBuilder2 aq = new TextBuilder2();
		this.AddExtraHeader("supportsAllDrives", "true");
		this.WriteCorpora(this.listResourcesScope, aq);
		this.AddExtraHeader("corpora", aq.b());
		this.SetFieldsParam(this.fileFields.b());
		this.AddOptionalHeader("pageToken", z ? this.foldersPageToken.b() : this.filesPageToken.b());
		this.AddIntHeaderIf(!(this.maxResults == -1), "pageSize", this.maxResults);
		// Scopes 2 and 3 always send includeItemsFromAllDrives, and scope 2 also sends driveId.
		this.AddExtraHeaderIf(this.listResourcesScope >= 2 || this.includeItemsFromAllDrives, "includeItemsFromAllDrives", "true");
		this.AddExtraHeaderIf(this.listResourcesScope == 2, "driveId", this.sharedDriveId.b());
		// Mode 1 adds a q filter excluding the folder MIME type, and mode 2 adds one keeping only
		// folders. MergeQueryParams later joins these with any other q.
		ap = !(this.listResourcesMode == 1);
		if (!ap) {
			this.SetHeader(this.ExtraHeaders, "q", "mimeType != 'application/vnd.google-apps.folder'", true);
		} else {
			ap = !(this.listResourcesMode == 2);
			if (!ap) {
				this.SetHeader(this.ExtraHeaders, "q", "mimeType = 'application/vnd.google-apps.folder'", true);
			}
		}
		this.SendMessage("/drive/v3/files", 1, "");
		// For a folder listing, folders is cleared unless AccumulatePages is on and
		// foldersPageToken was sent. For a file listing, resources is cleared unless
		// AccumulatePages is on and filesPageToken was sent.
		ap = !z || this.AccumulatePages && this.foldersPageToken.S() != 0;
		if (!ap) {
			this.folders.Clear();
		} else {
			ap = this.AccumulatePages && this.filesPageToken.S() != 0;
			if (!ap) {
				this.resources.Clear();
			}
		}
		this.ParseFiles(z);
		ap = !z;
		if (!ap) {
			this.SetParentsFilter(this.k("/json/nextPageToken") ? base.D() : "");
		} else {
			this.SetFilesPageToken(this.k("/json/nextPageToken") ? base.D() : "");
		}
		this.searchIncomplete = this.k("/json/incompleteSearch") && this.b();
	}

	/// <summary>
	/// ap lists parents to remove and aq parents to add, both comma-separated. When both come out
	/// empty nothing is sent. ClientModifiedTime, when set, is the only body field.
	/// </summary>
	private void UpdateParents(string z, string ap, string aq) {
		TextBuilder2 be = new TextBuilder2();
		TextBuilder2 bf = new TextBuilder2();
		this.ReadLinesToText(ap, ",", be);
		this.ReadLinesToText(aq, ",", bf);
		bool bg = be.S() != 0 || bf.S() != 0;
		if (!bg) {
		} else {
			TextBuilder2 bh = new TextBuilder2();
			bh.V("/drive/v3/files");
			bh.t('/');
			bh.Rg(z);
			this.AddExtraHeader("supportsAllDrives", "true");
			this.AddExtraHeader("fields", "id,parents");
			this.AddOptionalHeader("removeParents", be.b());
			this.AddOptionalHeader("addParents", bf.b());
			this.V();
			bg = this.clientModifiedTime.S() <= 0;
			if (!bg) {
				this.fkl.Tb();
				base.A("modifiedTime", this.clientModifiedTime.b(), 2);
				this.fkl.TD();
			}
			this.SendMessage(bh.b(), 7, this.fkl.k());
		}
	}

	/// <summary>
	/// JSON array elements are addressed from 1, so the first change is /json/changes/[1]. Each
	/// parsed entry is added to changes and reported through ReadHeader.
	/// </summary>
	private void ParseChanges() {
		TextBuilder2 z = new TextBuilder2();
		z.V("/json/changes");
		this.D(z.b());
		int ap = this.E();
		for (int aq = 0; aq < ap; aq++) {
			ChangeEntry be = new ChangeEntry();
			z.V("/json/changes");
			z.R("/[");
			z.J(aq + 1);
			z.t(']');
			this.ParseChange(z.b(), be);
			this.changes.Add(be);
			this.ReadHeader(be.k(), be.Y(), be.c(), be.J(), be.m());
		}
	}

	/// <summary>
	/// Each field is copied only when its path exists under z. changeType goes through
	/// ParseChangeType.
	/// </summary>
	private void ParseChange(string z, ChangeEntry ap) {
		bool aq = !this.J(z, "/removed");
		if (!aq) {
			ap.S(this.b());
		}
		aq = !this.J(z, "/fileId");
		if (!aq) {
			ap.c(base.D());
		}
		aq = !this.J(z, "/driveId");
		if (!aq) {
			ap.k(base.D());
		}
		aq = !this.J(z, "/time");
		if (!aq) {
			ap.Y(base.D());
		}
		aq = !this.J(z, "/changeType");
		if (!aq) {
			ap.J(this.ParseChangeType(base.D()));
		}
	}

	private void ParsePermissions() {
		TextBuilder2 z = new TextBuilder2();
		z.V("/json/permissions");
		this.D(z.b());
		int ap = this.E();
		for (int aq = 0; aq < ap; aq++) {
			PermissionEntry be = new PermissionEntry();
			z.V("/json/permissions");
			z.R("/[");
			z.J(aq + 1);
			z.t(']');
			this.ParsePermission(z.b(), be);
			this.permissions.Add(be);
			this.ReadSummary(be.S(), be.G(), be.F(), be.Y(), be.c(), be.A());
		}
	}

	/// <summary>
	/// U(0) is applied before any field is read, and each field is then copied only when present.
	/// </summary>
	private void ParsePermission(string z, PermissionEntry ap) {
		ap.U(0);
		bool aq = !this.J(z, "/allowFileDiscovery");
		if (!aq) {
			ap.R(this.b());
		}
		aq = !this.J(z, "/domain");
		if (!aq) {
			ap.p(base.D());
		}
		aq = !this.J(z, "/emailAddress");
		if (!aq) {
			ap.W(base.D());
		}
		aq = !this.J(z, "/id");
		if (!aq) {
			ap.F(base.D());
		}
		aq = !this.J(z, "/role");
		if (!aq) {
			ap.J(this.ParseRole(base.D()));
		}
		aq = !this.J(z, "/type");
		if (!aq) {
			ap.k(this.ParsePermissionType(base.D()));
		}
	}

	/// <summary>
	/// Same 1-based walk as ParseChanges over /json/revisions, adding each entry to resources and
	/// reporting it through ReadDetail.
	/// </summary>
	private void ParseRevisions() {
		TextBuilder2 z = new TextBuilder2();
		z.V("/json/revisions");
		this.D(z.b());
		int ap = this.E();
		for (int aq = 0; aq < ap; aq++) {
			FileResource be = new FileResource();
			z.V("/json/revisions");
			z.R("/[");
			z.J(aq + 1);
			z.t(']');
			this.ParseRevision(z.b(), be);
			this.resources.Add(be);
			this.ReadDetail(be.X(), be.ut(), be.N(), be.l(), be.kt(), be.uE(), be.c(), be.m(), be.uX(), be.um());
		}
	}

	/// <summary>
	/// Kp(2) is set before any field is read. A revision carries only id, mimeType, modifiedTime,
	/// originalFilename, md5Checksum and size.
	/// </summary>
	private void ParseRevision(string z, FileResource ap) {
		ap.Kp(2);
		bool aq = !this.J(z, "/id");
		if (!aq) {
			ap.p(base.D());
		}
		aq = !this.J(z, "/mimeType");
		if (!aq) {
			ap.m(base.D());
		}
		aq = !this.J(z, "/modifiedTime");
		if (!aq) {
			ap.I(base.D());
		}
		aq = !this.J(z, "/originalFilename");
		if (!aq) {
			ap.E(base.D());
		}
		aq = !this.J(z, "/md5Checksum");
		if (!aq) {
			ap.q(base.D());
		}
		aq = !this.J(z, "/size");
		if (!aq) {
			ap.Kc(base.Z());
		}
	}

	/// <summary>
	/// z true sends each entry to folders and false sends it to resources; either way it is
	/// reported through ReadDetail.
	/// </summary>
	private void ParseFiles(bool z) {
		TextBuilder2 ap = new TextBuilder2();
		ap.V("/json/files");
		this.D(ap.b());
		int aq = this.E();
		for (int be = 0; be < aq; be++) {
			FileResource bf = new FileResource();
			ap.V("/json/files");
			ap.R("/[");
			ap.J(be + 1);
			ap.t(']');
			this.ParseFile(ap.b(), bf);
			bool bg = !z;
			if (!bg) {
				this.folders.Add(bf);
			} else {
				this.resources.Add(bf);
			}
			this.ReadDetail(bf.X(), bf.ut(), bf.N(), bf.l(), bf.kt(), bf.uE(), bf.c(), bf.m(), bf.uX(), bf.um());
		}
	}

	/// <summary>
	/// Only the first owner ([1]) is read. Every field is optional and copied only when its path
	/// exists.
	/// </summary>
	private void ParseFile(string z, FileResource ap) {
		bool aq = !this.J(z, "/copyRequiresWriterPermission");
		if (!aq) {
			ap.U(!this.b());
		}
		aq = !this.J(z, "/createdTime");
		if (!aq) {
			ap.c(base.D());
		}
		aq = !this.J(z, "/description");
		if (!aq) {
			ap.N(base.D());
		}
		aq = !this.J(z, "/fullFileExtension");
		if (!aq) {
			ap.F(base.D());
		}
		aq = !this.J(z, "/iconLink");
		if (!aq) {
			ap.J(base.D());
		}
		aq = !this.J(z, "/id");
		if (!aq) {
			ap.p(base.D());
		}
		aq = !this.J(z, "/md5Checksum");
		if (!aq) {
			ap.q(base.D());
		}
		aq = !this.J(z, "/mimeType");
		if (!aq) {
			ap.m(base.D());
			// Kp gets 1 when the MIME type compares equal to the folder type under D, and 0
			// otherwise.
			ap.Kp(this.D(ap.E(), "application/vnd.google-apps.folder") == 0 ? 1 : 0);
		}
		aq = !this.J(z, "/modifiedTime");
		if (!aq) {
			ap.I(base.D());
		}
		aq = !this.J(z, "/name");
		if (!aq) {
			ap.O(base.D());
		}
		aq = !this.J(z, "/originalFilename");
		if (!aq) {
			ap.E(base.D());
		}
		aq = !this.J(z, "/owners/[1]/displayName");
		if (!aq) {
			ap.t(base.D());
		}
		aq = !this.J(z, "/owners/[1]/emailAddress");
		if (!aq) {
			ap.b(base.D());
		}
		// The parents array is walked from 1 and joined with commas, so ["a","b"] gives "a,b".
		// That is the form UpdateParents and BuildResourceJson split on commas again.
		aq = !this.J(z, "/parents");
		if (!aq) {
			TextBuilder2 be = new TextBuilder2();
			be.V(z);
			be.R("/parents");
			StringList3 bf = new StringList3();
			int bg = this.E();
			for (int bh = 1; bh <= bg; bh++) {
				this.V(be.b(), bh);
				bf.F(base.D());
			}
			this.JoinStrings(bf, ",", be);
			ap.V(be.b());
		}
		aq = !this.J(z, "/driveId");
		if (!aq) {
			ap.KF(base.D());
		}
		aq = !this.J(z, "/resourceKey");
		if (!aq) {
			ap.KU(base.D());
		}
		aq = !this.J(z, "/size");
		if (!aq) {
			ap.Kc(base.Z());
		}
		aq = !this.J(z, "/starred");
		if (!aq) {
			ap.KN(this.b());
		}
		aq = !this.J(z, "/trashed");
		if (!aq) {
			ap.KJ(this.b());
		}
		aq = !this.J(z, "/viewedByMe");
		if (!aq) {
			ap.Kq(this.b());
		}
		aq = !this.J(z, "/webViewLink");
		if (!aq) {
			ap.Km(base.D());
		}
	}

	private void ParseSharedDrives() {
		TextBuilder2 z = new TextBuilder2();
		z.V("/json/drives");
		this.D(z.b());
		int ap = this.E();
		for (int aq = 0; aq < ap; aq++) {
			SharedDriveEntry be = new SharedDriveEntry();
			z.V("/json/drives");
			z.R("/[");
			z.J(aq + 1);
			z.t(']');
			this.ParseSharedDrive(z.b(), be);
			this.sharedDrives.Add(be);
			this.ReadTrailer(be.b(), be.Y(), be.G(), be.O(), be.F(), be.E());
		}
	}

	/// <summary>
	/// Capabilities become bit flags in the order listed, from canAddChildren as 1 up to
	/// canTrashChildren as 131072. For example, only canComment and canCopy true give 96.
	/// Restrictions use the same four bits as UpdateSharedDrive.
	/// </summary>
	private void ParseSharedDrive(string z, SharedDriveEntry ap) {
		bool aq = !this.J(z, "/capabilities");
		if (!aq) {
			TextBuilder2 be = new TextBuilder2();
			be.V(z);
			be.R("/capabilities");
			int bf = 0;
			bool bg = !this.J(be.b(), "/canAddChildren") || !this.b();
			if (!bg) {
				bf |= 1;
			}
			bg = !this.J(be.b(), "/canChangeCopyRequiresWriterPermissionRestriction") || !this.b();
			if (!bg) {
				bf |= 2;
			}
			bg = !this.J(be.b(), "/canChangeDomainUsersOnlyRestriction") || !this.b();
			if (!bg) {
				bf |= 4;
			}
			bg = !this.J(be.b(), "/canChangeDriveBackground") || !this.b();
			if (!bg) {
				bf |= 8;
			}
			bg = !this.J(be.b(), "/canChangeDriveMembersOnlyRestriction") || !this.b();
			if (!bg) {
				bf |= 16;
			}
			bg = !this.J(be.b(), "/canComment") || !this.b();
			if (!bg) {
				bf |= 32;
			}
			bg = !this.J(be.b(), "/canCopy") || !this.b();
			if (!bg) {
				bf |= 64;
			}
			bg = !this.J(be.b(), "/canDeleteChildren") || !this.b();
			if (!bg) {
				bf |= 128;
			}
			bg = !this.J(be.b(), "/canDeleteDrive") || !this.b();
			if (!bg) {
				bf |= 256;
			}
			bg = !this.J(be.b(), "/canDownload") || !this.b();
			if (!bg) {
				bf |= 512;
			}
			bg = !this.J(be.b(), "/canEdit") || !this.b();
			if (!bg) {
				bf |= 1024;
			}
			bg = !this.J(be.b(), "/canListChildren") || !this.b();
			if (!bg) {
				bf |= 2048;
			}
			bg = !this.J(be.b(), "/canManageMembers") || !this.b();
			if (!bg) {
				bf |= 4096;
			}
			bg = !this.J(be.b(), "/canReadRevisions") || !this.b();
			if (!bg) {
				bf |= 8192;
			}
			bg = !this.J(be.b(), "/canRename") || !this.b();
			if (!bg) {
				bf |= 16384;
			}
			bg = !this.J(be.b(), "/canRenameDrive") || !this.b();
			if (!bg) {
				bf |= 32768;
			}
			bg = !this.J(be.b(), "/canShare") || !this.b();
			if (!bg) {
				bf |= 65536;
			}
			bg = !this.J(be.b(), "/canTrashChildren") || !this.b();
			if (!bg) {
				bf |= 131072;
			}
			ap.S(bf);
		}
		aq = !this.J(z, "/createdTime");
		if (!aq) {
			ap.c(base.D());
		}
		aq = !this.J(z, "/hidden");
		if (!aq) {
			ap.k(this.b());
		}
		aq = !this.J(z, "/id");
		if (!aq) {
			ap.Y(base.D());
		}
		aq = !this.J(z, "/name");
		if (!aq) {
			ap.J(base.D());
		}
		aq = !this.J(z, "/restrictions");
		if (!aq) {
			TextBuilder2 bh = new TextBuilder2();
			bh.V(z);
			bh.R("/restrictions");
			int bk = 0;
			bool bl = !this.J(bh.b(), "/adminManagedRestrictions") || !this.b();
			if (!bl) {
				bk |= 1;
			}
			bl = !this.J(bh.b(), "/copyRequiresWriterPermission") || !this.b();
			if (!bl) {
				bk |= 2;
			}
			bl = !this.J(bh.b(), "/domainUsersOnly") || !this.b();
			if (!bl) {
				bk |= 4;
			}
			bl = !this.J(bh.b(), "/driveMembersOnly") || !this.b();
			if (!bl) {
				bk |= 8;
			}
			ap.m(bk);
		}
	}

	/// <summary>
	/// Returns 0 only when the text from ID() contains "308" past its start and the Range response
	/// value has a dash past its start. The number after the dash plus one becomes StartByte, so
	/// bytes=0-524287 gives 524288. Every other case returns 600, which makes callers rethrow.
	/// </summary>
	private int CheckResumeResponse() {
		TextBuilder2 z = new TextBuilder2();
		TextBuilder2 ap = new TextBuilder2();
		ap.V(this.ID());
		bool aq = ap.yO("308") <= 0;
		if (!aq) {
			z.V(this.FindCookie("Range"));
			aq = z.S() <= 0;
			if (!aq) {
				int be = z.yO("-");
				aq = be <= 0;
				if (!aq) {
					z.Z(be + 1);
					this.StartByte = z.t() + 1L;
					return 0;
				}
			}
		}
		return 600;
	}

	/// <summary>
	/// Opens a resumable session. X-Upload-Content-Length is added while isTransferring is set, and
	/// X-Upload-Content-Type when ap is given. A new file uses code 2 on /upload/drive/v3/files and
	/// an existing Id uses code 7 on that path plus the Id. The original extra-header text is
	/// restored before the Location value is read, and an empty Location throws 600.
	/// </summary>
	private void CreateUploadSession(long z, string ap, string aq) {
		TextBuilder2 be = new TextBuilder2();
		TextBuilder2 bf = new TextBuilder2();
		TextBuilder2 bg = new TextBuilder2();
		bg.V(this.Bx());
		bf.V(this.Bx());
		bool bh = bf.S() <= 0 || bf.yc("\r\n");
		if (!bh) {
			bf.R("\r\n");
		}
		bh = !this.isTransferring;
		if (!bh) {
			bf.R("X-Upload-Content-Length");
			bf.R(": ");
			bf.A(z);
			bf.R("\r\n");
		}
		bh = ((CryptoSettings) this).W(ap) == 0;
		if (!bh) {
			bf.R("X-Upload-Content-Type");
			bf.R(": ");
			bf.R(ap);
			bf.R("\r\n");
		}
		be.V("/upload/drive/v3/files");
		bh = ((CryptoSettings) this).W(aq) <= 0;
		if (!bh) {
			be.t('/');
			be.Rg(aq);
		}
		this.AddExtraHeader("supportsAllDrives", "true");
		this.AddExtraHeader("uploadType", "resumable");
		this.dnu(bf.b());
		try {
			this.DispatchMessage(be.b(), ((CryptoSettings) this).W(aq) == 0 ? 2 : 7, this.fkl.k(), false);
		} finally {
			this.dnu(bg.b());
		}
		this.resumeUrl.V(this.FindCookie("Location"));
		bh = !(this.resumeUrl.S() == 0);
		if (!bh) {
			throw new PgpException(600, "Failed to create upload session.");
		}
	}

	/// <summary>
	/// Builds a two-part body: the JSON metadata from fkl, then the content. The content comes from
	/// bf (a temporary transformed file) when set, else UploadStream, else LocalPath, else data.
	/// The content type is ap, else the template's E() for updates, else application/octet-stream.
	/// The boundary is put into the multipart/related content type before the bytes are sent.
	/// </summary>
	private void UploadMultipart(string z, string ap, FileResource aq, bool be, string bf) {
		string bg = ((CryptoSettings) this).W(ap) > 0 ? ap : be && aq != null ? aq.E() : "";
		TextBuilder2 bh = new TextBuilder2();
		bh.V("/upload/drive/v3/files");
		bool bp = !be;
		if (!bp) {
			bh.t('/');
			bh.Rg(aq.X());
		}
		MultipartBody bk = new MultipartBody(null, ((CryptoSettings) this).x);
		bk.BR();
		MultipartPart bl = new MultipartPart();
		bl.X(4);
		bl.R("Content-Type: application/json; charset=UTF-8\r\n");
		bl.MD(StringHelper2.aY(this.fkl.k()));
		bk.BE().Add(bl);
		MultipartPart bm = new MultipartPart();
		bp = ((CryptoSettings) this).W(bf) <= 0;
		if (!bp) {
			bm.Z(bf);
		} else {
			bp = this.UploadStream == null;
			if (!bp) {
				bm.MA(this.UploadStream);
			} else {
				bp = this.LocalPath.F() <= 0;
				if (!bp) {
					bm.Z(base.GetLocalPathText());
				} else {
					bp = this.data.J() <= 0;
					if (!bp) {
						bm.t = this.data.c();
					}
				}
			}
		}
		bm.X(4);
		bm.R("Content-Type: " + (((CryptoSettings) this).W(bg) > 0 ? bg : "application/octet-stream") + "\r\n");
		bk.BE().Add(bm);
		bk.Z();
		this.AddExtraHeader("supportsAllDrives", "true");
		this.AddExtraHeader("uploadType", "multipart");
		this.dnn("multipart/related; boundary=\"" + bk.BW() + "\"");
		this.dnu("");
		byte[] bo = bk.BJ();
		this.BeginProgress(bo.Length);
		this.SendRequest(bh.b(), be ? 7 : 2, bo, bo.Length, true);
	}

	/// <summary>
	/// Resuming (isTransferring with StartByte above 0) without ResumeURL throws 609. When
	/// encryption is enabled and there is content, the content is first transformed into a
	/// temporary file whose length is used instead, and that file is deleted in finally.
	/// Zero-length content sends metadata only, and otherwise a resumable session is used. Content
	/// type, extra headers, Ig(), SuppressLog and the request are restored in finally.
	/// </summary>
	private void UploadResource(string z, string ap, FileResource aq, bool be) {
		bool bf = !this.isTransferring || this.StartByte <= 0L || !(this.resumeUrl.S() == 0);
		if (!bf) {
			throw new PgpException(609, "ResumeURL must be set before attempting to resume an upload.");
		}
		this.CheckLocalFileReadable();
		TextBuilder2 bg = new TextBuilder2();
		bool bh = false;
		long bk = this.GetRemainingLength(this.data);
		bool bl = bk <= 0L && this.UploadStream == null || !this.IsEncryptionEnabled();
		if (!bl) {
			this.ReadTempFile(bg);
			this.TransformFile(bg.b(), true, this.data, this.UploadStream);
			bh = true;
			bk = this.GetLocalFileLength(bg.b());
		}
		TextBuilder2 bm = new TextBuilder2();
		TextBuilder2 bo = new TextBuilder2();
		int bp = this.Ig();
		try {
			bm.V(this.Bv());
			bo.V(this.Bx());
			this.ClearLogs();
			this.SuppressLog = true;
			bl = !be;
			if (!bl) {
				// Updates take the name from the template and send its MIME type only when there
				// is content.
				this.BuildResourceJson(aq.ut(), bk > 0L ? aq.E() : "", aq, true);
			} else {
				this.BuildResourceJson(z, ap, aq, false);
			}
			bl = !(bk == 0L);
			if (!bl) {
				bl = !be || !this.useMultipartUpload || !(this.revisionId.S() == 0);
				if (!bl) {
					this.UploadMultipart(z, ap, aq, true, bg.b());
				} else {
					TextBuilder2 bq = new TextBuilder2();
					bq.V("/drive/v3/files");
					bl = !be;
					if (!bl) {
						bq.t('/');
						bq.Rg(aq.X());
						bl = this.revisionId.S() <= 0;
						if (!bl) {
							bq.R("/revisions/");
							bq.Rg(this.revisionId.b());
						}
					} else {
						this.BeginProgress(0L);
					}
					this.AddExtraHeader("supportsAllDrives", "true");
					this.SendMessage(bq.b(), be ? 7 : 2, this.fkl.k());
				}
			} else {
				// A new session is opened unless an upload is being resumed. With isTransferring
				// set the content goes in fragments through TransferFragments; otherwise it goes
				// in one request.
				bl = this.isTransferring && this.StartByte > 0L;
				if (!bl) {
					this.CreateUploadSession(bk, ap, be ? aq.X() : "");
				}
				this.dnn(ap);
				bl = !this.isTransferring;
				if (!bl) {
					this.Ri(0);
					this.TransferFragments(bk, this.data, bg.b());
				} else {
					this.UploadSingleRequest(bk, bg.b());
				}
			}
		} finally {
			bl = !bh;
			if (!bl) {
				this.DeleteLocalFile(bg.b());
			}
			this.dnn(bm.b());
			this.dnu(bo.b());
			this.Ri(bp);
			this.SuppressLog = false;
			this.EndRequest();
		}
	}

	/// <summary>
	/// Sends only the trashed flag, asking for id and trashed back. TrashResource and
	/// RestoreResource differ only in ap.
	/// </summary>
	private void SetTrashed(string z, bool ap) {
		TextBuilder2 aq = new TextBuilder2();
		aq.V("/drive/v3/files");
		aq.t('/');
		aq.Rg(z);
		this.AddExtraHeader("supportsAllDrives", "true");
		this.AddExtraHeader("fields", "id,trashed");
		this.V();
		this.fkl.Tb();
		this.Y("trashed", ap);
		this.fkl.TD();
		this.SendMessage(aq.b(), 7, this.fkl.k());
	}

	/// <summary>
	/// Maps a native Google MIME type in z to an export MIME type, and writes the matching
	/// extension, with a leading dot, into ap. Docs, drawings, sheets and slides use their
	/// configured format and look it up in a fixed table, throwing 202 for unknown names. Forms
	/// always become zip and scripts JSON. Example: the default "docx" gives the wordprocessingml
	/// type and ".docx".
	/// </summary>
	private void GetExportMimeType(TextBuilder2 z, TextBuilder2 ap) {
		TextBuilder2 aq = new TextBuilder2();
		int be;
		bool bf = !z.yR("application/vnd.google-apps.document");
		if (!bf) {
			aq.V(this.docsExportFormat.b());
			bf = !(aq.yX('.') == 0);
			if (!bf) {
				aq.Z(1);
			}
			// A format with a comma names the MIME type itself after the comma and the extension
			// before it. For example, "md,text/markdown" exports as text/markdown with ".md".
			be = aq.yX(',');
			bf = be == -1;
			if (!bf) {
				z.V(aq.RU(be + 1));
				aq.X(0, be);
			} else {
				bf = !(this.I(aq.b(), "docx") == 0);
				if (!bf) {
					z.V("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
				} else {
					bf = !(this.I(aq.b(), "epub") == 0);
					if (!bf) {
						z.V("application/epub+zip");
					} else {
						bf = this.I(aq.b(), "htm") != 0 && this.I(aq.b(), "html") != 0;
						if (!bf) {
							z.V("text/html");
						} else {
							bf = !(this.I(aq.b(), "odt") == 0);
							if (!bf) {
								z.V("application/vnd.oasis.opendocument.text");
							} else {
								bf = !(this.I(aq.b(), "pdf") == 0);
								if (!bf) {
									z.V("application/pdf");
								} else {
									bf = !(this.I(aq.b(), "rtf") == 0);
									if (!bf) {
										z.V("application/rtf");
									} else {
										bf = !(this.I(aq.b(), "txt") == 0);
										if (!bf) {
											z.V("text/plain");
										} else {
											bf = !(this.I(aq.b(), "zip") == 0);
											if (!bf) {
												z.V("application/zip");
											} else {
												throw new PgpException(202, "Invalid value set for DocsExportFormat setting.");
											}
										}
									}
								}
							}
						}
					}
				}
			}
		} else {
			bf = !z.yR("application/vnd.google-apps.drawing");
			if (!bf) {
				aq.V(this.drawingsExportFormat.b());
				bf = !(aq.yX('.') == 0);
				if (!bf) {
					aq.Z(1);
				}
				be = aq.yX(',');
				bf = be == -1;
				if (!bf) {
					z.V(aq.RU(be + 1));
					aq.X(0, be);
				} else {
					bf = this.I(aq.b(), "jpg") != 0 && this.I(aq.b(), "jpeg") != 0;
					if (!bf) {
						z.V("image/jpeg");
					} else {
						bf = !(this.I(aq.b(), "pdf") == 0);
						if (!bf) {
							z.V("application/pdf");
						} else {
							bf = !(this.I(aq.b(), "png") == 0);
							if (!bf) {
								z.V("image/png");
							} else {
								bf = !(this.I(aq.b(), "svg") == 0);
								if (!bf) {
									z.V("");
								} else {
									throw new PgpException(202, "Invalid value set for DrawingsExportFormat setting.");
								}
							}
						}
					}
				}
			} else {
				bf = !z.yR("application/vnd.google-apps.form");
				if (!bf) {
					z.V("application/zip");
					aq.V("zip");
				} else {
					bf = !z.yR("application/vnd.google-apps.script");
					if (!bf) {
						z.V("application/vnd.google-apps.script+json");
						aq.V("json");
					} else {
						bf = !z.yR("application/vnd.google-apps.spreadsheet");
						if (!bf) {
							aq.V(this.sheetsExportFormat.b());
							bf = !(aq.yX('.') == 0);
							if (!bf) {
								aq.Z(1);
							}
							be = aq.yX(',');
							bf = be == -1;
							if (!bf) {
								z.V(aq.RU(be + 1));
								aq.X(0, be);
							} else {
								bf = !(this.I(aq.b(), "csv") == 0);
								if (!bf) {
									z.V("text/csv");
								} else {
									bf = !(this.I(aq.b(), "ods") == 0);
									if (!bf) {
										z.V("application/vnd.oasis.opendocument.spreadsheet");
									} else {
										bf = !(this.I(aq.b(), "pdf") == 0);
										if (!bf) {
											z.V("application/pdf");
										} else {
											bf = !(this.I(aq.b(), "tsv") == 0);
											if (!bf) {
												z.V("text/tab-separated-values");
											} else {
												bf = !(this.I(aq.b(), "xlsx") == 0);
												if (!bf) {
													z.V("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
												} else {
													bf = !(this.I(aq.b(), "zip") == 0);
													if (!bf) {
														z.V("application/zip");
													} else {
														throw new PgpException(202, "Invalid value set for SheetsExportFormat setting.");
													}
												}
											}
										}
									}
								}
							}
						} else {
							bf = !z.yR("application/vnd.google-apps.presentation");
							if (!bf) {
								aq.V(this.slidesExportFormat.b());
								bf = !(aq.yX('.') == 0);
								if (!bf) {
									aq.Z(1);
								}
								be = aq.yX(',');
								bf = be == -1;
								if (!bf) {
									z.V(aq.RU(be + 1));
									aq.X(0, be);
								} else {
									bf = !(this.I(aq.b(), "odp") == 0);
									if (!bf) {
										z.V("application/vnd.oasis.opendocument.presentation");
									} else {
										bf = !(this.I(aq.b(), "pdf") == 0);
										if (!bf) {
											z.V("application/pdf");
										} else {
											bf = !(this.I(aq.b(), "pptx") == 0);
											if (!bf) {
												z.V("application/vnd.openxmlformats-officedocument.presentationml.presentation");
											} else {
												bf = !(this.I(aq.b(), "txt") == 0);
												if (!bf) {
													z.V("text/plain");
												} else {
													throw new PgpException(202, "Invalid value set for SlidesExportFormat setting.");
												}
											}
										}
									}
								}
							} else {
								// Any MIME type other than the six above clears both outputs, so
								// DownloadResource falls back to a plain download.
								z.c();
								ap.c();
							}
						}
					}
				}
			}
		}
		bf = aq.S() <= 0;
		if (!bf) {
			ap.V(".");
			ap.R(aq.b());
		}
	}

	/// <summary>
	/// Sends all z bytes to the session at once. Example: z = 1000 gives Content-Length 1000 and
	/// Content-Range bytes 0-999/1000. When OpenUploadSource returns true but data is empty the
	/// method returns without sending; otherwise data or the opened source is sent, and EndProgress
	/// runs in finally.
	/// </summary>
	private void UploadSingleRequest(long z, string ap) {
		this.SetContentRangeHeaders(z, 0L, z - 1L, z);
		bool aq = this.OpenUploadSource(ap);
		bool be = !aq || this.data.J() != 0;
		if (!be) {
			return;
		}
		try {
			this.BeginProgress(z);
			this.useAbsoluteUrl = true;
			be = !aq;
			if (!be) {
				this.SendRequest(this.resumeUrl.b(), 5, this.data.c(), this.data.J(), true);
			} else {
				this.SendMessage(this.resumeUrl.b(), 5, "");
			}
		} finally {
			this.EndProgress();
		}
	}

	/// <summary>
	/// Sends one fragment to the session, with Content-Range running from StartByte over the
	/// fragment's length and ap after the slash. For example, StartByte 0, a 256-byte fragment and
	/// ap 256 give bytes 0-255/256, and StartByte becomes 256 after success. A failure is swallowed
	/// only when CheckResumeResponse accepts it.
	/// </summary>
	protected internal override void OnFragmentReceived(ByteBuffer3 z, long ap) {
		this.useAbsoluteUrl = true;
		this.SetContentRangeHeaders(z.J(), this.StartByte, this.StartByte + z.J() - 1, ap);
		try {
			this.SendRequest(this.resumeUrl.b(), 5, z.c(), z.J(), true);
			this.StartByte = ap;
		} catch (PgpException) {
			this.useAbsoluteUrl = false;
			bool be = this.CheckResumeResponse() <= 0;
			if (!be) {
				throw;
			}
		}
	}

	/// <summary>
	/// Example: (500, 0, 499, 500) gives "Content-Length: 500" and "Content-Range: bytes
	/// 0-499/500", each line ended with CRLF.
	/// </summary>
	private void SetContentRangeHeaders(long z, long ap, long aq, long be) {
		TextBuilder2 bf = new TextBuilder2();
		bf.V("Content-Length: ");
		bf.A(z);
		bf.R("\r\nContent-Range: bytes ");
		bf.A(ap);
		bf.t('-');
		bf.A(aq);
		bf.t('/');
		bf.A(be);
		bf.R("\r\n");
		this.dnu(bf.b());
	}

	/// <summary>
	/// Joins every q entry in ExtraHeaders, in parentheses with " and ", into one q entry at the
	/// end. The walk runs backward, so entries A then B give (B) and (A). Non-q queryParams are
	/// then added as they are. A non-empty q from queryParams is joined into the merged entry as
	/// (existing) and (new); when no merged entry exists, the first q from queryParams becomes it.
	/// </summary>
	private void MergeQueryParams() {
		TextBuilder2 z = new TextBuilder2();
		NameValuePair aq;
		for (int ap = this.ExtraHeaders.Count - 1; ap >= 0; ap--) {
			aq = (NameValuePair) this.ExtraHeaders[ap];
			bool be = this.D(aq.D(), "q") == 0;
			if (!be) {
			} else {
				be = z.S() <= 0;
				if (!be) {
					z.R(" and ");
				}
				z.t('(');
				z.R(aq.I());
				z.t(')');
				this.ExtraHeaders.RemoveAt(ap);
			}
		}
		int bg = -1;
		bool bh = z.S() <= 0;
		if (!bh) {
			bg = this.ExtraHeaders.Count;
			this.AddExtraHeader("q", z.b());
		}
		for (int ap = 0; ap < this.queryParams.Count; ap++) {
			aq = (NameValuePair) this.queryParams[ap];
			bh = !(this.D(aq.D(), "q") == 0);
			if (!bh) {
				bh = bg < 0;
				if (!bh) {
					bh = ((CryptoSettings) this).W(aq.I()) <= 0;
					if (!bh) {
						NameValuePair bk = (NameValuePair) this.ExtraHeaders[bg];
						TextBuilder2 bl = new TextBuilder2();
						bl.t('(');
						bl.R(bk.I());
						bl.R(") and (");
						bl.R(aq.I());
						bl.t(')');
						bk.N(bl.b());
					}
					continue;
				}
				// bg is taken as the count just before the add below, so later q parameters join
				// into this entry.
				bg = this.ExtraHeaders.Count;
			}
			this.AddExtraHeader(aq.D(), aq.I());
		}
	}

	/// <summary>
	/// Without useAbsoluteUrl, hostUrl prefixes the path and a trailing slash on it is dropped. Any
	/// query already in the path is split on '&amp;' and each piece re-added as an extra header.
	/// This happens after MergeQueryParams has run, so a q there is not joined with other q values.
	/// All extra headers are then written as ?name=value&amp;name=value.
	/// </summary>
	private void BuildRequestUrl(string z, TextBuilder2 ap) {
		bool aq = this.useAbsoluteUrl;
		if (!aq) {
			ap.V(this.hostUrl.b());
			aq = !ap.yc("/");
			if (!aq) {
				ap.X(0, ap.S() - 1);
			}
		} else {
			ap.c();
		}
		ap.R(z);
		ap.E();
		this.MergeQueryParams();
		int be = ap.yX('?');
		aq = be <= -1;
		if (!aq) {
			StringList3 bf = new StringList3();
			this.ReadLinesInto(ap.RU(be + 1), "&", bf);
			ap.X(0, be);
			TextBuilder2 bg = new TextBuilder2();
			TextBuilder2 bh = new TextBuilder2();
			for (int bk = 0; bk < bf.X(); bk++) {
				bg.V(bf.c(bk));
				int bl = bg.yX('=');
				// A piece whose '=' is at the start is skipped. A piece with no '=', or ending in
				// '=', is kept whole with an empty value.
				aq = bl >= 0 && bl < bg.S() - 1;
				if (!aq) {
					bh.c();
				} else {
					aq = bl <= 0;
					if (!aq) {
						bh.V(bg.RU(bl + 1));
						bg.X(0, bl);
					} else {
						continue;
					}
				}
				this.AddExtraHeader(bg.b(), bh.b());
			}
		}
		for (int bm = 0; bm < this.ExtraHeaders.Count; bm++) {
			NameValuePair bo = (NameValuePair) this.ExtraHeaders[bm];
			ap.t(bm > 0 ? '&' : '?');
			ap.Rg(bo.D());
			ap.t('=');
			ap.Rg(bo.I());
		}
	}

	/// <summary>
	/// A negative be means the whole array is sent. When oauth.b() holds and no explicit body was
	/// stored, the OAuth body data is set again first. The finally block clears logs unless
	/// SuppressLog is set, then always logs the transaction and ends the request.
	/// </summary>
	protected internal override void SendRequest(string z, int ap, byte[] aq, int be, bool bf) {
		bool bg = be >= 0;
		if (!bg) {
			be = aq.Length;
		}
		bg = !this.oauth.b() || this.requestBody.S() != 0;
		if (!bg) {
			bg = !this.oauth.X();
			if (!bg) {
				this.oauth.J(false);
			}
			base.SetRequestBody(this.oauth.A());
		}
		TextBuilder2 bh = new TextBuilder2();
		try {
			this.BuildRequestUrl(z, bh);
			base.Nd(bh.b());
			this.A(aq, 0, be);
			this.ExecuteRequest(ap, bf);
		} finally {
			bg = this.SuppressLog;
			if (!bg) {
				this.ClearLogs();
			}
			this.LogTransaction();
			this.EndRequest();
		}
	}

	/// <summary>
	/// While keepRequestOpen is set, neither useAbsoluteUrl nor the base request state is reset.
	/// </summary>
	protected internal override void EndRequest() {
		bool z = this.keepRequestOpen;
		if (!z) {
			this.useAbsoluteUrl = false;
			base.EndRequest();
		}
	}

	/// <summary>
	/// Reads /json/error/message from the response, or uses a fixed text when that cannot be
	/// parsed. Messages containing "Invalid Credentials" or "Login Required" throw 603, and all
	/// others throw 600.
	/// </summary>
	protected internal override void HandleErrorResponse(TextBuilder2 z) {
		TextBuilder2 ap = new TextBuilder2();
		base.l();
		try {
			this.EncryptionIV.I(z.b());
			this.EncryptionIV.Tm();
			this.EncryptionIV.O("/json/error/message");
			ap.V(this.EncryptionIV.Tq());
		} catch (Exception) {
			ap.V("Unable to parse the response error from the received data.");
		}
		bool be = !ap.yt("Invalid Credentials") && !ap.yt("Login Required");
		if (!be) {
			throw new PgpException(603, ap.b());
		}
		throw new PgpException(600, ap.b());
	}

	/// <summary>
	/// Each Read* method passes its arguments to the listener when one was captured and otherwise
	/// does nothing. The parse methods call them once for each parsed item.
	/// </summary>
	public void ReadHeader(string z, string ap, bool aq, string be, int bf) {
		bool bg = this.listener == null;
		if (!bg) {
			this.listener.ReadHeader(z, ap, aq, be, bf);
		}
	}

	public override void ReadCounters(int z, int ap, bool[] aq) {
		bool be = this.listener == null;
		if (!be) {
			this.listener.ReadCounters(z, ap, aq);
		}
	}

	public void ReadSummary(string z, int ap, int aq, string be, string bf, bool bg) {
		bool bh = this.listener == null;
		if (!bh) {
			this.listener.ReadSummary(z, ap, aq, be, bf, bg);
		}
	}

	public void ReadDetail(string z, string ap, string aq, string be, int bf, string bg, string bh, string bk, long bl, bool bm) {
		bool bo = this.listener == null;
		if (!bo) {
			this.listener.ReadDetail(z, ap, aq, be, bf, bg, bh, bk, bl, bm);
		}
	}

	public void ReadTrailer(string z, string ap, string aq, bool be, int bf, int bg) {
		bool bh = this.listener == null;
		if (!bh) {
			this.listener.ReadTrailer(z, ap, aq, be, bf, bg);
		}
	}
}
}
