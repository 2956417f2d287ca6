using System;
using System.Text.RegularExpressions;
using taldeza;

namespace taldeza
{
	internal class MbM:py
	{
		 /// <summary>
		 /// Set by the subclass before sending; E passes response data to it.
		 /// </summary>
		 public  Mbq chf = null;
		 public  pD l = null;
		/// <summary>
		/// v holds the logging inputs and chb the server and credential inputs; R joins chb, the
		/// authentication, firewall and proxy inputs, and v, and the operations' QS descriptions
		/// embed it.
		/// </summary>
		public static string v = "<input name=logfile      desc='Specifies a file where the request and response XML is logged.'/><input name=verbosity    desc='An integer describing the level of logging detail to use.'/>";
		public static string chb = "<input name=server         desc='The URL to use for connecting to the Exchange server.' required=true /><input name=user           desc='The user to use for authenticating to the Exchange server.' required=false /><input name=password       desc='The password to use for authenticating to the Exchange server.' required=false />";
		public static string R = MbM.chb + "<input name=cookies        desc='The cookies to use for authenticating to the online Exchange server.' />" + "<input name=authscheme\t\t  desc='The scheme to use when authenticating to the Exchange server.' values='BASIC,DIGEST,FORMS,NONE,NTLM,NEGOTIATE,PROPRIETARY' default='BASIC' />" + "<input name=kerberosspn    desc='The Service Principal Name for the Kerberos Domain Controller.' />" + "<input name=usesso         desc='Whether or not to use Single Sign-On to authenticate to Exchange.' />" + "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/>" + "<input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>" + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + MbM.v;
		 public static string J = "couchbaseops";
		public static string chc = "yyyy-MM-dd HH:mm:ss";
		public static string chd = "M/d/yyyy h:mm:ss tt";
		public static string Q = "_item_title_";
		public static string f = "_item_desc_";
		public static string A = "TablesList";
		public static string u = "N1QLQuery";
		public MbM() : base()
		{
		}
		/// <summary>
		/// Each input is read by name and copied onto the client. The auth scheme text is
		/// lower-cased and mapped basic 0, digest 1, proprietary 2, none 3, ntlm 4, negotiate 5;
		/// any other text leaves the client's scheme untouched.
		/// </summary>
		public static void  c(MLN input, pD http)
		{
			// set timeout
			http.Po((int)MxE.c(input.OL("timeout")));
			
			http.Pw(input.OL("user"));
			http.z(input.OL("password"));
			http.M("dummy");
			
			// Log HTTP request/responses
			if (!MGL.Tg(input.OL("logfile")))
			{
				// Turning this on lets y read TransferredRequest back from the client when it
				// writes the log.
				http.Ps("TransferredRequest=On");
			}

			// Log the http request/responses to a local file
			String recordToFileVal = input.OL("recordtofile");
			if (!MGL.Tg(recordToFileVal))
			{
				http.Ps("RecordToFile=\"" + recordToFileVal + "\"");
			}

			http.Ps("UserAgent=MelmeTro Data Provider Engine - www.melmetro.example");
			
			String authScheme = input.OL("").ToLower();
			if (authScheme.Equals("basic"))
			{
				http.A(0);
			}
			else if (authScheme.Equals("digest"))
			{
				http.A(1);
			}
			else if (authScheme.Equals("proprietary"))
			{
				http.A(2);
			}
			else if (authScheme.Equals("none"))
			{
				http.A(3);
			}
			else if (authScheme.Equals("ntlm"))
			{
				http.A(4);
			}
			else if (authScheme.Equals("negotiate"))
			{
				http.A(5);
			}

				// The Kerberos, firewall and proxy settings below are applied whatever auth scheme
				// was chosen.
				String kerberosSPN = input.OL("kerberosspn");
				if (!MGL.Tg(kerberosSPN))
				{
					http.Ps("KerberosSPN=\"" + kerberosSPN + "\"");
				}

				String firewallServer = input.OL("firewall_server");
				if (!MGL.Tg(firewallServer))
				{
					http.o();
					http.n(input.OL("firewall_server"));
					http.q((int)MxE.c(input.OL("firewall_port")));
					http.v(input.OL("firewall_user"));
					http.o(input.OL("firewall_password"));
					
					// the firewall type
					String firewallType = input.OL("firewall_type").ToLower();
					// tunnel maps to 1, socks4 to 2 and socks5 to 3; any other type, such as none,
					// sets no type.
					if (firewallType.Equals("tunnel"))
					{
						http.G(1);
					}
					else if (firewallType.Equals("socks4"))
					{
						http.G(2);
					}
					else if (firewallType.Equals("socks5"))
					{
						http.G(3);
					}
				}

				String proxyServer = input.OL("proxy_server");
				if (!MGL.Tg(proxyServer))
				{
					http.r();
					http.PM(input.OL("proxy_server"));
					http.Pf((int)MxE.c(input.OL("proxy_port")));

					http.Pi(input.OL("proxy_user"));
					http.Py(input.OL("proxy_password"));

					http.PG(0);
					
					// the proxy scheme
					String proxyAuthScheme = "";
					if (!MGL.Tg(input.OL("")))
					{
						proxyAuthScheme = input.OL("").ToLower();
					}
					if (proxyAuthScheme.Equals("basic"))
					{
						http.PA(0);
					}
					else if (proxyAuthScheme.Equals("digest"))
					{
						http.PA(1);
					}
					else if (proxyAuthScheme.Equals("proprietary"))
					{
						http.PA(2);
					}
					else if (proxyAuthScheme.Equals("none"))
					{
						http.PA(3);
					}
					else if (proxyAuthScheme.Equals("ntlm"))
					{
						http.PA(4);
					}

					else if (proxyAuthScheme.Equals("negotiate"))
					{
						http.PA(5);
					}
				}
		}

