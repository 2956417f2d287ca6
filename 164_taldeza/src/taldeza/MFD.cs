/*
 * Fetches JSON text through the inherited M, sets up an Mbq parser from the inputs, and runs it.
 * Each path input is paired by index with its name input to form an MyD map, and a mismatch in
 * count throws MSt before any parsing. After parser.X, the results from parser.A are checked for a
 * result code or an error message, either of which can end the call with MSt. QS returns the input
 * description used for this operation.
 */
using System;
namespace taldeza {
	/// <summary>
	/// MFD retrieves JSON from a URI or from text and converts it into a table format
	/// based on the elements specified.
	/// </summary>
	internal class MFD : MFy, qW
	{
		/// <summary>
		/// Defines the input properties for the connector.
		/// </summary>
		/// <returns>The defined input value</returns>
		public string QS() {
			// MFy.N adds the timeout, proxy, firewall, header, logging and Kerberos inputs, and
			// MFy.v adds the OAuth inputs, so this description holds those along with the ones
			// listed here.
			string str = "<rsb:info desc='Get, put, or post a JSON file using the specified URI.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>"
				+ MFy.N
				+ MFy.v
				+ "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/>"
				+ "<input name=text    desc='JSON text.'/>"
				+ "<input name=user                     desc='The username used for authentication.' />"
				+ "<input name=password                 desc='The password used for authentication.' />"
				+ "<input name=authscheme               desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' />"
				+ "<input name=kerberostoken            desc='The kerberos token used for authentication.' />"
				+ "<input name=paramname#               desc='The name for each parameter to pass with the request.'/>"
				+ "<input name=paramvalue#              desc='The value for each parameter to pass with the request.'/>"
				+ "<input name=cookie:*                 desc='Any cookies that should be added to the request.' />"
				+ "<input name=method                   desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/>"
				+ "<input name=data                     desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' />"
				+ "<input name=contenttype              desc='The content type of the post. Relevant only if data is specified.' default='' />"
				+ "<input name=repeatelement#           desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' />"				
				+ "<input name=subrepeatelement         desc='XPath of sub-repeat element.'/>"
			+ "<input name=indexparentnodes         desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/>"
			+ "<input name=getallrepeatelementtags  desc='Gets all elements under repeatelement regardless of whether or not they&apos;re specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/>"
			+ "<input name=elementmappath#          desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' />"				
			+ "<input name=elementmapname#          desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' />"
			+ "<input name=elementarraymappath#     desc='The XPath to the element that you want to specify as an array.'/>"
			+ "<input name=elementarraymapname#     desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/>"
			+ "<input name=aggregateformat          desc='The format to use with aggregate values.' values='json, xml' default='json'/>"
			+ "<input name=aggregatepath#           desc='The XPath to the element that you want to return as an aggregate.'/>"
			+ "<input name=aggregatename#           desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/>"
			+ "<input name=delimitedpath#           desc='The XPath to the element that you want to return as a delimited list.'/>"
			+ "<input name=delimitedname#           desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/>"
			+ "<input name=fielddelimiter           desc='The field delimiter to use when creating a delimited list. default=','/>"
			+ "<input name=primitivecollectionmode  desc='Specifies the collection mode for primitive types.' values='pusheachentry, pushasdelimited' default='pusheachentry'/>"
			+ "<input name=pushprefix               desc='The prefix to be prepended to each item attr that is pushed.'  default=''/>"
			+ "<input name=resultcodexpath          desc='XPath of the result code element in the response.'/>"
			+ "<input name=resultsuccesscode        desc='Success code of the value located at \"resultcodexpath\" that is used to verify and identify the request as being successful.'/>"
			+ "<input name=errormsgxpath            desc='XPath of the error message returned in the response.'/>"			
			+ "<input name=usevectoritems           desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/>"
			+ "<output name='*'                     desc='Objects found.' />"
			+ "</rsb:info>";
			return str;
		} // function

