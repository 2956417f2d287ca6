/*
 * Sends OData requests and turns their answers into component output: settings are read through
 * Component.Ip, URLs are built by BuildUrl or checked by ValidateUrl, and all traffic goes through
 * wyZ objects via HttpGet and HttpPost. Replies go to the reader and parser classes (yIx, yIl,
 * yIK, yIa); error bodies go to ParseError and are rethrown as ytV. Insert and Update first call
 * ParseProperties, which fills PrimitiveProperties and ComplexProperties. Those two maps are then
 * written out as an ATOM entry or a JSON object, chosen by DataFormat. Each successful call runs
 * DetectVersion, so ODataVersion, and with it the headers, body layout and namespaces of later
 * calls, can change between calls on one instance.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Globalization;

namespace dto150P
{
	/// <summary>
	/// Controller for OData service interaction.
	/// Used to obtain service metadata, and perform GET, POST, PATCH, and DELETE operations.
	/// </summary>
	internal class ODataClient
	{

		/// <summary>
		/// Leaves Component null, so Component must be assigned before any method that reads
		/// this.Component is called.
		/// </summary>
		public ODataClient()
		{

		}
		public ODataClient(yxw component)
		{
			this.Component = component;
			// DateTimeFormat and DateFormat are static, so overriding them here changes date
			// formatting for every ODataClient instance, not just this one.
			if (!ytj.NX(this.Component.Ip("DateTimeFormat")))
			{
				DateTimeFormat = this.Component.Ip("DateTimeFormat");
			}
			if (!ytj.NX(this.Component.Ip("DateFormat")))
			{
				DateFormat = this.Component.Ip("DateFormat");
			}
		}
		/// <summary>
		/// Reads or fetches a payload and hands it to yIx, or stores it under odata:count when the
		/// count setting is countonly. The method defaults to GET and is upper-cased, so "put"
		/// becomes "PUT".
		/// </summary>
		public void ExecuteQuery(string url, string mode, string method)
		{
			wyZ request = new wyZ(this.Component.fr());
			string data = this.Component.Ip("data");
			string format = this.Component.Ip("format");
			if (ytj.NX(method))
			{
				method = "GET";
			}
			else
			{
				method = method.ToUpper();
			}
			string count = this.Component.Ip("count");
			// Only when ytj.NX(data) holds is an HTTP call made; otherwise the supplied data and
			// format settings go straight to the reader below.
			if (ytj.NX(data))
			{
				// For search, id and entityhref, BuildUrl composes the query from settings and
				// prefers BaseUrl over the url argument; any other mode sends the url argument as
				// given after the http/https check.
				if (mode.Equals("search") || mode.Equals("id") || mode.Equals("entityhref"))
				{
					if (!ytj.NX(BaseUrl))
					{
						url = BuildUrl(BaseUrl, mode);
					}
					else
					{
						url = BuildUrl(url, mode);
					}
				}
				else
				{
					url = ValidateUrl(url);
				}
				// countonly requests get no Accept header, and their response is stored raw rather
				// than parsed.
				if (ytj.NX(count) || !count.ToLower().Equals("countonly"))
				{
					SetAcceptHeader(request);
				}
				SetVersionHeader(request);
				AddCustomHeaders(request);
				url = ytj.Z(url, "&apos;", "'");
				if (method.Equals("POST"))
				{
					data = HttpPost(url, "", request);
				}
				else if (method.Equals("GET"))
				{
					data = HttpGet(url, request);
				}
				else
				{
					// Verbs other than GET and POST are still sent through HttpPost, with the real
					// verb carried in an x-http-method header.
					request.h("x-http-method", method);
					data = HttpPost(url, "", request);
				}
				// After a request, format is replaced with request.i(), so the format setting is
				// only used when data was supplied directly.
				format = request.i();
			}
			// The baseurl setting is adopted only when BaseUrl is still empty by ytj.NX, so a
			// BaseUrl set by SetBaseUrl or GetServiceDocument wins.
			if (ytj.NX(BaseUrl) && !ytj.NX(this.Component.Ip("baseurl")))
			{
				BaseUrl = this.Component.Ip("baseurl");
			}
			// A non-empty BaseUrl is given a trailing slash before the reader resolves relative
			// links against it; an empty or null BaseUrl is left as it is.
			if (!ytj.NX(BaseUrl) && !BaseUrl.EndsWith("/"))
			{
				BaseUrl = BaseUrl + "/";
			}
			if (!ytj.NX(count) && count.ToLower().Equals("countonly"))
			{
				this.Component.ff().Hz("odata:count", data);
				this.Component.fl();
			}
			else
			{
				// The reader is given BaseUrl and flags that depend on the call: crn for id mode,
				// cro for kind "Singleton", and crp holding the lower-cased collectionformat
				// setting.
				yIx reader = new yIx(this.Component);
				reader.LS(BaseUrl);
				if (mode.Equals("id"))
				{
					reader.crn = true;
				}
				if ("Singleton".Equals(this.Component.Ip("kind")))
				{
					reader.cro = true;
				}
				if (!ytj.NX(this.Component.Ip("collectionformat")))
				{
					reader.crp = this.Component.Ip("collectionformat").ToLower();
				}
				reader.Y(data, format);
			}
		}
		public void GetMetadata(bool i)
		{
			// Setting DataFormat to ATOM here persists on the instance, so later SetAcceptHeader,
			// Insert and Update calls also see ATOM until SetDataFormat changes it.
			DataFormat = "ATOM";
			string url = "";
			if (!ytj.NX(BaseUrl))
			{
				url = BuildUrl(BaseUrl, "metadata");
			}
			else
			{
				url = BuildUrl(this.Component.Ip("url"), "metadata");
			}
			wyZ request = new wyZ(this.Component.fr());
			SetVersionHeader(request);
			AddCustomHeaders(request);
			// Runs after AddCustomHeaders, so an "accept" entry supplied through customheaders is
			// also found in request.v() and passed to K.
			if (request.v().Contains("accept"))
			{
				request.v().K("accept");
			}
			string response = HttpGet(url, request);
			yIl parser = new yIl(this.Component);
			// ODataVersion is read after HttpGet, which ran DetectVersion, so the parser gets the
			// version from the metadata response headers when one of them carried it.
			Log(8, "Parsing metadata. Detected ODataVersion: " + ODataVersion);
			parser.Lh("" + ODataVersion);
			parser.Lf(DataFormat);
			parser.P(response, i);
		}
		/// <summary>
		/// Fetches the service document from BaseUrl, or from the url setting, and passes it to yIK
		/// together with the resolved BaseUrl.
		/// </summary>
		public void GetServiceDocument()
		{
			wyZ request = new wyZ(this.Component.fr());
			string url = "";
			if (!ytj.NX(BaseUrl))
			{
				url = ValidateUrl(BaseUrl);
			}
			else
			{
				url = ValidateUrl(this.Component.Ip("url"));
			}
			if (!url.EndsWith("/"))
			{
				url = url + "/";
			}
			// An empty BaseUrl adopts the slash-terminated service URL, so later BuildUrl calls
			// start from it.
			if (ytj.NX(BaseUrl))
			{
				BaseUrl = url;
			}
			SetAcceptHeader(request);
			// ODataVersion here still holds the value from earlier calls, or the 3.0 default,
			// because DetectVersion only runs once this response arrives.
			if (ODataVersion >= 4)
			{
				request.v().v("accept", "application/json");
			}
			SetVersionHeader(request);
			AddCustomHeaders(request);
			string response = HttpGet(url, request);
			yIK parser = new yIK(this.Component);
			parser.cra = BaseUrl;
			parser.g(response, request.i());
		}
		/// <summary>
		/// Creates an entity by posting an ATOM entry or a JSON object to the entity set URL. Below
		/// version 4, or with no DataFormat, ATOM is forced, so JSON bodies are only built for
		/// version 4 or later.
		/// </summary>
		public void Insert(string method)
		{
			wyZ request = new wyZ(this.Component.fr());
			if (ODataVersion < 4 || DataFormat.Equals(""))
			{
				DataFormat = "ATOM";
			}
			if (ytj.NX(method))
			{
				method = "POST";
			}
			else
			{
				method = method.ToUpper();
			}
			string url = "";
			if (!ytj.NX(BaseUrl))
			{
				url = BuildUrl(BaseUrl, "insert");
			}
			else
			{
				url = BuildUrl(this.Component.Ip("url"), "insert");
			}
			// Must run before the body is built: it rebuilds both property maps from the
			// propertyname, propertyvalue and propertytype lists and throws on mismatched counts
			// or duplicate names.
			ParseProperties();
			string response = "";
			SetAcceptHeader(request);
			SetVersionHeader(request);
			AddCustomHeaders(request);
			string body = "";
			string links = BuildLinks(this.Component, DataFormat);
			if (DataFormat.Equals("ATOM"))
			{
				request.R("application/atom+xml");
				string properties = "";
				yrj iterator = PrimitiveProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					yIP property = (yIP)PrimitiveProperties.R(key);
					// Collection-typed values are written exactly as given in property.w, with no
					// element wrapper and no escaping, so the caller must supply complete markup.
					if (property.D.StartsWith("#Collection("))
					{
						properties = properties + property.w + "\r\n";
					}
					else
					{
						properties += FormatXmlProperty(property, "      ");
					}
				}
				iterator = this.ComplexProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					if (this.ComplexProperties.R(key) is yIV)
					{
						yIV complex = (yIV)this.ComplexProperties.R(key);
						yrj memberIterator = complex.M.T();
						// Grouped members become one element typed with complex.E, prefixed with
						// "#" from version 4, e.g. <d:Address m:type="#NS.AddressType"> around the
						// member elements.
						properties = properties + "      <d:" + complex.N + " m:type=\"" + (ODataVersion >= 4 ? "#" : "") + complex.E + "\">\r\n";
						while (memberIterator.Iz())
						{
							string memberKey = (string)memberIterator.ID();
							yIP member = (yIP)complex.M.R(memberKey);
							properties += FormatXmlProperty(member, "        ");
						}
						properties = properties + "      </d:" + complex.N + ">\r\n";
					}
					else if (this.ComplexProperties.R(key) is yIP)
					{
						yIP property = (yIP)this.ComplexProperties.R(key);
						// These are the ComplexProperties entries built as single yIP values by
						// ParseProperties; their value text is inserted as-is inside the typed
						// element.
						properties = properties + "      <d:" + property.y + " m:type=\"" + (ODataVersion >= 4 ? "#" : "") + property.D + "\">";
						properties += property.w;
						properties = properties + "</d:" + property.y + ">\r\n";
					}
				}
				string xmlNamespace = ODataV4Namespace;
				if (ODataVersion < 4)
				{
					xmlNamespace = ODataV3Namespace;
				}
				// The d and m prefixes and the category scheme all derive from the same version
				// namespace, and any links are placed before the content element.
				body = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<entry xmlns:d=\"" + xmlNamespace
					+ "\"\r\n  xmlns:m=\"" + xmlNamespace
					+ "metadata\"\r\n  xmlns=\"http://www.w3.org/2005/Atom\">\r\n  <category scheme=\"" + xmlNamespace
					+ "scheme\" term=\"" + ytj.NM(this.Component.Ip("schemanamespace") + "." + this.Component.Ip("entityname"))
					+ "\"/>\r\n"
					+ (ytj.NX(links) ? "" : links + "\r\n")
					+ "  <content type=\"application/xml\">\r\n    <m:properties>\r\n"
					+ properties
					+ "    </m:properties>\r\n  </content>\r\n</entry>";
			}
			else
			{
				request.R("application/json");
				// The body always opens with @odata.type, so each later member is written with a
				// leading ",\r\n" and no trailing comma is ever needed.
				string properties = "  \"@odata.type\": " + ytj.NH("#" + this.Component.Ip("schemanamespace") + "." + this.Component.Ip("entityname"));
				yrj iterator = PrimitiveProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					yIP property = (yIP)PrimitiveProperties.R(key);
					if (property.D.StartsWith("#Collection("))
					{
						properties = properties + ",\r\n  \"" + property.y + "\": " + property.w;
					}
					else
					{
						properties = properties + ",\r\n" + FormatJsonProperty(property, "  ");
					}
				}
				iterator = this.ComplexProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					if (this.ComplexProperties.R(key) is yIV)
					{
						yIV complex = (yIV)this.ComplexProperties.R(key);
						yrj memberIterator = complex.M.T();
						properties = properties + ",\r\n  \"" + complex.N + "\": {\r\n";
						// index only decides when to write a separator, so the first member of a
						// group has no leading comma.
						int index = 1;
						while (memberIterator.Iz())
						{
							if (index > 1)
							{
								properties += ",\r\n";
							}
							string memberKey = (string)memberIterator.ID();
							yIP member = (yIP)complex.M.R(memberKey);
							properties += FormatJsonProperty(member, "    ");
							index++;
						}
						properties += "\r\n  }\r\n";
					}
					else if (this.ComplexProperties.R(key) is yIP)
					{
						yIP property = (yIP)this.ComplexProperties.R(key);
						properties = properties + ",\r\n  \"" + property.y + "\": " + property.w + "\r\n";
					}
				}
				// A comma is placed between the property text and the links only when both are
				// non-empty by ytj.NX.
				body = "{\r\n" + properties
					+ (!ytj.NX(links) && !ytj.NX(properties) ? ",\r\n" : "")
					+ (ytj.NX(links) ? "" : links)
					+ "\r\n}";
			}
			if (method.Equals("POST"))
			{
				response = HttpPost(url, body, request);
			}
			else
			{
				request.h("x-http-method", method);
				response = HttpPost(url, body, request);
			}
			// An etag response header is stored under entry:entry@etag, whichever branch follows.
			if (request.s().ContainsKey("etag"))
			{
				this.Component.Ht("entry:entry@etag", (string)request.s().R("etag"));
			}
			// When request.e() ends with "204 No Content" there is no body to parse; the id comes
			// from the odata-entityid response header if one is present.
			if (request.e().EndsWith("204 No Content"))
			{
				if (request.s().ContainsKey("odata-entityid"))
				{
					this.Component.Ht("entry:id", (string)request.s().R("odata-entityid"));
				}
				this.Component.fl();
			}
			else
			{
				// Any other status needs a body; an empty one raises ytV with the URL-decoded
				// target and request.Y().
				if (response == null || response.Equals(""))
				{
					throw new ytV("Unable to post data to " + UrlDecode(url) + "\r\n" + request.Y());
				}
				yIx reader = new yIx(this.Component);
				reader.crn = true;
				if (!ytj.NX(this.Component.Ip("collectionformat")))
				{
					reader.crp = this.Component.Ip("collectionformat").ToLower();
				}
				reader.Y(response, request.i());
			}
		}
		/// <summary>
		/// Updates the entity named by the id setting. With no method given the verb is PATCH from
		/// version 4 and MERGE below it, and either is sent as POST with x-http-method.
		/// </summary>
		public void Update(string method)
		{
			wyZ request = new wyZ(this.Component.fr());
			if (ODataVersion < 4 || DataFormat.Equals(""))
			{
				DataFormat = "ATOM";
			}
			if (ytj.NX(method))
			{
				if (ODataVersion >= 4)
				{
					method = "PATCH";
				}
				else
				{
					method = "MERGE";
				}
			}
			else
			{
				method = method.ToUpper();
			}
			string url = "";
			if (!ytj.NX(this.Component.Ip("id")))
			{
				url = ValidateUrl(this.Component.Ip("id"));
			}
			else
			{
				throw new ytV("You must specify the id in order to perform an update operation.");
			}
			// entityId keeps the URL before customurlparams are appended, so the <id> element and
			// @odata.id carry no query string.
			string entityId = url;
			if (!ytj.NX(this.Component.Ip("customurlparams")))
			{
				url = url + "?" + this.Component.Ip("customurlparams");
			}
			SetAcceptHeader(request);
			SetVersionHeader(request);
			AddCustomHeaders(request);
			// request.R is called again in each body branch below, with application/atom+xml or
			// application/json.
			if (DataFormat.Equals("JSON"))
			{
				request.R("application/json");
			}
			else
			{
				request.R("application/xml");
			}
			// ETags are on by default; with no etag setting the header is If-Match "*", which
			// under HTTP matches any current version of the entity.
			bool useETags = true;
			if (!ytj.NX(this.Component.Ip("useetags")))
			{
				useETags = wwh.L(this.Component.Ip("useetags"));
			}
			if (useETags)
			{
				if (!ytj.NX(this.Component.Ip("etag")))
				{
					request.h("If-Match", this.Component.Ip("etag"));
				}
				else
				{
					request.h("If-Match", "*");
				}
			}
			ParseProperties();
			string body = "";
			string links = BuildLinks(this.Component, DataFormat);
			if (DataFormat.Equals("ATOM"))
			{
				request.R("application/atom+xml");
				string properties = "";
				yrj iterator = PrimitiveProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					yIP property = (yIP)PrimitiveProperties.R(key);
					if (property.D.StartsWith("#Collection("))
					{
						properties = properties + property.w + "\r\n";
					}
					else
					{
						properties += FormatXmlProperty(property, "      ");
					}
				}
				iterator = this.ComplexProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					if (this.ComplexProperties.R(key) is yIV)
					{
						yIV complex = (yIV)this.ComplexProperties.R(key);
						yrj memberIterator = complex.M.T();
						properties = properties + "      <d:" + complex.N + " m:type=\"" + (ODataVersion >= 4 ? "#" : "") + complex.E + "\">\r\n";
						while (memberIterator.Iz())
						{
							string memberKey = (string)memberIterator.ID();
							yIP member = (yIP)complex.M.R(memberKey);
							properties += FormatXmlProperty(member, "        ");
						}
						properties = properties + "      </d:" + complex.N + ">\r\n";
					}
					else if (this.ComplexProperties.R(key) is yIP)
					{
						yIP property = (yIP)this.ComplexProperties.R(key);
						properties = properties + "      <d:" + property.y + " m:type=\"" + (ODataVersion >= 4 ? "#" : "") + property.D + "\">";
						properties += property.w;
						properties = properties + "</d:" + property.y + ">\r\n";
					}
				}
				string xmlNamespace = ODataV4Namespace;
				if (ODataVersion < 4)
				{
					xmlNamespace = ODataV3Namespace;
				}
				body = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<entry xmlns:d=\"" + xmlNamespace
					+ "\"\r\n  xmlns:m=\"" + xmlNamespace
					+ "metadata\"\r\n  xmlns=\"http://www.w3.org/2005/Atom\">\r\n  <id>" + ytj.NM(entityId)
					+ "</id>\r\n  <category scheme=\"" + xmlNamespace
					+ "scheme\" term=\"" + ytj.NM(this.Component.Ip("schemanamespace") + "." + this.Component.Ip("entityname"))
					+ "\" />\r\n"
					+ (ytj.NX(links) ? "" : links + "\r\n")
					+ "  <content type=\"application/xml\">\r\n    <m:properties>\r\n"
					+ properties
					+ "    </m:properties>\r\n  </content>\r\n</entry>";
			}
			else
			{
				request.R("application/json");
				string properties = "  \"@odata.type\": " + ytj.NH("#" + this.Component.Ip("schemanamespace") + "." + this.Component.Ip("entityname"));
				// Unlike Insert, the JSON body also names the target entity through @odata.id.
				properties = properties + ",\r\n  \"@odata.id\": " + ytj.NH(entityId);
				yrj iterator = PrimitiveProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					yIP property = (yIP)PrimitiveProperties.R(key);
					if (property.D.StartsWith("#Collection("))
					{
						properties = properties + ",\r\n  \"" + property.y + "\": " + property.w;
					}
					else
					{
						properties = properties + ",\r\n" + FormatJsonProperty(property, "  ");
					}
				}
				iterator = this.ComplexProperties.T();
				while (iterator.Iz())
				{
					string key = (string)iterator.ID();
					if (this.ComplexProperties.R(key) is yIV)
					{
						yIV complex = (yIV)this.ComplexProperties.R(key);
						yrj memberIterator = complex.M.T();
						properties = properties + ",\r\n  \"" + complex.N + "\": {\r\n";
						int index = 1;
						while (memberIterator.Iz())
						{
							if (index > 1)
							{
								properties += ",\r\n";
							}
							string memberKey = (string)memberIterator.ID();
							yIP member = (yIP)complex.M.R(memberKey);
							properties += FormatJsonProperty(member, "    ");
							index++;
						}
						properties += "\r\n  }\r\n";
					}
					else if (this.ComplexProperties.R(key) is yIP)
					{
						yIP property = (yIP)this.ComplexProperties.R(key);
						properties = properties + ",\r\n  \"" + property.y + "\": " + property.w + "\r\n";
					}
				}
				body = "{\r\n" + properties
					+ (!ytj.NX(links) && !ytj.NX(properties) ? ",\r\n" : "")
					+ (ytj.NX(links) ? "" : links)
					+ "\r\n}";
			}
			if (method.Equals("POST"))
			{
				HttpPost(url, body, request);
			}
			else
			{
				request.h("x-http-method", method);
				HttpPost(url, body, request);
			}
			// Success is recorded whatever HttpPost returned; failures surface only as the ytV
			// exceptions HttpPost throws.
			this.Component.Ht("success", "true");
			this.Component.Ht("id", this.Component.Ip("id"));
			this.Component.fl();
		}
		/// <summary>
		/// Deletes the entity named by the id setting, with the same verb, customurlparams and
		/// If-Match rules as Update, but with an empty body and no Accept header.
		/// </summary>
		public void Delete(string method)
		{
			wyZ request = new wyZ(this.Component.fr());
			string url = "";
			if (ytj.NX(method))
			{
				method = "DELETE";
			}
			else
			{
				method = method.ToUpper();
			}
			if (!ytj.NX(this.Component.Ip("id")))
			{
				url = ValidateUrl(this.Component.Ip("id"));
			}
			else
			{
				throw new ytV("You must specify the id in order to perform a delete operation.");
			}
			if (!ytj.NX(this.Component.Ip("customurlparams")))
			{
				url = url + "?" + this.Component.Ip("customurlparams");
			}
			SetVersionHeader(request);
			AddCustomHeaders(request);
			bool useETags = true;
			if (!ytj.NX(this.Component.Ip("useetags")))
			{
				useETags = wwh.L(this.Component.Ip("useetags"));
			}
			if (useETags)
			{
				if (!ytj.NX(this.Component.Ip("etag")))
				{
					request.h("If-Match", this.Component.Ip("etag"));
				}
				else
				{
					request.h("If-Match", "*");
				}
			}
			if (method.Equals("POST"))
			{
				HttpPost(url, "", request);
			}
			else
			{
				request.h("x-http-method", method);
				HttpPost(url, "", request);
			}
			this.Component.Ht("success", "true");
			this.Component.Ht("id", this.Component.Ip("id"));
			this.Component.fl();
		}
		public void ExecuteBatch()
		{
			wyZ request = new wyZ(this.Component.fr());
			// Custom headers are added before SetVersionHeader here, the reverse of the other
			// methods.
			AddCustomHeaders(request);
			string url = "";
			if (!ytj.NX(BaseUrl))
			{
				url = BaseUrl + (BaseUrl.EndsWith("/") ? "" : "/") + "$batch";
			}
			else
			{
				url = this.Component.Ip("url") + (this.Component.Ip("url").EndsWith("/") ? "" : "/") + "$batch";
			}
			if (!ytj.NX(this.Component.Ip("customurlparams")))
			{
				url = url + "?" + this.Component.Ip("customurlparams");
			}
			bool continueOnError = false;
			if (!ytj.NX(this.Component.Ip("continueonerror")))
			{
				continueOnError = ytj.Z(this.Component.Ip("continueonerror"), false);
			}
			SetVersionHeader(request);
			// Prefer odata.continue-on-error is only sent from version 4, but continueOnError
			// still governs how part errors are handled below on every version.
			if (ODataVersion >= 4 && continueOnError)
			{
				request.h("Prefer", "odata.continue-on-error=\"true\"");
			}
			string postData = this.Component.Ip("postdata");
			string batchId = this.Component.Ip("batchid");
			// postdata must already be a multipart body whose boundary matches "batch_" followed
			// by the batchid setting.
			request.R("multipart/mixed; boundary=batch_" + batchId);
			string response = HttpPost(url, postData, request);
			Ba multipart = new Ba();
			multipart.N(response);
			multipart.C();
			string partFormat = "";
			yrP parts = new yrP();
			for (int index = 0; index < multipart.M(); index++)
			{
				string part = ytj.WX(multipart.T(index));
				string[] lines = ytj.FP(part, "\r\n");
				for (int line = 0; line < lines.Length; line++)
				{
					// partFormat is fixed by the first matching Content-Type line across all parts
					// and then reused for every part. A line that mentions both xml and json ends
					// up as json because that check runs second.
					if (partFormat.Equals("") && lines[line].StartsWith("Content-Type:"))
					{
						if (lines[line].IndexOf("atom") > 0 || lines[line].IndexOf("xml") > 0)
						{
							partFormat = "atom";
						}
						if (lines[line].IndexOf("json") > 0)
						{
							partFormat = "json";
						}
					}
				}
				// Parts without a blank line between headers and body are dropped, so later
				// indexes no longer line up with the response parts.
				if (part.IndexOf("\r\n\r\n") > -1)
				{
					parts.Add(yqw.x(part, part.IndexOf("\r\n\r\n") + 2));
				}
			}
			for (int index = 0; index < parts.q(); index++)
			{
				yIx reader = new yIx(this.Component);
				string content = (string)parts.v(index);
				// With continueOnError each failing part is recorded under error_message and the
				// loop goes on; without it, the first failing part throws and the remaining parts
				// are not processed.
				string error = ParseError(content, partFormat);
				if (!ytj.NX(error) && continueOnError)
				{
					this.Component.Ht("error_message", error);
					this.Component.fl();
				}
				else
				{
					if (!ytj.NX(error))
					{
						throw new ytV(error);
					}
					// A part whose content is empty, or only "\r\n", counts as a bodiless success.
					if (ytj.NX(content) || content.Equals("\r\n"))
					{
						this.Component.Ht("success", "true");
						this.Component.fl();
					}
					else
					{
						reader.cro = true;
						reader.Y(content, partFormat);
					}
				}
			}
		}
		public void GetLinks(string entityUrl, string navigation)
		{
			wyZ request = new wyZ(this.Component.fr());
			AddCustomHeaders(request);
			if (!entityUrl.EndsWith("/"))
			{
				entityUrl += "/";
			}
			string url = entityUrl + "$links/" + navigation;
			string response = HttpGet(url, request);
			yIa parser = new yIa(this.Component);
			parser.J(response);
		}
		public void AddLink(string entityUrl, string linkUrl, string navigation)
		{
			wyZ request = new wyZ(this.Component.fr());
			request.R("application/xml");
			AddCustomHeaders(request);
			if (!entityUrl.EndsWith("/"))
			{
				entityUrl += "/";
			}
			string url = entityUrl + "$links/" + navigation;
			string xmlNamespace = ODataV4Namespace;
			if (ODataVersion < 4)
			{
				xmlNamespace = ODataV3Namespace;
			}
			// linkUrl is inserted into the XML body as given, so it must already be valid element
			// text.
			string body = "<uri xmlns=\"" + xmlNamespace + "\">" + linkUrl + "</uri>";
			HttpPost(url, body, request);
			this.Component.Ht("success", "true");
			this.Component.fl();
		}
		/// <summary>
		/// Builds the $links URL for one link. A trailing slash on linkUrl is removed first, then
		/// an absolute linkUrl starting with "http" is cut to the text after its last '/'.
		/// </summary>
		public void DeleteLink(string entityUrl, string linkUrl)
		{
			wyZ request = new wyZ(this.Component.fr());
			request.R("application/xml");
			AddCustomHeaders(request);
			if (!entityUrl.EndsWith("/"))
			{
				entityUrl += "/";
			}
			string url = entityUrl + "$links/";
			if (linkUrl.EndsWith("/"))
			{
				linkUrl = yqw.R(linkUrl, 0, linkUrl.Length - 1);
			}
			if (linkUrl.StartsWith("http"))
			{
				linkUrl = yqw.R(linkUrl, linkUrl.LastIndexOf('/') + 1, linkUrl.Length);
			}
			url += linkUrl;
			// The request is issued through request.T, not HttpPost, so the token Authorization
			// header and ParseError handling are not applied, and success is recorded right after.
			request.T(url);
			this.Component.Ht("success", "true");
			this.Component.fl();
		}

		private string ValidateUrl(string url)
		{
			if (url.ToLower().IndexOf("https://") == -1 && url.ToLower().IndexOf("http://") == -1)
			{
				throw new ytV("The url must be a valid http or https url.");
			}
			return url;
		}
		public string BuildUrl(string url, string mode)
		{
			string baseUrl = ValidateUrl(url);
			string result = "";
			// id and entityhref URLs already point at a resource, so no slash is added that would
			// change their path.
			if (!baseUrl.EndsWith("/") && !mode.Equals("id") && !mode.Equals("entityhref"))
			{
				baseUrl += "/";
			}
			if (mode.Equals("metadata"))
			{
				result = baseUrl + "$metadata";
				if (!ytj.NX(this.Component.Ip("customurlparams")))
				{
					result = result + "?" + this.Component.Ip("customurlparams");
				}
			}
			else if (mode.Equals("insert"))
			{
				result = baseUrl + UrlEncode(this.Component.Ip("entityset"));
				if (!ytj.NX(this.Component.Ip("customurlparams")))
				{
					result = result + "?" + this.Component.Ip("customurlparams");
				}
			}
			else if (mode.Equals("search") || mode.Equals("id") || mode.Equals("entityhref"))
			{
				// A directurl setting short-circuits every query option below and is returned only
				// after the http/https check.
				if (!ytj.NX(this.Component.Ip("directurl")))
				{
					return ValidateUrl(this.Component.Ip("directurl"));
				}
				string query = "";
				string expand = "";
				if (!ytj.NX(this.Component.Ip("expand")))
				{
					expand = this.Component.Ip("expand");
					if (expand.StartsWith("Inline"))
					{
						expand = yqw.R(expand, 6, expand.Length);
						expand = ytj.Z(expand, ",Inline", "");
					}
				}
				string count = this.Component.Ip("count");
				// id mode appends no entity set, count, select, filter, orderby, skip or top; only
				// expand and the custom, skiptoken tails are added after "?".
				if (mode.Equals("id"))
				{
					query = baseUrl + "?";
				}
				else
				{
					if (mode.Equals("entityhref"))
					{
						query = baseUrl;
					}
					else
					{
						if (ytj.NX(this.Component.Ip("entityset")))
						{
							throw new ytV("Either specify a directurl, or enter the entityset and url to the Odata services file.");
						}
						query = baseUrl + UrlEncode(this.Component.Ip("entityset"));
					}
					// Example: entityset Products with count countonly gives
					// ".../Products/$count?"; after that only $filter is added, since orderby,
					// skip, top and expand are skipped for countonly.
					if (!ytj.NX(count) && count.ToLower().Equals("countonly"))
					{
						query += "/$count";
					}
					query += "?";
					// Inline counting uses $count=true from version 4 and $inlinecount=allpages
					// below it.
					if (!ytj.NX(count) && count.ToLower().Equals("inlinecount"))
					{
						if (ODataVersion >= 4)
						{
							query += "$count=true&";
						}
						else
						{
							query += "$inlinecount=allpages&";
						}
					}
					if (!ytj.NX(this.Component.Ip("select")))
					{
						// A select value of 1000 characters or more is left out of the URL
						// entirely.
						if (this.Component.Ip("select").Length < 1000)
						{
							query = query + "$select=" + UrlEncode(ytj.Z(this.Component.Ip("select"), " ", "")) + "&";
						}
					}
					if (!ytj.NX(this.Component.Ip("filter")))
					{
						query = query + "$filter=" + UrlEncode(this.Component.Ip("filter")) + "&";
					}
					if (!ytj.NX(this.Component.Ip("orderby")) && !count.ToLower().Equals("countonly"))
					{
						query = query + "$orderby=" + UrlEncode(this.Component.Ip("orderby")) + "&";
					}
					if (!ytj.NX(this.Component.Ip("skip")) && !count.ToLower().Equals("countonly"))
					{
						query = query + "$skip=" + UrlEncode(ytj.Z(this.Component.Ip("skip"), " ", "")) + "&";
					}
					if (!ytj.NX(this.Component.Ip("top")) && !count.ToLower().Equals("countonly"))
					{
						query = query + "$top=" + UrlEncode(ytj.Z(this.Component.Ip("top"), " ", "")) + "&";
					}
				}
				if (!ytj.NX(expand) && !count.ToLower().Equals("countonly"))
				{
					query = query + "$expand=" + UrlEncode(expand) + "&";
				}
				if (!ytj.NX(this.Component.Ip("customqueryoptions")))
				{
					string options = this.Component.Ip("customqueryoptions");
					if (options.StartsWith("&"))
					{
						options = yqw.R(options, 1, options.Length);
					}
					query += options;
				}
				// customurlparams and skiptoken are appended as given, with no separator added,
				// after the options that each end in "&".
				if (!ytj.NX(this.Component.Ip("customurlparams")))
				{
					query += this.Component.Ip("customurlparams");
				}
				if (!ytj.NX(this.Component.Ip("skiptoken")))
				{
					query += this.Component.Ip("skiptoken");
				}
				// Only one trailing "&" is removed; in id mode with no options the result keeps
				// its final "?".
				if (query.EndsWith("&"))
				{
					query = yqw.R(query, 0, query.Length - 1);
				}
				result = query;
			}
			return result;
		}
		private string UrlEncode(string value)
		{
			BV encoder = new BV();
			encoder.i(3);
			encoder.C(value);
			encoder.P();
			string result = ytj.WX(encoder.d());
			return result;
		}
		private string UrlDecode(string value)
		{
			BV decoder = new BV();
			decoder.i(3);
			decoder.u(value);
			decoder.F();
			string result = ytj.WX(decoder.J());
			return result;
		}
		/// <summary>
		/// Issues a GET and returns the decoded body, throwing ytV when the call fails or yields an
		/// empty body. On failure the error body is run through ParseError, and the parsed server
		/// message is preferred over the exception text.
		/// </summary>
		private string HttpGet(string url, wyZ request)
		{
			string response = "";
			request.s(url);
			try
			{
				string cookies = this.Component.Ip("cookies");
				if (!ytj.NX(cookies))
				{
					// index + 9 skips the nine characters of "SPOIDCRL=", so everything after that
					// marker in the cookies setting is passed as the SPOIDCRL value.
					int index = cookies.IndexOf("SPOIDCRL=");
					if (index > -1)
					{
						request.R("SPOIDCRL", yqw.x(cookies, index + 9));
					}
				}
				if (!ytj.NX(this.Component.Ip("token")))
				{
					// With a token setting, the Authorization header is built by yhK.Y from
					// yhZ.LR(Component), the verb "GET" and the final URL.
					yhZ oauth = yhZ.LR(this.Component);
					request.h("Authorization", yhK.Y(oauth, "GET", url));
				}
				response = request.R();
				DetectVersion(request);
			}
			catch (Exception ex)
			{
				response = request.Y();
				if (!ytj.NX(response) && !ParseError(response, request.i()).Equals(""))
				{
					throw new ytV(ParseError(response, request.i()));
				}
				throw new ytV(ex.Message);
			}
			finally
			{
				if (!request.M())
				{
					request.K();
				}
			}
			// The charset setting also updates the Charset field; this is the only place Charset
			// changes.
			if (!ytj.NX(this.Component.Ip("charset")))
			{
				response = ytj.FH(request.T(), this.Component.Ip("charset"));
				Charset = this.Component.Ip("charset");
			}
			else
			{
				response = ytj.Wc(request.T());
			}
			if (response == null || response.Equals(""))
			{
				throw new ytV("Unable to get data from " + url);
			}
			return response;
		}
		/// <summary>
		/// Posts body to url and returns the response text. Unlike HttpGet, an empty response is
		/// not an error here, so callers such as Insert check for it themselves.
		/// </summary>
		private string HttpPost(string url, string body, wyZ request)
		{
			string response = "";
			try
			{
				// The Authorization value is always built with "POST", even when an x-http-method
				// header carries another verb.
				if (!ytj.NX(this.Component.Ip("token")))
				{
					yhZ oauth = yhZ.LR(this.Component);
					request.h("Authorization", yhK.Y(oauth, "POST", url));
				}
				request.s(url);
				request.P(body);
				response = request.v(url);
				DetectVersion(request);
			}
			catch (Exception ex)
			{
				response = request.Y();
				// When the response carries no content type, DataFormat in lower case stands in,
				// so a JSON-configured client still sends error bodies down the JSON path of
				// ParseError.
				string contentType = ytj.NX(request.i()) ? DataFormat.ToLower() : request.i();
				if (!ytj.NX(response) && !ParseError(response, contentType).Equals(""))
				{
					throw new ytV(ParseError(response, contentType));
				}
				throw new ytV(ex.Message);
			}
			finally
			{
				if (!request.M())
				{
					request.K();
				}
			}
			if (!ytj.NX(this.Component.Ip("charset")))
			{
				response = ytj.FH(request.T(), this.Component.Ip("charset"));
			}
			return response;
		}
		/// <summary>
		/// Scans the response headers for the first one matched against OData-Version or
		/// DataServiceVersion and passes its value to SetODataVersion. Values ending in ';' go
		/// through yqw.R, with the length minus one, first.
		/// </summary>
		private void DetectVersion(wyZ request)
		{
			Log(8, "Setting ODataVersion based on response headers.");
			bool found = false;
			if (request.s() != null)
			{
				yrj iterator = request.s().T();
				while (iterator.Iz())
				{
					string header = (string)iterator.ID();
					if (yqw.R(header, "OData-Version") || yqw.R(header, "DataServiceVersion"))
					{
						string value = (string)request.s().R(header);
						if (value.EndsWith(";"))
						{
							value = yqw.R(value, 0, value.Length - 1);
						}
						Log(8, "Setting ODataVersion based on header " + header + " to value : '" + value + "'");
						SetODataVersion(value);
						found = true;
						break;
					}
				}
			}
			// With no matching header, ODataVersion keeps whatever value it held before the call.
			if (!found)
			{
				Log(8, "Unable to locate an appropriate header in the response to auto detect the OData Version from out of " + request.s().v() + " headers.");
			}
		}
		/// <summary>
		/// Builds "Server reported error: X", with " Inner Exception: Y" appended when present, or
		/// returns "" when no known error path matches. Any exception while parsing is swallowed
		/// and also yields what was built so far.
		/// </summary>
		private string ParseError(string response, string contentType)
		{
			string message = "";
			try
			{
				// A content type containing "json" in any case selects the JSON path; anything
				// else, including an empty content type, is parsed as XML.
				if (!ytj.NX(contentType) && contentType.ToLower().Contains("json"))
				{
					Bw json = new Bw();
					json.R(response);
					// Below version 4 the error sits under odata.error with message/value; from
					// version 4 it sits under error/message. In both, innererror/value is tried
					// before innererror/message.
					if (ODataVersion < 4)
					{
						if (json.L("/json/odata.error/message/value"))
						{
							json.i("/json/odata.error/message/value");
							message = "Server reported error: " + TrimQuotes(ytj.Nv(json.F()));
							if (json.L("/json/odata.error/innererror/value"))
							{
								json.i("/json/odata.error/innererror/value");
								if (!ytj.NX(json.F()))
								{
									message = message + " Inner Exception: " + TrimQuotes(ytj.Nv(json.F()));
								}
							}
							else if (json.L("/json/odata.error/innererror/message"))
							{
								json.i("/json/odata.error/innererror/message");
								if (!ytj.NX(json.F()))
								{
									message = message + " Inner Exception: " + TrimQuotes(ytj.Nv(json.F()));
								}
							}
						}
					}
					else
					{
						if (json.L("/json/error/message"))
						{
							json.i("/json/error/message");
							message = "Server reported error: " + TrimQuotes(ytj.Nv(json.F()));
							if (json.L("/json/error/innererror/value"))
							{
								json.i("/json/error/innererror/value");
								if (!ytj.NX(json.F()))
								{
									message = message + " Inner Exception: " + TrimQuotes(ytj.Nv(json.F()));
								}
							}
							else if (json.L("/json/error/innererror/message"))
							{
								json.i("/json/error/innererror/message");
								if (!ytj.NX(json.F()))
								{
									message = message + " Inner Exception: " + TrimQuotes(ytj.Nv(json.F()));
								}
							}
						}
					}
				}
				else
				{
					Bl xml = new Bl();
					xml.Li("ResolveXPathOnSet=true");
					xml.Lg(response);
					if (xml.Lf("/error/message"))
					{
						xml.LA("/error/message");
						message = message + "Server reported error: " + ytj.Ny(xml.K());
					}
					if (xml.Lf("/error/innererror/message"))
					{
						xml.LA("/error/innererror/message");
						message = message + " Inner Exception: " + ytj.Ny(xml.K());
					}
				}
			}
			catch (Exception)
			{
			}
			return message;
		}
		/// <summary>
		/// Walks the entries of row: returns true if an entry where row.s(index) is "null" has
		/// row.u(index) equal to "true". It stops and keeps the current result at the first "null"
		/// entry whose u value is anything else.
		/// </summary>
		protected internal bool CheckNullValues(Bl row)
		{
			bool result = false;
			for (int index = 0; index < row.b(); index++)
			{
				if (row.s(index).Equals("null"))
				{
					if (row.u(index).Equals("true"))
					{
						result = true;
					}
					else
					{
						break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Joins the component's link entries, with "\r\n" between them for ATOM and ",\r\n"
		/// otherwise, so in JSON they sit as comma-separated members after the properties.
		/// </summary>
		private string BuildLinks(yxw component, string format)
		{
			yqV builder = new yqV();
			for (int index = 0; index < component.IA("link"); index++)
			{
				if (builder.L() > 0 && format.Equals("ATOM"))
				{
					builder.cD("\r\n");
				}
				else if (builder.L() > 0)
				{
					builder.cD(",\r\n");
				}
				builder.cD(component.HG("link", index));
			}
			return builder.ToString();
		}
		/// <summary>
		/// Sorts the parallel name, value and type lists into PrimitiveProperties and
		/// ComplexProperties. Both maps are replaced on every call, so entries from a previous
		/// Insert or Update never leak into the next body.
		/// </summary>
		protected internal void ParseProperties()
		{
			PrimitiveProperties = new yrf();
			ComplexProperties = new yrf();
			int nameCount = this.Component.IA("propertyname");
			int valueCount = this.Component.IA("propertyvalue");
			int typeCount = this.Component.IA("propertytype");
			// All three lists must have the same count; the error message appends the counts
			// without separators, so 3, 2 and 3 read as "323".
			if (nameCount == valueCount && valueCount == typeCount)
			{
				for (int index = 0; index < nameCount; index++)
				{
					yIP property = new yIP();
					string name = this.Component.HG("propertyname", index);
					string type = this.Component.HG("propertytype", index);
					property.w = this.Component.HG("propertyvalue", index);
					// A type starting with "#Collection(" is kept with its raw value in
					// PrimitiveProperties and is not checked for duplicate names.
					if (type.IndexOf("#Collection(") == 0)
					{
						property.y = name;
						property.D = type;
						PrimitiveProperties.v(property.y, property);
					}
					else if (type.IndexOf("Edm.") != 0 && name.IndexOf('.') > 0)
					{
						// Reached for a non-Edm type and a name with a '.' after its first
						// character, such as name "Address.City" with type
						// "NS.AddressType.Edm.String". The text before "Edm." in the type is
						// matched against the start of the name.
						string prefix = yqw.R(type, 0, type.IndexOf("Edm."));
						yIV complex = new yIV();
						if (name.StartsWith(prefix))
						{
							string rest = yqw.x(name, prefix.Length);
							property.y = yqw.x(rest, rest.IndexOf('.') + 1);
							complex.N = yqw.R(rest, 0, rest.IndexOf('.'));
						}
						else
						{
							property.y = yqw.x(name, name.IndexOf('.') + 1);
							complex.N = yqw.R(name, 0, name.IndexOf('.'));
						}
						property.D = yqw.x(type, type.IndexOf("Edm."));
						// A group seen before gets the new member added to its existing yIV;
						// repeating a member name within one group throws.
						if (this.ComplexProperties.ContainsKey(complex.N))
						{
							if (((yIV)this.ComplexProperties.R(complex.N)).M.ContainsKey(property.y))
							{
								throw new ytV("Detected an attempt to insert an invalid Complex Type.");
							}
							((yIV)this.ComplexProperties.R(complex.N)).M.v(property.y, property);
						}
						else
						{
							// complex.E is only set when a group is first created, so later
							// members of the same group cannot change the group type.
							complex.E = yqw.R(type, 0, type.IndexOf("Edm.") - 1);
							complex.M.v(property.y, property);
							this.ComplexProperties.v(complex.N, complex);
						}
					}
					else if (type.IndexOf("Edm.") != 0)
					{
						if (DataFormat.Equals("JSON"))
						{
							property.w = this.Component.HG("propertyvalue", index);
						}
						property.y = name;
						// A non-Edm type with a dotless name is stored in ComplexProperties as a
						// single yIP; when the type contains ".Edm.", only the text before it is
						// kept as the type.
						property.D = type.IndexOf(".Edm.") > -1 ? yqw.R(type, 0, type.IndexOf(".Edm.")) : type;
						this.ComplexProperties.v(property.y, property);
					}
					else
					{
						property.y = this.Component.HG("propertyname", index);
						property.D = this.Component.HG("propertytype", index);
						// Plain Edm properties must have unique names; a repeat throws instead of
						// replacing the earlier one.
						if (PrimitiveProperties.ContainsKey(property.y))
						{
							throw new ytV("Two properties cannot have the same name.");
						}
						PrimitiveProperties.v(property.y, property);
					}
				}
			}
			else
			{
				throw new ytV("The number of property names, values, and types are not equal. " + nameCount + valueCount + typeCount);
			}
		}
		/// <summary>
		/// Writes one property as an ATOM d: element with an m:type attribute. An empty value
		/// becomes an m:null element whatever the type. An empty type is accepted and is written
		/// like the string-like types.
		/// </summary>
		private string FormatXmlProperty(yIP property, string indent)
		{
			string result = "";
			if (property.w.Equals(""))
			{
				result = indent + "<d:" + property.y + " m:null=\"true\"/>\r\n";
			}
			else if (property.D.Equals("Edm.String") || property.D.Equals("Edm.Binary") || property.D.Equals("Edm.Duration") || property.D.Equals("") || property.D.Equals("Edm.Decimal") || property.D.Equals("Edm.Double") || property.D.Equals("Edm.Single") || property.D.Equals("Edm.Guid") || property.D.Equals("Edm.Int16") || property.D.Equals("Edm.Int32") || property.D.Equals("Edm.Int64") || property.D.Equals("Edm.SByte") || property.D.Equals("Edm.Byte"))
			{
				result = indent + "<d:" + property.y + " m:type=\"" + property.D + "\">" + ytj.NM(property.w) + "</d:" + property.y + ">\r\n";
			}
			else if (property.D.Equals("Edm.Boolean"))
			{
				// Boolean text is lower-cased, so "True" is written as "true".
				result = indent + "<d:" + property.y + " m:type=\"Edm.Boolean\">" + ytj.NM(property.w.ToLower()) + "</d:" + property.y + ">\r\n";
			}
			else if (property.D.Equals("Edm.DateTime") || property.D.Equals("Edm.DateTimeOffset"))
			{
				result = indent + "<d:" + property.y + " m:type=\"" + property.D + "\">" + ytj.NM(FormatDateTime(property.w)) + "</d:" + property.y + ">\r\n";
			}
			else if (property.D.Equals("Edm.Date"))
			{
				result = indent + "<d:" + property.y + " m:type=\"" + property.D + "\">" + ytj.NM(FormatDate(property.w)) + "</d:" + property.y + ">\r\n";
			}
			else if (property.D.Equals("Edm.Time") || property.D.Equals("Edm.TimeOfDay"))
			{
				result = indent + "<d:" + property.y + " m:type=\"" + property.D + "\">" + ytj.NM(FormatTime(property.w)) + "</d:" + property.y + ">\r\n";
			}
			else
			{
				// Any type outside the handled list throws, naming the CSDL page for the current
				// version.
				throw new ytV("The type " + property.D + " is not a recognized type. Please choose from the available types listed on " + (ODataVersion >= 4 ? "http://docs.oasis-open.org/odata/odata/v4.0/odata-v4.0-part3-csdl.html" : "http://www.odata.org/documentation/odata-version-3-0/common-schema-definition-language-csdl"));
			}
			return result;
		}
		/// <summary>
		/// Writes one property as a JSON member; an empty value becomes null for every type. Date
		/// and time types go through the same formatting as the ATOM path.
		/// </summary>
		private string FormatJsonProperty(yIP property, string indent)
		{
			string result = "";
			if (property.w.Equals(""))
			{
				result = indent + ytj.NH(property.y) + ": null";
			}
			else if (property.D.Equals("Edm.String") || property.D.Equals("Edm.Binary") || property.D.Equals("Edm.Duration") || property.D.Equals("") || property.D.Equals("Edm.Decimal") || property.D.Equals("Edm.Double") || property.D.Equals("Edm.Single") || property.D.Equals("Edm.Guid") || property.D.Equals("Edm.Int16") || property.D.Equals("Edm.Int32") || property.D.Equals("Edm.Int64") || property.D.Equals("Edm.SByte") || property.D.Equals("Edm.Byte") || property.D.Equals("Edm.Boolean"))
			{
				// Numbers and booleans are written unquoted: Edm.Int32 "42" gives isString false.
				// The values NaN, INF and -INF are always quoted, so Edm.Double "INF" gives
				// isString true.
				bool isString = !property.D.Equals("Edm.Boolean") && !property.D.Equals("Edm.Byte") && !property.D.Equals("Edm.SByte") && !property.D.Equals("Edm.Int16") && !property.D.Equals("Edm.Int32") && !property.D.Equals("Edm.Int64") && !property.D.Equals("Edm.Single") && !property.D.Equals("Edm.Double") && !property.D.Equals("Edm.Decimal") || (property.w.Equals("NaN") || property.w.Equals("INF") || property.w.Equals("-INF"));
				if (!isString && ytj.NX(property.w))
				{
					property.w = "null";
				}
				result = indent + ytj.NH(property.y) + ": " + ytj.Fg(property.w, isString);
			}
			else if (property.D.Equals("Edm.DateTime") || property.D.Equals("Edm.DateTimeOffset"))
			{
				result = indent + ytj.NH(property.y) + ": " + ytj.NH(FormatDateTime(property.w));
			}
			else if (property.D.Equals("Edm.Date"))
			{
				result = indent + ytj.NH(property.y) + ": " + ytj.NH(FormatDate(property.w));
			}
			else if (property.D.Equals("Edm.Time") || property.D.Equals("Edm.TimeOfDay"))
			{
				result = indent + ytj.NH(property.y) + ": " + ytj.NH(FormatTime(property.w));
			}
			else
			{
				throw new ytV("The type " + property.D + " is not a recognized type. Please choose from the available types listed on " + (ODataVersion >= 4 ? "http://docs.oasis-open.org/odata/odata/v4.0/odata-v4.0-part3-csdl.html" : "http://www.odata.org/documentation/odata-version-3-0/common-schema-definition-language-csdl"));
			}
			return result;
		}
		public string TrimQuotes(string value)
		{
			string result;
			// The Length > 1 check stops a single "\"" from counting as both the opening and the
			// closing quote.
			if (value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 1)
			{
				result = yqw.R(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Each formatter parses the value with DateParser.h and formats it with one of the static
		/// patterns, so a constructor override also applies here.
		/// </summary>
		protected internal string FormatDateTime(string value)
		{
			string result = DateParser.h(value).XM(DateTimeFormat);
			return result;
		}
		protected internal string FormatDate(string value)
		{
			string result = DateParser.h(value).XM(DateFormat);
			return result;
		}
		protected internal string FormatTime(string value)
		{
			string result = DateParser.h(value).XM(TimeFormat);
			return result;
		}
		private void SetAcceptHeader(wyZ request)
		{
			// An empty DataFormat counts as ATOM. JSON asks for full metadata from version 4 and
			// for the verbose format below it.
			if (DataFormat.Equals("ATOM") || DataFormat.Equals("XML") || DataFormat.Equals(""))
			{
				request.h("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else if (ODataVersion >= 4)
			{
				request.h("accept", "application/json;odata.metadata=full");
			}
			else
			{
				request.h("accept", "application/json;odata=verbose");
			}
		}
		/// <summary>
		/// Version 4 or later sends OData-MaxVersion 4.0; 3.x sends MaxDataServiceVersion "3.0"
		/// from GetVersionString; below 3 no version header is sent.
		/// </summary>
		private void SetVersionHeader(wyZ request)
		{
			Log(8, "Setting ODataVersion Header. Detected Version: " + ODataVersion);
			if (ODataVersion >= 4)
			{
				request.h("OData-MaxVersion", "4.0");
			}
			else if (ODataVersion >= 3 && ODataVersion < 4)
			{
				request.h("MaxDataServiceVersion", GetVersionString(ODataVersion));
			}
		}
		/// <summary>
		/// Rounds down into bands: 3.5 gives "3.0", 2.9 gives "2.0", and anything below 2,
		/// including 0 or negatives, gives "1.0".
		/// </summary>
		public string GetVersionString(double version)
		{
			string result;
			if (version >= 4)
			{
				result = "4.0";
			}
			else if (version >= 3 && version < 4)
			{
				result = "3.0";
			}
			else if (version >= 2 && version < 3)
			{
				result = "2.0";
			}
			else
			{
				result = "1.0";
			}
			return result;
		}
		public void SetBaseUrl(string url)
		{
			BaseUrl = url;
		}
		public void SetODataVersion(string version)
		{
			if (!ytj.NX(version))
			{
				// "3.0" and an en-US culture are passed to ytj.i along with the value. The stored
				// version then steers headers, verb defaults, namespaces and body layout for later
				// calls.
				ODataVersion = ytj.i(version, 3.0, CultureInfo.GetCultureInfo("en-US"));
				Log(8, "Detected ODataVersion set to: " + ODataVersion);
			}
		}
		public void SetDataFormat(string format)
		{
			// Only JSON or ATOM in any case is accepted, and the value is stored in upper case so
			// later exact checks against "JSON" or "ATOM" match.
			if (format.ToUpper().Equals("JSON") || format.ToUpper().Equals("ATOM"))
			{
				DataFormat = format.ToUpper();
			}
		}
		private void AddCustomHeaders(wyZ request)
		{
			if (!ytj.NX(this.Component.Ip("customheaders")))
			{
				string[] lines = ytj.Fl(this.Component.Ip("customheaders"), '\n');
				for (int index = 0; index < lines.Length; index++)
				{
					lines[index] = lines[index].Replace("\r", "");
					int colon = lines[index].IndexOf(':');
					// A line is used only when its colon is neither first nor last. "X-A: 1" gives
					// name "X-A" and value " 1", with the leading space kept.
					if (colon > 0 && lines[index].Length > colon + 1)
					{
						request.h(lines[index].Substring(0, colon), lines[index].Substring(colon + 1));
					}
				}
			}
		}
		protected internal void Log(int level, string message)
		{
			// Writes only when logfile and verbosity are both set and the ytj.i verbosity value is
			// at least level; every call in this class uses level 8.
			if (!ytj.NX(this.Component.Ip("logfile")) && !ytj.NX(this.Component.Ip("verbosity")) && !(ytj.i(this.Component.Ip("verbosity"), 1) < level))
			{
				yff.x(this.Component.Ip("logfile")).P(ytj.i(this.Component.Ip("verbosity"), 1), message);
			}
		}
		/// <summary>
		/// Source of every setting read through Ip and target of results written through Ht.
		/// </summary>
		protected internal yxw Component;
		/// <summary>
		/// Filled only by ParseProperties and read by the body builders in Insert and Update.
		/// </summary>
		protected internal yrf PrimitiveProperties = new yrf();
		protected internal yrf ComplexProperties = new yrf();
		protected internal string Charset = "utf-8";
		/// <summary>
		/// Once set, it takes priority over the url setting and the url argument in most request
		/// builders.
		/// </summary>
		protected internal string BaseUrl = "";
		/// <summary>
		/// "", "ATOM" or "JSON"; GetMetadata, Insert and Update can force it to "ATOM".
		/// </summary>
		protected internal string DataFormat = "";
		/// <summary>
		/// Starts at 3.0 and is updated by SetODataVersion, including the calls DetectVersion makes
		/// after each successful request.
		/// </summary>
		protected internal double ODataVersion = 3.0;
		protected internal yta DateParser = new yta();
		/// <summary>
		/// Static, so a change made by any instance's constructor affects all instances.
		/// </summary>
		protected internal static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		protected internal static string DateFormat = "yyyy-MM-dd";
		protected internal static string TimeFormat = "HH:mm:ss";
		/// <summary>
		/// Both namespaces end in '/' because the bodies append "metadata" and "scheme" directly to
		/// them.
		/// </summary>
		public static string ODataV4Namespace = "http://docs.oasis-open.org/odata/ns/";
		public static string ODataV3Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/";

	}
}
