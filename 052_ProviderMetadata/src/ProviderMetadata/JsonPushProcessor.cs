/*
 * Configures a streaming JSON result sink from the operation's settings, runs the request, and
 * pushes each parsed row back through the operation as it arrives. Execute reads the mapping,
 * aggregate, delimited and repeat-element settings into name maps and lists, hands them to
 * ResultSink, then calls ExecuteRequest. PushRows is the row callback: it copies each row into a
 * new output item and can add a running row number and response headers. After the request,
 * Execute raises any pending error and checks the optional result code and error message paths.
 */
using System;

namespace ProviderMetadata
{
	/// <summary>
	/// Contains logic for opening a JSON resource and pushing its rows to the
	/// caller while they are still being read.
	/// </summary>
	internal class JsonPushProcessor : RequestExecutor, ActionBase, xcc {

		/// <summary>
		/// Set at the start of Execute, because PushRows reads its settings and emits rows through
		/// it.
		/// </summary>
		internal ActionContext Request;
	
		internal bool PushRowsNext = false;
	
		internal bool PushResponseHeader = false;
	
		/// <summary>
		/// Counts every row across all PushRows calls and is never reset, so the 'rows@next' value
		/// keeps growing from one batch to the next.
		/// </summary>
		internal int RowCount = 0;

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string GetKind() {
			string name = "";
			return name;
		}

