/*
 * Deletes a contact group by handing the whole input to the inherited w after the same SKh.m() and
 * Fs gate the other classes use. Unlike them, it neither sets C nor builds a URL itself.
 */
namespace dlo150T{
    class SZM : SNC,yU{
        public void oC(SaO input){
            bool flag=!SKh.m();
            if (!flag){ SKh.Fs(input,null); }

            // The editlink and etag inputs declared in uQ reach w only through input.
            w(input);
        }



        public string uQ()
        {
            SID sid=new SID();
            sid.Xp($@"<rsb:info desc='Deletes a Google contact group.'>");
            sid.Xp(SNM.V);
            sid.Xp(SNM.m);
            sid.Xp(SNM.T);
            sid.Xp(SNM.csw);
            sid.Xp($@"<input  name=editlink              desc='The editlink of the contact/contact group.'   req='true'/>");
            sid.Xp($@"<input  name=etag                  desc='Before deleting the item checks if the item has been changed.' />");
            sid.Xp(SNM.cta);
            sid.Xp($@"<output name=success               desc='True if the contact group is deleted.' />");
            sid.Xp($@"</rsb:info>");
            return sid.ToString();
        }
    }
}
