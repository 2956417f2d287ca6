using System;

namespace bl160i {

	internal class bl160iSchemaProcedure : CaQ, mp
	{
		/// <summary>
		/// Executes a request that tests the connection.
		/// </summary>
		/// <param name="o">Collection of inputs for this procedure.</param>
		public void Uk(Vsm o)
		{
			this.Q(o);

			S.Un("requesttype", "GET");
			// The connection test uses a fixed URL and does not depend on the query.
			S.Un("url", "https://www.googleapis.com/customsearch/v1/collections");

			o.UA(new CKY(), S);
		}

		/// <summary>
		/// Returns the schema of this procedure.
		/// </summary>
		/// <returns></returns>
		public String US()
		{
			CJU responsestring = new CJU();

			responsestring.eZ("<rsb:info                     desc='Executes a request against Googlesearch.'>");
			responsestring.eZ("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			responsestring.eZ("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			responsestring.eZ("</rsb:info>");

			return responsestring.ToString();
		}
	}
}