		public void Execute(ActionContext getOp) {
			Request = getOp;

			// When 'parsedata' comes out false, the request runs with none of the sink setup
			// below, and no result-code check follows.
			bool parseRequestData = StringUtil.fG(getOp.uO("parsedata"), true);
			if (!parseRequestData) {
				ExecuteRequest(getOp);
				return;
			}

			//HTTP options
			PushResponseHeader = (getOp.uH("pushresponseheader") > 0);
			PushRowsNext = StringUtil.fG(getOp.uO("pushrowsnext"), false);

			ResultSink = new xcp(getOp);
			ResultSink.lt(this);

			//overrides
			//reset the page size in case it was previously set
			ResultSink.lA(StringUtil.fc(getOp.uO("pagesize"), 1000));
			ResultSink.B(StringUtil.fG(getOp.uO("usevectoritems"), false));
			ResultSink.K(StringUtil.fd(getOp.uO("pushprefix"), ""));
			ResultSink.lr(StringUtil.fG(getOp.uO("pushrepeatelementorder"), false));
			ResultSink.lj(StringUtil.fd(getOp.uO("pathdelimiter"), "_")[0]);
			ResultSink.J(StringUtil.fG(getOp.uO("pushrepeatelementname"), false), StringUtil.fd(getOp.uO("pushrepeatelementattrname"), "json:repeatElementName"));
			ResultSink.lH(StringUtil.fG(getOp.uO("pushrowifmissingsubrepeat"), true));

			//define overload column mappings
			NameValueMap columnMappings = new NameValueMap();
			// Paths and names are paired by index, so both lists must have the same count;
			// otherwise the operation stops before anything is read.
			bool columnsMatchAmongEachOther = getOp.uH("elementmappath") == getOp.uH("elementmapname");
			if (!columnsMatchAmongEachOther) {
				throw new ConnectorException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			}
			// Entry i of 'elementmappath' is paired with entry i of 'elementmapname'; for example,
			// paths [a, b] and names [x, y] give a→x and b→y.
			for (int i = 0; i < getOp.gs().ug("elementmappath"); ++i) {
				columnMappings.G(getOp.HE("elementmappath", i), getOp.HE("elementmapname", i));

			}

			//also define overload column mappings for elementArrayMaps
			NameValueMap elementArrayMappings = new NameValueMap();
			columnsMatchAmongEachOther = getOp.uH("elementarraymappath") == getOp.uH("elementarraymapname");
			if (!columnsMatchAmongEachOther) {
				throw new ConnectorException("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
			}
			for (int i = 0; i < getOp.uH("elementarraymappath"); ++i) {
				elementArrayMappings.G(getOp.HE("elementarraymappath", i), getOp.HE("elementarraymapname", i));

			}
			ResultSink.lQ(elementArrayMappings);
			ResultSink.lm(StringUtil.fc(getOp.uO("flattenrepeatelementdepth"), -1));

			//define aggregate functions
			NameValueMap aggregatesMappings = new NameValueMap();
			columnsMatchAmongEachOther = getOp.uH("aggregatepath") == getOp.uH("aggregatename");
			if (!columnsMatchAmongEachOther) {
				throw new ConnectorException("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			}
			for (int i = 0; i < getOp.uH("aggregatepath"); ++i) {
				aggregatesMappings.G(getOp.HE("aggregatepath", i), getOp.HE("aggregatename", i));
			}
			ResultSink.lD(aggregatesMappings);
			ResultSink.lp(StringUtil.fd(getOp.uO("aggregateformat"), xcp.p));

			//define overload for delimited mode
			NameValueMap delimitedMappings = new NameValueMap();
			columnsMatchAmongEachOther = getOp.uH("delimitedpath") == getOp.uH("delimitedname");
			if (!columnsMatchAmongEachOther) {
				throw new ConnectorException("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
			}
			for (int i = 0; i < getOp.uH("delimitedpath"); ++i) {
				delimitedMappings.G(getOp.HE("delimitedpath", i), getOp.HE("delimitedname", i));
			}
			ResultSink.lo(delimitedMappings);
			ResultSink.lK(StringUtil.fd(getOp.uO("fielddelimiter"), ","));
			ResultSink.lw(StringUtil.fc(getOp.uO("maxarraydepth"), -1));
			ResultSink.lx(StringUtil.fG(getOp.uO("includezeroindexes"), false));

			//define a way to discover an error in the message
			if (!StringUtil.Jf(getOp.uO("resultcodexpath"))) {
				// The result-code path, success code and error-message path are added to the
				// column mappings under fixed names, so their values show up under those keys in
				// the result checked after the request.
				columnMappings.G(getOp.uO("resultcodexpath"), "resultcodexpath");
			}

			if (!StringUtil.Jf(getOp.uO("resultsuccesscode"))) {
				columnMappings.G(getOp.uO("resultsuccesscode"), "resultsuccesscode");
			}
			if (!StringUtil.Jf(getOp.uO("errormsgxpath"))) {
				columnMappings.G(getOp.uO("errormsgxpath"), "errormsgxpath");
			}

			ParamList<string> repeatElementNames = new ParamList<string>();
			for (int l = 0; l < getOp.gs().ug("repeatelement"); l++) {
				repeatElementNames.Add(getOp.HE("repeatelement", l));
			}

			ParamList<string> subRepeatElementNames = new ParamList<string>();
			for (int l = 0; l < getOp.gs().ug("subrepeatelement"); l++) {
				subRepeatElementNames.Add(getOp.HE("subrepeatelement", l));
			}
			ResultSink.lB(subRepeatElementNames);
			ResultSink.G(StringUtil.fG(getOp.uO("indexparentnodes"), true));
			ResultSink.ln(StringUtil.fG(getOp.uO("trimstartingparentindexes"), false));
			
			ResultSink.ly(StringUtil.fG(getOp.uO("pushemptyarrayobjects"), false));
			ResultSink.lv(StringUtil.fG(getOp.uO("pushmissingarrayelements"), false));
			if (!StringUtil.Jf(getOp.uO("primitivecollectionmode"))) {
				ResultSink.z(getOp.uO("primitivecollectionmode"));
			} else {
				ResultSink.z(xcp.b);
			}
			// This call runs last, after every other sink setter, and passes the column mappings
			// together with the repeat-element list.
			ResultSink.h(columnMappings, repeatElementNames, StringUtil.fG(getOp.uO("getallrepeatelementtags"), true));

			ExecuteRequest(getOp);
			// An error recorded while the request ran is raised here, before the result is read.
			if (PendingError != null) {
				throw PendingError;
			}

			//close the json pull api
			KeyedMap<string, IndexedList<string>> result = ResultSink.nn();

			//throw error if we recorded an error in the message
			if (result.ContainsKey("resultcodexpath")) {
				// The comparison ignores case; for example, a result code "OK" matches a success
				// code "ok". On a mismatch, the first error message value becomes the exception
				// text.
				if (!result.Q("resultcodexpath").S(0).ToLower().Equals(getOp.uO("resultsuccesscode").ToLower())) {
					throw new ConnectorException("JSONGetOps", result.Q("errormsgxpath").S(0));
				}
			} else if (result.ContainsKey("errormsgxpath")) {
				throw new ConnectorException("JSONGetOps", result.Q("errormsgxpath").S(0));
			}
		}

		public void Close(ActionContext getOp) {
		}

		/// <summary>
		/// Each row gets the next RowCount value. When PushRowsNext is on, for example, the third
		/// row pushed gets 'rows@next' set to "3".
		/// </summary>
		public void PushRows(ParamList<HttpRequest> itemsToReadNext) {
			foreach (HttpRequest vec in itemsToReadNext) {
				++RowCount;
				if (PushRowsNext) {
					vec.Ot("rows@next", StringUtil.fQ(RowCount));
				}
				//process record node data here
				HttpRequest providerItem = Request.gN();
				providerItem.gc(StringUtil.fG(Request.uO("usevectoritems"), false));
				providerItem.gp("*");
				providerItem.gm(vec);
				// Headers are copied only when a response handler exists and 'pushresponseheader'
				// is set. Each name is lowercased and prefixed with 'header:'.
				if (this.ResponseHandler != null && PushResponseHeader) {
					KeyedMap<string, string> respHeaders = this.ResponseHandler.X();
					for (int i = 0; i < Request.uH("pushresponseheader"); ++i) {
						string tagName = Request.HE("pushresponseheader", i).ToLower();
						providerItem.OL("header:" + tagName, respHeaders.Q(tagName));
					}
				}
				// Called once per row, after that row's item has been filled.
				Request.gH();
			}
		}
	}
}
