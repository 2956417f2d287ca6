using System;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Handles INSERT by POSTing the JSON of all columns.
	/// </summary>
	internal class aSc : awu, cVw, cZn {

		// This method returns the timestamp string used by aerestify in its date filters.
		public string Tz()
		{
			string tsString = "";
			
			// return the string
			return tsString;
		}
	
		// This method is called to prepare the INSERT.
		public void Tn(bmV a)
		{

			t(a, EqR.WQB);
		
			// Build the post data from the columns
			S.Jz("postdata", U(W.Sy(g.R().Xz())));
							
			// Tell it which URL to call
			S.Jz("url", "https://www.googleapis.com/calendar/v3" + W.e());
			S.Jz("alldayevent", W.p());
			S.Jz("requesttype", "POST");

			// set repeating element, FB50784
			S.Jz("repeatElementXPath", "/json");

			X.ol(new aSw(), S, this);
		} // END prepare insert

		// This method performs any required post-processing steps for this service.
		public void Tr(byX a)
		{
			X.EG().Jz("@affectedrows", "1");
			// For inserting into events through the provided ID
			if (W.Y() == GRz0.z) {
				string[] urlParts = S.rm("url").Split('/');
				X.EG().rh(urlParts[urlParts.Length-1]);
			}
			X.Sn();
		}

	}
}
