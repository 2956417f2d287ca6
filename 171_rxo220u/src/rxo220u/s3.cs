using System;
using System.IO;
using System.Threading;
using rxo220u.S1Y.Se;
using rxo220u.S1Y.Se.cl;
using rxo220u.S1Y.Se.cg;
using rxo220u.S1Y.Se.W;
using rxo220u.S1Y.S4N;
using rxo220u.S1Y.SV;
using rxo220u.S1Y.Se.cb;

namespace rxo220u {
	/// <summary>
	/// Handles the remote files of a personal cloud drive through the Microsoft Graph API,
	/// including the resources shared with the user.
	/// </summary>
	internal class SId :SMQ, IX {

		#region Fields
		private readonly Seh connInfo;
		private readonly SeV handler;

		private ct request = null;

		private const string googleHostUrlPrefix = "https://graph.microsoft.com/v1.0/me/drive/";
		#endregion
		public SId(Seh connInfo, SeV handler)
		{
			// Setup the shared fields
			this.connInfo = connInfo;
			this.handler = handler;
			
			// Registers the JSON paths from which error message and code are read in Graph
			// responses; skipped when there is no connection info.
			if (connInfo != null) {
				cOA cfg = connInfo.j();
				pO.fX(cfg, new string[] { "/json/error/message" }, new string[] { "/json/error/code" });
			}
		}

		#region IBO Members

		/// <summary>
		/// Downloads the specified file object.
		/// </summary>
		/// <param name="remoteResource">The file to download -- must be a single resource.</param>
		public void Fr(SeS remoteResource) {
			remoteResource = DiscoverDriveId(remoteResource);

			SB requestHeaders = new SB(connInfo.j());
			request = new ct(requestHeaders);
			requestHeaders.dI("Bearer " + connInfo.K("token"));
			// Downloads need a much larger value here than the other requests, which leave it
			// unset.
			requestHeaders.ly(10000000);

			requestHeaders.lx(GetResourceUrl(remoteResource) + "/content");

			request.d((cl) handler);
			request.q();
		}

		/// <summary>
		/// Lists all files within the specified location from the server using the native API.
		/// </summary>
		/// <param name="remoteResource">The remote path.</param>
		/// <returns></returns>
		public SIl Fv(SeS remoteResource) {
			SIl aggregatedResults = Sen.K(connInfo);
			
			// Both the shared folder itself and the drive root list the items shared with the
			// user; the root also lists its own children.
			if (pO.QN(remoteResource.S(), "SharedWithMe") || pO.QN(remoteResource.S(), "SharedWithMe/")) {
				// List all files in the shared all files folder
				aggregatedResults.T(DiscoverSharedWithMe());
			} else if (pO.YF(remoteResource.S())) {
				// The root lists the shared files as well
				aggregatedResults.T(DiscoverSharedWithMe());
				aggregatedResults.T(DiscoverFilesRecursive(remoteResource));
			} else if (remoteResource.S().StartsWith("SharedWithMe/") && pO.YF(remoteResource.C("DriveId"))) {
				// Listing a subfolder of SharedWithMeFolder (DriveId unknown)
				SeS returnDataModel = new SeS(Sec.OneDrive, GetRemotePath(remoteResource.S()));

				string driveId = FindDriveId(returnDataModel);

				// An unknown shared top folder yields an empty listing instead of an error.
				if (pO.YF(driveId)) {
					return Sen.K(connInfo);
				}

				returnDataModel.A("DriveId", driveId);
				returnDataModel.A("IsSharedResource", "true");

				aggregatedResults.T(DiscoverFilesRecursive(returnDataModel));
			} else {
				aggregatedResults.T(DiscoverFilesRecursive(remoteResource));
			}

			return aggregatedResults;
		}

		/// <summary>
		/// Closes the opened connections. This operation cannot be undone.
		/// </summary>
		public void Bk() {
			if (handler != null) {
				handler.w();
			}
			if(request != null)	{
				request.l();
			}
		}

		/// <summary>
		/// Checks whether the given file exists or not.
		/// </summary>
		/// <param name="remoteResource">This is a single instance resource path.</param>
		/// <returns>A true boolean if it exists, false otherwise.</returns>
		public bool Fu(SeS remoteResource) {
			try {
				// Shared paths carry no drive ID until it is looked up, and the resource URL
				// depends on it.
				remoteResource = DiscoverDriveId(remoteResource);

				SB __requestHeaders = new SB(connInfo.j());
				__requestHeaders.dI("Bearer " + connInfo.K("token"));
				__requestHeaders.lx(GetResourceUrl(remoteResource));

				request = new ct(__requestHeaders);
				request.w();

				// Any failure, including a missing drive ID, is logged and reported as "does not
				// exist".
				return Sen.j(request.C());
			} catch (Exception cooException) {
				Sen.E(connInfo.R(), cooException);
				return false;
			}
		}