		// Endpoint URL for the operation
		public static String x(String server, String operation)
		{
			String str;
			if (operation.Equals(MbM.A))
			{
				str = server + ":8091" + "/pools/default/buckets";
			}
			else if(operation.Equals(MbM.u))
			{
				str = server + ":8093" + "/query";
			}
			else
			{
				str = "";
			}
			return str;
		}

		/// <summary>
		/// Guesses a column type from '|'-separated sample values. Each candidate type stays
		/// possible until a value fails it, and a weaker type is only tested once the stronger ones
		/// failed for that value. For "1|2.5", "1" passes integer; "2.5" fails integer but passes
		/// double, so the result is "double". A value that fits no type returns "string" at once.
		/// Empty input or detectTypes false returns "String".
		/// </summary>
		public static String o(String values, bool detectTypes)
		{
			if ((MGL.Tg(values)) || (!detectTypes))
			{
				return "String";
			}
			int isI;
			double d;
			bool isB;
			DateTime dt;
			bool isInt = true;
			bool isDouble = true;
			bool isBool = true;
			bool isDateTime = true;
			if (MGL.h(values, true, '|').Length == 0)
			{
				return "string";
			}
			foreach (String str in MGL.h(values, true, '|'))
			{
				isInt &= int.TryParse(str, out isI);
				if (!isInt) {
					isDouble &= double.TryParse(str, out d);
				}
				if ((!isInt) && (!isDouble)) {
					isBool &= bool.TryParse(str, out isB);
				}
				if ((!isInt) && (!isDouble) && (!isBool)) {
					isDateTime &= DateTime.TryParse(str, out dt);
				}
				if ((!isInt) && (!isDouble) && (!isBool) && (!isDateTime)) {
					return "string";
				}
			}
			if (isInt) {
				return "integer";
			}
			if (isDouble) {
				return "double";
			}
			if (isBool) {
				return "boolean";
			}
			if (isDateTime) {
				return "datetime";
			}
			return "String";
		}

		/// <summary>
		/// Columns and clause go in verbatim; only the table name is escaped. For a`b, *, "WHERE
		/// x=1" and 10 this gives SELECT * FROM `a``b` WHERE x=1 LIMIT 10.
		/// </summary>
		public static String n(String tableName, String columns, String clause, int limit)
		{
			String escapedTableName = tableName == null ? tableName : tableName.Replace("`", "``");
			String str = "SELECT " + columns + " FROM `" + escapedTableName + "` " + clause + " LIMIT " + limit;

			return str;
		}

