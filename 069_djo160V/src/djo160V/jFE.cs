/*
 * Runs a JSON get, put or post operation and turns the JSON into output rows. CJ returns a fixed
 * description of the inputs and outputs. Ug reads those inputs, sets options on a jLw transformer,
 * and registers paired path and name lists for columns, arrays, aggregates and delimited lists. It
 * then parses the text once and checks the results it extracted. Each paired list must have
 * matching counts, or Ug throws before any parsing happens.
 */
namespace djo160V
{
	/// <summary>Represents the JSONGetOps operation.</summary>
	internal class jFE : jFM, My {
		/// <summary>
		/// Returns a constant markup string that describes the operation. The jFM.O and jFM.m
		/// fragments from the base class are spliced in after the namespace tag. Inputs whose names
		/// end in # are the indexed families that Ug reads position by position. Several defaults
		/// listed here match the fallbacks Ug passes: usevectoritems FALSE, pushprefix empty,
		/// fielddelimiter comma, indexparentnodes TRUE, getallrepeatelementtags TRUE.
		/// </summary>
		public string CJ() {
			string strInfo = "<rsb:info desc='Get, put, or post a JSON file using the specified URI.'> <ns name=http://www.opsschema.example/ns?JsonOps/v2/>" + jFM.O + jFM.m + "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/>" + "<input name=text    desc='JSON text.'/>" + "<input name=user                       desc='The username used for authentication.' />" + "<input name=password                   desc='The password used for authentication.' />" + "<input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' />" + "<input name=kerberostoken              desc='The kerberos token used for authentication.' />" + "<input name=paramname#                 desc='The name for each parameter to pass with the request.'/>" + "<input name=paramvalue#                desc='The value for each parameter to pass with the request.'/>" + "<input name=cookie:*                   desc='Any cookies that should be added to the request.' />" + "<input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/>" + "<input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' />" + "<input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' />" + "<input name=repeatelement#             desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' />" + "<input name=subrepeatelement           desc='The XPath of the sub-repeat element.'/>" + "<input name=indexparentnodes           desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/>" + "<input name=getallrepeatelementtags    desc='Whether to get all elements under repeatelement regardless of whether or not they are specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/>" + "<input name=elementmappath#            desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' />" + "<input name=elementmapname#            desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' />" + "<input name=elementarraymappath#       desc='The XPath to the element that you want to specify as an array.'/>" + "<input name=elementarraymapname#       desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/>" + "<input name=aggregateformat            desc='The format to use with aggregate values.' values='json, xml' default='json'/>" + "<input name=aggregatepath#             desc='The XPath to the element that you want to return as an aggregate.'/>" + "<input name=aggregatename#             desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/>" + "<input name=delimitedpath#             desc='The XPath to the element that you want to return as a delimited list.'/>" + "<input name=delimitedname#             desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/>" + "<input name=fielddelimiter             desc='The field delimiter to use when creating a delimited list. default=','/>" + "<input name=primitivecollectionmode    desc='The collection mode for primitive types.' values='pusheachentry, pushasdelimited' default='pusheachentry'/>" + "<input name=pushprefix                 desc='The prefix to be prepended to each item attr that is pushed.'  default=''/>" + "<input name=resultcodexpath            desc='The XPath of the result code element in the response.'/>" + "<input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/>" + "<input name=errormsgxpath              desc='The XPath of the error message returned in the response.'/>" + "<input name=usevectoritems             desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/>" + "<input name=trimstartingparentindexes  desc='Specifies whether to trim starting parent indexes.  Only valid when indexparentnodes is TRUE.  Specifically value when working with multi-dimensional arrays that are the repeat element.'  default='FALSE' values='TRUE, FALSE'/>" + "<input name=pushemptyarrayobjects      desc='Specifies whether to push empty objects within multi-dimensional arrays.'  default='FALSE' values='TRUE, FALSE'/>" + "<output name='*'                     desc='Objects found.' />" + "</rsb:info>";
			return strInfo;
		}

