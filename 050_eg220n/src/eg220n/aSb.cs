using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Lists the calendars of the account as tables.
	/// </summary>
	internal sealed class aSb : awu, cVw {

		// This method is called to prepare the SELECT.
		public void Tn(bmV a)
		{
			// Tell it which URL to call
			S.Jz("url", "https://www.googleapis.com/calendar/v3/calendarList");
			
			// Set the request type (GET, POST, or DELETE)
			S.Jz("requestType", "GET");

			// xpaths are special, we have to add each individual
			S.Jz("required#0@xpath", "/json/nextPageToken");
			S.Jz("required#0@default", HLCD);
			S.Jz("required#0@column", HLN7);

			S.Jz("repeatElementXPath", "/json/items");
			
			X.Jq(new aSw(), S);
		} // END prepare SELECT
	}
}
