/*
 * Base for the HBase REST operations. n must run first: it stores the script and its connection
 * and opens a logger only when a log file is set, which R(byte[]) then uses. Y derives the service
 * root URL, p creates a scanner and returns its location, and R with five arguments pushes schema
 * rows from collected column types, names and encodings. The XML string fields describe inputs and
 * a namespace, and the remaining public members are empty, so calls to them have no effect.
 */
using System;
namespace fendavel {
internal class RBv : kZ, kl {
	/// <summary>
	/// Shared connection; p leaves its scanner-creation connection here and RBi replaces it with
	/// its read connection.
	/// </summary>
	protected internal Rf C;
	protected internal RRY l;
	protected internal WY dmr=null;
	/// <summary>
	/// O names the key column in schema rows, q is the key field in data rows, and G is the suffix
	/// for timestamp fields.
	/// </summary>
	public static string O="RowKey",q="rowkey",G="_updatetime";
	protected internal static string a="<ns name='http://www.melmetro.com/ns?ApacheHBaseOps/v1/' />";
	protected internal static string H="<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>";
	protected internal static string B="<input name='server'     desc='The server where Apache HBase REST service is located.' />\r\n<input name='port'       desc='The port used to connect to the Apache HBase REST service.' />";
	protected internal static string dmp="<input name='pagesize'       desc='The size of the page.' />";
	protected internal static string i="<input name='pagetoken'        desc='Page token, returned by a previous call, to request the next page of results.' />";
	protected internal static string dmq="<input name='startindex'       desc='The start index, used when paging through results' />";
	protected internal Dt h=null;
	protected internal string f=null;
	/// <summary>
	/// Stays null without a log file, which turns R(byte[]) into a no-op.
	/// </summary>
	protected internal Ws F=null;
	public static string Y(RGt connection){
		string url=vE.IM(connection.IK("server"),""),withPort,result;
		int hostStart,pathStart;
		bool flag=url.StartsWith("http:") || url.StartsWith("https:");
		if (!flag){
			url="http://" + url;
		}
		flag=vE.DZ(connection.IK("port"));
		if (!flag){
			hostStart=url.IndexOf("://") + 3;
			pathStart=url.IndexOf("/",hostStart);
			flag= !(pathStart == -1);
			if (!flag){
				pathStart=url.Length;
			}
			withPort=Rho.a(url,0,pathStart) + ":" + connection.IK("port") + Rho.R(url,pathStart);
			// Every result ends in a slash so callers can append table names directly.
			result=withPort.EndsWith("/") ? withPort : withPort + "/";
		}
		else {
			result=url.EndsWith("/") ? url : url + "/";
		}
		return result;
	}
	protected internal void n(RRY script){
		l=script;
		// Expects a Dt under the connection attribute of the script.
		h=(Dt)l.IA("connection");
		f=h.XM("Logfile");
		bool noLogFile=vE.DZ(f);
		if (!noLogFile){
			F=h.XN();
		}
	}
	protected internal string p(RRY script){
		RZ request=new RZ(script.QM(),F);
		string baseUrl=vE.IM(Y(script.QM()),"");
		// The scanner is created at the root URL plus tablename/scanner, with a Scanner element
		// built below as the body.
		request.YW(baseUrl + script.IF("tablename") + "/scanner");
		request.Fs("text/xml");
		request.Fn("PostDataAfterNegotiate=false");
		request.HO(true);
		C=new Rf(request);
		Rhx xml=new Rhx();
		// Only one version per cell is requested; each optional input adds its attribute only when
		// non-empty, and caching is omitted when 0.
		xml.So("<Scanner versions=\"1\"");
		bool flag=vE.DZ(script.IF("scannerStartRow"));
		if (!flag){
			xml.So(" startRow=\"").So(vE.Ck(script.IF("scannerStartRow"))).So("\"");
		}
		flag=vE.DZ(script.IF("scannerStopRow"));
		if (!flag){
			xml.So(" endRow=\"").So(vE.Ck(script.IF("scannerStopRow"))).So("\"");
		}
		flag=vE.DZ(script.IF("scannerStartTimestamp"));
		if (!flag){
			xml.So(" startTime=\"").So(script.IF("scannerStartTimestamp")).So("\"");
		}
		flag=vE.DZ(script.IF("scannerStopTimestamp"));
		if (!flag){
			xml.So(" endTime=\"").So(script.IF("scannerStopTimestamp")).So("\"");
		}
		string caching=vE.IM(script.IF("ScannerCaching"),"0");
		flag=caching.Equals("0");
		if (!flag){
			xml.So(" caching=\"").So(caching).So("\"");
		}
		xml.So(">");
		int index;
		for (index=0;index < script.Ig("columns");index++){
			// Column names are passed through vE.Ck; the filter text is inserted as given.
			xml.So("<column>").So(vE.Ck(script.Jb("columns",index))).So("</column>");
		}
		flag=vE.DZ(script.IF("scannerfilter"));
		if (!flag){
			xml.So("<filter>").So(script.IF("scannerfilter")).So("</filter>");
		}
		xml.So("</Scanner>");
		C.j(xml.ToString());
		try {
			C.k();
		}
		catch (Exception ex){
			throw new WY("ApacheHBaseCore","Could not create scanner: " + ex.Message);
		}
		finally {
			C.B();
		}
		// The new scanner's address comes from the location response header; an empty one is an
		// error.
		string location=vE.IM((string)C.R().R("location"),"");
		flag= !vE.DZ(location);
		if (!flag){
			throw new WY("ApacheHBaseCore","Returned Location was empty.");
		}
		return location;
	}
	/// <summary>
	/// Pushes the key column first, then one row per collected column, plus a datetime _updatetime
	/// row per column when timestamps are exposed.
	/// </summary>
	protected internal void R(RRY script,ft types,Rhv names,Rhv encodings,bool exposeTimestamp){
		script.QN().Ib("*");
		script.JV("ColumnName",O);
		script.JV("TableName",script.IF("TableName"));
		script.JV("IsKey","true");
		script.JV("SystemDataType","string");
		script.JV("Required","false");
		script.JV("IsReadOnly","false");
		script.JV("Description","This is a generated column, no description is available.");
		script.JV("@isschema","true");
		script.Qg();
		// Copies the keys of the type map into an array and passes it through vE.RM before use.
		string[] columns=new string[types.Y().C()];
		RhG keys=types.Y().R();
		int count=0;
		while (keys.KW()){
			columns[count]=(string)keys.QZ();
			count++;
		}
		columns=vE.RM(columns);
		for (int index=0;index < columns.Length;index++){
			script.QN().Ib("*");
			// Renamed columns, such as cf:name_1, appear under the new name while
			// other:sourcefield keeps the original.
			script.JV("ColumnName",names.ContainsKey(columns[index]) ? (string)names.R(columns[index]) : columns[index]);
			script.JV("TableName",script.IF("TableName"));
			script.JV("IsKey","false");
			script.JV("SystemDataType",types.B(columns[index]));
			script.JV("Required","false");
			script.JV("IsReadOnly","false");
			script.JV("Description","This is a generated column, no description is available.");
			script.JV("@isschema","true");
			script.JV("other:sourcefield",columns[index]);
			// Encoding is looked up only for columns with a name entry; others default to UTF8.
			script.JV("other:Encoding",names.ContainsKey(columns[index]) ? (string)encodings.R(columns[index]) : "UTF8");
			script.Qg();
			bool skipTimestamp= !exposeTimestamp;
			if (!skipTimestamp){
				script.QN().Ib("*");
				script.JV("ColumnName",(names.ContainsKey(columns[index]) ? names.R(columns[index]) + G : columns[index] + G));
				script.JV("TableName",script.IF("TableName"));
				script.JV("IsKey","false");
				script.JV("SystemDataType","datetime");
				script.JV("Required","false");
				script.JV("IsReadOnly","false");
				script.JV("Description","This is a generated column, no description is available.");
				script.JV("@isschema","true");
				script.JV("other:sourcefield",columns[index] + G);
				script.JV("other:Encoding",names.ContainsKey(columns[index]) ? (string)encodings.R(columns[index]) : "UTF8");
				script.Qg();
			}
		}
	}
	protected internal void R(byte[] data){
		try {
			bool hasLog=F != null;
			if (hasLog){
				// Logs the payload through vE.CF at level 3; any failure while logging is
				// swallowed so it never aborts a request.
				F.h(3,hY.fL,vE.CF(data) + "\r\n");
			}
		}
		catch (Exception){
		}
	}
	/// <summary>
	/// Empty callback bodies: every event passed to these members is ignored.
	/// </summary>
	public void uW(int code,string message){
	}
	public void d(string name,int code,string message){
	}
	public void uu(int code,string message){
	}
	public void V(int code){
	}
	public void uM(int code,string message){
	}
	public void uN(string name,string value){
	}
	public void L(int code,string name,string value){
	}
	public void uy(string name,bool[] flags){
	}
	public void y(byte[] data,string name,string value,string extra,bool[] flags){
	}
	public void Z(string message){
	}
	public void M(string first,string second,string third,string fourth,string fifth,bool flag){
	}
	public void uW(int code){
	}
	public void I(string name,int code,string message){
	}
	public void y(int code,long length,int offset,byte[] data){
	}
}
}
