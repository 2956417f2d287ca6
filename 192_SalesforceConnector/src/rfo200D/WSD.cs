/*
 * Merges records into a master record through a SOAP merge call. HM first checks the three
 * required inputs. It reuses sessionid and serverurl when both are given and otherwise logs in
 * through m. It then writes the merge request XML, sends it through the WSN client held in v, and
 * maps the mergeResponse result back into the input with R.
 */
using fjX = rfo.jdbc.fjX;
using fRY = rfo.jdbc.fRY;
using fYC = rfo.jdbc.fYC;
using gv = rfo.jdbc.gv;
using fLN = rfo.jdbc.fLN;
using Xki = rfo.jdbc.Xki<string>;
using Xki1 = rfo.jdbc.Xki<rfo.jdbc.fYC>;
using Xki2 = rfo.jdbc.Xki<string[]>;
using rfo;
namespace rfo200D
{
	/************************************************
	 * Merge records into a master record in Salesforce.
	*************************************************/
	internal class WSD : WtN, jM
	{
		public string HP()
		{
			string result = null;
			return result;
		}

		public void HM(fRY input)
		{
			if (Dz.CT(input.eq("objecttype")))
			{
				throw WSj.X("QueryException", "The 'objecttype' input attribute must be specified.");
			}

			if (Dz.CT(input.eq("masterrecordid")))
			{
				throw WSj.X("QueryException", "The 'masterrecordid' input attribute must be specified.");
			}

			if (Dz.CT(input.eq("recordtomergeids")))
			{
				throw WSj.X("QueryException", "The 'recordtomergeids' input attribute must be specified.");
			}

			this.agn = input;
			this.v = new WSN(input);
			// Both values are needed together; if either is missing, m(input) is called, the same
			// call WSX makes for basic login.
			if (Dz.CT(input.eq("sessionid")) || Dz.CT(input.eq("serverurl")))
			{
				this.m(input);
			}
			else
			{
				this.csn = input.eq("serverurl");
				this.h = input.eq("sessionid");
			}

			this.v.h(true);
			this.v.E("urn:enterprise.soap.sforce.com");
			this.v.L(this.csn);
			this.v.X("merge");
			this.v.s("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + this.h + "</sessionId></SessionHeader>");
			string[] mergeIds = Dz.hl(input.dM().eu("recordToMergeIds"), ",");
			fjL request = new fjL();
			request.dV("<request>");
			request.dV("<masterRecord xsi:type=\"");
			request.dV(input.eq("objectType"));
			request.dV("\">");
			request.dV("<Id>");
			request.dV(input.eq("masterRecordId"));
			request.dV("</Id>");
			request.dV("</masterRecord>");
			string[] ids = mergeIds;
			// One recordToMergeIds element is written per comma-separated id, so "001A,001B"
			// yields two elements after the masterRecord element.
			for (int i = 0; i < ids.Length; i++)
			{
				string str = ids[i];
				request.dV("<recordToMergeIds>");
				request.dV(str);
				request.dV("</recordToMergeIds>");
			}

			request.dV("</request>");
			this.v.v(request.ToString());
			this.v.U("/soapenv:Envelope/soapenv:Body/mergeResponse/result");
			this.v.W();
			string response = this.v.p();
			kvt document = new kvt();
			document.wJ(response);
			// The same result path is given to U and to R, so the path set on the client and the
			// path used for mapping agree.
			this.R(input, document, "/soapenv:Envelope/soapenv:Body/mergeResponse/result");
		}
	}
}