		/// <summary>
		/// Copies an resource and its content if any.
		/// </summary>
		/// <param name="source">The resource.</param>
		/// <param name="targetFolder">The destination folder.</param>
		public void NP(SeS source, SeS targetFolder) {
			SB requestHeaders = new SB(connInfo.j());
			requestHeaders.dI("Bearer " + connInfo.K("token"));
			requestHeaders.lx(GetResourceUrl(source) + "/copy");
			requestHeaders.dW("application/json");

			Wd requestBody = new Wd();
			// An empty target path is sent as "/", the drive root.
			requestBody.f("/json/parentReference/path", pO.YF(targetFolder.S()) ? "/" : targetFolder.S(), Sk<WY>.B);
			requestBody.f("/json/name", source.G(), Sk<WY>.B);

			request = new ct(requestHeaders);
			request.f(requestBody.ToString());

			request.f();
		}

		/// <summary>
		/// Moves the given resource to the given folder.
		/// </summary>
		/// <param name="source">The resource to be moved.</param>
		/// <param name="targetFolder">The destination folder.</param>
		public void NQ(SeS source, SeS targetFolder) {
			SB requestHeaders = new SB(connInfo.j());
			requestHeaders.dI("Bearer " + connInfo.K("token"));
			requestHeaders.lx(GetResourceUrl(source));
			requestHeaders.dW("application/json");

			Wd requestBody = new Wd();
			requestBody.f("/json/parentReference/path", pO.YF(targetFolder.S()) ? "/" : targetFolder.S(), Sk<WY>.B);
			requestBody.f("/json/name", source.G(), Sk<WY>.B);

			request = new ct(requestHeaders);
			request.f(requestBody.ToString());

			request.O();
		}

		/// <summary>
		/// Uploading is not supported for this storage.
		/// </summary>
		/// <param name="arg0">The destination file.</param>
		/// <param name="arg1">The input stream.</param>
		public void Ng(SeS arg0, cIZ arg1) {
			throw new pS("The 'UPLOAD' operation is not supported for this storage.");
		}

		/// <summary>
		/// Opens the connection to the server to begin an operation.
		/// </summary>
		public void yI() {
			if (handler != null) {
				handler.O();
			}
			if(request != null)	{
				request.j();
			}
		}
		#endregion

		public static Sec[] S() {
			return new Sec[1] {
				Sec.OneDrive
			};
		}

		#region Private methods

		/// <summary>
		/// Resolves a resource located below the shared folder into a resource of the drive that holds it.
		/// </summary>
		/// <param name="remoteResource">An incomplete version of the actual file we need to have.</param>
		/// <returns>A resource that contains the path within its drive and the drive ID.</returns>
		private SeS DiscoverDriveId(SeS remoteResource) {
			// Only paths under "SharedWithMe/" without a known drive ID are rewritten; anything
			// else is returned unchanged.
			if (remoteResource.S().StartsWith("SharedWithMe/") && pO.YF(remoteResource.C("DriveId"))) {
				// File is a subfolder of SharedWithMeFolder
				// Find the drive id

				var remotePath = this.GetRemotePath(remoteResource.S());
				
				remoteResource = new SeS(Sec.OneDrive, remotePath);

				string driveId = FindDriveId(remoteResource);
				if (pO.YF(driveId)) {
					// Unlike listing, which returns an empty result, download and existence checks
					// fail when the drive ID cannot be found.
					throw new pS("Unable to find the drive ID of the shared resource: " + remoteResource.S());
				}

				remoteResource.A("DriveId", driveId);
			}

			return remoteResource;
		}


		/// <summary>
		/// Lists the children of the given folder, page by page.
		/// </summary>
		/// <param name="remoteResource">The resource path of the folder to search children of. Is a single instance resource path.</param>
		/// <returns>The files (0 or more) within the folder.</returns>
		private JQl<SeS> DiscoverFilesRecursive(SeS remoteResource) {
			string endpointUrl = GetResourceUrl(remoteResource) + "/children";
			DriveItemHandler handler = new DriveItemHandler(pO.QH(remoteResource.C("IsSharedResource"), false), remoteResource.S());

			string pageUrl = endpointUrl;
			// Each call returns the next-page link; the loop ends when a page has none.
			while (pO.YF(pageUrl) == false) {
				pageUrl = DepaginateAll(connInfo, pageUrl, "/json/value", handler);
			} // End of while loop

			return handler.w();
		}

