/*
 * Fetches one person's profile. tn builds a "people/{userid}" URL, calls base.a with the item's
 * authtoken, gives the response to a new aY in Q, and walks the members of the "/json/" root,
 * turning each into one or more keys passed to item.JO. name and image are walked one level into,
 * and emails, urls, organizations and placesLived are arrays whose elements' members are written
 * under keys ending in "#". languagesSpoken is read as a list of plain values. The whole response
 * is one record, so JK is called once at the end instead of once per element.
 */
using System;
using System.Windows.Forms;
using System.Web;

namespace rgo150m {
    class DTR:DTq,az {
        public void tn(Tpp item) {
            if(TIw.c())TIw.eH(item,null);
            ((TzT)this).Q=item;
            
            //BUILD URL
            string url=p+"people/";
            string userId=item.qC("userid");
            // Apart from authtoken, userid is the only input read. When it is missing, the
            // exception from DTg.k is thrown before any request is made.
            if(TIw.Ou(userId))throw DTg.k("PlusPeopleGetException","The UserId parameter must be specified.");
            url+=TIw.Oc(userId);
            
            string authToken=item.qC("authtoken");
            // This check needs userId, so it runs after the missing-id check. string.Equals is
            // ordinal and case-sensitive, so only the exact value "me" requires a token; "Me" does
            // not.
            if(userId.Equals("me")&&TIw.Ou(authToken))throw DTg.k("PlusPeopleGetException","The OAuth authtoken must be specified if the user Id is 'me'.");
            
            //INVOKE
            string response="";
            // A TpY from base.a is caught and passed to base.Sd when TIw.Ou(response) returns
            // true; other exception types leave tn uncaught.
            try {
                // authToken is passed as the third argument of base.a, where the comments and
                // search classes pass null. It may be empty when userId is not "me".
                response=base.a(Tzg.K,null,authToken,url);
            } catch(TpY ex) {
                if(!TIw.Ou(response))throw new TIY(response);
                else base.Sd(ex);
            }
            
            //BEGIN RAD TABLE OPERATION
            Q=new aY();
            Q.Q(true);
            Q.j("CacheContent=true");
            Q.j("ReturnRawString=false");
            Q.p(response);
            
            Q.N("/json/");
            // j is read once, before the loop. Each Q.N("./"+n) in the body is matched by
            // Q.N("..") before the next Q.u(i) and Q.R(i) calls run.
            int j=Q.I();
            for(int i=0;i<j;i++) 
            {
            string n=Q.u(i);
            string v=Q.R(i);
            //...OBJECT
            if(n.Equals("name")||n.Equals("image")) {
                Q.N("./"+n);
                for(int k=0;k<Q.I();k++) {
                    string k_n=Q.u(k);
                    string k_v=Q.R(k);
                    // The column name is the joined key path, e.g. "name"+"givenName", and the
                    // value is the child's own.
                    item.JO(""+n+k_n,k_v);
                }
                Q.N("..");
            } else {
                //...OBJECT ARRAYS
                if(n.Equals("emails")||n.Equals("urls")||n.Equals("organizations")||n.Equals("placesLived")) {
                    Q.N("./"+n);
                    // Array elements are reached by 1-based "[k]" paths, from 1 to Q.I()
                    // inclusive, and the members inside each element are read with a 0-based l.
                    for(int k=1;k<=Q.I();k++) {
                        Q.N("./["+k+"]");
                        for(int l=0;l<Q.I();l++) {
                            string k_n=Q.u(l);
                            string k_v=Q.R(l);
                            // For example, an emails element with value and type members gives
                            // "emails"+"value"+"#" and "emails"+"type"+"#", which tO lists as
                            // emailsvalue# and emailstype#. Each element writes to the same keys.
                            item.JO(""+n+k_n+"#",k_v);
                        }
                        Q.N("..");
                    }
                    Q.N("..");
                } else {
                    //...OBJECT PRIMITIVE ARRAYS
                    if(n.Equals("languagesSpoken")) {
                        Q.N("./"+n);
                        // Here k is 0-based and no "[k]" path is entered; each plain value is read
                        // directly with Q.R(k). All of them go under the one fixed lowercase key
                        // "languagesspoken#", so two languages mean two JO calls with that key.
                        for(int k=0;k<Q.I();k++) {
                            string k_v=Q.R(k);
                            item.JO("languagesspoken#",k_v);
                        }
                        Q.N("..");
                    } else {
                        //...STANDARD PROPERTIES
                        item.JO(""+n,v);
                    }
                }
            }
            
            }
            
            // Called once, after all members, with "Get person " plus the userid exactly as given,
            // for example "Get person me".
            item.JK("Get person "+userId,null);
        }

