/*
 * Builds and runs a SOAP query or queryAll request. queryAll, with its own records path, is used
 * when ArchiveMode is true or the query asks for deleted or archived rows. Optional inputs add a
 * batch-size QueryOptions header, an AllOrNone header and client call options. The response parser
 * is g() when a flag input is set, otherwise a COL configured with alias mapping, aggregated-field
 * settings, the records path and join options. The parser and the request are then run, and the
 * results are stored in U and W.
 */
using zenrovik;
using System;

namespace zenrovik
{
	internal class Ceb : CLf, nu
	{
		public string uc()
		{
			string result = null;
			return result;
		}

		public void qG(XRV xrv)
		{
			// A missing query fails before any request state is built.
			if (fb.hL(xrv.Lw("query")))
			{
				throw COj.D("QueryException", "The 'query' input attribute must be specified.");
			}

			afo = xrv;

			string text = null;
			string rptElemPath = null;
			// The lower-cased copy is only used for the queryAll check; the original text is what
			// gets sent.
			string text2 = xrv.Lw("query").ToLower();
			bool flag = fb.hk(xrv.Lw("ArchiveMode"), false);

			R(xrv);
			diz = new COu(xrv);
			diz.A(Q(xrv));
			diz.v("");

			diz.Z(djb);
			// Matching is literal on the lower-cased text, so "IsDeleted = TRUE" matches but
			// "isdeleted=true" does not.
			if (flag || text2.Contains("isdeleted = true") || text2.Contains("isarchived = true"))
			{
				diz.t("queryAll");
				rptElemPath = "/Envelope/Body/queryAllResponse/result/records";
			}
			else
			{
				diz.t("query");
				rptElemPath = fb.ha(xrv.Lw("RepeatElementPath"), "/Envelope/Body/queryResponse/result/records");
			}
			
			if (!fb.hL(xrv.Lw("batchsize")))
			{
				text = diz.p();
				// The batch size is appended to the existing header text as QueryOptions.
				text = text + "<QueryOptions><batchSize>" + xrv.Lw("batchsize") + "</batchSize></QueryOptions>";
				diz.Y(text);
			}

			diz.p("queryString", xrv.Lw("query"));

			diz.p(Q(xrv));
			text = diz.p();
			text += b(xrv, m);

			// The header is added only when AllOrNone parses as true.
			if (!fb.hL(xrv.Lw("AllOrNone")) && fb.hk(xrv.Lw("AllOrNone"), false))
			{
				text += "<AllOrNoneHeader><allOrNone>" + fb.hk(xrv.Lw("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}

			if (!fb.hL(xrv.Lw("calloptionsclient")))
			{
				text += C(xrv, xrv.Lw("calloptionsclient"));
			}

			diz.Y(text);
			bool flag2 = fb.hk(xrv.Lw(""), false);
			CLQ cLQ;
			if (flag2)
			{
				cLQ = g();
			}
			else
			{
				COL cOL = new COL(xrv);
				cOL.F(xrv.Lw("aliasmapping"));
				if (xrv.Lw("aggregatedfields") != null)
				{
					cOL.A(xrv.Lw("aggregatedfields"));
				}
				if (xrv.Lw("aggregatecompoundfieldsformat") != null)
				{
					cOL.v(xrv.Lw("aggregatecompoundfieldsformat"));
				}
				if (xrv.Lw("xmlaggregatedfields") != null)
				{
					cOL.Z(xrv.Lw("xmlaggregatedfields"));
				}
				cOL.C(((aj)xrv.Lf("connection")).Xq());
				cOL.m(rptElemPath);
				
				bool flag3 = CRh.Y(xrv.Lw("IsJoin"));
				// Join settings are applied only when IsJoin parses as true.
				if (flag3)
				{
					cOL.e(true);
					cOL.t(xrv.Lw("JoinTables"));
					cOL.g(CRh.Y(xrv.Lw("isP2cInnerJoin")));
					cOL.p(CRh.Y(xrv.Lw("isC2pInnerJoin")));
				}
				cLQ = cOL;
			}

			diz.C(cLQ);
			diz.F(fb.hk(xrv.Lw(""), false));
			
			cLQ.Bj();
			U = diz.m();
			((Cj)this).W = diz.t();
			diz.C();
		}
	}
}