		private JQl<SeS> DiscoverSharedWithMe() {
			var url = googleHostUrlPrefix + "sharedWithMe";
			DriveItemHandler handler = new DriveItemHandler(true, null);

			string pageUrl = url;
			while (pO.YF(pageUrl) == false) {
				pageUrl = DepaginateAll(connInfo, pageUrl, "/json/value", handler);
			} // End of while loop

			return handler.w();
		}

		/// <summary>
		/// Searches the shared resources for the first segment of the given path. Used in shared location DriveId discovery.
		/// </summary>
		/// <param name="returnDataModel">The resource whose drive is looked for.</param>
		/// <returns>The drive ID of the shared resource, or null if it was not found.</returns>
		private string FindDriveId(SeS returnDataModel) {
			// Matches the shared items by the first path segment only, comparing names with pO.QN;
			// the first match wins when several items share a name.
			string[] paths = pO.bE(returnDataModel.S(), "/");

			string driveId = null;

			// Find the object in the shared object collection
			// Accept only the first drive ID.
			foreach (var resource in DiscoverSharedWithMe()) {
				if (pO.QN(resource.G(), paths[0])) {
					driveId = resource.C("DriveId");
					break;
				}
			}

			// Will be assigned by the caller
			return driveId;
		}

		/// <summary>
		/// Requests one page of a collection of data.
		/// </summary>
		/// <param name="conInfo">The single instance of that connection.</param>
		/// <param name="endpointUrl">The URL of the page to request.</param>
		/// <param name="collectionPath">The path of the collection in the response.</param>
		/// <param name="unicastHandler">The handler receiving the elements of the collection.</param>
		/// <returns>The URL of the next page, if any.</returns>
		private static string DepaginateAll(Seh conInfo, string endpointUrl, string collectionPath, St unicastHandler) {
			SB __requestHeaders = new SB(conInfo.j());
			__requestHeaders.lx(endpointUrl);
			__requestHeaders.dI("Bearer " + conInfo.j().MH("token"));
			__requestHeaders.x("application/json");
			__requestHeaders.dW("application/json");

			SW http = new SW();

			string response = http.E(new ct(__requestHeaders), "GET");
			Wc pageHandler = new Wc(conInfo.x());

			// The next-page link is read from the "@odata.nextLink" property of the response.
			pageHandler.C("/json/[@odata.nextLink]");
			pageHandler.b(false);
			pageHandler.h(collectionPath);
			pageHandler.i(unicastHandler);
			pageHandler.d(response);

			string fromPageParams = pageHandler.w();

			return fromPageParams;
		}

		/// <summary>
		/// Returns the resource URL.
		/// Usually ...v1.0/drives/DRIVE_ID/items/RESOURCE_ID, but otherwise ...v1.0/drives/DRIVE_ID/root:/PATH:
		/// </summary>
		private static string GetResourceUrl(SeS remoteResource) {
			string url;
			string resourcePath = remoteResource.S();

			if (pO.YF(remoteResource.C("DriveId")) == false &&
				pO.YF(remoteResource.C("ResourceId")) == false) {
				// A known item ID takes priority over the path, so the path is ignored when both
				// IDs are present.
				url = "https://graph.microsoft.com/v1.0/drives/" + remoteResource.C("DriveId") + "/items/" + remoteResource.C("ResourceId");
			} else if(pO.YF(remoteResource.C("DriveId")) == false) {
				url = "https://graph.microsoft.com/v1.0/drives/" + remoteResource.C("DriveId") + "/" 
					+ (!pO.YF(resourcePath) ? EncodePath(resourcePath) + ":" : ("root"));
			} else {
				url = googleHostUrlPrefix 
					+ (!pO.YF(resourcePath) ? EncodePath(resourcePath) + ":" : ("root"));
			}
			
			return url;
		}

		private static string EncodePath(string path) {
			var driveId = new ckS().Mg("root:");
			// The path is lowercased and each non-empty segment encoded; empty segments from
			// doubled or trailing slashes are dropped. Example: "A//b c/" yields "root:/a/" plus
			// the encoded "b c".
			string[] paths = pO.bE(path.ToLower(), "/");

			foreach (string p in paths) {
				if (pO.YF(p) == false) {
					driveId.Mg("/").Mg(pO.Yj(p));
				}
			}

			return driveId.ToString();
		}