        /// <summary>
        /// Builds the description in order: the opening tag, the same five Tzg strings the other
        /// two classes add, the one required input, the outputs, and the closing tag. The userid
        /// entry notes that "me" needs an authtoken, which matches the check in tn.
        /// </summary>
        public string tO() {
            TuY info=new TuY();
            info.SK("<mirorel:info desc='Get a person&apos;s profile.'>");
            info.SK(Tzg.m);
            info.SK(Tzg.q);
            info.SK(Tzg.r);
            info.SK(Tzg.A);
            info.SK(Tzg.n);

            info.SK("<input name=userid                       desc='The ID of the person to get the profile for. The special value \"me\" can be used to indicate the authenticated user, then you should specify the OAuth authtoken.' required='true'/>");

            info.SK("<output name=kind                        desc='The type of the resource. Value: \"plus#person\".'/>");
            info.SK("<output name=id                          desc='The ID of this person.'/>");
            info.SK("<output name=displayname                 desc='The name of this person, suitable for display.'/>");
            info.SK("<output name=nameformatted               desc='The full name of this person, including middle names, suffixes, etc.'/>");
            info.SK("<output name=namefamilyname              desc='The family name (last name) of this person.'/>");
            info.SK("<output name=namegivenname               desc='The given name (first name) of this person.'/>");
            info.SK("<output name=namemiddlename              desc='The middle name of this person.'/>");
            info.SK("<output name=namehonorificprefix         desc='The honorific prefixes (such as \"Dr.\" or \"Mrs.\") for this person.'/>");
            info.SK("<output name=namehonorificsuffix         desc='The honorific suffixes (such as \"Jr.\") for this person.'/>");
            info.SK("<output name=nickname                    desc='The nickname of this person.'/>");
            info.SK("<output name=birthday                    desc='The person&apos;s date of birth, represented as YYYY-MM-DD.'/>");
            info.SK("<output name=gender                      desc='The person&apos;s gender. Possible values are:\"male\" - Male gender. \"female\" - Female gender. \"other\" - Other.'/>");
            info.SK("<output name=currentlocation             desc='The current location for this person.'/>");
            info.SK("<output name=url                         desc='The URL of this person&apos;s profile.'/>");
            info.SK("<output name=imageurl                    desc='The URL of the person&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
            info.SK("<output name=hasapp                      desc='If \"true\", indicates that the person has installed the app that is making the request and has chosen to expose this install state to the caller. A value of \"false\" indicates that the install state cannot be determined (it is either not installed or the person has chosen to keep this information private).'/>");
            info.SK("<output name=aboutme                     desc='A short biography for this person.'/>");
            info.SK("<output name=relationshipstatus          desc='The person&apos;s relationship status.'/>");
            info.SK("<output name=urlsvalue#                  desc='The URL value.'/>");
            info.SK("<output name=urlstype#                   desc='The type of URL.'/>");
            info.SK("<output name=urlsprimary#                desc='If \"true\", this URL is the person&apos;s primary URL.'/>");
            info.SK("<output name=organizationsname#          desc='The name of the organization.'/>");
            info.SK("<output name=organizationsdepartment#    desc='The department within the organization.'/>");
            info.SK("<output name=organizationstitle#         desc='The person&apos;s job title or role within the organization.'/>");
            info.SK("<output name=organizationstype#          desc='The type of organization.'/>");
            info.SK("<output name=organizationsstartdate#     desc='The date the person joined this organization.'/>");
            info.SK("<output name=organizationsenddate#       desc='The date the person left this organization.'/>");
            info.SK("<output name=organizationslocation#      desc='The location of this organization.'/>");
            info.SK("<output name=organizationsdescription#   desc='A short description of the person&apos;s role in this organization.'/>");
            info.SK("<output name=organizationsprimary#       desc='If \"true\", indicates this organization is the person&apos;s primary one (typically interpreted as current one).'/>");
            info.SK("<output name=placeslivedvalue#           desc='A place where this person has lived. For example: \"Seattle, WA\", \"Near Toronto\".'/>");
            info.SK("<output name=placeslivedprimary#         desc='If \"true\", this place of residence is this person&apos;s primary residence.'/>");
            info.SK("<output name=tagline                     desc='The brief description (tagline) of this person.'/>");
            info.SK("<output name=emailsvalue#                desc='The email address.'/>");
            info.SK("<output name=emailstype#                 desc='The type of address.'/>");
            info.SK("<output name=emailsprimary#              desc='If \"true\", indicates this email address is the person&apos;s primary one.'/>");
            info.SK("<output name=objecttype                  desc='Type of person within Google+. '/>");
            info.SK("<output name=etag                        desc='ETag of this response for caching purposes.'/>");
            info.SK("</mirorel:info>");
            return info.ToString();
        }
        
    }

}
