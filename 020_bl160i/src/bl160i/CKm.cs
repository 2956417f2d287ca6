/*
 * Searches public people profiles, turns each returned item into one output row, and describes its
 * own inputs and outputs. Uk builds the request URL from the base in CKK.I plus the query and
 * optional paging inputs, and gets the reply through j. It loads the reply into the mN parser held
 * in E. It then walks /json/items with relative paths, flattening nested objects and arrays into
 * keys made by joining field names. The paging token is read once and copied into every row. US
 * lists the outputs as lowercase forms of the keys Uk builds.
 */
using System;
using EvdeFen;

namespace bl160i {
	/// <summary>
	/// The Google+ People Search
	/// </summary>
	internal class CKm : CKK, mp {

    public void Uk(Vsm a) {
			if (!Lg.I()) {
				Lg.XU(a,null);
			}
			
			this.a=a;


			String url=CKK.I+"people/";
			// query is always sent, even when empty; the other three parameters are added only
			// when Lg.Qe returns false for their input. Input names are lowercase, while the URL
			// uses maxResults and pageToken.
			url+="?query="+Lg.Qx(a.ln("query"));

			String language=a.ln("language");
			if (!Lg.Qe(language)) {
				url+="&language="+Lg.Qx(language);
			}

			String maxResults=a.ln("maxresults");
			if (!Lg.Qe(maxResults)) {
				url+="&maxResults="+Lg.Qx(maxResults);
			}

			String pageToken=a.ln("pagetoken");
			if (!Lg.Qe(pageToken)) {
				url+="&pageToken="+Lg.Qx(pageToken);
			}

			string resp=j(Caa.dcd,null,null,url);

			E=new mN();
			E.d(true);
			E.P("CacheContent=true");
			E.P("ReturnRawString=false");
			E.O(resp);
		
			// The next-page token is read once, before navigating into the items, so every row of
			// this page carries the same nextpagetoken value.
			string nextPageToken=Q("/json/nextPageToken/");
			
			E.y("/json/items");
			// count is taken at /json/items, and the loop below addresses the items 1-based, from
			// ./[1] to ./[count].
			int count=E.T();

			for (int i=1;i<=count;i++) {
				// Paths are relative: each step down with ./ is undone by a matching .. after each
				// nested object or array and at the end of the item. This puts the next relative
				// path back at the same node. Dropping one .. would make later ./[i] paths resolve
				// under the wrong node.
				E.y("./["+i+"]");

				// Inside an item, children are indexed from 0 to E.T()-1, unlike the 1-based item
				// and array-element positions.
				for (int j=0;j<E.T();j++) {
					string name=E.I(j);
					string val=E.r(j);

					// name and image objects are flattened one level. The output key joins the
					// parent and child names, for example "name"+"givenName" gives
					// "namegivenName", and the value is the child's own.
					if (name.Equals("name")|| name.Equals("image")) {
						E.y("./"+name);

						for (int k=0;k<E.T();k++) {
							string name2=E.I(k);
							string val2=E.r(k);
							a.Gi(name+name2,val2);								
						}

						// Return to the item before reading its next child; the loop bound E.T()
						// is evaluated again at the item.
						E.y("..");
					} else if (name.Equals("emails")|| name.Equals("urls")||
						name.Equals("organizations")|| name.Equals("placesLived")) {
						// Each array element is entered 1-based, and its fields are passed to a.Gi
						// under parent+child+"#". For example, two emails with a value field give
						// two calls with the key emailsvalue#, one per element.
						E.y("./"+name);

						for (int k=1;k<=E.T();k++) {
							E.y("./["+k+"]");

							for (int l=0;l<E.T();l++) {
								string name2=E.I(l);
								string val2=E.r(l);
								a.Gi(name+name2+"#",val2);								
							}
							
							E.y("..");
						}

						E.y("..");
						
					} else if (name.Equals("languagesSpoken")) {
						// languagesSpoken elements are taken as plain values from position 0
						// onward, each under the fixed key languagesspoken#.
						E.y("./"+name);

						for (int k=0;k<E.T();k++) {
							string val2=E.r(k);
							a.Gi("languagesspoken#",val2);								
						}

						E.y("..");
					} else {
						// Any other field is passed to a.Gi with its own name and value unchanged.
						a.Gi(name,val);
					}
				}
			
				a.Gi("nextpagetoken",nextPageToken);
			
				// a.GZ comes after all field calls for the item and is labelled with the 1-based
				// item number, for example People 1.
				a.GZ("People "+i,null);

				E.y("..");
			}

		}
		
