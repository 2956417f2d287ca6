/*
 * Issues a SOAP get for one record reference, which is supplied pre-built in baseref. The reply is
 * streamed through a SearchResultHandler wrapped in a SoapResponseHandler, so no reply string is
 * built. Optional inputs adjust the handler before Initialize. A SOAP fault captured during
 * parsing is thrown only after Send returns.
 */
using System;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class GetRecordRequest : RequestBase, IRecordHandler {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			config = source;
			
			RequireField("webservicesurl");
			RequireField("baseref");
			

			Initialize();
			EnvelopeBuilder.SetUrl(GetServiceUrl());
			EnvelopeBuilder.SetOperation("get");
			EnvelopeBuilder.SetNamespace(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", source.GetInput("nsversion")));
			string header = EnvelopeBuilder.GetHeader();
			// Preferences built by BuildPreferences are appended to the default header before the
			// header is stored back.
			header += BuildPreferences(source);
			EnvelopeBuilder.SetHeader(header);

			// baseref is inserted as is, so the caller must supply well-formed, already escaped
			// XML, as FileDownloadRequest does.
			string body = @"    <platformMsgs:get>
      " + source.GetInput("baseref") + @"
    </platformMsgs:get>";
			
			EnvelopeBuilder.SetBody(body);
			EnvelopeBuilder.SetUrl(GetPortUrl());

			ItemList2<string> recordPaths = new ItemList2<string>();
			recordPaths.Add("/envelope/body/getresponse/readresponse/record");

			ItemList2<string> listNames = new ItemList2<string>();

			if (!(StringUtil.IsNullOrEmptyText(source.GetInput("listnames")))) {
				string names = source.GetInput("listnames");
				// A listnames value such as "addressbookList,itemList" yields two names that the
				// handler is told to ignore.
				string[] parts = TextSlicer.Split(names, ",");
				for (int i = 0; (i < parts.Length); i++) {
					listNames.Add(parts[i]);
				}
			}
			
			SearchResultHandler handler = new SearchResultHandler(source);

			// Each option is applied only when its input is non-empty; otherwise the handler keeps
			// its default. A boolean that cannot be parsed falls back to false.
			if (!(StringUtil.IsNullOrEmptyText(source.GetInput("pushexactnetsuiteaggregates")))) {
				handler.SetEmitRawFields(StringUtil.ParseBool(source.GetInput("pushexactnetsuiteaggregates"), false));
			}

			if (!(StringUtil.IsNullOrEmptyText(source.GetInput("printtags")))) {
				handler.SetResolveNamespaces(StringUtil.ParseBool(source.GetInput("printtags"), false));
			}

			if (!(StringUtil.IsNullOrEmptyText(source.GetInput("pushonlist")))) {
				handler.SearchHelper(source.GetInput("pushonlist"));
			}

			handler.SetIgnoredElements(listNames);
			handler.Initialize(recordPaths, null, true);

			SoapResponseHandler responseHandler = new SoapResponseHandler(handler);

			EnvelopeBuilder.Send(responseHandler);

			// The response handler records a fault during Send instead of interrupting the parse,
			// so the fault is rethrown here.
			if (responseHandler.Fault != null) {
				throw responseHandler.Fault;
			}

		} // method.	

		
	} // class.
} // namespace.
