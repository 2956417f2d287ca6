/*
 * Sends a metadata call built from the 'query' attribute to the metadata server URL and returns
 * its result in one of two ways, chosen by deployDetails. By default the response flows through an
 * xVk row processor, as a query does. With deployDetails set, the call is made directly and an HM
 * parser maps the checkDeployStatusResponse details into named columns, with component failures
 * and successes given as repeat paths. The class also implements BA; its NQ forwards to
 * context.iU, and the parser receives this object through parser.S.
 */
using EvdeFen.ODBCm;

namespace rfo230H
{
    class xVI : xJP, VI, BA
    {
        public void Pc(AVM context)
        {
            string headers = null;
            string repeatPath = null;
            h(context);
            dkz.j("http://soap.sforce.com");
            dkz.u("");

            dkz.z(y);
            dkz.L("2006/04/metadata/MetadataPortType/retrieveRequest");
            // An explicit metadataServerUrl attribute wins; otherwise k derives it from y. dkz.z
            // is then called again with this value after the earlier call with y.
            dlb = (!Ec.DA(context.yE("metadataServerUrl"))) ? context.yE("metadataServerUrl") : k(context, y);
            dkz.z(dlb);
            repeatPath = context.yE("repeatelementPath");
            dkz.x(context.yE("query"));
            // Registers the met prefix for the 2006/04 metadata namespace, the same namespace the
            // SessionHeader below declares.
            dkz.F("met", "http://soap.sforce.com/2006/04/metadata");
            headers = dkz.k();
            dkz.MY(dla);
            // The header carries a {0} placeholder rather than the id itself; dla goes to dkz.MY
            // separately, just before.
            headers += "<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>{0}</sessionId></SessionHeader>";
            dkz.k(headers);

            // Ec.IA is given false as its fallback, so the row-processor path runs unless
            // deployDetails reads as true.
            bool deployDetails = Ec.IA(context.yE("deployDetails"), false);
            if (!deployDetails)
            {
                var processor = new xVk(context);
                processor.C(((Po)context.wA("connection")).Ai());
                processor.L(repeatPath);
                xLH rowProcessor = processor;
                dkz.Y(rowProcessor);
                dkz.M(Ec.IA(context.yE(""), false));
                rowProcessor.Jf();
                f = dkz.C();
                ((yu)this).S = dkz.Y();
                dkz.x();
            }
            else
            {
                // The detail path sends the request itself and takes the whole response from
                // dkz.p() instead of attaching a row processor.
                dkz.t(true);
                dkz.O();
                var response = dkz.p();
                var parser = new HM(context);
                parser.S(this);
                // Each mapping names an output column. The runTestResult totals become TotalTime,
                // NumTestsRun and NumFailures, and the component fields get the ComponentFailures_
                // or ComponentSuccesses_ prefix.
                var mappings = new xxu();
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/runTestResult/totalTime", "TotalTime");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/runTestResult/numTestsRun", "NumTestsRun");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/runTestResult/numFailures", "NumFailures");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/changed", "ComponentFailures_changed");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/componentType", "ComponentFailures_componentType");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/created", "ComponentFailures_created");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/createdDate", "ComponentFailures_createdDate");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/deleted", "ComponentFailures_deleted");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/fileName", "ComponentFailures_fileName");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/fullName", "ComponentFailures_fullName");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/problem", "ComponentFailures_problem");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/problemType", "ComponentFailures_problemType");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/success", "ComponentFailures_success");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/changed", "ComponentSuccesses_changed");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/componentType", "ComponentSuccesses_componentType");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/created", "ComponentSuccesses_created");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/createdDate", "ComponentSuccesses_createdDate");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/deleted/", "ComponentSuccesses_deleted");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/fileName", "ComponentSuccesses_fileName");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/fullName", "ComponentSuccesses_fullName");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/id", "ComponentSuccesses_id");
                mappings.a("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/success", "ComponentSuccesses_success");
                parser.sH(mappings);
                // The two component lists are passed to sg as repeat paths, matching the two
                // column prefixes mapped above.
                var repeatPaths = new IcB<string>();
                repeatPaths.Add("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/");
                repeatPaths.Add("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/");
                parser.sg(repeatPaths);
                parser.u(response);
            }
        }

        /// <summary>
        /// Forwards to context.iU; in the deployDetails path the HM parser holds this object
        /// through parser.S.
        /// </summary>
        public void NQ(AVM context)
        {
            context.iU();
        }
        public string gy()
        {
            var result = (string) null;
            return result;
        }
    }
}
