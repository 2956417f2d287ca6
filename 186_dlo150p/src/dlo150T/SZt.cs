/*
 * Updates a contact group using two URLs on one ctf. First, A turns the editlink input into a URL
 * that is given to ctf. Then R builds an SNp from input at /entry, which receives the group name
 * and the extended properties. That body, its f() value and an If-Match header go to t with SNM.W,
 * and the resulting URL is given to the same ctf after H is called and the setup calls are
 * repeated. success is then set to true, and U runs with SNC.I and false.
 */
namespace dlo150T{
    class SZt : SNC,yU{
        public void oC(SaO input){
            bool flag=!SKh.m();
            if (!flag){ SKh.Fs(input,null); }
            C=input;

            string baseURL=this.l(input,SNC.A);
            string editlink=input.ph($@"editlink");
            // SNM.k, the null body and 3.0 match the get class, so this first URL is built the
            // same way a contact-group get builds one, only from editlink.
            string webUrl=A(SNM.k,null,baseURL,editlink,$@"3.0");
            
            flag=!SKh.KO(webUrl);
            // When SKh.KO returns true for webUrl, this throws and nothing after it runs.
            if(!flag){ throw GFM.e($@"ContactGroupUpdateException",$@"The contact group specified cannot be found."); }
            ctf=new yM();
            ctf.P(true);
            ctf.m($@"CacheContent=true");
            ctf.PW(webUrl);

            // R is called only after ctf has received the first URL. The group and property calls
            // below modify this SNp before m() and f() are taken from it for t.
            SNp requestBody=this.R(input,$@"/entry");

            string etag=input.ph($@"etag");
            SJC customHttpHeaders=new SJC();
            // If-Match carries the etag when one is given and * otherwise; under HTTP, * matches
            // any current version, so an update without an etag is not tied to a specific one.
            if(!SKh.KO(etag)){ customHttpHeaders.e($@"If-Match",etag); }
            else { customHttpHeaders.e($@"If-Match",$@"*"); }

            string group=input.ph($@"group");
            // Only null skips the title change; an empty string is passed to i, whereas the create
            // class rejects it.
            if(group!=null){ requestBody.i(group); }
             
            int expropnameCount = input.pW($@"extendedpropertyname");
            int expropvalueCount = input.pW($@"extendedpropertyvalue");
            int expropypeCount = input.pW($@"extendedpropertytype");

            // The count rule matches creating a group: names and values must be equal in number,
            // and missing types default to SZx.Q.
            if ((expropnameCount)!=(expropvalueCount)) { throw GFM.e($@"ContactGroupUpdateException",$@"The ExtendedPropertyName count must equal the ExtendPropertyValue count."); }

            for (int i = 0; i < expropnameCount; i++) {
                string expropname =input.EI($@"extendedpropertyname",i);
                string expropvalue =input.EI($@"extendedpropertyvalue",i);
                SZx expropType=(i<expropypeCount)?SZx.t(input.EI($@"extendedpropertytype",i)):SZx.Q;

                // For each index, t is called with the name before rS receives the name, value and
                // type. For example, two names with one type give SZx.t of that type at index 0
                // and SZx.Q at index 1.
                requestBody.t(expropname);
                requestBody.rS(expropname,expropvalue,expropType);
            }


            // webUrl is reused for the second URL; t also gets requestBody.f() and the If-Match
            // headers, which the first-pass call to A does not.
            webUrl = this.t(SNM.W,requestBody.m(),baseURL,requestBody.f(),customHttpHeaders,$@"3.0");
            // ctf is not recreated: H is called on it, then P(true) and CacheContent=true are set
            // again before PW takes the update URL.
            ctf.H();
            ctf.P(true);
            ctf.m($@"CacheContent=true");
            ctf.PW(webUrl);

           // success is set once the second PW returns without throwing, before U is called.
           input.EA($@"success",$@"true");
            this.U(input,SNC.I,false);
        }



        /// <summary>
        /// Declares editlink as required and group, etag and the three # indexed property inputs as
        /// optional; the outputs add success to the same group fields the get class lists.
        /// </summary>
        public string uQ(){
            SID sid=new SID();
            sid.Xp($@"<rsb:info desc='Updates a Google contact group.'>");
            sid.Xp(SNM.V);
            sid.Xp(SNM.m);
            sid.Xp(SNM.T);
            sid.Xp(SNM.csw);
            sid.Xp($@"<input name=editlink                     desc='The editlink of the contact you want to update.' req=true />");
            sid.Xp($@"<input name=group                        desc='The name of the contact group.' />");
            sid.Xp($@"<input name=etag                         desc='Sets this tag to avoid overwriting other ones&apos; modifications of the contact. Use the ContactGet operation to get the ETag of the contact.' />");
            sid.Xp($@"<input name=extendedpropertytype#        desc='The type of the extended property to associate with the group.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
            sid.Xp($@"<input name=extendedpropertyname#        desc='The name of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
            sid.Xp($@"<input name=extendedpropertyvalue#       desc='The value of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
            sid.Xp(SNM.cta);
            sid.Xp($@"<output name=success                     desc='True if the contact is updated successfully.' />");
            sid.Xp($@"<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
            sid.Xp($@"<output name=id                          desc='The id of the contact group.' />");
            sid.Xp($@"<output name=updated                     desc='The last update time.' />");
            sid.Xp($@"<output name=group                       desc='The title of the contact group.' />");
            sid.Xp($@"<output name=systemgroup                 desc='Determines if this group is a system group.' />");
            sid.Xp($@"<output name=selflink                    desc='The self link of the contact group.' />");
            sid.Xp($@"<output name=editlink                    desc='The edit link of the contact group.' />");
            sid.Xp($@"</rsb:info>");
            return sid.ToString();
        }

    }
}
