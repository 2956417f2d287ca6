using EvdeFen.Raldebex.GoogleCalendar;


namespace eg220n {
	// This class is used to write the '_provider_info' table. This table
	// describes anything that is provider-specific.
	internal class aSV : awu {
		/// <summary>
		/// Both methods are left empty, so the table has no rows.
		/// </summary>
		public void Tn(bmV a) {
			// The structure of this table is undocumented and (obviously) provider specific.
		}

		public void Tr(byX a) {
			
		}
	}
}
