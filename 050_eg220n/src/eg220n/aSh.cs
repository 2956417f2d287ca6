/*
 * Holds a named entry with a label, an ERZ table, a mode that defaults to Enc.RM, and a column
 * list. f() returns the table, while f(string) sets the label.
 */
using System;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	internal class aSh {
		private String name;
		private String label;
		private ERZ table;
		private Enc mode = Enc.RM;
		private EDh<string> columns = null;

		public string j() {
			var value = name;
		  return value;
		}
		
		public void p(string value) {
		  name = value;
		}

		public void w(Enc value) {
			mode = value;
		}

		public void f(string value) {
			label = value;
		}

		public ERZ f() {
		  var value = this.table;
		  return value;
		}
		
		public void c(ERZ value) {
			this.table = value;
		}

	}

}
