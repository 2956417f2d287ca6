/*
 * Searches public profiles through a people endpoint and turns each returned person into one
 * output row. Populate builds the query URL from the request inputs, fetches it through the base
 * class's m, loads the JSON into W and goes through /json/items one person at a time. Nested
 * objects and arrays are flattened into prefixed output names, with a trailing # on names that
 * repeat once per array element. Every K call with a child path is paired with K("..") before the
 * parent level's V, N and g are called again. Describe lists the inputs and outputs as an rsb:info
 * block.
 */
using System;
using System.Xml.XPath;
namespace GmailConnector
{
	  /// <summary>
	  /// Derives from ConnectorBase, which supplies D, m and h as used here; W and w are assigned
	  /// without being declared in this class.
	  /// </summary>
	  internal class PeopleSearchConnector : ConnectorBase, IOperation
  {
    public void Populate(IRequestContext sDParams)
    {
        string url;
        string query;
        string language;
        string maxResults;
        string pageToken;
        string response;
        string nextPageToken;
        int itemCount;
        int itemIndex;
        int fieldIndex;
        string fieldName;
        string fieldValue;
        int subIndex;
        string subName;
        string subValue;
        int entryIndex;
        if (OperationHelper.S())
        {
            OperationHelper.KT(sDParams, null);
        }
        this.w = sDParams;
        url = ConnectorBase.D + "people/";
        query = sDParams.tE("query");
        // query is appended unconditionally, while language, maxresults and pagetoken below are
        // added only when Bh is false for them.
        url = url + "?query=" + OperationHelper.BX(query);
        language = sDParams.tE("language");
        if (!OperationHelper.Bh(language))
        {
            url = url + "&language=" + OperationHelper.BX(language);
        }
        maxResults = sDParams.tE("maxresults");
        if (!OperationHelper.Bh(maxResults))
        {
            url = url + "&maxResults=" + OperationHelper.BX(maxResults);
        }
        // pagetoken is forwarded as given after BX. The value a caller sends here would come from
        // the nextpagetoken output written for each row below.
        pageToken = sDParams.tE("pagetoken");
        if (!OperationHelper.Bh(pageToken))
        {
            url = url + "&pageToken=" + OperationHelper.BX(pageToken);
        }
        // base.m receives DocsConstants.P, two nulls and the finished URL; its string result is
        // the JSON text loaded into W.
        response = base.m(DocsConstants.P, null, null, url);
        // A new JsonDocument is created on every call, so nothing from an earlier Populate remains
        // in W. The options CacheContent=true and ReturnRawString=false are both passed to j
        // before F receives the text.
        this.W = new JsonDocument();
        this.W.S(true);
        this.W.j("CacheContent=true");
        this.W.j("ReturnRawString=false");
        this.W.F(response);
        // The next page token is read once, before the item loop, through base.h with the
        // /json/nextPageToken/ path. That same value is later written onto every person row.
        nextPageToken = base.h("/json/nextPageToken/");
        this.W.K("/json/items");
        // itemCount is taken once at the items level, and items are then selected one-based, [1]
        // through [itemCount]; an itemCount of 0 yields no rows.
        itemCount = this.W.V();
        itemIndex = 1;
        while (itemIndex <= itemCount)
        {
            this.W.K("./[" + itemIndex + "]");
            fieldIndex = 0;
            // V is evaluated again on each pass. Because every nested branch below ends with
            // K(".."), it is called at the same person level each time.
            while (fieldIndex < this.W.V())
            {
                fieldName = this.W.N(fieldIndex);
                fieldValue = this.W.g(fieldIndex);
                // name and image are objects. Each child is written under the parent name followed
                // by the child name, e.g. "name" + "givenName" gives "namegivenName", holding
                // the child's own value.
                if (fieldName.Equals("name") || fieldName.Equals("image"))
                {
                    this.W.K("./" + fieldName);
                    subIndex = 0;
                    while (subIndex < this.W.V())
                    {
                        subName = this.W.N(subIndex);
                        subValue = this.W.g(subIndex);
                        sDParams.ps(fieldName + subName, subValue);
                        subIndex++;
                    }
                    this.W.K("..");
                }
                else if (fieldName.Equals("emails") || fieldName.Equals("urls") || fieldName.Equals("organizations") || fieldName.Equals("placesLived"))
                {
                    this.W.K("./" + fieldName);
                    entryIndex = 1;
                    // entryIndex starts at 1 to match the one-based selector, while the inner for
                    // loop uses zero-based indexes with N and g.
                    while (entryIndex <= this.W.V())
                    {
                        this.W.K("./[" + entryIndex + "]");
                        for (int i = 0; i < this.W.V(); i++)
                        {
                            subName = this.W.N(i);
                            subValue = this.W.g(i);
                            sDParams.ps(fieldName + subName + "#", subValue);
                        }
                        // Two returns are needed here. One inside the loop, after each element, so
                        // the next [entryIndex] selector and the V in the loop condition work at
                        // the array level. One after the loop, to leave the array before the next
                        // field is read.
                        this.W.K("..");
                        entryIndex++;
                    }
                    this.W.K("..");
                }
                else if (fieldName.Equals("languagesSpoken"))
                {
                    // languagesSpoken elements are written by value only, all under the single
                    // lowercase name languagesspoken#, so three languages produce three values
                    // with that name.
                    this.W.K("./" + fieldName);
                    for (int i = 0; i < this.W.V(); i++)
                    {
                        subValue = this.W.g(i);
                        sDParams.ps("languagesspoken#", subValue);
                    }
                    this.W.K("..");
                }
                else
                {
                    // Any field not named above is written under its JSON name unchanged, with the
                    // value g returned for its index.
                    sDParams.ps(fieldName, fieldValue);
                }
                fieldIndex++;
            }
            // nextpagetoken is written for each person, after that person's fields. pv is then
            // called with "People " plus the one-based item index and null.
            sDParams.ps("nextpagetoken", nextPageToken);
            sDParams.pv("People " + itemIndex, null);
            // This K("..") pairs with the "./[itemIndex]" call at the start of the loop, so the
            // next iteration's selector is evaluated from the items level.
            this.W.K("..");
            itemIndex++;
        }
    }
    /// <summary>
    /// Builds the rsb:info block from the DocsConstants fragments g, J, y, csz and cta, then adds
    /// the four inputs Populate reads and the flattened output names. Names ending in # are the
    /// ones Populate writes once per array element.
    /// </summary>
    public string Describe()
    {
        DescriptionBuilder sBuilder = new DescriptionBuilder();
        sBuilder.Dt("<rsb:info desc='Search all public profiles.'>");
        sBuilder.Dt(DocsConstants.g);
        sBuilder.Dt(DocsConstants.J);
        sBuilder.Dt(DocsConstants.y);
        sBuilder.Dt(DocsConstants.csz);
        sBuilder.Dt(DocsConstants.cta);
        sBuilder.Dt("<input name=query                        desc='Full-text search query string.' required='true'/>");
        sBuilder.Dt("<input name=language                     desc='Specify the preferred language to search with.'/>");
        sBuilder.Dt("<input name=maxresults                   desc='The maximum number of people to include in the response, used for paging. For any response, the actual number returned may be less than the specified maxResults. Acceptable values are 1 to 20, inclusive. (Default: 10)' def='10'/>");
        sBuilder.Dt("<input name=pagetoken                    desc='The continuation token, used to page through large result sets.'/>");
        sBuilder.Dt("<output name=kind                        desc='The type of the resource. Value: \"plus#person\".'/>");
        sBuilder.Dt("<output name=id                          desc='The ID of this person.'/>");
        sBuilder.Dt("<output name=displayname                 desc='The name of this person, suitable for display.'/>");
        sBuilder.Dt("<output name=nameformatted               desc='The full name of this person, including middle names, suffixes, etc.'/>");
        sBuilder.Dt("<output name=namefamilyname              desc='The family name (last name) of this person.'/>");
        sBuilder.Dt("<output name=namegivenname               desc='The given name (first name) of this person.'/>");
        sBuilder.Dt("<output name=namemiddlename              desc='The middle name of this person.'/>");
        sBuilder.Dt("<output name=namehonorificprefix         desc='The honorific prefixes (such as \"Dr.\" or \"Mrs.\") for this person.'/>");
        sBuilder.Dt("<output name=namehonorificsuffix         desc='The honorific suffixes (such as \"Jr.\") for this person.'/>");
        sBuilder.Dt("<output name=nickname                    desc='The nickname of this person.'/>");
        sBuilder.Dt("<output name=birthday                    desc='The person&apos;s date of birth, represented as YYYY-MM-DD.'/>");
        sBuilder.Dt("<output name=gender                      desc='The person&apos;s gender. Possible values are:\"male\" - Male gender. \"female\" - Female gender. \"other\" - Other.'/>");
        sBuilder.Dt("<output name=currentlocation             desc='The current location for this person.'/>");
        sBuilder.Dt("<output name=url                         desc='The URL of this person&apos;s profile.'/>");
        sBuilder.Dt("<output name=imageurl                    desc='The URL of the person&apos;s profile photo. To re-size the image and crop it to a square, append the query string ?sz=x, where x is the dimension in pixels of each side.'/>");
        sBuilder.Dt("<output name=hasapp                      desc='If \"true\", indicates that the person has installed the app that is making the request and has chosen to expose this install state to the caller. A value of \"false\" indicates that the install state cannot be determined (it is either not installed or the person has chosen to keep this information private).'/>");
        sBuilder.Dt("<output name=aboutme                     desc='A short biography for this person.'/>");
        sBuilder.Dt("<output name=relationshipstatus          desc='The person&apos;s relationship status.'/>");
        sBuilder.Dt("<output name=urlsvalue#                  desc='The URL value.'/>");
        sBuilder.Dt("<output name=urlstype#                   desc='The type of URL.'/>");
        sBuilder.Dt("<output name=urlsprimary#                desc='If \"true\", this URL is the person&apos;s primary URL.'/>");
        sBuilder.Dt("<output name=organizationsname#          desc='The name of the organization.'/>");
        sBuilder.Dt("<output name=organizationsdepartment#    desc='The department within the organization.'/>");
        sBuilder.Dt("<output name=organizationstitle#         desc='The person&apos;s job title or role within the organization.'/>");
        sBuilder.Dt("<output name=organizationstype#          desc='The type of organization.'/>");
        sBuilder.Dt("<output name=organizationsstartdate#     desc='The date the person joined this organization.'/>");
        sBuilder.Dt("<output name=organizationsenddate#       desc='The date the person left this organization.'/>");
        sBuilder.Dt("<output name=organizationslocation#      desc='The location of this organization.'/>");
        sBuilder.Dt("<output name=organizationsdescription#   desc='A short description of the person&apos;s role in this organization.'/>");
        sBuilder.Dt("<output name=organizationsprimary#       desc='If \"true\", indicates this organization is the person&apos;s primary one (typically interpreted as current one).'/>");
        sBuilder.Dt("<output name=placeslivedvalue#           desc='A place where this person has lived. For example: \"Seattle, WA\", \"Near Toronto\".'/>");
        sBuilder.Dt("<output name=placeslivedprimary#         desc='If \"true\", this place of residence is this person&apos;s primary residence.'/>");
        sBuilder.Dt("<output name=tagline                     desc='The brief description (tagline) of this person.'/>");
        sBuilder.Dt("<output name=emailsvalue#                desc='The email address.'/>");
        sBuilder.Dt("<output name=emailstype#                 desc='The type of address.'/>");
        sBuilder.Dt("<output name=emailsprimary#              desc='If \"true\", indicates this email address is the person&apos;s primary one.'/>");
        sBuilder.Dt("<output name=objecttype                  desc='Type of person within Google+. '/>");
        sBuilder.Dt("<output name=etag                        desc='ETag of this response for caching purposes.'/>");
        sBuilder.Dt("</rsb:info>");
        return sBuilder.ToString();
    }
  }
}
