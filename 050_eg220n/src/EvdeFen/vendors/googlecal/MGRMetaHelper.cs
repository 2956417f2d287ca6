/*
 * Inserts a record through the calendar v3 API. The parsed insert's elements are serialised into a
 * POST body, and the URL is the v3 base plus B.U(); repeatElementXPath defaults to /json when
 * unset. EA collects each response row during yi. If any rows arrived, a row holding @affectedrows
 * is written, then one row for each response.
 */
using System;


using evdefen.ijc;

using JCNS;


using evdefen.driver;

using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;
using evdefen.httpclient;


namespace evdefen.vendors.googlecal {
	class MGRMetaHelper : MhO, JBg, JZI {

		public string Ez() {
			string retVal = "";
			return retVal;
		}

		public void Eu(RyO inElement) {
			base.L(inElement, glh.Insert);
			gus<guN> inOMElement = this.Q.h().Mz();
			this.h(inOMElement);

			String strReqBody = this.d(this.B.J(inOMElement));

			this.b.fz("postdata", strReqBody);

			this.b.fz("alldayevent", this.B.r());
			this.b.fz("url", "https://www.googleapis.com/calendar/v3" + this.B.U());

			this.b.fz("requesttype", "POST");

			if (JhI.JF(this.b.AR(@"repeatElementXPath"))) {
				this.b.fz(@"repeatElementXPath", "/json");
			}

			this.f.yi((JBg) new MQg(), this.b, (JZI) this);

			if (this.S.k() > 0) {
				this.f.CW().AN(null);
				this.f.CW().fz(@"@affectedrows", string.Concat(this.S.k()));
				this.f.Du();

				foreach (RBZ hashtable in this.S) {
					this.f.CW().AQ(hashtable.DG());
					this.f.CW().Ax(hashtable.Df());
					this.f.Du();
				}
			}



		}

		public void EA(RBZ inResultProps) {
			S.Add(inResultProps);
		}

		private RZg<RBZ> S = new RZg<RBZ>();


	}
}
