/*
 * Configures GetRequestBase for a JSON reply. Results come from /json/data/values, /json/isLast
 * always maps to islast, and each elementpath input maps to its lowercased elementname.
 */
using System;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class JsonGetRequest : GetRequestBase, IRecordHandler, IResponseSink, IXmlSink {
		protected internal override void Send(ConfigSource source) {
			ResponsePaths.Add("/json/data/values");

			ConnectionStringDictionary columns = new ConnectionStringDictionary();
			columns.Set("/json/isLast", "islast");
			// Pairs are read by index up to the elementname count. For example, path id with name
			// Id maps /json/data/values/id to id.
			for (int i = 0; i < source.GetInputCount("elementname"); i++) {
				columns.Set("/json/data/values/" + source.GetInputAt("elementpath", i), source.GetInputAt("elementname", i).ToLower());
			}

			// Any entry beyond islast means at least one user column was given, which selects the
			// composite writer.
			if (columns.Size() > 1) {
				this.ResultWriter = new CompositeSearchDefinition(source);
			} else {
				this.ResultWriter = new SearchDefinition(source);
			}
			this.ResultWriter.SetColumnMap(columns);
			this.ResultWriter.SetTokenMode(JsonTokenReader.ArrayItems);
			base.Send(source);
		} // method.
	} // class.
} // namespace.
