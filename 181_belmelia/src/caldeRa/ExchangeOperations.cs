/*
 * Builds and runs mail, calendar and directory operations against a REST endpoint that NLR.X
 * defaults to Microsoft Graph, plus one item update (NYZ) that sends field parameters through NEF.
 * NLC reads the operation name and hands the request a matching operation object. Most REST
 * actions derive from NLs, whose at runs T, jB, ji and jz in that order: jB sets the address i,
 * the body Y and the method U, ji sends them with a bearer token and keeps the reply in A, and jz
 * turns A into result rows. NLR supplies default endpoint parameters and picks OAuth scopes, while
 * NLq, NLM, NLG and NLT prepare parameters before handing off to their base classes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.Common;

using ceo;
using caldeRa;

namespace caldeRa {
	/// <summary>
	/// Runs an item update. It reads the item id and change key, adds one group of field parameters
	/// to B for each chosen column that has a value, and then sends the request with a new NEF
	/// handler and this object as the Fb argument.
	/// </summary>
	internal class NYZ : NYE, dE, Fb {
		/// <summary>
		/// Kept after at returns so that nC can write response values into the same request.
		/// </summary>
		private RjO request;
		private string itemId;

		public void at(RjO yO) {
			request = yO;
			R(request, true);
			RUG queryParams = request.Ei();
			queryParams.Pn("query:table", S);
			queryParams.Pn("connectionobject", cvi.OC("connectionobject"));
			cvk.Y(m.u().xi());
			B.Pn("url", request.Cv("server"));
			B.Pn("foldername", S.ToLower());
			itemId = (string)cvk.q().W("itemid");
			B.Pn("itemid", itemId);
			string changeKey = (string)cvk.q().W("itemchangekey");
			
			if(MF.OO(changeKey)){
				//no changekey given, look it up by the item id
				changeKey = J(S, itemId);
			}
			B.Pn("itemchangekey", changeKey);

			// The column list is checked before the loop, so an update with no columns fails with
			// an ExchangeError and no field parameters are built.
			string cols = cvk.m();
			if(MF.OO(cols)){
				throw new Wh("ExchangeError", "You must specify column(s) to update");
			}

			RFI columnValues = cvk.u();

			// Only columns that both appear in columnValues and give -1 from NYE.W(N, name)
			// produce field parameters. Every other column is left out of the request.
			kUY[] columns = O.X();
			for (int i = 0; i < columns.Length; i++) {
				kUY column = columns[i];
				string name = column.A();

				if (columnValues.ContainsKey(name))
                {
					if(NYE.W(N, name) == -1){
						string XPath = column.QD("other:XPath");
						if(!MF.OO(XPath)){
							// Any '#' characters are removed from a column's own XPath, so 'a#b'
							// becomes 'ab'.
							if(XPath.IndexOf('#') > -1)
							{
								XPath = XPath.Replace("#","");							
							}
						}
					
						// When MF.OO holds for the XPath, it falls back to NYE.e(S) plus '/' plus
						// the column name. For example, with NYE.e(S) giving 'x' and column
						// 'Subject', the XPath is 'x/Subject'.
						XPath = MF.OO(XPath) ? NYE.e(S)+"/"+name : XPath;
						// The same five '#'-suffixed keys are written for each chosen column, in
						// column order.
						B.Pn("fieldotherxpath#", XPath);
						B.Pn("fieldotherindex#", MF.Oi(column.QD("other:FieldIndex"),""));
						B.Pn("fieldotheruri#", column.QD("other:FieldURI"));
						B.Pn("fieldname#", name);
						B.Pn("fieldvalue#", (string)columnValues.W(name));
					}
				}
			}

			d();
			h.Clear();
			request.gk((dE)new NEF(), B, (Fb)this);
		}

		public string nB() {
			string result = "";
			return result;
		}

		public void nC(RUG response) {
			if(!MF.OO(response.Cw("ResponseCode"))){
				request.hQ("ResponseCode", response.Cw("ResponseCode"));
			}
			if(!MF.OO(response.Cw("MessageText"))){
				request.hQ("MessageText", response.Cw("MessageText"));
			}
			if(!MF.OO(response.Cw("ItemId"))){
				request.hQ("ItemId", response.Cw("ItemId"));
			}
			if(!MF.OO(response.Cw("ChangeKey"))){
				request.hQ("ChangeKey", response.Cw("ChangeKey"));
			}
			//here we make up the affectedrows
			request.hQ("@affectedrows", "1");
			request.Ez();
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Base for single REST calls. at runs T, jB, ji and jz in that order. T prepares parameters
	/// and the mailbox path and sets the method to POST. jB must be overridden to set i and, where
	/// needed, Y and U. ji sends the request and stores the reply text in A, and jz reports
	/// success.
	/// </summary>
	internal class NLs : NCR, dE {
		/// <summary>
		/// Address built by jB, usually url + cwd + resource path.
		/// </summary>
		protected internal string i;
		/// <summary>
		/// Request body. ji passes it to the client only when MF.OO does not hold for it.
		/// </summary>
		protected internal string Y;
		/// <summary>
		/// Method passed to Nx.e. T sets "POST" first, and jB may replace it, as with "GET" or
		/// "DELETE".
		/// </summary>
		protected internal string U;
		/// <summary>
		/// Reply text from Nx.e, read by jz in subclasses that parse rows.
		/// </summary>
		protected internal string A;
		/// <summary>
		/// Mailbox path segment set by SetMailboxPath, placed between the base url and the resource
		/// path.
		/// </summary>
		protected internal string cwd;
		/// <summary>
		/// Stream handed to the request settings through vB when it is not null.
		/// </summary>
		protected internal RjN cwe;

		public void at(RjO request) {
			T(request);
			jB();
			ji();
			jz();
		}

		/// <summary>
		/// T must run before jB. NLR.X may fill in the 'url' that jB reads, and cwd and the default
		/// method are fixed here so that a subclass can still change them in jB.
		/// </summary>
		public virtual void T(RjO request) {
			J(request);
			NLR.X((RUG)v);
			SetMailboxPath((bG)request.Ch("connection"));
			U = "POST";
		}

		/// <summary>
		/// Any subclass that does not override jB fails here with code 500 before anything is sent.
		/// </summary>
		public virtual void jB() {
			throw new Wh("500", "Method must be overriden!");
		}

		/// <summary>
		/// Builds the settings from v: the address i, 'application/json' for both tv and tL, and a
		/// Bearer header made from the oauthaccesstoken value.
		/// </summary>
		public virtual void ji() {
			RUG parameters = v;
			MF.SA(parameters, NTZ.P, NTZ.c);
			NC settings = new NC(parameters);
			settings.sF(i);
			settings.tv("application/json");
			settings.tL("application/json");
			settings.tP("Bearer "+ parameters.Cw("oauthaccesstoken") + "");
			if(cwe != null){
				settings.vB(cwe);
			}
		
			RI client = new RI(settings);
			if (!MF.OO(Y)) {
				client.Y(Y);
			}
			// client.y() is in finally, so it runs even when the send throws.
			try {
				A = (new Nx()).e(client, U);
			} finally {
				client.y();
			}
		}

		public virtual void jz() {
			coa.hQ("Success", "true");
			coa.Ez();
		}

		/// <summary>
		/// UserId is required when NGN.I(connection) holds, and giving both UserId and GroupId is
		/// refused. Otherwise UserId is used first, then GroupId, and with neither the path is
		/// 'me/'. For example, UserId 'u1' gives 'users/u1/'.
		/// </summary>
		private void SetMailboxPath(bG connection) {
			if (NGN.I(connection) && MF.OO(connection.OC("UserId"))) {
				throw NLh.d("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", "UserId");
			}
	
			if (!MF.OO(connection.OC("UserId")) && !MF.OO(connection.OC("GroupId"))) {
				throw NLh.d("500", "Only one of the properties UserId or GroupId should be specified in the connection string.", new object[0]);
			}
			if (!MF.OO(connection.OC("UserId"))) {
				cwd = ("users/" + connection.OC("UserId") + "/");
			} else if (!MF.OO(connection.OC("GroupId"))) {
				cwd = "groups/" + connection.OC("GroupId") + "/";
			} else {
				cwd = ("me" + "/");
			}
		}

		public string nB() {
			string result = null;
			return result;
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Adds one attachment to a message or event. jB builds a single-attachment JSON body and an
	/// address ending in '/attachments', and jz writes the reply from '/json/' with this object
	/// passed to writer.R, so vv receives the returned rows.
	/// </summary>
	internal class NLk : NLs, Nb, Fb {
		public override void jB() {
				string destinationType = v.Cw("DestinationType");
				string url = v.Cw("url");
				string id = v.Cw("Id");
				string content = "";
				// 'Message' maps to 'messages' and 'Event' maps to 'events'. Any other
				// DestinationType stops with code 500.
				if (MF.OW(destinationType, "Message")) {
					destinationType = "messages";
				} else if (MF.OW(destinationType, "Event")) {
					destinationType = "events";
				} else {
					throw NLh.d("500", "This source  is not supported for downloading attachmetns '{0}'. Allowed sources are: Message, Event.", destinationType);
				}
				// The attachment is packed as 'name,data', where data is '@' plus the LocalFile
				// path, the ContentBytes value, or MF.OA of the stream under stream:content, tried
				// in that order. For example, FileName 'a.txt' with LocalFile 'c:\a.txt' gives
				// 'a.txt,@c:\a.txt'.
				if(!MF.OO(v.Cw("FileName"))){
					content = v.Cw("FileName")+",";
					if(!MF.OO(v.Cw("LocalFile"))){
						content = content+"@"+v.Cw("LocalFile");
					}else if (!MF.OO(v.Cw("ContentBytes"))) {
						 content += v.Cw("ContentBytes");
					}else if(coa.Ch("stream:content") != null){
						RjN contentStream = (RjN)coa.Ch("stream:content");
						content += MF.OA(MF.K(contentStream));
					}else{
						throw NLh.d("500", "Columns {0} are required", "LocalFile or ContentBytes or Content ");
					}

				}else {
					throw NLh.d("500", "Column {0} is required", "FileName");
				}				
				
				if(MF.OO(id)){
					throw NLh.d("500", "Column {0} is required", "Id");
				}
				xG builder = new xG();
				builder.I(false);
				string json = "";
				if(!MF.OO(content)){
					//we have content
					string[] res = MF.MT(content, ",");
					// res[0] is the name and res[1] is the data. An '@' prefix on the data means a
					// file path whose bytes are loaded, and anything else is copied into
					// contentBytes as it is.
					json = json + "{ \"@odata.type\": \"#microsoft.graph.fileAttachment\", \"Name\": \"" + res[0] + "\", \"contentBytes\": \"";

					if(res[1].StartsWith("@")){
						//load data from local/clientside file
						string filePath = res[1].Substring(1);//remove first character
						byte[] barr = MF.K((RjN)Oj.l(coa, filePath, 2));

						json = json + MF.OA(barr);//get bas64 from content
					}else {
						json = json + res[1];
					}
					json = json + "\"},";
				}
				builder.N("/json", json, NZ.W, false);
				// For example, with cwd 'me/', DestinationType Message and Id 'X', the address
				// ends in 'me/messages/X/attachments'.
				this.i = url + cwd + destinationType + "/" + id + "/attachments";
				this.Y = builder.ToString();
		}
		public override void jz() {
			string background = "/json/";
			NF writer = new NF(coa);
			writer.R((Nb)this);
			writer.Jp(false);	
			writer.R(A, background);
		}

		/// <summary>
		/// Replaces the returned contentBytes with a fixed success text before the row is emitted.
		/// </summary>
		public void vv(RjO returnParams) {
			returnParams.hQ("contentBytes", "Added Successfully");
			returnParams.Ez();
		}

		public void nC(RUG document) {

		}

		public void vk(kTY<RUG> documents) {

		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Holds endpoint defaults and OAuth settings. cwf names the calling operation ('AuthURL' by
	/// default), and only 'AdminAuthURL' changes the scope choice in yO.
	/// </summary>
	internal class NLR : NGN {
		protected internal string cwf = "AuthURL";

		public NLR() {
		}

		public NLR(string authURLOperationName) {
			cwf = authURLOperationName;
		}

		/// <summary>
		/// Each of url, odataversion, version, the two OAuth URLs and format is set only when MF.OO
		/// holds for its current value, so values already given are kept. 'user' and 'password' are
		/// always passed to Cy.
		/// </summary>
		protected internal static void X(RUG parameters) {
			if (MF.OO(parameters.Cw("url"))) {
				parameters.Pn("url", "https://graph.microsoft.com/v1.0/");
			}
			if (MF.OO(parameters.Cw("odataversion"))) {
				parameters.Pn("odataversion", "4.0");
			}
			if (MF.OO(parameters.Cw("version"))) {
				parameters.Pn("version", "2.0");
			}
			if (MF.OO(parameters.Cw("OAuthAuthorizationUrl"))) {
				parameters.Pn("OAuthAuthorizationUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
			}
			if (MF.OO(parameters.Cw("OAuthAccessTokenUrl"))) {
				parameters.Pn("OAuthAccessTokenUrl", "https://login.microsoftonline.com/common/oauth2/v2.0/token");
			}
			if (MF.OO(parameters.Cw("format"))) {
				parameters.Pn("format", "JSON");
			}
			parameters.Cy("user");
			parameters.Cy("password");
		}

		/// <summary>
		/// Starts from the base result and always sets oauthendpointversion to 2.0, then chooses
		/// the scope.
		/// </summary>
		public override RUG yO(RjO request) {
			RUG result = base.yO(request);
			YY connection = (YY)request.Ch("connection");
			string grantType = connection.OC("oauthgranttype");
			// The connection's scope is preferred, and the request's 'scope' value is used only
			// when MF.OO holds for the connection's scope.
			string scope = MF.OO(connection.OC("scope")) ? request.Cv("scope") : connection.OC("scope");
			string schema = connection.OC("Schema");
			result.Pn("oauthendpointversion", "2.0");
			// The user-consent branch applies when the grant type is absent or does not match
			// 'CLIENT' by MF.OW, and the connection value is not 'azureServicePrincipal'.
			// Otherwise the single .default scope is used.
			if ((MF.OO(grantType) || !MF.OW(grantType, "CLIENT")) && !MF.OW(connection.OC(""), "azureServicePrincipal")) {
				// With no scope given, a fixed list is chosen. The admin list is used for cwf
				// 'AdminAuthURL', the EWS scope for Schema 'EWS', and otherwise the standard list
				// with offline_access.
				if (MF.OO(scope)) {
					if (MF.OW(cwf, "AdminAuthURL")) {
						result.Pn("scope", "https://graph.microsoft.com/calendars.readwrite.Shared https://graph.microsoft.com/Contacts.ReadWrite https://graph.microsoft.com/Group.Read.All https://graph.microsoft.com/Group.ReadWrite.All https://graph.microsoft.com/User.ReadWrite.All https://graph.microsoft.com/Mail.ReadWrite.Shared");
					} else if (MF.OW(schema, "EWS")) {
						result.Pn("scope", "https://outlook.office.com/EWS.AccessAsUser.All offline_access");
					} else {
						result.Pn("scope", "offline_access https://graph.microsoft.com/calendars.readwrite.Shared https://graph.microsoft.com/Contacts.ReadWrite https://graph.microsoft.com/Group.Read.All https://graph.microsoft.com/Group.ReadWrite.All https://graph.microsoft.com/User.ReadWrite.All https://graph.microsoft.com/Mail.ReadWrite.Shared");
					}
				} else {
					// A given scope gets ' offline_access' appended unless MF.d finds it already
					// there. For example, 'Mail.Read' becomes 'Mail.Read offline_access'.
					result.Pn("scope", MF.d(scope, "offline_access", true) ? scope : (scope + " offline_access"));
				}
			} else {
				result.Pn("scope", "https://graph.microsoft.com/.default");
			}
			return result;
		}

		public override string jj() {
			string result = "OAUTH_CLIENT_ID_PLACEHOLDER";
			return result;
		}

		public override string jM() {
			string result = "OAUTH_CLIENT_SECRET_PLACEHOLDER";
			return result;
		}

		public override string jy() {
			string result = "https://graph.microsoft.com/";
			return result;
		}

		/// <summary>
		/// Returns the first column of the table for which MF.OO does not hold on vq(). It returns
		/// null when no column qualifies, including when there are no columns.
		/// </summary>
		public static kUY R(YY connection, string table) {
			kUY[] columns = VE.b(connection, table);
			for (int i = 0; i < columns.Length; i++) {
				kUY column = columns[i];
				if (!MF.OO(column.vq())) {
					return column;
				}
			}
			return null;
		}
		/// <summary>
		/// With exactly one index, that column's name is returned directly. Otherwise the first
		/// indexed column whose name matches by MF.OW wins. Failing that, the last column whose
		/// other:ExpansionUrl contains entity + 'Id' is returned, or "" if none does. For example,
		/// entity 'Message' looks for 'MessageId'.
		/// </summary>
		public static string c(string name, string entity, khj[] columns, kTY<int> indexes) {
			if (indexes.xy() == 1) {
				return columns[indexes.PM(0)].b();
			}
			string expansionColumn = "";
			for (int i = 0; i < indexes.xy(); i++) {
				khj column = columns[indexes.PM(i)];
				if (MF.OW(name, column.b())) {
					return column.b();
				}
				if (MF.d(column.QD("other:ExpansionUrl"), entity + "Id", true)) {
					expansionColumn = column.b();
				}
			}
			return expansionColumn;
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Deletes one message attachment at messages/{MessageId}/attachments/{attachmentID}, replacing
	/// the method set by T with DELETE.
	/// </summary>
	internal class NLN : NLs {
		public override void jB() {
			string url = v.Cw("url");
			string attachmentId = v.Cw("attachmentID");
			string messageId = v.Cw("MessageId");
			i = url + cwd + "messages/" + messageId + "/attachments/" + attachmentId;
			U = "DELETE";
		}
		public override void jz() {
			coa.hQ("Success", "true");
			coa.Ez();
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Posts to events/{EventId}/dismissReminder. Y is never set here, and a missing EventId stops
	/// with code 500 before the address is built.
	/// </summary>
	internal class NLx : NLs {
		public override void jB() {
			string url = v.Cw("url");
			string eventId = v.Cw("EventId");
			if (MF.OO(eventId)) {
				throw NLh.d("500", "Column {0} is required", "EventId");
            }
			i = string.Concat(new string[]
			{
				url,
				cwd,
				"events/",
				eventId,
				"/dismissReminder"
			});
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Downloads attachments with GET. In normal mode jB targets one attachment, read from '/json',
	/// or a message's whole attachment list, read from '/json/value', and jz passes each row to vv
	/// for saving. In EML mode the overridden ji fetches the source's raw '$value' and returns or
	/// writes it itself.
	/// </summary>
	internal class NLW : NLs, Nb, Fb {
		/// <summary>
		/// JSON path that jz reads rows from. It is chosen in jB.
		/// </summary>
		internal string resultPath;
		/// <summary>
		/// Target folder or file taken from DownloadTo. It drives both the EML file path and,
		/// through the rows, where vv saves.
		/// </summary>
		internal string downloadTo;
		public override void jB() {
			//ensure this is a get method
			this.U = "GET";
			resultPath = "/json/value";
			emlFormat = MF.OH(v.Cw("DownloadInEmlFormat"), false);
			downloadTo = MF.Oi(v.Cw("DownloadTo"), (String)null);
			// A stream supplied by the caller is passed into the request settings instead of a
			// file target.
			cwe = (RjN)coa.Ch("stream:FileStream");
			if(!MF.OO(downloadTo)){
				cof.W(UV.V, "DownloadAttachments");
			}
			string url = v.Cw("url");
			string source = v.Cw("AttachmentSource");
			if (MF.OW(source, "Message")) {
				source = "messages";
			} else if (MF.OW(source, "Event")) {
				source = "events";
			} else {
				throw NLh.d("500", "This source  is not supported for downloading attachmetns '{0}'. Allowed sources are: Message, Event.", source);
			}
			string sourceId = v.Cw("SourceId");
			string attachmentId = v.Cw("AttachmentId");
			// A userId input replaces the mailbox path that T took from the connection.
			if (!MF.OO(v.Cw("userId"))) {
				cwd = "users/" + v.Cw("userId") + "/";
			}
			if (!emlFormat)
			{
				// Without an AttachmentId the whole attachments collection is requested. That
				// needs a DownloadTo folder, and a caller stream is refused with code 400.
				if(MF.OO(attachmentId)){
					if(cwe != null){
						throw NLh.d("400", "Stream is not supported for multiple attachments download");
					}
					if(MF.OO(downloadTo)){
						throw NLh.d("400", "DownloadTo is required when downloading attachment without AttachmentId.");						
					}
					i = url + cwd + "messages/" + sourceId + "/attachments";
				}else{
					i = url + cwd + source + "/" + sourceId + "/attachments/" + attachmentId;
					resultPath = "/json";
				}
			}else{
				// EML mode ignores AttachmentId and requests the source's raw content, for example
				// 'me/messages/M1/$value'.
				i = url + cwd + source + "/" + sourceId + "/$value";
			}

		}
		public override void ji() {
			if(emlFormat){
				NC settings = new NC(v);
				settings.sF(this.i);
				if(cwe != null){
					settings.vB(cwe);
				}
				settings.tP("Bearer "+ v.Cw("oauthaccesstoken") + "");
				RI client = new RI(settings);
				string filePath = null;
				if (!MF.OO(downloadTo)) {
					//Check dir exists here
					filePath = CheckDownloadLocation(MF.R(downloadTo.Trim(),".eml", true) ? downloadTo : downloadTo + (downloadTo.Substring(downloadTo.Length -1,1) == "\\" || downloadTo.Substring(downloadTo.Length -1,1) == "/" ? "" : "\\" ) + "Attachment.eml");
					
				}
				byte[] array = new Nx().I(client, "GET");

				// When MF.OO holds for downloadTo, the bytes go back in contentBytes through
				// MF.xL. Otherwise Oj.b writes them to filePath.
				if(MF.OO(downloadTo)) {
					coa.hQ("contentBytes", MF.xL(array));
				}else {
					Oj.b(coa, array, filePath, 2);
				}
				coa.hQ("Success", "true");
				coa.Ez();
			}else {
				base.ji();
			}
		}

		/// <summary>
		/// In EML mode ji has already emitted the result row, so nothing more is written here.
		/// </summary>
		public override void jz() {
			if(!emlFormat) {
				NF nf = new NF(coa);
				nf.R((Nb)this);
				nf.Jp(false);
				nf.R(A, resultPath);				
			}
		}

		/// <summary>
		/// For each returned row, a non-null contentBytes with a downloadTo folder is saved to
		/// disk. While MF.hh reports the candidate path, the name is rebuilt from MF.hd(filename),
		/// '(count)' and MF.hB(filename), with count starting at 1 and rising by one each time.
		/// </summary>
		public void vv(RjO returnParams) {
			RUG row = returnParams.ED();
			byte[] bytes = MF.xh(row.Cw("contentBytes"));
			string downloadDir = row.Cw("downloadTo");
			string filename = row.Cw("name");
			String newFileName = "";
			//if we have the downloadTo folder, and content let's downloadit
			if(!MF.OO(downloadDir) && bytes != null)  {
				int count = 1;
				newFileName = filename;
				while (MF.hh(MF.K(downloadDir, newFileName)))
				{
					try
					{
						newFileName = MF.hd(filename)+ "("+ count + ")" + MF.hB(filename);

					}
					catch (System.IO.IOException ex)
					{
						throw new MW(ex);
					}
					count++;
				}

				// The chosen path must resolve inside downloadDir and then pass
				// CheckDownloadLocation. Either failure stops with code 500.
				string filePath = CheckDownloadLocation(EnsureWithinFolder(downloadDir, MF.K(downloadDir, newFileName)));
				if (!MF.OO(downloadDir)) {
					Oj.b(returnParams, bytes, filePath, 2);
					row.Pn("contentBytes", "Downloaded Successfully");
				}
			}

			// Ez runs for every row, whether or not a file was written.
			returnParams.Ez();
		}

		public void vk(kTY<RUG> documents) {
		}

		public void nC(RUG document) {
		}

		/// <summary>
		/// Compares full paths, ignoring case. The folder gets a trailing separator so that
		/// 'C:\out' does not accept 'C:\outer\x'. The path is returned as given, not in resolved
		/// form.
		/// </summary>
		private string EnsureWithinFolder(string folder, string path) {
			string root = Path.GetFullPath(folder);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
				root += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(path);
			if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)) {
				throw NLh.d("500", "The download location is invalid : '{0}'", path);
			}
			return path;
		}

		/// <summary>
		/// Stops with code 500 unless MF.hF accepts the path, and otherwise returns it unchanged.
		/// </summary>
		private string CheckDownloadLocation(string path) {
			if (!MF.hF(path)) {
				throw NLh.d("500", "The download location is invalid : '{0}'", path);

			}
			return path;
		}
		/// <summary>
		/// Set in jB before ji and jz read it, so those two methods depend on jB having run first.
		/// </summary>
		internal bool emlFormat = false;
	}
}

namespace caldeRa {
	/// <summary>
	/// Prepares a call for NCq. It applies the NLR defaults, turns etags off, takes the target from
	/// NLI after info.I has read coa, and runs G. A Wh containing 'Resource could not be
	/// discovered.' becomes a kRG, and any other Wh is rethrown.
	/// </summary>
	internal class NLq : NCq, dE
	{
		public void at(RjO request) {
			J(request);
			p("");
			cog = "4.0";
			NLR.X((RUG)v);
			NLI info = new NLI();
			info.I(coa);
			v.Pn("useetags", "false");
			U = false;
			h = info.N();
			try {
				G(request);
			} catch (Wh ex) {
				string message = MF.xC(ex);
				if (message.Contains("Resource could not be discovered.")) {
					throw new kRG(message);
				}
				throw ex;
			}
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Update through NCM. The ExtendedProperties table goes to the entity path with a postdata
	/// body sent through W and an NGZ handler. Any other table uses its lower-cased name as c and
	/// is handled by l.
	/// </summary>
	internal class NLM : NCM, dE
	 {
		protected internal kUY L;
		internal string D = "";
		public void at(RjO request) {
			J(request);
			p("");
			cog = "4.0";
			NLR.X((RUG)v);
			NLI info = new NLI();
			info.I(coa);
			D = info.tK();
			U = false;
			cou = info.N();
			if (MF.OW(D, "ExtendedProperties")) {
				string entity = info.W("Entity", "");
				string entityId = info.W("EntityId", "");
				// For example, Entity 'Message' with EntityId 'M1' gives c 'messages' and appends
				// 'messages/M1' to cou.
				c = entity.ToLower() + "s";
				cou = cou + c + '/' + entityId;
				v.Pn("postdata", BuildPostData(info.te(), info.tM()));
				v.Pn("useetags", "false");
				W(request, (RGT<string, kUY>)null, (dE)new NGZ(), c, "", cou, "update", (kLd)null);
			} else {
				c = D.ToLower();
				l(request);
			}
		}

		/// <summary>
		/// Walks the query's columns, skipping any that info.V rejects. For each column whose
		/// other:includeinpostdata flag is true (the default), it appends 'json/' + insertxpath +
		/// value + type text. The enumerator is disposed in finally.
		/// </summary>
		private string BuildPostData(kaE query, UN info) {
			xT text = new xT();
			kLY<kLa> enumerator = query.u().xB().A();
			try {
				while (enumerator.MoveNext()) {
					kLa keyColumn = enumerator.Current;
					if (!info.V(keyColumn.H())) {
						continue;
					}
					kUY qColumnDefine = info.R(keyColumn.H());
					if (MF.OH(qColumnDefine.QD("other:includeinpostdata"), true)) {
						object[] array = {
							"json/",
							qColumnDefine.QD("other:insertxpath"),
							keyColumn.Un().Ug().N(""),
							VE.xE(qColumnDefine.R(), xs<xR>.agi)
						};
						text.p(string.Concat(array), new object[0]);
					}
				}
			} finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			string result = text.ToString();
			return result;
		}

		/// <summary>
		/// Does nothing for ExtendedProperties, whose body BuildPostData already made. For other
		/// tables, a column is written by W only when it is the column NLR.R picks for the result
		/// set or has other:reflectvalue true. The link is then stored in v.
		/// </summary>
		public override void M(kaE query, UN info, khj resultSet, string path, RGT<string, kUY> columns) {
			if (!MF.OW(D, "ExtendedProperties")) {
				kLY<kLa> enumerator = query.u().xB().A();
				try {
					while (enumerator.MoveNext()) {
						kLa keyColumn = enumerator.Current;
						if (!info.V(keyColumn.H())) {
							continue;
						}
						kUY qColumnDefine = info.R(keyColumn.H());
						this.L = NLR.R(this.cof, resultSet.b());
						// When keyColumn.UP() holds, the value is an empty string instead of the
						// formatted column value.
						string value = keyColumn.UP() ? "" : keyColumn.Un().Ug().G("", (yT)cof.gs().d());
						if ((this.L == null || !MF.OW(keyColumn.H(), this.L.A())) && !MF.OH(qColumnDefine.QD("other:reflectvalue"), false)) {
							continue;
						}
						W(qColumnDefine, value, resultSet, path, columns);
					}
				} finally {
					if (enumerator != null) {
						enumerator.Dispose();
					}
				}
				string link = H(u(info, query), A(resultSet), "  ", path);
				v.Pn("link", link);
			}
		}

		public string nB() {
			string result = "";
			return result;
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Dispatches on operationName. Each known name hands a new operation object to request.Cg and
	/// returns, and both GetOAuthAccessToken and RefreshOAuthAccessToken use NLL. cof.W runs first
	/// for every name, and an unknown name ends with no handler set.
	/// </summary>
	internal class NLC : NCR, dE
	{
		public string nB() {
			string result = null;
			return result;
		}

		public void at(RjO request) {
			String operationName = request.Cv("operationName");
			cof = (bG)request.Ch("connection");
			cof.W(request.Cv("constraintTypes"), operationName);
			if (MF.OW(operationName, "GetOAuthAuthorizationURL")) {
				request.Cg((dE)new NLE());
				return;
			}
			if (MF.OW(operationName, "GetOAuthAccessToken")) {
				request.Cg((dE)new NLL());
				return;
			}
			if (MF.OW(operationName, "GetAdminOAuthAuthorizationURL")) {
				request.Cg((dE)new NLY());
				return;
			}
			if (MF.OW(operationName, "RefreshOAuthAccessToken")) {
				request.Cg((dE)new NLL());
				return;
			}
			if (MF.OW(operationName, "AddAttachments")) {
				request.Cg((dE)new NLk());
				return;
			}
			if (MF.OW(operationName, "DismissEventReminder")) {
				request.Cg((dE)new NLx());
				return;
			}
			if (MF.OW(operationName, "DownloadAttachments")) {
				request.Cg((dE)new NLW());
				return;
			}
			if (MF.OW(operationName, "ForwardMail")) {
				request.Cg((dE)new NLP());
				return;
			}
			if (MF.OW(operationName, "MoveMail")) {
				request.Cg((dE)new NLj());
				return;
			}
			if (MF.OW(operationName, "ReplyToMessage")) {
				request.Cg((dE)new NEs());
				return;
			}
			if (MF.OW(operationName, "RespondToEvent")) {
				request.Cg((dE)new NEk());
				return;
			}
			if (MF.OW(operationName, "SendMail")) {
				request.Cg((dE)new NER());
				return;
			}
			if (MF.OW(operationName, "SnoozeEventReminder")) {
				request.Cg((dE)new NEN());
				return;
			} 
			if (MF.OW(operationName, "DeleteAttachment"))
			{
                request.Cg((dE)new NLN());
				return;
            }
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Reads rows through NCG. For mailfolders with no id filter, each row with a positive
	/// childFolderCount queues its childFolders address on the page provider. This goes down to
	/// maxDepth levels, and depthById records each queued folder's depth across pages.
	/// </summary>
	internal class NLG : NCG, dE
	{
		protected internal NLI Q;

		protected internal kaE R = null;

		protected internal string c = null;

		/// <summary>
		/// Folder id to depth, saved with the request state so that a later page can restore the
		/// depth of the folder it belongs to.
		/// </summary>
		private RGT<string, int> depthById = new RGT<string, int>();
		private int depth = 0;

		private int maxDepth;

		private bool noIdFilter = false;


		public void at(RjO request) {
			J(request);
			p("yyyy-MM-dd'T'HH:mm:ss.fffZ");
			cog = "4.0";
			O = 999;

			// DirectoryRetrievalDepth, 5 when not set. A value of -1 removes the limit in
			// QueueChildFolders.
			maxDepth = cof.kk("DirectoryRetrievalDepth",5);
			NLR.X((RUG)v);
			R = (kaE)request.Ch("query");
			// Child folders are expanded only when the query has no 'id' condition according to
			// VE.xa.
			noIdFilter = MF.OO(VE.xa(R.J().xi(), "id"));
			c = R.u().Uh();
			U = false;
			Q = new NLI((kLE)R.J().xi());
			l = Q;
			Q.I(coa);
			cox = Q.N();
			String message;
			if (Q.tN()) {
				M = cox;
			}
			t = Q.ts();
			W = Q.tJ();
			l.cb(Q.tP());
			l.ct(true);
			coj = Q.tO();
			if (!MF.OO((String)Q.tg())) {
				v.Pn("customurlparams", (String)Q.tg());
			}
			if(R != null && MF.OW(c, "CalendarView")){
				cpa = false;
			}

			if(MF.OW(c , "mailfolders") && !MF.OO(coa.Cv("rows@next")) && MF.MT(request.Cv("rows@next"), (Q.N() + "/")).Length > 1){
				string folderid = MF.MT(MF.MT(request.Cv("rows@next"), (Q.N() + "/"))[1], "/")[0];
				depthById = (RGT<string, int>)VE.xu(VE.HF(request), "depthById"); //contains a hash returning depth for specified 'id'
				if(depthById != null && depthById.d() > 0 && depthById.ContainsKey((object)folderid)){
					if(MF.d(request.Cv("rows@next"), "skip", true)){
						depth = depthById.b(folderid);
					} else {
						depth = depthById.I(folderid);
					}
				}
			}


			try {
				R(request);
			} catch (Wh tex) {
				message = MF.xC(tex);
				//backup checks for legacy operations
				if (message.Contains("Resource could not be discovered.") || message.Contains("REST API is not yet supported for this mailbox.")) {
					throw new kRG(message);
				}
				// A Wh containing ErrorInvalidId is not rethrown. The two messages tested above
				// become kRG, and everything else is rethrown.
				if (!MF.d(message, "ErrorInvalidId", true)) {
					throw tex;
				}
			}
		}

		/// <summary>
		/// For ExtendedProperties, it expands singleValueExtendedProperties and maps each row's
		/// json/id to entityid.
		/// </summary>
		public override void jC() {

			if (MF.OW(R.u().Uh(), "ExtendedProperties")) {
				v.Pn("expand", l.b());
				v.Pn("elementmap:path", "json/id");
				v.Pn("elementmap:name", "entityid");
				v.Pn("pushOnNavigation", "singleValueExtendedProperties");
				cpe = "singleValueExtendedProperties";
			}
		}
		/// <summary>
		/// For mailfolders, 'childfoldercount' is added to a non-empty select that lacks it,
		/// because nC reads childFolderCount to decide whether to recurse. For example,
		/// 'id,displayName' becomes 'id,displayName,childfoldercount'.
		/// </summary>
		protected internal override string kk(string text, kTY<kUY> s, bool flag, bool flag2) {
			string select = base.kk(text, s, flag, flag2);
			if (MF.OW(c, "mailfolders") && !MF.OO(select) && !MF.d(select, "childFolderCount", true)) {
				select += ",childfoldercount";
			}
			return select;
		}

		/// <summary>
		/// Child folders are queued before base.nC handles the row.
		/// </summary>
		public override void nC(RUG row) {
			if (MF.OW(c, "mailfolders") && noIdFilter) {
				if(MF.OS(row.Cw("childFolderCount"), 0) > 0) {
					QueueChildFolders(row);
				}
			}
			base.nC(row);
		}

		//Build Depth Hash
		private void QueueChildFolders(RUG row) { 
			// With maxDepth 5, folders at depth 0 to 4 queue their children and deeper ones do
			// not.
			if((depth < maxDepth || maxDepth == -1)){						
				string folderid = row.Cw("id");
				// cox is overwritten with the child address, so it no longer holds the top-level
				// folder path after this call.
				cox = Q.N() + "/"+ (folderid + "/childFolders");
				depthById.N(folderid, (depth + 1));
				kkj pageProvider = (kkj)coa.Ch("pageprovider");
				pageProvider.vM(cox);
				// The updated map is stored back where at reads 'depthById' on the next page.
				VE.Z(VE.HF(coa), "depthById", (Object)depthById);

			}
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Forwards a message by posting to messages/{MessageId}/forward, with a body holding Comment
	/// and one recipient address from ToRecipients.
	/// </summary>
	internal class NLP : NLs {
		public override void jB() {
			string url = v.Cw("url");
			string toRecipients = v.Cw("ToRecipients");
			string comment = v.Cw("Comment");
			string messageId = v.Cw("MessageId");
			string body = "{\"comment\":\"" + comment + "\", \"toRecipients\": [" + "{\"emailAddress\": {\"address\":\"" + toRecipients + "\"}}" + "]}";
			i = string.Concat(new string[]
			{
				url,
				cwd,
				"messages/",
				messageId,
				"/forward"
			});
			Y = body;
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Same preparation as NLq, but for NCP. The target goes to l, R runs the call, and 'Resource
	/// could not be discovered.' becomes a kRG.
	/// </summary>
	internal class NLT : NCP, dE
	{
		public void at(RjO request) {
			J(request);
			p("");
			cog = "4.0";
			NLR.X((RUG)v);
			NLI info = new NLI();
			info.I(coa);
			v.Pn("useetags", "false");
			U = false;
			l = info.N();
			try {
				R(request);
			} catch (Wh ex) {
				string message = MF.xC(ex);
				if (message.Contains("Resource could not be discovered.")) {
					throw new kRG(message);
				}
				throw ex;
			}
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Passes an NLR named 'AdminAuthURL' to the inherited c, so yO's admin scope list applies when
	/// no scope is given.
	/// </summary>
	internal class NLY : NYP, dE {
		public void at(RjO request) {
			c(request, new NLR("AdminAuthURL"));
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Serves both the token request and the refresh operation, using an NLR named 'AccessToken'.
	/// </summary>
	internal class NLL : NCL, dE
	{
		public void at(RjO request) {
			H(request, new NLR("AccessToken"));
		}
	}
}

namespace caldeRa {
	/// <summary>
	/// Builds the user authorization URL with an NLR named 'AuthURL', which takes yO's standard
	/// scope branch.
	/// </summary>
	internal class NLE : NCa, dE
	{
		public void at(RjO request) {
			 e(request, new NLR("AuthURL"));
		}
	}
}
