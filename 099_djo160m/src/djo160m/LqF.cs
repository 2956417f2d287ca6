/*
 * Runs a JSON get operation. TI reads paired path and name inputs into LUS maps and hands them,
 * the repeat element list and several flag and text options to an Ljv instance. It then runs that
 * instance on the value from G and turns a failed result code or an error message in the reported
 * attributes into a Law exception. All Ljv configuration calls happen before jsonOps.d, and the
 * error checks read jsonOps.l only after it. Sb returns the fixed descriptor of accepted inputs
 * and the wildcard output.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.ODBCm;
using djo160m;

namespace djo160m
{
	/// <summary>
	/// This class represents the JSON-Get-Ops API operation.
	/// </summary>
	internal class LqF: LqO, Dk
	{
		/// <summary>
		/// Obtain information about this operation.
		/// </summary>
		/// <returns></returns>
		public string Sb()
		{
			// The descriptor is one literal with LqO.b and LqO.y inserted after the ns element.
			// Among the inputs ending in #, TI reads repeatelement, elementmappath,
			// elementarraymappath, aggregatepath and delimitedpath, along with their name
			// partners, by index.
			string info = "<rsb:info desc='Get, put, or post a JSON file using the specified URI.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>" +LqO.b+LqO.y+"<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#             desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' /><input name=subrepeatelement           desc='The XPath of the sub-repeat element.'/><input name=indexparentnodes           desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/><input name=getallrepeatelementtags    desc='Whether to get all elements under repeatelement regardless of whether or not they are specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/><input name=elementmappath#            desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' /><input name=elementmapname#            desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' /><input name=elementarraymappath#       desc='The XPath to the element that you want to specify as an array.'/><input name=elementarraymapname#       desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/><input name=aggregateformat            desc='The format to use with aggregate values.' values='json, xml' default='json'/><input name=aggregatepath#             desc='The XPath to the element that you want to return as an aggregate.'/><input name=aggregatename#             desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/><input name=delimitedpath#             desc='The XPath to the element that you want to return as a delimited list.'/><input name=delimitedname#             desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/><input name=fielddelimiter             desc='The field delimiter to use when creating a delimited list. default=','/><input name=primitivecollectionmode    desc='The collection mode for primitive types.' values='pusheachentry, pushasdelimited' default='pusheachentry'/><input name=pushprefix                 desc='The prefix to be prepended to each item attr that is pushed.'  default=''/><input name=resultcodexpath            desc='The XPath of the result code element in the response.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response.'/><input name=usevectoritems             desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/><input name=trimstartingparentindexes  desc='Specifies whether to trim starting parent indexes.  Only valid when indexparentnodes is TRUE.  Specifically value when working with multi-dimensional arrays that are the repeat element.'  default='FALSE' values='TRUE, FALSE'/><input name=pushemptyarrayobjects      desc='Specifies whether to push empty objects within multi-dimensional arrays.'  default='FALSE' values='TRUE, FALSE'/><output name='*'                     desc='Objects found.' /></rsb:info>";
			return info;
		}

		/// <summary>
		/// Execute the operation.
		/// </summary>
		/// <param name="internalop"></param>
		public void TI(LaM internalop)
		{
			// jsonFile is not used until the final jsonOps.d call, after every option below has
			// been set.
			string jsonFile = G(internalop);
			Ljv jsonOps = new Ljv(internalop);
			// For the boolean inputs and pushprefix, the second argument to LFO.SW or LFO.Sr
			// matches the default the descriptor lists for that input: false for usevectoritems
			// and an empty string for pushprefix.
			jsonOps.G(LFO.SW(internalop.Ep("usevectoritems"), false));
			jsonOps.B(LFO.Sr(internalop.Ep("pushprefix"), ""));

			// xpaths collects the column paths and, further down, the result-code entries. It goes
			// to jsonOps.d itself, while the array, aggregate and delimited maps are each handed
			// over through their own call.
			LUS xpaths = new LUS();

			//Element Map
			if (internalop.Ek("elementmappath")!=internalop.Ek("elementmapname"))
			{
				// Reached when the two Ek counts differ, for example three elementmappath values
				// against two elementmapname values. The operation stops before any map entry is
				// added.
				throw new Law("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			}

			// Index i pairs the i-th path with the i-th name. With paths title and link and names
			// Title and Link, title is passed to j with Title and link with Link.
			for (int i=0; i<internalop.EC().GetAttrCount("elementmappath"); i++)
			{
				xpaths.j(internalop.CS("elementmappath", i), internalop.CS("elementmapname", i));
			}

			//Element Array Map
			LUS arrayxpaths = new LUS();
			if (internalop.Ek("elementarraymappath")!=internalop.Ek("elementarraymapname"))
			{
				throw new Law("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
			}
	
			// Same pairing by index as the element map. The equal-count check just above keeps i
			// in range for both the path and the name input.
			for (int i=0; i<internalop.Ek("elementarraymappath"); i++)
			{
				arrayxpaths.j(internalop.CS("elementarraymappath", i), internalop.CS("elementarraymapname", i));
			}
			jsonOps.i(arrayxpaths);

			//Aggregate Map
			LUS aggrxpaths = new LUS();
			if (internalop.Ek("aggregatepath")!=internalop.Ek("aggregatename"))
			{
				throw new Law("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			}
	
			// Aggregate pairs follow the same rule. aggregateformat is passed afterwards, with
			// Ljv.ckh as the second argument to LFO.Sr.
			for (int i=0; i<internalop.Ek("aggregatepath"); i++)
			{
				aggrxpaths.j(internalop.CS("aggregatepath", i), internalop.CS("aggregatename", i));
			}
			jsonOps.R(aggrxpaths);
			jsonOps.X(LFO.Sr(internalop.Ep("aggregateformat"), Ljv.ckh));

			//Delimited Map
			LUS delimtdxpaths = new LUS();
			if (internalop.Ek("delimitedpath")!=internalop.Ek("delimitedname"))
			{
				throw new Law("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
			}
	
			// Delimited pairs are collected the same way. The field delimiter goes to jsonOps with
			// a comma as the second argument to LFO.Sr.
			for (int i=0; i<internalop.Ek("delimitedpath"); i++)
			{
				delimtdxpaths.j(internalop.CS("delimitedpath", i), internalop.CS("delimitedname", i));
			}
			jsonOps.s(delimtdxpaths);
			jsonOps.c(LFO.Sr(internalop.Ep("fielddelimiter"), ","));


			//This primarily supplies error/success codes
			if (!LFO.yR(internalop.Ep("resultcodexpath")))
			{
				// The resultcodexpath path is added to xpaths under the exact name
				// resultcodexpath, the key that the error check after jsonOps.d looks for in the
				// returned attributes.
				xpaths.j(internalop.Ep("resultcodexpath"), "resultcodexpath");
			}

			if (!LFO.yR(internalop.Ep("resultsuccesscode")))
			{
				// The resultsuccesscode input value is also added to xpaths as a path, under its
				// own name.
				xpaths.j(internalop.Ep("resultsuccesscode"), "resultsuccesscode");
			}
			if (!LFO.yR(internalop.Ep("errormsgxpath")))
			{
				xpaths.j(internalop.Ep(""), "errormsgxpath");
			}

			//Repeat Elements
			LUB<string> repeatelements = new LUB<string>();
			// Every repeatelement value is added in input order. The list reaches jsonOps only
			// through the final d call.
			for (int i=0; i<internalop.EC().GetAttrCount("repeatelement"); i++)
			{
				repeatelements.Add(internalop.CS("repeatelement", i));
			}
			jsonOps.W(LFO.SW(internalop.Ep("indexparentnodes"), true));
			jsonOps.GE(LFO.SW(internalop.Ep("trimstartingparentindexes"), false));
			jsonOps.z(LFO.SW(internalop.Ep("pushemptyarrayobjects"), false));
			// subrepeatelement and primitivecollectionmode reach jsonOps only when LFO.yR returns
			// false for them. Otherwise no call is made for that input.
			if (!LFO.yR(internalop.Ep("subrepeatelement")))
			{
				jsonOps.P(internalop.Ep("subrepeatelement"));
			}
			if (!LFO.yR(internalop.Ep("primitivecollectionmode")))
			{
				jsonOps.n(internalop.Ep("primitivecollectionmode"));
			}
			
			// This call receives jsonFile, the xpaths map, the repeat element list and the
			// getallrepeatelementtags flag, which has true as its second argument. It runs after
			// every setter above.
			jsonOps.d(jsonFile, xpaths, repeatelements, LFO.SW(internalop.Ep("getallrepeatelementtags"), true));

			
			//Error Handling
			LUi<string, LUw<string>> attributes = jsonOps.l();
			// Result-code checking comes first. When the resultcodexpath key is present,
			// errormsgxpath is not consulted, so a code of 0 against a resultsuccesscode of 0 ends
			// without error even if an error message was also captured.
			if (attributes.ContainsKey("resultcodexpath"))
			{
				// Both sides are lower-cased before Equals, so a returned Success matches a
				// resultsuccesscode of SUCCESS. Any other value throws.
				if (!((String)attributes.M("resultcodexpath").G(0)).ToLower().Equals(((String)internalop.Ep("resultsuccesscode")).ToLower()))
				{
					throw new Law("JSONGetOps", (String)attributes.M("").G(0));
				}
			}
			else if (attributes.ContainsKey("errormsgxpath"))
			{
				// Without a result-code key, the presence of the errormsgxpath key alone is enough
				// to throw.
				throw new Law("JSONGetOps", (String)attributes.M("").G(0));
			}
		}
	}
}
