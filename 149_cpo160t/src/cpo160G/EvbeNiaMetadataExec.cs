/*
 * Fetches query metadata and turns it into rows. vC builds the address from the URL input and
 * calls s.M, turning any exception into sor. sfP is then configured with path maps and given
 * s.Q(), so domain, name, fields and filters come out under the names that the metadata branch of
 * vZ in EvbeNiaADOOps reads.
 */
using System;

namespace cpo160g {
	class EvbeNiaMetadataExec : nc {
		protected internal bool open = false;
		protected internal ser rs = null;
		protected internal int count = 0;
		protected internal int limit = 0;
		protected internal string url = "";

		public string FC() {
			sDn sb = new sDn();
			sb.rD("<rsb:info                                desc='Performs an SELECT (get) to retrieve the Query Metadata for a PreEmptive Analytics Workbench.' >");
			sb.rD(sfo.R);
			sb.rD("<input name='URL'                        desc='The URL, including query parameters, to the PreEmptive Analytics Workbench.' required=true />");
			sb.rD("<input name='User'                       desc='The user who is authenticating to the PreEmptive Analytics Workbench.' />");
			sb.rD("<input name='Password'                   desc='The password used to authenticate to the PreEmptive Analytics Workbench.' />");
			sb.rD("<input name='AuthScheme'                 desc='The authorization method to use.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='NONE' />");
			sb.rD("<output name='Domain'                    desc='The domain of the query object.' />");
			sb.rD("<output name='Name'                      desc='The name of the query object.' />");
			sb.rD("<output name='Fields#'                   desc='The fields contained within the query object.' />");
			sb.rD("<output name='Filters#'                  desc='The filters available for each field.' />");
			sb.rD("</rsb:info>");
			string rs = sb.ToString();
			return rs;
		}

		public void vC(soT opts) {
			url = saj.W(opts.jy("URL"), "");
			sfj s = new sfj(opts.XZ(), sfo.f(opts));
			s.f(true);
			s.s(url + (url.LastIndexOf('/') != url.Length - 1 ? "/" : "") + "Interaction/query_metadata?format=json");
			try {
				s.M();
			} catch(Exception e) {
				throw new sor("EvbeNiaMetadataQuery", "Unable to retrieve metadata: " + saj.We(e));
			} finally {
				// Runs s.L() whenever s.W() is false, whether the request succeeded or failed.
				if(!s.W())
					s.L();
			}
			// Each map pairs a JSON path with an output name. Domain and name come from the table
			// path, and fields and filters come from each entry under fields.
			sXf tables = new sXf();
				tables.Q("/json/query_metadata/domain", "domain");
				tables.Q("/json/query_metadata/name", "name");
			sXf columns = new sXf();
				columns.Q("/json/query_metadata/fields/field", "fields");

				sXf filters = new sXf();
					filters.Q("/json/query_metadata/fields/filters", "filters");

			sfP reader = new sfP(opts);
			reader.c((cZ) null);
			reader.M(columns);
			reader.f(filters);
			reader.Y(sfP.j);
			reader.J(false);
			reader.I(false);
			reader.U(s.Q(), tables, "/json/query_metadata", false);
		}
	}
}
