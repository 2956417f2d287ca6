/*
 * Lists contacts, following the same flow as the contact-group list with three differences. The
 * path starts from SNC.E when SKh.KO returns true for the domain input, and from SNC.l of the
 * domain text otherwise. The optional inputs also add group and q pairs, which K folds into that
 * path. A then builds the URL with SNM.k and no body, a fresh yM in ctf receives it, and U runs
 * with SNC.T instead of SNC.I, together with true.
 */
using System;

namespace dlo150T{
    class SZq : SNC,yU {
        private string baseUrl = "";
        private string requestUrl = "";

        public void oC(SaO input){
            bool flag=!SKh.m();
            if (!flag){ SKh.Fs(input,null); }
            C=input;
            baseUrl=this.l(input,SNC.A);

            string domain=null;
            // The domain input is looked up twice, once for the KO test and again for SNC.l; when
            // KO returns true, SNC.E is used and SNC.l is not called.
            if(SKh.KO(input.ph($@"domain"))){ domain=SNC.E; }
            else { domain = SNC.l(input.ph($@"domain")); }

            // Pairs are added in this order: max-results, start-index, updated-min, updated-max,
            // group, showdeleted, q. Each is skipped when SKh.KO returns true for its input.
            SJC aSJC=new SJC();
            string maxRes=input.ph($@"maxresults");
            if(!SKh.KO(maxRes)){ aSJC.e($@"max-results",Convert.ToString(GBa.a(maxRes))); }
            string startIdx=input.ph($@"startindex");
            // As with maxresults, the stored value is the Convert.ToString text of GBa.a's result,
            // not the raw input.
            if(!SKh.KO(startIdx)){ aSJC.e($@"start-index",Convert.ToString(GBa.a(startIdx))); }
            string sMDate=input.ph($@"startmodifieddate");
            // Only f is guarded. A failing date ends the call with a ContactListException carrying
            // the date text, and no later pairs are added.
            if(!SKh.KO(sMDate)){ string updatedMin; try { updatedMin=f(sMDate); } catch(Exception ex){ throw GFM.e($@"ContactListException",@"The date [{0}] cannot be parsed.",sMDate); } aSJC.e($@"updated-min",updatedMin); }
            string eMDate=input.ph($@"endmodifieddate");
            if(!SKh.KO(eMDate)){ string updatedMax; try { updatedMax=f(eMDate); } catch(Exception ex){ throw GFM.e($@"ContactListException",@"The date [{0}] cannot be parsed.",eMDate); } aSJC.e($@"updated-max",updatedMax); }
            string group=input.ph($@"group");
            // group is stored as raw text, with no conversion, unlike the numeric and boolean
            // inputs.
            if(!SKh.KO(group)){ aSJC.e($@"group",group); }
            string shdeleted=input.ph($@"showdeleted");
            // showdeleted goes through GBa.U before Convert.ToString, rather than GBa.a as the
            // numeric inputs do.
            if(!SKh.KO(shdeleted)){ aSJC.e($@"showdeleted",Convert.ToString(GBa.U(shdeleted))); }
            string queryStr=input.ph($@"query");
            // The input named query is stored under the key q. For example, query=smith with
            // group=g1 adds group first and q last, with showdeleted between them if set.
            if(!SKh.KO(queryStr)){ aSJC.e($@"q",queryStr); }
            // domain is reused to hold the path with the pairs folded in by K.
            domain=K(domain,aSJC);

            requestUrl=A(SNM.k,null,baseUrl,domain,$@"3.0");
            flag=!SKh.KO(requestUrl);
            // When SKh.KO returns true for the URL, the call stops before ctf is replaced.
            if(!flag){ throw GFM.e($@"ContactListException",$@"No results were returned."); }
            ctf=new yM();
            ctf.P(true);
            ctf.m($@"CacheContent=true");
            ctf.PW(requestUrl);

            // This passes SNC.T where both contact-group classes pass SNC.I; the true matches the
            // paging outputs declared in uQ.
            this.U(input,SNC.T,true);
        }



        /// <summary>
        /// Besides the shared SNM pieces, this block inserts SNC.u before the paging outputs and
        /// declares group, query and domain as inputs, all of which oC reads.
        /// </summary>
        public string uQ() {
            SID sid=new SID();
            sid.Xp($@"<rsb:info desc='Lists Google contacts.'>");
            sid.Xp(SNM.V);
            sid.Xp(SNM.m);
            sid.Xp(SNM.T);
            sid.Xp(SNM.csw);
            sid.Xp(SNM.csz);
            sid.Xp($@"<input  name=startindex                  desc='The 1-based index of the first result to be retrieved.' />");
            sid.Xp($@"<input  name=startmodifieddate           desc='The lower bound on entry update dates.(yyyy-MM-dd)' />");
            sid.Xp($@"<input  name=endmodifieddate             desc='The upper bound on entry update dates.(yyyy-MM-dd)' />");
            sid.Xp($@"<input  name=showdeleted                 desc='Include deleted contacts in the returned contacts feed'/>");
            sid.Xp($@"<input  name=group                       desc='The group id constrains the results to only the contacts belonging to the group specified.' />");
            sid.Xp($@"<input  name=query                       desc='Fulltext query on all contacts data fields.' />");
            sid.Xp($@"<input  name=domain                      desc='If specified, determines whether or not to list domain contacts. Ex: example.com' />");
            sid.Xp($@"<input name=userdefinedfields            desc='Comma separated list of the user defined fields to return. Use &apos;ALL&apos; to fetch all user defined fields.'  def='ALL' />");
            sid.Xp($@"<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL' />");
            sid.Xp(SNM.cta);
            sid.Xp(SNC.u);
            sid.Xp($@"<output name=totalresults                desc='The total results returned by the query.' />");
            sid.Xp($@"<output name=startindex                  desc='The index of the first result.' />");
            sid.Xp($@"<output name=itemsperpage                desc='The items in one page.' />");
            sid.Xp($@"<output name=nextindex                   desc='The next index to retrieve next page.' />");
            sid.Xp($@"</rsb:info>");
            return sid.ToString();
        }

    }
}