		/// <summary>
		/// Replaces the columns of array elements with one aggregate name[] column. Names are
		/// gathered into removed and added first, and the list is changed only after the scan, so
		/// the loop reads a stable snapshot.
		/// </summary>
		private static void CollapseArrays(MbW columns)
		{
			Myt<String> removed = new Myt<String>();
			Myt<String> added = new Myt<String>();
			String[] names = columns.r();
			foreach (String name in names)
			{
				String baseName = name.Replace("[]", "");
				if (!name.Equals(baseName))
				{
					if (columns.e(baseName) > -1) {
						removed.Add(baseName);
					}
					if ((columns.e(name) < 0) && (!added.Contains(name))) {
						added.Add(name);
					}
				}
				else
				{
					baseName = MGL.n(name, ".[\\d]+.[\\S]*", "");
					if (!name.Equals(baseName))
					{
						removed.Add(name);
						if ((columns.e(MGL.n(name, ".[\\d]+.", ".")) > -1) && (removed.IndexOf(MGL.n(name, ".[\\d]+.", ".")) < 0)) {
							removed.Add(MGL.n(name, ".[\\d]+.", "."));
						}
						if (!added.Contains(baseName + "[]")) {
							added.Add(baseName + "[]");
						}
						if ((columns.e(baseName) > -1) && (removed.IndexOf(baseName) < 0)) {
							removed.Add(baseName);
						}
					}
				}
			}
			// i becomes the lowest position of any column to be removed, found before removal
			// starts; the new names are placed there, or appended when i has passed the end of the
			// shrunken list.
			int i = columns.y();
			foreach (String name in removed)
			{
				int j = columns.e(name);
				if ((j > -1) && (j < i)) {
					i = j;
				}
			}
			// Each index is looked up again because every RemoveAt shifts the later columns.
			foreach (String name in removed)
			{
				int index = columns.e(name);
				if ((index > -1) && (index < columns.y())) {
					columns.RemoveAt(index);
				}
			}
			foreach (String name in added)
			{
				if (i < columns.y()) {
					columns.l(i, new NameValuePair(name, name));
				} else {
					columns.x(new NameValuePair(name, name));
				}
			}
		}

		/// <summary>
		/// Replaces dotted object paths with one aggregate column named after the part MyN.F takes
		/// up to the first dot plus [], and drops a plain column of that prefix. The removal and
		/// insertion steps follow the same position rules as CollapseArrays.
		/// </summary>
		private static void CollapseObjects(MbW columns)
		{
			Myt<String> removed = new Myt<String>();
			Myt<String> added = new Myt<String>();
			String[] names = columns.r();
			int i;
			for (i = 0; i < names.Length; i++)
			{
				String str = names[i];
				if (str.IndexOf(".") > -1)
				{
					String str1 = MyN.F(str, 0, str.IndexOf("."));
					if (!str.Equals(str1))
					{
						removed.Add(str);
						if (!added.Contains(str1 + "[]")) {
							added.Add(str1 + "[]");
						}
						if ((columns.e(str1) > -1) && (removed.IndexOf(str1) < 0)) {
							removed.Add(str1);
						}
					}
				}
			}
			int j;
			int k = columns.y();
			foreach (String name in removed)
			{
				j = columns.e(name);
				if ((j > -1) && (j < k)) {
					k = j;
				}
			}
			foreach (String name in removed)
			{
				j = columns.e(name);
				if ((j > -1) && (j < columns.y())) {
					columns.RemoveAt(j);
				}
			}
			foreach (String name in added)
			{
				if (k < columns.y()) {
					columns.l(k, new NameValuePair(name, name));
				} else {
					columns.x(new NameValuePair(name, name));
				}
			}
		}

