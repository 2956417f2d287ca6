using System;

namespace rys250J
{
	// ODBC class for accessing container apis

	internal class eQX: eBn, eQh, inj, rB
	{
		private int createShareQuota;
		private bool deleteShareSnapshots;
		private int maxResults;
		private bool sendMetadata;
		private bool sendMetadataOnCopy;
		private bool useSsl;
		private eiZ oauth;
		private eQt signer;
		private eZi jsonWriter;
		private eZi jsonReader;
		private eLF metadata = new eLF();
		private eLF queryParams = new eLF();
		private eLF ranges = new eLF();
		private eLF files = new eLF();
		private eLF shares = new eLF();
		private hXc accessKey = new hXc();
		private hXc account = new hXc();
		private hXc subscriptionId = new hXc();
		private hXc resourceGroupName = new hXc();
		private hXc copyId = new hXc();
		private hXc copyProgress = new hXc();
		private hXc copyStatus = new hXc();
		private hXc copyStatusDesc = new hXc();
		private hXc endpoint = new hXc();
		private hXc prefix = new hXc();
		private XYZ streamData = new XYZ();
		private hXc directoryMarker = new hXc();
		private hXc share = new hXc();
		private hXc sharedAccessSignature = new hXc();
		private hXc shareMarker = new hXc();
		private hXc otherHeaders = new hXc();
		private hXc authorization = new hXc();
		private hXc oauthProfile = new hXc();
		private hXc tenantId = new hXc();
		private eQh listener = null;
		private hXc uploadUrl = new hXc();

		public eQX(object owner, object context) : base(owner, context)
		{
			// Events are forwarded only when the owner implements eQh. Otherwise they are dropped.
			if (owner is eQh)
			{
				listener = (eQh) owner;
			}
			signer = new eQt(context);
			oauth = new eiZ(null, context, this);
			oauth.b("", "", "");
			jsonWriter = new eZi(owner, context);
			jsonReader = new eZi(owner, context);
			ResetState();
		}

		private void ResetState()
		{
			createShareQuota = 0;
			deleteShareSnapshots = false;
			// 4194304 is 4 * 1024 * 1024.
			base.a = 4194304;
			maxResults = -1;
			sendMetadata = false;
			sendMetadataOnCopy = false;
			useSsl = true;
			accessKey.c();
			account.c();
			signer.e();
			copyId.c();
			copyProgress.c();
			copyStatus.c();
			copyStatusDesc.c();
			endpoint.c(".core.windows.net");
			metadata.Clear();
			prefix.c();
			queryParams.Clear();
			ranges.Clear();
			files.Clear();
			streamData.s();
			directoryMarker.c();
			share.c();
			sharedAccessSignature.c();
			shares.Clear();
			shareMarker.c();
			uploadUrl.c();
			authorization.c();
			otherHeaders.c();
			subscriptionId.c();
			resourceGroupName.c();
			oauthProfile.c("files");
			tenantId.c();
			// The OAuth settings are cleared again only when ewu is set.
			if (ewu)
			{
				oauth.b("", "", "");
			}
		}

		// Method:		GetAccessKey
		// @category	Connection Properties Support
		// Get method for connection property     AccessKey

		public string c()
		{
			string result = accessKey.V();
			return result;
		}

		// Method:		SetAccessKey
		// @category	Connection Properties Support
		// Set method for connection property     AccessKey

		public void h(string value)
		{
			accessKey.c(value);
		}

		// Method:		GetAccount
		// @category	Connection Properties Support
		// Get method for connection property     Account

		public string O()
		{
			string result = account.V();
			return result;
		}

		// Method:		SetAccount
		// @category	Connection Properties Support
		// Set method for connection property     Account

		public void k(string value)
		{
			account.c(value);
		}

		// Method:		GetEndpoint
		// @category	Connection Properties Support
		// Get method for connection property     Endpoint

		public string T()
		{
			string result = endpoint.V();
			return result;
		}

		// Method:		SetEndpoint
		// @category	Connection Properties Support
		// Set method for connection property     Endpoint

		public void j(string value)
		{
			endpoint.c(value);

			// The value is trimmed, and an empty value restores ".core.windows.net". A trailing
			// '/' is removed. The value follows ".file" directly, so it should begin with a dot.
			endpoint.P();
			if (endpoint.q() == 0)
			{
				endpoint.c(".core.windows.net");
				return;
			}

			if (endpoint.LV("/"))
			{
				endpoint.P(0, endpoint.q() - 1);
			}
		}

		private int GetMaxResults()
		{
			int result = maxResults;
			return result;
		}

		private void SetMaxResults(int value)
		{
			// Accepts -1 or 1 to 5000. A value of -1 sends no page size.
			if ((value != -1 && value < 1) || value > 5000)
			{
				throw new htc(202, "Valid values for MaxResults are -1 or 1-5000 (inclusive).");
			}
			maxResults = value;
		}

		// Method:		GetMetadata
		// @category	Connection Properties Support
		// Get method for connection property     Metadata

		public eLF P()
		{
			eLF result = metadata;
			return result;
		}

		// Method:		GetOtherHeaders
		// @category	Connection Properties Support
		// Get method for connection property     OtherHeaders

		public string M()
		{
			string result = otherHeaders.V();
			return result;
		}

		// Method:		SetOtherHeaders
		// @category	Connection Properties Support
		// Set method for connection property     OtherHeaders

		public void d(string value)
		{
			otherHeaders.c(value);
		}

		// Method:		GetPrefix
		// @category	Connection Properties Support
		// Get method for connection property     Prefix

		public string r()
		{
			string result = prefix.V();
			return result;
		}

		// Method:		SetPrefix
		// @category	Connection Properties Support
		// Set method for connection property     Prefix

		public void N(string value)
		{
			prefix.c(value);
		}

		// Method:		GetQueryParams
		// @category	Connection Properties Support
		// Get method for connection property     QueryParams

		public eLF e()
		{
			eLF result = queryParams;
			return result;
		}

		// Method:		GetRange
		// @category	Connection Properties Support
		// Get method for connection property     Range

		public override string pw()
		{
			string result = base.D.V();
			return result;
		}

		// Method:		SetRange
		// @category	Connection Properties Support
		// Set method for connection property     Range

		public override void nnB(string value)
		{
			base.D.c(value);
		}

		// Method:		GetRanges
		// @category	Connection Properties Support
		// Get method for connection property     Ranges

		public eLF j()
		{
			eLF result = ranges;
			return result;
		}

		// Method:		GetStreamData
		// @category	Connection Properties Support
		// Get method for connection property     StreamData

		public byte[] y()
		{
			byte[] result = streamData.j();
			return result;
		}

		// Method:		SetStreamData
		// @category	Connection Properties Support
		// Set method for connection property     StreamData

		public void q(byte[] value)
		{
			streamData.A(value);
		}

		// Method:		GetDirectoryMarker
		// @category	Connection Properties Support
		// Get method for connection property     DirectoryMarker

		public string N()
		{
			string result = directoryMarker.V();
			return result;
		}

		// Method:		SetDirectoryMarker
		// @category	Connection Properties Support
		// Set method for connection property     DirectoryMarker

		public void y(string value)
		{
			directoryMarker.c(value);
		}

		// Method:		GetFiles
		// @category	Connection Properties Support
		// Get method for connection property     Files

		public eLF b()
		{
			eLF result = files;
			return result;
		}

		// Method:		GetShare
		// @category	Connection Properties Support
		// Get method for connection property     Share

