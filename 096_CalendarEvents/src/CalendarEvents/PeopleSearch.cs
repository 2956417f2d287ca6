/*
 * Searches public people profiles: Execute builds a URL under ServiceBase.m + "people/" from
 * query, language, maxresults and pagetoken, and sends it through SendRequest with GetMethod. The
 * reply goes into a JsonReader kept in ResponseText, and each element of /json/items becomes one
 * output row. Scalar fields are written as they are. The name and image objects and the emails,
 * urls, organizations, placesLived and languagesSpoken arrays are flattened into combined column
 * names. Every Q call with a "./" path is matched by a later Q(".."), so each loop resumes at the
 * level where it began. GetSchema describes these inputs and columns.
 */
namespace CalendarEvents
{
    using System;

    //START CUSTOMCODE - add custom imports here
    //END CUSTOMCODE

    internal class PeopleSearch : ServiceBase, ICommand
    {
        public void Execute(ContactWriter rsRequest)
        {
            bool flag = false;
 
            if (StringUtil2.V())
            {
                StringUtil2.xx(rsRequest, null);
            }
            this.Context = rsRequest;
            
            //START CUSTOMCODE  - set your variables here
            

			string url = ServiceBase.m + "people/";
			string query = rsRequest.kJ("query");
			// query is appended without an LC check. The three optional inputs that follow add a
			// parameter only when LC returns false.
			url = url + "?query=" + StringUtil2.Lu(query);
			string language = rsRequest.kJ("language");
			flag = StringUtil2.LC(language);
			if(!flag)
			{
				url = url + "&language=" + StringUtil2.Lu(language);
			}
			string maxResults = rsRequest.kJ("maxresults");
			flag = StringUtil2.LC(maxResults);
			if(!flag)
			{
				url = url + "&maxResults=" + StringUtil2.Lu(maxResults);
			}
			string pageToken = rsRequest.kJ("pagetoken");
			flag = StringUtil2.LC(pageToken);
			if(!flag)
			{
				url = url + "&pageToken=" + StringUtil2.Lu(pageToken);
			}
			
			// SendRequest gets the GET method, two null arguments and the finished URL. Its string
			// result is the only input to the reader set up below.
			string response = SendRequest(GoogleServiceBase.GetMethod,null,null,url);
			this.ResponseText = new JsonReader();
			this.ResponseText.L(true);
			this.ResponseText.u("CacheContent=true");
			this.ResponseText.u("ReturnRawString=false");
			this.ResponseText.H(response);
			// nextPageToken is read once from the top level, before Q moves into /json/items. The
			// same value is written on every row at the end of the item loop.
			string nextPageToken = r("/json/nextPageToken/");
			this.ResponseText.Q("/json/items");
			int itemCount = this.ResponseText.u();
			// Items are counted from 1 because item is also the 1-based position in the "./[item]"
			// path. The field loops inside use 0-based indexes for y and i.
			for(int item = 1; item <= itemCount; item++)
			{
				this.ResponseText.Q("./[" + item + "]");
				for(int field = 0; field < this.ResponseText.u(); field++)
				{
					string fieldName = this.ResponseText.y(field);
					string fieldValue = this.ResponseText.i(field);
					// Object fields are flattened one level. Each child becomes a column named
					// parent plus child, so "name" and "givenName" give "namegivenName", holding
					// the child's own value.
					if(fieldName.Equals("name") || fieldName.Equals("image"))
					{
						// name and image are single objects, so each child is written once per
						// row, and their columns carry no "#".
						this.ResponseText.Q("./" + fieldName);
						for(int child = 0; child < this.ResponseText.u(); child++)
						{
							string childName = this.ResponseText.y(child);
							string childValue = this.ResponseText.i(child);
							rsRequest.tD(fieldName + childName, childValue);
						}
						this.ResponseText.Q("..");
					}
					else if(fieldName.Equals("emails") || fieldName.Equals("urls") 
						|| fieldName.Equals("organizations") || fieldName.Equals("placesLived"))
					{
						// Array fields produce one set of columns per array entry, each named
						// field plus child plus "#". Two email addresses that both have value and
						// type give emailsvalue# and emailstype# twice, once for each entry, in
						// array order.
						this.ResponseText.Q("./" + fieldName);
						for(int entry = 1; entry <= this.ResponseText.u(); entry++)
						{
							this.ResponseText.Q("./[" + entry + "]");
							for(int sub = 0; sub < this.ResponseText.u(); sub++)
							{
								string childName = this.ResponseText.y(sub);
								string childValue = this.ResponseText.i(sub);
								rsRequest.tD(fieldName + childName + "#", childValue);
							}
							this.ResponseText.Q("..");
						}
						this.ResponseText.Q("..");
					}
					else if(fieldName.Equals("languagesSpoken"))
					{
						// languagesSpoken entries are read by value only, with no child names, and
						// all of them go to the fixed column languagesspoken#.
						this.ResponseText.Q("./" + fieldName);
						for(int lang = 0; lang < this.ResponseText.u(); lang++)
						{
							string childValue = this.ResponseText.i(lang);
							rsRequest.tD("languagesspoken#", childValue);
						}
						this.ResponseText.Q("..");
					}
					else
					{
						// Any other field, including ones not listed above, is written under its
						// own name with the value i returned for it.
						rsRequest.tD(fieldName, fieldValue);
					}
				}
				// nextpagetoken is repeated on every row. tY follows once per item, after all of
				// its columns, with a label such as "People 3" and null.
				rsRequest.tD("nextpagetoken", nextPageToken);
				rsRequest.tY("People " + item, null);
				// This Q("..") balances the Q("./[item]") above, so the next iteration's path is
				// resolved from /json/items again.
				this.ResponseText.Q("..");
			}
			
			//END CUSTOMCODE

        }
        //START CUSTOM CODE - add custom methods here
        public string GetSchema()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG("<rsb:info desc='Search all public profiles.'>");
            
