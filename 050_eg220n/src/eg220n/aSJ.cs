/*
 * Pairs an object value with its EGb info in two public fields.
 */
using System;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	internal class aSJ {
		public Object u;
		public EGb I;
		
		public aSJ(Object value, EGb info) {
			u = value;
			I = info;
		}	
	}

}
