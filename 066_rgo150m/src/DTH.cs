/*
 * Lists the comments on one activity: tn builds an "activities/{id}/comments" URL from the item's
 * inputs, calls base.a with it, gives the response to a new aY held in Q, and walks "/json/items",
 * writing each comment's members to item through JO and calling JK once per comment. Every Q.N
 * call with a "./" path is matched by a Q.N("..") before its enclosing loop moves on. tO returns
 * the markup describing the inputs and outputs.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Web;

namespace rgo150m {
    /// <summary>
    /// Table listing the comments on one activity: one row per comment, with actor and object
    /// fields flattened and the inReplyTo array written as repeating columns.
    /// </summary>
    class DTH:DTq,az {
        /// <summary>
        /// Only activityid is required. maxresults, sortorder and pagetoken go into the URL only
        /// when TIw.Ou returns false for them. For example, activityid "A1" with sortorder
        /// "Descending" gives
        /// p+"activities/"+TIw.Oc("A1")+"/comments?alt=json&amp;sortOrder="+TIw.Oc("descending").
        /// </summary>
        public void tn(Tpp item) {
            if(TIw.c())TIw.eH(item,null);
            ((TzT)this).Q=item;
            
            //BUILD URL
            string url=p+"activities/";
            string activityId=item.qC("activityid");
            // The check runs before any request is made, so a missing id throws the exception
            // built by DTg.k without base.a ever being called.
            if(TIw.Ou(activityId))throw DTg.k("PlusCommentListException","The ActivityId parameter must be specified.");
            // alt=json opens the query string with "?", so every optional parameter that follows
            // is added with "&".
            url+=TIw.Oc(activityId)+"/comments?alt=json";
            string maxResults=item.qC("maxresults");
            if(!TIw.Ou(maxResults))url+="&maxResults="+TIw.Oc(maxResults);
            string sortOrder=item.qC("sortorder");
            // The value is lowercased before it is appended, so "Ascending" and "ascending" give
            // the same parameter; tO lists ascending and descending as the allowed values.
            if(!TIw.Ou(sortOrder))url+="&sortOrder="+TIw.Oc(sortOrder.ToLower());
            string pageToken=item.qC("pagetoken");
            if(!TIw.Ou(pageToken))url+="&pageToken="+TIw.Oc(pageToken);
            
            //INVOKE
            string response="";
            // A TpY thrown by base.a is caught and passed to base.Sd when TIw.Ou(response) returns
            // true; exceptions of other types leave tn uncaught.
            try {
                response=base.a(Tzg.K,null,null,url);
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
            
            //PAGETOKEN
            string nextPageToken=SC("/json/nextPageToken/");
            
            Q.N("/json/items");
            // Array elements are reached by 1-based "[i]" paths, so i runs from 1 to tableN
            // inclusive, while the member loops below use 0-based indexes.
            int tableN=Q.I();
            for(int i=1;i<=tableN;i++) 
            {
            
            Q.N("./["+i+"]");
            for(int j=0;j<Q.I();j++) 
            {
                string n=Q.u(j);
                string v=Q.R(j);
                //...OBJECT
                if(n.Equals("actor")||n.Equals("object")) {
                    Q.N("./"+n);
                    for(int k=0;k<Q.I();k++) {
                        string _n=Q.u(k);
                        string _v=Q.R(k);
                        // Only an image member is entered a second level, giving columns such as
                        // actorimageurl.
                        if(_n.Equals("image")) {
                            Q.N("./"+_n);
                            for(int l=0;l<Q.I();l++) {
                                string __n=Q.u(l);
                                string __v=Q.R(l);
                                item.JO(""+n+_n+__n,__v);
                            }
                            Q.N("..");
                        } else {
                            // Other actor or object members get a two-part key such as
                            // "actor"+"displayName". The key keeps whatever case Q.u returns,
                            // while tO lists the names in lowercase.
                            item.JO(""+n+_n,_v);
                        }
                    }
                    Q.N("..");
                } else {
                    //...OBJECT ARRAYS
                    if(n.Equals("inReplyTo")) {
                        Q.N("./"+n);
                        for(int k=1;k<=Q.I();k++) {
                            Q.N("./["+k+"]");
                            for(int l=0;l<Q.I();l++) {
                                string _n=Q.u(l);
                                string _v=Q.R(l);
                                // Each inReplyTo element writes its members under the same keys
                                // with "#" appended, such as "inReplyTo"+"id"+"#", once per
                                // element; tO lists these as inreplytoid# and inreplytourl#.
                                item.JO(""+n+_n+"#",_v);
                            }
                            Q.N("..");
                        }
                        Q.N("..");
                    } else {
                        //...STANDARD PROPERTIES
                        item.JO(""+n,v);
                    }
                }
            }
            item.JO("nextpagetoken",nextPageToken);
            
            // JK is called once per element of items, after all of that element's JO calls, with
            // "Comment 1", "Comment 2" and so on.
            item.JK("Comment "+i,null);
            // Pairs with the Q.N("./["+i+"]") at the top of the loop, before the next index is
            // entered.
            Q.N("..");
            
            }
        }
        
        /// <summary>
        /// Builds the description in a fixed order: the opening mirorel:info tag, five Tzg strings,
        /// the input entries, the output entries, then the closing tag. def='20' is only text here;
        /// tn appends maxResults only when a value is given.
        /// </summary>
        public string tO() {
            TuY info=new TuY();
            info.SK("<mirorel:info desc='List all of the comments for an activity.'>");
            info.SK(Tzg.m);
            info.SK(Tzg.q);
            info.SK(Tzg.r);
            info.SK(Tzg.A);
            info.SK(Tzg.n);
            
            info.SK("<input name=activityid             desc='The ID of the activity to get comments for.' required='true'/>");
            info.SK("<input name=maxresults             desc='The maximum number of activities to include in the response, used for paging. For any response, the actual number returned may be less than the specified maxResults. Acceptable values are 0 to 100, inclusive. (Default: 20)' def='20'/>");
            info.SK("<input name=pagetoken              desc='The continuation token, used to page through large result sets.'/>");
            info.SK("<input name=sortorder              desc='The order in which to sort the list of comments. Acceptable values are: \"ascending\" - Sort oldest comments first. (default) \"descending\" - Sort newest comments first.' values='ascending,descending'/>");

            info.SK("<output name=kind                  desc='Identifies this resource as a comment. Value: \"plus#comment\".'/>");
            info.SK("<output name=id                    desc='The ID of this comment.'/>");
            info.SK("<output name=published             desc='The time at which this comment was initially published.'/>");
            info.SK("<output name=updated               desc='The time at which this comment was last updated.'/>");
            info.SK("<output name=actorid               desc='The ID of the actor.'/>");
            info.SK("<output name=actordisplayname      desc='The name of this actor, suitable for display.'/>");
            info.SK("<output name=actorurl              desc='A link to the person resource for this actor.'/>");
            info.SK("<output name=actorimageurl         desc='The URL of the actor&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
            info.SK("<output name=verb                  desc='This comment&apos;s verb, indicating what action was performed.'/>");
            info.SK("<output name=objectobjecttype      desc='The object type of this comment.'/>");
            info.SK("<output name=objectcontent         desc='The content of this comment.'/>");
            info.SK("<output name=selflink              desc='Link to this comment resource.'/>");
            info.SK("<output name=inreplytoid#          desc='The id of the activity.'/>");
            info.SK("<output name=inreplytourl#         desc='The url of the activity.'/>");
            info.SK("<output name=etag                  desc='ETag of this response for caching purposes.'/>");
            info.SK("</mirorel:info>");
            return info.ToString();
        }
    }

}
