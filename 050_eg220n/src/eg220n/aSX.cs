using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Handles UPDATE by sending a PATCH with only the changed columns.
	/// </summary>
	internal class aSX : awu, cVw, cZn {

		// This method returns the timestamp string used by aerestify in its date filters.
		public string Tz()
		{
			string tsString = "";
			
			// return the string
			return tsString;
		}
	
		// This method is called to prepare the UPDATE.
		public void Tn(bmV request)
		{

			t(request, EqR.rD);
		
			// Build the post data from the changed columns
			EIT<EIJ> columns = g.R().Xz();
			// The changed columns are prepared before they are serialized into the body.
			x(columns);

			S.Jz("postdata", U(W.Sy(columns)));
					
			// Tell it which URL to call
			S.Jz("url", "https://www.googleapis.com/calendar/v3" + W.e());
			S.Jz("alldayevent", W.p());
			S.Jz("requesttype", "PATCH");

			// set repeating element, FB50784
			S.Jz("repeatElementXPath", "/json");

			X.ol(new aSw(), S, this);
		} // END prepare update

		// This method performs any required post-processing steps for this service.
		public void Tr(byX row)
		{
			// One update call reports exactly one affected row, followed by the returned row.
			X.EG().Jz("@affectedrows", "1");
			X.Sn();
			X.EG().rh(row.SJ());
			X.EG().rP(row.SI());
			X.Sn();
		}

	}
}