		public string V()
		{
			string result = share.V();
			return result;
		}

		// Method:		SetShare
		// @category	Connection Properties Support
		// Set method for connection property     Share

		public void P(string value)
		{
			// Slashes are removed from the share name, so "/myshare/" becomes "myshare".
			share.c(value);
			share.ff("/", "");
			share.F();
		}

		// Method:		GetSharedAccessSignature
		// @category	Connection Properties Support
		// Get method for connection property     SharedAccessSignature

		public string Hk()
		{
			string result = sharedAccessSignature.V();
			return result;
		}

		// Method:		GetShareMarker
		// @category	Connection Properties Support
		// Get method for connection property     ShareMarker

		public string Hc()
		{
			string result = shareMarker.V();
			return result;
		}

		// Method:		SetShareMarker
		// @category	Connection Properties Support
		// Set method for connection property     ShareMarker

		public void z(string value)
		{
			shareMarker.c(value);
		}

		// Method:		GetShares
		// @category	Connection Properties Support
		// Get method for connection property     Shares

		public eLF HO()
		{
			eLF result = shares;
			return result;
		}

		// Method:		GetUseSSL
		// @category	Connection Properties Support
		// Get method for connection property     UseSSL

		public bool HT()
		{
			bool result = useSsl;
			return result;
		}

		// Method:		SetUseSSL
		// @category	Connection Properties Support
		// Set method for connection property     UseSSL

		public void fh(bool value)
		{
			useSsl = value;
		}

		// Method:		GetOAuth
		// @category	Connection Properties Support
		// Get method for connection property     OAuth

		public eeg HW()
		{
			eeg result = oauth.e();
			return result;
		}

		// Method:		GetAuthorization
		// @category	Connection Properties Support
		// Get method for connection property     Authorization

		public string HP()
		{
			string result = authorization.V();
			return result;
		}

		// Method:		SetAuthorization
		// @category	Connection Properties Support
		// Set method for connection property     Authorization

		public void ff(string value)
		{
			authorization.c(value);
		}

		private void SetOAuthProfile(string value)
		{
			hXc profile = new hXc();
			profile.c(value);

			if (!profile.z("files") && !profile.z("shares"))
			{
				throw new htc(202, "Valid values for OAuthProfile.");
			}

			oauthProfile.c(value);

			// Changing the profile clears these OAuth settings so that the defaults for the new
			// profile are used again in kO.
			oauth.e().P("");
			oauth.e().q("");
			oauth.e().X("");
			oauth.e().F("");
		}

		// Method:		Reset
		// @category	Action
		// Reset Transient properties to default values

		public override void Ru()
		{
			base.Ru();
			ResetState();
		}

		// Method:		GetProp
		// @category	Connection Properties Support
		// Gets a connection property

		protected internal override string nfK(XYk property)
		{
			// The API version is fixed and read-only.
			if (property.T("APIVersion") && property.i())
			{
				return "2022-11-02";
			}

			if (property.T("CopyId") && property.i())
			{
				return copyId.V();
			}

			if (property.T("CopyProgress") && property.i())
			{
				return copyProgress.V();
			}

			if (property.T("CopyStatus") && property.i())
			{
				return copyStatus.V();
			}

			if (property.T("CopyStatusDesc") && property.i())
			{
				return copyStatusDesc.V();
			}

			if (property.T("CreateShareQuota"))
			{
				if (property.i())
				{
					return "" + createShareQuota;
				}
				createShareQuota = property.c();
			}
			else
				if (property.T("DeleteShareSnapshots"))
				{
					if (property.i())
					{
						return (deleteShareSnapshots ? "True" : "False");
					}
					deleteShareSnapshots = property.W();
				}
				else
					if (property.T("Endpoint"))
					{
						if (property.i())
						{
							return T();
						}
						this.j(property.e());
					}
					else
						if (property.T("FragmentSize") && !(property.i()))
						{
							return "";
						}
						else
							if (property.T("LastStringToSign") && property.i())
							{
								return signer.c();
							}
							else
								if (property.T("MaxResults"))
								{
									if (property.i())
									{
										return "" + this.GetMaxResults();
									}
									SetMaxResults(property.c());
								}
								else
									if (property.T("SendMetadata"))
									{
										if (property.i())
										{
											return (sendMetadata ? "True" : "False");
										}
										sendMetadata = property.W();
									}
									else
										if (property.T("SendMetadataOnCopy"))
										{
											if (property.i())
											{
												return (sendMetadataOnCopy ? "True" : "False");
											}
											sendMetadataOnCopy = property.W();
										}
										else
											if (property.T("SharedAccessSignature"))
											{
												if (property.i())
												{
													return sharedAccessSignature.V();
												}
												sharedAccessSignature.c(property.e());
											}
											else
												if (property.T("SubscriptionID"))
												{
													if (property.i())
													{
														return subscriptionId.V();
													}
													subscriptionId.c(property.e());
												}
												else
													if (property.T("ResourceGroupName"))
													{
														if (property.i())
														{
															return resourceGroupName.V();
														}
														resourceGroupName.c(property.e());
													}
													else
														if (property.T("OAuthProfile"))
														{
															if (property.i())
															{
																return oauthProfile.V();
															}
															SetOAuthProfile(property.e());
														}
														else
															if (property.T("TenantID"))
															{
																if (property.i())
																{
																	return tenantId.V();
																}
																tenantId.c(property.e());
															}
															else
																if (oauth != null && oauth.V(property))
																{
																	return oauth.s(property);
																}
																else
																	if (property.T("LogLevel"))
																	{
																		if (property.i())
																		{
																			return base.nfK(property);
																		}
																		// LogLevel is given to the OAuth helper and also
																		// stored by the base class.
																		oauth.s(property);
																		return base.nfK(property);
																	}
																	else
																		if (property.T("Range"))
																		{
																			if (property.i())
																			{
																				return base.D.V();
																			}
																			base.D.c(property.e());
																		}
																		else
																		{
																			return base.nfK(property);
																		}
			return "";
		}

		// Method:		AbortCopy
		// @category	Action
		// Abort a pending copy operation on the specified destination file.
		// The corresponding CopyId value must be specified.

		public void T(string destFilePath, string id)
		{
			CheckShare();

			pY(destFilePath, "DestFilePath must be specified when calling this method.", true);
			eJ(id, "CopyId must be specified when calling this method.");

			hXc url = new hXc();
			BuildFileUrl(share.V(), destFilePath, url);
			eu("comp", "copy");
			eu("copyid", id);
			z("x-ms-copy-action", "abort");
			l(url.V(), 5, "");
		}

		// Method:		AddMetadata
		// @category	Action
		// Add a metadata name/value pair to the list of metadata properties
		// that are sent with subsequent create and set metadata requests.

		public void N(string name, string value)
		{
			eQV item = new eQV();

			item.l(name);
			item.G(value);

			metadata.Add(item);
		}

		// Method:		AddQueryParam
		// @category	Action
		// Add a name/value pair to the list of query parameters to
		// be applied when making subsequent requests.

		public void W(string name, string value)
		{
			l(queryParams, name, value, false);
		}

		// Method:		ClearRange
		// @category	Action
		// Clear the specified range of bytes in the file at the specified file path.

