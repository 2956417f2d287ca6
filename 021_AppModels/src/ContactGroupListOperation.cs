/*
 * Builds a query for the contact groups feed from optional paging, modification-date and
 * deleted-item inputs, fetches it and hands the reply to ReadFeed. Execute stores the input
 * collection in U. It adds a query pair only for each input that is set, appends the pairs to
 * GroupsUrl with AppendQueryParameters, and sends the request through l with the base computed by
 * Q. An empty reply throws before the FeedCache navigator is created. Otherwise the navigator is
 * loaded with the reply text and ReadFeed runs with GroupKind and true.
 */
using System;

namespace App.Models
{
    /// 
    /// This class handles  contact group list operation.                         
    ///               
  class ContactGroupListOperation:ContactFeedReader,IContactOperation
  {
    ///
    /// Variables
    /// 
    private string feedBase="";
    /// <summary>
    /// Both fields are written again on every Execute call before they are read, so they hold only
    /// the base and raw reply of the latest call, and their empty starting values are never used.
    /// </summary>
    private string response="";
   
    ///
    /// Lists the contact groups matching the input parameters and writes their fields.
    ///
    ///Name/value collection of input parameters.
    public void Execute(IOutputContext pm_oCollOrgInput)
    {       
      string feedUrl, maxResults;
      QueryParameters oQsCollection;      
      string startIndex, startDate, parsedDate, endDate;
      string showDeleted;
                      
      if(ValidationHelper.s())
        ValidationHelper.bq(pm_oCollOrgInput, null) ;
      
      // Initialize variables
      this.U=pm_oCollOrgInput;                                              
      // feedBase is computed once and passed as the third argument of l, while the URL starts as
      // the fixed GroupsUrl and gains its query string only at the end.
      feedBase=Q(pm_oCollOrgInput, ContactFeedReader.ContactProjection);
      feedUrl=ContactFeedReader.GroupsUrl;
      
      //Build up query string                   
      oQsCollection=new QueryParameters();
      
      // Each optional input below adds one pair only when dn returns false for it, so with no
      // optional inputs set, the collection handed to AppendQueryParameters stays empty.
      maxResults=pm_oCollOrgInput.EC("maxresults"); 
      if(!ValidationHelper.dn(maxResults))     
        oQsCollection.Q("max-results", ValueConverter.f(maxResults).ToString());
      
      startIndex=pm_oCollOrgInput.EC("startindex");
      if(!ValidationHelper.dn(startIndex))      
        oQsCollection.Q("start-index", ValueConverter.f(startIndex).ToString());

      startDate=pm_oCollOrgInput.EC("startmodifieddate");
      if(!ValidationHelper.dn(startDate))
      {
        // Any exception from u is replaced by one whose message quotes the raw input text, so the
        // caller sees the value as typed; endmodifieddate below is guarded the same way and fills
        // updated-max.
        try{parsedDate=u(startDate);}catch(System.Exception){throw ErrorFactory.i("ContactGroupListException", "The date [{0}] cannot be parsed.", startDate);}
        oQsCollection.Q("updated-min", parsedDate);
      }

      endDate=pm_oCollOrgInput.EC("endmodifieddate");
      if(!ValidationHelper.dn(endDate))
      {
        try{parsedDate=u(endDate);}catch(System.Exception){throw ErrorFactory.i("ContactGroupListException", "The date [{0}] cannot be parsed.", endDate);}
        oQsCollection.Q("updated-max", parsedDate);
      }
            
      showDeleted=pm_oCollOrgInput.EC("showdeleted");
      if(!ValidationHelper.dn(showDeleted))
      {
        // showdeleted is not copied as typed: it passes through ValueConverter.u and ToString, the
        // same way the numeric inputs pass through ValueConverter.f.
        oQsCollection.Q("showdeleted", ValueConverter.u(showDeleted).ToString());
      }
                                                    
      // The pairs are joined onto the URL only after all of them have been collected, so a pair
      // added after this line would not reach the request.
      feedUrl=AppendQueryParameters(feedUrl, oQsCollection);
      response=l(ServiceBase.j, null, feedBase, feedUrl, "3.0");       
     
      // The check comes before the navigator is created, so an empty reply throws and Navigator
      // keeps whatever it held before.
      if(ValidationHelper.dn(response))
         throw ErrorFactory.i("ContactGroupListException", "No results were returned.");
                      
      //Initialize the navigator
      this.Navigator=new FeedCache();
      // The navigator gets H(true) and the CacheContent option before tO receives the reply text,
      // the same three-step sequence the Get and Update operations use.
      this.Navigator.H(true);
      this.Navigator.tt("CacheContent=true");
      // ReadFeed is called next with GroupKind and true, where the Get and Update operations pass
      // false.
      this.Navigator.tO(response); 

      // Read the feed and write the results
               
      ReadFeed(pm_oCollOrgInput, ContactFeedReader.GroupKind, true);         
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
	    // EP appends in call order, so the opening rsb:info tag must be added first and the
	    // closing tag last, with every entry between them.
	    descriptor.EP("<rsb:info desc='Lists Google contact groups.'>");
	    descriptor.EP(ServiceBase.cfb);                     
	    descriptor.EP(ServiceBase.B);                     
	    descriptor.EP(ServiceBase.C);                     
	    descriptor.EP(ServiceBase.cfc);               
	    // ServiceBase.d appears only in the two list descriptions, after the four entries that
	    // every operation description here shares.
	    descriptor.EP(ServiceBase.d);                               
	    descriptor.EP("<input  name=startindex                  desc='The 1-based index of the first result to be retrieved.' />");
	    descriptor.EP("<input  name=extendedproperties          desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL'/>");
	    descriptor.EP("<input  name=startmodifieddate           desc='The lower bound on entry update dates.(yyyy-MM-dd)' />");
	    descriptor.EP("<input  name=endmodifieddate             desc='The upper bound on entry update dates.(yyyy-MM-dd)' />");   
	    descriptor.EP("<input  name=showdeleted                 desc='Include deleted contact groups in the returned contacts feed'/>"); 
	    descriptor.EP(ServiceBase.R); 	     	    
	    descriptor.EP("<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
	    descriptor.EP("<output name=id                          desc='The id of the contact group.' />");
	    descriptor.EP("<output name=updated                     desc='The last update time.' />");
	    descriptor.EP("<output name=group                       desc='The title of the contact group.' />");
	    descriptor.EP("<output name=systemgroup                 desc='Determines if this group is a system group.' />");               
	    descriptor.EP("<output name=selflink                    desc='The self link of the contact.' />");
	    // These four paging outputs appear only in the list descriptions, the same ones whose
	    // Execute passes true to ReadFeed.
	    descriptor.EP("<output name=totalresults                desc='The total results returned by the query.' />");
	    descriptor.EP("<output name=startindex                  desc='The index of the first result.' />");
	    descriptor.EP("<output name=itemsperpage                desc='The items in one page.' />");
	    descriptor.EP("<output name=nextindex                   desc='The next index to retrieve next page.' />");
	    descriptor.EP("</rsb:info>");

      return descriptor.ToString();
    }//Describe
  }//class
}//namespace
