/*
 * Fetches one contact group. The selflink input is passed unchanged as the path argument to A,
 * with SNM.k and no body, and the resulting URL goes to a fresh ctf set up as in the list classes.
 * U then runs with SNC.I and false, and uQ returns the metadata block declaring selflink as the
 * required input.
 */
namespace dlo150T{
    class SZK : SNC,yU {
        /// <summary>
        /// Both fields are overwritten on each oC call and hold only the latest call's URLs.
        /// </summary>
        private string baseUrl = "";
        private string requestUrl = "";

        public void oC(SaO input){
            bool flag=!SKh.m();
            if (!flag){ SKh.Fs(input,null); }
            C=input;


            baseUrl=this.l(input,SNC.A);
            // selflink is used as given, with no KO check of its own; an unusable value shows up
            // only through the check on requestUrl below.
            string selflink=input.ph($@"selflink");
            requestUrl=A(SNM.k,null,baseUrl,selflink,$@"3.0");

            flag=!SKh.KO(requestUrl);
            // When SKh.KO returns true for requestUrl, the exception is thrown before ctf is
            // replaced.
            if(!flag){ throw GFM.e($@"ContactGroupGetException",$@"No results were returned."); }
            ctf=new yM();
            ctf.P(true);
            ctf.m($@"CacheContent=true");
            ctf.PW(requestUrl);

            // This passes false where the list classes pass true, and uQ for this class declares
            // no paging outputs.
            this.U(input,SNC.I,false);
        }



        public string uQ() {
            SID sid=new SID();
            sid.Xp($@"<rsb:info desc='Gets a Google contact group.'>");
            sid.Xp(SNM.V);
            sid.Xp(SNM.m);
            sid.Xp(SNM.T);
            sid.Xp(SNM.csw);
            sid.Xp($@"<input name=selflink                     desc='The self link of the contact group to get.'  req=true/>");
            sid.Xp($@"<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL'/>");
            sid.Xp(SNM.cta);
            sid.Xp($@"<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
            sid.Xp($@"<output name=id                          desc='The id of the contact group.' />");
            sid.Xp($@"<output name=updated                     desc='The last update time.' />");
            sid.Xp($@"<output name=group                       desc='The title of the contact group.' />");
            sid.Xp($@"<output name=systemgroup                 desc='Determines if this group is a system group.' />");
            sid.Xp($@"<output name=selflink                    desc='The self link of the contact group.' />");
            sid.Xp($@"<output name=editlink                    desc='The self link of the contact group.' />");
            sid.Xp($@"</rsb:info>");
            return sid.ToString();
        }

    }
}
