/*
 * Searches public activities. tn builds an "activities?query=..." URL from the item's inputs,
 * calls base.a, gives the response to a new aY in Q and walks "/json/items", turning each
 * activity's nested members into flat keys passed to item.JO, then calls JK once per activity.
 * Four top-level members are walked into: actor, object, provider and access. Inside them, a named
 * set of child objects, the items array and the attachments array each get their own branch, and
 * image members one level lower are walked again. Keys are the member names joined in path order,
 * with "#" appended when a value came from an array element. Every Q.N with a "./" path is matched
 * by a Q.N("..") before its loop moves on.
 */
using System;
using System.Windows.Forms;

namespace rgo150m {
    class DTO:DTq,az {
        /// <summary>
        /// Unlike the comments listing, base.a is called here without a try block, so anything it
        /// throws leaves tn before Q is replaced and before any JO call is made.
        /// </summary>
        public void tn(Tpp item) {
            if(TIw.c())TIw.eH(item,null);
            ((TzT)this).Q=item;
            
            //BUILD URL
            string url=p+"activities";
            string query=item.qC("query");
            // query is appended without the TIw.Ou test the other parameters get, and it always
            // opens the query string with "?", so language, maxResults, orderBy and pageToken each
            // follow with "&". For example, query "cats" and maxresults "5" give
            // p+"activities?query="+TIw.Oc("cats")+"&maxResults="+TIw.Oc("5").
            url+="?query="+TIw.Oc(query);
            string language=item.qC("language");
            if(!TIw.Ou(language))url+="&language="+TIw.Oc(language);
            string maxResults=item.qC("maxresults");
            if(!TIw.Ou(maxResults))url+="&maxResults="+TIw.Oc(maxResults);
            string orderBy=item.qC("orderby");
            // orderby is lowercased before it is appended, so "Best" becomes "best"; tO lists
            // recent and best as the values.
            if(!TIw.Ou(orderBy))url+="&orderBy="+TIw.Oc(orderBy.ToLower());
            string pageToken=item.qC("pagetoken");
            if(!TIw.Ou(pageToken))url+="&pageToken="+TIw.Oc(pageToken);
            
            //INVOKE
            string response=base.a(Tzg.K,null,null,url);
            
            //BEGIN RAD TABLE OPERATION
            Q=new aY();
            Q.Q(true);
            Q.j("CacheContent=true");
            Q.j("ReturnRawString=false");
            Q.p(response);
            
            //PAGETOKEN
            string nextPageToken=SC("/json/nextPageToken/");

            Q.N("/json/items");
            // tableN is read once. When it is zero, the loop body never runs and neither JO nor JK
            // is called.
            int tableN=Q.I();
            // Elements are reached by 1-based "[i]" paths, from 1 to tableN inclusive; member
            // loops use 0-based indexes because they count members, not array elements.
            for(int i=1;i<=tableN;i++) {

            Q.N("./["+i+"]");
            for(int j=0;j<Q.I();j++) {
                string n=Q.u(j);
                string v=Q.R(j);
                //...OBJECT
                if(n.Equals("actor")||n.Equals("object")||n.Equals("provider")||n.Equals("access")) {
                    Q.N("./"+n);
                    for(int k=0;k<Q.I();k++) {
                        string _n=Q.u(k);
                        string _v=Q.R(k);
                        //....OBJECT-ARRAY
                        if(_n.Equals("items")) {
                            Q.N("./"+_n);
                            // Like the outer items loop, l runs 1-based from 1 to Q.I() inclusive,
                            // and each element's members are then read 0-based by m.
                            for(int l=1;l<=Q.I();l++) {
                                Q.N("./["+l+"]");
                                for(int m=0;m<Q.I();m++) {
                                    string __n=Q.u(m);
                                    string __v=Q.R(m);
                                    item.JO(""+n+_n+__n+"#",__v);
                                }
                                Q.N("..");
                            }
                            Q.N("..");
                        } else {
                        //....KEEP OBJECTS
                        if(_n.Equals("name")||_n.Equals("image")||_n.Equals("actor")||_n.Equals("replies")||_n.Equals("plusoners")||_n.Equals("resharers")) {
                            Q.N("./"+_n);
                            for(int l=0;l<Q.I();l++) {
                                string __n=Q.u(l);
                                string __v=Q.R(l);
                                // An image inside one of these objects is walked once more, so
                                // "object"+"actor"+"image"+"url" gives the key listed as
                                // objectactorimageurl. This four-part key has no "#" because no
                                // array lies on its path.
                                if(__n.Equals("image")) {
                                    Q.N("./"+__n);
                                    for(int m=0;m<Q.I();m++) {
                                        string ___n=Q.u(m);
                                        string ___v=Q.R(m);
                                        item.JO(""+n+_n+__n+___n,___v);
                                    }
                                    Q.N("..");
                                } else {
                                    item.JO(""+n+_n+__n,__v);
                                }
                            }
                            Q.N("..");
                        } else {
                        //....OBJECT ARRAYS
                        if(_n.Equals("attachments")) { 
                            Q.N("./"+_n);
                            for(int l=1;l<=Q.I();l++) {
                                Q.N("./["+l+"]");
                                for(int m=0;m<Q.I();m++) {
                                    string __n=Q.u(m);
                                    string __v=Q.R(m);
                                    if(__n.Equals("image")||__n.Equals("fullImage")||__n.Equals("embed")) {
                                        Q.N("./"+__n);
                                        for(int r=0;r<Q.I();r++) {
                                            string ___n=Q.u(r);
                                            string ___v=Q.R(r);
                                            // For example, the url inside an attachment's
                                            // fullImage gives
                                            // "object"+"attachments"+"fullImage"+"url"+"#", which
                                            // tO lists as objectattachmentsfullimageurl#. Every
                                            // attachment writes to the same keys, one set per
                                            // element.
                                            item.JO(""+n+_n+__n+___n+"#",___v);
                                        }
                                        Q.N("..");
                                    } else {
                                        item.JO(""+n+_n+__n+"#",__v);
                                    }
                                }
                                Q.N("..");
                            }
                            Q.N("..");
                        } else {
                        // Any other child of the four walked members, such as provider's title or
                        // object's content, is written as a two-part key with no "#".
                        item.JO(""+n+_n,_v);
                        }
                        }}
                    }
                    Q.N("..");
                } else {
                    //...STANDARD PROPERTIES
                    item.JO(""+n,v);
                }
            }
            // Written after all of the element's members, so within one activity it follows every
            // other JO call.
            item.JO("nextpagetoken",nextPageToken);
            
            // JK receives "Activity 1", "Activity 2" and so on, once per element, after that
            // element's JO calls and its token.
            item.JK("Activity "+i,null);
            // Pairs with the Q.N("./["+i+"]") at the loop head, before the next index is entered.
            Q.N("..");
            }
        }
        
