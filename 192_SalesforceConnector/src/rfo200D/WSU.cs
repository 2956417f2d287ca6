/*
 * Configures and runs a SOQL call through the SOAP API. HM picks query or queryAll from the
 * archive flag and the query text. It builds the SOAP headers in order: optional query options,
 * then the session, then an optional all-or-none header. It sets alias, aggregate and join
 * handling on v and finishes by reading P and C from v before the closing v.Q() call.
 */
using System;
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
	internal class WSU : WtN, jM
	{
		public string HP()
		{
			string result = null;
			return result;
		}

		public void HM(fRY input)
		{
			if (Dz.CT(input.eq("query")))
			{
				throw WSj.X("QueryException", "The 'query' input attribute must be specified.");
			}

			this.agn = input;
			string headers = null;
			string recordsPath = null;
			string query = input.eq("query").ToLower();
			bool archiveMode = Dz.lh(input.eq("ArchiveMode"), false);
			this.Q(input);
			this.v.E("urn:enterprise.soap.sforce.com");
			this.v.m("");
			this.v.L(this.csn);
			// The checks run on the lowercased copy and need the exact spacing: "WHERE IsDeleted =
			// true" selects queryAll, while "IsDeleted=true" stays on query unless ArchiveMode is
			// set.
			if (archiveMode || query.Contains("isdeleted = true") || query.Contains("isarchived = true"))
			{
				this.v.X("queryAll");
				recordsPath = "/Envelope/Body/queryAllResponse/result/records";
			}
			else
			{
				this.v.X("query");
				recordsPath = "/Envelope/Body/queryResponse/result/records";
			}

			if (Dz.CT(input.eq("batchsize")) == false)
			{
				headers = this.v.h();
				headers = headers + "<QueryOptions><batchSize>" + input.eq("batchsize") + "</batchSize></QueryOptions>";
				this.v.s(headers);
			}

			// The original query text is sent here, not the lowercased copy used for the checks
			// above.
			this.v.I("queryString", input.eq("query"));
			this.v.o("urn:enterprise.soap.sforce.com");
			headers = this.v.h();
			headers = headers + "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + this.h + "</sessionId></SessionHeader>";
			// The AllOrNone header is appended only when the value parses as true; a false or
			// missing value leaves it out.
			if (Dz.CT(input.eq("AllOrNone")) == false && Dz.lh(input.eq("AllOrNone"), false))
			{
				headers = headers + "<AllOrNoneHeader><allOrNone>" + Dz.lh(input.eq("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}

			this.v.s(headers);
			this.v.J(input.eq("aliasmapping"));
			if (input.eq("aggregatedfields") != null)
			{
				this.v.Jo(input.eq("aggregatedfields"));
			}

			if (input.eq("xmlaggregatedfields") != null)
			{
				this.v.Ji(input.eq("xmlaggregatedfields"));
			}

			this.v.Jv(((tL)input.ek("connection")).qj());
			this.v.U(recordsPath);
			bool isJoin = WYk.K(input.eq("IsJoin"));
			if (isJoin)
			{
				this.v.JR(isJoin);
				this.v.Jc(input.eq("JoinTables"));
				this.v.Jb(WYk.K(input.eq("isP2cInnerJoin")));
				this.v.JT(WYk.K(input.eq("isC2pInnerJoin")));
			}

			this.v.Q(true);
			this.v.D(Dz.lh(input.eq(""), false));
			this.v.R(input);
			this.P = this.v.L();
			this.C = this.v.o();
			this.v.Q();
		}

	}
}