		private string GetRemotePath(string fileName) {
			// Drops everything up to and including the first slash. Example:
			// "SharedWithMe/Docs/a.txt" gives "Docs/a.txt".
			var remotePath = cuZ.l(fileName, fileName.IndexOf("/") + 1);
			return remotePath;
		}

		#endregion

		/// <summary>
		/// An object to process the results of a query. It must support unichunk queries.
		/// </summary>
		private sealed class DriveItemHandler :St {
			public DriveItemHandler(bool isShared, string parentPath) {
				this.isShared = isShared;
				this.parentPath = pO.Qf(parentPath, "");
				// A trailing slash is ensured so that item names can be appended directly; a null
				// parent becomes "/".
				if (!this.parentPath.EndsWith("/")) {
					this.parentPath += "/";
				}
			}

			#region JG Members
			public void sL(cef jsonElement) {
				cOA element = jsonElement.Jg();
				string name = element.MH("name");

				// Items in the shared list keep their drive under remoteItem, so that is used when
				// parentReference has none.
				string driveId = pO.Qf(element.MH("parentReference.driveId"), element.MH("remoteItem.parentReference.driveId"));
				
				string fileName = ( !pO.QN(parentPath, "/") ? parentPath : "") + name;

				// Items without a folder child count are treated as files.
				bool isFile = pO.YF(element.MH("folder.childCount"));

				// Only shared files get the "SharedWithMe/" prefix; shared folders keep the bare
				// name.
				if (isShared && isFile) {
					fileName = "SharedWithMe/" + fileName;
				}

				// -1 marks a missing timestamp and makes the date criteria skip this item.
				long modifiedTime = ( !pO.YF(element.MH("lastModifiedDateTime")) ? AG.w(element.MH("lastModifiedDateTime")).nb() : -1);
				long createdTime = ( !pO.YF(element.MH("createdDateTime")) ? AG.w(element.MH("createdDateTime")).nb() : -1);

				SeS fileMetadata = new SeS(Sec.OneDrive, fileName, name, isFile, modifiedTime, createdTime);
				fileMetadata.A("DriveId", driveId);
				fileMetadata.A("ResourceId", element.MH("id"));

				if (isShared) {
					fileMetadata.A("IsSharedResource", "true");
				}

				xmlResults.Add(fileMetadata);
			}

			public JQl<SeS> w() {
				return xmlResults;
			}
			#endregion

			private readonly JQl<SeS> xmlResults = new JQl<SeS>();

			private readonly bool isShared;
			private string parentPath;
		}
	}

	#region class SIX declaration
	internal partial class SIX :SIV, SMX, JO, System.IDisposable
	{
		#region Fields

		private JQk SWIGPtr = null;
		#endregion

		#region Constructors
		public SIX() : this((JQk)null)
		{
		}

		public SIX(JQk swigPtr) : this(swigPtr, (object)null) 	{ 
		}

		/// <summary>
		/// Seeds the component with defaults: empty strings, zero counts, region "us-east-1" and a
		/// timeout of 60. Errors during seeding are swallowed so construction always completes.
		/// </summary>
		public SIX(JQk erpConnection, object inWorkingState) {
			this.SWIGPtr = erpConnection;

			try {
				dhm = new AQB(this, (inWorkingState == null ? this : inWorkingState));
				dhm.i("");
				dhm.b(0);
				dhm.n("");
				dhm.U(0);
				dhm.qe(0);
				dhm.d("");
				dhm.j(false);
				dhm.bH("us-east-1");
				dhm.bc("");
				dhm.PX(60);
			 } catch (Adl) { 
			}
		}

		public void Dispose() {
			if (dhm != null) {
				dhm.Dispose();
				dhm = null;
			}
		}

		public void n(JQk erpConnection) {
			SWIGPtr = erpConnection;
		}

		#endregion