        /// <summary>
        /// Assembles the description in a fixed order: the opening mirorel:info tag, five Tzg
        /// strings, five inputs, the outputs, then the closing tag. Output names are lowercase,
        /// while tn builds keys from the strings Q.u returns without changing their case.
        /// </summary>
        public string tO() {
            TuY info=new TuY();
            info.SK("<mirorel:info desc='Search public activities.'>");
            info.SK(Tzg.m);
            info.SK(Tzg.q);
            info.SK(Tzg.r);
            info.SK(Tzg.A);
            info.SK(Tzg.n);

            info.SK("<input name=query                                desc='Full-text search query string.' required='true'/>");
            info.SK("<input name=language                             desc='Specify the preferred language to search with. See search language codes for available values.'/>");
            // def='10' is text only; tn appends maxResults only when a value is given.
            info.SK("<input name=maxresults                           desc='The maximum number of activities to include in the response, used for paging. For any response, the actual number returned may be less than the specified maxResults. Acceptable values are 1 to 20, inclusive. (Default: 10)' def='10'/>");
            info.SK("<input name=orderby                              desc='Specifies how to order search results. Acceptable values are: \"best\" - Sort activities by relevance to the user, most relevant first. \"recent\" - Sort activities by published date, most recent first. (default)' values='recent,best'/>");
            info.SK("<input name=pagetoken                            desc='The continuation token, used to page through large result sets.'/>");

            info.SK("<output name=kind                                desc='Identifies this resource as an activity. Value: \"plus#activity\".'/>");
            info.SK("<output name=placeholder                         desc='True if this activity is a placeholder.'/>");
            info.SK("<output name=title                               desc='Title of this activity.'/>");
            info.SK("<output name=published                           desc='The time at which this activity was initially published.'/>");
            info.SK("<output name=updated                             desc='The time at which this activity was last updated.'/>");
            info.SK("<output name=id                                  desc='The ID of this activity.'/>");
            info.SK("<output name=url                                 desc='The link to this activity.'/>");
            info.SK("<output name=actorid                             desc='The ID of the actor&apos;s person resource.'/>");
            info.SK("<output name=actordisplayname                    desc='The name of the actor, suitable for display.'/>");
            info.SK("<output name=actornamefamilyname                 desc='The family name (last name) of the actor.'/>");
            info.SK("<output name=actornamegivenname                  desc='The given name (first name) of the actor.'/>");
            info.SK("<output name=actorurl                            desc='The link to the actor&apos;s Google profile.'/>");
            info.SK("<output name=actorimageurl                       desc='The URL of the actor&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
            info.SK("<output name=verb                                desc='This activity&apos;s verb, indicating what action was performed.'/>");
            info.SK("<output name=objectobjecttype                    desc='The type of the object.'/>");
            info.SK("<output name=objectid                            desc='The ID of the object. When resharing an activity, this is the ID of the activity being reshared.'/>");
            info.SK("<output name=objectactorid                       desc='ID of the original actor.'/>");
            info.SK("<output name=objectactordisplayname              desc='The original actor&apos;s name, suitable for display.'/>");
            info.SK("<output name=objectactorurl                      desc='A link to the original actor&apos;s Google profile.'/>");
            info.SK("<output name=objectactorimageurl                 desc='A URL that points to a thumbnail photo of the original actor.'/>");
            info.SK("<output name=objectcontent                       desc='The HTML-formatted content, suitable for display.'/>");
            info.SK("<output name=objectoriginalcontent               desc='The content (text) as provided by the author, stored without any HTML formatting.'/>");
            info.SK("<output name=objecturl                           desc='The URL that points to the linked resource.'/>");
            info.SK("<output name=objectrepliestotalitems             desc='Total number of comments on this activity.'/>");
            info.SK("<output name=objectrepliesselflink               desc='The URL for the collection of comments in reply to this activity.'/>");
            info.SK("<output name=objectplusonerstotalitems           desc='Total number of people who +1&apos;d this activity.'/>");
            info.SK("<output name=objectplusonersselflink             desc='The URL for the collection of people who +1&apos;d this activity.'/>");
            info.SK("<output name=objectresharerstotalitems           desc='Total number of people who reshared this activity.'/>");
            info.SK("<output name=objectresharersselflink             desc='The URL for the collection of resharers.'/>");
            info.SK("<output name=objectattachmentsobjecttype#        desc='The type of media object.'/>");
            info.SK("<output name=objectattachmentsdisplayname#       desc='The title of the attachment (such as a photo caption or an article title).'/>");
            info.SK("<output name=objectattachmentsid#                desc='The ID of the media object&apos;s resource.'/>");
            info.SK("<output name=objectattachmentscontent#           desc='If the attachment is an article, this property contains a snippet of text from the article.'/>");
            info.SK("<output name=objectattachmentsurl#               desc='The link to the attachment, should be of type text/html.'/>");
            info.SK("<output name=objectattachmentsimageurl#          desc='URL of the link.'/>");
            info.SK("<output name=objectattachmentsimagetype#         desc='Media type of the link.'/>");
            info.SK("<output name=objectattachmentsimageheight#       desc='The height, in pixels, of the linked resource.'/>");
            info.SK("<output name=objectattachmentsimagewidth#        desc='The width, in pixels, of the linked resource.'/>");
            info.SK("<output name=objectattachmentsfullimageurl#      desc='URL of the link.'/>");
            info.SK("<output name=objectattachmentsfullimagetype#     desc='Media type of the link.'/>");
            info.SK("<output name=objectattachmentsfullimageheight#   desc='The height, in pixels, of the linked resource.'/>");
            info.SK("<output name=objectattachmentsfullimagewidth#    desc='The width, in pixels, of the linked resource.'/>");
            info.SK("<output name=objectattachmentsembed#             desc='If the attachment is a video, the embeddable link.'/>");
            info.SK("<output name=objectattachmentsembedurl#          desc='URL of the link.'/>");
            info.SK("<output name=objectattachmentsembedtype#         desc='Media type of the link.'/>");
            info.SK("<output name=annotation                          desc='Additional content added by the person who shared this activity, applicable only when resharing an activity.'/>");
            info.SK("<output name=crosspostsource                     desc='If this activity is a crosspost from another system, this property specifies the ID of the original activity.'/>");
            info.SK("<output name=providertitle                       desc='Name of the service provider.'/>");
            info.SK("<output name=accesskind                          desc='Identifies this resource as a collection of access controls. Value: \"plus#acl\".'/>");
            info.SK("<output name=accessdescription                   desc='Description of the access granted, suitable for display.'/>");
            info.SK("<output name=accessitemstype#                    desc='The type of entry describing to whom access is granted.'/>");
            info.SK("<output name=accessitemsid#                      desc='The ID of the entry. For entries of type \"person\" or \"circle\", this is the ID of the resource. For other types, this property is not set.'/>");
            info.SK("<output name=geocode                             desc='Latitude and longitude where this activity occurred. Format is latitude followed by longitude, space separated.'/>");
            info.SK("<output name=address                             desc='Street address where this activity occurred.'/>");
            info.SK("<output name=radius                              desc='Radius, in meters, of the region where this activity occurred, centered at the latitude and longitude identified in geocode.'/>");
            info.SK("<output name=placeId                             desc='ID of the place where this activity occurred.'/>");
            info.SK("<output name=placeName                           desc='Name of the place where this activity occurred.'/>");
            info.SK("<output name=etag                                desc='ETag of this response for caching purposes.'/>");
            info.SK("</mirorel:info>");
            return info.ToString();
        }
    }

}
