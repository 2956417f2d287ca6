/*
 * Posts a caller-supplied SOAP envelope to the port URL with the given SOAPAction over HTTP 1.0
 * and requires an XML content type on the reply. The reply is then either parsed with a
 * SearchResultHandler driven by caller-supplied XPath lists or returned raw in one row. Parsing
 * happens only when at least one entityxpath or exceptionxpath input is present.
 */
using System;
using System.IO;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class SoapRequest : RequestBase, IRecordHandler {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			config = source;

			RequireField("webservicesurl");


			string request = source.GetInput("soaprequest");

			// An XML declaration is prepended only when "<?xml" appears nowhere in the request
			// text.
			if (request.IndexOf("<?xml") == -1) {
				request = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + request;
			}

			ServiceProxy proxy = new ServiceProxy(source.GetProperties(), TypeMapper.GetSettings(source));
			proxy.SetTimeoutMessages(ProviderConstants2.TimeoutMessages);
			proxy.SetHttpVersion("1.0");
			proxy.SetContentType("text/xml; charset=utf-8");

			proxy.AddHeader("SOAPAction", source.GetInput("soapaction"));

			proxy.SetUrl(GetPortUrl());

			ResourceStream stream = new ResourceStream(proxy);


			stream.Post(request);

			string response;

			try {
				// The reply is read fully into a string, and the stream is closed before the
				// content type is checked.
				response = new JsonReader().ReadXml(stream);
			} finally {
				stream.Close();
			}

			string contentType = stream.GetContentType();
			// An empty or missing content type fails here, as does any type without xml in it,
			// such as text/html.
			if ((StringUtil.IsNullOrEmptyText(contentType)) || (!(contentType.Contains("xml")))) {
				throw FaultFactory.Create("500", "Invalid XML markup. Expected xml, but instead found [{0}].", contentType);
			}



			if ((source.GetInputCount("entityxpath") > 0) || (source.GetInputCount("exceptionxpath") > 0)) {

				ItemList2<string> entityPaths = new ItemList2<string>();
				// Entity paths become result paths and exception paths become status paths. Each
				// input may appear several times.
				for (int i = 0; (i < source.GetInputCount("entityxpath")); i++) {
					entityPaths.Add(source.GetInputAt("entityxpath", i));
				}
				ItemList2<string> exceptionPaths = new ItemList2<string>();
				for (int i = 0; (i < source.GetInputCount("exceptionxpath")); i++) {
					exceptionPaths.Add(source.GetInputAt("exceptionxpath", i));
				}

				ItemList2<string> listNames = new ItemList2<string>();

				if (!(StringUtil.IsNullOrEmptyText(source.GetInput("listnames")))) {
					string names = source.GetInput("listnames");
					string[] parts = TextSlicer.Split(names, ",");
					for (int i = 0; (i < parts.Length); i++) {
						listNames.Add(parts[i]);
					}
				}

				SearchResultHandler handler = new SearchResultHandler(source);
				
				handler.SetStatusPaths(exceptionPaths);

				if (!(StringUtil.IsNullOrEmptyText(source.GetInput("basexpath")))) {
					string basePath = source.GetInput("basexpath");
					// A basexpath of /envelope/body becomes /envelope/body/ so it can prefix the
					// result paths.
					if (!(basePath.EndsWith("/"))) {
						basePath += "/";
					}
					handler.SetResultPathPrefix(basePath);
				}


				handler.SetIgnoredElements(listNames);
				handler.StartParsing(response, entityPaths, null, true);
			} else {
				// With no XPath inputs, the unparsed reply is output as responsesoap in a single
				// pushed row.
				source.SetOutput("responsesoap", response);
				source.PushRow();
			}

		} // method.	

		
	} // class.
} // namespace.
