using System;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Tests the connection with a single GET of the colors resource.
	/// </summary>
	internal class aSf : awu, cVw {

		// This method returns the timestamp string used by aerestify in its date filters.
		public string Tz()
		{
			String tsString = "";
			return tsString;
		}
		
		// This method is called to prepare the connection test.
		public void Tn(bmV request)
		{
			D(request);	
			// Tell it which URL to call
			S.Jz("url", "https://www.googleapis.com/calendar/v3/colors");
	
			// Set the request type (GET, POST, or DELETE)
			S.Jz("requestType", "GET");

			// set repeating element, FB50784
			S.Jz("repeatElementXPath", "/json");

			// The response is fetched without a row callback; success of the request is the test.
			X.Jq(new aSw(), S);
		} // END prepare connection test

	}
}