            sb.XG(GoogleServiceBase.NamespaceDeclaration);
            sb.XG(GoogleServiceBase.AuthTokenInputDesc);
            sb.XG(GoogleServiceBase.CommonInputsDesc);
            sb.XG(GoogleServiceBase.ShareAuthTokenInputDesc);
            sb.XG(GoogleServiceBase.ApiKeyInputDesc);
			
            sb.XG("<input name=query                        desc='Full-text search query string.' required='true'/>");
			sb.XG("<input name=language                     desc='Specify the preferred language to search with.'/>");
			// Execute passes maxresults through without checking the 1 to 20 range stated here. It
			// adds maxResults only when LC returns false, so this def value is not applied in
			// Execute.
			sb.XG("<input name=maxresults                   desc='The maximum number of people to include in the response, used for paging. For any response, the actual number returned may be less than the specified maxResults. Acceptable values are 1 to 20, inclusive. (Default: 10)' def='10'/>");
			sb.XG("<input name=pagetoken                    desc='The continuation token, used to page through large result sets.'/>");
			
			sb.XG("<output name=kind                        desc='The type of the resource. Value: \"plus#person\".'/>");
			sb.XG("<output name=id                          desc='The ID of this person.'/>");
			sb.XG("<output name=displayname                 desc='The name of this person, suitable for display.'/>");
			sb.XG("<output name=nameformatted               desc='The full name of this person, including middle names, suffixes, etc.'/>");
			sb.XG("<output name=namefamilyname              desc='The family name (last name) of this person.'/>");
			sb.XG("<output name=namegivenname               desc='The given name (first name) of this person.'/>");
			sb.XG("<output name=namemiddlename              desc='The middle name of this person.'/>");
			sb.XG("<output name=namehonorificprefix         desc='The honorific prefixes (such as \"Dr.\" or \"Mrs.\") for this person.'/>");
			sb.XG("<output name=namehonorificsuffix         desc='The honorific suffixes (such as \"Jr.\") for this person.'/>");
			sb.XG("<output name=nickname                    desc='The nickname of this person.'/>");
			sb.XG("<output name=birthday                    desc='The person&apos;s date of birth, represented as YYYY-MM-DD.'/>");
			sb.XG("<output name=gender                      desc='The person&apos;s gender. Possible values are:\"male\" - Male gender. \"female\" - Female gender. \"other\" - Other.'/>");
			sb.XG("<output name=currentlocation             desc='The current location for this person.'/>");
			sb.XG("<output name=url                         desc='The URL of this person&apos;s profile.'/>");
			sb.XG("<output name=imageurl                    desc='The URL of the person&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
			sb.XG("<output name=hasapp                      desc='If \"true\", indicates that the person has installed the app that is making the request and has chosen to expose this install state to the caller. A value of \"false\" indicates that the install state cannot be determined (it is either not installed or the person has chosen to keep this information private).'/>");
			sb.XG("<output name=aboutme                     desc='A short biography for this person.'/>");
			sb.XG("<output name=relationshipstatus          desc='The person&apos;s relationship status.'/>");
			// The # suffix on these names matches the "#" that Execute appends to every array
			// child column, for fields that can repeat within one row.
			sb.XG("<output name=urlsvalue#                  desc='The URL value.'/>");
			sb.XG("<output name=urlstype#                   desc='The type of URL.'/>");
			sb.XG("<output name=urlsprimary#                desc='If \"true\", this URL is the person&apos;s primary URL.'/>");
			sb.XG("<output name=organizationsname#          desc='The name of the organization.'/>");
			sb.XG("<output name=organizationsdepartment#    desc='The department within the organization.'/>");
			sb.XG("<output name=organizationstitle#         desc='The person&apos;s job title or role within the organization.'/>");
			sb.XG("<output name=organizationstype#          desc='The type of organization.'/>");
			sb.XG("<output name=organizationsstartdate#     desc='The date the person joined this organization.'/>");
			sb.XG("<output name=organizationsenddate#       desc='The date the person left this organization.'/>");
			sb.XG("<output name=organizationslocation#      desc='The location of this organization.'/>");
			sb.XG("<output name=organizationsdescription#   desc='A short description of the person&apos;s role in this organization.'/>");
			sb.XG("<output name=organizationsprimary#       desc='If \"true\", indicates this organization is the person&apos;s primary one (typically interpreted as current one).'/>");
			sb.XG("<output name=placeslivedvalue#           desc='A place where this person has lived. For example: \"Seattle, WA\", \"Near Toronto\".'/>");
			sb.XG("<output name=placeslivedprimary#         desc='If \"true\", this place of residence is this person&apos;s primary residence.'/>");
			sb.XG("<output name=tagline                     desc='The brief description (tagline) of this person.'/>");
			sb.XG("<output name=emailsvalue#                desc='The email address.'/>");
			sb.XG("<output name=emailstype#                 desc='The type of address.'/>");
			sb.XG("<output name=emailsprimary#              desc='If \"true\", indicates this email address is the person&apos;s primary one.'/>");
			sb.XG("<output name=objecttype                  desc='Type of person within Google+. '/>");
			sb.XG("<output name=etag                        desc='ETag of this response for caching purposes.'/>");
			sb.XG("</rsb:info>");

            string strXml = sb.ToString();
            return strXml;
        }
        // END CUSTOM CODE
    }
}
