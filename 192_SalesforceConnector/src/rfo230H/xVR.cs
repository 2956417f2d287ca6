/*
 * Merges records of one object type into a master record through a merge call. Once the three
 * required attributes pass, it reuses sessionid and serverurl when both are given and otherwise
 * signs in through x(context). It then builds the request XML by hand and passes the parsed
 * response to D with the mergeResponse result path.
 */
using EvdeFen.ODBCm;

namespace rfo230H
{
    class xVR : xJP, VI
    {
        public string gy()
        {
            var result = (string) null;
            return result;
        }

        public void Pc(AVM context)
        {
            if (Ec.DA(context.yE("objecttype")))
            {
                throw xVn.Y("QueryException", "The 'objecttype' input attribute must be specified.");
            }

            if (Ec.DA(context.yE("masterrecordid")))
            {
                throw xVn.Y("QueryException", "The 'masterrecordid' input attribute must be specified.");
            }

            if (Ec.DA(context.yE("recordtomergeids")))
            {
                throw xVn.Y("QueryException", "The 'recordtomergeids' input attribute must be specified.");
            }

            agw = context;
            dkz = new xVW(context);
            if (Ec.DA(context.yE("sessionid")) || Ec.DA(context.yE("serverurl")))
            {
                x(context);
            }
            else
            {
                y = context.yE("serverurl");
                dla = context.yE("sessionid");
            }

            dkz.t(true);
            dkz.j(xJP.O(context));
            dkz.L("merge");
            dkz.z(y);
            dkz.MY(dla);
            dkz.k(xJP.p(context));
            L(context, dkz, context.yE("calloptionsclient"));
            // The ids are read from the context's iK() entry rather than through yE. Each piece
            // Ec.eA returns for the comma separator becomes its own recordToMergeIds element after
            // the masterRecord block.
            var recordIds = Ec.eA(context.iK().wK("recordToMergeIds"), ",");
            var request = new xxg();
            request.im("<request>");
            request.im("<masterRecord xsi:type=\"");
            // objectType becomes the xsi:type of masterRecord and masterRecordId its Id; both are
            // inserted as given.
            request.im(context.yE("objectType"));
            request.im("\">");
            request.im("<Id>");
            request.im(context.yE("masterRecordId"));
            request.im("</Id>");
            request.im("</masterRecord>");
            foreach (string recordId in recordIds)
            {
                request.im("<recordToMergeIds>");
                request.im(recordId);
                request.im("</recordToMergeIds>");
            }

            request.im("</request>");
            dkz.I(request.ToString());
            dkz.O();
            var response = dkz.p();
            var document = new HPL();
            document.UC(response);
            D(context, document, "/soapenv:Envelope/soapenv:Body/mergeResponse/result");
        }
    }

}
