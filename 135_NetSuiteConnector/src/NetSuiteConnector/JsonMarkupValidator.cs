/*
 * Reads a JSON reply from a ResourceStream built on the configured properties, rejects a reply
 * whose content type is present but not JSON, and parses the text into a JsonDocument under
 * /json/. Finish pushes the current row, and OnResults ignores its rows.
 */
using System;
using System.IO;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class JsonMarkupValidator : RequestBase, IRecordHandler, IResultListener {
		public void Execute(ConfigSource source) {
			ServiceProxy proxy = new ServiceProxy(source.GetProperties(), TypeMapper.GetSettings(source));
			proxy.SetTimeoutMessages(ProviderConstants2.TimeoutMessages);
			ResourceStream stream = new ResourceStream(proxy);
			JsonDocument document = new JsonDocument(source);
			string url = source.GetInput("url");
			// The url input must be non-empty; otherwise an exception naming the input is thrown
			// before any read.
			if (StringUtil.IsNullOrEmptyText(url)) {
				throw ErrorMessages2.CreateException("Input {0} is required.", "url");
			}
			string response = null;
			ConnectorException2 readError = null;
			try {
				// Connector errors while reading are held back so the content type check below can
				// report a non-JSON reply first.
				response = new JsonReader().ReadText(stream);
			} catch (ConnectorException2 ex) {
				readError = ex;
			} finally {
				stream.Close();
			}
			// The content type is read after the stream is closed. A null type passes this check,
			// unlike in SoapRequest.
			string contentType = stream.GetContentType();
			if ((contentType != null) && (!(contentType.Contains("json")))) {
				throw FaultFactory.Create("500", "Invalid JSON markup. Expected json, but instead found [{0}].", contentType);
			}
			// A held read error surfaces only when the content type was acceptable.
			if (readError != null) {
				throw readError;
			}
			// Parsing is skipped when the reader returned no text.
			if (response != null) {
				document.Parse(response, "/json/");
			}
		} // method.

		public void Finish(ConfigSource source) {
		 	source.PushRow();
		} // method.

		public string GetLabel() {
			string label = null;
			return label;
		} // method.

		public void OnResults(ItemList<SearchRow> rows) {} // method.
	} // class.
} // namespace.