		public void e(string destFilePath, long first, long last)
		{
			CheckShare();

			pY(destFilePath, "DestFilePath must be specified when calling this method.", true);

			// Both ends of the range are inclusive and must satisfy 0 <= First <= Last.
			if (first < 0)
			{
				throw new htc(202, "First must be greater than or equal to 0.");
			}

			if (last < 0)
			{
				throw new htc(202, "Last must be greater than or equal to 0.");
			}

			if (last < first)
			{
				throw new htc(202, "Last must be greater than or equal to First.");
			}

			hXc url = new hXc();
			BuildFileUrl(share.V(), destFilePath, url);
			eu("comp", "range");
			z("x-ms-write", "clear");
			exe.N("bytes=%lld-%lld", first, last);
			z("x-ms-range", exe.V());
			l(url.V(), 5, "");
		}

		/// <summary>
		/// Each chunk is written at the running offset Q, and Q is then advanced by the chunk
		/// length. Example: after chunks of 4 and 3 bytes starting at 0, the next chunk is written
		/// at 7.
		/// </summary>
		protected internal override void aZ(XYZ data, long offset)
		{
			PutRangeData(uploadUrl.V(), ((eBk)this).Q, data);
			((eBk)this).Q += data.A();
		}

		// Method:		CopyFile
		// @category	Action
		// Copy the file at the specified source path to the specified destination path,
		// optionally in another share. Return the copy ID while the copy is pending.

		public string V(string fromFilePath, string toFilePath, string toShare)
		{
			CheckShare();

			pY(fromFilePath, "FromFilePath must be specified when calling this method.", true);
			pY(toFilePath, "ToFilePath must be specified when calling this method.", true);

			hXc destShare = new hXc();
			// An empty destination share means a copy within the current share.
			destShare.c(V(toShare)>0 ? toShare : share.V());
			destShare.F();
			hXc destUrl = new hXc();
			BuildFileUrl(destShare.V(), toFilePath, destUrl);
			BuildFileUrl(share.V(), fromFilePath, exe);
			z("x-ms-copy-source", exe.V());

			if (sendMetadataOnCopy)
			{
				AddMetadataHeaders();
			}
			l(destUrl.V(), 5, "");

			ReadCopyStatus();

			string result = "";
			// A copy ID is returned only while the copy is pending. A copy that finishes at once
			// returns an empty string.
			if (copyStatus.z("pending"))
			{
				result = copyId.V();
			}
			return result;
		}

		// Method:		CreateFile
		// @category	Action
		// Create a file at the specified file path with the specified length
		// and the metadata properties, if sending them is enabled.

		public string X(string newFilePath, long fileLength)
		{
			CheckShare();

			pY(newFilePath, "NewFilePath must be specified when calling this method.", true);

			if (fileLength < 0)
			{
				throw new htc(202, "FileLength must be greater than or equal to 0.");
			}

			NormalizePath(newFilePath, exe);

			hXc url = new hXc();
			BuildFileUrl(share.V(), exe.V(), url);

			z("x-ms-type", "file");

			this.ee("x-ms-content-length", fileLength);

			if (sendMetadata)
			{
				AddMetadataHeaders();
			}
			l(url.V(), 5, "");
			string result = exe.V();
			return result;
		}

		// Method:		CreateDirectory
		// @category	Action
		// Create a new directory at the specified directory path.

		public string ft(string newFolderPath)
		{
			CheckShare();

			pY(newFolderPath, "NewFolderPath must be specified when calling this method.", true);
			NormalizePath(newFolderPath, exe);

			hXc url = new hXc();
			BuildFileUrl(share.V(), exe.V(), url);

			eu("restype", "directory");

			if (sendMetadata)
			{
				AddMetadataHeaders();
			}
			l(url.V(), 5, "");
			string result = exe.V();
			return result;
		}

		// Method:		CreateShare
		// @category	Action
		// Create the share specified by the Share property.

		public void HM()
		{
			CheckShare();

			hXc url = new hXc();

			if (UseOAuth())
			{
				hXc body = new hXc();
				BuildManagementUrl(share.V(), url);
				eu("api-version", "2023-01-01");

				BuildSharePropertiesJson(createShareQuota, body);
				l(url.V(), 5, body.V());
			}
			else
			{
				BuildFileUrl(share.V(), "", url);
				eu("restype", "share");

				if (createShareQuota > 0)
				{
					this.eY("x-ms-share-quota", createShareQuota);
				}
				if (sendMetadata)
				{
					AddMetadataHeaders();
				}
				l(url.V(), 5, "");
			}
		}

		// Method:		RenameFile
		// @category	Action
		// Rename the file at the specified old path to the specified new path.
		// If the new file path already exists, it may be replaced.

		public void G(string oldFilePath, string newFilePath)
		{
			CheckShare();
			pY(oldFilePath, "OldFilePath must be specified when calling this method.", true);
			pY(newFilePath, "NewFilePath must be specified when calling this method.", true);

			hXc destUrl = new hXc();
			hXc sourceUrl = new hXc();

			BuildFileUrl(share.V(), newFilePath, destUrl);
			BuildFileUrl(share.V(), oldFilePath, sourceUrl);
			eu("comp", "rename");

			z("x-ms-file-rename-source", sourceUrl.V());

			// The replace header is sent only when ewq is set. Otherwise an existing destination
			// is kept.
			if (ewq)
			{
				z("x-ms-file-rename-replace-if-exists", "true");
			}

			l(destUrl.V(), 5, "");
		}

		// Method:		RenameDirectory
		// @category	Action
		// Rename the directory at the specified old path to the specified new path.

		public void q(string oldDirPath, string newDirPath)
		{
			CheckShare();
			pY(oldDirPath, "oldDirPath must be specified when calling this method.", true);
			pY(newDirPath, "newDirPath must be specified when calling this method.", true);

			hXc destUrl = new hXc();
			hXc sourceUrl = new hXc();
			BuildFileUrl(share.V(), newDirPath, destUrl);
			BuildFileUrl(share.V(), oldDirPath, sourceUrl);
			eu("comp", "rename");
			eu("restype", "directory");
			z("x-ms-file-rename-source", sourceUrl.V());

			l(destUrl.V(), 5, "");
		}

		// Method:		DeleteFile
		// @category	Action
		// Delete the file at the specified file path.

		public void fw(string filePath)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);
			hXc url = new hXc();
			BuildFileUrl(share.V(), filePath, url);

