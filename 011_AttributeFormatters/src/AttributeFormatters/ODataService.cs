/*
 * Turns inputs read from an execution context into OData HTTP requests, and hands each response to
 * payload, metadata or service-document readers that push output rows back into the same context.
 * Query, Insert, Update, Delete, ExecuteBatch and the link methods each build a fresh HttpRequest.
 * They add version, accept and custom headers, then send it through the private Get or Post
 * helpers, which add OAuth and cookie headers, turn error bodies into ServiceExceptions and update
 * odataVersion from the response headers. The instance keeps serviceUrl, dataFormat, odataVersion
 * and the two property caches between calls, so a version detected or a format forced by one call
 * changes the headers and body shape of later calls. Insert and Update first run ApplyProperties
 * to fill the caches from the parallel propertyname/propertyvalue/propertytype inputs, and then
 * serialize them as an ATOM entry or a JSON object.
 */
using System;
using System.Collections.Generic;
using System.Web;
namespace AttributeFormatters
{
	/// <summary>
	/// Every public operation depends on the context given to the constructor. Writes go through
	/// ApplyProperties and then FormatAtomProperty or FormatJsonProperty, while reads go through
	/// BuildUrl and then Get and a reader. odataVersion starts at 3 and is changed only by
	/// SetODataVersion, which DetectODataVersion calls after each successful Get or Post.
	/// </summary>
	internal class ODataService
	{
		/// <summary>
		/// Supplies every input, output and HTTP setting; the parameterless constructor leaves it
		/// null, and nearly every method here reads it.
		/// </summary>
		protected internal IExecutionContext context;
		/// <summary>
		/// Holds the scalar and collection properties built by ApplyProperties, keyed by property
		/// name; nothing in this class clears it, so entries stay from one call on an instance to
		/// the next.
		/// </summary>
		protected internal FormatCache properties = new FormatCache();
		/// <summary>
		/// Holds either ExpansionState groups, for properties given as dotted member names, or
		/// single ElementState values for whole complex properties, keyed by the complex property
		/// name; like properties it is never cleared here.
		/// </summary>
		protected internal FormatCache complexTypes = new FormatCache();
		/// <summary>
		/// Get records the charset input here whenever it decodes a response with that charset.
		/// </summary>
		protected internal string charset = "utf-8";
		/// <summary>
		/// Empty means "use the url input"; LoadServiceDocument and Query can fill it in, and Query
		/// makes sure a non-empty value ends in "/".
		/// </summary>
		protected internal string serviceUrl = "";
		/// <summary>
		/// Either "", "JSON" or "ATOM" once set through SetDataFormat; LoadMetadata, and Insert or
		/// Update below version 4, overwrite it with "ATOM".
		/// </summary>
		protected internal string dataFormat = "";
		/// <summary>
		/// Defaults to 3 until a response carries an OData-Version or DataServiceVersion header;
		/// values of 4 and above switch headers, namespaces, type prefixes and error paths to their
		/// version-4 forms.
		/// </summary>
		protected internal double odataVersion = 3;
		protected internal DateTimeValue valueFormatter = new DateTimeValue();
		/// <summary>
		/// Leaves context null, so it is usable only if context is assigned afterwards.
		/// </summary>
		public ODataService()
		{
		}
		/// <summary>
		/// A non-empty DateTimeFormat or DateFormat input replaces the static pattern, which
		/// changes the pattern used by every instance and not only this one.
		/// </summary>
		public ODataService(IExecutionContext executionContext)
		{
			context = executionContext;
			bool isEmpty = ParseHelper.IsNullOrEmpty(context.GetInput("DateTimeFormat"));
			if (!isEmpty)
			{
				DateTimeFormat = context.GetInput("DateTimeFormat");
			}
			isEmpty = ParseHelper.IsNullOrEmpty(context.GetInput("DateFormat"));
			if (!isEmpty)
			{
				DateFormat = context.GetInput("DateFormat");
			}
		}
		/// <summary>
		/// When the data input is non-empty no request is sent: that text and the format input are
		/// parsed directly. Otherwise the response body and its content type are used. A count of
		/// "countonly" produces a single row with odata:count instead of parsed entities.
		/// </summary>
		public void Query(string url, string target, string method)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			string data = context.GetInput("data");
			string format = context.GetInput("format");
			string count;
			ODataPayloadReader reader;
			// A null or empty method defaults to GET; anything else is upper-cased so that "post"
			// and "POST" both match below.
			bool check = !ParseHelper.IsNullOrEmpty(method);
			if (!check)
			{
				method = "GET";
			}
			else
			{
				method = method.ToUpper();
			}
			count = context.GetInput("count");
			check = !ParseHelper.IsNullOrEmpty(data);
			if (!check)
			{
				// Only the search, id and entityhref targets have their url built from query
				// inputs; for any other target the url argument is only checked to be http or
				// https and is sent unchanged.
				check = !target.Equals("search") && !target.Equals("id") && !target.Equals("entityhref");
				if (!check)
				{
					check = ParseHelper.IsNullOrEmpty(serviceUrl);
					if (!check)
					{
						url = BuildUrl(serviceUrl, target);
					}
					else
					{
						url = BuildUrl(url, target);
					}
				}
				else
				{
					url = this.ValidateUrl(url);
				}
				// For countonly no Accept header is set, because the response is a bare number
				// rather than an ATOM or JSON document.
				check = !ParseHelper.IsNullOrEmpty(count) && count.ToLower().Equals("countonly");
				if (!check)
				{
					SetAcceptHeader(request);
				}
				SetVersionHeader(request);
				AddCustomHeaders(request);
				// Turns "&apos;" back into a literal quote, for url text that was XML-escaped.
				url = ParseHelper.Replace(url, "&apos;", "'");
				// POST and GET are sent directly; any other verb, such as MERGE, is sent as a POST
				// with an x-http-method header naming the real verb.
				check = !method.Equals("POST");
				if (!check)
				{
					data = Post(url, "", request);
				}
				else
				{
					check = !method.Equals("GET");
					if (!check)
					{
						data = Get(url, request);
					}
					else
					{
						request.SetHeader("x-http-method", method);
						data = Post(url, "", request);
					}
				}
				// The parsed format comes from the response content type, so the format input
				// matters only when data is supplied directly.
				format = request.GetContentType();
			}
			// Falls back to "baseurl" only while serviceUrl is still empty. The reader then
			// resolves relative links against a base that ends in "/" when it is not empty.
			check = !ParseHelper.IsNullOrEmpty(serviceUrl) || ParseHelper.IsNullOrEmpty(context.GetInput("baseurl"));
			if (!check)
			{
				serviceUrl = context.GetInput("baseurl");
			}
			check = ParseHelper.IsNullOrEmpty(serviceUrl) || serviceUrl.EndsWith("/");
			if (!check)
			{
				serviceUrl = serviceUrl + "/";
			}
			// Example: count "CountOnly" lower-cases to "countonly", so the raw response text,
			// such as "42", becomes the odata:count output of one row.
			check = ParseHelper.IsNullOrEmpty(count) || !count.ToLower().Equals("countonly");
			if (!check)
			{
				context.GetOutput().SetAttribute("odata:count", data);
				context.PushRow();
			}
			else
			{
				// The reader resolves links against serviceUrl, which at this point is either
				// empty or ends in "/".
				reader = new ODataPayloadReader(context);
				reader.SetServiceUrl(serviceUrl);
				check = !target.Equals("id");
				if (!check)
				{
					// An id target asks for a single entity, so the reader is told the payload is
					// wrapped rather than a feed.
					reader.IsWrapped = true;
				}
				check = !"Singleton".Equals(context.GetInput("kind"));
				if (!check)
				{
					reader.IsSingleton = true;
				}
				check = ParseHelper.IsNullOrEmpty(context.GetInput("collectionformat"));
				if (!check)
				{
					reader.ResultFormat = context.GetInput("collectionformat").ToLower();
				}
				reader.ProcessPayload(data, format);
			}
		}
		/// <summary>
		/// Fetches $metadata from serviceUrl, or from the url input when serviceUrl is empty, and
		/// hands the text to a MetadataLoader together with the current version and format.
		/// </summary>
		public void LoadMetadata(bool includeDetails)
		{
			// Sets the instance format to ATOM for the rest of this object's life, not just for
			// this request.
			dataFormat = "ATOM";
			string url = "";
			HttpRequest request;
			string response;
			MetadataLoader loader;
			bool check = ParseHelper.IsNullOrEmpty(serviceUrl);
			if (!check)
			{
				url = BuildUrl(serviceUrl, "metadata");
			}
			else
			{
				url = BuildUrl(context.GetInput("url"), "metadata");
			}
			request = new HttpRequest(context.GetHttpSettings());
			SetVersionHeader(request);
			AddCustomHeaders(request);
			// A custom Accept header from AddCustomHeaders is removed so that the service returns
			// its default metadata representation.
			check = !request.RequestHeaders().Contains("accept");
			if (!check)
			{
				request.RequestHeaders().Remove("accept");
			}
			response = Get(url, request);
			loader = new MetadataLoader(context);
			Log(8, "Parsing metadata. Detected ODataVersion: " + odataVersion);
			// The version is passed as its default string form, e.g. 4.0 becomes "4" and 3.0
			// becomes "3".
			loader.SetODataVersion(string.Concat(new object[]
			{
				odataVersion
			}));
			loader.SetDataFormat(dataFormat);
			loader.ProcessMetadata(response, includeDetails);
		}
		/// <summary>
		/// Gets the service root document and passes it with its content type to a
		/// ServiceDocumentReader; the root comes from serviceUrl or the url input and must be an
		/// http or https url.
		/// </summary>
		public void LoadServiceDocument()
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			string url = "";
			string response;
			ServiceDocumentReader reader;
			bool check = ParseHelper.IsNullOrEmpty(serviceUrl);
			if (!check)
			{
				url = this.ValidateUrl(serviceUrl);
			}
			else
			{
				url = this.ValidateUrl(context.GetInput("url"));
			}
			// Adds a trailing "/" so that a root given as ".../svc" is requested as ".../svc/".
			check = url.EndsWith("/");
			if (!check)
			{
				url += "/";
			}
			// When serviceUrl was empty it takes the checked root with its "/", and later calls on
			// this instance resolve against it.
			check = !ParseHelper.IsNullOrEmpty(serviceUrl);
			if (!check)
			{
				serviceUrl = url;
			}
			SetAcceptHeader(request);
			// At version 4 or above the Accept header set just before is replaced with plain
			// application/json.
			check = !(odataVersion >= 4);
			if (!check)
			{
				request.RequestHeaders().Set("accept", "application/json");
			}
			SetVersionHeader(request);
			AddCustomHeaders(request);
			response = Get(url, request);
			reader = new ServiceDocumentReader(context);
			reader.serviceUrl = serviceUrl;
			reader.SetLink(response, request.GetContentType());
		}
		/// <summary>
		/// Builds an entity from the property inputs and posts it to the entity set. An ETag header
		/// goes to entry:entry@etag. A 204 reply yields a row with the entity id header, if any.
		/// Any other reply must have a body, which is parsed as the created entry.
		/// </summary>
		public void Insert(string method)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			string url;
			string response;
			string body;
			string links;
			string fragment;
			IResultCursor keys;
			string key;
			ElementState property;
			string formatted;
			ExpansionState complexType;
			IResultCursor complexKeys;
			string complexKey;
			string ns;
			string entry;
			int index;
			string json;
			ODataPayloadReader reader;
			// Below version 4, or while no format is set, the body is always ATOM; JSON is sent
			// only when the version is 4 or above and SetDataFormat chose JSON.
			bool check = !(odataVersion < 4) && !dataFormat.Equals("");
			if (!check)
			{
				dataFormat = "ATOM";
			}
			check = !ParseHelper.IsNullOrEmpty(method);
			if (!check)
			{
				method = "POST";
			}
			else
			{
				method = method.ToUpper();
			}
			url = "";
			check = ParseHelper.IsNullOrEmpty(serviceUrl);
			if (!check)
			{
				url = BuildUrl(serviceUrl, "insert");
			}
			else
			{
				url = BuildUrl(context.GetInput("url"), "insert");
			}
			// Fills the caches from the inputs; a property name that is already cached from an
			// earlier call on this instance makes ApplyProperties throw.
			ApplyProperties();
			response = "";
			SetAcceptHeader(request);
			SetVersionHeader(request);
			AddCustomHeaders(request);
			body = "";
			// Link inputs are inserted as given, joined with "\r\n" for ATOM and ",\r\n" for JSON.
			links = BuildLinks(context, dataFormat);
			check = !dataFormat.Equals("ATOM");
			if (!check)
			{
				request.SetContentType("application/atom+xml");
				fragment = "";
				keys = properties.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					property = (ElementState)properties.Get(key);
					// A collection property's value text is copied as-is, so it must already be
					// the complete markup for the collection.
					check = !property.Value.StartsWith("#Collection(");
					if (!check)
					{
						fragment = fragment + property.Namespace + "\r\n";
					}
					else
					{
						formatted = FormatAtomProperty(property, "      ");
						fragment += formatted;
					}
				}
				keys = complexTypes.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					// An ExpansionState becomes a d: element named by its key and typed by its
					// Type, with one child per member; a plain ElementState is written as one
					// element holding its raw value.
					check = !(complexTypes.Get(key) is ExpansionState);
					if (!check)
					{
						complexType = (ExpansionState)complexTypes.Get(key);
						complexKeys = complexType.Options.Keys();
						// Version 4 type names carry a leading "#", e.g. "#NS.Address"; below 4
						// the bare name "NS.Address" is written.
						fragment = fragment + "      <d:" + complexType.Key + " m:type=\"" + ((odataVersion >= 4) ? "#" : "") + complexType.Type + "\">\r\n";
						while (complexKeys.MoveNext())
						{
							complexKey = (string)complexKeys.Current();
							property = (ElementState)complexType.Options.Get(complexKey);
							formatted = FormatAtomProperty(property, "        ");
							fragment += formatted;
						}
						fragment = fragment + "      </d:" + complexType.Key + ">\r\n";
					}
					else
					{
						check = !(complexTypes.Get(key) is ElementState);
						if (!check)
						{
							property = (ElementState)complexTypes.Get(key);
							fragment = fragment + "      <d:" + property.Prefix + " m:type=\"" + ((odataVersion >= 4) ? "#" : "") + property.Value + "\">";
							fragment += property.Namespace;
							fragment = fragment + "</d:" + property.Prefix + ">\r\n";
						}
					}
				}
				// Version 4 uses ODataNamespace, and lower versions use DataServicesNamespace, for
				// both the d: and m: prefixes and the category scheme.
				ns = ODataNamespace;
				check = !(odataVersion < 4);
				if (!check)
				{
					ns = DataServicesNamespace;
				}
				// The category term is schemanamespace + "." + entityname, XML-escaped; the link
				// block is included only when at least one link input exists.
				entry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<entry xmlns:d=\"" + ns + "\"\r\n  xmlns:m=\"" + ns + "metadata\"\r\n  xmlns=\"http://www.w3.org/2005/Atom\">\r\n  <category scheme=\"" + ns + "scheme\" term=\"" + ParseHelper.XmlEncode(context.GetInput("schemanamespace") + "." + context.GetInput("entityname")) + "\"/>\r\n" + (ParseHelper.IsNullOrEmpty(links) ? "" : (links + "\r\n")) + "  <content type=\"application/xml\">\r\n    <m:properties>\r\n" + fragment + "    </m:properties>\r\n  </content>\r\n</entry>";
				body = entry;
			}
			else
			{
				request.SetContentType("application/json");
				// The JSON body always starts with @odata.type, so each later member can be added
				// with a leading ",\r\n".
				fragment = "  \"@odata.type\": " + ParseHelper.JsonQuote("#" + context.GetInput("schemanamespace") + "." + context.GetInput("entityname"));
				keys = properties.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					property = (ElementState)properties.Get(key);
					check = !property.Value.StartsWith("#Collection(");
					if (!check)
					{
						// A collection value is written unquoted, as raw JSON after the name.
						fragment = fragment + ",\r\n  \"" + property.Prefix + "\": " + property.Namespace;
					}
					else
					{
						formatted = FormatJsonProperty(property, "  ");
						fragment = fragment + ",\r\n" + formatted;
					}
				}
				keys = complexTypes.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					check = !(complexTypes.Get(key) is ExpansionState);
					if (!check)
					{
						complexType = (ExpansionState)complexTypes.Get(key);
						complexKeys = complexType.Options.Keys();
						fragment = fragment + ",\r\n  \"" + complexType.Key + "\": {\r\n";
						// index starts at 1 and a comma goes before every member except the first,
						// so a group with members a and b becomes "a,\r\nb".
						for (index = 1; complexKeys.MoveNext(); index++)
						{
							check = index <= 1;
							if (!check)
							{
								fragment += ",\r\n";
							}
							complexKey = (string)complexKeys.Current();
							property = (ElementState)complexType.Options.Get(complexKey);
							formatted = FormatJsonProperty(property, "    ");
							fragment += formatted;
						}
						fragment += "\r\n  }\r\n";
					}
					else
					{
						check = !(complexTypes.Get(key) is ElementState);
						if (!check)
						{
							property = (ElementState)complexTypes.Get(key);
							fragment = fragment + ",\r\n  \"" + property.Prefix + "\": " + property.Namespace + "\r\n";
						}
					}
				}
				// Because fragment always holds at least @odata.type, a ",\r\n" separator is put
				// before the links whenever any are given.
				json = "{\r\n" + fragment + ((!ParseHelper.IsNullOrEmpty(links) && !ParseHelper.IsNullOrEmpty(fragment)) ? ",\r\n" : "") + (ParseHelper.IsNullOrEmpty(links) ? "" : links) + "\r\n}";
				body = json;
			}
			// A POST is sent directly; any other verb goes as a POST with x-http-method, the same
			// way Query sends its verbs.
			check = !method.Equals("POST");
			if (!check)
			{
				response = Post(url, body, request);
			}
			else
			{
				request.SetHeader("x-http-method", method);
				response = Post(url, body, request);
			}
			// The ETag is stored before the status is checked, so it is output on both the 204
			// path and the body path.
			check = !request.ResponseHeaders().ContainsKey("etag");
			if (!check)
			{
				context.SetOutput("entry:entry@etag", (string)request.ResponseHeaders().Get("etag"));
			}
			// A 204 reply has no entity body; the OData-EntityId header, when present, supplies
			// the new entity's id.
			check = !request.StatusLine().EndsWith("204 No Content");
			if (!check)
			{
				check = !request.ResponseHeaders().ContainsKey("odata-entityid");
				if (!check)
				{
					context.SetOutput("entry:id", (string)request.ResponseHeaders().Get("odata-entityid"));
				}
				context.PushRow();
			}
			else
			{
				// Post does not check for an empty body itself, so an empty non-204 reply is
				// reported here with the decoded url and the error text.
				check = (response != null && !response.Equals(""));
				if (!check)
				{
					throw new ServiceException("Unable to post data to " + DecodeUrl(url) + "\r\n" + request.ErrorResponse());
				}
				reader = new ODataPayloadReader(context);
				reader.IsWrapped = true;
				check = ParseHelper.IsNullOrEmpty(context.GetInput("collectionformat"));
				if (!check)
				{
					reader.ResultFormat = context.GetInput("collectionformat").ToLower();
				}
				reader.ProcessPayload(response, request.GetContentType());
			}
		}
		/// <summary>
		/// Sends the property inputs to the entity given by the id input and outputs success and
		/// that id as one row. The default verb is PATCH at version 4 and above, and MERGE below.
		/// </summary>
		public void Update(string method)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			string url;
			bool useEtags;
			string body;
			string links;
			string fragment;
			IResultCursor keys;
			string key;
			ElementState property;
			string formatted;
			ExpansionState complexType;
			IResultCursor complexKeys;
			string complexKey;
			string ns;
			string entry;
			int index;
			string json;
			bool check = !(odataVersion < 4) && !dataFormat.Equals("");
			if (!check)
			{
				dataFormat = "ATOM";
			}
			check = !ParseHelper.IsNullOrEmpty(method);
			// With no method given, the verb depends on the version detected so far, so an earlier
			// Get that found OData-Version 4.0 turns the default into PATCH.
			if (!check)
			{
				check = !(odataVersion >= 4);
				if (!check)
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
			url = "";
			// The id input is both the target url and the entity id written into the body; without
			// it the update is refused.
			check = ParseHelper.IsNullOrEmpty(context.GetInput("id"));
			if (!check)
			{
				url = this.ValidateUrl(context.GetInput("id"));
			}
			else
			{
				throw new ServiceException("You must specify the id in order to perform an update operation.");
			}
			// entityId is captured before customurlparams are appended, so the <id> element and
			// @odata.id never carry the query string.
			string entityId = url;
			check = ParseHelper.IsNullOrEmpty(context.GetInput("customurlparams"));
			if (!check)
			{
				url = url + "?" + context.GetInput("customurlparams");
			}
			SetAcceptHeader(request);
			SetVersionHeader(request);
			AddCustomHeaders(request);
			// This content type is replaced later by the ATOM or JSON branch; it stays in effect
			// only if dataFormat is neither "ATOM" nor "JSON".
			check = !dataFormat.Equals("JSON");
			if (!check)
			{
				request.SetContentType("application/json");
			}
			else
			{
				request.SetContentType("application/xml");
			}
			// ETags are used unless useetags parses to false; the etag input is sent as If-Match,
			// and "*" is sent when it is empty, so the update is still conditional.
			useEtags = true;
			check = ParseHelper.IsNullOrEmpty(context.GetInput("useetags"));
			if (!check)
			{
				useEtags = BoolParser.ParseBool(context.GetInput("useetags"));
			}
			check = !useEtags;
			if (!check)
			{
				check = ParseHelper.IsNullOrEmpty(context.GetInput("etag"));
				if (!check)
				{
					request.SetHeader("If-Match", context.GetInput("etag"));
				}
				else
				{
					request.SetHeader("If-Match", "*");
				}
			}
			ApplyProperties();
			body = "";
			links = BuildLinks(context, dataFormat);
			check = !dataFormat.Equals("ATOM");
			if (!check)
			{
				request.SetContentType("application/atom+xml");
				fragment = "";
				keys = properties.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					property = (ElementState)properties.Get(key);
					check = !property.Value.StartsWith("#Collection(");
					if (!check)
					{
						fragment = fragment + property.Namespace + "\r\n";
					}
					else
					{
						formatted = FormatAtomProperty(property, "      ");
						fragment += formatted;
					}
				}
				keys = complexTypes.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					check = !(complexTypes.Get(key) is ExpansionState);
					if (!check)
					{
						complexType = (ExpansionState)complexTypes.Get(key);
						complexKeys = complexType.Options.Keys();
						fragment = fragment + "      <d:" + complexType.Key + " m:type=\"" + ((odataVersion >= 4) ? "#" : "") + complexType.Type + "\">\r\n";
						while (complexKeys.MoveNext())
						{
							complexKey = (string)complexKeys.Current();
							property = (ElementState)complexType.Options.Get(complexKey);
							formatted = FormatAtomProperty(property, "        ");
							fragment += formatted;
						}
						fragment = fragment + "      </d:" + complexType.Key + ">\r\n";
					}
					else
					{
						check = !(complexTypes.Get(key) is ElementState);
						if (!check)
						{
							property = (ElementState)complexTypes.Get(key);
							fragment = fragment + "      <d:" + property.Prefix + " m:type=\"" + ((odataVersion >= 4) ? "#" : "") + property.Value + "\">";
							fragment += property.Namespace;
							fragment = fragment + "</d:" + property.Prefix + ">\r\n";
						}
					}
				}
				ns = ODataNamespace;
				check = !(odataVersion < 4);
				if (!check)
				{
					ns = DataServicesNamespace;
				}
				// Unlike Insert, the entry names its target with an <id> element holding the
				// XML-escaped entity url.
				entry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<entry xmlns:d=\"" + ns + "\"\r\n  xmlns:m=\"" + ns + "metadata\"\r\n  xmlns=\"http://www.w3.org/2005/Atom\">\r\n  <id>" + ParseHelper.XmlEncode(entityId) + "</id>\r\n  <category scheme=\"" + ns + "scheme\" term=\"" + ParseHelper.XmlEncode(context.GetInput("schemanamespace") + "." + context.GetInput("entityname")) + "\" />\r\n" + (ParseHelper.IsNullOrEmpty(links) ? "" : (links + "\r\n")) + "  <content type=\"application/xml\">\r\n    <m:properties>\r\n" + fragment + "    </m:properties>\r\n  </content>\r\n</entry>";
				body = entry;
			}
			else
			{
				request.SetContentType("application/json");
				fragment = "  \"@odata.type\": " + ParseHelper.JsonQuote("#" + context.GetInput("schemanamespace") + "." + context.GetInput("entityname"));
				// The JSON body carries @odata.id right after @odata.type, so the members that
				// follow have the same leading-comma form as in Insert.
				fragment = fragment + ",\r\n  \"@odata.id\": " + ParseHelper.JsonQuote(entityId);
				keys = properties.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					property = (ElementState)properties.Get(key);
					check = !property.Value.StartsWith("#Collection(");
					if (!check)
					{
						fragment = fragment + ",\r\n  \"" + property.Prefix + "\": " + property.Namespace;
					}
					else
					{
						formatted = FormatJsonProperty(property, "  ");
						fragment = fragment + ",\r\n" + formatted;
					}
				}
				keys = complexTypes.Keys();
				while (keys.MoveNext())
				{
					key = (string)keys.Current();
					check = !(complexTypes.Get(key) is ExpansionState);
					if (!check)
					{
						complexType = (ExpansionState)complexTypes.Get(key);
						complexKeys = complexType.Options.Keys();
						fragment = fragment + ",\r\n  \"" + complexType.Key + "\": {\r\n";
						for (index = 1; complexKeys.MoveNext(); index++)
						{
							check = index <= 1;
							if (!check)
							{
								fragment += ",\r\n";
							}
							complexKey = (string)complexKeys.Current();
							property = (ElementState)complexType.Options.Get(complexKey);
							formatted = FormatJsonProperty(property, "    ");
							fragment += formatted;
						}
						fragment += "\r\n  }\r\n";
					}
					else
					{
						check = !(complexTypes.Get(key) is ElementState);
						if (!check)
						{
							property = (ElementState)complexTypes.Get(key);
							fragment = fragment + ",\r\n  \"" + property.Prefix + "\": " + property.Namespace + "\r\n";
						}
					}
				}
				json = "{\r\n" + fragment + ((!ParseHelper.IsNullOrEmpty(links) && !ParseHelper.IsNullOrEmpty(fragment)) ? ",\r\n" : "") + (ParseHelper.IsNullOrEmpty(links) ? "" : links) + "\r\n}";
				body = json;
			}
			check = !method.Equals("POST");
			if (!check)
			{
				Post(url, body, request);
			}
			else
			{
				request.SetHeader("x-http-method", method);
				Post(url, body, request);
			}
			// The response body is not read; reaching this line only means Post raised no
			// exception.
			context.SetOutput("success", "true");
			context.SetOutput("id", context.GetInput("id"));
			context.PushRow();
		}
		/// <summary>
		/// Deletes the entity at the id input, with the same id checks, customurlparams handling,
		/// ETag rules and verb tunnelling as Update, and sends an empty body.
		/// </summary>
		public void Delete(string method)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			string url = "";
			bool useEtags;
			bool check = !ParseHelper.IsNullOrEmpty(method);
			if (!check)
			{
				method = "DELETE";
			}
			else
			{
				method = method.ToUpper();
			}
			check = ParseHelper.IsNullOrEmpty(context.GetInput("id"));
			if (!check)
			{
				url = this.ValidateUrl(context.GetInput("id"));
			}
			else
			{
				throw new ServiceException("You must specify the id in order to perform a delete operation.");
			}
			check = ParseHelper.IsNullOrEmpty(context.GetInput("customurlparams"));
			if (!check)
			{
				url = url + "?" + context.GetInput("customurlparams");
			}
			SetVersionHeader(request);
			AddCustomHeaders(request);
			// As in Update, If-Match is sent unless useetags is false, falling back to "*" when no
			// etag is given.
			useEtags = true;
			check = ParseHelper.IsNullOrEmpty(context.GetInput("useetags"));
			if (!check)
			{
				useEtags = BoolParser.ParseBool(context.GetInput("useetags"));
			}
			check = !useEtags;
			if (!check)
			{
				check = ParseHelper.IsNullOrEmpty(context.GetInput("etag"));
				if (!check)
				{
					request.SetHeader("If-Match", context.GetInput("etag"));
				}
				else
				{
					request.SetHeader("If-Match", "*");
				}
			}
			// DELETE is not sent with the HTTP DELETE verb here; unless the method is POST it goes
			// as a POST carrying x-http-method.
			check = !method.Equals("POST");
			if (!check)
			{
				Post(url, "", request);
			}
			else
			{
				request.SetHeader("x-http-method", method);
				Post(url, "", request);
			}
			context.SetOutput("success", "true");
			context.SetOutput("id", context.GetInput("id"));
			context.PushRow();
		}
		/// <summary>
		/// Posts the prepared multipart text from postdata to the $batch endpoint, then splits the
		/// multipart response and yields, for each part, an error row, a success row or parsed
		/// entities.
		/// </summary>
		public void ExecuteBatch()
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			AddCustomHeaders(request);
			string url = "";
			bool continueOnError;
			string postData;
			string batchId;
			MultipartReader multipart;
			string format;
			NodeList parts;
			int partIndex;
			string part;
			string[] lines;
			int lineIndex;
			ODataPayloadReader reader;
			string content;
			string error;
			bool check = ParseHelper.IsNullOrEmpty(serviceUrl);
			if (!check)
			{
				// A "/" is added only when the root lacks one, so ".../svc" and ".../svc/" both
				// become ".../svc/$batch".
				url = serviceUrl + (serviceUrl.EndsWith("/") ? "" : "/") + "$batch";
			}
			else
			{
				url = context.GetInput("url") + (context.GetInput("url").EndsWith("/") ? "" : "/") + "$batch";
			}
			check = ParseHelper.IsNullOrEmpty(context.GetInput("customurlparams"));
			if (!check)
			{
				url = url + "?" + context.GetInput("customurlparams");
			}
			continueOnError = false;
			check = ParseHelper.IsNullOrEmpty(context.GetInput("continueonerror"));
			if (!check)
			{
				continueOnError = ParseHelper.ParseBool(context.GetInput("continueonerror"), false);
			}
			SetVersionHeader(request);
			// The continue-on-error preference is sent only at version 4 or above, and only when
			// continueonerror parses to true.
			check = (odataVersion < 4 || !continueOnError);
			if (!check)
			{
				request.SetHeader("Prefer", "odata.continue-on-error=\"true\"");
			}
			postData = context.GetInput("postdata");
			batchId = context.GetInput("batchid");
			// The boundary is "batch_" + batchid, so postdata must use that same boundary text for
			// the service to split it.
			request.SetContentType("multipart/mixed; boundary=batch_" + batchId);
			string responseText = this.Post(url, postData, request);
			multipart = new MultipartReader();
			multipart.Load(responseText);
			multipart.Parse();
			format = "";
			parts = new NodeList();
			partIndex = 0;
			// Each part is converted to text and split into lines, to find its content type and to
			// cut off its headers.
			while (partIndex < multipart.PartCount())
			{
				part = ParseHelper.ToText(multipart.GetPart(partIndex));
				lines = ParseHelper.Split(part, "\r\n");
				lineIndex = 0;
				while (lineIndex < lines.Length)
				{
					// Only the first Content-Type line in the whole response sets format; after
					// that format is fixed for every part. On that line "json" wins over "atom" or
					// "xml".
					check = !format.Equals("") || !lines[lineIndex].StartsWith("Content-Type:");
					if (!check)
					{
						check = lines[lineIndex].IndexOf("atom") <= 0 && lines[lineIndex].IndexOf("xml") <= 0;
						if (!check)
						{
							format = "atom";
						}
						check = lines[lineIndex].IndexOf("json") <= 0;
						if (!check)
						{
							format = "json";
						}
					}
					lineIndex++;
				}
				// Example: a part "H: v\r\n\r\nBODY" has its "\r\n\r\n" at index 4, so the text
				// kept starts at 6, which is "\r\nBODY"; a part with no body leaves just "\r\n".
				check = part.IndexOf("\r\n\r\n") <= -1;
				if (!check)
				{
					parts.Add(NameMatcher.Substring(part, part.IndexOf("\r\n\r\n") + 2));
				}
				partIndex++;
			}
			for (partIndex = 0; partIndex < parts.Count(); partIndex++)
			{
				reader = new ODataPayloadReader(context);
				content = (string)parts.Get(partIndex);
				// Every part is checked for an error body first; with continueonerror an error
				// gives an error_message row and processing goes on, and without it the first
				// error is thrown.
				error = ParseError(content, format);
				check = ParseHelper.IsNullOrEmpty(error) || !continueOnError;
				if (!check)
				{
					context.SetOutput("error_message", error);
					context.PushRow();
				}
				else
				{
					check = ParseHelper.IsNullOrEmpty(error);
					if (!check)
					{
						throw new ServiceException(error);
					}
					// A part whose kept text is empty or just "\r\n", such as a reply to a change
					// with no body, gives a success row instead of being parsed.
					check = (!ParseHelper.IsNullOrEmpty(content) && !content.Equals("\r\n"));
					if (!check)
					{
						context.SetOutput("success", "true");
						context.PushRow();
					}
					else
					{
						reader.IsSingleton = true;
						reader.ProcessPayload(content, format);
					}
				}
			}
		}
		/// <summary>
		/// GETs entity/$links/navigationProperty and passes the response text to the collector's
		/// FormatTime.
		/// </summary>
		public void SetLink(string entityUrl, string navigationProperty)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			AddCustomHeaders(request);
			string url;
			string response;
			AtomLinkCollector collector;
			bool check = entityUrl.EndsWith("/");
			if (!check)
			{
				entityUrl += "/";
			}
			url = entityUrl + "$links/" + navigationProperty;
			response = this.Get(url, request);
			collector = new AtomLinkCollector(context);
			collector.FormatTime(response);
		}
		/// <summary>
		/// Posts a &lt;uri&gt; document naming targetUrl to entity/$links/navigationProperty,
		/// adding a "/" to entityUrl when needed, and outputs a success row.
		/// </summary>
		public void AddReference(string entityUrl, string targetUrl, string navigationProperty)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			request.SetContentType("application/xml");
			AddCustomHeaders(request);
			string url;
			string ns;
			string body;
			string response;
			bool check = entityUrl.EndsWith("/");
			if (!check)
			{
				entityUrl += "/";
			}
			url = entityUrl + "$links/" + navigationProperty;
			ns = ODataNamespace;
			// The uri element takes the same namespace as ATOM entries: ODataNamespace at version
			// 4 and above, and DataServicesNamespace below.
			check = !(odataVersion < 4);
			if (!check)
			{
				ns = DataServicesNamespace;
			}
			string[] parts = new string[5];
			parts[0] = "<uri xmlns=\"";
			parts[1] = ns;
			parts[2] = "\">";
			parts[3] = targetUrl;
			parts[4] = "</uri>";
			body = string.Concat(parts);
			response = this.Post(url, body, request);
			context.SetOutput("success", "true");
			context.PushRow();
		}
		/// <summary>
		/// Deletes one link under entity/$links/, named by link, which may be a bare segment or a
		/// full url.
		/// </summary>
		public void DeleteLink(string entityUrl, string link)
		{
			HttpRequest request = new HttpRequest(context.GetHttpSettings());
			request.SetContentType("application/xml");
			AddCustomHeaders(request);
			string url;
			string response;
			bool check = entityUrl.EndsWith("/");
			if (!check)
			{
				entityUrl += "/";
			}
			url = entityUrl + "$links/";
			// One trailing "/" is removed first, so that a full url's last segment is not empty.
			check = !link.EndsWith("/");
			if (!check)
			{
				link = NameMatcher.Substring(link, 0, link.Length - 1);
			}
			// Example: a link starting with "http" and ending "/Orders(1)/" loses its "/", then
			// keeps only the text after the last "/", giving "Orders(1)".
			check = !link.StartsWith("http");
			if (!check)
			{
				link = NameMatcher.Substring(link, link.LastIndexOf('/') + 1, link.Length);
			}
			url += link;
			// This calls request.Delete directly instead of Post, so no OAuth header is added, no
			// version header is sent and no error body is parsed here.
			response = request.Delete(url);
			context.SetOutput("success", "true");
			context.PushRow();
		}
		private string ValidateUrl(string url)
		{
			string result;
			bool valid = url.ToLower().IndexOf("https://") != -1 || (url.ToLower().IndexOf("http://") != -1);
			if (!valid)
			{
				throw new ServiceException("The url must be a valid http or https url.");
			}
			result = url;
			return result;
		}
		/// <summary>
		/// Returns the request url for a target. "metadata" gives root$metadata, "insert" gives the
		/// encoded entity set, and "search", "id" and "entityhref" give a query url. Any other
		/// target returns "". customurlparams is appended for every target that returns a url.
		/// </summary>
		public string BuildUrl(string baseUrl, string target)
		{
			string root = this.ValidateUrl(baseUrl);
			string url = "";
			string query;
			string expand;
			string count;
			string customOptions;
			string result;
			// id and entityhref targets name an exact resource, so no "/" is added to them.
			bool check = root.EndsWith("/") || target.Equals("id") || target.Equals("entityhref");
			if (!check)
			{
				root += "/";
			}
			check = !target.Equals("metadata");
			if (!check)
			{
				url = root + "$metadata";
				check = ParseHelper.IsNullOrEmpty(context.GetInput("customurlparams"));
				if (!check)
				{
					url = url + "?" + context.GetInput("customurlparams");
				}
			}
			else
			{
				check = !target.Equals("insert");
				if (!check)
				{
					url = root + EncodeUrl(context.GetInput("entityset"));
					check = ParseHelper.IsNullOrEmpty(context.GetInput("customurlparams"));
					if (!check)
					{
						url = url + "?" + context.GetInput("customurlparams");
					}
				}
				else
				{
					check = !target.Equals("search") && !target.Equals("id") && !target.Equals("entityhref");
					if (!check)
					{
						// A non-empty directurl is checked and returned at once, and every other
						// query input is then ignored.
						check = ParseHelper.IsNullOrEmpty(context.GetInput("directurl"));
						if (!check)
						{
							result = this.ValidateUrl(context.GetInput("directurl"));
							return result;
						}
						query = "";
						expand = "";
						check = ParseHelper.IsNullOrEmpty(context.GetInput("expand"));
						if (!check)
						{
							// An expand beginning "Inline" loses its first six characters and
							// every ",Inline", e.g. "InlineOrders,InlineItems" becomes
							// "Orders,Items".
							expand = context.GetInput("expand");
							check = !expand.StartsWith("Inline");
							if (!check)
							{
								expand = NameMatcher.Substring(expand, 6, expand.Length);
								expand = ParseHelper.Replace(expand, ",Inline", "");
							}
						}
						count = context.GetInput("count");
						// An id target gets just root + "?", so only expand, customqueryoptions,
						// customurlparams and skiptoken can follow it.
						check = !target.Equals("id");
						if (!check)
						{
							query = root + "?";
						}
						else
						{
							check = !target.Equals("entityhref");
							if (!check)
							{
								query = root;
							}
							else
							{
								// A search needs an entity set; the set name is URL-encoded and
								// appended to the root, which ends in "/".
								check = !ParseHelper.IsNullOrEmpty(context.GetInput("entityset"));
								if (!check)
								{
									throw new ServiceException("Either specify a directurl, or enter the entityset and url to the Odata services file.");
								}
								query = root + EncodeUrl(context.GetInput("entityset"));
							}
							// countonly asks for the set's /$count resource; it also drops
							// orderby, skip, top and expand below.
							check = (ParseHelper.IsNullOrEmpty(count) || !count.ToLower().Equals("countonly"));
							if (!check)
							{
								query += "/$count";
							}
							query += "?";
							// inlinecount adds "$count=true&" at version 4 and above and
							// "$inlinecount=allpages&" below.
							check = (ParseHelper.IsNullOrEmpty(count) || !count.ToLower().Equals("inlinecount"));
							if (!check)
							{
								check = !(odataVersion >= 4);
								if (!check)
								{
									query += "$count=true&";
								}
								else
								{
									query += "$inlinecount=allpages&";
								}
							}
							check = ParseHelper.IsNullOrEmpty(context.GetInput("select"));
							if (!check)
							{
								// $select is left out when the select input is 1000 characters or
								// longer; shorter values have their spaces removed before
								// encoding.
								check = (context.GetInput("select").Length >= 1000);
								if (!check)
								{
									query = query + "$select=" + EncodeUrl(ParseHelper.Replace(context.GetInput("select"), " ", "")) + "&";
								}
							}
							check = ParseHelper.IsNullOrEmpty(context.GetInput("filter"));
							if (!check)
							{
								query = query + "$filter=" + EncodeUrl(context.GetInput("filter")) + "&";
							}
							// These options are added only when count is not countonly; each one
							// ends in "&" so the next can be appended directly.
							check = (ParseHelper.IsNullOrEmpty(context.GetInput("orderby")) || count.ToLower().Equals("countonly"));
							if (!check)
							{
								query = query + "$orderby=" + EncodeUrl(context.GetInput("orderby")) + "&";
							}
							check = (ParseHelper.IsNullOrEmpty(context.GetInput("skip")) || count.ToLower().Equals("countonly"));
							if (!check)
							{
								query = query + "$skip=" + EncodeUrl(ParseHelper.Replace(context.GetInput("skip"), " ", "")) + "&";
							}
							check = (ParseHelper.IsNullOrEmpty(context.GetInput("top")) || count.ToLower().Equals("countonly"));
							if (!check)
							{
								query = query + "$top=" + EncodeUrl(ParseHelper.Replace(context.GetInput("top"), " ", "")) + "&";
							}
						}
						check = (ParseHelper.IsNullOrEmpty(expand) || count.ToLower().Equals("countonly"));
						if (!check)
						{
							query = query + "$expand=" + EncodeUrl(expand) + "&";
						}
						// A leading "&" on customqueryoptions is removed, because the text before
						// it already ends in "&" or "?".
						check = ParseHelper.IsNullOrEmpty(context.GetInput("customqueryoptions"));
						if (!check)
						{
							customOptions = context.GetInput("customqueryoptions");
							check = !customOptions.StartsWith("&");
							if (!check)
							{
								customOptions = NameMatcher.Substring(customOptions, 1, customOptions.Length);
							}
							query += customOptions;
						}
						// customurlparams and skiptoken are appended raw, with no separator, so
						// they must carry any "&" they need.
						check = ParseHelper.IsNullOrEmpty(context.GetInput("customurlparams"));
						if (!check)
						{
							query += context.GetInput("customurlparams");
						}
						check = ParseHelper.IsNullOrEmpty(context.GetInput("skiptoken"));
						if (!check)
						{
							query += context.GetInput("skiptoken");
						}
						// The last "&" is trimmed, e.g. ".../Orders?$filter=x&$top=5&" becomes
						// ".../Orders?$filter=x&$top=5".
						check = !query.EndsWith("&");
						if (!check)
						{
							query = NameMatcher.Substring(query, 0, query.Length - 1);
						}
						url = query;
					}
				}
			}
			result = url;
			return result;
		}
		/// <summary>
		/// Percent-encodes one value through UriEncoder with format 3; DecodeUrl reverses it with
		/// the same format for error messages.
		/// </summary>
		private string EncodeUrl(string value)
		{
			UriEncoder encoder = new UriEncoder();
			encoder.SetFormat(3);
			encoder.SetDecoded(value);
			encoder.Encode();
			string result = ParseHelper.ToText(encoder.GetEncoded());
			return result;
		}
		private string DecodeUrl(string value)
		{
			UriEncoder encoder = new UriEncoder();
			encoder.SetFormat(3);
			encoder.SetEncoded(value);
			encoder.Decode();
			string result = ParseHelper.ToText(encoder.GetDecoded());
			return result;
		}
		/// <summary>
		/// Sends a GET and returns the body decoded from the raw response bytes. Error bodies are
		/// turned into ServiceExceptions, the request is closed, and odataVersion follows the
		/// response headers.
		/// </summary>
		private string Get(string url, HttpRequest request)
		{
			string response = "";
			request.SetUrl(url);
			try
			{
				string cookies = context.GetInput("cookies");
				bool check = ParseHelper.IsNullOrEmpty(cookies);
				if (!check)
				{
					// Only the text after "SPOIDCRL=" up to the end of the cookies input is sent,
					// as a single cookie of that name.
					int position = cookies.IndexOf("SPOIDCRL=");
					check = position <= -1;
					if (!check)
					{
						request.AddCookie("SPOIDCRL", NameMatcher.Substring(cookies, position + 9));
					}
				}
				// When a token input is present, an OAuth client built from the context signs this
				// GET for this exact url.
				check = ParseHelper.IsNullOrEmpty(context.GetInput("token"));
				if (!check)
				{
					OAuthClient client = OAuthClient.FromContext(context);
					request.SetHeader("Authorization", OAuthFlowRunner.GetAuthorizationHeader(client, "GET", url));
				}
				response = request.Get();
				// Runs only after a successful response, so the version is updated before the
				// caller builds its next request.
				this.DetectODataVersion(request);
			}
			catch (Exception ex)
			{
				// A recognizable OData error body wins over the transport exception message; the
				// ParseError result, or else the exception text, becomes the ServiceException
				// message.
				response = request.ErrorResponse();
				bool check = ParseHelper.IsNullOrEmpty(response) || this.ParseError(response, request.GetContentType()).Equals("");
				if (!check)
				{
					throw new ServiceException(this.ParseError(response, request.GetContentType()));
				}
				throw new ServiceException(ex.Message);
			}
			finally
			{
				// The request is closed whether or not it failed, unless it is already closed.
				bool closed = request.IsClosed();
				if (!closed)
				{
					request.Close();
				}
			}
			// The body returned by request.Get is replaced by decoding ResponseBytes, with the
			// charset input when one is given and the default decoding otherwise.
			bool hasCharset = !ParseHelper.IsNullOrEmpty(context.GetInput("charset"));
			if (hasCharset)
			{
				response = ParseHelper.DecodeBytes(request.ResponseBytes(), context.GetInput("charset"));
				charset = context.GetInput("charset");
			}
			else
			{
				response = ParseHelper.DecodeDefault(request.ResponseBytes());
			}
			// Unlike Post, an empty decoded body is treated as failure here.
			hasCharset = (response != null && !response.Equals(""));
			if (!hasCharset)
			{
				throw new ServiceException("Unable to get data from " + url);
			}
			string result = response;
			return result;
		}
		/// <summary>
		/// Sends body as a POST and returns the response text, re-decoded only when a charset input
		/// is given; an empty reply is returned as "", and callers must handle it.
		/// </summary>
		private string Post(string url, string body, HttpRequest request)
		{
			string response = "";
			try
			{
				bool check = ParseHelper.IsNullOrEmpty(context.GetInput("token"));
				if (!check)
				{
					OAuthClient client = OAuthClient.FromContext(context);
					request.SetHeader("Authorization", OAuthFlowRunner.GetAuthorizationHeader(client, "POST", url));
				}
				request.SetUrl(url);
				request.SetBody(body);
				response = request.Post(url);
				this.DetectODataVersion(request);
			}
			catch (Exception ex)
			{
				response = request.ErrorResponse();
				// When the response has no content type, the lower-cased data format is used, e.g.
				// "json", so a JSON error body can still be parsed.
				string contentType = ParseHelper.IsNullOrEmpty(request.GetContentType()) ? this.dataFormat.ToLower() : request.GetContentType();
				bool check = ParseHelper.IsNullOrEmpty(response) || this.ParseError(response, contentType).Equals("");
				if (!check)
				{
					throw new ServiceException(this.ParseError(response, contentType));
				}
				throw new ServiceException(ex.Message);
			}
			finally
			{
				bool closed = request.IsClosed();
				if (!closed)
				{
					request.Close();
				}
			}
			bool noCharset = ParseHelper.IsNullOrEmpty(context.GetInput("charset"));
			if (!noCharset)
			{
				response = ParseHelper.DecodeBytes(request.ResponseBytes(), context.GetInput("charset"));
			}
			string result = response;
			return result;
		}
		/// <summary>
		/// Takes the first response header named OData-Version or DataServiceVersion, in any case,
		/// strips one trailing ";" and passes it to SetODataVersion; if none is found only a log
		/// line is written.
		/// </summary>
		private void DetectODataVersion(HttpRequest request)
		{
			Log(8, "Setting ODataVersion based on response headers.");
			bool found = false;
			if (request.ResponseHeaders() != null)
			{
				IResultCursor headers = request.ResponseHeaders().Keys();
				while (headers.MoveNext())
				{
					string header = (string)headers.Current();
					if (NameMatcher.EqualsIgnoreCase(header, "OData-Version") || NameMatcher.EqualsIgnoreCase(header, "DataServiceVersion"))
					{
						string version = (string)request.ResponseHeaders().Get(header);
						// Example: "3.0;" becomes "3.0", which SetODataVersion parses with en-US
						// rules to 3.0.
						bool trailing = version.EndsWith(";");
						if (trailing)
						{
							version = NameMatcher.Substring(version, 0, version.Length - 1);
						}
						Log(8, "Setting ODataVersion based on header " + header + " to value : '" + version + "'");
						SetODataVersion(version);
						found = true;
						break;
					}
				}
			}
			bool notFound = !found;
			if (notFound)
			{
				Log(8, "Unable to locate an appropriate header in the response to auto detect the OData Version from out of " + request.ResponseHeaders().Count() + " headers.");
			}
		}
		/// <summary>
		/// Returns "Server reported error: ..." plus any " Inner Exception: ..." from a JSON or XML
		/// OData error body, or "" when nothing matches. A parse failure keeps whatever was built
		/// before it.
		/// </summary>
		private string ParseError(string response, string contentType)
		{
			string message = "";
			try
			{
				bool check = ParseHelper.IsNullOrEmpty(contentType) || !contentType.ToLower().Contains("json");
				if (!check)
				{
					JsonDocumentReader json = new JsonDocumentReader();
					json.Load(response);
					// Below version 4 the JSON error sits under odata.error; from version 4 on it
					// sits under error. In both, innererror/value is used before
					// innererror/message.
					check = !(odataVersion < 4);
					if (!check)
					{
						check = !json.HasPath("/json/odata.error/message/value");
						if (!check)
						{
							json.SelectPath("/json/odata.error/message/value");
							message = "Server reported error: " + this.TrimQuotes(ParseHelper.JsonUnescape(json.Value()));
							// The inner text is added only when the chosen path holds a non-empty
							// value, after JSON unescaping and outer quote trimming.
							check = !json.HasPath("/json/odata.error/innererror/value");
							if (!check)
							{
								json.SelectPath("/json/odata.error/innererror/value");
								check = ParseHelper.IsNullOrEmpty(json.Value());
								if (!check)
								{
									message = message + " Inner Exception: " + this.TrimQuotes(ParseHelper.JsonUnescape(json.Value()));
								}
							}
							else
							{
								check = !json.HasPath("/json/odata.error/innererror/message");
								if (!check)
								{
									json.SelectPath("/json/odata.error/innererror/message");
									check = ParseHelper.IsNullOrEmpty(json.Value());
									if (!check)
									{
										message = message + " Inner Exception: " + this.TrimQuotes(ParseHelper.JsonUnescape(json.Value()));
									}
								}
							}
						}
					}
					else
					{
						check = !json.HasPath("/json/error/message");
						if (!check)
						{
							json.SelectPath("/json/error/message");
							message = "Server reported error: " + this.TrimQuotes(ParseHelper.JsonUnescape(json.Value()));
							check = !json.HasPath("/json/error/innererror/value");
							if (!check)
							{
								json.SelectPath("/json/error/innererror/value");
								check = ParseHelper.IsNullOrEmpty(json.Value());
								if (!check)
								{
									message = message + " Inner Exception: " + this.TrimQuotes(ParseHelper.JsonUnescape(json.Value()));
								}
							}
							else
							{
								check = !json.HasPath("/json/error/innererror/message");
								if (!check)
								{
									json.SelectPath("/json/error/innererror/message");
									check = ParseHelper.IsNullOrEmpty(json.Value());
									if (!check)
									{
										message = message + " Inner Exception: " + this.TrimQuotes(ParseHelper.JsonUnescape(json.Value()));
									}
								}
							}
						}
					}
				}
				else
				{
					// Any content type not containing "json", including an empty one, is read as
					// XML from the /error root.
					PayloadParser xml = new PayloadParser();
					xml.Config("ResolveXPathOnSet=true");
					xml.Load(response);
					check = !xml.HasXPath("/error/message");
					if (!check)
					{
						xml.SetXPath("/error/message");
						message = message + "Server reported error: " + ParseHelper.XmlDecode(xml.Text());
					}
					check = !xml.HasXPath("/error/innererror/message");
					if (!check)
					{
						xml.SetXPath("/error/innererror/message");
						message = message + " Inner Exception: " + ParseHelper.XmlDecode(xml.Text());
					}
				}
			}
			catch (Exception)
			{
			}
			// An empty result tells Get and Post to throw the transport exception message instead.
			string result = message;
			return result;
		}
		/// <summary>
		/// Scans the element's attributes in order and returns true if an attribute named "null"
		/// with value "true" is seen before any "null" attribute with another value, which stops
		/// the scan.
		/// </summary>
		protected internal bool ContainsTrueValue(IXmlSource source)
		{
			bool found = false;
			int index = 0;
			while (index < source.AttributeCount())
			{
				bool check = !source.AttributeName(index).Equals("null");
				if (!check)
				{
					check = !source.AttributeValue(index).Equals("true");
					if (!check)
					{
						found = true;
					}
					else
					{
						break;
					}
				}
				index++;
			}
			bool result = found;
			return result;
		}
		/// <summary>
		/// Joins every "link" input in input order: with "\r\n" between them when format is "ATOM",
		/// and with ",\r\n" otherwise. No input gives "".
		/// </summary>
		private string BuildLinks(IExecutionContext source, string format)
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			int index = 0;
			while (index < source.GetInputCount("link"))
			{
				bool atomSeparator = builder.Length() > 0 && format.Equals("ATOM");
				if (!atomSeparator)
				{
					bool hasContent = builder.Length() > 0;
					if (hasContent)
					{
						builder.Append(",\r\n");
					}
				}
				else
				{
					builder.Append("\r\n");
				}
				builder.Append(source.GetInputAt("link", index));
				index++;
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Turns the i-th name, value and type inputs into cache entries. ElementState.Prefix holds
		/// the name, Namespace holds the value text and Value holds the type. Collections and Edm
		/// types go into properties, and all other types into complexTypes.
		/// </summary>
		protected internal void ApplyProperties()
		{
			int nameCount = context.GetInputCount("propertyname");
			int valueCount = context.GetInputCount("propertyvalue");
			int typeCount = context.GetInputCount("propertytype");
			// All three input lists must have the same count; the message then appends the three
			// counts.
			bool mismatch = nameCount != valueCount || valueCount != typeCount;
			if (mismatch)
			{
				throw new ServiceException("The number of property names, values, and types are not equal. " + nameCount + valueCount + typeCount);
			}
			for (int i = 0; i < nameCount; i++)
			{
				string name = context.GetInputAt("propertyname", i);
				string type = context.GetInputAt("propertytype", i);
				ElementState property = new ElementState();
				property.Namespace = context.GetInputAt("propertyvalue", i);
				// Only types that start with "#Collection(" count as collections; their value is
				// stored raw under the property name.
				bool isCollection = type.IndexOf("#Collection(") == 0;
				if (isCollection)
				{
					property.Prefix = name;
					property.Value = type;
					this.properties.Put(property.Prefix, property);
				}
				else
				{
					// Example: name "Address.City" with type "NS.Address.Edm.String" does not
					// start with the type prefix "NS.Address.", so the group key is "Address", the
					// member is "City", its type is "Edm.String" and the group type is
					// "NS.Address".
					bool isComplexMember = type.IndexOf("Edm.") != 0 && name.IndexOf('.') > 0;
					if (isComplexMember)
					{
						string typePrefix = NameMatcher.Substring(type, 0, type.IndexOf("Edm."));
						ExpansionState complexType = new ExpansionState();
						bool hasTypePrefix = name.StartsWith(typePrefix);
						if (hasTypePrefix)
						{
							string remainder = NameMatcher.Substring(name, typePrefix.Length);
							property.Prefix = NameMatcher.Substring(remainder, remainder.IndexOf('.') + 1);
							complexType.Key = NameMatcher.Substring(remainder, 0, remainder.IndexOf('.'));
						}
						else
						{
							property.Prefix = NameMatcher.Substring(name, name.IndexOf('.') + 1);
							complexType.Key = NameMatcher.Substring(name, 0, name.IndexOf('.'));
						}
						property.Value = NameMatcher.Substring(type, type.IndexOf("Edm."));
						bool knownType = this.complexTypes.ContainsKey(complexType.Key);
						if (knownType)
						{
							// A second value for the same member of the same group is rejected; a
							// new member is added to the existing group.
							bool duplicate = ((ExpansionState)this.complexTypes.Get(complexType.Key)).Options.ContainsKey(property.Prefix);
							if (duplicate)
							{
								throw new ServiceException("Detected an attempt to insert an invalid Complex Type.");
							}
							((ExpansionState)this.complexTypes.Get(complexType.Key)).Options.Put(property.Prefix, property);
						}
						else
						{
							// The group type is the type text before ".Edm.", without the dot, and
							// is recorded only when the group is first created.
							complexType.Type = NameMatcher.Substring(type, 0, type.IndexOf("Edm.") - 1);
							complexType.Options.Put(property.Prefix, property);
							this.complexTypes.Put(complexType.Key, complexType);
						}
					}
					else
					{
						// A non-Edm type with no dotted name is a whole complex value whose text
						// is written raw; its type is cut at ".Edm." when present.
						bool isComplex = type.IndexOf("Edm.") != 0;
						if (isComplex)
						{
							bool isJson = dataFormat.Equals("JSON");
							if (isJson)
							{
								property.Namespace = context.GetInputAt("propertyvalue", i);
							}
							property.Prefix = name;
							property.Value = type.IndexOf(".Edm.") > -1
								? NameMatcher.Substring(type, 0, type.IndexOf(".Edm.")) : type;
							this.complexTypes.Put(property.Prefix, property);
						}
						else
						{
							// Plain Edm properties must have unique names; a repeated name throws
							// instead of overwriting the first.
							property.Prefix = context.GetInputAt("propertyname", i);
							property.Value = context.GetInputAt("propertytype", i);
							bool duplicate = this.properties.ContainsKey(property.Prefix);
							if (duplicate)
							{
								throw new ServiceException("Two properties cannot have the same name.");
							}
							this.properties.Put(property.Prefix, property);
						}
					}
				}
			}
		}
		/// <summary>
		/// Renders one property as a d: element at the given indent: an empty value gives
		/// m:null="true", and every other value is XML-escaped inside an m:type element. An unknown
		/// type throws.
		/// </summary>
		private string FormatAtomProperty(ElementState property, string indent)
		{
			string output = "";
			bool check = !property.Namespace.Equals("");
			if (!check)
			{
				output = indent + "<d:" + property.Prefix + " m:null=\"true\"/>\r\n";
			}
			else
			{
				// These types, and an empty type name, keep their value text unchanged.
				check = !property.Value.Equals("Edm.String") && !property.Value.Equals("Edm.Binary") && !property.Value.Equals("Edm.Duration") && !property.Value.Equals("") && !property.Value.Equals("Edm.Decimal") && !property.Value.Equals("Edm.Double") && !property.Value.Equals("Edm.Single") && !property.Value.Equals("Edm.Guid") && !property.Value.Equals("Edm.Int16") && !property.Value.Equals("Edm.Int32") && !property.Value.Equals("Edm.Int64") && !property.Value.Equals("Edm.SByte") && !property.Value.Equals("Edm.Byte");
				string[] parts;
				if (!check)
				{
					parts = new string[]
					{
						indent,
						"<d:",
						property.Prefix,
						" m:type=\"",
						property.Value,
						"\">",
						ParseHelper.XmlEncode(property.Namespace),
						"</d:",
						property.Prefix,
						">\r\n"
					};
					output = string.Concat(parts);
				}
				else
				{
					// Boolean values are lower-cased, so "True" is written as "true".
					check = !property.Value.Equals("Edm.Boolean");
					if (!check)
					{
						parts = new string[]
						{
							indent,
							"<d:",
							property.Prefix,
							" m:type=\"Edm.Boolean\">",
							ParseHelper.XmlEncode(property.Namespace.ToLower()),
							"</d:",
							property.Prefix,
							">\r\n"
						};
						output = string.Concat(parts);
					}
					else
					{
						// Date, time and date-time values are re-parsed and re-formatted with the
						// static patterns before escaping.
						check = !property.Value.Equals("Edm.DateTime") && !property.Value.Equals("Edm.DateTimeOffset");
						if (!check)
						{
							parts = new string[]
							{
								indent,
								"<d:",
								property.Prefix,
								" m:type=\"",
								property.Value,
								"\">",
								ParseHelper.XmlEncode(this.FormatDateTime(property.Namespace)),
								"</d:",
								property.Prefix,
								">\r\n"
							};
							output = string.Concat(parts);
						}
						else
						{
							check = !property.Value.Equals("Edm.Date");
							if (!check)
							{
								parts = new string[]
								{
									indent,
									"<d:",
									property.Prefix,
									" m:type=\"",
									property.Value,
									"\">",
									ParseHelper.XmlEncode(this.FormatDate(property.Namespace)),
									"</d:",
									property.Prefix,
									">\r\n"
								};
								output = string.Concat(parts);
							}
							else
							{
								check = (!property.Value.Equals("Edm.Time") && !property.Value.Equals("Edm.TimeOfDay"));
								if (!check)
								{
									parts = new string[]
									{
										indent,
										"<d:",
										property.Prefix,
										" m:type=\"",
										property.Value,
										"\">",
										ParseHelper.XmlEncode(this.FormatTime(property.Namespace)),
										"</d:",
										property.Prefix,
										">\r\n"
									};
									output = string.Concat(parts);
								}
								else
								{
									throw new ServiceException("The type " + property.Value + " is not a recognized type. Please choose from the available types listed on " + ((odataVersion >= 4) ? "http://docs.oasis-open.org/odata/odata/v4.0/odata-v4.0-part3-csdl.html" : "http://www.odata.org/documentation/odata-version-3-0/common-schema-definition-language-csdl"));
								}
							}
						}
					}
				}
			}
			string result = output;
			return result;
		}
		/// <summary>
		/// Renders one property as an indented JSON member: an empty value gives null, and
		/// primitives, date and time types are formatted as for ATOM. An unknown type throws.
		/// </summary>
		private string FormatJsonProperty(ElementState property, string indent)
		{
			string output = "";
			bool check = !property.Namespace.Equals("");
			if (!check)
			{
				output = indent + ParseHelper.JsonQuote(property.Prefix) + ": null";
			}
			else
			{
				check = !property.Value.Equals("Edm.String") && !property.Value.Equals("Edm.Binary") && !property.Value.Equals("Edm.Duration") && !property.Value.Equals("") && !property.Value.Equals("Edm.Decimal") && !property.Value.Equals("Edm.Double") && !property.Value.Equals("Edm.Single") && !property.Value.Equals("Edm.Guid") && !property.Value.Equals("Edm.Int16") && !property.Value.Equals("Edm.Int32") && !property.Value.Equals("Edm.Int64") && !property.Value.Equals("Edm.SByte") && !property.Value.Equals("Edm.Byte") && !property.Value.Equals("Edm.Boolean");
				if (!check)
				{
					// Numeric and boolean values are written unquoted, except the texts NaN, INF
					// and -INF, which are quoted; e.g. Int32 "42" gives 42 while Double "INF"
					// gives "INF".
					bool quoted = (!property.Value.Equals("Edm.Boolean") && !property.Value.Equals("Edm.Byte") && !property.Value.Equals("Edm.SByte") && !property.Value.Equals("Edm.Int16") && !property.Value.Equals("Edm.Int32") && !property.Value.Equals("Edm.Int64") && !property.Value.Equals("Edm.Single") && !property.Value.Equals("Edm.Double") && !property.Value.Equals("Edm.Decimal")) || property.Namespace.Equals("NaN") || property.Namespace.Equals("INF") || property.Namespace.Equals("-INF");
					bool keepValue = quoted || !ParseHelper.IsNullOrEmpty(property.Namespace);
					if (!keepValue)
					{
						property.Namespace = "null";
					}
					output = indent + ParseHelper.JsonQuote(property.Prefix) + ": " + ParseHelper.JsonValue(property.Namespace, quoted);
				}
				else
				{
					check = !property.Value.Equals("Edm.DateTime") && !property.Value.Equals("Edm.DateTimeOffset");
					if (!check)
					{
						output = indent + ParseHelper.JsonQuote(property.Prefix) + ": " + ParseHelper.JsonQuote(this.FormatDateTime(property.Namespace));
					}
					else
					{
						check = !property.Value.Equals("Edm.Date");
						if (!check)
						{
							output = indent + ParseHelper.JsonQuote(property.Prefix) + ": " + ParseHelper.JsonQuote(this.FormatDate(property.Namespace));
						}
						else
						{
							check = !property.Value.Equals("Edm.Time") && !property.Value.Equals("Edm.TimeOfDay");
							if (!check)
							{
								output = indent + ParseHelper.JsonQuote(property.Prefix) + ": " + ParseHelper.JsonQuote(this.FormatTime(property.Namespace));
							}
							else
							{
								throw new ServiceException("The type " + property.Value + " is not a recognized type. Please choose from the available types listed on " + ((odataVersion >= 4) ? "http://docs.oasis-open.org/odata/odata/v4.0/odata-v4.0-part3-csdl.html" : "http://www.odata.org/documentation/odata-version-3-0/common-schema-definition-language-csdl"));
							}
						}
					}
				}
			}
			string result = output;
			return result;
		}
		/// <summary>
		/// A value wrapped in double quotes and longer than one character has its outer quotes
		/// removed; any other value is returned unchanged.
		/// </summary>
		public string TrimQuotes(string value)
		{
			bool quoted = value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 1;
			string result;
			if (quoted)
			{
				result = NameMatcher.Substring(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}
		/// <summary>
		/// The value is parsed by the DateTimeValue formatter and written back with DateTimeFormat,
		/// which the constructor may have replaced from the inputs.
		/// </summary>
		protected internal string FormatDateTime(string value)
		{
			string text = this.valueFormatter.ParseFlexible(value).Format(ODataService.DateTimeFormat);
			return text;
		}
		protected internal string FormatDate(string value)
		{
			string text = this.valueFormatter.ParseFlexible(value).Format(ODataService.DateFormat);
			return text;
		}
		protected internal string FormatTime(string value)
		{
			string text = this.valueFormatter.ParseFlexible(value).Format(ODataService.TimeFormat);
			return text;
		}
		/// <summary>
		/// A format of "", "ATOM" or "XML" asks for ATOM or XML; any other format asks for JSON, in
		/// full-metadata form at version 4 and above and verbose form below.
		/// </summary>
		private void SetAcceptHeader(HttpRequest request)
		{
			bool isJson = !dataFormat.Equals("ATOM") && !dataFormat.Equals("XML") && !dataFormat.Equals("");
			if (!isJson)
			{
				request.SetHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml");
			}
			else
			{
				bool isLegacy = !(odataVersion >= 4);
				if (!isLegacy)
				{
					request.SetHeader("accept", "application/json;odata.metadata=full");
				}
				else
				{
					request.SetHeader("accept", "application/json;odata=verbose");
				}
			}
		}
		/// <summary>
		/// Version 4 and above sends OData-MaxVersion 4.0; versions from 3 up to 4 send
		/// MaxDataServiceVersion; versions below 3 send no version header.
		/// </summary>
		private void SetVersionHeader(HttpRequest request)
		{
			Log(8, "Setting ODataVersion Header. Detected Version: " + odataVersion);
			bool isLegacy = !(odataVersion >= 4);
			if (!isLegacy)
			{
				request.SetHeader("OData-MaxVersion", "4.0");
			}
			else
			{
				bool isVersion3 = odataVersion >= 3 && odataVersion < 4;
				if (isVersion3)
				{
					request.SetHeader("MaxDataServiceVersion", GetMaxVersionString(odataVersion));
				}
			}
		}
		/// <summary>
		/// Maps a version to "4.0", "3.0", "2.0" or "1.0"; only the 4 check uses the argument,
		/// while the lower bands test the odataVersion field.
		/// </summary>
		public string GetMaxVersionString(double version)
		{
			string text = "4.0";
			bool isVersion4 = version >= 4;
			if (isVersion4)
			{
				text = "4.0";
			}
			else
			{
				bool isVersion3 = odataVersion >= 3 && odataVersion < 4;
				if (isVersion3)
				{
					text = "3.0";
				}
				else
				{
					bool isVersion2 = odataVersion >= 2 && odataVersion < 3;
					if (isVersion2)
					{
						text = "2.0";
					}
					else
					{
						text = "1.0";
					}
				}
			}
			string result = text;
			return result;
		}
		public void SetServiceUrl(string url)
		{
			serviceUrl = url;
		}
		/// <summary>
		/// An empty version leaves odataVersion unchanged; text that does not parse gives 3.0.
		/// </summary>
		public void SetODataVersion(string version)
		{
			bool isEmpty = ParseHelper.IsNullOrEmpty(version);
			if (!isEmpty)
			{
				odataVersion = ParseHelper.ParseDouble(version, 3.0, System.Globalization.CultureInfo.GetCultureInfo("en-US"));
				Log(8, "Detected ODataVersion set to: " + odataVersion);
			}
		}
		public void SetDataFormat(string format)
		{
			// Only JSON or ATOM (any case) is accepted and stored in upper case. Other values leave
			// the format unchanged.
			bool unsupported = !format.ToUpper().Equals("JSON") && !format.ToUpper().Equals("ATOM");
			if (!unsupported)
			{
				dataFormat = format.ToUpper();
			}
		}
		/// <summary>
		/// Reads customheaders as one header per line; each line needs a ":" after at least one
		/// character and some text after it. "X-A: b" sets X-A to " b", with the space kept.
		/// </summary>
		private void AddCustomHeaders(HttpRequest request)
		{
			bool isEmpty = ParseHelper.IsNullOrEmpty(context.GetInput("customheaders"));
			if (!isEmpty)
			{
				string[] headers = ParseHelper.Split(context.GetInput("customheaders"), '\n');
				for (int i = 0; i < headers.Length; i++)
				{
					headers[i] = headers[i].Replace("\r", "");
					int separator = headers[i].IndexOf(':');
					bool valid = separator > 0 && headers[i].Length > separator + 1;
					if (valid)
					{
						request.SetHeader(headers[i].Substring(0, separator), headers[i].Substring(separator + 1));
					}
				}
			}
		}
		/// <summary>
		/// Writes only when both logfile and verbosity are given and verbosity, read as 1 if it
		/// does not parse, is at least level; every call here uses level 8.
		/// </summary>
		protected internal void Log(int level, string message)
		{
			bool skip = ParseHelper.IsNullOrEmpty(context.GetInput("logfile")) || ParseHelper.IsNullOrEmpty(context.GetInput("verbosity")) || ParseHelper.ParseInt(context.GetInput("verbosity"), 1) < level;
			if (!skip)
			{
				Logger.ForFile(context.GetInput("logfile")).Log(ParseHelper.ParseInt(context.GetInput("verbosity"), 1), message);
			}
		}
		/// <summary>
		/// Static pattern for Edm.DateTime and Edm.DateTimeOffset values, with milliseconds and a
		/// zone offset; the constructor can replace it and DateFormat for all instances.
		/// </summary>
		protected internal static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		protected internal static string DateFormat = "yyyy-MM-dd";
		protected internal static string TimeFormat = "HH:mm:ss";
		/// <summary>
		/// Used as the ATOM d: and m: namespace root at version 4 and above; DataServicesNamespace
		/// is used below version 4.
		/// </summary>
		public static string ODataNamespace = "http://docs.oasis-open.org/odata/ns/";
		public static string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/";
	}
}