		/// <summary>
		/// The order of steps matters. Ug gets the JSON text first, then sets every option and map
		/// on the transformer, then parses once, and only then reads the results. Any of the
		/// pairing checks, or a failed result check, throws jii with "JSONGetOps" as the first
		/// argument.
		/// </summary>
		public void Ug(jij input) {
			// Get the document.
			string szJSON = K(input);

			// Create the transformer from the document.
			jLw transformer = new jLw(input);
			// The second arguments (false and an empty string) are the fallbacks used when the
			// input is absent, and they match the defaults declared in CJ.
			transformer.y(jnO.OH(input.np("usevectoritems"), false));
			transformer.j(jnO.Op(input.np("pushprefix"), ""));

			// Register elements.
			jXn elementMap = new jXn();
			{
				// Paths and names are matched by position, so elementmappath at index 0 gets
				// elementmapname at index 0. For example, two paths with one name fail here,
				// before any map is filled.
				bool elementsPaired = input.nb("elementmappath") == input.nb("elementmapname");
				if (!elementsPaired) {
					throw new jii("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
				}
			}
			// elementMap is not handed to the transformer here. It is passed only to the parse
			// call, so the result-check columns added further down still take part in that parse.
			for (int index = 0; index < input.nQ().Yi("elementmappath"); index++) {
				elementMap.a(input.QC("elementmappath", index), input.QC("elementmapname", index));
			}
			jXn arrayMap = new jXn();
			{
				bool arraysPaired = input.nb("elementarraymappath") == input.nb("elementarraymapname");
				if (!arraysPaired) {
					throw new jii("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
				}
			}
			// Unlike elementMap, the array map is complete once this loop ends and is given to the
			// transformer straight away.
			for (int index = 0; index < input.nb("elementarraymappath"); index++) {
				arrayMap.a(input.QC("elementarraymappath", index), input.QC("elementarraymapname", index));
			}
			transformer.P(arrayMap);

			// Register aggregates.
			jXn aggregateMap = new jXn();
			{
				bool aggregatesPaired = input.nb("aggregatepath") == input.nb("aggregatename");
				if (!aggregatesPaired) {
					throw new jii("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
				}
			}
			// Each aggregate path is paired with the name at the same index, following the same
			// pattern as the element and array maps.
			for (int index = 0; index < input.nb("aggregatepath"); index++) {
				aggregateMap.a(input.QC("aggregatepath", index), input.QC("aggregatename", index));
			}
			transformer.V(aggregateMap);
			// When aggregateformat is not given, the transformer's own constant jLw.b is used
			// instead of a literal.
			transformer.G(jnO.Op(input.np("aggregateformat"), jLw.b));

			// Register delimited lists.
			jXn delimitedMap = new jXn();
			{
				bool delimitedPaired = input.nb("delimitedpath") == input.nb("delimitedname");
				if (!delimitedPaired) {
					throw new jii("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
				}
			}
			// Delimited paths are registered the same way. Their separator is set just below and
			// falls back to a comma.
			for (int index = 0; index < input.nb("delimitedpath"); index++) {
				delimitedMap.a(input.QC("delimitedpath", index), input.QC("delimitedname", index));
			}
			transformer.B(delimitedMap);

			// Other options.
			transformer.c(jnO.Op(input.np("fielddelimiter"), ","));

			// Get the result checking options.
			{
				// The result-code path is added as an extra element column named
				// "resultcodexpath". The parsed results therefore carry a key of that name, which
				// the validation block looks up after parsing.
				bool hasResultCodePath = !jnO.Oa(input.np("resultcodexpath"));
				if (hasResultCodePath) {
					elementMap.a(input.np("resultcodexpath"), "resultcodexpath");
				}
			}
			{
				bool hasSuccessCode = !jnO.Oa(input.np("resultsuccesscode"));
				if (hasSuccessCode) {
					elementMap.a(input.np("resultsuccesscode"), "resultsuccesscode");
				}
			}
			{
				bool hasErrorPath = !jnO.Oa(input.np(""));
				if (hasErrorPath) {
					elementMap.a(input.np(""), "errormsgxpath");
				}
			}
			// The repeat elements are collected in input order and passed to the parse call. If no
			// repeatelement input is given, the list is empty.
			jXM<string> repeatElements = new jXM<string>();
			for (int index = 0; index < input.nQ().Yi("repeatelement"); index++) {
				repeatElements.Add(input.QC("repeatelement", index));
			}
			// The fallbacks true, false and false match the defaults CJ declares for
			// indexparentnodes, trimstartingparentindexes and pushemptyarrayobjects.
			transformer.F(jnO.OH(input.np("indexparentnodes"), true));
			transformer.w(jnO.OH(input.np("trimstartingparentindexes"), false));
			transformer.K(jnO.OH(input.np("pushemptyarrayobjects"), false));
			{
				// These two options are set only when they have a value. Otherwise the transformer
				// keeps whatever setting it already has.
				bool hasSubRepeat = !jnO.Oa(input.np("subrepeatelement"));
				if (hasSubRepeat) {
					transformer.m(input.np("subrepeatelement"));
				}
			}
			{
				bool hasCollectionMode = !jnO.Oa(input.np("primitivecollectionmode"));
				if (hasCollectionMode) {
					transformer.I(input.np("primitivecollectionmode"));
				}
			}

			// Parse.
			transformer.N(szJSON, elementMap, repeatElements, jnO.OH(input.np("getallrepeatelementtags"), true));

			// Validate.
			jXH<string, jXi<string>> results = transformer.e();
			{
				// The results come from the single parse above. If a resultcodexpath column
				// exists, its first value is compared case-insensitively with the
				// resultsuccesscode input: "OK" against "ok" passes, while "FAIL" against "ok"
				// throws. If there is no result-code column, an errormsgxpath column alone is
				// treated as a failure.
				bool noResultCode = !results.ContainsKey("resultcodexpath");
				if (!noResultCode) {
					bool succeeded = results.P("resultcodexpath").c(0).ToLower().Equals(input.np("resultsuccesscode").ToLower());
					if (!succeeded) {
						throw new jii("JSONGetOps", results.P("").c(0));
					}
				}
				else {
					// This is reached only when no result code was extracted. In that case, any
					// extracted error-message column makes the operation throw.
					bool noErrorMessage = !results.ContainsKey("errormsgxpath");
					if (!noErrorMessage) {
						throw new jii("JSONGetOps", results.P("").c(0));
					}
				}
			}
		}
	}
}