			l(url.V(), 6, "");
		}

		// Method:		DeleteDirectory
		// @category	Action
		// Delete a directory at the specified directory path.
		// The directory must be empty.

		public void fo(string filePath)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);
			hXc url = new hXc();
			BuildFileUrl(share.V(), filePath, url);
			eu("restype", "directory");

			l(url.V(), 6, "");
		}

		// Method:		DeleteShare
		// @category	Action
		// Delete the share specified by the Share property, including its
		// snapshots if DeleteShareSnapshots is set.

		public void Hr()
		{
			CheckShare();

			hXc url = new hXc();

			if (UseOAuth())
			{
				BuildManagementUrl(share.V(), url);
				eu("api-version", "2023-01-01");
				// Snapshots must be included explicitly, or the service refuses to delete a share
				// that has them.
				if (deleteShareSnapshots)
				{
					eu("$include", "snapshots");
				}
			}
			else
			{
				BuildFileUrl(share.V(), "", url);
				eu("restype", "share");
				if (deleteShareSnapshots)
				{
					z("x-ms-delete-snapshots", "include");
				}
			}

			l(url.V(), 6, "");
		}

		// Method:		DownloadFile
		// @category	Action
		// Download the file contents at the specified file path, limited to
		// the Range property if it is set.

		public void fk(string filePath)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);
			hXc url = new hXc();
			BuildFileUrl(share.V(), filePath, url);

			hXc range = new hXc();
			kn(range);
			this.eV("x-ms-range", range.V());

			try
			{
				ky(true);
				kX(true);

				s(url.V(), 1, "", false);
			}
			catch (htc ex)
			{
				if (ex.q() == 301)
				{
					try
					{
						kh(streamData);
					}
					catch (System.Exception) {}
				}
				throw ex;
			}
			finally
			{
				this.QF();
			}

			k(streamData, true);
		}

		// Method:		GetFileProperties
		// @category	Action
		// Load the properties, metadata and copy status of the file at the
		// specified file path.

		public void fI(string filePath)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);

			LoadProperties(filePath, 0);
		}

		// Method:		GetDirectoryProperties
		// @category	Action
		// Load the properties and metadata of the directory at the specified path.

		public void fE(string filePath)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);

			LoadProperties(filePath, 1);
		}

		// Method:		GetShareSAS
		// @category	Action
		// Generate a shared access signature URL for the specified file path.
		// If no path is specified the share level signature is generated.

		public string uo(string path, string permissions, string startTime, string expiryTime)
		{
			CheckShare();

			eJ(account.V(), "The Account property must be set before calling this method.");
			eJ(accessKey.V(), "The AccessKey property must be set before calling this method.");

			int index = en(queryParams, "si");
			// A non-empty "si" query parameter stands in for permissions and expiry, so both may
			// then be empty.
			if (index < 0 || V(((rys250J.eeo)queryParams[index]).k()) == 0)
			{
				eJ(permissions, "Permissions must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
				eJ(expiryTime, "ExpiryTime must be specified when calling this method unless a non-empty \"si\" query parameter is present.");
			}

			String result;
			hXc resource = new hXc();
			NormalizePath(path, resource);
			// A path of "/" or an empty path means a share-level signature ("sr=s"). Any other
			// path means a file signature ("sr=f").
			if (resource.z("/"))
			{
				resource.c();
			}
			exe.c();

			try
			{
				eu("sv", "2022-11-02");

				es("sp", permissions);
				es("st", startTime);
				es("se", expiryTime);

				String resourceType = resource.q() > 0 ? "f" : "s";
				eu("sr", resourceType);

				hXc canonical = new hXc();
				canonical.c(share.V());
				if (resource.q() > 0)
				{
					canonical.G(resource.V());
				}

				// Passing true keeps sv/sp/st/se/sr/sig when the same name is also in QueryParams.
				AddQueryParameters(true);
				signer.i(account.V(), accessKey.V());
				// The canonical resource is the share name followed by the normalized file path,
				// for example "myshare/dir/a.txt".
				signer.q("file", canonical.V(), base.n, exe);

				eu("sig", exe.V());

				BuildFileUrl(share.V(), resource.V(), canonical);
				BuildRequestUrl(canonical.V(), exe);
			}
			finally
			{
				// Request state is cleared even if signing fails.
				pm();
			}
			result = exe.V();
			return result;
		}

		// Method:		ListRanges
		// @category	Action
		// Return the list of data ranges for the file at the specified file path.

		public void fj(string filePath)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);
			hXc url = new hXc();
			BuildFileUrl(share.V(), filePath, url);
			eu("comp", "rangelist");
			l(url.V(), 1, "");

			i("/Ranges");
			ranges.Clear();
			int count = base.e(), index;

			if (count > 0)
			{
				index = 1;
				while (index <= count)
				{
					eQF range = new eQF();
					this.e("/Ranges", index, "/Start");
					range.y(U());

					this.e("/Ranges", index, "/End");
					range.F(U());

					ranges.Add(range);
					index++;
				}
			}
		}

		// Method:		GetShareProperties
		// @category	Action
		// Load the properties, usage and metadata of the share specified by
		// the Share property.

		public void He()
		{
			CheckShare();

			eQd shareInfo = new eQd();
			try
			{
				base.N = true;

				this.QA();

				hXc url = new hXc();
				if (UseOAuth())
				{
					hXc response = new hXc();
					BuildManagementUrl(share.V(), url);
					eu("api-version", "2023-01-01");
					eu("$expand", "stats");
					l(url.V(), 1, "");

					jsonReader.qX();
					jsonReader.e(true);
					jsonReader.eV(3);
					kV(response);
					if (response.q() > 0)
					{
						jsonReader.V(response.V());
						jsonReader.qE();
						jsonReader.eY("/json/id");

						eZX node = jsonReader.qq();
						ParseShareJson(node, shareInfo);
					}
				}
				else
				{
					BuildFileUrl(share.V(), "", url);
					eu("restype", "share");
					// Two requests are made: properties and metadata from the headers first, then
					// usage from the stats body.
					l(url.V(), 3, "");

					ReadShareHeaders(share.V(), shareInfo);

					ReadMetadataHeaders();

					eu("restype", "share");
					eu("comp", "stats");
					l(url.V(), 1, "");

					i("/ShareStats/ShareUsageBytes");
					shareInfo.G(A());
				}

				// The share list holds only this one share afterwards.
				shares.Clear();
				shares.Add(shareInfo);
			}
			finally
			{
				base.N = false;
			}

			uI(shareInfo.F(), shareInfo.c(), shareInfo.k(), shareInfo.i());
		}

		// Method:		ListDirectory
		// @category	Action
		// Retrieve a list of files and directories under the specified path using the
		// current prefix and marker.

		public void fx(string path)
		{
			CheckShare();
			hXc directory = new hXc();
			hXc url = new hXc();
			NormalizePath(path, directory);
			BuildFileUrl(share.V(), directory.V(), url);
			eu("restype", "directory");
			eu("comp", "list");
			eu("include", "Timestamps,ETag,Attributes");
			es("marker", directoryMarker.V());
			es("prefix", prefix.V());
			if (maxResults > 0)
			{
				this.et("maxresults", maxResults);
			}

			l(url.V(), 1, "");

			// A listing continues (appends) only when ewi is set and a marker is present.
			// Otherwise the list starts empty.
			if (!ewi || directoryMarker.q() == 0)
			{
				files.Clear();
			}
			ParseDirectoryListing(share.V(), directory.V());

			// With no NextMarker, the marker is cleared, so the next call starts from the
			// beginning.
			if (!P("/EnumerationResults/NextMarker", directoryMarker))
			{
				directoryMarker.c();
			}
		}

		// Method:		ListShares
		// @category	Action
		// Retrieve a list of shares using the current prefix and marker.

		public void Hj()
		{
			hXc url = new hXc();

			if (UseOAuth())
			{
				// In OAuth mode the marker holds the full nextLink URL, which is requested as-is.
				if (shareMarker.q() > 0)
				{
					url.c(shareMarker.V());
				}
				else
				{
					BuildManagementUrl("", url);
					eu("api-version", "2023-01-01");

					if (maxResults > 0)
					{
						this.et("maxpagesize", maxResults);
					}

					if (prefix.q() > 0)
					{
						eu("$filter", prefix.V());
					}
				}

				l(url.V(), 1, "");

				if (!ewi || shareMarker.q() == 0)
				{
					shares.Clear();
				}

				ParseShareListJson();
			}
			else
			{
				BuildFileUrl("", "", url);
				eu("comp", "list");
				es("marker", shareMarker.V());
				es("prefix", prefix.V());
				if (maxResults > 0)
				{
					this.et("maxresults", maxResults);
				}
				l(url.V(), 1, "");

				if (!ewi || shareMarker.q() == 0)
				{
					shares.Clear();
				}

				ParseShareListXml();
				if (!P("/EnumerationResults/NextMarker", shareMarker))
				{
					shareMarker.c();
				}
			}
		}

		// Method:		PutRange
		// @category	Action
		// Write the stream data to the file at the specified file path starting
		// at the specified offset value.

		public void M(string filePath, long writeOffset)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);

			if (writeOffset < 0)
			{
				throw new htc(202, "WriteOffset must be greater than or equal to 0.");
			}

			hXc url = new hXc();
			BuildFileUrl(share.V(), filePath, url);

			PutRangeData(url.V(), writeOffset, null);
		}

		// Method:		ResizeFile
		// @category	Action
		// If the new size is smaller than the original one, truncates the file.
		// If it is bigger than the original size, pads the file with NULL bytes.

		public void e(string filePath, long newSize)
		{
			CheckShare();

			pY(filePath, "FilePath must be specified when calling this method.", true);

			if (newSize < 0)
			{
				throw new htc(202, "NewSize must be greater than or equal to 0.");
			}

			hXc url = new hXc();
			BuildFileUrl(share.V(), filePath, url);

			eu("comp", "properties");
			this.ee("x-ms-content-length", newSize);

			l(url.V(), 5, "");
		}

		// Method:		SetQuota
		// @category	Action
		// Set the maximum size of the share specified by the Share property.

		public void fs(int quota)
		{
			CheckShare();

			// The quota must be at least 1.
			if (quota < 1)
			{
				throw new htc(202, "Quota must be greater than or equal to 1.");
			}
			hXc url = new hXc();

			if (UseOAuth())
			{
				hXc body = new hXc();
				BuildManagementUrl(share.V(), url);
				eu("api-version", "2023-01-01");

				BuildSharePropertiesJson(quota, body);
				l(url.V(), 7, body.V());
			}
			else
			{
				BuildFileUrl(share.V(), "", url);
				eu("restype", "share");
				eu("comp", "properties");
				this.eY("x-ms-share-quota", quota);
				l(url.V(), 5, "");
			}
		}

		// Method:		SetResourceMetadata
		// @category	Action
		// Sets metadata for a share, directory or file.

		public void z(string path, int resourceType)
		{
			CheckShare();

			if (resourceType < 0 || resourceType > 2)
			{
				throw new htc(202, "ResourceType must be 0, 1, or 2.");
			}

			// Types 0 and 1 need a path. Type 2 (share) uses the Share property alone.
			if (resourceType < 2 && (path == null || V(path) == 0))
			{
				hXc message = new hXc();
				message.N("Path must be specified when calling this method with a ResourceType of %d.", resourceType);
				throw new htc(604, message.V());
			}

			hXc url = new hXc();

			// Share metadata under OAuth goes through the management API. A quota of 0 leaves
			// shareQuota out of the body.
			if (resourceType == 2 && UseOAuth())
			{
				hXc body = new hXc();

				BuildManagementUrl(share.V(), url);
				eu("api-version", "2023-01-01");

				BuildSharePropertiesJson(0, body);
				l(url.V(), 7, body.V());
			}
			else
			{
				BuildFileUrl(share.V(), (resourceType < 2 ? path : ""), url);
				AddMetadataHeaders();

				eu("comp", "metadata");

				if (resourceType == 1)
				{
					eu("restype", "directory");
				}
				else if (resourceType == 2)
				{
					eu("restype", "share");
				}

				l(url.V(), 5, "");
			}
		}

		// Method:		UploadFile
		// @category	Action
		// Upload the stream data or local file to the specified file path and
		// return the normalized file path.

		public string fC(string newFilePath)
		{
			CheckShare();

			pY(newFilePath, "NewFilePath must be specified when calling this method.", true);
			hXc path = new hXc();
			NormalizePath(newFilePath, path);

			UploadData(path.V());

			exe.LO(path);

			string result = exe.V();
			return result;
		}

		private void AddMetadataHeaders()
		{
			eQV item;
			hXc name = new hXc();

			int index = 0;
			while (index < metadata.Count)
			{
				item = (eQV) metadata[index];
				name.c(item.e());
				// A name without the prefix gets it added. This means "color" and
				// "x-ms-meta-color" send the same header.
				if (!name.Li("x-ms-meta-"))
				{
					name.c("x-ms-meta-");
					name.G(item.e());
				}
				z(name.V(), item.V());
				index++;
			}
		}

		private void WriteMetadataJson()
		{
			if (metadata.Count == 0)
			{
				return;
			}

			jsonWriter.eu("metadata");
			jsonWriter.qH();
			eQV item;
			for (int index = 0; index < metadata.Count; index++)
			{
				item = (eQV) metadata[index];
				jsonWriter.U(item.e(), item.V(), 2);
			}
			jsonWriter.qJ();
		}

		private void BuildSharePropertiesJson(int quota, hXc result)
		{
			jsonWriter.qX();
			jsonWriter.qH();
			jsonWriter.eu("properties");
			jsonWriter.qH();
			// A quota of 0 or less is omitted, so the service keeps its own value.
			if (quota > 0)
			{
				hXc quotaText = new hXc();
				quotaText.i(quota);
				jsonWriter.U("shareQuota", quotaText.V(), 3);
			}
			if (sendMetadata)
			{
				WriteMetadataJson();
			}
			jsonWriter.qJ();
			jsonWriter.qJ();

			result.c(jsonWriter.P());
		}

		private void BuildFileUrl(string shareName, string path, hXc url)
		{
			url.c(useSsl ? "https://" : "http://");
			url.G(account.V());
			url.G(".file");
			url.G(endpoint.V());
			url.r('/');

			if (V(shareName) > 0)
			{
				url.G(shareName);
				if (V(path) > 0)
				{
					// A separator is added only when the path does not already begin with '/'.
					if (r("/", path, 1) != 0)
					{
						url.r('/');
					}
					eQt.X(path, url);

					// A trailing slash is trimmed, so the same path always builds the same URL.
					if (url.LV("/"))
					{
						url.P(0, url.q() - 1);
					}
				}
			}
			// The signature is appended to every file URL, including URLs used as copy and rename
			// sources.
			AppendSharedAccessSignature(url);
		}

		private void BuildManagementUrl(string shareName, hXc url)
		{
			url.c(useSsl ? "https://" : "http://");
			url.G("management.azure.com/subscriptions/");
			url.G(subscriptionId.V());
			url.G("/resourceGroups/");
			url.G(resourceGroupName.V());
			url.G("/providers/Microsoft.Storage/storageAccounts/");
			url.G(account.V());
			url.G("/fileServices/default/shares");

			if (V(shareName) > 0)
			{
				url.r('/');
				url.G(shareName);
			}
		}

		private void NormalizePath(string path, hXc result)
		{
			result.c();
			if (r("/", path, 1) != 0)
			{
				result.r('/');
			}
			result.G(path);

			// A trailing slash is removed, but a bare "/" is kept. Example: "a/b/" becomes "/a/b".
			if (result.q() > 1 && result.LV("/"))
			{
				result.P(0, result.q() - 1);
			}
		}

		private void LoadProperties(string path, int type)
		{
			hXc url = new hXc();
			NormalizePath(path, exe);
			BuildFileUrl(share.V(), exe.V(), url);

			if (type == 1)
			{
				eu("restype", "directory");
			}
			eQP file = new eQP();
			l(url.V(), 3, "");

			ReadFileProperties(share.V(), exe.V(), type, file);

			ReadMetadataHeaders();

			if (type == 0)
			{
				ReadCopyStatus();
			}

			// The file list holds only the loaded item afterwards.
			files.Clear();
			files.Add(file);
			E(file.P(), file.d(), file.V(), file.j(), file.X(), file.F(), file.h());
		}

		private void ReadCopyStatus()
		{
			copyId.c(this.kP("x-ms-copy-id"));
			copyProgress.c(this.kP("x-ms-copy-progress"));
			copyStatus.c(this.kP("x-ms-copy-status"));
			copyStatusDesc.c(this.kP("x-ms-copy-status-description"));
		}

		private void ReadMetadataHeaders()
		{
			// Metadata loaded from a response replaces any metadata added earlier.
			metadata.Clear();
			hXc name = new hXc();

			eLF headers = VH();
			int index = 0;

			while (index < headers.Count)
			{
				eUe header = (eUe) headers[index];

				name.c(header.G());
				if (name.Li("x-ms-meta-"))
				{
					// Strips the 10-character "x-ms-meta-" prefix, so "x-ms-meta-color" is stored
					// as "color".
					name.q(10);
					N(name.V(), header.V());
				}
				index++;
			}
		}

		private void ReadFileProperties(string shareName, string path, int type, eQP file)
		{
			hXc text = new hXc();
			hXc attributes = new hXc();

			file.T(this.kP("Content-MD5"));
			file.s(this.kP("Content-Type"));
			file.l(this.kP("ETag"));
			file.b(this.kP("Last-Modified"));
			file.h(this.kP("x-ms-file-creation-time"));
			file.j(this.kP("x-ms-file-last-write-time"));
			file.W(this.kP("x-ms-file-change-time"));

			text.c(path);
			// Keeps the part after the last '/' as the name. Example: "/dir/a.txt" gives "a.txt".
			text.q(text.Lc('/') + 1);
			file.e(text.V());
			file.k(path);
			file.A(shareName);

			text.c(this.kP("Content-Length"));
			// A missing Content-Length is stored as 0.
			file.i(text.q() > 0 ? text.eY() : 0);
			file.X(type);

			attributes.c(this.kP("x-ms-file-attributes"));
			ParseAttributes(attributes, file);
		}

		private void ParseDirectoryListing(string shareName, string directory)
		{
			i("/EnumerationResults/Entries");
			int count = base.e();
			int type;
			hXc fullPath = new hXc();
			hXc name = new hXc();
			hXc lastModified = new hXc();
			hXc creationTime = new hXc();
			hXc lastAccessTime = new hXc();
			hXc lastWriteTime = new hXc();
			hXc changeTime = new hXc();
			hXc attributes = new hXc();
			hXc etag = new hXc();
			hXc encoded = new hXc();

			int index = 1;
			while (index <= count)
			{
				V("/EnumerationResults/Entries", index);

				// Type 0 is a file and 1 is a directory. Only files carry Content-Length.
				type = BD("File", h()) == 0 ? 0 : 1;

				fullPath.c(directory);
				if (!fullPath.z("/"))
				{
					fullPath.r('/');
				}

				this.e("/EnumerationResults/Entries", index, "/Name");
				name.c(base.V());
				if (!V(base.P(), "Encoded", encoded))
				{
					encoded.c("");
				}
				// Names flagged as encoded are decoded before the full path is built.
				if (encoded.LG("true"))
				{
					name.et();
				}
				fullPath.G(name.V());

				this.e("/EnumerationResults/Entries", index, "/Properties/Last-Modified");
				lastModified.c(base.V());

				this.e("/EnumerationResults/Entries", index, "/Properties/CreationTime");
				creationTime.c(base.V());

				this.e("/EnumerationResults/Entries", index, "/Properties/LastAccessTime");
				lastAccessTime.c(base.V());

				this.e("/EnumerationResults/Entries", index, "/Properties/LastWriteTime");
				lastWriteTime.c(base.V());

				this.e("/EnumerationResults/Entries", index, "/Properties/ChangeTime");
				changeTime.c(base.V());

				this.e("/EnumerationResults/Entries", index, "/Properties/Etag");
				etag.c(base.V());

				this.e("/EnumerationResults/Entries", index, "/Attributes");
				attributes.c(base.V());

				eQP file = new eQP();

				file.e(name.V());
				file.k(fullPath.V());
				file.A(shareName);
				file.X(type);
				file.b(lastModified.V());
				file.h(creationTime.V());
				file.G(lastAccessTime.V());
				file.j(lastWriteTime.V());
				file.W(changeTime.V());
				file.l(etag.V());
				ParseAttributes(attributes, file);

				if (type == 0)
				{
					this.e("/EnumerationResults/Entries", index, "/Properties/Content-Length");
					file.i(U());
				}

				files.Add(file);
				E(file.P(), file.d(), file.V(), file.j(), file.X(), file.F(), file.h());

				index++;
			}
		}

		private void ParseShareJson(eZX node, eQd shareInfo)
		{
			while (node != null)
			{
				if (BD(node.F(), "etag") == 0)
				{
					shareInfo.T(node.l());
				}
				else
					if (BD(node.F(), "properties") == 0)
					{
						eZX property = node.b();
						while (property != null)
						{
							if (BD(property.F(), "lastModifiedTime") == 0)
							{
								shareInfo.N(property.l());
							}
							else
								if (BD(property.F(), "shareUsageBytes") == 0)
								{
									// Usage bytes are parsed as long and capped at the int range the share's field
									// holds.
									shareInfo.G((int)Math.Min(long.Parse(property.l()), int.MaxValue));
								}
								else
									if (BD(property.F(), "shareQuota") == 0)
									{
										shareInfo.X(int.Parse(property.l()));
									}
									else
										if (BD(property.F(), "metadata") == 0)
										{
											// Metadata found in the JSON replaces the current
											// metadata list.
											metadata.Clear();
											eZX item = property.b();
											while (item != null)
											{
												N(item.F(), item.l());
												item = item.U();
											}
										}

							property = property.U();
						}
					}
				else
					if (BD(node.F(), "name") == 0)
					{
						shareInfo.W(node.l());
					}

				node = node.U();
			}
		}

		private void ReadShareHeaders(string shareName, eQd shareInfo)
		{
			hXc quota = new hXc();
			shareInfo.T(this.kP("ETag"));
			shareInfo.N(this.kP("Last-Modified"));
			shareInfo.W(shareName);

			quota.c(this.kP("x-ms-share-quota"));
			shareInfo.X(quota.z());
		}

		private void ParseShareListJson()
		{
			hXc response = new hXc();

			jsonReader.qX();
			jsonReader.e(true);
			jsonReader.eV(3);
			kV(response);
			if (response.q() == 0)
			{
				return;
			}

			jsonReader.V(response.V());
			jsonReader.qE();
			jsonReader.eY("/json/value");

			eZX item = jsonReader.qq().b();
			while (item != null)
			{
				eQd shareInfo = new eQd();

				eZX node = item.b();
				ParseShareJson(node, shareInfo);
				shares.Add(shareInfo);
				uI(shareInfo.F(), shareInfo.c(), shareInfo.k(), shareInfo.i());

				item = item.U();
			}

			bool hasNextLink = false;
			hasNextLink = jsonReader.eg("/json/nextLink");
			// The marker is always reset, so it is empty once the last page has been read.
			shareMarker.c();
			if (hasNextLink)
			{
				shareMarker.c(jsonReader.qm());
			}
		}

		private void ParseShareListXml()
		{
			i("/EnumerationResults/Shares");
			int count = base.e();

			int index = 1;
			while (index <= count)
			{
				eQd shareInfo = new eQd();

				this.e("/EnumerationResults/Shares", index, "/Properties/Etag");
				shareInfo.T(base.V());

				this.e("/EnumerationResults/Shares", index, "/Properties/Last-Modified");
				shareInfo.N(base.V());

				this.e("/EnumerationResults/Shares", index, "/Name");
				shareInfo.W(base.V());

				this.e("/EnumerationResults/Shares", index, "/Properties/Quota");
				shareInfo.X(A());

				shares.Add(shareInfo);
				uI(shareInfo.F(), shareInfo.c(), shareInfo.k(), shareInfo.i());

				index++;
			}
		}

		private void ParseAttributes(hXc attributes, eQP file)
		{
			string[] names = XYn.c(attributes.V(), "|", true, false);
			int index = 0;
			while (index < names.Length)
			{
				String name = names[index];
				if (Bu(name, "None") == 0)
				{
					file.N(true);
				}

				if (Bu(name, "ReadOnly") == 0)
				{
					file.sT(true);
				}

				if (Bu(name, "Hidden") == 0)
				{
					file.ss(true);
				}

				if (Bu(name, "System") == 0)
				{
					file.sC(true);
				}

				if (Bu(name, "Archive") == 0)
				{
					file.sf(true);
				}

				if (Bu(name, "Temporary") == 0)
				{
					file.sl(true);
				}

				if (Bu(name, "Offline") == 0)
				{
					file.sb(true);
				}

				if (Bu(name, "NotContentIndexed") == 0)
				{
					file.sh(true);
				}

				if (Bu(name, "NoScrubData") == 0)
				{
					file.sG(true);
				}
				index++;
			}
		}

		private void PutRangeData(string url, long offset, XYZ data)
		{
			hXc range = new hXc();

			// The range end is inclusive. Example: 10 bytes at offset 100 gives "bytes=100-109". A
			// zero length gives "bytes=100-100".
			long length = data != null ? data.A() : kO(streamData);
			long last = length;
			if (last > 0)
			{
				last--;
			}
			last += offset;

			eu("comp", "range");
			z("x-ms-write", "update");
			range.c("bytes=");
			range.W(offset);
			range.r('-');
			range.W(last);
			z("x-ms-range", range.V());
			try
			{
				kA(length);

				if (data != null)
				{
					DD(url, 5, data.j(), data.A(), false);
				}
				else
				{
					// When no buffered stream data is available, only the content length is signed
					// and the request is sent with an empty body.
					bool hasData = kL("");
					if (hasData)
					{
						DD(url, 5, streamData.j(), streamData.A(), false);
					}
					else
					{
						signer.d(length);
						l(url, 5, "");
					}
				}
			}
			finally
			{
				// QW runs whether or not the write succeeds.
				this.QW();
			}
		}

		private void UploadData(string path)
		{
			this.Qd();
			hXc tempFile = new hXc();

			bool isTempFile = false;

			long length = kO(streamData);

			// A temporary file is used only when Qe() is true and either the stream has data or
			// ewy is set. Its size then replaces the stream length.
			if (!(length <= 0 && ewy == null || !this.Qe()))
			{
				kG(tempFile);
				T(tempFile.V(), true, streamData, ewy);
				isTempFile = true;
				length = kU(tempFile.V());
			}

			try
			{
				// Setting base.N keeps per-request cleanup from running between the create and
				// range requests.
				base.N = true;
				this.QA();

				// The file is created at its full length only when the upload starts at offset 0.
				// A resumed upload with a non-zero Q writes into the existing file.
				if (((eBk)this).Q == 0)
				{
					X(path, length);
				}

				BuildFileUrl(share.V(), path, this.uploadUrl);
				this.e(length, streamData, tempFile.V());
			}
			finally
			{
				base.N = false;
				// The temporary file is removed even when the upload fails.
				if (isTempFile)
				{
					ki(tempFile.V());
				}
				pm();
			}
		}

		private void CheckShare()
		{
			if (share.q() == 0)
			{
				throw new htc(604, "Share must be set before calling this method.");
			}
		}

		private void AppendSharedAccessSignature(hXc url)
		{
			if (V(Hk()) != 0)
			{
				hXc signature = new hXc();
				signature.c(Hk());
				// A leading '?' on the stored signature is dropped. '&' is used when the URL
				// already has a query.
				int position = signature.Ld('?');

				if (position > -1)
				{
					signature.q(position + 1);
				}

				position = url.Ld('?');

				if (position == -1)
				{
					url.G("?");
				}
				else
				{
					url.G("&");
				}

				url.G(signature.V());
			}
		}

		private void AddQueryParameters(bool skipExisting)
		{
			for (int index = 0; index < queryParams.Count; index++)
			{
				rys250J.eeo param = (rys250J.eeo)queryParams[index];

				// Names already present in base.n are skipped when skipExisting is true.
				if (skipExisting && this.ec(base.n, param.d()))
				{
					continue;
				}

				eu(param.d(), param.k());
			}
		}

		private void BuildRequestUrl(string url, hXc result)
		{
			result.c(url);

			result.k();

			for (int index = 0; index < queryParams.Count; index++)
			{
				rys250J.eeo param = (rys250J.eeo)queryParams[index];

				if (this.ec(base.n, param.d()))
				{
					continue;
				}

				eu(param.d(), param.k());
			}

			int queryStart = result.Ld('?');

			if (queryStart > -1)
			{
				XWr parts = new XWr();
				pH(result.GG(queryStart + 1), "&", parts);

				// The query is stripped from the URL and rebuilt from the collected parameters.
				// The first parameter gets '?' and the rest get '&'.
				result.P(0, queryStart);

				hXc name = new hXc();
				hXc value = new hXc();

				for (int index = 0; index < parts.l(); index++)
				{
					name.c(parts.P(index));

					int separator = name.Ld('=');

					// A pair such as "=x" is skipped. A pair such as "a=" or "a" is added with an
					// empty value.
					if (separator >= 0 && separator < name.q() - 1)
					{
						if (separator <= 0)
						{
							continue;
						}
						value.c(name.GG(separator + 1));
						value.eV();
						name.P(0, separator);
					}
					else
					{
						value.c();
					}

					eu(name.V(), value.V());
				}
			}

			for (int index = 0; index < base.n.Count; index++)
			{
				rys250J.eeo param = (rys250J.eeo)base.n[index];
				result.r(index > 0 ? '&' : '?');
				result.Ge(param.d());
				result.r('=');
				result.Ge(param.k());
			}
		}

		private void AddRequestHeaders()
		{
			hXc line = new hXc();
			z("x-ms-version", "2022-11-02");

			XWX reader = new XWX();
			eem header = null;
			reader.e(otherHeaders.V(), "\r\n");
			reader.e(true);

			// Lines of OtherHeaders are split at the first ':' and the value is trimmed. A line
			// with no ':' is appended, after a space, to the previous header. Such lines before
			// the first header are ignored.
			while (reader.A())
			{
				line.c(reader.b());
				int separator = line.Ld(':');
				if (separator >= 0)
				{
					header = new eem();
					header.O(line.V(), separator);
					line.GP(separator + 1);
					line.P();
					header.b(line.V());
					ewz.Add(header);
				}
				else if (header != null)
				{
					line.P();
					header.e(" ");
					header.e(line.V());
				}
			}
		}

		private void Authorize(int method, string url)
		{
			hXc methodName, signature;

			// An explicit Authorization value or an OAuth token also sends the backup
			// request-intent header. Otherwise the request is signed with the account key.
			if (authorization.q() == 0)
			{
				if (V(oauth.s()) > 0)
				{
					z("x-ms-file-request-intent", "backup");
					base.nnR(oauth.s());
				}
				else
				{
					methodName = new hXc();
					signature = new hXc();
					V(method, methodName);
					signer.i(account.V(), accessKey.V());
					signer.e(methodName.V(), url, base.n, ewz, signature);
					base.nnR(signature.V());
				}
			}
			else
			{
				z("x-ms-file-request-intent", "backup");
				base.nnR(authorization.V());
			}
		}

		private void SetRequestHeaders()
		{
			hXc text = new hXc();
			rys250J.eeo header = null;

			int index = 0;
			while (index < ewz.Count)
			{
				header = (rys250J.eeo)ewz[index];
				text.G(header.d());
				text.G(": ");
				text.G(header.k());
				text.G("\r\n");
				index++;
			}

			base.nnp(text.V());
		}

		/// <summary>
		/// Picks the authentication mode in priority order. An explicit Authorization value wins,
		/// then an OAuth token if one is present, then Account plus AccessKey, then a
		/// SharedAccessSignature. If none of these is set, OAuth is assumed. Share-level calls use
		/// the management URL and JSON bodies only when this returns true.
		/// </summary>
		private bool UseOAuth()
		{
			bool result;
			if (authorization.q() > 0)
			{
				result = true;
			}
			else
				if (oauth.l() && oauth.e().A().Length > 0)
				{
					result = true;
				}
				else
					if (account.q() > 0 && accessKey.q() > 0)
					{
						result = false;
					}
					else
						if (sharedAccessSignature.q() > 0)
						{
							result = false;
						}
						else
						{
							result = true;
						}
			return result;
		}

		public void kO()
		{
			hXc scope = new hXc();
			hXc authorizationUrl = new hXc();
			hXc tokenUrl = new hXc();

			scope.c(oauth.e().e());
			authorizationUrl.c(oauth.e().l());
			tokenUrl.c(oauth.e().b());

			// An empty scope is derived from the profile, with {account} replaced by the Account
			// value. An unknown profile leaves the scope empty.
			if (scope.q() == 0)
			{
				if (oauthProfile.z("files"))
				{
					scope.c("offline_access https://{account}.file.core.windows.net/user_impersonation");
					scope.ff("{account}", account.V());
				}
				else
					if (oauthProfile.z("shares"))
					{
						scope.c("https://management.azure.com/user_impersonation");
					}
			}

			if (authorizationUrl.q() == 0)
			{
				// An empty tenant leaves the {tenant} position blank.
				authorizationUrl.c("https://login.microsoftonline.com/{tenant}/oauth2/v2.0/authorize");
				authorizationUrl.ff("{tenant}", tenantId.V());
			}

			if (tokenUrl.q() == 0)
			{
				tokenUrl.c("https://login.microsoftonline.com/{tenant}/oauth2/v2.0/token");
				tokenUrl.ff("{tenant}", tenantId.V());
			}

			oauth.e().F(scope.V());
			oauth.e().l(authorizationUrl.V());
			oauth.e().IP(tokenUrl.V());

			oauth.e(true);

			base.nnR(oauth.s());
		}

		protected internal override void DD(string url, int method, byte[] data, int length, bool flag)
		{
			hXc requestUrl;
			if (length < 0)
			{
				// A negative length means the whole array is sent.
				length = data.Length;
			}

			// The OAuth token is refreshed before the URL, headers and signature are built, so the
			// request carries the current token. This is skipped when an explicit Authorization
			// value is set.
			if (authorization.q() == 0 && UseOAuth() && oauth.G())
			{
				oauth.e(false);
				base.nnR(oauth.s());
			}

			// The order matters here. Query parameters are collected before the URL is built, and
			// headers and content length are set before Authorize. Shared-key signing reads the
			// final URL, the query list and the header list, so moving a step after signing would
			// change what the signature covers.
			try
			{
				requestUrl = new hXc();
				AddQueryParameters(false);
				BuildRequestUrl(url, requestUrl);

				AddRequestHeaders();

				if (length > 0)
				{
					signer.d(length);
				}

				Authorize(method, requestUrl.V());

				SetRequestHeaders();

				base.kb(requestUrl.V());

				this.j(data, 0, length);

				F(method, flag);
			}
			finally
			{
				// When a caller has set base.N, that caller runs QA itself in its own finally
				// block. This avoids running it between the steps of a multi-request operation.
				if (!base.N)
				{
					this.QA();
				}
				this.Qk();
				// Request state is cleared even when the send throws, so the next call never
				// inherits stale headers or parameters.
				pm();
			}
		}

		protected internal override void pm()
		{
			base.pm();

			base.nnR("");
			base.nno("");
			base.nnp("");
			base.nnB("");
		}

		protected internal override void pH()
		{
			String errorCode = this.kP("x-ms-error-code");
			hXc message;

			// With no x-ms-error-code header, no exception is raised here.
			if (V(errorCode) == 0)
			{
				return;
			}

			message = new hXc();
			try
			{
				message.N("Server Error [%s]: ", errorCode);
				message.G(kT(this.VV()));
			}
			catch (System.Exception) {}

			if (message.q() == 0)
			{
				return;
			}

			// Authentication failures map to code 603, and every other server error maps to 600.
			if (message.Lr("AuthenticationFailed"))
			{
				throw new htc(603, message.V());
			}
			else
			{
				throw new htc(600, message.V());
			}
		}

		protected internal override void nDf(hXc response)
		{
			hXc message = new hXc();

			base.W();
			try
			{
				base.Q.V(response.V());
				base.Q.eg();

				i("/Error/Code");
				message.N("Server Error [%s]", base.V());

				if (W("/Error/Message"))
				{
					message.G(": ");
					message.G(base.V());
				}

				if (W("/Error/Reason"))
				{
					message.G(" (Reason: ");
					message.G(base.V());
					message.r(')');
				}

				if (W("/Error/HeaderName"))
				{
					message.G(" (HeaderName: ");
					message.G(base.V());
					message.r(')');
				}
			}
			catch (System.Exception)
			{
				// If the error body cannot be parsed, a generic message replaces whatever was
				// partly built.
				message.c("Unable to parse the response error from the received data.");
			}

			if (message.Lr("AuthenticationFailed"))
			{
				throw new htc(603, message.V());
			}
			else
			{
				throw new htc(600, message.V());
			}
		}

		public override void EK(int code, int type, bool[] result)
		{
			if (listener != null)
			{
				listener.EK(code, type, result);
			}
		}

		public void E(string name, string path, string shareName, int type, string lastModified, long size, string etag)
		{
			if (listener != null)
			{
				listener.E(name, path, shareName, type, lastModified, size, etag);
			}
		}

		public void uI(string name, string etag, string lastModified, int quota)
		{
			if (listener != null)
			{
				listener.uI(name, etag, lastModified, quota);
			}
		}
	}
}
