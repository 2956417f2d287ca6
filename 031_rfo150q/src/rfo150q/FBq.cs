using System;
using System.Web;
using System.Xml.Xsl;
using System.Xml.XPath;
using melmetro;

namespace rfo150q
{
internal class FBq : FBB, qs {
	/// <summary>
	/// Client shared by every call on this instance; it is created from the first item seen, by
	/// Y(FDX) or Q, and g.J() is called at the end of each exchange.
	/// </summary>
	internal FzG g = null;
	internal string S = "";
	internal string I = "";
	internal string q = "";
	/// <summary>
	/// o gathers the text of row errors, cjj holds the throwsoaperrors setting for the current
	/// call, and b turns true once IG has recorded an error; s resets o and b before each parse.
	/// </summary>
	internal FwY o = new FwY();
	internal bool cjj = false;
	internal bool b = false;

	public FBq() {
		m = "";
		N(false);
	}

	internal void Y(FDX item) {
		string error = null;
		if (g == null) {
			g = new FzG(item);
		}
// When accesstoken is given it is appended to the password, so password "pw" with token "tk" is
// sent as "pwtk".
string user = item.WO("user"); string password = item.WO("password"); if (FvE.Bj(item.WO("accesstoken")) == false) password = password + item.WO("accesstoken"); if (FvE.Bj(user) == false && FvE.Bj(password) == false)
		{
			string loginPassword = password;
			g.h("username", user);
			g.h("password", loginPassword);
			g.M("login");
			g.h("urn:enterprise.soap.sforce.com");
			g.L(item.WO("loginurl"));
			g.R("/soapenv:Envelope/soapenv:Body/loginResponse/result");
			g.Y();
			string response = g.L();
			Fzq parser = new Fzq(item);
			FJw map = new FJw();
			// Maps both the login result and a SOAP fault onto named fields, so one parse covers
			// both outcomes; a row carrying errorcode means the login was rejected.
			map.V("/soapenv:Envelope/soapenv:Body/loginResponse/result/sessionId", "sessionid");
			map.V("/soapenv:Envelope/soapenv:Body/loginResponse/result/serverUrl", "serverUrl");
			map.V("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
			map.V("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
			parser.Q(map, new FJT<string>(), false);
			parser.c(response);
			FJT<FKE> results = parser.Y();
			if (results.J() > 0) {
				FKE result = results.J(0);
				if (result.ve("errorcode") != null) error = result.ve("exceptionMessage"); else {
					this.q = result.ve("serverurl");
					I = result.ve("sessionid");
				}
			}
 else {
 				// An empty result set means the reply held neither a login result nor a fault.
 				error = "Unable to login. Please check the Login Url.";
			}
			l = g.D();
			base.q = g.h();
			g.J();
		}
 else {
 			error = "Login failed: You must provide a user and password to login.";
	}
	if (error != null) throw FqB.Q("LoginException", error);
	}

	/// <summary>
	/// Runs one action: it ensures a session through Q, targets the stored server URL, fills the
	/// request for add, update, upsert, delete, query or getDeleted, adds the headers, sends, and
	/// parses the reply. Any other action throws before anything is sent. With throwsoaperrors on,
	/// which is the default, row errors are gathered while every row is parsed and are then thrown
	/// together as one FvX.
	/// </summary>
	public void s(FDX item, string action, string objectName) {
		Q(item);
		g.h("urn:enterprise.soap.sforce.com");
		g.i("");
		g.L(this.q);
		string header;
string resultPath = null; bool multiple = false; if (action.Equals("add")) {
			// If any new:* input has a nonzero Wr count, the multi-row builder Y is used;
			// otherwise R writes a single object.
			string[] fields = item.We().vX("new:*");
for (int index = 0; index < fields.Length; index++) {
				if (item.Wr(fields[index]) > 0) {
multiple = true; break;
}}
g.M("create");
 if (multiple) Y(item, objectName); else R(item, objectName);
			resultPath = "/soapenv:Envelope/soapenv:Body/createResponse/result";
		}
 else if (action.Equals("update")) {
			g.M("update");
// A single id goes into the one object that R builds. Several ids go to Y, which pairs them with
// rows by index and requires the counts to match.
if (item.Wr("id") == 1) {
				g.A("<ns:Id>" + System.Security.SecurityElement.Escape(item.WO("id")) + "</ns:Id>");
				R(item, objectName);
			}
 else {
 				multiple = true;
				Y(item, objectName);
			}
			resultPath = "/soapenv:Envelope/soapenv:Body/updateResponse/result";
		}
 else if (action.Equals("upsert")) {
 			string[] fields = item.We().vX("new:*");
for (int index = 0; index < fields.Length; index++) {
 				if (item.Wr(fields[index]) > 0) {
multiple = true; break;
}}
g.M("upsert");
			// externalidcolumn is sent as externalIDFieldName, the field that upsert matches
			// records by.
			g.U("externalIDFieldName", item.WO("externalidcolumn"));
if (multiple) Y(item, objectName); else R(item, objectName);
			resultPath = "/soapenv:Envelope/soapenv:Body/upsertResponse/result";
		}
 else if (action.Equals("delete")) {
			g.M("delete");
// Each id value becomes its own ids parameter, in input order.
for (int index = 0; index < item.Wr("id"); index++) {
 				g.h("ids", item.dr("id", index));
			}
			if (item.Wr("id") > 1) {
				multiple = true;
			}
			resultPath = "/soapenv:Envelope/soapenv:Body/deleteResponse/result";
		}
 else if (action.Equals("query")) {
 			g.M("query");
// When batchsize is set, a QueryOptions header is appended after whatever header g already held;
// the value is XML-escaped.
if (FvE.Bj(item.WO("batchsize")) == false) {
				header = g.N();
				header = header+"<QueryOptions><batchSize>"+System.Security.SecurityElement.Escape(item.WO("batchsize"))+"</batchSize></QueryOptions>";
				g.D(header);

			}
			g.h("queryString", item.WO("query"));
			// The result path points at records, so each returned record, not its wrapper, becomes
			// a row.
			resultPath = "/soapenv:Envelope/soapenv:Body/queryResponse/result/records";
		}
 else if (action.Equals("getDeleted")) {
 			g.M("getDeleted");
			g.h("sObjectType", objectName);
			g.h("startDate", item.WO("startdate"));
			g.h("endDate", item.WO("enddate"));
			resultPath = "/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords";
		}
 else {
 				throw FqB.Q("SoapException", "Invalid action type.");
		}
		g.N("urn:enterprise.soap.sforce.com");

		// The header is rebuilt starting from g.N(), and the escaped session id is then appended
		// as SessionHeader.
		header = g.N();
		header = header+"<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>"+System.Security.SecurityElement.Escape(I)+"</sessionId></SessionHeader>";
		// AllOrNoneHeader is added only when AllOrNone parses as true. The bool is concatenated,
		// so the element text is True.
		if (FvE.Bj(item.WO("AllOrNone")) == false && FvE.Ry(item.WO("AllOrNone"),false)) {
			header = header+"<AllOrNoneHeader><allOrNone>"+FvE.Ry(item.WO("AllOrNone"),false)+"</allOrNone></AllOrNoneHeader>";

		}
		g.D(header);
		g.Y();
		string response = g.L();
		// o and b are cleared for each call, so errors from an earlier call are not thrown again.
		o = new FwY();
		b = false;
		cjj = FvE.Ry(item.WO("throwsoaperrors"), true);
		Fzq parser = new Fzq(item);
		// Passes this instance to the parser as its qs handler.
		parser.V(this);
			parser.E(response, (FJw)null, resultPath, true);
		// This is thrown only after the whole reply has been parsed, so rows without errors have
		// already gone through IG.
		if (b&&cjj) throw new FvX(o.ToString());
		l = g.D();
		base.q = g.h();
		g.J();
	}

	/// <summary>
	/// Handles one parsed result row. When the row has errors_statuscode and cjj is set, the error
	/// is recorded instead of passing the row on: status "C" with message "M" appends "C:M. ", and
	/// a blank message gives "C. ". Otherwise the row is passed on with WP, which includes every
	/// row when throwsoaperrors is false.
	/// </summary>
	public void IG(FDX item) {
		FKE row = item.Wt();
		string statusCode = row.ve("errors_statuscode");
if (statusCode != null && cjj) {
			b = true;
o.vf(statusCode);
string message = row.ve("errors_message"); if (FvE.Bj(message) == false) { o.vf(":").vf(message); } o.vf(". ");
		}
 else {
 			item.WP();
		}
 } 
	/// <summary>
	/// Writes one sObjects element of type objectName. Each new:* field becomes an element named by
	/// FwG.A(field, 4), where 4 matches the length of the new: prefix. An empty value lists that
	/// name under fieldsToNull instead, so here a blank always clears the field.
	/// </summary>
	public void R(FDX item, string objectName) {
 			g.B("sObjects", "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:"+ System.Security.SecurityElement.Escape(objectName) +"' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>" );
		string[] fields = item.We().vX("new:*");
for (int index = 0; index < fields.Length; index++) {
			string field = fields[index];
if (FvE.Bj(item.WO(field)) == false) {
				g.A("<ns:"+ FvE.Bo(FwG.A(field, 4)) +">"+FvE.BR(item.WO(field))+"</ns:"+ FvE.Bo(FwG.A(field, 4)) +">");
			}
 else {
 				g.A("<ns:fieldsToNull>"+ FvE.Bo(FwG.A(field, 4)) +"</ns:fieldsToNull>");
			}
		}
		// Body is taken from fileData, escaped, when that is given. Otherwise it is the file
		// input, read and base64-encoded by B. With neither, no Body is written.
		if (FvE.Bj(item.WO("fileData"))) {
			if (FvE.Bj(item.WO("file")) == false) g.A("<ns:Body>" + B(item, item.WO("file")) + "</ns:Body>");
		}
 else {
 			g.A("<ns:Body>"+System.Security.SecurityElement.Escape(item.WO("fileData"))+"</ns:Body>");
		}
 }

	/// <summary>
	/// Writes one sObjects element per row. The row count is the largest Wr count among the new:*
	/// fields, so a field with fewer values is left out of the later rows.
	/// </summary>
	public void Y(FDX item, string objectName) {
 			string[] fields = item.We().vX("new:*");
int rowCount = 0;
		for (int index = 0; index < fields.Length; index++) {
			if (item.Wr(fields[index]) > rowCount) rowCount = item.Wr(fields[index]);
		}
		bool hasIds = false;
// Ids are used only when there is more than one and exactly one per row, e.g. 3 ids for 3 rows.
// Two ids for 3 rows throws, and a single id is ignored here.
if (item.Wr("id") > 1 && item.Wr("id") == rowCount) {
			hasIds = true;
}
 else if (item.Wr("id") > 1 && item.Wr("id") != rowCount) {
 			throw FqB.Q("QueryException", "The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.");
		}
		for (int row = 0; row < rowCount; row++) {
			g.A("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:"+ System.Security.SecurityElement.Escape(objectName) +"' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");
if (hasIds) {
				g.A("<ns:Id>"+ System.Security.SecurityElement.Escape(item.dr("id", row)) +"</ns:Id>");
			}
			for (int index = 0; index < fields.Length; index++) {
				if (item.Wr(fields[index]) <= row) continue;
				string field = fields[index];
// Unlike R, an empty value clears the field only when null:<name> at the same row is "true";
// otherwise the field is simply left out.
if (FvE.Bj(item.dr(field, row))) {
					if (item.Wr("null:" + FwG.A(field, 4)) > row && FvE.Bj(item.dr("null:" + FwG.A(field, 4), row)) == false && item.dr("null:" + FwG.A(field, 4), row).Equals("true")) {
						g.A("<ns:fieldsToNull>" + FvE.Bo(FwG.A(field, 4)) + "</ns:fieldsToNull>");
					}
				}
				else
				{
					g.A("<ns:"+ FvE.Bo(FwG.A(field, 4)) +">"+FvE.BR(item.dr(field, row))+"</ns:"+ FvE.Bo(FwG.A(field, 4)) +">");
				}
			}
			// Every object but the last is closed here; the last stays open so the Body below
			// lands inside it. With rowCount 3, rows 0 and 1 close in the loop and row 2 closes at
			// the end.
			if (row < rowCount - 1) g.A("</sObjects>");
		}
		if (FvE.Bj(item.WO("fileData"))) {
			if (FvE.Bj(item.WO("file")) == false) g.A("<ns:Body>" + B(item, item.WO("file")) + "</ns:Body>");
		}
 else {
 			g.A("<ns:Body>"+System.Security.SecurityElement.Escape(item.WO("fileData"))+"</ns:Body>");
		}
		// With no rows nothing was opened, so nothing is closed and any Body stands alone.
		if (rowCount > 0) g.A("</sObjects>");
 }

	/// <summary>
	/// Reads the named file for this item through FvE.w and returns its bytes as base64.
	/// </summary>
	public string B(FDX item, string file) {
 			byte[] data = FvE.w(item, file);
string encoded = "";
 			HK encoder = new HK();
encoded = System.Convert.ToBase64String(data); string result = encoded; return result;
 } 
	protected internal void Q(FDX item) {
 			if (g == null) {
				g = new FzG(item);
}
 			if (!((!FvE.Bj(I) && !FvE.Bj(this.q)) || (!FvE.Bj(item.WO("sessionid")) && !FvE.Bj(item.WO("serverurl"))))) {
				Y(item);
			}
 else
 {
 				// Reached when the item's pair is complete but the stored one is not; both values
 				// are replaced together.
 				if (FvE.Bj(I) || FvE.Bj(this.q)) {
					this.q = item.WO("serverurl");
					I = item.WO("sessionid");
					if (FvE.Bj(I)) throw FqB.Q("LoginException", "Server URL or Session ID are not defined.");
					if (FvE.Bj(this.q)) throw FqB.Q("LoginException", "Server URL or Session ID are not defined.");
				}
			}
 			g.J();
 } 
	/// <summary>
	/// Flattens the element at path into output fields and emits one row, using path as the root.
	/// </summary>
	protected internal void p(FDX item, HJ xml, string path) {
 			N(item, xml, path, path, "");
 } 
	/// <summary>
	/// Walks the children of path by 1-based index. A child with children of its own is recursed
	/// into, and its name plus "_" is added to the prefix when nested holds. A leaf is written as
	/// prefix plus its name, with its text as the value, so a leaf b under a under the root gives
	/// the field a_b. xml.g(path) is called again after each child so the next index resolves from
	/// the parent.
	/// </summary>
	protected internal void N(FDX item, HJ xml, string path, string rootPath, string prefix) {
 			xml.g(path);
bool nested = false;
// nested is decided by comparing the position of the last slash in the current path with that in
// rootPath.
if (xml.R().LastIndexOf("/") >= rootPath.LastIndexOf("/")) {
			nested = true;
}
 			int count = xml.M();
for (int index = 0; index < count; index++) {
 			    xml.g(path + "/[" + (index+1) + "]");
if (xml.M() > 0) {
					string childPrefix = prefix;
					if (nested) {
						childPrefix = prefix + xml.i() + "_";
					}
					N(item, xml, path + "/[" + (index+1) + "]", rootPath, childPrefix);
				}
 				else {
 					item.dO(prefix + xml.i(), xml.g());
				}
				xml.g(path);
			}
			// Only the call at root depth emits a row, so one row holds all the fields found under
			// the root.
			if (xml.R().LastIndexOf("/") == rootPath.LastIndexOf("/")) {
				item.WP();
			}
 } 
	/// <summary>
	/// Output descriptions for the SSL fields, appended by the subclasses to their Pm text.
	/// </summary>
	public static string m = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
}
}
