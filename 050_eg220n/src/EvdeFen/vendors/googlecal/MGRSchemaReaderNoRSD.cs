/*
 * Lists tables by paging through the user's calendar list. Each returned calendar with a summary
 * becomes a table row tagged with its id, and one AllCalendars row is written at the end. Eu
 * repeats the request for as long as EA, called for each returned item, leaves nextPageToken
 * non-empty. Names stay unique regardless of case, and AllCalendars is reserved first.
 */
using System;

using JCNS;


using evdefen.ijc;

using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;

namespace evdefen.vendors.googlecal {
	class MGRSchemaReaderNoRSD : MhO, JBg, JZI {
		
		private bool useSimpleNames;

		public string Ez() {
			string retVal = "";
			return retVal;
		}

		private void insertRow(string name, string id, string description) {
			
			this.f.CW().AN("*");
			this.f.fK("BaseSchemaName", a.bT());
			this.f.fK("BaseCatalogName", a.bK());
			this.f.fK("TableName", name);
			this.f.fK("Description", description);
			this.f.fK("other:isEventsTable", "true");
			this.f.fK("calendarid", id);
			this.f.fK("TableType", "TABLE");
			this.f.Du(); //end row	
		}

		public void Eu(RyO inParams) {
			// Returns without output when JkR.CO rejects the parameters.
			if (!JkR.CO(inParams)) {
				return;
			}

			base.V(inParams);

			this.useSimpleNames = this.a.vu("UseSimpleNames", false);
			
			b.fz("requestType", "GET");
			
			b.fz("repeatElementXPath", "/json/items");

			b.fz("elementMapNames#", "_nextPageToken_");
			b.fz("elementMapValues#", "/json/nextPageToken");

			names.Add("AllCalendars".ToLower());

			bool hasMorePages = true;
			while (hasMorePages) {
				var urlString = "https://www.googleapis.com/calendar/v3/users/me/calendarList";
				if (!JhI.JF(nextPageToken)) {
					// The token holds two parts separated by |: the first becomes resultsSoFar and
					// the second the pageToken query value.
					string[] split = JhI.dJ(nextPageToken, "|");
					b.fz("resultsSoFar",split[0]);
					urlString += "?pageToken=" + split[1];
				}
				b.fz("url", urlString);
				// Cleared before each request so the loop stops unless a returned row sets it
				// again.
				nextPageToken = "";
				this.f.yi((JBg) new MQg(), this.b, (JZI) this);
				hasMorePages = !JhI.JF(nextPageToken);
			}
			
			// The loop exits only when hasMorePages is false, so the AllCalendars row is always
			// written after every page.
			if (!hasMorePages) {
				this.insertRow("AllCalendars", null, "Create, update, delete, and query all calendar events in your Google Account.");
			}
		}

		private gTR<string> names = new gTR<string>();

		private string nextPageToken = "";

		public void EA(RBZ inResultProps) {
			
			// Overwritten for each row, so the last row of a page decides whether another page is
			// requested.
			this.nextPageToken = inResultProps.AR("rows@next");
			
			string summary = useSimpleNames ? JhI.JZ(inResultProps.AR("summary")) : inResultProps.AR("summary");

			int nameCount;
			// Items without a summary produce no row, but their token is still kept.
			if (summary == null) {
				return;
			} else if (names.Contains(summary.ToLower())) {
				// Appends the lowest free suffix: if Work and work_1 already exist, another Work
				// becomes Work_2.
				for (nameCount = 1; true; ++nameCount) {
					if (!names.Contains(summary.ToLower() + "_" + nameCount)) {
						summary = summary + "_" + nameCount;
						names.Add(summary.ToLower());
						break;
					}
				}
			} else {
				names.Add(summary.ToLower());
			}

			String id = inResultProps.AR("id");
			this.insertRow(summary, id, null);
		}

	}
}
