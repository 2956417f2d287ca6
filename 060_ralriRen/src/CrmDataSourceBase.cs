using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace ralriRen
{
	/// <summary>
	/// Base class for DynamicsCRM-based DataSources.
	/// </summary>
	class CrmDataSourceBase : HP
	{
		
		/// <summary>
		/// The DateTime format includes millisecond accuracy.
		/// </summary>
		protected internal static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";

		/// <summary>
		/// Use for Create Express connection.
		/// </summary>
		protected internal static string UrlInput = "<input name='url'            desc='Url to the Organization root or the Odata services file. For example, http://MySite/MyOrganiztion/XRMServices/2011/OrganizationData.svc.' required='true' source='mscrm2_url' />";

		/// <summary>
		/// Use for Create Express connection.
		/// </summary>
		protected internal static string DeviceCredentialLocationInput = "<input name='devicecredentiallocation'       desc='The file path which is stored device name and device password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />";

		/// <summary>
		/// Use for Create Express connection.
		/// </summary>
		protected internal static string DeviceCredentialPasswordInput = "<input name='devicecredentialPassword'       desc='The password to encrypt device password. If the password is empty, the device password is not encrypted. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />";

		/// <summary>
		/// Use for Create Express connection.
		/// </summary>
		protected internal static string CommonInputs = "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='logfile'        desc='Specifies a file where the request and response is logged. Caution: The logfile can grow large. Use sparingly.'/><input name='verbosity'      desc='An integer describing the level of logging detail to use.'/><input name='charset'        desc='The character set if you want to explicitly set the character encoding when reading data. For example, UTF-8.' default='UTF-8'/><input name='crmversion'     desc='The version of CRM which connection use for. Accepted entries are: [CRM Online,CRM 2011,CRM 2011IFD,CRM 4.0,CRM 4.0IFD,CRM2013]' /><input name='usev4service'   desc='Set this attribute to use v4 service if crm version is CRM 2011.' values='true, false' /><input name='organizationname'           desc='organizationname' />";

		/// <summary>
		/// Use for Create Express connection.
		/// </summary>
		protected internal static string DeviceInputs = "<input name='devicename'     desc='The user-defined Windows Live Services Device ID. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.'/><input name='devicepassword' desc='The user-defined Windows Live Services Device Password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.'/>";

		/// <summary>
		/// Use for Create Express connection.
		/// </summary>
		protected internal static string ExpressConnectionInputs = CommonInputs + DeviceInputs + DeviceCredentialLocationInput + UrlInput + "<input name='stsaddress'     desc='Url to security token service end point. The Dynamics CRM Online with windows live id authentication is https://login.live.com/extSTS.srf, and the Dynamics CRM Online with office 365 authentication is https://login.microsoftonline.com/RST2.srf'/><input name='user'           desc='Username to log in with.' source='mscrm2_user' /><input name='password'       desc='Password to log in with.' source='mscrm2_password' /><input name='authscheme'     desc='authscheme'/>";

		/// <summary>
		/// Use for Add DataSource.
		/// </summary>
		protected internal static string AddDataSourceInputs = CommonInputs + "<input name='securitydata'               desc='securitydata' /><input name='assertionid'                desc='assertionid' /><input name='crmticket'                  desc='crmticket' /><input name='callerid'                   desc='Set this attribute to impersonate a User'/><input name='user'                       desc='Username to log in with.' source='mscrm2_user' /><input name='password'                   desc='Password to log in with.' source='mscrm2_password' />";

		/// <summary>
		/// Use for Add DataSource.
		/// </summary>
		protected internal static string EntityOutputs = "<output name=entityset        desc='The entity set that contains the entity.' /><output name=key              desc='The id field of the table.' /><output name=logicalname#     desc='A list of logical name of properties for the entity.' /><output name=schemaname#      desc='A list of schema name of properties for the entity.' /><output name=type#            desc='The type of property. In the same order as name#' /><output name=description#     desc='The description of property. In the same order as name#' /><output name=readonly#        desc='Whether the property is readonly. In the same order as name#' /><output name=precision#       desc='The precision of property if the property is the numeric type. In the same order as name#' /><output name=scale#           desc='The scale of property if the property is the numeric type. In the same order as name#' /><output name=size#            desc='The size of property. In the same order as name#' /><output name=values#          desc='The name value mapping for the property. In the same order as name#' />";

		/// <summary>
		/// Use for Restrict DataSource.
		/// </summary>
		protected internal static string OrganizationOutputs = "<output name=*                         desc='Organziation may be returned with many values.' />";

		/// <summary>
		/// The page size of query.
		/// </summary>
		protected internal static int PageSize = 50;

		public static int b = 0, Q = 38, W = 60, cjb = 120, m = 1, cjc = 20, F = 1;


		/// <summary>
		/// Check the parser error of xml reader.
		/// </summary>
		/// <param name="exceptionName">The name of the exception raised if an error occurred.</param>
		protected internal void CheckParseError(string exceptionName)
		{
			// This throws only when a handler has recorded a non-empty parseError.
			bool noError = BYn.kj(parseError);
			if (!noError)
			{
				throw Bni.i(exceptionName, parseError);
			}
		}


		/// <summary>
		/// Assign a login access point object according to authscheme. 
		/// </summary>
		/// <param name="settings">The settings.</param>
		protected internal void InitializeAccessPoint(BuM settings)
		{
			accessPoint = settings.Ya();
			BYn.CG(settings.Yu(), accessPoint, false);

			// An unset authscheme defaults to basic. The version branches below may overwrite this
			// value.
			bool skip = !BYn.kj(settings.bQ(InputNames.B));
			if (!skip)
			{
				accessPoint.NV("authscheme", "basic");
			}
			else
			{
				accessPoint.NV("authscheme", settings.bQ(InputNames.B));
			}

			skip = BYn.kj(settings.bQ(InputNames.K));
			if (!skip)
			{
				charset = settings.bQ(InputNames.K);
			}

			string crmVersion = settings.bQ(InputNames.G);
			// These three versions force basic and build the host from the url setting alone.
			skip = !crmVersion.Equals(InputNames.mv) && !crmVersion.Equals(InputNames.mx) && !crmVersion.Equals(InputNames.mW);
			if (!skip)
			{
				accessPoint.NV("authscheme", "basic");
				host = Bxn.U(null, settings.bQ(InputNames.m));
			}
			else
			{
				// These versions force basic and build the host from both the url and the InputNames.h
				// setting.
				skip = !crmVersion.Equals(InputNames.WZ) && !crmVersion.Equals(InputNames.mA);
				if (!skip)
				{
					accessPoint.NV("authscheme", "basic");
					host = Bxn.U(Bxn.k(settings.bQ(InputNames.m), settings.bQ(InputNames.h)), settings.bQ(InputNames.m));
				}
				else
				{
					// This is the only version that keeps a configured authscheme; every other
					// version forces basic.
					skip = !crmVersion.Equals(InputNames.Wd);
					if (!skip)
					{
						skip = !BYn.kj(settings.bQ(InputNames.B));
						if (!skip)
						{
							accessPoint.NV("authscheme", "basic");
						}
						else
						{
							accessPoint.NV("authscheme", settings.bQ(InputNames.B));
						}
						host = Bxn.U(null, settings.bQ(InputNames.m));
					}
					else
					{
						skip = !crmVersion.Equals(InputNames.WP);
						if (!skip)
						{
							accessPoint.NV("authscheme", "basic");
							host = Bxn.U(null, settings.bQ(InputNames.m));
						}
						else
						{
							skip = !crmVersion.Equals(InputNames.WK);
							if (!skip)
							{
								accessPoint.NV("authscheme", "basic");
								// Form authentication is flagged only for this version and the
								// next one.
								isFormAuthentication = true;
								host = Bxn.U(Bxn.k(settings.bQ(InputNames.m), settings.bQ(InputNames.h)), settings.bQ(InputNames.m));
							}
							else
							{
								skip = !crmVersion.Equals(InputNames.mm);
								if (!skip)
								{
									accessPoint.NV("authscheme", "basic");
									isFormAuthentication = true;
									host = Bxn.U(Bxn.k(settings.bQ(InputNames.m), settings.bQ(InputNames.h)), settings.bQ(InputNames.m));
								}
								else
								{
									// Any version not matched above is rejected here, before a
									// host is set.
									throw Bni.i("CoreException", "Set the '{0}' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.", InputNames.G);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Create the order by string.
		/// </summary>
		/// <param name="settings">The settings.</param>
		/// <param name="format">The format of one order by item, taking the field and the direction.</param>
		/// <returns>Order by string.</returns>
		protected internal static string BuildOrderBy(BuM settings, string format)
		{
			string result = "";
			string orderBy = settings.bQ(InputNames.xL);
			bool skip = BYn.kj(orderBy);
			if (!skip)
			{
				// Each comma-separated item must split into exactly "field direction". For
				// example, "name asc,createdon DESC" applies format twice, with Ascending and then
				// Descending. The direction is case-insensitive. An empty setting returns "".
				string[] items = BYn.SO(orderBy, ",");
				for (int index = 0; index < items.Length; index++)
				{
					string[] parts = BYn.SO(items[index], " ");
					// An item without a direction, or with extra parts, is rejected.
					skip = parts.Length == 2;
					if (!skip)
					{
						throw Bni.i("CoreException", "Invalid ordertype format.");
					}
					skip = !parts[1].ToLower().Equals("asc");
					if (!skip)
					{
						result += string.Format(format, parts[0], "Ascending");
					}
					else
					{
						skip = !parts[1].ToLower().Equals("desc");
						if (!skip)
						{
							result += string.Format(format, parts[0], "Descending");
						}
						else
						{
							throw Bni.i("CoreException", "The order by string is invalid.");
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Create value of entity reference type.
		/// </summary>
		/// <param name="settings">The input settings.</param>
		/// <param name="field">The name of field.</param>
		/// <param name="names">The list of property names.</param>
		/// <param name="values">The list of property values.</param>
		/// <param name="type">The logical name.</param>
		/// <returns>The logical name and uniqueid.</returns>
		protected internal static string[] GetReferenceValues(BuM settings, string field, BVw names, BVw values, string type)
		{
			// This defaults currentType to InputNames.xu.
			string[] result = GetReferenceValues(settings, field, names, values, type, InputNames.xu);
			return result;
		}
		
		/// <summary>
		/// Create value of entity reference type.
		/// </summary>
		/// <param name="settings">The input settings.</param>
		/// <param name="field">The name of field.</param>
		/// <param name="names">The list of property names.</param>
		/// <param name="values">The list of property values.</param>
		/// <param name="type">The logical name.</param>
		/// <param name="currentType">Current type.</param>
		/// <returns>The logical name and uniqueid.</returns>
		protected internal static string[] GetReferenceValues(BuM settings, string field, BVw names, BVw values, string type, string currentType)
		{
			string[] result = new string[2];
			int index = 0;
			// Owner and customer require both the logical name and the id and throw if either is
			// missing; lookup tolerates either being absent and leaves that slot null.
			bool skip = !type.Equals("owner") && !type.Equals("lookup") && !type.Equals("customer");
			if (!skip)
			{
				index = names.IndexOf(field + InputNames.Wh);
				skip = index == -1;
				if (!skip)
				{
					// The value's position is cast to int and resolved through settings.mr with
					// currentType.
					result[0] = settings.mr(currentType, (int)values.n(index));
					// Consumed names are blanked so later IndexOf searches no longer match them.
					names.w(index, "");
				}
				else
				{
					skip = !type.Equals("owner") && !type.Equals("customer");
					if (!skip)
					{
						throw Bni.i("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", field);
					}
				}
				index = names.IndexOf(field + InputNames.WO);
				skip = index == -1;
				if (!skip)
				{
					result[1] = settings.mr(currentType, (int)values.n(index));
					names.w(index, "");
				}
				else
				{
					skip = !type.Equals("owner") && !type.Equals("customer");
					if (!skip)
					{
						throw Bni.i("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", field);
					}
				}
				// This companion entry is only blanked, not returned.
				index = names.IndexOf(field + InputNames.Wf);
				skip = index == -1;
				if (!skip)
				{
					names.w(index, "");
				}
			}
			else
			{
				// For partylist and calendarrules every part is optional. Any other type returns
				// two nulls and leaves names untouched.
				skip = !type.Equals("partylist") && !type.Equals("calendarrules");
				if (!skip) {
					index = names.IndexOf(field + InputNames.Wi);
					skip = index == -1;
					if (!skip)
					{
						result[0] = settings.mr(currentType, (int)values.n(index));
						names.w(index, "");
					}
					index = names.IndexOf(field + InputNames.WY);
					skip = index == -1;
					if (!skip)
					{
						result[1] = settings.mr(currentType, (int)values.n(index));
						names.w(index, "");
					}
					index = names.IndexOf(field + InputNames.Wj);
					skip = index == -1;
					if (!skip)
					{
						names.w(index, "");
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Create Express connection.
		/// </summary>
		/// <param name="path">The path of connection file.</param>
		protected internal void CreateExpressConnection(string path)
		{
			// The connection is configured before f(path) and disposed right after, so it is never
			// reused.
			expressConnection = new Hx();
			expressConnection.q(this);

			// Avoid returning schema information or paging cookie in Create Express connection.
			expressConnection.B(false);
			expressConnection.P(false);
			expressConnection.o("CacheContent=false");
			expressConnection.o("CheckPendingException=false");

			expressConnection.f(path);
			expressConnection.Dispose();
		}

		/// <summary>
		/// Register a device with the Windows Live login service.
		/// </summary>
		/// <param name="transport">The transport.</param>
		/// <param name="credentials">The credential setting.</param>
		/// <param name="user">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>The response of the request.</returns>
		protected internal string AddDevice(BTA transport, Bxi credentials, string user, string password)
		{
			string clientName, request, response;
			// A new GUID is used as the client name on every call, so each call registers a
			// distinct client.
			System.Guid id = System.Guid.NewGuid();
			clientName = id.ToString();
			request = "<DeviceAddRequest>" +
						"  <ClientInfo name=\"" + clientName + "\" version=\"1.0\"/>" +
						"  <Authentication>" +
						"   <Membername>11" + SecurityElement.Escape(user) + "</Membername>" +
						"   <Password>" + SecurityElement.Escape(password) + "</Password>" +
						"  </Authentication>" +
						"</DeviceAddRequest>";
			response = PostXml(transport, credentials, "https://login.live.com/ppsecure/DeviceAddCredential.srf", request);
			return response;
		}

		/// <summary>
		/// Store connection parameters.
		/// </summary>
		/// <param name="store">The connection file store.</param>
		/// <param name="settings">The parameters.</param>
		/// <param name="user">The user for connection.</param>
		/// <param name="password">The password for connection.</param>
		/// <param name="url">The url for CRM.</param>
		/// <param name="requestUser">The user for send request.</param>
		/// <param name="requestPassword">The password for send request.</param>
		/// <param name="deviceName">The device name of Windows Live ID</param>
		/// <param name="devicePassword">The device password of Windows Live ID</param>
		/// <param name="organizationName">The organizationname parameter of connection.</param>
		/// <param name="timeout">The timeoutmsc parameter of connection.</param>
		/// <param name="retries">The retriesonerror parameter of connection.</param>
		/// <param name="packetizedDelay">The packerizeddelay parameter of connection.</param>
		/// <param name="sslCert">The sslcert parameter of connection.</param>
		internal static void StoreConnectionParameters(
			BEB store,
			BuM settings,
			string user,
			string password,
			string url,
			string requestUser,
			string requestPassword,
			string deviceName,
			string devicePassword,
			string organizationName,
			int timeout,
			int retries,
			int packetizedDelay,
			string sslCert)
		{
			// With a store, only requestUser and deviceName are passed to it. Without one, every
			// parameter goes into settings, and YG() runs after all values are set.
			bool skip = store == null;
			if (!skip)
			{
				store.q(requestUser, deviceName);
			}
			else
			{
				settings.mu(InputNames.c, user);
				settings.mu(InputNames.xm, password);
				settings.mu(InputNames.Y, url);
				settings.mu(InputNames.Z, requestUser);
				settings.mu(InputNames.xv, requestPassword);
				settings.mu(InputNames.xW, deviceName);
				settings.mu(InputNames.xN, devicePassword);
				settings.mu(InputNames.xA, organizationName);
				// -1 means "not given": that setting is left as it is rather than written.
				skip = timeout == -1;
				if (!skip)
				{
					settings.mu(InputNames.xB, timeout + "");
				}
				skip = retries == -1;
				if (!skip)
				{
					settings.mu(InputNames.xr, retries + "");
				}
				skip = packetizedDelay == -1;
				if (!skip)
				{
					settings.mu(InputNames.xQ, packetizedDelay + "");
				}
				// An empty sslCert leaves any existing setting unchanged.
				skip = BYn.kj(sslCert);
				if (!skip)
				{
					settings.mu(InputNames.xh, sslCert);
				}
				settings.YG();
			}
		}

		/// <summary>
		/// Parse the error message from the xmldata.
		/// </summary>
		/// <param name="xml">The xml string.</param>
		/// <returns>The error message.</returns>
		protected internal static string ParseErrorMessage(string xml)
		{
			Hx parser;
			string message;
			try
			{
				parser = new Hx();
				parser.o("ResolveXPathOnSet=true");
				parser.f(xml);
				// The path uses unprefixed names, so a fault in any namespace prefix matches. With
				// no fault text the whole xml is returned, and any exception yields an empty
				// string, which PostXml treats as "use the raw response".
				bool skip = !parser.A("/Envelope/Body/Fault/Reason/Text");
				if (!skip)
				{
					parser.e("/Envelope/Body/Fault/Reason/Text");
					message = "Server reported error: " + parser.A();
				}
				else
				{
					message = xml;
				}
			}
			catch (System.Exception)
			{
				message = "";
			}
			return message;
		}
		
		/// <summary>
		/// Post xml to the CRM.
		/// </summary>
		/// <param name="transport">The transport.</param>
		/// <param name="credentials">The credentail information.</param>
		/// <param name="url">The target url.</param>
		/// <param name="content">The xml content.</param>
		/// <returns>The result xml.</returns>
		protected internal static string PostXml(BTA transport, Bxi credentials, string url, string content)
		{
			string result = PostXml(transport, credentials, url, content, null);
			return result;
		}
		
		/// <summary>
		/// Post xml to the CRM.
		/// </summary>
		/// <param name="transport">The transport.</param>
		/// <param name="credentials">The credentail information.</param>
		/// <param name="url">The target url.</param>
		/// <param name="content">The xml content.</param>
		/// <param name="contentType">The content type. default value is null</param>
		/// <returns>The result xml.</returns>
		protected internal static string PostXml(BTA transport, Bxi credentials, string url, string content, string contentType)
		{
			string response = "";
			string logFile = transport.tY(InputNames.xK);
			int verbosity = BYn.T(transport.tY(InputNames.xZ), 0);
			string message;
			// The request is logged only when a log file is set, no credentials object is given
			// and verbosity is 3 or more.
			bool skip = BYn.kj(logFile) || !(null == credentials);
			if (!skip)
			{
				skip = verbosity < 3;
				if (!skip)
				{
					message = "Post Envelope [Request]{0}";
					BYB.d(logFile).q(3, BYn.SJ(message, content));
				}
			}

			Bri request = new Bri(transport);
			try
			{
				// Below verbosity 4 the request gets i(0); at 4 and above it is left at its
				// default.
				skip = BYn.T(transport.tY("verbosity"), 0) >= 4;
				if (!skip)
				{
					request.i(0);
				}
				request.g(content);
				request.x("utf-8");
				// An empty content type falls back to application/soap+xml. Any other value is
				// sent as given.
				skip = !BYn.kj(contentType);
				if (!skip)
				{
					request.R("application/soap+xml");
				}
				else
				{
					request.R(contentType);
				}
				response = request.q(url);
			}
			catch (System.Exception ex)
			{
				// On failure the body of the error response is read. When credentials are present
				// it passes through credentials.q before the fault text is parsed.
				response = request.v();
				skip = BYn.kj(response);
				if (!skip)
				{
					skip = credentials == null;
					if (!skip)
					{
						response = credentials.q(response);
					}

					// Parse the error message.
					string errorMessage = ParseErrorMessage(response);
					// If no fault text could be extracted (empty result), the raw response becomes
					// the exception message.
					skip = !BYn.kj(errorMessage);
					if (!skip)
					{
						errorMessage = response;
					}

					// Log the error information
					skip = BYn.kj(logFile);
					if (!skip)
					{
						skip = verbosity < 3;
						if (!skip)
						{
							string errorFormat = "Post Envelope [Response Error]{0}";
							BYB.d(logFile).q(3, BYn.SJ(errorFormat, response));
						}
					}

					// The request is released with c() before each throw and on success, so no
					// path leaves it open.
					request.c();
					throw Bni.i("CoreException", errorMessage);
				}
				// With no response body, the exception's own text is the message.
				request.c();
				throw Bni.i("CoreException", BYn.On(ex));
			}
			// The response bytes are decoded with the transport's charset setting.
			response = BYn.Sw(request.o(), transport.tY(InputNames.K));
			request.c();
			string result;
			result = response;
			return result;
		}

		/// <summary>
		/// Compute the current time and a time a fixed span later, both formatted.
		/// </summary>
		/// <returns>The start time and the end time.</returns>
		protected internal static string[] GetTimestamps()
		{
			string[] result = new string[2];
			BYH start = BYH.B();
			// The end time is the start time plus a fixed offset in the units of q(), and both are
			// formatted with DateTimeFormat so the pair stays comparable to the millisecond.
			BYH end = new BYH(start.q() + 3000000000L);
			result[0] = start.xx(DateTimeFormat);
			result[1] = end.xx(DateTimeFormat);
			return result;
		}

		/// <summary>
		/// Assert the value of EntitySet and transfer to lower case.
		/// </summary>
		/// <param name="entitySet">The value of EntitySet.</param>
		/// <returns>The value of EntitySet in lower case.</returns>
		protected internal static string CheckEntitySet(string entitySet)
		{
			string result;
			// An empty value throws before lowercasing.
			bool skip = !BYn.kj(entitySet);
			if (!skip)
			{
				throw Bni.i("CoreException", "The EntitySet attribute is null or empty");
			}
			// The lowercasing uses the current culture.
			result = entitySet.ToLower();
			return result;
		}

		/// <summary>
		/// Compute the parent node of current node.
		/// </summary>
		/// <param name="node">The current node.</param>
		/// <param name="separator">The str of parent.</param>
		/// <returns>The parent.</returns>
		protected internal static string GetParent(string node, string separator)
		{
			string result;
			bool skip = node.IndexOf(separator) == -1;
			if (!skip)
			{
				// This returns the text before the first separator; for example, "a.b.c" with "."
				// gives "a". A node without the separator is returned whole.
				result = BEM.M(node, 0, node.IndexOf(separator));
			}
			else
			{
				result = node;
			}
			return result;
		}

		/// <summary>
		/// Assert the connection is edit.
		/// </summary>
		/// <param name="settings">The instance of connection.</param>
		/// <returns>True if the connection is edit otherwise return false.</returns>
		protected internal static bool IsEditConnection(BuM settings)
		{
			// The result is true only when the InputNames.i count is positive; zero or negative counts as
			// a new connection.
			int count = settings.bN(InputNames.i);
			bool result;
			bool skip = count <= 0;
			if (!skip)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Event handler of Raw OData returned data.
		/// </summary>
		/// <param name="data">The returned byte array.</param>
		public void Qb(byte[] data)
		{
			try
			{
				textBuffer.tD(BYn.kE(BYn.Sw(data, charset)));
			}
			catch (System.Exception ex)
			{
				// A decoding failure records only the first error and does not stop the parse;
				// CheckParseError raises it later.
				bool skip = !BYn.kj(parseError);
				if (!skip)
				{
					parseError = BYn.SJ("The XML could not be parsed: {0}", BYn.On(ex));
				}
			}

		}
		
		public void Qt(string text)
		{
		}
		
		/// <summary>
		/// Event handler for the end of an element.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <param name="name">The name.</param>
		/// <param name="uri">The uri.</param>
		/// <param name="flag">The element flag.</param>
		public virtual void p(string prefix, string name, string uri, bool flag)
		{
			try
			{
				currentName = q(name);
				string last = elementPath.ToString();
				// This takes the tail of the path with the length of "/" plus the name. For
				// example, the path "/Envelope/Body" closed with "Body" gives "/Body". If the path
				// is shorter than that, Substring throws and the catch below records the error.
				last = last.Substring(elementPath.g() - currentName.Length - 1);
				bool skip = !last.Equals("/" + currentName);
				if (!skip)
				{
					BEA path = elementPath;
					// This drops the closing element from the path, so it points at the parent
					// again. For example, "/Envelope/Body" has 14 characters, minus 5 for "/Body",
					// which leaves "/Envelope".
					path.H(path.g() - (currentName.Length + 1));
				}
				else
				{
					// Only the first parse error is kept; later errors never overwrite it.
					skip = !BYn.kj(parseError);
					if (!skip)
					{
						parseError = "The XML could not be parsed: The xpath could not be processed.";
					}
				}
			}
			catch (System.Exception ex)
			{
				// As in the other handlers, an existing error message is kept, so the earliest
				// failure is the one reported.
				bool skip = !BYn.kj(parseError);
				if (!skip)
				{
					parseError = BYn.SJ("The XML could not be parsed: {0}", BYn.On(ex));
				}
			}
			// The collected text is cleared at every element end, even after an error, so text
			// never carries over into the next element.
			textBuffer.H(0);
		}
		
		public void QV(string text)
		{
		}
		
		public void WK(int position, string text)
		{
		}
		
		public void WX(string name, string[] values)
		{
		}
		
		public void Qr(string text)
		{
		}
		
		public void Qu(string text)
		{
		}
		
		public void QO(string text)
		{
		}

		public void WS(string name, string text)
		{
		}

		/// <summary>
		/// Event handler for the start of an element.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <param name="name">The name.</param>
		/// <param name="uri">The uri.</param>
		/// <param name="flag">The element flag.</param>
		public virtual void D(string prefix, string name, string uri, bool flag)
		{
			try
			{
				currentName = q(name);
				elementPath.tD("/" + currentName);
			}
			catch (System.Exception ex)
			{
				// A failure here leaves the path unchanged, so the matching end handler will
				// likely report a path mismatch; only the first message survives.
				bool skip = !BYn.kj(parseError);
				if (!skip)
				{
					parseError = BYn.SJ("The XML could not be parsed: {0}", BYn.On(ex));
				}
			}
		}

		/// <summary>
		/// Strip the prefix from a qualified name.
		/// </summary>
		/// <param name="qualifiedName">The qualified name.</param>
		/// <returns>The name.</returns>
		public string q(string qualifiedName)
		{
			// This keeps the text after the first colon; for example, "s:Envelope" gives
			// "Envelope". Names without a colon pass through unchanged.
			int colon = qualifiedName.IndexOf(':');
			string result;
			bool skip = colon <= -1;
			if (!skip)
			{
				result = BEM.f(qualifiedName, colon + 1);
			}
			else
			{
				result = qualifiedName;
			}
			return result;
		}
		
		public void WZ(string name, string text)
		{
		}
		

		
		/// <summary>
		/// The error message.
		/// </summary>
		protected internal string parseError = "";
		
		/// <summary>
		/// The connection created by Create Express.
		/// </summary>
		protected internal Hx expressConnection = null;
		
		/// <summary>
		/// The path of the current element.
		/// </summary>
		protected internal BEA elementPath = new BEA();
		
		/// <summary>
		/// The text collected by the parser.
		/// </summary>
		protected internal BEA textBuffer = new BEA();
		
		/// <summary>
		/// The name of the current element without its prefix.
		/// </summary>
		protected internal string currentName = "";
		
		/// <summary>
		/// The charset.
		/// </summary>
		protected internal string charset = "utf-8";
		
		/// <summary>
		/// The login access point.
		/// </summary>
		protected internal BTA accessPoint = null;
		
		/// <summary>
		/// The host of CRM.
		/// </summary>
		protected internal string host = "";

		/// <summary>
		/// Indicate if the authentication is Form Authentication.
		/// </summary>
		protected internal bool isFormAuthentication = false;
	}

}