		/// <summary>
		/// Provides the RSB info.
		/// </summary>
    /// <returns>Returns the definition for this operation.</returns>
    public string US() {
			// Combines the shared Caa fragments with this operation's own inputs and outputs.
			// Input names are the a.ln keys read in Uk, and the outputs ending in # correspond to
			// the keys built for array fields there.
			CJU ret=new CJU();

			ret.eZ("<rsb:info desc='Search all public profiles.'>");

			ret.eZ(Caa.K);
			ret.eZ(Caa.dcb);
			ret.eZ(Caa.I);
			ret.eZ(Caa.A);
			ret.eZ(Caa.p);

			
			ret.eZ("<input name=query                        desc='Full-text search query string.' required='true'/>");
			ret.eZ("<input name=language                     desc='Specify the preferred language to search with.'/>");
			ret.eZ("<input name=maxresults                   desc='The maximum number of people to include in the response, used for paging. For any response, the actual number returned may be less than the specified maxResults. Acceptable values are 1 to 20, inclusive. (Default: 10)' def='10'/>");
			ret.eZ("<input name=pagetoken                    desc='The continuation token, used to page through large result sets.'/>");

			ret.eZ("<output name=kind                        desc='The type of the resource. Value: \"plus#person\".'/>");
			ret.eZ("<output name=id                          desc='The ID of this person.'/>");
			ret.eZ("<output name=displayname                 desc='The name of this person, suitable for display.'/>");
			ret.eZ("<output name=nameformatted               desc='The full name of this person, including middle names, suffixes, etc.'/>");
			ret.eZ("<output name=namefamilyname              desc='The family name (last name) of this person.'/>");
			ret.eZ("<output name=namegivenname               desc='The given name (first name) of this person.'/>");
			ret.eZ("<output name=namemiddlename              desc='The middle name of this person.'/>");
			ret.eZ("<output name=namehonorificprefix         desc='The honorific prefixes (such as \"Dr.\" or \"Mrs.\") for this person.'/>");
			ret.eZ("<output name=namehonorificsuffix         desc='The honorific suffixes (such as \"Jr.\") for this person.'/>");
			ret.eZ("<output name=nickname                    desc='The nickname of this person.'/>");
			ret.eZ("<output name=birthday                    desc='The person&apos;s date of birth, represented as YYYY-MM-DD.'/>");
			ret.eZ("<output name=gender                      desc='The person&apos;s gender. Possible values are:\"male\" - Male gender. \"female\" - Female gender. \"other\" - Other.'/>");
			ret.eZ("<output name=currentlocation             desc='The current location for this person.'/>");
			ret.eZ("<output name=url                         desc='The URL of this person&apos;s profile.'/>");
			ret.eZ("<output name=imageurl                    desc='The URL of the person&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
			ret.eZ("<output name=hasapp                      desc='If \"true\", indicates that the person has installed the app that is making the request and has chosen to expose this install state to the caller. A value of \"false\" indicates that the install state cannot be determined (it is either not installed or the person has chosen to keep this information private).'/>");
			ret.eZ("<output name=aboutme                     desc='A short biography for this person.'/>");
			ret.eZ("<output name=relationshipstatus          desc='The person&apos;s relationship status.'/>");
			
			ret.eZ("<output name=urlsvalue#                  desc='The URL value.'/>");
			ret.eZ("<output name=urlstype#                   desc='The type of URL.'/>");
			ret.eZ("<output name=urlsprimary#                desc='If \"true\", this URL is the person&apos;s primary URL.'/>");

			ret.eZ("<output name=organizationsname#          desc='The name of the organization.'/>");
			ret.eZ("<output name=organizationsdepartment#    desc='The department within the organization.'/>");
			ret.eZ("<output name=organizationstitle#         desc='The person&apos;s job title or role within the organization.'/>");
			ret.eZ("<output name=organizationstype#          desc='The type of organization.'/>");
			ret.eZ("<output name=organizationsstartdate#     desc='The date the person joined this organization.'/>");
			ret.eZ("<output name=organizationsenddate#       desc='The date the person left this organization.'/>");
			ret.eZ("<output name=organizationslocation#      desc='The location of this organization.'/>");
			ret.eZ("<output name=organizationsdescription#   desc='A short description of the person&apos;s role in this organization.'/>");
			ret.eZ("<output name=organizationsprimary#       desc='If \"true\", indicates this organization is the person&apos;s primary one (typically interpreted as current one).'/>");

			ret.eZ("<output name=placeslivedvalue#           desc='A place where this person has lived. For example: \"Seattle, WA\", \"Near Toronto\".'/>");
			ret.eZ("<output name=placeslivedprimary#         desc='If \"true\", this place of residence is this person&apos;s primary residence.'/>");
			
			ret.eZ("<output name=tagline                     desc='The brief description (tagline) of this person.'/>");
		
			ret.eZ("<output name=emailsvalue#                desc='The email address.'/>");
			ret.eZ("<output name=emailstype#                 desc='The type of address.'/>");
			ret.eZ("<output name=emailsprimary#              desc='If \"true\", indicates this email address is the person&apos;s primary one.'/>");

			ret.eZ("<output name=objecttype                  desc='Type of person within Google+. '/>");
			ret.eZ("<output name=etag                        desc='ETag of this response for caching purposes.'/>");

			ret.eZ("</rsb:info>");

			string res=ret.ToString();

			return res;
		}

	}
}
