/*
 * Creates a contact group. The group name is required, and it is loaded into an SNp together with
 * any indexed extended properties. The SNp's m() result becomes the body argument of A, alongside
 * SNM.y and the SNC.X path. The resulting URL goes to a fresh ctf. After that, success is set to
 * true, the self and edit link hrefs are read by XPath into outputs, and B is called last.
 */
using System;

namespace dlo150T{
    class SZE : SNC,yU{
        public void oC(SaO input){
            bool flag=!SKh.m();
            if (!flag){ SKh.Fs(input,null); }
            C=input;

            string group=input.ph("group");
            // A null or empty group stops the call before any SNp is built; the update class, by
            // contrast, skips only null and passes an empty string through.
            if ((group==null)||( group.Equals($@""))) { throw GFM.e($@"ContactGroupCreate",$@"The name of the group must be specified."); }

            SNp sNpx = new SNp();
            sNpx.i(group);

            // pW gives the count for each indexed input; names and values must match exactly,
            // while there may be fewer, more or no types.
            int expropnameCount = input.pW($@"extendedpropertyname");
            int expropvalueCount = input.pW($@"extendedpropertyvalue");
            int expropypeCount = input.pW($@"extendedpropertytype");

            if ((expropnameCount)!=(expropvalueCount)) { throw GFM.e($@"ContactGroupCreate",$@"The ExtendedPropertyName count must equal the ExtendPropertyValue count."); }
            
            for (int i = 0; i < expropnameCount; i++) {
                string expropname =input.EI($@"extendedpropertyname",i);
                string expropvalue =input.EI($@"extendedpropertyvalue",i);
                // Indexes past the type count fall back to SZx.Q. With three names, three values
                // and one type, index 0 uses SZx.t of that type, and indexes 1 and 2 use SZx.Q.
                // Types beyond the name count are never read.
                SZx expropType=(i<expropypeCount)?SZx.t(input.EI($@"extendedpropertytype",i)):SZx.Q;

                sNpx.rS(expropname,expropvalue,expropType);
            }

            string baseurl = this.l(input,SNC.A);
            // Unlike the list and get classes, A here gets SNM.y and the serialized body sNpx.m()
            // instead of null, with the same SNC.X path the group list uses.
            string requesturl = A(SNM.y,sNpx.m(),baseurl,SNC.X,$@"3.0");

            ctf = new yM();
            ctf.P(true);
            ctf.m($@"CacheContent=true");
            ctf.PW(requesturl);

           // success is set to true once PW returns without throwing, before the link lookups run.
           input.EA($@"success",$@"true");
            // Both XPath expressions select the link child of the root entry element by its rel
            // attribute, and href is the attribute read.
            string xpSelfLink=$@"/entry/link[@rel=""self""]";
            string xpEditLink=$@"/entry/link[@rel=""edit""]";
            // One slot is shared by both a calls; each value is copied to the output right after
            // its own call, before the slot is reused.
            string[] nodeval=new string[1];
            this.a(xpSelfLink,"href",nodeval); input.EA($@"selflink",nodeval[0]);
            this.a(xpEditLink,"href",nodeval); input.EA($@"editlink",nodeval[0]);

            B();
        }



        /// <summary>
        /// Declares group as required and the three extended property inputs with a # suffix,
        /// matching the indexed reads in oC; the outputs are success, selflink and editlink.
        /// </summary>
        public string uQ()
        {
            SID sid=new SID();
            sid.Xp($@"<rsb:info desc='Creates a Google contact group.'>");
            sid.Xp(SNM.V);
            sid.Xp(SNM.m);
            sid.Xp(SNM.T);
            sid.Xp(SNM.csw);
            sid.Xp($@"<input name=group                  desc='The name of the group.'  req=true/>");
            sid.Xp($@"<input name=extendedpropertytype#  desc='The type of the extended property to associate with the group.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
            sid.Xp($@"<input name=extendedpropertyname#  desc='The name of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
            sid.Xp($@"<input name=extendedpropertyvalue# desc='The value of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
            sid.Xp(SNM.cta);
            sid.Xp($@"<output name=success               desc='True if the contact is created successfully.' />");
            sid.Xp($@"<output name=selflink              desc='The selflink of the contact.'/>");
            sid.Xp($@"<output name=editlink              desc='The editlink of the contact.'/>");
            sid.Xp($@"</rsb:info>");
            return sid.ToString();
        }

    }
}
