/*
 * Holds a single private mode field that starts as Enc.RM.
 */
using System.Data.Common;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	internal class aSD {
		private Enc mode = Enc.RM;
	}

}
