/*
 * Describes and runs an operation that fetches JSON and flattens it into result values. EJ returns
 * the input catalogue, which embeds the shared proxy, firewall and OAuth fragments from Bsx. Pt
 * gets the text through the inherited Bsx.p and configures a BoB parser from the request. It then
 * builds four path-to-name maps from paired indexed inputs and adds the result-code entries to the
 * element map. Finally it parses and turns a failed result code or a returned error message into a
 * BDs exception. Bsr uses this class with a uri and a repeatelement of "/".
 */
namespace ck150R {
	using System.Web;

	internal class BsF : Bsx, xD {
		public string EJ() {
			// The common inputs from Bsx.y and Bsx.I sit between the namespace tag and this
			// operation's own inputs. The inputs whose names end in # are the ones Pt reads by
			// position through fE.
			string info = "<rsb:info desc='Get, put, or post a JSON file using the specified URI.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>" + Bsx.y + Bsx.I + "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                     desc='The username used for authentication.' /><input name=password                 desc='The password used for authentication.' /><input name=authscheme               desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken            desc='The kerberos token used for authentication.' /><input name=paramname#               desc='The name for each parameter to pass with the request.'/><input name=paramvalue#              desc='The value for each parameter to pass with the request.'/><input name=cookie:*                 desc='Any cookies that should be added to the request.' /><input name=method                   desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                     desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype              desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#           desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' /><input name=subrepeatelement         desc='XPath of sub-repeat element.'/><input name=indexparentnodes         desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/><input name=getallrepeatelementtags  desc='Gets all elements under repeatelement regardless of whether or not they&apos;re specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/><input name=elementmappath#          desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' /><input name=elementmapname#          desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' /><input name=elementarraymappath#     desc='The XPath to the element that you want to specify as an array.'/><input name=elementarraymapname#     desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/><input name=aggregateformat          desc='The format to use with aggregate values.' values='json, xml' default='json'/><input name=aggregatepath#           desc='The XPath to the element that you want to return as an aggregate.'/><input name=aggregatename#           desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/><input name=delimitedpath#           desc='The XPath to the element that you want to return as a delimited list.'/><input name=delimitedname#           desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/><input name=fielddelimiter           desc='The field delimiter to use when creating a delimited list. default=','/><input name=primitivecollectionmode  desc='Specifies the collection mode for primitive types.' values='pusheachentry, pushasdelimited' default='pusheachentry'/><input name=pushprefix               desc='The prefix to be prepended to each item attr that is pushed.'  default=''/><input name=resultcodexpath          desc='XPath of the result code element in the response.'/><input name=resultsuccesscode        desc='Success code of the value located at \"resultcodexpath\" that is used to verify and identify the request as being successful.'/><input name=errormsgxpath            desc='XPath of the error message returned in the response.'/><input name=usevectoritems           desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/><output name='*'                     desc='Objects found.' /></rsb:info>";

			return info;
		}
		public void Pt(BDr request) {
			// Bsx.p throws BHW when both uri and text are empty, so the fetch fails before any of
			// the map inputs below are checked.
			string json = p(request);
			BoB parser = new BoB(request);
			// The parser setters here and below all run before the parse call near the end of Pt,
			// so any new option must be set before that call.
			parser.Y(BHF.ss(request.GC("usevectoritems"), false));
			parser.B(BHF.sd(request.GC("pushprefix"), ""));
			
			BTP elementMap = new BTP();

			// The counts of the two inputs must match; for example, two paths with one name throw
			// BDs before any map is built.
			if ( request.Gs("elementmappath") != request.Gs("elementmapname") ) {
				throw new BDs("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			}

			// The i-th path is keyed to the i-th name, so the order of the paired inputs decides
			// which name each path gets.
			for ( int i = 0; i < request.Gf().GetAttrCount("elementmappath"); i++ ) {

				elementMap.EE(request.fE("elementmappath", i), request.fE("elementmapname", i));
			}

			BTP arrayMap = new BTP();

			if ( request.Gs("elementarraymappath") != request.Gs("elementarraymapname") ) {
				throw new BDs("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
			}

			for ( int i = 0; i < request.Gs("elementarraymappath"); i++ ) {
				arrayMap.EE(request.fE("elementarraymappath", i), request.fE("elementarraymapname", i));
			}

			// The array map goes to the parser at once. The element map is held back because
			// result-code entries are still added to it, and it reaches the parser only in the
			// final parse call.
			parser.F(arrayMap);

			BTP aggregateMap = new BTP();

			if ( request.Gs("aggregatepath") != request.Gs("aggregatename") ) {
				throw new BDs("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			}

			for ( int i = 0; i < request.Gs("aggregatepath"); i++ ) {
				aggregateMap.EE(request.fE("aggregatepath", i), request.fE("aggregatename", i));
			}
			parser.XY(aggregateMap);
			// An empty aggregateformat falls back to the parser's constant BoB.ciw.
			parser.XP(BHF.sd(request.GC("aggregateformat"), BoB.ciw));

			BTP delimitedMap = new BTP();

			if ( request.Gs("delimitedpath") != request.Gs("delimitedname") ) {
				throw new BDs("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
			}

			for ( int i = 0; i < request.Gs("delimitedpath"); i++ ) {
				delimitedMap.EE(request.fE("delimitedpath", i), request.fE("delimitedname", i));
			}
			parser.XX(delimitedMap);
			// An empty fielddelimiter becomes a comma, so delimited values come out as, for
			// example, a,b,c.
			parser.XD(BHF.sd(request.GC("fielddelimiter"), ","));

			// The result-code path goes into the element map under the fixed name
			// "resultcodexpath", so its value comes back under that key and can be tested after
			// parsing.
			if ( !BHF.qd(request.GC("resultcodexpath")) ) {
				elementMap.EE(request.GC("resultcodexpath"), "resultcodexpath");
			}

			if ( !BHF.qd(request.GC("resultsuccesscode")) ) {
				elementMap.EE(request.GC("resultsuccesscode"), "resultsuccesscode");
			}

			if ( !BHF.qd(request.GC("")) ) {
				elementMap.EE(request.GC(""), "errormsgxpath");
			}
			// Repeat elements are collected in the order given and handed to the parser together
			// with the element map.
			BTe<string> repeatElements = new BTe<string>();
			for ( int i = 0; i < request.Gf().GetAttrCount("repeatelement"); i++ ) {
				repeatElements.Add(request.fE("repeatelement", i));
			}
			
			
			parser.W(BHF.ss(request.GC("indexparentnodes"), true));
			if (!BHF.qd(request.GC("subrepeatelement"))) {
				parser.K(request.GC("subrepeatelement"));
			}

			if (!BHF.qd(request.GC("primitivecollectionmode"))) {
				parser.I(request.GC("primitivecollectionmode"));
			}

			// getallrepeatelementtags defaults to true when the input is empty.
			parser.Y(json, elementMap, repeatElements, BHF.ss(request.GC("getallrepeatelementtags"), true));

			// The results are keyed by the map names. V(0) reads the first value of a key, and the
			// checks below use only that first value.
			BTB<string, Bcs<string>> results = parser.T();
			if ( results.ContainsKey("resultcodexpath") ) {
				// Both sides are lower-cased, so a returned "OK" matches a success code of "ok".
				// Any other value throws BDs.
				if ( !results.B("resultcodexpath").V(0).ToLower().Equals(request.GC("resultsuccesscode").ToLower()) ) {
					throw new BDs("JSONGetOps", results.B("").V(0));
				}
			} else if ( results.ContainsKey("errormsgxpath") ) {
				throw new BDs("JSONGetOps", results.B("").V(0));
			}
		}
	}
}
