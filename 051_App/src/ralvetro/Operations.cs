/*
 * Each operation class runs one drive action in VI. It calls Initialize, sets request options from
 * the input record, and sends one request inside LogRequest and a finally block calling
 * LogResponse. It then writes output fields and calls input.rj() to end each row. The three list
 * operations write one row per item and stop once Limit is reached, counting rows across calls
 * through ResultsSoFar. On the last row of a page they return NextPageToken, ResultsSoFar and
 * OldPageToken so the caller can resume. DriveMessages supplies the message table for the
 * exception Initialize throws.
 */
using System.IO;

namespace ralvetro {
	internal class AddPermissionOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		/// <summary>
		/// Clears the pending item set with drive.q(), fills in item itemIndex from the Role, Type,
		/// EmailAddress and Domain inputs, and sends it for resourceId.
		/// </summary>
		public void VI(wgo input) {
			Initialize(input);
			drive.q();
			string role=UnV.pn(input.md("Role"),"");
			// Role names map to 0 through 5 and are the inverse of the mapping in
			// ListPermissionsOperation. OWNER also adds transferOwnership=true. An unmatched role
			// sets nothing.
			if(mXS.a(role,"READER")) {
				drive.i(itemIndex,0);
			}
			else if(mXS.a(role,"COMMENTER")) {
				drive.i(itemIndex,1);
			}
			else if(mXS.a(role,"WRITER")) {
				drive.i(itemIndex,2);
			}
			else if(mXS.a(role,"OWNER")) {
				drive.i(itemIndex,3);
				drive.ul("transferOwnership","true");
			}
			else if(mXS.a(role,"FILE_ORGANIZER")) {
				drive.i(itemIndex,4);
			}
			else if(mXS.a(role,"ORGANIZER")) {
				drive.i(itemIndex,5);
			}
			// Used only for the DOMAIN and ANYONE types. It is true only when AllowFileDiscovery
			// matches "true".
			bool allowFileDiscovery=false;
			if(!UnV.QF(input.md("AllowFileDiscovery"))) {
				allowFileDiscovery=UnV.pm(input.md("AllowFileDiscovery"),"true");
			}
			string type=UnV.pn(input.md("Type"),"");
			if(mXS.a(type,"USER")) {
				drive.q(itemIndex,0);
			}
			else if(mXS.a(type,"GROUP")) {
				drive.q(itemIndex,1);
			}
			else if(mXS.a(type,"DOMAIN")) {
				drive.q(itemIndex,2);
				drive.G(itemIndex,allowFileDiscovery);
			}
			else if(mXS.a(type,"ANYONE")) {
				drive.q(itemIndex,3);
				drive.G(itemIndex,allowFileDiscovery);
			}
			if(!UnV.QF(input.md("EmailAddress"))) {
				drive.h(itemIndex,input.md("EmailAddress"));
			}
			if(!UnV.QF(input.md("Domain"))) {
				drive.S(itemIndex,input.md("Domain"));
			}
			try {
				LogRequest("AddPermission");
				drive.v(itemIndex,1);
				drive.fj(resourceId);
			}
			finally {
				LogResponse();
			}
			// Success depends only on whether a permission id comes back at index 0.
			string permissionId=drive.Um(0);
			if(!UnV.QF(permissionId)) {
				input.NN("Success","TRUE");
				input.NN("PermissionId",permissionId);
				input.NN("ResourceId",resourceId);
			}
			else
				input.NN("Success","FALSE");
			input.rj();
		}
	}

	internal class AddTeamDriveOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			string id;
			// If the call throws, the exception propagates after logging. The lines below run only
			// with an assigned id.
			try {
				LogRequest("AddTeamDrive");
				id=drive.uS(input.md("Name"),UnV.D());
			}
			finally {
				LogResponse();
			}
			input.NN("Id",id);
			input.rj();
		}
	}

	internal class CopyFileOperation : DriveOperationBase,UjX {
		internal string copiedFileId;

		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			string newName=input.md("NewName");
			// A missing NewName throws before any request is sent.
			if(UnV.QF(newName)) {
				throw new Ucw("500","A newName must be specified before calling this operation!");
			}
			string parentIds=input.md("ParentIDs");
			// The boolean-style inputs pass through UnV.QH and are lowercased. The other options
			// are sent exactly as given.
			if(!UnV.QF(input.md("IgnoreDefaultVisibility"))) {
				drive.ul("ignoreDefaultVisibility",UnV.QH(input.md("IgnoreDefaultVisibility")).ToLower());
			}
			if(!UnV.QF(input.md("IncludeLabels"))) {
				drive.ul("includeLabels",input.md("IncludeLabels"));
			}
			if(!UnV.QF(input.md("IncludePermissionsForView"))) {
				drive.ul("includePermissionsForView",input.md("IncludePermissionsForView"));
			}
			if(!UnV.QF(input.md("KeepRevisionForever"))) {
				drive.ul("keepRevisionForever",UnV.QH(input.md("KeepRevisionForever")).ToLower());
			}
			if(!UnV.QF(input.md("OCRLanguage"))) {
				drive.ul("ocrLanguage",input.md("OCRLanguage"));
			}
			if(!UnV.QF(input.md("SupportsAllDrives"))) {
				drive.ul("supportsAllDrives",UnV.QH(input.md("SupportsAllDrives")).ToLower());
			}
			try {
				LogRequest("CopyFile");
				// A null ParentIDs value is sent as an empty string.
				copiedFileId=drive.J(resourceId,newName,parentIds!=null?parentIds:"");
			}
			finally {
				LogResponse();
			}
			if(!UnV.QF(copiedFileId)) {
				input.NN("CopiedFileID",copiedFileId);
				input.NN("Success","TRUE");
			}
			else
				input.NN("Success","FALSE");
			input.rj();
		}
	}

	internal class CreateFolderOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			drive.U();
			// Starred is always sent, with a default of false. ParentIds defaults to an empty
			// string.
			drive.fQ("IncludeFolderProperties=true");
			if(!UnV.QF(input.md("Description"))) {
				drive.Y(itemIndex,input.md("Description"));
			}
			drive.uG(itemIndex,UnV.pH(input.md("Starred"),false));
			string parentIds="";
			if(!UnV.QF(input.md("ParentIds"))) {
				parentIds=input.md("ParentIds");
			}
			string id="";
			try {
				LogRequest("CreateFolder");
				id=drive.uj(input.md("Name"),parentIds);
			}
			finally {
				LogResponse();
			}
			if(!UnV.QF(id)) {
				input.NN("Success","TRUE");
				input.NN("Id",id);
			}
			else
				input.NN("Success","FALSE");
			input.rj();
		}
	}

	internal class CreateSpreadsheetOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			drive.fQ("IncludeFolderProperties=true");
			drive.U();
			if(!UnV.QF(input.md("Description"))) {
				drive.Y(itemIndex,input.md("Description"));
			}
			drive.uG(itemIndex,UnV.pH(input.md("Starred"),false));
			drive.n(itemIndex,UnV.pH(input.md("Restricted"),false));
			if(!UnV.QF(input.md("Parents"))) {
				drive.uA(itemIndex,input.md("Parents"));
			}
			string id="";
			try {
				LogRequest("CreateSpreadsheet");
				// Takes its name from Title, not Name, and always creates the spreadsheet MIME
				// type. Restricted defaults to false.
				id=drive.uc(input.md("Title"),"application/vnd.google-apps.spreadsheet");
			}
			finally {
				LogResponse();
			}
			if(!UnV.QF(id)) {
				input.NN("Success","TRUE");
				input.NN("Id",id);
			}
			else
				input.NN("Success","FALSE");
			input.rj();
		}
	}

	internal class DeletePermissionOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			drive.q();
			drive.R(itemIndex,input.md("PermissionId"));
			try {
				LogRequest("DeletePermission");
				drive.v(itemIndex,3);
				drive.fj(resourceId);
			}
			finally {
				LogResponse();
			}
			// Success is written whenever the call returns. Failures show only as the exception
			// propagating past LogResponse.
			input.NN("Success","TRUE");
			input.rj();
		}
	}

	internal class DeleteResourceOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			try {
				LogRequest("DeleteResource");
				drive.fp(resourceId);
			}
			finally {
				LogResponse();
			}
			input.NN("Success","TRUE");
			input.rj();
		}
	}

	internal class DeleteTeamDriveOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			try {
				LogRequest("DeleteTeamDrive");
				drive.fk(input.md("Id"));
			}
			finally {
				LogResponse();
			}
			input.NN("Success","TRUE");
			input.rj();
		}
	}

	internal class DownloadFileOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			string localFile=input.md("localfile");
			wRl outputStream=(wRl)input.mB("stream:FileStream");
			// A localfile input takes precedence over a supplied stream. The connection record is
			// then required and cast to UBa. Overwrite defaults to false.
			if(!UnV.QF(localFile)) {
				UBa connection=(UBa)input.mB("connection");
				connection.Y(UYD.t,"DownloadFile");
				drive.a(UnV.pn(localFile,null));
				drive.Y(UnV.pH(input.md("Overwrite"),false));
			}
			else if(outputStream!=null) {
				drive.fR((Stream)outputStream);
			}
			try {
				LogRequest("DownloadFile");
				drive.uk(resourceId,UnV.pn(input.md("FileFormat"),""));
			}
			finally {
				LogResponse();
			}
			// FileData is set only when the content is held in memory and Encoding is NONE or
			// BASE64, in any case; an absent Encoding counts as its declared default BASE64. With
			// any other Encoding the field is left unset.
			if(drive.Y().Length>0) {
				string encoding=input.md("Encoding") ?? "BASE64";
				if(string.Equals(encoding,"NONE",System.StringComparison.OrdinalIgnoreCase)) {
					input.NN("FileData",UnV.we(drive.Y()));
				}
				else if(string.Equals(encoding,"BASE64",System.StringComparison.OrdinalIgnoreCase)) {
					input.NN("FileData",UnV.wn(drive.Y()));
				}
			}
			input.NN("Success","TRUE");
			input.rj();
		}
	}

	internal class DriveMessages : Uwa {
		private wez<string,string> translations=null;
		protected internal DriveMessages() {
			translations=new wez<string,string>();
			translations.K("You must supply the OAuthAccessToken.","OAuthAccessTokenを提供する必要があります。");
			translations.K("You must specify one of the following: LocalFile path, Content or FileData.","LocalFileパスまたはFileDataのいずれかを指定する必要があります。");
		}

		/// <summary>
		/// Returns the translated message only when language equals UIe.dml and a translation
		/// passes the check. Otherwise the message is returned unchanged.
		/// </summary>
		public string TI(string language,string message) {
			string result=message;
			if(language.Equals(UIe.dml)) {
				string translated=translations.F(message);
				if(!UnV.QF(translated)) {
					result=translated;
				}
			}
			return result;
		}
		public static DriveMessages Instance=new DriveMessages();
		/// <summary>
		/// Builds the exception from the shared Instance, so translation applies to every message
		/// raised through here.
		/// </summary>
		public static Ucw CreateException(string title,string message,params object[] args) {
			Ucw exception=UIe.S(DriveMessages.Instance,title,message,args);
			return exception;
		}
	}

	internal class ListPermissionsOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			if(!UnV.QF(input.md("NextPageToken"))) {
				drive.UX(input.md("NextPageToken"));
			}
			// A Limit of -1 means no limit. pageSize is Limit when it lies between 1 and 99,
			// otherwise 100; for example, Limit 30 gives 30 and Limit 250 gives 100.
			int limit=UnV.pT(input.md("Limit"),-1);
			int resultsSoFar=UnV.pT(input.md("ResultsSoFar"),0);
			drive.ul("pageSize",((0<limit&&limit<100)?limit:100)+"");
			try {
				try {
					LogRequest("ListPermissions");
					drive.fB(resourceId);
				}
				catch(Ufk ex) {
					// A "not found" error is swallowed, so the operation writes no rows. Any other
					// error is rethrown after logging.
					if(!UnV.wA(ex).Contains("not found")) {
						throw;
					}
				}
			}
			finally {
				LogResponse();
			}
			string nextPageToken=drive.K();
			for(int n=0;n<drive.b();n++) {
				// The count carries over between calls. For example, with Limit 10 and
				// ResultsSoFar 8, only two rows are written.
				if(resultsSoFar>=limit&&limit!=-1) {
					break;
				}
				resultsSoFar++;
				string role="";
				if(drive.UV(n)==0) {
					role="READER";
				}
				else if(drive.UV(n)==2) {
					role="WRITER";
				}
				else if(drive.UV(n)==3) {
					role="OWNER";
				}
				else if(drive.UV(n)==1) {
					role="COMMENTER";
				}
				else if(drive.UV(n)==5) {
					role="ORGANIZER";
				}
				else if(drive.UV(n)==4) {
					role="FILE_ORGANIZER";
				}
				string type="";
				if(drive.UD(n)==0) {
					type="USER";
				}
				else if(drive.UD(n)==1) {
					type="GROUP";
				}
				else if(drive.UD(n)==2) {
					type="DOMAIN";
				}
				else if(drive.UD(n)==3) {
					type="ANYONE";
				}
				string allowFileDiscovery=null;
				if(type.Equals("ANYONE")||type.Equals("DOMAIN")) {
					allowFileDiscovery=drive.UU(n)?"true":"false";
				}
				input.NN("PermissionId",drive.Um(n));
				input.NN("ResourceId",resourceId);
				input.NN("Role",role);
				input.NN("Type",type);
				input.NN("EmailAddress",drive.Uw(n));
				input.NN("Domain",drive.Uf(n));
				input.NN("AllowFileDiscovery",allowFileDiscovery);
				// Paging fields go only on the last row of the page, and only when the token
				// differs from OldPageToken. This keeps the same page from being handed back
				// twice. If Limit stops the loop earlier, no token is written.
				if(n+1==drive.b()&&!UnV.QF(nextPageToken)&&!UnV.pm(nextPageToken,input.md("OldPageToken"))) {
					input.NN("NextPageToken",nextPageToken);
					input.NN("ResultsSoFar",resultsSoFar+"");
					input.NN("OldPageToken",nextPageToken);
				}
				input.rj();
			}
		}
	}

	internal class ListResourcesOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			if(!UnV.QF(input.md("IncludeFiles"))) {
				drive.fQ("IncludeFiles="+input.md("IncludeFiles"));
			}
			// columnFilters "*" sends no fields parameter, and an empty value sends fields=*.
			// Without an Id, other values are wrapped; for example, "id,name" becomes
			// "nextPageToken, files(id,name )". With an Id they are sent raw.
			if(!UnV.pm(input.md("columnFilters"),"*")) {
				if(UnV.QF(input.md("columnFilters"))) {
					drive.ul("fields","*");
				}
				else {
					drive.fQ("IncludeAllFields=False");
					drive.ul("fields",UnV.QF(input.md("Id"))?"nextPageToken, files("+input.md("columnFilters")+" )":input.md("columnFilters"));
				}
			}
			if(!UnV.QF(input.md("NextPageToken"))) {
				drive.Uk(input.md("NextPageToken"));
			}
			if(!UnV.QF(input.md("Query"))) {
				drive.ul("q",input.md("Query"));
			}
			if(!UnV.QF(input.md("OrderBy"))) {
				drive.ul("orderBy",input.md("OrderBy"));
			}
			int limit=UnV.pT(input.md("Limit"),-1);
			int resultsSoFar=UnV.pT(input.md("ResultsSoFar"),0);
			// Same Limit rule as ListPermissionsOperation, but with a cap of 1000.
			drive.ul("pageSize",((0<limit&&limit<1000)?limit:1000)+"");
			ApplyDriveScope();
			try {
				try {
					LogRequest("ListResources");
					// With an Id, the request targets that resource. Otherwise a general listing
					// is sent.
					if(!UnV.QF(input.md("Id"))) {
						drive.fS(input.md("Id"));
					}
					else {
						drive.i();
					}
				}
				catch(Ufk ex) {
					if(!UnV.wA(ex).Contains("not found")) {
						throw;
					}
				}
			}
			finally {
				LogResponse();
			}
			string nextPageToken=drive.W();
			for(int n=0;n<drive.a();n++) {
				if(resultsSoFar>=limit&&limit!=-1) {
					break;
				}
				resultsSoFar++;
				this.WriteResource(n);
				// Unlike ListPermissionsOperation, no token is written when the limit is reached
				// exactly on the last row.
				if(n+1==drive.a()&&!(resultsSoFar>=limit&&limit!=-1)&&!UnV.QF(nextPageToken)&&!UnV.pm(nextPageToken,input.md("OldPageToken"))) {
					input.NN("NextPageToken",nextPageToken);
					input.NN("ResultsSoFar",resultsSoFar+"");
					input.NN("OldPageToken",nextPageToken);
				}
				input.rj();
			}
		}
	}

	internal class ListTeamDrivesOperation : DriveOperationBase,UjX {
		public string BI() {
			string result=null;
			return result;
		}

		public void VI(wgo input) {
			Initialize(input);
			if(!UnV.QF(input.md("NextPageToken"))) {
				drive.fD(input.md("NextPageToken"));
			}
			if(!UnV.QF(input.md("Query"))) {
				drive.ul("q",input.md("Query"));
			}
			if(!UnV.QF(input.md("OrderBy"))) {
				drive.ul("orderBy",input.md("OrderBy"));
			}
			if(!UnV.QF(input.md("DomainAdminAccess"))) {
				// DomainAdminAccess is sent as given, without lowercasing.
				drive.ul("useDomainAdminAccess",input.md("DomainAdminAccess"));
			}
			int limit=UnV.pT(input.md("Limit"),-1);
			int resultsSoFar=UnV.pT(input.md("ResultsSoFar"),0);
			// Same Limit rule with a cap of 100.
			drive.ul("pageSize",((0<limit&&limit<100)?limit:100)+"");
			try {
				LogRequest("ListTeamDrives");
				drive.Z();
			}
			finally {
				LogResponse();
			}
			string nextPageToken=drive.O();
			for(int n=0;n<drive.X();n++) {
				if(resultsSoFar>=limit&&limit!=-1) {
					break;
				}
				resultsSoFar++;
				this.WriteTeamDrive(n);
				if(n+1==drive.X()&&!(resultsSoFar>=limit&&limit!=-1)&&!UnV.QF(nextPageToken)&&!UnV.pm(nextPageToken,input.md("OldPageToken"))) {
					input.NN("NextPageToken",nextPageToken);
					input.NN("ResultsSoFar",resultsSoFar+"");
					input.NN("OldPageToken",nextPageToken);
				}
				input.rj();
			}
		}
	}

	internal class MoveResourceOperation : DriveOperationBase,UjX {
		public void VI(wgo input) {
			Initialize(input);
			// Read from the lowercase key parentids, which differs from the ParentIDs and
			// ParentIds inputs of the other operations.
			string parentIds=input.md("parentids");
			try {
				LogRequest("MoveResource");
				drive.uw(resourceId,parentIds);
			}
			finally {
				LogResponse();
			}
			input.NN("Success","TRUE");
			input.rj();
		}

		public string BI() {
			string result=null;
			return result;
		}
	}
}
