/*
 * Drives a Microsoft Graph drive client. Settings held in TextBuilder fields choose a drive and an
 * item, and BuildDriveUrl/BuildUrl turn them into request paths. SendRequest turns each path into
 * a full URL, handles the access token and clears the per-request flags once the call finishes.
 * Listings page through @odata.nextLink values stored back into itemId, searchQuery, deltaToken or
 * deltaLink, and the parsed DriveItem objects collect in childItems. Uploads send a single content
 * request for empty files and otherwise open an upload session whose chunks UploadChunk sends.
 * Most item operations need RemoteId or RemotePath to be set first.
 */
using System;
using Compression;
namespace Compression
{
	/// <summary>
	/// Pulls settings from the fields below when a request is built, and forwards item metadata and
	/// session callbacks to the owner through eventTarget.
	/// </summary>
	internal class DriveItemRequest : ApiClientBase, IOneDriveRequest, IFileRequestHandler, IRequestSettings
	{
		/// <summary>
		/// Only 0, 1 or 2 are accepted, as enforced by SetListDrivesScope.
		/// </summary>
		private int listDrivesScope = 0;
		private bool listSharedResources = false;
		/// <summary>
		/// Either -1 or 1 to 1000 (see SetMaxResults). The value is sent as $top only when a
		/// listing builds a fresh URL and the value is positive, so -1 sends no page size.
		/// </summary>
		private int maxResults = -1;
		private bool renameIfExists = false;
		/// <summary>
		/// Created once in the constructor. ResetState passes it the same authorize and token
		/// endpoints again, and GetPropertyValue offers it any property name not handled here.
		/// </summary>
		private OAuthClient oauthClient = null;
		/// <summary>
		/// Set for upload-session requests. BuildRequestUrl uses it to decode the query pairs it
		/// re-adds. ClearRequestFlags resets it after every send.
		/// </summary>
		private bool decodeQuery = false;
		/// <summary>
		/// Marks a request that goes to a pre-authorized upload URL. SendRequest sends it with the
		/// base access token blanked.
		/// </summary>
		private bool isUploadRequest = false;
		/// <summary>
		/// Marks the path given to SendRequest as a complete URL, so BuildRequestUrl does not add
		/// rootUrl and "/v1.0".
		/// </summary>
		private bool isAbsoluteUrl = false;
		/// <summary>
		/// When true, BuildRequestUrl returns right after the path, leaving any query string in a
		/// next link untouched. It is set for follow-up page links.
		/// </summary>
		private bool keepQueryAsIs = false;
		/// <summary>
		/// The listType of the previous ListResources call, or -1 when nothing has been listed. A
		/// follow-up page of the same type can append to childItems instead of replacing them.
		/// </summary>
		private int lastListType = -1;
		/// <summary>
		/// Holds RequestOption objects that are added and cleared through the methods below.
		/// ResetState also clears it.
		/// </summary>
		private ObjectList requestOptions = new ObjectList();
		private ObjectList queryParameters = new ObjectList();
		/// <summary>
		/// DriveItem results of the latest listing, in response order. FindChildItem and the
		/// indexed ResourceClient*Time properties read from it.
		/// </summary>
		private ObjectList childItems = new ObjectList();
		/// <summary>
		/// A local copy of the token. It lets SendRequest put the token back into the base class
		/// when the base value has been emptied, as ProcessRedirectUrl can do.
		/// </summary>
		private TextBuilder accessToken = new TextBuilder();
		private TextBuilder deltaToken = new TextBuilder();
		private TextBuilder extraText1 = new TextBuilder();
		private TextBuilder extraText2 = new TextBuilder();
		private TextBuilder extraText3 = new TextBuilder();
		/// <summary>
		/// Filled from the Location header of a copy response. An empty value there raises 600.
		/// </summary>
		private TextBuilder copyStatusUrl = new TextBuilder();
		/// <summary>
		/// The destination drive for a copy. CopyItem swaps it into driveId briefly so that a
		/// "root" parent resolves on that drive.
		/// </summary>
		private TextBuilder copyToDrive = new TextBuilder();
		private TextBuilder createLinkScope = new TextBuilder();
		private TextBuilder driveId = new TextBuilder();
		private TextBuilder extraText4 = new TextBuilder();
		/// <summary>
		/// The base URL, kept without a trailing slash so that "/v1.0" can be appended directly.
		/// </summary>
		private TextBuilder rootUrl = new TextBuilder();
		private TextBuilder groupId = new TextBuilder();
		private TextBuilder deltaLink = new TextBuilder();
		/// <summary>
		/// Appended after an item id or special folder in BuildUrl. It is ignored when the item is
		/// chosen by RemotePath.
		/// </summary>
		private TextBuilder relativePath = new TextBuilder();
		private TextBuilder remoteId = new TextBuilder();
		private TextBuilder remotePath = new TextBuilder();
		private UploadBuffer transferBuffer = new UploadBuffer();
		private TextBuilder itemId = new TextBuilder();
		/// <summary>
		/// The upload session URL returned by createUploadSession, which UploadSingleRequest and
		/// UploadChunk send to. UploadItem refuses to resume without it.
		/// </summary>
		private TextBuilder uploadUrl = new TextBuilder();
		private TextBuilder searchQuery = new TextBuilder();
		private TextBuilder siteId = new TextBuilder();
		private TextBuilder clientCreatedTime = new TextBuilder();
		private TextBuilder clientModifiedTime = new TextBuilder();
		private TextBuilder uploadExpirationDate = new TextBuilder();
		private TextBuilder userId = new TextBuilder();
		private TextBuilder specialFolder = new TextBuilder();
		private IOneDriveRequest eventTarget = null;
		/// <summary>
		/// Recomputed by UpdateConflictBehavior before each request body is built, so it reflects
		/// the current renameIfExists and esh values.
		/// </summary>
		private TextBuilder conflictBehavior = new TextBuilder();
		public DriveItemRequest(object owner, object settings)
			: base(owner, settings)
		{
			// The owner becomes the callback target only when it implements IOneDriveRequest.
			bool notRequest = !(owner is IOneDriveRequest);
			if (!notRequest)
			{
				eventTarget = (IOneDriveRequest)owner;
			}
			oauthClient = new OAuthClient(null, settings, this);
			// Passes the Microsoft identity platform common-tenant v2.0 authorize and token
			// endpoints to the OAuth client.
			oauthClient.l("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
			// Fields already carry initializers. This call applies the non-empty defaults such as
			// the link scope, the root URL and the content type.
			this.ResetState();
		}
		/// <summary>
		/// Returns every setting to its default: "anonymous" link scope, the public Graph root URL,
		/// no drive or item selection, no paging links and an empty child list. Both the
		/// constructor and Reset call it; Reset calls it after base.Reset.
		/// </summary>
		private void ResetState()
		{
			decodeQuery = false;
			isUploadRequest = false;
			isAbsoluteUrl = false;
			this.keepQueryAsIs = false;
			lastListType = -1;
			listDrivesScope = 0;
			listSharedResources = false;
			maxResults = -1;
			renameIfExists = false;
			tK("application/json");
			this.jg(1);
			deltaToken.D();
			conflictBehavior.D();
			extraText1.D();
			extraText2.o("0.0");
			extraText3.D();
			copyStatusUrl.D();
			copyToDrive.D();
			createLinkScope.o("anonymous");
			driveId.D();
			requestOptions.Clear();
			extraText4.D();
			rootUrl.o("https://graph.microsoft.com");
			groupId.D();
			// esu is the parameter list that BuildRequestUrl appends to every URL, so clearing it
			// drops any leftover query parameters.
			esu.Clear();
			deltaLink.D();
			relativePath.D();
			remoteId.D();
			remotePath.D();
			this.childItems.Clear();
			transferBuffer.a();
			itemId.D();
			uploadUrl.D();
			searchQuery.D();
			siteId.D();
			userId.D();
			specialFolder.D();
			clientCreatedTime.D();
			clientModifiedTime.D();
			uploadExpirationDate.D();
			accessToken.D();
			oauthClient.l("https://login.microsoftonline.com/common/oauth2/v2.0/authorize", "https://login.microsoftonline.com/common/oauth2/v2.0/token", "");
		}
		/// <summary>
		/// Keeps the token both locally and in the base class. The local copy is what SendRequest
		/// uses to put the base token back when it has been blanked.
		/// </summary>
		public override void SetAccessToken(string token)
		{
			accessToken.o(token);
			base.SetAccessToken(token);
		}
		public override string GetAccessToken()
		{
			string token = accessToken.e();
			return token;
		}
		public string GetDeltaToken()
		{
			string token = deltaToken.e();
			return token;
		}
		/// <summary>
		/// Setting a token while a delta link is held clears the link. SetDeltaLink does the
		/// reverse. As a result, ListResources never sees both set and the token always takes
		/// priority.
		/// </summary>
		public void SetDeltaToken(string token)
		{
			bool flag = ((StringHelper)this).P(token) <= 0 || !(((StringHelper)this).P(this.GetDeltaLink()) > 0);
			if (!flag)
			{
				// Calling SetDeltaLink with an empty value does not call back into this method, so
				// there is no recursion.
				SetDeltaLink("");
			}
			deltaToken.o(token);
		}
		public string GetCreateLinkScope()
		{
			string scope = createLinkScope.e();
			return scope;
		}
		/// <summary>
		/// The value is checked on a processed copy. Anything other than the two scope names raises
		/// 202 and leaves the stored scope unchanged.
		/// </summary>
		public void SetCreateLinkScope(string scope)
		{
			TextBuilder value = new TextBuilder();
			value.o(scope);
			value.B();
			bool valid = value.u("anonymous") || value.u("organization");
			if (!valid)
			{
				throw new EdiException(202, "CreateLinkScope must be set to \"anonymous\" or \"organization\".");
			}
			createLinkScope.o(value.e());
		}
		public void SetDriveId(string id)
		{
			driveId.o(id);
		}
		public virtual ObjectList GetRequestOptions()
		{
			ObjectList options = requestOptions;
			return options;
		}
		public string GetRootUrl()
		{
			string url = rootUrl.e();
			return url;
		}
		public void SetRootUrl(string url)
		{
			rootUrl.o(url);
			rootUrl.v();
			bool flag = !(rootUrl.a() == 0);
			if (!flag)
			{
				rootUrl.o("https://graph.microsoft.com");
			}
			else
			{
				flag = !rootUrl.f("/");
				if (!flag)
				{
					rootUrl.r(0, rootUrl.a() - 1);
				}
			}
		}
		public int GetListDrivesScope()
		{
			int scope = listDrivesScope;
			return scope;
		}
		public void SetListDrivesScope(int scope)
		{
			// Accepts exactly 0, 1 or 2. For example, 3 or -1 raises 202 and the old scope stays.
			bool valid = scope >= 0 && !(scope > 2);
			if (!valid)
			{
				throw new EdiException(202, "ListDrivesScope must be set to 0, 1, or 2.");
			}
			listDrivesScope = scope;
		}
		public int GetMaxResults()
		{
			int value = maxResults;
			return value;
		}
		public void SetMaxResults(int value)
		{
			// -1 passes the first test and 0 fails it. 1001 fails the upper bound. Both failures
			// raise 202.
			bool valid = (value == -1 || value >= 1) && !(value > 1000);
			if (!valid)
			{
				throw new EdiException(202, "Valid values for MaxResults are -1 or 1-1000 (inclusive).");
			}
			maxResults = value;
		}
		public string GetDeltaLink()
		{
			string link = deltaLink.e();
			return link;
		}
		/// <summary>
		/// Mirrors SetDeltaToken: a non-empty link clears any held token, so the two paging sources
		/// stay mutually exclusive.
		/// </summary>
		public void SetDeltaLink(string link)
		{
			bool flag = ((StringHelper)this).P(link) <= 0 || !(((StringHelper)this).P(GetDeltaToken()) > 0);
			if (!flag)
			{
				SetDeltaToken("");
			}
			deltaLink.o(link);
		}
		public string GetRemoteId()
		{
			string id = remoteId.e();
			return id;
		}
		public void SetRemoteId(string id)
		{
			remoteId.o(id);
		}
		public string GetRemotePath()
		{
			string path = remotePath.e();
			return path;
		}
		public void SetRemotePath(string path)
		{
			remotePath.o(path);
		}
		public bool GetRenameIfExists()
		{
			bool value = renameIfExists;
			return value;
		}
		public void SetRenameIfExists(bool value)
		{
			renameIfExists = value;
		}
		public string GetItemId()
		{
			string id = itemId.e();
			return id;
		}
		public void SetItemId(string id)
		{
			itemId.o(id);
		}
		public virtual ObjectList GetChildItems()
		{
			ObjectList items = this.childItems;
			return items;
		}
		public void SetSearchQuery(string query)
		{
			searchQuery.o(query);
		}
		public bool GetListSharedResources()
		{
			bool value = listSharedResources;
			return value;
		}
		/// <summary>
		/// The base state is reset before this class's own defaults are reapplied.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			this.ResetState();
		}
		/// <summary>
		/// Handles the named properties of this request. Each branch either returns the current
		/// value as text or applies the incoming value, depending on property.X(). Names not
		/// matched here are offered to the OAuth client first, then LogLevel, then the base class.
		/// Values passed to validating setters (CreateLinkScope, Endpoint/URL, ListDrivesScope,
		/// MaxResults) can raise 202.
		/// </summary>
		protected internal override string GetPropertyValue(JsonReader property)
		{
			int index = 0;
			TextBuilder values = null;
			string result = "";
			bool flag = !property.a("ClientCreatedTime");
			if (!flag)
			{
				flag = !property.X();
				if (!flag)
				{
					result = clientCreatedTime.e();
				}
				else
				{
					clientCreatedTime.o(property.m());
				}
			}
			else
			{
				flag = !property.a("ClientModifiedTime");
				if (!flag)
				{
					flag = !property.X();
					if (!flag)
					{
						result = clientModifiedTime.e();
					}
					else
					{
						clientModifiedTime.o(property.m());
					}
				}
				else
				{
					flag = !property.a("CopyStatusUrl");
					if (!flag)
					{
						flag = !property.X();
						if (!flag)
						{
							result = copyStatusUrl.e();
						}
						else
						{
							copyStatusUrl.o(property.m());
						}
					}
					else
					{
						// CopyToDocumentLibrary is an alias of CopyToDrive; both read and write
						// the same field.
						flag = !property.a("CopyToDrive") && !property.a("CopyToDocumentLibrary");
						if (!flag)
						{
							flag = !property.X();
							if (!flag)
							{
								result = this.copyToDrive.e();
							}
							else
							{
								this.copyToDrive.o(property.m());
							}
						}
						else
						{
							flag = !property.a("CreateLinkScope");
							if (!flag)
							{
								flag = !property.X();
								if (!flag)
								{
									// Reads go through the getter and writes go through the
									// validating setter, so an invalid scope raises 202 here too.
									result = this.GetCreateLinkScope();
								}
								else
								{
									SetCreateLinkScope(property.m());
								}
							}
							else
							{
								// Endpoint and URL are aliases for the root URL, and writes get
								// its trailing-slash trimming.
								flag = !property.a("Endpoint") && !property.a("URL");
								if (!flag)
								{
									flag = !property.X();
									if (!flag)
									{
										result = GetRootUrl();
									}
									else
									{
										this.SetRootUrl(property.m());
									}
								}
								else
								{
									flag = !property.a("GroupId");
									if (!flag)
									{
										flag = !property.X();
										if (!flag)
										{
											result = groupId.e();
										}
										else
										{
											groupId.o(property.m());
										}
									}
									else
									{
										flag = !property.a("ListDrivesScope");
										if (!flag)
										{
											flag = !property.X();
											if (!flag)
											{
												result = GetListDrivesScope().ToString();
											}
											else
											{
												SetListDrivesScope(property.e());
											}
										}
										else
										{
											flag = !property.a("ListSharedResources");
											if (!flag)
											{
												flag = !property.X();
												if (!flag)
												{
													// ListSharedResources has no setter method and is
													// written only here. It switches ListItems to the
													// shared listing and makes ParseItemList read
													// remoteItem.
													result = listSharedResources ? "True" : "False";
												}
												else
												{
													listSharedResources = property.a();
												}
											}
											else
											{
												flag = !property.a("MaxResults");
												if (!flag)
												{
													flag = !property.X();
													if (!flag)
													{
														result = GetMaxResults().ToString();
													}
													else
													{
														SetMaxResults(property.e());
													}
												}
												else
												{
													flag = !property.a("RelativePath");
													if (!flag)
													{
														flag = !property.X();
														if (!flag)
														{
															result = relativePath.e();
														}
														else
														{
															relativePath.o(property.m());
														}
													}
													else
													{
														flag = !property.a("RenameIfExists");
														if (!flag)
														{
															flag = !property.X();
															if (!flag)
															{
																result = this.GetRenameIfExists() ? "True" : "False";
															}
															else
															{
																SetRenameIfExists(property.a());
															}
														}
														else
														{
															// Read-only and indexed. A write falls through to
															// the later branches. The index must lie in [0,
															// number of child items), else 605; with three
															// children, index 3 fails.
															flag = !property.a("ResourceClientCreatedTime") || !property.X();
															if (!flag)
															{
																index = property.i();
																flag = index >= 0 && index < GetChildCount();
																if (!flag)
																{
																	throw new EdiException(605, "Invalid index.");
																}
																result = GetChildItem(index).y();
															}
															else
															{
																flag = !property.a("ResourceClientModifiedTime") || !property.X();
																if (!flag)
																{
																	index = property.i();
																	flag = index >= 0 && index < GetChildCount();
																	if (!flag)
																	{
																		throw new EdiException(605, "Invalid index.");
																	}
																	result = GetChildItem(index).N();
																}
																else
																{
																	flag = !property.a("SiteId");
																	if (!flag)
																	{
																		flag = !property.X();
																		if (!flag)
																		{
																			result = siteId.e();
																		}
																		else
																		{
																			siteId.o(property.m());
																		}
																	}
																	else
																	{
																		// Read-only. Each read sends one or more site
																		// requests and returns the collected ids joined by
																		// ";".
																		flag = !property.a("SubSites") || !property.X();
																		if (!flag)
																		{
																			values = new TextBuilder();
																			ListSubSites(values);
																			result = values.e();
																		}
																		else
																		{
																			flag = !property.a("UploadExpDate");
																			if (!flag)
																			{
																				flag = !property.X();
																				if (!flag)
																				{
																					result = uploadExpirationDate.e();
																				}
																				else
																				{
																					uploadExpirationDate.o(property.m());
																				}
																			}
																			else
																			{
																				// Read-only. Each read queries memberOf and returns
																				// the group ids joined by ";".
																				flag = !property.a("UsersGroups") || !property.X();
																				if (!flag)
																				{
																					values = new TextBuilder();
																					ListUserGroups(values);
																					result = values.e();
																				}
																				else
																				{
																					flag = !property.a("Range");
																					if (!flag)
																					{
																						flag = !property.X();
																						if (!flag)
																						{
																							// The Range value lives in the base class's n
																							// builder. DownloadContent turns it into a Range
																							// header.
																							result = base.n.e();
																						}
																						else
																						{
																							base.n.o(property.o());
																						}
																					}
																					else
																					{
																						flag = !property.a("UserId");
																						if (!flag)
																						{
																							flag = !property.X();
																							if (!flag)
																							{
																								result = userId.e();
																							}
																							else
																							{
																								userId.o(property.o());
																							}
																						}
																						else
																						{
																							flag = !property.a("SpecialFolders");
																							if (!flag)
																							{
																								flag = !property.X();
																								if (!flag)
																								{
																									result = specialFolder.e();
																								}
																								else
																								{
																									specialFolder.o(property.o());
																								}
																							}
																							else
																							{
																								// Properties the OAuth client recognizes are
																								// answered by it and never reach the base class.
																								flag = oauthClient == null || !oauthClient.D(property);
																								if (!flag)
																								{
																									result = oauthClient.v(property);
																								}
																								else
																								{
																									flag = !property.a("LogLevel");
																									if (!flag)
																									{
																										flag = !property.X();
																										if (!flag)
																										{
																											result = base.GetPropertyValue(property);
																										}
																										else
																										{
																											// LogLevel is applied to the OAuth client and to the
																											// base class, so both log at the same level.
																											oauthClient.v(property);
																											result = base.GetPropertyValue(property);
																										}
																									}
																									else
																									{
																										result = base.GetPropertyValue(property);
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
			return result;
		}
		/// <summary>
		/// Copies the selected item through CopyItem (an async POST to the copy action). At least
		/// one of newName or parentId must be non-empty, else 604.
		/// </summary>
		public void UpdateItem(string parentId, string newName)
		{
			// Requires a selected item, then hands the work to CopyItem with isCopy set.
			this.CheckResourceSelected();
			// Passes when either argument is non-null and non-empty. With both missing, the call
			// fails with 604 before any request is sent.
			bool valid = newName != null && ((StringHelper)this).P(newName) != 0 || parentId != null && ((StringHelper)this).P(parentId) != 0;
			if (!valid)
			{
				throw new EdiException(604, "At least one of NewName or ParentId must be specified when calling this method.");
			}
			this.CopyItem(parentId, newName, true);
		}
		/// <summary>
		/// Creates a folder under the selected item, or under the drive root when nothing is
		/// selected, because BuildUrl falls back to /root. It returns the new id read from the
		/// response JSON.
		/// </summary>
		public string CreateFolder(string folderName)
		{
			tn(folderName, "FolderName must be specified when calling this method.");
			TextBuilder url = new TextBuilder();
			// The children action is appended after the selection, so a path selection yields a
			// URL such as ".../root:/Docs:/children".
			BuildSelectedUrl("children", "", url);
			UpdateConflictBehavior();
			base.f();
			base.S.di();
			// Only rename or fail is sent here, taken from renameIfExists. The value
			// UpdateConflictBehavior has just computed is not used in this body.
			base.S.u("@microsoft.graph.conflictBehavior", renameIfExists ? "rename" : "fail", 2);
			base.S.u("name", folderName, 2);
			// fileSystemInfo is sent only when at least one client time is set.
			bool flag = clientCreatedTime.a() <= 0 && !(clientModifiedTime.a() > 0);
			if (!flag)
			{
				base.S.tm("fileSystemInfo");
				base.S.di();
				G("createdDateTime", clientCreatedTime.e(), 2);
				G("lastModifiedDateTime", clientModifiedTime.e(), 2);
				base.S.@do();
			}
			base.S.u("folder", "{}", 0);
			base.S.@do();
			N(url.e(), 2, base.S.e());
			base.a("/json/id");
			string id = T();
			return id;
		}
		public void DeleteItem()
		{
			this.CheckResourceSelected();
			TextBuilder url = new TextBuilder();
			BuildSelectedUrl("", "", url);
			N(url.e(), 6, "");
		}
		/// <summary>
		/// Fetches the item's metadata first. This lets a folder be rejected with 607 before any
		/// content request, and gives DownloadContent the expected size.
		/// </summary>
		public void Download()
		{
			this.CheckResourceSelected();
			DriveItem item = new DriveItem();
			FetchItem(this.GetRemoteId(), GetRemotePath(), relativePath.e(), item);
			bool isFile = item.Py() == 0;
			if (!isFile)
			{
				throw new EdiException(607, "The currently selected resource is a folder and cannot be downloaded.");
			}
			DownloadContent(item.Pb());
		}
		public void ListItems()
		{
			// Shared listings (type 3) use the same paging field as children listings (type 1).
			ListResources(listSharedResources ? 3 : 1, "");
		}
		/// <summary>
		/// Works only on an item found in childItems, so a listing must have run first. After the
		/// metadata update, file items (type 0) are also re-uploaded, using the item parsed from
		/// the update response.
		/// </summary>
		public void UpdateSelected()
		{
			this.CheckResourceSelected();
			DriveItem item = FindChildItem(remoteId.e(), remotePath.e());
			bool flag = !(item == null);
			if (!flag)
			{
				TextBuilder message = new TextBuilder();
				message.o("Could not find an item in the Resource");
				message.w("s collection property");
				// The message names "id" when RemoteId is set and "path" otherwise.
				message.G(" with the specified resource %s.", new object[] { remoteId.a() > 0 ? "id" : "path" });
				throw new EdiException(604, message.e());
			}
			UpdateItemMetadata(item);
			flag = item.Py() == 0;
			if (!flag)
			{
				// Items of any type other than 0 get only the metadata update.
				return;
			}
			DriveItem updated = new DriveItem();
			ParseItem("/json", updated);
			UploadItem(updated, false);
		}
		/// <summary>
		/// The new item carries only a name, and isNew makes UploadItem address it under the
		/// current selection. The returned id comes from the final upload response.
		/// </summary>
		public string CreateFile(string fileName)
		{
			tn(fileName, "FileName must be specified when calling this method.");
			DriveItem item = new DriveItem();
			item.z(fileName);
			UploadItem(item, true);
			base.a("/json/id");
			string id = T();
			return id;
		}
		protected internal virtual void AddRequestOption(RequestOption option)
		{
			requestOptions.Add(option);
		}
		protected internal virtual void ClearRequestOptions()
		{
			requestOptions.Clear();
		}
		protected internal virtual void AddChildItem(DriveItem item)
		{
			this.childItems.Add(item);
		}
		protected internal virtual void ClearChildItems()
		{
			this.childItems.Clear();
		}
		protected internal virtual int GetChildCount()
		{
			int count = this.childItems.Count;
			return count;
		}
		protected internal virtual DriveItem GetChildItem(int index)
		{
			DriveItem item = (DriveItem)this.childItems[index];
			return item;
		}
		protected internal virtual void ApplySessionInfo(string value1, string value2, string value3, int value4, string value5, string value6)
		{
			this.SetSessionInfo(value1, value2, value3, value4, value5, value6);
		}
		/// <summary>
		/// Appends a path in Graph path syntax. Backslashes become slashes. A ":" is added once,
		/// before the first path segment. Exactly one slash separates the URL from the path. For
		/// example, "/me/drive/root" plus "\\Docs\\a.txt" gives "/me/drive/root:/Docs/a.txt". An
		/// empty path leaves the URL unchanged.
		/// </summary>
		private void AppendPath(string path, TextBuilder url)
		{
			bool flag = !(((StringHelper)this).P(path) == 0);
			if (!flag)
			{
				return;
			}
			TextBuilder normalized = new TextBuilder();
			normalized.o(path);
			normalized.v();
			normalized.Q("\\\\", "/");
			normalized.Q("\\", "/");
			flag = url.gP(":");
			if (!flag)
			{
				url.i(':');
			}
			// A slash on both sides is collapsed into one. A missing slash on both sides gets one
			// added.
			flag = !url.f("/") || !normalized.X("/");
			if (!flag)
			{
				normalized.c(1);
			}
			else
			{
				flag = url.f("/") || normalized.X("/");
				if (!flag)
				{
					url.i('/');
				}
			}
			url.gX(normalized.e());
		}
		/// <summary>
		/// Chooses the drive by priority: driveId, then groupId, then siteId, then userId, and
		/// /me/drive when none is set. For example, with both a group and a site set, the group
		/// drive is used.
		/// </summary>
		private void BuildDriveUrl(TextBuilder url)
		{
			bool flag = driveId.a() <= 0;
			if (!flag)
			{
				url.o("/drives/");
				url.gX(driveId.e());
			}
			else
			{
				flag = groupId.a() <= 0;
				if (!flag)
				{
					url.o("/groups/");
					url.gX(groupId.e());
					url.w("/drive");
				}
				else
				{
					flag = siteId.a() <= 0;
					if (!flag)
					{
						url.o("/sites/");
						url.gX(siteId.e());
						url.w("/drive");
					}
					else
					{
						flag = userId.a() <= 0;
						if (!flag)
						{
							url.P("/users/%s/drive", new object[] { userId.e() });
						}
						else
						{
							url.o("/me/drive");
						}
					}
				}
			}
		}
		private void BuildSelectedUrl(string action, string subPath, TextBuilder url)
		{
			this.BuildUrl(action, this.GetRemoteId(), GetRemotePath(), relativePath.e(), subPath, url);
		}
		private void BuildUrlFromIds(string action, string id, string path, TextBuilder url)
		{
			this.BuildUrl(action, id, path, "", "", url);
		}
		/// <summary>
		/// Chooses the item by priority: an id gives /items/{id} plus the relative path, a path
		/// gives /root:{path}, a special folder gives /special/{name} plus the relative path, and
		/// otherwise the plain /root. The subPath (an upload file name) is appended afterwards.
		/// </summary>
		private void BuildUrl(string action, string id, string path, string relative, string subPath, TextBuilder url)
		{
			BuildDriveUrl(url);
			bool flag = ((StringHelper)this).P(id) <= 0;
			if (!flag)
			{
				url.w("/items/");
				url.gX(id);
				AppendPath(relative, url);
			}
			else
			{
				flag = ((StringHelper)this).P(path) <= 0;
				if (!flag)
				{
					url.w("/root");
					AppendPath(path, url);
				}
				else
				{
					flag = specialFolder.a() <= 0;
					if (!flag)
					{
						url.G("/special/%s", new object[] { specialFolder.e() });
						AppendPath(relative, url);
					}
					else
					{
						url.w("/root");
					}
				}
			}
			AppendPath(subPath, url);
			// In path syntax, the path must be closed with ":" before the action. So
			// "/me/drive/root:/Docs" with "children" becomes "/me/drive/root:/Docs:/children",
			// while "/me/drive/items/42" becomes "/me/drive/items/42/children".
			flag = ((StringHelper)this).P(action) <= 0;
			if (!flag)
			{
				flag = !url.gP(":");
				if (!flag)
				{
					flag = !url.f("/");
					if (!flag)
					{
						url.r(0, url.a() - 1);
					}
					url.i(':');
				}
				flag = url.f("/");
				if (!flag)
				{
					url.i('/');
				}
				url.w(action);
			}
		}
		/// <summary>
		/// Sends a copy (isCopy) or a move-style update of the selected item. The body carries the
		/// conflict behavior, an optional new name and an optional parentReference. Request headers
		/// are saved and restored around the send, so an added Prefer header never reaches later
		/// requests.
		/// </summary>
		private void CopyItem(string parentId, string newName, bool isCopy)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			savedHeaders.o(this.LY());
			headers.o(this.LY());
			bool flag = !isCopy;
			if (!flag)
			{
				// A line break is added only when existing headers lack a trailing CRLF, which
				// keeps the header block well formed.
				flag = headers.a() <= 0 || headers.f("\r\n");
				if (!flag)
				{
					headers.w("\r\n");
				}
				// Asks Graph to run the copy asynchronously. The reply then carries a monitor URL
				// in Location instead of the finished item.
				headers.w("Prefer: respond-async\r\n");
			}
			BuildSelectedUrl(isCopy ? "copy" : "", "", url);
			UpdateConflictBehavior();
			base.f();
			base.S.di();
			base.S.u("@microsoft.graph.conflictBehavior", conflictBehavior.e(), 2);
			flag = !isCopy;
			if (!flag)
			{
				G("name", newName, 2);
			}
			flag = ((StringHelper)this).P(parentId) <= 0;
			if (!flag)
			{
				TextBuilder savedDriveId = new TextBuilder();
				TextBuilder targetId = new TextBuilder();
				targetId.o(parentId);
				base.S.tm("parentReference");
				base.S.di();
				// For a copy to another drive, driveId is switched to the target drive so that
				// ResolveRootId looks up that drive's root. The finally block restores driveId
				// even when the lookup fails.
				flag = !isCopy || !(this.copyToDrive.a() > 0);
				if (!flag)
				{
					base.S.u("driveId", this.copyToDrive.e(), 2);
					savedDriveId.o(driveId.e());
					driveId.o(this.copyToDrive.e());
				}
				try
				{
					ResolveRootId(targetId);
				}
				finally
				{
					flag = !isCopy || !(this.copyToDrive.a() > 0);
					if (!flag)
					{
						driveId.o(savedDriveId.e());
					}
				}
				base.S.u("id", targetId.e(), 2);
				base.S.@do();
			}
			base.S.@do();
			try
			{
				tC(headers.e());
				N(url.e(), isCopy ? 2 : 7, base.S.e());
			}
			finally
			{
				tC(savedHeaders.e());
			}
			flag = !isCopy;
			if (!flag)
			{
				// Without a Location header the copy cannot be tracked, so an empty value raises
				// 600.
				copyStatusUrl.o(tA("Location"));
				flag = !(copyStatusUrl.a() == 0);
				if (!flag)
				{
					throw new EdiException(600, "Server did not return copy status monitor URL.");
				}
			}
		}
		/// <summary>
		/// Downloads the selected item's content. Restoring the headers in the finally block
		/// removes the temporary Range header. A Range header is added only when the base class
		/// holds a resume offset (esm) or a Range value.
		/// </summary>
		private void DownloadContent(long size)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			TextBuilder range = new TextBuilder();
			savedHeaders.o(this.LY());
			try
			{
				BuildSelectedUrl("content", "", url);
				tx(true);
				bool flag = esm <= 0L && !(base.n.a() > 0);
				if (!flag)
				{
					headers.o(this.LY());
					flag = headers.a() <= 0 || headers.f("\r\n");
					if (!flag)
					{
						headers.w("\r\n");
					}
					tS(range);
					headers.w("Range: ");
					headers.T(range.w());
					headers.w("\r\n");
					tC(headers.e());
				}
				v(true, size);
				v(url.e(), 1, "", false);
			}
			finally
			{
				tC(savedHeaders.e());
				tG();
			}
			P(transferBuffer, true);
		}
		/// <summary>
		/// The id is compared when one is given; otherwise the path is compared. The first match
		/// in listing order wins and null is returned when nothing matches.
		/// </summary>
		private DriveItem FindChildItem(string id, string path)
		{
			// The id, when given, decides the mode for the whole loop, so the path is never
			// consulted when an id is present.
			bool hasId = ((StringHelper)this).P(id) > 0;
			int count = GetChildCount();
			for (int i = 0; i < count; i++)
			{
				DriveItem item = GetChildItem(i);
				bool flag = !hasId || this.j(id, item.v()) != 0;
				if (!flag)
				{
					return item;
				}
				flag = hasId || !(this.j(path, item.PO()) == 0);
				if (!flag)
				{
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Addresses the item by id, path and relative path with no action, then fills the
		/// DriveItem from the top of the response JSON.
		/// </summary>
		protected internal void FetchItem(string id, string path, string relative, DriveItem item)
		{
			TextBuilder url = new TextBuilder();
			this.BuildUrl("", id, path, relative, "", url);
			N(url.e(), 1, "");
			ParseItem("/json", item);
		}
		private void ListSubSites(TextBuilder result)
		{
			TextBuilder url = new TextBuilder();
			StringList ids = new StringList();
			url.o("/sites");
			bool flag = siteId.a() <= 0;
			if (!flag)
			{
				url.G("/%s/sites", new object[] { siteId.e() });
			}
			else
			{
				tW("search", "");
			}
			tW("$select", "id");
			N(url.e(), 1, "");
			base.a("/json/value");
			int count = this.k();
			while (count > 0)
			{
				for (int i = 1; i <= count; i++)
				{
					h("/json/value", i, "/id");
					ids.B(T());
				}
				flag = !l("/json/@odata.nextLink", url);
				if (!flag)
				{
					// Next links are absolute and already contain their query, so neither the root
					// prefix nor query re-parsing may apply.
					isAbsoluteUrl = this.keepQueryAsIs = true;
					N(url.e(), 1, "");
					count = this.k();
				}
				else
				{
					count = 0;
				}
			}
			this.j(ids, ";", result);
		}
		private void ListUserGroups(TextBuilder result)
		{
			TextBuilder url = new TextBuilder();
			StringList ids = new StringList();
			bool flag = userId.a() <= 0;
			if (!flag)
			{
				url.P("/users/%s/memberOf", new object[] { userId.e() });
			}
			else
			{
				url.o("/me/memberOf");
			}
			tW("$select", "id");
			N(url.e(), 1, "");
			base.a("/json/value");
			int count = this.k();
			while (count > 0)
			{
				for (int i = 1; i <= count; i++)
				{
					h("/json/value", i, "/@odata.type");
					flag = !(this.j("#microsoft.graph.group", T()) == 0);
					if (!flag)
					{
						h("/json/value", i, "/id");
						ids.B(T());
					}
				}
				flag = !l("/json/@odata.nextLink", url);
				if (!flag)
				{
					isAbsoluteUrl = this.keepQueryAsIs = true;
					N(url.e(), 1, "");
					count = this.k();
				}
				else
				{
					count = 0;
				}
			}
			this.j(ids, ";", result);
		}
		/// <summary>
		/// List types: 0 delta, 1 children, 2 search, 3 shared with me. Each type first continues
		/// from its stored next link. If there is none, it builds a fresh URL and clears
		/// isNextLink.
		/// </summary>
		private void ListResources(int listType, string query)
		{
			TextBuilder url = new TextBuilder();
			bool isNextLink = true;
			bool flag;
			switch (listType)
			{
				case 0:
					{
						// "latest" is not a link. It becomes a token=latest query parameter on a
						// freshly built delta URL, or on the held deltaLink if there is one.
						flag = !deltaToken.Q("latest");
						if (!flag)
						{
							tW("token", "latest");
							deltaToken.D();
						}
						flag = deltaToken.a() <= 0;
						if (!flag)
						{
							url.o(deltaToken.e());
						}
						else
						{
							flag = deltaLink.a() <= 0;
							if (!flag)
							{
								url.o(deltaLink.e());
							}
							else
							{
								BuildUrlFromIds("delta", "", "", url);
								isNextLink = false;
							}
						}
						break;
					}
				case 1:
					{
						flag = itemId.a() <= 0;
						if (!flag)
						{
							url.o(itemId.e());
						}
						else
						{
							BuildSelectedUrl("children", "", url);
							isNextLink = false;
						}
						break;
					}
				case 3:
					{
						flag = itemId.a() <= 0;
						if (!flag)
						{
							url.o(itemId.e());
						}
						else
						{
							flag = userId.a() <= 0;
							if (!flag)
							{
								url.P("/users/%s/drive/sharedWithMe", new object[] { userId.e() });
							}
							else
							{
								url.o("/me/drive/sharedWithMe");
							}
							isNextLink = false;
						}
						break;
					}
				case 2:
					{
						flag = searchQuery.a() <= 0;
						if (!flag)
						{
							url.o(searchQuery.e());
						}
						else
						{
							BuildSelectedUrl("search", "", url);
							url.w("(q='");
							url.gX(query);
							url.w("')");
							isNextLink = false;
						}
						break;
					}
			}
			// $top goes only on freshly built URLs, because next links already carry their own
			// paging. For example, MaxResults 50 gives "$top=50" on the first page only.
			flag = isNextLink || !(maxResults > 0);
			if (!flag)
			{
				i("$top", maxResults);
			}
			isAbsoluteUrl = this.keepQueryAsIs = isNextLink;
			N(url.e(), 1, "");
			// The child list is kept only when ery is set, the same type was listed last and this
			// call follows a next link. In every other case the earlier results are replaced.
			flag = !ery || lastListType != listType ? false : isNextLink;
			if (!flag)
			{
				ClearChildItems();
			}
			ParseItemList();
			// Stores the next page link for each type (delta also stores the final delta link).
			// Shared listings use the same link as children.
			switch (listType)
			{
				case 0:
					{
						SetDeltaToken(base.P("/json/@odata.nextLink") ? T() : "");
						SetDeltaLink(base.P("/json/@odata.deltaLink") ? T() : "");
						break;
					}
				case 1:
				case 3:
					{
						SetItemId(base.P("/json/@odata.nextLink") ? T() : "");
						break;
					}
				case 2:
					{
						SetSearchQuery(base.P("/json/@odata.nextLink") ? T() : "");
						break;
					}
			}
			lastListType = listType;
		}
		/// <summary>
		/// Entries are taken at 1-based positions in /json/value. Shared listings read the nested
		/// remoteItem, which describes the item in its own drive. Each parsed item is stored and
		/// forwarded to the owner.
		/// </summary>
		private void ParseItemList()
		{
			TextBuilder path = new TextBuilder();
			base.a("/json/value");
			int count = this.k();
			for (int i = 1; i <= count; i++)
			{
				DriveItem item = new DriveItem();
				path.P(listSharedResources ? "/json/value/[%d]/remoteItem" : "/json/value/[%d]", new object[] { i });
				ParseItem(path.e(), item);
				AddChildItem(item);
				ForwardItemMetadata(item.v(), item.PP(), item.PO(), item.i(), item.Py(), item.k(), item.PW(), item.Pb(), item.r(), item.e());
			}
		}
		/// <summary>
		/// Fills only the fields present in the JSON at jsonPath, so missing values keep whatever
		/// the DriveItem already holds. The deleted flag is the presence of /deleted, and the item
		/// type is 0 when /file is present and 1 otherwise.
		/// </summary>
		private void ParseItem(string jsonPath, DriveItem item)
		{
			TextBuilder parentPath = new TextBuilder();
			bool flag = !B(jsonPath, "/folder/childCount");
			if (!flag)
			{
				item.m(this.c());
			}
			flag = !B(jsonPath, "/fileSystemInfo/createdDateTime");
			if (!flag)
			{
				item.e(T());
			}
			flag = !B(jsonPath, "/fileSystemInfo/lastModifiedDateTime");
			if (!flag)
			{
				item.G(T());
			}
			flag = !B(jsonPath, "/file/hashes/crc32Hash");
			if (!flag)
			{
				item.h(T());
			}
			flag = !B(jsonPath, "/createdDateTime");
			if (!flag)
			{
				item.v(T());
			}
			item.P(B(jsonPath, "/deleted"));
			flag = !B(jsonPath, "/description");
			if (!flag)
			{
				item.l(T());
			}
			flag = !B(jsonPath, "/parentReference/driveId");
			if (!flag)
			{
				item.B(T());
			}
			flag = !B(jsonPath, "/eTag");
			if (!flag)
			{
				item.r(T());
			}
			flag = !B(jsonPath, "/id");
			if (!flag)
			{
				item.k(T());
			}
			flag = !B(jsonPath, "/file/mimeType");
			if (!flag)
			{
				item.Q(T());
			}
			flag = !B(jsonPath, "/lastModifiedDateTime");
			if (!flag)
			{
				item.i(T());
			}
			flag = !B(jsonPath, "/name");
			if (!flag)
			{
				item.z(T());
			}
			flag = !B(jsonPath, "/parentReference/id");
			if (!flag)
			{
				item.tt(T());
			}
			// The full path is blanked first, so items without a parentReference path end up with
			// no stale value.
			item.te("");
			flag = !B(jsonPath, "/parentReference/path");
			if (!flag)
			{
				parentPath.o(T());
				// Graph parent paths look like "/drive/root:/Docs". The text after ":" is kept as
				// the parent, so with name "a.txt" the full path becomes "/Docs/a.txt".
				item.tm(parentPath.gs(parentPath.gT(':') + 1));
				flag = parentPath.a() <= 0;
				if (!flag)
				{
					parentPath.P("%s/%s", new object[] { item.PM(), item.PP() });
					item.te(parentPath.e());
				}
			}
			flag = !B(jsonPath, "/file/hashes/quickXorHash");
			if (!flag)
			{
				item.tG(T());
			}
			flag = !B(jsonPath, "/file/hashes/sha1Hash");
			if (!flag)
			{
				item.th(T());
			}
			flag = !B(jsonPath, "/size");
			if (!flag)
			{
				item.tv(base.HX());
			}
			item.tS(B(jsonPath, "/file") ? 0 : 1);
			flag = !B(jsonPath, "/webUrl");
			if (!flag)
			{
				item.tx(T());
			}
			// Tries hash types 2, then 1, then 0, and stops at the first that yields a non-empty
			// value. When none does, the item is left at type 0.
			int hashType = 2;
			do
			{
				item.c(hashType);
				flag = ((StringHelper)this).P(item.Q()) <= 0;
				if (!flag)
				{
					break;
				}
				hashType--;
			}
			while (hashType >= 0);
		}
		/// <summary>
		/// Reads the session expiry and the first next expected range. The number before "-"
		/// becomes the resume offset esm, so "327680-" gives 327680. A range without a dash, or one
		/// starting with it, raises 600.
		/// </summary>
		private void ParseUploadSessionResponse()
		{
			TextBuilder range = new TextBuilder();
			base.y.k("/json/expirationDateTime");
			uploadExpirationDate.o(base.y.m());
			base.y.k("/json/nextExpectedRanges/[1]");
			range.o(base.y.m());
			int dash = range.gT('-');
			bool flag = dash <= 0;
			if (!flag)
			{
				range.r(0, dash);
				esm = range.i();
			}
			else
			{
				throw new EdiException(600, "Could not parse upload response.");
			}
		}
		/// <summary>
		/// Rename takes priority over replace (esh), and fail is the fallback.
		/// </summary>
		private void UpdateConflictBehavior()
		{
			conflictBehavior.o(renameIfExists ? "rename" : (esh ? "replace" : "fail"));
		}
		/// <summary>
		/// Creates an upload session. A new file is addressed under the selection with its name as
		/// subPath, for example ".../root:/Docs/a.txt:/createUploadSession". An existing file is
		/// addressed by its own path, sent with If-Match on its eTag, and always uses "replace".
		/// </summary>
		private void CreateUploadSession(DriveItem item, bool isNew)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			savedHeaders.o(this.LY());
			headers.o(this.LY());
			bool flag = headers.a() <= 0 || headers.f("\r\n");
			if (!flag)
			{
				headers.w("\r\n");
			}
			flag = isNew || !(((StringHelper)this).P(item.r()) > 0);
			if (!flag)
			{
				headers.G("If-Match: %s\r\n", new object[] { item.r() });
			}
			flag = !isNew;
			if (!flag)
			{
				BuildSelectedUrl("createUploadSession", item.PP(), url);
			}
			else
			{
				BuildUrlFromIds("createUploadSession", "", item.PO(), url);
			}
			UpdateConflictBehavior();
			base.f();
			base.S.di();
			base.S.tm("item");
			base.S.di();
			base.S.u("@microsoft.graph.conflictBehavior", isNew ? conflictBehavior.e() : "replace", 2);
			flag = !isNew;
			if (!flag)
			{
				base.S.u("name", item.PP(), 2);
				flag = clientCreatedTime.a() <= 0 && !(clientModifiedTime.a() > 0);
				if (!flag)
				{
					base.S.tm("fileSystemInfo");
					base.S.di();
					G("createdDateTime", clientCreatedTime.e(), 2);
					G("lastModifiedDateTime", clientModifiedTime.e(), 2);
					base.S.@do();
				}
			}
			base.S.@do();
			base.S.@do();
			try
			{
				tC(headers.e());
				N(url.e(), 2, base.S.e());
			}
			finally
			{
				tC(savedHeaders.e());
			}
			// Both the expiry and the uploadUrl must come back; without the URL, no chunk could be
			// sent.
			flag = l("/json/expirationDateTime", uploadExpirationDate) && l("/json/uploadUrl", uploadUrl);
			if (!flag)
			{
				throw new EdiException(600, "Failed to create upload session.");
			}
		}
		/// <summary>
		/// Only the id "root" is replaced, by the real root id of the current drive. Any other id
		/// is left unchanged, so no request is sent for it.
		/// </summary>
		private void ResolveRootId(TextBuilder id)
		{
			TextBuilder url;
			bool isRoot = id.Q("root");
			if (!isRoot)
			{
				return;
			}
			url = new TextBuilder();
			BuildDriveUrl(url);
			url.w("/root");
			tW("$select", "id");
			N(url.e(), 1, "");
			base.a("/json/id");
			id.o(T());
		}
		/// <summary>
		/// Uploads the content of a file item. It returns early for folders, and for existing files
		/// with no data. Content type, headers and mode are saved first and restored in the finally
		/// block, and any temporary file is removed there.
		/// </summary>
		private void UploadItem(DriveItem item, bool isNew)
		{
			TextBuilder tempFile;
			bool createdTempFile;
			long length;
			TextBuilder savedContentType;
			TextBuilder savedHeaders;
			int savedMode;
			TextBuilder url;
			// Resuming (esp with a positive esm) is possible only with the session URL from an
			// earlier attempt; otherwise 609.
			bool flag = !esp || esm <= 0L || uploadUrl.a() != 0;
			if (!flag)
			{
				throw new EdiException(609, "ResumeURL must be set before attempting to resume an upload.");
			}
			tm();
			tempFile = new TextBuilder();
			createdTempFile = false;
			length = tv(transferBuffer);
			// Zero bytes still uploads when the file is new, creating an empty file.
			flag = item.Py() == 0 && (length != 0L ? true : isNew);
			if (!flag)
			{
				return;
			}
			// A temporary file is used only when Q() holds and there is data or a stream (ess).
			// The length is then re-read from that file.
			flag = length <= 0L && ess == null || !Q();
			if (!flag)
			{
				tG(tempFile);
				this.X(tempFile.e(), true, transferBuffer, ess);
				createdTempFile = true;
				length = th(tempFile.e());
			}
			savedContentType = new TextBuilder();
			savedHeaders = new TextBuilder();
			savedMode = mh();
			try
			{
				savedContentType.o(this.Lb());
				savedHeaders.o(this.LY());
				tl();
				// While esv is set, SendRequest skips its per-request tl() call. It is cleared in
				// the finally block.
				esv = true;
				// Zero-length content is sent as a single content request with a zero length,
				// without creating an upload session.
				flag = !(length == 0L);
				if (!flag)
				{
					url = new TextBuilder();
					BuildSelectedUrl("content", item.PP(), url);
					UpdateConflictBehavior();
					tW("@microsoft.graph.conflictBehavior", conflictBehavior.e());
					tK("application/octet-stream");
					try
					{
						tB(0L);
						N(url.e(), 5, "");
					}
					finally
					{
						tv();
					}
				}
				else
				{
					// A resumed upload reuses the existing session instead of creating a new one.
					flag = esp && esm > 0L;
					if (!flag)
					{
						CreateUploadSession(item, isNew);
					}
					tK("application/octet-stream");
					flag = !esp;
					if (!flag)
					{
						this.jg(0);
						y(length, transferBuffer, tempFile.e());
					}
					else
					{
						UploadSingleRequest(length, tempFile.e());
					}
				}
			}
			finally
			{
				flag = !createdTempFile;
				if (!flag)
				{
					te(tempFile.e());
				}
				tK(savedContentType.e());
				tC(savedHeaders.e());
				this.jg(savedMode);
				esv = false;
				this.ClearRequestFlags();
			}
		}
		/// <summary>
		/// Either RemoteId or RemotePath must be set; otherwise 604 before any request.
		/// </summary>
		private void CheckResourceSelected()
		{
			bool selected = remoteId.a() != 0 || remotePath.a() != 0;
			if (!selected)
			{
				throw new EdiException(604, "A resource must be selected using RemoteId or RemotePath before attempting this operation.");
			}
		}
		/// <summary>
		/// Sends the item's name, description, parent and client times to the URL built from the
		/// item's own id and path. The eTag goes in an If-Match header, so the server can reject
		/// the update if the item has changed. On success the sent times are copied into the local
		/// item.
		/// </summary>
		private void UpdateItemMetadata(DriveItem item)
		{
			TextBuilder url = new TextBuilder();
			TextBuilder headers = new TextBuilder();
			TextBuilder savedHeaders = new TextBuilder();
			TextBuilder parent = new TextBuilder();
			savedHeaders.o(this.LY());
			headers.o(this.LY());
			bool flag = headers.a() <= 0 || headers.f("\r\n");
			if (!flag)
			{
				headers.w("\r\n");
			}
			flag = ((StringHelper)this).P(item.r()) <= 0;
			if (!flag)
			{
				headers.G("If-Match: %s\r\n", new object[] { item.r() });
			}
			BuildUrlFromIds("", item.v(), item.PO(), url);
			UpdateConflictBehavior();
			base.f();
			base.S.di();
			base.S.u("@microsoft.graph.conflictBehavior", conflictBehavior.e(), 2);
			base.S.u("name", item.PP(), 2);
			G("description", item.i(), 2);
			parent.o(item.Pt());
			// A "root" parent id is resolved to the real id first. Without a parent id, a parent
			// path becomes "/drive/root:" plus that path.
			ResolveRootId(parent);
			flag = parent.a() <= 0;
			if (!flag)
			{
				base.S.tm("parentReference");
				base.S.di();
				base.S.u("id", parent.e(), 2);
				base.S.@do();
			}
			else
			{
				flag = ((StringHelper)this).P(item.PM()) <= 0;
				if (!flag)
				{
					parent.o("/drive/root:");
					parent.w(item.PM());
					base.S.tm("parentReference");
					base.S.di();
					base.S.u("path", parent.e(), 2);
					base.S.@do();
				}
			}
			flag = clientCreatedTime.a() <= 0 && !(clientModifiedTime.a() > 0);
			if (!flag)
			{
				base.S.tm("fileSystemInfo");
				base.S.di();
				G("createdDateTime", clientCreatedTime.e(), 2);
				G("lastModifiedDateTime", clientModifiedTime.e(), 2);
				base.S.@do();
			}
			base.S.@do();
			try
			{
				tC(headers.e());
				N(url.e(), 7, base.S.e());
			}
			finally
			{
				tC(savedHeaders.e());
			}
			flag = clientCreatedTime.a() <= 0;
			if (!flag)
			{
				item.e(clientCreatedTime.e());
			}
			flag = clientModifiedTime.a() <= 0;
			if (!flag)
			{
				item.G(clientModifiedTime.e());
			}
		}
		/// <summary>
		/// Sends all content in one request to the upload URL. The range covers every byte, so a
		/// length of 5 gives "bytes 0-4/5".
		/// </summary>
		private void UploadSingleRequest(long length, string fileName)
		{
			this.AddContentRangeHeader(0L, length - 1L, length);
			bool inMemory = tP(fileName);
			bool flag = !inMemory || transferBuffer.f() != 0;
			if (!flag)
			{
				return;
			}
			try
			{
				tB(length);
				// Upload URLs are absolute and pre-authorized. These flags skip the root prefix,
				// send without the bearer token and decode the URL's own query.
				isUploadRequest = isAbsoluteUrl = decodeQuery = true;
				flag = !inMemory;
				if (!flag)
				{
					SendRequest(uploadUrl.e(), 5, transferBuffer.v(), transferBuffer.f(), true);
				}
				else
				{
					N(uploadUrl.e(), 5, "");
				}
			}
			finally
			{
				tv();
			}
		}
		/// <summary>
		/// Sends one chunk at offset esm and then sets esm to the total. A 202 reply means more is
		/// expected, and ParseUploadSessionResponse moves esm back to the next expected start. For
		/// example, a 327680-byte chunk at 0 of 1000000 sends "bytes 0-327679/1000000", and a reply
		/// of "327680-" sets esm to 327680.
		/// </summary>
		protected internal override void UploadChunk(UploadBuffer chunk, long totalLength)
		{
			isUploadRequest = isAbsoluteUrl = decodeQuery = true;
			this.AddContentRangeHeader(esm, esm + chunk.f() - 1L, totalLength);
			SendRequest(uploadUrl.e(), 5, chunk.v(), chunk.f(), true);
			esm = totalLength;
			TextBuilder status = new TextBuilder();
			status.o(this.mn());
			{
				bool flag = !status.gP("202");
				if (!flag)
				{
					ParseUploadSessionResponse();
				}
			}
		}
		/// <summary>
		/// Builds the header text "Content-Range: bytes start-end/total" followed by CRLF.
		/// </summary>
		private void AddContentRangeHeader(long start, long end, long total)
		{
			TextBuilder header = new TextBuilder();
			header.w("Content-Range: bytes ");
			header.P(start);
			header.i('-');
			header.P(end);
			header.i('/');
			header.P(total);
			header.w("\r\n");
			tC(header.e());
		}
		private void BuildRequestUrl(string path, TextBuilder url)
		{
			bool flag = isAbsoluteUrl;
			if (!flag)
			{
				url.o(rootUrl.e());
				url.w("/v1.0");
			}
			url.w(path);
			url.h();
			flag = !this.keepQueryAsIs;
			if (!flag)
			{
				return;
			}
			for (int i = 0; i < this.queryParameters.Count; i++)
			{
				NameValuePair parameter = (NameValuePair)this.queryParameters[i];
				tW(parameter.a(), parameter.c());
			}
			int queryStart = url.gT('?');
			flag = queryStart <= -1;
			if (!flag)
			{
				StringList pairs = new StringList();
				z(url.gs(queryStart + 1), "&", pairs);
				url.r(0, queryStart);
				TextBuilder name = new TextBuilder();
				TextBuilder value = new TextBuilder();
				for (int i = 0; i < pairs.a(); i++)
				{
					name.o(pairs.w(i));
					int separator = name.gT('=');
					// A pair with no "=", or one ending in "=", keeps an empty value. A pair
					// starting with "=" has no name and is skipped.
					flag = separator >= 0 && separator < name.a() - 1;
					if (!flag)
					{
						value.D();
					}
					else
					{
						flag = separator <= 0;
						if (!flag)
						{
							value.o(name.gs(separator + 1));
							name.r(0, separator);
						}
						else
						{
							continue;
						}
					}
					flag = !decodeQuery;
					if (!flag)
					{
						name.T();
						value.T();
						flag = !StringUtil2.YQ(value.w());
						if (!flag)
						{
							value.l(value.w());
						}
					}
					tW(name.e(), value.e());
				}
			}
			for (int i = 0; i < esu.Count; i++)
			{
				NameValuePair parameter = (NameValuePair)esu[i];
				url.i(i > 0 ? '&' : '?');
				url.gX(parameter.a());
				url.i('=');
				url.gX(parameter.c());
			}
		}
		/// <summary>
		/// Scans the query pairs of a URL for one whose key matches name. The scan stops at the
		/// first segment that has no "=" or starts with "=", so later pairs are not checked.
		/// </summary>
		private bool HasQueryParameter(string url, string name)
		{
			TextBuilder key = new TextBuilder();
			TextBuilder query = new TextBuilder();
			query.o(url);
			int position = query.gw("?");
			bool flag = position >= 0;
			if (!flag)
			{
				return false;
			}
			query.c(position + 1);
			while (query.a() > 0)
			{
				position = query.gw("=");
				flag = position <= 0;
				if (!flag)
				{
					key.h(query.e(), position);
					key.h();
					flag = !key.u(name);
					if (!flag)
					{
						return true;
					}
					position = query.gw("&");
					flag = position >= 0;
					if (!flag)
					{
						query.D();
					}
					else
					{
						query.c(position + 1);
					}
				}
				else
				{
					break;
				}
			}
			return false;
		}
		/// <summary>
		/// A negative length means the whole data array. The access token is refreshed from the
		/// local copy or the OAuth client before the URL is built. Upload requests go out with the
		/// base token blanked and restored afterwards. The per-request flags are cleared in every
		/// case.
		/// </summary>
		protected internal override void SendRequest(string url, int method, byte[] data, int length, bool option)
		{
			bool flag = length >= 0;
			if (!flag)
			{
				length = data.Length;
			}
			// Restores the base token from the local copy when something such as a tempauth
			// redirect has emptied it.
			flag = isUploadRequest || accessToken.a() <= 0 || base.GetAccessToken().Length != 0;
			if (!flag)
			{
				base.SetAccessToken(accessToken.e());
			}
			// The OAuth client supplies the token only when no explicit token is set and the
			// request is not an upload.
			flag = !oauthClient.X() || isUploadRequest || accessToken.a() != 0;
			if (!flag)
			{
				flag = !oauthClient.P();
				if (!flag)
				{
					oauthClient.k(false);
				}
				base.SetAccessToken(oauthClient.k());
			}
			TextBuilder requestUrl = new TextBuilder();
			TextBuilder savedToken = new TextBuilder();
			try
			{
				flag = !isUploadRequest;
				if (!flag)
				{
					savedToken.o(base.GetAccessToken());
					base.SetAccessToken("");
				}
				BuildRequestUrl(url, requestUrl);
				this.jV(requestUrl.e());
				N(data, 0, length);
				B(method, option);
			}
			finally
			{
				flag = savedToken.a() <= 0;
				if (!flag)
				{
					base.SetAccessToken(savedToken.e());
				}
				flag = esv;
				if (!flag)
				{
					tl();
				}
				tP();
				this.ClearRequestFlags();
			}
		}
		protected internal override void ClearRequestFlags()
		{
			decodeQuery = isUploadRequest = isAbsoluteUrl = this.keepQueryAsIs = false;
			base.ClearRequestFlags();
		}
		/// <summary>
		/// Builds "Server Error [code]: message" from the Graph error JSON, using a fixed text when
		/// parsing fails. Messages mentioning accessDenied, unauthenticated or Unauthorized raise
		/// 603, and all others raise 600.
		/// </summary>
		protected internal override void ParseError(TextBuilder response)
		{
			TextBuilder message = new TextBuilder();
			base.m();
			try
			{
				base.y.e(response.e());
				base.y.dj();
				message.o("Server Error");
				bool flag = !base.P("/json/error/code");
				if (!flag)
				{
					message.G(" [%s]: ", new object[] { T() });
				}
				else
				{
					message.w(": ");
				}
				base.y.k("/json/error/message");
				message.w(base.y.m());
			}
			catch (Exception)
			{
				message.o("Unable to parse the response error from the received data.");
			}
			bool isAuthError = !message.gP("accessDenied") && !message.gP("unauthenticated") && !message.gP("Unauthorized");
			if (!isAuthError)
			{
				throw new EdiException(603, message.e());
			}
			throw new EdiException(600, message.e());
		}
		/// <summary>
		/// A redirect carrying tempauth is already authorized by that parameter, so the base bearer
		/// token is cleared before the redirect is followed.
		/// </summary>
		public override void ProcessRedirectUrl(string url, bool[] handled)
		{
			bool flag = !this.HasQueryParameter(url, "tempauth");
			if (!flag)
			{
				base.SetAccessToken("");
			}
			base.ProcessRedirectUrl(url, handled);
		}
		/// <summary>
		/// Forwarded only when the owner implements IOneDriveRequest; otherwise ignored.
		/// </summary>
		public void SetSessionInfo(string value1, string value2, string value3, int value4, string value5, string value6)
		{
			bool flag = eventTarget == null;
			if (!flag)
			{
				eventTarget.SetSessionInfo(value1, value2, value3, value4, value5, value6);
			}
		}
		public override void ForwardFetch(int value1, int value2, bool[] flags)
		{
			bool flag = eventTarget == null;
			if (!flag)
			{
				eventTarget.ForwardFetch(value1, value2, flags);
			}
		}
		/// <summary>
		/// Receives the fields ParseItemList extracts from each listed item. With no owner target,
		/// the call is ignored.
		/// </summary>
		public virtual void ForwardItemMetadata(string id, string name, string path, string description, int itemType, string value6, string value7, long size, string eTag, bool deleted)
		{
			bool flag = eventTarget == null;
			if (!flag)
			{
				eventTarget.ForwardItemMetadata(id, name, path, description, itemType, value6, value7, size, eTag, deleted);
			}
		}
	}
}
