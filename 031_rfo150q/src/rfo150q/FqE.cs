/*
 * Four Salesforce operations, each with Pm, which returns an XML description of its inputs and
 * outputs with the shared FBq.m text added before the closing tag, and Gm, which runs the
 * operation against an invocation context. FqE checks for an object name and for ids, then passes
 * the context, the literal 'delete' and the object name to the inherited s. FqD sends a
 * describeSObject SOAP request and builds comma-joined lists from every child relationship in the
 * response, keeping them in its fields. It then parses the same response a second time, and IG
 * copies those lists onto each field it lets through. FqC and FqK build an async job URL from q,
 * send a request through an Fzs instance and hand the XML reply to an inherited reader; con.k() is
 * called in a finally block either way.
 */
using System;
using rfo150q;

namespace rfo150q {
	///
	///<summary> * Generic delete operation, applicable to all objects in your Salesforce account. </summary> */ 
	internal class FqE : FBq, Hs {

		///
		///<summary> * PM settings of the connector. This function should return a string with the connector' </summary>
		///<returns> * configuration file expressed in XML. </returns> */ 
		public string Pm() {
			// Several inputs carry a default or a source key, and objectname is flagged
			// required='true'; Gm checks that requirement again at run time by throwing a
			// QueryException when the value is blank.
			String xml = "<rsb:info desc='Generic delete operation applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.sfops.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='id#' desc='The Salesforce entry ID. Up to 200 may be entered.'/><output name='id' desc='ID of the object deleted.' /><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are deleted since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='success' desc='True if the object was deleted, false otherwise.' />";
			// FBq.m is appended before the closing tag, so every description in this file ends
			// with the same shared text inside rsb:info; appending it after the closing tag would
			// put it outside that element.
			xml += FBq.m;
xml += "</rsb:info>";
return xml;
		}

		///
		///<summary> * Invokes the operation. </summary>
		///<param name="context"> Invocation context. </param> */ 
		public void Gm(FDX context) {
// Every Gm in this file starts with this guard: when FvE.T() is true, the context and a null
// string array go to FvE.yy before any input is read or checked.
if (FvE.T()) {
FvE.yy(context, (String[])null);
}
// The object name is checked before the ids, so a call that lacks both reports the objectname
// error.
if (FvE.Bj(context.WO("objectname"))) {
throw FqB.Q("QueryException", "The 'objectname' input attribute must be specified.");
}
// Any value below 1 that context.Wr returns for 'id', such as 0, stops the call with a
// QueryException before s is reached.
if (context.Wr("id") < 1) {
throw FqB.Q("QueryException", "The 'id' input attribute must be specified.");
}
// The context is stored in the inherited field e before s runs, so it can be reached through e
// during and after that call.
e = context;
// The object name is read from the context again rather than cached; the only other arguments are
// the context and the literal 'delete'.
s(context, "delete", context.WO("objectname"));

		}

	}//class
	///
	///<summary> * Get metadata for a particular object, in your Salesforce account. </summary> */ 
	internal class FqD : FBq, Hs, qs {
		/// <summary>
		/// The five FwY lists below take one comma-separated slot per child relationship and stay
		/// in step, so slot n in each list refers to the same relationship. They are filled in Gm
		/// and read in IG.
		/// </summary>
		private FwY childTables = new FwY();
		private FwY childFields = new FwY();
		private FwY relationshipNames = new FwY();
		private FwY cascadeDeletes = new FwY();
		private FwY deprecatedAndHiddens = new FwY();
		/// <summary>
		/// Raw comma-separated 'fieldname' input. IG filters against it only when FvE.Bj(fieldName)
		/// is false; otherwise every field passes.
		/// </summary>
		private String fieldName = "";
		/// <summary>
		/// Set from 'objectname' in Gm and sent as the sObjectType value of the describe request.
		/// </summary>
		private String objectName = "";