		/// <summary>
		/// Drops element columns whose index, read by MGL.Tk from the segment after the first dot
		/// of the trimmed part, is maxCount or more; lower indexes stay flattened.
		/// </summary>
		private static void RemoveArrayElements(MbW columns, int maxCount)
		{
			Myt<String> removed = new Myt<String>();
			string[] names = columns.r();
			foreach (String name in names)
			{
				String str = MGL.n(name, ".[\\d]+.[\\S]*", "");
				if (!(name.Equals(str)))
				{
					String rest = MyN.s(name, MGL.n(name, ".[\\d]+.[\\S]*", "").Length);
					int j = rest.IndexOf(".") + 1;
					rest = MyN.s(rest, j);
					int k = rest.IndexOf(".");
					int m = MGL.Tk(MyN.F(rest, 0, k));
					if (m >= maxCount) {
						removed.Add(name);
					}
				}
			}
			foreach (String name in removed)
			{
				int i = columns.e(name);
				if ((i > -1) && (i < columns.y())) {
					columns.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Reshapes the column list by the FlattenArrays and FlattenObjects inputs, then emits one
		/// schema row per column. A FlattenArrays value below 1 collapses arrays into aggregates,
		/// and a higher value keeps that many elements. Each row also goes into the returned list.
		/// </summary>
		public static Myo<MIt> n(MLN input, MbW columns, bool skipIdColumn)
		{
			if (MGL.I(input.OL("FlattenArrays"), 0) < 1) {
				MbM.CollapseArrays(columns);
			} else {
				MbM.RemoveArrayElements(columns, MGL.Tk(input.OL("FlattenArrays")));
			}
			if (!MGL.b(input.OL("FlattenObjects"), true)) {
				MbM.CollapseObjects(columns);
			}
			Myo<MIt> result = new Myo<MIt>();
			Myo<String> leafNames = new Myo<String>();
			String tableName = input.OL("tablename");
			bool getDataTypes = MGL.b(input.OL("getdatatypes"), true);
			bool idColumnCopied = false;

			string[] names = columns.r();

			foreach (String name in names)
			{
				MIt column = input.OO();
				column.fH(true);
				String strColumnName = name.Replace("[]", "");

				String leafName = strColumnName.IndexOf(".") > -1 ? MyN.s(strColumnName, strColumnName.LastIndexOf(".") + 1) : strColumnName;
				// A repeated leaf name gets the count of all earlier leaves as suffix: for a.city,
				// b.name, c.city the third alias is city2.
				String strDefAlias = leafNames.IndexOf(leafName) > -1 ? leafName + leafNames.l() : leafName;
				leafNames.Add(leafName);
				// Dots become underscores in ColumnName, so address.city is reported as
				// address_city; the n(String) overload turns that back into a quoted path.
				strColumnName = strColumnName.Replace(".", "_");

				bool isAggregate = name.IndexOf("[]") > -1;

				input.OQ().fH(false);
				input.OQ().Yi("*");
				input.OQ().fH(true);
				input.OQ().Yi("*");
				input.kV("ColumnName", strColumnName);
				input.kV("TableName", tableName);
				input.kV("IsKey", MyN.K(name, "id") + "");
				input.kV("SystemDataType", MbM.o(columns.l(name).s(), getDataTypes));

				input.kV("IsReadOnly", MyN.K(name, "id") + "");

				input.kV("Description", "The " + strColumnName + " field of the " + tableName + " database.");
				input.kV("other:IsAggregate", isAggregate + "");
				input.kV("other:LeafName", leafName);
				input.kV("other:DefaultAlias", strDefAlias);

				input.kV("@isschema", "true");

				MGL.z(input.OQ(), column, true);
				result.Add(column);

				input.OY();

				// Records that a column named id, in any case, was emitted, so no synthetic id
				// column is added after the loop.
				if ((idColumnCopied) || (!strColumnName.ToLower().Equals("id"))) {
					continue;
				}
				idColumnCopied = true;
			}

			// Adds a string id key column unless one was already emitted or the caller asked to
			// skip it.
			if ((!idColumnCopied) && (!skipIdColumn))
			{
				MIt column = input.OO();
				column.fH(true);
				input.OQ().fH(false);
				input.OQ().Yi("*");
				input.OQ().fH(true);
				input.OQ().Yi("*");
				input.kV("ColumnName", "id");
				input.kV("TableName", tableName);
				input.kV("IsKey", "true");
				input.kV("SystemDataType", "string");
				input.kV("IsReadOnly", "true");
				input.kV("Description", "The id (primary key) of the " + tableName + " database.");
				input.kV("other:IsAggregate", "False");
				input.kV("other:LeafName", "id");
				input.kV("other:DefaultAlias", "id");
				input.kV("@isschema", "true");

				MGL.z(input.OQ(), column, true);
				result.Add(column);

				input.OY();
			}
			return result;
		}

		/// <summary>
		/// Splits on underscores: address_city becomes `address`.`city`; * is returned unchanged.
		/// </summary>
		public static String n(String name)
		{
			if (name.Equals("*"))
			{
				return name;
			}
			name = "`" + name.Replace("_", "`.`") + "`";

			return name;
		}

		/// <summary>
		/// Splits on dots: a.b becomes `a`.`b`; * is returned unchanged.
		/// </summary>
		public static String I(String name)
		{
			if (name.Equals("*"))
			{
				return name;
			}
			name = "`" + name.Replace(".", "`.`") + "`";

			return name;
		}

		/// <summary>
		/// Returns the first index that matches exactly (unless skipExactMatch) or by MyN.K, else
		/// -1; a null array gives -1.
		/// </summary>
		public static int d(String[] names, String name, bool skipExactMatch)
		{
			if (names != null)
			{
				for (int i = 0; i < names.Length; i++) {
					if ((!skipExactMatch) && (name.Equals(names[i]))) {
						return i;
					}
					if (MyN.K(name, names[i])) {
						return i;
					}
				}
			}
			return -1;
		}

		public static int W(Myo<MIt> columns, String name)
		{
			if (columns != null)
			{
				for (int i = 0; i < columns.l(); i++) {
					if (MyN.K(name, columns.l(i).YN("ColumnName"))) {
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// True when the attribute text has no [ or {, or when MGL.Tg holds for it; an MSt error
		/// about several values gives false, and any other MSt is rethrown.
		/// </summary>
		public static bool n(MIt column, String attribute)
		{
			try
			{
				String str = column.YN(attribute);
				if (MGL.Tg(str)) {
					return true;
				}
				return (str.IndexOf("[") < 0) && (str.IndexOf("{") < 0);
			}
			catch (MSt error)
			{
				if (error.s().IndexOf("More than one value is available for the attribute") > -1) {
					return false;
				}
				throw error;
			}
		}

		/// <summary>
		/// Collects the names of the column's attributes that begin with prefix as cut by MyN.F to
		/// Length - 1 characters.
		/// </summary>
		public static Object[] I(MIt column, String prefix)
		{
			MyM matches = new MyM();
			String[] arrayOfString = column.YX("*");
			foreach (Object str1 in arrayOfString) {
				if (str1.ToString().IndexOf(MyN.F(prefix, 0, (prefix.Length - 1))) == 0) {
					matches.Add(str1.ToString());
				}
			}
			return matches.ToArray();
		}

		private static String HideCredentials(String headers)
		{
			if (headers == null)
			{
				return headers;
			}
			// Case-insensitive and per line, so "Authorization: Basic abc" becomes "Authorization:
			// ***"; Proxy-Authorization and Cookie lines are masked the same way, and the header
			// name keeps its original case.
			return Regex.Replace(headers, "(?im)^((?:proxy-)?authorization|cookie)[ \\t]*:[^\\r\\n]*", "$1: ***");
		}

		/// <summary>
		/// Writes the request with masked headers at level 2, then the response. Any exception is
		/// swallowed so that a logging failure cannot break the operation.
		/// </summary>
		public static void y(MLN input, pD http)
		{
			try
			{
				String logFile = input.OL("logfile");
				if (!MGL.Tg(logFile))
				{
					MEy.n(logFile).s(2, "\r\nRequest:" + MbM.HideCredentials(http.Ps("SentHeaders")) + "\r\n" + http.Ps("TransferredRequest"));
					MEy.n(logFile).s(2, "\r\nResponse:" + http.P() + "\r\n" + MGL.wh(http.q()));
				}
			}
			catch (Exception) {}
		}

		public static void G(MLN input, Exception error)
		{
			try
			{
				String logFile = input.OL("logfile");
				if (!MGL.Tg(logFile))
				{
					MEy.n(logFile).s(3, "\r\nError returned:" + error.Message);
				}
			}
			catch (Exception) {}
		}

		public static void I(MLN input, pD http, Exception error)
		{
			y(input, http);
			G(input, error);
		}

		/// <summary>
		/// These listener callbacks have empty bodies; only E below reacts to client events.
		/// </summary>
		public void SD(int code, String text){}

		public void X(String name, int code, String text){}

		public void SE(int code, String text){ }

		public void Qg(int code){ }

		public void Sp(int code, String text){ }

		public void SB(String name, String value){ }

		public void ST(String text, bool[] flags){ }

		public void D(Byte[] data, String name, String value, String text, bool[] flags){ }

		public void Qu(String text){ }

		public void V(String name, String value, String text, String type, String extra, bool flag){ }

		public void QL(int code){ }

		public void i(String text, int code, String detail)
		{}

		/// <summary>
		/// Only kind 1 is handled: the bytes go to responseBuffer, and chf gets responseBuffer.v().
		/// An MSt from this step is kept in lastError instead of being thrown from inside the
		/// callback.
		/// </summary>
		public void E(int kind, long position, int count, byte[] data)
		{
			if (kind == 1) {
				try
				{
					responseBuffer.j(data);

					chf.v(responseBuffer.v());
				}
				catch (MSt error) {
					lastError = error;
				}
			}
		}

		public void r(Object listener)
		{
			// The listener must be a py, or the cast throws; MbM derives from py, so subclasses
			// pass this.
			this.l = new pD((py)listener);
		}

		private MEN responseBuffer = new MEN();
		private MSt lastError = null;
	}
}
