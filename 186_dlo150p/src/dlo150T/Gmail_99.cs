/*
 * Two operations share one pattern: oC reads parameters from an SaO, checks them, builds a URL
 * from GFK.O, gets a response string from the inherited g, hands it to a new yh kept in e, then
 * makes paired B calls on e to write flattened attributes back onto the same SaO through EA before
 * emitting records with EC. GFC requests one activity by id and emits a single record. GFt
 * requests a page of a user's activities and emits one record per list element, each also carrying
 * nextpagetoken. Attribute keys join the names met on the way down, with "#" appended for values
 * taken from list elements, and each uQ returns a fixed rsb:info string declaring inputs and
 * outputs.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Diagnostics;

namespace dlo150T
{
    /// <summary>
    /// Single-activity operation: oC requests GFK.O + "activities/" + SKh.Kg(id), writes the
    /// flattened reply onto the input SaO and emits one record, while uQ returns the description of
    /// its one input and its outputs.
    /// </summary>
    class GFC : GFK, yU
    {
        /// <summary>
        /// Steps run in a fixed order: optional SKh.Fs call, store the input in C, check id, build
        /// the URL, call g, create and prime e, walk it, then emit one record with xml.EC. A GFM.e
        /// or SKO exception ends the method before any attribute is written.
        /// </summary>
        public void oC(SaO xml)
        {

            // SKh.Fs is called with the input and null only when SKh.m() returns true; otherwise
            // this step is skipped.
            if (SKh.m()) SKh.Fs(xml, null);

            // The input is stored in the inherited field C before the request, so it is already
            // set when g and K run later in this method.
            this.C = xml;

            string url = GFK.O;
            string id = xml.ph("id");
            // The id is checked before any URL work or request: when SKh.KO reports true for it,
            // the exception built by GFM.e under "PlusActivityGetException" is thrown and nothing
            // is written to xml.
            if (SKh.KO(id)) throw GFM.e("PlusActivityGetException", "The Id must be specified.");
            url += "activities/";
            // For an id X the request URL is GFK.O + "activities/" + SKh.Kg(X); no query string is
            // added in this operation.
            url += SKh.Kg(id);			
			string jsonResponse = "";
            try
            {
				// The third argument is null here, whereas the list operation in GFt passes its
				// authtoken in the same position.
				jsonResponse = g(SNM.k, null, null, url);
            }catch(Sah ex)
            {
                // A Sah from g lands here: if jsonResponse holds text at this point it is thrown
                // wrapped in SKO, otherwise the exception is handed to K.
                if(!SKh.KO(jsonResponse))
                    throw new SKO(jsonResponse);
                 
                K(ex);

            }
            
            // A new yh is created on every call and stored in e, replacing any earlier one; the a,
            // y, y and l calls all come before the first B call.
            this.e = new yh();
            this.e.a(true);
            this.e.y("CacheContent=true");
            this.e.y("ReturnRawString=false");
            this.e.l(jsonResponse);
            // This absolute path is the only B step in this method not matched by a ".." step;
            // every relative "./" step below is followed by its own "..", keeping the calls
            // balanced.
            this.e.B("/json/");

			// num is taken once at the top level; for each index the name from H(i) and the value
			// from U(i) are read as a pair.
			int num = this.e.i();
			for (int i = 0; i < num; i++){
				string str1 = this.e.H(i);
				string str2 = this.e.U(i);
				// Only these four names lead one level deeper; any other top-level name takes the
				// else branch and is written unchanged.
				if ((str1.Equals("actor") || str1.Equals("object")) || str1.Equals("provider") || str1.Equals("access")){
					this.e.B("./" + str1);
					
					int num2 = this.e.i();
					for (int j = 0; j < num2; j++){
						string str3 = this.e.H(j);
						string str4 = this.e.U(j);
						// Within a container, "items" is visited as a list through 1-based bracket
						// paths "./[1]" up to "./[count]", and each child key joins container,
						// "items" and the child name plus "#"; container "access" with child
						// "type" gives "accessitemstype#".
						if (str3.Equals("items")){
							this.e.B("./" + str3);
							// The condition calls this.e.i() again on every pass, each time after
							// the previous "./[k]" step has been matched by its ".." step.
							for (int k = 1; k <= this.e.i(); k++){
								this.e.B("./[" + k + "]");
								for (int m = 0; m < this.e.i(); m++){
									string str5 = this.e.H(m);
									string str6 = this.e.U(m);
									// The key does not include k, so every element writes under
									// the same key names; the "#" suffix marks keys that come from
									// list elements, as the "#" outputs in uQ do.
									xml.EA(str1 + str3 + str5 + "#", str6);
								}
								this.e.B("..");
							}
							this.e.B("..");
						}else if (str3.Equals("attachments")){
							this.e.B("./" + str3);
							for (int k = 1; k <= this.e.i(); k++){
								this.e.B("./[" + k + "]");
								for (int m = 0; m < this.e.i(); m++){
									string str5 = this.e.H(m);
									string str6 = this.e.U(m);
									// string.Equals is case-sensitive, so only a child named
									// exactly "fullImage" opens the nested level; other casings
									// fall to the else branch.
									if ((str5.Equals("image") || str5.Equals("fullImage")) || str5.Equals("embed")){
										this.e.B("./" + str5);
										
										int num8 = this.e.i();
										for (int n = 0; n < num8; n++)	{
											string str7 = this.e.H(n);
											string str8 = this.e.U(n);
											// Four name parts plus "#": container "object", list
											// "attachments", child "image" and field "url" give
											// "objectattachmentsimageurl#".
											xml.EA(str1 + str3 + str5 + str7 + "#", str8);
										}
										this.e.B("..");
									}else{
										// Other attachment fields keep three parts, e.g. "id"
										// under object and attachments gives
										// "objectattachmentsid#".
										xml.EA(str1 + str3 + str5 + "#", str6);
									}
								}
								this.e.B("..");
							}
							this.e.B("..");
						}else if ((str3.Equals("name") || str3.Equals("image")) || (str3.Equals("actor") || str3.Equals("replies")) || (str3.Equals("plusoners") || str3.Equals("resharers"))){
							this.e.B("./" + str3);
							for (int k = 0; k < this.e.i(); k++){
								string str5 = this.e.H(k);
								string str6 = this.e.U(k);
								// Only a child named "image" opens one more level; object, actor,
								// image and url give "objectactorimageurl", a name declared in uQ.
								if (str5.Equals("image")){
									this.e.B("./" + str5);
									int i2 = this.e.i();
									for (int j2 = 0; j2 < i2; j2++){
										string str9 = this.e.H(j2);
										string str10 = this.e.U(j2);
										// Unlike the attachment image keys, these four-part keys
										// are written without "#".
										xml.EA(str1 + str3 + str5 + str9, str10);
									}
									this.e.B("..");
								}else{
									// Three-part key, e.g. object, replies and totalItems give
									// "objectrepliestotalItems".
									xml.EA(str1 + str3 + str5, str6);
								}
							}
							this.e.B("..");
						}else{
							// Any other child of a container is written with two parts, e.g.
							// provider and title give "providertitle", object and content give
							// "objectcontent".
							xml.EA(str1 + str3, str4);
						}
					}
					// Matches the "./" + str1 step, so the next top-level index is read at the
					// same level as before the container.
					this.e.B("..");
				}else{
					// Top-level names outside the four containers are written as they are, e.g.
					// "verb" or "etag".
					xml.EA(str1, str2);
				}
			}
			
			// One record is emitted after all attributes are written, labelled with the requested
			// id: for id "abc" the label is "Get activity abc".
			xml.EC("Get activity " + id, null);
				
		}


        /// <summary>
        /// Builds the description with SID.Xp appends in fixed order: the opening rsb:info tag,
        /// five SNM fragments, one input, the outputs and the closing tag, returned through
        /// ToString.
        /// </summary>
        public string uQ()
        {
            SID builder = new SID();

            builder.Xp("<rsb:info desc='Get an activity.'>");

            // GFt's uQ appends the same five SNM fragments in the same order, before its own
            // inputs.
            builder.Xp(SNM.V);
            builder.Xp(SNM.m);
            builder.Xp(SNM.cta);
            builder.Xp(SNM.G);
            builder.Xp(SNM.L);
            
            // required='true' corresponds to the check in oC, which throws when SKh.KO reports
            // true for the id.
            builder.Xp("<input name=id                                   desc='The ID of the activity to get.' required='true'/>");

            builder.Xp("<output name=kind                                desc='Identifies this resource as an activity. Value: \"plus#activity\".'/>");
            builder.Xp("<output name=placeholder                         desc='True if this activity is a placeholder.'/>");
            builder.Xp("<output name=title                               desc='Title of this activity.'/>");
            builder.Xp("<output name=published                           desc='The time at which this activity was initially published.'/>");
            builder.Xp("<output name=updated                             desc='The time at which this activity was last updated.'/>");
            builder.Xp("<output name=id                                  desc='The ID of this activity.'/>");
            builder.Xp("<output name=url                                 desc='The link to this activity.'/>");
            builder.Xp("<output name=actorid                             desc='The ID of the actor&apos;s person resource.'/>");
            builder.Xp("<output name=actordisplayname                    desc='The name of the actor, suitable for display.'/>");
            builder.Xp("<output name=actornamefamilyname                 desc='The family name (last name) of the actor.'/>");
            builder.Xp("<output name=actornamegivenname                  desc='The given name (first name) of the actor.'/>");
            builder.Xp("<output name=actorurl                            desc='The link to the actor&apos;s Google profile.'/>");
            builder.Xp("<output name=actorimageurl                       desc='The URL of the actor&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
            builder.Xp("<output name=verb                                desc='This activity&apos;s verb, indicating what action was performed.'/>");
            builder.Xp("<output name=objectobjecttype                    desc='The type of the object.'/>");
            builder.Xp("<output name=objectid                            desc='The ID of the object. When resharing an activity, this is the ID of the activity being reshared.'/>");
            builder.Xp("<output name=objectactorid                       desc='ID of the original actor.'/>");
            builder.Xp("<output name=objectactordisplayname              desc='The original actor&apos;s name, suitable for display.'/>");
            builder.Xp("<output name=objectactorurl                      desc='A link to the original actor&apos;s Google profile.'/>");
            builder.Xp("<output name=objectactorimageurl                 desc='A URL that points to a thumbnail photo of the original actor.'/>");
            builder.Xp("<output name=objectcontent                       desc='The HTML-formatted content, suitable for display.'/>");
            builder.Xp("<output name=objectoriginalcontent               desc='The content (text) as provided by the author, stored without any HTML formatting.'/>");
            builder.Xp("<output name=objecturl                           desc='The URL that points to the linked resource.'/>");
            builder.Xp("<output name=objectrepliestotalitems             desc='Total number of comments on this activity.'/>");
            builder.Xp("<output name=objectrepliesselflink               desc='The URL for the collection of comments in reply to this activity.'/>");
            builder.Xp("<output name=objectplusonerstotalitems           desc='Total number of people who +1&apos;d this activity.'/>");
            builder.Xp("<output name=objectplusonersselflink             desc='The URL for the collection of people who +1&apos;d this activity.'/>");
            builder.Xp("<output name=objectresharerstotalitems           desc='Total number of people who reshared this activity.'/>");
            builder.Xp("<output name=objectresharersselflink             desc='The URL for the collection of resharers.'/>");
            // Names ending in "#" correspond to keys oC builds from items and attachments
            // elements; one such key can be written once per element.
            builder.Xp("<output name=objectattachmentsobjecttype#        desc='The type of media object.'/>");
            builder.Xp("<output name=objectattachmentsdisplayname#       desc='The title of the attachment (such as a photo caption or an article title).'/>");
            builder.Xp("<output name=objectattachmentsid#                desc='The ID of the media object&apos;s resource.'/>");
            builder.Xp("<output name=objectattachmentscontent#           desc='If the attachment is an article, this property contains a snippet of text from the article.'/>");
            builder.Xp("<output name=objectattachmentsurl#               desc='The link to the attachment, should be of type text/html.'/>");
            builder.Xp("<output name=objectattachmentsimageurl#          desc='URL of the link.'/>");
            builder.Xp("<output name=objectattachmentsimagetype#         desc='Media type of the link.'/>");
            builder.Xp("<output name=objectattachmentsimageheight#       desc='The height, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsimagewidth#        desc='The width, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsfullimageurl#      desc='URL of the link.'/>");
            builder.Xp("<output name=objectattachmentsfullimagetype#     desc='Media type of the link.'/>");
            builder.Xp("<output name=objectattachmentsfullimageheight#   desc='The height, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsfullimagewidth#    desc='The width, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsembed#             desc='If the attachment is a video, the embeddable link.'/>");
            builder.Xp("<output name=objectattachmentsembedurl#          desc='URL of the link.'/>");
            builder.Xp("<output name=objectattachmentsembedtype#         desc='Media type of the link.'/>");
            builder.Xp("<output name=annotation                          desc='Additional content added by the person who shared this activity, applicable only when resharing an activity.'/>");
            builder.Xp("<output name=crosspostsource                     desc='If this activity is a crosspost from another system, this property specifies the ID of the original activity.'/>");
            builder.Xp("<output name=providertitle                       desc='Name of the service provider.'/>");
            builder.Xp("<output name=accesskind                          desc='Identifies this resource as a collection of access controls. Value: \"plus#acl\".'/>");
            builder.Xp("<output name=accessdescription                   desc='Description of the access granted, suitable for display.'/>");
            builder.Xp("<output name=accessitemstype#                    desc='The type of entry describing to whom access is granted.'/>");
            builder.Xp("<output name=accessitemsid#                      desc='The ID of the entry. For entries of type \"person\" or \"circle\", this is the ID of the resource. For other types, this property is not set.'/>");
            builder.Xp("<output name=geocode                             desc='Latitude and longitude where this activity occurred. Format is latitude followed by longitude, space separated.'/>");
            builder.Xp("<output name=address                             desc='Street address where this activity occurred.'/>");
            builder.Xp("<output name=radius                              desc='Radius, in meters, of the region where this activity occurred, centered at the latitude and longitude identified in geocode.'/>");
            builder.Xp("<output name=placeId                             desc='ID of the place where this activity occurred.'/>");
            builder.Xp("<output name=placeName                           desc='Name of the place where this activity occurred.'/>");
            builder.Xp("<output name=etag                                desc='ETag of this response for caching purposes.'/>");

            // The closing tag follows the last output so the returned string holds one complete
            // rsb:info element.
            builder.Xp("</rsb:info>");

            string strInfo = builder.ToString();

            return strInfo;

        }

    }

    /// <summary>
    /// List operation: oC requests GFK.O + "people/" + SKh.Kg(userid) +
    /// "/activities/public?alt=json" with optional paging parameters and emits one record per
    /// returned element; uQ describes its three inputs and its outputs.
    /// </summary>
    class GFt : GFK, yU
    {
        /// <summary>
        /// Same sequence as GFC.oC except for the URL, the authtoken passed to g, the f call for
        /// the page token and one record per element; keys are built by identical branches.
        /// </summary>
        public void oC(SaO xml)
        {
            if (SKh.m()) SKh.Fs(xml, null);

            this.C = xml;

            string url = GFK.O;
            string userid = xml.ph("userid");
            // userid is checked before anything else is read; the exception is built by GFM.e
            // under "PlusActivityListException".
            if (SKh.KO(userid)) throw GFM.e("PlusActivityListException", "The UserId parameter must be specified.");
            url += "people/";
            // The base already carries "?alt=json", so later optional parameters are joined with
            // "&": userid "me" and maxresults "5" give GFK.O + "people/" + SKh.Kg("me") +
            // "/activities/public?alt=json&maxResults=" + SKh.Kg("5").
            url += SKh.Kg(userid) + "/activities/public?alt=json";

            string authtoken = xml.ph("authtoken");
            // The authtoken is demanded only for the exact, case-sensitive userid "me"; for any
            // other userid the value read by ph is passed to g unchecked.
            if (userid.Equals("me") && SKh.KO(authtoken)) throw GFM.e("PlusActivityListException", "The OAuth authtoken must be specified if the user Id is 'me'."); 
            string maxresults = xml.ph("maxresults");
            // maxresults and pagetoken are appended only when SKh.KO reports false for them, in
            // that order; when maxresults is absent no value is appended here.
            if (!SKh.KO(maxresults)) url += "&maxResults=" + SKh.Kg(maxresults);

            string pagetoken = xml.ph("pagetoken");
            if (!SKh.KO(pagetoken)) url += "&pageToken=" + SKh.Kg(pagetoken);

            string jsonResponse = "";

            
            try
            {
                // Unlike GFC, the authtoken is the third argument to g; the catch block works as
                // in GFC.
                jsonResponse = g(SNM.k, null, authtoken, url);
            }catch(Sah ex)
            {
                if(!SKh.KO(jsonResponse))
                    throw new SKO(jsonResponse);
                    
                K(ex);

            }



            this.e = new yh();
            this.e.a(true);
            this.e.y("CacheContent=true");
            this.e.y("ReturnRawString=false");
            this.e.l(jsonResponse);
            
            // The page token is read with f through an absolute path before B moves to
            // "/json/items", and the same value is reused for every record below.
            string nextpagetoken = f("/json/nextPageToken/");

            // The walk starts one level lower than in GFC, at the items list; each element then
            // goes through the same four-container branches as the single activity in GFC.
            this.e.B("/json/items");
            int num = this.e.i();
            // num is read once; with zero elements no record is emitted and nextpagetoken is not
            // written at all.
            for (int k = 1; k <= num; k++){
				this.e.B("./[" + k + "]");
				for (int j = 0; j < this.e.i(); j++){
					string str1 = this.e.H(j);
					string str2 = this.e.U(j);
					// Same four container names as GFC; keys do not include k, so each element's
					// record uses the same key names.
					if ((str1.Equals("actor") || str1.Equals("object")) || str1.Equals("provider") || str1.Equals("access")){
						this.e.B("./" + str1);
						for (int m = 0; m < this.e.i(); m++){
							string str3 = this.e.H(m);
							string str4 = this.e.U(m);
							if (str3.Equals("items")){
								this.e.B("./" + str3);
								for (int n = 1; n <= this.e.i(); n++){
									this.e.B("./[" + n + "]");
									for (int p = 0; p < this.e.i(); p++){
										string str5 = this.e.H(p);
										string str6 = this.e.U(p);
										xml.EA(str1 + str3 + str5 + "#", str6);
									}
									this.e.B("..");
								}
								this.e.B("..");
							}else if (str3.Equals("attachments")){
								this.e.B("./" + str3);
								for (int n = 1; n <= this.e.i(); n++){
									this.e.B("./[" + n + "]");
									for (int p = 0; p < this.e.i(); p++){
										string str5 = this.e.H(p);
										string str6 = this.e.U(p);
										// Case-sensitive as in GFC: only a child named exactly
										// "fullImage" opens the nested level.
										if ((str5.Equals("image") || str5.Equals("fullImage")) || str5.Equals("embed")){
											this.e.B("./" + str5);
											for (int r = 0; r < this.e.i(); r++){
												string str7 = this.e.H(r);
												string str8 = this.e.U(r);
												xml.EA(str1 + str3 + str5 + str7 + "#", str8);
											}
											this.e.B("..");
										}else{
											xml.EA(str1 + str3 + str5 + "#", str6);
										}
									}
									this.e.B("..");
								}
								this.e.B("..");
							}else if ((str3.Equals("name") || str3.Equals("image")) || (str3.Equals("actor") || str3.Equals("replies")) || (str3.Equals("plusoners") || str3.Equals("resharers"))){
								this.e.B("./" + str3);
								for (int n = 0; n < this.e.i(); n++){
									string str5 = this.e.H(n);
									string str6 = this.e.U(n);
									if (str5.Equals("image")){
										this.e.B("./" + str5);
										int num5 = this.e.i();
										for (int i = 0; i < num5; i++){
											string str9 = this.e.H(i);
											string str10 = this.e.U(i);
											// e.g. object, actor, image and url give
											// "objectactorimageurl" inside the current element's
											// record.
											xml.EA(str1 + str3 + str5 + str9, str10);
										}
										this.e.B("..");
									}
									else
									{
										xml.EA(str1 + str3 + str5, str6);
									}
								}
								this.e.B("..");
							}
							else
							{
								xml.EA(str1 + str3, str4);
							}
						}
						this.e.B("..");
					}
					else
					{
						// Plain fields of the element, e.g. "title", are written under their own
						// names.
						xml.EA(str1, str2);
					}
					

				}
                // The same nextpagetoken is added to every element's record, after that element's
                // own attributes and just before its EC call.
                xml.EA("nextpagetoken", nextpagetoken);
				// Records are labelled by 1-based position within this response: the first is
				// "Activity 1", the third "Activity 3"; each call starts again at 1.
				xml.EC("Activity " + k, null);
				// Matches the "./[" + k + "]" step at the top of the loop, keeping the relative B
				// calls balanced per element.
				this.e.B("..");
		}


           
        }
		
		/// <summary>
		/// Same layout as GFC.uQ, with a list description and three inputs instead of one; the
		/// output names are the same.
		/// </summary>
		public string uQ()
        {
            SID builder = new SID();


            builder.Xp("<rsb:info desc='List all of the activities in the specified collection for a particular user.'>");
            builder.Xp(SNM.V);
            builder.Xp(SNM.m);
            builder.Xp(SNM.cta);
            builder.Xp(SNM.G);
            builder.Xp(SNM.L);
            
            // Only userid is marked required, matching the one check in oC that applies whatever
            // the other inputs are.
            builder.Xp("<input name=userid                               desc='The ID of the user to get activities for. The special value \"me\" can be used to indicate the authenticated user.' required='true'/>");
            // def='20' is declared here only; oC appends maxResults solely when a value is
            // supplied.
            builder.Xp("<input name=maxresults                           desc='The maximum number of activities to include in the response, used for paging. For any response, the actual number returned may be less than the specified maxResults. Acceptable values are 1 to 100, inclusive. (Default: 20)' def='20'/>");
            builder.Xp("<input name=pagetoken                            desc='The continuation token, used to page through large result sets.'/>");

            builder.Xp("<output name=kind                                desc='Identifies this resource as an activity. Value: \"plus#activity\".'/>");
            builder.Xp("<output name=placeholder                         desc='True if this activity is a placeholder.'/>");
            builder.Xp("<output name=title                               desc='Title of this activity.'/>");
            builder.Xp("<output name=published                           desc='The time at which this activity was initially published.'/>");
            builder.Xp("<output name=updated                             desc='The time at which this activity was last updated.'/>");
            builder.Xp("<output name=id                                  desc='The ID of this activity.'/>");
            builder.Xp("<output name=url                                 desc='The link to this activity.'/>");
            builder.Xp("<output name=actorid                             desc='The ID of the actor&apos;s person resource.'/>");
            builder.Xp("<output name=actordisplayname                    desc='The name of the actor, suitable for display.'/>");
            builder.Xp("<output name=actornamefamilyname                 desc='The family name (last name) of the actor.'/>");
            builder.Xp("<output name=actornamegivenname                  desc='The given name (first name) of the actor.'/>");
            builder.Xp("<output name=actorurl                            desc='The link to the actor&apos;s Google profile.'/>");
            builder.Xp("<output name=actorimageurl                       desc='The URL of the actor&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
            builder.Xp("<output name=verb                                desc='This activity&apos;s verb, indicating what action was performed.'/>");
            builder.Xp("<output name=objectobjecttype                    desc='The type of the object.'/>");
            builder.Xp("<output name=objectid                            desc='The ID of the object. When resharing an activity, this is the ID of the activity being reshared.'/>");
            builder.Xp("<output name=objectactorid                       desc='ID of the original actor.'/>");
            builder.Xp("<output name=objectactordisplayname              desc='The original actor&apos;s name, suitable for display.'/>");
            builder.Xp("<output name=objectactorurl                      desc='A link to the original actor&apos;s Google profile.'/>");
            builder.Xp("<output name=objectactorimageurl                 desc='A URL that points to a thumbnail photo of the original actor.'/>");
            builder.Xp("<output name=objectcontent                       desc='The HTML-formatted content, suitable for display.'/>");
            builder.Xp("<output name=objectoriginalcontent               desc='The content (text) as provided by the author, stored without any HTML formatting.'/>");
            builder.Xp("<output name=objecturl                           desc='The URL that points to the linked resource.'/>");
            builder.Xp("<output name=objectrepliestotalitems             desc='Total number of comments on this activity.'/>");
            builder.Xp("<output name=objectrepliesselflink               desc='The URL for the collection of comments in reply to this activity.'/>");
            builder.Xp("<output name=objectplusonerstotalitems           desc='Total number of people who +1&apos;d this activity.'/>");
            builder.Xp("<output name=objectplusonersselflink             desc='The URL for the collection of people who +1&apos;d this activity.'/>");
            builder.Xp("<output name=objectresharerstotalitems           desc='Total number of people who reshared this activity.'/>");
            builder.Xp("<output name=objectresharersselflink             desc='The URL for the collection of resharers.'/>");
            // As in GFC, these "#" names come from items and attachments elements and can repeat
            // within one record, once per element.
            builder.Xp("<output name=objectattachmentsobjecttype#        desc='The type of media object.'/>");
            builder.Xp("<output name=objectattachmentsdisplayname#       desc='The title of the attachment (such as a photo caption or an article title).'/>");
            builder.Xp("<output name=objectattachmentsid#                desc='The ID of the media object&apos;s resource.'/>");
            builder.Xp("<output name=objectattachmentscontent#           desc='If the attachment is an article, this property contains a snippet of text from the article.'/>");
            builder.Xp("<output name=objectattachmentsurl#               desc='The link to the attachment, should be of type text/html.'/>");
            builder.Xp("<output name=objectattachmentsimageurl#          desc='URL of the link.'/>");
            builder.Xp("<output name=objectattachmentsimagetype#         desc='Media type of the link.'/>");
            builder.Xp("<output name=objectattachmentsimageheight#       desc='The height, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsimagewidth#        desc='The width, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsfullimageurl#      desc='URL of the link.'/>");
            builder.Xp("<output name=objectattachmentsfullimagetype#     desc='Media type of the link.'/>");
            builder.Xp("<output name=objectattachmentsfullimageheight#   desc='The height, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsfullimagewidth#    desc='The width, in pixels, of the linked resource.'/>");
            builder.Xp("<output name=objectattachmentsembed#             desc='If the attachment is a video, the embeddable link.'/>");
            builder.Xp("<output name=objectattachmentsembedurl#          desc='URL of the link.'/>");
            builder.Xp("<output name=objectattachmentsembedtype#         desc='Media type of the link.'/>");
            builder.Xp("<output name=annotation                          desc='Additional content added by the person who shared this activity, applicable only when resharing an activity.'/>");
            builder.Xp("<output name=crosspostsource                     desc='If this activity is a crosspost from another system, this property specifies the ID of the original activity.'/>");
            builder.Xp("<output name=providertitle                       desc='Name of the service provider.'/>");
            builder.Xp("<output name=accesskind                          desc='Identifies this resource as a collection of access controls. Value: \"plus#acl\".'/>");
            builder.Xp("<output name=accessdescription                   desc='Description of the access granted, suitable for display.'/>");
            builder.Xp("<output name=accessitemstype#                    desc='The type of entry describing to whom access is granted.'/>");
            builder.Xp("<output name=accessitemsid#                      desc='The ID of the entry. For entries of type \"person\" or \"circle\", this is the ID of the resource. For other types, this property is not set.'/>");
            builder.Xp("<output name=geocode                             desc='Latitude and longitude where this activity occurred. Format is latitude followed by longitude, space separated.'/>");
            builder.Xp("<output name=address                             desc='Street address where this activity occurred.'/>");
            builder.Xp("<output name=radius                              desc='Radius, in meters, of the region where this activity occurred, centered at the latitude and longitude identified in geocode.'/>");
            builder.Xp("<output name=placeId                             desc='ID of the place where this activity occurred.'/>");
            builder.Xp("<output name=placeName                           desc='Name of the place where this activity occurred.'/>");
            builder.Xp("<output name=etag                                desc='ETag of this response for caching purposes.'/>");

            builder.Xp("</rsb:info>");

            string strInfo = builder.ToString();

            return strInfo;

        }

    }
}