		/// <summary>
		/// Processes the JSON and gathers the required data.
		/// </summary>
		/// <param name="obj"></param>
		public void Va(MLN obj) {
			// Get the initial JSON string from the location specified in 'uri' 
			string json = this.M(obj);

			// Every setting call on the parser comes before parser.X, which receives the element
			// map, the repeat elements and the getallrepeatelementtags flag.
			Mbq parser = new Mbq(obj);
			parser.e(MGL.b(obj.OL("usevectoritems"), false));
			parser.F(MGL.l(obj.OL("pushprefix"), ""));

			MyD elementMap = new MyD();

			// elementmappath
			bool flag = obj.Ou("elementmappath") != obj.Ou("elementmapname");
			if(flag) {
				throw new MSt("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			} // if

			int i = 0;
			while (i < obj.Ok().YJ("elementmappath"))
			{
				// Path i is paired with name i.
				elementMap.c(obj.kQ("elementmappath", i), obj.kQ("elementmapname", i));
				i++;
			} // while

			// elementarraymappath
			MyD arrayMap = new MyD();
			// Same pairing rule for array paths, whose map goes to parser.n.
			flag = obj.Ou("elementarraymappath") != obj.Ou("elementarraymapname");
			if(flag) {
				throw new MSt("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
			} // if

			i = 0;
			while (i < obj.Ou("elementarraymappath"))
			{
				arrayMap.c(obj.kQ("elementarraymappath", i), obj.kQ("elementarraymapname", i));
				i++;
			} // while

			parser.n(arrayMap);

			// Aggregate paths and names must also pair up, and the map goes to parser.I along with
			// the aggregateformat setting.
			MyD aggregateMap = new MyD();

			flag = obj.Ou("aggregatepath") != obj.Ou("aggregatename");
			if(flag) {
				throw new MSt("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			} // if

			i = 0;
			while (i < obj.Ou("aggregatepath"))
			{
				aggregateMap.c(obj.kQ("aggregatepath", i), obj.kQ("aggregatename", i));
				i++;
			} // while

			parser.I(aggregateMap);
			parser.q(MGL.l(obj.OL("aggregateformat"), Mbq.O));

			// Build MyD with delimited list options
			MyD delimitedMap = new MyD();
			// Delimited paths and names must pair up as well, and the field delimiter is given
			// with "," as its second argument.
			flag = obj.Ou("delimitedpath") != obj.Ou("delimitedname");
			if(flag) {
				throw new MSt("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
			} // if

			i = 0;
			while (i < obj.Ou("delimitedpath"))
			{
				delimitedMap.c(obj.kQ("delimitedpath", i), obj.kQ("delimitedname", i));
				i++;
			} // while

			parser.U(delimitedMap);

			parser.z(MGL.l(obj.OL("fielddelimiter"), ","));

			// The result-code path, the success-code value and the error-message path (read under
			// LgK.cV) join the element map under fixed names, the same keys the checks after
			// parsing look for.
			flag = !MGL.Tg(obj.OL("resultcodexpath"));
			if(flag) {
				elementMap.c(obj.OL("resultcodexpath"), "resultcodexpath");
			} // if

			flag = !MGL.Tg(obj.OL("resultsuccesscode"));
			if(flag) {
				elementMap.c(obj.OL("resultsuccesscode"), "resultsuccesscode");
			} // if

			flag = !MGL.Tg(obj.OL(LgK.cV));
			if(flag) {
				elementMap.c(obj.OL(LgK.cV), "errormsgxpath");
			} // if

			// Repeat elements are kept in input order.
			Myo<string> repeatElements = new Myo<string>();

			i = 0;
			while (i < obj.Ok().YJ("repeatelement"))
			{
				repeatElements.Add(obj.kQ("repeatelement", i));
				i++;
			} // while

			parser.P(MGL.b(obj.OL("indexparentnodes"), true));

			flag = !MGL.Tg(obj.OL("subrepeatelement"));
			if(flag) {
				parser.b(obj.OL("subrepeatelement"));
			} // if

			flag = !MGL.Tg(obj.OL("primitivecollectionmode"));
			if(flag) {
				parser.K(obj.OL("primitivecollectionmode"));
			} // if

			parser.X(json, elementMap, repeatElements, MGL.b(obj.OL("getallrepeatelementtags"), true));

			// If a result code was requested, its first value is compared with resultsuccesscode,
			// ignoring case ("OK" matches "ok"). A mismatch throws MSt with the first MrN.e entry
			// as the message.
			Myk<string, Myt<string>> results = parser.A();
			flag = results.ContainsKey("resultcodexpath");
			if(flag) {
				flag = !results.W("resultcodexpath").j(0).ToLower().Equals(obj.OL("resultsuccesscode").ToLower());
				if(flag) {
					throw new MSt("JSONGetOps", results.W(MrN.e).j(0));
				} // if
				} else {
					// With no result code, the presence of any errormsgxpath entry throws MSt,
					// again with the first MrN.e entry. When a result code matches, this check is
					// skipped.
					flag = results.ContainsKey("errormsgxpath");
					if(flag) {
        					throw new MSt("JSONGetOps", results.W(MrN.e).j(0));
					} // if
			} // if
		} // function
	} // class
} // namespace
