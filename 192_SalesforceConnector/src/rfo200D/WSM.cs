/*
 * Uploads a local CSV file to a content URL. Q prepares the connection state, and the endpoint is
 * the part of csn before "/services/" followed by "/" and ContentUrl. The file goes out as
 * text/csv with a Bearer token taken from h, then a single output row with Uploaded=true is
 * emitted.
 */
using System;

namespace rfo200D
{
	internal class WSM : WtN, jM
	{
	    public void HM(fRY q)
		{
			agn = q;
			
			string camelRandName = Dz.F (q.eq ("CSVFilePath"));
			string contentURL = q.eq ("ContentUrl");

			Q(q);
			
			// Update the content version of the file
			WX realweb = new WX(q.dH());

			string endpoint = fjR.g(csn, 0, csn.IndexOf ("/services/")) + "/" + contentURL;

			realweb.iB(endpoint);
			realweb.aK("text/csv");
			realweb.m("application/json");
			realweb.aa("Bearer " + h);
			fL httpget = new fL(realweb);
			
			try {
				httpget.n(camelRandName);
				httpget.d();
			} finally {
				httpget.l();
			}

			// Record the upload result
			agn.dM ().er ("*");
			agn.dM ().bu ("Uploaded", "true");
			agn.dk ();
		}
		
		public string HP()
		{
			return null;
		}

	}
	
}
