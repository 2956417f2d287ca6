/*
 * Lists contacts. It chooses a feed URL from the optional domain input, then adds a query pair for
 * each paging, date, group, deleted-item and full-text input that is set, and fetches the result.
 * The pairs are appended to the URL with AppendQueryParameters only after all of them are
 * collected, and the request goes through l with the base from Q. An empty reply throws before the
 * FeedCache navigator is created; otherwise the navigator is loaded with the reply and ReadFeed
 * runs with ContactKind and true.
 */
using System;

namespace App.Models
{
    /// 
    /// This class handles  contact list operation.                         
    ///               
  class ContactListOperation:ContactFeedReader,IContactOperation
  {
    ///
    /// Variables
    /// 
    private string feedBase="";
    /// <summary>
    /// Both fields are written again on every Execute call before they are read, so they hold only
    /// the latest call's base and raw reply.
    /// </summary>
    private string response="";
   
    ///
    /// Lists the contacts matching the input parameters and writes their fields.
    ///
    ///Name/value collection of input parameters.
    public void Execute(IOutputContext pm_oCollOrgInput)
    {       
      string domain;
      string feedUrl;
      QueryParameters oQsCollection;
      string maxResults;
      string startIndex;
      string startDate, parsedDate, endDate;
      
      string group, showDeleted;
      string query;
                      
      if(ValidationHelper.s())
        ValidationHelper.bq(pm_oCollOrgInput, null) ;
      
      this.U=pm_oCollOrgInput;   
                                             
      this.feedBase=Q(pm_oCollOrgInput, ContactFeedReader.ContactProjection);
      //Determines whether or not to list domain contacts
      domain=pm_oCollOrgInput.EC("domain");
      // With no domain, the fixed DefaultContactsUrl is used; otherwise BuildContactsUrl gets the
      // domain, which is read from the input a second time instead of reusing the variable.
      if(ValidationHelper.dn(domain))
      {
        feedUrl=ContactFeedReader.DefaultContactsUrl;
      }
      else
      {
        feedUrl=ContactFeedReader.BuildContactsUrl(pm_oCollOrgInput.EC("domain"));
      }
      
      //Build up query string                   
      oQsCollection=new QueryParameters();
      // Each optional input below adds one pair only when dn returns false for it, so an input
      // that is left out adds nothing to the collection.
      maxResults=pm_oCollOrgInput.EC("maxresults"); 
      if(!ValidationHelper.dn(maxResults))     
        oQsCollection.Q("max-results", ValueConverter.f(maxResults).ToString());
      
      startIndex=pm_oCollOrgInput.EC("startindex");
      if(!ValidationHelper.dn(startIndex))      
        oQsCollection.Q("start-index", ValueConverter.f(startIndex).ToString());

      startDate=pm_oCollOrgInput.EC("startmodifieddate");
      if(!ValidationHelper.dn(startDate))
      {
        // Any exception from u is replaced by one whose message quotes the raw date text;
        // endmodifieddate below is guarded the same way and fills updated-max.
        try{parsedDate=u(startDate);}catch(System.Exception){throw ErrorFactory.i("ContactListException", "The date [{0}] cannot be parsed.", startDate);}
        oQsCollection.Q("updated-min", parsedDate);
      }

      endDate=pm_oCollOrgInput.EC("endmodifieddate");
      if(!ValidationHelper.dn(endDate))
      {
        try{parsedDate=u(endDate);}catch(System.Exception){throw ErrorFactory.i("ContactListException", "The date [{0}] cannot be parsed.", endDate);}
        oQsCollection.Q("updated-max", parsedDate);
      }

      // group and query are copied into the query string as typed, under the keys group and q,
      // while the numeric, date and showdeleted inputs are converted first.
      group=pm_oCollOrgInput.EC("group");
      if(!ValidationHelper.dn(group))
      {
        oQsCollection.Q("group", group);
      }
                                             
      showDeleted=pm_oCollOrgInput.EC("showdeleted");
      if(!ValidationHelper.dn(showDeleted))
      {
        oQsCollection.Q("showdeleted", ValueConverter.u(showDeleted).ToString());
      }
      
      query=pm_oCollOrgInput.EC("query");
      if(!ValidationHelper.dn(query))
      {
        oQsCollection.Q("q", query);
      }                                  
                                                             
      // The pairs are joined onto the URL only after every optional input has been handled, so a
      // pair added after this line would not reach the request.
      feedUrl=AppendQueryParameters(feedUrl, oQsCollection);
      this.response=l(ServiceBase.j, null, this.feedBase, feedUrl, "3.0");
           
      // The check comes before the navigator is created, so an empty reply throws and no FeedCache
      // is built for this call.
      if(ValidationHelper.dn(this.response))
         throw ErrorFactory.i("ContactListException", "No results were returned.");
                      
      //Initialize the navigator
      this.Navigator=new FeedCache();
      // H(true) and the CacheContent option are applied before tO receives the reply, the same
      // sequence the group operations use; ReadFeed then gets ContactKind and true.
      this.Navigator.H(true);
      this.Navigator.tt("CacheContent=true");
      this.Navigator.tO(this.response); 

      // Read the feed and write the results
               
      ReadFeed(pm_oCollOrgInput, ContactFeedReader.ContactKind, true);              
    }//Execute                       

    
    /// 
    /// This method returns the string containing the metadata for this operation:
    /// its description, its input parameters and its output parameters.
	  ///
    /// String containing metadata for this operation.
    /// 
    public string Describe()
    {
	    //Assign metadata for this operation
	    DescriptionBuilder descriptor=new DescriptionBuilder();                           
	    // EP appends in call order, so the opening rsb:info tag must come first and the closing
	    // tag last.
	    descriptor.EP("<rsb:info desc='Lists Google contacts.'>");
	    descriptor.EP(ServiceBase.cfb);                     
	    descriptor.EP(ServiceBase.B);                     
	    descriptor.EP(ServiceBase.C);                     
	    descriptor.EP(ServiceBase.cfc);               
	    // ServiceBase.d appears only in the two list descriptions, after the four entries that
	    // every operation description here shares.
	    descriptor.EP(ServiceBase.d);                               
	    descriptor.EP("<input  name=startindex                  desc='The 1-based index of the first result to be retrieved.' />");
	    descriptor.EP("<input  name=startmodifieddate           desc='The lower bound on entry update dates.(yyyy-MM-dd)' />");
	    descriptor.EP("<input  name=endmodifieddate             desc='The upper bound on entry update dates.(yyyy-MM-dd)' />");   
	    descriptor.EP("<input  name=showdeleted                 desc='Include deleted contacts in the returned contacts feed'/>");
	    descriptor.EP("<input  name=group                       desc='The group id constrains the results to only the contacts belonging to the group specified.' />"); 
	    descriptor.EP("<input  name=query                       desc='Fulltext query on all contacts data fields.' />"); 
	    // In Execute, domain only switches the base URL and adds no query pair.
	    descriptor.EP("<input  name=domain                      desc='If specified, determines whether or not to list domain contacts. Ex: example.com' />"); 
	    // userdefinedfields and extendedproperties are not read in Execute itself; they are listed
	    // here with the other inputs.
	    descriptor.EP("<input name=userdefinedfields            desc='Comma separated list of the user defined fields to return. Use &apos;ALL&apos; to fetch all user defined fields.'  def='ALL' />");
	    descriptor.EP("<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL' />"); 
	    descriptor.EP(ServiceBase.R);
	    // ContactFeedReader.OutputFieldDescriptions adds the contact field outputs in one piece,
	    // where the group descriptions list each output separately.
	    descriptor.EP(ContactFeedReader.OutputFieldDescriptions);
	    // These paging outputs appear only in the list descriptions, whose Execute passes true to
	    // ReadFeed.
	    descriptor.EP("<output name=totalresults                desc='The total results returned by the query.' />");
	    descriptor.EP("<output name=startindex                  desc='The index of the first result.' />");
	    descriptor.EP("<output name=itemsperpage                desc='The items in one page.' />");
	    descriptor.EP("<output name=nextindex                   desc='The next index to retrieve next page.' />");
	    descriptor.EP("</rsb:info>");

      return descriptor.ToString();
    }//Describe
  }//class
}//namespace