		#region Public methods
		public void w(string filePath) {
			try {
				dhm.i(filePath);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void j(int partsNumber) {
			try {
				dhm.b(partsNumber);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void U(string bucket) {
			try {
				dhm.n(bucket);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void S(string password) {
			try {
				dhm.Y(password);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void A(string password) {
			try {
				dhm.G(password);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void BM() {
			try {
				dhm.XX(new WZZ());
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void FF(int httpType) {
			try {
				dhm.Xa().V(httpType);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void m(string httpType) {
			try {
				if (httpType == null) {
					throw new Adl("The Enum string value can't be null.");
				}

				switch (httpType.ToUpper()) {
					case "NONE":
						FF(0);
						break;
					case "TUNNEL":
						FF(1);
						break;
					case "SOCKS4":
						FF(2);
						break;
					case "SOCKS5":
						FF(3);
						break;
					case "SOCKS4A":
						FF(10);
						break;
					default:
						throw new Adl("The Enum string value '" + httpType + "' is invalid.");
				}
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void Fc(string userName) {
			try {
				dhm.Xa().K(userName);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void FB(string userSecret) {
			try {
				dhm.Xa().f(userSecret);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void Ft(int serverPort) {
			try {
				dhm.Xa().j(serverPort);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void FP(string serverUrl) {
			try {
				dhm.Xa().p(serverUrl);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public byte[] q() {
			byte[] fileData = dhm.G();
			return fileData;
		}

		public void R(byte[] fileData) {
			try {
				dhm.R(fileData);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public string h() {
			string mimeType = dhm.S();
			return mimeType;
		}

		public void Y(string mimeType) {
			try {
				dhm.z(mimeType);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public int Y() {
			int x = dhm.w().Count;
			return x;
		}

		public string f(int index) {
			string keyOfServerSideEncryptionCustomerHeader = ((AlA) dhm.w()[index]).h();
			return keyOfServerSideEncryptionCustomerHeader;
		}

		public string E(int index) {
			string valueOfServerSideEncryptionCustomerHeader = ((AlA) dhm.w()[index]).V();
			return valueOfServerSideEncryptionCustomerHeader;
		}

		public long T(int index) {
			long partSize = ((AlA) dhm.w()[index]).C();
			return partSize;
		}

		public void wn(bool mustPerformAnotherConnection) {
			try {
				dhm.j(mustPerformAnotherConnection);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void eL(string filePath, int v) {
			try {
				dhm.dt(new Ach(filePath, v)); 
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void ww(int authenticationScheme) {
			try {
				dhm.Qp().d(authenticationScheme);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void FQ(string authenticationScheme) {
			try {
				if (authenticationScheme == null) {
					throw new Adl("The Enum string value can't be null.");
				}

				switch (authenticationScheme.ToUpper()) {
					case "BASIC":
						ww(0);
						break;
					case "DIGEST":
						ww(1);
						break;
					case "PROPRIETARY":
						ww(2);
						break;
					case "NONE":
						ww(3);
						break;
					case "NTLM":
						ww(4);
						break;
					case "NEGOTIATE":
						ww(5);
						break;
					default:
						throw new Adl("The Enum string value '" + authenticationScheme + "' is invalid.");
				}
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void Fg(bool mustHaveFullOutputAccess) {
			try {
				dhm.Qp().q(mustHaveFullOutputAccess);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void FX(string username) {
			try {
				dhm.Qp().j(username);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wX(int v) {
			try {
				dhm.Qp().V(v);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wP(string password) {
			try {
				dhm.Qp().l(password);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void FZ(int redirectType) {
			try {
				dhm.Qp().G(redirectType);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wj(string redirectType) {
			try {
				if (redirectType == null) {
					throw new Adl("The Enum string value can't be null.");
				}

				switch (redirectType.ToUpper()) {
					case "AUTOMATIC":
						FZ(0);
						break;
					case "ALWAYS":
						FZ(1);
						break;
					case "NEVER":
						FZ(2);
						break;
					case "TUNNEL":
						FZ(3);
						break;
					default:
						throw new Adl("The Enum string value '" + redirectType + "' is invalid.");
				}
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void cL(string certificatesFilePath) {
			try {
				dhm.Qp().S(certificatesFilePath);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wD(string password) {
			try {
				dhm.bA(password);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wL(string bucketRegion) {
			try {
				dhm.bH(bucketRegion);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wk(string userSecret) {
			try {
				dhm.bc(userSecret);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wU(int s3MultipartService) {
			try {
				dhm.bS(s3MultipartService);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wQ(string s3MultipartService) {
			try {
				if (s3MultipartService == null) {
					throw new Adl("The Enum string value can't be null.");
				}

				switch (s3MultipartService.ToUpper()) {
					case "AMAZON_S3":
						wU(0);
						break;
					case "DIGITAL_OCEAN":
						wU(1);
						break;
					case "GOOGLE_STORAGE":
						wU(2);
						break;
					case "WASABI":
						wU(3);
						break;
					case "BACKBLAZE_B2":
						wU(4);
						break;
					case "HUAWEI":
						wU(5);
						break;
					case "ALIBABA":
						wU(6);
						break;
					case "IBM":
						wU(7);
						break;
					case "ORACLE":
						wU(8);
						break;
					case "LINODE":
						wU(9);
						break;
					case "CUSTOM":
						wU(255);
						break;
					default:
						throw new Adl("The Enum string value '" + s3MultipartService + "' is invalid.");
				}
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void cs(string szCharLogin) {
			try {
				dhm.wT(new WkR(szCharLogin)); 
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void cs(byte[] _methodIdentifier) {
			try {
				dhm.wT(new WkR(_methodIdentifier != null ? (byte[]) _methodIdentifier.Clone() : null)); 
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void WD(int a, string b, string c, string d) {
			try {
				dhm.wT(new WkR(a, b, c, d)); 
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void WI(int a, string b, string c, string d) {
			try {
				dhm.Qy(new WkR(a, b, c, d)); 
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wS(int kits) {
			try {
				dhm.PX(kits);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wA(bool _userInfo) {
			try {
				dhm.bX(_userInfo);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void V(string rParamValue, string shape) {
			try {
				dhm.O(rParamValue, shape);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public string cW(string builder) {
			try {
				string gZipBytes = dhm.h(builder);
				return gZipBytes;
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wm(string name) {
			try {
				dhm.bl(name);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wv(string name) {
			try {
				dhm.bY(name);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public string d() {
			try {
				string partId = dhm.IU();
				return partId;
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wR(string uploadId) {
			try {
				dhm.bP(uploadId);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void n() {
			try {
				dhm.gs();
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void p() {
			try {
				dhm.Id();
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void wY(System.IO.Stream buffer) {
			try {
				dhm.rU((Wkt) buffer); 
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public string wH(string filePath) {
			try {
				string chosenResourceId = dhm.be(filePath);
				return chosenResourceId;
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		public void j(string siteUrl, int port, string filePath) {
			try {
				dhm.d(siteUrl, port, filePath);
			} catch (Adl kitException) {
				throw new AtZ(kitException);
			}
		}

		/// <summary>
		/// The callback methods below forward to SWIGPtr and do nothing while it is null.
		/// </summary>
		public virtual void Wa(string writeMode, string higherLevelVersion, string positionLow, string positionHigh) { if ( SWIGPtr != null ) SWIGPtr.sM(writeMode, higherLevelVersion, positionLow, positionHigh); }

		public virtual void Fk(int idCompte) { if ( SWIGPtr != null ) SWIGPtr.v(idCompte); }

		public virtual void NX(int statusCode, string reasonPhrase) { if ( SWIGPtr != null ) SWIGPtr.M(statusCode, reasonPhrase); }

		public virtual void It(int cellX, int cellY, bool[] isCanceled) { if ( SWIGPtr != null ) SWIGPtr.WZ(cellX, cellY, isCanceled); }

		public virtual void NZ(string httpMethod, string epName) { if ( SWIGPtr != null ) SWIGPtr.J(httpMethod, epName); }

		public virtual void IJ(int iniFirstPosition, string filePath, string fieldDevGroupContacts) { if ( SWIGPtr != null ) SWIGPtr.o(iniFirstPosition, filePath, fieldDevGroupContacts); }

		public virtual void eD(string accessKey, string secretKey) { if ( SWIGPtr != null ) SWIGPtr.Is(accessKey, secretKey); }

		public virtual void s(string requestId, string serviceName, string logType, long timestamp, string statusCode, string requestHeaders, string requestBody, string responseHeaders, string responseBody, bool isAboutToRetry, bool logReadWriteSize) { if ( SWIGPtr != null ) SWIGPtr.L(requestId, serviceName, logType, timestamp, statusCode, requestHeaders, requestBody, responseHeaders, responseBody, isAboutToRetry, logReadWriteSize); }

		public virtual void H(int logLevel, string requestId, string serviceName, long timestamp, string message, string details, string source) { if ( SWIGPtr != null ) SWIGPtr.D(logLevel, requestId, serviceName, timestamp, message, details, source); }

		public virtual void eI(string endpointName, string accessKey) { if ( SWIGPtr != null ) SWIGPtr.IW(endpointName, accessKey); }

		public virtual void Ws(int metadatumNamespace, long c, long rowUpdateTime, int rowState) { if ( SWIGPtr != null ) SWIGPtr.sJ(metadatumNamespace, c, rowUpdateTime, rowState); }

		public virtual void L(byte[] buffer, string writeMode, string positionLow, string positionHigh, bool[] isCanceled) { if ( SWIGPtr != null ) SWIGPtr.s(buffer, writeMode, positionLow, positionHigh, isCanceled); }

		public virtual void D(string _id) { if ( SWIGPtr != null ) SWIGPtr.u(_id); }

		public virtual void FM(int pattern) { if ( SWIGPtr != null ) SWIGPtr.k(pattern); }

		public virtual void WW(int dimension, long result, int yLength, byte[] xLength) { if ( SWIGPtr != null ) SWIGPtr.s(dimension, result, yLength, xLength); }
		#endregion
	}
	#endregion

	#region class SIh declaration
	internal class SIh :SIX, SMM.eb, SMM.eH, SMM.eA, SMM.ei {

		#region Constructor 

		public SIh(Seh conInfo) {
			this.connInfo = conInfo;
			this.sslCertificate = pO.Qf(conInfo.K("SSLServerCert"), conInfo.K("SSLCert"));
			this.logFile = conInfo.K("Logfile");
			this.supportedEncodings = SMM.O(conInfo);

			// Getting SERVICE location and Host URL (standard or custom Hosts)
			SetHostingModel(conInfo);

			bool bUseServerSideEncryption = pO.QN(conInfo.Y("ServerSideEncryption", ""), "S3-Managed Keys");

			// Use appropriate User-Agent string
			this.cW("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");

			// Must configure client to reattempt after redirect caused by lack of region specific endpoint
			this.cW("FollowRedirects=1");

			// HTTP keep-alive is on unless the connection sets UseHTTPKeepAlive otherwise.
			this.cW("KeepAlive=" + pO.Wk(pO.QH(conInfo.U("UseHTTPKeepAlive"), true)));

			// -1 indicates no chunking.
			this.cW("SimpleUploadLimit=-1");

			this.cW("UseServerSideEncryption=" + pO.Wk(bUseServerSideEncryption));

			// Every connection property not in the handled list is passed straight through as a
			// setting, so a new property with a dedicated setter must be added to that list to
			// avoid being applied twice.
			foreach (string secureConnection in conInfo.G()) {
				if (IsForwardedSetting(secureConnection)) {
					this.cW(secureConnection + "=" + conInfo.A(secureConnection, ""));
				}
			}

			// Timeout (in secs)
			this.wS(conInfo.h("Timeout", 60));

			// Authentication settings
			this.w(conInfo.K("AccessKey"));
			this.wk(conInfo.K("SecretKey"));
			this.U(conInfo.w("BucketName"));

			SetHintFromProperty("Region", "Region");
			SetHintFromProperty("SecurityToken", "SessionToken");
			SetHintFromProperty("UseVirtualHosting", "UseVirtualHosting");

			// On this platform the default web proxy handling is replaced and the platform HTTP
			// client used instead.
			if (pO.S()) {
				// Hijack mono web proxy support
				pO.rA(conInfo.x(), null);

				this.cW("UsePlatformHTTPClient=true");
			}

			string encPassword = conInfo.K("EncryptionPassword");
			if (!pO.YF(encPassword)) {
				// Applied only when a password is set, so an empty value leaves encryption off.
				this.A(conInfo.K("EncryptionPassword"));
			}

			// Setup any custom message handlers specified
			SRe.h(conInfo.x(), this);

			// Setup the connection event listeners if specified
			SMM.i((SMM.ei) this, conInfo);
			SMM.m(this, conInfo);
			SMM.A((SMM.eb) this, conInfo);
			SMM.h(this, conInfo);

		}
		#endregion


		#region JL Members

		private JQk listener = null;

		/// <summary>
		/// Sets the callback object handle for the progress connection to the Amazon S3 service.
		/// </summary>
		/// <param name="listener">The connection provider handle.</param>
		public void l(object listener) {
			this.listener = (JQk) listener;
			// Also becomes the target of the forwarding callbacks in the base class.
			this.n(this.listener);
		}

		/// <summary>
		/// Forwards the chunk to the listener, or writes it to the output file.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="writeMode"></param>
		/// <param name="positionLow"></param>
		/// <param name="positionHigh"></param>
		/// <param name="isCanceled"></param>
		public override void L(byte[] buffer, string writeMode, string positionLow, string positionHigh, bool[] isCanceled) {
			bool isAboutToRetry = isCanceled[0];
			if (this.listener != null) {
				this.listener.s(buffer, writeMode, positionLow, positionHigh, isCanceled);
			} else {
				// Without a listener, data is written to the output only when not about to retry,
				// so a retried chunk is not written twice; write errors are swallowed.
				if (isAboutToRetry == false) {
					try {
						isCanceled[0] = Sl.m(sslCertificate, logFile, buffer, false);
					} catch (Af) {
					}
				}
			}
		}

		/// <summary>
		/// Forwards the log entry to the listener, or writes it to the log file.
		/// </summary>
		public override void IJ(int level, string file, string mode) {
			if (this.listener != null) {
				this.listener.o(level, file, mode);
			} else if (!pO.YF(logFile)) {
				SMM.n(this.connInfo, supportedEncodings, logFile, level, file, mode);
			}
		}
		#endregion

		#region Private methods

		private void SetHostingModel(Seh conInfo) {
			string url = pO.Qf(conInfo.K("StorageBaseURL"), conInfo.K("CustomURL"));

			if (conInfo.Y() == Sec.AmazonS3) {
				wU(0);
				if (!pO.YF(url)) {
					this.cW("URL=" + url);
				}
			} else if (conInfo.Y() == Sec.S3Compatible) {
				wU(255);
				this.cW("URL=" + url);
				wA(url.StartsWith("https://"));
			} else if (conInfo.Y() == Sec.Wasabi) {
				wU(3);
			} else if (conInfo.Y() == Sec.OracleCloud) {
				wU(8);
				this.cW("OracleNamespace=" + conInfo.K("OracleNamespace"));
			} else if (conInfo.Y() == Sec.IBMCloud) {
				wU(7);
			}
		}

		private void SetHintFromProperty(string propertyName, string hintName) {
			string value = this.connInfo.K(propertyName);
			if (!pO.YF(value)) {
				this.cW(hintName + "=" + value);
			}
		}

		private bool IsForwardedSetting(string key) {
			string[] handledSettings = new string[] {
				"AccessKey",
				"SecretKey",
				"RemotePath",
				"User",
				"Password",
				"URL",
				"BucketName",
				"StorageBaseURL",
				"RemoteFile"
			};
			return !pO.ff(handledSettings, key, true);
		}

		#endregion

		private readonly Seh connInfo;
		private readonly string sslCertificate;
		private readonly string logFile;
		private readonly JQl<string> supportedEncodings;

	}
	#endregion

	#region class SIn declaration
	/// <summary>
	/// Shared class responsible to dispatch jobs for all connections.
	/// </summary>
	internal sealed class SIn {

		#region Fields Declaration
		private static object lockObject = new object();

		private readonly Seh connInfo;

		#endregion

		public SIn(Seh conInfo) {
			this.connInfo = conInfo;
		}

		public void p(string filePath, cIZ inputStream) {
			int chunksize = pO.Qw(connInfo.K("ChunkSize"), pO.Qw(connInfo.U("ChunkSize"), 10));

			// S3 multipart uploads require parts of at least 5 MB except for the last, so smaller
			// chunk sizes are rejected up front.
			if (chunksize < 5) {
				throw new Af("S3ConcurrentUploadManager", "The ChunkSize should be at least 5 MB.");
			}

			// The setting is in megabytes. Example: the default 10 gives 10 * 1,048,576 =
			// 10,485,760 bytes per part.
			int __bytesToRead = chunksize * (1024 * 1024);

			SIh helper = new SIh(connInfo);

			// Begin the multipart upload
			string uploadId = helper.wH(filePath);

			int partsSent = 0;

			SIt context = new SIt();

			// MaxThreads, default 5, caps how many parts upload at once.
			JQO executor = new JQO(context, pO.Qw(connInfo.U("MaxThreads"), 5)); // threads == multipartUploads

			try {
				while (true) {
					// Give a new empty buffer for each thread
					byte[] buffer = new byte[__bytesToRead];

					// Read bytes to fill the current empty buffer whose size is ~= MaxByteSize or less than MaxByteSize.
					int readBytes = inputStream.R(buffer, 0, __bytesToRead);

					if (readBytes > 0) {
						// A short read is copied into an exact-size array so that the part does
						// not carry trailing zero bytes.
						if (readBytes != __bytesToRead) {
							Bk __tmpBuffer = new Bk();
							__tmpBuffer.S(buffer, 0, readBytes);

							buffer = __tmpBuffer.w();
						}

						// Trigger the upload of the current buffer.
						executor.q(new SIM(++partsSent, filePath, uploadId, buffer, this.connInfo));
					} else {
						// Wait for all the parts to be uploaded
						do {
							lock (lockObject) {
								pO.rv(lockObject, 20);
							}
						}
						while (context.d() < partsSent);

						// We found no error while uploading all file chunks
						if (context.Y() == null)
						{
							// Finally, complete the multipart upload
							helper.V(filePath, uploadId);
							return;
						} else {
							throw new Af("S3ConcurrentUploadManager", pO.Fh(context.Y()));
						}
					}
				} // End of while loop
			} catch (IOException ioException) {
				Sen.E(connInfo.R(), ioException);
				throw new Af("S3ConcurrentUploadManager", pO.Fh(ioException));
			}
		}
	}
	#endregion
}