		///
		///<summary> * PM settings of the connector. This function should return a string with the connector' </summary>
		///<returns> * configuration file expressed in XML. </returns> */ 
		public string Pm() {
			// Unlike the other descriptions, this one has no ns element. fieldname is optional,
			// and the single '*' output means the output columns depend on what comes back.
			String xml = "<rsb:info desc='Gets metadata information on a particular object or field as part of a specified object.'><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname'    desc='Object name that you want to get the metadata information for.' required='true' /><input name='fieldname'     desc='A comma separated list of potential field names to return data for. Leave this empty to return all fields associated with the specified object.' /><output name='*'            desc='Output varies depending on &apos;fieldname&apos; being specified and information returned from Salesforce.com.' />";
			xml += FBq.m;
xml += "</rsb:info>";
return xml;
		}

		///
		///<summary> * Invokes the operation. </summary>
		///<param name="context"> Invocation context. </param> */ 
		public void Gm(FDX context) {
String soapString;
Fzq reader;
FJw dictRow;
FJT<String> containers;
FJT<FKE> records;
FKE firstRow;
bool first;
FKE row;
String child;
String field;
String relationshipName;
String cascadeDelete;
String deprecatedAndHidden;

if (FvE.T()) {
FvE.yy(context, (String[])null);
}

// A fresh FzG goes into g on every call, so no request state from an earlier Gm on this instance
// is reused.
e = context;
g = new FzG(context);

// Both inputs are read into fields here. IG reads fieldName while the fields stream out, so it
// must be set before the second reader runs.
objectName = context.WO("objectname");
fieldName = context.WO("fieldname");

if (FvE.Bj(objectName)) {
throw FqB.Q("DescribeObjectException", "The input attribute 'objectname' must be specified.");
}

if ((context.WO("sessionid") != null && !context.WO("sessionid").Equals("")) && (context.WO("serverurl") != null && !context.WO("serverurl").Equals(""))) {
q = context.WO("serverurl");
I = context.WO("sessionid");
}
else {
Y(context);
}

g.J();
g.h("urn:enterprise.soap.sforce.com");
g.L(q);
g.M("describeSObject");
g.h("sObjectType", objectName);
g.D("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + I + "</sessionId></SessionHeader>");
g.R("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields");
g.Y();
// soapString holds the text from g.L(). It is parsed twice below: once for child relationships,
// once for fields. After that, l and q are overwritten from g.D() and g.h().
soapString = g.L();
l = g.D();
q = g.h();

// dictRow maps absolute SOAP paths to short column names. The two Fault paths become errorcode and
// exceptionMessage, and the five childRelationships paths become the columns the loop reads.
reader = new Fzq(context);
dictRow = new FJw();
dictRow.V("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
dictRow.V("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
dictRow.V("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/childSObject", "childSObject");
dictRow.V("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/field", "field");
dictRow.V("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/relationshipName", "relationshipName");
dictRow.V("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/cascadeDelete", "cascadeDelete");
dictRow.V("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/deprecatedAndHidden", "deprecatedAndHidden");
// childRelationships is the only container path registered, and it is the parent element of all
// five relationship paths mapped above.
containers = new FJT<String>();
containers.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships");
reader.Q(dictRow, containers, false);
reader.c(soapString);

records = reader.Y();
// When records.J() is not above 0 this block is skipped and the five lists stay as they were.
// Otherwise a fault is detected only from the first record: a non-null errorcode there makes its
// exceptionMessage the text of a DescribeObjectException.
if (records.J() > 0) {
firstRow = records.J(0);
if (firstRow.ve("errorcode") != null) {
throw new FDE("DescribeObjectException", firstRow.ve("exceptionMessage"));
}

// first suppresses the separator before the first row only. After that, every row adds a comma to
// all five lists, even a row whose values are all null, which keeps the slots aligned. For rows
// (Contact, AccountId) and (Case, null), childTables receives 'Contact', ',', 'Case' while
// childFields receives 'AccountId', ',' and nothing for the second row.
first = true;
// The enumerator from records.B() is disposed in the finally block, so it is released even when
// reading a row throws.
FJr<FKE> iterator = records.B();
try {
while (iterator.MoveNext()) {
    row = iterator.get_Current();
    child = row.ve("childSObject");
    field = row.ve("field");
    relationshipName = row.ve("relationshipName");
    cascadeDelete = row.ve("cascadeDelete");
    deprecatedAndHidden = row.ve("deprecatedAndHidden");
    if (!first) {
        childTables.vf(",");
        childFields.vf(",");
        relationshipNames.vf(",");
        cascadeDeletes.vf(",");
        deprecatedAndHiddens.vf(",");
    }
    first = false;
    if (child != null) {
        childTables.vf(child);
    }
    if (field != null) {
        childFields.vf(field);
    }
    if (relationshipName != null) {
        relationshipNames.vf(relationshipName);
    }
    if (cascadeDelete != null) {
        cascadeDeletes.vf(cascadeDelete);
    }
    if (deprecatedAndHidden != null) {
        deprecatedAndHiddens.vf(deprecatedAndHidden);
    }
}
} finally {
if (iterator != null) {
    ((IDisposable)iterator).Dispose();
}
}
}


// A second Fzq reads the same soapString at the fields path, with this object passed to V. IG
// attaches the finished relationship lists to each field, so this pass must come after the loop
// above.
reader = new Fzq(context);
reader.V(this);
reader.E(false);

reader.E(soapString, null, "/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields", true);
		}

		///
		///<summary> * Called for each field returned in the metadata of the object. The child relationship </summary>
		///<summary> * details are added to the field, which is then pushed as a separate output. </summary>
		///<param name="context"> The output into which each field will be placed. </param> */ 
		public void IG(FDX context) {
// With fieldName non-blank, a field whose 'name' value matches no entry is dropped without output.
// Every field that passes gets the same full relationship lists, not only the relationships tied
// to that field.
if (!FvE.Bj(fieldName) && !IsRequestedField(context.Wt().ve("name"))) {
return;
}

// The lists are set on the context under these five names before context.WP(), which is the last
// step for each field.
context.dO("relationshipnames", relationshipNames.ToString());
context.dO("childtableRelatedFields", childFields.ToString());
context.dO("childtables", childTables.ToString());
context.dO("cascadeDeletes", cascadeDeletes.ToString());
context.dO("deprecatedAndHiddens", deprecatedAndHiddens.ToString());

context.WP();
		}

		/// <summary>
		/// Splits fieldName on commas and trims each piece before comparing it with FwG.h. 'Name,
		/// Phone' therefore yields the candidates 'Name' and 'Phone'. Returns true at the first
		/// match and false when none matches.
		/// </summary>
		private bool IsRequestedField(String name) {
foreach (String f in fieldName.Split(',')) {
if (FwG.h(f.Trim(), name)) {
return true;
}
}
return false;
		}

	}//class
	///
	///<summary> * Gets details about a batch. </summary> */ 
	internal class FqC : FBq, Hs {

		///
		///<summary> * PM settings of the connector. This function should return a string with the connector' </summary>
		///<returns> * configuration file expressed in XML. </returns> */ 
		public string Pm() {
			String xml = "<rsb:info desc='Gets details about a batch.'><ns prefix='sf' name='http://www.sfops.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='jobid' desc='The id of the job.' required='true' /><input name='batchid' desc='The id of the batch.' required='true'/><output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' /><output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' /><output name='totalrecords' desc='The total number of records matching the query.' /><output name='*' desc='Further output varies dependent upon the query.' />";
			xml += FBq.m;
xml += "</rsb:info>";
return xml;
		}

		///
		///<summary> * Invokes the operation. </summary>
		///<param name="context"> Invocation context. </param> */ 
		public void Gm(FDX context) {
string jobId;
string batchId;
Fzs con;
String urlString;
String resultString;
HJ resultXml;

if (FvE.T()) {
FvE.yy(context, (String[])null);
}

e = context;
// Both ids are read through e, which was just set to context, so they come from this call's
// inputs.
jobId = e.WO("jobid");
batchId = e.WO("batchid");

Q(context);

// Everything after con is created sits inside try, so con.k() runs even when the request or the
// XML load throws.
con = new Fzs(context.We());
try {
// The string arguments set on con are '1.0', an XML content type with UTF-8, and an X-SFDC-Session
// header carrying I.
con.p("1.0");
con.M("application/xml; charset=UTF-8");
con.h("X-SFDC-Session", I);
// The URL is cut from q at three points: the index of '/Soap/', the index of '/c/' plus 3 (the
// first character after '/c/'), and the last '/'. '/async/' goes between the first two pieces, and
// the job path follows. If q lacks '/Soap/' or '/c/', IndexOf returns -1, so the offsets become -1
// and 2.
urlString = FwG.s(q, 0, q.IndexOf("/Soap/")) + "/async/" + FwG.s(q, q.IndexOf("/c/") + 3, q.LastIndexOf("/")) + "/job/" + jobId + "/batch";
// A blank batchid leaves the URL ending in '/batch', and the reply is read from '/batchInfoList'.
// Otherwise '/' and the id are appended and '/batchInfo' is used, so the root path always matches
// the URL form.
if (!FvE.Bj(batchId)) {
urlString = urlString + "/" + batchId;
}
// The string returned by con.w is loaded into a new HJ through M before p reads it.
resultString = con.w(urlString);

resultXml = new HJ();
resultXml.M(resultString);


if (!FvE.Bj(batchId)) {
p(context, resultXml, "/batchInfo");
}
else {
p(context, resultXml, "/batchInfoList");
}

} finally {
// Called on every path out of the try block, including when con.w or HJ.M throws.
con.k();
}
		}

	}//class
	///
	///<summary> * Gets details about results within a batch. </summary> */ 
	internal class FqK : FBq, Hs {

		///
		///<summary> * PM settings of the connector. This function should return a string with the connector' </summary>
		///<returns> * configuration file expressed in XML. </returns> */ 
		public string Pm() {
			String xml = "<rsb:info desc='Gets the results of the batch.'><ns prefix='sf' name='http://www.sfops.example/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='jobid' desc='The id of the job.' required='true' /><input name='batchid' desc='The id of the batch.' required='true' /><output name='done' desc='Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.' /><output name='querylocator' desc='Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.' /><output name='totalrecords' desc='The total number of records matching the query.' /><output name='*' desc='Further output varies dependent upon the query.' />";
			xml += FBq.m;
xml += "</rsb:info>";
return xml;
		}

		///
		///<summary> * Invokes the operation. </summary>
		///<param name="context"> Invocation context. </param> */ 
		public void Gm(FDX context) {
string jobId;
string batchId;
Fzs con;
String urlString;
String resultString;
HJ resultXml;

if (FvE.T()) {
FvE.yy(context, (String[])null);
}

e = context;
jobId = e.WO("jobid");
batchId = e.WO("batchid");

Q(context);

con = new Fzs(context.We());
try {
con.p("1.0");
con.M("application/xml; charset=UTF-8");
con.h("X-SFDC-Session", I);
// Same base URL as in FqC, but here batchid is appended without a blank check, followed by
// '/result'.
urlString = FwG.s(q, 0, q.IndexOf("/Soap/")) + "/async/" + FwG.s(q, q.IndexOf("/c/") + 3, q.LastIndexOf("/")) + "/job/" + jobId + "/batch/" + batchId + "/result";
resultString = con.w(urlString);

resultXml = new HJ();
resultXml.M(resultString);


// N receives the reply with '/results' as the root, '/results/result' as the repeated element
// path, and an empty string as the last argument.
N(context, resultXml, "/results", "/results/result", "");

} finally {
con.k();
}
		}

	}//class
}//ns
