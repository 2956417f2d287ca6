/*
 * Runs the 'query' attribute as a query or queryAll call through the xVW held in dkz. The header
 * block is assembled from several optional attributes, and the response goes to a row processor
 * configured with the repeat element path. Action, headers and processor must all be set on dkz
 * before dkz.C() supplies f and dkz.Y() supplies S.
 */
using System;
using EvdeFen.ODBCm;

namespace rfo230H
{
    class xVA : xJP, VI
    {
        public string gy()
        {
            string result = null;
            return result;
        }

        public void Pc(AVM context)
        {
            string headers = null;
            string repeatPath = null;

            if (Ec.DA(context.yE("query")))
            {
                throw xVn.Y("QueryException", "The 'query' input attribute must be specified.");
            }

            agw = context;
            string queryText = context.yE("query").ToLower();
            bool archiveMode = Ec.IA(context.yE("ArchiveMode"), false);
            h(context);
            dkz = new xVW(context);
            dkz.j(xJP.O(context));
            dkz.u("");
            dkz.z(y);
            // Archive mode, or a lower-cased query containing "isdeleted = true" or "isarchived =
            // true", switches to queryAll with a fixed repeat path. The substring test needs those
            // exact spaces: "IsDeleted = TRUE" matches, "IsDeleted=true" does not.
            // RepeatElementPath is honoured only for the plain query.
            if (archiveMode || queryText.Contains("isdeleted = true") || queryText.Contains("isarchived = true"))
            {
                dkz.L("queryAll");
                repeatPath = "/Envelope/Body/queryAllResponse/result/records";
            }
            else
            {
                dkz.L("query");
                repeatPath = Ec.IV(context.yE("RepeatElementPath"), "/Envelope/Body/queryResponse/result/records");
            }

            // The QueryOptions header is appended to what dkz.k() holds now. headers is re-read
            // from dkz.k() after dkz.O, so the batch size carries into the final header set.
            if (!Ec.DA(context.yE("batchsize")))
            {
                headers = dkz.k();
                headers = headers + "<QueryOptions><batchSize>" + context.yE("batchsize") + "</batchSize></QueryOptions>";
                dkz.k(headers);
            }

            dkz.B("queryString", context.yE("query"));
            dkz.O(xJP.O(context));
            headers = dkz.k();
            dkz.MY(dla);
            headers += xJP.p(context);
            // AllOrNoneHeader is added only when Ec.IA reads the value as true. The bool is
            // concatenated directly, so the element text is "True".
            if (!Ec.DA(context.yE("AllOrNone")) && Ec.IA(context.yE("AllOrNone"), false))
            {
                headers += "<AllOrNoneHeader><allOrNone>" + Ec.IA(context.yE("AllOrNone"), false) +
                     "</allOrNone></AllOrNoneHeader>";
            }

            if (!Ec.DA(context.yE("calloptionsclient")))
            {
                headers += xJP.a(context, context.yE("calloptionsclient"));
            }

            dkz.k(headers);
            // When this flag is set, the processor from V() is used without further setup.
            // Otherwise an xVk is configured from the alias, aggregation, push-rows, join and
            // repeat-path attributes.
            bool useDefaultProcessor = Ec.IA(context.yE(""), false);
            xLH processor = useDefaultProcessor ? V() : new xVk(context);

            if (useDefaultProcessor == false)
            {
                var recordProcessor = (xVk) processor;
                recordProcessor.k(context.yE("aliasmapping"));
                if (context.yE("aggregatedfields") != null)
                {
                    recordProcessor.O(context.yE("aggregatedfields"));
                }

                if (context.yE("aggregatecompoundfieldsformat") != null)
                {
                    recordProcessor.h(context.yE("aggregatecompoundfieldsformat"));
                }

                if (context.yE("xmlaggregatedfields") != null)
                {
                    recordProcessor.Y(context.yE("xmlaggregatedfields"));
                }

                recordProcessor.V(Ec.IA(context.yE("pushRowsNextInItem"), false));
                recordProcessor.G(xJP.I(context));
                recordProcessor.C(((Po)context.wA("connection")).Ai());
                recordProcessor.L(repeatPath);

                // Join settings are applied only when xZH.q accepts IsJoin.
                bool isJoin = xZH.q(context.yE("IsJoin"));
                if (isJoin)
                {
                    recordProcessor.n(true);
                    recordProcessor.D(context.yE("JoinTables"));
                    recordProcessor.R(xZH.q(context.yE("isC2pInnerJoin")));
                }
            }

            dkz.Y(processor);
            dkz.M(Ec.IA(context.yE(""), false));
            // Jf() runs on the processor before dkz.C(), whose value becomes f; S is then read
            // from dkz.Y().
            processor.Jf();
            f = dkz.C();
            ((yu)this).S = dkz.Y();
            dkz.x();
        }
    }

}
