/*
 * Builds and issues the contact-group list request. Each optional paging, date and deleted-item
 * input for which SKh.KO returns false becomes a named pair in an SJC. K folds those pairs into
 * the SNC.X path, and A combines that path with the base URL from l into requestUrl. The URL goes
 * to a fresh yM held in the inherited ctf, then U is called with the input, SNC.I and true. uQ
 * does not depend on oC and returns the metadata block naming this operation's inputs and outputs.
 */
using System;

namespace dlo150T{
    class SZC : SNC,yU {
        /// <summary>
        /// baseUrl and requestUrl start empty and are replaced on every oC call, so after a call
        /// they hold only that call's base and final URL.
        /// </summary>
        private string baseUrl = "";
        private string requestUrl = "";

        public void oC(SaO input){
            // flag is the negation of SKh.m(), so Fs runs with this input only when SKh.m()
            // returns true; the same flag variable is reused later for the URL check.
            bool flag=!SKh.m();
            if (!flag){ SKh.Fs(input,null); }
            // C is assigned before l, K, A and U are called, so those inherited calls run with
            // this input already stored in C.
            C=input;
            baseUrl=this.l(input,SNC.A);

            string reqUrl=SNC.X;

            // Pairs are added to aSJC in this order: max-results, start-index, updated-min,
            // updated-max, showdeleted. Each pair is skipped when SKh.KO returns true for its raw
            // text, and the input names differ from the keys, for example maxresults becomes
            // max-results.
            SJC aSJC=new SJC();
            string maxRes=input.ph($@"maxresults");
            // The text is passed through GBa.a and then back through Convert.ToString, so the pair
            // holds the re-stringified result rather than the raw input.
            if(!SKh.KO(maxRes)){ aSJC.e($@"max-results",Convert.ToString(GBa.a(maxRes))); }
            string startIdx=input.ph($@"startindex");
            if(!SKh.KO(startIdx)){ aSJC.e($@"start-index",Convert.ToString(GBa.a(startIdx))); }
            string sMDate=input.ph($@"startmodifieddate");
            // Only the call to f is inside the try. Any exception from it is replaced by the
            // ContactGroupListException from GFM.e, with the original date text in the {0} slot,
            // and no updated-min pair is added.
            if(!SKh.KO(sMDate)){ string updatedMin; try { updatedMin=f(sMDate); } catch(Exception ex){ throw GFM.e($@"ContactGroupListException",@"The date [{0}] cannot be parsed.",sMDate); } aSJC.e($@"updated-min",updatedMin); }
            string eMDate=input.ph($@"endmodifieddate");
            // The end date is handled the same way but produces updated-max; the two bounds are
            // checked independently, so either may be given alone.
            if(!SKh.KO(eMDate)){ string updatedMax; try { updatedMax=f(eMDate); } catch(Exception ex){ throw GFM.e($@"ContactGroupListException",@"The date [{0}] cannot be parsed.",eMDate); } aSJC.e($@"updated-max",updatedMax); }
            string shdeleted=input.ph($@"showdeleted");
            if(!SKh.KO(shdeleted)){ aSJC.e($@"showdeleted",Convert.ToString(GBa.U(shdeleted))); }
            // K gets the SNC.X path and the finished pair collection; when no optional input is
            // set, aSJC is still passed, just empty.
            reqUrl=K(reqUrl,aSJC);

            // A gets SNM.k, a null body, the base URL, the path with its pairs and the version
            // string 3.0; the get, contact-list and update classes call it the same way with their
            // own path.
            requestUrl=A(SNM.k,null,baseUrl,reqUrl,$@"3.0");

            flag=!SKh.KO(requestUrl);
            // When SKh.KO returns true for the built URL, the call stops here, before ctf is
            // replaced, so ctf keeps whatever it held.
            if(!flag){ throw GFM.e($@"ContactGroupListException",$@"No results were returned."); }
            // A new yM replaces ctf on every call, and P(true) and CacheContent=true are applied
            // before PW receives the URL.
            ctf=new yM();
            ctf.P(true);
            ctf.m($@"CacheContent=true");
            ctf.PW(requestUrl);

            // This passes SNC.I with true. The get class passes SNC.I with false and the contact
            // list passes SNC.T with true. Only the callers passing true declare the totalresults,
            // startindex, itemsperpage and nextindex outputs in uQ.
            this.U(input,SNC.I,true);
        }



        /// <summary>
        /// Each Xp call adds one piece in call order, with the shared SNM pieces placed between the
        /// description and this operation's own input lines; sid.ToString() returns the whole
        /// block.
        /// </summary>
        public string uQ() {
            SID sid=new SID();
            sid.Xp($@"<rsb:info desc='Lists Google contact groups.'>");
            sid.Xp(SNM.V);
            sid.Xp(SNM.m);
            sid.Xp(SNM.T);
            sid.Xp(SNM.csw);
            sid.Xp(SNM.csz);
            sid.Xp($@"<input  name=startindex                  desc='The 1-based index of the first result to be retrieved.' />");
            sid.Xp($@"<input  name=extendedproperties          desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL'/>");
            sid.Xp($@"<input  name=startmodifieddate           desc='The lower bound on entry update dates.(yyyy-MM-dd)' />");
            sid.Xp($@"<input  name=endmodifieddate             desc='The upper bound on entry update dates.(yyyy-MM-dd)' />");
            sid.Xp($@"<input  name=showdeleted                 desc='Include deleted contact groups in the returned contacts feed'/>");
            sid.Xp(SNM.cta);
            sid.Xp($@"<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
            sid.Xp($@"<output name=id                          desc='The id of the contact group.' />");
            sid.Xp($@"<output name=updated                     desc='The last update time.' />");
            sid.Xp($@"<output name=group                       desc='The title of the contact group.' />");
            sid.Xp($@"<output name=systemgroup                 desc='Determines if this group is a system group.' />");
            sid.Xp($@"<output name=selflink                    desc='The self link of the contact.' />");
            sid.Xp($@"<output name=totalresults                desc='The total results returned by the query.' />");
            sid.Xp($@"<output name=startindex                  desc='The index of the first result.' />");
            sid.Xp($@"<output name=itemsperpage                desc='The items in one page.' />");
            sid.Xp($@"<output name=nextindex                   desc='The next index to retrieve next page.' />");
            sid.Xp($@"</rsb:info>");
            return sid.ToString();
        }

}
}
